/*
 * Fetches one item's slate timeline and converts it into a TimelineSlates list. The raw-response
 * method returns the GET text, and GetTimelineSlates parses it dynamically. It iterates the
 * properties of the "slates" object, treating each key as a slate name and its array of start/end
 * objects as that slate's SlateRange list.
 */
using CurioAPI.Data.Items;
using System.Collections.Generic;

namespace CurioAPI.API.Items
{
    public class CurioTimelineSlatesAPI
    {
        public static string m_sTimelineSlateGetRequestString = "/api/data/v3/items/{0}/timeline/slates";

        public string GetTimelineSlatesWithResponse(HTTPWebRequests webRequests, string sItemID)
        {
            string sRequestString = string.Format(m_sTimelineSlateGetRequestString, sItemID);
            string sResponse = webRequests.Get(sRequestString, null, null);

            return sResponse;
        }

        public TimelineSlates GetTimelineSlates(HTTPWebRequests webRequests, string sItemID)
        {
            dynamic d = Newtonsoft.Json.JsonConvert.DeserializeObject(GetTimelineSlatesWithResponse(webRequests, sItemID));
            TimelineSlates TSInfo = null;
            List<Slate> lSlates = new List<Slate>();

            // If "slates" is absent the loop is skipped, and an empty list is returned inside a
            // new TimelineSlates.
            if (d.slates != null)
            {
                foreach (Newtonsoft.Json.Linq.JProperty item in d.slates)
                {
                    Slate slate = new Slate();
                    slate.SlateName = item.Name;

                    // An entry with an empty name or a null value is added with slateRange not
                    // assigned here.
                    if (!string.IsNullOrEmpty(slate.SlateName))
                        if (item.Value != null)
                        {
                            List<SlateRange> lSR = new List<SlateRange>();
                            slate.slateRange = lSR;
                            foreach (Newtonsoft.Json.Linq.JObject range in item.Value)
                            {
                                /* We need to pull out the start and ends. */
                                double start = (double)range.SelectToken("start");
                                // For example, {"Slate 1":[{"start":0,"end":3}]} gives one Slate
                                // with a single range from 0 to 3.
                                double end = (double)range.SelectToken("end");

                                SlateRange SR = new SlateRange { start = start, end = end };
                                lSR.Add(SR);
                            }
                        }

                    lSlates.Add(slate);
                }
            }

            TSInfo = new TimelineSlates { slates = lSlates };
            return TSInfo;
        }

    }
}
