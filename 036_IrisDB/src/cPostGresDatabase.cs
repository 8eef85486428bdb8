/*
 * Reads and writes user accounts and their login sessions in PostgreSQL, as one part of a partial
 * class. Every method puts its values in a parameter dictionary and hands SQL to the shared
 * m_DBConnector. Login queries require status_id 1, while deletion sets status_id 2, which most
 * listing queries exclude. Passwords are hashed and compared with md5 inside the SQL itself, never
 * in C#. Session rows in UserSessions are keyed by user and app ID: a login upserts a row,
 * heartbeats stamp it with UTC time, and a logout deletes it. Login lookups join users to domain,
 * license, blacklist and whitelist tables, so one query returns everything a sign-in check reads.
 */
using Npgsql;
using NpgsqlTypes;
using IXVELIO.DataTypeHandle;
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using DatabaseCOM;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        #region Users

        /// <summary>
        /// Get details of user which was last inserted based on user id
        /// note: use only just after calling Users_InsertUserIfNotExists()
        /// </summary>
        /// <returns>user details in DataRow</returns>
        public DataRow Users_GetLastUserByID()
        {
            // Returns the row with the highest user_id at the moment of the query, whoever
            // inserted it. It only matches the caller's own insert if no other insert has happened
            // in between.
            return m_DBConnector.ExecuteSQL_to_DataRow("SELECT * FROM users ORDER BY user_id DESC LIMIT 1", null);
        }

        /// <summary>
        /// Inserts user and returns created user ID
        /// If user already exists ID is not created and returned user id is -1
        /// </summary>
        /// <returns>user ID in integer</returns>
        public int Users_InsertUserIfNotExists(int iStatusID, int iGroupID, string sName, string sLogin, string sPassword, int iRights, int iCreatorID, bool bSuperUser = false)
        {
            // Users_UserExists runs as its own query before the insert. A login created by another
            // caller between the two statements is therefore not caught here.
            if (Users_UserExists(sLogin))
            {
                // The value -1 tells callers that nothing was inserted, because real IDs come from
                // the RETURNING clause below.
                return -1;
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add("@statusId", iStatusID);
            parameters.Add("@superUser", bSuperUser);
            parameters.Add("@groupID", iGroupID);
            parameters.Add("@name", sName);
            parameters.Add("@login", sLogin);
            // The plain password is sent as a parameter and hashed by PostgreSQL's md5() in the
            // INSERT. The stored column therefore holds md5 hex text, which the login queries
            // compare against md5 of the supplied password.
            parameters.Add("@password", sPassword);
            parameters.Add("@rights", iRights);
            parameters.Add("@creator", iCreatorID);
            // RETURNING user_id makes the INSERT produce the new key, which ExecuteSQL_to<int>
            // reads back as the method's result.
            return m_DBConnector.ExecuteSQL_to<int>(
                @"INSERT INTO users (super_user, status_id, group_id, name, login, password, user_rights, creator_id) VALUES
                (@superUser, @statusId, @groupID, @name, @login, md5(@password), @rights, @creator) returning user_id", parameters);
        }

        /// <summary>
        /// Same as the overload above except that creator_id is not written. Rows inserted here get
        /// whatever default the column has.
        /// </summary>
        public int Users_InsertUserIfNotExists(int iStatusID, int iGroupID, string sName, string sLogin, string sPassword, int iRights, bool bSuperUser = false)
        {
            if (Users_UserExists(sLogin))
            {
                return -1;
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add("@statusId", iStatusID);
            parameters.Add("@superUser", bSuperUser);
            parameters.Add("@groupID", iGroupID);
            parameters.Add("@name", sName);
            parameters.Add("@login", sLogin);
            parameters.Add("@password", sPassword);
            parameters.Add("@rights", iRights);
            return m_DBConnector.ExecuteSQL_to<int>(
                @"INSERT INTO users (super_user, status_id, group_id, name, login, password, user_rights) VALUES
                (@superUser, @statusId, @groupID, @name, @login, md5(@password), @rights) returning user_id", parameters);
        }

        /// <summary>
        ///  adds a user
        /// </summary>
        /// <returns>user ID in integer</returns>
        public int Users_InsertUser(int iStatusID, int iGroupID, string sName, string sLogin, string sPassword, int iRights, bool bSuperUser = false)
        {
            // Unconditional insert with no existence check. A duplicate login is only rejected if
            // the database has a constraint on it.
            var parameters = new Dictionary<string, object>();
            parameters.Add("@statusId", iStatusID);
            parameters.Add("@superUser", bSuperUser);
            parameters.Add("@groupID", iGroupID);
            parameters.Add("@name", sName);
            parameters.Add("@login", sLogin);
            parameters.Add("@password", sPassword);
            parameters.Add("@rights", iRights);
            return m_DBConnector.ExecuteSQL_to<int>(
                @"INSERT INTO users (super_user, status_id, group_id, name, login, password, user_rights) VALUES
            (@superUser, @statusId, @groupID, @name, @login, md5(@password), @rights) returning user_id", parameters);
        }

        /// <summary>
        /// The row is matched on login with exact, case-sensitive equality, so sEmail must be
        /// spelled exactly as stored. The int result is whatever the connector reports for an
        /// UPDATE with no RETURNING clause.
        /// </summary>
        public int Users_UpdateLicense(string sEmail, string sLicense, int iLicenseType)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@email", sEmail);
            parameters.Add("@license", sLicense);
            parameters.Add("@licenseType", iLicenseType);
            return m_DBConnector.ExecuteSQL_to<int>(
            @"update users set license=@license,license_type=@licenseType
            where login=@email", parameters);
        }

        public int Users_InsertUser(int iStatusID, int iGroupID, string sName, string sLogin, string sPassword, int iRights, string sLicense, int iLicenseType, bool bSuperUser = false)
        {
            try
            {
                // The insert and the license update both run through the same m_DBConnector
                // between BeginTransaction and Commit. This keeps a user from being left without
                // the license fields if the second statement fails.
                this.m_DBConnector.BeginTransaction();
                int res = this.Users_InsertUser(iStatusID, iGroupID, sName, sLogin, sPassword, iRights, bSuperUser);
                // Uses sLogin as the email key, which matches the login just inserted by the call
                // above.
                this.Users_UpdateLicense(sLogin, sLicense, iLicenseType);
                this.m_DBConnector.Commit();
                return res;
            }
            catch (Exception)
            {
                // On any exception the transaction is rolled back and the original exception is
                // rethrown unchanged, so callers still see the failure.
                this.m_DBConnector.Rollback();
                throw;
            }
        }

        public int Users_InsertUser(int iStatusID, int iGroupID, string sName, string sLogin,
          string sPassword, int iRights, string sFirstName, string sLastName, string sCompany, string sDiallingCode,
          string sPhoneNumber, string sExtension, string sCountry, string sLicense, int iLicenseType, int iAccountType, string sGUID = null, bool bUseGUIDColumn = false)
        {
            // @guid is always added, even when it is null or the GUID column is not used. Only the
            // SQL chosen below decides whether the value is written.
            var parameters = new Dictionary<string, object>();
            parameters.Add("@statusId", iStatusID);
            parameters.Add("@groupID", iGroupID);
            parameters.Add("@name", sName);
            parameters.Add("@login", sLogin);
            parameters.Add("@password", sPassword);
            parameters.Add("@rights", iRights);
            parameters.Add("@firstName", sFirstName);
            parameters.Add("@lastName", sLastName);
            parameters.Add("@company", sCompany);
            parameters.Add("@diallingCode", sDiallingCode);
            parameters.Add("@phoneNumber", sPhoneNumber);
            parameters.Add("@extension", sExtension);
            parameters.Add("@country", sCountry);
            parameters.Add("@licenseType", iLicenseType);
            parameters.Add("@license", sLicense);
            parameters.Add("@accountType", iAccountType);
            parameters.Add("@guid", sGUID);

            // Selects between two INSERT statements that differ only in the guid column. With
            // bUseGUIDColumn false, sGUID is ignored.
            if (bUseGUIDColumn)
            {
                return m_DBConnector.ExecuteSQL_to<int>(
                @"INSERT INTO users (status_id, group_id, name, login, password, user_rights,
first_name,last_name,company,dialling_code,telephone_number,extension,country,license_type,license,account_type,guid) VALUES
            (@statusId, @groupID, @name, @login, md5(@password), @rights,
@firstName,@lastName,@company,@diallingCode,@phoneNumber,@extension,@country,@licenseType,@license,@accountType,@guid) returning user_id", parameters);
            }
            else
            {
                return m_DBConnector.ExecuteSQL_to<int>(
                @"INSERT INTO users (status_id, group_id, name, login, password, user_rights,
first_name,last_name,company,dialling_code,telephone_number,extension,country,license_type,license,account_type) VALUES
            (@statusId, @groupID, @name, @login, md5(@password), @rights,
@firstName,@lastName,@company,@diallingCode,@phoneNumber,@extension,@country,@licenseType,@license,@accountType) returning user_id", parameters);
            }
        }

        /// <summary>
        /// Marks users as deleted based on user ids
        /// </summary>
        /// <param name="usersToDelete">List of user IDs needed to delete in User table</param>
        public void Users_DeleteUser(List<int> usersToDelete)
        {
            // A null or empty list does nothing, which also avoids building an empty IN list.
            if (usersToDelete != null && usersToDelete.Count > 0)
            {
                var parameters = new Dictionary<string, object>();
                StringBuilder idsToDelete = new StringBuilder("(");

                // Builds a comma-separated list from the integer IDs. For example, [3, 5, 8] gives
                // "(3,5,8)", and a single ID 7 gives "(7)".
                for (int i = 0; i < usersToDelete.Count; i++)
                {
                    idsToDelete.Append(usersToDelete[i].ToString());
                    if (i < usersToDelete.Count - 1)
                    {
                        idsToDelete.Append(",");
                    }
                }
                idsToDelete.Append(")");

                // Deletion is a soft delete that sets status_id to 2. The rows remain, and queries
                // filtering on status_id != 2 or status_id = 1 stop returning them.
                this.m_DBConnector.ExecuteNonQuery("update users set status_id=2 where user_id in " + idsToDelete, parameters);
            }
        }

        /// <summary>
        /// Get details of user based on user id
        /// </summary>
        /// <param name="iUserID"></param>
        /// <returns>user details in DataRow</returns>
        public DataRow Users_GetUserByID(int iUserID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iUserID);
            // Returns the full users row, including deleted users, since there is no status
            // filter.
            return m_DBConnector.ExecuteSQL_to_DataRow("select * from users where user_id=@userID", parameters);
        }


        /// <summary>
        /// Get list of users in group based on group id
        /// </summary>
        /// <returns>list of users in the group</returns>
        public DataTable Users_GetUsersInGroup(int iGroupID)
        {

            var parameters = new Dictionary<string, object>();
            parameters.Add("@groupID", iGroupID);
            // Returns all statuses in the group, ordered by name.
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from users where group_id=@groupID order by name", parameters);
        }

        /// <summary>
        /// Get list of users of a specific organisation
        /// </summary>
        /// <returns>list of users of an organisation</returns>
        public DataTable Users_GetUsersInOrganisation(int iOrganisationID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@organisationID", iOrganisationID);
            // Walks from organisation to its groups to their users with inner joins, so users
            // whose group has no matching organisation row are not returned.
            return m_DBConnector.ExecuteSQL_to_DataTable(
                @"select users.* from organisations
inner join groups
on groups.organisation_id = organisations.organisation_id
inner join users
on users.group_id = groups.group_id
where organisations.organisation_id=@organisationID order by name",
            parameters);
        }

        /// <summary>
        /// Get a list of users
        /// </summary>
        /// <returns>list of users in user_rights,user_id,login,first_name,last_name</returns>
        public DataTable Users_GetUsers()
        {
            // Lists every user that is not soft-deleted, with only the columns needed for a
            // picker, sorted by login.
            return m_DBConnector.ExecuteSQL_to_DataTable("select user_rights,user_id,login,first_name,last_name from users where status_id != 2 order by login", null);
        }

        public DataTable Users_GetAllUsers()
        {
            // Unlike Users_GetUsers, this includes soft-deleted users and every column.
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from users order by name", null);
        }

        /// <summary>
        /// Get a list of users excluding a particular user
        /// </summary>
        /// <returns>list of users in user_id,login,user_rights</returns>
        public DataTable Users_GetUsersExcept(int iuserID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iuserID);
            // Both the excluded ID and soft-deleted users are filtered out.
            return m_DBConnector.ExecuteSQL_to_DataTable("select user_rights,user_id,login from users where user_id != @userID and status_id != 2 order by login", parameters);
        }

        public DataTable Users_GetCreators(int iuserID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iuserID);

            // Returns the user itself plus every non-deleted user whose creator_id is that user.
            // The computed creator column is 0 for the user itself and 1 for the others, so
            // ordering by it puts the user first and then the created users by login.
            return m_DBConnector.ExecuteSQL_to_DataTable(
                        @"select allUsers.user_id,
case when allUsers.user_id=@userID then 0 else 1 end as creator,
allUsers.login,allUsers.user_rights from users as allUsers
left join users on allUsers.creator_id=users.user_id
where allUsers.status_id != 2 and (allUsers.creator_id=@userID or allUsers.user_id=@userID)
order by creator,allUsers.login", parameters);
        }



        public DataRow Users_GetUserByLogin(string sLogin, string sPassword)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@login", sLogin);
            parameters.Add("@password", sPassword);

            // The login compare is case-insensitive but not trimmed. Either the main password or
            // the reset password is accepted, and only status_id 1 rows qualify.
            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(
            @"select user_id,login,
first_name,last_name,
company,
dialling_code,telephone_number,extension,
country
from users where lower(login)=lower(@login) and (password=md5(@password) or reset_password=md5(@password)) and status_id = 1", parameters);
            // Returns the first matching row, or null when nothing matches.
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                return dataTable.Rows[0];
            }
            return null;
        }

        public DataTable Users_GetLocalUserDetailsByLogin(string sLogin, string sPassword, string sAppID, bool bUsernameAuthenticated = false, bool bLocalAccountsOnly = true)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@login", sLogin);
            parameters.Add("@password", sPassword);
            parameters.Add("@appID", sAppID);
            // The parameter named @accountTypeAD carries ACCOUNTTYPE.IRIS here. It only takes
            // effect when bLocalAccountsOnly appends the account_type filter.
            parameters.Add("@accountTypeAD", (int)(ACCOUNTTYPE.IRIS));
            // When bUsernameAuthenticated is true, the OR @noPasswordRequired term makes the
            // password check pass for any password. In that case loginResult can be 0.
            parameters.Add("@noPasswordRequired", bUsernameAuthenticated);

            // The inner subquery finds matching user IDs with a trimmed, case-insensitive login.
            // The outer joins then add the domain, domain license, blacklist and whitelist data.
            // loginResult is 1 for the main password, 2 for the reset password and 0 otherwise,
            // checked in that order. Because the joins are left joins, a user linked to several
            // domains for the app yields one row per domain, which is why a DataTable is returned.
            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(
            @"select users.user_id,login,users.license,license_type,
first_name,last_name,
company,
dialling_code,telephone_number,extension,
country,
case
when password=md5(@password) then 1
when reset_password=md5(@password) then 2
else 0
end as loginResult,
domainlicenses.license as domainlicense,
userdomainrelationship.domain_code,
case
when deactivatedcodes.email is not null then 1
else 0
end as blacklisted,
case
when users_whitelist.email is not null then 1
else 0
end as whitelisted,
(select value1 from irissystem where type='EnableWhiteList' limit 1) as whitelist_enabled,
users.account_type,
excluded_from_mfa
from
(
select user_id from users
where trim(lower(login))=trim(lower(@login)) and (password=md5(@password) or reset_password=md5(@password) or @noPasswordRequired) and status_id = 1 " + (bLocalAccountsOnly ? "and account_type=@accountTypeAD " : "") + @"
) as a
inner join users
on a.user_id=users.user_id
left join userdomainrelationship
on userdomainrelationship.user_id=users.user_id and 
(userdomainrelationship.app_id=@appID)
left join domainlicenses
on domainlicenses.domain_code=userdomainrelationship.domain_code
left join deactivatedcodes
on trim(lower(users.login))=trim(lower(deactivatedcodes.email)) and domainlicenses.domain_code=deactivatedcodes.domain_code
left join users_whitelist
on trim(lower(users.login))=trim(lower(users_whitelist.email))", parameters);

            // Returns null instead of an empty table, so callers must test for null rather than
            // Rows.Count.
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                return dataTable;
            }

            return null;
        }

        public bool UpdateADUserToLocalType(int iID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iID);
            parameters.Add("@accountTypeAD", (int)(ACCOUNTTYPE.ACTIVEDIRECTORY));
            parameters.Add("@accountTypeLocal", (int)(ACCOUNTTYPE.IRIS));

            // Changes only users currently of the AD type, so calling it for a local user changes
            // nothing and returns false.
            var result = $"UPDATE users " +
                $"SET account_type=@accountTypeLocal " +
                $"WHERE user_id=@userID AND account_type=@accountTypeAD";
            var nAffected = m_DBConnector.ExecuteSQL_to<int>(result, parameters);

            // True when the connector's integer result for the UPDATE is positive.
            return nAffected > 0;
        }
        public bool UpdateLocalUserToADType(int iID, string sGUID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iID);
            parameters.Add("@accountTypeAD", (int)(ACCOUNTTYPE.ACTIVEDIRECTORY));
            parameters.Add("@accountTypeLocal", (int)(ACCOUNTTYPE.IRIS));
            parameters.Add("@guid", sGUID);
            // The guid column is only added to the SET list when a GUID is supplied. With a null
            // sGUID, any stored GUID is kept.
            string guidParam = null;
            if (sGUID != null)
                guidParam = ",guid=@guid";

            StringBuilder strBuilderQuery = new StringBuilder();
            strBuilderQuery.Append("UPDATE users SET account_type=@accountTypeAD");
            if (!String.IsNullOrEmpty(guidParam))
                strBuilderQuery.Append(guidParam);
            // The account_type condition means a user already of the AD type is not touched, and
            // the method returns false.
            strBuilderQuery.Append(" WHERE user_id=@userID AND account_type=@accountTypeLocal");
            var result = strBuilderQuery.ToString();
            var nAffected = m_DBConnector.ExecuteSQL_to<int>(result, parameters);

            return nAffected > 0;
        }

        public DataRow Users_GetADUserDetailsByLogin(string sLogin, string sAppID, string sGUID, bool bADAccountsOnly = true)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@login", sLogin);
            parameters.Add("@appID", sAppID);
            parameters.Add("@guid", sGUID);
            parameters.Add("@accountTypeAD", (int)(ACCOUNTTYPE.ACTIVEDIRECTORY));

            DataTable dataTable = null;

            // A user is matched by trimmed, case-insensitive login, or by GUID when a non-null
            // stored GUID equals the supplied one. LIMIT 1 keeps a single user even if login and
            // GUID match different rows. loginResult is fixed at 1 because no password is checked.
            // domain_code comes from domainlicenses, so it is null when the user has a domain link
            // with no license row.
            dataTable = m_DBConnector.ExecuteSQL_to_DataTable(
 @"select users.user_id,login,users.license,license_type,
first_name,last_name,
company,
dialling_code,telephone_number,extension,
country,
1 as loginResult,
domainlicenses.license as domainlicense,
domainlicenses.domain_code,
case
when deactivatedcodes.email is not null then 1
else 0
end as blacklisted,
case
when users_whitelist.email is not null then 1
else 0
end as whitelisted,
users.account_type,
users.excluded_from_mfa,
(select value1 from irissystem where type='EnableWhiteList' limit 1) as whitelist_enabled,
users.guid
from
(
select user_id from users
where (trim(lower(login))=trim(lower(@login)) or (trim(lower(guid))=trim(lower(@guid)) and guid is not null)) and status_id = 1 " + (bADAccountsOnly ? "and account_type=@accountTypeAD " : "") + @"
limit 1
) as a
inner join users
on a.user_id=users.user_id
left join userdomainrelationship
on userdomainrelationship.user_id=users.user_id and 
(userdomainrelationship.app_id=@appID)
left join domainlicenses
on domainlicenses.domain_code=userdomainrelationship.domain_code
left join deactivatedcodes
on trim(lower(users.login))=trim(lower(deactivatedcodes.email)) and domainlicenses.domain_code=deactivatedcodes.domain_code
left join users_whitelist
on trim(lower(users.login))=trim(lower(users_whitelist.email))
", parameters);

            // The left joins can still yield several rows for one user; only the first is
            // returned, or null when none match.
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                return dataTable.Rows[0];
            }

            return null;
        }

        public DataRow Users_GetUserByEmail(string sLogin)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@login", sLogin);

            // There is no status filter, so soft-deleted users are found too. status_id is
            // returned so callers can tell them apart.
            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(@"select status_id,user_id,login from users where trim(lower(login))=trim(lower(@login))", parameters);
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                return dataTable.Rows[0];
            }
            return null;
        }

        public DataRow Users_GetIrisUserByEmail(string sLogin)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@login", sLogin);

            // The inner join with groups means a user whose group_id has no groups row is not
            // found. Soft-deleted users are excluded.
            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(@"select user_id,login,
user_rights,first_name,last_name,
groups.group_id,
groups.group_rights,
groups.name
from users 
inner join groups
on users.group_id=groups.group_id
where trim(lower(login))=trim(lower(@login))
and users.status_id != 2
", parameters);
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                return dataTable.Rows[0];
            }
            return null;
        }

        public void Users_SetLoginComputerNameAndAWSInstanceID(int iUserID, string sComputerName, string loggedInAWSInstanceID = null)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userId", iUserID);
            parameters.Add("@computerName", sComputerName);
            // Records the computer name on every session row of the user, across all app IDs.
            m_DBConnector.ExecuteNonQuery("UPDATE UserSessions set logged_in_computer_name=@computerName where user_id=@userId", parameters);

            try
            {
                // Checks information_schema for the logged_in_aws_instance_id column before
                // writing it. The second update only runs when the column is reported.
                int columnCount = m_DBConnector.ExecuteSQL_to<int>(
                                 "select count(1) from information_schema.columns where table_name = 'users' " +
                                 "and table_schema = 'public' and column_name = 'logged_in_aws_instance_id'", null);
                if (columnCount > 0)
                {
                    parameters = new Dictionary<string, object>();
                    // A fresh dictionary is used, so only the user ID and instance ID are bound
                    // for the second update.
                    parameters.Add("userId", iUserID);
                    //Set logged in AWS instance id
                    parameters.Add("@loggedInAWSInstanceID", loggedInAWSInstanceID);

                    // A null loggedInAWSInstanceID clears the stored value for all of the user's
                    // sessions.
                    m_DBConnector.ExecuteNonQuery("UPDATE UserSessions set logged_in_aws_instance_id=@loggedInAWSInstanceID where user_id=@userId", parameters);
                }
            }
            catch (Exception) { }

        }

        public void Users_SendHeartBeat(int iUserID, string sAppID)
        {
            var parameters = new Dictionary<string, object>();

            parameters.Add("@userId", iUserID);
            parameters.Add("@appID", sAppID);
            // Stamps the session for this user and app with the current UTC time, the value the
            // time-interval queries compare against. If no session row exists, nothing is created.
            m_DBConnector.ExecuteNonQuery("UPDATE UserSessions set heartbeat=now() at time zone 'utc' where user_id=@userId and logged_in_app_id=@appID", parameters);
        }

        public int Users_ResetPassword(string sExePath, string sExecutable, string sIPAddress, string sPort, string sUsername, string sPassword, string sEmail)
        {
            var parameters = new Dictionary<string, object>();

            parameters.Add("@Path", sExePath);
            parameters.Add("@Executable", sExecutable);
            parameters.Add("@IPAddress", sIPAddress);
            parameters.Add("@Port", sPort);
            parameters.Add("@Username", sUsername);
            parameters.Add("@Password", sPassword);
            parameters.Add("@Email", sEmail);

            // All work is done by the database function CallPasswordReset, which receives every
            // argument as a parameter; its integer result is returned as is.
            return m_DBConnector.ExecuteSQL_to<int>(
                    @"select CallPasswordReset(
@Path,@Executable,@IPAddress,@Port,@Username,@Password,@Email)", parameters);
        }

        public void Users_UpdateMainPasswordToResetPassword(int iUserID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userId", iUserID);
            // Copies reset_password into password when one is set, and otherwise rewrites password
            // with its own value. reset_password itself is left unchanged by this statement.
            m_DBConnector.ExecuteNonQuery(
            @"update users set password=
(
select case when users.reset_password is not null
then users.reset_password
else users.password
end
from users
where user_id=@userId
)
where user_id=@userId", parameters);
        }

        public DataTable Users_LoggedInWithinTimeInterval(int iUserID, int iMinutes, int iIrisVersion, string sAppID, bool bExcludCurrentUser = true)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iUserID);
            parameters.Add("@timeInterval", iMinutes);
            parameters.Add("@IrisVersion", iIrisVersion);
            parameters.Add("@appID", sAppID);
            // Subquery a holds the given user's domain codes for the app. Subquery b holds every
            // session joined to its users' domain codes for the same app. Joining them on
            // domain_code yields the sessions of users sharing a domain with the given user. The
            // heartbeat filter keeps sessions seen within the last iMinutes in UTC: iMinutes 5
            // builds the interval '5 MINUTES', so only heartbeats newer than now minus five
            // minutes pass. A user sharing two domains appears twice.
            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(
                @"select user_id, heartbeat,logged_in_version,logged_in_app_id,b.domain_code
from
(
select LoggedInUserDomainRelationShip.domain_code from LoggedInUserDomainRelationShip
where user_id=@userID and LoggedInUserDomainRelationShip.app_id=@appID)
as a
inner join
(
select UserSessions.user_id,UserSessions.heartbeat,domain_code,UserSessions.logged_in_version,UserSessions.logged_in_app_id from UserSessions 
inner join LoggedInUserDomainRelationShip
on LoggedInUserDomainRelationShip.user_id=UserSessions.user_id and LoggedInUserDomainRelationShip.app_id=@appID
) as b
on a.domain_code=b.domain_code
where heartbeat > timezone('UTC', now())-(@timeInterval||' MINUTES')::INTERVAL
 " + (bExcludCurrentUser ? "and user_id != @userID " : "") + @"
and logged_in_version=@IrisVersion and logged_in_app_id=@appID
order by heartbeat desc", parameters);
            return dataTable;
        }

        public DataTable Users_LoggedInWithinTimeInterval(string sCustomerID, int iMinutes, string sAppID, int iVersion)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@customerID", sCustomerID);
            parameters.Add("@timeInterval", iMinutes);
            parameters.Add("@appID", sAppID);
            parameters.Add("@IrisVersion", iVersion);
            // Lists sessions of users linked to the given domain code for this app whose heartbeat
            // is within iMinutes of now in UTC and whose version and app match.
            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(
                @"select users.user_id,UserSessions.heartbeat,domain_code,UserSessions.logged_in_version,UserSessions.logged_in_app_id from users 
inner join UserSessions on UserSessions.user_id=users.user_id
inner join LoggedInUserDomainRelationShip
on LoggedInUserDomainRelationShip.user_id=users.user_id and LoggedInUserDomainRelationShip.app_id=@appID
where LoggedInUserDomainRelationShip.domain_code=@customerID
and UserSessions.heartbeat > timezone('UTC', now())-(@timeInterval||' MINUTES')::INTERVAL
and UserSessions.logged_in_version=@IrisVersion
and UserSessions.logged_in_app_id=@appID
order by heartbeat desc", parameters);
            return dataTable;
        }

        /// <summary>
        /// Update user session to make user logged in or logged out with time and iris version
        /// </summary>
        /// <param name="iUserID">User id</param>
        /// <param name="timeStamp">Time stamp when user logged in, it can be not empty when logged in is false</param>
        /// <param name="bLoggedIn">Status whether user logged in or not</param>
        /// <param name="iIrisVersion">Current iris version</param>
        /// <param name="sAppID">Application id</param>
        public void Users_UpdateLoggedInStatusIfSameSession(int iUserID, DateTime? timeStamp, bool bLoggedIn, int iIrisVersion, string sAppID)
        {
            var parameters = new Dictionary<string, object>();

            parameters.Add("@userId", iUserID);
            parameters.Add("@loggedIn", bLoggedIn);
            parameters.Add("@IrisVersion", iIrisVersion);
            parameters.Add("@appID", sAppID);

            // Stays empty when no timestamp is given, so the UPDATE then matches every session row
            // of the user and app.
            String logged_in_time = "";
            if (timeStamp != null)
            {
                // The timestamp is formatted to whole seconds to match the TO_TIMESTAMP pattern
                // below. A time with a fractional second is compared as its truncated second.
                parameters.Add("@timeStamp", ((DateTime)timeStamp).ToString("MM-dd-yyyy HH:mm:ss"));
                logged_in_time = " AND logged_in_time = TO_TIMESTAMP(@timeStamp, 'MM-dd-yyyy HH24:MI:SS')";
            }

            String query = "";
            if (!bLoggedIn)
            {
                // Logging out deletes the session regardless of timeStamp, which only narrows the
                // update branch.
                query = $@"DELETE FROM UserSessions 
                         WHERE user_id = @userId 
                           AND logged_in_app_id = @appID";
            }
            else
            {
                // Logging in here only updates the version on an existing row; it never creates a
                // session.
                query = $@"UPDATE UserSessions 
                         SET logged_in_version = @IrisVersion 
                         WHERE user_id = @userId 
                           AND logged_in_app_id = @appID" + logged_in_time;
            }

            m_DBConnector.ExecuteNonQuery(query, parameters);
        }

        /// <summary>
        /// Update user session to make user logged in or logged out with time and iris version
        /// </summary>
        /// <param name="iUserID">User id</param>
        /// <param name="bLoggedIn">Status whether user logged in or not</param>
        /// <param name="sTimeStamp">Time stamp when user logged in</param>
        /// <param name="iIrisVersion">Current iris version</param>
        /// <param name="sAppID">Application id</param>
        /// <param name="groupIDs">Group ids stored with the session</param>
        public void Users_UpdateLoggedInStatus(int iUserID, bool bLoggedIn, string sTimeStamp, int iIrisVersion, string sAppID, List<int> groupIDs = null)
        {
            var parameters = new Dictionary<string, object>();

            parameters.Add("@userId", iUserID);
            parameters.Add("@timeStamp", sTimeStamp);
            parameters.Add("@IrisVersion", iIrisVersion);
            parameters.Add("@appID", sAppID);

            // Group IDs become a SQL integer array built from numbered parameters. A null or empty
            // list is stored as NULL::integer[]. For example, [4, 9] produces
            // array[@group0,@group1]::integer[] with @group0 = 4 and @group1 = 9.
            StringBuilder groupIDsStringBuilder = new StringBuilder();

            if (groupIDs == null || groupIDs.Count == 0)
            {
                groupIDsStringBuilder.Append("NULL::integer[]");
            }
            else
            {
                groupIDsStringBuilder.Append("array[");
                for (int i = 0; i < groupIDs.Count; i++)
                {
                    var id = groupIDs[i];
                    var pName = "@group" + i.ToString();
                    if (i > 0)
                    {
                        groupIDsStringBuilder.Append(',');
                    }
                    groupIDsStringBuilder.Append(pName);
                    parameters.Add(pName, id);
                }
                groupIDsStringBuilder.Append("]::integer[]");
            }


            StringBuilder sb = new StringBuilder();

            if (!bLoggedIn)
            {
                // A logout removes the session row for this user and app.
                sb.Append(@"DELETE FROM UserSessions 
                              WHERE user_id = @userId AND logged_in_app_id = @appID");
            }
            else
            {
                // sTimeStamp must already be in MM-dd-yyyy HH24:MI:SS form for to_timestamp to
                // parse it.
                sb.Append(@"
                    INSERT INTO UserSessions (
                        user_id, 
                        logged_in_version, 
                        logged_in_time, 
                        logged_in_app_id, 
                        group_ids, 
                        heartbeat
                    ) 
                    VALUES (
                        @userId, 
                        @IrisVersion, 
                        to_timestamp(@timeStamp, 'MM-dd-yyyy HH24:MI:SS'), 
                        @appID, ");
                sb.Append(groupIDsStringBuilder.ToString());
                // ON CONFLICT on (user_id, logged_in_app_id) needs a unique index or constraint on
                // those columns. A repeated login for the same app then overwrites the version,
                // time, groups and heartbeat instead of adding a second row.
                sb.Append(@", 
                        now() at time zone 'utc'
                    ) 
                    ON CONFLICT (user_id, logged_in_app_id) 
                    DO UPDATE SET 
                        logged_in_version = EXCLUDED.logged_in_version,
                        logged_in_time = EXCLUDED.logged_in_time,
                        group_ids = EXCLUDED.group_ids,
                        heartbeat = now() at time zone 'utc'");
            }

            m_DBConnector.ExecuteNonQuery(sb.ToString(), parameters);
        }

        /// <summary>
        /// Verifies that the current login id is associated with the current session. The login id is a timestamp that is updated each time a user logs in
        /// </summary>
        public bool Users_LoggedInTimeBelongsToCurrentSession(int iUserID, string sAppID, DateTime timeStamp)
        {
            var parameters = new Dictionary<string, object>();

            parameters.Add("@userId", iUserID);
            // Uses the same whole-second format as the writers, so only a login time recorded at
            // that exact second matches. A newer login for the same app replaces logged_in_time,
            // so the check then fails.
            parameters.Add("@timeStamp", timeStamp.ToString("MM-dd-yyyy HH:mm:ss"));
            parameters.Add("@appID", sAppID);

            var logged_in_time = "TO_TIMESTAMP(@timeStamp,'MM-dd-yyyy HH24:MI:SS')";
            bool bExists = (m_DBConnector.ExecuteSQL_to<int>(
                    @"SELECT COUNT(user_id) FROM UserSessions WHERE user_id=@userId and logged_in_app_id=@appID and logged_in_time=" + logged_in_time, parameters) > 0);

            return bExists;
        }

        /// <summary>
        /// Check whether user logged in or not
        /// </summary>
        /// <param name="iUserID">User id</param>
        ///<returns>True if user already logged in else false</returns>
        public bool Users_LoggedIn(int iUserID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("@userId", iUserID);
            // True when the user has a session row for any app ID.
            bool bExists = (m_DBConnector.ExecuteSQL_to<int>(
                    @"SELECT COUNT(users.user_id) FROM users INNER JOIN UserSessions ON UserSessions.user_id = users.user_id WHERE users.user_id = @userId", parameters) > 0);

            return bExists;
        }

        public DataTable Users_GetUserIDs(List<string> userEmails)
        {
            // A null or empty list returns null instead of an empty table.
            if (userEmails == null || userEmails.Count == 0)
            {
                return null;
            }

            var parameters = new Dictionary<string, object>();
            var parameterNames = new List<string>();
            // Each email gets its own numbered parameter. For example, two emails become @email0
            // and @email1, and the IN list reads (@email0,@email1).
            for (int i = 0; i < userEmails.Count; i++)
            {
                var pName = "@email" + i.ToString();
                parameterNames.Add(pName);
                parameters.Add(pName, userEmails[i]);
            }

            string stringList = parameterNames.sJoin(',');

            // Only the stored login is trimmed and lower-cased, so callers must pass emails
            // already trimmed and lower-cased for them to match.
            var sql = "select user_id,login\r\n" +
            $"from users\r\n" +
            $"where trim(lower(users.login)) in (" + stringList + ")";

            var dataTable = m_DBConnector.ExecuteSQL_to_DataTable(sql, parameters);
            return dataTable;
        }

        /// <summary>
        /// The user_id and login of each imported user that exists by login.
        /// </summary>
        public DataTable Users_GetUserIDs(List<UserDetails> users)
        {
            if (users == null)
            {
                return null;
            }

            // Trims and lower-cases each login so it matches the normalised comparison in the
            // overload above. A null Login throws, and an empty list yields null.
            return Users_GetUserIDs(users.Select(x => x.Login.Trim().ToLower()).ToList());
        }

        /// <summary>
        /// Inserts each imported user whose login does not exist yet, in the first group, without
        /// a password.
        /// </summary>
        public void Users_InsertUsersIfNotExists(List<UserDetails> users)
        {
            if (users == null || users.Count == 0)
            {
                return;
            }

            // Each user is a separate INSERT, so the loop stops at the first exception, and users
            // inserted before it are not undone by this method.
            foreach (UserDetails user in users)
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("@statusId", user.StatusID);
                parameters.Add("@name", user.Name);
                parameters.Add("@login", user.Login);
                parameters.Add("@rights", user.UserRights);
                parameters.Add("@firstName", user.FirstName);
                parameters.Add("@lastName", user.LastName);
                parameters.Add("@company", user.Company);
                parameters.Add("@diallingCode", user.DiallingCode);
                parameters.Add("@phoneNumber", user.TelephoneNumber);
                parameters.Add("@extension", user.Extension);
                parameters.Add("@country", user.Country);
                parameters.Add("@licenseType", user.LicenseType);
                parameters.Add("@license", user.License);
                // INSERT ... SELECT ... WHERE NOT EXISTS skips any login that already exists,
                // ignoring case and surrounding spaces. group_id is the lowest group_id in groups,
                // which is null when groups is empty.
                m_DBConnector.ExecuteNonQuery(
                @"INSERT INTO users (status_id, group_id, name, login, user_rights,
first_name,last_name,company,dialling_code,telephone_number,extension,country,license_type,license)
            SELECT @statusId, (select min(group_id) from groups), @name, @login, @rights,
@firstName,@lastName,@company,@diallingCode,@phoneNumber,@extension,@country,@licenseType,@license
            WHERE NOT EXISTS (SELECT 1 FROM users WHERE trim(lower(login)) = trim(lower(@login)))", parameters);
            }
        }
        #endregion

    }
}
