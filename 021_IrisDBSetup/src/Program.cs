/*
 * Prepares a PostgreSQL server and the application database from the command line, and reports the
 * outcome as the process exit code. Main lowercases an action word in args[0], reads a fixed
 * positional layout given by the index enums, and hands the values to helpers. These helpers
 * either launch PostgreSQL tools as child processes or run the schema setup inside one
 * cPostGresDatabase transaction. Any other argument list goes whole to Process, which handles the
 * positional form: a migration query, a PostgreSQL install, a version migration, a connection test
 * and a full setup. The service helpers read postgresVersionInfo, which InitPostgresInfo must fill
 * first.
 */
using IrisDB;
using IrisServer;
using IrisWebServerLibrary;
using IrisWebServerLibrary.Database;
using Config = IrisWebServerLibrary.Config;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;

namespace IrisDBSetup
{
    /// <summary>
    /// Every member is static, and postgresVersionInfo is the one field whose contents change at
    /// run time.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Exit code for arguments that were read but cannot be used, such as a blank password or a
        /// caught decryption error. A list that is simply too short gives 1 instead. Process
        /// returns the literal 2 for the same kind of case.
        /// </summary>
        const int iInvalidArgs = 2;
        /// <summary>
        /// Process reads the first five arguments as host, port, user, password and encrypted flag.
        /// Any count above this is then checked for the extra modes.
        /// </summary>
        const int iNumDBArgs = 5;
        const int iNumAdminArgs = 5;
        const int iNumOtherArgs = 1;
        /// <summary>
        /// There are five mode arguments after the five connection ones: -installdb, installer
        /// path, data folder, error-file path and settings JSON. The install form is therefore
        /// exactly 10 arguments.
        /// </summary>
        const int iNumPGInstallArgs = 5;
        /// <summary>
        /// There are two arguments after the connection ones, -migratedb and the error-file path,
        /// giving exactly 7 arguments for a migration.
        /// </summary>
        const int iNumPGMigrateArgs = 2;
        /// <summary>
        /// A lone argument that is not one of Main's action words asks Process whether a migration
        /// is required.
        /// </summary>
        const int iNumRequireMigrateArgs = 1;
        /// <summary>
        /// Database name used by the migration's dump, createdb and restore steps and by the
        /// admin-user query. It contains spaces, so each command line or connection string quotes
        /// it.
        /// </summary>
        const string TargetDatabaseName = "Britedex QC Player";
        const string sRegKeyDB = @"Software\Britedex Technology\Iris\DB";
        const string sRegKeyDBIPAddress = "IPAddress";
        const string sRegKeyDBIPPort = "Port";
        const string sRegKeyDBUsername = "Username";
        const string sRegKeyDBPassword = "DBPassword";
        /// <summary>
        /// Opened in the 64-bit view of HKEY_LOCAL_MACHINE after an install. Its "Data Directory"
        /// value names the folder that UpdateSettings writes into.
        /// </summary>
        const string sPostgresRegistryKey = @"SOFTWARE\PostgreSQL\Installations\postgresql-x64-17";
        /// <summary>
        /// Relative path, joined to the ProgramW6432 folder when a fresh data folder needs initdb
        /// during an install.
        /// </summary>
        const string PGInitDB = @"PostgreSQL\17\bin\initdb.exe";
        /// <summary>
        /// These are zero-based indices into the lines of the postgresql.conf.v17 template, so
        /// index 64 is its 65th line. UpdateSettings changes a line only if the expected
        /// placeholder text is on that exact line; a line without it is copied unchanged. A
        /// template with fewer than 129 lines makes the indexing throw.
        /// </summary>
        const int MAX_CONNECTIONS_LINE_NUMBER = 64;
        const int SHARED_BUFFERS_LINE_NUMBER = 128;
        const int PORT_LINE_NUMBER = 63;
        const int KEEPALIVES_IDLE_LINE_NUMBER = 80;
        const int KEEPALIVES_INTERVAL_LINE_NUMBER = 82;
        const int KEEPALIVES_COUNT_LINE_NUMBER = 84;
        /// <summary>
        /// Program name handed to each Logger created by DBSetup and Process.
        /// </summary>
        const string sIrisDBSetup = "IrisDBSetup";
        // The programs the database runs through CallPasswordReset and CallImportPLIC; the
        // installer puts them beside this one.
        const string sPasswordResetExe = "IrisPasswordResetNew.exe";
        const string sPLICImporterExe = "IrisPLICImporter.exe";

        /// <summary>
        /// Maps a PostgreSQL major version to its Windows service name. It stays empty until
        /// InitPostgresInfo runs, and GetPostgresInfo returns null for any version not in it.
        /// </summary>
        static Dictionary<int, PostGresInfo> postgresVersionInfo = new Dictionary<int, PostGresInfo>();

        /// <summary>
        /// Settings for a v17 install, filled by deserializing the JSON in args[9] of the
        /// -installdb form. Process then overwrites Port with the connection port and DataDir with
        /// the registry value. UpdateSettings writes these strings into the config text exactly as
        /// given.
        /// </summary>
        private class PostgresConfigSettings
        {
            public string PostGresSettingsLocation { get; set; }
            public string DataDir { get; set; }
            public string Port { get; set; }
            public string MaxConnections { get; set; }
            public string SharedBuffers { get; set; }
            public string DBKeepAliveIdle { get; set; }
            public string DBKeepAliveInterval { get; set; }
            public string DBKeepAliveCount { get; set; }
        }
        /// <summary>
        /// Holds the Windows service name for one PostgreSQL version; the service helpers pass it
        /// to ServiceController.
        /// </summary>
        private class PostGresInfo
        {
            public string serviceName { get; set; }
        }

        /// <summary>
        /// Argument positions for the createuser action. Action at 0 is also where Main reads the
        /// action word for every action. RequiredCount (8) is the minimum args length, not a
        /// position.
        /// </summary>
        private enum CreateUserParameterIndex
        {
            Action = 0,
            BinDir = 1,
            DbHost = 2,
            PortNo = 3,
            DbUsername = 4,
            PasswordInput = 5,
            IsEncrypted = 6,
            TempFilename = 7,
            RequiredCount = 8
        }
        /// <summary>
        /// Argument positions for initdb. Members after Action count on from 1, so RequiredCount is
        /// 7.
        /// </summary>
        private enum InitDbParameterIndex
        {
            Action = 0,
            BinDir,
            DataFolder,
            DbUsername,
            PasswordInput,
            IsEncrypted,
            TempFilename,
            RequiredCount
        }
        /// <summary>
        /// Argument positions for installpg. Unlike the other layouts, the port comes before the
        /// encrypted flag, at index 5, and 8 arguments are needed.
        /// </summary>
        private enum PGInstallerParmeterIndex
        {
            Action = 0,
            ExePath,
            DataFolder,
            DbUsername,
            PasswordInput,
            PortNo,
            IsEncrypted,
            TempFilename,
            RequiredCount
        }
        private enum DBSetupParameterIndex
        {
            IPAddress = 0,
            Port,
            Username,
            Password,
            PasswordIsEncrypted,
            AdminUserName,
            AdminPassword,
            AdminPasswordIsEncrypted,
            HTTPPort,
            HTTPSPort,
            TempDir
        }
        /// <summary>
        /// Main takes host, port, user, password and the optional flag position from this layout
        /// for dbsetup. Everything after the flag is read with a moving index rather than through
        /// these members.
        /// </summary>
        private enum DBSetupParameterIndexWithoutAdmin
        {
            Action = 0,
            IPAddress,
            Port,
            Username,
            Password,
            PasswordIsEncrypted,
            TempFilename,
            Silent,
            RequiredCount
        }
        private enum DBSetupParameterIndexWithAdmin
        {
            Action = 0,
            IPAddress,
            Port,
            Username,
            Password,
            PasswordIsEncrypted,
            AdminUserName,
            AdminPassword,
            AdminPasswordIsEncrypted,
            HTTPPort,
            HTTPSPort,
            TempFilename,
            Silent,
            RequiredCount
        }
        /// <summary>
        /// Same positions as CreateUserParameterIndex, used by the getadminuser action.
        /// </summary>
        private enum GetAdminUserParameterIndex
        {
            Action = 0,
            BinDir,
            DbHost,
            PortNo,
            DbUsername,
            PasswordInput,
            IsEncrypted,
            TempFilename,
            RequiredCount
        }
        private enum ServiceState
        {
            STOP = 0,
            START
        }
        /// <summary>
        /// Key and NewValue are the first pair, and updateconfig accepts more key/value pairs after
        /// them. RequiredCount 4 is the minimum length.
        /// </summary>
        private enum UpdateConfigParameterIndex
        {
            Action = 0,
            ConfigPath,
            Key,
            NewValue,
            RequiredCount
        }

