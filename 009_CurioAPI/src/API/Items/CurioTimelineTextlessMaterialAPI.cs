/*
 * Fetches an item's textless-material timeline, either as the raw response or, through
 * GetTimelineTextlessMaterial, as a TimelineTextlessMaterial parsed from that same response.
 */
using CurioAPI.Data.Items;
using Newtonsoft.Json;

namespace CurioAPI.API.Items
{
    public class CurioTimelineTextlessMaterialAPI
    {
        public static string m_sTextlessMaterialGetRequestString = "/api/data/v3/items/{0}/timeline/textless";
        public string GetTimelineTextlessMaterialWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // Only the item ID varies; the rest of the path is fixed.
            string sFullURL = string.Format(m_sTextlessMaterialGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }
        public TimelineTextlessMaterial GetTimelineTextlessMaterial(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<TimelineTextlessMaterial>(GetTimelineTextlessMaterialWithResponse(webRequest, sItemID));
        }
    }
}
