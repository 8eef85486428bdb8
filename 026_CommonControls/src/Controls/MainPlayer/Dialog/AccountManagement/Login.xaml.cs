/*
 * Signs a user in against the PostgreSQL-backed account store, as the dialog shown at startup, and
 * also supports offline use, account creation and password reset. When the control loads, it first
 * fetches the Active Directory settings, in the background or inline. InitialiseAD then prepares
 * the form and may start an automatic domain sign-in. LoginUser builds or reuses the shared
 * cPostGresDatabase instance and runs the account setup on a BackgroundWorker while pumping the
 * UI. The outcome leaves through ExitEvent: Cancelled false means signed in, or signed in with a
 * license issue, and true means offline or the user declined a database retry.
 */
using CommonControls.Code.API;
using CommonControls.Code.API.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.Config;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.Projects;
using CommonControls.Controls.LoadingAdornedControl;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using Npgsql;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Security.Cryptography;
using IXVELIO.Util;
using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using ELOGINRESULT = CommonControls.Code.MainPlayer.Data.Annotations.ELOGINRESULT;

namespace CommonControls.Controls.MainPlayer.Dialog.AccountManagement
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {
        /// <summary>
        /// Cancelled is true when the dialog closes without signing in, either through work offline
        /// or a declined retry after a database failure.
        /// </summary>
        public class LoginDialogExitEventArgs : EventArgs
        {
            public bool Cancelled
            { get; set; }
        };

        public event EventHandler<LoginDialogExitEventArgs> ExitEvent;

        /// <summary>
        /// Raises ExitEvent synchronously, so subscribers run before the caller's next statement;
        /// LoginUser relies on this by opening projects only after the exit notification has been
        /// delivered.
        /// </summary>
        protected void OnExit(LoginDialogExitEventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }

        /// <summary>
        /// Restores the remembered login name and the "don't show on startup" choice from the saved
        /// application settings; the password is never restored.
        /// </summary>
        public Login()
        {
            InitializeComponent();

            AppSettings s = AppSettingsManager.Instance.data;

            if (s.login.RememberMe == true)
            {
                cbRememberMe.IsChecked = true;

                LoginBox.Text = s.login.LastLoginName;
            }


            if (s.general.DontShowLoginDialogOnStartup == true)
            {
                this.cbDontShowLoginInFuture.IsChecked = true;
            }

        }

        public bool FirstLoad { get; set; }
        /// <summary>
        /// When true, UserControl_Loaded fetches the Active Directory settings on the calling
        /// thread, and an automatic domain sign-in blocks in a pump loop instead of showing a modal
        /// loading dialog.
        /// </summary>
        public bool AutoLoginBlocking { get; set; }

        public void SetAutoLoginBlocking(bool bValue)
        {
            this.AutoLoginBlocking = bValue;

        }

        /// <summary>
        /// Set by SetUser; makes the create-account dialog start prefilled with the current login
        /// box text.
        /// </summary>
        bool m_bSetUserManually = false;

        private System.Timers.Timer timerCheckAD;
        private BackgroundWorker bgWorkerGetADSetting;
        /// <summary>
        /// Guards InitialiseAD so that it runs its setup once per load, even though the background
        /// worker and the timer path can both call it; UserControl_Loaded resets it.
        /// </summary>
        private bool m_InitialisedAD;

        /// <summary>
        /// Issues a license valid from now until 30 days later, with both ends converted to UTC,
        /// and stores it for the user only when generation returned a key. The notice is shown in
        /// GUI mode whether or not a key was produced, and the return value may be null.
        /// </summary>
        private string RegenerateTrialLicense(string sEmail, cPostGresDatabase db)
        {

            DateTime currentDate = DateTime.Now;

            DateTime expireDate = currentDate.AddDays(30);

            string sLicenseKey = IrisLicenseGenerator.LicenseGenerator.GenerateLicense(sEmail, currentDate.ToUniversalTime(), expireDate.ToUniversalTime(), "389210", LicenseConfig.AppVersion);

            if (sLicenseKey != null)
            {
                db.Users_UpdateUserLicense(sEmail, sLicenseKey, 0);

            }

            AXPlayerController controller = AXPlayerController.Instance(null);

            if (controller.isGUIMode()) MessageBox.Show(Application.Current.MainWindow, resources.Strings.LicenseExpiredNewTrial, resources.Strings.LicenceIssue, MessageBoxButton.OK, MessageBoxImage.Information);


            return sLicenseKey;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            LoginUser();

        }

        /// <summary>
        /// Runs one sign-in attempt. bAutoLoginAD true means a domain auto login: it skips the
        /// empty-password check and the email format check, and it is passed twice into
        /// LoginAndSetupUserAccount.
        /// </summary>
        private void LoginUser(bool bAutoLoginAD = false)
        {
            LoginResultInfo loginResultInfo = null;

            // HandleDBConnectionProblem sets EndDBConnection after a failure; dropping the shared
            // instance here makes the code below take the Instance(host, ...) branch and open a
            // fresh connection.
            if (cPostGresDatabase.EndDBConnection)
            {
                cPostGresDatabase.EndDBConnection = false;
                cPostGresDatabase.instance = null;
            }

            string sLoginUsername = LoginBox.Text.Trim();

            string sEncryptedPassword = null;
            var ss = PasswordBox.SecurePassword;
            IntPtr valuePtr = IntPtr.Zero;
            // The SecureString is copied into an unmanaged Unicode buffer only long enough to
            // encrypt it; the finally block zeroes and frees that buffer even if encryption
            // throws.
            try
            {
                valuePtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(ss);


                StringCrypt sc = new StringCrypt();
                sEncryptedPassword = sc.Encrypt(System.Runtime.InteropServices.Marshal.PtrToStringUni(valuePtr));
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }

            // The check is made on the encrypted string, and domain auto login is exempt because
            // it may have no typed password.
            if (!bAutoLoginAD && sEncryptedPassword.Length == 0)
            {
                AXPlayerController controllerForPasswordBoxNotFilled = AXPlayerController.Instance(null);

                if (controllerForPasswordBoxNotFilled.isGUIMode())
                    MessageBox.Show(Application.Current.MainWindow, "Sign in failed - please enter a password", resources.Strings.LoginFail, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }


            bool bAppSettingsChanged = false;
            bool bOptionsLogin = false;

            AppSettings appSettings = AppSettingsManager.Instance.data;

            AXPlayerController controller = AXPlayerController.Instance(null);

            // When a project is opened from the command line, the remember-me settings are neither
            // updated nor saved, and the shared connection is re-pointed at the configured server.
            if (controller.annotations.OpenProjectOnStart)
            {
                bOptionsLogin = true;
                bAppSettingsChanged = false;

            }
            else
            {

                // Settings are saved only when something actually changed. Example: RememberMe
                // already true with the same login name leaves bAppSettingsChanged false, so Save
                // is not called.
                if (cbRememberMe.IsChecked == true)
                {
                    if (appSettings.login.RememberMe == false)
                    {
                        appSettings.login.RememberMe = true;

                        bAppSettingsChanged = true;
                    }

                    if (appSettings.login.LastLoginName != sLoginUsername)
                    {
                        appSettings.login.LastLoginName = sLoginUsername;
                        bAppSettingsChanged = true;
                    }

                }
                else
                {
                    if (appSettings.login.RememberMe == true)
                    {
                        appSettings.login.RememberMe = false;

                        bAppSettingsChanged = true;
                    }
                }

                if (bAppSettingsChanged)
                {
                    appSettings.Save();
                }
            }

            // Auto login also forces SetConnection on an existing shared instance, so it uses the
            // freshly read connection settings.
            if (controller.annotations.AutoLoggedInEnabled)
            {
                bOptionsLogin = true;
            }

            cPostGresDatabase db = null;


            string sPostgresqlHost = "";
            string sUserID = "";
            string sPassword = "";
            string sDatabaseName = "";

            cPostGresDatabase.GetDatabaseConnectionSettings(ref sPostgresqlHost, ref sUserID, ref sPassword, ref sDatabaseName);

            try
            {
                try
                {
                    // Either reuse the shared instance, re-pointing it only for option-driven
                    // logins, or create it with the connection settings.
                    if (cPostGresDatabase.Instance() != null)
                    {
                        if (bOptionsLogin)
                        {
                            cPostGresDatabase.Instance().SetConnection(sPostgresqlHost, sUserID, sPassword, sDatabaseName);
                        }

                        db = cPostGresDatabase.Instance();
                    }
                    else
                    {
                        db = cPostGresDatabase.Instance(sPostgresqlHost, sUserID, sPassword, sDatabaseName);

                    }



                }
                catch (System.Net.Sockets.SocketException)
                {
                    // A socket error or timeout while obtaining the connection ends the attempt
                    // with a message and no retry prompt, unlike the catches at the end.
                    AXPlayerController controller2 = AXPlayerController.Instance(null);

                    if (controller2.isGUIMode()) MessageBox.Show(Application.Current.MainWindow, resources.Strings.CannotConnectDB, resources.Strings.LoginFail, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                catch (System.TimeoutException)
                {
                    AXPlayerController controller2 = AXPlayerController.Instance(null);
                    if (controller2.isGUIMode()) MessageBox.Show(Application.Current.MainWindow, resources.Strings.CannotConnectDB, resources.Strings.LoginFail, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                if (db != null)
                {

                    // "SuperUser" and domain logins may use a name that is not an email address;
                    // other names must be valid emails unless Active Directory was detected.
                    if (bAutoLoginAD == false && sLoginUsername != "SuperUser")
                    {
                        if (!controller.annotations.ActiveDirectoryDetected && !Email.IsValidEmail(sLoginUsername))
                        {
                            if (controller.isGUIMode()) MessageBox.Show(Application.Current.MainWindow, "Sign in failed - please enter a valid email address", resources.Strings.LoginFail, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                    // Clearing the logged-in user before the attempt means a failed attempt leaves
                    // nobody signed in.
                    controller.annotations.loggedInUser = null;
                    // iResult starts as SUCCESS and is overwritten only when the worker returns
                    // normally; a thrown exception is carried in workerError instead.
                    ELOGINRESULT iResult = ELOGINRESULT.SUCCESS;
                    Exception workerError = null;

                    this.tbWaitMessage.Text = "Please wait - signing in";
                    this.spinningControl.IsAdornerVisible = true;

                    // The command-line arguments supply the group details for account setup and
                    // the project or annotation parameters used after success.
                    CommandLineArgs args = Singleton<InstanceManager>.Instance.currentReceivedArgs;

                    // allow the UI to update


                    BackgroundWorker bw = new BackgroundWorker();
                    // what to do in the background thread
                    bw.DoWork += new DoWorkEventHandler(
    delegate (object o, DoWorkEventArgs args1)
    {
        try
        {
            // This runs off the UI thread and writes the captured locals loginResultInfo, iResult
            // and workerError, which are read only after the pump loop below sees the worker
            // finish.
            loginResultInfo = controller.annotations.projectController.LoginAndSetupUserAccount(db, sLoginUsername, sEncryptedPassword, args.groupID, args.groupName, bAutoLoginAD, controller.annotations.GetActiveDirectoryGroup, null, false, bAutoLoginAD);
            iResult = loginResultInfo.loginResult;
        }
        catch (Exception ex)
        {
            workerError = ex;
        }
    });

                    // start the background worker, which starts the event for DoWork
                    bw.RunWorkerAsync();
                    // Pumps the dispatcher every 100 ms so the spinner stays animated while the
                    // method itself blocks until the worker is done.
                    while (bw.IsBusy)
                    {
                        Application app = System.Windows.Application.Current;
                        app.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }

                    this.spinningControl.IsAdornerVisible = false;

                    // Rethrowing here lets the worker's exception reach the catch blocks below; a
                    // plain Exception ends in HandleDBConnectionProblem.
                    if (workerError != null)
                    {
                        throw workerError;
                    }

                    if (iResult == ELOGINRESULT.SUCCESS)
                    {
                        this.OnExit(new LoginDialogExitEventArgs { Cancelled = false });

                        // Start-up actions run once: each flag is cleared after use, so a later
                        // sign-in does not repeat the import or reopen the project.
                        if (controller.annotations.ImportQuameRoerOnStart)
                        {
                            controller.annotations.ImportQuameRo();
                            controller.annotations.ImportQuameRoerOnStart = false;
                        }

                        if (controller.annotations.OpenProjectOnStart)
                        {
                            // Annotation parameters open a specific workspace, project and frame;
                            // without them only the project ID from the command line is used.
                            if (args.annotationParams != null)
                            {
                                controller.annotations.OpenProject(args.annotationParams.workspaceID, args.annotationParams.projectID, args.annotationParams.frameNo, false, true);
                            }
                            else
                            {
                                controller.annotations.OpenProject(null, args.projectID, null, true, false);
                            }

                            controller.annotations.OpenProjectOnStart = false;
                        }

                    }
                    else
                    {
                        // display appropriate login error messages

                        controller.annotations.projectController.DisplayLoginErrors(loginResultInfo, Window.GetWindow(this));

                        // A license issue still counts as signed in after its error messages; a
                        // database access failure goes to the retry prompt; other results leave
                        // the dialog open.
                        if ((iResult == ELOGINRESULT.SUCCESS) || (iResult == ELOGINRESULT.LICENSE_ISSUE))
                        {
                            this.OnExit(new LoginDialogExitEventArgs { Cancelled = false });
                        }
                        else if (iResult == ELOGINRESULT.CANNOT_ACCESS_DB)
                        {
                            HandleDBConnectionProblem();
                        }
                    }

                }

            }
            catch (Npgsql.NpgsqlException)
            {
                // Every exception type reaching this level, including a rethrown worker error, is
                // handled the same way, through the retry prompt.
                HandleDBConnectionProblem();
            }
            catch (System.IO.IOException)
            {
                HandleDBConnectionProblem();

            }
            catch (DatabaseCOM.UnrecognisedPglException)
            {
                HandleDBConnectionProblem();

            }
            catch (Exception )
            {
                HandleDBConnectionProblem();
            }

        }

        /// <summary>
        /// Asks whether to retry. Declining exits with Cancelled true. Either way EndDBConnection
        /// is set, so the next LoginUser call discards the shared instance and reconnects.
        /// </summary>
        private void HandleDBConnectionProblem()
        {
            AXPlayerController controller = AXPlayerController.Instance(null);

            // CurrentConnectionOpen is false while the retry prompt is shown and is set back to
            // true afterwards, whichever answer was given.
            controller.annotations.CurrentConnectionOpen = false;

            if (cPostGresDatabase.AskRetryOnDBException() == false)
            {
                this.OnExit(new LoginDialogExitEventArgs { Cancelled = true });
            }

            cPostGresDatabase.EndDBConnection = true;

            controller.annotations.CurrentConnectionOpen = true;
        }

        /// <summary>
        /// Reads the Active Directory settings over a separate short-lived connection, disposed by
        /// the using block, rather than the shared instance. Any failure is swallowed so that
        /// initialisation continues without them.
        /// </summary>
        private void GetADSetting()
        {
            try
            {
                string sPostgresqlHost = "";
                string sUserID = "";
                string sPassword = "";
                string sDatabaseName = "";

                cPostGresDatabase.GetDBConnection(ref sPostgresqlHost, ref sUserID, ref sPassword, ref sDatabaseName);

                using (cPostGresDatabase db = new cPostGresDatabase(sPostgresqlHost, sUserID, sPassword, sDatabaseName, false, false))
                {
                    AXPlayerController controller = AXPlayerController.Instance(null);
                    controller.annotations.GetActiveDirectorySettings(db);
                    db.CloseConnection();
                }
            }
            catch (Exception )
            {

            }

        }

        /// <summary>
        /// Each load resets the shared database state and the one-time AD guard. The blocking path
        /// initialises inline and never raises OnInitComplete; the background path raises it only
        /// when FirstLoad is set.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_InitialisedAD = false;

            cPostGresDatabase.Reset();

            if (this.AutoLoginBlocking)
            {
                this.GetADSetting();

                InitialiseAD();
                return;
            }


            this.tbWaitMessage.Text = "Please wait - checking server settings";
            this.spinningControl.IsAdornerVisible = true;

            bgWorkerGetADSetting = new BackgroundWorker();
            bgWorkerGetADSetting.WorkerSupportsCancellation = true;

            bgWorkerGetADSetting.DoWork += delegate (object a, DoWorkEventArgs b)
            {
                this.GetADSetting();

                // The worker thread cannot touch controls, so form setup is queued onto the UI
                // dispatcher once the settings have been read.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitialiseAD();

                    if (FirstLoad)
                    {
                        AXPlayerController controller = AXPlayerController.Instance(null);
                        controller.OnInitComplete(new EventArgs());
                    }

                }
                ));
            };

            bgWorkerGetADSetting.RunWorkerAsync();
        }


        /// <summary>
        /// Stops and disposes the timer that fired. If the settings worker is still referenced, it
        /// asks it to cancel and runs InitialiseAD synchronously on the UI thread; the
        /// m_InitialisedAD guard stops the worker's later call from repeating the setup.
        /// </summary>
        private void Timer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            if (sender != null)
            {
                var timer = sender as System.Timers.Timer;
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();

                    if (bgWorkerGetADSetting != null)
                    {
                        try
                        {
                            bgWorkerGetADSetting.CancelAsync();
                        }
                        catch (Exception )
                        {

                        }


                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            InitialiseAD();


                        }));
                    }

                }
            }

        }

        /// <summary>
        /// Nulling the worker reference first means a later Timer_Elapsed skips its
        /// cancel-and-initialise branch, and the timer is stopped before the once-only guard is
        /// checked.
        /// </summary>
        private void InitialiseAD()
        {
            bgWorkerGetADSetting = null;

            if (timerCheckAD != null)
            {
                timerCheckAD.Stop();
                timerCheckAD.Dispose();
            }

            if (m_InitialisedAD) return;

            m_InitialisedAD = true;

            AXPlayerController controller = AXPlayerController.Instance(null);

            this.spinningControl.IsAdornerVisible = false;

            if (controller.annotations.ActiveDirectoryDetected)
            {
                gridAccountManage.Visibility = System.Windows.Visibility.Collapsed;
            }

            AppSettings appSettings = AppSettingsManager.Instance.data;

            // Focus goes to the password box when a name was restored, otherwise to the login box.
            if (appSettings.login.RememberMe == true)
            {
                PasswordBox.Focus();
            }
            else
            {
                LoginBox.Focus();
            }

            WindowsIdentity currentWI = WindowsIdentity.GetCurrent();
            string sCurrentMachine = System.Environment.MachineName;
            // A name that does not contain the machine name is treated as a domain account.
            // Example: "PC01\\bob" on machine "PC01" is local, while "CORP\\bob" counts as an AD
            // user; the comparison ignores case.
            if ((currentWI != null) && (sCurrentMachine != null))
            {
                Log.Instance.AddAccessToFile("Current windows user name = " + currentWI.Name);
                if (!currentWI.Name.ToUpper().Contains(sCurrentMachine.ToUpper()))
                {
                    Log.Instance.AddAccessToFile("Logged into windows as an AD user");
                    if (controller.annotations.ActiveDirectoryDetected)
                    {
                        if (appSettings.annotations.AutoLoginActiveDirectory)
                        {
                            if (this.AutoLoginBlocking)
                            {
                                // The worker only marshals LoginUser(true) back onto the UI thread
                                // through Dispatcher.Invoke. The loop below keeps pumping with
                                // DoEvents so that queued call can run; without the pumping the
                                // Invoke would wait for the blocked UI thread.
                                BackgroundWorker bgWorker = new BackgroundWorker();
                                bgWorker.WorkerSupportsCancellation = true;
                                bgWorker.DoWork += Worker_DoWork;
                                bgWorker.RunWorkerAsync();

                                while (bgWorker.IsBusy)
                                {
                                    System.Threading.Thread.Sleep(0);
                                    Application.Current.DoEvents();
                                }

                                return;
                            }

                            Log.Instance.AddAccessToFile("Now attempting auto login");

                            // In the non-blocking path the sign-in runs under a modal loading
                            // dialog, and it is still dispatched to the UI thread because
                            // LoginUser reads and updates controls.
                            Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset.DoWorkWithModal(controller.mainWindowAsOwner, controller.axHostElement, null, (loadingDialog) =>
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LoginUser(true);

                                }));

                            }, resources.Strings.AuthADMessage, null);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread but does all its work on the UI thread; it returns only after
        /// LoginUser has finished.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LoginUser(true);

            }));
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            InitialiseAD();
        }

        private void buttonWorkOffline_Click(object sender, RoutedEventArgs e)
        {
            this.OnExit(new LoginDialogExitEventArgs { Cancelled = true });

        }

        /// <summary>
        /// "*" leaves the login box and the manual flag unchanged; any other value, including
        /// empty, is placed in the box.
        /// </summary>
        public void SetUser(string sUsername)
        {

            if (sUsername != "*")
            {
                m_bSetUserManually = true;
                LoginBox.Text = sUsername;
            }
        }

        /// <summary>
        /// Makes sure the shared database instance exists and points at the configured server
        /// before the create-user dialog opens. A name returned by that dialog replaces the login
        /// box text.
        /// </summary>
        private void buttonCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            AXPlayerController controller = AXPlayerController.Instance(null);

            CreateUserDialog M = null;

            string sPostgresqlHost = "";
            string sUserID = "";
            string sPassword = "";
            string sDatabaseName = "";

            cPostGresDatabase.GetDatabaseConnectionSettings(ref sPostgresqlHost, ref sUserID, ref sPassword, ref sDatabaseName);

            try
            {
                try
                {
                    if (cPostGresDatabase.Instance() != null)
                    {
                        cPostGresDatabase.Instance().SetConnection(sPostgresqlHost, sUserID, sPassword, sDatabaseName);
                        cPostGresDatabase.Instance();
                    }
                    else
                    {
                        cPostGresDatabase.Instance(sPostgresqlHost, sUserID, sPassword, sDatabaseName);

                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    AXPlayerController controller2 = AXPlayerController.Instance(null);

                    if (controller2.isGUIMode()) MessageBox.Show(Application.Current.MainWindow, resources.Strings.CannotConnectDB, resources.Strings.LoginFail, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                if (this.m_bSetUserManually)
                {

                    M = controller.CreateUserDialog(LoginBox.Text);
                }
                else
                {
                    M = controller.CreateUserDialog("");
                }

                if (M != null)
                {
                    string sUserName = M.GetUserName();

                    if (sUserName != null)
                    {
                        LoginBox.Text = sUserName;

                    }
                }

            }
            catch (NpgsqlException)
            {
                if (cPostGresDatabase.AskRetryOnDBException() == false)
                {
                    this.OnExit(new LoginDialogExitEventArgs { Cancelled = true });
                }
            }
            catch (System.IO.IOException)
            {
                if (cPostGresDatabase.AskRetryOnDBException() == false)
                {
                    this.OnExit(new LoginDialogExitEventArgs { Cancelled = true });
                }

            }
            catch (DatabaseCOM.UnrecognisedPglException)
            {
                if (cPostGresDatabase.AskRetryOnDBException() == false)
                {
                    this.OnExit(new LoginDialogExitEventArgs { Cancelled = true });
                }

            }
            catch (Exception )
            {
                if (cPostGresDatabase.AskRetryOnDBException() == false)
                {
                    this.OnExit(new LoginDialogExitEventArgs { Cancelled = true });
                }
            }
        }

        /// <summary>
        /// Confirmation is asked only in GUI mode; otherwise the reset proceeds straight away.
        /// isBusy is set for the API call and cleared on both the invalid-email return and the
        /// normal end.
        /// </summary>
        private void buttonResetPasswprd_Click(object sender, RoutedEventArgs e)
        {
            AXPlayerController controller = AXPlayerController.Instance(null);

            if (controller.isGUIMode())
            {
                if (MessageBox.Show(Application.Current.MainWindow, resources.Strings.AskResetPassword, resources.Strings.ResetPassword, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            controller.isBusy = true;

            if (Email.IsValidEmail(LoginBox.Text.Trim()) == false)
            {
                if (AXPlayerController.Instance(null).isGUIMode())
                    MessageBox.Show(Application.Current.MainWindow, "Please enter a valid email address", resources.Strings.InvalidEmail, MessageBoxButton.OK, MessageBoxImage.Hand);
                controller.isBusy = false;
                return;
            }

            API api = AXPlayerController.Instance(null).api;

            string sEmail = LoginBox.Text.Trim();

            var retValue2 = api.SystemUtils.ResetUserAccountPassword(sEmail);

            // A null result or missing response counts as failure through the null-conditional
            // chain.
            if (retValue2?.APIResponse?.Status == APIResponse.eStatus.SUCCESS)
            {
                if (AXPlayerController.Instance(null).isGUIMode())
                    MessageBox.Show(Application.Current.MainWindow, string.Format(resources.Strings.PasswordEmailSent, sEmail), resources.Strings.ResetPassword, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                if (AXPlayerController.Instance(null).isGUIMode())
                    MessageBox.Show(Application.Current.MainWindow, resources.Strings.FailedToSendPasswordEmail, resources.Strings.ResetPassword, MessageBoxButton.OK, MessageBoxImage.Hand);
            }


            controller.isBusy = false;



        }

        /// <summary>
        /// The Checked and Unchecked handlers both copy the box's current state into settings and
        /// save it, so each toggle is persisted immediately.
        /// </summary>
        private void cbShowLoginInFuture_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings s = AppSettingsManager.Instance.data;

            if (cbDontShowLoginInFuture.IsChecked != null)
            {
                s.general.DontShowLoginDialogOnStartup = cbDontShowLoginInFuture.IsChecked.Value;
                s.Save();
            }

        }

        private void cbDontShowLoginInFuture_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings s = AppSettingsManager.Instance.data;

            if (cbDontShowLoginInFuture.IsChecked != null)
            {
                s.general.DontShowLoginDialogOnStartup = cbDontShowLoginInFuture.IsChecked.Value;
                s.Save();
            }
        }

        /// <summary>
        /// Password reset is unavailable while LDAP sign-in is selected.
        /// </summary>
        private void cbLDAP_Click(object sender, RoutedEventArgs e)
        {
            if (cbLDAP.IsChecked == true)
            {
                this.buttonResetPasswprd.IsEnabled = false;
            }
            else
            {
                this.buttonResetPasswprd.IsEnabled = true;
            }
        }
    }
}
