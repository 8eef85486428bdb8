/*
 * Provides three QC report operations that report failure through result objects with Success and
 * messages instead of exceptions. ParseReportFiles deserializes a JSON list of parse params and
 * runs each through ReportManager.ParseReportFile. It flattens the annotations and messages into
 * entries keyed by item index and stops at the first failing item. ValidateQCReportConfigZipFile
 * extracts a zip into a temp directory, reads the QC report config from it and deletes the
 * directory. GenerateQCReport connects to PostgreSQL with the connection manager's credentials and
 * loads the report config. It picks the entry for the requested format, generates the project's
 * report and writes its bytes to outputPath.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.ReportManager;
using CommonControls.Code.MainPlayer.WebSocket.Project.QCReport;
using IrisWebServerLibrary.Database;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager;
using static CommonControls.Code.MainPlayer.Data.Annotation;
using static CommonControls.Code.MainPlayer.ReportManager.ReportManager;

namespace IrisWebServerFromDotNetUtil.Code.QCReport
{
    public class QCReportManager
    {
        /// <summary>
        /// JSON input for ParseReportFiles. Deserialize returns null instead of throwing on
        /// malformed JSON.
        /// </summary>
        public class ParseReportsParam
        {
            public List<ParseReportParam> fileParseParams { get; set; }
            public static ParseReportsParam Deserialize(string str)
            {
                try
                {
                    return JsonConvert.DeserializeObject<ParseReportsParam>(str);
                }
                catch (Exception) { }

                return null;
            }
        }

        /// <summary>
        /// Data is keyed by each item's position in fileParseParams. ErrorMsgs holds messages
        /// prefixed with that position.
        /// </summary>
        public class ParseReportsResult
        {
            public bool Success { get; set; }
            public List<ParseError> Errors { get; set; }
            public Dictionary<int, ParsedReportData> Data { get; set; }
            /// <summary>
            /// A public field rather than a property, which Newtonsoft still serializes.
            /// </summary>
            public List<string> ErrorMsgs = new List<string>();
            public ParseReportsResult()
            {
                Errors = new List<ParseError>();
                Data = new Dictionary<int, ParsedReportData>();
            }

            public class ParseError
            {
                public int ItemIdx;
                public List<string> ErrorMsgs;
                public ParseError()
                {
                    ErrorMsgs = new List<string>();
                }
            }

            public class ParsedReportData
            {
                public string qcResult { get; set; }
                public string dataDetectionListJsonString { get; set; }
                /// <summary>
                /// Both lists start empty, so an item that has only a qcResult still carries empty
                /// lists.
                /// </summary>
                public List<AnnotationData> annotations = new List<AnnotationData>();
                public List<string > generalMessages = new List<string>();
                public class AnnotationData
                {
                    /// <summary>
                    /// Start and end positions are copied unchanged from the source annotation, so
                    /// any of them may be null or unset.
                    /// </summary>
                    public long? frameNumber;
                    public string timecode;
                    public string time;
                    public long? frameNumber_end;
                    public string timecode_end;
                    public string time_end;
                    public string colour;
                    public int priority;
                    public ANNOTATION_TYPE type;
                    public DataDetection dataDetections;
                    public List<string> messages = new List<string>();
                }
            }
        }

        public static ParseReportsResult ParseReportFiles(string paramInJsonString)
        {
            ParseReportsResult rs = new ParseReportsResult();

            ParseReportsParam param = null;
            try
            {
                param = ParseReportsParam.Deserialize(paramInJsonString);
            }
            catch (Exception) { }

            // Null covers both malformed JSON and the literal "null".
            if (param == null)
            {
                rs.ErrorMsgs.Add("Cannot deserialize param json string");
                return rs;
            }

            var fileParseParams = param.fileParseParams;

            // A missing or empty fileParseParams list is rejected before any parsing starts.
            if (fileParseParams.IsNullOrEmpty())
            {
                rs.ErrorMsgs.Add("Please provided qc report file parse params");
                return rs;
            }

            // The loop stops at the first failing item and returns with Success false. Data keeps
            // only the items parsed before it. For example, if item 1 of 3 fails, Data has only
            // key 0 and ErrorMsgs has an "Item 1 - " message.
            for (int idx = 0; idx < fileParseParams.Count; idx++)
            {
                // Indexes are zero-based, so the third item is prefixed "Item 2 - ".
                string prefix = "Item " + idx.ToString() + " - ";

                var fileParseParam = fileParseParams[idx];

                try
                {
                    var result = ReportManager.ParseReportFile(fileParseParam, false, true);

                    if (result == null)
                    {
                        rs.ErrorMsgs.Add(prefix + "Fail to parse the report");
                        return rs;
                    }

                    if (!result.Success)
                    {
                        // Each parser message has trailing dots trimmed, then all are joined with
                        // ". ". So ["Bad header.", "No frames"] becomes "Item 0 - Bad header. No
                        // frames".
                        rs.ErrorMsgs.Add(prefix + result.ErrorMsgs.Select(em => em.TrimEnd(".")).sJoin(". "));
                        return rs;
                    }

                    // An item counts as parsed if it has structured Data or a qcResult. Only both
                    // missing is an error.
                    if (result.Data == null && result.qcResult==null)
                    {
                        rs.ErrorMsgs.Add(prefix + "Fail to parse the report");
                        return rs;
                    }
                    var itemRS = new ParseReportsResult.ParsedReportData();
                    if (result.qcResult != null)
                    {
                        itemRS.qcResult = result.qcResult;
                    }
                    if (result.dataDetectionListJsonString != null)
                    {
                        itemRS.dataDetectionListJsonString = result.dataDetectionListJsonString;
                    }

                    // Each QC annotation is flattened into AnnotationData, copying start and end
                    // positions, colour, priority, type, detections and its own message list.
                    if(result.Data != null)
                    {
                        itemRS.annotations = result.Data.listQCAnnotations.Select(a => new ParseReportsResult.ParsedReportData.AnnotationData
                        {
                            frameNumber=a.annotation.frameNumber,
                            time = a.annotation.time,
                            timecode = a.annotation.timecode,
                            frameNumber_end = a.annotation.frameNumber_end,
                            time_end = a.annotation.time_end,
                            timecode_end = a.annotation.timecode_end,
                            colour = a.annotation.colour,
                            priority = a.annotation.Priority,
                            type = a.annotation.type,
                            dataDetections = a.annotation.DataDetections,
                            messages = a.annotationMessages,
                        }).ToList();
                        itemRS.generalMessages = result.Data.generalMessages;
                    }

                    // The indexer assigns by position, so keys match input order even though the
                    // output is a dictionary.
                    rs.Data[idx] = itemRS;
                }
                catch (Exception)
                {
                    rs.ErrorMsgs.Add(prefix + "Fail to parse the report");
                    return rs;
                }
            }

            // Reached only when every item succeeded.
            rs.Success = true;

            return rs;
        }

        /// <summary>
        /// The empty-path and missing-file checks throw on purpose, so every failure goes through
        /// one catch. That catch returns a result holding only the exception message.
        /// </summary>
        public static ReadQCReportConfigResult ValidateQCReportConfigZipFile(string filePath)
        {
            string directory = null;
            try
            {
                if (filePath.IsNullOrEmpty(true))
                {
                    throw new Exception("File path is empty.");
                }

                if (!File.Exists(filePath))
                {
                    throw new Exception("File path does not exist.");
                }

                // The path is stored before extraction, so the finally block can remove the
                // directory even when extraction or reading throws.
                directory = DirectoryHelper.GetUniqueDirectoryPathInTempDirectory();
                DirectoryHelper.CreateDirectoryIfNotExist(directory, false);

                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(filePath))
                {
                    // Files with the same name are replaced without prompting or error.
                    zip.ExtractAll(directory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }

                // The config is read here, before the finally block deletes the extracted files.
                return ReadQCReportConfig(directory, true, false);
            }
            catch (Exception ex)
            {
                return new ReadQCReportConfigResult { ErrorMsg = ex.Message };
            }
            finally
            {
                // directory is still null when the path checks fail, so there is nothing to
                // delete. Otherwise the whole tree is removed.
                if (!directory.IsNullOrEmpty(false) && Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        /// <summary>
        /// JSON input for GenerateQCReport. format is nullable so an absent format can be told
        /// apart from Xml (0).
        /// </summary>
        public class GenerateQCReportParam
        {
            public enum ReportFormat
            {
                Xml = 0,
                Json,
                Pdf,
                Custom
            }

            /// <summary>
            /// An absent projectID deserializes as 0, which passes the negative-ID check below.
            /// </summary>
            public int projectID { get; set; }
            public ReportFormat? format { get; set; }
            public IrisUser user { get; set; }
            public string outputPath { get; set; }

            public static GenerateQCReportParam Deserialize(string str)
            {
                try
                {
                    return JsonConvert.DeserializeObject< GenerateQCReportParam>(str);
                }
                catch (Exception) { }

                return null;
            }
        }

        public class GenerateQCReportResult
        {
            public bool Success { get; set; }
            public List<string> ErrorMsgs = new List<string>();

            public CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Result.ReportFile ReportFile { get; set; }
        }

        public static GenerateQCReportResult GenerateQCReport(string paramInJsonString)
        {
            GenerateQCReportResult rs = new GenerateQCReportResult();

            GenerateQCReportParam param = null;
            try
            {
                param = GenerateQCReportParam.Deserialize(paramInJsonString);
            }
            catch (Exception) { }

            if (param == null)
            {
                rs.ErrorMsgs.Add("Cannot deserialize param json string");
                return rs;
            }

            // Only negative IDs are rejected here. The message refers to an asset package ID.
            if (param.projectID<0)
            {
                rs.ErrorMsgs.Add("Please specify valid asset package ID");
                return rs;
            }
            if (param.format == null)
            {
                rs.ErrorMsgs.Add("Please specify report format");
                return rs;
            }
            if (param.outputPath.IsNullOrEmpty(true))
            {
                rs.ErrorMsgs.Add("Please specify report output path");
                return rs;
            }
            try
            {
                // Credentials come from the process-wide ConnectionManager instance. Null means no
                // connection details are available.
                var cred = Singleton<ConnectionManager>.Instance.credentials;
                if (cred == null)
                {
                    rs.ErrorMsgs.Add("Could not get database credentials");
                    return rs;
                }
                // A new database object is created for each call from the host, port, user and
                // password.
                var db = new cPostGresDatabase(cred.Host, cred.Port.ToString(), cred.UserName, cred.Password, false, false);

                var iqcConfigFile = CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager.LoadQCReportConfig(db);
                QCReportConfig.ReportEntry qcReportEntry = null;
                // Custom matches no case, so it leaves qcReportEntry null and ends in "Could not
                // get qc report config". For each format, the first entry with the matching flag
                // is taken.
                switch (param.format)
                {
                    case GenerateQCReportParam.ReportFormat.Xml:
                        qcReportEntry = iqcConfigFile.ReportEntries.FirstOrDefault(re => re.IsIrisXML);
                        break;
                    case GenerateQCReportParam.ReportFormat.Json:
                        qcReportEntry = iqcConfigFile.ReportEntries.FirstOrDefault(re => re.IsIrisJSON);
                        break;
                    case GenerateQCReportParam.ReportFormat.Pdf:
                        qcReportEntry = iqcConfigFile.ReportEntries.FirstOrDefault(re => re.IsPDF);
                        break;
                }
                if (qcReportEntry == null)
                {
                    rs.ErrorMsgs.Add("Could not get qc report config");
                    return rs;
                }

                var report = CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager.GenerateReportForProject(db, param.projectID, param.user, iqcConfigFile, qcReportEntry);
                if (!report.Success)
                {
                    // On failure only the generator's message is kept and Success stays false.
                    rs.ErrorMsgs.Add(report.ErrorMsg);
                }
                else
                {
                    var rf = new CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Result.ReportFile();
                    // The file name is the entry's default name with macros expanded against the
                    // report data, followed by the entry's extension.
                    rf.Name = CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager.ProcessMacros(qcReportEntry.ReportDefaultFileName, report.Data) + qcReportEntry.Extension;

                    // The output is taken from the generated report whose entry is the selected
                    // one. Binary content is used when present, otherwise the text is encoded as
                    // UTF-8.
                    var d = report.Reports.FirstOrDefault(r => r.ReportEntry == qcReportEntry);
                    if (d.Binary != null)
                    {
                        rf.Content = d.Binary;
                    }
                    else
                    {
                        rf.Content = Encoding.UTF8.GetBytes(d.Text);
                    }

                    rs.ReportFile = rf;

                    // The parent directory is created first. WriteAllBytes then replaces any
                    // existing file at outputPath.
                    DirectoryHelper.CreateDirectoryIfNotExist(Path.GetDirectoryName(param.outputPath), false);
                    File.WriteAllBytes(param.outputPath, rf.Content);

                    // The bytes are dropped after writing, so the result carries only the file
                    // name and the report itself lives at outputPath.
                    rs.ReportFile.Content = null;

                    rs.Success = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from writing the file, adds its message and leaves
                // Success false.
                rs.ErrorMsgs.Add(ex.Message);
            }

            return rs;
        }
    }
}
