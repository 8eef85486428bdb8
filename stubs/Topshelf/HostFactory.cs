// Stand-in for Topshelf (and the UseNLog extension of Topshelf.NLog), the Windows-service host
// library that 029 IrisWebServerService's Program.cs configures; no registry serves it here.
// Only the members Program.cs calls. HostFactory.Run always runs the service in this console, as
// Topshelf's "run" does: it builds the service with the ConstructUsing factory, calls WhenStarted
// and, once it returns true, waits for Ctrl-C (SIGINT or SIGTERM off Windows) or for the service's
// own HostControl.Stop() call, then calls WhenStopped. The verbs install, uninstall, start and stop,
// which need the Windows service manager, are reported as not available here. Host messages go
// to the console and, after UseNLog, to NLog as well.
using System;
using System.Linq;

namespace Topshelf
{
    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configureCallback)
        {
            var configurator = new HostConfigurator();
            configureCallback(configurator);

            return configurator.Run(Environment.GetCommandLineArgs().Skip(1).ToArray());
        }
    }

    /// <summary>The results HostFactory.Run gives here.</summary>
    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1,
        StartServiceFailed = 5,
        StopServiceFailed = 6,
        NotRunningOnWindows = 11,
    }

    /// <summary>What the host knows of the service, handed to the ConstructUsing factory.</summary>
    public class HostSettings
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    /// <summary>Handed to the service's start and stop calls; Stop asks the host to stop it.</summary>
    public interface HostControl
    {
        void Stop();
    }
}
