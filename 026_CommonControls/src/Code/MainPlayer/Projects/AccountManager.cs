/*
 * Signs users in against either an LDAP directory or the local account database, and lets the
 * signed-in user edit their own profile. Each sign-in attempt is guarded by a lockout that counts
 * failed logins per username. Authenticate first asks AccountLocked whether the name is locked
 * out, then runs AuthenticateUser, and finally passes the result to HandleLoginFailCount, which
 * raises or clears the counter. AuthenticateUser holds one database transaction for the whole
 * attempt, rolls it back on every failure and commits only after a successful credential check.
 * UpdateAccountDetails validates through VerifyAccountDetails, saves the changes, then copies them
 * and any customer ID license onto the annotations' logged-in user.
 */
using System;
using System.Text;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using IrisServer;
using CommonControls.Code.MainPlayer.Data;
using TwoFactorAuthNet;
using CommonControls.Code.MainPlayer.MultiFactorAuthentication;
using System.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static IrisServer.ActiveDirectorySettings;
using System.Collections.Generic;
using static CommonControls.Code.MainPlayer.Data.ActiveDirectoryUtils;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.Database;
using System.Linq;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.resources;
using static IXVELIO.Util.ActiveDirectory;
using Log = CommonControls.Code.MainPlayer.Diagnostics.Log;

namespace CommonControls.Code.MainPlayer.Projects
{
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;
    /// <summary>
    /// The static members handle authentication and need no instance. The instance members edit the
    /// account of the user held by the annotations object given to the constructor.
    /// </summary>
    public class AccountManager
    {
        /// <summary>
        /// Group and user details collected on the client side. They reach Login through
        /// AuthenticateParams.clientSideADGroupsAndUser and travel between processes as JSON.
        /// </summary>
        public class ClientADGroupsAndUser
        {
            public List<GroupDetails> groupDetails { get; set; }
            public UserDetails userDetails { get; set; }

            /// <summary>
            /// Any serialization exception is swallowed and null is returned, so callers must treat
            /// null as failure rather than expect an exception.
            /// </summary>
            public string Serialize()
            {
                try
                {
                    return JsonConvert.SerializeObject(this);
                }
                catch (Exception) { }
                return null;
            }

            public static ClientADGroupsAndUser Deserialize(string json)
            {
                // When the IsNullOrEmpty(true) check holds, no JSON is parsed and null is
                // returned. Malformed JSON also yields null, through the catch below.
                if (json.IsNullOrEmpty(true))
                {
                    return null;
                }

                try
                {
                    return JsonConvert.DeserializeObject<ClientADGroupsAndUser>(json);
                }
                catch (Exception) { }
                return null;
            }
        }

        /// <summary>
        /// Carries everything one sign-in attempt needs. db must be usable for BeginTransaction,
        /// Commit and Rollback, because both Authenticate and AuthenticateUser drive transactions
        /// on it. When AuthenticationOnly is false, ActionsAfterAuthentication is told to start a
        /// session. ignoreHardwareLicense is copied straight onto the returned user.
        /// </summary>
        public class AuthenticateParams
        {
            public cPostGresDatabase db { get; set; }
            public string sLoginUsername { get; set; }
            public string sLoginPassword { get; set; }
            public string sLicAppTypeInString { get; set; }
            public Version productVersion { get; set; }
            public Version licenseAppVersion { get; set; }
            public CommonControls.Code.API.API api { get; set; }
            public bool AuthenticationOnly { get; set; }
            public bool usernameAuthenticated { get; set; }
            public bool ignoreHardwareLicense { get; set; }
            public string machineName { get; set; }
            public MultiFactorAuthentication_Params mfaParams { get; set; }
            public string serverID { get; set; }
            public ClientADGroupsAndUser clientSideADGroupsAndUser { get; set; }
            public string loggedInAWSInstanceID { get; set; }

            /// <summary>
            /// secretKey is the value an earlier call returned in TwoFactorSecretKey when it
            /// emailed the OTP. otp is the code the user typed. Supplying this object is what marks
            /// a call as the second round of multi-factor sign-in.
            /// </summary>
            public class MultiFactorAuthentication_Params
            {
                public string secretKey { get; set; }
                public string otp { get; set; }
            }
        }

        /// <summary>
        /// Together with MAX_LOGIN_ATTEMPTS, this defines the lockout: five or more stored
        /// failures, with the latest less than ten minutes ago, block further attempts.
        /// </summary>
        public const int LOGIN_LOCKED_OUT_TIME_MINS = 10;

        public const int MAX_LOGIN_ATTEMPTS = 5;

        public const int DEFAULT_GROUP_ID = 1;

        /// <summary>
        /// Supplies loggedInUser, accountManager, UpdatteUser and ResetFTP to the instance methods.
        /// The static authentication path never reads it.
        /// </summary>
        private Annotations annotations { get; set; }

        public AccountManager(Annotations annotations)
        {
            this.annotations = annotations;
        }

