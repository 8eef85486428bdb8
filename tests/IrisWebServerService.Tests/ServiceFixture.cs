/*
 * Builds the one working folder the service tests share and provides helpers to run and inspect
 * the service. The constructor copies the built output into svc and adds a recording importer
 * script and the taskkill copy on PATH. It also builds two web server folders, prepares the
 * database and saves its credentials where the service looks for them. Tests call WriteConfig to
 * point config.json at a web folder with free ports, then Start to launch the service as a
 * ServiceRun. ProcessesUnder, CommandLine and KillAll read /proc to find what the service started.
 * Dispose kills whatever is left under the web folders, closes the database and deletes the whole
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using IrisDB;
using IrisWebServerLibrary.Database;
using Mono.Unix;
using Mono.Unix.Native;
using Xunit;

namespace IrisWebServerService.Tests
{
    /// <summary>
    /// One folder for all tests: svc/ holds the service as built (this output folder) with a
    /// recording IrisPLICImporter.exe beside it, and is its working folder, so under Mono its
    /// public folder "DorsaDex/Iris Server" (config.json, db.json, logs, License) is there too;
    /// path/ holds the taskkill stand-in; web/ is the web server's base folder with Debian's nginx
    /// and php-cgi copied in as nginx/nginx.exe and php/php-cgi.exe (copies, not links: the
    /// service finds its running children by /proc/&lt;pid&gt;/exe, which names a link's target);
    /// web-no-nginx/ has php only. The Iris database of .ci/postgres.sh is set up as 004's tests do.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public string WorkDir { get; private set; }
        public string SvcDir { get; private set; }
        public string PathDir { get; private set; }
        public string WebDir { get; private set; }
        public string WebDirWithoutNginx { get; private set; }
        public string ProductDir { get { return Path.Combine(SvcDir, "DorsaDex", "Iris Server"); } }
        public string PreImportDir { get { return Path.Combine(ProductDir, "License", "ForImport"); } }
        public string ImporterRunsFile { get { return Path.Combine(SvcDir, "importer-runs.txt"); } }
        public cPostGresDatabase Db { get; private set; }

        /// <summary>
        /// Mode 0755: the owner may read, write and run, while group and others may read and run.
        /// </summary>
        static readonly FilePermissions Executable = FilePermissions.S_IRWXU | FilePermissions.S_IRGRP | FilePermissions.S_IXGRP | FilePermissions.S_IROTH | FilePermissions.S_IXOTH;

        public ServiceFixture()
        {
            string binDir = Path.GetDirectoryName(typeof(ServiceFixture).Assembly.Location);
            // A short GUID suffix gives each run its own folder under the system temp path.
            WorkDir = Path.Combine(Path.GetTempPath(), "IrisWebServerService.Tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            SvcDir = Path.Combine(WorkDir, "svc");
            PathDir = Path.Combine(WorkDir, "path");
            Directory.CreateDirectory(SvcDir);
            Directory.CreateDirectory(PathDir);
            Directory.CreateDirectory(ProductDir);
            // The whole output folder is copied so the service runs from svc with its dependencies
            // beside it.
            foreach (var file in Directory.GetFiles(binDir))
            {
                File.Copy(file, Path.Combine(SvcDir, Path.GetFileName(file)));
            }

            // The service runs IrisPLICImporter.exe from its own folder with no arguments; this one
            // records each run with the files the pre-import folder held then.
            WriteExecutable(Path.Combine(SvcDir, "IrisPLICImporter.exe"),
                "#!/bin/sh\necho \"run: $(ls 'DorsaDex/Iris Server/License/ForImport' | tr '\\n' ' ')\" >> importer-runs.txt\n");
            // The copy goes into a PATH folder without the .exe suffix, so the service finds it by
            // the plain name taskkill.
            File.Copy(Path.Combine(binDir, "taskkill.exe"), Path.Combine(PathDir, "taskkill"));
            Syscall.chmod(Path.Combine(PathDir, "taskkill"), Executable);

            WebDir = MakeWebServer(Path.Combine(WorkDir, "web"), true);
            WebDirWithoutNginx = MakeWebServer(Path.Combine(WorkDir, "web-no-nginx"), false);

            // Setup and preparation run in one transaction and are committed together, so the
            // service starts against a ready schema.
            Db = cPostGresDatabase.Instance(Get("PGHOST"), Get("PGPORT"), Get("PGUSER"), Get("PGPASSWORD"), false, true);
            Db.BeginTransaction();
            Db.Setup();
            Db.PrepareIrisDB();
            Db.Commit();
            var credentials = new Credentials { Host = Get("PGHOST"), Port = int.Parse(Get("PGPORT")), UserName = Get("PGUSER"), Password = Get("PGPASSWORD"), UseSSL = true };
            // The credentials go to db.json in the product folder under svc, where the service
            // reads them.
            ConnectionManager.SaveCredentials(credentials, Path.Combine(ProductDir, "db.json"));
        }

        static string MakeWebServer(string dir, bool withNginx)
        {
            string data = Path.Combine(Path.GetDirectoryName(typeof(ServiceFixture).Assembly.Location), "Data");
            Directory.CreateDirectory(Path.Combine(dir, "php"));
            // The real path is resolved first, so the copy is the binary itself and not a symbolic
            // link.
            File.Copy(UnixPath.GetCompleteRealPath("/usr/bin/php-cgi"), Path.Combine(dir, "php", "php-cgi.exe"));
            Syscall.chmod(Path.Combine(dir, "php", "php-cgi.exe"), Executable);
            File.Copy(Path.Combine(data, "php.ini"), Path.Combine(dir, "php", "php.ini"));
            if (!withNginx)
            {
                return dir;
            }

            string nginx = Path.Combine(dir, "nginx");
            // nginx needs these folders under its prefix, and conf/certs receives the generated
            // certificate.
            foreach (var sub in new[] { "conf/certs", "html", "logs", "temp" })
            {
                Directory.CreateDirectory(Path.Combine(nginx, sub));
            }
            File.Copy("/usr/sbin/nginx", Path.Combine(nginx, "nginx.exe"));
            Syscall.chmod(Path.Combine(nginx, "nginx.exe"), Executable);
            File.Copy(Path.Combine(data, "nginx.conf"), Path.Combine(nginx, "conf", "nginx.conf"));
            File.Copy(Path.Combine(data, "index.php"), Path.Combine(nginx, "html", "index.php"));
            // Running in conf makes the relative key and certificate paths land in conf/certs; the
            // certificate is self-signed for localhost and valid for two days.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -keyout certs/cert.key -out certs/cert.crt", Path.Combine(nginx, "conf"));
            return dir;
        }

        static void WriteExecutable(string path, string text)
        {
            File.WriteAllText(path, text);
            Syscall.chmod(path, Executable);
        }

        static void Run(string file, string args, string dir)
        {
            var psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                // Standard error is read to the end before waiting, so a noisy tool cannot block
                // on a full pipe; it must then exit with 0 within a minute.
                p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
        }

        public static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // Unset and empty both count as missing, so every test fails early with the same
            // message.
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " is not set: run `bash .ci/postgres.sh start` and source /var/tmp/iris-pg/env");
            }
            return value;
        }

        /// <summary>config.json naming baseDir, free local ports for nginx (HTTP, HTTPS) and two php-cgi.</summary>
        public Ports WriteConfig(string baseDir)
        {
            var ports = new Ports { Http = FreePort(), Https = FreePort(), Cgi = new[] { FreePort(), FreePort() } };
            // Doubled braces are literal braces in string.Format, and the written text reads like
            // { "baseDir": "/tmp/x/web", "nginx": { "portNo": 40001, "portNoSSL": 40002 }, "php":
            // { "cgiPorts": [40003, 40004], "PHP_FCGI_CHILDREN": 2 } }.
            File.WriteAllText(Path.Combine(ProductDir, "config.json"), string.Format(
                "{{ \"baseDir\": \"{0}\", \"nginx\": {{ \"portNo\": {1}, \"portNoSSL\": {2} }}, \"php\": {{ \"cgiPorts\": [{3}, {4}], \"PHP_FCGI_CHILDREN\": 2 }} }}",
                baseDir, ports.Http, ports.Https, ports.Cgi[0], ports.Cgi[1]));
            return ports;
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port, which is read and released at
            // once so the service can bind it later.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public ServiceRun Start()
        {
            return new ServiceRun(this);
        }

        /// <summary>Live processes whose executable lies under dir: pid to parent pid.</summary>
        public static Dictionary<int, int> ProcessesUnder(string dir)
        {
            var found = new Dictionary<int, int>();
            foreach (var proc in Directory.GetDirectories("/proc"))
            {
                int pid;
                // Only numeric entries under /proc are processes.
                if (!int.TryParse(Path.GetFileName(proc), out pid))
                {
                    continue;
                }
                try
                {
                    string exe = UnixPath.TryReadLink(Path.Combine(proc, "exe"));
                    string stat = File.ReadAllText(Path.Combine(proc, "stat"));
                    // The command name in stat sits in parentheses and may itself hold spaces or
                    // parentheses, so fields are split after the last ')' and its space; for "412
                    // (php-cgi.exe) S 398 ..." fields[0] is the state "S" and fields[1] is the
                    // parent pid "398".
                    var fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    // Appending "/" stops the web folder from matching web-no-nginx, whose path
                    // begins with the same text; zombie processes, state "Z", are skipped.
                    if (exe != null && exe.StartsWith(dir + "/") && fields[0] != "Z")
                    {
                        found[pid] = int.Parse(fields[1]);
                    }
                }
                catch (Exception)
                {
                    // Ended while the list was read.
                }
            }
            return found;
        }

        /// <summary>The processes under dir, one "pid (parent): command line" each, for messages.</summary>
        public static string Describe(string dir)
        {
            return string.Join("; ", ProcessesUnder(dir).Select(p => p.Key + " (" + p.Value + "): " + CommandLine(p.Key)));
        }

        public static string CommandLine(int pid)
        {
            try
            {
                // Arguments in cmdline are NUL-separated, so replacing each NUL with a space also
                // leaves a trailing space after the last argument.
                return File.ReadAllText("/proc/" + pid + "/cmdline").Replace('\0', ' ');
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static void KillAll(string dir)
        {
            foreach (var pid in ProcessesUnder(dir).Keys)
            {
                // A process may end between the scan and the kill, so failures are ignored.
                try { Process.GetProcessById(pid).Kill(); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            KillAll(WebDir);
            KillAll(WebDirWithoutNginx);
            Db.CloseConnection();
            // Called after the connection is closed; the folder delete that follows ignores any
            // failure, such as files still in use.
            cPostGresDatabase.Reset();
            try { Directory.Delete(WorkDir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Holds the ports WriteConfig picked: HTTP and HTTPS for nginx, plus one per php-cgi.
    /// </summary>
    public class Ports
    {
        public int Http;
        public int Https;
        public int[] Cgi;
    }

    /// <summary>
    /// "mono IrisWebServerService.exe" in the fixture's svc folder with the taskkill stand-in on
    /// PATH; stopped by SIGINT (Ctrl-C), and on Dispose killed with everything it started.
    /// </summary>
    public class ServiceRun : IDisposable
    {
        readonly ServiceFixture fixture;
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// The log's length before this run started, so Log returns only what this run added.
        /// </summary>
        readonly long logStart;

        string LogFile { get { return Path.Combine(fixture.ProductDir, "logs", "log.log"); } }

        public ServiceRun(ServiceFixture fixture)
        {
            this.fixture = fixture;
            logStart = File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
            var psi = new ProcessStartInfo("mono", "IrisWebServerService.exe")
            {
                WorkingDirectory = fixture.SvcDir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The PATH folder goes first, so the taskkill copy is found before any other.
            psi.EnvironmentVariables["PATH"] = fixture.PathDir + ":" + Environment.GetEnvironmentVariable("PATH");
            process = new Process { StartInfo = psi };
            // These handlers run on other threads, so each append locks the same builder that
            // Output locks.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public int Pid { get { return process.Id; } }

        /// <summary>What the service printed and logged so far, for assertion messages.</summary>
        public string Output
        {
            get { lock (output) return output + Environment.NewLine + Log(); }
        }

        /// <summary>The service's log file from this run on.</summary>
        public string Log()
        {
            if (!File.Exists(LogFile))
            {
                return "";
            }
            // Sharing read, write and delete lets the service keep writing or replacing the log
            // while it is read.
            using (var fs = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // If the log is now shorter than it was at start, reading begins at its end,
                // returning nothing, instead of seeking past it.
                fs.Seek(Math.Min(logStart, fs.Length), SeekOrigin.Begin);
                return new StreamReader(fs).ReadToEnd();
            }
        }

        public bool WaitForExit(int seconds)
        {
            return process.WaitForExit(seconds * 1000);
        }

        /// <summary>Ctrl-C: SIGINT to the service process only.</summary>
        public bool Stop(int seconds = 90)
        {
            // Only the service receives the signal; what it started must be ended by the service
            // itself or by Dispose.
            Syscall.kill(process.Id, Signum.SIGINT);
            return WaitForExit(seconds);
        }

        /// <summary>The php-cgi the service started for a port (its children are left out).</summary>
        public int PhpCgiFor(int port)
        {
            // The port is matched with the trailing space CommandLine leaves, so port 8031 does
            // not match "localhost:80310"; 0 comes back when no process matches.
            return ServiceFixture.ProcessesUnder(fixture.WebDir)
                .Where(p => p.Value == process.Id && ServiceFixture.CommandLine(p.Key).Contains("localhost:" + port + " "))
                .Select(p => p.Key).FirstOrDefault();
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                try { process.Kill(); } catch (Exception) { }
            }
            // Killing the service does not end what it started, so everything still running under
            // both web folders is killed as well.
            ServiceFixture.KillAll(fixture.WebDir);
            ServiceFixture.KillAll(fixture.WebDirWithoutNginx);
            process.Dispose();
        }
    }

    /// <summary>
    /// Binds ServiceFixture to the "Service" collection, so xUnit creates one fixture for all test
    /// classes in it and disposes it after the last one finishes.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
