/*
 * Fetches one item's black-frame timeline: GetBlackFramesWithResponse issues the GET and returns
 * its raw text, and GetBlackFrames parses that same text into a TimelineBlackFrames model.
 */
namespace CurioAPI.API.Items
{
    public class CurioTimelineBlackFramesAPI
    {
        public static string m_sBlackFramesGetRequestString = "/api/data/v3/items/{0}/timeline/black-frames";

        public string GetBlackFramesWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // Item ID "abc" yields "/api/data/v3/items/abc/timeline/black-frames".
            string sAPIGetRequest = string.Format(m_sBlackFramesGetRequestString, sItemID);
            string sResponse = webRequest.Get(sAPIGetRequest, null, null);

            return sResponse;
        }

        public Data.Items.TimelineBlackFrames GetBlackFrames(HTTPWebRequests webRequest, string sItemID)
        {
            string sAPIResponse = GetBlackFramesWithResponse(webRequest, sItemID);

            // Newtonsoft maps the JSON property names onto the model's members.
            Data.Items.TimelineBlackFrames APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Items.TimelineBlackFrames>(sAPIResponse);

            return APIResponse;
        }
    }
}
