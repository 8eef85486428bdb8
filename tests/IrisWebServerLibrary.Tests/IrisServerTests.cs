using System;
using System.IO;
using IrisServer;
using Xunit;

namespace IrisWebServerLibrary.Tests
{
    /// <summary>010's settings files and strings (they sit under the fixture's folder).</summary>
    [Collection("Server")]
    public class IrisServerTests
    {
        public IrisServerTests(ServerFixture fixture)
        {
        }

        [Fact]
        public void DBSettingsWritesDbJsonWithThePasswordEncryptedAndReadsItBack()
        {
            new DBSettings("127.0.0.1", "55432", "iris", "s3cret-pw").WriteSettings();

            string file = Path.Combine(IrisServer.Config.Paths.PRODUCT_PUBLIC_BASE, "db.json");
            string json = File.ReadAllText(file);
            Assert.Contains("\"Username\":\"iris\"", json);
            Assert.DoesNotContain("s3cret-pw", json);

            DBSettings read = DBSettings.ReadSettings();
            Assert.Equal("127.0.0.1", read.IPAddress);
            Assert.Equal("55432", read.Port);
            Assert.Equal("s3cret-pw", read.Password);

            // A file that cannot be read gives the setup defaults.
            File.WriteAllText(file, "not json");
            Assert.Equal("LocalHost", DBSettings.ReadSettings().IPAddress);
        }

        [Fact]
        public void EmailSettingsAreWrittenAndReadBack()
        {
            new EmailSettings("qc@example.com", "QC", "mailer", "pw", "127.0.0.1", 2525, EmailSettings.eEncryption.TLS).WriteSettings();

            EmailSettings read = EmailSettings.ReadSettings();
            Assert.Equal("qc@example.com", read.FromAddress);
            Assert.Equal("127.0.0.1", read.SMTP);
            Assert.Equal(2525, read.Port);
            Assert.Equal(EmailSettings.eEncryption.TLS, read.Encryption);
        }

        [Fact]
        public void EmailSettingsWritesThePasswordEncryptedAndStillReadsAPlainOne()
        {
            new EmailSettings("qc@example.com", "QC", "mailer", "mail-pw", "127.0.0.1", 2525, EmailSettings.eEncryption.TLS).WriteSettings();
            Assert.DoesNotContain("mail-pw", File.ReadAllText(EmailSettings.sEmailSettingsFilename));
            Assert.Equal("mail-pw", EmailSettings.ReadSettings().Password);

            // A file saved before the password was encrypted.
            File.WriteAllText(EmailSettings.sEmailSettingsFilename, "{\"Username\":\"mailer\",\"Password\":\"old-pw\",\"Port\":25}");
            Assert.Equal("old-pw", EmailSettings.ReadSettings().Password);
        }

        [Fact]
        public void FtpSettingsAreEncryptedAndDecrypted()
        {
            string encrypted = FTPSettings.EncryptFTPSettings("ftp.example.com", "21", "ftpuser", "ftp-pw", true);
            Assert.DoesNotContain("ftp-pw", encrypted);
            Assert.EndsWith(Environment.NewLine + "1", encrypted);

            string url = null, user = null, pw = null;
            int port = 0;
            bool ssl = false;
            Assert.True(FTPSettings.DecryptFTPSettings(encrypted, ref url, ref port, ref user, ref pw, ref ssl));
            Assert.Equal(("ftp.example.com", 21, "ftpuser", "ftp-pw", true), (url, port, user, pw, ssl));

            // Another line count or a value that does not decrypt is refused.
            Assert.False(FTPSettings.DecryptFTPSettings(encrypted + Environment.NewLine, ref url, ref port, ref user, ref pw, ref ssl));
            Assert.False(FTPSettings.DecryptFTPSettings(string.Join(Environment.NewLine, "a", "b", "c", "d", "1"), ref url, ref port, ref user, ref pw, ref ssl));
        }

        [Fact]
        public void ActiveDirectorySettingsAreEncryptedAndDecrypted()
        {
            string encrypted = ActiveDirectorySettings.EncryptActiveDirectorySettings("ad.example.com", "636", false);
            Assert.DoesNotContain("ad.example.com", encrypted);

            string address = null;
            int port = 0;
            bool ssl = true;
            Assert.True(ActiveDirectorySettings.DecryptActiveDirectorySettings(encrypted, ref address, ref port, ref ssl));
            Assert.Equal(("ad.example.com", 636, false), (address, port, ssl));
            Assert.False(ActiveDirectorySettings.DecryptActiveDirectorySettings(null, ref address, ref port, ref ssl));
        }

        [Fact]
        public void ClientAppServerSettingsStringIsImportedFromADbsFile()
        {
            var settings = new ServerSettingsHelper.ServerSettings { IPAddress = "127.0.0.1", Port = 8021, User = "viewer", Password = "client-pw" };
            string encrypted = IrisWebServerLibrary.ClientApplication.Util.GenerateClientAppServerSettingsEncryptedStr(settings);
            Assert.DoesNotContain("client-pw", encrypted);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dbs");
            File.WriteAllText(file, encrypted);
            ServerSettingsHelper.ServerSettings read = ServerSettingsHelper.ImportServerSettingsDBSFile(file);
            File.Delete(file);

            Assert.Equal(("127.0.0.1", 8021, "viewer", "client-pw"), (read.IPAddress, read.Port, read.User, read.Password));
            Assert.Null(ServerSettingsHelper.DecryptServerSettings("not encrypted"));
        }
    }
}
