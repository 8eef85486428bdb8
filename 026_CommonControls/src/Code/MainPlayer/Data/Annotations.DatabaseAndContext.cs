/*
 * Loads the user's folder and workspace tree from a PostgreSQL database, writes messages, data
 * detections and edited annotation times, and holds change-notifying state for the current
 * workspace, project and login. Database access goes either through the lazily built dbHelper or
 * through the cPostGresDatabase singleton. The message edit and delete helpers catch every
 * exception, report it in a result object and clear CurrentConnectionOpen. Errors are logged on
 * the UI thread through a synchronous Application.Current.Dispatcher.Invoke. Property setters
 * raise OnPropertyChanged only when the value changes, and some also notify computed properties
 * that depend on them.
 */
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments;
using CommonControls.resources;
using CommonControls.Themes;
using DatabaseCOM;
using IrisDB;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Web.Util;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using Ionic.Zip;
using IrisLicenseGenerator;
using static CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using static IXVELIO.Util.VideoMaths;
using Path = System.IO.Path;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : IXVELIO.Object.ObjectWithNotifyChanges
    {
        /// <summary>
        /// Returns the folders and workspaces the user can reach through the given groups, all from
        /// one database query. Each row becomes an IANodeDetails. The nodes are then linked into
        /// folder child collections, and a tree pass can add the same node object to the working
        /// list more than once. The final result is rebuilt from dictionaries keyed by ID, which
        /// collapse those repeats, with folders first and then workspaces. A null query result
        /// counts as success with an empty list.
        /// </summary>
        public WorkspaceDetails.IAWorkspacesResults GetIAWorkspaces(cPostGresDatabase db, int iUserID, List<int> GroupIDs, int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, string[] sSearchWorkspaceNames = null, int? iSearchOperator = null, DateTime? last_updated_check = null)
        {
            // Created before the try block so that every catch can set fields on the workspaces
            // object.
            WorkspaceDetails.IAWorkspacesResults iaWorkspacesResult = new WorkspaceDetails.IAWorkspacesResults();
            iaWorkspacesResult.workspaces = new WorkspaceDetails.IAWorkspaces();

            try
            {
                // Maps a parent folder ID to the nodes that name it in parent_folder_id. The tree
                // pass below treats a parent ID of -1 as top level.
                Dictionary<int, ObservableCollection<WorkspaceDetails.IANodeDetails>> folderChildren = new Dictionary<int, ObservableCollection<WorkspaceDetails.IANodeDetails>>();
                // Folders keyed by their own ID. They receive child collections and are used to
                // walk up through ancestors.
                Dictionary<int, WorkspaceDetails.IANodeDetails> folders = new Dictionary<int, WorkspaceDetails.IANodeDetails>();
                // Receives every node once in the row loop; the tree pass can append the same
                // nodes again.
                ObservableCollection<WorkspaceDetails.IANodeDetails> list = new ObservableCollection<WorkspaceDetails.IANodeDetails>();

                // Only these two node types are requested from the database.
                var workspaceTypes = new List<int>()
                {
                   (int)WorkspaceTree.NodeType.WORKSPACE,
                   (int)WorkspaceTree.NodeType.FOLDER
                };

                // Each row read below supplies the workspace ID, type, name, creation date,
                // parent, creator, a user_rights integer, a full_count and an optional
                // matched-projects column.
                var iaWorkspaces = db.GetWorkspacesAndParentsBasedOnGroupIDs(
                      AllPrivileges, iUserID, GroupIDs, workspaceTypes, sSearchWorkspaceNames, iSearchOperator, null,
                      null, bSortCreationdate, true, last_updated_check);

                if (iaWorkspaces != null)
                {
                    // full_count is copied from every row, so the value kept is the last row's. It
                    // stays 0 when the table has no rows.
                    var totalItems = 0;

                    foreach (DataRow dataRow in iaWorkspaces.Rows)
                    {
                        totalItems = Convert.ToInt32(dataRow["full_count"]);

                        WorkspaceDetails.IANodeDetails node = new WorkspaceDetails.IANodeDetails();
                        node.ID = Convert.ToInt32(dataRow["workspace_id"]);
                        node.type = (WorkspaceTree.NodeType)Convert.ToInt32(dataRow["type"]);
                        // The key prefixes the ID with the node kind, so a folder and a workspace
                        // with the same numeric ID stay distinct: folder 12 gets "f12" and
                        // workspace 12 gets "p12". A row of any other type keeps Key and header
                        // unset.
                        if (node.type == WorkspaceTree.NodeType.FOLDER)
                        {
                            node.Key = "f" + node.ID;
                            node.sharedFolder = Convert.ToBoolean(dataRow["shared_folder"]);
                            if (node.sharedFolder)
                            {
                                node.header = "folderShared";
                            }
                            else
                            {
                                node.header = "folder";
                            }
                        }
                        else if (node.type == WorkspaceTree.NodeType.WORKSPACE)
                        {
                            node.header = "project";
                            node.Key = "p" + node.ID;
                        }
                        node.Name = dataRow["name"].ToString();

                        var rawCreationDate = dataRow["creation_date"];
                        // SpecifyKind only labels the value as UTC. The clock time read from the
                        // database is not shifted.
                        node.DateCreated = DateTime.SpecifyKind(Convert.ToDateTime(rawCreationDate), DateTimeKind.Utc);

                        node.ParentID = Convert.ToInt32(dataRow["parent_folder_id"]);
                        node.CreatorID = Convert.ToInt32(dataRow["creator"]);

                        // The user_rights integer is decoded once by GetRights, and the flags are
                        // copied one by one into CurrentUserRights below. A flag added to
                        // ProjectRightsResults is not carried over unless a line is added here
                        // too.
                        ProjectRightsResults projectTypes =
                           GetRights(Convert.ToInt32(dataRow["user_rights"]));
                        node.containingProjectIDs = null;

                        // containingProjectIDs stays null when the column is NULL or when its
                        // value fails the as-cast to IEnumerable<int>. An int[] passes the cast;
                        // any other shape is silently ignored.
                        if (dataRow["get_matched_projects_by_name"] != DBNull.Value)
                        {
                            IEnumerable<int> enumerable = dataRow["get_matched_projects_by_name"] as IEnumerable<int>;

                            if (enumerable != null)
                            {
                                node.containingProjectIDs = enumerable.ToList<int>();
                            }
                        }

                        node.CurrentUserRights.ManageProjectUsersAndGroups = projectTypes.ManageProjectUsersAndGroups;
                        node.CurrentUserRights.CreateProjects = projectTypes.CreateProjects;
                        node.CurrentUserRights.MessageBoard = projectTypes.MessageBoard;
                        node.CurrentUserRights.AnnotationMessages = projectTypes.AnnotationMessages;
                        node.CurrentUserRights.AnnotationDrawings = projectTypes.AnnotationDrawings;
                        node.CurrentUserRights.DeleteMessages = projectTypes.DeleteMessages;
                        node.CurrentUserRights.AddAttachments = projectTypes.AddAttachments;
                        node.CurrentUserRights.ImportSegmentData = projectTypes.ImportSegmentData;
                        node.CurrentUserRights.EditProjects = projectTypes.EditProjects;
                        node.CurrentUserRights.DeleteProjects = projectTypes.DeleteProjects;
                        node.CurrentUserRights.RenameProjects = projectTypes.RenameProjects;
                        node.CurrentUserRights.SetQCResult = projectTypes.SetQCResult;
                        node.CurrentUserRights.EditImageOrTextOverlay = projectTypes.EditImageOrTextOverlay;

                        var parentID = Convert.ToInt32(dataRow["parent_folder_id"]);

                        // setting up of the tree
                        if (!folderChildren.ContainsKey(parentID))
                        {
                            folderChildren[parentID] = new ObservableCollection<WorkspaceDetails.IANodeDetails>();
                        }

                        // Every node is filed under its parent's ID, including nodes whose parent
                        // is not among the returned rows.
                        folderChildren[parentID].Add(node);

                        if (node.type == WorkspaceTree.NodeType.FOLDER)
                        {
                            // Only folders can become parents that receive children in the pass
                            // below.
                            folders[node.ID] = node;
                        }

                        // Each node is added here once; the pass below may add the same object
                        // again.
                        list.Add(node);
                    }

                    if (folderChildren != null)
                    {
                        // Handles each parent ID in one of three ways. For -1, its children are
                        // appended to list again. For a returned folder, the folder gets its child
                        // collection and is re-added only when its topmost returned ancestor's
                        // parent is not -1. For any other ID, its children are appended again.
                        foreach (int id in folderChildren.Keys)
                        {
                            if (id == -1)
                            {
                                // Always true, because the loop iterates folderChildren's own
                                // keys.
                                if (folderChildren.ContainsKey(id))
                                {
                                    foreach (WorkspaceDetails.IANodeDetails child in folderChildren[id])
                                    {
                                        list.Add(child);
                                    }
                                }

                                continue;
                            }

                            if (folders.ContainsKey(id))
                            {
                                var folder = folders[id];
                                // The child collection is shared by reference, so nodes in it are
                                // the same objects that sit in list.
                                folder.children = folderChildren[id];

                                var parentId = folder.ParentID;

                                // Walks up through returned folders and stops at the first parent
                                // ID that is not a returned folder. Example: folder 5 is under 3
                                // and 3 is under -1, so parentId goes 3, then -1, and folder 5 is
                                // not re-added. If 3 were under an unreturned folder 9, the walk
                                // would stop at 9 and folder 5 would be added.
                                while (folders.ContainsKey(parentId))
                                {
                                    // we're a sub child of another folder so find that instead
                                    parentId = folders[parentId].ParentID;
                                }

                                if (parentId != -1)
                                {
                                    list.Add(folder);
                                }
                            }
                            else if (folderChildren.ContainsKey(id))
                            {
                                // The parent is not among the returned folders, so these children
                                // are appended again as they stand.
                                foreach (var child in folderChildren[id])
                                {
                                    list.Add(child);
                                }
                            }
                        }
                    }

                    // Splits list by type. Folders go into both returnlist and folderList;
                    // workspaces go only into workspaceList.
                    ObservableCollection<WorkspaceDetails.IANodeDetails> returnlist =
                       new ObservableCollection<WorkspaceDetails.IANodeDetails>();

                    Dictionary<int, WorkspaceDetails.IANodeDetails> folderList =
                       new Dictionary<int, WorkspaceDetails.IANodeDetails>();

                    Dictionary<int, WorkspaceDetails.IANodeDetails> workspaceList =
                       new Dictionary<int, WorkspaceDetails.IANodeDetails>();

                    // Keying by ID collapses repeated adds. Repeats are the same object, so the
                    // stored node does not change.
                    foreach (WorkspaceDetails.IANodeDetails node in list)
                    {
                        switch (node.type)
                        {
                            case WorkspaceTree.NodeType.FOLDER:

                                returnlist.Add(node);
                                folderList[node.ID] = node;
                                break;

                            case WorkspaceTree.NodeType.WORKSPACE:

                                workspaceList[node.ID] = node;
                                break;
                        }
                    }

                    // The helpers receive returnlist together with the dictionaries. The response
                    // is built from folderList and workspaceList alone, so returnlist reaches it
                    // only through whatever the helpers do to those dictionaries.
                    WorkspaceDetails.RemoveFoldersThatAreChildrenOfFolder(returnlist, folderList);
                    WorkspaceDetails.RemoveWorkspacesThatAreChildrenOfFolder(returnlist, workspaceList);

                    ObservableCollection<WorkspaceDetails.IANodeDetails> filteredResults = new ObservableCollection<WorkspaceDetails.IANodeDetails>();

                    if (folderList != null)
                    {
                        // Folders are added before workspaces, so the response lists all folders
                        // first.
                        folderList.Values.ToList().ForEach(item =>
                         {
                             filteredResults.Add(item);
                         });
                    }

                    if (workspaceList != null)
                    {
                        workspaceList.Values.ToList().ForEach(item =>
                         {
                             filteredResults.Add(item);
                         });
                    }

                    iaWorkspacesResult.workspaces.workspaces = filteredResults;
                    // totalItems is the database's full_count, not the number of nodes in the
                    // response.
                    iaWorkspacesResult.workspaces.totalItems = totalItems;
                    iaWorkspacesResult.success = true;
                }
                else
                {
                    // With no table, the still-empty list is returned as a successful, empty
                    // result.
                    iaWorkspacesResult.workspaces.workspaces = list;
                    iaWorkspacesResult.workspaces.totalItems = 0;
                    iaWorkspacesResult.success = true;
                }
            }
            catch (NpgsqlException e)
            {
                // Every catch logs on the UI thread and returns success false with a null
                // workspace collection and the localised failure text. The catches differ only by
                // exception type, and the last one covers everything else.
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                iaWorkspacesResult.workspaces.workspaces = null;
                iaWorkspacesResult.success = false;
                iaWorkspacesResult.errorMessage = Strings.FailedToGetWorkspacesFromDatabase;
            }
            catch (IOException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                iaWorkspacesResult.workspaces.workspaces = null;
                iaWorkspacesResult.success = false;
                iaWorkspacesResult.errorMessage = Strings.FailedToGetWorkspacesFromDatabase;
            }
            catch (UnrecognisedPglException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                iaWorkspacesResult.workspaces.workspaces = null;
                iaWorkspacesResult.success = false;
                iaWorkspacesResult.errorMessage = Strings.FailedToGetWorkspacesFromDatabase;
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                iaWorkspacesResult.workspaces.workspaces = null;
                iaWorkspacesResult.success = false;
                iaWorkspacesResult.errorMessage = Strings.FailedToGetWorkspacesFromDatabase;
            }

            return iaWorkspacesResult;
        }

        /// <summary>
        /// Stores the whole DataDetection object as JSON against the annotation. Nothing is written
        /// when the object or its list is null, or when no database is available. Exceptions from
        /// the database call are not caught here.
        /// </summary>
        public void UpdateDataDetections(long iAnnotationID, Annotation.DataDetection dataDetections)
        {
            if (dataDetections != null && dataDetections.DataDetectionList != null)
            {
                // Yields null when dbHelper could not be built, which turns this call into a
                // no-op.
                cPostGresDatabase db = dbHelper?.GetDB();
                if (db != null)
                {
                    db.annoations_UpdateDataDetections(iAnnotationID, JsonConvert.SerializeObject(dataDetections));
                }
            }
        }

        /// <summary>
        /// Inserts a message tied to an annotation and returns the inserted row, or null when no
        /// database is available. Exceptions from the insert reach the caller.
        /// </summary>
        public DataRow AddAnnotationMessage(long iAnnotationID, string sMessage, int iUserID)
        {
            cPostGresDatabase db = dbHelper?.GetDB();
            if (db != null)
            {
                return db.Messages_InsertMessage(sMessage, iUserID, null, iAnnotationID);
            }

            return null;
        }

        /// <summary>
        /// Inserts a project-level message instead of an annotation message. It returns the row, or
        /// null when no database is available.
        /// </summary>
        public DataRow AddGeneralMessage(int iProjectID, string sMessage, int iUserID)
        {
            cPostGresDatabase db = dbHelper?.GetDB();
            if (db != null)
            {
                return db.GeneralMessages_InsertGeneralMessage(sMessage, iUserID, iProjectID);
            }

            return null;
        }

        /// <summary>
        /// Deletes a message and reports the outcome instead of throwing. Any failure is logged,
        /// sets CurrentConnectionOpen to false and copies the exception text into errorMsg. A null
        /// dbHelper also ends in the final catch in the same way.
        /// </summary>
        public DeleteMessageResult DeleteMessage(int iMessageID)
        {
            DeleteMessageResult result = new DeleteMessageResult();

            try
            {
                dbHelper.GetDB().Messages_DeleteMessage(iMessageID);
                result.success = true;
            }
            catch (NpgsqlException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (IOException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (UnrecognisedPglException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Replaces a message's text, with the same failure handling as DeleteMessage.
        /// </summary>
        public UpdateMessageResult UpdateMessage(int iMessageID, string sMessage)
        {
            UpdateMessageResult result = new UpdateMessageResult();

            try
            {
                dbHelper.GetDB().Messages_UpdateMessage(iMessageID, sMessage);
                result.success = true;
            }
            catch (NpgsqlException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (IOException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (UnrecognisedPglException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Calls Messages_UpdateMessageAndSetAsUnread instead of Messages_UpdateMessage; failure
        /// handling is identical to UpdateMessage.
        /// </summary>
        public UpdateMessageResult UpdateMessageAndSetAsUnread(int iMessageID, string sMessage)
        {
            UpdateMessageResult result = new UpdateMessageResult();

            try
            {
                dbHelper.GetDB().Messages_UpdateMessageAndSetAsUnread(iMessageID, sMessage);
                result.success = true;
            }
            catch (NpgsqlException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (IOException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (UnrecognisedPglException e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                CurrentConnectionOpen = false;
                result.success = false;
                result.errorMsg = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Queues upload files per project ID in PackagesForUpload. A null or empty list removes
        /// that project's entry. Otherwise the files are appended to an existing entry or to a
        /// newly created one.
        /// </summary>
        public void AddPackageFileAttachments(List<UploadFiles> packagesForUpload, int iProjectID, int iWorkspaceID)
        {
            if (packagesForUpload == null || packagesForUpload.Count == 0)
            {
                if (PackagesForUpload != null)
                    PackagesForUpload.Remove(iProjectID);
                return;
            }

            // The dictionary is created on the first non-empty call.
            if (PackagesForUpload == null)
            {
                PackagesForUpload = new Dictionary<int, PackageAttachment>();
            }

            PackageAttachment files;
            // An existing entry keeps its original WorkspaceID. iWorkspaceID is stored only when
            // the entry is created.
            if (PackagesForUpload.ContainsKey(iProjectID))
            {
                files = PackagesForUpload[iProjectID];
            }
            else
            {
                files = new PackageAttachment();
                files.WorkspaceID = iWorkspaceID;
                PackagesForUpload[iProjectID] = files;
            }

            // add new files
            foreach (UploadFiles file in packagesForUpload)
            {
                // Files are appended without a duplicate check, so passing the same file twice
                // queues it twice.
                PackagesForUpload[iProjectID].Files.Add(file);
            }
        }

        private List<GeneralMessageInfo> m_unreadGeneralMessages;
        /// <summary>
        /// Get a list of all unread messages relating to the user
        /// </summary>
        public List<GeneralMessageInfo> UnreadGeneralMessages
        {
            get
            {
                return m_unreadGeneralMessages;
            }
            set
            {
                // List<T> and DataTable do not override Equals, so this is a reference comparison.
                // Changing the current collection in place and assigning it again raises no
                // notification.
                if (!Equals(m_unreadGeneralMessages, value))
                {
                    m_unreadGeneralMessages = value;
                    OnPropertyChanged("UnreadGeneralMessages");
                }
            }
        }

        private DataTable m_unreadAnnotationMessages;
        public DataTable UnreadAnnotationMessages
        {
            get
            {
                return m_unreadAnnotationMessages;
            }
            set
            {
                // Reference comparison as above. A modified table must be a new instance to
                // trigger a notification.
                if (!Equals(m_unreadAnnotationMessages, value))
                {
                    m_unreadAnnotationMessages = value;
                    OnPropertyChanged("UnreadAnnotationMessages");
                }
            }
        }

        private DataTable m_unreadDataDetectionMessages;
        public DataTable UnreadDataDetectionMessages
        {
            get
            {
                return m_unreadDataDetectionMessages;
            }
            set
            {
                if (!Equals(m_unreadDataDetectionMessages, value))
                {
                    m_unreadDataDetectionMessages = value;
                    OnPropertyChanged("UnreadDataDetectionMessages");
                }
            }
        }
        private bool m_bDBConnectionEstablished;
        public bool DBConnectionEstablished
        {
            get { return m_bDBConnectionEstablished; }
            set
            {
                if (m_bDBConnectionEstablished != value)
                {
                    m_bDBConnectionEstablished = value;
                    OnPropertyChanged("DBConnectionEstablished");
                }
            }
        }

        /// <summary>
        /// Builds a new database object from the stored connection settings, which GetDBConnection
        /// fills into the ref strings.
        /// </summary>
        private cPostGresDatabase NewDBInstance()
        {
            string sIP = "", sPort = "", sUsername = "", sPassword = "";
            cPostGresDatabase.GetDBConnection(ref sIP, ref sPort, ref sUsername, ref sPassword);
            return new cPostGresDatabase(sIP, sPort, sUsername, sPassword, false, false);
        }

        /// <summary>
        /// Built on first read from the stored connection settings. If the build throws, the
        /// exception is swallowed and the field stays null. The getter then returns null, and every
        /// later read tries again. Callers that use dbHelper?.GetDB() skip their work in that case.
        /// </summary>
        public AnnotationsDBHelper dbHelper
        {
            get
            {
                if (m_dbHelper == null)
                {
                    try
                    {
                        string sIP = "", sPort = "", sUsername = "", sPassword = "";
                        cPostGresDatabase.GetDBConnection(ref sIP, ref sPort, ref sUsername, ref sPassword);
                        m_dbHelper = new AnnotationsDBHelper(false, sIP, sPort, sUsername, sPassword);
                    }
                    catch (NpgsqlException)
                    {
                        m_dbHelper = null;
                    }
                    catch (UnrecognisedPglException)
                    {
                        m_dbHelper = null;
                    }
                    catch (Exception)
                    {
                        m_dbHelper = null;
                    }
                }

                return m_dbHelper;
            }
            set
            {
                if (!Equals(m_dbHelper, value))
                {
                    m_dbHelper = value;
                    OnPropertyChanged("dbHelper");
                }
            }
        }

        /// <summary>
        /// Saves one edited annotation by wrapping it in a list and running UpdateAnnotationTimes
        /// on the controller's annotations object on the UI thread. Dispatcher.Invoke blocks until
        /// that call finishes, so its result can be returned. Returns false when the controller has
        /// no annotations object or no logged-in user.
        /// </summary>
        public bool UpdateEditedAnnotation(IrisDB.cPostGresDatabase.EditedAnnotation editedAnnotation)
        {
            bool bReturnValue = false;
            AXPlayerController owner = AXPlayerController.Instance();
            if (owner.annotations != null && owner.annotations.loggedInUser != null)
            {
                List<IrisDB.cPostGresDatabase.EditedAnnotation> ealist = new List<IrisDB.cPostGresDatabase.EditedAnnotation>();
                ealist.Add(editedAnnotation);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    bReturnValue = owner.annotations.UpdateAnnotationTimes(ealist);
                });
            }
            return bReturnValue;
        }

        /// <summary>
        /// Updates annotation times in the database
        /// </summary>
        /// <param name="ealist">a list of annotations to update</param>
        public bool UpdateAnnotationTimes(List<IrisDB.cPostGresDatabase.EditedAnnotation> ealist)
        {
            // Runs the batch inside one transaction on the singleton database. It returns true
            // only after a non-empty list is written and committed. An empty list commits an empty
            // transaction and returns false.
            AXPlayerController owner = AXPlayerController.Instance();
            cPostGresDatabase db = cPostGresDatabase.Instance();
            db.BeginTransaction();

            try
            {
                if (ealist.Count > 0)
                {
                    // Reads currentProject. If it is null, the resulting exception goes to the
                    // general catch, which rolls back and closes the connection.
                    int iProjectPostionRef = db.getProjectPositionReference(currentProject.ProjectID);

                    // the database stuff uses timecode rather than frames because it's not equipped to deal with postion references
                    long iFrame = VideoMaths.ConvertTimeCodeToFrame(owner.GetCurrentTimecodeString(0), owner.FrameRate);
                    
                    // The current frame, converted from the controller's timecode string at its
                    // frame rate, is passed along with the display mode, drop-frame flag and
                    // project position reference.
                    db.annotations_UpdateEditedAnnotation(ealist, iProjectPostionRef, (int)owner.positionDisplayMode, owner.FrameRate, owner.isDropFrame, iFrame);

                    db.Commit();
                    return true;
                }
                else
                {
                    db.Commit();
                }
            }
            catch (NpgsqlException e)
            {
                // A database error rolls back, logs on the UI thread and marks the controller's
                // annotations connection as closed. Any other exception rolls back and closes the
                // connection without logging. Both paths return false.
                db.Rollback();
                Application.Current.Dispatcher.Invoke(() => cPostGresDatabase.LogError(e));
                owner.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception)
            {
                db.Rollback();
                db.CloseConnection();
            }

            return false;
        }

        /// <summary>
        /// Closes the current singleton connection, clears the stored instance and then builds a
        /// new one from the given settings. Nothing changes when Instance() returns null.
        /// </summary>
        public void UpdateDBSettings(string sIPAddress, string sPort, string sUsername, string sPassword)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            if (db != null)
            {
                db.CloseConnection();
                cPostGresDatabase.instance = null;
                db = cPostGresDatabase.Instance(sIPAddress, sPort, sUsername, sPassword);
            }
        }

        private WorkspaceDetails m_currentWorkspace;
        public WorkspaceDetails currentWorkspace
        {
            get
            {
                return m_currentWorkspace;
            }
            set
            {
                // Assigning a different object with the same WorkspaceID returns early. The stored
                // object is not replaced and no notification or ChangedCurrentWorkspace event is
                // raised, so fields of the new object are not picked up.
                if (!Equals(m_currentWorkspace, value))
                {
                    WorkspaceDetails newWorkspace = value;
                    if (newWorkspace != null && m_currentWorkspace != null && newWorkspace.WorkspaceID == m_currentWorkspace.WorkspaceID)
                    {
                        // no need to refresh the whole page when the user refreshes
                        return;
                    }

                    m_currentWorkspace = value;
                    // currentWorkspaceForIA is computed from this property, so it is notified
                    // alongside it.
                    OnPropertyChanged("currentWorkspaceForIA");
                    OnPropertyChanged("currentWorkspace");

                    // Listeners receive the new workspace ID, or null when the workspace is
                    // cleared.
                    if (value != null)
                    {
                        OnChangedCurrentWorkspace(new ChangedCurrentWorkspaceArgsArgs { workspaceID = value.WorkspaceID });
                    }
                    else
                    {
                        OnChangedCurrentWorkspace(new ChangedCurrentWorkspaceArgsArgs { workspaceID = null });
                    }
                }
            }
        }

        private bool m_workspaceChangedMade;
        public bool workspaceChangedMade
        {
            get
            {
                return m_workspaceChangedMade;
            }
            set
            {
                if (m_workspaceChangedMade != value)
                {
                    m_workspaceChangedMade = value;
                    OnPropertyChanged("workspaceChangedMade");
                }
            }
        }

        private bool m_projectChangedMade;
        public bool projectChangedMade
        {
            get
            {
                return m_projectChangedMade;
            }
            set
            {
                if (m_projectChangedMade != value)
                {
                    m_projectChangedMade = value;
                    OnPropertyChanged("projectChangedMade");
                }
            }
        }
        // held as object so that the type loads without WPF
        private object _groupedDataDetectionsTypes;
        private ListCollectionView m_groupedDataDetectionsTypes
        {
            // Only the setter writes the field, so the cast sees either a ListCollectionView or
            // null.
            get { return (ListCollectionView)_groupedDataDetectionsTypes; }
            set { _groupedDataDetectionsTypes = value; }
        }
        public ListCollectionView groupedDataDetectionsTypes
        {
            get
            {
                return m_groupedDataDetectionsTypes;
            }
            set
            {
                if (!Equals(m_groupedDataDetectionsTypes, value))
                {
                    m_groupedDataDetectionsTypes = value;
                    OnPropertyChanged("groupedDataDetectionsTypes");
                }
            }
        }

        private List<string> m_dataDetectionTypes;
        public List<string> dataDetectionTypes
        {
            get
            {
                return m_dataDetectionTypes;
            }
            set
            {
                if (!Equals(m_dataDetectionTypes, value))
                {
                    m_dataDetectionTypes = value;
                    OnPropertyChanged("dataDetectionTypes");
                }
            }
        }

        private PersonalProjectDetails m_currentProject;
        public PersonalProjectDetails currentProject
        {
            get
            {
                return m_currentProject;
            }
            set
            {
                // Before the switch, files imported for the previous project are deleted,
                // including when the new value is null.
                if (!Equals(m_currentProject, value))
                {
                    // remove imported report from previous project
                    if(m_currentProject != null)
                    {
                        Import3rdPartyReportHelper.ImportDatas.DeleteImportedFile(m_currentProject.ImportedReportFilePaths);
                    }

                    m_currentProject = value;
                    // usersInChat and currentProjectForIA depend on the current project, so they
                    // are notified along with it.
                    OnPropertyChanged("usersInChat");
                    OnPropertyChanged("currentProjectForIA");
                    OnPropertyChanged("currentProject");
                    // Cleared so that no index computed for the previous project remains.
                    AnnotationIndexAtCurrentPos = null;
                }
            }
        }

        /// <summary>
        /// Builds a new snapshot on every read. Assets are JSON-serialised into AssetSettings, and
        /// DateCreated takes DateCreatedFromServer. Changes to the returned object do not flow back
        /// to currentProject.
        /// </summary>
        public IAProjectDetails currentProjectForIA
        {
            get
            {
                if (currentProject == null)
                {
                    return null;
                }

                return new IAProjectDetails
                {
                    AssetSettings = JsonConvert.SerializeObject(currentProject.assets),
                    ProjectID = currentProject.ProjectID,
                    Creator = currentProject.Creator,
                    WorkspaceID = currentProject.WorkspaceID,
                    ProjectName = currentProject.ProjectName,
                    DateCreated = currentProject.DateCreatedFromServer,
                    Thumbnail = currentProject.Thumbnail
                };
            }
        }

        private int m_workspaceID;
        /// <summary>
        /// This and the following ID and page-number properties start at 0 until set, and notify
        /// only when the value changes.
        /// </summary>
        public int workspaceIDForIA
        {
            get { return m_workspaceID; }
            set
            {
                if (m_workspaceID != value)
                {
                    m_workspaceID = value;
                    OnPropertyChanged("workspaceIDForIA");
                }
            }
        }

        private int m_projectID;
        public int projectIDForIA
        {
            get { return m_projectID; }
            set
            {
                if (m_projectID != value)
                {
                    m_projectID = value;
                    OnPropertyChanged("projectIDForIA");
                }
            }
        }

        private int m_folderID;
        public int folderIDForIA
        {
            get { return m_folderID; }
            set
            {
                if (m_folderID != value)
                {
                    m_folderID = value;
                    OnPropertyChanged("folderIDForIA");
                }
            }
        }

        private int m_workspacePageNumber;
        public int workspacePageNumberForIA
        {
            get { return m_workspacePageNumber; }
            set
            {
                if (m_workspacePageNumber != value)
                {
                    m_workspacePageNumber = value;
                    OnPropertyChanged("workspacePageNumberForIA");
                }
            }
        }

        private int m_projectPageNumber;
        public int projectPageNumberForIA
        {
            get { return m_projectPageNumber; }
            set
            {
                if (m_projectPageNumber != value)
                {
                    m_projectPageNumber = value;
                    OnPropertyChanged("projectPageNumberForIA");
                }
            }
        }

        /// <summary>
        /// Builds a new node on every read that carries only ID, Name and DateCreated. All other
        /// node fields keep their defaults.
        /// </summary>
        public WorkspaceDetails.IANodeDetails currentWorkspaceForIA
        {
            get
            {
                if (currentWorkspace == null)
                {
                    return null;
                }

                return new WorkspaceDetails.IANodeDetails()
                {
                    ID = currentWorkspace.WorkspaceID,
                    Name = currentWorkspace.Name,
                    DateCreated = currentWorkspace.DateCreated,
                };
            }
        }

        private IrisUser m_loggedInUser;
        public IrisUser loggedInUser
        {
            get
            {
                return m_loggedInUser;
            }
            set
            {
                // IsLogin and usersInChat are computed from this value, so they are notified along
                // with it.
                if (!Equals(m_loggedInUser, value))
                {
                    m_loggedInUser = value;
                    OnPropertyChanged("usersInChat");
                    OnPropertyChanged("IsLogin");
                    OnPropertyChanged("loggedInUser");
                }
            }
        }

        public bool IsLogin
        {
            get
            {
                return loggedInUser != null;
            }
        }

        private IrisUser m_AutoLoggedInUser;
        public IrisUser AutoLoggedInUser
        {
            get
            {
                return m_AutoLoggedInUser;
            }
            set
            {
                if (!Equals(m_AutoLoggedInUser, value))
                {
                    m_AutoLoggedInUser = value;
                    OnPropertyChanged("AutoLoggedInUser");
                }
            }
        }

        public long CurrentAnnotationTabID
        {
            get { return m_iCurrentAnnotationTabID; }
            set
            {
                if (m_iCurrentAnnotationTabID != value)
                {
                    m_iCurrentAnnotationTabID = value;
                    OnPropertyChanged("CurrentAnnotationTabID");
                }
            }
        }

        private int m_iNumUnreadMessages;
        public int NumUnreadMessages
        {
            get { return m_iNumUnreadMessages; }
            set
            {
                if (m_iNumUnreadMessages != value)
                {
                    m_iNumUnreadMessages = value;
                    OnPropertyChanged("NumUnreadMessages");
                }
            }
        }

        /// <summary>
        /// Used as a first-in, first-out queue: AddAnnotationPriority appends and
        /// RemoveAnnotationPriorityFromBeginning drops the oldest entry. There is no setter, so all
        /// callers share the one list.
        /// </summary>
        public List<AnnotationPriority> AnnotationPriorities
        {
            get { return m_AnnotationPriorities; }
        }

        public void AddAnnotationPriority(AnnotationPriority priorities)
        {
            AnnotationPriorities.Add(priorities);
        }

        public void RemoveAnnotationPriorityFromBeginning()
        {
            // An empty queue is left alone rather than raising an error. RemoveAt(0) shifts every
            // remaining item down by one.
            if (AnnotationPriorities.Count > 0)
            {
                AnnotationPriorities.RemoveAt(0);
            }
        }

        /// <summary>
        /// Same queue pattern as AnnotationPriorities: append at the end, remove from the front,
        /// and no setter.
        /// </summary>
        public List<AnnotationMessagesToSend> annotationMessagesToSend
        {
            get { return m_annotationMessagesToSend; }
        }

        public void AddAnnotationMessageToSend(AnnotationMessagesToSend messages)
        {
            annotationMessagesToSend.Add(messages);
        }

        public void RemoveAnnotationMessageToSendFromBeginning()
        {
            // An empty queue is left alone rather than raising an error.
            if (annotationMessagesToSend.Count > 0)
            {
                annotationMessagesToSend.RemoveAt(0);
            }
        }

        private bool m_ResyncAnnotations;
        public bool ResyncAnnotations
        {
            get { return m_ResyncAnnotations; }
            set
            {
                if (m_ResyncAnnotations != value)
                {
                    m_ResyncAnnotations = value;
                    OnPropertyChanged("ResyncAnnotations");
                }
            }
        }
    }
}
