/*
 * Provides the PostgreSQL data access for workspaces, folders, projects and workspace members.
 * Each method puts its values into a dictionary keyed by the @names used in its SQL text, then
 * passes the SQL and that dictionary to the shared m_DBConnector. The result comes back as a
 * DataTable, the first DataRow, a scalar, or nothing. Where a list of ids is needed, the ints are
 * joined with commas and written straight into an IN list or an array literal instead of being
 * bound as parameters. The three-argument DeleteFolders is the one place that calls other methods
 * here, running DeleteFolders and ReparentWorkspaces inside one connector transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using System.Text;
using System.Data.Common;
using Npgsql;
using System.Xml.XPath;
using IXVELIO;
using IXVELIO.DataTypeHandle;

namespace IrisDB
{
	public partial class cPostGresDatabase : IcDatabase
	{
        /// <summary>
        /// Returns a mixed list for the user: standalone projects as type 0 and every workspace as
        /// type 1. A project is included only when its workspace_id is null and the user's
        /// projectmembers rights contain every bit of iRights. For example, rights 5 against
        /// user_rights 7 gives 7&amp;5=5 and passes, while user_rights 4 gives 4&amp;5=4 and fails.
        /// The workspace branch has no member filter. UNION, not UNION ALL, drops identical rows.
        /// </summary>
        public DataTable GetWorkspacesByUserRights( int userID, int iRights )
        {
            Dictionary<String, Object> m_SQLValuesToPass = new Dictionary<string, object>();
            m_SQLValuesToPass.Add("@userID", userID);
            m_SQLValuesToPass.Add("@rights", iRights );

            // The left join adds num_projects only to type 1 rows. It is the count of that
            // workspace's projects where the user holds the rights mask, so a workspace with no
            // such project gets NULL rather than 0. Rows sort projects before workspaces, then by
            // name, then newest creation first.
            string sSQL = @"select id,name,creation_date,type,original_assets,settings,num_projects from
(
select projects.project_id as id,projects.name,projects.creation_date,0 as type,original_assets,settings from projects
inner join projectmembers
on projectmembers.project_id = Projects.project_id 
where projects.workspace_id is null and member_id=@userID and user_rights & @rights = @rights
union
select workspaces.workspace_id as id,workspaces.name,workspaces.creation_date,1 as type,null,null from workspaces
) as c
left join
(
select count(workspaces.workspace_id) as num_projects,workspaces.workspace_id from workspaces 
inner join
(
select projects.workspace_id as id from projects
inner join projectmembers
on projectmembers.project_id = Projects.project_id 
where member_id=@userID and user_rights & @rights = @rights
) as b
on b.id=workspaces.workspace_id
group by workspaces.workspace_id
) as d
on d.workspace_id=c.id and c.type=1
order by type,name,creation_date DESC";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, m_SQLValuesToPass );
        }


        /// <summary>
        /// An empty list returns without touching the database, and a null list throws at Count.
        /// The ids become the body of an IN list, so [3,8] yields "delete from folders where
        /// folder_id in (3,8)".
        /// </summary>
        public void DeleteFolders(List<int> folderIDs)
        {
            if (folderIDs.Count > 0)
            {
                StringBuilder sbFolderIDs = new StringBuilder();

                foreach (int iFolderID in folderIDs)
                {
                    // A comma goes before every id except the first, so the list has no leading or
                    // trailing separator.
                    if (sbFolderIDs.Length > 0)
                    {
                        sbFolderIDs.Append(',');
                    }

                    sbFolderIDs.Append(iFolderID.ToString());
                }

                m_DBConnector.ExecuteNonQuery("delete from folders where folder_id in (" + sbFolderIDs.ToString() + ")", null);
            }
        }


        /// <summary>
        /// Moves each listed workspace under iParentID, and an empty list is a no-op. Only the
        /// parent id is bound as a parameter; the workspace ids are written into the IN list as
        /// text. The update has no user filter, so it changes the workspaceparents row of every
        /// user for those workspaces.
        /// </summary>
        public void ReparentWorkspaces(List<int> workspaceIDs, int iParentID)
        {
            if (workspaceIDs.Count > 0)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@parentID", iParentID);

                StringBuilder sbWorkspaceIDs = new StringBuilder();

                foreach (int iWorkspaceID in workspaceIDs)
                {
                    if (sbWorkspaceIDs.Length > 0)
                    {
                        sbWorkspaceIDs.Append(',');
                    }

                    sbWorkspaceIDs.Append(iWorkspaceID.ToString());
                }

                m_DBConnector.ExecuteNonQuery("update workspaceparents set parent_folder_id=@parentID where workspace_id in (" + sbWorkspaceIDs.ToString() + ")",parameters);
            }
        }

        /// <summary>
        /// Deletes one workspace by id. A missing id simply affects no row.
        /// </summary>
        public void DeleteWorkspace(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);

            m_DBConnector.ExecuteNonQuery("delete from workspaces where workspace_id=@workspaceID",parameters);

        }

        /// <summary>
        /// Deletes every workspace that has a workspaceparents row for iUserID and whose status
        /// equals iStatusID. The subquery resolves status and user_id through the join of
        /// workspaces and workspaceparents.
        /// </summary>
        public void DeleteWorkspace(int iStatusID, int iUserID )
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@statusID", iStatusID);
            parameters.Add("@userID", iUserID);

            m_DBConnector.ExecuteNonQuery(@"delete from workspaces
where workspace_id in
(
select workspaces.workspace_id from workspaces 
inner join workspaceparents 
on workspaceparents.workspace_id=workspaces.workspace_id
where status=@statusID and user_id=@userID
)", parameters);
        }

        /// <summary>
        /// Deletes the folders first and then reparents the workspaces, both through the same
        /// m_DBConnector on which the transaction was begun. Commit runs only after both calls
        /// return.
        /// </summary>
        public void DeleteFolders(List<int> folderIDs, List<int> workspaceIDs, int iParentID)
        {
            try
            {
                m_DBConnector.BeginTransaction();

                DeleteFolders(folderIDs);
                ReparentWorkspaces(workspaceIDs, iParentID);

                m_DBConnector.Commit();
            }
            catch (Exception )
            {
                // Any exception from either step rolls back. The bare throw then rethrows the
                // original exception with its stack trace intact.
                m_DBConnector.Rollback();

                throw;
            }
        }

        /// <summary>
        /// Returns at most the one row whose workspace_id matches, or an empty table when there is
        /// none.
        /// </summary>
        public DataTable Workspaces_GetWorkspace(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);

            string sSQL = @"select workspace_id,name,creation_date,settings,metadata_template_id,status,creator
from workspaces
where workspace_id=@workspaceID";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }

        /*
         * Gets the workspace and the project details. </summary>
        **/
        public DataTable Workspaces_GetWorkspaceWithProjects(int iWorkspaceID, int iUserID )
        {
            // Reads rows from the database function get_asset_packages(user, workspace, '%%').
            // Each row is joined to its workspace and to the user's projectmembers row for that
            // project, giving one row per project with the workspace columns repeated. The ORDER
            // BY uses projectname, which matches because PostgreSQL folds the unquoted alias
            // ProjectName to lower case.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);
            parameters.Add("@userID", iUserID);

            string sSQL = @"select workspaces.workspace_id,workspaces.name as WorkspaceName,
workspaces.creation_date as workspace_creation_date,
workspaces.settings,workspaces.metadata_template_id,workspaces.status,workspaces.creator,
get_asset_packages.project_id,get_asset_packages.name as ProjectName,
get_asset_packages.creation_date as project_creation_date,
get_asset_packages.workspace_id as parent_id,
get_asset_packages.asset_metadata,
get_asset_packages.annotation_position_reference,
get_asset_packages.environmentprofile_preset_id,
get_asset_packages.qc_result,
get_asset_packages.thumbnail,
projectmembers.full_asset_metadata
from get_asset_packages(@userID,@workspaceID,'%%')
inner join workspaces
on workspaces.workspace_id=get_asset_packages.workspace_id
inner join projectmembers 
on projectmembers.member_id=get_asset_packages.member_id and projectmembers.project_id=get_asset_packages.project_id
order by projectname";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }


        public DataTable Workspaces_GetWorkspaces(List<int> workspaceIDs )
        {
            // Turns the int list into a comma string such as "1,2" and hands it to the string
            // overload, with no user filter.
            return Workspaces_GetWorkspaces(EnumerableExtensions.sJoin(workspaceIDs.Select(x => x.ToString()), ','));
        }

        public DataTable Workspaces_GetWorkspacesAndFolderIDs(List<int> workspaceIDs, int iUserID)
        {
            // Joins the ids the same way but calls Workspaces_GetWorkspaces(string, int?) with the
            // user id, so the result includes parent_folder_id restricted to that user's rows. It
            // does not call the string overload of its own name.
            return Workspaces_GetWorkspaces(EnumerableExtensions.sJoin(workspaceIDs.Select(x => x.ToString()), ','),iUserID);
        }

        /// <summary>
        /// The id text is first passed through SanitiseIDList, so only int pieces reach the IN
        /// list, and an empty result becomes IN (NULL), which matches nothing. Without iUserID
        /// there is one row per workspaceparents row, so a workspace filed by several users appears
        /// several times.
        /// </summary>
        public DataTable Workspaces_GetWorkspaces(string sWorkspaceIDs, int? iUserID = null )
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceIDs", sWorkspaceIDs);

            string sSQL = string.Format( @"select workspaces.workspace_id,name,creation_date,settings,metadata_template_id,
parent_folder_id,creator
from workspaces
inner join workspaceparents
on workspaceparents.workspace_id = workspaces.workspace_id
where workspaces.workspace_id in ({0})",SanitiseIDList(sWorkspaceIDs));

            // With a user id, the query keeps only that user's workspaceparents row. For example,
            // "1,2" with user 7 returns at most one row per workspace.
            if (iUserID.HasValue)
            {
                parameters.Add("@UserID", iUserID);

                sSQL += " and workspaceparents.user_id=@UserID";
            }



            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }


        /// <summary>
        /// Returns only the workspace columns, without a join to workspaceparents, so there is one
        /// row per matching workspace and no folder id column. The id text is sanitised in the same
        /// way as above.
        /// </summary>
        public DataTable Workspaces_GetWorkspacesAndFolderIDs(string sWorkspaceIDs)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceIDs", sWorkspaceIDs);

            string sSQL = string.Format(@"select workspace_id,name,creation_date,settings,metadata_template_id
from workspaces
where workspace_id in ({0})", SanitiseIDList(sWorkspaceIDs));

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }

        /// <summary>
        /// Builds the body of an IN list from free text for the string-based lookups. It works on
        /// the text alone and does not query the database.
        /// </summary>
        private static string SanitiseIDList(string sIDs)
        {
            // Null or empty input gives NULL, so the caller's IN clause matches no row.
            if (string.IsNullOrEmpty(sIDs))
            {
                return "NULL";
            }

            // Keeps only comma-separated pieces that parse as int, after trimming. For " 4, x,12"
            // the result is "4,12". If every piece is dropped the result is NULL as above.
            string sList = string.Join(",", sIDs.Split(',').Select(s => s.Trim()).Where(s => { int iID; return int.TryParse(s, out iID); }));
            return sList.Length > 0 ? sList : "NULL";
        }

        /// <summary>
        /// The inner join means a project with no workspace, or an unknown project id, yields null
        /// rather than a row.
        /// </summary>
        public DataRow Workspaces_GetWorkspaceFromProject(int iProjectID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@ProjectID", iProjectID);

            string sSQL = @"select workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.metadata_template_id
from projects
inner join workspaces on workspaces.workspace_id=projects.workspace_id
where projects.project_id=@ProjectID";

            DataTable dtWorkspace = m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);

            // Guards against a null table or null Rows before indexing, so the caller gets either
            // the first row or null.
            if ( dtWorkspace != null && dtWorkspace.Rows != null && dtWorkspace.Rows.Count > 0 )
            {
                return dtWorkspace.Rows[0];
            }

            return null;
        }


        /// <summary>
        /// Gets the workspace member details. </summary>
        /// <param name="iWorkspaceID">Identifier for the workspace. </param>
        public DataTable Workspaces_GetWorkspaceDetails(int iWorkspaceID, int iRights )
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);
            parameters.Add("@rights", iRights);

            // Lists the workspace's direct members whose rights contain every bit of iRights,
            // skipping users with status_id 2, sorted by login. Group memberships play no part in
            // this overload.
            string sSQL = @"select member_id,login,workspacemembers.user_rights,workspacemembers.start_date,workspacemembers.end_date,first_name,last_name,layout,metadata_template_id from workspaces
