/*
 * Runs the service under the service control manager when started with no arguments. With an
 * argument, it runs as a console process on that COM port number and blocks until a named stop
 * event is signalled.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace VDCPService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            if(args.Count() == 0)
            {
                ServiceBase[] ServicesToRun = new ServiceBase[]
                {
                                new VDCPService()
                };
                ServiceBase.Run(ServicesToRun);
            }
            else
            {
                VDCPService service = new VDCPService();
                // Int32.Parse throws on a non-numeric argument, so the process ends before any
                // port is opened.
                int ComPort = Int32.Parse(args[0]);
                service.StartService(ComPort);
                // The event name carries the port number, so port 3 waits on VDCPServiceStopEvent3
                // and each console instance is stopped separately.
                EventWaitHandle waitStopEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "VDCPServiceStopEvent" + ComPort);
                waitStopEvent.WaitOne();
            }
        }
    }
}
