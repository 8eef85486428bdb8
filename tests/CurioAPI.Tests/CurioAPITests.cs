using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CurioAPI.API.Audit;
using CurioAPI.API.Compilations;
using CurioAPI.API.Items;
using CurioAPI.API.Roles;
using CurioAPI.API.Search;
using CurioAPI.API.UserandGroups;
using CurioAPI.Data.Compilations;
using CurioAPI.Data.Harvest;
using CurioAPI.Data.Items;
using CurioAPI.Data.Roles;
using CurioAPI.Data.Search;
using CurioAPI.Data.SpeechToText;
using CurioAPI.Data.TagnDescription;
using CurioAPI.Data.UserandGroups;
using Newtonsoft.Json.Linq;
using Xunit;
using Curio = CurioAPI.CurioAPI;

namespace CurioAPI.Tests
{
    public class CurioAPITests
    {
        // Answers each "METHOD /path?query" key with its JSON; anything else gets a 404.
        static LocalServer Serve(params string[] keysAndAnswers)
        {
            var answers = new Dictionary<string, string>();
            for (int i = 0; i < keysAndAnswers.Length; i += 2) answers[keysAndAnswers[i]] = keysAndAnswers[i + 1];
            return new LocalServer((r, rs) =>
            {
                string a;
                if (answers.TryGetValue(r.Method + " " + r.Path, out a) && r.Authorization == "Bearer tok") return a;
                rs.StatusCode = 404;
                return "";
            });
        }

        static Curio Client(LocalServer server) => new Curio(server.Url, "Bearer", "tok");

        static JToken Body(LocalServer server, int i) => JToken.Parse(server.Requests[i].Body);

        [Fact]
        public void AccessTokenIsTakenFromTheCookieAfterLoginAndRedirects()
        {
            using (var server = new LocalServer((r, rs) =>
            {
                rs.StatusCode = 302;
                if (r.Method == "GET" && r.Path == "/login") rs.Headers.Add("Location", "/auth/form?state=st1");
                else if (r.Path == "/auth/form?state=st1" && r.Cookie == "gm_oauth_state=st1" && r.Body == "email=ann%40x.org&password=p%26w") rs.Headers.Add("Location", "/auth/done");
                else if (r.Method == "GET" && r.Path == "/auth/done" && r.Cookie == "gm_oauth_state=st1") rs.Headers.Add("Set-Cookie", "gm_access_token=tok9; Domain=127.0.0.1");
                else rs.StatusCode = 200;
                return "";
            }))
            {
                Assert.Equal("tok9", Curio.GetCurioAccessToken(server.Url, "ann@x.org", "p&w"));
                Assert.Equal("POST", server.Requests[1].Method);
                Assert.Null(Curio.GetCurioAccessToken(server.Url, "ann@x.org", "wrong"));
            }
        }

        [Fact]
        public void SearchPostsQueryPagingAndSortAndReadsHits()
        {
            using (var server = Serve("POST /api/data/search", "{\"query\":\"cat\",\"limit\":5,\"page\":1,\"total_hits\":42,\"results\":[]}"))
            {
                var re = Client(server).Search("cat", new List<SortFields> { new SortFields { field = "name", ascending = true } }, 5, 1);

                Assert.Equal(42, re.total_hits);
                Assert.Equal("{\"query\":\"cat\",\"limit\":5,\"page\":1,\"filters\":null,\"sort_fields\":[{\"field\":\"name\",\"ascending\":true}]}", server.Single.Body);
            }
        }

        [Fact]
        public void SearchWithResponseFiltersOnS3Locations()
        {
            using (var server = Serve("POST /api/data/search", "{\"total_hits\":0}"))
            {
                Assert.Equal("{\"total_hits\":0}", Client(server).SearchWithResponse("cat", null));
                Assert.Equal("S3,s3", (string)Body(server, 0)["filters"]["multi_terms"][0]["value"]);
                Assert.Equal("location_kind", (string)Body(server, 0)["filters"]["multi_terms"][0]["field"]);
            }
        }

