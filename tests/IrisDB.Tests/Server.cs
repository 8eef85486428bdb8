/*
 * Builds Npgsql connection strings for the test server from the PG* environment variables, failing
 * fast with a start-up hint when one is missing.
 */
using System;
using Npgsql;

namespace IrisDB.Tests
{
    /// <summary>
    /// Where the PostgreSQL of .ci/postgres.sh runs, read from the environment it writes
    /// (PGHOST, PGPORT, PGUSER, PGPASSWORD).
    /// </summary>
    static class Server
    {
        public static string Host => Get("PGHOST");
        public static string Port => Get("PGPORT");
        public static string User => Get("PGUSER");
        public static string Password => Get("PGPASSWORD");

        static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // Empty counts as unset, so a blank variable fails here rather than later at connect
            // time.
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " is not set: run `bash .ci/postgres.sh start` and source /var/tmp/iris-pg/env");
            }
            return value;
        }

        public static string ConnectionString(string database)
        {
            // Port must be numeric or int.Parse throws. VerifyFull checks the server certificate
            // and host name. Pooling is off, so every connector opens and ends its own session,
            // which per-test temp tables rely on.
            return new NpgsqlConnectionStringBuilder
            {
                Host = Host,
                Port = int.Parse(Port),
                Username = User,
                Password = Password,
                Database = database,
                SslMode = SslMode.VerifyFull,
                Pooling = false
            }.ConnectionString;
        }
    }
}
