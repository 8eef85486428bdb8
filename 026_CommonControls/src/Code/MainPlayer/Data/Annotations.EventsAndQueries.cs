using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using CommonControls.resources;
using CommonControls.Code.MainPlayer.Projects;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using WorkspaceGroups = CommonControls.Controls.MainPlayer.Dialog.Annotations.groupsSelector.Groups;
using eUserRights = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Members the other Annotations parts use.
    /// </summary>
    public partial class Annotations
    {
        /// <summary>
        /// Every user right as in Rights.ToBitmask: bit (1 &lt;&lt; right) set for each right
        /// (the rights run from 0 to the last one). A constant, so that the type loads without WPF
        /// (eUserRights lies in a WPF control).
        /// </summary>
        public static readonly int AllPrivileges = (1 << ((int)eUserRights.EDIT_IMAGE_OR_TEXT_OVERLAY + 1)) - 1;

        // The licence generator's access key: hidden, not in the code base, so it stays unset and
        // LicenseGenerator refuses every licence asked for with it.
        public static string sLICGENKEY;

        // The attachment the upload (download) loop is working on; null when it is idle.
        public ChatMessage.Attachments CurrentAttachmentUploading { get; set; }
        public ChatMessage.Attachments CurrentAttachmentDownloading { get; set; }
        public ObservableCollection<ChatMessage> ClipboardAttachments { get; set; }
        public ObservableCollection<AnnotationDrawingShape> annotationDrawingShapes { get; set; } = new ObservableCollection<AnnotationDrawingShape>();
        public ObservableCollection<int> SelectedShapeIDs { get; set; } = new ObservableCollection<int>();
        public bool AutoLoggedInEnabled { get; set; }
        public ActiveDirectorySettings activeDirectorySettings { get; set; }
        // True once GetActiveDirectorySettings found Active Directory enabled in the database.
        public bool ActiveDirectoryDetected => activeDirectorySettings != null && activeDirectorySettings.ActiveDirectoryEnabled;
        // The file the annotated frame was last saved to, so a plain Save reuses it; null when
        // none (and after leaving annotation mode).
        public SavedBitmapFileDetails SavedBitmapFile { get; set; }
        public ProjectController projectController { get; set; }
        public AccountManager accountManager { get; set; }
        // Set when a start (command line, hyperlink, auto-login) asks for a project (a QuameRo
        // import) to be opened once the login has finished.
        public bool OpenProjectOnStart { get; set; }
        public bool ImportQuameRoerOnStart { get; set; }

        private string m_sCurrentUploadFolder;
        private string m_sDayTimeUploadSubfolder;
        private AnnotationsDBHelper m_dbHelper;
        // held as object so that the type loads without WPF
        private object _mainPlayer;
        private CommonControls.Controls.MainPlayer.MainPlayer m_mainPlayer
        {
            get { return (CommonControls.Controls.MainPlayer.MainPlayer)_mainPlayer; }
            set { _mainPlayer = value; }
        }
        // The type a new annotation gets (standard or data detection); the web-socket service and
        // the New Annotation command read and set it.
        public Annotation.ANNOTATION_TYPE annotationType;
        // Whether shapes on the clipboard were cut or copied; NONE when nothing is on it.
        public eClipBoardMode clipboardMode { get; set; }
        // The workspaces that hold projects, as read for the logged-in user; dropped at logout.
        public System.Collections.Generic.List<int> workspacesListContainingProjects { get; set; }
        private bool bCheckedWorkspaceIDsUpdated;
        // The tree nodes (project IDs) to select once the workspace view changes; null when none.
        public string sSelectNodesOnWorkspaceChange { get; set; }
        // Width of an annotation's stored thumbnail, as the annotation panel stores them.
        private const int m_iThumbnailWidth = 640;

        // The workers behind the blocking import, export and XML-export calls, their database
        // helpers and the results they hand back ("1" for a workspace import or export that worked).
        private BackgroundWorker backgroundWorkerImportWorkspace;
        private BackgroundWorker backgroundWorkerExportWorkspace;
        private BackgroundWorker backgroundWorkerGenerateXMLFromAnnotations;
        private AnnotationsDBHelper threadDBHelperImportWorkspace;
        private AnnotationsDBHelper threadDBHelperExportWorkspace;
        private AnnotationsDBHelper threadDBHelperGenerateXMLFromAnnotations;
        private string sImportWorkspaceResult;
        private string sExportWorkspaceResult;
        private SaveAnnotationsXMLResults GenerateXMLFromAnnotationsResult;

        public event EventHandler<SyncedAnnotationEventArgs> SyncedAnnotationEvent;
        public void OnSyncedAnnotation(SyncedAnnotationEventArgs args)
        {
            if (SyncedAnnotationEvent != null)
                SyncedAnnotationEvent(this, args);
        }
        public event EventHandler<GenerateAnnotationThumbnailsEventArgs> GenerateAnnotationThumbnailsEvent;
        public void OnGenerateAnnotationThumbnails(GenerateAnnotationThumbnailsEventArgs args)
        {
            if (GenerateAnnotationThumbnailsEvent != null)
                GenerateAnnotationThumbnailsEvent(this, args);
        }
        public event EventHandler<ChangedCurrentWorkspaceArgsArgs> ChangedCurrentWorkspaceEvent;
        public void OnChangedCurrentWorkspace(ChangedCurrentWorkspaceArgsArgs args)
        {
            if (ChangedCurrentWorkspaceEvent != null)
                ChangedCurrentWorkspaceEvent(this, args);
        }
        public event EventHandler<CreatedWorkspaceArgsArgs> CreatedWorkspaceEvent;
        public void OnCreatedWorkspace(CreatedWorkspaceArgsArgs args)
        {
            if (CreatedWorkspaceEvent != null)
                CreatedWorkspaceEvent(this, args);
        }
        public event EventHandler<DeletedWorkspaceArgsArgs> DeletedWorkspaceEvent;
        public void OnDeletedWorkspace(DeletedWorkspaceArgsArgs args)
        {
            if (DeletedWorkspaceEvent != null)
                DeletedWorkspaceEvent(this, args);
        }
        public event EventHandler<EventArgs> ImportedWorkspaceEvent;
        public void OnImportedWorkspace(EventArgs args)
        {
            if (ImportedWorkspaceEvent != null)
                ImportedWorkspaceEvent(this, args);
        }
        public event EventHandler<EventArgs> ExportedWorkspaceEvent;
        public void OnExportedWorkspace(EventArgs args)
        {
            if (ExportedWorkspaceEvent != null)
                ExportedWorkspaceEvent(this, args);
        }

        // The project members (and the System account) shown as contacts in the chat; null when no
        // project is open.
        public ObservableCollection<IndividualContact> usersInChat { get; set; }
        // The ID of the System account, found by GetUsersInChat; its messages are not the user's.
        public int m_iSystemID;
        // True while a shape is dragged on the annotation layer.
        public bool MoveShape { get; set; }
        // True while the workspace view generates project thumbnails, so a second run waits.
        public bool bIsBusyGeneratingThumbnails { get; set; }
        // Inactivity before a user is signed out, in seconds; 0 turns the sign-out off.
        public int InactiveSecsToSignOut { get; set; } = iDefaultInactiveMinsToSignOut * 60;
        // The unzipped package folder being deleted now (one of directoriesToDelete); null when none.
        public string CurrentDirectoryDeleting { get; set; }

        private int m_projectIDOfMissingThumbnail = -1;
        /// <summary>
        /// The project whose thumbnail the workspace view found missing (-1 for none); the web
        /// socket publisher watches it to ask the web page for one.
        /// </summary>
        public int projectIDOfMissingThumbnail
        {
            get { return m_projectIDOfMissingThumbnail; }
            set
            {
                if (m_projectIDOfMissingThumbnail == value)
                    return;
                m_projectIDOfMissingThumbnail = value;
                OnPropertyChanged("projectIDOfMissingThumbnail");
            }
        }

        public event EventHandler<SyncedDataDetectionsListEventArgs> SyncedDataDetectionsListEvent;
        public void OnSyncedDataDetectionsList(SyncedDataDetectionsListEventArgs args)
        {
            if (SyncedDataDetectionsListEvent != null)
                SyncedDataDetectionsListEvent(this, args);
        }
        public event EventHandler<SyncedIAProjectsEventArgs> SyncedIAProjectsEvent;
        public void OnSyncedIAProjects(SyncedIAProjectsEventArgs args)
        {
            if (SyncedIAProjectsEvent != null)
                SyncedIAProjectsEvent(this, args);
        }
        public event EventHandler<SyncedIAWorkspaceSettingsEventArgs> SyncedIAWorkspaceSettingsEvent;
        public void OnSyncedWorkspaceSettings(SyncedIAWorkspaceSettingsEventArgs args)
        {
            if (SyncedIAWorkspaceSettingsEvent != null)
                SyncedIAWorkspaceSettingsEvent(this, args);
        }
        public event EventHandler<SyncedIAWorkspacesEventArgs> SyncedIATreeEvent;
        public void OnSyncedIATree(SyncedIAWorkspacesEventArgs args)
        {
            if (SyncedIATreeEvent != null)
                SyncedIATreeEvent(this, args);
        }
        public event EventHandler<SyncedDataDetectionEventArgs> SyncedDataDetectionEvent;
        public void OnSyncedDataDetection(SyncedDataDetectionEventArgs args)
        {
            if (SyncedDataDetectionEvent != null)
                SyncedDataDetectionEvent(this, args);
        }
        public event EventHandler<ChangedProjectUsersArgs> ChangedProjectUsersEvent;
        public void OnChangedProjectUsers(ChangedProjectUsersArgs args)
        {
            if (ChangedProjectUsersEvent != null)
                ChangedProjectUsersEvent(this, args);
        }
        public event EventHandler<ReceivedAnnotationMessageEventArgs> ReceivedGeneralMessageEvent;
        public void OnReceivedGeneralMessage(ReceivedAnnotationMessageEventArgs args)
        {
            if (ReceivedGeneralMessageEvent != null)
                ReceivedGeneralMessageEvent(this, args);
        }
        public event EventHandler<ReceivedAnnotationMessageEventArgs> ReceivedAnnotationMessageEvent;
        public void OnReceivedAnnotationMessage(ReceivedAnnotationMessageEventArgs args)
        {
            if (ReceivedAnnotationMessageEvent != null)
                ReceivedAnnotationMessageEvent(this, args);
        }
        public event EventHandler<ReceivedAnnotationMessageEventArgs> ReceivedDataDetectionMessageEvent;
        public void OnReceivedDataDetectionMessage(ReceivedAnnotationMessageEventArgs args)
        {
            if (ReceivedDataDetectionMessageEvent != null)
                ReceivedDataDetectionMessageEvent(this, args);
        }
        public event EventHandler<StartSyncProjectsEventArgs> StartSyncProjectsEvent;
        public void OnStartSyncProjects(StartSyncProjectsEventArgs args)
        {
            if (StartSyncProjectsEvent != null)
                StartSyncProjectsEvent(this, args);
        }
        public event EventHandler<EventArgs> StopSyncProjectsEvent;
        public void OnStopSyncProjects(EventArgs args)
        {
            if (StopSyncProjectsEvent != null)
                StopSyncProjectsEvent(this, args);
        }
        public event EventHandler<StartSyncWorkspacesEventArgs> StartSyncWorkspacesEvent;
        public void OnStartSyncWorkspaces(StartSyncWorkspacesEventArgs args)
        {
            if (StartSyncWorkspacesEvent != null)
                StartSyncWorkspacesEvent(this, args);
        }
        public event EventHandler<GenerateIAProjectThumbnailsEventArgs> GenerateIAProjectThumbnailsEvent;
        public void OnGenerateIAProjectThumbnails(GenerateIAProjectThumbnailsEventArgs args)
        {
            if (GenerateIAProjectThumbnailsEvent != null)
                GenerateIAProjectThumbnailsEvent(this, args);
        }
        public event EventHandler<WriteAssetPackageBackToProjectEventArgs> WriteAssetPackageBackToProjectEvent;
        public void OnWriteAssetPackageBackToProject(WriteAssetPackageBackToProjectEventArgs args)
        {
            if (WriteAssetPackageBackToProjectEvent != null)
                WriteAssetPackageBackToProjectEvent(this, args);
        }
        public event EventHandler<SaveWorkspaceDetailsEventArgs> SaveWorkspaceUserDetailsEvent;
        public void OnSaveWorkspaceUserDetails(SaveWorkspaceDetailsEventArgs args)
        {
            if (SaveWorkspaceUserDetailsEvent != null)
                SaveWorkspaceUserDetailsEvent(this, args);
        }
        public event EventHandler<ChangedUserGroupEventArgs> ChangedUserGroupEvent;
        public void OnChangedUserGroup(ChangedUserGroupEventArgs args)
        {
            if (ChangedUserGroupEvent != null)
                ChangedUserGroupEvent(this, args);
        }
        public event EventHandler<AddedAnnotationMessageEventArgs> AddedAnnotationMessageEvent;
        public void OnAddedAnnotationMessage(AddedAnnotationMessageEventArgs args)
        {
            if (AddedAnnotationMessageEvent != null)
                AddedAnnotationMessageEvent(this, args);
        }
        public event EventHandler<EventArgs> ImportedSegmentDataEvent;
        public void OnImportedSegmentData(EventArgs args)
        {
            if (ImportedSegmentDataEvent != null)
                ImportedSegmentDataEvent(this, args);
        }
        public event EventHandler<EventArgs> UpdateAnnotationTimesEvent;
        public void OnUpdateAnnotationTimes(EventArgs args)
        {
            if (UpdateAnnotationTimesEvent != null)
                UpdateAnnotationTimesEvent(this, args);
        }
        public event EventHandler<WorkspaceIDsUpdatedEventArgs> WorkspaceIDsUpdatedEvent;
        public void OnWorkspaceIDsUpdated(WorkspaceIDsUpdatedEventArgs args)
        {
            if (WorkspaceIDsUpdatedEvent != null)
                WorkspaceIDsUpdatedEvent(this, args);
        }
        public event EventHandler<UpdatedProjectEventArgs> UpdatedProjectEvent;
        public void OnUpdatedProject(UpdatedProjectEventArgs args)
        {
            if (UpdatedProjectEvent != null)
                UpdatedProjectEvent(this, args);
        }

        /// <summary>
        /// One page of the IA projects the user is a member of (in IA and temporary workspaces),
        /// with the total count over all pages.
        /// </summary>
        public IAProjectsResults GetIAProjectsForUser(cPostGresDatabase db, int iUserID, int iPageNumber, int iNumItemsPerPage, string sSearchProjectName = null)
        {
            IAProjectsResults result = new IAProjectsResults();
            try
            {
                List<int> iStatuses = new List<int>() { (int)PersonalProjectDetails.PROJECT_STATUS.IA, (int)PersonalProjectDetails.PROJECT_STATUS.TEMPORARY };
                DataTable dt = db.GetIAProjectsForUser(iUserID, iPageNumber, iNumItemsPerPage, iStatuses, sSearchProjectName);
                result.projects = GetIAProjectsFromDataTable(db, dt);
                result.success = true;
            }
            catch (Exception ex)
            {
                result.success = false;
                result.errorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// One page of the projects of a workspace the user may see, with the workspace settings
        /// and, per project, the user's unread project messages. With bReconnectOnDBException a
        /// database failure goes through ReconnectOnDBException; without it (the sync thread, which
        /// has its own handling) it is thrown to the caller.
        /// </summary>
        public IAProjectsResultsWithUnreadMessages GetIAProjectsForWorkspace(cPostGresDatabase db, int iUserID, int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, bool bReconnectOnDBException, string sSearchProjectName = null, List<int> projectIDsFilter = null)
        {
            IAProjectsResultsWithUnreadMessages result = new IAProjectsResultsWithUnreadMessages();
            try
            {
                DataTable dt = db.GetIAProjectsForWorkspace(iUserID, iWorkspaceID, iPageNumber, iNumItemsPerPage, bSortCreationdate, sSearchProjectName, projectIDsFilter);
                result.projects = GetIAProjectsFromDataTable(db, dt);
                foreach (IAProjectDetails project in result.projects.projects)
                {
                    DataTable unread = db.GeneralReceivedMessages_GetNewGeneralReceivedMessages(iUserID, project.ProjectID);
                    int iUnread = unread == null ? 0 : unread.Rows.Count;
                    result.projectIDToUnreadMessages[project.ProjectID] = iUnread;
                    project.numUnreadMessages = iUnread;
                }
                WorkspaceDetails workspace = WorkspaceTree.GetWorkspaceDetails(iWorkspaceID, db);
                if (workspace != null)
                {
                    result.settings = workspace.WorkspaceSettings;
                }
                result.success = true;
            }
            catch (Exception ex)
            {
                if (!bReconnectOnDBException)
                    throw;
                result.success = false;
                result.errorMessage = ex.Message;
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            return result;
        }

        // The rows of GetIAProjectsForUser/GetIAProjectsForWorkspace as projects; full_count is
        // the count over all pages.
        private IAProjects GetIAProjectsFromDataTable(cPostGresDatabase db, DataTable dt)
        {
            IAProjects projects = new IAProjects() { projects = new ObservableCollection<IAProjectDetails>() };
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    projects.totalItems = Convert.ToInt32(row["full_count"]);
                    IAProjectDetails details = GetProjectDetailsFromDataRow(row, Convert.ToInt32(row["project_id"]));
                    if (details != null)
                    {
                        projects.projects.Add(details);
                    }
                }
            }
            UpdateAssetSettingsToUseMasterIfNull(db, projects.projects);
            return projects;
        }

        /// <summary>
        /// The data detection list (JSON) stored with a project; "" when it has none, null when
        /// there is no such project.
        /// </summary>
        public string Project_GetProjectDataDetectionsList(int iProjectID)
        {
            return cPostGresDatabase.Instance().Project_GetProjectDataDetectionsList(iProjectID);
        }

        /// <summary>
        /// The user's asset packages of the project's workspace (get_asset_packages also makes the
        /// user a member of the workspace's projects he may see).
        /// </summary>
        public DataTable GetAssetPackagesForUser(int iUserID, int iProjectID)
        {
            return cPostGresDatabase.Instance().Project_GetAssetPackageForUser(iUserID, iProjectID);
        }

        /// <summary>
        /// Clears the user's stored thumbnails of one page of a workspace's projects (only those in
        /// projectIDsFilter when given) and has them generated again.
        /// </summary>
        public void RefreshIAThumbnails(int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, List<int> projectIDsFilter)
        {
            if (loggedInUser == null)
                return;
            cPostGresDatabase db = cPostGresDatabase.Instance();
            IAProjectsResultsWithUnreadMessages results = GetIAProjectsForWorkspace(db, loggedInUser.ID, iWorkspaceID, iPageNumber, iNumItemsPerPage, false, true, null, projectIDsFilter);
            if (results.success && results.projects.projects.Count > 0)
            {
                db.ResetThumbnails(loggedInUser.ID, results.projects.projects.Select(p => p.ProjectID).ToList());
                foreach (IAProjectDetails project in results.projects.projects)
                {
                    project.Thumbnail = null;
                }
                OnGenerateIAProjectThumbnails(new GenerateIAProjectThumbnailsEventArgs()
                {
                    WorkspaceID = iWorkspaceID,
                    projects = results.projects.projects.ToList()
                });
            }
        }

        /// <summary>
        /// Shares a folder with the given groups (-1 is Everyone); an empty list unshares it.
        /// Both steps are committed together.
        /// </summary>
        public bool UpdateFolderMemberGroups(int iFolderID, List<int> groupIDs)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.BeginTransaction();
            try
            {
                bool bShared = groupIDs != null && groupIDs.Count > 0;
                db.Folders_UpdateSharedFolder(iFolderID, bShared);
                if (bShared)
                {
                    if (groupIDs.Contains(-1))
                    {
                        db.Folders_ShareEveryone(iFolderID);
                    }
                    db.Folders_AddSharedFolders(iFolderID, groupIDs.Where(id => id != -1).Distinct().Select(id => new FolderGroup() { ID = id }).ToList());
                }
                db.Commit();
                return true;
            }
            catch (Exception ex)
            {
                db.Rollback();
                cPostGresDatabase.ReconnectOnDBException(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Makes the given groups the workspace's member groups; a group that stays keeps its start
        /// and end dates, a new one has none.
        /// </summary>
        public bool UpdateWorkspaceMemberGroups(int iWorkspaceID, List<int> groupIDs)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            Dictionary<int, WorkspaceGroup> current = GetGroupDetailsFromDataTable(db.Workspaces_GetWorkspaceMemberGroups(iWorkspaceID), iWorkspaceID)
                .Where(g => g.IncludeGroup).ToDictionary(g => g.groupDetails.ID, g => g.groupDetails);
            List<WorkspaceGroup> groups = new List<WorkspaceGroup>();
            if (groupIDs != null)
            {
                foreach (int id in groupIDs.Distinct())
                {
                    WorkspaceGroup group;
                    if (!current.TryGetValue(id, out group))
                    {
                        group = new WorkspaceGroup() { ID = id, currentProjectStartDate = DateTime.MinValue, currentProjectEndDate = DateTime.MinValue };
                    }
                    groups.Add(group);
                }
            }
            db.BeginTransaction();
            try
            {
                db.Workspaces_RemoveWorkspaceMemberGroups(iWorkspaceID);
                db.Workspaces_AddWorkspaceMembersGroup(iWorkspaceID, groups);
                db.Commit();
                return true;
            }
            catch (Exception ex)
            {
                db.Rollback();
                cPostGresDatabase.ReconnectOnDBException(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Sets when a member group may use a workspace. The dates come as text (ISO 8601, taken
        /// as UTC); an empty one means no limit.
        /// </summary>
        public bool UpdateWorkspaceGroupDates(int iWorkspaceID, int iGroupID, string sStartDate, string sEndDate)
        {
            DateTime dtStartDate = ParseGroupDate(sStartDate);
            DateTime dtEndDate = ParseGroupDate(sEndDate);
            cPostGresDatabase.Instance().Workspaces_UpdateWorkspaceGroupDates(iWorkspaceID, iGroupID, dtStartDate, dtEndDate);
            return true;
        }

        private static DateTime ParseGroupDate(string sDate)
        {
            if (string.IsNullOrWhiteSpace(sDate))
                return DateTime.MinValue;
            return DateTime.Parse(sDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// The rows of Workspaces_GetWorkspaceMemberGroups as groups: every group, included when it
        /// is linked to the workspace, with its rights and dates.
        /// </summary>
        public ObservableCollection<WorkspaceGroups> GetGroupDetailsFromDataTable(DataTable dt, int iWorkspaceID)
        {
            ObservableCollection<WorkspaceGroups> groups = new ObservableCollection<WorkspaceGroups>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    bool bIncluded = row["workspace_id"] != DBNull.Value && Convert.ToInt32(row["workspace_id"]) == iWorkspaceID;
                    int rights = row["group_rights"] == DBNull.Value ? 0 : Convert.ToInt32(row["group_rights"]);
                    groups.Add(new WorkspaceGroups()
                    {
                        IncludeGroup = bIncluded,
                        groupDetails = GroupFromRow(row, rights)
                    });
                }
            }
            return groups;
        }

        private WorkspaceGroup GroupFromRow(DataRow row, int rights)
        {
            return new WorkspaceGroup()
            {
                ID = Convert.ToInt32(row["group_id"]),
                GroupName = row["name"].ToString(),
                rights = rights,
                listOfRights = GetRightsInfo(rights),
                currentProjectStartDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]),
                currentProjectEndDate = IrisDB.cPostGresDatabase.GetStartDate(row["end_date"])
            };
        }

        /// <summary>
        /// The rows of Workspaces_GetWorkspaceMemberRights as members: each user with the group he
        /// reaches the workspace through (none for a direct member), its rights and his override
        /// rights (null when none).
        /// </summary>
        public ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights> GetWorkspaceMemberDetailsFromDataTable(DataTable dt, int iWorkspaceID)
        {
            ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights> members = new ObservableCollection<IAProjectsResults.WorkspaceGroupMemberRights>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int rights = row["group_rights"] == DBNull.Value ? 0 : Convert.ToInt32(row["group_rights"]);
                    WorkspaceGroups group = null;
                    if (row["group_id"] != DBNull.Value)
                    {
                        group = new WorkspaceGroups()
                        {
                            IncludeGroup = true,
                            groupDetails = GroupFromRow(row, rights)
                        };
                    }
                    members.Add(new IAProjectsResults.WorkspaceGroupMemberRights()
                    {
                        userID = Convert.ToInt32(row["user_id"]),
                        login = row["login"].ToString(),
                        group = group,
                        rights = GetRightsInfo(rights),
                        overrideRights = row["override_rights"] == DBNull.Value ? null : GetRightsInfo(Convert.ToInt32(row["override_rights"]))
                    });
                }
            }
            return members;
        }

        /// <summary>
        /// The chat contacts as the web page takes them: the colour as text.
        /// </summary>
        public ObservableCollection<IAProjectUser> convertProjectUsersToIAUsers(ObservableCollection<IndividualContact> contacts)
        {
            if (contacts == null)
                return null;
            return new ObservableCollection<IAProjectUser>(contacts.Select(c => new IAProjectUser()
            {
                ID = c.ID,
                name = c.name,
                MessagesWaiting = c.MessagesWaiting,
                userColour = c.userColour == null ? null : c.userColour.ToString()
            }));
        }

        /// <summary>
        /// The contacts of the open project's chat: the System account first (its ID kept in
        /// m_iSystemID), then the project members as "First Last &lt;login&gt;" or the login alone.
        /// Empty with no open project or connection; a database failure closes the connection.
        /// </summary>
        public ObservableCollection<IndividualContact> GetUsersInChat()
        {
            ObservableCollection<IndividualContact> newUsersInChat = new ObservableCollection<IndividualContact>();
            if (CurrentConnectionOpen && currentProject != null && loggedInUser != null)
            {
                try
                {
                    cPostGresDatabase database = cPostGresDatabase.Instance();
                    DataRow systemRow = database.Users_GetUserByEmail("System");
                    if (systemRow != null)
                    {
                        m_iSystemID = Convert.ToInt32(systemRow["user_id"]);
                        newUsersInChat.Add(new IndividualContact() { ID = m_iSystemID, name = systemRow["login"].ToString(), MessagesWaiting = 0 });
                    }
                    DataTable projectMembers = database.ProjectMembers_GetMembersByProjectID(currentProject.ProjectID, loggedInUser.ID);
                    if (projectMembers != null)
                    {
                        foreach (DataRow member in projectMembers.Rows)
                        {
                            string FirstName = member["first_name"] == DBNull.Value ? "" : member["first_name"].ToString();
                            string LastName = member["last_name"] == DBNull.Value ? "" : member["last_name"].ToString();
                            string name = (FirstName.Length == 0 && LastName.Length == 0)
                                ? member["login"].ToString()
                                : FirstName + " " + LastName + " <" + member["login"].ToString() + ">";
                            newUsersInChat.Add(new IndividualContact() { ID = Convert.ToInt32(member["user_id"]), name = name, MessagesWaiting = 0 });
                        }
                    }
                }
                catch (Exception ex)
                {
                    cPostGresDatabase.LogError(ex);
                    CurrentConnectionOpen = false;
                }
            }
            return newUsersInChat;
        }

        /// <summary>
        /// Starts the online session of a signed-in user: he becomes the logged-in user, the
        /// connection counts as open and SystemUserID is the database's System user (the QC-report
        /// and message writers need it). success says whether a licence lets him work: his server
        /// licence (with the days till it expires) or else the hardware licence. Nothing here makes
        /// a licence pass: both are checked as they stand. AllowFileViaipAccess is taken as the
        /// callers give it; nothing in the code base reads it further.
        /// </summary>
        public WorkOnlineResult InitialiseWorkOnline(IrisUser user, bool AllowFileViaipAccess)
        {
            WorkOnlineResult result = new WorkOnlineResult();
            loggedInUser = user;
            CurrentConnectionOpen = user != null;
            if (user == null)
                return result;

            DataRow systemRow = cPostGresDatabase.Instance().Users_GetUserByEmail("System");
            if (systemRow != null)
                SystemUserID = Convert.ToInt32(systemRow["user_id"]);
            ResetLastActivityTimeStamp();
            if (user.HasServerValidLicense)
            {
                IrisLicenseGenerator.LicenseDetails lic = IrisLicenseGenerator.LicenseGenerator.ParseLicense(
                    IrisLicenseGenerator.LicenseGenerator.DecryptTrialLicense(user.license), user.userName,
                    ApplicationSettings.Config.LicenseConfig.AppVersion, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
                result.dblDaysTillExpiry = IrisLicenseGenerator.LicenseGenerator.DaysTillLicenseExpiry(lic);
                result.success = true;
            }
            else if (Applications.LicenseMgr.Instance().HasValidLicense)
            {
                result.success = true;
            }
            return result;
        }

        /// <summary>
        /// The status of a customer ID in the database and the licence it gives this server: INVALID
        /// when the database holds no licence for it; otherwise its licences are processed as at
        /// sign-in (LicenseGenerator.ProcessLicenses, behind the access key). When that gives no
        /// licence, bLicenseNotReceivedFromServer is set and the status cannot be got; an expired
        /// one is EXPIRED.
        /// </summary>
        public static CUSTOMERID_STATUS GetLicenseFromCustomerID(string sServerID, string sLoginUsername, string sCustomerID, cPostGresDatabase db, string sLicAppTypeInString,
                                                                  Version licenseAppVersion, ref bool bLicenseNotReceivedFromServer, out string sLicense)
        {
            sLicense = null;
            try
            {
                DataTable dt = db.Domain_GetDomainLicenseDetails(sCustomerID);
                if (dt == null || dt.Rows.Count == 0)
                    return CUSTOMERID_STATUS.INVALID;

                List<IrisLicenseGenerator.DomainLicense> domainlicenses = new List<IrisLicenseGenerator.DomainLicense>();
                foreach (DataRow dr in dt.Rows)
                {
                    domainlicenses.Add(new IrisLicenseGenerator.DomainLicense() { domainCode = dr["domain_code"].ToString(), domainLicenseDetails = dr["license"].ToString() });
                }
                int iMaxNumberOfUsers = 0;
                string sDomainCode = null;
                bool bCurio = false;
                sLicense = IrisLicenseGenerator.LicenseGenerator.ProcessLicenses(db.MultiServer_GetServerIDs_CouldAccessLicense(), sServerID, sLoginUsername, null, domainlicenses,
                                                                                  ref iMaxNumberOfUsers, sLICGENKEY, licenseAppVersion, sLicAppTypeInString, ref sDomainCode, ref bCurio, false);
                if (string.IsNullOrEmpty(sLicense))
                {
                    sLicense = null;
                    bLicenseNotReceivedFromServer = true;
                    return CUSTOMERID_STATUS.CANNOT_GET_STATUS;
                }
                bLicenseNotReceivedFromServer = false;
                IrisLicenseGenerator.LicenseDetails licDetails = IrisLicenseGenerator.LicenseGenerator.ParseLicense(
                    IrisLicenseGenerator.LicenseGenerator.DecryptTrialLicense(sLicense), sLoginUsername, licenseAppVersion, sLicAppTypeInString);
                if (licDetails != null && IrisLicenseGenerator.LicenseGenerator.LicenseExpired(licDetails))
                    return CUSTOMERID_STATUS.EXPIRED;
                return CUSTOMERID_STATUS.OK;
            }
            catch (Exception ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
                bLicenseNotReceivedFromServer = true;
                return CUSTOMERID_STATUS.CANNOT_GET_STATUS;
            }
        }

        /// <summary>
        /// Saves the current frame with its annotations drawn on it (actual size) to a file in the
        /// given format; false when nothing could be grabbed or written.
        /// </summary>
        public bool SaveScreenGrab(string sFilename, SaveScreenGrabFormat format)
        {
            try
            {
                using (System.Drawing.Bitmap bitmap = CaptureAnnotationScreen(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE))
                {
                    if (bitmap == null)
                        return false;
                    System.Drawing.Imaging.ImageFormat imageFormat = System.Drawing.Imaging.ImageFormat.Bmp;
                    if (format == SaveScreenGrabFormat.JPG)
                        imageFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                    else if (format == SaveScreenGrabFormat.PNG)
                        imageFormat = System.Drawing.Imaging.ImageFormat.Png;
                    bitmap.Save(sFilename, imageFormat);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens a project by its ID: reads it (with its annotations when asked; for any user with
        /// bOverrideUserCheck), then opens and plays it as OpenProjectAndPlayFile does.
        /// </summary>
        public OpenProjectResult OpenProjectByID(int? iProjectID, int? iFrameNumber, bool bPlayVideo, bool bShowModifyProjectDialog, bool bGetAnnotations, bool bOverrideUserCheck, bool bIgnoreStartEndDates = false)
        {
            OpenProjectResult result = new OpenProjectResult();
            if (iProjectID == null || loggedInUser == null)
            {
                result.errorMessage = Strings.ProjectNotAvailable;
                return result;
            }
            PersonalProjectDetails projDetails = GetProjectByID((int)iProjectID, bGetAnnotations, bOverrideUserCheck);
            if (projDetails == null)
            {
                result.errorMessage = Strings.ProjectNotAvailable;
                return result;
            }
            return OpenProjectAndPlay(projDetails, iFrameNumber, bPlayVideo, bShowModifyProjectDialog, true, bIgnoreStartEndDates);
        }

        /// <summary>
        /// The form with the auto-play switch first: plays from the start unless disableAutoPlay.
        /// </summary>
        public OpenProjectResult OpenProjectByID(int iProjectID, bool disableAutoPlay, bool bGetAnnotations = false, bool bOverrideUserCheck = false, bool bIgnoreStartEndDates = false)
        {
            return OpenProjectByID(iProjectID, null, !disableAutoPlay, false, bGetAnnotations, bOverrideUserCheck, bIgnoreStartEndDates);
        }

        /// <summary>
        /// Opens an already read project and loads its assets into the player; true when it opened.
        /// </summary>
        public bool OpenProjectAndPlayFile(PersonalProjectDetails projDetails, bool bPlayVideo, bool bCanEditProject)
        {
            return OpenProjectAndPlay(projDetails, null, bPlayVideo, false, bCanEditProject, false).success;
        }

        /// <summary>
        /// Checks the user may open the project now (licence, membership, dates), lets him review
        /// its files first when asked, opens it (workspace, dates) and makes it the current project,
        /// then loads its asset package, going to iFrameNumber before playing when given.
        /// </summary>
        private OpenProjectResult OpenProjectAndPlay(PersonalProjectDetails projDetails, int? iFrameNumber, bool bPlayVideo, bool bShowModifyProjectDialog, bool bCanEditProject, bool bIgnoreStartEndDates)
        {
            OpenProjectResult result = new OpenProjectResult();
            if (projDetails == null || !CanOpenProject(projDetails, bIgnoreStartEndDates))
            {
                result.errorMessage = Strings.ProjectNotAvailable;
                return result;
            }
            if (bShowModifyProjectDialog)
            {
                projDetails = ModifyProject(projDetails, bCanEditProject);
                if (projDetails == null)
                    return result;
            }
            result = OpenProject(projDetails);
            if (!result.success)
                return result;

            currentProject = projDetails;
            if (projDetails.assets != null)
            {
                AXPlayerController player = AXPlayerController.Instance();
                Action goToFrame = null;
                if (iFrameNumber != null)
                {
                    goToFrame = () => player.GoToPosition((long)iFrameNumber);
                }
                var loadFileResult = player.Load(projDetails.assets, "", false, goToFrame, !bPlayVideo);
                if (loadFileResult == null || !loadFileResult.Success)
                {
                    result.success = false;
                    if (loadFileResult != null && loadFileResult.ErrMsgs != null)
                        result.errorMessage = string.Join(Environment.NewLine, loadFileResult.ErrMsgs);
                }
            }
            return result;
        }

        /// <summary>
        /// Opens a project by its ID (the DorsaDex farm view's open).
        /// </summary>
        public void OpenProject(int iProjectID)
        {
            OpenProject(null, iProjectID, null, true, false);
        }

        /// <summary>
        /// Opens the project a project member's asset package (its projectmembers row ID, as the
        /// DorsaDex farm names it) belongs to; nothing happens for an unknown ID.
        /// </summary>
        public void OpenProjectByProjectMemberAssetPackageID(long lProjectMemberAssetPackageID)
        {
            int? iProjectID = cPostGresDatabase.Instance().ProjectMembers_GetProjectMember_ProjectID(lProjectMemberAssetPackageID);
            if (iProjectID != null)
            {
                OpenProject(null, iProjectID, null, true, false);
            }
        }

        /// <summary>
        /// Opens the project of an annotation at the annotation's frame; nothing happens for an
        /// unknown annotation.
        /// </summary>
        public void OpenProjectAndGotoPosition(long lAnnotationID)
        {
            DataRow row = cPostGresDatabase.Instance().annotations_GetAnnotation_ProjectIDAndFrameNumber(lAnnotationID);
            if (row != null)
            {
                int? iFrameNumber = row["frame_number"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["frame_number"]);
                OpenProject(null, Convert.ToInt32(row["project_id"]), iFrameNumber, false, false);
            }
        }
    }
}
