using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using IrisDB;
using IrisDB.Encryption;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.License;
using IrisWebServerLibrary.UsersManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static IXVELIO.Util.Email;

namespace IrisWebServerLibrary.Tests
{
    [Collection("Server")]
    public class WebServerLibraryTests
    {
        readonly ServerFixture fixture;
        cPostGresDatabase db => fixture.Db;

        public WebServerLibraryTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        static string Unique(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        internal static string NewUser(cPostGresDatabase db, string password)
        {
            string login = Unique("user") + "@example.com";
            int groupID = Convert.ToInt32(db.Groups_GetGroups().Rows[0]["group_id"]);
            db.Users_InsertUser(1, groupID, login, login, password, cPostGresDatabase.AllPrivileges);
            return login;
        }

        /// <summary>The SMTP settings the web side stores for password resets, password encrypted.</summary>
        internal static void StoreSmtpSettings(ServerFixture fixture, int port)
        {
            var smtp = new SMTPSetting { host = "127.0.0.1", port = port, username = "mailer", password = new CredentialsEncryptor().Encrypt("smtp-pw"), sender_email = "iris@example.com", sender_name = "Iris" };
            fixture.SetSystemRow("PasswordReset_SMTPSettings", JsonConvert.SerializeObject(smtp));
        }

        const string NginxConf = @"worker_processes 1;
http {
    upstream php_farm {
        # [[[PHP_CGI_PORT_NOS_START]]]
        server 127.0.0.1:8031;
        server 127.0.0.1:8032;
        server 127.0.0.1:8033;
        server 127.0.0.1:8034;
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
    }
}
";

        [Fact]
        public void ManagerSavesConfigJsonAndUpdateNginxPortNoRewritesNginxConf()
        {
            string baseDir = Path.Combine(fixture.WorkDir, Unique("IrisWebServer"));
            string confPath = Path.Combine(baseDir, "nginx", "conf", "nginx.conf");
            Directory.CreateDirectory(Path.GetDirectoryName(confPath));
            File.WriteAllText(confPath, NginxConf);

            var manager = new Manager();
            manager.LoadConfigurations(baseDir);
            Assert.Equal(confPath, manager.configurations.nginx.confPath);
            // Loading applies the configuration to nginx.conf: the certificate entries are set.
            Assert.Contains("ssl_certificate      \"" + Path.Combine("certs", "cert.crt") + "\";", File.ReadAllText(confPath));
            manager.configurations.php.cgiPorts = new List<int> { 9031, 9032, 9033, 9034 };
            manager.SaveConfigurations();

            Manager.UpdateNginxPortNo(9080, 9443);

            string conf = File.ReadAllText(confPath);
            Assert.Contains("listen       9080;", conf);
            Assert.Contains("listen       9443 ssl;", conf);
            Assert.Contains("server 127.0.0.1:9034;", conf);
            JObject saved = JObject.Parse(File.ReadAllText(Manager.Paths.ConfigurationFile));
            Assert.Equal(baseDir, (string)saved["baseDir"]);
            Assert.Equal(9080, (int)saved["nginx"]["portNo"]);
            Assert.Equal(9443, (int)saved["nginx"]["portNoSSL"]);

            Configurations reloaded = new Manager().LoadConfigurations(Manager.Paths.ConfigurationFile, null);
            Assert.Equal(new[] { 9031, 9032, 9033, 9034 }, reloaded.php.cgiPorts);
            Assert.Equal(9443, reloaded.GetNginxConfPortNoSSL());
        }

        [Fact]
        public void ConnectionManagerSavesLoadsAndTestsCredentials()
        {
            string file = Path.Combine(fixture.WorkDir, Unique("db") + ".json");
            Assert.True(ConnectionManager.SaveCredentials(fixture.Credentials, file));
            Assert.NotEqual(fixture.Credentials.Password, (string)JObject.Parse(File.ReadAllText(file))["Password"]);

            Credentials loaded = ConnectionManager.LoadCredentials(file);
            Assert.Equal(fixture.Credentials.Password, loaded.Password);
            Assert.Equal(fixture.Credentials.Port, loaded.Port);
            Assert.True(ConnectionManager.TestConnection(loaded));

            loaded.Password = "wrong";
            Assert.False(ConnectionManager.TestConnection(loaded));

            // A missing file gives the defaults.
            Credentials defaults = ConnectionManager.LoadCredentials(file + ".missing");
            Assert.Equal(("localhost", 5432, true), (defaults.Host, defaults.Port, defaults.UseSSL));
        }

        [Fact]
        public void ConnectionStringWithoutUseSSLConnectsWithoutTls()
        {
            var credentials = fixture.Credentials.Clone();
            credentials.UseSSL = false;
            using (var con = new Npgsql.NpgsqlConnection(ConnectionManager.GetConnectionString(credentials)))
            {
                con.Open();
                using (var cmd = new Npgsql.NpgsqlCommand("select ssl from pg_stat_ssl where pid = pg_backend_pid()", con))
                {
                    Assert.False((bool)cmd.ExecuteScalar());
                }
            }
        }

        [Fact]
        public void ConnectionManagerRaisesACredentialsFileItCannotWrite()
        {
            string saved = ConnectionManager.Paths.CredentialsFile;
            ConnectionManager.Paths.CredentialsFile = Path.Combine(fixture.WorkDir, Unique("missing"), "db.json");
            try
            {
                Assert.Throws<IOException>(() => ConnectionManager.Instance.SaveCredentials());
            }
            finally
            {
                ConnectionManager.Paths.CredentialsFile = saved;
            }
        }

        [Fact]
        public void ResetSetsANewPasswordAndMailsItThroughTheStoredSmtpSettings()
        {
            using (var smtp = new SmtpListener())
            {
                StoreSmtpSettings(fixture, smtp.Port);
                string login = NewUser(db, "old-pw");

                PasswordReset.PasswordResetResult r = PasswordReset.Reset(login, true);

                Assert.True(r.Success, string.Join("; ", r.ErrMsgs));
                Assert.NotNull(db.Users_GetUserByLogin(login, r.NewPassword));
                Assert.Null(db.Users_GetUserByLogin(login, "old-pw"));
                string mail = smtp.NextMessage();
                Assert.Contains("To: " + login, mail);
                Assert.Contains("Subject: Password Reset", mail);
                Assert.Contains("<b>" + r.NewPassword + "</b>", mail);
                Assert.Equal(("mailer", "smtp-pw"), (smtp.AuthUser, smtp.AuthPassword));

                PasswordReset.PasswordResetResult unknown = PasswordReset.Reset(Unique("nobody") + "@example.com", true);
                Assert.False(unknown.Success);
                Assert.Equal(PasswordReset.PasswordResetResult.eErrorCode.EMAIL_DOES_NOT_EXIST, unknown.ErrorCode);
                Assert.Equal(PasswordReset.PasswordResetResult.eErrorCode.EMAIL_IS_NOT_A_VALID_ADDRESS, PasswordReset.Reset("not-an-address").ErrorCode);
            }
        }

        [Fact]
        public void ResetIsRolledBackWhenTheMailCannotBeSent()
        {
            StoreSmtpSettings(fixture, 1);
            string login = NewUser(db, "kept-pw");

            PasswordReset.PasswordResetResult r = PasswordReset.Reset(login, true);

            Assert.False(r.Success);
            Assert.Equal(PasswordReset.PasswordResetResult.eErrorCode.FAIL_TO_SEND_EMAIL_NOTIFICATION, r.ErrorCode);
            Assert.NotNull(db.Users_GetUserByLogin(login, "kept-pw"));
        }

        [Fact]
        public void ResetAdminPasswordSetsTheAdminsPassword()
        {
            string admin = Unique("admin") + "@example.com";
            db.SetAdmin(admin, "first");

            Assert.True(PasswordReset.ResetAdminPassword("renewed").Success);
            Assert.NotNull(db.Users_GetUserByLogin(admin, "renewed"));
            Assert.Equal(PasswordReset.AdminPasswordResetResult.eErrorCode.PASSWORD_IS_EMPTY, PasswordReset.ResetAdminPassword(" ").ErrorCode);

            // An admin account is not reset through Reset.
            Assert.Equal(PasswordReset.PasswordResetResult.eErrorCode.ACCOUNT_TYPE_IS_NOT_VALID, PasswordReset.Reset(admin, false).ErrorCode);
        }

        [Fact]
        public void ImportStoresTheLicencesOfTheSourceFolderInTheDatabase()
        {
            string source = Path.Combine(fixture.WorkDir, Unique("ForImport"));
            string dest = Path.Combine(fixture.WorkDir, Unique("Imported"));
            Directory.CreateDirectory(source);
            string code = Unique("CODE");
            var licences = new List<LicenceActivationCodeRelationship> { new LicenceActivationCodeRelationship { ActivationCode = code, License = "licence-text" } };
            bool asked = false;

            ImportLicense.ImportLicenseResult r = ImportLicense.Import(source, dest, "server-1", licences, (list, existing, toDelete) => { asked = existing != null; });

            Assert.True(r.Success, string.Join("; ", r.ErrMsgs));
            Assert.True(asked);
            Assert.True(Directory.Exists(dest));
            Assert.True(db.Domain_DomainCodeExists(code));
            Assert.Equal("licence-text", db.Domain_GetDomainLicenseDetails(code).Rows[0]["license"]);

            ImportLicense.ImportLicenseResult missing = ImportLicense.Import(source + "-missing", dest, "server-1", licences, (list, existing, toDelete) => { });
            Assert.Equal(ImportLicense.ImportLicenseResult.eErrorCode.SOURCE_DIR_NOT_EXISTS, missing.ErrorCode);
        }

        [Fact]
        public void GetLogsReturnsTheEntriesOfThePeriod()
        {
            string text = Unique("log");
            DateTime start = DateTime.Now.AddMinutes(-1);
            db.LogUser("tester", cPostGresDatabase.LogLevel.WARNING, text, "1.0", "IrisWebServerLibrary.Tests");

            Logs.Logs.GetLogsResult r = Logs.Logs.GetLogs(start, DateTime.Now.AddMinutes(1));

            Assert.True(r.Success, string.Join("; ", r.ErrMsgs));
            Logs.Logs.LogEntry entry = r.logs.Single(l => l.logText == text);
            Assert.Equal(("tester", "WARNING"), (entry.user, entry.logLevel.Trim()));
            Assert.DoesNotContain(Logs.Logs.GetLogs(start.AddDays(-2), start.AddDays(-1)).logs, l => l.logText == text);
        }

        [Fact]
        public void CurioApiSettingsAreReadFromTheDatabase()
        {
            fixture.SetSystemRow("curioAPI", null);
            Assert.False(Curio.APISettings.GetAPISettingsFromDatabase(db).is_enabled);

            string stored = JsonConvert.SerializeObject(new Curio.APISettings { APIkey = "api-token", URI = "http://127.0.0.1:9", is_enabled = true });
            Assert.DoesNotContain("api-token", stored);
            fixture.SetSystemRow("curioAPI", stored);

            Curio.APISettings read = Curio.APISettings.GetAPISettingsFromDatabase(db);
            Assert.Equal(("api-token", "http://127.0.0.1:9", true, false), (read.APIkey, read.URI, read.is_enabled, read.is_proxy_enabled));
            Assert.Null(Curio.APISettings.GetAPISettingsFromDatabase(null));
        }
    }
}
