/*
 * Posts multipart/form-data requests to one fixed endpoint and reports the outcome as a Response
 * instead of throwing. The public MakeRequest creates a fresh boundary and encodes the parameter
 * dictionary into a single byte array with GetMultipartFormData. It hands both to the private
 * overload, which sends the POST, reads the whole body as text and records the status. A
 * CookieContainer passed to the constructor is reused on every request, so cookies set by one call
 * go out with later ones.
 */
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace IXVELIO.WebAPI
{
    public class WebAPIClient
    {
        /// <summary>
        /// Both the written bytes and their counts use UTF-8, so each Write call's length matches
        /// the buffer it gets.
        /// </summary>
        private static readonly Encoding encoding = Encoding.UTF8;
        private CookieContainer cookieContainer;
        public string endPoint { get; set; }
        public bool ignoreSSLCertifcateValidation { get; set; }

        public WebAPIClient(string schemeAndIP, string apiPath, CookieContainer cookieContainer=null, bool ignoreSSLCertifcateValidation = false)
        {
            this.endPoint = schemeAndIP.UrlCombine(apiPath);
            this.cookieContainer = cookieContainer;
            this.ignoreSSLCertifcateValidation = ignoreSSLCertifcateValidation;
        }

        /// <summary>
        /// success is true only for status 200. Other statuses still fill statusCode and
        /// responseRaw, while a thrown exception leaves statusCode at 0 and puts the message in
        /// errMsg.
        /// </summary>
        public class Response
        {
            public bool success { get; set; }
            public HttpStatusCode statusCode { get; set; }
            public string responseRaw { get; set; }
            public string errMsg { get; set; }

            public Response()
            {

            }
        }

        public Response MakeRequest(Dictionary<string, object> parameters)
        {
            // The boundary is dashes plus a GUID in 32-digit "N" form, so it is unlikely to occur
            // inside a part. The same string must appear in the Content-Type header and between
            // the parts.
            string formDataBoundary = string.Format("----------{0:N}", Guid.NewGuid());
            string contentType = "multipart/form-data; boundary=" + formDataBoundary;
            byte[] formData = GetMultipartFormData(parameters, formDataBoundary);
            return MakeRequest(contentType, formData);
        }

        private Response MakeRequest(string contentType, byte[] formData)
        {
            var response = new Response();

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(endPoint);
                // A null Proxy sends the request directly and skips any system proxy.
                request.Proxy = null;
                request.CookieContainer = cookieContainer;
                request.Method = "POST";
                request.ContentType = contentType;
                // ContentLength must equal the number of bytes written to the request stream
                // below.
                request.ContentLength = formData.Length;

                // When this is set, the callback returns true, so this request accepts any server
                // certificate. It is attached to this request only.
                if (ignoreSSLCertifcateValidation)
                    request.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => true;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(formData, 0, formData.Length);
                    requestStream.Close();
                }

                // A null result, or one that is not an HttpWebResponse, becomes an exception
                // caught below, so errMsg reads "Cannot get response.".
                using (var httpResponse = request.GetResponseWithoutException() as HttpWebResponse)
                {
                    string rawResponseText = string.Empty;

                    if (httpResponse == null)
                        throw new Exception("Cannot get response.");

                    response.statusCode = httpResponse.StatusCode;

                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                        response.success = true;

                    // The body is read for every status that reaches this point, so non-200 bodies
                    // also land in responseRaw.
                    using (var responseStream = httpResponse.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            using (var readStream = new StreamReader(responseStream))
                            {
                                rawResponseText = readStream.ReadToEnd();
                            }
                        }
                    }
                    response.responseRaw = rawResponseText;
                }
            }
            catch (Exception ex)
            {
                response.errMsg = ex.Message;
            }

            return response;
        }

        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            Stream formDataStream = new System.IO.MemoryStream();
            bool needsCLRF = false;

            // Each part is "--boundary", its headers, a blank line and the value, and parts are
            // separated by CRLF. The footer closes the body with "\r\n--boundary--\r\n".
            foreach (var param in postParameters)
            {
                // Add a CRLF to allow multiple parameters to be added.
                // Skip it on the first parameter, add it to subsequent parameters.
                if (needsCLRF)
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

                needsCLRF = true;

                var paramKey = param.Key;
                var paramValue = param.Value;

                // A raw byte[] is wrapped with no name or type, so it is sent as a file named
                // after its key with type application/octet-stream.
                if (param.Value is byte[])
                    paramValue = new FileParameter((byte[])param.Value);

                if (paramValue is FileParameter)
                {
                    // Write file data.
                    var fileToUpload = (FileParameter)paramValue;

                    var srtFileData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n",
                        boundary, paramKey, fileToUpload.FileName ?? paramKey, fileToUpload.ContentType ?? "application/octet-stream");

                    formDataStream.Write(encoding.GetBytes(srtFileData), 0, encoding.GetByteCount(srtFileData));
                    formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
                }
                else
                {
                    // Other values go through string.Format and so through ToString(); a null
                    // value becomes an empty part body.
                    string formitem = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                        boundary, paramKey, paramValue);

                    formDataStream.Write(encoding.GetBytes(formitem), 0, encoding.GetByteCount(formitem));
                }
            }

            // Add the end of the request.
            string footer = "\r\n--" + boundary + "--\r\n";
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();

            return formData;
        }

        /// <summary>
        /// FileName and ContentType may stay null, and GetMultipartFormData then falls back to the
        /// key and application/octet-stream. File must not be null, because its Length is read when
        /// writing.
        /// </summary>
        public class FileParameter
        {
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public FileParameter(byte[] file) : this(file, null) { }
            public FileParameter(byte[] file, string filename) : this(file, filename, null) { }
            public FileParameter(byte[] file, string filename, string contenttype)
            {
                File = file;
                FileName = filename;
                ContentType = contenttype;
            }
        }
    }
}
