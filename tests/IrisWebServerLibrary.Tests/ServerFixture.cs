using System;
using System.IO;
using System.Runtime.CompilerServices;
using IrisDB;
using IrisWebServerLibrary.Database;
using Npgsql;
using Xunit;

namespace IrisWebServerLibrary.Tests
{
    /// <summary>
    /// One working folder and the Iris database for all tests. Under Mono the code's public
    /// folder (CommonDocuments) is "", so its files (db.json, config.json, logs) land under
    /// the current directory: the fixture moves there first. The database on the server of
    /// .ci/postgres.sh (PGHOST, PGPORT, PGUSER, PGPASSWORD) is dropped and built anew (other test
    /// projects leave their rows in it) as 021's dbsetup does; its credentials are saved where ConnectionManager reads them.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public string WorkDir { get; private set; }
        public cPostGresDatabase Db { get; private set; }
        public Credentials Credentials { get; private set; }

        public ServerFixture()
        {
            WorkDir = Path.Combine(Path.GetTempPath(), "IrisWebServerLibrary.Tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(WorkDir);
            Environment.CurrentDirectory = WorkDir;
            Prepare();
        }

        /// <summary>
        /// Apart from the constructor: Mono runs the code's path initialisers (relative paths)
        /// when it compiles a method that uses them, so that must happen after the move.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Prepare()
        {
            Db = cPostGresDatabase.Instance(Get("PGHOST"), Get("PGPORT"), Get("PGUSER"), Get("PGPASSWORD"), true, true);
            Db.BeginTransaction();
            Db.Setup();
            Db.PrepareIrisDB();
            Db.Commit();

            Credentials = new Credentials { Host = Get("PGHOST"), Port = int.Parse(Get("PGPORT")), UserName = Get("PGUSER"), Password = Get("PGPASSWORD"), UseSSL = true };
            ConnectionManager.SaveCredentials(Credentials, ConnectionManager.Paths.CredentialsFile);
            ConnectionManager.Instance.LoadCredentials();
        }

        public static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " is not set: run `bash .ci/postgres.sh start` and source /var/tmp/iris-pg/env");
            }
            return value;
        }

        /// <summary>Test data the web (PHP) side writes: one irissystem row, replaced (null: removed).</summary>
        public void SetSystemRow(string type, string value1)
        {
            var b = new NpgsqlConnectionStringBuilder { Host = Get("PGHOST"), Port = int.Parse(Get("PGPORT")), Username = Get("PGUSER"), Password = Get("PGPASSWORD"), Database = cPostGresDatabase.DBName, SslMode = SslMode.Require, Pooling = false };
            using (var con = new NpgsqlConnection(b.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("delete from irissystem where type=@type" + (value1 == null ? "" : "; insert into irissystem (type, value1) values (@type, @value1)"), con))
                {
                    cmd.Parameters.AddWithValue("@type", type);
                    cmd.Parameters.AddWithValue("@value1", (object)value1 ?? DBNull.Value);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            Db.CloseConnection();
            cPostGresDatabase.Reset();
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(WorkDir, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
