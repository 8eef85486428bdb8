using System;
using Topshelf;


namespace IrisWebServerService
{
    /// <summary>
    /// Console host entry point that wires Topshelf to the web stack service and also handles the
    /// console window being closed.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Holds the started service so the console close handler can stop it; null before start
        /// and after Topshelf stops it.
        /// </summary>
        static WebServerService.Service runningService;

        // Keeps the console control handler delegate reachable while native code can call it.
        static HandlerRoutine consoleCtrlHandler;

        [System.Runtime.InteropServices.DllImport("Kernel32", SetLastError = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
        public static extern bool SetConsoleCtrlHandler(HandlerRoutine Handler, bool Add);

        // A delegate type to be used as the handler routine for SetConsoleCtrlHandler.
        public delegate bool HandlerRoutine(CtrlTypes CtrlType);

        // An enumerated type for the control messages sent to the handler routine.
        public enum CtrlTypes
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT,
            CTRL_CLOSE_EVENT,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT
        }

        static void Main(string[] args)
        {
            // Registered before Topshelf runs, so closing the console window also stops the child
            // processes instead of leaving them running. Kernel32 is Windows only; elsewhere the
            // host's Ctrl-C/SIGTERM handling stops the service.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                consoleCtrlHandler = new HandlerRoutine(ConsoleCtrlCheck);
                SetConsoleCtrlHandler(consoleCtrlHandler, true);
            }
            HostFactory.Run(x =>
            {
                x.Service<WebServerService.Service>(svcConf =>
                {
                    svcConf.ConstructUsing(name => new WebServerService.Service());

                    svcConf.WhenStarted((service, hostControl) =>
                    {
                        // Stored before Start runs so a console close during startup can still
                        // reach the instance.
                        runningService = service;
                        return service.Start(hostControl);
                    });

                    svcConf.WhenStopped((service, hostControl) =>
                    {
                        // Cleared before Stop so a later console close does not stop the same
                        // instance twice.
                        runningService = null;
                        return service.Stop();
                    });
                });

                x.RunAsLocalSystem();

                x.UseNLog();

                x.SetDescription("DorsaDex Iris Web Server");
                x.SetDisplayName("DorsaDex Iris Web Server");
                x.SetServiceName("IrisWebServerService");

                //
                // This will ensure the host process waits until the service is removed by
                // the OS before exiting.
                //

                x.AfterUninstall(CheckServiceIsUninstalled);
            });
        }

        /// <summary>
        /// Polls the service status every 500 ms for up to 10 minutes. Reading Status throws once
        /// the service no longer exists, and the empty catch turns that into the exit from the
        /// loop.
        /// </summary>
        static void CheckServiceIsUninstalled()
        {
            try
            {
                DateTime startTime = DateTime.Now;
                while (DateTime.Now.Subtract(startTime).TotalMinutes < 10)
                {
                    using (var sc = new System.ServiceProcess.ServiceController("IrisWebServerService"))
                    {
                        var value = sc.Status;
                    }

                    System.Threading.Thread.Sleep(500);
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Only the close event stops the service; returning true for every event marks it as
        /// handled, so Ctrl+C and Ctrl+Break do not end the process here.
        /// </summary>
        static bool ConsoleCtrlCheck(CtrlTypes ctrlType)
        {
            // Send a close event to service
            if(ctrlType == CtrlTypes.CTRL_CLOSE_EVENT)
            {
                if(runningService!=null)
                {
                    runningService.Stop();
                }
            }

            return true;
        }
    }
}
