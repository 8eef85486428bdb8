/*
 * Sends an Item as JSON to the item-id control endpoint and deserializes the reply into ItemResult
 * in one call. There is no raw-string variant.
 */
using CurioAPI.Data.Items;
using Newtonsoft.Json;

namespace CurioAPI.API.Items
{
    public class CurioItemIdentifyAPI
    {
        public static string m_sItemIdentifyPostRequestString = "/api/control/item-id";

        public ItemResult PostItemIdentify(HTTPWebRequests webRequest, Item data) 
        {
            var jsonString = JsonConvert.SerializeObject(data);
            return JsonConvert.DeserializeObject<ItemResult>(webRequest.Post(jsonString, m_sItemIdentifyPostRequestString));
        }
    }
}
