/*
 * Keeps an in-memory tree of folders, workspaces and projects under one root node, indexes it in
 * two ID-keyed dictionaries, and keeps both in step with the PostgreSQL database reached through
 * the cPostGresDatabase singleton. A full load turns query rows into a flat node list and links
 * the nodes by ParentID (PopulateWorkspaceNodes, then PopulateParentNode). After that, the
 * CheckInserted, CheckUpdated and CheckDeleted methods run on a BackgroundWorker, read change
 * tables and patch the tree, passing most tree edits through Application.Current.Dispatcher.
 * ResetTree has to run before any method that reads the dictionaries, because the constructor
 * leaves them null. User actions such as create, rename, cut, copy, paste and delete write to the
 * database and adjust the local nodes, and static helpers build WorkspaceDetails records and parse
 * metadata text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.folderGroupsSelector;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.WorkspaceViewer;
using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using DatabaseCOM;
using IXVELIO.Util;
using Newtonsoft.Json.Linq;
using System.IO;
using IrisDB;
using CommonControls.Code.MainPlayer.Database;
using Npgsql;
using static CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;

namespace CommonControls.Code.MainPlayer.Data
{
    public class WorkspaceTree : INotifyPropertyChanged
    {
        /// <summary>
        /// The root's own ID and ParentID. Comparisons write a null parent as this value (`??
        /// iRootNodeID`), so a node with a null ParentID and one with ParentID -1 both count as
        /// sitting at the root.
        /// </summary>
        private const int iRootNodeID = -1;
        /// <summary>
        /// Default enum numbering gives FOLDER 0, WORKSPACE 1 and PROJECT 2. These numbers are
        /// compared with the integer "type" and "node_type" columns of the query rows.
        /// </summary>
        public enum NodeType
        {
            FOLDER,
            WORKSPACE,
            PROJECT,
        }

        /// <summary>
        /// Controller fetched once when the tree is built. Its annotations.loggedInUser supplies
        /// the user ID, group IDs and rights that many database calls below take, so those methods
        /// need a user to be logged in.
        /// </summary>
        AXPlayerController axPlayerController = AXPlayerController.Instance(null);

        RootNode _rootNode;
        /// <summary>
        /// Raises PropertyChanged only when a different root object is assigned. Changes to the
        /// children of the current root do not go through this property.
        /// </summary>
        public RootNode rootFolderNode
        {
            get { return _rootNode; }
            set
            {
                // Equals on the same instance returns early, so assigning the current root again
                // raises no notification.
                if (Equals(_rootNode, value)) return;

                _rootNode = value;
                OnPropertyChanged("rootFolderNode");
            }
        }
        /// <summary>
        /// ID-to-node indexes over the tree, giving direct lookups without a tree walk. Both stay
        /// null until ResetTree, which also registers the root in dictFolders under -1. The entries
        /// are the same objects that sit in the tree, so a node that moves keeps a valid entry.
        /// Workspaces enter dictWorkspaces only through AddWorkspaceToDictionary.
        /// </summary>
        Dictionary<int, BaseNode> dictFolders;
        Dictionary<int, BaseNode> dictWorkspaces;

        /// <summary>
        /// Builds an empty root whose ID and ParentID are both -1. The dictionaries are not created
        /// here, so ResetTree must be called before any lookup or Check method.
        /// </summary>
        public WorkspaceTree()
        {
            rootFolderNode = new RootNode();
            rootFolderNode.nodes = new ObservableCollection<BaseNode>();
            rootFolderNode.ID = iRootNodeID;
            rootFolderNode.ParentID = iRootNodeID;
        }

        /// <summary>
        /// Straight pass-through that returns the workspace IDs the database reports for the user.
        /// </summary>
        public List<int> GetServerNodes(cPostGresDatabase db, int iUserID)
        {
            return db.GetWorkspacesIDs(iUserID);
        }

        /// <summary>
        /// Syncs workspaces that are already in dictWorkspaces with the WORKSPACE rows of dt. It
        /// updates the name, updates the current user's rights when the workspace is the one shown
        /// in ws, and moves the node when its parent folder has changed. New workspaces are left to
        /// CheckInsertedWorkspaceNodes. The method runs on a background worker, so each change the
        /// UI sees goes through a blocking Dispatcher.Invoke. A null dt, a null folderNode or a
        /// folderNode with no collection returns at once.
        /// </summary>
        public void CheckUpdatedWorkspaceNodes(WorkspaceDetails ws, FolderNode folderNode, DataTable dt, cPostGresDatabase db, System.ComponentModel.BackgroundWorker worker)
        {
            if (dt == null) return;
            if (folderNode == null || folderNode.nodes == null) return;
            
            // Keeps only rows whose integer "type" column equals 1, the WORKSPACE value.
            // Field<Int32> needs that column to be an int column.
            var foundinsertedrows = dt.AsEnumerable().Where(r => r.Field<Int32>("type") == (int)WorkspaceTree.NodeType.WORKSPACE);
            if (foundinsertedrows != null || foundinsertedrows.Count() > 0)
            {
                foreach (DataRow row in foundinsertedrows)
                {
                    // Cancellation returns at once. Rows handled before it keep their changes.
                    if (worker.CancellationPending) return;

                    int iNodeID = Convert.ToInt32(row["workspace_id"]);

                    if (dictWorkspaces.ContainsKey(iNodeID))
                    {
                        // name changed
                        WorkspaceNode wsnode = dictWorkspaces[iNodeID] as WorkspaceNode;
                        string sWorkspaceName = row["name"].ToString();
                        // Plain ordinal string comparison. The name is set on the dispatcher
                        // thread because that thread owns the nodes the UI shows.
                        if (sWorkspaceName != wsnode.Name)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                wsnode.Name = sWorkspaceName;
                            }));

                        }

                        //if we are in the Collaborate dialog make the update to the user details
                        if (ws != null && ws.WorkspaceID == iNodeID)
                        {
                            // Rights on the node are set on this thread. The matching member entry
                            // in ws is updated on the dispatcher, and only when a user is logged
                            // in.
                            int iRights = Convert.ToInt32(row["user_rights"]);
                            wsnode.CurrentUserRights = Annotations.GetRightsInfo(iRights);

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (axPlayerController.annotations.loggedInUser != null)
                                    UpdateUserRights(ws, iRights, axPlayerController.annotations.loggedInUser.ID);
                            }));

                        }

                        // parentfolderid changed
                        int iParentID = row["parent_folder_id"] != DBNull.Value ? Convert.ToInt32(row["parent_folder_id"]) : iRootNodeID;
                        // A null parent_folder_id and a null node ParentID both become -1 before
                        // the comparison, so null against -1 is not treated as a move. Example: a
                        // row with parent 12 and a node with ParentID null gives 12 against -1,
                        // and the node is moved.
                        if (iParentID != (wsnode.ParentID ?? iRootNodeID))
                        {
                            DataTable dt2;

                            // -1 is the default because FindFolderNodeByIDFromDict(-1) finds the
                            // root, which ResetTree stores under that key.
                            int iParentIDToSearch = -1;
                            if (wsnode.ParentID != null)
                                iParentIDToSearch = wsnode.ParentID.Value;

                            // targetNode is the new parent and parentNode the current one. If
                            // either is not in dictFolders, nothing is moved on this pass.
                            var targetNode = FindFolderNodeByIDFromDict(iParentID);
                            var parentNode = FindFolderNodeByIDFromDict(iParentIDToSearch);
                            if (targetNode != null && parentNode != null)
                            {
                                dt2 = null;                                    
                                // A move to the root re-queries everything the user can see
                                // through the group-based query. A move into a folder re-reads
                                // only that folder's branch. Both calls pass the same type list
                                // {1, 5}.
                                if (iParentID == iRootNodeID)
                                {
                                    List<int> types = new List<int>() { 1, 5 };
                                    dt2 = db.GetWorkspacesAndParentsBasedOnGroupIDs(Annotations.AllPrivileges, axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.GroupIDs, types, null, null, null, null, false, true, DateTime.UtcNow);                                    
                                }
                                else
                                {
                                    List<int> types = new List<int>() { 1, 5 };
                                    dt2 = db.Folders_GetBranch(targetNode, axPlayerController.annotations.loggedInUser.ID, types, Config.ProductInfo.LicAppTypeInString, null, null, null, true);
                                }

                                // On the dispatcher, the node is removed from its old folder and
                                // the target's children are rebuilt from dt2 with bAppend false,
                                // which replaces the target's collection. If the root query
                                // returns null, the else branch hands null to
                                // PopulateWorkspaceNodes, which returns false and changes nothing.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    parentNode.nodes.Remove(wsnode);

                                    if (iParentID == iRootNodeID && dt2 != null)
                                        PopulateWorkspaceNodes(dt2, null, false);
                                    else
                                        PopulateWorkspaceNodes(dt2, targetNode, false);
                                    // SortNodes returns a new collection, so the target's nodes
                                    // reference is replaced rather than reordered in place.
                                    targetNode.nodes = SortNodes(targetNode);
                                }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks folderNode's children depth-first and syncs each child folder with the rows of dt
        /// that have the same folder_id: its name, its Shared flag and its parent. A moved folder
        /// is taken out of this collection and inserted, in sorted position, into the new parent
        /// found in dictFolders. The walk then recurses into the same folder object, wherever it
        /// now sits. Cancellation is checked once per child.
        /// </summary>
        public void CheckUpdatedFolderNodes(FolderNode folderNode, DataTable dt, System.ComponentModel.BackgroundWorker worker)
        {
            if (dt == null) return;
            if (folderNode == null || folderNode.nodes == null) return;
            
            // Goes backward so that RemoveAt for a moved folder only shifts indices the loop has
            // already visited.
            for (int iNodeIndex = folderNode.nodes.Count-1; iNodeIndex >= 0; iNodeIndex--)
            {
                if (worker.CancellationPending) return;

                BaseNode node = folderNode.nodes[iNodeIndex];
                // Exact type test, so RootNode and WorkspaceNode children, which the code
                // elsewhere treats as FolderNode subclasses, are not checked here.
                if (node.GetType() == typeof(FolderNode))
                {
                    int iNodeID = node.ID;
                    var foundinsertedrows = dt.AsEnumerable().Where(r => r.Field<Int32>("folder_id") == iNodeID);
                    foundinsertedrows = dt.AsEnumerable().Where(r => r.Field<Int32>("folder_id") == iNodeID);

                    if (foundinsertedrows != null || foundinsertedrows.Count() > 0)
                    {
                        foreach (DataRow row in foundinsertedrows)
                        {
                            string sFolderName = row["name"].ToString();
                            int? iParentID = null;
                            bool bShared = false;

                            // The value is turned into text and parsed with Convert.ToBoolean, so
                            // the column must read as "True" or "False". DBNull leaves the flag
                            // false.
                            if (row["shared_folder"] != DBNull.Value)
                            {
                                bShared = Convert.ToBoolean(row["shared_folder"].ToString());
                            }

                            if (row["parent_folder_id"] != DBNull.Value)
                            {
                                iParentID = Convert.ToInt32(row["parent_folder_id"]);
                            }

                            if (sFolderName != node.Name)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    node.Name = sFolderName;
                                }));
                            }

                            // A folder at the root takes the row's shared value. A nested folder
                            // instead copies the Shared flag of the parent named in the row, and
                            // keeps its flag if that parent is not in dictFolders.
                            if (bShared != ((FolderNode)node).Shared)
                            {
                                if((node.ParentID ?? iRootNodeID) == iRootNodeID)
                                {
                                    ((FolderNode)node).Shared = bShared;
                                } else
                                {
                                    FolderNode parent = FindFolderNodeByIDFromDict(iParentID);
                                    if (parent != null)
                                        ((FolderNode)node).Shared = parent.Shared;
                                }
                            }

                            // Both sides map null to -1 before comparing. Example: folder 20 at
                            // the root with a row parent of 7 gives 7 against -1, and folder 20
                            // moves under folder 7 if 7 is registered. A folder whose new parent
                            // ID equals its own ID is not moved.
                            if ((iParentID ?? iRootNodeID) != (node.ParentID ?? iRootNodeID))
                            {
                                FolderNode findFolderNode;
                                findFolderNode = FindFolderNodeByIDFromDict(iParentID);
                                if (findFolderNode != null)
                                {
                                    // Reads the node again from the collection at the loop index.
                                    // Because the walk goes backward, this is the same folder as
                                    // node.
                                    FolderNode nodeToReparent = folderNode.nodes[iNodeIndex] as FolderNode;

                                    if (nodeToReparent != null && nodeToReparent.ID != iParentID)
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            nodeToReparent.ParentID = iParentID;

                                            // The index was taken before the Invoke. Invoke runs
                                            // synchronously, and the loop goes backward, so the
                                            // index still points at this folder.
                                            folderNode.nodes.RemoveAt(iNodeIndex);

                                            if (findFolderNode.nodes == null)
                                                findFolderNode.nodes = new ObservableCollection<BaseNode>();

                                            InsertFolderNodeInCorrectOrder(findFolderNode.nodes, nodeToReparent);
                                        }));
                                    }
                                }
                            }

                        }
                    }     
                }

                // Runs after any move, so the recursion visits the folder's children even when the
                // folder now lives under another parent.
                if (node.GetType() == typeof(FolderNode))
                    CheckUpdatedFolderNodes(node as FolderNode, dt, worker);
            }
                    
        }

        /// <summary>
        /// Collects workspace IDs into nodeIDs until iRunningTotal reaches n, scanning folderNode
        /// from iStartIndex. It returns the folder and index to resume from. When it meets a child
        /// folder, it descends into it and returns that call's result, so later siblings in the
        /// current folder are not reached in this call. If the end is reached before n, it returns
        /// (folderNode, 0). Example: n 3, children [W1, W2, F, W3], F holding [W4]. W1 and W2 bring
        /// the total to 2, the call descends into F, W4 makes 3, and the result is (F, 1).
        /// </summary>
        public (FolderNode node, int iIndex) GetNextN_Nodes(int n, int iRunningTotal, FolderNode folderNode, int iStartIndex, List<int> nodeIDs)
        {
            if (folderNode.nodes != null)
            {
                for (int iCount = iStartIndex; iCount < folderNode.nodes.Count; iCount++)
                {
                    if (folderNode.nodes[iCount].GetType() == typeof(WorkspaceNode))
                    {
                        nodeIDs.Add(folderNode.nodes[iCount].ID);
                        iRunningTotal++;
                        // iRunningTotal counts IDs already gathered by earlier calls, so paging
                        // can continue across calls.
                        if (iRunningTotal == n)
                            return (folderNode, iCount + 1);
                    }
                    else if (folderNode.nodes[iCount].GetType() == typeof(FolderNode))
                    {
                        return GetNextN_Nodes(n, iRunningTotal, folderNode.nodes[iCount] as FolderNode, 0, nodeIDs);
                    }
                }
            }

            // Also the result when folderNode has no child collection.
            return (folderNode, 0);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes a caller makes change the tree's
        /// index.
        /// </summary>
        public Dictionary<int, BaseNode> GetFolderDict()
        {
            return this.dictFolders;
        }

        /// <summary>
        /// Returns the live workspace index, not a copy.
        /// </summary>
        public Dictionary<int, BaseNode> GetWorkspaceDict()
        {
            return this.dictWorkspaces;
        }

        /// <summary>
        /// dt lists deleted workspace IDs in its "id" column. All IDs are gathered first and then
        /// matched against the whole tree in one search. Each match is removed on the dispatcher
        /// with bAlsoDeleteFromDB false, so only the local tree and dictWorkspaces change.
        /// Cancellation is only checked while the IDs are being gathered.
        /// </summary>
        public void CheckDeletedWorkspaceNodes(DataTable dt, System.ComponentModel.BackgroundWorker worker)
        {
            if (dt == null) return;
            if (dt.Rows != null)
            {
                List<int> workspaceIDs = new List<int>();
                foreach (DataRow row in dt.Rows)
                {
                    if (worker.CancellationPending) return;

                    int iNodeID = Convert.ToInt32(row["id"]);
                    workspaceIDs.Add(iNodeID);
                }
                // ToList runs the lazy search to the end before any node is removed, so the search
                // never walks a collection that is being changed.
                IEnumerable<WorkspaceNode> resultWorkspaceNodes = FindWorkspaceNodesByIds(rootFolderNode, workspaceIDs.AsEnumerable()).ToList();
                if (resultWorkspaceNodes != null)
                {
                    foreach (WorkspaceNode node in resultWorkspaceNodes)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DeleteWorkspaceNode(node, false);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the workspace version, for folders. FindFolderNodesByIds yields a folder
        /// before the folders inside it. When both are listed, the outer folder leaves dictFolders
        /// first, so the inner folder's parent lookup then fails and its DeleteFolderNode returns
        /// without change. Each call removes only that folder's own dictionary entry.
        /// </summary>
        public void CheckDeletedFolderNodes(DataTable dt, System.ComponentModel.BackgroundWorker worker)
        {
            if (dt == null) return;
            if (dt.Rows != null)
            {
                List<int> folderIDs = new List<int>();
                foreach (DataRow row in dt.Rows)
                {
                    if (worker.CancellationPending) return;

                    int iNodeID = Convert.ToInt32(row["id"]);
                    folderIDs.Add(iNodeID);
                }
                IEnumerable<FolderNode> resultFolderNodes = FindFolderNodesByIds(rootFolderNode, folderIDs.AsEnumerable()).ToList();
                if (resultFolderNodes != null)
                {
                    foreach (FolderNode node in resultFolderNodes)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DeleteFolderNode(node, false);
                        }));
                    }
                }
            }
            
        }

        /// <summary>
        /// Inserts a workspace before the first workspace sibling whose name sorts after it,
        /// comparing ordinal and ignoring case, and appends it when there is none. Folders and
        /// other node types are skipped during the scan. Example: children [F1, "alpha", "Gamma"]
        /// with "beta" to insert: "beta" is not before "alpha" but is before "Gamma", so it goes in
        /// at index 2. The index is worked out on the calling thread and only the insert is sent to
        /// the dispatcher.
        /// </summary>
        private void InsertWorkspaceNodeInCorrectOrder(ObservableCollection<BaseNode> nodes, WorkspaceNode nodeToInsert)
        {
            int iFoundIndex = -1;
            for (int i = 0; iFoundIndex == -1 && i < nodes.Count; i++)
            {
                BaseNode node = nodes[i];
                if (node.GetType() == typeof(WorkspaceNode))
                {
                    if (string.Compare(nodeToInsert.Name, node.Name, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        iFoundIndex = i;
                    }
                }
            }  
            // Dispatcher.Invoke runs the insert on the UI thread and waits for it. Called from
            // that thread, it runs at once.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (iFoundIndex > -1)
                {
                    nodes.Insert(iFoundIndex, nodeToInsert);
                }
                else
                {
                    nodes.Add(nodeToInsert);
                }
            }));
        }

        /// <summary>
        /// Walks up through dictFolders and returns the ancestors from the nearest up to the last
        /// one below the root. Example: workspace with parent 5, folder 5 with parent 3, folder 3
        /// with parent -1 gives [5, 3]. The walk stops at a parent that is not registered.
        /// </summary>
        public List<FolderNode> getNodeParents(BaseNode node)
        {
            List<FolderNode> folderList = new List<FolderNode>();
            // GetValueOrDefault turns null into 0, which passes the -1 test, so the separate null
            // check is what stops the walk for a null ParentID.
            while (node.ParentID.GetValueOrDefault() != -1 && node.ParentID != null)
            {
                if (dictFolders.ContainsKey(node.ParentID.Value))
                {
                    node = dictFolders[node.ParentID.Value];
                    folderList.Add((FolderNode)node);
                }
                else
                    break;
            }
            return folderList;
        }

        /// <summary>
        /// catch recently added workspaces and add to tree in the correct position
        /// </summary>
        /// <param name="dt"></param>
        public void CheckInsertedWorkspaceNodes(FolderNode folderNode, DataTable dt, System.ComponentModel.BackgroundWorker worker)
        {
            // Adds each WORKSPACE row whose ID is not yet in dictWorkspaces. The new node is
            // registered first and then inserted in name order, under folderNode when the parent
            // is null or under its registered parent folder otherwise. A workspace whose parent
            // folder is not yet in dictFolders is registered but placed nowhere, and the
            // ContainsKey test skips it on later passes, so folder rows need to be applied first
            // through CheckInsertedFolders.
            if (dt == null) return;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (worker.CancellationPending) return;

                    int iNodeID = Convert.ToInt32(row["workspace_id"]);
                    NodeType type = (NodeType)Convert.ToInt32(row["type"]);
                    // The cast maps the integer column onto NodeType, and rows of other types are
                    // ignored.
                    if (type == NodeType.WORKSPACE && !dictWorkspaces.ContainsKey(iNodeID))
                    {
                        int? iParentID;
                        iParentID = null;
                        if (row["parent_folder_id"] != DBNull.Value)
                        {
                            iParentID = Convert.ToInt32(row["parent_folder_id"].ToString());
                        }

                        int iCreatorID = Convert.ToInt32(row["creator"]);
                        bool isMember = false;
                        // isMember needs a member_id column, a non-null value, and that value
                        // equal to the logged-in user's ID.
                        if (row.Table.Columns.Contains("member_id") && row["member_id"] != DBNull.Value && Convert.ToInt32(row["member_id"]) == axPlayerController.annotations.loggedInUser.ID)
                        {
                            isMember = true;
                        } // end if - this user is a member of this workspace

                        // DateCreated is the raw column text here, while PopulateWorkspaceNodes
                        // formats the same column as local time.
                        WorkspaceNode wsNode = new WorkspaceNode()
                        {
                            ID = iNodeID,
                            ParentID = iParentID,
                            Name = row["name"].ToString(),
                            DateCreated = row["creation_date"].ToString(),
                            CreatorID = iCreatorID,
                            isMember = isMember,
                            CurrentUserRights = Annotations.GetRightsInfo(Convert.ToInt32(row["user_rights"])),
                        };
                        AddWorkspaceToDictionary(wsNode);
                        // InsertWorkspaceNodeInCorrectOrder sends its own insert to the
                        // dispatcher, so no Invoke is needed around these calls.
                        if (iParentID == null)
                        {
                            InsertWorkspaceNodeInCorrectOrder(folderNode.nodes, wsNode);
                        }
                        else
                        {
                            if (dictFolders.ContainsKey(iParentID.Value))
                            {
                                FolderNode parentNode = dictFolders[iParentID.Value] as FolderNode;
                                if (parentNode.nodes == null)
                                    parentNode.nodes = new ObservableCollection<BaseNode>();

                                InsertWorkspaceNodeInCorrectOrder(parentNode.nodes, wsNode);
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Puts a folder before the first folder sibling whose name sorts after it, comparing
        /// ordinal and ignoring case, or before the first child that is not exactly a FolderNode,
        /// so folders stay ahead of workspaces. Example: [A, C, workspace b] gets "B" at index 1
        /// and "Z" at index 2, ahead of the workspace. This method does not dispatch, so callers
        /// wrap it in Dispatcher.Invoke when the UI may be showing the collection.
        /// </summary>
        private void InsertFolderNodeInCorrectOrder(ObservableCollection<BaseNode> nodes, FolderNode nodeToInsert)
        {
            int iFoundIndex = -1;
            for (int i = 0; iFoundIndex == -1 && i < nodes.Count; i++)
            {
                BaseNode node = nodes[i];
                // Exact type test: a WorkspaceNode or a project ends the scan even if a FolderNode
                // subtype.
                if (node.GetType() == typeof(FolderNode))
                {
                    if (string.Compare(nodeToInsert.Name, node.Name, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        iFoundIndex = i;
                    }
                } else
                {
                    iFoundIndex = i;
                }
            }

            if (iFoundIndex > -1)
            {
                nodes.Insert(iFoundIndex, nodeToInsert);
            }
            else
            {
                nodes.Add(nodeToInsert);
            }

        }
        /// <summary>
        /// Replaces both indexes with empty dictionaries and registers the root under -1, so that
        /// lookups by ParentID -1 resolve to the root. The root's children are left as they are.
        /// </summary>
        public void ResetTree()
        {
            dictFolders = new Dictionary<int, BaseNode>();
            dictWorkspaces = new Dictionary<int, BaseNode>();
            // Without this entry FindFolderNodeByIDFromDict(-1) would return null and moves to the
            // root would be skipped.
            dictFolders[iRootNodeID] = rootFolderNode;
        }

        /// <summary>
        /// catch recently added folders and add to tree in the correct position
        /// </summary>
        /// <param name="dt"></param>
        public void CheckInsertedFolders(FolderNode folderNode, DataTable dt, System.ComponentModel.BackgroundWorker worker)
        {
            // Adds each folder row whose folder_id is not yet in dictFolders. A null parent places
            // it under folderNode, and a registered parent places it under that folder. Rows are
            // handled in table order. Example: rows [10 with parent null, 11 with parent 10] place
            // 10 first, and 11 then finds 10 in the dictionary. A folder whose parent is not
            // registered yet is indexed but not placed. The creator column is optional and
            // defaults to 0.
            if (dt == null) return;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (worker.CancellationPending) return;

                    int iNodeID = Convert.ToInt32(row["folder_id"]);
                    if(!dictFolders.ContainsKey(iNodeID))
                    { 
                        int? iParentID;
                        iParentID = null;
                        if (row["parent_folder_id"] != DBNull.Value)
                        {
                            iParentID = Convert.ToInt32(row["parent_folder_id"].ToString());
                        }
                        bool bShared = false;
                        if (row["shared_folder"] != DBNull.Value)
                        {
                            bShared = Convert.ToBoolean(row["shared_folder"].ToString());
                        }

                        int iCreatorID = 0;
                        if (row.Table.Columns.Contains("creator"))
                        {
                            iCreatorID = Convert.ToInt32(row["creator"]);
                        }

                        FolderNode newFolderNode = new FolderNode()
                        {
                            ID = iNodeID,
                            ParentID = iParentID,
                            Name = row["name"].ToString(),
                            DateCreated = row["creation_date"].ToString(),
                            Shared = bShared,
                            CreatorID = iCreatorID
                        };

                        // Registered before placement, so later rows of the same table can name
                        // this folder as their parent.
                        dictFolders[iNodeID] = newFolderNode;

                        // Creating the collection and inserting both happen on the dispatcher,
                        // because InsertFolderNodeInCorrectOrder does not dispatch.
                        if (iParentID == null)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (folderNode.nodes == null)
                                    folderNode.nodes = new ObservableCollection<BaseNode>();

                                InsertFolderNodeInCorrectOrder(folderNode.nodes, newFolderNode);
                            }));
                        }
                        else
                        {
                            // A parent that is not registered leaves the new folder indexed but
                            // outside the tree.
                            if (dictFolders.ContainsKey(iParentID.Value))
                            {
                                FolderNode parentNode = dictFolders[iParentID.Value] as FolderNode;
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (parentNode.nodes == null)
                                        parentNode.nodes = new ObservableCollection<BaseNode>();
                                    InsertFolderNodeInCorrectOrder(parentNode.nodes, newFolderNode);
                                }));
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Depth-first search through folders only, by exact type, so it does not descend into
        /// workspaces.
        /// </summary>
        private FolderNode FindFolderNodeByID(FolderNode folderNode, int iID)
        {
            // This test comes before the ID test, so a folder with no child collection is found
            // only through its parent's loop below, never as the starting node.
            if (folderNode.nodes == null) return null;

            if (folderNode.ID == iID)
                return folderNode;

            foreach (var node in folderNode.nodes)
            {
                if (node.GetType() == typeof(FolderNode))
                {
                    if (iID == node.ID)
                        return node as FolderNode;

                    FolderNode result = null;
                    result = FindFolderNodeByID((FolderNode)node, iID);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Dictionary lookup: null gives the root, -1 gives the root through the entry ResetTree
        /// adds, and an unknown ID gives null. Throws if ResetTree has not run.
        /// </summary>
        public FolderNode FindFolderNodeByIDFromDict(int? iID)
        {
            if (iID == null) return rootFolderNode;

            if (dictFolders.ContainsKey(iID.Value))
            {
                return dictFolders[iID.Value] as FolderNode;
            }
            return null;
        }

        /// <summary>
        /// Tree-walk counterpart of FindFolderNodeByIDFromDict: null gives the root, and any other
        /// ID is searched from the root down.
        /// </summary>
        public FolderNode FindFolderNodeByID(int? iID)
        {
            if (iID == null) return rootFolderNode;

            return FindFolderNodeByID(rootFolderNode, iID.Value);
        }


        /// <summary>
        /// Starts the search from the root with an empty ancestor trail.
        /// </summary>
        public void FindWorkspaceNodesByIDs(List<int> workspaceIDs, List<BaseNode> results, List<List<FolderNode>> parents)
        {
            List<FolderNode> parentTrail = new List<FolderNode>();
            FindWorkspaceNodesByIDs(rootFolderNode, workspaceIDs, results, parents, parentTrail);
        }

        
        /// <summary>
        /// Adds each workspace in the subtree whose ID is in workspaceIDs to results, and adds a
        /// copy of the trail of folders above it, root first, to parents at the same position.
        /// Example: root, then F5, then W9 adds W9 with [root, F5]. Only exact FolderNode children
        /// are descended, so workspaces' projects are not searched. Each ID test is a linear scan
        /// of workspaceIDs.
        /// </summary>
        public void FindWorkspaceNodesByIDs(FolderNode folderNode, List<int> workspaceIDs, List<BaseNode> results, List<List<FolderNode>> parents, List<FolderNode> parentTrail, int iLevel = 0)
        {
            // The folder is pushed on entry, and it is the caller that pops it after the recursive
            // call returns.
            parentTrail.Add(folderNode);
            
            if (folderNode.nodes != null)
            {
                for (int iIndex = 0; iIndex < folderNode.nodes.Count; iIndex++)
                {
                    BaseNode node = folderNode.nodes[iIndex];
                    if (node.GetType() == typeof(FolderNode))
                    {
                        FindWorkspaceNodesByIDs(node as FolderNode, workspaceIDs, results, parents, parentTrail, iLevel+1);

                        // Pops the child folder that the recursive call pushed, so siblings do not
                        // see it as an ancestor.
                        if (parentTrail.Count > 0)
                        {
                            // reset the recursion after we're done with the current level
                            parentTrail.RemoveAt(parentTrail.Count - 1);
                        }
                    }
                    
                    // The trail is copied, not shared, because it keeps changing as the walk goes
                    // on.
                    if (node.GetType() == typeof(WorkspaceNode) && workspaceIDs.Any(x => x == node.ID))
                    {
                        results.Add(node as WorkspaceNode);
                        
                        List<FolderNode> foundParents = new List<FolderNode>();
                        for(int ii = 0; ii < parentTrail.Count; ii++)
                        {
                            FolderNode current = parentTrail[ii];
                            foundParents.Add(current);
                        }

                        parents.Add(foundParents);
                    }

                    
                }

            }
        }

        /// <summary>
        /// Searches folder names for the terms: SO_AND needs every term, and SO_OR needs any one. A
        /// null or empty term list matches nothing. Matching ignores case unless bCaseSensitive is
        /// set, by lower-casing both sides. Each result is paired in parents with its ancestors,
        /// root first.
        /// </summary>
        public void FindFolderNodesByName(List<string> sSearchStrings, int iSearchOperator, List<BaseNode> results, List<List<FolderNode>> parents, bool bCaseSensitive = false)
        {
            List<FolderNode> parentTrail = new List<FolderNode>();
            FindFolderNodesByName(rootFolderNode, rootFolderNode, sSearchStrings, iSearchOperator, results, parents, parentTrail, bCaseSensitive, 0);
        }
        /// <summary>
        /// iLevel is the depth, 0 for the root. parentTrail holds the folders above the current
        /// one, so GetRange(0, iLevel) gives exactly the path from the root to the direct parent.
        /// The root is tested too when its Name is not null.
        /// </summary>
        private void FindFolderNodesByName(FolderNode folderNode, FolderNode parent, List<string> sSearchStrings, int iSearchOperator, List<BaseNode> results, List<List<FolderNode>> parents, List<FolderNode> parentTrail, bool bCaseSensitive = false, int iLevel = 0)
        {            
            if (folderNode.Name != null)
            {
                bool bFound;
                bool bBreakSearch = false;
                if (sSearchStrings == null || sSearchStrings.Count == 0)
                    bFound = false;
                else
                {
                    // AND starts as found and can only become not found. OR starts as not found
                    // and can only become found.
                    bFound = iSearchOperator != (int)SearchOperator.SO_OR;
                    for (int i = 0; i < sSearchStrings.Count && !bBreakSearch; i++)
                    {
                        var temp = sSearchStrings[i];

                        bool partFound;
                        if (bCaseSensitive)
                        {
                            partFound = folderNode.Name.Contains(temp);
                        }
                        else
                        {
                            partFound = folderNode.Name.ToLower().Contains(temp.ToLower());
                        }
                        // With AND, the first term that is missing ends the search as not found.
                        // With OR, the first term found ends the search as found. If OR finds no
                        // term at all, bFound stays false from its start value.
                        if (iSearchOperator == (int)SearchOperator.SO_AND && !partFound)
                        {
                            bFound = false;
                            bBreakSearch = true;
                        }
                        else if (iSearchOperator == (int)SearchOperator.SO_OR && partFound)
                        {
                            bFound = true;
                            bBreakSearch = true;
                        }
                    }
                }

                // The length test keeps GetRange within the trail.
                if (bFound && parentTrail.Count >= iLevel)
                {
                    List<FolderNode> foundParents = parentTrail.GetRange(0, iLevel);
                    parents.Add(foundParents);
                    results.Add(folderNode);
                } 
            }

            // Pushes this folder before descending and trims the trail back to iLevel entries once
            // the children are done, so the next sibling sees only its own ancestors. Example: at
            // depth 2 the trail [root, A, B] goes back to [root, A]. The root is left in place.
            if (folderNode.nodes != null)
            {
                parentTrail.Add(folderNode);
                List<FolderNode> myParentTrail = new List<FolderNode>(parentTrail);

                for (int iIndex = 0; iIndex < folderNode.nodes.Count; iIndex++)
                {
                    BaseNode node = folderNode.nodes[iIndex];
                    if (node.GetType() == typeof(FolderNode))
                    {
                        FindFolderNodesByName(node as FolderNode, folderNode, sSearchStrings, iSearchOperator, results, parents, parentTrail, bCaseSensitive, iLevel+1);
                    }
                }
                try
                {
                    if (iLevel > 0)
                    {
                        // Any exception from the trim is swallowed by the empty catch.
                        parentTrail.RemoveRange(iLevel, parentTrail.Count - iLevel);
                    }
                } catch { }
            }
        }

        /// <summary>
        /// Depth-first search for a workspace. parents is filled from the bottom up: the direct
        /// parent first, then each folder above it as the recursion unwinds. Example: root, then
        /// F5, then W9 gives [F5, root], the reverse of the order FindWorkspaceNodesByIDs uses.
        /// Returns null when folderNode has no child collection.
        /// </summary>
        public WorkspaceNode FindWorkspaceNodeByID(FolderNode folderNode, int iID, List<FolderNode> parents)
        {
            if (folderNode.nodes == null) return null;

            for (int iIndex = 0; iIndex < folderNode.nodes.Count; iIndex++)
            {
                BaseNode node = folderNode.nodes[iIndex];

                if (node.GetType() == typeof(WorkspaceNode))
                {
                    if (iID == node.ID)
                    {
                        // Only the folder that directly holds the match is added here; the
                        // ancestors are added as the calls return.
                        parents.Add(folderNode);
                        return node as WorkspaceNode;
                    }
                }
                else if (node.GetType() == typeof(FolderNode))
                {
                    WorkspaceNode result = null;

                    result = FindWorkspaceNodeByID(node as FolderNode, iID, parents);
                    if (result != null)
                    {
                        // Adds this folder on the way back up, after its descendants.
                        if (folderNode != null)
                            parents.Add(folderNode);
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Appends every workspace in the subtree, depth-first, to the caller's list. Descent goes
        /// only into exact FolderNode children, so workspaces' projects are not collected.
        /// </summary>
        public void GetWorkspaceNodes(FolderNode parentNode, List<WorkspaceNode> workspaceNodes)
        {
            if (parentNode.nodes == null) return;

            for (int iIndex = 0; iIndex < parentNode.nodes.Count; iIndex++)
            {
                BaseNode node = parentNode.nodes[iIndex];

                if (node.GetType() == typeof(WorkspaceNode))
                {
                    workspaceNodes.Add(node as WorkspaceNode);
                }
                else if (node.GetType() == typeof(FolderNode))
                {
                    GetWorkspaceNodes(node as FolderNode, workspaceNodes);
                }
            }

            return;
        }

        /// <summary>
        /// Same walk as GetWorkspaceNodes, collecting only the IDs.
        /// </summary>
        public void GetWorkspaceNodeIDs(FolderNode parentNode, List<int> workspaceNodeList)
        {
            if (parentNode.nodes == null) return;

            for (int iIndex = 0; iIndex < parentNode.nodes.Count; iIndex++)
            {
                BaseNode node = parentNode.nodes[iIndex];

                if (node.GetType() == typeof(WorkspaceNode))
                {
                    workspaceNodeList.Add(node.ID);
                }
                else if (node.GetType() == typeof(FolderNode))
                {
                    GetWorkspaceNodeIDs(node as FolderNode, workspaceNodeList);
                }
            }

            return;
        }

        /// <summary>
        /// Searches the whole tree; parents come back with the nearest folder first.
        /// </summary>
        public WorkspaceNode FindWorkspaceNodeByID(int iID, List<FolderNode> parents)
        {
            return FindWorkspaceNodeByID(rootFolderNode, iID, parents);
        }

        /// <summary>
        /// Searches the whole tree for a folder; parents come back with the nearest folder first.
        /// </summary>
        public FolderNode FindFolderNodeByID(int iID, List<FolderNode> parents)
        {
            return FindFolderNodeByID(rootFolderNode, iID, parents);
        }

        /// <summary>
        /// Same bottom-up parents rule as FindWorkspaceNodeByID, but it searches folders and
        /// descends only into exact FolderNode children. The starting folder itself is never
        /// matched.
        /// </summary>
        private FolderNode FindFolderNodeByID(FolderNode folderNode, int iID, List<FolderNode> parents)
        {
            if (folderNode.nodes == null) return null;

            for (int iIndex = 0; iIndex < folderNode.nodes.Count; iIndex++)
            {
                BaseNode node = folderNode.nodes[iIndex];

                if (node.GetType() == typeof(FolderNode))
                {
                    if (iID == node.ID)
                    {
                        parents.Add(folderNode);
                        return node as FolderNode;
                    }

                    FolderNode result = null;

                    result = FindFolderNodeByID(node as FolderNode, iID, parents);
                    if (result != null)
                    {
                        if (folderNode != null)
                            parents.Add(folderNode);
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks a folder's subtree. Every nested folder ID goes into foldersToDelete, in
        /// pre-order. Every workspace found gets ParentID -1, is appended unsorted to the root, and
        /// has its ID recorded in workSpaceNodesToReparent.
        /// </summary>
        private void DeleteAllNodes(FolderNode node, List<int> foldersToDelete, List<int> workSpaceNodesToReparent)
        {
            if (node.nodes != null && node.nodes.Count > 0)
            {
                for (int iIndex = 0; iIndex < node.nodes.Count; iIndex++)
                {
                    if (node.nodes[iIndex].GetType() == typeof(FolderNode))
                    {
                        FolderNode folderNode = (FolderNode)node.nodes[iIndex];
                        foldersToDelete.Add(folderNode.ID);

                        DeleteAllNodes(folderNode, foldersToDelete, workSpaceNodesToReparent);
                    }
                    // move to root
                    else if (node.nodes[iIndex].GetType() == typeof(WorkspaceNode))
                    {
                        WorkspaceNode wsNode = (WorkspaceNode)node.nodes[iIndex];
                        // Uses the root's ID, -1, rather than null, so later comparisons through
                        // `?? iRootNodeID` see the same value.
                        wsNode.ParentID = rootFolderNode.ID;
                        rootFolderNode.nodes.Add(wsNode);

                        workSpaceNodesToReparent.Add(node.nodes[iIndex].ID);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts nodes using the following sort priority:
        /// 1 - nodes are grouped by node parent id
        /// 2 - then grouped by floder and then by workspace
        /// 3 - foldrs and workspaces are then sorted by name
        /// 4 - then finally by creation date
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public ObservableCollection<BaseNode> SortNodes(FolderNode node)
        {
            // Returns a new sorted collection and leaves node.nodes unchanged, or null when there
            // is no collection. ParentID sorts nulls first. The type key puts non-workspaces,
            // projects included, before workspaces, because false sorts before true. Names use the
            // default culture-aware string order, unlike the ordinal ignore-case order of the
            // Insert helpers, and DateCreated is compared as text. Callers assign the result back,
            // which replaces the collection instance.
            if (node.nodes != null)
            {
                return node.nodes.OrderBy(o => o.ParentID).ThenBy(o => o.GetType() == typeof(WorkspaceNode)).ThenBy(o => o.Name).ThenBy(o => o.DateCreated).ToObservableCollection();
            }

            return null;
        }

        /// <summary>
        /// Looks up the parent through dictFolders, where null means the root, and returns false
        /// with no database call when the parent is unknown. Otherwise it deletes the folder in the
        /// database, drops only this folder's dictionary entry, removes it from the parent and
        /// re-sorts the parent.
        /// </summary>
        public bool DeleteFolder(FolderNode node)
        {
            FolderNode parentNode = FindFolderNodeByIDFromDict(node.ParentID);
            if (parentNode == null)
                return false;

            // The database delete runs before the local removal.
            cPostGresDatabase.Instance().Folders_DeleteFolder(node.ID);
            if (dictFolders.ContainsKey(node.ID))
            {
                dictFolders.Remove(node.ID);
            }
            parentNode.nodes.Remove(node);
            parentNode.nodes = SortNodes(parentNode);
            return true;
        }

        /// <summary>
        /// Builds the node only. Registering it and placing it in the tree are left to the caller,
        /// as CreateWorkspace does with AddWorkspaceToDictionary and InsertNodeIntoParent.
        /// </summary>
        public WorkspaceNode CreateWorkspaceNode(int iWorkspaceID, int iParentID, string sName, string sDate, int iCreatorID, int iRights)
        {
            WorkspaceNode wsNode = new WorkspaceNode 
            { 
                ID = iWorkspaceID, 
                ParentID = iParentID, 
                Name = sName, 
                DateCreated = sDate, 
                CreatorID = iCreatorID,
                CurrentUserRights = Annotations.GetRightsInfo(iRights)
            };
            return wsNode;
        }

        /// <summary>
        /// Builds a project node only. The time reference defaults to FRAME, while CreateProject
        /// passes TIMECODE.
        /// </summary>
        public ProjectNode CreateProjectNode(int iProjectID, int iParentID, string sName, string sDate, Annotations.AnnotationTimeReference timeRef = Annotations.AnnotationTimeReference.FRAME)
        {
            ProjectNode wsNode = new ProjectNode
            {
                ID = iProjectID,
                ParentID = iParentID,
                Name = sName,
                DateCreated = sDate,
                annotationPositionReference = timeRef
            };
            return wsNode;
        }

        /// <summary>
        /// Finds the member entry by user ID and writes the new rights when they differ. The user
        /// is expected to be in ws.Members.
        /// </summary>
        public void UpdateUserRights(WorkspaceDetails ws, int iRights, int iUserID)
        {
            if (ws != null)
            {
                WorkspaceDetails.WorkspaceUser wsuser = ws.Members.FirstOrDefault(x => x.workspaceUser.ID == iUserID);
                if (wsuser.workspaceUser.rights != iRights)
                {
                    wsuser.workspaceUser.rights = iRights;
                }               
            }
        }   
          
        /// <summary>
        /// The decision comes from CreateUser.CanCreateProjects applied to the rights ws reports
        /// for the user.
        /// </summary>
        public bool UserCanCreateProject(WorkspaceDetails ws, int iUserID)
        {
            return CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanCreateProjects(ws.GetRights(iUserID));
        }

        public bool UserCanEditProject(WorkspaceDetails ws, int iUserID)
        {
            return CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanEditProjects(ws.GetRights(iUserID));
        }

        /// <summary>
        /// Looks up the parent through dictFolders. If the parent is unknown, nothing happens,
        /// including no database delete. Otherwise the node leaves the parent and dictWorkspaces,
        /// and the database delete follows only when bAlsoDeleteFromDB is set. The background
        /// delete path passes false because the row is already gone on the server.
        /// </summary>
        public void DeleteWorkspaceNode(WorkspaceNode wsNode, bool bAlsoDeleteFromDB = true)
        {
            FolderNode parentNode = FindFolderNodeByIDFromDict(wsNode.ParentID);
            if (parentNode == null)
                return;

            parentNode.nodes.Remove(wsNode);
            if (dictWorkspaces.ContainsKey(wsNode.ID))
            {
                dictWorkspaces.Remove(wsNode.ID);
            }
            if (bAlsoDeleteFromDB)
                cPostGresDatabase.Instance().DeleteWorkspace(wsNode.ID);
        }

        /// <summary>
        /// Lazy pre-order iterator, so nothing runs until the result is enumerated. It yields
        /// matching workspaces and descends only into exact FolderNode and RootNode children, so a
        /// workspace's own nodes are never searched. A null root yields nothing, and null targetIds
        /// gives an empty set, which matches nothing.
        /// </summary>
        public static IEnumerable<WorkspaceNode> FindWorkspaceNodesByIds(BaseNode root, IEnumerable<int> targetIds)
        {
            if (root == null)
                yield break;

            // Creating a hashset so when we are checking a lot of nodes for
            // ones with ids we are checking for, the cost is O(1)
            var idSet = new HashSet<int>(targetIds ?? new List<int>());

            // The starting node itself can match when it is a workspace.
            if (root.GetType() == typeof(WorkspaceNode))
            {
                WorkspaceNode rootNode = root as WorkspaceNode;
                if (idSet.Contains(rootNode.ID))
                    yield return rootNode;
            }

            ObservableCollection<BaseNode> children = null;

            // Only folders and the root supply children, so the recursion stops at workspaces.
            if (root.GetType() == typeof(FolderNode))
                children = (root as FolderNode).nodes;
            else if (root.GetType() == typeof(RootNode))
                children = (root as RootNode).nodes;

            if (children != null)
            {
                foreach (BaseNode node in children)
                {
                    // Recurse and yield any children that have a matching id.
                    foreach (WorkspaceNode na in FindWorkspaceNodesByIds(node, idSet))
                        yield return na;
                }
            }
                
        }

        /// <summary>
        /// Lazy pre-order iterator over folders: a matching folder is yielded before any matching
        /// folders inside it. The root is a RootNode, not exactly a FolderNode, so it is never
        /// yielded, even for ID -1.
        /// </summary>
        public static IEnumerable<FolderNode> FindFolderNodesByIds(BaseNode root, IEnumerable<int> targetIds)
        {
            if (root == null)
                yield break;

            // Creating a hashset so when we are checking a lot of nodes for
            // ones with ids we are checking for, the cost is O(1)
            var idSet = new HashSet<int>(targetIds ?? new List<int>());

            // Exact type test, so RootNode and WorkspaceNode starting nodes are not matched here.
            if (root.GetType() == typeof(FolderNode))
            {
                FolderNode rootNode = root as FolderNode;
                if (idSet.Contains(rootNode.ID))
                    yield return rootNode;
            }

            ObservableCollection<BaseNode> children = null;

            if (root.GetType() == typeof(FolderNode))
                children = (root as FolderNode).nodes;
            else if (root.GetType() == typeof(RootNode))
                children = (root as RootNode).nodes;

            if (children != null)
            {
                foreach (BaseNode node in children)
                {
                    foreach (FolderNode na in FindFolderNodesByIds(node, idSet))
                        yield return na;
                }
            }
        }

        /// <summary>
        /// Same steps as DeleteWorkspaceNode, for a folder: an unknown parent means no change.
        /// Otherwise the folder leaves the tree and dictFolders, and leaves the database only when
        /// bAlsoDeleteFromDB is set. The folder's subtree goes with it in the tree, but only this
        /// folder's dictionary entry is removed.
        /// </summary>
        public void DeleteFolderNode(FolderNode folderNode, bool bAlsoDeleteFromDB = true)
        {
            FolderNode parentNode = FindFolderNodeByIDFromDict(folderNode.ParentID);
            if (parentNode == null)
                return;

            parentNode.nodes.Remove(folderNode);
            if (dictFolders.ContainsKey(folderNode.ID))
            {
                dictFolders.Remove(folderNode.ID);
            }
            if (bAlsoDeleteFromDB)
                cPostGresDatabase.Instance().Folders_DeleteFolder(folderNode.ID);
        }
        /// <summary>
        /// Builds the folder node only, without registering it or placing it in the tree.
        /// </summary>
        public FolderNode CreateFolderNode(int iFolderID, int iParentID, string sName, string sDate, int iUserID)
        {
            FolderNode newNode = new FolderNode { ID = iFolderID, ParentID = iParentID, Name = sName, DateCreated = sDate, CreatorID = iUserID };
            return newNode;
        }

        /// <summary>
        /// Creates the child collection if needed, appends the node, and re-sorts when bOrdered is
        /// set, which replaces the collection.
        /// </summary>
        public void InsertNodeIntoParent(BaseNode node, FolderNode parentNode, bool bOrdered = false)
        {
            if (parentNode.nodes == null)
                parentNode.nodes = new ObservableCollection<BaseNode>();

            parentNode.nodes.Add(node);
            if (bOrdered)
            {
                parentNode.nodes = SortNodes(parentNode);
            }
            // ParentID is set from the parent's ID, so a node added to the root gets -1, not null.
            node.ParentID = parentNode.ID;
        }

        /// <summary>
        /// Because the nodeList is ordered, then we can just iterate through the list. Note we are limited to at most a 1 level parent-child relationship in this list
        /// e.g. Parent=-1, id=1000
        ///      Parent=1000, id=1001           
        ///      Parent=1001, id=1002 BAD!! missing entry
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="nodeList"></param>
        /// <returns></returns>
        public int PopulateParentNode(BaseNode parentNode, ObservableCollection<BaseNode> nodeList, List<int> expandedFolderIDs, List<int> selectedIDs)
        {
            // Repeatedly scans nodeList for a node whose ParentID equals parentNode's ID and whose
            // type may live there. It attaches that node, removes it from the list, and recurses
            // so the node collects its own children. A null ParentID never equals an int ID, so
            // only nodes with an explicit parent ID, -1 for the root, are attached. Example: [W2
            // (parent 10), F10 (parent -1), P7 (parent 2)] under the root attaches F10, then W2
            // under F10, then P7 under W2, leaving the list empty. Unmatched nodes stay in the
            // list.
            int iNumberOfNodesAdded = 0;

            for (int iIndex = 0; iIndex < nodeList.Count;)
            {
                FolderNode parentFolderNode = parentNode as FolderNode;
                if (parentFolderNode != null)
                {
                    BaseNode node = nodeList[iIndex];

                    if (parentFolderNode.ID == node.ParentID)
                    {
                        // Projects may only go under a WorkspaceNode, and every other node type
                        // only under a FolderNode or the root.
                        if ((node.GetType() == typeof(ProjectNode) && parentFolderNode.GetType() == typeof(WorkspaceNode)) || (node.GetType() != typeof(ProjectNode) && (parentFolderNode.GetType() == typeof(FolderNode) || parentFolderNode.GetType() == typeof(RootNode))))
                        {
                            if (node.GetType() == typeof(FolderNode))
                            {
                                if (expandedFolderIDs.Contains(node.ID))
                                {
                                    (node as FolderNode).Expanded = true;
                                }
                            }
                            if (selectedIDs.Contains(node.ID))
                            {
                                (node as FolderNode).Selected = true;
                            }
                            InsertNodeIntoParent(node, parentFolderNode, false);

                            // Only true is passed down. A node under an unshared parent keeps
                            // whatever Shared value it already has.
                            if (parentFolderNode.Shared)
                            {
                                node.Shared = parentFolderNode.Shared;
                            }

                            // Removal before the recursion keeps the node from being matched again
                            // under its own children.
                            nodeList.RemoveAt(iIndex);

                            if (node.GetType() != typeof(ProjectNode))
                            {
                                PopulateParentNode(node, nodeList, expandedFolderIDs, selectedIDs);
                            }

                            // Restarts at 0 because this removal and the ones made by the
                            // recursion have shifted the indices.
                            iIndex = 0;
                            continue;
                        }
                    }
                    iIndex++;
                }
                else
                {
                    // A parent that is not a FolderNode takes no children, so the remaining list
                    // is emptied one node at a time.
                    nodeList.RemoveAt(iIndex);
                    iIndex = 0;
                }
            }
            return iNumberOfNodesAdded;
        }

        /// <summary>
        /// For populating the tree after a simple database query on the Workspaces
        /// </summary>
        /// <param name="dtNodeList"></param>
        /// <param name="parentFolder"></param>
        /// <returns></returns>
        public bool PopulateWorkspaceNodes(DataTable dtNodeList, FolderNode parentFolder = null, bool bAppend = false)
        {
            if (dtNodeList != null)
            {
                ObservableCollection<BaseNode> nodeList = new ObservableCollection<BaseNode>();

                foreach (DataRow row in dtNodeList.Rows)
                {
                    object dateCreated = row["creation_date"];
                    string sDateCreated = "";

                    if (dateCreated != DBNull.Value)
                    {
                        // ToLocalTime treats an Unspecified DateTime as UTC before converting it.
                        sDateCreated = Convert.ToDateTime(dateCreated).ToLocalTime().ToStringForCurrentCultureInfo();
                    }

                    string sName = row["name"].ToString().Trim();
                    // A blank or whitespace-only name is shown as "<Untitled>".
                    if (sName.Length == 0)
                        sName = "<Untitled>";

                    int iID = Convert.ToInt32(row["workspace_id"]);

                    int? iParentID;
                    iParentID = null;
                    if (row["parent_folder_id"] != DBNull.Value)
                    {
                        iParentID = Convert.ToInt32(row["parent_folder_id"]);
                    }
                    // 0, 1 and 2 map to NodeType values, and any other value falls to default and
                    // is dropped.
                    int iType = Convert.ToInt16(row["node_type"]);

                    int iCreator = 0;
                    if (row.Table.Columns.Contains("creator"))
                    {
                        iCreator = Convert.ToInt32(row["creator"]);
                    }

                    bool bShared = false;
                    if (row["shared_folder"] != DBNull.Value)
                    {
                        bShared = Convert.ToBoolean(row["shared_folder"].ToString());
                    }

                    switch (iType)
                    {
                        case (int)NodeType.FOLDER:                            
                            FolderNode node = new FolderNode
                            {
                                ID = iID,
                                ParentID = iParentID,
                                Name = sName,
                                DateCreated = sDateCreated,
                                CreatorID = iCreator,
                                Shared = bShared
                            };
                            nodeList.Add(node);

                            // An ID that is already registered keeps its older object in
                            // dictFolders, while this new object goes into the tree.
                            AddFolderToDictionary(node);                            

                            break;
                        case (int)NodeType.WORKSPACE:
                            bool isMember = false;
                            // member_id is optional: without the column, or with a null value,
                            // isMember stays false.
                            if (row.Table.Columns.Contains("member_id") && row["member_id"] != DBNull.Value && Convert.ToInt32(row["member_id"]) == axPlayerController.annotations.loggedInUser.ID)
                            {
                                isMember = true;
                            } // end if - this user is a member of this workspace

                            WorkspaceNode wsNode1 = new WorkspaceNode 
                            { 
                                ID = iID, 
                                ParentID = iParentID, 
                                Name = sName, 
                                DateCreated = sDateCreated, 
                                CreatorID = iCreator, 
                                isMember = isMember,
                                CurrentUserRights = Annotations.GetRightsInfo(Convert.ToInt32(row["user_rights"])),
                            };
                            nodeList.Add(wsNode1);

                            break;
                        case (int)NodeType.PROJECT:
                            ProjectNode wsNode = new ProjectNode 
                            { 
                                ID = iID, 
                                ParentID = iParentID, 
                                Name = sName, 
                                DateCreated = sDateCreated, 
                                CreatorID = iCreator 
                            };
                            nodeList.Add(wsNode);
                            break;
                        default:
                            break;
                    }
                }

                // Expanded and selected IDs are read before the collection is cleared, so the
                // rebuilt nodes get the same UI state by ID.
                List<int> expandedFolderIDs = new List<int>();
                List<int> selectedIDs = new List<int>();

                if (parentFolder == null)
                {
                    GetExpandedFolders(rootFolderNode, expandedFolderIDs);
                    GetSelectedNodes(rootFolderNode, selectedIDs);

                    if (!bAppend)
                    {
                        // Without bAppend the old children are dropped and only nodes from this
                        // table remain.
                        rootFolderNode.nodes = new ObservableCollection<BaseNode>();
                    }

                    PopulateParentNode(rootFolderNode, nodeList, expandedFolderIDs, selectedIDs);     
                }
                else
                {
                    GetExpandedFolders(parentFolder, expandedFolderIDs);
                    // Expanded state is read from parentFolder only, but selection is read from
                    // the whole tree.
                    GetSelectedNodes(rootFolderNode, selectedIDs);
                    
                    if (!bAppend)
                    {
                        parentFolder.nodes = new ObservableCollection<BaseNode>();
                    }

                    if (!bAppend)
                    {
                        parentFolder.nodes = new ObservableCollection<BaseNode>();
                    }

                    PopulateParentNode(parentFolder, nodeList, expandedFolderIDs, selectedIDs);     
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// For populating the tree after a simple database query on the Workspaces
        /// </summary>
        /// <param name="dtNodeList"></param>
        /// <param name="parentFolder"></param>
        /// <returns></returns>
        public bool AddWorkspaceNodes(DataTable dtNodeList, FolderNode parentFolder = null)
        {
            if (dtNodeList != null)
            {
                // When the target has no collection, the nodes go into a new collection that is
                // not assigned to the target.
                ObservableCollection<BaseNode> nodeList = (parentFolder ?? rootFolderNode).nodes;
                if (nodeList == null)
                    nodeList = new ObservableCollection<BaseNode>();                

                foreach (DataRow row in dtNodeList.Rows)
                {
                    object dateCreated = row["node_creation_date"];
                    string sDateCreated = "";

                    if (dateCreated != DBNull.Value)
                    {
                        sDateCreated = Convert.ToDateTime(dateCreated).ToLocalTime().ToStringForCurrentCultureInfo();
                    }

                    string sName = row["node_name"].ToString().Trim();
                    if (sName.Length == 0)
                        sName = "<Untitled>";

                    int iID = Convert.ToInt32(row["node_id"]);
                    int? iParentID;
                    iParentID = null;
                    if (row["node_parent_id"] != DBNull.Value)
                    {
                        iParentID = Convert.ToInt32(row["node_parent_id"]);
                    }
                    int iType = Convert.ToInt16(row["node_type"]);

                    switch (iType)
                    {
                        case (int)NodeType.FOLDER:
                            FolderNode node = new FolderNode { ID = iID, ParentID = iParentID, Name = sName, DateCreated = sDateCreated };
                            nodeList.Add(node);
                            break;
                        case (int)NodeType.WORKSPACE:
                            WorkspaceNode wsNode = new WorkspaceNode { ID = iID, ParentID = iParentID, Name = sName, DateCreated = sDateCreated };
                            nodeList.Add(wsNode);
                            break;
                        case (int)NodeType.PROJECT:
                            ProjectNode projNode = new ProjectNode { ID = iID, ParentID = iParentID, Name = sName, DateCreated = sDateCreated };
                            nodeList.Add(projNode);
                            break;
                        default:
                            break;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a detached copy of wsNode carrying only its ID, name and date, with the
        /// workspace's projects, read fresh from the database, as children. wsNode is not changed.
        /// iWorkspaceID drives the query and becomes each project's ParentID.
        /// </summary>
        public WorkspaceNode GetProjectsInWorkspace(WorkspaceNode wsNode, int iWorkspaceID)
        {
            ObservableCollection<BaseNode> nodeList = new ObservableCollection<BaseNode>();
            // The copy's ParentID is not set.
            WorkspaceNode tempNode = new WorkspaceNode { ID = wsNode.ID, DateCreated = wsNode.DateCreated, Name = wsNode.Name, nodes = nodeList };

            DataTable dt = cPostGresDatabase.Instance().Workspaces_GetProjectsFromWorkspace(iWorkspaceID);
            if (dt != null && dt.Rows != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    int id = Convert.ToInt32(row["project_id"]);
                    string sName = row["name"].ToString();

                    object dateCreated = row["creation_date"];
                    string sDateCreated = "";

                    if (dateCreated != DBNull.Value)
                    {

                        sDateCreated = Convert.ToDateTime(dateCreated).ToLocalTime().ToStringForCurrentCultureInfo();
                    }

                    ProjectNode pNode = new ProjectNode { ID = id, ParentID = iWorkspaceID, Name = sName, DateCreated = sDateCreated };
                    nodeList.Add(pNode);
                }
            }

            return tempNode;
        }

        /// <summary>
        /// Same query as GetProjectsInWorkspace, returning the project nodes as a bare collection
        /// with no wrapping workspace.
        /// </summary>
        public ObservableCollection<BaseNode> GetProjectsListInWorkspace(WorkspaceNode wsNode, int iWorkspaceID)
        {
            ObservableCollection<BaseNode> nodeList = new ObservableCollection<BaseNode>();
            
            DataTable dt = cPostGresDatabase.Instance().Workspaces_GetProjectsFromWorkspace(iWorkspaceID);
            if (dt != null && dt.Rows != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    int id = Convert.ToInt32(row["project_id"]);
                    string sName = row["name"].ToString();

                    object dateCreated = row["creation_date"];
                    string sDateCreated = "";

                    if (dateCreated != DBNull.Value)
                    {

                        sDateCreated = Convert.ToDateTime(dateCreated).ToLocalTime().ToStringForCurrentCultureInfo();
                    }

                    ProjectNode pNode = new ProjectNode { ID = id, ParentID = iWorkspaceID, Name = sName, DateCreated = sDateCreated };
                    nodeList.Add(pNode);
                }
            }

            return nodeList;
        }

        
        /// <summary>
        /// Optionally wraps the reads in a transaction. It checks that the workspace exists, builds
        /// the details once through the two-argument overload, then reads members and group members
        /// again and rebuilds the details from that second read when the member table is not null.
        /// Any exception is swallowed after a rollback. The result is null when the workspace does
        /// not exist, or whatever was built before a failure.
        /// </summary>
        public static WorkspaceDetails GetWorkspaceDetails(cPostGresDatabase db, int iWorkspaceID, bool bUseTransaction = true)
        {
            WorkspaceDetails wsDetails = null;

            if (bUseTransaction)
            {
                db.BeginTransaction();
            }
            try
            {
                DataTable dt = db.Workspaces_GetWorkspace(iWorkspaceID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // First build. The later BuildWorkspaceDetails call replaces it when its
                    // member table is non-null.
                    wsDetails = GetWorkspaceDetails(iWorkspaceID, db);

                    DataTable wsUsers = db.Workspaces_GetWorkspaceDetails(iWorkspaceID, AXPlayerController.Instance(null).annotations.loggedInUser.GroupIDs);
                    DataTable wsGroupUsers = db.Workspaces_GetWorkspaceGroupDetails(iWorkspaceID);
                    if (wsUsers != null && wsUsers.Rows != null)
                    {
                        wsDetails = BuildWorkspaceDetails(iWorkspaceID, wsUsers, wsGroupUsers, db);
                    }
                }


                if (bUseTransaction)
                {
                    db.Commit();
                }
            }
            catch (Exception)
            {
                if (bUseTransaction)
                {
                    db.Rollback();
                }
            }

            return wsDetails;
        }

        /// <summary>
        /// Convenience overload that uses the shared database instance.
        /// </summary>
        public static WorkspaceDetails GetWorkspaceDetails(int iWorkspaceID, bool bUseTransaction = true)
        {
            return GetWorkspaceDetails(cPostGresDatabase.Instance(), iWorkspaceID, bUseTransaction);
        }

        /// <summary>
        /// Drops every "name =" line and, when sFilename is given, rewrites a "File =" line whose
        /// value has no directory part. Matching is done after trimming and lower-casing, and needs
        /// exactly one space before "=". Example: "Name = a\nFile = clip.mov\nFPS = 25" with
        /// sFilename "x.mov" gives "File = x.mov", a newline, then "FPS = 25". A value such as
        /// "C:\v\clip.mov" has a directory and is kept. Null input, or input with no non-empty
        /// lines, is returned unchanged.
        /// </summary>
        public static string StripNameFromAssetMetadata(string sAssetMetaData, string sFilename = null)
        {
            if (sAssetMetaData != null)
            {
                string[] lines = sAssetMetaData.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                if (lines != null && lines.Length > 0)
                {
                    StringBuilder strippedMetaData = new StringBuilder();
                    for (int lineNumber = 0; lineNumber < lines.Length; lineNumber++)
                    {
                        string lineOfMetaData = lines[lineNumber];
                        // "Name=a" or "Name  = a" do not start with "name =" and are kept.
                        if (!lineOfMetaData.Trim().ToLower().StartsWith("name ="))
                        {
                            // Path.GetDirectoryName returns an empty string for a bare file name,
                            // which is what triggers the rewrite.
                            if (lineOfMetaData.Trim().ToLower().StartsWith("file =") && sFilename != null)
                            {
                                string[] sSplit = lineOfMetaData.Split('=');
                                if (sSplit.Length > 1)
                                {
                                    string sFilepath = Path.GetDirectoryName(sSplit[1].Trim());
                                    if (string.IsNullOrEmpty(sFilepath))
                                        lineOfMetaData = "File = " + sFilename;
                                }
                            }

                            // The last kept line gets no line break. AppendLine writes
                            // Environment.NewLine, so "\n" input can come back with different
                            // breaks.
                            if (lineNumber < lines.Length - 1) { strippedMetaData.AppendLine(lineOfMetaData); } else { strippedMetaData.Append(lineOfMetaData); }
                        }
                    }
                    return strippedMetaData.ToString();
                }
            }
            return sAssetMetaData;
        }

        /// <summary>
        /// Gathers every line that starts with sProperty, ignoring case after trimming, and returns
        /// the text after its last "=". Several matches are joined with "\r\n" and numbered from 0.
        /// Example: "Codec = h264\nCodec = aac" with "codec" gives "Track 0 - h264\r\nTrack 1 -
        /// aac". No match gives an empty string.
        /// </summary>
        public static string GetPropertyFromProjectDetails(string sDetails, string sProperty)
        {
            string[] lines = sDetails.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // StartsWith is a prefix test, so "codec" also matches a line such as "CodecProfile =
            // x".
            string[] foundlines = Array.FindAll(lines, s => s.ToLower().Trim().StartsWith(sProperty.ToLower()));

            if (foundlines != null && foundlines.Length > 0)
            {
                StringBuilder fullstrippedMetaData = new StringBuilder();
                for (int lineNumber = 0; lineNumber < foundlines.Length; lineNumber++)
                {
                    if (lineNumber > 0)
                        fullstrippedMetaData.Append("\r\n");

                    // The "Track n - " prefix appears only when more than one line matched.
                    if (foundlines.Length > 1)
                        fullstrippedMetaData.Append("Track " + lineNumber + " - ");

                    // Text after the last "=" is kept, so for "A = b = c" only "c" is returned.
                    fullstrippedMetaData.Append(foundlines[lineNumber].Substring(foundlines[lineNumber].LastIndexOf('=') + 1).Trim());
                }
                return fullstrippedMetaData.ToString();
            }

            return "";
        }        

        /// <summary>
        /// Parses "&lt;number&gt; &lt;unit&gt;" with a single space and the case-sensitive units
        /// bytes, kB, MB or GB, each a power of 1024. The result is truncated to a whole number.
        /// Example: "1.5 MB" gives 1.5 × 1048576 = 1572864. Any other shape, an unknown unit, a
        /// parse failure or null input gives 0.
        /// </summary>
        public static long FileSizeToBytes(string sFileSize)
        {
            long iLength = 0;
            try
            {
                var parts = sFileSize.Split(' ');
                // A string with more than one space, such as "1 024 kB", splits into three parts
                // and gives 0.
                if (parts.Length == 2)
                {
                    try
                    {
                        switch (parts[1])
                        {
                            case "bytes":
                                iLength = (long)Convert.ToDouble(parts[0]); break;
                            case "kB":
                                iLength = (long)(Convert.ToDouble(parts[0]) * 1024); break;
                            case "MB":
                                iLength = (long)(Convert.ToDouble(parts[0]) * 1024 * 1024); break;
                            case "GB":
                                iLength = (long)(Convert.ToDouble(parts[0]) * 1024 * 1024 * 1024); break;
                        }
                    } catch (Exception) { }
                }
            }
            catch (Exception)
            {

            }

            return iLength;
        }
        /// <summary>
        /// Builds one member entry per user. Rows in dtWorkspaceUsers that name the same member
        /// have their rights ORed together. Group members from dtWorkspaceGroupUsers are added only
        /// when not already present. The workspace's own fields come from the first row of
        /// dtWorkspaceUsers, so that table must have at least one row. Member dates are shown in
        /// local time.
        /// </summary>
        static WorkspaceDetails BuildWorkspaceDetails(int iWorkspaceID, DataTable dtWorkspaceUsers, DataTable dtWorkspaceGroupUsers, cPostGresDatabase db)
        {
            ObservableCollection<WorkspaceDetails.WorkspaceUser> users = new ObservableCollection<WorkspaceDetails.WorkspaceUser>();
            IrisUser loggedInUser = AXPlayerController.Instance(null).annotations.loggedInUser;
            int iFullRights = Annotations.AllPrivileges;            

            // this query will remove duplicate users, merging rights
            for (int i = 0; i < dtWorkspaceUsers.Rows.Count; i++)
            {
                DataRow row = dtWorkspaceUsers.Rows[i];
                DateTime dtStart = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                DateTime dtEnd = IrisDB.cPostGresDatabase.GetEndDate(row["end_date"]);

                if (dtStart != DateTime.MinValue)
                {
                    dtStart = dtStart.ToLocalTime();
                }
                if (dtEnd != DateTime.MinValue)
                {
                    dtEnd = dtEnd.ToLocalTime();
                }

                int iMemberID = Convert.ToInt32(row["member_id"]);
                int iCreator = Convert.ToInt32(row["creator"]);
                bool bGroupCreatedUser = Convert.ToBoolean(row["group_created_user"]);
                int iProjectUserRights = Convert.ToInt32(row["user_rights"]);
                int iIndividualProjectUserRights = Convert.ToInt32(row["individual_rights"]);
                bool bControlledByGroup = false;

                // iRights is worked out for each row on its own, so one member's rights never pass
                // to the next row; rows of the same member are merged below.
                int iRights = 0;
                // A member row that is the logged-in user and also the creator gets AllPrivileges.
                // When the user has group IDs, a group row adds its user_rights only for the
                // logged-in user, and only while the user still belongs to that group; group rows
                // about other members give 0. Any other row uses user_rights. Example: user 7 in
                // group 3, with rows (group 3, rights 4) and (no group, rights 2), ends with 4 | 2
                // = 6.
                if (loggedInUser.ID == iCreator && iMemberID == loggedInUser.ID)
                {
                    iRights = iFullRights;
                }
                else if (row["group_id"] != DBNull.Value && loggedInUser.GroupIDs != null)
                {
                    // The logged-in user's group rows mark the entry as controlled by a group even
                    // when the user has left that group.
                    if (iRights != iFullRights)
                    {
                        if (iMemberID == loggedInUser.ID)
                        {
                            int iUserGroupID = Convert.ToInt32(row["group_id"]);
                            if (loggedInUser.GroupIDs.Contains(iUserGroupID))
                            {
                                iRights = iRights | iProjectUserRights;
                            }
                            bControlledByGroup = true;
                        }

                    }
                }
                else
                {
                    // Also used for group rows when the logged-in user has no group IDs.
                    iRights = iProjectUserRights;
                }


                string sGroupName = "";
                if (row["group_name"] != DBNull.Value)
                    sGroupName = row["group_name"].ToString();
                // Looks up an entry already built for this member, so repeated rows merge instead
                // of adding a second entry.
                var result = users.Where(s => s.workspaceUser.ID == iMemberID);
                if (result == null || result.Count() == 0)
                {
                    users.Add(new WorkspaceDetails.WorkspaceUser
                    {
                        workspaceUser = new IrisUser
                        {
                            ID = iMemberID,
                            userName = row["login"].ToString(),
                            individualRights = iIndividualProjectUserRights,
                            rights = iRights,
                            currentProjectStartDate = dtStart,
                            currentProjectEndDate = dtEnd,
                            firstName = row["first_name"].ToString(),
                            lastName = row["last_name"].ToString(),
                        },
                        groupUser = bGroupCreatedUser,
                        controlledByGroup = bControlledByGroup
                    });
                }
                else
                {
                    // Only the rights are merged. Dates, names and both group flags keep the
                    // values from the member's first row.
                    result.ElementAt(0).workspaceUser.rights = result.ElementAt(0).workspaceUser.rights | iRights;
                }
            }

            // user added to a group
            if (dtWorkspaceGroupUsers != null && dtWorkspaceGroupUsers.Rows != null)
            {
                // Users known only through a group get the group's rights, individualRights 0, and
                // both group flags set. Users already listed are skipped here, not merged.
                for (int i = 0; i < dtWorkspaceGroupUsers.Rows.Count; i++)
                {
                    DataRow row = dtWorkspaceGroupUsers.Rows[i];
                    DateTime dtStart = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                    DateTime dtEnd = IrisDB.cPostGresDatabase.GetEndDate(row["end_date"]);

                    int iMemberID = Convert.ToInt32(row["user_id"]);
                    int iUserRights = Convert.ToInt32(row["group_rights"]);

                    string sGroupName = "";
                    if (row["group_name"] != DBNull.Value)
                        sGroupName = row["group_name"].ToString();
                    // The lookup also sees users added earlier in this loop, so a user in several
                    // of these rows keeps the first one.
                    var result = users.Where(s => s.workspaceUser.ID == iMemberID);
                    if (result == null || result.Count() == 0)
                    {
                        users.Add(new WorkspaceDetails.WorkspaceUser
                        {
                            workspaceUser = new IrisUser
                            {
                                ID = iMemberID,
                                userName = row["login"].ToString(),
                                individualRights = 0,
                                rights = iUserRights,
                                currentProjectStartDate = dtStart,
                                currentProjectEndDate = dtEnd,
                                firstName = row["first_name"].ToString(),
                                lastName = row["last_name"].ToString(),
                            },
                            groupUser = true,
                            controlledByGroup = true
                        });
                    }                    
                }
            }

            // Workspace-level fields are read from the first member row. Rows[0] throws on an
            // empty table.
            DataRow rowWs = dtWorkspaceUsers.Rows[0];

            object dateCreated = rowWs["workspace_creation_date"];
            string sHourCreated = "";
            string sDateCreated = "";
            // The creation time is shown as local "MM-dd-yyyy HH:mm", while DateCreated keeps the
            // converted value and marks it as UTC.
            DateTime dateTimeCreatedUTC = Convert.ToDateTime(dateCreated);
            DateTime dateTimeLocal = dateTimeCreatedUTC.ToLocalTime();
            if (dateCreated != null)
            {
                sHourCreated = dateTimeLocal.ToString("HH:mm");
                sDateCreated = dateTimeLocal.ToString("MM-dd-yyyy");

                // ProjectIDs triggers a further query, and the settings column is parsed by
                // WorkspaceDetails.Settings.Deserialize.
                WorkspaceDetails wsDetails = new WorkspaceDetails
                {
                    WorkspaceID = iWorkspaceID,
                    Name = rowWs["WorkspaceName"].ToString(),
                    DateCreated = DateTime.SpecifyKind(dateTimeCreatedUTC, DateTimeKind.Utc),
                    CreationDate = sDateCreated + " " + sHourCreated,
                    Members = users,
                    ProjectIDs = ProjectIDsInWorkspace(iWorkspaceID, db),
                    Status = (PersonalProjectDetails.PROJECT_STATUS)Convert.ToInt16(rowWs["status"]),
                    Creator = Convert.ToInt32(rowWs["creator"]),
                    WorkspaceSettings = WorkspaceDetails.Settings.Deserialize(rowWs["settings"].ToString())
                };

                // A null template column gives a null MetadataTemplateID rather than 0.
                wsDetails.MetadataTemplateID = rowWs["metadata_template_id"] != DBNull.Value ? (int?)Convert.ToInt32(rowWs["metadata_template_id"]) : null;
                
                return wsDetails;
            }

            return null;
        }
        /// <summary>
        /// Fills CustomColumns with the custom metadata column headers, appends a ProjectNode to
        /// projectNodes for each project row, attaches custom metadata IDs and values to those
        /// nodes by project ID, and returns GetWorkspaceDetails for the workspace. Nodes are
        /// appended, not replaced, so the caller supplies the collection to fill. A null
        /// projectNodes or db returns null, and any exception is swallowed, leaving a null result.
        /// </summary>
        public static WorkspaceDetails GetWorkspaceDetailsWithProjects(int iWorkspaceID, ObservableCollection<BaseNode> projectNodes, ref List<CustomMetaDataColumns> CustomColumns, int iUserID, cPostGresDatabase db, DateTime lastUpdatedTime)
        {

            if (projectNodes == null) return null;

            AssetPackage package = new AssetPackage();
            if (db == null) return null;
            WorkspaceDetails wsDetails = null;

            try
            {
                // Get custom metadata columns
                DataTable dtCustom = db.Projects_GetCustomMetadataColumns();
                // The ref list is replaced even if the custom column query returns null, so the
                // caller always gets a fresh list once this line runs.
                CustomColumns = new List<CustomMetaDataColumns>();
                if (dtCustom != null)
                {
                    foreach (DataRow rowWs in dtCustom.Rows)
                    {
                        int iColumnID = Convert.ToInt32(rowWs["id"]);
                        string sHeader = rowWs["header"].ToString();
                        int iPosition = Convert.ToInt32(rowWs["position"]);
                        CustomColumns.Add(new CustomMetaDataColumns
                        {
                            ID = iColumnID,
                            ColumnHeader = sHeader,
                            Position = iPosition
                        });
                    }
                }

                // Rows come from a per-user query, so iUserID decides which projects are returned.
                DataTable dt = db.Workspaces_GetWorkspaceWithProjects(iWorkspaceID, iUserID);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    List<int> projIDs = new List<int>();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];
                        int iProjectID = Convert.ToInt32(row["project_id"]);
                        string sName = row["ProjectName"].ToString();

                        object dateCreated = row["project_creation_date"];

                        StringBuilder strDetails = new StringBuilder();
                        // Details starts with "Name = <name>" and a blank line, followed by the
                        // stored metadata with its own name line removed. With no asset_metadata,
                        // Details stays empty.
                        strDetails.AppendLine("Name = " + sName + "");
                        strDetails.AppendLine("");

                        string sAssetMetaData = "";
                        byte[] imgBytes = null;
                        string sFullAssetMetaData = null;
                        if (row["thumbnail"] != DBNull.Value)
                        {
                            imgBytes = (byte[])row["thumbnail"];
                        }
                        if (row["full_asset_metadata"] != DBNull.Value)
                        {
                            sFullAssetMetaData = row["full_asset_metadata"].ToString();
                        }
                        if (row["asset_metadata"] != DBNull.Value)
                        {
                            // StringBuilder to string followed by the stripped metadata. No file
                            // name is passed, so "File =" lines are kept as they are.
                            sAssetMetaData = strDetails + StripNameFromAssetMetadata(row["asset_metadata"].ToString());
                        }

                        string sDateCreated = "";

                        if (dateCreated != DBNull.Value)
                        {
                            sDateCreated = Convert.ToDateTime(dateCreated).ToLocalTime().ToStringForCurrentCultureInfo();
                        }

                        int annPosRef = Convert.ToInt16(row["annotation_position_reference"]);

                        int? iEnvProfileID;
                        iEnvProfileID = null;
                        if (row["environmentprofile_preset_id"] != DBNull.Value)
                        {
                            iEnvProfileID = Convert.ToInt32(row["environmentprofile_preset_id"]);
                        }

                        JObject qcObject = null;

                        // Text that is not valid JSON leaves qcResult null; the parse error is
                        // swallowed.
                        if (row["qc_result"] != DBNull.Value)
                        {
                            var text = row["qc_result"].ToString();
                            if (text != null)
                            {
                                try
                                {
                                    qcObject = JObject.Parse(text);
                                }
                                catch (Exception) { }

                            }
                        }

                        // The thumbnail bytes become a bitmap only when present, and Description
                        // is a short summary built from the full metadata.
                        ProjectNode pNode = new ProjectNode
                        {
                            ID = iProjectID,
                            ParentID = iWorkspaceID,
                            Name = sName,
                            DateCreated = sDateCreated,
                            Details = sAssetMetaData,
                            annotationPositionReference = (Annotations.AnnotationTimeReference)annPosRef,
                            environmentProfileID = iEnvProfileID,
                            qcResult = qcObject,
                            imgSource = imgBytes != null ? IXVELIO.Util.ImageHelper.GetBitmapFromByteArray(imgBytes) : null,
                            Description = Annotations.GenerateShortAssetMetadata(sFullAssetMetaData)
                        };

                        projectNodes.Add(pNode);
                        projIDs.Add(iProjectID);
                    }

                    // Populate the custom metadata columns 
                    DataTable dtCustomMetadata = db.Projects_GetCustomMetadata(projIDs, lastUpdatedTime);
                    // Both queries use the project IDs gathered above. The custom values are also
                    // filtered by lastUpdatedTime.
                    DataTable dtIDs = db.GetCustomMetadataIDs(projIDs);
                    if (dtCustomMetadata != null && dtIDs != null)
                    {
                        // Each metadata ID is added to its project's listCustomMetadataIDs. Every
                        // row must belong to a project in projectNodes, since the lookup result is
                        // used directly.
                        for (int i = 0; i < dtIDs.Rows.Count; i++)
                        {
                            DataRow rowWs = dtIDs.Rows[i];
                            int customMetadataID = Convert.ToInt32(rowWs["id"]);
                            int projectID = Convert.ToInt32(rowWs["project_id"]);                          

                            // FirstOrDefault takes the first node with that ID, including nodes
                            // the collection held before this call.
                            projectNodes.FirstOrDefault(x => x.ID == projectID).listCustomMetadataIDs.Add(customMetadataID); 
                        }

                        // Each custom value is attached to its project, keyed by column ID for
                        // display under the matching custom column.
                        for (int i = 0; i < dtCustomMetadata.Rows.Count; i++)
                        {
                            DataRow rowWs = dtCustomMetadata.Rows[i];
                            int customMetadataID = Convert.ToInt32(rowWs["id"]);
                            int projectID = Convert.ToInt32(rowWs["project_id"]);
                            int customMetadataColumnID = Convert.ToInt32(rowWs["custom_column_id"]);
                            string value = rowWs["value"].ToString();

                            object timeModify = rowWs["updated_time"];

                            if (timeModify != DBNull.Value)
                            {
                                DateTime _time = Convert.ToDateTime(timeModify).ToLocalTime();
                            }

                            // The same lookup rule applies: the row's project must already be in
                            // projectNodes.
                            projectNodes.FirstOrDefault(x => x.ID == projectID).listCustomMetadata.Add(new BaseNode.CustomMetadata
                            {
                                ID = customMetadataID,
                                CustomColumnID = customMetadataColumnID,
                                MetadataValue = value,
                            });


                        }
                    }
                }
                // The returned details come from a fresh read of the workspace's members.
                return GetWorkspaceDetails(iWorkspaceID, db);
            }
            catch (Exception) { }

            return wsDetails;
        }
        /// <summary>
        /// Reads members and group members without a transaction and returns null when there are no
        /// member rows. It needs a logged-in user for the group IDs.
        /// </summary>
        public static WorkspaceDetails GetWorkspaceDetails(int iWorkspaceID, cPostGresDatabase db)
        {
            WorkspaceDetails wsDetails = null;

            DataTable wsUsers = db.Workspaces_GetWorkspaceDetails(iWorkspaceID, AXPlayerController.Instance(null).annotations.loggedInUser.GroupIDs);
            DataTable wsGroupUsers = db.Workspaces_GetWorkspaceGroupDetails(iWorkspaceID);
            if (wsUsers != null && wsUsers.Rows != null && wsUsers.Rows.Count > 0)
            {
                wsDetails = BuildWorkspaceDetails(iWorkspaceID, wsUsers, wsGroupUsers, db);
            }
            return wsDetails;
        }
        /// <summary>
        /// Returns the workspace's project IDs in query order, or an empty list when the query
        /// returns null or no rows.
        /// </summary>
        public static List<int> ProjectIDsInWorkspace(int iWorkspaceID, cPostGresDatabase db)
        {
            List<int> iProjectIDs = new List<int>();

            DataTable dt = db.GetProjectsFromWorkspace(iWorkspaceID);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    iProjectIDs.Add(Convert.ToInt32(row["project_id"]));
                }
            }

            return iProjectIDs;
        }

        /// <summary>
        /// Starts from "New Project" and, for each workspace child whose name starts with it,
        /// raises the counter while that child's name equals the current candidate. It is a single
        /// pass in child order. Example: sorted children ["New Project", "New Project (2)"] move
        /// the candidate to "(2)" and then to "(3)", giving "New Project (3)".
        /// </summary>
        private string GenerateNewWorkspaceName(FolderNode parentNode)
        {
            string sName = "New Project";
            int iCount = 1;
            if (parentNode.nodes != null)
            {
                foreach (BaseNode node in parentNode.nodes)
                {
                    // Exact type test, so only workspaces are considered. Folders with the same
                    // name do not count.
                    if (node.GetType() == typeof(WorkspaceNode) && node.Name.StartsWith(sName))
                    {
                        while (node.Name == sName)
                        {
                            iCount++;
                            sName = string.Format("New Project ({0})", iCount);
                        }
                    }
                }
            }

            return sName;
        }

        /// <summary>
        /// Checks the candidate against every workspace name in the database, not just one folder,
        /// trying "New Project", then "New Project-2", "New Project-3" and so on. Example: with
        /// "New Project" and "New Project-2" taken, the result is "New Project-3".
        /// </summary>
        private string GenerateNewWorkspaceName()
        {
            DataTable dt = cPostGresDatabase.Instance().GetWorkspaces();
            string sName = "New Project";
            int iCount = 1;
            if (dt != null)
            {
                // DataTable.Select filter with the candidate in quotes. The candidate is built
                // only from the fixed prefix and a number.
                var result = dt.Select("name='" + sName + "'");
                while (result != null && result.Length > 0)
                {
                    iCount++;
                    sName = string.Format("New Project-{0}", iCount);
                    result = dt.Select("name='" + sName + "'");
                }
            }

            return sName;
        }

        /// <summary>
        /// In one transaction, it sets the folder's shared flag, shares with everyone when the
        /// first included group has ID -1, and adds every included group except -1. Returns true
        /// after commit. Any exception rolls back, logs on the dispatcher, queues the
        /// connection-open flag to false, and returns false. All four catch blocks do the same
        /// steps.
        /// </summary>
        public bool SaveSharedGroups(ObservableCollection<Groups> groups, int iFolderID, bool bShared)
        {
            bool bReturn = false;
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.BeginTransaction();
            try
            {
                db.Folders_UpdateSharedFolder(iFolderID, bShared);

                // Only groups ticked with IncludeGroup are saved, in the order of the groups
                // collection.
                List<FolderGroup> bulkGroups = groups
                    .Where(x => x.IncludeGroup == true)
                    .Select(x => x.groupDetails).ToList();

                // Only the first included group is checked for ID -1.
                if (bulkGroups.Count > 0 && bulkGroups[0].ID == -1)
                {
                    db.Folders_ShareEveryone(iFolderID);
                }

                // The -1 entry is filtered out here because it is not a real group ID.
                db.Folders_AddSharedFolders(iFolderID, bulkGroups.Where(x => x.ID != -1).ToList());
                db.Commit();
                bReturn = true;
            }
            catch (NpgsqlException ex)
            {
                // Logging waits for the dispatcher, while the flag change is queued with
                // BeginInvoke and may run after the method returns.
                db.Rollback();
                Application.Current.Dispatcher.Invoke(() => {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                });
                // Setting CurrentConnectionOpen to false on the dispatcher marks the connection as
                // closed for the UI.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }));
            }
            catch (System.IO.IOException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(() => {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                });
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }));
            }
            catch (UnrecognisedPglException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(() => {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                });
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }));
            }
            catch (Exception ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(() => {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                });
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }));
            }
            return bReturn;
        }

        /// <summary>
        /// Creates a workspace in the database under parentNode, without a transaction, and mirrors
        /// it locally. The rights row gives the user's rights, or 0 when none is returned. The node
        /// is registered in dictWorkspaces and appended to the parent, sorted only when bOrdered is
        /// set. A null sName uses the database-wide name generator.
        /// </summary>
        public WorkspaceNode CreateWorkspace(FolderNode parentNode, string sName = null, bool bOrdered = false)
        {
            int iParentID = parentNode.ID;
            string sWorkspaceName;
            if (sName == null)
            {
                // Uses the overload that checks every workspace in the database, so generated
                // names are unique across folders.
                sWorkspaceName = GenerateNewWorkspaceName();
            }
            else
            {
                sWorkspaceName = sName;
            }
            cPostGresDatabase db = cPostGresDatabase.Instance();
            // The creating user's rights, ID and group IDs go to the database, which returns the
            // new ID ("ws_id") and timestamp ("ts").
            DataRow row = db.Workspace_CreateWorkspace(axPlayerController.annotations.loggedInUser.rights, sWorkspaceName, iParentID, axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.GroupIDs);
            int iWorkspaceID = Convert.ToInt32(row["ws_id"]);
            DateTime _ts = Convert.ToDateTime(row["ts"]).ToLocalTime();
            string sHour = _ts.ToString("HH:mm");
            string sTimestamp = _ts.ToString("MM-dd-yyyy") + " " + sHour;

            List<int> types = new List<int>();
            types.Add(1);
            types.Add(5);
            // Rights are read back separately because the create call returns only the ID and
            // timestamp.
            DataRow rightsRow = db.GetWorkspaceRightsForUser(axPlayerController.annotations.loggedInUser.ID, iWorkspaceID, axPlayerController.annotations.loggedInUser.GroupIDs);
            int iRights = 0;
            if (rightsRow != null)
                iRights = Convert.ToInt32(rightsRow["project_user_rights"]);
            WorkspaceNode wsNode = CreateWorkspaceNode(iWorkspaceID, iParentID, sWorkspaceName, sTimestamp, axPlayerController.annotations.loggedInUser.ID, iRights);
            // Registered before insertion, so CheckInsertedWorkspaceNodes will not add a second
            // copy when the new row shows up in its next pass.
            AddWorkspaceToDictionary(wsNode);
            InsertNodeIntoParent(wsNode, parentNode, bOrdered);

            return wsNode;
        }

        /// <summary>
        /// Only adds an ID that is absent; an existing entry is kept and the new node is not
        /// indexed.
        /// </summary>
        public void AddWorkspaceToDictionary(WorkspaceNode wsNode)
        {
            if (!dictWorkspaces.ContainsKey(wsNode.ID))
            {
                dictWorkspaces[wsNode.ID] = wsNode;
            }
        }

        /// <summary>
        /// Only adds an ID that is absent; an existing entry is kept.
        /// </summary>
        public void AddFolderToDictionary(FolderNode fNode)
        {
            if (!dictFolders.ContainsKey(fNode.ID))
            {
                dictFolders[fNode.ID] = fNode;
            }
        }

        /// <summary>
        /// Inside one transaction, it moves the workspaces in the database, re-reads the target
        /// branch, appends each source not already under the target, and re-sorts the target.
        /// sourceNodes must hold only WorkspaceNode objects, because the foreach casts each one.
        /// Any exception rolls back the database work and is swallowed.
        /// </summary>
        public void CutPasteWorkspaceToFolder(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            List<int> types = new List<int>();
            types.Add(1);
            types.Add(5);

            db.BeginTransaction();
            try
            {
                db.Workspace_ReparentWorkspaces(sourceNodes, targetNode, axPlayerController.annotations.loggedInUser.ID);
                // This will update the workspaces that we have moved with the latest user rights
                db.Folders_GetBranch(targetNode, axPlayerController.annotations.loggedInUser.ID, types, Config.ProductInfo.LicAppTypeInString, null, null, null, true);
                if (targetNode.nodes == null)
                    targetNode.nodes = new ObservableCollection<BaseNode>();
                // A source whose ParentID already equals the target's ID is left alone, so it is
                // not added twice.
                foreach (WorkspaceNode node in sourceNodes)
                {
                    if (targetNode.ID != node.ParentID)
                    {
                        targetNode.nodes.Add(node);
                        node.ParentID = targetNode.ID;
                    }
                }
                // Sorting replaces the target's collection.
                targetNode.nodes = SortNodes(targetNode);
                db.Commit();
            }
            catch (Exception)
            {
                db.Rollback();
            }

        }

        /// <summary>
        /// Copies only sourceNodes[0] in the database, merges the returned rows into the target
        /// with bAppend true, re-sorts the target, and returns its first child after sorting. A
        /// null target works at the root. Empty or null sources do nothing and return null.
        /// </summary>
        public BaseNode CopyPasteFolder(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode)
        {
            BaseNode insertedFolder = null;
            if (sourceNodes != null && sourceNodes.Count > 0)
            {
                DataTable dtNewFolders = cPostGresDatabase.Instance().Workspaces_CopyFolder(sourceNodes[0], targetNode);
                // bAppend true keeps the existing children, and PopulateParentNode links the
                // copied rows under the target by their parent IDs.
                PopulateWorkspaceNodes(dtNewFolders, targetNode, true);
                if (targetNode == null)
                {
                    rootFolderNode.nodes = SortNodes(rootFolderNode);
                    if (rootFolderNode.nodes != null && rootFolderNode.nodes.Count > 0)
                        insertedFolder = rootFolderNode.nodes[0];
                }
                else
                {
                    // The first child after sorting is the first by ParentID, type and name, not
                    // necessarily the new copy.
                    targetNode.nodes = SortNodes(targetNode);
                    if (targetNode.nodes != null && targetNode.nodes.Count > 0)
                        insertedFolder = targetNode.nodes[0];
                }
            }
            return insertedFolder;

        }

        /// <summary>
        /// Delegates to ReparentFolders for a non-empty selection; the success flag is not passed
        /// back.
        /// </summary>
        public void CutPasteFolder(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode)
        {
            if(sourceNodes != null && sourceNodes.Count > 0)
                ReparentFolders(sourceNodes, targetNode);
        }

        /// <summary>
        /// Maps every folder in the subtree, the starting folder included, to a list of its direct
        /// children. Children are added before the parent's own entry is written. Recursion uses
        /// `is FolderNode`, so any FolderNode subclass among the children, such as a workspace,
        /// also gets its own entry. Keys are node objects, so mapping the same object again
        /// overwrites its entry.
        /// </summary>
        public void BuildNodes(FolderNode parent, Dictionary<FolderNode, List<BaseNode>> parentToChildren)
        {
            List<BaseNode> children = new List<BaseNode>();

            if (parent.nodes != null)
            {
                foreach (var node in parent.nodes)
                {
                    children.Add(node);
                    // The pattern test accepts subclasses, unlike the exact GetType checks
                    // elsewhere in the class.
                    if (node is FolderNode folder)
                        BuildNodes(folder, parentToChildren);
                }
            }
            // Map this folder → all current children (flat first‐level only)
            parentToChildren[parent] = children;
        }

        /// <summary>
        /// In one transaction, it copies the workspaces in the database into parentNode and builds
        /// a node for each returned row with rights 0. It then reads the user's real rights for the
        /// new IDs and appends each node that has a rights row to parentNode, unsorted. Returns the
        /// first node added, or null. The new nodes are not added to dictWorkspaces. An exception
        /// rolls back and is swallowed.
        /// </summary>
        public WorkspaceNode CopyPasteWorkspaceToFolder(ObservableCollection<BaseNode> sourceNodes, FolderNode parentNode, int iUserID)
        {
            WorkspaceNode newNode = null;
            cPostGresDatabase db = cPostGresDatabase.Instance();

            try
            {
                db.BeginTransaction();

                // The copy is scoped to iUserID, which the caller supplies separately from the
                // logged-in user.
                DataTable copiedWorkspaces = db.Workspace_CopyWorkspaceToFolder(sourceNodes, parentNode, iUserID);

                List<WorkspaceNode> newNodes = new List<WorkspaceNode>();
                List<int> iWorkspaceIDs = new List<int>();
                // Rows are read only when the copy returns exactly one row.
                if (copiedWorkspaces != null && copiedWorkspaces.Rows.Count == 1)
                {
                    foreach (DataRow row in copiedWorkspaces.Rows)
                    {
                        int iWorkspaceID = Convert.ToInt32(row["ws_id"]);
                        string sWorkspaceName = row["ws_name"].ToString();
                        string sTimestamp = row["ws_creation_date"].ToString();
                        int iCreatorID = Convert.ToInt32(row["creator"]);

                        WorkspaceNode wsNode = CreateWorkspaceNode(iWorkspaceID, parentNode.ID, sWorkspaceName, sTimestamp, iCreatorID, 0);
                        newNodes.Add(wsNode);
                        iWorkspaceIDs.Add(iWorkspaceID);
                    }
                }

                if (newNodes.Count > 0)
                {
                    // update the user rights
                    DataTable dt = db.GetWorkspaceRightsForUser(axPlayerController.annotations.loggedInUser.ID, iWorkspaceIDs, axPlayerController.annotations.loggedInUser.GroupIDs);
                    // Only nodes that get a rights row are inserted; the others are dropped.
                    foreach (DataRow row in dt.Rows)
                    {
                        int iWorkspaceID = Convert.ToInt32(row["workspace_id"]);
                        int iRights = Convert.ToInt32(row["project_user_rights"]);

                        WorkspaceNode result = newNodes.SingleOrDefault(x => x.ID == iWorkspaceID);
                        if (result != null)
                        {
                            result.CurrentUserRights = Annotations.GetRightsInfo(iRights);

                            // Appended without sorting, because bOrdered is left at false.
                            InsertNodeIntoParent(result, parentNode);

                            if (newNode == null)
                                newNode = result;
                        }

                        
                    }
                }


                db.Commit();
            }
            catch (Exception)
            {
                db.Rollback();
            }

            return newNode;

        }

        /// <summary>
        /// Copies the workspaces in the database and renames every copy to sNewName, inside one
        /// transaction. The local tree is not changed. An exception rolls back and is swallowed.
        /// </summary>
        public void CopyPasteWorkspaceToFolder(ObservableCollection<BaseNode> sourceNodes, FolderNode parentNode, string sNewName, int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                db.BeginTransaction();

                DataTable copiedWorkspaces = db.Workspace_CopyWorkspaceToFolder(sourceNodes, parentNode, iUserID);

                // Renaming happens only when the copy returns exactly one row with a non-null
                // ws_id.
                if (copiedWorkspaces != null && copiedWorkspaces.Rows.Count == 1 && copiedWorkspaces.Rows[0]["ws_id"] != DBNull.Value)
                {
                    int iParentID = parentNode.ID;

                    // ws_id is read as text and can hold several IDs separated by commas.
                    string sWorkspaceIDs = copiedWorkspaces.Rows[0]["ws_id"].ToString();
                    string[] wsIDs = sWorkspaceIDs.Split(',');
                    // The full ws_id text goes to Workspaces_GetWorkspaces, and every workspace it
                    // returns is renamed.
                    DataTable dtWSList = db.Workspaces_GetWorkspaces(copiedWorkspaces.Rows[0]["ws_id"].ToString());
                    if (dtWSList != null)
                    {
                        foreach (DataRow wsRow in dtWSList.Rows)
                        {
                            int iWorkspaceID = Convert.ToInt32(wsRow["workspace_id"]);

                            db.Workspace_RenameWorkspace(iWorkspaceID, sNewName);
                        }
                    }

                }

                db.Commit();
            }
            catch (Exception)
            {
                db.Rollback();
            }
        }

        /// <summary>
        /// Renames in the database only. The local node's name is left for the caller, or for
        /// CheckUpdatedWorkspaceNodes, to update.
        /// </summary>
        public void RenameWorkspace(WorkspaceDetails wsDetails, string sName)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Workspace_RenameWorkspace(wsDetails.WorkspaceID, sName);
        }

        /// <summary>
        /// True when a sibling that is not exactly a workspace, other than folderNode itself,
        /// already has the same name, compared case-sensitively. Example: renaming folder 5 to
        /// "Docs" when sibling 8 is "Docs" gives true. Folder 5's own name is ignored.
        /// </summary>
        public bool NewFolderNameExists(FolderNode folderNode, string sFolderName, FolderNode parentNode)
        {
            bool bFound = false;
            if (parentNode.nodes != null)
            {
                for (int i = 0; i < parentNode.nodes.Count && !bFound; i++)
                {
                    BaseNode node = parentNode.nodes[i];
                    if (node.GetType() != typeof(WorkspaceNode))
                    {
                        // Excluding the node's own ID lets an unchanged name pass on rename.
                        if (node.ID != folderNode.ID && node.Name == sFolderName)
                        {
                            bFound = true;
                        }
                    }
                }
            }

            return bFound;
        }

        /// <summary>
        /// Folder counterpart of the per-parent workspace generator, considering non-workspace
        /// children and writing "New Folder (n)". Example: ["New Folder", "New Folder (2)"] gives
        /// "New Folder (3)".
        /// </summary>
        private string GenerateNewFolderName(FolderNode parentNode)
        {
            string sName = "New Folder";
            int iCount = 1;
            if (parentNode.nodes != null)
            {
                foreach (BaseNode node in parentNode.nodes)
                {
                    if (node.GetType() != typeof(WorkspaceNode) && node.Name.StartsWith(sName))
                    {
                        // The counter only moves while this child's name equals the current
                        // candidate, so a single pass in child order decides the result.
                        while (node.Name == sName)
                        {
                            iCount++;
                            sName = string.Format("New Folder ({0})", iCount);
                        }
                    }
                }
            }

            return sName;
        }

        /// <summary>
        /// Inserts the folder in the database with a UTC "MM-dd-yyyy HH:mm:ss" timestamp, registers
        /// it in dictFolders, and appends it unsorted to parentNode. A null sName gets a name that
        /// is free among parentNode's children.
        /// </summary>
        public FolderNode CreateFolder(FolderNode parentNode, string sName = null)
        {
            int iParentID = parentNode.ID;
            cPostGresDatabase db = cPostGresDatabase.Instance();
            // The node's DateCreated keeps only the UTC date part, while the database gets date
            // and time.
            DateTime timestamp = DateTime.Now.ToUniversalTime();
            string sHour = timestamp.ToString("HH:mm:ss");
            string sDate = timestamp.ToString("MM-dd-yyyy");
            string sTimestamp = sDate + " " + sHour;
            string sFolderName;
            if (sName == null)
            {
                sFolderName = GenerateNewFolderName(parentNode);
            }
            else
            {
                sFolderName = sName;
            }

            int iNewFolderID = db.Workspace_InsertFolder(sFolderName, sTimestamp, iParentID, axPlayerController.annotations.loggedInUser.ID);
            // The database's new folder ID becomes the node's ID and the dictionary key.
            FolderNode fNode = CreateFolderNode(iNewFolderID, iParentID, sFolderName, sDate, axPlayerController.annotations.loggedInUser.ID);
            if (!dictFolders.ContainsKey(iNewFolderID))
            {
                dictFolders[iNewFolderID] = fNode;
            }
            // Appended without sorting, because bOrdered defaults to false.
            InsertNodeIntoParent(fNode, parentNode);

            return fNode;
        }

        /// <summary>
        /// Inserts a project through the annotations layer without touching the tree, and does
        /// nothing for null assets. The full openFilePath becomes the project name, and false is
        /// passed for the change-project flag.
        /// </summary>
        public void CreateProjectInDBOnly(WorkspaceNode parentNode, AssetPackage assets)
        {
            int iParentID = parentNode.ID;
            string sProjectName = "untitled";
            if (assets != null)
            {
                sProjectName = assets.openFilePath;
                axPlayerController.annotations.InsertProjectBasedOnAssetsIntoWorkspace(sProjectName, assets, iParentID, false);
            }
        }

        /// <summary>
        /// Returns null for a null parent or null assets. Otherwise it inserts the project through
        /// the annotations layer, builds a node with the TIMECODE time reference, and appends it to
        /// the workspace.
        /// </summary>
        public ProjectNode CreateProject(WorkspaceNode parentNode, AssetPackage assets, bool bChangeProject = true)
        {
            if (parentNode == null)
                return null;

            int iParentID = parentNode.ID;
            cPostGresDatabase db = cPostGresDatabase.Instance();
            DateTime timestamp = DateTime.Now.ToUniversalTime();
            string sHour = timestamp.ToString("HH:mm:ss");
            string sDate = timestamp.ToString("MM-dd-yyyy");
            string sTimestamp = sDate + " " + sHour;

            string sProjectName = "untitled";
            if (assets != null)
            {

                // Only the file name part of openFilePath becomes the project name, unlike
                // CreateProjectInDBOnly, which keeps the full path.
                sProjectName = Path.GetFileName(assets.openFilePath);
                int iNewProjectID = axPlayerController.annotations.InsertProjectBasedOnAssetsIntoWorkspace(sProjectName, assets, iParentID, bChangeProject);
                // DateCreated is the UTC date in "MM-dd-yyyy" form.
                ProjectNode fNode = CreateProjectNode(iNewProjectID, iParentID, sProjectName, sDate, Annotations.AnnotationTimeReference.TIMECODE);
                InsertNodeIntoParent(fNode, parentNode);
                return fNode;
            }

            return null;

        }
        /// <summary>
        /// Renames in the database only; the node's Name is not changed here.
        /// </summary>
        public void RenameProject(ProjectNode projectNode, string sNewName)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Projects_RenameProject(projectNode.ID, sNewName);
        }

        /// <summary>
        /// Database-only update. bUserEdited is passed straight to the database call.
        /// </summary>
        public void UpdateProjectDescription(ProjectNode projectNode, string sDescription, bool bUserEdited = false)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Projects_UpdateProjectDescription(projectNode.ID, sDescription, bUserEdited);
        }

        /// <summary>
        /// Database-only delete; the node stays in the tree.
        /// </summary>
        public void DeleteProject(ProjectNode projectNode)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Projects_DeleteProject(projectNode.ID);            
        }

        /// <summary>
        /// Deletes the projects in the database, then removes each one from wsNode's collection,
        /// which must not be null. Returns the table the database call produced.
        /// </summary>
        public DataTable DeleteProjects(ObservableCollection<BaseNode> sourceNodes, WorkspaceNode wsNode)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            DataTable dt = db.Projects_DeleteProjects(sourceNodes);

            foreach (BaseNode node in sourceNodes)
            {
                wsNode.nodes.Remove(node);
            }

            return dt;
        }

        /// <summary>
        /// The database move comes first, then the local move through ReparentNode, which re-sorts
        /// the target.
        /// </summary>
        public void ReparentFolder(BaseNode sourceNode, FolderNode targetNode, int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Workspace_ReparentFolder(sourceNode.ID, targetNode.ID, iUserID);
            ReparentNode(sourceNode, targetNode);
        }

        /// <summary>
        /// Returns true when the move must be refused. Beyond the parent and ancestor tests, it
        /// also refuses a folder dropped onto itself and any source that already sits directly in
        /// the target.
        /// </summary>
        private bool CircularDependency(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode)
        {
            bool bReturn = false;
            FolderNode parentNode = FindFolderNodeByIDFromDict(targetNode.ParentID);

            // A target with no resolvable parent is always refused, and so is a move into a target
            // below a folder that is itself being moved.
            if (parentNode == null || sourceNodes.Contains(parentNode) || getNodeParents(targetNode).Any(p => sourceNodes.Contains(p)))
                bReturn = true;
            else
            {
                // A source folder with the target's ID means a move into itself.
                for (int iIndex = 0; iIndex < sourceNodes.Count && !bReturn; iIndex++)
                {
                    if (sourceNodes[iIndex].GetType() == typeof(FolderNode) && sourceNodes[iIndex].ID == targetNode.ID)
                    {
                        bReturn = true;
                    }
                }
            }
            if (bReturn) return bReturn;

            // Dropping onto the current parent is refused as well, so the move reports false
            // instead of doing nothing.
            if (sourceNodes.FirstOrDefault(x => x.ParentID == targetNode.ID) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Exact, case-sensitive name test against children that are not exactly workspaces.
        /// </summary>
        private bool FolderNameExistsInParent(string sFolderName, FolderNode parentNode)
        {
            if (parentNode.nodes != null)
            {
                foreach (BaseNode node in parentNode.nodes)
                {
                    if (node.GetType() != typeof(WorkspaceNode) && node.Name == sFolderName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves folders under targetNode after the circularity test. The local tree is changed
        /// first: each source not already in the target leaves its current parent, and FolderNode
        /// sources are inserted in sorted order. Then the database is updated. Database errors are
        /// swallowed, so the result is true whenever the test passes.
        /// </summary>
        public bool ReparentFolders(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode)
        {
            if (CircularDependency(sourceNodes, targetNode))
                return false;

            // local tree
            cPostGresDatabase db = cPostGresDatabase.Instance();
            // No dispatcher is used here, so the caller's thread must own the collections.
            foreach (BaseNode node in sourceNodes)
            {
                // Skips sources that already sit in the target's collection.
                if (targetNode.nodes == null || !targetNode.nodes.Contains(node))
                {

                    FolderNode parentNode = FindFolderNodeByIDFromDict(node.ParentID);
                    if (parentNode != null && parentNode.nodes != null)
                    {
                        // A source whose parent is not in dictFolders stays where it is.
                        parentNode.nodes.Remove(node);

                        if (node as FolderNode != null)
                        {
                            if (targetNode.nodes == null)
                                targetNode.nodes = new ObservableCollection<BaseNode>();
                            (node as FolderNode).ParentID = targetNode.ID;
                            InsertFolderNodeInCorrectOrder(targetNode.nodes, (node as FolderNode));
                        }
                    }
                }
            }

            // The database call comes after the local move, and its exceptions are swallowed.
            try
            {
                List<int> types = new List<int>();
                types.Add(1);
                types.Add(5);
                db.Workspace_ReparentFolders(sourceNodes, targetNode, types);
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// The database move comes first, then the local move through ReparentNode.
        /// </summary>
        public void ReparentWorkspace(BaseNode sourceNode, FolderNode targetNode, int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Workspace_ReparentWorkspace(sourceNode.ID, targetNode.ID, iUserID);
            ReparentNode(sourceNode, targetNode);
        }

        /// <summary>
        /// Collects, in pre-order, the IDs of expanded folders from targetNode down, descending
        /// only into exact FolderNode children.
        /// </summary>
        private void GetExpandedFolders(FolderNode targetNode, List<int> folderIDs)
        {
            if (targetNode.Expanded)
            {
                folderIDs.Add(targetNode.ID);
            }

            if(targetNode.nodes != null)
            {
                foreach (BaseNode node in targetNode.nodes)
                {
                    if (node.GetType() == typeof(FolderNode))
                        GetExpandedFolders(node as FolderNode, folderIDs);
                }
            }
        }

        /// <summary>
        /// Collects the IDs of selected nodes from targetNode down, starting with targetNode
        /// itself.
        /// </summary>
        private void GetSelectedNodes(FolderNode targetNode, List<int> nodeIDs)
        {
            if (targetNode.Selected)
            {
                nodeIDs.Add(targetNode.ID);
            }

            if (targetNode.nodes != null)
            {
                foreach (BaseNode node in targetNode.nodes)
                {
                    GetSelectedNodes(node as FolderNode, nodeIDs);
                }
            }
        }

        /// <summary>
        /// Moves workspaces under targetNode after the circularity test. Each source leaves its
        /// current parent, found through dictFolders, and WorkspaceNode sources are inserted in
        /// sorted order on the dispatcher. The database is updated last, with its errors swallowed,
        /// so the result is true whenever the test passes.
        /// </summary>
        public bool ReparentWorkspaces(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode, int iUserID)
        {
            // local tree
            cPostGresDatabase db = cPostGresDatabase.Instance();

            if (CircularDependency(sourceNodes, targetNode))
                return false;

            // A source whose parent is not registered stays where it is, but the database call
            // below still includes it.
            foreach (BaseNode node in sourceNodes)
            {
                FolderNode parentNode = FindFolderNodeByIDFromDict(node.ParentID);
                if (parentNode != null && parentNode.nodes != null)
                {
                    parentNode.nodes.Remove(node);

                    if (node as WorkspaceNode != null)
                    {
                        if (targetNode.nodes == null)
                            targetNode.nodes = new ObservableCollection<BaseNode>();
                        (node as WorkspaceNode).ParentID = targetNode.ID;
                        // The insert helper dispatches the insert itself.
                        InsertWorkspaceNodeInCorrectOrder(targetNode.nodes, (node as WorkspaceNode));
                    }
                }
            }
            // Any exception from the database move is swallowed.
            try
            {
                db.Workspace_ReparentWorkspaces(sourceNodes, targetNode, iUserID);
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Moves the project in the database and removes it from the given collection. The target
        /// workspace's children are not updated here.
        /// </summary>
        public void ReparentProject(ProjectNode sourceNode, WorkspaceNode targetNode, ObservableCollection<BaseNode> nodes)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Workspace_ReparentProject(sourceNode.ID, targetNode.ID);
            nodes.Remove(sourceNode);
        }

        /// <summary>
        /// Same as ReparentProject for several projects, with one database call.
        /// </summary>
        public void ReparentProjects(ObservableCollection<BaseNode> sourceNodes, WorkspaceNode targetNode, ObservableCollection<BaseNode> nodes, int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Workspace_ReparentProjects(sourceNodes, targetNode, iUserID);

            foreach (BaseNode node in sourceNodes)
            {
                nodes.Remove(node);
            }
        }

        /// <summary>
        /// Copies in the database only and returns the string the database call produces, or null
        /// when either argument is null.
        /// </summary>
        public string CopyPasteProjectsToNewWorkspace(ObservableCollection<BaseNode> sourceNodes, WorkspaceNode targetNode)
        {
            if (sourceNodes != null && targetNode != null)
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                return db.Projects_CopyProjectsToWorkspace(sourceNodes, targetNode.ID);                
            }

            return null;
        }

        /// <summary>
        /// Moves the projects in the database, then adds every source not already under targetNode
        /// to wsNode's collection, sets its ParentID to targetNode's ID, and re-sorts wsNode.
        /// Returns the source IDs joined with commas, for example "4,9" for projects 4 and 9. A
        /// null argument returns null before any database call.
        /// </summary>
        public string CutPasteProjectsToNewWorkspace(ObservableCollection<BaseNode> sourceNodes, WorkspaceNode targetNode, WorkspaceNode wsNode, int iUserID)
        {
            if (sourceNodes == null || targetNode == null || wsNode == null) return null;

            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.Workspace_ReparentProjects(sourceNodes, targetNode, iUserID);

            if (wsNode.nodes == null)
                wsNode.nodes = new ObservableCollection<BaseNode>();
            foreach (BaseNode sourceNode in sourceNodes)
            {
                
                // Sources already parented to the target are not added again.
                if (targetNode.ID != sourceNode.ParentID)
                {
                    wsNode.nodes.Add(sourceNode);
                    sourceNode.ParentID = targetNode.ID;
                }
            }
            wsNode.nodes = SortNodes(wsNode);

            // The IDs keep the order of sourceNodes.
            return sourceNodes.Select(x => x.ID.ToString()).sJoin(',');            
        }

        /// <summary>
        /// Finds the current parent by walking the tree, falling back to the root. It removes the
        /// node, appends it to the target and sets its ParentID, then re-sorts the target.
        /// </summary>
        public void ReparentNode(BaseNode sourceNode, FolderNode targetNode)
        {
            // Uses the tree-walk lookup, not dictFolders, so folders that are not registered are
            // still found.
            FolderNode parentNode = FindFolderNodeByID(sourceNode.ParentID);
            if (parentNode == null)
                parentNode = rootFolderNode;
            parentNode.nodes.Remove(sourceNode);

            InsertNodeIntoParent(sourceNode, targetNode);
            targetNode.nodes = SortNodes(targetNode);
        }

        /// <summary>
        /// Uses the first source's parent for every source, so all sources are expected to share
        /// that parent.
        /// </summary>
        public void ReparentNodes(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode)
        {
            // Returns null for an unknown parent, and the root is used instead.
            FolderNode parentNode = FindFolderNodeByID(sourceNodes[0].ParentID);
            if (parentNode == null)
                parentNode = rootFolderNode;
            foreach (BaseNode node in sourceNodes)
            {
                parentNode.nodes.Remove(node);

                InsertNodeIntoParent(node, targetNode);
                // The target is re-sorted after each insert, and its collection is replaced each
                // time.
                targetNode.nodes = SortNodes(targetNode);
            }
            
        }

        /// <summary>
        /// Database check only, passing iWorkspaceID along with the name.
        /// </summary>
        public bool WorkspaceNameExists(int iWorkspaceID, string sWorkspaceName)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            return db.Workspaces_WorkspaceNameExists(iWorkspaceID, sWorkspaceName);
        }

        /// <summary>
        /// Database pass-through. The ObservableCollection overload is chosen at compile time when
        /// the argument has that static type.
        /// </summary>
        public bool WorkspaceOwnedByUser(ObservableCollection<WorkspaceNode> nodes, int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            return db.Workspaces_WorkspaceOwnedByUser(nodes, iUserID);
        }

        /// <summary>
        /// Same check for any sequence of workspace nodes.
        /// </summary>
        public bool WorkspaceOwnedByUser(IEnumerable<WorkspaceNode> nodes, int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            return db.Workspaces_WorkspaceOwnedByUser(nodes, iUserID);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. rootFolderNode is the only property in this
        /// class that calls it.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
