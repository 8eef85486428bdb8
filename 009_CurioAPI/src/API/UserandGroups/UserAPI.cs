/*
 * Wraps the user endpoints. Single users are read by ID or by email, and the full list comes from
 * the collection address. Each read has one variant that returns the raw string and one that
 * deserializes it into User or UserContent. Creation posts a CreateUser. A full update sends
 * UpdateUser by PUT and a partial update sends PatchUser by PATCH, both to the same per-user
 * address, and both return the response string as given.
 */
using CurioAPI.Data.Captions;
using CurioAPI.Data.UserandGroups;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.UserandGroups
{
    public class UserAPI
    {
        public static string m_sGetUserRequestString = "/api/data/users/{0}";
        /// <summary>
        /// The email is escaped before it is placed in the query string, so characters such as '+' or '&amp;'
        /// reach the server as data.
        /// </summary>
        public static string m_sGetUserByEmailRequestString = "/api/data/users?email={0}";
        public static string m_sGetAllUserRequestString = "/api/data/users";
        public static string m_sPutandPatchUserRequestString = "/api/data/users/{0}";
        public static string m_sPostUserRequestString = "/api/data/users";


        public string GetUserWithResponse(HTTPWebRequests webRequest, string sID)
        {
            string rsAddress = String.Format(m_sGetUserRequestString, sID);
            return webRequest.Get(rsAddress, null, null);
        }
        public User GetUser(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<User>(GetUserWithResponse(webRequest, sID));
        }

        /// <summary>
        /// sID carries the email address here; GetUserByEmailWithResponse escapes it before the
        /// lookup.
        /// </summary>
        public User GetUserByEmail(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<User>(GetUserByEmailWithResponse(webRequest, sID));
        }

        public string GetUserByEmailWithResponse(HTTPWebRequests webRequest, string sID)
        {
            // Uri.EscapeDataString percent-encodes reserved characters: "+" becomes %2B and "@"
            // becomes %40, so a+b@host is sent as a%2Bb%40host.
            string rsAddress = String.Format(m_sGetUserByEmailRequestString, Uri.EscapeDataString(sID));
            return webRequest.Get(rsAddress, null, null);
        }

        public string GetAllUserWithResponse(HTTPWebRequests webRequest, string sID)
        {
            string rsAddress = String.Format(m_sGetAllUserRequestString, sID);
            return webRequest.Get(rsAddress, null, null);
        }
        public UserContent GetAllUser(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<UserContent>(GetAllUserWithResponse(webRequest, sID));
        }

        public string PostUser(HTTPWebRequests webRequest, CreateUser data)
        {
            // The template has no placeholders, so the no-argument String.Format returns it
            // unchanged.
            string rsAddress = String.Format(m_sPostUserRequestString);
            var resultant = JsonConvert.SerializeObject(data);
            return webRequest.Post(resultant, rsAddress);
        }

        /// <summary>
        /// PUT sends the full UpdateUser body, while PatchUser below sends only a PatchUser body to
        /// the same address.
        /// </summary>
        public string UpdateUser(HTTPWebRequests webRequest, string sID, UpdateUser data)
        {
            string rsAddress = String.Format(m_sPutandPatchUserRequestString, sID);
            var resultant = JsonConvert.SerializeObject(data);
            return webRequest.Put(resultant, rsAddress);
        }


        public string PatchUser(HTTPWebRequests webRequest, string sID, PatchUser patchData)
        {
            string rsAddress = String.Format(m_sPutandPatchUserRequestString, sID);
            var resultant = JsonConvert.SerializeObject(patchData);
            return webRequest.Patch(resultant, rsAddress);
        }
    }
}
