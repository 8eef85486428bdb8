/*
 * Imports quality-control reports from several outside formats into the video player and the
 * current annotation project, and parses them for database import. OpenReportFile chooses an
 * importer and licence check for the report type and parses the first usable file. When a video is
 * loaded, it turns the report's annotations into sorted timeline markers and then passes the same
 * data to ImportDataToProject, which needs a logged-in session with an open project.
 * ParseReportFile parses a single file without using the player's loaded state, and
 * ImportQcReportToProject writes that parse into the database for a project and user. Each path
 * reports back through a small result object carrying a handling decision or success flag plus
 * error messages. The player and project managers are shared singletons, and OpenReportFile holds
 * the player's isBusy flag for as long as it runs.
 */
using static CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager;
using IXVELIO;
using IXVELIO.Video;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using static CommonControls.Code.MainPlayer.AnnotationProject.AnnotationProjectManager;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Controls.MainPlayer.AnnotationProject;
using CommonControls.Controls.MainPlayer.Timeline;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Controls.MainPlayer.OpenAsset.EditableAssetTracks;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.resources;
using System.ComponentModel;

using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using static CommonControls.Controls.MainPlayer.OpenAsset.EditableAssetTracks.EditableAssetTracks;

using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.QCReportAnnotation;
using static CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using Newtonsoft.Json;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using CommonClass.Applications;
using static CommonControls.Code.MainPlayer.Data.Annotations;

namespace CommonControls.Code.MainPlayer.ReportManager
{
    // Inside the namespace so that Annotations names the player's class, not the CommonControls.Annotations namespace.
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;

    /// <summary>
    /// Every import entry point here is static, so callers use them without an instance. The class
    /// itself only adds a property-change event with its raiser.
    /// </summary>
    public class ReportManager : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The field: target puts NonSerialized on the event's backing field. Formatters that
        /// honour it leave subscribers out when an instance is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Brings both instant-messaging panels into view through the shared docking manager. It
        /// does no importing itself and is left for callers to invoke once an import is done.
        /// </summary>
        public static void ShowPanelsAfterImportingReport()
        {
            MainDockingManager _DockingManager = MainDockingManager.Instance();
            _DockingManager.ShowPanel(AppDockPanel.PanelID.GeneralInstantMessaging);
            _DockingManager.ShowPanel(AppDockPanel.PanelID.InstantMessaging);
        }

        /// <summary>
        /// Outcome of an open or import attempt. HandleInterceptResult carries the HANDLED, SKIP or
        /// QUIT decision reached by the methods below, while ErrType and ErrMsgs explain a stop.
        /// Change notifications go through the base class's OnPropertyChanged.
        /// </summary>
        public class OpenReportResult : IXVELIO.Object.ObjectWithApplyDefaultValue
        {

            private EditableAssetTracks.AddFileHandleInterceptResult _HandleInterceptResult;

            public EditableAssetTracks.AddFileHandleInterceptResult HandleInterceptResult
            {
                get { return _HandleInterceptResult; }
                set
                {
                    // Returning early on an unchanged value means no change notification is raised
                    // for it.
                    if (_HandleInterceptResult == value)
                        return;
                    _HandleInterceptResult = value;
                    OnPropertyChanged("HandleInterceptResult");
                }
            }

            /// <summary>
            /// Of these values, the methods here set only OpenVideoFileFirst and OpenProjectFirst.
            /// Any other outcome keeps whatever value ErrType started with.
            /// </summary>
            public enum ErrorType
            {
                Unknown,
                OpenVideoFileFirst,
                OpenProjectFirst,
                FailedToOpenAssetPackage,
                FailedToOpenVideoFile,
                VideoFileDoesNotExist
            }

            private ErrorType _errType;
            public ErrorType ErrType
            {
                get { return _errType; }
                set
                {
                    if (_errType == value)
                    {
                        return;
                    }
                    _errType = value;
                    OnPropertyChanged("ErrType");
                }
            }

            /// <summary>
            /// Starts as an empty list, so the methods below can Add to it directly. Replacing the
            /// list raises a notification, but adding to it does not.
            /// </summary>
            private List<string> _ErrMsgs = new List<string>();
            public List<string> ErrMsgs
            {
                get
                {
                    return _ErrMsgs;
                }
                set
                {
                    // Object.Equals on two lists falls back to reference comparison, so assigning
                    // a different list with identical contents still raises the notification.
                    if (Object.Equals(_ErrMsgs, value))
                        return;

                    _ErrMsgs = value;
                    OnPropertyChanged("ErrMsgs");
                }
            }


        }

