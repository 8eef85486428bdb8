using System;
using System.IO;
using System.Text;

namespace IXVELIO.Util
{
    /// <summary>
    /// Writes log lines to "&lt;appName&gt;.log" in a log folder. When the file passes
    /// maxFileSize bytes it is rolled to "&lt;appName&gt;.1.log" (the older ones move up by one)
    /// and at most maxFiles files are kept.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// The numeric values are bit positions in log filters (Info 0, Warning 1, Error 2), so
        /// the other spellings are aliases of those three and of Debug and Session.
        /// </summary>
        public enum LogState
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Debug = 3,
            Session = 4,

            INFO = Info,
            Information = Info,
            LOG = Info,
            e_Info = Info,

            WARNING = Warning,
            Warn = Warning,
            e_Warning = Warning,

            ERROR = Error,
            Critical = Error,
            Fatal = Error,
            e_Error = Error,
        }

        private static readonly object lockObj = new object();

        public string logDirectory { get; private set; }
        public string appVersion { get; private set; }
        public string appName { get; private set; }
        public int maxFiles { get; private set; }
        public long maxFileSize { get; private set; }

        public Logger(string sLogDirectory) : this(sLogDirectory, null, null)
        {
        }

        public Logger(string sLogDirectory, int iMaxFiles, long lMaxFileSize) : this(sLogDirectory, null, null, iMaxFiles, lMaxFileSize)
        {
        }

        public Logger(string sLogDirectory, string sAppVersion, string sAppName, int iMaxFiles = 10, long lMaxFileSize = 1048576L)
        {
            logDirectory = sLogDirectory;
            appVersion = sAppVersion;
            appName = string.IsNullOrEmpty(sAppName) ? "Log" : sAppName;
            maxFiles = iMaxFiles < 1 ? 1 : iMaxFiles;
            maxFileSize = lMaxFileSize;
        }

        /// <summary>The file being written.</summary>
        public string logFilePath
        {
            get { return Path.Combine(logDirectory, appName + ".log"); }
        }

        private string RolledFilePath(int i)
        {
            return Path.Combine(logDirectory, appName + "." + i + ".log");
        }

        /// <summary>
        /// One line: [date] [state] [logType] text. With logDate false the date is left out;
        /// dateTime, when given, is the date written instead of now.
        /// </summary>
        public void Log(string sText, LogState logState, bool logDate = true, DateTime? dateTime = null, string logType = "--")
        {
            var sb = new StringBuilder();
            if (logDate)
                sb.Append("[").Append((dateTime ?? DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("] ");
            sb.Append("[").Append(StateName(logState)).Append("] ");
            sb.Append("[").Append(logType ?? "--").Append("] ");
            sb.Append(sText);

            lock (lockObj)
            {
                Directory.CreateDirectory(logDirectory);
                RollIfNeeded();

                bool bNewFile = !File.Exists(logFilePath);
                using (var writer = new StreamWriter(logFilePath, true, Encoding.UTF8))
                {
                    if (bNewFile)
                        writer.WriteLine("# " + appName + (string.IsNullOrEmpty(appVersion) ? "" : " " + appVersion));
                    writer.WriteLine(sb.ToString());
                }
            }
        }

        /// <summary>
        /// The written name of a state. ToString cannot be used: an aliased value may print as
        /// any of its names.
        /// </summary>
        private static string StateName(LogState logState)
        {
            switch (logState)
            {
                case LogState.Info: return "Info";
                case LogState.Warning: return "Warning";
                case LogState.Error: return "Error";
                case LogState.Debug: return "Debug";
                case LogState.Session: return "Session";
                default: return ((int)logState).ToString();
            }
        }

        private void RollIfNeeded()
        {
            var fi = new FileInfo(logFilePath);
            if (!fi.Exists || maxFileSize <= 0 || fi.Length < maxFileSize)
                return;

            // The oldest file falls off, the rest move up one number.
            string sOldest = RolledFilePath(maxFiles - 1);
            if (maxFiles == 1)
            {
                File.Delete(logFilePath);
                return;
            }
            if (File.Exists(sOldest))
                File.Delete(sOldest);
            for (int i = maxFiles - 2; i >= 1; i--)
            {
                if (File.Exists(RolledFilePath(i)))
                    File.Move(RolledFilePath(i), RolledFilePath(i + 1));
            }
            File.Move(logFilePath, RolledFilePath(1));
        }
    }
}
