/*
 * Lists the available scopes and adds or removes scopes on a role. Adding posts the serialized
 * ListScopes and parses the reply as ScopesContent. Removing sends no body and carries the scopes
 * in the path instead.
 */
using CurioAPI.Data.Roles;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

namespace CurioAPI.API.Roles
{
    public class ScopesAPi
    {
        public static string m_sListScopesGetRequestString = "/api/data/roles/scopes";
        public static string m_sAddScopePostRequestString = @"/roles/{0}";
        public static string m_sDeleteScopePostRequestString = @"/roles/{0}/{1}";

        public ScopesContent GetScopes(HTTPWebRequests webRequest) 
        {
            // The extra empty argument is ignored because the template has no placeholder.
            var sFullURL = string.Format(m_sListScopesGetRequestString, "");
            return JsonConvert.DeserializeObject<ScopesContent>(webRequest.Get(sFullURL));
        }

        public ScopesContent AddScopes(HTTPWebRequests webRequest, string sID, ListScopes data)
        {
            var sFullURL = string.Format(m_sAddScopePostRequestString, sID);
            var jsonString = JsonConvert.SerializeObject(data);
            return JsonConvert.DeserializeObject<ScopesContent>(webRequest.Post(jsonString, sFullURL));
        }
        public string DeleteScopes(HTTPWebRequests webRequest, string sID, ListScopes data)
        {
            // The scope list is passed to sJoin with a comma separator, and the result becomes the
            // path segment after the role ID.
            var lstScopes = data.scopes.sJoin(",");
            var sURL = string.Format(m_sDeleteScopePostRequestString, sID, lstScopes);
            return webRequest.Delete(sURL);
        }
    }
}
