/*
 * Builds and upgrades the PostgreSQL schema behind cPostGresDatabase, with every statement sent
 * through the shared m_DBConnector. CreateTables creates each table with "if not exists", parents
 * before the tables whose foreign keys point at them. It then installs triggers that guard the
 * SuperUser and System accounts, seeds status and privilege rows and a default user, and creates
 * IrisSystem and UserSessions. The private helpers are migrations meant to be rerun: some check a
 * flag row in IrisSystem (UpdatedGroupRights, CleanedUpIALicenses), and others look up constraints
 * by name in pg_constraint before dropping or adding them. The flag-based helpers query
 * IrisSystem, so that table must already exist when they run.
 */
namespace IrisDB
{
    using DatabaseCOM;
    using Npgsql;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Web.Security;

    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        #region private void SetUpLogTable()
        /// <summary>
        /// Creates the Logs table that holds one row per log entry; log_time is filled by the
        /// server with now() when an insert omits it.
        /// </summary>
        private void SetUpLogTable()
        {
            // The TableExists check skips the statement entirely on later runs, while "if not
            // exists" still keeps the statement itself harmless if it is reached again.
            if (!TableExists("Logs"))
                m_DBConnector.ExecuteNonQuery("" +
                  "create table if not exists Logs (" +
                      "log_id serial, " +
                      "ip_address nchar varying(50) not null, " +
                      "log_user nchar varying(300) not null, " +                     
                      "log_time timestamp with time zone NOT NULL DEFAULT now(), " +
                      "severity nchar varying(20) not null, " +
                      "log_text text not null, " +
                      "app_version nchar varying(20) not null, " +
                      "app_id nchar varying(50) default null not null, " +
                      "user_full_details json, " +
                      "other_data json)", null);
        }
        #endregion

        #region private void AddQCConfigReport(string sPath)
        /// <summary>
        /// Loads a QC report configuration file from the given full path and hands its raw bytes to
        /// the config insert-or-update routine; a missing file is silently skipped.
        /// </summary>
        private void AddQCConfigReport(string sFullPathToFile)
        {
            // Only the existence check is guarded here; an error from reading the file (for
            // example a locked file) is not caught in this method and reaches the caller.
            if (File.Exists(sFullPathToFile))
            {
                var content = File.ReadAllBytes(sFullPathToFile);
                QCReport_InsertOrUpdateConfig_FromInstaller(content);
            }
        }
        #endregion
        
