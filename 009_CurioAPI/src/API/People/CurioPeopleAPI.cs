/*
 * Fetches the people linked to one item: GetPeopleWithResponse puts the item ID into the query
 * template and issues a GET, and GetPeople deserializes the returned string into PeopleContent.
 */
using CurioAPI.Data.People;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.People
{
    public class CurioPeopleAPI
    {
        /// <summary>
        /// Asks for results sorted by name, at most 500 per request.
        /// </summary>
        public static string m_sPeopleGetRequestString = "/api/data/v3/people?itemIDs={0}&sort=name&direction=1&limit=500&type=";
        public string GetPeopleWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string rsAddress = String.Format(m_sPeopleGetRequestString, sItemID);
            return webRequest.Get(rsAddress, null, null);
        }
        public PeopleContent GetPeople(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<PeopleContent>(GetPeopleWithResponse(webRequest, sItemID));
        }
    }
}
