/*
 * Fetches insights from the v3 API, either the full set as InsightsContent or one group by ID as
 * InsightsGroup. Each typed method deserializes the string returned by its WithResponse
 * counterpart.
 */
using CurioAPI.Data.Insights;
using Newtonsoft.Json;

namespace CurioAPI.API.Insights
{
    public class CurioInsightsAPI
    {
        public static string m_sInsightsGetRequestString = "/api/data/v3/insights";
        public static string m_sInsightsGroupGetRequestString = "/api/data/v3/insights/{0}";
      


        /// <summary>
        /// sItemID fills the segment after /insights/, which selects one group.
        /// </summary>
        public string GetInsightsGroupWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string sFullURL = string.Format(m_sInsightsGroupGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }

        public InsightsGroup GetInsightsGroup(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<InsightsGroup>(GetInsightsGroupWithResponse(webRequest, sItemID));
        }

        public string GetInsightsWithResponse(HTTPWebRequests webRequest)
        {
            return webRequest.Get(m_sInsightsGetRequestString);
        }

        public InsightsContent GetInsights(HTTPWebRequests webRequest)
        {
            return JsonConvert.DeserializeObject<InsightsContent>(GetInsightsWithResponse(webRequest));
        }
    }
}
