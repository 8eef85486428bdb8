/*
 * Decides whether a user may log in to a product on a server, and reports how many seats each
 * customer's licenses have left for every product. IrisServerAuthenticate finds or creates the
 * local user row and collects domain licenses from the user's rows or an override customer. When
 * none of the user's rows carries a domain code, it replaces that list with group or
 * fallback-customer licenses. ValidateServerLicenses then checks the schema version, builds the
 * server license, enforces the concurrent-user limit and applies blacklist, whitelist, FTP and MFA
 * settings, returning everything through ELOGINRESULT and ref parameters.
 * GetLoggedInUsersForEachProduct decrypts stored licenses once per row, groups them by customer,
 * and lets GetLoggedInUsersForProduct fill a LicenseRoot that serializes to JSON.
 */
using System;
using System.Collections.Generic;
using IrisLicenseGenerator;
using System.Data;
using Npgsql;
using System.IO;
using IXVELIO.Util;
using DatabaseCOM;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.resources;
using Newtonsoft.Json;
using System.Linq;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Every method is static and nothing is kept between calls, so each result and output value
    /// travels through parameters and return values.
    /// </summary>
    public class Authentication
    {
        /// <summary>
        /// Top of the JSON returned by GetLoggedInUsersForEachProduct, shaped as {"licenses":
        /// [...]}, holding one LicenseGroup per customer ID that has at least one active license
        /// for some product.
        /// </summary>
        public class LicenseRoot
        {
            // Root object for serialization
            [JsonProperty("licenses")]
            public List<LicenseGroup> Licenses { get; set; }
        }

        /// <summary>
        /// GetLoggedInUsersForProduct looks a group up by CustomerId before adding, so each
        /// customer appears once even though every product is handled in a separate pass.
        /// </summary>
        public class LicenseGroup
        {
            [JsonProperty("customer_id")]
            public string CustomerId { get; set; }
            
            [JsonProperty("apps")]
            public List<AppLicense> Apps { get; set; }
        }

        /// <summary>
        /// One entry per active license of one product. SeatsRemaining is NoOfUsers minus the users
        /// counted as logged in, so it can go negative: 10 seats with 12 counted users gives -2.
        /// </summary>
        public class AppLicense
        {
            [JsonProperty("app_id")]
            public string AppId { get; set; }
            
            [JsonProperty("server_id")]
            public string ServerId { get; set; }
            
            [JsonProperty("license_version")]
            public string LicenseVersion { get; set; }
            
            [JsonProperty("seats_remaining")]
            public int SeatsRemaining { get; set; }
            
            [JsonProperty("no_of_seats")]
            public int NumberOfSeats { get; set; }
        }

        /// <summary>
        /// this logs a message to the given logger, if there is one
        /// </summary>
        private static void LogData(Logger logger, string sMessage, Logger.LogState logState = Logger.LogState.Information)
        {
            // A null logger makes every call a no-op, which lets the public methods pass their
            // optional logger straight through.
            if (logger != null)
                logger.Log(sMessage, logState, true, null, Strings.Authentication);
        }

        /// <summary>
        /// checks whether the database version is compatible with this version of Curio
        /// </summary>
        private static bool CheckDBVersion(cPostGresDatabase db, Version productVersion, bool bHardwareLicenseFromServer = false)
        {
            // The MinIrisVersion row holds in value1 the lowest product version allowed to use
            // this database; a missing row fails the whole check.
            DataRow dr = db.System_GetSystemInfo("MinIrisVersion");
            if (dr == null)
                return false;

            Version verMinIrisVersion;
            bool bIsMinVersion = false;

            // If value1 does not parse (DBNull becomes an empty string), bIsMinVersion stays false
            // but the DBVersion check below still runs and can still pass. Example: minimum 9.0
            // with product 9.1 continues; minimum 9.2 with product 9.1 returns false here.
            if (Version.TryParse(dr["value1"].ToString().Trim(), out verMinIrisVersion))
            {
                if (verMinIrisVersion <= productVersion)
                {
                    bIsMinVersion = true;
                }
                else
                    return false;
            }

            // Without a DBVersion row the answer is only the minimum-version outcome, so an
            // unparsable MinIrisVersion together with a missing DBVersion returns false.
            dr = db.System_GetSystemInfo("DBVersion");
            if (dr == null)
                return bIsMinVersion;

            Version verDBVersion;
            if (Version.TryParse(dr["value1"].ToString().Trim(), out verDBVersion))
            {
                if (bHardwareLicenseFromServer)
                {
                    Version verDBVersionMin = new Version(8, 0, 0, 0);
                    if (verDBVersion >= verDBVersionMin)
                        return true;
                }
                else
                {
                    Version verDBVersionMin = new Version(8, 4, 0, 102);
                    if (verDBVersion >= verDBVersionMin)
                        return true;
                }
            }

            // Reached when DBVersion does not parse or is below the required minimum.
            return false;
        }

        /// <summary>
		/// Returns licenses associated with the customer ID.
		/// </summary>
        private static List<DomainLicense> GetDomainLicensesFromCustomerID(cPostGresDatabase db, string sCustomerID)
        {
            // Always returns a list, empty when the query gives no table or no usable rows.
            List<DomainLicense> domainLicenses = new List<DomainLicense>();

            DataTable dt = db.Domain_GetDomainLicenseDetails(sCustomerID);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows with a null or empty domain_code are dropped here, unlike the user-row
                    // loop in IrisServerAuthenticate, which keeps them; the license text comes
                    // from the license column rather than domainlicense.
                    if (dr["domain_code"] != DBNull.Value && !string.IsNullOrEmpty(dr["domain_code"].ToString()))
                    {
                        domainLicenses.Add(new DomainLicense() 
                        {
                            domainCode = dr["domain_code"].ToString(),
                            domainLicenseDetails = dr["license"].ToString()
                        });
                    }
                }
            }

            return domainLicenses;
        }

        /// <summary>
        /// Checks whether the user requesting to login is a valid user and returns the user
        /// </summary>
        public static Annotations.ELOGINRESULT IrisServerAuthenticate(cPostGresDatabase db, string sServerID, string sLoginUsername, string sLoginPassword, string sLicAppTypeInString, Version productVersion,
                                       Version licenseAppVersion, bool bAuthenticationOnly, ref int iUserID, ref DataRow row, ref string sServerLicense, ref string sDomainCode, ref bool bBlackListed, 
                                       ref bool bWhiteListed, ref bool bMaxConcurrentUsersReached, ref String sFTPSettings, ref long lFTPMaxFileSize, ref bool bCurio, ref bool bExcludedFromMFA, 
                                       ref bool bUsingGroupLicense, Annotations.ACCOUNTTYPE accountType, bool bUsernameAuthenticated = false, bool bHardwareLicenseFromServer = false, Logger logger = null, bool bGroupLicenseFallbackCheck = false,
                                       string sOverrideCustomerID = null, string sFallbackCustomerID = null)
        {
            if (db != null)
            {
                try
                {
                    LogData(logger, Strings.GetUserDetailsFromDB);
                    // The rows read here supply account_type, user_id, domain_code and
                    // domainlicense for this method, and login, loginResult and the blacklist,
                    // whitelist and MFA flags that ValidateServerLicenses reads from the first
                    // row.
                    DataTable dt = db.Users_GetLocalUserDetailsByLogin(sLoginUsername, sLoginPassword, sLicAppTypeInString, bUsernameAuthenticated);
                    // True when dt has at least one row; because dt is captured, each call sees
                    // the latest reassignment made below.
                    Func<DataTable, bool> anyLocalUserAccounts = (in_dt) => { return dt != null && dt.Rows != null && dt.Rows.Count > 0; };

                    //if there is an iris user account for the user to login to Curio, if not check whether there is a user account on AD.
                    //if there is none for both cases, return error. otherwise proceed to check for the license info.
                    if (anyLocalUserAccounts(dt))
                    {
                        // if user account is an active directory account, check whether the account is
                        // valid on AD. if it is valid, mark the account as an iris account and retrieve the account details.
                        // else, return error
                        if (Convert.ToInt32(dt.Rows[0]["account_type"]) == (int)Annotations.ACCOUNTTYPE.ACTIVEDIRECTORY)
                        {
                            // Only the first row's type is checked. An AD account is converted to
                            // the local type and the lookup repeated with the extra flag, so the
                            // IRIS test below sees the updated account_type.
                            db.UpdateADUserToLocalType(Convert.ToInt32(dt.Rows[0]["user_id"]));
                            dt = db.Users_GetLocalUserDetailsByLogin(sLoginUsername, sLoginPassword, sLicAppTypeInString, bUsernameAuthenticated, true);
                        }

                        // Any first-row account type other than IRIS discards the result, which
                        // leads to the auto-create branch when bUsernameAuthenticated is set and
                        // otherwise to USER_DOES_NOT_EXIST.
                        if (anyLocalUserAccounts(dt) && Convert.ToInt32(dt.Rows[0]["account_type"]) != (int)Annotations.ACCOUNTTYPE.IRIS)
                            dt = null;
                    }

                    if (!anyLocalUserAccounts(dt))
                    {
                        //check whether user exists as an AD user. if it does, add it as a Iris user by prefixing the username with its active directory name
                        if (bUsernameAuthenticated)
                        {
                            // When the caller has already authenticated the username, a missing
                            // user is created as an active IRIS account. Its random password (15
                            // characters, at least 2 non-alphanumeric) is never returned, and the
                            // new id in iUserID is later overwritten from the row.
                            string sUsername = Email.ExtractUsername(sLoginUsername);
                            string sPassword = System.Web.Security.Membership.GeneratePassword(15, 2);

                            iUserID = Annotations.CreateUser(db, sLoginUsername, sPassword, 0,
                                IrisUser.UserStatus.ACTIVE,
                                sUsername == null ? "" : sUsername, "", "", "", "",
                                "", "", Annotations.ACCOUNTTYPE.IRIS, true);
                            // Repeats the lookup with the same arguments and the extra flag; if it
                            // still yields no rows the method returns USER_DOES_NOT_EXIST.
                            dt = db.Users_GetLocalUserDetailsByLogin(sLoginUsername, sLoginPassword, sLicAppTypeInString, bUsernameAuthenticated, true);
                        }
                    }

                    if (anyLocalUserAccounts(dt))
                    {
                        List<DomainLicense> domainlicenses = null;
                        bool bDomainLicenseFound = false;
                        
                        // An override customer ID replaces the user's own licenses, but
                        // bDomainLicenseFound stays false on this path, so the group and fallback
                        // steps below can still replace the override list.
                        if (sOverrideCustomerID != null)
                        {
                            domainlicenses = GetDomainLicensesFromCustomerID(db, sOverrideCustomerID);
                        }
                        else
                        {
                            domainlicenses = new List<DomainLicense>();

                            // Every user row is kept, even one with an empty domain_code, but only
                            // a non-empty code counts as the user having its own domain license.
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (dr["domain_code"] != DBNull.Value && !string.IsNullOrEmpty(dr["domain_code"].ToString()))
                                {
                                    bDomainLicenseFound = true;
                                }
                                domainlicenses.Add(new DomainLicense() { domainCode = dr["domain_code"].ToString(), domainLicenseDetails = dr["domainlicense"].ToString() });
                            }
                        }
                        
                        // Captured before dt is reused for the group query, so row keeps pointing
                        // at the first user row that ValidateServerLicenses reads.
                        row = dt.Rows[0];

                        if (!bDomainLicenseFound)
                        {
                            bool bLicenceFoundInGroup = false;
                            int iUser = Convert.ToInt32(row["user_id"]);
                            // Group licenses are looked up only when no user row carried a domain
                            // code. Any group rows returned fully replace the list and set
                            // bUsingGroupLicense, even if none of them has a domain code.
                            dt = db.Domain_GetDomainLicenseDetailsFromUserGroups(iUser, sLicAppTypeInString);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                domainlicenses.Clear();
                                foreach (DataRow dr in dt.Rows)
                                {
                                    if (dr["domain_code"] != DBNull.Value && !string.IsNullOrEmpty(dr["domain_code"].ToString()))
                                    {
                                        bLicenceFoundInGroup = true;
                                    }
                                    domainlicenses.Add(new DomainLicense() { domainCode = dr["domain_code"].ToString(), domainLicenseDetails = dr["domainlicense"].ToString() });
                                }
                                bUsingGroupLicense = true;
                            }

                            // When no group row carried a domain code, a fallback customer ID, if
                            // given, replaces the list again; without one the list stays as it is,
                            // possibly holding empty codes.
                            if (!bLicenceFoundInGroup)
                            {
                                if (sFallbackCustomerID != null)
                                {
                                    domainlicenses = GetDomainLicensesFromCustomerID(db, sFallbackCustomerID);
                                }
                            }
                        }
                        
                        LogData(logger, Strings.ValidatingLicences);

                        // bEnterpriseCheck is passed as false, and sDomainCode is written only if
                        // license processing runs inside, which needs bAuthenticationOnly false
                        // and a user other than superuser.
                        return ValidateServerLicenses(db, sServerID, domainlicenses, sLoginUsername, sLicAppTypeInString, productVersion, licenseAppVersion, bAuthenticationOnly, ref iUserID, ref row,
                                                      ref sServerLicense, ref bBlackListed, ref bWhiteListed, ref bMaxConcurrentUsersReached, ref sFTPSettings, ref lFTPMaxFileSize,
                                                      ref sDomainCode, ref bCurio, ref bExcludedFromMFA, false, bHardwareLicenseFromServer, logger);
                    }

                    // Reached when no qualifying local account exists and none could be created.
                    return Annotations.ELOGINRESULT.USER_DOES_NOT_EXIST;
                }
                catch (NpgsqlException e)
                {
                    // All four exception types are handled alike: the connection is reset, the
                    // stack trace is logged as an error and CANNOT_ACCESS_DB is returned. Ref
                    // outputs already written before the failure keep their values.
                    cPostGresDatabase.ReconnectOnDBException(e);
                    LogData(logger, "Exception " + e.StackTrace, Logger.LogState.Error);
                    return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
                }
                catch (IOException e)
                {
                    cPostGresDatabase.ReconnectOnDBException(e);
                    LogData(logger, "Exception " + e.StackTrace, Logger.LogState.Error);
                    return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
                }
                catch (UnrecognisedPglException e)
                {
                    cPostGresDatabase.ReconnectOnDBException(e);
                    LogData(logger, "Exception " + e.StackTrace, Logger.LogState.Error);
                    return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
                }
                catch (Exception e)
                {
                    cPostGresDatabase.ReconnectOnDBException(e);
                    LogData(logger, "Exception " + e.StackTrace, Logger.LogState.Error);
                    return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
                }
            }
            else
                return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
        }

        /// <summary>
        /// This validates the licenses provided locally or through AD with
        /// the license stored on the server.
        /// </summary>
        public static Annotations.ELOGINRESULT ValidateServerLicenses(cPostGresDatabase db, string sServerID, List<DomainLicense> domainlicenses, string sLoginUsername, string sLicAppTypeInString, Version productVersion,
                              Version licenseAppVersion, bool bAuthenticationOnly, ref int iUserID, ref DataRow row, ref string sServerLicense, ref bool bBlackListed, ref bool bWhiteListed, 
                              ref bool bMaxConcurrentUsersReached, ref String sFTPSettings, ref long lFTPMaxFileSize, ref string sDomainCode, ref bool bCurio, ref bool bExcludedFromMFA, bool bEnterpriseCheck, 
                              bool bHardwareLicenseFromServer = false, Logger logger = null)
        {
            if (db == null)
                return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;

            // Cleared first so an early return never leaves the caller's old bCurio value; the
            // other ref outputs are written only when their step is reached.
            bCurio = false;
            Annotations.ELOGINRESULT eUserLoggedIn;

            try
            {
                //check database version
                if (productVersion != null)
                {
                    // A null productVersion skips the schema check entirely.
                    if (!CheckDBVersion(db, productVersion, bHardwareLicenseFromServer))
                    {
                        if (logger != null)
                            logger.Log(Strings.IncorrectDBVersion, Logger.LogState.Error, true, null, "--");
                        return Annotations.ELOGINRESULT.WRONG_DB_VERSION;
                    }
                }

                // row must be the user row from the login lookup; a missing column throws and
                // comes back as CANNOT_ACCESS_DB through the catch blocks.
                string sLogin = row["login"].ToString().Trim();
                sServerLicense = "";
                iUserID = Convert.ToInt32(row["user_id"]);
                int iMaxNumberOfUsers = 0;

                // The superuser comparison ignores letter case and surrounding spaces.
                if (sLoginUsername.ToLower().Trim() != "superuser")
                {
                    if (Convert.ToInt16(row["loginResult"]) == 2) // the user SQL gives 2 when the reset password matched
                    {
                        db.Users_UpdateMainPasswordToResetPassword(iUserID);
                    }
                }

                eUserLoggedIn = Annotations.ELOGINRESULT.SUCCESS;
                bMaxConcurrentUsersReached = false;
                // With bAuthenticationOnly set, no license is built and no seat check runs, so the
                // result stays SUCCESS unless the blacklist or whitelist settings below change it.
                if (!bAuthenticationOnly)
                {
                    if (sLoginUsername.ToLower().Trim() == "superuser")
                    {
                        // superuser gets a generated unlimited trial license stored against its
                        // login, and iMaxNumberOfUsers becomes -1. The seat check needs a positive
                        // maximum, so -1 means no limit; if generation returns null the maximum
                        // stays 0, which is also no limit.
                        LicenseDetails licenseDetails = LicenseGenerator.GenerateUnlimitedTrialLicense(sLoginUsername, Annotations.sLICGENKEY);

                        if (licenseDetails != null)
                        {
                            //GENERATE LICENSE
                            sServerLicense = LicenseGenerator.GenerateLicense(licenseDetails.Email, licenseDetails.dtUTCStartDate, licenseDetails.dtUTCEndDate,
                                                                              Annotations.sLICGENKEY, licenseAppVersion);
                            if (sServerLicense != null)
                            {
                                db.Users_UpdateUserLicense(sLoginUsername, sServerLicense, (int)Annotations.ACCOUNTTYPE.ACTIVEDIRECTORY);
                                iMaxNumberOfUsers = -1;
                            }
                        }
                    }
                    else
                    {
                        // Every other user's license comes from ProcessLicenses, which receives
                        // this server ID, the alternate server IDs and the domain licenses, and
                        // fills iMaxNumberOfUsers, sDomainCode and bCurio.
                        List<string> alternateServerIDs = db.MultiServer_GetServerIDs_CouldAccessLicense();

                        if (logger != null)
                        {
                            logger.Log("Processing license for server ID " + sServerID, Logger.LogState.Session, true, null, Strings.ProcessingLicense);
                            if (alternateServerIDs != null)
                            {
                                foreach (String alternateServerID in alternateServerIDs)
                                    logger.Log("Processing license for alternative server ID " + alternateServerID, Logger.LogState.Session, true, null, Strings.ProcessingLicense);
                            }
                        }

                        sServerLicense = LicenseGenerator.ProcessLicenses(alternateServerIDs,
                                                                          sServerID, sLogin, null, domainlicenses,
                                                                          ref iMaxNumberOfUsers, Annotations.sLICGENKEY, licenseAppVersion,
                                                                          sLicAppTypeInString, ref sDomainCode, ref bCurio, bEnterpriseCheck, logger);
                    }
                    
                    // update the customerID of the loggedin user
                    db.Users_UpdateLoggedInUserCustomerID(iUserID, sDomainCode, sLicAppTypeInString);

                    //check whether max number of users has reached in case of concurrent users users
                    DataTable uff = db.Users_LoggedInWithinTimeInterval(iUserID, Annotations.iMinsAfterNoHearbeatTillUserCanBeForciblyLoggedOff, licenseAppVersion.Major, sLicAppTypeInString, true);
                    // The customer ID was already written above, even if this check refuses the
                    // login. The count covers users seen within the heartbeat timeout for this app
                    // type and licenseAppVersion.Major, so licenseAppVersion must be non-null.
                    // Example: limit 5 with 5 rows refuses the login and clears sServerLicense; a
                    // limit of 0 or -1 never refuses.
                    if (uff != null && iMaxNumberOfUsers > 0 && uff.Rows.Count >= iMaxNumberOfUsers)
                    {
                        // DO NOT Log out the users that are already logged on since timestamp might not be updated if the user is on the user page of the server or the user is using other
                        // logged on applications before within - Annotations.iMinsAfterNoHearbeatTillUserCanBeForciblyLoggedOff, so timestamp will not be updated
                        bMaxConcurrentUsersReached = true; // DO NOT log out other users, last users are just fail to login
                        eUserLoggedIn = Annotations.ELOGINRESULT.MAX_CONCURRENT_USERS_REACHED;

                        sServerLicense = null;
                    }
                }

                //This could be Iris app but we can still perform the logout if the improper
                //logout occurred previously.
                if (eUserLoggedIn == Annotations.ELOGINRESULT.SUCCESS)
                {
                    {
                        // Runs only for a SUCCESS result and before the blacklist and whitelist
                        // checks, so a user who is then rejected as blacklisted has already had
                        // this update.
                        db.Users_MarkProperLogout(iUserID);
                    }
                }

                //check if the user is blacklisted or whether there is whitelist is specified
                {
                    // FTP settings are always read for the DEFAULT domain code, not for
                    // sDomainCode; a missing row or null ftpsettings gives null settings and a
                    // size limit of 0.
                    string domCode = "DEFAULT";

                    DataRow dr = db.Domain_GetFTPSettingsFromDomainCode(domCode);
                    if (dr == null || dr["ftpsettings"] == DBNull.Value)
                    {
                        sFTPSettings = null;
                        lFTPMaxFileSize = 0;
                    }
                    else
                    {
                        sFTPSettings = dr["ftpsettings"].ToString();
                        lFTPMaxFileSize = Convert.ToInt64(dr["maxfilesize"]);
                    }

                    // These results overwrite eUserLoggedIn, including
                    // MAX_CONCURRENT_USERS_REACHED, so BLACK_LISTED wins over every other outcome.
                    // A blacklisted user reports bWhiteListed false; otherwise whitelisting holds
                    // unless whitelist_enabled is 1 and the user's whitelisted flag is not 1.
                    bBlackListed = Convert.ToInt16(row["blacklisted"]) == 1;
                    bWhiteListed = true;

                    if (bBlackListed)
                    {
                        bWhiteListed = false;
                        eUserLoggedIn = Annotations.ELOGINRESULT.BLACK_LISTED;
                    }
                    else if (row["whitelist_enabled"] != DBNull.Value && Convert.ToInt16(row["whitelist_enabled"]) == 1)
                    {
                        bWhiteListed = Convert.ToInt16(row["whitelisted"]) == 1;

                        if (!bWhiteListed)
                        {
                            eUserLoggedIn = Annotations.ELOGINRESULT.NOT_WHITE_LISTED;
                        }
                    }

                    // Written last, so any earlier return or exception leaves the caller's value
                    // unchanged.
                    bExcludedFromMFA = Convert.ToInt16(row["excluded_from_mfa"]) == 1;

                    return eUserLoggedIn;
                }
            }
            catch (NpgsqlException)
            {
                // Unlike IrisServerAuthenticate, failures here are neither logged nor followed by
                // a reconnect; every exception type gives CANNOT_ACCESS_DB.
                return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
            }
            catch (IOException)
            {
                return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
            }
            catch (UnrecognisedPglException)
            {
                return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
            }
            catch (Exception)
            {
                return Annotations.ELOGINRESULT.CANNOT_ACCESS_DB;
            }
        }

        /// <summary>
        /// Returns null when there are no license rows at all, but a root with an empty list when
        /// rows exist and none qualify. A null sServerID includes licenses for every server.
        /// </summary>
        public static LicenseRoot GetLoggedInUsersForEachProduct(cPostGresDatabase db, string sServerID = null)
        {
            // Get all license strings from the database
            DataTable dtLicenses = db.Domain_GetDomainLicenseDetails();
            List<string> alternateServerIDs = db.MultiServer_GetServerIDs_CouldAccessLicense();

            var root = new LicenseRoot { Licenses = new List<LicenseGroup>() };

            if (dtLicenses != null && dtLicenses.Rows != null && dtLicenses.Rows.Count > 0)
            {
                Dictionary<string, List<LicenseData>> dictCustomerIDToLicensesList = new Dictionary<string, List<LicenseData>>();
                for (int i = 0; i < dtLicenses.Rows.Count; i++)
                {
                    string sLicense = dtLicenses.Rows[i].Field<string>("license");
                    string sCustomerID = dtLicenses.Rows[i].Field<string>("domain_code");
                    // Rows with a null license are skipped, and several licenses of one customer
                    // collect in the same list so each is decrypted once and reused by every
                    // product pass.
                    if (sLicense != null)
                    {
                        // Parse the license data (decrypts the license string)
                        LicenseData licenseData = LicenseGenerator.ParseLicenseData(sLicense);

                        // so we don't have to decrypt the license for each product
                        if (!dictCustomerIDToLicensesList.ContainsKey(sCustomerID))
                            dictCustomerIDToLicensesList[sCustomerID] = new List<LicenseData>();

                        dictCustomerIDToLicensesList[sCustomerID].Add(licenseData);
                    }
                }

                // Get the product string from the App Type
                string[] licenseAppTypesInString = Enum.GetNames(typeof(CommonClass.Applications.Products.ProductInfo.LicenseAppType));
                // Each product pass appends into the same root, so a customer's group gathers apps
                // from all products; the pass's success flag is not read here.
                foreach (string sLicAppTypeInString in licenseAppTypesInString)
                    GetLoggedInUsersForProduct(db, sLicAppTypeInString.ToString(), dictCustomerIDToLicensesList, sServerID, alternateServerIDs, root);

                return root;
            }

            return null;

        }

        /// <summary>
        /// Adds an AppLicense for each active license of one product that may be used on sServerID,
        /// and returns true only if the whole walk finishes. Any exception is swallowed and gives
        /// false, but entries already added to root stay there.
        /// </summary>
        private static bool GetLoggedInUsersForProduct(cPostGresDatabase db, string sLicAppTypeInString, Dictionary<string, List<LicenseData>> dictCustomerIDToLicensesList, string sServerID, List<string> alternateServerIDs, LicenseRoot root)
        {
            bool success = false;

            try
            {
                foreach (var licenseDataList in dictCustomerIDToLicensesList)
                {
                    foreach (LicenseData licenseData in licenseDataList.Value)
                    {
                        // Rebuilt for each license so that only this license's own server ID joins
                        // the shared alternate IDs.
                        List<string> serverIDs = new List<string>();
                        if (alternateServerIDs != null)
                            serverIDs.AddRange(alternateServerIDs);

                        // Parse through the licence data
                        if (licenseData != null)
                        {
                            serverIDs.Add(licenseData.extendedLicenseOptions.ServerID);
                            string sCustomerID = licenseDataList.Key;

                            if (licenseData.AppID == sLicAppTypeInString)
                            {
                                // A license counts when sServerID is one of the alternates or the
                                // license's own server, and a null sServerID accepts every license
                                // of the product.
                                if (serverIDs.Contains(sServerID) || sServerID == null)
                                {
                                    // Determine amount of people using this license
                                    int version = int.Parse(licenseData.Version);
                                    int iMaxNumberOfUsers = 0;

                                    // Check to see if the license has expired, will result in skipping the application license if expired
                                    bool IsValid = LicenseGenerator.LicenseActive(licenseData);

                                    // An inactive license adds nothing. The int.Parse of Version
                                    // above throws on a string such as "8.1", which ends the whole
                                    // pass through the catch.
                                    if (IsValid)
                                    {
                                        // Counts this customer's users of this product and license
                                        // version seen within the heartbeat timeout;
                                        // iMaxNumberOfUsers here holds that count, not a limit.
                                        DataTable uff = db.Users_LoggedInWithinTimeInterval(sCustomerID, Annotations.iMinsAfterNoHearbeatTillUserCanBeForciblyLoggedOff, sLicAppTypeInString, version);
                                        if (uff.Rows != null)
                                        {
                                            iMaxNumberOfUsers = uff.Rows.Count;
                                        }

                                        // Find or create license group
                                        var licenseGroup = root.Licenses.FirstOrDefault(l => l.CustomerId == sCustomerID);
                                        if (licenseGroup == null)
                                        {
                                            licenseGroup = new LicenseGroup 
                                            { 
                                                CustomerId = sCustomerID,
                                                Apps = new List<AppLicense>()
                                            };
                                            root.Licenses.Add(licenseGroup);
                                        }

                                        // Add app license
                                        licenseGroup.Apps.Add(new AppLicense
                                        {
                                            AppId = sLicAppTypeInString,
                                            ServerId = licenseData.extendedLicenseOptions.ServerID,
                                            SeatsRemaining = licenseData.NoOfUsers - iMaxNumberOfUsers,
                                            NumberOfSeats = licenseData.NoOfUsers,
                                            LicenseVersion = licenseData.Version
                                        });
                                    }
                                }
                            }
                        }
                    }
                }

                success = true;
            }
            catch (Exception)
            {
            }

            return success;
        }

    }
}
