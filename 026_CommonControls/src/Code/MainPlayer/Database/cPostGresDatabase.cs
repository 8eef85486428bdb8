using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist;
using CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist.Data;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.IAProjectsResults;
using static CommonControls.Code.MainPlayer.Diagnostics.Log;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.usersSelector;
using Npgsql;
using IXVELIO.Util;
using IXVELIO.ProgramPattern;
using DatabaseCOM;
using IrisDB;
using NpgsqlTypes;
using IXVELIO.Security.Cryptography;
using Newtonsoft.Json;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using IXVELIO.DataTypeHandle;
namespace CommonControls.Code.MainPlayer.Database
{
    using Data;
    using CommonControls.Code.MainPlayer.ApplicationSettings;
    using CommonControls.Code.MainPlayer.Applications;
    public class cPostGresDatabase : IrisDB.cPostGresDatabase
    {
        #region USERDEFINEDFUNCTIONS

        // this is the format used in the database and is equivelent to "Sun, 6 Oct 2019 00:00:00 GMT +8"
        // these values are here so we are able to serialize and deserialize operations from and into the database in the same format
        public const string sDateFormat = "MM-dd-yyyy HH:mm";
        private const string LogDir = "IrisLogs";
        private static Logger logger = null;

        /// <summary>
        /// This function returns a data table containing the folder details for the selected folder.
        /// </summary>
        /// <param name="iFolderID">This parameter is the selected folder which we want to get the information about.</param>
        /// <returns>This function returns a data table containing the folder details for the selected folder.</returns>
        public DataTable Folders_GetFolder(int iFolderID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@folderID", iFolderID);
            string query = "select folder_id,name,creation_date,parent_folder_id,user_id,isShared\r\n" +
                            "from folders\r\n" +
                            "where folder_id = @folderID\r\n";
            return this.m_DBConnector.ExecuteSQL_to_DataTable(query, parameters);
        }

        /// <summary>
        /// This function returns a data table containing the groups and the settings for share permissions for the selected folder.
        /// </summary>
        /// <param name="iFolderID">This parameter is the selected folder which we want to get the share permissions for.</param>
        /// <returns>This function returns a data table containing the groups and the settings for share permissions for the selected folder.</returns>
        public DataTable Folders_GetFolderGroups(int iFolderID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@folderID", iFolderID);
            // The first branch yields a single row with null group and rights 0 when the folder is
            // shared with everyone. The second branch lists every group except group 1, with a
            // null folder_id when that group is not linked.
            string query = "select folder_id,group_id,name,group_rights from\r\n" +
                            "(\r\n" +
                            "select FolderGroupRelationship.folder_id,null as group_id,null as name,0 as group_rights from FolderGroupRelationship\r\n" +
                            "where group_id is null and FolderGroupRelationship.folder_id=@folderID\r\n" +
                            "union\r\n" +
                            "select FolderGroupRelationship.folder_id,groups.group_id,groups.name,groups.group_rights\r\n" +
                            "from groups\r\n" +
                            "left join FolderGroupRelationship\r\n" +
                            "on FolderGroupRelationship.group_id=groups.group_id and FolderGroupRelationship.folder_id=@folderID\r\n" +
                            "where groups.group_id != 1\r\n" +
                            ") as a\r\n" +
                            "order by name asc nulls first\r\n";     // nulls first so the 'all' group read out first alphabetically
            return this.m_DBConnector.ExecuteSQL_to_DataTable(query, parameters);
        }

        /// <summary>
        /// This function removes the share permissions for the selected folder.
        /// </summary>
        /// <param name="iFolderID">This parameter is the ID of the selected folder for which we want to remove the share permissions</param>
        public void Folders_RemoveSharedFolders(int iFolderID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@FolderID", iFolderID);

            // Clearing the flag also deletes every group link, so an unshared folder keeps no
            // stale sharing rows.
            string query = "update folders set isShared=false where folder_id=@FolderID;" +
                           "delete from FolderGroupRelationship where folder_id=@FolderID";
            m_DBConnector.ExecuteNonQuery(query, parameters);
        }

        /// <summary>
        /// This function updates the shared settings for the selected folder (either or not the folder is shared)
        /// </summary>
        /// <param name="iFolderID">This is the ID of the selected folder for which we want to update the shared settings</param>
        /// <param name="bShared">This parameter determines if the folder is shared or not (True = share, False = do not share)</param>
        public void Folders_UpdateSharedFolder(int iFolderID, bool bShared)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@FolderID", iFolderID);
            parameters.Add("@Shared", bShared);

            // Every group link is removed even when bShared is true. Links must be added again
            // afterwards through Folders_ShareEveryone or Folders_AddSharedFolders.
            string query = "update folders set isShared=@Shared where folder_id=@FolderID;" +
                           "delete from FolderGroupRelationship where folder_id=@FolderID";
            m_DBConnector.ExecuteNonQuery(query, parameters);
        }

        /// <summary>
        /// This function marks the selected folder as being shared and adds an entry in the 'FolderGroupRelationship' linking table where 'group_id' = null, this corresponds to the 'Everyone' group.
        /// </summary>
        /// <param name="iFolderID">This is the ID of the selected folder for which we want to mark it as being share with the 'Everyone' group.</param>
        public void Folders_ShareEveryone(int iFolderID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@FolderID", iFolderID);
            // A null group_id in FolderGroupRelationship stands for everyone, and
            // Folders_GetFolderGroups reads it that way.
            string query = "update folders set isShared=true where folder_id=@FolderID;\r\n" +
                "insert into FolderGroupRelationship \r\n" +
                "(folder_id,group_id) values (@FolderID, null)";
            m_DBConnector.ExecuteNonQuery(query, parameters);
        }

        /// <summary>
        /// This function marks the selected folder as being shared and adds entry to the 'FolderGroupRelationship' linking table with the corresponding group_id.
        /// </summary>
        /// <param name="iFolderID">This is the ID of the selected folder that we want to mark as 'shared'.</param>
        /// <param name="folderGroups">This parameter contains a list of 'FolderGroup' which is a class 
        ///                             that contains the ID of the group and the group_rights for that group</param>
        public void Folders_AddSharedFolders(int iFolderID, List<FolderGroup> folderGroups)
        {
            // Without this check an empty list would leave a bare "values " and produce invalid
            // SQL.
            if (folderGroups == null || folderGroups.Count == 0)
                return;

            int iCount = 0;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@FolderID", iFolderID);

            StringBuilder sb = new StringBuilder("update folders set isShared=true where folder_id=@FolderID;" +
                "insert into FolderGroupRelationship \r\n" +
                "(folder_id,group_id) \r\n" +
                "values ");

            foreach (FolderGroup folderGroup in folderGroups)
            {
                // Each group gets its own numbered parameter, while the folder ID parameter is
                // shared by all rows.
                string sGroupID = "@GroupID" + iCount.ToString();
                parameters.Add(sGroupID, folderGroup.ID);

                StringBuilder tmp = new StringBuilder();
                if (iCount > 0)
                    tmp.Append(',');

                tmp.Append('(');
                tmp.Append("@FolderID");
                tmp.Append(',');
                tmp.Append(sGroupID);
                tmp.Append(')');

                sb.Append(tmp);
                iCount++;
            }

            m_DBConnector.ExecuteNonQuery(sb.ToString(), parameters);
        }

        /// <summary>
        /// This function deletes the selected folder.
        /// </summary>
        /// <param name="iFolderID">ID of the selected folder we want to delete</param>
        public void Folders_DeleteFolder(int iFolderID)
        {
	        Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@folderID", iFolderID);

	        m_DBConnector.ExecuteNonQuery("delete from folders where folder_id=@folderID", parameters);
        }

        /// <summary>
        /// This function returns a datatable for the selected folder which includes the folder node ID, folder node name, folder node creation date, parent folder ID, 
        ///        folder node creator user ID,user ID and the user rights for the workspace or project and whether the folder node is a project or a workspace and
        ///        if the folder is shared.
        /// </summary>
        /// <param name="targetNode">This is the node of the selected folder that we want to copy.</param>
        /// <param name="iUserID">This is the ID of the selected user.</param>
        /// <param name="statuses">This is a list of strings which show the visibility (ie. the status, either active/archived/deleted) of the items (workspaces and folders)
        ///                    that have been shared with the selected user.</param>
        /// <param name="iPageNumber">This parameter determines the number of the page to know which is the first element to return.</param>
        /// <param name="iNumItemsPerPage">This parameter determines the number of items to display per page.</param>
        /// <param name="sSearchWorkspaceName">This parameter is the search criteria as to how the data is displayed.</param>
        /// <param name="bGetFolders">This parameter determines if we want all the sub folders and workspace at once when false,
        ///                           otherwise it will return each folder one by one as if it were only designed for supporting details view.</param>
        /// <returns>This function returns a datatable for the selected folder.</returns>
        public DataTable Folders_GetBranch(FolderNode targetNode,int iUserID, List<int> statuses, string appID,
            int? iPageNumber = null, int? iNumItemsPerPage = null, string sSearchWorkspaceName = null, bool bGetFolders = true)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@NewParentFolderID", targetNode.ID);
            parameters.Add("@userID", iUserID);
            // A null search string becomes "%%", which matches every name.
            parameters.Add("@searchName", "%" + sSearchWorkspaceName + "%");
            // Statuses are passed as one comma-separated string for get_branch to parse.
            parameters.Add("@statuses", string.Join(",", statuses));
            parameters.Add("@appID", appID);

            if (iPageNumber != null && iNumItemsPerPage != null)
            {
                // Paging is applied only when both values are given. Example: page 2 with 25 items
                // gives offset 25.
                parameters.Add("@offset", (iPageNumber.Value - 1) * iNumItemsPerPage.Value);
                parameters.Add("@numItemsPerPage", iNumItemsPerPage);
            }

            // With bGetFolders false, every row reports -1 as its parent, so the caller sees a
            // flat list.
            var folder_Parent_id = (bGetFolders) ? "node_parent_id" : "-1";

            // Rights are chosen in this order: a per-login override, then the rights of a joined
            // group, then direct member rights when the session has no groups, and otherwise group
            // rights. full_count is the row count before offset and limit.
            StringBuilder sb = new StringBuilder(
            $@"select get_branch.node_id as workspace_id, get_branch.node_name as name, get_branch.node_creation_date as creation_date, {folder_Parent_id} as parent_folder_id, get_branch.node_creator as creator, workspaceparents.user_id as member_id, count(*) over() as full_count, 
            case
	            when WorkspaceRightsOverrides.override_rights is not null then WorkspaceRightsOverrides.override_rights
	            when groups.name is not null then groups.group_rights
	            when array_length(UserSessions.group_ids, 1) is null then workspacemembers.user_rights
                else groups.group_rights 
            end as user_rights, 
            get_branch.node_type, get_branch.is_shared_folder as shared_folder 
            from get_branch(@NewParentFolderID, @statuses, null)
            left join workspaceparents on workspaceparents.workspace_id = get_branch.node_id and get_branch.node_type = 1 and ((get_branch.node_parent_id = -1 and workspaceparents.user_id = @userID) or (workspaceparents.parent_folder_id = node_parent_id and get_branch.node_parent_id <> -1))
            inner join workspacemembers on workspacemembers.workspace_id = get_branch.node_id and workspacemembers.member_id = workspaceparents.user_id
            inner join Users on Users.user_id = workspacemembers.member_id 
            left join UserSessions on UserSessions.user_id = Users.user_id and UserSessions.logged_in_app_id = @appID
            left join workspacemembergroups on workspacemembergroups.workspace_id = get_branch.node_id
            left join groups on groups.group_id = workspacemembergroups.group_id or groups.group_id in (select(unnest(UserSessions.group_ids)))
            left join WorkspaceRightsOverrides on WorkspaceRightsOverrides.workspace_id = get_branch.node_id and lower(trim(WorkspaceRightsOverrides.login)) = lower(trim(Users.login))
            where get_branch.node_type = 1 and lower(get_branch.node_name) like lower(@searchName)
            order by get_branch.node_type, node_parent_id nulls first, get_branch.node_name, get_branch.node_creation_date DESC");

            if (iPageNumber != null && iNumItemsPerPage != null)
            {
                sb.Append(" offset @offset limit @numItemsPerPage");
            }

            return m_DBConnector.ExecuteSQL_to_DataTable(sb.ToString(), parameters);
        }

        /// <summary>
        /// Probes for the table with a trivial select. Any failure, including a lost connection, is
        /// reported as unsupported.
        /// </summary>
        public bool ProjectWorklist_ForGroup_SchemaSupported()
        {
            var sql =
                @"
SELECT
1
FROM
project_playlist_for_group pp
LIMIT 1";

            try
            {
                m_DBConnector.ExecuteSQL_to<int>(sql);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Items holds new or changed rows. ItemIDsDeleted is null unless IDs were passed in to
        /// check.
        /// </summary>
        public class ProjectWorklist_ForGroup_FetchChangesResult
        {
            public IEnumerable<WorklistItem_ForGroup> Items { get; set; }
            public IEnumerable<int> ItemIDsDeleted { get; set; }
        }

        /// <summary>
        /// Filters on the project's last_updated_at, so it returns worklist rows whose project
        /// details changed.
        /// </summary>
        public ProjectWorklist_ForGroup_FetchChangesResult ProjectWorklist_ForGroup_GetItems_ByGroupID_DetailsChanged(List<int> groupIDs, DateTime? projectLastUpdatedAt)
        {
            return ProjectWorklist_ForGroup_GetItems(groupIDs: groupIDs, projectLastUpdatedAt: projectLastUpdatedAt);
        }

        public ProjectWorklist_ForGroup_FetchChangesResult ProjectWorklist_ForGroup_GetItems_ByGroupID(List<int> groupIDs, DateTime? lastUpdatedAt = null, IEnumerable<int> idsCheckDeleted = null)
        {
            return ProjectWorklist_ForGroup_GetItems(groupIDs: groupIDs, lastUpdatedAt: lastUpdatedAt, idsCheckDeleted: idsCheckDeleted);
        }

        private ProjectWorklist_ForGroup_FetchChangesResult ProjectWorklist_ForGroup_GetItems(List<int> groupIDs = null, DateTime? lastUpdatedAt = null, IEnumerable<int> idsCheckDeleted = null, DateTime? projectLastUpdatedAt = null)
        {

            var result = new ProjectWorklist_ForGroup_FetchChangesResult();

            string sql = null;
            Dictionary<string, object> parameters = null;
            // Deleted items are found by difference. Any ID asked about that is not returned here
            // is reported as deleted, which also includes rows that now belong to another group
            // when groupIDs is given.
            if (!idsCheckDeleted.IsNullOrEmpty())
            {
                sql =
@"
SELECT
id
FROM
project_playlist_for_group
WHERE 
id in (@ids)
";

                parameters = new Dictionary<string, object>()
                {
                    {"@ids", idsCheckDeleted},
                };

                if (!groupIDs.IsNullOrEmpty())
                {
                    sql += @"
AND group_id in (@groupIDs)
";
                    parameters.Add("@groupIDs", groupIDs);
                }

                var idsExist = m_DBConnector.ExecuteSQL_to_List<int>(sql, parameters);
                // Except is deferred, so the result is evaluated when the caller enumerates it.
                // Duplicates in idsCheckDeleted collapse to one.
                var idsWereDeleted = idsCheckDeleted.Except(idsExist);

                result.ItemIDsDeleted = idsWereDeleted;
            }

            // "WHERE 1=1" lets each optional filter be appended as "AND ...". The inner join to
            // workspaces drops items whose project has no workspace.
            sql =
@"
SELECT
pp.id,
pp.group_id,
pp.project_id,
pp.item_order,
pp.created_at,
pp.last_updated_at,
p.name as PROJECT_name,
p.last_updated_at as PROJECT_last_updated_at
--w.name as WORKSPACE_name
FROM
project_playlist_for_group pp
INNER JOIN
projects p 
ON pp.project_id = p.project_id
INNER JOIN
workspaces w
ON w.workspace_id = p.workspace_id
WHERE 1=1
";

            parameters = new Dictionary<string, object>();
            if (!groupIDs.IsNullOrEmpty())
            {
                sql += @"
AND pp.group_id in (@groupIDs)
";
                parameters["@groupIDs"] = groupIDs;
            }

            // Strictly greater than, so a row updated exactly at lastUpdatedAt is not returned
            // again.
            if (lastUpdatedAt != null)
            {
                sql += @"
AND
pp.last_updated_at > @last_updated_at
";
                parameters["@last_updated_at"] = lastUpdatedAt;
            }

            if (projectLastUpdatedAt != null)
            {
                sql += @"
AND
p.last_updated_at > @project_last_updated_at
";
                parameters["@project_last_updated_at"] = projectLastUpdatedAt;
            }

            var dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);

            var list = new List<WorklistItem_ForGroup>();
            foreach (DataRow dr in dt.Rows)
            {
                var extendedDetails = new AbstractWorklistItemData.ItemDetails()
                {
                    Project = new AbstractWorklistItemData.ItemDetails.ProjectDetail()
                    {
                        Name = dr["PROJECT_name"].ToString(),
                        LastUpdatedAt = (DateTime)dr["PROJECT_last_updated_at"]
                    }
                };
                var t = new WorklistItem_ForGroup()
                {
                    ID = (int)dr["id"],
                    Data = new WorklistItemData_ForGroup()
                    {
                        GroupID = (int)dr["group_id"],
                        ProjectID = (int)dr["project_id"],
                        ItemOrder = (int)dr["item_order"],
                        CreatedAt = (DateTime)dr["created_at"],
                        LastUpdatedAt = (DateTime)dr["last_updated_at"],
                        ExtendedDetails = extendedDetails
                    }
                };

                list.Add(t);
            }

            result.Items = list;
            return result;
        }

        /// <summary>
        /// This function returns a datatable containing the messages to be deleted.
        /// </summary>
        /// <param name="attachments">A bunch of attachments.</param>
        /// <returns>This function returns a datatable containing the messages to be deleted.</returns>
        public DataTable GeneralMessages_DeleteMessages(ObservableCollection<ChatMessage> attachments)
        {
            // IDs are inlined as one quoted comma list. false selects general messages, while
            // Messages_DeleteMessages passes true for annotation messages.
            string sMessageIDs = attachments.Select(x => x.id.ToString()).sJoin(',');
            return m_DBConnector.ExecuteSQL_to_DataTable("select mess_id,folder from delete_messages(false,'" + sMessageIDs + "')");
        }

        /// <summary>
        /// This function returns a datarow containing the details of a newly inserted attachment to the database, including the ID and changestamp.
        /// </summary>
        /// <param name="iAttachmentType">This is the type of attachment which we want to insert.</param>
        /// <param name="sFilename">This is the name of the file which we want to insert.</param>
        /// <param name="sDownloadedPath">This is the path on the local machine where the file should be saved.</param>
        /// <param name="sProperties">There are properties of the attachment such as width and height for a video file. This parameter is the properties of the attachment.</param>
        /// <param name="thumbnail">This is the bitmap image of the file being inserted.</param>
        /// <param name="iSenderID">This is the ID of the person who is sending the file.</param>
        /// <param name="sSentTime">This is the sent time of the file.</param>
        /// <param name="iProjectID">ID of the selected project.</param>
        /// <returns>This function returns a datarow containing the details of a newly inserted attachment to the database, including the ID and changestamp.</returns>
        public DataRow GeneralMessages_InsertAttachment(int iAttachmentType, string sFilename, string sDownloadedPath, string sProperties, byte[] thumbnail, int iSenderID, string sSentTime, int iProjectID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@AttachmentType", iAttachmentType);
            parameters.Add("@Filename", sFilename);
            parameters.Add("@FullPath", sDownloadedPath);
            parameters.Add("@Properties", sProperties);
            parameters.Add("@thumbnail", thumbnail);
            parameters.Add("@senderID", iSenderID);
            parameters.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataRow("select mess_id, ts from insert_general_attachment(@AttachmentType, @Filename,@FullPath,@Properties, @thumbnail, @senderID, @ProjectID)", parameters);
        }

        /// <summary>
        /// This function returns a datarow containing the details of a newly inserted attachment to the database, including the ID and changestamp.
        /// </summary>
        /// <param name="iAttachmentType">This is the type of attachment which we want to insert.</param>
        /// <param name="sFilename">This is the name of the file which we want to insert.</param>
        /// <param name="sDownloadedPath">This is the path on the local machine where the file should be saved.</param>
        /// <param name="sUploadedPath">This is the path where the file has been uploaded, on either WebDAV or via FTP.</param>
        /// <param name="sProperties">There are properties of the attachment such as width and height for a video file. This parameter is the properties of the attachment.</param>
        /// <param name="thumbnail">This is the bitmap image of the file being inserted.</param>
        /// <param name="iSenderID">This is the ID of the person who is sending the file.</param>
        /// <param name="sSentTime">This is the sent time of the file.</param>
        /// <param name="iProjectID">ID of the selected project.</param>
        /// <returns>This function returns a datarow containing the details of a newly inserted attachment to the database, including the ID and changestamp.</returns>
        public DataRow GeneralMessages_InsertAttachment(int iAttachmentType, string sFilename, string sDownloadedPath, string sUploadedPath, string sProperties, byte[] thumbnail, int iSenderID, string sSentTime, int iProjectID)
        {
            // Inserts the attachment and sets its upload path in one transaction. Any failure
            // rolls back and returns null instead of throwing.
            try
            {
                m_DBConnector.BeginTransaction();
                DataRow dr = GeneralMessages_InsertAttachment(iAttachmentType, sFilename, sDownloadedPath, sProperties, thumbnail, iSenderID, sSentTime, iProjectID);
                int iMessageID = Convert.ToInt32(dr["mess_id"]);
                GeneralMessages_UpdateMessageAttachmentUploadPath(iMessageID, sUploadedPath);
                m_DBConnector.Commit();
                return dr;
            }
            catch (Exception)
            {
                m_DBConnector.Rollback();
                return null;
            }
        }

        /// <summary>
        /// This function returns a datarow containing the folder location of the selected general annotation.
        /// </summary>
        /// <param name="iMessageID">ID of the general message.</param>
        /// <returns>This function returns a datarow containing the folder location of the selected general annotation.</returns>
        public DataRow GeneralMessages_GetFTPFolderLocation(int iMessageID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@MessageID", iMessageID);
            return m_DBConnector.ExecuteSQL_to_DataRow("select folder_location from generalmessages where message_id=@MessageID", parameters);
        }

        /// <summary>
        /// This function returns where the general annotation has been downloaded.
        /// </summary>
        /// <param name="iMessageID">ID of the general message.</param>
        /// <param name="iUserID">ID of the user.</param>
        /// <returns>This function returns where the general annotation has been downloaded.</returns>
        public string GeneralMessages_MessageDownloadAttachmentPath(int iMessageID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@messageID", iMessageID);
            parameters.Add("@UserID", iUserID);
            // Returns a path only for the sender's own row. For a receiver, or a null column, it
            // returns null.
            DataRow dr = m_DBConnector.ExecuteSQL_to_DataRow("select attachment_downloaded_path from generalmessages where message_id=@messageId and sender_id=@UserID", parameters);
            if ((dr != null) && (dr["attachment_downloaded_path"] != DBNull.Value))
                return dr["attachment_downloaded_path"].ToString();
            return null;
        }

        /// <summary>
        /// This function updates the path of where the attachment is located on the FTP server.
        /// </summary>
        /// <param name="iMessageID">This is the ID of the general annotation.</param>
        /// <param name="sUploadPath">This is the path where the attachment is located the FTP server (this may be different if the sender and receiver are different).</param>
        public void GeneralMessages_UpdateMessageAttachmentUploadPath(int iMessageID,string sUploadPath)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@messageID", iMessageID);
            parameters.Add("@UploadPath", sUploadPath);
            m_DBConnector.ExecuteNonQuery("UPDATE generalmessages set " +
            "\r\nfolder_location=@UploadPath where message_id=@messageId", parameters);
        }