        [Fact]
        public void ItemIsReadIdentifiedAndItsTechnicalMetadataFetched()
        {
            using (var server = Serve(
                "GET /api/data/v3/items/i1", "{\"item\":{\"id\":\"i1\",\"file_size\":2048,\"name\":\"a.mov\"}}",
                "POST /api/control/item-id", "{\"stow_url\":\"s3://b/a.mov\",\"gm_item_id\":\"i1\"}",
                "GET /api/data/v3/items/i1/technical", "{\"codec\":\"prores\"}"))
            {
                var curio = Client(server);
                var item = curio.Item("i1");
                var identified = curio.IdentifyItem(new Item { location_id = "l1", container_id = "c1", item_id = "i1" });
                string technical = new CurioTechnicalMetadata().GetTechnicalMetadataWithResponse(curio.webRequests, "i1");

                Assert.Equal(2048, item.item.file_size);
                Assert.Equal("i1", identified.gm_item_id);
                Assert.Equal("c1", (string)Body(server, 1)["container_id"]);
                Assert.Equal("{\"codec\":\"prores\"}", technical);
            }
        }

        [Fact]
        public void TimelineRangesAreReadPerName()
        {
            using (var server = Serve("GET /api/data/v3/items/i1/timeline/locations", "{\"locations\":{\"Paris\":[{\"start\":1.5,\"end\":3}],\"Rome\":[]}}"))
            {
                var re = Client(server).GetTimelineLocations("i1");

                Assert.Equal(new[] { "Paris", "Rome" }, re.locations.Select(l => l.LocationName));
                Assert.Equal(3, Assert.Single(re.locations[0].locationRange).end);
                Assert.Empty(re.locations[1].locationRange);
            }
        }

        [Fact]
        public void TagsAndDescriptionsAreReadAddedChangedAndDeleted()
        {
            using (var server = Serve(
                "GET /api/data/v3/items/i1/tags", "{\"contents\":{\"img\":{\"tags\":[{\"id\":\"t1\",\"text\":\"dog\"}]}}}",
                "POST /api/data/v3/items/i1/tags", "{\"contents\":{\"img\":{\"tags\":[{\"id\":\"t2\",\"text\":\"sea side\"}]}}}",
                "DELETE /api/data/v3/items/i1/tags?metaID=m1&tagName=sea%20side", "{}",
                "POST /api/data/v3/items/i1/descriptions", "{\"description\":{\"id\":\"d1\",\"text\":\"a dog\"}}",
                "PATCH /api/data/v3/items/i1/descriptions/d1", "{}",
                "GET /api/data/v3/items/i1/descriptions", "{\"contents\":{\"img\":{\"description\":{\"id\":\"d1\",\"text\":\"a big dog\"}}}}"))
            {
                var curio = Client(server);
                Assert.Equal("dog", curio.GetTag("i1").contents.img.tags[0].text);
                Assert.Equal("t2", curio.AddTag(new TagForAdding { item_id = "i1", dataToAdd = new AddData { metadata_id = "m1", tags = new List<string> { "sea side" } } }).contents.img.tags[0].id);
                Assert.Equal("{}", curio.DeleteTag(new TagForDeleting { item_id = "i1", metadata_id = "m1", tagText = "sea side" }));
                Assert.Equal("d1", curio.AddDescriptions("i1", new DescriptionForAdd { text = "a dog", item_type = "image" }).description.id);
                curio.UpdateDescriptions(new DescriptionForUpdate { item_id = "i1", desc_id = "d1", dataToUpdate = new DescriptionForUpdate.UpdateData { text = "a big dog" } });
                Assert.Equal("a big dog", curio.GetDescription("i1").contents.img.description.text);

                Assert.Equal("{\"metadata_id\":\"m1\",\"tags\":[\"sea side\"]}", server.Requests[1].Body);
                Assert.Equal("a dog", (string)Body(server, 3)["text"]);
                Assert.Equal("a big dog", (string)Body(server, 4)["text"]);
                Assert.Null(Body(server, 4)["item_id"]);
            }
        }

