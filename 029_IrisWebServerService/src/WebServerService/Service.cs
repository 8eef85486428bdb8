/*
 * Runs php-cgi on each configured port and one nginx as child processes, restarts each child when
 * it exits, and launches a license importer for files dropped into a watch folder. Start calls
 * StartServer, which checks the configured paths, kills leftovers of an earlier run, then starts
 * the children. Each child gets a background watcher that blocks on its error stream and restarts
 * the child after it exits. StopServer sets serviceStopping before killing anything, so those
 * watchers do not restart what is being stopped. When StartServer fails, Start calls StopServer
 * itself, so partly started children are torn down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Util;
using static IrisWebServerLibrary.Config;
using IrisWebServerLibrary.License;
using static IrisWebServerLibrary.Configurations;

namespace IrisWebServerService.WebServerService
{
    public class Service
    {
        /// <summary>
        /// Pairs a child process with a count of quick consecutive restarts; the watcher in
        /// CheckProcessErrorOutputAsync raises tryCount, and StartProcess resets it.
        /// </summary>
        public class ProcessWithTryCount
        {
            public int tryCount { get; set; }
            public Process process { get; set; }
            public DateTime startTime { get; set; }

            /// <summary>
            /// Starts or restarts the process and records the time. If the previous start was 3 or
            /// more seconds ago, tryCount goes back to 0, so only runs shorter than 3 seconds add
            /// up. Example: the watcher raises tryCount from 4 to 5 after a crash; if the process
            /// had run 10 seconds, StartProcess sets it to 0. On the first start, startTime still
            /// holds its default, so the count is reset as well.
            /// </summary>
            public void StartProcess()
            {
                var now = DateTime.Now;
                var subtract = now.Subtract(startTime).TotalSeconds;
                if(subtract >= 3)
                {
                    tryCount = 0;
                }
                startTime = now;
                process.Start();
            }
        }

        /// <summary>
        /// Php-cgi child, remembering the port passed in its -b argument.
        /// </summary>
        public class PhpCgiProcess: ProcessWithTryCount
        {
            public int cgiPort { get; set; }
        }

        /// <summary>
        /// Set by StartServer and cleared by StopServer after nginx is signalled; null means there
        /// is no nginx to stop.
        /// </summary>
        private ProcessWithTryCount nginxProcess;
        /// <summary>
        /// Limit on restarts after quick failures before the host is stopped; WaitUntilNginxExit
        /// also uses it as its poll delay in milliseconds.
        /// </summary>
        private const int TRY_COUNT = 100;
        private const int WAIT_FOR_KILLED_IN_MILLISECONDS = 60000;
        /// <summary>
        /// Limit both for the nginx -s stop call and for each wait until nginx processes are gone.
        /// </summary>
        private const int WAIT_FOR_NGINX_KILLED_IN_MILLISECONDS = 60000;
        /// <summary>
        /// Set at the start of StopServer and read by the watcher threads; while it is true, an
        /// exited child is not restarted.
        /// </summary>
        private bool serviceStopping = false;

        /// <summary>
        /// Folder of the entry executable; relative configured paths are resolved against it.
        /// </summary>
        public static string CurrentExeFolderPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        public IrisWebServerLibrary.Manager manager { get; set; }

        NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        List<PhpCgiProcess> phpCgiProcesses = new List<PhpCgiProcess>();
        FileSystemWatcher importLicenseFolderWatcher = null;

        /// <summary>
        /// Logging is set up first, so the messages from loading configuration reach the log file.
        /// The backup task is registered only when loading produced a configurations object.
        /// </summary>
        public Service()
        {
            SetNLogConfiguration();

            logger.Info("");
            logger.Info("Server Initialize");

            // Load Config
            manager = new IrisWebServerLibrary.Manager();
            manager.LoadConfigurations(null);
            if (manager.configurations != null)
            {
                manager.configurations.RegisterBackupTask();
            }

            logger.Info("Server Load Configuration Completed");
        }

        /// <summary>
        /// Replaces the global NLog configuration with a single file target that takes Info and
        /// above. It writes logs/log.log under the public product folder and archives it daily
        /// under logs/archives with date-based names, keeping at most 7 archives.
        /// </summary>
        void SetNLogConfiguration()
        {
            // Older NLog version: through code
            LoggingConfiguration loggingConfig = new LoggingConfiguration();
            FileTarget logfile = new FileTarget
            {
                FileName = Path.Combine(Paths.PublicProductDir, "logs", "log.log"),
                Encoding = Encoding.UTF8,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = Path.Combine(Paths.PublicProductDir, "logs", "archives", "{#}.log"),
                ArchiveNumbering = ArchiveNumberingMode.Date,
                MaxArchiveFiles = 7
            };
            loggingConfig.AddTarget("logfile", logfile);

            LoggingRule rule1 = new LoggingRule("*", NLog.LogLevel.Info, logfile);
            loggingConfig.LoggingRules.Add(rule1);
            LogManager.Configuration = loggingConfig;
        }

        /// <summary>
        /// Rooted paths are returned unchanged; any other path is joined to the executable folder,
        /// so php/php-cgi.exe becomes &lt;exe folder&gt;/php/php-cgi.exe.
        /// </summary>
        string GetActualPath(string path)
        {
            if (Path.IsPathRooted(path))
            {
                return path;
            }

            return Path.Combine(CurrentExeFolderPath, path);
        }

        /// <summary>
        /// Finds every process whose executable is at filePath and force-kills the ones still
        /// running, together with their child trees.
        /// </summary>
        void KillExistingProcessByFilePath(string filePath)
        {
            var existingProcesses = ProcessHelper.GetProcessesByFilePath(filePath, false);
            foreach(var p in existingProcesses)
            {
                if(!p.HasExited)
                {
                    KillProcessAndWaitForExit(p);
                }
            }
        }

        /// <summary>
        /// Runs taskkill /F /T on the process id, which ends the process and its child processes,
        /// and waits without a limit for taskkill itself to exit. A failure to launch taskkill is
        /// swallowed, so the caller cannot tell whether the kill worked.
        /// </summary>
        void KillProcessAndWaitForExit(Process p, int iTimeout = WAIT_FOR_KILLED_IN_MILLISECONDS)
        {
            ProcessStartInfo psinfo = new ProcessStartInfo();
            psinfo.FileName = "taskkill";
            psinfo.Arguments = string.Format("/F /T /PID {0}", p.Id);
            psinfo.CreateNoWindow = true;
            psinfo.UseShellExecute = false;

            try
            {
                using (var tp = Process.Start(psinfo))
                {
                    tp?.WaitForExit();
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Asks nginx to stop through its own -s stop signal, waits for processes at that path to
        /// disappear, force-kills any that are left, and waits again. An exception from launching
        /// the signal call goes to the caller, and StartServer turns it into a start failure.
        /// </summary>
        void KillNginx(string sNginxPath)
        {
            logger.Info("Killing " + sNginxPath);

            Process p = new Process();
            ProcessStartInfo psinfo = new ProcessStartInfo();
            psinfo.UseShellExecute = false;
            psinfo.FileName = sNginxPath;
            psinfo.WorkingDirectory = Path.GetDirectoryName(sNginxPath);
            // Prefix and conf named as for the start, so the signal reaches the nginx started there.
            psinfo.Arguments = string.Format(@"-p ""{0}"" -c conf/nginx.conf -s stop", psinfo.WorkingDirectory);
            p.StartInfo = psinfo;

            p.Start();
            p.WaitForExit(WAIT_FOR_NGINX_KILLED_IN_MILLISECONDS);

            WaitUntilNginxExit(sNginxPath);
            KillExistingProcessByFilePath(sNginxPath);
            WaitUntilNginxExit(sNginxPath);
        }

        /// <summary>
        /// Polls every 100 ms until no process runs from NginxPath and gives up after 60 seconds;
        /// it returns either way, so callers cannot tell a timeout from a clean exit.
        /// </summary>
        void WaitUntilNginxExit(String NginxPath)
        {
            DateTime start = DateTime.Now;

            while (ProcessHelper.GetProcessesByFilePath(NginxPath, false).Count() > 0)
            {
                Thread.Sleep(TRY_COUNT);
                var now = DateTime.Now;
                var subtract = now.Subtract(start);
                if (subtract.TotalMilliseconds >= WAIT_FOR_NGINX_KILLED_IN_MILLISECONDS)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a log label from the executable file name, adding the arguments when there are
        /// any.
        /// </summary>
        string GetProcessDesc(Process p)
        {
            var desc = "Process " + Path.GetFileName(p.StartInfo.FileName);
            var args = p.StartInfo.Arguments;
            if(!args.IsNullOrEmpty(true))
            {
                desc += " (args: " + args + ")";
            }

            return desc;
        }

        /// <summary>
        /// Watches one child on a background worker. ReadToEnd blocks until the child closes its
        /// error stream, which is taken to mean the child has exited. The text read is logged, then
        /// the child is restarted and a new watcher is set up for the new run. Each child must be
        /// started with RedirectStandardError, as StartServer does.
        /// </summary>
        void CheckProcessErrorOutputAsync(ProcessWithTryCount p, Topshelf.HostControl hostControl)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (sender, e) =>
            {
                var errorText = p.process.StandardError.ReadToEnd();
                // A stop has begun, so the exit came from StopServer and nothing is logged or
                // restarted.
                if (serviceStopping)
                {
                    return;
                }

                errorText = errorText.Trim();
                if (!errorText.IsNullOrEmpty(false))
                {
                    logger.Error(errorText);
                }

                p.tryCount += 1;
                // 100 restarts in a row without a run of at least 3 seconds (see StartProcess)
                // stop the whole host instead of retrying forever.
                if (p.tryCount >= TRY_COUNT)
                {
                    logger.Error(GetProcessDesc(p.process) + " failed to restart in " + TRY_COUNT + " times");
                    hostControl.Stop();
                    return;
                }

                try
                {
                    // Checked again because a stop may have begun while the error was being
                    // logged.
                    if(serviceStopping)
                    {
                        return;
                    }

                    p.StartProcess();
                    // The recursive call only sets up a new worker and returns, so it does not
                    // grow the stack.
                    CheckProcessErrorOutputAsync(p, hostControl);
                }
                catch (Exception exp)
                {
                    logger.Error(GetProcessDesc(p.process) + " failed to start with exception : " + exp.Message);
                    hostControl.Stop();
                }
            };
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Every missing path is logged before returning false, so one start attempt reports all of
        /// them at once.
        /// </summary>
        bool StartServer(Topshelf.HostControl hostControl)
        {
            logger.Info("Server Starting ... ");

            // A failed API server config update is only logged, and the start goes on.
            var apiServerResult = manager.configurations.UpdateAPIServerConfig();
            if (!apiServerResult.Success)
            {
                logger.Error(apiServerResult.Exception.ToString());
            }

            bool bHasError = false;

            Php php = manager.configurations.php;
            var cgiPath = GetActualPath(php.cgiPath);
            if (File.Exists(cgiPath) == false)
            {
                logger.Error("Php cgi executable path \"" + cgiPath + "\" does not exist");
                bHasError = true;
            }

            var iniPath = GetActualPath(php.iniPath);
            if (File.Exists(iniPath) == false)
            {
                logger.Error("Php ini path \"" + iniPath + "\" does not exist");
                bHasError = true;
            }

            Nginx ng = manager.configurations.nginx;
            var nginxPath = GetActualPath(ng.exePath);
            if (File.Exists(nginxPath) == false)
            {
                logger.Error("Nginx path \"" + nginxPath + "\" does not exist");
                bHasError = true;
            }

            if (bHasError)
            {
                return false;
            }



            // Kill existing process
            try
            {
                // Php-cgi and nginx processes already running from these paths are killed first,
                // so only the processes started below run from them.
                KillExistingProcessByFilePath(cgiPath);
            }
            catch (Exception)
            {
                logger.Error("Existing php cgi process found and fail to kill");
                bHasError = true;
            }

            if (bHasError)
            {
                return false;
            }

            // Kill existing process
            try
            {
                KillNginx(nginxPath);
            }
            catch (Exception)
            {
                logger.Error("Existing php cgi process found and fail to kill");
                bHasError = true;
            }

            if (bHasError)
            {
                return false;
            }

            // Reset here, not at the end of StopServer, so the same instance can start again
            // after a restart while a watcher that sees its process exit after a stop finished
            // still finds the flag set.
            serviceStopping = false;

            // Start Additional Servers
            var cgiWorkingDir = Path.GetDirectoryName(cgiPath);
            var isDevelopment = manager.configurations.isDevelopment;

            foreach (var port in php.cgiPorts)
            {
                var psInfo = new ProcessStartInfo();
                psInfo.FileName = cgiPath;
                if(isDevelopment)
                {
                    // Set only in development; otherwise the child does not see the variable at
                    // all.
                    psInfo.EnvironmentVariables["IS_DEVELOPMENT_ENVIRONMENT"] = "true";
                }

                // Passes the configured request and child limits to php-cgi through its
                // environment.
                psInfo.EnvironmentVariables["PHP_FCGI_MAX_REQUESTS"] = php.PHP_FCGI_MAX_REQUESTS.ToString();
                psInfo.EnvironmentVariables["PHP_FCGI_CHILDREN"] = php.PHP_FCGI_CHILDREN.ToString();

                psInfo.WorkingDirectory = cgiWorkingDir;
                psInfo.Arguments = string.Format(@"-b {0}:{1} -c ""{2}""", php.cgiHost, port, iniPath);
                psInfo.UseShellExecute = false;
                psInfo.RedirectStandardError = true;

                var p= new Process();
                p.StartInfo = psInfo;

                try
                {
                    var cgiProcess = new PhpCgiProcess();
                    cgiProcess.cgiPort = port;
                    cgiProcess.process = p;
                    cgiProcess.StartProcess();
                    // A process is added only after it starts successfully, so StopServer kills
                    // only processes that ran.
                    phpCgiProcesses.Add(cgiProcess);

                    CheckProcessErrorOutputAsync(cgiProcess, hostControl);
                }
                catch (Exception)
                {
                    logger.Error("Php cgi process (" + psInfo.Arguments + ") failed to start");
                    bHasError = true;
                }
            }

            if (!bHasError)
            {
                var nginxWorkingDir = Path.GetDirectoryName(nginxPath);
                var npsInfo = new ProcessStartInfo();
                npsInfo.FileName = nginxPath;
                npsInfo.WorkingDirectory = nginxWorkingDir;
                // nginx.exe on Windows takes its own folder as prefix and reads conf/nginx.conf
                // there (the file ApplyToNginxConf keeps); a packaged nginx has other paths built
                // in, so both are named.
                npsInfo.Arguments = string.Format(@"-p ""{0}"" -c conf/nginx.conf", nginxWorkingDir);
                npsInfo.UseShellExecute = false;
                npsInfo.RedirectStandardError = true;

                var p = new Process();
                p.StartInfo = npsInfo;

                try
                {
                    nginxProcess = new ProcessWithTryCount();
                    nginxProcess.process = p;
                    nginxProcess.StartProcess();

                    CheckProcessErrorOutputAsync(nginxProcess, hostControl);
                }
                catch (Exception exp)
                {
                    logger.Error("Nginx failed to start : " + exp.Message);
                    bHasError = true;
                }
            }

            // Runs only if every child started. Each file created in the pre-import folder
            // launches the importer, and one launch at start covers files already there.
            if (!bHasError)
            {
                // Watch license pre import folder
                try
                {
                    var folderPath = LicenseFolderPaths.PreImportDirectory;
                    DirectoryHelper.CreateDirectoryIfNotExist(folderPath, false);

                    FileSystemWatcher fsw = new FileSystemWatcher(folderPath);
                    fsw.Created += LicensePreImportDirWatcher_Created;
                    fsw.EnableRaisingEvents = true;
                    importLicenseFolderWatcher = fsw;

                    ImportPlicFromPreImportFolder();
                }
                catch (Exception exp)
                {
                    logger.Error("Pre Import License Folder Watcher error : " + exp.Message);
                    bHasError = true;
                }
            }

            // Partly started children are left running here; Start calls StopServer to remove
            // them.
            if (bHasError)
            {
                return false;
            }

            logger.Info("Server Start Finished");

            return true;
        }

        /// <summary>
        /// Runs on a FileSystemWatcher thread for each created file, so a burst of files can launch
        /// several importers.
        /// </summary>
        void LicensePreImportDirWatcher_Created(object sender, FileSystemEventArgs e)
        {
            ImportPlicFromPreImportFolder();
        }

        /// <summary>
        /// Launches IrisPLICImporter.exe from the executable folder without waiting for it. A
        /// missing importer or a failed launch is logged, not rethrown.
        /// </summary>
        void ImportPlicFromPreImportFolder()
        {
            try
            {
                var exePath = GetActualPath("IrisPLICImporter.exe");
                if(!File.Exists(exePath))
                {
                    throw new Exception("Could not find IrisPLICImporter.exe");
                }

                var workDir = Path.GetDirectoryName(exePath);
                var npsInfo = new ProcessStartInfo();
                npsInfo.FileName = exePath;
                npsInfo.WorkingDirectory = workDir;
                npsInfo.UseShellExecute = false;
                npsInfo.RedirectStandardError = true;

                var p = new Process();
                p.StartInfo = npsInfo;

                p.Start();
            }
            catch (Exception exp)
            {
                logger.Error("Import license from Pre Import License Folder error : " + exp.Message);
            }
        }

        /// <summary>
        /// Always returns true; each step swallows its own errors, so later steps still run.
        /// </summary>
        bool StopServer()
        {
            serviceStopping = true;

            logger.Info("Server Stopping ...");

            // Stop Nginx
            if (nginxProcess != null)
            {
                try
                {
                    // The path is read from the running nginx process rather than from the
                    // configuration, so the stop signal goes to that same executable.
                    var filePath = ProcessHelper.GetProcessFilePath(nginxProcess.process);
                    KillNginx(filePath);
                }
                catch (Exception)
                {

                }

                // Cleared even when the kill threw, so a later stop does not retry it.
                nginxProcess = null;
            }

            // Stop Additional Servers
            foreach (var p in phpCgiProcesses)
            {
                try
                {
                    if (!p.process.HasExited)
                    {
                        KillProcessAndWaitForExit(p.process);
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // After the tracked processes, any other process from the first php-cgi's
                // executable is killed too; every cgi child was started from that same cgiPath.
                var firstProcess = phpCgiProcesses.FirstOrDefault();
                if(firstProcess != null)
                {
                    var filePath = ProcessHelper.GetProcessFilePath(firstProcess.process);
                    KillExistingProcessByFilePath(filePath);
                }
            }
            catch(Exception)
            {

            }

            // Emptied so that a following StartServer on the same instance starts from an empty
            // list.
            phpCgiProcesses.Clear();

            // Remove license watcher
            try
            {
                if(importLicenseFolderWatcher != null)
                {
                    // Disposing stops the watcher from raising Created, so no importer is launched
                    // after the stop.
                    importLicenseFolderWatcher.Dispose();
                }
                importLicenseFolderWatcher = null;
            }
            catch (Exception)
            {
            }

            logger.Info("Server Stop Finished");

            return true;
        }

        /// <summary>
        /// Topshelf start entry. On failure, StopServer tears down whatever StartServer had
        /// started, and false reports the failure to the host.
        /// </summary>
        public bool Start(Topshelf.HostControl hostControl)
        {
            bool bStarted = StartServer(hostControl);
            if (!bStarted)
            {
                StopServer();
            }

            return bStarted;
        }

        /// <summary>
        /// Topshelf stop entry, also called from the console close handler in Program.
        /// </summary>
        public bool Stop()
        {
            return StopServer();
        }
    }
}
