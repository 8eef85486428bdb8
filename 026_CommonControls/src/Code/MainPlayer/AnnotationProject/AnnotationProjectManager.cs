/*
 * Acts as the shared hub for the annotation-project side of the player: it exposes login, license
 * and database-connection state read from the AXPlayerController's annotations object, holds one
 * instance of each project sub-manager, and runs database work through DoAction. Changes in the
 * annotations object arrive in Annotations_PropertyChanged and are re-raised under this object's
 * own property names, so bound views refresh. A raised IsLogin in turn reloads the system GUID and
 * the feature set, and on logout it resets the database singleton and the Npgsql pools. The system
 * GUID read at login is what GetIDwithSystemGUID appends to ids and ParseIDfromIDwithSystemGUID
 * checks, so both need a login first. DoAction and the DoActionWithTransaction overloads run an
 * action on the UI dispatcher, optionally inside a transaction that commits only on an error-free
 * OKAY result, and route exceptions to callbacks.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.AnnotationProject.API;
using CommonControls.Code.MainPlayer.AnnotationProject.DocumentViewer;
using CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
using CommonControls.Code.MainPlayer.AnnotationProject.Users;
using static CommonControls.Code.MainPlayer.ApplicationSettings.Config;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using IrisLicenseGenerator;
using Npgsql;
using IXVELIO.Database;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    /// <summary>
    /// Login, license, connection and project-open properties are computed on each access from
    /// axPlayerController.annotations and the license library; only systemInformation, the
    /// controller reference and the sub-managers are stored.
    /// </summary>
    public class AnnotationProjectManager : Singleton<AnnotationProjectManager>, INotifyPropertyChanged
    {
        /// <summary>
        /// Give out ToSelect event for docking layout
        /// </summary>
        public class ToSelectProjectEventArgs : EventArgs
        {
            public int projectID;
            public int workspaceID;
        }
        public event EventHandler<ToSelectProjectEventArgs> ToSelectProjectEvent;
        /// <summary>
        /// Raises ToSelectProjectEvent synchronously on the caller's thread; with no subscriber the
        /// request is silently dropped.
        /// </summary>
        public void ToSelectProject(int projectID, int workspaceID)
        {
            if (ToSelectProjectEvent != null)
                ToSelectProjectEvent(this, new ToSelectProjectEventArgs() { projectID = projectID, workspaceID = workspaceID });
        }


        #region DP - define properties
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Besides feeding bindings, this event is also handled by the class itself in
        /// AnnotationProjectManager_PropertyChanged, so raising "IsLogin" here triggers database
        /// and feature side effects, not only UI updates.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        SystemInformation _systemInformation;
        public SystemInformation systemInformation
        {
            get
            {
                return _systemInformation;
            }
            set
            {
                // The Equals check skips the event when the same value is assigned again;
                // SystemInformation does not override Equals, so every newly built instance counts
                // as a change.
                if (Equals(_systemInformation, value))
                {
                    return;
                }
                _systemInformation = value;
                OnPropertyChanged("systemInformation");
            }
        }
        /// <summary>
        /// return null if not login
        /// </summary>
        public IrisUser loggedInUser
        {
            get
            {
                // The null-conditional makes this null both when no user is logged in and when the
                // controller has no annotations object.
                return axPlayerController.annotations?.loggedInUser;
            }
        }

        public IrisUser autoLoggedInUser
        {
            get
            {
                return axPlayerController.annotations?.AutoLoggedInUser;
            }
        }

        public cPostGresDatabase dbAndIsLogin
        {
            get
            {
                // Hands out the shared database only when the annotations connection is open and a
                // user is logged in; if either condition fails it returns null, which
                // LoadSystemInformation treats as not ready.
                if (!axPlayerController.annotations.CurrentConnectionOpen)
                {
                    return null;
                }
                else if (IsLogin)
                {
                    return db;
                }
                else
                {
                    return null;
                }
            }
        }

        bool _islogin;
        public bool IsLoginDialogClosed
        {
            get { return _islogin; }
        }

        public bool IsLogin
        {
            get
            {
                return loggedInUser != null;
            }
        }

        private LicenseDetails CurrentLoggedInUserLicense
        {
            get
            {
                if (loggedInUser == null)
                {
                    return null;
                }

                // Rebuilt on every access with no caching: the user's stored license string is
                // decrypted, then parsed against the user name, application version and license
                // app type.
                return LicenseGenerator.ParseLicense(
                                LicenseGenerator.DecryptTrialLicense(loggedInUser.license),
                                loggedInUser.userName,
                                LicenseConfig.AppVersion,
                                ProductInfo.LicAppTypeInString);
            }
        }

        /// <summary>
        /// Not accurate until login reached postgres server.
        /// </summary>
        public bool IsLoginAndHasProperLicense
        {
            get
            {
                // A license counts only when it has started and has not expired; no user, or a
                // null parse result, fails the check.
                var licenseDetails = CurrentLoggedInUserLicense;
                if (licenseDetails == null)
                {
                    return false;
                }

                if (LicenseGenerator.LicenseExpired(licenseDetails))
                {
                    return false;
                }

                if (!LicenseGenerator.LicenseStarted(licenseDetails))
                {
                    return false;
                }

                return true;
            }
        }

        public LicenseStatus CurrentLoggedInLicenseStatus
        {
            get
            {
                // A fresh status has hasValidLicense false and licenseDaysLeft null, so a
                // logged-out user or a null license yields licenseNoticeType Expired.
                var status = new LicenseStatus();

                if (loggedInUser == null)
                {
                    return status;
                }

                var licenseDetails = CurrentLoggedInUserLicense;
                if (licenseDetails == null)
                {
                    return status;
                }

                if (!LicenseGenerator.LicenseExpired(licenseDetails) && LicenseGenerator.LicenseStarted(licenseDetails))
                {
                    status.hasValidLicense = true;
                }

                // Days left are filled in even when the license is not valid, so the count is
                // available for an expired or not-yet-started license too.
                status.licenseDaysLeft = LicenseGenerator.DaysTillLicenseExpiry(licenseDetails);

                return status;
            }
        }

        public bool HasValidLicense
        {
            get
            {
                // Runs the same three checks as IsLoginAndHasProperLicense, and also reads the
                // license afresh.
                var licenseDetails = CurrentLoggedInUserLicense;
                if (licenseDetails == null)
                {
                    return false;
                }

                if (LicenseGenerator.LicenseExpired(licenseDetails))
                {
                    return false;
                }

                if (!LicenseGenerator.LicenseStarted(licenseDetails))
                {
                    return false;
                }

                return true;
            }
        }

        public bool ProjectOpened
        {
            get
            {
                // A project counts as open only for a licensed user, so an unlicensed session
                // reports false even when annotations still holds a currentProject.
                if (!IsLoginAndHasProperLicense)
                {
                    return false;
                }
                else if (axPlayerController.annotations.currentProject == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
                
            }
        }

        public bool IsConnected
        {
            get
            {
                if (!IsLogin)
                {
                    return false;
                }
                else
                {
                    return axPlayerController.annotations.DBConnectionEstablished;
                }
            }
        }

        public DBCredentials DBCredentials
        {
            get
            {
                // GetDBConnection fills the four strings by ref from the stored connection
                // settings.
                string ip = "", port = "", username = "", password = "";
                cPostGresDatabase.GetDBConnection(ref ip, ref port, ref username, ref password);

                int? intPort = null;
                int parsedPort = -1;
                // A port string that does not parse, such as "" or "abc", leaves portNo null
                // rather than -1; "5432" becomes 5432.
                if (Int32.TryParse(port, out parsedPort))
                {
                    intPort = parsedPort;
                }

                DBCredentials credentials = new DBCredentials()
                {
                    IPaddress = ip,
                    portNo = intPort,
                    username = username,
                    password = password
                };

                return credentials;
            }
        }

        public cPostGresDatabase db
        {
            // Calls cPostGresDatabase.Instance() on each access instead of caching, so the object
            // returned after the logout Reset comes from a new Instance() call.
            get { return cPostGresDatabase.Instance(); }
        }

        /// <summary>
        /// Builds a separate database object from the same stored settings, independent of the
        /// shared one, and returns it to the caller; if the constructor throws, the result is null
        /// and callers must check for that.
        /// </summary>
        public cPostGresDatabase getDbNewInstance()
        {
            string ip = "", port = "", username = "", password = "";
            cPostGresDatabase.GetDBConnection(ref ip, ref port, ref username, ref password);

            try
            {
                cPostGresDatabase dbnew = new cPostGresDatabase(ip, port, username, password, false, false);
                return dbnew;
            }
            catch (Exception) { }

            return null;
        }

        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController
        {
            get
            {
                // Fetched lazily, so the first read of any login or project property pulls in the
                // controller singleton.
                if (_axPlayerController == null)
                {
                    _axPlayerController = AXPlayerController.Instance();
                }
                return _axPlayerController;
            }
            set
            {
                if (Equals(_axPlayerController, value))
                {
                    return;
                }
                // Replacing the controller changes where every derived login, license and project
                // property reads from, so all their names are raised; the annotations subscription
                // made in the constructor stays on the object it was first attached to.
                _axPlayerController = value;

                OnPropertyChanged("loggedInUser");
                OnPropertyChanged("IsLogin");
                OnPropertyChanged("dbAndIsLogin");
                OnPropertyChanged("IsConnected");
                OnPropertyChanged("CurrentLoggedInUserLicense");
                OnPropertyChanged("IsLoginAndHasProperLicense");
                OnPropertyChanged("ProjectOpened");
                OnPropertyChanged("CurrentLoggedInLicenseStatus");
                OnPropertyChanged("HasValidLicense");

                OnPropertyChanged("autoLoggedInUser");

                OnPropertyChanged("axPlayerController");
            }
        }

        WorkspaceManager _workspaceManager;
        /// <summary>
        /// This and the sub-manager properties below all follow one pattern: each is assigned once
        /// in the constructor with this manager passed in, and raises a change only when a
        /// different reference is assigned.
        /// </summary>
        public WorkspaceManager workspaceManager
        {
            get
            {
                return _workspaceManager;
            }
            set
            {
                if (Equals(_workspaceManager, value))
                {
                    return;
                }
                _workspaceManager = value;
                OnPropertyChanged("workspaceManager");
            }
        }

        ProjectsManager _projectManager;
        public ProjectsManager projectManager
        {
            get
            {
                return _projectManager;
            }
            set
            {
                if (Equals(_projectManager, value))
                {
                    return;
                }
                _projectManager = value;
                OnPropertyChanged("projectManager");
            }
        }

        MetadataTemplateManager _metadataTemplateManager;
        public MetadataTemplateManager metadataTemplateManager
        {
            get
            {
                return _metadataTemplateManager;
            }
            set
            {
                if (Equals(_metadataTemplateManager, value))
                {
                    return;
                }
                _metadataTemplateManager = value;
                OnPropertyChanged("metadataTemplateManager");
            }
        }

        DockingLayoutManager _dockingLayoutManager;
        public DockingLayoutManager dockingLayoutManager
        {
            get
            {
                return _dockingLayoutManager;
            }
            set
            {
                if (Equals(_dockingLayoutManager, value))
                {
                    return;
                }
                _dockingLayoutManager = value;
                OnPropertyChanged("dockingLayoutManager");
            }
        }

        EnvironmentProfileManager _environmentProfileManager;
        public EnvironmentProfileManager environmentProfileManager
        {
            get
            {
                return _environmentProfileManager;
            }
            set
            {
                if (Equals(_environmentProfileManager, value))
                {
                    return;
                }
                _environmentProfileManager = value;
                OnPropertyChanged("environmentProfileManager");
            }
        }

        ProjectWorklistManager _projectWorklistManager;
        public ProjectWorklistManager projectWorklistManager
        {
            get
            {
                return _projectWorklistManager;
            }
            set
            {
                if (Equals(_projectWorklistManager, value))
                {
                    return;
                }
                _projectWorklistManager = value;
                OnPropertyChanged("projectWorklistManager");
            }
        }

        QCReportManager _qcReportManager;
        public QCReportManager qcReportManager
        {
            get
            {
                return _qcReportManager;
            }
            set
            {
                if (Equals(_qcReportManager, value))
                {
                    return;
                }
                _qcReportManager = value;
                OnPropertyChanged("qcReportManager");
            }
        }

        UsersSettingsManager _usersSettingsManager;
        public UsersSettingsManager usersSettingsManager
        {
            get
            {
                return _usersSettingsManager;
            }
            set
            {
                if (Equals(_usersSettingsManager, value))
                {
                    return;
                }
                _usersSettingsManager = value;
                OnPropertyChanged("usersSettingsManager");
            }
        }

        APIManager _apiManager;
        public APIManager apiManager
        {
            get
            {
                return _apiManager;
            }
            set
            {
                if (Equals(_apiManager, value))
                {
                    return;
                }
                _apiManager = value;
                OnPropertyChanged("apiManager");
            }
        }

        DocumentViewerManager _documentViewerManager;
        public DocumentViewerManager documentViewerManager
        {
            get
            {
                return _documentViewerManager;
            }
            set
            {
                if (Equals(_documentViewerManager, value))
                {
                    return;
                }
                _documentViewerManager = value;
                OnPropertyChanged("documentViewerManager");
            }
        }

        QCResultManager.QCResultManager _qcResultManager;
        public QCResultManager.QCResultManager qcResultManager    
        {
            get
            {
                return _qcResultManager;
            }
            set
            {
                if (Equals(_qcResultManager, value))
                {
                    return;
                }
                _qcResultManager = value;
                OnPropertyChanged("qcResultManager");
            }
        }
        #region cons
        public AnnotationProjectManager()
        {
            // Subscribing to its own event first means the sub-manager assignments below already
            // pass through the handler, which ignores every name except IsLogin.
            this.PropertyChanged += AnnotationProjectManager_PropertyChanged;

            // Removing before adding keeps the handler from being attached twice to the same
            // annotations object; reading annotations here also forces the lazy axPlayerController
            // getter.
            axPlayerController.annotations.PropertyChanged -= Annotations_PropertyChanged;
            axPlayerController.annotations.PropertyChanged += Annotations_PropertyChanged;

            // Each sub-manager receives this instance while construction is still running, so a
            // sub-manager that reads a manager assigned later in this list from its own
            // constructor would get null; the order here sets what is available.
            workspaceManager = new WorkspaceManager(this);
            projectManager = new ProjectsManager(this);
            metadataTemplateManager = new MetadataTemplateManager(this);
            dockingLayoutManager = new DockingLayoutManager(this);
            usersSettingsManager = new UsersSettingsManager(this);
            environmentProfileManager = new EnvironmentProfileManager(this);
            projectWorklistManager = new ProjectWorklistManager(this);
            qcReportManager = new QCReportManager(this);
            apiManager = new APIManager(this);
            documentViewerManager = new DocumentViewerManager(this);
            qcResultManager = new QCResultManager.QCResultManager(this);
        }
        #endregion

        private void AnnotationProjectManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs whenever IsLogin is raised, including on every loggedInUser change forwarded
            // from annotations, not only on a real login or logout transition.
            if (e.PropertyName == "IsLogin")
            {
                // On login this reads the database GUID; on logout dbAndIsLogin is null, so
                // systemInformation is cleared to null.
                LoadSystemInformation();
                HandleUserGroupFeatures();

                if (!IsLogin)
                {
                    // On logout the shared database is reset and every Npgsql pool cleared;
                    // BeginInvoke queues this on the dispatcher so it runs after the current
                    // notification handling rather than inside it.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cPostGresDatabase.Reset();
                        NpgsqlConnection.ClearAllPools();
                    }));
                }
            }
        }

        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var annotations = axPlayerController.annotations;

            // Maps annotation property names onto this class's names; a loggedInUser change
            // re-raises IsLogin, which drives the login handler above, while
            // CurrentLoggedInLicenseStatus and HasValidLicense are not re-raised here.
            if (e.PropertyName == "loggedInUser")
            {
                OnPropertyChanged("loggedInUser");
                OnPropertyChanged("IsLogin");
                OnPropertyChanged("IsLoginAndHasProperLicense");
                OnPropertyChanged("dbAndIsLogin");
                OnPropertyChanged("IsConnected");
            }
            else if (e.PropertyName == "AutoLoggedInUser")
            {
                OnPropertyChanged("autoLoggedInUser");
            }
            else if (e.PropertyName == "DBConnectionEstablished")
            {
                OnPropertyChanged("IsConnected");
            }
            else if (e.PropertyName == "currentProject")
            {
                OnPropertyChanged("ProjectOpened");
            }
        }

        private void LoadSystemInformation()
        {
            cPostGresDatabase db = dbAndIsLogin;
            if (db == null)
            {
                systemInformation = null;
                return;
            }

            // The identifier comes from the "DBIdentifier" system row, column value1.
            var row = db.System_GetSystemInfo("DBIdentifier");
            SystemInformation _sysInfo = new SystemInformation();

            // With no such row, systemInformation becomes an object whose GUID fields are null,
            // not null itself.
            if (row != null)
            {
                _sysInfo.GUID = row["value1"].ToString();
                // For example "1a2b-3c4d" is stored as GUID and "1a2b3c4d" as GUID_stripped, the
                // form used in qualified ids.
                _sysInfo.GUID_stripped = _sysInfo.GUID.Replace("-", "");    // replace hypens
            }

            systemInformation = _sysInfo;
        }

        private void HandleUserGroupFeatures()
        {
            var featuresManager = FeaturesMgr.Instance;

            // Group members get the feature set stored with their user; everyone else, including
            // the state after logout, falls back to the product features.
            if (loggedInUser != null && loggedInUser.IsInGroup)
            {
                featuresManager.SetGroupFeatures(loggedInUser.features);
            }
            else
            {
                featuresManager.RollbackToProductFeatures();
            }
        }

        public class SystemInformation
        {
            public string GUID { get; set; }
            public string GUID_stripped { get; set; }
        }

        public class LicenseStatus : ObjectWithApplyDefaultValue
        {
            public enum LicenseNoticeType
            {
                None = 0,
                AboutToExpire,
                Expired
            }

            private bool _hasValidLicense;
            private double? _licenseDaysLeft;

            public bool hasValidLicense
            {
                get
                {
                    return _hasValidLicense;
                }
                set
                {
                    // licenseNoticeType is derived from both fields, so each setter raises it
                    // along with its own name.
                    if (this._hasValidLicense == value)
                    {
                        return;
                    }
                    this._hasValidLicense = value;
                    OnPropertyChanged("licenseNoticeType");
                    OnPropertyChanged("hasValidLicense");
                }
            }

            public double? licenseDaysLeft
            {
                get
                {
                    return _licenseDaysLeft;
                }
                set
                {
                    if (this._licenseDaysLeft == value)
                    {
                        return;
                    }
                    this._licenseDaysLeft = value;
                    OnPropertyChanged("licenseNoticeType");
                    OnPropertyChanged("licenseDaysLeft");
                }
            }

            public LicenseNoticeType licenseNoticeType
            {
                get
                {
                    // A license that is not valid is reported as Expired whatever its days left,
                    // which also covers one that has not started yet.
                    if (!hasValidLicense)
                    {
                        return LicenseNoticeType.Expired;
                    }

                    // With null days left the lifted comparison is false, giving None; a valid
                    // license with 10 or 14 days gives AboutToExpire, with 15 gives None.
                    if (licenseDaysLeft <= 14)
                    {
                        return LicenseNoticeType.AboutToExpire;
                    }

                    return LicenseNoticeType.None;
                }
            }
        }


        public const char SystemGUID_separator = '_';

        public string GetIDwithSystemGUID(long id)
        {
            // Builds a database-qualified id, such as 42 with stripped GUID "ab12" giving
            // "42_ab12"; the literal "_" matches SystemGUID_separator. systemInformation must
            // already be set by a login, or this access throws NullReferenceException.
            return id.ToString() + "_" + systemInformation.GUID_stripped;
        }

        public long? ParseIDfromIDwithSystemGUID(string id)
        {
            // Only exactly two parts are accepted: "42_ab12" yields 42 when ab12 is the current
            // stripped GUID, while "42", "1_2_3" or an id carrying another database's GUID yield
            // null. A non-numeric first part makes Convert.ToInt64 throw FormatException.
            var parts = id.Split(new char[] { SystemGUID_separator });
            if (parts.Length != 2)
            {
                return null;
            }

            string sysGUID = parts[1];
            var projManager = AnnotationProjectManager.Instance;

            if (sysGUID == projManager.systemInformation.GUID_stripped)
            {
                return Convert.ToInt64(parts[0]);
            }
            else
            {
                return null;
            }
        }

        public void ToggleUserTimeOutCheck(bool disable)
        {
            var annotations = axPlayerController.annotations;
            if (annotations == null)
            {
                return;
            }

            // Disabling only sets the flag; re-enabling resets the last-activity stamp before
            // clearing IgnoreUserTimeOut, so the check is never active while the old stamp is
            // still in place.
            if (disable)
            {
                annotations.IgnoreUserTimeOut = true;
            }
            else
            {
                CommonControls.Code.MainPlayer.Data.Annotations.ResetLastActivityTimeStamp();
                annotations.IgnoreUserTimeOut = false;
            }
        }

        #region DB related
        /// <summary>
        /// Passed to the action: db is the connection to use, and setting result to CANCEL makes
        /// DoAction roll back instead of commit.
        /// </summary>
        public class DBActionEvent
        {
            public enum ResultState
            {
                OKAY = 0,
                CANCEL = 1
            }
            public cPostGresDatabase db { get; set; }
            public ResultState result { get; set; }
        }
        public void DoActionWithTransaction(Action<DBActionEvent> action, Action<Exception> dbExceptionCallback = null, Action<Exception> dbExceptionDoReconnectionCallback = null, Action<Exception> dbExceptionIgnoreReconnectionCallback = null, Action<Exception> exceptionCallback = null, cPostGresDatabase db = null, bool showIsBusy = true)
        {
            // Same as DoAction with requireTransaction forced on.
            DoAction(action, dbExceptionCallback, dbExceptionDoReconnectionCallback, dbExceptionIgnoreReconnectionCallback, exceptionCallback, true, db, showIsBusy);
        }

        /// <summary>
        /// The form DockingLayoutManager calls. onException gets any exception of the action,
        /// database ones included, and faild runs after it; onCancel runs when the action ends
        /// with CANCEL; finallyCall and close run at the end. An exception that onException
        /// rethrows is shown in a message box when usePopupMsgBox is set, else it leaves this call.
        /// </summary>
        public void DoActionWithTransaction(Action<DBActionEvent> action, Action faild, Action finallyCall, Action onCancel, Action<Exception> onException, Action close, bool usePopupMsgBox)
        {
            // Captures an exception thrown by onException, so the remaining steps (faild,
            // onCancel, close) still run before that exception is surfaced.
            Exception rethrown = null;
            Action<Exception> onError = ex =>
            {
                try { onException?.Invoke(ex); }
                catch (Exception e) { rethrown = e; }
                faild?.Invoke();
            };
            var result = DBActionEvent.ResultState.OKAY;
            try
            {
                // onError is passed as both the database and the general callback, so DoAction
                // never builds its reconnection callback here and every exception type reaches
                // onException. result is copied only when the action returns normally, so a
                // throwing action leaves it OKAY and onCancel is skipped.
                DoAction(e => { action(e); result = e.result; }, onError, null, null, onError, true);
            }
            finally
            {
                // finallyCall runs even when DoAction itself throws, for example from Commit;
                // onCancel, close and the rethrow handling are then skipped.
                finallyCall?.Invoke();
            }
            if (result == DBActionEvent.ResultState.CANCEL)
                onCancel?.Invoke();
            close?.Invoke();
            if (rethrown != null)
            {
                if (!usePopupMsgBox)
                    throw rethrown;
                MessageBox.Show(rethrown.Message);
            }
        }

        public void DoAction(Action<DBActionEvent> action, Action<Exception> dbExceptionCallback = null, Action<Exception> dbExceptionDoReconnectionCallback = null, Action<Exception> dbExceptionIgnoreReconnectionCallback = null, Action<Exception> exceptionCallback = null, bool requireTransaction = false, cPostGresDatabase db = null, bool showIsBusy = true)
        {
            // Invoke is synchronous, so the action, the callbacks and the transaction all run on
            // the UI thread, and the caller blocks until they finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (db == null)
                {
                    db = this.db;
                }

                // Default callback: asks ReconnectOnDBException whether to reconnect and forwards
                // to the matching optional callback. A caller-supplied dbExceptionCallback
                // replaces this, leaving both reconnection callbacks unused.
                if (dbExceptionCallback == null)
                {
                    dbExceptionCallback = (db_ex) =>
                    {
                        if (cPostGresDatabase.ReconnectOnDBException(db_ex))
                        {
                            if (dbExceptionDoReconnectionCallback != null)
                            {
                                dbExceptionDoReconnectionCallback(db_ex);
                            }
                        }
                        else
                        {
                            if (dbExceptionIgnoreReconnectionCallback != null)
                            {
                                dbExceptionIgnoreReconnectionCallback(db_ex);
                            }
                        }
                    };
                }

                if (showIsBusy)
                    axPlayerController.isBusy = true;

                // noError becomes true only when the action returns with result OKAY; any
                // exception or a CANCEL result leaves it false and leads to rollback.
                bool noError = false;
                var dbActionEvent = new DBActionEvent() { db = db };
                try
                {
                    // When db is null the action still runs, only without a transaction.
                    if (requireTransaction && db != null)
                        db.BeginTransaction();
                    action(dbActionEvent);
                    if (dbActionEvent.result == DBActionEvent.ResultState.OKAY)
                        noError = true;
                }
                catch (NpgsqlException dbEx)
                {
                    // The busy flag is cleared before the callback, so callbacks already see
                    // isBusy false; finally clears it again.
                    if (showIsBusy)
                        axPlayerController.isBusy = false;
                    dbExceptionCallback(dbEx);
                }
                catch (IOException ioEx)
                {
                    if (showIsBusy)
                        axPlayerController.isBusy = false;
                    dbExceptionCallback(ioEx);
                }
                catch (UnrecognisedPglException ex)
                {
                    if (showIsBusy)
                        axPlayerController.isBusy = false;
                    dbExceptionCallback(ex);
                }
                catch (Exception ex)
                {
                    // Any other exception goes to exceptionCallback and is swallowed when that
                    // callback is null.
                    if (showIsBusy)
                        axPlayerController.isBusy = false;

                    if (exceptionCallback != null)
                    {
                        exceptionCallback(ex);
                    }
                }
                finally
                {
                    // Commits only on noError; a failing rollback is swallowed, but an exception
                    // from Commit is not caught and leaves DoAction through Dispatcher.Invoke.
                    if (requireTransaction && db != null)
                    {
                        if (noError)
                            db.Commit();
                        else
                        {
                            try { db.Rollback(); }
                            catch { }
                        }
                    }
                    if (showIsBusy)
                        axPlayerController.isBusy = false;
                }
            });
        }
        #endregion
    }
}
