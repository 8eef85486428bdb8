/*
 * Adds a login call that returns a typed result to the base web API client. Login sends the raw
 * request through the base class and wraps the raw response in an OwnLoginResponse. That response
 * then parses the server's result payload into a LoginResult with Json.NET. Parsing stops quietly
 * when there is no response or no result, and malformed JSON also yields null rather than an
 * exception, so callers must check result for null.
 */
using static IrisQCManagerWebAPI.IrisQCWebAPIClient;
using System.Net;

namespace CommonControls.Code.MainPlayer.WebAPI
{
    public class GeneralAPI : IrisQCManagerWebAPI.GeneralAPI
    {
        public GeneralAPI(string schemeAndIP, string apiPath = "", CookieContainer cookieContainer = null, bool ignoreSSLCertifcateValidation = false) : base(schemeAndIP, apiPath, cookieContainer, ignoreSSLCertifcateValidation)
        {

        }
        public OwnLoginResponse Login(string username, string password)
        {
            var r = base.LoginRaw(username, password);
            var response = new OwnLoginResponse() { apiResponse = r };
            // The result property is only filled here, so without this call result would stay null
            // even after a successful login.
            response.FetchResult();
            return response;
        }
        public class OwnLoginResponse : ExtendedAPIResponse, IExtendedAPIResponse
        {
            public LoginResult result { get; set; }

            public void FetchResult()
            {
                // Either null guard leaves result null instead of throwing.
                if (apiResponse == null) return;
                if (apiResponse.apiResult == null) return;
                result = LoginResult.Deserialize(apiResponse.apiResult.result.ToString());
            }

            public class LoginResult : IrisQCManagerWebAPI.LogicFlow.Result<LoginResult.Error>
            {
                /// <summary>
                /// Works on the string form of any object; any exception during deserialization,
                /// such as bad JSON or a type mismatch, is swallowed and null is returned.
                /// </summary>
                public static LoginResult Deserialize(object json)
                {
                    try
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResult>(json.ToString());
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }
                }

                public class Error : IrisQCManagerWebAPI.LogicFlow.ResultError
                {
                    /// <summary>
                    /// The numbers are set explicitly so that the numeric codes in the JSON map
                    /// onto these names; code 2 has no name here.
                    /// </summary>
                    public enum ErrorCode
                    {
                        UNKNOWN = 99,
                        LOGIN_USERNAME_IS_EMPTY = 1,
                        LOGIN_PASSWORD_IS_EMPTY = 3,
                        LOGIN_NO_MATCH_USER = 4,
                        LOGIN_ACCOUNT_IS_NOT_ACTIVE = 5,
                    }

                    /// <summary>
                    /// Json.NET fills this property by its exact name, error_code.
                    /// </summary>
                    public ErrorCode error_code { get; set; }
                }
            }
        }
    }
}
