/*
 * Downloads the list of QC result statuses from the qcResultStatusList endpoint.
 * GetQcResultStatusList sends one authenticated GET on a thread-pool task and parses the JSON
 * reply into GetQcResultStatusList_APIResponse, whose data.datas holds IrisDB QCResult_Status_Data
 * records. The parsed reply is wrapped in a GetQcResultStatusList_APIResult. Web and parsing
 * failures are recorded on that result instead of being thrown.
 */
using IrisDB;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace CommonControls.Code.API.Controllers
{
    public class QcResultStatusListController : BaseController
    {
        public QcResultStatusListController(API inAPI) : base(inAPI) { }

        /// <summary>
        /// Takes no parameters and applies no filter, so the whole list is requested each time.
        /// Success becomes true only after the reply was read and parsed. An HTTP error with a
        /// parsable body leaves Success false, Exception null and APIResponse set to the parsed
        /// error reply.
        /// </summary>
        public async Task<GetQcResultStatusList_APIResult> GetQcResultStatusList()
        {
            return await Task.Run(() =>
            {
                GetQcResultStatusList_APIResult theResult = new GetQcResultStatusList_APIResult();
                try
                {
                    HttpWebRequest wb = WebRequest.Create(Path.Combine(api.EndpointBase, "qcResultStatusList")) as HttpWebRequest;
                    api.PrepareRequestRequiredAuthentication(wb);

                    wb.Method = "GET";
                    using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                    {
                        var responseText = responseReader.ReadToEnd();
                        var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetQcResultStatusList_APIResult.GetQcResultStatusList_APIResponse>(responseText);

                        theResult.APIResponse = parsedResponse;
                    }

                    theResult.Success = true;
                    return theResult;
                }
                catch (WebException ex)
                {
                    try
                    {
                        using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            var responseText = responseReader.ReadToEnd();
                            var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetQcResultStatusList_APIResult.GetQcResultStatusList_APIResponse>(responseText);

                            theResult.APIResponse = parsedResponse;
                        }
                    }
                    catch (Exception)
                    {
                        // Set when the error carries no response or its body cannot be parsed. The
                        // original WebException is stored rather than the later failure.
                        theResult.Exception = ex;
                        return theResult;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, such as creating the request or parsing a successful
                    // reply, lands here, and the method returns with Success false.
                    theResult.Exception = ex;
                }

                return theResult;
            });
        }


        public class GetQcResultStatusList_APIResult : Data.APIResult
        {
            private GetQcResultStatusList_APIResponse apiResponse;
            public GetQcResultStatusList_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }

            public class GetQcResultStatusList_APIResponse : Data.APIResponse
            {
                public class Result
                {
                    public List<IrisDB.cPostGresDatabase.QCResult_Status_Data> datas { get; set; }
                }

                private Result _data;
                /// <summary>
                /// The setter raises the data change notification only when object.Equals reports a
                /// different value.
                /// </summary>
                public Result data { get { return _data; } set { if (object.Equals(_data, value)) return; _data = value; OnPropertyChanged("data"); } }
            }
        }
    }
}
