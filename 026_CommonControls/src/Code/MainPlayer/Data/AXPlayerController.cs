/*
 * Holds the shared state and event surface of a controller that wraps an ActiveX video player. The
 * main controller is a lazily built singleton, and comparison players are built on demand, each
 * with its own host. Code elsewhere raises events through the On... methods, which pass the event
 * args back to the caller when handlers can fill them in. Most properties raise change
 * notifications only on a real change, so bound UI refreshes once per change. A property whose
 * value is computed from others also raises the names of the properties that depend on it. Several
 * object-typed "changed" properties act as tokens: assigning a fresh object forces a notification
 * even though the value itself means nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using AxIrisVideoPlayerLib;
using static CommonControls.Code.IMF.Datas.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data.Curio;
using CommonControls.Code.MainPlayer.FileCache;
using CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection;
using CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp;
using CommonControls.Code.MainPlayer.ReportManager;
using CommonControls.Code.MainPlayer.TranscodeVideoExport;
using CommonControls.Code.MainPlayer.WebSocket;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using CommonControls.Controls.MainPlayer.Util.UI;

namespace CommonControls.Code.MainPlayer.Data {

    public partial class AXPlayerController:AXPlayerWrapper {
        #region singleton
        /// <summary>
        /// The field is public, so code can read or replace it directly without going through
        /// Instance(); Instance() only builds a controller when this is null.
        /// </summary>
        public static AXPlayerController instance;

        /// <summary>
        /// The arguments only matter on the first call that finds instance null; later calls ignore
        /// them and return the existing controller. For example, Instance(playerA) followed by
        /// Instance(playerB) returns the controller built around playerA. The singleton is always
        /// built as the Main instance type with false as the fourth argument, unlike the comparison
        /// players, which pass true and their own type.
        /// </summary>
        public static AXPlayerController Instance(AxVideoPlayer inAXPlayer = null, bool inForAXUtilities = false, OCXHost inOCXHost = null)
        {
            if (instance == null)
            {
                instance = new AXPlayerController(inAXPlayer, inForAXUtilities, inOCXHost, false, AXPlayerInstanceType.Main);
            }
            return instance;
        }
        #endregion

        #region properties

        public bool applicationIsClosing = false;
        
        #region ServerImplementation
        private bool _dockingManagerIsReady;
        /// <summary>
        /// Returning early on an unchanged value means subscribers to PropertyChanged hear only
        /// about real transitions, not repeated assignments of true.
        /// </summary>
        public bool dockingManagerIsReady {
            get { return _dockingManagerIsReady; }
            set
            {
                if (_dockingManagerIsReady == value) { return; }
                _dockingManagerIsReady = value;
                OnPropertyChanged("dockingManagerIsReady");
            }
        }
        public event EventHandler DockingManagerReady;
        /// <summary>
        /// The flag is set before the event is raised, so handlers that read dockingManagerIsReady
        /// already see true. Code that subscribes late can check the flag instead of waiting for an
        /// event it has missed. The event passes null EventArgs, so handlers must not dereference
        /// the second argument.
        /// </summary>
        public void OnDockingManagerReady() {
            dockingManagerIsReady = true;
            DockingManagerReady?.Invoke(this, null);
        }

        private bool _WaitUntilInitComplete;
        public bool WaitUntilInitComplete {
            get { return _WaitUntilInitComplete; }
            set
            {
                if (_WaitUntilInitComplete == value) { return; }
                _WaitUntilInitComplete = value;
                OnPropertyChanged("WaitUntilInitComplete");
            }
        }
        public event EventHandler InitCompleteEvent;
        /// <summary>
        /// Only raises the event; WaitUntilInitComplete is not touched here and must be set
        /// separately by whoever drives initialisation.
        /// </summary>
        public void OnInitComplete(EventArgs args)
        {
            if (InitCompleteEvent != null)
            {
                InitCompleteEvent(this, args);
            }
        }

        #endregion Server Implementation

        #region Search
        public event EventHandler<SearchCompletedArgs> SearchCompleted;
        /// <summary>
        /// Protected, so only this class or a derived one can raise SearchCompleted; outside code
        /// can only subscribe.
        /// </summary>
        protected void OnSearchCompleted(SearchCompletedArgs args)
        {
            if (SearchCompleted != null)
            {
                SearchCompleted(this, args);
            }
        }
        #endregion

        #region ShowPlayer
        public event EventHandler<ShowPlayerEventArgs> ShowPlayerEvent;
        public void OnShowPlayer(ShowPlayerEventArgs args)
        {
            if (ShowPlayerEvent != null)
            {
                ShowPlayerEvent(this, args);
            }
        }
        #endregion

        #region BeforeLoadFile
        public event EventHandler<BeforeLoadFileEventArgs> BeforeLoadFileEvent;
        /// <summary>
        /// Builds one args object, lets every handler write into it, then returns it so the caller
        /// can read what the handlers set. When nobody is subscribed it returns null instead of a
        /// default args object, so callers must null-check the result before reading it.
        /// </summary>
        public BeforeLoadFileEventArgs OnBeforeLoadFileEvent()
        {
            if (BeforeLoadFileEvent != null) {
                BeforeLoadFileEventArgs args = new BeforeLoadFileEventArgs();
                BeforeLoadFileEvent(this, args);
                return args;
            }

            return null;
        }
        #endregion

        #region AfterLoadFile
        /// <summary>
        /// Called when a file/package has finished loading.
        /// It returns the <see cref="LoadFileResult"/>, whether it was cancelled or not, and also the
        /// <see cref="LoadFileProcessingTimeStatistics"/> which aims to provide the UI with the times it
        /// took to do various parts of the load processing.
        /// </summary>
        public event EventHandler<AfterLoadFileEventArgs> AfterLoadFileEvent;
        /// <summary>
        /// Follows the same pattern as OnBeforeLoadFileEvent, but first wraps the load result and
        /// the timing statistics into one LoadFileResultWithStats, so handlers get both through a
        /// single property. It returns null when there are no subscribers.
        /// </summary>
        public AfterLoadFileEventArgs OnAfterLoadFileEvent(LoadFileResult loadFileResult, LoadFileProcessingTimeStatistics stats)
        {
            if (AfterLoadFileEvent != null) {
                var args = new AfterLoadFileEventArgs() {
                    LoadFileResultWithStats = new LoadFileResultWithStats() {
                        LoadFileResult = loadFileResult,
                        ProcessingTimeStats = stats
                    }
                };
                AfterLoadFileEvent(this, args);
                return args;
            }

            return null;
        }
        #endregion

        #region BeforeCloseFile
        public event EventHandler<BeforeCloseFileEventArgs> BeforeCloseFileEvent;
        /// <summary>
        /// Same contract as OnBeforeLoadFileEvent: the handlers share and fill one args instance,
        /// the caller gets it back, and the result is null when nothing is subscribed.
        /// </summary>
        public BeforeCloseFileEventArgs OnBeforeCloseFileEvent()
        {
            if (BeforeCloseFileEvent != null) {
                BeforeCloseFileEventArgs args = new BeforeCloseFileEventArgs();
                BeforeCloseFileEvent(this, args);
                return args;
            }

            return null;
        }
        #endregion

        public event EventHandler<PackageReaderAssetFileInformationChangedEventArgs> PackageReaderAssetFileInformationChanged;
        /// <summary>
        /// With the null-conditional Invoke, the argument expression is not evaluated when there
        /// are no subscribers, so no args object is allocated in that case.
        /// </summary>
        public void OnPackageReaderAssetFileInformationChanged(string propertyName, CommonControls.Code.PackageReader.Datas.BaseFileAsset.FileInformation fileInformation)
        {
            PackageReaderAssetFileInformationChanged?.Invoke(this, new PackageReaderAssetFileInformationChangedEventArgs {
                propertyName = propertyName,
                fileInformation = fileInformation
            });
        }

        public event EventHandler<PackageReaderIMFPhotonValidationFinishEventArgs> PackageReaderIMFPhotonValidationFinish;
        /// <summary>
        /// Only forwards the validation process object to subscribers; this class keeps no copy of
        /// it.
        /// </summary>
        public void OnPackageReaderIMFPhotonValidationFinish(PhotonValidateProcess photonValidateProcess)
        {
            PackageReaderIMFPhotonValidationFinish?.Invoke(this, new PackageReaderIMFPhotonValidationFinishEventArgs
            {
                photonValidateProcess = photonValidateProcess
            });
        }
        public event EventHandler<OpenAssetLoadingMessageChangedEventArgs> OpenAssetLoadingMessageChanged;
        /// <summary>
        /// Forwards the loading message text unchanged; a null msg is passed through as is.
        /// </summary>
        public void OnOpenAssetLoadingMessageChanged(string msg)
        {
            OpenAssetLoadingMessageChanged?.Invoke(this, new OpenAssetLoadingMessageChangedEventArgs()
            {
                msg = msg,
            });
        }

        public event EventHandler MixingChanged;

        /// <summary>
        /// Raised with null EventArgs; handlers have to re-read the mixing state from the
        /// controller, because the event carries none.
        /// </summary>
        public void OnMixingChanged()
        {
            MixingChanged?.Invoke(this, null);
        }

		#region LoudnessMeasurement

        #region LoudnessMeasurmentCompleted

        public event EventHandler<LoudnessMeasurementCompletedArgs> LoudnessMeasurementCompleted;
        /// <summary>
        /// The three loudness events below share one args type but are separate events. A
        /// subscriber to one is not told about the others, and the caller chooses which event fits
        /// the measurement.
        /// </summary>
        public void OnLoudnessMeasurementCompleted(LoudnessMeasurementCompletedArgs args)
        {
            if (LoudnessMeasurementCompleted != null)
            {
                LoudnessMeasurementCompleted(this, args);
            }
        }

        public event EventHandler<LoudnessMeasurementCompletedArgs> OutputLoudnessMeasurementCompleted;
        /// <summary>
        /// Same null-checked raise pattern as OnLoudnessMeasurementCompleted, but for
        /// OutputLoudnessMeasurementCompleted subscribers only.
        /// </summary>
        public void OnOutputLoudnessMeasurementCompleted(LoudnessMeasurementCompletedArgs args)
        {
            if (OutputLoudnessMeasurementCompleted != null)
            {
                OutputLoudnessMeasurementCompleted(this, args);
            }
        }

        public event EventHandler<LoudnessMeasurementCompletedArgs> AssetLoudnessMeasurementCompleted;
        /// <summary>
        /// Same pattern again, reaching only AssetLoudnessMeasurementCompleted subscribers.
        /// </summary>
        public void OnAssetLoudnessMeasurementCompleted(LoudnessMeasurementCompletedArgs args)
        {
            if (AssetLoudnessMeasurementCompleted != null)
            {
                AssetLoudnessMeasurementCompleted(this, args);
            }
        }
		#endregion

		#endregion

        #region ocxHost
        private OCXHost _ocxHost;
        public OCXHost ocxHost
        {
            get { return _ocxHost; }
            // SetValue is expected to handle the equality check and notification, so this property
            // raises no extra names.
            set { SetValue(ref _ocxHost, value, "ocxHost"); }
        }
        #endregion

        #region Comparison_CompareSource_OCX
        private Lazy<AXPlayerController> _Comparison_CompareSource_OCX;
        /// <summary>
        /// The hidden OCX for loading the source file for comparisons.
        /// </summary>
        public Lazy<AXPlayerController> Comparison_CompareSource_OCX
        {
            get { return _Comparison_CompareSource_OCX; }
            set {
                // Lazy<T> does not override Equals, so this compares references. Assigning a new
                // Lazy that wraps the same kind of factory still counts as a change.
                if (Equals(_Comparison_CompareSource_OCX, value)) { return; }
                _Comparison_CompareSource_OCX = value;
                // AXPlayerController_CompareSource reads through this Lazy, so its name is raised
                // too; without it, bindings on the derived property would keep showing the old
                // player.
                OnPropertyChanged("AXPlayerController_CompareSource");
                OnPropertyChanged("Comparison_CompareSource_OCX");
            }
        }
        #endregion

        #region Comparison_CompareResult_OCX
        private Lazy<AXPlayerController> _Comparison_CompareResult_OCX;
        /// <summary>
        /// The hidden OCX for loading the result file for comparisons.
        /// </summary>
        public Lazy<AXPlayerController> Comparison_CompareResult_OCX
        {
            get { return _Comparison_CompareResult_OCX; }
            set {
                if (Equals(_Comparison_CompareResult_OCX, value)) { return; }
                _Comparison_CompareResult_OCX = value;
                // Mirrors the source setter: the derived AXPlayerController_CompareResult is
                // notified along with the Lazy property itself.
                OnPropertyChanged("AXPlayerController_CompareResult");
                OnPropertyChanged("Comparison_CompareResult_OCX");
            }
        }
        #endregion


        #region AXPlayerController_CompareSource
        /// <summary>
        /// Reading this forces the Lazy to build its player on first access, so a binding or a
        /// getter call can trigger creation. It is null when no Lazy has been assigned.
        /// </summary>
        public AXPlayerController AXPlayerController_CompareSource { get { return Comparison_CompareSource_OCX?.Value; } }
        #endregion

        #region AXPlayerController_CompareResult
        /// <summary>
        /// Same as the source accessor: the first read creates the result player through the Lazy,
        /// and the value is null while Comparison_CompareResult_OCX is unset.
        /// </summary>
        public AXPlayerController AXPlayerController_CompareResult { get { return Comparison_CompareResult_OCX?.Value; } }
        #endregion

        /// <summary>
        /// Builds a second player for the instance type, the way the start builds the main one: its
        /// own OCXHost made on the dispatcher, initialised in the media-match mode of the instance.
        /// </summary>
        public AXPlayerController Prepare_Comparison_OCX(AXPlayerInstanceType instanceType)
        {
            // The host is created inside Dispatcher.Invoke because a WPF-hosted ActiveX control
            // must be created on the UI thread. Invoke blocks until the delegate has run, so host
            // is assigned before GetPlayer is called on the next line. When this is already called
            // on the UI thread, the delegate runs directly.
            OCXHost host = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                host = new OCXHost();
            });
            AxVideoPlayer player = host.GetPlayer();
            // The mode is chosen with a single test: CompareSource maps to MediaMatchMode.Source1,
            // and every other instance type maps to MediaMatchMode.Result. InitialiseControl runs
            // before ApplicationPath is set.
            player.InitialiseControl(0, (int)(instanceType == AXPlayerInstanceType.CompareSource ? MediaMatchMode.Source1 : MediaMatchMode.Result));
            player.ApplicationPath = Config.Paths.ApplicationDirectory;
            // The new controller is returned but not stored in instance, so building a comparison
            // player never replaces or touches the main singleton. The true fourth argument
            // distinguishes it from the singleton, which passes false.
            return new AXPlayerController(player, false, host, true, instanceType);
        }
        public AXPlayerController Prepare_Comparison_CompareSource_OCX()
        {
            // Each call builds a new host and player; nothing is cached here. Reuse comes only
            // from the Lazy held in Comparison_CompareSource_OCX.
            return Prepare_Comparison_OCX(AXPlayerInstanceType.CompareSource);
        }
        public AXPlayerController Prepare_Comparison_CompareResult_OCX()
        {
            // Same as the source variant, for the result side of a comparison. Each call creates a
            // fresh host.
            return Prepare_Comparison_OCX(AXPlayerInstanceType.CompareResult);
        }





        public event EventHandler ScalingChanged;
        /// <summary>
        /// Raised with null EventArgs. The _scaling field below is not passed along, so handlers
        /// must read the scaling from the controller.
        /// </summary>
        protected void OnScalingChanged()
        {
            if (ScalingChanged != null)
            {
                ScalingChanged(this, null);
            }
        }

        private Scaling _scaling;

        #region appSet

        /// <summary>
        /// Reads AppSettingsManager.Instance.data on every access instead of caching it, so if the
        /// manager swaps in a new settings object, this class sees it at once.
        /// </summary>
        private AppSettings appSet{
            get { return AppSettingsManager.Instance.data; }
        }

        #endregion appSet

        #region curioInfo
        private CurioInfo _curioInfo;
        /// <summary>
        /// Wrapper around the list of curio streams
		/// </summary>
        public CurioInfo curioInfo {
            get { return _curioInfo; }
            set { SetValue(ref _curioInfo, value, "curioInfo"); }
        }
        #endregion curioInfo

        #region curioManager
		private CurioManager _curioManager;
		public CurioManager curioManager
		{
			get { return _curioManager; }
			set { SetValue(ref _curioManager, value, "curioManager"); }
		}
        #endregion curioManager

        #region axHostElement
        // held as object so that the type loads without WPF
        private object _axHostElement;
        /// <summary>
        /// Casts the object field back on every read. Unlike most properties here, it raises no
        /// change notification, so bindings do not see a new host element.
        /// </summary>
        public FrameworkElement axHostElement
        {
            get { return (FrameworkElement)_axHostElement; }
            set { _axHostElement = value; }
        }
        private object _axHostElementWrapper;
        /// <summary>
        /// Same storage pattern and same lack of notification as axHostElement.
        /// </summary>
        public FrameworkElement axHostElementWrapper
        {
            get { return (FrameworkElement)_axHostElementWrapper; }
            set { _axHostElementWrapper = value; }
        }
        #endregion

        #region mainWindow

        // held as object so that the type loads without WPF
        private object _mainWindow1Value;
        /// <summary>
        /// Private typed view of the object-held window, used only through _mainWindow.
        /// </summary>
        private Window _mainWindow1
        {
            get { return (Window)_mainWindow1Value; }
            set { _mainWindow1Value = value; }
        }
        /// <summary>
        /// This is the window containing the playerElementHost. It is set from the MainPlayer code.
        /// </summary>
        public Window mainWindow {
            // When a window function is set, it takes precedence, and whatever it returns is used,
            // even null, with no fallback to the stored window. For example, if the function
            // returns null while _mainWindow holds a window, mainWindow is null.
            get
            {
                if (_mainWindowFunc != null) {
                    return _mainWindowFunc.Invoke();
                } else {
                    return _mainWindow;
                }
            }
        }

        /// <summary>
        /// The setter also raises mainWindow, mainWindowAsOwner and positionSearchDialog, because
        /// each of these reads from or depends on the stored window.
        /// </summary>
        public Window _mainWindow
        {
            get { return _mainWindow1; }
            set
            {
                if (Equals(_mainWindow1, value))
                {
                    return;
                }

                _mainWindow1 = value;

                OnPropertyChanged("mainWindow");
                OnPropertyChanged("mainWindowAsOwner");
                OnPropertyChanged("positionSearchDialog");

                OnPropertyChanged("_mainWindow");
            }
        }

        // held as object so that the type loads without WPF
        private object _mainWindowFunc1Value;
        private Func<Window> _mainWindowFunc1
        {
            get { return (Func<Window>)_mainWindowFunc1Value; }
            set { _mainWindowFunc1Value = value; }
        }
        /// <summary>
        /// Raises the same names as _mainWindow, because switching to or from a window function
        /// changes what mainWindow returns even if the stored window is unchanged.
        /// </summary>
        public Func<Window> _mainWindowFunc
        {
            get { return _mainWindowFunc1; }
            set
            {
                if (Equals(_mainWindowFunc1, value))
                {
                    return;
                }

                _mainWindowFunc1 = value;

                OnPropertyChanged("mainWindow");
                OnPropertyChanged("mainWindowAsOwner");
                OnPropertyChanged("positionSearchDialog");

                OnPropertyChanged("_mainWindowFunc");
            }
        }

        #endregion

        #region mainPlayer
        // held as object so that the type loads without WPF
        private object _mainPlayerValue;
        /// <summary>
        /// Typed view over _mainPlayerValue; the public setter below writes the object field
        /// directly through SetValue.
        /// </summary>
        private CommonControls.Controls.MainPlayer.MainPlayer _mainPlayer
        {
            get { return (CommonControls.Controls.MainPlayer.MainPlayer)_mainPlayerValue; }
            set { _mainPlayerValue = value; }
        }
        /// <summary>
        /// The MainPlayer control - provided by the MainPlayer code - this gives us access to public methods
        /// that are part fo the MainPlayer.xaml.cs codebase.
        /// </summary>
        public CommonControls.Controls.MainPlayer.MainPlayer mainPlayer {
            get { return _mainPlayer; }
            // SetValue is given the object backing field itself, so the comparison and the
            // notification under the name "mainPlayer" run against the untyped storage.
            set { SetValue(ref _mainPlayerValue, value, "mainPlayer"); }
        }
        #endregion

        #region loading dialog - vm

        // held as object so that the type loads without WPF
        private object _loadingDiagValue;
        /// <summary>
        /// Typed view over the object field; the public loadingDiag property adds the equality
        /// check and notifications.
        /// </summary>
        private Window _loadingDiag
        {
            get { return (Window)_loadingDiagValue; }
            set { _loadingDiagValue = value; }
        }
        /// <summary>
        /// This is the loadingDiag
        /// </summary>
        public Window loadingDiag
        {
            get { return _loadingDiag; }
            // Only mainWindowAsOwner and positionSearchDialog are raised besides loadingDiag
            // itself. The loading dialog changes which window is the owner, not what mainWindow
            // returns.
            set
            {
                if (Equals(_loadingDiag, value))
                {
                    return;
                }

                _loadingDiag = value;

                OnPropertyChanged("mainWindowAsOwner");
                OnPropertyChanged("positionSearchDialog");

                OnPropertyChanged("loadingDiag");
            }
        }
        #endregion

        #region mainWindowAsOwner

        /// <summary>
        /// Example: while a loading dialog is shown, owner lookups get that dialog. After it is
        /// closed, or if it was never shown, they get mainWindow, which may itself come from
        /// _mainWindowFunc.
        /// </summary>
        public Window mainWindowAsOwner {
            get
            {
                // It is possible that by the time this code runs, the loading dialog func has been set, and the loadingDiag
                // has been created. In that case, we want to use the loadingDiag instead of mainWindow

                if (loadingDiag != null)
                {
                    try
                    {
                        // PresentationSource.FromVisual returns null for a window that has no
                        // presentation source, which is the case before it is shown and after it
                        // is closed. A null result falls through to mainWindow.
                        var sourceIfNotClosing = System.Windows.PresentationSource.FromVisual(loadingDiag);
                        if (sourceIfNotClosing != null)
                        {
                            return loadingDiag;
                        }

                    }
                    catch (Exception)
                    {
                    }
                    
                }

                return mainWindow;
            }
        }
        #endregion

        #region fullscreenHelper
        private WindowFullscreenHelper _fullscreenHelper;
        /// <summary>
        /// The helper tha will do the for the mainWindow being fullscreen - e.g. setting window style to none.
        /// Will also provide functionality to know the screen resolution that the window is presently on.
        /// </summary>
        public WindowFullscreenHelper fullscreenHelper {
            get { return _fullscreenHelper; }
            set { SetValue(ref _fullscreenHelper, value, "fullscreenHelper");}
        }
        #endregion

		#region TimelineManager
		#region _timelineManager
		private CommonControls.Code.MainPlayer.TimelineManager.TimelineManager _timelineManager;
		#endregion

		#region timelineManager
		public CommonControls.Code.MainPlayer.TimelineManager.TimelineManager timelineManager
		{
			get { return _timelineManager; }
			set { SetValue(ref _timelineManager, value, "timelineManager"); }
		}
		#endregion
		#endregion

        #region TimelineForFileDifferenceManager

        private CommonControls.Code.MainPlayer.TimelineForFileDifferenceManager.TimelineForFileDifferenceManager _timelineForFileDifferenceManager;
        public CommonControls.Code.MainPlayer.TimelineForFileDifferenceManager.TimelineForFileDifferenceManager timelineForFileDifferenceManager
        {
            get { return _timelineForFileDifferenceManager; }
            set { SetValue(ref _timelineForFileDifferenceManager, value, "timelineForFileDifferenceManager"); }
        }

        #endregion

        #region webSocketManager
        private WampHostManager _wampHostManager;
        public WampHostManager wampHostManager
        {
            get { return _wampHostManager; }
            set { SetValue(ref _wampHostManager, value, "wampHostManager"); }
        }
        #endregion webSocketManager

        #region MediaMatch
        #region webSocketManager
        private MediaMatchWampHostManager _wampHostForMediaMatchWebManager;
        public MediaMatchWampHostManager wampHostForMediaMatchWebManager
        {
            get { return _wampHostForMediaMatchWebManager; }
            set { SetValue(ref _wampHostForMediaMatchWebManager, value, "wampHostForMediaMatchWebManager"); }
        }
        #endregion webSocketManager
        #endregion MediaMatch

        #region openFileManager
        private CommonControls.Code.MainPlayer.OpenFileManager.OpenFileManager _openFileManager;
        private CommonControls.Code.MainPlayer.OpenFileManager.OpenFileManager openFileManager
        {
            get { return _openFileManager; }
            // Private even though it uses SetValue, so change notifications under
            // "openFileManager" come from a member outside code cannot set.
            set { SetValue(ref _openFileManager, value, "openFileManager"); }
        }
        #endregion openFileManager

        #region MXFDump
        #region mxfDumpManager
        private CommonControls.Code.MainPlayer.MXFDumpManager.MXFDumpManager _mxfDumpManager;
        public CommonControls.Code.MainPlayer.MXFDumpManager.MXFDumpManager mxfDumpManager
        {
            get { return _mxfDumpManager; }
            set { SetValue(ref _mxfDumpManager, value, "mxfDumpManager"); }
        }
        #endregion mxfDumpManager
        #endregion MXFDump

        #region api
        #region _api
        private CommonControls.Code.API.API _api;
        #endregion _api
        #region api
        public CommonControls.Code.API.API api
        {
            get { return _api; }
            set { SetValue(ref _api, value, "api"); }
        }
        #endregion api
        #endregion api

        #region QCReportManager
        private CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager _qcReportManager;
        public CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager qcReportManager
        {
            get { return _qcReportManager; }
            set { SetValue(ref _qcReportManager, value, "qcReportManager"); }
        }
        #endregion QCReportManager

        #region fileCacheManager

        private FileCacheManager _fileCacheManager;

        public FileCacheManager fileCacheManager
        {
            get { return _fileCacheManager; }
            set { SetValue(ref _fileCacheManager, value, "fileCacheManager"); }
        }

        #endregion fileCacheManager

        #region transcodeVideoExportManager

        private TranscodeVideoExportManager _transcodeVideoExportManager;

        public TranscodeVideoExportManager transcodeVideoExportManager
        {
            get { return _transcodeVideoExportManager; }
            set { SetValue(ref _transcodeVideoExportManager, value, "transcodeVideoExportManager"); }
        }

        #endregion transcodeVideoExportManager

        /// <summary>
        /// A WPF DispatcherTimer, so its Tick handler runs on the dispatcher thread.
        /// </summary>
        private DispatcherTimer oneSecondTimer;

        /// <summary>
        /// Relies on the declared order of PlayState: any value declared after Pause counts as
        /// playing, and Pause itself and anything before it do not.
        /// </summary>
        public bool isPlaying { get { return playState > PlayState.Pause; } }
        public bool isNormalPlaying { get { return playState == PlayState.PlayNormal; } }

        public bool isLoadedButNotLoadingFile
        {
            get
            {
                // True only when a file is loaded and loadStart is false, so it stays false both
                // before any load and while a new load is under way.
                return isLoaded && loadStart == false;
            }
        }

        #region isSearching
        private bool _isSearching;
        public bool isSearching
        {
            get { return _isSearching; }
            set
            {
                if (_isSearching == value) { return; }
                _isSearching = value;
                OnPropertyChanged("isSearching");
            }
        }
        #endregion

        #region loadFileFinished
        /// <summary>
        /// Holds a change token rather than data; subscribers react to the notification and ignore
        /// the stored object.
        /// </summary>
        private object _loadFileFinished;
        public object loadFileFinished
        {
            get { return _loadFileFinished; }
            set
            {
                if (Equals(_loadFileFinished, value)) { return; }
                // The equality check is already done here, so SetValue only runs when the
                // reference actually changes.
                SetValue(ref _loadFileFinished, value, (nameof(loadFileFinished)));
            }
        }

        #endregion

        #region subtitleChanged
        /// <summary>
        /// Another token property; assign a new object to announce that the subtitles changed.
        /// </summary>
        private object _subtitleChanged;
        public object subtitleChanged
        {
            get { return _subtitleChanged; }
            set
            {
                if (Equals(_subtitleChanged, value)) { return; }
                SetValue(ref _subtitleChanged, value, (nameof(subtitleChanged)));
            }
        }

        #endregion

        #region subtitleTrackDetailsChanged
        private object _subtitleTrackDetailsChanged;
        public object subtitleTrackDetailsChanged
        {
            get { return _subtitleTrackDetailsChanged; }
            set
            {
                if (Equals(_subtitleTrackDetailsChanged, value)) { return; }
                SetValue(ref _subtitleTrackDetailsChanged, value, (nameof(subtitleTrackDetailsChanged)));
            }
        }

        #endregion

        #region teletextPageNumbersChanged
        /// <summary>
        /// The backing field name is shortened, but the notification uses the nameof of the public
        /// property, so bindings still match.
        /// </summary>
        private object _ttxPageNumbersChanged;
        public object teletextPageNumbersChanged
        {
            get { return _ttxPageNumbersChanged; }
            set
            {
                if (Equals(_ttxPageNumbersChanged, value)) { return; }
                SetValue(ref _ttxPageNumbersChanged, value, (nameof(teletextPageNumbersChanged)));
            }
        }
        #endregion

        #region audioPhaseMeterProfilesChanged

        private object _audioPhaseMeterProfilesChanged;
        public object audioPhaseMeterProfilesChanged
        {
            get { return _audioPhaseMeterProfilesChanged; }
            set
            {
                if (Equals(_audioPhaseMeterProfilesChanged, value)) { return; }
                // Uses a string literal for the name instead of nameof, so renaming the property
                // would not update it.
                SetValue(ref _audioPhaseMeterProfilesChanged, value, "audioPhaseMeterProfilesChanged");
            }
        }

        #endregion

		#region LoudnessMeasurement

        #region LiveLoudnessData
        /// <summary>
        /// Starts as null; the first non-null assignment is always a change and notifies.
        /// </summary>
        private object _liveLoudnessData = null;
        public object liveLoudnessData
        {
            get { return _liveLoudnessData; }
            set
            {
                if (Equals(_liveLoudnessData, value)) { return; }
                SetValue(ref _liveLoudnessData, value, (nameof(liveLoudnessData)));
            }
        }
        #endregion

        #region LoudnessProfile
        private object _loudnessProfile = null;
        public object loudnessProfile
        {
            get { return _loudnessProfile; }
            set
            {
                if (Equals(_loudnessProfile, value)) { return; }
                SetValue(ref _loudnessProfile, value, (nameof(loudnessProfile)));
            }
        }
        #endregion

        #region Loudness Reset Trigger
        /// <summary>
        /// Acts as a trigger: any new object assigned here notifies subscribers that loudness
        /// should be reset.
        /// </summary>
        private object _loudnessReset = null;
        public object loudnessReset
        {
            get { return _loudnessReset; }
            set
            {
                if (Equals(_loudnessReset, value)) { return; }
                SetValue(ref _loudnessReset, value, (nameof(loudnessReset)));
            }
        }

        #endregion

        #endregion

        #region oneSecondTimerHit
        private object _oneSecondTimerHit;
        public object oneSecondTimerHit
        {
            get { return _oneSecondTimerHit; }
            set
            {
                if (Equals(_oneSecondTimerHit, value)) { return; }
                SetValue(ref _oneSecondTimerHit, value, (nameof(oneSecondTimerHit)));
            }
        }

        public void OnOneSecondTimerHit()
        {
            // A freshly created object never equals the previous one, so every call passes the
            // Equals check and raises a notification. For example, three timer ticks give three
            // notifications, even though no data is carried.
            oneSecondTimerHit = new object();
        }
        #endregion

        #region positionForTrack
        private long _positionForTrack;
        /// <summary>
        /// Position to display in the media track.
        /// </summary>
        public long positionForTrack
        {
            get
            {
                return _positionForTrack;
            }
            set
            {
                // Unchanged positions return early, so a repeated value while paused does not
                // trigger redraws.
                if (_positionForTrack == value) { return; }
                _positionForTrack = value;
                // The seconds value is raised first because it is computed from this field and has
                // no backing store of its own.
                OnPropertyChanged("positionForTrackInSec");
                OnPropertyChanged("positionForTrack");
            }
        }

        #endregion

        #region positionForTrackInSec
        /// <summary>
        /// Computed on every read by dividing positionForTrack by FrameRate, treating the position
        /// as a frame count. For example, 250 at a FrameRate of 25 gives 10.
        /// </summary>
        public double positionForTrackInSec { get { return positionForTrack / FrameRate; } }

        #endregion

        #region trackBarMouseIsDown
        private bool _trackBarMouseIsDown = false;
        public bool trackBarMouseIsDown
        {
            get { return _trackBarMouseIsDown; }
            set
            {
                if (_trackBarMouseIsDown == value) { return; }
                _trackBarMouseIsDown = value;
                OnPropertyChanged("trackBarMouseIsDown");
            }
        }
        #endregion

        #region currentPlayTimeSecs
        private double _currentPlayTimeSecs;
        public double currentPlayTimeSecs {
            get
            {
                return _currentPlayTimeSecs;
            }
            set
            {
                // Compares doubles exactly, so any tiny difference counts as a change and
                // notifies.
                if (_currentPlayTimeSecs == value) { return; }
                _currentPlayTimeSecs = value;
                OnPropertyChanged("currentPlayTimeSecs");
            }
        }
        #endregion

        #region Settings
        private AppSettings.Annotations _annotationSettings;
        private AppSettings.Login _loginSettings;
        private bool _userLoggedIn;
        private bool _userLoginChecked;
        #endregion

        #region Markers and QC jobs
        // held as object so that the type loads without WPF
        private object _markersValue;
        private ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker> _markers
        {
            get { return (ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker>)_markersValue; }
            set { _markersValue = value; }
        }
        private CommonControls.Code.MainPlayer.QcJobManager.QcJobManager _qcJobManager;
        private bool _qcJobActive;
        #endregion

        #region locking
        /// <summary>
        /// Created with the instance, so it is non-null for any lock statement in this class.
        /// </summary>
        private object lockObj = new object();
        #endregion locking

        public bool m_bIsBusy = false;

        #region Position and resume state
        private bool _isSeeking;
        private bool _seekPending;
        private string _lastSeekTimecode;
        private PositionInfo _markInPosition;
        private PositionInfo _markOutPosition;
        private PositionInfo _lastPosition;
        private ResumePlaybackState _resumePlaybackState;
        private bool _resumePlaybackPending;
        #endregion

        #region Load Subtitles & Subtitle Flag
        private LiveSubtitlesHandler _liveSubtitlesHandler;
        #endregion

        #region Load Burnin Subtitles & Subtitle Flag
        private List<string> _teletextMasterPageNumbers = new List<string>();
        #endregion

        #region Check subtitles & burnin subtitle tracks
        private Subtitles _subtitles;
        private SubtitleViewerManager _subtitleViewerManager;
        private TerminalSubtitleViewerManager _terminalSubtitleViewerManager;
        #endregion

        #region logHandler
        private LogHandler _logHandler;
        #endregion logHandler

        #region Annotations
        private Annotations _annotations;
        private bool m_bAnnotationsMode;
        private int _m_iCurrentSelectedAnnotation;
        #endregion

        #region Importing - 3rd Parties Data

        private CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas _importedReportDatas;

        #endregion

        #region Keyboard Config
        private IXVELIO.WPF.Input.KeyboardHook _keyboardHook;
        #endregion

        #region appSettingsChangedMonitor

        private AppSettingsData_MonitorDependencyObject appSettingsData_MonitorDependencyObject;
        private AppSettingsChangedMonitor appSettingsChangedMonitor;

        #region AppSettingsAppliedProp
        /// <summary>
        /// Getter-only; OnAppSettingsApplied raises its name so bindings re-read it and can react
        /// when settings are applied.
        /// </summary>
        public object AppSettingsAppliedProp { get; }
        #endregion
        public void OnAppSettingsApplied()
        {
            // The event is raised before the property notification, so event subscribers run first
            // and bindings update after them.
            AppSettingsApplied?.Invoke(this, null);
            OnPropertyChanged("AppSettingsAppliedProp");
        }
        public event EventHandler AppSettingsApplied;

        #endregion

        #region externalSubtitlesLanguageDetectionManager

        private ExternalSubtitlesLanguageDetectionManager externalSubtitlesLanguageDetectionManager;

        #endregion

        #region Frame size
        /// <summary>
        /// Nullable so that "no frame seen yet" stays distinct from a real width or height of zero.
        /// </summary>
        private int? prevFrameWidth;
        private int? prevFrameHeight;
        #endregion

        #region Jog
        private object _jogLockObj;
        private bool _isJogging;
        private double jogAccumulator;
        private int jogAccumulatorCountdown;
        private int maxJogFrames;
        private long JogPrevTime;
        #endregion

        #region Loading Dialog Fields
        
        // held as object so that the type loads without WPF
        private object _mainLoadingAsset;
        /// <summary>
        /// Casts on read and raises no notification on set, so bindings do not see a replaced
        /// loading asset.
        /// </summary>
        public CommonControls.Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset mainLoadingAsset
        {
            get { return (CommonControls.Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset)_mainLoadingAsset; }
            set { _mainLoadingAsset = value; }
        }

        private bool _loadingDialogShown;
        private LoadingDialogState _loadingDialogState;
        public UnresolvedSubtitleFiles unresolvedSubtitleFiles;
        public bool cancelLoad;

        #endregion Loading Dialog Fields

        #region Search dialog
        private string _searchText;
        // held as object so that the type loads without WPF
        private object _positionSearchDialogValue;
        /// <summary>
        /// Typed view of the search dialog, kept in an object field like the other WPF members.
        /// </summary>
        private IXVELIO.WPF.Windows.RWindow.RWindow _positionSearchDialog
        {
            get { return (IXVELIO.WPF.Windows.RWindow.RWindow)_positionSearchDialogValue; }
            set { _positionSearchDialogValue = value; }
        }
        #endregion

        private bool _OCXShown;
        private bool m_bInitialisingQuamero;

        #region LanguageDetection
        private List<ExternalSubtitlesLanguageDetectionState> _externalSubtitlesLanguageDetectionStates;
        private object _externalSubtitlesLanguageDetectionLock;
        #endregion

        #endregion properties
    }
}
