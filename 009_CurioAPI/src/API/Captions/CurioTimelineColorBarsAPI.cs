/*
 * Fetches an item's color-bars timeline from the v3 data path. The typed method calls the raw one
 * and deserializes its text straight into TimelineColorBars, so both send the same request.
 */
using CurioAPI.Data.Items;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.Captions
{
    public class CurioTimelineColorBarsAPI
    {
        /// <summary>
        /// This field is public and not readonly, so assigning a new value changes the path for
        /// every later request.
        /// </summary>
        public static String m_sGetTimelineRequestString = "/api/data/v3/items/{0}/timeline/color-bars";

        // Retrieves the color bars timeline for an item
        public string GetTimelineColorBarsWithResponse(HTTPWebRequests webRequest, string sID)
        {
            String sGetRequest = string.Format(m_sGetTimelineRequestString, sID);

            return webRequest.Get(sGetRequest, null, null);
        }

        public TimelineColorBars GetTimelineColorBars(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<TimelineColorBars>(GetTimelineColorBarsWithResponse(webRequest, sID));
        }
    }
}
