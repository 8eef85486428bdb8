/*
 * Fetches an item's credits, either as the raw response string or, through GetCredits, as that
 * same response deserialized into CreditsContent.
 */
using CurioAPI.Data.Credits;
using CurioAPI.Data.SpeechToText;
using Newtonsoft.Json;

namespace CurioAPI.API.Credits
{
    public class CurioCreditsAPI
    {
        public static string m_sCreditsGetRequestString = "/api/data/items/{0}/credits";

        public string GetCreditsWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            // The item ID is inserted into the path unescaped.
            string sFullURL = string.Format(m_sCreditsGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }
        public CreditsContent GetCredits(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<CreditsContent>(GetCreditsWithResponse(webRequest, sItemID));
        }
    }
}
