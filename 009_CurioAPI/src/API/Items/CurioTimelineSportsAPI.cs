/*
 * Fetches one item's sports timeline and converts its two-level JSON into a TimelineSports list.
 * The raw-response method returns the GET text, and GetTimelineSports parses it dynamically and
 * walks "sport_events". Each key there is a sport name holding an object whose keys are event
 * names mapped to arrays of start/end objects. The result nests Sport, SportEvent and SportRange
 * in that same shape.
 */
using CurioAPI.Data.Items;
using System.Collections.Generic;

namespace CurioAPI.API.Items
{
    public class CurioTimelineSportsAPI
    {
        public static string m_sTimelineSportGetRequestString = "/api/data/v3/items/{0}/timeline/sports";

        public string GetTimelineSportsWithResponse(HTTPWebRequests webRequests, string sItemID)
        {
            string sRequestString = string.Format(m_sTimelineSportGetRequestString, sItemID);
            string sResponse = webRequests.Get(sRequestString, null, null);

            return sResponse;
        }

        public TimelineSports GetTimelineSports(HTTPWebRequests webRequests, string sItemID)
        {
            dynamic d = Newtonsoft.Json.JsonConvert.DeserializeObject(GetTimelineSportsWithResponse(webRequests, sItemID));
            TimelineSports TInfo = null;
            List<Sport> lSports = new List<Sport>();

            // A missing "sport_events" property yields a TimelineSports with an empty list, not
            // null.
            if (d.sport_events != null)
            {
                foreach (Newtonsoft.Json.Linq.JProperty item in d.sport_events)
                {
                    Sport temp = new Sport();
                    temp.Name = item.Name;

                    // Unlike the other timeline parsers, Events and Ranges are always assigned, so
                    // empty names or null values give empty lists rather than unset ones.
                    List<SportEvent> lSE = new List<SportEvent>();
                    if (!string.IsNullOrEmpty(temp.Name))
                        if (item.Value != null)
                            foreach (Newtonsoft.Json.Linq.JProperty price in item.Value)
                            {
                                SportEvent SE = new SportEvent();
                                SE.Name = price.Name;

                                List<SportRange> lSR = new List<SportRange>();
                                if (!string.IsNullOrEmpty(SE.Name))
                                    if (price.Value != null)
                                        foreach (var child in price.Value)
                                        {
                                            double dStart = (double)child.SelectToken("start");
                                            double dEnd = (double)child.SelectToken("end");

                                            SportRange SR = new SportRange { start = dStart, end = dEnd };
                                            lSR.Add(SR);
                                        }

                                SE.Ranges = lSR;
                                lSE.Add(SE);
                            }

                    temp.Events = lSE;
                    lSports.Add(temp);
                }
            }


            TInfo = new TimelineSports { sports = lSports };
            return TInfo;
        }
    }
}
