/*
 * Prepares and fetches item downloads. A POST with an empty body to the item's download path is
 * parsed as PrepareDownload, and a GET on that same path carries a token. A separate GET fetches
 * the item's preview video.
 */
using CurioAPI.Data.Files;
using Newtonsoft.Json;
using System.Net;

namespace CurioAPI.API.Files
{
    public class CurioFilesAPI
    {
        public static string m_sPrepareDownloadPostRequestString = "/api/data/items/{0}/download";
        public static string m_sDownloadOriginalGetRequestString = "/api/data/items/{0}/download";
        public static string m_sDownloadProxyGetRequestString = "/api/files/{0}/video_previews/preview.mp4";



        public string PostPrepareDownloadWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string sFullURL = string.Format(m_sPrepareDownloadPostRequestString, sItemID);
            return webRequest.Post("", sFullURL);
        }
        public PrepareDownload PostPrepareDownload(HTTPWebRequests webRequest, string sItemID)
        {
            return JsonConvert.DeserializeObject<PrepareDownload>(PostPrepareDownloadWithResponse(webRequest, sItemID));
        }

        /// <summary>
        /// Returns the HttpWebResponse itself rather than a string, leaving the body unread for the
        /// caller, who owns the response and must dispose it. The token is sent with the scheme
        /// "Bearer".
        /// </summary>
        public HttpWebResponse GetDownload(HTTPWebRequests webRequest, string sItemID, string sTokenType, string sToken)
        {
            string sFullURL = string.Format(m_sDownloadOriginalGetRequestString, sItemID);
            return webRequest.GetResponse(sFullURL, "Bearer", sToken);
        }

        public HttpWebResponse GetDownloadProxy(HTTPWebRequests webRequest, string sItemID)
        {
            string sFullURL = string.Format(m_sDownloadProxyGetRequestString, sItemID);
            // No token arguments are passed here, unlike in GetDownload.
            return webRequest.GetResponse(sFullURL);
        }
    }
}
