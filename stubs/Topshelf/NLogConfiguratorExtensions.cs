// Stand-in for Topshelf.NLog's UseNLog (see HostFactory.cs): the host's own messages go to NLog
// too, through whatever configuration the service sets.
namespace Topshelf
{
    public static class NLogConfiguratorExtensions
    {
        public static void UseNLog(this HostConfigurator configurator)
        {
            configurator.LogToNLog();
        }
    }
}
