/*
 * Fetches one item's insights: GetInsightsWithResponse issues the GET and returns the raw text,
 * and GetInsights parses that text into a TimelineInsights model.
 */
namespace CurioAPI.API.Items
{
    public class CurioTimelineInsightsAPI
    {
        /// <summary>
        /// Unlike the timeline routes beside it, this path has no /timeline segment, so item ID
        /// "abc" yields "/api/data/v3/items/abc/insights".
        /// </summary>
        public static string m_sInsightsGetRequestString = "/api/data/v3/items/{0}/insights";

        public string GetInsightsWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string sAPIGetRequest = string.Format(m_sInsightsGetRequestString, sItemID);
            string sResponse = webRequest.Get(sAPIGetRequest, null, null);

            return sResponse;
        }

        public Data.Items.TimelineInsights GetInsights(HTTPWebRequests webRequest, string sItemID)
        {
            string sAPIResponse = GetInsightsWithResponse(webRequest, sItemID);

            Data.Items.TimelineInsights APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Items.TimelineInsights>(sAPIResponse);

            return APIResponse;
        }
    }
}
