/*
 * Queries and cancels jobs by request ID. The status call returns the raw response string, and
 * cancelling posts an empty body to the job's cancel path.
 */
using CurioAPI.Data.JobStatus;
using Newtonsoft.Json;

namespace CurioAPI.API.JobStatus
{
    public class CurioJobStatusAPI
    {
        public static string m_sJobStatusRequestString = "/api/data/v3/jobstatus/{0}";
        public static string m_sCancelHarvestRequestString = "/api/data/v3/jobstatus/{0}/cancel";

        public string GetJobStatusWithResponse(HTTPWebRequests webRequests, string sRequestID)
        {
            string sFullURL = string.Format(m_sJobStatusRequestString, sRequestID);
            return webRequests.Get(sFullURL);
        }
        public string CancelHarvest(HTTPWebRequests webRequest, string sRequestID)
        {
            string sFullURL = string.Format(m_sCancelHarvestRequestString, sRequestID);
            // The empty string is the body; the request ID in the path is all that identifies the
            // job.
            return webRequest.Post("", sFullURL);
        }
    }
}