        #region private void AddQCResultDefaultForm()
        /// <summary>
        /// Unlike AddQCConfigReport, every exception raised while locating, reading or storing the
        /// form is swallowed, so a failure here never stops the caller's setup sequence.
        /// </summary>
        private void AddQCResultDefaultForm()
        {
            try
            {
                // The form archive is looked for in the directory of the executing assembly, not
                // in the process's working directory.
                string sAppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string sFullPathToFile = Path.Combine(sAppPath, "QCResultForm.zip");
                if (File.Exists(sFullPathToFile))
                {
                    var content = File.ReadAllBytes(sFullPathToFile);
                    QCResult_InsertOrUpdateDefaultForm_FromInstaller(content);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region private void UpdateGroupRights()
        /// <summary>
        /// One-off migration of rights bitmasks. The flag row type='UpdatedGroupRights' in
        /// IrisSystem records that it has run, so later calls do nothing.
        /// </summary>
        private void UpdateGroupRights()
        {
            var parameters = new Dictionary<string, Object>();
            parameters.Add("@type", "UpdatedGroupRights");

            // value1 is a text column, so a stored "1" is parsed by Convert.ToInt32 below. A
            // missing row leaves nUpdated at 0, which means the migration has not run yet.
            DataRow row = m_DBConnector.ExecuteSQL_to_DataRow("select value1 from irissystem where type=@type", parameters);
            int nUpdated = 0;
            if (row != null)
            {
                // Any non-zero stored value counts as "already migrated"; a value that cannot be
                // parsed as an integer throws here before any update runs.
                nUpdated = Convert.ToInt32(row["value1"]);
            }

            //We migrate the group rights defined previously if we haven't done so
            if (nUpdated == 0)
            {
                //Groups holding the right at bit 1 are granted the rights at bits 7 to 11
                m_DBConnector.ExecuteNonQuery(
                    "update groups set group_rights = group_rights | \r\n" +
                    "cast(power(2,7) as integer) | \r\n" +
                    "cast(power(2,8) as integer) | \r\n" +
                    "cast(power(2,9) as integer) | \r\n" +
                    "cast(power(2,10) as integer) | \r\n" +
                    "cast(power(2,11) as integer)\r\n" +
                    "where (group_rights & cast(power(2,1) as integer)) = 2", null);

                //And the same for the workspace rights of each workspace member
                m_DBConnector.ExecuteNonQuery(
                    "update workspacemembers set user_rights = user_rights | \r\n" +
                    "cast(power(2,7) as integer) | \r\n" +
                    "cast(power(2,8) as integer) | \r\n" +
                    "cast(power(2,9) as integer) | \r\n" +
                    "cast(power(2,10) as integer) | \r\n" +
                    "cast(power(2,11) as integer)\r\n" +
                    "where (user_rights & cast(power(2,1) as integer)) = 2", null);

                //Record the migration in the system settings so it is only performed once
                parameters.Add("@value1", 1);
                // The same parameters dictionary already holds @type, so only @value1 is added. A
                // row that exists but holds 0 is updated in place; with no row, a new one is
                // inserted, and the NOT EXISTS guard stops a second row with the same type from
                // being added. Worked example of the migration above: group_rights 2 (only bit 1
                // set) becomes 2|128|256|512|1024|2048 = 3970, while group_rights 4 fails the "& 2
                // = 2" test and is left as it is.
                if(row != null)
                    m_DBConnector.ExecuteNonQuery("Update IrisSystem set value1=@value1 where type=@type", parameters);
                else 
                    m_DBConnector.ExecuteNonQuery("INSERT INTO IrisSystem (type, value1) SELECT @type, @value1\r\nWHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)", parameters);

            }
        }
        #endregion

        #region private void MigrateGroupsToUserGroupRelationship()
        //Performed in a single SQL block so that every user's group is copied into UserGroupRelationship
        private void MigrateGroupsToUserGroupRelationship()
        {
            // Each user's pair is inserted inside its own begin/exception block. "on conflict do
            // nothing" skips a pair that breaks a unique constraint, and "when others then null"
            // swallows any other error for that user only, so one bad row does not abort the loop.
            m_DBConnector.ExecuteNonQuery(
                "do $$ \r\ndeclare\r\n\trow users%rowtype;\r\nbegin\r\n    for row in select * from users loop\r\n\tbegin\r\n\t\tinsert into UserGroupRelationship (user_id, group_id) values (row.user_id, row.group_id) on conflict do nothing;\r\n\t\t\t\r\n\t\texception when others then \r\n\t\t\t null;\r\n\r\n\tend;\r\n\tend loop;\r\nend $$;\r\n",
                null);
        }
        #endregion

        #region private void ResetSpecialUsersPasswords()
        /// <summary>
        /// Resets the passwords of the special users (SuperUser and System) to new random values.
        /// </summary>
        private void ResetSpecialUsersPasswords()
        {
            // GeneratePassword(15, 2) yields a 15-character string with at least 2
            // non-alphanumeric characters. Only md5 hashes reach the database, and the plain
            // values are not returned or stored by this method.
            string sSuperUserPassword = Membership.GeneratePassword(15, 2);
            string sSystemPassword = Membership.GeneratePassword(15, 2);
            var parameters = new Dictionary<string, Object>();
            parameters.Add("@pass1", sSuperUserPassword);
            parameters.Add("@pass2", sSystemPassword);

            // Both statements receive the full parameter dictionary but each references only its
            // own @pass parameter; the login match is exact and case-sensitive, so 'superuser'
            // would not be updated.
            m_DBConnector.ExecuteNonQuery("update users set password=md5(@pass1) where login='SuperUser'", parameters);
            m_DBConnector.ExecuteNonQuery("update users set password=md5(@pass2) where login='System'", parameters);
        }
        #endregion

        #region private void SetUerPasswordsIfNotSet()
        /// <summary>
        /// Gives every user without a password a generated one, a separate random
        /// password produced for each user
        /// </summary>
        private void SetUerPasswordsIfNotSet()
        {
            // Users whose password is an empty string are not selected; only SQL NULL counts as
            // "not set".
            DataTable oUsers = m_DBConnector.ExecuteSQL_to_DataTable("select user_id from users where password is null", null);
            // A null result table ends the method without changes; an empty table simply skips the
            // loop.
            if (oUsers == null)
                return;
            foreach (DataRow oRow in oUsers.Rows)
            {
                var parameters = new Dictionary<string, Object>();
                parameters.Add("@user_id", Convert.ToInt32(oRow["user_id"]));
                parameters.Add("@pass", Membership.GeneratePassword(15, 2));
                // "password is null" is checked again in the update so that a password set after
                // the select is not overwritten by the generated one.
                m_DBConnector.ExecuteNonQuery("update users set password=md5(@pass) where user_id=@user_id and password is null", parameters);
            }
        }
        #endregion

        #region private void CleanUpIALicenses()
        /// <summary>
        /// Removes the IA licenses from UserDomainRelationship once.
        /// The system setting 'CleanedUpIALicenses' with value 1 records that this has been done.
        /// </summary>
        private void CleanUpIALicenses()
        {
            // The check, the delete of rows with the two listed app ids and the flag insert run as
            // one DO statement, so they succeed or fail together. Once IrisSystem has a
            // CleanedUpIALicenses row with value1 '1', later calls delete nothing.
            m_DBConnector.ExecuteNonQuery("DO $$ BEGIN     IF NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = 'CleanedUpIALicenses' AND value1 = '1') THEN         DELETE FROM userdomainrelationship WHERE app_id IN ('IRIS_ANYWHERE', 'IRIS_ANYWHERE_PLAY');         INSERT INTO IrisSystem (type, value1) VALUES ('CleanedUpIALicenses', '1');     END IF; END $$;", null);
        }
        #endregion

        #region private void FixIncorrectSequences()
        /// <summary>
        /// c# is int32 bit not int64, so I have to set the limit value
        /// to INT_MAX (2147483647)
        /// Otherwise this could cause errors with SQL statements that are incompatible
        /// with large numbers
        /// Sequences whose last value exceeds this limit are restarted at 1,
        /// and every listed sequence is set to cycle at this maximum.
        /// </summary>
        private void FixIncorrectSequences()
        {
            // Creates (or replaces) a plpgsql function that loops over the listed sequences that
            // actually exist in information_schema.sequences; names not present are ignored. Each
            // name is wrapped in double quotes inside the dynamic SQL so mixed-case names such as
            // 'users_Iris_Settings_id_seq' keep their case. Example: a sequence whose last_value
            // is 2147483648 is restarted at 1, then every matched sequence gets MAXVALUE
            // 2147483647 and CYCLE, so after reaching that maximum it wraps to its minimum instead
            // of raising an error.
            m_DBConnector.ExecuteNonQuery("create or replace function FixIncorrectSettingsInSequence()\r\nreturns void as $$ \r\ndeclare\r\n\tlastValue bigint;\r\n\tsequenceName text;\r\n\r\nbegin\r\n\tFOR sequenceName in SELECT sequence_name FROM information_schema.sequences\r\n\tWHERE sequence_name in \r\n\t(\r\n'IrisAnywhere_DockingLayout_Group_Share_id_seq',\r\n'environmentprofiles_group_share_id_seq',\r\n'IrisAnywhere_DockingLayout_id_seq',\r\n'activedirectorygroups_id_seq',\r\n'annotationmessagesdeleted_id_seq',\r\n'annotations_annotation_id_seq',\r\n'annotationshapes_shape_id_seq',\r\n'apikeys_id_seq',\r\n'audiomixings_group_share_id_seq',\r\n'audiomixings_id_seq',\r\n'audioroutingprofiles_id_seq',\r\n'custommetadata_id_seq',\r\n'custommetadatacolumns_id_seq',\r\n'dockinglayout_group_share_id_seq',\r\n'dockinglayout_id_seq',\r\n'domainlicenses_domain_license_id_seq',\r\n'environmentprofiles_id_seq',\r\n'environmentprofiles_presets_id_seq',\r\n'foldergrouprelationship_id_seq',\r\n'folders_folder_id_seq',\r\n'generalmessages_message_id_seq',\r\n'generalmessagesdeleted_id_seq',\r\n'generalreceivedmessages_received_message_id_seq',\r\n'group_features_id_seq',\r\n'groupprivileges_group_privilege_id_seq',\r\n'groups_group_id_seq',\r\n'logs_log_id_seq',\r\n'messages_message_id_seq',\r\n'metadatatemplates_id_seq',\r\n'openedprojects_id_seq',\r\n'login_fail_history_id_seq',\r\n'organisations_organisation_id_seq',\r\n'privileges_privilege_id_seq',\r\n'project_playlist_for_group_id_seq',\r\n'projectmembers_id_seq',\r\n'projects_project_id_seq',\r\n'qc_report_configs_id_seq',\r\n'qc_result_form_id_seq',\r\n'receivedmessages_received_message_id_seq',\r\n'status_status_id_seq',\r\n'userdomainrelationship_id_seq',\r\n'usergrouprelationship_id_seq',\r\n'users_Iris_Settings_id_seq',\r\n'users_user_id_seq',\r\n'users_whitelist_id_seq',\r\n'workspacemembergroups_id_seq',\r\n'workspaceparents_id_seq',\r\n'workspacerightsoverrides_id_seq',\r\n'workspaces_displaylayout_id_seq',\r\n'workspaces_workspace_id_seq'\t\t\r\n\t)\r\n\t\r\n\tLOOP\r\n\t\r\n\t\texecute 'select last_value from \"' || sequenceName || '\"' into lastValue;\r\n\r\n\t\tif (lastValue > 2147483647) then\r\n\t\t\texecute 'alter sequence \"' || sequenceName || '\" restart with 1';\r\n\t\tend if;\r\n\r\n\t\texecute 'alter sequence \"' || sequenceName || '\" MAXVALUE 2147483647';\r\n\t\texecute 'alter sequence \"' || sequenceName || '\" cycle';\r\n\t\t\r\n\tEND LOOP;\r\nend;\r\n$$ LANGUAGE plpgsql;", null);
            // The function is only defined by the previous statement; this call is what applies
            // the changes, so the two statements must run in this order.
            m_DBConnector.ExecuteNonQuery("select FixIncorrectSettingsInSequence()", null);
        }
        #endregion

        #region private void CleanupRepeatedProjectMembers()
        /// <summary>
        /// Runs two deletes in one command. The first groups rows by (project_id, member_id) and
        /// deletes every id except the highest in each group; for example, ids 4, 9 and 12 for the
        /// same pair leave only 12. The second deletes rows whose project's workspace has no
        /// workspacemembers row for that member (the left join finds nothing). Rows whose
        /// project_id has no Projects row are not touched by the inner join.
        /// </summary>
        private void CleanupRepeatedProjectMembers()
        {
            //Here, we retain the latest entry of a repeated project member
            //and remove the older ones; project members that are not members
            //of the project's workspace are removed regardless
            //so as to preserve workspace restrictions
            m_DBConnector.ExecuteNonQuery("delete from projectmembers where id in\r\n(\r\nselect id from projectmembers \r\ninner join\r\n(\r\nselect max(id)as maximum,project_id,member_id,count(*) as num_occurences from projectmembers\r\ngroup by project_id,member_id\r\nhaving count(*) > 1\r\n) as a\r\non a.project_id=projectmembers.project_id and a.member_id=projectmembers.member_id\r\nwhere id != maximum\r\n);delete from projectmembers where id in\r\n(\r\nselect projectmembers.id from projectmembers \r\ninner join projects on projectmembers.project_id=projects.project_id\r\nleft join workspacemembers\r\non workspacemembers.workspace_id = projects.workspace_id and workspacemembers.member_id=projectmembers.member_id\r\nwhere workspacemembers.workspace_id is null\r\n)\r\n", null);
        }
        #endregion

        #region private void CleanUpRepeatedAnnotationFrameNumbers()
        /// <summary>
        /// Reworks uniqueness rules for annotations, user/domain links and IrisSystem. Each
        /// constraint is dropped or added only after a pg_constraint lookup by name, so repeated
        /// calls leave the schema unchanged.
        /// </summary>
        private void CleanUpRepeatedAnnotationFrameNumbers()
        {
            // Lists every annotation whose (project_id, frame_number) pair occurs more than once,
            // with the occurrence count; rows are ordered by project and then by descending
            // annotation_id.
            DataTable oDuplicates = m_DBConnector.ExecuteSQL_to_DataTable(
                "select b.project_id,b.countFrameNumber,b.frame_number,annotations.annotation_id from\r\n" +
                "(\r\n" +
                "select a.project_id,a.countFrameNumber,frame_number from\r\n" +
                "(\r\n" +
                "select project_id,count(frame_number) as countFrameNumber,frame_number from annotations\r\n" + 
                "group by project_id,frame_number\r\n" +
                ") as a\r\n" +
                "where a.countFrameNumber > 1\r\n" +
                ") as b\r\n" +
                "inner join annotations\r\n" +
                "on annotations.project_id=b.project_id and annotations.frame_number = b.frame_number\r\n" +
                "order by b.project_id,annotation_id desc\r\n" +
                "\r\n", null);
            if (oDuplicates != null)
            {
                // Null means no row has been seen yet; an int compared with a null int? is false,
                // so the first row always takes the else branch and records its pair.
                int? nPreviousProject_id = null;
                int? nPreviousFrame_number = null;
                foreach (DataRow oRow in oDuplicates.Rows)
                {
                    int nProject_id = Convert.ToInt32(oRow["project_id"]);
                    // PostgreSQL folds the unquoted alias countFrameNumber to lower case, so the
                    // result column is named countframenumber.
                    int nCountFrameNumber = Convert.ToInt32(oRow["countframenumber"]);
                    int nFrameNumber = Convert.ToInt32(oRow["frame_number"]);
                    int nAnnotation_id = Convert.ToInt32(oRow["annotation_id"]);
                    // A row counts as a repeat only when both project_id and frame_number match
                    // the pair recorded from an earlier row.
                    if (nProject_id == nPreviousProject_id && nFrameNumber == nPreviousFrame_number)
                    {
                        //Skip the first entry - highest value annotation_id
                        continue;
                    }
                    else
                    {
                        nPreviousProject_id = nProject_id;
                        nPreviousFrame_number = nFrameNumber;
                    }

                }

            }
            //Delete the unique constraint that limits the number of annotations for each project and frame to only 1
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'unique_frame_number_ref'", null) > 0)
            {
                // Dropping unique_frame_number_ref lets a project hold several annotations on the
                // same frame.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE annotations DROP CONSTRAINT unique_frame_number_ref", null);
            }
            //We change userdomain relationship
            DataTable oDataTable = m_DBConnector.ExecuteSQL_to_DataTable(
                "select a.domain_code,a.countUsers,a.user_id,a.app_id,userdomainrelationship.id from\r\n" +
                "(\r\n" +
                "select domain_code,count(user_id) as countUsers,user_id,app_id from userdomainrelationship\r\n" +
                "group by user_id,domain_code,app_id\r\n" +
                ") as a\r\n" +
                "inner join userdomainrelationship\r\n" +
                "on userdomainrelationship.domain_code=a.domain_code and userdomainrelationship.user_id=a.user_id and userdomainrelationship.app_id=a.app_id\r\n" +
                "where a.countUsers > 1\r\n" + 
                "order by userdomainrelationship.user_id,userdomainrelationship.domain_code,userdomainrelationship.app_id,userdomainrelationship.id\r\n", null);
            if (oDataTable != null)
            {
                // Holds the composite key of the previous row; the query orders rows by user,
                // domain, app and ascending id, so the first row of each key is the one with the
                // lowest id.
                string sPreviousDomainCode = null;
                foreach (DataRow oRow in oDataTable.Rows)
                {
                    int userdomainrelationship_id = Convert.ToInt32(oRow["id"]);
                    // The "\0" separators stop different field values from joining into the same
                    // key: user 1 with domain "23" gives "1\023", while user 12 with domain "3"
                    // gives "12\03".
                    string sDomainCode = oRow["user_id"] + "\0" + oRow["domain_code"] + "\0" + oRow["app_id"];
                    // The first row of each key (lowest id) is kept; each later row with the same
                    // key is deleted by its id, leaving one row per (user_id, domain_code,
                    // app_id).
                    if (sDomainCode != sPreviousDomainCode)
                    {
                        sPreviousDomainCode = sDomainCode;
                    }
                    else
                    {
                        //Delete the duplicate
                        m_DBConnector.ExecuteNonQuery(
                            "delete from userdomainrelationship where id=" + userdomainrelationship_id.ToString(), null);
                    }
                }
            }
            //Delete the unique constraint on user and domain code
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'unique_domain_code_ref'", null) > 0)
            {
                // The old constraint is dropped only after the duplicate cleanup above, which
                // makes each (user_id, domain_code, app_id) triple unique before the new
                // constraint is added.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE userdomainrelationship DROP CONSTRAINT unique_domain_code_ref", null);
            }
            //Add a new constraint on 3 values where there isn't one already
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'unique_domain_code_ref2'", null) == 0)
            {
                // PostgreSQL checks existing rows when a UNIQUE constraint is added, so this step
                // depends on the duplicate removal earlier in the method.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE userdomainrelationship ADD CONSTRAINT unique_domain_code_ref2 UNIQUE (user_id, domain_code, app_id)", null);
            }
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'unique_user_domain_relationship_pkey'", null) == 0)
            {
                // A primary key on id requires every existing id to be non-null and distinct.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE userdomainrelationship ADD CONSTRAINT unique_user_domain_relationship_pkey PRIMARY KEY(id)", null);
            }

            //We guarantee the uniqueness of each system setting type by
            //setting it as a primary key
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_constraint WHERE conname = 'unique_iris_system_type'", null) == 0)
            {
                // Adding this key fails if IrisSystem already holds two rows with the same type.
                // The insert guard in UpdateGroupRights and the flag check in CleanUpIALicenses
                // add a row only when none exists.
                m_DBConnector.ExecuteNonQuery("ALTER TABLE IrisSystem ADD CONSTRAINT unique_iris_system_type PRIMARY KEY(type)", null);
            }
        }
        #endregion

        #region private static string QuotePgIdentifier(string sIdentifier)
        /// <summary>
        /// Produces a PostgreSQL quoted identifier for names that are concatenated into DDL,
        /// because identifiers cannot be passed as bind parameters.
        /// </summary>
        private static string QuotePgIdentifier(string sIdentifier)
        {
            // Embedded double quotes are doubled and the result is wrapped in quotes: ab"c becomes
            // "ab""c". A null input yields "", an empty quoted identifier.
            return "\"" + (sIdentifier ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
        #endregion

        #region IDatabase Members
        #region public bool CreateDatabase(string sDatabaseName, string sUserID)
        /// <summary>
        /// Returns true only when this call issued CREATE DATABASE, and false when a database with
        /// that exact name already exists.
        /// </summary>
        public bool CreateDatabase(string sDatabaseName,
            string sUserID) // sDatabaseName must be lowercase
        {
            var parameters = new Dictionary<string, Object>();
            // The name is bound as a parameter for the pg_database lookup, and datname is compared
            // exactly. The identifier is quoted when the database is created, so its case is kept,
            // and an uppercase name would be stored as given rather than folded to lowercase.
            parameters.Add("@sDBName", sDatabaseName);
            //Check whether the database has been created yet
            if (m_DBConnector.ExecuteSQL_to<int>("select count(*) from pg_catalog.pg_database where datname = @sDBName", parameters) == 0)
            {
                //if it doesn't then create the database
                m_DBConnector.ExecuteNonQuery("CREATE DATABASE " + QuotePgIdentifier(sDatabaseName) + " WITH OWNER = " + QuotePgIdentifier(sUserID) + " ENCODING = 'UTF8' CONNECTION LIMIT = -1;", null);
                // CONNECTION LIMIT -1 means no limit. The owner role named by sUserID must already
                // exist for the statement to succeed.
                return true;
            }

            // Existing databases are left untouched; the caller cannot tell from false alone
            // whether the name was already in use or the lookup found it under that exact case.
            return false;
        }
        #endregion
        #region public void CreateTables()
        /// <summary>
        /// Creates the schema in dependency order: Organisations, then Groups, then Users, then
        /// Projects and the tables that reference them. Because every table uses "if not exists",
        /// existing tables keep their old columns, and columns added later are handled by separate
        /// calls. The trigger setup and data seeding then run on every call.
        /// </summary>
        public void CreateTables()
        {
            //Organisations
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Organisations (" +
                "organisation_id serial, " +
                "super_user bool default false not null, " +
                "status_id int default 0 not null, " +
                "name nchar varying(100) default null not null, " +
                "CONSTRAINT org_id_constraint PRIMARY KEY(organisation_id))", null);

            //Groups
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Groups (" +
                "group_id serial, " +
                "super_user bool default false not null, " +
                "status_id int default 0 not null, " +
                "organisation_id int default null not null, " +
                "name nchar varying(100) default null not null, " +
                "CONSTRAINT group_id_constraint PRIMARY KEY(group_id), " +
                "CONSTRAINT organisation_ref FOREIGN KEY(organisation_id) references Organisations(organisation_id) on update cascade on delete cascade)", null);
            // Called for both columns after the Groups create statement, so it reaches Groups
            // tables that existed before these columns were part of the definition; group_features
            // is a bigint and group_rights an int, both with default "0".
            InsertNewColumnIfNotAvailable("groups", "group_features", "bigint", "0", true, null);
            InsertNewColumnIfNotAvailable("groups", "group_rights", "int", "0", true, null);
            //Users
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Users (" +
                "user_id serial, " +
                "super_user bool default false not null, " +
                "status_id int default 0 not null, " +
                "group_id int default null not null, " +
                "name nchar varying(100) default null not null, " +
                "login nchar varying(260), " +
                "password nchar varying(50), " +
                "logged_in_time timestamp default null, " +
                "logged_out_time timestamp default null," +
                //This is just in case anyone still uses the old two specific rights
                "user_rights int default 0 not null, " + "CONSTRAINT user_id_constraint PRIMARY KEY(user_id), " +
                "CONSTRAINT group_ref FOREIGN KEY(group_id) references Groups(group_id) on update cascade on delete cascade)", null);

            //Projects
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Projects (" +
                "project_id serial, " +
                "original_assets TEXT default null not null, " +
                "name text, " +
                "status_id int default 0 not null, " +
                "creation_date timestamp default null not null, " +
                "user_id int default null not null, " +
                "CONSTRAINT project_id PRIMARY KEY(project_id))", null);

            //Annotations
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Annotations (" +
                "annotation_id serial, " +
                "project_id int default null not null, " +
                "frame_number bigint default null not null, " +
                "username nchar varying(50) default null, " +
                "colour nchar varying(10) default null not null, " +
                "time_stamp timestamp default null not null, " +
                "annotation_text TEXT default null not null, " +
                "is_Locked int default null, " +
                "CONSTRAINT annotationid_constraint PRIMARY KEY(annotation_id), " +
                "CONSTRAINT project_ref FOREIGN KEY(project_id) references Projects(project_id) on update cascade on delete cascade)", null);

            //AnnotationShapes - text supported
            m_DBConnector.ExecuteNonQuery("" +
                "create table if not exists AnnotationShapes (" +
                "shape_id serial, " +
                "annotation_id int default null not null, " +
                "colour nchar varying(20) default null not null, " +
                "shape int default null not null, " +
                "annotation_shape_text text default null, " +
                "line_type int default null, " +
                "line_thickness double precision default null, " +
                "font_name nchar varying(50) default null, " +
                "font_size int default null, " +
                "xpos double precision default null not null, " +
                "ypos double precision default null not null, " +
                "width double precision default null not null, " +
                "length double precision default null not null, " +
                "CONSTRAINT id_constraint PRIMARY KEY(shape_id), " +
                "CONSTRAINT annotation_ref FOREIGN KEY(annotation_id) references Annotations(annotation_id) on update cascade on delete cascade)", null);

            //Messages
            m_DBConnector.ExecuteNonQuery("" +
                "create table if not exists Messages (" +
                "message_id serial, " +
                "status_id int default 0 not null, " +
                "annotation_id int default null not null, " +
                "message_text nchar varying(4096) default null not null, " +
                "sender_id int default null not null, " +
                "sent_time timestamp default null, " +
                "CONSTRAINT message_id_constraint PRIMARY KEY(message_id), " +
                "CONSTRAINT user_ref FOREIGN KEY(sender_id) references Users(user_id) on update cascade on delete cascade, " +
                "CONSTRAINT annotation_ref FOREIGN KEY(annotation_id) references annotations(annotation_id) on update cascade on delete cascade)", null);

            //ReceivedMessages
            m_DBConnector.ExecuteNonQuery("" +
                "create table if not exists ReceivedMessages (" +
                "received_message_id serial, " +
                "receiver_id int default null not null, " +
                "message_id int default null not null, " +
                "message_received boolean default false not null, " +
                "CONSTRAINT received_message_id_constraint PRIMARY KEY(received_message_id), " +
                "CONSTRAINT receiver_ref FOREIGN KEY(receiver_id) references Users(user_id) on update cascade on delete cascade, " +
                "CONSTRAINT message_ref FOREIGN KEY(message_id) references Messages(message_id) on update cascade on delete cascade)", null);

            //General Messages
            m_DBConnector.ExecuteNonQuery("" +
                "create table if not exists GeneralMessages (" +
                "message_id serial, " +
                "status_id int default 0 not null, " +
                "message_text nchar varying(4096) default null not null, " +
                "sender_id int default null not null, " +
                "sent_time timestamp default null, " +
                "project_id int default null not null, " +
                "CONSTRAINT general_message_id_constraint PRIMARY KEY(message_id), " +
                "CONSTRAINT general_user_ref FOREIGN KEY(sender_id) references Users(user_id) on update cascade on delete cascade, " +
                "CONSTRAINT general_project_ref FOREIGN KEY(project_id) references Projects(project_id) on update cascade on delete cascade)", null);

            //ReceivedGeneralMessages
            m_DBConnector.ExecuteNonQuery("" +
                "create table if not exists GeneralReceivedMessages (" +
                "received_message_id serial, " +
                "receiver_id int default null not null, " +
                "message_id int default null not null, " +
                "message_received boolean default false not null, " +
                "CONSTRAINT general_received_message_id_constraint PRIMARY KEY(received_message_id), " +
                "CONSTRAINT general_receiver_ref FOREIGN KEY(receiver_id) references Users(user_id) on update cascade on delete cascade, " +
                "CONSTRAINT general_message_ref FOREIGN KEY(message_id) references GeneralMessages(message_id) on update cascade on delete cascade)", null);

            //Privileges
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Privileges (" +
                "privilege_id serial, " +
                "privilege_name nchar varying(30) default null not null, " +
                "CONSTRAINT privilege_id_constraint PRIMARY KEY(privilege_id))", null);

            //GroupPrivileges
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists GroupPrivileges (" +
                "group_privilege_id serial, " +
                "privilege_id int default null not null, " +
                "group_id int default null not null, " +
                "CONSTRAINT group_privileges_id_constraint PRIMARY KEY(group_privilege_id), " +
                "CONSTRAINT group_ref FOREIGN KEY(group_id) references Groups(group_id) on update cascade on delete cascade, " +
                "CONSTRAINT privilege_ref FOREIGN KEY(privilege_id) references Privileges(privilege_id) on update cascade on delete cascade)", null);

            //ProjectMembers
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists ProjectMembers (" +
                "project_id int default null not null, " +
                "member_id int default null, " +
                "asset_settings TEXT, " +
                "CONSTRAINT member_ref FOREIGN KEY(member_id) references Users(user_id) on update cascade on delete cascade, " +
                "CONSTRAINT project_ref FOREIGN KEY(project_id) references Projects(project_id) on update cascade on delete cascade)", null);
            //Status
            m_DBConnector.ExecuteNonQuery(
                "create table if not exists Status (" +
                "status_id serial, " +
                "status_name nchar varying(20) default null not null unique, " +
                "CONSTRAINT status_id_constraint PRIMARY KEY(status_id))", null);

            //Active Directory Groups
            m_DBConnector.ExecuteNonQuery("" +
                "create table if not exists ActiveDirectoryGroups (" +
                "id serial, " +
                "group_id int default null not null, " +
                "GUID nchar varying(50) default null not null, " +
                "CONSTRAINT AD_group_id_constraint PRIMARY KEY(id), " +
                "CONSTRAINT group_ref FOREIGN KEY(group_id) references Groups(group_id) on update cascade on delete cascade)", null);

            //Used to create a random uuid for the app session
            m_DBConnector.ExecuteNonQuery("CREATE EXTENSION if not exists pgcrypto", null);

            //Triggers
            m_DBConnector.ExecuteNonQuery("create or replace function BlockCreateMoreThanOneSpecialUser() returns trigger as $$\r\n\r\ndeclare\r\n\r\n    count int;\r\n\r\nbegin\r\n\r\n\tif (lower(new.login) = 'superuser' or lower(new.login) = 'system') then\r\n\t\tselect into count count(user_id) from users where lower(login)=lower(new.login); \r\n\r\n\t\tif count > 0 then\r\n\t\t\r\n\t\t\traise exception 'cannot create % as the account already exists', new.login;\r\n\t\t\r\n\t\tend if;\r\n\tend if;\r\n\r\n    return new;\r\n\r\nend;\r\n\r\n$$ language plpgsql;", null);

            // The delete guard raises an exception for the login 'system' in any letter case and
            // for any row whose super_user is true; every other row is returned so the delete
            // proceeds.
            m_DBConnector.ExecuteNonQuery("create or replace function BlockDeleteOnSpecialUser() returns trigger as $$\r\nbegin\r\n\r\n    if (lower(old.login) = 'system') then\r\n\t\r\n\t\traise exception 'deletion of % account is forbidden', lower(old.login);\r\n\t\r\n\tend if;\r\n\r\n\tif old.super_user = true then\r\n\t\r\n\t\traise exception 'cannot perform the action on the superuser';\r\n\t\r\n\tend if;\r\n\r\n    return old;\r\n\r\nend;\r\n\r\n$$ language plpgsql;", null);
            // The update guard rejects changes to the System row and to any row that was a super
            // user, and rejects any change to the super_user flag itself. Returning new lets all
            // other updates go ahead.
            m_DBConnector.ExecuteNonQuery("create or replace function BlockUpdateOnSpecialUser() returns trigger as $$\r\nbegin\r\n\r\n    if (lower(old.login) = 'system') then\r\n\t\r\n\t\traise exception 'modification of % account is forbidden', lower(old.login);\r\n\t\r\n\tend if;\r\n\r\n    if (old.super_user = true) then\r\n\t\r\n\t\traise exception 'cannot update the superuser';\r\n\t\r\n\tend if;\r\n\r\n\tif (old.super_user != new.super_user) then\r\n\t\r\n\t\traise exception 'cannot change the superuser flag';\r\n\t\r\n\tend if;\r\n\r\n\treturn new;\r\n\r\nend;\r\n\r\n$$ language plpgsql;", null);

            //Only one SuperUser (id 1) and one System user (lowest id) are kept
            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteUserTrigger on users", null);
            // DeleteUserTrigger was dropped just before, so these cleanup deletes are not blocked
            // by BlockDeleteOnSpecialUser, which would otherwise reject removing the System row or
            // a super-user row.
            m_DBConnector.ExecuteNonQuery("delete from users where login='SuperUser' and user_id != 1", null);
            // Keeps only the System row with the lowest user_id; for example, with System rows 3
            // and 7, row 7 is deleted.
            m_DBConnector.ExecuteNonQuery("delete from users where login='System' and user_id not in\r\n" +
                    "(\r\n\tselect user_id from users where login='System' order by user_id limit 1\r\n)\r\n", null);

            // Dropping before creating lets the trigger be reinstalled on every run without a
            // "trigger already exists" error.
            m_DBConnector.ExecuteNonQuery("drop trigger if exists InsertUserTrigger on users", null);

            // Rejects inserting a login equal to superuser or system in any case when a row with
            // that login already exists; inserting 'SYSTEM' while 'System' exists raises an
            // exception.
            m_DBConnector.ExecuteNonQuery(
                "create trigger InsertUserTrigger before insert on users\r\n\tfor each row execute procedure BlockCreateMoreThanOneSpecialUser();", null);
            // The delete guard is reattached only after the duplicate cleanup above has finished.
            m_DBConnector.ExecuteNonQuery(
                "create trigger DeleteUserTrigger before delete on users\r\n\tfor each row execute procedure BlockDeleteOnSpecialUser();", null);

            //Obsolete trigger names are dropped
            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteGroupTrigger on groups;", null);
            // These drops succeed whether or not the triggers exist, so the step can be repeated.
            m_DBConnector.ExecuteNonQuery("drop trigger if exists DeleteOrganisationTrigger on organisations;", null);
            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateUserTrigger on users;", null);

            //The password is reset because if it was set earlier to
            //NULL it will falsely generate an error on login
            m_DBConnector.ExecuteNonQuery("update users set super_user=false, password=md5('SYSTEM_ACCOUNT_PASSWORD') where login='System'", null);
            // Created after the System row update just above, which changes super_user and would
            // be rejected by this trigger for the login 'system'. The trigger fires only when
            // super_user, status_id, group_id or name are updated, so password and login updates
            // on special users still pass.
            m_DBConnector.ExecuteNonQuery("create trigger UpdateUserTrigger before update of super_user, status_id, group_id, name on users\r\n\tfor each row execute procedure BlockUpdateOnSpecialUser();", null);

            //Removes earlier trigger names
            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateGroupTrigger on groups;", null);
            // Like the earlier drops, these remove trigger names that this method no longer
            // creates.
            m_DBConnector.ExecuteNonQuery("drop trigger if exists UpdateOrganisationTrigger on organisations;", null);

            //Tables are populated with information
            PopulateStatus();

            // Runs after PopulateStatus and before the status lookup below, so the seeded rows are
            // in place for what follows.
            PopulatePrivileges();


            // The default user below takes its status from the first row of this table, so at
            // least one status must exist by this point.
            DataTable statusTable = Status_GetStatuses();

            //if there are no users, groups or organisations then create the default user
            if (Users_GetAllUsers().Rows.Count == 0 && Groups_GetGroups().Rows.Count == 0 && Organisations_GetOrganisations().Rows.Count == 0)
            {
                // Reached only when users, groups and organisations are all empty, so a database
                // that already holds data never gets a second default user.
                AddDefaultUser(Convert.ToInt32(statusTable.Rows[0]["status_id"]));
            }

            //This must be here when logging functions use it
            if (!TableExists("IrisSystem"))
            {
                // This creation step adds no key; the primary key on type is added by
                // CleanUpRepeatedAnnotationFrameNumbers. UserSessions, created next, allows one
                // row per (user_id, logged_in_app_id) pair, and its session_id default comes from
                // gen_random_uuid in the pgcrypto extension created earlier.
                m_DBConnector.ExecuteNonQuery(
                    "create table if not exists IrisSystem (" +
                    "type nchar varying(50) not null, " +
                    "value1 nchar varying(300) not null, " +
                    "value2 nchar varying(300)" +
                    ")", null);

            }

            
            //User sessions
            //The session id defaults to gen_random_uuid from the pgcrypto extension
            m_DBConnector.ExecuteNonQuery("create table if not exists UserSessions (session_id text DEFAULT gen_random_uuid() PRIMARY KEY, " +
                "user_id int not null, " +
                "logged_in_app_id char varying(50) not null, " +
                "logged_in_version int not null, " +
                "logged_in_time timestamp default null, " +
                "group_ids int[], " +
                "logged_in_computer_name nchar varying(20) default null," +
                "logged_in_aws_instance_id text, " +
                "heartbeat timestamp default null, " +
                //All we need is a unique user and app id session for this to work
                "CONSTRAINT user_session_ref FOREIGN KEY(user_id) references Users(user_id) on update cascade on delete cascade," +
                "CONSTRAINT unique_user_app_ref UNIQUE (user_id, logged_in_app_id)" +
                ")", null);


        }
        #endregion
        #endregion
    }
}