inner join workspacemembers
on workspacemembers.workspace_id=workspaces.workspace_id
inner join Users
on Users.user_id = workspacemembers.member_id 
where workspacemembers.user_rights & @rights = @rights and users.status_id != 2 and workspaces.workspace_id=@workspaceID
order by login
";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }

        /// <summary>
        /// Gets the workspace and the member details. </summary>
        /// <param name="iWorkspaceID">Identifier for the workspace. </param>
        public DataTable Workspaces_GetWorkspaceDetails(int iWorkspaceID,List<int> groupIds )
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);

            // A null or empty group list becomes NULL::integer[]; otherwise [4,9] becomes
            // "array[4,9]::integer[]". The same text is placed at every {0} below. array_length of
            // a NULL array is NULL, which is how the CASE branches detect that no groups were
            // given.
            string arrayOfGroups = (groupIds == null || groupIds.Count == 0) ? @"NULL::integer[]" :
                @"array[" + EnumerableExtensions.sJoin(groupIds.Select(x => x.ToString()), ',') + @"]::integer[]";

            // For rights, a WorkspaceRightsOverrides row matched by trimmed, case-insensitive
            // login wins. Without groups the member's own rights apply; otherwise the group's
            // rights apply, which are NULL when no group joined. Dates come from the group link
            // when groups were given and one matched; otherwise they come from the member row. The
            // group join is on workspace alone, so a member repeats once per matching group. With
            // the NULL array, "= any" joins no group at all. Group id 1 is reported as null, and
            // workspacemembergroup is 1 when the joined group is the user's own group.
            string sSQL = string.Format(
@"select member_id,Users.login,
workspacemembers.user_rights as individual_rights,
case
	when WorkspaceRightsOverrides.override_rights is not null then WorkspaceRightsOverrides.override_rights
	when array_length({0}, 1) is null then workspacemembers.user_rights
else groups.group_rights
end as user_rights,
case
	when array_length({0}, 1) is null or workspacemembergroups.group_id is null then workspacemembers.start_date
else workspacemembergroups.start_date
end as start_date,
case
	when array_length({0}, 1) is null or workspacemembergroups.group_id is null then workspacemembers.end_date
else workspacemembergroups.end_date
end as end_date,
first_name,last_name,layout,metadata_template_id,
workspaces.name as WorkspaceName,
workspaces.creation_date as workspace_creation_date,
workspaces.status,
workspaces.creator,
workspaces.settings,
workspaces.metadata_template_id,
workspacemembers.group_created_user,
case
	when groups.group_id=1 then null
else groups.group_id
end as group_id,
case
	when workspacemembergroups.group_id=Users.group_id then 1
else 0
end as workspacemembergroup,
groups.name as group_name
from workspaces
inner join workspacemembers
on workspacemembers.workspace_id=workspaces.workspace_id
inner join Users
on Users.user_id = workspacemembers.member_id 
left join workspacemembergroups
on workspacemembergroups.workspace_id=workspaces.workspace_id and workspacemembergroups.group_id = any({0})
left join groups 
on groups.group_id=workspacemembergroups.group_id
left join WorkspaceRightsOverrides
on WorkspaceRightsOverrides.workspace_id=workspaces.workspace_id and lower(trim(WorkspaceRightsOverrides.login))=lower(trim(Users.login))
where users.status_id != 2 and workspaces.workspace_id=@workspaceID
order by login
", arrayOfGroups );


            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }

        /// <summary>
        /// Gets the workspace and the group details </summary>
        /// <param name="iWorkspaceID">Identifier for the workspace. </param>
        public DataTable Workspaces_GetWorkspaceGroupDetails(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);

            // Subquery a collects the group ids of every direct member of the workspace, together
            // with that member's start and end dates. Those groups are then expanded to all their
            // users, keeping only groups linked to this workspace through workspacemembergroups.
            // With no DISTINCT, a group reached through two members yields its users twice, each
            // time with the dates of the member it came through.
            string sSQL = @"select users.user_id,users.login,groups.group_rights,
