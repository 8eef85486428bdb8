/*
 * Adapts the generic WebAPIClient to this server's reply format. Every call names a server method
 * in the "method" parameter, and every reply body is read as JSON with a return_code and a result
 * value. MakeRequest sends through the base client, and PrepareAPIResponse keeps the raw response
 * and, only on success, parses it into APIResult. The nested ExtendedAPIResponse and
 * IExtendedAPIResponse are the base for typed wrappers in the API classes: these set apiResponse
 * first and then call FetchResult to parse result further.
 */
using System;
using System.Collections.Generic;
using System.Net;

using IXVELIO.WebAPI;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;

namespace IrisQCManagerWebAPI
{
    public class IrisQCWebAPIClient : WebAPIClient
    {
        public IrisQCWebAPIClient(string schemeAndIP , string apiPath , CookieContainer cookieContainer = null ,bool ignoreSSLCertifcateValidation = false) : base(schemeAndIP, apiPath, cookieContainer, ignoreSSLCertifcateValidation)
        {

        }

        /// <summary>
        /// HttpWebResponseライクなクラスをAPIResponseクラスへ変換する
        /// </summary>
        /// <param name="rs"></param>
        /// <returns></returns>
        private APIResponse PrepareAPIResponse(WebAPIClient.Response rs)
        {
            // requestResponse is kept in every case, so callers can still inspect a failed or
            // non-JSON reply.
            var returnValue = new APIResponse();

            returnValue.requestResponse = rs;
            // apiResult stays null when rs is null, when the request did not succeed, or when
            // Deserialize rejects the body.
            if (rs != null && rs.success == true)
            {
                returnValue.apiResult = APIResponse.APIResult.Deserialize(rs.responseRaw);
            }

            return returnValue;
        }

        /// <summary>
        /// When IsNullOrEmpty holds, a fresh dictionary replaces the argument. Otherwise the
        /// caller's own dictionary is changed, so it keeps the "method" key after the call.
        /// </summary>
        public APIResponse MakeRequest(string method, Dictionary<string, object> parameters = null)
        {
            if (parameters.IsNullOrEmpty())
            {
                parameters = new Dictionary<string, object>();
            }

            // Any entry the caller already stored under "method" is overwritten by this name.
            parameters["method"] = method;

            // This calls the base client's parameters-only overload; the base. prefix is needed
            // because this class declares its own MakeRequest.
            var response = base.MakeRequest(parameters);
            return PrepareAPIResponse(response);
        }


        /// <summary>
        /// API問い合わせ結果
        /// </summary>
        public class APIResponse
        {
            /// <summary>
            /// Httpリクエストの結果
            /// </summary>
            public WebAPIClient.Response requestResponse { get; set; }

            /// <summary>
            /// API処理の結果（リクエスト結果がJSONでない場合はnull）
            /// </summary>
            public APIResult apiResult { get; set; }

            /// <summary>
            /// API処理結果
            /// </summary>
            public class APIResult
            {
                /// <summary>
                /// APIの返答コード
                /// </summary>
                public APIReturnCode return_code { get; set; }

                /// <summary>
                /// APIの処理結果値
                /// </summary>
                public object result { get; set; }

                /// <summary>
                /// JSON文字列からの変換
                /// </summary>
                /// <param name="json"></param>
                /// <returns></returns>
                public static APIResult Deserialize(string json)
                {
                    try
                    {
                        // An int return_code maps straight to APIReturnCode. If the JSON has no
                        // return_code, the value stays 0, which reads as SUCCESS, not UNKNOWN.
                        return JsonConvert.DeserializeObject<APIResult>(json);
                    }
                    catch(Exception ex)
                    {
                        // Every parse exception becomes null, which PrepareAPIResponse stores as
                        // apiResult.
                        return null;
                    }
                }

                #region 返答コードの列挙定義
                /// <summary>
                /// APIの返答コード
                /// </summary>
                public enum APIReturnCode
                {
                    /// <summary>
                    /// 不明
                    /// </summary>
                    UNKNOWN = -1,
                    /// <summary>
                    /// 処理成功で終了した
                    /// </summary>
                    SUCCESS = 0,
                    /// <summary>
                    /// リクエストのメソッドが不正
                    /// </summary>
                    INVALID_REQUEST_METHOD = 1,
                    /// <summary>
                    /// リクエストのパラメータが不正
                    /// </summary>
                    INVALID_REQUEST_PARAMS = 2,
                    /// <summary>
                    /// リクエスト処理結果の値が異常
                    /// </summary>
                    INVALID_RESPONSE = 3,
                    /// <summary>
                    /// ログインが必要
                    /// </summary>
                    REQUIRE_LOGIN = 4,
                    /// <summary>
                    /// 結果取得で失敗した
                    /// </summary>
                    RESULT_FAIL = 100
                }
                #endregion
            }
        }

        /// <summary>
        /// API処理結果の拡張オブジェクト
        /// </summary>
        public class ExtendedAPIResponse
        {
            /// <summary>
            /// Set by the API method that creates the wrapper, before FetchResult reads it.
            /// </summary>
            public APIResponse apiResponse { get; set; }
        }

        /// <summary>
        /// API処理結果の拡張オブジェクトインターフェース
        /// </summary>
        public interface IExtendedAPIResponse
        {
            /// <summary>
            /// 拡張結果の中身をクラスに反映する
            /// </summary>
            /// <returns></returns>
            void FetchResult();
        }
    }
}
