/*
 * Serves QC report generation through the annotation project's QC report manager, which is reached
 * via the shared WampHostManager. PrepareGenerateQCReportEntries maps configured report entries
 * into Data.ReportEntry objects. GenerateQCReport checks its inputs and builds the report data. It
 * strips file paths in that data for the web client, then renders the chosen entry's report.
 * Unless the entry outputs into a copied directory, it returns the report's file name and bytes.
 * Failures come back as GenerateQCReport_Result error codes and messages rather than thrown
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.WebSocket.Project.QCReport
{
    public class QCReportManager
    {
        /// <summary>
        /// Host used on every call to reach annotationProjectManager and StripPathsForIAWebClient;
        /// neither is cached here.
        /// </summary>
        private WampHostManager wampHostManager;

        #region Static Methods
        public static List<Data.ReportEntry> PrepareGenerateQCReportEntries(List<CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager.QCReportConfig.ReportEntry> entries)
        {
            // Input that IsNullOrEmpty reports as empty yields null, not an empty list, so callers
            // must check for null.
            if (entries.IsNullOrEmpty()) { return null; }

            // Creates one new entry per input, in input order, copying only uuid, ReportName and
            // Extension.
            return entries.Select(entry => new Data.ReportEntry()
            {
                uuid = entry.uuid,
                ReportName = entry.ReportName,
                Extension = entry.Extension
            }).ToList();
        }
        #endregion

        //===========================================================================================================
        #region Public Methods
        public QCReportManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;


        }

        /// <summary>
        /// Checks run in this order: params, open project, entry lookup, readiness. Each failing
        /// check returns early with its own code. The managers are read before the try block, so
        /// failures there reach the caller directly.
        /// </summary>
        public GenerateQCReport_Result GenerateQCReport(GenerateQCReport_Param param)
        {
            var rs = new GenerateQCReport_Result();
            var annotationProjectManager = wampHostManager.annotationProjectManager;
            var qcReportManager = annotationProjectManager.qcReportManager;

            try
            {
                if (param == null)
                {
                    rs.ErrorCode = GenerateQCReport_Result.eErrorCode.InvalidParams;
                    rs.ErrMsg = "Please provide valid params.";
                    return rs;
                }

                var reportEntryUUID = param.reportEntryUUID;
                var ignoreDataWhichIsNotReady = param.ignoreDataWhichIsNotReady;

                if (annotationProjectManager.projectManager.currentProject == null)
                {
                    rs.ErrorCode = GenerateQCReport_Result.eErrorCode.NoOpenedProject;
                    rs.ErrMsg = "Please open project first.";
                    return rs;
                }

                // The match is by string equality on uuid, and the first match wins if uuids
                // repeat. A null reportEntryUUID only matches an entry whose uuid is null.
                var reportEntry = qcReportManager.currentQCReportConfig.ReportEntries.FirstOrDefault(re => re.uuid == reportEntryUUID);
                if (reportEntry == null)
                {
                    rs.ErrorCode = GenerateQCReport_Result.eErrorCode.ReportEntryNotFoundByUUID;
                    rs.ErrMsg = "Could not find report entry with the uuid.";
                    return rs;
                }

                // While any data is unready, a null flag is refused so the caller must choose true
                // or false explicitly.
                if (!qcReportManager.AllDataIsReady && !ignoreDataWhichIsNotReady.HasValue)
                {
                    rs.ErrorCode = GenerateQCReport_Result.eErrorCode.ConfirmRequireWhenAllDataIsNotReady;
                    rs.ErrMsg = "Some data is not ready yet.";
                    return rs;
                }
                // Forcing false here also guarantees a value, so the .Value reads below cannot
                // throw. For example, ready data with null becomes false, and unready data with
                // true stays true.
                if (qcReportManager.AllDataIsReady)
                {
                    ignoreDataWhichIsNotReady = false;
                }

                // The same customSettings object is passed to both data generation and report
                // rendering.
                var generateDataResult = qcReportManager.GenerateReportData(ignoreDataWhichIsNotReady.Value,param.customSettings);
                if (!generateDataResult.Success)
                {
                    rs.ErrorCode = GenerateQCReport_Result.eErrorCode.GeneratingError;
                    rs.ErrMsg = generateDataResult.ErrorMsg;
                    return rs;
                }

                #region Always replace the full path with file path for the web client
                // Filenames are rewritten in place before GenerateReport runs. The rendered report
                // therefore sees the stripped names too, not only the data returned to the client.
                // Each list is skipped when its info object is null or the list is empty.
                if (generateDataResult.Data != null)
                {
                    if (generateDataResult.Data.VideoInfo != null && !generateDataResult.Data.VideoInfo.Videos.IsNullOrEmpty())
                    {
                        generateDataResult.Data.VideoInfo.Videos.ForEach(a => a.filename = wampHostManager.StripPathsForIAWebClient(a.filename));
                    }
                    if (generateDataResult.Data.AudioInfo != null && !generateDataResult.Data.AudioInfo.Audios.IsNullOrEmpty())
                    {
                        generateDataResult.Data.AudioInfo.Audios.ForEach(a => a.filename = wampHostManager.StripPathsForIAWebClient(a.filename));
                    }
                    if (generateDataResult.Data.CaptionsInfo != null && !generateDataResult.Data.CaptionsInfo.Captions.IsNullOrEmpty())
                    {
                        generateDataResult.Data.CaptionsInfo.Captions.ForEach(a => a.filename = wampHostManager.StripPathsForIAWebClient(a.filename));
                    }
                    if (generateDataResult.Data.SubtitlesInfo != null && !generateDataResult.Data.SubtitlesInfo.Subtitles.IsNullOrEmpty())
                    {
                        generateDataResult.Data.SubtitlesInfo.Subtitles.ForEach(a => a.filename = wampHostManager.StripPathsForIAWebClient(a.filename));
                    }
                    if (generateDataResult.Data.TimecodeInfo != null && !generateDataResult.Data.TimecodeInfo.TimecodeTracks.IsNullOrEmpty())
                    {
                        generateDataResult.Data.TimecodeInfo.TimecodeTracks.ForEach(a => a.filename = wampHostManager.StripPathsForIAWebClient(a.filename));
                    }
                }
                #endregion Always replace the full path with file path for the web client

                var generateReportResult = qcReportManager.GenerateReport(reportEntry, ignoreDataWhichIsNotReady.Value, generateDataResult.Data,param.customSettings);
                if (!generateReportResult.Success)
                {
                    rs.ErrorCode = GenerateQCReport_Result.eErrorCode.GeneratingError;
                    rs.ErrMsg = generateReportResult.ErrorMsg;
                    return rs;
                }

                // For entries that output with a copied directory, Report stays null even though
                // Success becomes true.
                if (!reportEntry.IsOutputWithCopiedDirectory)
                {
                    var reportFile = new GenerateQCReport_Result.ReportFile();
                    // The entry's default file name has its macros expanded against the rendered
                    // report data, then Extension is appended with no separator. For example, "QC"
                    // and ".txt" give "QC.txt", so Extension must carry any dot.
                    reportFile.Name = CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager.ProcessMacros(reportEntry.ReportDefaultFileName, generateReportResult.Data);
                    reportFile.Name = reportFile.Name + reportEntry.Extension;

                    // Picks the first rendered report whose ReportEntry compares equal to the
                    // entry found above.
                    var reportData = generateReportResult.Reports.FirstOrDefault(r => r.ReportEntry == reportEntry);
                    // Binary output is returned unchanged. Otherwise Text becomes UTF-8 bytes,
                    // which GetBytes writes without a byte-order mark.
                    if (reportData.Binary != null) { reportFile.Content = reportData.Binary; }
                    else { reportFile.Content = Encoding.UTF8.GetBytes(reportData.Text); }
                    rs.Report = reportFile;
                }

                rs.Success = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept; Success stays false and ErrorCode stays Unknown.
                rs.ErrMsg = ex.Message;
            }

            return rs;
        }
        #endregion

        //===========================================================================================================
        #region Private Methods
        #endregion

        //===========================================================================================================
        #region Child Classes
        public class GenerateQCReport_Result
        {
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public string ErrMsg { get; set; }

            public ReportFile Report { get; set; }

            /// <summary>
            /// Unknown is the first member, so it is the enum's zero value and the default
            /// ErrorCode of a new result.
            /// </summary>
            public enum eErrorCode
            {
                Unknown,
                InvalidParams,
                NoOpenedProject,
                ReportEntryNotFoundByUUID,
                ConfirmRequireWhenAllDataIsNotReady,
                GeneratingError
            }

            /// <summary>
            /// File returned to the caller: the macro-expanded name plus extension, and the report
            /// bytes.
            /// </summary>
            public class ReportFile
            {
                public string Name { get; set; }
                public byte[] Content { get; set; }
            }
        }

        public class GenerateQCReport_Param
        {

            public string reportEntryUUID;
            public bool? ignoreDataWhichIsNotReady;
            /// <summary>
            /// Passed unchanged to both GenerateReportData and GenerateReport.
            /// </summary>
            public CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager.GenerateQCReport_CustomSettings customSettings;
        }
        #endregion

    }

}
