/*
 * Fetches an item's timeline labels, either raw or deserialized into TimelineLabels. GetLabels
 * builds on GetLabelsWithResponse, so both hit the same path.
 */
using CurioAPI.Data.Items;
using Newtonsoft.Json;

namespace CurioAPI.API.Items
{
    public class CurioTimelineLabelsAPI
    {
        public static string m_sLabelsGetRequestString = "/api/data/v3/items/{0}/timeline/labels";
        public string GetLabelsWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // The item ID fills the only placeholder and is not escaped.
            string sFullURL = string.Format(m_sLabelsGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }
        public TimelineLabels GetLabels(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<TimelineLabels>(GetLabelsWithResponse(webRequest, sItemID));
        }
    }
}
