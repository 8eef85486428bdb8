/*
 * Integration tests that start the service through the shared ServiceFixture and check it only
 * from outside: HTTP requests on loopback, raw TCP connects, the process list under the web folder
 * and the service's log. Each test first calls WriteConfig, which returns the HTTP, HTTPS and
 * per-child CGI ports. It then starts a run, polls with WaitUntil until the service is up, and
 * ends with run.Stop(). The Collection attribute puts every test in one xunit collection, so they
 * share the fixture and its folders and never run in parallel. Assertion messages pass run.Output,
 * so a failed test shows what the service printed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Unix.Native;
using Xunit;

namespace IrisWebServerService.Tests
{
    /// <summary>The service run with mono as its README start command does, one job per test.</summary>
    [Collection("Service")]
    public class ServiceTests
    {
        /// <summary>
        /// Injected by xunit and shared by every test of the "Service" collection, so config,
        /// folders and database persist across tests.
        /// </summary>
        readonly ServiceFixture fixture;

        public ServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Checks the condition first and only then the deadline, so the condition runs at least
        /// once even with zero seconds; between checks it sleeps 200 ms, so a 30-second wait is
        /// about 150 polls, and false means the deadline passed with the condition still false.
        /// </summary>
        static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }

        /// <summary>
        /// Returns the body of /index.php or null; any WebException (refused connection, timeout,
        /// error status) becomes null so callers can simply poll until a page appears.
        /// </summary>
        static string GetPage(int port)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/index.php");
                request.Proxy = null;
                request.Timeout = 5000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// True only if a TCP connect to the loopback port succeeds; the using block closes the
        /// connection at once.
        /// </summary>
        static bool Listens(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// A page counts as answered only when it comes from php-cgi and names the nginx port it
        /// was served on, e.g. for port 8080 it must end with "behind nginx port 8080".
        /// </summary>
        static bool Answers(int port)
        {
            var page = GetPage(port);
            return page != null && page.StartsWith("php-cgi ") && page.EndsWith("behind nginx port " + port);
        }

        [Fact]
        public void StartRunsPhpCgiPerPortAndNginxAnsweringOnLocalhostAndStoresTheHttpsPort()
        {
            var ports = fixture.WriteConfig(fixture.WebDir);
            using (var run = fixture.Start())
            {
                // Thirty seconds, because nginx and every php-cgi child must be up before
                // index.php answers.
                Assert.True(WaitUntil(() => Answers(ports.Http), 30), run.Output);
                Assert.True(Listens(ports.Https));
                // PhpCgiFor is later used as a pid for kill, so a non-zero value here means a
                // php-cgi process is tracked for that port.
                Assert.All(ports.Cgi, port => Assert.NotEqual(0, run.PhpCgiFor(port)));
                Assert.All(ports.Cgi, port => Assert.True(Listens(port)));
                // The port from nginx.conf's HTTPS listen line, which config.json's port was written to.
                Assert.Equal(ports.Https, fixture.Db.APIServer_GetAPIServerConfig().Port);
                // Stop must report success, which also keeps the next test from finding this run's
                // processes.
                Assert.True(run.Stop(), run.Output);
            }
        }

        [Fact]
        public void KilledPhpCgiIsStartedAgain()
        {
            var ports = fixture.WriteConfig(fixture.WebDir);
            using (var run = fixture.Start())
            {
                Assert.True(WaitUntil(() => Answers(ports.Http), 30), run.Output);
                // Kept so the wait below can tell a restarted process from the one that was
                // killed.
                int first = run.PhpCgiFor(ports.Cgi[0]);

                // SIGTERM, on which php-cgi ends its FastCGI children too (after SIGKILL they would
                // live on, holding its port and its error output).
                Syscall.kill(first, Signum.SIGTERM);

                // The restart counts only when a new non-zero pid differs from the killed one and
                // the port accepts connections again; the "is int again" pattern just names the
                // value for the checks.
                Assert.True(WaitUntil(() => run.PhpCgiFor(ports.Cgi[0]) is int again && again != 0 && again != first && Listens(ports.Cgi[0]), 20), run.Output);
                Assert.True(Answers(ports.Http));
                Assert.True(run.Stop(), run.Output);
            }
        }

        [Fact]
        public void PlicFileDroppedIntoThePreImportFolderStartsTheImporter()
        {
            fixture.WriteConfig(fixture.WebDir);
            // A fresh name, so finding it in ImporterRunsFile can only come from this run's drop.
            string name = Guid.NewGuid().ToString("N") + ".plic";
            using (var run = fixture.Start())
            {
                // The file is dropped only after the start-finished log line, so the drop happens
                // once start has completed.
                Assert.True(WaitUntil(() => run.Log().Contains("Server Start Finished"), 30), run.Output);
                File.WriteAllText(Path.Combine(fixture.PreImportDir, name), "licence");

                Assert.True(WaitUntil(() => File.Exists(fixture.ImporterRunsFile) && File.ReadAllText(fixture.ImporterRunsFile).Contains(name), 20), run.Output);
                Assert.True(run.Stop(), run.Output);
            }
            // Removed after the run so the file does not sit in the pre-import folder for later
            // tests.
            File.Delete(Path.Combine(fixture.PreImportDir, name));
        }

        [Fact]
        public void StopEndsNginxAndEveryPhpCgi()
        {
            var ports = fixture.WriteConfig(fixture.WebDir);
            using (var run = fixture.Start())
            {
                Assert.True(WaitUntil(() => Answers(ports.Http), 30), run.Output);
                // nginx master and worker, two php-cgi with two FastCGI children each.
                Assert.True(ServiceFixture.ProcessesUnder(fixture.WebDir).Count == 8, ServiceFixture.Describe(fixture.WebDir));

                Assert.True(run.Stop(), run.Output);

                // Describe gives an empty string only when no process is left under the web
                // folder.
                Assert.Equal("", ServiceFixture.Describe(fixture.WebDir));
                Assert.False(Listens(ports.Http));
                Assert.Contains("Server Stop Finished", run.Log());
            }
        }

        [Fact]
        public void StartFailsWithTheLoggedReasonWhenNginxIsMissing()
        {
            // Points the service at a web folder that has no nginx, so start must fail.
            fixture.WriteConfig(fixture.WebDirWithoutNginx);
            using (var run = fixture.Start())
            {
                // The service is expected to exit on its own, not through Stop.
                Assert.True(run.WaitForExit(60), run.Output);
                var log = run.Log();
                // The expected message repeats the path the service checks: nginx/nginx.exe under
                // the configured folder.
                Assert.Contains("Nginx path \"" + Path.Combine(fixture.WebDirWithoutNginx, "nginx", "nginx.exe") + "\" does not exist", log);
                Assert.Contains("did not start successfully", log);
                // A failed start must leave no child running under that folder.
                Assert.Equal("", ServiceFixture.Describe(fixture.WebDirWithoutNginx));
            }
        }

        [Fact]
        public void ChildFailingAtOnceStopsTheServiceAfterItsRestartLimit()
        {
            var ports = fixture.WriteConfig(fixture.WebDir);
            // Occupies the second CGI port before start, so the php-cgi for that port fails as
            // soon as it is started and every restart fails the same way.
            var taken = new TcpListener(IPAddress.Loopback, ports.Cgi[1]);
            taken.Start();
            try
            {
                using (var run = fixture.Start())
                {
                    // 120 seconds leaves room for all the restarts the log line below counts
                    // before the service gives up and stops.
                    Assert.True(run.WaitForExit(120), run.Output);
                    var log = run.Log();
                    Assert.Contains("(args: -b localhost:" + ports.Cgi[1] + " -c", log);
                    Assert.Contains("failed to restart in 100 times", log);
                    Assert.Contains("Server Stop Finished", log);
                    Assert.Equal("", ServiceFixture.Describe(fixture.WebDir));
                }
            }
            finally
            {
                // In finally, so the port is freed even when an assertion fails.
                taken.Stop();
            }
        }
    }
}
