/*
 * Reads, removes and adds tags on an item. Reading and adding use the same tags path and both
 * yield TagContent. Deleting identifies the tag through query parameters instead of a body.
 */
using CurioAPI.Data.TagnDescription;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.TagandDescription
{
    public class CurioTagAPI
    {
        public static string m_sTagGetRequestString = "/api/data/v3/items/{0}/tags";
        public static string m_sTagDeleteRequestString = "/api/data/v3/items/{0}/tags?metaID={1}&tagName={2}";
        public static string m_sTagPostRequestString = "/api/data/v3/items/{0}/tags";

        public string GetTagWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string sFullURL = string.Format(m_sTagGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }

        public TagContent GetTag(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<TagContent>(GetTagWithResponse(webRequest, sItemID));
        }
        public string DeleteTag(HTTPWebRequests webRequest, TagForDeleting data) 
        {
            // Escaping stops characters such as spaces or & inside tagText from splitting the
            // query. item_id and metadata_id are inserted unescaped.
            var sFullURL = string.Format(m_sTagDeleteRequestString, data.item_id, data.metadata_id, Uri.EscapeDataString(data.tagText));
            return webRequest.Delete(sFullURL);
        }
        public TagContent AddTag(HTTPWebRequests webRequest, TagForAdding data) 
        {
            var sFullURL = string.Format(m_sTagPostRequestString, data.item_id);
            // Only dataToAdd becomes the body; item_id selects the path.
            var jsonString = JsonConvert.SerializeObject(data.dataToAdd);
            return JsonConvert.DeserializeObject<TagContent>(webRequest.Post(jsonString, sFullURL));
        }
    }
}