        /// <summary>
        /// This function updates the local download path of where an attachment is stored.
        /// </summary>
        /// <param name="iMessageID">This is the ID of the general annotation.</param>
        /// <param name="iUserID">This parameter is the ID of the user who is logged in.</param>
        /// <param name="sDownloadPath">This parameter is the path where the annotation should be saved.</param>
        public void GeneralMessages_UpdateMessageAttachmentDownloadPath(int iMessageID, int iUserID, string sDownloadPath)
        {
            try
            {
                m_DBConnector.BeginTransaction();

                // The sender's path is stored on generalmessages; any other user's path goes to
                // their received-message row. Errors are rolled back and swallowed.
                if (Messages_MessageExists(iMessageID, iUserID))
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("@messageID", iMessageID);
                    parameters.Add("@UserID", iUserID);
                    parameters.Add("@DownloadPath", sDownloadPath);
                    m_DBConnector.ExecuteNonQuery("UPDATE generalmessages set " +
                "\r\nattachment_downloaded_path=@DownloadPath where message_id=@messageId and sender_id=@UserID", parameters);
                }
                else
                    ReceivedMessages_UpdateReceivedMessageAttachmentDownloadPath(iMessageID, iUserID, sDownloadPath);

                m_DBConnector.Commit();
            }
            catch (Exception)
            {
                m_DBConnector.Rollback();
            }
        }

        /// <summary>
        /// This function updates the person's thumbnail for the selected general message.
        /// </summary>
        /// <param name="iMessageID">This is the ID of the general annotation.</param>
        /// <param name="thumbnail">This is the new thumbnail bitmap to update in the database.</param>
        /// <param name="sProperties">This is the properties of the attachment. There are properties of the attachment such as width and height for a video file</param>
        public void GeneralMessages_UpdateAttachmentThumbnail(int iMessageID, byte[] thumbnail, string sProperties)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@messageID", iMessageID);
            parameters.Add("@thumbnail", thumbnail);
            parameters.Add("@Properties", sProperties);
            m_DBConnector.ExecuteNonQuery("UPDATE generalmessages set " +
            "\r\nattachment_thumbnail=@thumbnail, attachment_properties=@Properties where message_id=@messageId", parameters);
        }

        /// <summary>
        /// This is a stored procedure which makes sure a message is sent to the users if the receiver is not a member of the project.
        /// </summary>
        /// <param name="users">List of iris users present in the current project.</param>
        /// <param name="iProjectID">ID of the current project.</param>
        public void GeneralReceivedMessages_UpdateGeneralReceivedMessage(List<IrisUser> users, int iProjectID)
        {
            // this sql function is going to make sure the message is sent to the users if the receiver is not a member of the project
            StringBuilder usercolumns = new StringBuilder();
            foreach (IrisUser u in users)
            {
                // Each user becomes "select id as userID", joined by union to form an inline
                // table. Union also drops duplicate user IDs.
                string column = "select " + u.ID.ToString() + " as userID";
                if (usercolumns.Length != 0)
                {
                    usercolumns.Append(" union ");
                }
                usercolumns.Append(column);
            }

            // With no users nothing is executed, which avoids invalid SQL.
            if (usercolumns.Length > 0)
            {
                usercolumns.Insert(0, "insert into generalreceivedmessages (receiver_id, message_id, message_received) \r\n" +
                    "select users.userID, messages.message_id, false from\r\n(\r\n" +
                    " select\r\n users.userID from\r\n (");
                // Only users who are not already project members get rows, one per existing
                // general message of the project, marked unreceived.
                usercolumns.Append(" ) \r\n users\r\n where users.userID not in (select member_id from projectmembers where project_id=" + iProjectID.ToString() + ")\r\n) users" +
                    "\r\n,\r\n(\r\nselect message_id,sender_id from generalmessages\r\nwhere generalmessages.project_id=" + iProjectID.ToString() + ") messages");

                m_DBConnector.ExecuteNonQuery(usercolumns.ToString());
            }
        }

        /// <summary>
        /// This is the SQL string used to populate generalreceivedmessages table where general messages are channel related
        /// </summary>
        /// <param name="users">List of iris users present in the current project.</param>
        /// <param name="iWorkspaceID">ID of the current workspace.</param>
        /// <returns>This function returns the SQL string used to populate 'generalreceivedmessages' table where general messages are channel related</returns>
        public string GeneralReceivedMessages_UpdateGeneralReceivedMessageSQLString(List<CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser> users, int iWorkspaceID)
        {
            // this sql function is going to make sure the message is sent to the users if the receiver is not a member of the project
            StringBuilder usercolumns = new StringBuilder();
            foreach (CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser u in users)
            {
                string column = "select " + u.workspaceUser.ID.ToString() + " as userID";
                if (usercolumns.Length != 0)
                {
                    usercolumns.Append(" union ");
                }
                usercolumns.Append(column);
            }

            if (usercolumns.Length > 0)
            {
                usercolumns.Insert(0, "insert into generalreceivedmessages (receiver_id, message_id, message_received) \r\n" +
                    "select users.userID, messages.message_id, false from\r\n(\r\n" +
                    " select\r\n users.userID from\r\n (");
                usercolumns.Append(" ) \r\n users\r\n where users.userID not in (select member_id from projectmembers where project_id in (select project_id from projects where workspace_id=@workspaceID))\r\n) users" +
                    "\r\n,\r\n(\r\nselect message_id,sender_id from generalmessages\r\nwhere generalmessages.project_id in (select project_id from projects where workspace_id=@workspaceID)) messages");
            }
            return usercolumns.ToString();
        }

        /// <summary>
        /// This function updates the thumbnail of a project member.
        ///        Inserts image and stores to database on the Users table as bytea
        /// </summary>
        /// <param name="nodes">Nodes containing the projects ID where this will be inserted on.</param>
        /// <param name="iMemberID">ID of the member you want the thumbnail to be updated for.</param>
        /// <param name="image">The image thumbnail of the selected user.</param>
        public void ProjectMembers_UpdateProjectMemberThumbnail(ObservableCollection<ProjectNode> nodes, int iMemberID, byte[] image)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sProjectIDs = nodes.Select(x => x.ID.ToString()).sJoin(',');
            parameters.Add("@memberID", iMemberID);
            parameters.Add("@image", image);

            m_DBConnector.ExecuteSQL_to<int>("Update ProjectMembers set Thumbnail=@image \r\n" +
                "where project_id in (" + sProjectIDs + ") and member_id=@memberID", parameters);
        }

        /// <summary>
        /// This function updates members for the selected project with users are needed.
        /// </summary>
        /// <param name="iProjectID">ID of the selected project.</param>
        /// <param name="usersToAdd">List of users to add.</param>
        /// <param name="usersToDelete">List of users to delete.</param>
        public void ProjectMembers_AddAndRemoveProjectMembers(int iProjectID, List<IrisUser> usersToAdd, IEnumerable<int> usersToDelete)
        {
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                m_DBConnector.BeginTransaction();
                // Message backfill must run before the members are inserted, because it targets
                // only users not yet in projectmembers.
                if (usersToAdd != null && usersToAdd.Count > 0)
                {
                    // if we send messages and a user is added, then we want this user to have the messages we sent before he was a member
                    // also if we receive messages and a user is added then we want this user to have the messages we received before he was a member
                    // that is why we have to call these functions for each project
                    ReceivedMessages_UpdateReceivedMessage(usersToAdd, iProjectID);
                    GeneralReceivedMessages_UpdateGeneralReceivedMessage(usersToAdd, iProjectID);

                    parameters.Add("@projectID", iProjectID);

                    StringBuilder sbValues = new StringBuilder("values ");
                    for (int iIndex =0; iIndex < usersToAdd.Count;iIndex++)
                    {
                        IrisUser user = usersToAdd[iIndex];
                        if (iIndex > 0)
                            sbValues.Append(",");

                        DateTime tmpUtcStartTime = user.currentProjectStartDate.ToUniversalTime();
                        DateTime tmpUtcEndTime = user.currentProjectEndDate.ToUniversalTime();

                        // Times are sent as UTC text in a fixed format. DateTime.MinValue is
                        // written literally as year 1, so the UTC conversion cannot shift it.
                        string sStartTime = "TO_TIMESTAMP('" + tmpUtcStartTime.ToString("MM-dd-yyyy HH:mm:ss") + "','MM-dd-yyyy HH24:MI:SS')";
                        string sEndTime = "TO_TIMESTAMP('" + tmpUtcEndTime.ToString("MM-dd-yyyy HH:mm:ss") + "','MM-dd-yyyy HH24:MI:SS')";

                        if (user.currentProjectStartDate == DateTime.MinValue)
                            sStartTime = "TO_TIMESTAMP('01-01-0001 00:00:00','MM-dd-yyyy HH24:MI:SS')";

                        if (user.currentProjectEndDate == DateTime.MinValue)
                            sEndTime = "TO_TIMESTAMP('01-01-0001 00:00:00','MM-dd-yyyy HH24:MI:SS')";

                        DateTime tmpUtcNow = DateTime.Now.ToUniversalTime();
                        string sNow = "TO_TIMESTAMP('" + tmpUtcNow.ToString("MM-dd-yyyy HH:mm:ss") + "','MM-dd-yyyy HH24:MI:SS')";

                        sbValues.Append("(" + iProjectID.ToString() + "," + user.ID.ToString() + "," + user.rights.ToString() + "," + sStartTime + "," + sEndTime + "," + sNow + "," + (user.viewMessageHistory ? "true" : "false") + ")");
                    }

                    // this query is used so we only update user rights duplicates
                    string sQuery = @"with upsert as
(
	update projectmembers
	set user_rights=c.column_c,start_date=c.column_d,end_date=c.column_e,view_message_history=c.column_g
	from 
	(" + sbValues.ToString() + @") as c(column_a,column_b,column_c,column_d,column_e,column_f,column_g)
	where c.column_a = projectmembers.project_id and c.column_b=projectmembers.member_id
	returning projectmembers.*
)
insert into projectmembers (project_id,member_id,user_rights,start_date,end_date,date_added,view_message_history)
select column_a,column_b,column_c,column_d,column_e,column_f,column_g from
(" + sbValues.ToString() + @") a(column_a,column_b,column_c,column_d,column_e,column_f,column_g)
where a.column_b not in (select upsert.member_id from upsert)";

                    m_DBConnector.ExecuteNonQuery(sQuery, parameters);
                }

                // Deletion runs inside the same transaction, after the additions.
                if (usersToDelete != null)
                    ProjectMembers_DeleteProjectMembers(iProjectID, usersToDelete);

                // The project status is set to 1 after any membership change, and the whole
                // transaction rolls back and rethrows on failure.
                parameters = new Dictionary<string, object>();
                parameters.Add("@statusID", 1);
                parameters.Add("@ProjectID", iProjectID);
                m_DBConnector.ExecuteNonQuery("UPDATE projects set status_id=@statusID where " +
                "\r\nproject_id=@ProjectID", parameters);

                m_DBConnector.Commit();
            }
            catch (Exception)
            {
                m_DBConnector.Rollback();
                throw;
            }
        }

        /// <summary>
        /// This function adds members to the selected workspace with users are needed.
        /// </summary>
        /// <param name="iWorkspaceID">This is the ID of the workspace.</param>
        /// <param name="usersToAdd">Theses are the users to add to the projects.</param>
        /// <param name="membersToDelete">Theses are the current members to add to the projects.</param>
        /// <param name="usersInWorkspace">Theses are the users to delete from the projects.</param>
        public void ProjectMembers_AddAndRemoveProjectMembers(int iWorkspaceID, List<CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser> usersToAdd, IEnumerable<int> membersToDelete, List<CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser> usersInWorkspace)
        {
            StringBuilder sbQuery = new StringBuilder();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);

            if (usersToAdd != null && usersToAdd.Count > 0)
            {
                // if we send messages and a user is added, then we want this user to have the messages we sent before he was a member
                // also if we receive messages and a user is added then we want this user to have the messages we received before he was a member
                // that is why we have to call these functions for each project
                string sqlReceived = ReceivedMessages_UpdateReceivedMessageSQLString(usersToAdd, iWorkspaceID);
                AppendSQL(sbQuery, sqlReceived);

                string sqlGeneral = GeneralReceivedMessages_UpdateGeneralReceivedMessageSQLString(usersToAdd, iWorkspaceID);
                AppendSQL(sbQuery, sqlGeneral);
            }

            StringBuilder sbValues = new StringBuilder("values ");
            StringBuilder sbWorkspaceValues = new StringBuilder("values ");
            StringBuilder sbStringboard = new StringBuilder();

            // sbStringboard collects one project-member insert statement per user.
            for (int iIndex = 0; usersToAdd != null && iIndex < usersToAdd.Count; iIndex++)
            {
                CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser user = usersToAdd[iIndex];
                parameters.Add("@userID" + iIndex.ToString(), user.workspaceUser.ID);
                parameters.Add("@userRights" + iIndex.ToString(), user.workspaceUser.individualRights);

                DateTime tmpUtcStartTime = user.workspaceUser.currentProjectStartDate.ToUniversalTime();
                DateTime tmpUtcEndTime = user.workspaceUser.currentProjectEndDate.ToUniversalTime();

                string sStartTime = tmpUtcStartTime.ToString("MM-dd-yyyy HH:mm:ss");
                string sEndTime = tmpUtcEndTime.ToString("MM-dd-yyyy HH:mm:ss");

                if (user.workspaceUser.currentProjectStartDate == DateTime.MinValue)
                    sStartTime = "01-01-0001 00:00:00";

                if (user.workspaceUser.currentProjectEndDate == DateTime.MinValue)
                    sEndTime = "01-01-0001 00:00:00";

                DateTime tmpUtcNow = DateTime.Now.ToUniversalTime();
                string sNow = tmpUtcNow.ToString("MM-dd-yyyy HH:mm:ss");

                parameters.Add("@startTime" + iIndex.ToString(), sStartTime);
                parameters.Add("@endTime" + iIndex.ToString(), sEndTime);
                parameters.Add("@insertTime" + iIndex.ToString(), sNow);
                parameters.Add("@viewMessageHistory" + iIndex.ToString(), user.workspaceUser.viewMessageHistory);

                if (iIndex > 0)
                {
                    sbValues.Append(',');
                    sbWorkspaceValues.Append(',');
                }

                // Each row carries eight values, and the last is false for group_created_user.
                sbValues.Append("(@workspaceID,@userID" + iIndex.ToString() + ",@userRights" + iIndex.ToString() + ",TO_TIMESTAMP(@startTime" + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),TO_TIMESTAMP(@endTime" + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),TO_TIMESTAMP(@insertTime"
                    + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),@viewMessageHistory" + iIndex.ToString() + ",false)");
                sbWorkspaceValues.Append("(@workspaceID,@userID" + iIndex.ToString() + ")");

                sbStringboard.Append((iIndex > 0 ? ";" : "") + "insert into projectmembers (project_id,member_id,user_rights,start_date,end_date,date_added,view_message_history) \r\n" +
                    "select project_id,@userID" + iIndex.ToString() + ",@userRights" + iIndex.ToString() +
                    ",TO_TIMESTAMP(@startTime" + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),TO_TIMESTAMP(@endTime" + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),TO_TIMESTAMP(@insertTime" + iIndex.ToString()
                    + ",'MM-dd-yyyy HH24:MI:SS'),@viewMessageHistory" + iIndex.ToString() + " from projects where workspace_id=@workspaceID on conflict do nothing");
            }

            AppendSQL(sbQuery, sbStringboard.ToString());

            string sqlWSMembers = @"with upsert as
(
update workspacemembers
set user_rights=c.column_c,start_date=c.column_d,end_date=c.column_e,view_message_history=c.column_g,group_created_user=c.column_h
from 
(" + sbValues.ToString() + @") as c(column_a,column_b,column_c,column_d,column_e,column_f,column_g,column_h)
where c.column_a = workspacemembers.workspace_id and c.column_b=workspacemembers.member_id
returning workspacemembers.*
)
insert into workspacemembers (workspace_id,member_id,user_rights,start_date,end_date,date_added,view_message_history,group_created_user)
select column_a,column_b,column_c,column_d,column_e,column_f,column_g,column_h from
(" + sbValues.ToString() + @") a(column_a,column_b,column_c,column_d,column_e,column_f,column_g,column_h)
where a.column_b not in (select upsert.member_id from upsert)";

            // The member and parent upserts are skipped when there are no users to add, which
            // avoids empty VALUES lists.
            if (usersToAdd != null && usersToAdd.Count > 0)
                AppendSQL(sbQuery, sqlWSMembers);

            string sqlWorkspaceParents = @"with upsert as
