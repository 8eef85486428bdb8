/*
 * Connects the annotation drawing surface to the player controller's annotations model and runs
 * that model's background work on request. The constructor subscribes to events on the controller
 * and the model, and each handler forwards to a start or close routine for a background task
 * (annotation checks, project and workspace sync, project and annotation thumbnails) or resets the
 * drawing state. The annotation-thumbnail worker makes its own database helper on its first run,
 * and the close routine stops the worker before it discards that helper. File loads open a window
 * in which the model's user timeout is ignored. Dispatcher timers and mouse, text box, clipboard
 * and cursor fields hold the interactive drawing state on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Serialization;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using Thread = System.Threading.Thread;
using IXVELIO.DataTypeHandle;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.Applications;
using CommonClass;
using System.IO;
using static CommonControls.Code.MainPlayer.ApplicationSettings.Config;
using SubtitleConverter;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationControl.xaml
    /// </summary>
    public partial class AnnotationControl : UserControl
    {
        /// <summary>
        /// Reads the physical state of a virtual key at the moment of the call, apart from WPF's
        /// own input events; the high bit of the result is set while the key is down.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        internal System.Windows.Controls.Grid GridAnnotationControl;
        internal System.Windows.Controls.Image imgBackground;
        internal System.Windows.Controls.Canvas canvasAnnotation;

        private bool m_bLoaded = false;

        const int m_iNumberOfWorkspacesForBatchDelete = 1000;

        AnnotationToolBox m_annotationTool = null;
        const double m_dblMouseHoverDetectRegionSize = 5.0f;

        /// <summary>
        /// Format string with three placeholders; String.Format with fewer than three arguments
        /// throws FormatException.
        /// </summary>
        const string m_sTitleStatus = "Signed in as: {0}   {1}   Database Connection: {2}";
        const int m_iMaxConcurrentThumbnailGeneration = 5;
        const double m_dblThumbnailGenerationprocessTimeOut = 120d;
        /// <summary>
        /// Virtual-key code of the left mouse button, for use with GetAsyncKeyState.
        /// </summary>
        const int VK_LBUTTON = 1;
        const int m_iHandleSize = 16;
        const int m_iMinShapeSize = 8;
        const int m_iMaxTimeToCloseThreads = 2000;

        DispatcherTimer timer;

        private bool m_bMouseCapture = false;
        private bool m_bCanRemovePreviousChild = false;
        /// <summary>
        /// Both start at -1 until a size is stored; no real pixel size is negative.
        /// </summary>
        int m_iVisiblePlayerWidth = -1;
        int m_iVisiblePlayerHeight = -1;

        UIElement m_sourceCapture;
        Point m_startPos;
        /// <summary>
        /// Nullable, so null stands for no previous position rather than a point at the origin.
        /// </summary>
        Point? m_previousPos;
        int m_AnnotationID;

        FrameworkElement m_player;
        /// <summary>
        /// ClearCurrentAnnotationDrawing sets this to true, and nothing in that method sets it
        /// back.
        /// </summary>
        bool m_bBlockRedrawFromThread;

        public CaptureMode captureMode { get; set; }

        /// <summary>
        /// The constructor and ClearCurrentAnnotationDrawing both set these two to -1, the value
        /// used when no shape is highlighted or selected.
        /// </summary>
        public int m_iHighlightedShapeID { get; set; }
        public int m_iSelectedShapeID { get; set; }

        public AnnotationControl()
        {
            m_iHighlightedShapeID = -1;
            m_iSelectedShapeID = -1;
            // Fetches the controller through its Instance accessor, and every handler below
            // reaches the annotations model through this reference.
            axPlayerController = AXPlayerController.Instance(null, false, null);

            InitializeComponent();
            axPlayerController.AppSettingsApplied += AxPlayerController_AppSettingsApplied;
            captureMode = CaptureMode.DISPLAY_SIZE;
            // Called after captureMode is assigned, so it applies DISPLAY_SIZE as the starting
            // mode.
            SetCaptureMode();

            // The resize timer fires every 100 ms and the position timer every 300 ms once
            // started; both tick on the UI thread because they are dispatcher timers.
            resizeTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            resizeTimer.Tick += resizeTimer_Tick;
            positionChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            positionChangedTimer.Tick += positionChangedTimer_Tick;
            // The interval reuses the constant 1000 as milliseconds, so this timer ticks once a
            // second. It is the only timer the constructor starts.
            updateTimer.Interval = new TimeSpan(0, 0, 0, 0, m_iNumberOfWorkspacesForBatchDelete);
            updateTimer.Tick += updateTimer_Tick;
            updateTimer.Start();
            ((IXVELIO.Object.ObjectWithNotifyChanges)axPlayerController).PropertyChanged -= ax_PropertyChanged;
            ((IXVELIO.Object.ObjectWithNotifyChanges)axPlayerController).PropertyChanged += ax_PropertyChanged;
            // Removing a handler before adding it means this instance never holds two copies of
            // the same subscription on that event.
            axPlayerController.annotations.PropertyChanged -= annotations_PropertyChanged;
            axPlayerController.annotations.PropertyChanged += annotations_PropertyChanged;
            axPlayerController.annotations.ExitAnnotationEvent -= Annotations_ExitAnnotationEvent;
            axPlayerController.annotations.ExitAnnotationEvent += Annotations_ExitAnnotationEvent;
            axPlayerController.annotations.CloseCheckAnnotationsThreadEvent -= Annotations_CloseCheckAnnotationsThreadEvent;
            axPlayerController.annotations.CloseCheckAnnotationsThreadEvent += Annotations_CloseCheckAnnotationsThreadEvent;
            axPlayerController.annotations.OpenCheckAnnotationsThreadEvent -= Annotations_OpenCheckAnnotationsThreadEvent;
            axPlayerController.annotations.OpenCheckAnnotationsThreadEvent += Annotations_OpenCheckAnnotationsThreadEvent;
            axPlayerController.annotations.StopSyncProjectsEvent -= Annotations_StopSyncProjectsEvent;
            axPlayerController.annotations.StopSyncProjectsEvent += Annotations_StopSyncProjectsEvent;
            axPlayerController.annotations.StartSyncProjectsEvent -= Annotations_StartSyncProjectsEvent;
            axPlayerController.annotations.StartSyncProjectsEvent += Annotations_StartSyncProjectsEvent;
            axPlayerController.annotations.StartSyncWorkspacesEvent -= Annotations_StartSyncWorkspacesEvent;
            axPlayerController.annotations.StartSyncWorkspacesEvent += Annotations_StartSyncWorkspacesEvent;
            axPlayerController.annotations.GenerateIAProjectThumbnailsEvent -= Annotations_GenerateIAProjectThumbnailsEvent;
            axPlayerController.annotations.GenerateIAProjectThumbnailsEvent += Annotations_GenerateIAProjectThumbnailsEvent;
            axPlayerController.annotations.GenerateAnnotationThumbnailsEvent -= Annotations_GenerateAnnotationsThumbnailsEvent;
            axPlayerController.annotations.GenerateAnnotationThumbnailsEvent += Annotations_GenerateAnnotationsThumbnailsEvent;
            axPlayerController.annotations.WriteAssetPackageBackToProjectEvent += Annotations_WriteAssetPackageBackToProjectEvent;
            axPlayerController.BeforeLoadFileEvent -= AxPlayerController_BeforeLoadFileEvent;
            axPlayerController.BeforeLoadFileEvent += AxPlayerController_BeforeLoadFileEvent;
            axPlayerController.AfterLoadFileEvent -= AxPlayerController_AfterLoadFileEvent;
            axPlayerController.AfterLoadFileEvent += AxPlayerController_AfterLoadFileEvent;
            PreviewMouseDown += Annotation_PreviewMouseDown;
            // Gives the model a reference back to this control, so the model and the control each
            // hold the other.
            axPlayerController.annotations.annotationDrawing = this;
            SizeChanged += UserControl_SizeChanged;
            Loaded += AnnotationControl_Loaded;
            axPlayerController.ShowPlayerEvent += AxPlayerController_ShowPlayerEvent;
            
            StreamResourceInfo cursor = Application.GetResourceStream(new Uri("pack://application:,,,/" + typeof(AnnotationControl).Assembly.GetName().Name + ";component/resources/Cursors/pen.cur"));
            // Loaded once here and kept for the life of the control.
            m_penCursor = new Cursor(cursor.Stream);

            LicenseMgr.Instance(null).LicenseImported += AnnotationControl_LicenseImported;
        }

        /// <summary>
        /// Paired with BeforeLoadFileEvent: the timeout is ignored while a file loads. The activity
        /// timestamp is reset before the timeout is turned back on, so the idle time counts from
        /// the end of the load and not from before it.
        /// </summary>
        private void AxPlayerController_AfterLoadFileEvent(object sender, AXPlayerController.AfterLoadFileEventArgs e)
        {
            Code.MainPlayer.Data.Annotations.ResetLastActivityTimeStamp();
            axPlayerController.annotations.IgnoreUserTimeOut = false;
        }

        private void AxPlayerController_BeforeLoadFileEvent(object sender, AXPlayerController.BeforeLoadFileEventArgs e)
        {
            axPlayerController.annotations.IgnoreUserTimeOut = true;
        }

        /// <summary>
        /// Passes a settings change on to the model as a request to update annotation times.
        /// </summary>
        private void AxPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            axPlayerController.annotations.OnUpdateAnnotationTimes(new EventArgs());
        }

        /// <summary>
        /// Saves the event's asset package through the model.
        /// </summary>
        private void Annotations_WriteAssetPackageBackToProjectEvent(object sender, Code.MainPlayer.Data.Annotations.WriteAssetPackageBackToProjectEventArgs e)
        {
            axPlayerController.annotations.SaveAssetsPackageToProject(e.assetPackage);
        }

        /// <summary>
        /// True from the moment a thumbnail run is queued until RunWorkerCompleted. It stays false
        /// when InitialiseGenerateAnnotationsThumbnailsThread finds nothing to do.
        /// </summary>
        public bool bIsBusyGeneratingAnnotationThumbnails { get; set; }

        /// <summary>
        /// Acts only when the event is for the model's current project. The worker is stopped
        /// before it is started again because InitialiseGenerateAnnotationsThumbnailsThread reuses
        /// an existing worker, and RunWorkerAsync on a busy BackgroundWorker throws
        /// InvalidOperationException.
        /// </summary>
        private void Annotations_GenerateAnnotationsThumbnailsEvent(object sender, Code.MainPlayer.Data.Annotations.GenerateAnnotationThumbnailsEventArgs e)
        {
            if (axPlayerController.annotations.currentProject != null && axPlayerController.annotations.currentProject.ProjectID == e.ProjectID)
            {
                m_thumbnailDispatchedIds.Clear();
                CloseGenerateAnnotationsThumbnailsThread();
                InitialiseGenerateAnnotationsThumbnailsThread();
            }
        }

        /// <summary>
        /// Stops the annotation-thumbnail worker, waits for it, then drops the worker and its
        /// database helper so the next start builds a fresh worker.
        /// </summary>
        private void CloseGenerateAnnotationsThumbnailsThread()
        {
            try
            {
                if (backgroundWorkerGenerateAnnotationThumbnails != null)
                {
                    // CancelAsync only raises CancellationPending. The DoWork loop does not read
                    // that flag, so the wait below lasts until the current run has worked through
                    // its whole list.
                    backgroundWorkerGenerateAnnotationThumbnails.CancelAsync();

                    // IsBusy clears only after the completion that is posted to the UI thread has
                    // run. The loop therefore yields with Sleep(0) and lets the UI thread handle
                    // queued work between polls instead of blocking it.
                    while (backgroundWorkerGenerateAnnotationThumbnails.IsBusy == true)
                    {
                        Thread.Sleep(0);
                        Application.Current.DoEvents();
                    }

                    backgroundWorkerGenerateAnnotationThumbnails = null;

                    // The helper is closed only after the worker has stopped, because DoWork uses
                    // it on the worker thread.
                    if (threadDBHelperGenerateAnnotationThumbnails != null)
                    {
                        threadDBHelperGenerateAnnotationThumbnails.CloseConnectionAndDestroyInstance();
                        threadDBHelperGenerateAnnotationThumbnails = null;
                    }
                }
            }
            catch (Exception e1)
            {
            }
        }

        /// <summary>
        /// Queues thumbnail work only for annotations that have no thumbnail yet. For example, with
        /// 10 annotations of which 3 have a null thumbnail, the worker gets a list of those 3; with
        /// 0 it returns before the busy flag is set.
        /// </summary>
        private void InitialiseGenerateAnnotationsThumbnailsThread()
        {
            if (axPlayerController.annotations.annotations == null || axPlayerController.annotations.annotations.Count == 0)
            {
                return;
            }

            // ToList gives the worker its own list, so changes to the model's collection do not
            // alter the list the worker iterates.
            var annotations = axPlayerController.annotations.annotations.Where(a => a.thumbnail == null).ToList();

            if (annotations.Count == 0)
            {
                return;
            }

            bIsBusyGeneratingAnnotationThumbnails = true;

            // Handlers are attached only when the worker is created, so reusing the worker never
            // doubles them.
            if (backgroundWorkerGenerateAnnotationThumbnails == null)
            {
                backgroundWorkerGenerateAnnotationThumbnails = new BackgroundWorker();
                backgroundWorkerGenerateAnnotationThumbnails.WorkerSupportsCancellation = true;
                backgroundWorkerGenerateAnnotationThumbnails.DoWork += BackgroundWorkerGenerateAnnotationThumbnails_DoWork;
                backgroundWorkerGenerateAnnotationThumbnails.RunWorkerCompleted += BackgroundWorkerGenerateAnnotationThumbnails_RunWorkerCompleted;
            }

            backgroundWorkerGenerateAnnotationThumbnails.RunWorkerAsync(annotations);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The helper is created on the first run and kept across
        /// later runs until CloseGenerateAnnotationsThumbnailsThread discards it.
        /// </summary>
        private void BackgroundWorkerGenerateAnnotationThumbnails_DoWork(object sender, DoWorkEventArgs e)
        {
            if (threadDBHelperGenerateAnnotationThumbnails == null)
            {
                threadDBHelperGenerateAnnotationThumbnails = SetThreadsDBConnections();
            }

            // The "as" cast yields null for any argument that is not a List of annotations, and
            // then the loop is skipped.
            var annotations = e.Argument as List<Code.MainPlayer.Data.Annotation>;
            if (annotations != null)
            {
                foreach (var annotation in annotations)
                {
                    GenerateAnnotationThumbnail(annotation);
                }
            }

            // Hands back the same list that was passed in.
            e.Result = annotations;
        }

        /// <summary>
        /// Runs once the worker ends, whether it finished, was cancelled or threw, so the busy flag
        /// always falls back to false.
        /// </summary>
        private void BackgroundWorkerGenerateAnnotationThumbnails_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bIsBusyGeneratingAnnotationThumbnails = false;
        }

        private void GenerateAnnotationThumbnail(Code.MainPlayer.Data.Annotation annotation)
        {
        }

        /// <summary>
        /// Rebuilds the thumbnail list for the IA workspace. Events for another workspace are
        /// ignored, and so are events that arrive while the model reports thumbnail work in
        /// progress.
        /// </summary>
        private void Annotations_GenerateIAProjectThumbnailsEvent(object sender, Code.MainPlayer.Data.Annotations.GenerateIAProjectThumbnailsEventArgs e)
        {
            if (axPlayerController.annotations.workspaceIDForIA != e.WorkspaceID)
            {
                return;
            }

            if (axPlayerController.annotations.bIsBusyGeneratingThumbnails)
            {
                return;
            }

            // Stops the current project-thumbnail run before the shared projectThumbnails list is
            // replaced.
            CloseGenerateProjectThumbnailsThread(false);

            axPlayerController.annotations.projectIDOfMissingThumbnail = -1;

            // Replaced even when e.projects is null, and in that case no run is started and the
            // list stays empty.
            projectThumbnails = new List<ProjectThumbnails>();
            if (e.projects != null)
            {
                foreach (IAProjectDetails project in e.projects)
                {
                    ProjectThumbnails thumbnails = new ProjectThumbnails();
                    // A project whose asset settings fail to deserialize is skipped, so the list
                    // can be shorter than e.projects.
                    try
                    {
                        thumbnails.assets = AssetPackage.Deserialize(project.AssetSettings);
                        thumbnails.Thumbnail = project.Thumbnail;
                        thumbnails.projectID = project.ProjectID;
                        thumbnails.projectName = project.ProjectName;
                        projectThumbnails.Add(thumbnails);
                    }
                    catch (Exception e1)
                    {
                    }
                }

                // Every collected entry starts with ProcessThumbnails set to false before the run
                // is handed the list.
                foreach (ProjectThumbnails projectThumbnail in projectThumbnails)
                {
                    projectThumbnail.ProcessThumbnails = false;
                }

                InitialiseGenerateProjectThumbnailsThread(projectThumbnails, e.WorkspaceID);
            }
        }

        /// <summary>
        /// Passes the paging, sort, search, settings and unread-message data through unchanged to
        /// start the project-change checks.
        /// </summary>
        private void Annotations_StartSyncProjectsEvent(object sender, Code.MainPlayer.Data.Annotations.StartSyncProjectsEventArgs e)
        {
            InitialiseCheckProjectChangesThread(e.WorkspaceID, e.projects, e.PageNumber, e.NumItemsPerPage, e.TotalItems, e.SortCreationdate, e.SearchProjectName, e.settings, e.projectIDToUnreadMessages);
        }

        private void Annotations_StopSyncProjectsEvent(object sender, EventArgs e)
        {
            CloseCheckProjectChangesThread(false);
        }

        private void Annotations_StartSyncWorkspacesEvent(object sender, Code.MainPlayer.Data.Annotations.StartSyncWorkspacesEventArgs e)
        {
            InitialiseCheckWorkspaceChangesThread(e.workspaces, e.PageNumber, e.NumItemsPerPage, e.SortCreationdate, e.SearcWorkspaceNames, e.SearchOperator);
        }

        private void Annotations_CloseCheckAnnotationsThreadEvent(object sender, EventArgs e)
        {
            CloseCheckAnnotationsThread(false);
        }

        private void Annotations_OpenCheckAnnotationsThreadEvent(object sender, EventArgs e)
        {
            InitialiseCheckAnnotationsThread();
        }

        private void Annotations_ExitAnnotationEvent(object sender, EventArgs e)
        {
            ClearCurrentAnnotationDrawing();
        }

        /// <summary>
        /// Leaves annotation mode and clears everything tied to the annotation being drawn: the
        /// paused frame position, the current annotation ID (-1), the model's shape and selection
        /// lists, the local selection and highlight IDs, the drawn shapes and the tool buttons.
        /// </summary>
        private void ClearCurrentAnnotationDrawing()
        {
            axPlayerController.AnnotationMode = false;
            AnnotationPausedFramePos = default;
            axPlayerController.annotations.annotationID = -1;
            axPlayerController.annotations.AnnotationIndexAtCurrentPos = default;
            axPlayerController.annotations.annotationDrawingShapes.Clear();
            axPlayerController.annotations.SelectedShapeIDs.Clear();
            m_iSelectedShapeID = -1;
            m_iHighlightedShapeID = -1;
            ClearShapes();

            if (m_annotationTool != null)
            {
                m_annotationTool.ResetButtons();
            }
            // Set last, after the clearing is done.
            m_bBlockRedrawFromThread = true;
        }

        private void AxPlayerController_ShowPlayerEvent(object sender, AXPlayerController.ShowPlayerEventArgs e)
        {
            ShowPlayerImmediately(e.show);
        }

        /// <summary>
        /// Only acts when a user is signed in. It builds a server license from the hardware license
        /// for that user name, then decrypts it and parses it against the app version and type. The
        /// user's license is replaced only when parsing yields details and they have not expired;
        /// otherwise it stays unchanged.
        /// </summary>
        private void AnnotationControl_LicenseImported(object sender, EventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null)
            {
                string serverLicense = Code.MainPlayer.Data.Annotations.CreateServerLicenseFromHardwareLicense(axPlayerController.annotations.loggedInUser.userName);
                IrisLicenseGenerator.LicenseDetails licenseDetails = IrisLicenseGenerator.LicenseGenerator.ParseLicense(IrisLicenseGenerator.LicenseGenerator.DecryptTrialLicense(serverLicense), axPlayerController.annotations.loggedInUser.userName, LicenseConfig.AppVersion, ProductInfo.LicAppTypeInString);

                if (licenseDetails != null && !IrisLicenseGenerator.LicenseGenerator.LicenseExpired(licenseDetails))
                {
                    axPlayerController.annotations.loggedInUser.license = serverLicense;
                }
            }
        }

        private void AnnotationControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private object thisLock = new object();
        private object thisLock2 = new object();

        /// <summary>
        /// Field initializers run before the constructor body, so these timers already exist when
        /// the constructor sets their intervals and Tick handlers.
        /// </summary>
        DispatcherTimer resizeTimer = new DispatcherTimer();
        DispatcherTimer updateTimer = new DispatcherTimer();
        DispatcherTimer positionChangedTimer = new DispatcherTimer();

        #region Threads
        #region Housekeeping thread
        /// <summary>
        /// Each background task below keeps its own database helper field instead of sharing one
        /// connection. The thumbnail pair shows the pattern: the helper is made on the worker
        /// thread and closed only after the worker has stopped.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorkerHouseKeeping;
        private AnnotationsDBHelper threadDBHelperHouseKeeping;
        #endregion

        #region Check for Messages thread
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckMessages;
        private AnnotationsDBHelper threadDBHelperCheckMessages;
        #endregion

        #region Check for Annotations thread
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckAnnotations;
        private AnnotationsDBHelper threadDBHelperCheckAnnotations;
        #endregion

        #region AutoLogin thread
        private System.ComponentModel.BackgroundWorker backgroundAutoLoginWorkerHouseKeeping;
        private AnnotationsDBHelper threadDBHelperAutoLoginHouseKeeping;
        #endregion

        #region CommandsProcessor thread
        private AnnotationsDBHelper threadDBHelperAnnotationSync;
        #endregion

        #region Check for project changes thread
        private BackgroundWorker backgroundWorkerCheckProjects;
        #endregion

        #region Generate Thumbnails! thread
        private BackgroundWorker backgroundWorkerGenerateThumbnails;
        #endregion

        #region Check for workspace changes thread
        private BackgroundWorker backgroundWorkerCheckWorkspaces;
        #endregion

        #region Generate Project Thumbnails! thread
        private AnnotationsDBHelper threadDBHelperGenerateProjectThumbnails;
        #endregion

        #region Generate Project Annotation Thumbnails! thread
        private AnnotationsDBHelper threadDBHelperGenerateAnnotationThumbnails;
        private BackgroundWorker backgroundWorkerGenerateAnnotationThumbnails;
        private long? _previousAnnotationID;
        /// <summary>
        /// Number of annotations taken per thumbnail batch.
        /// </summary>
        private const int ProcessAnnotationsThumbnailBatchSize = 4;
        private AnnotationsThumbnailProcess m_thumbnailProcess;
        private List<Code.MainPlayer.Data.Annotation> m_currentBatch;
        /// <summary>
        /// Starts empty, and only this class can replace the list.
        /// </summary>
        public List<int> AnnotationIDsRequireThumbnailUpdate { get; private set; } = new List<int>();
        private System.Windows.Threading.DispatcherTimer timerShowPlayer;
        /// <summary>
        /// Nullable, so null means no visibility has been stored.
        /// </summary>
        private System.Windows.Visibility? playerVisibility;
        #endregion

        #region Sync annotation lists/dispositions thread
        private List<CommonControls.Code.MainPlayer.Data.AnnotationDrawingShape> clipboardShapes;

        private BackgroundWorker backgroundWorkerAnnotationSync;

        System.Windows.Point m_contextMenuMousePos;

        System.Windows.Point? lastClipboardPasteLocation;
        #endregion

        #endregion // Threads

        bool m_bUpdateAnnotations = false;
        ObservableCollection<Code.MainPlayer.Data.Annotation> m_updatedAnnotations;
        ObservableCollection<ImportedAnnotation> m_updatedDataDetections;

        bool m_bUserLoggedOut = false;
        bool m_bShutDownApp = false;

        /// <summary>
        /// Both start at the time the control is constructed.
        /// </summary>
        DateTime m_dtLastHeartbeat = DateTime.Now;
        DateTime m_dtLastUpdateOfOpenedProjects = DateTime.Now;

        /// <summary>
        /// DateTime.MinValue comes before every real UTC time, so any real modification time
        /// compares as later.
        /// </summary>
        DateTime m_recentlyModifiedLocalAnnotationTimeUtc = DateTime.MinValue;

        bool m_bCloseDBConnection { get; set; }

        Code.MainPlayer.Data.AnnotationDrawingShape m_pendingTextBoxShape;

        /// <summary>
        /// -1 means no text box shape is pending; the same sentinel applies to the local annotation
        /// ID below.
        /// </summary>
        int m_iTextBoxShapeID = -1;

        System.Windows.Controls.TextBox m_pendingTextBox;

        bool m_bTextboxFocus;
        bool m_bBeginResumeDrag;
        bool m_bDragHandle;
        bool m_bStartedToDragHandle;
        bool m_bStartedToMoveShape;
        bool m_bCreatedTextBox;
        Point m_moveOffset;
        Point m_OriginalPos;

        long m_iRecentlyModifiedLocalAnnotationID = -1;

        System.Windows.Input.Cursor m_penCursor;

        List<ProjectThumbnails> projectThumbnails = new List<ProjectThumbnails>();

        Point? m_prevPos;

        private Cursor m_previousCursor;

        private Cursor m_currentCursor;

        /// <summary>
        /// HashSet.Add returns false for an ID already present, so each set holds an ID once. The
        /// handler for a fresh annotation thumbnail run clears the dispatched set for the current
        /// project.
        /// </summary>
        private readonly HashSet<long> m_thumbnailDispatchedIds = new HashSet<long>();
        private readonly HashSet<long> m_cachedAnnotationIdsRequiringThumbnails = new HashSet<long>();
        private readonly HashSet<long> m_processedThumbnailIdsForCurrentProject = new HashSet<long>();
        private readonly object m_thumbnailTrackingLock = new object();

        /// <summary>
        /// Separate lock object for the list of running project-thumbnail processes.
        /// </summary>
        private readonly object m_projectThumbnailProcessesLock = new object();
        private readonly List<ThumbnailProcess> m_runningProjectThumbnailProcesses = new List<ThumbnailProcess>();

        /// <summary>
        /// Closes each of the two helpers' connections only while the model reports its current
        /// connection as open. Each field is set to null either way, so both are empty afterwards
        /// even when the close was skipped.
        /// </summary>
        private void CloseThreadDBConnections()
        {
            if (threadDBHelperCheckAnnotations != null )
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    threadDBHelperCheckAnnotations.CloseConnection();
                }
                threadDBHelperCheckAnnotations = null;
            }

            if ( threadDBHelperCheckMessages != null )
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    threadDBHelperCheckMessages.CloseConnection();
                }
                threadDBHelperCheckMessages = null;
            }
        }
    }
}
