/*
 * Reads and writes project-membership rows in PostgreSQL, along with a few nearby queries on
 * users, password resets, metadata templates, thumbnails and message senders. Each method builds a
 * dictionary of placeholder names and values, then passes SQL text and that dictionary to the
 * shared m_DBConnector. The connector returns a DataTable, a DataRow, a single value, or nothing.
 * The bulk inserts number their placeholders by row position, so one statement carries any number
 * of rows. Some methods are built from others: the insert-or-update path checks for a row first,
 * and the metadata-and-description update runs its calls between BeginTransaction and Commit on
 * the same connector, retrying with a smaller column set if the first attempt throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using IXVELIO;
using Npgsql;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DatabaseCOM;
using System.Data.SqlClient;
using Npgsql.Schema;
using Microsoft.Win32;
using System.Text.RegularExpressions;


namespace IrisDB
{
    public partial class cPostGresDatabase : IrisDB.IcDatabase, IDisposable
    {
        public DataTable MetadataTemplates_InsertMetadataTemplates(List<MetadataTemplateDetails> metadataTemplates)
        {
            // Without at least one tuple the statement would end in "values " and would not be
            // valid SQL, so this guard must stay ahead of the loop.
            if (metadataTemplates == null || metadataTemplates.Count == 0)
            {
                return null;
            }
            // The same index gives the placeholder suffix and decides whether a separating comma
            // is needed, so it must go up exactly once per template.
            int index = 0;
            var queryParameters = new Dictionary<string, object>();
            StringBuilder insertSql = new StringBuilder("insert into metadatatemplates " +
                "(description,template_json,activation_code,user_id) " +
                "values ");
            foreach (var metadataTemplate in metadataTemplates)
            {

                string sdescription = "@Description" + index.ToString();
                string stemplate_json = "@TemplateJSON" + index.ToString();
                string sactivation_code = "@ActivationCode" + index.ToString();
                string suser_id = "@UserID" + index.ToString();

                queryParameters.Add(sdescription, metadataTemplate.Description);
                queryParameters.Add(stemplate_json, metadataTemplate.TemplateJSON);
                queryParameters.Add(sactivation_code, metadataTemplate.ActivationCode);
                // The user_id column takes NewUserID from each template, not any other id the
                // object may carry.
                queryParameters.Add(suser_id, metadataTemplate.NewUserID);

                StringBuilder sb = new StringBuilder();

                // A comma goes only before the second and later tuples, so the values list has no
                // leading or trailing comma.
                if (index > 0)
                {
                    sb.Append(',');
                }

                sb.Append('(');
                sb.Append(sdescription);
                sb.Append(',');
                sb.Append(stemplate_json);
                sb.Append(',');
                sb.Append(sactivation_code);
                sb.Append(',');
                sb.Append(suser_id);
                sb.Append(')');

                insertSql.Append(sb);

                index += 1;

            }
            // The returning clause is added after the whole values list, because PostgreSQL
            // expects it at the end of the insert.
            return m_DBConnector.ExecuteSQL_to_DataTable(insertSql.ToString() + " returning id", queryParameters);

        }

        public DataRow PasswordReset_GetUserByEmail(string sEmail)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@email", sEmail);
            string sql = @"
            SELECT
            user_id,
            account_type,
            super_user
            FROM
            users
            WHERE trim(lower(login))=trim(lower(@email)) LIMIT 1
            ";
            DataRow resultDataRow = m_DBConnector.ExecuteSQL_to_DataRow(sql, queryDictionary);

            return resultDataRow;
        }

        /// <summary>
        /// The plain password is sent as a parameter and hashed by PostgreSQL's md5 on the server,
        /// so the column holds the hash. The returning clause makes the scalar result the id of the
        /// updated user.
        /// </summary>
        public int PasswordReset_UpdatePassword(int iUserID, string sPassword)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@userId", iUserID);
            queryDictionary.Add("@password", sPassword);

            return m_DBConnector.ExecuteSQL_to<int>("UPDATE users set " +
                "password=md5(@password)" +
                "where user_id=@userId returning user_id",
                queryDictionary);
        }

        /// <summary>
        /// Sets the same md5-hashed password on every user row whose account_type is 2, however
        /// many there are. Nothing is returned.
        /// </summary>
        public void PasswordReset_UpdateAdminPassword(string sPassword)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@password", sPassword);

            m_DBConnector.ExecuteNonQuery(@"
            UPDATE
            users
            set
            password = md5(@password)
            where
            account_type = 2
            ",
                queryDictionary);

        }

        /// <summary>
        /// Reads value1 from the first irissystem row whose type equals the class constant
        /// SETTING_NAME. The limit keeps the result to one scalar string.
        /// </summary>
        public string PasswordReset_GetSMTPSetting()
        {

            string SQLString = @"
            SELECT
            value1
            FROM
            irissystem
            WHERE
            type = @settingName
            limit 1
            ";

            Dictionary<string, object> SQLArgs = new Dictionary<string, object>
                                        { { "@settingName", SETTING_NAME } };

            return m_DBConnector.ExecuteSQL_to<string>(SQLString, SQLArgs);

        }

        /// <summary>
        /// Escapes each filename with Regex.Escape and joins them with '|' into one alternation, so
        /// ["a.png","b.jpg"] becomes "a\.png|b\.jpg". PostgreSQL's ~* operator then matches that
        /// pattern case-insensitively anywhere inside asset_settings. A row matches if it contains
        /// any one of the names, and only the given member's rows are searched.
        /// </summary>
        public DataTable GetMatchingFilenames(int iUserID, List<string> filenames)
        {
            // Escaping keeps characters such as '.' and '+' in filenames literal, so they do not
            // act as regex operators.
            string matchingFilenamesString =
                EnumerableExtensions.sJoin(filenames.Select(f => Regex.Escape(f)), '|');

            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@userID", iUserID);
            queryDictionary.Add("@filenames", matchingFilenamesString);

            return m_DBConnector.ExecuteSQL_to_DataTable("select workspaces.workspace_id,projects.project_id," +
                "projects.name as projectname,projectmembers.asset_metadata,projectmembers.asset_settings," +
                "workspaces.name as workspacename from projectmembers " +
                "inner join projects " +
                "on projects.project_id=projectmembers.project_id " +
                "inner join workspaces " +
                "on workspaces.workspace_id=projects.workspace_id " +
                "where projectmembers.asset_settings ~* @filenames and projectmembers.member_id=@userID",
                queryDictionary);
        }

        /// <summary>
        /// Counts rows for the pair and returns true for any count above zero, so duplicate rows
        /// also give true.
        /// </summary>
        public bool ProjectMembers_ProjectMemberExists(int iProjectID, int iMemberID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);

            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(member_id) FROM ProjectMembers WHERE " +
                "project_id=@projectID and member_id=@memberID",
                queryDictionary) > 0;
        }

        /// <summary>
        /// Changes only user_rights on the row for this project and member. Other columns are left
        /// as they are.
        /// </summary>
        public void ProjectMembers_UpdateProjectMember(int iProjectID, int iMemberID, int iRights)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@rightsID", iRights);

            int retIndex = m_DBConnector.ExecuteSQL_to<int>("Update ProjectMembers set user_rights=@rightsID " +
                @"where project_id=@projectID and member_id=@memberID", queryDictionary);

        }

        /// <summary>
        /// Replaces the thumbnail bytes on the row for this project and member.
        /// </summary>
        public void ProjectMembers_UpdateProjectMemberThumbnail(int iProjectID, int iMemberID, byte[] image)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@image", image);

            int retIndex = m_DBConnector.ExecuteSQL_to<int>("Update ProjectMembers set Thumbnail=@image " +
                @"where project_id=@projectID and member_id=@memberID", queryDictionary);

        }

        /// <summary>
        /// Writes the thumbnail, asset_metadata and full_asset_metadata together, but only where
        /// thumbnail is currently null. A row that already has a thumbnail is left unchanged, and
        /// the call does not signal that nothing was written.
        /// </summary>
        public void ProjectMembers_UpdateProjectMemberMetadata(int iProjectID, int iMemberID, byte[] image, string sMetadata, string sFullAssetMetadata)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@image", image);
            queryDictionary.Add("@metadata", sMetadata);
            queryDictionary.Add("@fullmetadata", sFullAssetMetadata);

            int retIndex = m_DBConnector.ExecuteSQL_to<int>("Update ProjectMembers set Thumbnail=@image,asset_metadata=@metadata," +
                "full_asset_metadata=@fullmetadata" +
                @"
                where project_id=@projectID and member_id=@memberID and Thumbnail is null", queryDictionary);

        }

        /// <summary>
        /// Like the full-metadata update, but it leaves full_asset_metadata alone and has no
        /// thumbnail-is-null condition, so it overwrites an existing thumbnail. The combined
        /// metadata-and-description method uses it as its fallback.
        /// </summary>
        public void ProjectMembers_UpdateProjectMemberMetadataWithoutFullMetadata(int iProjectID, int iMemberID, byte[] image, string sMetadata)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@image", image);
            queryDictionary.Add("@metadata", sMetadata);

            int retIndex = m_DBConnector.ExecuteSQL_to<int>("Update ProjectMembers set Thumbnail=@image,asset_metadata=@metadata" +
                @"
                where project_id=@projectID and member_id=@memberID", queryDictionary);

        }

        /// <summary>
        /// First runs the full-metadata member update and the project-description update in one
        /// transaction. If anything throws, that work is rolled back and the first exception is
        /// dropped. Both steps are then retried in a new transaction using the variant without full
        /// metadata. If that also fails, it is rolled back and the second exception is rethrown to
        /// the caller.
        /// </summary>
        public void ProjectMembers_UpdateProjectMemberMetadataAndProjectDescription(int iProjectID, int iMemberID, byte[] image, string sMetadata, string sDescription, string sFullAssetMetadata)
        {
            try
            {
                this.m_DBConnector.BeginTransaction();
                this.ProjectMembers_UpdateProjectMemberMetadata(iProjectID, iMemberID, image, sMetadata, sFullAssetMetadata);
                this.Projects_UpdateProjectDescription(iProjectID, sDescription, false);
                this.m_DBConnector.Commit();
            }
            catch (Exception )
            {
                // The rollback undoes the partial first attempt and closes its transaction before
                // the second BeginTransaction opens a new one.
                this.m_DBConnector.Rollback();
                try
                {
                    this.m_DBConnector.BeginTransaction();
                    this.ProjectMembers_UpdateProjectMemberMetadataWithoutFullMetadata(iProjectID, iMemberID, image, sMetadata);
                    this.Projects_UpdateProjectDescription(iProjectID, sDescription, false);
                    this.m_DBConnector.Commit();
                }
                catch (Exception )
                {
                    this.m_DBConnector.Rollback();

                    // A bare throw keeps the original stack trace of the second failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// This overload sets user_rights and asset_settings together in one statement for a single
        /// membership row.
        /// </summary>
        public void ProjectMembers_UpdateProjectMember(int iProjectID, int iMemberID, int iRights, string sAssetPackage)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@rightsID", iRights);
            queryDictionary.Add("@assetPackage", sAssetPackage);

            int retIndex = m_DBConnector.ExecuteSQL_to<int>("Update ProjectMembers set user_rights=@rightsID, asset_settings=@assetPackage " +
                @"where project_id=@projectID and member_id=@memberID", queryDictionary);

        }

        /// <summary>
        /// This overload sets only asset_settings and runs as a non-query, so nothing is read back.
        /// </summary>
        public void ProjectMembers_UpdateProjectMember(int iProjectID, int iMemberID, string sAssetPackage)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@assetPackage", sAssetPackage);

            m_DBConnector.ExecuteNonQuery("Update ProjectMembers set asset_settings=@assetPackage " +
                @"where project_id=@projectID and member_id=@memberID", queryDictionary);

        }

        /// <summary>
        /// Sets asset_settings, full_asset_metadata, asset_metadata and thumbnail to null for every
        /// member of the project. If iExcludeUserID has a value, that member is skipped, so (5, 12)
        /// clears all members of project 5 except member 12.
        /// </summary>
        public void ProjectMembers_ResetProjectMemberAssetPackage(int iProjectID, int? iExcludeUserID = null)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            // @userID is always added, even when it is null. It is referenced only when the
            // exclusion clause below is appended.
            queryDictionary.Add("@userID", iExcludeUserID);

            string sql = @"
            Update ProjectMembers set
            asset_settings = null,
            full_asset_metadata = null,
            asset_metadata = null,
            thumbnail = null
            where project_id=@projectID";

            if (iExcludeUserID.HasValue)
            {
                sql += " and member_id != @userID";
            }

            m_DBConnector.ExecuteNonQuery(sql, queryDictionary);

        }

        /// <summary>
        /// Inserts one membership row with no existence check. The returning clause makes the
        /// result the project_id just written, which is iProjectID.
        /// </summary>
        public int ProjectMembers_InsertProjectMember(int iProjectID, int iMemberID, int iRights)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@rightsID", iRights);

            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO ProjectMembers (project_id, user_rights, member_id) VALUES " +
                @"(@projectID, @rightsID, @memberID) returning project_id", queryDictionary);

        }

        /// <summary>
        /// Runs the existence check and then an update or an insert as separate statements. Both
        /// branches return the project id: the update branch returns the argument directly, and the
        /// insert branch returns the same value through its returning clause.
        /// </summary>
        public int ProjectMembers_InsertOrUpdateProjectMember(int iProjectID, int iMemberID, int iRights)
        {

            if (this.ProjectMembers_ProjectMemberExists(iProjectID, iMemberID))
            {
                this.ProjectMembers_UpdateProjectMember(iProjectID, iMemberID, iRights);

                return iProjectID;
            }
            else
            {
                return this.ProjectMembers_InsertProjectMember(iProjectID, iMemberID, iRights);
            }

        }

        /// <summary>
        /// Deletes the single row that matches both the project id and the member id.
        /// </summary>
        public void ProjectMembers_DeleteProjectMember(int iProjectID, int iMemberID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);

            m_DBConnector.ExecuteNonQuery("delete from ProjectMembers where project_id=@projectID and member_id=@memberID",
                queryDictionary);

        }

        /// <summary>
        /// Writes the member ids into an IN list, so [3,7,9] gives "member_id in (3,7,9)". Each
        /// value is an int formatted with ToString, so only digits and minus signs enter the SQL
        /// text. A null or empty sequence runs no statement.
        /// </summary>
        public void ProjectMembers_DeleteProjectMembers(int iProjectID, IEnumerable<int> members)
        {
            if (members != null && members.Count() > 0)
            {
                Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
                queryDictionary.Add("@projectID", iProjectID);

                StringBuilder memberSb = new StringBuilder();
                for (int i = 0; i < members.Count(); i++)
                {
                    if (i > 0)
                    {
                        memberSb.Append(",");
                    }
                    memberSb.Append(members.ElementAt(i).ToString());
                }

                m_DBConnector.ExecuteNonQuery("delete from ProjectMembers where project_id=@projectID and member_id in (" + memberSb.ToString() + ")",
                    queryDictionary);
            }

        }

        /// <summary>
        /// Builds the same delete as text, with the project id written into the string. For
        /// example, (4, [3,7]) gives "delete from ProjectMembers where project_id=4 and member_id
        /// in (3,7)". A null or empty sequence returns an empty string.
        /// </summary>
        public string ProjectMembers_DeleteProjectMembersSQLString(int iProjectID, IEnumerable<int> members)
        {
            if (members != null && members.Count() > 0)
            {

                StringBuilder memberSb = new StringBuilder();
                for (int i = 0; i < members.Count(); i++)
                {
                    if (i > 0)
                    {
                        memberSb.Append(",");
                    }
                    memberSb.Append(members.ElementAt(i).ToString());
                }

                return "delete from ProjectMembers where project_id=" + iProjectID.ToString() + " and member_id in (" + memberSb.ToString() + ")";
            }

            return "";
        }

        /// <summary>
        /// The computed column currentuser is 0 for the requesting user and 1 for everyone else.
        /// Sorting on it first puts the caller's row at the top, and the remaining members follow
        /// in login order.
        /// </summary>
        public DataTable ProjectMembers_GetMembersByProjectID(int iProjectID, int iUserID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@userID", iUserID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select member_id, user_id, " +
                "case when user_id=@userID then 0 else 1 end as currentuser," +
                "login, ProjectMembers.user_rights,first_name,last_name from ProjectMembers " +
                "inner join users\r\n" +
                "on users.user_id = ProjectMembers.member_id" +
                "\r\nwhere project_id=@projectID\r\n" +
                "order by currentuser, login", queryDictionary);

        }

        /// <summary>
        /// Shifts start_date and end_date by age(now() at time zone 'utc', now()), which is the UTC
        /// wall-clock time minus the session's local time. In a session at UTC+2 that age is -2
        /// hours, so a stored 08:00 is returned as 10:00. It also returns date_added and
        /// view_message_history, ordered by login.
        /// </summary>
        public DataTable ProjectMembers_GetMembersByProjectID(int iProjectID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select member_id, user_id, " +
                "login, ProjectMembers.user_rights, ProjectMembers.start_date - age(now() at time zone 'utc', now()) as start_date, " +
                "ProjectMembers.end_date - age(now() at time zone 'utc', now()) as end_date," +
                "date_added, view_message_history" +
                " from ProjectMembers " +
                "inner join users\r\n" +
                "on users.user_id = ProjectMembers.member_id" +
                "\r\nwhere project_id=@projectID\r\n" +
                "order by login", queryDictionary);

        }

        /// <summary>
        /// The subquery selects projects where the given user's user_rights contains every bit of
        /// iRights. With iRights 6, rights of 6, 7 or 14 match, but 2 or 4 do not. The outer joins
        /// then return every member of those projects with user and project columns, sorted by
        /// project name, project id, newest creation_date first, and login.
        /// </summary>
        public DataTable ProjectMembers_GetProjectMembersByRights(int iUserID, int iRights)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@rights", iRights);
            queryDictionary.Add("@userID", iUserID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select Projects.project_id,asset_settings,original_assets," +
                "Projects.name,creation_date,member_id, users.user_id, " +
                "login, ProjectMembers.user_rights, ProjectMembers.start_date, " +
                "ProjectMembers.end_date," +
                "date_added, view_message_history,first_name,last_name" +
                " from\r\n(\r\n" +
                "select project_id from projectmembers\r\nwhere member_id=@userID and user_rights & @rights = @rights" +
                "\r\n) as a\r\n" +
                "inner join projectmembers\r\n" +
                "on projectmembers.project_id=a.project_id\r\n" +
                "inner join users\r\n" +
                "on users.user_id = ProjectMembers.member_id\r\n" +
                "inner join projects\r\n" +
                "on projects.project_id=projectmembers.project_id\r\n" +
                "order by Projects.name, Projects.project_id,Projects.creation_date DESC,login", queryDictionary);

        }

        /// <summary>
        /// Compares the login case-insensitively but without trimming, unlike the password-reset
        /// lookup. Returns the first matching row, or null when the table is missing or empty.
        /// </summary>
        public DataRow ProjectMembers_GetIrisUserByProjectID(int iProjectID, string sEmail)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@email", sEmail);

            DataTable resultDT = m_DBConnector.ExecuteSQL_to_DataTable("select user_id, " +
                "ProjectMembers.user_rights, login, first_name, last_name" +
                "\r\n" +
                "from ProjectMembers" +
                "\r\n" +
                "inner join Users" +
                "\r\n" +
                "on Users.user_id=ProjectMembers.member_id" +
                "\r\n" +
                "where project_id=@projectID and lower(login)=lower(@email)", queryDictionary);

            if (resultDT != null && resultDT.Rows != null && resultDT.Rows.Count > 0)
            {
                return resultDT.Rows[0];
            }

            return null;
        }

        /// <summary>
        /// Lists members whose user status_id is not 2. start_date and end_date are returned as
        /// stored, without the time-zone shift used in the other overload.
        /// </summary>
        public DataTable ProjectMembers_GeIrisUsersByProjectID(int iProjectID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);


            return m_DBConnector.ExecuteSQL_to_DataTable("select user_id, " +
                "login, ProjectMembers.user_rights, " +
                "first_name,last_name," +
                "ProjectMembers.start_date, " +
                "ProjectMembers.end_date," +
                "date_added, view_message_history" +
                " from ProjectMembers " +
                "\r\n" +
                "inner join users\r\n" +
                "on users.user_id = ProjectMembers.member_id" +
                "\r\nwhere project_id=@projectID and status_id != 2\r\n" +
                "order by login", queryDictionary);

        }

        /// <summary>
        /// Writes sAssets into the caller's own membership row. It can also null the thumbnail and
        /// copy the assets into the project through Projects_UpdateProject. When bUseTransaction is
        /// false, this method neither begins, commits nor rolls back, so it can run inside a
        /// transaction the caller already holds, and any exception simply propagates.
        /// </summary>
        public void Projects_SaveAssetsToProject(string sAssets, int iProjectID, int iUserID, bool bUpdateOriginalAssets, bool bUseTransaction = true, bool bClearThumbnail = true)
        {
            try
            {
                if (bUseTransaction)
                {
                    m_DBConnector.BeginTransaction();
                }

                Dictionary<string, object> dSQLArgs = new Dictionary<string, object>();
                dSQLArgs.Add("@assets", sAssets);
                dSQLArgs.Add("@projectID", iProjectID);
                dSQLArgs.Add("@userID", iUserID);
                string sql = "UPDATE projectMembers set asset_settings=@assets";
                // Clearing the thumbnail in the same update keeps the stored thumbnail from
                // outliving the asset settings it was made from. Pass false to keep it.
                if (bClearThumbnail)
                {
                    sql += ",thumbnail=null";
                }

                sql += " where project_id=@ProjectID and member_id=@userID";
                m_DBConnector.ExecuteNonQuery(sql, dSQLArgs);

                if (bUpdateOriginalAssets)
                {
                    Projects_UpdateProject(iProjectID, sAssets);
                }

                if (bUseTransaction)
                {
                    m_DBConnector.Commit();
                }
            }
            catch
            {
                if (bUseTransaction)
                {
                    m_DBConnector.Rollback();
                }

                throw;
            }



        }

        /// <summary>
        /// Always runs in its own transaction. It writes the assets, sets new_download to false on
        /// the caller's membership row, and can copy the assets into the project. Any failure rolls
        /// back both steps and is rethrown.
        /// </summary>
        public void ProjectMembers_DownloadedAssets(string sAssets, int iProjectID, int iUserID, bool bUpdateOriginalAssets)
        {
            try
            {
                m_DBConnector.BeginTransaction();
                Dictionary<string, object> dSQLArgs = new Dictionary<string, object>();
                dSQLArgs.Add("@assets", sAssets);
                dSQLArgs.Add("@projectID", iProjectID);
                dSQLArgs.Add("@userID", iUserID);



                m_DBConnector.ExecuteNonQuery("UPDATE projectMembers set asset_settings=@assets,new_download=false where " +
                    "project_id=@ProjectID and member_id=@userID",
                    dSQLArgs);

                if (bUpdateOriginalAssets)
                {
                    Projects_UpdateProject(iProjectID, sAssets);
                }

                m_DBConnector.Commit();
            }
            catch
            {
                m_DBConnector.Rollback();
                throw;
            }

        }

        /// <summary>
        /// Calls the database function copy_projects with the project id and returns its integer
        /// result. What gets copied is defined inside that function.
        /// </summary>
        public int Projects_CopyProject(int iProjectID)
        {
            Dictionary<string, object> dSQLArgs = new Dictionary<string, object>();

            dSQLArgs.Add("@projectID", iProjectID);

            return m_DBConnector.ExecuteSQL_to<int>("select copy_projects from copy_projects(@projectID)", dSQLArgs);
        }

        /// <summary>
        /// DBNull becomes DateTime.MinValue. Any other value is converted and relabelled as UTC
        /// with SpecifyKind, which changes Kind but not the clock time. Any value on day 1 of month
        /// 1 of year 1 also becomes MinValue, whatever its time of day, so 0001-01-01 05:00 comes
        /// back as MinValue with Kind Unspecified.
        /// </summary>
        public static DateTime GetStartDate(object date)
        {
            if (date == DBNull.Value)
            {
                return DateTime.MinValue;
            }

            DateTime dt = DateTime.SpecifyKind(Convert.ToDateTime(date), DateTimeKind.Utc);

            if (dt.Year == 1 && dt.Month == 1 && dt.Day == 1)
            {
                return DateTime.MinValue;
            }

            return dt;

        }

        /// <summary>
        /// Uses the same steps as GetStartDate: DBNull or the first day of year 1 gives MinValue,
        /// and any other value is returned relabelled as UTC.
        /// </summary>
        public static DateTime GetEndDate(object date)
        {
            if (date == DBNull.Value)
            {
                return DateTime.MinValue;
            }

            DateTime dt = DateTime.SpecifyKind(Convert.ToDateTime(date), DateTimeKind.Utc);

            if (dt.Year == 1 && dt.Month == 1 && dt.Day == 1)
            {
                return DateTime.MinValue;
            }

            return dt;

        }

        /// <summary>
        /// Stores the task id text in harvest_task_id on the row for this project and member.
        /// </summary>
        public void ProjectMembers_InsertTaskID(int iProjectID, int iMemberID, string sTaskID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@TaskID", sTaskID);

            m_DBConnector.ExecuteNonQuery("Update ProjectMembers set harvest_task_id=@TaskID " +
                @"where project_id=@projectID and member_id=@memberID", queryDictionary);

        }

        /// <summary>
        /// Sends two semicolon-separated statements that share one parameter dictionary. The first
        /// sets harvested_state on this member's row. The second sets harvested_state on every
        /// message whose annotation belongs to the project, for all members and not only this one.
        /// </summary>
        public void ProjectMembers_UpdateHarvestStateForProjectAndMessages(int iProjectID, int iMemberID, int iHarvestStateProject, int iHarvestStateMessage)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);
            queryDictionary.Add("@memberID", iMemberID);
            queryDictionary.Add("@HarvestStateProject", iHarvestStateProject);
            queryDictionary.Add("@HarvestStateMessage", iHarvestStateMessage);

            m_DBConnector.ExecuteNonQuery("Update ProjectMembers set harvested_state=@HarvestStateProject " +
                @"where project_id=@projectID and member_id=@memberID;" +
                "update messages set harvested_state=@HarvestStateMessage\r\n" +
                "where messages.annotation_id in\r\n" +
                "(\r\n" +
                "select annotation_id from projects\r\n" +
                "inner join annotations\r\n" +
                "on annotations.project_id=projects.project_id\r\n" +
                "where projects.project_id=@projectID)", queryDictionary);

        }

        /// <summary>
        /// Looks up a membership row by its id column, not by the project and member pair, and
        /// returns that row's project_id.
        /// </summary>
        public int? ProjectMembers_GetProjectMember_ProjectID(long projectMemberAssetPackageID)
        {
            string sql = @"
SELECT
project_id
FROM
projectmembers
WHERE
id = @ID
";

            Dictionary<string, object> SQLArgs = new Dictionary<string, object>();
            SQLArgs.Add("@ID", projectMemberAssetPackageID);

            return m_DBConnector.ExecuteSQL_to<int?>(sql, SQLArgs);

        }

        /// <summary>
        /// Returns every membership column together with most user columns for one project.
        /// ProjectMembers.user_rights is aliased to project_user_rights so that it and
        /// Users.user_rights both survive as separate DataTable columns.
        /// </summary>
        public DataTable ProjectMembers_GetAllUsersByProjectID(int iProjectID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select ProjectMembers.rights_id,ProjectMembers.member_id, " +
                "ProjectMembers.asset_settings,ProjectMembers.project_asset_metadata,ProjectMembers.project_settings,ProjectMembers.view_message_history," +
                "ProjectMembers.date_added,ProjectMembers.start_date,ProjectMembers.end_date," +
                "ProjectMembers.user_rights as project_user_rights,ProjectMembers.thumbnail,ProjectMembers.asset_metadata,ProjectMembers.full_asset_metadata," +
                "Users.super_user,Users.status_id,Users.group_id,Users.name," +
                "Users.login,Users.password,Users.rights_id,Users.reset_password,\r\n" +
                "Users.first_name,Users.last_name,\r\n" +
                "Users.company,Users.dialling_code,Users.telephone_number,Users.extension,\r\n" +
                "Users.country,Users.license,Users.license_type,Users.creator_id,Users.user_rights\r\n" +
                "from ProjectMembers \r\n" +
                "inner join users\r\n" +
                "on users.user_id = ProjectMembers.member_id" +
                "\r\nwhere project_id=@projectID" +
                "", queryDictionary);

        }

        /// <summary>
        /// Returns each distinct message sender, with login, across the given projects. The ids are
        /// written into the IN list as formatted ints, so no parameters are passed. A null or empty
        /// list returns null.
        /// </summary>
        public DataTable ProjectMembers_GetMessengeSendersByProjectID(List<int> projectIDs)
        {
            if (projectIDs == null || projectIDs.Count == 0)
            {
                return null;
            }
            string projectIDsString = EnumerableExtensions.sJoin(projectIDs.Select(x => x.ToString()), ',');

            return m_DBConnector.ExecuteSQL_to_DataTable("select distinct sender_id as member_id, login from generalmessages " +
                "inner join users\r\n" +
                "on users.user_id=sender_id\r\n" +
                "where project_id in (" + projectIDsString + ")", null);

        }

        /// <summary>
        /// Returns the raw thumbnail bytes for every member of one project, with no paging.
        /// </summary>
        public DataTable GetUsersThumbnails(int iProjectID)
        {
            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@projectID", iProjectID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select " +
                "ProjectMembers.project_id,ProjectMembers.member_id,ProjectMembers.thumbnail from projectmembers" +
                @"
where project_id=@projectID
", queryDictionary);

        }

        /// <summary>
        /// Keeps only the ids that parse as long and re-formats them, so ["12","x","007"] becomes
        /// "12,7". Only digits and signs reach the IN list. If nothing parses, the method returns
        /// null. Thumbnails are base64-encoded by PostgreSQL, and the rows are paged by id with the
        /// given offset and page size.
        /// </summary>
        public DataTable GetUsersThumbnails(List<string> projectPackagesWithAttachmentIDs, int iOffset, int iPageSize)
        {
            if (projectPackagesWithAttachmentIDs == null || projectPackagesWithAttachmentIDs.Count == 0)
            {
                return null;
            }

            List<string> numericIDs = new List<string>();
            foreach (string sID in projectPackagesWithAttachmentIDs)
            {
                long lID;
                if (long.TryParse(sID, out lID))
                {
                    numericIDs.Add(lID.ToString());
                }
            }

            // This second null check covers lists that had entries but no parseable number, which
            // would otherwise produce an empty IN list.
            if (numericIDs.Count == 0)
            {
                return null;
            }

            Dictionary<string, object> queryDictionary = new Dictionary<string, object>();
            queryDictionary.Add("@offset", iOffset);
            queryDictionary.Add("@pagesize", iPageSize);
            string sProjectIDs = EnumerableExtensions.sJoin(numericIDs, ',');

            // Ordering by id before offset and limit keeps the pages stable, so a row does not
            // appear on two pages.
            return m_DBConnector.ExecuteSQL_to_DataTable("select " +
                "ProjectMembers.id,\r\n" +
                "ProjectMembers.project_id,ProjectMembers.member_id,encode(ProjectMembers.thumbnail,'base64') as thumbnail from projectmembers" +
                @"
where id in (" + sProjectIDs + ") order by id offset @offset limit @pagesize", queryDictionary);

        }

        /// <summary>
        /// A multi-project form of the all-users query. It includes the row id and returns a
        /// thumbnail_exists flag of 0 or 1 in place of the thumbnail bytes. Rows are ordered by
        /// project and then member, so each project's rows are contiguous.
        /// </summary>
        public DataTable ProjectMembers_GetAllUsersByProjectID(List<int> projectIDs)
        {
            if (projectIDs == null || projectIDs.Count == 0)
            {
                return null;
            }
            string projectIDsString = EnumerableExtensions.sJoin(projectIDs.Select(x => x.ToString()), ',');


            return m_DBConnector.ExecuteSQL_to_DataTable("select ProjectMembers.project_id,ProjectMembers.member_id, " +
                "ProjectMembers.asset_settings,ProjectMembers.project_asset_metadata,ProjectMembers.project_settings,ProjectMembers.view_message_history," +
                "ProjectMembers.date_added,ProjectMembers.start_date,ProjectMembers.end_date," +
                "ProjectMembers.user_rights as project_user_rights,ProjectMembers.asset_metadata,ProjectMembers.full_asset_metadata," +
                "Users.super_user,Users.status_id,Users.group_id,Users.name," +
                "Users.login,Users.password,Users.reset_password,\r\n" +
                "Users.first_name,Users.last_name,\r\n" +
                "Users.company,Users.dialling_code,Users.telephone_number,Users.extension,\r\n" +
                "Users.country,Users.license,Users.license_type,Users.creator_id,Users.user_rights,\r\n" +
                "id,\r\n" +
                @"case when ProjectMembers.thumbnail is null then 0
else 1
end as thumbnail_exists
" +
                "from ProjectMembers \r\n" +
                "inner join users\r\n" +
                "on users.user_id = ProjectMembers.member_id" +
                "\r\nwhere project_id in (" + projectIDsString + ") order by ProjectMembers.project_id,ProjectMembers.member_id" +
                "", null);

        }

        /// <summary>
        /// Builds one insert of thirteen columns per member, suffixing each placeholder with the
        /// row position as the template insert does. The ids come from NewProjectID and
        /// NewMemberID. A null or empty list returns without running anything.
        /// </summary>
        public void ProjectMembers_InsertProjectMembers(List<ProjectMemberDetails> projectMembers)
        {
            if (projectMembers == null || projectMembers.Count == 0)
            {
                return;
            }

            int index = 0;

            var queryParameters = new Dictionary<string, object>();
            StringBuilder insertSql = new StringBuilder("insert into projectmembers " +
                "(project_id,member_id,asset_settings,project_asset_metadata," +
                "project_settings,view_message_history,date_added,start_date,end_date," +
                "user_rights,thumbnail,asset_metadata,full_asset_metadata) " +
                "values ");

            foreach (var projectMember in projectMembers)
            {

                string sid = "@ProjectID" + index.ToString();
                string smember_id = "@MemberID" + index.ToString();
                string sasset_settings = "@AssetSettings" + index.ToString();
                string sproject_asset_metadata = "@ProjectAssetMetadata" + index.ToString();
                string sproject_settings = "@ProjectSettings" + index.ToString();
                string sview_message_history = "@ViewMessageHistory" + index.ToString();
                string sdate_added = "@DateAdded" + index.ToString();
                string sstart_date = "@StartDate" + index.ToString();
                string send_date = "@EndDate" + index.ToString();
                string suser_rights = "@UserRights" + index.ToString();
                string sthumbnail = "@Thumbnail" + index.ToString();
                string sasset_metadata = "@AssetMetadata" + index.ToString();
                string sfull_asset_metadata = "@FullAssetMetadata" + index.ToString();

                queryParameters.Add(sid, projectMember.NewProjectID);
                queryParameters.Add(smember_id, projectMember.NewMemberID);
                queryParameters.Add(sasset_settings, projectMember.AssetSettings);
                queryParameters.Add(sproject_asset_metadata, projectMember.ProjectAssetMetadata);
                queryParameters.Add(sproject_settings, projectMember.ProjectSettings);
                queryParameters.Add(sview_message_history, projectMember.ViewMessageHistory);
                queryParameters.Add(sdate_added, projectMember.DateAdded);
                queryParameters.Add(sstart_date, projectMember.StartDate);
                queryParameters.Add(send_date, projectMember.EndDate);
                queryParameters.Add(suser_rights, projectMember.ProjectUserRights);
                queryParameters.Add(sthumbnail, projectMember.Thumbnail);
                queryParameters.Add(sasset_metadata, projectMember.AssetMetadata);
                queryParameters.Add(sfull_asset_metadata, projectMember.FullAssetMetadata);

                StringBuilder sb = new StringBuilder();


                if (index > 0)
                {
                    sb.Append(',');
                }

                sb.Append('(');
                sb.Append(sid);
                sb.Append(',');
                sb.Append(smember_id);
                sb.Append(',');
                sb.Append(sasset_settings);
                sb.Append(',');
                sb.Append(sproject_asset_metadata);
                sb.Append(',');
                sb.Append(sproject_settings);
                sb.Append(',');
                sb.Append(sview_message_history);
                sb.Append(',');
                // The three date values pass through TO_TIMESTAMP with 'YYYY-MM-DD HH24:MI:SS', so
                // DateAdded, StartDate and EndDate must hold text in that layout, not DateTime
                // values.
                sb.Append("TO_TIMESTAMP(" + sdate_added + ",'YYYY-MM-DD HH24:MI:SS')");
                sb.Append(',');
                sb.Append("TO_TIMESTAMP(" + sstart_date + ",'YYYY-MM-DD HH24:MI:SS')");
                sb.Append(',');
                sb.Append("TO_TIMESTAMP(" + send_date + ",'YYYY-MM-DD HH24:MI:SS')");
                sb.Append(',');
                sb.Append(suser_rights);
                sb.Append(',');
                sb.Append(sthumbnail);
                sb.Append(',');
                sb.Append(sasset_metadata);
                sb.Append(',');
                sb.Append(sfull_asset_metadata);
                sb.Append(')');

                insertSql.Append(sb);

                index += 1;

            }

            // All rows go in as a single INSERT statement, so PostgreSQL either stores every row
            // or none of them.
            m_DBConnector.ExecuteNonQuery(insertSql.ToString(), queryParameters);

        }


    }
}
