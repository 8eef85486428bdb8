/*
 * Sends one HTTP request per call to a fixed endpoint with HttpWebRequest and packs the outcome
 * into a Result. The overloads fill in string for the success and error types, and the JSON
 * variants serialize an object with Json.NET; all of them reach the generic MakeRequest. That
 * method writes the optional UTF-8 body, reads the whole response as text and converts it to the
 * success or error type depending on the status code. Every exception is caught and its message
 * stored in errMsg rather than thrown.
 */
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using SystemPlus = IXVELIO;

namespace IXVELIO.RestAPI {

    public class RestAPIClient {
        public class ContentTypes {
            public const string JSON = "application/json; charset=utf-8";
        }

        public string EndPoint { get; set; }
        public string ContentType { get; set; }

        public RestAPIClient(string schemeAndIP, string apiPath) {
            // TrimStart removes leading slashes because Path.Combine returns the second part alone
            // when it is rooted; for example "/api/v1" becomes "api/v1", so schemeAndIP is kept.
            EndPoint = Path.Combine(schemeAndIP, apiPath.TrimStart('/'));
            ContentType = ContentTypes.JSON;
        }

        public Result<string, string> MakeRequestJsonPostData(Methods Method = Methods.GET, string parameters = null, object jsonPostData = null) {
            return MakeRequestJsonPostData<string, string>(Method, parameters, jsonPostData);
        }

        public Result<TSuccess, string> MakeRequestJsonPostData<TSuccess>(Methods Method = Methods.GET, string parameters = null, object jsonPostData = null) {
            return MakeRequestJsonPostData<TSuccess, string>(Method, parameters, jsonPostData);
        }

        public Result<TSuccess, TError> MakeRequestJsonPostData<TSuccess, TError>(Methods Method = Methods.GET, string parameters = null, object jsonPostData = null) {
            string json = null;
            // With null jsonPostData, json stays null and no body is sent.
            if (jsonPostData != null) {
                json = JsonConvert.SerializeObject(jsonPostData);
            }
            return MakeRequest<TSuccess, TError>(Method, parameters, json);
        }



        public Result<string, string> MakeRequest(Methods Method = Methods.GET, string parameters = null, string postData = null) {
            return MakeRequest<string, string>(Method, parameters, postData);
        }

        public Result<TSuccess, string> MakeRequest<TSuccess>(Methods Method = Methods.GET, string parameters = null, string postData = null) {
            return MakeRequest<TSuccess, string>(Method, parameters, postData);
        }

        public Result<TSuccess, TError> MakeRequest<TSuccess, TError>(Methods Method = Methods.GET, string parameters = null, string postData = null) {

            Result<TSuccess, TError> output = new Result<TSuccess, TError>();


            try {
                // parameters is appended as is, with no separator added, so it has to carry its
                // own leading "?" or "/"; null leaves just EndPoint.
                var request = (HttpWebRequest)WebRequest.Create(EndPoint + parameters);
                request.Method = HttpMethodName(Method);
                // ContentLength starts at 0 for requests without a body and is replaced below when
                // a body is written.
                request.ContentLength = 0;
                request.ContentType = ContentType;

                if (postData.IsNullOrEmpty() == false) {
                    // The body is encoded as UTF-8, matching the default ContentType.
                    var bytes = Encoding.UTF8.GetBytes(postData);
                    request.ContentLength = bytes.Length;

                    // The body is written before the response is requested, since HttpWebRequest
                    // needs the request stream finished first.
                    using (var newStream = request.GetRequestStream()) {
                        newStream.Write(bytes, 0, bytes.Length);
                    }
                }


                using (var response = (HttpWebResponse)request.GetResponseWithoutException()) {
                    var responseValue = string.Empty;

                    // The exception thrown here is caught below, leaving success false, statusCode
                    // at its default and errMsg set to this message.
                    if (response == null) {
                        throw new Exception("Cannot get response.");
                    }

                    output.statusCode = response.StatusCode;
                    // Only 200 counts as success; any other status, such as 201 or 404, takes the
                    // error path, and the body is parsed as TError.
                    if (response.StatusCode == HttpStatusCode.OK) {
                        output.success = true;
                    }


                    using (var responseStream = response.GetResponseStream()) {
                        if (responseStream != null) {
                            using (var reader = new StreamReader(responseStream)) {
                                responseValue = reader.ReadToEnd();
                            }
                        }
                    }

                    output.responseRaw = responseValue;

                    if (output.success) {
                        // Deserialization runs after success is set, so a body that fails to parse
                        // as TSuccess leaves success true with errMsg set; responseRaw still holds
                        // the text.
                        if (typeof(TSuccess) != typeof(string)) {
                            output.responseSuccess = JsonConvert.DeserializeObject<TSuccess>(output.responseRaw);
                        }
                        else {
                            // The dynamic cast lets the compiler accept assigning a string to
                            // TSuccess; it only runs when TSuccess is string, so the conversion at
                            // run time succeeds.
                            output.responseSuccess = (dynamic)output.responseRaw;
                        }
                    }
                    else {
                        if (typeof(TError) != typeof(string)) {
                            output.responseError = JsonConvert.DeserializeObject<TError>(output.responseRaw);
                        }
                        else {
                            output.responseError = (dynamic)output.responseRaw;
                        }
                    }
                }
            }
            catch (Exception ex) {
                output.errMsg = ex.Message;
            }


            return output;

        }



        /// <summary>
        /// Holds one request's outcome: success becomes true only after a 200 response, and errMsg
        /// is set only when an exception was caught.
        /// </summary>
        public class Result<TSuccess, TError> {
            public bool success { get; set; }
            public HttpStatusCode statusCode { get; set; }

            public string responseRaw { get; set; }
            public TSuccess responseSuccess { get; set; }
            public TError responseError { get; set; }
            public string errMsg { get; set; }

            public Result() {
                this.success = false;
            }
        }


        /// <summary>
        /// The HTTP verbs; Get, Create, Update and Delete are the CRUD spellings of GET, POST,
        /// PUT and DELETE. An alias shares its verb's value, so the verb sent is taken from
        /// HttpMethodName, not from ToString (which may give either name).
        /// </summary>
        public enum Methods {
            DELETE,
            GET,
            HEAD,
            OPTIONS,
            PATCH,
            PUT,
            POST,

            Get = GET,
            Create = POST,
            Update = PUT,
            Delete = DELETE
        }

        /// <summary>
        /// The default branch covers POST, its alias Create, and any value outside the enum, all of
        /// which are sent as POST.
        /// </summary>
        private static string HttpMethodName(Methods method) {
            switch (method) {
                case Methods.DELETE: return "DELETE";
                case Methods.GET: return "GET";
                case Methods.HEAD: return "HEAD";
                case Methods.OPTIONS: return "OPTIONS";
                case Methods.PATCH: return "PATCH";
                case Methods.PUT: return "PUT";
                default: return "POST";
            }
        }
    }
}
