/*
 * Fetches one item's credits timeline: GetCreditsWithResponse issues the GET and returns the raw
 * text, and GetCredits parses that text into a TimelineCredits model, so each call to GetCredits
 * makes one request.
 */
namespace CurioAPI.API.Items
{
    public class CurioTimelineCreditsAPI
    {
        public static string m_sCreditsGetRequestString = "/api/data/v3/items/{0}/timeline/credits";

        public string GetCreditsWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // Item ID "abc" yields "/api/data/v3/items/abc/timeline/credits".
            string sAPIGetRequest = string.Format(m_sCreditsGetRequestString, sItemID);
            string sResponse = webRequest.Get(sAPIGetRequest, null, null);

            return sResponse;
        }

        public Data.Items.TimelineCredits GetCredits(HTTPWebRequests webRequest, string sItemID)
        {
            string sAPIResponse = GetCreditsWithResponse(webRequest, sItemID);

            Data.Items.TimelineCredits APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Items.TimelineCredits>(sAPIResponse);

            return APIResponse;
        }
    }
}
