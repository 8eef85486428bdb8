using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IrisAdminManager.Code;
using IrisWebServerLibrary.Database;
using Npgsql;
using Xunit;

namespace IrisAdminManager.Tests
{
    /// <summary>
    /// One working folder for the class: under Mono the code's public folder is "", so db.json
    /// lands under the current directory, in a folder made on first use only.
    /// </summary>
    public class WorkFolder : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "IrisAdminManager.Tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public WorkFolder()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// MainController.ResetDatabasePassword against the server of .ci/postgres.sh (PGHOST,
    /// PGPORT, PGUSER, PGPASSWORD), for a login role made per test (with its own database,
    /// which a connection without a database name goes to).
    /// </summary>
    public class MainControllerTests : IClassFixture<WorkFolder>, IDisposable
    {
        readonly string role = "irisadm_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public MainControllerTests(WorkFolder workFolder)
        {
            Admin("create role " + role + " login password 'old-pw'", "create database " + role + " owner " + role);
        }

        static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " is not set: run `bash .ci/postgres.sh start` and source /var/tmp/iris-pg/env");
            }
            return value;
        }

        static string ConnectionString(string user, string password, string database) =>
            new NpgsqlConnectionStringBuilder { Host = Get("PGHOST"), Port = int.Parse(Get("PGPORT")), Username = user, Password = password, Database = database, SslMode = SslMode.Require, Pooling = false }.ConnectionString;

        static void Admin(params string[] statements)
        {
            using (var con = new NpgsqlConnection(ConnectionString(Get("PGUSER"), Get("PGPASSWORD"), "postgres")))
            {
                con.Open();
                foreach (string sql in statements)
                {
                    using (var cmd = new NpgsqlCommand(sql, con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        bool CanConnect(string password)
        {
            try
            {
                using (var con = new NpgsqlConnection(ConnectionString(role, password, role)))
                {
                    con.Open();
                }
                return true;
            }
            catch (PostgresException)
            {
                return false;
            }
        }

        /// <summary>The credentials the program reads (db.json), then the controller as the window gets it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        MainController StoreAndStart(string password)
        {
            ConnectionManager.SaveCredentials(new Credentials { Host = Get("PGHOST"), Port = int.Parse(Get("PGPORT")), UserName = role, Password = password }, ConnectionManager.Paths.CredentialsFile);
            return new MainController();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string StoredPassword() => ConnectionManager.LoadCredentials(ConnectionManager.Paths.CredentialsFile).Password;

        [Fact]
        public async Task ResetDatabasePasswordAltersTheUserThenStoresTheNewPassword()
        {
            MainController mc = StoreAndStart("old-pw");

            // The service restarts that follow are Windows service control (not here).
            await mc.ResetDatabasePassword("new-pw");

            Assert.True(CanConnect("new-pw"));
            Assert.False(CanConnect("old-pw"));
            Assert.Equal("new-pw", StoredPassword());
        }

        [Fact]
        public async Task ResetDatabasePasswordRefusesEmptySpaceAndQuoteAndKeepsTheStoredOneWhenTheAlterFails()
        {
            MainController mc = StoreAndStart("old-pw");
            foreach (var (password, error) in new[] { ("", "Please provide password"), ("new pw", "Space character is not allowed in password"), ("new'pw", "Single quote character is not allowed in password") })
            {
                MainController.ResetDatabasePasswordResult rs = await mc.ResetDatabasePassword(password);
                Assert.False(rs.Success);
                Assert.Equal(new[] { error }, rs.ErrMsgs);
            }
            Assert.True(CanConnect("old-pw"));

            // Stored credentials that no longer log in: the ALTER fails and nothing is saved.
            mc = StoreAndStart("wrong-pw");
            MainController.ResetDatabasePasswordResult failed = await mc.ResetDatabasePassword("new-pw");
            Assert.False(failed.Success);
            Assert.Equal("wrong-pw", StoredPassword());
            Assert.True(CanConnect("old-pw"));
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            Admin("drop database if exists " + role + " with (force)", "drop role if exists " + role);
        }
    }
}
