/*
 * Keeps a single shared log that buffers text entries per tag in an IXVELIO log object and writes
 * them to timestamped files under the application settings log folder. Building the instance
 * creates that folder and then deletes old log files, so housekeeping runs once, when the
 * singleton is first created. The Add methods only buffer an entry, Save exports one tag's entries
 * to a new file named from its setting, and the AndWriteToFile variants do both in turn. Access
 * entries skip the buffer and are appended to a single file whose path is fixed on first use.
 */
using IXVELIO.ProgramPattern;
using IXVELIO.IO;
using System;
using System.Collections.Generic;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.Diagnostics;

namespace CommonControls.Code.MainPlayer.Diagnostics
{
    public class Log: Singleton<Log>
    {
        public class Paths
        {
            public static string BASE_DIR = Config.Paths.ApplicationSettingsBaseDirectory + "/Log";
            public static string ERROR_UNHANDLED_LOG_FILE = BASE_DIR + "/error_unhandled_{0}.log";
            public static string ERROR_LOG_FILE = BASE_DIR + "/error_{0}.log";
            public static string ERROR_DATABASE_FILE = BASE_DIR + "/error_db_{0}.log";
            public static string ACCESS_LOG_FILE = BASE_DIR + "/access_{0}.log";
        }
        public enum Tag 
        {
            ERROR_UNHANDLED,
            ERROR,
            ERROR_DATABASE,
            ACCESS,
            DEBUG_START_UP_TIME
        }
        public const string DATE_TIME_FORMAT = "yyyyMMdd_HHmmss";
        public const string EXTENSION = ".log";
        public const int HOUSEKEEP_DAYS_THRESHOLD = 10;

        /// <summary>
        /// Prefixes used both to build file names and by HouseKeep to find and strip them. The
        /// "error_" pattern also matches error_unhandled_ and error_db_ files, but removing only
        /// "error_" leaves text that is not a date, so those files are skipped in that pass and
        /// handled under their own tag.
        /// </summary>
        public static Dictionary<Tag, LogSetting> logSettings = new Dictionary<Tag, LogSetting> {
            {Tag.ERROR_UNHANDLED, new LogSetting{ logPathPrefix = "error_unhandled_"} },
            {Tag.ERROR, new LogSetting{ logPathPrefix = "error_"} },
            {Tag.ERROR_DATABASE, new LogSetting{ logPathPrefix = "error_db_"} },
            {Tag.ACCESS, new LogSetting{ logPathPrefix = "access_"} },
            {Tag.DEBUG_START_UP_TIME, new LogSetting{ logPathPrefix = "debug_start_up_time_"} }
        };
        public class LogSetting
        {
            /// <summary>
            /// The format takes the prefix and a yyyyMMdd_HHmmss stamp, giving
            /// BASE_DIR/prefix+stamp.log; the stamp has one-second resolution.
            /// </summary>
            public LogSetting() { logPathStringFormat = Paths.BASE_DIR + "/{0}{1}.log"; }
            public string logPathPrefix { get; set; }
            public string logPathStringFormat { get; set; }
            public string GetLogPath()
            {
                return String.Format(logPathStringFormat,this.logPathPrefix, DateTime.Now.ToString(DATE_TIME_FORMAT));
            }
        }

        private IXVELIO.Diagnostics.Log log = new IXVELIO.Diagnostics.Log();
        public Log()
        {
            
            // The folder must exist before HouseKeep calls GetFiles on it.
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.BASE_DIR, false);
            HouseKeep();
            

        }
        
        /// <summary>
        /// Deletes log files at least HOUSEKEEP_DAYS_THRESHOLD days old, judging age from the stamp
        /// in the file name, not from file system times.
        /// </summary>
        private void HouseKeep()
        {
            System.IO.DirectoryInfo logDir = new System.IO.DirectoryInfo(Paths.BASE_DIR);
            var now = DateTime.Now;
            foreach (var s in logSettings)
            {
                var setting = s.Value;
                foreach(var f in logDir.GetFiles(setting.logPathPrefix+ "*" + Log.EXTENSION))
                {
                    DateTime time;
                    // Names whose remainder after the prefix does not parse exactly in
                    // DATE_TIME_FORMAT are left alone.
                    if (DateTime.TryParseExact(System.IO.Path.GetFileNameWithoutExtension(f.Name).Substring(setting.logPathPrefix.Length), DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time))
                    {
                        // Written as a negated "less than", so a file exactly 10.0 days old is
                        // deleted; one 9.5 days old is kept.
                        if (!(now.Subtract(time).TotalDays < HOUSEKEEP_DAYS_THRESHOLD))
                        {
                            f.Delete();
                        }
                    }
                }
            }
        }
        public void Save(Tag tag)
        {
            // Throws KeyNotFoundException for a tag missing from logSettings; every enum value has
            // an entry now.
            log.Export(tag.ToString(), logSettings[tag].GetLogPath(), true);
        }
        private void Add(string text, Log.Tag tag)
        {
            this.log.Add(text, tag.ToString());
        }
        public void AddError(string text)
        {
            this.Add(text, Log.Tag.ERROR);
        }
        public void AddErrorUnhandled(string text)
        {
            this.Add(text, Log.Tag.ERROR_UNHANDLED);
        }
        public void AddErrorDatabase(String text)
        {
            this.Add(text, Log.Tag.ERROR_DATABASE);
        }
        public void AddErrorAndWriteToFile(String text)
        {
            this.AddError(text);
            this.Save(Log.Tag.ERROR);
        }
        public void AddErrorUnhandledAndWriteToFile(String text)
        {
            this.AddErrorUnhandled(text);
            this.Save(Log.Tag.ERROR_UNHANDLED);
        }
        public void AddErrorDatabaseAndWriteToFile(string text)
        {
            this.AddErrorDatabase(text);
            this.Save(Log.Tag.ERROR_DATABASE);
        }

        /// <summary>
        /// Cached so every access entry in this run goes to one file, stamped with the time of the
        /// first access.
        /// </summary>
        private string _AccessLogFilePath;
        public string AccessLogFilePath
        {
            get
            {
                if(_AccessLogFilePath == null)
                {
                    _AccessLogFilePath = logSettings[Tag.ACCESS].GetLogPath();
                }
                return _AccessLogFilePath;
            }
        }
        public void AddAccessToFile(string text)
        {
            this.log.AddToLogFile(text, AccessLogFilePath);
        }
    }
}
