/*
 * Fetches the timeline data for one person in an item. GetPeople deserializes it into
 * TimelinePeopleContent.
 */
using CurioAPI.Data.Items;
using Newtonsoft.Json;

namespace CurioAPI.API.Items
{
    public class CurioTimelinePeopleAPI
    {
        public static string m_sPeopleGetRequestString = "/api/data/v3/items/{0}/timeline/people/{1}";
        public string GetPeopleWithResponse(HTTPWebRequests webRequest, string sItemID, string peopleID)
        {
            // sItemID fills the first segment and peopleID the last. For example, item "7" and
            // person "p1" give /api/data/v3/items/7/timeline/people/p1.
            string sFullURL = string.Format(m_sPeopleGetRequestString, sItemID, peopleID);
            return webRequest.Get(sFullURL);
        }
        public TimelinePeopleContent GetPeople(HTTPWebRequests webRequest, string sItemID, string peopleID)
        {
            return JsonConvert.DeserializeObject<TimelinePeopleContent>(GetPeopleWithResponse(webRequest, sItemID, peopleID));
        }
    }
}
