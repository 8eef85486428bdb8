/*
 * Queries and inserts workspace records in a PostgreSQL database through the shared m_DBConnector,
 * which each method uses to run one SQL statement and return a DataTable, DataRow or List<int>.
 * Most methods build a parameter dictionary whose keys match @-placeholders in the SQL, generating
 * numbered placeholders such as @status0, @status1 for each list element, while a few inline
 * integer lists directly as array or IN literals. The rights lookups resolve a user's effective
 * rights with a fixed precedence: a per-login override first, then the membership's own rights
 * when no groups are given, else group rights. The folder-and-workspace tree query hands its
 * search names and group IDs to two private builders, which add their own parameters to the
 * caller's dictionary and return the SQL array fragment that is spliced into the query text.
 */
#pragma warning disable CS1591

#region Using directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;


using DatabaseCOM;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using static IrisDB.cPostGresDatabase;
using static IrisDB.IcDatabase;
using System.Diagnostics.Tracing;
using Npgsql;

#endregion



namespace IrisDB
{
    /// <summary>
    /// Class that allows queries to be run against the PL/pgSQL database showing Workspaces
    /// </summary>
    /// <remarks>
    /// A cDatabase class wraps an IRIS database. 
    /// </remarks>
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        #region "Workspaces"



        public DataTable GetWorkspaces()
        {
            // Returns every workspace row regardless of status or membership; the query has no
            // placeholders, so null is passed instead of a parameter dictionary.
            return m_DBConnector.ExecuteSQL_to_DataTable("select workspace_id,name,creation_date,settings, creator, status from workspaces", null);
        }

