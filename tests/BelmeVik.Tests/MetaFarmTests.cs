/*
 * Exercises the MetaFarm and mount REST helpers against a LocalServer. Its handler returns the
 * reply body and, in its two-argument form, can also set the status. Its recorded Requests (or
 * Single, when there is exactly one) give the method, path, body and content type. Each test
 * builds a request through the API and sends it, then checks both what went over the wire and what
 * the API made of the reply. MountAPI.CreateOrUpdate is expected to read the current mounts first
 * and then send one request per kind of change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BelmeVik.RestAPI.Admin;
using BelmeVik.RestAPI.Harvester;
using Newtonsoft.Json.Linq;
using Xunit;
using CurioAPI.Tests;

namespace BelmeVik.Tests
{
    public class MetaFarmTests
    {
        [Fact]
        public void HarvestMediaFilePostsAProcessTaskForTheFiles()
        {
            using (var server = new LocalServer(r => "{\"id\":\"t1\",\"state\":\"SCHEDULED\"}"))
            {
                // Workspace 12 ends up as the string "12" in options.project, the metadata key
                // "Iris" becomes options.objectname, and the host of the file URL becomes the file
                // server ip.
                string body = MetaFarmAPI.CreatePostDataForMetafarmTask(new List<MetaFarmHarvestMediaFileOption>
                {
                    new MetaFarmHarvestMediaFileOption { WorkspaceID = 12, File = "http://127.0.0.1/media/a.mov", Metadata = new Dictionary<string, object> { { "Iris", new { name = "a.mov" } } } },
                });

                string re = MetaFarmAPI.HarvestMediaFile(server.Url + "api/tasks", body);

                Assert.Equal("POST", server.Single.Method);
                Assert.Equal("/api/tasks", server.Single.Path);
                var task = JObject.Parse(server.Single.Body);
                Assert.Equal("process", (string)task["type"]);
                Assert.Equal("12", (string)task["options"]["project"]);
                Assert.Equal("Iris", (string)task["options"]["objectname"]);
                Assert.Equal("127.0.0.1", (string)task["options"]["files"][0]["file_server"]["ip"]);
                Assert.Equal("a.mov", (string)task["options"]["files"][0]["metadata"]["Iris"]["name"]);
                Assert.Empty(task["options"]["magnets"]);
                // HarvestMediaFile returns the reply, whose id t1 was supplied by the handler.
                Assert.Equal("t1", JObject.Parse(re)["id"]);
            }
        }

        [Fact]
        public void MessagesAndSubtitlesArePatchedToTheAssetFile()
        {
            using (var server = new LocalServer(r => "[{\"id\":\"7_g1\"}]"))
            {
                // CreatePatchMessage takes the host and port separately, so the port is read back
                // from the server URL.
                int port = new System.Uri(server.Url).Port;
                var option = new MetaFarmHarvestMessagesOption { AssetID = 7, MessageIDToText = new Dictionary<int, string> { { 3, "hello" } } };

                // Asset 7 with suffix g1 gives the path /api/data/files/7_g1, and message 3 gets
                // the same suffix, becoming id 3_g1.
                var message = Messages.CreatePatchMessage("127.0.0.1", port, option, "g1");
                var subtitles = Subtitles.CreatePatchMessage("127.0.0.1", port, option, "g1");
                MetaFarmAPI.HarvestMessage(message.URL, message.PostData);
                MetaFarmAPI.HarvestSubtitles(subtitles.URL, subtitles.PostData);

                Assert.All(server.Requests, r => Assert.Equal("PATCH", r.Method));
                Assert.All(server.Requests, r => Assert.Equal("/api/data/files/7_g1", r.Path));
                // Both bodies have the same shape and differ only in the key, messages or
                // subtitles; the requests are recorded in call order.
                Assert.Equal("[{\"messages\":[{\"id\":\"3_g1\",\"body\":\"hello\"}]}]", server.Requests[0].Body);
                Assert.Equal("[{\"subtitles\":[{\"id\":\"3_g1\",\"body\":\"hello\"}]}]", server.Requests[1].Body);
            }
        }

        [Fact]
        public void TaskDetailsAreReadAndFilesMessagesAndTasksDeleted()
        {
            // Only GET gets a task body; the DELETE calls get {} and their replies are not
            // checked.
            using (var server = new LocalServer(r => r.Method == "GET" ? "{\"id\":\"t1\",\"state\":\"FINISHED\",\"data\":{\"stats\":{\"files\":1}}}" : "{}"))
            {
                // Web.Get and Web.Delete never close their response; Mono holds the connection
                // until then, so more than two calls to one host need a higher limit here.
                ServicePointManager.FindServicePoint(new System.Uri(server.Url)).ConnectionLimit = 8;
                var details = Newtonsoft.Json.JsonConvert.DeserializeObject<Tasks.RootObject>(MetaFarmAPI.GetTaskDetails(server.Url + "api/tasks/t1"));
                MetaFarmAPI.DeleteTask(server.Url + "api/tasks/t1");
                MetaFarmAPI.DeleteFile(server.Url + "api/data/files/7_g1");
                MetaFarmAPI.DeleteMessage(server.Url + "api/data/messages/3_g1");

                Assert.Equal("FINISHED", details.state);
                Assert.Equal(1, details.data.stats.files);
                // Requests are recorded in call order, so this also checks that each helper used
                // the expected verb.
                Assert.Equal(new[] { "GET /api/tasks/t1", "DELETE /api/tasks/t1", "DELETE /api/data/files/7_g1", "DELETE /api/data/messages/3_g1" },
                    server.Requests.Select(r => r.Method + " " + r.Path));
            }
        }

        /// <summary>
        /// Builds a mount with a fixed path and options; only device and fstype vary, and fstype
        /// defaults to cifs.
        /// </summary>
        static MountAPI.Data Mount(string device, string fstype = "cifs")
        {
            return new MountAPI.Data { device = device, path = "/gm/data/customerdata/8080", fstype = fstype, options = new List<string> { "rw", "username=admin" } };
        }

        [Fact]
        public void GetKeepsOnlyCifsMounts()
        {
            // The server lists one CIFS mount in capitals and one nfs mount; only the first
            // survives Get, so the type test ignores case.
            using (var server = new LocalServer(r => Newtonsoft.Json.JsonConvert.SerializeObject(new[] { Mount("//h/a", "CIFS"), Mount("h:/b", "nfs") })))
            {
                var re = new MountAPI(server.Url).Get();

                Assert.Equal("GET /api/admin/mount", server.Single.Method + " " + server.Single.Path);
                Assert.Equal("//h/a", Assert.Single(re.responseSuccess).device);
                // Mount never sets dump, yet it reads back as "0".
                Assert.Equal("0", re.responseSuccess[0].dump);
            }
        }

        [Fact]
        public void CreateOrUpdateUpdatesKnownDevicesCreatesNewOnesAndDeletesTheRest()
        {
            using (var server = new LocalServer(r => r.Method == "GET" ? Newtonsoft.Json.JsonConvert.SerializeObject(new[] { Mount("//h/a"), Mount("//h/old") }) : "ok"))
            {
                // Against the listed //h/a and //h/old, //H/a matches //h/a despite its case and
                // goes by PUT. //h/new is new and goes by POST. //h/old, no longer asked for, goes
                // by DELETE.
                var re = new MountAPI(server.Url).CreateOrUpdate(new List<MountAPI.Data> { Mount("//H/a"), Mount("//h/new") });

                Assert.True(re.success);
                Assert.Equal(new[] { "GET", "PUT", "POST", "DELETE" }, server.Requests.Select(r => r.Method));
                Assert.All(server.Requests, r => Assert.Equal("/api/admin/mount", r.Path));
                // Each body is a JSON array, and the PUT carries the device as asked, //H/a, not
                // as the server spelled it.
                Assert.Equal("//H/a", (string)JArray.Parse(server.Requests[1].Body)[0]["device"]);
                Assert.Equal("//h/new", (string)JArray.Parse(server.Requests[2].Body)[0]["device"]);
                Assert.Equal("//h/old", (string)JArray.Parse(server.Requests[3].Body)[0]["device"]);
                Assert.StartsWith("application/json", server.Requests[2].ContentType);
            }
        }

        [Fact]
        public void CreateOrUpdateReportsTheDeviceWhoseCreateFailed()
        {
            // GET answers with no mounts, so the device counts as new, and every other request
            // fails with status 400.
            using (var server = new LocalServer((r, rs) =>
            {
                if (r.Method == "GET") return "[]";
                rs.StatusCode = 400;
                return "{\"error\":\"bad options\"}";
            }))
            {
                var re = new MountAPI(server.Url).CreateOrUpdate(Mount("//h/new"));

                Assert.False(re.success);
                var err = Assert.Single(re.responseError.errResults);
                Assert.Equal("//h/new", err.device);
                // The error entry pairs the device of the failed create with the error field of
                // the reply body.
                Assert.Equal("bad options", err.errMsg);
            }
        }
    }
}
