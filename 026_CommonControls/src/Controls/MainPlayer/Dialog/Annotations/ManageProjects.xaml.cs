/*
 * Lets a logged-in user browse, search and rearrange a PostgreSQL-backed tree of folders and
 * workspaces, and manage project records. The tree is a WorkspaceTree held in ProjectExplorer and
 * bound to tvWorkspace through root. A BackgroundWorker fills that tree and keeps it current by
 * polling the database in ManageTree passes. Context menus, drag and drop and in-place renaming
 * write through ProjectExplorer or cPostGresDatabase, and many of them stop that worker first and
 * start a fresh one afterwards. Search rebinds the tree to a separate result root, and cut and
 * copy state lives in the static WorkspaceTreeClipboard.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.LoadingAdornedControl;
using CommonControls.Controls.MainPlayer.AnnotationProject.ManageWorkspaceMarkers;
using CommonControls.Controls.MainPlayer.AnnotationProject.ManageWorkspaceSettings;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments;
using CommonControls.Controls.MainPlayer.Util.UI;
using CommonControls.resources;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Behaviors;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.ManageProjects;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;
    using ApplicationSettings = CommonControls.Code.MainPlayer.ApplicationSettings;

    public partial class ManageProjects : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Video paths of the selected project for the first asset list box. PopulateAssets
        /// replaces the whole list on every selection change, so the setter's notification is what
        /// refreshes the binding.
        /// </summary>
        public List<string> fileListBoxValues
        {
            get
            {
                return m_fileListBoxValues;
            }
            set
            {
                // Equals on two List<string> instances compares references. Any newly built list
                // therefore notifies even when its contents match the old one, while assigning the
                // same instance again is ignored.
                if (Equals(m_fileListBoxValues, value))
                    return;

                m_fileListBoxValues = value;
                OnPropertyChanged("fileListBoxValues");
            }
        }

        /// <summary>
        /// Audio file paths of the selected project, flattened across all audio channels of its
        /// asset package in channel order.
        /// </summary>
        public List<string> audioListBoxValues
        {
            get
            {
                return m_audioListBoxValues;
            }
            set
            {
                if (Equals(m_audioListBoxValues, value))
                    return;

                m_audioListBoxValues = value;
                OnPropertyChanged("audioListBoxValues");
            }
        }

        /// <summary>
        /// Subtitle file paths of the selected project, with one entry per subtitle in the asset
        /// package.
        /// </summary>
        public List<string> subtitleListBoxValues
        {
            get
            {
                return m_subtitleListBoxValues;
            }
            set
            {
                if (Equals(m_subtitleListBoxValues, value))
                    return;

                m_subtitleListBoxValues = value;
                OnPropertyChanged("subtitleListBoxValues");
            }
        }

        /// <summary>
        /// Shared player controller obtained from its static Instance accessor. Its annotations
        /// object supplies the logged-in user, the current workspace and the current project, and
        /// it raises the events the constructor subscribes to. The state read here is therefore the
        /// same state the rest of the player sees.
        /// </summary>
        AXPlayerController axPlayerController = AXPlayerController.Instance(null);
        private List<string> m_fileListBoxValues;
        private List<string> m_audioListBoxValues;
        private List<string> m_subtitleListBoxValues;

        /// <summary>
        /// Guards nodeToScrollQueue, which is read and changed both on the UI thread and on the
        /// scroll BackgroundWorker threads started by ScrollNodeIntoView.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Pending scroll requests in arrival order. A request runs only once it is at index 0. It
        /// is removed either by _ScrollNodeIntoView when it runs or by its worker when it gives up,
        /// which lets the next request move to the front.
        /// </summary>
        private List<NodeToScrollQueueItem> nodeToScrollQueue = new List<NodeToScrollQueueItem>();
        /// <summary>
        /// Raised when the exit button is pressed.
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;
        /// <summary>
        /// Raises ExitEvent for the host; Button_Click is the caller shown here.
        /// </summary>
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
                ExitEvent(this, args);
        }

        ~ManageProjects()
        {
        }

        /// <summary>
        /// Set to true when a right click lands on empty tree space and the explorer menu opens,
        /// and reset to false at the start of every right click.
        /// </summary>
        bool m_bRootContextMenu = false;
        private bool m_bTreeBuilt;
        /// <summary>
        /// False from the moment a refresh worker is started with bResetTree until that worker's
        /// pass has inserted folders and workspaces; Search refuses to run while it is false.
        /// ManageTree sets it from the worker thread, so its PropertyChanged is raised off the UI
        /// thread.
        /// </summary>
        public bool TreeBuilt
        {
            get
            {
                return m_bTreeBuilt;
            }
            set
            {
                if (m_bTreeBuilt == value)
                    return;

                m_bTreeBuilt = value;
                OnPropertyChanged("TreeBuilt");
            }
        }
        #region Search
        /// <summary>
        /// Null means no search is active. The right-click handler offers item menus and the New
        /// Folder/New Project entries only while it is null, and ClearSearch resets it to null.
        /// </summary>
        private ObservableCollection<SearchResultItem> m_searchResults;
        public ObservableCollection<SearchResultItem> searchResults
        {
            get
            {
                return m_searchResults;
            }
            set
            {
                if (Equals(m_searchResults, value))
                    return;

                m_searchResults = value;
                OnPropertyChanged("searchResults");
            }
        }
        #endregion

        #region Private and Public Variables
        /// <summary>
        /// Batch size for the deletion checks. Each refresh pass asks the database about at most
        /// this many known workspace IDs and, separately, this many folder IDs, and works through
        /// the full dictionaries over successive passes.
        /// </summary>
        private const int m_iNumberOfWorkspacesForBatchDelete = 1000;
        /// <summary>
        /// One entry in the ordered search result list, either a folder hit or a workspace/project
        /// hit; SelectSearchResult and UpdateSearchResultsPosition read these IDs.
        /// </summary>
        public class SearchResultItem
        {
            public SearchResultItem()
            {
                // -1 marks an ID as not set. A folder hit keeps WorkspaceID and ProjectID at -1,
                // and SelectSearchResult treats any FolderID other than -1 as a folder to select.
                FolderID = WorkspaceID = ProjectID = -1;
            }

            public int FolderID { get; set; }
            public int WorkspaceID { get; set; }
            public int ProjectID { get; set; }
            public string WorkspaceName { get; set; }
            public string FolderName { get; set; }
            public string ProjectName { get; set; }
            public string Details { get; set; }
            public string DateCreated { get; set; }
        }

        private const int m_iThumbnailWindowWidth = 250;

        /// <summary>
        /// Backing list for the ProjectsList grid. GetProjects rebuilds it from the database, and
        /// AddProject replaces it with a name-sorted copy.
        /// </summary>
        private ObservableCollection<ProjectDetails> m_projectDetails;
        private PersonalProjectDetails m_currentProjectDetails = null;
        #endregion
        public ObservableCollection<ProjectDetails> projectDetails
        {
            get
            {
                return m_projectDetails;
            }
            set
            {
                if (Equals(projectDetails, value))
                    return;

                m_projectDetails = value;
                OnPropertyChanged("projectDetails");
            }
        }
        /// <summary>
        /// The setter stores the new value before calling PopulateAssets, so the asset lists always
        /// follow the grid selection; setting null empties all three lists.
        /// </summary>
        public PersonalProjectDetails currentProjectDetails
        {
            get
            {
                return m_currentProjectDetails;
            }
            set
            {
                if (Equals(m_currentProjectDetails, value))
                    return;

                m_currentProjectDetails = value;
                OnPropertyChanged("currentProjectDetails");

                PopulateAssets(value);
            }
        }

        /// <summary>
        /// Builds three fresh path lists and assigns them at the end even when nothing was found,
        /// so the list boxes never keep paths from a previously selected project. For an image
        /// sequence with dirPath "seq" and startFilename "f0001.png", the video list shows
        /// "seq\f0001.png".
        /// </summary>
        public void PopulateAssets(PersonalProjectDetails projDetails)
        {
            List<string> videosPaths = new List<string>();
            List<string> audiosPaths = new List<string>();
            List<string> subtitlesPaths = new List<string>();

            if (projDetails != null)
            {
                // The package is read from currentProjectDetails.OriginalAssets; when called from
                // the property setter, that field already holds projDetails. A null result from
                // Deserialize leaves all three lists empty.
                var assets = AssetPackage.Deserialize(currentProjectDetails.OriginalAssets);
                if (assets != null)
                {
                    // Only one kind of visual source is listed. When the package is marked as an
                    // image sequence, the sequences, each shown by its first file, take the place
                    // of the video list entirely.
                    if (assets.isImageSequence)
                    {
                        foreach (var imageSeq in assets.imageSequences)
                            videosPaths.Add(imageSeq.dirPath + "\\" + imageSeq.startFilename);
                    }
                    else
                    {
                        foreach (var video in assets.videos)
                            videosPaths.Add(video.path);
                    }

                    // Each audio channel holds its own list of files, so the nested loop flattens
                    // them; two channels with two files each give four entries.
                    foreach (var audios in assets.audioChannels)
                    {
                        foreach (var audio in audios.audios)
                            audiosPaths.Add(audio.path);
                    }

                    foreach (var subs in assets.subtitles)
                    {
                        subtitlesPaths.Add(subs.path);
                    }
                }
            }
            
            fileListBoxValues = videosPaths;
            audioListBoxValues = audiosPaths;
            subtitleListBoxValues = subtitlesPaths;
        }

        #region Project and Folder handling for the tree
        /// <summary>
        /// In-memory folder and workspace tree that the view binds to and the refresh worker
        /// updates. ResetTree replaces it with a new instance, so any reference kept across a reset
        /// points at the discarded tree.
        /// </summary>
        private WorkspaceTree m_ProjectExplorer;
        public WorkspaceTree ProjectExplorer
        {
            get
            {
                return m_ProjectExplorer;
            }
            set
            {
                if (Equals(m_ProjectExplorer, value))
                    return;

                m_ProjectExplorer = value;
                OnPropertyChanged("ProjectExplorer");
            }
        }
        #endregion
        /// <summary>
        /// Construction order is: search inputs, XAML components, drag-drop hook, event
        /// subscriptions, tree reset, and only then the refresh worker. The worker needs the
        /// ProjectExplorer created by ResetTree and a logged-in user.
        /// </summary>
        public ManageProjects()
        {
            // Three empty terms back the enhanced search fields; PerformEnhancedSearch drops empty
            // ones, so unused fields do not affect the query.
            multiSearchStrings = new ObservableCollection<SearchString>();
            multiSearchStrings.Add(new SearchString() { searchString = "" });
            multiSearchStrings.Add(new SearchString() { searchString = "" });
            multiSearchStrings.Add(new SearchString() { searchString = "" });

            // TreeBuilt starts true; only CreateRefreshTreeThread with bResetTree set turns it
            // false, and it stays false until a pass has inserted the workspaces.
            TreeBuilt = true;
            InitializeComponent();
            // Handles media assets dropped onto the tree. AllowMediaNodeDropToWorkspace accepts
            // only workspace items, and the callback creates a project in the workspace under the
            // drop point.
            DragDropHelperForGetAssetPackageByOpenAssetControl.Attach(tvWorkspace, (assetPackage, e) =>
            {
                // Assign asset
                var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (treeViewItem != null)
                {
                    var node = treeViewItem.DataContext as WorkspaceNode;
                    if (node != null)
                    {
                        // IDs are compared because the viewer's CurrentNode is a separate object:
                        // ChangeNode hands the viewer a new WorkspaceNode. When the IDs match, the
                        // project is created on the viewer's node, and its nodes notification
                        // refreshes the list on screen.
                        if (workSpaceViewer.CurrentNode != null && workSpaceViewer.CurrentNode.ID == node.ID)
                        {
                            node = workSpaceViewer.CurrentNode;
                            if (ProjectExplorer.CreateProject(node, assetPackage) != null)
                            {
                                workSpaceViewer.CurrentNode.OnPropertyChanged("nodes");
                            }
                        }
                        else
                        {
                            // For any other workspace only the database row is written, and no
                            // on-screen list is touched.
                            ProjectExplorer.CreateProjectInDBOnly(node, assetPackage);
                        }
                    }
                }
            }, AllowMediaNodeDropToWorkspace);

            // Removing before adding keeps at most one subscription of this instance's handler on
            // the shared annotations object, so a repeated call does not make the handler run
            // twice per event.
            axPlayerController.annotations.PropertyChanged -= new PropertyChangedEventHandler(Annotations_PropertyChanged);
            axPlayerController.annotations.PropertyChanged += new PropertyChangedEventHandler(Annotations_PropertyChanged);
            axPlayerController.annotations.ReconnectDBEvent -= new EventHandler<EventArgs>(Annotations_ReconnectDBEvent);
            axPlayerController.annotations.ReconnectDBEvent += new EventHandler<EventArgs>(Annotations_ReconnectDBEvent);

            // Sharing changes from the folder groups panel are saved through SaveSharedGroups,
            // which stops the refresh worker around the write.
            folderGroupsViewer.SetFolderShareEvent -= FolderGroupsViewer_SetFolderShareEvent;
            folderGroupsViewer.SetFolderShareEvent += FolderGroupsViewer_SetFolderShareEvent;

            // Requests from the viewer to recompute the search are handled by
            // WorkSpaceViewer_UpdateSearchIndexEvent, which re-runs the last search without a
            // not-found message.
            workSpaceViewer.UpdateSearchIndexEvent -= WorkSpaceViewer_UpdateSearchIndexEvent;
            workSpaceViewer.UpdateSearchIndexEvent += WorkSpaceViewer_UpdateSearchIndexEvent;

            // Gives the workspace viewer a reference to this control.
            workSpaceViewer.SetProjectManagerControl(this);
            groupWorkspaces.Visibility = Visibility.Visible;

            // Imports trigger a full RefreshTree; user group changes are subscribed with an empty
            // handler.
            axPlayerController.annotations.ImportedWorkspaceEvent -= new EventHandler<EventArgs>(Annotations_ImportedProjectEvent);
            axPlayerController.annotations.ImportedWorkspaceEvent += new EventHandler<EventArgs>(Annotations_ImportedProjectEvent);
            axPlayerController.annotations.ChangedUserGroupEvent -= new EventHandler<Annotations.ChangedUserGroupEventArgs>(Annotations_ChangedUserGroupEvent);
            axPlayerController.annotations.ChangedUserGroupEvent += new EventHandler<Annotations.ChangedUserGroupEventArgs>(Annotations_ChangedUserGroupEvent);

            // ResetTree creates the empty WorkspaceTree and binds it; the data arrives later from
            // the refresh worker.
            ResetTree();

            // Requests from AnnotationProjectManager to select a project are routed to
            // Apm_ToSelectProjectEvent.
            AnnotationProjectManager.Instance.ToSelectProjectEvent += Apm_ToSelectProjectEvent;

            // No worker is started here without a logged-in user; Annotations_PropertyChanged
            // starts one when loggedInUser becomes non-null.
            if (axPlayerController.annotations.loggedInUser != null)
                CreateRefreshTreeThread(true);
        }

        /// <summary>
        /// Raised when group has changed for user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Annotations_ChangedUserGroupEvent(object sender, Annotations.ChangedUserGroupEventArgs e)
        {
        }

        /// <summary>
        /// The local Shared flag changes only after the database save succeeded, so the tree never
        /// shows a sharing state that was not stored.
        /// </summary>
        private void FolderGroupsViewer_SetFolderShareEvent(object sender, folderGroupsViewer.UpdateFolderArgs e)
        {
            if (e != null)
            {
                if (SaveSharedGroups(e.groups, e.iFolderID, e.bShared))
                {
                    var node = ProjectExplorer.FindFolderNodeByID(e.iFolderID);
                    node.Shared = e.bShared;
                }
            }
        }

        /// <summary>
        /// Stops the polling worker so a pass does not rewrite the tree while group rows change,
        /// then starts a new worker. That worker starts with bResetTree true, so searching is
        /// blocked until its first pass has inserted the workspaces again.
        /// </summary>
        private bool SaveSharedGroups(ObservableCollection<folderGroupsSelector.Groups> groups, int iFolderID, bool bShared)
        {
            CloseRefreshTreeThread();

            bool bSuccess = ProjectExplorer.SaveSharedGroups(groups, iFolderID, bShared);
            CreateRefreshTreeThread();

            return bSuccess;
        }

        /// <summary>
        /// A reconnect replaces the worker, so the new worker builds its AnnotationsDBHelper from
        /// the connection settings current after reconnecting. The old worker closes its own helper
        /// when it sees the cancellation.
        /// </summary>
        private void Annotations_ReconnectDBEvent(object sender, EventArgs e)
        {
            string sDBAddress = "";
            string sDBPort = "";
            string sDBUsername = "";
            string sDBPassword = "";

            cPostGresDatabase.GetDBConnection(ref sDBAddress, ref sDBPort, ref sDBUsername, ref sDBPassword);

            // Close down the tree refresh thread and recreate it
            CloseRefreshTreeThread();
            CreateRefreshTreeThread();
        }

        /// <summary>
        /// Re-runs the last search only while results are showing. It first puts back the text that
        /// search used, then passes true so the selected result is kept if it still exists and no
        /// not-found message appears.
        /// </summary>
        private void WorkSpaceViewer_UpdateSearchIndexEvent(object sender, EventArgs e)
        {
            if(searchResults != null
                && searchResults.Count > 0)
            {
                if(m_sCurrentSearchString != textBoxSearch.Text)
                    textBoxSearch.Text = m_sCurrentSearchString;
                Search(true);
            }
        }

        /// <summary>
        /// An imported workspace appears through RefreshTree, which clears any search and makes
        /// sure a worker is polling.
        /// </summary>
        private void Annotations_ImportedProjectEvent(object sender, EventArgs e)
        {
            RefreshTree();
        }

        /// <summary>
        /// Ignored unless the project manager reports a login. The project ID goes to the viewer
        /// through SetSelectedItemsOnWorkspaceChange before SelectWorkspaceNode switches
        /// workspaces, and the media tab is selected in between.
        /// </summary>
        private void Apm_ToSelectProjectEvent(object sender, AnnotationProjectManager.ToSelectProjectEventArgs e)
        {
            if (!AnnotationProjectManager.Instance.IsLogin)
                return;
            SelectProjectInWorkspaceViewer(e.projectID);
            SelectMediaTab();
            SelectWorkspaceNode(e.workspaceID);
        }

        /// <summary>
        /// On login, the tree is reset before the worker starts, because the worker builds its
        /// deletion pagers from ProjectExplorer's dictionaries when it begins. On logout, the
        /// worker is cancelled first so it stops touching the tree that ResetTree then replaces.
        /// </summary>
        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "loggedInUser")
            {
                if (axPlayerController.annotations.loggedInUser != null)
                {
                    // Logged in
                    ClearSearch();
                    ResetTree();
                    CreateRefreshTreeThread();
                }
                else
                {
                    // Logged out, close the refresh tree thread
                    ClearSearch();
                    CloseRefreshTreeThread();
                    ResetTree();
                }
            }

            // When a workspace is opened elsewhere, the tree selects its node and listens for its
            // SaveAsWorkspace notification. Removing before adding avoids a double subscription
            // when the same workspace object is set again.
            if (e.PropertyName == "currentWorkspace" && axPlayerController.annotations.currentWorkspace != null)
            {
                SelectWorkspaceNode(axPlayerController.annotations.currentWorkspace.WorkspaceID);
                axPlayerController.annotations.currentWorkspace.PropertyChanged -= new PropertyChangedEventHandler(CurrentWorkspace_PropertyChanged);
                axPlayerController.annotations.currentWorkspace.PropertyChanged += new PropertyChangedEventHandler(CurrentWorkspace_PropertyChanged);
            }
        }
        /// <summary>
        /// Handles save-as for the open workspace. A non-temporary workspace is duplicated into the
        /// root folder under NewName. A temporary one is renamed in place, given a tree node at the
        /// root with the user's rights, and switched to QCPRO status, so a later save-as takes the
        /// copy branch instead.
        /// </summary>
        private void CurrentWorkspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SaveAsWorkspace" && axPlayerController.annotations.loggedInUser != null)
            {
                if (axPlayerController.annotations.currentWorkspace.Status != PersonalProjectDetails.PROJECT_STATUS.TEMPORARY)
                {
                    // Save a copy
                    ObservableCollection<BaseNode> nodes = new ObservableCollection<BaseNode>();
                    nodes.Add(workSpaceViewer.CurrentNode);
                    ProjectExplorer.CopyPasteWorkspaceToFolder(nodes, (FolderNode)ProjectExplorer.rootFolderNode, axPlayerController.annotations.currentWorkspace.NewName, axPlayerController.annotations.loggedInUser.ID);
                }
                else
                {
                    // Save as
                    ProjectExplorer.RenameWorkspace(axPlayerController.annotations.currentWorkspace, axPlayerController.annotations.currentWorkspace.NewName);

                    // Rights come from one row for the user, this workspace and the user's groups;
                    // with no row, the node is created with rights 0.
                    DataRow drProjectUsers = cPostGresDatabase.Instance().GetWorkspaceRightsForUser(axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.currentWorkspace.WorkspaceID, axPlayerController.annotations.loggedInUser.GroupIDs);
                    int iUserRights = 0;

                    if (drProjectUsers != null)
                        iUserRights = Convert.ToInt32(drProjectUsers["project_user_rights"]);

                    // The node is built from the workspace's ID, new name and creation date, with
                    // the logged-in user as creator, then inserted directly under the root folder
                    // node.
                    var newWorkspaceNode = ProjectExplorer.CreateWorkspaceNode(axPlayerController.annotations.currentWorkspace.WorkspaceID, -1,
                                                                axPlayerController.annotations.currentWorkspace.NewName, axPlayerController.annotations.currentWorkspace.CreationDate,
                                                                axPlayerController.annotations.loggedInUser.ID, iUserRights);
                    ProjectExplorer.InsertNodeIntoParent(newWorkspaceNode, ProjectExplorer.rootFolderNode);
                    axPlayerController.annotations.currentWorkspace.Status = PersonalProjectDetails.PROJECT_STATUS.QCPRO;
                    axPlayerController.annotations.currentWorkspace.Name = axPlayerController.annotations.currentWorkspace.NewName;
                }
            }
        }

        /// <summary>
        /// Single-item collection holding ProjectExplorer.rootFolderNode, because a TreeView's
        /// ItemsSource must be a collection. RebindTree binds tvWorkspace to this path, and Search
        /// swaps it for rootSearchResults.
        /// </summary>
        private ObservableCollection<BaseNode> m_root;
        public ObservableCollection<BaseNode> root
        {
            get
            {
                return m_root;
            }
            set
            {
                if (Equals(m_root, value))
                    return;

                m_root = value;
                OnPropertyChanged("root");
            }
        }

        /// <summary>
        /// Separate root used only while a search is shown. SelectSearchResult passes it to
        /// SelectWorkspaceNode so lookups run in the filtered tree, whose children are node objects
        /// taken from the main tree.
        /// </summary>
        private RootNode m_rootnodeSearchResults;
        public RootNode RootNodeSearchResults
        {
            get
            {
                return m_rootnodeSearchResults;
            }
            set
            {
                if (Equals(m_rootnodeSearchResults, value))
                    return;

                m_rootnodeSearchResults = value;
                OnPropertyChanged("RootNodeSearchResults");
            }
        }

        /// <summary>
        /// Children of RootNodeSearchResults and the ItemsSource while a search is displayed:
        /// matched folders and workspaces that are not already inside another matched folder.
        /// </summary>
        private ObservableCollection<BaseNode> m_rootSearchResults;
        public ObservableCollection<BaseNode> rootSearchResults
        {
            get
            {
                return m_rootSearchResults;
            }
            set
            {
                if (Equals(m_rootSearchResults, value))
                    return;

                m_rootSearchResults = value;
                OnPropertyChanged("rootSearchResults");
            }
        }

        /// <summary>
        /// Returns if target node has been found or not. Also compiles the parent nodes list if target node has been found.
        /// It is very important that folderNode is RootNode, otherwise the recursive function will not work, as it will
        /// stop at the parent of folderNode
        /// </summary>
        /// <param name="folderNode"></param>
        /// <param name="target"></param>
        /// <param name="targetParents"></param>
        /// <param name="folderNodeParents"></param>
        /// <returns></returns>
        private bool GetParentNodesChainForTargetNodeRecursive(FolderNode folderNode, BaseNode target, ref List<FolderNode> targetParents, List<FolderNode> folderNodeParents)
        {
            // Example: root R holds folder A, A holds folder B, and B holds workspace W. The call
            // on R adds R to an empty copy. The call on A gets [R] and adds A, and the call on B
            // gets [R, A] and adds B. It then finds W among B's children and returns [R, A, B].
            // Each level copies the list, so sibling branches never see each other's entries.
            if (folderNode == target)
            {
                // The target is the folder itself, so its chain is only the ancestors passed in;
                // for the root this is an empty list.
                targetParents = folderNodeParents != null ? new List<FolderNode>(folderNodeParents) : new List<FolderNode>();
                return true;
            }

            List<FolderNode> tempListfolderNodeParents = folderNodeParents != null ? new List<FolderNode>(folderNodeParents) : new List<FolderNode>();
            tempListfolderNodeParents.Add(folderNode);

            ObservableCollection<BaseNode> nodes = folderNode.nodes;
            if (nodes != null)
            {
                foreach (BaseNode child in nodes)
                {
                    if (child == target)
                    {
                        targetParents = new List<FolderNode>(tempListfolderNodeParents);
                        return true;
                    }

                    // Only folders are descended into, and the first match anywhere ends the whole
                    // search through the true return.
                    if (child is FolderNode)
                    {
                        if (GetParentNodesChainForTargetNodeRecursive((FolderNode)child, target, ref targetParents, tempListfolderNodeParents))
                        {
                            return true;
                        }
                    }
                }
            }
            // Not found under this folder; targetParents keeps whatever it held before.
            return false;
        }

        /// <summary>
        /// Returns the parent nodes chain from the rootnode folder to the target node in a List<FolderNode>
        /// </summary>
        /// <param name="folderNode"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private ParentNodesResult GetParentNodesChainForTargetNode(FolderNode folderNode, BaseNode target)
        {
            ParentNodesResult result = new ParentNodesResult();

            List<FolderNode> targetParents = new List<FolderNode>();
            // ParentNodes stays null in the result when the target is not under folderNode.
            bool targetFound = GetParentNodesChainForTargetNodeRecursive(folderNode, target, ref targetParents, null);

            result.TargetNodeFound = targetFound;

            if(targetFound)
                result.ParentNodes = targetParents;
            return result;
        }

        /// <summary>
        /// It is important that the folderNode is RootNode or is the parent of the parentof target, otherwise the
        /// function might never have a chance to reach target as target might stop at its parent
        /// </summary>
        /// <param name="folderNode"></param>
        /// <param name="target"></param>
        /// <param name="targetNodeReached"></param>
        /// <param name="nodesBeforeTarget"></param>
        /// <param name="visibleNodes"></param>
        private bool GetVisibleNodesForTargetRecursive(FolderNode folderNode, BaseNode target, ref bool targetNodeReached, 
                                                            ref List<BaseNode> nodesBeforeTarget, 
                                                                ref List<BaseNode> visibleNodes)
        {
            // The walk appends nodes in on-screen order: a folder first, then its children if it
            // is expanded. Everything appended before the target also goes into nodesBeforeTarget.
            // Example: expanded root R holds collapsed folder A, expanded folder B with W1 and W2,
            // then workspace C. With target W2, the visible list is R, A, B, W1, W2, C and the
            // before list is R, A, B, W1.
            if (folderNode == target)
                targetNodeReached = true;

            if (!targetNodeReached)
                nodesBeforeTarget.Add(folderNode);
            visibleNodes.Add(folderNode);

            // A collapsed folder shows no children, so its subtree is neither visible nor
            // searched; this is why _ScrollNodeIntoView expands the parent chain first.
            if (folderNode.Expanded == false)
                return false;

            ObservableCollection<BaseNode> nodes = folderNode.nodes;
            if (nodes != null)
            {
                foreach (BaseNode child in nodes)
                {
                    // Collapsed child folders take the else branch and count as one visible row,
                    // the same as a leaf.
                    if (child is FolderNode && ((FolderNode)child).Expanded == true)
                    {
                        GetVisibleNodesForTargetRecursive((FolderNode)child, target, ref targetNodeReached, ref nodesBeforeTarget, ref visibleNodes);
                    }
                    else
                    {
                        if (child == target)
                            targetNodeReached = true;

                        if (!targetNodeReached)
                            nodesBeforeTarget.Add(child);
                        visibleNodes.Add(child);
                    }
                }
            }
            // Every path returns false; results are delivered only through the ref lists and flag.
            return false;
        }

        /// <summary>
        /// Returns all the visible nodes on screen, the list of these nodes before target node in auctual visibility order and if the
        /// target node has been found at the last node.
        /// </summary>
        /// <param name="folderNode"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private VisibleNodesResult GetVisibleNodesForTarget(FolderNode folderNode, BaseNode target)
        {
            List<BaseNode> nodesBeforeTarget = new List<BaseNode>();
            List<BaseNode> visibleNodes = new List<BaseNode>();

            bool targetReached = false;
            GetVisibleNodesForTargetRecursive(folderNode, target, 
                                                            ref targetReached, ref nodesBeforeTarget, 
                                                            ref visibleNodes);
            // NodesBeforeTarget stays null unless the target was reached; AllVisibleNodes is
            // always set.
            VisibleNodesResult res = new VisibleNodesResult() { TargetNodeFound = targetReached, AllVisibleNodes = visibleNodes };
            if(targetReached)
                res.NodesBeforeTarget = nodesBeforeTarget;

            return res;
        }

        /// <summary>
        /// Queues a scroll request and starts a BackgroundWorker that waits for the request to
        /// reach the front of nodeToScrollQueue, then runs _ScrollNodeIntoView on the UI thread, so
        /// requests are carried out one at a time in order.
        /// </summary>
        private void ScrollNodeIntoView(BaseNode node)
        {
            NodeToScrollQueueItem nodeQueueItem = new NodeToScrollQueueItem()
            {
                Node = node
            };

            lock (lockObj)
            {
                nodeToScrollQueue.Add(nodeQueueItem);
            }

            // A previous worker still waiting for its turn sees the cancellation at its next check
            // and removes its own request. A worker that already dispatched its scroll is not
            // affected.
            if (scrollBW != null)
                scrollBW.CancelAsync();
            scrollBW = new BackgroundWorker();
            scrollBW.WorkerSupportsCancellation = true;

            scrollBW.DoWork += new DoWorkEventHandler(
            delegate (object sender, DoWorkEventArgs e)
            {
                DateTime startedDT = DateTime.Now;
                TimeSpan maxTimeout = TimeSpan.FromSeconds(120);

                bool bNextInScrollQueue = false;

                // Polls about once per millisecond for up to 120 seconds; cancellation and the
                // timeout both end the wait without scrolling.
                while (DateTime.Now.Subtract(startedDT) < maxTimeout)
                {
                    BackgroundWorker bw = sender as BackgroundWorker;
                    if (bw != null && bw.CancellationPending)
                        break;

                    lock (lockObj)
                    {
                        // Only the request at index 0 may proceed, so requests run one after
                        // another in the order they were queued.
                        if (nodeToScrollQueue.IndexOf(nodeQueueItem) == 0)
                            bNextInScrollQueue = true;
                    }
                    if (bNextInScrollQueue)
                    {
                        // The scroll touches WPF elements, so it is posted to the UI dispatcher.
                        // The worker then exits and leaves removal of the request to the finally
                        // block of _ScrollNodeIntoView.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _ScrollNodeIntoView(nodeQueueItem);
                        }));
                        break;
                    }
                    Thread.Sleep(1);
                }

                // Remove item from scroll queue
                if (!bNextInScrollQueue)
                {
                    // Reached when the wait was cancelled or timed out. Removing the request here
                    // keeps it from blocking later ones at the front of the queue.
                    lock (lockObj)
                    {
                        nodeToScrollQueue.Remove(nodeQueueItem);
                    }
                }
            }
            );
            scrollBW.RunWorkerAsync();
        }

        /// <summary>
        /// Expands the target's ancestors and estimates its vertical offset from its position among
        /// the visible rows. It then steps the ScrollViewer down until the virtualized TreeView has
        /// generated a container for the target, and calls BringIntoView on it. Must run on the UI
        /// thread.
        /// </summary>
        private void _ScrollNodeIntoView(NodeToScrollQueueItem nodeQueueItem)
        {
            var node = nodeQueueItem.Node;
            try
            {
                var rootNode = ProjectExplorer.rootFolderNode;
                // The ScrollViewer is looked up by the name "_tv_scrollviewer_" in the TreeView's
                // template; a template without that part makes the method do nothing.
                var sv = tvWorkspace.Template.FindName("_tv_scrollviewer_", tvWorkspace) as ScrollViewer;
                if (sv == null)
                {
                    return;
                }

                // The parent chain is looked up before anything is expanded, so a node not in the
                // main tree leaves the tree unchanged.
                ParentNodesResult parentNodesResult = GetParentNodesChainForTargetNode(rootNode, node);

                if (parentNodesResult.TargetNodeFound == false)
                {
                    return;
                }

                // Expand all parent nodes in chain
                if (parentNodesResult.ParentNodes != null)
                {
                    // Expanding the chain comes before the visibility walk, because
                    // GetVisibleNodesForTarget stops at collapsed folders and would not reach the
                    // target otherwise.
                    foreach (var parentNodeInChain in parentNodesResult.ParentNodes)
                        parentNodeInChain.Expanded = true;
                }

                VisibleNodesResult visibleNodesResult = GetVisibleNodesForTarget(rootNode, node);

                if (!visibleNodesResult.TargetNodeFound)
                {
                    // This might happen if we search for an entire folder node, first try scrolling to folder's parent and then scroll again to folder, else the target node will not be found
                    return;
                }

                // Wait for ui to complete
                Application.Current.DoEvents();

                #region visibility behaviour
                // Example of the estimate: ScrollableHeight 2000 with 40 visible rows gives 50 per
                // row, so 12 rows before the target start the search at offset 600. If the
                // container is still missing, each step adds the viewport height, say 400, giving
                // 1000, 1400 and so on. The loop ends when the container appears, the offset
                // passes ScrollableHeight, or 60 seconds elapse.
                DateTime startTime = DateTime.Now;

                // totalVisibleNodesCount is at least 1 here: the walk always adds the root, and
                // the method has already returned if the target was not reached.
                int totalVisibleNodesCount = visibleNodesResult.AllVisibleNodes != null ? visibleNodesResult.AllVisibleNodes.Count : 0;
                int targetPrevElementsCount = visibleNodesResult.NodesBeforeTarget != null ? visibleNodesResult.NodesBeforeTarget.Count : 0;

                // Ratio of height to elements
                double heightPerNode = sv.ScrollableHeight / totalVisibleNodesCount;
                double offset = Math.Max(0, targetPrevElementsCount * heightPerNode);

                // Finding our node in the expanded tree
                while (DateTime.Now.Subtract(startTime) < TimeSpan.FromSeconds(60))
                {
                    // A null container means none has been generated for the node yet; the loop
                    // scrolls further so the panel generates more rows.
                    TreeViewItem container = tvWorkspace.ItemContainerGenerator.ContainerFromItemRecursive(node);

                    if (container != null)
                    {
                        // Found it, bring it into view
                        container.BringIntoView();
                        break;
                    }

                    // Break if we reached threshold value for scrolling
                    if (sv.ScrollableHeight < offset)
                        break;

                    // DoEvents after each scroll lets layout run, so newly visible rows get
                    // containers before the next lookup.
                    sv.ScrollToVerticalOffset(offset);
                    Application.Current.DoEvents();
                    // The offset advances by the truncated viewport height, one screen at a time.
                    offset += (int)Math.Truncate(sv.ActualHeight);
                }
                #endregion
                return;
            }
            catch (Exception ex)
            {
                // An exception ends the attempt without scrolling; the finally block below still
                // runs.
                return;
            }
            finally
            {
                // Remove item from scroll queue
                lock (lockObj)
                {
                    // Runs on every exit path, including the early returns above, so the next
                    // queued request can reach the front.
                    nodeToScrollQueue.Remove(nodeQueueItem);
                }
            }
        }

        /// <summary>
        /// Wraps the current root folder in the root collection and resets the WorkspaceTree. The
        /// root is expanded and notified only when a user is logged in; without one,
        /// SetWorkspace(null) clears every workspace panel. RebindTree runs last, so the TreeView
        /// leaves any search result binding.
        /// </summary>
        private void PopulateWorkspaceTree()
        {
            FolderNode parentNode = ProjectExplorer.rootFolderNode;

            root = new ObservableCollection<BaseNode>();
            root.Add(ProjectExplorer.rootFolderNode);

            ProjectExplorer.ResetTree();

            if (axPlayerController.annotations.loggedInUser != null)
            {
                parentNode.Expanded = true;
                // Do a notify for the root node
                ProjectExplorer.rootFolderNode.OnPropertyChanged("nodes");
            }
            else
            {
                SetWorkspace(null);
            }
            RebindTree();
        }

        /// <summary>
        /// Fills projectDetails with the projects the logged-in user can use under the project
        /// rights mask. Requires loggedInUser to be set.
        /// </summary>
        private void GetProjects()
        {
            projectDetails = new ObservableCollection<ProjectDetails>();

            // The rights argument is a bit mask with only the projects right set (CREATE_PROJECTS,
            // bit 1, which ModifyUser calls MANAGE_PROJECTS): 2^1 = 2.
            DataTable dt1 = cPostGresDatabase.Instance().Project_GetProjectUsedByUserRights(axPlayerController.annotations.loggedInUser.ID, (int)Math.Pow(2, (int)CreateUser.eUserRights.CREATE_PROJECTS));
            if (dt1 != null && dt1.Rows != null)
            {
                for (int ii = 0; ii < dt1.Rows.Count; ii++)
                {
                    DataRow dr1 = dt1.Rows[ii];
                    object dCreationDate = dr1["creation_date"];
                    string sDateCreated = "";
                    // Rows without a creation date are skipped entirely, because the add below
                    // sits inside this check.
                    if (dCreationDate != DBNull.Value)
                    {
                        DateTime dtServerTime = Convert.ToDateTime(dCreationDate);
                        // Server times are converted to local time and formatted for the current
                        // culture; the raw value is kept in DateCreatedFromServer.
                        sDateCreated = dtServerTime.ToLocalTime().ToStringForCurrentCultureInfo();

                        string name = dr1["name"].ToString().Trim();
                        // Names are trimmed first, so a name of only spaces also shows as
                        // "<Unnamed>".
                        if (name.Length == 0)
                            name = "<Unnamed>";

                        projectDetails.Add(new ProjectDetails()
                        {
                            ProjectID = Convert.ToInt32(dr1["project_id"]),
                            ProjectName = name,
                            DateCreated = sDateCreated,
                            DateCreatedFromServer = dtServerTime,
                            OriginalAssets = dr1["original_assets"].ToString()
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Loads the project's members and the asset package the logged-in user should see. The
        /// result is null when the query yields no table or any exception occurs;
        /// ProjectsList_SelectionChanged uses that null to restore the previous selection.
        /// </summary>
        private PersonalProjectDetails GetPersonalProjectDetails(ProjectDetails localProjectDetails)
        {
            ObservableCollection<IrisUser> listMembers = new ObservableCollection<IrisUser>();
            var assets = new AssetPackage();
            try
            {
                DataTable dt1 = cPostGresDatabase.Instance().Project_GetProjectPersonalProjectDetails(localProjectDetails.ProjectID);

                if (dt1 != null && dt1.Rows != null)
                {
                    for (int ii = 0; ii < dt1.Rows.Count; ii++)
                    {
                        DataRow dr1 = dt1.Rows[ii];

                        // GetStartDate and GetEndDate turn the raw column values into DateTime. A
                        // value equal to DateTime.MinValue is left as it is rather than shifted to
                        // local time.
                        DateTime dtStartDate = cPostGresDatabase.GetStartDate(dr1["start_date"]);
                        DateTime dtEndDate = cPostGresDatabase.GetEndDate(dr1["end_date"]);

                        // Localize time
                        if (dtStartDate != DateTime.MinValue)
                            dtStartDate = dtStartDate.ToLocalTime();
                        if (dtEndDate != DateTime.MinValue)
                            dtEndDate = dtEndDate.ToLocalTime();

                        int userID = Convert.ToInt32(dr1["member_id"]);

                        // Only the logged-in user's own row decides the assets. Their saved
                        // asset_settings are used if present, otherwise a new empty package, and
                        // if that package lists no videos the project's original assets are used
                        // instead. If the user has no row, the empty package from the start is
                        // returned.
                        if (userID == axPlayerController.annotations.loggedInUser.ID)
                        {
                            if (dr1["asset_settings"] != DBNull.Value)
                                assets = AssetPackage.Deserialize(dr1["asset_settings"].ToString());

                            if (assets == null)
                                assets = new AssetPackage();

                            if (assets.videos.Count == 0)
                                assets = AssetPackage.Deserialize(localProjectDetails.OriginalAssets);
                        }

                        // Every row, the current user's included, adds one member with its own
                        // rights and localized date range.
                        listMembers.Add(new IrisUser()
                        {
                            ID = userID,
                            userName = dr1["login"].ToString(),
                            rights = Convert.ToInt32(dr1["user_rights"]),
                            currentProjectStartDate = dtStartDate,
                            currentProjectEndDate = dtEndDate,
                            firstName = dr1["first_name"].ToString(),
                            lastName = dr1["last_name"].ToString()
                        });
                    }
                    // Built once after the loop, even for a table with no rows; members is then
                    // empty and assets is the empty package.
                    return new PersonalProjectDetails()
                    {
                        ProjectID = localProjectDetails.ProjectID,
                        ProjectName = localProjectDetails.ProjectName,
                        OriginalAssets = localProjectDetails.OriginalAssets,
                        DateCreated = localProjectDetails.DateCreated,
                        DateCreatedFromServer = localProjectDetails.DateCreatedFromServer,
                        ProjectMembers = listMembers,
                        assets = assets
                    };
                }
                return null;
            }
            catch (Npgsql.NpgsqlException exc)
            {
                // ReconnectOnDBException reports whether the connection could be recovered, and
                // when it returns false, LoggingOut is set on the shared annotations object. All
                // four catch blocks here follow the same rule, and many handlers below repeat it.
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            // Reached only after an exception was handled.
            return null;
        }

        /// <summary>
        /// Appends the entry and then replaces the collection with a copy sorted by ProjectName, so
        /// the setter notifies and the new row shows in name order.
        /// </summary>
        private void AddProject(int iProjectID, string sProjectName, string sOriginalAssets, string sDateCreated, DateTime dateCreatedFromServer, ObservableCollection<IrisUser> listMembers, AssetPackage assetPackage)
        {
            if (projectDetails == null)
                projectDetails = new ObservableCollection<ProjectDetails>();

            ProjectDetails projectDetail = new ProjectDetails() { ProjectID = iProjectID, ProjectName = sProjectName, OriginalAssets = sOriginalAssets, DateCreated = sDateCreated, DateCreatedFromServer = dateCreatedFromServer };
            projectDetails.Add(projectDetail);
            projectDetails = new ObservableCollection<ProjectDetails>(projectDetails.OrderBy(x => x.ProjectName));
        }

        /// <summary>
        /// Loads full details for the clicked row. Only an item whose type is exactly
        /// ProjectDetails counts; anything else, including no selection, clears
        /// currentProjectDetails.
        /// </summary>
        private void ProjectsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object oProjectDetails = (sender as DataGrid).SelectedItem;
            if (oProjectDetails != null && oProjectDetails.GetType() == typeof(ProjectDetails))
            {
                PersonalProjectDetails prevProjectDetails = currentProjectDetails;
                currentProjectDetails = GetPersonalProjectDetails((ProjectDetails)oProjectDetails);
                // Loading failed, so the previous details are restored and any previously selected
                // row is selected again. The handler is detached during that reselection and
                // reattached when the posted operation completes, so the reselection does not
                // trigger another database load.
                if (currentProjectDetails == null)
                {
                    currentProjectDetails = prevProjectDetails;
                    if (e.RemovedItems.Count > 0)
                    {
                        ProjectsList.SelectionChanged -= ProjectsList_SelectionChanged;
                        ProjectsList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Posted at Background priority so it runs after the current selection
                            // change finishes; keyboard focus is cleared afterwards.
                            ProjectsList.SelectedItem = e.RemovedItems[0];
                            System.Windows.Input.Keyboard.ClearFocus();
                        }), DispatcherPriority.Background).Completed += delegate { ProjectsList.SelectionChanged += ProjectsList_SelectionChanged; };
                    }
                }
            }
            else
            {
                currentProjectDetails = null;
            }
        }

        /// <summary>
        /// Renames the selected project through a modal dialog. The database is updated first and
        /// then the local entry, and isBusy is set around the work and cleared in finally.
        /// </summary>
        private void buttonRename_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectsList.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a project", ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            RenameProjectDialog rpd = new RenameProjectDialog();
            rpd.Owner = System.Windows.Window.GetWindow(this);
            rpd.SetProjectDetails(currentProjectDetails.ProjectID, currentProjectDetails.ProjectName);
            rpd.ShowDialog();
            if (rpd.DialogResult != null && rpd.DialogResult.Value == true)
            {
                axPlayerController.isBusy = true;
                try
                {
                    cPostGresDatabase.Instance().Projects_RenameProject(rpd.ProjectId, rpd.ProjectName);

                    // Update locally
                    bool bDone = false;
                    // Stops at the first entry with the dialog's project ID; if none is found, the
                    // list is left as it is.
                    for (int ii = 0; ii < projectDetails.Count && bDone == false; ii++)
                    {
                        if (projectDetails[ii].ProjectID == rpd.ProjectId)
                        {
                            projectDetails[ii].ProjectName = rpd.ProjectName;
                            bDone = true;
                        }
                    }
                }
                catch (Npgsql.NpgsqlException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (System.IO.IOException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (DatabaseCOM.UnrecognisedPglException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (Exception exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                finally
                {
                    axPlayerController.isBusy = false;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OnExit(new EventArgs());
        }

        /// <summary>
        /// Deletes the selected project after a confirmation that defaults to No. The project
        /// currently open in the player cannot be deleted. The local row is removed only after the
        /// database call returns.
        /// </summary>
        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectsList.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a project", ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (axPlayerController.annotations.currentProject != null && currentProjectDetails.ProjectID == axPlayerController.annotations.currentProject.ProjectID)
            {
                MessageBox.Show("You cannot delete the selected project as it is currently opened", ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBoxResult mbr = MessageBox.Show("Do you really want to delete?", ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (mbr == MessageBoxResult.Yes)
            {
                axPlayerController.isBusy = true;
                try
                {
                    cPostGresDatabase.Instance().Projects_DeleteProject(currentProjectDetails.ProjectID);

                    // Update locally
                    bool bDone = false;
                    // Only the first matching row is removed; RemoveAt on the ObservableCollection
                    // raises its collection change.
                    for (int ii = 0; ii < projectDetails.Count && bDone == false; ii++)
                    {
                        if (projectDetails[ii].ProjectID == currentProjectDetails.ProjectID)
                        {
                            projectDetails.RemoveAt(ii);
                            bDone = true;
                        }
                    }
                }
                catch (Npgsql.NpgsqlException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (System.IO.IOException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (DatabaseCOM.UnrecognisedPglException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (Exception exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                finally
                {
                    axPlayerController.isBusy = false;
                }
            }
        }

        /// <summary>
        /// Copies the selected project. The copy and the lookup of the new project run between
        /// BeginTransaction and Commit, and any exception rolls back before the usual reconnect
        /// handling.
        /// </summary>
        private void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectsList.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a project", ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            MessageBoxResult mbr = MessageBox.Show("Do you really want to make a copy?", ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (mbr == MessageBoxResult.Yes)
            {
                var cpg = cPostGresDatabase.Instance();
                try
                {
                    cpg.BeginTransaction();

                    int iNewProjectID = cpg.Projects_CopyProject(currentProjectDetails.ProjectID);
                    PersonalProjectDetails projectDetails = axPlayerController.annotations.GetProjectByID(iNewProjectID);

                    cpg.Commit();

                    // The local row is added only after Commit, named "Copy of " plus the original
                    // (for example "Copy of Interview"), with the creation date read back from the
                    // new project.
                    AddProject(iNewProjectID, "Copy of " + currentProjectDetails.ProjectName, currentProjectDetails.OriginalAssets, projectDetails.DateCreated, projectDetails.DateCreatedFromServer, currentProjectDetails.ProjectMembers, currentProjectDetails.assets);
                }
                catch (Npgsql.NpgsqlException exc)
                {
                    cpg.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (System.IO.IOException exc)
                {
                    cpg.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (DatabaseCOM.UnrecognisedPglException exc)
                {
                    cpg.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (Exception exc)
                {
                    cpg.Rollback();
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses where Search takes its terms from: true means m_currentMultiSearchStrings from
        /// the enhanced fields, false means the single m_sCurrentSearchString.
        /// </summary>
        bool m_bEnhancedSearch = false;
        /// <summary>
        /// Cast to int for the database query and for FindFolderNodesByName, and cast back from
        /// cbLogicalOperator.SelectedIndex. Index 0 therefore means AND and index 1 means OR, and
        /// the combo box order must match.
        /// </summary>
        enum SearchLogicalOperator
        {
            AND,
            OR
        }

        /// <summary>
        /// AND by default. buttonSearch_Click resets it to AND, while pressing Enter in the search
        /// box keeps whatever the last enhanced search chose.
        /// </summary>
        SearchLogicalOperator m_searchLogicalOperator = SearchLogicalOperator.AND;
        /// <summary>
        /// Text of the last started simple search, kept apart from textBoxSearch so a silent re-run
        /// uses it even after the box was edited.
        /// </summary>
        string m_sCurrentSearchString;
        /// <summary>
        /// Copies of the non-empty enhanced-search terms, captured when that search was started.
        /// </summary>
        private List<string> m_myCurrentMultiSearchStrings;
        private List<string> m_currentMultiSearchStrings
        {
            get
            {
                return m_myCurrentMultiSearchStrings;
            }
            set
            {
                if (Equals(m_myCurrentMultiSearchStrings, value))
                    return;

                m_myCurrentMultiSearchStrings = value;
                OnPropertyChanged("m_currentMultiSearchStrings");
            }
        }
        private Breadcrumbs m_Breadcrumbs = new Breadcrumbs();

        private ObservableCollection<SearchString> m_multiSearchStrings;
        public ObservableCollection<SearchString> multiSearchStrings
        {
            get
            {
                return m_multiSearchStrings;
            }
            set
            {
                if (Equals(m_multiSearchStrings, value))
                    return;

                m_multiSearchStrings = value;
                OnPropertyChanged("multiSearchStrings");
            }
        }

        /// <summary>
        /// Starts over with an empty WorkspaceTree. It clears the selection flags and breadcrumbs,
        /// enables the workspaces group only for a logged-in user, and hides the empty-tree
        /// message. PopulateWorkspaceTree then fills in the new tree, and its database failures are
        /// handled here.
        /// </summary>
        private void ResetTree()
        {
            ProjectNodeSelected = FolderNodeSelected = false;
            Breadcrumbs = new Breadcrumbs();
            tbSearch.Focus();
            if (axPlayerController.annotations.loggedInUser == null)
            {
                groupWorkspaces.IsEnabled = false;
            }
            else
            {
                groupWorkspaces.IsEnabled = true;
            }
            EmptyTreeMessage.Visibility = Visibility.Hidden;
            try
            {
                ProjectExplorer = new WorkspaceTree();
                PopulateWorkspaceTree();
            }
            catch (Npgsql.NpgsqlException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
        }

        private void ManageProjectsControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the index of the first project whose name starts with sSearchString, ignoring
        /// case via ToLower, or -1 for no match or an empty string. With rows "Clip", "Interview
        /// 2", "Intro", the string "INT" returns 1. Requires projectDetails to be set.
        /// </summary>
        private int FindProject(string sSearchString)
        {
            int iRes = -1;
            if (sSearchString == "")
            {
                return -1;
            }
            for (int ii = 0; ii < projectDetails.Count && iRes == -1; ii++)
            {
                if (projectDetails[ii].ProjectName.ToLower().StartsWith(sSearchString.ToLower()))
                {
                    iRes = ii;
                }
            }
            return iRes;
        }

        /// <summary>
        /// Selects the row at iIndex, or clears the selection for any negative index; nothing
        /// happens while the grid has no rows or no columns.
        /// </summary>
        private void SelectItem(int iIndex)
        {
            if (ProjectsList.Items.Count > 0 && ProjectsList.Columns.Count > 0)
            {
                if (iIndex > -1)
                {
                    ProjectsList.SelectedItem = ProjectsList.Items[iIndex];
                }
                else
                {
                    ProjectsList.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Pushes one workspace, or null, to every panel that shows workspace settings; the users
        /// and groups panels re-check access after receiving it.
        /// </summary>
        public void SetWorkspace(WorkspaceDetails workspace)
        {
            usersViewer.CurrentWorkspace = workspace;
            usersViewer.CheckUserAccess();

            groupsViewer.CurrentWorkspace = workspace;
            groupsViewer.CheckUserAccess();

            workSpaceViewer.CurrentWorkspace = workspace;
            manageWorkspaceSettings.Workspace = workspace;
            manageWorkspaceMarkers.Workspace = workspace;
        }

        /// <summary>
        /// Called when a workspace item is clicked. Pending user and group edits are saved first,
        /// and the users panel is cleared if it showed another workspace. The viewer then switches
        /// to a new WorkspaceNode with the same ID, date and name but no children, not to the tree
        /// node itself. A null node clears all workspace panels.
        /// </summary>
        private void ChangeNode(WorkspaceNode selectedNode)
        {
            try
            {
                usersViewer.SaveUsers(false);
                groupsViewer.SaveGroupSettings(false);
                if (selectedNode != null)
                {
                    int iWorkspaceID = selectedNode.ID;
                    if (usersViewer.CurrentWorkspace != null
                            && usersViewer.CurrentWorkspace.WorkspaceID != iWorkspaceID)
                    {
                        usersViewer.Clear();
                    }

                    workSpaceViewer.SwitchWorkspaceNode(new WorkspaceNode()
                    {
                        ID = selectedNode.ID,
                        DateCreated = selectedNode.DateCreated,
                        Name = selectedNode.Name,
                        nodes = null
                    });
                }
                else
                {
                    workSpaceViewer.CurrentNode = null;
                    usersViewer.CurrentWorkspace = null;
                    groupsViewer.CurrentWorkspace = null;
                    manageWorkspaceSettings.Workspace = null;
                    manageWorkspaceMarkers.Workspace = null;
                }
            }
            catch (Npgsql.NpgsqlException exc)
            {
                // An error leads to a reconnect attempt only while the connection is believed
                // open; otherwise it is ignored. The other three catch blocks here follow the same
                // rule.
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
        }

        /// <summary>
        /// Called when a folder item is clicked. It saves pending user and group edits, deselects
        /// any workspace in the viewer, and shows the folder in the folder groups panel with its
        /// access checked.
        /// </summary>
        private void ChangeFolderNode(FolderNode selectedNode)
        {
            try
            {
                usersViewer.SaveUsers(false);
                groupsViewer.SaveGroupSettings(false);
                if (selectedNode != null)
                {
                    workSpaceViewer.DeselectWorkspaceNode();
                    folderGroupsViewer.CurrentFolder = selectedNode;
                    folderGroupsViewer.CheckUserAccess();
                }
            }
            catch (Npgsql.NpgsqlException exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                        axPlayerController.annotations.LoggingOut = true;
                }
            }
        }

        /// <summary>
        /// Selection is driven by the nodes' own Selected flags rather than by the TreeView. The
        /// previously clicked node is deselected, and the new one is selected and passed to
        /// ChangeNode or ChangeFolderNode. WorkspaceNode is tested first, so a workspace is never
        /// handled as a folder.
        /// </summary>
        private void tvWorkspace_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                if (prevNode != null)
                    prevNode.Selected = false; //Deselect the previously selected node

                // Any BaseNode is remembered, so the next click deselects it even if it was
                // neither a workspace nor a folder.
                prevNode = treeViewItem.DataContext as BaseNode;

                WorkspaceNode node = treeViewItem.DataContext as WorkspaceNode;
                if (node != null)
                {
                    node.Selected = true;
                    ChangeNode(node);
                    return;
                }
                else
                {
                    FolderNode folderNode = treeViewItem.DataContext as FolderNode;
                    if (folderNode != null)
                    {
                        folderNode.Selected = true;
                        ChangeFolderNode(folderNode);
                    }
                }
            }
        }

        private bool m_ProjectNodeSelected;
        public bool ProjectNodeSelected
        {
            get
            {
                return m_ProjectNodeSelected;
            }
            set
            {
                if (m_ProjectNodeSelected == value)
                    return;

                m_ProjectNodeSelected = value;
                OnPropertyChanged("ProjectNodeSelected");
            }
        }

        private bool m_FolderNodeSelected;
        public bool FolderNodeSelected
        {
            get
            {
                return m_FolderNodeSelected;
            }
            set
            {
                if (m_FolderNodeSelected == value)
                    return;

                m_FolderNodeSelected = value;
                OnPropertyChanged("FolderNodeSelected");
            }
        }

        /// <summary>
        /// ProjectNodeSelected is true exactly for a workspace item. FolderNodeSelected is true
        /// only for a node of exact type FolderNode with ParentID null or -1. For example, a folder
        /// with ParentID -1 sets it, while one with ParentID 17, any RootNode or any FolderNode
        /// subclass clears it. A null item clears both flags.
        /// </summary>
        private void ChangedTreeItem(Object newNode)
        {
            if (newNode != null)
            {
                BaseNode node = newNode as WorkspaceNode;
                if (node == null)
                {
                    ProjectNodeSelected = false;
                }
                else
                {
                    ProjectNodeSelected = true;
                }

                node = newNode as RootNode;
                if (newNode != null)
                {
                    if (node != null)
                    {
                        FolderNodeSelected = false;
                        return;
                    }
                    // Any subclass of FolderNode leaves FolderNodeSelected false.
                    if (newNode.GetType().IsSubclassOf(typeof(FolderNode)))
                    {
                        FolderNodeSelected = false;
                        return;
                    }
                    FolderNode folderNode = newNode as FolderNode;
                    if (folderNode != null)
                    {
                        if (folderNode.ParentID == null || folderNode.ParentID == -1)
                        {
                            FolderNodeSelected = true;
                            return;
                        }
                    }
                    FolderNodeSelected = false;
                    return;
                }
            }
            else
            {
                ProjectNodeSelected = false;
                FolderNodeSelected = false;
            }
        }

        private void tvWorkspace_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ChangedTreeItem(e.NewValue);
        }

        /// <summary>
        /// Delete and rename are enabled only for the folder's creator, and paste only while the
        /// clipboard holds at least one workspace or folder. Requires a logged-in user.
        /// </summary>
        private void EnableDisableFolderContextMenuItems(ContextMenu cm, FolderNode node)
        {
            bool bBelongsToUser = node.CreatorID == axPlayerController.annotations.loggedInUser.ID;

            MenuItem mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuFolderDelete") as MenuItem;
            if (mLinkCopy != null)
            {
                if (bBelongsToUser)
                    mLinkCopy.IsEnabled = true;
                else
                    mLinkCopy.IsEnabled = false;
            }
            mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuFolderRename") as MenuItem;
            if (mLinkCopy != null)
            {
                if (bBelongsToUser)
                    mLinkCopy.IsEnabled = true;
                else
                    mLinkCopy.IsEnabled = false;
            }

            mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuFolderPaste") as MenuItem;
            if (mLinkCopy != null)
            {
                if (!((WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.WORKSPACE
                    || WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.FOLDER)
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete != null
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.Count() > 0))
                    mLinkCopy.IsEnabled = false;
                else
                    mLinkCopy.IsEnabled = true;
            }
        }

        /// <summary>
        /// The root accepts the same clipboard contents as a folder; New Project is then enabled or
        /// disabled from the user's rights.
        /// </summary>
        private void EnableDisableRootContextMenuItems(ContextMenu cm)
        {
            MenuItem mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuRootPaste") as MenuItem;
            if (mLinkCopy != null)
            {
                if (!((WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.WORKSPACE
                    || WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.FOLDER)
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete != null
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.Count() > 0))
                    mLinkCopy.IsEnabled = false;
                else
                    mLinkCopy.IsEnabled = true;
            }
            DisableContextMenuBasedOnRights(cm);
        }

        // checks if user is creator of node
        public bool isNodeCreator(WorkspaceNode node)
        {
            // False for a null node or when nobody is logged in; otherwise true only if the
            // logged-in user created the node.
            if (node != null
                && axPlayerController.annotations.loggedInUser != null
                && axPlayerController.annotations.loggedInUser.ID == node.CreatorID)
                return true;
            return false;
        }



        /// <summary>
        /// Enables workspace menu entries from the user's rights on that workspace.
        /// OnSaveWorkspaceUserDetails is raised first, then the rights are re-read from the
        /// database into node.CurrentUserRights. The creator of the workspace gets every entry
        /// regardless of rights.
        /// </summary>
        private void DisableContextMenuBasedOnRights(ContextMenu cm, WorkspaceNode node)
        {
            axPlayerController.annotations.OnSaveWorkspaceUserDetails(new Annotations.SaveWorkspaceDetailsEventArgs() { node = node });

            // retrieve user rights and load into workspace node
            var drProjectUsers = cPostGresDatabase.Instance().Workspace_GetUsersByWorkspaceID(node.ID).AsEnumerable().Where(r => r.Field<int>("member_id") == axPlayerController.annotations.loggedInUser.ID && r.Field<bool>("group_created_user") == false);

            // The first row for this user with group_created_user false decides. Its group_rights
            // are used when present, otherwise its user_rights: user_rights 7 with group_rights
            // NULL gives 7, and group_rights 3 gives 3. Without such a row, node.CurrentUserRights
            // keeps its earlier value.
            if (drProjectUsers != null && drProjectUsers.Count() > 0)
            {
                DataRow dr = drProjectUsers.ElementAt(0);
                int iUserRights = dr["group_rights"] == DBNull.Value ? Convert.ToInt32(dr["user_rights"]) : Convert.ToInt32(dr["group_rights"]);
                node.CurrentUserRights = Annotations.GetRightsInfo(iUserRights);
            }

            bool isCreator = isNodeCreator(node);
            bool bDeleteProjects = isCreator ? true : node.CurrentUserRights.DeleteProjects;
            bool bEditProjects = isCreator ? true : node.CurrentUserRights.EditProjects;
            bool bCreateProjects = isCreator ? true : node.CurrentUserRights.CreateProjects;
            bool bRenameProjects = isCreator ? true : node.CurrentUserRights.RenameProjects;

            MenuItem mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuDeleteWorkspace") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bDeleteProjects;

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuRenameWorkspace") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bRenameProjects;

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuAddPackage") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bCreateProjects;

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuAddImageSequenceFolder") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bCreateProjects;

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuAddNetworkstreamUrl") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bCreateProjects;

            // Saving the current asset also needs an asset package loaded in the player.
            MenuItem mSaveCurrentAsset = LogicalTreeHelper.FindLogicalNode(cm, "menuSaveCurrentAssetToProject") as MenuItem;
            if (mSaveCurrentAsset != null)
                mSaveCurrentAsset.IsEnabled = (bCreateProjects == true && axPlayerController != null && axPlayerController.currentAssetPackage != null);

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuWorkspaceCut") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bEditProjects;

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuWorkspaceCopy") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bEditProjects;

            mDelete = LogicalTreeHelper.FindLogicalNode(cm, "menuWorkspacePaste") as MenuItem;
            if (mDelete != null)
                mDelete.IsEnabled = bEditProjects;
        }

        /// <summary>
        /// Enables New Project when the logged-in user's rights allow creating projects. The entry
        /// is named menuNewProject in some menus and menuNewProject2 in the explorer menu, so both
        /// names are tried.
        /// </summary>
        private void DisableContextMenuBasedOnRights(ContextMenu cm)
        {
            bool bRights = axPlayerController.annotations.loggedInUser != null && CreateUser.CanCreateProjects(axPlayerController.annotations.loggedInUser.rights);

            MenuItem mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuNewProject") as MenuItem;
            if (mLinkCopy == null)
                mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuNewProject2") as MenuItem;

            if (mLinkCopy != null)
            {
                if (bRights)
                    mLinkCopy.IsEnabled = true;
                else
                    mLinkCopy.IsEnabled = false;
            }
        }

        /// <summary>
        /// Builds and opens the right-click menu itself and marks the event handled. Nothing
        /// happens without a database instance or a logged-in user with a license. The clicked item
        /// gets a blue border until its menu closes or another item is right-clicked. While a
        /// search is shown, items are only highlighted and no item menu opens.
        /// </summary>
        private void tvWorkspace_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null)
                return;
            if (axPlayerController.annotations.loggedInUser == null || String.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license))
                return;


            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (_currentlyHighlightedItem != null && _currentlyHighlightedItem != treeViewItem)
            {
                _currentlyHighlightedItem.ClearValue(BorderBrushProperty);
                _currentlyHighlightedItem.ClearValue(BorderThicknessProperty);
                _currentlyHighlightedItem.ClearValue(BackgroundProperty);
                _currentlyHighlightedItem = null; //a mouse moved away, alright
            }
            _currentlyHighlightedItem = treeViewItem;

            //handle the context menu here, we'll need it in both cases
            ContextMenu cm = null;
            // Reset on every right click; only the empty-surface branch sets it again.
            m_bRootContextMenu = false;
            if (treeViewItem != null)
            {
                treeViewItem.BorderBrush = Brushes.DodgerBlue;
                treeViewItem.BorderThickness = new Thickness(1);

                if (searchResults == null)
                {
                    treeViewItem.Focus();
                    // The root is tested before the workspace and folder branches, so it gets
                    // RootContextMenu rather than the folder menu.
                    if (treeViewItem.DataContext is RootNode)
                    {
                        if (treeViewItem.DataContext is FolderNode)
                        {
                            cm = this.FindResource("RootContextMenu") as ContextMenu;
                            EnableDisableRootContextMenuItems(cm);
                        }
                    }
                    else if (treeViewItem.DataContext is WorkspaceNode)
                    {
                        WorkspaceNode node = treeViewItem.DataContext as WorkspaceNode;
                        if (node != null)
                        {
                            // DisableContextMenuBasedOnRights reads the user's rights from the
                            // database each time this menu opens.
                            cm = this.FindResource("WorkspaceContextMenu") as ContextMenu;
                            DisableContextMenuBasedOnRights(cm, node);

                            MenuItem mLinkCopy = LogicalTreeHelper.FindLogicalNode(cm, "menuWorkspacePaste") as MenuItem;
                            if (mLinkCopy != null)
                            {
                                // A workspace accepts only projects from the clipboard; folder or
                                // workspace contents leave Paste disabled.
                                if (!(WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.PROJECT
                                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete != null
                                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.Count() > 0))
                                    mLinkCopy.IsEnabled = false;
                                else
                                    mLinkCopy.IsEnabled = true;
                            }
                        }
                    }
                    else if (treeViewItem.DataContext is FolderNode)
                    {
                        FolderNode node = treeViewItem.DataContext as FolderNode;
                        if (node != null)
                        {
                            cm = this.FindResource("FolderContextMenu") as ContextMenu;
                            DisableContextMenuBasedOnRights(cm);
                            EnableDisableFolderContextMenuItems(cm, node);
                        }
                    }

                    if (cm != null)
                    {
                        cm.PlacementTarget = treeViewItem; //attach the treeViewItem as target

                        // The menu's Tag carries the clicked TreeViewItem. The click handlers
                        // recover it through LogicalTreeHelper.GetParent(sender) and
                        // ContextMenu.Tag, so this assignment must happen before the menu opens.
                        cm.Tag = treeViewItem; //just a way to access it from the handlers

                        // The handler unhooks itself from the menu on Closed, so reopening the
                        // same menu resource does not pile up handlers; it also removes the
                        // highlight.
                        RoutedEventHandler closedHandler = null; //I want it to be a delegate, which will unhook from itself
                        closedHandler = (s, args) =>
                        {
                            //clean up
                            if (_currentlyHighlightedItem != null)
                            {
                                _currentlyHighlightedItem.ClearValue(BorderBrushProperty);
                                _currentlyHighlightedItem.ClearValue(BorderThicknessProperty);
                                _currentlyHighlightedItem.ClearValue(BackgroundProperty);
                                _currentlyHighlightedItem = null; //a mouse moved away, alright
                            }

                            ContextMenu contextMenu = s as ContextMenu;
                            if (contextMenu != null)
                            {
                                contextMenu.Closed -= closedHandler;
                            }
                        };
                        cm.Closed += closedHandler;
                        cm.IsOpen = true;
                    }
                }
            }
            else
            {
                // Mouse right button down on empty surface
                m_bRootContextMenu = true;
                // On empty space the explorer menu creates items at the root. While a search is
                // shown, its New Folder and New Project entries are disabled.
                cm = this.FindResource("ExplorerContextMenu") as ContextMenu;

                MenuItem mNewFolder = LogicalTreeHelper.FindLogicalNode(cm, "menuNewFolder2") as MenuItem;
                if (searchResults == null)
                {
                    mNewFolder.IsEnabled = true;
                    DisableContextMenuBasedOnRights(cm);
                }
                else
                {
                    MenuItem mNewProject = LogicalTreeHelper.FindLogicalNode(cm, "menuNewProject2") as MenuItem;
                    if (mNewProject != null)
                        mNewProject.IsEnabled = false;

                    if (mNewFolder != null)
                        mNewFolder.IsEnabled = false;
                }

                if (cm != null)
                    cm.IsOpen = true;
            }
            // Marked handled so the TreeView does not run its own right-click behaviour after this
            // menu logic.
            e.Handled = true;
        }

        /// <summary>
        /// Walks up from the element under the mouse to the nearest TreeViewItem, or returns null;
        /// any exception also yields null.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject targetDependencyObject)
        {
            DependencyObject source = targetDependencyObject;
            try
            {
                if (source == null)
                {
                    return null;
                }

                // A Run is a content element, not a Visual, and VisualTreeHelper.GetParent accepts
                // only visuals, so the Run is swapped for its logical parent before the visual
                // walk.
                if (source is Run) //Must be in front
                {
                    source = ((Run)source).Parent;
                }

                while (source != null && !(source is TreeViewItem))
                {
                    source = VisualTreeHelper.GetParent(source);
                }

                var treeViewItem = source as TreeViewItem;
                return treeViewItem;
            }
            catch (Exception)
            {
            }
            return null;
        }

        private void SetSelectedItem(TreeViewItem treeViewItem)
        {
            treeViewItem.Focus();
            treeViewItem.IsSelected = true;
        }

        /// <summary>
        /// Depth-first search through generated containers. Items without a generated container are
        /// skipped, so nodes in collapsed or virtualized parts are not found and null is returned.
        /// </summary>
        private TreeViewItem FindChildNode(ItemsControl parent, object child)
        {
            if (parent == null || child == null)
                return null;

            TreeViewItem node = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;

            if (node != null)
                return node;
            else
            {
                if (parent.Items.Count > 0)
                {
                    foreach (object obj in parent.Items)
                    {
                        ItemsControl pnode = parent.ItemContainerGenerator.ContainerFromItem(obj) as ItemsControl;
                        TreeViewItem subParent = FindChildNode(pnode, child);
                        if (subParent != null)
                            return subParent;
                    }
                }
            }
            return null; //couldn't found node
        }

        public void SelectMediaTab()
        {
            tabProjectsSettings.SelectedIndex = 0;
        }

        public void SelectProjectInWorkspaceViewer(int iProjectID)
        {
            workSpaceViewer.SetSelectedItemsOnWorkspaceChange(iProjectID.ToString());
        }

        /// <summary>
        /// Returns true if a workspace with that ID exists in the main tree, or in rootNode when
        /// one is given. Its ancestors are expanded and its item is realized and brought into view.
        /// An unselected node is selected and opened in the viewer. An already selected one means
        /// it was just opened, so the viewer applies and then clears the
        /// sSelectNodesOnWorkspaceChange selection.
        /// </summary>
        public bool SelectWorkspaceNode(int iWorkspaceID, RootNode rootNode = null)
        {
            // We need the chain of parent nodes that reach the workspace node,
            // We also need to find the specific node, which will be worked from
            // dispatcher of datacontext treeview item, for expanded of parentnodes
            // else can use scrollInto view.
            List<FolderNode> parentNodeChain = new List<FolderNode>();
            BaseNode workspaceNode = null;
            if (rootNode == null)
                workspaceNode = ProjectExplorer.FindWorkspaceNodeByID(iWorkspaceID, parentNodeChain);
            else
                workspaceNode = ProjectExplorer.FindWorkspaceNodeByID(rootNode, iWorkspaceID, parentNodeChain);

            if (workspaceNode != null
                && workspaceNode is WorkspaceNode)
            {
                foreach (FolderNode parentNode in parentNodeChain)
                {
                    parentNode.Expanded = true;
                }
                // GetTreeViewItem collapses branches it searched without finding the node, so
                // other expanded folders may close.
                var w = GetTreeViewItem(tvWorkspace, workspaceNode);
                if (w != null)
                    w.BringIntoView();

                if (!workspaceNode.Selected)
                {
                    workspaceNode.Selected = true;
                    workSpaceViewer.SwitchWorkspaceNode((WorkspaceNode)workspaceNode);
                }
                else
                {
                    // We just opened the workspace
                    workSpaceViewer.SetSelectedItems(axPlayerController.annotations.sSelectNodesOnWorkspaceChange);
                    axPlayerController.annotations.sSelectNodesOnWorkspaceChange = null;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects a folder by ID in the main tree, expanding its ancestors, scrolling it into view
        /// and clearing the viewer's current workspace; returns false when no such folder exists.
        /// </summary>
        public bool SelectFolderNode(int iFolderID)
        {
            // We need the chain of parent nodes that reach the folder node,
            // We also need to find the specific node, which will be worked from
            // dispatcher of datacontext treeview item, for expanded of parentnodes
            // else can use scrollInto view.
            List<FolderNode> parentNodeChain = new List<FolderNode>();
            FolderNode folderNode = null;

            folderNode = ProjectExplorer.FindFolderNodeByID(iFolderID, parentNodeChain);

            if (folderNode != null
                && folderNode is FolderNode)
            {
                foreach (FolderNode parentNode in parentNodeChain)
                {
                    parentNode.Expanded = true;
                }
                var f = GetTreeViewItem(tvWorkspace, folderNode);
                if (f != null)
                    f.BringIntoView();

                folderNode.Selected = true;
                workSpaceViewer.CurrentWorkspace = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Commits an in-place rename, ending editing mode first. Workspaces are renamed directly
        /// in the database. Folders are checked for a same-named sibling first; a clash shows a
        /// message, refreshes the tree and returns false, leaving the local name unchanged. After
        /// the database call, the local name is set and the parent's children are sorted again.
        /// </summary>
        private bool RenameNode(TreeViewItem tvItem, String sNewName)
        {
            BaseNode node = tvItem.DataContext as BaseNode;
            if (node != null)
            {
                try
                {
                    FolderNode folderNode = ProjectExplorer.FindFolderNodeByID(node.ParentID);

                    node.IsEditing = false;
                    editingNode = null;

                    // Exact type checks mean only WorkspaceNode and FolderNode themselves are
                    // written to the database.
                    if (tvItem.DataContext.GetType() == typeof(WorkspaceNode))
                        cPostGresDatabase.Instance().Workspace_RenameWorkspace(node.ID, sNewName);
                    else if (tvItem.DataContext.GetType() == typeof(FolderNode))
                    {
                        if (ProjectExplorer.NewFolderNameExists(node as FolderNode, sNewName, folderNode))
                        {
                            MessageBox.Show(Strings.FolderNameExists, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                            
                            // Refresh tree
                            ProjectExplorer.rootFolderNode.OnPropertyChanged("nodes");
                            return false;
                        }
                        cPostGresDatabase.Instance().Workspace_RenameFolder(node.ID, sNewName);
                    }
                    // Set locally also
                    node.Name = sNewName;
                    if (folderNode != null)
                        folderNode.nodes = ProjectExplorer.SortNodes(folderNode);
                }
                catch (Npgsql.NpgsqlException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (System.IO.IOException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (DatabaseCOM.UnrecognisedPglException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (Exception exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                // Any path through the catch blocks above also reaches this return of true.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Node whose name is being edited in place. While it is set, drags cannot start; clearing
        /// it on Escape makes the focus-loss handler skip the rename.
        /// </summary>
        BaseNode editingNode;

        /// <summary>
        /// The edit TextBox, set by SetTextFocus; a mouse down on it keeps focus instead of
        /// clearing it.
        /// </summary>
        TextBox currentEditingTextBox;

        /// <summary>
        /// Focus leaving the edit box commits the rename while editingNode is still set, and
        /// reselects the item on success. A new refresh worker is started in every case, replacing
        /// any running one.
        /// </summary>
        private void tbEditingName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tbName = sender as TextBox;
            if (tbName != null)
            {
                if (editingNode != null)
                {
                    currentEditingTextBox = null;
                    TreeViewItem treeViewItem = UIElementExtension.FindParent<TreeViewItem>(tbName);
                    if (treeViewItem != null)
                    {
                        if (RenameNode(treeViewItem, tbName.Text))
                        {
                            SetSelectedItem(treeViewItem);
                        }
                    }
                }
            }
            CreateRefreshTreeThread();
        }

        /// <summary>
        /// Enter only leaves editing mode; the rename happens in tbEditingName_LostKeyboardFocus,
        /// which still finds editingNode set. Escape restores the old name and clears editingNode
        /// first, so the later focus loss does not rename.
        /// </summary>
        private void tbEditingName_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tbName = sender as TextBox;
            if (tbName != null)
            {
                if (e.Key == Key.Return)
                {
                    TreeViewItem treeViewItem = UIElementExtension.FindParent<TreeViewItem>(tbName);

                    BaseNode node = treeViewItem.DataContext as BaseNode;

                    node.IsEditing = false;
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    if (editingNode != null)
                    {
                        tbName.Text = editingNode.Name;
                        editingNode.IsEditing = false;
                        editingNode = null;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clicking anywhere other than the edit box clears keyboard focus, which fires
        /// LostKeyboardFocus on an open edit box and so commits its rename.
        /// </summary>
        private void ManageProjectControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != currentEditingTextBox)
                Keyboard.ClearFocus();
            else
                return;
        }

        private BaseNode SelectedTreeItem()
        {
            return tvWorkspace.SelectedItem as BaseNode;
        }

        private void NewFolderInExplorer_Click(object sender, RoutedEventArgs e)
        {
            CreateFolder(ProjectExplorer.rootFolderNode);
        }

        /// <summary>
        /// Asks for a name in a modal dialog centred on the owning window; null means the dialog
        /// was not confirmed. bFolder is passed to the dialog's constructor.
        /// </summary>
        private string GetNewNodeName(bool bFolder)
        {
            ProjectAndFolderNameEntry ne = new ProjectAndFolderNameEntry(bFolder);
            ne.Owner = this.FindParentWindow();
            ne.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? bRes = ne.ShowDialog();
            if (bRes != true)
                return null;
            return ne.name;
        }

        private void NewProjectInExplorer_Click(object sender, RoutedEventArgs e)
        {
            CreateWorkspace(ProjectExplorer.rootFolderNode);
        }

        /// <summary>
        /// The name is asked for before the worker is stopped, so cancelling leaves the worker
        /// running. After the folder is created, its parent's children are re-sorted and notified.
        /// The worker is restarted after the catch blocks, whether or not creation succeeded.
        /// </summary>
        private void CreateFolder(FolderNode parentNode)
        {
            // get folder name
            string sName = GetNewNodeName(true);
            if (sName == null)
                return;

            CloseRefreshTreeThread();
            try
            {
                ProjectExplorer.CreateFolder(parentNode, sName);

                // Sort nodes
                parentNode.nodes = ProjectExplorer.SortNodes(parentNode);

                // Call this to force updating the tree
                parentNode.OnPropertyChanged("nodes");
            }
            catch (Npgsql.NpgsqlException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            CreateRefreshTreeThread();
        }

        private void NewFolder_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            // The clicked folder is expanded before creation so the new child is visible.
            treeViewItem.IsExpanded = true;
            FolderNode parentNode = treeViewItem.DataContext as FolderNode;

            CreateFolder(parentNode);
        }

        /// <summary>
        /// Puts the clicked folder into edit mode. The edit box's Loaded or IsVisibleChanged
        /// handler then focuses it through SetTextFocus, and the rename is committed on focus loss.
        /// </summary>
        private void RenameFolder_Click(object sender, RoutedEventArgs e)
        {
            CloseRefreshTreeThread();
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            editingNode = treeViewItem.DataContext as BaseNode;
            editingNode.Selected = true;

            editingNode.IsEditing = true;
            CreateRefreshTreeThread();
        }

        /// <summary>
        /// Deletes the given projects through ProjectExplorer, then queues an upload directory for
        /// removal for each returned row whose num_locations is 0. The directory is the first four
        /// '/'-separated parts of the first UploadedPath: "a/b/c/d/e.mp4" gives "a/b/c/d", and
        /// "/a/b/c/e.mp4" splits with an empty first part and gives "/a/b/c". Paths of three or
        /// fewer parts are not queued.
        /// </summary>
        public void DeleteProjects(ObservableCollection<BaseNode> nodes, WorkspaceNode wsNode)
        {
            DataTable dt = ProjectExplorer.DeleteProjects(nodes, wsNode);
            if (dt != null
                && dt.Rows != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["num_locations"]) == 0)
                    {
                        // Add to folder delete list
                        var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UploadFiles>>(dr["folder_location"].ToString());
                        if (list != null && list.Count > 0)
                        {
                            var dirPathSplit = list[0].UploadedPath.Split('/');
                            StringBuilder sb = new StringBuilder();
                            if (dirPathSplit.Length > 3)
                            {
                                for (int i = 0; i < 4; ++i)
                                {
                                    if (i > 0)
                                        sb.Append('/');

                                    sb.Append(dirPathSplit[i]);
                                }
                                axPlayerController.annotations.AddAttachmentToDeleteDirectoryQueue(sb.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the clicked node on the clipboard as a one-item cut, typed by the node's exact
        /// runtime type. A node that is neither exactly a WorkspaceNode nor exactly a FolderNode
        /// leaves the clipboard unchanged.
        /// </summary>
        private void CutFolder_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<BaseNode> itemsForDragAndDropCopyPasteDelete = new ObservableCollection<BaseNode>();
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            FolderNode folderNode = treeViewItem.DataContext as FolderNode;

            itemsForDragAndDropCopyPasteDelete.Add(folderNode);

            if (folderNode.GetType() == typeof(WorkspaceNode))
            {
                SetCut(itemsForDragAndDropCopyPasteDelete, WorkspaceTreeClipboard.enumItemsType.WORKSPACE);
            }
            else if (folderNode.GetType() == typeof(FolderNode))
            {
                SetCut(itemsForDragAndDropCopyPasteDelete, WorkspaceTreeClipboard.enumItemsType.FOLDER);
            }
        }

        /// <summary>
        /// Same as CutFolder_Click, but marks the clipboard for copy.
        /// </summary>
        private void CopyFolder_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<BaseNode> itemsForDragAndDropCopyPasteDelete = new ObservableCollection<BaseNode>();
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            FolderNode folderNode = treeViewItem.DataContext as FolderNode;
            itemsForDragAndDropCopyPasteDelete.Add(folderNode);

            if (folderNode.GetType() == typeof(WorkspaceNode))
            {
                SetCopy(itemsForDragAndDropCopyPasteDelete, WorkspaceTreeClipboard.enumItemsType.WORKSPACE);
            }
            else if (folderNode.GetType() == typeof(FolderNode))
            {
                SetCopy(itemsForDragAndDropCopyPasteDelete, WorkspaceTreeClipboard.enumItemsType.FOLDER);
            }
        }

        /// <summary>
        /// Deletes the clicked folder after confirmation, stopping the refresh worker before the
        /// delete. The finally block starts a new worker in every case, including when the user
        /// answers No.
        /// </summary>
        private void DeleteFolder_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            FolderNode dragDroppedFolderNode = treeViewItem.DataContext as FolderNode;

            try
            {
                if (MessageBox.Show(Strings.AskDeleteFolder, ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    //Close the tree refresh thread so that we can delete the folder fully without conflicts
                    CloseRefreshTreeThread();
                    ProjectExplorer.DeleteFolder(dragDroppedFolderNode);

                    // Clear the breadcrumbs if the deleted folder is a part of them
                    ClearBreadcrumbsIfFolderDeleted(new int[] { dragDroppedFolderNode.ID });

                    // Call this to force updating the tree
                    ProjectExplorer.rootFolderNode.OnPropertyChanged("nodes");
                }
            }
            catch (Npgsql.NpgsqlException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            finally
            {
                CreateRefreshTreeThread();
            }
        }

        /// <summary>
        /// Same flow as CreateFolder for a new workspace. The name is asked for first, the worker
        /// is stopped around the creation and restarted after, and the parent is notified only when
        /// a node came back.
        /// </summary>
        private void CreateWorkspace(FolderNode parentNode)
        {
            // get folder name
            string sName = GetNewNodeName(false);
            if (sName == null)
                return;

            CloseRefreshTreeThread();
            try
            {
                var newWorkspace = ProjectExplorer.CreateWorkspace(parentNode, sName, true);
                if (newWorkspace != null)
                    parentNode.OnPropertyChanged("nodes");
            }
            catch (Npgsql.NpgsqlException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            CreateRefreshTreeThread();
        }

        private void NewWorkspace_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            treeViewItem.IsExpanded = true;
            FolderNode parentNode = treeViewItem.DataContext as FolderNode;

            CreateWorkspace(parentNode);
        }

        private void HandleDisownedWorkspace()
        {
            MessageBox.Show(Strings.CannotPerformOnProjectYouDontHaveAccessTo, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void RenameWorkspace_Click(object sender, RoutedEventArgs e)
        {
            CloseRefreshTreeThread();
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            editingNode = treeViewItem.DataContext as BaseNode;
            if (editingNode != null)
            {
                editingNode.Selected = true;

                editingNode.IsEditing = true;
            }
            CreateRefreshTreeThread();
        }

        /// <summary>
        /// Deletes the clicked workspace, allowed when the user has the global delete right or
        /// created it. The open workspace gets a different confirmation text. On Yes, the player
        /// first waits for the project to close, then the node is deleted, breadcrumbs showing it
        /// are cleared, and the worker is restarted before the tree is notified.
        /// </summary>
        private void DeleteWorkspace_Click(object sender, RoutedEventArgs e)
        {
            WorkspaceNode workspaceNode = ((TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag).DataContext as WorkspaceNode;
            if (workspaceNode != null)
            {
                if (!CreateUser.CanDeleteProjects(axPlayerController.annotations.loggedInUser.rights)
                    && !isNodeCreator(workspaceNode))
                {
                    MessageBox.Show(Strings.NoPermissionToDeleteProject, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                try
                {
                    bool bCurrentWorkspaceToBeDeleted = axPlayerController.annotations.currentWorkspace != null
                        && workspaceNode.ID == axPlayerController.annotations.currentWorkspace.WorkspaceID;
                    MessageBoxResult mbr;

                    if (bCurrentWorkspaceToBeDeleted)
                        mbr = MessageBox.Show(Strings.AskDeleteOpenedProject, ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    else
                        mbr = MessageBox.Show(Strings.AskDeleteWorkspace, ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                    if (mbr == MessageBoxResult.Yes)
                    {
                        CloseRefreshTreeThread();
                        if (bCurrentWorkspaceToBeDeleted)
                            axPlayerController.WaitForProjectClosed();
                        ProjectExplorer.DeleteWorkspaceNode(workspaceNode, true);

                        // Clear the breadcrumbs if the deleted workspace is the current one
                        ClearBreadcrumbsIfCurrentWorkspaceDeleted(new int[] { workspaceNode.ID });

                        CreateRefreshTreeThread();

                        // Call this to force updating the tree
                        ProjectExplorer.rootFolderNode.OnPropertyChanged("nodes");

                        // Check if current workspace was deleted
                        if (axPlayerController.annotations.currentWorkspace != null && workspaceNode.ID == axPlayerController.annotations.currentWorkspace.WorkspaceID)
                        {
                            // If the deleted workspace was open, the annotations state, the player
                            // file, the viewer and the access panels are all cleared.
                            axPlayerController.annotations.currentWorkspace = null;
                            axPlayerController.CloseFile();

                            workSpaceViewer.SwitchWorkspaceNode(null);
                            usersViewer.CurrentWorkspace = null;
                            groupsViewer.CurrentWorkspace = null;
                        }
                    }
                }
                catch (Npgsql.NpgsqlException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (System.IO.IOException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (DatabaseCOM.UnrecognisedPglException exc)
                {
                    if (!cPostGresDatabase.ReconnectOnDBException(exc))
                    {
                        axPlayerController.annotations.LoggingOut = true;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Clears the suspension flag in every case; see SuspendRefreshTreeThread.
                    ResumeRefreshTreeThread();
                }
            }
        }

        /// <summary>
        /// Finds and realizes the TreeViewItem for item below container, forcing container
        /// generation in virtualized panels. Collapsed items are expanded so their children are
        /// generated. Each child index is brought into view so its container exists, and the search
        /// recurses into it. A child branch that does not contain the item is collapsed again.
        /// Throws ArgumentNullException for a null container or item.
        /// </summary>
        public static TreeViewItem GetTreeViewItem(ItemsControl container, object item)
        {
            if (container == null)
                throw new ArgumentNullException("container");
            if (item == null)
                throw new ArgumentNullException("item");

            if (container.DataContext == item) // DataContext based lookup
                return container as TreeViewItem;

            if (container is TreeViewItem && !((TreeViewItem)container).IsExpanded) // UI (VirtualizingStackPanel) based lookup - expand parent nodes as necessary
                container.SetValue(TreeViewItem.IsExpandedProperty, true);

            container.ApplyTemplate();
            // The items presenter is found by the template name "ItemsHost" or else by a visual
            // search, with one UpdateLayout retry for a container whose template has not been
            // applied.
            ItemsPresenter itemsPresenter = container.Template.FindName("ItemsHost", container) as ItemsPresenter;
            if (itemsPresenter != null)
            {
                itemsPresenter.ApplyTemplate();
            }
            else
            {
                itemsPresenter = FindVisualChild2<ItemsPresenter>(container);
                if (itemsPresenter == null)
                {
                    container.UpdateLayout();

                    itemsPresenter = FindVisualChild2<ItemsPresenter>(container);
                }
            }

            // The presenter's first visual child is the panel hosting the item containers.
            Panel itemsHostPanel = (Panel)VisualTreeHelper.GetChild(itemsPresenter, 0);
            var children = itemsHostPanel.Children;

            // Only a VirtualizingPanel can bring an index into view before its container exists; a
            // plain panel already holds every container.
            VirtualizingPanel virtualizingPanel = itemsHostPanel as VirtualizingPanel;
            for (int i = 0, count = container.Items.Count; i < count; i++)
            {
                TreeViewItem subContainer;
                if (virtualizingPanel != null)
                {
                    // This is the part that requires .NET 4.0
                    virtualizingPanel.BringIndexIntoViewPublic(i);

                    subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                }
                else
                {
                    // Without virtualization, containers exist for all items, so the container can
                    // be taken by index directly.
                    subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);

                    // Bring the item into view so 
                    // that the container will be generated.
                    subContainer.BringIntoView();
                }

                if (subContainer != null)
                {
                    // Search the next level for the object.
                    TreeViewItem resultContainer = GetTreeViewItem(subContainer, item);
                    if (resultContainer != null)
                        return resultContainer;
                    else
                        // The object is not under this TreeViewItem
                        // so collapse it.
                        subContainer.IsExpanded = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first visual descendant of type T, or null. It is
        /// static so the static GetTreeViewItem can use it.
        /// </summary>
        private static T FindVisualChild2<T>(Visual visual) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;

                if (child != null)
                {
                    var correctlyTyped = child as T;

                    if (correctlyTyped != null)
                    {
                        return correctlyTyped;
                    }

                    correctlyTyped = FindVisualChild2<T>(child);

                    if (correctlyTyped != null)
                    {
                        return correctlyTyped;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Variant of GetTreeViewItem that brings indexes into view through
        /// MyVirtualizingStackPanel. It tolerates missing containers, returns null for a null
        /// container, and leaves searched branches expanded.
        /// </summary>
        private TreeViewItem ScrollToTreeViewItem(ItemsControl container, object item)
        {
            if (container != null)
            {
                if (container.DataContext == item) // DataContext based lookup
                    return container as TreeViewItem;

                if (container is TreeViewItem && !((TreeViewItem)container).IsExpanded) // UI (VirtualizingStackPanel) based lookup - expand parent nodes as necessary
                    container.SetValue(TreeViewItem.IsExpandedProperty, true);

                container.ApplyTemplate();
                ItemsPresenter itemsPresenter = (ItemsPresenter)container.Template.FindName("ItemsHost", container);
                if (itemsPresenter != null)
                {
                    itemsPresenter.ApplyTemplate();
                }
                else
                {
                    itemsPresenter = FindVisualChild<ItemsPresenter>(container);
                    if (itemsPresenter == null)
                    {
                        container.UpdateLayout();

                        itemsPresenter = FindVisualChild<ItemsPresenter>(container);
                    }
                }

                Panel itemsHostPanel = (Panel)VisualTreeHelper.GetChild(itemsPresenter, 0);
                var children = itemsHostPanel.Children;

                var _virtualizingPanel = itemsHostPanel as MyVirtualizingStackPanel;
                for (int i = 0, count = container.Items.Count; i < count; i++)
                {
                    TreeViewItem subContainer;
                    if (_virtualizingPanel != null)
                    {
                        _virtualizingPanel.BringIntoView(i);

                        subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                    }
                    else
                    {
                        subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);

                        // Bring the item into view so that the container will be generated.
                        if (subContainer != null)
                            subContainer.BringIntoView();
                    }

                    if (subContainer != null)
                    {
                        // Search the next level for the object.
                        TreeViewItem resultContainer = ScrollToTreeViewItem(subContainer, item);
                        if (resultContainer != null)
                            return resultContainer;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Instance counterpart of FindVisualChild2, used by ScrollToTreeViewItem.
        /// </summary>
        private T FindVisualChild<T>(Visual visual) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;

                if (child != null)
                {
                    var correctlyTyped = child as T;

                    if (correctlyTyped != null)
                    {
                        return correctlyTyped;
                    }

                    var descendent = FindVisualChild<T>(child);

                    if (descendent != null)
                    {
                        return descendent;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pastes the clipboard into a folder. Any target other than the root must be the user's
        /// own or shared. Only a clipboard with exactly one workspace or folder item is handled;
        /// anything else does nothing.
        /// </summary>
        public void PasteToFolder(FolderNode targetNode)
        {
            // The root accepts a paste from anyone. A folder created by another user that is not
            // shared is refused with a warning.
            if (targetNode.GetType() != typeof(RootNode)
                && targetNode.CreatorID != axPlayerController.annotations.loggedInUser.ID
                    && targetNode.Shared == false)
            {
                MessageBox.Show(Strings.CannotPerformOnFolderYouDontOwn, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                if (WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.WORKSPACE
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete != null
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.Count() == 1)
                {

                    var workspaces = WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.OfType<WorkspaceNode>();

                    if (workspaces != null)
                    {
                        // A workspace the user does not own empties the clipboard and shows a
                        // warning instead of pasting.
                        if (!ProjectExplorer.WorkspaceOwnedByUser(workspaces, axPlayerController.annotations.loggedInUser.ID))
                        {
                            WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete = null;
                            HandleDisownedWorkspace();
                        }
                        else
                        {
                            if (WorkspaceTreeClipboard.clipboardOperation == WorkspaceTreeClipboard.enumClipboardOperation.CUT)
                            {
                                // The ReparentWorkspaces always sets the workspace.parent so no need here
                                if (!ProjectExplorer.ReparentWorkspaces(WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete, targetNode, axPlayerController.annotations.loggedInUser.ID))
                                    MessageBox.Show(Strings.CannotDropSourceDestinationSame, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);

                                // A cut can be pasted only once, because the clipboard is emptied
                                // here. The copy branch below keeps the clipboard, so the same
                                // workspace can be pasted again.
                                WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete = null;
                                if (targetNode != null)
                                    targetNode.Expanded = true;
                            }
                            else if (WorkspaceTreeClipboard.clipboardOperation == WorkspaceTreeClipboard.enumClipboardOperation.COPY)
                            {
                                // The copy becomes a new node under the target. The target's
                                // children are re-sorted and the new workspace is added to the
                                // tree's dictionary.
                                var newWorkspace = ProjectExplorer.CopyPasteWorkspaceToFolder(WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete, targetNode, axPlayerController.annotations.loggedInUser.ID);
                                // Need to set the parent... not stored for created ones
                                if (newWorkspace != null)
                                {
                                    targetNode.Expanded = true;
                                    targetNode.nodes = ProjectExplorer.SortNodes(targetNode);
                                    ProjectExplorer.AddWorkspaceToDictionary(newWorkspace);
                                }
                            }
                        }
                    }
                }
                else if (WorkspaceTreeClipboard.clipboardItemsType == WorkspaceTreeClipboard.enumItemsType.FOLDER
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete != null
                    && WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.Count() == 1)
                {
                    if (WorkspaceTreeClipboard.clipboardOperation == WorkspaceTreeClipboard.enumClipboardOperation.CUT)
                    {
                        // A folder cut-and-paste clears the clipboard and expands the target. A
                        // folder copy stops the refresh worker around the copy and starts a new
                        // one afterwards.
                        ProjectExplorer.CutPasteFolder(WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete, targetNode);
                        BaseNode originalParent = WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete[0];
                        WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete = null;
                        targetNode.Expanded = true;
                    }
                    else if (WorkspaceTreeClipboard.clipboardOperation == WorkspaceTreeClipboard.enumClipboardOperation.COPY)
                    {
                        CloseRefreshTreeThread();
                        BaseNode newFolder = ProjectExplorer.CopyPasteFolder(WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete, targetNode);
                        // Need to set the parent... not stored for created ones
                        CreateRefreshTreeThread();

                        if (newFolder != null)
                        {
                            targetNode.Expanded = true;
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (System.IO.IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc))
                {
                    axPlayerController.annotations.LoggingOut = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pastes clipboard projects into a workspace and returns the name reported by
        /// ProjectExplorer, or null when the operation is neither cut nor copy. A cut also passes
        /// the viewer's current node and clears the clipboard, while a copy keeps it. The root is
        /// notified afterwards in every case.
        /// </summary>
        public string PasteToWorkspace(WorkspaceNode targetNode)
        {
            string name = null;
            if (WorkspaceTreeClipboard.clipboardOperation == WorkspaceTreeClipboard.enumClipboardOperation.CUT)
            {
                name = ProjectExplorer.CutPasteProjectsToNewWorkspace(WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete, targetNode, workSpaceViewer.CurrentNode, axPlayerController.annotations.loggedInUser.ID);

                WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete = null;
            }
            else if (WorkspaceTreeClipboard.clipboardOperation == WorkspaceTreeClipboard.enumClipboardOperation.COPY)
            {
                name = ProjectExplorer.CopyPasteProjectsToNewWorkspace(WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete, targetNode);
            }
            // Force updating the tree
            ProjectExplorer.rootFolderNode.OnPropertyChanged("nodes");
            return name;
        }

        /// <summary>
        /// Cut and copy of a workspace put a one-item collection on the static clipboard; clicks on
        /// non-workspace items are ignored.
        /// </summary>
        private void CutWorkspace_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<BaseNode> itemsForDragAndDropCopyPasteDelete = new ObservableCollection<BaseNode>();
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            WorkspaceNode workspaceNode = treeViewItem.DataContext as WorkspaceNode;
            if (workspaceNode != null)
            {
                itemsForDragAndDropCopyPasteDelete.Add(workspaceNode);
                SetCut(itemsForDragAndDropCopyPasteDelete, WorkspaceTreeClipboard.enumItemsType.WORKSPACE);
            }
        }

        private void CopyWorkspace_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<BaseNode> itemsForDragAndDropCopyPasteDelete = new ObservableCollection<BaseNode>();
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            WorkspaceNode workspaceNode = treeViewItem.DataContext as WorkspaceNode;
            if (workspaceNode != null)
            {
                itemsForDragAndDropCopyPasteDelete.Add(workspaceNode);
                SetCopy(itemsForDragAndDropCopyPasteDelete, WorkspaceTreeClipboard.enumItemsType.WORKSPACE);
            }
        }

        /// <summary>
        /// Paste handlers take the target from the menu's Tag and ignore items of the wrong type.
        /// </summary>
        private void PasteToWorkspace_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            WorkspaceNode workspaceNode = treeViewItem.DataContext as WorkspaceNode;
            if (workspaceNode != null)
            {
                PasteToWorkspace(workspaceNode);
            }
        }

        private void PasteToFolder_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            FolderNode folderNode = treeViewItem.DataContext as FolderNode;
            if (folderNode != null)
            {
                PasteToFolder(folderNode);
            }
        }

        /// <summary>
        /// Returns null when the sender has no parent menu, the menu's Tag is not a TreeViewItem,
        /// or the item is not a workspace. The explorer menu is one such case, since its Tag is
        /// never set here.
        /// </summary>
        private WorkspaceNode GetClickedWorkspaceNode(object sender)
        {
            ContextMenu cm = (ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject);
            if (cm == null)
                return null;

            TreeViewItem treeViewItem = cm.Tag as TreeViewItem;
            if (treeViewItem == null)
                return null;

            WorkspaceNode workspaceNode = treeViewItem.DataContext as WorkspaceNode;
            return workspaceNode;
        }

        /// <summary>
        /// Adds an asset as a new project; a null asset means the picker was cancelled. Without a
        /// clicked workspace, or when the clicked one is the workspace the viewer shows, the viewer
        /// creates the project so its list updates. Any other workspace only gets the database row.
        /// </summary>
        private void AddAssetToClickedWorkspace(object sender, AssetPackage asset)
        {
            if (asset == null)
                return;

            var workspaceNode = GetClickedWorkspaceNode(sender);
            if (workspaceNode == null)
            {
                // User added a new video while there are no current workspace
                workSpaceViewer.CreateProjectWithAssetPackageInCurrentNode(asset);
                return;
            }

            if (workSpaceViewer.CurrentNode != null && workSpaceViewer.CurrentNode.ID == workspaceNode.ID)
            {
                workSpaceViewer.CreateProjectWithAssetPackageInCurrentNode(asset);
                return;
            }

            ProjectExplorer.CreateProjectInDBOnly(workspaceNode, asset);
        }

        private void AddVideo_Click(object sender, RoutedEventArgs e)
        {
            // The argument is false here and true in NewImageSequenceFolder_Click, choosing
            // between the two kinds of asset picker.
            AssetPackage asset = axPlayerController.GetAssetPackageByOpenAssetControlForProject(false);
            AddAssetToClickedWorkspace(sender, asset);
        }

        private void NewImageSequenceFolder_Click(object sender, RoutedEventArgs e)
        {
            AssetPackage asset = axPlayerController.GetAssetPackageByOpenAssetControlForProject(true);
            AddAssetToClickedWorkspace(sender, asset);
        }

        private void NewUrl_Click(object sender, RoutedEventArgs e)
        {
            var asset = axPlayerController.GetAssetPackageByOpenNetworkStreamControl();
            AddAssetToClickedWorkspace(sender, asset);
        }

        /// <summary>
        /// Saves the player's current asset as a project in the clicked workspace. A default name
        /// is proposed from the stream URL, the first image sequence directory, or the first
        /// video's file name ("C:\clips\take1.mov" gives "take1.mov"). Cancelling the dialog or
        /// entering only whitespace aborts.
        /// </summary>
        private void SaveCurrentAssetToProject_Click(object sender, RoutedEventArgs e)
        {
            AssetPackage asset = axPlayerController.currentAssetPackage;
            if (asset == null)
                return;

            string sName = "";
            if (asset.isNetworkStream)
            {
                if (asset.networkStream != null)
                    sName = asset.networkStream.Url;
            }
            else if (asset.imageSequences != null && asset.imageSequences.Count > 0)
            {
                sName = asset.imageSequences[0].dirPath;
            }
            else if (asset.videos != null && asset.videos.Count > 0)
            {
                sName = Path.GetFileName(asset.videos[0].path);
            }

            RenameProjectDialog rpd = new RenameProjectDialog();
            rpd.Title = "Save Current Asset To Project";
            rpd.SetProjectDetails(-1, sName);
            rpd.Owner = Window.GetWindow(this);
            bool bPrompt = rpd.ShowDialog() == true;
            if (!bPrompt)
                return;

            if (rpd.ProjectName.Trim().Length == 0)
                return;

            AddAssetToClickedWorkspace(sender, asset);
        }

        /// <summary>
        /// Focuses the edit box and selects its text only while a rename is in progress. It
        /// remembers the box so a mouse down on it does not clear focus.
        /// </summary>
        private void SetTextFocus(TextBox tb)
        {
            if (editingNode != null)
            {
                if (tb != null)
                {
                    currentEditingTextBox = tb;
                    tb.Focus();
                    tb.SelectAll();
                }
            }
        }

        /// <summary>
        /// Both visibility changes and loading call SetTextFocus, covering an edit box that already
        /// exists but was hidden as well as one created on demand.
        /// </summary>
        private void tbEditingName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            SetTextFocus(tb);
        }

        private void tbEditingName_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            SetTextFocus(tb);
        }

        public Breadcrumbs Breadcrumbs
        {
            get
            {
                return m_Breadcrumbs;
            }
            set
            {
                if (Equals(m_Breadcrumbs, value))
                    return;

                m_Breadcrumbs = value;
                OnPropertyChanged("Breadcrumbs");
            }
        }

        /// <summary>
        /// Clears the breadcrumbs and clickedNode when the current workspace is among the deleted
        /// IDs. The current workspace is taken from the viewer first and otherwise from the
        /// annotations object. A null or empty list, or no current workspace, does nothing.
        /// </summary>
        private void ClearBreadcrumbsIfCurrentWorkspaceDeleted(IEnumerable<int> deletedWorkspaceIDs)
        {
            if (deletedWorkspaceIDs == null || deletedWorkspaceIDs.Count() == 0)
                return;

            int? currentWorkspaceID = null;
            if (workSpaceViewer.CurrentWorkspace != null)
                currentWorkspaceID = workSpaceViewer.CurrentWorkspace.WorkspaceID;
            else if (axPlayerController.annotations.currentWorkspace != null)
                currentWorkspaceID = axPlayerController.annotations.currentWorkspace.WorkspaceID;

            if (!currentWorkspaceID.HasValue || !deletedWorkspaceIDs.Contains(currentWorkspaceID.Value))
                return;

            clickedNode = null;
            Breadcrumbs = new Breadcrumbs();
        }

        /// <summary>
        /// Clears the breadcrumbs and clickedNode when a deleted ID belongs to the clicked node (if
        /// it is exactly a FolderNode) or to any folder item in the breadcrumb trail. Always runs
        /// on the UI thread, reached from the refresh worker through Dispatcher.Invoke.
        /// </summary>
        private void ClearBreadcrumbsIfFolderDeleted(IEnumerable<int> deletedFolderIDs)
        {
            if (deletedFolderIDs == null || deletedFolderIDs.Count() == 0)
                return;

            bool bClear = false;
            if (clickedNode != null
                && clickedNode.GetType() == typeof(FolderNode)
                && deletedFolderIDs.Contains(clickedNode.ID))
            {
                bClear = true;
            }

            if (!bClear && Breadcrumbs != null && Breadcrumbs.Items != null)
            {
                bClear = Breadcrumbs.Items.Any(item => item != null
                                                        && item.IsFolder
                                                        && item.Node != null
                                                        && item.Node.GetType() == typeof(FolderNode)
                                                        && deletedFolderIDs.Contains(item.Node.ID));
            }

            if (!bClear)
                return;

            clickedNode = null;
            Breadcrumbs = new Breadcrumbs();
        }

        #region Clipboard operations
        /// <summary>
        /// Static clipboard shared by every instance of this control and by any other code that
        /// reads it. Before first use its values are PROJECT, CUT and a null item list, since enum
        /// properties start at their first member.
        /// </summary>
        public class WorkspaceTreeClipboard
        {
            public enum enumClipboardOperation
            {
                CUT,
                COPY
            }
            public enum enumItemsType
            {
                PROJECT,
                WORKSPACE,
                FOLDER
            }

            public static enumItemsType clipboardItemsType { get; set; }
            public static enumClipboardOperation clipboardOperation { get; set; }
            /// <summary>
            /// Paste checks this list for null or emptiness. SetCut and SetCopy store the caller's
            /// collection itself, so later changes to that collection change the clipboard too.
            /// </summary>
            public static ObservableCollection<BaseNode> ItemsForDragAndDropCopyPasteDelete { get; set; }
        }

        public WorkspaceTreeClipboard.enumClipboardOperation GetCliboardOperation()
        {
            return WorkspaceTreeClipboard.clipboardOperation;
        }

        /// <summary>
        /// True for a null or empty item list, regardless of item type or operation.
        /// </summary>
        public bool ClipboardEmpty()
        {
            if (WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete == null
                || WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete.Count == 0)
                return true;
            return false;
        }

        public void SetCopy(ObservableCollection<BaseNode> items, WorkspaceTreeClipboard.enumItemsType itemsType)
        {
            WorkspaceTreeClipboard.clipboardItemsType = itemsType;
            WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete = items;
            WorkspaceTreeClipboard.clipboardOperation = WorkspaceTreeClipboard.enumClipboardOperation.COPY;
        }

        public void SetCut(ObservableCollection<BaseNode> items, WorkspaceTreeClipboard.enumItemsType itemsType)
        {
            WorkspaceTreeClipboard.clipboardItemsType = itemsType;
            WorkspaceTreeClipboard.ItemsForDragAndDropCopyPasteDelete = items;
            WorkspaceTreeClipboard.clipboardOperation = WorkspaceTreeClipboard.enumClipboardOperation.CUT;
        }
        #endregion

        /// <summary>
        /// Reads the current connection settings through ref parameters and builds a separate
        /// AnnotationsDBHelper for the refresh worker. The worker closes it with
        /// CloseConnectionAndDestroyInstance when it exits.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            string sDBAddress = "";
            string sDBPort = "";
            string sDBUsername = "";
            string sDBPassword = "";

            cPostGresDatabase.GetDBConnection(ref sDBAddress, ref sDBPort, ref sDBUsername, ref sDBPassword);

            return new AnnotationsDBHelper(true, sDBAddress, sDBPort, sDBUsername, sDBPassword);
        }

        /// <summary>
        /// Rebinds the tree to the Root binding.
        /// </summary>
        private void RebindTree()
        {
            // A binding whose Source is this control resolves the root property on it, replacing
            // any search binding set by Search.
            Binding bindingRoot = new Binding("root") { Source = this };
            tvWorkspace.SetBinding(TreeView.ItemsSourceProperty, bindingRoot);
        }

        /// <summary>
        /// Clears the search. If a worker is already polling, only the binding is restored;
        /// otherwise the binding is restored and a new worker started.
        /// </summary>
        public void RefreshTree()
        {
            ClearSearch();
            if (backgroundWorkerRefreshTree != null)
            {
                RebindTree();
                return;
            }
            CloseRefreshTreeThread();
            RebindTree();
            CreateRefreshTreeThread();
        }

        private void ClearSearch()
        {
            // Resets results, index and text without rebinding the tree; callers that need the
            // main tree rebind themselves.
            searchResults = null;
            SearchIndex = 0;
            textBoxSearch.Text = "";
        }

        /// <summary>
        /// Starts the worker that fills and refreshes the tree (a worker still running is cancelled
        /// first). bResetTree marks the tree as not built until the new worker's pass has inserted
        /// the workspaces.
        /// </summary>
        private void CreateRefreshTreeThread(bool bResetTree = true)
        {
            // The old worker is only asked to cancel and is not waited for, so it may finish its
            // current step while the new worker already runs.
            CloseRefreshTreeThread();
            if (bResetTree)
                TreeBuilt = false;
            backgroundWorkerRefreshTree = new BackgroundWorker();
            backgroundWorkerRefreshTree.WorkerSupportsCancellation = true;
            backgroundWorkerRefreshTree.DoWork += new DoWorkEventHandler(backgroundWorkerRefreshTree_DoWork);
            backgroundWorkerRefreshTree.RunWorkerAsync();
        }

        /// <summary>
        /// Requests cancellation and drops the reference at once. It waits only when bWaitForFinish
        /// is set, and then pumps the dispatcher every 10 ms. The pumping is needed because the
        /// worker calls Dispatcher.Invoke, which would otherwise wait on a blocked UI thread.
        /// </summary>
        private void CloseRefreshTreeThread(bool bWaitForFinish = false)
        {
            if (backgroundWorkerRefreshTree != null)
            {
                backgroundWorkerRefreshTree.CancelAsync();
                if (bWaitForFinish)
                {
                    while (backgroundWorkerRefreshTree.IsBusy)
                    {
                        Thread.Sleep(10);
                        System.Windows.Application.Current.DoEvents();
                    }
                }
                // Null afterwards even when the worker is still finishing; RefreshTree treats null
                // as no worker running.
                backgroundWorkerRefreshTree = null;
            }
        }

        /// <summary>
        /// Called by close to cause the refresh thread to suspend until we issue resume.
        /// </summary>
        private void SuspendRefreshTreeThread()
        {
            // The worker acknowledges in its next loop iteration, after ManageTree has returned at
            // one of its checks, by setting bRefreshTreeThreadSuspended. The UI stays responsive
            // during the wait. The acknowledgement is set only while a user is logged in and the
            // worker has a database helper.
            bSuspendRefreshTreeThread = true;
            if (backgroundWorkerRefreshTree != null)
            {
                while (!bRefreshTreeThreadSuspended)
                {
                    Thread.Sleep(10);
                    System.Windows.Application.Current.DoEvents();
                }
            }
        }

        /// <summary>
        /// Called after SuspendRefreshTreeThread
        /// </summary>
        private void ResumeRefreshTreeThread()
        {
            // The worker continues at its next loop iteration, which also resets
            // bRefreshTreeThreadSuspended to false.
            bSuspendRefreshTreeThread = false;
        }

        /// <summary>
        /// One refresh pass: read workspaces and folders, insert new folders and then new
        /// workspaces, and mark the tree built. It then applies workspace renames and moves,
        /// removes deleted folders, applies folder changes, and removes deleted workspaces. The
        /// pauses between steps add up to 7.2 seconds, and after most of them the pass checks
        /// suspension and cancellation and ends early if either is set.
        /// </summary>
        private void ManageTree(cPostGresDatabase db, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e, List<int> checkDeletedWorkspaceIDs, List<int> checkDeletedFolderIDs, DateTime? last_updated_check)
        {
            // The same group type list is passed to both queries. last_updated_check is null on a
            // worker's first pass and otherwise the start time of its previous pass.
            var groupTypes = new List<int>() { 1, 5 };
            Thread.Sleep(100);
            // Retrieve all the nodes (projects, workspaces, etc)
            DataTable dt1 = db.GetWorkspacesAndParentsBasedOnGroupIDs(Annotations.AllPrivileges, axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.GroupIDs, groupTypes, null, null, null, null, false, false, last_updated_check);

            // Wait some time in case server is ready
            Thread.Sleep(100);

            // A suspended pass returns without setting e.Cancel; the worker loop then acknowledges
            // the suspension.
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // Get folders as well, but only process after workspaces and projects, as projects can be in folders, and workspace can be parented to folders...
            DataTable dtFolders = db.GetFolders(axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.GroupIDs, groupTypes, last_updated_check);

            // Wait some time in case server is ready
            Thread.Sleep(500);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // Update the folder structure
            ProjectExplorer.CheckInsertedFolders(ProjectExplorer.rootFolderNode, dtFolders, worker);

            // Wait some time in case server is ready
            Thread.Sleep(500);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // Update all added nodes
            ProjectExplorer.CheckInsertedWorkspaceNodes(ProjectExplorer.rootFolderNode, dt1, worker);

            // Wait some time in case server is ready
            Thread.Sleep(500);
            // Set from the worker thread once new folders and workspaces are in place, which is
            // the point at which Search is allowed again. It is set even if the pass stops at the
            // next check.
            TreeBuilt = true;
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // Update all current nodes, check if renamed or parented to different folder level
            ProjectExplorer.CheckUpdatedWorkspaceNodes(workSpaceViewer.CurrentWorkspace, ProjectExplorer.rootFolderNode, dt1, db, worker);

            // Wait some time in case server is ready
            Thread.Sleep(2000);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // All deleted folders
            DataTable dtDeletedFolders = db.Workspaces_GetDeletedFoldersByID(checkDeletedFolderIDs);
            // Collects the IDs in this batch that the database reports as deleted. Breadcrumbs are
            // cleared on the UI thread before the folder nodes are removed.
            List<int> deletedFolderIDs = new List<int>();
            if(dtDeletedFolders != null 
                && dtDeletedFolders.Rows != null)
            {
                foreach(DataRow dr in dtDeletedFolders.Rows)
                {
                    deletedFolderIDs.Add(Convert.ToInt32(dr["id"]));
                }
            }
            // Clear the breadcrumbs if a deleted folder is a part of them
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Dispatcher.Invoke blocks the worker until the UI thread has run this, so
                // breadcrumbs and clickedNode are changed only on the UI thread.
                ClearBreadcrumbsIfFolderDeleted(deletedFolderIDs);
            }));
            ProjectExplorer.CheckDeletedFolderNodes(dtDeletedFolders, worker);

            // Wait some time in case server is ready
            Thread.Sleep(500);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // Update all current folder nodes, check if renamed or parented to different folder level
            ProjectExplorer.CheckUpdatedFolderNodes(ProjectExplorer.rootFolderNode, dtFolders, worker);

            // Wait some time in case server is ready
            Thread.Sleep(500);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            // Wait some time in case server is ready
            Thread.Sleep(2000);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }


            // Same handling for deleted workspaces, using this pass's batch of workspace IDs.
            DataTable dtDeletedWorkspaces = db.Workspaces_GetDeletedWorkspacesByID(checkDeletedWorkspaceIDs);
            List<int> deletedWorkspaceIDs = new List<int>();
            if (dtDeletedWorkspaces != null
                && dtDeletedWorkspaces.Rows != null)
            {
                foreach (DataRow dr in dtDeletedWorkspaces.Rows)
                {
                    deletedWorkspaceIDs.Add(Convert.ToInt32(dr["id"]));
                }
            }
            // Clear the breadcrumbs if the current workspace was deleted
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ClearBreadcrumbsIfCurrentWorkspaceDeleted(deletedWorkspaceIDs);
            }));
            ProjectExplorer.CheckDeletedWorkspaceNodes(dtDeletedWorkspaces, worker);

            // Wait some time in case server is ready
            Thread.Sleep(500);
            if (bSuspendRefreshTreeThread)
                return;

            // Check if worker was cancelled
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Worker loop. While not cancelled and with a user logged in, each iteration takes the
        /// next batch of IDs for the deletion checks, runs one ManageTree pass, and sleeps 200 ms;
        /// while suspended it only acknowledges. Database and IO errors are logged on the UI thread
        /// and mark the connection closed, after which the loop tries again. Other exceptions are
        /// ignored.
        /// </summary>
        private void backgroundWorkerRefreshTree_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            DateTime? last_updated_check = new DateTime?();

            var DBHelper = SetThreadsDBConnections();

            // The pagers walk the workspace and folder dictionaries captured when the worker
            // starts, handing out batches of up to m_iNumberOfWorkspacesForBatchDelete IDs.
            TreeViewPagerDict checkDeletedWorkspacesPager = new TreeViewPagerDict(ProjectExplorer.GetWorkspaceDict());
            TreeViewPagerDict checkDeletedFoldersPager = new TreeViewPagerDict(ProjectExplorer.GetFolderDict());
            while (worker.CancellationPending != true)
            {
                try
                {
                    if (axPlayerController.annotations.loggedInUser != null
                        && DBHelper != null)
                    {
                        if (!bSuspendRefreshTreeThread)
                        {
                            bRefreshTreeThreadSuspended = false;

                            // Retrieve next n items
                            List<int> checkDeletedWorkspaceIDs = null;
                            // An exhausted pager is rebuilt from the current dictionary, so nodes
                            // added since the last round are included. For example, 2,500
                            // workspaces are checked over several passes and then the walk starts
                            // over.
                            if (checkDeletedWorkspacesPager.TryGetNextNItemsAsIDs(out checkDeletedWorkspaceIDs, m_iNumberOfWorkspacesForBatchDelete) == false)
                            {
                                // End of dictionary, restart...
                                checkDeletedWorkspacesPager = new TreeViewPagerDict(ProjectExplorer.GetWorkspaceDict());
                                checkDeletedWorkspacesPager.TryGetNextNItemsAsIDs(out checkDeletedWorkspaceIDs, m_iNumberOfWorkspacesForBatchDelete);
                            }

                            List<int> checkDeletedFolderIDs = null;
                            if (checkDeletedFoldersPager.TryGetNextNItemsAsIDs(out checkDeletedFolderIDs, m_iNumberOfWorkspacesForBatchDelete) == false)
                            {
                                // End of dictionary, restart...
                                checkDeletedFoldersPager = new TreeViewPagerDict(ProjectExplorer.GetFolderDict());
                                checkDeletedFoldersPager.TryGetNextNItemsAsIDs(out checkDeletedFolderIDs, m_iNumberOfWorkspacesForBatchDelete);
                            }

                            // Recorded before the pass and stored as last_updated_check after
                            // ManageTree returns, also when it returned early.
                            DateTime dtCheckTime = DateTime.Now;
                            var db = DBHelper.GetDB();
                            if (db != null)
                            {
                                ManageTree(db, worker, e, checkDeletedWorkspaceIDs, checkDeletedFolderIDs, last_updated_check);

                                last_updated_check = dtCheckTime;
                            }

                            if (worker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                        else
                        {
                            bRefreshTreeThreadSuspended = true;
                        }

                        // The pause between passes happens only inside the logged-in branch.
                        Thread.Sleep(200);
                    }
                }
                catch (Npgsql.NpgsqlException ex)
                {
                    // Logging runs synchronously on the UI thread, while marking the connection
                    // closed is posted asynchronously.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        axPlayerController.annotations.CurrentConnectionOpen = false;
                    }));

                }
                catch (IOException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        axPlayerController.annotations.CurrentConnectionOpen = false;
                    }));
                }
                catch (DatabaseCOM.UnrecognisedPglException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        axPlayerController.annotations.CurrentConnectionOpen = false;
                    }));
                }
                catch (Exception)
                {

                }
            }
            // The helper is closed when the loop ends, which happens only after cancellation.
            if (DBHelper != null)
            {
                DBHelper.CloseConnectionAndDestroyInstance();
                DBHelper = null;
            }
        }

        private void MenuItemRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshTree();
        }

        /// <summary>
        /// Exports the clicked workspace. Failures are logged and the connection is marked closed,
        /// without the reconnect attempt used elsewhere.
        /// </summary>
        private void ExportToXML_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = (TreeViewItem)((ContextMenu)LogicalTreeHelper.GetParent(sender as DependencyObject)).Tag;
            WorkspaceNode workspaceNode = treeViewItem.DataContext as WorkspaceNode;

            try
            {
                axPlayerController.ExportWorkspace(workspaceNode.ID);
            }
            catch (Npgsql.NpgsqlException exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(exc);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(exc);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(exc);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(exc);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        #region Searching
        private void tbEditingEnhancedSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                PerformEnhancedSearch();
            }
        }

        /// <summary>
        /// Enter starts a simple search with the box's text; unlike the search button, it keeps the
        /// logical operator from the last enhanced search.
        /// </summary>
        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                m_sCurrentSearchString = textBoxSearch.Text;
                m_bEnhancedSearch = false;
                Search();
            }
        }

        /// <summary>
        /// Index in searchResults of the result last selected. Next and Prev step from here, and
        /// UpdateSearchResultsPosition moves it when a tree item is clicked.
        /// </summary>
        private int m_iSearchIndex = 0;
        public int SearchIndex
        {
            get
            {
                return m_iSearchIndex;
            }
            set
            {
                if (Equals(m_iSearchIndex, value))
                    return;

                m_iSearchIndex = value;
                OnPropertyChanged("SearchIndex");
            }
        }

        /// <summary>
        /// Selects searchResults[iIndex], moving forward (or backward) past entries that cannot be
        /// selected, and leaves iIndex on the one selected. Example: results [missing folder,
        /// workspace 9] from index 0 forward. The folder fails, the index becomes 1, workspace 9 is
        /// selected, and the method returns true with iIndex 1. Callers must pass an iIndex of 0 or
        /// more.
        /// </summary>
        private bool SelectSearchResult(ref int iIndex, bool bSearchBackwards = false)
        {
            bool bSelected = false;
            if (searchResults != null
                        && iIndex < searchResults.Count)
            {
                do
                {
                    var x = searchResults[iIndex];
                    // Folder hits select the folder in the main tree. Workspace and project hits
                    // first hand the project ID, when there is one, to the viewer, then show the
                    // media tab and select the workspace inside the search tree.
                    if (x.FolderID != -1)
                    {
                        bSelected = SelectFolderNode(x.FolderID);
                    }
                    else
                    {
                        if (x.ProjectID != -1)
                            SelectProjectInWorkspaceViewer(x.ProjectID);
                        SelectMediaTab();
                        bSelected = SelectWorkspaceNode(x.WorkspaceID, RootNodeSearchResults);
                    }

                    if (!bSelected)
                    {
                        if (bSearchBackwards)
                            iIndex -= 1;
                        else
                            iIndex += 1;
                    }
                }
                while (!bSelected && iIndex >= 0 && iIndex < searchResults.Count);
            }

            return bSelected;
        }

        /// <summary>
        /// Turns search rows into result items, keeping only workspaces present in the user's tree,
        /// which also drops rows for workspaces the user cannot see. Consecutive rows for the same
        /// workspace form a group, within which rows with ProjectID -1 come first; otherwise rows
        /// keep the query's order.
        /// </summary>
        private ObservableCollection<SearchResultItem> OrderSearchResultsAccordingToTreePositions(DataTable dt)
        {
            List<WorkspaceNode> allWorkspacesOrdered = new List<WorkspaceNode>();
            List<SearchResultItem> allWorkspaces = new List<SearchResultItem>();
            ProjectExplorer.GetWorkspaceNodes(ProjectExplorer.rootFolderNode, allWorkspacesOrdered);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int iWorkspaceID = Convert.ToInt32(dr["workspace_id"]);
                    // Can the workspace be seen by the user in the tree? i.e. no duplicates from search results
                    var result = allWorkspacesOrdered.Find(x => x.ID == iWorkspaceID);
                    if (result != null)
                    {
                        int iProjectID = Convert.ToInt32(dr["project_id"]);
                        string sProjectName = "";
                        string sWorkspaceName = "";
                        string sDetails = "";
                        string sDateCreated = "";

                        if (dr["workspacename"] != DBNull.Value)
                            sWorkspaceName = dr["workspacename"].ToString();
                        if(dr["project_name"] != DBNull.Value)
                            sProjectName = dr["project_name"].ToString();
                        if (dr["description"] != DBNull.Value)
                            sDetails = dr["description"].ToString();
                        if (dr["creation_date"] != DBNull.Value)
                            sDateCreated = dr["creation_date"].ToString();

                        SearchResultItem item = new SearchResultItem()
                        {
                            WorkspaceID = iWorkspaceID,
                            ProjectID = iProjectID,
                            WorkspaceName = sWorkspaceName,
                            ProjectName = sProjectName,
                            Details = sDetails,
                            DateCreated = sDateCreated
                        };
                        allWorkspaces.Add(item);
                    }
                }

                // Group all workspace results per workspace
                int currentWorkspaceID = -1;
                // Example: rows (ws 5, project 12), (ws 5, project -1), (ws 7, project 3) give (5,
                // -1), (5, 12), (7, 3). OrderBy is stable, so other rows keep their relative
                // order, and only adjacent rows for the same workspace are grouped.
                List<SearchResultItem> lGrouped = new List<SearchResultItem>();
                List<SearchResultItem> lCurrentGroup = null;
                for (int ii = 0; ii < allWorkspaces.Count; ++ii)
                {
                    SearchResultItem srItem = allWorkspaces[ii];
                    if (srItem.WorkspaceID != currentWorkspaceID)
                    {
                        currentWorkspaceID = srItem.WorkspaceID;
                        if (lCurrentGroup != null)
                        {
                            lCurrentGroup = lCurrentGroup.OrderBy(d=>d.ProjectID == -1 ? 0 : 1).ToList();
                            lGrouped.AddRange(lCurrentGroup);
                        }
                        lCurrentGroup = new List<SearchResultItem>();
                    }
                    lCurrentGroup.Add(srItem);

                    // The last group is added here because the loop has no later workspace change
                    // to trigger it. An empty input never enters the loop and yields an empty
                    // collection.
                    if(ii == allWorkspaces.Count-1)
                    {
                        lCurrentGroup = lCurrentGroup.OrderBy(d => d.ProjectID == -1 ? 0 : 1).ToList();
                        lGrouped.AddRange(lCurrentGroup);
                    }
                }

                return new ObservableCollection<SearchResultItem>(lGrouped);
            }
            return new ObservableCollection<SearchResultItem>();
        }

        /// <summary>
        /// Runs a simple or enhanced search, builds a filtered tree of matching folders and
        /// workspaces, and rebinds tvWorkspace to it. With bSelectSearchResultFromCurrentWorkspace,
        /// the previously selected result is selected again if it still exists, and no not-found
        /// message is shown.
        /// </summary>
        private void Search(bool bSelectSearchResultFromCurrentWorkspace = false)
        {
            // Results are filtered against the workspaces already in the tree, so a search before
            // the worker has inserted them is refused and cleared.
            if (!TreeBuilt)
            {
                MessageBox.Show(Strings.ProjectTreeStillLoading, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                ClearSearch();
                return;
            }

            List<string> lSearchStrings;
            if (m_bEnhancedSearch)
            {
                // No terms means no search: results are cleared and the main tree is shown again.
                if (m_currentMultiSearchStrings == null
                    || m_currentMultiSearchStrings.Count == 0)
                {
                    ClearSearch();
                    RebindTree();
                    return;
                }
                lSearchStrings = m_currentMultiSearchStrings;
            }
            else
            {
                if (string.IsNullOrEmpty(m_sCurrentSearchString))
                {
                    ClearSearch();
                    RebindTree();
                    return;
                }
                lSearchStrings = new List<string>()
                {
                    m_sCurrentSearchString
                };
            }

            // Preserve current search Index
            SearchResultItem currentItem = null;
            // The current result is kept only if the viewer still shows its workspace and that
            // project is among the viewer's selected items.
            if(workSpaceViewer != null
                && bSelectSearchResultFromCurrentWorkspace
                && searchResults != null
                && SearchIndex < searchResults.Count)
            {
                // Retrieve project inside current workspace
                var projectNodesInWorkspace = workSpaceViewer.GetSelectedItems();
                if (workSpaceViewer.CurrentNode.ID == searchResults[SearchIndex].WorkspaceID
                    && projectNodesInWorkspace.FirstOrDefault(x=>x.ID == searchResults[SearchIndex].ProjectID) != null)
                {
                    currentItem = searchResults[SearchIndex];
                }
            }
            cPostGresDatabase ap = cPostGresDatabase.Instance();

            bool bRes = false;
            // The operator enum is passed as 0 for AND or 1 for OR.
            DataTable dt = ap.SearchWorkspaceAndProjects(lSearchStrings, (int)m_searchLogicalOperator, axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.GroupIDs);
            if (dt == null)
            {
                bRes = false;
            }
            else
            {
                // The grouped rows are then sorted by workspace name and ID; because OrderBy is
                // stable, the ProjectID -1 rows stay first within each workspace.
                searchResults = OrderSearchResultsAccordingToTreePositions(dt);
                // Sort workspace names first
                searchResults = searchResults
                                    .OrderBy(x => x.WorkspaceName)
                                    .ThenBy(y => y.WorkspaceID)
                                    .ToObservableCollection();

                var searchWorkspaceIDs = searchResults.Select(x => x.WorkspaceID).Distinct().ToList();

                // create new treeview with only the results
                RootNodeSearchResults = new RootNode();
                // The search root's nodes collection is this same rootSearchResults instance, so
                // adding below fills both.
                rootSearchResults = new ObservableCollection<BaseNode>();
                RootNodeSearchResults.nodes = rootSearchResults;

                // Retrieve folders based on search results

                List<BaseNode> folderNames = new List<BaseNode>();
                // parentFolderNamesChain[i] holds the ancestor folders of folderNames[i].
                List<List<FolderNode>> parentFolderNamesChain = new List<List<FolderNode>>();

                // Retrieve FolderNames
                ProjectExplorer.FindFolderNodesByName(lSearchStrings, (int)m_searchLogicalOperator, folderNames, parentFolderNamesChain, false);

                if (folderNames.Count > 0)
                {
                    ObservableCollection<SearchResultItem> results = new ObservableCollection<SearchResultItem>();

                    for (int ii = 0; ii < folderNames.Count; ++ii)
                    {
                        var folderName = folderNames[ii];
                        var parentFolderNames = parentFolderNamesChain[ii];
                        SearchResultItem newItem = new SearchResultItem()
                        {
                            FolderID = folderName.ID,
                            WorkspaceID = -1,
                            ProjectID = -1,
                            FolderName = folderName.Name
                        };
                        results.Add(newItem);

                        // Check if new folder is a child of already added folder
                        // If it is not add it to root display
                        bool bFound = false;
                        // A folder is shown at the top level only if none of its ancestors is a
                        // folder hit added earlier in this loop. With hits A at top level and B
                        // inside A, in that order, A is shown and B is not, since B appears under
                        // A anyway.
                        for (int jj = 0; jj < parentFolderNames.Count && bFound == false; ++jj)
                        {
                            FolderNode parentFolderName = parentFolderNames[jj];
                            for (int kk = 0; kk < results.Count && bFound == false; ++kk)
                            {
                                if (results[kk].FolderID == parentFolderName.ID)
                                {
                                    bFound = true;
                                }
                            }
                        }

                        if (bFound == false)
                            rootSearchResults.Add(folderName);

                    }

                    // Done with results ordering them by the folder list order
                    results.AddRange(searchResults);
                    // Folder hits are placed before the workspace hits in the result list.
                    searchResults = results;
                }

                // Retrieve workspaces based on search results
                List<BaseNode> workspaceNames = new List<BaseNode>();
                List<List<FolderNode>> parentWorkspaceNamesChain = new List<List<FolderNode>>();

                // Retrieve WorkspaceNames
                ProjectExplorer.FindWorkspaceNodesByIDs(searchWorkspaceIDs, workspaceNames, parentWorkspaceNamesChain);

                if (workspaceNames.Count > 0)
                {
                    ObservableCollection<SearchResultItem> results = new ObservableCollection<SearchResultItem>();

                    for (int ii = 0; ii < workspaceNames.Count; ++ii)
                    {
                        var workspaceName = workspaceNames[ii];
                        var parentWorkspaceNames = parentWorkspaceNamesChain[ii];

                        // Check if new folder is a child of already added folder
                        // If it is not add it to root display
                        bool bFound = false;
                        // A workspace hit is shown at the top level unless one of its ancestors is
                        // among the folder hits.
                        for (int jj = 0; jj < parentWorkspaceNames.Count && bFound == false; ++jj)
                        {
                            FolderNode parentFolderName = parentWorkspaceNames[jj];
                            for (int kk = 0; kk < folderNames.Count && bFound == false; ++kk)
                            {
                                if (folderNames[kk].ID == parentFolderName.ID)
                                {
                                    bFound = true;
                                }
                            }
                        }

                        if (bFound == false)
                            rootSearchResults.Add(workspaceName);
                    }
                    // Done with results
                    results.AddRange(searchResults);
                    // results is still empty here, so this only copies searchResults into a new
                    // collection.
                    searchResults = results;
                }

                // The tree switches to the search view only when at least one folder or workspace
                // will be shown; otherwise it keeps its current binding.
                if (workspaceNames.Count + folderNames.Count > 0)
                {
                    bRes = true;
                    // Rebind to search exclusive tree
                    Binding bindingRoot = new Binding("rootSearchResults") { Source = this };
                    tvWorkspace.SetBinding(TreeView.ItemsSourceProperty, bindingRoot);
                }

                if (searchResults != null
                    && searchResults.Count > 0)
                {
                    int iIndex = 0;
                    if (currentItem != null)
                    {
                        // -1 means the remembered result is gone, so the index is reset to 0 and
                        // the method returns before any not-found message.
                        iIndex = searchResults.IndexOf(searchResults.Where(x => x.ProjectID == currentItem.ProjectID
                                                                                && x.WorkspaceID == currentItem.WorkspaceID).FirstOrDefault());
                        if (iIndex == -1)
                        {
                            SearchIndex = 0;
                            // do not select next found
                            return;
                        }
                        else
                        {
                            // If the remembered result cannot be selected, selection continues
                            // forward from it; SearchIndex changes only on success.
                            bRes = SelectSearchResult(ref iIndex);
                            if (bRes)
                                SearchIndex = iIndex;
                        }
                    }
                }
            }

            // The message appears only for searches the user started; a silent re-run stays quiet.
            if (bRes == false && !bSelectSearchResultFromCurrentWorkspace)
            {
                MessageBox.Show(Strings.ProjectOrFolderNotFound, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            m_sCurrentSearchString = textBoxSearch.Text;
            m_bEnhancedSearch = false;
            // The button always searches the box text with AND.
            m_searchLogicalOperator = SearchLogicalOperator.AND;
            Search();
        }

        private void PerformEnhancedSearch()
        {
            if (multiSearchStrings != null)
            {
                // Only non-empty terms are kept, captured at this moment for the search about to
                // run.
                m_currentMultiSearchStrings = multiSearchStrings.Where(y => !string.IsNullOrEmpty(y.searchString)).Select(x => string.Copy(x.searchString)).ToList();
                m_bEnhancedSearch = true;
                // Index 0 of cbLogicalOperator maps to AND and index 1 to OR.
                m_searchLogicalOperator = (SearchLogicalOperator)cbLogicalOperator.SelectedIndex;
                Search();
            }
        }

        private void buttonEnhancedSearch_Click(object sender, RoutedEventArgs e)
        {
            PerformEnhancedSearch();
        }

        private void SearchNext_Click(object sender, RoutedEventArgs e)
        {
            // Next starts one past the current index and skips forward over results that cannot be
            // selected; SearchIndex is unchanged when none can be.
            int iIndex = SearchIndex + 1;
            if (SelectSearchResult(ref iIndex))
            {
                SearchIndex = iIndex;
            }
        }

        private void SearchPrev_Click(object sender, RoutedEventArgs e)
        {
            int iIndex = SearchIndex - 1;
            // Prev stops at the first result, since SelectSearchResult needs a non-negative index.
            if (iIndex >= 0)
            {
                if (SelectSearchResult(ref iIndex, true))
                {
                    SearchIndex = iIndex;
                }
            }
        }
        /// <summary>
        /// Stops a pending hover-expand and forgets its folder, so the next drag-over can start a
        /// timer for a different folder.
        /// </summary>
        private void StopNodeExpandTimer()
        {
            if (dispatcherTimerExpandNode != null)
            {
                dispatcherTimerExpandNode.Stop();
                dispatcherTimerExpandNode = null;
                m_targetNode = null;
            }
        }
        #endregion Searching

        /// <summary>
        /// Holds one enhanced-search term in a settable property; PerformEnhancedSearch reads each
        /// entry's searchString.
        /// </summary>
        public class SearchString
        {
            public string searchString { get; set; }
        }

        /// <summary>
        /// Item given a blue border by the last right click; its border and background are reset
        /// when its menu closes or another item is right-clicked.
        /// </summary>
        private TreeViewItem _currentlyHighlightedItem;

        /// <summary>
        /// Last left-clicked node, deselected on the next click.
        /// </summary>
        private BaseNode prevNode;

        /// <summary>
        /// One-second timer and folder used to expand a collapsed folder while something is dragged
        /// over it; both are set and cleared together.
        /// </summary>
        DispatcherTimer dispatcherTimerExpandNode;
        /// <summary>
        /// Window-relative position of the last left-button press on an item; a drag starts once
        /// the mouse moves more than 10 units from it.
        /// </summary>
        Point lastMousePos;
        /// <summary>
        /// True while DoDragDrop runs. DoDragDrop blocks until the drag ends, so PreviewMouseMove
        /// does not start a second drag in the meantime.
        /// </summary>
        bool bStartDrag = false;
        FolderNode m_targetNode;
        /// <summary>
        /// Item under the last left-button press, if it is a FolderNode. It is the drag source and
        /// the start of the breadcrumbs, and it is cleared on button release or drop.
        /// </summary>
        FolderNode clickedNode;

        #region background tree worker
        // Background worker for refreshing the tree
        BackgroundWorker backgroundWorkerRefreshTree = null;

        // Background worker for scrolling node into view
        BackgroundWorker scrollBW;

        /// <summary>
        /// Background tree worker suspension
        /// </summary>
        bool bSuspendRefreshTreeThread = false;
        /// <summary>
        /// Set by the worker when it has seen bSuspendRefreshTreeThread and reset when it starts a
        /// pass; SuspendRefreshTreeThread waits for it.
        /// </summary>
        bool bRefreshTreeThreadSuspended = false;
        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Applies NonSerialized to the event's backing field, which keeps subscribers out of
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed on
        /// another thread between check and call cannot cause a null invocation. This matters
        /// because TreeBuilt is raised from the worker thread.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Drag and Drop and sizing

        /// <summary>
        /// Starts a drag of clickedNode. A node of type FolderNode can be dragged only if it is not
        /// shared and the user created it, and a workspace only by a member; otherwise clickedNode
        /// is cleared and nothing happens. The expand timer is stopped, and the node travels as a
        /// one-item ObservableCollection&lt;BaseNode&gt; keyed by that type, which DragOver and
        /// Drop look for.
        /// </summary>
        private void StartDrag(MouseEventArgs e)
        {
            if (clickedNode.GetType() == typeof(FolderNode))
            {
                if (clickedNode.Shared || clickedNode.CreatorID != axPlayerController.annotations.loggedInUser.ID)
                {
                    clickedNode = null;
                    return;
                }
            }
            if ((clickedNode.GetType() == typeof(WorkspaceNode)) && !(clickedNode as WorkspaceNode).isMember)
            {
                clickedNode = null;
                return;
            }

            StopNodeExpandTimer();

            bStartDrag = true;
            if (clickedNode != null && clickedNode.GetType() != typeof(RootNode))
            {
                ObservableCollection<BaseNode> itemsForDragAndDropCopyPasteDelete = new ObservableCollection<BaseNode>();
                if (itemsForDragAndDropCopyPasteDelete != null)
                {
                    itemsForDragAndDropCopyPasteDelete.Add(clickedNode);

                    DataObject dragData = new DataObject(typeof(ObservableCollection<BaseNode>), itemsForDragAndDropCopyPasteDelete);
                    // DoDragDrop returns only after the drag ends, so the lines below run after
                    // any drop handling.
                    DragDrop.DoDragDrop(tvWorkspace, dragData, DragDropEffects.Move);
                }
            }
            bStartDrag = false;
            clickedNode = null;
        }

        /// <summary>
        /// Starts a drag when the left button is held and the mouse has moved more than 10 units on
        /// either axis from the press point, for example from (100,100) to (105,112). Nothing
        /// happens during a rename or without a logged-in user with a license.
        /// </summary>
        private void treeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null)
                return;
            if (axPlayerController.annotations.loggedInUser == null || string.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license))
                return;

            if (editingNode != null)
                return;
            if (clickedNode == null)
                return;


            Point pos = e.GetPosition(null);

            if (e.LeftButton == MouseButtonState.Pressed
                && bStartDrag == false)
            {
                if (clickedNode != null
                    && lastMousePos.X >= 0 && lastMousePos.Y >= 0)
                {
                    if (Math.Abs(pos.X - lastMousePos.X) > 10
                        || Math.Abs(pos.Y - lastMousePos.Y) > 10)
                    {
                        StartDrag(e);
                    }
                }
            }
        }
        /// <summary>
        /// Releasing the button forgets the pressed item, so later movement cannot start a drag.
        /// </summary>
        private void treeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null)
                return;
            // No mouse down.
            clickedNode = null;
            return;
        }
        /// <summary>
        /// Remembers the pressed item and its position, rebuilds the breadcrumbs for it from the
        /// root's children, and moves SearchIndex to a matching result. Pressing on empty space
        /// clears the breadcrumbs.
        /// </summary>
        private void treeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null)
                return;

            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                clickedNode = treeViewItem.DataContext as FolderNode;

                // build breadcrumbs
                Breadcrumbs = new Breadcrumbs();
                Breadcrumbs.BuildBreadcrumbs(clickedNode, ProjectExplorer.rootFolderNode.nodes.ToList());
                UpdateSearchResultsPosition(clickedNode);

                lastMousePos = e.GetPosition(null);
            }
            else
            {
                clickedNode = null;

                // no nodes selected so clear breadcrumbs
                Breadcrumbs.Items.Clear();
            }
        }

        /// <summary>
        /// Clicking a breadcrumb selects its node in the tree. The ListBoxItem under the mouse
        /// supplies the BreadcrumbItem. Only an already generated TreeViewItem can be found, so
        /// nodes whose containers do not exist yet are not selected.
        /// </summary>
        private void ProjectTitle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ListBox)) return;

            DependencyObject clickedObject = e.OriginalSource as DependencyObject;
            ListBoxItem breadcrumbItem = VisualUpwardSearch<ListBoxItem>(clickedObject);

            if (breadcrumbItem == null) return;

            // Get the BreadcrumbItem from the DataContext of the ListBoxItem
            BreadcrumbItem breadcrumb = breadcrumbItem.DataContext as BreadcrumbItem;

            if (breadcrumb == null || breadcrumb.Node == null) return;

            // Get the actual node associated with this breadcrumb item
            BaseNode targetNode = breadcrumb.Node;

            // Try to find the TreeViewItem using the TreeView's visual hierarchy
            TreeViewItem treeViewItem = FindTreeViewItem(tvWorkspace, targetNode);

            if (treeViewItem != null)
            {
                treeViewItem.BringIntoView();
                ExpandParentNodes(treeViewItem);
                treeViewItem.IsSelected = true;
            }
        }

        private TreeViewItem FindTreeViewItem(ItemsControl parent, object node)
        {
            if (parent == null || node == null)
                return null;

            // If the parent is a TreeViewItem and its DataContext is our target node, return it
            var treeViewItem = parent as TreeViewItem;
            // Checks the parent itself first, then each generated child container depth-first.
            if (treeViewItem != null && treeViewItem.DataContext == node)
                return treeViewItem;

            foreach (var item in parent.Items)
            {
                // Get the container associated with the current item
                var container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (container != null)
                {
                    if (container.DataContext == node)
                        return container; // Found the target TreeViewItem

                    // If not found, recursively search within sub-items
                    var result = FindTreeViewItem(container, node);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        private void ExpandParentNodes(TreeViewItem treeViewItem)
        {
            if (treeViewItem == null)
                return;

            // Get parent TreeViewItem and expand it
            var parent = ItemsControl.ItemsControlFromItemContainer(treeViewItem) as TreeViewItem;
            // Walks up through the containers' owning ItemsControls, expanding each TreeViewItem;
            // the loop ends at the TreeView, which is not a TreeViewItem.
            while (parent != null)
            {
                parent.IsExpanded = true;
                parent = ItemsControl.ItemsControlFromItemContainer(parent) as TreeViewItem;
            }
        }

        // Helper method to find a specific parent in the visual tree
        private T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            // Climbs the visual tree until an element of type T is found or the top is reached.
            while (source != null && !(source is T))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            return source as T;
        }

        /// <summary>
        /// Sets SearchIndex to the first result whose workspace, folder or project ID equals the
        /// node's ID; IDs are compared without regard to the kind of node.
        /// </summary>
        public void UpdateSearchResultsPosition(BaseNode node)
        {
            if (node != null
                && searchResults != null)
            {
                for (int ii=0; ii < searchResults.Count; ++ii)
                {
                    var sr = searchResults[ii];
                    if(sr.WorkspaceID == node.ID
                            || sr.FolderID == node.ID
                            || sr.ProjectID == node.ID)
                    {
                        SearchIndex = ii;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Result of GetParentNodesChainForTargetNode; ParentNodes is set only when the target was
        /// found.
        /// </summary>
        class ParentNodesResult
        {
            public bool TargetNodeFound { get; set; }
            public List<FolderNode> ParentNodes { get; set; }
        }
        /// <summary>
        /// Result of GetVisibleNodesForTarget; NodesBeforeTarget is set only when the target was
        /// reached.
        /// </summary>
        class VisibleNodesResult
        {
            public bool TargetNodeFound { get; set; } = false;
            public List<BaseNode> NodesBeforeTarget { get; set; }
            public List<BaseNode> AllVisibleNodes { get; set; }
        }
        /// <summary>
        /// Wraps a node so each scroll request has its own identity. With no Equals override,
        /// IndexOf and Remove compare references, so queuing the same node twice gives two separate
        /// entries.
        /// </summary>
        class NodeToScrollQueueItem
        {
            public BaseNode Node { get; set; }
        }

        #region Node Drag&Drop manager
        /// <summary>
        /// Decides from the first dragged node only. A drop is allowed when the target is not that
        /// node itself, is not already its parent, and the types fit. A project may go onto a
        /// workspace, and anything else onto a node of exact type FolderNode or RootNode. For
        /// example, a workspace whose ParentID is 8 is refused onto folder 8, allowed onto folder
        /// 9, and refused onto another workspace.
        /// </summary>
        private bool AllowNodeDrop(ObservableCollection<BaseNode> sourceNodes, BaseNode targetNode)
        {
            if(sourceNodes != null
                && targetNode != null
                && sourceNodes.Count > 0)
            {
                var sourceParentNode = ProjectExplorer.FindFolderNodeByID(sourceNodes[0].ParentID);
                if (sourceNodes[0].ID != targetNode.ID || sourceNodes[0].GetType() != targetNode.GetType())
                {
                    // A target whose ID equals the source's ParentID still passes when the parent
                    // found by that ID has a different type from the target, so an ID match
                    // between different kinds of node does not block the drop.
                    if ((sourceNodes[0].ParentID != targetNode.ID || (sourceParentNode != null && sourceParentNode.GetType() != targetNode.GetType()))
                    &&
                    ((sourceNodes[0].GetType() == typeof(ProjectNode) && targetNode.GetType() == typeof(WorkspaceNode)) || (sourceNodes[0].GetType() != typeof(ProjectNode) && (targetNode.GetType() == typeof(FolderNode) || targetNode.GetType() == typeof(RootNode)))))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Media drags are accepted only over workspace items. Over a folder they are refused but
        /// start the hover-expand timer so the folder opens.
        /// </summary>
        private bool AllowMediaNodeDropToWorkspace(DragEventArgs e)
        {
            var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                // media node dropping to workspace
                if (treeViewItem.DataContext is WorkspaceNode)
                {
                    return true;
                }

                // folder node dropping media node
                FolderNode node = treeViewItem.DataContext as FolderNode;
                ExpandNodeOnDragOver(node);
                return false;

            }
            return false;
        }
        /// <summary>
        /// A null target, or a move to a different folder, stops any running timer. Otherwise a
        /// collapsed folder starts a one-second timer if none is running. For example, hovering
        /// collapsed folder F starts the timer and expands F after a second; moving to G first
        /// stops it, and the next drag-over on G starts a new one.
        /// </summary>
        private void ExpandNodeOnDragOver(FolderNode targetNode)
        {
            if (targetNode == null
                || (targetNode != m_targetNode
                    && m_targetNode != null))
            {
                StopNodeExpandTimer();
                return;
            }
            else if (!targetNode.Expanded)
            {
                if (dispatcherTimerExpandNode == null)
                {
                    m_targetNode = targetNode;
                    dispatcherTimerExpandNode = new DispatcherTimer();
                    dispatcherTimerExpandNode.Interval = new TimeSpan(0, 0, 1);
                    dispatcherTimerExpandNode.Tick += new EventHandler(DispatcherTimerExpandNode_Tick);
                    dispatcherTimerExpandNode.Start();
                }
            }
        }

        /// <summary>
        /// Only internal node drags carry an ObservableCollection&lt;BaseNode&gt;. For those,
        /// AllowNodeDrop sets the effect to Move or None and the event is handled; other data gets
        /// None and stays unhandled.
        /// </summary>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (treeViewItem != null)
                {
                    FolderNode node = treeViewItem.DataContext as FolderNode;
                    ObservableCollection<BaseNode> nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;

                    ExpandNodeOnDragOver(node);
                    if (AllowNodeDrop(nodes, node))
                        e.Effects = DragDropEffects.Move;
                    else
                        e.Effects = DragDropEffects.None;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Expands the folder being hovered and stops the timer, so each hover expands it at most
        /// once.
        /// </summary>
        private void DispatcherTimerExpandNode_Tick(object sender, EventArgs e)
        {
            if (m_targetNode != null)
                m_targetNode.Expanded = true;

            StopNodeExpandTimer();
        }

        /// <summary>
        /// Applies an internal node drop; workspaces the user does not own are refused with a
        /// warning. For a permitted drop, the worker is stopped and the target is expanded. A drop
        /// onto a node of exact type WorkspaceNode needs the edit right. The first node's type then
        /// chooses folder, workspace or project reparenting, and the worker is restarted in
        /// finally.
        /// </summary>
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (treeViewItem != null)
                {

                    FolderNode node = treeViewItem.DataContext as FolderNode;
                    ObservableCollection<BaseNode> nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;

                    var workspaces = nodes.OfType<WorkspaceNode>();
                    if (workspaces != null
                        && !ProjectExplorer.WorkspaceOwnedByUser(workspaces, axPlayerController.annotations.loggedInUser.ID))
                    {
                        HandleDisownedWorkspace();
                        e.Handled = true;
                    }
                    else if (nodes != null && AllowNodeDrop(nodes, node))
                    {
                        e.Handled = true;
                        try
                        {
                            CloseRefreshTreeThread();

                            bool bCanEditProjects = true;
                            if (node.GetType() == typeof(WorkspaceNode))
                            {
                                bCanEditProjects = CreateUser.CanEditProjects(axPlayerController.annotations.loggedInUser.rights);
                            }

                            if (!bCanEditProjects)
                            {
                                MessageBox.Show(Strings.CannotDropToWorkspaceAsYouDontHavePermission, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else
                            {
                                node.Expanded = true;

                                if (nodes[0].GetType() == typeof(FolderNode))
                                {
                                    if (!ProjectExplorer.ReparentFolders(nodes, node))
                                        MessageBox.Show(Strings.CannotDropSourceDestinationSame, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                else if (nodes[0].GetType() == typeof(WorkspaceNode))
                                {
                                    // The ReparentWorkspaces always sets the workspace.parent so no need here
                                    if (!ProjectExplorer.ReparentWorkspaces(nodes, node, axPlayerController.annotations.loggedInUser.ID))
                                        MessageBox.Show(Strings.CannotDropSourceDestinationSame, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                else if (nodes[0].GetType() == typeof(ProjectNode) && node.GetType() == typeof(WorkspaceNode))
                                {
                                    MessageBoxResult mbr = MessageBox.Show(Strings.AskMoveVideo, ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                                    if (mbr == MessageBoxResult.Yes)
                                    {
                                        // Moving projects needs confirmation, and the viewer's
                                        // current node's children are passed as the source list.
                                        ProjectExplorer.ReparentProjects(nodes, node as WorkspaceNode, workSpaceViewer.CurrentNode.nodes, axPlayerController.annotations.loggedInUser.ID);
                                    }
                                }
                            }
                        }
                        catch (Npgsql.NpgsqlException exc)
                        {
                            if (!cPostGresDatabase.ReconnectOnDBException(exc))
                            {
                                axPlayerController.annotations.LoggingOut = true;
                            }
                        }
                        catch (System.IO.IOException exc)
                        {
                            if (!cPostGresDatabase.ReconnectOnDBException(exc))
                            {
                                axPlayerController.annotations.LoggingOut = true;
                            }
                        }
                        catch (DatabaseCOM.UnrecognisedPglException exc)
                        {
                            if (!cPostGresDatabase.ReconnectOnDBException(exc))
                            {
                                axPlayerController.annotations.LoggingOut = true;
                            }
                        }
                        catch (Exception exc)
                        {
                            if (!cPostGresDatabase.ReconnectOnDBException(exc))
                            {
                                axPlayerController.annotations.LoggingOut = true;
                            }
                        }
                        finally
                        {
                            CreateRefreshTreeThread();
                        }
                    }
                }
            }

            // Effects is reported as Move and the drag state is reset, whatever happened above.
            e.Effects = DragDropEffects.Move;
            bStartDrag = false;
            clickedNode = null;
        }
        #endregion Node Drag&Drop manager
        #endregion
    }
}
