/*
 * Posts project data for one project id as JSON and wraps the outcome in a result object instead
 * of throwing. Success is true only when the request and the parsing of the reply both succeed; an
 * HTTP error with a readable body leaves Success false but fills APIResponse, and every other
 * failure fills Exception.
 */
using System;
using System.IO;
using System.Net;

namespace CommonControls.Code.API.Controllers
{
    /// <summary>
    /// Sends project data to the server.
    /// </summary>
    public class ProjectController : BaseController
    {
        public ProjectController(API inAPI) : base(inAPI) { }

        /// <summary>
        /// Posts the project data as JSON for the project. Never throws: callers check Success,
        /// then APIResponse or Exception.
        /// </summary>
        public SaveQCReportData_APIResult SaveProjectData(int projectID, object projectData)
        {
            SaveQCReportData_APIResult theResult = new SaveQCReportData_APIResult();
            try
            {
                // With projectID 42, the path under EndpointBase is projects/42/projectData.
                HttpWebRequest wb = WebRequest.Create(Path.Combine(api.EndpointBase, "projects/" + projectID + "/projectData")) as HttpWebRequest;
                // Authentication, method and content type are set before GetRequestStream, because
                // the request headers can no longer change once the body stream is open.
                api.PrepareRequestRequiredAuthentication(wb);
                wb.Method = "POST";
                wb.ContentType = "application/json; charset=UTF-8";
                using (StreamWriter requestWriter = new StreamWriter(wb.GetRequestStream()))
                {
                    // The StreamWriter writes UTF-8 by default, which matches the charset in
                    // ContentType.
                    requestWriter.Write(Newtonsoft.Json.JsonConvert.SerializeObject(projectData));
                    requestWriter.Flush();
                }
                // GetResponse throws WebException for a status that is not a success, so the error
                // branch handles those replies.
                using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                {
                    var responseText = responseReader.ReadToEnd();
                    theResult.APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveQCReportData_APIResult.SaveQCReportData_APIResponse>(responseText);
                }

                theResult.Success = true;
                return theResult;
            }
            catch (WebException ex)
            {
                // When the failed response carries a body it is parsed into APIResponse, and
                // Exception stays null; when there is no response, as on a connection failure, the
                // null dereference lands in the inner catch, which stores the original
                // WebException.
                try
                {
                    using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        var responseText = responseReader.ReadToEnd();
                        theResult.APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveQCReportData_APIResult.SaveQCReportData_APIResponse>(responseText);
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
                theResult.Exception = ex;
            }

            return theResult;
        }

        public class SaveQCReportData_APIResult : Data.APIResult
        {
            private SaveQCReportData_APIResponse apiResponse;
            /// <summary>
            /// Change notification is raised only when the new value differs from the stored one by
            /// object.Equals.
            /// </summary>
            public SaveQCReportData_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }

            public class SaveQCReportData_APIResponse : Data.APIResponse
            {
            }
        }
    }
}