        /// <summary>
        /// Always returns a non-null result. The optional arguments are forwarded unchanged to
        /// AuthenticateUser. lastFailedLoginTime is the timestamp read before this attempt, so it
        /// never reflects a failure recorded by this same call.
        /// </summary>
        public static UserAuthenticationDetails Authenticate(AuthenticateParams prms, string sCustomerID = null, string sFallbackCustomerID = null, int? iGroupID = null, string sGroupName = null, bool bRequire2FA = false, IXVELIO.Util.Logger logger = null)
        {
            UserAuthenticationDetails uad;

            // The lockout check runs before any credential check. A locked account therefore never
            // reaches the LDAP or password check. Because HandleLoginFailCount is skipped on this
            // path, a rejected attempt neither adds to the count nor extends the lock.
            if (!AccountLocked(prms.db, prms.sLoginUsername, out DateTime? lastFailedLoginTime))
            {
                uad = AuthenticateUser(prms, logger, sCustomerID, sFallbackCustomerID, iGroupID, sGroupName, bRequire2FA);
                HandleLoginFailCount(prms.db, prms.sLoginUsername, uad.loginResult);
                uad.lastFailedLoginTime = lastFailedLoginTime;
            }
            else
            {
                uad = new UserAuthenticationDetails();
                uad.lastFailedLoginTime = lastFailedLoginTime;

                // The AccountLocked resource is a format string that receives the lockout length
                // in minutes.
                uad.errorMessage = String.Format(Strings.AccountLocked, LOGIN_LOCKED_OUT_TIME_MINS);

                uad.loginResult = ELOGINRESULT.ACCOUNT_LOCKED;                
            }            

            return uad;
        }

        /// <summary>
        /// Reports true only when the stored failure row has a timestamp less than
        /// LOGIN_LOCKED_OUT_TIME_MINS old and a fail_count of at least MAX_LOGIN_ATTEMPTS. A row
        /// older than the window is deleted as a side effect. The out parameter gets the timestamp
        /// whenever one is stored, locked or not.
        /// </summary>
        static bool AccountLocked(cPostGresDatabase db, string sLoginUsername, out DateTime? lastFailedLoginTimeStamp)
        {
            lastFailedLoginTimeStamp = null;

            // Uses its own short transaction, finished before AuthenticateUser opens the next one
            // on the same connection.
            db.BeginTransaction();
            try
            {
                DataTable dtFailedLogins = db.GetLastFailedLoginTime(sLoginUsername);
                if (dtFailedLogins != null && dtFailedLogins.Rows != null && dtFailedLogins.Rows.Count > 0)
                {
                    DataRow dr = dtFailedLogins.Rows[0];
                    // Only the first row returned is consulted. A fail_count that cannot convert
                    // throws and lands in the catch, which reports the account as not locked.
                    int iFailCount = Convert.ToInt32(dr["fail_count"]);
                    DateTime? dt = dr["last_updated_at"] as DateTime?;
                    if (dt.HasValue)
                    {
                        // Converts through UTC to local time so that the subtraction below
                        // compares it with DateTime.Now on the same clock.
                        lastFailedLoginTimeStamp = dt.Value.ToUniversalTime().ToLocalTime();

                        //check if X minutes has passed
                        TimeSpan tsDiff = DateTime.Now - lastFailedLoginTimeStamp.Value;
                        // Example with fail_count 5 and the last failure at 12:00. At 12:07 the
                        // difference is 7 minutes, below 10, so the account is locked. At 12:11
                        // the difference is 11 minutes, so the else branch removes the count and
                        // the attempt proceeds.
                        if (tsDiff.TotalMinutes < LOGIN_LOCKED_OUT_TIME_MINS)
                        {
                            if (iFailCount >= MAX_LOGIN_ATTEMPTS)
                            {
                                db.Commit();
                                return true;
                            }
                        }
                        else
                        {
                            // Once the window has passed, the stored failures are removed and no
                            // longer count toward the limit, whatever their number.
                            db.RemoveFailedLoginCount(sLoginUsername);
                        }   
                    }
                }
                db.Commit();
            }
            catch (Exception)
            {
                // Any database exception rolls back and falls through to return false, so a read
                // failure never locks an account.
                db.Rollback();
            }
            
            return false;
        }

        /// <summary>
        /// Updates the stored failure count from the result of one attempt, in its own transaction.
        /// Exceptions are rolled back and swallowed, so the login result returned to the caller is
        /// unaffected.
        /// </summary>
        private static void HandleLoginFailCount(cPostGresDatabase db, string sLoginUsername, ELOGINRESULT iLoginResult)
        {
            db.BeginTransaction();
            try
            {
                // Only these three results count as failed logins. Any other result leaves the
                // count as it is. Examples present in this file are AD_NOT_LICENSED,
                // USER_NOT_IN_GROUP, INVALID_CUSTOMER_ID, FAILED_TO_SEND_OTP and
                // WAIT_FOR_GETTING_BACK_SENT_OTP.
                if(iLoginResult == ELOGINRESULT.CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY || 
                    iLoginResult == ELOGINRESULT.USER_DOES_NOT_EXIST ||
                    iLoginResult == ELOGINRESULT.OTP_NOT_VERIFIED)
                {
                    db.UpdateFailedLoginCount(sLoginUsername);
                }
                else if(iLoginResult == ELOGINRESULT.SUCCESS)
                {
                    db.RemoveFailedLoginCount(sLoginUsername);
                }
                
                db.Commit();
            }
            catch (Exception)
            {
                db.Rollback();
            }
        }  

