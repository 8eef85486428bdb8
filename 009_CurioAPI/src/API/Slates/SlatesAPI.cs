/*
 * Reads an item's timeline slates in three views: all, open and closed. Each view has a
 * WithResponse method that returns the raw string and a typed method that deserializes that
 * string. All three views deserialize into the same SlatesContent type.
 */
using CurioAPI.Data.Slates;
using Newtonsoft.Json;

namespace CurioAPI.API.Slates
{
    public class SlatesAPI
    {
        public static string m_sGetSlatesRequestString = "/api/data/items/{0}/timeline/slates";
        /// <summary>
        /// Uses the all-slates path with /open appended; the closed path differs only by ending in
        /// /closed.
        /// </summary>
        public static string m_sGetOpenSlatesRequestString = "/api/data/items/{0}/timeline/slates/open";
        public static string m_sGetClosedSlatesRequestString = "/api/data/items/{0}/timeline/slates/closed";

        public string GetSlatesWithResponse(HTTPWebRequests webRequest, string sID)
        {
            // sID is the item ID that fills the items segment. For example, "9" gives
            // /api/data/items/9/timeline/slates.
            string sFullURL = string.Format(m_sGetSlatesRequestString, sID);
            return webRequest.Get(sFullURL);
        }
        public SlatesContent GetSlates(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<SlatesContent>(GetSlatesWithResponse(webRequest, sID));
        }

        public string GetOpenSlatesWithResponse(HTTPWebRequests webRequest, string sID)
        {
            string sFullURL = string.Format(m_sGetOpenSlatesRequestString, sID);
            return webRequest.Get(sFullURL);
        }
        public SlatesContent GetOpenSlates(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<SlatesContent>(GetOpenSlatesWithResponse(webRequest, sID));
        }

        public string GetClosedSlatesWithResponse(HTTPWebRequests webRequest, string sID)
        {
            string sFullURL = string.Format(m_sGetClosedSlatesRequestString, sID);
            return webRequest.Get(sFullURL);
        }
        public SlatesContent GetClosedSlates(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<SlatesContent>(GetClosedSlatesWithResponse(webRequest, sID));
        }
    }
}
