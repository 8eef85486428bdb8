/*
 * Forwards remote calls into the player controller for the audio mixer, position search,
 * subtitles, shutdown, audio meter settings, audio tracks and sign-in. Most public methods wrap
 * their work in TaskRun. Mixer and subtitle changes are pushed through
 * Application.Current.Dispatcher, and exceptions from those dispatcher calls are caught and
 * dropped, so the caller sees the task complete either way. PositionSearch and its cue-complete
 * handler share the positionSearchResult field to pass the outcome between them. SignIn attaches a
 * handler that publishes the sign-out reason and shuts the application down when the annotation
 * login ends.
 */
using CommonClass;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using IrisDB;
using static IrisDB.cPostGresDatabase;
using Newtonsoft.Json;
using Npgsql.BackendMessages;
using IXVELIO.Audio;
using IXVELIO.Database;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using SubtitleConverter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using Timer = System.Timers.Timer;


namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    using AXPlayerWrapper = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
    using AudioTracksInfo = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioTracksInfo;

    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        #region audio mixer

        /// <summary>
        /// Finds the mixing track by index, then the input channel within it. Either lookup coming
        /// back null ends the call silently, with no reset and no error.
        /// </summary>
        public async Task ResetAudioMixerPanning(int mixingTrackIdx, int inputChannelIdx)
        {

            await TaskRun(() =>
            {
                var track = GetMixingTrack(mixingTrackIdx);
                if (track == null) return;

                var inputChannel = track.InputChannels[inputChannelIdx];

                if (inputChannel == null) return;

                try
                {
                    // Invoke blocks this worker until the UI thread has run the reset. An
                    // exception thrown by the controller is rethrown here and discarded, so the
                    // task still completes normally.
                    Application.Current.Dispatcher.Invoke(() =>
                     {
                         axPlayerController.ResetAudioMixerPanning(inputChannel);
                     });
                }
                catch (Exception ex)
                {

                }
            });

        }

        /// <summary>
        /// Passes the whole mixing track along with the channel, and ctrlKeyPressed as received.
        /// How solo behaves is left to the controller.
        /// </summary>
        public async Task ToggleAudioMixerSoloInputChannel(int mixingTrackIdx, int inputChannelIdx, bool ctrlKeyPressed)
        {

            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack == null)
                {
                    return;
                }

                var inputChannel = mixingTrack.InputChannels[inputChannelIdx];
                if (inputChannel == null) return;
                
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.ToggleAudioMixerSoloInputChannel(mixingTrack, inputChannel, ctrlKeyPressed);
                    });
                }
                catch (Exception ex)
                {

                }
            });
        }

        public async Task SetAudioMixerInputChannelLevel(int mixingTrackIdx, int inputChannelIdx, double value)
        {
            await TaskRun(() =>
            {
                var track = GetMixingTrack(mixingTrackIdx);

                if (track == null) return;

                var inputChannel = track.InputChannels[inputChannelIdx];
                if (inputChannel == null) return;

                // The caller sends decibels, while Level is stored as the linear value that
                // AudioHelper computes. The conversion runs on the worker, and only the assignment
                // goes to the UI thread.
                double linearLevel = AudioHelper.ConvertDBToLinear(value);

                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                   {
                       inputChannel.Level = linearLevel;
                   });
                }
                catch (Exception ex)
                {

                }
            });
        }

        /// <summary>
        /// Sets which output channels a mixing track is routed to, and then rebuilds the routing.
        /// </summary>
        public async Task SetAudioMixerOutputRoutingChannel(int mixingTrackIdx, ObservableCollection<int> routingChannelNumber)
        {
            await TaskRun(() =>
            {
                var mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    // An empty list is replaced by null before the assignment, so the track never
                    // holds an empty collection. A non-empty collection is assigned by reference.
                    if (routingChannelNumber.Count <= 0)
                    {
                        routingChannelNumber = null;
                    }


                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            mixingTrack.RouteOutputChannelNos = routingChannelNumber;

                        });
                    }
                    catch (Exception ex)
                    {

                    }
                }

                // This runs even when the track was not found or the assignment threw, so routing
                // is rebuilt on every call.
                this.ResetAudioRouting_Internal();
            });
        }

        public async Task SetAudioMixerTargetChannelLevel(int mixingTrackIdx, int inputChannelIdx, MixingHandler_MIX_2_0.PanChannelLevels channelLevels)
        {
            await TaskRun(() =>
            {
                var track = GetMixingTrack(mixingTrackIdx);

                if (track == null) return;

                var inputChannel = track.InputChannels[inputChannelIdx];

                if (inputChannel == null) return;

                // Only the targets labelled L and R are looked up. FirstOrDefault takes the first
                // match if a label appears more than once.
                var leftChannel =
                inputChannel.TargetChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.L);
                var rightChannel =
                inputChannel.TargetChannels.FirstOrDefault(c => c.Label == TargetOutputChannel.ChannelLabel.R);


                // If either side is missing, nothing changes, so a channel without both an L and
                // an R target ignores the call.
                if (leftChannel == null || rightChannel == null)
                    return;

                try
                {
                    // Both levels are set in one dispatcher call, so the UI thread never sees one
                    // side updated without the other.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        leftChannel.Level = channelLevels.Left;
                        rightChannel.Level = channelLevels.Right;

                    });
                }
                catch (Exception ex)
                {

                }
            });
        }

        /// <summary>
        /// Sets the track's master level. As with the input level, the value arrives in decibels
        /// and is stored as a linear value.
        /// </summary>
        public async Task SetAudioMixerMasterLevel(int mixingTrackIdx, double value)
        {
            await TaskRun(() =>
            {
                var track = GetMixingTrack(mixingTrackIdx);
                if (track == null) return;

                double linearLevel = AudioHelper.ConvertDBToLinear(value);

                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        track.MasterLevel = linearLevel;
                    });
                }
                catch (Exception ex)
                {

                }

            });
        }

        /// <summary>
        /// channelNumber is stored as given, with no range check in this method.
        /// </summary>
        public async Task SetAudioMixerChannelNumber(int mixingTrackIdx, int inputChannelIdx, int channelNumber)
        {
            await TaskRun(() =>
            {
                var track = GetMixingTrack(mixingTrackIdx);
                if (track == null) return;

                var inputChannel = track.InputChannels[inputChannelIdx];
                if (inputChannel == null) return;

                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        inputChannel.ChannelNo = channelNumber;
                    });
                }
                catch (Exception ex)
                {

                }
            });
        }


        #endregion


        #region position search

        /// <summary>
        /// Searches by timecode HH:MM:SS:FF, or by frame when mode is FRAME. A FRAME search returns
        /// true as soon as Search is issued. Any other mode waits for the cue-complete event and
        /// returns whether the cued frame fell inside the play range.
        /// </summary>
        public async Task<bool> PositionSearch(short HH, short MM, short SS, short FF, AXPlayerWrapper.SearchTC_Mode mode, long? frame = null)
        {
            return await TaskRun(false, () =>
            {
                if (mode != AXPlayerWrapper.SearchTC_Mode.FRAME)
                {
                    // A fresh result object is created before the handler is attached, so the
                    // handler writes into state that belongs to this search.
                    positionSearchResult = new PositionSearchResult();

                    // Removing before adding keeps a single subscription even if an earlier search
                    // left the handler attached.
                    axPlayerController._AXPlayer.CueCompleteEvent -= _AXPlayer_CueCompleteEvent;
                    axPlayerController._AXPlayer.CueCompleteEvent += _AXPlayer_CueCompleteEvent;

                }

                // Search is issued only after subscribing, so a cue-complete event raised quickly
                // cannot be missed.
                axPlayerController.Search(HH, MM, SS, FF, mode, frame);

                if (mode == AXPlayerWrapper.SearchTC_Mode.FRAME)
                {
                    return true;
                }

                // A non-FRAME search blocks this worker thread, polling every 10 ms, until the
                // cue-complete handler sets handled, or for at most 40 s (as
                // PauseAndGoToPositionAndWaitItFinish waits); a search with no cue event fails.
                var start = DateTime.Now;
                while (!positionSearchResult.handled && DateTime.Now.Subtract(start).TotalSeconds < 40)
                {
                    Thread.Sleep(10);
                }

                // A late cue must not write into the cleared result below.
                if (!positionSearchResult.handled)
                    axPlayerController._AXPlayer.CueCompleteEvent -= _AXPlayer_CueCompleteEvent;

                // After a timeout, success is still the value of the new PositionSearchResult,
                // because the handler never wrote to it. The field is then cleared for the next
                // search.
                bool res = positionSearchResult.success;
                positionSearchResult = null;

                return res;
            });
        }

        /// <summary>
        /// Reports success only if the cued frame lies within playStartFrame..playEndFrame, both
        /// ends inclusive. For example, with a range of 100 to 500, a cue at 500 succeeds and a cue
        /// at 501 fails.
        /// </summary>
        private void _AXPlayer_CueCompleteEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_CueCompleteEventEvent e)
        {
            long currentFrame = e.currentPos;

            bool success = false;

            if (currentFrame >= axPlayerController.playStartFrame &&
                currentFrame <= axPlayerController.playEndFrame)
            {
                success = true;
            }

            // The handler detaches itself, so each subscription handles at most one cue.
            axPlayerController._AXPlayer.CueCompleteEvent -= _AXPlayer_CueCompleteEvent;

            // success is written before handled because the polling loop stops on handled and then
            // reads success.
            positionSearchResult.success = success;
            positionSearchResult.handled = true;
        }

        #endregion


        #region subtitles

        /// <summary>
        /// Returns null when no subtitles are loaded. Otherwise it returns the subtitles converted
        /// by the subtitles object for the cloud format.
        /// </summary>
        public async Task<IEnumerable<IrisCloudSubtitles>> GetSubtitles()
        {
            return await TaskRun<IEnumerable<IrisCloudSubtitles>>(null, () =>
            {
                if (axPlayerController.subtitles == null)
                    return null;

                var res = axPlayerController.subtitles.getConvertedSubtitlesForIrisCloud();

                return res;
            });
        }

        public async Task<ReceivedSubtitleEventData> GetLiveCaptions()
        {
            return await TaskRun<ReceivedSubtitleEventData>(null, () =>
            {

                // Reads the live subtitles handler's last captions directly on the worker thread,
                // without going through the dispatcher.
                return axPlayerController.liveSubtitlesHandler.lastCaptions;

            });
        }

        public async Task<IEnumerable<int>> GetTeletextPageNumbers()
        {
            return await TaskRun<IEnumerable<int>>(null, () =>
            {
                // Reads the page numbers from the in-memory app settings, and returns null when
                // the settings are not loaded.
                AppSettings settings = AppSettingsManager.Instance.data;

                if (settings == null)
                {
                    return null;
                }

                return settings.subtitle.teletextPageNumbers;
            });
        }

        public async Task SetTeletextPageNumbers(IEnumerable<int> pageNumbers)
        {
            await TaskRun(() =>
            {
                // The guard only checks that the settings are loaded. The page numbers themselves
                // go to the subtitles object.
                if (AppSettingsManager.Instance.data == null)
                    return;

                // The numbers are added before ChangedTeletextPageNumbers is called, so the
                // controller reacts to the updated list.
                axPlayerController.subtitles.AddCustomPageNumbers(pageNumbers);
                axPlayerController.ChangedTeletextPageNumbers();
            });
        }

        /// <summary>
        /// Loads one external subtitle file with optional frame-rate and PAC code overrides. It
        /// returns null when no subtitles object exists or when loading throws.
        /// </summary>
        public async Task<MainPlayer.Data.Subtitles.OpenExternalSubtitlesResults> OpenExternalSubtitles(string filePath, double? OverrideFrameRate, bool? OverrideDropFrame, int? OverridePACCode, int? OverridePACCode2)

        {
            return await TaskRun<MainPlayer.Data.Subtitles.OpenExternalSubtitlesResults>(null, () =>
            {

                if (axPlayerController.subtitles == null)
                    return null;

                Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData OverrideFrameRateData = null;
                // The override object is built only when a frame rate is given. An
                // OverrideDropFrame value sent without a frame rate is therefore ignored.
                if (OverrideFrameRate != null)
                {
                    OverrideFrameRateData = new Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData()
                    {
                        SCCFrameRate = (double)OverrideFrameRate,
                        dropFrame = OverrideDropFrame,
                    };
                }


                MainPlayer.Data.Subtitles.OpenExternalSubtitlesResults results = null;

                try
                {
                    // The read and ChangedSubtitles run together on the UI thread, and the
                    // notification comes only after the read has filled results.
                    Application.Current.Dispatcher.Invoke(() =>
                    {

                        // The single path is wrapped in a one-item list. The remaining positional
                        // arguments are fixed values passed to ReadExternalSubtitleFiles.
                        results = axPlayerController.subtitles.ReadExternalSubtitleFiles(
                                    new List<String>() { filePath },
                                    false, null, null,
                                    true, true, true, true,
                                    OverrideFrameRateData, OverridePACCode, OverridePACCode2);                        

                        axPlayerController.ChangedSubtitles();
                    });


                    return results;                    
                }
                catch (Exception ex)
                {
                    // Failures are logged with the exception message and returned as null, the
                    // same value as the no-subtitles case.
                    Log.Instance.AddAccessToFile("OpenExternalSubtitles failed with error " + ex.Message);
                    return null;
                }
            });
        }

        /// <summary>
        /// Checks whether a file is 29.97 SCC. On success only is2997 is set, and isValidSCC keeps
        /// whatever value ResultCheck2997 starts with.
        /// </summary>
        public async Task<ResultCheck2997> IsSCC2997(string filePath)
        {
            return await TaskRun<ResultCheck2997>(null, () =>
            {
                ResultCheck2997 result = new ResultCheck2997();

                try
                {
                    result.is2997 = SubtitleHelper.IsSCC2997(filePath);
                }
                catch (Exception ex)
                {
                    // Any exception from the helper marks the file as invalid SCC and not 29.97.
                    result.isValidSCC = false;
                    result.is2997 = false;
                }

                return result;
            });
        }

        public async Task<IEnumerable<SubtitleTrackDetails>> GetSubtitleTrackDetailsList()
        {
            return await TaskRun<IEnumerable<SubtitleTrackDetails>>(null, () =>
            {
                if (axPlayerController.subtitles == null)
                    return null;

                // Returns the subtitles object's own list reference, not a copy.
                return axPlayerController.subtitles.subtitleTrackDetailsList;
            });
        }

        #endregion


        #region network

        /// <summary>
        /// Logs the call, closes the application and the host, and then schedules a forced process
        /// exit.
        /// </summary>
        public async Task Shutdown()
        {
            await TaskRun(() =>
            {
                Log.Instance.AddAccessToFile("Wamp call Shut down");

                // Blocks the worker for just over one second, polling every 10 ms, before anything
                // is closed.
                DateTime now = DateTime.Now;
                while (DateTime.Now.Subtract(now).TotalSeconds <= 1)
                {
                    System.Threading.Thread.Sleep(10);
                }

                InternalShutdown();

                {
                    // The BackgroundWorker sleeps 30 s and then calls Environment.Exit(0). This
                    // ends the process even if the normal close above leaves it running.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                        {
                            System.Threading.Thread.Sleep(30 * 1000);
                            Environment.Exit(0);
                        };
                    bw.RunWorkerAsync();
                }
            });
        }

        /// <summary>
        /// Closes the main window and the application unless the controller already reports it is
        /// closing. It then closes the host in every case.
        /// </summary>
        void InternalShutdown()
        {
            if (!axPlayerController.applicationIsClosing)
            {
                try
                {
                    var app = Application.Current;
                    if (app != null)
                    {
                        app.Dispatcher.Invoke(() =>
                        {
                            // The flag is set before Close, so the window's close path sees it and
                            // skips its prompt.
                            axPlayerController.closeWithoutPrompt = true;
                            axPlayerController.mainWindow.Close();
                            System.Windows.Application.Current.Shutdown();
                        });
                    }
                }
                catch (Exception ex)
                { }
            }

            // This is in its own try block, so the host is still closed when the window or
            // application close throws.
            try
            {
                if (wampHostManager != null)
                    wampHostManager.CloseHost();
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region Audio Output

        /// <summary>
        /// Like the audio meter setters below, this changes only the in-memory settings object and
        /// does nothing when settings are not loaded. It neither saves nor tells the controller.
        /// </summary>
        public async Task SetNumberOfVisibleChannels(int noOfVisibleChannels)
        {
            await TaskRun(() =>
            {
                AppSettings settings = AppSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.noOfVisibleChannels = noOfVisibleChannels;
                }

            });
        }

        public async Task SetVisibleChannelStartNumber(int visibleChannelStartNo)
        {
            await TaskRun(() =>
            {
                AppSettings settings = AppSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.visibleChannelStartNo = visibleChannelStartNo;
                }
            });
        }

        public async Task SetAudioMeterThresholdRed(int threshold)
        {
            await TaskRun(() =>
            {
                AppSettings settings = AppSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.threshold.red = threshold;
                }
            });
        }

        public async Task SetAudioMeterThresholdYellow(int threshold)
        {
            await TaskRun(() =>
            {
                AppSettings settings = AppSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.threshold.yellow = threshold;
                }
            });
        }

        public async Task SetAudioMeterAudioSource(MainPlayer.Data.AXPlayerController.AudioSource source)
        {
            await TaskRun(() =>
            {
                AppSettings settings = AppSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.audioSource = source;
                }
            });
        }

        public async Task SetAudioMeterCalculationMode(AXPlayerWrapper.AudioMeterDBValueMode mode)
        {
            await TaskRun(() =>
            {
                AppSettings settings = AppSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.dbValueMode = mode;
                }
            });
        }

        public async Task SetAudioMeterShowPeak(bool showPeak)
        {
            await TaskRun(() =>
            {
                // Show-peak and manual peak hold are kept in StateSettings rather than
                // AppSettings.
                StateSettings settings = StateSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.ShowPeak = showPeak;
                }
            });
        }

        public async Task SetAudioMeterManualPeak(bool manualPeak)
        {
            await TaskRun(() =>
            {
                StateSettings settings = StateSettingsManager.Instance.data;
                if (settings != null)
                {
                    settings.audioMeter.EnableManualPeakHold = manualPeak;
                }
            });
        }

        public async Task SetAudioMeterOrientation(Orientation orientation)
        {
            await TaskRun(() =>
            {
                var appSettings = AppSettingsManager.Instance.data;
                if (appSettings != null)
                {
                    appSettings.audioMeter.orientation = orientation;
                }

            });
        }

        /// <summary>
        /// Replaces the whole profile collection by reference, saves the settings, and then
        /// reapplies them.
        /// </summary>
        public async Task SetAudioPhaseMeterProfiles(ObservableCollection<AppSettings.AudioPhaseMeter.PhaseProfile> audioPhaseMeterProfiles)
        {
            await TaskRun(() =>
            {
                var appSettings = AppSettingsManager.Instance.data;
                if (appSettings != null)
                {
                    appSettings.audioPhaseMeter.profiles = audioPhaseMeterProfiles;
                    appSettings.Save();

                    //Update Profiles
                    MainPlayer.Data.AXPlayerController axPlayerController = MainPlayer.Data.AXPlayerController.Instance();
                    // The controller is fetched through Instance() into a local that shadows the
                    // field, and asked to apply the phase meter settings just saved.
                    axPlayerController.ApplyAppSettings_AudioPhaseMeter();
                }
            });
        }

        public async Task ResetAllPeaks()
        {
            await TaskRun(() =>
            {
                // Called on the worker thread, without the dispatcher.
                axPlayerController.audioMeterResetAllPeakValue();
            });
        }

        #endregion Audio Output

        public async Task ToggleAudioTrack(int trackNo)
        {
            await TaskRun(() =>
            {
                // Does nothing when there is no track info or the track list is empty.
                if (axPlayerController.currentAudioTracksInfo != null && !axPlayerController.currentAudioTracksInfo.tracks.IsNullOrEmpty())
                {
                    // An unknown track number is ignored. If several entries share the number, the
                    // first one is used.
                    AudioTracksInfo.TrackInfo track = axPlayerController.currentAudioTracksInfo.tracks.FirstOrDefault(t => t.trackNo == trackNo);
                    if (track != null)
                    {
                        // BeginInvoke only queues the toggle, so this task can complete before the
                        // track has actually changed.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.ToggleAudioTrack(track);
                        }));
                    }
                }


            });
        }

        public async Task ToggleMultipleAudioTrackSelection()
        {
            await TaskRun(() =>
            {
                var appSet = AppSettingsManager.Instance.data;
                // The settings are read on the worker, but the flag is flipped on the UI thread.
                // Each call inverts the current value once its queued action runs.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    appSet.general.enableAudioTracksMultiSelection = !appSet.general.enableAudioTracksMultiSelection;
                }));
            });
        }

        public async Task SetTimecodeTrackNo(int trackNo)
        {
            await TaskRun(() =>
            {
                // Set directly on the worker thread, with no dispatcher and no validation.
                axPlayerController.timeCodeTrack = trackNo;
            });
        }

        public async Task<SignInResult> SignIn(string versionForLogging, string username, string password, DBCredentials irisServerCredentials, string customerID, int? groupID = null,
            string productID = null, bool usernameIsAuthenticated = false, string authenticateAPIResultInJson = null,
            string fileCacheSettingsInJson = null)
        {
            return await TaskRun<SignInResult>(null, () =>
            {
                // signIn checks the arguments, signs the user in to the Iris server and fills
                // the result, errMsg and returnCode telling why when it fails.
                SignInResult result = signIn(username, password, usernameIsAuthenticated, irisServerCredentials,
                    authenticateAPIResultInJson, productID, versionForLogging, fileCacheSettingsInJson, customerID, groupID);

                // Removing before adding leaves one handler after any number of sign-ins. It is
                // attached whatever the sign-in result was.
                AnnotationProjectManager.Instance.PropertyChanged -= Apm_PropertyChanged;
                AnnotationProjectManager.Instance.PropertyChanged += Apm_PropertyChanged;

                return result;
            });
        }

        /// <summary>
        /// Reacts only to IsLogin becoming false. When the annotations report sign-out from another
        /// place, that reason is published; otherwise inactivity is checked. Any other reason
        /// publishes nothing. Every logout then ends in InternalShutdown.
        /// </summary>
        private void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLogin")
            {
                if (!AnnotationProjectManager.Instance.IsLogin)
                {
                    if (this.axPlayerController.annotations.SignedOutFromAnotherPlace)
                    {
                        this.wampHostManager.publisher.SignedOutFromAnotherPlace();
                    }
                    else if (this.axPlayerController.annotations.SignedOutDueToInactivity)
                    {
                        this.wampHostManager.publisher.SignedOutDueToInactivity();
                    }

                    Log.Instance.AddAccessToFile("IsLogin changed to false to Shut down");
                    InternalShutdown();


                }
            }
        }

        public async Task<IEnumerable<EnvironmentProfilePreset_Data>> EnvironmentProfiles_GetAllPresetProfiles()
        {
            // Unlike the other methods, this awaits the manager directly rather than through
            // TaskRun, asking only for preset profiles.
            var res = await EnvironmentProfilesManager.Instance.GetGroupEnvironmentProfilesAsync(getPresetsOnly: true);

            // Any status other than Success is returned as null, so the caller gets no error
            // detail.
            if (res.ResultStatus != ResultStatus.Success)
            {
                return null;
            }

            return res.EnvironmentProfilePresetList;
        }
    }


}
