/*
 * Sends named events to the server's notification endpoint and checks whether that endpoint is
 * available, each call returning its own APIResult subclass. Event members map to wire names
 * through EventNameAttribute, which SendNotification reads before it builds the JSON body with the
 * key. Both calls apply authentication through the shared API object, accept the server
 * certificate only when there are no SSL policy errors, and turn failures into a result instead of
 * throwing. When the server answers with an error status, the error body is parsed into
 * APIResponse if possible. Only if that parse fails is the WebException stored.
 */
using CommonControls.Code.API;
using CommonControls.Code.API.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CommonControls.Code.API.Controllers
{
    public class NotificationController : BaseController
    {

        /// <summary>
        /// Attached to Event members to supply the string sent as event_name. The enum member's own
        /// name is not what goes on the wire.
        /// </summary>
        public class EventNameAttribute : Attribute
        {
            public string EventName { get; set; }
            public EventNameAttribute(string inEventName)
            {
                this.EventName = inEventName;
            }
        }

        /// <summary>
        /// Each member needs an EventName attribute or SendNotification rejects it. For example,
        /// ProjectQCReportChanged is sent as Project_QC_Report_Changed.
        /// </summary>
        public enum Event
        {
            [EventName("Project_QC_Report_Changed")]
            ProjectQCReportChanged,
        }

        public NotificationController(API inAPI) : base(inAPI)
        {
        }

        /// <summary>
        /// Sent as agreement_password with every notification body.
        /// </summary>
        public const string Notification_SecretKey = "<NOTIFICATION_SECRET_KEY>";

        #region Send

        #region Notification_Send_APIResult
        public class Notification_Send_APIResult : CommonControls.Code.API.Data.APIResult
        {
            #region APIResponse
            private Notification_Send_APIResponse _aPIResponse;
            public Notification_Send_APIResponse APIResponse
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

            public class Notification_Send_APIResponse : CommonControls.Code.API.Data.APIResponse
            {
            }
        }
        #endregion
        /// <summary>
        /// eventData is serialized into event_data as-is. Success is set only when the normal reply
        /// was read. On an error status with a readable JSON body, Success stays false, APIResponse
        /// holds the server's reply, and Exception stays unset.
        /// </summary>
        public Notification_Send_APIResult SendNotification(Event eventName, object eventData)
        {
            Notification_Send_APIResult result = new Notification_Send_APIResult();
            try
            {
                HttpWebRequest reqest = (HttpWebRequest)WebRequest.Create(Path.Combine(api.EndpointBase, "notification"));

                // Authentication comes from the shared API object and is applied before the method
                // is set and the body is written.
                api.PrepareRequestRequiredAuthentication(reqest);

                reqest.Method = "POST";

                // GetAttribute reads the EventNameAttribute from the enum member. A member without
                // one yields null, which leads to the throw below; the final catch turns that into
                // result.Exception.
                EventNameAttribute attr = eventName.GetAttribute<EventNameAttribute>();

                if (attr == null)
                    throw new Exception("Invalid event");


                string body = JsonConvert.SerializeObject(new { event_name = attr.EventName, event_data = eventData, agreement_password = Notification_SecretKey });
               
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

                    result.APIResponse = JsonConvert.DeserializeObject<Notification_Send_APIResult.Notification_Send_APIResponse>(responseText);
                }
                result.Success = true;
            }
            catch (WebException ex)
            {
                // An HTTP error status arrives here with the server's reply in ex.Response. If
                // that reply is missing or is not valid JSON, the inner catch stores the original
                // WebException rather than the parse error.
                try
                {
                    // A null ex.Response makes this line throw, and the inner catch handles that
                    // the same way as an unreadable body.
                    using (var streamReader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        var responseText = streamReader.ReadToEnd();

                        result.APIResponse = JsonConvert.DeserializeObject<Notification_Send_APIResult.Notification_Send_APIResponse>(responseText);
                    }
                }
                catch (Exception )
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


        #region Notification_IsAvailable_APIResult
        /// <summary>
        /// Result of IsAvailable. Its response type adds nothing to APIResponse, so only the base
        /// response data is read from the reply.
        /// </summary>
        public class Notification_IsAvailable_APIResult : CommonControls.Code.API.Data.APIResult
        {
            #region APIResponse
            private Notification_IsAvailable_APIResponse _aPIResponse;
            public Notification_IsAvailable_APIResponse APIResponse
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

            public class Notification_IsAvailable_APIResponse : CommonControls.Code.API.Data.APIResponse
            {
            }
        }
        #endregion

        /// <summary>
        /// Runs the blocking HttpWebRequest call on a thread-pool thread through Task.Run, so the
        /// awaiting caller is not blocked. The result follows the same Success, APIResponse and
        /// Exception rules as SendNotification.
        /// </summary>
        public async Task<Notification_IsAvailable_APIResult> IsAvailable()
        {
            return await Task.Run(() =>
            {
                Notification_IsAvailable_APIResult result = new Notification_IsAvailable_APIResult();
                try
                {
                    HttpWebRequest reqest = (HttpWebRequest)WebRequest.Create(Path.Combine(api.EndpointBase, "notification/is_available"));

                    api.PrepareRequestRequiredAuthentication(reqest);

                    // A GET with no body, so no request stream is opened and the response is
                    // fetched directly.
                    reqest.Method = "GET";


                    reqest.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

                    using (var httpResponse = (HttpWebResponse)reqest.GetResponse())
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var responseText = streamReader.ReadToEnd();

                        result.APIResponse = JsonConvert.DeserializeObject<Notification_IsAvailable_APIResult.Notification_IsAvailable_APIResponse>(responseText);
                    }
                    result.Success = true;
                }
                catch (WebException ex)
                {
                    // Same error-body handling as SendNotification: a parsed error reply leaves
                    // Success false and no Exception set.
                    try
                    {
                        using (var streamReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            var responseText = streamReader.ReadToEnd();

                            result.APIResponse = JsonConvert.DeserializeObject<Notification_IsAvailable_APIResult.Notification_IsAvailable_APIResponse>(responseText);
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
            });
        }

    }
}
