/*
 * Runs two console programs with mono as separate processes in the fixture's working folder and
 * checks what they leave behind. For the password-reset program that is its result file, the mail
 * it sends and the database change; for the connection checker it is the exit code. Run builds the
 * command line, waits up to two minutes and returns the exit code. The mail case uses an
 * SmtpListener with SMTP settings stored the way WebServerLibraryTests does.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IrisDB;
using IrisDB.Encryption;
using Xunit;

namespace IrisWebServerLibrary.Tests
{
    /// <summary>035 and 030 started with mono from this output folder, in the fixture's folder.</summary>
    [Collection("Server")]
    public class ProgramTests
    {
        readonly ServerFixture fixture;

        public ProgramTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Each argument is wrapped in double quotes, and the program path comes from this test
        /// assembly's folder, so the executables must be built beside it.
        /// </summary>
        int Run(string exe, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location), exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = fixture.WorkDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(psi))
            {
                // Standard output is drained before waiting, so a program that prints a lot cannot
                // block on a full pipe.
                p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000));
                return p.ExitCode;
            }
        }

        [Fact]
        public void PasswordResetNewResetsThePasswordAndWritesSuccess()
        {
            using (var smtp = new SmtpListener())
            {
                WebServerLibraryTests.StoreSmtpSettings(fixture, smtp.Port);
                string login = WebServerLibraryTests.NewUser(fixture.Db, "old-pw");
                string file = Path.Combine(fixture.WorkDir, Guid.NewGuid().ToString("N") + ".txt");

                Run("IrisPasswordResetNew.exe", "/email=" + login, "/filename=" + file);

                Assert.Equal("success", File.ReadAllText(file));
                Assert.Contains(login, smtp.NextMessage());
                // The old password no longer matches, which shows the reset changed it.
                Assert.Null(fixture.Db.Users_GetUserByLogin(login, "old-pw"));

                // An unknown user writes nothing.
                string none = file + ".none";
                Run("IrisPasswordResetNew.exe", "/email=nobody-" + Guid.NewGuid().ToString("N") + "@example.com", "/filename=" + none);
                Assert.False(File.Exists(none));
            }
        }

        [Fact]
        public void DbConnectionCheckExitsWithTheUserCountOrAnError()
        {
            string host = ServerFixture.Get("PGHOST"), port = ServerFixture.Get("PGPORT"), user = ServerFixture.Get("PGUSER"), pw = ServerFixture.Get("PGPASSWORD");
            // A process exit code keeps its low 8 bits here: -1 arrives as 255.
            int count;
            using (var con = new Npgsql.NpgsqlConnection(new Npgsql.NpgsqlConnectionStringBuilder { Host = host, Port = int.Parse(port), Username = user, Password = pw, Database = cPostGresDatabase.DBName, SslMode = Npgsql.SslMode.Require, Pooling = false }.ConnectionString))
            {
                con.Open();
                count = Convert.ToInt32(new Npgsql.NpgsqlCommand("select count(*) from users", con).ExecuteScalar());
            }

            // The checker's exit code is the users row count, compared after masking to 8 bits;
            // with 300 users the expected code would be 44.
            Assert.Equal(count & 0xff, Run("DbConnectionCheck.exe", host, port, user, pw, "1", "15"));
            // The same count comes back when the password is given encrypted with
            // CredentialsEncryptor, together with the further arguments shown.
            Assert.Equal(count & 0xff, Run("DbConnectionCheck.exe", host, port, user, new CredentialsEncryptor().Encrypt(pw), "1", "15", "0", "", "1"));

            string tmp = Path.Combine(fixture.WorkDir, Guid.NewGuid().ToString("N") + ".txt");
            // A wrong password exits with -1, seen as 255, and writes the error text, which
            // mentions the password, to the file given as the eighth argument.
            Assert.Equal(255, Run("DbConnectionCheck.exe", host, port, user, "wrong", "1", "15", "0", tmp));
            Assert.Contains("password", File.ReadAllText(tmp));
            // With only four arguments the checker also exits with 255.
            Assert.Equal(255, Run("DbConnectionCheck.exe", host, port, user, pw));
        }
    }
}
