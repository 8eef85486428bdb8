/*
 * Keeps a single running instance through the Visual Basic application framework. The first launch
 * creates and runs the WPF application T, and later launches pass their command-line arguments to
 * it instead.
 */
using System.Linq;
using Microsoft.VisualBasic.ApplicationServices;

namespace IXVELIO.WPF.SingleInstance {

    public class SingleInstanceManager<T> : WindowsFormsApplicationBase where T : System.Windows.Application, ISingleInstanceApplication, new() {
        private T _app;

        public SingleInstanceManager() {
            this.IsSingleInstance = true;
        }

        /// <summary>
        /// Run blocks until the WPF application exits. Returning false then ends the base startup
        /// sequence without its own run loop.
        /// </summary>
        protected override bool OnStartup(StartupEventArgs e) {
            _app = new T();
            _app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e) {
            _app.OnStartupNextInstance(e.CommandLine.ToArray());
        }
    }

}
