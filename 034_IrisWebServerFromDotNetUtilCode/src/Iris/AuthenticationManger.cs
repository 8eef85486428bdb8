/*
 * Authenticates Iris users against the database and, separately, handles an encrypted auto-login
 * request for obtaining a hardware license from the server. Both entry points follow the same
 * path: check the input, read database credentials from the shared ConnectionManager.Instance,
 * build a cPostGresDatabase, call the matching authentication routine and copy its outcome into a
 * result object. Exceptions raised along the way are caught inside each method and turned into
 * LOGIN_FAIL plus the exception message, so callers read Success, ErrorCode and ErrMsgs instead of
 * catching. In Authenticate, client-supplied encrypted Active Directory details are decrypted and
 * parsed before the database is touched, and a failure there ends the call early.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Projects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using IrisDB.Encryption;
using IrisWebServerLibrary.Database;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Security.Cryptography;
using IXVELIO.Util;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;

namespace IrisWebServerFromDotNetUtil.Code.Iris
{
    public class AuthenticationManger
    {
        public class AuthenticationParamsFromFile
        {
            public string paramsFilePath { get; set; }
        }

        public class AuthenticationParams
        {
            public string username { get; set; }

            /// <summary>
            /// Json.NET routes this property through CredentialsEncryptingJsonConverter whenever
            /// the object is serialized or deserialized, so its text form depends on that converter
            /// rather than being the raw string.
            /// </summary>
            [JsonConverter(typeof(CredentialsEncryptingJsonConverter))]
            public string password { get; set; }
            /// <summary>
            /// Used only when app is null. When app is supplied, app.group_id replaces it, even if
            /// that value is null.
            /// </summary>
            public int? groupID { get; set; }
            public bool usernameIsAuthenticated { get; set; }
            /// <summary>
            /// A null app marks the request AuthenticationOnly, and no license app type or version
            /// is set.
            /// </summary>
            public App app { get; set; }
            public class App
            {
                public string id { get; set; }
                public string version { get; set; }
                public int? group_id { get; set; }
            }
            public string customerID { get; set; }
            public string fallbackCustomerID { get; set; }
            public string loggedInComputerName { get; set; }
            public AuthenticateParams.MultiFactorAuthentication_Params mfaParams { get; set; }
            public bool useMFA_ifEnabled { get; set; }

            public string serverID { get; set; }

            /// <summary>
            /// Decrypted with CredentialsEncryptor and parsed by ClientADGroupsAndUser.Deserialize.
            /// Any failure ends the call with INVALID_AUTH_PARAMS.
            /// </summary>
            public string encryptedActiveDirectoryDetailsFromClient { get; set; }

            public string loggedInAWSInstanceID { get; set; }
        }
        public class AuthenticationResult
        {
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            /// <summary>
            /// UNKNOWN is the default value, so a successful result keeps UNKNOWN as its ErrorCode.
            /// </summary>
            public enum eErrorCode
            {
                UNKNOWN,
                FAIL_TO_GET_DB_CREDENTIALS,
                LOGIN_FAIL,
                INVALID_AUTH_PARAMS,
            }
            /// <summary>
            /// Stays null when the call fails before AccountManager.Authenticate returns.
            /// </summary>
            public ELOGINRESULT? LoginResult { get; set; }
            public UserData User { get; set; }
            /// <summary>
            /// Filled only when the login result is NO_GROUP_SELECTED and the user has groups. It
            /// is still returned even though Success is false in that case.
            /// </summary>
            public List<GroupData> Groups { get; set; }
            /// <summary>
            /// Plain public fields; Json.NET serializes them the same way as properties.
            /// </summary>
            public class UserData
            {
                public int id;
                public string login;
                public string firstName;
                public string lastName;
                public int? groupId;
                public string groupName;
                public List<GroupData> groups;
                public bool isActiveDirectoryLogin;
                public string productID;
            }
            public class GroupData
            {
                public int id { get; set; }
                public string name { get; set; }
            }
            public List<string> ErrMsgs { get; set; } = new List<string>();
            /// <summary>
            /// Kept for every completed AccountManager call, including failed logins.
            /// </summary>
            public UserAuthenticationDetails RawAuthenticateResult { get; set; }

        }

        /// <summary>
        /// Builds AuthenticateParams from the request, picks the group ID and app licence data,
        /// runs AccountManager.Authenticate and maps the returned user and groups into plain result
        /// types. Early problems return INVALID_AUTH_PARAMS or FAIL_TO_GET_DB_CREDENTIALS.
        /// Everything thrown later, including a failed login, becomes LOGIN_FAIL.
        /// </summary>
        public static AuthenticationResult Authenticate(AuthenticationParams authParams, Logger logger) 
        {
            AuthenticationResult aResult = new AuthenticationResult();

            // This check sits outside the try block, so it must stay ahead of any dereference of
            // authParams.
            if (authParams == null)
            {
                aResult.ErrorCode = AuthenticationResult.eErrorCode.INVALID_AUTH_PARAMS;
                aResult.ErrMsgs.Add("Invalid authenticate params");
                return aResult;
            }

            try
            {
                //get client side AD group info if client supplied it
                ClientADGroupsAndUser clientSideADGroupsAndUser = null;

                if (!authParams.encryptedActiveDirectoryDetailsFromClient.IsNullOrEmpty(true))
                {
                    // The string is trimmed before decryption, so surrounding whitespace from the
                    // client does not reach the decryptor.
                    string json = authParams.encryptedActiveDirectoryDetailsFromClient.Trim();
                    try
                    {
                        clientSideADGroupsAndUser = ClientADGroupsAndUser.Deserialize(
                                                            new CredentialsEncryptor().Decrypt(json)
                                                        );

                        // A null parse result is turned into an exception so that decrypt and
                        // parse failures share one catch and one error code.
                        if (clientSideADGroupsAndUser == null) {
                            throw new Exception("Could not deserialize the active directory details from client");
                        }
                    }
                    catch (Exception e) {
                        aResult.ErrorCode = AuthenticationResult.eErrorCode.INVALID_AUTH_PARAMS;
                        aResult.ErrMsgs.Add($"Failed to parse encrypted active directory details : {e.Message}");
                        return aResult;
                    }
                }

                logger.Log("Iris_Authenticate - Getting database settings", Logger.LogState.Info, true, null, "Authentication");

                // The credentials come from a process-wide singleton. A null value is reported
                // without throwing, so ErrorCode is FAIL_TO_GET_DB_CREDENTIALS rather than
                // LOGIN_FAIL.
                var dbCredentials = ConnectionManager.Instance.credentials;
                if (dbCredentials == null)
                {
                    aResult.ErrorCode = AuthenticationResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    aResult.ErrMsgs.Add("Could not get database credentials");
                    logger.Log($"Iris_Authenticate - Failed to get database credentials", Logger.LogState.Info, true, null, "Authentication");
                    return aResult;
                }
                
                //instanciate BD
                cPostGresDatabase db = new cPostGresDatabase(

                                                dbCredentials.Host,
                                                dbCredentials.Port.ToString(),
                                                dbCredentials.UserName,
                                                dbCredentials.Password,
                                                false,
                                                false
                                             );
                // Copies the request fields across one to one; the app licence fields and the
                // group are added below.
                AuthenticateParams p = new AuthenticateParams();
                p.db                    = db;
                p.sLoginUsername        = authParams.username;
                p.sLoginPassword        = authParams.password;
                p.usernameAuthenticated = authParams.usernameIsAuthenticated;
                p.machineName           = authParams.loggedInComputerName;
                p.mfaParams             = authParams.mfaParams;
                p.serverID              = authParams.serverID;
                p.clientSideADGroupsAndUser = clientSideADGroupsAndUser;
                p.loggedInAWSInstanceID = authParams.loggedInAWSInstanceID;
                logger.Log($"Iris_Authenticate - Trying to authenticate {authParams.username}", Logger.LogState.Info, true, null, "Authentication");

                var app = authParams.app;
                if (app != null)
                {
                    // Trimming comes before the emptiness check, so whitespace-only values are
                    // rejected. The trimmed values are written back into the caller's app object,
                    // and they are the ones logged and used as productID.
                    if (app.id != null) { app.id = app.id.Trim(); }
                    if (app.version != null) { app.version = app.version.Trim(); }

                    if (app.id.IsNullOrEmpty(false) || app.version.IsNullOrEmpty(false))
                    {
                        logger.Log($"Iris_Authenticate - APP ID and version not supplied", Logger.LogState.Error, true, null, "Authentication");
                        // Thrown exceptions reach the outer catch, which reports LOGIN_FAIL with
                        // this message.
                        throw new Exception("Please provide both app id and version to authenticate");
                    }

                    Version version = null;
                    try
                    {
                        version = new Version(app.version);
                    }
                    catch (Exception)
                    {
                        logger.Log($"Iris_Authenticate - Could not parse app version", Logger.LogState.Error, true, null, "Authentication");
                        throw new Exception("Could not parse app version");
                    }
                    // The same Version is used for both the licence check and the product version.
                    p.sLicAppTypeInString = app.id;
                    p.licenseAppVersion   = version;
                    p.productVersion      = version;
                }
                else
                {
                    p.AuthenticationOnly = true;
                }

                // If app is present, its group_id always wins. For example, groupID = 3 with
                // app.group_id = null sends null.
                var groupId = authParams.groupID;
                if (app != null) {
                    groupId = app.group_id;
                    logger.Log($"Iris_Authenticate - For Application login : {JsonConvert.SerializeObject(app)}", Logger.LogState.Info, true, null, "Authentication");
                }
                
                if (groupId.HasValue)
                {
                    logger.Log($"Iris_Authenticate - Authenticate with selected group with ID  {groupId.Value} *", Logger.LogState.Info, true, null, "Authentication");
                }

                logger.Log($"Iris_Authenticate - Retrieved database settings. Preparing for authentication.", Logger.LogState.Info, true, null, "Authentication");

                var authRes = AccountManager.Authenticate(

                    p,

                    authParams.customerID,
                    authParams.fallbackCustomerID,

                    groupId,

                    null,

                    authParams.useMFA_ifEnabled,
                    logger

                 );

                ELOGINRESULT resultCode = authRes.loginResult;
                aResult.RawAuthenticateResult = authRes;
                aResult.LoginResult            = resultCode;

                logger.Log("Login result code: " + authRes.loginResult.ToString(), Logger.LogState.Info, true, null, "Authentication");

               // Every non-success code throws, so the outer catch sets LOGIN_FAIL. LoginResult
               // and RawAuthenticateResult were already set and still tell the caller the exact
               // reason.
               if (resultCode != ELOGINRESULT.SUCCESS)
                {
                    if (resultCode == ELOGINRESULT.NO_GROUP_SELECTED && !authRes.Groups.IsNullOrEmpty())
                    {
                        aResult.Groups = authRes.Groups.Select(g => new AuthenticationResult.GroupData()
                        { id = g.ID, name = g.Name }).ToList();
                    }

                    logger.Log("Iris_Authenticate - Failed to authenticate", Logger.LogState.Error, true, null, "Authentication");
                    throw new Exception("Failed to authenticate");
                }

                var user = authRes.user;
                // The user is mapped only when the result code compares equal to zero and a user
                // object exists. Otherwise Success is still set with User left null.
                if (authRes.loginResult == 0 && user != null)
                {
                    // groupId takes the first entry of GroupIDs, or 1 when that list is null or
                    // empty. groups is null rather than an empty list when the user has no groups.
                    aResult.User = new AuthenticationResult.UserData()
                    {
                        id        = user.ID,
                        login     = user.userName,
                        firstName = user.firstName,
                        lastName  = user.lastName,
                        groupId   = (user.GroupIDs != null && user.GroupIDs.Count > 0) ? user.GroupIDs[0] : 1,
                        groupName = user.groupName,
                        groups    = (user.Groups.IsNullOrEmpty()) ? null :
                                    user.Groups.Select(g => new AuthenticationResult.GroupData()
                                    {
                                        id    = g.ID,
                                        name  = g.Name
                                    }).ToList(),

                        isActiveDirectoryLogin = user.ActiveDirectoryLogin,

                    };

                    // productID is set only for application logins, because sLicAppTypeInString is
                    // assigned only when app was supplied.
                    if (!p.sLicAppTypeInString.IsNullOrEmpty(false)) {
                        aResult.User.productID = p.sLicAppTypeInString;
                    }
                }

                aResult.Success = true;
            }
            catch (Exception e)
            {
                // The message of any exception above, including the deliberate ones, becomes the
                // single error text.
                logger.Log($"Iris_Authenticate exception: {e.Message}", Logger.LogState.Error, true, null, "Authentication");
                aResult.ErrorCode = AuthenticationResult.eErrorCode.LOGIN_FAIL;
                aResult.ErrMsgs.Add(e.Message);
            }

            return aResult;
        }

        public class AuthenticationParams_ForGettingHardwareLicenseFromServer {
            
            public string hostID { get; set; }
            public string instanceNumber { get; set; }
            public App app { get; set; }
            public string customerID { get; set; }
            public string loggedInComputerName { get; set; }

            public string serverID { get; set; }

            /// <summary>
            /// Returns null for null, empty or malformed JSON instead of throwing, so the caller
            /// tests for null only.
            /// </summary>
            public static AuthenticationParams_ForGettingHardwareLicenseFromServer Deserialize(string json) {
                if (json.IsNullOrEmpty(true)) { return null; }
                try {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<AuthenticationParams_ForGettingHardwareLicenseFromServer>(json);
                }
                catch (Exception) { }
                return null;
            }

            /// <summary>
            /// Runs every check instead of stopping at the first gap, so one response lists all the
            /// missing fields. The version format is not checked here.
            /// </summary>
            public ValidateResult CheckIsValid() { //for validation only
                ValidateResult result = new ValidateResult();

                if (this.hostID.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide host ID"); }
                if (this.instanceNumber.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide instance number"); }

                if (this.app == null) { result.ErrMsgs.Add("Please provide app information"); }
                else 
                {
                    if (this.app.id.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide app id"); }
                    if (this.app.version.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide app version"); }
                }

                if (this.customerID.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide customer id"); }
                if (this.loggedInComputerName.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide log in computer name"); }

                if (this.serverID.IsNullOrEmpty(true)) { result.ErrMsgs.Add("Please provide server id"); }

                // Success is true only when no message was added.
                result.Success = result.ErrMsgs.IsNullOrEmpty();

                return result;
            }

            public class App
            {
                public string id { get; set; }
                public string version { get; set; }
            }

            public class ValidateResult : IrisWebServerLibrary.Generic.LogicResult
            {
            }
        }

        public class Authenticate_ForGettingHardwareLicenseFromServer_Result
        {
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public enum eErrorCode
            {
                UNKNOWN,
                FAIL_TO_GET_DB_CREDENTIALS,
                LOGIN_FAIL,
                INVALID_AUTH_PARAMS,
            }
            public ELOGINRESULT? LoginResult { get; set; }
            public List<string> ErrMsgs { get; set; } = new List<string>();
            public AutoLoginAuthenticateResults RawAuthenticateResult { get; set; }
        }

        /// <summary>
        /// Decrypts and parses the request, validates it, then calls AutoLoginAuthenticate with the
        /// host ID, instance number, customer, app and computer name. Input problems give
        /// INVALID_AUTH_PARAMS, a null credential set gives FAIL_TO_GET_DB_CREDENTIALS, and
        /// anything thrown later gives LOGIN_FAIL.
        /// </summary>
        public static Authenticate_ForGettingHardwareLicenseFromServer_Result Authenticate_ForGettingHardwareLicenseFromServer(string encryptedParams, Logger logger)
        {
            Authenticate_ForGettingHardwareLicenseFromServer_Result result = new Authenticate_ForGettingHardwareLicenseFromServer_Result();

            if (encryptedParams.IsNullOrEmpty(false))
            {
                result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.INVALID_AUTH_PARAMS;
                result.ErrMsgs.Add("Invalid authenticate params");
                return result;
            }

            try
            {
                AuthenticationParams_ForGettingHardwareLicenseFromServer aParams = null;
                // Decryption errors and malformed JSON both end as a null aParams, handled by the
                // check below.
                try {
                    aParams = AuthenticationParams_ForGettingHardwareLicenseFromServer.Deserialize(
                                                new CredentialsEncryptor().Decrypt(encryptedParams)
                                            );
                }
                catch (Exception) { }

                if (aParams == null) {
                    result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.INVALID_AUTH_PARAMS;
                    result.ErrMsgs.Add("Could not deserialize the params");
                    return result;
                }

                // All validation messages are passed through to the caller together.
                var validResult = aParams.CheckIsValid();
                if (!validResult.Success) {
                    result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.INVALID_AUTH_PARAMS;
                    result.ErrMsgs.AddRange(validResult.ErrMsgs);
                    return result;
                }

                Version app_version = null;
                try
                {
                    // A version that System.Version cannot parse, such as "7", throws below and is
                    // reported as LOGIN_FAIL, not INVALID_AUTH_PARAMS.
                    app_version = new Version(aParams.app.version);
                }
                catch (Exception)
                {
                }
                if (app_version == null)
                {
                    logger.Log($"Iris_Authenticate__for_getting_hardware_license_from_server - Could not parse app version", Logger.LogState.Error, true, null, "Authentication");
                    throw new Exception("Could not parse app version");
                }

                logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Getting database settings", Logger.LogState.Info, true, null, "Authentication");

                var dbCredentials = ConnectionManager.Instance.credentials;
                if (dbCredentials == null)
                {
                    result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    result.ErrMsgs.Add("Could not get database credentials");
                    logger.Log($"Iris_Authenticate__for_getting_hardware_license_from_server - Failed to get database credentials", Logger.LogState.Info, true, null, "Authentication");
                    return result;
                }
                cPostGresDatabase db = new cPostGresDatabase(

                                                dbCredentials.Host,
                                                dbCredentials.Port.ToString(),
                                                dbCredentials.UserName,
                                                dbCredentials.Password,
                                                false,
                                                false
                                             );

                // The same parsed version is passed for both version arguments.
                var resObj = CommonControls.Code.MainPlayer.Data.Annotations.AutoLoginAuthenticate(db, aParams.serverID, aParams.hostID, aParams.instanceNumber,
                                                                    aParams.customerID, aParams.app.id, app_version, app_version,
                                                                    aParams.loggedInComputerName);

                ELOGINRESULT resultCode = resObj.result;
                result.RawAuthenticateResult = resObj;
                result.LoginResult = resultCode;

                // The raw result and code are stored before this check, so they survive the thrown
                // exception.
                if (resultCode != ELOGINRESULT.SUCCESS)
                {
                    logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Failed to authenticate", Logger.LogState.Error, true, null, "Authentication");
                    throw new Exception("Failed to authenticate");
                }

                result.Success = true;
            }
            catch (Exception e)
            {
                // This catch does not log, unlike the one in Authenticate; messages logged above
                // cover only the version and login failures.
                result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.LOGIN_FAIL;
                result.ErrMsgs.Add(e.Message);
            }

            return result;
        }
    }
}
