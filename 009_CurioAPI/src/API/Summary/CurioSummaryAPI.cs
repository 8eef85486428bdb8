/*
 * Fetches the v3 summary for one item by ID, either as the raw response or as a SummaryContent
 * deserialized from it.
 */
using CurioAPI.Data.Summary;
using Newtonsoft.Json;

namespace CurioAPI.API.Summary
{
    public class CurioSummaryAPI
    {
        public static string m_sSummaryGetRequestString = "/api/data/v3/summary/items/{0}";

        public string GetSummaryWithResponse(HTTPWebRequests webRequest, string sID)
        {
            // sID fills the segment after /summary/items/ and is not escaped.
            string sFullURL = string.Format(m_sSummaryGetRequestString, sID);
            return webRequest.Get(sFullURL);
        }
        public SummaryContent GetSummary(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<SummaryContent>(GetSummaryWithResponse(webRequest, sID));
        }
    }
}
