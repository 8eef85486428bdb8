/*
 * A WPF user control that lists the individual members of one workspace and edits them. It copies
 * the workspace's non-group members into a local list, lets the user add members by email, remove
 * selected members and toggle rights and dates per member, and writes pending changes through
 * SaveUsers. While a workspace is shown, a BackgroundWorker polls the database roughly every 700
 * ms plus query time and merges inserted, deleted and changed rows into the same list, doing list
 * changes on the UI dispatcher. The UI thread and the worker share the list under usersLock, and
 * each sync pass drops its work if the list reference was replaced meanwhile. Edits pause the
 * poller through SuspendGetUsersThread so a poll cannot undo changes that are not yet saved.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.resources;
using Npgsql;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using IXVELIO.WPF.Controls.DataGrids;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using static CommonControls.Code.MainPlayer.Data.AnnotationsDBHelper;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using ApplicationSettings = CommonControls.Code.MainPlayer.ApplicationSettings;
using MessageBox = System.Windows.MessageBox;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for UsersViewer.xaml
    /// </summary>
    public partial class UsersViewer : INotifyPropertyChanged
    {
        /// <summary>
        /// Joins the short date pattern and the short time pattern of the InstanceManager culture
        /// with one space; for en-US that gives "M/d/yyyy h:mm tt".
        /// </summary>
        public string DateTimeCurrentCultureFormatString
        {
            get
            {
                InstanceManager manager = Singleton<InstanceManager>.Instance;
                return manager.currentCulture.DateTimeFormat.ShortDatePattern + " " + manager.currentCulture.DateTimeFormat.ShortTimePattern;
            }
        }

        /// <summary>
        /// Backing field for CurrentWorkspace; Clear assigns it directly so that SetUsers and the
        /// poller restart in the setter do not run.
        /// </summary>
        WorkspaceDetails m_CurrentWorkspace;

        public WorkspaceDetails CurrentWorkspace
        {
            get
            {
                return m_CurrentWorkspace;
            }
            set
            {
                // Assigning the same instance again does nothing, so the list is not rebuilt and
                // the poller keeps running.
                if (object.Equals(m_CurrentWorkspace, value))
                {
                    return;
                }
                m_CurrentWorkspace = value;
                OnPropertyChanged("CurrentWorkspace");

                // Rebuilds the local list from the new workspace's members and restarts the poller
                // for its ID; assigning null leaves an empty list and no poller.
                SetUsers();

                // Makes the grid re-read its ItemsSource binding once the list has been replaced,
                // after SetUsers has filled it.
                IncludedMembers.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();

                // Hides the wait adorner that Clear shows; this also happens when null is
                // assigned.
                waitControl.IsAdornerVisible = false;

            }
        }

        /// <summary>
        /// Stops the poller, swaps in an empty list and drops the workspace without going through
        /// the setter, then shows the wait adorner until a new workspace is assigned.
        /// </summary>
        public void Clear()
        {
            CloseGetUsersThread();
            users = new List<WorkspaceUser>();
            m_CurrentWorkspace = null;
            OnPropertyChanged("CurrentWorkspace");
            waitControl.IsAdornerVisible = true;
        }
        /// <summary>
        /// Cancels any running poller before it replaces the list, so a pass that is still running
        /// sees the new list reference and gives up its dispatcher work. Members are cloned before
        /// they are listed. The visible, added and removed flags are set on the clones, and rights
        /// are copied back to CurrentWorkspace.Members only by the save-details handler.
        /// </summary>
        private void SetUsers()
        {
            CloseGetUsersThread();

            // The assignment goes through the users setter, which raises visibleUsers and users
            // for the still empty list before it is filled.
            users = new List<WorkspaceUser>();

            if (CurrentWorkspace != null)
            {
                // Members flagged groupUser are skipped, so only individual accounts ever appear
                // in this list.
                foreach (WorkspaceDetails.WorkspaceUser user in CurrentWorkspace.Members)
                {
                    // ignore workgroups
                    if (!user.groupUser)
                    {
                        WorkspaceDetails.WorkspaceUser newUser = user.Clone();
                        newUser.visible = true;

                        lock (usersLock)
                        {
                            users.Add(newUser);
                        }
                    }

                }

                // The poller is started only when a workspace exists, and it keeps polling this
                // workspace ID until it is cancelled.
                CreateGetUsersThread(CurrentWorkspace.WorkspaceID);
            }
        }

        public event EventHandler<EventArgs> ExitEvent;

        /// <summary>
        /// Raised by the Cancel command and, during a closing save, after a reconnect attempt that
        /// did not refuse.
        /// </summary>
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }
        

        #region " Databinding properties "
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when anything is subscribed; the worker calls
        /// it only through the dispatcher.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string m_userSearchText;

        /// <summary>
        /// Text of the add-member box; Add_CanExecute needs it non-empty, and a completed add sets
        /// it back to null.
        /// </summary>
        public string addUserSearchText
        {
            get { return m_userSearchText; }
            set
            {
                // Compared ordinally, so a change of case alone still counts as a change and
                // raises the notification.
                if (string.Equals(m_userSearchText, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_userSearchText = value;
                OnPropertyChanged("addUserSearchText");
            }
        }
        /// <summary>
        /// The list shown in the grid; both the UI thread and the poller worker read it and change
        /// it.
        /// </summary>
        List<WorkspaceDetails.WorkspaceUser> m_users;

        /// <summary>
        /// Guards the m_users reference and the list contents; the sync helpers also compare the
        /// current reference with their snapshot while holding it.
        /// </summary>
        readonly object usersLock = new object();

        public List<WorkspaceDetails.WorkspaceUser> users
        {
            get => m_users;
            set
            {
                // List does not override Equals, so this is a reference comparison: putting in the
                // same list again raises nothing, and any new list raises both notifications.
                if (object.Equals(users, value))
                {
                    return;
                }
                lock (usersLock)
                {
                    m_users = value;
                }
                OnPropertyChanged("visibleUsers");
                OnPropertyChanged("users");
            }
        }
        public IEnumerable<WorkspaceUser> visibleUsers
        {
            get 
            {
                // Filters lazily on each read, so after changing visible flags a caller has to
                // raise visibleUsers for the grid to see them; returns null when there is no list.
                return users?.Where(a => a.visible);
            }
        }
        bool m_ManageProjects;
        /// <summary>
        /// Set by CheckUserAccess from the logged-in user's rights in the current workspace.
        /// </summary>
        public bool ManageProjects
        {
            get { return m_ManageProjects; }
            set
            {
                if (m_ManageProjects == value)
                {
                    return;
                }
                m_ManageProjects = value;
                OnPropertyChanged("ManageProjects");
            }
        }
        bool m_ManageUsers;
        /// <summary>
        /// Set by CheckUserAccess and again by HandleUserRightsChange when the logged-in user's own
        /// row changes.
        /// </summary>
        public bool ManageUsers
        {
            get { return m_ManageUsers; }
            set
            {
                if (m_ManageUsers == value)
                {
                    return;
                }
                m_ManageUsers = value;
                OnPropertyChanged("ManageUsers");
            }
        }
        AXPlayerController m_axPlayerController;

        /// <summary>
        /// Assigned once in the constructor from AXPlayerController.Instance; most handlers reach
        /// annotations, the logged-in user and isBusy through it.
        /// </summary>
        public AXPlayerController axPlayerController
        {
            get
            {
                return m_axPlayerController;
            }
            set
            {
                if (object.Equals(m_axPlayerController, value))
                {
                    return;
                }
                m_axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }
        #endregion

        /// <summary>
        /// Notifying data holder for one project. Each setter ignores an unchanged value (strings
        /// compared ordinally) and otherwise raises PropertyChanged with the property's name.
        /// </summary>
        public class ProjectDetails : INotifyPropertyChanged
        {
            int m_ProjectID;
            public int ProjectID
            {
                get
                {
                    return m_ProjectID;
                }

                set
                {
                    if (m_ProjectID == value)
                    {
                        return;
                    }
                    m_ProjectID = value;
                    this.OnPropertyChanged("ProjectID");
                }
            }
            string m_ProjectName;
            public string ProjectName
            {
                get
                {
                    return m_ProjectName;
                }

                set
                {
                    if (string.Equals(m_ProjectName, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_ProjectName = value;
                    this.OnPropertyChanged("ProjectName");
                }
            }
            string m_DateCreated;
            public string DateCreated
            {
                get
                {
                    return m_DateCreated;
                }

                set
                {
                    if (string.Equals(m_DateCreated, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_DateCreated = value;
                    this.OnPropertyChanged("DateCreated");
                }
            }
            string m_OriginalAssets;
            public string OriginalAssets
            {
                get
                {
                    return m_OriginalAssets;
                }

                set
                {
                    if (string.Equals(m_OriginalAssets, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    m_OriginalAssets = value;
                    this.OnPropertyChanged("OriginalAssets");
                }
            }

            #region INotifyPropertyChanged Members

            /// <summary>
            /// The field-targeted NonSerialized attribute keeps event subscribers out of
            /// serialization of this object.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Virtual, so a derived type can add work when a property changes.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(propertyName));
            }

            #endregion

        }
        /// <summary>
        /// Builds the control, takes the controller singleton, attaches handlers for license import
        /// and for three annotations events, and binds the Add, Remove and Cancel commands to this
        /// control.
        /// </summary>
        public UsersViewer()
        {
            InitializeComponent();

            LicenseMgr.Instance().LicenseImported += UsersViewer_LicenseImported;
            axPlayerController = AXPlayerController.Instance(null, false);

            // Each annotations handler is detached before it is attached, so this instance is
            // subscribed at most once per event; handlers of other instances are separate
            // delegates and are not touched.
            axPlayerController.annotations.PropertyChanged -= Annotations_PropertyChanged;
            axPlayerController.annotations.PropertyChanged += Annotations_PropertyChanged;

            axPlayerController.annotations.ReconnectDBEvent -= Annotations_ReconnectDBEvent;
            axPlayerController.annotations.ReconnectDBEvent +=Annotations_ReconnectDBEvent;

            axPlayerController.annotations.SaveWorkspaceUserDetailsEvent -= Annotations_SaveWorkspaceUserDetailsEvent;
            axPlayerController.annotations.SaveWorkspaceUserDetailsEvent += Annotations_SaveWorkspaceUserDetailsEvent;

           
            // Each command binding pairs an Executed handler with its CanExecute handler; Cancel
            // has no CanExecute handler.
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Add, Add_Executed, Add_CanExecute)); 
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        /// <summary>
        /// Saves pending changes first, then walks every listed user, hidden ones included. For the
        /// logged-in user it gives e.node the rights value that GetRightsInfo derives. For every
        /// user it copies the rights into the matching CurrentWorkspace.Members entry by ID, so the
        /// workspace object follows the list.
        /// </summary>
        private void Annotations_SaveWorkspaceUserDetailsEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.SaveWorkspaceDetailsEventArgs e)
        {
            SaveUsers(false);
            
            //Update users rights
            if (users != null)
            {
                for (int i = 0; i < users.Count; i++)
                {
                    IrisUser user = users[i].workspaceUser;

                    if (axPlayerController.annotations.loggedInUser.ID == user.ID)
                    {
                        if (e.node != null)
                        {
                            // Only when the event carries a node; without one the logged-in user's
                            // rights go only to the workspace members.
                            e.node.CurrentUserRights = CommonControls.Code.MainPlayer.Data.Annotations.GetRightsInfo(user.rights);
                        }
                    }

                    if (CurrentWorkspace != null && CurrentWorkspace.Members != null)
                    {
                        // Looks up by ID; a listed user with no matching member entry is left out.
                        WorkspaceUser workspaceUser = CurrentWorkspace.Members.FirstOrDefault(x => x.workspaceUser.ID == user.ID);
                        if (workspaceUser != null)
                        {
                            workspaceUser.workspaceUser.rights = user.rights;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Cancels the current poller and starts a new one for the same workspace; the new worker
        /// opens its connection through SetThreadsDBConnections with the connection details current
        /// at that moment.
        /// </summary>
        private void Annotations_ReconnectDBEvent(object sender, EventArgs e)
        {
            //Changing the database connection details

            String sServer = "";
            String sPort = "";
            String sLogin = "";
            String sPassword = "";

            cPostGresDatabase.GetDBConnection(ref sServer, ref sPort, ref sLogin, ref sPassword);

            CloseGetUsersThread();

            if (CurrentWorkspace != null)
            {
                CreateGetUsersThread(CurrentWorkspace.WorkspaceID);
            }
        }

        void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a logout stops the poller here; a login does not restart it.
            if (e.PropertyName == "loggedInUser")
            {
                if (axPlayerController.annotations.loggedInUser == null)
                {
                    CloseGetUsersThread();
                }
            }
        }
        void UsersViewer_LicenseImported(object sender, EventArgs e)
        {
            CheckUserAccess();
        }

        /// <summary>
        /// Resets both permission flags to false before anything else, so with no workspace or no
        /// logged-in user both stay false.
        /// </summary>
        public void CheckUserAccess()
        {
            ManageUsers = false;
            ManageProjects = false;
            if (CurrentWorkspace != null)
            {
                if (axPlayerController.annotations.loggedInUser != null)
                {
                    // Takes the logged-in user's rights from the workspace, not from the local
                    // list, so unsaved checkbox edits do not count here.
                    int iUserRights = CurrentWorkspace.GetRights(axPlayerController.annotations.loggedInUser.ID);
                    ManageUsers = CreateUser.CanManageUsers(iUserRights);
                    ManageProjects = CreateUser.CanCreateProjects(iUserRights);
                }
            }
        }
        /// <summary>
        /// Clears any suspend request and starts a worker only when none is referenced;
        /// CloseGetUsersThread drops the reference first, so callers get a fresh worker for the
        /// given ID.
        /// </summary>
        private void CreateGetUsersThread(int iWorkspaceID)
        {
            bSuspendGetUsersThread = false;

            if (backgroundWorkerGetUsers == null)
            {
                backgroundWorkerGetUsers = new BackgroundWorker();
                backgroundWorkerGetUsers.WorkerSupportsCancellation = true;
                backgroundWorkerGetUsers.DoWork += new DoWorkEventHandler(backgroundWorkerGetUsers_DoWork);
                backgroundWorkerGetUsers.RunWorkerAsync(iWorkspaceID);
            }
        }

        /// <summary>
        /// Asks for cancellation and drops the reference without waiting. The old worker finishes
        /// its current step, stops at its next cancellation check and closes its own database
        /// helper, while a new worker may already be running.
        /// </summary>
        private void CloseGetUsersThread()
        {
            if (backgroundWorkerGetUsers != null)
            {
                backgroundWorkerGetUsers.CancelAsync();
                backgroundWorkerGetUsers = null;
            }
        }

        /// <summary>
        /// Sets the suspend request, then, when a worker is referenced, waits on the UI thread
        /// until the worker reports it is idle. The worker's Dispatcher.Invoke calls need this
        /// thread, which is why the loop calls DoEvents between 10 ms sleeps instead of blocking.
        /// </summary>
        private void SuspendGetUsersThread()
        {
            bSuspendGetUsersThread = true;
            // wait for the thread to say it has suspended
            if (backgroundWorkerGetUsers != null)
            {
                // Only the worker sets this flag to true, in its idle branch, and it clears it
                // when it starts a new pass.
                while (!bGetUsersThreadSuspended)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Application.Current.DoEvents();
                }
            }
        }

        /// <summary>
        /// Clears the request only; the worker notices it within its 200 ms end-of-pass sleep.
        /// </summary>
        private void ResumeGetUsersThread()
        {
            bSuspendGetUsersThread = false;
        }

        /// <summary>
        /// Reads the current server, port, login and password and builds a separate
        /// AnnotationsDBHelper for the worker, so polling does not go through the connection behind
        /// cPostGresDatabase.Instance() that the UI thread uses.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            //Changing the database connection details

            String sServer = "";
            String sPort = "";
            String sLogin = "";
            String sPassword = "";

            cPostGresDatabase.GetDBConnection(ref sServer, ref sPort, ref sLogin, ref sPassword);

            return new AnnotationsDBHelper(true, sServer, sPort, sLogin, sPassword);
        }

        /// <summary>
        /// Dirty flag set by Add, Remove and PrepareForSave; SaveUsers writes only while it is set
        /// and clears it only after a successful write.
        /// </summary>
        bool m_bRequireSave = false;

        BackgroundWorker backgroundWorkerGetUsers;

        /// <summary>
        /// Request from the UI thread to stop polling; the worker and CheckUpdatedUser check it.
        /// </summary>
        bool bSuspendGetUsersThread = false;
        /// <summary>
        /// The worker's acknowledgement that it is idle; SuspendGetUsersThread waits for it.
        /// </summary>
        bool bGetUsersThreadSuspended = false;

        /// <summary>
        /// Per pass, when not suspended: clear the acknowledgement, sleep 500 ms, load the
        /// workspace's member rows, then merge inserted, deleted and updated users in that order,
        /// checking for cancellation after each step. If anything changed it raises visibleUsers on
        /// the UI thread. When suspended it only sets the acknowledgement. Every pass ends with a
        /// 200 ms sleep.
        /// </summary>
        private void backgroundWorkerGetUsers_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // One helper per worker, closed after the loop ends, so each new worker opens its own
            // connection.
            AnnotationsDBHelper threadDBHelper = SetThreadsDBConnections();

            // The workspace ID is fixed for this worker's lifetime; switching workspaces needs a
            // new worker.
            int iWorkspaceID = (int)e.Argument;

            if (worker != null)
            {
                while (!worker.CancellationPending)
                {
                    if (!bSuspendGetUsersThread)
                    {
                        // Cleared at the start of each active pass, so a later suspend request has
                        // to wait for the next idle branch.
                        bGetUsersThreadSuspended = false;
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        // Checked again so a suspend request that came in after the first check
                        // skips the query and the merge.
                        if (!bSuspendGetUsersThread)
                        {
                            System.Threading.Thread.Sleep(500);

                            if (threadDBHelper != null)
                            {
                                try
                                {
                                    cPostGresDatabase db = threadDBHelper.GetDB();

                                    if (db != null)
                                    {
                                        // A null table makes all three merge helpers return false,
                                        // so nothing changes on that pass.
                                        DataTable dt = db.Workspace_GetUsersByWorkspaceID(iWorkspaceID);

                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }


                                        // Inserts run first, so a user who just appeared has a
                                        // matching row when the deleted check runs and is kept;
                                        // the update pass then also covers the new entries.
                                        bool bUserUpdated = CheckInsertedUsers(dt);

                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }

                                        // Non-short-circuit OR, so each check runs even when an
                                        // earlier one already reported a change.
                                        bUserUpdated |= CheckDeletedUsers(dt);

                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }

                                        bUserUpdated |= CheckUpdatedUsers(dt);


                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }

                                        // When a suspend request arrived during the merge, the
                                        // notification is skipped; Add and Remove raise
                                        // visibleUsers themselves after their edits.
                                        if (!bSuspendGetUsersThread)
                                        {
                                            if (bUserUpdated)
                                            {
                                                // Invoke blocks the worker until the UI thread
                                                // raises the notification, which is why
                                                // SuspendGetUsersThread has to keep the UI thread
                                                // responsive while it waits.
                                                Application.Current.Dispatcher.Invoke(
                                                        new System.Action(delegate ()
                                                        {
                                                            OnPropertyChanged("visibleUsers");
                                                        }));
                                            }

                                            if (worker.CancellationPending)
                                            {
                                                e.Cancel = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (System.IO.IOException ex)
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(
                                        new System.Action(delegate ()
                                        {
                                            // Logging is done on the UI thread, and the worker
                                            // waits for it.
                                            cPostGresDatabase.LogError(ex);
                                        }));

                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        // Marks the shared connection closed without waiting; the
                                        // worker goes on with the next pass after its sleep.
                                        axPlayerController.annotations.CurrentConnectionOpen = false;
                                    }));
                                }
                                catch (DatabaseCOM.UnrecognisedPglException ex)
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(
                                        new System.Action(delegate ()
                                        {
                                            cPostGresDatabase.LogError(ex);
                                        }));

                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        axPlayerController.annotations.CurrentConnectionOpen = false;
                                    }));
                                }
                                catch (NpgsqlException ex)
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(
                                        new System.Action(delegate ()
                                        {
                                            cPostGresDatabase.LogError(ex);
                                        }));

                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        axPlayerController.annotations.CurrentConnectionOpen = false;
                                    }));
                                }

                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        // Acknowledges the suspend request; this pass skips the query entirely.
                        bGetUsersThreadSuspended = true;
                    }

                    //At end to attempt clean exit
                    System.Threading.Thread.Sleep(200);
                }
            }

            // Runs after cancellation, and also when the sender was not a BackgroundWorker and the
            // loop never ran.
            threadDBHelper.CloseConnectionAndDestroyInstance();
            threadDBHelper = null;
        }

        /// <summary>
        /// Takes a snapshot of the list reference and its last index under the lock, then walks
        /// backwards so removals do not shift entries not yet visited. A user with no row carrying
        /// its member_id is removed on the UI thread. For example, with [A, B, C] and rows for A
        /// and C, B is removed and the method returns true. A table with zero rows removes every
        /// listed user.
        /// </summary>
        private bool CheckDeletedUsers(DataTable dt)
        {
            if ((dt == null) || (dt.Rows == null))
            {
                return false;
            }

            bool bRemoved = false;

            List<WorkspaceUser> usersToCheck;

            int startIndex;

            lock (usersLock)
            {
                usersToCheck = users;
                // With no list the start index is -1 and the loop does not run.
                startIndex = (usersToCheck != null) ? usersToCheck.Count - 1 : -1;
            }

            for (int i = startIndex; i >= 0; i--)
            {
                WorkspaceDetails.WorkspaceUser user;

                // Stops the walk once the list has been replaced or has shrunk below this index.
                if (!TryGetUserForSync(usersToCheck, i, out user))
                    break;

                //If it is not in the data returned then it has been removed!
                var matchingRows = from r in dt.AsEnumerable()
                            where r.Field<int>("member_id") == user.workspaceUser.ID
                            select r;
                if ((matchingRows == null) || (matchingRows.Count() == 0))
                {
                    Application.Current.Dispatcher.Invoke(
                                    new System.Action(delegate ()
                                    {
                            // The lock and the reference check run on the UI thread, after the
                            // worker's check, because the list may have been swapped while the
                            // call waited in the dispatcher queue.
                            lock (usersLock)
                            {
                                // Workspace was switched while processing?
                                if (!ReferenceEquals(users, usersToCheck))
                                {
                                    return;
                                }

                                // Invoke is synchronous, so this write to bRemoved is done before
                                // the worker reads it at the end.
                                bRemoved |= users.Remove(user);
                            }
                        }));
                }
            }

            return bRemoved;
        }
        /// <summary>
        /// Reads the row on the worker thread and then, on the UI thread and only when no suspend
        /// request is pending, copies every field that differs into the listed user. Rights come
        /// from group_rights when present, otherwise from user_rights. For example, row first_name
        /// "Ann" against a stored "Anne" sets "Ann" and returns true.
        /// </summary>
        private bool CheckUpdatedUser(DataRow row, WorkspaceDetails.WorkspaceUser user)
        {
            bool bUpdated = false;


            int iMemberID = Convert.ToInt32(row["member_id"]);
            string login = row["login"].ToString();
            int iUserRights;
            // A member governed by a group gets the group's rights and not its own user_rights.
            if (row["group_rights"] == DBNull.Value)
            {
                iUserRights = Convert.ToInt32(row["user_rights"]);
            }
            else
            {
                iUserRights = Convert.ToInt32(row["group_rights"]);
            }
            string sFirstName = row["first_name"].ToString();
            string sLastName = row["last_name"].ToString();


            // GetStartDate and GetEndDate return MinValue for a missing date, and the UI-thread
            // block relies on that for its "no date" branches.
            DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
            DateTime endDate = IrisDB.cPostGresDatabase.GetEndDate(row["end_date"]);

            bool bControlledByGroup = false;

            //Workspace creator is 1
            if (row["group_id"] != DBNull.Value)
            {
                if (Convert.ToInt32(row["group_id"]) != 1)
                {
                    bControlledByGroup = true;
                }
            }

            Application.Current.Dispatcher.Invoke(
                                    new System.Action(delegate ()
                                    {
                {
                    try
                    {
                        // Checked on the UI thread as well, so edits that started after the row
                        // was read are not overwritten.
                        if (!bSuspendGetUsersThread)
                        {
                            if (sFirstName != user.workspaceUser.firstName)
                            {
                                user.workspaceUser.firstName = sFirstName;
                                bUpdated = true;
                            }

                            if (sLastName != user.workspaceUser.lastName)
                            {
                                user.workspaceUser.lastName = sLastName;
                                bUpdated = true;
                            }

                            //If user rights changed
                            if (iUserRights != user.workspaceUser.rights)
                            {
                                user.workspaceUser.rights = iUserRights;
                                bUpdated = true;
                            }
                            //If user is name change
                            if (login != user.workspaceUser.userName)
                            {
                                user.workspaceUser.userName = login;
                                bUpdated = true;
                            }


                            if (startDate != DateTime.MinValue)
                            {
                                // The stored date is compared in local time, so the same instant
                                // stored in another kind does not count as a change.
                                startDate = startDate.ToLocalTime();

                                if (user.workspaceUser.currentProjectStartDate != startDate)
                                {
                                    user.workspaceUser.currentProjectStartDate = startDate;
                                    bUpdated = true;
                                }
                            }
                            else
                            {
                                // Clearing to MinValue does not set bUpdated, so this alone raises
                                // no refresh.
                                user.workspaceUser.currentProjectStartDate = DateTime.MinValue;
                            }

                            if (endDate != DateTime.MinValue)
                            {
                                endDate = endDate.ToLocalTime();

                                if (user.workspaceUser.currentProjectEndDate != endDate)
                                {
                                    user.workspaceUser.currentProjectEndDate = endDate;
                                    bUpdated = true;
                                }
                            }
                            else
                            {
                                user.workspaceUser.currentProjectEndDate = DateTime.MinValue;
                            }

                            // A change in group control is written but does not count as an update
                            // for the visibleUsers notification.
                            if (user.controlledByGroup != bControlledByGroup)
                            {
                                user.controlledByGroup = bControlledByGroup;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                }));


            return bUpdated;
        }

        /// <summary>
        /// Under the lock, returns false when the list was replaced, is null, or has shrunk so the
        /// index is past its end; otherwise hands out the entry at that index.
        /// </summary>
        private bool TryGetUserForSync(List<WorkspaceUser> expectedUsers, int index, out WorkspaceDetails.WorkspaceUser user)
        {
            lock (usersLock)
            {
                if (!ReferenceEquals(users, expectedUsers) || expectedUsers == null || index >= expectedUsers.Count)
                {
                    user = null;
                    return false;
                }

                user = expectedUsers[index];
                return true;
            }
        }

        /// <summary>
        /// Same backward walk and snapshot check as CheckDeletedUsers; each user is compared
        /// against the first row with its member_id that is not group-created, and users without
        /// such a row are left as they are.
        /// </summary>
        private bool CheckUpdatedUsers(DataTable dt)
        {

            if ((dt == null) || (dt.Rows == null))
            {
                return false;
            }

            bool bUpdated = false;

            List<WorkspaceUser> usersToCheck;

            int startIndex;

            lock (usersLock)
            {
                usersToCheck = users;
                startIndex = (usersToCheck != null) ? usersToCheck.Count - 1 : -1;
            }

            for (int i = startIndex; i >= 0; i--)
            {
                WorkspaceDetails.WorkspaceUser user;

                if (!TryGetUserForSync(usersToCheck, i, out user))
                    break;

                // This local query is named users and hides the property for the rest of the loop;
                // the list itself is read only through TryGetUserForSync.
                var users = from r in dt.AsEnumerable()
                            where r.Field<int>("member_id") == user.workspaceUser.ID && r.Field<bool>("group_created_user") == false
                            select r;

                DataRow row = users.FirstOrDefault();

                if (row != null)
                {
                    bUpdated |= CheckUpdatedUser(row, user);
                }
            }


            return bUpdated;
        }
        /// <summary>
        /// For each row that is not group-created, looks the member ID up in the current list and,
        /// when it is missing, builds a new entry on the UI thread and inserts it by user name. It
        /// returns true as soon as a missing ID is seen, even if the UI-thread step then finds the
        /// list swapped and adds nothing.
        /// </summary>
        private bool CheckInsertedUsers(DataTable dt)
        {
            if ((dt == null) || (dt.Rows == null) || (dt.Rows.Count == 0))
            {
                return false;
            }

            bool bAdded = false;

            List<WorkspaceUser> usersToCheck;

            lock (usersLock)
            {
                usersToCheck = users;
            }

            foreach (DataRow row in dt.Rows)
            {
                if (!Convert.ToBoolean(row["group_created_user"]))
                {
                    int iMemberID = Convert.ToInt32(row["member_id"]);
                    string login = row["login"].ToString();
                    // New entries start from user_rights; the update pass that follows switches
                    // them to group_rights when that column is set.
                    int iUserRights = Convert.ToInt32(row["user_rights"]);
                    string sFirstName = row["first_name"].ToString();
                    string sLastName = row["last_name"].ToString();
                    DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                    DateTime endDate = IrisDB.cPostGresDatabase.GetEndDate(row["end_date"]);


                    //make sure it doesn't already exist
                    WorkspaceDetails.WorkspaceUser user;

                    lock (usersLock)
                    {
                        user = users != null
                            ? users.FirstOrDefault(x => x.workspaceUser.ID == iMemberID)
                            : null;
                    }
                    if (user == null)
                    {
                        bAdded = true;

                        bool bControlledByGroup = false;
                        // Here group control is taken from a non-null group_rights, whereas
                        // CheckUpdatedUser takes it from group_id.
                        if (row["group_rights"] != DBNull.Value)
                        {
                            bControlledByGroup = true;
                        }
                        string sGroupName = "";
                        if (row["group_name"] != DBNull.Value)
                        {
                            sGroupName = row["group_name"].ToString();
                        }

                        // Invoke waits until the entry is inserted, so the following rows' ID
                        // lookups already see it.
                        Application.Current.Dispatcher.Invoke(
                                                    new System.Action(delegate ()
                                                    {
                            // Workspace was switched while processing?
                            if (!ReferenceEquals(users, usersToCheck))
                            {
                                return;
                            }

                            // Dates are converted to local time the same way CheckUpdatedUser
                            // compares them, so the next update pass finds no difference.
                            WorkspaceDetails.WorkspaceUser newUser = new WorkspaceDetails.WorkspaceUser()
                            {
                                workspaceUser = new IrisUser
                                {
                                    newUser = true,
                                    ID = iMemberID,
                                    userName = login,
                                    rights = iUserRights,
                                    firstName = sFirstName,
                                    lastName = sLastName,
                                    currentProjectStartDate = startDate.ToLocalTime(),
                                    currentProjectEndDate = endDate.ToLocalTime()
                                },
                                visible = false,
                                controlledByGroup = bControlledByGroup
                            };

                            if (newUser != null)
                            {
                                newUser.visible = true;
                                // Flagged added, so the next SaveUsers passes this user in its
                                // added list.
                                newUser.added = true;
                                newUser.removed = false;
                                AddUserAlphabeticalOrder(newUser);
                            }
                                                    }));
                    }
                }
            }

            return bAdded;
        }

        /// <summary>
        /// Under the lock, inserts before the first entry whose user name sorts after the new one,
        /// comparing ordinally without case, and appends when there is none. For example, adding
        /// "bob" to [adam, Carl, dave] stops at "Carl" (BOB &lt; CARL), giving [adam, bob, Carl,
        /// dave]. Equal names go after the existing one.
        /// </summary>
        private void AddUserAlphabeticalOrder(WorkspaceDetails.WorkspaceUser user)
        {
            lock (usersLock)
            {
                int iInsertIndex = -1;
                for (int i = 0; iInsertIndex == -1 && i < users.Count; i++)
                {
                    WorkspaceDetails.WorkspaceUser checkUser = users[i];
                    if (string.Compare(user.workspaceUser.userName, checkUser.workspaceUser.userName, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        iInsertIndex = i;
                    }
                }

                if (iInsertIndex > -1)
                {
                    users.Insert(iInsertIndex, user);
                }
                else
                {
                    users.Add(user);
                }
            }
        }

        /// <summary>
        /// Validates the trimmed text as an email, rejects an address already linked to the
        /// workspace, then reuses an existing account or creates a pending one. It adds the entry
        /// with the added flag and saves at once. After a successful save it offers an invite and
        /// refreshes annotations' users when this workspace is the one open there. Any exception
        /// goes to ReconnectOnDBException.
        /// </summary>
        private void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string userToAdd = addUserSearchText.Trim();
            if (userToAdd == "")
            {
                MessageBox.Show(UIElementExtension.FindParentWindow(this),
                    "Please enter an email address", ApplicationSettings.Config.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!Email.IsValidEmail(userToAdd))
            {
                MessageBox.Show(UIElementExtension.FindParentWindow(this),
                    "Please enter a valid email address", ApplicationSettings.Config.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();

                // A row here means the email is already linked to this workspace; links created
                // through a group do not count and the add goes on.
                DataRow row = db.Workspace_GetIrisUserByWorkspaceID(CurrentWorkspace.WorkspaceID, userToAdd);
                if (row != null)
                {
                    if (!Convert.ToBoolean(row["group_created_user"]))
                    {
                        MessageBox.Show(UIElementExtension.FindParentWindow(this),
                        "User account has already been added", ApplicationSettings.Config.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }


                WorkspaceDetails.WorkspaceUser user = null;
                int iUserRights = 0;
                bool bControlledByGroup = false;
                string sGroupName = "";

                //Checking user details
                row = db.Users_GetIrisUserByEmail(userToAdd);

                // No row means no account has this email, and the member is created further down.
                if (row != null)
                {
                    // A group_id other than 1 means the account is controlled by a group, whose
                    // rights and name are used in place of the defaults.
                    if (Convert.ToInt32(row["group_id"]) != 1)
                    {
                        iUserRights = Convert.ToInt32(row["group_rights"]);

                        sGroupName = row["name"].ToString();

                        bControlledByGroup = true;
                    }
                }

                m_bRequireSave = true;
                // Default rights are three bits, each 2 raised to the enum value. For example,
                // values 1, 2 and 3 would give 2 | 4 | 8 = 14. A group-controlled account replaces
                // this mask with the group's rights.
                int AllRightsApart_of_Admin = (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.MESSAGE_BOARD))
                    | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.ANNOTATION_MESSAGES))
                    | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.ANNOTATION_DRAWINGS));

                if (bControlledByGroup)
                {
                    AllRightsApart_of_Admin = iUserRights;
                }


                if (row == null)
                {
                    // Create user
                    int iUserID = axPlayerController.annotations.CreateUser(userToAdd, "",
                        AllRightsApart_of_Admin, IrisUser.UserStatus.PENDING, false);
                    // A negative ID means creation failed; the entry stays null and nothing is
                    // added.
                    if (iUserID >= 0)
                    {
                        user = new WorkspaceDetails.WorkspaceUser()
                        {
                            workspaceUser = new IrisUser
                            {
                                newUser = true,
                                ID = iUserID,
                                userName = userToAdd,
                                rights = AllRightsApart_of_Admin
                            },
                            visible = false
                        };
                    }
                }
                else
                {
                    // user already exists
                    user = new WorkspaceDetails.WorkspaceUser()
                    {
                        workspaceUser = new IrisUser
                        {
                            newUser = true,
                            ID = Convert.ToInt32(row["user_id"]),
                            userName = row["login"].ToString(),
                            rights = AllRightsApart_of_Admin,
                            firstName = row["first_name"].ToString(),
                            lastName = row["last_name"].ToString()
                        },
                        visible = false,
                        controlledByGroup = bControlledByGroup
                    };
                }

                if (user != null)
                {
                    // The poller is paused before the list changes; otherwise a deleted-users pass
                    // before the save would find no database row for the new member and drop it.
                    SuspendGetUsersThread();

                    lock(usersLock)
                    {
                        // Appended at the end, not in alphabetical order like entries the poller
                        // adds.
                        users.Add(user);
                    }
                    user.visible = true;
                    user.added = true;
                    user.removed = false;
                    // SaveUsers resumes the poller in its own finally block, so the poller is
                    // running again while the invite question is shown.
                    if (SaveUsers(false))
                    {
                        if (MessageBox.Show(UIElementExtension.FindParentWindow(this),
                            userToAdd + " has been added to this project. Would you also like to send an invite by email?",
                            ApplicationSettings.Config.ProductName,
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            SendInvite(user);
                        }

                        if (axPlayerController.annotations.currentWorkspace != null)
                        {
                            // RefreshUsers runs only when the edited workspace is the one
                            // currently open in annotations.
                            if (CurrentWorkspace.WorkspaceID == axPlayerController.annotations.currentWorkspace.WorkspaceID)
                            {
                                axPlayerController.annotations.RefreshUsers();
                            }
                        }
                    }

                    // Clearing the text disables the Add command through Add_CanExecute.
                    addUserSearchText = null;
                    OnPropertyChanged("visibleUsers");
                    ResumeGetUsersThread();
                }
            }
            catch (NpgsqlException ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (System.IO.IOException ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (Exception ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
        }

        /// <summary>
        /// Enabled only with a logged-in user, a non-empty add text and a workspace.
        /// </summary>
        private void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser == null)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = !string.IsNullOrEmpty(addUserSearchText) && CurrentWorkspace != null;
            }
        }

        private void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The question box defaults to No, so pressing Enter does not remove anyone.
            if (MessageBox.Show(UIElementExtension.FindParentWindow(this),
                            "Do you really want to remove selected users?", ApplicationSettings.Config.ProductName,
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {

                // Paused before the flags change so a poll cannot alter the list while removals
                // are pending.
                SuspendGetUsersThread();
                //Changing the users

                m_bRequireSave = true;
                // The selection is read from the grid; the OfType sequence skips anything that is
                // not a workspace user.
                IList selectedList = IncludedMembers.GetSelectedItems();
                var selectedMembers = selectedList?.OfType<WorkspaceDetails.WorkspaceUser>();
                if (selectedList != null)
                {
                    bool bIsCreatorRemoved = false;
                    string sCreatorName = null;
                    // Stops at the first selected entry whose ID equals the workspace creator; in
                    // that case nothing is removed at all.
                    for (int i = 0; i < selectedMembers.Count() && !bIsCreatorRemoved; i++)
                    {
                        WorkspaceDetails.WorkspaceUser user = selectedMembers.ElementAt(i);
                        if (user.workspaceUser.ID == CurrentWorkspace.Creator)
                        {
                            bIsCreatorRemoved = true;
                            sCreatorName = user.workspaceUser.userName;
                        }
                    }

                    if (bIsCreatorRemoved)
                    {
                        MessageBox.Show(UIElementExtension.FindParentWindow(this),
                            string.Format(Strings.CantDeleteCreator, sCreatorName), ApplicationSettings.Config.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Error);

                        // The poller is resumed here because this path returns before the save.
                        ResumeGetUsersThread();
                        return;
                    }
                    foreach (WorkspaceDetails.WorkspaceUser deletedMember in selectedMembers)
                    {
                        // Removed members only become hidden here; they stay in the list until a
                        // deleted-users poll no longer finds their rows after the save.
                        deletedMember.visible = false;
                        deletedMember.removed = true;
                        deletedMember.added = false;
                    }
                    OnPropertyChanged("visibleUsers");
                    if (SaveUsers(false))
                    {
                        if (axPlayerController.annotations.currentWorkspace != null)
                        {
                            if (CurrentWorkspace.WorkspaceID == axPlayerController.annotations.currentWorkspace.WorkspaceID)
                            {
                                axPlayerController.annotations.RefreshUsers();
                            }
                        }
                    }
                    ResumeGetUsersThread();
                }
            }
        }

        /// <summary>
        /// Enabled whenever the grid has rows and someone is logged in, whatever the selection.
        /// </summary>
        private void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser == null)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = IncludedMembers.HasItems;
            }
        }

        /// <summary>
        /// Only raises ExitEvent; it does not save, although an Unloaded event later does.
        /// </summary>
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnExit(new EventArgs());
        }

        /// <summary>
        /// Pauses the poller and marks the list dirty; the poller stays paused until a SaveUsers
        /// call resumes it in its finally block, for example on focus loss or unload.
        /// </summary>
        private void PrepareForSave(WorkspaceDetails.WorkspaceUser user)
        {
            if (user != null)
            {
                SuspendGetUsersThread();

                m_bRequireSave = true;
            }
        }

        /// <summary>
        /// The row's user comes from the checkbox's DataContext. Checking ORs bit 2^n of the given
        /// right into individualRights, and unchecking clears the same bit with ~(1 &lt;&lt; n).
        /// For example, for n = 3 a check ORs 8 and an uncheck ANDs with ~8. When the row is the
        /// logged-in user, ManageUsers is recomputed from that user's rights value.
        /// </summary>
        private void HandleUserRightsChange(object sender, CreateUser.eUserRights rights)
        {
            CheckBox chk = sender as CheckBox;
            if (chk != null)
            {
                WorkspaceDetails.WorkspaceUser user = chk.DataContext as WorkspaceDetails.WorkspaceUser;

                if (user != null)
                {
                    // Called before the checked state is inspected, so even an indeterminate
                    // checkbox marks the list dirty and pauses polling.
                    PrepareForSave(user);

                    IrisUser workspaceUser = user.workspaceUser;


                    if (((CheckBox)sender).IsChecked.HasValue)
                    {
                        if (((CheckBox)sender).IsChecked.Value == true)
                        {
                            workspaceUser.individualRights |= (int)Math.Pow(2, Convert.ToInt32(rights));
                        }
                        else
                        {
                            workspaceUser.individualRights &= ~(1 << Convert.ToInt32(rights));
                        }

                        if (workspaceUser.ID == axPlayerController.annotations.loggedInUser.ID)
                        {
                            // Reads workspaceUser.rights, not the individualRights just changed.
                            ManageUsers = CreateUser.CanManageUsers(workspaceUser.rights);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each checkbox Click handler passes its own right to HandleUserRightsChange; the template
        /// binds them per row.
        /// </summary>
        private void ManageImportSegmentDataCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.IMPORT_SEGMENT_DATA);
        }
        private void ManageSetQCReportCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.SET_QC_RESULT);
        }
        private void ManageUsersCheckBox_Click(object sender, RoutedEventArgs e)
        {
                        HandleUserRightsChange(sender, CreateUser.eUserRights.MANAGE_USERS);
        }

        private void ManageProjectsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.CREATE_PROJECTS);
        }

        private void ManageEditProjectsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.EDIT_PROJECTS);
        }
        private void ManageDeleteProjectsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.DELETE_PROJECTS);
        }
        private void ManageRenameProjectsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.RENAME_PROJECTS);
        }

        private void MessageBoardCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.MESSAGE_BOARD);
        }

        private void AnnotationMessagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.ANNOTATION_MESSAGES);
        }

        private void AnnotationDrawingsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.ANNOTATION_DRAWINGS);
        }

        private void DeleteMessagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.DELETE_MESSAGES);
        }

        private void AddAttachmentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.ADD_ATTACHMENTS);
        }

        /// <summary>
        /// Opens a modal invite dialog owned by this control's window, filled with the member's
        /// user name as email, the display name and the current workspace; a null user does
        /// nothing.
        /// </summary>
        public void SendInvite(WorkspaceDetails.WorkspaceUser wsuser)
        {
            if (wsuser == null)
            {
                return;
            }
            new SendProjectInviteDialog
            {
                Owner = UIElementExtension.FindParentWindow(this),
                sendProjectInviteCtrl =
                {
                    invitationInfo = new CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface.InvitationInformation()
                    {
                        receiverEmail = wsuser.workspaceUser.userName,
                        receiverName = wsuser.workspaceUser.displayName,
                        workspaceDetails = CurrentWorkspace
                    }
                }
            }.ShowDialog();
        }

        private void buttonSendInvite_Click(object sender, RoutedEventArgs e)
        {
            // Uses the grid's single SelectedItem; with nothing selected no dialog opens.
            WorkspaceUser userToInvite = (WorkspaceUser)IncludedMembers.SelectedItem;
            if (userToInvite != null)
            {
                SendInvite(userToInvite);
            }
        }

        /// <summary>
        /// Walks the grid's rows and columns, finds the pickers named dtpStartTime and dtpEndTime
        /// in each cell, and pushes each picker's Value into its bound source. This way dates still
        /// held by the pickers reach the users before SaveUsers writes them.
        /// </summary>
        private void UpdateControls()
        {
            //Update time controls
            var rows = DataGridRows.GetDataGridRows(IncludedMembers);
            if (rows != null)
            {
                foreach (DataGridRow row in rows)
                {
                    foreach (DataGridColumn col in IncludedMembers.Columns)
                    {
                        ContentPresenter cp = col.GetCellContent(row) as ContentPresenter;
                        if (cp != null)
                        {
                            DateTimePicker dtp = cp.FindVisualChild<DateTimePicker>();
                            if (dtp != null)
                            {
                                if (dtp.Name == "dtpStartTime" || dtp.Name == "dtpEndTime")
                                {
                                    BindingExpression bindingExpression = dtp.GetBindingExpression(DateTimePicker.ValueProperty);
                                    bindingExpression.UpdateSource();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes pending adds, removals and date edits only when something marked the list dirty;
        /// with no workspace or nothing pending it returns true without touching the database. The
        /// flag is cleared only after the write succeeds, so a failed write is retried by the next
        /// call.
        /// </summary>
        public bool SaveUsers(bool bIsClosing)
        {
            if (CurrentWorkspace != null && m_bRequireSave)
            {
                // The poller stays paused for the whole write; the finally block resumes it on
                // every path, including the early returns.
                SuspendGetUsersThread();

                //Changing the users

                List<WorkspaceUser> addUsers = users.Where(a => a.added).ToList();
                List<WorkspaceUser> removeUsers = users.Where(a => a.removed).ToList();


                List<int> removedUsersIDs = new List<int>();
                foreach (WorkspaceUser user in removeUsers)
                {
                    removedUsersIDs.Add(user.workspaceUser.ID);
                }

                cPostGresDatabase db = cPostGresDatabase.Instance();

                // isBusy is set for the duration of the write and cleared in finally.
                axPlayerController.isBusy = true;
                try
                {
                    // Runs before the write so date values still held in the pickers are included.
                    UpdateControls();


                    //Add all new users to the database and Add unregistered users to the database and send out an invitation email
                    db.ProjectMembers_AddAndRemoveProjectMembers(CurrentWorkspace.WorkspaceID,
                        addUsers,
                        removedUsersIDs,
                        users);

                    // Cleared only after the database call returned, so a failed write leaves the
                    // list dirty.
                    m_bRequireSave = false;

                    // Flags are reset on every entry, but removed members keep visible false and
                    // stay hidden until a poll drops them.
                    foreach (WorkspaceUser user in users)
                    {
                        user.added = false;
                        user.removed = false;
                    }


                    return true;
                }
                catch (NpgsqlException ex)
                {
                    // When ReconnectOnDBException returns false the save fails at once; when it
                    // returns true and the control is closing, ExitEvent is raised, and either way
                    // the method ends up returning false.
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    else
                    {
                        if (bIsClosing)
                        {
                            OnExit(new EventArgs());
                        }
                    }
                }
                catch (System.IO.IOException ex)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    else
                    {
                        if (bIsClosing)
                        {
                            OnExit(new EventArgs());
                        }
                    }
                }
                catch (DatabaseCOM.UnrecognisedPglException ex)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    else
                    {
                        if (bIsClosing)
                        {
                            OnExit(new EventArgs());
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    else
                    {
                        if (bIsClosing)
                        {
                            OnExit(new EventArgs());
                        }
                    }
                }
                finally
                {
                    ResumeGetUsersThread();
                    axPlayerController.isBusy = false;
                }

                // Reached after a handled exception whose reconnect did not refuse; the save still
                // counts as failed.
                return false;
            }

            // Reached when there was nothing to save.
            return true;
        }


        private void UsersViewerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves as a closing save; when it fails the routed event is marked handled.
            if (!SaveUsers(true))
            {
                e.Handled = true;
            }
        }

        //Called from dynamically loaded items so it cannot be at the user control level
        private void dtpStartTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared picker gives a null NewValue, which is treated as MinValue, the same value
            // used for a missing date, so clearing an already empty date is not a change.
            DateTimePicker dtp = sender as DateTimePicker;
            if (dtp != null)
            {
                WorkspaceUser user = dtp.DataContext as WorkspaceUser;
                DateTime newVal = DateTime.MinValue;
                if (e.NewValue != null)
                {
                    newVal = (DateTime)e.NewValue;
                }

                // Only a differing value pauses the poller and marks the list dirty; the new date
                // reaches the user through the binding or through UpdateControls.
                if (user.workspaceUser.currentProjectStartDate != newVal)
                {
                    PrepareForSave(user);
                }
            }
        }

        //Called from dynamically loaded items so it cannot be at the user control level
        private void dtpEndTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Same handling as the start picker, for the end date.
            DateTimePicker dtp = sender as DateTimePicker;
            if (dtp != null)
            {
                WorkspaceUser user = dtp.DataContext as WorkspaceUser;
                DateTime newVal = DateTime.MinValue;
                if (e.NewValue != null)
                {
                    newVal = (DateTime)e.NewValue;
                }

                if (user.workspaceUser.currentProjectEndDate != newVal)
                {
                    PrepareForSave(user);
                }
            }
        }

        private void usersViewerControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus is a bubbling routed event, so this also runs when any child control loses
            // focus; each time, pending changes are written if the list is dirty.
            SaveUsers(false);
        }
    }
}
