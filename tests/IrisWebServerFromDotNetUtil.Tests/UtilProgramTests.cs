/*
 * Runs the utility's command-line options as separate mono processes and checks what each one
 * prints. The shared server fixture supplies the working folder, the database and a way to set
 * system rows. Run starts the tool, waits for it and returns its exit code with the printed output
 * minus Mono's warning line. B64 encodes payloads, and Unique gives names that don't collide
 * between runs on the same database. Tests that need mail start an SMTP listener, store its port
 * in a system settings row before running the option, and then read the message the tool sent from
 * that listener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using IrisDB;
using IrisDB.Encryption;
using IrisLicenseGenerator;
using IrisWebServerLibrary;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static IXVELIO.Util.Email;

namespace IrisWebServerFromDotNetUtil.Tests
{
    /// <summary>
    /// IrisWebServerFromDotNetUtil.exe started with mono from this output folder, in the
    /// fixture's folder (its public folder, with db.json and config.json, lies under it), each
    /// payload sent Base64 as the web server sends it.
    /// </summary>
    [Collection("Server")]
    public partial class UtilProgramTests
    {
        /// <summary>
        /// The fixture is shared through the Server collection, so these tests use one fixture and,
        /// as xUnit does for a collection, don't run in parallel with the other tests in it.
        /// </summary>
        readonly ServerFixture fixture;

        public UtilProgramTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A string is encoded as its own UTF-8 bytes, and anything else is JSON-serialized first.
        /// So B64("null") sends the JSON literal null, and B64(path) sends the bare path, not a
        /// quoted JSON string.
        /// </summary>
        static string B64(object o) => Convert.ToBase64String(Encoding.UTF8.GetBytes(o as string ?? JsonConvert.SerializeObject(o)));

        /// <summary>
        /// Appends a dash and the first 8 hex digits of a new GUID, so licence codes, logins and
        /// files differ from those of earlier runs.
        /// </summary>
        static string Unique(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        (int code, string output) Run(params string[] args)
        {
            // The tool is expected next to the test assembly, in the same output folder.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(UtilProgramTests).Assembly.Location), "IrisWebServerFromDotNetUtil.exe");
            // Each argument is wrapped in double quotes so that paths with spaces stay one
            // argument.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = fixture.WorkDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process p = Process.Start(psi))
            {
                // Standard error is read asynchronously and discarded while standard output is
                // read to the end, so the tool can't stall on a full error pipe.
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                string output = p.StandardOutput.ReadToEnd();
                // Waits up to 120000 ms (two minutes) and fails the test if the tool is still
                // running.
                Assert.True(p.WaitForExit(120000));
                // Mono's line about IXVELIO's WPF ThemeInfo attribute (see README) comes first.
                return (p.ExitCode, string.Join("\n", output.Split('\n').Where(l => !l.StartsWith("Can't find custom attr constructor"))).Trim());
            }
        }

        [Fact]
        public void FtpAndActiveDirectorySettingsEncodeAndDecodeBack()
        {
            var ftp = new { ip_address = "127.0.0.1", port_no = 2121, username = "ftp-user", password = "ftp-pw", use_ssl = true };
            string encoded = Run("--FTPSettings_Encode", B64(ftp)).output;
            // The encoded form must not hold the password in clear. The decoded object's JSON text
            // is then compared with the original's, so names, values and their order must all come
            // back the same.
            Assert.DoesNotContain("ftp-pw", encoded);
            JObject decoded = JObject.Parse(Run("--FTPSettings_Decode", B64(new { strValue = encoded })).output);
            Assert.Equal(JObject.FromObject(ftp).ToString(), decoded.ToString());

            var ad = new { host = "127.0.0.1", port_no = 636, use_ssl = true };
            string adEncoded = Run("--ActiveDirectorySettings_Encode", B64(ad)).output;
            JObject adDecoded = JObject.Parse(Run("--ActiveDirectorySettings_Decode", B64(new { strValue = adEncoded })).output);
            Assert.Equal(JObject.FromObject(ad).ToString(), adDecoded.ToString());

            // Something that does not decrypt gives null.
            Assert.Equal("null", Run("--FTPSettings_Decode", B64(new { strValue = "not settings" })).output);
        }

        [Fact]
        public void LicenceFilesAndStringsAreParsed()
        {
            DateTime today = DateTime.UtcNow.Date;
            string code = Unique("CODE");
            string licence = LicenseGenerator.GenerateDomainLicense(today, today.AddDays(30), 5, code, "9", "IRIS", "AD", new ExtendedLicenseOptions { ServerID = "SERVER-A" });
            string deactivation = LicenseGenerator.GenerateDeactivationString("someone@example.com", code);
            string file = Path.Combine(fixture.WorkDir, Unique("licences") + ".lic");
            // The file holds the licence, a blank line and a deactivation string, each on its own
            // line.
            File.WriteAllText(file, licence + Environment.NewLine + Environment.NewLine + deactivation + Environment.NewLine);

            // Only the first argument is Base64; the second, a path that doesn't exist, is passed
            // as it stands. The output has one entry per file, and the missing file's entry has
            // LicenseData null.
            JArray files = JArray.Parse(Run("--LicenseFiles_GetValidEntries", B64(file), file + ".missing").output);
            Assert.Equal(code, (string)files[0]["LicenseData"]["Licenses"].Single()["ActivationCode"]);
            Assert.Equal(5, (int)files[0]["LicenseData"]["Licenses"][0]["LicenseActualData"]["NoOfUsers"]);
            // Read from a file, the deactivation string is reported under DeactivateEmails with
            // its email and activation code.
            Assert.Equal(("someone@example.com", code), ((string)files[0]["LicenseData"]["DeactivateEmails"].Single()["Email"], (string)files[0]["LicenseData"]["DeactivateEmails"][0]["ActivationCode"]));
            Assert.Equal(JTokenType.Null, files[1]["LicenseData"].Type);

            JArray strings = JArray.Parse(Run("--LicenseStrings_Parse", B64(licence), deactivation).output);
            Assert.Equal(code, (string)strings.Single(s => (string)s["LicenseString"] == licence)["LicenseData"]["ActivationCode"]);
            // Parsed as a lone string, the deactivation string gets LicenseData null.
            Assert.Equal(JTokenType.Null, strings.Single(s => (string)s["LicenseString"] == deactivation)["LicenseData"].Type);

            // With an output file the result goes there and nothing is printed.
            string output = file + ".json";
            // The input here is the licence file itself, given by its plain path.
            var run = Run("--LicenseStrings_Parse_InputFile", file, "--LicenseStrings_Parse_OutputFile", output);
            Assert.Equal("", run.output);
            Assert.Equal(code, (string)JArray.Parse(File.ReadAllText(output)).Single(s => (string)s["LicenseString"] == licence)["LicenseData"]["ActivationCode"]);
        }

        [Fact]
        public void LicenceFilesAndStringsKeepTheGoodEntryBesideABadOne()
        {
            string code = Unique("CODE");
            string licence = LicenseGenerator.GenerateDomainLicense(DateTime.UtcNow.Date, DateTime.UtcNow.Date.AddDays(30), 5, code, "9", "IRIS", "AD", new ExtendedLicenseOptions { ServerID = "SERVER-A" });
            string file = Path.Combine(fixture.WorkDir, Unique("licences") + ".lic");
            // The bad line comes first, so the good licence after it must still be read.
            File.WriteAllText(file, "not a licence" + Environment.NewLine + licence + Environment.NewLine);

            JArray files = JArray.Parse(Run("--LicenseFiles_GetValidEntries", B64(file)).output);
            // There is one entry for the one file, and it holds only the good licence.
            Assert.Equal(code, (string)files.Single()["LicenseData"]["Licenses"].Single()["ActivationCode"]);

            JArray strings = JArray.Parse(Run("--LicenseStrings_Parse", B64(licence), "not a licence").output);
            Assert.Equal(code, (string)strings.Single(s => (string)s["LicenseString"] == licence)["LicenseData"]["ActivationCode"]);
            Assert.Equal(JTokenType.Null, strings.Single(s => (string)s["LicenseString"] == "not a licence")["LicenseData"].Type);
        }

        [Fact]
        public void ServerIDAndPublicProductDirArePrinted()
        {
            string id = Run("--GetServerID").output;
            // The ID is four groups of four uppercase hex digits joined by dashes, and a second
            // run prints the same ID.
            Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){3}$", id);
            Assert.Equal(id, Run("--GetServerID").output);

            string dir = Run("--GetPublicProductDir").output;
            Assert.EndsWith("Iris Server", dir);
            // The printed folder must exist when resolved against the tool's working folder.
            Assert.True(Directory.Exists(Path.Combine(fixture.WorkDir, dir)));
        }

        [Fact]
        public void TrialLicenceKeyIsRefusedWithoutTheAccessKey()
        {
            JObject refused = JObject.Parse(Run("--GenerateTrialLicenseKey", B64(new { login = "someone@example.com", version = "9.2", access_key = "not-the-access-key" })).output);
            Assert.False((bool)refused["Success"]);
            // ErrorCode 2: NO_RIGHT_TO_GENERATE_LICENSE; 1: NO_VALID_PARAMS.
            Assert.Equal(2, (int)refused["ErrorCode"]);
            Assert.Equal(JTokenType.Null, refused["LicenseKey"].Type);

            // A payload that isn't Base64 JSON gets ErrorCode 1.
            Assert.Equal(1, (int)JObject.Parse(Run("--GenerateTrialLicenseKey", "no json").output)["ErrorCode"]);
        }

        /// <summary>
        /// The SMTP password is stored encrypted with CredentialsEncryptor, and the other fields
        /// direct the mail to the listener on the given port.
        /// </summary>
        static SMTPSetting Smtp(int port) => new SMTPSetting { host = "127.0.0.1", port = port, username = "mailer", password = new CredentialsEncryptor().Encrypt("smtp-pw"), sender_email = "iris@example.com", sender_name = "Iris" };

        /// <summary>
        /// Inserts a user in the first group with all privileges and returns its login, which is
        /// unique per call. The password given is the one later sign-ins must use.
        /// </summary>
        string NewUser(string password)
        {
            int groupID = Convert.ToInt32(fixture.Db.Groups_GetGroups().Rows[0]["group_id"]);
            string login = Unique("user") + "@example.com";
            fixture.Db.Users_InsertUser(1, groupID, login, login, password, cPostGresDatabase.AllPrivileges);
            return login;
        }

        [Fact]
        public void IrisAuthenticateWithTheParamsThemselvesReachesTheSignIn()
        {
            string login = NewUser("right-pw");
            // Under Mono printing the result crashes (IrisUser's WPF types), so the log tells the sign-in's answer.
            Run("--Iris_Authenticate", B64(new { username = login, password = new CredentialsEncryptor().Encrypt("wrong-pw") }));

            // Logs are read from logs/Authentication under the public folder the tool itself
            // reports. Only text after this login's first "Trying to authenticate" line is
            // searched, and the unique login makes that line this run's.
            string logs = Path.Combine(fixture.WorkDir, Run("--GetPublicProductDir").output, "logs", "Authentication");
            string log = string.Join("\n", Directory.GetFiles(logs, "*.log").Select(File.ReadAllText));
            Assert.Contains("Login result code: USER_DOES_NOT_EXIST", log.Substring(log.IndexOf("Trying to authenticate " + login)));
        }

        [Fact]
        public void PasswordResetSetsANewPasswordAndNeedsTheMailOnlyWhenAsked()
        {
            using (var smtp = new SmtpListener())
            {
                SMTPSetting settings = Smtp(smtp.Port);
                // The tool reads its mail settings from this system row, so the row must be set
                // before the run.
                fixture.SetSystemRow("PasswordReset_SMTPSettings", JsonConvert.SerializeObject(settings));
                string login = NewUser("old-pw");

                JObject mailed = JObject.Parse(Run("--PasswordResetForUserEmailRequireEmailNotification", B64(login)).output);
                Assert.True((bool)mailed["Success"], mailed.ToString());
                // The new password appears in bold in the mail the listener received.
                // Users_GetUserByLogin finding the user with that password shows it was stored.
                Assert.Contains("<b>" + (string)mailed["NewPassword"] + "</b>", smtp.NextMessage());
                Assert.NotNull(fixture.Db.Users_GetUserByLogin(login, (string)mailed["NewPassword"]));

                // Without the requirement a mail that cannot be sent does not stop the reset.
                settings.port = 1;
                // With the port set to 1 the mail can't be sent. The plain reset still succeeds
                // and reports the failed send, while the variant that requires the mail now fails.
                fixture.SetSystemRow("PasswordReset_SMTPSettings", JsonConvert.SerializeObject(settings));
                JObject silent = JObject.Parse(Run("--PasswordResetForUserEmail", B64(login)).output);
                Assert.True((bool)silent["Success"], silent.ToString());
                Assert.False((bool)silent["NotificationEmailSentResult"]["Success"]);
                Assert.NotNull(fixture.Db.Users_GetUserByLogin(login, (string)silent["NewPassword"]));
                Assert.False((bool)JObject.Parse(Run("--PasswordResetForUserEmailRequireEmailNotification", B64(login)).output)["Success"]);
                // A login that doesn't exist fails the reset.
                Assert.False((bool)JObject.Parse(Run("--PasswordResetForUserEmail", B64(Unique("nobody") + "@example.com")).output)["Success"]);
            }
        }

        [Fact]
        public void TwoFactorCodeIsMailedToTheUserAndVerified()
        {
            using (var smtp = new SmtpListener())
            {
                // Enables MFA with its mail sent through the local listener.
                fixture.SetSystemRow("MultiFactorAuthentication_Settings", JsonConvert.SerializeObject(new { is_enabled = true, smtp_settings = Smtp(smtp.Port) }));
                string login = NewUser("pw");
                int userID = Convert.ToInt32(fixture.Db.Users_GetUserByLogin(login, "pw")["user_id"]);

                JObject generated = JObject.Parse(Run("--GenerateTwoFactorAuthData", B64(new { userID })).output);
                Assert.True((bool)generated["success"], generated.ToString());
                // The OTP isn't printed, so it is taken from the mail as the six digits after
                // "Please enter the OTP".
                Assert.Equal(JTokenType.Null, generated["mfaData"]["otp"].Type);
                string mail = smtp.NextMessage();
                Assert.Contains("To: " + login, mail);
                string otp = System.Text.RegularExpressions.Regex.Match(mail, @"Please enter the OTP (\d{6})").Groups[1].Value;

                var mfa = new { secretKey = (string)generated["mfaData"]["secretKey"], otp };
                Assert.True((bool)JObject.Parse(Run("--VerifyTwoFactorAuthData", B64(new { mfa })).output)["success"]);
                // Adds one and wraps within six digits, so the wrong code always differs and keeps
                // the format: 123456 gives 123457, and 999999 gives 000000.
                string wrong = ((int.Parse(otp) + 1) % 1000000).ToString("D6");
                JObject refused = JObject.Parse(Run("--VerifyTwoFactorAuthData", B64(new { mfa = new { mfa.secretKey, otp = wrong } })).output);
                Assert.Equal(2, (int)refused["errorCode"]); // OTP_NOT_VERIFIED

                // Once MFA is switched off in the row, generating data is refused with errorCode
                // 3.
                fixture.SetSystemRow("MultiFactorAuthentication_Settings", JsonConvert.SerializeObject(new { is_enabled = false }));
                Assert.Equal(3, (int)JObject.Parse(Run("--GenerateTwoFactorAuthData", B64(new { userID })).output)["errorCode"]); // MFA_IS_NOT_ENABLED
            }
        }

        [Fact]
        public void ClientAppServerSettingsAreEncryptedForTheClient()
        {
            var settings = new IrisServer.ServerSettingsHelper.ServerSettings { IPAddress = "127.0.0.1", Port = 8020, User = "client", Password = "client-pw" };
            // The tool encrypts and the test decrypts in-process with DecryptServerSettings, so
            // both must use the same scheme, and every field must survive the round trip.
            string encrypted = Run("--GenerateClientAppServerSettingsEncryptedStr", B64(settings)).output;
            Assert.DoesNotContain("client-pw", encrypted);
            IrisServer.ServerSettingsHelper.ServerSettings back = IrisServer.ServerSettingsHelper.DecryptServerSettings(encrypted);
            Assert.Equal(("127.0.0.1", 8020, "client", "client-pw"), (back.IPAddress, back.Port, back.User, back.Password));
        }

        /// <summary>
        /// Each region the tool may rewrite lies between a # [[[NAME_START]]] and # [[[NAME_END]]]
        /// marker pair. The tests check the text the tool leaves between them.
        /// </summary>
        const string NginxConf = @"worker_processes 1;
http {
    upstream php_farm {
        # [[[PHP_CGI_PORT_NOS_START]]]
        server 127.0.0.1:8031;
        # [[[PHP_CGI_PORT_NOS_END]]]
    }
    server {
        # [[[SERVER_PORT_NO_START]]]
        listen       8020;
        # [[[SERVER_PORT_NO_END]]]
    }
    server {
        # [[[SERVER_HTTPS_PORT_NO_START]]]
        listen       8021 ssl;
        # [[[SERVER_HTTPS_PORT_NO_END]]]
        # [[[SSL_CERT_START]]]
        ssl_certificate      old.crt;
        # [[[SSL_CERT_END]]]
        # [[[SSL_CERT_KEY_START]]]
        ssl_certificate_key  old.key;
        # [[[SSL_CERT_KEY_END]]]
        location /curio/ {
            # [[[PROXY_SERVER_RESOLVER_START]]]
            resolver 127.0.0.1;
            # [[[PROXY_SERVER_RESOLVER_END]]]
            # [[[PROXY_SERVER_DISABLE_START]]]
            return 404;
            # [[[PROXY_SERVER_DISABLE_END]]]
            # [[[PROXY_SERVER_PROXY_PASS_START]]]
            set $proxy_server https://old.example.com;
            # [[[PROXY_SERVER_PROXY_PASS_END]]]
        }
    }
}
";

        [Fact]
        public void NginxCurioSettingsAndPortNumbersAreWrittenAndRead()
        {
            string baseDir = Path.Combine(fixture.WorkDir, Unique("IrisWebServer"));
            string confPath = Path.Combine(baseDir, "nginx", "conf", "nginx.conf");
            Directory.CreateDirectory(Path.GetDirectoryName(confPath));
            File.WriteAllText(confPath, NginxConf);
            // The web server's setup saves config.json (base folder, PHP ports) in the public folder.
            var manager = new Manager();
            manager.LoadConfigurations(baseDir);
            manager.configurations.php.cgiPorts = new List<int> { 8031 };
            // This config.json must be saved before the options run, and its PHP port matches the
            // template's upstream entry. UpdateNginxPortNo and GetNginxPortNo are given no folder,
            // so they rely on the base folder saved here.
            manager.SaveConfigurations();

            JObject curio = JObject.Parse(Run("--CurioAPISettingsUpdateToNginx", B64(new { IrisWebServerBaseDir = baseDir, CurioAPISettings = new { URI = "http://127.0.0.1:9999/api/", is_enabled = true, is_proxy_enabled = true } })).output);
            Assert.True((bool)curio["Success"], (string)curio["ErrorMsg"]);
            string conf = File.ReadAllText(confPath);
            // The URI's trailing slash is dropped in the proxy_server line, and with the proxy
            // enabled the return 404 line is commented out.
            Assert.Contains("set $proxy_server http://127.0.0.1:9999/api;", conf);
            Assert.Contains("#return 404;", conf);

            var update = Run("--UpdateNginxPortNo", B64(new { portNo = 9080, portNoSSL = 9443 }));
            Assert.Equal(0, update.code);
            Assert.True((bool)JObject.Parse(update.output)["Success"]);
            Assert.Contains("listen       9443 ssl;", File.ReadAllText(confPath));
            // GetNginxPortNo prints both ports quoted and separated by a space, with exit code 0.
            Assert.Equal((0, "\"9080\" \"9443\""), Run("--GetNginxPortNo"));

            // No parameters: the result says so and the exit code is 1.
            var failed = Run("--UpdateNginxPortNo", B64("null"));
            // B64("null") sends the JSON literal null, so the option gets no parameters.
            Assert.Equal(1, failed.code);
            Assert.False((bool)JObject.Parse(failed.output)["Success"]);
        }

        [Fact]
        public void DatabaseConnectionSettingsAreSavedForTheWebServer()
        {
            Credentials c = fixture.Credentials;
            // A password made only of a space counts as missing.
            JObject missing = JObject.Parse(Run("--UpdateDatabaseConnectionSettings", B64(new { host = c.Host, port = c.Port, username = c.UserName, password = " " })).output);
            Assert.Equal("Please provide database connection password", (string)missing["ErrMsg"]);

            // The host padded with spaces must be saved trimmed, since the loaded host must equal
            // the fixture's. UseSSL comes back true although it wasn't sent.
            JObject saved = JObject.Parse(Run("--UpdateDatabaseConnectionSettings", B64(new { host = " " + c.Host + " ", port = c.Port, username = c.UserName, password = c.Password })).output);
            Assert.True((bool)saved["Success"], (string)saved["ErrMsg"]);
            // The credentials are read back in-process from ConnectionManager's credentials file
            // path and then used for a live connection test.
            Credentials loaded = ConnectionManager.LoadCredentials(ConnectionManager.Paths.CredentialsFile);
            Assert.Equal((c.Host, c.Port, c.UserName, c.Password, true), (loaded.Host, loaded.Port, loaded.UserName, loaded.Password, loaded.UseSSL));
            Assert.True(ConnectionManager.TestConnection(loaded));
        }
    }
}
