/*
 * Entry points that parse QC report files, validate a zipped QC report configuration and generate
 * a QC report for a project. Each entry point takes a JSON string or a file path and returns a
 * result object instead of throwing, with Success left false and a message added on any failure.
 * ParseReportFiles passes each requested file to ReportManager.ParseReportFile and flattens the
 * parsed annotations into plain data keyed by the item's position. GenerateQCReport reads database
 * credentials from the ConnectionManager singleton, loads the report configuration, picks the
 * entry matching the requested format and writes the generated report to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ReportManager;
using Ionic.Zip;
using IrisWebServerLibrary.Database;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.IO;
using System.IO;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonQCReportManager = CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager;

namespace IrisWebServerFromDotNetUtil.Code.QCReport
{
    public class QCReportManager
    {
        /// <summary>
        /// JSON input for ParseReportFiles; each list element describes one report file to parse.
        /// </summary>
        public class ParseReportsParam
        {
            public List<ReportManager.ParseReportParam> fileParseParams { get; set; }

            /// <summary>
            /// Returns null instead of throwing when the JSON cannot be deserialized, which
            /// ParseReportFiles reports as an error.
            /// </summary>
            public static ParseReportsParam Deserialize(string str)
            {
                try
                {
                    return JsonConvert.DeserializeObject<ParseReportsParam>(str);
                }
                catch (Exception e)
                {
                }

                return null;
            }
        }

        public class ParseReportsResult
        {
            /// <summary>
            /// Pairs an item index with its messages; the list is created empty so messages can be
            /// appended without a null check.
            /// </summary>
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
                /// <summary>
                /// A flattened copy of one QC annotation, holding its start and end positions as
                /// frame number, timecode and time, along with its colour, priority, type,
                /// detections and messages.
                /// </summary>
                public class AnnotationData
                {
                    public long? frameNumber;
                    public string timecode;
                    public string time;
                    public long? frameNumber_end;
                    public string timecode_end;
                    public string time_end;
                    public string colour;
                    public int priority;
                    public Annotation.ANNOTATION_TYPE type;
                    public Annotation.DataDetection dataDetections;
                    public List<string> messages = new List<string>();
                }

                public string qcResult { get; set; }
                public string dataDetectionListJsonString { get; set; }
                public List<AnnotationData> annotations = new List<AnnotationData>();
                public List<string> generalMessages = new List<string>();
            }

            public bool Success { get; set; }
            public List<ParseError> Errors { get; set; }
            /// <summary>
            /// Keyed by the item's index in fileParseParams, so callers can match each parse back
            /// to its input.
            /// </summary>
            public Dictionary<int, ParsedReportData> Data { get; set; }
            /// <summary>
            /// Top-level failure messages; each per-item message is prefixed with its item index.
            /// </summary>
            public List<string> ErrorMsgs = new List<string>();

            public ParseReportsResult()
            {
                Errors = new List<ParseError>();
                Data = new Dictionary<int, ParsedReportData>();
            }
        }

        /// <summary>
        /// Parses the files in order and stops at the first failing item, returning with Success
        /// false. Items already parsed stay in Data, so a partial result can be returned alongside
        /// the error.
        /// </summary>
        public static ParseReportsResult ParseReportFiles(string paramInJsonString)
        {
            ParseReportsResult ret = new ParseReportsResult();

            ParseReportsParam param = null;
            try
            {
                param = ParseReportsParam.Deserialize(paramInJsonString);
            }
            catch (Exception e) { }

            if (param == null)
            {
                ret.ErrorMsgs.Add("Cannot deserialize param json string");
                return ret;
            }

            List<ReportManager.ParseReportParam> fileParseParamList = param.fileParseParams;

            // A null or empty list is rejected before any parsing is done.
            if (fileParseParamList.IsNullOrEmpty())
            {
                ret.ErrorMsgs.Add("Please provided qc report file parse params");
                return ret;
            }

            for (int i = 0; i < fileParseParamList.Count; ++i)
            {
                // For example, the third item (i = 2) gets the prefix "Item 2 - ".
                string itemErrorMsgPrefix = "Item " + i.ToString() + " - ";

                ReportManager.ParseReportParam currParam = fileParseParamList[i];

                try
                {
                    ReportManager.ParseReportResult currParse = ReportManager.ParseReportFile(currParam, false, true);

                    if (currParse == null)
                    {
                        ret.ErrorMsgs.Add(itemErrorMsgPrefix + "Fail to parse the report");
                        return ret;
                    }

                    if (currParse.Success == false)
                    {
                        // The report's own messages each have a trailing period trimmed and are
                        // combined with ". " into a single line for this item.
                        ret.ErrorMsgs.Add(itemErrorMsgPrefix + currParse.ErrorMsgs.Select(em => em.TrimEnd(".")).sJoin(". ", "", "", ""));
                        return ret;
                    }

                    // A parse counts as usable if it has either annotation data or a QC result;
                    // only when both are missing is it treated as a failure.
                    if (currParse.Data == null && currParse.qcResult == null)
                    {
                        ret.ErrorMsgs.Add(itemErrorMsgPrefix + "Fail to parse the report");
                        return ret;
                    }

                    ParseReportsResult.ParsedReportData parsedReportData = new ParseReportsResult.ParsedReportData();

                    // Only non-null values are copied, so missing parts keep the defaults of the
                    // new ParsedReportData.
                    if (currParse.qcResult != null)
                    {
                        parsedReportData.qcResult = currParse.qcResult;
                    }

                    if (currParse.dataDetectionListJsonString != null)
                    {
                        parsedReportData.dataDetectionListJsonString = currParse.dataDetectionListJsonString;
                    }

                    if (currParse.Data != null)
                    {
                        // Each QC annotation is copied into an AnnotationData, with its messages
                        // taken from annotationMessages rather than from the annotation itself.
                        parsedReportData.annotations = currParse.Data.listQCAnnotations.Select(a => new ParseReportsResult.ParsedReportData.AnnotationData
                        {
                            frameNumber = a.annotation.frameNumber,
                            time = a.annotation.time,
                            timecode = a.annotation.timecode,
                            frameNumber_end = a.annotation.frameNumber_end,
                            time_end = a.annotation.time_end,
                            timecode_end = a.annotation.timecode_end,
                            colour = a.annotation.colour,
                            priority = a.annotation.Priority,
                            type = a.annotation.type,
                            dataDetections = a.annotation.DataDetections,
                            messages = a.annotationMessages
                        }).ToList();

                        parsedReportData.generalMessages = currParse.Data.generalMessages;
                    }

                    // The index i is used as the key so the output lines up with the positions in
                    // the input list.
                    ret.Data[i] = parsedReportData;
                }
                catch (Exception e)
                {
                    ret.ErrorMsgs.Add(itemErrorMsgPrefix + "Fail to parse the report");
                    return ret;
                }
            }

            // Reached only when every item parsed, so Success true means Data has one entry per
            // input item.
            ret.Success = true;
            return ret;
        }

        /// <summary>
        /// Checks a zipped QC report configuration by extracting it into a fresh temporary
        /// directory and reading the configuration from there. Any exception, including the path
        /// checks below, becomes a result whose ErrorMsg holds the exception message; the temporary
        /// directory is removed in the finally block.
        /// </summary>
        public static CommonQCReportManager.ReadQCReportConfigResult ValidateQCReportConfigZipFile(string filePath)
        {
            string tempDir = null;

            try
            {
                if (filePath.IsNullOrEmpty(true))
                {
                    throw new Exception("File path is empty.");
                }

                if (File.Exists(filePath) == false)
                {
                    throw new Exception("File path does not exist.");
                }

                // A unique directory keeps separate calls from extracting into the same place.
                tempDir = DirectoryHelper.GetUniqueDirectoryPathInTempDirectory();
                DirectoryHelper.CreateDirectoryIfNotExist(tempDir, false);

                using (ZipFile z = ZipFile.Read(filePath))
                {
                    // Files already present in the target are overwritten without prompting, so
                    // the extraction never stops on a name clash.
                    z.ExtractAll(tempDir, ExtractExistingFileAction.OverwriteSilently);
                }

                CommonQCReportManager.ReadQCReportConfigResult readQCReportConfigResult = CommonQCReportManager.ReadQCReportConfig(tempDir, true, false);


                return readQCReportConfigResult;
            }
            catch (Exception e)
            {

                // For example, a path that does not exist comes back as a result with ErrorMsg
                // "File path does not exist.".
                return new CommonQCReportManager.ReadQCReportConfigResult
                {
                    ErrorMsg = e.Message
                };
            }
            finally
            {
                // tempDir stays null when the path checks throw before it is created, so it must
                // be checked before deleting.
                if (tempDir.IsNullOrEmpty(false) == false && Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
            }



        }

        /// <summary>
        /// JSON input for GenerateQCReport; format is nullable so that a missing value can be told
        /// apart from the first enum member.
        /// </summary>
        public class GenerateQCReportParam
        {
            public enum ReportFormat
            {
                Xml,
                Json,
                Pdf,
                /// <summary>
                /// Custom has no branch in GenerateQCReport's switch, so requesting it ends with
                /// "Could not get qc report config".
                /// </summary>
                Custom
            }

            public int projectID { get; set; }
            public bool excludeThumbnails { get; set; }
            public ReportFormat? format { get; set; }
            public IrisUser user { get; set; }
            public string outputPath { get; set; }

            public static GenerateQCReportParam Deserialize(string str)
            {
                try
                {
                    return JsonConvert.DeserializeObject<GenerateQCReportParam>(str);
                }
                catch (Exception e)
                {

                }

                return null;
            }
        }

        public class GenerateQCReportResult
        {
            public bool Success { get; set; }
            public List<string> ErrorMsgs = new List<string>();
            public CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Result.ReportFile ReportFile { get; set; }
        }

        /// <summary>
        /// Validates the parameters, opens a database connection, selects the configured report
        /// entry for the format, generates the report, then writes its bytes to outputPath. Each
        /// failure returns early with a single message, and Success is set only after the file has
        /// been written.
        /// </summary>
        public static GenerateQCReportResult GenerateQCReport(string paramInJsonString)
        {
            GenerateQCReportResult ret = new GenerateQCReportResult();

            GenerateQCReportParam param = null;
            try
            {
                param = GenerateQCReportParam.Deserialize(paramInJsonString);
            }
            catch (Exception e) { }

            if (param == null)
            {
                ret.ErrorMsgs.Add("Cannot deserialize param json string");
                return ret;
            }

            // Only negative IDs are rejected; 0 passes this check.
            if (param.projectID < 0)
            {
                ret.ErrorMsgs.Add("Please specify valid asset package ID");
                return ret;
            }

            if (param.format == null)
            {
                ret.ErrorMsgs.Add("Please specify report format");
                return ret;
            }

            if (param.outputPath.IsNullOrEmpty(true))
            {
                ret.ErrorMsgs.Add("Please specify report output path");
                return ret;
            }

            try
            {

                // These are the same singleton credentials that
                // ServerManager.UpdateDatabaseConnectionSettings replaces and saves.
                Credentials credentials = Singleton<ConnectionManager>.Instance.credentials;
                if (credentials == null)
                {
                    ret.ErrorMsgs.Add("Could not get database credentials");
                    return ret;
                }

                cPostGresDatabase dbConnection = new cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);

                CommonQCReportManager.QCReportConfig annotationReportConfig = CommonQCReportManager.LoadQCReportConfig(dbConnection);

                CommonQCReportManager.QCReportConfig.ReportEntry qcReportEntry = null;
                // The first report entry carrying the flag for the requested format is used; for
                // Custom no case matches and the entry stays null.
                switch (param.format)
                {
                    case GenerateQCReportParam.ReportFormat.Xml: qcReportEntry = annotationReportConfig.ReportEntries.FirstOrDefault(re => re.IsIrisXML); break;
                    case GenerateQCReportParam.ReportFormat.Json: qcReportEntry = annotationReportConfig.ReportEntries.FirstOrDefault(re => re.IsIrisJSON); break;
                    case GenerateQCReportParam.ReportFormat.Pdf: qcReportEntry = annotationReportConfig.ReportEntries.FirstOrDefault(re => re.IsPDF); break;
                }

                if (qcReportEntry == null)
                {
                    ret.ErrorMsgs.Add("Could not get qc report config");
                    return ret;
                }

                var reportResult = CommonQCReportManager.GenerateReportForProject(dbConnection, param.projectID, param.user, annotationReportConfig, qcReportEntry, param.excludeThumbnails);
                if (reportResult.Success == false)
                {
                    ret.ErrorMsgs.Add(reportResult.ErrorMsg);
                    return ret;
                }

                CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Result.ReportFile reportFile = new CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Result.ReportFile();
                // The file name is the entry's default file name with its macros filled from the
                // report data, followed by the entry's extension.
                reportFile.Name = CommonQCReportManager.ProcessMacros(qcReportEntry.ReportDefaultFileName, reportResult.Data) + qcReportEntry.Extension;
                CommonQCReportManager.GenerateReportResult.ReportData reportData = reportResult.Reports.FirstOrDefault(r => r.ReportEntry == qcReportEntry);
                // Binary output is used as it is, and text output is encoded as UTF-8 bytes.
                if (reportData.Binary != null)
                {
                    reportFile.Content = reportData.Binary;
                }
                else
                {
                    reportFile.Content = System.Text.Encoding.UTF8.GetBytes(reportData.Text);
                }

                ret.ReportFile = reportFile;

                // The parent directory of outputPath is created first so that WriteAllBytes does
                // not fail on a missing folder.
                DirectoryHelper.CreateDirectoryIfNotExist(Path.GetDirectoryName(param.outputPath), false);

                File.WriteAllBytes(param.outputPath, reportFile.Content);

                // The bytes now live at outputPath, so the returned ReportFile keeps its name but
                // not its content.
                ret.ReportFile.Content = null;

                ret.Success = true;
            }
            catch (Exception e)
            {
                // Any exception from the database, the generation step or the file write becomes a
                // single message, and Success stays false.
                ret.ErrorMsgs.Add(e.Message);
                return ret;
            }

            return ret;
        }
    }
}
