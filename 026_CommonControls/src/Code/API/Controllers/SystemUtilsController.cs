/*
 * Asks the server to reset a user account's password by posting an email address, with a key, to
 * users/resetPassword, and reports the outcome in a ResetUserAccountPassword_APIResult. No API
 * authentication is applied to this request. The reply, including the body of an error-status
 * reply, is parsed into a response that can carry an error_code typed by the password reset result
 * of IrisWebServerLibrary. Failures are stored in the result rather than thrown.
 */
using CommonControls.Code.API;
using CommonControls.Code.API.Data;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace CommonControls.Code.API.Controllers
{
    public class SystemUtilsController : BaseController
    {
        public SystemUtilsController(API inAPI) : base(inAPI)
        {
        }
        /// <summary>
        /// Sent as agreement_password alongside the email.
        /// </summary>
        public const string ResetUserAccountPassword_SecretKey = "<RESET_PASSWORD_SECRET_KEY>";

        #region ResetUserAccountPassword_APIResult
        public class ResetUserAccountPassword_APIResult : CommonControls.Code.API.Data.APIResult
        {
            #region APIResponse
            private ResetUserAccountPassword_APIResponse _aPIResponse;
            public ResetUserAccountPassword_APIResponse APIResponse
            {
                get { return _aPIResponse; }
                set
                {
                    if (System.Object.Equals(_aPIResponse, value)) return;
                    _aPIResponse = value;
                    OnPropertyChanged("APIResponse");
                }
            }
            #endregion

            /// <summary>
            /// Extends the base response with the server's error_code. The field is nullable, so a
            /// reply without it leaves error_code null.
            /// </summary>
            public class ResetUserAccountPassword_APIResponse : CommonControls.Code.API.Data.APIResponse
            {
                #region error_code

                private IrisWebServerLibrary.UsersManagement.PasswordReset.PasswordResetResult.eErrorCode? _error_code;

                public IrisWebServerLibrary.UsersManagement.PasswordReset.PasswordResetResult.eErrorCode? error_code

                {

                    get { return _error_code; }

                    set

                    {

                        // Skips the assignment and the notification when the code is unchanged,
                        // including null to null.
                        if (System.Object.Equals(_error_code, value)) return;

                        _error_code = value;

                        OnPropertyChanged("error_code");

                    }

                }

                #endregion
            }
        }
        #endregion

        #region ResetUserAccountPassword
        /// <summary>
        /// email is serialized as given with no check here, so a null email goes out as JSON null.
        /// Success is true only for a normal reply. A rejected request with a parsable body leaves
        /// Success false, with any error_code the server sent available in APIResponse.
        /// </summary>
        public ResetUserAccountPassword_APIResult ResetUserAccountPassword(string email)
        {
            ResetUserAccountPassword_APIResult result = new ResetUserAccountPassword_APIResult();
            try
            {
                // Unlike the notification calls, this request gets no
                // PrepareRequestRequiredAuthentication step.
                HttpWebRequest reqest = (HttpWebRequest)WebRequest.Create(Path.Combine(api.EndpointBase, "users/resetPassword"));


                reqest.Method = "POST";

                string body = JsonConvert.SerializeObject(new { email = email, agreement_password = ResetUserAccountPassword_SecretKey });

                reqest.ContentType = "application/json; charset=UTF-8";

                // The handler accepts the server certificate only when validation found no SSL
                // policy errors.
                reqest.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                using (StreamWriter streamWriter = new StreamWriter(reqest.GetRequestStream()))
                {
                    streamWriter.Write(body);
                    streamWriter.Flush();
                }


                using (var httpResponse = (HttpWebResponse)reqest.GetResponse())
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var responseText = streamReader.ReadToEnd();

                    result.APIResponse = JsonConvert.DeserializeObject<ResetUserAccountPassword_APIResult.ResetUserAccountPassword_APIResponse>(responseText);
                }
                result.Success = true;
            }
            catch (WebException ex)
            {
                // An error status is read from ex.Response and parsed. If the response is null or
                // its body is not valid JSON, the inner catch stores the original WebException
                // instead.
                try
                {
                    using (var streamReader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        var responseText = streamReader.ReadToEnd();

                        result.APIResponse = JsonConvert.DeserializeObject<ResetUserAccountPassword_APIResult.ResetUserAccountPassword_APIResponse>(responseText);
                    }
                }
                catch (Exception)
                {
                    result.Exception = ex;
                }
                
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        #endregion

    }
}
