/*
 * Fetches the logos of one item: GetLogosWithResponse puts the item ID into the address template
 * and issues a GET, and GetLogos deserializes the returned string into a LogoContent.
 */
using CurioAPI.Data.Logo;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.Logos
{
    public class CurioLogosAPI
    {
        public static string m_sLogosGetRequestString = "/api/data/v3/items/{0}/logos";
        public string GetLogosWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string rsAddress = String.Format(m_sLogosGetRequestString, sItemID);
            return webRequest.Get(rsAddress, null, null);
        }
        public LogoContent GetLogos(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<LogoContent>(GetLogosWithResponse(webRequest, sItemID));
        }
    }
}
