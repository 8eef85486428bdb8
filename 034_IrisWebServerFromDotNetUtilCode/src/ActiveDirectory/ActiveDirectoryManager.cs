/*
 * Wraps directory lookups of groups, a user's groups and login authentication behind result
 * objects that report success, an error code and messages instead of throwing. Each public static
 * method first checks its input, then calls ActiveDirectoryUtils with the host, port, SSL flag and
 * login. It then maps the returned group details to GroupData name and GUID pairs. Authenticate
 * can instead bind with query credentials read from the database when the caller marks the
 * username as already authenticated and supplies a valid key. No state is kept between calls, and
 * every call builds a fresh result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using CommonControls.Code.API.Controllers;
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using static IXVELIO.Util.ActiveDirectory;

namespace IrisWebServerFromDotNetUtil.Code.ActiveDirectory
{
    public class ActiveDirectoryManager
    {
        /// <summary>
        /// Input for GetGroups; search, objectGUIDs and maxNoOfGroups go straight to the group
        /// lookup.
        /// </summary>
        public class GetGroupsParams
        {
            public Credentials credentials { get; set; }
            public string search { get; set; }
            public List<string> objectGUIDs { get; set; }
            public int? maxNoOfGroups { get; set; }
        }

        /// <summary>
        /// Connection and login data for a directory request. The password is read and written
        /// through CredentialsEncryptingJsonConverter whenever this object passes through JSON.
        /// usernameIsAuthenticated is only honoured in Authenticate, and only when
        /// usernameIsAuthenticated_key passes the controller's key check.
        /// </summary>
        public class Credentials
        {
            public string host { get; set; }
            public int port_no { get; set; }
            public string username { get; set; }
            [JsonConverter(typeof(IrisDB.Encryption.CredentialsEncryptingJsonConverter))]
            public string password { get; set; }
            public bool use_ssl { get; set; }
            public bool usernameIsAuthenticated { get; set; }
            public string usernameIsAuthenticated_key { get; set; }
        }

        /// <summary>
        /// ErrorCode defaults to OTHERS, the first enum member, so it only carries a specific
        /// meaning when Success is false and a code was set on an early return.
        /// </summary>
        public class GetGroupsResult
        {
            public bool Success { get; set;  }
            public eErrorCode ErrorCode { get; set;  }
            public List<string> ErrorMsgs { get; set; }
            public List<GroupData> Groups { get; set; }
            public bool HasMoreGroups { get; set; }
            public Credentials_ForLogging CredentialsForLogging { get; set;  }

            /// <summary>
            /// Both lists start empty, so callers can read Groups or ErrorMsgs without null checks,
            /// even after an early error return.
            /// </summary>
            public GetGroupsResult()
            {
                Groups = new List<GroupData>();
                ErrorMsgs = new List<string>();
            }

            public class Credentials_ForLogging
            {
                public string host { get; set; }
                public int port_no { get; set; }
                public string username { get; set; }
                public bool use_ssl { get; set; }

                /// <summary>
                /// Builds a copy by serializing the full credentials to JSON and reading it back
                /// into this narrower type. Json.NET ignores members this type lacks, so the
                /// password, the authentication flag and its key are dropped. Returns null for null
                /// input or if the round trip throws.
                /// </summary>
                public static Credentials_ForLogging Create(Credentials credentials)
                {
                    if (credentials == null)
                    {
                        return null;
                    }

                    try
                    {
                        return JsonConvert.DeserializeObject<Credentials_ForLogging>(JsonConvert.SerializeObject(credentials));
                    }
                    catch (Exception) { }

                    return null;
                }
            }

            public enum eErrorCode
            {
                OTHERS,
                NO_CREDENTIALS,
                ACTIVE_DIRECTORY_REQUEST_FAIL,
                NO_VALID_PARAMS,
            }
        }

        public class GetGroupsByUserResult
        {
            public bool Success { get; set;  }
            public eErrorCode ErrorCode { get; set;  }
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
                CANNOT_FIND_USER,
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
        /// Success true means the attempt ran to completion, not that the user was authenticated;
        /// the directory outcome is in the result field of authenticateResult.
        /// </summary>
        public class AuthenticateResult
        {
            public bool Success { get; set;  }
            public eErrorCode ErrorCode { get; set;  }
            public List<string> ErrorMsgs { get; set; } = new List<string>();

            public IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult authenticateResult = null;

            public enum eErrorCode
            {
                OTHERS,
                NOT_VALID_PARAMS,
                FAIL_TO_GET_DB_CREDENTIALS,
                FAIL_TO_GET_ACTIVE_DIRECTORY_CREDENTIALS,
            }
        }

        /// <summary>
        /// Returns early with NO_VALID_PARAMS or NO_CREDENTIALS before any directory call;
        /// otherwise it records loggable credentials, queries the groups and maps them.
        /// </summary>
        public static GetGroupsResult GetGroups(GetGroupsParams param)
        {
            GetGroupsResult result = new GetGroupsResult();

            if (param == null)
            {
                result.ErrorCode = GetGroupsResult.eErrorCode.NO_VALID_PARAMS;
                return result;
            }

            Credentials credentials = param.credentials;

            if (credentials == null)
            {
                result.ErrorCode = GetGroupsResult.eErrorCode.NO_CREDENTIALS;
                return result;
            }

            result.CredentialsForLogging = GetGroupsResult.Credentials_ForLogging.Create(credentials);

            // A null maxNoOfGroups is passed to the lookup as 0.
            IXVELIO.Util.ActiveDirectory.GetGroupsResult activeDirectoryResult = ActiveDirectoryUtils.GetAllIrisGroupsByUser(credentials.host, credentials.port_no, credentials.use_ssl, credentials.username, credentials.password, param.search, param.objectGUIDs, param.maxNoOfGroups.HasValue ? param.maxNoOfGroups.Value : 0);


            // A null result and a false success flag both map to ACTIVE_DIRECTORY_REQUEST_FAIL; an
            // exception message is added only when the lookup captured one.
            if (activeDirectoryResult == null || !activeDirectoryResult.success)
            {
                result.ErrorCode = GetGroupsResult.eErrorCode.ACTIVE_DIRECTORY_REQUEST_FAIL;

                if (activeDirectoryResult != null && activeDirectoryResult.exception != null)
                {
                    result.ErrorMsgs.Add(activeDirectoryResult.exception.Message);
                }

                return result;
            }

            result.HasMoreGroups = activeDirectoryResult.moreAvailable;

            List<GroupDetails> groupDetails = activeDirectoryResult.groupDetails;
            result.Groups = groupDetails.Select(g => new GroupData
            {
                Name = g.GroupName,
                GUID = g.GUID,
            }).ToList();

            // The mapped list is reversed in place, so a lookup order of A, B, C reaches the
            // caller as C, B, A.
            result.Groups.Reverse();

            result.Success = true;
            return result;
        }

        /// <summary>
        /// Looks up the user's details and groups by logging in with the caller's own username and
        /// password, passing false as the last flag.
        /// </summary>
        public static GetGroupsByUserResult GetGroupsByUser(Credentials credentials, IXVELIO.Util.Logger logger)
        {
            GetGroupsByUserResult result = new GetGroupsByUserResult();

            if (credentials == null)
            {
                result.ErrorCode = GetGroupsByUserResult.eErrorCode.NO_CREDENTIALS;
                return result;
            }

            IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult activeDirectoryResult = ActiveDirectoryUtils.GetIrisGroupsByUser(logger, credentials.host, credentials.port_no, credentials.use_ssl, credentials.username, credentials.password, false);

            if (activeDirectoryResult == null || activeDirectoryResult.result != IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.SUCCESS)
            {
                result.ErrorCode = GetGroupsByUserResult.eErrorCode.ACTIVE_DIRECTORY_REQUEST_FAIL;

                // CANNOT_FIND_USER replaces the general failure code; any other non-success result
                // keeps ACTIVE_DIRECTORY_REQUEST_FAIL.
                if (activeDirectoryResult != null && activeDirectoryResult.result == IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.CANNOT_FIND_USER)
                {
                    result.ErrorCode = GetGroupsByUserResult.eErrorCode.CANNOT_FIND_USER;
                }

                if (activeDirectoryResult != null && activeDirectoryResult.exception != null)
                {
                    result.ErrorMsgs.Add(activeDirectoryResult.exception.Message);
                }
                // The last message is the credentials as JSON with only host, port, username and
                // SSL flag, so a failure can be traced without the password appearing in the
                // messages.
                result.ErrorMsgs.Add(JsonConvert.SerializeObject(GetGroupsResult.Credentials_ForLogging.Create(credentials)));
                return result;
            }

            UserDetails userDetails = activeDirectoryResult.userDetails;

            // User stays null when the lookup returns no user details, but the groups are still
            // mapped.
            if (userDetails != null)
            {
                UserData user = new UserData();
                user.FirstName = userDetails.givenName;
                user.LastName = userDetails.surName;
                user.Company = userDetails.company;
                user.Phone = userDetails.homePhone;
                user.Country = userDetails.country;

                result.User = user;
            }

            List<GroupDetails> groupDetails = activeDirectoryResult.groupDetails;
            // Unlike in GetGroups, the groups here keep the order the lookup returned.
            result.Groups = groupDetails.Select(g => new GroupData
            {
                Name = g.GroupName,
                GUID = g.GUID,
            }).ToList();

            result.Success = true;
            return result;
        }

        /// <summary>
        /// Checks run in a fixed order: null credentials, an unauthorised usernameIsAuthenticated
        /// flag, a missing username, then a missing password. The password is required only when
        /// the username is not marked as authenticated. Any exception is caught, which leaves
        /// Success false and ErrorCode at its default OTHERS, with the exception message added.
        /// </summary>
        public static AuthenticateResult Authenticate(Credentials credentials, IXVELIO.Util.Logger logger)
        {
            AuthenticateResult result = new AuthenticateResult();

            try
            {
                if (credentials == null)
                {
                    result.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    return result;
                }

                // The password can be skipped only by also supplying a key that
                // AuthenticationController accepts; without it the flag is rejected before the
                // username is even checked.
                if(credentials.usernameIsAuthenticated && !AuthenticationController.UsernameIsAuthenticated_HasValidKey(credentials.usernameIsAuthenticated_key))
                {
                    result.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    result.ErrorMsgs.Add("It is not allowed to specify email is authenticated");
                    return result;
                }

                if (StringExtensions.IsNullOrEmpty(credentials.username, true))
                {
                    result.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    result.ErrorMsgs.Add("Please provide username");
                    return result;
                }

                if(!credentials.usernameIsAuthenticated && StringExtensions.IsNullOrEmpty(credentials.password, true))
                {
                    result.ErrorCode = AuthenticateResult.eErrorCode.NOT_VALID_PARAMS;
                    result.ErrorMsgs.Add("Please provide password");
                    return result;
                }

                LoginCredentials loginCredentials = null;

                // For a pre-authenticated username, query credentials stored in the database are
                // passed as the bind login, alongside the user's name.
                if (credentials.usernameIsAuthenticated)
                {
                    // Database connection details come from the shared ConnectionManager
                    // singleton; when they are null, the call ends with
                    // FAIL_TO_GET_DB_CREDENTIALS.
                    IrisWebServerLibrary.Database.Credentials dbCredentials = Singleton<IrisWebServerLibrary.Database.ConnectionManager>.Instance.credentials;

                    if (dbCredentials == null)
                    {
                        result.ErrorCode = AuthenticateResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                        result.ErrorMsgs.Add("Could not get database credentials");
                        return result;
                    }

                    IrisDB.cPostGresDatabase dbConnection = new IrisDB.cPostGresDatabase(dbCredentials.Host, dbCredentials.Port.ToString(), dbCredentials.UserName, dbCredentials.Password, false, false);

                    IrisDB.cPostGresDatabase.ActiveDirectory_LDAPQueryCredentials activeDirectoryCredentials = dbConnection.ActiveDirectory_GetLDAPQueryCredentials();

                    // Missing or blank stored query credentials are reported as a directory
                    // outcome, COULD_NOT_GET_AD_CREDENTIALS_FOR_USERNAME_IS_AUTHENTICATED, with
                    // Success true, not through ErrorCode.
                    if (activeDirectoryCredentials == null || StringExtensions.IsNullOrEmpty(activeDirectoryCredentials.username, true) || StringExtensions.IsNullOrEmpty(activeDirectoryCredentials.password, true))
                    {
                        result.authenticateResult = new IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult { result = IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.COULD_NOT_GET_AD_CREDENTIALS_FOR_USERNAME_IS_AUTHENTICATED };
                        result.Success = true;
                        return result;
                    }

                    loginCredentials = new LoginCredentials
                    {
                        sUsername = activeDirectoryCredentials.username,
                        sPassword = activeDirectoryCredentials.password,
                    };
                }

                // loginCredentials stays null on the normal path, so the lookup binds with the
                // caller's own username and password.
                result.authenticateResult = ActiveDirectoryUtils.GetIrisGroupsByUser(logger, credentials.host, credentials.port_no, credentials.use_ssl, credentials.username, credentials.password, false, loginCredentials);

                // The directory entry and exception are cleared, so the returned result holds only
                // the outcome fields.
                if (result.authenticateResult != null)
                {
                    result.authenticateResult.userDirectoryEntry = null;
                    result.authenticateResult.exception = null;
                }

                result.Success = true;
            }
            catch(Exception ex)
            {
                result.ErrorMsgs.Add(ex.Message);
            }

            return result;
        }
    }
}
