/*
 * Reads, adds and updates the descriptions of an item. Each method puts the item ID into an
 * address template, and for updates the description ID too. GetDescriptionWithResponse issues a
 * GET and GetDescription deserializes the result into DescriptionContent. PostDescription and
 * PatchDescription serialize their payload to JSON, send it, and return the response string
 * unchanged.
 */
using CurioAPI.Data.TagnDescription;
using Newtonsoft.Json;
using System;

namespace CurioAPI.API.TagandDescription
{
    class CurioDescriptionAPI
    {
        public static string m_sDescriptionGetRequestString = "/api/data/v3/items/{0}/descriptions";
        public static string m_sDescriptionPostRequestString = "/api/data/v3/items/{0}/descriptions";
        public static string m_sDescriptionPatchRequestString = "/api/data/v3/items/{0}/descriptions/{1}";

        public string GetDescriptionWithResponse(HTTPWebRequests webRequest, string sitemID)
        {
            string rsAddress = String.Format(m_sDescriptionGetRequestString, sitemID);
            return webRequest.Get(rsAddress, null, null);
        }
        public DescriptionContent GetDescription(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<DescriptionContent>(GetDescriptionWithResponse(webRequest, sItemID));
        }

        public string PostDescription(HTTPWebRequests webRequest,string sItemID, DescriptionForAdd data)
        {
            string rsAddress = String.Format(m_sDescriptionPostRequestString, sItemID);
            var resultant = JsonConvert.SerializeObject(data);
            return webRequest.Post(resultant, rsAddress);
        }

        /// <summary>
        /// Both IDs for the address come from patchData itself, but only its dataToUpdate member is
        /// serialized as the body.
        /// </summary>
        public string PatchDescription(HTTPWebRequests webRequest, DescriptionForUpdate patchData)
        {
            string rsAddress = String.Format(m_sDescriptionPatchRequestString, patchData.item_id, patchData.desc_id);
            var resultant = JsonConvert.SerializeObject(patchData.dataToUpdate);
            return webRequest.Patch(resultant, rsAddress);
        }
    }
}
