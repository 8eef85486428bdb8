/*
 * Sends an email and password as JSON to the server's iris/ActiveDirectoryAuthenticate endpoint.
 * The reply is decoded into a result object that raises property-change notifications. The method
 * reads either the normal reply or the body of a failing HTTP response. A reply whose serverInfo
 * flag isVersionGreaterThanOrEqualto_9_0_1_154 is not true is rejected, and the inner group result
 * is marked as an exception. Transport and parsing failures are stored in the result's Exception
 * instead of being thrown. The secret-key constants declared here are also sent by Authenticate in
 * the sibling file.
 */
using CommonControls.Code.API.Data;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;
using IrisDB.Encryption;
using Newtonsoft.Json;
using static IXVELIO.Util.ActiveDirectory;
using System;
using System.IO;
using System.Net;
using System.Net.Security;

namespace CommonControls.Code.API.Controllers
{
    public partial class AuthenticationController : BaseController
    {
        /// <summary>
        /// Stores the API object through BaseController; request URLs are built from its
        /// EndpointBase.
        /// </summary>
        public AuthenticationController(API inAPI) : base(inAPI)
        {
            
        }

        /// <summary>
        /// The username is authenticated secret key. For server to check the username is already authenticated by client.
        /// </summary>
        public const string UsernameIsAuthenticated_SecretKey = "<USERNAME_IS_AUTHENTICATED_SECRET_KEY>";

        /// <summary>
        /// The authenticate secret key. For clients to check the return result come indeed from server.
        /// </summary>
        public const string AuthenticateResultSecretKey = "<AUTHENTICATE_RESULT_SECRET_KEY>";

        /// <summary>
        /// The authenticate username is authenticated secret key. For server to check the email is already authenticated by client.
        /// </summary>
        public const string Authenticate_EmailIsAuthenticated_secretKey = "<EMAIL_IS_AUTHENTICATED_SECRET_KEY>";

        /// <summary>
        /// The authenticate get database credentials secret key. For server to check the try to get db credential is really come from client. Because our implementation will include the db credentials into the response, if we don't check the secret key, hacker will be able to use our API to fetch the db credential.
        /// </summary>
        public const string Authenticate_GetDbCredentials_secretKey = "<GET_DB_CREDENTIALS_SECRET_KEY>";

        /// <summary>
        /// Checks whether the given key matches the username is authenticated secret key.
        /// </summary>
        public static bool UsernameIsAuthenticated_HasValidKey(string key)
        {
            // This is ordinal string equality, so a null key returns false because the constant is
            // not null.
            return UsernameIsAuthenticated_SecretKey == key;
        }

        /// <summary>
        /// Result of ActiveDirectoryAuthenticate. Success and Exception come from the base
        /// APIResult, and APIResponse holds the decoded reply body.
        /// </summary>
        public class ActiveDirectoryAuthenticate_APIResult : Data.APIResult
        {
            private ActiveDirectoryAuthenticate_APIResponse aPIResponse;

            public ActiveDirectoryAuthenticate_APIResponse APIResponse
            {
                get => aPIResponse;
                set
                {
                    // An equal value returns early so OnPropertyChanged fires only on a real
                    // change. Equals is object.Equals, so a different response instance counts as
                    // a change unless its type overrides Equals.
                    if (Equals(aPIResponse, value))
                    {
                        return;
                    }
                    aPIResponse = value;
                    OnPropertyChanged(nameof(APIResponse));
                }
            }

            /// <summary>
            /// Shape of the JSON reply. The result and serverInfo property names must match the
            /// JSON keys for Json.NET to fill them; Json.NET matches names case-insensitively by
            /// default.
            /// </summary>
            public class ActiveDirectoryAuthenticate_APIResponse : Data.APIResponse
            {
                private Result aPIResult;

                public Result result
                {
                    get => aPIResult;
                    set
                    {
                        if (Equals(aPIResult, value))
                        {
                            return;
                        }
                        aPIResult = value;
                        OnPropertyChanged(nameof(result));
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
                /// Wraps the group lookup outcome; checkAndSetAPIResultError writes its result and
                /// exception fields when the version check fails.
                /// </summary>
                public class Result
                {
                    public GetGroupsByUserResult authenticateResult { get; set; }
                }
            }
        }

