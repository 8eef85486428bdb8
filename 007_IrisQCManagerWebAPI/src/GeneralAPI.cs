/*
 * Sends the login, logout and session-test calls to the server. Each call builds its parameter
 * dictionary and passes it to the inherited MakeRequest, which adds the "method" entry and returns
 * an APIResponse. Login goes one step further: it wraps that response in a LoginResponse and calls
 * FetchResult, which parses the reply's result value into a LoginResult with success, errors and
 * login error codes. The address, path, cookie container and certificate setting are only handed
 * to the base client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace IrisQCManagerWebAPI
{
    public class GeneralAPI : IrisQCWebAPIClient
    {


        /// <summary>
        /// All settings pass unchanged to the base client; WebAPIManager builds this client with an
        /// empty apiPath.
        /// </summary>
        public GeneralAPI(string schemeAndIP , string apiPath = "", CookieContainer cookieContainer = null ,bool ignoreSSLCertifcateValidation = false) : base(schemeAndIP, apiPath, cookieContainer, ignoreSSLCertifcateValidation)
        {
        }


        /// <summary>
        /// A LoginResponse is always returned, even when the HTTP call or parsing fails; in that
        /// case result stays null and the raw reply is still reachable through apiResponse.
        /// </summary>
        public LoginResponse Login(string username,string password)
        {
            var raw = LoginRaw(username, password);

            var returnValue = new LoginResponse()
            {
                apiResponse = raw,
            };

            // FetchResult reads apiResponse, so it must run after the initializer has set it;
            // without this call result stays null.
            returnValue.FetchResult();

            return returnValue;
        }

        public APIResponse LoginRaw(string username, string password)
        {
            string method = "login";

            // MakeRequest adds the "method" key to this same dictionary before sending.
            var parameters = new Dictionary<string, object>
            {
                {"username", username },
                {"password", password }
            };

            return MakeRequest(method, parameters);
        }

        public APIResponse Logout()
        {
            string method = "logout";

            // No dictionary is passed, so MakeRequest creates one that holds only the method name.
            return MakeRequest(method);
        }
        
        public APIResponse SessionTest()
        {
            string method = "sessionTest";

            return MakeRequest(method);
        }

        public class LoginResponse : ExtendedAPIResponse, IExtendedAPIResponse
        {
            public LoginResult result { get; set; }

            public void FetchResult()
            {
                // Each check stops at the first missing layer: no response wrapper, a reply body
                // that was not successful or not parsable JSON (apiResult null), or a reply
                // without a result value. In all three cases result stays null.
                if (this.apiResponse == null)
                {
                    return;
                }

                if (this.apiResponse.apiResult == null)
                {
                    return;
                }

                var resultObj = this.apiResponse.apiResult.result;
                if (resultObj == null)
                {
                    return;
                }

                // When the reply's result is a JSON object, Newtonsoft stores it as a JObject, and
                // ToString turns it back into JSON text for this second, typed parse.
                this.result = LoginResult.Deserialize(resultObj.ToString());
            }

            /// <summary>
            /// ログイン処理の結果オブジェクト
            /// </summary>
            public class LoginResult : IrisQCManagerWebAPI.LogicFlow.Result<LoginResult.Error>
            {

            /// <summary>
            /// JSON文字列からの変換
            /// </summary>
            /// <param name="json"></param>
            /// <returns></returns>
            public static LoginResult Deserialize(object json)
            {
                // A null argument makes json.ToString() throw inside the try, so it also ends up
                // as null.
                try
                {
                    return JsonConvert.DeserializeObject<LoginResult>(json.ToString());
                }
                catch (Exception ex)
                {
                    // Every parse failure becomes null, so callers cannot tell bad JSON apart from
                    // a missing result.
                    return null;
                }
            }

                /// <summary>
                /// エラーオブジェクト
                /// </summary>
                public class Error : IrisQCManagerWebAPI.LogicFlow.ResultError
                {
                    /// <summary>
                    /// エラーコード
                    /// </summary>
                    public ErrorCode error_code { get; set; }

                    #region エラーコードの列挙定義
                    /// <summary>
                    /// エラーコード
                    /// </summary>
                    public enum ErrorCode
                    {
                        /// <summary>
                        /// 不明
                        /// </summary>
                        UNKNOWN = 99,
                        /// <summary>
                        /// ユーザー名が空
                        /// </summary>
                        LOGIN_USERNAME_IS_EMPTY = 1,
                        /// <summary>
                        /// パスワードが空
                        /// </summary>
                        LOGIN_PASSWORD_IS_EMPTY = 3,
                        /// <summary>
                        /// ユーザー名もパスワードも一致しない
                        /// </summary>
                        LOGIN_NO_MATCH_USER = 4,
                        /// <summary>
                        /// アカウントが有効でない
                        /// </summary>
                        LOGIN_ACCOUNT_IS_NOT_ACTIVE = 5,
                    }
                    #endregion
                }
            }
        }
    }
}