a.start_date,a.end_date,users.first_name,users.last_name,groups.name as group_name
from
(
select group_id,start_date,end_date from workspacemembers
inner join usergrouprelationship
on usergrouprelationship.user_id=workspacemembers.member_id
where workspacemembers.workspace_id=@workspaceID
) as a
inner join usergrouprelationship
on usergrouprelationship.group_id=a.group_id
inner join users
on users.user_id=usergrouprelationship.user_id
inner join groups
on groups.group_id=usergrouprelationship.group_id
inner join workspacemembergroups
on workspacemembergroups.group_id=usergrouprelationship.group_id and workspacemembergroups.workspace_id=@workspaceID

";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }



        public int Workspaces_GetWorkspaceIDFromProjectID(int iProjectID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@projectID", iProjectID);

            // Returns the project's workspace_id as a single int through ExecuteSQL_to.
            return m_DBConnector.ExecuteSQL_to<int>(@"select workspace_id from projects where project_id=@projectID", parameters);
        }



        public DataTable Workspaces_GetProjectsFromWorkspace(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);

            // Lists the workspace's projects sorted by name, then newest first. The workspace_id
            // column is exposed as parent_id.
            string sSQL = @"select projects.project_id,projects.name,projects.creation_date,projects.workspace_id as parent_id from projects