        /// <summary>
        /// Authenticates to admin server. (The hard way. User need to input email and pwd)
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="password">The password.</param>
        /// <param name="emailIsAuthenticated">Indicate whether the email is authenticated by comparing with db record in client,
        /// if true, server will not do authentication again by comparing email and pwd with db record, just return the user role result specified by the email string.</param>
        public AuthenticationController.ActiveDirectoryAuthenticate_APIResult ActiveDirectoryAuthenticate(string email, string password, bool emailIsAuthenticated = false)
        {
            var result = new ActiveDirectoryAuthenticate_APIResult();
            // Returns true when the reply must be treated as an error, meaning serverInfo is
            // missing or its version flag is false or null. Example: a reply without serverInfo
            // makes the ?. chain yield null, and null != true holds. The lambda returns true, and
            // the caller returns the result with Success still false.
            Func<ActiveDirectoryAuthenticate_APIResult, bool> checkAndSetAPIResultError = (trs) =>
            {
                var apiResponse = trs.APIResponse;
                if (apiResponse.serverInfo?.isVersionGreaterThanOrEqualto_9_0_1_154 != true)
                {
                    // authenticateResult may be absent; the lambda still returns true, so the
                    // error is reported even when there is nothing to annotate.
                    var obj_authenticateResult = apiResponse?.result?.authenticateResult;
                    if (obj_authenticateResult != null)
                    {
                        obj_authenticateResult.result = GetGroupsByUserResult.Result.Exception;
                        obj_authenticateResult.exception = new Exception("Please specify the database connection to Iris Admin server with version 9 or above.");
                    }
                    return true;
                }
                return false;
            };
            try
            {
                // Builds the URL from the API's EndpointBase and the fixed route.
                HttpWebRequest httpWebRequest = WebRequest.Create(Path.Combine(api.EndpointBase, "iris/ActiveDirectoryAuthenticate")) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                {
                    // The key is sent only when emailIsAuthenticated is true, otherwise the field
                    // is null. This method sends UsernameIsAuthenticated_SecretKey, while
                    // Authenticate sends Authenticate_EmailIsAuthenticated_secretKey for the same
                    // field.
                    string secretKey = null;
                    if (emailIsAuthenticated)
                    {
                        secretKey = UsernameIsAuthenticated_SecretKey;
                    }
                    var requestBodyData = JsonConvert.SerializeObject(new
                    {
                        email = email,
                        password = password,
                        emailIsAuthenticated = emailIsAuthenticated,
                        emailIsAuthenticatedSecretKey = secretKey
                    });
                    httpWebRequest.ContentType = ("application/json; charset=UTF-8");
                    // Accepts the server certificate only when there are no TLS policy errors; the
                    // callback is attached to this request alone.
                    httpWebRequest.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                    // Disposing the writer closes the request stream, which has to happen before
                    // GetResponse is called.
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(requestBodyData);
                        streamWriter.Flush();
                    }
                }
                // For non-success status codes GetResponse throws WebException, so error replies
                // are handled in the catch below.
                using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
                {
                    string jsonData = streamReader.ReadToEnd();
                    result.APIResponse = JsonConvert.DeserializeObject<ActiveDirectoryAuthenticate_APIResult.ActiveDirectoryAuthenticate_APIResponse>(jsonData);
                    // On a failed version check the result is returned with Success left false and
                    // the annotated APIResponse attached.
                    if (checkAndSetAPIResultError(result))
                    {
                        return result;
                    }
                }
                // Success is set only after a reply has been read and has passed the version
                // check.
                result.Success = true;
                return result;
            }
            catch (WebException wex)
            {
                try
                {
                    // A failing HTTP response can still carry a JSON body, which is decoded so the
                    // caller sees the server's own result. If that body parses and passes the
                    // version check, the result comes back with APIResponse filled, no Exception
                    // and Success false. If wex.Response is null or its body cannot be decoded,
                    // the inner catch keeps the original WebException instead.
                    using (var streamReader = new StreamReader(wex.Response.GetResponseStream()))
                    {
                        string jsonData = streamReader.ReadToEnd();
                        result.APIResponse = JsonConvert.DeserializeObject<ActiveDirectoryAuthenticate_APIResult.ActiveDirectoryAuthenticate_APIResponse>(jsonData);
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
                // Any other failure, such as a serialization or stream error, is kept in Exception
                // rather than thrown.
                result.Exception = ex;
            }
            // Reached only from the catch paths, always with Success false.
            return result;
        }
    }

}
