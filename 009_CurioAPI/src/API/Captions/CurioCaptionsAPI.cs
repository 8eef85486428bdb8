/*
 * Builds the item data path with a captions-only query and fetches it through the shared request
 * helper. The caller gets either the raw response text or that text deserialized into
 * CaptionsContent.
 */
using CurioAPI.API.Items;
using CurioAPI.Data.Captions;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.Captions
{
    public class CurioCaptionsAPI
    {
        /// <summary>
        /// {0} takes the item ID, and a null ID formats as empty.
        /// </summary>
        public static String m_sCaptionsGetRequestString = "/api/data/items/{0}?only=captions";

        // Retrieves the captions of an item
        public string GetCaptionsWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            String sGetRequest = string.Format(m_sCaptionsGetRequestString, sItemID);

            return webRequest.Get(sGetRequest, null, null);
        }

        public CaptionsContent GetCaptions(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<CaptionsContent>(GetCaptionsWithResponse(webRequest, sItemID));
        }
    }
}
