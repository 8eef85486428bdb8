/*
 * Command-line check that opens a PostgreSQL connection from positional arguments, confirms the
 * server's major version, confirms a fixed application database exists, and counts rows in its
 * users table. Main builds the connection settings, optionally decrypts the password, then runs
 * each check in turn, each one only if the one before it passed. The exit code carries the result:
 * the user count on success, -2 for an unsupported server version, -3 when the database is
 * missing, and -1 for missing arguments or any exception. Exceptions are echoed to the console
 * when enabled and logged as JSON, and most are also written to an optional temp file.
 */
using System;
using System.Linq;
using System.Reflection;
using IrisDB.Encryption;
using IrisWebServerLibrary;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.Util;
using IXVELIO.Security.Cryptography;


namespace DbConnection
{
    public class Program
    {
        /// <summary>
        /// Name passed to the logger to tag entries from this tool.
        /// </summary>
        const String sDBConnectionCheck = "DBConnectionCheck";

        /// <summary>
        /// Positions of the command-line arguments. The six from Host to Timeout are required, and
        /// the rest are read only when present. UseSSL, ConsoleOutput and EncryptedPassword count
        /// as set only when they equal "1".
        /// </summary>
        private enum ParameterIndex {Host, Port, Username, Password, UseSSL, Timeout, ConsoleOutput, TempFile, EncryptedPassword }

        /// <summary>
        /// Console output is opt-in, controlled by the ConsoleOutput argument.
        /// </summary>
        private static void WriteToConsole(Boolean bWrite, String sText)
        {
            if(bWrite)
            {
                Console.WriteLine(sText);
            }
        }

