using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXVELIO.Diagnostics
{
    /// <summary>
    /// Logging functions
    /// </summary>
    public class Log
    {
        /// <summary> singleton </summary>
        private static Log instance;

        /// <summary>
        /// singleton
        /// </summary>
        /// <returns></returns>
        public static Log Instance()
        {
            if (instance == null)
                instance = new Log();

            return instance;
        }


        ///////////////////// PUBLIC FUNCTIONS /////////////////////

        /// <summary>
        /// Get trailing log time string
        /// </summary>
        /// <returns></returns>
        public string GetLogTimeString(DateTime? dateTime = null)
        {
            // In a custom format, '/' becomes the current culture's date separator, so the text
            // can differ between machines.
            return (dateTime ?? DateTime.Now).ToString("yyyy/MM/dd HH:mm:ss fff");
        }

        /// <summary>
        /// add log time before text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string TextWithLogTime(object text)
        {
            return string.Format("[{0}] {1}", GetLogTimeString(), text);
        }


        public void ConsoleWriteLine(object text)
        {
            Console.WriteLine(TextWithLogTime(text));
        }


        public void DebugWriteLine(object text)
        {

        }


        /// <summary>
        /// append text into log file path
        /// </summary>
        /// <param name="text"></param>
        public void AddToLogFile(string text, string filePath)
        {
            // The line break is added before the time prefix, so each call writes "[time] text"
            // plus one newline. The file is created if missing.
            File.AppendAllText(filePath, TextWithLogTime(text + Environment.NewLine));
        }


        ///////////////////// TIMING FUNCTIONS /////////////////////

        /// <summary>
        /// log entries grouped by tag
        /// </summary>
        public Dictionary<string, List<Data>> pool = new Dictionary<string, List<Data>>();

        /// <summary>
        /// Add log with tag - Default
        /// </summary>
        /// <param name="text"></param>
        /// <param name="tag"></param>
        public void Add(string text, string tag = TAG_DEFAULT)
        {
            // Each tag has its own list in insertion order. Summary depends on that order to
            // measure the gaps between entries.
            if (!pool.ContainsKey(tag))
                pool[tag] = new List<Data>();

            pool[tag].Add(new Data()
            {
                tag = tag,
                text = text,
                datetime = DateTime.Now
            });
        }


        /// <summary>
        /// Remove log entries with tag
        /// </summary>
        /// <param name="tag"></param>
        public void Clear(string tag = TAG_DEFAULT)
        {
            if (!pool.ContainsKey(tag))
                return;

            // After this, Summary for the tag throws until Add is called with it again.
            pool.Remove(tag);
        }



        /// <summary>
        /// Summary string of log entries with tag provided
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public string Summary(string tag = TAG_DEFAULT)
        {
            // Throws KeyNotFoundException for a tag that was never added or was cleared. Export
            // checks for this first.
            var list = pool[tag];

            var str = "";
            double totalMs = 0;
            for (int i = 0; i < list.Count; i++)
            {
                var log = list[i];
                // Milliseconds since the previous entry, truncated; the first entry shows 0.
                // Entries at 10.000 s, 10.250 s and 10.700 s give 0, 250 and 450, with a TOTAL of
                // 700.
                var ms = i < 1 ? 0 : Math.Truncate(log.datetime.Subtract(list[i - 1].datetime).TotalMilliseconds);
                totalMs += ms;
                // Gaps are padded to 5 characters so values below 100000 ms line up.
                str += string.Format("[{0}] [{1}] {2}", GetLogTimeString(log.datetime), ms.ToString().PadLeft(5, ' '), log.text) + Environment.NewLine;
            }
            str += string.Format("TOTAL TIME: {0}", totalMs);

            return str;
        }


        /// <summary>
        /// Export log into file
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="path"></param>
        /// <param name="clearAfterExport"></param>
        public void Export(string tag = TAG_DEFAULT, string path = null, bool clearAfterExport = true)
        {
            // A missing or empty tag writes nothing, and no file is created.
            if (!pool.ContainsKey(tag) || pool[tag].Count <= 0)
                return;

            var str = Summary(tag);

            if (path == null)
                path = DEFAULT_LOG_PATH;

            // Any existing file is overwritten. Clear runs only if Write did not throw, so entries
            // survive a failed export.
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.Write(str);
                if (clearAfterExport)
                    Clear(tag);
            }
        }

        /// <summary> default log file path </summary>
        public string DEFAULT_LOG_PATH = Path.Combine(AppContext.BaseDirectory, "log.txt");

        public class Data
        {
            public string tag { get; set; }
            public string text { get; set; }
            public DateTime datetime { get; set; }
        }

        /// <summary> default tag </summary>
        private const string TAG_DEFAULT = "DEFAULT";
    }
}
