/*
 * Starts the licence importer as a separate mono process and checks what it does with .plic files:
 * which licences it stores in the database, where it moves each file, and its exit code. The
 * constructor makes a fresh work folder and makes it the current directory. It then prepares the
 * database and saves the connection credentials under that folder, so the importer, started there,
 * finds them. Licences come from LicenseGeneratorTests.Domain, bound either to this machine's
 * server ID or to another server. They are read back through the same cPostGresDatabase instance
 * the setup used. Dispose closes that instance and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using IrisDB;
using IrisWebServerFromDotNetUtil.Code.License;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.License;
using Xunit;

namespace IrisLicenseGenerator.Tests
{
    /// <summary>
    /// IrisPLICImporter.exe started with mono in a folder of its own. Under Mono the code's public
    /// folder (CommonDocuments) is "", so LicenseFolderPaths and db.json are relative to the
    /// program's working folder. The database is the one of .ci/postgres.sh (PGHOST, PGPORT,
    /// PGUSER, PGPASSWORD), set up as 021's dbsetup does.
    /// </summary>
    public class PLICImporterTests : IDisposable
    {
        /// <summary>
        /// The random suffix keeps this run's folder apart from those of other runs.
        /// </summary>
        readonly string workDir = Path.Combine(Path.GetTempPath(), "IrisPLICImporter.Tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        cPostGresDatabase db;

        public PLICImporterTests()
        {
            Directory.CreateDirectory(workDir);
            // The current directory must change before Prepare, because the library's paths
            // resolve against it.
            Environment.CurrentDirectory = workDir;
            Prepare();
        }

        /// <summary>Apart from the constructor: Mono runs the path initialisers when it compiles a method that uses them, so after the move.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Prepare()
        {
            db = cPostGresDatabase.Instance(Get("PGHOST"), Get("PGPORT"), Get("PGUSER"), Get("PGPASSWORD"), false, true);
            // The schema work is committed before any importer run, so the separate process sees
            // the tables.
            db.BeginTransaction();
            db.Setup();
            db.PrepareIrisDB();
            db.Commit();
            // The credentials use the same four environment values, with SSL turned on.
            var credentials = new Credentials { Host = Get("PGHOST"), Port = int.Parse(Get("PGPORT")), UserName = Get("PGUSER"), Password = Get("PGPASSWORD"), UseSSL = true };
            string credentialsFile = Path.Combine(workDir, ConnectionManager.Paths.CredentialsFile);
            Directory.CreateDirectory(Path.GetDirectoryName(credentialsFile));
            // SaveCredentials reports success as a bool; false fails the constructor and so every
            // test in the class.
            Assert.True(ConnectionManager.SaveCredentials(credentials, credentialsFile));
        }

        static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // An empty value counts as unset, since none of the four can be missing.
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " is not set: run `bash .ci/postgres.sh start` and source /var/tmp/iris-pg/env");
            }
            return value;
        }

        int RunImporter()
        {
            // The importer is looked for beside the test assembly; the path is quoted in case it
            // contains spaces.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(typeof(PLICImporterTests).Assembly.Location), "IrisPLICImporter.exe") + "\"")
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(psi))
            {
                // Output is drained before waiting, so a full pipe can't block the importer while
                // the test waits on it.
                p.StandardOutput.ReadToEnd();
                // Waits two minutes at most; a run that doesn't end fails the test instead of
                // hanging it.
                Assert.True(p.WaitForExit(120000));
                return p.ExitCode;
            }
        }

        [Fact]
        public void ImporterStoresThisServersLicenceAndSetsTheOtherAside()
        {
            string forImport = Path.Combine(workDir, LicenseFolderPaths.PreImportDirectory);
            string imported = Path.Combine(workDir, LicenseFolderPaths.PostImportDirectory);
            // No folder to import from: exit code 0.
            Assert.Equal(0, RunImporter());

            string code = "CODE-" + Guid.NewGuid().ToString("N").Substring(0, 8), otherCode = "OTHER-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Bound to this machine's server ID, so the importer takes it; other.plic is bound to
            // a server that isn't this one.
            string licence = LicenseGeneratorTests.Domain(code, ServerIDManager.GetServerID());
            Directory.CreateDirectory(forImport);
            File.WriteAllText(Path.Combine(forImport, "mine.plic"), licence + "\r\n");
            File.WriteAllText(Path.Combine(forImport, "other.plic"), LicenseGeneratorTests.Domain(otherCode, "ANOTHER-SERVER") + "\r\n");

            // 1 once files were processed, against the 0 above when there was no folder.
            Assert.Equal(1, RunImporter());
            // Every file leaves the import folder: accepted ones go to the post-import folder,
            // refused ones to its FailedImports subfolder.
            Assert.Empty(Directory.GetFiles(forImport));
            Assert.True(File.Exists(Path.Combine(imported, "mine.plic")));
            Assert.True(File.Exists(Path.Combine(imported, "FailedImports", "other.plic")));
            // The stored text equals the generated licence, without the trailing CRLF the file
            // had.
            Assert.Equal(licence, db.Domain_GetDomainLicenseDetails(code).Rows[0]["license"]);
            Assert.Empty(db.Domain_GetDomainLicenseDetails(otherCode).Rows);

            // The same licence imported again replaces the stored one.
            File.Copy(Path.Combine(imported, "mine.plic"), Path.Combine(forImport, "mine.plic"));
            Assert.Equal(1, RunImporter());
            Assert.Single(db.Domain_GetDomainLicenseDetails(code).Rows);
            // Removes the row, since the database outlives the test.
            db.LicenseImporter_DeleteLicensesByActivationCode(new List<string> { code });
        }

        [Fact]
        public void ImporterSetsAsideFilesThatHoldNoLicence()
        {
            string forImport = Path.Combine(workDir, LicenseFolderPaths.PreImportDirectory);
            string failed = Path.Combine(workDir, LicenseFolderPaths.PostImportDirectory, "FailedImports");
            string code = "CODE-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(forImport);
            // Text that isn't a licence at all.
            File.WriteAllText(Path.Combine(forImport, "malformed.plic"), "not a licence\r\n");
            // This server's licence encrypted under another key.
            string plain = LicenseGenerator.DecryptDomainLicense(LicenseGeneratorTests.Domain(code, ServerIDManager.GetServerID()));
            // The right plain text, but encrypted under a different key, so the importer can't
            // read it as a licence.
            File.WriteAllText(Path.Combine(forImport, "wrongkey.plic"), new IXVELIO.Security.Cryptography.StringCrypt("another key").Encrypt(plain) + "\r\n");

            // Importing no licence is a successful run (1): the files are set aside, not read again.
            Assert.Equal(1, RunImporter());
            Assert.Empty(Directory.GetFiles(forImport));
            Assert.True(File.Exists(Path.Combine(failed, "malformed.plic")));
            Assert.True(File.Exists(Path.Combine(failed, "wrongkey.plic")));
            // Neither file puts a row in the database.
            Assert.Empty(db.Domain_GetDomainLicenseDetails(code).Rows);
        }

        public void Dispose()
        {
            db.CloseConnection();
            // Resets the class's shared state after closing the connection, so the next test's
            // constructor calls Instance anew.
            cPostGresDatabase.Reset();
            // Leaves workDir before deleting it; a failed delete is ignored.
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(workDir, true); } catch (Exception) { }
        }
    }
}
