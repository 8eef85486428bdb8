/*
 * Fetches one item's location timeline and converts it into a TimelineLocations list. The
 * raw-response method returns the GET text, and GetTimelineLocations parses it dynamically. It
 * walks the "locations" object, whose keys are location names and whose values are arrays of
 * start/end objects, and builds one Location with its LocationRange list per key.
 */
using CurioAPI.Data.Items;
using System.Collections.Generic;

namespace CurioAPI.API.Items
{
    public class CurioTimelineLocationsAPI
    {
        public static string m_sTimelineLocationGetRequestString = "/api/data/v3/items/{0}/timeline/locations";

        public string GetTimelineLocationsWithResponse(HTTPWebRequests webRequests, string sItemID)
        {
            string sRequestString = string.Format(m_sTimelineLocationGetRequestString, sItemID);
            string sResponse = webRequests.Get(sRequestString, null, null);

            return sResponse;
        }

        public TimelineLocations GetTimelineLocations(HTTPWebRequests webRequests, string sItemID)
        {
            dynamic d = Newtonsoft.Json.JsonConvert.DeserializeObject(GetTimelineLocationsWithResponse(webRequests, sItemID));
            TimelineLocations TLInfo = null;
            List<Location> lLocations = new List<Location>();

            // A missing "locations" property leaves the list empty, so the method returns a
            // TimelineLocations with no entries rather than null.
            if (d.locations != null)
            {
                foreach (Newtonsoft.Json.Linq.JProperty item in d.locations)
                {
                    Location location = new Location();
                    location.LocationName = item.Name;

                    // An entry with an empty name or a null value is still added, but its range
                    // list is not assigned here.
                    if (!string.IsNullOrEmpty(location.LocationName))
                        if (item.Value != null)
                        {
                            List<LocationRange> lLR = new List<LocationRange>();
                            location.locationRange = lLR;
                            // For {"Paris":[{"start":1.5,"end":4.0}]} this yields Location "Paris"
                            // with one range from 1.5 to 4.0.
                            foreach (Newtonsoft.Json.Linq.JObject range in item.Value)
                            {
                                /* We need to pull out the start and ends. */
                                double start = (double)range.SelectToken("start");
                                double end = (double)range.SelectToken("end");

                                LocationRange LR = new LocationRange { start = start, end = end };
                                lLR.Add(LR);
                            }
                        }

                    lLocations.Add(location);
                }
            }

            TLInfo = new TimelineLocations { locations = lLocations };
            return TLInfo;
        }
    }
}