(
update workspaceparents
set user_id=c.column_c
from 
(" + sbWorkspaceValues.ToString() + @") as c(column_a,column_c)
where c.column_a = workspaceparents.workspace_id and c.column_c=workspaceparents.user_id
returning workspaceparents.*
)
insert into workspaceparents (workspace_id,user_id)
select column_a,column_c from
(" + sbWorkspaceValues.ToString() + @") a(column_a,column_c)
where a.column_c not in (select upsert.user_id from upsert)";

            if (usersToAdd != null && usersToAdd.Count > 0)
                AppendSQL(sbQuery, sqlWorkspaceParents);

            var sqlMemberToDelete = "";
            if (membersToDelete != null)
                sqlMemberToDelete = Workspace_DeleteWorkspaceMembersSQLString(iWorkspaceID, membersToDelete);
            AppendSQL(sbQuery, sqlMemberToDelete);

            StringBuilder sbWSValues = new StringBuilder();
            if (usersInWorkspace != null)
            {
                // Existing members' dates, rights and history flag are refreshed. The separators
                // appended here to sbValues and sbWorkspaceValues have no effect, because those
                // strings were already used above.
                for (int iIndex = 0; iIndex < usersInWorkspace.Count; iIndex++)
                {
                    CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser user = usersInWorkspace[iIndex];

                    parameters.Add("@userInWorkspaceID" + iIndex.ToString(), user.workspaceUser.ID);
                    parameters.Add("@userInWorkspaceRights" + iIndex.ToString(), user.workspaceUser.individualRights);

                    DateTime tmpUtcStartTime = user.workspaceUser.currentProjectStartDate.ToUniversalTime();
                    DateTime tmpUtcEndTime = user.workspaceUser.currentProjectEndDate.ToUniversalTime();

                    string sStartTime = tmpUtcStartTime.ToString("MM-dd-yyyy HH:mm:ss");
                    string sEndTime = tmpUtcEndTime.ToString("MM-dd-yyyy HH:mm:ss");

                    if (user.workspaceUser.currentProjectStartDate == DateTime.MinValue)
                        sStartTime = "01-01-0001 00:00:00";

                    if (user.workspaceUser.currentProjectEndDate == DateTime.MinValue)
                        sEndTime = "01-01-0001 00:00:00";

                    parameters.Add("@userInWorkspacestartTime" + iIndex.ToString(), sStartTime);
                    parameters.Add("@userInWorkspaceendTime" + iIndex.ToString(), sEndTime);
                    parameters.Add("@userInWorkspaceViewMessageHistory" + iIndex.ToString(), user.workspaceUser.viewMessageHistory);

                    if (iIndex > 0)
                    {
                        sbValues.Append(',');
                        sbWorkspaceValues.Append(',');
                        sbWSValues.Append(',');
                    }

                    sbWSValues.Append("(TO_TIMESTAMP(@userInWorkspacestartTime" + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),TO_TIMESTAMP(@userInWorkspaceendTime" + iIndex.ToString() + ",'MM-dd-yyyy HH24:MI:SS'),@userInWorkspaceRights" + iIndex.ToString() + ",@userInWorkspaceViewMessageHistory" + iIndex.ToString() + ",@userInWorkspaceID" + iIndex.ToString() + ")");
                }
            }

            // If usersInWorkspace is null or empty, this would produce "values )", which is
            // invalid SQL, so the update is then skipped.
            StringBuilder sbWSMemberQuery = new StringBuilder("update workspacemembers as w set start_date = c.start_date,\r\n" +
                        "end_date = c.end_date,\r\n" +
                        "user_rights = c.user_rights,\r\n" +
                        "view_message_history = c.view_message_history,\r\n" +
                        "member_id = c.member_id\r\n" +
                        "from (values " + sbWSValues.ToString());
            sbWSMemberQuery.Append(") as c(start_date,end_date,user_rights,view_message_history,member_id) where c.member_id = w.member_id and w.workspace_id=@workspaceID;");
            if (sbWSValues.Length > 0)
                AppendSQL(sbQuery, sbWSMemberQuery.ToString());

            if (sbQuery.Length > 0)
            {
                try
                {
                    m_DBConnector.ExecuteNonQuery(sbQuery.ToString(), parameters);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        }

        /// <summary>
        /// This function copies the selected projects from one workspace to another workspace.
        /// </summary>
        /// <param name="projects">This parameter a list of the projects that we want to copy to another workspace.</param>
        /// <param name="iWorkspaceID">This parameter is the ID of the workspace that we want to copy the projects to.</param>
        /// <returns>This function returns a string separated by commas containing the ID numbers of the projects that were successfully copied to the selected workspace.</returns>
        public string Projects_CopyProjectsToWorkspace(ObservableCollection<BaseNode> projects, int iWorkspaceID)
        {
            if (projects != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@WorkspaceID", iWorkspaceID);
                string sProjectIDs = projects.Select(x => x.ID.ToString()).sJoin(',');
                // IDs are passed as one quoted comma list. The function returns the copied IDs as
                // a single comma-separated string.
                return m_DBConnector.ExecuteSQL_to<string>("select copy_projects_into_workspace from copy_projects_into_workspace('" + sProjectIDs + "',@WorkspaceID)", parameters);
            }

            return null;
        }

        /// <summary>
        /// This function updates a particular project (assuming that the project exists).
        /// </summary>
        /// <param name="projectDetails">These are the project details that we want to update the selected project with.</param>
        /// <param name="iStatus">This is the new status-type (eg. preview/active/archive) that we want to update the project with.</param>
        public void Projects_UpdateProject(PersonalProjectDetails projectDetails, int iStatus)
        {
            if (projectDetails != null)
            {
                try
                {
                    // The name, status and members are saved in one transaction. A failure rolls
                    // back and rethrows.
                    m_DBConnector.BeginTransaction();
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("@ProjectID", projectDetails.ProjectID);
                    parameters.Add("@statusID", iStatus);
                    parameters.Add("@name", projectDetails.ProjectName);
                    m_DBConnector.ExecuteNonQuery("UPDATE projects set status_id=@statusID, name=@name where " +
                    "\r\nproject_id=@ProjectID", parameters);

                    foreach (IrisUser user in projectDetails.ProjectMembers)
                        ProjectMembers_InsertOrUpdateProjectMember(projectDetails.ProjectID, user.ID, user.rights);

                    m_DBConnector.Commit();
                }
                catch (Exception)
                {
                    m_DBConnector.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// This function deletes the selected projects.
        /// </summary>
        /// <param name="sourceNodes">These are the selected projects that we want to delete.</param>
        /// <returns>This function returns a datatable containing the location of the folders were the projects were placed.</returns>
        public DataTable Projects_DeleteProjects(ObservableCollection<BaseNode> sourceNodes)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The IDs are spliced into the SQL text, so an empty collection produces "in ()",
            // which PostgreSQL rejects.
            string sProjectIDs = sourceNodes.Select(x => x.ID.ToString()).sJoin(',');

            // Both queries run as one batch, and the counts are read before the delete. Subquery a
            // counts every project sharing a folder_location, and subquery b counts only the
            // projects being deleted. Example: a location holding 5 projects, 2 of them selected,
            // returns num_locations 3, the number left there after the delete.
            return m_DBConnector.ExecuteSQL_to_DataTable("select a.NumLocations-b.NumLocations as num_locations,a.folder_location from\r\n" +
            "(\r\n" +
            "select count(folder_location) as NumLocations,folder_location from projects where folder_location in\r\n" +
            "(\r\n" +
            "	select folder_location as NumLocations from projects where project_id in (" + sProjectIDs + ")\r\n" +
            ")\r\n" +
            "group by folder_location\r\n" +
            ") as a\r\n" +
            "inner join \r\n" +
            "(\r\n" +
            "select count(folder_location) as NumLocations,folder_location from projects\r\n" +
            "where project_id in (" + sProjectIDs + ")\r\n" +
            "group by folder_location\r\n" +
            ") as b\r\n" +
            "on a.folder_location=b.folder_location;" +
            "delete from projects where project_id in (" + sProjectIDs + ")", parameters);
        }

        /// <summary>
        /// This function returns a datatbale containing the result of copying the selected workspace to the selected folder.
        /// </summary>
        /// <param name="sourceNodes">These are the selected workspaces which we want to copy to a selected folder.</param>
        /// <param name="parentNode">This is the node of the target folder.</param>
        /// <param name="iUserID">This is the user ID of the currently logged in user.</param>
        /// <returns>This function returns a datatbale containing the result of copying the selected workspace to the selected folder.</returns>
        public DataTable Workspace_CopyWorkspaceToFolder(ObservableCollection<BaseNode> sourceNodes, FolderNode parentNode, int iUserID)
        {
            if (sourceNodes == null || sourceNodes.Count == 0)
                return null;

            // An empty selection returns null without calling the database.
            string sSourceNodes = sourceNodes.Select(x => x.ID.ToString()).sJoin(',');
            return Workspace_CopyWorkspaceToFolder(sSourceNodes, parentNode.ID);
        }

        /// <summary>
        /// This function returns a datatbale containing the result of copying the selected workspace to the selected folder.
        /// </summary>
        /// <param name="sourceWorkspaceIDs">These are the selected workspaces which we want to copy to a selected folder.</param>
        /// <param name="iParentID">This is the parent ID of the target folder.</param>
        /// <returns>This function returns a datatbale containing the result of copying the selected workspace to the selected folder.</returns>
        public DataTable Workspace_CopyWorkspaceToFolder(List<int> sourceWorkspaceIDs, int iParentID)
        {
            if (sourceWorkspaceIDs == null || sourceWorkspaceIDs.Count == 0)
                return null;

            string sSourceNodes = sourceWorkspaceIDs.Select(x => x.ToString()).sJoin(',');
            return Workspace_CopyWorkspaceToFolder(sSourceNodes, iParentID);
        }

        private DataTable Workspace_CopyWorkspaceToFolder(string sourceWorkspaceIDsCommaSeparated, int iParentID)
        {
            if (sourceWorkspaceIDsCommaSeparated == null)
                return null;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceIDs", sourceWorkspaceIDsCommaSeparated);
            parameters.Add("@ParentFolderID", iParentID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select ws_id,ws_name,ws_creation_date,ws_settings,creator from copy_workspace_into_folder(@WorkspaceIDs,@ParentFolderID)", parameters);
        }

        /// <summary>
        /// This function returns a datatable containing the workspace details of the selected source node.
        /// </summary>
        /// <param name="sourceNode">This is the the node we want to get the user details for.</param>
        /// <param name="targetNode">This is the node ID of the selected node.</param>
        /// <returns>This function returns a datatable containing the workspace details of the selected source node.</returns>
        public DataTable Workspaces_CopyFolder(BaseNode sourceNode, FolderNode targetNode)
        {
            return Workspaces_CopyFolder(sourceNode.ID, targetNode.ID);
        }

        /// <summary>
        /// This function returns a datatable containing the workspace details of the selected source node.
        /// </summary>
        /// <param name="iSourceNodeID">This is the the node ID of the source node we want to get the user details for.</param>
        /// <param name="iTargetNodeID">This is the node ID of the selected node.</param>
        /// <returns>This function returns a datatable containing the workspace details of the selected source node.</returns>
        public DataTable Workspaces_CopyFolder(int iSourceNodeID, int iTargetNodeID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@folderIDToCopy", iSourceNodeID);
            parameters.Add("@ParentFolderID", iTargetNodeID);

            return m_DBConnector.ExecuteSQL_to_DataTable(
                "select node_id as workspace_id,node_name as name,node_creation_date as creation_date,\r\n" +
                "node_type,node_parent_id as parent_folder_id,creator,shared_folder from copy_folder(@folderIDToCopy,@ParentFolderID)",
                parameters);
        }

        /// <summary>
        /// This function iterates over a list of source notes and sets their parent.
        /// </summary>
        /// <param name="sourceNodesCopy">These are the a list of nodes we want to copy the parent folders from.</param>
        /// <param name="sourceNodesReparent">These are the a list of nodes we want to optain the node IDs from.</param>
        /// <param name="parentNode">This is the node of the folder we want to get the parents for.</param>
        /// <param name="iUserID">This is the user ID of the user to save to the database who is currently logged in.</param>
        /// <param name="statuses">This is a list of strings used to determine the visibility of the of the nodes
        ///                     (ie. active, archived, deleted visibility of the files that have been sent to the selected user).</param>
        public void Workspace_ReparentFolders(ObservableCollection<BaseNode> sourceNodesCopy, ObservableCollection<BaseNode> sourceNodesReparent, FolderNode parentNode, int iUserID, List<int> statuses)
        {
            try
            {
                m_DBConnector.BeginTransaction();
                Workspace_ReparentFolders(sourceNodesReparent, parentNode, statuses);
                m_DBConnector.Commit();
            }
            catch (Exception)
            {
                m_DBConnector.Rollback();
                throw;
            }
        }

        /// <summary>
        /// This function returns the folder node of the folder we want to move the workspace nodes and project nodes to.
        /// </summary>
        /// <param name="sourceNodes">These are a list of nodes we want to get the node IDs from.</param>
        /// <param name="targetNode">This is the node of the folder we want to get the parent folder for.</param>
        /// <param name="statuses">This is a list of strings used to determine the visibility of the of the nodes
        ///                     (ie. active, archived, deleted visibility of the files that have been sent to the selected user).</param>
        /// <returns>This function returns the folder node of the folder we want to move the workspace nodes and project nodes to.</returns>
        public DataTable Workspace_ReparentFolders(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode, List<int> statuses)
        {
            string sSourceNodes = sourceNodes.Select(x => x.ID.ToString()).sJoin(',');
            return Workspace_ReparentFolders(sSourceNodes, targetNode.ID, statuses);
        }

        /// <summary>
        /// This function returns the folder node of the folder we want to move the workspace nodes and project nodes to.
        /// </summary>
        /// <param name="sourceNodes">These are a list of node IDS we want to copy to source.</param>
        /// <param name="targetNodeID">This is the node ID of the folder we want to get the parent folder for.</param>
        /// <param name="statuses">This is a list of strings used to determine the visibility of the of the nodes
        ///                     (ie. active, archived, deleted visibility of the files that have been sent to the selected user).</param>
        /// <returns>This function returns the folder node of the folder we want to move the workspace nodes and project nodes to.</returns>
        public DataTable Workspace_ReparentFolders(List<int> sourceNodes, int targetNodeID, List<int> statuses)
        {
            string sSourceNodes = sourceNodes.Select(x => x.ToString()).sJoin(',');
            return Workspace_ReparentFolders(sSourceNodes, targetNodeID, statuses);
        }

        /// <summary>
        /// This function returns the folder node of the folder we want to move the workspace nodes and project nodes to.
        /// </summary>
        /// <param name="commaSeparatedSourceNodes">These are a string of all the nodes nodes we want to copy to the source.</param>
        /// <param name="targetNodeID">This is the node ID of the folder we want to get the parent folder for.</param>
        /// <param name="statuses">This is a list of strings used to determine the visibility of the of the nodes
        ///                     (ie. active, archived, deleted visibility of the files that have been sent to the selected user).</param>
        /// <returns>This function returns the folder node of the folder we want to move the workspace nodes and project nodes to.</returns>
        public DataTable Workspace_ReparentFolders(string commaSeparatedSourceNodes, int targetNodeID, List<int> statuses)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@NewParentFolderID", targetNodeID);
            // Node IDs and statuses are sent as comma-separated strings for the database function
            // to split.
            parameters.Add("@folderIDs", commaSeparatedSourceNodes);
            parameters.Add("@statuses", string.Join(",", statuses));

            return m_DBConnector.ExecuteSQL_to_DataTable("select * from reparent_folders(@folderIDs,@NewParentFolderID,@statuses)", parameters);
        }

        /// <summary>
        /// This funcion reparents (ie. moves) the workspace and project nodes to the selected folder in the main navigation pane.
        /// </summary>
        /// <param name="sourceNodes">These are a list of nodes we want to obtain the workspace node IDs from.</param>
        /// <param name="targetNode">This is the node when the workspace is to be moved to.</param>
        /// <param name="iUserID">This is the user ID of the user to save to the database who is currently logged in.</param>
        public void Workspace_ReparentWorkspaces(ObservableCollection<BaseNode> sourceNodes, FolderNode targetNode, int iUserID)
        {
            string sSourceNodes = sourceNodes.Select(x => x.ID.ToString()).sJoin(',');
            Workspace_ReparentWorkspaces(sSourceNodes, targetNode.ID, iUserID);
        }

        /// <summary>
        /// This funcion reparents (ie. moves) the workspace and project nodes to the selected folder in the main navigation pane.
        /// </summary>
        /// <param name="commaSeparatedSourceNodes">These are a string of workspaces IDs we want to reparent.</param>
        /// <param name="targetNodeID">This is the node ID of the folder we want to move the workspace to.</param>
        /// <param name="iUserID">This is the user ID of the user to save to the database who is currently logged in.</param>
        public void Workspace_ReparentWorkspaces(string commaSeparatedSourceNodes, int targetNodeID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@NewParentFolderID", targetNodeID);
            parameters.Add("@workspaceIDs", commaSeparatedSourceNodes);
            parameters.Add("@userID", iUserID);
            m_DBConnector.ExecuteNonQuery("select reparent_workspaces_v2(@workspaceIDs,@NewParentFolderID,@userID);", parameters);
        }

        /// <summary>
        /// This funcion reparents (ie. moves) the workspace and project nodes to the selected folder in the main navigation pane.
        /// </summary>
        /// <param name="sourceWorkspaceIDs">These are a list of workspaces IDs we want to reparent.</param>
        /// <param name="targetNodeID">This is the node ID of the folder we want to move the workspace to.</param>
        /// <param name="iUserID">This is the user ID of the user to save to the database who is currently logged in.</param>
        public void Workspace_ReparentWorkspaces(List<int> sourceWorkspaceIDs, int targetNodeID, int iUserID)
        {
            string sSourceNodes = sourceWorkspaceIDs.Select(x => x.ToString()).sJoin(',');
            Workspace_ReparentWorkspaces(sSourceNodes, targetNodeID, iUserID);
        }

        /// <summary>
        /// This function reparents the selected projects to the workspace the projects are currently in.
        /// </summary>
        /// <param name="sourceNodes">These are a list of projects we selected previously where will we want to move the project nodes to another workspace.</param>
        /// <param name="targetNode">This is the node of the target workspace where we want to move the selected project nodes.</param>
        /// <param name="iUserID">This is the user ID of the currently logged in user, to check if we have permissions to move the project nodes.</param>
        public void Workspace_ReparentProjects(ObservableCollection<BaseNode> sourceNodes, WorkspaceNode targetNode, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sSourceNodes = sourceNodes.Select(x => x.ID.ToString()).sJoin(',');
            parameters.Add("@NewParentID", targetNode.ID);
            parameters.Add("@projectIDs", sSourceNodes);
            parameters.Add("@userID", iUserID);
            m_DBConnector.ExecuteNonQuery("select reparent_projects(@userID,@projectIDs,@NewParentID);", parameters);
        }

        /// <summary>
        /// This function updates the selected workspace in the database.
        /// </summary>
        /// <param name="workspace">This parameter is the workspace object that we want to modify.</param>
        public void Workspace_UpdateWorkspaceSettings(CommonControls.Code.MainPlayer.Data.WorkspaceDetails workspace)
        {
            //This is the SQL query that we want to execute on the database
            string qry   =   "\r\n" +
                             "UPDATE workspaces SET\r\n" +
                             "settings = @settings\r\n" +
                             "WHERE workspace_id = @workspaceID";
	        //These are the parameters that we want to use in the SQL query string.
	        Dictionary<string, object> queryParameters = new Dictionary<string, object>()
	        {
		        {"@workspaceID" , workspace.WorkspaceID},
		        {"@settings"    ,JsonConvert.SerializeObject(workspace.WorkspaceSettings)}
	        };
	        //Pass the SQL query and its parameters to ExecuteNonQuery of m_DBConnector.
	        //This function will run the SQL command of the database.
	        m_DBConnector.ExecuteNonQuery(qry, queryParameters);
        }

        /// <summary>
        /// This function checks if a node (or multiple nodes) is owned by a user. 
        /// </summary>
        /// <param name="nodes">This parameter is a collection of workspaces (eg. may be one workspace, or may be 3 workspaces).</param>
        /// <param name="iUserID">This is the user ID of the currently logged-in user.</param>
        /// <returns>Returns true if the node is owned by the user, returns false otherwise.</returns>
        public bool Workspaces_WorkspaceOwnedByUser(ObservableCollection<WorkspaceNode> nodes, int iUserID)
        {
            // Counts membership rows and compares with the node count. Duplicate IDs in nodes, or
            // several membership rows per workspace, change the result. An empty collection
            // produces "in ()".
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sProjectIDs = nodes.Select(x => x.ID.ToString()).sJoin(',');
            parameters.Add("@UserID", iUserID);
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(workspace_id) FROM workspacemembers WHERE \r\n" +
            "workspace_id in (" + sProjectIDs + ") and member_id=@UserID", parameters) == nodes.Count;
        }

        /// <summary>
        /// This function checks if a node (or multiple nodes) is owned by a user. 
        /// </summary>
        /// <param name="nodes">This parameter is a collection of workspaces (eg. may be one workspace, or may be 3 workspaces).</param>
        /// <param name="iUserID">This is the user ID of the currently logged-in user.</param>
        /// <returns>Returns true if the node is owned by the user, returns false otherwise.</returns>
        public bool Workspaces_WorkspaceOwnedByUser(IEnumerable<WorkspaceNode> nodes, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sProjectIDs = nodes.Select(x => x.ID.ToString()).sJoin(',');
            parameters.Add("@UserID", iUserID);
            // The ID list is bound as one parameter inside "in (...)", which the connector is
            // expected to expand.
            parameters.Add("@WorkspaceIDs", nodes.Select(x => x.ID).ToList());

            // An empty set of workspaces counts as owned.
            if (string.IsNullOrEmpty(sProjectIDs))
                return true;

            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(workspace_id) FROM workspacemembers WHERE \r\n" +
            "workspace_id in (@WorkspaceIDs) and member_id=@UserID", parameters) == nodes.Count();
        }

        public DataTable Workspaces_GetWorkspaceMemberRights(int iWorkspaceID, List<int> groupIDs, int? iPageNumber = null, int? iNumItemsPerPage = null, string sSearchMemberName = null)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);
            parameters.Add("@searchName", "%" + sSearchMemberName + "%");

            if (iPageNumber != null && iNumItemsPerPage != null)
            {
                // Pages start at 1. Example: page 3 with 20 items per page gives offset 40.
                parameters.Add("@offset", (iPageNumber.Value - 1) * iNumItemsPerPage.Value);
                parameters.Add("@numItemsPerPage", iNumItemsPerPage);
            }

            // An empty or null list becomes NULL::integer[]. "= any(NULL)" never matches, so only
            // direct members are returned. The group IDs are inlined as integer literals.
            string sGroupIDs = (groupIDs == null || groupIDs.Count == 0)
                               ? "NULL::integer[]"
                               : ("array[" + groupIDs.Select(x => x.ToString()).sJoin(',') + "]::integer[]");
            StringBuilder sb = new StringBuilder();
            sb.Append(
                $@"select *, count(*) over() as full_count
from (    -- we use ""user_id"" directly here because the subquery columns define the scope
    select distinct on (user_id)
        user_id, 
        login, 
        override_rights,
        workspace_id, 
        group_id, 
        name, 
        group_rights,
        start_date, 
        end_date
    from (
        select 
            users.user_id, users.login, workspacerightsoverrides.override_rights,
            workspacemembergroups.workspace_id, groups.group_id, groups.name, groups.group_rights,
            workspacemembergroups.start_date, workspacemembergroups.end_date
        from workspaces
        inner join workspacemembergroups on workspacemembergroups.workspace_id = workspaces.workspace_id
        inner join groups on groups.group_id = workspacemembergroups.group_id
        inner join UserSessions on groups.group_id = any(UserSessions.group_ids) and groups.group_id = any({sGroupIDs})
        inner join users on users.user_id = UserSessions.user_id
        left join workspacerightsoverrides on workspacerightsoverrides.login = users.login 
            and workspacerightsoverrides.workspace_id = workspaces.workspace_id
        where workspaces.workspace_id = @workspaceID and groups.group_id != 1 and lower(users.login) like lower(@searchName)
        union all
        select 
            users.user_id, users.login, workspacerightsoverrides.override_rights,
            workspacemembers.workspace_id, null, 'Direct Member',  workspacemembers.user_rights, null, null
        from workspaces
        inner join workspacemembers on workspacemembers.workspace_id = workspaces.workspace_id
        inner join users on users.user_id = workspacemembers.member_id
        left join workspacerightsoverrides on workspacerightsoverrides.login = users.login 
            and workspacerightsoverrides.workspace_id = workspaces.workspace_id
        where workspaces.workspace_id = @workspaceID and lower(users.login) like lower(@searchName)
    ) as combined_rows
    order by user_id, group_id nulls last
) as final_unique_list
order by login asc");

            if (iPageNumber != null && iNumItemsPerPage != null)
            {
                sb.Append(" offset @offset limit @numItemsPerPage");
            }
            return this.m_DBConnector.ExecuteSQL_to_DataTable(sb.ToString(), parameters);
        }

        public DataTable Workspaces_GetWorkspaceMemberGroups(int iWorkspaceID, int? iPageNumber = null, int? iNumItemsPerPage = null, string sSearchGroupName = null)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);
            parameters.Add("@searchName", "%" + sSearchGroupName + "%");

            if (iPageNumber != null && iNumItemsPerPage != null)
            {
                // Nullable arithmetic gives a boxed int?. Pages are 1-based, as in
                // Workspaces_GetWorkspaceMemberRights.
                parameters.Add("@offset", (iPageNumber - 1) * iNumItemsPerPage);
                parameters.Add("@numItemsPerPage", iNumItemsPerPage);
            }

            StringBuilder sb = new StringBuilder();
            // The left join lists every group except group 1, whether or not it is linked.
            // Unlinked groups come back with a null workspace_id and null dates.
            sb.Append("select workspacemembergroups.workspace_id,groups.group_id,groups.name,groups.group_rights,\r\n"
                + "workspacemembergroups.start_date,workspacemembergroups.end_date,count(*) over() as full_count\r\n"
                + "from groups\r\n"
                + "left join workspacemembergroups\r\n"
                + "on workspacemembergroups.group_id=groups.group_id and workspacemembergroups.workspace_id=@workspaceID\r\n"
                + "where groups.group_id != 1 and lower(name) like lower(@searchName)\r\n"
                + "order by name asc");

            if (iPageNumber != null && iNumItemsPerPage != null)
            {
                sb.Append(" offset @offset limit @numItemsPerPage");
            }
            return m_DBConnector.ExecuteSQL_to_DataTable(sb.ToString(), parameters);
        }

        public void Workspaces_CleanUpDeletedWorkspaceUserBasedOnGroupIDs(List<int> groupIDs, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iUserID);
            // Group IDs are sent as individual parameters inside array[...]. A null or empty list
            // gives array[]::integer[], whose cast keeps the empty array typed.
            StringBuilder sb = new StringBuilder("select cleanup_user_deleted_workspace_user_based_on_group_ids(array[");
            if (groupIDs != null)
            {
                for (int i = 0; i < groupIDs.Count; i++)
                {
                    parameters.Add("@groupID" + i.ToString(), groupIDs[i]);
                    if (i > 0)
                        sb.Append(',');
                    sb.Append("@groupID" + i.ToString());
                }
            }
            sb.Append("]::integer[],@userID)");

            this.m_DBConnector.ExecuteNonQuery(sb.ToString(), parameters);
        }

        public void Workspaces_RemoveWorkspaceMemberGroups(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);
            string sqlDeleteWorkspaceGroups = "delete from workspacemembergroups where workspace_id=@WorkspaceID";
            this.m_DBConnector.ExecuteNonQuery(sqlDeleteWorkspaceGroups, parameters);
        }

        public void Workspaces_RemoveWorkspaceOverrideUsers(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);
            string sqlDeleteWorkspaceGroups = "delete from workspacerightsoverrides where workspace_id=@WorkspaceID";
            this.m_DBConnector.ExecuteNonQuery(sqlDeleteWorkspaceGroups, parameters);
        }

        public void Workspaces_RemoveWorkspaceMemberGroups(int iWorkspaceID, List<int> groupIDs)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);

            // The projection runs lazily, so parameters are added only when String.Join enumerates
            // it. That enumeration must happen before ExecuteNonQuery. An empty list produces "in
            // ()", which PostgreSQL rejects.
            var groupPlaceholders = groupIDs.Select((id, index) =>
            {
                var key = "@Group" + index;
                parameters.Add(key, id);
                return key;
            });
            var groupPlaceholdersStr = String.Join(",", groupPlaceholders);
            string sqlDeleteWorkspaceGroups =
                "delete from workspacemembergroups where workspace_id=@WorkspaceID and group_id in (" +
                groupPlaceholdersStr + ")";
            this.m_DBConnector.ExecuteNonQuery(sqlDeleteWorkspaceGroups, parameters);
        }

        public void Workspaces_AddWorkspaceMembersGroup(int iWorkspaceID, List<WorkspaceGroup> workspaceGroups)
        {
            if (workspaceGroups == null || workspaceGroups.Count == 0)
                return;

            int iCount = 0;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);


            StringBuilder sb = new StringBuilder("insert into workspacemembergroups \r\n" +
            "(workspace_id,group_id,start_date,end_date) \r\n" +
            "values ");

            foreach (WorkspaceGroup workspaceGroup in workspaceGroups)
            {
                string sGroupID = "@GroupID" + iCount.ToString();
                string sStartDate = "@Startdate" + iCount.ToString();
                string sEndDate = "@Enddate" + iCount.ToString();

                parameters.Add(sGroupID, workspaceGroup.ID);
                parameters.Add(sStartDate, workspaceGroup.currentProjectStartDate);
                parameters.Add(sEndDate, workspaceGroup.currentProjectEndDate);

                StringBuilder tmp = new StringBuilder();
                if (iCount > 0)
                    tmp.Append(',');

                tmp.Append('(');
                tmp.Append("@WorkspaceID");
                tmp.Append(',');
                tmp.Append(sGroupID);
                tmp.Append(',');
                tmp.Append(sStartDate);
                tmp.Append(',');
                tmp.Append(sEndDate);
                tmp.Append(')');

                sb.Append(tmp);
                iCount++;
            }

            m_DBConnector.ExecuteNonQuery(sb.ToString(), parameters);
        }

        public void Workspaces_AddWorkspaceOverrideUsers(int iWorkspaceID, ObservableCollection<UserOverrideRights> users)
        {
            // Assumes existing overrides for this workspace were already deleted, because a plain
            // insert fails on a duplicate key.
            if (users == null || users.Count == 0)
                return;

            // we deleted all the users before calling this function, so we don't need to worry about conflicts
            int iCount = 0;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);

            // note , if we wanted to use the version of SQL 9.5 and above we could change this from
            // insert
            // to
            // insert ... on conflict update

            StringBuilder sb = new StringBuilder("insert into workspacerightsoverrides \r\n" +
            "(workspace_id,login,override_rights) \r\n" +
            "values ");

            foreach (UserOverrideRights user in users)
            {
                // Unselected users are skipped. iCount numbers only the selected ones, so the
                // comma logic and parameter names stay consistent. If none are selected, nothing
                // is executed.
                if (user.selected)
                {
                    string sLogin = "@login" + iCount.ToString();
                    string sRights = "@overrideRights" + iCount.ToString();
                    parameters.Add(sLogin, user.workspaceGroupMemberRights.login);
                    if (user.workspaceGroupMemberRights.overrideRights != null)
                    {
                        parameters.Add(sRights, user.workspaceGroupMemberRights.overrideRights.ToBitmask());
                    }
                    else
                    {
                        // A null override is stored as rights 0.
                        parameters.Add(sRights, 0);
                    }

                    StringBuilder tmp = new StringBuilder();
                    if (iCount > 0)
                        tmp.Append(',');

                    tmp.Append('(');
                    tmp.Append("@WorkspaceID");
                    tmp.Append(',');
                    tmp.Append(sLogin);
                    tmp.Append(',');
                    tmp.Append(sRights);
                    tmp.Append(')');

                    sb.Append(tmp);
                    iCount++;
                }
            }

            if (iCount > 0)
                m_DBConnector.ExecuteNonQuery(sb.ToString(), parameters);
        }

        public void Workspaces_SetWorkspaceRightsOverride(int iWorkspaceID, List<WorkspaceGroupMemberRights> wsMemberOverrideRights)
        {
            if (wsMemberOverrideRights == null || wsMemberOverrideRights.Count == 0)
                return;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);


            StringBuilder sb = new StringBuilder("values ");

            for (var iIndex = 0; iIndex < wsMemberOverrideRights.Count; iIndex++)
            {
                var wsMemberOverrideRight = wsMemberOverrideRights[iIndex];
                if (iIndex > 0)
                    sb.Append(',');


                var login = "@login" + iIndex;
                var rights = "@rights" + iIndex;
                parameters.Add(login, wsMemberOverrideRight.login);
                parameters.Add(rights, wsMemberOverrideRight.overrideRights.ToBitmask());
                sb.Append("(@WorkspaceID," + login + "," + rights + ")");
            }


            // this part with upsert should work regardless of postgres version 
            string sqlInsert =
                @"with upsert as
