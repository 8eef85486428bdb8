/*
 * Reads and writes project rows, custom metadata, open-project heartbeats, workspaces and folders
 * in a PostgreSQL database through m_DBConnector. Each method fills a dictionary of named
 * parameters and passes it, with SQL text, to the connector, which returns a DataTable, a single
 * DataRow, a scalar or nothing. JSON columns and integer arrays are wrapped in
 * cNpgsqlConnector.ValueWithType so the connector binds them with an explicit Npgsql type.
 * Open-project tracking works as a cycle: one row per user and project is added with a UTC
 * heartbeat and refreshed while the project is open. Other calls then count or delete those rows
 * by the heartbeat's age. Workspace creation can run inside a transaction that is begun, committed
 * or rolled back on the same connector.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DatabaseCOM;
using IXVELIO.DataTypeHandle;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, System.IDisposable
    {
        #region projects
        public DataTable Projects_InsertProjects(List<ProjectDetails> projects)
        {
            if (projects == null || projects.Count == 0)
            {
                return null;
            }

            int idx = 0;
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            // The column list fixes the order of each values tuple built in the loop below. A
            // column added here needs its parameter appended at the same position there. The
            // data_detection_list column receives each project's SegmentDataList.
            StringBuilder sbQuery = new StringBuilder("insert into projects \r\n" +
                "(" + new StringBuilder("original_assets,name,status_id,creation_date,user_id,\r\n" +
                "asset_metadata,settings,workspace_id,addedpredefinedannotations,\r\n" +
                "timecoded_annotations,folder_location,description,data_detection_list, qc_result").ToString() + ")\r\nvalues ");

            foreach (var project in projects)
            {
                var param_OriginalAssets = "@OriginalAssets" + idx.ToString();
                var param_Name = "@Name" + idx.ToString();
                var param_StatusID = "@StatusID" + idx.ToString();
                var param_CreationDate = "@CreationDate" + idx.ToString();
                var param_UserID = "@UserID" + idx.ToString();
                var param_AssetMetadata = "@AssetMetadata" + idx.ToString();
                var param_Settings = "@Settings" + idx.ToString();
                var param_WorkspaceID = "@WorkspaceID" + idx.ToString();
                var param_AddPredefinedAnnotations = "@AddedPredefinedAnnotations" + idx.ToString();
                var param_TimecodedAnnotations = "@TimeCodedAnnotations" + idx.ToString();
                var param_FolderLocation = "@FolderLocation" + idx.ToString();
                var param_Description = "@Description" + idx.ToString();
                var param_SegmentListData = "@SegmentDataList" + idx.ToString();
                var param_QCResult = "@QCResult" + idx.ToString();

                // The user and workspace columns take NewUserID and NewWorkspaceID from each
                // project, not other id properties.
                thePairs.Add(param_OriginalAssets, project.OriginalAssets);
                thePairs.Add(param_Name, project.Name);
                thePairs.Add(param_StatusID, project.StatusID);
                thePairs.Add(param_CreationDate, project.CreationDate);
                thePairs.Add(param_UserID, project.NewUserID);
                thePairs.Add(param_AssetMetadata, project.AssetMetadata);
                thePairs.Add(param_Settings, project.Settings);
                thePairs.Add(param_WorkspaceID, project.NewWorkspaceID);
                thePairs.Add(param_AddPredefinedAnnotations, project.AddedPredefinedAnnotations);
                thePairs.Add(param_TimecodedAnnotations, project.TimecodedAnnotations);
                thePairs.Add(param_FolderLocation, project.FolderLocation);
                thePairs.Add(param_Description, project.Description);
                // SegmentDataList and QCResult are typed as Json, so PostgreSQL receives them as
                // JSON values rather than as plain text.
                thePairs.Add(param_SegmentListData, new cNpgsqlConnector.ValueWithType { value = project.SegmentDataList, type = NpgsqlTypes.NpgsqlDbType.Json });
                thePairs.Add(param_QCResult, new cNpgsqlConnector.ValueWithType { value = project.QCResult, type = NpgsqlTypes.NpgsqlDbType.Json });
                StringBuilder projectExecution = new StringBuilder();
                // Only tuples after the first are preceded by a comma, so the values list has no
                // leading separator.
                if (idx > 0)
                {
                    projectExecution.Append(',');
                }
                projectExecution.Append('(');
                projectExecution.Append(param_OriginalAssets);
                projectExecution.Append(',');
                projectExecution.Append(param_Name);
                projectExecution.Append(',');
                projectExecution.Append(param_StatusID);
                projectExecution.Append(',');
                // The creation date is parsed on the server with a year-first pattern, so
                // CreationDate must arrive as text in that form. This differs from the month-first
                // pattern used by the custom metadata and folder methods.
                projectExecution.Append("TO_TIMESTAMP(" + param_CreationDate + ",'YYYY-MM-DD HH24:MI:SS')");
                projectExecution.Append(',');
                projectExecution.Append(param_UserID);
                projectExecution.Append(',');
                projectExecution.Append(param_AssetMetadata);
                projectExecution.Append(',');
                projectExecution.Append(param_Settings);
                projectExecution.Append(',');
                projectExecution.Append(param_WorkspaceID);
                projectExecution.Append(',');
                projectExecution.Append(param_AddPredefinedAnnotations);
                projectExecution.Append(',');
                projectExecution.Append(param_TimecodedAnnotations);
                projectExecution.Append(',');
                projectExecution.Append(param_FolderLocation);
                projectExecution.Append(',');
                projectExecution.Append(param_Description);
                projectExecution.Append(',');
                projectExecution.Append(param_SegmentListData);
                projectExecution.Append(',');
                projectExecution.Append(param_QCResult);
                projectExecution.Append(')');
                sbQuery.Append(projectExecution);
                idx++;
            }
            // The returning clause makes the insert yield one row per project, holding the id the
            // database assigned.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(sbQuery.ToString() + " returning project_id", thePairs);
            return dt;
        }

        /// <summary>
        /// Stores a new annotation time reference in the annotation_position_reference column of
        /// one project. No row changes if the id does not exist.
        /// </summary>
        public void Project_ChangeAnnotationTimeReference(int iProjectID, int iAnnotationTimeReference)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@projectID", iProjectID);
            thePairs.Add("@AnnotationTimeReference", iAnnotationTimeReference);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set annotation_position_reference=@AnnotationTimeReference where project_id=@projectID", thePairs);
        }

        /// <summary>
        /// Sets or replaces the environment profile preset linked to one project; the preset id is
        /// a nullable int.
        /// </summary>
        public void Project_ChangeEnvironmentProfile(int iProjectID, int? environmentprofile_preset_id)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@ProjectID", iProjectID);
            thePairs.Add("@Environmentprofile_preset_id", environmentprofile_preset_id);
            m_DBConnector.ExecuteNonQuery("UPDATE projects set environmentprofile_preset_id=@Environmentprofile_preset_id where project_id=@projectID", thePairs);
        }

        /// <summary>
        /// Returns every custom metadata column definition, sorted by position, with no query
        /// parameters.
        /// </summary>
        public DataTable Projects_GetCustomMetadataColumns()
        {
            return m_DBConnector.ExecuteSQL_to_DataTable("select id,header,position from CustomMetaDataColumns order by position", (Dictionary<string, object>)null);
        }

        /// <summary>
        /// Returns the id and project_id of every custom metadata row that belongs to any of the
        /// given projects. It returns null without querying when the list is null or empty.
        /// </summary>
        public DataTable GetCustomMetadataIDs(List<int> projectIDs)
        {
            if (projectIDs == null || projectIDs.Count == 0)
            {
                return null;
            }
            Dictionary<string, object> thePairs = new Dictionary<string, object>();

            // Each int is rendered with ToString and combined by sJoin with ','. The result is
            // written straight into the in (...) list of the statement text.
            string sProjectIDs = projectIDs.Select(x => x.ToString()).sJoin(',');
            thePairs.Add("@projectIDs", sProjectIDs);
            return m_DBConnector.ExecuteSQL_to_DataTable("\r\nselect id, project_id from CustomMetaData where project_id in (" + sProjectIDs + ")", thePairs);
        }

        /// <summary>
        /// Returns custom metadata rows for the given projects that changed after
        /// lastUpdatedTimeInUTC, or null when the list is null or empty. The comparison is strict,
        /// so a row whose updated_time equals the given time is left out. The format also drops
        /// fractions of a second: a given time of 12:00:00.7 becomes 12:00:00, so a row updated at
        /// 12:00:00.5 still counts as newer.
        /// </summary>
        public DataTable Projects_GetCustomMetadata(List<int> projectIDs, System.DateTime lastUpdatedTimeInUTC)
        {
            if (projectIDs == null || projectIDs.Count == 0)
            {
                return null;
            }
            Dictionary<string, object> thePairs = new Dictionary<string, object>();

            string sProjectIDs = projectIDs.Select(x => x.ToString()).sJoin(',');
            // The time is formatted with the invariant culture to match the SQL pattern 'MM-dd-yyyy
            // HH24:MI:SS'. The two must agree for the comparison to be right.
            string sLastUpdated = lastUpdatedTimeInUTC.ToString("MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            thePairs.Add("@projectIDs", sProjectIDs);
            thePairs.Add("@updatedTime", sLastUpdated);
            return m_DBConnector.ExecuteSQL_to_DataTable("\r\nselect id,project_id,custom_column_id,value,updated_time from CustomMetaData \r\n" +
                "where TO_TIMESTAMP(@updatedTime,'MM-dd-yyyy HH24:MI:SS') < updated_time and project_id in (" + sProjectIDs + ")", thePairs);
        }

        /// <summary>
        /// Single-project form of the same change query that also joins custommetadatacolumns to
        /// return each row's column header. a.id is qualified because both tables have an id
        /// column. Unlike the list form it has no guard and always queries.
        /// </summary>
        public DataTable Projects_GetCustomMetadata(int iProjectID, System.DateTime lastUpdatedTimeInUTC)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();

            string sLastUpdated = lastUpdatedTimeInUTC.ToString("MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            thePairs.Add("@projectID", iProjectID);
            thePairs.Add("@updatedTime", sLastUpdated);
            return m_DBConnector.ExecuteSQL_to_DataTable("\r\nselect a.id,project_id,custom_column_id,header,value,updated_time from CustomMetaData a\r\n" +
                "inner join custommetadatacolumns b\r\n" +
                "on a.custom_column_id=b.id\r\n" +
                "where TO_TIMESTAMP(@updatedTime,'MM-dd-yyyy HH24:MI:SS') < updated_time and project_id=@projectID", thePairs);
        }

        /// <summary>
        /// Lists every environment profile preset, sorted by description in ascending order; the
        /// parameter dictionary is empty.
        /// </summary>
        public DataTable Projects_GetEnvironmentProfiles()
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            return m_DBConnector.ExecuteSQL_to_DataTable("select environmentprofiles_presets.id,environmentprofiles_presets.description,environmentprofiles_presets.creation_date from environmentprofiles_presets\r\n" +
                "order by environmentprofiles_presets.description asc\r\n", thePairs);
        }

        /// <summary>
        /// Returns the preset linked to one project. Because of the inner join, a project with no
        /// preset, or an unknown project id, yields an empty table.
        /// </summary>
        public DataTable Projects_GetEnvironmentProfilesFromProject(int iProjectID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@ProjectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select environmentprofiles_presets.id,environmentprofiles_presets.description,environmentprofiles_presets.creation_date from environmentprofiles_presets\r\n" +
                "inner join projects on\r\n" +
                "environmentprofiles_presets.id=projects.environmentprofile_preset_id\r\n" +
                "where projects.project_id=@ProjectID\r\n", thePairs);
        }

        /// <summary>
        /// Writes the QC result JSON for one project, bound with the Json type so it is stored as
        /// JSON rather than as text.
        /// </summary>
        public void Projects_SaveQCResult(int iProjectID, string qcResultInJson)
        {
            string query = @"
UPDATE
projects
SET
qc_result = @qcResult
WHERE
project_id = @projectID";
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@projectID", iProjectID);
            thePairs.Add("@qcResult", new cNpgsqlConnector.ValueWithType { value = qcResultInJson, type = NpgsqlTypes.NpgsqlDbType.Json});
            m_DBConnector.ExecuteNonQuery(query, thePairs);
        }
        /// <summary>
        /// Reads back the qc_result column of one project as a string through
        /// ExecuteSQL_to&lt;string&gt;.
        /// </summary>
        public string Projects_LoadQCResult(int iProjectID)
        {
            string query = @"
SELECT
qc_result
FROM
projects
WHERE
project_id = @projectID";
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@projectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to<string>(query, thePairs);
        }
        /// <summary>
        /// Refreshes the heartbeat of this user's open-project row for this project to the current
        /// UTC time. It only updates: if Projects_AddUserAndProjectToOpenedProjects has not created
        /// the row first, no row changes.
        /// </summary>
        public void SendUpdateOpenedProjectTimestamp(int iUserID, int iProjectID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userId", iUserID);
            thePairs.Add("@projectId", iProjectID);
            m_DBConnector.ExecuteNonQuery("UPDATE openedprojects set heartbeat=now() at time zone 'utc' where user_id=@userId and project_id=@projectId", thePairs);
        }

        public bool Projects_ProjectOpenedByAnotherUser(int iUserID, int iProjectID, int iMinutes)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userId", iUserID);
            thePairs.Add("@projectId", iProjectID);
            thePairs.Add("@minutes", iMinutes.ToString());
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(project_id) FROM openedprojects WHERE project_id=@ProjectID and user_id != @userID \r\n" +
                "and now() at time zone 'utc'-heartbeat < @minutes::interval minute", thePairs) > 0;
        }

        /// <summary>
        /// Deletes this user's open-project rows whose heartbeat is more than iMinutes minutes old.
        /// Without a project id, every stale row of the user goes; with one, only the stale row for
        /// that project goes. Rows refreshed within the window stay in both cases.
        /// </summary>
        public void Projects_DeleteOldEntriesFromOpenedProjects(int iUserID, int iMinutes, int? iProjectID = null)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userId", iUserID);
            thePairs.Add("@minutes", iMinutes.ToString());
            thePairs.Add("@projectId", iProjectID);
            if (iProjectID == null)
            {
                m_DBConnector.ExecuteNonQuery("delete from openedprojects where user_id=@userID and now() at time zone 'utc'-heartbeat > @minutes::interval minute", thePairs);
            }
            else
            {
                m_DBConnector.ExecuteNonQuery("delete from openedprojects where project_id = @projectId and user_id=@userID and now() at time zone 'utc'-heartbeat > @minutes::interval minute", thePairs);
            }
        }

        /// <summary>
        /// Removes the user's open-project row for this project whatever the heartbeat's age. This
        /// is the counterpart of the age-based cleanup above.
        /// </summary>
        public void Projects_DeleteEntryFromOpenedProjects(int iUserID, int iProjectID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userID", iUserID);
            thePairs.Add("@projectID", iProjectID);
            m_DBConnector.ExecuteNonQuery("delete from openedprojects where user_id=@userID and project_id=@projectID", thePairs);
        }

        /// <summary>
        /// Records that the user has opened the project and returns the new row id. The insert
        /// takes its values from a select guarded by not exists. A second call for the same user
        /// and project therefore inserts nothing, and the statement returns no id instead of
        /// creating a duplicate row.
        /// </summary>
        public int Projects_AddUserAndProjectToOpenedProjects(int iUserID, int iProjectID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userID", iUserID);
            thePairs.Add("@projectID", iProjectID);

            // This heartbeat uses now() at time zone 'utc', like the heartbeat refresh
            // and the staleness checks.
            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO openedprojects(user_id,project_id,heartbeat) select @userID,@projectID,now() at time zone 'utc'\r\n" +
                "where not exists (select 1 from openedprojects where project_id=@projectID and user_id=@userID)\r\n" +
                "returning id", thePairs);

        }
        #endregion

        /// <summary>
        /// Returns the first row of data_detection_list for the project. It returns null when the
        /// query gives no table or no rows.
        /// </summary>
        public DataRow Projects_GetDataDetectionsList(int iProjectID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@projectID", iProjectID);
            DataTable dtOut = m_DBConnector.ExecuteSQL_to_DataTable("SELECT data_detection_list from projects where project_id=@ProjectID", thePairs);
            if (dtOut != null)
            {
                if (dtOut.Rows != null)
                {
                    if (dtOut.Rows.Count > 0)
                    {
                        return dtOut.Rows[0];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the data detection list of a project with the given JSON text, bound with the
        /// Json type.
        /// </summary>
        public void Projects_UpdateDataDetectionsList(int iProjectID, string sDataDetectionsAsJSON)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@ProjectID", iProjectID);
            thePairs.Add("@dataDetections", new cNpgsqlConnector.ValueWithType { value = sDataDetectionsAsJSON, type = NpgsqlTypes.NpgsqlDbType.Json });
            m_DBConnector.ExecuteNonQuery("UPDATE projects set data_detection_list=@dataDetections where \r\nproject_id=@ProjectID", thePairs);
        }

        /// <summary>
        /// Returns every job row recorded in QCEyeJobs for one project, with its dates, settings,
        /// status, progress and results.
        /// </summary>
        public DataTable Projects_GetJobsFromProject(int iProjectID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@projectID", iProjectID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select \r\n" +
                "source,\r\n" +
                "curio_job_ids,\r\n" +
                "project_id,\r\n" +
                "description,\r\n" +
                "created_date,\r\n" +
                "modified_date,\r\n" +
                "start_date,\r\n" +
                "settings,\r\n" +
                "status,\r\n" +
                "percentage_progress,\r\n" +
                "results\r\n" +
                "from QCEyeJobs\r\n" +
                "where QCEyeJobs.project_id=@projectID", thePairs);
        }

        /// <summary>
        /// Returns the project_data column of one project as a string.
        /// </summary>
        public string Projects_GetProjectDataInJsonFromProject(int projectID)
        {
            string query = @"
SELECT
project_data
FROM projects
WHERE project_id = @projectID";
            var dict = new Dictionary<string, object>()
            {
                { "@projectID", projectID }
            };
            return m_DBConnector.ExecuteSQL_to<string>(query, dict);
        }
        /// <summary>
        /// Fetches data_detection_list for one project as a single DataRow through
        /// ExecuteSQL_to_DataRow. Projects_GetDataDetectionsList instead picks the first row of a
        /// table itself.
        /// </summary>
        public DataRow Projects_GetDataDetectionList(int projectID)
        {
            string query = @"
SELECT
data_detection_list
FROM
projects p
WHERE p.project_id = @projectID";
            var dict = new Dictionary<string, object>()
            {
                { "@projectID", projectID }
            };
            return m_DBConnector.ExecuteSQL_to_DataRow(query, dict);
        }
        /// <summary>
        /// Returns the project name, its workspace id and the workspace name in one row. The
        /// project filter sits in the join condition; with an inner join it filters the same way a
        /// where clause would. An unknown project id, or a project without a matching workspace,
        /// therefore gives no row.
        /// </summary>
        public DataRow Projects_GetProjectAndWorkspaceDetails(int projectID)
        {
            string query = @"
SELECT
p.name as project_name,
p.workspace_id,
w.name as workspace_name
FROM
projects p
INNER JOIN
workspaces w
ON p.workspace_id = w.workspace_id AND p.project_id = @projectID";
            var dict = new Dictionary<string, object>()
            {
                { "@projectID", projectID }
            };
            return m_DBConnector.ExecuteSQL_to_DataRow(query, dict);
        }


        #region workspace

        /// <summary>
        /// Creates a workspace by calling Workspace_InsertWorkspace without a status, which selects
        /// insert_workspace, and returns the row holding ws_id and ts. No transaction is opened
        /// here, unlike the overload that takes a status.
        /// </summary>
        public DataRow Workspace_CreateWorkspace(int iRights, string sName, int iFolderID, int iUserID, List<int> groupIDs)
        {
            var dataRow = Workspace_InsertWorkspace(iRights, sName, iFolderID, iUserID, groupIDs);
            var thePairs = new Dictionary<string, object>();
            var iNewWorkspaceID = System.Convert.ToInt32(dataRow["ws_id"]);
            thePairs.Add("@NewWorkspaceID", iNewWorkspaceID);
            thePairs.Add("@userID", iUserID);

            return dataRow;
        }

        /// <summary>
        /// Deletes whole workspaces, not only memberships, when their status is in iIAStatus and
        /// the user is one of their members. iJoin formats the status list and places it straight
        /// after in. It must come out as a parenthesized list for the statement to parse.
        /// </summary>
        public void Workspace_DeleteIAWorkspacesByUserID(int iUserID, List<int> iIAStatus)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userID", iUserID);
            string sStatuses = iIAStatus.iJoin(',', "", "(", ")");
            m_DBConnector.ExecuteNonQuery($@"delete from workspaces
where workspace_id in
(
select workspacemembers.workspace_id from workspacemembers
inner join workspaces
on workspaces.workspace_id=workspacemembers.workspace_id
where workspaces.status in {sStatuses} and workspacemembers.member_id=@userID
)
", thePairs);
        }

        /// <summary>
        /// Finds names equal to sName regardless of case, or names that match sName followed by
        /// digits in brackets as a case-insensitive regex. sName is escaped, so any regex
        /// characters in it match themselves.
        /// </summary>
        public DataTable Workspace_GetWorkspaceNamesEndingInNumeric(string sName)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            // For sName Alpha the pattern becomes Alpha(\d+). The ~* operator looks for it
            // anywhere in the name without regard to case, so Alpha2, alpha15 and Alpha12 copy all
            // match.
            thePairs.Add("@name", System.Text.RegularExpressions.Regex.Escape(sName ?? "") + "(\\d+)");
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select name from workspaces where lower(name)=lower(@name) or name ~* @name order by name asc", thePairs);
        }

        /// <summary>
        /// Creates a workspace with an explicit status. When bUseTransaction is true, the insert
        /// runs between BeginTransaction and Commit on m_DBConnector. Any exception rolls back
        /// first and is then rethrown with throw, which keeps the original stack trace. Passing
        /// false leaves transaction control to the caller, for example when this call is one step
        /// of a transaction the caller has already opened.
        /// </summary>
        public DataRow Workspace_CreateWorkspace(string sName, int iRights, int iFolderID, int iUserID, List<int> groupIDs, int iStatus, bool bUseTransaction = true)
        {
            try
            {
                if (bUseTransaction)
                {
                    m_DBConnector.BeginTransaction();
                }

                DataRow dr = Workspace_InsertWorkspace(iRights, sName, iFolderID, iUserID, groupIDs, iStatus);

                if (bUseTransaction)
                {
                    m_DBConnector.Commit();
                }
                return dr;
            }
            catch (System.Exception)
            {
                if (bUseTransaction)
                {
                    m_DBConnector.Rollback();
                }
                throw;
            }
        }


        /// <summary>
        /// Inserts a workspace through a database function and returns its ws_id and ts as one row.
        /// A null iStatus selects insert_workspace, which takes no status; any value selects
        /// insert_workspace_with_status. A null groupIDs list is sent as DBNull while keeping the
        /// integer array type.
        /// </summary>
        public DataRow Workspace_InsertWorkspace(int iRights, string sName, int iFolderID, int iUserID, List<int> groupIDs, int? iStatus = null)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object> {
                { "@name", sName },
                { "@folderID", iFolderID },
                { "@userID", iUserID },
                { "@rights", iRights },
                { "@Status", iStatus },
                { "@groupIDs", new cNpgsqlConnector.ValueWithType { type = NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Integer, value = groupIDs?? (object)System.DBNull.Value } }
            };

            if (!iStatus.HasValue)
            {
                return m_DBConnector.ExecuteSQL_to_DataRow("select ws_id,ts from insert_workspace(@name, @rights, @folderID, @userID, @groupIDs)", thePairs);
            }
            return m_DBConnector.ExecuteSQL_to_DataRow("select ws_id,ts from insert_workspace_with_status(@name,@rights, @folderID, @userID, @groupIDs, @Status)", thePairs);
        }

        /// <summary>
        /// Always uses insert_workspace_with_status. It differs from the overload above in taking
        /// sName before iRights and in requiring a status. The order of the string and int
        /// arguments therefore decides which overload a call binds to.
        /// </summary>
        public DataRow Workspace_InsertWorkspace(string sName, int iRights, int iFolderID, int iUserID, List<int> groupIDs, int iStatus)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object> {
                { "@name", sName },
                { "@rights", iRights },
                { "@folderID", iFolderID },
                { "@userID", iUserID },
                { "@Status", iStatus },
                { "@groupIDs", new cNpgsqlConnector.ValueWithType { type = NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Integer, value = groupIDs?? (object)System.DBNull.Value } }
            };
            return m_DBConnector.ExecuteSQL_to_DataRow("select ws_id,ts from insert_workspace_with_status(@name,@rights, @folderID, @userID, @groupIDs,@Status)", thePairs);
        }


        /// <summary>
        /// Inserts a folder under iParentFolderID and returns the generated folder_id. The server
        /// parses sCreationDate with a month-day-year pattern with a 24-hour time and seconds, so
        /// the text must be in that form.
        /// </summary>
        public int Workspace_InsertFolder(string sName, string sCreationDate, int iParentFolderID, int iUserID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@name", sName);
            thePairs.Add("@creationDate", sCreationDate);
            thePairs.Add("@parentFolderID", iParentFolderID);
            thePairs.Add("@userID", iUserID);
            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO folders (name, creation_date,parent_folder_id,user_id) VALUES\r\n" +
                "                    (@name,to_timestamp(@creationDate,'MM-dd-yyyy HH24:MI:SS'),@parentFolderID,@userID) returning folder_id", thePairs);
        }

        /// <summary>
        /// Renames a folder by id; no row changes when the id does not exist.
        /// </summary>
        public void Workspace_RenameFolder(int iFolderID, string sName)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@folderID", iFolderID);
            thePairs.Add("@name", sName);
            m_DBConnector.ExecuteSQL_to<int>("update folders set name=@name where folder_id=@folderID", thePairs);
        }

        /// <summary>
        /// Renames a workspace by id, leaving its status and its projects untouched.
        /// </summary>
        public void Workspace_RenameWorkspace(int iWorkspaceID, string sName)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@workspaceID", iWorkspaceID);
            thePairs.Add("@name", sName);
            m_DBConnector.ExecuteSQL_to<int>("update workspaces set name=@name where workspace_id=@workspaceID", thePairs);
        }

        /// <summary>
        /// Renames the workspace and sets status 1 on it and on every project in it. Both updates
        /// go as one command, separated by a semicolon, and share the same three parameters.
        /// </summary>
        public void Workspace_RenameWorkspaceAndSetToValid(int iWorkspaceID, string sName)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@workspaceID", iWorkspaceID);
            thePairs.Add("@name", sName);
            thePairs.Add("@statusID", 1);
            m_DBConnector.ExecuteNonQuery("UPDATE workspaces set name=@name,status=@statusID where \r\n" +
                "workspace_id=@workspaceID;UPDATE projects set status_id=@statusID where \r\n" +
                "workspace_id=@workspaceID", thePairs);
        }

        /// <summary>
        /// Returns the folder and workspace tree visible to the user as rows of nodes built by
        /// get_folders_and_workspaces. The statuses go in as one text parameter produced by iJoin.
        /// If the three-argument call throws, the same query runs through the two-argument form of
        /// the function, which takes no statuses.
        /// </summary>
        public DataTable GetFoldersAndWorkspaces(int userID, int? iGroupID, List<int> statuses)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userID", userID);
            thePairs.Add("@groupID", iGroupID);
            thePairs.Add("@statuses", statuses.iJoin(',', "", ""));
            try
            {
                // The left join adds a workspaceparents row only to workspace nodes, which have
                // type 1. For a node at the root (parent_id -1), that row must belong to this
                // user; for any other node it must name the same parent folder. Rows are ordered
                // by type, then parent with nulls first, then name, with the newest first among
                // equal names.
                return m_DBConnector.ExecuteSQL_to_DataTable("select get_folders_and_workspaces.id as node_id,name as node_name,creation_date as node_creation_date,\r\n" +
                    "type as node_type,parent_id as node_parent_id,creator,shared_folder,user_id as member_id\r\n" +
                    "from get_folders_and_workspaces(@userID,@groupID,@statuses) \r\n" +
                    "left join workspaceparents on\r\n" +
                    "workspaceparents.workspace_id=get_folders_and_workspaces.id and get_folders_and_workspaces.type=1 and \r\n" +
                    "((get_folders_and_workspaces.parent_id=-1 and workspaceparents.user_id=@userID) or \r\n" +
                    "(workspaceparents.parent_folder_id=parent_id and get_folders_and_workspaces.parent_id<>-1 and workspaceparents.parent_folder_id=parent_id))\r\n" +
                    "order by type,parent_id nulls first,name,creation_date DESC", thePairs);
            }
            catch (System.Exception)
            {
                return m_DBConnector.ExecuteSQL_to_DataTable("select get_folders_and_workspaces.id as node_id,name as node_name,creation_date as node_creation_date,\r\n" +
                    "type as node_type,parent_id as node_parent_id,creator,shared_folder,user_id as member_id\r\n" +
                    "from get_folders_and_workspaces(@userID,@groupID) \r\n" +
                    "left join workspaceparents on\r\n" +
                    "workspaceparents.workspace_id=get_folders_and_workspaces.id and get_folders_and_workspaces.type=1 and \r\n" +
                    "((get_folders_and_workspaces.parent_id=-1 and workspaceparents.user_id=@userID) or \r\n" +
                    "(workspaceparents.parent_folder_id=parent_id and get_folders_and_workspaces.parent_id<>-1 and workspaceparents.parent_folder_id=parent_id))\r\n" +
                    "order by type,parent_id nulls first,name,creation_date DESC", thePairs);
            }
        }

        /// <summary>
        /// Finds workspaces and projects, among those reachable through
        /// workspaces_accessible_to_user for the user and groups, whose names contain the search
        /// terms regardless of case.
        /// </summary>
        public DataTable SearchWorkspaceAndProjects(List<string> sSearchStrings, int iSearchOperator, int iUserID, List<int> groupIDs)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            StringBuilder sProject = new StringBuilder();
            StringBuilder sWorkspace = new StringBuilder();

            int idx = 0;
            thePairs.Add("@groupIDs", new cNpgsqlConnector.ValueWithType { type = NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Integer, value = groupIDs?? (object)System.DBNull.Value });
            foreach (var sSearchitem in sSearchStrings)
            {
                // Each term is wrapped in % so LIKE matches it anywhere in a name. Each term gets
                // its own numbered parameter, shared by the project and the workspace condition.
                thePairs.Add("@searchString" + idx.ToString(), "%" + sSearchitem + "%");

                if (idx > 0)
                {
                    // An operator of 0 joins the conditions with and, so every term must appear;
                    // any other value joins them with or. For the terms red and blue with operator
                    // 0, the project condition reads lower(projects.name) like
                    // lower(@searchString0) and lower(projects.name) like lower(@searchString1).
                    if (iSearchOperator == 0)
                    {
                        sProject.Append(" and ");
                        sWorkspace.Append(" and ");
                    }
                    else // OR
                    {
                        sProject.Append(" or ");
                        sWorkspace.Append(" or ");
                    }
                }

                sProject.Append("lower(projects.name) like lower(@searchString" + idx.ToString() + ")");
                sWorkspace.Append("lower(workspaces.name) like lower(@searchString" + idx.ToString() + ")");
                idx++;
            }

            thePairs.Add("@userID", iUserID);
            // ws_proj unions workspaces whose own names match, marked with project_id -1, with
            // projects whose names match. The outer query counts rows per workspace and keeps a
            // workspace's -1 row only when it is that workspace's single row. A workspace named
            // Red holding matching projects Red A and Red B therefore shows only those two project
            // rows. A workspace that matches by name alone shows one row whose project columns are
            // null through the left join.
            string query = "with ws_proj as\r\n" +
                "\t(\r\n" +
                "\t\tselect \r\n" +
                "            workspace_id,\r\n" +
                "            a.project_id,\r\n" +
                "            creation_date\r\n" +
                "        from\r\n" +
                "\t\t(\r\n" +
                "\t\t\tselect \r\n" +
                "                workspaces.workspace_id,\r\n" +
                "                -1 as project_id, \r\n" +
                "                workspaces.creation_date\r\n" +
                "\t\t\tfrom workspaces\r\n" +
                "\t\t\twhere workspaces.workspace_id in (select ws_id from workspaces_accessible_to_user(@userID,@groupIDs))\r\n" +
                "\t\t\tand (" + sWorkspace.ToString() + ") \r\n" +
                "\r\n" +
                "\t\t\tunion\r\n" +
                "\r\n" +
                "\t\t\tselect workspaces.workspace_id, \r\n" +
                "\t\t\t    projects.project_id,\r\n" +
                "                projects.creation_date\r\n" +
                "\t\t\tfrom workspaces\r\n" +
                "\t\t\tinner join projects\r\n" +
                "\t\t\ton projects.workspace_id=workspaces.workspace_id\r\n" +
                "\t\t\twhere workspaces.workspace_id in (select ws_id from workspaces_accessible_to_user(@userID,@groupIDs)) and (" + sProject.ToString() + ") \r\n" +
                "\t\t) as a\r\n" +
                "\t)\r\n" +
                "\tselect \r\n" +
                "        workspaces.name as workspacename,\r\n" +
                "        workspaces.workspace_id,\r\n" +
                "        ws_proj.project_id,\r\n" +
                "        projects.name as project_name,\r\n" +
                "        projects.description,\r\n" +
                "        ws_proj.creation_date \r\n" +
                "    from ws_proj\r\n" +
                "\tinner join\r\n" +
                "\t(\r\n" +
                "\t\tselect count(workspace_id) as numWorkspaces,workspace_id from\r\n" +
                "\t\tws_proj\r\n" +
                "\t\tgroup by workspace_id\r\n" +
                "\t) as b\r\n" +
                "\ton ws_proj.workspace_id=b.workspace_id\r\n" +
                "\tinner join workspaces on\r\n" +
                "\tworkspaces.workspace_id=b.workspace_id\r\n" +
                "\tleft join projects\r\n" +
                "\ton projects.project_id=ws_proj.project_id\r\n" +
                "\twhere numworkspaces=1 or (numworkspaces>1 and ws_proj.project_id>-1)\r\n" +
                "\torder by workspaces.name, projects.name, ws_proj.creation_date, projects.project_id\r\n";
            return m_DBConnector.ExecuteSQL_to_DataTable(query, thePairs);

        }

        public DataTable GetProjectsFromWorkspaceByUserRights(int userID, int iRights, int iWorkspaceID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@userID", userID);
            thePairs.Add("@rights", iRights);
            thePairs.Add("@workspaceID", iWorkspaceID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select projects.project_id as id,projects.name,projects.creation_date,0 as type,original_assets,settings from projects\r\n" +
                "inner join projectmembers\r\n" +
                "on projectmembers.project_id = Projects.project_id \r\n" +
                "where projects.workspace_id=@workspaceID and member_id=@userID and user_rights & @rights = @rights\r\n" +
                "order by name,creation_date DESC", thePairs);
        }

        /// <summary>
        /// Returns only the ids of the workspace's projects, ordered by name and then by creation
        /// date, newest first.
        /// </summary>
        public DataTable GetProjectsFromWorkspace(int iWorkspaceID)
        {
            Dictionary<string, object> thePairs = new Dictionary<string, object>();
            thePairs.Add("@workspaceID", iWorkspaceID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select projects.project_id from projects\r\n" +
                "where workspace_id=@workspaceID order by name,creation_date desc", thePairs);
        }
        #endregion
    };
}
