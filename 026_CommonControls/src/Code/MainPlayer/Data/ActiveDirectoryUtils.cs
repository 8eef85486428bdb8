/*
 * Authenticates a user against Active Directory and turns the outcome into a login result. Login
 * takes the user's groups and details from one of three sources: a direct directory query, the
 * API, or groups and user details supplied by the client. It then maps those groups to group rows
 * in the database and finds, converts, creates or updates the matching user row. Finally it picks
 * domain licenses, by group when any match and otherwise server-wide, and validates them. Other
 * helpers convert a directory attribute string into a rights bit mask, filter groups by type bits,
 * and report whether Active Directory is licensed and enabled.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using Newtonsoft.Json;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser;
using System.Security.Policy;
using IrisLicenseGenerator;
using System.Data;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.API;
using IrisDB;
using IXVELIO;
using IXVELIO.Util;
using IXVELIO.ProgramPattern;
using Npgsql;
using static IXVELIO.Util.ActiveDirectory;
using static CommonControls.Code.MainPlayer.Data.Annotations;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Holds no state; every member is static, so the helpers can be called independently and in
    /// any order.
    /// </summary>
    public class ActiveDirectoryUtils
    {
        /// <summary>
        /// Builds a bit mask from comma-separated "Name=value" pairs: each name that parses as an
        /// eUserRights member sets bit 2^(enum value). The part after '=' is never read. For
        /// example, if "A=1, B=0" has A parse to 3 and B to 0, the result is 8 | 1 = 9. A pair
        /// without exactly one '=' is skipped, and so is an unknown name. Null or empty input gives
        /// 0, and a duplicate name sets the same bit again with no effect.
        /// </summary>
        private static int ParsePermission(string sPermissions)
        {
            int rights = 0;
            if (!String.IsNullOrEmpty(sPermissions))
            {
                string[] splitPermissions = sPermissions.Split(',');
                if (splitPermissions != null)
                {
                    for (int i = 0; i < splitPermissions.Length; i++)
                    {
                        string[] nameAndValue = splitPermissions[i].Split('=');
                        if (nameAndValue.Length == 2)
                        {
                            try
                            {
                                // Enum.Parse is case-sensitive here and also accepts a numeric
                                // string, so "3=x" selects enum value 3; an unmatched name throws
                                // ArgumentException, which is swallowed.
                                eUserRights userRights = (eUserRights)Enum.Parse(typeof(eUserRights), nameAndValue[0].Trim());
                                // For the small enum values this is 1 << value; OR-ing keeps bits
                                // already set by earlier pairs.
                                rights = rights | (int)Math.Pow(2, (int)userRights);
                            }
                            catch (ArgumentException) { }
                        }
                    }
                }
            }
            return rights;
        }

        

        /// <summary>
        /// Issues one database query for all the group GUIDs. Each returned row whose GUID is also
        /// in the input becomes a Group that takes its ID and rights from the database and its name
        /// from the directory details. A group with no database row is dropped, so the output can
        /// be shorter than the input. A null table gives an empty list.
        /// </summary>
        private static List<Group> GetGroupDetailsFromActiveDirectory(List<GroupDetails> sGroups, CommonControls.Code.MainPlayer.Database.cPostGresDatabase db)
        {
            List<Group> groups = new List<Group>();
            List<string> sGUIDs = sGroups.Select(x => x.GUID).ToList();
            DataTable groupsTable = db.Groups_GetActiveDirectoryGroup(sGUIDs);
            if (groupsTable != null)
            {
                foreach (DataRow row in groupsTable.Rows)
                {
                    int iGroupID = Convert.ToInt32(row["group_id"]);
                    int iGroupRights = Convert.ToInt32(row["group_rights"]);
                    string sGUID = row["GUID"].ToString();
                    if (sGUID == null)
                    {
                        continue;
                    }

                    // The match is exact string equality, so the GUID text from the directory and
                    // from the database must use the same format; with duplicate input GUIDs the
                    // first one wins.
                    GroupDetails sGroupDetail = sGroups.Find(x => x.GUID == sGUID);
                    if (sGroupDetail != null)
                    {
                        Group g = new Group();
                        g.ID = iGroupID;
                        g.GroupRights = iGroupRights;
                        g.Name = sGroupDetail.GroupName;
                        g.GUID = sGUID;
                        groups.Add(g);
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Produces a Group with only Name and GUID filled in, leaving ID and rights at their
        /// defaults. It returns null when the entry, its objectGUID or its name is missing, or when
        /// the conversion throws.
        /// </summary>
        private static Group GetGroupDetailsFromActiveDirectory(DirectoryEntry group)
        {
            if (group == null)
            {
                return null;
            }

            object groupGUID = GetDirectoryEntryProperty(group, "objectGUID");
            //GUID is not available.
            if (groupGUID == null)
            {
                return null;
            }
            try
            {
                // objectGUID is read as a byte array; new Guid(byte[]) throws unless it has
                // exactly 16 bytes, and the catch below turns that into a null result.
                byte[] arr1 = (byte[])groupGUID;
                Guid guid = new Guid(arr1);
                // The default Guid format is lowercase, hyphenated hex, which is the form compared
                // against database GUIDs elsewhere.
                string guidAsString = guid.ToString();
                object name = GetDirectoryEntryProperty(group, "name");
                string nameOfGroup = "";
                if (name != null)
                {
                    nameOfGroup = name.ToString();
                }
                else
                {
                    return null;
                }

                Group returnGroup = new Group();
                returnGroup.Name = nameOfGroup;
                returnGroup.GUID = guidAsString;

                return returnGroup;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Same as the DirectoryEntry overload but reads the typed properties of a GroupPrincipal;
        /// it returns null when the GUID or the name is missing.
        /// </summary>
        private static Group GetGroupDetailsFromActiveDirectory(GroupPrincipal group)
        {
            if (group == null)
            {
                return null;
            }

            // GroupPrincipal.Guid is a nullable Guid, so this check catches principals that have
            // no GUID loaded.
            if (group.Guid == null)
            {
                //GUID is not available.
                return null;
            }
            try
            {
                string guidAsString = group.Guid.ToString();
                object name = group.Name;
                string nameOfGroup = "";

                if (name != null)
                {
                    nameOfGroup = name.ToString();
                }
                else
                {
                    return null;
                }

                Group returnGroup = new Group();
                returnGroup.Name = nameOfGroup;
                returnGroup.GUID = guidAsString;

                return returnGroup;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Reads group rights from the directory's "info" attribute. A missing entry, attribute or
        /// value gives 0 rights rather than throwing.
        /// </summary>
        private static int ParseGroupPermission(DirectoryEntry group)
        {
            // The null-conditional access avoids touching Properties on a null entry; the combined
            // check below then covers both a null group and a missing attribute.
            PropertyValueCollection permissions = group?.Properties["info"];
            if (group == null || permissions == null || permissions.Value == null)
            {
                return 0;
            }
            string sPermissions = permissions.Value.ToString();
            return ParsePermission(sPermissions);
        }

        /// <summary>
        /// Same as the group version, but user rights come from the "description" attribute.
        /// </summary>
        private static int ParseUserPermission(DirectoryEntry user)
        {
            PropertyValueCollection permissions = user?.Properties["description"];
            if (user == null || permissions == null || permissions.Value == null)
            {
                return 0;
            }
            string sPermissions = permissions.Value.ToString();
            return ParsePermission(sPermissions);
        }

        /// <summary>
        /// Keeps a group only when its groupType has at least one of the global, local or universal
        /// bits set and does not have the builtin-local bit. For example, a type with the global
        /// bit and no builtin bit passes; a local type that also has the builtin bit is removed. A
        /// null list gives an empty list, never null.
        /// </summary>
        private static List<GroupDetails> FilterValidIrisGroups(List<GroupDetails> groupDetails)
        {
            if (groupDetails != null)
            {
                return groupDetails.Where(x =>
                ((Bitwise.isBitEnable(x.groupType, ADGroupType.ADS_GROUP_TYPE_GLOBAL_GROUP)
                || Bitwise.isBitEnable(x.groupType, ADGroupType.ADS_GROUP_TYPE_LOCAL_GROUP)
                || Bitwise.isBitEnable(x.groupType, ADGroupType.ADS_GROUP_TYPE_UNIVERSAL_GROUP)))
                && !Bitwise.isBitEnable(x.groupType, ADGroupType.ADS_GROUP_TYPE_BUILTIN_LOCAL_GROUP)
                ).ToList();
            }
            return new List<GroupDetails>();
        }

        /// <summary>
        /// Queries the directory for the user's groups and details through GetGroups, then narrows
        /// groupDetails to the accepted group types. Login uses it with logInAsUser set to the
        /// stored query credentials when the username is already authenticated; the result passes
        /// through unchanged when it or its group list is null.
        /// </summary>
        public static GetGroupsByUserResult GetIrisGroupsByUser(Logger logger, string sServerIP, int iPort, bool bUseSSL, string sUsername, string sPassword, bool bCurrentUser = false, LoginCredentials logInAsUser = null)
        {
            GetGroupsByUserResult result = GetGroups(logger, sServerIP, iPort, bUseSSL, sUsername, sPassword, logInAsUser);
            if (result != null && result.groupDetails != null)
            {
                result.groupDetails = FilterValidIrisGroups(result.groupDetails);
            }
            return result;
        }

        /// <summary>
        /// Lists groups from the directory, optionally narrowed by a search filter, a set of object
        /// GUIDs and a size limit, and applies the same group-type filter as the per-user query.
        /// </summary>
        public static GetGroupsResult GetAllIrisGroupsByUser(string sServerIP, int iPort, bool bUseSSL, string sUsername, string sPassword, string searchFilter = null, List<string> objectGUIDs = null, int iSizeLimit = 0)
        {
            GetGroupsResult result = GetAllGroups(sServerIP, iPort, bUseSSL, sUsername, sPassword, searchFilter, objectGUIDs, iSizeLimit);
            if (result != null && result.groupDetails != null)
            {
                result.groupDetails = FilterValidIrisGroups(result.groupDetails);
            }
            return result;
        }

        /// <summary>
        /// Sends text to the given logger, or appends it to the shared Log singleton's access file
        /// when no logger is passed; on that path logState is not used. Any exception from logging
        /// is swallowed, so a logging failure cannot change a login result.
        /// </summary>
        private static void LogData(Logger logger, string sLogText, IXVELIO.Util.Logger.LogState logState)
        {
            try
            {
                if(logger == null)
                {
                    Singleton<Log>.Instance.AddAccessToFile(sLogText);
                }
                else
                {
                    logger.Log(sLogText, logState, true, null, CommonControls.resources.Strings.ActiveDirectoryAccess);
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns INVALID_PARAMETERS when the user or IP is null and CANNOT_ACCESS_DB when db is
        /// null. Otherwise it gathers groups and user details, resolves or creates the database
        /// user and validates licenses. The ref outputs are written only on the paths that reach
        /// them, so callers must pre-set them to sensible defaults.
        /// </summary>
        public static ELOGINRESULT Login(
            CommonControls.Code.MainPlayer.Database.cPostGresDatabase db, ClientADGroupsAndUser clientSideADGroupsAndUser, 
            string sServerID, string sIP, int iPort, bool bUseSSL, 
            string sUser, string sPassword, string sLicAppTypeInString,
            Version productVersion, Version licenseAppVersion, 
            CommonControls.Code.API.API api, bool bAuthenticationOnly,
            ref int iUserID,
            ref DataRow row, 
            ref string sLicense, ref string sDomainCode, ref bool bUsingGroupLicense, 
            ref bool bBlackListed, ref bool bWhiteListed, ref bool bMaxConcurrentUsersReached, 
            ref string sFTPSettings, ref long lFTPMaxFileSize, 
            ref List<Group> ADGroups, 
            ref bool bCurio, ref bool bExcludedFromMFA,
            bool bUsernameAuthenticated = false,
            Logger logger = null
            )
        {
            if (sUser != null && sIP != null)
            {
                if(db == null)
                {
                    LogData(logger, "LDAP Sign in - Cannot access database while attempting to perform LDAP authentication", Logger.LogState.ERROR);
                    return ELOGINRESULT.CANNOT_ACCESS_DB;
                }
                ELOGINRESULT returnValue = ELOGINRESULT.SUCCESS;
                UInt32 iError = 0;
                GetGroupsByUserResult result = null;
                List<GroupDetails> groupDetails;
                UserDetails userDetails;
                // Without client-supplied data, the directory is queried directly when no api is
                // given; otherwise authentication is delegated to the API.
                if(clientSideADGroupsAndUser == null)
                {
                    LogData(logger, "LDAP Sign in - Attempting to authenticate " + sUser + " with LDAP server", Logger.LogState.LOG);
                    if (api == null)
                    {
                        LoginCredentials credential = null;

                        // When the username is already authenticated, stored LDAP query
                        // credentials from the database are passed on as logInAsUser. If they are
                        // missing or blank, the method returns ACTIVE_DIRECTORY_SETTINGS_NOT_FOUND
                        // before contacting the server.
                        if (bUsernameAuthenticated)
                        {
                            IrisDB.cPostGresDatabase.ActiveDirectory_LDAPQueryCredentials userStore = db.ActiveDirectory_GetLDAPQueryCredentials();
                            if(userStore == null ||
                                IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(userStore.username, true) ||
                                IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(userStore.password, true)
                                )
                            {
                                return ELOGINRESULT.ACTIVE_DIRECTORY_SETTINGS_NOT_FOUND;
                            }
                            credential = new LoginCredentials()
                            {
                                sUsername = userStore.username,
                                sPassword = userStore.password,
                            };
                        }

                        // Going through GetIrisGroupsByUser means the groups from this path are
                        // already filtered to accepted group types.
                        result = GetIrisGroupsByUser(logger, sIP, iPort, bUseSSL, sUser, sPassword, false, credential);

                        if (result.result == GetGroupsByUserResult.Result.noError)
                        {
                            LogData(logger, "LDAP Sign in - Authenticating " + sUser + " with LDAP server succeeded", Logger.LogState.LOG);
                        }
                        else
                        {
                            LogData(logger, "LDAP Sign in - Authenticating failed for " + sUser, Logger.LogState.WARNING);

                        }
                    }
                    else
                    {
                        // If the API call fails, result stays null, and the check below returns
                        // CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY; the groups returned by
                        // the API are used as they come.
                        CommonControls.Code.API.Controllers.AuthenticationController.ActiveDirectoryAuthenticate_APIResult authenticationResult = api.Authentication.ActiveDirectoryAuthenticate(sUser, sPassword, bUsernameAuthenticated);
                        if (authenticationResult.Success && authenticationResult.APIResponse != null && authenticationResult.APIResponse.Status == CommonControls.Code.API.Data.APIResponse.eStatus.SUCCESS)
                        {
                            LogData(logger, "LDAP Sign in - Authenticating " + sUser + " with LDAP server succeeded", Logger.LogState.LOG);
                            LogData(logger, "LDAP Sign in - Found " + authenticationResult.APIResponse.result.authenticateResult.groupDetails.Count + " groups", Logger.LogState.LOG);
                            result = authenticationResult.APIResponse.result.authenticateResult;
                        }
                        else
                        {
                            LogData(logger, "LDAP Sign in - Authenticating failed for " + sUser, Logger.LogState.WARNING);
                        }
                    }
                }
                

                groupDetails = null;
                userDetails = null;

                if (clientSideADGroupsAndUser == null)
                {
                    // A null result here means the API path failed; the direct path has already
                    // read result.result above.
                    if (result == null)
                    {
                        returnValue = ELOGINRESULT.CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY;
                        return returnValue;
                    }

                    // A COM error code takes precedence. It is kept in iError so the final
                    // branches can choose between server-unreachable and authentication failure. A
                    // non-success result without a code returns at once.
                    if (result.ldapCOMExceptionErrorCode != null)
                    {
                        iError = (UInt32)result.ldapCOMExceptionErrorCode;
                    }
                    else if(result.result != GetGroupsByUserResult.Result.noError)
                    {
                        return ELOGINRESULT.CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY;
                    }

                    groupDetails = result.groupDetails;
                    userDetails = result.userDetails;
                }
                else
                {
                    // Client-supplied groups and user details skip every directory check, so
                    // iError stays 0 on this path.
                    groupDetails = clientSideADGroupsAndUser.groupDetails;
                    userDetails = clientSideADGroupsAndUser.userDetails;
                }

                // All three conditions must hold to look up the user; missing details with iError
                // 0 fall through to the final else and give
                // CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY.
                if (userDetails != null && groupDetails != null && iError == 0)
                {
                    // An empty group list leaves ADGroups with whatever value the caller passed
                    // in.
                    if (groupDetails.Count > 0)
                    {
                        LogData(logger, "LDAP Sign in - Reading group info from LDAP server ", Logger.LogState.LOG);
                        ADGroups = GetGroupDetailsFromActiveDirectory(groupDetails, db);
                        LogData(logger, "LDAP Sign in - Finished reading group info from LDAP server ", Logger.LogState.LOG);
                    }
                    try
                    {
                        LogData(logger, "LDAP Sign in - Getting details for user " + sUser + " from database", Logger.LogState.LOG);
                        // Checked once; the result decides whether the GUID is written back below
                        // and is also passed to CreateUser.
                        bool bUserGUIDColumnExists = db.Users_ContainsColumn("guid");
                        // The directory's UPN, when present, becomes the login key instead of the
                        // typed username, so both forms resolve to the same row.
                        string sLogin = sUser;
                        if(userDetails.UPN != null)
                        {
                            sLogin = userDetails.UPN;
                        }
                        row = db.Users_GetADUserDetailsByLogin(sLogin, sLicAppTypeInString, userDetails.NativeGUID);

                        //this is the case where the user is a local user but it exists in the AD
                        //still allow it to login, but transfer it to a AD type
                        if(row != null)
                        {
                            // An account_type of 0 is converted in place and the row re-read so it
                            // reflects the new type. Any value other than 0 or 1 discards the row,
                            // so a new directory user is created below instead of reusing that
                            // account.
                            if(Convert.ToInt32(row["account_type"]) == 0)
                            {
                                //updater the localuser to ad type
                                db.UpdateLocalUserToADType(Convert.ToInt32(row["user_id"]), userDetails.NativeGUID);
                                row = db.Users_GetADUserDetailsByLogin(sLogin, sLicAppTypeInString, userDetails.NativeGUID, true);
                            }
                            else if(Convert.ToInt32(row["account_type"]) != 1)
                            {
                                row = null;
                            }
                        }

                        //if the guid column exists and the user exists
                        //but the existing user does not have the ad guid attached to it
                        //update it.
                        if (row != null && bUserGUIDColumnExists && row["guid"] == DBNull.Value)
                        {
                            iUserID = Convert.ToInt32(row["user_id"]);
                            //update
                            db.Users_UpdateUserGUID(iUserID, userDetails.NativeGUID);
                        }

                        if (row == null)
                        {
                            // Makes a random 15-character password with at least 2
                            // non-alphanumeric characters for the new row.
                            String password = System.Web.Security.Membership.GeneratePassword(15, 2);
                            iUserID = CreateUser(
                                db,
                                sLogin,
                                password,
                                0, /*Default this is to be 0 for now*/
                                IrisUser.UserStatus.ACTIVE,
                                userDetails.givenName,
                                userDetails.surName,
                                userDetails.company,
                                "",
                                userDetails.homePhone,
                                "",
                                userDetails.country,
                                ACCOUNTTYPE.ACTIVEDIRECTORY,
                                false,
                                userDetails.NativeGUID,
                                bUserGUIDColumnExists
                                );

                            // Re-read after creation so the license step works from the stored
                            // row; if it is still null, the method reports CANNOT_ACCESS_DB below.
                            row = db.Users_GetADUserDetailsByLogin(sLogin, sLicAppTypeInString, userDetails.NativeGUID, true);
                        }
                        else
                        {
                            iUserID = Convert.ToInt32(row["user_id"]);
                            // Keeps the stored login and first name in line with the directory on
                            // each sign-in. Only givenName is compared; no other directory field
                            // is written back here.
                            if(sLogin != row["login"].ToString())
                            {
                                db.Users_UpdateUserLogin(iUserID, sLogin);
                            }
                            string sFirstName = row["first_name"].ToString();
                            if(userDetails.givenName != null && userDetails.givenName != sFirstName)
                            {
                                db.Users_UpdateUser(iUserID, userDetails.givenName);
                            }

                            // Any matched row that is not type 1 at this point returns
                            // ANOTHER_ACCOUNT_WITH_THAT_EMAIL_EXISTS without checking licenses.
                            if (Convert.ToInt16(row["account_type"]) != 1)
                            {
                                returnValue = ELOGINRESULT.ANOTHER_ACCOUNT_WITH_THAT_EMAIL_EXISTS;
                                return returnValue; 
                            }
                        }

                        if (row == null)
                        {
                            LogData(logger, "Could not retrieve user " + sUser + " from database", Logger.LogState.ERROR);
                            returnValue = ELOGINRESULT.CANNOT_ACCESS_DB;
                        }
                        else
                        {
                            LogData(logger, "LDAP Sign in - Successfully got details for user " + sUser + " from database", Logger.LogState.LOG);

                            List<DomainLicense> domainLicenses = new List<DomainLicense>();
                            LogData(logger, "LDAP Sign in - Getting license from database", Logger.LogState.LOG);
                            //Get the licenses available to the server
                            DataTable table = null;

                            // Licenses tied to the user's group GUIDs take priority. Only if none
                            // are found is every domain license loaded. bUsingGroupLicense is set
                            // to true only when group licenses exist; otherwise it keeps the
                            // caller's value.
                            if (groupDetails != null && groupDetails.Count > 0)
                            {
                                List<string> sGUIDs = groupDetails.Select(x => x.GUID).ToList();
                                table = db.Domain_GetDomainLicenseDetailsFromADGroups(sGUIDs, sLicAppTypeInString);
                            }

                            if (table == null || table.Rows.Count == 0)
                            {
                                table = db.Domain_GetDomainLicenseDetails();
                            }
                            else
                            {
                                bUsingGroupLicense = true;
                            }

                            if (table != null)
                            {
                                foreach (DataRow domainRow in table.Rows)
                                {
                                    // Each row becomes a DomainLicense of domain code and raw
                                    // license text; validation happens only in
                                    // ValidateServerLicenses.
                                    domainLicenses.Add(new DomainLicense() { domainCode = domainRow["domain_code"].ToString(), domainLicenseDetails = domainRow["license"].ToString() });
                                }
                            }

                            // The login comes from the row as it was read, so it is the value
                            // before any login update made above.
                            string sLoginToken = row["login"].ToString();
                            // The license check decides the final result and fills the remaining
                            // ref outputs, including the user row, license, list flags, FTP
                            // settings, domain code and MFA exclusion.
                            returnValue = Authentication.ValidateServerLicenses(
                                db, sServerID, domainLicenses, sLoginToken, sLicAppTypeInString,
                                productVersion, licenseAppVersion, bAuthenticationOnly, ref iUserID,
                                ref row, ref sLicense, ref bBlackListed, ref bWhiteListed,
                                ref bMaxConcurrentUsersReached,
                                ref sFTPSettings, ref lFTPMaxFileSize, ref sDomainCode, ref bCurio, ref bExcludedFromMFA, false);
                            LogData(logger, "LDAP Sign in - Successfully processed license", Logger.LogState.LOG);
                        }
                    }
                    catch (NpgsqlException e)
                    {
                        // Every exception in the lookup, create and license steps,
                        // database-related or not, maps to CANNOT_ACCESS_DB, and only the stack
                        // trace is logged.
                        LogData(logger, "Exception " + e.StackTrace, Logger.LogState.ERROR);
                        return ELOGINRESULT.CANNOT_ACCESS_DB;
                    }
                    catch (System.IO.IOException e)
                    {
                        LogData(logger, "Exception " + e.StackTrace, Logger.LogState.ERROR);
                        return ELOGINRESULT.CANNOT_ACCESS_DB;
                    }
                    catch (DatabaseCOM.UnrecognisedPglException e)
                    {
                        LogData(logger, "Exception " + e.StackTrace, Logger.LogState.ERROR);
                        return ELOGINRESULT.CANNOT_ACCESS_DB;
                    }
                    catch (Exception e)
                    {
                        LogData(logger, "Exception " + e.StackTrace, Logger.LogState.ERROR);
                        return ELOGINRESULT.CANNOT_ACCESS_DB;
                    }
                }
                else if (iError == 0x8007203A)
                {
                    // The error code recorded from the directory query picks the result: this code
                    // maps to CANNOT_ACCESS_LDAP_SERVER, and every other non-zero code maps to an
                    // authentication failure.
                    returnValue = ELOGINRESULT.CANNOT_ACCESS_LDAP_SERVER;
                }
                else if (iError == 0x8007052E)
                {
                    //Cannot authenticate user with AD, the user possibly doesnt have permission to contact the server/exist.
                    returnValue = ELOGINRESULT.CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY;
                }
                else
                {
                    returnValue = ELOGINRESULT.CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY;
                }

                // Logged only for paths that reach the end; the early returns above skip this
                // entry.
                LogData(logger, "LDAP Sign in - Authentication process completed with result code " + returnValue.ToString(), Logger.LogState.LOG);
                return returnValue;

            }
            return ELOGINRESULT.INVALID_PARAMETERS;
        }

        /// <summary>
        /// Loads the stored domain licenses and runs them through the license generator together
        /// with the server IDs that may access licenses. It returns true only when the resulting
        /// semicolon-separated list of licensed apps contains an exact "AD" entry; expiry, user
        /// count and FTP outputs are discarded. A null table or a null app list gives false.
        /// </summary>
        public static bool IsActiveDirectoryLicensed(cPostGresDatabase db, string sServerID, bool bAuthenticateOnly, string sLicAppTypeInString, Version licenseAppVersion)
        {
            var table = db.Users_GetDomainLicenses();
            List<DomainLicense> domainLicenses = new List<DomainLicense>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    domainLicenses.Add(new DomainLicense() { domainCode = row["domain_code"].ToString(), domainLicenseDetails = row["domainlicense"].ToString() });
                }
                DateTime? expiry, nonAuthenticateExpiry;
                expiry = null;
                nonAuthenticateExpiry = null;
                string sLicensedApps;
                sLicensedApps = null;
                int iLicensedUsers;
                iLicensedUsers = 0;
                string sFTPSettings;
                sFTPSettings = null;
                LicenseGenerator.ProcessLicenseDetails(db.MultiServer_GetServerIDs_CouldAccessLicense(), sServerID, domainLicenses, licenseAppVersion, sLicAppTypeInString, ref expiry, ref nonAuthenticateExpiry, ref sLicensedApps, ref iLicensedUsers, ref sFTPSettings, true, bAuthenticateOnly);
                if (sLicensedApps != null)
                {
                    // For example, "X;AD;AD" becomes {"X","AD"} and matches, while "ADX" or "ad"
                    // does not, because the comparison is exact and case-sensitive.
                    string[] allNames = sLicensedApps.Split(';').Distinct().ToArray();

                    string[] results = Array.FindAll(allNames, s => s.Equals("AD"));

                    if (results == null || results.Length == 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the "ActiveDirectorySettings" system row and returns true only when value2 is 1
        /// and value1 is non-empty. Any exception, including a database failure, gives false.
        /// </summary>
        public static bool IsActiveDirectoryEnabled(ref string sActiveDirectorySettings, cPostGresDatabase db) 
        {
            try
            {
                if (db != null)
                {
                    DataRow row = db.System_GetSystemInfo("ActiveDirectorySettings");
                    if (row != null)
                    {
                        // The DBNull check must come first because Convert.ToInt16 throws on
                        // DBNull; value2 acts as the enabled flag.
                        if (row["value2"] != DBNull.Value && Convert.ToInt16(row["value2"]) == 1)
                        {
                            // The settings string is written out whenever the flag is 1, even when
                            // it is empty and the method then returns false.
                            sActiveDirectorySettings = row["value1"].ToString();
                            if (!String.IsNullOrEmpty(sActiveDirectorySettings))
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }
            catch(NpgsqlException) 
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

            // Reached when db is null, the row is missing, the flag is not 1, or an exception was
            // swallowed.
            return false;
        }
    }
}
