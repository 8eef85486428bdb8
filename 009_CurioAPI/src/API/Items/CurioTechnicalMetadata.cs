/*
 * Fetches an item's technical metadata as the raw response string. Nothing here deserializes it
 * into a typed object.
 */
namespace CurioAPI.API.Items
{
    public class CurioTechnicalMetadata
    {
        public static string m_sTechnicalMetadataGetRequestString = "/api/data/v3/items/{0}/technical";

        public string GetTechnicalMetadataWithResponse(HTTPWebRequests webRequests, string sItemID)
        {
            string sFullURL = string.Format(m_sTechnicalMetadataGetRequestString, sItemID);
            return webRequests.Get(sFullURL);
        }
    }
}