        /// <summary>
        /// Cast to int as the exit code of the -migratedb form. SRCDUMPFAILED equals 1, and
        /// MigrateDBVersion compares pg_dump's exit code against that value.
        /// </summary>
        private enum MigrateResult
        {
            SUCCESS=0,
            SRCDUMPFAILED,
            NOTHINGTOMIGRATEFROM,
            DBNOTEMPTY,
            EXCEPTION,
            NODBTOMIGRATEFROM,
        }

        /// <summary>
        /// Wraps the four connection values in a DBSettings and calls WriteSettings; where they are
        /// stored is decided by DBSettings.
        /// </summary>
        static void SetDBSettingsInReg(string sIPAddress, string sPort, string sUsername, string sPassword)
        {
            var DBSettingsInReg = new DBSettings(sIPAddress, sPort, sUsername, sPassword);
            DBSettingsInReg.WriteSettings();
        }

        /// <summary>
        /// Returns the process exit code: 1 for an empty or too-short argument list, iInvalidArgs
        /// for unusable values, otherwise the result of the chosen action. Each matched action word
        /// returns directly, so only unmatched words reach Process.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 1)
                return 1;

            // Every layout puts the action at 0, so reading it through CreateUserParameterIndex
            // works for all actions. Lowercasing lets "InitDB" and "initdb" match alike.
            string sAction = args[(int)CreateUserParameterIndex.Action].ToLower();
            if (sAction == "initdb")
            {
                // Seven arguments are needed: initdb, bin folder, data folder, user, password,
                // encrypted flag and a folder path. Extra arguments are ignored.
                if (args.Length < (int)InitDbParameterIndex.RequiredCount)
                    return 1;

                string sBinDir = args[(int)InitDbParameterIndex.BinDir];
                string sDataFolder = args[(int)InitDbParameterIndex.DataFolder];
                string sDBUser = args[(int)InitDbParameterIndex.DbUsername];
                string sDBInputPassword = args[(int)InitDbParameterIndex.PasswordInput];
                string sDBIsEncrypted = args[(int)InitDbParameterIndex.IsEncrypted];
                // InitPostgresDatabase uses this last argument both as the folder for its pwfile
                // and as the path for error text.
                string sTempFilename = args[(int)InitDbParameterIndex.TempFilename];

                string sDBPassword = string.Empty;
                try
                {
                    // Only the exact flag "1" means encrypted; "0", "true" or anything else passes
                    // the password on as typed. DecryptPassword catches its own errors and returns
                    // null for a value it cannot decrypt.
                    sDBPassword = sDBIsEncrypted == "1" ? DecryptPassword(sDBInputPassword) : sDBInputPassword;
                }
                catch (Exception ex)
                {
                    return iInvalidArgs;
                }
                // initdb's exit code becomes this program's exit code, with -999 when initdb could
                // not be started.
                return InitPostgresDatabase(sBinDir, sDataFolder, sDBUser, sDBPassword, sTempFilename);
            }

            if (sAction == "createuser")
            {
                // Eight arguments are needed: createuser, bin folder, host, port, user name,
                // password, encrypted flag and error-file path.
                if (args.Length < (int)CreateUserParameterIndex.RequiredCount)
                    return 1;

                string sBinDir = args[(int)CreateUserParameterIndex.BinDir];
                string sDbHost = args[(int)CreateUserParameterIndex.DbHost];
                string sPortNo = args[(int)CreateUserParameterIndex.PortNo];
                string sDbUsername = args[(int)CreateUserParameterIndex.DbUsername];
                string sDBInputPassword = args[(int)CreateUserParameterIndex.PasswordInput];
                string sDBIsEncrypted = args[(int)CreateUserParameterIndex.IsEncrypted];
                string sTempFilename = args[(int)CreateUserParameterIndex.TempFilename];

                string sDBPassword = string.Empty;
                try
                {
                    sDBPassword = sDBIsEncrypted == "1" ? DecryptPassword(sDBInputPassword) : sDBInputPassword;
                }
                catch (Exception ex)
                {
                    return iInvalidArgs;
                }
                // Returns psql's exit code, or -999 for a rejected user name or a failed start.
                return CreatePostgresUser(sBinDir, sDbHost, sPortNo, sDbUsername, sDBPassword, sTempFilename);
            }

            if (sAction == "installpg")
            {
                // Eight arguments are needed. The port sits at 5 and the encrypted flag at 6, the
                // reverse of the connection layouts.
                if (args.Length < (int)PGInstallerParmeterIndex.RequiredCount)
                    return 1;

                string sInstallerExe = args[(int)PGInstallerParmeterIndex.ExePath];
                string sDataFolder = args[(int)PGInstallerParmeterIndex.DataFolder];
                string sDBUser = args[(int)PGInstallerParmeterIndex.DbUsername];
                string sDBInputPassword = args[(int)PGInstallerParmeterIndex.PasswordInput];
                string sPort = args[(int)PGInstallerParmeterIndex.PortNo];
                string sDBIsEncrypted = args[(int)PGInstallerParmeterIndex.IsEncrypted];
                string sTempFilename = args[(int)PGInstallerParmeterIndex.TempFilename];

                string sDBPassword = string.Empty;
                try
                {
                    if (sDBIsEncrypted == "1")
                        sDBPassword = DecryptPassword(sDBInputPassword);
                    else
                        sDBPassword = sDBInputPassword;
                }
                catch (Exception ex)
                {
                    return iInvalidArgs;
                }

                // The installer's exit code is returned as is; a failed start gives -999.
                return InstallPostgres(sInstallerExe, sDataFolder, sDBUser, sDBPassword, sPort, sTempFilename);
            }

            if (sAction == "getadminuser")
            {
                // Same eight-argument layout as createuser. The admin record, when one is found,
                // is printed to standard output.
                if (args.Length < (int)GetAdminUserParameterIndex.RequiredCount)
                    return 1;

                string sBinDir = args[(int)GetAdminUserParameterIndex.BinDir];
                string sDbHost = args[(int)GetAdminUserParameterIndex.DbHost];
                string sPortNo = args[(int)GetAdminUserParameterIndex.PortNo];
                string sDbUsername = args[(int)GetAdminUserParameterIndex.DbUsername];
                string sDBInputPassword = args[(int)GetAdminUserParameterIndex.PasswordInput];
                string sDBIsEncrypted = args[(int)GetAdminUserParameterIndex.IsEncrypted];
                string sTempFilename = args[(int)GetAdminUserParameterIndex.TempFilename];

                string sDBPassword = string.Empty;
                try
                {
                    sDBPassword = sDBIsEncrypted == "1" ? DecryptPassword(sDBInputPassword) : sDBInputPassword;
                }
                catch (Exception ex)
                {
                    return iInvalidArgs;
                }

                return GetAdminUserRecord(sBinDir, sDbHost, sPortNo, sDbUsername, sDBPassword, sTempFilename);
            }

            if (sAction == "updateconfig")
            {
                // Arguments are updateconfig, the config file path, then one or more key/value
                // pairs, so the length must be at least 4 and even. With 6 arguments, (6 - 2) % 2
                // is 0 and the check passes; with 5 the remainder is 1 and the call returns 1.
                if (args.Length < (int)UpdateConfigParameterIndex.RequiredCount || (args.Length - 2) % 2 != 0)
                    return 1;

                string sConfigPath = args[(int)UpdateConfigParameterIndex.ConfigPath];
                var settings = new Dictionary<string, string>();
                // Pairs start at index 2 and step by two. A key given twice keeps its last value
                // because the dictionary entry is overwritten.
                for (int i = (int)UpdateConfigParameterIndex.Key; i < args.Length; i += 2)
                {
                    settings[args[i]] = args[i + 1];
                }

                // Read or write errors on the config file give iInvalidArgs. A path that does not
                // exist is skipped inside UpdatePostgresConfigsBatch and still returns 0.
                try
                {
                    UpdatePostgresConfigsBatch(sConfigPath, settings);
                }
                catch (Exception ex)
                {
                    return iInvalidArgs;
                }

                return 0;
            }

