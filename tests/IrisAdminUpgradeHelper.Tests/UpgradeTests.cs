using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IrisAdminUpgradeHelper.Code.AdminUpgrade;
using IrisAdminUpgradeHelper.Code.AdminUpgrade.Data;
using Microsoft.CSharp;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IrisAdminUpgradeHelper.Tests
{
    public class UpgradeTests
    {
        // A stand-in installer: the product name the helper checks, and it records its arguments.
        const string Installer = @"[assembly: System.Reflection.AssemblyProduct(""DorsaDex Iris Admin"")]
class Installer { static void Main(string[] a) { System.IO.File.WriteAllText(System.Environment.GetEnvironmentVariable(""INSTALLER_ARGS""), string.Join("" "", a)); } }";

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Serves the file once under /setup/IrisAdmin.exe and returns its URL; the path asked for
        // is handed to onRequest.
        static HttpListener ServeOnce(string file, out string url, Action<string> onRequest = null)
        {
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                var ctx = listener.GetContext();
                onRequest?.Invoke(ctx.Request.Url.AbsolutePath);
                var bytes = File.ReadAllBytes(file);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }).Start();
            url = $"http://127.0.0.1:{port}/setup/IrisAdmin.exe";
            return listener;
        }

        static (JObject result, UpgradeJob job) RunJob(string downloadUrl, string dir)
        {
            // Under Mono the public documents folder is empty, so the job file lies under the working folder.
            var jobFile = Path.Combine(dir, "DorsaDex", "Iris Server", "Upgrade", "job.json");
            Directory.CreateDirectory(Path.GetDirectoryName(jobFile));
            var job = new UpgradeJob
            {
                id = "job1",
                status = UpgradeJobStatus.PrepareToDownloadInstaller,
                job_param = new UpgradeJobParams { get_installer_param = new GetInstallerParams { download_path = downloadUrl }, install_param = "/DBPort=5432" },
            };
            File.WriteAllText(jobFile, job.Serialize());

            var exe = new Uri(typeof(AdminUpgradeManager).Assembly.CodeBase).LocalPath;
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" --JobId job1 --TempDir \"" + Path.Combine(dir, "tmp") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = dir,
            };
            psi.EnvironmentVariables["INSTALLER_ARGS"] = Path.Combine(dir, "args.txt");
            using (var p = Process.Start(psi))
            {
                var lines = p.StandardOutput.ReadToEnd().Split('\n');
                Assert.True(p.WaitForExit(60000));
                var json = Array.Find(lines, l => l.StartsWith("{"));
                return (JObject.Parse(json), UpgradeJob.Deserialize(File.ReadAllText(jobFile)));
            }
        }

        [Fact]
        public void DownloadedInstallerRunsSilentlyWithTheDecryptedParameters()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var installer = Path.Combine(dir, "installer.exe");
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = installer }, Installer);
            Assert.Empty(compiled.Errors);

            string requested = null;
            var listener = ServeOnce(installer, out var url, path => requested = path);

            var (result, job) = RunJob(url, dir);
            listener.Stop();

            Assert.True((bool)result["Success"], (string)result["ErrMsg"]);
            Assert.Equal("/setup/IrisAdmin.exe", requested);
            Assert.Equal(UpgradeJobStatus.Success, job.status);
            Assert.Equal("/S /DBPort=5432", File.ReadAllText(Path.Combine(dir, "args.txt")));
            // The downloaded copy is cleared away afterwards.
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "tmp", "Downloads")));
        }

        [Fact]
        public void InstallerExitingWithAnErrorCodeButNoTextFailsTheJob()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var installer = Path.Combine(dir, "installer.exe");
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = installer },
                @"[assembly: System.Reflection.AssemblyProduct(""DorsaDex Iris Admin"")] class Installer { static int Main() { return 3; } }");
            Assert.Empty(compiled.Errors);

            var listener = ServeOnce(installer, out var url);

            var (result, job) = RunJob(url, dir);
            listener.Stop();

            Assert.False((bool)result["Success"]);
            Assert.Equal(UpgradeJobStatus.Fail, job.status);
            Assert.Contains("3", job.err_msg);
        }

        [Fact]
        public void UnreachableDownloadFailsTheJob()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);

            var (result, job) = RunJob($"http://127.0.0.1:{FreePort()}/IrisAdmin.exe", dir);

            Assert.False((bool)result["Success"]);
            Assert.Equal(UpgradeJobStatus.Fail, job.status);
            Assert.False(string.IsNullOrEmpty(job.err_msg));
            Assert.False(File.Exists(Path.Combine(dir, "args.txt")));
        }
    }
}
