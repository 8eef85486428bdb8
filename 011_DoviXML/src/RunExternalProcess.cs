using System;
using System.Diagnostics;

namespace DoviXML
{
    /// <summary>
    /// Class that allows for easy and simple one-liner using C# for running
    /// console application executables via the command line.
    /// The process is started without a window and returned to the caller.
    /// </summary>
    class RunExternalProcess
    {
        /// <summary>
        /// Creates the task to run the console application with the defined parameters
        /// </summary>
        /// <param name="sExecutableFileName">Filename with path of the target executable</param>
        /// <param name="sOutputDirectory">Working directory for the console application</param>
        /// <param name="sParameters">Console parameters to be passed to the command line</param>
        /// <returns>The spawned process</returns>
        public static Process RunProcess(string sExecutableFileName, string sOutputDirectory, string sParameters)
        {
            // The caller owns the returned process and must wait on it and dispose it; nothing
            // here waits for exit or reads its output.
            Process p = new Process();
            p.StartInfo.WorkingDirectory = sOutputDirectory;
            p.StartInfo.Arguments = sParameters;
            p.StartInfo.FileName = sExecutableFileName;
            p.StartInfo.CreateNoWindow = true;
            // UseShellExecute must be false for CreateNoWindow to take effect, and FileName is
            // then resolved as an executable rather than opened through file associations.
            p.StartInfo.UseShellExecute = false;
            // Output is not redirected, so the child writes straight to the inherited console and
            // its pipe can never fill up and stall it.
            p.StartInfo.RedirectStandardOutput = false;
            p.Start();
            return p;
        }
    }
}
