/*
 * Tests the QC manager web API clients against a local HTTP server whose handler returns canned
 * JSON and records every request. Each test builds a client on the server's URL and calls one or
 * two API methods. It then checks what went out (method, path, content type, multipart fields,
 * cookie) and how the JSON reply was mapped into the response objects. Field reads single form
 * fields out of the recorded bodies. The last test needs no server and round-trips an AssignedJob
 * through its own JSON methods.
 */
using System.Net;
using System.Text.RegularExpressions;
using IrisQCManagerWebAPI.Data;
using Xunit;
using ReturnCode = IrisQCManagerWebAPI.IrisQCWebAPIClient.APIResponse.APIResult.APIReturnCode;
using CurioAPI.Tests;

namespace IrisQCManagerWebAPI.Tests
{
    public class WebAPITests
    {
        // The value of one plain multipart/form-data field, or null.
        static string Field(string body, string name)
        {
            // The pattern matches a part whose header ends with the quoted name and a blank line,
            // then captures text up to the next CR, which must be followed by CRLF and a boundary
            // dash. For a body holding name="method", a blank line, login and then the boundary,
            // Field(body, "method") gives login. Parts with a filename or Content-Type header
            // don't match, and a value containing CR is never captured.
            var m = Regex.Match(body, "name=\"" + name + "\"\r\n\r\n([^\r]*)\r\n--");
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void LoginSessionCarriesOverToJobsThroughTheManager()
        {
            // The handler sets the sid cookie only on the login path "/". Every other path returns
            // the job list only when the request carries exactly that cookie, and return_code 4
            // otherwise, so the job assertions below hold only if the jobs call reused the login's
            // cookie.
            using (var server = new LocalServer((r, rs) =>
            {
                if (r.Path == "/")
                {
                    rs.Headers.Add("Set-Cookie", "sid=s42; path=/");
                    return "{\"return_code\":0,\"result\":{\"success\":true,\"errors\":[]}}";
                }
                return r.Cookie == "sid=s42"
                    ? "{\"return_code\":0,\"result\":{\"success\":true,\"jobs\":[{\"id\":5,\"job_assign_id\":9,\"job_assign_last_updated_at\":\"2024-05-01T10:20:30\",\"assets\":{\"filepath\":\"/media/a.mxf\"}}]}}"
                    : "{\"return_code\":4,\"result\":null}";
            }))
            {
                var manager = new WebAPIManager(server.Url);

                // Login must run first, because the jobs request depends on the cookie it
                // receives.
                var login = manager.generalAPI.Login("ann", "pw&1");
                var jobs = manager.jobsAPI.GetAssignedJobsForRemoteOpen();

                Assert.True(login.result.success);
                Assert.Equal("POST", server.Requests[0].Method);
                Assert.StartsWith("multipart/form-data", server.Requests[0].ContentType);
                Assert.Equal("login", Field(server.Requests[0].Body, "method"));
                Assert.Equal("ann", Field(server.Requests[0].Body, "username"));
                // The ampersand in the password must arrive unchanged, so values are sent as raw
                // multipart text and not URL-encoded.
                Assert.Equal("pw&1", Field(server.Requests[0].Body, "password"));

                Assert.Equal("/jobs/", server.Requests[1].Path);
                Assert.Equal("getAssignedJobsForRemoteOpen", Field(server.Requests[1].Body, "method"));
                var job = Assert.Single(jobs.result.jobs);
                Assert.Equal(9, job.job_assign_id);
                Assert.Equal("/media/a.mxf", job.assets.filepath);
            }
        }

        [Fact]
        public void FailedLoginComesBackAsFailedResultWithItsErrorCode()
        {
            // The server reports the error code as the number 4, which the test expects to
            // deserialize as LOGIN_NO_MATCH_USER.
            using (var server = new LocalServer(r => "{\"return_code\":0,\"result\":{\"success\":false,\"errors\":[{\"msg\":\"no user\",\"error_code\":4}]}}"))
            {
                var login = new GeneralAPI2(server.Url).Login("bob", "wrong");

                Assert.Equal("bob", Field(server.Single.Body, "username"));
                Assert.False(login.result.success);
                Assert.Equal(GeneralAPI2.OwnLoginResponse.LoginResult.Error.ErrorCode.LOGIN_NO_MATCH_USER, Assert.Single(login.result.errors).error_code);
            }
        }

        [Fact]
        public void HttpErrorLeavesApiResultAndResultEmpty()
        {
            // A 500 status with a well-formed body: the checks below show the body isn't parsed
            // once the HTTP request fails.
            using (var server = new LocalServer((r, rs) => { rs.StatusCode = 500; return "{\"return_code\":0,\"result\":{\"success\":true}}"; }))
            {
                var login = new GeneralAPI(server.Url).Login("ann", "pw");

                Assert.False(login.apiResponse.requestResponse.success);
                Assert.Equal(HttpStatusCode.InternalServerError, login.apiResponse.requestResponse.statusCode);
                Assert.Null(login.apiResponse.apiResult);
                Assert.Null(login.result);
            }
        }

        [Fact]
        public void SessionTestAndLogoutSendOnlyTheirMethod()
        {
            // Returns return_code 4 to sessionTest and 0 to everything else, so the two calls
            // below get different codes, mapped to REQUIRE_LOGIN and SUCCESS.
            using (var server = new LocalServer(r => Field(r.Body, "method") == "sessionTest" ? "{\"return_code\":4}" : "{\"return_code\":0}"))
            {
                var api = new GeneralAPI(server.Url);

                Assert.Equal(ReturnCode.REQUIRE_LOGIN, api.SessionTest().apiResult.return_code);
                Assert.Equal(ReturnCode.SUCCESS, api.Logout().apiResult.return_code);
                Assert.Equal("logout", Field(server.Requests[1].Body, "method"));
                Assert.DoesNotContain("username", server.Requests[1].Body);
            }
        }

        [Fact]
        public void RemoteOpenedJobIdsGoOutAsOneJsonArray()
        {
            using (var server = new LocalServer(r => "{\"return_code\":0,\"result\":{\"success\":true,\"errors\":[]}}"))
            {
                var opened = new JobsAPI(server.Url).SetAssignedJobsRemoteOpened(new[] { 3, 7 });

                Assert.Equal("/jobs/", server.Single.Path);
                Assert.Equal("setAssignedJobsRemoteOpened", Field(server.Single.Body, "method"));
                // The whole id array travels as one field holding its JSON text, not as one field
                // per id.
                Assert.Equal("[3,7]", Field(server.Single.Body, "job_assign_ids"));
                Assert.True(opened.result.success);
            }
        }

        [Fact]
        public void TestSendsPlainValuesAndFileParts()
        {
            using (var server = new LocalServer(r => "{\"return_code\":0,\"result\":\"ok\"}"))
            {
                var re = new JobsAPI(server.Url).Test();

                string body = server.Single.Body;
                Assert.Equal("multiTest", Field(body, "method"));
                Assert.Equal("par1_v", Field(body, "par1"));
                // The file parts carry a filename equal to the field name plus a trailing
                // semicolon and their own Content-Type. That is why Field can't read them and the
                // test matches the raw headers instead.
                Assert.Contains("name=\"fileA\"; filename=\"fileA\";\r\nContent-Type: application/octet-stream", body);
                Assert.Contains("name=\"fileB\"; filename=\"fileB\";", body);
                Assert.Equal("ok", re.apiResult.result);
            }
        }

        [Fact]
        public void AssignedJobRoundTripsThroughJson()
        {
            var job = AssignedJob.Deserialize("{\"id\":1,\"job_assign_id\":2,\"job_assign_last_updated_at\":\"2024-05-01T10:20:30\",\"assets\":{\"filepath\":\"x.mov\"}}");

            var again = AssignedJob.Deserialize(job.Serialize());

            Assert.Equal(2, again.job_assign_id);
            // The timestamp, which has no offset in the JSON, comes back with the same date and
            // time components after Serialize and a second Deserialize.
            Assert.Equal(new System.DateTime(2024, 5, 1, 10, 20, 30), again.job_assign_last_updated_at);
            Assert.Equal("x.mov", again.assets.filepath);
        }
    }
}
