/*
 * Runs the utility's options whose input must be set up first: licences and a signed-in user
 * written to the shared database, a zip holding a QC report configuration, and an annotations
 * parameter file with its project data. Each test prepares that input, runs one option through
 * Json, which parses the tool's printed output, and checks the returned fields or the file the
 * tool writes. The licence test removes its licences from the database again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IrisDB;
using IrisLicenseGenerator;
using IrisWebServerLibrary.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace IrisWebServerFromDotNetUtil.Tests
{
    /// <summary>
    /// Options of IrisWebServerFromDotNetUtil.exe run with mono on input the test makes (a
    /// licence in the database, a QC report configuration zip, an annotations parameter file), the
    /// rest of UtilProgramTests.
    /// </summary>
    public partial class UtilProgramTests
    {
        /// <summary>
        /// Run's exit code is ignored here, and the printed output must be one JSON object or
        /// JObject.Parse throws.
        /// </summary>
        JObject Json(string option, string payload) => JObject.Parse(Run(option, payload).output);

        [Fact]
        public void LicenceUsageCountsTheSeatsInUseOfTheCustomerOnThisServer()
        {
            string server = Unique("SERVER"), customer = Unique("CUST"), other = Unique("CUST");
            DateTime today = DateTime.UtcNow.Date;
            // Each licence is valid from yesterday until thirty days ahead with five seats, so it
            // is current whatever the time of day. Both licences are bound to the same server ID.
            string Licence(string code, string serverID) => LicenseGenerator.GenerateDomainLicense(today.AddDays(-1), today.AddDays(30), 5, code, "9", "IRIS", "AD", new ExtendedLicenseOptions { ServerID = serverID });
            var licences = new List<LicenceActivationCodeRelationship>
            {
                new LicenceActivationCodeRelationship { ActivationCode = customer, License = Licence(customer, server) },
                new LicenceActivationCodeRelationship { ActivationCode = other, License = Licence(other, server) },
            };
            fixture.Db.LicenseImporter_UpdateLicenses(licences, (l, dt, delete) => { });
            try
            {
                // One user of the customer signed in to IRIS 9 (heartbeat now).
                int groupID = Convert.ToInt32(fixture.Db.Groups_GetGroups().Rows[0]["group_id"]);
                string login = Unique("user") + "@example.com";
                fixture.Db.Users_InsertUser(1, groupID, login, login, "pw", cPostGresDatabase.AllPrivileges);
                int userID = Convert.ToInt32(fixture.Db.Users_GetUserByLogin(login, "pw")["user_id"]);
                fixture.Db.Users_UpdateLoggedInUserCustomerID(userID, customer, "IRIS");
                // The heartbeat is written as the current time in month-day-year form, with app
                // version 9 matching the licence's version.
                fixture.Db.Users_UpdateLoggedInStatus(userID, true, DateTime.UtcNow.ToString("MM-dd-yyyy HH:mm:ss"), 9, "IRIS");

                JObject stats = Json("--GetLicensesUsageStats", B64(new { server_id = server, customer_id = customer }));
                Assert.True((bool)stats["Success"], stats.ToString());
                JToken group = ((JArray)stats["Stats"]["licenses"]).Single();
                Assert.Equal(customer, (string)group["customer_id"]);
                JToken app = ((JArray)group["apps"]).Single();
                // Only the customer's own group comes back, even though the other customer's
                // licence is on the same server. One signed-in user out of five seats leaves 4
                // remaining.
                Assert.Equal(("IRIS", server, "9", 5, 4), ((string)app["app_id"], (string)app["server_id"], (string)app["license_version"], (int)app["no_of_seats"], (int)app["seats_remaining"]));

                // Another server's view holds none of these licences.
                Assert.Empty((JArray)Json("--GetLicensesUsageStats", B64(new { server_id = Unique("SERVER"), customer_id = customer }))["Stats"]["licenses"]);
                // Without customer_id the option fails with ErrorCode 1 and exactly that one
                // message.
                JObject missing = Json("--GetLicensesUsageStats", B64(new { server_id = server }));
                Assert.Equal((1, "Please specify customer id"), ((int)missing["ErrorCode"], (string)missing["ErrorMsgs"].Single())); // NO_VALID_PARAMS
            }
            finally
            {
                // The cleanup opens its own connection from the PG environment settings, over SSL
                // and without pooling, so disposing really closes it. The string array parameter
                // lets one statement delete both licences through any().
                var b = new NpgsqlConnectionStringBuilder { Host = ServerFixture.Get("PGHOST"), Port = int.Parse(ServerFixture.Get("PGPORT")), Username = ServerFixture.Get("PGUSER"), Password = ServerFixture.Get("PGPASSWORD"), Database = cPostGresDatabase.DBName, SslMode = SslMode.Require, Pooling = false };
                using (var con = new NpgsqlConnection(b.ConnectionString))
                using (var cmd = new NpgsqlCommand("delete from domainlicenses where domain_code = any(@codes)", con))
                {
                    con.Open();
                    cmd.Parameters.AddWithValue("@codes", new[] { customer, other });
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void QCReportConfigZipIsExtractedAndItsEntriesChecked()
        {
            string dir = Path.Combine(fixture.WorkDir, Unique("qcconfig"));
            Directory.CreateDirectory(dir);
            // config.json names one report entry whose XSLT file is csv.xslt beside it, and the
            // first archive holds a csv.xslt that is not a stylesheet.
            File.WriteAllText(Path.Combine(dir, "config.json"), JsonConvert.SerializeObject(new { ReportEntries = new[] { new { ID = "csv", ReportName = "CSV", Extension = ".csv", XSLT_FilePath = "csv.xslt", ReportDefaultFileName = "report" } } }));
            File.WriteAllText(Path.Combine(dir, "csv.xslt"), "not a stylesheet");
            string zip = dir + ".zip";
            using (var z = new Ionic.Zip.ZipFile())
            {
                z.AddDirectory(dir);
                z.Save(zip);
            }

            // B64 passes a string through as its UTF-8 bytes, so the option receives the bare zip
            // path. The message is checked with EndsWith because only its ending, naming entry
            // index 0, is fixed.
            JObject invalid = Json("--ValidateQCReportConfigZipFile", B64(zip));
            Assert.False((bool)invalid["Success"]);
            Assert.EndsWith("Report Entry 0 : XSLT file is not valid", (string)invalid["ErrorMsg"]);

            // The stylesheet and the old archive are removed and the folder is zipped again, so
            // the second run finds the entry's XSLT file missing rather than invalid.
            File.Delete(Path.Combine(dir, "csv.xslt"));
            File.Delete(zip);
            using (var z = new Ionic.Zip.ZipFile())
            {
                z.AddDirectory(dir);
                z.Save(zip);
            }
            Assert.EndsWith("Report Entry 0 : XSLT file does not exist.", (string)Json("--ValidateQCReportConfigZipFile", B64(zip))["ErrorMsg"]);
        }

        [Fact]
        public void AnnotationPositionsAreWorkedOutFromFrameTimecodeOrTime()
        {
            // 25 fps, non-drop frame; the second timecode track starts at 01:00:00:00.
            var project = new { GeneralInfo = new { drop_frame = 1 }, VideoInfo = new { Videos = new[] { new { frame_rate = 25.0 } } }, TimecodeInfo = new { TimecodeTracks = new[] { new { start = "00:00:00:00" }, new { start = "01:00:00:00" } } } };
            // The parameter file sits beside the output path. The tool reads it and writes its
            // result to outputFilePath.
            string output = Path.Combine(fixture.WorkDir, Unique("positions") + ".json"), input = output + ".in";
            // projectDataJson is the project serialized to a string nested inside the parameter
            // JSON, not a nested object.
            File.WriteAllText(input, JsonConvert.SerializeObject(new
            {
                annotations = new object[] { new { id = 1, timecode = "01:00:10:00", timecode_end = "01:00:20:00" }, new { id = 2, frame_number = 50 }, new { id = 3, time = "00:00:04.000", time_end = "00:00:06.000" } },
                projectDataJson = JsonConvert.SerializeObject(project),
                outputFilePath = output,
            }));

            JObject printed = Json("--GetAnnotationsAllPositionInfo", B64(input));
            Assert.True((bool)printed["Success"], printed.ToString());
            Assert.Equal(JValue.CreateNull(), printed["Annotations"]); // only the output file holds them
            // Traced at 25 fps: annotation 1's timecodes are 10 s and 20 s after the second
            // track's 01:00:00:00 start, giving frames 250 and 500. Annotation 2's single frame 50
            // is both its start and end. Annotation 3's 4 s and 6 s give frames 100 and 150.
            JObject written = JObject.Parse(File.ReadAllText(output));
            // (start frame, end frame, position_reference_type: FRAME 0, TIME 1, TIMECODE 2)
            Assert.Equal(new[] { (250L, 500L, 2), (50L, 50L, 0), (100L, 150L, 1) }, written["Annotations"].Select(a => ((long)a["frame_number"], (long)a["frame_number_end"], (int)a["position_reference_type"])));

            // With one timecode track, timecodes count from 00:00:00:00.
            var oneTrack = new { project.GeneralInfo, project.VideoInfo, TimecodeInfo = new { TimecodeTracks = new[] { new { start = "00:00:00:00" } } } };
            // With only a track starting at 00:00:00:00, 00:00:10:00 is 10 s, so 10 × 25 gives
            // frame 250 again.
            File.WriteAllText(input, JsonConvert.SerializeObject(new { annotations = new object[] { new { id = 1, timecode = "00:00:10:00" } }, projectDataJson = JsonConvert.SerializeObject(oneTrack), outputFilePath = output }));
            Assert.True((bool)Json("--GetAnnotationsAllPositionInfo", B64(input))["Success"]);
            Assert.Equal(250L, (long)JObject.Parse(File.ReadAllText(output))["Annotations"][0]["frame_number"]);
        }
    }
}
