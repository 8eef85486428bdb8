/*
 * Three authentication calls, each posting JSON through HttpWebRequest and decoding the reply into
 * a result class with property-change notifications. Each applies the same server version check as
 * ActiveDirectoryAuthenticate. Authenticate_AutoLoginAD funnels into Authenticate, which sends
 * credentials and app details and may ask for encrypted database credentials. Authenticate
 * decrypts those credentials into dBCredential and stores the returned access token on the shared
 * API object. Authenticate_ForGettingHardwareLicenseFromServer instead encrypts its whole request
 * context into a single field. All three report failures inside the returned result rather than
 * throwing.
 */
using CommonControls.Code.API.Data;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;
using IrisDB.Encryption;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Security.Cryptography;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using static CommonControls.Code.API.Controllers.AuthenticationController.Authenticate_APIResult;

namespace CommonControls.Code.API.Controllers
{
    public partial class AuthenticationController
    {
        /// <summary>
        /// Result of Authenticate. APIResponse holds the decoded body, while Success and Exception
        /// are inherited from APIResult.
        /// </summary>
        public class Authenticate_APIResult : APIResult
        {
            /// <summary>
            /// Gets or sets the API response.
            /// </summary>
            /// <value>
            /// The API response.
            /// </value>
            private Authenticate_APIResponse aPIResponse;
            public Authenticate_APIResponse APIResponse
            {
                get => aPIResponse;
                set
                {
                    // An equal value returns early so no change notification is raised; this is
                    // the same pattern used by every property setter in these result classes.
                    if (Equals(aPIResponse, value))
                    {
                        return;
                    }
                    aPIResponse = value;
                    OnPropertyChanged(nameof(APIResponse));
                }
            }
            /// <summary>
            /// JSON shape of the Authenticate reply. data carries the login outcome and
            /// credentials, and serverInfo carries the flag that checkAndSetAPIResultError reads.
            /// </summary>
            public class Authenticate_APIResponse : APIResponse
            {
                private Result data1;
                public Result data
                {
                    get => data1;
                    set
                    {
                        if (Equals(data1, value))
                        {
                            return;
                        }
                        data1 = value;
                        OnPropertyChanged(nameof(data));
                    }
                }

                private ServerInfo serverInfo1;

                public ServerInfo serverInfo
                {
                    get => serverInfo1;
                    set
                    {
                        if (Equals(serverInfo1, value))
                        {
                            return;
                        }
                        serverInfo1 = value;
                        OnPropertyChanged(nameof(serverInfo));
                    }
                }

                /// <summary>
                /// db_info arrives as encrypted text. Authenticate fills dBCredential itself by
                /// decrypting db_info, and copies access_token to api.AccessToken.
                /// </summary>
                public class Result
                {
                    public UserAuthenticationDetails raw_authenticate_result { get; set; }
                    public string db_info { get; set; }

                    public DBCredential dBCredential { get; set; }
                    public string access_token { get; set; }

                    /// <summary>
                    /// Connection details set by Authenticate when decrypting db_info yields
                    /// non-empty text that deserializes into this type.
                    /// </summary>
                    public class DBCredential
                    {
                        public string Host { get; set; }
                        public int Port { get; set; }
                        public string UserName { get; set; }
                        public string Password { get; set; }
                        public bool UseSSL { get; set; }
                    }
                }
            }

        }

        /// <summary>
        /// Automatic login: sends a null password and emailIsAuthenticated true, so the
        /// email-authenticated secret key is attached. customerID and fallbackCustomerID are null.
        /// Example: Authenticate_AutoLoginAD(email, "app", v, groups, 3) becomes
        /// Authenticate(email, null, "app", v, 3, null, true, groups, null).
        /// </summary>
        public Authenticate_APIResult Authenticate_AutoLoginAD(string email, string appID, Version appVersion, ClientADGroupsAndUser clientADGroupsAndUser, Nullable<int> groupID = null)
        {
            return Authenticate(email, null, appID, appVersion, groupID, null, true, clientADGroupsAndUser, null);
        }

