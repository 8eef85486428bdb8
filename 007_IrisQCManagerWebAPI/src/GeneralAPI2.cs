/*
 * Extends GeneralAPI with a Login that returns its own OwnLoginResponse type. The request still
 * goes through the inherited LoginRaw and MakeRequest, and the parsing steps are the same as in
 * the base Login. Only the wrapper and result classes are separate, and their error codes carry
 * the same numbers as the base ones.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace IrisQCManagerWebAPI
{
    public class GeneralAPI2 : GeneralAPI
    {

        public GeneralAPI2(string schemeAndIP ,string apiPath = "", CookieContainer cookieContainer = null ,bool ignoreSSLCertifcateValidation = false) : base(schemeAndIP, apiPath, cookieContainer, ignoreSSLCertifcateValidation)
        {
        }


        /// <summary>
        /// This method has the same signature as GeneralAPI.Login and hides it. A GeneralAPI2 held
        /// in a GeneralAPI-typed variable therefore calls the base Login and gets a LoginResponse
        /// back.
        /// </summary>
        public OwnLoginResponse Login(string username, string password)
        {
            var raw = LoginRaw(username, password);

            var returnValue = new OwnLoginResponse()
            {
                apiResponse = raw,
            };

            // This call must follow the assignment of apiResponse, because FetchResult reads only
            // that property.
            returnValue.FetchResult();

            return returnValue;
        }

        public class OwnLoginResponse : ExtendedAPIResponse, IExtendedAPIResponse
        {
            public LoginResult result { get; set; }

            public void FetchResult()
            {
                // Returning early leaves result null when there is no response, no parsed
                // APIResult, or no result value.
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

                // ToString on the stored JSON token gives back text that the typed LoginResult
                // below can parse.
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
                    // The try also covers a null argument, since json.ToString() then throws and
                    // the catch returns null.
                    try
                    {
                        return JsonConvert.DeserializeObject<LoginResult>(json.ToString());
                    }
                    catch (Exception ex)
                    {
                        // The exception is dropped, so a null result cannot be told apart from a
                        // missing result value.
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
