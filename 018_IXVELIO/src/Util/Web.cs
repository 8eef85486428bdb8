/*
 * Thin synchronous HTTP wrappers over HttpWebRequest. Post and Patch send a UTF-8 form-urlencoded
 * body, Get and Delete read the whole response as text, and GetResponse and GetStream hand the
 * live response back to the caller. Post and the three Get-style methods can add an Authorization
 * header built from a scheme and a token.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace IXVELIO.Util
{
    public class Web
    {
        public static String Post(String sUrl, String sPostData, String sTokenType = null, String sToken = null)
        {
            // A missing URL or body returns null without making any request.
            if (sUrl == null || sPostData == null)
            {
                return null;
            }

            // Create Request
            var rqst = (HttpWebRequest)WebRequest.Create(sUrl);

            // POST Data
            byte[] bytes = Encoding.UTF8.GetBytes(sPostData);

            rqst.Method = "POST";
            rqst.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is the UTF-8 byte count, not the character count, so text with
            // non-ASCII characters is sized correctly.
            rqst.ContentLength = bytes.Length;

            // The header is added only when both parts are given, joined by one space, e.g.
            // "Bearer abc".
            if (sTokenType != null && sToken != null)
            {
                rqst.Headers.Add("Authorization", sTokenType + " " + sToken);
            }

            Stream requestStream = rqst.GetRequestStream();
            {
                // Write Data
                requestStream.Write(bytes, 0, bytes.Length);
            }
            // The body stream is closed before GetResponse is called, and that call sends the
            // request.
            requestStream.Close();

            // GetResponse throws WebException for error statuses, so callers see an exception
            // instead of an error body.
            StreamReader sr = new StreamReader(((HttpWebResponse)rqst.GetResponse()).GetResponseStream());

            var content = sr.ReadToEnd();

            return content;
        }

        public static String Patch(String sUrl, String sPostData)
        {
            // Create Request
            var rqst = (HttpWebRequest)WebRequest.Create(sUrl);

            // POST Data
            byte[] bytes = Encoding.UTF8.GetBytes(sPostData);

            rqst.Method = "PATCH";
            rqst.ContentType = "application/x-www-form-urlencoded";
            rqst.ContentLength = bytes.Length;

            Stream requestStream = rqst.GetRequestStream();
            {
                // Write Data
                requestStream.Write(bytes, 0, bytes.Length);
            }
            requestStream.Close();

            StreamReader sr = new StreamReader(((HttpWebResponse)rqst.GetResponse()).GetResponseStream());

            var content = sr.ReadToEnd();

            return content;
        }

        public static String Get(String sUrl, String sTokenType = null, String sToken = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(sUrl);

            if (sTokenType != null && sToken != null)
            {
                req.Headers.Add("Authorization", sTokenType + " " + sToken);
            }

            StreamReader sr = new StreamReader(((HttpWebResponse)req.GetResponse()).GetResponseStream());

            return sr.ReadToEnd();
        }

        public static HttpWebResponse GetResponse(String sUrl, String sTokenType = null, String sToken = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(sUrl);

            if (sTokenType != null && sToken != null)
            {
                req.Headers.Add("Authorization", sTokenType + " " + sToken);
            }

            // The caller owns the returned response and must dispose it to release the connection.
            return (HttpWebResponse)req.GetResponse();
        }

        public static Stream GetStream(String sUrl, String sTokenType = null, String sToken = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(sUrl);

            if (sTokenType != null && sToken != null)
            {
                req.Headers.Add("Authorization", sTokenType + " " + sToken);
            }

            // Only the body stream is returned; the caller must read it and close it.
            return ((HttpWebResponse)req.GetResponse()).GetResponseStream();
        }

        public static String Delete(String sUrl)
        {
            // Create Request
            var rqst = (HttpWebRequest)WebRequest.Create(sUrl);

            // No body is sent, so no content headers are set.
            rqst.Method = "DELETE";

            StreamReader sr = new StreamReader(((HttpWebResponse)rqst.GetResponse()).GetResponseStream());

            var content = sr.ReadToEnd();

            return content;
        }
    }
}