(
update workspacerightsoverrides
set override_rights=c.column_c
from 
(" + sb.ToString() + @") as c(column_a,column_b,column_c)
where workspace_id = @WorkspaceID and c.column_b=workspacerightsoverrides.login
returning workspacerightsoverrides.*
)
insert into workspacerightsoverrides (workspace_id,login,override_rights)
select column_a,column_b,column_c from
(" + sb.ToString() + @") a(column_a,column_b,column_c)
where a.column_b not in (select upsert.login from upsert)";

            this.m_DBConnector.ExecuteNonQuery(sqlInsert, parameters);
        }

        public void Workspaces_UpdateWorkspaceMembersGroup(int iWorkspaceID, List<WorkspaceGroup> workspaceGroups)
        {
            if (workspaceGroups == null || workspaceGroups.Count == 0)
                return;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);

            StringBuilder sb = new StringBuilder("values ");

            for (var iIndex = 0; iIndex < workspaceGroups.Count; iIndex++)
            {
                var workspaceGroup = workspaceGroups[iIndex];
                if (iIndex > 0)
                    sb.Append(',');


                string sGroupID = "@GroupID" + iIndex.ToString();
                DateTime tmpUtcStartTime = workspaceGroup.currentProjectStartDate.ToUniversalTime();
                DateTime tmpUtcEndTime = workspaceGroup.currentProjectEndDate.ToUniversalTime();
                parameters.Add(sGroupID, workspaceGroup.ID);
                string sStartTime = "TO_TIMESTAMP('" + tmpUtcStartTime.ToString("MM-dd-yyyy HH:mm:ss") + "','MM-dd-yyyy HH24:MI:SS')";
                string sEndTime = "TO_TIMESTAMP('" + tmpUtcEndTime.ToString("MM-dd-yyyy HH:mm:ss") + "','MM-dd-yyyy HH24:MI:SS')";

                sb.Append("(@WorkspaceID," + sGroupID + "," + sStartTime + "," + sEndTime + ")");
            }


            // Dates are inlined as UTC text through TO_TIMESTAMP. The insert filter has the same
            // not-in condition as the rights-override upsert.
            string sqlInsert =
                @"with upsert as