        /// <summary>
        /// Without a logger, only the text goes to the shared access log file and the state is
        /// dropped. Exceptions from either target are swallowed so logging can never abort an
        /// authentication.
        /// </summary>
        static void LogData(IXVELIO.Util.Logger logger, string sLogText, IXVELIO.Util.Logger.LogState logState)
        {
            try
            {
                if (logger == null)
                {
                    Log.Instance.AddAccessToFile(sLogText);
                }
                else
                {
                    logger.Log(sLogText, logState, true, null, Strings.Authentication);
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Combines the rights of all groups with bitwise OR, so the user gets every right any
        /// group grants. For example, rights 5 (0101) and 3 (0011) merge to 7 (0111). A null or
        /// empty list yields 0.
        /// </summary>
        private static int MergeGroupRights(List<Code.MainPlayer.Data.Group> Groups)
        {
            if (Groups == null || Groups.Count == 0)
            {
                return 0;
            }

            int iFinalRights = 0;
            foreach (Code.MainPlayer.Data.Group group in Groups)
            {
                iFinalRights |= group.GroupRights;
            }

            return iFinalRights;
        }

        /// <summary>
        /// Runs one attempt inside a transaction and fills a UserAuthenticationDetails. Most early
        /// exits set loginResult and return after a rollback. Otherwise the final result is
        /// whatever iLoginResult holds at the end. When the directory is enabled, credentials go to
        /// the LDAP Login; otherwise they go to IrisServerAuthenticate. Both report back through
        /// the same set of ref locals.
        /// </summary>
        private static UserAuthenticationDetails AuthenticateUser(AuthenticateParams prms, IXVELIO.Util.Logger logger, string sCustomerID = null, string sFallbackCustomerID = null, int? iGroupID = null, string sGroupName = null, bool bRequire2FA = false)
        {
            UserAuthenticationDetails rv = new UserAuthenticationDetails();

            string sADGroupName = null;
            Annotations.ELOGINRESULT iLoginResult = ELOGINRESULT.UNKNOWN_AUTHENTICATION_ERROR;
            int userID = 0;
            DataRow dr = null;
            string sUserFTP = null;
            string sDomainCode = null;
            bool blacklisted = false;
            bool whitelisted = false;
            bool bMaxConcurrentUsersReached = false;
            string sADFTPSettingsStr = null;
            long iMaxFTPFileSize = 0;
            bool bCurioAccess = false;
            // Stays AllPrivileges unless at least one group is found, in which case the merged
            // group rights replace it.
            int userRights = AllPrivileges;
            cPostGresDatabase.MultiFactorAuthenticationSettings mfaSettings = null;
            bool bMFASettingsExist = false;
            // The licensed two-factor option forces multi-factor checks even when the caller
            // passed bRequire2FA as false.
            var twoFactorAuthV2 = CommonControls.Code.MainPlayer.Applications.LicenseMgr.instance?.IsSet(CommonControls.Code.MainPlayer.Applications.AppParts.TwoFactorAuthenticationV2) == true;
            TwoFactorAuthNet.TwoFactorAuth twoFactorAuth = null;
            List<Code.MainPlayer.Data.Group> Groups = null;

            bool isSSO = false;
            bool isIndividualLicence = false;
            bool isCorporateLicence = false;
            bool bIgnoreHardwareLicense = false;

            try
            {
                LogData(logger, "Authenticate User - Attempting to authenticate user", IXVELIO.Util.Logger.LogState.Information);
                // The transaction opened here is rolled back on every early return below. It is
                // committed only at the end of the success block.
                prms.db.BeginTransaction();

                LogData(logger, "Authenticate User - Checking if LDAP authentication is required", IXVELIO.Util.Logger.LogState.Information);
                // Also fills sADGroupName, which later selects the LDAP settings to decrypt.
                bool ad_flag = IsActiveDirectoryEnabled(ref sADGroupName, prms.db);
                // The corporate license gates the LDAP login. Together with ad_flag, it marks the
                // attempt as SSO, which skips the OTP email step.
                isCorporateLicence = IsActiveDirectoryLicensed(prms.db, prms.serverID, prms.AuthenticationOnly, prms.sLicAppTypeInString, prms.licenseAppVersion);

                bRequire2FA = bRequire2FA || twoFactorAuthV2;

                if (bRequire2FA)
                {
                    LogData(logger, "Authenticate User - Checking if MFA is required", IXVELIO.Util.Logger.LogState.Information);
                    mfaSettings = prms.db.MultiFactorAuthentication_GetSettings();
                    // Multi-factor authentication applies only when a settings row exists and is
                    // enabled. bMFASettingsExist becomes true only if the caller also sent
                    // mfaParams, meaning this is the second round that carries an OTP.
                    if (mfaSettings != null && mfaSettings.is_enabled)
                    {
                        twoFactorAuth = MFAManager.GetTwoFactorAuth();
                        if (prms.mfaParams != null)
                        {
                            bMFASettingsExist = true;
                        }
                    }

                    if (bMFASettingsExist)
                    {
                        bool bOTPVerified = false;
                        try
                        {
                            LogData(logger, "Authenticate User - Performing OTP verification", IXVELIO.Util.Logger.LogState.Information);
                            // The OTP is checked before any password or LDAP check. Any failure
                            // returns OTP_NOT_VERIFIED, which HandleLoginFailCount counts toward
                            // the lockout.
                            bOTPVerified = twoFactorAuth.VerifyCode(prms.mfaParams.secretKey, prms.mfaParams.otp);
                            var sOPTText = "Authenticate User - Result of OPT verification is: " + (bOTPVerified ? "true" : "false");
                            LogData(logger, sOPTText, IXVELIO.Util.Logger.LogState.Information);

                            if (!bOTPVerified)
                            {
                                // Throwing sends a plain mismatch through the same catch as errors
                                // from the verifier, so both produce the same result and log
                                // entry.
                                throw new Exception($"OTP is not verified");
                            }
                        }
                        catch (Exception e)
                        {
                            prms.db.Rollback();
                            rv.errorMessage = e.Message;
                            rv.loginResult = ELOGINRESULT.OTP_NOT_VERIFIED;

                            var sLogText = "Authenticate User - Exception when verifying OTP result. Exception message is: " + e.Message;
                            LogData(logger, sLogText, IXVELIO.Util.Logger.LogState.Fatal);
                            return rv;
                        }
                    }
                }

                if (ad_flag)
                {
                    string sADServer = null;
                    // 389 is the standard LDAP port. It is kept unless
                    // DecryptActiveDirectorySettings replaces it through the ref argument.
                    int iLDAPort = 389; //default
                    bool bLdapSSL = false;

                    LogData(logger, "Authenticate User - Decrypting LDAP server settings", IXVELIO.Util.Logger.LogState.Information);
                    var decrypted = DecryptActiveDirectorySettings(sADGroupName, ref sADServer, ref iLDAPort, ref bLdapSSL);

                    try
                    {
                        if (decrypted)
                        {
                            if (isCorporateLicence)
                            {
                                LogData(logger, "Authenticate User - Attempting to make LDAP login", IXVELIO.Util.Logger.LogState.Information);
                                // Login reports the user ID, the user's database row, licensing
                                // flags, FTP settings and the directory groups through the ref
                                // arguments. These are the same locals the non-directory branch
                                // fills.
                                iLoginResult = Login(prms.db,
                                    prms.clientSideADGroupsAndUser,
                                    prms.serverID,
                                    sADServer,
                                    iLDAPort,
                                    bLdapSSL,
                                    prms.sLoginUsername,
                                    prms.sLoginPassword,
                                    prms.sLicAppTypeInString,
                                    prms.productVersion,
                                    prms.licenseAppVersion,
                                    prms.api,
                                    prms.AuthenticationOnly,
                                    ref userID,
                                    ref dr,
                                    ref sUserFTP,
                                    ref sDomainCode,
                                    ref bIgnoreHardwareLicense,
                                    ref blacklisted,
                                    ref whitelisted,
                                    ref bMaxConcurrentUsersReached,
                                    ref sADFTPSettingsStr,
                                    ref iMaxFTPFileSize,
                                    ref Groups,
                                    ref bCurioAccess,
                                    ref isIndividualLicence,
                                    prms.usernameAuthenticated, logger);
                            }
                            else
                            {
                                LogData(logger, "Authenticate User - Cannot login to LDAP server because the license forbids it", IXVELIO.Util.Logger.LogState.Warning);
                                iLoginResult = ELOGINRESULT.AD_NOT_LICENSED;
                            }
                        }
                        else
                        {
                            LogData(logger, "Authenticate User - Could not decrypt LDAP server settings", IXVELIO.Util.Logger.LogState.Warning);
                            iLoginResult = ELOGINRESULT.ACTIVE_DIRECTORY_SETTINGS_NOT_FOUND;
                        }

                        // Groups are copied into the result even when the login failed, so callers
                        // may see directory groups alongside a failure code.
                        rv.Groups = Groups;

                        if (iLoginResult == ELOGINRESULT.SUCCESS)
                        {
                            LogData(logger, "Authenticate User - Processing groups from LDAP server", IXVELIO.Util.Logger.LogState.Information);
                            //only those enabled groups are supposed to be returned
                            if (Groups != null)
                            {
                                if (Groups.Count == 0)
                                {
                                    prms.db.Rollback();
                                    rv.loginResult = ELOGINRESULT.USER_NOT_IN_GROUP;
                                    return rv;
                                }
                            }
                            else
                            {
                                prms.db.Rollback();
                                rv.loginResult = ELOGINRESULT.USER_NOT_IN_GROUP;
                                return rv;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        prms.db.Rollback();
                        rv.loginResult = ELOGINRESULT.UNKNOWN_AUTHENTICATION_ERROR;
                        rv.errorMessage = e.Message;
                        return rv;
                    }
                }
                else
                {
                    try
                    {
                        // Only an INVALID customer ID stops the attempt here. Any other status
                        // falls through to IrisServerAuthenticate, which also receives sCustomerID
                        // and sFallbackCustomerID.
                        if (sCustomerID != null)
                        {
                            LogData(logger, "Authenticate User - Obtaining license for customer ID: " + sCustomerID + " at server ID: " + prms.serverID, IXVELIO.Util.Logger.LogState.Information);
                            string sLicense = null;
                            Annotations.CUSTOMERID_STATUS cidStatus = Annotations.GetLicenseFromCustomerID(prms.serverID, prms.sLoginUsername, sCustomerID, prms.db, prms.sLicAppTypeInString, prms.licenseAppVersion, ref bIgnoreHardwareLicense, out sLicense);
                            if (cidStatus == Annotations.CUSTOMERID_STATUS.INVALID)
                            {
                                LogData(logger, "Authenticate User - Customer ID: " + sCustomerID + " is invalid", IXVELIO.Util.Logger.LogState.Warning);
                                prms.db.Rollback();
                                rv.loginResult = ELOGINRESULT.INVALID_CUSTOMER_ID;
                                return rv;
                            }
                        }
                        // Fills the same ref outputs as the LDAP Login, for an account of type
                        // IRIS.
                        iLoginResult = Authentication.IrisServerAuthenticate(prms.db,
                            prms.serverID,
                            prms.sLoginUsername,
                            prms.sLoginPassword,
                            prms.sLicAppTypeInString,
                            prms.productVersion,
                            prms.licenseAppVersion,
                            prms.AuthenticationOnly,
                            ref userID,
                            ref dr,
                            ref sUserFTP,
                            ref sDomainCode,
                            ref blacklisted,
                            ref whitelisted,
                            ref bMaxConcurrentUsersReached,
                            ref sADFTPSettingsStr,
                            ref iMaxFTPFileSize,
                            ref bCurioAccess,
                            ref bIgnoreHardwareLicense,
                            ref isIndividualLicence,
                            Code.MainPlayer.Data.Annotations.ACCOUNTTYPE.IRIS, prms.usernameAuthenticated, false, logger, false, sCustomerID, sFallbackCustomerID);

                        // Runs for whatever userID the check left, whether or not the login
                        // succeeded. Null rows are skipped, and each group's rights come from the
                        // group_rights column.
                        DataTable dtGroups = prms.db.Users_GetGroupFromUser(userID);
                        if (dtGroups != null && dtGroups.Rows != null)
                        {
                            LogData(logger, "Authenticate User - Processing Iris groups", IXVELIO.Util.Logger.LogState.Information);
                            Groups = new List<Code.MainPlayer.Data.Group>();
                            foreach (DataRow row in dtGroups.Rows)
                            {
                                if (row != null)
                                {
                                    int gr_id = Convert.ToInt32(row["group_id"]);
                                    int gr_rights = Convert.ToInt32(row["group_rights"]);
                                    string gr_name = row["name"].ToString();

                                    Groups.Add(new Code.MainPlayer.Data.Group(gr_id, gr_name, null, gr_rights));
                                }
                            }

                            rv.Groups = Groups;
                        }
                    }
                    catch (Exception e)
                    {
                        prms.db.Rollback();
                        rv.loginResult = ELOGINRESULT.UNKNOWN_AUTHENTICATION_ERROR;
                        rv.errorMessage = e.Message;
                        return rv;
                    }
                }

                // An attempt counts as SSO when the directory is enabled or a corporate license is
                // held. SSO attempts never receive an OTP email.
                isSSO = ad_flag || isCorporateLicence;
                // Sending an OTP needs a non-SSO attempt that requires multi-factor
                // authentication, with settings enabled, a verifier available, and no OTP supplied
                // by the caller. That means this is the first round.
                if (!isSSO && bRequire2FA && !bMFASettingsExist && mfaSettings != null && mfaSettings.is_enabled && twoFactorAuth != null)
                {
                    // Sending an OTP replaces the result with WAIT_FOR_GETTING_BACK_SENT_OTP or
                    // FAILED_TO_SEND_OTP. The success block below is then skipped and the
                    // transaction rolls back. The client must call again, putting
                    // TwoFactorSecretKey and the emailed code into mfaParams.
                    if (iLoginResult == ELOGINRESULT.SUCCESS || iLoginResult == ELOGINRESULT.NO_GROUP_SELECTED)
                    {
                        MFAManager.TwoFactorAuthData codeResult = MFAManager.GenerateTwoFactorAuthData();
                        string secretKey = codeResult.secretKey;
                        string otp = codeResult.otp;
                        // Only the secret key is returned to the caller. The OTP itself leaves
                        // only through the email.
                        rv.TwoFactorSecretKey = secretKey;

                        string firstName = dr["first_name"].ToString();
                        string lastName = dr["last_name"].ToString();
                        // The login column is used as the recipient address.
                        string email = dr["login"].ToString();

                        LogData(logger, "Authenticate User - Sending OTP email to: " + email, IXVELIO.Util.Logger.LogState.Information);

                        StringBuilder emailSB = new StringBuilder();

                        emailSB.Append("Dear " + firstName + " " + lastName + ",<br>");
                        emailSB.Append("<br>");
                        emailSB.Append("You have accessed Iris for which a One Time Password (OTP) has been generated. Please enter the OTP " + otp);
                        emailSB.Append(" in the Iris application when requested.<br>");
                        emailSB.Append("<br>");
                        emailSB.Append("If you did not attempt sign in to Iris, please contact support@vendor.example.<br>");
                        emailSB.Append("<br>");
                        emailSB.Append("DorsaDex support");

                        // A blank or invalid address ends with FAILED_TO_SEND_OTP and an error
                        // message. HandleLoginFailCount does not count that result as a failed
                        // login.
                        if (email.IsNullOrEmpty(true))
                        {
                            LogData(logger, "Authenticate User - Cannot send OTP email because the email address is blank", IXVELIO.Util.Logger.LogState.Fatal);
                            iLoginResult = ELOGINRESULT.FAILED_TO_SEND_OTP;
                            rv.errorMessage = Strings.InvalidEmail;
                        }
                        else if (!Email.IsValidEmail(email))
                        {
                            LogData(logger, "Authenticate User - Cannot send OTP email because the email address is not a valid email", IXVELIO.Util.Logger.LogState.Fatal);
                            iLoginResult = ELOGINRESULT.FAILED_TO_SEND_OTP;
                            rv.errorMessage = Strings.InvalidEmail;
                        }
                        else
                        {
                            try
                            {
                                Email.SendEmail(mfaSettings.smtp_settings, email, "Your One Time Password", emailSB.ToString());
                                iLoginResult = ELOGINRESULT.WAIT_FOR_GETTING_BACK_SENT_OTP;
                                LogData(logger, "Authenticate User - OTP email successfully sent to: " + email, IXVELIO.Util.Logger.LogState.Fatal);
                            }
                            catch (Exception e)
                            {
                                LogData(logger, "Authenticate User - Failed to send OTP email to: " + email + ". The exception messages is " + e.Message, IXVELIO.Util.Logger.LogState.Fatal);
                                iLoginResult = ELOGINRESULT.FAILED_TO_SEND_OTP;
                                rv.errorMessage = e.Message;
                            }
                        }
                    }
                }

                // Rights are merged only when groups exist. Otherwise userRights keeps its
                // AllPrivileges starting value.
                if (Groups != null && Groups.Count > 0)
                {
                    userRights = MergeGroupRights(Groups);
                    LogData(logger, "The user has group rights value " + userRights.ToString(), Logger.LogState.Information);
                }

                if (iLoginResult == ELOGINRESULT.SUCCESS)
                {
                    // A success with no user row is downgraded to USER_DOES_NOT_EXIST, which
                    // counts toward the lockout.
                    if (dr == null)
                    {
                        LogData(logger, "Authenticate User - The user " + prms.sLoginUsername + " does not exist", IXVELIO.Util.Logger.LogState.Fatal);
                        iLoginResult = ELOGINRESULT.USER_DOES_NOT_EXIST;
                    }
                    else
                    {
                        List<int> user_group_ids = null;
                        if (Groups != null && Groups.Count > 0)
                        {
                            // Only IDs above zero are used for the feature lookup and for
                            // ActionsAfterAuthentication. With no groups, null is passed instead.
                            user_group_ids = Groups.Where(x => x.ID > 0).Select(x => x.ID).ToList();
                        }

                        // groupName is taken from the first group in list order. LoggedInTime is
                        // stored in UTC.
                        rv.user = new Code.MainPlayer.Data.IrisUser
                        {
                            isGroupLicense = isIndividualLicence,
                            ActiveDirectoryLogin = ad_flag,
                            ID = userID,
                            userName = dr["login"].ToString(),
                            rights = userRights,
                            Groups = Groups,
                            groupName = Groups != null && Groups.Count > 0 ? Groups[0].Name : null,
                            license = prms.sLicAppTypeInString == CommonControls.Code.MainPlayer.Applications.AppTypes.APP_TYPE_PLAYER ? null /*the player doesn't store the license*/ : sUserFTP,
                            firstName = dr["first_name"].ToString(),
                            lastName = dr["last_name"].ToString(),
                            company = dr["company"].ToString(),
                            dialling_code = dr["dialling_code"].ToString(),
                            telephone_number = dr["telephone_number"].ToString(),
                            extension = dr["extension"].ToString(),
                            country = dr["country"].ToString(),
                            domain_code = sDomainCode,
                            BlackListed = blacklisted,
                            WhiteListed = whitelisted,
                            MaxConcurrentUsersReached = bMaxConcurrentUsersReached,
                            LoggedInTime = DateTime.Now.ToUniversalTime(),
                            FTPSettings = sADFTPSettingsStr,
                            MaxFTPFileSize = iMaxFTPFileSize,
                            CurioAccess = bCurioAccess,
                            features = null,
                            ignoreHardwareLicense = prms.ignoreHardwareLicense
                        };

                        LogData(logger, "User " + rv.user.userName + " logged in timestamp set to " + rv.user.LoggedInTime.ToString(), Logger.LogState.Information);

                        // Features are loaded only when the user has groups. Otherwise features
                        // stays null, as set in the initializer.
                        if (Groups != null && Groups.Count > 0)
                        {
                            //load all the features related to the user
                            var features = prms.db.Groups_GetGroupFeaturesFromGroups(user_group_ids);
                            if (features != null)
                            {
                                rv.user.features = features.Cast<CommonClass.Applications.FeaturesMgr.Feature>().ToList();
                            }
                        }


                        //log this user in - starting a session
                        DateTime dtTS = rv.user.LoggedInTime.Value;
                        // LoggedInTime was created as UTC, so this conversion yields the same
                        // instant.
                        DateTime utcTS = dtTS.ToUniversalTime();
                        try
                        {
                            //if that's not the api calling then add this user to the attended list
                            Annotations.ActionsAfterAuthentication(prms.db, userID, user_group_ids, prms.machineName, utcTS, prms.sLicAppTypeInString, prms.licenseAppVersion, isIndividualLicence, !prms.AuthenticationOnly && rv.user.LoggedInTime != null, prms.loggedInAWSInstanceID);
                        }
                        catch (Exception ex)
                        {
                            // A failure here changes the result to EXCEPTION but leaves rv.user
                            // filled in. The message carries the stack trace, not the exception
                            // text.
                            iLoginResult = ELOGINRESULT.EXCEPTION;
                            rv.errorMessage = "Sign in failed with exception " + ex.StackTrace;
                        }
                    }

                    LogData(logger, "Authenticate User - User " + prms.sLoginUsername + " has been successfully authenticated", IXVELIO.Util.Logger.LogState.Information);

                    prms.db.Commit();
                }
                else
                {
                    // Every non-success result ends here, including the OTP-waiting and
                    // OTP-failure results, so nothing from those attempts is committed.
                    prms.db.Rollback();
                }
            }
            catch (Exception e)
            {
                // The error message is recorded, but the result stays whatever iLoginResult held
                // when the exception was thrown.
                prms.db.Rollback();
                rv.errorMessage = e.Message;
            }

            rv.loginResult = iLoginResult;

            return rv;
        }

        /// <summary>
        /// Result of one sign-in attempt. user is set only on the success path. TwoFactorSecretKey
        /// is set only when an OTP was generated. prms is never filled in this file.
        /// </summary>
        public class UserAuthenticationDetails
        {
            public ELOGINRESULT loginResult { get; set; }
            public DateTime? lastFailedLoginTime { get; set; }
            public Code.MainPlayer.Data.IrisUser user { get; set; }
            public List<Code.MainPlayer.Data.Group> Groups { get; set; }
            public AuthenticateParams prms { get; set; }
            public string errorMessage { get; set; }
            public string TwoFactorSecretKey { get; set; }
        }

        /// <summary>
        /// Accepts digits plus '.' and '-' in any position, so "555-12.34" passes while "555 1234"
        /// and "+44" fail. An empty string returns true, but the only caller rejects empty numbers
        /// first.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    if (c != '.' && c != '-')
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, returning false with
        /// that failure's message in error. Required text fields are trimmed, and null or
        /// whitespace-only values are rejected. Nothing is saved here.
        /// </summary>
        private bool VerifyAccountDetails(string sLoginEmail, AccountDetails accountDetails, cPostGresDatabase db, ref string error)
        {
            // Accounts that signed in through the directory cannot change their details at all, so
            // no field checks run for them.
            if (annotations.loggedInUser.ActiveDirectoryLogin)
            {
                error = Strings.ChangeUserDetailsNotValidForADAccounts;
                return false;
            }

            string firstName = null;
            if (accountDetails.firstName != null)
                firstName = accountDetails.firstName.Trim();
            if (string.IsNullOrEmpty(firstName))
            {
                error = Strings.PleaseEnterYourFirstName;
                return false;
            }

            string lastName = null;
            if (accountDetails.lastName != null)
                lastName = accountDetails.lastName.Trim();
            if (string.IsNullOrEmpty(lastName))
            {
                error = Strings.PleaseEnterYourLastName;
                return false;
            }

            string company = null;
            if (accountDetails.company != null)
                company = accountDetails.company.Trim();
            if (string.IsNullOrEmpty(company))
            {
                error = Strings.PleaseEnterYourCompany;
                return false;
            }

            string phoneNumber = null;
            if (accountDetails.telephone_number != null)
                phoneNumber = accountDetails.telephone_number.Trim();
            if (string.IsNullOrEmpty(phoneNumber))
            {
                error = Strings.PleaseEnterYourPhoneNumber;
                return false;
            }
            // For example, a phone number "01234 567" fails here because of the inner space.
            // "01234-567" passes.
            if (!IsDigitsOnly(phoneNumber))
            {
                error = Strings.PleaseSpecifyANumericPhoneNumber;
                return false;
            }

            // The dialling code is optional. When given, it must be all digits after trimming, so
            // "44" passes and "+44" is rejected.
            if (!string.IsNullOrEmpty(accountDetails.telephone_dialling_code) && !accountDetails.telephone_dialling_code.Trim().All(char.IsDigit))
            {
                error = Strings.PleaseSpecifyANumericDiallingCode;
                return false;
            }

            if (!string.IsNullOrEmpty(accountDetails.telephone_extension) && !accountDetails.telephone_extension.Trim().All(char.IsDigit))
            {
                error = Strings.PleaseSpecifyANumericPhoneNumberExtension;
                return false;
            }

            string country = null;
            if (accountDetails.country != null)
                country = accountDetails.country.Trim();
            if (string.IsNullOrEmpty(country))
            {
                error = Strings.PleaseEnterYourCountry;
                return false;
            }

            // A non-blank customer ID must exist as a domain code and must not be deactivated for
            // the logged-in user. A blank one skips both checks.
            if (accountDetails.customerID != null)
            {
                var customerID = accountDetails.customerID.Trim();
                if (!string.IsNullOrEmpty(customerID))
                {
                    if (!db.Domain_DomainCodeExists(customerID))
                    {
                        error = Strings.CustomerIDInvalid;
                        return false;
                    }

                    if (db.Domain_DomainCodeIsDeactivated(annotations.loggedInUser.userName, customerID))
                    {
                        error = Strings.CustomerIDInvalidForThisAccount;
                        return false;
                    }
                }
            }

            // The password checks run only when a current or new password is supplied. A
            // confirmPassword on its own does not start them.
            if (accountDetails.currentPassword != null || accountDetails.newPassword != null)
            {
                if (accountDetails.currentPassword == null)
                {
                    error = Strings.PleaseEnterYourCurrentPassword;
                    return false;
                }

                string currentPassword = accountDetails.currentPassword.Trim();
                if (currentPassword == "")
                {
                    error = Strings.PleaseEnterYourCurrentPassword;
                    return false;
                }

                // The current password is verified by looking up sLoginEmail with it. A null
                // result means the pair did not match.
                if (db.Users_GetUserByLogin(sLoginEmail, currentPassword) == null)
                {
                    error = Strings.YourPasswordIsIncorrect;
                    return false;
                }

                if (accountDetails.newPassword == null)
                {
                    error = Strings.PleaseEnterANewPassword;
                    return false;
                }

                string newPassword = accountDetails.newPassword.Trim();

                string confirmPassword = null;
                if (accountDetails.confirmPassword != null)
                {
                    confirmPassword = accountDetails.confirmPassword.Trim(); ;
                }

                if (newPassword.Length == 0)
                {
                    error = Strings.PleaseEnterANewPassword;
                    return false;
                }

                // Both values are compared after trimming. A missing confirmation is null, so it
                // never matches a non-empty new password.
                if (newPassword != confirmPassword)
                {
                    error = Strings.ThePasswordsDoNotMatch;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates, checks any customer ID license, saves through annotations.UpdatteUser, and on
        /// success mirrors the new values onto annotations.loggedInUser. Returns false with a
        /// message in error at the first failing step.
        /// </summary>
        public bool UpdateAccountDetails(string userName, AccountDetails accountDetails, cPostGresDatabase db, ref string error)
        {
            // Validation goes through the AccountManager held by annotations, not through this
            // instance.
            if (!annotations.accountManager.VerifyAccountDetails(userName, accountDetails, db, ref error))
            {
                return false;
            }

            string customerID = null;
            if (accountDetails.customerID != null)
                customerID = accountDetails.customerID.Trim();

            string license = null;
            bool bCurioAccess = false;
            // The license lookup runs only for a non-empty ID. An empty ID skips it, leaving
            // license null and bCurioAccess false for the updates below. Only INVALID, EXPIRED and
            // CANNOT_GET_STATUS stop the update.
            if (customerID != null && !string.IsNullOrEmpty(customerID))
            {
                var status = GetLicenseFromCustomerID(null, annotations.loggedInUser.userName, customerID, db, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString, CommonControls.Code.MainPlayer.ApplicationSettings.Config.LicenseConfig.AppVersion, ref bCurioAccess, out license);
                if (status == CUSTOMERID_STATUS.INVALID)
                {
                    error = Strings.InvalidCustomerID;
                    return false;
                }
                else if (status == CUSTOMERID_STATUS.EXPIRED)
                {
                    error = Strings.CustomerIDNoLongerValid;
                    return false;
                }
                else if (status == CUSTOMERID_STATUS.CANNOT_GET_STATUS)
                {
                    error = Strings.CannotGetCustomerIDDetailsFromServer;
                    return false;
                }
            }

            // Trim on the required fields cannot meet null, because validation already rejected
            // null or blank values. The optional dialling code and extension use ?. instead. A
            // return value of -1 or less is reported as EmailInUse.
            if (annotations.UpdatteUser(annotations.loggedInUser.userName, annotations.loggedInUser.userName, accountDetails.newPassword, accountDetails.firstName.Trim(), accountDetails.lastName.Trim(), accountDetails.company.Trim(), accountDetails.telephone_dialling_code?.Trim(), accountDetails.telephone_number.Trim(), accountDetails.telephone_extension?.Trim(), accountDetails.country.Trim(), customerID, null, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString) > -1)
            {
                annotations.loggedInUser.firstName = accountDetails.firstName.Trim();
                annotations.loggedInUser.lastName = accountDetails.lastName.Trim();
                annotations.loggedInUser.company = accountDetails.company.Trim();
                annotations.loggedInUser.dialling_code = accountDetails.telephone_dialling_code?.Trim();
                annotations.loggedInUser.telephone_number = accountDetails.telephone_number.Trim();
                annotations.loggedInUser.extension = accountDetails.telephone_extension?.Trim();
                annotations.loggedInUser.country = accountDetails.country.Trim();

                // This also runs for an empty customer ID, which stores "" as the domain code and
                // clears CurioAccess.
                if (customerID != null)
                {
                    if (license != null)
                    {
                        annotations.loggedInUser.license = license;
                    }

                    annotations.loggedInUser.CurioAccess = bCurioAccess;
                    annotations.loggedInUser.domain_code = customerID;

                    //set the FTP settings
                    string hwLicToSave = null;
                    // A hardware-based license is built for the user, decrypted and parsed. It is
                    // kept only if it parses and has not expired.
                    string hwLic = CommonControls.Code.MainPlayer.Data.Annotations.CreateServerLicenseFromHardwareLicense(annotations.loggedInUser.userName);
                    var tempLicDetails = IrisLicenseGenerator.LicenseGenerator.ParseLicense(IrisLicenseGenerator.LicenseGenerator.DecryptTrialLicense(hwLic), annotations.loggedInUser.userName, CommonControls.Code.MainPlayer.ApplicationSettings.Config.LicenseConfig.AppVersion, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
                    if (tempLicDetails != null && !IrisLicenseGenerator.LicenseGenerator.LicenseExpired(tempLicDetails))
                    {
                        hwLicToSave = hwLic;
                    }

                    // With an empty customer ID and no hardware license, an empty license is
                    // generated for the user instead.
                    if (customerID == "")
                    {
                        if (hwLic == null)
                        {
                            //if the present license is not an empty license create an empty license and save it
                            hwLicToSave = IrisLicenseGenerator.LicenseGenerator.GenerateEmptyLicense(annotations.loggedInUser.userName, "389210", CommonControls.Code.MainPlayer.ApplicationSettings.Config.LicenseConfig.AppVersion);
                        }
                    }
                    else
                    {
                        //Iris server will reset the FTP settings in the local database. Fetch them and save them in the loggedin user profile
                        db.Domain_GetFTPSettingsFromDomainCode(customerID);
                        annotations.ResetFTP();
                    }

                    // A kept or generated hardware license overrides the customer ID license
                    // assigned above.
                    if (hwLicToSave != null)
                    {
                        annotations.loggedInUser.license = hwLicToSave;
                    }

                    // Recomputes the licensed options after the logged-in user's license and
                    // domain code have changed.
                    Code.MainPlayer.Applications.LicenseMgr.Instance(null).SetLicensedOptionsForIrisServer();
                }

                return true;
            }
            else
            {
                // Any non-success from UpdatteUser is reported as the email being in use.
                error = Strings.EmailInUse;

                return false;
            }
        }

        /// <summary>
        /// Profile form values. A null field means it was not supplied. The password fields are
        /// needed only when changing the password.
        /// </summary>
        public class AccountDetails
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string company { get; set; }
            public string telephone_dialling_code { get; set; }
            public string telephone_number { get; set; }
            public string telephone_extension { get; set; }
            public string country { get; set; }
            public string currentPassword { get; set; }
            public string newPassword { get; set; }
            public string confirmPassword { get; set; }
            public string customerID { get; set; }
        }      
    }
}
