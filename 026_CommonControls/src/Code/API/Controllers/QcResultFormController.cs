/*
 * Fetches the active QC result form over HTTP; the blocking request runs on the thread pool
 * through Task.Run, so callers only await it. One optional query either asks only for the id, to
 * see whether the endpoint exists, or limits the reply to a form changed after the last fetched
 * one. The JSON reply fills a response whose data is the form, and all errors end up in the
 * returned result instead of being thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace CommonControls.Code.API.Controllers
{
    /// <summary>
    /// Fetches the active QC result form.
    /// </summary>
    public class QcResultFormController : BaseController
    {
        public QcResultFormController(API inAPI) : base(inAPI) { }

        /// <summary>
        /// With checkSchemaSupportedOnly only the id is selected, which tells whether the server
        /// serves result forms at all; otherwise with lastFetchFormData set only a form updated strictly after it is
        /// returned. Never throws: callers check Success, then APIResponse or Exception.
        /// </summary>
        public async Task<GetActiveQcResultForm_APIResult> GetActiveQcResultForm(IrisDB.cPostGresDatabase.QCResult_Form_Data lastFetchFormData = null, bool checkSchemaSupportedOnly = false)
        {
            // The body catches its own exceptions, so awaiting this normally yields a result
            // object, never a faulted task.
            return await Task.Run(() =>
            {
                GetActiveQcResultForm_APIResult theResult = new GetActiveQcResultForm_APIResult();
                try
                {
                    string requestURL = Path.Combine(api.EndpointBase, "qcResultForm/active");
                    // The schema check takes precedence; lastFetchFormData is ignored when
                    // checkSchemaSupportedOnly is true.
                    if (checkSchemaSupportedOnly)
                        requestURL += "?select(id)";
                    else if (lastFetchFormData != null)
                        requestURL += "?gt(last_updated_at," + api.GetDateTimeString(lastFetchFormData.last_updated_at) + ")";

                    // A URL with a scheme other than HTTP makes the cast return null, and the
                    // resulting null dereference is caught below.
                    HttpWebRequest wb = WebRequest.Create(requestURL) as HttpWebRequest;
                    api.PrepareRequestRequiredAuthentication(wb);

                    wb.Method = "GET";
                    // GetResponse raises WebException for a status that is not a success, handing
                    // the reply to the WebException branch.
                    using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                    {
                        var responseText = responseReader.ReadToEnd();
                        theResult.APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetActiveQcResultForm_APIResult.GetActiveQcResultForm_APIResponse>(responseText);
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
                        // Throws when the WebException has no response, as on a timeout or a
                        // refused connection; the inner catch then records the exception itself.
                        using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            var responseText = responseReader.ReadToEnd();
                            theResult.APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetActiveQcResultForm_APIResult.GetActiveQcResultForm_APIResponse>(responseText);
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
                    // Covers failures outside the web request, e.g. a JSON parse error on a
                    // successful reply; Success stays false.
                    theResult.Exception = ex;
                }

                return theResult;
            });
        }

        public class GetActiveQcResultForm_APIResult : Data.APIResult
        {
            private GetActiveQcResultForm_APIResponse apiResponse;
            /// <summary>
            /// Setting an equal value by object.Equals is ignored, so no change notification is
            /// raised.
            /// </summary>
            public GetActiveQcResultForm_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }

            public class GetActiveQcResultForm_APIResponse : Data.APIResponse
            {
                private IrisDB.cPostGresDatabase.QCResult_Form_Data _data;
                /// <summary>
                /// The parsed form; the change notification fires only when a value that is not
                /// equal is assigned.
                /// </summary>
                public IrisDB.cPostGresDatabase.QCResult_Form_Data data { get { return _data; } set { if (object.Equals(_data, value)) return; _data = value; OnPropertyChanged("data"); } }
            }
        }
    }
}