inner join workspaces
on workspaces.workspace_id = projects.workspace_id
where workspaces.workspace_id=@workspaceID
order by name,creation_date desc";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }


        public DataTable Workspaces_GetFullProjectDetailsFromWorkspace(int iWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);
            // The status filter is fixed at 1 and bound as a parameter rather than written into
            // the SQL text.
            parameters.Add("@statusID", 1);

            string sSQL = @"select projects.project_id,projects.original_assets,projects.name,
projects.creation_date,projects.user_id,projects.asset_metadata,
projects.settings,projects.workspace_id,
projects.addedpredefinedannotations,
projects.timecoded_annotations,
projects.folder_location,
projects.description
from projects
inner join workspaces
on workspaces.workspace_id = projects.workspace_id
where workspaces.workspace_id=@workspaceID and status=@statusID";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }

        /// <summary>
        /// A null or empty list returns 0 without a query. The ids are written into the IN list, so
        /// a repeated id such as [5,5] still counts each project of workspace 5 once. Only projects
        /// whose status is 1 are counted.
        /// </summary>
        public int Workspaces_GetNumProjectsFromWorkspace(List<int> workspaceIDs)
        {
            if (workspaceIDs == null || workspaceIDs.Count == 0)
            {
                return 0;
            }

            string sWorkspaceIDs = EnumerableExtensions.sJoin(workspaceIDs.Select(x => x.ToString()), ',');
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@statusID", 1);


            string sSQL = string.Format(@"select count(projects.project_id)
from projects inner join workspaces
on workspaces.workspace_id = projects.workspace_id
where workspaces.workspace_id in ({0}) and status=@statusID", sWorkspaceIDs);

            return m_DBConnector.ExecuteSQL_to<int>(sSQL, parameters );
        }


        /// <summary>
        /// Unlike the single-id overload, a null or empty list returns null rather than an empty
        /// table, so callers must check for it. This version adds the status_id, qc_result and
        /// data_detection_list columns, keeps the status filter of 1, and writes the ids into the
        /// IN list.
        /// </summary>
        public DataTable Workspaces_GetFullProjectDetailsFromWorkspace(List<int> workspaceIDs )
        {
            if (workspaceIDs == null || workspaceIDs.Count == 0)
            {
                return null;
            }

            string sWorkspaceIDs = EnumerableExtensions.sJoin(workspaceIDs.Select(x => x.ToString()), ',');
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@statusID", 1);


            string sSQL = string.Format( @"select projects.project_id,projects.original_assets,projects.name,
projects.status_id,
projects.creation_date,projects.user_id,projects.asset_metadata,
projects.settings,projects.workspace_id,
projects.addedpredefinedannotations,
projects.timecoded_annotations,
projects.folder_location,
projects.description,
projects.qc_result,
projects.data_detection_list
from projects
inner join workspaces
on workspaces.workspace_id = projects.workspace_id
where workspaces.workspace_id in ({0}) and status=@statusID",sWorkspaceIDs);

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);
        }

        /// <summary>
        /// Gets the workspace member with the given email address. </summary>
        /// <param name="iWorkspaceID">Identifier for the workspace. </param>
        /// <param name="sEmail">The email address. </param>
        public DataRow Workspace_GetIrisUserByWorkspaceID(int iWorkspaceID, string sEmail)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@workspaceID", iWorkspaceID);
            parameters.Add("@email", sEmail);

            // Matches the member by comparing login to the email in lower case on both sides,
            // restricted to direct members of the workspace. The caller receives the first row, or
            // null.
            string sSQL = @"select user_id,member_id,
login,WorkspaceMembers.user_rights,
WorkspaceMembers.start_date,
WorkspaceMembers.end_date,first_name,last_name,
settings,
WorkspaceMembers.group_created_user
from WorkSpaces
inner join WorkspaceMembers
on WorkspaceMembers.workspace_id = workspaces.workspace_id 
inner join Users
on Users.user_id = WorkspaceMembers.member_id 
where lower(login)=lower(@email)  and workspaces.workspace_id=@workspaceID";

            DataTable dtIrisUser = m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);

            if (dtIrisUser != null && dtIrisUser.Rows != null && dtIrisUser.Rows.Count > 0)
            {
                return dtIrisUser.Rows[0];
            }

            return null;
        }

        /// <summary>
        /// Only builds the delete statement and returns it without running it. A null or empty
        /// sequence returns an empty string so the caller can skip it. Rows with group_created_user
        /// true are left alone.
        /// </summary>
        public string Workspace_DeleteWorkspaceMembersSQLString(int iWorkspaceID, IEnumerable<int> members)
        {
            if (members != null && members.Count() > 0)
            {
                StringBuilder sbMemberIDs = new StringBuilder();

                for (int iIndex = 0; iIndex < members.Count(); iIndex++)
                {
                    if (iIndex > 0)
                    {
                        sbMemberIDs.Append(",");
                    }

                    // With workspace 5 and members [2,3] the result ends "workspace_id=5 and
                    // member_id in (2,3)". Count() and ElementAt() are evaluated on the sequence
                    // at every step of the loop.
                    sbMemberIDs.Append(members.ElementAt(iIndex).ToString());
                }

                return @"delete from WorkspaceMembers where group_created_user=false and workspace_id=" + iWorkspaceID.ToString() + " and member_id in (" + sbMemberIDs.ToString() + ")";
            }

            return "";
        }

        /// <summary>
        /// Moves the folder only when it belongs to iUserID; otherwise no row changes. The int
        /// returned by ExecuteSQL_to is not used.
        /// </summary>
        public void Workspace_ReparentFolder(int iFolderID, int iNewParentFolderID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@folderID", iFolderID);
            parameters.Add("@NewParentFolderID", iNewParentFolderID);
            parameters.Add("@userID", iUserID);

            m_DBConnector.ExecuteSQL_to<int>(@"update folders set parent_folder_id=@NewParentFolderID where folder_id=@folderID and user_id=@userID", parameters);
        }

        /// <summary>
        /// Changes only this user's workspaceparents row for the workspace. ReparentWorkspaces, by
        /// contrast, updates the rows of every user.
        /// </summary>
        public void Workspace_ReparentWorkspace(int iWorkspaceID, int iNewParentFolderID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);
            parameters.Add("@NewParentFolderID", iNewParentFolderID);
            parameters.Add("@userID", iUserID);

            m_DBConnector.ExecuteSQL_to<int>(@"update workspaceparents set parent_folder_id=@NewParentFolderID where workspace_id=@WorkspaceID and user_id=@userID", parameters);
        }

        public void Workspace_ReparentProject(int iProjectID, int iNewWorkspaceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@ProjectID", iProjectID);
            parameters.Add("@NewParentFolderID", iNewWorkspaceID);

            m_DBConnector.ExecuteSQL_to<int>(@"update projects set workspace_id=@NewParentFolderID where project_id=@ProjectID", parameters);
        }

        public DataTable Workspace_GetFolders(int userID, int folderID = -1)
        {
            // The recursive query starts from folders whose parent_folder_id is -1, giving them
            // the path "/". Each child's path is its parent's path plus "/" and its own name, with
            // the extra slash left out directly under "/". For example, root A gives "/", its
            // child B gives "/B", and B's child C gives "/B/C". The parent column holds the
            // parent's path, and it is NULL for roots.
            string sSQL = @"
WITH RECURSIVE dir(name, path, parent, folder_id, parent_folder_id) AS(
  SELECT
  name,
  '/',
  NULL,
  folder_id,
  parent_folder_id
  FROM folders WHERE parent_folder_id = -1

  UNION ALL

  SELECT
  f.name,
  dir.path ||
              CASE dir.path
                WHEN '/' THEN ''
                ELSE '/'
              END || f.name,
  dir.path,
  f.folder_id,
  f.parent_folder_id
  FROM dir
  INNER JOIN folders f
  ON f.parent_folder_id = dir.folder_id
)
SELECT * FROM dir; ";

            Dictionary<String, Object> SQLParameters = new Dictionary<string, object>()
            {
                { "@userID", userID }
                , { "@folderID", folderID }
            };

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, SQLParameters);
        }


        /// <summary>
        /// Returns every display layout row stored for the workspace, which may be none or several.
        /// </summary>
        public DataTable Workspace_GetDisplayLayoutData(int workspaceID)
        {
            string sSQL = @"
SELECT 
id,
workspace_id,
description,
layout,
created_user_id,
created_date
FROM 
workspaces_displaylayout 
WHERE workspace_id = @workspaceID";

            Dictionary<String, Object> SQLParameters = new Dictionary<string, object>()
            {
                { "@workspaceID", workspaceID }
            };

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, SQLParameters);
        }

        public DataRow Workspace_GetMemberByWorkspaceID(int iWorkspaceID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@WorkspaceID", iWorkspaceID);
            parameters.Add("@userID", iUserID);

            // The users join matches only when the user's own group is a group linked to this
            // workspace. When it does not match, the member's own rights and dates are used; when
            // it does, the group's rights and dates are used. Started and NotExpired treat a null
            // bound as open, comparing against the current UTC time, so a null end_date always
            // gives NotExpired true.
            string sSQL = @"select workspacemembergroups.group_id,
workspacemembers.member_id,
case 
	when users.user_id is null then workspacemembers.user_rights
	else groups.group_rights
end as user_rights,

case 
	when users.user_id is null then workspacemembers.start_date
	else workspacemembergroups.start_date
end as start_date,

case 
	when users.user_id is null then
		WorkspaceMembers.end_date
	else
		workspacemembergroups.end_date
	end as end_date,

case 
	when users.user_id is null then
		WorkspaceMembers.start_date < (now() at time zone 'utc') or WorkspaceMembers.start_date is null
	else
		workspacemembergroups.start_date < (now() at time zone 'utc') or workspacemembergroups.start_date is null
	end as Started,

case 
	when users.user_id is null then
		WorkspaceMembers.end_date > (now() at time zone 'utc') or WorkspaceMembers.end_date is null
	else
		workspacemembergroups.end_date > (now() at time zone 'utc') or workspacemembergroups.end_date is null
	end as NotExpired
	
from workspacemembers
left join workspacemembergroups
on workspacemembers.workspace_id=workspacemembergroups.workspace_id
left join groups
on groups.group_id=workspacemembergroups.group_id
left join users 
on users.group_id=groups.group_id and users.user_id=@userID
where workspacemembers.member_id=@userID and workspacemembers.workspace_id=@WorkspaceID";

            DataTable dtWorkspaceMember = m_DBConnector.ExecuteSQL_to_DataTable(sSQL, parameters);

            // Only the first row is returned. The query has no ORDER BY, so when several workspace
            // groups join, which row comes first is not fixed.
            if (dtWorkspaceMember != null && dtWorkspaceMember.Rows != null && dtWorkspaceMember.Rows.Count > 0)
            {
                return dtWorkspaceMember.Rows[0];
            }

            return null;
        }

        public DataTable Workspace_GetMemberByProjectID(int iProjectID, int iUserID, List<int> groupIDs )
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@ProjectID", iProjectID);
            parameters.Add("@userID", iUserID);
            parameters.Add("@groupIDs", groupIDs);


            DataTable dtWorkspaceMember = null;

            // The two branches return differently named rights columns, group_rights with groups
            // and user_rights without them, so callers must read the column that matches the
            // branch taken.
            if ( groupIDs != null && groupIDs.Count > 0)
            {
                // Need to get rights from group
                dtWorkspaceMember = m_DBConnector.ExecuteSQL_to_DataTable(@"select member_id, 
groups.group_rights, 
workspacemembergroups.start_date as start_date,
workspacemembergroups.end_date as end_date,
workspacemembergroups.start_date < (now() at time zone 'utc') or workspacemembergroups.start_date is null as Started,
workspacemembergroups.end_date > (now() at time zone 'utc') or workspacemembergroups.end_date is null as NotExpired
from WorkspaceMembers 
inner join projects
on projects.workspace_id=workspacemembers.workspace_id
inner join users
on users.user_id=workspacemembers.member_id
left join workspacemembergroups
on workspacemembergroups.workspace_id=workspacemembers.workspace_id
inner join groups
on groups.group_id=workspacemembergroups.group_id
where project_id=@ProjectID and workspacemembergroups.group_id in (@groupIDs) and workspacemembers.member_id=@userID",
parameters);
            }
            else
            {

                // Do not need to check group directly.
                dtWorkspaceMember = m_DBConnector.ExecuteSQL_to_DataTable(@"select member_id, 
WorkspaceMembers.user_rights, 
WorkspaceMembers.start_date as start_date,
WorkspaceMembers.end_date as end_date,
WorkspaceMembers.start_date < (now() at time zone 'utc') or WorkspaceMembers.start_date is null as Started,
WorkspaceMembers.end_date > (now() at time zone 'utc') or WorkspaceMembers.end_date is null as NotExpired
from WorkspaceMembers 
inner join projects
on projects.workspace_id=workspacemembers.workspace_id
inner join users
on users.user_id=workspacemembers.member_id
where project_id=@ProjectID and workspacemembers.member_id=@userID",
parameters);

            }


            return dtWorkspaceMember;
        }

        public DataTable Workspace_GetWorkspaceGroupRights(int iProjectID, int iUserID, List<int> groupIDs)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@ProjectID", iProjectID);
            parameters.Add("@userID", iUserID);
            parameters.Add("@groupIDs", groupIDs);


            DataTable dtWorkspaceMember = null;

            if (groupIDs != null && groupIDs.Count > 0)
            {
                // Need to get rights from group
                dtWorkspaceMember = m_DBConnector.ExecuteSQL_to_DataTable(@"select @userID as member_id,
groups.group_rights,
workspacemembergroups.start_date as start_date,
workspacemembergroups.end_date as end_date,
workspacemembergroups.start_date < (now() at time zone 'utc') or workspacemembergroups.start_date is null as Started,
workspacemembergroups.end_date > (now() at time zone 'utc') or workspacemembergroups.end_date is null as NotExpired
from workspacemembergroups
inner join groups
on groups.group_id = workspacemembergroups.group_id
inner join projects
on projects.workspace_id=workspacemembergroups.workspace_id
where workspacemembergroups.group_id in (@groupIDs) and projects.project_id = @ProjectID",
parameters);
            }
            else
            {

                // Do not need to check group directly.
                dtWorkspaceMember = m_DBConnector.ExecuteSQL_to_DataTable(@"select member_id, 
WorkspaceMembers.user_rights, 
WorkspaceMembers.start_date as start_date,
WorkspaceMembers.end_date as end_date,
WorkspaceMembers.start_date < (now() at time zone 'utc') or WorkspaceMembers.start_date is null as Started,
WorkspaceMembers.end_date > (now() at time zone 'utc') or WorkspaceMembers.end_date is null as NotExpired
from WorkspaceMembers 
inner join projects
on projects.workspace_id=workspacemembers.workspace_id
inner join users
on users.user_id=workspacemembers.member_id
where project_id=@ProjectID and workspacemembers.member_id=@userID",
parameters);

            }


            return dtWorkspaceMember;
        }


        public bool Workspaces_WorkspaceNameExists(int iWorkspaceID, string sName)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@name", sName);
            parameters.Add( "@WorkspaceID", iWorkspaceID );

            // Counts other workspaces with exactly this name, leaving out the workspace with
            // iWorkspaceID so that its own current name does not count as taken.
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(workspace_id) FROM workspaces WHERE name=@name and workspace_id != @WorkspaceID", parameters) > 0;
        }

        public bool Workspaces_UserIsInWorkspace(int iWorkspaceID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@UserID", iUserID);
            parameters.Add("@WorkspaceID", iWorkspaceID);

            // True only for a direct workspacemembers row; access through a group does not count.
            return m_DBConnector.ExecuteSQL_to<int>(@"SELECT COUNT(workspace_id) FROM workspacemembers WHERE 
workspace_id = @WorkspaceID and member_id=@UserID", parameters) > 0;
        }


        public bool Workspaces_WorkspaceNameExists(string sName)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@name", sName);

            // Checks the name against every workspace with no id excluded, returning true when the
            // count is above zero.
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(workspace_id) FROM workspaces WHERE name=@name", parameters) > 0;
        }

	}
}
