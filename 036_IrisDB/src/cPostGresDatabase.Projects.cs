/*
 * Project data access for a PostgreSQL database, written as one part of the partial class
 * `cPostGresDatabase`. Each method builds a dictionary of named parameters and hands SQL text to
 * the shared `m_DBConnector` field, which returns a `DataTable`, a single `DataRow`, a scalar or
 * nothing. The queries read and write the projects, projectmembers, workspaces, workspacemembers,
 * users and usergrouprelationship tables, and some go through the server functions insert_project,
 * insert_project_into_workspace and get_asset_packages. Status lists are joined into SQL text and
 * placed after "in", while project-ID lists are passed to the connector as one parameter value.
 * Only `Project_UpdateOriginalAssets` wraps its work in an explicit transaction, and it also
 * resets the members' asset packages inside that transaction.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using DatabaseCOM;
using IXVELIO.DataTypeHandle;
using System.Runtime.InteropServices;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        /// <summary>
        /// Runs a `select *` on projects for one ID and hands back the first row of the resulting
        /// table, so if several rows matched, the rest would be dropped.
        /// </summary>
        public DataRow Project_GetProjectByID(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            DataTable dt=m_DBConnector.ExecuteSQL_to_DataTable("SELECT * from projects where project_id=@ProjectID",param);
            // A null table, a null row collection and an empty table all lead to a null return
            // instead of an index error.
            if (dt!=null &&dt.Rows!=null && dt.Rows.Count>0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Overwrites the project name with no check that the project exists, so an unknown ID just
        /// updates zero rows.
        /// </summary>
        public void Projects_RenameProject(Int32 iProjectID, String sName)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            param.Add("@name", sName);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set name=@name where \r\n" +
                                    "project_id=@ProjectID", param);
        }
        /// <summary>
        /// The `where` clause also requires `added_description=false`, so once a call stores
        /// `bUserEdited` as true, every later call matches zero rows and leaves the description
        /// alone. For example, a call with true sets the text and the flag, and a later call with
        /// false changes nothing.
        /// </summary>
        public void Projects_UpdateProjectDescription(Int32 iProjectID, String sDescription, bool bUserEdited = false)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            param.Add("@Description", sDescription);
            param.Add("@UserEdited", bUserEdited);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set description=@Description,added_description=@UserEdited where \r\n" +
                                    "project_id=@ProjectID and added_description=false", param);
        }
        /// <summary>
        /// Replaces only the `original_assets` column of the given project.
        /// </summary>
        public void Projects_UpdateProject(Int32 iProjectID, String sAssets)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            param.Add("@sAssets", sAssets);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set original_assets=@sAssets where \r\n" +
                                    "project_id=@ProjectID", param);
        }
        /// <summary>
        /// Inserts a project row and reads back the new `project_id` through the RETURNING clause
        /// as an int scalar. `sCreationDate` is parsed by PostgreSQL `to_timestamp` with the
        /// pattern shown: two-digit month, day, four-digit year, then 24-hour time with minutes and
        /// seconds. Text in another layout fails to parse or is read wrongly.
        /// </summary>
        public Int32 Projects_InsertProject(String sAssets, String sName, Int32 iStatusID, String sCreationDate, Int32 iUserID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@original_assets", sAssets);
            param.Add("@statusId", iStatusID);
            param.Add("@name", sName);
            param.Add("@creationDate", sCreationDate);
            param.Add("@userID", iUserID);
            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO projects (original_assets, status_id, name, creation_date, user_id) VALUES\r\n"+
                    "                    (@original_assets, @statusID,@name,to_timestamp(@creationDate,'MM-dd-yyyy HH24:MI:SS'),@userID) returning project_id", param);
        }
        /// <summary>
        /// Leaves the insert to the server function insert_project and returns its result row with
        /// the columns `proj_id` and `ts`.
        /// </summary>
        public DataRow Projects_InsertProjectBasedOnAssets(String sAssets, String sName,Int32 iStatusID,Int32 iUserID)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@assets", sAssets);
            param.Add("@name", sName);
            param.Add("@statusID", iStatusID);
            param.Add("@userID", iUserID);
            return m_DBConnector.ExecuteSQL_to_DataRow("select proj_id, ts from insert_project(@assets, @name, @statusID, @userID)",param);
        }
        /// <summary>
        /// Same idea as `Projects_InsertProjectBasedOnAssets`, but it calls
        /// insert_project_into_workspace, which also takes a workspace, a harvesting flag and an
        /// annotation time reference.
        /// </summary>
        public DataRow InsertProjectBasedOnAssetsIntoWorkspace(String sAssets, String sName, Int32 iStatusID, Int32 iUserID, Int32 iWorkspaceID, bool bRequireHarvesting, Int32 iAnnotationTimeReference)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@assets", sAssets);
            param.Add("@name", sName);
            param.Add("@statusID", iStatusID);
            param.Add("@userID", iUserID);
            param.Add("@workspaceID", iWorkspaceID);
            // The harvesting flag goes to the function as the integer 1 or 0 rather than as a
            // boolean.
            param.Add("@HarvestState", bRequireHarvesting ? 1 : 0);
            param.Add("@AnnotationTimeRef", iAnnotationTimeReference);
            return m_DBConnector.ExecuteSQL_to_DataRow("select proj_id, ts from insert_project_into_workspace(@assets,@name,@statusID,@userID,@workspaceID,@HarvestState,@AnnotationTimeRef)", param);
        }

        /// <summary>
        /// Counts the rows with this ID and reports true for any count above zero.
        /// </summary>
        public bool Projects_ProjectExists(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(project_id) FROM projects WHERE project_id=@ProjectID", param) > 0;
        }
        /// <summary>
        /// Deletes the projects row only. Whether related member rows go too depends on the
        /// database, not on this code.
        /// </summary>
        public void Projects_DeleteProject(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
             m_DBConnector.ExecuteNonQuery("delete from projects where project_id=@ProjectID", param);
        }
        /// <summary>
        /// Returns the named columns for one project, but only when its `status_id` is in
        /// `statuses`.
        /// </summary>
        public DataTable Project_GetProjectByProjectID(Int32 iProjectID, List<Int32> statuses)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@projectID", iProjectID);
            // The joined text is appended right after "in", so it has to form a parenthesised SQL
            // list, which is why "(" and ")" are passed to `iJoin`.
            String sStatuses = statuses.iJoin(',', "", "(", ")");
            return m_DBConnector.ExecuteSQL_to_DataTable("select projects.name,Projects.project_id,\r\n" +
                    "creation_date,original_assets,settings,workspace_id,projects.description,folder_location,timecoded_annotations,\r\n" +
                    "projects.AddedPredefinedAnnotations\r\n" +
                    "from Projects\r\n"+
                    "where project_id=@projectID and status_id in " + sStatuses, param);
        }
        /// <summary>
        /// Returns one row per membership that `iUserID` holds in the listed projects, with the
        /// project name and that member's `asset_settings`.
        /// </summary>
        public DataTable Project_GetProjectAssets(List<Int32> ProjectIDs, Int32 iUserID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            // The IDs are turned into comma-separated text and written straight into the "in
            // (...)" of the SQL.
            String sProjectIDs = ProjectIDs.Select(x => x.ToString()).sJoin(',', "", "", "");
            param.Add("@project_ids", sProjectIDs);
            param.Add("@User_ID", iUserID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select projects.name,projectmembers.member_id,projectmembers.asset_settings from projectmembers \r\n" +
                                    "inner join projects on projects.project_id=projectmembers.project_id\r\n" +
                                    "where projectmembers.member_id=@User_ID and projectmembers.project_id in ("+ sProjectIDs + ")", param);
        }
        /// <summary>
        /// Checks for a project with this name among projects the user is a member of. It only
        /// counts projects whose workspace status is in `statuses`, and it skips users whose
        /// `status_id` is 2. Both sides are passed through `lower`, so "Alpha" matches an existing
        /// "ALPHA".
        /// </summary>
        public bool Projects_ProjectNameExists(Int32 iUserID, String sProjectName,List<Int32> statuses)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", iUserID);
            param.Add("@ProjectName", sProjectName);
            var status=statuses.iJoin(',', "", "(", ")");
            return m_DBConnector.ExecuteSQL_to<int>("select count(*) from projectmembers\r\n" +
                "inner join projects\r\n" +
                "on projects.project_id=projectmembers.project_id\r\n" +
                "inner join workspaces\r\n" +
                "on workspaces.workspace_id=projects.workspace_id\r\n" +
                "inner join Users\r\n" +
                "on Users.user_id = ProjectMembers.member_id\r\n" +
                "where member_id=@userID and workspaces.status in "+status+" and users.status_id != 2 and lower(projects.name) = lower(@ProjectName)", param) >
                    0;
        }
        /// <summary>
        /// The joins yield one row per member of the project. `count(*) over()` puts the total of
        /// those rows into `full_count` on every row, and the connector hands back a single
        /// `DataRow` from that result.
        /// </summary>
        public DataRow Project_GetIAProjectByID(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataRow("select member_id,users.login,asset_settings,\r\n" +
                    "workspaces.workspace_id,\r\n" +
                    "projects.project_id,\r\n" +
                    "projects.name,\r\n" +
                    "projects.creation_date,\r\n" +
                    "ProjectMembers.thumbnail, count(*) over() as full_count,\r\n" +
                    "projects.qc_result,\r\n"+
                    "ProjectMembers.asset_metadata\r\n" +
                    "from projectmembers\r\n" +
                    "inner join projects\r\n" +
                    "on projects.project_id=projectmembers.project_id\r\n" +
                    "inner join workspaces\r\n" +
                    "on workspaces.workspace_id=projects.workspace_id\r\n" +
                    "inner join Users\r\n" +
                    "on Users.user_id = ProjectMembers.member_id\r\n" +
                    "where projects.project_id=@ProjectID\r\n",param);

        }
        /// <summary>
        /// Returns one page of the user's projects whose workspace status is in `iIAStatus`, sorted
        /// by name and then newest first.
        /// </summary>
        public DataTable GetIAProjectsForUser(Int32 iUserID, Int32 iPageNumber,Int32 iNumItemsPerPage, List<Int32> iIAStatus, String sSearchProjectName=null)
        {
            // A null or empty status list returns null before any SQL runs.
            if (iIAStatus == null || iIAStatus.Count == 0)
            {
                return null;
            }
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", iUserID);
            // Page numbers start at 1, and the offset counts the rows to skip. For example, page 3
            // with 20 items per page gives an offset of 40, so rows 41 to 60 come back.
            param.Add("@offset", (iPageNumber - 1) * iNumItemsPerPage);
            param.Add("@numItemsPerPage", iNumItemsPerPage);
            // The search text is wrapped in % for a substring match. A null search gives "%%",
            // because C# concatenates null as empty, and "%%" matches every name.
            param.Add("@searchProjectName", "%"+sSearchProjectName+"%");
            var sIAStatus = iIAStatus.iJoin(',', "", "(", ")");
            // PostgreSQL computes the window function before applying offset and limit, so
            // `full_count` holds the number of matches across all pages, which callers can use to
            // work out the page count.
            return m_DBConnector.ExecuteSQL_to_DataTable("\r\n" +
                    "select member_id,users.login,asset_settings,\r\n" +
                    "workspaces.workspace_id,\r\n" +
                    "projects.project_id,\r\n" +
                    "projects.name,\r\n" +
                    "projects.creation_date,\r\n" +
                    "ProjectMembers.thumbnail, count(*) over() as full_count, ProjectMembers.asset_metadata from projectmembers\r\n" +
                    "inner join projects\r\n" +
                    "on projects.project_id=projectmembers.project_id\r\n" +
                    "inner join workspaces\r\n" +
                    "on workspaces.workspace_id=projects.workspace_id\r\n" +
                    "inner join Users\r\n" +
                    "on Users.user_id = ProjectMembers.member_id\r\n" +
                    "where ProjectMembers.member_id=@userID and workspaces.status in "+ sIAStatus+" and users.status_id !=2 and lower(projects.name) like lower(@searchProjectName)\r\n" +
                    "order by projects.name asc, projects.creation_date desc\r\n" +
                    "offset @offset limit @numItemsPerPage",param);
        }
        public void ResetThumbnails(Int32 iUserID,List<Int32>projectIDs)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", iUserID);
            param.Add("@projectIDs", projectIDs);
            String sSQL = "update projectmembers set thumbnail = null where member_id=@userID and project_id in (@projectIDs)";
            m_DBConnector.ExecuteNonQuery(sSQL, param);
        }
        /// <summary>
        /// Reads one project's `workspace_id` as an int scalar.
        /// </summary>
        public Int32 GetWorkspaceIDFromProjectID(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@projectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to<int>("select workspace_id from projects where project_id=@projectID",param);
        }

        /// <summary>
        /// Works out the zero-based page on which each project of get_asset_packages falls. It
        /// numbers every row with `row_number` in the chosen sort order and divides with integer
        /// division by `iNumItemsPerPage`. With 20 per page, rows 1 to 20 give page 0 and row 21
        /// gives page 1. The optional ID filter is applied outside the numbered subquery, so a
        /// filtered project keeps the page number it has in the full list.
        /// </summary>
        public DataTable GetProjectPageNumber(Int32 iUserID,Int32 iWorkspaceID,Int32 iNumItemsPerPage, bool bSortCreationDateFirst, String sSearchProjectName=null,List<Int32>projectIDsFilter=null)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", iUserID);
            param.Add("@workspaceID", iWorkspaceID);
            param.Add("@numItemsPerPage", iNumItemsPerPage);
            param.Add("@searchProjectName", "%"+sSearchProjectName+"%");
            param.Add("@projectIDs", projectIDsFilter);
            // The default order is by name, then newest first, and `bSortCreationDateFirst` swaps
            // the two keys. These strings match those in `GetIAProjectsForWorkspace`, so the page
            // numbers computed here line up with the pages that method returns when it runs
            // without a filter.
            string sSortQuery = "order by get_asset_packages.name asc,get_asset_packages.creation_date desc";

            if (bSortCreationDateFirst)
            {
                sSortQuery = "order by get_asset_packages.creation_date desc,get_asset_packages.name asc ";
            }

            string sProjectIDFilterQuery = "";
            // The ID filter is added only for a non-null list, but the parameter is added either
            // way.
            if (projectIDsFilter != null)
            {
                sProjectIDFilterQuery = " where project_id in (@projectIDs) ";
            }

            
            // `numItemsPerPage` must not be zero, because it is the divisor.
            String sSQL = "select (a.row_num - 1)/@numItemsPerPage as page_number,\r\n" +
                            "login,asset_settings,workspace_id,project_id,\r\n" +
                            "name,creation_date,thumbnail,full_count,qc_result\r\n"+
                           "from \r\n" +
                           "(\r\n"+
                                "\tselect row_number() over ("+sSortQuery+") as row_num,\r\n" +
                                "\tlogin,asset_settings,workspace_id,project_id,\r\n" +
                                "\tname,creation_date,thumbnail,full_count,qc_result\r\n"+
                                "\tfrom get_asset_packages(@userID,@workspaceID,@searchProjectName)\r\n" +
                           ") as a"+sProjectIDFilterQuery;
            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL,param);


        }
        /// <summary>
        /// Returns one page of the workspace's asset packages for the user from get_asset_packages.
        /// Unlike `GetProjectPageNumber`, here the ID filter runs before sorting and paging, so
        /// pages are counted within the filtered set.
        /// </summary>
        public DataTable GetIAProjectsForWorkspace(Int32 iUserID,Int32 iWorkspaceID, Int32 iPageNumber, Int32 iNumItemsPerPage,bool bSortCreationDateFirst, String sSearchProjectName=null,List<Int32>projectIDsFilter=null)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", iUserID);
            param.Add("@workspaceID", iWorkspaceID);
            // Pages are 1-based here, so page 2 with 10 per page skips 10 rows.
            param.Add("@offset", (iPageNumber - 1) * iNumItemsPerPage);
            param.Add("@numItemsPerPage", iNumItemsPerPage);
            param.Add("@searchProjectName", "%"+sSearchProjectName+"%");
            param.Add("@projectIDs", projectIDsFilter);
            string sSortQuery = "order by get_asset_packages.name asc,get_asset_packages.creation_date desc";

            if (bSortCreationDateFirst)
            {
                sSortQuery = "order by get_asset_packages.creation_date desc,get_asset_packages.name asc ";
            }

            string sProjectIDFilterQuery = "";
            if (projectIDsFilter != null)
            {
                // The from clause already ends with a space, and the trailing space here keeps the
                // where clause apart from the order by that follows.
                sProjectIDFilterQuery = "where project_id in (@projectIDs) ";
            }

            
            String sSQL = "\r\n" +
                    "select member_id,login,asset_settings,workspace_id,project_id,\r\n" +
                    "name,creation_date,thumbnail,full_count,qc_result,asset_metadata\r\n" +
                    "from get_asset_packages(@userID,@workspaceID,@searchProjectName) "+ sProjectIDFilterQuery + sSortQuery + " offset @offset limit @numItemsPerPage";
            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, param);


        }
        /// <summary>
        /// Finds the project's workspace with a subquery and calls get_asset_packages with '%%' so
        /// that every name matches. The function is called in the select list rather than in
        /// `from`, so each row comes back as a single composite column instead of separate columns.
        /// </summary>
        public DataTable Project_GetAssetPackageForUser(Int32 iUserID, Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", iUserID);
            param.Add("@projectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataTable("\r\nselect get_asset_packages(@userID,(select workspace_id from projects where project_id=@projectID),'%%')",param);

        }
        
        /// <summary>
        /// Returns the project's `data_detection_list` text, or null when the connector returns no
        /// row.
        /// </summary>
        public String Project_GetProjectDataDetectionsList(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            DataRow dr = m_DBConnector.ExecuteSQL_to_DataRow("select data_detection_list from projects where project_id=@ProjectID", param);
            if (dr != null)
            {
                // A NULL column yields an empty string here, because `ToString` on `DBNull` gives
                // an empty string.
                String sList = dr["data_detection_list"].ToString();
                if (sList != null)
                {
                    return sList;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns one row per member of the project, skipping users whose `status_id` is 2,
        /// ordered by login. The project-level columns repeat on each row.
        /// </summary>
        public DataTable Project_GetProjectPersonalProjectDetails(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@project_id", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select projects.user_id,member_id,asset_settings,Projects.original_assets,\r\n"+
            "login,ProjectMembers.user_rights,\r\n" +
            "ProjectMembers.start_date,\r\n" +
            "ProjectMembers.end_date,first_name,last_name,\r\n" +
            "Projects.settings,\r\n" +
            "ProjectMembers.thumbnail,\r\n" +
            "ProjectMembers.asset_metadata,\r\n" +
            "ProjectMembers.new_download,\r\n" +
            "ProjectMembers.harvested_state,\r\n" +
            "ProjectMembers.full_asset_metadata\r\n" +
            "from Projects\r\n" +
            "inner join ProjectMembers\r\n" +
            "on ProjectMembers.project_id = Projects.project_id \r\n" +
            "inner join Users\r\n" +
            "on Users.user_id = ProjectMembers.member_id\r\n" +
            "where users.status_id != 2 and projects.project_id=@project_id\r\n" +
            "order by login\r\n",param);
        }
        /// <summary>
        /// Returns the project columns together with one member's own settings, metadata, download
        /// flag and harvest state.
        /// </summary>
        public DataTable Project_GetProjectDetailsAndPersonalProjectDetails(Int32 iProjectID,Int32 iUserID,bool bGetThumbnail=true)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@project_id", iProjectID);
            param.Add("@user_id", iUserID);
            String sSql = null;
            // When `bGetThumbnail` is false, the thumbnail column is left out of the select, so
            // callers must not read it from that result.
            if (bGetThumbnail)
            {
                sSql="select \r\n" +
                "Projects.project_id,\r\n" +
                "projects.description,\r\n" +
                "projects.folder_location,\r\n" +
                "projects.original_assets,\r\n" +
                "ProjectMembers.asset_settings,\r\n" +
                "ProjectMembers.thumbnail,\r\n" +
                "ProjectMembers.asset_metadata,\r\n" +
                "ProjectMembers.new_download,\r\n" +
                "ProjectMembers.harvested_state,\r\n" +
                "projects.added_description\r\n" +
                "from Projects\r\n" +
                "inner join ProjectMembers\r\n" +
                "on ProjectMembers.project_id = Projects.project_id \r\n" +
                "where ProjectMembers.member_id=@user_id and projects.project_id=@project_id\r\n" +
                "order by ProjectMembers.project_id";
            }
            else
            {
                sSql = "select \r\n" +
                "Projects.project_id,\r\n" +
                "projects.description,\r\n" +
                "projects.folder_location,\r\n" +
                "projects.original_assets,\r\n" +
                "ProjectMembers.asset_settings,\r\n" +
                "ProjectMembers.asset_metadata,\r\n" +
                "ProjectMembers.new_download,\r\n" +
                "ProjectMembers.harvested_state,\r\n" +
                "projects.added_description\r\n" +
                "from Projects\r\n" +
                "inner join ProjectMembers\r\n" +
                "on ProjectMembers.project_id = Projects.project_id \r\n" +
                "where ProjectMembers.member_id=@user_id and projects.project_id=@project_id\r\n" +
                "order by ProjectMembers.project_id";
            }
            return m_DBConnector.ExecuteSQL_to_DataTable(sSql, param);
        }
        /// <summary>
        /// The innermost subquery finds the projects the user belongs to, and joining back to
        /// projectmembers then lists every member of those projects, not only this user. Each
        /// project therefore gives one row per member whose `status_id` is not 2, ordered by
        /// project name, ID, newest date and login.
        /// </summary>
        public DataTable Project_GetProjectDetails_FromUserID(Int32 userID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", userID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select Projects.project_id,member_id,asset_settings,Projects.original_assets,Projects.name,\r\n" +
                "creation_date,login,a.user_rights,\r\n" +
                "a.start_date as start_date,\r\n" +
                "a.end_date as end_date,first_name,last_name,\r\n" +
                "Projects.settings\r\n" +
                "from Projects\r\n" + 
                "inner join \r\n"+
                "(\r\n"+
                    "\tselect projectmembers.project_id,projectmembers.member_id,user_rights,asset_settings,start_date,end_date from projectmembers\r\n"+
                    "\tinner join\r\n"+
                    "\t(\r\n"+
                        "\t\tselect project_id,member_id from ProjectMembers\r\n"+
                        "\t\twhere member_id=@userId\r\n"+
                    "\t) as a\r\n"+
                    "\ton projectmembers.project_id=a.project_id) as a\r\n"+
                "on a.project_id = Projects.project_id \r\n" +
                "inner join Users\r\n" +
                "on Users.user_id = a.member_id\r\n" +
                "where users.status_id != 2\r\n" +
                "order by Projects.name, Projects.project_id,Projects.creation_date DESC,login\r\n", param);


        }
        /// <summary>
        /// Updates the project's `original_assets` and resets the members' asset packages as one
        /// unit. `iExcludeUserID` is passed on to the reset so that it can leave one member
        /// untouched.
        /// </summary>
        public void Project_UpdateOriginalAssets(Int32 iProjectID, String sOriginalAssets, Int32? iExcludeUserID=null)
        {
            try
            {
                // The transaction has to begin before both writes so that the commit or rollback
                // covers them together.
                m_DBConnector.BeginTransaction();
                Dictionary<String, Object> param = new Dictionary<string, object>();
                param.Add("@projectID", iProjectID);
                param.Add("@originalAssets", sOriginalAssets);
                 m_DBConnector.ExecuteSQL_to<int>("Update projects set original_assets=@originalAssets \r\n"+
                    "                where project_id=@projectID",param);
                // This runs after the projects update and before the commit, inside the same
                // transaction.
                ProjectMembers_ResetProjectMemberAssetPackage(iProjectID, iExcludeUserID);
                m_DBConnector.Commit();

            }
            catch(Exception)
            {
                // Any failure in either step rolls back both writes. The bare `throw` then
                // re-raises the original exception with its stack trace.
                m_DBConnector.Rollback();
                throw;
            }
        }
        /// <summary>
        /// Returns the row holding the project's `folder_location`.
        /// </summary>
        public DataRow Project_GetFTPFolderLocation(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataRow("select folder_location from projects where project_id=@ProjectID",param);
        }




        /// <summary>
        /// The bitmask test keeps only memberships that hold every requested bit. With `iRights` 6,
        /// a `user_rights` of 7 passes and 4 fails. Projects whose `status_id` is 2 are excluded.
        /// </summary>
        public DataTable Project_GetProjectUsedByUserRights(Int32 userID, Int32 iRights)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@userID", userID);
            param.Add("@rights", iRights);
            return m_DBConnector.ExecuteSQL_to_DataTable("select projects.name,Projects.project_id,creation_date,original_assets,settings\r\n" +
                    "from Projects\r\n" +
                   "inner join projectmembers\r\n" +
                    "on projectmembers.project_id = Projects.project_id \r\n" +
                    "where member_id=@userID and user_rights & @rights = @rights and projects.status_id != 2\r\n" +
                    "order by Projects.name, Projects.project_id,Projects.creation_date DESC\r\n",param);
        }
        /// <summary>
        /// The subquery picks the projects where the user holds all bits of `iRights`, and the
        /// joins then return every member of those projects with their user details. No user status
        /// filter is applied in this query.
        /// </summary>
        public DataTable Project_GetProjectDetailsByRights(Int32 iUserID, Int32 iRights)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@rights", iRights);
            param.Add("@userID", iUserID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select Projects.project_id,asset_settings,Projects.original_assets,\r\n"+
            "Projects.name,creation_date,member_id, users.user_id, \r\n" +
            "login, ProjectMembers.user_rights, ProjectMembers.start_date as start_date,\r\n" +
            "ProjectMembers.end_date as end_date,\r\n"+
            "date_added, view_message_history,first_name,last_name,Projects.settings\r\n" +
            "from\r\n" +
            "(\r\n"+
                "select project_id from projectmembers\r\n"+
                "where member_id=@userID and user_rights & @rights = @rights\r\n"+
            ") as a\r\n"+
            "inner join projectmembers\r\n" +
            "on projectmembers.project_id=a.project_id\r\n" +
            "inner join users\r\n" +
            "on users.user_id = ProjectMembers.member_id\r\n" +
            "inner join projects\r\n" +
            "on projects.project_id=projectmembers.project_id\r\n" +
            "order by Projects.name, Projects.project_id,Projects.creation_date DESC,login\r\n",param);

        }
        /// <summary>
        /// Returns one row per member of the project whose user `status_id` is not 2, with that
        /// member's group IDs joined by `STRING_AGG` into text such as "3,7". No order is given
        /// inside `STRING_AGG`, so the order of IDs in that text is not fixed. The left join leaves
        /// `groups` NULL for members in no group.
        /// </summary>
        public DataTable Project_GetProjectDetails(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select Projects.project_id,member_id,asset_settings,Projects.original_assets,Projects.name,\r\n" +
                        "creation_date,login,ProjectMembers.user_rights,\r\n" +
                        "ProjectMembers.start_date as start_date,\r\n" +
                        "ProjectMembers.end_date as end_date,\r\n" +
                        "Projects.settings,\r\n" +
                        "Projects.workspace_id,\r\n"+
                        "projects.annotation_position_reference,\r\n"+
                        "projects.environmentprofile_preset_id,\r\n"+
                        "projects.data_detection_list,\r\n"+
                        "projects.addedpredefinedannotations,\r\n"+
                        "a.groups\r\n"+
                        "from Projects\r\n" +
                        "inner join ProjectMembers\r\n" +
                        "on ProjectMembers.project_id = Projects.project_id \r\n" +
                        "inner join Users\r\n" +
                        "on Users.user_id = ProjectMembers.member_id \r\n"+
                        "left join \r\n"+
                        "(\r\n"+
                            "\tselect user_id,STRING_AGG(group_id::text, ',') as groups from usergrouprelationship\r\n"+
                        "\tgroup by user_id\r\n"+
                        ") as a\r\n"+
                        "on a.user_id=ProjectMembers.member_id \r\n"+
                        "where users.status_id != 2 and Projects.project_id=@ProjectID", param);
        }
        /// <summary>
        /// Returns ID and assets rows for the listed projects. A null or empty list returns null
        /// without a query.
        /// </summary>
        public DataTable Project_GetProjectOriginalAssets(List<Int32>projectIDs)
        {
            if (projectIDs != null)
            {
                if (projectIDs.Count > 0)
                {
                    String sSQL = "\r\n" +
                        "select \r\n" +
                        "project_id,original_assets\r\n" +
                        "from projects\r\n" +
                        "where project_id in (@projectIDs)";
                    Dictionary<String, Object> param = new Dictionary<String, Object>() { { "@projectIDs", projectIDs } };
                    return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, param);
                }
            }
            return null;
        }
        /// <summary>
        /// Reads one project's `original_assets` as a string scalar.
        /// </summary>
        public String Project_GetProjectOriginalAssets(Int32 projectID)
        {
            String sSQL = "\r\n" +
                "select \r\n" +
                "original_assets\r\n" +
                "from projects\r\n" +
                "where project_id = @projectID";
                Dictionary<String, Object> param = new Dictionary<String, Object>() { { "@projectID", projectID} };
                return m_DBConnector.ExecuteSQL_to<string>(sSQL, param);
        }
        /// <summary>
        /// Writes the same column as `Projects_UpdateProject`, through a differently named
        /// parameter.
        /// </summary>
        public void Project_SaveProjectOriginalAssets(int projectID,string origianlAssets)
        {
            String sSQL = "\r\n" +
                "update\r\n" +
                "projects\r\n" +
                "set\r\n" +
                "original_assets = @origianlAssets\r\n" +
                "where\r\n" +
                "project_id = @projectID";
            Dictionary<String, Object> param = new Dictionary<String, Object>() { { "@projectID", projectID }, { "@origianlAssets",origianlAssets } };
             m_DBConnector.ExecuteNonQuery(sSQL, param);
        }

        /// <summary>
        /// The join goes through the project's workspace rather than project membership, so it
        /// lists every workspace member whose `status_id` is not 2. Rights, dates and settings come
        /// from workspacemembers.
        /// </summary>
        public DataTable Project_GetProjectDetailsFromWorkspaceMembers(Int32 iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select Projects.project_id,member_id,asset_settings,Projects.original_assets,Projects.name,\r\n" +
                        "creation_date,login,WorkspaceMembers.user_rights,\r\n"+
                        "WorkspaceMembers.start_date as start_date,\r\n" +
                        "WorkspaceMembers.end_date as end_date,\r\n" + 
                        "WorkspaceMembers.settings,\r\n" +
                        "WorkspaceMembers.workspace_id,\r\n" +
                        "projects.annotation_position_reference,\r\n"+
                        "projects.environmentprofile_preset_id\r\n"+
                        "from Projects\r\n"+
                        "inner join WorkspaceMembers\r\n"+
                        "on WorkspaceMembers.workspace_id = Projects.workspace_id \r\n" +
                        "inner join Users\r\n" +
                        "on Users.user_id = WorkspaceMembers.member_id \r\n" +
                        "where users.status_id != 2 and Projects.project_id=@ProjectID",param);
        }

        /// <summary>
        /// Inserts a new row that copies only `original_assets`, name, `status_id`, `creation_date`
        /// and `user_id` from the source project, and returns the new `project_id`. Every other
        /// column takes its default, and this method copies no member rows.
        /// </summary>
        public int Project_CopyProject(int iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO projects( \r\n   original_assets, name, status_id, creation_date, user_id)\r\n" +
                "SELECT original_assets, name, status_id, creation_date, user_id \r\n" +
                "FROM projects WHERE project_id=@ProjectID returning project_id", param);

        }
        /// <summary>
        /// Sends two statements in one command: the first sets the folder and asset package, and
        /// the second flags every other member of the project for a new download. For members 5 and
        /// 8 with `iUserID` 5, member 5 gets false and member 8 gets true.
        /// </summary>
        public void Project_UpdateUploadPath(int iProjectID, String sUploadPath, String sAssetPackage,int iUserID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@projectID", iProjectID);
            param.Add("@UploadPath", sUploadPath);
            param.Add("@AssetPackage", sAssetPackage);
            param.Add("@UserID", iUserID);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set \r\n" +
                "folder_location=@UploadPath,original_assets=@AssetPackage where project_id=@projectID;\r\n" +
                "update projectmembers set new_download=case when member_id != @UserID then true else false end\r\n"+
                "where project_id=@projectID;" , param);



        }
        /// <summary>
        /// Passes null for the folder location and then sets `new_download` to false for every
        /// member of the project.
        /// </summary>
        public void Project_ResetFolderLocation(int iProjectID)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("@projectID", iProjectID);
            param.Add("@UploadPath", null);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set folder_location=@UploadPath where project_id=@projectID;\r\n"+
                "update projectmembers set new_download=false where project_id=@projectID", param);
        }

        


        ///This method returns projects thumbnails
        public DataTable Project_GetProjectsThumbnails(List<int> projectIDs, int userID)
        {
            // Only rows for `userID`'s own membership come back, so a listed project the user is
            // not a member of is absent from the result.
            var sSQL = "\r\n" +
                "select\r\n" +
                "project_id,\r\n" +
                "thumbnail\r\n" +
                "from \r\n" +
                "projectmembers\r\n" +
                "where project_id in (@projectIDs) and member_id = @userID";
            Dictionary<string, object> param = new Dictionary<string, object>() {{"@userID", userID}, {"@projectIDs", projectIDs}};
            var dt = m_DBConnector.ExecuteSQL_to_DataTable(sSQL, param);
            return dt;
        }


        /// <summary>
        /// In this method We pass a list of project items that should be found in the projects paths
        /// </summary>
        public DataTable Project_SearchByAssetPaths(List<string>searchItems,int userID)
        {
            // Each search item has its backslashes doubled, to match the quoted path text, and
            // then goes through `Regex.Escape` so it matches literally. For the input a\b,
            // doubling gives a\\b, and escaping turns that into a pattern that matches a\\b in the
            // stored text.
            var escapedItems = searchItems.Select(x => System.Text.RegularExpressions.Regex.Escape(x.Replace("\\", "\\\\")));
            // The escaped items are joined with "|" into one alternation, so matching any single
            // item is enough.
            string sSearchPattern = escapedItems.sJoin('|', "", "", "");
            // Matches a "path" key whose quoted value contains one of the items anywhere between
            // non-quote characters. For example, the item clip matches "path":"shots/clip01.mov"
            // but not a match that spans two values.
            var searchPattern = "\\\"path\\\"\\:\\\"[^\\\"]{0,}(" + sSearchPattern + "){1,}[^\\\"]{0,}\\\"";
            // Applies the same test to "startfilename" values.
            var imagesequenceSearchPattern = "\\\"startfilename\\\"\\:\\\"[^\\\"]{0,}(" + sSearchPattern + "){1,}[^\\\"]{0,}\\\"";
            // Searches only the owner's membership row for each project (`p.user_id =
            // pm.member_id`), in workspaces linked to the user through workspaceparents with a
            // workspace status of 1. `asset_settings` is lowercased in the subquery and `~*`
            // matches case-insensitively, and a row is returned when either pattern matches.
            var sSQL = "\r\n" +
"select \r\n" +
"project_id,\r\n" +
"workspace_id,\r\n" +
"project_name,\r\n" +
"creation_date,\r\n" +
"description,\r\n" +
"asset_metadata,\r\n" +
"workspacename,\r\n" +
"asset_settings\r\n" +
"from\r\n" +
"(\r\n" +
"select \r\n" +
"p.project_id,\r\n" +
"p.workspace_id,\r\n" +
"p.name as project_name,\r\n" +
"p.creation_date,\r\n" +
"p.description,\r\n" +
"lower(pm.asset_settings) as asset_settings,\r\n" +
"pm.asset_metadata,\r\n" +
"workspaces.name as workspacename\r\n" +
"\r\n" +
"from projects p\r\n" +
"inner join projectmembers pm \r\n" +
"on p.project_id = pm.project_id\r\n" +
"and p.user_id = pm.member_id\r\n" +
"inner join workspaces\r\n" +
"on workspaces.workspace_id=p.workspace_id\r\n" +
"where p.workspace_id in (\r\n" +
"    select w.workspace_id from \r\n" +
"    workspaces w\r\n" +
"    inner join workspaceparents wp\r\n" +
"    on w.workspace_id = wp.workspace_id\r\n" +
"    and wp.user_id = @userID and w.status = 1\r\n" +
")\r\n" +
") a\r\n" +
"where \r\n" +
"a.asset_settings ~* @searchPattern or\r\n" +
"a.asset_settings ~* @searchPatternForImageSequence;\r\n";

            // The patterns are passed as parameters, so the database reads them as regular
            // expressions instead of as part of the SQL.
            Dictionary<string, object> param = new Dictionary<string, object>() {{ "@userID", userID },{ "@searchPattern",searchPattern},{ "@searchPatternForImageSequence",imagesequenceSearchPattern} };
            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, param);
        }

    
    }
}
