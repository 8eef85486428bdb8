/*
 * Wraps HttpWebRequest for a REST service. An instance stores a base URI plus an authorization
 * token type and token. The short Get, Post, Put, Patch, Delete, GetBitmap and GetResponse calls
 * join the base URI's scheme, host and port to a request path, then pass the credentials to the
 * matching GetResponse...From... method. Each of those that sends a request raises
 * ResponseReceivedEvent with the response that arrives, success or error status, then returns the
 * body, a Bitmap or the live response, or rethrows the WebException. ChangeSettings swaps the base
 * URI and credentials, and later calls use the new values.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;

namespace CurioAPI
{
    public class HTTPWebRequests
    {
        /// <summary>
        /// Applied to each request's ServicePoint, which all requests to the same host share. It
        /// therefore raises the concurrent connection limit for that host process-wide rather than
        /// for one call.
        /// </summary>
        private const int MAX_CONNECTIONS = 100;
        public string m_sTokenType { get; set; }
        public string m_sUri { get; set; }
        public string m_sToken { get; set; }

        /// <summary>
        /// Carries the response that triggered the event. In the string and Bitmap methods that
        /// response is disposed when their using block exits, right after the handlers return, so
        /// handlers must read what they need before returning.
        /// </summary>
        public class ResponseReceivedEventArgs : EventArgs
        {
            public HttpWebResponse Response { get; set; }
        }

        public event EventHandler<ResponseReceivedEventArgs> ResponseReceivedEvent;

        /// <summary>
        /// Raised on success, and on a WebException that carries a response, for example an HTTP
        /// 404 status. A failure with no response, such as a refused connection, raises nothing.
        /// </summary>
        public void OnResponseReceivedEvent(HttpWebResponse response)
        {
            if (ResponseReceivedEvent != null)
            {
                ResponseReceivedEvent(this, new ResponseReceivedEventArgs { Response = response });
            }
        }


        /// <summary>
        /// Sends sPostData as a UTF-8 form-urlencoded POST and returns the response body. A null
        /// URL or body returns null without sending anything; only direct callers can hit this,
        /// since Post always builds a non-null URL.
        /// </summary>
        public string GetResponseStringFromPost(string sUrl, string sPostData, string sTokenType = null, string sToken = null)
        {
            if (sUrl == null || sPostData == null)
            {
                return null;
            }

           

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            var data = System.Text.Encoding.UTF8.GetBytes(sPostData);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // Byte count, not character count: a body of the single character é encodes to 2 UTF-8
            // bytes, so ContentLength is 2. Writing a different number of bytes than this makes
            // the write or the stream close throw.
            httpWebRequest.ContentLength = data.Length;
            // The header is added only when both parts are non-null, and it is built as type,
            // space, token, so type Bearer and token abc give Bearer abc.
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            // The body must be written and its stream closed before GetResponse completes the
            // request; the using block does the closing.
            using (var stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);

            }
            
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    OnResponseReceivedEvent(response);
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException wex)
            {
                // A WebException for an HTTP error status carries the server's response. That
                // response goes to listeners before the exception is rethrown to the caller.
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }
           
        }

        /// <summary>
        /// Same flow as GetResponseStringFromPost but with the PATCH verb, the same UTF-8
        /// form-urlencoded body and the same null returns.
        /// </summary>
        public string GetResponseStringFromPatch(string sUrl, string sPatchData, string sTokenType = null, string sToken = null)
        {
            if (sUrl == null || sPatchData == null)
            {
                return null;
            }

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            var data = System.Text.Encoding.UTF8.GetBytes(sPatchData);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            httpWebRequest.Method = "PATCH";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.ContentLength = data.Length;
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            using (var stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);

            }

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    OnResponseReceivedEvent(response);
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }

        }
        /// <summary>
        /// Same contract as GetResponseStringFromPost, but uses the PUT verb.
        /// </summary>
        public string GetResponseStringFromPut(string sUrl, string sPutData, string sTokenType = null, string sToken = null)
        {
            if (sUrl == null || sPutData == null)
            {
                return null;
            }

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            var data = System.Text.Encoding.UTF8.GetBytes(sPutData);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            httpWebRequest.Method = "PUT";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.ContentLength = data.Length;
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            using (var stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);

            }

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    OnResponseReceivedEvent(response);
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }

        }
        /// <summary>
        /// Sends a GET because Method is left at its default. Unlike the body-sending methods there
        /// is no null check, so a null URL throws from WebRequest.Create.
        /// </summary>
        public string GetResponseStringFromGet(string sUrl, string sTokenType = null, string sToken = null)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    OnResponseReceivedEvent(response);
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }
        }

        /// <summary>
        /// Returns a Bitmap built from an in-memory copy of the response stream, which is disposed
        /// right after construction.
        /// </summary>
        public Bitmap GetBitmapFromGet(string sUrl, string sTokenType = null, string sToken = null)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                  OnResponseReceivedEvent(response);
                  // GDI+ may need the source stream for the lifetime of the Bitmap, so the body is
                  // copied into a memory stream that stays open with the Bitmap.
                  var memoryStream = new MemoryStream();
                  response.GetResponseStream().CopyTo(memoryStream);
                  // CopyTo leaves the position at the end, so rewinding to 0 lets the Bitmap
                  // constructor read the image from its first byte. A body that is not a supported
                  // image makes the constructor throw ArgumentException.
                  memoryStream.Position = 0;
                  return new Bitmap(memoryStream);
                }
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }
        }
        /// <summary>
        /// Returns the response without reading or disposing it. The caller owns it and must
        /// dispose it to release the connection, which counts against MAX_CONNECTIONS until then.
        /// </summary>
        public HttpWebResponse GetResponseFromGet(string sUrl, string sTokenType = null, string sToken = null)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            try
            {
                var response = (HttpWebResponse)httpWebRequest.GetResponse();
                OnResponseReceivedEvent(response);
                return response;
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }

        }
        /// <summary>
        /// Sends a DELETE with no body and no Content-Type and returns the response text; it
        /// returns null without sending when the URL is null.
        /// </summary>
        public string GetResponseStringFromDelete(string sUrl, string sTokenType = null, string sToken = null)
        {
            if (sUrl == null)
            {
                return null;
            }

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            httpWebRequest.ServicePoint.ConnectionLimit = MAX_CONNECTIONS;
            httpWebRequest.Method = "DELETE";
            if (sTokenType != null && sToken != null)
                httpWebRequest.Headers.Add("Authorization", sTokenType + " " + sToken);

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    OnResponseReceivedEvent(response);
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    OnResponseReceivedEvent((HttpWebResponse)wex.Response);
                }
                throw wex;
            }
        }

        /// <summary>
        /// Stores settings only. The URI is not parsed until a request is made, so an invalid base
        /// URI surfaces as an exception from new Uri on the first call.
        /// </summary>
        public HTTPWebRequests(string sUri, string sTokenType, string sToken)
        {
            ChangeSettings(sUri, sTokenType, sToken);
        }
      
        /// <summary>
        /// Keeps only scheme, host and port and drops any path or query in the base URI, so request
        /// strings must carry the full path with its leading slash. The port is always written: an
        /// https base with no explicit port gives the default 443, which appears explicitly after
        /// the host.
        /// </summary>
        private string CreateRequestURL(Uri uri)
        {
            return uri.Scheme + "://" + uri.Host + ":" + uri.Port;
        }

        /// <summary>
        /// Replaces the base URI and credentials for every later call. A request already under way
        /// keeps the values that were passed to it.
        /// </summary>
        public void ChangeSettings(string sUri, string sTokenType, string sToken)
        {
            m_sUri = sUri;
            m_sToken = sToken;
            m_sTokenType = sTokenType;
        }
        /// <summary>
        /// Delete, Patch, Put and Post always send the stored credentials; only the GET-style
        /// wrappers accept per-call overrides.
        /// </summary>
        public string Delete(string sDeleteRequestString)
        {
            
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sDeleteRequestString;
            return GetResponseStringFromDelete(sReqUrl, m_sTokenType, m_sToken);
        }

        /// <summary>
        /// The argument order is body first, then path, the reverse of GetResponseStringFromPatch,
        /// which takes the URL then the body.
        /// </summary>
        public string Patch(string sPatchData, string sPatchRequestString)
        {
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sPatchRequestString;
            return GetResponseStringFromPatch(sReqUrl, sPatchData, m_sTokenType, m_sToken);
        }

        public string Put(string sPutData, string sPutRequestString)
        {
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sPutRequestString;
            return GetResponseStringFromPut(sReqUrl, sPutData, m_sTokenType, m_sToken);
        }

        public string Post(string sPostData, string sPostRequestString)
        {
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sPostRequestString;

            return GetResponseStringFromPost(sReqUrl, sPostData, m_sTokenType, m_sToken);

        }

        /// <summary>
        /// Per-call credentials replace the stored pair only when both are supplied. Passing just
        /// one falls back to both stored values.
        /// </summary>
        public string Get(string sGetRequestString, string sTokenType = null, string sToken = null)
        {
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sGetRequestString;
            string sRes = null;
            if (sTokenType == null || sToken == null)
                sRes = GetResponseStringFromGet(sReqUrl, m_sTokenType, m_sToken);
            else
                sRes = GetResponseStringFromGet(sReqUrl, sTokenType, sToken);

            return sRes;

        }
        public Bitmap GetBitmap(string sGetRequestString, string sTokenType = null, string sToken = null)
        {
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sGetRequestString;

            if (sTokenType == null || sToken == null)
                return GetBitmapFromGet(sReqUrl, m_sTokenType, m_sToken);
            else
                return GetBitmapFromGet(sReqUrl, sTokenType, sToken);

        }

        public HttpWebResponse GetResponse(string sGetRequestString, string sTokenType = null, string sToken = null)
        {
            Uri resAddress = new Uri(m_sUri);
            string sReqUrl = CreateRequestURL(resAddress) + sGetRequestString;

            if (sTokenType == null || sToken == null)
                return GetResponseFromGet(sReqUrl, m_sTokenType, m_sToken);
            else
                return GetResponseFromGet(sReqUrl, sTokenType, sToken);
        }

        /// <summary>
        /// Appends paramsList to sUrl in the dictionary's enumeration order, with the first pair
        /// after ? and the rest after &amp;. For example, keys a and b with values 1 and 2 give
        /// sUrl?a=1&amp;b=2. Keys and values are appended as given, with no escaping, and a URL
        /// that already has a query still gets ? first. A null or empty dictionary leaves sUrl
        /// unchanged.
        /// </summary>
        public void BuildUrlFromParams(ref string sUrl, System.Collections.Generic.Dictionary<string, string> paramsList)
        {
            if (paramsList != null)
            {
                for (int i = 0; i < paramsList.Count; i++)
                {
                    System.Collections.Generic.KeyValuePair<string, string> kvp = System.Linq.Enumerable.ElementAt(paramsList, i);
                    if (i == 0)
                    {
                        sUrl += "?" + kvp.Key + "=" + kvp.Value;
                    }
                    else
                    {
                        sUrl += "&" + kvp.Key + "=" + kvp.Value;
                    }
                }
            }
        }

    }
}
