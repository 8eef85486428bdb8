/*
 * Lets the process attach to its parent's console window or release its console, through the Win32
 * kernel32 calls.
 */
using System.Runtime.InteropServices;

namespace IXVELIO.IO
{
    public class ConsoleHelper
    {
        /// <summary>
        /// -1 tells AttachConsole to use the console of the parent process.
        /// </summary>
        private const int ATTACH_PARENT_PROCESS = -1;       // Use parent process's console

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        public static void AttachConsole()
        {
            // The Win32 result is discarded, so a failure to attach is silent.
            AttachConsole(ATTACH_PARENT_PROCESS);   // Attach console of the parent process
        }

        public static void DetachConsole()
        {
            FreeConsole();
        }
    }
}
