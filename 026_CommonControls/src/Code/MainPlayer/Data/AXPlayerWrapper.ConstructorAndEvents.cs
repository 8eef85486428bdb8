// AXPlayerWrapper.cs
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Security.Principal;
using System.Windows;
using AxIrisVideoPlayerLib;
using CommonClass;
using CommonClass.Applications;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Events;
using IXVELIO.Object;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.LanguageDetection;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection;
using CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection.Data;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        public uint spectrascopeModeFlags
        {
            get { return _AXPlayer.SpectrascopeModeFlags; }
            set
            {
                // Each spectrascope setter reads the current value back from the control and
                // returns early when it already matches, so an unchanged value is never written to
                // the control and raises no notification. Both names are raised because
                // spectrascopeMode has no backing store of its own and is derived from these
                // flags.
                if (spectrascopeModeFlags == value) return;
                _AXPlayer.SpectrascopeModeFlags = value;
                OnPropertyChanged("spectrascopeMode");
                OnPropertyChanged("spectrascopeModeFlags");
            }
        }
        /// <summary>
        /// This is read-only and is the same bits cast to the enum, so it changes only through
        /// spectrascopeModeFlags, whose setter raises the notification for it.
        /// </summary>
        public SpectrascopeMode spectrascopeMode
        {
            get { return (SpectrascopeMode)spectrascopeModeFlags; }
        }
        /// <summary>
        /// The flag and the current flags go to Bitwise.setBitEnable or setBitDisable, and the
        /// result is assigned through the property rather than straight to the control, so the
        /// early return and both change notifications still apply.
        /// </summary>
        public void SetSpectrascopeMode(SpectrascopeMode flag, bool enable = true)
        {
            if (enable)
                spectrascopeModeFlags = Bitwise.setBitEnable(flag, spectrascopeModeFlags);
            else
                spectrascopeModeFlags = Bitwise.setBitDisable(flag, spectrascopeModeFlags);
        }
        /// <summary>
        /// Bitwise.isBitEnable decides which way to go: when the flag reads as set, it is cleared
        /// with enable false, otherwise it is set, so two calls in a row return the flags to where
        /// they started.
        /// </summary>
        public void ToggleSpectrascopeMode(SpectrascopeMode flag)
        {
            if (Bitwise.isBitEnable(spectrascopeModeFlags, flag))
                SetSpectrascopeMode(flag, false);
            else
                SetSpectrascopeMode(flag);
        }

        public bool spectrascopeShowErrors
        {
            // The control stores this as an int. Any nonzero value reads as true, and the setter
            // writes back only 1 or 0.
            get { return _AXPlayer.SpectrascopeShowErrors != 0; }
            set
            {
                if (spectrascopeShowErrors == value) return;
                _AXPlayer.SpectrascopeShowErrors = value ? 1 : 0;
                OnPropertyChanged("spectrascopeShowErrors");
            }
        }
        public double spectrascopeErrorThresholdPercent
        {
            get { return _AXPlayer.SpectrascopeErrorThresholdPercent; }
            set
            {
                // The comparison is an exact double equality, so a value that differs only by
                // rounding still counts as a change and is written to the control.
                if (spectrascopeErrorThresholdPercent == value) return;
                _AXPlayer.SpectrascopeErrorThresholdPercent = value;
                OnPropertyChanged("spectrascopeErrorThresholdPercent");
            }
        }
        public LineRangeMode spectrascopeLineRangeMode
        {
            // The enum is cast to and from the control's int, and no check is made here that the
            // int matches a defined LineRangeMode member.
            get { return (LineRangeMode)_AXPlayer.SpectrascopeLineRangeMode; }
            set
            {
                if (spectrascopeLineRangeMode == value) return;
                _AXPlayer.SpectrascopeLineRangeMode = (int)value;
                OnPropertyChanged("spectrascopeLineRangeMode");
            }
        }
        public int spectrascopeLineRangeStart
        {
            get { return _AXPlayer.SpectrascopeLineRangeStart; }
            set
            {
                // Start and end are passed through one at a time with no check here that start is
                // no greater than end, so each setter stores its value on its own.
                if (spectrascopeLineRangeStart == value) return;
                _AXPlayer.SpectrascopeLineRangeStart = value;
                OnPropertyChanged("spectrascopeLineRangeStart");
            }
        }
        public int spectrascopeLineRangeEnd
        {
            get { return _AXPlayer.SpectrascopeLineRangeEnd; }
            set
            {
                if (spectrascopeLineRangeEnd == value) return;
                _AXPlayer.SpectrascopeLineRangeEnd = value;
                OnPropertyChanged("spectrascopeLineRangeEnd");
            }
        }
        public int safeAreaMarkerPercentageHorizontal
        {
            get { return _AXPlayer.SafeMarkerPercentageH; }
            set
            {
                // The percentage goes to the control as given, and this wrapper applies no range
                // limit.
                if (safeAreaMarkerPercentageHorizontal == value) return;
                _AXPlayer.SafeMarkerPercentageH = value;
                OnPropertyChanged("safeAreaMarkerPercentageHorizontal");
            }
        }
        public int safeAreaMarkerPercentageVertical
        {
            get { return _AXPlayer.SafeMarkerPercentageV; }
            set
            {
                if (safeAreaMarkerPercentageVertical == value) return;
                _AXPlayer.SafeMarkerPercentageV = value;
                OnPropertyChanged("safeAreaMarkerPercentageVertical");
            }
        }

        public bool useMxfEssenceDuration
        {
            // This uses the same 0/1 int convention as spectrascopeShowErrors, and the following
            // property does too.
            get { return _AXPlayer.UseMxfEssenceDuration != 0; }
            set
            {
                if (useMxfEssenceDuration == value) return;
                _AXPlayer.UseMxfEssenceDuration = value ? 1 : 0;
                OnPropertyChanged("useMxfEssenceDuration");
            }
        }

        public bool useEssenceTimecodeAsStartOffset
        {
            get { return _AXPlayer.StartOffsetFromEssenceTimecode != 0; }
            set
            {
                if (useEssenceTimecodeAsStartOffset == value) return;
                _AXPlayer.StartOffsetFromEssenceTimecode = value ? 1 : 0;
                OnPropertyChanged("useEssenceTimecodeAsStartOffset");
            }
        }

        /// <summary>
        /// The license values are read-only and come from the control on each read. They raise no
        /// change notification, so bound views see new values only when they read again.
        /// </summary>
        public long LicenseDaysLeft
        {
            get { return _AXPlayer.LicenseDaysLeft; }
        }

        public bool LicenseIsPermanent
        {
            get { return _AXPlayer.LicenseIsPermanent != 0; }
        }

        public string LicenseIssueDate
        {
            get { return _AXPlayer.LicenseIssueDate; }
        }
        public string LicenseExpiryDate
        {
            get { return _AXPlayer.LicenseExpiryDate; }
        }

        /// <summary>
        /// The control fills noOfChanges and description through ref parameters, with 128 passed
        /// alongside as the description buffer size, and returns a code. A code of 0 or more means
        /// a valid AFD, -1 means none is present and -2 means no change. Any other negative code
        /// leaves result unassigned, and the raw code is kept in rawResult in every case.
        /// </summary>
        public GetAFDResult getCurrentAFD()
        {
            int noOfChanges = 0;
            string description = null;
            int result = _AXPlayer.GetCurrentAFD(ref noOfChanges, ref description, 128);
            GetAFDResult getResult = new GetAFDResult { rawResult = result, afd = new AFD { noOfChanges = noOfChanges, description = description} };
            // For example, a return of 3 maps to VALID_AFD, and a return of -2 maps to NO_CHANGE
            // with the filled-in AFD still attached.
            if (result >= 0) getResult.result = GetAFDResult.Result.VALID_AFD;
            else if (result == -1) getResult.result = GetAFDResult.Result.NO_AFD_PRESENT;
            else if (result == -2) getResult.result = GetAFDResult.Result.NO_CHANGE;
            return getResult;
        }

        public void refreshCurrentAFD()
        {
            GetAFDResult getResult = getCurrentAFD();
            // Only VALID_AFD and NO_AFD_PRESENT replace statistics.afd. NO_CHANGE and unmapped
            // codes leave the previously stored AFD in place.
            if(getResult.result == GetAFDResult.Result.VALID_AFD || getResult.result == GetAFDResult.Result.NO_AFD_PRESENT)
            {
                if(statistics != null) statistics.afd = getResult.afd;
            }
        }

        // Rating and CGMS
        public ContentMeta contentMeta 
        { 
            get
            {
                return _contentMeta;
            }
            set
            {
                // Object.Equals copes with null on either side and then uses ContentMeta's own
                // Equals, so assigning an equal value raises no notification.
                if (Object.Equals(_contentMeta, value))
                    return;
                _contentMeta = value;
                OnPropertyChanged("contentMeta");
            }
        }
        /// <summary>
        /// The result goes to statistics.contentMeta, not to the contentMeta property above, so
        /// this refresh raises no contentMeta notification from this wrapper.
        /// </summary>
        public void refreshContentMeta()
        {
            string program_rating = null, cgms = null;
            // The control fills both strings through ref parameters, with 128 passed as each
            // buffer size.
            _AXPlayer.GetRatingAndCGMS(ref program_rating, 128, ref cgms, 128);
            // Values that IsNullOrEmpty(true) treats as empty become null, so an absent rating or
            // CGMS is always stored as null rather than as an empty string.
            if (program_rating.IsNullOrEmpty(true)) program_rating = null;
            if (cgms.IsNullOrEmpty(true)) cgms = null;
            ContentMeta newValue = new ContentMeta { programRating = program_rating, cgms = cgms };
            if(statistics != null) statistics.contentMeta = newValue;
        }

        public string pcAudioMode
        {
            get { return _AXPlayer.PcAudioMode; }
        }

        /// <summary>
        /// This maps each of the four overlay flags to the position display mode of the same kind,
        /// for example OverlayFlag.TimeCode to PositionDisplayMode.TCR.
        /// </summary>
        private readonly Dictionary<OverlayFlag, PositionDisplayMode> OVERLAY_POSITION_DISPLAY_MAPPING =
            new Dictionary<OverlayFlag, PositionDisplayMode>()
            {
                { OverlayFlag.Time, PositionDisplayMode.TIME },
                { OverlayFlag.FrameCount, PositionDisplayMode.FRAME },
                { OverlayFlag.TimeCode, PositionDisplayMode.TCR },
                { OverlayFlag.ControlTimeCode, PositionDisplayMode.CTC },
            };

        /// <summary>
        /// This holds the highest bit of a 32-bit uint.
        /// </summary>
        public uint ShowGraticlesBit = 0x80000000;

        private ObservableCollection<string> _videoOutputFilter = new ObservableCollection<string>();

        private string _titleBarOverlay = "base";
        /// <summary>
        /// The fields are set in order. The instance type and flags come first, then the control
        /// reference, then the data objects, the audio channels and loudness data, and the event
        /// wiring comes last, so the handlers attached at the end find those objects already
        /// created.
        /// </summary>
        public AXPlayerWrapper(AxVideoPlayer inAXPlayer, bool inForAXUtilities = false, bool inNotForMainInstance = false, AXPlayerInstanceType inInstanceType = AXPlayerInstanceType.Main)
        {
            instanceType = inInstanceType;
            notForMainInstance = inNotForMainInstance;

            // The control is stored before any other property is assigned, so later setters in
            // this constructor that reach _AXPlayer find it already assigned.
            _AXPlayer = inAXPlayer;
            dolbyAtmosEnabled = true;
            dolbyVisionStreamEnableDecoding = true;

            forAXUtilities = inForAXUtilities;
            statistics = new Statistics();
            currentTimecodeTracksInfo = new TimecodeTracksInfo();
            currentAudioTracksInfo = new AudioTracksInfo();
            currentAudioChannelsInfo = new AudioChannelsInfo();
            nameDroppers = new NameDroppers();
            screenAdapters = new ScreenAdapters();
            // This runs only after screenAdapters has been created, because the refresh fills that
            // object.
            RefreshScreenAdapters();

            // The constructor creates AUDIO_OUTPUT_CHANNEL_MAX channels. Each one is mapped to the
            // data channel with its own index and starts inactive and unmuted. They are built in a
            // local collection and assigned once, so audioChannels is set a single time with the
            // full list.
            ObservableCollection<Channel> tmpAudioChannels = new ObservableCollection<Channel>();
            for (int i = 0; i < AUDIO_OUTPUT_CHANNEL_MAX; i++)
            {
                Channel tmpCH = new Channel(this)
                {
                    ChannelNo = i,
                    DataChannelNo = new List<int>() { i },
                    IsActive = false,
                    IsMute = false
                };
                tmpAudioChannels.Add(tmpCH);
            }
            audioChannels = tmpAudioChannels;

            loudness = new Loudness();
            loudnessProfiles = GetLoudnessProfiles();

            // The wrapper listens to its own PropertyChanged, so every OnPropertyChanged call in
            // this class also reaches AXPlayerWrapper_PropertyChanged.
            this.PropertyChanged += AXPlayerWrapper_PropertyChanged;

            // A wrapper may be built with a null control. It then subscribes to no control events,
            // while the feature and language detection setup below still runs.
            if (_AXPlayer != null)
            {
                // Each handler is removed before it is added, so it is attached exactly once.
                // Removing a handler that is not attached does nothing.
                _AXPlayer.TimecodeUpdateEvent -= OCX_TimecodeUpdateEvent;
                _AXPlayer.TimecodeUpdateEvent += OCX_TimecodeUpdateEvent;

                _AXPlayer.CueCompleteEvent -= _AXPlayer_CueCompleteEvent;
                _AXPlayer.CueCompleteEvent += _AXPlayer_CueCompleteEvent;

                _AXPlayer.StatusChangedEvent -= _AXPlayer_StatusChangedEvent;
                _AXPlayer.StatusChangedEvent += _AXPlayer_StatusChangedEvent;

                _AXPlayer.NameDropperChangedEvent -= _AXPlayer_NameDropperChangedEvent;
                _AXPlayer.NameDropperChangedEvent += _AXPlayer_NameDropperChangedEvent;

                _AXPlayer.LanguageDetectChangedEvent -= _AXPlayer_LanguageDetectChangedEvent;
                _AXPlayer.LanguageDetectChangedEvent += _AXPlayer_LanguageDetectChangedEvent;

                _AXPlayer.FileDurationChangedEvent -= _AXPlayer_FileDurationChangedEvent;
                _AXPlayer.FileDurationChangedEvent += _AXPlayer_FileDurationChangedEvent;
            }

            // The subscription to the FeaturesMgr singleton goes through a weak event helper with
            // remove-then-add. HandleForFeatures is then called at once, so the current feature
            // flags take effect without waiting for a change.
            ExWeakEventManagerHelper.RemoveAndAddHandler<FeaturesMgr, PropertyChangedEventArgs>(FeaturesMgr.Instance, "PropertyChanged", FeaturesMgr_PropertyChanged);
            HandleForFeatures();

            // Both refreshes return immediately unless the TextLanguageDetection feature is
            // enabled, so the installed-state properties keep their defaults when it is off.
            RefreshLanguageDetectionAPIInstalledState();
            RefreshTextLanguageDetectionAPIInstalledState();
        }

        /// <summary>
        /// Duration and bitrate properties are computed from the control, so their notifications
        /// are raised here to make bindings read them again. The stored asset metadata is then
        /// patched from the XML that the event delivers.
        /// </summary>
        private void _AXPlayer_FileDurationChangedEvent(object sender, _DVideoPlayerEvents_FileDurationChangedEventEvent e)
        {
            OnPropertyChanged("totalFrames");
            OnPropertyChanged("playEndFrame");
            OnPropertyChanged("videoBitRate");
            OnPropertyChanged("audioBitRate");

            UpdateAssetMetadataWhenDurationChanged(e.propertyListXML);
        }

        private void UpdateAssetMetadataWhenDurationChanged(string propertyListXML)
        {
            // Parsing is limited to what a duration change carries, and only duration-related
            // fields are copied into the existing metadata. Other fields, and the object
            // identities of the existing entries, stay as they were.
            AssetMetadata parsedAssetMetadata = AssetMetadataManager.Instance.ParseAssetMetadata(propertyListXML, this, getUpdatesOnlyFromFileDurationChanged: true);
            if (parsedAssetMetadata != null && assetMetadata != null)
            {
                if (assetMetadata.videos != null && parsedAssetMetadata.videos != null)
                {
                    // Entries are matched by position, and each loop stops at the shorter list.
                    // For example, with 3 stored videos and 2 parsed ones, videos 0 and 1 get new
                    // totals and bitrate while video 2 is left untouched, and extra parsed entries
                    // are ignored.
                    for (int i = 0; i < assetMetadata.videos.Count; i++)
                    {
                        if (i >= parsedAssetMetadata.videos.Count) break;
                        AssetMetadata.Video videoToUpdate = assetMetadata.videos[i];
                        AssetMetadata.Video parsedVideo = parsedAssetMetadata.videos[i];
                        videoToUpdate.total_frames = parsedVideo.total_frames;
                        videoToUpdate.total_time = parsedVideo.total_time;
                        videoToUpdate.bitrate = parsedVideo.bitrate;
                    }
                }
                if (assetMetadata.audios != null && parsedAssetMetadata.audios != null)
                {
                    for (int i = 0; i < assetMetadata.audios.Count; i++)
                    {
                        if (i >= parsedAssetMetadata.audios.Count) break;
                        AssetMetadata.Audio audioToUpdate = assetMetadata.audios[i];
                        AssetMetadata.Audio parsedAudio = parsedAssetMetadata.audios[i];
                        audioToUpdate.total_frames = parsedAudio.total_frames;
                        audioToUpdate.total_time = parsedAudio.total_time;
                        audioToUpdate.bitrate = parsedAudio.bitrate;
                    }
                }
                if (assetMetadata.timecodes != null && parsedAssetMetadata.timecodes != null)
                {
                    for (int i = 0; i < assetMetadata.timecodes.Count; i++)
                    {
                        if (i >= parsedAssetMetadata.timecodes.Count) break;
                        AssetMetadata.Timecode timecodeToUpdate = assetMetadata.timecodes[i];
                        AssetMetadata.Timecode parsedTimecode = parsedAssetMetadata.timecodes[i];
                        // For timecode tracks, only the end value is updated.
                        timecodeToUpdate.end = parsedTimecode.end;
                    }
                }
                return;
            }
        }

        private LanguageDetectionState _languageDetectionState;
        public LanguageDetectionState languageDetectionState
        {
            get { return _languageDetectionState; }
            set
            {
                if (_languageDetectionState == value) return;
                _languageDetectionState = value;
                OnPropertyChanged("languageDetectionState");
            }
        }

        /// <summary>
        /// object.Equals is used for the comparison so that it works whether
        /// LanguageDetectionAPIInstalledState is a class or a struct, including a null current
        /// value.
        /// </summary>
        private LanguageDetectionManager.LanguageDetectionAPIInstalledState _languageDetectionAPIInstalledState;
        public LanguageDetectionManager.LanguageDetectionAPIInstalledState languageDetectionAPIInstalledState
        {
            get { return _languageDetectionAPIInstalledState; }
            set
            {
                if (object.Equals(_languageDetectionAPIInstalledState, value)) return;
                _languageDetectionAPIInstalledState = value;
                OnPropertyChanged("languageDetectionAPIInstalledState");
            }
        }
        public void RefreshLanguageDetectionAPIInstalledState()
        {
            // This is gated on the TextLanguageDetection feature. When that feature is off, the
            // installed state and the model names keep whatever values they had.
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.TextLanguageDetection))
                return;

            languageDetectionAPIInstalledState = LanguageDetectionManager.GetLanguageDetectionAPIInstalledState(CommonControls.Code.MainPlayer.Diagnostics.Log.Instance);
            // Model names are refreshed only after the installed state has been stored.
            RefreshLanguageDetectionModelNames();
        }

        private LanguageDetectionManager.LanguageDetectionAPIInstalledState _textLanguageDetectionAPIInstalledState;
        public LanguageDetectionManager.LanguageDetectionAPIInstalledState textLanguageDetectionAPIInstalledState
        {
            get { return _textLanguageDetectionAPIInstalledState; }
            set
            {
                if (object.Equals(_textLanguageDetectionAPIInstalledState, value)) return;
                _textLanguageDetectionAPIInstalledState = value;
                OnPropertyChanged("textLanguageDetectionAPIInstalledState");
            }
        }
        public void RefreshTextLanguageDetectionAPIInstalledState()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.TextLanguageDetection))
                return;

            textLanguageDetectionAPIInstalledState = LanguageDetectionManager.GetTextLanguageDetectionAPIInstalledState(CommonControls.Code.MainPlayer.Diagnostics.Log.Instance);
        }

        public string GetWhisperLangDetectionResultDisplayString(string rawJsonResult)
        {
            // This returns null for empty input and for JSON that WhisperLangDetectionResult.Parse
            // cannot turn into a result. Otherwise it formats the parsed result.
            if (rawJsonResult.IsNullOrEmpty()) return null;
            WhisperLangDetectionResult result = WhisperLangDetectionResult.Parse(rawJsonResult);
            if (result == null) return null;
            return GetWhisperLangDetectionResultDisplayString(result);
        }
        private string GetWhisperLangDetectionResultDisplayString(WhisperLangDetectionResult result)
        {
            if (result == null) return null;

            var tracks = result.tracks;
            if (tracks == null || tracks.Count <= 0) return null;
            // Only the track numbered 0 is shown. If the result has tracks but none numbered 0,
            // this returns null.
            var firstTrack = tracks.FirstOrDefault(t => t.trackNumber == 0);
            if (firstTrack == null) return null;

            // The dominant language comes first and the other languages follow in their given
            // order. For example, a dominant english at 92 and another french at 5 give two lines,
            // "English (92%)" then "French (5%)", assuming FirstLetterToUpperCase capitalizes the
            // first letter.
            List<WhisperLangDetectionResult.LangDetectedEntry> availableEntries = new List<WhisperLangDetectionResult.LangDetectedEntry>();
            if (firstTrack.dominantLanguage != null) availableEntries.Add(firstTrack.dominantLanguage);
            if (!firstTrack.otherLanguages.IsNullOrEmpty()) availableEntries.AddRange(firstTrack.otherLanguages);
            if (availableEntries.IsNullOrEmpty()) return null;

            return availableEntries
                .Select(l => $"{l.language.FirstLetterToUpperCase()} ({l.probability_percentage}%)")
                .sJoin(Environment.NewLine, $"", $"", $"");
        }

        private void _AXPlayer_LanguageDetectChangedEvent(object sender, _DVideoPlayerEvents_LanguageDetectChangedEventEvent e)
        {
            var audios = assetMetadata?.audios;
            // A trackID of -1 carries a state message in the language field: "start" or "stop",
            // compared without regard to case. Any other text with -1 falls through to the
            // per-track path below, where the bounds check decides whether anything is stored.
            if (e.trackID == -1) // for state callback
            {
                if (string.Equals(e.language, "start", StringComparison.OrdinalIgnoreCase))
                {
                    languageDetectionState = LanguageDetectionState.STARTED;

                    // When detection starts, every audio track's detected language is cleared, and
                    // one change event per track is raised with null, so listeners drop earlier
                    // results before new ones arrive.
                    if (!audios.IsNullOrEmpty())
                    {
                        for (int i = 0; i < audios.Count; i++)
                        {
                            AssetMetadata.Audio audio = audios[i];
                            audio.detected_language = null;
                            OnLanguageDetectionInAssetMetadataChanged(new LanguageDetectionInAssetMetadataChangedEventArgs()
                            {
                                AudioTrackIdx = i,
                                DetectedLanguage = audio.detected_language
                            });
                        }
                    }
                    return;
                }
                else if (string.Equals(e.language, "stop", StringComparison.OrdinalIgnoreCase))
                {
                    languageDetectionState = LanguageDetectionState.COMPLETED;
                    return;
                }
            }

            if (audios.IsNullOrEmpty()) return;
            int trackID = e.trackID;
            // The event's track index is converted to a physical track number before indexing
            // audios. Results that map outside the audio list are ignored.
            int trackPhysicalNo = GetAudioTrackPhysicalNoFromTrackIndex(trackID);
            if (trackPhysicalNo >= 0 && trackPhysicalNo < audios.Count) // for per audio track language detection
            {
                AssetMetadata.Audio audio = audios[trackPhysicalNo];
                // The language field here holds the raw JSON result. It is stored as the formatted
                // display string, which is null when the JSON is empty or cannot be parsed, and
                // the same value is sent to listeners.
                string detected_language = GetWhisperLangDetectionResultDisplayString(e.language);
                audio.detected_language = detected_language;

                OnLanguageDetectionInAssetMetadataChanged(new LanguageDetectionInAssetMetadataChangedEventArgs()
                {
                    AudioTrackIdx = trackPhysicalNo,
                    DetectedLanguage = detected_language
                });
            }
        }

        private void _AXPlayer_NameDropperChangedEvent(object sender, _DVideoPlayerEvents_NameDropperChangedEventEvent e)
        {
            long frameNo = e.frameIndex;
            // An event for a frame number already in the collection is skipped, so a repeated
            // notification for the same frame adds nothing.
            if (nameDroppers.IsFrameNoExist(frameNo)) return;

            string Timecode = e.szTimecode;
            // The payload is comma-separated, and the fields read start at index 1. Every field a
            // mode reads must be present, and the numeric ones must be integers, otherwise
            // Convert.ToInt32 or the array index throws. Modes other than the three below keep
            // only the frame, mode and timecode.
            string[] szData = e.szData.Split(',');
            NameDropperData nameDropper = new NameDropperData()
            {
                FrameNo = frameNo,
                Mode = (NameDropperData.EventMode)e.eventMode,
                Timecode = Timecode,
            };
            if (nameDropper.Mode == NameDropperData.EventMode.TIME_TEMP_CRAWL)
            {
                nameDropper.TimeTemp = Convert.ToInt32(szData[1]);
                nameDropper.Crawl = Convert.ToInt32(szData[2]);
                nameDropper.Animation = Convert.ToInt32(szData[3]);
                // TIME_TEMP_CRAWL reads fields 1 to 4, with the show ID last as text.
                nameDropper.ShowID = szData[4];
            }
            else if (nameDropper.Mode == NameDropperData.EventMode.SYSTEM_LOGO)
            {
                // SYSTEM_LOGO reads ten fields: the logo, the effect settings, the four edges,
                // PrimeSnipe, and the show ID at index 10.
                nameDropper.LogoID = Convert.ToInt32(szData[1]);
                nameDropper.EffectType = Convert.ToInt32(szData[2]);
                nameDropper.EffectSize = Convert.ToInt32(szData[3]);
                nameDropper.EffectDuration = Convert.ToInt32(szData[4]);
                nameDropper.Left = Convert.ToInt32(szData[5]);
                nameDropper.Right = Convert.ToInt32(szData[6]);
                nameDropper.Top = Convert.ToInt32(szData[7]);
                nameDropper.Bottom = Convert.ToInt32(szData[8]);
                nameDropper.PrimeSnipe = Convert.ToInt32(szData[9]);

                nameDropper.ShowID = szData[10];
            }
            else if (nameDropper.Mode == NameDropperData.EventMode.SHOW_PROMO)
            {
                // SHOW_PROMO uses the same layout as the logo mode but starts with the promo
                // trigger and logo type, and has no PrimeSnipe.
                nameDropper.PromoTrigger = Convert.ToInt32(szData[1]);
                nameDropper.PromoLogoType = Convert.ToInt32(szData[2]);
                nameDropper.EffectType = Convert.ToInt32(szData[3]);
                nameDropper.EffectSize = Convert.ToInt32(szData[4]);
                nameDropper.EffectDuration = Convert.ToInt32(szData[5]);
                nameDropper.Left = Convert.ToInt32(szData[6]);
                nameDropper.Right = Convert.ToInt32(szData[7]);
                nameDropper.Top = Convert.ToInt32(szData[8]);
                nameDropper.Bottom = Convert.ToInt32(szData[9]);
                nameDropper.ShowID = szData[10];
            }

            // The add is queued on the WPF application dispatcher without waiting, so the
            // nameDroppers collection is changed on the UI thread rather than on the thread that
            // raised the control event.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                nameDroppers.Add(nameDropper);
            }));
        }

        private void _AXPlayer_StatusChangedEvent(object sender, _DVideoPlayerEvents_StatusChangedEventEvent e)
        {
            // The control's int status is cast to StatusChanged, and only the statuses listed
            // below trigger work.
            StatusChanged status = (StatusChanged)e.status;
            if (status == StatusChanged.ERROR)
            {
                // These three outcomes of a file load are mirrored into loadFileStatus.
                loadFileStatus = LoadFileStatus.LoadedError;
            }
            else if (status == StatusChanged.LOADCOMPLETE)
            {
                loadFileStatus = LoadFileStatus.LoadedSuccess;
            }
            else if (status == StatusChanged.LOADCANCELLED)
            {
                loadFileStatus = LoadFileStatus.LoadedCancel;
            }
            else if (status == StatusChanged.HWINITIALIZED)
            {
                OnPropertyChanged("audioChannels");  // reset all channels binding, avoid dataset count mismatch

                // Not isLoadFiles again, because in LoadFingerFiles() we have called RefreshAssetMetadata()
                if (!isLoadingFile) RefreshAssetMetadata();
            }
            else if (status == StatusChanged.OUTPUT_CHANNEL_COUNT)
            {
                RefreshAudioChannelsActiveState();
                OnPropertyChanged("audioTrackCount");
                OnPropertyChanged("audioInputChannelsCount");
                OnPropertyChanged("audioOutputChannelsCount");
                OnPropertyChanged("audioMixedChannelsCount");
            }
            else if(status == StatusChanged.AUDIOWAVEFORM_LOAD_START)
            {
                // This flag goes true at the start of a waveform load and false at completion, and
                // only actual changes raise a notification.
                audioWaveformLoadingData = true;
            }
            else if(status == StatusChanged.AUDIOWAVEFORM_LOAD_COMPLETE)
            {
                audioWaveformLoadingData = false;
                // The scroll info for both bars is read on the UI dispatcher after the load
                // completes, and an event is fired only for each bar that returns info.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var horzInfo = GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar.Horz);
                    var vertInfo = GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar.Vert);
                    if (horzInfo != null) FireEvent_AudioWaveformScrollInfo(horzInfo, AudioWaveformScrollInfo_Bar.Horz);
                    if (vertInfo != null) FireEvent_AudioWaveformScrollInfo(vertInfo, AudioWaveformScrollInfo_Bar.Vert);
                }));
            }
            else if (status == StatusChanged.PLAYSTATECHANGED)
            {
                OnPropertyChanged("playState");
            }
            // Every status, handled or not, is recorded last, so ocxStatus is set only after the
            // matching handling above has run.
            ocxStatus = status;
        }

        private bool _audioWaveformLoadingData;
        public bool audioWaveformLoadingData
        {
            get { return _audioWaveformLoadingData; }
            set
            {
                if (_audioWaveformLoadingData == value) return;
                _audioWaveformLoadingData = value;
                OnPropertyChanged("audioWaveformLoadingData");
            }
        }

        private void _AXPlayer_CueCompleteEvent(object sender, _DVideoPlayerEvents_CueCompleteEventEvent e)
        {
            // Only non-negative positions reported by a completed cue update currentPosition.
            // Negative values are ignored.
            if(e.currentPos >= 0) currentPosition = e.currentPos;
        }

        private void FeaturesMgr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var _ = FeaturesMgr.Instance;
            // Only a change to featureFlags re-applies feature handling. Other FeaturesMgr
            // property changes are ignored.
            switch (e.PropertyName)
            {
                case "featureFlags":
                    HandleForFeatures();
                    break;
            }
        }
    }
}
