/*
 * Holds the player controller's bindable state and wires it to the video player control,
 * application settings, licensing and annotations when it is built. Most properties follow one
 * pattern: compare with the current value, store it, then raise PropertyChanged, so unchanged
 * assignments stay silent. The constructor creates the position, scaling, resume, subtitle and
 * manager helpers, then subscribes to player, settings, license and application events, deferring
 * some work to the UI dispatcher. Timecode callbacks are marshalled onto the dispatcher, where
 * they update position displays and resume state and, at end of media, can advance the playlist. A
 * settings change reapplies the settings and compares connection parameters against a stored
 * snapshot to decide whether the database connection must be reset.
 */
using AxIrisVideoPlayerLib;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetsErrors;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.DolbyVisionStream;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Controls.MainPlayer;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace CommonControls.Code.MainPlayer.Data
{
    using CommonControls.Code.MainPlayer.QcJobManager;

    public partial class AXPlayerController : AXPlayerWrapper
    {
        /// <summary>
        /// Snapshot of the annotation connection settings; the settings monitor compares the live
        /// settings against it to detect changed server parameters, so it must be replaced whenever
        /// those parameters are accepted.
        /// </summary>
        public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Annotations annotationSettings
        {
            get { return _annotationSettings; }
            set
            {
                // The unqualified Equals here is the static object.Equals, which handles null on
                // either side before calling the instance Equals; an equal value returns early so
                // no redundant change notification is raised.
                if (Equals(_annotationSettings, value)) return;
                _annotationSettings = value;
                OnPropertyChanged(nameof(annotationSettings));
            }
        }
        /// <summary>
        /// Snapshot of the login settings, compared against the live settings on each settings
        /// change to detect a switch of the CloudLogIn flag.
        /// </summary>
        public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Login loginSettings
        {
            get { return _loginSettings; }
            set
            {
                if (Equals(_loginSettings, value)) return;
                _loginSettings = value;
                OnPropertyChanged(nameof(loginSettings));
            }
        }
        private bool _isToolWindowVisibleChanged;
        public bool isToolWindowVisibleChanged
        {
            get { return _isToolWindowVisibleChanged; }
            set
            {
                if (_isToolWindowVisibleChanged == value) return;
                _isToolWindowVisibleChanged = value;
                OnPropertyChanged(nameof(isToolWindowVisibleChanged));
            }
        }
        private bool _inClearTrackBarState;
        public bool inClearTrackBarState
        {
            get { return _inClearTrackBarState; }
            set
            {
                if (_inClearTrackBarState == value) return;
                _inClearTrackBarState = value;
                OnPropertyChanged(nameof(inClearTrackBarState));
            }
        }

        public ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker> markers
        {
            get { return _markers; }
            set
            {
                if (Equals(_markers, value))
                    return;
                _markers = value;
                OnPropertyChanged(nameof(markers));
            }
        }

        public QcJobManager qcJobManager
        {
            get { return _qcJobManager; }
            set
            {
                if (Equals(_qcJobManager, value))
                    return;
                _qcJobManager = value;
                OnPropertyChanged(nameof(qcJobManager));
            }
        }

        private bool _optionsChangedForNextPlay;
        public bool optionsChangedForNextPlay
        {
            get { return _optionsChangedForNextPlay; }
            set
            {
                if (_optionsChangedForNextPlay == value) return;
                _optionsChangedForNextPlay = value;
                OnPropertyChanged(nameof(optionsChangedForNextPlay));
            }
        }

        /// <summary>
        /// Change pulse rather than stored data: listeners react to the notification, not to the
        /// value held.
        /// </summary>
        private object _displayFrameNoRefresh;
        public object displayFrameNoRefresh
        {
            get { return _displayFrameNoRefresh; }
            set
            {
                if (Equals(_displayFrameNoRefresh, value))
					return;
                _displayFrameNoRefresh = value;
                OnPropertyChanged(nameof(displayFrameNoRefresh));
            }
        }
        /// <summary>
        /// A freshly created object never equals the previous one, so every call passes the Equals
        /// check and raises PropertyChanged for displayFrameNoRefresh.
        /// </summary>
        public void DisplayFrameNoRefresh()
        {
            displayFrameNoRefresh = new object();
        }

        #region Report

        /// <summary>
        /// Holds no state; the feature manager is queried on every read, so the value reflects the
        /// feature flags at the moment of access.
        /// </summary>
        public bool canOpenQCReport
        {
            get
            {
                return Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.COMPOS);
            }
        }
        public bool canOpenDolbyVisionMetadataFile
        {
            get
            {
                return Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.DOLBY_VISION_METADATA_FILE);
            }
        }

        #endregion

        /// <summary>
        /// Returns false unconditionally, whatever the license or settings.
        /// </summary>
        public bool AllowMetaFarm()
        {
            return false;
        }

        public bool isBusy
        {
            get { return m_bIsBusy; }
            set
            {
                if (m_bIsBusy == value) return;

                m_bIsBusy = value;
                OnPropertyChanged(nameof(isBusy));
            }
        }

        private bool _closeWithoutPrompt;
        public bool closeWithoutPrompt
        {
            get { return _closeWithoutPrompt; }
            set
            {
                if (_closeWithoutPrompt == value) return;
                _closeWithoutPrompt = value;
                OnPropertyChanged(nameof(closeWithoutPrompt));
            }
        }

        private bool _options_ShowLoading;
        public bool options_ShowLoading
        {
            get { return _options_ShowLoading; }
            set
            {
                if (_options_ShowLoading == value) return;
                _options_ShowLoading = value;
                OnPropertyChanged(nameof(options_ShowLoading));
            }
        }

        private string _options_LoadingText;
        public string options_LoadingText
        {
            get { return _options_LoadingText; }
            set
            {
                // Ordinal comparison is case sensitive, so a change that only alters letter case
                // still counts as a change and notifies.
                if (string.Equals(_options_LoadingText, value, StringComparison.Ordinal)) return;

                _options_LoadingText = value;
                OnPropertyChanged(nameof(options_LoadingText));
            }
        }

        /// <summary>
        /// Current playhead position; the constructor subscribes to its highlightType changes so
        /// the mark-in and mark-out displays and the player's display mode follow it.
        /// </summary>
        private PositionInfo _positionInfo;
        public PositionInfo positionInfo
        {
            get { return _positionInfo; }
            set
            {
                if (Equals(_positionInfo, value)) return;
                _positionInfo = value;
                OnPropertyChanged(nameof(positionInfo));
            }
        }

        private PositionInfo _markInPositionInfo;
        public PositionInfo markInPositionInfo
        {
            get { return _markInPositionInfo; }
            set
            {
                if (Equals(_markInPositionInfo, value)) return;
                _markInPositionInfo = value;
                OnPropertyChanged(nameof(markInPositionInfo));
            }
        }

        private PositionInfo _markOutPositionInfo;
        public PositionInfo markOutPositionInfo
        {
            get { return _markOutPositionInfo; }
            set
            {
                if (Equals(_markOutPositionInfo, value)) return;
                _markOutPositionInfo = value;
                OnPropertyChanged(nameof(markOutPositionInfo));
            }
        }

        public ResumePlaybackState resumePlaybackState
        {
            get { return _resumePlaybackState; }
            set
            {
                if (Equals(_resumePlaybackState, value)) return;
                _resumePlaybackState = value;
                OnPropertyChanged(nameof(resumePlaybackState));
            }
        }

        private bool _isMute;
        public bool isMute
        {
            get { return _isMute; }
            set
            {
                if (_isMute == value) return;
                _isMute = value;
                OnPropertyChanged(nameof(isMute));
            }
        }

        /// <summary>
        /// Always false; no state or setting is consulted.
        /// </summary>
        public bool SingleCaptionViewer
        {
            get
            {
                return false;
            }
        }

        public LiveSubtitlesHandler liveSubtitlesHandler
        {
            get { return _liveSubtitlesHandler; }
            set
            {
                if (Equals(_liveSubtitlesHandler, value)) return;
                _liveSubtitlesHandler = value;
                OnPropertyChanged(nameof(liveSubtitlesHandler));
            }
        }

        private List<string> _subtitleNames;
        public List<string> subtitleNames
        {
            get { return _subtitleNames; }
            set
            {
                if (Equals(_subtitleNames, value)) return;
                _subtitleNames = value;
                OnPropertyChanged(nameof(subtitleNames));
            }
        }

        public Subtitles subtitles
        {
            get { return _subtitles; }
            set
            {
                if (Equals(_subtitles, value))
                    return;
                _subtitles = value;
                OnPropertyChanged(nameof(subtitles));
            }
        }

        public SubtitleViewerManager subtitleViewerManager
        {
            get { return _subtitleViewerManager; }
            set
            {
                if (Equals(_subtitleViewerManager, value))
                    return;
                _subtitleViewerManager = value;
                OnPropertyChanged(nameof(subtitleViewerManager));
            }
        }

        public TerminalSubtitleViewerManager terminalSubtitleViewerManager
        {
            get { return _terminalSubtitleViewerManager; }
            set
            {
                if (Equals(_terminalSubtitleViewerManager, value))
                    return;
                _terminalSubtitleViewerManager = value;
                OnPropertyChanged(nameof(terminalSubtitleViewerManager));
            }
        }

        public LogHandler logHandler
        {
            get { return _logHandler; }
            set
            {
                if (Equals(_logHandler, value)) return;
                _logHandler = value;
                OnPropertyChanged(nameof(logHandler));
            }
        }

        /// <summary>
        /// Replacing the annotations object also raises IsImageOrTextOverlayDisabledByPermission,
        /// so bindings to that property are re-evaluated against the new object before the
        /// annotations notification itself.
        /// </summary>
        public Annotations annotations
        {
            get { return _annotations; }
            set
            {
                if (Equals(_annotations, value))
                    return;
                _annotations = value;
                OnPropertyChanged(nameof(IsImageOrTextOverlayDisabledByPermission));
                OnPropertyChanged(nameof(annotations));
            }
        }

        private int _TabIndex;
        public int TabIndex
        {
            get { return _TabIndex; }
            set
            {
                if (_TabIndex == value) return;
                _TabIndex = value;
                OnPropertyChanged(nameof(TabIndex));
            }
        }

        /// <summary>
        /// Precondition: annotations must already exist, because the setter reads
        /// annotations.currentProject and would throw a NullReferenceException otherwise.
        /// </summary>
        public bool AnnotationMode
        {
            get
            {
                return m_bAnnotationsMode;
            }
            set
            {
                // Returns before anything else, so assigning the current value does not clear the
                // saved bitmap either.
                if (m_bAnnotationsMode == value) return;
                // Both branches store and notify the same way; only when a project is open does
                // turning the mode on also pause playback.
                if (annotations.currentProject == null)
                {
                    m_bAnnotationsMode = value;
                    OnPropertyChanged(nameof(AnnotationMode));
                }
                else
                {
                    m_bAnnotationsMode = value;
                    OnPropertyChanged(nameof(AnnotationMode));

                    if (value)
                    {
                        Pause();
                    }
                }

                // Turning the mode off clears the saved bitmap whether or not a project is open.
                if (!value)
                {
                    annotations.SavedBitmapFile = null;
                }
            }
        }

        public CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas importedReportDatas
        {
            get { return _importedReportDatas; }
            set
            {
                if (Equals(_importedReportDatas, value)) return;
                // The previous import is closed before being replaced, so assigning null (as
                // Application_Exit does) closes the current import.
                if (_importedReportDatas != null)
                    _importedReportDatas.Close();
                _importedReportDatas = value;
                OnPropertyChanged(nameof(importedReportDatas));
            }
        }

        public Scaling scaling
        {
            get { return _scaling; }
            set
            {
                if (Equals(_scaling, value))
					return;
                _scaling = value;
                OnPropertyChanged(nameof(scaling));
            }
        }

        /// <summary>
        /// Resets every option's isCurrent, then marks the one matching the player's present
        /// scaling. NONE becomes current only when IsNoScaling is true; DYNAMIC options have only
        /// their availability recomputed through their own isAvailableFunc and are never marked
        /// current here; CUSTOM takes the current scaled size. For example, with scaling on at
        /// ScaledWidth 1280 and ScaledHeight 720, the custom option becomes 1280 by 720 and
        /// current.
        /// </summary>
        public void RefreshAvaliableScalingOption()
        {
            bool bNoScaleOn = IsNoScaling;
            foreach (var option in scaling.scalingOptions)
            {
                option.isCurrent = false;
                if (option.type == Scaling.ScalingOption.OptionType.NONE)
                {
                    if (bNoScaleOn) option.isCurrent = true;
                }
                else if (option.type == Scaling.ScalingOption.OptionType.DYNAMIC)
                {
                    option.isAvailable = option.isAvailableFunc(this, option);
                }
                else if (option.type == Scaling.ScalingOption.OptionType.CUSTOM)
                {
                    if (!bNoScaleOn) // Don't refresh when No Scaling
                    {
                        option.width = ScaledWidth;
                        option.height = ScaledHeight;
                        option.isCurrent = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies a scaling choice to the player and updates which option is current, then raises
        /// OnScalingChanged. Nothing happens in cloud mode when a streaming scaling setting is
        /// present, when a non-custom option is already current, or when a custom size equals the
        /// frame size.
        /// </summary>
        public void SetScaling(Scaling.ScalingOption option)
        {
            var instanceMgr = Singleton<InstanceManager>.Instance;
            if (instanceMgr.args.irisCloudConfig != null  && instanceMgr.args.irisCloudConfig.ScalingForStreaming!=null)
            {
                // in Cloud Mode, scaling is controlled by Cloud
                return;
            }

            if (option.type != Scaling.ScalingOption.OptionType.CUSTOM)
            {
                if (option.isCurrent)
                    return;
            }

            if (option.type == Scaling.ScalingOption.OptionType.CUSTOM)
            {
                if (option.width == FrameWidth && option.height == FrameHeight)
                    return;
            }

            // Clears every option first so that exactly the option chosen below ends up marked
            // current.
            scaling.scalingOptions.ForEach(o => o.isCurrent = false);

            // A request matching the unscaled size is treated as no scaling: with an unscaled 1920
            // by 1080 source, an option of 1920 by 1080 sets the scaled size to -1 by -1 with
            // aspect kept, just like the NONE option.
            if (option.type == Scaling.ScalingOption.OptionType.NONE
                || (option.width == UnScaledWidth && option.height == UnScaledHeight))
            {
                ScaledWidth = -1;
                ScaledHeight = -1;
                ScaledMaintainAspect = true;

                // Get "No Scaling" option
                var noScaleOption = scaling.scalingOptions.First(o => o.type == Scaling.ScalingOption.OptionType.NONE);
                // First throws if the option list has no NONE entry, so the list must always
                // contain one.
                noScaleOption.isCurrent = true;
            }
            else
            {
                // Any other size is applied exactly as given, with aspect preservation turned off,
                // and that option becomes the current one.
                ScaledWidth = option.width;
                ScaledHeight = option.height;
                ScaledMaintainAspect = false;
                option.isCurrent = true;
            }

            OnScalingChanged();
        }

        /// <summary>
        /// Created lazily on first access, and the key handler is attached only at creation, so it
        /// is never subscribed twice.
        /// </summary>
        private KeyboardHook keyboardHook
        {
            get
            {
                if (_keyboardHook == null)
                {
                    _keyboardHook = new KeyboardHook();
                    _keyboardHook.OnKeyPressed += KeyboardHook_OnKeyPressed;
                }
                return _keyboardHook;
            }
        }

        #region > == Constructor == <
        private void KeyboardHook_OnKeyPressed(object sender, KeyPressedArgs e)
        {
            _ = e.KeyPressed;
        }

        /// <summary>
        /// Order matters here: positionInfo's handler reads markInPositionInfo and
        /// markOutPositionInfo, which are created just after it, and InitialiseAnnotations must run
        /// before the AnnotationMode assignment because that setter dereferences annotations.
        /// </summary>
        public AXPlayerController(AxVideoPlayer inAXPlayer,
            bool inForAXUtilities = false,
            OCXHost inOCXHost = null,
            bool inNotForMainInstance = false,
            AXPlayerInstanceType inInstanceType = AXPlayerInstanceType.Main)
            : base(inAXPlayer, inForAXUtilities, inNotForMainInstance, inInstanceType)
        {
            var instanceMgr = Singleton<InstanceManager>.Instance;
            ocxHost = inOCXHost;

            // Seeds JogPrevTime with the current UTC tick count so the first jog interval is
            // measured from construction.
            DateTime dateTime = DateTime.UtcNow;
            JogPrevTime = dateTime.Ticks;

            // Only a main-instance controller with a cloud configuration opens the player's socket
            // data channel, on the configured TCP port.
            if(!this.notForMainInstance)
            {
                if (instanceMgr.args.irisCloudConfig != null)
                {
                    _AXPlayer.EnableSocketData(instanceMgr.args.irisCloudConfig.TCPConn.PortNo);
                }
            }

            positionInfo = new PositionInfo(this);
            positionInfo.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(positionInfo.highlightType))
                    {
                        // Copies the new highlight type to both mark displays so all three
                        // position readouts highlight the same format.
                        markInPositionInfo.highlightType = markOutPositionInfo.highlightType = positionInfo.highlightType;

                        // Each highlight type maps to the matching player display mode; a value
                        // outside these four cases leaves the display mode unchanged.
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
                                SetPositionDisplayMode(PositionDisplayMode.TIME);
                                break;
                        }
                    }
                };

            markInPositionInfo = new PositionInfo(this);
            markOutPositionInfo = new PositionInfo(this);

            scaling = new Scaling();

            resumePlaybackState = new ResumePlaybackState(this);

            qcJobManager = new QcJobManager(this);

            dolbyVisionMgr = new DolbyVisionManager(this);
            dolbyVisionStreamMgr = new DolbyVisionStreamManager(this);

            encompassMgr = new EncompassManager(this);
            isrReportMgr = new ISRReportManager(this);

            openFileManager = new CommonControls.Code.MainPlayer.OpenFileManager.OpenFileManager(this, true);
            assetsErrorsManager = new AssetsErrorsManager(this);

            _AXPlayer.TimecodeUpdateEvent += _AXPlayer_TimecodeUpdateEvent;
            // Removing before adding keeps the handler attached once even if it was already
            // subscribed; the same pattern is used for several other events below.
            _AXPlayer.StatusChangedEvent -= _AXPlayer_StatusChangedEvent;
            _AXPlayer.StatusChangedEvent += _AXPlayer_StatusChangedEvent;
            _AXPlayer.CueCompleteEvent += _AXPlayer_CueCompleteEvent;
            _AXPlayer.SubtitleReceivedEvent += _AXPlayer_SubtitleReceivedEvent;
            this.PropertyChanged += AXPlayerController_PropertyChanged;
            LoadDolbyVisionMetadataFail -= AXPlayerWrapper_LoadDolbyVisionMetadataFail;
            LoadDolbyVisionMetadataFail += AXPlayerWrapper_LoadDolbyVisionMetadataFail;
            // Queued on the dispatcher, so the Exit subscription happens later on the UI thread
            // rather than during construction.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.Exit += Application_Exit;
            }));
            base.OnPropertyChanged(nameof(playlistMode));

            // The timer is created asynchronously on the dispatcher, so oneSecondTimer is still
            // null right after the constructor returns; only a Main instance starts it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                oneSecondTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromSeconds(1),
                };
                oneSecondTimer.Tick += oneSecondTimer_Tick;
                if (instanceType == AXPlayerInstanceType.Main)
                    oneSecondTimer.Start();
            }));

            InitialiseAnnotations();

            liveSubtitlesHandler = new LiveSubtitlesHandler();
            logHandler = new LogHandler();
            subtitleViewerManager = new SubtitleViewerManager(this);
            terminalSubtitleViewerManager = new TerminalSubtitleViewerManager(this);
            // Called after InitialiseAnnotations, so the setter's annotations dereference is
            // valid.
            AnnotationMode = false;

            // These snapshots become the baseline that
            // AppSettingsData_MonitorDependencyObject_PropertyChanged compares new settings
            // against.
            annotationSettings = AppSettingsManager.Instance.data.annotations;
            loginSettings = AppSettingsManager.Instance.data.login;

            // Invoke runs synchronously, so the monitor object exists and is bound before its
            // PropertyChanged event is subscribed below; the binding to
            // AppSettingsManager.Instance.data fires whenever the settings data object is
            // replaced.
            Application.Current.Dispatcher.Invoke(() =>
            {
                appSettingsData_MonitorDependencyObject = new AppSettingsData_MonitorDependencyObject();
                Binding binding = new Binding();
                binding.Source = AppSettingsManager.Instance;
                binding.Path = new PropertyPath(nameof(AppSettingsManager.Instance.data));
                BindingOperations.SetBinding(appSettingsData_MonitorDependencyObject,
                    AppSettingsData_MonitorDependencyObject.DataProperty, binding);
            });
            appSettingsData_MonitorDependencyObject.PropertyChanged -= AppSettingsData_MonitorDependencyObject_PropertyChanged;
            appSettingsData_MonitorDependencyObject.PropertyChanged += AppSettingsData_MonitorDependencyObject_PropertyChanged;
            instanceMgr.PipeMessageReceived += Instance_PipeMessageReceived;

            AppSettingsApplied -= AXPlayerController_AppSettingsApplied;
            AppSettingsApplied += AXPlayerController_AppSettingsApplied;

            _AXPlayer.AddLogEvent -= AXPlayerController_AddLogEvent;
            _AXPlayer.AddLogEvent += AXPlayerController_AddLogEvent;

            var licMgr = LicenseMgr.Instance(null);
            licMgr.PropertyChanged -= LicMgr_PropertyChanged;
            licMgr.PropertyChanged += LicMgr_PropertyChanged;

            appSettingsChangedMonitor = new AppSettingsChangedMonitor(this, AppSettingsManager.Instance);
            externalSubtitlesLanguageDetectionManager = new ExternalSubtitlesLanguageDetectionManager(this, AppSettingsManager.Instance);
        }

        /// <summary>
        /// PLAYING discards any pending resume state. PLAYSTATECHANGED is forwarded only for Main
        /// and CompareSource controllers, by asking the comparison asset, if any, to re-raise
        /// totalFrames and playState; other statuses and instance types are ignored.
        /// </summary>
        private void _AXPlayer_StatusChangedEvent(object sender, _DVideoPlayerEvents_StatusChangedEventEvent e)
        {
            AXPlayerWrapper.StatusChanged status = (AXPlayerWrapper.StatusChanged)e.status;

            if (status == StatusChanged.PLAYING)
            {
                resumePlaybackState.Clear();
            }
            else if (status == StatusChanged.PLAYSTATECHANGED)
            {
                switch (instanceType)
                {
                    case AXPlayerInstanceType.CompareSource:
                    case AXPlayerInstanceType.Main:
                        var asset = Comparison_CompareResult_OCX?.Value;
                        if (asset != null)
                        {
                            // only for the main & compare-asset player.
                            asset.OnPropertyChanged(nameof(totalFrames));
                            asset.OnPropertyChanged(nameof(playState));
                        }
                        break;
                }
            }
        }

        private void AxPlayerController_CompareSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new asset package on the compare source stops playback and re-raises playState so
            // bound controls refresh.
            if (e.PropertyName == nameof(currentAssetPackage))
            {
                Stop();
                base.OnPropertyChanged(nameof(playState));
            }
        }
        #endregion
        #region Settings

        /// <summary>
        /// Runs when the settings data object is replaced. Settings are applied first; then, if any
        /// annotation connection field or the cloud login flag differs from the stored snapshot,
        /// the snapshots are replaced. For a main instance, a session with no logged-in user resets
        /// the database connection, while a logged-in session in GUI mode only shows a message
        /// asking the user to sign out and back in.
        /// </summary>
        private void AppSettingsData_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(appSettingsData_MonitorDependencyObject.Data))
            {
                var settings = AppSettingsManager.Instance.data;
                ApplyAppSettings(settings);

                // check whether connection parameters have changed and update the main system variables as well as the local connection parameters
                if (this.annotationSettings.IPAddress != (settings.annotations.IPAddress) ||
                    this.annotationSettings.encryptedPassword != (settings.annotations.encryptedPassword) ||
                    this.annotationSettings.portNumber != (settings.annotations.portNumber) ||
                    this.annotationSettings.userID != (settings.annotations.userID) ||
                    this.loginSettings.CloudLogIn != (settings.login.CloudLogIn))
                {
                    // Updating the snapshots before acting means a later settings change is
                    // compared against these values, not the older ones.
                    this.annotationSettings = settings.annotations;
                    this.loginSettings = settings.login;

                    if (!this.notForMainInstance)
                    {
                        if (this.annotations.loggedInUser == null)
                        {
                            cPostGresDatabase.Reset();
                        }
                        else
                        {
                            if (this.isGUIMode())
                            {
                                MessageBox.Show(this.mainWindowAsOwner, resources.Strings.NeedSignOutAndBackInServerSettingsChanged, resources.Strings.TimecodeSearch_CouldNotFind_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        private void AXPlayerController_AddLogEvent(object sender, _DVideoPlayerEvents_AddLogEventEvent e)
        {
            // The player reports the log level as a number that is cast straight to the logger's
            // LogState, so both sides must use the same numbering.
            AddLog(e.sLogMessage, (IXVELIO.Util.Logger.LogState)e.logState);
        }

        private void AXPlayerWrapper_LoadDolbyVisionMetadataFail(object sender, EventArgs e)
        {
        }

        private void LicMgr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var licMgr = LicenseMgr.Instance(null);

            // Only changes to add-on licenses or licensed options reapply the current settings;
            // other license property changes are ignored.
            if (e.PropertyName == nameof(licMgr.addOnLicense) 
                || e.PropertyName == nameof(licMgr.licensedOptions))
            {
                ApplyAppSettings(AppSettingsManager.Instance.data, false);
            }
        }

        /// <summary>
        /// Flags that options changed for the next play. When paused, reassigning the current
        /// position makes the player seek to the same frame so the new options are rendered at
        /// once. Mark-in and mark-out displays are then refreshed and a frame refresh pulse is
        /// raised.
        /// </summary>
        private void AXPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            optionsChangedForNextPlay = true;

            if (playState == PlayState.Pause)
            {
                // seek the movie position to force the option change.
                _AXPlayer.CurrentPosition = currentPosition;
            }

            UpdateMarkInOutPositionInfo();
            DisplayFrameNoRefresh();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Setting null goes through the setter, which closes the current imported report
            // before the application ends.
            importedReportDatas = null;
        }

        private void InitialiseAnnotations()
        {
            annotations = new Annotations();
            annotations.PropertyChanged += Annotations_PropertyChanged;
        }

        /// <summary>
        /// Connection and workspace changes only refresh the window title. A change of logged-in
        /// user re-raises the overlay permission property, reassigns direct3dOverlay to itself so
        /// its setter runs again, refreshes the title and clears curioInfo.
        /// </summary>
        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Annotations.CurrentConnectionOpen))
            {
                this.UpdateMainWindowTitle();
            }
            else if (e.PropertyName == nameof(Annotations.currentWorkspace))
            {
                this.UpdateMainWindowTitle();
            }
            else if (e.PropertyName == nameof(Annotations.loggedInUser))
            {
                base.OnPropertyChanged(nameof(IsImageOrTextOverlayDisabledByPermission));
                direct3dOverlay = direct3dOverlay;
                this.UpdateMainWindowTitle();
                this.curioInfo = null;
            }
        }

        /// <summary>
        /// Tracks are added before the viewers are populated, so the viewers are built from the
        /// updated track list.
        /// </summary>
        public void AddSubtitlesTracks()
        {
            subtitles.AddSubtitlesTracks();
            subtitles.PopulateSubtitleViewers();
        }

        private void _AXPlayer_TimecodeUpdateEvent(object sender, _DVideoPlayerEvents_TimecodeUpdateEventEvent e)
        {
            // update UI asynchronously otherwise it will hang the timecode in the DB Report/Capture
            Application.Current.Dispatcher.BeginInvoke(new Action(() => TimecodeUpdateHandle(e)));
        }

        /// <summary>
        /// Ignored while stopped. An extraInfo of 1 marks end of media. The track position follows
        /// playback only while the track bar is not being dragged and no resume position is
        /// pending, so neither user dragging nor a resume target is overwritten.
        /// </summary>
        private void TimecodeUpdateHandle(_DVideoPlayerEvents_TimecodeUpdateEventEvent e)
        {
            if (playState == PlayState.Stop)
                return;

            var atEnd = e.extraInfo == 1;
            var pos = e.currentPos;
            var tcr = e.szTCR;
            var ctc = e.szCTC;

            if (!trackBarMouseIsDown)
            {
                if (resumePlaybackState.lastPosition == null)
                {
                    positionForTrack = pos;
                }
            }

            // The resume state sees every position, including those not used for the track bar.
            resumePlaybackState.HandlePositionCallback(pos);

            positionInfo.Update(pos, FrameRate, tcr, ctc);
            if (!this.notForMainInstance)
            {
                if (wampHostManager != null)
                {
                    // Only a main instance with a WAMP host publishes the updated position to
                    // remote listeners.
                    wampHostManager.publisher.PositionInfoChanged(positionInfo);
                }
            }
            // Play time in seconds is the frame position over the frame rate: position 250 at 25
            // frames per second gives 10.
            currentPlayTimeSecs = pos / FrameRate;

            // At end of media, playState is re-raised, and a main instance with a playlist license
            // plays the next item unless repeat-one is set or playback is running in reverse
            // (negative speed).
            if (atEnd)
            {
                base.OnPropertyChanged(nameof(playState));

                if (!this.notForMainInstance)
                {
                    if (LicenseMgr.Instance(null).HasFlag(LicenseFlag.PLAYLIST)
                        && playlistMode != PlaylistMode.REPEAT_ONE
                        && speed >= 0) // only for FF
                    {
                        Singleton<PlaylistManager>.Instance.PlayNext();
                    }
                }
            }
        }

        #region Subtitle
        private void _AXPlayer_SubtitleReceivedEvent(object sender, _DVideoPlayerEvents_SubtitleReceivedEventEvent e)
        {
            // The raw subtitle payload is handed to the live subtitles handler unchanged.
            liveSubtitlesHandler.HandleReceivedLiveSubtitles(e.sSubtitleReceivedData);
        }
        #endregion
    }
}
