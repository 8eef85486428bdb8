/*
 * Fetches one item's logo timeline and converts it into a TimelineLogos list.
 * GetTimelineLogosWithResponse returns the raw GET text, and GetTimelineLogos parses it without a
 * target type. It walks the "logos" object, where each key is a logo name and each value is an
 * array of start/end objects, and produces one Logo with a LogoRange list per key.
 */
using CurioAPI.Data.Items;
using System.Collections.Generic;
using System.Linq;

namespace CurioAPI.API.Items
{
    public class CurioTimelineLogosAPI
    {
        public static string m_sTimelineLogoGetRequestString = "/api/data/v3/items/{0}/timeline/logos";

        public string GetTimelineLogosWithResponse(HTTPWebRequests webRequests, string sItemID)
        {
            string sRequestString = string.Format(m_sTimelineLogoGetRequestString, sItemID);
            string sResponse = webRequests.Get(sRequestString, null, null);

            return sResponse;
        }

        public TimelineLogos GetTimelineLogos(HTTPWebRequests webRequests, string sItemID)
        {
            dynamic d = Newtonsoft.Json.JsonConvert.DeserializeObject(GetTimelineLogosWithResponse(webRequests, sItemID));
            TimelineLogos TLInfo = null;
            List<Logo> lLogos = new List<Logo>();

            // Without a "logos" property the result is a TimelineLogos holding an empty list,
            // never null.
            if (d.logos != null)
            {
                foreach (Newtonsoft.Json.Linq.JProperty item in d.logos)
                {
                    Logo logo = new Logo();
                    logo.LogoName = item.Name; // Return the names from the API.

                    // Entries with an empty name or a null value are kept, with logoRange left
                    // unassigned here.
                    if (!string.IsNullOrEmpty(logo.LogoName))
                        if (item.Value != null)
                        {
                            List<LogoRange> lLR = new List<LogoRange>();
                            logo.logoRange = lLR;
                            // Each array element is read as a JObject, so {"start":2,"end":5.5}
                            // becomes a LogoRange from 2 to 5.5.
                            foreach (Newtonsoft.Json.Linq.JObject range in item.Value)
                            {
                                /* We need to pull out the start and ends. */
                                double start = (double)range.SelectToken("start");
                                double end = (double)range.SelectToken("end");

                                LogoRange LR = new LogoRange { start = start, end = end };
                                lLR.Add(LR);
                            }
                        }

                    lLogos.Add(logo);
                }
            }

            TLInfo = new TimelineLogos { logos = lLogos };
            return TLInfo;
        }
    }
}
