/*
 * Exercises the QC web API client against an HttpListener on the loopback address, run by the test
 * itself. The constructor finds a free port, starts the listener there, and starts a background
 * thread. That thread records every request into requests and replies with whatever the answer
 * delegate returns. Tests replace answer before they make calls. The client points at that port
 * with a token set, so each test can check paths, methods, headers and bodies exactly as they
 * arrived. Dispose closes the listener, which ends the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonControls.Code.API.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;
using eStatus = CommonControls.Code.API.Data.APIResponse.eStatus;

namespace CommonControls.Tests
{
    /// <summary>
    /// Being in the BouncyCastle xUnit collection keeps these tests from running in parallel with
    /// other classes in that collection.
    /// </summary>
    [Collection("BouncyCastle")]
    public class ApiControllerTests : IDisposable
    {
        /// <summary>
        /// Holds one received request as plain strings for the assertions.
        /// </summary>
        class Req { public string Method, Path, Body, Authorization; }

        /// <summary>
        /// The listener thread adds to this list under a lock, and tests read it after the client's
        /// call has returned.
        /// </summary>
        readonly List<Req> requests = new List<Req>();
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// By default the reply is HTTP 200 with Status 0, which the client reads as success.
        /// </summary>
        Func<Req, Tuple<int, string>> answer = r => Tuple.Create(200, "{\"Status\":0}");
        readonly CommonControls.Code.API.API api;

        // The QC web API is played by a server of the test's own on 127.0.0.1.
        public ApiControllerTests()
        {
            // Binding to port 0 lets the system choose a free port. The probe is then stopped so
            // that HttpListener can bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once Dispose closes the listener, and returning ends the
                    // thread.
                    try { ctx = listener.GetContext(); } catch { return; }
                    var r = new Req { Method = ctx.Request.HttpMethod, Path = ctx.Request.RawUrl, Authorization = ctx.Request.Headers["Authorization"], Body = new StreamReader(ctx.Request.InputStream).ReadToEnd() };
                    // The request is recorded before the reply is written, so it is already in the
                    // list when the client sees the answer.
                    lock (requests) requests.Add(r);
                    // answer is read again for every request, so a change a test makes applies to
                    // all calls after it.
                    var a = answer(r);
                    var bytes = Encoding.UTF8.GetBytes(a.Item2);
                    ctx.Response.StatusCode = a.Item1;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            // EndpointBase ends in /api, so every recorded path starts with /api/.
            api = new CommonControls.Code.API.API { EndpointBase = "http://127.0.0.1:" + port + "/api", AccessToken = "tok" };
        }

        public void Dispose() { listener.Close(); }

        [Fact]
        public void ReadingCallsSendTheTokenAndParseTheAnswer()
        {
            answer = r => Tuple.Create(200, r.Path.Contains("qcResultStatusList")
                ? "{\"Status\":0,\"data\":{\"datas\":[{\"value\":2,\"description\":\"Passed\",\"backgroundColor\":\"#00FF00\"}]}}"
                : "{\"Status\":0,\"data\":{\"metadata_templates\":[{\"id\":5,\"description\":\"Movie\",\"template_json\":\"{}\"}]}}");

            // .Result blocks until the async call has finished, so the two requests arrive in
            // order.
            var statuses = api.QcResultStatusList.GetQcResultStatusList().Result;
            var templates = api.MetadataTemplates.GetMetadataTemplates(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc)).Result;

            Assert.True(statuses.Success);
            Assert.Equal("Passed", statuses.APIResponse.data.datas.Single().description);
            Assert.Equal(2, statuses.APIResponse.data.datas.Single().value);
            Assert.Equal("Movie", templates.APIResponse.data.metadata_templates.Single().description);
            // The templates query puts the given UTC time into a filter on last_updated_at,
            // written to whole seconds with a Z suffix.
            Assert.Equal(new[] { "/api/qcResultStatusList", "/api/metadatatemplates?gt(last_updated_at,2024-01-02T03:04:05Z)" }, requests.Select(r => r.Path));
            Assert.All(requests, r => Assert.Equal("GET", r.Method));
            Assert.All(requests, r => Assert.Equal("Bearer tok", r.Authorization));
        }

        [Fact]
        public void PostingCallsSendTheirBodies()
        {
            // These three calls are synchronous and return their result directly, and each runs
            // with the default 200 answer.
            Assert.True(api.Notification.SendNotification(NotificationController.Event.ProjectQCReportChanged, new { id = 3 }).Success);
            Assert.True(api.SystemUtils.ResetUserAccountPassword("a@b.example").Success);
            Assert.True(api.License.GetLicenseByCustomerIDForIrisApp("CUST-1", "app", new Version(9, 2)).Success);

            // Requests are checked by index, in the order the calls were made.
            var notification = JObject.Parse(requests[0].Body);
            Assert.Equal("/api/notification", requests[0].Path);
            // The event enum value is sent under its wire name, not its C# member name.
            Assert.Equal("Project_QC_Report_Changed", (string)notification["event_name"]);
            Assert.Equal(3, (int)notification["event_data"]["id"]);
            Assert.Equal("/api/users/resetPassword", requests[1].Path);
            Assert.Equal("a@b.example", (string)JObject.Parse(requests[1].Body)["email"]);
            // The password reset request carries no Authorization header, even though the client
            // holds a token.
            Assert.Null(requests[1].Authorization);
            // The licence request goes out encrypted: no plain customer id on the wire.
            Assert.Equal("/api/iris/get_license_by_customer_id_for_app", requests[2].Path);
            Assert.False(string.IsNullOrEmpty((string)JObject.Parse(requests[2].Body)["encrypted_data"]));
            Assert.DoesNotContain("CUST-1", requests[2].Body);
            Assert.All(requests, r => Assert.Equal("POST", r.Method));
        }

        [Fact]
        public void ServerErrorsAreReportedInTheResult()
        {
            // A 401 with a JSON body: the body is still parsed, so Status and status_description
            // reach the result next to Success being false.
            answer = r => Tuple.Create(401, "{\"Status\":4,\"status_description\":\"Login required\"}");
            var withBody = api.QcResultStatusList.GetQcResultStatusList().Result;
            Assert.False(withBody.Success);
            Assert.Equal(eStatus.LOGIN_REQUIRED, withBody.APIResponse.Status);
            Assert.Equal("Login required", withBody.APIResponse.status_description);

            // A 500 with a non-JSON body: no APIResponse is built, and the WebException from the
            // request is kept in Exception.
            answer = r => Tuple.Create(500, "<html>down</html>");
            var withoutBody = api.SystemUtils.ResetUserAccountPassword("a@b.example");
            Assert.False(withoutBody.Success);
            Assert.Null(withoutBody.APIResponse);
            Assert.IsType<WebException>(withoutBody.Exception);
        }
    }
}
