/*
 * Lists, reads, creates and deletes roles. Listing and creating share the collection path, while
 * reading and deleting one role share the path that carries its ID. Only the list and single-role
 * reads are deserialized, into RolesContent and RetrieveRoles.
 */
using CurioAPI.Data.Roles;
using Newtonsoft.Json;

namespace CurioAPI.API.Roles
{
    public class RolesAPI
    {
        public static string m_sListRolesGetandPostRequestString = "/api/data/roles";
        public static string m_sRolesGetandDeleteRequestString = "/api/data/roles/{0}";

        public string GetListRolesWithResponse(HTTPWebRequests webRequest)
        {
            // The template has no placeholder, so the extra empty argument is ignored and the path
            // is used unchanged.
            string sFullURL = string.Format(m_sListRolesGetandPostRequestString, "");
            return webRequest.Get(sFullURL);
        }

        public RolesContent GetListRoles(HTTPWebRequests webRequest)
        {
            return JsonConvert.DeserializeObject<RolesContent>(GetListRolesWithResponse(webRequest));
        }

        public RetrieveRoles GetRoles(HTTPWebRequests webRequest, string sItemID)
        {
            var sFullURL = string.Format(m_sRolesGetandDeleteRequestString, sItemID);
            return JsonConvert.DeserializeObject<RetrieveRoles>(webRequest.Get(sFullURL));
        }
        public string PostRoles( HTTPWebRequests webRequest, CreateRole data) 
        {
            var sFullURL = string.Format(m_sListRolesGetandPostRequestString, "");
            var jsonString = JsonConvert.SerializeObject(data);
            // The body is the serialized CreateRole, and the raw response is returned.
            return webRequest.Post( jsonString, sFullURL);
        }
        public string DeleteRoles( HTTPWebRequests webRequest, string sRoleID) 
        {
            var sFullURL = string.Format(m_sRolesGetandDeleteRequestString, sRoleID);
            return webRequest.Delete(sFullURL);
        }
    }
}
