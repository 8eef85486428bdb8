/*
 * Reads and writes the PostgreSQL rows behind the groups, organisations, privileges, failed
 * logins, sessions, log entries and users, through m_DBConnector. Each method builds a dictionary
 * of named parameters and passes it with SQL text to one connector call, picking ExecuteSQL_to<T>
 * for one value, ExecuteSQL_to_List, ExecuteSQL_to_DataTable or ExecuteSQL_to_DataRow for rows, or
 * ExecuteNonQuery for writes. List inputs become numbered placeholders such as @grp0,@grp1, placed
 * in an IN list or an array literal, so values stay parameters. Several writes are upserts sent as
 * one batch: an update, then an insert guarded by NOT EXISTS. Passwords are hashed with SQL md5()
 * unless the caller says they already are, and only one method brackets its calls with
 * BeginTransaction, Commit and Rollback.
 */
using DatabaseCOM;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace IrisDB
{
    /// <summary>
    /// Postgres client implementation of an IrisDB connection. Inherits from IcDatabase which implements platform neutral
    /// database methods for getting, updating, deleting and creating the core components that operate the Iris system.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8F1F0C6F-FD61-47E2-A6C6-E1D6641B1D83")]
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        public const string APIServer_SETTING_NAME = "APIServerConfig";
        // Every user right set: the 13 rights of CreateUser.eUserRights, bits 0 to 12.
        public static int AllPrivileges = (1 << 13) - 1;
        // The suite's assemblies carry version 1.0.0.0, so every client of this build passes.
        public static string MinIrisClientVersion = "1.0.0.0";
        private const int iDBTimeOut = 25;
        private const int iCreateDBTimeOut = 120;
        private const int iCreateDBCommandTimeOut = 86400;
        public static int iInactiveMinsToDBHeartbeat;
        // The database the setup programs (021, 030, 033) create and check.
        private static string m_sDBName = "Britedex QC Player";
        public const string m_sCloudIP = "cloudservice.example";

        private DatabaseCOM.cDBConnector _m_DBConnector;

        private bool m_bDisposed = false;
        public static DBConnectionSettings currentDBSettings;

        /// <summary>
        /// Static, so this one reference is shared by every cPostGresDatabase in the process rather
        /// than held per object.
        /// </summary>
        public static cPostGresDatabase instance;
        /// <summary>
        /// Static as well, so any timestamp kept here is common to all instances in the process.
        /// </summary>
        private static DateTime m_dtLastDBRequestTimeStamp;
        private const string SETTING_NAME = "PasswordReset_SMTPSettings";
        /// <summary>
        /// Same value that Groups_GetValidGroups leaves out and UpdateWebAdminUser gives the admin
        /// account, although those queries write the literal 1 rather than this constant.
        /// </summary>
        private const int DEFAULT_GROUP_ID = 1;
        private const int MaxWorkspaceNameLength = 100;
        public const string WHITELIST_SETTING_NAME = "EnableWhiteList";

        #region Group Methods

        public bool Groups_ActiveDirectoryGroupExists(string sGUID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@GUID", sGUID);
            // Counts matching rows instead of fetching them, so one match or several duplicates
            // both give true and no rows come back to the client.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(id) FROM ActiveDirectoryGroups WHERE GUID=@GUID", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        /// <summary>
        /// This methos returns list of integers which are group features join from group feature table given collection of group ids
        /// </summary>
        /// <param name="groupIDs">Collection of Group IDs</param>
        /// <returns></returns>
        public List<int> Groups_GetGroupFeaturesFromGroups(List<int> groupIDs)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            // Builds "select distinct(feature_id) ... in (@grp0,@grp1,...)" with one placeholder
            // per id. For groupIDs [3, 7] the SQL ends "in (@grp0,@grp1)" with @grp0=3 and
            // @grp1=7. groupIDs must not be null, because its Count is read directly.
            StringBuilder sb = new StringBuilder("select distinct(feature_id) from group_features where group_id in (");
            for (int i = 0; i < groupIDs.Count; i++)
            {
                conditionParams.Add("@grp" + i, groupIDs[i]);
                // The comma goes before every placeholder but the first, so the list never starts
                // or ends with one.
                if (i > 0)
                    sb.Append(',');
                sb.Append("@grp" + i);
            }
            sb.Append(")");
            // distinct collapses features granted by more than one group: if groups 3 and 7 both
            // have feature 5, 5 comes back once.
            return m_DBConnector.ExecuteSQL_to_List<int>(sb.ToString(), conditionParams);
        }

        /// <summary>
        /// Existing group rights in cross production features
        /// This methos returns list of integers which are actiev directory group features join from group feature table
        /// </summary>
        /// <param name="iGroupID">Group ID</param>
        /// <returns></returns>
        public List<int> Groups_GetActiveDirectoryGroupFeatures(int iGroupID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@GroupID",iGroupID);
            // Reads a single group's rows with no distinct, so a feature stored twice for the
            // group comes back twice.
            return m_DBConnector.ExecuteSQL_to_List<int>("SELECT feature_id FROM group_features where group_id=@GroupID", conditionParams);
        }

        /// <summary>
        /// This method returns the active directory groups joined with their groups for the given collection of GUIDs
        /// </summary>
        /// <param name="sGUIDs">Collection of active directory group GUIDs</param>
        /// <returns></returns>
        public DataTable Groups_GetActiveDirectoryGroup(List<string> sGUIDs)
        {
            // A null or empty list returns null rather than an empty DataTable, and skips the
            // database call. Callers must check for null before reading rows.
            if (sGUIDs != null && sGUIDs.Count > 0)
            {
                Dictionary<string, object> conditionParams = new Dictionary<string, object>();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < sGUIDs.Count; i++)
                {
                    string guid = sGUIDs[i];
                    conditionParams.Add("@GUIDs" + i, guid);
                    if (i > 0)
                        sb.Append(',');
                    sb.Append("@GUIDs" + i);
                }
                // The inner join drops ActiveDirectoryGroups rows whose group_id has no row in
                // groups. group_id is qualified because both tables have that column.
                return m_DBConnector.ExecuteSQL_to_DataTable(@"select id,groups.group_id,GUID,group_rights from ActiveDirectoryGroups
inner join groups
on groups.group_id=ActiveDirectoryGroups.group_id
WHERE GUID IN (" + sb.ToString() + ")", conditionParams);
            }
            return null;
        }

        public bool Groups_GroupExists(int iGroupID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@iGroupID", iGroupID);
            // Looks up by key. The overload below matches by name instead.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(group_id) FROM groups WHERE group_id=@iGroupID", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        public bool Groups_GroupExists(string sGroupName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@name", sGroupName);
            // Compares name exactly, with no trim or lower, unlike Groups_GetGroupByName. "Admins"
            // and " admins" count as different names here.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(group_id) FROM groups WHERE name=@name", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        public void Groups_UpdateGroup(int iGroupID, int iStatusID, int iOrganisationID, string sName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@groupID", iGroupID);
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@organisationId", iOrganisationID);
            conditionParams.Add("@name", sName);
            // Overwrites status, organisation and name together, so callers must pass current
            // values for any field they mean to keep. An id with no row updates nothing and raises
            // nothing here.
            m_DBConnector.ExecuteNonQuery("UPDATE groups set status_id=@statusId, organisation_id=@organisationId, name=@name " +
                "where group_id=@groupID", conditionParams);
        }

        public int Groups_InsertGroup(int iStatusID, int iOrganisationID, string sName, int iType, int iGroupRights)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@organisationID", iOrganisationID);
            conditionParams.Add("@name", sName);
            conditionParams.Add("@group_rights", iGroupRights);
            // "returning group_id" makes the insert yield the generated key, which
            // ExecuteSQL_to<int> reads as the single result.
            return m_DBConnector.ExecuteSQL_to<int>(@"INSERT INTO groups (status_id, organisation_id, name, group_rights) VALUES
                (@statusId, @organisationID, @name, @group_rights) returning group_id", conditionParams);
        }

        public void Groups_DeleteGroup(int iGroupID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@groupID", iGroupID);
            m_DBConnector.ExecuteNonQuery("delete from groups where group_id=@groupID", conditionParams);
        }

        public DataTable Groups_GetGroupByID(int iGroupID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@groupID", iGroupID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from groups where group_id=@groupID", conditionParams);
        }

        public DataTable Groups_GetGroupsInOrganisation(int iOrganisationID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@organisationID", iOrganisationID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from groups where organisation_id=@organisationID", conditionParams);
        }

        /// <summary>
        /// Every row and column of groups, unordered, including group_id 1, which
        /// Groups_GetValidGroups leaves out.
        /// </summary>
        public DataTable Groups_GetGroups()
        {
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from groups", null);
        }

        public DataTable Groups_GetValidGroups()
        {
            // Leaves out group_id 1 and sorts by name. Only the three columns named are in the
            // table.
            return m_DBConnector.ExecuteSQL_to_DataTable("select group_id,name,group_rights from groups where group_id != 1 order by name asc", null);
        }


        public DataTable Groups_GetGroupByName(string sName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@name", sName);
            // Both sides are trimmed and lower-cased, so " QA Team " finds a row stored as "qa
            // team". More than one row can come back if stored names differ only in case or outer
            // spaces.
            return m_DBConnector.ExecuteSQL_to_DataTable("select group_id,status_id,name,type,permissions from groups where trim(lower(groups.name))=trim(lower(@name))",
                conditionParams);
        }

        /// <summary>
        /// Fetches multiple columns from groups based on whether those groups belong to the given collection, given that collection needs to be lower,trimmed and wrapped into strings.
        /// </summary>
        /// <param name="groups">List of Group Names - to be lower, trimmed and wrapped into strings</param>
        /// <returns></returns>
        public DataTable Groups_GetGroupsFromGroupCollection(List<string> groups)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            List<string> paramNames = new List<string>();
            for (int i = 0; i < groups.Count; i++)
            {
                // The method trims and lower-cases each name itself, and the SQL does the same to
                // the column. [" QA ", "Ops"] gives @groupName0="qa" and @groupName1="ops".
                // ToLower follows the current culture, and a null entry throws on Trim.
                conditionParams.Add("@groupName" + i, groups[i].Trim().ToLower());
                paramNames.Add("@groupName" + i);
            }
            // Joins the placeholder names, giving "@groupName0,@groupName1", which goes inside the
            // IN parentheses. The values stay in conditionParams.
            string ids = string.Join(",", paramNames);
            return m_DBConnector.ExecuteSQL_to_DataTable("select group_id,status_id,name,type,permissions from groups where trim(lower(groups.name)) in (" + ids + ")", conditionParams);
        }


        public void Groups_UpdatePermissions(int iGroupID, int iPermissions)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@groupID", iGroupID);
            conditionParams.Add("@permissions", iPermissions);
            // Writes the permissions column, which is separate from the group_rights column set by
            // Groups_InsertGroup.
            m_DBConnector.ExecuteNonQuery("UPDATE groups set permissions=@permissions " +
                "where group_id=@groupID", conditionParams);
        }

        public void Groups_UpdateUserGroup(int iGroupID, int iUserID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@groupID", iGroupID);
            conditionParams.Add("@userID", iUserID);
            // Changes users, not groups: it moves one user to iGroupID, and the group is not
            // checked to exist first.
            m_DBConnector.ExecuteNonQuery("UPDATE users set group_id=@groupID " +
                "where user_id=@userID", conditionParams);
        }

        #endregion Group Methods


        #region Organisation Methods

        public bool Organisations_OrganisationExists(int iOrganisationID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@organisationID", iOrganisationID);
            // Counts rows rather than fetching them, so any count above zero gives true.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(organisation_id) FROM organisations WHERE organisation_id=@organisationID", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        public void Organisations_UpdateOrganisation(int iOrganisationID, int iStatusID, string sName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@organisationID", iOrganisationID);
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@name", sName);
            // Sets status and name together, so both must be passed even when only one changes.
            m_DBConnector.ExecuteNonQuery("UPDATE organisations set status_id=@statusId, name=@name " +
                "where organisation_id=@organisationID", conditionParams);
        }

        public int Organisations_InsertOrganisation(int iStatusID, string sName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@name", sName);
            // The returning clause hands back the new organisation_id as the scalar result.
            return m_DBConnector.ExecuteSQL_to<int>(@"INSERT INTO organisations (status_id, name) VALUES
                (@statusId, @name) returning organisation_id", conditionParams);
        }

        public void Organisations_DeleteOrganisation(int iOrganisationID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@organisationID", iOrganisationID);
            m_DBConnector.ExecuteNonQuery("delete from organisations where organisation_id=@organisationID", conditionParams);
        }

        public DataTable Organisations_GetOrganisationByID(int iOrganisationID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@organisationID", iOrganisationID);
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from organisations where organisation_id=@organisationID", conditionParams);
        }

        public DataTable Organisations_GetOrganisations()
        {
            // Ordered by organisation_id, unlike the other list reads here, which have no ORDER
            // BY.
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from organisations order by organisation_id", null);
        }
        #endregion Organisation Methods

        #region Privileges methods

        public bool Privileges_PrivilegeExists(string sPrivilegeName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@privilegeName", sPrivilegeName);
            // Exact, case-sensitive match on privilege_name, and
            // Privileges_InsertPrivilegeIfNotExists relies on it.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(privilege_id) FROM privileges WHERE privilege_name=@privilegeName", conditionParams);
            return ((iCount > 0) ? true : false);

        }

        /// <param name="sName">Name of the privilege</param>
        /// <returns>Privilege ID</returns>
        public int? Privileges_InsertPrivilegeIfNotExists(string sName)
        {
            // The existence check and the insert are two separate calls. Returns the new
            // privilege_id only when it inserts; an existing name gives null, not that name's id.
            if (!Privileges_PrivilegeExists(sName))
            {
                Dictionary<string, object> conditionParams = new Dictionary<string, object>();
                conditionParams.Add("@name", sName);
                return m_DBConnector.ExecuteSQL_to<int>(@"INSERT INTO privileges (privilege_name) VALUES
                    (@name) returning privilege_id", conditionParams);
            }
            else
                return null;
        }

        #endregion Privileges methods

        #region Login Attempts control methods
        public void UpdateFailedLoginCount(string sLoginName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@loginName", sLoginName);
            // Sent as one batch. The UPDATE adds one to an existing row, and the INSERT adds a row
            // with fail_count 1 only when none exists for the login. The first failure stores 1
            // and the third leaves 3. login is matched exactly here, while the read and delete
            // methods below compare trimmed, lower-cased logins.
            m_DBConnector.ExecuteNonQuery(@"UPDATE login_fail_history SET last_updated_at=now(), fail_count=fail_count + 1 WHERE login=@loginName;
INSERT INTO login_fail_history (last_updated_at, fail_count, login)
       SELECT now(), 1, @loginName
       WHERE NOT EXISTS (SELECT 1 FROM login_fail_history WHERE login=@loginName)", conditionParams);
        }

        public void RemoveFailedLoginCount(string sLoginName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@loginName", sLoginName);
            // Deleting the row resets the count, so the next failure starts again at 1. The trim
            // and lower match also removes rows whose stored login differs in case or outer
            // spaces.
            m_DBConnector.ExecuteNonQuery(@"delete from login_fail_history where lower(trim(login))=lower(trim(@loginName))", conditionParams);
        }

        public DataRow GetFailedLoginDetails(string sLoginName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@loginName", sLoginName);
            // Returns last_updated_at, fail_count and login as one DataRow, matched
            // case-insensitively after trimming.
            return m_DBConnector.ExecuteSQL_to_DataRow(@"select last_updated_at, fail_count, login from login_fail_history
where lower(trim(login))=lower(trim(@loginName))", conditionParams);
        }

        public DataTable GetLastFailedLoginTime(string sLoginName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@loginName", sLoginName);
            // Same match as GetFailedLoginDetails, but only fail_count and last_updated_at,
            // returned as a DataTable.
            return m_DBConnector.ExecuteSQL_to_DataTable("select fail_count, last_updated_at from login_fail_history where lower(trim(login))=lower(trim(@loginName))", conditionParams);
        }
        #endregion Login Attempts control methods

        #region Session Methods

        public string Session_CreateSession(int iUserID, List<int> groupIDs)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userID", iUserID);
            StringBuilder query = null;
            // A null list stores SQL NULL in group_ids. An empty list takes the else branch and
            // stores an empty array.
            if (groupIDs == null)
            {
                query = new StringBuilder(@"insert into sessions (user_id, group_ids) values (@userID,null)");
            }
            else
            {
                // Builds "array[@group0,@group1,...]" with one placeholder per id. For [2, 5] the
                // SQL becomes "values (@userID,array[@group0,@group1]::integer[])".
                query = new StringBuilder(@"insert into sessions (user_id, group_ids) values (@userID,array[");
                for (int i = 0; i < groupIDs.Count; i++)
                {
                    int ID = groupIDs[i];
                    string pID = "@group" + i;
                    if (i > 0)
                        query.Append(',');
                    query.Append(pID);
                    conditionParams.Add(pID, ID);
                }

                // The ::integer[] cast gives the array its type, which an empty "array[]" has no
                // other way to get.
                query.Append("]::integer[])");
            }
            query.Append(" returning session_id");
            // The returning clause yields the generated session_id, read as a string.
            return m_DBConnector.ExecuteSQL_to<string>(query.ToString(), conditionParams);
        }

        #endregion

        #region User Methods

        public bool Users_ContainsColumn(string sColumnName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@columnName", sColumnName);
            conditionParams.Add("@users", "users");
            // information_schema.columns lists columns of every schema, so this is true if any
            // table named users that the connection can see has the column. Unquoted PostgreSQL
            // names are stored lower-case, so sColumnName must be lower-case for a plain column.
            int iCount = m_DBConnector.ExecuteSQL_to<int>(@"SELECT count(column_name)
FROM information_schema.columns 
WHERE table_name=@users and column_name=@columnName", conditionParams);
            return ((iCount > 0) ? true : false);
        }


        /// <summary>
        /// Lods into Logs table
        /// </summary>
        /// <param name="sUsername">The user that generated the log entry - could be Iris Background Processor</param>
        /// <param name="iSeverity">Severity level of the entry, stored by its name.</param>
        /// <param name="sLogText"> Log to tbe displayed as a string</param>
        /// <param name="sAppVersion">Version of the application that logged.</param>
        /// <param name="sAppID">The id of the application that logged.</param>
        /// <param name="sUserFullDetails">Optional. If the log is not run by a user but a service, then we want to specify the actual user that created the log text running the system service.</param>
        /// <param name="sOtherData">Optional. Additional data stored with the log entry.</param>
        /// <returns></returns>
        public int LogUser(string sUsername, LogLevel iSeverity, string sLogText, string sAppVersion, string sAppID, string sUserFullDetails = null, string sOtherData = null)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@username", sUsername);
            // Stores the LogLevel member's name from ToString, not its number. A value with no
            // named member is stored as its number in text.
            conditionParams.Add("@severity", iSeverity.ToString());            
            conditionParams.Add("@logText", sLogText);
            conditionParams.Add("@appVer", sAppVersion);
            conditionParams.Add("@appID", sAppID);
            conditionParams.Add("@userFullDetails", sUserFullDetails);
            conditionParams.Add("@otherData", sOtherData);

            // Inserts one row and returns the log_id generated by the returning clause.
            return m_DBConnector.ExecuteSQL_to<int>(@"insert into Logs (log_user, severity, log_text, app_version, app_id, user_full_details, other_data) values
                (@username, @severity, @logText, @appVer, @appID, @userFullDetails, @otherData) returning log_id", conditionParams);
        }

        public bool Users_UserCreated(string sEmail)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@email", sEmail);
            // true only when a row has this exact login and status_id 1. A row with another status
            // counts as not created, though Users_UserExists would find it.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(user_id) FROM users WHERE login=@email and status_id=1", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        public bool Users_UserExists(int iUserID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@iUserID", iUserID);
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(user_id) FROM users WHERE user_id=@iUserID", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        public bool Users_UserExists(string sEmail)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@email", sEmail);
            // Exact login match with no status filter, so inactive accounts count too.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(user_id) FROM users WHERE login=@email", conditionParams);
            return ((iCount > 0) ? true : false);
        }

        public bool UpdateWebAdminUser(string sUsername, string sPassword, bool bPasswordAlreadyEncrypted = false)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@username", sUsername);
            conditionParams.Add("@password", sPassword);
            conditionParams.Add("@statusId", 1);
            conditionParams.Add("@groupID", 1);
            conditionParams.Add("@name", "Administrator");
            // Values for the row inserted when no account_type 2 user exists: status 1, group 1,
            // name Administrator, rights 127.
            conditionParams.Add("@rights", 127);
            conditionParams.Add("@type", 2);
            // The only text spliced into the SQL is one of these two fixed fragments; the password
            // itself stays a parameter. With bPasswordAlreadyEncrypted the stored value is used as
            // given, otherwise md5 of the plain text.
            string passwordUpdate = bPasswordAlreadyEncrypted ? "@password" : "md5(@password)";
            // One batch: the UPDATE rewrites login and password on every row with account_type 2,
            // and the INSERT adds one such row only when none exists. The next call then takes the
            // update path.
            int iCount = m_DBConnector.ExecuteSQL_to<int>(@"UPDATE users SET login=@username, password=" + passwordUpdate + @" WHERE account_type=@type;
                INSERT INTO users (status_id, group_id, name, login, password, user_rights, account_type) 
                select @statusId, @groupID, @name, @username, " + passwordUpdate + @", @rights, @type
                WHERE NOT EXISTS (SELECT 1 FROM users WHERE account_type=@type);", conditionParams);
            return (iCount > 0);
        }

        public void Users_UpdateUser(int iUserID, int iStatusID, int iGroupID, string sName, string sLogin, string sPassword)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@groupID", iGroupID);
            conditionParams.Add("@name", sName);
            conditionParams.Add("@login", sLogin);
            conditionParams.Add("@password", sPassword);
            // Hashes the plain password with md5 in SQL, so callers pass plain text. Every listed
            // column is overwritten.
            m_DBConnector.ExecuteNonQuery(@"UPDATE users set status_id=@statusId, group_id=@groupID, name=@name,
login=@login, password=md5(@password) where user_id=@userId", conditionParams);
        }

        public int Users_UpdateUser(int iUserID, int iStatusID, string sPassword, int iRights)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@password", sPassword);
            conditionParams.Add("@rights", iRights);
            // Writes status, password hash and rights, and returns user_id through the returning
            // clause.
            return m_DBConnector.ExecuteSQL_to<int>(@"UPDATE users set status_id=@statusId,
password=md5(@password), user_rights=@rights where user_id=@userId returning user_id", conditionParams);
        }
        public int Users_UpdateAdminUser(int iUserID, string sUsername, string sPassword)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@password", sPassword);
            conditionParams.Add("@login", sUsername);
            // Changes login and password hash for one user id, returning that id.
            return m_DBConnector.ExecuteSQL_to<int>(@"UPDATE users set login=@login,password=md5(@password) where user_id=@userId returning user_id", conditionParams);
        }

        public int Users_UpdateUser(int iUserID, int iStatusID, string sEmail, string sPassword, int iRights, string sLicense, int iLicenseType)
        {
            try
            {
                // The transaction makes the rights and password update and the licence update
                // succeed or fail together. Any exception rolls both back, and the bare throw
                // rethrows it with its stack trace.
                m_DBConnector.BeginTransaction();
                int iUserId = Users_UpdateUser(iUserID, iStatusID, sPassword, iRights);
                // The licence update finds the row by trimmed, lower-cased login, not by iUserID,
                // so sEmail must be that user's login. Otherwise another user's licence changes,
                // or none does.
                Users_UpdateUserLicense(sEmail, sLicense, iLicenseType);
                m_DBConnector.Commit();
                return iUserId;
            }
            catch (Exception)
            {
                m_DBConnector.Rollback();
                throw;
            }
        }

        public void Users_UpdateUserLicense(string sEmail, string sLicense, int iLicenseType)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@email", sEmail);
            conditionParams.Add("@licence", sLicense);
            conditionParams.Add("@licenceType", iLicenseType);
            // Matching trim(lower(login)) updates every row whose login differs from sEmail only
            // in case or outer spaces.
            string query = @"UPDATE users set license=@licence,license_type=@licenceType
where trim(lower(login))=trim(lower(@email))";
            m_DBConnector.ExecuteNonQuery(query, conditionParams);
        }
        public void Users_UpdateUserLicense(int iUserID, string sLicense, int iLicenseType)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userID", iUserID);
            conditionParams.Add("@licence", sLicense);
            conditionParams.Add("@licenceType", iLicenseType);
            string query = @"UPDATE users set license=@licence,license_type=@licenceType
