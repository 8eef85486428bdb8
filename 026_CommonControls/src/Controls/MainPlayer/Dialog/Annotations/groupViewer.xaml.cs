using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Data;
using DatabaseCOM;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Controls.DataGrids;
using System.Threading;
using System.Runtime.Serialization;
using Xceed.Wpf.Toolkit;
using System.Collections.ObjectModel;
using IXVELIO.WPF.Transversing;
using Npgsql;
using System.IO;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for groupViewer.xaml
    /// </summary>
    public partial class groupsViewer : UserControl, INotifyPropertyChanged
    {
        #region Event Handlers
        /// <summary>
        /// Raised when a save during close hits a recovered connection error, so that the owner can
        /// shut the view.
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;
        #endregion
        #region Event Methods
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }
        #endregion
        #region PropertyChangedEventHandler


        private ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights> _workspaceMemberRights;


        public ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights> workspaceMemberRights
        {
            get { return _workspaceMemberRights; }
            set
            {
                if (Equals(_workspaceMemberRights, value))
                    return;
                _workspaceMemberRights = value;
                OnPropertyChanged(nameof(workspaceMemberRights));
            }
        }
        private ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights> _workspaceMemberRightsWithOverrides;
        public ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights> workspaceMemberRightsWithOverrides
        {
            get { return _workspaceMemberRightsWithOverrides; }
            set
            {
                if (Equals(_workspaceMemberRightsWithOverrides, value))
                    return;
                _workspaceMemberRightsWithOverrides = value;
                OnPropertyChanged(nameof(workspaceMemberRightsWithOverrides));
            }
        }


        private ObservableCollection<groupsSelector.Groups> _groups;
        /// <summary>
        /// Gets or sets the all the available groups. Some be be include some may be excluded
        /// It is expected that the GroupDetails of each group is complete and as read from the database.
        /// </summary>
        /// <value>
        /// The groups.
        /// </value>
        public ObservableCollection<groupsSelector.Groups> groups
        {
            get { return _groups; }
            // The derived lists are raised as well because they have no setters of their own.
            set
            {
                if (Equals(_groups, value))
                    return;
                _groups = value;
                OnPropertyChanged(nameof(includedGroups));
                OnPropertyChanged(nameof(excludedGroups));
                OnPropertyChanged(nameof(groups));
            }
        }

        /// <summary>
        /// Gets the included groups. The user specifies which groups are allowed to access the
        /// workspace and only those are shown
        /// </summary>
        /// <value>
        /// The included groups.
        /// </value>
        public ObservableCollection<groupsSelector.Groups> includedGroups
        {
            // A new collection is built on every read. Bindings therefore see a new ItemsSource
            // whenever includedGroups is raised, and edits to the returned collection do not touch
            // groups. Returns null while groups is null.
            get { return groups?.Where(x => x.IncludeGroup).ToObservableCollection(); }
        }

        /// <summary>
        /// Gets the excluded groups. These are groups that are not allowed to access
        /// the workspace.
        /// </summary>
        /// <value>
        /// The excluded groups.
        /// </value>
        public ObservableCollection<groupsSelector.Groups> excludedGroups
        {
            get { return groups?.Where(x => !x.IncludeGroup).ToObservableCollection(); }
        }

        /// <summary>
        /// Gets the date time current culture format string.
        /// </summary>
        /// <value>
        /// The date time current culture format string.
        /// </value>
        public string DateTimeCurrentCultureFormatString
        {
            // Combines the culture's short date and short time patterns. For example, "dd/MM/yyyy"
            // and "HH:mm" give "dd/MM/yyyy HH:mm".
            get
            {
                var inst = InstanceManager.Instance;
                return inst.currentCulture.DateTimeFormat.ShortDatePattern + " " + inst.currentCulture.DateTimeFormat.ShortTimePattern;
            }
        }


        private WorkspaceDetails m_CurrentWorkspace;
        /// <summary>
        /// Gets or sets the current workspace. From this the Groups are set up
        /// </summary>
        /// <value>
        /// The current workspace.
        /// </value>
        public WorkspaceDetails CurrentWorkspace
        {
            get { return m_CurrentWorkspace; }
            set
            {
                if (Equals(m_CurrentWorkspace, value))
                    return;
                m_CurrentWorkspace = value;
                OnPropertyChanged(nameof(CurrentWorkspace));
                if (value != null)
                {
                    SetUpGroups(value.WorkspaceID);
                    // Set up any groups that needs to included in the forms
                    //
                    OnPropertyChanged(nameof(includedGroups));
                }

            }
        }

        /// <summary>
        /// Sets up groups. This needs to be called to specify the workspace which then allows
        /// the included and excluded groups to be displayed. The are two list these groups and
        /// the users that have access
        /// </summary>
        /// <param name="iWorkspaceID">The i workspace identifier.</param>
        public void SetUpGroups(int iWorkspaceID)
        {
            CloseGetWorkspaceGroupsThread();
            var dt = cPostGresDatabase.Instance().Workspaces_GetWorkspaceMemberGroups(iWorkspaceID);
            // The group information is inside the DataTable. Need to extract and rearrange as required
            groups = axPlayerController.annotations.GetGroupDetailsFromDataTable(dt, iWorkspaceID);
            if (IsLoaded)
                CreateGetWorkspaceGroupsThread(iWorkspaceID);
        }

        private bool m_bRequireSave;
        /// <summary>
        /// Gets or sets a value indicating whether [require save]. If require save is
        /// true then a check is done if anything has change and writtedn back to the database
        /// If nothing has changed then it doesn't have to save
        /// </summary>
        /// <value>
        ///   <c>true</c> if [require save]; otherwise, <c>false</c>.
        /// </value>
        private bool requireSave
        {
            get { return m_bRequireSave; }
            set
            {
                if (m_bRequireSave == value)
                    return;
                m_bRequireSave = value;
                OnPropertyChanged("requireSave");
            }
        }


        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">The name of the property that change.</param>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private bool _bManageProjects;
        /// <summary>
        /// Gets or sets a value indicating whether this instance can Manage projects.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can Manage projects; otherwise, <c>false</c>.
        /// </value>
        public bool ManageProjects
        {
            get { return _bManageProjects; }
            set
            {
                if (_bManageProjects == value)
                    return;
                _bManageProjects = value;
                OnPropertyChanged(nameof(ManageProjects));
            }
        }

        private bool _bManageUsers;
        /// <summary>
        /// Gets or sets a value indicating whether this instance can Manage users.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can Manage users; otherwise, <c>false</c>.
        /// </value>
        public bool ManageUsers
        {
            get { return _bManageUsers; }
            set
            {
                if (_bManageUsers == value)
                    return;
                _bManageUsers = value;
                OnPropertyChanged(nameof(ManageUsers));
            }
        }


        #region Instance Data

        private AXPlayerController _axPlayerController;
        /// <summary>
        /// Gets or sets the ax player controller.
        /// </summary>
        /// <value>
        /// The ax player controller.
        /// </value>
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged(nameof(axPlayerController));
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="groupsViewer"/> class.
        /// </summary>
        public groupsViewer() : base()
        {
            InitializeComponent();
            // Get the central instance
            axPlayerController = AXPlayerController.Instance(null);
            // The handlers on the singleton and the poller live only while the control is loaded.
            Loaded += groupsViewerControl_Loaded;
        }

        private void groupsViewerControl_Loaded(object sender, RoutedEventArgs e)
        {
            axPlayerController.annotations.ReconnectDBEvent -= Annotations_ReconnectDBEvent;
            axPlayerController.annotations.PropertyChanged -= Annotations_PropertyChanged;
            axPlayerController.annotations.ReconnectDBEvent += Annotations_ReconnectDBEvent;
            axPlayerController.annotations.PropertyChanged += Annotations_PropertyChanged;
            if (CurrentWorkspace != null)
                CreateGetWorkspaceGroupsThread(CurrentWorkspace.WorkspaceID);
        }

        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Polling stops on logout. It is not restarted here when a user logs in again.
            if (e.PropertyName == "loggedInUser" && axPlayerController.annotations.loggedInUser == null)
            {
                CloseGetWorkspaceGroupsThread();
            }
        }

        /// <summary>
        /// After a reconnect the poller is restarted so that it opens a fresh connection with the
        /// current settings.
        /// </summary>
        private void Annotations_ReconnectDBEvent(object sender, EventArgs e)
        {
            string strNetworkLocation = "";
            string strFilePath = "";
            string strServer = "";
            string strPassword = "";

            cPostGresDatabase.GetDBConnection(ref strNetworkLocation, ref strFilePath, ref strServer, ref strPassword);
            CloseGetWorkspaceGroupsThread();
            if (CurrentWorkspace != null)
                CreateGetWorkspaceGroupsThread(CurrentWorkspace.WorkspaceID);
        }

        private void groupsViewer_LicenseImported(object sender, EventArgs e)
        {
            CheckUserAccess();
        }

        /// <summary>
        /// Checks the user access.
        /// </summary>
        public void CheckUserAccess()
        {
            ManageUsers = false;
            ManageProjects = false;
            if (CurrentWorkspace != null && axPlayerController.annotations.loggedInUser != null)
            {
                var userRights = CurrentWorkspace.GetRights(axPlayerController.annotations.loggedInUser.ID);
                ManageUsers = CreateUser.CanManageUsers(userRights);
                ManageProjects = CreateUser.CanCreateProjects(userRights);
            }
        }

        /// <summary>
        /// Updates the controls. This is required so the that the users rights are done
        /// after the default rights. This effectively only applies to the Overrides rights because
        /// otherwise putting this control in a datagrid and it doesn't load properly until scrolled
        /// away and back again.
        /// </summary>
        private void UpdateControls()
        {
            var grids = DataGridRows.GetDataGridRows(IncludedMembers);
            if (grids != null && grids.Count() > 0)
            {
                var startTimeColumn = IncludedMembers.Columns[1];
                var endTimeColumn = IncludedMembers.Columns[2];
                foreach (DataGridRow gridRow in grids)
                {
                    // This updates the binding because when the DataTimePicker isn't
                    // loaded the binding doesn't stick.
                    var item = startTimeColumn.GetCellContent(gridRow) as ContentPresenter;
                    if (item != null)
                    {
                        var d = item.FindVisualChild<DateTimePicker>();
                        if (d != null)
                        {
                            var expression1 = d.GetBindingExpression(DateTimePicker.ValueProperty);
                            if (expression1 != null)
                                expression1.UpdateSource();
                        }
                    }
                    item = endTimeColumn.GetCellContent(gridRow) as ContentPresenter;
                    if (item != null)
                    {
                        var d = item.FindVisualChild<DateTimePicker>();
                        if (d != null)
                        {
                            var expression1 = d.GetBindingExpression(DateTimePicker.ValueProperty);
                            if (expression1 != null)
                                expression1.UpdateSource();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save group settings. These are the settings for the required projects
        /// </summary>
        public bool SaveGroupSettings(bool bIsClosing)
        {
            if (CurrentWorkspace != null && requireSave)
            {
                SuspendGetWorkspaceGroupsThread();
                var db = cPostGresDatabase.Instance();
                db.BeginTransaction();
                try
                {
                    // This is require because other control may not have been loaded
                    // and then doesn't take the Dates
                    UpdateControls();
                    //
                    // The included groups are to be written back to the database
                    db.Workspaces_UpdateWorkspaceMembersGroup(CurrentWorkspace.WorkspaceID, includedGroups.Select(x => x.groupDetails).ToList());
                    // The modified rights are to be written back to database
                    db.Workspaces_SetWorkspaceRightsOverride(CurrentWorkspace.WorkspaceID, workspaceMemberRightsWithOverrides.ToList());
                    db.Commit();
                    // The flag is cleared only once the edits are committed, so a failed save
                    // keeps them for the next one and reports false.
                    requireSave = false;
                    return true;
                }
                catch (NpgsqlException ex)
                {
                    db.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    // When the control is closing and the connection was recovered, ExitEvent is
                    // raised so that the owner can close.
                    if (bIsClosing)
                        OnExit(new EventArgs()); // Need to exit on NET or machine switch
                }
                catch (IOException ex)
                {
                    db.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    if (bIsClosing)
                        OnExit(new EventArgs()); // Need to exit on NET or machine switch
                }
                catch (UnrecognisedPglException ex)
                {
                    db.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    if (bIsClosing)
                        OnExit(new EventArgs()); // Need to exit on NET or machine switch
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                    {
                        return false;
                    }
                    if (bIsClosing)
                        OnExit(new EventArgs()); // Need to exit on NET or machine switch
                }
                finally
                {
                    // This runs on every path, including early returns, so polling always resumes
                    // after an attempted save.
                    ResumeGetWorkspaceGroupsThread();
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Saves with closing = true. If the save fails, the event is marked handled.
        /// </summary>
        private void groupsViewerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!SaveGroupSettings(true))
                e.Handled = true;
            CloseGetWorkspaceGroupsThread();
            axPlayerController.annotations.ReconnectDBEvent -= Annotations_ReconnectDBEvent;
            axPlayerController.annotations.PropertyChanged -= Annotations_PropertyChanged;
        }

        #endregion

        #region Event Handling
        /// <summary>
        /// Handles the ValueChanged event of the dtpStartTime control. This is for the
        /// the include groups
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}" /> instance containing the event data.</param>
        private void dtpStartTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The selected row is the one being edited. Only the flag matters here, and the value
            // reaches the group through the binding.
            if (IncludedMembers.SelectedItem != null)
            {
                var item = (groupsSelector.Groups)IncludedMembers.SelectedItem;
                requireSave = true;
            }
        }


        /// <summary>
        /// Handles the ValueChanged event of the dtpEndTime control. This is for the
        /// include groups
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}" /> instance containing the event data.</param>
        private void dtpEndTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (IncludedMembers.SelectedItem != null)
            {
                var item = (groupsSelector.Groups)IncludedMembers.SelectedItem;
                requireSave = true;
            }
        }

        /// <summary>
        /// Any loss of focus inside the control triggers a save. The save does nothing unless a
        /// change was flagged.
        /// </summary>
        private void groupsViewerControl_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveGroupSettings(false);
        }


        /// <summary>
        /// Handles the Click event of the buttonAddUsers control. Click on add
        /// users button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void buttonAddUsers_Click(object sender, RoutedEventArgs e)
        {
            // The selector's result is not read back here. The poller picks up any changes to the
            // rights.
            var selector = new usersSelector() { Owner = this.FindParentWindow() };
            // This will need to include the groups in it. This is so that it loads the users associated with the group
            // too. This isn't done because if a user has been added specifically but isn't in a group this won't be shown
            // so we need to keep both of them
            selector.CopyUsers(workspaceMemberRights);
            selector.WorkspaceID = CurrentWorkspace.WorkspaceID;
            selector.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the buttonAddGroups control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void buttonAddGroups_Click(object sender, RoutedEventArgs e)
        {
            var selector = new groupsSelector() { Owner = this.FindParentWindow() };
            // This ensure all group are loaded, included and excluded.
            selector.CopyGroups(groups);
            selector.WorkspaceID = CurrentWorkspace.WorkspaceID;
            var result = selector.ShowDialog();
            // Only an OK result replaces the groups and marks the workspace for saving.
            if (result == true)
            {
                // The groups are copied back because the groupSelector class is required
                // to pickup non IA Projects related information
                groups = selector.groups; ;
                OnPropertyChanged(nameof(CommonControls.Controls.MainPlayer.Dialog.Annotations.groupsViewer.includedGroups));
                requireSave = true;
            }
        }
        #endregion

        #region Threading
        private BackgroundWorker backgroundWorkerGetWorkspaceGroups = null;
        /// <summary>
        /// Does nothing while a worker exists, so CloseGetWorkspaceGroupsThread must run first when
        /// the workspace changes.
        /// </summary>
        private void CreateGetWorkspaceGroupsThread(int iWorkspaceID)
        {
            if (this.backgroundWorkerGetWorkspaceGroups == null)
            {
                this.backgroundWorkerGetWorkspaceGroups = new BackgroundWorker();
                this.backgroundWorkerGetWorkspaceGroups.WorkerSupportsCancellation = true;
                this.backgroundWorkerGetWorkspaceGroups.DoWork += backgroundWorkerGetWorkspaceGroups_DoWork;
                this.backgroundWorkerGetWorkspaceGroups.RunWorkerAsync(iWorkspaceID);
            }
        }

        /// <summary>
        /// Only requests cancellation and drops the reference. The old worker ends at its next
        /// CancellationPending check and closes its own connection.
        /// </summary>
        private void CloseGetWorkspaceGroupsThread()
        {
            if (this.backgroundWorkerGetWorkspaceGroups != null)
            {
                this.backgroundWorkerGetWorkspaceGroups.CancelAsync();
                this.backgroundWorkerGetWorkspaceGroups = null;
            }
        }


        /// <summary>
        /// Sets the threads database connections. This is required as a thread can not share a 
        /// DB connection with its parent. This creates a clone of the values so that these can be given
        /// to thread to open their own connection
        /// </summary>
        /// <returns>List of string of the required database attributes</returns>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            string strNetworkLocation = "";
            string strFilePath = "";
            string strServer = "";
            string strPassword = "";

            cPostGresDatabase.GetDBConnection(ref strNetworkLocation, ref strFilePath, ref strServer, ref strPassword);
            return new AnnotationsDBHelper(true, strNetworkLocation, strFilePath, strServer, strPassword);
        }

        /// <summary>
        /// Used to suspend the thread getWorkspaceGroupsThread from accessing the database
        /// </summary>
        private void SuspendGetWorkspaceGroupsThread()
        {
            bSuspendGetWorkspaceGroupsThread = true;
            if (backgroundWorkerGetWorkspaceGroups != null)
                while (!bGetWorkspaceGroupsThreadSuspended)
                {
                    Thread.Sleep(10);
                    System.Windows.Application.Current.DoEvents();
                }
        }

        /// <summary>
        /// Used to resume the thread getWorkspaceGroupsThread so that it can access the database
        /// </summary>
        private void ResumeGetWorkspaceGroupsThread()
        {
            // Only clears the request. The worker clears its acknowledgement itself on its next
            // pass.
            bSuspendGetWorkspaceGroupsThread = false;
        }

        private volatile bool bSuspendGetWorkspaceGroupsThread = false;
        private volatile bool bGetWorkspaceGroupsThreadSuspended = false;

        /// <summary>
        /// Check if the new values of workspace participation has changed. This is only 
        /// for the include groups the data is then written back to the groups and a
        /// OnPropertyChanged is called to ensure that the user interface gets updated
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="iWorkspaceID">The i workspace identifier.</param>
        /// <returns></returns>
        private bool CheckGroupChanges(DataTable dt, int iWorkspaceID)
        {
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                bool bHasChanged = false;
                foreach (DataRow dr in dt.Rows)
                {
                    // A group is included only when its row has a workspace_id equal to this
                    // workspace. A NULL or a different ID marks it excluded.
                    var bIncludeGroup = dr["workspace_id"] != DBNull.Value && Convert.ToInt32(dr["workspace_id"]) == iWorkspaceID;
                    int iID = Convert.ToInt32(dr["group_id"]);
                    var startDate = IrisDB.cPostGresDatabase.GetStartDate(dr["start_date"]);
                    var endDate = IrisDB.cPostGresDatabase.GetEndDate(dr["end_date"]);

                    // DateTime.MinValue stands for "no date" and is kept as it is. Any other value
                    // is converted to local time so that it compares equal to what the pickers
                    // hold.
                    if (startDate != DateTime.MinValue)
                        startDate = startDate.ToLocalTime();
                    if (endDate != DateTime.MinValue)
                        endDate = endDate.ToLocalTime();

                    // Find the group in the date table
                    var group = groups.FirstOrDefault(x => x.groupDetails.ID == iID);
                    if (group != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The flag is checked again on the UI thread because a save may have
                            // begun after the worker read the rows. Without this check, a poll
                            // could overwrite dates the user has just edited.
                            if (!bSuspendGetWorkspaceGroupsThread)
                            {
                                if (group.IncludeGroup != bIncludeGroup)
                                {
                                    group.IncludeGroup = bIncludeGroup;
                                    bHasChanged = true;
                                }
                                if (group.groupDetails.currentProjectStartDate != startDate)
                                {
                                    group.groupDetails.currentProjectStartDate = startDate;
                                    bHasChanged = true;
                                }
                                if (group.groupDetails.currentProjectEndDate != endDate)
                                {
                                    group.groupDetails.currentProjectEndDate = endDate;
                                    bHasChanged = true;
                                }
                            }
                        });
                    }
                }
                if (bHasChanged)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        OnPropertyChanged(nameof(CommonControls.Controls.MainPlayer.Dialog.Annotations.groupsViewer.includedGroups));
                    });

                }
            }
            return true;
        }

        /// <summary>
        /// Refreshes the group information in a thread context. In particular 
        /// Need to get the access rights for the current user. And set the 
        /// List of the participation details. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void backgroundWorkerGetWorkspaceGroups_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            // The thread database connection 
            var db = SetThreadsDBConnections();
            // The workspace that is being investigated and may change
            var iWorkspaceID = Convert.ToInt32(e.Argument);

            if (worker != null)
            {
                while (!worker.CancellationPending)
                {
                    if (!bSuspendGetWorkspaceGroupsThread)
                    {
                        // Clearing the acknowledgement here means a later suspend request has to
                        // wait for the else branch below to set it again.
                        bGetWorkspaceGroupsThreadSuspended = false;
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // We are not suspending. 
                        if (!bSuspendGetWorkspaceGroupsThread && db != null)
                        {

                            try
                            {
                                var sqlDatabase = db.GetDB();
                                if (sqlDatabase != null)
                                {
                                    // Get the latest participation details to see if they have changed
                                    var dt = sqlDatabase.Workspaces_GetWorkspaceMemberGroups(iWorkspaceID);
                                    CheckGroupChanges(dt, iWorkspaceID);
                                    if (!bSuspendGetWorkspaceGroupsThread)
                                    {
                                        Thread.Sleep(500);

                                        List<int> groupIDs = null;
                                        if (axPlayerController.annotations.loggedInUser != null)
                                        {
                                            groupIDs = axPlayerController.annotations.loggedInUser.GroupIDs;
                                        }
                                        var dt2 = sqlDatabase.Workspaces_GetWorkspaceMemberRights(iWorkspaceID, groupIDs);

                                        if (!bSuspendGetWorkspaceGroupsThread)
                                        {

                                            //// Update the current users rights settings
                                            workspaceMemberRights = axPlayerController.annotations.GetWorkspaceMemberDetailsFromDataTable(dt2, iWorkspaceID);
                                            // Update the list of groups which has 
                                            workspaceMemberRightsWithOverrides = new ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights>(workspaceMemberRights.Where(x => x.overrideRights != null));
                                            // The pause is skipped if a suspend was requested
                                            // meanwhile, so the save waiting in
                                            // SuspendGetWorkspaceGroupsThread is not held up.
                                            if(bSuspendGetWorkspaceGroupsThread == false) Thread.Sleep(500);
                                        }
                                    }
                                }
                            }
                            catch (NpgsqlException ex)
                            {
                                // There was a problem with the database, 
                                System.Windows.Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });
                                // BeginInvoke is used here so the worker does not block on the UI
                                // thread while marking the connection closed. The loop then keeps
                                // polling.
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { axPlayerController.annotations.CurrentConnectionOpen = false; }));
                            }
                            catch (IOException ex)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { axPlayerController.annotations.CurrentConnectionOpen = false; }));
                            }
                            catch (UnrecognisedPglException ex)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { axPlayerController.annotations.CurrentConnectionOpen = false; }));
                            }
                            catch (Exception)
                            { 
                                // Ignore other exceptions
                            }
                        }
                    }
                    else bGetWorkspaceGroupsThreadSuspended = true;
                    // Just a little slow down to add a little latency before next loop
                    for (int i = 0; i < 500; i++)
                    {
                        // The wait ends early when a suspend is pending but not yet acknowledged.
                        // The next pass then reaches the acknowledgement within about 10 ms
                        // instead of up to 5 s.
                        if (!worker.CancellationPending)
                        {
                            if (bSuspendGetWorkspaceGroupsThread && !bGetWorkspaceGroupsThreadSuspended)
                                break;
                            Thread.Sleep(10);
                        }
                    }
                }
            }
            if (db != null)
            {
                db.CloseConnectionAndDestroyInstance();
            }
        }

        #endregion

        #region Permissions
        /// <summary>
        /// Pauses polling so that the next poll cannot overwrite the edited row. The backing field
        /// is set directly, so no PropertyChanged is raised for requireSave. The worker stays
        /// paused until SaveGroupSettings reaches its finally block.
        /// </summary>
        private void PrepareForSave(IAProjectsResults.WorkspaceGroupMemberRights rowData)
        {
            if (rowData != null)
            {
                SuspendGetWorkspaceGroupsThread();
                m_bRequireSave = true;
            }
        }

        /// <summary>
        /// The check boxes are bound OneWay, so a click changes only the check box. The change is
        /// written back by rebuilding overrideRights from a bitmask in which each right is one bit.
        /// For example, with rights = 3, checking ORs in 8 and unchecking ANDs with ~8. An
        /// indeterminate (null) state leaves the mask unchanged.
        /// </summary>
        private void HandleUserRightsChange(object sender, CreateUser.eUserRights rights)
        {
            if (sender is CheckBox checkBox)
                if (checkBox.DataContext is IAProjectsResults.WorkspaceGroupMemberRights rowInformation)
                {
                    PrepareForSave(rowInformation);
                    if (((CheckBox)sender).IsChecked != null)
                    {
                        int iOverrideMask = rowInformation.overrideRights.ToBitmask();
                        if (((CheckBox)sender).IsChecked == true)
                            iOverrideMask |= (int)Math.Pow(2, (Convert.ToInt32(rights)));
                        else
                            iOverrideMask &= ~(1 << Convert.ToInt32(rights));
                        rowInformation.overrideRights = CommonControls.Code.MainPlayer.Data.Annotations.GetRightsInfo(iOverrideMask);
                        // A change to the logged-in user's own row updates ManageUsers at once,
                        // which enables or disables the grid and the buttons bound to it.
                        if (rowInformation.userID == axPlayerController.annotations.loggedInUser.ID)
                        {
                            ManageUsers = CreateUser.CanManageUsers(iOverrideMask);
                        }
                    }
                }
        }

        private void ManageUsers_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.MANAGE_USERS);
        }

        private void CreateProjects_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.CREATE_PROJECTS);
        }

        private void EditProjects_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.EDIT_PROJECTS);
        }

        private void DeleteProjects_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.DELETE_PROJECTS);
        }

        private void RenameProjects_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.RENAME_PROJECTS);
        }

        private void MessageBoard_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.MESSAGE_BOARD);
        }

        private void AnnotationMessages_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.ANNOTATION_MESSAGES);
        }

        private void AnnotationDrawings_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.ANNOTATION_DRAWINGS);
        }

        private void DeleteMessages_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.DELETE_MESSAGES);
        }

        /// <summary>
        /// Handles the Click event of the AddAttachmentCheckBox XAML control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AddAttachmentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.ADD_ATTACHMENTS);
        }
        private void ImportSegmentData_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.IMPORT_SEGMENT_DATA);
        }
        /// <summary>
        /// Handles the Click event of the SetQCResult control. This sets the QC
        /// result of a task to qc_accept etc
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SetQCResult_Click(object sender, RoutedEventArgs e)
        {
            HandleUserRightsChange(sender, CreateUser.eUserRights.SET_QC_RESULT);
        }
        #endregion
    }
}