            if (sAction == "dbsetup")
            {
                // The minimum is dbsetup, host, port, user and password. The same number 5 is
                // reused below as the size of the admin block.
                int requiredCount = 5;
                if (args.Length < requiredCount)
                    return 1;
                string sDbHost = args[(int)DBSetupParameterIndexWithoutAdmin.IPAddress];
                string sPortNo = args[(int)DBSetupParameterIndexWithoutAdmin.Port];
                string sDbUsername = args[(int)DBSetupParameterIndexWithoutAdmin.Username];
                string sDBInputPassword = args[(int)DBSetupParameterIndexWithoutAdmin.Password];
                bool bDBIsEncrypted = false;
                int index = (int)DBSetupParameterIndexWithoutAdmin.PasswordIsEncrypted;
                // The encrypted flag is optional. It is consumed, moving index from 5 to 6, only
                // when the argument is exactly "0" or "1". Any other value stays in place and is
                // read below as an admin name or a trailing argument.
                if (index < args.Length)
                {
                    if (args[index] == "0" || args[index] == "1")
                    {
                        bDBIsEncrypted = args[index++] == "1";
                    }
                }
                string sAdminUserName = string.Empty;
                string sAdminInputPassword = string.Empty;
                bool bAdminIsEncrypted = false;
                int iHTTPPort = 0;
                int iHTTPSPort = 0;
                string sTempFilename = string.Empty;
                bool bSilent = false;
                // The admin block is taken only when at least five arguments remain and the fourth
                // and fifth of them parse as integers (the HTTP and HTTPS ports). Example: dbsetup
                // h 5432 u pw 1 admin apw 0 80 443 err.txt 1 has 13 arguments. After the flag
                // index is 6 and 13 - 6 = 7; args[9] is 80 and args[10] is 443, so the block is
                // read and index ends at 11.
                if ((args.Length - index >= requiredCount) && int.TryParse(args[index + 3], out int i) && int.TryParse(args[index + 4], out i))
                {
                    sAdminUserName = args[index++];
                    sAdminInputPassword = args[index++];
                    bAdminIsEncrypted = args[index++] == "1";
                    // A blank admin password stops the run with iInvalidArgs, before the database
                    // password is checked.
                    if (string.IsNullOrWhiteSpace(sAdminInputPassword))
                        return iInvalidArgs;
                    // Both ports already parsed in the test above, so these calls succeed.
                    int.TryParse(args[index++], out iHTTPPort);
                    int.TryParse(args[index++], out iHTTPSPort);
                }
                // Continuing the example, two arguments remain: err.txt becomes the error-file
                // path and "1" turns on silent mode. With one left, "0" or "1" is read as the
                // silent flag and anything else as the path. Arguments past two are ignored.
                int restArgsCount = args.Length - index;
                if (restArgsCount > 0)
                {
                    if (restArgsCount >= 2)
                    {
                        sTempFilename = args[index++];
                        bSilent = args[index++] == "1";
                    }
                    else
                    {
                        string lastStr = args[index];
                        if (lastStr == "0" || lastStr == "1")
                        {
                            bSilent = args[index++] == "1";
                        }
                        else
                        {
                            sTempFilename = args[index++];
                        }
                    }
                }
                // A blank database password is rejected only after every position has been read.
                if (string.IsNullOrWhiteSpace(sDBInputPassword))
                    return iInvalidArgs;

                string sDBPassword = string.Empty;
                string sAdminPassword = string.Empty;
                try
                {
                    sDBPassword = bDBIsEncrypted ? DecryptPassword(sDBInputPassword) : sDBInputPassword;
                    // The admin password is decrypted only when one was given, and its own flag
                    // decides, independent of the database flag.
                    if (!string.IsNullOrEmpty(sAdminInputPassword))
                        sAdminPassword = bAdminIsEncrypted ? DecryptPassword(sAdminInputPassword) : sAdminInputPassword;
                }
                catch (Exception ex)
                {
                    return iInvalidArgs;
                }
                // we can suppress console output if we're called in a 'silent' run, or via the plugin
                return DBSetup(sDbHost, sPortNo, sDbUsername, sDBPassword, sAdminUserName, sAdminPassword, bAdminIsEncrypted, 
                    iHTTPPort, iHTTPSPort, bSilent, sTempFilename);
            }

