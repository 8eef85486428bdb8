/*
 * Calls the server's job methods under the "jobs/" path: fetching assigned jobs for remote opening
 * and marking assignments as opened. Each public call sends through the inherited MakeRequest,
 * wraps the APIResponse in a typed response and calls FetchResult. FetchResult walks apiResponse,
 * apiResult and result, and parses the result into a Result holding success, errors and, for the
 * fetch, the job list. AssignedJob.job_assign_id has the same int type that
 * SetAssignedJobsRemoteOpened takes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using IrisQCManagerWebAPI.Data;

namespace IrisQCManagerWebAPI
{
    public class JobsAPI : IrisQCWebAPIClient
    {
        /// <summary>
        /// The defaults give plain http on port 8080 of the local machine; WebAPIManager overrides
        /// the address and passes "jobs/" explicitly.
        /// </summary>
        public JobsAPI(string schemeAndIP = "http://localhost:8080",string apiPath = "jobs/", CookieContainer cookieContainer = null ,bool ignoreSSLCertifcateValidation = false) : base(schemeAndIP, apiPath, cookieContainer, ignoreSSLCertifcateValidation)
        {

        }

        public APIResponse Test()
        {

            // Both file parameters below refer to this one array instance.
            var fileBytes = new byte[] { 1, 23, 45, 91, 22 };

            // Sends two string values and two byte-array values in one request, so the base client
            // receives parameters of mixed types.
            string method = "multiTest";
            var parameters = new Dictionary<string, object>()
            {
                {"par1","par1_v" },
                {"par2","par2_v" },
                {"fileA", fileBytes },
                {"fileB", fileBytes }
            };

            return MakeRequest(method, parameters);
        }

        public AssignedJobsResponse GetAssignedJobsForRemoteOpen()
        {
            string method = "getAssignedJobsForRemoteOpen";

            // An empty dictionary passes the IsNullOrEmpty check in MakeRequest and is replaced
            // there anyway, so the result matches passing no dictionary.
            var parameters = new Dictionary<string, object>
            {
            };

            var apiResponse = MakeRequest(method, parameters);

            var returnValue = new AssignedJobsResponse()
            {
                apiResponse = apiResponse,
            };

            // FetchResult must run after apiResponse is set. On any missing layer or parse
            // failure, result stays null.
            returnValue.FetchResult();

            return returnValue;
        }

        public SetAssignedJobsRemoteOpenedResponse SetAssignedJobsRemoteOpened(IEnumerable<int> jobAssignIDs)
        {
            string method = "setAssignedJobsRemoteOpened";

            var parameters = new Dictionary<string, object>
            {
                {"job_assign_ids", JsonConvert.SerializeObject(jobAssignIDs) },
            };

            var apiResponse = MakeRequest(method, parameters);

            var returnValue = new SetAssignedJobsRemoteOpenedResponse()
            {
                apiResponse = apiResponse,
            };

            // result ends up carrying only success and errors, since this Result has no other
            // fields.
            returnValue.FetchResult();

            return returnValue;
        }

        public class AssignedJobsResponse : ExtendedAPIResponse, IExtendedAPIResponse
        {
            /// <summary>
            /// 結果
            /// </summary>
            public AssignedJobsResponse.Result result { get; set; }

            public void FetchResult()
            {
                // These checks return early, so a failed HTTP call, a non-JSON body or a reply
                // without a result leaves result null instead of throwing.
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

                // The stored JSON token turns back into text through ToString and is then parsed
                // into the typed Result.
                this.result = Result.Deserialize(resultObj.ToString());
            }

            /// <summary>
            /// 結果
            /// </summary>
            public class Result : IrisQCManagerWebAPI.LogicFlow.Result<IrisQCManagerWebAPI.LogicFlow.ResultError>
            {
                /// <summary>
                /// 案件
                /// </summary>
                public List<AssignedJob> jobs { get; set; }

                /// <summary>
                /// JSON文字列からの変換
                /// </summary>
                /// <param name="json"></param>
                /// <returns></returns>
                public static Result Deserialize(object json)
                {
                    try
                    {
                        // The jobs key fills the list of AssignedJob, matched by their snake_case
                        // property names. If the key is missing, jobs stays null.
                        return JsonConvert.DeserializeObject<Result>(json.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Every parse failure becomes null, the same as a missing result value.
                        return null;
                    }
                }
            }
        }

        public class SetAssignedJobsRemoteOpenedResponse : ExtendedAPIResponse, IExtendedAPIResponse
        {
            /// <summary>
            /// 結果
            /// </summary>
            public SetAssignedJobsRemoteOpenedResponse.Result result { get; set; }

            public void FetchResult()
            {
                // The same three-step null chain as in AssignedJobsResponse; each missing layer
                // leaves result null.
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

                this.result = Result.Deserialize(resultObj.ToString());
            }

            /// <summary>
            /// 結果
            /// </summary>
            public class Result : IrisQCManagerWebAPI.LogicFlow.Result<IrisQCManagerWebAPI.LogicFlow.ResultError>
            {

                /// <summary>
                /// JSON文字列からの変換
                /// </summary>
                /// <param name="json"></param>
                /// <returns></returns>
                public static Result Deserialize(object json)
                {
                    try
                    {
                        // Only success and errors can be filled, because this Result declares no
                        // other fields.
                        return JsonConvert.DeserializeObject<Result>(json.ToString());
                    }
                    catch (Exception ex)
                    {
                        return null;
                    }
                }
            }
        }
    }
}