        /// <summary>
        /// Overwrites the file at sFilePath with the text and a newline. A null or empty path does
        /// nothing, and any I/O exception is swallowed so that writing the message never changes
        /// the exit code.
        /// </summary>
        private static void WriteStringToTempFile(String sString, String sFilePath)
        {
            try
            {

                if (!string.IsNullOrEmpty(sFilePath))
                {
                    using (System.IO.StreamWriter file =
                        new System.IO.StreamWriter(sFilePath))
                    {
                        file.WriteLine(sString);
                    }
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Checks whether a database with the given name exists, comparing lower() on both sides so
        /// the match ignores case. Needs an open connection and leaves it switched to the postgres
        /// database, so a caller that wants another database must change to it afterward.
        /// </summary>
        private static bool DatabaseExists(NpgsqlConnection conn, string databaseName)
        {
            if (conn.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection must be open.");
            }

            // Switch to the 'postgres' database to query the catalog
            conn.ChangeDatabase("postgres");

            var cmd = new NpgsqlCommand(
                "SELECT count(*) FROM pg_database WHERE lower(datname) = lower(@dbName)", conn);
            cmd.Parameters.AddWithValue("@dbName", databaseName);

            var result = cmd.ExecuteScalar();
            // count(*) comes back as a bigint, hence the Int64 check; any other result type counts
            // as not found.
            if (result != null && result is Int64)
            {
                Int64 count = (Int64)result;
                if (count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        static int Main(string[] args)
        {
            // Only a server whose major version string equals this value passes. With the maximum
            // null, the minor part is never compared.
            String sMinSupVersion = "17";
            String sMaxSupVersion = null;
            String sFilePath = null;

            if (args != null)
            {
                String logLocation = Config.Paths.DBSetupLogLocation;
                Logger logger = new Logger(logLocation, Assembly.GetEntryAssembly()?.GetName().Version?.ToString(), sDBConnectionCheck, 10, 1048576);

                // At least six arguments (Host through Timeout) are needed; with fewer, execution
                // falls through to the credentials message and -1.
                if (args.Count() > (int)ParameterIndex.Timeout)
                {
                    NpgsqlConnectionStringBuilder connBuilder = new NpgsqlConnectionStringBuilder();
                    connBuilder.Host = args[(int)ParameterIndex.Host];

                    try
                    {
                        // A null port gives 5432, and a non-numeric one also ends at 5432 through
                        // the catch.
                        connBuilder.Port = args[(int)ParameterIndex.Port] == null ? 5432 : Convert.ToInt32(args[(int)ParameterIndex.Port]);
                    }
                    catch (Exception)
                    {
                        connBuilder.Port = 5432;
                    }

                    // Connects to the postgres maintenance database first; the application
                    // database is checked and selected later.
                    connBuilder.Database = "postgres";
                    connBuilder.Password = args[(int)ParameterIndex.Password];
                    connBuilder.Username = args[(int)ParameterIndex.Username];
                    bool useSSL = args.Count() > (int)ParameterIndex.UseSSL && args[(int)ParameterIndex.UseSSL] == "1";
                    bool bOutputToConsole = args.Count() > (int)ParameterIndex.ConsoleOutput && args[(int)ParameterIndex.ConsoleOutput] == "1";

                    if (useSSL)
                        connBuilder.SslMode = SslMode.Require;
                    else
                    {
                        connBuilder.SslMode = SslMode.Disable;

                    }

                    try
                    {
                        // Npgsql reads Timeout as seconds. A null argument gives 15, but a value
                        // that fails to parse falls back to 120, so "abc" yields 120.
                        connBuilder.Timeout = args[(int)ParameterIndex.Timeout] == null ? 15 : Convert.ToInt32(args[(int)ParameterIndex.Timeout]);
                    }
                    catch (Exception)
                    {
                        connBuilder.Timeout = 120;
                    }

                    if (args.Count() > (int)ParameterIndex.TempFile)
                    {
                        sFilePath = args[(int)ParameterIndex.TempFile];
                    }

                    try
                    {
                        // When EncryptedPassword is "1", the Password argument is replaced by its
                        // decrypted form before the connection is created. A decryption exception
                        // reaches the outer catch and returns -1.
                        if (args.Count() > (int)ParameterIndex.EncryptedPassword && args[(int)ParameterIndex.EncryptedPassword] == "1")
                        {
                            CredentialsEncryptor _oCredentialsEncryptor = new CredentialsEncryptor();
                            connBuilder.Password = _oCredentialsEncryptor.Decrypt(connBuilder.Password);
                        }

                        // Copy of the connection settings with the password cleared, used only for
                        // the console message.
                        NpgsqlConnectionStringBuilder displayBuilder = new NpgsqlConnectionStringBuilder(connBuilder.ConnectionString);
                        displayBuilder.Password = null;
                        WriteToConsole(bOutputToConsole, "Attempting to make DB connection with connectionstring " + displayBuilder.ConnectionString);
                        
                        NpgsqlConnection _conn = new NpgsqlConnection(connBuilder.ConnectionString);

                        WriteToConsole(bOutputToConsole, "Trying to open connection");
                        _conn.Open();
                        WriteToConsole(bOutputToConsole, "The connection state is " + _conn.State.ToString());

                        if (_conn.State == System.Data.ConnectionState.Open)
                        {
                            WriteToConsole(bOutputToConsole, "Connection has been opened");
                            try
                            {
                                WriteToConsole(bOutputToConsole, "Getting server version");
                                NpgsqlCommand cmd = new NpgsqlCommand("show server_version;", _conn);
                                NpgsqlDataReader dr = cmd.ExecuteReader();
                                String serverVersion = null;

                                // If several rows came back, the last one read would win; show
                                // returns one row.
                                while (dr.Read())
                                {
                                    serverVersion = dr[0].ToString();
                                }

                                dr.Close();
                                WriteToConsole(bOutputToConsole, "The server version is " + serverVersion);

                                int iUsersCount = 0;

                                if (serverVersion != null)
                                {
                                    // Example: "17.4" splits into "17" and "4"; "17" matches the
                                    // minimum and, with no maximum set, passes. A version without
                                    // a dot skips the version, database and users checks and
                                    // reaches the success path with a count of 0.
                                    String[] sVersionSplit = serverVersion.Split(char.Parse("."));
                                    if (sVersionSplit.Length > 1)
                                    {
                                        if (sVersionSplit[0].Trim() != sMinSupVersion)
                                        {
                                            _conn.Close();
                                            return -2;
                                        }
                                        if (sMaxSupVersion != null && sVersionSplit[1].Trim() != sMaxSupVersion)
                                        {
                                            _conn.Close();
                                            return -2;
                                        }

                                        try
                                        {

                                            // The existence check leaves the connection on
                                            // postgres, so the connection switches to the
                                            // application database only when it is found; a
                                            // missing database returns -3.
                                            if (DatabaseExists(_conn, "Britedex QC Player"))
                                            {
                                                WriteToConsole(bOutputToConsole, "Changing database");
                                                _conn.ChangeDatabase("Britedex QC Player");
                                                WriteToConsole(bOutputToConsole, "Changing database succeeded");
                                            }
                                            else
                                            {
                                                return -3;
                                            }
                                        }
                                        catch (Exception exDBExists)
                                        {
                                            WriteToConsole(bOutputToConsole, "Crashed with exception " + exDBExists.Message);
                                            WriteStringToTempFile(exDBExists.Message, sFilePath);
                                            // The whole exception is serialized to JSON so the log
                                            // holds more than the message printed above.
                                            string json = JsonConvert.SerializeObject(exDBExists);
                                            logger.Log(json, Logger.LogState.Error, true, null, "Check Database");
                                            WriteToConsole(bOutputToConsole, "Check log files at " + logLocation);
                                            // A failure while checking or switching the database
                                            // returns -1, like any other connection failure.
                                            return -1;

                                        }


                                        try
                                        {
                                            WriteToConsole(bOutputToConsole, "Trying to access users table");
                                            // Counts rows in the users table of the selected
                                            // database; this count becomes the exit code.
                                            cmd = new NpgsqlCommand("select count(*) from users", _conn);
                                            dr = cmd.ExecuteReader();

                                            while (dr.Read())
                                            {
                                                // The count is converted to int through its string
                                                // form.
                                                iUsersCount = int.Parse(dr[0].ToString());
                                            }
                                            WriteToConsole(bOutputToConsole, "Number of users found " + iUsersCount.ToString());
                                        }
                                        catch (Exception exUsers)
                                        {
                                            WriteToConsole(bOutputToConsole, "Crashed with exception " + exUsers.Message);
                                            string json = JsonConvert.SerializeObject(exUsers);
                                            logger.Log(json, Logger.LogState.Error, true, null, "Check Database");
                                            WriteToConsole(bOutputToConsole, "Check log files at " + logLocation);
                                            return -1;
                                        }
                                        finally
                                        {
                                            // Runs before either return in this block, so the
                                            // reader and connection close whether the users query
                                            // succeeds or fails.
                                            dr.Close();
                                            _conn.Close();
                                        }
                                    }
                                }

                                WriteToConsole(bOutputToConsole, "All checks successful");
                                // On success the exit code is the user count, which can be 0, so
                                // callers tell success from failure by sign.
                                return iUsersCount;
                            }
                            catch (Exception ex)
                            {
                                WriteToConsole(bOutputToConsole, "Crashed with exception " + ex.Message);
                                WriteStringToTempFile(ex.Message, sFilePath);
                                string json = JsonConvert.SerializeObject(ex);
                                logger.Log(json, Logger.LogState.Error, true, null, "Check Database");
                                WriteToConsole(bOutputToConsole, "Check log files at " + logLocation);
                                return -1;

                            }
                        }



                    }
                    catch (Exception ex)
                    {
                        // Catches errors from decryption, building the connection and opening it,
                        // reporting them like the other failures and returning -1.
                        WriteToConsole(bOutputToConsole, "Crashed with exception " + ex.Message);
                        WriteStringToTempFile(ex.Message, sFilePath);
                        string json = JsonConvert.SerializeObject(ex);
                        logger.Log(json, Logger.LogState.Error, true, null, "Check Database");
                        WriteToConsole(bOutputToConsole, "Check log files at " + logLocation);
                        return -1;
                    }


                }
            }

            // Reached when args is null or has fewer than six entries, and also when the
            // connection opens without error but does not report Open.
            Console.WriteLine("please enter all Credentials");
            return -1;
        }
    }
}