(
update workspacemembergroups
set start_date=c.column_c,end_date=c.column_d
from 
(" + sb.ToString() + @") as c(column_a,column_b,column_c,column_d)
where workspace_id = @WorkspaceID and c.column_b=workspacemembergroups.group_id
returning workspacemembergroups.*
)
insert into workspacemembergroups (workspace_id,group_id,start_date,end_date)
select column_a,column_b,column_c,column_d from
(" + sb.ToString() + @") a(column_a,column_b,column_c,column_d)
where a.column_b not in (select upsert.group_id from upsert)";

            m_DBConnector.ExecuteNonQuery(sqlInsert, parameters);
        }

        /// <summary>
        /// Takes the DateTime values as given, with no UTC conversion, unlike
        /// Workspaces_UpdateWorkspaceMembersGroup.
        /// </summary>
        public void Workspaces_UpdateWorkspaceGroupDates(int iWorkspaceID, int iGroupID, DateTime dtStartDate, DateTime dtEndDate)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);
            parameters.Add("@GroupID", iGroupID);
            parameters.Add("@StartDate", dtStartDate);
            parameters.Add("@EndDate", dtEndDate);

            string sqlUpdate = "update workspacemembergroups set start_date=@StartDate,end_date=@EndDate\r\n" +
                               "where workspace_id=@WorkspaceID and group_id=@GroupID";
            
            m_DBConnector.ExecuteNonQuery(sqlUpdate.ToString(), parameters);
        }

        public string DockingLayout_GetGroupDefaultLayoutJson(int groupID)
        {
            var qry = @"
select
docking_layout 
from
groups
where 
group_id = @groupID
";

            var parameters = new Dictionary<string, object>()
            {
                {"@groupID", groupID},
            };

            var layoutString = m_DBConnector.ExecuteSQL_to<string>(qry, parameters);

            return layoutString;
        }

        public DataTable DockingLayout_LoadLayouts(int userID, List<int> groupIDs)
        {
            // Without groups the query returns only layouts owned by users whose login domain (the
            // text after '@', trimmed and lower-cased) matches the requesting user's. With groups
            // it also returns layouts shared to any of those groups, through array overlap (&&).
            var filterByGroup = !groupIDs.IsNullOrEmpty();
            var query = $@"
    SELECT * FROM
    (
        SELECT
        dl.*,
        array_remove(array_agg(dls.group_id), null) as group_ids
        FROM
        dockinglayout dl
        LEFT JOIN
        dockinglayout_group_share dls
        ON
        dl.id = dls.dockinglayout_id
        group by dl.id
    )
    a
    WHERE
    user_id IN
    (
        SELECT user_id
        FROM
        (
            SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain FROM users
        ) a
        WHERE a.udomain IN (SELECT lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) FROM users WHERE user_id = @userID)
    )
    {(filterByGroup ? " OR a.group_ids && @groupIDs " : "")}
    ORDER BY a.description
    ";

            var parameters = new Dictionary<string, object>()
            {
                {"@userID", userID},
            };

            if (filterByGroup)
            {
                // Passed with an explicit integer-array type so that && compares against int[]
                // instead of an inferred type.
                parameters.Add("@groupIDs", new cNpgsqlConnector.ValueWithType()
                {
                    type = NpgsqlDbType.Array | NpgsqlDbType.Integer,
                    value = groupIDs
                });
            }


            var dt = m_DBConnector.ExecuteSQL_to_DataTable(query, parameters);

            return dt;
		}

        /// <summary>
        /// Thrown by the save paths when another layout in scope already has the same trimmed,
        /// case-insensitive description.
        /// </summary>
        public class DockingLayout_SameDescriptionExistException: Exception
        {
            public DockingLayout_SameDescriptionExistException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// Thrown by DockingLayout_CheckLayoutExist when no row has the layout's id.
        /// </summary>
        public class DockingLayout_EntryDoesNotExistException : Exception
        {
        }

        /// <summary>
        /// Inserts the layout and returns the ID of the newly saved row.
        /// </summary>
        private int DockingLayout_InsertDockingLayout_AndGetNewID(OnlineDockingLayoutData layout, int userID)
        {
            var qry = @"
INSERT INTO dockinglayout
(
description,
layout_json,
user_id
)
VALUES
(
@description,
@layout,
@userID
)
RETURNING id
";
            var parameters = new Dictionary<string, object>()
            {
                {"@description", layout.description},
                {"@layout", layout.SerializeData()},
                {"@userID", userID},
            };

            var newID = this.m_DBConnector.ExecuteSQL_to<int>(qry, parameters);

            return newID;
        }

		public void DockingLayout_SaveNew(OnlineDockingLayoutData layout, int userID)
        {
            layout.description = layout.description.Trim();
            // Uniqueness is checked only among unshared layouts in the same login domain, compared
            // trimmed and case-insensitively. Layouts shared to groups do not block a personal
            // name.
            var qry = @"
SELECT count(1) FROM
(
select * from 
dockinglayout
where id not in (select dockinglayout_id from dockinglayout_group_share)
)
a
WHERE user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)
and 
lower(trim(description)) = lower(trim(@description))
";

            var parameters = new Dictionary<string, object>()
            {
                {"@description", layout.description},
                {"@userID", userID},
            };
            var existingCount = m_DBConnector.ExecuteSQL_to<int>(qry, parameters);

			// The check and the insert are separate statements with no transaction, so two
			// concurrent saves can both pass the check.
			if (existingCount > 0)
			{
                throw new DockingLayout_SameDescriptionExistException("Layout with same description already exists");
			}

            int newID = DockingLayout_InsertDockingLayout_AndGetNewID(layout, userID);
            layout.id = newID;
        }

		public void DockingLayout_SaveNew_InGroup(OnlineDockingLayoutData layout, int userID, List<int> groupIDs)
        {
            layout.description = layout.description.Trim();
            // For group layouts, the name must be unique only among layouts shared to at least one
            // of the target groups.
            var qry = @"
SELECT count(1) FROM
dockinglayout dl
inner join dockinglayout_group_share dls
on dl.id = dls.dockinglayout_id
WHERE 
dls.group_id = any(@groupIDs)
and
lower(trim(dl.description)) = lower(trim(@description))
            ";

            var parameters = new Dictionary<string, object>()
            {
                {"@description", layout.description},
                {"@groupIDs", new cNpgsqlConnector.ValueWithType()
                {
                    type = NpgsqlDbType.Array | NpgsqlDbType.Integer,
                    value = groupIDs
                }
                },
            };

            var existingCount = m_DBConnector.ExecuteSQL_to<int>(qry, parameters);

            if (existingCount > 0)
            {
                throw new DockingLayout_SameDescriptionExistException("Layout with same description already exists");
            }

            int newID = DockingLayout_InsertDockingLayout_AndGetNewID(layout, userID);

            // Now for each groupID we inserted, we check if the linkinglayout_group_share for that groupID exists. If none exist, we insert a new one.
            qry = @"
INSERT INTO dockinglayout_group_share
(
dockinglayout_id,
group_id
)
SELECT @dockinglayoutID, @groupID
WHERE NOT EXISTS (SELECT 1 FROM dockinglayout_group_share WHERE dockinglayout_id = @dockingLayoutID and group_id = @groupID)
";
            // The NOT EXISTS guard makes repeated group IDs in the list harmless. Parameter names
            // are matched case-insensitively, which is why @dockingLayoutID in the guard binds to
            // @dockinglayoutID.
            foreach (var groupID in groupIDs)
            {
                parameters = new Dictionary<string, object>()
                {
                    {"@dockinglayoutID", newID},
                    {"@groupID", groupID},
                };

                m_DBConnector.ExecuteNonQuery(qry, parameters);

                if (layout.groups == null)
                {
                    layout.groups = new List<IrisUser.GroupData>();
                }
                // Adds a placeholder with a null Name for groups the layout did not already list.
                // Names must be filled in elsewhere if they are displayed.
                if (!layout.groups.Any(g => g.ID == groupID))
                {
	                layout.groups.Add(new IrisUser.GroupData()
	                {
            			ID = groupID,
            			Name = null,
	                });
                }
            }

            layout.id = newID;
            // After this line, layout.groups holds exactly the requested group IDs, and any stale
            // entries are dropped.
            layout.groups.RemoveAll(g => !groupIDs.Contains(g.ID));
        }

        /// <summary>
        /// An exception will be thrown if the row does not exist.
        /// </summary>
        private void DockingLayout_CheckLayoutExist(OnlineDockingLayoutData layout)
        {
            var qry = @"
SELECT count(1) 
FROM 
dockinglayout
WHERE id = @id";

            var parameters = new Dictionary<string, object>()
            {
                {"@id", layout.id},
            };

            var count = m_DBConnector.ExecuteSQL_to<int>(qry, parameters);

            if (count <= 0)
            {
                throw new DockingLayout_EntryDoesNotExistException();
            }
        }

		/// <summary>
		/// The existence check comes first, so a layout deleted by someone else surfaces as
		/// DockingLayout_EntryDoesNotExistException instead of a silent zero-row update.
		/// </summary>
		public void DockingLayout_UpdateLayout(OnlineDockingLayoutData layout)
        {
            DockingLayout_CheckLayoutExist(layout);

            var qry = @"
UPDATE dockinglayout
SET layout_json = @layout
WHERE id = @id";
            var parameters = new Dictionary<string, object>()
            {
                {"@layout", layout.SerializeData()},
                {"@id", layout.id},
            };

           m_DBConnector.ExecuteNonQuery(qry, parameters);
        }

		public void DockingLayout_Delete(IEnumerable<OnlineDockingLayoutData> layouts)
        {
            var qry = @"
DELETE FROM dockinglayout
WHERE id in (@id)";
            var parameters = new Dictionary<string, object>()
            {
                {"@id", layouts.Select(l => l.id).ToList()},
			};

            m_DBConnector.ExecuteNonQuery(qry, parameters);
        }

        private void _DockingLayout_Rename(OnlineDockingLayoutData layout, string newDescription)
        {
            var qry = @"
UPDATE dockinglayout
SET description = @description
WHERE id = @id";
            var parameters = new Dictionary<string, object>()
            {
                {"@id", layout.id},
                {"@description", newDescription},
            };
            m_DBConnector.ExecuteNonQuery(qry, parameters);
        }

        public void DockingLayout_Rename(OnlineDockingLayoutData layout, string newDescription, int userID)
        {
            DockingLayout_CheckLayoutExist(layout);
            newDescription = newDescription.Trim();

            // Same domain and unshared scope as DockingLayout_SaveNew, excluding the layout being
            // renamed so that keeping its own name is allowed.
            var qry = @"
SELECT count(1) FROM
(
select * from 
dockinglayout
where id not in (select dockinglayout_id from dockinglayout_group_share)
)
a
WHERE
id != @id
and
user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)
and 
lower(trim(description)) = lower(trim(@description))
";
            var parameters = new Dictionary<string, object>()
            {
                {"@id", layout.id},
                {"@userID", userID},
                {"@description", newDescription},
            };

            var existingCount = this.m_DBConnector.ExecuteSQL_to<int>(qry, parameters);

            if (existingCount > 0)
            {
                // A plain Exception is thrown here, unlike the save paths, which throw
                // DockingLayout_SameDescriptionExistException. Callers catching the specific type
                // will not catch this one.
                throw new Exception("Layout with same description already exists");
            }

            _DockingLayout_Rename(layout, newDescription);
        }

        public void DockingLayout_Rename_InGroup(OnlineDockingLayoutData layout, string newDescription)
        {
            DockingLayout_CheckLayoutExist(layout);
            newDescription = newDescription.Trim();

            // For shared layouts, the name must be unique among other layouts shared to any group
            // that this layout is shared to.
            var qry = @"
SELECT count(1) FROM
dockinglayout dl
inner join dockinglayout_group_share dls
on dl.id = dls.dockinglayout_id
WHERE 
dl.id != @id
and
dls.group_id in (SELECT group_id FROM dockinglayout_group_share WHERE dockinglayout_id = @id)
and
lower(trim(dl.description)) = lower(trim(@description))
";
            var parameters = new Dictionary<string, object>()
            {
                {"@id", layout.id},
                {"@description", newDescription},
            };

            var existingCount = m_DBConnector.ExecuteSQL_to<int>(qry, parameters);

            if (existingCount > 0)
            {
                throw new Exception("Layout with same description already exists");
            }

            _DockingLayout_Rename(layout, newDescription);

        }

        public DataTable MetadataTemplates_GetTemplates(int userID)
        {
            var sql = @"
SELECT * FROM
metadatatemplates
WHERE user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)";

            var parameters = new Dictionary<string, object>()
            {
                {"@userID", userID},
                
			};

            var dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);

            return dt;
        }

        public void MetadataTemplates_SaveTemplate(int userID, CommonControls.Code.MainPlayer.AssetMetadataValidations.OnlineTemplate template)
        {
            string description = template.description.Trim();
            bool bTemplateExist = (template.onlineData != null);

            // The transaction is opened before the try block, so an exception from
            // BeginTransaction itself is not followed by a rollback.
            m_DBConnector.BeginTransaction();

            try
            {
                var sql = @"
SELECT 
id,
description 
FROM
metadatatemplates
WHERE user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)";

                var parameters = new Dictionary<string, object>()
                {
                    {"@userID", userID},
                };

                var dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);

                if (dt.Rows.Count > 0)
                {
                    var dataRows = dt.Rows.OfType<DataRow>();

                    if (bTemplateExist)
                    {
                        // An existing template is excluded from the duplicate check so that saving
                        // it under its own name succeeds.
                        dataRows = dataRows.Where(dr => Convert.ToInt32(dr["id"]) != template.onlineData.id);
                    }

                    // The duplicate test is done in memory, trimmed and case-insensitive, over
                    // every template in the user's login domain.
                    var hasSameDescription = dataRows.Any(dr => string.Compare(dr["description"].ToString().Trim(), description, true) == 0);

                    if (hasSameDescription)
                    {
                        throw new Exception(resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_SameDescriptionExist);
                    }
                }

                if (!bTemplateExist) // create new template
                {
                    sql = @"
                    INSERT INTO metadatatemplates
                    (
                    description,
                    template_json,
                    activation_code,
                    user_id
                    )
                    VALUES
                    (
                    @description,
                    @templateJSON,
                    null,
                    @userID
                    )
                    RETURNING id;
                    ";
                    parameters = new Dictionary<string, object>()
                    {
                        {"@userID", userID},
                        {"@description", description},
                        {"@templateJSON", template.Serialize()},
                    };

                    var newID = m_DBConnector.ExecuteSQL_to<int>(sql, parameters);

                    template.onlineData = new OnlineTemplate.OnlineData()
                    {
                        id = newID
                    };
                }
                else // update the template
                {
                    sql = @"
                    SELECT
                    count(id)
                    FROM
                    metadatatemplates
                    WHERE id = @id
                    ";
                    parameters =new Dictionary<string, object>()
                    {
                        {"@id", template.onlineData.id},
                    };

                    var cnt = m_DBConnector.ExecuteSQL_to<int>(sql, parameters);

                    if (cnt <= 0)
                    {
                        throw new Exception("Could not find the asset metadata template with this id");
                    }

                    sql = @"
                    UPDATE metadatatemplates
                    SET
                    description = @description,
                    template_json = @templateJSON
                    WHERE id = @id
                    ";
                    parameters = new Dictionary<string, object>()
                    {
                        {"@description", description},
                        {"@templateJSON", template.Serialize()},
                        {"@id", template.onlineData.id},

                    };
                    m_DBConnector.ExecuteNonQuery(sql, parameters);
                    
                }



                m_DBConnector.Commit();
            }
            catch (Exception ex)
            {
                m_DBConnector.Rollback();
                throw ex;
            }
        }

        private string GetNewTemplateDescription(int idx = 0)
        {
            var extra = (idx == 0)
                    ? string.Empty
                    : string.Format(" {0}", idx.ToString());
            return string.Format("New Template{0}", extra);
        }

        public OnlineTemplate MetadataTemplates_CreateTemplate(int userID)
        {


            m_DBConnector.BeginTransaction();

            try
            {
                // find unqiue name
                string uniqueTemplateDescription = null;
                // Tries "New Template", then "New Template 1" up to "New Template 299", and stops
                // at the first name not used in the login domain. The comparison is exact and
                // case-sensitive here, unlike the save check.
                for (var i = 0; i < 300; i++)
                {
                    uniqueTemplateDescription = GetNewTemplateDescription(i);
                    var sql = @"
                    select
                    count(*)
                    from
                    (
SELECT 
id,
trim(description) as description
FROM
metadatatemplates
WHERE user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)                   
                    ) a
                    WHERE a.description = @description";

                    var parameters = new Dictionary<string, object>()
                    {
                        {"@userID", userID},
                        {"@description", uniqueTemplateDescription},

                    };

                    var cnt = m_DBConnector.ExecuteSQL_to<int>(sql, parameters);

                    if (cnt <= 0)
                    {
                        break;
                    }
                }

                // The loop always assigns a name, so this throw is never reached. If all 300 names
                // are taken, the last candidate, "New Template 299", is inserted anyway.
                if (uniqueTemplateDescription.IsNullOrEmpty())
                {
                    throw new Exception(resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_SameDescriptionExist);
                }

                string sql2 = @"
                INSERT INTO metadatatemplates
                (
                description,
                activation_code,
                user_id
                )
                VALUES
                (
                @description,
                null,
                @userID
                )
                RETURNING id;
                ";
                var parameters2 = new Dictionary<string, object>()
                {
                    {"@userID", userID},
                    {"@description", uniqueTemplateDescription},

                };

                var newID = m_DBConnector.ExecuteSQL_to<int>(sql2, parameters2);

                var onlineData = new OnlineTemplate.OnlineData()
                {
                    id = newID
                };

                var key = new OnlineTemplate()
                {
                    onlineData = onlineData,
                    description = uniqueTemplateDescription,
                };

                m_DBConnector.Commit();

                return key;
            }
            catch (Exception ex)
            {
                m_DBConnector.Rollback();
                throw ex;
            }
        }

        public void MetadataTemplates_RemoveTemplate(CommonControls.Code.MainPlayer.AssetMetadataValidations.OnlineTemplate template)
        {
            m_DBConnector.BeginTransaction();

            try
            {
                // Workspaces are unlinked before the delete, in the same transaction, so no
                // workspace is left pointing at a removed template.
                var metadataTemplateID = template.onlineData.id;
                string sql = @"
                UPDATE workspaces SET metadata_template_id = null WHERE metadata_template_id = @metadataTemplateID
                ";
                var parameters = new Dictionary<string, object>()
                {
                    {"@metadataTemplateID", metadataTemplateID},
                };
                m_DBConnector.ExecuteNonQuery(sql, parameters);

                sql = @"
                DELETE FROM metadatatemplates WHERE id = @id
                ";
                parameters = new Dictionary<string, object>()
                {
                    {"@id", metadataTemplateID},
                };
                m_DBConnector.ExecuteNonQuery(sql, parameters);

                m_DBConnector.Commit();
            }
            catch (Exception ex)
            {
                m_DBConnector.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// A null templateID clears the link.
        /// </summary>
        public void MetadataTemplates_SaveTemplateIDToWorkspace(int? templateID, int workspaceID)
        {
            string sql = @"
            UPDATE workspaces SET metadata_template_id = @metadataTemplateID WHERE workspace_id = @id
            ";
            var parameters = new Dictionary<string, object>()
            {
                {"@metadataTemplateID", templateID},
                {"@id", workspaceID},
            };
            m_DBConnector.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// This function inserts an annotation message to the database. 
        /// </summary>
        /// <param name="message">This is the message to add to the database.</param>
        /// <returns>This function returns the ID of the message that was inserted to the database.</returns>
        public int Messages_InsertOrUpdateMessage(AnnotationMessagesToSend message)
        {
            // Returns -1 when message is null or the transaction fails. Errors are swallowed after
            // the rollback.
            int iMessageID = -1;
            if (message != null)
            {
                try
                {
                    m_DBConnector.BeginTransaction();
                    iMessageID = Messages_InsertOrUpdateMessage(message.MessageID, message.MessageText, message.UserID, message.DateTimeStamp, message.AnnotationID);
                    foreach (IndividualContact receiver in message.ChatUsers)
                        ReceivedMessages_InsertOrUpdateReceivedMessage(null, receiver.ID, iMessageID, false);
                    m_DBConnector.Commit();
                }
                catch (Exception)
                {
                    m_DBConnector.Rollback();
                }
            }
            return iMessageID;
        }

        /// <summary>
        /// This function returns a datatable containing the messages ID and folder name of the messages to be deleted.
        /// </summary>
        /// <param name="attachments">Theses are the attachments to be deleted.</param>
        /// <returns>This function returns a datatable containing the mesages ID and folder name of the messages to be deleted.</returns>
        public DataTable Messages_DeleteMessages(ObservableCollection<ChatMessage> attachments)
        {
            string sMessageIDs = attachments.Select(x => x.id.ToString()).sJoin(',');

            // true selects annotation messages. IDs are inlined as a quoted comma list.
            return m_DBConnector.ExecuteSQL_to_DataTable("select mess_id,folder from delete_messages(true,'" + sMessageIDs + "')");
        }

        /// <summary>
        /// This function adds receivers to the database.
        /// </summary>
        public void ReceivedMessages_UpdateReceivedMessage(List<IrisUser> users, int iProjectID)
        {
            // this sql function is going to make sure the message is sent to the users if the receiver is not a member of the project
            StringBuilder usercolumns = new StringBuilder();
            foreach (IrisUser u in users)
            {
                string column = "select " + u.ID.ToString() + " as userID";
                if (usercolumns.Length != 0)
                {
                    usercolumns.Append(" union ");
                }
                usercolumns.Append(column);
            }

            if (usercolumns.Length > 0)
            {
                // Same pattern as the general-message version, but the messages are found through
                // the annotations of the project.
                usercolumns.Insert(0, "insert into receivedmessages (receiver_id, message_id, message_received) \r\n" +
                "select users.userID, messages.message_id, false from\r\n" +
                "(\r\n" +
                " select\r\n" +
                " users.userID from\r\n" +
                " (");
                usercolumns.Append(" ) \r\n users\r\n where users.userID not in (select member_id from projectmembers where project_id=" + iProjectID.ToString() + ")\r\n" +
                ") users\r\n" +
                ",\r\n" +
                "(\r\n" +
                "select message_id,sender_id from messages\r\n" +
                "inner join annotations\r\n" +
                "on annotations.annotation_id=messages.annotation_id\r\n" +
                "where annotations.project_id=" + iProjectID.ToString() + ") messages");

                m_DBConnector.ExecuteNonQuery(usercolumns.ToString());
            }
        }
        /// <summary>
        /// This function adds receivers to the database.
        /// </summary>
        public string ReceivedMessages_UpdateReceivedMessageSQLString(List<CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser> users, int iWorkspaceID)
        {
            // this sql function is going to make sure the message is sent to the users if the receiver is not a member of the project
            StringBuilder usercolumns = new StringBuilder();
            foreach (CommonControls.Code.MainPlayer.Data.WorkspaceDetails.WorkspaceUser u in users)
            {
                string column = "select " + u.workspaceUser.ID.ToString() + " as userID";
                if (usercolumns.Length != 0)
                {
                    usercolumns.Append(" union ");
                }
                usercolumns.Append(column);
            }

            if (usercolumns.Length > 0)
            {
                usercolumns.Insert(0, "insert into receivedmessages (receiver_id, message_id, message_received) \r\n" +
                "select users.userID, messages.message_id, false from\r\n" +
                "(\r\n" +
                " select\r\n" +
                " users.userID from\r\n" +
                " (");
                usercolumns.Append(" ) \r\n users\r\n where users.userID not in (select member_id from projectmembers where project_id in (select project_id from projects where workspace_id=@workspaceID))\r\n" +
                ") users\r\n" +
                ",\r\n" +
                "(\r\n" +
                "select message_id,sender_id from messages\r\n" +
                "inner join annotations\r\n" +
                "on annotations.annotation_id=messages.annotation_id\r\n" +
                "where annotations.project_id in (select project_id from projects where workspace_id=@workspaceID)) messages");
            }
            return usercolumns.ToString();
        }

        /// <summary>
        /// This function updates the current annotation shape in the database.
        /// </summary>
        /// <param name="annotationShape">This is the annotation shape that will be updated in the database.</param>
        /// <param name="dblRatioX">This is the new x-coordinate of where it should start.</param>
        /// <param name="dblRatioY">This is the new y-coordinate of where it should start.</param>
        /// <param name="dblRatioWidth">This is the new width of the shape.</param>
        /// <param name="dblRatioLength">This is the new height of the shape.</param>
        public void annotations_UpdateAnnotationShape(AnnotationDrawingShape annotationShape, double dblRatioX, double dblRatioY, double dblRatioWidth, double dblRatioLength)
        {
            if (annotationShape != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@id", annotationShape.ID);
                parameters.Add("@colour", annotationShape.colour);
                parameters.Add("@shape", (int)annotationShape.drawMode);
                parameters.Add("@text", annotationShape.Text);
                parameters.Add("@line_type", (int)annotationShape.LineType);
                parameters.Add("@line_thickness", annotationShape.LineThickness);
                parameters.Add("@fontName", annotationShape.FontName);
                parameters.Add("@fontSize", annotationShape.FontSize);
                parameters.Add("@xPos", dblRatioX);
                parameters.Add("@yPos", dblRatioY);
                parameters.Add("@width", dblRatioWidth);
                parameters.Add("@length", dblRatioLength);
                
                // Coordinates are fractions of the player area, as computed in
                // WriteAnnotationShapeToDatabase.
                m_DBConnector.ExecuteNonQuery("UPDATE annotationshapes set colour=@colour, shape=@shape, annotation_shape_text=@text, line_type=@line_type, line_thickness=@line_thickness, font_name=@fontName,\r\n" +
                "font_size=@fontSize, xpos=@xPos, ypos=@yPos, width=@width, length=@length where shape_id=@id", parameters);
            }
        }

        /// <summary>
        /// This function updates the current annotation shape in the database.
        /// </summary>
        /// <param name="annotationShape">This is the annotation shape that will be updated in the database.</param>
        public void annotations_UpdateAnnotationShape(AnnotationDrawingShape annotationShape)
        {
            if (annotationShape != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@id", annotationShape.ID);
                parameters.Add("@colour", annotationShape.colour);
                parameters.Add("@shape", (int)annotationShape.drawMode);
                parameters.Add("@text", annotationShape.Text);
                parameters.Add("@line_type", (int)annotationShape.LineType);
                parameters.Add("@line_thickness", annotationShape.LineThickness);
                parameters.Add("@fontName", annotationShape.FontName);
                parameters.Add("@fontSize", annotationShape.FontSize);
                parameters.Add("@originalHeight", annotationShape.OriginalHeight);

                m_DBConnector.ExecuteNonQuery("UPDATE annotationshapes set colour=@colour, shape=@shape, annotation_shape_text=@text, line_type=@line_type, line_thickness=@line_thickness, font_name=@fontName,\r\n" +
                "font_size=@fontSize,original_height=@originalHeight where shape_id=@id", parameters);
            }
        }

        /// <summary>
        /// This function updates the annotation shape in the database.
        /// </summary>
        /// <param name="annotationShapes">This is a list of annotationshapes that we want to update in the database</param>
        public void UpdateAnnotationShapePropertiesInDatabase(List<AnnotationDrawingShape> annotationShapes)
        {
            if (annotationShapes != null && annotationShapes.Count > 0)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // One statement updates every shape by joining a VALUES list on shape_id. Shape
                // IDs that do not exist are ignored.
                StringBuilder sbQuery = new StringBuilder("update annotationshapes as a set\r\n" +
                "colour=c.colour, shape=c.shape, annotation_shape_text=c.annotation_shape_text, \r\n" +
                "line_type=c.line_type, line_thickness=c.line_thickness, font_name=c.font_name,font_size=c.font_size,\r\n" +
                "original_height=c.original_height\r\n" +
                "from (values");
                for (int i = 0; i < annotationShapes.Count; i++)
                {
                    AnnotationDrawingShape shape = annotationShapes[i];
                    string sID = "@id" + i.ToString();
                    string sColour = "@colour" + i.ToString();
                    string sShape = "@shape" + i.ToString();
                    string sText = "@text" + i.ToString();
                    string sLineType = "@line_type" + i.ToString();
                    string sLineThickness = "@line_thickness" + i.ToString();
                    string sFontName = "@fontName" + i.ToString();
                    string sFontSize = "@fontSize" + i.ToString();
                    string sOriginalHeight = "@originalHeight" + i.ToString();

                    parameters.Add(sID, shape.ID);
                    parameters.Add(sColour, shape.colour);
                    parameters.Add(sShape, (int)shape.drawMode);
                    parameters.Add(sText, shape.Text);
                    parameters.Add(sLineType, (int)shape.LineType);
                    parameters.Add(sLineThickness, shape.LineThickness);
                    parameters.Add(sFontName, shape.FontName);
                    parameters.Add(sFontSize, shape.FontSize);
                    parameters.Add(sOriginalHeight, shape.OriginalHeight);


                    if (i > 0)
                        sbQuery.Append(",");
                    sbQuery.Append("(" + sID + "," + sColour + "," + sShape + "," + sText + "," + sLineType + "," + sLineThickness + "," + sFontName + "," + sFontSize + "," + sOriginalHeight + ")");
                }
                sbQuery.Append(") as c(shape_id,colour,shape,annotation_shape_text,line_type,line_thickness,\r\n" +
                    "font_name,font_size,original_height) where c.shape_id=a.shape_id");

                m_DBConnector.ExecuteNonQuery(sbQuery.ToString(), parameters);
            }
        }


        /// <summary>
        /// This function updates the essence annotation in the database.
        /// </summary>
        /// <param name="priority">This is the priority of the annotation which we want to update.</param>
        public void annotations_UpdateAnnotationPriority(AnnotationPriority priority)
        {
            if (priority != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@id", priority.AnnotationID);
                parameters.Add("@priority", priority.Priority);
                m_DBConnector.ExecuteNonQuery("UPDATE annotations set priority=@priority where annotation_id=@id", parameters);
            }
        }

        /// <summary>
        /// This function updates the dimensions of the selected annotation.
        /// </summary>
        /// <param name="annotationShape">This is the annotation shape that we want to update in the database.</param>
        /// <param name="dblRatioX">This is the new x-coordinate of where it should start.</param>
        /// <param name="dblRatioY">This is the new y-coordinate of where it should start.</param>
        /// <param name="dblWidthPercent">This is the new width of the shape.</param>
        /// <param name="dblHeightPercent">This is the new height of the shape.</param>
        public void annotations_UpdateAnnotationShapeDimensions(AnnotationDrawingShape annotationShape, double dblRatioX, double dblRatioY, double dblWidthPercent, double dblHeightPercent)
        {
            if (annotationShape != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@id", annotationShape.ID);
                parameters.Add("@xPos", dblRatioX);
                parameters.Add("@yPos", dblRatioY);
                parameters.Add("@width", dblWidthPercent);
                parameters.Add("@length", dblHeightPercent);
                parameters.Add("@text", annotationShape.Text);
                m_DBConnector.ExecuteNonQuery("UPDATE annotationshapes set\r\n" +
                "xpos=@xPos, ypos=@yPos,width=@width, length=@length, annotation_shape_text=@text where shape_id=@id", parameters);
            }
        }

        /// <summary>
        /// This function updates the position of the current annotation shape in the database.
        /// </summary>
        /// <param name="annotationShape">This is the annotation shape that we want to update in the database.</param>
        /// <param name="dblRatioX">This is the new x-coordinate of where it should start.</param>
        /// <param name="dblRatioY">This is the new y-coordinate of where it should start.</param>
        public void annotations_UpdateAnnotationShapePos(AnnotationDrawingShape annotationShape, double dblRatioX, double dblRatioY)
        {
            if (annotationShape != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@id", annotationShape.ID);
                parameters.Add("@xPos", dblRatioX);
                parameters.Add("@yPos", dblRatioY);
                m_DBConnector.ExecuteNonQuery("UPDATE annotationshapes set\r\n" +
                "xpos=@xPos, ypos=@yPos where shape_id=@id", parameters);
            }
        }

        /// <summary>
        /// This function updates the position of annotation shapes in the database.
        /// </summary>
        /// <param name="shapes">This is a list of annotation shapes that we want to update in the database.</param>
        public void annotations_UpdateAnnotationShapePos(List<AnnotationDrawingShape> shapes)
        {
            if (shapes != null && shapes.Count > 0)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Positions come from the shapes' StartXPerCent and StartYPerCent, not from
                // passed-in ratios.
                StringBuilder sbQuery = new StringBuilder("update annotationshapes as a set xpos=c.xpos,ypos=c.ypos\r\n" +
                "from (values");
                for (int i = 0; i < shapes.Count; i++)
                {
                    AnnotationDrawingShape shape = shapes[i];
                    string sID = "@id" + i.ToString();
                    string sXpos = "@xpos" + i.ToString();
                    string sYpos = "@ypos" + i.ToString();

                    parameters.Add(sID, shape.ID);
                    parameters.Add(sXpos, shape.StartXPerCent);
                    parameters.Add(sYpos, shape.StartYPerCent);

                    if (i > 0)
                        sbQuery.Append(",");
                    sbQuery.Append("(" + sID + "," + sXpos + "," + sYpos + ")");
                }
                sbQuery.Append(") as c(shape_id,xpos,ypos) where c.shape_id=a.shape_id");

                m_DBConnector.ExecuteNonQuery(sbQuery.ToString(), parameters);
            }
        }

        /// <summary>
        /// This function writes new shape settings to the database.
        /// </summary>
        /// <param name="annotationShape">This is the annotation shape that will be updated in the database.</param>
        /// <param name="dblRatioX">This is the new x-coordinate of where it should start.</param>
        /// <param name="dblRatioY">This is the new y-coordinate of where it should start.</param>
        /// <param name="dblRatioWidth">This is the new width of the shape.</param>
        /// <param name="dblRatioLength">This is the new height of the shape.</param>
        /// <param name="iAnnotationID">This is the ID of the annotation.</param>
        /// <returns>This function returns the ID of the annotationshape that was written to the database or -1 if failed (e.g. if it was an update, it returns the ID of the shape that was updated).</returns>
        public int annotations_InsertOrUpdateAnnotationShape(AnnotationDrawingShape annotationShape, double dblRatioX, double dblRatioY, double dblRatioWidth, double dblRatioLength, int iAnnotationID)
        {
            if (annotationShape != null)
            {
                // An existing shape is updated in place and keeps its ID. A new shape is inserted
                // under iAnnotationID, and its generated shape_id is returned.
                if (annotations_AnnotationshapeExists(annotationShape.ID))
                {
                    annotations_UpdateAnnotationShape(annotationShape, dblRatioX, dblRatioY, dblRatioWidth, dblRatioLength);
                    return annotationShape.ID;
                }
                else
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("@id", iAnnotationID);
                    parameters.Add("@colour", annotationShape.colour);
                    parameters.Add("@shape", (int)annotationShape.drawMode);
                    parameters.Add("@text", annotationShape.Text);
                    parameters.Add("@line_type", (int)annotationShape.LineType);
                    parameters.Add("@line_thickness", annotationShape.LineThickness);
                    parameters.Add("@fontName", annotationShape.FontName);
                    parameters.Add("@fontSize", annotationShape.FontSize);
                    parameters.Add("@xPos", dblRatioX);
                    parameters.Add("@yPos", dblRatioY);
                    parameters.Add("@width", dblRatioWidth);
                    parameters.Add("@length", dblRatioLength);
                    parameters.Add("@originalHeight", annotationShape.OriginalHeight);
                    return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO annotationshapes (annotation_id, colour, shape, annotation_shape_text, line_type, line_thickness, font_name, font_size, xpos, ypos, width, length, original_height) VALUES\r\n" +
                        "(@id,@colour,@shape,@text,@line_type,@line_thickness,@fontName,@fontSize,@xPos,@yPos,@width,@length,@originalHeight) returning shape_id", parameters);
                }            
            }
            return -1;
        }

        public void annotations_UpdateAnnotationsTimings(List<Annotation> listUpdatedAnnotations)
        {
            if (listUpdatedAnnotations != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Timecodes are sent as typed text arrays, while IDs and frame numbers are
                // inlined. All four arrays are unnested in parallel, so they must stay the same
                // length and order.
                parameters.Add("@controlTimecodes", new cNpgsqlConnector.ValueWithType() { type = NpgsqlDbType.Array | NpgsqlDbType.Text, value = listUpdatedAnnotations.Select(x => x.controlTimecode.ToString()).ToList() });
                parameters.Add("@timecodes", new cNpgsqlConnector.ValueWithType() { type = NpgsqlDbType.Array | NpgsqlDbType.Text, value = listUpdatedAnnotations.Select(x => x.timecode.ToString()).ToList() });
                StringBuilder sbQuery = new StringBuilder("update annotations set frame_number = data_table.frame_number, ctc = data_table.ctc, timecode = data_table.timecode from (select ");
                string sAnnotationIDs = "unnest(array[" + listUpdatedAnnotations.Select(x => x.AnnotationID.ToString()).sJoin(',') + "]) as annotation_id,";
                string sFrameNumbers = "unnest(array[" + listUpdatedAnnotations.Select(x => x.frameNumber.ToString()).sJoin(',') + "]) as frame_number,";
                string sControlTCs = "unnest(@controlTimecodes) as ctc,";
                string sTimecodes = "unnest(@timecodes) as timecode";
                sbQuery.Append(sAnnotationIDs);
                sbQuery.Append(sFrameNumbers);
                sbQuery.Append(sControlTCs);
                sbQuery.Append(sTimecodes);
                sbQuery.Append(") as data_table where annotations.annotation_id = data_table.annotation_id");

                m_DBConnector.ExecuteNonQuery(sbQuery.ToString(), parameters);
            }
        }

        /// <summary>
        /// This function updates an annotation in the database
        /// </summary>
        /// <param name="annotation">This is the annotation object to be updated</param>
        /// <param name="iProjectID">This is the project ID of the annotation</param>
        /// <returns>This function returns the ID of the annotation that was updated</returns>
        public int annotations_UpdateAnnotation(Annotation annotation, int iProjectID)
        {
            if (annotation != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@projectID", iProjectID);
                parameters.Add("@frame", annotation.frameNumber);
                parameters.Add("@username", annotation.user);
                parameters.Add("@colour", annotation.colour);
                parameters.Add("@timestamp", annotation.timeStamp);
                parameters.Add("@text", annotation.annotationText);
                // Matches by project and frame number rather than by ID. If no row matches,
                // ExecuteSQL_to decides what is returned.
                return m_DBConnector.ExecuteSQL_to<int>("UPDATE annotations set username=@username, colour=@colour,\r\n" +
                "time_stamp=TO_TIMESTAMP(@timestamp,'DD.MM.YYYY:HH24:MI:SS.MS'), annotation_text=@text where project_id=@projectID and frame_number=@frame returning annotation_id", parameters);
            }
            return -1;
        }

        /// <summary>
        /// This function writes an annotation to the database.
        /// </summary>
        /// <param name="annotation">This is the annotation which we want to write to the database.</param>
        /// <param name="iProjectID">This is the project ID of the annotation.</param>
        /// <returns>This function returns the id of the annotation that as written to the database.</returns>
        public int annotations_InsertOrUpdateAnnotation(Annotation annotation, int iProjectID)
        {
            if (annotation != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@annotationID", annotation.AnnotationID);
                parameters.Add("@projectID", iProjectID);
                parameters.Add("@frame", annotation.frameNumber);
                parameters.Add("@username", annotation.user);
                parameters.Add("@colour", annotation.colour);
                parameters.Add("@timestamp", annotation.timeStamp);
                parameters.Add("@text", annotation.annotationText);
                parameters.Add("@priority", annotation.Priority);
                parameters.Add("@tc", annotation.timecode);
                parameters.Add("@time", annotation.time);
                // Detections are sent as JSON typed explicitly, so the column receives json rather
                // than text.
                parameters.Add("@dataDetection", new cNpgsqlConnector.ValueWithType() { value = JsonConvert.SerializeObject(annotation.DataDetections), type = NpgsqlDbType.Json});
                parameters.Add("@type", (int)annotation.type);
                return m_DBConnector.ExecuteSQL_to<int>("select update_annotation(@annotationID,@projectID,@frame,@username,@colour,@timestamp,@text,@priority,@dataDetection,@tc,@time,@type)", parameters);
            }
            return -1;
        }

        /// <summary>
        /// This function inserts annotations and an important message regarding the annotation to be sent (if necessary).
        /// </summary>
        /// <param name="listQCAnnotations">This is a list of annotations to be written to the database.</param>
        /// <param name="generalMessages">This is a list of general annotations to be written to the database.</param>
        /// <param name="iProjectID">This is the project ID of the annotation.</param>
        /// <param name="iSenderID">This is the user ID of the person who send the annotations.</param>
        /// <param name="iMessageSource">This is the message source of the annotations.</param>
        /// <param name="bStoreAsFramesOnly">If true, the frame number will be inserted to the database. If false, the position reference member from the database will be used to determine which value is inserted.</param>
        /// <param name="useTransaction">Whether or not to use a transaction.</param>
        public void annotations_InsertAnnotationFromQCReport(List<QCReportAnnotation> listQCAnnotations, List<string> generalMessages, int iProjectID, int iSenderID, int iMessageSource, bool bStoreAsFramesOnly = false, bool useTransaction = true)
        {
            try
            {
                // Pass false when a caller already holds a transaction on this connector.
                if (useTransaction)
                {
                    m_DBConnector.BeginTransaction();
                }

                // there is a setting (annotation_position_reference) we need to know in order to determine which annotation to use
                // 0 = frames, 1 = time, 2 = timecode
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@projectID", iProjectID);
                string sql = "select annotation_position_reference from projects where project_id=@projectID";
                DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);
                int iPositionReference = 0;
                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    iPositionReference = Convert.ToInt32(dt.Rows[0]["annotation_position_reference"]);
                }


                StringBuilder sbQuery = new StringBuilder();

                Dictionary<string, QCReportAnnotation> dicAnnotationsToInsertByFrame = new Dictionary<string,QCReportAnnotation>();
                Dictionary<string, QCReportAnnotation> dicAnnotationsToInsertByTime = new Dictionary<string, QCReportAnnotation>();
                Dictionary<string, QCReportAnnotation> dicAnnotationsToInsertByTimecode = new Dictionary<string, QCReportAnnotation>();

                bool bPreviousRow = false; // were previous annotations inserted in this batch

                if (listQCAnnotations != null && listQCAnnotations.Count > 0)
                {
                    parameters = new Dictionary<string, object>();
                    parameters.Add("@projectID", iProjectID);
                    for (int i = 0; i < listQCAnnotations.Count; i++)
                    {
                        // create new string builder for each annotation because we want to use a unique parameter name for the message
                        StringBuilder annotationQuery = new StringBuilder();
                        annotationQuery.Append("INSERT INTO annotations (project_id, frame_number,frame_number_end, username, colour, time_stamp, annotation_text, priority,ctc,timecode,timecode_end,time,time_end, type, data_detection) VALUES ");
                        QCReportAnnotation qcAnnotation = listQCAnnotations[i];
                        // tmpQCAnnotation always holds the incoming item. qcAnnotation may be
                        // swapped below for an earlier item in this batch with the same timing, so
                        // its messages attach to that one.
                        QCReportAnnotation tmpQCAnnotation = qcAnnotation;
                        // Only items without an ID (-1) are processed. Items that already have an
                        // ID are skipped completely, including their messages.
                        if (qcAnnotation.annotation.AnnotationID == -1)
                        {
                            // insert the annotation if it is new, else just add the message to an existing annotation
                            long? iFrameNumberStart = null;
                            long? iFrameNumberEnd = null;
                            string sTimecode = null;
                            string sTimecodeEnd = null;
                            string sTime = null;
                            string sTimeEnd = null;

                            int iAnnotationID = tmpQCAnnotation.annotation.AnnotationID;
                            int iExistingPriority = -1; // priority of the annotation if it exists depends which setting is set and which annotations are available
                            bool bInsertByFrames = (iPositionReference == 0);
                            bool bInsertByTime = (iPositionReference == 1);

                            // reported might want to store as frames only since we will be transforming to smpte
                            if(bStoreAsFramesOnly)
                            {
                                bInsertByFrames = true;
                                bInsertByTime = false;
                            }

                            // With no start or end frame, the item falls back to time if it also
                            // lacks both timecodes, and to timecode otherwise. This overrides both
                            // the project setting and bStoreAsFramesOnly.
                            if (!tmpQCAnnotation.annotation.frameNumber.HasValue)
                            {
                                if (!tmpQCAnnotation.annotation.frameNumber_end.HasValue)
                                {
                                    if(tmpQCAnnotation.annotation.timecode == null && tmpQCAnnotation.annotation.timecode_end == null)
                                    {
                                        bInsertByFrames = false;
                                        bInsertByTime = true;
                                    }
                                    else
                                    {
                                        bInsertByFrames = false;
                                        bInsertByTime = false;
                                    }
                                }
                            }

                            // When identical timings are not allowed, a match on the same start
                            // and end in this project reuses that annotation. A match within the
                            // current batch reuses the earlier item through the dictionary keyed
                            // "start,end".
                            if (!AppSettingsManager.Instance.data.annotations.allowImportAnnotationsWithIdenticalTiming)
                            {
                                if (bInsertByFrames)
                                {
                                    iFrameNumberStart = tmpQCAnnotation.annotation.frameNumber;
                                    iFrameNumberEnd = tmpQCAnnotation.annotation.frameNumber_end;

                                    // The indexer is used rather than Add, because these keys are
                                    // overwritten on every loop iteration.
                                    parameters["@startFrame"] = iFrameNumberStart;
                                    parameters["@endFrame"] = iFrameNumberEnd;

                                    int iAnotID = -1;
                                    sql = "select annotation_id, priority from annotations where frame_number=@startFrame and frame_number_end=@endFrame and project_id=@projectID";
                                    dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);
                                    if ((dt != null) && (dt.Rows.Count > 0))
                                    {
                                        iAnotID = Convert.ToInt32(dt.Rows[0]["annotation_id"]);
                                        iExistingPriority = Convert.ToInt32(dt.Rows[0]["priority"]);
                                    }
                                    if (iAnotID > 0) // an annotation exists in the database, we just want to add a message to it if necessary
                                    {
                                        iAnnotationID = iAnotID;
                                    }
                                    else if (!dicAnnotationsToInsertByFrame.ContainsKey(iFrameNumberStart + "," + iFrameNumberEnd)) // they are equal
                                        dicAnnotationsToInsertByFrame[iFrameNumberStart + "," + iFrameNumberEnd] = qcAnnotation;
                                    else // already exists in the dictionary, we don't want to add duplicates
                                    {
                                        qcAnnotation = dicAnnotationsToInsertByFrame[iFrameNumberStart + "," + iFrameNumberEnd];
                                        // Reads the ID from the earlier item in this batch, which
                                        // the insert below wrote back to it.
                                        iAnnotationID = qcAnnotation.annotation.AnnotationID;
                                    }
                                }
                                else if (bInsertByTime)
                                {
                                    sTime = tmpQCAnnotation.annotation.time;
                                    sTimeEnd = tmpQCAnnotation.annotation.time_end;

                                    parameters["@startTime"] = sTime;
                                    parameters["@endTime"] = sTimeEnd;

                                    sql = "select annotation_id, priority from annotations where time=@startTime and time_end=@endTime and project_id=@projectID";
                                    int iAnotID = -1;
                                    dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);
                                    if ((dt != null) && (dt.Rows.Count > 0))
                                    {
                                        iAnotID = Convert.ToInt32(dt.Rows[0]["annotation_id"]);
                                        iExistingPriority = Convert.ToInt32(dt.Rows[0]["priority"]);
                                    }
                                    if (iAnotID > 0) // an annotation exists in the database, we just want to add a message to it if necessary
                                    {
                                        iAnnotationID = iAnotID;
                                    }
                                    else if (!dicAnnotationsToInsertByTime.ContainsKey(sTime + "," + sTimeEnd)) // they are equal
                                        dicAnnotationsToInsertByTime[sTime + "," + sTimeEnd] = qcAnnotation;
                                    else // already exists in the dictionary, we don't want to add duplicates
                                    {
                                        qcAnnotation = dicAnnotationsToInsertByTime[sTime + "," + sTimeEnd];
                                        iAnnotationID = qcAnnotation.annotation.AnnotationID;
                                    }
                                }
                                else if (!bInsertByFrames && !bInsertByTime)
                                {
                                    sTimecode = tmpQCAnnotation.annotation.timecode;
                                    sTimecodeEnd = tmpQCAnnotation.annotation.timecode_end;
                                    // True when start and end timecode are equal, including both
                                    // null. That case is matched against an existing row whose
                                    // timecode_end reads as an empty string.
                                    var timecodeEndIsEmpty = (sTimecode == sTimecodeEnd);
                                    parameters["@startTimecode"] = sTimecode;

                                    // Matches on the start timecode only. The end is compared in
                                    // code against the first returned row only.
                                    sql = "select annotation_id, priority, timecode_end from annotations where timecode=@startTimecode and project_id=@projectID";
                                    int iAnotID = -1;
                                    dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);
                                    if ((dt != null) && (dt.Rows.Count > 0))
                                    {
                                        // do this extra check to compare start time codes, an annotation in the same tc is possible
                                        // for it to not have a timecode_end and then we would still want to import it anyway
                                        var matchingEndTimecodeExists = false;
                                        var updatedInsertingTimecodeEnd = dt.Rows[0]["timecode_end"].ToString();

                                        // A database null becomes "" through ToString, so an empty
                                        // end in the database matches an incoming annotation whose
                                        // end equals its start.
                                        if (updatedInsertingTimecodeEnd == "" && timecodeEndIsEmpty)
                                        {
                                            matchingEndTimecodeExists = true;
                                        }
                                        else if(updatedInsertingTimecodeEnd == sTimecodeEnd)
                                        {
                                            matchingEndTimecodeExists = true;
                                        }

                                        if (matchingEndTimecodeExists)
                                        {
                                            iAnotID = Convert.ToInt32(dt.Rows[0]["annotation_id"]);
                                            iExistingPriority = Convert.ToInt32(dt.Rows[0]["priority"]);
                                        }
                                    }

                                    if (iAnotID > 0) // an annotation exists in the database, we just want to add a message to it if necessary
                                    {
                                        iAnnotationID = iAnotID;
                                    }
                                    else if (!dicAnnotationsToInsertByTimecode.ContainsKey(sTimecode + "," + sTimecodeEnd)) // they are equal
                                        dicAnnotationsToInsertByTimecode[sTimecode + "," + sTimecodeEnd] = qcAnnotation;
                                    else // already exists in the dictionary, we don't want to add duplicates
                                    {
                                        qcAnnotation = dicAnnotationsToInsertByTimecode[sTimecode + "," + sTimecodeEnd];
                                        iAnnotationID = qcAnnotation.annotation.AnnotationID;
                                    }
                                }
                            }
                            else
                            {
                                // When duplicates are allowed, every timing field is stored as
                                // given and no lookup is made, so iAnnotationID stays -1 and a new
                                // row is always inserted.
                                iFrameNumberStart = tmpQCAnnotation.annotation.frameNumber;
                                iFrameNumberEnd = tmpQCAnnotation.annotation.frameNumber_end;
                                sTime = tmpQCAnnotation.annotation.time;
                                sTimeEnd = tmpQCAnnotation.annotation.time_end;
                                sTimecode = tmpQCAnnotation.annotation.timecode;
                                sTimecodeEnd = tmpQCAnnotation.annotation.timecode_end;
                            }

                            if (iAnnotationID == -1) // we didn't find a matching annotation in the database and with this batch, insert a new a new one
                            {
                                // Parameter names carry the item index i, so names from different
                                // iterations never collide in the shared dictionary.
                                parameters.Add("@frameNumber" + i.ToString(), iFrameNumberStart);
                                parameters.Add("@frameNumberEnd" + i.ToString(), iFrameNumberEnd);
                                parameters.Add("@user" + i.ToString(), qcAnnotation.annotation.user);
                                parameters.Add("@colour" + i.ToString(), qcAnnotation.annotation.colour);
                                parameters.Add("@timeStamp" + i.ToString(), qcAnnotation.annotation.timeStamp);
                                parameters.Add("@annotationText" + i.ToString(), qcAnnotation.annotation.annotationText);
                                parameters.Add("@priority" + i.ToString(), qcAnnotation.annotation.Priority);
                                parameters.Add("@ctc" + i.ToString(), qcAnnotation.annotation.controlTimecode);
                                parameters.Add("@timecode" + i.ToString(), sTimecode);
                                parameters.Add("@timecodeEnd" + i.ToString(), sTimecodeEnd);
                                parameters.Add("@time" + i.ToString(), sTime);
                                parameters.Add("@timeEnd" + i.ToString(), sTimeEnd);
                                parameters.Add("@type" + i.ToString(), (int)qcAnnotation.annotation.type);
                                parameters.Add("@dataDetection" + i.ToString(), new cNpgsqlConnector.ValueWithType() { value = JsonConvert.SerializeObject(qcAnnotation.annotation.DataDetections), type = NpgsqlDbType.Json });

                                string annotationString = "(@projectID,@frameNumber" + i.ToString() + ",@frameNumberEnd" + i.ToString() + ",@user" + i.ToString() + ",@colour" + i.ToString() + ",TO_TIMESTAMP(@timeStamp" + i.ToString() + ",'DD.MM.YYYY:HH24:MI:SS.MS'),@annotationText" + i.ToString() + ",@priority" + i.ToString()
                                    + ",@ctc" + i.ToString() + ",@timecode" + i.ToString() + ",@timecodeEnd" + i.ToString() + ",@time" + i.ToString() + ",@timeEnd" + i.ToString() + ",@type" + i.ToString() + ",@dataDetection" + i.ToString() + ")";
                                annotationQuery.Append(annotationString);
                                annotationQuery.Append(" returning annotation_id"); // we want to use this to get its ID and insert messages into the database
                                iAnnotationID = m_DBConnector.ExecuteSQL_to<int>(annotationQuery.ToString(), parameters);
                                qcAnnotation.annotation.AnnotationID = iAnnotationID;
                            }
                            else
                            {
                                // priority is an integer where 1 is the highest priority and 5 is the lowest. A general annotation only has a priority of 5
                                if (qcAnnotation.annotation.Priority < iExistingPriority)
                                {
                                    Dictionary<string, object> tmpParameters = new Dictionary<string, object>();
                                    tmpParameters.Add("@priority", qcAnnotation.annotation.Priority);
                                    tmpParameters.Add("@annotationID", iAnnotationID);
                                    string sqlUpdate = "update annotations set priority=@priority where annotation_id=@annotationID";
                                    m_DBConnector.ExecuteNonQuery(sqlUpdate, tmpParameters);
                                }
                            }

                            // insert the incoming item's messages, on the earlier item of the batch when it was swapped
                            if (tmpQCAnnotation.annotationMessages != null)
                            {
                                StringBuilder annotationMessageQuery = new StringBuilder();
                                bPreviousRow = false;
                                for (int j = 0; j < tmpQCAnnotation.annotationMessages.Count; j++)
                                {
                                    string sAnnotationMessage = tmpQCAnnotation.annotationMessages[j];

                                    // Message parameters are written by indexer, so the same
                                    // "@message" names are reused across annotations in the shared
                                    // dictionary.
                                    parameters["@message" + j.ToString()] = sAnnotationMessage;
                                    parameters["@annotationID"] = iAnnotationID;
                                    if (bPreviousRow)
                                        annotationMessageQuery.Append(";");
                                    annotationMessageQuery.Append("select mess_id, ts from insert_message(@message" + j.ToString() + "," + iSenderID.ToString() + ",@annotationID," + iMessageSource.ToString() + ")");
                                    bPreviousRow = true;
                                }

                                if (bPreviousRow)
                                    m_DBConnector.ExecuteNonQuery(annotationMessageQuery.ToString(), parameters);
                            }
                        }
                    }
                }

                // insert the general annotations
                if (generalMessages != null)
                {
                    // General messages continue the same bPreviousRow flag. A ";" may therefore be
                    // prepended even to the first general message, which gives an empty statement
                    // at the start of the batch.
                    int k = 0;
                    StringBuilder generalMessageQuery = new StringBuilder();
                    foreach (string sGeneralMessage in generalMessages)
                    {
                        if (bPreviousRow)
                            generalMessageQuery.Append(";");
                        parameters.Add("@generalmessage" + k.ToString(), sGeneralMessage);
                        generalMessageQuery.Append("select mess_id, ts from insert_general_message(@generalmessage" + k.ToString() + "," + iSenderID.ToString() + "," + iProjectID.ToString() + "," + iMessageSource.ToString() + ")");
                        bPreviousRow = true;
                        k++;
                    }
                    if (bPreviousRow)
                    {
                        m_DBConnector.ExecuteNonQuery(generalMessageQuery.ToString(), parameters);
                    }
                }

                // With useTransaction false the caller owns the transaction. This method then
                // neither commits nor rolls back, and only rethrows.
                if (useTransaction)
                {
                    m_DBConnector.Commit();
                }
            }
            catch (Exception ex)
            {
                if (useTransaction)
                {
                    m_DBConnector.Rollback();
                }
                throw ex;
            }
        }

        /// <summary>
        /// This function returns a datatable containing the results of inserting an annotation.
        /// </summary>
        /// <param name="annotationsMessages">This is a list of annotations with an important message to see if the annotation and message should be added to the database.</param>
        /// <param name="generalMessages">This is a list of general annotations.</param>
        /// <param name="iProjectID">This is the project ID.</param>
        /// <param name="iSenderID">This is the user ID of the person who has sent the annotation message.</param>
        /// <param name="iMessageSource">This is the message source of the annotation.</param>
        /// <param name="bUpdatePreDefinedAnnotations">Update the predefined annotations.</param>
        /// <param name="bStoreAsFramesOnly">If true, the frame number will be inserted to the database. If false, the position reference member from the database will be used.</param>
        public void annotations_InsertAnnotationMessages(List<AnnotationMessagesHelper> annotationsMessages,List<string> generalMessages, int iProjectID, int iSenderID, int iMessageSource,
            bool bUpdatePreDefinedAnnotations = false,bool bStoreAsFramesOnly = false)
        {
            try
            {
                m_DBConnector.BeginTransaction();

                Dictionary<long, int> dicFrameMap = new Dictionary<long, int>();

                // there is a setting (annotation_position_reference) we need to know in order to determine which annotation to use
                // 0 = frames, 1 = time, 2 = timecode
                Dictionary<string,object> parameters = new Dictionary<string, object>();
                parameters.Add("@projectID", iProjectID);
                string sql = "select annotation_position_reference from projects where project_id=@projectID";
                DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);
                int iPositionReference = 0;
                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    iPositionReference = Convert.ToInt32(dt.Rows[0]["annotation_position_reference"]);
                }

                parameters = new Dictionary<string, object>();
                // Distinct frame numbers, possibly including null, are used for one lookup of
                // existing annotations instead of one query per frame.
                List<long?> lstFrames = annotationsMessages.Select(a => a.annotation.frameNumber).Distinct().ToList();
                if (lstFrames.Count > 0)
                {
                    string sqlQuery = @"
SELECT
annotation_id,
frame_number
FROM annotations
WHERE
project_id = @projectID and
frame_number in (@framenumbers)";

                    parameters.Add("@projectID", iProjectID);
                    parameters.Add("@framenumbers", lstFrames);
                    dt = m_DBConnector.ExecuteSQL_to_DataTable(sqlQuery, parameters);
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            long iKey = Convert.ToInt64(row["frame_number"]);
                            int iValue = Convert.ToInt32(row["annotation_id"]);

                            // When several annotations share a frame, the last row read wins.
                            if (dicFrameMap.ContainsKey(iKey))
                                dicFrameMap[iKey] = iValue;
                            else
                                dicFrameMap.Add(iKey, iValue);
                        }
                    }
                }

                // sort the annotations so they are ordered by frame number and then by annotation.addToDB in descending order
                // what this is doing is ensuring QC annotations that are to be added along with a message are put first before messages with
                // no annotation (if we had 23 messages on the 10th frame we only want the first one to be added with the annotation) so we want it sorted like this:

                /*
                ColumnA1|ColumnA2|ColumnA3
                real annotation (true) | 10 | some sort of message
                real annotation (true) | 12 | some sort of message
                message (false) | 10 | some sort of message
                message (false) | 10 | some sort of message
                */

                // The reason why we do this is because this is only used by QC reports, we already sort the annotations in the addons and insert at the correct priority
                // if we have two messages with the same frame number, we just want to add the first one. If this is used by addons or something else, we need to insert messages
                // as well at any time
                annotationsMessages = annotationsMessages.OrderBy(a => a.annotation.frameNumber).ThenByDescending(a => a.addToDB).ToList();

                // insert any annotations if they don't exist first, and update the priority if its greater
                List<int> lstPriorityChange = new List<int>();
                // Shared between the annotation loop and the message batch below. It is reset
                // before the messages are built, so that batch starts without a leading separator.
                bool bPreviousRow = false; // were previous annotations inserted in this batch
                int iCount = 0;
                foreach (AnnotationMessagesHelper annotationMessage in annotationsMessages)
                {
                    if (annotationMessage.addToDB)
                    {
                        // A frame already in dicFrameMap, whether from the database or from an
                        // earlier row in this batch, is never inserted twice. A null frameNumber
                        // skips the insert entirely.
                        if ((annotationMessage.annotation.frameNumber != null) && !dicFrameMap.ContainsKey((long)annotationMessage.annotation.frameNumber))
                        {
                            // insert a new annotation if it doesn't exist and update the dictionary with the new ID
                            StringBuilder annotationQuery = new StringBuilder();
                            annotationQuery.Append("INSERT INTO annotations (project_id, frame_number, username, colour, time_stamp, annotation_text, priority,ctc,timecode,time) VALUES ");

                            parameters = new Dictionary<string, object>();
                            long? iFrameNumber = null;
                            string sTimecode = null;
                            string sTime = null;

                            // bStoreAsFramesOnly overrides the project's position reference. Only
                            // one of frame, time or timecode is filled; the other two are stored
                            // as null.
                            if (iPositionReference == 0 || bStoreAsFramesOnly)
                            {
                                iFrameNumber = annotationMessage.annotation.frameNumber;
                            }
                            else if (iPositionReference == 1)
                            {
                                sTime = annotationMessage.annotation.time;
                            }
                            else
                            {
                                sTimecode = annotationMessage.annotation.timecode;
                            }

                            parameters.Add("@frameNumber" + iCount.ToString(), iFrameNumber);
                            parameters.Add("@user" + iCount.ToString(), annotationMessage.annotation.user);
                            parameters.Add("@colour" + iCount.ToString(), annotationMessage.annotation.colour);
                            parameters.Add("@timeStamp" + iCount.ToString(), annotationMessage.annotation.timeStamp);
                            parameters.Add("@annotationText" + iCount.ToString(), annotationMessage.annotation.annotationText);
                            parameters.Add("@priority" + iCount.ToString(), annotationMessage.annotation.Priority);
                            parameters.Add("@ctc" + iCount.ToString(), annotationMessage.annotation.controlTimecode);
                            parameters.Add("@timecode" + iCount.ToString(), sTimecode);
                            parameters.Add("@time" + iCount.ToString(), sTime);
                            string annotationString = "(" + iProjectID.ToString() + ",@frameNumber" + iCount.ToString() + ",@user" + iCount.ToString() + ",@colour" + iCount.ToString() + ",TO_TIMESTAMP(@timeStamp" + iCount.ToString() + ",'DD.MM.YYYY:HH24:MI:SS.MS'),@annotationText" + iCount.ToString() + ",@priority" + iCount.ToString()
                                + ",@ctc"+iCount.ToString()+",@timecode"+iCount.ToString()+",@time"+iCount.ToString()+")";
                            annotationQuery.Append(annotationString);
                            annotationQuery.Append(" returning annotation_id"); // we want to use this to get its ID and insert messages into the database
                            dt = m_DBConnector.ExecuteSQL_to_DataTable(annotationQuery.ToString(), parameters);
                            // Stays 0 when the insert returns no row. The map is updated only when
                            // the annotation has a frame number.
                            int iAnnotationID = 0;
                            if ((dt != null) && (dt.Rows.Count > 0))
                            {
                                if (annotationMessage.annotation.frameNumber != null)
                                {
                                    iAnnotationID = Convert.ToInt32(dt.Rows[0]["annotation_id"]);
                                    long iAnnotationMessageFrame = (long)annotationMessage.annotation.frameNumber;
                                    if (dicFrameMap.ContainsKey(iAnnotationMessageFrame))
                                        dicFrameMap[iAnnotationMessageFrame] = iAnnotationID;
                                    else
                                        dicFrameMap.Add(iAnnotationMessageFrame, iAnnotationID);
                                }
                            }

                            iCount++;
                        }
                    }
                }

                // insert the messages
                int iAnnotationIDToUpdate = -1;
                StringBuilder messageQuery = new StringBuilder();
                bPreviousRow = false;
                iCount = 0;
                foreach (AnnotationMessagesHelper annotationMessage in annotationsMessages)
                {
                    if (annotationMessage.addToDB && !string.IsNullOrEmpty(annotationMessage.message))
                    {
                        int iAnnotationID1;
                        // Resolution order is: the map entry for the frame, then the annotation's
                        // own ID. If that is -1, the ID of the previous message in the loop is
                        // reused instead.
                        if (annotationMessage.annotation.frameNumber != null && (annotationMessage.addToDB && dicFrameMap.ContainsKey((long)annotationMessage.annotation.frameNumber)))
                            iAnnotationID1 = dicFrameMap[(long)annotationMessage.annotation.frameNumber];
                        else
                            iAnnotationID1 = annotationMessage.annotation.AnnotationID;

                        // If the first message resolves to -1, iAnnotationIDToUpdate is still -1
                        // and the message goes in with -1 as its annotation ID.
                        if (iAnnotationID1 == -1)
                            iAnnotationID1 = iAnnotationIDToUpdate;

                        iAnnotationIDToUpdate = iAnnotationID1;

                        if (bPreviousRow)
                            messageQuery.Append(";");

                        string sMessage = annotationMessage.message;

                        // add the parameters which will prevent sql injection
                        parameters.Add("@message" + iCount.ToString(), sMessage);
                        parameters.Add("@sender" + iCount.ToString(),iSenderID);
                        parameters.Add("@annotationID" + iCount.ToString(), iAnnotationID1);

                        messageQuery.Append("select mess_id, ts from insert_message(@message" + iCount.ToString() + "," + iSenderID.ToString() + ",@annotationID" + iCount.ToString() + "," + iMessageSource.ToString() + ")");
                        bPreviousRow = true;
                    }
                    // iCount advances for skipped rows too, so parameter suffixes are unique but
                    // not contiguous.
                    iCount++;
                }

                // insert the general annotations
                if (generalMessages != null)
                {
                    // Restarts at 0 because general messages use the "@generalmessage" prefix,
                    // which cannot collide with "@message" names.
                    iCount = 0;
                    foreach (string sGeneralMessage in generalMessages)
                    {
                        if (bPreviousRow)
                            messageQuery.Append(";");
                        parameters.Add("@generalmessage" + iCount.ToString(), sGeneralMessage);
                        messageQuery.Append("select mess_id, ts from insert_general_message(@generalmessage" + iCount.ToString() + "," + iSenderID.ToString() + "," + iProjectID.ToString() + "," + iMessageSource.ToString() + ")");
                        bPreviousRow = true;
                        iCount++;
                    }
                }

                // All annotation and general messages go to the server as one multi-statement
                // batch inside the transaction. Any failure rolls back the inserted annotations as
                // well.
                if (bPreviousRow)
                {
                    m_DBConnector.ExecuteNonQuery(messageQuery.ToString(), parameters);
                }

                // we have to set to true, because we just added the predefined annotations
                if (bUpdatePreDefinedAnnotations)
                {
                    parameters = new Dictionary<string, object>();
                    parameters.Add("@projectID", iProjectID);
                    m_DBConnector.ExecuteNonQuery("update projects set AddedPredefinedAnnotations=true where project_id=@projectID", parameters);
                }
                m_DBConnector.Commit();
            }
            catch (Exception ex)
            {
                m_DBConnector.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// This function updates an annotation in the database.
        /// </summary>
        /// <param name="annotation">This is the annotation to be updated in the database.</param>
        /// <returns>This function returns the ID number of the annotation that was changed.</returns>
        public int annotations_UpdateDataDetectionsAnnotation(Annotation annotation)
        {
            if (annotation != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@annotationID", annotation.AnnotationID);
                parameters.Add("@dataDetection", new cNpgsqlConnector.ValueWithType() { value = JsonConvert.SerializeObject(annotation.DataDetections), type = NpgsqlDbType.Json });
                return m_DBConnector.ExecuteSQL_to<int>("UPDATE annotations set data_detection=@dataDetection where annotation_id=@annotationID returning annotation_id", parameters);
            }
            return -1;
        }
        /// <summary>
        /// This function inserts an annotation to the respective database.
        /// </summary>
        /// <param name="annotation">This is the annotation which we want to write to the database.</param>
        /// <param name="iProjectID">This is the project ID of the annotation.</param>
        /// <returns>This funcion returns the ID of the annotation that was written to the database.</returns>
        public int annotations_InsertAnnotation(Annotation annotation, int iProjectID, Annotation.ANNOTATION_TYPE anType)
        {
            if (annotation != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@projectID", iProjectID);
                parameters.Add("@username", annotation.user);
                parameters.Add("@colour", annotation.colour);
                parameters.Add("@timestamp", annotation.timeStamp);
                parameters.Add("@text", annotation.annotationText);
                parameters.Add("@priority", annotation.Priority);
                parameters.Add("@dataDetection", new cNpgsqlConnector.ValueWithType() { value = JsonConvert.SerializeObject(annotation.DataDetections), type = NpgsqlDbType.Json });
                parameters.Add("@tcStart", annotation.timecode);
                parameters.Add("@tcEnd", annotation.timecode_end);
                parameters.Add("@type", (int)anType);
                parameters.Add("@frameStart", annotation.frameNumber);
                parameters.Add("@frameEnd", annotation.frameNumber_end);
                parameters.Add("@timeStart", annotation.time);
                parameters.Add("@timeEnd", annotation.time_end);
                
                // timeStamp must be text in the form DD.MM.YYYY:HH24:MI:SS.MS, because
                // TO_TIMESTAMP parses it with that pattern.
                return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO annotations(project_id, username, colour, time_stamp, annotation_text, priority, \r\n" +
                "timecode, timecode_end, data_detection, type, frame_number, frame_number_end, time, time_end) VALUES\r\n" +
                "(@projectID, @username, @colour, TO_TIMESTAMP(@timestamp,'DD.MM.YYYY:HH24:MI:SS.MS'),\r\n" +
                "@text,@priority,@tcStart,@tcEnd,@dataDetection,@type,@frameStart,@frameEnd,@timeStart,@timeEnd) returning annotation_id", parameters);
            }
            return -1;
        }

        /// <summary>
        /// This function writes an annotation to the database.
        /// </summary>
        /// <param name="annotation">This is the annotation to be written to the database.</param>
        /// <param name="iProjectID">This is the project ID of the annotation.</param>
        /// <returns>This function returns the ID of the annotation that was written to the database.</returns>
        public int annotations_InsertAnnotation(Annotation annotation, int iProjectID)
        {
            if (annotation != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@projectID", iProjectID);
                parameters.Add("@frame", annotation.frameNumber);
                parameters.Add("@username", annotation.user);
                parameters.Add("@colour", annotation.colour);
                parameters.Add("@timestamp", annotation.timeStamp);
                parameters.Add("@text", annotation.annotationText);
                parameters.Add("@priority", annotation.Priority);
                parameters.Add("@dataDetection", new cNpgsqlConnector.ValueWithType() { value = JsonConvert.SerializeObject(annotation.DataDetections), type = NpgsqlDbType.Json });
                parameters.Add("@tc", annotation.timecode);
                parameters.Add("@time", annotation.time);
                parameters.Add("@type", (int)annotation.type);
                return m_DBConnector.ExecuteSQL_to<int>("select insert_annotation(@projectID,@frame,@username,@colour,@timestamp,@text,@priority,@dataDetection,@tc,@time,@type)", parameters);
            }
            return -1;
        }

        /// <summary>
        /// This function writes the annotation shape to the database.
        /// </summary>
        /// <param name="annotationShape">This is the shape which we want to write to the database.</param>
        /// <param name="iLeft">This is the x-coordinate of where the shape should start.</param>
        /// <param name="iTop">This is the y-coordinate of where the shape should start.</param>
        /// <param name="iWidth">This is the width of the shape.</param>
        /// <param name="iHeight">This is the height of the shape.</param>
        /// <param name="iAnnotationID">This is the ID of the annotation.</param>
        /// <param name="dblDPIX">This is the ratio of displayed pixelsW / actualpixelsW. It is used to calculate the x-coordinate of where the player starts.</param>
        /// <param name="dblDPIY">This is the ratio of displayed pixelsH / actualpixelsH. It is used to calculate the y-coordinate of where the player starts.</param>
        /// <returns>This function returns the ID of the annotationshape that was written to the database.</returns>
        public int WriteAnnotationShapeToDatabase(AnnotationDrawingShape annotationShape, int iLeft, int iTop, int iWidth, int iHeight, int iAnnotationID, double dblDPIX, double dblDPIY)
        {
            if (annotationShape != null)
            {
                // Stores the position as a fraction of the player area rather than in pixels.
                // Example: StartX 100 at DPI ratio 1.25 with iLeft 25 and iWidth 500 gives (125 -
                // 25) / 500 = 0.2. A zero iWidth or iHeight divides by zero in double arithmetic
                // and yields infinity or NaN rather than an exception.
                double dblRatioX = (annotationShape.StartX * dblDPIX - iLeft) / iWidth;
                double dblRatioY = (annotationShape.StartY * dblDPIY - iTop) / iHeight;
                // Width and length are scaled the same way but not offset, so they stay relative
                // sizes. Example: width 80 at ratio 1.25 over 500 gives 0.2.
                double dblRatioWidth = (annotationShape.Width * dblDPIX) / iWidth;
                double dblRatioLength = (annotationShape.Length * dblDPIY) / iHeight;
                return annotations_InsertOrUpdateAnnotationShape(annotationShape, dblRatioX, dblRatioY, dblRatioWidth, dblRatioLength, iAnnotationID);
            }
            return -1;
        }

        /// <summary>
        /// This function writes the annotation shape to the database.
        /// </summary>
        /// <param name="annotation">This is the annotation which we want to write to the database.</param>
        /// <param name="annotationShape">This is the annotation shape which we want to write to the database.</param>
        /// <param name="iProjectID">This is the projectID of the annotation.</param>
        /// <param name="iLeft">This is the x-coordinate of where the shape should start.</param>
        /// <param name="iTop">This is the y-coordinate of where the shape should start.</param>
        /// <param name="iWidth">This is the width of the shape.</param>
        /// <param name="iHeight">This is the height of the shape.</param>
        /// <param name="dblDPIX">This is the ratio of displayed pixelsW / actualpixelsW. It is used to calculate the x-coordinate of where the player starts.</param>
        /// <param name="dblDPIY">This is the ratio of displayed pixelsH / actualpixelsH. It is used to calculate the y-coordinate of where the player starts.</param>
        /// <returns>This function returns the ID of the annotationshape that was written to the database.</returns>
        public int annotations_InsertAnnotationDrawingShapeToDatabase(Annotation annotation, AnnotationDrawingShape annotationShape, int iProjectID, int iLeft, int iTop, int iWidth, int iHeight, double dblDPIX, double dblDPIY)
        {
            int iAnnotationShapeID = -1;
            if (annotationShape != null)
            {
                try
                {
                    m_DBConnector.BeginTransaction();
                    // The annotation is written first because its ID becomes the shape's
                    // annotation_id. Any failure rolls back both writes and returns -1, so the
                    // caller never sees an exception.
                    annotation.AnnotationID = annotations_InsertOrUpdateAnnotation(annotation, iProjectID);
                    // Uses the same ratio formula as WriteAnnotationShapeToDatabase. The two must
                    // stay identical, or shapes saved through one path will be placed differently
                    // from shapes saved through the other.
                    double dblRatioX = (annotationShape.StartX * dblDPIX - iLeft) / iWidth;
                    double dblRatioY = (annotationShape.StartY * dblDPIY - iTop) / iHeight;
                    double dblRatioWidth = (annotationShape.Width * dblDPIX) / iWidth;
                    double dblRatioLength = (annotationShape.Length * dblDPIY) / iHeight;
                    iAnnotationShapeID = annotations_InsertOrUpdateAnnotationShape(annotationShape, dblRatioX, dblRatioY, dblRatioWidth, dblRatioLength, annotation.AnnotationID);
                    m_DBConnector.Commit();
                }
                catch (Exception)
                {
                    m_DBConnector.Rollback();
                }
            }
            return iAnnotationShapeID;
        }
        #endregion

        #region USERDEFINEDVARIABLES
        public static bool EndDBConnection { get; set; }

        public static cPostGresDatabase instance { get; set; }
        #endregion

        #region STATICFUNCTIONS

        /// <summary>
        /// This function is used to create a new Singleton instance of the cPostGresDatabase class.
        /// </summary>
        public static cPostGresDatabase Instance()
        {
            // Returns the existing instance or creates one. It returns null when creation fails,
            // so callers must check.
            return NewInstance();
        }

        private static cPostGresDatabase NewInstance()
        {
            var dbSettings = AppSettingsManager.Instance.data;
            string logFilePath = Path.Combine(CommonControls.Code.MainPlayer.Diagnostics.Log.Paths.BASE_DIR, "Database");
            
            try
            {
                // A static singleton with no lock, so it assumes calls from one thread at a time.
                if (instance == null)
                {
                    string sIPAddress = "", sPort = "", sUsername = "", sPassword = "";

                    // We want to retrive these 4 variables which are IP Address, Port, Username and Password from the appsettings.xml file
                    GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);

                    // The logger is created before the instance so that a failure during
                    // construction can be logged. It keeps 10 files of up to 1048576 bytes (1 MiB)
                    // each.
                    logger = new Logger(logFilePath, CommonControls.Code.MainPlayer.ApplicationSettings.Config.appVersion.ToString(), CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString, 10, 1048576L);
                    instance = new cPostGresDatabase(sIPAddress, sPort, sUsername, sPassword);

                    logger.Log($"Created database instance at IP {sIPAddress} and port {sPort}", Logger.LogState.Info, true, null, resources.Strings.Database);

                    // The handler is attached only when this method creates the instance.
                    // Instances made by the four-argument Instance overload or by RetryConnection
                    // do not get it.
                    instance.Executed += cPostGresDatabase.instance_Executed;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                logger?.Log($"Failed to create database instance due to NpgsqlException. Error message is {ex.Message}", Logger.LogState.Error, true, null, resources.Strings.Database);
                // Every failure leaves the instance null, so the next call tries again.
                instance = null;
            }
            catch (System.IO.IOException ex)
            {
                logger?.Log($"Failed to create database instance due to IOException. Error message is {ex.Message}", Logger.LogState.Error, true, null, resources.Strings.Database);
                instance = null;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                logger?.Log($"Failed to create database instance due to IOException. Error message is {ex.Message}", Logger.LogState.Error, true, null, resources.Strings.Database);
                instance = null;
            }
            catch (Exception ex)
            {
                logger?.Log($"Failed to create database instance due to Exception. Error message is {ex.Message}", Logger.LogState.Error, true, null, resources.Strings.Database);
                instance = null;
            }

            return instance;
        }

        /// <summary>
        /// This function creates a new instance of the cPostGresDatabase class where we need to know the username and password.
        /// </summary>
        /// <param name="sIPAddress">This is the ip address of the database.</param>
        /// <param name="sPortNumber">This is the port number of the database.</param>
        /// <param name="sUserID">Username to login to said database.</param>
        /// <param name="sPassword">Password to login to said database.</param>
        /// <returns></returns>
        public static cPostGresDatabase Instance(string sIPAddress, string sPortNumber, string sUserID, string sPassword)
        {
            // Credentials are ignored once an instance exists.
            if (instance == null)
            {
                instance = new cPostGresDatabase(sIPAddress, sPortNumber, sUserID, sPassword);
            }
            return instance;
        }

        /// <summary>
        /// Creates a new database instance with the given connection details.
        /// </summary>
        public cPostGresDatabase(string sIPAddress, string sPortNumber, string sUserID, string sPassword, bool bResetDB = false, bool bCreateDB = false):
            base(sIPAddress, sPortNumber, sUserID, sPassword, bResetDB, bCreateDB)
        {
            // A new connection re-enables the retry prompts.
            EndDBConnection = false;
        }

        /// <summary>
        /// This function cancels the currently running database command.
        /// </summary>
        public void CancelCommand()
        {
            m_DBConnector.CancelCommand();
        }

        /// <summary>
        /// This function returns a string containing the decrypted cloud's database password. It reads from a text file (db.txt) which includes the password it decrypts.
        /// </summary>
        /// <returns>This function returns a string containing the decrypted cloud database password.</returns>
        public static string GetCloudDBConnectionPass()
        {
            string sCipherText = File.ReadAllText(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\db.txt");
            StringCrypt sc = new StringCrypt();
            return sc.Decrypt(sCipherText.Trim());
        }

        public static void GetDBConnection(ref string sIPAddress, ref string sPort, ref string sUsername, ref string sPassword)
        {
            // Settings captured by the base class take precedence over app settings and launch
            // arguments.
            if (IrisDB.cPostGresDatabase.currentDBSettings != null)
            {
                sIPAddress = IrisDB.cPostGresDatabase.currentDBSettings.IPAddress;
                sPort = IrisDB.cPostGresDatabase.currentDBSettings.Port;
                sUsername = IrisDB.cPostGresDatabase.currentDBSettings.Username;
                sPassword = IrisDB.cPostGresDatabase.currentDBSettings.Password;
            }
            else
                GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
        }

        public static void GetDBConnection(ref string sIPAddress, ref string sPort, ref string sUsername, ref string sPassword, ref bool bUseCloudService)
        {
            if (IrisDB.cPostGresDatabase.currentDBSettings != null)
            {
                sIPAddress = IrisDB.cPostGresDatabase.currentDBSettings.IPAddress;
                sPort = IrisDB.cPostGresDatabase.currentDBSettings.Port;
                sUsername = IrisDB.cPostGresDatabase.currentDBSettings.Username;
                sPassword = IrisDB.cPostGresDatabase.currentDBSettings.Password;
                bUseCloudService = IrisDB.cPostGresDatabase.currentDBSettings.UseCloudService;
            }
            else
            {
                GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
                AppSettings settings = AppSettingsManager.Instance.data;
                bUseCloudService = settings.login.CloudLogIn;
            }
            
        }

        /// <summary>
        /// This function returns the Cloud's credentials; IP address, port number, username and password by reference parameters.
        /// </summary>
        /// <param name="sIPAddress">This is the ip address of the database.</param>
        /// <param name="sPort">This is the port number of the database.</param>
        /// <param name="sUsername">Username to login to said database.</param>
        /// <param name="sPassword">Password to login to said database.</param>
        public static void GetCloudDatabaseConnectionSetting(ref string sIPAddress, ref string sPort, ref string sUsername, ref string sPassword)
        {
            sIPAddress = "cloud-db.example";
            sPort = "5432";
            sUsername = "postgres";
            sPassword = GetCloudDBConnectionPass();
        }

        public static void GetDatabaseConnectionSettings(ref string sIPAddress, ref string sPort, ref string sUsername, ref string sPassword)
        {
            var controller = AXPlayerController.Instance();
            var args = Singleton<InstanceManager>.Instance.args;
            // Launch arguments with annotation parameters override the saved app settings.
            if (controller.annotations.OpenProjectOnStart && args.annotationParams != null)
            {
                if (args.annotationParams.useCloudService)
                {
                    GetCloudDatabaseConnectionSetting(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
                }
                else
                {
                    sIPAddress = args.annotationParams.databaseConnection.ipAddress;
                    sPort = args.annotationParams.databaseConnection.portNo.ToString();
                    sUsername = args.annotationParams.databaseConnection.username;
                    sPassword = args.annotationParams.databaseConnection.password;
                }
            }
            else
            {
                AppSettings settings = AppSettingsManager.Instance.data;

                if (settings.login.CloudLogIn)
                {
                    GetCloudDatabaseConnectionSetting(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
                }
                else
                {
                    sIPAddress = settings.annotations.IPAddress;
                    sPort = settings.annotations.portNumber.ToString();
                    sUsername = settings.annotations.userID;
                    StringCrypt sc = new StringCrypt();
                    // The saved password is stored encrypted and decrypted only when needed.
                    sPassword = sc.Decrypt(settings.annotations.encryptedPassword);
                }
            }
        }

        /// <summary>
        /// This function returns the database credentials through reference parameters; IP address, port number, username and password;
        /// </summary>        
        /// <param name="sIPAddress">This is the ip address of the database.</param>
        /// <param name="sPort">This is the port number of the datbase.</param>
        /// <param name="sUsername">Username to login to said database.</param>
        /// <param name="sPassword">Password to login to said database.</param>
        public static void GetDatabaseConnectionSettingsAutoLogin(ref string sIPAddress, ref string sPort, ref string sUsername, ref string sPassword, bool bUseCloud)
        {
            AppSettings settings = AppSettingsManager.Instance.data;

            if (bUseCloud)
            {
                GetCloudDatabaseConnectionSetting(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
            }
            else
            {
                sIPAddress = settings.annotations.IPAddress;
                sPort = settings.annotations.portNumber.ToString();
                sUsername = settings.annotations.userID;
                StringCrypt sc = new StringCrypt();
                sPassword = sc.Decrypt(settings.annotations.encryptedPassword);
            }
        }


        /// <summary>
        /// This function returns a boolean value of whether or not to restablish the connenection with the database (Npgsql to be specific).
        /// It asks the user if they want to retrty connection after a DB exception occurs.
        /// </summary>
        /// <returns>This function returns true if the user presses the OK button when retrying, false otherwise.</returns>
        public static bool AskRetryOnDBException()
        {
            // No prompt is shown once the user has chosen to work offline, or when the app is not
            // in GUI mode.
            return (!cPostGresDatabase.EndDBConnection && AXPlayerController.Instance().isGUIMode() &&
                MessageBox.Show("The connection to the database server cannot be made. Please click OK to stay on this screen and try again or Cancel to work offline.",
                "", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK);
        }

        /// <summary>
        /// This function logs errors depending on what type of exception is thrown.
        /// </summary>
        /// <param name="ex">This is the exception error which shows whether Npgsql and database connections are properly connected.</param>
        public static void LogError(Exception ex)
        {
            if (ex != null)
            {
                if (logger != null)
                {
                    logger.Log(ex.Message + " - " +  ex.StackTrace, Logger.LogState.Error, true, null, resources.Strings.Database);
                }
                AXPlayerController.Instance().AddLog(ex.Message + " - " + ex.StackTrace, Logger.LogState.Error, null, true);
            }
        }

        /// <summary>
        /// When the NpgsqlException is catched, depending on whether GUI (graphical user interface) mode is true, UI gives the user the option of reconnecting with the database (Npgsql connection) or to work offline.
        /// 1. If the user clicks yes in the message box, the code re-establishes contact with Npgsql calling the function RetryConnection().
        /// 2. When the user clicks no, it disallows database connection (cPostGresDatabase.EndDBConnection true).
        /// In non-GUI mode, the code attempts to reconnect RetryConnection() with the database, connectiing to Npgsql.
        /// </summary>
        /// <param name="ex">This is the exception error which shows whether Npgsql and database connections are properly connected.</param>
        /// <param name="bCloseDialog">This determines whether to disconnect from Npgsql and disallow database connections (cPostGresDatabase.EndDBConnection = true) or to reconnect.</param>
        /// <returns></returns>
        public static bool ReconnectOnDBException(Exception ex, bool bCloseDialog = false)
        {
            // The error is always logged, even when no reconnection is attempted.
            LogError(ex);
            if (!EndDBConnection)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    string sMessage;
                    if (!bCloseDialog)
                        sMessage = "The connection to the database server has been lost. Do you want to attempt reconnection? Please click Yes to try again or No to work offline.";
                    else
                        sMessage = "The connection to the database server has been lost. Do you want to attempt reconnection and stay on this dialog?";

                    var result = MessageBoxResult.None;
                    // The message box must run on the UI thread. GUI mode is checked again because
                    // it may have changed before the dispatcher runs.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            result = MessageBox.Show(
                                Application.Current.MainWindow,
                                sMessage
                                , CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName
                               , MessageBoxButton.YesNo
                               , MessageBoxImage.Asterisk);
                        }
                    });
                    

                    if (result == MessageBoxResult.Yes)
                    {
                        try
                        {
                            // Reconnection errors are swallowed, and true means only that a retry
                            // was attempted, not that it succeeded.
                            cPostGresDatabase.RetryConnection();
                        }
                        catch (Exception)
                        {
                        }

                        return true;
                    }
                    else
                    {
                        // Choosing No turns off later prompts and retries until a new instance is
                        // constructed.
                        cPostGresDatabase.EndDBConnection = true;
                        return false;
                    }
                }
                else
                {
                    // Without a GUI, reconnection is always attempted.
                    try
                    {
                        cPostGresDatabase.RetryConnection();
                    }
                    catch (Exception)
                    {
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This function calls the function CloseInstance() which close the current database connection and frees the current memory.
        /// </summary>
        public static void Reset()
        {
            CloseInstance();
        }

        /// <summary>
        /// This function disposes and closes the current database connection.
        /// </summary>
        public static void CloseInstance()
        {
            if (instance != null)
            {
                // Errors during close are ignored, so the instance is always cleared.
                try
                {
                    instance.CloseConnection();
                    instance.Dispose();
                }
                catch (Exception)
                {
                }
                instance = null;
            }
        }

        /// <summary>
        /// This function recreates the connection with the database via the CloseInstance() function.
        /// </summary>
        public static void RetryConnection()
        {
            try
            {
                // Only reconnects when an instance exists. After CloseInstance, this is a no-op
                // until Instance() is called again.
                if (instance != null)
                {
                    CloseInstance();
                    string sIPAddress = "", sPort = "", sUsername = "", sPassword = "";
                    // We want to retrive these 4 variables which are IP Address, Port, Username and Password from the appsettings.xml file
                    GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
                    // Errors are swallowed. If construction throws, instance stays null and the
                    // handler from NewInstance is not re-attached.
                    instance = new cPostGresDatabase(sIPAddress, sPort, sUsername, sPassword);
                }
            }
            catch (Npgsql.NpgsqlException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (DatabaseCOM.UnrecognisedPglException)
            {
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
