/*
 * Wraps the compilation endpoints: fetching one or all compilations, creating, cloning, updating,
 * deleting and reordering them, and adding or removing items. Each request body is the JSON
 * serialization of the data object passed in. Every method except the two typed getters returns
 * the raw response string. The class has no access modifier, so it is internal to its assembly.
 */
using CurioAPI.Data.Compilations;
using Newtonsoft.Json;

namespace CurioAPI.API.Compilations
{
    class CompilationsAPI
    {
        /// <summary>
        /// Shared by the single-compilation GET, DELETE and PUT. Only the HTTP verb decides which
        /// operation runs.
        /// </summary>
        public static string m_sGetandDeleteandUpdateRequestString = "/api/data/compilations/{0}";
        /// <summary>
        /// Used both to list all compilations and to create one. It has no placeholders.
        /// </summary>
        public static string m_sGetAllandPostRequestString = "/api/data/compilations";
        public static string m_sGetAllandPostItemRequestString = "/api/data/compilations/{0}/items";
        public static string m_sRe_OrderRequestString = "/api/data/compilations/{0}/order-items";
        public static string m_sDeleteItemRequestString = "/api/data/compilations/{0}/items/{1}";
        public static string m_sCloneRequestString = "/api/data/compilations/{0}/clone";

        public string GetcompilationsWithResponse(HTTPWebRequests webRequest, string sID)
        {
            string sFullURL = string.Format(m_sGetandDeleteandUpdateRequestString, sID);
            return webRequest.Get(sFullURL);
        }

        public Compilation GetCompilations(HTTPWebRequests webRequest, string sID)
        {
            return JsonConvert.DeserializeObject<Compilation>(GetcompilationsWithResponse(webRequest, sID));
        }

        public string GetAllcompilationsWithResponse(HTTPWebRequests webRequest)
        {
            // Format with no arguments returns the template unchanged, because it contains no
            // braces.
            string sFullURL = string.Format(m_sGetAllandPostRequestString);
            return webRequest.Get(sFullURL);
        }

        public CompilationContent GetAllCompilations(HTTPWebRequests webRequest)
        {
            return JsonConvert.DeserializeObject<CompilationContent>(GetAllcompilationsWithResponse(webRequest));
        }
        public string DeleteCompilation(HTTPWebRequests webRequest, string sID) 
        {
            var sFullURL = string.Format(m_sGetandDeleteandUpdateRequestString, sID);
            return webRequest.Delete(sFullURL);
        }
        /// <summary>
        /// Removes one item from a compilation. sID fills the compilation segment and sItemID fills
        /// the item segment.
        /// </summary>
        public string DeleteItemCompilation(HTTPWebRequests webRequest, string sID, string sItemID) 
        {
            var sFullURL = string.Format(m_sDeleteItemRequestString, sID, sItemID);
            return webRequest.Delete(sFullURL);
        }
        public string PostCompilations(HTTPWebRequests webRequest, CreateCompilation data) 
        {
            var sFullURL = string.Format(m_sGetAllandPostRequestString);
            var jsonString = JsonConvert.SerializeObject(data);
            return webRequest.Post(jsonString, sFullURL);

        }
        /// <summary>
        /// Posts the serialized Clone data to the compilation's clone path and returns the raw
        /// response.
        /// </summary>
        public string CloneCompilations(HTTPWebRequests webRequest, string sID, Clone data) 
        {
            var sFullURL = string.Format(m_sCloneRequestString, sID);
            var jsonString = JsonConvert.SerializeObject(data);
            return webRequest.Post(jsonString, sFullURL);
        }

        public string PostItemCompilations(HTTPWebRequests webRequest, string sID, CreateItemCompilation data)
        {
            var sFullURL = string.Format(m_sGetAllandPostItemRequestString, sID);
            var jsonString = JsonConvert.SerializeObject(data);
            return webRequest.Post(jsonString, sFullURL); ;
        }

        /// <summary>
        /// Reuses CreateCompilation as the PUT body, so an update sends the same shape as a create.
        /// </summary>
        public string UpdateCompilation(HTTPWebRequests webRequest, string sID, CreateCompilation data) 
        {
            var sFullURL =  string.Format(m_sGetandDeleteandUpdateRequestString, sID);
            var jsonString = JsonConvert.SerializeObject(data);
            return webRequest.Put(jsonString, sFullURL);
        }
        /// <summary>
        /// Sends the serialized Reorder data by PUT to the order-items path of the given
        /// compilation.
        /// </summary>
        public string UpdateReOrderCompilation(HTTPWebRequests webRequest, string sID, Reorder data) 
        {
            var sFullURL = string.Format(m_sRe_OrderRequestString, sID);
            var jsonString = JsonConvert.SerializeObject(data);
            return webRequest.Put(jsonString, sFullURL);
        }
    }
}
