/*
 * Shows which user groups a folder is shared with and keeps that view in step with the database.
 * Setting CurrentFolder loads the groups through axPlayerController.annotations and starts a
 * BackgroundWorker that repeatedly reads the folder's shared flag and group rows, applies any
 * differences on the UI thread and raises includedGroups. The add-groups button suspends that
 * poller, edits the folder in a modal folderGroupsSelector, copies the result back and raises
 * SetFolderShareEvent so the owner can persist it, then resumes polling. The poller is cancelled
 * when the folder changes or the logged-in user becomes null, and it is restarted after a database
 * reconnect.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer.Dialog;
using DatabaseCOM;
using Npgsql;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Transversing;
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.folderGroupsSelector;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for folderGroupsViewer.xaml
    /// </summary>
    public partial class folderGroupsViewer : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Payload of SetFolderShareEvent: the groups chosen in the selector, plus the ID and
        /// shared flag of the edited folder.
        /// </summary>
        public class UpdateFolderArgs : EventArgs
        {
            public ObservableCollection<Groups> groups;
            public int iFolderID;
            public bool bShared;
        }
        /// <summary>
        /// The setter also raises includedGroups and excludedGroups, because both getters are
        /// computed from this collection.
        /// </summary>
        public ObservableCollection<Groups> groups 
        {
            get
            {
                return m_groups;
            }
            set
            {
                if (object.Equals(m_groups, value))
                    return;
                m_groups = value;
                OnPropertyChanged("includedGroups");
                OnPropertyChanged("excludedGroups");
                OnPropertyChanged("groups");
            }
        }

        public event EventHandler<UpdateFolderArgs> SetFolderShareEvent;
        protected void OnSetFolderShare(UpdateFolderArgs args)
        {
            if (SetFolderShareEvent != null)
                SetFolderShareEvent(this, args);
        }
        /// <summary>
        /// The getter has side effects. For an unshared folder it clears IncludeGroup on every
        /// group and so returns an empty collection. For a shared folder with no included group it
        /// marks groups[0], so a shared folder lists at least one group. It returns null when
        /// groups is null or empty and needs CurrentFolder to be set whenever groups is non-empty.
        /// </summary>
        public ObservableCollection<Groups> includedGroups
        {
            get
            {
                if (groups != null && groups.Count > 0)
                {
                    if (!CurrentFolder.Shared)
                    {
                        foreach (Groups group in groups)
                        {
                            group.IncludeGroup = false;
                        }
                    }
                    //spins through groups to ensure at least one groups checked
                    //if not checked the first group (Everyone) is checked
                    else
                    {
                        if (groups.Where(x => x.IncludeGroup).Count() == 0 && !groups[0].IncludeGroup)
                            groups[0].IncludeGroup = true;
                    }
                    return groups.Where(x => x.IncludeGroup).ToObservableCollection();
                }
                return null;
            }
        }
        /// <summary>
        /// Reads IncludeGroup as it currently stands; the normalising done in includedGroups is not
        /// applied here.
        /// </summary>
        public ObservableCollection<Groups> excludedGroups
        {
            get
            {
                if (groups != null)
                    return groups.Where(x => !x.IncludeGroup).ToObservableCollection();

                return null;
            }

        }
        /// <summary>
        /// Joins the current culture's short date and short time patterns with a space; for en-US,
        /// "M/d/yyyy" and "h:mm tt" give "M/d/yyyy h:mm tt".
        /// </summary>
        public string DateTimeCurrentCultureFormatString { 
            get
            {
                InstanceManager manager = Singleton<InstanceManager>.Instance;
                return manager.currentCulture.DateTimeFormat.ShortDatePattern + " " + manager.currentCulture.DateTimeFormat.ShortTimePattern;
            } 
        }
        public FolderNode CurrentFolder
        {
            get { return m_CurrentFolder; }
            set
            {
                if (object.Equals(m_CurrentFolder, value))
                    return;
                
                // The folder is stored and announced before SetUpGroups reloads groups, and
                // includedGroups is raised afterwards so it is recomputed against the new folder.
                // Setting null leaves the old groups and poller in place.
                m_CurrentFolder = value;
                OnPropertyChanged("CurrentFolder");
                if (m_CurrentFolder != null)
                    SetUpGroups(m_CurrentFolder);
                OnPropertyChanged("includedGroups");
            }
        }



        
        //updates the group collection with the current list of groups and folder status
        public void SetUpGroups(FolderNode folderNode)
        {
            if(folderNode != null)
            {
                // The old poller is tied to the previous folder's ID, and
                // CreateGetFolderGroupsThread starts a worker only when the field is null, so
                // without this close no poller for the new folder would start.
                CloseGetFolderGroupsThread();
                groups = axPlayerController.annotations.GetFolderGroups(cPostGresDatabase.Instance(), folderNode.ID, folderNode.Shared);
                CreateGetFolderGroupsThread(folderNode);
            }
        }

        public event EventHandler<EventArgs> ExitEvent;
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
                ExitEvent(this, args);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the calling property's name, which is how
        /// ManageProjects, ManageUsers and axPlayerController raise their own notifications.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool ManageProjects
        {
            get
            {
                return m_bManageProjects;
            }
            set
            {
                if (m_bManageProjects != value)
                {
                    m_bManageProjects = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool ManageUsers
        {
            get
            {
                return m_bManageUsers;
            }
            set
            {
                if (m_bManageUsers != value)
                {
                    m_bManageUsers = value;
                    OnPropertyChanged();
                }
            }
        }


        public AXPlayerController axPlayerController
        {
            get
            {
                return m_axPlayerController;
            }
            set
            {
                if(!object.Equals(m_axPlayerController, value))
                {
                    m_axPlayerController = value;
                    OnPropertyChanged();
                }
            }
        }

        public folderGroupsViewer()
        {
            InitializeComponent();
            // Uses the controller's shared instance and listens for its reconnect and login
            // changes, which stop or restart the poller.
            axPlayerController = AXPlayerController.Instance(null, false, null);
            axPlayerController.annotations.ReconnectDBEvent += Annotations_ReconnectDBEvent;
            axPlayerController.annotations.PropertyChanged += Annotations_PropertyChanged;
        }

        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A logout (loggedInUser becoming null) stops polling; a later login does not restart
            // it here.
            if(e.PropertyName == "loggedInUser")
            {
                if(axPlayerController.annotations.loggedInUser == null)
                    CloseGetFolderGroupsThread();
            }
        }

        private void Annotations_ReconnectDBEvent(object sender, EventArgs e)
        {

            string szDBAddress = "";
            string szDBUserName = "";
            string szDBPassword = "";
            string szDatabase = "";
            cPostGresDatabase.GetDBConnection(ref szDBAddress, ref szDBUserName, ref szDBPassword, ref szDatabase);
            // The poller is recreated for the current folder, so the new worker builds a fresh
            // connection through SetThreadsDBConnections.
            CloseGetFolderGroupsThread();
            if(CurrentFolder != null)
            CreateGetFolderGroupsThread(CurrentFolder);

        }
        public void CheckUserAccess()
        {
            // Both flags are reset first, so with no logged-in user both management options stay
            // off.
            ManageUsers = false;
            ManageProjects = false;
            if (axPlayerController.annotations.loggedInUser != null)
            {
                ManageUsers = CreateUser.CanManageUsers(axPlayerController.annotations.loggedInUser.rights);
                ManageProjects = CreateUser.CanCreateProjects(axPlayerController.annotations.loggedInUser.rights);
            }

        }

        private void buttonAddGroups_Click(object sender, RoutedEventArgs e)
        {
            // Suspending first stops the poller from overwriting IncludeGroup while the user edits
            // in the selector; the call blocks until the worker acknowledges.
            SuspendGetFolderGroupsThread();
            folderGroupsSelector selectorWindow = new folderGroupsSelector();
            selectorWindow.Owner = this.FindParentWindow();
            selectorWindow.Initialise(CurrentFolder, groups);

            if (selectorWindow.ShowDialog() == true)
            {
                CurrentFolder = selectorWindow.CurrentFolder;
                groups = selectorWindow.groups;
                // The selector's groups are passed on to subscribers; this control does not save
                // them itself.
                OnSetFolderShare(new UpdateFolderArgs() { groups = selectorWindow.groups, bShared = CurrentFolder.Shared, iFolderID = CurrentFolder.ID });
                OnPropertyChanged("includedGroups");
            }
            // Polling resumes whether the dialog was accepted or cancelled.
            ResumeGetFolderGroupsThread();
        }

        private void CreateGetFolderGroupsThread(FolderNode folderNode)
        {
            // Only one worker runs at a time; if the field is already set, this call does nothing.
            if (backgroundWorkerGetFolderGroups == null)
            {
                backgroundWorkerGetFolderGroups = new System.ComponentModel.BackgroundWorker();
                backgroundWorkerGetFolderGroups.WorkerSupportsCancellation = true;
                backgroundWorkerGetFolderGroups.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorkerGetFolderGroups_DoWork);
                backgroundWorkerGetFolderGroups.RunWorkerAsync(folderNode);
            }
        }
        private void CloseGetFolderGroupsThread()
        {
            if (backgroundWorkerGetFolderGroups != null)
            {
                // CancelAsync only requests a stop. The field is cleared at once, so a new worker
                // can start while the old one finishes its current pass.
                backgroundWorkerGetFolderGroups.CancelAsync();
                backgroundWorkerGetFolderGroups = null;
            }
        }
        /// <summary>
        /// Reads the connection settings at the moment of the call and builds a separate
        /// AnnotationsDBHelper for the worker, which the worker closes when its loop ends.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            string szDBAddress = "";
            string szDBUserName = "";
            string szDBPassword = "";
            string szDatabase = "";
            cPostGresDatabase.GetDBConnection(ref szDBAddress, ref szDBUserName, ref szDBPassword, ref szDatabase);

            return new AnnotationsDBHelper(true, szDBAddress, szDBUserName, szDBPassword, szDatabase);
        }

        private void SuspendGetFolderGroupsThread()
        {
            // The UI thread spins with Sleep and DoEvents so the dispatcher keeps pumping. The
            // worker may be blocked in Dispatcher.Invoke, and waiting without pumping would stall
            // both threads. The call returns at once when no worker exists.
            bSuspendGetFolderGroupsThread = true;
            if (backgroundWorkerGetFolderGroups != null)
                while (!bGetFolderGroupsThreadSuspended)
                {
                    Thread.Sleep(10);
                    Application.Current.DoEvents();
                }
        }
        private void ResumeGetFolderGroupsThread()
        {
            // Only clears the request; the worker notices within its 200 ms sleep.
            bSuspendGetFolderGroupsThread = false;
        }


        /// <summary>
        /// Runs on the worker thread. A row whose folder_id equals the folder ID marks its group as
        /// included; a DBNull or different folder_id marks it as excluded. For folder 7, a row with
        /// folder_id 7 and group_id 3 sets group 3 to included. Rows whose group_id matches no
        /// loaded group are ignored.
        /// </summary>
        private bool CheckGroupChanges(DataTable dt, int iWorkspaceID)
        {
            bool bHasChanged = false;
            if(dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    bool IncludeGroup = dr["folder_id"] != DBNull.Value && Convert.ToInt32(dr["folder_id"]) == iWorkspaceID;
                    int iID = Convert.ToInt32(dr["group_id"]);
                    Groups group = groups.FirstOrDefault(x => x.groupDetails.ID == iID);
                    if (group != null)
                    {
                        // Invoke is synchronous, so bHasChanged is set before the method returns.
                        // The update is skipped if a suspend was requested in the meantime.
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            if (!bSuspendGetFolderGroupsThread)
                            {
                                if (group.IncludeGroup != IncludeGroup)
                                {
                                    group.IncludeGroup = IncludeGroup;
                                    bHasChanged = true;
                                }
                            }
                        }));
                    }
                }
            }
            return bHasChanged;
        }
        /// <summary>
        /// Any row whose non-null isShared differs from CurrentFolder.Shared copies its value onto
        /// the folder, on the UI thread and only while no suspend is requested.
        /// </summary>
        private bool CheckFolderChanges(DataTable dt, int iFolderID)
        {
            bool bHasChanged = false;
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["isShared"] != DBNull.Value && Convert.ToBoolean(dr["isShared"]) != CurrentFolder.Shared)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            if (!bSuspendGetFolderGroupsThread)
                            {
                                CurrentFolder.Shared = Convert.ToBoolean(dr["isShared"]);
                                bHasChanged = true;

                            }
                        }));
                    }
                }
            }
            return bHasChanged;
        }

        /// <summary>
        /// Handshake between the two threads: the UI thread sets the request flag, and the worker
        /// sets the acknowledgement flag when it sees the request and skips its database pass.
        /// </summary>
        bool bSuspendGetFolderGroupsThread;
        bool bGetFolderGroupsThreadSuspended;
        private void backgroundWorkerGetFolderGroups_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker bw = sender as System.ComponentModel.BackgroundWorker;
            AnnotationsDBHelper db = SetThreadsDBConnections();
            FolderNode folderNode = e.Argument as FolderNode;
            // Without a worker or a FolderNode argument, no polling happens.
            if (bw != null && folderNode != null)
            {
                int iWorkspaceID = folderNode.ID;
                // Do not access the form's BackgroundWorker reference directly.
                // Instead, use the reference provided by the sender parameter.

                while (!bw.CancellationPending)
                {
                    // Each unsuspended pass reads the folder row and then its group rows. It waits
                    // 500 ms after a successful query and 200 ms at the end of every loop, so a
                    // pass repeats roughly every 700 ms plus query time.
                    if (!bSuspendGetFolderGroupsThread)
                    {
                        bGetFolderGroupsThreadSuspended = false;
                        if (bw.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        if (db != null)
                        {
                            try
                            {
                                cPostGresDatabase database = db.GetDB();
                                if (database != null)
                                {
                                    DataTable dt = database.Folders_GetFolder(iWorkspaceID);
                                    bool updatefolderChange = CheckFolderChanges(dt, iWorkspaceID);
                                    dt = database.Folders_GetFolderGroups(iWorkspaceID);
                                    // The non-short-circuit | makes CheckGroupChanges run even
                                    // when the folder's shared flag already changed.
                                    if(updatefolderChange | CheckGroupChanges(dt, iWorkspaceID))
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() => {
                                            OnPropertyChanged("includedGroups");
                                        }));
                                    }
                                    Thread.Sleep(500);

                                }
                            }
                            catch (NpgsqlException npgsqlException)
                            {
                                // The error is logged synchronously on the UI thread. The
                                // connection is then marked closed asynchronously, and the loop
                                // keeps retrying on later passes.
                                Application.Current.Dispatcher.Invoke(new Action(() => {
                                    cPostGresDatabase.LogError(npgsqlException);
                                }));


                                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }));
                            }
                            catch (System.IO.IOException ioException)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() => {
                                    cPostGresDatabase.LogError(ioException);
                                }));


                                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }));
                            }
                            catch (UnrecognisedPglException pglexception)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() => {
                                    cPostGresDatabase.LogError(pglexception);
                                }));


                                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }));
                            }
                            catch (Exception)
                            {

                            }
                        }




                    }
                    else
                    {
                        // Acknowledges the suspend request; SuspendGetFolderGroupsThread waits for
                        // this flag.
                        bGetFolderGroupsThreadSuspended = true;
                    }
                    Thread.Sleep(200);
                }
            }
            // Once the loop exits because cancellation was requested, the worker closes its own
            // connection.
            if(db != null)
                db.CloseConnectionAndDestroyInstance();
        }

        ObservableCollection<Groups> m_groups;
        FolderNode m_CurrentFolder;
        private bool m_bManageProjects;
        private bool m_bManageUsers;
        private AXPlayerController m_axPlayerController;
        /// <summary>
        /// Refers only to the current worker; it is cleared on close, while a cancelled worker
        /// keeps running from its own sender reference until it sees the cancellation.
        /// </summary>
        System.ComponentModel.BackgroundWorker backgroundWorkerGetFolderGroups;
    }
}
