/*
 * Fetches the active QC report configuration over HTTP without blocking the caller: the blocking
 * HttpWebRequest work runs inside Task.Run and its result is awaited. The URL gets at most one
 * query, chosen by the two parameters, and the reply's JSON is deserialized into a response whose
 * data holds the configuration. Every failure is captured in the returned result, with Success
 * left false and either APIResponse or Exception filled.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace CommonControls.Code.API.Controllers
{
    /// <summary>
    /// Fetches the active QC report configuration.
    /// </summary>
    public class QcReportConfigsController : BaseController
    {
        public QcReportConfigsController(API inAPI) : base(inAPI) { }

        /// <summary>
        /// With checkSchemaSupportedOnly only the id is selected, which tells whether the server
        /// serves report configurations at all; otherwise with lastFetchConfigData set only a configuration updated strictly after it is
        /// returned. Never throws: callers check Success, then APIResponse or Exception.
        /// </summary>
        public async Task<GetQcReportConfigs_APIResult> GetActiveQcReportConfig(IrisDB.cPostGresDatabase.QCReport_Data lastFetchConfigData = null, bool checkSchemaSupportedOnly = false)
        {
            // Any exception inside the lambda is caught there, so the task finishes with a result
            // rather than faulting.
            return await Task.Run(() =>
            {
                GetQcReportConfigs_APIResult theResult = new GetQcReportConfigs_APIResult();
                try
                {
                    string requestURL = Path.Combine(api.EndpointBase, "qcReportConfigs/active");
                    // checkSchemaSupportedOnly wins over lastFetchConfigData; with neither, the
                    // plain URL returns the full active configuration.
                    if (checkSchemaSupportedOnly)
                        requestURL += "?select(id)";
                    else if (lastFetchConfigData != null)
                        requestURL += "?gt(last_updated_at," + api.GetDateTimeString(lastFetchConfigData.last_updated_at) + ")";

                    // The as cast gives null for a request that is not HTTP; the null dereference
                    // on the next call is then caught by the general handler.
                    HttpWebRequest wb = WebRequest.Create(requestURL) as HttpWebRequest;
                    api.PrepareRequestRequiredAuthentication(wb);

                    wb.Method = "GET";
                    // A status that is not a success makes GetResponse throw WebException, which
                    // sends control to the branch below.
                    using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                    {
                        var responseText = responseReader.ReadToEnd();
                        theResult.APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetQcReportConfigs_APIResult.GetQcReportConfigs_APIResponse>(responseText);
                    }

                    theResult.Success = true;
                    return theResult;
                }
                catch (WebException ex)
                {
                    // The server's error body is parsed when present so its status can be shown;
                    // Success stays false.
                    try
                    {
                        // A transport failure has no Response, so this line throws and the inner
                        // catch stores the WebException instead.
                        using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            var responseText = responseReader.ReadToEnd();
                            theResult.APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetQcReportConfigs_APIResult.GetQcReportConfigs_APIResponse>(responseText);
                        }
                    }
                    catch (Exception)
                    {
                        theResult.Exception = ex;
                        return theResult;
                    }
                }
                catch (Exception ex)
                {
                    // Reached for failures such as unreadable JSON in a successful reply;
                    // APIResponse stays null.
                    theResult.Exception = ex;
                }

                return theResult;
            });
        }

        public class GetQcReportConfigs_APIResult : Data.APIResult
        {
            private GetQcReportConfigs_APIResponse apiResponse;
            /// <summary>
            /// Notifies listeners only when the stored response changes by object.Equals.
            /// </summary>
            public GetQcReportConfigs_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }

            public class GetQcReportConfigs_APIResponse : Data.APIResponse
            {
                private IrisDB.cPostGresDatabase.QCReport_Data _data;
                /// <summary>
                /// Holds the configuration parsed from the reply's data member, and raises a change
                /// notification only when the value changes.
                /// </summary>
                public IrisDB.cPostGresDatabase.QCReport_Data data { get { return _data; } set { if (object.Equals(_data, value)) return; _data = value; OnPropertyChanged("data"); } }
            }
        }
    }
}
