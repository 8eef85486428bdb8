/*
 * Hosts the OCXHost player inside a WindowsFormsHost, ties itself to the AXPlayerController
 * singleton, and runs startup and shutdown for the window that contains it. The constructor turns
 * off cloud auto-login in the shared settings, then Prepare links the controller, host elements,
 * docking manager, annotation layer and event handlers. On Loaded it attaches to the parent
 * window: it hooks closing, adds title bar controls and a fullscreen helper, may start a login
 * dialog, and handles the command line. On Closing it asks for confirmation, saves state, logs out
 * and stops annotation threads. If playback is running it cancels the close and retries it from a
 * background thread, using closeByCode so the retry skips the second pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using CommonControls.Annotations;
using System.Windows.Forms.Integration;
using System.Windows.Controls.Primitives;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Commands;
using IXVELIO.WPF.Commands;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.WPF.AttachedProperty;

namespace CommonControls.Controls.MainPlayer
{
    /// <summary>
    /// Code behind window for main player
    /// </summary>
    public partial class MainPlayer : UserControl, INotifyPropertyChanged
    {
        public const string sSubtitlesMenuTag = "Subtitles";

        #region Properties

        #region Short cuts

        /// <summary>
        /// This is a short cut to the AXPlayerController instance
        /// </summary>
        private AXPlayerController _axPlayerController = null;
        /// <summary>
        /// The setter compares with Equals and raises PropertyChanged only on a real change, so
        /// assigning the same controller again notifies no one.
        /// </summary>
        public AXPlayerController axPlayerController
        {
            get
            {
                return _axPlayerController;
            }
            set
            {
                if (Equals(_axPlayerController, value))
                {
                    return;
                }
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Constructor and initialisation

        /// <summary>
        /// AutoLoginConnectToCloud is cleared on the process-wide settings data, not on a copy
        /// local to this control, and this happens before Prepare wires anything.
        /// </summary>
        public MainPlayer(OCXHost inOCXHost)
        {
            AppSettings appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            appSet.annotations.AutoLoginConnectToCloud = false;

            Prepare(inOCXHost);
        }

        /// <summary>
        /// Becomes true only in the deferred close queued by win_Closing, so the second Closing
        /// pass returns at once without prompting or repeating the shutdown steps.
        /// </summary>
        private bool closeByCode = false;

        private OCXHost OCXHost;
        /// <summary>
        /// The controller's host element references need WFH_player and G_WFH_Wrapper, which exist
        /// only after InitializeComponent has run, so they are assigned after it.
        /// </summary>
        void Prepare(OCXHost inOCXHost)
        {
            OCXHost = inOCXHost;

            axPlayerController = AXPlayerController.Instance();
            axPlayerController.mainPlayer = this;
            InitializeComponent();
            this.axPlayerController.axHostElement = this.WFH_player;
            this.axPlayerController.axHostElementWrapper = this.G_WFH_Wrapper;
            this.WFH_player.Child = OCXHost;

            // Keeps the WindowsFormsHost at the exact size of its wrapper grid; see
            // G_WFH_Wrapper_SizeChanged.
            G_WFH_Wrapper.SizeChanged += new SizeChangedEventHandler(G_WFH_Wrapper_SizeChanged);

            // Constructed only for its side effects; the instance is not stored.
            new IXVELIO.WPF.ContextMenus.Util.OpenContextMenuFromWindowsFormHostContextMenu(this.ContextMenu, OCXHost.ContextMenu);

            // Registers dockingMgr with the MainDockingManager singleton, which MainPlayer_Loaded
            // later reads back through the parameterless Instance().
            MainDockingManager.Instance(this.dockingMgr);

            // Removing before adding keeps at most one subscription of this handler.
            this.dockingMgr.Loaded -= DockingMgr_Loaded;
            this.dockingMgr.Loaded += DockingMgr_Loaded;

            this.axPlayerController.OnDockingManagerReady();
            this.axPlayerController.PropertyChanged += axPlayerController_PropertyChanged;

            // MainPlayer_Loaded is subscribed first, so on a given Loaded event it runs before the
            // minimize handler and has already stored the parent window.
            this.Loaded += MainPlayer_Loaded;
            // The minimize handler removes one copy of its subscription when it runs.
            this.Loaded += MainPlayer_Loaded_ForInitMinimized;
            if (axPlayerController.isForMediaMatchWeb == true)
            {
                this.Loaded += MainPlayer_Loaded_ForInitMinimized;
            }

            // The annotation layer and its toolbox are linked both ways, and the layer is bound to
            // the player host.
            this.annotations.SetPlayer(WFH_player);
            this.AnnotationToolBoxControl.annotationDrawing = this.annotations;
            this.annotations.SetAnnotationToolBox(this.AnnotationToolBoxControl);            

            new IXVELIO.WPF.Controls.FrameworkElementHelper.DeferResizing(this.playerControl, this.playerControlWrapper);

            // KeyDown sees only the keys that OnPreviewKeyDown has not already marked as handled.
            this.KeyDown += MainPlayer_KeyDown;
        }

        /// <summary>
        /// Subtitle viewer settings are read only after the docking manager has loaded.
        /// </summary>
        private void DockingMgr_Loaded(object sender, RoutedEventArgs e)
        {
            this.axPlayerController.subtitleViewerManager.ReadFromSettings();
        }

        /// <summary>
        /// Reacts only to changes of subtitleNames. A non-null list adds subtitle tracks, and null
        /// clears the subtitle windows. Dispatcher.Invoke runs the work on the UI thread and blocks
        /// the raising thread until it finishes.
        /// </summary>
        void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "subtitleNames")
            {
                if (axPlayerController.subtitleNames != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.AddSubtitlesTracks();
                    }, DispatcherPriority.Normal);
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.subtitles.ClearSubtitleWindows();
                    }, DispatcherPriority.Normal);
                }
            }
        }

        #endregion

        #region Key handling and shuttle control

        /// <summary>
        /// Uses ActualWidth and ActualHeight, the wrapper's laid-out size, so each size change of
        /// the wrapper is copied onto the host.
        /// </summary>
        private void G_WFH_Wrapper_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.WFH_player.Width = this.G_WFH_Wrapper.ActualWidth;
            this.WFH_player.Height = this.G_WFH_Wrapper.ActualHeight;
        }

        /// <summary>
        /// CommandSequenceManager gets every key first. When it consumes the key, Handled stops
        /// both the tunnelling and the bubbling KeyDown, so MainPlayer_KeyDown never sees that key.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            CommandSequenceManager mgr = CommandSequenceManager.Instance;
            if (mgr.ProcessCmdKey(e.Key))
            {
                e.Handled = true;
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Used for key down
        /// </summary>
        private void MainPlayer_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape only leaves fullscreen; outside fullscreen it does nothing here.
            if (e.Key == Key.Escape)
            {
                if (axPlayerController.isFullScreen)
                {
                    axPlayerController.ExitFullScreen();
                }
            }
        }

        #endregion

        #region ControlsName

        public class ControlsName
        {
            public ControlsName()
            { }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Returns early when there is no main window, no command line args, or a config that is
        /// present but has no InitSetting. A cloud config without InitSetting returns before the
        /// MediaMatch config is checked. Either config with Minimized true is enough; for example,
        /// cloud Minimized false and MediaMatch Minimized true still minimizes.
        /// </summary>
        private void MainPlayer_Loaded_ForInitMinimized(object sender, RoutedEventArgs e)
        {
            this.Loaded -= MainPlayer_Loaded_ForInitMinimized;

            if (axPlayerController.mainWindow == null)
            {
                return;
            }

            InstanceManager manager = InstanceManager.Instance;

            CommandLineArgs commandLineArgs = manager.args;
            if (commandLineArgs == null)
            {
                return;
            }

            bool openMinimized = false;

            CommonControls.Code.MainPlayer.IrisCloud.IrisCloudConfig cloudConfig = commandLineArgs.irisCloudConfig;
            if (cloudConfig != null)
            {
                if (cloudConfig.InitSetting == null)
                {
                    return;
                }
                if (cloudConfig.InitSetting.Minimized == true)
                {
                    openMinimized = true;
                }
            }

            CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.MediaMatchForWebStartConfig mediaMatchForWebStartConfig = commandLineArgs.mediaMatchForWebStartConfig;
            if (mediaMatchForWebStartConfig != null)
            {
                if (mediaMatchForWebStartConfig.InitSetting == null)
                {
                    return;
                }
                if (mediaMatchForWebStartConfig.InitSetting.Minimized == true)
                {
                    openMinimized = true;
                }
            }

            if (openMinimized == true)
            {
                // A one-shot timer: the first tick, about 0.5 s after Loaded, stops it and
                // minimizes the main window.
                DispatcherTimer t = null;
                t = new DispatcherTimer();
                t.Tick += (sss, eee) =>
                {
                    t.Stop();
                    t = null;

                    axPlayerController.mainWindow.WindowState = System.Windows.WindowState.Minimized;
                };
                t.Interval = TimeSpan.FromSeconds(0.5);
                t.Start();
            }
        }

        private void MainPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            var window = System.Windows.Window.GetWindow(this);
            // The window is stored before the fullscreen helper and the Closing handlers are set
            // up, which use the controller.
            axPlayerController._mainWindow = window;

            axPlayerController.fullscreenHelper = new CommonControls.Controls.MainPlayer.Util.UI.WindowFullscreenHelper(this.OCXHost, axPlayerController);

            //some things that need to wait for the settings to load
            window.Closing -= win_Closing;
            window.Closing += win_Closing;

            window.Closed -= win_Closed;
            window.Closed += win_Closed;

            // Clicking the window icon opens this control's context menu under the icon; see
            // WindowIconLeftClick_executed.
            window.CommandBindings.Add(new CommandBinding(WindowRoutedUICommands.WindowIconLeftClick, WindowIconLeftClick_executed));

            // Title bar controls come from resources; if a resource is missing or is not a
            // FrameworkElement, that area of the window is left unchanged.
            FrameworkElement titleBarCenterCntl = TryFindResource(ResourceKeys.WindowTitleQuickBarControl) as FrameworkElement;
            if (titleBarCenterCntl != null)
            {
                window.SetValue(AP_Window.CenterTopExtendedControlsProperty, titleBarCenterCntl);
            }

            FrameworkElement titleBarRightCntl = TryFindResource(ResourceKeys.WindowTitleSignInControl) as FrameworkElement;
            if (titleBarRightCntl != null)
            {
                window.SetValue(AP_Window.RightTopExtendedControlsProperty, titleBarRightCntl);
            }

            AppSettings appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            // Skipped when either the comparison member or its Value is null.
            axPlayerController.Comparison_CompareSource_OCX?.Value?.ApplyAppSettings(appSet, false);

            axPlayerController.Comparison_CompareResult_OCX?.Value?.ApplyAppSettings(appSet, false);

            CommandLineArgs commandLineArgs = InstanceManager.Instance.args;

            // Automatic Active Directory login needs all six conditions: no annotation params, no
            // login email, AD auto-login enabled, no login dialog open, and no user logged in
            // either manually or automatically. WaitUntilInitComplete is set before the dialog is
            // queued so the command line handling below is deferred.
            if (commandLineArgs.annotationParams == null
                && commandLineArgs.userLoginEmail == null
                && appSet.annotations.AutoLoginActiveDirectory == true
                && axPlayerController.LoginDialogOpened == false
                && axPlayerController.annotations.loggedInUser == null
                && axPlayerController.annotations.AutoLoggedInUser == null)
            {
                //Add this first before login
                axPlayerController.WaitUntilInitComplete = true;

                // BeginInvoke queues the dialog, so it opens only after this Loaded handler has
                // returned.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    axPlayerController.LoginUserDialog("", true);
                }));
            }

            // The command line is handled once at start: here when no login is awaited, otherwise
            // from InitCompleteEvent, which that login dialog raises once it has read the AD settings.
            if (!axPlayerController.WaitUntilInitComplete)
            {
                axPlayerController.HandleCommandLineArgs(null);
            }

            // Without annotation params, a video or image sequence to open ends the handler here,
            // which also skips the login dialog, the docking layout from the command line and the
            // terminal subtitle settings.
            if (commandLineArgs.annotationParams == null)
            {
                if (commandLineArgs.NeedToOpenVideo() == true
                    || commandLineArgs.NeedToOpenImageSequence() == true)
                {
                    return;
                }
            }

            // Never reassigned, so LoginUserDialog below receives null.
            string sUsername = null;

            // Hyperlink annotation params take priority. Otherwise a login dialog is considered
            // only when neither a login email nor a project ID was given.
            if (commandLineArgs.annotationParams != null)
            {
                axPlayerController.annotations.HandleExecuteFromHyperlink(commandLineArgs, this);
            }
            else if ((commandLineArgs.userLoginEmail == null))
            {
                if (commandLineArgs.projectID == null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // && binds tighter than ||, so the dialog opens when no dialog is open and
                        // the startup dialog is not suppressed, or when at least one QC report
                        // file was given. For example, with DontShowLoginDialogOnStartup true and
                        // two QC report files, it still opens.
                        if (axPlayerController.LoginDialogOpened == false
                        && appSet.general.DontShowLoginDialogOnStartup == false
                        || (commandLineArgs.QCReportFiles != null && commandLineArgs.QCReportFiles.Count > 0))
                        {
                            axPlayerController.LoginUserDialog(sUsername, true, false);
                        }
                    }), new System.Action[] { });
                }
            }

            MainDockingManager.Instance().ApplyLocalDockingLayoutFromCommadLine();

            axPlayerController.terminalSubtitleViewerManager.ReadFromSettings();
        }

        private void win_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// applicationIsClosing is set before the prompt, so it stays true even if the user answers
        /// No.
        /// </summary>
        private void win_Closing(object sender, CancelEventArgs e)
        {
            axPlayerController.applicationIsClosing = true;

            if (closeByCode == true)
                return;
            if (axPlayerController.closeWithoutPrompt == false)
            {
                // The quit prompt is shown only in GUI mode and only when closeWithoutPrompt is
                // false; answering No cancels the close.
                if (AXPlayerController.Instance().isGUIMode() == true)
                    if (MessageBox.Show(CommonControls.resources.Strings.QuitApplication_MessageBoxContent, Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
            }

            // Shutdown order: save state, wait for the project to close, flag the sign-out as
            // caused by closing, log the forced logout of any logged-in user to the database and a
            // file, then log out.
            StateSettingsManager.Instance.Save();

            axPlayerController.WaitForProjectClosed();
            axPlayerController.annotations.SignedOutFromClosingIris = true;

            if (axPlayerController.annotations.loggedInUser != null)
            {
                string sMsg = String.Format(CommonControls.resources.Strings.ForcedLogoutDueToShutdown, axPlayerController.annotations.loggedInUser.userName);
                axPlayerController.api.Log.Log(IrisDB.cPostGresDatabase.LogLevel.INFO, sMsg);
                CommonControls.Code.MainPlayer.Diagnostics.Log log = CommonControls.Code.MainPlayer.Diagnostics.Log.Instance;
                log.AddAccessToFile(sMsg);
            }

            axPlayerController.Logout();

            if (axPlayerController.subtitles != null)
            {
                axPlayerController.subtitles.StopLangDetection();
            }

            //Make sure there are no threads working on synching: The annotations object will stay open otherwise
            axPlayerController.annotations.LogoutAutoLoggedInUser();

            // Each annotation background thread is closed before the window goes away.
            annotations.CloseCheckProjectChangesThread(true);
            annotations.CloseCheckWorkspaceChangesThread(true);

            annotations.CloseAutoLoginHouseKeepingThread(true);
            annotations.CloseHouseKeepingThread(true);

            annotations.CloseThreads(true);

            Window win = System.Windows.Window.GetWindow(this);

            // While playing, this close is cancelled and playback is stopped. A background thread
            // polls every 500 ms until playback ends, waits another 75 ms, then closes the window
            // on the UI thread with closeByCode set. Exceptions from that Invoke are swallowed,
            // and IsBackground keeps the thread from holding the process open.
            if (axPlayerController.isPlaying)
            {
                axPlayerController.Stop();

                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    while (axPlayerController.isPlaying)
                    {
                        System.Threading.Thread.Sleep(500);
                    }

                    System.Threading.Thread.Sleep(75);

                    try
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            closeByCode = true;

                            win.Close();
                        }));
                    }
                    catch (Exception) { }
                }))
                { IsBackground = true }.Start();
                e.Cancel = true;
            }

            //Put this at the end as this is a singleton. It may get destroyed while it is still used in other threads
            Application.Current.Exit -= Current_Exit;
            // Removing before adding keeps one Exit subscription across repeated Closing passes.
            // On a cancelled first pass execution still reaches this point, so the hook is already
            // in place when the retried close returns early.
            Application.Current.Exit += Current_Exit;
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            // Saves the public settings when the application exits.
            PublicAppSettingsManager.Instance.HandleSaveSettingsSaveInPublic();
        }

        private void WindowIconLeftClick_executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The menu is placed under the element that raised the command and opened. Its Closed
            // handler is attached just once per opening.
            this.ContextMenu.PlacementTarget = e.OriginalSource as UIElement;
            this.ContextMenu.Placement = PlacementMode.Bottom;
            this.ContextMenu.Closed -= ContextMenu_Closed;
            this.ContextMenu.Closed += ContextMenu_Closed;
            this.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Detaches itself and restores MousePoint placement, so later openings of the same context
        /// menu appear at the mouse again.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            this.ContextMenu.Closed -= ContextMenu_Closed;
            this.ContextMenu.PlacementTarget = null;
            this.ContextMenu.Placement = PlacementMode.MousePoint;
        }

        #endregion

        #endregion

        #region INotifyPropertyChanged Members

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local first means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler eh = this.PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
