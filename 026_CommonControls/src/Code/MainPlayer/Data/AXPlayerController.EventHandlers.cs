/*
 * Handles events from the video player control, the controller's own property changes and a
 * one-second timer, and holds the play, pause, stop and jump commands of the player controller.
 * The property-change handler switches on the property name: it re-raises derived flags, copies
 * marks and volume into the current asset package, refreshes the mark-in/out displays and
 * publishes them, and resets per-asset state when the asset package changes. Each timer tick polls
 * frame size, bit rates and other status, counts down the jog accumulator, and merges per-track
 * Dolby metadata into the asset metadata. A change is signalled by storing a fresh token object.
 * Play, Pause and Stop call the base wrapper and also send the same action to synced instances
 * through instanceSyncManager when one exists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using WCFService;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        #region Request Cue Handler (when user hits Shuttle or Step)
        /// <summary>
        /// Finishes a timecode search when the player control reports that its cue is complete. The
        /// result is either a paused seek to the found frame or a miss, and both outcomes are
        /// reported through SearchCompleted.
        /// </summary>
        private void _AXPlayer_CueCompleteEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_CueCompleteEventEvent e)
        {
            // The prompt flag is read and cleared before the status check, so it only affects the
            // search it was set for, even when this call returns early below.
            var oldValue = UseSearchWithErrorPrompt;
            UseSearchWithErrorPrompt = false;
            // Cues that arrive outside a timecode search return here without raising
            // SearchCompleted and leave vtrStatus as it is.
            if (vtrStatus != VTRStatus.TIMECODESEARCH) return;
            long currentPos = e.currentPos;
            bool needReFresh = false;
            // Both ends of the range count as found. With playStartFrame 100 and playEndFrame 500,
            // a cue at 500 is accepted and a cue at 501 takes the else branch.
            if (currentPos >= playStartFrame && currentPos <= playEndFrame)
            {
                // The found frame is shown paused, because Pause runs before GoToPosition.
                // needReFresh tells SearchCompleted listeners that the position moved.
                Pause();
                GoToPosition(currentPos);
                needReFresh = true;
            }
            else
            {
                // The message box appears only when the prompt flag was set for this search and
                // the controller runs in GUI mode. Otherwise a miss is reported only as
                // SearchCompletedArgs(false).
                if (oldValue && isGUIMode())
                {
                    System.Windows.MessageBox.Show(resources.Strings.TimecodeSearch_CouldNotFind_MessageBoxContent, resources.Strings.TimecodeSearch_CouldNotFind_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            // SearchCompleted is raised before the status is reset, so its handlers still see
            // vtrStatus as TIMECODESEARCH.
            OnSearchCompleted(new SearchCompletedArgs(needReFresh));
            vtrStatus = VTRStatus.NOOP;
        }
        #endregion
        #region Mark In/Out information
        /// <summary>
        /// Rebuilds both mark displays. Play calls this after options changed for the next play.
        /// </summary>
        private void UpdateMarkInOutPositionInfo()
        {
            UpdateMarkInPositionInfo();
            UpdateMarkOutPositionInfo();
        }

        private void UpdateMarkInPositionInfo()
        {
            // Rebuilds the mark-in info from playStartFrame, the frame rate and both display
            // timecode strings. The result goes to wampHostManager's publisher only when a host
            // manager exists.
            markInPositionInfo.Update(playStartFrame, FrameRate, GetCurrentTimecodeString_ForCurrentDisplay(playStartFrame), GetCurrentControlTimecodeString_ForCurrentDisplay(playStartFrame));
            if (wampHostManager != null)
            {
                wampHostManager.publisher.MarkInPositionInfoChanged(markInPositionInfo);
            }
        }

        private void UpdateMarkOutPositionInfo()
        {
            // Mirrors the mark-in update for playEndFrame.
            markOutPositionInfo.Update(playEndFrame, FrameRate, GetCurrentTimecodeString_ForCurrentDisplay(playEndFrame), GetCurrentControlTimecodeString_ForCurrentDisplay(playEndFrame));
            if (wampHostManager != null)
            {
                wampHostManager.publisher.MarkOutPositionInfoChanged(markOutPositionInfo);
            }
        }
        #endregion
        #region Event Handlers
        //PropertyChange
        private void AXPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Dispatches on the changed property name. Each branch handles one name, and any name
            // not listed here is ignored. A playState change first re-raises every flag that is
            // derived from the play state.
            if (e.PropertyName == "playState")
            {
                OnPropertyChanged("isPlaying");
                OnPropertyChanged("isLoaded");
                OnPropertyChanged("isLoadedAndNotStopped");
                OnPropertyChanged("isLoadedAndNotPlaying");
                OnPropertyChanged("isLoadedAndPause");
                // On pause, the track position follows currentPosition, but not while the trackbar
                // mouse is down and not when resumePlaybackState holds a lastPosition. On stop,
                // the track goes back to playStartFrame.
                if (playState == PlayState.Pause)
                {
                    if (!trackBarMouseIsDown)
                    {
                        if (resumePlaybackState.lastPosition == null)
                            positionForTrack = currentPosition;
                    }
                }
                else if (playState == PlayState.Stop)
                {
                    positionForTrack = playStartFrame;
                }
                OnPropertyChanged("isInSlowMode");
                // Only CompareResult instances re-raise totalFrames and playEndFrame when the play
                // state changes.
                if (instanceType == AXPlayerInstanceType.CompareResult)
                {
                    OnPropertyChanged("totalFrames");
                    OnPropertyChanged("playEndFrame");
                }
            }
            else if (e.PropertyName == "slowMode")
            {
                OnPropertyChanged("isInSlowMode");
            }
            else if (e.PropertyName == "playStartFrame")
            {
                // While stopped, the track follows the new mark-in. The assignment is queued on
                // the dispatcher with BeginInvoke instead of running inline.
                if (playState == PlayState.Stop)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => positionForTrack = playStartFrame));
                }
                UpdateMarkInPositionInfo();
                // While inClearTrackBarState is set, the mark display still updates but the asset
                // package keeps its stored mark.
                if (inClearTrackBarState) return;
                if (currentAssetPackage != null)
                {
                    // A mark-in of 0 is stored as null, meaning no mark. For example,
                    // playStartFrame 0 stores null and playStartFrame 25 stores 25.
                    currentAssetPackage.markIn = playStartFrame == 0 ? (Nullable<long>)null : playStartFrame;
                }
            }
            else if (e.PropertyName == "playEndFrame")
            {
                UpdateMarkOutPositionInfo();
                if (inClearTrackBarState) return;
                if (currentAssetPackage != null)
                {
                    // A mark-out at or past the last frame is stored as null. With totalFrames
                    // 1000, playEndFrame 999 stores null and 998 stores 998.
                    currentAssetPackage.markOut = playEndFrame >= totalFrames - 1 ? (Nullable<long>)null : playEndFrame;
                }
            }
            else if (e.PropertyName == "volume")
            {
                if (currentAssetPackage != null)
                {
                    currentAssetPackage.volume = volume;
                }
            }
            else if (e.PropertyName == "isBusy")
            {
                // The wait cursor is shown or hidden synchronously on the UI thread, so the caller
                // waits until the cursor has changed.
                if (isBusy)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() => IXVELIO.WPF.Visuals.CursorHelper.BlockingUIWaitCursor.Show());
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() => IXVELIO.WPF.Visuals.CursorHelper.BlockingUIWaitCursor.Hide());
                }
            }
            else if (e.PropertyName == "currentAssetPackage")
            {
                // Clearing the previous frame sizes means the first timer tick for the new asset
                // only records the size and raises no FrameWidth or FrameHeight change.
                prevFrameWidth = null;
                prevFrameHeight = null;
                liveSubtitlesHandler.dictReceivedSubtitleEventData = null;
                importedReportDatas = null;
                RefreshAvaliableScalingOption();
                UpdateMainWindowTitle();
                RefreshMarkers();
                curioInfo = null;
                // Closing the asset (the package becomes null) also clears the position displays.
                if (currentAssetPackage == null)
                {
                    ClearForCloseFile();
                }
                // Gives the change token a new object, so listeners re-read the audio extra
                // metadata of the new asset.
                OnAssetMetadataAudioExtraMetadataChanged();
                externalSubtitlesLanguageDetectionStates = null;
            }
            else if(e.PropertyName == "positionDisplayMode")
            {
                // Maps each display mode to the highlight type of the same name. Any other mode
                // leaves highlightType unchanged, and nothing happens when positionInfo is null.
                if(positionInfo != null)
                {
                    if(positionDisplayMode == PositionDisplayMode.FRAME)
                        positionInfo.highlightType = PositionInfo.HighlightType.FRAME;
                    else if(positionDisplayMode == PositionDisplayMode.TCR)
                        positionInfo.highlightType = PositionInfo.HighlightType.TCR;
                    else if(positionDisplayMode == PositionDisplayMode.CTC)
                        positionInfo.highlightType = PositionInfo.HighlightType.CTC;
                    else if(positionDisplayMode == PositionDisplayMode.TIME)
                        positionInfo.highlightType = PositionInfo.HighlightType.TIME;
                }
            }
            else if(e.PropertyName == "mainWindow")
            {
                UpdateMainWindowTitle();
            }
            else if(e.PropertyName == "ocxStatus")
            {
                // Four load statuses each select a loading message for the asset being loaded. Any
                // other status, or no loading asset, leaves displayText unchanged. The text is set
                // on the UI thread.
                if(mainLoadingAsset != null)
                {
                    string msg = null;
                    if(ocxStatus == StatusChanged.LOADSTARTED)
                        msg = resources.Strings.LoadFile_LoadingFiles_VideoLoading;
                    else if(ocxStatus == StatusChanged.VIDEOLOADED)
                        msg = resources.Strings.LoadFile_LoadingFiles_TimecodeLoading;
                    else if(ocxStatus == StatusChanged.TIMECODELOADED)
                        msg = resources.Strings.LoadFile_LoadingFiles_AudioLoading;
                    else if(ocxStatus == StatusChanged.AUDIOLOADED)
                        msg = resources.Strings.LoadFile_LoadingFiles_SubtitleLoading;
                    if(msg != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            mainLoadingAsset.displayText = msg;
                        });
                    }
                }
            }
            else if(e.PropertyName == "timeCodeTrack")
            {
                // Switching the timecode track re-derives the timecode strings of the current,
                // mark-in and mark-out displays, then recalculates the subtitle offsets.
                positionInfo.RefreshTimecode();
                markInPositionInfo.RefreshTimecode();
                markOutPositionInfo.RefreshTimecode();
                subtitles.UpdateSubtitleOffsets(true);
            }
            else if(e.PropertyName == "IsExtendedFrameCountForTimecode")
            {
                if(subtitles != null)
                {
                    subtitles.UpdateSubtitleOffsets(true);
                }
            }
            else if(e.PropertyName == "isToolWindowVisibleChanged")
            {
                HandleToolWindowVisibleChanged();
            }
        }
        /// <summary>
        /// Saves the live caption type only when the remember option is on, the format is
        /// non-negative and within CC1..XDS, and it differs from the stored type. Settings are
        /// written only on a real change.
        /// </summary>
        public void SaveLastSelectedLiveCaptionTrack()
        {
            if(!appSet.subtitle.enableRememeberLastSelectedLiveCaptionTrackType)
                return;
            if(LiveSubtitlesFormat < 0)
                return;
            var type = (Subtitles.E_CCTYPES)LiveSubtitlesFormat;
            if(type >= Subtitles.E_CCTYPES.CC1 && type <= Subtitles.E_CCTYPES.XDS)
            {
                if(type != appSet.subtitle.lastSelectedLiveCaptionTrackType)
                {
                    appSet.subtitle.lastSelectedLiveCaptionTrackType = (Subtitles.E_CCTYPES)LiveSubtitlesFormat;
                    appSet.Save();
                }
            }
        }
        private void SetDefaultLiveCaptionTrack()
        {
            if(!appSet.subtitle.enableRememeberLastSelectedLiveCaptionTrackType)
                return;
            // The stored type is nullable. A null or out-of-range value leaves the subtitle format
            // as it is, and so does a null subtitles object.
            var type = appSet.subtitle.lastSelectedLiveCaptionTrackType;
            if(type != null)
            {
                if(type >= Subtitles.E_CCTYPES.CC1 && type <= Subtitles.E_CCTYPES.XDS)
                {
                    subtitles?.SelectLiveSubtitleFormat((int)type, false);
                }
            }
        }
        private void HandleToolWindowVisibleChanged()
        {
            SetToolWindowEnableForOCX();
        }
        /// <summary>
        /// Each meter or scope is enabled only when its docking panel is visible and the license
        /// holds the matching flag. For example, a hidden Vectorscope panel turns EnableVectorscope
        /// off whatever the license says. Instances that are not the main one return first and keep
        /// their current flags.
        /// </summary>
        public void SetToolWindowEnableForOCX()
        {
            if(notForMainInstance)
                return;

            MainDockingManager dm = MainDockingManager.Instance();
            LicenseMgr lm = LicenseMgr.Instance();
            EnableAudioMeter = dm.IsPanelVisible(dm.GetPanel(MainDockingManager.AppDockPanel.PanelID.AudioMeter))
                               && lm.HasFlag(LicenseFlag.VIEW_AUDIO_PARADE_METER);
            EnableAudioPhase = dm.IsPanelVisible(dm.GetPanel(MainDockingManager.AppDockPanel.PanelID.AudioPhaseMeter))
                               && lm.HasFlag(LicenseFlag.VIEW_AUDIO_PHASE_METER);
            EnableAudioWaveform = dm.IsPanelVisible(dm.GetPanel(MainDockingManager.AppDockPanel.PanelID.AudioWaveforms))
                                  && lm.HasFlag(LicenseFlag.VIEW_AUDIO_WAVEFORM);
            EnableSpectrascope = dm.IsPanelVisible(dm.GetPanel(MainDockingManager.AppDockPanel.PanelID.Spectrascope))
                                 && lm.HasFlag(LicenseFlag.VIEW_AUDIO_SPECTROSCOPE);
            EnableVectorscope = dm.IsPanelVisible(dm.GetPanel(MainDockingManager.AppDockPanel.PanelID.Vectorscope))
                                && lm.HasFlag(LicenseFlag.VIEW_VIDEO_VECTORSCOPE);
            EnableWaveform = dm.IsPanelVisible(dm.GetPanel(MainDockingManager.AppDockPanel.PanelID.Waveform))
                             && lm.HasFlag(LicenseFlag.VIEW_VIDEO_WAVEFORM);
        }

        /// <summary>
        /// Does nothing while an asset package is still set. Otherwise the track goes back to
        /// playStartFrame and each position display that exists is cleared.
        /// </summary>
        void ClearForCloseFile()
        {
            if (currentAssetPackage != null)
                return;
            positionForTrack = playStartFrame;
            if (positionInfo != null)
            {
                positionInfo.Clear();
            }
            if (markOutPositionInfo != null)
            {
                markOutPositionInfo.Clear();
            }
            if (markInPositionInfo != null)
            {
                markInPositionInfo.Clear();
            }
        }
        //Timer
        private void oneSecondTimer_Tick(object sender, EventArgs e)
        {
            // The timer is halted while this handler runs and restarted only after all the work
            // below.
            oneSecondTimer?.Stop();

            OnPropertyChanged("CPUUsage");
            // A frame size change is raised only when a previous value exists, no load has started
            // and the size differs. The previous value is recorded on every tick, so after an
            // asset switch (previous value null) the first tick only records it.
            if (!loadStart && prevFrameWidth != null && FrameWidth != prevFrameWidth)
                OnPropertyChanged("FrameWidth");
            prevFrameWidth = FrameWidth;
            if (!loadStart && prevFrameHeight != null && FrameHeight != prevFrameHeight)
                OnPropertyChanged("FrameHeight");
            prevFrameHeight = FrameHeight;
            if (isLoadedButNotLoadingFile)
            {
                OnPropertyChanged("genlockStatus");
                refreshCurrentAFD();
                refreshContentMeta();
                OnPropertyChanged("pcAudioMode");
                OnPropertyChanged("videoBitRate");
                OnPropertyChanged("audioBitRate");
            }
            // The countdown lets the jog accumulator live for a number of ticks. A countdown of 3
            // clears the accumulator on the third tick, and a countdown already at 0 leaves it
            // alone.
            if (jogAccumulatorCountdown > 0)
            {
                jogAccumulatorCountdown--;
                if (jogAccumulatorCountdown == 0)
                {
                    jogAccumulator = 0;
                }
            }
            // The Dolby metadata is polled every tick, but only while a file is loaded and not
            // loading.
            if (isLoadedButNotLoadingFile)
                GetAudioTracksRealTimeExtraMetadata();
            OnOneSecondTimerHit();
            oneSecondTimer?.Start();
        }
        #endregion        
        #region assetMetadataAudioExtraMetadataChanged
        /// <summary>
        /// Holds an opaque token whose value carries no data. Only its identity changes, and that
        /// change is what raises the notification.
        /// </summary>
        private Object _assetMetadataAudioExtraMetadataChanged;
        public Object assetMetadataAudioExtraMetadataChanged
        {
            get
            {
                return _assetMetadataAudioExtraMetadataChanged;
            }
            set
            {
                if (Object.Equals(_assetMetadataAudioExtraMetadataChanged, value)) return;
                _assetMetadataAudioExtraMetadataChanged = value;
                OnPropertyChanged("assetMetadataAudioExtraMetadataChanged");
            }
        }

        public void OnAssetMetadataAudioExtraMetadataChanged()
        {
            // A new Object never equals the previous token, so each call passes the setter's
            // equality check and raises the change notification.
            assetMetadataAudioExtraMetadataChanged = new Object();
        }
        /// <summary>
        /// Merges the real-time Dolby metadata of each current audio track into
        /// assetMetadata.audios, using trackNo as the list index. It returns early when metadata,
        /// audio list, track info or tracks are missing. Tracks whose number falls outside
        /// 0..Count-1 are skipped.
        /// </summary>
        private void GetAudioTracksRealTimeExtraMetadata()
        {
            if (assetMetadata == null)
                return;
            List<AssetMetadata.Audio> audios = assetMetadata.audios;
            if (audios.IsNullOrEmpty())
                return;
            if (currentAudioTracksInfo == null)
                return;
            var tracks = currentAudioTracksInfo.tracks;
            if (tracks == null)
                return;
            bool changed = false;
            foreach (var track in tracks)
            {
                if (track.trackNo >= 0 && track.trackNo < audios.Count())
                {
                    var assetMetadataAudio = audios[track.trackNo];
                    // extraMetadata is created on demand, so the merge below always has a target
                    // object.
                    if (assetMetadataAudio.extraMetadata == null)
                        assetMetadataAudio.extraMetadata = new AssetMetadata.Audio.ExtraMetadata();
                    var metaData = assetMetadataAudio.extraMetadata;
                    var ddpStatus = GetDDPEvolutionStatus(track.trackNo);
                    // The same merge is used for each of the four metadata kinds. When either side
                    // is null, the stored value is replaced, and clearing it to null does not
                    // count as a change. When both exist, the new values are copied into the
                    // stored object in place, and a change is found by comparing its JSON before
                    // and after.
                    if (metaData.dolbyDigitalPlusEvolutionStatus == null || ddpStatus == null)
                    {
                        metaData.dolbyDigitalPlusEvolutionStatus = ddpStatus;
                        if (ddpStatus != null)
                            changed = true;
                    }
                    else
                    {
                        var org = metaData.dolbyDigitalPlusEvolutionStatus;
                        // Comparing JSON snapshots detects a change without any equality members
                        // on the metadata types. Since the object is updated in place, anything
                        // already holding it sees the new values.
                        var oldValue = JsonConvert.SerializeObject(org);
                        org.CopyAndSetPropertyValue(ddpStatus);
                        if (JsonConvert.SerializeObject(org) != oldValue)
                            changed = true;
                    }
                    var ddpMetaData = GetDDPMetadata(track.trackNo);
                    if (metaData.dolbyDigitalPlusMetadata == null || ddpMetaData == null)
                    {
                        metaData.dolbyDigitalPlusMetadata = ddpMetaData;
                        if (ddpMetaData != null)
                            changed = true;
                    }
                    else
                    {
                        var org = metaData.dolbyDigitalPlusMetadata;
                        var oldValue = JsonConvert.SerializeObject(org);
                        org.CopyAndSetPropertyValue(ddpMetaData);
                        if (JsonConvert.SerializeObject(org) != oldValue)
                            changed = true;
                    }

                    var dolbyAtmosMetaData = GetDolbyAtmosMetadata(track.trackNo);
                    if (metaData.dolbyAtmosMetadata == null || dolbyAtmosMetaData == null)
                    {
                        metaData.dolbyAtmosMetadata = dolbyAtmosMetaData;
                        if (dolbyAtmosMetaData != null)
                            changed = true;
                    }
                    else
                    {
                        var org = metaData.dolbyAtmosMetadata;
                        var oldValue = JsonConvert.SerializeObject(org);
                        org.CopyAndSetPropertyValue(dolbyAtmosMetaData);
                        if (JsonConvert.SerializeObject(org) != oldValue)
                            changed = true;
                    }

                    var dolbyEMetaData = GetDolbyEMetadata(track.trackNo);
                    if (metaData.dolbyEMetadata == null || dolbyEMetaData == null)
                    {
                        metaData.dolbyEMetadata = dolbyEMetaData;
                        if (dolbyEMetaData != null)
                            changed = true;
                    }
                    else
                    {
                        var org = metaData.dolbyEMetadata;
                        var oldValue = JsonConvert.SerializeObject(org);
                        org.CopyAndSetPropertyValue(dolbyEMetaData, true);
                        if (JsonConvert.SerializeObject(org) != oldValue)
                            changed = true;
                    }

                    // Sample rate, data rate and dialnorm from DD+ overwrite the audio fields when
                    // they differ. A dialnorm of "-24 dBFS" becomes -24, and text that does not
                    // parse is ignored.
                    if (metaData.dolbyDigitalPlusMetadata != null)
                    {
                        bool hasValueChanged = false;
                        if (metaData.dolbyDigitalPlusMetadata.SampleRate.HasValue &&
                           metaData.dolbyDigitalPlusMetadata.SampleRate.Value != assetMetadataAudio.sampling)
                        {
                            assetMetadataAudio.sampling = metaData.dolbyDigitalPlusMetadata.SampleRate.Value;
                            hasValueChanged = true;
                        }
                        if (metaData.dolbyDigitalPlusMetadata.DataRate.HasValue &&
                            metaData.dolbyDigitalPlusMetadata.DataRate.Value != assetMetadataAudio.bitrate)
                        {
                            assetMetadataAudio.bitrate = metaData.dolbyDigitalPlusMetadata.DataRate.Value;
                            hasValueChanged = true;
                        }
                        if (!metaData.dolbyDigitalPlusMetadata.DialNorm.IsNullOrEmpty())
                        {
                            try
                            {
                                var dialnorm = Convert.ToInt32(metaData.dolbyDigitalPlusMetadata.DialNorm.Replace(" dBFS", ""));
                                if (dialnorm != assetMetadataAudio.dialnorm)
                                {
                                    assetMetadataAudio.dialnorm = dialnorm;
                                    hasValueChanged = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Audio validation reruns only in the main instance. In other instances
                        // these field updates do not set changed from this block.
                        if (hasValueChanged && !notForMainInstance)
                        {
                            ValidationManager.Instance.ValidateAudio();
                            changed = true;
                        }
                    }
                    // The Atmos block runs after the DD+ block, so when both are present the Atmos
                    // sample rate, data rate and dialnorm are the values that remain.
                    if (metaData.dolbyAtmosMetadata != null)
                    {
                        bool hasValueChanged = false;
                        if (metaData.dolbyAtmosMetadata.SampleRate.HasValue &&
                           metaData.dolbyAtmosMetadata.SampleRate.Value != assetMetadataAudio.sampling)
                        {
                            assetMetadataAudio.sampling = metaData.dolbyAtmosMetadata.SampleRate.Value;
                            hasValueChanged = true;
                        }
                        if (metaData.dolbyAtmosMetadata.DataRate.HasValue &&
                            metaData.dolbyAtmosMetadata.DataRate.Value != assetMetadataAudio.bitrate)
                        {
                            assetMetadataAudio.bitrate = metaData.dolbyAtmosMetadata.DataRate.Value;
                            hasValueChanged = true;
                        }
                        if (!metaData.dolbyAtmosMetadata.DialNorm.IsNullOrEmpty())
                        {
                            try
                            {
                                var dialnorm = Convert.ToInt32(metaData.dolbyAtmosMetadata.DialNorm.Replace(" dBFS", ""));
                                if (dialnorm != assetMetadataAudio.dialnorm)
                                {
                                    assetMetadataAudio.dialnorm = dialnorm;
                                    hasValueChanged = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (hasValueChanged && !notForMainInstance)
                        {
                            ValidationManager.Instance.ValidateAudio();
                            changed = true;
                        }
                    }
                    // Dolby E only supplies a sample rate. It runs last, so its rate overrides the
                    // ones set by DD+ and Atmos.
                    if (metaData.dolbyEMetadata != null)
                    {
                        bool hasValueChanged = false;
                        if (metaData.dolbyEMetadata.SampleRate.HasValue)
                        {
                            var sr = metaData.dolbyEMetadata.SampleRate.Value;
                            if (sr != assetMetadataAudio.sampling)
                            {
                                assetMetadataAudio.sampling = sr;
                                hasValueChanged = true;
                            }
                        }
                        if (hasValueChanged && !notForMainInstance)
                        {
                            ValidationManager.Instance.ValidateAudio();
                            changed = true;
                        }
                    }
                }
            }
            // One token change is raised per pass, however many tracks changed.
            if (changed)
            {
                OnAssetMetadataAudioExtraMetadataChanged();
            }
        }
        #endregion

        #region InstanceManager.PipeMessageReceived
        private void Instance_PipeMessageReceived(object sender, InstanceManager.PipeMessageReceivedArgs e)
        {
            // Only the main player acts on another launch, as HandleCommandLineArgs decides: its
            // arguments are applied first, and then any hyperlink action in them is run.
            if (notForMainInstance)
                return;
            HandleCommandLineArgs(e.pipeMessage.args);
            ExecuteFromHyperlink(e.pipeMessage.args);
        }
        public void ExecuteFromHyperlink(CommandLineArgs args)
        {
            annotations.HandleExecuteFromHyperlink(args, mainPlayer);
        }
        #endregion
        #region Log
        public void AddLog(string sMessage, Logger.LogState log_State, LogParams logParams = null, bool logToLogViewerOnly = false)
        {
            // The log call is marshalled synchronously to the UI thread, so the caller waits until
            // the entry is written.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                logHandler.LogData(sMessage, log_State, logParams, logToLogViewerOnly);
            });
        }
        #endregion
        #region Audio Routing Mappings
        /// <summary>
        /// Steps run in a fixed order: clear solo on every channel, optionally reset the routing,
        /// apply routes, mute, then unmute. Because unmute runs last, a channel in both lists ends
        /// up unmuted. Routes or channel numbers with no matching output channel are ignored. A
        /// null map changes nothing.
        /// </summary>
        public void ApplyAudioRoutingMappings(CommandLineArgs.AudioRoutingMappings maps)
        {
            if(maps == null)
                return;
            var currentChannels = audioChannelsForOutput;
            currentChannels.ForEach(r => r.IsSolo = false);
            if(maps.clearMappingFirst)
            {
                foreach(var c in currentChannels)
                {
                    // The reset routes each output to its own input, so channel 3 gets [3].
                    c.DataChannelNo = new List<int> { c.ChannelNo };
                }
            }
            // apply routing maps
            var routes = maps.routes;
            if(!routes.IsNullOrEmpty())
            {
                foreach(var route in routes)
                {
                    var ch = currentChannels.FirstOrDefault(c => c.ChannelNo == route.outputChannelNo);
                    if(ch != null)
                    {
                        // The route's input list is copied rather than shared with the channel.
                        ch.DataChannelNo = new List<int>(route.inputChannelNo);
                    }
                }
            }
            // mute channels
            var muteChannels = maps.muteChannels;
            if(muteChannels != null)
            {
                if(muteChannels.applyAll)
                    currentChannels.ForEach(r => r.IsMute = true);
                else
                {
                    foreach(var chNo in muteChannels.channels)
                    {
                        var channel = currentChannels.FirstOrDefault(c => c.ChannelNo == chNo);
                        if(channel != null)
                        {
                            channel.IsMute = true;
                        }
                    }
                }
            }
            // unmute channels
            var unmuteChannels = maps.unmuteChannels;
            if(unmuteChannels != null)
            {
                if(unmuteChannels.applyAll)
                    currentChannels.ForEach(r => r.IsMute = false);
                else
                {
                    foreach(var chNo in unmuteChannels.channels)
                    {
                        var channel = currentChannels.FirstOrDefault(c => c.ChannelNo == chNo);
                        if(channel != null)
                        {
                            channel.IsMute = false;
                        }
                    }
                }
            }
            // A single audioChannels notification covers all the changes made above.
            OnPropertyChanged("audioChannels");
        }
        #endregion
        #region Playing
        /// <summary>
        /// Returns 1 when nothing is loaded. The resume state is cleared and any cue is cancelled
        /// on each call. When already in normal play it returns 0 before assigning speed or slow
        /// mode, so a new speed is not applied then. Synced instances get the play unless
        /// stopFireInstanceSync is set.
        /// </summary>
        public uint Play(int inSpeed = 1, int inSlowMode = 1, bool stopFireInstanceSync = false)
        {
            if(!isLoaded)
                return (uint)1;
            resumePlaybackState.Clear();//clear after each play button clicked
            CancelCue();
            if(playState == PlayState.PlayNormal) return 0;
            speed = inSpeed;
            slowMode = inSlowMode;
            if(!stopFireInstanceSync && instanceSyncManager != null)
            {
                instanceSyncManager.host.DoAction(s => s.Play(positionForTrackInSec, inSpeed, inSlowMode));
            }

            uint ret = base.Play();
            // optionsChangedForNextPlay is used once, after the base play: the asset metadata and
            // mark displays are refreshed, then the flag is cleared.
            if(optionsChangedForNextPlay)
            {
                RefreshAssetMetadata();
                UpdateMarkInOutPositionInfo();
            }
            optionsChangedForNextPlay = false;
            return ret;
        }

        public void UnsetSlowMode()
        {
            SetSlowMode(1);
        }
        /// <summary>
        /// Only stores slow mode and direction and does not start playback. A rewind gives speed
        /// -1.
        /// </summary>
        public void SetSlowMode(int inSlowMode, bool isRewind = false)
        {
            slowMode = inSlowMode;
            speed = isRewind ? -1 : 1;
        }

        /// <summary>
        /// Goes through Play, so it is subject to Play's checks, including the early return while
        /// already in normal play.
        /// </summary>
        public uint PlayInSlowMode(int inSlowMode, bool isRewind = false)
        {
            int speed = isRewind ? -1 : 1;
            return Play(speed, inSlowMode);
        }

        /// <summary>
        /// Synced instances get a Pause, and then, after the local base.Pause, a GoToPosition. Both
        /// use positionForTrackInSec.
        /// </summary>
        public override uint Pause()
        {
            if (instanceSyncManager != null)
            {
                instanceSyncManager.host.DoAction(s => s.Pause(positionForTrackInSec));
            }
            var ret = base.Pause();
            if(instanceSyncManager != null)
            {
                instanceSyncManager.host.DoAction(s => s.GoToPosition(positionForTrackInSec));
            }
            return ret;
        }
        /// <summary>
        /// Unlike Play, Stop is always forwarded to synced instances. vtrStatus is set to STOP
        /// after the base stop.
        /// </summary>
        public override uint Stop()
        {
            if (instanceSyncManager != null)
            {
                instanceSyncManager.host.DoAction(s => s.Stop());
            }
            var ret = base.Stop();
            vtrStatus = VTRStatus.STOP;
            return ret;
        }
        /// <summary>
        /// Toggles playback. Resuming always uses normal speed and no slow mode.
        /// </summary>
        public void PlayPause()
        {
            if(isPlaying)
                Pause();
            else
                Play(1, 1);
        }
        public void JumpToStart()
        {
            JumpToPosition(playStartFrame);
        }
        public void JumpToEnd()
        {
            JumpToPosition(playEndFrame);
        }
        /// <summary>
        /// Pauses only when loaded and not stopped, so a stopped player seeks without entering
        /// pause.
        /// </summary>
        private void JumpToPosition(long position)
        {
            if(isLoadedAndNotStopped)
                Pause();
            GoToPosition(position);
        }
        #endregion
    }
}
