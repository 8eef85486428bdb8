using System;
using System.Net;

namespace IXVELIO.DataTypeHandle
{
    public static class WebRequestExtensions
    {
        /// <summary>
        /// Get WebResponse without exceptions regardless of the status of the request (Success OR Failure).
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static WebResponse GetResponseWithoutException(this WebRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            try
            {
                return request.GetResponse();
            }
            catch (WebException wex)
            {
                // A protocol error such as 404 still carries the status and body. Failures with no
                // response, such as a timeout, return null. The caller disposes the response.
                return wex.Response;
            }
        }

    }
}
