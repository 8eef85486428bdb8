/*
 * Wraps a single ActiveX video player control in a bindable object, so the interface can read and
 * drive playback, markers, timecode and audio through properties that raise change notifications.
 * Most properties pass straight through to the control in `_AXPlayer`, skip the write when the
 * value is unchanged, and then notify; others keep their state in private fields. A setter often
 * also raises the names of properties derived from it, such as `playDuration` after a marker
 * moves. Speed and slow mode changes are forwarded to an instance sync manager, which is built
 * lazily on a background worker. Audio output channels are reconciled against the active source
 * and mixing tracks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;
using AxIrisVideoPlayerLib;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : IXVELIO.Object.ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        /// <summary>
        /// Lazily created shared instance for the main player, returned by `Instance`.
        /// </summary>
        private static AXPlayerWrapper instance;

        /// <summary>
        /// Only the first call that finds no instance uses `inAXPlayer`. Every later call returns
        /// the cached object and ignores its argument, so the first caller must pass the control.
        /// </summary>
        public static AXPlayerWrapper Instance(AxVideoPlayer inAXPlayer = null)
        {
            if (instance == null)
            {
                // The shared instance is always built as the `Main` type with both flags false.
                instance = new AXPlayerWrapper(inAXPlayer, false, false, AXPlayerWrapper.AXPlayerInstanceType.Main);
            }
            return instance;
        }

        public AXPlayerWrapper.AXPlayerInstanceType instanceType
        {
            get => _instanceType;
            set
            {
                if (this._instanceType != value)
                {
                    this._instanceType = value;
                    this.OnPropertyChanged("instanceType");
                }
            }
        }

        /// <summary>
        /// The three volume levels share one scale. `VOLUME_SILENT` sits below the usable range
        /// from `VOLUME_MIN` to `VOLUME_MAX`.
        /// </summary>
        public const double VOLUME_MAX = 0;
        public const double VOLUME_MIN = -4800;
        public const double VOLUME_SILENT = -10000;
        public const double VOLUME_STEP_COUNT = 20;

        /// <summary>
        /// Input channels are allowed far more slots than output. `audioChannelsForOutput` uses
        /// `AUDIO_OUTPUT_CHANNEL_MAX` to drop channel numbers of 16 and above.
        /// </summary>
        public const int AUDIO_INPUT_CHANNEL_MAX = 1024;
        public const int AUDIO_OUTPUT_CHANNEL_MAX = 16;

        private const int _MAX_PATH = 260;
        public const long LICENSE_DAYSLEFT_WARNING_THRESHOLD = 14;

        private AXPlayerWrapper.AXPlayerInstanceType _instanceType;
        private bool _notForMainInstance;
        public AxVideoPlayer _AXPlayer;
        private AssetPackage _currentAssetPackage;
        private AXPlayerWrapper.LoadFileStatus _loadFileStatus;
        private AXPlayerWrapper.StatusChanged _ocxStatus;
        /// <summary>
        /// Runs the one-time construction of `_instanceSyncManager` off the calling thread. It
        /// stays non-null once created, which is how the getter tells that construction has already
        /// started.
        /// </summary>
        private BackgroundWorker initBW_InstanceSyncManager;
        private CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncManager _instanceSyncManager;
        private bool _forAXUtilities;
        private CommonControls.Code.MainPlayer.DolbyVision.DolbyVisionManager _dolbyVisionMgr;
        private CommonControls.Code.MainPlayer.DolbyVisionStream.DolbyVisionStreamManager _dolbyVisionStreamMgr;
        private CommonControls.Code.MainPlayer.Encompass.EncompassManager _encompassMgr;
        private CommonControls.Code.MainPlayer.ISRReport.ISRReportManager _isrReportMgr;
        private CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager _assetsErrorsManager;
        private CommonControls.Code.MainPlayer.CompareFileDifference.CompareFileDifferenceManager _compareFileDifferenceManager;
        private AXPlayerWrapper.NameDroppers _nameDroppers;
        private IXVELIO.Video.TimecodeData _startTimecode;
        private AXPlayerWrapper.Statistics _statistics;
        private object _calculatedLoudnessData;
        private WCFService.VTRStatus _vtrStatus;
        private AXPlayerWrapper.PlaylistMode _playlistMode;
        /// <summary>
        /// Stores the position last reported by a control event, kept apart from `currentPosition`,
        /// which queries the control live.
        /// </summary>
        private long _positionFromOCXEvent;
        private int _fieldNo;
        private ObservableCollection<AXPlayerWrapper.Channel> _audioChannels;
        /// <summary>
        /// Flags that listeners can watch to learn that channel levels or channel states changed.
        /// Each raises a notification only when its value flips.
        /// </summary>
        private bool _audioChannelsDbValueChanged;
        private bool _audioChannelsStateChanged;
        private int _audioChannelsUpdateInterval;
        private bool _enableReduceInterlacingFlicker;
        private bool _canResetTrimFrame;
        private bool _disableDots;
        private List<AXPlayerWrapper.LoudnessProfile> _loudnessProfiles;
        private List<AXPlayerWrapper.LoudnessProfile> _allEBULoudnessProfiles;
        private AXPlayerWrapper.Loudness _loudness;
        private bool _doListenWhileLtu;
        private double? _manualMaxYForCaptionVU;
        private AXPlayerWrapper.TimecodeTracksInfo _timecodeTracksInfo;
        private object _lockerForTimecodeTracksInfo;
        private AXPlayerWrapper.AudioTracksInfo _audioTracksInfo;
        private object _lockerForAudioTracksInfo;
        private AXPlayerWrapper.AudioChannelsInfo _audioChannelsInfo;
        private AssetMetadata _currentAssetMetadata;
        private AXPlayerWrapper.ContentMeta _contentMeta;
        private AXPlayerWrapper.LanguageDetectionState _detectionState;
        private CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager.LanguageDetectionAPIInstalledState _detectionAPIInstalledState;
        private CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager.LanguageDetectionAPIInstalledState _translationAPIInstalledState;
        private bool _isRequestingTranslation;
        private CommonControls.Code.MainPlayer.IrisCloud.ScalingForStreaming.StreamingResolution? _viewerDisplayResolution;
        private bool _showViewerDisplayResolutionButton;

        public bool notForMainInstance
        {
            get => _notForMainInstance;
            set
            {
                if (this._notForMainInstance != value)
                {
                    this._notForMainInstance = value;
                    this.OnPropertyChanged("notForMainInstance");
                }
            }
        }

        public bool isMediaMatch
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public AssetPackage currentAssetPackage
        {
            get => _currentAssetPackage;
            set
            {
                // Change detection uses `object.Equals`, so assigning an equal package raises no
                // notifications.
                if (!object.Equals(this._currentAssetPackage, value))
                {
                    this._currentAssetPackage = value;
                   
                    // `filesLoaded` and the two timecode frame-count properties are computed, not
                    // stored, so they are re-announced here because they may have changed with the
                    // package.
                    this.OnPropertyChanged("filesLoaded");
                    this.OnPropertyChanged("IsExtendedFrameCountForTimecode");
                    this.OnPropertyChanged("CurrentMaxFrameNumberForTimecode");
                    this.OnPropertyChanged("currentAssetPackage");
                }
            }
        }

        public bool filesLoaded
        {
            get
            {
                // True exactly when a package is assigned. Clearing `currentAssetPackage` to null
                // makes it false.
                bool result = this.currentAssetPackage != null;
                return result;
            }
        }

        public AXPlayerWrapper.LoadFileStatus loadFileStatus
        {
            get => _loadFileStatus;
            set
            {
                if (this._loadFileStatus != value)
                {
                    this._loadFileStatus = value;
                    this.OnPropertyChanged("loadFileStatus");
                }
            }
        }

        public AXPlayerWrapper.StatusChanged ocxStatus
        {
            get => _ocxStatus;
            set
            {
                if (this._ocxStatus != value)
                {
                    this._ocxStatus = value;
                    this.OnPropertyChanged("ocxStatus");
                }
            }
        }

        public bool forAXUtilities
        {
            get => _forAXUtilities;
            set
            {
                if (this._forAXUtilities != value)
                {
                    this._forAXUtilities = value;
                    // `instanceSyncManager` depends on this flag, so its name is raised as well
                    // and bound views will re-read it.
                    this.OnPropertyChanged("instanceSyncManager");
                    this.OnPropertyChanged("forAXUtilities");
                }
            }
        }

        public CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncManager instanceSyncManager
        {
            get
            {
                // While the wrapper serves utilities, the getter drops any existing sync manager
                // and returns null. Callers such as `speed` and `slowMode` then skip syncing.
                if (this.forAXUtilities)
                {
                    this._instanceSyncManager = null;
                }
                else if (this._instanceSyncManager == null)
                {
                    // On the first request the worker is created and started, and the getter
                    // returns at once with the field as it stands. Usually that is still null, so
                    // the first caller proceeds without syncing.
                    if (this.initBW_InstanceSyncManager == null)
                    {
                        this.initBW_InstanceSyncManager = new BackgroundWorker();
                        this.initBW_InstanceSyncManager.DoWork += delegate (object sender, DoWorkEventArgs e)
                        {
                            AXPlayerController aXPlayer = e.Argument as AXPlayerController;
                            // This assignment happens on the worker thread. Other threads see the
                            // field once the worker finishes, which the busy-wait below waits for.
                            this._instanceSyncManager = new CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncManager(aXPlayer);
                        };
                        // The wrapper itself is passed as the worker argument, and the handler
                        // reads it with an `as` cast to `AXPlayerController`.
                        this.initBW_InstanceSyncManager.RunWorkerAsync(this);
                        return this._instanceSyncManager;
                    }
                    // Later calls made while construction is still running block here. They poll
                    // every 10 ms and pump the WPF dispatcher so the interface stays responsive,
                    // then return whatever the worker produced.
                    while (this.initBW_InstanceSyncManager.IsBusy)
                    {
                        Thread.Sleep(10);
                        IXVELIO.DataTypeHandle.ApplicationExtensions.DoEvents(System.Windows.Application.Current);
                    }
                }
                return this._instanceSyncManager;
            }
        }

        public CommonControls.Code.MainPlayer.DolbyVision.DolbyVisionManager dolbyVisionMgr
        {
            get => _dolbyVisionMgr;
            set
            {
                if (!object.Equals(this._dolbyVisionMgr, value))
                {
                    this._dolbyVisionMgr = value;
                    this.OnPropertyChanged("dolbyVisionMgr");
                }
            }
        }

        public CommonControls.Code.MainPlayer.DolbyVisionStream.DolbyVisionStreamManager dolbyVisionStreamMgr
        {
            get => _dolbyVisionStreamMgr;
            set
            {
                if (!object.Equals(this._dolbyVisionStreamMgr, value))
                {
                    this._dolbyVisionStreamMgr = value;
                    this.OnPropertyChanged("dolbyVisionStreamMgr");
                }
            }
        }

        public CommonControls.Code.MainPlayer.Encompass.EncompassManager encompassMgr
        {
            get => _encompassMgr;
            set
            {
                if (!object.Equals(this._encompassMgr, value))
                {
                    this._encompassMgr = value;
                    this.OnPropertyChanged("encompassMgr");
                }
            }
        }

        public CommonControls.Code.MainPlayer.ISRReport.ISRReportManager isrReportMgr
        {
            get => _isrReportMgr;
            set
            {
                if (!object.Equals(this._isrReportMgr, value))
                {
                    this._isrReportMgr = value;
                    this.OnPropertyChanged("isrReportMgr");
                }
            }
        }

        public CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager assetsErrorsManager
        {
            get => _assetsErrorsManager;
            set
            {
                if (!object.Equals(this._assetsErrorsManager, value))
                {
                    this._assetsErrorsManager = value;
                    this.OnPropertyChanged("assetsErrorsManager");
                }
            }
        }

        public CommonControls.Code.MainPlayer.CompareFileDifference.CompareFileDifferenceManager compareFileDifferenceManager
        {
            get => _compareFileDifferenceManager;
            set
            {
                if (!object.Equals(this._compareFileDifferenceManager, value))
                {
                    this._compareFileDifferenceManager = value;
                    this.OnPropertyChanged("compareFileDifferenceManager");
                }
            }
        }

        public event EventHandler<AXPlayerWrapper.LanguageDetectionInAssetMetadataChangedEventArgs> LanguageDetectionInAssetMetadataChanged;
        public void OnLanguageDetectionInAssetMetadataChanged(AXPlayerWrapper.LanguageDetectionInAssetMetadataChangedEventArgs args)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation. The other raisers below use the same
            // pattern.
            var eventHandler = this.LanguageDetectionInAssetMetadataChanged;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        public event EventHandler<AXPlayerWrapper.ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs> ExternalSubtitlesLanguageDetectionInAssetMetadataChanged;
        public void onExternalSubtitlesLanguageDetectionInAssetMetadataChanged(AXPlayerWrapper.ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs args)
        {
            var eventHandler = this.ExternalSubtitlesLanguageDetectionInAssetMetadataChanged;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        public event EventHandler LoadDolbyVisionMetadataFail;
        public void OnLoadDolbyVisionMetadataFail()
        {
            var eventHandler = this.LoadDolbyVisionMetadataFail;
            if (eventHandler != null)
            {
                // Passes null event args, not `EventArgs.Empty`, so handlers must not dereference
                // the args.
                eventHandler(this, null);
            }
        }

        public event EventHandler<AXPlayerWrapper.AudioWaveformScrollInfoEventArgs> AudioWaveformsVerticalScrollChanged;
        public event EventHandler<AXPlayerWrapper.AudioWaveformScrollInfoEventArgs> AudioWaveformsHorizontalScrollChanged;
        public void OnAudioWaveformsVerticalScrollChanged(AXPlayerWrapper.AudioWaveformScrollInfoEventArgs args)
        {
            var eventHandler = this.AudioWaveformsVerticalScrollChanged;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }
        public void OnAudioWaveformsHorizontalScrollChanged(AXPlayerWrapper.AudioWaveformScrollInfoEventArgs args)
        {
            var eventHandler = this.AudioWaveformsHorizontalScrollChanged;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        public AXPlayerWrapper.NameDroppers nameDroppers
        {
            get => _nameDroppers;
            set
            {
                if (!object.Equals(this._nameDroppers, value))
                {
                    this._nameDroppers = value;
                    this.OnPropertyChanged("nameDroppers");
                }
            }
        }

        public bool isReady
        {
            get
            {
                // Ready is any play state with a numeric value of zero or more. A value of 0 is
                // ready but not loaded, and a negative value is neither.
                bool result = (int)this.playState >= 0;
                return result;
            }
        }

        public bool isLoaded
        {
            get
            {
                // Loaded needs a strictly positive state value. `isLoadedAndNotStopped`,
                // `isLoadedAndNotPlaying` and `isLoadedAndPause` all build on this check.
                bool result = (int)this.playState > 0;
                return result;
            }
        }

        public bool isLoadedAndNotStopped
        {
            get
            {
                bool result = this.isLoaded && this.playState != AXPlayerWrapper.PlayState.Stop;
                return result;
            }
        }

        public bool isLoadedAndNotPlaying
        {
            get
            {
                // States numbered 1 and 2 count as loaded but not playing, so any state above 2 is
                // treated as playing.
                bool result = this.isLoaded && (int)this.playState <= 2;
                return result;
            }
        }

        public bool isLoadedAndPause
        {
            get
            {
                bool result = this.isLoaded && this.playState == AXPlayerWrapper.PlayState.Pause;
                return result;
            }
        }

        public bool isCurrentStateMayDisruptPlayback
        {
            get
            {
                // Simplifies to loaded with a state value above 2. This is the same playing test
                // that `playStartFrame` uses.
                bool result = this.isLoaded && !this.isLoadedAndNotPlaying;
                return result;
            }
        }

        public bool isInSlowMode
        {
            get
            {
                // A slow-mode value of 1 counts as normal speed. Any other value reports slow mode
                // only while playing, so a paused player at slow mode 3 returns false.
                bool result = this.slowMode != 1 && !this.isLoadedAndNotPlaying;
                return result;
            }
        }

        public IXVELIO.Video.TimecodeData startTimecode
        {
            get => _startTimecode;
            set
            {
                if (!object.Equals(this._startTimecode, value))
                {
                    this._startTimecode = value;
                    this.OnPropertyChanged("startTimecode");
                }
            }
        }

        /// <summary>
        /// Recomputes `startTimecode` from the timecode string the player reports for frame 0, or
        /// clears it when no package is loaded.
        /// </summary>
        private void RefreshStartTimecode()
        {
            if (this.currentAssetPackage != null)
            {
                IXVELIO.Video.TimecodeData timecodeData = IXVELIO.Video.TimecodeData.ParseFromString(this.GetCurrentTimecodeString(0L, false));
                this.startTimecode = timecodeData;
            }
            else
            {
                this.startTimecode = null;
            }
            // Raised on both paths because drop-frame status comes from the timecode source and
            // may change whether or not a package is present.
            this.OnPropertyChanged("isDropFrame");
        }

        public string tempFolder
        {
            get
            {
                return this._AXPlayer.TempFolder;
            }
            set
            {
                // Uses an ordinal comparison, so paths that differ only in letter case still count
                // as a change and are written to the control.
                bool flag = string.Equals(this.tempFolder, value, StringComparison.Ordinal);
                if (!flag)
                {
                    this._AXPlayer.TempFolder = value;
                    this.OnPropertyChanged("tempFolder");
                }
            }
        }

        public AXPlayerWrapper.Statistics statistics
        {
            get => _statistics;
            set
            {
                if (!object.Equals(this._statistics, value))
                {
                    this._statistics = value;
                    this.OnPropertyChanged("statistics");
                }
            }
        }

        public object calculatedLoudnessData
        {
            get => _calculatedLoudnessData;
            set
            {
                if (!object.Equals(this._calculatedLoudnessData, value))
                {
                    this._calculatedLoudnessData = value;
                    this.OnPropertyChanged("calculatedLoudnessData");
                }
            }
        }

        public int CPUUsage
        {
            get
            {
                return this._AXPlayer.CPUUsage;
            }
        }

        [DefaultValue(WCFService.VTRStatus.Stop)]
        public WCFService.VTRStatus vtrStatus
        {
            get => _vtrStatus;
            set
            {
                if (this._vtrStatus != value)
                {
                    this._vtrStatus = value;
                    this.OnPropertyChanged("vtrStatus");
                }
            }
        }

        public bool showD10VANC
        {
            get
            {
                // The control stores this flag as an integer. Any nonzero value reads as true, and
                // writes store exactly 1 or 0. The other boolean pass-throughs in this class
                // follow the same mapping.
                return this._AXPlayer.ShowD10VANC != 0;
            }
            set
            {
                bool flag = this.showD10VANC == value;
                if (!flag)
                {
                    this._AXPlayer.ShowD10VANC = value ? 1 : 0;
                    this.OnPropertyChanged("showD10VANC");
                }
            }
        }

        public bool enableAlphaChannel
        {
            get
            {
                return this._AXPlayer.EnableAlphaChannel != 0;
            }
            set
            {
                bool flag = this.enableAlphaChannel == value;
                if (!flag)
                {
                    this._AXPlayer.EnableAlphaChannel = value ? 1 : 0;
                    this.OnPropertyChanged("enableAlphaChannel");
                }
            }
        }

        public AXPlayerWrapper.PlaylistMode playlistMode
        {
            get => _playlistMode;
            set
            {
                if (this._playlistMode != value)
                {
                    this._playlistMode = value;
                    this.OnPropertyChanged("playlistMode");
                }
            }
        }

        public void TogglePlaylistMode()
        {
            // Moves to whatever enum value the `Next` extension returns for the current mode, and
            // notifies through the `playlistMode` setter.
            this.playlistMode = this.playlistMode.Next<AXPlayerWrapper.PlaylistMode>();
        }

        public AXPlayerWrapper.PlayState playState
        {
            get
            {
                // Read live from the control on every access with no notification of its own.
                // Bindings to the derived `is...` properties refresh only when something else
                // raises their names.
                return (AXPlayerWrapper.PlayState)this._AXPlayer.PlayState;
            }
        }

        public long positionFromOCXEvent
        {
            get => _positionFromOCXEvent;
            set
            {
                if (this._positionFromOCXEvent != value)
                {
                    this._positionFromOCXEvent = value;
                    this.OnPropertyChanged("positionFromOCXEvent");
                }
            }
        }

        public long nearestPosition
        {
            get
            {
                return this._AXPlayer.NearestPosition;
            }
            set
            {
                bool flag = this.nearestPosition == value;
                if (!flag)
                {
                    this._AXPlayer.NearestPosition = value;
                    this.OnPropertyChanged("nearestPosition");
                }
            }
        }

        public long currentPosition
        {
            get
            {
                return this._AXPlayer.CurrentPosition;
            }
            set
            {
                // Unlike the other control-backed setters, this write is unconditional and raises
                // no change notification.
                this._AXPlayer.CurrentPosition = value;
            }
        }

        public int fieldNo
        {
            get => _fieldNo;
            set
            {
                if (this._fieldNo != value)
                {
                    this._fieldNo = value;
                    this.OnPropertyChanged("fieldNo");
                }
            }
        }

        public long videoStartFrame
        {
            get
            {
                // The first frame of the video as the control reports it. `ResetMarkers` uses it
                // as the default mark-in.
                return this._AXPlayer.StartOffsetFrames;
            }
        }

        public long playStartFrame
        {
            get
            {
                return this._AXPlayer.PlayStartFrame;
            }
            set
            {
                bool flag = this.playStartFrame == value;
                if (!flag)
                {
                    // While playing (state above 2), the mark-in may not move past the playhead.
                    // Setting 800 while playing at frame 500 stores 500.
                    bool flag2 = (int)this.playState > 2 && value > this.currentPosition;
                    if (flag2)
                    {
                        value = this.currentPosition;
                    }
                    this._AXPlayer.PlayStartFrame = value;
                    // `playDuration` is derived from both markers, so it is announced whenever
                    // either marker changes.
                    this.OnPropertyChanged("playDuration");
                    this.OnPropertyChanged("playStartFrame");
                }
            }
        }

        public long playEndFrame
        {
            get
            {
                return this._AXPlayer.PlayEndFrame;
            }
            set
            {
                bool flag = this.playEndFrame == value;
                if (!flag)
                {
                    this._AXPlayer.PlayEndFrame = value;
                    this.OnPropertyChanged("playDuration");
                    this.OnPropertyChanged("playEndFrame");
                }
            }
        }

        public long playDuration
        {
            get
            {
                // Both markers are inclusive. A start of 100 and an end of 199 give a duration of
                // 100 frames.
                return this.playEndFrame - this.playStartFrame + 1L;
            }
        }

        public int speed
        {
            get
            {
                return this._AXPlayer.Speed;
            }
            set
            {
                // The old speed is captured before the write, so the notification below fires only
                // on an actual change.
                int speed = this._AXPlayer.Speed;
                bool flag = this.instanceSyncManager != null;
                if (flag)
                {
                    // Other instances are told the new speed before the local control changes,
                    // even when the value is unchanged. Only local notification is skipped for an
                    // equal value.
                    this.instanceSyncManager.host.DoAction(delegate (CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncService service)
                    {
                        service.SyncSpeed(value);
                    });
                }
                // Written to the control unconditionally, even when equal to the current speed.
                this._AXPlayer.Speed = value;
                bool flag2 = value != speed;
                if (flag2)
                {
                    base.OnPropertyChanged("speed");
                }
            }
        }

        public int slowMode
        {
            get
            {
                return this._AXPlayer.SlowMode;
            }
            set
            {
                bool flag = this.slowMode == value;
                if (!flag)
                {
                    bool flag2 = this.instanceSyncManager != null;
                    if (flag2)
                    {
                        // Unlike `speed`, slow mode is synced to other instances only when the
                        // value really changes.
                        this.instanceSyncManager.host.DoAction(delegate (CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncService service)
                        {
                            service.SyncSlowMode(value);
                        });
                    }
                    this._AXPlayer.SlowMode = value;
                    // `isInSlowMode` derives from `slowMode`, so both names are raised.
                    this.OnPropertyChanged("isInSlowMode");
                    this.OnPropertyChanged("slowMode");
                }
            }
        }

        public bool forceStripedTCR
        {
            get
            {
                return this._AXPlayer.ForceStripedTCR != 0;
            }
            set
            {
                bool flag = this.forceStripedTCR == value;
                if (!flag)
                {
                    this._AXPlayer.ForceStripedTCR = value ? 1 : 0;
                    this.OnPropertyChanged("forceStripedTCR");
                }
            }
        }

        public bool useDropFrameForAutoTimecodeTrack
        {
            get
            {
                return this._AXPlayer.AutoTimecodeDefaultDropFrame != 0;
            }
            set
            {
                bool flag = this.useDropFrameForAutoTimecodeTrack == value;
                if (!flag)
                {
                    this._AXPlayer.AutoTimecodeDefaultDropFrame = (value ? 1 : 0);
                    this.OnPropertyChanged("useDropFrameForAutoTimecodeTrack");
                }
            }
        }

        public bool enableExtendedTimecodeFrameCount
        {
            get
            {
                return this._AXPlayer.EnableExtendedTimecodeFrameCount != 0;
            }
            set
            {
                bool flag = this.enableExtendedTimecodeFrameCount == value;
                if (!flag)
                {
                    this._AXPlayer.EnableExtendedTimecodeFrameCount = (value ? 1 : 0);
                    // Toggling extended frame count changes both derived timecode properties, so
                    // they are raised together.
                    this.OnPropertyChanged("IsExtendedFrameCountForTimecode");
                    this.OnPropertyChanged("CurrentMaxFrameNumberForTimecode");
                    this.OnPropertyChanged("enableExtendedTimecodeFrameCount");
                }
            }
        }

        public long firstFrameNumberForDisplay
        {
            get
            {
                return this._AXPlayer.FirstFrameNumber;
            }
            set
            {
                bool flag = this.firstFrameNumberForDisplay == value;
                if (!flag)
                {
                    this._AXPlayer.FirstFrameNumber = value;
                    this.OnPropertyChanged("firstFrameNumberForDisplay");
                }
            }
        }

        public short CurrentMaxFrameNumberForTimecode
        {
            get
            {
                bool isExtendedFrameCountForTimecode = this.IsExtendedFrameCountForTimecode;
                short result;
                if (isExtendedFrameCountForTimecode)
                {
                    // With extended counting, frame numbers in a timecode run from 0 to 59, and
                    // otherwise from 0 to 29.
                    result = 59;
                }
                else
                {
                    result = 29;
                }
                return result;
            }
        }

        public bool IsExtendedFrameCountForTimecode
        {
            get
            {
                // Extended counting applies only when it is enabled and the frame rate is above
                // 30. At 50 fps with the flag set the maximum is 59, but at 25 fps it stays 29
                // even with the flag set.
                bool result = this.enableExtendedTimecodeFrameCount && this.FrameRate > 30.0;
                return result;
            }
        }

        public int timeCodeTrack
        {
            get
            {
                return this._AXPlayer.TimecodeTrack;
            }
            set
            {
                bool flag = this.timeCodeTrack == value;
                if (!flag)
                {
                    this._AXPlayer.TimecodeTrack = value;
                    this.OnPropertyChanged("timeCodeTrack");
                }
            }
        }

        public int timeCodeTrackCount
        {
            get
            {
                return this._AXPlayer.TimecodeLogicalTrackCount;
            }
        }

        /// <summary>
        /// A null target means the current playhead position. The value then goes through the
        /// `playStartFrame` setter, so it is clamped while playing.
        /// </summary>
        public void SetMarkIn(long? targetPosition = default(long?))
        {
            bool flag = targetPosition == null;
            if (flag)
            {
                targetPosition = new long?(this.currentPosition);
            }
            this.playStartFrame = targetPosition.Value;
            // Raised again explicitly because the setter stays silent when the marker already
            // holds this value. Bound views are refreshed either way.
            base.OnPropertyChanged("playStartFrame");
        }

        public void SetMarkOut(long? targetPosition = default(long?))
        {
            bool flag = targetPosition == null;
            if (flag)
            {
                targetPosition = new long?(this.currentPosition);
            }
            this.playEndFrame = targetPosition.Value;
            base.OnPropertyChanged("playEndFrame");
        }

        /// <summary>
        /// Restores the full range from the video's start frame to `totalFrames`. Mark-in is set
        /// first, so while playing the playhead clamp applies to it as usual.
        /// </summary>
        public void ResetMarkers()
        {
            this.playStartFrame = this.videoStartFrame;
            this.playEndFrame = this.totalFrames;
            base.OnPropertyChanged("playStartFrame");
            base.OnPropertyChanged("playEndFrame");
        }

        public AXPlayerWrapper.DeinterlaceMode deinterlaceMode
        {
            get
            {
                // The control's integer deinterlacer setting is cast straight to the enum, so
                // values it does not define still come through as numbers.
                return (AXPlayerWrapper.DeinterlaceMode)this._AXPlayer.Deinterlacer;
            }
            set
            {
                bool flag = this.deinterlaceMode == value;
                if (!flag)
                {
                    this._AXPlayer.Deinterlacer = (int)value;
                    this.OnPropertyChanged("deinterlaceMode");
                }
            }
        }

        public AXPlayerWrapper.AudioDevices audioDevices
        {
            get
            {
                // The control reports its devices as a JSON string, which is deserialized into
                // `AudioDevices`.
                string audioDeviceList = this._AXPlayer.AudioDeviceList;
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<AXPlayerWrapper.AudioDevices>(audioDeviceList);
                }
                catch (Exception)
                {
                }
                // Any deserialization failure is swallowed, so callers receive null rather than an
                // exception and must handle the missing device list.
                return null;
            }
        }

        public string activeAudioDeviceID
        {
            get
            {
                return this._AXPlayer.ActiveAudioDeviceID;
            }
            set
            {
                bool flag = string.Equals(this.activeAudioDeviceID, value, StringComparison.Ordinal);
                if (!flag)
                {
                    string text = value;
                    bool flag2 = text.IsNullOrEmpty(false);
                    if (flag2)
                    {
                        // Null or empty input is normalized to an empty string before it reaches
                        // the control.
                        text = "";
                    }
                    this._AXPlayer.ActiveAudioDeviceID = text;
                    this.OnPropertyChanged("activeAudioDeviceID");
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest output channel number whose routed source channels all
        /// exist among the active inputs. It returns 0 when no package is loaded or no channel
        /// qualifies.
        /// </summary>
        public int getAudioOutputChannelsCountBasedOnRouting()
        {
            int maxChannelNo = -1;
            int audioInputAndMixedChannelsCount = 0;
            bool flag = this.currentAssetPackage != null;
            if (flag)
            {
                CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingManager routingManager = IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingManager>.Instance;
                // Counts source channels, first from active audio tracks of the current asset,
                // then from active mixing tracks below. A missing track list contributes nothing.
                if (this.currentAudioTracksInfo?.tracks != null)
                {
                    foreach (AXPlayerWrapper.AudioTracksInfo.TrackInfo trackInfo in this.currentAudioTracksInfo.tracks)
                    {
                        bool isActive = trackInfo.isActive;
                        if (isActive)
                        {
                            audioInputAndMixedChannelsCount += this.GetAudioTrackNoOfChannels(trackInfo.trackNo);
                        }
                    }
                }
                foreach (CommonControls.Code.MainPlayer.AudioMixerManager.Data.MixingTrack mixingTrack in IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.AudioMixerManager.AudioMixerManager>.Instance.MixingTracks)
                {
                    bool isActive = mixingTrack.IsActive;
                    if (isActive)
                    {
                        // Mixing tracks without a track ID from the control are left out of the
                        // count even when active.
                        ulong? trackIDFromOCX = mixingTrack.TrackIDFromOCX;
                        if (trackIDFromOCX.HasValue)
                        {
                            audioInputAndMixedChannelsCount += this.GetAudioTrackNoOfChannelsFromTrackID(trackIDFromOCX.Value);
                        }
                    }
                }
                foreach (AXPlayerWrapper.Channel channel in this.audioChannels)
                {
                    bool flag2 = channel.DataChannelNo.IsNullOrEmpty<int>();
                    if (!flag2)
                    {
                        // A channel is rejected if any of its data channels falls outside the
                        // counted range. With tracks of 2 and 6 channels the count is 8, so a
                        // channel mapped to 7 qualifies and one mapped to 8 does not.
                        bool flag3 = channel.DataChannelNo.Any((int n) => n >= audioInputAndMixedChannelsCount);
                        if (!flag3)
                        {
                            // Keeps the highest qualifying channel number, not a count. Qualifying
                            // channels 0 and 5 make the result 6.
                            maxChannelNo = Math.Max(channel.ChannelNo, maxChannelNo);
                        }
                    }
                }
            }
            return maxChannelNo + 1;
        }

        public ObservableCollection<AXPlayerWrapper.Channel> audioChannels
        {
            get => _audioChannels;
            set
            {
                bool flag = !object.Equals(this._audioChannels, value);
                if (flag)
                {
                    this._audioChannels = value;
                    // Replacing the collection also changes the filtered output view, so both
                    // names are raised. Edits made inside the same collection raise neither.
                    this.OnPropertyChanged("audioChannelsForOutput");
                    this.OnPropertyChanged("audioChannels");
                }
            }
        }

        public IEnumerable<AXPlayerWrapper.Channel> audioChannelsForOutput
        {
            get
            {
                // A deferred query that re-reads `audioChannels` on every enumeration, keeping
                // only channel numbers below `AUDIO_OUTPUT_CHANNEL_MAX`.
                return from a in this.audioChannels
                       where a.ChannelNo < AUDIO_OUTPUT_CHANNEL_MAX
                       select a;
            }
        }

        /// <summary>
        /// Pushes the current routing of every output channel to the player. A muted channel gets a
        /// mute route. Any other channel is routed once for each of its data channels, so a channel
        /// with no data channels is left as it is.
        /// </summary>
        public void RefreshAudioChannelsRouting()
        {
            foreach (AXPlayerWrapper.Channel channel in this.audioChannelsForOutput)
            {
                bool isMute = channel.IsMute;
                if (isMute)
                {
                    this.SetAudioRoutingMute(channel.ChannelNo);
                }
                else
                {
                    foreach (int dataChannel in channel.DataChannelNo)
                    {
                        this.SetAudioRouting(channel.ChannelNo, dataChannel);
                    }
                }
            }
        }

        public bool audioChannelsDbValueChanged
        {
            get => _audioChannelsDbValueChanged;
            set
            {
                if (this._audioChannelsDbValueChanged != value)
                {
                    this._audioChannelsDbValueChanged = value;
                    this.OnPropertyChanged("audioChannelsDbValueChanged");
                }
            }
        }

        public bool audioChannelsStateChanged
        {
            get => _audioChannelsStateChanged;
            set
            {
                if (this._audioChannelsStateChanged != value)
                {
                    this._audioChannelsStateChanged = value;
                    this.OnPropertyChanged("audioChannelsStateChanged");
                }
            }
        }

        public const double LOUDNESS_MINIMUM = -96;

        /// <summary>
        /// Equal to 1 shifted left by 31, the highest bit of a 32-bit unsigned value.
        /// </summary>
        private const uint fullScreenBit = 2147483648u;

        private int _fullScreenAdapter;

        private AXPlayerWrapper.ScreenAdapters _screenAdapters;

        private AXPlayerWrapper.PositionDisplayMode? _positionDisplayMode;

        private const int DefaultAssetsErrorsLogInterval = 100;

        private bool _assetsErrorsLogEnabled;
    }
}
