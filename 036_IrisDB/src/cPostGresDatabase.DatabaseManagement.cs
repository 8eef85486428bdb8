/*
 * Brings a PostgreSQL schema up to date, stores system settings, and saves and loads environment
 * profiles for this partial database class. Each schema step first checks information_schema or
 * pg_constraint and only then alters anything, so the upgrade can run again on a database that is
 * already current. System settings are type/value rows in the IrisSystem table, written by
 * updating an existing row or inserting a new one. Environment profiles are visible to users who
 * share the owner's login email domain or who belong to a group the profile is shared with. All
 * SQL goes through the shared m_DBConnector, with named parameters passed in dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using DatabaseCOM;
using System.Reflection;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System.IO;
using static DatabaseCOM.cNpgsqlConnector;
using System.Web;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        #region Database Management

        /// <summary>
        /// Adds one column only when no column with that table and column name exists, comparing
        /// both names case-insensitively. Table, column, type and default are pasted into the ALTER
        /// text as they are, so sDefaultValue is a SQL expression, not a value. For example,
        /// ("folders", "last_updated_at", "timestamp with time zone", "NOW()", false) builds "ALTER
        /// TABLE folders ADD COLUMN last_updated_at timestamp with time zone DEFAULT NOW()". A null
        /// default leaves out the DEFAULT clause, while the string "null" writes DEFAULT null.
        /// </summary>
        private void InsertNewColumnIfNotAvailable(string sTableName, string sColumnName, string sColType, string sDefaultValue, bool bNotNull = true, Func<int> callBackIfNotAvailable = null)
        {
            var embedParams = new Dictionary<string, object>();
            embedParams.Add("@TableName", sTableName);
            embedParams.Add("@ColName", sColumnName);

            // The lookup has no schema filter, so a same-named column in a table of that name in
            // any schema counts as present. Comparing with lower() on both sides lets callers pass
            // "Users" or "users".
            if (m_DBConnector.ExecuteSQL_to<int>(
                $"SELECT count(column_name)\r\nFROM information_schema.columns \r\nWHERE lower(table_name)=lower(@TableName) and lower(column_name)=lower(@ColName)", embedParams) == 0)
            {
                // The lock and the ALTER are sent as one command string, so the table is locked
                // before it is altered. bNotNull appends NOT NULL. PostgreSQL rejects a NOT NULL
                // column that has no default on a table that already has rows, so every call below
                // that leaves bNotNull true also passes a default or uses serial.
                m_DBConnector.ExecuteNonQuery("LOCK TABLE " + sTableName + " IN ACCESS EXCLUSIVE MODE;ALTER TABLE " + sTableName + " ADD COLUMN " + sColumnName + " " +
                    sColType + (bNotNull?" NOT NULL":"") + (sDefaultValue!= null?(" DEFAULT " + sDefaultValue):""));
                // The callback runs only in the branch where the column was just created. A data
                // migration tied to it therefore runs once, on the upgrade that adds the column,
                // and never again.
                if (callBackIfNotAvailable!=null)
                {
                    callBackIfNotAvailable();
                }
            }
        }

        /// <summary>
        /// Migration callback for the new users.group_ids column. It copies each user's single
        /// group_id into a one-element array, skipping users whose group_id is null or 1. It
        /// returns 0 only to fit the Func&lt;int&gt; callback type.
        /// </summary>
        private int UpdateGroupIDs()
        {
            m_DBConnector.ExecuteNonQuery("update users set group_ids=array[users.group_id] where users.group_id is not null and users.group_id != 1");
            return 0;
        }

        /// <summary>
        /// Runs the schema upgrade in a fixed order. Columns are added first and constraints last,
        /// because each foreign key or unique constraint below needs its columns to exist already.
        /// Each step is guarded by an existence check, so calling this on a current database
        /// changes nothing.
        /// </summary>
        public void InsertNewColumnsIfNotAvailable()
        {
            // While projectmembers still has no primary key, any old id column is dropped. The
            // serial id added further down then numbers every existing row from its sequence, and
            // the later step makes that id the primary key. Once the key exists, this branch is
            // skipped on every later run.
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'project_member_pkey'") == 0)
            {
                m_DBConnector.ExecuteNonQuery("ALTER TABLE projectmembers DROP COLUMN if exists id;");
            }

            InsertNewColumnIfNotAvailable("annotations", "thumbnail", "BYTEA", null, false);
            InsertNewColumnIfNotAvailable("folders", "last_updated_at", "timestamp with time zone", "NOW()", false);
            InsertNewColumnIfNotAvailable("users", "GUID", "nchar varying(50)", "null", false);
            InsertNewColumnIfNotAvailable("workspaces", "last_updated_at", "timestamp with time zone", "NOW()", false);
            // group_ids is filled by UpdateGroupIDs, which runs only on the call that creates the
            // column.
            InsertNewColumnIfNotAvailable("users", "group_ids", "INT[]", null, false, UpdateGroupIDs);
            InsertNewColumnIfNotAvailable("projects", "data_detection_list", "json", null, false);

            InsertNewColumnIfNotAvailable("users", "logged_in_computer_name", "nchar varying(20)", null, false);

            InsertNewColumnIfNotAvailable("annotations", "type", "INT", "0");

            InsertNewColumnIfNotAvailable("annotations", "data_detection", "json", null, false);

            InsertNewColumnIfNotAvailable("users", "logged_in_cust_id", "text", null, false);
            InsertNewColumnIfNotAvailable("annotations", "frame_number_end", "bigint", null, false);
            InsertNewColumnIfNotAvailable("annotations", "timecode_end", "char varying(20)", null, false);
            InsertNewColumnIfNotAvailable("annotations", "time_end", "char varying(20)", null, false);
            InsertNewColumnIfNotAvailable("folders", "IsShared", "boolean", "false");
            InsertNewColumnIfNotAvailable("projects", "annotation_position_reference", "INT", "0");
            InsertNewColumnIfNotAvailable("annotations", "time", "nchar varying(20)", "null", false);


            InsertNewColumnIfNotAvailable("workspacemembers", "group_created_user", "boolean", "false");
            // A serial column gets its default from a sequence, so existing rows are numbered when
            // the column is added. That is why NOT NULL is allowed here without an explicit
            // default.
            InsertNewColumnIfNotAvailable("workspaceparents", "id", "serial", null);

            InsertNewColumnIfNotAvailable("users", "account_type", "INT", "0");
            InsertNewColumnIfNotAvailable("projects", "added_description", "boolean", "false", false);
            InsertNewColumnIfNotAvailable("userdomainrelationship", "app_id", "char varying(50)", null, false);

            // "Users" reaches the same table as "users": the existence check lowercases both
            // names, and PostgreSQL folds unquoted identifiers in the ALTER to lower case.
            InsertNewColumnIfNotAvailable("Users", "logged_in_version", "INT", null, false);
            InsertNewColumnIfNotAvailable("Users", "logged_in_app_id", "char varying(50)", null, false);
            InsertNewColumnIfNotAvailable("userdomainrelationship", "id", "serial", null);

            InsertNewColumnIfNotAvailable("GeneralMessages", "message_source", "INT", "0");
            InsertNewColumnIfNotAvailable("Messages", "message_source", "INT", "0");
            InsertNewColumnIfNotAvailable("projectmembers", "full_asset_metadata", "TEXT", null, false);
            InsertNewColumnIfNotAvailable("projectmembers", "harvest_task_id", "TEXT", null, false);
            InsertNewColumnIfNotAvailable("projectmembers", "id", "serial", null);

            InsertNewColumnIfNotAvailable("Messages", "Harvested_State", "INT", "0");
            InsertNewColumnIfNotAvailable("projectmembers", "Harvested_Subtitle_State", "INT", "0");
            InsertNewColumnIfNotAvailable("projectmembers", "Harvested_State", "INT", "0");
            InsertNewColumnIfNotAvailable("projects", "AddedPredefinedAnnotations", "boolean", "true");
            InsertNewColumnIfNotAvailable("projects", "timecoded_annotations", "boolean", "false");
            InsertNewColumnIfNotAvailable("annotations", "annotation_time", "Double precision", "null", false);
            InsertNewColumnIfNotAvailable("annotations", "ctc", "nchar varying(20)", "null", false);
            InsertNewColumnIfNotAvailable("annotations", "timecode", "nchar varying(20)", "null", false);
            InsertNewColumnIfNotAvailable("projectmembers", "new_download", "boolean", "false");
            InsertNewColumnIfNotAvailable("projects", "folder_location", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("projects", "description", "TEXT", "null", false);

            InsertNewColumnIfNotAvailable("receivedmessages", "attachment_downloaded_path", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("messages", "attachment_downloaded_path", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("messages", "folder_location", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("messages", "attachment", "BYTEA", null, false);
            InsertNewColumnIfNotAvailable("messages", "attachment_type", "INT", "0");
            InsertNewColumnIfNotAvailable("messages", "filename", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("messages", "attachment_properties", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("messages", "attachment_thumbnail", "BYTEA", null, false);
            InsertNewColumnIfNotAvailable("generalreceivedmessages", "attachment_downloaded_path", "TEXT", "null", false);

            InsertNewColumnIfNotAvailable("generalmessages", "attachment_downloaded_path", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("generalmessages", "folder_location", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("generalmessages", "attachment", "BYTEA", null, false);
            InsertNewColumnIfNotAvailable("generalmessages", "attachment_type", "INT", "0");
            InsertNewColumnIfNotAvailable("generalmessages", "filename", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("generalmessages", "attachment_properties", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("generalmessages", "attachment_thumbnail", "BYTEA", null, false);


            InsertNewColumnIfNotAvailable("projectmembers", "asset_metadata", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("projectmembers", "thumbnail", "bytea", "null", false);

            InsertNewColumnIfNotAvailable("workspaces", "creator", "INT", "0");
            InsertNewColumnIfNotAvailable("workspaces", "status", "INT", "1");
            InsertNewColumnIfNotAvailable("projects", "workspace_id", "INT", "0");
            InsertNewColumnIfNotAvailable("users", "logged_in", "boolean", "false", false);
            InsertNewColumnIfNotAvailable("users", "heartbeat", "timestamp", "null", false);
            InsertNewColumnIfNotAvailable("users", "reset_password", "nchar varying(50)", "null", false);
            InsertNewColumnIfNotAvailable("projects", "asset_metadata", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("projectmembers", "project_asset_metadata", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("projects", "settings", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("projectmembers", "project_settings", "TEXT", "null", false);
            InsertNewColumnIfNotAvailable("projectmembers", "view_message_history", "boolean", "true");
            InsertNewColumnIfNotAvailable("projectmembers", "date_added", "timestamp", "null", false);

            InsertNewColumnIfNotAvailable("users", "first_name", "nchar varying(100)", "null", false);
            InsertNewColumnIfNotAvailable("users", "last_name", "nchar varying(100)", "null", false);
            InsertNewColumnIfNotAvailable("users", "company", "nchar varying(200)", "null", false);
            InsertNewColumnIfNotAvailable("users", "dialling_code", "nchar varying(10)", "null", false);
            InsertNewColumnIfNotAvailable("users", "telephone_number", "nchar varying(20)", "null", false);
            InsertNewColumnIfNotAvailable("users", "extension", "nchar varying(10)", "null", false);
            InsertNewColumnIfNotAvailable("users", "country", "nchar varying(200)", "null", false);
            InsertNewColumnIfNotAvailable("users", "license", "text", "null", false);
            InsertNewColumnIfNotAvailable("users", "license_type", "INT", "0", false);

            InsertNewColumnIfNotAvailable("projectmembers", "start_date", "timestamp", "null", false);
            InsertNewColumnIfNotAvailable("projectmembers", "end_date", "timestamp", "null", false);

            InsertNewColumnIfNotAvailable("annotationshapes", "original_height", "Double precision", "null", false);

            InsertNewColumnIfNotAvailable("generalmessages", "project_id", "INT", "null", false);
            InsertNewColumnIfNotAvailable("annotations", "priority", "INT", "0");

            InsertNewColumnIfNotAvailable("annotations", "creator_id", "INT", "null", false);
            InsertNewColumnIfNotAvailable("users", "creator_id", "INT", "null", false);

            InsertNewColumnIfNotAvailable("projectmembers", "user_rights", "INT", "0");
            // The default is the text of AllPrivileges. Existing users therefore get that rights
            // value when the column is first created, while projectmembers.user_rights above
            // starts at 0.
            InsertNewColumnIfNotAvailable("users", "user_rights", "INT", AllPrivileges.ToString());

            InsertNewColumnIfNotAvailable("workspacemembers", "layout", "TEXT", null, false);

            // Each constraint is looked up by name alone in pg_constraint, across the whole
            // database. The FK columns it relies on (generalmessages.project_id,
            // projects.workspace_id, annotations.creator_id, users.creator_id) are all added
            // earlier in this method. ON DELETE CASCADE means deleting a project also deletes its
            // general messages.
            if (m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'gm_proj_ref'") == 0)
            {
                m_DBConnector.ExecuteNonQuery("ALTER TABLE generalmessages ADD CONSTRAINT gm_proj_ref " +
                    "FOREIGN KEY(project_id) references Projects(project_id) on update cascade on delete cascade");
            }

            if (m_DBConnector.ExecuteSQL_to<int>(
                    "select count(*) from pg_constraint WHERE conname = 'ws_proj_ref'") == 0)
            {
                m_DBConnector.ExecuteNonQuery("alter table projects ADD CONSTRAINT ws_proj_ref " +
                    "FOREIGN KEY(workspace_id) references Workspaces(workspace_id) on update cascade on delete cascade");
            }

            if (m_DBConnector.ExecuteSQL_to<int>(
                    "select count(*) from pg_constraint WHERE conname = 'ann_user_ref'") == 0)
            {
                // Deleting a user cascades to the annotations whose creator_id points to that
                // user.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE annotations ADD CONSTRAINT ann_user_ref " +
                    "FOREIGN KEY(creator_id) references Users(user_id) on update cascade on delete cascade");
            }

            if (m_DBConnector.ExecuteSQL_to<int>(
                    "select count(*) from pg_constraint WHERE conname = 'user_creator_ref'") == 0)
            {
                // A self-reference: deleting a user also deletes the users whose creator_id points
                // to it, and that cascade repeats down the chain.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE users ADD CONSTRAINT user_creator_ref " +
                    "FOREIGN KEY(creator_id) references Users(user_id) on update cascade on delete cascade");
            }

            
            //Make sure only one instance of a member per workspace
            if (m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'unique_workspace_member_ref'") == 0)
            {
                // This unique constraint must exist before the composite foreign key below,
                // because PostgreSQL only lets a foreign key reference columns covered by a unique
                // or primary key constraint.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE workspacemembers ADD CONSTRAINT unique_workspace_member_ref UNIQUE (workspace_id, member_id)");
            }

            //Modify workspace parents to refer to both workspace and user
            if (m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'workspace_members_ref'") == 0)
            {
                // MATCH SIMPLE skips the check for a row where either workspace_id or user_id is
                // null. Deleting a workspace member cascades to its workspaceparents rows.
                m_DBConnector.ExecuteNonQuery(@"ALTER TABLE workspaceparents ADD CONSTRAINT workspace_members_ref FOREIGN KEY (workspace_id, user_id)
      REFERENCES workspacemembers (workspace_id, member_id) MATCH SIMPLE
      ON UPDATE CASCADE ON DELETE CASCADE");
            }

            //Add metadata template key to workspaces
            if (m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'workspaces_metadata_template_id_fkey'") == 0)
            {
                // With NO ACTION, deleting or re-keying a metadata template fails while any
                // workspace still refers to it.
                m_DBConnector.ExecuteNonQuery(@"ALTER TABLE workspaces ADD CONSTRAINT workspaces_metadata_template_id_fkey FOREIGN KEY (metadata_template_id)
      REFERENCES metadatatemplates(id) MATCH SIMPLE
      ON UPDATE NO ACTION ON DELETE NO ACTION");
            }


            if (m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'project_member_pkey'") == 0)
            {
                // Relies on the serial id column added above, which has given every projectmembers
                // row a distinct non-null value.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE projectmembers ADD CONSTRAINT project_member_pkey PRIMARY KEY(id)");
            }
            if (m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'unique_project_member_ref'") == 0)
            {
                // Adding this fails if projectmembers already holds two rows with the same
                // project_id and member_id.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE projectmembers ADD CONSTRAINT unique_project_member_ref UNIQUE (project_id, member_id)");
            }

            m_DBConnector.ExecuteSQL_to<int>(
                "select count(*) from pg_constraint WHERE conname = 'unique_workspace_override_ref'");

        }

        /// <summary>
        /// Seeds the first account only when no "SuperUser" exists. It creates an organisation,
        /// then a group in that organisation, then the user in that group with AllPrivileges, and
        /// each insert feeds its new id to the next. It returns the value from
        /// Users_InsertUserIfNotExists, or -1 when SuperUser already exists.
        /// </summary>
        private int AddDefaultUser(int iStatusID)
        {
            if (!Users_UserExists("SuperUser"))
            {
                // create the super user initially
                // a. Organisation - add any
                int iOrganisationID = Organisations_InsertOrganisation(iStatusID, string.Empty);

                // b. Group - add any for this organisation
                int iGroupID = Groups_InsertGroup(iStatusID, iOrganisationID, string.Empty, 0, 127);

                // c. User - add the default user
                return Users_InsertUserIfNotExists(iStatusID, iGroupID, string.Empty, "SuperUser", "SuperUser", AllPrivileges, true);
            }
            return -1;
        }

        /// <summary>
        /// Seeds the two status names through the insert-if-not-exists helper.
        /// </summary>
        private void PopulateStatus()
        {
            Status_InsertStatusIfNotExists("Enabled");
            Status_InsertStatusIfNotExists("Disabled");
        }

        /// <summary>
        /// Seeds the two privilege names in the same way.
        /// </summary>
        private void PopulatePrivileges()
        {
            Privileges_InsertPrivilegeIfNotExists("Admin");
            Privileges_InsertPrivilegeIfNotExists("User");
        }

        /// <summary>
        /// Looks only in the public schema and compares table names case-insensitively. Any count
        /// above zero means the table exists.
        /// </summary>
        public bool TableExists(string sTableName)
        {
            var embedParams = new Dictionary<string, object>();
            embedParams.Add("@tableName", sTableName);
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(tablename) FROM pg_tables where schemaname=\'public\' and lower(tablename)=lower(@tableName)", embedParams) > 0;
        }

        /// <summary>
        /// Matches login to sEmail with plain equality, so case matters. When no login matches,
        /// nothing is updated and no error is raised.
        /// </summary>
        public void Users_UpdateUser(string sEmail, int iRights)
        {
            var embedParams = new Dictionary<string, object>();
            embedParams.Add("@email", sEmail);
            embedParams.Add("@rights", iRights);

            m_DBConnector.ExecuteNonQuery(
                "UPDATE users set\r\n" +
                "user_rights=@rights where login=@email", embedParams);
        }

        /// <summary>
        /// Stores the importer path and executable name as the "PLICImporterLocation" row of
        /// IrisSystem. The table is created first if it is missing. value1 is declared NOT NULL, so
        /// a null path fails when the table rejects the row.
        /// </summary>
        public void StorePLICImporterFileLocation(
            String sPathToPLICImporter,
            String sPLICImporterExe)
        {
            if (!TableExists("IrisSystem"))
            {
                m_DBConnector.ExecuteNonQuery(
                    "create table if not exists IrisSystem (type nchar varying(50) not null, value1 nchar varying(300) not null, value2 nchar varying(300))");
            }

            DataRow row = System_GetSystemInfo("PLICImporterLocation");
            var embedParams = new Dictionary<string, object>();
            embedParams.Add("@type", "PLICImporterLocation");
            embedParams.Add("@value1", sPathToPLICImporter);
            embedParams.Add("@value2", sPLICImporterExe);

            // An existing row is overwritten in place. Otherwise a row is inserted, and the WHERE
            // NOT EXISTS guard keeps the table at one row per type even if another writer added
            // one after System_GetSystemInfo ran.
            if (row != null)
            {
                m_DBConnector.ExecuteNonQuery(
                    "Update IrisSystem set value1=@value1,value2=@value2 where type=@type", embedParams);
            } else
            {
                m_DBConnector.ExecuteNonQuery(
                    "INSERT INTO IrisSystem (type, value1, value2) SELECT @type, @value1, @value2\r\n" +
                    "WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", embedParams);
            }


        }

        /// <summary>
        /// Same create-then-update-or-insert steps as the importer location, under the type
        /// "PasswordResetLocation".
        /// </summary>
        public void StorePasswordResetFileLocations(
            String sPathToPasswordReset,
            String sPasswordResetExe)
        {
            if (!TableExists("IrisSystem"))
            {
                m_DBConnector.ExecuteNonQuery(
                    "create table if not exists IrisSystem (type nchar varying(50) not null, value1 nchar varying(300) not null, value2 nchar varying(300))");
            }

            DataRow row = System_GetSystemInfo("PasswordResetLocation");
            var embedParams = new Dictionary<string, object>();
            embedParams.Add("@type", "PasswordResetLocation");
            embedParams.Add("@value1", sPathToPasswordReset);
            embedParams.Add("@value2", sPasswordResetExe);

            if (row != null)
            {
                m_DBConnector.ExecuteNonQuery(
                    "Update IrisSystem set value1=@value1,value2=@value2 where type=@type", embedParams);
            }
            else
            {
                m_DBConnector.ExecuteNonQuery(
                    "INSERT INTO IrisSystem (type, value1, value2) SELECT @type, @value1, @value2\r\n" +
                    "WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", embedParams);
            }


        }

        /// <summary>
        /// Builds the database from an SQL script embedded in this assembly, named "&lt;assembly
        /// name&gt;.resources.irisdb.sql". The whole script is sent as one command, and only then
        /// is the QC report configuration loaded and the default QC result form added. If the
        /// resource is absent, GetManifestResourceStream returns null and the StreamReader
        /// constructor throws.
        /// </summary>
        public void PrepareIrisDB()
        {
            Assembly assembly = typeof(cPostGresDatabase).Assembly;
            String resourceName = assembly.GetName().Name + ".resources.irisdb.sql";
            string sSQL = "";
            using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
            {
                sSQL = reader.ReadToEnd();
            }

            m_DBConnector.ExecuteNonQuery(sSQL);

            // The zip is expected next to the executing assembly. For example, an assembly in
            // C:\App\bin gives C:\App\bin\QCReportConfig.zip.
            String strConfigPackageZip = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "QCReportConfig.zip");
            AddQCConfigReport(strConfigPackageZip);
            AddQCResultDefaultForm();
        }

        public void PrepareIrisQCJobsManagement()
        {
        }

        /// <summary>
        /// Stores MinIrisClientVersion in value1 of the "MinIrisVersion" row, updating it or
        /// inserting it. value2 is left untouched on update and left null on insert. Unlike the
        /// Store methods, this does not create IrisSystem, so that table must already exist.
        /// </summary>
        private void UpdateIrisClientMinVersion()
        {
            var embedParams = new Dictionary<string, object>();

            DataRow row = System_GetSystemInfo("MinIrisVersion");
            embedParams = new Dictionary<string, object>();
            embedParams.Add("@type", "MinIrisVersion");
            embedParams.Add("@value1", cPostGresDatabase.MinIrisClientVersion);
            if (row != null)
            {
                m_DBConnector.ExecuteNonQuery(
                    "Update IrisSystem set value1=@value1 where type=@type", embedParams);
            }
            else
            {
                m_DBConnector.ExecuteNonQuery(
                    "INSERT INTO IrisSystem (type, value1) SELECT @type, @value1\r\n" +
                    "WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", embedParams);
            }
        }

        #endregion

        #region Environment Profile
        /// <summary>
        /// Returns the first profile, ordered by description, that matches profileID and is visible
        /// to the user, or null when none matches. The SQL runs once inside
        /// EnvironmentProfile_GetProfiles; Count and First only walk the rows it returned.
        /// </summary>
        public EnvironmentProfile_Data EnvironmentProfile_GetProfile(int userID, List<int> groupIDs, int profileID)
        {
            IEnumerable < EnvironmentProfile_Data> copySettings = EnvironmentProfile_GetProfiles(userID, groupIDs, profileID);

            if (copySettings.Count() > 0)
            {
                return copySettings.First();
            }
            else
            {
                return null;
            }
        }

        public IEnumerable<EnvironmentProfile_Data> EnvironmentProfile_GetProfiles(int userID, List<int> groupIDs, int? profileID = null)
        {
            // When groupIDs is null or empty, the SQL leaves out both the group clause and its
            // parameter, so @groupIDs is never referenced unbound.
            bool bNeedToCheckGroupIDs = !groupIDs.IsNullOrEmpty();

            String sSqlQuery =
            $@"
    select * from
    (
        select 
        dl.*,
        array_remove(array_agg(dls.group_id), null) as group_ids
        from
        environmentprofiles dl
        left join
        environmentprofiles_group_share dls
        on
        dl.id = dls.environmentprofile_id
        group by dl.id
    )
    a
    WHERE
    (
        user_id in
        (
            select user_id
            from
            (
                SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users
            ) a
            where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
        )
        { (bNeedToCheckGroupIDs ? " OR a.group_ids && @groupIDs " : "") }
    )
    { (profileID != null ? " AND a.id = @profileID " : "") }
    order by a.description
            ";

            var embedParams = new Dictionary<string, object>
            {
                { "@userID", userID }
            };

            if (bNeedToCheckGroupIDs)
            {
                // Typed as an integer array so the && overlap compares int[] with int[].
                embedParams.Add("@groupIDs", new ValueWithType()
                    {
                        type = NpgsqlDbType.Integer | NpgsqlDbType.Array,
                        value = groupIDs
                    }
                );
            }

            if (profileID != null)
            {
                embedParams.Add("@profileID", profileID);
            }

            // The query runs now, but the mapping to EnvironmentProfile_Data is deferred and
            // repeats each time the result is enumerated. The null check on group_ids covers a
            // null array column.
            return m_DBConnector.ExecuteSQL_to_DataTable(sSqlQuery, embedParams)
                .AsEnumerable()
                .Select(row => new EnvironmentProfile_Data
                {
                    id = row.Field<int>("id"),
                    description = row.Field<String>("description"),
                    data_json = row.Field<String>("data_json"),
                    group_ids= row.Field<int[]>("group_ids")?.ToList(),
                    user_id = row.Field<int>("user_id")
                });
        }

        /// <summary>
        /// Insert a new environment profile owned by the user and return its id
        /// </summary>
        private int EnvironmentProfile_InsertEnvironmentProfile_AndGetNewID(
            int userID,
            EnvironmentProfile_Data profile)
        {
            // RETURNING id makes the INSERT produce the new key as a single value, which
            // ExecuteSQL_to<int> returns.
            string sql =
            $@"
INSERT INTO environmentprofiles
(
description,
data_json,
user_id
)
VALUES
(
@description,
@data_json,
@userID
)
RETURNING id
";
            // Sent as jsonb, so PostgreSQL rejects the insert when data_json is not valid JSON
            // text.
            var embedParams = new Dictionary<string, object> {
                { "@description", profile.description},
                { "@data_json", new ValueWithType() { 
                    value = profile.data_json,
                    type = NpgsqlDbType.Jsonb}
                    //jsonb for faster indexing
                },
                { "@userID", userID },
            };

            return m_DBConnector.ExecuteSQL_to<int>(sql, embedParams);
        }

        /// <summary>
        /// Finds profiles that are not shared with any group, whose owner is in the caller's login
        /// domain, and whose description matches after trimming and lowercasing. For example, "
        /// Night Shift " matches "night shift". A null description never matches, because
        /// lower(trim(null)) is null.
        /// </summary>
        private List<int> EnvironmentProfile_GetIDsWithSameDescription(
            int userID,
            string description)
        {
            string sql =
            $@"
SELECT a.id FROM
(
    select * from 
    environmentprofiles
    where id not in (select environmentprofile_id from environmentprofiles_group_share)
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
AND
lower(trim(description)) = lower(trim(@description))
";
            var embedParams = new Dictionary<string, object>()
            {
                {"@description", description },
                {"@userID", userID },
            };

            return m_DBConnector.ExecuteSQL_to_List<int>(sql, embedParams);
        }

        /// <summary>
        /// Save a new environment profile, or overwrite one with the same description when allowed
        /// </summary>
        public EnvironmentProfile_SaveProfileResult EnvironmentProfile_SaveNew(
            int userID,
            EnvironmentProfile_Data profile,
            bool overwrite = false)
        {
            // The description is trimmed before the clash check and is stored in its trimmed form,
            // so "Shift " and "Shift" count as the same name.
            EnvironmentProfile_SaveProfileResult result = new EnvironmentProfile_SaveProfileResult();

            if (profile.description != null)
            {
                profile.description = profile.description.Trim();
            }

            List<int> sameDescriptionID = EnvironmentProfile_GetIDsWithSameDescription(userID, profile.description);
            // Without overwrite, any clash returns SAME_DESCRIPTION_EXIST and nothing is written.
            if (!overwrite)
            {
                if (sameDescriptionID.Count > 0) {
                    result.state = EnvironmentProfile_SaveProfileResult.State.SAME_DESCRIPTION_EXIST;
                    return result;
                }
            }

            if (sameDescriptionID.Count > 0)
            {
                // With overwrite and several matches, only the first id returned is overwritten.
                // saveOverwriteID reports which one.
                int overWriteID = sameDescriptionID.First();
                result = EnvironmentProfile_SaveTo(userID, profile, overWriteID, false);
                result.saveOverwriteID = overWriteID;
                return result;
            }
            else
            {
                // With no clash, a new unshared profile is inserted whether or not overwrite was
                // set.
                int iNewID = EnvironmentProfile_InsertEnvironmentProfile_AndGetNewID(userID, profile);
                result.saveNewID = iNewID;
                result.state = EnvironmentProfile_SaveProfileResult.State.SUCCESS;
                return result;
            }
        }

        /// <summary>
        /// Checks clashes only among profiles shared with at least one of the given groups, with no
        /// login-domain filter. An empty group list matches nothing.
        /// </summary>
        private List<int> EnvironmentProfile_GetIDsWithSameDescription_InGroup(
            List<int> groupIDs,
            string description)
        {
            string sql =
            $@"
SELECT dl.id FROM
environmentprofiles dl
inner join environmentprofiles_group_share dls
on dl.id = dls.environmentprofile_id
WHERE 
dls.group_id = any(@groupIDs)
and
lower(trim(dl.description)) = lower(trim(@description))
";
            var embedParams = new Dictionary<string, object>()
            {
                {"@description", description },
                {"@groupIDs", new ValueWithType(){type = NpgsqlDbType.Integer | NpgsqlDbType.Array, value = groupIDs } }
            };

            return m_DBConnector.ExecuteSQL_to_List<int>(sql, embedParams);
        }

        /// <summary>
        /// Save a new environment profile shared with the given groups, or overwrite one with the same description when allowed
        /// </summary>
        public EnvironmentProfile_SaveProfileResult EnvironmentProfile_SaveNew_InGroup(
            int userID,
            EnvironmentProfile_Data profile,
            List<int> groupIDs,
            bool overwrite = false)
        {
            EnvironmentProfile_SaveProfileResult result = new EnvironmentProfile_SaveProfileResult();

            if (profile.description != null)
            {
                profile.description = profile.description.Trim();
            }

            // The clash check is scoped to the target groups, so an unshared profile with the same
            // description does not block this save.
            List<int> sameDescriptionID = EnvironmentProfile_GetIDsWithSameDescription_InGroup(groupIDs, profile.description);
            if (!overwrite)
            {
                if (sameDescriptionID.Count > 0)
                {
                    result.state = EnvironmentProfile_SaveProfileResult.State.SAME_DESCRIPTION_EXIST;
                    return result;
                }
            }

            if (sameDescriptionID.Count > 0)
            {
                int overWriteID = sameDescriptionID.First();
                result = EnvironmentProfile_SaveTo(userID, profile, overWriteID, false);
                return result;
            }
            else
            {
                // The profile row is inserted first because each share row needs its new id.
                int iNewID = EnvironmentProfile_InsertEnvironmentProfile_AndGetNewID(userID, profile);
                result.saveNewID = iNewID;

                // The NOT EXISTS guard makes repeated group ids harmless: groupIDs [3, 3, 5]
                // creates two share rows, not three.
                string insertToGroupIdLinkTalbeSql =
                $@"
INSERT INTO environmentprofiles_group_share
(
environmentprofile_id,
group_id
)
SELECT @environmentprofileID, @groupID
WHERE NOT EXISTS (SELECT 1 FROM environmentprofiles_group_share WHERE environmentprofile_id = @environmentprofileID and group_id = @groupID)
";

                // An empty groupIDs list leaves the new profile with no share rows, so it is
                // reachable only through its owner's login domain.
                foreach (int groupID in groupIDs)
                {
                    var embedParams = new Dictionary<string, object>()
                    {
                        {"@environmentprofileID", iNewID },
                        {"@groupID", groupID },
                    };
                    m_DBConnector.ExecuteNonQuery(insertToGroupIdLinkTalbeSql, embedParams);
                }

                result.saveNewID = iNewID;
                result.state = EnvironmentProfile_SaveProfileResult.State.SUCCESS;
                return result;
            }
        }

        /// <summary>
        /// See if an environment profile with the same id exists
        /// </summary>
        private bool EnvironmentProfile_CheckExist(int id)
        {
            string sql =
            $@"
SELECT count(1) 
FROM 
environmentprofiles
WHERE id = @id";

            var embedParams = new Dictionary<string, object>()
            {
                {"@id", id },
            };
            return m_DBConnector.ExecuteSQL_to<int>(sql, embedParams) > 0;
        }

        #endregion
    }
}
