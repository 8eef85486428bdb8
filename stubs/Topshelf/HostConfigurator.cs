// Stand-in for Topshelf's HostConfigurator and ServiceConfigurator<T> (see HostFactory.cs): keeps
// the service's names, its factory and its start and stop calls, and runs it in the console.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Topshelf
{
    public class HostConfigurator
    {
        static readonly string[] ServiceControlVerbs = { "install", "uninstall", "start", "stop" };

        readonly HostSettings settings = new HostSettings();
        Func<TopshelfExitCode> runService;
        Action afterUninstall;
        bool useNLog;
        bool runAsLocalSystem;

        public void Service<T>(Action<ServiceConfigurator<T>> configureCallback) where T : class
        {
            var serviceConfigurator = new ServiceConfigurator<T>();
            configureCallback(serviceConfigurator);
            runService = () => new ConsoleRunHost<T>(this, serviceConfigurator).Run();
        }

        /// <summary>The account an installed service would run as; nothing is installed here.</summary>
        public void RunAsLocalSystem()
        {
            runAsLocalSystem = true;
        }

        public void SetDescription(string description)
        {
            settings.Description = description;
        }

        public void SetDisplayName(string name)
        {
            settings.DisplayName = name;
        }

        public void SetServiceName(string name)
        {
            settings.ServiceName = name;
        }

        /// <summary>Runs after uninstall, which is not available here, so it is kept only.</summary>
        public void AfterUninstall(Action callback)
        {
            afterUninstall = callback;
        }

        internal void LogToNLog()
        {
            useNLog = true;
        }

        internal HostSettings Settings
        {
            get { return settings; }
        }

        internal TopshelfExitCode Run(string[] args)
        {
            var verb = args.FirstOrDefault(a => !a.StartsWith("-") && !a.StartsWith("/"));
            verb = verb == null ? "run" : verb.ToLowerInvariant();

            if (ServiceControlVerbs.Contains(verb))
            {
                Log(NLog.LogLevel.Error, "\"" + verb + "\" needs the Windows service manager, which is not available here: run without a command to run " + settings.ServiceName + " in this console");
                return TopshelfExitCode.NotRunningOnWindows;
            }
            if (verb != "run")
            {
                Log(NLog.LogLevel.Error, "Unknown command: " + verb);
                return TopshelfExitCode.AbnormalExit;
            }
            if (runService == null)
            {
                Log(NLog.LogLevel.Error, "No service was configured");
                return TopshelfExitCode.AbnormalExit;
            }

            return runService();
        }

        internal void Log(NLog.LogLevel level, string message)
        {
            Console.WriteLine(message);
            if (useNLog)
            {
                NLog.LogManager.GetLogger("Topshelf").Log(level, message);
            }
        }
    }

    public class ServiceConfigurator<T> where T : class
    {
        internal Func<HostSettings, T> Factory { get; private set; }
        internal Func<T, HostControl, bool> Start { get; private set; }
        internal Func<T, HostControl, bool> Stop { get; private set; }

        public void ConstructUsing(Func<HostSettings, T> serviceFactory)
        {
            Factory = serviceFactory;
        }

        public void WhenStarted(Func<T, HostControl, bool> start)
        {
            Start = start;
        }

        public void WhenStopped(Func<T, HostControl, bool> stop)
        {
            Stop = stop;
        }
    }

    /// <summary>Runs one service in this process until Ctrl-C or HostControl.Stop.</summary>
    class ConsoleRunHost<T> : HostControl where T : class
    {
        readonly HostConfigurator host;
        readonly ServiceConfigurator<T> service;
        readonly ManualResetEvent stopRequested = new ManualResetEvent(false);

        public ConsoleRunHost(HostConfigurator host, ServiceConfigurator<T> service)
        {
            this.host = host;
            this.service = service;
        }

        public void Stop()
        {
            stopRequested.Set();
        }

        /// <summary>
        /// A missing ConstructUsing, WhenStarted or WhenStopped is found only when it is called:
        /// the NullReferenceException is caught and logged as a create, start or stop failure.
        /// Topshelf instead rejects such a configuration before anything runs.
        /// </summary>
        public TopshelfExitCode Run()
        {
            var name = host.Settings.ServiceName;
            T instance;
            try
            {
                instance = service.Factory(host.Settings);
            }
            catch (Exception e)
            {
                host.Log(NLog.LogLevel.Error, "The " + name + " service could not be created: " + e);
                return TopshelfExitCode.StartServiceFailed;
            }

            WatchForCtrlC();

            host.Log(NLog.LogLevel.Info, "Starting the " + name + " service");
            bool started;
            try
            {
                started = service.Start(instance, this);
            }
            catch (Exception e)
            {
                host.Log(NLog.LogLevel.Error, "The " + name + " service threw while starting: " + e);
                return TopshelfExitCode.StartServiceFailed;
            }
            if (!started)
            {
                host.Log(NLog.LogLevel.Error, "The " + name + " service did not start successfully (returned false).");
                return TopshelfExitCode.StartServiceFailed;
            }

            host.Log(NLog.LogLevel.Info, "The " + name + " service is now running, press Control+C to exit.");
            stopRequested.WaitOne();

            host.Log(NLog.LogLevel.Info, "Stopping the " + name + " service");
            try
            {
                if (!service.Stop(instance, this))
                {
                    host.Log(NLog.LogLevel.Error, "The " + name + " service did not stop successfully (returned false).");
                    return TopshelfExitCode.StopServiceFailed;
                }
            }
            catch (Exception e)
            {
                host.Log(NLog.LogLevel.Error, "The " + name + " service threw while stopping: " + e);
                return TopshelfExitCode.StopServiceFailed;
            }

            host.Log(NLog.LogLevel.Info, "The " + name + " service has stopped.");
            return TopshelfExitCode.Ok;
        }

        void WatchForCtrlC()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    Stop();
                };
            }
            else
            {
                WatchForUnixSignals();
            }
        }

        /// <summary>
        /// Mono raises Console.CancelKeyPress only on a terminal; UnixSignal sees SIGINT (Ctrl-C, or
        /// kill -INT) and SIGTERM however the process was started. Apart so Windows never loads
        /// Mono.Posix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void WatchForUnixSignals()
        {
            var signals = new[]
            {
                new Mono.Unix.UnixSignal(Mono.Unix.Native.Signum.SIGINT),
                new Mono.Unix.UnixSignal(Mono.Unix.Native.Signum.SIGTERM),
            };
            var thread = new Thread(() =>
            {
                Mono.Unix.UnixSignal.WaitAny(signals, -1);
                Stop();
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
