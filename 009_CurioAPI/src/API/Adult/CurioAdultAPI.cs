/*
 * Fetches an item's adult-content data, either as the raw response string or, through GetAdult, as
 * that same response deserialized into AdultContent.
 */
using CurioAPI.Data.Adult;
using Newtonsoft.Json;

namespace CurioAPI.API.Adult
{
    public class CurioAdultAPI
    {
        public static string m_sAdultGetRequestString = "/api/data/items/{0}/adult?interval={1}";
        public string GetAdultWithResponse(HTTPWebRequests webRequest, string sItemID, int iInterval)
        {
            // Fills in the item ID and the interval, unescaped. For example, item "42" with
            // interval 5 gives /api/data/items/42/adult?interval=5.
            string sFullURL = string.Format(m_sAdultGetRequestString, sItemID, iInterval.ToString());
            return webRequest.Get(sFullURL);
        }
        public AdultContent GetAdult(HTTPWebRequests webRequest, string sItemID, int iInterval)
        {
            return JsonConvert.DeserializeObject<AdultContent>(GetAdultWithResponse(webRequest, sItemID, iInterval));
        }

    }
}
