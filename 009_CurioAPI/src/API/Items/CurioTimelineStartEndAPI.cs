/*
 * Fetches one item's start-end timeline: GetTimelineStartEndWithResponse issues the GET and
 * returns the raw text, and GetTimelineStartEnd deserializes that text into a TimelineStartEnd
 * model, making one request per call.
 */
namespace CurioAPI.API.Items
{
    public class CurioTimelineStartEndAPI
    {
        public static string m_sStartEndGetRequestString = "/api/data/v3/items/{0}/timeline/start-end";

        public string GetTimelineStartEndWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // Item ID "abc" yields "/api/data/v3/items/abc/timeline/start-end".
            string sAPIGetRequest = string.Format(m_sStartEndGetRequestString, sItemID);
            string sResponse = webRequest.Get(sAPIGetRequest, null, null);

            return sResponse;
        }

        public Data.Items.TimelineStartEnd GetTimelineStartEnd(HTTPWebRequests webRequest, string sItemID)
        {
            string sAPIResponse = GetTimelineStartEndWithResponse(webRequest, sItemID);

            // Newtonsoft maps the JSON property names onto the model's members.
            Data.Items.TimelineStartEnd APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Items.TimelineStartEnd>(sAPIResponse);

            return APIResponse;
        }
    }
}
