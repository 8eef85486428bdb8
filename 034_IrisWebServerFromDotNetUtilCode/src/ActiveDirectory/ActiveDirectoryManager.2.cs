/*
 * Wraps the Active Directory lookups in CommonControls ActiveDirectoryUtils behind three static
 * entry points that take request objects and return result objects instead of throwing on bad
 * input. GetGroups and GetGroupsByUser validate the credentials and call the utility. They then
 * copy its group details into GroupData lists, and report failure through an error code and
 * messages. Authenticate also handles the pre-authenticated-username path, which swaps in LDAP
 * query credentials read from the Postgres database. No state is kept between calls, and each call
 * builds a fresh result whose Success defaults to false and ErrorCode to the enum's first member,
 * OTHERS.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using IXVELIO.DataTypeHandle;

namespace IrisWebServerFromDotNetUtil.Code.ActiveDirectory
{
    public class ActiveDirectoryManager
    {
        /// <summary>
        /// Input to GetGroups. search and objectGUIDs go straight to the utility, and a null
        /// maxNoOfGroups is sent as 0.
        /// </summary>
        public class GetGroupsParams
        {
            public Credentials credentials { get; set; }
            public string search { get; set; }
            public List<string> objectGUIDs { get; set; }
            public int? maxNoOfGroups { get; set; }
        }
        public class Credentials
        {
            public string host { get; set; }
            public int port_no { get; set; }
            public string username { get; set; }
            /// <summary>
            /// The password is written and read through CredentialsEncryptingJsonConverter whenever
            /// Credentials passes through Newtonsoft.Json, including the copy made by
            /// Credentials_ForLogging.Create.
            /// </summary>
            [Newtonsoft.Json.JsonConverter(typeof(IrisDB.Encryption.CredentialsEncryptingJsonConverter))]
            public string password { get; set; }
            public bool use_ssl { get; set; }
            /// <summary>
            /// When true, Authenticate accepts an empty password only if
            /// usernameIsAuthenticated_key passes
            /// AuthenticationController.UsernameIsAuthenticated_HasValidKey. The AD lookup then
            /// also receives LDAP query credentials loaded from the database.
            /// </summary>
            public bool usernameIsAuthenticated { get; set; }
            public string usernameIsAuthenticated_key { get; set; }
        }
        public class GetGroupsResult
        {
            public bool Success { get; set; }

            public eErrorCode ErrorCode { get; set; }
            public List<string> ErrorMsgs { get; set; }

            public List<GroupData> Groups { get; set; }
            public bool HasMoreGroups { get; set; }

            public Credentials_ForLogging CredentialsForLogging { get; set; }

            /// <summary>
            /// Copy of Credentials without the password or usernameIsAuthenticated fields, used
            /// when connection details are put into results and error messages.
            /// </summary>
            public class Credentials_ForLogging
            {
                public string host { get; set; }
                public int port_no { get; set; }
                public string username { get; set; }
                public bool use_ssl { get; set; }

                public static Credentials_ForLogging Create(Credentials credentials)
                {
                    if (credentials == null)
                    {
                        return null;
                    }
                    try
                    {
                        // Round-trips through JSON, where properties match by name. host, port_no,
                        // username and use_ssl are copied, and properties this class lacks are
                        // dropped. A serialization error yields null, the same as a null input.
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Credentials_ForLogging>(Newtonsoft.Json.JsonConvert.SerializeObject(credentials));
                    }
                    catch (Exception) { }

                    return null;
                }
            }

            /// <summary>
            /// Both lists start empty, so callers can read Groups and add to ErrorMsgs even on
            /// early-return failure paths.
            /// </summary>
            public GetGroupsResult()
            {
                Groups = new List<GroupData>();
                ErrorMsgs = new List<string>();
            }

            public enum eErrorCode
            {
                OTHERS,
                NO_CREDENTIALS,
                ACTIVE_DIRECTORY_REQUEST_FAIL,
                NO_VALID_PARAMS
            }
        }

        public class GetGroupsByUserResult
        {
            public bool Success { get; set; }

            public eErrorCode ErrorCode { get; set; }
            public List<string> ErrorMsgs { get; set; }

            public List<GroupData> Groups { get; set; }
            public UserData User { get; set; }

            public GetGroupsByUserResult()
            {
                Groups = new List<GroupData>();
                ErrorMsgs = new List<string>();
            }

            public enum eErrorCode
            {
                OTHERS,
                NO_CREDENTIALS,
                ACTIVE_DIRECTORY_REQUEST_FAIL,
                CANNOT_FIND_USER
            }
        }
        public class UserData
        {
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Company { get; set; }
            public string Phone { get; set; }
            public string Country { get; set; }
        }
        public class GroupData
        {
            public string Name { get; set; }
            public string GUID { get; set; }
        }

        /// <summary>
        /// Failure returns keep Success false and use NO_VALID_PARAMS, NO_CREDENTIALS or
        /// ACTIVE_DIRECTORY_REQUEST_FAIL. On success, Groups and HasMoreGroups come from the
        /// utility's result.
        /// </summary>
        public static GetGroupsResult GetGroups(GetGroupsParams param)
        {
            GetGroupsResult retVal = new GetGroupsResult();

            if (param == null)
            {
                retVal.ErrorCode = GetGroupsResult.eErrorCode.NO_VALID_PARAMS;
                return retVal;
            }

            Credentials credentials = param.credentials;
            if (credentials == null)
            {
                retVal.ErrorCode = GetGroupsResult.eErrorCode.NO_CREDENTIALS;
                return retVal;
            }
            // Set before the AD call, so a failed result still shows which host, port and user
            // were tried.
            retVal.CredentialsForLogging = GetGroupsResult.Credentials_ForLogging.Create(credentials);

            // A null maxNoOfGroups is passed as 0.
            var result = CommonControls.Code.MainPlayer.Data.ActiveDirectoryUtils
                .GetAllIrisGroupsByUser(
                    credentials.host
                    , credentials.port_no
                    , credentials.use_ssl
                    , credentials.username
                    , credentials.password
                    , param.search
                    , param.objectGUIDs
                    , param.maxNoOfGroups.HasValue ? param.maxNoOfGroups.Value : 0
                    );

            // A null result or success == false maps to ACTIVE_DIRECTORY_REQUEST_FAIL. The
            // exception message is added only when the utility supplied one.
            if (result == null || !result.success)
            {
                retVal.ErrorCode = GetGroupsResult.eErrorCode.ACTIVE_DIRECTORY_REQUEST_FAIL;
                if (result != null && result.exception != null)
                {
                    retVal.ErrorMsgs.Add(result.exception.Message);
                }
                return retVal;
            }

            retVal.HasMoreGroups = result.moreAvailable;
            retVal.Groups = result.groupDetails.Select(g => new GroupData
            {
                Name = g.GroupName,
                GUID = g.GUID
            }).ToList();
            // The mapped list is reversed in place, so groups come back in the opposite order to
            // groupDetails: for example [A, B, C] becomes [C, B, A]. GetGroupsByUser keeps the
            // utility's order.
            retVal.Groups.Reverse();
            retVal.Success = true;
            return retVal;
        }
        public static GetGroupsByUserResult GetGroupsByUser(Credentials credentials)
        {
            GetGroupsByUserResult retVal = new GetGroupsByUserResult();

            if (credentials == null)
            {
                retVal.ErrorCode = GetGroupsByUserResult.eErrorCode.NO_CREDENTIALS;
                return retVal;
            }

            // Calls the utility with a new Logger writing to AuthenticateLogLocation, false for
            // the flag and no admin login. Authenticate makes the same call but may pass stored
            // admin credentials.
            var result = CommonControls.Code.MainPlayer.Data.ActiveDirectoryUtils.GetIrisGroupsByUser(new IXVELIO.Util.Logger(IrisWebServerLibrary.Config.Paths.AuthenticateLogLocation, 10, 1048576L), credentials.host, credentials.port_no, credentials.use_ssl, credentials.username, credentials.password, false, null);
            if (result == null || result.result != IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.SUCCESS)
            {
                retVal.ErrorCode = GetGroupsByUserResult.eErrorCode.ACTIVE_DIRECTORY_REQUEST_FAIL;
                // CANNOT_FIND_USER replaces the generic failure code. Every other non-SUCCESS
                // result stays ACTIVE_DIRECTORY_REQUEST_FAIL.
                if (result != null && result.result == IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.CANNOT_FIND_USER)
                {
                    retVal.ErrorCode = GetGroupsByUserResult.eErrorCode.CANNOT_FIND_USER;
                }

                if (result != null && result.exception != null)
                {
                    retVal.ErrorMsgs.Add(result.exception.Message);
                }
                // On every failure, the connection details without the password are appended as
                // JSON after any exception message.
                retVal.ErrorMsgs.Add(Newtonsoft.Json.JsonConvert.SerializeObject(GetGroupsResult.Credentials_ForLogging.Create(credentials)));
                return retVal;
            }

            var userDetails = result.userDetails;
            // User stays null when the utility returns no user details. Groups are still mapped
            // and Success is still set.
            if (userDetails != null)
            {
                retVal.User = new UserData
                {
                    FirstName = userDetails.givenName,
                    LastName = userDetails.surName,
                    Company = userDetails.company,
                    Phone = userDetails.homePhone,
                    Country = userDetails.country
                };
            }

            retVal.Groups = result.groupDetails.Select(g => new GroupData
            {
                Name = g.GroupName,
                GUID = g.GUID
            }).ToList();
            retVal.Success = true;
            return retVal;
        }

        public class AuthenticateResult
        {
            public bool Success { get; set; }

            public eErrorCode ErrorCode { get; set; }
            public List<string> ErrorMsgs { get; set; } = new List<string>();

            /// <summary>
            /// Raw utility result handed back to the caller. Authenticate clears its
            /// userDirectoryEntry and exception before returning.
            /// </summary>
            public IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult authenticateResult;

            public enum eErrorCode
            {
                OTHERS,
                NOT_VALID_PARAMS,
                FAIL_TO_GET_DB_CREDENTIALS,
                FAIL_TO_GET_ACTIVE_DIRECTORY_CREDENTIALS
            }
        }
        /// <summary>
        /// Success means the check ran to completion, not that the user is valid; the outcome is in
        /// authenticateResult.result. Invalid input returns NOT_VALID_PARAMS with a message. An
        /// exception leaves Success false and ErrorCode OTHERS, and adds the exception message.
        /// </summary>
        public static AuthenticateResult Authenticate(Credentials credentials)
        {
            AuthenticateResult retVal = new AuthenticateResult();
            try
            {
                if (credentials == null)
                {
                    retVal.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    return retVal;
                }

                // Without a valid key the flag is rejected, so it cannot be used to skip the
                // password check below.
                if (credentials.usernameIsAuthenticated && !CommonControls.Code.API.Controllers.AuthenticationController.UsernameIsAuthenticated_HasValidKey(credentials.usernameIsAuthenticated_key))
                {
                    retVal.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    retVal.ErrorMsgs.Add("It is not allowed to specify email is authenticated");
                    return retVal;
                }

                // The username is required on both paths. The password is required only when
                // usernameIsAuthenticated is false.
                if (credentials.username.IsNullOrEmpty(true))
                {
                    retVal.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    retVal.ErrorMsgs.Add("Please provide username");
                    return retVal;
                }

                if (!credentials.usernameIsAuthenticated && credentials.password.IsNullOrEmpty(true))
                {
                    retVal.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    retVal.ErrorMsgs.Add("Please provide password");
                    return retVal;
                }

                IXVELIO.Util.ActiveDirectory.LoginCredentials formTokenAdmin = null;
                if (credentials.usernameIsAuthenticated)
                {
                    // Database credentials come from the shared ConnectionManager singleton and
                    // are used to open a Postgres connection that reads the stored LDAP query
                    // credentials.
                    var dbCredentials = IXVELIO.ProgramPattern.Singleton<IrisWebServerLibrary.Database.ConnectionManager>.Instance.credentials;
                    if (dbCredentials == null)
                    {
                        retVal.ErrorCode = AuthenticateResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                        retVal.ErrorMsgs.Add("Could not get database credentials");
                        return retVal;
                    }

                    IrisDB.cPostGresDatabase db = new IrisDB.cPostGresDatabase(dbCredentials.Host, dbCredentials.Port.ToString(), dbCredentials.UserName, dbCredentials.Password, false, false);
                    IrisDB.cPostGresDatabase.ActiveDirectory_LDAPQueryCredentials AD_Credentials = db.ActiveDirectory_GetLDAPQueryCredentials();

                    // Missing or empty stored LDAP credentials do not fail this call. Success is
                    // true, and authenticateResult carries
                    // COULD_NOT_GET_AD_CREDENTIALS_FOR_USERNAME_IS_AUTHENTICATED.
                    if (AD_Credentials == null || AD_Credentials.username.IsNullOrEmpty(true) || AD_Credentials.password.IsNullOrEmpty(true))
                    {
                        retVal.authenticateResult = new IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult() { result = IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.COULD_NOT_GET_AD_CREDENTIALS_FOR_USERNAME_IS_AUTHENTICATED };
                        retVal.Success = true;
                        return retVal;
                    }

                    // The stored credentials are passed as the admin login. On the normal password
                    // path formTokenAdmin stays null.
                    formTokenAdmin = new IXVELIO.Util.ActiveDirectory.LoginCredentials()
                    {
                        sUsername = AD_Credentials.username,
                        sPassword = AD_Credentials.password
                    };
                }

                IXVELIO.Util.Logger logger = new IXVELIO.Util.Logger(IrisWebServerLibrary.Config.Paths.AuthenticateLogLocation, 10, 1048576L);
                retVal.authenticateResult = CommonControls.Code.MainPlayer.Data.ActiveDirectoryUtils.GetIrisGroupsByUser(
                logger, credentials.host, credentials.port_no, credentials.use_ssl
                , credentials.username, credentials.password,
                   false, formTokenAdmin
                );

                // The directory entry and exception are removed from the result before it goes
                // back to the caller. A null result still gives Success true.
                if (retVal.authenticateResult != null)
                {
                    retVal.authenticateResult.userDirectoryEntry = null;
                    retVal.authenticateResult.exception = null;
                }
                retVal.Success = true;
            }
            catch (Exception ex)
            {
                retVal.ErrorMsgs.Add(ex.Message);
            }
            return retVal;
        }

    }
}
