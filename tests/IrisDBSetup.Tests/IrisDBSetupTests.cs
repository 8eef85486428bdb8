using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IrisDBSetup.Tests
{
    /// <summary>
    /// Each job started as the installer starts it: mono IrisDBSetup.exe with its arguments,
    /// against the fixture's own cluster.
    /// </summary>
    public class IrisDBSetupTests : IClassFixture<ClusterFixture>
    {
        readonly ClusterFixture cluster;

        public IrisDBSetupTests(ClusterFixture fixture)
        {
            cluster = fixture;
        }

        string Port => cluster.Port.ToString();
        string Tmp(string name) => Path.Combine(cluster.WorkDir, name);

        [Fact]
        public void InitDb_MakesAClusterWithPasswordSignIn()
        {
            Assert.Equal(0, cluster.InitDb.ExitCode);
            Assert.Contains("127.0.0.1/32            password", cluster.InitDbHba);
            Assert.False(File.Exists(Path.Combine(cluster.TempDir, "pwfile")));
            // The superuser is the one named, with the password given.
            Assert.Equal(true, cluster.Scalar("select rolsuper from pg_roles where rolname = 'IrisAdmin'", "postgres"));
        }

        [Fact]
        public void InitDb_IntoAFolderInUse_ReportsInitdbsExitCode()
        {
            Assert.Equal(1, cluster.AsPostgres(ClusterFixture.Native, "initdb", ClusterFixture.BinDir, cluster.DataDir, "x", "pw", "0", cluster.TempDir).ExitCode);
        }

        [Fact]
        public void InstallDbSettings_ServerRunsWithTheTemplatesValues()
        {
            // The fixture's server runs on the postgresql.conf that -installdb's step wrote.
            Assert.Equal("50", cluster.Scalar("show max_connections", "postgres"));
            Assert.Equal("64MB", cluster.Scalar("show shared_buffers", "postgres"));
            Assert.Equal("60", cluster.Scalar("show tcp_keepalives_idle", "postgres"));
            Assert.Equal("10", cluster.Scalar("show tcp_keepalives_interval", "postgres"));
            Assert.Equal("5", cluster.Scalar("show tcp_keepalives_count", "postgres"));
            Assert.Equal("on", cluster.Scalar("show ssl", "postgres"));
            Assert.Equal(File.ReadAllText(Path.Combine(cluster.WorkDir, "settings", "pg_hba.conf")), File.ReadAllText(Path.Combine(cluster.DataDir, "pg_hba.conf")));
        }

        [Fact]
        public void CreateUser_CreatesTheRole()
        {
            // Connected as IrisAdmin, "Create user IrisAdmin" folds the name: the role irisadmin.
            var r = cluster.Setup("createuser", "/usr/bin", "localhost", Port, ClusterFixture.User, ClusterFixture.Password, "0", Tmp("createuser.txt"));
            Assert.Equal(0, r.ExitCode);
            Assert.Equal(1L, cluster.Scalar("select count(*) from pg_roles where rolname = 'irisadmin'", "postgres"));
        }

        [Fact]
        public void CreateUser_RefusesABadNameAndReportsPsqlFailure()
        {
            Assert.Equal(-999 & 0xFF, cluster.Setup("createuser", "/usr/bin", "localhost", Port, "iris admin", "pw", "0", Tmp("badname.txt")).ExitCode);
            Assert.Equal("Invalid database user name.", File.ReadAllText(Tmp("badname.txt")).Trim());

            Assert.Equal(2, cluster.Setup("createuser", "/usr/bin", "localhost", Port, ClusterFixture.User, "wrong", "0", Tmp("refused.txt")).ExitCode);
            Assert.Equal("psql command failed with exit code 2.", File.ReadAllText(Tmp("refused.txt")).Trim());
        }

        [Fact]
        public void GetAdminUser_PrintsTheAdminRecord()
        {
            var r = cluster.Setup("getadminuser", "/usr/bin", "localhost", Port, ClusterFixture.User, ClusterFixture.Password, "0", Tmp("getadmin.txt"));
            Assert.True(r.ExitCode == 0, ClusterFixture.ReadOrEmpty(Tmp("getadmin.txt")));
            var admin = JObject.Parse(r.Out.Substring(r.Out.IndexOf('{')));
            Assert.Equal(ClusterFixture.AdminLogin, (string)admin["login"]);
            Assert.False(string.IsNullOrEmpty((string)admin["password"]));
        }

        [Fact]
        public void InstallPg_RunsTheInstallerUnattended()
        {
            // A stand-in for the Windows installer: it keeps its arguments and fails with 3.
            string installer = Tmp("installer.sh");
            File.WriteAllText(installer, "#!/bin/sh\necho \"$@\" > \"$0.args\"\nexit 3\n");
            ClusterFixture.Run("chmod", null, null, "+x", installer);
            var r = cluster.Setup("installpg", installer, Tmp("pgdata"), ClusterFixture.User, "pw", "5499", "0", Tmp("installpg.txt"));
            Assert.Equal(3, r.ExitCode);
            Assert.Equal("--mode unattended --superaccount IrisAdmin --superpassword pw --servicepassword pw --serverport 5499 --datadir " + Tmp("pgdata"),
                File.ReadAllText(installer + ".args").Trim());
            Assert.Equal("Installation failed with exit code 3.", File.ReadAllText(Tmp("installpg.txt")).Trim());
        }

        [Fact]
        public void UpdateConfig_EditsTheFileInPlace()
        {
            string conf = Tmp("update.conf");
            File.WriteAllText(conf, "#port = 5432\nmax_connections = 100\n; port = 1\n");
            Assert.Equal(0, cluster.Setup("updateconfig", conf, "port", "55599", "work_mem", "8MB").ExitCode);
            string[] lines = File.ReadAllLines(conf);
            Assert.Equal("port = 55599", lines[0]);
            Assert.Equal("max_connections = 100", lines[1]);
            Assert.Equal("# ; port = 1 (duplicated and disabled by installer)", lines[2]);
            Assert.Contains("work_mem = 8MB", lines);
            // A key without a value is refused and leaves the file alone.
            Assert.Equal(1, cluster.Setup("updateconfig", conf, "port").ExitCode);
        }

        [Fact]
        public void DbSetup_BuildsTheDatabaseAndSavesItsSettings()
        {
            Assert.Equal(0, cluster.DbSetup.ExitCode);
            Assert.Equal(1L, cluster.Scalar("select count(*) from users where account_type = 2 and login = 'admin@example.com'"));
            // The programs the database runs for a password reset or a licence import: beside IrisDBSetup.exe.
            Assert.Equal(ClusterFixture.ExeDir + "|IrisPasswordResetNew.exe", cluster.Scalar("select value1 || '|' || value2 from irissystem where type = 'PasswordResetLocation'"));
            Assert.Equal(ClusterFixture.ExeDir + "|IrisPLICImporter.exe", cluster.Scalar("select value1 || '|' || value2 from irissystem where type = 'PLICImporterLocation'"));
            var db = JObject.Parse(File.ReadAllText(Path.Combine(cluster.WorkDir, "DorsaDex", "Iris Server", "db.json")));
            Assert.Equal(cluster.Port, (int)db["Port"]);
            var config = JObject.Parse(File.ReadAllText(Path.Combine(cluster.WorkDir, "DorsaDex", "Iris Server", "config.json")));
            Assert.Equal(8080, (int)config["nginx"]["portNo"]);
            Assert.Equal(8443, (int)config["nginx"]["portNoSSL"]);
        }

        [Fact]
        public void DbSetup_RefusedPassword_ExitsWith1()
        {
            Assert.Equal(1, cluster.Setup("dbsetup", "localhost", Port, ClusterFixture.User, "wrong", "0", Tmp("refused-setup.txt"), "1").ExitCode);
            Assert.Contains("password authentication failed", File.ReadAllText(Tmp("refused-setup.txt")));
        }

        [Fact]
        public void Test_ChecksTheConnection()
        {
            Assert.Equal(0, cluster.Setup("localhost", Port, ClusterFixture.User, ClusterFixture.Password, "0", "-test").ExitCode);
            Assert.Equal(1, cluster.Setup("localhost", Port, ClusterFixture.User, "wrong", "0", "-test").ExitCode);
        }

        [Fact]
        public void ResetDb_AnsweredYes_RebuildsTheDatabase()
        {
            cluster.Scalar("create table if not exists reset_marker (id int)");
            // In a folder of its own: 004's Manager.UpdateNginxPortNo fails on the config.json that
            // the fixture's dbsetup saved (its baseDir comes back null).
            string dir = Directory.CreateDirectory(Tmp("reset")).FullName;
            var r = cluster.SetupIn(dir, "yes\n", "localhost", Port, ClusterFixture.User, ClusterFixture.Password, "0",
                ClusterFixture.AdminLogin, "admin-pw", "0", "8080", "8443", Tmp("reset.txt"), "-resetdb");
            Assert.True(r.ExitCode == 0, r.Out + ClusterFixture.ReadOrEmpty(Tmp("reset.txt")));
            Assert.Contains("Are you sure you wish to reset the database at localhost", r.Out);
            Assert.Equal(0L, cluster.Scalar("select count(*) from pg_tables where tablename = 'reset_marker'"));
            Assert.Equal(1L, cluster.Scalar("select count(*) from users where account_type = 2"));
        }

        [Fact]
        public void MigrateDb_MovesTheDatabaseOfA14ServerIntoThe17One()
        {
            // -migratedb's steps in its order, with the tools and servers of this machine: the
            // connection check of the target, pg_dump of the 14 server, createdb and pg_restore.
            string data14 = Path.Combine(cluster.WorkDir, "data14");
            int port14 = ClusterFixture.FreePort(cluster.Port + 1);
            Assert.Equal(0, cluster.AsPostgres(ClusterFixture.Native14, "initdb", Path.Combine(ClusterFixture.Native14, "bin"), data14, "postgres", "password", "0", cluster.TempDir).ExitCode);
            Assert.Equal(0, ClusterFixture.PgCtl(ClusterFixture.Native14, "-D", data14, "-l", data14 + ".log", "-w", "-o", "-p " + port14 + " -k " + cluster.WorkDir, "start").ExitCode);
            try
            {
                using (var con = cluster.Open("postgres", port14, "postgres", "password"))
                    new Npgsql.NpgsqlCommand("create database \"Britedex QC Player\"", con).ExecuteNonQuery();
                using (var con = cluster.Open("Britedex QC Player", port14, "postgres", "password"))
                    new Npgsql.NpgsqlCommand("create table users (login text); insert into users values ('old@example.com')", con).ExecuteNonQuery();

                // Users of the target: up to 3 counts as empty.
                Assert.InRange((int)ClusterFixture.Call("DBConnectioCheck", Path.Combine(ClusterFixture.ExeDir, "DbConnectionCheck.exe"), "localhost", Port, ClusterFixture.User, ClusterFixture.Password), 0, 3);
                // MigrateDBVersion signs in to both servers as postgres with the password "password".
                cluster.Scalar("create role postgres superuser login password 'password'", "postgres");
                string dump = Tmp("migrate.dump");
                Assert.Equal(0, ClusterFixture.Call("DumpPreviousDatabase", dump, "/usr/bin/pg_dump", "localhost", port14.ToString(), "postgres", "password", "Britedex QC Player"));
                Assert.Equal(0, ClusterFixture.Call("CreateIrisDB", "/usr/bin/createdb", "localhost", Port, "postgres", "password", "Migrated"));
                Assert.Equal(0, ClusterFixture.Call("MigrateDB", dump, "/usr/bin/pg_restore", "localhost", Port, "postgres", "password", "Migrated"));
                Assert.Equal("old@example.com", cluster.Scalar("select login from users", "Migrated"));
            }
            finally
            {
                ClusterFixture.PgCtl(ClusterFixture.Native14, "-D", data14, "-m", "fast", "-w", "stop");
            }
        }

        [Theory]
        [InlineData("requiresmigration")]
        [InlineData("localhost", "5432", "postgres", "pw", "0", "-migratedb", "tmp.txt")]
        [InlineData("localhost", "5432", "postgres", "pw", "0", "-installdb", "installer.exe", "data", "tmp.txt", "{}")]
        public void ServiceForms_GoToTheWindowsServiceCheck(params string[] args)
        {
            // The requires-migration, migrate and install forms start by looking for the
            // PostgreSQL Windows services, which Mono's ServiceController does not implement.
            var r = cluster.Setup(args);
            Assert.NotEqual(0, r.ExitCode);
            Assert.Contains("System.ServiceProcess.ServiceController.GetServices", r.Err + r.Out);
            Assert.Contains("PostgresServiceExists", r.Err + r.Out);
        }
    }
}
