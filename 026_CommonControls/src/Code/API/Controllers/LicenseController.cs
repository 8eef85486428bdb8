/*
 * Fetches license entries for a customer and app from the server's iris endpoint.
 * GetLicenseByCustomerIDForIrisApp builds a small JSON body, encrypts it, posts it wrapped in an
 * encrypted_data field, and deserializes the JSON reply into the nested response classes. The
 * parsed reply comes back inside a GetLicenseByCustomerIDForIrisApp_APIResult, and failures are
 * reported on that result rather than thrown.
 */
using IrisLicenseGenerator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace CommonControls.Code.API.Controllers
{
    public class LicenseController : BaseController
    {
        public LicenseController(API inAPI) : base(inAPI) { }

        /// <summary>
        /// Runs synchronously on the caller's thread. Success becomes true only when a reply was
        /// read and parsed without error. A null appVersion or any other non-web failure ends up in
        /// Exception.
        /// </summary>
        public GetLicenseByCustomerIDForIrisApp_APIResult GetLicenseByCustomerIDForIrisApp(string customerID, string appID, Version appVersion)
        {
            GetLicenseByCustomerIDForIrisApp_APIResult theResult = new GetLicenseByCustomerIDForIrisApp_APIResult();
            try
            {
                HttpWebRequest wb = WebRequest.Create(Path.Combine(api.EndpointBase, "iris/get_license_by_customer_id_for_app")) as HttpWebRequest;
                wb.Method = "POST";

                // Only the major version is sent, so an app at 3.2.1 is looked up as version 3.
                var bodyData = new
                {
                    customer_id = customerID,
                    app_id = appID,
                    app_version_major = appVersion.Major
                };
                // The plain body is serialized to JSON first and that text is encrypted, so the
                // request carries only the encrypted string under encrypted_data.
                var eb = new
                {
                    encrypted_data = new IXVELIO.Security.Cryptography.Encryptor(new IrisDB.Encryption.CredentialsEncryptor()).Encrypt(Newtonsoft.Json.JsonConvert.SerializeObject(bodyData))
                };
                string requestParameters = Newtonsoft.Json.JsonConvert.SerializeObject(eb);

                wb.ContentType = "application/json; charset=UTF-8";
                // Disposing the writer closes the request stream, and the response is requested
                // only after that.
                using (StreamWriter requestWriter = new StreamWriter(wb.GetRequestStream()))
                {
                    requestWriter.Write(requestParameters);
                    requestWriter.Flush();
                }
                using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                {
                    var responseText = responseReader.ReadToEnd();
                    var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetLicenseByCustomerIDForIrisApp_APIResult.GetLicenseByCustomerIDForIrisApp_APIResponse>(responseText);
                    theResult.APIResponse = parsedResponse;
                }

                theResult.Success = true;
                return theResult;
            }
            catch (WebException ex)
            {
                // An HTTP error status can still carry a body, so it is parsed into APIResponse.
                // In that case the method falls through to the final return with Success false and
                // Exception null.
                try
                {
                    using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        var responseText = responseReader.ReadToEnd();
                        var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetLicenseByCustomerIDForIrisApp_APIResult.GetLicenseByCustomerIDForIrisApp_APIResponse>(responseText);
                        theResult.APIResponse = parsedResponse;
                    }
                }
                catch (Exception)
                {
                    // Reached when there is no response at all (ex.Response is null) or its body
                    // cannot be read or parsed. The original WebException is stored, not the later
                    // parsing error.
                    theResult.Exception = ex;
                    return theResult;
                }
            }
            catch (Exception ex)
            {
                theResult.Exception = ex;
            }

            return theResult;
        }

        public class GetLicenseByCustomerIDForIrisApp_APIResult : Data.APIResult
        {
            private GetLicenseByCustomerIDForIrisApp_APIResponse apiResponse;
            public GetLicenseByCustomerIDForIrisApp_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }

            public class GetLicenseByCustomerIDForIrisApp_APIResponse : Data.APIResponse
            {
                public class Result
                {
                    public class LicenseEntry
                    {
                        public string domain_code { get; set; }
                        public string license { get; set; }
                        public LicenseData license_data { get; set; }
                    }

                    public List<LicenseEntry> licenses { get; set; }
                }

                private Result _data;
                /// <summary>
                /// The setter raises change notification only when object.Equals reports a
                /// different value, so assigning the same instance again notifies nothing.
                /// </summary>
                public Result data { get { return _data; } set { if (object.Equals(_data, value)) return; _data = value; OnPropertyChanged("data"); } }
            }
        }
    }
}
