/*
 * Builds file addresses for thumbnails and fetches them either as a string or as a Bitmap through
 * the request helper. The two-parameter template joins an item ID and a path; the one-parameter
 * overload takes a path alone.
 */
using System;
using System.Drawing;

namespace CurioAPI.API.Thumbnail
{
    public class CurioThumbnailAPI
    {
        public static string m_sThumbnailGetRequestString2Params = "/api/files/{0}/{1}";
        public static string m_sThumbnailGetRequestString1Param = "/api/files/{0}";

        /// <summary>
        /// Uses the same address as the two-argument GetThumbnails, but returns the response as a
        /// string through Get rather than GetBitmap.
        /// </summary>
        public string GetThumbnailsWithResponse(HTTPWebRequests webRequests, string sItemID, string sPath)
        {
            string rsAddress = String.Format(m_sThumbnailGetRequestString2Params, sItemID, sPath);
            return webRequests.Get(rsAddress, null, null);
        }

        public Bitmap GetThumbnails(HTTPWebRequests webRequests, string sItemID, string sPath)
        {
            string rsAddress = String.Format(m_sThumbnailGetRequestString2Params, sItemID, sPath);
            return webRequests.GetBitmap(rsAddress, null, null);
        }

        public Bitmap GetThumbnails(HTTPWebRequests webRequests, string sPath)
        {
            string rsAddress = String.Format(m_sThumbnailGetRequestString1Param, sPath);
            return webRequests.GetBitmap(rsAddress, null, null);
        }

    }
}
