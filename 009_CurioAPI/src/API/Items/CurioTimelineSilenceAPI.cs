/*
 * Fetches one item's silence timeline: GetTimelineSilenceWithResponse issues the GET and returns
 * the raw text, and GetTimelineSilence deserializes that text into a TimelineSilence model, making
 * one request per call.
 */
namespace CurioAPI.API.Items
{
    public class CurioTimelineSilenceAPI
    {
        public static string m_sSilenceGetRequestString = "/api/data/v3/items/{0}/timeline/silence";

        public string GetTimelineSilenceWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // Item ID "abc" yields "/api/data/v3/items/abc/timeline/silence".
            string sAPIGetRequest = string.Format(m_sSilenceGetRequestString, sItemID);
            string sResponse = webRequest.Get(sAPIGetRequest, null, null);

            return sResponse;
        }

        public Data.Items.TimelineSilence GetTimelineSilence(HTTPWebRequests webRequest, string sItemID)
        {
            string sAPIResponse = GetTimelineSilenceWithResponse(webRequest, sItemID);

            // Newtonsoft maps the JSON property names onto the model's members.
            Data.Items.TimelineSilence APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Items.TimelineSilence>(sAPIResponse);

            return APIResponse;
        }

    }
}
