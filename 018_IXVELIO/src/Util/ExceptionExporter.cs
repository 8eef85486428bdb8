using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace IXVELIO.Util
{
    /// <summary>
    /// Writes an exception with the data around it to a JSON file for later diagnosis, one
    /// file per export in exportDirectory (by default "ExceptionExports" in the temp folder).
    /// </summary>
    public class ExceptionExporter
    {
        private static ExceptionExporter instance;

        public static ExceptionExporter Instance()
        {
            if (instance == null)
                instance = new ExceptionExporter();
            return instance;
        }

        public string exportDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "ExceptionExports");

        /// <summary>
        /// Returns the file written, or null when it could not be written (exporting never throws).
        /// Values that cannot be serialized are left out.
        /// </summary>
        public string ExportException(string name, Exception exception, Dictionary<string, object> data = null, StackTrace stackTrace = null)
        {
            try
            {
                Directory.CreateDirectory(exportDirectory);
                string file = Path.Combine(exportDirectory, FileUtil.CleanFilename(name) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".json");
                var content = new
                {
                    name,
                    time = DateTime.Now,
                    exception = exception?.ToString(),
                    stackTrace = stackTrace?.ToString(),
                    data,
                };
                var settings = new JsonSerializerSettings
                {
                    Formatting = Formatting.Indented,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    Error = (s, e) => e.ErrorContext.Handled = true,
                };
                File.WriteAllText(file, JsonConvert.SerializeObject(content, settings));
                return file;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