        [Fact]
        public void OcrsAreReadAddedAndPatched()
        {
            using (var server = Serve(
                "GET /api/data/v3/items/i1/ocrs", "{\"contents\":{\"img\":[{\"ocrs\":[{\"id\":\"o1\",\"item_id\":\"i1\"}]}]},\"next_page\":\"p2\"}",
                "POST /api/data/v3/items/i1/ocrs", "{}",
                "PATCH /api/data/v3/items/i1/ocrs/o1", "{}"))
            {
                var curio = Client(server);
                var ocrs = curio.GetOcrs("i1");
                new CurioTimelineOcrAPI().PostOcrs(curio.webRequests, "i1", new AddOcrs { text = "EXIT" });
                curio.UpdateOCR(new OCRForUpdate { item_id = "i1", ocr_ID = "o1", text = "EXIT 2" });

                Assert.Equal("o1", ocrs.contents.img[0].ocrs[0].id);
                Assert.Equal("EXIT", (string)Body(server, 1)["text"]);
                Assert.Equal("EXIT 2", (string)Body(server, 2)["text"]);
            }
        }

        [Fact]
        public void SpeechToTextIsReadPatchedAndDeleted()
        {
            using (var server = Serve(
                "GET /api/data/v3/items/i1/speech-to-texts", "{\"transcripts\":[{\"track\":1,\"transcript\":[{\"id\":\"s1\",\"text\":\"hello\"}]}]}",
                "PATCH /api/data/v3/items/i1/speech-to-texts/s1", "{}",
                "DELETE /api/data/v3/items/i1/speech-to-texts/s1", "{}"))
            {
                var curio = Client(server);
                Assert.Equal("hello", curio.GetSpeechToText("i1").transcripts[0].transcript[0].text);
                curio.UpdateSpeechToText(new SpeechToTextForUpdate { item_id = "i1", s2t_id = "s1", dataToUpdate = new SpeechToTextForUpdate.UpdateData { text = "hullo" } });
                curio.DeleteSpeechToText(new SpeechToTextForDelete { item_id = "i1", s2t_id = "s1" });

                Assert.Equal("{\"text\":\"hullo\"}", server.Requests[1].Body);
                Assert.Equal(3, server.Requests.Count);
            }
        }

        [Fact]
        public void CaptionsAreReadFromTheItemTrimmedToCaptions()
        {
            using (var server = Serve("GET /api/data/items/i1?only=captions", "{\"_id\":\"i1\",\"captions\":{\"captions\":[{\"id\":\"c1\",\"transcript\":[{\"start_at\":1,\"end_at\":2,\"text\":\"Hi\"}]}]}}"))
            {
                Assert.Equal("Hi", Client(server).GetCaptions("i1").captions.captions[0].transcript[0].text);
            }
        }

        [Fact]
        public void CategoryNamesKeepTheirOrder()
        {
            using (var server = Serve("GET /api/data/v3/items/i1/categories", "{\"categories\":[\"sport\",\"news\"]}"))
            {
                Assert.Equal(new[] { "sport", "news" }, Client(server).GetCategories("i1").categoryNames);
            }
        }

        [Fact]
        public void CreditsHistogramIsRead()
        {
            using (var server = Serve("GET /api/data/items/i1/credits", "{\"histogram\":[{\"start\":590.5,\"end\":600}]}"))
            {
                Assert.Equal(590.5, Assert.Single(Client(server).GetCredits("i1").histogram).start);
            }
        }

