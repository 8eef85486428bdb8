/*
 * Tests the client's authentication and log calls against LocalServer, a loopback server whose
 * Single holds the one request received. Its two-argument form also lets a test set the response
 * status. Each case builds a fresh client on the server's URL with no token, so only what the
 * calls themselves send and store is observed. The login cases check the request body, that the
 * token is kept on success, and how a refusal is mapped to an error result. The log case fixes the
 * product setting and restores it in a finally.
 */
using System;
using CommonClass.Applications;
using CommonControls.Code.API.Controllers;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CurioAPI.Tests;
using IrisDB;
using Newtonsoft.Json.Linq;
using Xunit;
using eStatus = CommonControls.Code.API.Data.APIResponse.eStatus;
using ELOGINRESULT = CommonControls.Code.MainPlayer.Data.Annotations.ELOGINRESULT;

namespace CommonControls.Tests
{
    // The QC web API's authentication and log calls, answered by a server of the test's own on 127.0.0.1.
    [Collection("BouncyCastle")]
    public class AuthenticationAndLogApiTests
    {
        /// <summary>
        /// The api path segment is appended directly to server.Url, and the recorded paths show it
        /// comes out as /api/....
        /// </summary>
        static CommonControls.Code.API.API Api(LocalServer server) => new CommonControls.Code.API.API { EndpointBase = server.Url + "api" };

        [Fact]
        public void AuthenticationSendsTheCredentialsKeepsTheTokenAndReportsAnOldServer()
        {
            // This success reply carries an access token, loginResult 0, and a server version of
            // 9.1.0.0.
            using (var server = new LocalServer(r => "{\"Status\":0,\"serverInfo\":{\"version\":\"9.1.0.0\"},\"data\":{\"access_token\":\"t1\",\"raw_authenticate_result\":{\"loginResult\":0}}}"))
            {
                var api = Api(server);
                // groupID is optional, and passing 4 puts it in the rsdesktop section of the body
                // next to the app version.
                var result = api.Authentication.Authenticate("a@b.example", "pw", "app", new Version(9, 2), groupID: 4);

                Assert.True(result.Success);
                Assert.Equal(ELOGINRESULT.SUCCESS, result.APIResponse.data.raw_authenticate_result.loginResult);
                // Authenticate stores the returned token on the client, so later calls on this api
                // send it.
                Assert.Equal("t1", api.AccessToken);
                var body = JObject.Parse(server.Single.Body);
                Assert.Equal("/api/iris/Authenticate", server.Single.Path);
                Assert.Equal("POST", server.Single.Method);
                Assert.Equal("a@b.example", (string)body["email"]);
                Assert.Equal("pw", (string)body["password"]);
                // The app version goes out as major.minor, so Version(9, 2) is sent as "9.2".
                Assert.Equal("9.2", (string)body["rsdesktop"]["appVersion"]);
                Assert.Equal(4, (int)body["rsdesktop"]["groupID"]);
            }

            // A refusal from a server older than 9.0.1.154 is reported as such.
            using (var server = new LocalServer((r, rs) => { rs.StatusCode = 401; return "{\"Status\":4,\"data\":{\"raw_authenticate_result\":{\"loginResult\":3}}}"; }))
            {
                var result = Api(server).Authentication.Authenticate("a@b.example", "bad", "app", new Version(9, 2));

                Assert.False(result.Success);
                // This reply has no serverInfo at all, and its loginResult 3 comes back as
                // CANNOT_FIND_ADMIN_V9, with an error message mentioning version 9.
                Assert.Equal(ELOGINRESULT.CANNOT_FIND_ADMIN_V9, result.APIResponse.data.raw_authenticate_result.loginResult);
                Assert.Contains("version 9", result.APIResponse.data.raw_authenticate_result.errorMessage);
            }
        }

        // The answer's groups result (authenticateResult) holds System.DirectoryServices.AccountManagement
        // types, which Mono lacks: only answers without it are parsed here.
        [Fact]
        public void ActiveDirectoryAuthenticationSendsTheCredentialsAndReportsAnOldServer()
        {
            // The reply holds only serverInfo, with no data, so no groups result has to be parsed.
            using (var server = new LocalServer(r => "{\"Status\":0,\"serverInfo\":{\"version\":\"9.0.1.154\"}}"))
            {
                var result = Api(server).Authentication.ActiveDirectoryAuthenticate("ann@corp.example", "pw");

                Assert.True(result.Success);
                var body = JObject.Parse(server.Single.Body);
                Assert.Equal("/api/iris/ActiveDirectoryAuthenticate", server.Single.Path);
                Assert.Equal("ann@corp.example", (string)body["email"]);
                Assert.Equal("pw", (string)body["password"]);
                // This call sends emailIsAuthenticated as false.
                Assert.False((bool)body["emailIsAuthenticated"]);
            }

            // A 401 with a JSON body is parsed, so the body's Status 4 reaches the result as
            // LOGIN_REQUIRED.
            using (var server = new LocalServer((r, rs) => { rs.StatusCode = 401; return "{\"Status\":4,\"status_description\":\"Login required\"}"; }))
            {
                var result = Api(server).Authentication.ActiveDirectoryAuthenticate("ann@corp.example", "pw");

                Assert.False(result.Success);
                Assert.Equal(eStatus.LOGIN_REQUIRED, result.APIResponse.Status);
            }
        }

        [Fact]
        public void LogSendsTheEntryAndReportsAServerError()
        {
            // ProductInfo is a global setting, so it is saved here and restored in finally, where
            // other tests see the original again.
            var productInfo = Config.ProductInfo;
            // The body's app_type is derived from this setting, so it is fixed for the assertion
            // on it.
            Config.ProductInfo = Products.IRIS_QC_PRO;
            try
            {
                using (var server = new LocalServer(r => "{\"Status\":0}"))
                {
                    // other_data is an anonymous object sent as nested JSON, and 7 goes out as
                    // user_id.
                    var result = Api(server).Log.Log(cPostGresDatabase.LogLevel.WARNING, "disk low", new { free = 3 }, 7);

                    Assert.True(result.Success);
                    Assert.Equal("/api/iris/log", server.Single.Path);
                    var body = JObject.Parse(server.Single.Body);
                    Assert.Equal("WARNING", (string)body["severity"]);
                    Assert.Equal("disk low", (string)body["log_text"]);
                    Assert.Equal(3, (int)body["other_data"]["free"]);
                    Assert.Equal(7, (int)body["user_id"]);
                    Assert.Equal("IRIS", (string)body["app_type"]);
                }

                // A 500 gives Success false with the request's WebException kept, even though the
                // body is valid JSON.
                using (var server = new LocalServer((r, rs) => { rs.StatusCode = 500; return "{\"Status\":1}"; }))
                {
                    var result = Api(server).Log.Log(cPostGresDatabase.LogLevel.ERROR, "x", null, 7);

                    Assert.False(result.Success);
                    Assert.IsType<System.Net.WebException>(result.Exception);
                }
            }
            finally { Config.ProductInfo = productInfo; }
        }
    }
}
