/*
 * Reads, updates and deletes an item's speech-to-text entries. GET returns the item's whole list,
 * either raw or as SpeechToTextContent. PATCH and DELETE address one entry, using the item and
 * entry IDs carried on the update or delete object.
 */
using CurioAPI.Data.SpeechToText;
using Newtonsoft.Json;

namespace CurioAPI.API.Credits
{
    public class CurioSpeechTotextAPI
    {
        public static string m_sSpeechTotextGetRequestString = "/api/data/v3/items/{0}/speech-to-texts";
        /// <summary>
        /// This path is identical to the delete template, so PATCH and DELETE differ only by HTTP
        /// verb.
        /// </summary>
        public static string m_sSpeechTotextPatchRequestString = "/api/data/v3/items/{0}/speech-to-texts/{1}";
        public static string m_sSpeechTotextDeleteRequestString = "/api/data/v3/items/{0}/speech-to-texts/{1}";

        public string GetSpeechToTextWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string sFullURL = string.Format(m_sSpeechTotextGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }
        public SpeechToTextContent GetSpeechToText(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<SpeechToTextContent>(GetSpeechToTextWithResponse(webRequest, sItemID));
        }
        public string PatchSpeechToText(HTTPWebRequests webRequest, SpeechToTextForUpdate patchData) 
        {
            string sFullURL = string.Format(m_sSpeechTotextPatchRequestString, patchData.item_id, patchData.s2t_id);
            // Only dataToUpdate is serialized as the body. item_id and s2t_id go into the path,
            // not the JSON.
            var jsonString = JsonConvert.SerializeObject(patchData.dataToUpdate);
            return webRequest.Patch(jsonString, sFullURL);
        }
        public string DeleteSpeechToText(HTTPWebRequests webRequest, SpeechToTextForDelete deleteData)
        {
            string sFullURL = string.Format(m_sSpeechTotextDeleteRequestString, deleteData.item_id, deleteData.s2t_id);
            return webRequest.Delete(sFullURL);
        }
    }
}