        [Fact]
        public void FavoritesAreListedAndAdded()
        {
            using (var server = Serve(
                "GET /api/data/favorite-items", "{\"favorite_items\":[{\"item_id\":\"i1\",\"filename\":\"a.mov\"}]}",
                "POST /api/data/favorite-items/i2", "{\"favorite_items\":[{\"item_id\":\"i1\"},{\"item_id\":\"i2\"}]}"))
            {
                var curio = Client(server);
                Assert.Equal("a.mov", Assert.Single(curio.GetFavorites().favorite_items).filename);
                Assert.Equal(2, curio.PostFavorites("i2", "{\"note\":\"x\"}").favorite_items.Count);
                Assert.Equal("{\"note\":\"x\"}", server.Requests[1].Body);
            }
        }

        [Fact]
        public void InsightsAndOneInsightGroupAreRead()
        {
            using (var server = Serve(
                "GET /api/data/v3/insights", "{\"insight_groups\":[{\"insight_group_id\":\"g1\",\"name\":\"Brands\"}]}",
                "GET /api/data/v3/insights/g1", "{\"insight_group_id\":\"g1\",\"words\":[\"acme\"]}"))
            {
                var curio = Client(server);
                Assert.Equal("Brands", Assert.Single(curio.GetInsights().insight_groups).name);
                Assert.Equal("acme", Assert.Single(curio.GetInsightsGroup("g1").words));
            }
        }

        [Fact]
        public void LogosAreReadPerFrame()
        {
            using (var server = Serve("GET /api/data/v3/items/i1/logos", "{\"contents\":{\"video_frames\":[{\"time\":4000,\"frame_id\":\"f1\",\"logos\":[]}]}}"))
            {
                Assert.Equal("f1", Assert.Single(Client(server).GetLogos("i1").contents.video_frames).frame_id);
            }
        }

        [Fact]
        public void PeopleOfAnItemAreRead()
        {
            using (var server = Serve("GET /api/data/v3/people?itemIDs=i1&sort=name&direction=1&limit=500&type=", "{\"item_id\":\"i1\",\"total_people\":3}"))
            {
                Assert.Equal(3, Client(server).GetPeople("i1").total_people);
            }
        }

        [Fact]
        public void AdultTimelinesAreReadForTheInterval()
        {
            using (var server = Serve("GET /api/data/items/i1/adult?interval=10", "{\"categories\":[\"racy\"],\"category_timelines\":[{\"category\":\"racy\",\"timeline\":[{\"start_at\":0,\"avg\":0.1,\"max\":0.4}]}]}"))
            {
                Assert.Equal(0.4, Client(server).GetAdult("i1", 10).category_timelines[0].timeline[0].max);
            }
        }

        [Fact]
        public void SummaryIsRead()
        {
            using (var server = Serve("GET /api/data/v3/summary/items/i1", "{\"summary\":{\"title\":\"Clip\",\"technical\":{\"video\":{\"frame_rate\":25}}}}"))
            {
                var re = Client(server).GetSummary("i1");
                Assert.Equal("Clip", re.summary.title);
                Assert.Equal(25, re.summary.technical.video.frame_rate);
            }
        }

        [Fact]
        public void AuditIsReadForAnItemAndFilteredByQuery()
        {
            using (var server = Serve(
                "GET /api/data/audit/i1", "{\"audit_events\":[{\"id\":\"e1\",\"action_key\":\"view\"}],\"total\":1}",
                "GET /api/data/audit?user_id=u1&from=2024-05-01T10:20:30.000Z&page=2", "{\"total\":0}"))
            {
                var curio = Client(server);
                Assert.Equal("view", curio.GetAudit("i1").audit_events[0].action_key);
                var filtered = new CurioAuditAPI().GetAudit(curio.webRequests, new AuditParameters { user_id = "u1", from = new DateTime(2024, 5, 1, 10, 20, 30, DateTimeKind.Utc), page = 2 });
                Assert.Equal(0, filtered.total);
            }
        }

