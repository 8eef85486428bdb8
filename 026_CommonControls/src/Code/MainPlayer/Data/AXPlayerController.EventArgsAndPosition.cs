/*
 * Supplies the player controller's event-argument types, its position display model and its
 * scrub-resume logic, plus helpers for loudness measurement, subtitle language detection and
 * start-up wiring. PositionInfo keeps raw and formatted position strings and mirrors one of them
 * into highlightDisplay, chosen by highlightType; PositionInfo_Changed copies that choice to the
 * mark-in and mark-out instances and to the player's display mode. ResumePlaybackState is fed from
 * three places (drag start, position callbacks and mouse-up) and restarts playback only after both
 * the mouse is released and the target frame has been reported. The loudness methods build fresh
 * lists on each call from settings, track info and the mixer.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using IXVELIO.Video;
using IXVELIO.Audio;
using System.Windows;
using System.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using IXVELIO.ProgramPattern;
using IXVELIO;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using IXVELIO.Attributes;
using CommonClass;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.PackageReader;
using System.IO;
using IXVELIO.Diagnostics;
using CommonControls.Code.MainPlayer.LanguageDetection;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        #region Search

      
        /// <summary>
        /// Reports whether a search succeeded; the flag is fixed by the constructor but can still
        /// be reassigned through its public setter.
        /// </summary>
        public class SearchCompletedArgs : EventArgs
        {
            public bool success { get;  set; }

            public SearchCompletedArgs(bool inSuccess)
            {
                success = inSuccess;
            }
        }

        #endregion

        /// <summary>
        /// The parameterless constructor leaves show at false, so a handler reads "hide" unless the
        /// raiser sets it.
        /// </summary>
        public class ShowPlayerEventArgs : EventArgs
        {
            /// <summary>
            /// if true, show; otherwise, hide
            /// </summary>
            public bool show { get; set; }
            public ShowPlayerEventArgs() : base()
            {
            }
        }

        /// <summary>
        /// Adds no members; everything a handler sees comes from CancellableEventArgs.
        /// </summary>
        public class BeforeLoadFileEventArgs : CancellableEventArgs
        {
            public BeforeLoadFileEventArgs() : base()
            {
            }
        }

        /// <summary>
        /// Pairs a load result with its timing statistics so both reach handlers in one object.
        /// </summary>
        public class LoadFileResultWithStats
        {
            public LoadFileResult LoadFileResult { get; set; }
            public LoadFileProcessingTimeStatistics ProcessingTimeStats { get; set; }
        }

        /// <summary>
        /// Carries the load outcome to handlers after loading; the property stays null unless the
        /// raiser assigns it.
        /// </summary>
        public class AfterLoadFileEventArgs : CancellableEventArgs
        {
            public LoadFileResultWithStats LoadFileResultWithStats { get; set; }

            public AfterLoadFileEventArgs() : base()
            {
            }
        }

        public class BeforeCloseFileEventArgs : CancellableEventArgs
        {
            public BeforeCloseFileEventArgs() : base()
            {
            }
        }

        /// <summary>
        /// propertyName names which file-information value changed, and fileInformation carries the
        /// object holding it.
        /// </summary>
        public class PackageReaderAssetFileInformationChangedEventArgs : EventArgs
        {
            public string propertyName { get; set; }
            public CommonControls.Code.PackageReader.Datas.BaseFileAsset.FileInformation fileInformation { get; set; }
            public PackageReaderAssetFileInformationChangedEventArgs() : base()
            {

            }
        }
        public class PackageReaderIMFPhotonValidationFinishEventArgs : EventArgs
        {
            public CommonControls.Code.IMF.Datas.Data.PhotonValidateProcess photonValidateProcess { get; set; }
            public PackageReaderIMFPhotonValidationFinishEventArgs() : base()
            {

            }
        }
        public class OpenAssetLoadingMessageChangedEventArgs : EventArgs
        {
            public string msg { get; set; }
            public OpenAssetLoadingMessageChangedEventArgs() : base()
            {

            }
        }
        /// <summary>
        /// Stores the measurement works collection passed in; the property is private, so only this
        /// class reads it.
        /// </summary>
        public class LoudnessMeasurementCompletedArgs : EventArgs
        {
            private ExObservableCollection<LoudnessMeasurementWork> loudnessMeasurementWorks { get; set; }

            public LoudnessMeasurementCompletedArgs(ExObservableCollection<LoudnessMeasurementWork> inWorks)
            {
                loudnessMeasurementWorks = inWorks;
            }
        }

        /// <summary>
        /// Holds one position in four text forms plus the raw frame number, and copies the form
        /// selected by highlightType into highlightDisplay. Every setter returns early when the
        /// value is unchanged, so bindings see a change notification only for real changes.
        /// </summary>
        public class PositionInfo : ObjectWithApplyDefaultValue
        {
            public enum HighlightType
            {
                TIME,
                TCR,
                CTC,
                FRAME,
            }

            /// <summary>
            /// The field initializer and the DefaultValue attribute both give TCR, so a new
            /// instance and one reset to defaults agree.
            /// </summary>
            HighlightType _highlightType = HighlightType.TCR;
            [System.ComponentModel.DefaultValue(HighlightType.TCR)]
            public HighlightType highlightType
            {
                get
                {
                    return _highlightType;
                }
                set
                {
                    if (_highlightType == value)
                        return;
                    _highlightType = value;
                    OnPropertyChanged(nameof(highlightType));
                }
            }

            string _time;
            /// <summary>
            /// These DefaultDisplayValue placeholders are what UpdateHighlightDisplay shows when no
            /// file is open or the value is empty.
            /// </summary>
            [IXVELIO.Attributes.DefaultDisplayValue("--:--:--.---")]
            public string time
            {
                get
                {
                    return _time;
                }
                set
                {
                    // Ordinal comparison treats two nulls as equal, so clearing an already-null
                    // value raises no notification.
                    if (string.Equals(_time, value, StringComparison.Ordinal))
                        return;
                    _time = value;
                    OnPropertyChanged(nameof(time));
                }
            }
            string _timecode;
            [IXVELIO.Attributes.DefaultDisplayValue("--:--:--;--")]
            public string timecode
            {
                get
                {
                    return _timecode;
                }
                set
                {
                    if (string.Equals(_timecode, value, StringComparison.Ordinal))
                        return;
                    _timecode = value;
                    OnPropertyChanged(nameof(timecode));
                }
            }
            string _controlTimecode;
            [IXVELIO.Attributes.DefaultDisplayValue("--:--:--;--")]
            public string controlTimecode
            {
                get
                {
                    return _controlTimecode;
                }
                set
                {
                    if (string.Equals(_controlTimecode, value, StringComparison.Ordinal))
                        return;
                    _controlTimecode = value;
                    OnPropertyChanged(nameof(controlTimecode));
                }
            }
            string _frame;
            [IXVELIO.Attributes.DefaultDisplayValue("--")]
            public string frame
            {
                get
                {
                    return _frame;
                }
                set
                {
                    if (string.Equals(_frame, value, StringComparison.Ordinal))
                        return;
                    _frame = value;
                    OnPropertyChanged(nameof(frame));
                }
            }
            /// <summary>
            /// Null means no position has been reported since construction or the last Clear, and
            /// that null gates both the frame refresh and RefreshTimecode.
            /// </summary>
            long? _frameNumber;
            /// <summary>
            /// Frame number of the raw clip before remapping timecode
            /// </summary>
            public long? frameNumber
            {
                get
                {
                    return _frameNumber;
                }
                set
                {
                    if (_frameNumber == value)
                        return;
                    _frameNumber = value;
                    OnPropertyChanged(nameof(frameNumber));
                }
            }

            string _highlightDisplay;
            /// <summary>
            /// According to highlight setting, show the specific value.
            /// </summary>
            public string highlightDisplay
            {
                get
                {
                    return _highlightDisplay;
                }
                set
                {
                    if (string.Equals(_highlightDisplay, value, StringComparison.Ordinal))
                        return;
                    _highlightDisplay = value;
                    OnPropertyChanged(nameof(highlightDisplay));
                }
            }

            AXPlayerController axPlayerController;
            /// <summary>
            /// Subscribes to the controller so frame-offset refreshes reach this instance, computes
            /// an initial highlightDisplay, and listens to its own changes so switching
            /// highlightType recomputes the display.
            /// </summary>
            public PositionInfo(AXPlayerController in_axPlayerController)
            {
                axPlayerController = in_axPlayerController;
                // Prevent duplicate binding
                axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
                axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

                UpdateHighlightDisplay();

                // Without this handler, changing highlightType would leave highlightDisplay
                // showing the previously selected form until the next Update.
                PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(highlightType))
                    {
                        UpdateHighlightDisplay();
                    }
                };
            }

            private void AxPlayerController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // A display-frame refresh from the controller re-derives frame from the stored raw
                // number, so a changed display offset shows without a new seek.
                if (e.PropertyName == nameof(displayFrameNoRefresh))
                {
                    // Skipped after Clear or before the first Update, otherwise a placeholder
                    // display would be overwritten by a stale frame.
                    if (frameNumber != null) // if reported by player via callback
                    {
                        UpdateFrameForDisplay();
                        UpdateHighlightDisplay();
                    }
                }
            }
            /// <summary>
            /// Converts the raw frameNumber through the controller's GetDisplayFrameNo into the
            /// frame string; with no raw number the old frame string is kept as is.
            /// </summary>
            void UpdateFrameForDisplay()
            {
                if (frameNumber != null)
                {
                    long frameWithDisplayOffset = axPlayerController.GetDisplayFrameNo(frameNumber.Value);
                    frame = frameWithDisplayOffset.ToString();
                }
            }

            /// <summary>
            /// Steps run in a fixed order: the timecode strings, then time computed from position
            /// and framerate, then the raw frame and its display form, and highlightDisplay last so
            /// it reads the values just set.
            /// </summary>
            public void Update(long position, double framerate, string inTimecode, string inControlTimecode)
            {
                timecode = inTimecode;
                controlTimecode = inControlTimecode;

                // Test cases: bug id 14857,
                time = VideoHelper.GetTimeDataFromFrame(position, framerate).getDisplayString;

                frameNumber = position;
                UpdateFrameForDisplay();

                UpdateHighlightDisplay();
            }


            /// <summary>
            /// Rebuilds every string from the stored raw frame using the controller's current frame
            /// rate and timecode formatting, for when those settings change but the position does
            /// not; it does nothing if no position is known.
            /// </summary>
            public void RefreshTimecode()
            {
                if (frameNumber == null)
                    return;
                // This local shadows the frame property; from here on it is the raw number, not
                // the display string.
                long frame = frameNumber.Value;
                double framerate = axPlayerController.FrameRate;
                string inTimecode = axPlayerController.GetCurrentTimecodeString_ForCurrentDisplay(frame);
                string inControlTimecode = axPlayerController.GetCurrentControlTimecodeString_ForCurrentDisplay(frame);
                Update(frame, framerate, inTimecode, inControlTimecode);
            }

            /// <summary>
            /// Nulls the raw frame first so later refresh events from the controller stop rewriting
            /// frame, then recomputes the display, which then falls back to the selected
            /// placeholder.
            /// </summary>
            public void Clear()
            {
                frameNumber = null;
                time = null;
                timecode = null;
                controlTimecode = null;
                frame = null;

                UpdateHighlightDisplay();
            }

            /// <summary>
            /// Looks up the DefaultDisplayValue attribute on the named property of this object;
            /// properties without one, such as frameNumber or highlightDisplay, yield null.
            /// </summary>
            public string GetDefaultDisplayValue(string propertyName)
            {
                var att = ObjectExtensions.GetCustomAttrbuteByPropertyName<IXVELIO.Attributes.DefaultDisplayValueAttribute>(this, propertyName);
                return att?.DisplayValue;
            }

            /// <summary>
            /// For the selected form, shows its value when a package is open and the value is
            /// non-empty, otherwise its placeholder; when the placeholder is null the raw value,
            /// even null, is kept. Example: with TCR selected and no package open, a timecode of
            /// "01:00:00;00" still displays "--:--:--;--".
            /// </summary>
            private void UpdateHighlightDisplay()
            {
                string highlightValueText = null;
                // An open file is judged only by currentAssetPackage being non-null, so values
                // left over after closing are hidden behind placeholders.
                bool isOpenedFile = axPlayerController.currentAssetPackage != null;
                if (highlightType == HighlightType.FRAME)
                {
                    highlightValueText = frame;
                    if (!isOpenedFile || StringExtensions.IsNullOrEmpty(highlightValueText))
                    {
                        var defaultDisplayValue = GetDefaultDisplayValue(nameof(frame));
                        highlightValueText = defaultDisplayValue ?? highlightValueText;
                    }
                    highlightDisplay = highlightValueText;
                }
                else if (highlightType == HighlightType.TIME)
                {
                    highlightValueText = time;
                    if (!isOpenedFile || StringExtensions.IsNullOrEmpty(highlightValueText))
                    {
                        var defaultDisplayValue = GetDefaultDisplayValue(nameof(time));
                        highlightValueText = defaultDisplayValue ?? highlightValueText;
                    }
                    highlightDisplay = highlightValueText;
                }
                else if (highlightType == HighlightType.TCR)
                {
                    highlightValueText = timecode;
                    if (!isOpenedFile || StringExtensions.IsNullOrEmpty(highlightValueText))
                    {
                        var defaultDisplayValue = GetDefaultDisplayValue(nameof(timecode));
                        highlightValueText = defaultDisplayValue ?? highlightValueText;
                    }
                    highlightDisplay = highlightValueText;
                }
                else if (highlightType == HighlightType.CTC)
                {
                    highlightValueText = controlTimecode;
                    if (!isOpenedFile || StringExtensions.IsNullOrEmpty(highlightValueText))
                    {
                        var defaultDisplayValue = GetDefaultDisplayValue(nameof(controlTimecode));
                        highlightValueText = defaultDisplayValue ?? highlightValueText;
                    }
                    highlightDisplay = highlightValueText;
                }
            }
        }
        /// <summary>
        /// Builds the input loudness list from up to three sources appended in this order: enabled
        /// custom configs, active input tracks, and active mixer outputs. Entries for which
        /// GetAudioTrackLoudnessParams returns null are dropped, so the list may be shorter than
        /// the sources.
        /// </summary>
        public List<AudioTrackLoudnessParams> GetAllAudioTrackLoudnessParams()
        {
            List<AudioTrackLoudnessParams> results = new List<AudioTrackLoudnessParams>();

            AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;

            //add "Input" measurement configs - From Custom Configs
            if (appSettings.loudnessMonitor.EnableInputLoudnessMeasurement_FromCustomConfigs)
            {
                ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> configs = appSettings.loudnessMonitor.InputLoudnessMeasurementConfigs;

                if (!configs.IsNullOrEmpty())
                {
                    // Only enabled configs count, and each one's position in this filtered list is
                    // used as its track ID. Example: configs A (on), B (off), C (on) give IDs 0
                    // and 1, described as "A" and "C".
                    List<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> enabled = configs.Where(c => c.IsEnabled).ToList();
                    for (int i = 0, count = enabled.Count; i < count; i++)
                    {
                        var audioTrackLoudnessParams = GetAudioTrackLoudnessParams((ulong)i, false, true);
                        if (audioTrackLoudnessParams != null)
                        {
                            audioTrackLoudnessParams.description = enabled[i].Name;
                            results.Add(audioTrackLoudnessParams);
                        }
                    }
                }
            }

            //add "Input" measurement configs - From Input Tracks
            if (appSettings.loudnessMonitor.EnableInputLoudnessMeasurement_FromInputTracks)
            {
                // The null-conditional read makes missing track info behave like an empty track
                // list.
                var tracks = currentAudioTracksInfo?.tracks;
                if (!tracks.IsNullOrEmpty())
                {
                    foreach (var track in tracks)
                    {
                        if (track.isActive)
                        {
                            // The track number is mapped to the player's unique ID before the
                            // lookup; inactive tracks are skipped.
                            ulong unique_id = GetAudioTrackIDFromIndex(track.trackNo, true);
                            var audioTrackLoudnessParams = GetAudioTrackLoudnessParams(unique_id, false, true);
                            if (audioTrackLoudnessParams != null)
                            {
                                audioTrackLoudnessParams.description = track.description;
                                results.Add(audioTrackLoudnessParams);
                            }
                        }
                    }
                }

                // Mixer outputs are added only on the main instance, only when
                // ShowMixerOutputOnAudioInput is on, and only within the input-tracks branch, so
                // turning off input-track measurement hides them as well.
                if (!notForMainInstance)
                {
                    if (ShowMixerOutputOnAudioInput)
                    {
                        var mixingTracks = AudioMixerManager.AudioMixerManager.Instance.MixingTracks;
                        if (!mixingTracks.IsNullOrEmpty())
                        {
                            foreach (var mixingTrack in mixingTracks)
                            {
                                var trackIDFromOCX = mixingTrack.TrackIDFromOCX;
                                // Mixing tracks without a player track ID cannot be looked up, so
                                // they are skipped together with inactive ones.
                                if (trackIDFromOCX != null && mixingTrack.IsActive)
                                {
                                    var audioTrackLoudnessParams = GetAudioTrackLoudnessParams(trackIDFromOCX.Value, false, true);
                                    if (audioTrackLoudnessParams != null)
                                    {
                                        audioTrackLoudnessParams.description = mixingTrack.Name;
                                        // The unique ID is set explicitly to the mixer track's
                                        // player ID after the lookup.
                                        audioTrackLoudnessParams.unique_id = trackIDFromOCX.Value;
                                        results.Add(audioTrackLoudnessParams);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }


        /// <summary>
        /// Returns one loudness entry per asset audio whose lookup succeeds, with unique_id set to
        /// that audio's index; with no metadata or no audios the result is an empty list, never
        /// null.
        /// </summary>
        public List<AudioTrackLoudnessParams> GetAllAssetAudioTrackLoudnessParams()
        {
            List<AudioTrackLoudnessParams> results = new List<AudioTrackLoudnessParams>();
            var audios = assetMetadata?.audios;
            if(audios.IsNullOrEmpty())
            {
                return results;
            }

            for (int i = 0, count = audios.Count; i < count; i++)
            {
                var audioTrackLoudnessParams = GetAssetAudioTrackLoudnessParams(i);
                if (audioTrackLoudnessParams != null)
                {
                    audioTrackLoudnessParams.unique_id = (ulong)i;
                    results.Add(audioTrackLoudnessParams);
                }
            }

            return results;
        }

        /// <summary>
        /// Redraws the current frame by seeking to the position already shown; it does nothing
        /// before a file is loaded or during playback.
        /// </summary>
        public void VideoReRender()
        {
            if (!isLoaded)
                return;
            if (isPlaying)
                return;
            GoToPosition(currentPosition);
        }

        /// <summary>
        /// This variable indicates current state of language detection of external subtitles
        /// </summary>
        public List<ExternalSubtitlesLanguageDetectionState> externalSubtitlesLanguageDetectionStates
        {
            get { return _externalSubtitlesLanguageDetectionStates; }
            set
            {
                // Equals on a list compares references, so assigning the same list after editing
                // it in place raises no notification.
                if (Equals(_externalSubtitlesLanguageDetectionStates, value))
                    return;
                _externalSubtitlesLanguageDetectionStates = value;
                OnPropertyChanged(nameof(externalSubtitlesLanguageDetectionStates));
            }
        }

        /// <summary>
        /// Acts only as a change signal: each notification stores a fresh object, so the Equals
        /// check in the setter never suppresses it.
        /// </summary>
        private object _externalSubtitlesLanguageDetectionStateChanged;
        /// <summary>
        /// This property will be updated whenever there is any language detection state of external subtitles changed.
        /// </summary>
        public object externalSubtitlesLanguageDetectionStateChanged
        {
            get { return _externalSubtitlesLanguageDetectionStateChanged; }
            set
            {
                if (Equals(_externalSubtitlesLanguageDetectionStateChanged, value))
                    return;
                _externalSubtitlesLanguageDetectionStateChanged = value;
                OnPropertyChanged(nameof(externalSubtitlesLanguageDetectionStateChanged));
            }
        }

        /// <summary>
        /// Make the updating of isExternalSubtitlesLanguageDetectionAllCompleted defined.
        /// </summary>
        public void onExternalSubtitlesLanguageDetectionStateChanged()
        {
            // Raising a notification for the computed completion property as well makes bindings
            // and listeners re-read it after each state change.
            externalSubtitlesLanguageDetectionStateChanged = new object();
            OnPropertyChanged(nameof(isExternalSubtitlesLanguageDetectionAllCompleted));
        }

        /// <summary>
        /// This property indicates whether the text language detection of external subtites has been completed.
        /// Other property might need to monitor this property as well. e.g. "LoadFile" will be performed after the text language detection process has completed.
        /// </summary>
        public bool isExternalSubtitlesLanguageDetectionAllCompleted
        {
            // False only when the feature is enabled, text detection is on, the detection API
            // reports Installed, and at least one external subtitle has an empty detectedLanguage;
            // every other combination, including no external subtitles, yields true.
            get
            {
                bool result = false;

                if (FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.AIPowered_Detect_Original_Language_of_Subtitles_Caption))
                {
                    // Either text detection being off or the API state being anything other than
                    // Installed, including an unknown null state, counts as nothing to wait for.
                    if (!enableTextLanguageDetect || Instance().textLanguageDetectionAPIInstalledState?.State != LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode.Installed)
                    {
                        //If both detection features have been disabled, this property will always give true.
                        result = true;
                    }
                    else
                    {
                        var externalSubtitles = assetMetadata?.externalSubtitles;
                        if (externalSubtitles.IsNullOrEmpty())
                        {
                            result = true;
                        }
                        else if (!externalSubtitles.Any(es => es.detectedLanguage.IsNullOrEmpty()))
                        {
                            result = true;
                        }
                    }
                }
                else
                {
                    //Feature unavailable

                    result = true;
                }


                return result;
            }
        }


        /// <summary>
        /// Unlike the completion check, this one ignores the detection API's installed state; it
        /// requires the feature flag, enableTextLanguageDetect and at least one external subtitle.
        /// </summary>
        public bool isTextLanguageDetectionEnabledAndHasExternalSubtitles
        {
            get
            {
                if (FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.AIPowered_Detect_Original_Language_of_Subtitles_Caption))
                {
                    if (enableTextLanguageDetect)
                    {
                        var externalSubtitles = assetMetadata?.externalSubtitles;
                        if (!externalSubtitles.IsNullOrEmpty())
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        static Regex PossibleNetworkStreamPathRegex = new Regex(@"^[a-zA-Z]+:\/\/\S+$", RegexOptions.Compiled);

        /// <summary>
        /// Propagates a highlight change on the main position display to the mark-in and mark-out
        /// displays and switches the player's display mode to match; TIME and any unlisted value
        /// select TIME mode.
        /// </summary>
        private void PositionInfo_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(positionInfo.highlightType))
            {
                markInPositionInfo.highlightType = markOutPositionInfo.highlightType = positionInfo.highlightType;
                switch (positionInfo.highlightType)
                {
                    case PositionInfo.HighlightType.FRAME:
                        SetPositionDisplayMode(PositionDisplayMode.FRAME);
                        break;
                    case PositionInfo.HighlightType.TCR:
                        SetPositionDisplayMode(PositionDisplayMode.TCR);
                        break;
                    case PositionInfo.HighlightType.CTC:
                        SetPositionDisplayMode(PositionDisplayMode.CTC);
                        break;
                    case PositionInfo.HighlightType.TIME:
                    default:
                        SetPositionDisplayMode(PositionDisplayMode.TIME);
                        break;
                }
            }
        }

        /// <summary>
        /// Tracks one scrub gesture so playback can restart afterwards. A drag records the play
        /// state if the player was playing, position callbacks report when the target frame is
        /// reached, and mouse-up releases it; resuming needs both mouse-up and the target reached,
        /// in either order.
        /// </summary>
        public class ResumePlaybackState
        {
            AXPlayerController axPlayerController;
            public PlayState? prevPlayState;
            public long? _lastPosition;
            public bool mouseIsUpAlready;
            public bool reachedLastPosition;

            /// <summary>
            /// Setting a new target resets reachedLastPosition, so resuming waits for the player to
            /// report the new frame.
            /// </summary>
            public long? lastPosition
            {
                get { return _lastPosition; }
                set
                {
                    _lastPosition = value;
                    reachedLastPosition = false;
                }
            }

            public ResumePlaybackState(AXPlayerController inAXPlayerController)
            {
                axPlayerController = inAXPlayerController;
            }

            /// <summary>
            /// is required to resume playback
            /// </summary>
            public bool isRequired
            {
                // Reports only that a play state was captured; unlike doingResumePlayback it
                // ignores the resume-after-scrubbing setting.
                get
                {
                    return prevPlayState != null;
                }
            }

            public bool doingResumePlayback
            {
                get
                {
                    return (prevPlayState != null &&
                        SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.playback.resumePlaybackAfterScrubbing);
                }
            }

            /// <summary>
            /// Only the first change of a gesture captures the play state, and only while the
            /// player is normally playing; later changes just move the target. Example: dragging
            /// from 100 through 200 to 300 keeps the first state and sets the target to 300.
            /// </summary>
            public void PositionStartChanged(PlayState inPrevPlayState, long position)
            {
                if (!prevPlayState.HasValue && axPlayerController.isNormalPlaying)
                {
                    prevPlayState = inPrevPlayState;
                }
                lastPosition = position;
            }
            /// <summary>
            /// Moves the track position to the target, then clears the state; needToPlay is read
            /// before Clear because Clear nulls prevPlayState. Play is called only when a state was
            /// captured and the resume setting is on.
            /// </summary>
            private void ResumePlayback()
            {
                if (lastPosition != null)
                {
                    axPlayerController.positionForTrack = lastPosition.Value;
                }
                bool needToPlay = prevPlayState != null;
                Clear();
                if (needToPlay && SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.playback.resumePlaybackAfterScrubbing)
                {
                    axPlayerController.Play(1, 1, false);
                }
            }

            /// <summary>
            /// If the player already reported the target, resume now; otherwise record the release
            /// so the next matching callback resumes instead.
            /// </summary>
            public void HandleMouseUp()
            {
                if (reachedLastPosition)
                {
                    ResumePlayback();
                }
                else
                {
                    mouseIsUpAlready = true;
                }
            }

            /// <summary>
            /// A null target never equals a reported position, so callbacks outside a gesture
            /// change nothing.
            /// </summary>
            public void HandlePositionCallback(long position)
            {
                if (position == lastPosition)
                {
                    reachedLastPosition = true;
                    if (mouseIsUpAlready)
                    {
                        ResumePlayback();
                    }
                }
            }

            /// <summary>
            /// Resets every field for the next gesture; the lastPosition setter also resets
            /// reachedLastPosition.
            /// </summary>
            public void Clear()
            {
                prevPlayState = null;
                lastPosition = null;
                mouseIsUpAlready = false;
                reachedLastPosition = false;
            }
        }

        /// <summary>
        /// Hooks the WPF application's Exit event, so Application.Current must exist when this
        /// runs.
        /// </summary>
        void SubscribeApplicationExit()
        {
            System.Windows.Application.Current.Exit += Application_Exit;
        }

        /// <summary>
        /// The timer is always created and wired, but only the main instance starts it, so other
        /// instances receive no ticks unless started elsewhere.
        /// </summary>
        void InitOneSecondTimer()
        {
            oneSecondTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            oneSecondTimer.Tick += oneSecondTimer_Tick;
            if (instanceType == AXPlayerWrapper.AXPlayerInstanceType.Main)// For second instance, don't need to start.
            {
                oneSecondTimer.Start();
            }
        }
        /// <summary>
        /// Binds the monitor object's Data dependency property to the settings manager's data
        /// property, so replacing the settings data object updates the monitor without the settings
        /// classes raising events of their own.
        /// </summary>
        void InitAppSettingsDataMonitor()
        {
            // https://stackoverflow.com/questions/14605234/detecting-changes-in-a-properties-object-in-c-sharp-without-raising-events
            appSettingsData_MonitorDependencyObject = new AppSettingsData_MonitorDependencyObject();

            var sourcePropertyPath = "data";
            Binding binding = new Binding
            {
                Source = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance,
                Path = new PropertyPath(sourcePropertyPath),
            };
            BindingOperations.SetBinding(appSettingsData_MonitorDependencyObject,
                AppSettingsData_MonitorDependencyObject.DataProperty, binding);
        }
        /// <summary>
        /// Puts the track position back at the play start frame.
        /// </summary>
        void ResetPositionForTrack()
        {
            positionForTrack = playStartFrame;
        }

        public partial class Scaling : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Equals compares list references here too, so only assigning a different list
            /// instance notifies listeners.
            /// </summary>
            List<ScalingOption> _scalingOptions;
            public List<ScalingOption> scalingOptions
            {
                get { return _scalingOptions; }
                set
                {
                    if (Equals(_scalingOptions, value))
                        return;
                    _scalingOptions = value;
                    OnPropertyChanged(nameof(scalingOptions));
                }
            }
        }
    }
}
