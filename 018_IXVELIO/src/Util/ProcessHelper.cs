using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.Util
{
    public class ProcessHelper
    {
        // This class is designed to be generic purpose to utilize
        // in all other apps

        public class ProcessResult
        {
            /// <summary>
            /// Holds the exception message instead of standard error when the run throws, including
            /// on timeout.
            /// </summary>
            public String output;
            public String error;
            /// <summary>
            /// Stays -1 when starting fails or an exception occurs before the end of the run.
            /// </summary>
            public int processID = -1;
            public int exitCode = -1;
        }

        // reference: https://stackoverflow.com/a/35592/4944015

        public static ProcessResult RunProcess(string filepath,
            String args = null,
            String workingDirectory = null,
            Boolean useFilePathAsWorkingDirectory = false,
            int? timeout = 20000,
            Boolean readASync = true,
            Boolean waitForExit = true,
            Action<Process> afterProcessStartCallback = null,
            Action<Process> beforeProcessStartCallback = null)
        {
            // A null timeout means wait as long as WaitForExit allows, int.MaxValue milliseconds.
            if (timeout == null)
                timeout = int.MaxValue;

            if (useFilePathAsWorkingDirectory)
                workingDirectory = Path.GetDirectoryName(filepath);

            ProcessResult result = new ProcessResult();

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            // Process quotes the file name itself, so a path with spaces is taken as one file name.
            startInfo.FileName = filepath;
            if (args != null)
                startInfo.Arguments = args;

            if (workingDirectory != null)
                startInfo.WorkingDirectory = workingDirectory;

            // Shell execute must be off for redirection to work.
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            StringBuilder output = new StringBuilder();

            StringBuilder error = new StringBuilder();

            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo = startInfo;

                    if (readASync)
                    {
                        process.OutputDataReceived += (sender, e) =>
                        {
                            if (e.Data != null)
                            {
                                string txtMsg = e.Data;
                                // The event strips the line break, so one is added back to keep
                                // lines separate.
                                if (!txtMsg.EndsWith(Environment.NewLine))
                                    txtMsg = txtMsg + Environment.NewLine;

                                output.Append(txtMsg);
                            }
                        };

                        process.ErrorDataReceived += (sender, e) => {

                            if (e.Data != null)
                            {
                                string txtMsg = e.Data;
                                if (!txtMsg.EndsWith(Environment.NewLine))
                                    txtMsg = txtMsg + Environment.NewLine;

                                error.Append(txtMsg);
                            }
                        };
                    }

                    if (beforeProcessStartCallback != null)
                    {
                        beforeProcessStartCallback(process);
                    }

                    // Handlers are attached before Start so no early output is missed.
                    process.Start();

                    if (afterProcessStartCallback != null)
                    {
                        afterProcessStartCallback(process);
                    }

                    if (readASync)
                    {
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                    }
                    else
                    {
                        // Reading standard output fully before standard error can block if the
                        // child fills the error pipe first; the asynchronous mode avoids this.
                        output.Append(process.StandardOutput.ReadToEnd());
                        error.Append(process.StandardError.ReadToEnd());
                    }

                    if (waitForExit)
                    {
                        if (process.WaitForExit(timeout.Value))
                        {
                            // The wait with no timeout also waits for the asynchronous readers to
                            // reach the end of the output.
                            if (readASync)
                                process.WaitForExit();

                            result.output = output.ToString();
                            result.error = error.ToString();

                            result.exitCode = process.ExitCode;
                        }
                        else
                        {
                            // Only the started process is killed, not its children; the thrown
                            // timeout is caught below and reported in error.
                            process.Kill();

                            throw new TimeoutException("Process wait timeout expired");
                        }
                    }

                    // Reached only when no exception was thrown.
                    result.processID = process.Id;
                }

            }
            catch (Exception e)
            {
                result.error = e.Message;
            }

            return result;
        }

        // http://stackoverflow.com/questions/3346450/get-path-of-executable-running-in-another-process
        private static string GetMainModuleFilepath(int processId)
        {
            // WMI lookup; returns null when no process has that id.
            const string wmiQueryString = "SELECT ProcessId, ExecutablePath FROM Win32_Process WHERE ProcessId = ";
            using (var searcher = new ManagementObjectSearcher(wmiQueryString + processId))
            using (var results = searcher.Get())
            {
                var mo = results.Cast<ManagementObject>().FirstOrDefault();
                if (mo != null)
                {
                    return (string)mo["ExecutablePath"];
                }
            }
            return null;
        }

        public static bool HasProcessByFilePath(string filePath)
        {
            return GetFirstProcessByFilePath(filePath) != null;
        }

        public static Process GetFirstProcessByFilePath(string filePath)
        {
            return GetProcessesByFilePath(filePath, returnFirstOnly: true).FirstOrDefault();
        }

        // return the processes that have the same name as the filepath,
        // but return only those whose full/absolute path matches the supplied filepath
        public static IEnumerable<Process> GetProcessesByFilePath(string filePath, bool returnFirstOnly = false)
        {
            // Empty or whitespace path yields nothing.
            if (filePath.IsNullOrEmpty(true))
            {
                yield break;
            }

            string desired_filePath = filePath.Trim();

            // A second spelling of the same path is checked too, so either form matches.
            string alternate_filePath = FilePathHelper.GetRealPathIfIsValidVirtualPath(desired_filePath);

            // [Get the process from ProcessName instead of Process.StartInfo]
            // The reason for this is because Process.StartInfo is set to get nothing for the process's 'filename' which
            // UNLESS the process was started by Process.Start(startInfo) where startInfo must be set with its
            // 'startInfo.FileName = "the_process_name"

            Process[] theProcesses = Process.GetProcesses();

            // Filtering by name first avoids asking every process for its path, which is slow or
            // denied.
            string targetProcessName = Path.GetFileNameWithoutExtension(desired_filePath);

            foreach (Process p in theProcesses)
            {
                string processName;
                try
                {
                    processName = p.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    // Exited since the list was taken (Mono reads the name only when asked).
                    continue;
                }

                if (string.Equals(processName, targetProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    // Need to handle case where the 'Process' that has the same process name is NOT 'Process' that we want,
                    // so this loop needs to keep looking.

                    string anExecutableFile = GetProcessFilePath(p);

                    if (!anExecutableFile.IsNullOrEmpty(true)) // incase it is a dll
                    {
                        if (string.Equals(desired_filePath, anExecutableFile, StringComparison.OrdinalIgnoreCase) ||
                            // Another way to check as it would be another valid path to the same executable.
                            string.Equals(alternate_filePath, anExecutableFile, StringComparison.OrdinalIgnoreCase))
                        {
                            yield return p;

                            // Stops after the first match when asked, so later processes are not
                            // queried.
                            if(returnFirstOnly)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        // reference: https://stackoverflow.com/a/2633635/4944015
        public static string GetProcessFilePath(Process p)
        {
            string filePath = null;

            if (p == null)
            {
                return filePath;
            }

            // An exited process has no module to read.
            try
            {
                if (p.HasExited)
                {
                    // No need to get the process's filepath if it has already exited.
                    return null;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Denied (elevated or another account's process): no path is given, so callers skip it.
                return null;
            }

            try
            {
                // http://stackoverflow.com/questions/11058682/access-process-maindule-filename-using-c-sharp-and-wpf
                // http://stackoverflow.com/questions/7898991/what-is-a-simple-way-to-get-the-filepath-of-the-main-window-of-a-different-appl/7899351#7899351
                filePath = p.MainModule.FileName;
            }
            catch (Exception)
            {
                // Further protection against unintended Exception
                // https://stackoverflow.com/questions/27749226/how-to-tell-if-a-process-has-exited
                if (p.HasExited)
                {
                    // No need to get the process's filepath if it has already exited.
                    return null;
                }

                // Alternative way
                try
                {
                    // VERY SLOW
                    // https://stackoverflow.com/questions/3346450/get-path-of-executable-running-in-another-process
                    filePath = GetMainModuleFilepath(p.Id);
                }
                catch (Exception)
                {
                    
                }
            }

            return filePath;
        }

        // https://stackoverflow.com/a/16432636

        public static void KillProcessTree(Process parentProcess)
        {
            if (parentProcess == null)
            {
                return;
            }

            try
            {
                // Children are collected before the parent is killed, since once it is gone they
                // can no longer be traced from its id.
                List<int> childProcessIds = GetChildProcessIDs(parentProcess.Id);

                // Any failure here, including the parent already exiting, skips killing the
                // children as well.
                parentProcess.Kill();

                foreach (int childProcessId in childProcessIds)
                {
                    try
                    {
                        var childProcess = Process.GetProcessById(childProcessId);

                        // Each child is killed separately; one that has already exited is ignored.
                        childProcess.Kill();
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        private static List<int> GetChildProcessIDs(int processID)
        {
            List<int> childProcessIDs = new List<int>();

            // One WMI snapshot is taken and searched recursively for all descendants.
            _GetChildProcessIDs(processID, GetAllChildProcess(), childProcessIDs);

            return childProcessIDs;
        }

        private static void _GetChildProcessIDs(int processID, List<ChildProcessInfo> allChildProcess, List<int> childProcessIDs)
        {
            if (allChildProcess.IsNullOrEmpty())
            {
                return;
            }

            foreach (ChildProcessInfo childProcessInfo in allChildProcess)
            {
                // Ids already collected are skipped: a process listing itself as its own parent, or reused
                // ids naming each other as parent, would otherwise recurse without end. Ids reused by the
                // system can still link unrelated processes.
                if (childProcessInfo.parentProcessID == processID && !childProcessIDs.Contains(childProcessInfo.processID))
                {
                    int iChildProcessID = childProcessInfo.processID;

                    childProcessIDs.Add(iChildProcessID);

                    _GetChildProcessIDs(iChildProcessID, allChildProcess, childProcessIDs);
                }
            }
        }

        class ChildProcessInfo
        {
            public int processID;
            public int parentProcessID;
            public string name;
        }

        private static List<ChildProcessInfo> GetAllChildProcess()
        {
            var childProcessInfoList = new List<ChildProcessInfo>();

            try
            {
                var mangObjSearcher = new ManagementObjectSearcher("select Name, ProcessID, ParentProcessID from win32_process");
                // .NET API does not actually provide access to all the process information ;
                // http://www.codeproject.com/Articles/18504/How-to-read-the-task-manager-page-process-informat
                // http://www.codeproject.com/Articles/3430/Loading-Windows-NT-Processes-in-a-ListView
                // http://www.codeproject.com/Articles/3075/Enumerating-child-processes

                // http://www.codeproject.com/Articles/19045/Manipulating-processes-in-NET-with-WMI
                foreach (ManagementObject mngntObj in mangObjSearcher.Get())
                {
                    try
                    {
                        int iParentProcessID = Convert.ToInt32(mngntObj["ParentProcessId"]);

                        // Entries with no parent are left out because nothing can be their
                        // descendant.
                        if (iParentProcessID <= 0)
                        {
                            // i.e. when iParentProcessID is 0, it is the root of child process from this program
                            // (i.e. it is the system idle process that have 0 PID
                            continue;
                        }

                        int iProcessID = Convert.ToInt32(mngntObj["ProcessID"]);
                        string sName = Convert.ToString(mngntObj["name"]);

                        ChildProcessInfo childProcessInfo = new ChildProcessInfo();
                        {
                            childProcessInfo.name = sName;
                            childProcessInfo.processID = iProcessID;
                            childProcessInfo.parentProcessID = iParentProcessID;
                        }

                        childProcessInfoList.Add(childProcessInfo);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any query failure yields an empty list, so no children are killed.
            return childProcessInfoList;
        }
    }
}
