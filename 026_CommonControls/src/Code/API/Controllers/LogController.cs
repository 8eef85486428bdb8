/*
 * Posts a log entry to the server's iris/log endpoint and wraps the outcome in a Log_APIResult.
 * Log takes the user ID from its argument or from the logged-in user, and takes a version string
 * from configuration. It serializes these, with the key, into a JSON body, writes it, and then
 * parses the JSON reply. Every failure, from a missing login to network or parse errors, ends up
 * in the result's Exception rather than being thrown to the caller.
 */
using CommonControls.Code.API;
using CommonControls.Code.API.Data;
using IrisDB;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Newtonsoft.Json;

namespace CommonControls.Code.API.Controllers
{
    public class LogController : BaseController
    {
        public LogController(API inAPI) : base(inAPI)
        {
        }

        /// <summary>
        /// Sent as agreement_password in every log body. Because it is a const, callers compiled
        /// against it embed its value.
        /// </summary>
        public const string Log_SecretKey = "<LOG_SECRET_KEY>";


        #region Log
        /// <summary>
        /// Success is true only after the reply was read and deserialized. other_data is serialized
        /// as-is inside the body, so any object Json.NET can serialize may be passed.
        /// </summary>
        public Log_APIResult Log(cPostGresDatabase.LogLevel severity, string log_text, object other_data = null, int? userID = null)
        {
            Log_APIResult result = new Log_APIResult();
            try
            {
                HttpWebRequest reqest = (HttpWebRequest)WebRequest.Create(Path.Combine(api.EndpointBase, "iris/log"));

                reqest.Method = "POST";

                // An explicit userID wins. Only when none is passed does the logged-in user from
                // AnnotationProjectManager supply it, and a null user leaves it empty.
                if (!userID.HasValue)
                {
                    var user = Singleton<AnnotationProjectManager>.Instance.loggedInUser;

                    if (user != null)
                        userID = user.ID;
                }

                // This throw lands in the catch below, so a caller with no login gets a result
                // with Exception set and Success false, and no body is ever written.
                if(!userID.HasValue)
                {
                    throw new Exception("Login is required to do logging");
                }

                string ver = Config.LicenseConfig.AppVersion.ToString();

                // The override replaces the license version only when the extension reports it
                // non-empty. Otherwise the AppVersion text is sent as version.
                if (!Config.VersionForLoggingForIrisAnywhere.IsNullOrEmpty(false))
                {
                    ver = Config.VersionForLoggingForIrisAnywhere;
                }
                string body = JsonConvert.SerializeObject(new
                {
                    severity = severity.ToString(),
                    log_text = log_text,
                    version = ver,
                    app_type = Config.ProductInfo.LicAppTypeInString,
                    other_data = other_data,
                    user_id = userID,
                    agreement_password = Log_SecretKey
                });

                reqest.ContentType = "application/json; charset=UTF-8";
                // The handler accepts the server certificate only when validation found no SSL
                // policy errors.
                reqest.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                using (StreamWriter streamWriter = new StreamWriter(reqest.GetRequestStream()))
                {
                    streamWriter.Write(body);
                    streamWriter.Flush();
                }

                // GetResponse throws WebException on error status codes. This method has only the
                // general catch, so an error reply's body is not parsed and the WebException
                // itself is stored in Exception.
                using (var httpResponse = (HttpWebResponse)reqest.GetResponse())
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var responseText = streamReader.ReadToEnd();

                    result.APIResponse = JsonConvert.DeserializeObject<Log_APIResult.Log_APIResponse>(responseText);
                }
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        #endregion

        #region Log_APIResult
        /// <summary>
        /// Carries the parsed reply of Log alongside the Success and Exception state inherited from
        /// APIResult.
        /// </summary>
        public class Log_APIResult : CommonControls.Code.API.Data.APIResult
        {
            #region APIResponse
            private Log_APIResponse _aPIResponse;
            public Log_APIResponse APIResponse
            {
                get { return _aPIResponse; }
                set
                {
                    // Equal values return early, so change notification fires only on a real
                    // change.
                    if (System.Object.Equals(_aPIResponse, value)) return;
                    _aPIResponse = value;
                    OnPropertyChanged("APIResponse");
                }
            }
            #endregion

            public class Log_APIResponse : CommonControls.Code.API.Data.APIResponse
            {
            }
        }
        #endregion
    }
}
