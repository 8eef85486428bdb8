/*
 * Wraps an item's OCR collection. Get reads it and deserializes it into OcrsContent, and Post
 * sends a serialized AddOcrs to the same collection path. Patch sends an OCRForUpdate to the path
 * of a single OCR entry, which needs both the item ID and the OCR ID.
 */
using CurioAPI.API.Items;
using CurioAPI.Data;
using CurioAPI.Data.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CurioAPI.API.Items
{
    public class CurioTimelineOcrAPI
    {
        public static String m_sOcrsGetRequestString = "/api/data/v3/items/{0}/ocrs";
        public static String m_sOcrsPatchRequestString = "/api/data/v3/items/{0}/ocrs/{1}";
        public static String m_sOcrsPostRequestString = "/api/data/v3/items/{0}/ocrs";

        // Retrieves ocrs for a specific item
        public string GetOcrsWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            String sGetRequest = string.Format(m_sOcrsGetRequestString, sItemID);

            return webRequest.Get(sGetRequest, null, null);
        }

        public OcrsContent GetOcrs(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<OcrsContent>(GetOcrsWithResponse(webRequest, sItemID));
        }

        // Adds a list of ocr's to an item
        public string PostOcrs(HTTPWebRequests webRequest, String sItemID, AddOcrs data)
        {
            String sGetRequest = string.Format(m_sOcrsPostRequestString, sItemID);
            string sPostData = JsonConvert.SerializeObject(data);
            // Post takes the body first and the path second, the reverse of Get, which takes the
            // path first.
            return webRequest.Post(sPostData, sGetRequest);
        }

        public string PatchOcrs(HTTPWebRequests webRequest, OCRForUpdate patchData)
        {
            // Both path IDs come from patchData itself, and the whole object, IDs included, is
            // serialized as the body.
            String sGetRequest = string.Format(m_sOcrsPatchRequestString, patchData.item_id, patchData.ocr_ID);
            string sPostData = JsonConvert.SerializeObject(patchData);
            return webRequest.Patch(sPostData, sGetRequest);
        }
    }
}