        /// <summary>
        /// Authenticates to admin server. (The hard way. User need to input email and pwd)
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="password">The password.</param>
        /// <param name="emailIsAuthenticated">Indicate whether the email is authenticated by comparing with db record in client,
        /// if true, server will not do authentication again by comparing email and pwd with db record, just return the user role result specified by the email string.
        /// Use in login as global MCR etc.</param>
        /// <param name="clientADGroupsAndUser">a readonly object containing groups and user loaded by admin server for caching, 
        /// for the client honour the assigned permission by AD at login (client side).</param>
        /// <param name="fallbackCustomerID">Default customer ID to select if current db does not contain valid customer ID.
        /// Use in login as global MCR etc.</param>
        /// <returns>CommonControls.Code.API.Controllers.AuthenticationController.Authenticate_APIResult.</returns>
        public Authenticate_APIResult Authenticate(string email, string password, string appID, Version appVersion, Nullable<int> groupID = null, string customerID = null, bool emailIsAuthenticated = false, ClientADGroupsAndUser clientADGroupsAndUser = null, string fallbackCustomerID = null)
        {
            var result = new Authenticate_APIResult();
            // Same version test as in ActiveDirectoryAuthenticate. A failed check writes
            // CANNOT_FIND_ADMIN_V9 and an error message into raw_authenticate_result when it
            // exists, and returns true.
            Func<Authenticate_APIResult, bool> checkAndSetAPIResultError = (trs) =>
            {
                var apiResponse = trs.APIResponse;
                if (apiResponse.serverInfo?.isVersionGreaterThanOrEqualto_9_0_1_154 != true)
                {
                    var obj_authenticate_result = apiResponse?.data?.raw_authenticate_result;
                    if (obj_authenticate_result != null)
                    {
                        obj_authenticate_result.loginResult = ELOGINRESULT.CANNOT_FIND_ADMIN_V9;
                        obj_authenticate_result.errorMessage = "Please specify the database connection to Iris Admin server with version 9 or above.";
                    }
                    return true;
                }
                return false;
            };
            try
            {
                // The URL is the API's EndpointBase combined with the iris/Authenticate route.
                HttpWebRequest httpWebRequest = WebRequest.Create(Path.Combine(api.EndpointBase, "iris/Authenticate")) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                {
                    string secretKey = null;
                    // The email-authenticated key travels only with emailIsAuthenticated true;
                    // otherwise the field is null.
                    if (emailIsAuthenticated)
                    {
                        secretKey = Authenticate_EmailIsAuthenticated_secretKey;
                    }
                    // Database credentials are requested only when the API object was configured
                    // from app settings; otherwise getDBCredential stays false and its key stays
                    // null.
                    bool getDBCredential = false;
                    string dbCredentialSecretKey = null;
                    // Get the database credentials only if this is an API server configured with app settings.
                    if (api.ServerConfigSource == API.APIServerConfigSource.FromAppSettings)
                    {
                        getDBCredential = true;
                        dbCredentialSecretKey = Authenticate_GetDbCredentials_secretKey;
                    }
                    string clientADGroupsAndUser_str = null;
                    // The AD groups and user are serialized and then encrypted with
                    // CredentialsEncryptor, so the body carries them as one encrypted string. A
                    // null argument sends null.
                    if(clientADGroupsAndUser != null)
                    {
                        var serialized = clientADGroupsAndUser.Serialize();
                        clientADGroupsAndUser_str = ((Encryptor)new CredentialsEncryptor()).Encrypt(serialized);
                    }
                    // The property names of this anonymous object become the JSON keys, so
                    // renaming one changes what is sent. secretKey is always
                    // AuthenticateResultSecretKey, getRoamingProfile is always true and hostID is
                    // the local machine name. A null appVersion throws on ToString, and the
                    // general catch stores that exception in the result.
                    var requestBodyData = JsonConvert.SerializeObject(new
                    {
                        email = email,
                        password = password,
                        rsdesktop = new
                        {
                            appID = appID,
                            appVersion = appVersion.ToString(),
                            groupID = groupID,
                        },
                        customerID = customerID,
                        getRoamingProfile = true,
                        secretKey = AuthenticateResultSecretKey,
                        hostID = System.Environment.MachineName,
                        emailIsAuthenticated = emailIsAuthenticated,
                        emailIsAuthenticatedSecretKey = secretKey,
                        getDBCredential = getDBCredential,
                        dbCredentialSecretKey = dbCredentialSecretKey,
                        clientADGroupsAndUser = clientADGroupsAndUser_str,
                        fallbackCustomerID = fallbackCustomerID
                    });
                    httpWebRequest.ContentType = ("application/json; charset=UTF-8");
                    // Accepts the certificate only when there are no TLS policy errors; the
                    // callback applies to this request only.
                    httpWebRequest.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                    // The request stream must be closed by disposing the writer before GetResponse
                    // is called.
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(requestBodyData);
                        streamWriter.Flush();
                    }
                }
                // For error status codes GetResponse throws WebException, so those replies go to
                // the catch below.
                using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
                {
                    string jsonData = streamReader.ReadToEnd();
                    var Authenticate_APIResultResponse = JsonConvert.DeserializeObject<Authenticate_APIResult.Authenticate_APIResponse>(jsonData);
                    result.APIResponse = Authenticate_APIResultResponse;
                    // This returns before db_info and access_token are processed, so a failed
                    // version check leaves api.AccessToken at its previous value.
                    if (checkAndSetAPIResultError(result))
                    {
                        return result;
                    }
                    var db_info = Authenticate_APIResultResponse?.data?.db_info;
                    // Decryption is attempted only when StringExtensions.IsNullOrEmpty(db_info,
                    // true) returns false.
                    if (!StringExtensions.IsNullOrEmpty(db_info, true))
                    {
                        // A decryption or JSON failure is swallowed. dBCredential stays unset, but
                        // the call still ends with Success true.
                        try
                        {
                            var obj_decryptResult = ((Encryptor)new CredentialsEncryptor()).Decrypt(db_info);
                            if (!StringExtensions.IsNullOrEmpty(obj_decryptResult, true))
                            {
                                // data is non-null here because db_info was read from it, so the
                                // assignment cannot fail on a missing data object.
                                Authenticate_APIResultResponse.data.dBCredential = JsonConvert.DeserializeObject<Authenticate_APIResult.Authenticate_APIResponse.Result.DBCredential>(obj_decryptResult);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Overwrites the shared token on every successful read, including with null
                    // when the reply has no data or access_token.
                    api.AccessToken = Authenticate_APIResultResponse?.data?.access_token;
                }
                // Success is set only after the reply passed the version check, whether or not
                // credentials were decrypted.
                result.Success = true;
                return result;
            }
            catch (WebException wex)
            {
                try
                {
                    // Error-body path: it decodes and version-checks the reply but never decrypts
                    // db_info or touches api.AccessToken. With a valid body it returns with
                    // Success false and no Exception.
                    using (var streamReader = new StreamReader(wex.Response.GetResponseStream()))
                    {
                        string jsonData = streamReader.ReadToEnd();
                        var Authenticate_APIResultResponse = JsonConvert.DeserializeObject<Authenticate_APIResult.Authenticate_APIResponse>(jsonData);
                        result.APIResponse = Authenticate_APIResultResponse;
                        if (checkAndSetAPIResultError(result))
                        {
                            return result;
                        }
                    }
                }
                catch (Exception)
                {
                    // A null wex.Response or an unreadable body leaves the original WebException
                    // as the reported failure.
                    result.Exception = wex;
                }
            }
            catch (Exception ex)
            {
                // Covers failures that are not web errors, such as a null appVersion or an
                // encryption error.
                result.Exception = ex;
            }
            return result;
        }

        /// <summary>
        /// Authenticate server, this is used for getting hardware license from server only.
        /// </summary>
        /// <param name="hostID">The host identifier.</param>
        /// <param name="instanceNumber">The instance number.</param>
        /// <param name="appID">The application identifier.</param>
        /// <param name="appVersion">The application version.</param>
        /// <returns>CommonControls.Code.API.Controllers.AuthenticationController.Authenticate_ForGettingHardwareLicenseFromServer_APIResult.</returns>
        public Authenticate_ForGettingHardwareLicenseFromServer_APIResult Authenticate_ForGettingHardwareLicenseFromServer(
            string hostID,
            string instanceNumber,
            string appID,
            Version appVersion,
            string customerID = null)
        {
            var result = new Authenticate_ForGettingHardwareLicenseFromServer_APIResult();
            // Variant of the version check for AutoLoginAuthenticateResults. It also sets success
            // to false, and uses the result and errorMsg fields instead of loginResult and
            // errorMessage.
            Func<Authenticate_ForGettingHardwareLicenseFromServer_APIResult, bool> checkAndSetAPIResultError = (trs) =>
            {
                var apiResponse = trs.APIResponse;
                if (apiResponse.serverInfo?.isVersionGreaterThanOrEqualto_9_0_1_154 != true)
                {
                    var obj_authenticate_result = apiResponse?.data?.raw_authenticate_result;
                    if (obj_authenticate_result != null)
                    {
                        obj_authenticate_result.success = false;
                        obj_authenticate_result.result = ELOGINRESULT.CANNOT_FIND_ADMIN_V9;
                        obj_authenticate_result.errorMsg = "Please specify the database connection to Iris Admin server with version 9 or above.";
                    }
                    return true;
                }
                return false;
            };
            try
            {
                // Route for the hardware-license authentication, combined with the API's
                // EndpointBase.
                HttpWebRequest httpWebRequest = WebRequest.Create(Path.Combine(api.EndpointBase, "iris/authenticate_for_getting_hardware_license_from_server")) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                {
                    // The context is serialized to JSON, encrypted with CredentialsEncryptor and
                    // sent as the single authContext field, so none of these values appear
                    // unencrypted in the body. hostID comes from the caller, while hostIDEx is
                    // always the local machine name.
                    var authContext = new
                    {
                        hostID = hostID,
                        instanceNumber = instanceNumber,
                        rsdesktop = new
                        {
                            appID = appID,
                            appVersion = appVersion.ToString(),
                        },
                        customerID = customerID,
                        hostIDEx = System.Environment.MachineName
                    };
                    var requestBodyData = JsonConvert.SerializeObject(new
                    {
                        authContext = ((Encryptor)new CredentialsEncryptor()).Encrypt(JsonConvert.SerializeObject(authContext))
                    });
                    httpWebRequest.ContentType = ("application/json; charset=UTF-8");
                    // Same per-request certificate rule as the other calls: only a chain with no
                    // policy errors is accepted.
                    httpWebRequest.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(requestBodyData);
                        streamWriter.Flush();
                    }
                }
                using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
                {
                    string jsonData = streamReader.ReadToEnd();
                    var Authenticate_For_GH_FS_APIResponse = JsonConvert.DeserializeObject<Authenticate_ForGettingHardwareLicenseFromServer_APIResult.Authenticate_ForGettingHardwareLicenseFromServer_APIResponse>(jsonData);
                    result.APIResponse = Authenticate_For_GH_FS_APIResponse;
                }

                // Here the version check runs after the reader is disposed rather than inside the
                // using block; the returned result is the same.
                if (checkAndSetAPIResultError(result))
                {
                    return result;
                }
                result.Success = true;
                return result;
            }
            catch (WebException wex)
            {
                // A failing HTTP response is decoded and version-checked like the other calls. A
                // null response or an unreadable body keeps the WebException.
                try
                {
                    using (var streamReader = new StreamReader(wex.Response.GetResponseStream()))
                    {
                        string jsonData = streamReader.ReadToEnd();
                        var Authenticate_For_GH_FS_APIResponse = JsonConvert.DeserializeObject<Authenticate_ForGettingHardwareLicenseFromServer_APIResult.Authenticate_ForGettingHardwareLicenseFromServer_APIResponse>(jsonData);
                        result.APIResponse = Authenticate_For_GH_FS_APIResponse;
                        if (checkAndSetAPIResultError(result))
                        {
                            return result;
                        }
                    }
                }
                catch (Exception)
                {
                    result.Exception = wex;
                }
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }



        /// <summary>
        /// Result of Authenticate_ForGettingHardwareLicenseFromServer. Its
        /// data.raw_authenticate_result is an AutoLoginAuthenticateResults rather than
        /// UserAuthenticationDetails.
        /// </summary>
        public class Authenticate_ForGettingHardwareLicenseFromServer_APIResult : APIResult
        {
            /// <summary>
            /// Gets or sets the API response.
            /// </summary>
            /// <value>
            /// The API response.
            /// </value>
            private Authenticate_ForGettingHardwareLicenseFromServer_APIResponse aPIResponse;
            public Authenticate_ForGettingHardwareLicenseFromServer_APIResponse APIResponse
            {
                get => aPIResponse;
                set
                {
                    if (Equals(aPIResponse, value))
                    {
                        return;
                    }
                    aPIResponse = value;
                    OnPropertyChanged(nameof(APIResponse));
                }
            }
            public class Authenticate_ForGettingHardwareLicenseFromServer_APIResponse : APIResponse
            {
                private Result data1;
                public Result data
                {
                    get => data1;
                    set
                    {
                        if (Equals(data1, value))
                        {
                            return;
                        }
                        data1 = value;
                        OnPropertyChanged(nameof(data));
                    }
                }

                private ServerInfo serverInfo1;

                public ServerInfo serverInfo
                {
                    get => serverInfo1;
                    set
                    {
                        if (Equals(serverInfo1, value))
                        {
                            return;
                        }
                        serverInfo1 = value;
                        OnPropertyChanged(nameof(serverInfo));
                    }
                }

                /// <summary>
                /// Holds only the raw result; this reply has no db_info or access_token, so the
                /// method has nothing to decrypt or store.
                /// </summary>
                public class Result
                {
                    public AutoLoginAuthenticateResults raw_authenticate_result { get; set; }
                }
            }

        }
    }

}
