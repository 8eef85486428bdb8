/*
 * Starts a harvest by posting the serialized HarvestData to the control endpoint and returns the
 * raw response string.
 */
using CurioAPI.Data.Harvest;
using Newtonsoft.Json;

namespace CurioAPI.API.Items
{
    public class CurioHarvestAPI
    {
        public static string m_sHarvestRequestString = "/api/control/harvest";

        public string PostHarvest(HTTPWebRequests webRequest, HarvestData data) 
        {
            var jsonString = JsonConvert.SerializeObject(data);
            return webRequest.Post(jsonString, m_sHarvestRequestString);
        }
    }
}
