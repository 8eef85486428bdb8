/*
 * Fetches a single item from the v3 API by ID. GetItem deserializes the raw string from
 * GetItemWithResponse into ItemResult2.
 */
using CurioAPI.Data.Items;
using Newtonsoft.Json;

namespace CurioAPI.API.Items
{
    public class CurioItemAPI
    {
        public static string m_sItemGetRequestString = "/api/data/v3/items/{0}";
        public string GetItemWithResponse(HTTPWebRequests webRequests , string sItemID)
        {
            // The ID is inserted unescaped as the last path segment.
            string sFullURL = string.Format(m_sItemGetRequestString, sItemID);
            return webRequests.Get(sFullURL);
        }

        public ItemResult2 GetItem(HTTPWebRequests webRequests, string sItemID)
        {
            return JsonConvert.DeserializeObject<ItemResult2>(GetItemWithResponse(webRequests, sItemID));
        }


    }
}