        /// <summary>
        /// Lists the IDs of workspaces in which the user has a direct membership row; the query has
        /// no ORDER BY, so the order is whatever the database returns.
        /// </summary>
        public List<int> GetWorkspacesIDs(int userID)
        {
            string sSql = @"
SELECT
workspace_id
FROM 
workspacemembers
WHERE member_id = @userID
";
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "@userID",userID }
            };
            return m_DBConnector.ExecuteSQL_to_List<int>(sSql, sqlParameters);
        }

        /// <summary>
        /// Returns the effective rights of one user in one workspace as the project_user_rights
        /// column. The CASE picks, in order, an override row for the user's login, then the
        /// member's own user_rights when no group IDs are supplied, else the rights of a joined
        /// group.
        /// </summary>
        public DataRow GetWorkspaceRightsForUser(int iUserID, int iWorkspaceID, List<int> groupIDs)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@userID", iUserID);
            sqlParameters.Add("@workspaceID", iWorkspaceID);
            // Group IDs are integers, so they are inlined as an array literal: [3, 7] becomes
            // array[3,7]::integer[]. A null or empty list becomes NULL::integer[], whose
            // array_length is NULL, which sends the CASE to workspacemembers.user_rights.
            string groupsText = (groupIDs == null || groupIDs.Count == 0) ? "NULL::integer[]" : "array[" + groupIDs.Select(x => x.ToString()).sJoin(',') + "]::integer[]";
            // The groups join matches either the workspace's own member groups or any supplied
            // group ID. The override join compares logins after trimming and lowercasing both
            // sides, so ' Bob' and 'bob' are treated as the same login.
            return m_DBConnector.ExecuteSQL_to_DataRow(@$"select 
case
	when WorkspaceRightsOverrides.override_rights is not null then WorkspaceRightsOverrides.override_rights
	when array_length({groupsText}, 1) is null then workspacemembers.user_rights
else groups.group_rights
end as project_user_rights
from workspacemembers
inner join Users
on Users.user_id = WorkspaceMembers.member_id
left join workspacemembergroups
on workspacemembergroups.workspace_id=WorkspaceMembers.workspace_id
left join groups
on groups.group_id=workspacemembergroups.group_id or groups.group_id = any({groupsText})
left join WorkspaceRightsOverrides
on WorkspaceRightsOverrides.workspace_id=@workspaceID and lower(trim(WorkspaceRightsOverrides.login))=lower(trim(Users.login))
where workspacemembers.member_id=@userID and workspacemembers.workspace_id=@workspaceID", sqlParameters);
        }

        /// <summary>
        /// Uses the same rights resolution as the single-workspace overload. It returns a table
        /// with workspace_id included, so callers can tell the workspaces' rows apart.
        /// </summary>
        public DataTable GetWorkspaceRightsForUser(int iUserID, List<int> workspaceIDs, List<int> groupIDs)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@userID", iUserID);
            StringBuilder sSql = new StringBuilder();
            // Each workspace ID gets its own parameter, @IDs0, @IDs1 and so on. The list is used
            // in the WHERE filter, and the override join matches each row's own workspace.
            for (int i = 0; i < workspaceIDs.Count; i++)
            {
                // Placeholder names are built from the loop index, so IDs [5, 9] give @IDs0=5 and
                // @IDs1=9 and the fragment '@IDs0,@IDs1'.
                sqlParameters.Add("@IDs" + i.ToString(), workspaceIDs[i]);
                if (i > 0)
                {
                    sSql.Append(',');
                }
                sSql.Append("@IDs" + i.ToString());
            }

            // Built exactly as in the single-workspace overload, so both overloads apply the same
            // no-groups rule to the CASE.
            string groupsText = (groupIDs == null || groupIDs.Count == 0) ? "NULL::integer[]" : "array[" + groupIDs.Select(x => x.ToString()).sJoin(',') + "]::integer[]";
            return m_DBConnector.ExecuteSQL_to_DataTable(@$"select WorkspaceMembers.workspace_id,
case
	when WorkspaceRightsOverrides.override_rights is not null then WorkspaceRightsOverrides.override_rights
	when array_length({groupsText}, 1) is null then workspacemembers.user_rights
else groups.group_rights
end as project_user_rights
from workspacemembers
inner join Users
on Users.user_id = WorkspaceMembers.member_id
left join workspacemembergroups
on workspacemembergroups.workspace_id=WorkspaceMembers.workspace_id
left join groups
on groups.group_id=workspacemembergroups.group_id or groups.group_id = any({groupsText})
left join WorkspaceRightsOverrides
on WorkspaceRightsOverrides.workspace_id=WorkspaceMembers.workspace_id and lower(trim(WorkspaceRightsOverrides.login))=lower(trim(Users.login))
where workspacemembers.member_id=@userID and workspacemembers.workspace_id in ({sSql.ToString()})", sqlParameters);
        }

        /// <summary>
        /// Returns folders (type 0) and workspaces (type 1) the user can reach, filtered by name
        /// and status, with each matching folder's descendants included. idsOnly trims the column
        /// list, and paging is applied only when both page arguments are given.
        /// </summary>
        public DataTable GetWorkspacesAndParentsBasedOnGroupIDs(
            int allPrivileges, int userID, List<int> groupIDs,
            List<int> statuses,
            string[] searchWorkspaceNames = null,
            int? searchOperator = null,
            int? pageNumber = null,
            int? itemsPerPage = null,
            bool sortByCreationDate = false,
            bool includeFolders = true,
            DateTime? lastUpdated = null, bool idsOnly = false)
        {
            // statuses is sent as one comma-joined string, e.g. [1, 2] becomes "1,2". A null
            // lastUpdated or searchOperator is sent as DBNull, so the database functions receive
            // SQL NULL.
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                ["@userID"] = userID,
                ["@statuses"] = string.Join(",", statuses),
                ["@lastUpdated"] = lastUpdated ?? (object)DBNull.Value,
                ["@searchOperator"] = searchOperator ?? (object)DBNull.Value,
                ["@allPrivileges"] = allPrivileges
            };

            // Query for single search name or array of search names
            (var SearchNameArraySql, sqlParameters) = GetWorkspacesAndParentsBasedOnGroupIDs_BuildSearchNamesArray(sqlParameters, searchWorkspaceNames);
            (var GroupIdsArray, sqlParameters) = GetWorkspacesAndParentsBasedOnGroupIDs_BuildGroupIdsArray(sqlParameters, groupIDs);

            // accessible_items holds what the database function lets the user see.
            // folder_hierarchy is seeded with items whose names match, or workspaces holding asset
            // packages whose names match, and then repeatedly adds the children of every folder
            // already in the set, so a matching folder brings in all its nested items. With
            // includeFolders false the seed holds only workspaces, and because recursion follows
            // only type 0 parents, nothing more is added. UNION drops rows reached by more than
            // one path.
            string queryNonRecursive = $@"
                WITH RECURSIVE accessible_items AS (
                    SELECT id, type, name, creation_date, parent_id, creator, shared_folder
                    FROM get_folders_and_workspaces_based_on_group_ids(
                        @userID, {GroupIdsArray}, @statuses, @lastUpdated
                    )
                ),

                folder_hierarchy AS (
                    SELECT id, type, name, creation_date, parent_id, creator, shared_folder
                    FROM accessible_items
                    WHERE {(!includeFolders ? "type = 1 AND " : "")}
                        (contain_names(name, {SearchNameArraySql}, @searchOperator)
                         OR (type = 1 AND has_asset_packages_containing_names(@userID, id, {SearchNameArraySql}, @searchOperator)))

                    UNION

                    SELECT child.id, child.type, child.name, child.creation_date, child.parent_id, child.creator, child.shared_folder
                    FROM accessible_items child
                    JOIN folder_hierarchy parent ON child.parent_id = parent.id
                    WHERE parent.type = 0
                )";

            // In the full form, folders get @allPrivileges outright, while workspaces take an
            // override, then member rights, then MergeGroupRights over the supplied groups. With
            // no groups the array builder sends array[@group] holding 1, so the CASE substitutes
            // NULL::integer[] to make array_length NULL and fall to member rights. COUNT(*) OVER()
            // reports the total match count before OFFSET/LIMIT trims the page.
            string selectStatement = idsOnly ?
                "fh.id AS workspace_id, fh.type, fh.name, fh.type AS node_type" :
                $@"
                    fh.id               AS workspace_id,
                    fh.type,
                    fh.name,
                    fh.creation_date,
                    fh.parent_id        AS parent_folder_id,
                    fh.creator,
                    @userID             AS member_id,
                    COUNT(*) OVER()     AS full_count,

                    CASE
                        WHEN fh.type = 0 THEN @allPrivileges
                        WHEN wro.override_rights IS NOT NULL THEN wro.override_rights
                        WHEN array_length({((groupIDs == null || groupIDs.Count == 0) ? "NULL::integer[]" : GroupIdsArray)}, 1) IS NULL THEN wm.user_rights
                        ELSE MergeGroupRights({GroupIdsArray})
                    END AS user_rights,

                    fh.type             AS node_type,
                    fh.shared_folder,
                    get_matched_projects_by_name(fh.id, {SearchNameArraySql}, @searchOperator)";

            // The workspaceparents join applies only to workspaces. A root workspace (parent_id
            // -1) matches the requesting user's own parent row, while a nested one matches the row
            // for its parent folder. The membership row is then taken for the user found in that
            // parent row, and the override join uses the requesting user's login. When
            // sortByCreationDate is false, names sort first in ascending order. Otherwise, the
            // final keys put the newest creation date first, with the uppercased name as
            // tie-breaker.
            string selectStatementNonRecursive = $@"
                SELECT {selectStatement.Trim()}
                FROM folder_hierarchy fh

                LEFT JOIN workspaceparents wp
                    ON wp.workspace_id = fh.id
                    AND fh.type = 1
                    AND (
                        (fh.parent_id = -1 AND wp.user_id = @userID)
                        OR (wp.parent_folder_id = fh.parent_id AND fh.parent_id != -1)
                    )

                LEFT JOIN workspacemembers wm
                    ON wm.workspace_id = fh.id
                    AND wm.member_id = wp.user_id

                INNER JOIN users u ON u.user_id = @userID

                LEFT JOIN WorkspaceRightsOverrides wro
                    ON wro.workspace_id = fh.id
                    AND LOWER(TRIM(wro.login)) = LOWER(TRIM(u.login))

                ORDER BY
                    {(sortByCreationDate ? "" : "name ASC,")}
                    node_type,
                    parent_folder_id NULLS FIRST,

                {(sortByCreationDate ? "creation_date DESC, convert_to(UPPER(fh.name), 'SQL_ASCII')" : "convert_to(UPPER(fh.name), 'SQL_ASCII'), creation_date DESC")}";

            if (pageNumber.HasValue && itemsPerPage.HasValue)
            {
                // Pages are 1-based: page 3 with 20 items per page gives @offset = 40, which skips
                // 40 rows and returns rows 41 to 60.
                sqlParameters["@offset"] = (pageNumber.Value - 1) * itemsPerPage.Value;
                sqlParameters["@numItemsPerPage"] = itemsPerPage.Value;
                selectStatementNonRecursive += @"
                    OFFSET @offset
                    LIMIT @numItemsPerPage";
            }

            // The CTE text and the final SELECT are joined into one statement because
            // folder_hierarchy exists only within the WITH clause that defines it.
            string query = queryNonRecursive + "\n" + selectStatementNonRecursive;
            try
            {
                // Any exception is swallowed and an empty DataTable is returned, so callers get
                // zero rows on an error just as when nothing matches.
                return m_DBConnector.ExecuteSQL_to_DataTable(query, sqlParameters);
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        /// <summary>
        /// Produces a text[] expression of search patterns, each wrapped in % signs, for
        /// contain_names and the other name functions. When no usable names are given, the array
        /// holds the single pattern '%%'.
        /// </summary>
        private static (string sqlString, Dictionary<string, object> parameters) GetWorkspacesAndParentsBasedOnGroupIDs_BuildSearchNamesArray(
            Dictionary<string, object> parameters, string[] names)
        {
            StringBuilder sqlString = new StringBuilder("array[");
            if (names == null || names.Length == 0)
            {
                sqlString.Append("@searchName]::text[]");
                // The same key, @searchName, is used by both fallback branches, so only one of
                // them ever sets it.
                parameters["@searchName"] = "%%";
                return (sqlString.ToString(), parameters);
            }

            List<string> parameterNames = new List<string>();
            for (int i = 0; i < names.Length; i++)
            {
                // Blank entries are skipped, but the index still advances. For example, ["a", " ",
                // "b"] yields @searchName0='%a%' and @searchName2='%b%', giving
                // array[@searchName0, @searchName2]::text[]. Non-blank names are trimmed before
                // wrapping.
                if (string.IsNullOrWhiteSpace(names[i])) continue;
                string param = $"@searchName{i}";
                parameters[param] = $"%{names[i].Trim()}%";
                parameterNames.Add(param);
            }

            // Reached when every entry was blank or whitespace, e.g. ["", "  "], which falls back
            // to the single '%%' pattern.
            if (parameterNames.Count == 0)
            {
                sqlString.Append("@searchName]::text[]");
                parameters["@searchName"] = "%%";
            }
            else
            {
                sqlString.Append($"{string.Join(", ", parameterNames)}]::text[]");
            }

            return (sqlString.ToString(), parameters);
        }

        /// <summary>
        /// Builds the integer[] group expression. With no groups it sends a one-element array
        /// holding group 1, which the caller's user_rights CASE replaces with NULL::integer[] so
        /// that rights come from membership.
        /// </summary>
        private static (string sqlString, Dictionary<string, object> parameters) GetWorkspacesAndParentsBasedOnGroupIDs_BuildGroupIdsArray(
            Dictionary<string, object> parameters, List<int> groupIds)
        {
            StringBuilder sqlString = new StringBuilder("array[");
            if (groupIds == null || groupIds.Count == 0)
            {
                sqlString.Append("@group]::integer[]");
                parameters["@group"] = 1;
                return (sqlString.ToString(), parameters);
            }

            List<string> parameterNames = new List<string>();
            for (int i = 0; i < groupIds.Count; i++)
            {
                string param = $"@group{i}";
                // Each group ID becomes @group0, @group1 and so on. The dictionary indexer is used
                // rather than Add, so an existing key of the same name is overwritten instead of
                // throwing.
                parameters[param] = groupIds[i];
                parameterNames.Add(param);
            }

            if (parameterNames.Count == 0)
            {
                sqlString.Append("@group]::integer[]");
                parameters["@group"] = 1;
            }
            else
            {
                sqlString.Append($"{string.Join(", ", parameterNames)}]::integer[]");
            }

            return (sqlString.ToString(), parameters);
        }


        /// <summary>
        /// Returns one page of workspaces, each listed once, reached through workspaceparents
        /// either from every user in a group or from one user, and filtered by status and a name
        /// substring. Every row reports parent_folder_id as -1, and full_count carries the total
        /// before paging.
        /// </summary>
        public DataTable GetIAWorkspaces(int iUserID, int? igroupID, int iPageNumber, int iNumItemsPerPage, List<int> statuses, string sSearchWorkspaceName = null)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@userID", iUserID);
            // Added even when null; it is referenced by the query text only when a group other
            // than 1 is given.
            sqlParameters.Add("@groupID", igroupID);
            sqlParameters.Add("@offset", ((iPageNumber - 1) * iNumItemsPerPage));
            sqlParameters.Add("@numItemsPerPage", iNumItemsPerPage);
            // A null search name concatenates as an empty string, giving '%%', which matches every
            // name; the WHERE clause lowercases both sides.
            sqlParameters.Add("@searchName", "%" + sSearchWorkspaceName + "%");

            StringBuilder sSql = new StringBuilder();

            int m = 0;
            // Statuses [1, 3] produce @status0=1 and @status1=3, plus the list '@status0,@status1'
            // for the IN clause.
            foreach (int status in statuses)
            {
                string param = "@status" + m.ToString();
                sqlParameters.Add(param, status);

                if (m > 0)
                {
                    sSql.Append(',');
                }
                sSql.Append(param);
                m++;
            }

            StringBuilder replica = new StringBuilder();
            // Group 1 and a missing group both fall to the per-user branch. Any other group ID
            // lists workspaces whose parent rows belong to any user with that group_id. The inner
            // SELECT DISTINCT keeps each workspace once, even when several parent rows point to
            // it.
            if (igroupID.HasValue && igroupID != 1)
            {
                replica = new StringBuilder(@"select workspaces.workspace_id,workspaces.name,workspaces.creation_date,-1 as parent_folder_id,
workspaces.creator,workspaces.creator as member_id,count(*) over() as full_count from 
(
select distinct(workspaces.workspace_id) from workspaces
		inner join workspaceparents
		on workspaceparents.workspace_id=workspaces.workspace_id 
		where workspaceparents.user_id in (select user_id from users where group_id=@groupID) and workspaces.status in (" + sSql.ToString() + @") 
) as a
inner join workspaces
on a.workspace_id=workspaces.workspace_id");
            }
            else
            {
                replica = new StringBuilder(@"select workspaces.workspace_id,workspaces.name,workspaces.creation_date,-1 as parent_folder_id,
workspaces.creator,workspaces.creator as member_id,count(*) over() as full_count from 
(
select distinct(workspaces.workspace_id) from workspaces
		inner join workspaceparents
		on workspaceparents.workspace_id=workspaces.workspace_id 
		where workspaceparents.user_id = @userID and workspaces.status in (" + sSql.ToString() + @")
) as a
inner join workspaces
on a.workspace_id=workspaces.workspace_id");
            }

            // Offset follows the same 1-based formula as elsewhere, so page 2 with 25 items per
            // page skips 25 rows; results sort by name, then newest first.
            replica.Append(@" where lower(name) like lower(@searchName)
order by name, creation_date DESC
offset @offset limit @numItemsPerPage");

            return m_DBConnector.ExecuteSQL_to_DataTable(replica.ToString(), sqlParameters);
        }

        /// <summary>
        /// Returns only folders visible to the user, with root folders (null parent) first, then
        /// ordered by name and by newest creation date.
        /// </summary>
        public DataTable GetFolders(int userID, List<int> groupIDs, List<int> statuses, DateTime? last_updated = null)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@userID", userID);

            // Statuses go as one comma-joined string, as in the tree query, and are split by the
            // database function.
            sqlParameters.Add("@statuses", statuses.iJoin(','));
            sqlParameters.Add("@lastUpdated", last_updated);

            StringBuilder sGroups = new StringBuilder("array[");
            // A null list sends one group, 1, as @group0. A non-null list gets one placeholder per
            // ID, e.g. [4, 8] gives array[@group0,@group1]::integer[].
            if (groupIDs != null)
            {
                for (int i = 0; i < groupIDs.Count; i++)
                {
                    int iGroupID = groupIDs[i];
                    string param = "@group" + i.ToString();
                    if (i > 0)
                    {
                        sGroups.Append(',');
                    }
                    sGroups.Append(param);
                    sqlParameters.Add(param, iGroupID);
                }
            }
            else
            {
                string param = "@group0";
                sGroups.Append(param);
                sqlParameters.Add(param, 1);
            }
            sGroups.Append("]::integer[]");

            try
            {
                // The group-based function returns both folders and workspaces; type=0 keeps only
                // folders.
                return m_DBConnector.ExecuteSQL_to_DataTable(@"select id as folder_id,name,creation_date,
type as node_type,parent_id as parent_folder_id,creator,shared_folder
from get_folders_and_workspaces_based_on_group_ids(@userID," + sGroups.ToString() + @",@statuses,@lastUpdated) 
where type=0
order by type,parent_id nulls first,name,creation_date DESC", sqlParameters);
            }
            catch (Exception)
            {
                // If the group-based call throws, the older function is tried with only @userID
                // and @group0, the first group placed in the dictionary above. The other
                // parameters stay in the dictionary and are passed along unused.
                return m_DBConnector.ExecuteSQL_to_DataTable(@"select id as folder_id,name,creation_date,
type as node_type,parent_id as parent_folder_id,creator,shared_folder
from get_folders_and_workspaces(@userID,@group0) 
where type=0
order by type,parent_id nulls first,name,creation_date DESC", sqlParameters);
            }
        }

        /// <summary>
        /// Collects, without duplicates and in ascending order, the workspaces of every project the
        /// user is a member of, leaving out projects whose workspace_id is -1.
        /// </summary>
        public List<int> GetWorkspacesIDsContainingProjects(int userID)
        {
            string sSql = @"
select
distinct workspace_id
from
projects
where project_id in
(    select 
    project_id
    from
    projectmembers
    where member_id = @userID
) and workspace_id != -1
order by workspace_id
";
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>
            {
                { "@userID",userID }
            };
            return m_DBConnector.ExecuteSQL_to_List<int>(sSql, sqlParameters);
        }

        /// <summary>
        /// Returns Workspaces information given a workspace name. The id of the workspace creator, and the creator's status is also returned. 
        /// Status of the workspace must be valid. 
        /// </summary>
        /// <param name="sWorkspaceName"></param>
        /// <returns></returns>
        public DataTable Workspaces_GetWorkspacesByWorkspaceName(string sWorkspaceName)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@workspaceName", sWorkspaceName);
            // The status is fixed to 1 here rather than taken from the caller.
            sqlParameters.Add("@statusID", 1);

            // The stored name is trimmed and lowercased, but the argument is only lowercased, so
            // an argument with surrounding spaces such as ' Alpha' finds no row. The creator's
            // user columns, including password fields, come back alongside the workspace columns.
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select 
workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.status,workspaces.creator,workspaces.metadata_template_id,
Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,Users.password,Users.reset_password,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.user_rights
from workspaces
inner join users
on users.user_id=workspaces.creator
where trim(lower(workspaces.name))=lower(@workspaceName) and status=@statusID
", sqlParameters);
        }



        /// <summary>
        /// Returns Workspaces information given a single workspace ID. The  id of the workspace creator, its status is also returned. Status of the workspace must be valid. 
        /// </summary>
        /// <param name="iWorkspaceID"></param>
        /// <returns></returns>
        public DataTable Workspaces_GetWorkspacesByWorkspaceID(int iWorkspaceID)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@workspaceID", iWorkspaceID);
            // The status is fixed to 1. The inner join on the creator means that a workspace whose
            // creator has no users row is not returned.
            sqlParameters.Add("@statusID", 1);

            return m_DBConnector.ExecuteSQL_to_DataTable(@"select 
workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.status,workspaces.creator,workspaces.metadata_template_id,
Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,Users.password,Users.reset_password,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.user_rights
from workspaces
inner join users
on users.user_id=workspaces.creator
where workspaces.workspace_id = @workspaceID and status=@statusID
", sqlParameters);
        }

        /// <summary>
        /// Returns Workspaces information given list of workspaceIDs. The  id of the workspace creator, its status is also returned. Status of the workspace must be valid. 
        /// </summary>
        /// <param name="workspaceIDs"></param>
        /// <returns></returns>
        public DataTable Workspaces_GetWorkspacesByWorkspaceIDs(IEnumerable<int> workspaceIDs)
        {
            StringBuilder strSql = new StringBuilder(@"select 
workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.status,workspaces.creator,workspaces.metadata_template_id,
Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,Users.password,Users.reset_password,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.user_rights
from workspaces
inner join users
on users.user_id=workspaces.creator
where status=@statusID and workspaces.workspace_id in (");

            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@statusID", 1);

            int iWorkspaceCount = 0;
            // The sequence is walked once, and each ID gets @WorkspaceID0, @WorkspaceID1 and so
            // on; three IDs give 'in (@WorkspaceID0,@WorkspaceID1,@WorkspaceID2)'.
            foreach (int iWorkspaceID in workspaceIDs)
            {
                string param = "@WorkspaceID" + iWorkspaceCount.ToString();
                sqlParameters.Add(param, iWorkspaceID);

                if (iWorkspaceCount > 0)
                {
                    strSql.Append(',');
                }

                strSql.Append(param);
                iWorkspaceCount++;
            }
            // Results are sorted by workspace name, not by the order of the supplied IDs.
            strSql.Append(") order by workspaces.name");
            return m_DBConnector.ExecuteSQL_to_DataTable(strSql.ToString(), sqlParameters);
        }


        /// <summary>
        /// Returns Workspaces information given a user ID. The creator of the workspace is also returned. Status of the workspace must be valid. 
        /// </summary>
        /// <param name="iUserID"></param>
        /// <returns></returns>
        public DataTable Workspaces_GetWorkspacesByUserID(int iUserID, List<int> statuses)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            // The database splits the joined string back into integers: [1, 2] is sent as '1,2',
            // string_to_array and the int[] cast give {1,2}, and unnest turns that into the IN
            // list.
            sqlParameters.Add("@statuses", statuses.iJoin(','));
            sqlParameters.Add("@userID", iUserID);

            // Only workspaces where the user has a membership row are returned, and the creator
            // column holds the creator's login instead of their ID.
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select 
workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.status,users.login as creator,workspaces.metadata_template_id
from workspaces
inner join workspacemembers on workspacemembers.workspace_id=workspaces.workspace_id
inner join users on workspaces.creator=users.user_id
where status in (select(unnest(string_to_array(@statuses, ',')::int[]))) and member_id=@userID order by workspaces.name", sqlParameters);
        }


        /// <summary>
        /// Returns the workspace information given WorkspaceID. The  id of the workspace creator, its status is also returned. Status of the workspace must be valid. 
        /// </summary>
        /// <param name="iWorkspaceID"></param>
        /// <param name="statuses"></param>
        /// <returns></returns>
        public DataRow Workspaces_GetWorkspaceByWorkspaceID(int iWorkspaceID, List<int> statuses)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@workspaceID", iWorkspaceID);
            StringBuilder sSql = new StringBuilder();
            int i = 0;
            // Uses the same numbered-placeholder pattern as GetIAWorkspaces, so each status
            // becomes @statusN.
            foreach (int status in statuses)
            {
                string param = "@status" + i.ToString();
                sqlParameters.Add(param, status);
                if (i > 0)
                {
                    sSql.Append(',');
                }
                sSql.Append(param);
                i++;
            }

            // The inner join on workspacemembers yields one row per member, so a workspace with
            // three members comes back three times and one with no members not at all. Only the
            // first row is used below.
            DataTable dtWorkspace = m_DBConnector.ExecuteSQL_to_DataTable(@"select 
workspaces.workspace_id,workspaces.name,workspaces.creation_date,workspaces.settings,workspaces.status,users.login as creator,workspaces.metadata_template_id
from workspaces
inner join workspacemembers on workspacemembers.workspace_id=workspaces.workspace_id
inner join users on workspaces.creator=users.user_id
where status in (" + sSql.ToString() + @") and workspaces.workspace_id=@workspaceID", sqlParameters);

            // Null is returned when nothing matches, so callers test for it before reading
            // columns.
            if (dtWorkspace != null && dtWorkspace.Rows is not null && dtWorkspace.Rows.Count > 0)
            {
                return dtWorkspace.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all users who are part of a Workspace, given a specific workspace ID.
        /// Users are included who work in a particular WorkspaceID, or are a member of an existing WorkspaceMembers
        /// </summary>
        /// <param name="iWorkspaceID"></param>
        /// <returns></returns>
        public DataTable Workspace_GetUsersByWorkspaceID(int iWorkspaceID)
        {
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();
            sqlParameters.Add("@workspaceID", iWorkspaceID);
            // group_rights prefers an override for the member's login. Otherwise it is
            // MergeGroupRights over those workspace groups that the member also belongs to through
            // usergrouprelationship. A member in none of those groups gets NULL, because subquery
            // b is left-joined.
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select WorkspaceMembers.member_id,
WorkspaceMembers.date_added,
workspacemembers.user_rights,
case 
	when WorkspaceRightsOverrides.override_rights is not null then WorkspaceRightsOverrides.override_rights
	else b.merged_rights
	end as group_rights,
workspacemembers.start_date as start_date,
workspacemembers.end_date as end_date,
WorkspaceMembers.view_message_history,layout,
Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.creator_id,Users.user_rights,
WorkspaceMembers.group_created_user
from workspacemembers
left join
(
	select a.user_id, MergeGroupRights(array_agg(a.group_id)) as merged_rights from
	(
		select users.user_id, workspacemembergroups.group_id from workspacemembers
		inner join workspacemembergroups 
		on workspacemembergroups.workspace_id=workspacemembers.workspace_id
		inner join users
		on users.user_id=workspacemembers.member_id and 
			workspacemembergroups.group_id in 
			(select group_id from usergrouprelationship where usergrouprelationship.user_id=users.user_id)
		where workspacemembers.workspace_id=@workspaceID
	) as a
	group by a.user_id
) as b
on b.user_id=workspacemembers.member_id
inner join workspaces
on workspacemembers.workspace_id=workspaces.workspace_id
inner join users
on users.user_id=workspacemembers.member_id
left join WorkspaceRightsOverrides
on WorkspaceRightsOverrides.workspace_id=workspaces.workspace_id and lower(trim(users.login))=lower(trim(WorkspaceRightsOverrides.login))
where workspacemembers.workspace_id=@workspaceID", sqlParameters);
        }


        /// <summary>
        /// Returns, for the listed workspaces, every user who is a member or who sent a general
        /// message or annotation message in one of their projects, sorted by workspace and then
        /// login. A null or empty list returns null instead of a table.
        /// </summary>
        public DataTable Workspace_GetUsersByWorkspaceID(List<int> workspaceIDs)
        {
            if (workspaceIDs == null || workspaceIDs.Count == 0)
            {
                return null;
            }
            // The integer IDs are inlined directly into the IN list, e.g. [2, 5] becomes 'in
            // (2,5)', so no parameters are passed.
            string groupsText = (workspaceIDs == null || workspaceIDs.Count == 0) ? "" : workspaceIDs.Select(x => x.ToString()).sJoin(',');
            // UNION removes duplicate (member_id, workspace_id) pairs across the three sources.
            // The left join back to workspacemembers leaves the date and rights columns NULL for
            // senders who are not members.
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select 
A.workspace_id,A.member_id,
workspacemembers.date_added,workspacemembers.start_date,workspacemembers.end_date,
WorkspaceMembers.user_rights as project_user_rights,WorkspaceMembers.view_message_history,layout,
Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,Users.password,Users.reset_password,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.user_rights from users
inner join
(
select distinct sender_id as member_id,workspaces.workspace_id from generalmessages 
inner join users
on users.user_id=sender_id
inner join projects
on projects.project_id=generalmessages.project_id
inner join workspaces on
workspaces.workspace_id=projects.workspace_id
union
select distinct sender_id as member_id,workspaces.workspace_id from messages 
inner join users
on users.user_id=sender_id
inner join annotations
on annotations.annotation_id=messages.annotation_id
inner join projects
on projects.project_id=annotations.project_id
inner join workspaces on
workspaces.workspace_id=projects.workspace_id
union
select WorkspaceMembers.member_id,WorkspaceMembers.workspace_id
from WorkspaceMembers
inner join Users
on Users.user_id = WorkspaceMembers.member_id 
) as A
on A.member_id=users.user_id
left join workspacemembers
on workspacemembers.workspace_id=A.workspace_id and workspacemembers.member_id=A.member_id
where A.workspace_id in (" + groupsText + @")
order by workspace_id,users.login
", null);
        }



        /// <summary>
        /// InsertWorkspaces to the database along with all the default users that are required in workspace members.
        /// </summary>
        /// <param name="workspaces"> Workspace Details</param>
        /// <returns></returns>
        public DataTable Workspace_InsertWorkspaces(List<WorkspaceDetails> workspaces)
        {
            // A null or empty list returns null without touching the database.
            if (workspaces == null || workspaces.Count == 0)
            {
                return null;
            }
            int count = 0;
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();

            // All workspaces go into a single multi-row INSERT, so one statement writes the whole
            // list.
            StringBuilder insertSql = new StringBuilder(@"insert into workspaces 
(name,creation_date,settings,status,creator,metadata_template_id) 
values ");

            foreach (WorkspaceDetails info in workspaces)
            {
                // Placeholders carry the row index, so the second workspace uses @Name1,
                // @CreationDate1 and so on, keeping each row's values apart in one shared
                // dictionary.
                string nameParam = "@Name" + count.ToString();
                string creationDateParam = "@CreationDate" + count.ToString();
                string settingsParam = "@Settings" + count.ToString();
                string statusParam = "@Status" + count.ToString();
                string creatorParam = "@Creator" + count.ToString();
                string metadataTemplateIDParam = "@MetadataTemplateID" + count.ToString();
                string workspaceName = info.Name;
                // Names longer than MaxWorkspaceNameLength are cut to that length, keeping the
                // start. Name must not be null, since its Length is read.
                if (workspaceName.Length > MaxWorkspaceNameLength)
                {
                    workspaceName = workspaceName.Substring(0, MaxWorkspaceNameLength);
                }
                sqlParameters.Add(nameParam, workspaceName);
                sqlParameters.Add(creationDateParam, info.CreationDate);
                sqlParameters.Add(settingsParam, info.Settings);
                sqlParameters.Add(statusParam, info.Status);
                // The creator and metadata template are taken from NewCreator and
                // NewMetadataTemplateID.
                sqlParameters.Add(creatorParam, info.NewCreator);
                sqlParameters.Add(metadataTemplateIDParam, info.NewMetadataTemplateID);

                StringBuilder rowValues = new StringBuilder();
                // A comma precedes every row after the first, so two workspaces give 'values
                // (...),(...)'.
                if (count > 0)
                {
                    rowValues.Append(',');
                }
                rowValues.Append('(');
                rowValues.Append(nameParam);
                rowValues.Append(',');
                // The creation date is parsed in the database with the pattern 'YYYY-MM-DD
                // HH24:MI:SS', so the value must be text in that form: a four-digit year, month,
                // day and a 24-hour time.
                rowValues.Append("TO_TIMESTAMP(" + creationDateParam + ",'YYYY-MM-DD HH24:MI:SS')");
                rowValues.Append(',');
                rowValues.Append(settingsParam);
                rowValues.Append(',');
                rowValues.Append(statusParam);
                rowValues.Append(',');
                rowValues.Append(creatorParam);
                rowValues.Append(',');
                rowValues.Append(metadataTemplateIDParam);
                rowValues.Append(')');

                insertSql.Append(rowValues);

                count++;
            }

            // RETURNING workspace_id makes the insert yield a table with one generated ID for each
            // inserted row.
            return m_DBConnector.ExecuteSQL_to_DataTable(insertSql.ToString()+@" returning workspace_id",sqlParameters);
        }

        #endregion
    }
}
