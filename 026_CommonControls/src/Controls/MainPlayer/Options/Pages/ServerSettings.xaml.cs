/*
 * Code-behind for a WPF options page that edits database server connection settings held by an
 * Options object taken from the DataContext. Two routed commands drive it. One starts or cancels
 * an asynchronous connection test, which runs on the thread pool through a cancellable task
 * process. The other checks the auto-login customer ID against the database and shows the license
 * validity dates. Both read connection details either from the cloud settings or from the stored
 * annotations, decrypting the saved password first. Buttons import settings from a .dbs file, or
 * write an encrypted server-settings file plus a JSON general-settings file that forces every
 * AutoLoginActiveDirectory flag to true, and closing the host window requests cancellation of a
 * running test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Npgsql;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IrisLicenseGenerator;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.Security.Cryptography;
using CommonControls.resources;
using DatabaseCOM;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for ServerSettings.xaml
    /// </summary>
    public partial class ServerSettings : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
		/// <summary>
		/// Routed commands for the XAML to bind to; the constructor attaches their handlers through
		/// this control's CommandBindings, so they are handled when raised from within this
		/// control.
		/// </summary>
		public class Commands
        {
            public static readonly System.Windows.Input.RoutedUICommand ToggleTestConnection = new RoutedUICommand(
                                                                       "Toggle Test Connection",
                                                                       "ToggleTestConnection",
                                                                       typeof(ServerSettings));

            public static readonly System.Windows.Input.RoutedUICommand CheckAutoLoginCustomerID = new RoutedUICommand(
                                                                           "Check Auto Login Customer ID",
                                                                           "CheckAutoLoginCustomerID",
                                                                           typeof(ServerSettings));
        }
        
        /// <summary>
        /// Options instance taken from the DataContext. Every handler that reads settings
        /// dereferences it, so those handlers need the DataContext to be an Options object first;
        /// until then this is null.
        /// </summary>
        Options option;
        /// <summary>
        /// Shared player controller, obtained once at construction and used here to read whether
        /// Active Directory was detected.
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.AXPlayerController axPlayerController = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance();

        #region TestConnectionProcess
        /// <summary>
        /// Closed generic task process with TestConnectionResult as its result type; it carries the
        /// running and cancel state used by the toggle command and adds no members of its own.
        /// </summary>
        public class TestConnectionProcess : IXVELIO.ProgramPattern.Tasks.TaskProcess<TestConnectionResult>
        {
        }
        #endregion

        #region TestConnectionResult
        /// <summary>
        /// Result type for the connection test; TestConnection sets its status to Ready only when
        /// the connection attempt finishes without a cancellation request.
        /// </summary>
        public class TestConnectionResult : IXVELIO.ProgramPattern.Tasks.TaskResult
        {
        }

        #endregion

        #region INotifyPropertyChanged members

        /// <summary>
        /// The attribute targets the event's backing field, so serializing the control leaves the
        /// subscriber list out.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property; with no subscribers, nothing happens.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        TestConnectionProcess _testConnectionProcess;
        /// <summary>
        /// Process that tracks the current connection test; the setter compares values with
        /// object.Equals and notifies only when a different instance is assigned.
        /// </summary>
        public TestConnectionProcess testConnectionProcess
        {
            get
            {
                return _testConnectionProcess;
            }
            set
            {
                if (object.Equals(_testConnectionProcess, value))
                    return;

                _testConnectionProcess = value;
                OnPropertyChanged("testConnectionProcess");
            }
        }

        #endregion

        /// <summary>
        /// The test process is created first, so both commands always have a non-null process to
        /// query or cancel. DataContext tracking, the two command bindings and the Loaded hook are
        /// then wired before InitializeComponent.
        /// </summary>
        public ServerSettings()
        {
            testConnectionProcess = new TestConnectionProcess();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(Annotations_DataContextChanged);

            //Commands
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    ServerSettings.Commands.ToggleTestConnection,
                    this.ToggleTestConnection_Executed,
                    this.ToggleTestConnection_CanExecute
                    ));

            //Commands
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    ServerSettings.Commands.CheckAutoLoginCustomerID,
                    this.CheckAutoLoginCustomerID_Executed,
                    this.CheckAutoLoginCustomerID_CanExecute
                    ));

            this.Loaded += Load_Loaded;

            InitializeComponent();
        }

        /// <summary>
        /// Once the control sits in a window, subscribes to that window's Closing event through
        /// WeakEventManager, so the window holds no strong reference to this control; when there is
        /// no host window, nothing is subscribed.
        /// </summary>
        private void Load_Loaded(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(this);
            if (win == null) return;
            WeakEventManager<Window, System.ComponentModel.CancelEventArgs>
                .AddHandler(win, "Closing", Win_Closing);
        }

        /// <summary>
        /// Requests cancellation of any connection test in progress when the host window closes.
        /// </summary>
        private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            testConnectionProcess.Cancel();
        }

        private void ToggleTestConnection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Works as a start/stop toggle: while a test is running, the command cancels it and
        /// returns; otherwise it starts a new test and awaits it. ConfigureAwait(false) lets the
        /// continuation run off the UI thread, and nothing after the await touches the UI.
        /// </summary>
        private async void ToggleTestConnection_Executed(object sender,
                                                         ExecutedRoutedEventArgs e)
        {
            if (testConnectionProcess.isRunning)
            {
                testConnectionProcess.Cancel();
                return;
            }

            await TestConnectionAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        private void CheckAutoLoginCustomerID_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Validates the auto-login customer ID from the annotations and reports the outcome in a
        /// message box, shown only in GUI mode. INVALID and EXPIRED return early, OK shows a
        /// success message, and CANNOT_GET_STATUS is checked separately afterwards. Every exception
        /// from the check, whether database, I/O, unrecognised-Pgl or any other, ends in the same
        /// cannot-connect message, so none propagates out of the command.
        /// </summary>
        private void CheckAutoLoginCustomerID_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var annotations = this.option.appSettings.annotations;

                string projectLicense = null;
                string checkCustomerID = annotations.AutoLoginCustomerID;
                // projectLicense receives the license string, but this handler only acts on the
                // returned status.
                Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS r = CheckCustomerID(checkCustomerID, out projectLicense);
                if (r == Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS.INVALID)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                        System.Windows.MessageBox.Show(Strings.InvalidCustomerID, Config.ProductName,
                                                    MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }
                else if (r == Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS.EXPIRED)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                        System.Windows.MessageBox.Show(Strings.CustomerIDNoLongerValid, Config.ProductName,
                                                    MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }
                else if (r == Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS.OK)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                        System.Windows.MessageBox.Show(Strings.AutoLoginCustomerIDIsValid, Config.ProductName,
                                                    MessageBoxButton.OK, MessageBoxImage.None);
                }

                if (r == Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS.CANNOT_GET_STATUS)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                        System.Windows.MessageBox.Show(Strings.CannotGetCustomerIDDetailsFromServer, Config.ProductName,
                                                    MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
            catch (NpgsqlException)
            {
                if (AXPlayerController.Instance().isGUIMode())
                    System.Windows.MessageBox.Show(Strings.CannotConnectToDB, Config.ProductName,
                                                MessageBoxButton.OK, MessageBoxImage.None);
            }
            catch (System.IO.IOException)
            {
                if (AXPlayerController.Instance().isGUIMode())
                    System.Windows.MessageBox.Show(Strings.CannotConnectToDB, Config.ProductName,
                                                MessageBoxButton.OK, MessageBoxImage.None);
            }
            catch (UnrecognisedPglException)
            {
                if (AXPlayerController.Instance().isGUIMode())
                    System.Windows.MessageBox.Show(Strings.CannotConnectToDB, Config.ProductName,
                                                MessageBoxButton.OK, MessageBoxImage.None);
            }
            catch (Exception)
            {
                if (AXPlayerController.Instance().isGUIMode())
                    System.Windows.MessageBox.Show(Strings.CannotConnectToDB, Config.ProductName,
                                                MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        // check the status of the given CustomerID in the database
        private Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS CheckCustomerID(string sCustomerID, out string sProjectLicense)
        {
            // Connection details come from the cloud settings when cloud login is on; otherwise
            // they come from the annotations, with the stored password decrypted. TestConnection
            // repeats this same selection.
            string sIPAddress = null;
            string sport = null;
            string sUser = null;
            string epwd = null;
            if (this.option.appSettings.login.CloudLogIn)
                cPostGresDatabase.GetCloudDatabaseConnectionSetting(ref sIPAddress, ref sport, ref sUser, ref epwd);
            else
            {
                AppSettings.Annotations omsAnn = this.option.appSettings.annotations;
                sIPAddress = omsAnn.IPAddress;
                sport = omsAnn.portNumber.ToString();
                sUser = omsAnn.userID;
                epwd = (new StringCrypt()).Decrypt(omsAnn.encryptedPassword);
            }

            cPostGresDatabase database = new cPostGresDatabase(sIPAddress, sport, sUser, epwd,
                                                                false, false);
            // Passed by reference into GetLicenseFromCustomerID; its value is not read afterwards
            // in this method.
            bool bLicenseNotReceivedFromServer = false;
            //1st check, check for trial license
            Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS status =
                Code.MainPlayer.Data.Annotations.GetLicenseFromCustomerID(null, "", sCustomerID, database,
                                                        CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString,
                                                        CommonControls.Code.MainPlayer.ApplicationSettings.Config.LicenseConfig.AppVersion,
                                                        ref bLicenseNotReceivedFromServer, out sProjectLicense);
            // INVALID and EXPIRED return before any license parsing, so the date boxes keep their
            // previous text in those cases. OK and the other statuses go on to decrypt and parse
            // the returned license.
            if (status == Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS.INVALID || status == Code.MainPlayer.Data.Annotations.CUSTOMERID_STATUS.EXPIRED)
                return status;

            // The license string returned through sProjectLicense is decrypted as a trial license
            // and parsed with an empty second argument, the configured app version and the app
            // type. The parsed details feed the date fields.
            LicenseDetails ld = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(sProjectLicense),
                                                          "", CommonControls.Code.MainPlayer.ApplicationSettings.Config.LicenseConfig.AppVersion,
                                                          CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString);

            UpdateLicenseDates(ld);

            return status;
        }

        /// <summary>
        /// Shows the license start and end dates, stored in UTC, converted to local time and
        /// formatted for the current culture. A null license leaves both text boxes unchanged.
        /// </summary>
        private void UpdateLicenseDates(LicenseDetails licDetails)
        {
            if (licDetails != null)
            {
                DateTime dtUTCStartDate = licDetails.dtUTCStartDate;
                tbStartDate.Text = dtUTCStartDate.ToLocalTime().ToStringForCurrentCultureInfo();

                DateTime dtUTCEndDate = licDetails.dtUTCEndDate;
                tbEndDate.Text = dtUTCEndDate.ToLocalTime().ToStringForCurrentCultureInfo();
            }
        }

        /// <summary>
        /// Re-reads the DataContext on every change; a DataContext that is not an Options object
        /// sets option to null.
        /// </summary>
        void Annotations_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.option = this.DataContext as Options;
        }

        /// <summary>
        /// Starts a test through the process wrapper, passing a local function that receives the
        /// process and its cancellation token.
        /// </summary>
        public System.Threading.Tasks.Task<TestConnectionResult> TestConnectionAsync()
        {
            return this.testConnectionProcess.WrapperForAsyncTask(RunTestConnectionAsync);

            //the process object will determine the result of TestConnectionAsync()
            //basing on the actual cancellation request
            async Task<TestConnectionResult> RunTestConnectionAsync(IXVELIO.ProgramPattern.Tasks.TaskProcess<TestConnectionResult> process,
                                                                    CancellationToken cancelToken)
            {
                TestConnectionResult r = await TestConnectionAsync(cancelToken).ConfigureAwait(false);
                // The result is stored as the process's lastResult only when IsCallingCancelToken
                // returns true for this token; the result is returned either way.
                if (process.IsCallingCancelToken(cancelToken))
                {
                    process.lastResult = r;
                }

                return r;
            }
        }

        /// <summary>
        /// Runs the blocking TestConnection on a thread pool thread so the UI thread stays
        /// responsive. The token is captured by the lambda rather than passed to Task.Run, so
        /// cancellation is observed only inside TestConnection.
        /// </summary>
        Task<TestConnectionResult> TestConnectionAsync(System.Threading.CancellationToken cancelToken)
        {
            Func<TestConnectionResult> workFunc = () => TestConnection(cancelToken);

            return Task.Run(workFunc);
        }

        /// <summary>
        /// Wraps the test in an action that fills a TestConnectionResult and hands it to
        /// TaskHelper.WrapperForTaskResult with a null initial result. The action reads option from
        /// the background thread, builds a database object with the chosen settings and closes it
        /// straight away.
        /// </summary>
        TestConnectionResult TestConnection(CancellationToken cancelToken)
        {
            Action<TestConnectionResult> m = (rs) =>
            {
                string sIPAddress = null;
                string sport = null;
                string sUser = null;
                string epwd = null;
                if (this.option.appSettings.login.CloudLogIn)
                    cPostGresDatabase.GetCloudDatabaseConnectionSetting(ref sIPAddress, ref sport, ref sUser, ref epwd);
                else
                {
                    AppSettings.Annotations omsAnn = this.option.appSettings.annotations;
                    sIPAddress = omsAnn.IPAddress;
                    sport = omsAnn.portNumber.ToString();
                    sUser = omsAnn.userID;
                    epwd = (new StringCrypt()).Decrypt(omsAnn.encryptedPassword);
                }

                using (cPostGresDatabase ItemDatabase = new cPostGresDatabase(sIPAddress, sport, sUser, epwd,
                                                                              false, false))
                {
                    //test connection only
                    ItemDatabase.CloseConnection();
                }
                // Cancellation is checked only after the connection attempt finishes, so a cancel
                // during a slow connect takes effect when that attempt returns. Ready is set only
                // when no cancellation was requested.
                cancelToken.ThrowIfCancellationRequested();

                rs.status = IXVELIO.ProgramPattern.Tasks.TaskResult.Status.Ready;
            };

            return IXVELIO.ProgramPattern.Tasks.TaskHelper
                        .WrapperForTaskResult<TestConnectionResult>(action: m,
                                                                    result: null);
        }

        /// <summary>
        /// Shows the validity-period panel only when the box is checked; an unchecked or
        /// indeterminate box (IsChecked false or null) collapses it.
        /// </summary>
        private void chkObtainLicenseFromServer_Click(object sender, RoutedEventArgs e)
        {
            if (chkObtainLicenseFromServer.IsChecked == true)
            {
                stackValidityPeriod.Visibility = Visibility.Visible;
            }
            else
                stackValidityPeriod.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Lets the user pick a .dbs file and imports it into the current annotations. Returns true
        /// only when the importer returns a non-null settings object. A cancelled dialog or a null
        /// result returns false silently, and any exception shows the invalid-file message and
        /// returns false.
        /// </summary>
        public bool ImportDBSettings()
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.DefaultExt = ".dbs";
            dlg.Filter = "Database settings file (.dbs)|*.dbs";
            if (dlg.ShowDialogWithoutException() == true)
            {
                string filename = dlg.FileName;
                try
                {
                    var annotations = this.option.appSettings.annotations;
                    var serverSettings = 
                        CommonControls.Code.MainPlayer.ApplicationSettings.ServerSettings.ImportServerSettingsDBSFile(filename, annotations);
                    if (serverSettings != null)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                            System.Windows.MessageBox.Show(Strings.DBSettingsImported, Config.ProductName,
                                                        MessageBoxButton.OK, MessageBoxImage.None);
                        return true;
                    }
                }
                catch
                {
                    if (AXPlayerController.Instance().isGUIMode())
                        System.Windows.MessageBox.Show(Strings.InvalidDBSettingsFile, Config.ProductName,
                                                        MessageBoxButton.OK, MessageBoxImage.None);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds server settings from the annotations, with the stored password decrypted, and
        /// encrypts them as one string. It then creates the directory of the server-settings path
        /// if needed, writes the encrypted text there, and updates the general-settings JSON so
        /// that auto-login through Active Directory is switched on.
        /// </summary>
        private void buttonGenerateImportFiles_Click(object sender, RoutedEventArgs e)
        {
            var annotations = this.option.appSettings.annotations;

            AppSettings.Annotations item = annotations;
            IrisServer.ServerSettingsHelper.ServerSettings serverSettings = new IrisServer.ServerSettingsHelper.ServerSettings();
            serverSettings.IPAddress = item.IPAddress;
            serverSettings.Port = item.portNumber;
            serverSettings.User = item.userID;
            StringCrypt crypt = new StringCrypt();
            serverSettings.Password = crypt.Decrypt(item.encryptedPassword);
            string encryptedServerSettings = IrisServer.ServerSettingsHelper.EncryptServerSettings(serverSettings);
            try
            {
                string persistentServerSettingsFilePath = Config.Paths.IrisAutoImportServerSettings.IMPORT_PERSISTENT_SERVER_SETTINGS_FROM_FOLDER;
                string persistentGeneralSettingsFilePath = Config.Paths.IrisAutoImportServerSettings.IMPORT_PERSISTENT_GENERAL_SETTINGS_FROM_FOLDER;
                string persistentSettingsDirectory = System.IO.Path.GetDirectoryName(persistentServerSettingsFilePath);
                if (!string.IsNullOrWhiteSpace(persistentSettingsDirectory))
                {
                    Directory.CreateDirectory(persistentSettingsDirectory);
                }

                System.IO.File.WriteAllText(persistentServerSettingsFilePath, encryptedServerSettings);
                UpdateOrCreatePersistentSettingsFile(persistentGeneralSettingsFilePath);
                // The success message gains an extra note when the controller has not detected
                // Active Directory. Errors from writing are shown with the exception's message
                // without checking GUI mode.
                if (AXPlayerController.Instance().isGUIMode())
                {
                    string sMsg = Strings.SaveDropFolderFilesSucceeded;
                    if (!this.axPlayerController.annotations.ActiveDirectoryDetected)
                    {
                        sMsg = sMsg + " " + Strings.ADNotAffectedUntilSwitchedOn;
                    }
                    System.Windows.MessageBox.Show(sMsg, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads the existing JSON, or a default, and sets every AutoLoginActiveDirectory key at
        /// any depth to true. When no such key was found, it adds one at the top level, then writes
        /// the file back indented. Example: {"a":1} has no match, so the file becomes
        /// {"a":1,"AutoLoginActiveDirectory":true}.
        /// </summary>
        private static void UpdateOrCreatePersistentSettingsFile(string persistentSettingsFilePath)
        {
            dynamic root = LoadPersistentSettingsRoot(persistentSettingsFilePath);
            if (UpdateAutoLoginActiveDirectoryReferences(root) == 0)
            {
                IDictionary<string, object> rootDictionary = root as IDictionary<string, object>;
                if (rootDictionary != null)
                {
                    rootDictionary["AutoLoginActiveDirectory"] = true;
                }
            }

            string jsonContent = JsonConvert.SerializeObject(root, Formatting.Indented);
            System.IO.File.WriteAllText(persistentSettingsFilePath, jsonContent);
        }

        /// <summary>
        /// Falls back to a default root holding only AutoLoginActiveDirectory = true when the file
        /// is missing or blank, does not parse as a JSON object, or deserializes to null.
        /// ExpandoObjectConverter turns nested objects into ExpandoObjects and arrays into lists,
        /// which the recursive updater walks as dictionaries and IList.
        /// </summary>
        private static dynamic LoadPersistentSettingsRoot(string persistentSettingsFilePath)
        {
            if (!System.IO.File.Exists(persistentSettingsFilePath))
            {
                return CreateDefaultPersistentSettingsRoot();
            }

            string jsonContent = System.IO.File.ReadAllText(persistentSettingsFilePath);
            if (string.IsNullOrWhiteSpace(jsonContent))
            {
                return CreateDefaultPersistentSettingsRoot();
            }

            try
            {
                var deserializeSettings = new JsonSerializerSettings
                {
                    Converters = { new ExpandoObjectConverter() }
                };
                dynamic deserializedObject = JsonConvert.DeserializeObject<ExpandoObject>(jsonContent, deserializeSettings);
                return deserializedObject ?? CreateDefaultPersistentSettingsRoot();
            }
            catch
            {
                return CreateDefaultPersistentSettingsRoot();
            }
        }

        /// <summary>
        /// Returns a plain Dictionary rather than an ExpandoObject; callers use it only through
        /// IDictionary and JSON serialization, and both accept it.
        /// </summary>
        private static IDictionary<string, object> CreateDefaultPersistentSettingsRoot()
        {
            return new Dictionary<string, object>
            {
                ["AutoLoginActiveDirectory"] = true
            };
        }

        /// <summary>
        /// Walks a deserialized JSON tree depth-first, counting keys that match
        /// AutoLoginActiveDirectory case-insensitively and setting each one to true whatever its
        /// previous value. Values that are neither dictionaries nor lists, such as strings and
        /// numbers, count zero. Example:
        /// {"x":{"autologinactivedirectory":false},"AutoLoginActiveDirectory":"no"} returns 2, with
        /// both values set to true and the key casing kept.
        /// </summary>
        private static int UpdateAutoLoginActiveDirectoryReferences(object node)
        {
            int updateCount = 0;

            IDictionary<string, object> dictionary = node as IDictionary<string, object>;
            if (dictionary != null)
            {
                // Iterates over a copy of the keys because values are assigned during the loop,
                // which would otherwise change the collection being enumerated.
                foreach (string key in new List<string>(dictionary.Keys))
                {
                    if (string.Equals(key, "AutoLoginActiveDirectory", StringComparison.OrdinalIgnoreCase))
                    {
                        dictionary[key] = true;
                        updateCount++;
                    }

                    // Recurses into the value after any assignment; a value just set to true is a
                    // bool and adds nothing.
                    updateCount += UpdateAutoLoginActiveDirectoryReferences(dictionary[key]);
                }
            }
            else
            {
                IList list = node as IList;
                if (list != null)
                {
                    foreach (object item in list)
                    {
                        updateCount += UpdateAutoLoginActiveDirectoryReferences(item);
                    }
                }
            }

            return updateCount;
        }

        /// <summary>
        /// The import result is ignored here; ImportDBSettings already shows its own messages in
        /// GUI mode.
        /// </summary>
        private void buttonImportSettings_Click(object sender, RoutedEventArgs e)
        {
            ImportDBSettings();
        }

        // Securely store password when the user types it
        private void IrisAdminServer_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Cast the sender to the PasswordBox control
            var passwordBox = sender as System.Windows.Controls.PasswordBox;
            if (passwordBox == null) return;

            // The DataContext of the PasswordBox is HardwareLicenseFromServer
            var credentials = passwordBox.DataContext as AppSettings.Annotations.HardwareLicenseFromServer;
            if (credentials == null) return;

            // Use the new method to securely store the password
            credentials.SetEncryptedPassword(passwordBox.Password);
        }
    }
}
