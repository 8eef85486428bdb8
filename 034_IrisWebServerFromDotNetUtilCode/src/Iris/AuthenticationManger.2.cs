/*
 * Authenticates login requests against the database and returns a result object for the caller to
 * serialize. Authenticate handles user logins: it optionally decrypts client Active Directory
 * details, builds a database connection from the shared ConnectionManager credentials, and maps
 * the request onto AuthenticateParams for AccountManager.Authenticate.
 * Authenticate_ForGettingHardwareLicenseFromServer handles a different request: it decrypts one
 * whole parameter string, deserializes and validates it, then calls AutoLoginAuthenticate. Both
 * methods follow the same pattern: early problems return with a specific error code, and anything
 * thrown later is caught and reported as LOGIN_FAIL. Neither method throws to its caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using IrisDB.Encryption;
using IXVELIO.ProgramPattern;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using IXVELIO.Util;
using IrisWebServerLibrary.Database;
using CommonControls.Code.MainPlayer.Projects;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;

namespace IrisWebServerFromDotNetUtil.Code.Iris
{
    public class AuthenticationManger
    {
        public class AuthenticationParamsFromFile
        {
            public string paramsFilePath { get; set;  }
        }

        public class AuthenticationParams
        {
            public class App
            {
                public string id { get;set; }
                public string version { get; set; }

                public int? group_id { get; set; }
            }

            public string username { get; set; }
            /// <summary>
            /// When this object is read or written as JSON, the password goes through
            /// CredentialsEncryptingJsonConverter instead of being handled as a plain string.
            /// </summary>
            [JsonConverter(typeof(CredentialsEncryptingJsonConverter))]
            public string password { get; set; }

            /// <summary>
            /// Used only when app is null. When app is supplied, app.group_id replaces this value,
            /// even if group_id is null.
            /// </summary>
            public int? groupID { get; set; }
            public bool usernameIsAuthenticated { get; set; }

            public App app { get; set; }

            public string customerID { get; set; }
            public string loggedInComputerName { get; set; }

            public AuthenticateParams.MultiFactorAuthentication_Params mfaParams { get; set; }

            public bool useMFA_ifEnabled { get; set; }

            public string serverID { get; set; }

            /// <summary>
            /// When present, this is decrypted and deserialized before any database work. Bad
            /// content ends the call with INVALID_AUTH_PARAMS.
            /// </summary>
            public string encryptedActiveDirectoryDetailsFromClient { get; set; }

            public string loggedInAWSInstanceID { get; set; }
        }

        public class AuthenticationResult
        {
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

            /// <summary>
            /// UNKNOWN comes first, so it is the default value. A successful result keeps ErrorCode
            /// as UNKNOWN because no success code is ever assigned.
            /// </summary>
            public enum eErrorCode
            {
                UNKNOWN,
                FAIL_TO_GET_DB_CREDENTIALS,
                LOGIN_FAIL,
                INVALID_AUTH_PARAMS
            }

            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            /// <summary>
            /// Nullable because it stays null when the call ends before AccountManager.Authenticate
            /// runs, for example on bad parameters or missing credentials.
            /// </summary>
            public ELOGINRESULT? LoginResult { get; set; }
            public UserData User { get; set; }
            /// <summary>
            /// Filled only on a NO_GROUP_SELECTED failure that came with groups, so the caller can
            /// choose one and retry with a group id.
            /// </summary>
            public List<GroupData> Groups { get; set; }
            public UserAuthenticationDetails RawAuthenticateResult { get; set; }
            /// <summary>
            /// Starts as an empty list, so every path can add messages without a null check.
            /// </summary>
            public List<string> ErrMsgs { get; set; } = new List<string>();
        }

        /// <summary>
        /// Never throws to the caller. Success is true only after AccountManager.Authenticate
        /// returns SUCCESS. Otherwise ErrorCode and ErrMsgs say which stage failed, and LoginResult
        /// and RawAuthenticateResult are kept whenever the account check was reached.
        /// </summary>
        public static AuthenticationResult Authenticate(AuthenticationParams authParams, Logger logger)
        {
            AuthenticationResult result = new AuthenticationResult();

            // A null request fails immediately, before any logging or database access.
            if(authParams == null)
            {
                result.ErrorCode = AuthenticationResult.eErrorCode.INVALID_AUTH_PARAMS;
                result.ErrMsgs.Add("Invalid authenticate params");
                return result;
            }

            try
            {
                ClientADGroupsAndUser clientSideADGroupsAndUser = null;
                if (!authParams.encryptedActiveDirectoryDetailsFromClient.IsNullOrEmpty(true))
                {
                    string encryptedActiveDirectoryDetailsFromClient_trimmed = authParams.encryptedActiveDirectoryDetailsFromClient.Trim();
                    // This inner catch returns INVALID_AUTH_PARAMS directly, so bad Active
                    // Directory details are never reported as LOGIN_FAIL by the outer catch.
                    try //serializations could fail (e.g: deserialization due to invalid input), that needs to be caught..
                    {
                        CredentialsEncryptor credsEncryptor = new CredentialsEncryptor();
                        // The value is decrypted first and then deserialized. A decrypt error, a
                        // parse error, and a null result all end up in the catch below.
                        ClientADGroupsAndUser adgroupsAndUser = ClientADGroupsAndUser.Deserialize(credsEncryptor.Decrypt(encryptedActiveDirectoryDetailsFromClient_trimmed));
                        if (adgroupsAndUser == null)
                            throw new Exception("Could not deserialize the active directory details from client");
                        clientSideADGroupsAndUser = adgroupsAndUser;
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCode = AuthenticationResult.eErrorCode.INVALID_AUTH_PARAMS;
                        result.ErrMsgs.Add("Failed to parse encrypted active directory details : " + ex.Message);
                        return result;
                    }
                }

                logger.Log("Iris_Authenticate - Getting database settings", Logger.LogState.INFO);

                // Credentials come from the process-wide ConnectionManager singleton, so every
                // request shares the same database settings.
                var credentials = Singleton<ConnectionManager>.Instance.credentials;

                // Missing credentials get their own error code and return before any connection
                // object is built.
                if (credentials == null)
                {
                    result.ErrorCode = AuthenticationResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    result.ErrMsgs.Add("Could not get database credentials");
                    logger.Log("Iris_Authenticate - Failed to get database credentials", Logger.LogState.INFO);
                    return result;
                }

                // A new connection object is built for each call, from the shared credentials,
                // with write access.
                cPostGresDatabase db = new cPostGresDatabase(
                    host: credentials.Host,
                    port: credentials.Port.ToString(),
                    username: credentials.UserName,
                    password: credentials.Password,
                    isReadOnly: false,
                    noDBName: false);
                

                // Copies the request fields onto the structure that AccountManager.Authenticate
                // consumes. The decrypted Active Directory details are passed along, or null when
                // none were sent.
                AuthenticateParams authenticateParams = new AuthenticateParams();
                authenticateParams.db = db;
                authenticateParams.sLoginUsername = authParams.username;
                authenticateParams.sLoginPassword = authParams.password;
                authenticateParams.usernameAuthenticated = authParams.usernameIsAuthenticated;
                authenticateParams.machineName = authParams.loggedInComputerName;
                authenticateParams.mfaParams = authParams.mfaParams;
                authenticateParams.serverID = authParams.serverID;
                authenticateParams.clientSideADGroupsAndUser = clientSideADGroupsAndUser;
                authenticateParams.loggedInAWSInstanceID = authParams.loggedInAWSInstanceID;

                logger.Log("Iris_Authenticate - Trying to authenticate " + authParams.username, Logger.LogState.INFO);

                var app = authParams.app;

                // With an app, the call becomes a license-checked application login. Without one,
                // AuthenticationOnly is set instead and no license fields are filled.
                if(app != null)
                {
                    // The trim changes the caller's App object in place, so the JSON logged
                    // further down shows the trimmed values.
                    if(app.id != null)
                        app.id = app.id.Trim();
                    if(app.version != null)
                        app.version = app.version.Trim();

                    // Id and version must both be present after trimming. Throwing here sends the
                    // call to the outer catch as LOGIN_FAIL.
                    if(StringExtensions.IsNullOrEmpty(app.id) || StringExtensions.IsNullOrEmpty(app.version))
                    {
                        logger.Log("Iris_Authenticate - APP ID and version not supplied", Logger.LogState.ERROR);
                        throw new Exception("Please provide both app id and version to authenticate");
                    }

                    Version version = null;
                    try
                    {
                        // System.Version needs two to four numeric parts. For example, "5.1"
                        // parses, but "5" or "v5.1" throws and becomes the "Could not parse app
                        // version" failure.
                        version = new Version(app.version);
                    }
                    catch (Exception)
                    {
                        logger.Log("Iris_Authenticate - Could not parse app version", Logger.LogState.ERROR);
                        throw new Exception("Could not parse app version");
                    }

                    // The same parsed version is used as both the license version and the product
                    // version.
                    authenticateParams.sLicAppTypeInString = app.id;
                    authenticateParams.licenseAppVersion = version;
                    authenticateParams.productVersion = version;
                }
                else
                {
                    authenticateParams.AuthenticationOnly = true;
                }

                var customerID = authParams.customerID;
                var groupID = authParams.groupID;

                if (app != null)
                {
                    // For application logins the group always comes from app.group_id, and the
                    // top-level groupID is discarded.
                    groupID = app.group_id;
                    logger.Log("Iris_Authenticate - For Application login : " + JsonConvert.SerializeObject(app), Logger.LogState.INFO);
                }

                if (groupID.HasValue)
                {
                    logger.Log("Iris_Authenticate - Authenticate with selected group with ID  " + groupID.Value.ToString() + " *", Logger.LogState.INFO);
                }

                logger.Log("Iris_Authenticate - Retrieved database settings. Preparing for authentication.", Logger.LogState.INFO);
                // Everything before this point is preparation. The actual credential, group, MFA
                // and license decisions happen inside AccountManager.Authenticate, and only its
                // loginResult is inspected here.
                var authenticationResult = AccountManager.Authenticate(authenticateParams, customerID, groupID, null, authParams.useMFA_ifEnabled, logger);

                var loginResult = authenticationResult.loginResult;

                // These are stored before the success check, so a failed login still reports the
                // raw result and the login code after the throw below.
                result.RawAuthenticateResult = authenticationResult;
                result.LoginResult = loginResult;

                logger.Log("Login result code: " + authenticationResult.loginResult.ToString(), Logger.LogState.INFO);

                if (loginResult != ELOGINRESULT.SUCCESS)
                {
                    // On NO_GROUP_SELECTED, any groups returned are copied into result.Groups
                    // before the throw. The catch block does not clear them, so they reach the
                    // caller together with LOGIN_FAIL.
                    if (loginResult == ELOGINRESULT.NO_GROUP_SELECTED && !authenticationResult.Groups.IsNullOrEmpty())
                    {
                        result.Groups = authenticationResult.Groups.Select(g => new AuthenticationResult.GroupData { id = g.ID, name = g.Name }).ToList();
                    }
                    logger.Log("Iris_Authenticate - Failed to authenticate", Logger.LogState.ERROR);
                    // Any non-SUCCESS code is turned into an exception, so all login failures
                    // share the LOGIN_FAIL path in the catch.
                    throw new Exception("Failed to authenticate");
                }

                IrisUser user = authenticationResult.user;

                // If the login succeeds but no user object comes back, Success is still set to
                // true and User stays null.
                if(authenticationResult.loginResult == ELOGINRESULT.SUCCESS && user != null)
                {
                    result.User = new AuthenticationResult.UserData
                    {
                        id = user.ID,
                        login = user.userName,
                        firstName = user.firstName,
                        lastName = user.lastName,
                        groupId = user.GroupIDs != null && user.GroupIDs.Count > 0 ? user.GroupIDs[0] : 1,
                        groupName = user.groupName,
                        groups = user.Groups.IsNullOrEmpty() ? null : user.Groups.Select(g => new AuthenticationResult.GroupData { id = g.ID, name = g.Name }).ToList(),
                        isActiveDirectoryLogin = user.ActiveDirectoryLogin
                    };

                    // productID is set only for application logins, because sLicAppTypeInString is
                    // assigned only when an app was supplied.
                    if (!authenticateParams.sLicAppTypeInString.IsNullOrEmpty())
                    {
                        result.User.productID = authenticateParams.sLicAppTypeInString;
                    }
                }

                result.Success = true;

            }
            catch(Exception ex)
            {
                logger.Log("Iris_Authenticate exception: " + ex.Message, Logger.LogState.ERROR);
                result.ErrorCode = AuthenticationResult.eErrorCode.LOGIN_FAIL;
                result.ErrMsgs.Add(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Request shape for the hardware-license authentication. It arrives as one encrypted JSON
        /// string, not as separate fields.
        /// </summary>
        public class AuthenticationParams_ForGettingHardwareLicenseFromServer
        {
            public class App
            {
                public string id { get; set; }
                public string version { get; set; }
            }

            public string hostID { get; set; }
            public string instanceNumber { get; set; }
            public App app { get; set; }
            public string customerID { get; set; }
            public string loggedInComputerName { get; set; }
            public string serverID { get; set; }

            /// <summary>
            /// Returns null instead of throwing, both for empty input and for JSON that cannot be
            /// parsed. Callers test for null rather than catching exceptions.
            /// </summary>
            public static AuthenticationParams_ForGettingHardwareLicenseFromServer Deserialize(string json)
            {
                if (json.IsNullOrEmpty(true))
                    return null;

                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<AuthenticationParams_ForGettingHardwareLicenseFromServer>(json);
                }
                catch(Exception)
                {

                }
                return null;
            }

            public class ValidateResult : IrisWebServerLibrary.Generic.LogicResult { }

            /// <summary>
            /// Checks every required field and collects one message for each missing field, instead
            /// of stopping at the first. A request missing both hostID and serverID therefore gets
            /// two messages.
            /// </summary>
            public ValidateResult CheckIsValid()
            {
                ValidateResult result = new ValidateResult();

                if (hostID.IsNullOrEmpty(true))
                {
                    result.ErrMsgs.Add("Please provide host ID");
                }

                if(instanceNumber.IsNullOrEmpty(true))
                {
                    result.ErrMsgs.Add("Please provide instance number");
                }

                // The app id and version are checked only when app is present. A missing app
                // produces a single message rather than three.
                if(app == null)
                {
                    result.ErrMsgs.Add("Please provide app information");
                }
                else
                {
                    if (app.id.IsNullOrEmpty(true))
                    {
                        result.ErrMsgs.Add("Please provide app id");
                    }

                    if (app.version.IsNullOrEmpty(true))
                    {
                        result.ErrMsgs.Add("Please provide app version");
                    }
                }

                if(customerID.IsNullOrEmpty(true))
                {
                    result.ErrMsgs.Add("Please provide customer id");
                }

                if(loggedInComputerName.IsNullOrEmpty(true))
                {
                    result.ErrMsgs.Add("Please provide log in computer name");
                }

                if(serverID.IsNullOrEmpty(true))
                {
                    result.ErrMsgs.Add("Please provide server id");
                }

                // Success is derived from the message list, so adding a new check only needs to
                // add a message.
                result.Success = result.ErrMsgs.IsNullOrEmpty();

                return result;
            }

        }

        /// <summary>
        /// Mirrors AuthenticationResult with the same error codes, but it carries the auto-login
        /// raw result and no user or group data.
        /// </summary>
        public class Authenticate_ForGettingHardwareLicenseFromServer_Result
        {
            public enum eErrorCode
            {
                UNKNOWN,
                FAIL_TO_GET_DB_CREDENTIALS,
                LOGIN_FAIL,
                INVALID_AUTH_PARAMS
            }

            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public ELOGINRESULT? LoginResult { get; set; }
            public AutoLoginAuthenticateResults RawAuthenticateResult { get; set; }

            public List<string> ErrMsgs { get; set; } = new List<string>();
        }

        /// <summary>
        /// Expects the full set of parameters encrypted as one string. Like Authenticate, it never
        /// throws to the caller. Parameter problems give INVALID_AUTH_PARAMS, missing credentials
        /// give FAIL_TO_GET_DB_CREDENTIALS, and everything later gives LOGIN_FAIL.
        /// </summary>
        public static Authenticate_ForGettingHardwareLicenseFromServer_Result Authenticate_ForGettingHardwareLicenseFromServer(string encryptedParams, Logger logger)
        {
            Authenticate_ForGettingHardwareLicenseFromServer_Result result = new Authenticate_ForGettingHardwareLicenseFromServer_Result();

            if (encryptedParams.IsNullOrEmpty())
            {
                result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.INVALID_AUTH_PARAMS;
                result.ErrMsgs.Add("Invalid authenticate params");
                return result;
            }
            try
            {
                AuthenticationParams_ForGettingHardwareLicenseFromServer authParams = null;

                try
                {
                    CredentialsEncryptor credsEncryptor = new CredentialsEncryptor();
                    // A decrypt failure is swallowed here and, like a failed deserialize, leaves
                    // authParams null. Both cases produce the same "Could not deserialize"
                    // message.
                    authParams = AuthenticationParams_ForGettingHardwareLicenseFromServer.Deserialize(credsEncryptor.Decrypt(encryptedParams));
                }
                catch(Exception)
                {
                }

                if (authParams == null)
                {
                    result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.INVALID_AUTH_PARAMS;
                    result.ErrMsgs.Add("Could not deserialize the params");
                    return result;
                }


                // Validation runs before the version is parsed, so app and app.version are known
                // to be present when the Version constructor runs.
                var checkValidResult = authParams.CheckIsValid();

                // All validation messages are copied over, so the caller sees every missing field
                // at once.
                if (!checkValidResult.Success)
                {
                    result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.INVALID_AUTH_PARAMS;
                    result.ErrMsgs.AddRange(checkValidResult.ErrMsgs);
                    return result;
                }
                

                Version version = null;
                // A parse failure is swallowed here and detected through the null check below.
                // That check throws into the outer catch, so a bad version is reported as
                // LOGIN_FAIL rather than INVALID_AUTH_PARAMS.
                try
                {
                    version = new Version(authParams.app.version);
                }
                catch (Exception)
                {

                }

                if (version == null)
                {
                    logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Could not parse app version", Logger.LogState.ERROR);
                    throw new Exception("Could not parse app version");
                }

                logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Getting database settings", Logger.LogState.INFO);

                // This is the same shared singleton credential source that Authenticate uses.
                var credentials = Singleton<ConnectionManager>.Instance.credentials;

                if (credentials == null)
                {
                    result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    result.ErrMsgs.Add("Could not get database credentials");
                    logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Failed to get database credentials", Logger.LogState.INFO);
                    return result;
                }

                cPostGresDatabase db = new cPostGresDatabase(
                    host: credentials.Host,
                    port: credentials.Port.ToString(),
                    username: credentials.UserName,
                    password: credentials.Password,
                    isReadOnly: false,
                    noDBName: false);

                // The parsed version is passed twice, in the same way Authenticate uses it as both
                // the license version and the product version.
                var authenticationResult = CommonControls.Code.MainPlayer.Data.Annotations.AutoLoginAuthenticate(db,
                                                                                                                    authParams.serverID,
                                                                                                                    authParams.hostID,
                                                                                                                    authParams.instanceNumber,
                                                                                                                    authParams.customerID,
                                                                                                                    authParams.app.id,
                                                                                                                    version,
                                                                                                                    version,
                                                                                                                    authParams.loggedInComputerName);

                var loginResult = authenticationResult.result;

                // Stored before the success check, so a rejected auto-login still reports its raw
                // result and code.
                result.RawAuthenticateResult = authenticationResult;
                result.LoginResult = loginResult;

                // A non-SUCCESS result is turned into an exception and reported by the catch below
                // as LOGIN_FAIL.
                if (loginResult != ELOGINRESULT.SUCCESS)
                {
                    logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Failed to authenticate", Logger.LogState.ERROR);
                    throw new Exception("Failed to authenticate");
                }
                
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.ErrorCode = Authenticate_ForGettingHardwareLicenseFromServer_Result.eErrorCode.LOGIN_FAIL;
                result.ErrMsgs.Add(ex.Message);
            }
            

            return result;
        }
    }
}
