/*
 * Wraps the group endpoints: list and create use the collection address, while read, replace and
 * delete use the address of one group. Payloads are serialized to JSON and sent by POST or PUT.
 * Reads return the raw string, which GetAllGroups deserializes into GroupsContent and GetGroup
 * into Groups. Create, update and delete hand back the response string unchanged.
 */
using CurioAPI.Data.Captions;
using CurioAPI.Data.UserandGroups;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.UserandGroups
{
    class GroupsAPI
    {
        public static string m_sGetAllandPostGroupRequestString = "/api/data/groups";
        public static string m_sGetandPutandDeleteGroupRequestString = "/api/data/groups/{0}";


        public string CreateGroup(HTTPWebRequests webRequest, Postgroup data)
        {
            // String.Format with no arguments returns the template unchanged because the
            // collection address has no placeholders; a brace added to it would make this call
            // throw a FormatException.
            string rsAddress = String.Format(m_sGetAllandPostGroupRequestString);
            var resultant = JsonConvert.SerializeObject(data);
            return webRequest.Post(resultant, rsAddress);
        }

        /// <summary>
        /// Sends the whole Postgroup with PUT, the same body type used for creation.
        /// </summary>
        public string UpdateGroup(HTTPWebRequests webRequest,string sID, Postgroup data)
        {
            string rsAddress = String.Format(m_sGetandPutandDeleteGroupRequestString, sID);
            var resultant = JsonConvert.SerializeObject(data);
            return webRequest.Put(resultant, rsAddress);
        }

        public string GetAllGroupsWithResponse(HTTPWebRequests webRequest)
        {
            string rsAddress = String.Format(m_sGetAllandPostGroupRequestString);
            return webRequest.Get(rsAddress, null, null);
        }
        public GroupsContent GetAllGroups(HTTPWebRequests webRequest)
        {
            return JsonConvert.DeserializeObject<GroupsContent>(GetAllGroupsWithResponse(webRequest));
        }

        public string GetGroupsWithResponse(HTTPWebRequests webRequest, string sID)
        {
            string rsAddress = String.Format(m_sGetandPutandDeleteGroupRequestString,sID);
            return webRequest.Get(rsAddress, null, null);
        }
        public Groups GetGroup(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<Groups>(GetGroupsWithResponse(webRequest, sID));
        }

        public string DeleteGroup(HTTPWebRequests webRequest, string sID)
        {
            string rsAddress = String.Format(m_sGetandPutandDeleteGroupRequestString, sID);
            return webRequest.Delete(rsAddress);
        }
    }
}