        [Fact]
        public void CompilationsAreListedCreatedUpdatedReorderedClonedFilledAndEmptied()
        {
            using (var server = Serve(
                "GET /api/data/compilations", "{\"Compilations\":[{\"compilation_id\":\"c1\",\"name\":\"Best\"}]}",
                "GET /api/data/compilations/c1", "{\"items\":[{\"item_id\":\"i1\",\"order\":1}]}",
                "POST /api/data/compilations", "{}",
                "PUT /api/data/compilations/c1", "{}",
                "PUT /api/data/compilations/c1/order-items", "{}",
                "POST /api/data/compilations/c1/clone", "{}",
                "POST /api/data/compilations/c1/items", "{}",
                "DELETE /api/data/compilations/c1/items/i1", "{}",
                "DELETE /api/data/compilations/c1", "{}"))
            {
                var api = new CompilationsAPI();
                var web = Client(server).webRequests;
                Assert.Equal("Best", api.GetAllCompilations(web).Compilations[0].name);
                Assert.Equal("i1", api.GetCompilations(web, "c1").items[0].item_id);
                api.PostCompilations(web, new CreateCompilation { name = "New" });
                api.UpdateCompilation(web, "c1", new CreateCompilation { name = "Renamed" });
                api.UpdateReOrderCompilation(web, "c1", new Reorder { items = new List<string> { "i2", "i1" } });
                api.CloneCompilations(web, "c1", new Clone { new_name = "Copy" });
                api.PostItemCompilations(web, "c1", new CreateItemCompilation { item_id = "i3", display_order = 2 });
                api.DeleteItemCompilation(web, "c1", "i1");
                api.DeleteCompilation(web, "c1");

                Assert.Equal(9, server.Requests.Count);
                Assert.Equal("Renamed", (string)Body(server, 3)["name"]);
                Assert.Equal("{\"items\":[\"i2\",\"i1\"]}", server.Requests[4].Body);
                Assert.Equal("Copy", (string)Body(server, 5)["new_name"]);
                Assert.Equal("i3", (string)Body(server, 6)["item_id"]);
            }
        }

        [Fact]
        public void RolesAndScopesAreListedCreatedAndDeleted()
        {
            using (var server = Serve(
                "GET /api/data/roles", "{\"roles\":[{\"id\":\"r1\",\"name\":\"Editor\"}]}",
                "GET /api/data/roles/r1", "{\"id\":\"r1\",\"scopes\":[\"read\",\"write\"]}",
                "POST /api/data/roles", "{\"id\":\"r2\"}",
                "DELETE /api/data/roles/r2", "{}",
                "GET /api/data/roles/scopes", "{\"res\":[{\"name\":\"Items\",\"scopes\":[{\"name\":\"read\"}]}]}",
                "DELETE /roles/r1/read,write", "{}"))
            {
                var web = Client(server).webRequests;
                var roles = new RolesAPI();
                var scopes = new ScopesAPi();
                Assert.Equal("Editor", roles.GetListRoles(web).roles[0].name);
                Assert.Equal(new[] { "read", "write" }, roles.GetRoles(web, "r1").scopes);
                Assert.Equal("{\"id\":\"r2\"}", roles.PostRoles(web, new CreateRole { name = "QC", scopes = new List<string> { "read" } }));
                roles.DeleteRoles(web, "r2");
                Assert.Equal("read", scopes.GetScopes(web).res[0].scopes[0].name);
                scopes.DeleteScopes(web, "r1", new ListScopes { scopes = new List<string> { "read", "write" } });

                Assert.Equal("QC", (string)Body(server, 2)["name"]);
                Assert.Equal(6, server.Requests.Count);
            }
        }

        [Fact]
        public void ScopesAreAddedToTheGivenRole()
        {
            using (var server = Serve("POST /roles/r1", "{\"res\":[{\"name\":\"Items\",\"scopes\":[{\"name\":\"write\"}]}]}"))
            {
                var re = new ScopesAPi().AddScopes(Client(server).webRequests, "r1", new ListScopes { scopes = new List<string> { "write" } });

                Assert.Equal("write", re.res[0].scopes[0].name);
                Assert.Equal("write", (string)Body(server, 0)["scopes"][0]);
            }
        }

