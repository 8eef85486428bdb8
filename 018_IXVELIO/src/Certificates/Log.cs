using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace IXVELIO.Certificates
{
    /// <summary>
    /// General Application logger.
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Logs exception to the system debug output.
        /// </summary>
        /// <param name="exception"></param>
        public static void Exception(Exception exception)
        {
            Trace.WriteLine(exception);
        }

        /// <summary>
        /// Logs exception to the system debug output and then deliver additional information in string format.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="format">The string format.</param>
        /// <param name="args">Substitution parameters for the format argument.</param>
        public static void Exception(Exception exception, string format, params object[] args)
        {
            Trace.WriteLine("{0}{1}".Substitute(exception, format.Substitute(args)));
        }
    }
}