            // The whole array goes to Process, so in this form args[0] is the database host, or,
            // when it is the only argument, a request for the migration check.
            int iResult = Process(args);
            // With at least ten arguments and "-debug" at index 9, the result is shown and the
            // program waits for a key before exiting.
            if (args.Count() >= 10 &&
                args[9] == "-debug")
            {
                Console.WriteLine(iResult);
                Console.WriteLine(System.Environment.NewLine);
                Console.WriteLine("Press any key to quit");
                Console.ReadKey();
            }
            return iResult;
        }

        /// <summary>
        /// Must run before any service helper is used. Otherwise GetPostgresInfo returns null and
        /// every version looks uninstalled. Process calls it on the requires-migration, install
        /// and migrate paths.
        /// </summary>
        private static void InitPostgresInfo()
        {
            // Only versions 9, 14 and 17 are known to the service helpers, and key 9 maps to the
            // 9.4 service name. Calling this again rewrites the same three entries.
            PostGresInfo postGresInfo = new PostGresInfo();
            postGresInfo.serviceName = "postgresql-x64-9.4";
            postgresVersionInfo[9] = postGresInfo;
            PostGresInfo postGresInfo2 = new PostGresInfo();
            postGresInfo2.serviceName = "postgresql-x64-14";
            postgresVersionInfo[14] = postGresInfo2;
            PostGresInfo postGresInfo3 = new PostGresInfo();
            postGresInfo3.serviceName = "postgresql-x64-17";
            postgresVersionInfo[17] = postGresInfo3;
        }

        /// <summary>
        /// Runs initdb on a new data folder with password authentication and UTF-8 encoding, and
        /// returns its exit code, or -999 if it could not be run. The password goes through a
        /// temporary file so it does not appear on the command line, and the finally block deletes
        /// that file on every path.
        /// </summary>
        private static int InitPostgresDatabase(string sBinDir, string sDataFolder, string sDBUser, string sDBPassword, string sTempDir)
        {
            // Prefers initdb.exe in the bin folder and otherwise falls back to the name without an
            // extension.
            string exePath = ToolPath(sBinDir, "initdb.exe");
            // The name is fixed, so any existing pwfile in that folder is overwritten and then
            // deleted.
            string sTempFilename = Path.Combine(sTempDir, "pwfile");
            int exitCode = -999;
            try
            {
                File.WriteAllText(sTempFilename, sDBPassword);
                string arguments = $"-U \"{sDBUser}\" -A password --pwfile=\"{sTempFilename}\" -E utf8 \"{sDataFolder}\"";
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = exePath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                // Output is not redirected, so there is no pipe to drain. WaitForExit has no
                // timeout and blocks until initdb ends.
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                    if (exitCode != 0)
                        WriteStringToTempFile($"initdb failed with exit code {exitCode}.", sTempDir);
                }
            }
            catch (Exception ex)
            {
                WriteStringToTempFile($"Error running initdb: {ex.Message}", sTempDir);
                exitCode = -999;
            }
            finally
            {
                // Deletion errors are swallowed so they cannot replace the exit code already set.
                try
                {
                    if (File.Exists(sTempFilename))
                        File.Delete(sTempFilename);
                }
                catch { }
            }
            return exitCode;
        }

        /// <summary>
        /// Creates a PostgreSQL role by running one CREATE USER statement through psql, and returns
        /// psql's exit code or -999.
        /// </summary>
        private static int CreatePostgresUser(string sBinDir, string sDbHost, string sPortNo, string sDbUsername, string sDbPassword, string sTempDir)
        {
            string exePath = ToolPath(sBinDir, "psql.exe");
            int exitCode = -999;

            // The name is placed unquoted into the SQL, so it must start with a letter or
            // underscore and hold only letters, digits, underscores and $. "iris_user1" passes;
            // "1user", "my-user" or a name with a space is rejected with -999. PostgreSQL folds an
            // unquoted name to lower case, so "IrisUser" creates irisuser.
            if (sDbUsername == null || !Regex.IsMatch(sDbUsername, @"^[\p{L}_][\p{L}\p{N}_$]*$"))
            {
                WriteStringToTempFile("Invalid database user name.", sTempDir);
                return exitCode;
            }

            string query = $"Create user {sDbUsername}";
            // A libpq connection string for the postgres maintenance database. It connects with
            // the same user name that the statement creates.
            string connInfo = $"user={sDbUsername} password={sDbPassword} host={sDbHost} dbname=postgres port={sPortNo}";
            // psql reads the trailing quoted string as its connection string, and -c runs the one
            // query and exits.
            string arguments = $"-c \"{query}\" \"{connInfo}\"";

            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = exePath,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    // No output is redirected, so psql writes to this program's console and the
                    // wait cannot stall on a full pipe.
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                    if (exitCode != 0)
                        WriteStringToTempFile($"psql command failed with exit code {exitCode}.", sTempDir);
                }
            }
            catch (Exception ex)
            {
                WriteStringToTempFile($"Error running psql: {ex.Message}", sTempDir);
                exitCode = -999;
            }

            return exitCode;
        }

        /// <summary>
        /// Runs the PostgreSQL installer in unattended mode, using the same password for the
        /// superuser and the Windows service account. Returns the installer's exit code, or -999
        /// when it cannot be started.
        /// </summary>
        private static int InstallPostgres(string sInstallerExe, string sDataFolder, string sDBUser, string sDBPassword, string sPort, string sTempFilename)
        {
            // Values are wrapped in double quotes, so a password or path must not itself contain
            // one.
            string arguments = $"--mode unattended --superaccount \"{sDBUser}\" --superpassword \"{sDBPassword}\" " +
                          $"--servicepassword \"{sDBPassword}\" --serverport {sPort} " +
                          $"--datadir \"{sDataFolder}\"";

            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = sInstallerExe,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };

            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    // Both streams are captured only to be read off and dropped; neither is
                    // logged.
                    string standardOutput = process.StandardOutput.ReadToEnd();
                    string errorOutput = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    int exitCode = process.ExitCode;
                    if (exitCode != 0)
                    {
                        // Here the last argument is the path of the error file itself.
                        WriteStringToTempFile($"Installation failed with exit code {exitCode}.", sTempFilename);
                    }
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                WriteStringToTempFile($"Error starting installer: {ex.Message}", sTempFilename);
                return -999;
            }
        }

        /// <summary>
        /// Queries the users table for the first row with account_type 2 and prints its login and
        /// password as one JSON object on standard output. Returns psql's exit code, or -999 if
        /// psql could not be started.
        /// </summary>
        private static int GetAdminUserRecord(string sBinDir, string sDbHost, string sPortNo, string sDbUsername, string sDbPassword, string sTempDir)
        {
            string exePath = ToolPath(sBinDir, "psql.exe");
            int exitCode = -999;

            // json_build_object yields one line per row, e.g. {"login" : "x", "password" : "y"}.
            // LIMIT 1 keeps at most one row even if several accounts have type 2.
            string query = "SELECT json_build_object('login', login, 'password', password) FROM users WHERE account_type = 2 LIMIT 1;";
            // The database name is single-quoted inside the connection string because it contains
            // spaces.
            string connInfo = $"host={sDbHost} dbname='{TargetDatabaseName}' port={sPortNo} user={sDbUsername}";
            // -A and -t turn off alignment and headers, so the output is only the JSON text.
            string arguments = $"-d \"{connInfo}\" -At -c \"{query}\"";

            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = exePath,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true, // capture the output
                RedirectStandardError = true   // capture errors
            };

            if (!string.IsNullOrEmpty(sDbPassword))
            {
                // The password reaches the child through PGPASSWORD rather than the command line.
                // With an empty password the variable is not set.
                psi.Environment["PGPASSWORD"] = sDbPassword;
            }

            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    // Read the output before waiting for exit to prevent deadlocks
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    process.WaitForExit();
                    exitCode = process.ExitCode;

                    if (exitCode == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(output))
                        {
                            // Trim removes any trailing newlines from the process output
                            Console.WriteLine(output.Trim());
                        }
                        else
                        {
                            // A query with no matching row still exits 0, and an empty line is
                            // printed.
                            Console.WriteLine("");
                        }
                    }
                    else
                    {
                        // On a non-zero exit the error file gets psql's stderr text together with
                        // the exit code.
                        WriteStringToTempFile($"psql query failed (Exit {exitCode}): {error}", sTempDir);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteStringToTempFile($"Error running psql query: {ex.Message}", sTempDir);
                exitCode = -999;
            }

            return exitCode;
        }

        // Handles batches of configurations with logic to comment out extra occurrences of the same key.
        private static void UpdatePostgresConfigsBatch(string configPath, Dictionary<string, string> settings)
        {
            // A missing file is not created; the method returns without writing and raises no
            // error.
            if (!File.Exists(configPath)) return;
            string content = File.ReadAllText(configPath);
            foreach (var kvp in settings)
            {
                string key = kvp.Key;
                string value = kvp.Value;
                // Matches a whole line that sets the key, whether active or commented with # or ;,
                // and with any spacing around =, e.g. "#port = 5432" or "  port=5432". The key is
                // inserted into the regex unescaped, so regex characters in a key change what
                // matches.
                string pattern = @"^\s*[#;]?\s*" + key + @"\s*=.*$";
                string replacement = $"{key} = {value}";
                
                bool keyFound = false;
                int matchCount = 0;

                // The first matching line becomes "key = value" and every later one is wrapped in
                // a comment. Example: port=5433 over "#port = 5432" and "port = 5432" gives "port
                // = 5433" and "# port = 5432 (duplicated and disabled by installer)".
                content = Regex.Replace(content, pattern, (match) =>
                {
                    matchCount++;
                    if (matchCount == 1)
                    {
                        keyFound = true;
                        return replacement; 
                    }
                    else
                    {
                        return $"# {match.Value} (duplicated and disabled by installer)";
                    }
                }, RegexOptions.Multiline);

                // A key with no matching line is appended at the end on its own line.
                if (!keyFound)
                {
                    content += Environment.NewLine + replacement + Environment.NewLine;
                }
            }
            // All keys are applied to the text in memory and written back in one write at the end.
            File.WriteAllText(configPath, content);
        }

        /// <summary>
        /// Runs DbConnectionCheck.exe with the connection values and returns its exit code, or -1
        /// if it could not be started. MigrateDBVersion reads a code above 3 as a destination
        /// database that already holds data.
        /// </summary>
        private static int DBConnectioCheck(string connectionCheckExe, string sHost, string sPort, string sDBUser, string sDBPassword)
        {
            string arguments = $"\"{sHost}\" \"{sPort}\" {sDBUser} \"{sDBPassword}\" 1 120";
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = connectionCheckExe,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };

            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    string standardOutput = process.StandardOutput.ReadToEnd();
                    string errorOutput = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    int exitCode = process.ExitCode;
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Dumps the target (legacy) database defined by the arguments.
        /// </summary>
        private static int DumpPreviousDatabase(string sTempFilename, string sPGDumpExe, string sHost, string sPort, string sDBUser, string sDBPassword, string sDBName)
        {
            // pg_dump writes the named database in custom format (-F c) to the temp file, which
            // pg_restore can read later. --no-password stops any prompt, so the password must come
            // from PGPASSWORD.
            string arguments = $"-h \"{sHost}\" -p \"{sPort}\" -U {sDBUser} -d \"{sDBName}\" --no-password -F c -f \"{sTempFilename}\" ";
            var psi = new System.Diagnostics.ProcessStartInfo 
            {
                FileName = sPGDumpExe,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };
            psi.Environment["PGPASSWORD"] = sDBPassword;
            // Pointing PGPASSFILE at the NUL device keeps a saved password file from being read,
            // so only PGPASSWORD supplies the password.
            psi.EnvironmentVariables["PGPASSFILE"] = "NUL";
                try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    string standardOutput = process.StandardOutput.ReadToEnd();
                    string errorOutput = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    int exitCode = process.ExitCode;
                    // Returns pg_dump's exit code; -1 means the process could not be started.
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
        /// <summary>
        /// Runs createdb to make an empty database with the given name, and returns its exit code
        /// or -1 on a failed start. Authentication works as in DumpPreviousDatabase.
        /// </summary>
        private static int CreateIrisDB(string sCreateDBExe, string sHost, string sPort, string sDBUser, string sDBPassword, string sDBName)
        {
            string arguments = $"-h \"{sHost}\" -p \"{sPort}\" -U {sDBUser} \"{sDBName}\" --no-password";
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = sCreateDBExe,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };
            psi.Environment["PGPASSWORD"] = sDBPassword;
            psi.EnvironmentVariables["PGPASSFILE"] = "NUL";
            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    string standardOutput = process.StandardOutput.ReadToEnd();
                    string errorOutput = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    int exitCode = process.ExitCode;
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Prepares a data folder for the v17 server. It copies the certificate, key and
        /// pg_hba.conf from the settings folder, overwriting any copies, then writes
        /// postgresql.conf from the postgresql.conf.v17 template with the tuned values. A missing
        /// source file makes File.Copy throw, and nothing here catches it.
        /// </summary>
        private static void UpdateSettings(PostgresConfigSettings pgConfigs)
        {
            // Copying crt, key and pg_hba confs from the program files
            File.Copy(Path.Combine(pgConfigs.PostGresSettingsLocation, "server.crt"), Path.Combine(pgConfigs.DataDir, "server.crt"), true);
            File.Copy(Path.Combine(pgConfigs.PostGresSettingsLocation, "server.key"), Path.Combine(pgConfigs.DataDir, "server.key"), true);
            File.Copy(Path.Combine(pgConfigs.PostGresSettingsLocation, "pg_hba.conf"), Path.Combine(pgConfigs.DataDir, "pg_hba.conf"), true);

            string sPostGresConfigPath = Path.Combine(pgConfigs.PostGresSettingsLocation, "postgresql.conf.v17");
            string sPGDataConfigPath = Path.Combine(pgConfigs.DataDir, "postgresql.conf");
            // The template is read from the settings folder, not the data folder, so every run
            // starts again from the placeholders.
            List<string> lines = File.ReadAllLines(sPostGresConfigPath).ToList();

            // Tune the postgresql.conf parameters depending on system spec
            lines[MAX_CONNECTIONS_LINE_NUMBER] = lines[MAX_CONNECTIONS_LINE_NUMBER].Replace("max_connections = xxx", $"max_connections = {pgConfigs.MaxConnections}");
            lines[SHARED_BUFFERS_LINE_NUMBER] = lines[SHARED_BUFFERS_LINE_NUMBER].Replace("shared_buffers = xxx", $"shared_buffers = {pgConfigs.SharedBuffers}");
            // Example: if the line at index 63 reads "port = XXXX" and Port is "5433", it becomes
            // "port = 5433". The keep-alive lines are turned from commented defaults into active
            // settings in the same way.
            lines[PORT_LINE_NUMBER] = lines[PORT_LINE_NUMBER].Replace("port = XXXX", $"port = {pgConfigs.Port}");
            lines[KEEPALIVES_IDLE_LINE_NUMBER] = lines[KEEPALIVES_IDLE_LINE_NUMBER].Replace("#tcp_keepalives_idle = 0", $"tcp_keepalives_idle = {pgConfigs.DBKeepAliveIdle}");
            lines[KEEPALIVES_INTERVAL_LINE_NUMBER] = lines[KEEPALIVES_INTERVAL_LINE_NUMBER].Replace("#tcp_keepalives_interval = 0", $"tcp_keepalives_interval = {pgConfigs.DBKeepAliveInterval}");
            lines[KEEPALIVES_COUNT_LINE_NUMBER] = lines[KEEPALIVES_COUNT_LINE_NUMBER].Replace("#tcp_keepalives_count = 0", $"tcp_keepalives_count = {pgConfigs.DBKeepAliveCount}");
            // The result replaces the data folder's postgresql.conf completely.
            File.WriteAllLines(sPGDataConfigPath, lines);

        }

        /// <summary>
        /// Runs initdb on the data folder with password authentication read from the given file and
        /// UTF-8 encoding, and returns its exit code or -1. The user name is not quoted, so it must
        /// not contain spaces.
        /// </summary>
        private static int InitialiseDB(string sInitDBPath, string sTempPWFile, string sDataDir, string sDBUser)
        {
            string arguments = $"-U {sDBUser} -A password --pwfile=\"{sTempPWFile}\" -E utf8 \"{sDataDir}\"";
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = sInitDBPath,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };

            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    string standardOutput = process.StandardOutput.ReadToEnd();
                    string errorOutput = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    int exitCode = process.ExitCode;

                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
        /// <summary>
        /// Reports whether a version 14 or version 9 service exists and can be brought to Running,
        /// checking 14 first; version 17 is not considered. After the test each service is put back
        /// in the state it was found in.
        /// </summary>
        private static bool RequiresMigration()
        {
            bool Has9Install = PostgresServiceExists(9);
            bool Has14Install = PostgresServiceExists(14);
            if (Has14Install)
            {
                // in case it's already running, we need to restore the start state later
                bool wasStopped = ServiceStopped(14);
                // ServiceStopped is false for every status but Stopped, such as Running or a
                // pending state. Passing false starts the service. On success, wasStopped is
                // passed as bStop, which stops a service found stopped and leaves a running one as
                // it was.
                if (StartStopService(14, false))
                {
                    // we may be starting a service that shouldn't actually be running. Restore this.
                    StartStopService(14, wasStopped);
                    return true;
                }
            }
            if (Has9Install)
            {
                // in case it's already running, we need to restore the start state later
                bool wasStopped = ServiceStopped(9);
                // Same test for version 9, reached when the version 14 test did not return true.
                if (StartStopService(9, false))
                {
                    // we may be starting a service that shouldn't actually be running. Restore this.
                    StartStopService(9, wasStopped);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the application database from an older PostgreSQL service into version 17 by dump
        /// and restore. It proceeds only when a v17 service exists and a 14 or 9 service is
        /// present, preferring 14. The host, port, user and password arguments are used only for
        /// the emptiness check. The dump, createdb and restore steps use localhost, port 5432 and
        /// fixed credentials.
        /// </summary>
        static MigrateResult MigrateDBVersion(string sHost, string sPort, string sUser, string sPassword, string sTempDir)
        {
            // get the directory of program files so we can pass it to various
            // postgres cli tools later
            string programFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            bool Has9Install = PostgresServiceExists(9);
            bool Has14Install = PostgresServiceExists(14);
            bool Has17Install = PostgresServiceExists(17);
            int? version = null;
            // We need to check if a v17 database already exists. If there's something non-empty in there
            // already then we simply cannot do anything about it at this point because we don't want to
            // delete a user's data.
            string newDBVersion = "17";
            // Without a v17 service, version stays null and the method ends with
            // NODBTOMIGRATEFROM.
            if (Has17Install)
            {
                // Start the newer version and check if it's empty before we waste any more time.
                StartStopService(17, false);
                string connectionCheckExe = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DbConnectionCheck.exe");
                int iRes = DBConnectioCheck(connectionCheckExe, sHost, sPort, sUser, sPassword);
                // Any check result above 3 is taken to mean the destination already has data, and
                // nothing is touched.
                if (iRes > 3)
                {
                    WriteStringToTempFile("There is already an existing database with real data in it. Migration can only take place if the destination database is empty.", sTempDir);
                    return MigrateResult.DBNOTEMPTY;
                }

                // stop the v17 service again while the old database is dumped
                StartStopService(17, true, 3000);

                // Ensure the older version is running.
                if (Has14Install)
                {
                    // From here only one server runs at a time. The dump and restore both connect
                    // to localhost port 5432, so whichever service is running decides which server
                    // answers.
                    StartStopService(14, false);
                    version = 14;
                }
                else if (Has9Install)
                {
                    StartStopService(9, false);
                    version = 9;
                }
                else
                {
                    WriteStringToTempFile("There is no database to migrate from.", sTempDir);
                    return MigrateResult.NOTHINGTOMIGRATEFROM;
                }
            }

            string sDumpBin;
            int iDumpResult;
            string sPGRestoreBin;
            string sTempFileName;
            if (version.HasValue)
            {
                // The tool path uses the bare major version, e.g.
                // ProgramW6432\PostgreSQL\14\bin\pg_dump.exe; for version 9 the folder is
                // PostgreSQL\9.
                sDumpBin = Path.Combine(new string[] {
                        programFiles,
                        "PostgreSQL",
                        version.Value.ToString(),
                        "bin",
                        "pg_dump.exe"
                    });
                // Create a temporary file we can export the db to
                sTempFileName = Path.GetTempFileName();
                // run the dump for the source database found above
                iDumpResult = DumpPreviousDatabase(sTempFileName, sDumpBin, "localhost", "5432", "postgres", "password", TargetDatabaseName);
                // An exit code equal to SRCDUMPFAILED (1) ends the migration before the old
                // service is stopped.
                if (iDumpResult == (int)MigrateResult.SRCDUMPFAILED)
                {
                    WriteStringToTempFile($"Database dump failed with exit code" + iDumpResult + ".", sTempDir);
                    return MigrateResult.SRCDUMPFAILED;
                }
                // The old service is stopped before v17 starts, so the restore reaches the v17
                // server on port 5432.
                StartStopService(version.Value, true);
                // We'll need to start the new v17 service
                StartStopService(17, false);
                // Create the Iris database
                iDumpResult = CreateIrisDB(Path.Combine(new string[] { programFiles, "PostgreSQL", newDBVersion, "bin", "createdb.exe" }), "localhost", "5432", "postgres", "password", TargetDatabaseName);
                sPGRestoreBin = Path.Combine(new string[] { programFiles, "PostgreSQL", newDBVersion, "bin", "pg_restore.exe" });
                iDumpResult = MigrateDB(sTempFileName, sPGRestoreBin, "localhost", "5432", "postgres", "password", TargetDatabaseName);
                // From here the returned value depends only on deleting the temp file: SUCCESS, or
                // EXCEPTION with the message in the error file.
                try
                {
                    File.Delete(sTempFileName);
                    return MigrateResult.SUCCESS;
                }
                catch (Exception ex)
                {
                    WriteStringToTempFile(ex.Message, sTempDir);
                    return MigrateResult.EXCEPTION;
                }
            }
            else
            {
                WriteStringToTempFile("There is no compatible database to migrate from.", sTempDir);
                return MigrateResult.NODBTOMIGRATEFROM;
            }
        }

        /// <summary>
        /// Runs the given restore tool (MigrateDBVersion passes pg_restore.exe) to load the dump
        /// file into the named database, and returns its exit code or -1. Output is not redirected
        /// and a window is allowed, so --verbose progress shows on screen.
        /// </summary>
        private static int MigrateDB(string sTempFilename, string sPSQLExe, string sHost, string sPort, string sDBUser, string sDBPassword, string sDBName)
        {
            string arguments = $"-h \"{sHost}\" -p \"{sPort}\" -U {sDBUser} -d \"{sDBName}\" --no-password --verbose \"{sTempFilename}\"";
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = sPSQLExe,
                Arguments = arguments,
                RedirectStandardOutput = false,
                RedirectStandardError = false,
                UseShellExecute = false,
                CreateNoWindow = false,
                Verb = "runas"
            };
            psi.Environment["PGPASSWORD"] = sDBPassword;
            psi.EnvironmentVariables["PGPASSFILE"] = "NUL";
            try
            {
                using (var process = System.Diagnostics.Process.Start(psi))
                {
                    process.WaitForExit();
                    int exitCode = process.ExitCode;
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns null for a version InitPostgresInfo did not register, which every service helper
        /// treats as not installed.
        /// </summary>
        private static PostGresInfo GetPostgresInfo(int iVersion)
        {
            if (postgresVersionInfo.ContainsKey(iVersion))
                return postgresVersionInfo[iVersion];
               
            return null;
        }
        /// <summary>
        /// True only when the version is registered, its service is installed and its current
        /// status is exactly Stopped. An unknown version or a missing service gives false.
        /// </summary>
        private static bool ServiceStopped(int iVersion)
        {
            PostGresInfo postGresInfo = GetPostgresInfo(iVersion);
            if (postGresInfo != null)
            {
                if (PostgresServiceExists(iVersion))
                {
                    // Only care whether it's stopped, not about the exact state. It may be running but stopped.
                    ServiceController serviceController = new ServiceController();
                    serviceController.ServiceName = postGresInfo.serviceName;
                    return serviceController.Status == ServiceControllerStatus.Stopped;
                }
            }
            return false;
        }

        /// <summary>
        /// bStop true stops the service and false starts it, then waits up to timeoutMilliseconds
        /// (3000 by default) for the target state. Returns true at once if the service is already
        /// there, and false for an unknown version or a missing service.
        /// </summary>
        private static bool StartStopService(int iVersion, bool bStop, int timeoutMilliseconds = 3000)
        {
            PostGresInfo postGresInfo = GetPostgresInfo(iVersion);
            if (postGresInfo != null)
            {
                if (PostgresServiceExists(iVersion))
                {
                    ServiceController serviceController = new ServiceController();
                    serviceController.ServiceName = postGresInfo.serviceName;
                    if (bStop)
                    {
                        if (serviceController.Status == ServiceControllerStatus.Stopped)
                            return true; // Service is already stopped

                        serviceController.Stop();
                        // WaitForStatus refreshes Status while it polls, and throws
                        // System.ServiceProcess.TimeoutException if the timeout passes first.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(timeoutMilliseconds));
                        return serviceController.Status == ServiceControllerStatus.Stopped;

                    }
                    else
                    {
                        if (serviceController.Status == ServiceControllerStatus.Running)
                            return true; // Service is already running

                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeoutMilliseconds));
                        return serviceController.Status == ServiceControllerStatus.Running;
                    }
                }
            }
            return false; // Return false if service not found
        }

        /// <summary>
        /// Looks through all installed services for an exact, case-sensitive match on the
        /// registered service name.
        /// </summary>
        private static bool PostgresServiceExists(int iVersion)
        {
            PostGresInfo PostgresInfo = GetPostgresInfo(iVersion);
            if (PostgresInfo == null)
                return false;
            return ServiceController.GetServices().FirstOrDefault(serviceController => serviceController.ServiceName == PostgresInfo.serviceName) != null;
        }

        /// <summary>
        /// The PostgreSQL tools carry ".exe" only on Windows; elsewhere the name without it is run.
        /// </summary>
        private static string ToolPath(string sBinDir, string sExeName)
        {
            // Example: bin folder C:\pg\bin with psql.exe gives C:\pg\bin\psql.exe if that file
            // exists, otherwise C:\pg\bin\psql.
            string sPath = Path.Combine(sBinDir, sExeName);
            return File.Exists(sPath) ? sPath : Path.ChangeExtension(sPath, null);
        }

        /// <summary>
        /// Treats null, empty and whitespace-only strings as empty, since Trim removes the
        /// whitespace before the comparison.
        /// </summary>
        private static bool isNullOrEmpty(string s)
        {
            if (s == null || s.Trim() == "")
                return true;
            return false;
        }

        /// <summary>
        /// Writes one message to the error file named by the caller. StreamWriter replaces the
        /// file's contents, so only the latest message survives. CRLF pairs become spaces so the
        /// message stays on one line. A null or empty path writes nothing, and any write error is
        /// swallowed.
        /// </summary>
        private static void WriteStringToTempFile(string sString, string sFilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(sFilePath))
                    using (var sw = new StreamWriter(sFilePath))
                    {
                        sw.WriteLine(sString.Replace("\r\n", " "));
                    }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Decrypts through the CredentialsEncryptor and returns null, rather than throwing, when
        /// decryption fails.
        /// </summary>
        private static string DecryptPassword(string sPassword)
        {
            try
            {
                IXVELIO.Security.Cryptography.Encryptor passwordDecryptor = new IrisDB.Encryption.CredentialsEncryptor();
                return passwordDecryptor.Decrypt(sPassword);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds or updates the schema inside one transaction and saves the connection
        /// credentials, returning 0 on success and 1 on any failure. On failure the transaction is
        /// rolled back, the message goes to the error file and the exception is logged as JSON.
        /// Unless silent, the details are printed and the program waits for Enter.
        /// </summary>
        private static int DBSetup(string sDbHost, string sPortNo, string sDbUsername, string sDbPassword, 
            string sAdminUserName, string sAdminPassword, bool bAdminPasswordIsEncrypted, 
            int iHTTPPort, int iHTTPSPort, bool bSilent,string sTempFilename)
        {
            cPostGresDatabase PostGresDataBase = null;
            // Logs go to Config.Paths.DBSetupLogLocation, tagged with the entry assembly's version
            // when it has one.
            IXVELIO.Util.Logger logger = new IXVELIO.Util.Logger(Config.Paths.DBSetupLogLocation,
    Assembly.GetEntryAssembly()?.GetName().Version?.ToString(), sIrisDBSetup);

            for (int i = 0; i < 2; i++)
            {
                try
                {
                    // The fifth argument is false in the position where Process passes its
                    // -resetdb choice.
                    PostGresDataBase = cPostGresDatabase.Instance(sDbHost, sPortNo, sDbUsername, sDbPassword, false, true);
                    if (PostGresDataBase != null)
                    {
                        // Every step until Commit runs in this transaction, so a failure at any
                        // step undoes the database work done before it.
                        PostGresDataBase.BeginTransaction();

                        try
                        {
                            // Do the setup stuff - tables, SP and functions.
                            PostGresDataBase.Setup();

                            // Now add the default Admin user
                            if (!string.IsNullOrEmpty(sAdminUserName) && !string.IsNullOrEmpty(sAdminPassword))
                            {
                                // Reached only when both an admin name and a password were
                                // supplied; the UpdateNginxPortNo call runs only in that case too.
                                PostGresDataBase.SetAdmin(sAdminUserName, sAdminPassword, bAdminPasswordIsEncrypted);
                                IrisWebServerLibrary.Manager.UpdateNginxPortNo(iHTTPPort, iHTTPSPort);
                            }

                            string sProgramDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            // Unlike in Process, the program folder and executable names are
                            // stored unconditionally here.
                            PostGresDataBase.StorePasswordResetFileLocations(sProgramDir, sPasswordResetExe);
                            PostGresDataBase.StorePLICImporterFileLocation(sProgramDir, sPLICImporterExe);

                            // Now prepare for running Iris.
                            PostGresDataBase.PrepareIrisDB();

                            // Create the table to hold the QC jobs that's used by the convert server and some backgeound services
                            PostGresDataBase.PrepareIrisQCJobsManagement();

                            // store the databaes settings for Iris to use
                            var connMgr = IXVELIO.ProgramPattern.Singleton<ConnectionManager>.Instance;
                            // Convert.ToInt32 throws for a non-numeric port. The dbsetup action
                            // does not check the port earlier, so that case ends in the rollback
                            // path.
                            Credentials credentials = new Credentials
                            {
                                Host = sDbHost,
                                Port = Convert.ToInt32(sPortNo), 
                                UserName = sDbUsername,
                                Password = sDbPassword
                            };
                            connMgr.credentials = credentials;
                            // Credentials are saved before Commit, so they are written even if
                            // Commit then throws.
                            connMgr.SaveCredentials();

                            PostGresDataBase.Commit();

                            return 0;
                        }
                        catch (Exception ex)
                        {
                            PostGresDataBase.Rollback();
                            WriteStringToTempFile(ex.Message, sTempFilename);
                            var json = JsonConvert.SerializeObject(ex);
                            logger.Log(json, Logger.LogState.Error, true, null, "DB Setup");
                            if (!bSilent)
                            {
                                Console.WriteLine("Database script error:");
                                Console.WriteLine(json);
                                Console.WriteLine("Press ENTER to continue.");
                                Console.ReadLine();
                            }
                            return 1;
                        }
                    }
                    else
                    {
                        if (!bSilent)
                        {
                            Console.WriteLine("Can't access database. Press ENTER.");
                            Console.ReadLine();
                        }
                        return 1;
                    }
                }
                catch (Exception ex)
                {
                    // Errors from Instance or BeginTransaction land here, outside the inner block,
                    // so no Rollback is attempted.
                    WriteStringToTempFile(ex.Message, sTempFilename);
                    var json = JsonConvert.SerializeObject(ex);
                    logger.Log(json, Logger.LogState.Error, true, null, "DB Setup");
                    if (!bSilent)
                    {
                        Console.WriteLine("Can't access database due to the following:");
                        Console.WriteLine(JsonConvert.SerializeObject(ex));
                        Console.WriteLine("Press ENTER to continue.");
                        Console.ReadLine();
                    }
                    return 1;
                }
            }
            if (!bSilent)
            {
                Console.WriteLine("Unknown error");
                Console.WriteLine("Press ENTER to continue.");
                Console.ReadLine();
            }
            return 1;
        }

        /// <summary>
        /// Handles the positional argument forms. A single argument asks whether a migration is
        /// needed; four or more start with host, port, user, password and an optional encrypted
        /// flag. The count and the word at index 5 then choose -migratedb (7 arguments), -installdb
        /// (10), an admin block (11 or 12, with -resetdb or -silent at 11), -test (6) or a plain
        /// setup.
        /// </summary>
        private static int Process(string[] args)
        {
            // wedge in our migration/installer code
            if (args != null && args.Count() == iNumRequireMigrateArgs)
            {
                // The service helpers need the version table, so it is filled before
                // RequiresMigration. The exit code is 1 when a migration is needed and 0
                // otherwise.
                InitPostgresInfo();
                return RequiresMigration() ? 1 : 0;
            }

            if (args != null && args.Count() >= 4)
            {
                string sDbHost = args[0];
                string sPortNo = args[1];
                string sDbUsername = args[2];
                string sDbPassword = args[3];
                bool bPasswordEncrypted = false;
                if (args.Count() > 4)
                {
                    // Only "1" marks the password as encrypted.
                    bPasswordEncrypted = args[4] == "1";
                }

                string sPasswordResetUrl = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string sPasswordResetPath = sPasswordResetExe;
                string sPLICImporterPath = sPLICImporterExe;
                string sAdminUserName = null;
                string sAdminPassword = null;
                bool bAdminPasswordIsEncrypted = false;
                string sTempFilename = null;
                PostgresConfigSettings pgConfigs = null;
                int iHTTPPort = 0;
                int iHTTPSPort = 0;

                if (bPasswordEncrypted)
                {
                    sDbPassword = DecryptPassword(sDbPassword);
                }

                // A password that fails to decrypt comes back null and is rejected here with 2, as
                // is an empty one.
                if (string.IsNullOrEmpty(sDbPassword))
                {
                    return 2;
                }

                int iPortNo;
                // The port must be an integer here, even though it is passed on as the original
                // string.
                if (!int.TryParse(sPortNo, out iPortNo))
                {
                    return 2;
                }

                bool bMigrateDb = false;
                bool bInstallDb = false;

                if (args.Count() > iNumDBArgs)
                {
                    // Exact counts are required: -migratedb needs 7 arguments and -installdb needs
                    // 10. Any other count with those words falls through to the setup path.
                    if (args.Count() == iNumPGMigrateArgs + iNumDBArgs && args[5].ToLower().Trim() == "-migratedb")
                    {
                        bMigrateDb = true;
                    }
                    else if (args.Count() == iNumPGInstallArgs + iNumDBArgs && args[5].ToLower().Trim() == "-installdb")
                    {
                        bInstallDb = true;
                    }
                    if (bInstallDb || bMigrateDb)
                    {
                        // Both modes stop every installed 9, 14 and 17 service before doing
                        // anything else.
                        InitPostgresInfo();
                        bool Has9Install = PostgresServiceExists(9);
                        bool Has14Install = PostgresServiceExists(14);
                        bool Has17Install = PostgresServiceExists(17);
                        if (Has9Install)
                            StartStopService(9, true);
                        if (Has14Install)
                            StartStopService(14, true);
                        if (Has17Install)
                            StartStopService(17, true);
                        if (bInstallDb)
                        {
                            string PGInstallerName = args[6];
                            string pgDataFolder = args[7];
                            sTempFilename = args[8];
                            // Backslashes are doubled so raw Windows paths in the JSON become
                            // valid escapes. "C:\Iris\pg" becomes "C:\\Iris\\pg", which Json.NET
                            // reads back as C:\Iris\pg.
                            string sEscapedJson = args[9].Replace(@"\", @"\\");
                            try
                            {
                                // A JSON parse error is ignored and leaves pgConfigs null.
                                pgConfigs = JsonConvert.DeserializeObject<PostgresConfigSettings>(sEscapedJson);
                                pgConfigs.Port = sPortNo;
                            }
                            catch (Exception ex) { }
                            string programFiles = Environment.GetEnvironmentVariable("ProgramW6432");

                            // if we've said we want to overwrite, we need to either run fresh,
                            // or skip directly to updating settings.
                            const bool bOverwrite = true;
                            // bOverwrite is a constant true, so this block always runs. Without a
                            // v17 service the installer runs first; with one, the install is
                            // skipped and only the data folder and config are refreshed.
                            if (!Has17Install || bOverwrite)
                            {
                                bool bInstalled = false;
                                if (!Has17Install)
                                    bInstalled = InstallPostgres(PGInstallerName, pgDataFolder, sDbUsername, sDbPassword, sPortNo, sTempFilename) == 0;
                                else if (bOverwrite)
                                    bInstalled = true;

                                if (bInstalled)
                                {
                                    // read registry data directory
                                    using (RegistryKey lmRegHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                                    {
                                        // The data folder comes from the v17 install's registry
                                        // entry. If the key or value is missing, nothing more is
                                        // done before the exit below.
                                        string pgDataDir = lmRegHive.OpenSubKey(sPostgresRegistryKey)?.GetValue("Data Directory")?.ToString();
                                        if (pgDataDir != null)
                                        {
                                            // will run one off after a fresh install
                                            if (IXVELIO.Util.FileUtil.DirectoryIsEmpty(pgDataDir))
                                            {
                                                // these migrations use the plugin to directly run an external tool with no opportunity for encryption,
                                                // so we write password to a temp file we can destroy later.
                                                string tempPWFile = Path.GetTempFileName();
                                                string initDBPath = Path.Combine(programFiles, PGInitDB);
                                                try
                                                {
                                                    // A write failure is printed, and the run carries on
                                                    // to initdb with the file as it is.
                                                    File.WriteAllText(tempPWFile, sDbPassword);
                                                }
                                                catch (IOException e)
                                                {
                                                    Console.WriteLine("An error occurred: " + e.Message);
                                                }
                                                // initdb runs only when the registry folder was
                                                // found empty, and its target is the data-folder
                                                // argument, not that registry path. The password
                                                // file is deleted right after.
                                                InitialiseDB(initDBPath, tempPWFile, pgDataFolder, sDbUsername);

                                                File.Delete(tempPWFile);
                                            }

                                            // stop v17 service, update the datadir and config, then restart v17 service
                                            StartStopService(17, true, 3000);
                                            // With v17 stopped just above, DataDir is set to the
                                            // registry folder so UpdateSettings writes there. The
                                            // service is started again afterwards.
                                            pgConfigs.DataDir = pgDataDir;
                                            UpdateSettings(pgConfigs);
                                            StartStopService(17, false);
                                        }
                                    }
                                }
                                else
                                {
                                    WriteStringToTempFile("Failed to initialise Postgres Database. The location for the database files must be empty and have write access. Please run setup again and choose a different location.", sTempFilename);
                                }
                            }
                            // The install form always ends the process here with exit code 1,
                            // whether or not the steps above succeeded, so nothing after this line
                            // runs for it.
                            Environment.Exit(1);
                        }
                        if (bMigrateDb)
                        {
                            // For -migratedb, index 6 is the error-file path, and the
                            // MigrateResult value becomes the exit code.
                            sTempFilename = args[6];
                            MigrateResult Result = MigrateDBVersion(sDbHost, sPortNo, sDbUsername, sDbPassword, sTempFilename);
                            return (int)Result;
                        }
                    }
                    // Eleven or more arguments carry the admin name, admin password, its encrypted
                    // flag, the HTTP and HTTPS ports and the error-file path at indices 5 to 10.
                    // The admin password is passed on as given, together with its flag.
                    if (args.Count() >= 11)
                    {
                        sAdminUserName = args[5];
                        sAdminPassword = args[6];
                        bAdminPasswordIsEncrypted = args[7] == "1";
                        string sHTTPPort = args[8];
                        string sHTTPSPort = args[9];
                        sTempFilename = args[10];
                        if (!int.TryParse(sHTTPPort, out iHTTPPort))
                        {
                            return 2;
                        }

                        if (!int.TryParse(sHTTPSPort, out iHTTPSPort))
                        {
                            return 2;
                        }
                    }
                }

                bool bReset = false, bTest = false, bSilent = false;
                // A twelfth argument may be -resetdb or -silent. -resetdb asks for typed
                // confirmation and returns 0 unless the answer is "yes" in any case. -silent
                // suppresses every console prompt below.
                if (args.Count() == 12)
                {
                    if (args[11].ToLower().Trim() == "-resetdb")
                    {
                        bReset = true;
                        System.Console.Write(string.Concat(new string[] { "Are you sure you wish to reset the database at ", sDbHost, " (yes/no): " }));
                        if (!Console.ReadLine().Equals("yes", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            return 0;
                        }
                    }
                    else if (args[11].ToLower().Trim() == "-silent")
                    {
                        bSilent = true;
                    }
                }
                else if (args.Count() == 6)
                {
                    // With exactly six arguments, "-test" at index 5 only checks that a connection
                    // can be made.
                    if (args[5].ToLower().Trim() == "-test")
                        bTest = true;
                }

                cPostGresDatabase PostGresDataBase = null;

                if (bTest)
                {
                    try
                    {
                        // The last two constructor arguments are false here, unlike the Instance
                        // calls used for setup. A constructor failure throws into the catch, so a
                        // constructed object gives 0.
                        using (PostGresDataBase = new cPostGresDatabase(sDbHost, sPortNo, sDbUsername, sDbPassword, false, false))
                        {
                            PostGresDataBase.CloseConnection();
                        }
                        if (PostGresDataBase != null)
                            return 0;
                        else
                            return 1;
                    }
                    catch (Exception ex)
                    {
                        // With six arguments no error-file path was given, so sTempFilename is
                        // null and nothing is written.
                        WriteStringToTempFile(ex.Message, sTempFilename);
                        return 1;
                    }
                }
                else
                {
                    IXVELIO.Util.Logger logger = new IXVELIO.Util.Logger(Config.Paths.DBSetupLogLocation, Assembly.GetEntryAssembly()?.GetName().Version?.ToString(), sIrisDBSetup);

                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            // The steps below follow the same order as DBSetup, with bReset passed
                            // to Instance where DBSetup passes false.
                            PostGresDataBase = cPostGresDatabase.Instance(sDbHost, sPortNo, sDbUsername, sDbPassword, bReset, true);
                            if (PostGresDataBase != null)
                            {
                                PostGresDataBase.BeginTransaction();

                                try
                                {
                                    // Do the setup stuff - tables, SP and functions.
                                    PostGresDataBase.Setup();

                                    // Now add the default Admin user
                                    if (!string.IsNullOrEmpty(sAdminUserName) && !string.IsNullOrEmpty(sAdminPassword))
                                    {
                                        PostGresDataBase.SetAdmin(sAdminUserName, sAdminPassword, bAdminPasswordIsEncrypted);
                                        IrisWebServerLibrary.Manager.UpdateNginxPortNo(iHTTPPort, iHTTPSPort);
                                    }

                                    // sPasswordResetUrl is this program's folder, where the
                                    // password-reset and licence-import programs sit beside it.
                                    if (!isNullOrEmpty(sPasswordResetUrl) && !isNullOrEmpty(sPasswordResetPath))
                                    {
                                        // The executable names are non-empty constants, so this
                                        // branch is taken whenever the program folder is known;
                                        // the else branch stores empty strings.
                                        PostGresDataBase.StorePasswordResetFileLocations(sPasswordResetUrl, sPasswordResetPath);
                                    }
                                    else
                                    {
                                        PostGresDataBase.StorePasswordResetFileLocations("", "");
                                    }

                                    if (!isNullOrEmpty(sPasswordResetUrl) && !isNullOrEmpty(sPLICImporterPath))
                                    {
                                        PostGresDataBase.StorePLICImporterFileLocation(sPasswordResetUrl, sPLICImporterPath);
                                    }
                                    else
                                    {
                                        PostGresDataBase.StorePLICImporterFileLocation("", "");
                                    }

                                    // Now prepare for running Iris.
                                    PostGresDataBase.PrepareIrisDB();

                                    // Create the table to hold the QC jobs that's used by the convert server and some background services
                                    PostGresDataBase.PrepareIrisQCJobsManagement();

                                    // store the databaes settings for Iris to use
                                    var connMgr = IXVELIO.ProgramPattern.Singleton<ConnectionManager>.Instance;
                                    Credentials credentials = new Credentials
                                    {
                                        Host = sDbHost,
                                        Port = Convert.ToInt32(sPortNo),
                                        UserName = sDbUsername,
                                        Password = sDbPassword
                                    };
                                    connMgr.credentials = credentials;
                                    connMgr.SaveCredentials();
                                    // As in DBSetup, the credentials are already saved by the time
                                    // Commit runs.
                                    PostGresDataBase.Commit();

                                    return 0;
                                }
                                catch (Exception ex)
                                {
                                    PostGresDataBase.Rollback();
                                    WriteStringToTempFile(ex.Message, sTempFilename);
                                    var json = JsonConvert.SerializeObject(ex);
                                    logger.Log(json, Logger.LogState.Error, true, null, "DB Setup");
                                    if (!bSilent)
                                    {
                                        Console.WriteLine("Database script error:");
                                        Console.WriteLine(json);
                                        Console.WriteLine("Press ENTER to continue.");
                                        Console.ReadLine();
                                    }

                                    return 1;
                                }
                            }
                            else
                            {
                                if (!bSilent)
                                {
                                    Console.WriteLine("Can't access database. Press ENTER.");
                                    Console.ReadLine();
                                }
                                return 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteStringToTempFile(ex.Message, sTempFilename);
                            var json = JsonConvert.SerializeObject(ex);
                            logger.Log(json, Logger.LogState.Error, true, null, "DB Setup");
                            if (!bSilent)
                            {
                                Console.WriteLine("Can't access database due to the following:");
                                Console.WriteLine(JsonConvert.SerializeObject(ex));
                                Console.WriteLine("Press ENTER to continue.");
                                Console.ReadLine();
                            }
                            return 1;
                        }
                    }

                    if (!bSilent)
                    {
                        Console.WriteLine("Unknown error");
                        Console.WriteLine("Press ENTER to continue.");
                        Console.ReadLine();
                    }
                    return 1;
                }
            }
            else
            {
                // Reached with two or three arguments: zero arguments return 1 in Main, and one is
                // the migration query.
                Console.WriteLine("Invalid arguments");
                Console.ReadLine();
                return 2;
            }
        }
    }
}