        [Fact]
        public void UsersAndGroupsAreReadAndCreatedAndGroupsUpdatedAndDeleted()
        {
            using (var server = Serve(
                "GET /api/data/users/u1", "{\"id\":\"u1\",\"email\":\"ann@x.org\"}",
                "GET /api/data/users?email=ann%40x.org", "{\"id\":\"u1\",\"first_name\":\"Ann\"}",
                "GET /api/data/users", "{\"users\":[{\"id\":\"u1\"}]}",
                "POST /api/data/users", "{\"id\":\"u2\"}",
                "POST /api/data/groups", "{\"id\":\"g1\"}",
                "PUT /api/data/groups/g1", "{}",
                "GET /api/data/groups", "{\"groups\":[{\"id\":\"g1\",\"name\":\"QC team\"}]}",
                "GET /api/data/groups/g1", "{\"id\":\"g1\",\"name\":\"QC team\"}",
                "DELETE /api/data/groups/g1", "{}"))
            {
                var web = Client(server).webRequests;
                var users = new UserAPI();
                var groups = new GroupsAPI();
                Assert.Equal("ann@x.org", users.GetUser(web, "u1").email);
                Assert.Equal("Ann", users.GetUserByEmail(web, "ann@x.org").first_name);
                Assert.Single(users.GetAllUser(web, null).users);
                users.PostUser(web, new CreateUser { email = "bo@x.org", role_id = "r1" });
                groups.CreateGroup(web, new Postgroup { name = "QC" });
                groups.UpdateGroup(web, "g1", new Postgroup { name = "QC team" });
                Assert.Equal("QC team", Assert.Single(groups.GetAllGroups(web).groups).name);
                Assert.Equal("QC team", groups.GetGroup(web, "g1").name);
                groups.DeleteGroup(web, "g1");

                Assert.Equal("bo@x.org", (string)Body(server, 3)["email"]);
                Assert.Equal("{\"name\":\"QC team\",\"description\":null}", server.Requests[5].Body);
                Assert.Equal(9, server.Requests.Count);
            }
        }

        [Fact]
        public void UserIsUpdatedWithPutAndPatchedAtItsAddress()
        {
            using (var server = Serve("PUT /api/data/users/u1", "{}", "PATCH /api/data/users/u1", "{}"))
            {
                var web = Client(server).webRequests;
                new UserAPI().UpdateUser(web, "u1", new UpdateUser { first_name = "Ann", enabled = true });
                new UserAPI().PatchUser(web, "u1", new PatchUser { last_name = "Lee" });

                Assert.Equal("Ann", (string)Body(server, 0)["first_name"]);
                Assert.Equal("Lee", (string)Body(server, 1)["last_name"]);
                Assert.Equal(new[] { "PUT /api/data/users/u1", "PATCH /api/data/users/u1" }, server.Requests.Select(r => r.Method + " " + r.Path));
            }
        }

        [Fact]
        public void UserLookupKeepsThePlusOfAnEmail()
        {
            using (var server = Serve("GET /api/data/users?email=ann%2Bqc%40x.org", "{\"id\":\"u3\",\"first_name\":\"Ann QC\"}"))
            {
                Assert.Equal("Ann QC", new UserAPI().GetUserByEmail(Client(server).webRequests, "ann+qc@x.org").first_name);
            }
        }

        [Fact]
        public void JobStatusIsReadAndAJobCancelled()
        {
            using (var server = Serve(
                "GET /api/data/v3/jobstatus/q1", "{\"job\":{\"request_id\":\"q1\",\"indexed_count\":7}}",
                "POST /api/data/v3/jobstatus/q1/cancel", "{\"job\":{\"request_id\":\"q1\",\"cancelled\":true}}"))
            {
                var curio = Client(server);
                Assert.Equal(7, curio.GetJobStatus("q1").job.indexed_count);
                Assert.True(curio.CancelJobStatus("q1").job.cancelled);
                Assert.Equal("", server.Requests[1].Body);
            }
        }