        /// <summary>
        /// Hands already parsed report data to the current annotation project. Without a logged-in
        /// session or without an open project it returns QUIT with the prompt text in ErrMsgs. Only
        /// the logged-in-but-no-project case sets OpenProjectFirst and, in GUI mode, shows a
        /// message box. On success the data goes to the player's annotations and the result is
        /// HANDLED.
        /// </summary>
        public static ReportManager.OpenReportResult ImportDataToProject(Import3rdPartyReportHelper.ImportDatas data)
        {
            ReportManager.OpenReportResult openReportResult = new ReportManager.OpenReportResult();
            AXPlayerController pMgr = AXPlayerController.Instance();
            AnnotationProjectManager apMgr = AnnotationProjectManager.Instance;
            // Quamero is the fallback title for any report type not matched below.
            string titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Quamero;
            if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.QUAMERO)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Quamero;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.OBRERO_PULSAR)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Obrero;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.BATON)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Baton;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.AURORA)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Aurora;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.QSCAN)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_QScan;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.TELESTREAM_CLOUD)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_TelestreamCloud;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.IRIS_JSON)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_IrisJson;
            }
            else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.IRIS_XML)
            {
                titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_IrisXml;
            }
            // When the session is not logged in, the else branch returns QUIT quietly: no message
            // box is shown and ErrType is left as it was.
            if (apMgr.IsLogin)
            {
                if (apMgr.projectManager.currentProject == null)
                {
                    if (Data.AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(pMgr.mainWindowAsOwner, Strings.ImportQCReportToProject_PleaseOpenAProjectToImport_MessageBoxContent, titlePrefix, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    openReportResult.ErrType = ReportManager.OpenReportResult.ErrorType.OpenProjectFirst;
                    openReportResult.ErrMsgs.Add(Strings.ImportQCReportToProject_PleaseOpenAProjectToImport_MessageBoxContent);
                    openReportResult.HandleInterceptResult = AddFileHandleInterceptResult.QUIT;
                    return openReportResult;
                }
            }
            else
            {
                openReportResult.ErrMsgs.Add(Strings.ImportQCReportToProject_PleaseOpenAProjectToImport_MessageBoxContent);
                openReportResult.HandleInterceptResult = AddFileHandleInterceptResult.QUIT;
                return openReportResult;
            }
            // Dispatcher.Invoke runs the import on the application's UI thread and blocks this
            // caller until it finishes. A worker thread can therefore call this method and still
            // get its result only after the annotations are updated.
            Application.Current.Dispatcher.Invoke(() =>
            {
                pMgr.annotations.ImportQCReportData(data);
            });
            openReportResult.HandleInterceptResult = AddFileHandleInterceptResult.HANDLED;
            return openReportResult;
        }

        /// <summary>
        /// Opens candidate report files of one type and checks the licence for that type first. It
        /// parses the first file that exists and yields data, and adds the report's markers to the
        /// player's QC report manager when a video is loaded. It then returns ImportDataToProject's
        /// result. With no video loaded it stops with QUIT and OpenVideoFileFirst, and a failed
        /// licence check or no usable file gives SKIP.
        /// </summary>
        public static ReportManager.OpenReportResult OpenReportFile(ImportDatas.ReportType type, List<ImportReportParam> files, bool promptImported = false, AssetPackage assetPackage = null)
        {
            ReportManager.OpenReportResult openReportResult = new ReportManager.OpenReportResult();
            AXPlayerController pMgr = Data.AXPlayerController.Instance();
            // isBusy stays true through the early returns as well, and the finally block clears it
            // on every exit path, exceptions included.
            pMgr.isBusy = true;
            try
            {
                LicenseFlag? licenseFlag = null;
                // This generic importer is used only when the type matches none of the branches
                // below. In that case no licence flag is set and the default Quamero wording is
                // kept.
                Func<Import3rdPartyReportHelper.ImportReportParam, Import3rdPartyReportHelper.ImportDatas> _import = (ImportReportParam _param) =>
                {
                    return Import3rdPartyReportHelper.Import(_param);
                };
                string titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Quamero;
                string importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Quamero;
                // Each branch sets the licence flag, the type-specific importer and the wording
                // together. The two IRIS types leave licenseFlag null, so they pass without a
                // licence check.
                if (type == ImportDatas.ReportType.QUAMERO)
                {
                    licenseFlag = LicenseFlag.QUAMERO; _import = Import3rdPartyReportHelper.Import_Quamero;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Quamero;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Quamero;
                }
                else if (type == ImportDatas.ReportType.OBRERO_PULSAR)
                {
                    licenseFlag = LicenseFlag.VENERAPULSAR; _import = Import3rdPartyReportHelper.Import_Obrero;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Obrero;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Obrero;
                }
                else if (type == ImportDatas.ReportType.BATON)
                {
                    licenseFlag = LicenseFlag.BATON; _import = Import3rdPartyReportHelper.Import_Baton;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Baton;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Baton;
                }
                else if (type == ImportDatas.ReportType.AURORA)
                {
                    licenseFlag = LicenseFlag.AURORA; _import = Import3rdPartyReportHelper.Import_Aurora;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_Aurora;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Aurora;
                }
                else if (type == ImportDatas.ReportType.QSCAN)
                {
                    licenseFlag = LicenseFlag.QSCAN; _import = Import3rdPartyReportHelper.Import_QScan;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_QScan;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_QScan;
                }
                else if (type == ImportDatas.ReportType.TELESTREAM_CLOUD)
                {
                    licenseFlag = LicenseFlag.TELESTREAM; _import = Import3rdPartyReportHelper.Import_TelestreamCloud;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_TelestreamCloud;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_TelestreamCloud;
                }
                else if (type == ImportDatas.ReportType.IRIS_JSON)
                {
                    _import = Import3rdPartyReportHelper.Import_IrisJson;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_IrisJson;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_IrisJson;
                }
                else if (type == ImportDatas.ReportType.IRIS_XML)
                {
                    _import = Import3rdPartyReportHelper.Import_IrisXml;
                    titlePrefix = Strings.ImportQCReportToProject_MessageBoxTitle_IrisXml;
                    importedSuccess = Strings.ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_IrisXml;
                }

                // A missing licence is not treated as an error: the result is SKIP with no message
                // and no error type.
                if (licenseFlag != null)
                {
                    if (!LicenseMgr.instance.HasFlag(licenseFlag.Value))
                    {
                        openReportResult.HandleInterceptResult = AddFileHandleInterceptResult.SKIP;
                        return openReportResult;
                    }
                }
                Import3rdPartyReportHelper.ImportDatas data = null;
                string path = null;
                // Candidates are tried in list order, and paths that do not exist are passed over.
                // The first non-null importer result wins, so later files are never parsed. For
                // example, with files [a missing, b unparseable, c valid, d valid], data and path
                // both come from c.
                foreach (ImportReportParam param in files)
                {
                    if (!File.Exists(param.path))
                        continue;
                    var _datas = _import(param);
                    if (_datas != null)
                    {
                        path = param.path;
                        data = _datas;
                        break;
                    }
                }
                // An empty list, files that are all missing, or files the importer rejects all end
                // here with SKIP.
                if (data == null)
                {
                    openReportResult.HandleInterceptResult = AddFileHandleInterceptResult.SKIP;
                    return openReportResult;
                }
                // Markers are built only while a video is loaded, since their timecodes are
                // converted with the player's current FrameRate.
                if (pMgr.isLoaded)
                {
                    #region Import QC LOG XML annotation data
                    var qcReportData = Annotations.PrepareListsForQCImport(data, false, false);
                    // If PrepareListsForQCImport returns null, no report is added to the manager,
                    // but the method still goes on to ImportDataToProject below.
                    if (qcReportData != null)
                    {
                        var reportData = new ReportData() { FilePath = path, Type = type };

                        if (!qcReportData.listQCAnnotations.IsNullOrEmpty())
                        {
                            foreach (var _qcAnnotation in qcReportData.listQCAnnotations)
                            {
                                // Annotations without a frameNumber are left off the timeline even
                                // when they carry a timecode.
                                var _annotation = _qcAnnotation.annotation;
                                if (_annotation.frameNumber != null)
                                {
                                    var _f = _annotation.frameNumber.Value;
                                    // A timecode that converts successfully takes precedence over
                                    // the stored frame number; if conversion returns null, the
                                    // stored number is kept. For example, frameNumber 100 with a
                                    // timecode that converts to 120 at the current FrameRate gives
                                    // Start = 120.
                                    if (!String.IsNullOrEmpty(_annotation.timecode))
                                    {
                                        var _f_from_tc = VideoHelper.GetFrameFromTimecode(_annotation.timecode, pMgr.FrameRate);
                                        if (_f_from_tc != null)
                                            _f = _f_from_tc.Value;
                                    }
                                    // The end frame follows the same rule. It stays null when
                                    // there is no frameNumber_end and no convertible timecode_end.
                                    long? _f_end = _annotation.frameNumber_end;
                                    if (!String.IsNullOrEmpty(_annotation.timecode_end))
                                    {
                                        var _f_end_from_tc = VideoHelper.GetFrameFromTimecode(_annotation.timecode_end, pMgr.FrameRate);
                                        if (_f_end_from_tc != null)
                                            _f_end = _f_end_from_tc.Value;
                                    }
                                    // ExtData holds the whole QC annotation alongside the marker's
                                    // frame range.
                                    reportData.TimelineMarkers.Add(new TimelineMarker()
                                    {
                                        Start = _f,
                                        End = _f_end,
                                        ExtData = _qcAnnotation
                                    });
                                }
                            }
                        }
                        // Sorting by Start and then End puts markers in timeline order whatever
                        // the report's own order. For example, (50,60), (10,20), (50,55) become
                        // (10,20), (50,55), (50,60). The sorted sequence replaces the collection
                        // rather than reordering it in place.
                        reportData.TimelineMarkers = reportData.TimelineMarkers.OrderBy((TimelineMarker tm) => { return tm.Start; }).ThenBy((TimelineMarker tm) => { return tm.End; }).ToObservableCollection();

                        // The report is added here, before the project import below, so with a
                        // loaded video the same data reaches both the player's report list and the
                        // project.
                        pMgr.qcReportManager.AddReport(reportData);
                    }
                    #endregion
                }
                else
                {
                    // This title comes from the parsed data's reportType rather than the type
                    // argument, and only the message box below uses it.
                    string titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_Quamero;
                    if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.QUAMERO)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_Quamero;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.OBRERO_PULSAR)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_Obrero;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.BATON)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_Baton;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.AURORA)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_Aurora;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.QSCAN)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_QScan;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.TELESTREAM_CLOUD)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_TelestreamCloud;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.IRIS_JSON)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_IrisJson;
                    }
                    else if (data.reportType == Import3rdPartyReportHelper.ImportDatas.ReportType.IRIS_XML)
                    {
                        titlePrefix1 = Strings.ImportQCReportToProject_MessageBoxTitle_IrisXml;
                    }
                    // The prompt appears only in GUI mode, but the same text always goes into
                    // ErrMsgs, so callers without a window still learn why the import stopped.
                    if (Data.AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(pMgr.mainWindowAsOwner, Strings.ImportQCReportToProject_PleaseOpenFileFirst_MessageBoxContent, titlePrefix1, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }

                    openReportResult.ErrMsgs.Add(Strings.ImportQCReportToProject_PleaseOpenFileFirst_MessageBoxContent);
                    openReportResult.ErrType = ReportManager.OpenReportResult.ErrorType.OpenVideoFileFirst;
                    openReportResult.HandleInterceptResult = AddFileHandleInterceptResult.QUIT;
                    return openReportResult;
                }
                // Reached only with a loaded video. The project-level result, including its QUIT
                // cases, becomes this method's result even though markers may already have been
                // added above.
                return ImportDataToProject(data);
            }
            finally
            {
                pMgr.isBusy = false;
            }
        }

        /// <summary>
        /// Input for ParseReportFile, which can also be built from JSON through Deserialize.
        /// </summary>
        public class ParseReportParam
        {
            public string filePath { get; set; }
            public AnnotationTimeReference annotationPositionReference { get; set; }

            /// <summary>
            /// Any JSON error yields null rather than an exception. ParseReportFile reports a null
            /// parameter as NO_VALID_PARAMS, so the two calls can be chained directly.
            /// </summary>
            public static ReportManager.ParseReportParam Deserialize(string str)
            {
                try
                {
                    var param = JsonConvert.DeserializeObject<ReportManager.ParseReportParam>(str);
                    return param;
                }
                catch (Exception) { }
                return null;
            }
        }

        /// <summary>
        /// On success, Data holds the prepared QC lists, and qcResult and
        /// dataDetectionListJsonString carry the importer's extra values when present. ErrorCode
        /// means something only when Success is false, because its default is the first value,
        /// NO_VALID_PARAMS.
        /// </summary>
        public class ParseReportResult
        {
            public bool Success { get; set; }
            public enum eErrorCode
            {
                NO_VALID_PARAMS,
                REPORT_FILE_NOT_EXISTS,
                REPORT_FILE_IS_NOT_VALID,
                MISSING_TARGET_FILE_FRAME_RATE
            }
            public eErrorCode ErrorCode { get; set; }
            public List<string> ErrorMsgs { get; set; }
            public QCReportData Data { get; set; }

            /// <summary>
            /// Creating the list here lets callers read ErrorMsgs and add to it without null
            /// checks.
            /// </summary>
            public ParseReportResult()
            {
                ErrorMsgs = new List<string>();
            }

            public string qcResult { get; set; }
            public string dataDetectionListJsonString { get; set; }
        }

        /// <summary>
        /// Parses one report file with the generic importer, given only the path and no report
        /// type. The checks run in order: a null parameter, then a missing file, then an importer
        /// result of null, each ending with its own error code and message.
        /// </summary>
        public static ParseReportResult ParseReportFile(ParseReportParam param, bool LicenseCheck = true, bool fromAPIRequest = false)
        {
            ParseReportResult ret = new ParseReportResult();
            if (param == null)
            {
                ret.ErrorCode = ParseReportResult.eErrorCode.NO_VALID_PARAMS;
                ret.ErrorMsgs.Add("Param is not valid");
                return ret;
            }
            // File.Exists returns false for a null or empty path, so a parameter without filePath
            // also ends as REPORT_FILE_NOT_EXISTS.
            if (!File.Exists(param.filePath))
            {
                ret.ErrorCode = ParseReportResult.eErrorCode.REPORT_FILE_NOT_EXISTS;
                ret.ErrorMsgs.Add("Report file does not exist");
                return ret;
            }
            ImportDatas data = Import3rdPartyReportHelper.Import(new ImportReportParam() { path = param.filePath }, false);
            if (data != null)
            {
                if (data.qcResult != null)
                {
                    ret.qcResult = data.qcResult;

                }
                if (data.dataDetectionListJsonString != null)
                {
                    ret.dataDetectionListJsonString = data.dataDetectionListJsonString;
                }
                // Success is set even if PrepareListsForQCImport returns null, so callers must
                // allow for a null Data after a successful parse.
                var qcReportData = Annotations.PrepareListsForQCImport(data, fromAPIRequest, true);
                ret.Data = qcReportData;
                ret.Success = true;
                return ret;
            }
            ret.ErrorCode = ParseReportResult.eErrorCode.REPORT_FILE_IS_NOT_VALID;
            ret.ErrorMsgs.Add("No valid report file found");
            return ret;

        }
        /// <summary>
        /// Success becomes true only when the annotation insert succeeds. Even then, ErrorMsgs may
        /// still hold messages from the earlier database steps.
        /// </summary>
        public class ImportQcReportToProjectResult
        {
            public bool Success { get; set; } = false;
            public List<string> ErrorMsgs { get; set; } = new List<string>();

        }
        /// <summary>
        /// Parses a report file and writes its parts into the database for projectID on behalf of
        /// userID, in order: the QC result, then the data detection list, then the annotations.
        /// Each write is tried on its own. A failure adds a message and the next write still runs,
        /// so an import can be left partly stored.
        /// </summary>
        public static ImportQcReportToProjectResult ImportQcReportToProject(cPostGresDatabase db, string filePath, int projectID, int userID)
        {
            var ret = new ImportQcReportToProjectResult();
            ParseReportResult parsedReport = ParseReportFile(new ParseReportParam() { filePath = filePath }, fromAPIRequest: true);
            if (parsedReport == null)
            {
                ret.ErrorMsgs.Add("Failed to parse qc report file.");
                return ret;
            }
            // Parse errors are copied through unchanged; a generic message is used only when the
            // parse left none of its own.
            if (!parsedReport.Success)
            {
                if (parsedReport.ErrorMsgs.IsNullOrEmpty())
                {
                    ret.ErrorMsgs.Add("Failed to parse qc report file.");
                }
                else
                {
                    ret.ErrorMsgs.AddRange(parsedReport.ErrorMsgs);
                }
                return ret;
            }
            if (parsedReport.qcResult != null)
            {
                try
                {
                    db.Projects_SaveQCResult(projectID, parsedReport.qcResult);
                }
                catch (Exception) { ret.ErrorMsgs.Add("Failed to save qc result to database."); }
            }
            if (parsedReport.dataDetectionListJsonString != null)
            {
                try
                {
                    db.Projects_UpdateDataDetectionsList(projectID, parsedReport.dataDetectionListJsonString);
                }
                catch (Exception) { ret.ErrorMsgs.Add("Failed to save data detection list to database."); }
            }
            // With no prepared data, Success stays false even if the QC result or detection list
            // above were saved.
            if (parsedReport.Data != null)
            {
                try
                {
                    db.annotations_InsertAnnotationFromQCReport(parsedReport.Data.listQCAnnotations, parsedReport.Data.generalMessages, projectID, userID, 1, false);
                    ret.Success = true;
                }
                catch (Exception) { ret.ErrorMsgs.Add("Failed to import qc report file to database."); }
            }
            return ret;
        }
    }
}