where user_id=@userID";
            m_DBConnector.ExecuteNonQuery(query, conditionParams);
        }

        public int Users_UpdateUser(int iUserID, int iStatusID, string sPassword, int iRights, string sFirstName,
            string sLastName, string sCompany, string sDiallingCode, string sPhoneNumber, string sExtension,
            string sCountry, string sLicense, int iLicenseType, int iAccountType, string sGUID = null, bool bUseGUIDColumn = false)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@statusId", iStatusID);
            conditionParams.Add("@password", sPassword);
            conditionParams.Add("@rights", iRights);
            conditionParams.Add("@firstName", sFirstName);
            conditionParams.Add("@lastName", sLastName);
            conditionParams.Add("@company", sCompany);
            conditionParams.Add("@diallingCode", sDiallingCode);
            conditionParams.Add("@phoneNumber", sPhoneNumber);
            conditionParams.Add("@extension", sExtension);
            conditionParams.Add("@country", sCountry);
            conditionParams.Add("@licenseType", iLicenseType);
            conditionParams.Add("@license", sLicense);
            conditionParams.Add("@accountType", iAccountType);
            conditionParams.Add("@guid", sGUID);

            // bUseGUIDColumn picks the statement that also writes guid. The @guid parameter is
            // added in both cases, but the second statement never reads it.
            if (bUseGUIDColumn)
            {
                return m_DBConnector.ExecuteSQL_to<int>(
                    @"UPDATE users set status_id=@statusId,
password=md5(@password), user_rights=@rights,
first_name=@firstName, last_name=@lastName, company=@company,
dialling_code=@diallingCode, telephone_number=@phoneNumber, extension=@extension, country=@country,
license=@license,license_type=@licenseType,account_type=@accountType,guid=@guid
where user_id=@userId returning user_id", conditionParams);
            }
            else
            {
                return m_DBConnector.ExecuteSQL_to<int>(
                    @"UPDATE users set status_id=@statusId,
password=md5(@password), user_rights=@rights,
first_name=@firstName, last_name=@lastName, company=@company,
dialling_code=@diallingCode, telephone_number=@phoneNumber, extension=@extension, country=@country,
license=@license,license_type=@licenseType,account_type=@accountType
where user_id=@userId returning user_id", conditionParams);
            }
        }


        public void Users_UpdateLoggedInUserCustomerID(int iUserID, string sCustomerID, string sAppID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@CustomerID", sCustomerID);
            conditionParams.Add("@appID", sAppID);
            string sql = null;
            if (!String.IsNullOrEmpty(sCustomerID))
            {
                // sql starts null, and += on null gives just the text. The CTE updates the row for
                // this user and app. The insert runs only when that update touched no row, so each
                // call leaves one row per user_id and app_id pair.
                sql += @"with upsert as 
(update LoggedInUserDomainRelationShip 
set domain_code=@CustomerID 
where user_id=@userId and app_id=@appID returning *)
insert into LoggedInUserDomainRelationShip(user_id,domain_code,app_id) select @userId,@CustomerID,@appID where not exists(select * from upsert);";
            }
            else
            {
                // A null or empty customer id deletes all of the user's rows in every app, not
                // only the row for sAppID.
                sql += "delete from LoggedInUserDomainRelationShip where user_id=@userID;";
            }
            m_DBConnector.ExecuteNonQuery(sql, conditionParams);
        }

        public void Users_UpdateUserCustomerID(int iUserID, string sCustomerID, string sAppID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@CustomerID", sCustomerID);
            conditionParams.Add("@appID", sAppID);
            string sql = null;
            if (!String.IsNullOrEmpty(sCustomerID))
            {
                // Same upsert as Users_UpdateLoggedInUserCustomerID, but on
                // UserDomainRelationShip, keyed on user_id and app_id.
                sql += @"with upsert as 
(update UserDomainRelationShip 
set domain_code=@CustomerID 
where user_id=@userId and app_id=@appID returning *)
insert into UserDomainRelationShip(user_id,domain_code,app_id) select @userId,@CustomerID,@appID where not exists(select * from upsert);";
            }
            else
            {
                // Removes the user's rows for all apps, whatever sAppID holds.
                sql += "delete from UserDomainRelationShip where user_id=@userID;";
            }
            m_DBConnector.ExecuteNonQuery(sql, conditionParams);
        }
        public void Users_UpdateLoggedInUserCustomerID(string sEmail, string sCustomerID, string sAppID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@email", sEmail);
            conditionParams.Add("@CustomerID", sCustomerID);
            conditionParams.Add("@appID", sAppID);
            string sql = null;
            if (!String.IsNullOrEmpty(sCustomerID))
            {
                // Resolves users by lower(login) with no trim, in both the update and the insert.
                // If several users match, each gets the domain code. If none matches, nothing is
                // written. The insert runs only when the update changed no row.
                sql += @"with upsert as 
(update LoggedInUserDomainRelationShip 
set domain_code=@CustomerID 
from
(
select * from
(
select user_id,@CustomerID,@appID from users where lower(login)=lower(@email)
) a

) b
where 
LoggedInUserDomainRelationShip.user_id=b.user_id and app_id=@appID returning *)
insert into LoggedInUserDomainRelationShip(user_id,domain_code,app_id) 
select * from
(
select user_id,@CustomerID,@appID from users where lower(login)=lower(@email)
) c
where not exists(select * from upsert);
";
            }
            else
            {
                // The subquery finds users by lower-cased login, and every matching user's rows
                // are removed in all apps.
                sql += "delete from LoggedInUserDomainRelationShip where user_id in (select user_id from users where lower(login)=lower(@email));";
            }
            m_DBConnector.ExecuteNonQuery(sql, conditionParams);
        }

        public int Users_UpdateUser(int iUserID, string sPassword, string eEmail, string sFirstName, string sLastName, string sCompany,
            string sDiallingCode, string sPhoneNumber, string sExtension, string sCountry, string sCustomerID, string sValidationCode, string sAppID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            // A null or empty sPassword leaves the stored password alone: @password is never added
            // and the SQL fragment at the final UPDATE is left out.
            bool resetPassword = !(sPassword.IsNullOrEmpty());
            conditionParams.Add("@email", eEmail);
            conditionParams.Add("@userId", iUserID);
            if (resetPassword)
            {
                conditionParams.Add("@password", sPassword);
            }
            conditionParams.Add("@firstName", sFirstName);
            conditionParams.Add("@lastName", sLastName);
            conditionParams.Add("@company", sCompany);
            conditionParams.Add("@diallingCode", sDiallingCode);
            conditionParams.Add("@phoneNumber", sPhoneNumber);
            conditionParams.Add("@extension", sExtension);
            conditionParams.Add("@country", sCountry);
            conditionParams.Add("@CustomerID", sCustomerID);
            conditionParams.Add("@licence", sValidationCode);
            conditionParams.Add("@appID", sAppID);
            string sql = null;


            // Three cases for sCustomerID: non-empty upserts the domain row for this app, ""
            // deletes it for this app only, and null leaves it untouched.
            if (!String.IsNullOrEmpty(sCustomerID))
            {
                sql += @"with upsert as 
(update userdomainrelationship 
set domain_code=@CustomerID 
where user_id=@userId and app_id=@appID returning *)
insert into userdomainrelationship(user_id,domain_code,app_id) select @userId,@CustomerID,@appID where not exists(select * from upsert);";
            }
            else if (sCustomerID == "")
            {
                sql += "delete from userdomainrelationship where user_id=@userID and app_id=@appID;";
            }
            // A non-null sValidationCode replaces sql with = rather than appending. Any upsert or
            // delete built above is dropped: the licence is set, license_type becomes 0 and the
            // app's domain row is deleted. With sCustomerID "C1" and a code, no "C1" row is kept.
            if (sValidationCode != null)
            {
                sql = @"UPDATE users set license = @licence,license_type = 0 where user_id = @userId;delete from userdomainrelationship where user_id=@userId and app_id=@appID;";
            }
            // The user UPDATE is always appended last, and its returning clause supplies the
            // result. It always sets login to eEmail and clears reset_password, whichever branches
            // ran.
            return m_DBConnector.ExecuteSQL_to<int>(sql + @"UPDATE users set
login=@email," + (resetPassword ? "password =md5(@password), " : "") + @"reset_password=null,
first_name=@firstName, last_name=@lastName, company=@company,
dialling_code=@diallingCode, telephone_number=@phoneNumber, extension=@extension, country=@country
where user_id=@userId returning user_id", conditionParams);
        }

        public int Users_UpdateUser(int iUserID, string sFirstName)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@firstName", sFirstName);
            // Changes only first_name and returns user_id from the returning clause.
            return m_DBConnector.ExecuteSQL_to<int>(@"UPDATE users set first_name=@firstName where user_id=@userId returning user_id", conditionParams);
        }

        public int Users_UpdateUserGUID(int iUserID, string sGUID)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@guid", sGUID);
            // Writes only the guid column for the given user.
            return m_DBConnector.ExecuteSQL_to<int>(@"UPDATE users set guid=@guid where user_id=@userId returning user_id", conditionParams);
        }

        public void Users_UpdateUser(int iUserID, string sEmail, int iRights)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@email", sEmail);
            conditionParams.Add("@rights", iRights);
            // Sets login and rights together and leaves password and status alone.
            m_DBConnector.ExecuteNonQuery(@"UPDATE users set login=@email,
user_rights=@rights where user_id=@userId", conditionParams);
        }

        public void Users_UpdateUserPassword(int iUserID, string sPassword)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@password", sPassword);
            // Stores md5 of the plain text, like the other password writes in this file apart from
            // UpdateWebAdminUser's pre-encrypted path.
            m_DBConnector.ExecuteNonQuery(@"UPDATE users set password=md5(@password) where user_id=@userId", conditionParams);
        }

        public void Users_UpdateUserLogin(int iUserID, string sLogin)
        {
            Dictionary<string, object> conditionParams = new Dictionary<string, object>();
            conditionParams.Add("@userId", iUserID);
            conditionParams.Add("@login", sLogin);
            // Changes login only; the stored password hash is left unchanged.
            m_DBConnector.ExecuteNonQuery(@"UPDATE users set login=@login where user_id=@userId", conditionParams);
        }

        public int Users_GetNumUsers()
        {
            // Counts every users row, whatever status_id or account_type it has.
            return m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(user_id) FROM users", null);
        }


        #endregion User Methods

    }
}