        [Fact]
        public void HarvestIsStartedForAnItem()
        {
            using (var server = Serve("POST /api/control/harvest", "{\"request_id\":\"q1\",\"gm_item_id\":\"i1\"}"))
            {
                var re = Client(server).InitiateHarvest(new HarvestData { item_id = "i1", extractors = new List<string> { "ocr" }, priority = 3 });

                Assert.Equal("q1", re.request_id);
                Assert.Equal("ocr", (string)Body(server, 0)["extractors"][0]);
                Assert.Equal(3, (int)Body(server, 0)["priority"]);
            }
        }

        [Fact]
        public void OriginalDownloadUsesItsOwnTokenAndReportsProgressToCompletion()
        {
            byte[] file = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            using (var server = new LocalServer((r, rs) =>
            {
                if (r.Method == "POST" && r.Path == "/api/data/items/i1/download" && r.Authorization == "Bearer tok") return "{\"access_token\":\"dl7\",\"token_type\":\"Bearer\"}";
                if (r.Method == "GET" && r.Path == "/api/data/items/i1/download" && r.Authorization == "Bearer dl7") return file;
                rs.StatusCode = 404;
                return "";
            }))
            {
                string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mov");
                var item = new CurioItemData { _id = "i1", file_size = file.Length, Downloading = true };
                var percents = new List<int>();

                Assert.True(Client(server).DownloadFile(target, item, false, (it, text, percent, size) => percents.Add(percent)));
                for (int i = 0; i < 100 && item.DownloadedState == null; i++) Thread.Sleep(50);

                Assert.True(item.DownloadedState);
                Assert.Equal(target, item.DownloadedLocation);
                Assert.Equal(file, File.ReadAllBytes(target));
                Assert.Equal(100, percents.Last());
                File.Delete(target);
            }
        }

        [Fact]
        public void ProxyDownloadIsCompleteWhenItsStreamEndsThoughTheOriginalIsLarger()
        {
            byte[] proxy = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            using (var server = new LocalServer((r, rs) => r.Path == "/api/files/i1/video_previews/preview.mp4" && r.Authorization == "Bearer tok" ? (object)proxy : null))
            {
                string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".proxy.mp4");
                // file_size is the original's size, not the proxy's.
                var item = new CurioItemData { _id = "i1", file_size = 50000, Downloading = true };

                Assert.True(Client(server).DownloadFile(target, item, true));
                for (int i = 0; i < 100 && item.DownloadedState == null; i++) Thread.Sleep(50);

                Assert.True(item.DownloadedState);
                Assert.Equal(target, item.DownloadedLocation);
                Assert.Equal(proxy, File.ReadAllBytes(target));
                File.Delete(target);
            }
        }

        [Fact]
        public void ThumbnailIsDecodedIntoABitmap()
        {
            byte[] png;
            using (var bmp = new Bitmap(3, 2))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            using (var server = new LocalServer((r, rs) => r.Path == "/api/files/i1/thumbs/t.png" && r.Authorization == "Bearer tok" ? (object)png : null))
            {
                var re = Client(server).GetThumbnails("i1", "thumbs/t.png");

                Assert.Equal(new Size(3, 2), re.Size);
            }
        }

        [Fact]
        public void HttpErrorIsRaisedToListenersAndThrown()
        {
            using (var server = Serve())
            {
                var curio = Client(server);
                HttpStatusCode seen = 0;
                curio.webRequests.ResponseReceivedEvent += (s, e) => seen = e.Response.StatusCode;

                var ex = Assert.Throws<WebException>(() => curio.GetSummary("i1"));

                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, seen);
            }
        }
    }
}
