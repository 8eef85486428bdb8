/*
 * Reads quality-control reports from several external analysis tools, in XML or JSON, and turns
 * each one into an ImportDatas. An ImportDatas holds the video path, frame rate, start timecode
 * and notes, plus a list of ImportData findings, each with a level, a description and frame,
 * timecode or time positions. Import tries eight readers in a fixed order and returns the first
 * non-null result; a reader returns null when the file is not its format, and turns exceptions
 * raised while parsing into null. The readers share the extension and size gate, the Level values,
 * ImportData's time normalisation and, in most of them, the rule that a one-sided frame range is
 * mirrored. Some readers put position-less header rows in front of the findings they group, and
 * the two readers with an asset section can build an AssetPackage through PrepareAssetPackage; the
 * caller later calls Close to delete the report file when deleteAfterImport was set.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotation;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using CommonControls.resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.DataTypeHandle;
using IXVELIO.JSON;
using IXVELIO.Util;
using IXVELIO.Video;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class Import3rdPartyReportHelper
    {
        /// <summary>
        /// Severity stored as an int in ImportData.level, where a smaller number marks a more
        /// severe finding: ERROR is 1, WARNING 4 and INFO 10. Readers that copy a numeric priority
        /// straight from the report can put other values into level, so code reading it should not
        /// assume only these three occur.
        /// </summary>
        public enum Level
        {
            ERROR = 1,
            WARNING = 4,
            INFO = 10
        }
        /// <summary>
        /// Level given to a finding whose severity name is not in the reader's lookup table; the
        /// two readers that use a name table both fall back to it.
        /// </summary>
        private const Level DEFAULT_LEVEL = Level.INFO;

        /// <summary>
        /// Extensions of media, caption and image files. A reader refuses a file with one of these
        /// extensions unless the extension is already the reader's own format.
        /// </summary>
        public static readonly List<string> EXCLUDED_EXTENSIONS = new() { ".mxf", ".emxf", ".avi", ".mov", ".dpx", ".tif", ".tiff", ".exr", ".mpg", ".mp4", ".m2t", ".m2ts", ".m2v", ".m2p", ".ts", ".gxf", ".wmv", ".wav", ".wmv", ".wma", ".mp3", ".ac3", ".ec3", ".aac", ".ast", ".csv", ".dfxp", ".itt", ".pac", ".scc", ".smi", ".srt", ".stl", ".ttml", ".890", ".bmp", ".gif", ".jpg", ".png", ".tga", ".ttf", ".vtt", ".webvtt", ".jp2" };

        /// <summary>
        /// Input to Import and to each reader: path is the report file, deleteAfterImport is copied
        /// to ImportDatas.deleteAfterClose on success, and getAssetPackage asks the two asset-aware
        /// readers to build an AssetPackage.
        /// </summary>
        public class ImportReportParam
        {
            public string path { get; set; }
            public bool deleteAfterImport { get; set; }

            public bool getAssetPackage { get; set; }
        }
        /// <summary>
        /// One finding or header row. A position may be given as frame numbers, timecodes or
        /// hh:mm:ss.fff times, and a row with none of these is generic.
        /// </summary>
        public class ImportData
        {
            public int level { get; set; }
            public string description { get; set; }

            public long? startFrameNo { get; set; }
            public long? endFrameNo { get; set; }

            public TimecodeData startTimecode { get; set; }
            public TimecodeData endTimecode { get; set; }

            /// <summary>
            /// Generic findings are the ones that trigger section and stream header rows in the
            /// Obrero and Baton readers.
            /// </summary>
            public bool isGeneric() => !startFrameNo.HasValue && !endFrameNo.HasValue && startTimecode == null && endTimecode == null && startTime == null && endTime == null;

            /// <summary>
            /// Only the two asset-aware readers set annotationType. The alert JSON reader also sets
            /// annotationTimeReference, for audio alerts when no frame rate is known.
            /// </summary>
            public ANNOTATION_TYPE annotationType { get; set; }
            public AnnotationTimeReference? annotationTimeReference { get; set; }
            /// <summary>
            /// Labels for DATA_DETECTION rows. It starts empty so callers can enumerate it without
            /// a null check, and readers replace the whole list rather than add to it.
            /// </summary>
            public List<string> dataDetectionList = new List<string>();

            /// <summary>
            /// The backing fields only ever receive the result of returnValidTimeOrNull, so they
            /// are either null or text in hh:mm:ss.fff form.
            /// </summary>
            private string _startTime, _endTime;

            public string startTime
            {
                get => _startTime;
                // The setter normalises rather than rejects: an hh:mm:ss.fff string is kept, a
                // plain number of seconds is converted, and anything else is stored as null
                // without raising an exception.
                set => _startTime = returnValidTimeOrNull(value);
            }
            public string endTime
            {
                get => _endTime;
                set => _endTime = returnValidTimeOrNull(value);
            }
            //making sure input time is in valid format (hh:mm:ss.fff)
            private string returnValidTimeOrNull(string time)
            {
                // Example: '01:02:03.456' passes unchanged. '90.5' fails the exact format, parses
                // as seconds and becomes '00:01:30.500'. '1:02:03' and 'abc' fail both tests and
                // end as null.
                if (IsValidTimeFormat(time)) return time;
                else return TryParseTimeInSecondsToFormattedString(time);
            }

            /// <summary>
            /// True only for non-empty text that matches the pattern exactly; null and empty text
            /// go straight to the seconds parse, which also fails for them.
            /// </summary>
            private bool IsValidTimeFormat(string time)
            {
                if (string.IsNullOrEmpty(time)) return false;
                // TryParseExact demands two-digit hours from 00 to 23, two-digit minutes and
                // seconds, and exactly three fraction digits. '24:00:00.000' or '1:00:00.000' are
                // therefore not accepted here and fall to the seconds parse.
                return DateTime.TryParseExact(time, "HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
            }

            private string TryParseTimeInSecondsToFormattedString(string time)
            {
                // double.TryParse uses the current culture's number format, so whether '1.5' or
                // '1,5' reads as one and a half depends on the machine's locale.
                if (double.TryParse(time, out double seconds)) return ParseTimeInSecondsToFormattedString(seconds);
                return null;
            }

            private string ParseTimeInSecondsToFormattedString(double seconds)
            {
                // The custom format prints the TimeSpan's hours component, which runs from 0 to
                // 23, so 90000 seconds (one day and one hour) becomes '01:00:00.000'.
                // TimeSpan.FromSeconds throws for NaN or out-of-range values, and the exception
                // reaches the reader's catch through the property setter.
                return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture);
            }

        }
        /// <summary>
        /// Result of a successful read: file paths, frame rate, start timecode text, notes and the
        /// ordered datas list, plus extras specific to some reports. The order of datas is display
        /// order, with each header row placed before the findings it groups.
        /// </summary>
        public class ImportDatas
        {
            /// <summary>
            /// One value per report format a reader can produce; reportName maps each value to a
            /// localised display string.
            /// </summary>
            public enum ReportType
            {
                [System.ComponentModel.Description("Quamero")]
                QUAMERO,

                [System.ComponentModel.Description("Obrero Pulsar")]
                OBRERO_PULSAR,

                [System.ComponentModel.Description("Baton")]
                BATON,

                [System.ComponentModel.Description("Aurora")]
                AURORA,

                [System.ComponentModel.Description("QScan")]
                QSCAN,

                [System.ComponentModel.Description("Telestream Cloud")]
                TELESTREAM_CLOUD,

                [System.ComponentModel.Description("Iris Json")]
                IRIS_JSON,

                [System.ComponentModel.Description("Iris Xml")]
                IRIS_XML,
            }
            /// <summary>
            /// Looks up the localised name in the Strings resources. It returns null for any value
            /// outside the eight listed cases, such as an integer cast to ReportType.
            /// </summary>
            public string reportName
            {
                get
                {
                    switch (reportType)
                    {
                        case ReportType.QUAMERO:
                            return Strings.ReportName_Quamero;
                        case ReportType.OBRERO_PULSAR:
                            return Strings.ReportName_Obrero_Pulsar;
                        case ReportType.BATON:
                            return Strings.ReportName_Baton;
                        case ReportType.AURORA:
                            return Strings.ReportName_Aurora;
                        case ReportType.QSCAN:
                            return Strings.ReportName_QScan;
                        case ReportType.TELESTREAM_CLOUD:
                            return Strings.ReportName_Telestream_Cloud;
                        case ReportType.IRIS_JSON:
                            return Strings.ReportName_Iris_Json;
                        case ReportType.IRIS_XML:
                            return Strings.ReportName_Iris_Xml;
                        default: return null;
                    }
                }
            }

            /// <summary>
            /// Set by each reader just before it returns, so a returned ImportDatas always names
            /// the reader that built it.
            /// </summary>
            public ReportType reportType { get; set; }

            /// <summary>
            /// importedFilepath is the report file itself and is what Close deletes. videoFilepath
            /// is the media file the report describes, exactly as the report wrote it.
            /// </summary>
            public string importedFilepath { get; set; }
            public string videoFilepath { get; set; }
            /// <summary>
            /// Frames per second when the report gives a rate, otherwise null; several readers then
            /// leave frame numbers unset.
            /// </summary>
            public double? frameRate { get; set; }
            /// <summary>
            /// Start timecode kept as text, in whatever notation remains after the reader's own
            /// conversion; nothing here parses it.
            /// </summary>
            public string startTimecode { get; set; }
            public List<ImportData> datas = new List<ImportData>();

            public string template { get; set; }
            public string systemNotes { get; set; }
            public string userNotes { get; set; }

            /// <summary>
            /// Copied from ImportReportParam.deleteAfterImport by each reader on success and read
            /// only by Close.
            /// </summary>
            public bool deleteAfterClose { get; set; }

            /// <summary>
            /// qcResult holds the report's QC result block as JSON text, and
            /// dataDetectionListJsonString holds data-detection categories as JSON text; only the
            /// two asset-aware readers fill them.
            /// </summary>
            public string qcResult { get; set; }
            public string dataDetectionListJsonString { get; set; }

            public AssetPackage assetPackage { get; set; }

            /// <summary>
            /// Deletes the report file only when deleteAfterClose is set. Calling it again after a
            /// delete finds no file and does nothing.
            /// </summary>
            public void Close()
            {
                if (!deleteAfterClose) return;

                DeleteImportedFile(importedFilepath);
            }
            /// <summary>
            /// Overload that wraps a single path in a list.
            /// </summary>
            public static void DeleteImportedFile(string filepath)
            {
                DeleteImportedFile(new List<string>() { filepath });
            }
            /// <summary>
            /// Each path is handled on its own: missing files are skipped, and an exception from
            /// one delete is swallowed so the remaining paths are still tried. File.Exists returns
            /// false for a null path, so a null entry is skipped.
            /// </summary>
            public static void DeleteImportedFile(IEnumerable<string> filepaths)
            {
                foreach (var filepath in filepaths)
                {
                    try
                    {
                        if (File.Exists(filepath))
                        {
                            File.Delete(filepath);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Looks the file's extension up in EXCLUDED_EXTENSIONS with an exact, case-sensitive
        /// List.Contains, so '.MXF' does not match '.mxf'. A path with no extension yields an empty
        /// string, which is not in the list.
        /// </summary>
        public static bool IsExcluedParsableFileFormat(string filepath)
        {
            var extension = Path.GetExtension(filepath);
            return EXCLUDED_EXTENSIONS.Contains(extension);
        }
        /// <summary>
        /// Tries each reader in a fixed order and returns the first non-null result, so a file that
        /// two readers could parse goes to the earlier one. Each reader recognises its format by a
        /// root element or a required JSON property and returns null otherwise. An XML reader given
        /// JSON text, or the reverse, fails to parse, catches the exception and also returns null.
        /// Import returns null when no reader accepts the file.
        /// </summary>
        public static ImportDatas Import(ImportReportParam param, bool licenseCheck = true)
        {
            var funcs = new List<Func<ImportReportParam, ImportDatas>>
            {
                Import_Quamero,
                Import_Obrero,
                Import_Baton,
                Import_Aurora,
                Import_QScan,
                Import_TelestreamCloud,
                Import_IrisJson,
                Import_IrisXml
            };
            // With licenseCheck false the _Internal variants are used instead. They skip the
            // LicenseMgr flag test and go straight to parsing, in the same order.
            if (!licenseCheck)
            {
                funcs = new List<Func<ImportReportParam, ImportDatas>>
                {
                    Import_Quamero_Internal,
                    Import_Obrero_Internal,
                    Import_Baton_Internal,
                    Import_Aurora_Internal,
                    Import_QScan_Internal,
                    Import_TelestreamCloud_Internal,
                    Import_IrisJson_Internal,
                    Import_IrisXml_Internal
                };
            }

            foreach (var func in funcs)
            {
                ImportDatas importDatas = func.Invoke(param);
                if (importDatas != null) return importDatas;
            }
            return null;
        }
        /// <summary>
        /// License gate: when the flag is missing it returns null without touching the file, so
        /// Import moves on to the next reader.
        /// </summary>
        public static ImportDatas Import_Quamero(ImportReportParam param)
        {
            if (param == null) return null;
            if (!LicenseMgr.Instance().HasFlag(LicenseFlag.ANNOTATION_IMPORT_QUAMERO)) return null;

            return Import_Quamero_Internal(param);
        }
        /// <summary>
        /// Reads an XML report whose root element is Report. The video path, frame rate and start
        /// timecode come from the first Task, and every TaskAlert becomes one finding.
        /// </summary>
        public static ImportDatas Import_Quamero_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            // Extension gate shared by every reader. A file with the reader's own extension is
            // always attempted. Any other file is attempted only if its extension is not excluded
            // and it is smaller than 104857600 bytes (100 MiB). If FileInfo or Length throws, for
            // example for a missing file, support stays false and the reader returns null.
            if (!string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                // XDocument.Load throws on malformed XML or an unreadable file, and the catch at
                // the end turns that into null. StripNamespace runs before any query, and the
                // XPath paths below use plain local names.
                var doc = XDocument.Load(path);
                doc.StripNamespace();

                var elReport = doc.XPathSelectElement("/Report");
                // A missing Report root means the file is some other format; returning null lets
                // Import try the next reader.
                if (elReport == null) return null;

                // Quamero level names map onto Level. Unknown names fall back to DEFAULT_LEVEL.
                var levels = new Dictionary<string, Level>
                {
                    { "AlInfo", Level.INFO },
                    { "AlWarning", Level.WARNING },
                    { "AlReject", Level.ERROR }
                };

                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;

                // XPathSelectElement returns the first match, so when there are several Task
                // elements only the first supplies the video path, frame rate and timecode offset.
                var x_Filename = elReport.XPathSelectElement("ArrayOfTask/Task/Filename");
                if (x_Filename != null)
                {
                    importDatas.videoFilepath = x_Filename.GetValue(default(string));
                }

                var x_FrameRate = elReport.XPathSelectElement("ArrayOfTask/Task/StreamInfo/VideoStreams/VideoStreamInfo/FrameRate");
                if (x_FrameRate != null)
                {
                    importDatas.frameRate = x_FrameRate.GetValue(0.0);
                }

                // The offset is assembled from its parts and stored as display text. Any exception
                // while reading the parts is swallowed, so the rest of the report still loads with
                // startTimecode left null.
                var x_TimeCodeOffset = elReport.XPathSelectElement("ArrayOfTask/Task/StreamInfo/TimeCodeOffset");
                if (x_TimeCodeOffset != null)
                {
                    try
                    {
                        var startTimecode = new TimecodeData();
                        startTimecode.hours = x_TimeCodeOffset.Element("Hours").GetValue(0);
                        startTimecode.minutes = x_TimeCodeOffset.Element("Minutes").GetValue(0);
                        startTimecode.seconds = x_TimeCodeOffset.Element("Seconds").GetValue(0);
                        startTimecode.frames = x_TimeCodeOffset.Element("Frames").GetValue(0);
                        startTimecode.dropFrame = x_TimeCodeOffset.Element("DropFrame").GetValue(false);
                        importDatas.startTimecode = startTimecode.getDisplayString;
                    }
                    catch (Exception) { }
                }

                // Alerts from every Task are gathered, in document order, into the one datas list.
                var x_TaskAlerts = elReport.XPathSelectElements("ArrayOfTask/Task/TaskAlerts/TaskAlert");
                foreach (var x_TaskAlert in x_TaskAlerts)
                {
                    var importData = new ImportData();

                    var levelCategory = x_TaskAlert.Element("Level").GetValue(default(string));
                    // Example: a Level of 'AlWarning' gives 4 and 'AlReject' gives 1.
                    importData.level = levels.ContainsKey(levelCategory) ? (int)levels[levelCategory] : (int)DEFAULT_LEVEL;

                    importData.description = x_TaskAlert.Element("Detail").GetValue(default(string));

                    // The description is built from the inside out: Detail first, then a bracketed
                    // stream label, then the alert type id in parentheses, then the Type text in
                    // front. Example: Type 'T', AlertTypeId 7, Location StAudio, StreamIndex 2,
                    // ChannelMaskStr '1,2' and Detail 'D' give 'T (7) [Audio stream 2 channel(s)
                    // 1,2] D'.
                    var streamHeader = "";
                    var location = x_TaskAlert.Element("Location").GetValue(default(string));
                    switch (location)
                    {
                        case "StContainer":
                            streamHeader = "Container";
                            break;
                        case "StVideo":
                            streamHeader = "Video";
                            break;
                        case "StAudio":
                            streamHeader = "Audio stream";
                            var streamIndex = x_TaskAlert.Element("StreamIndex").GetValue(0);
                            // A stream index of 0 adds no number, so the label reads just 'Audio
                            // stream'.
                            if (streamIndex > 0)
                            {
                                streamHeader += " " + streamIndex;
                            }
                            var channelMaskStr = x_TaskAlert.Element("ChannelMaskStr").GetValue(default(string));
                            if (!string.IsNullOrEmpty(channelMaskStr))
                            {
                                streamHeader += " channel(s) " + channelMaskStr;
                            }
                            break;
                        default:
                            break;
                    }

                    // Locations other than the three listed leave streamHeader empty, and no
                    // bracket prefix is added.
                    if (!string.IsNullOrEmpty(streamHeader))
                    {
                        importData.description = "[" + streamHeader + "] " + importData.description;
                    }

                    var alertTypeId_str = x_TaskAlert.Element("AlertTypeId").GetValue(0).ToString();

                    importData.description = "(" + alertTypeId_str + ") " + importData.description;

                    var type = x_TaskAlert.Element("Type").GetValue(default(string));
                    importData.description = type + " " + importData.description;

                    var x_StartTime = x_TaskAlert.XPathSelectElement("BeginTime");
                    // The start frame comes from TotalSeconds and is set only when the report gave
                    // a frame rate. The timecode parts below are read separately, so a row can
                    // have a timecode but no frame number.
                    var x_StartTime_TotalSeconds = x_StartTime?.Element("TotalSeconds");
                    if (x_StartTime_TotalSeconds != null)
                    {
                        double totalSeconds = x_StartTime_TotalSeconds.GetValue(0.0);
                        if (importDatas.frameRate.HasValue)
                        {
                            importData.startFrameNo = VideoMaths.GetFrameNoFromTimeInSeconds(totalSeconds, importDatas.frameRate.Value);
                        }
                    }

                    // An element that carries a nil attribute is treated as having no timecode.
                    // The start frame above is computed without this test, whereas the end frame
                    // below also requires the nil attribute to be absent.
                    if (x_StartTime != null && x_StartTime.Attribute("nil") == null)
                    {
                        TimecodeData beginTimecode = new TimecodeData();

                        beginTimecode.hours = x_StartTime.Element("Hours").GetValue(0);
                        beginTimecode.minutes = x_StartTime.Element("Minutes").GetValue(0);
                        beginTimecode.seconds = x_StartTime.Element("Seconds").GetValue(0);
                        beginTimecode.fractionalSeconds = x_StartTime.Element("FractionalSeconds").GetValue(0.0);
                        beginTimecode.frames = x_StartTime.Element("Frames").GetValue(0);
                        beginTimecode.dropFrame = x_StartTime.Element("DropFrame").GetValue(false);

                        importData.startTimecode = beginTimecode;
                    }

                    var x_EndTime = x_TaskAlert.XPathSelectElement("EndTime");
                    XElement x_EndTime_TotalSeconds = null;
                    if (x_EndTime != null)
                    {
                        x_EndTime_TotalSeconds = x_EndTime.XPathSelectElement("TotalSeconds");
                    }
                    if (x_EndTime_TotalSeconds != null && x_EndTime.Attribute("nil") == null)
                    {
                        double totalSeconds = x_EndTime_TotalSeconds.GetValue(0.0);
                        if (importDatas.frameRate.HasValue)
                        {
                            importData.endFrameNo = VideoMaths.GetFrameNoFromTimeInSeconds(totalSeconds, importDatas.frameRate.Value);
                        }
                    }

                    if (x_EndTime != null && x_EndTime.Attribute("nil") == null)
                    {
                        TimecodeData endTimecode = new TimecodeData();

                        endTimecode.hours = x_EndTime.Element("Hours").GetValue(0);
                        endTimecode.minutes = x_EndTime.Element("Minutes").GetValue(0);
                        endTimecode.seconds = x_EndTime.Element("Seconds").GetValue(0);
                        endTimecode.fractionalSeconds = x_EndTime.Element("FractionalSeconds").GetValue(0.0);
                        endTimecode.frames = x_EndTime.Element("Frames").GetValue(0);
                        endTimecode.dropFrame = x_EndTime.Element("DropFrame").GetValue(false);

                        importData.endTimecode = endTimecode;
                    }

                    // A finding with only one end becomes a single-frame range: start-only gets
                    // end = start, and end-only gets start = end. Afterwards either both frame
                    // numbers are set or neither is.
                    if (importData.startFrameNo.HasValue && !importData.endFrameNo.HasValue)
                    {
                        importData.endFrameNo = importData.startFrameNo;
                    }
                    else if (importData.endFrameNo.HasValue && !importData.startFrameNo.HasValue)
                    {
                        importData.startFrameNo = importData.endFrameNo;
                    }

                    importDatas.datas.Add(importData);
                }

                // Template is read from the first Task and stored as it is.
                var x_Template = elReport.XPathSelectElement("ArrayOfTask/Task/Template");
                importDatas.template = x_Template.GetValue(default(string));

                // Each note becomes '{Title} (created at {Created})' on one line followed by its
                // text on the next, and the notes are then joined with Environment.NewLine passed
                // as separator. Example: Title 'A', Created 'C' and Text 'T' give 'A (created at
                // C)' then 'T'.
                var templateFormat = "{0} (created at {1})" + Environment.NewLine + "{2}";

                var x_SystemNotes = elReport.XPathSelectElements("ArrayOfTemplate/Template/SystemNotes/Note");
                var systemNotes = new List<string>();
                foreach (var x_Note in x_SystemNotes)
                {
                    var templateNote = string.Format(templateFormat,
                        x_Note.Element("Title").GetValue(default(string)),
                        x_Note.Element("Created").GetValue(default(string)),
                        x_Note.Element("Text").GetValue(default(string))
                        );
                    systemNotes.Add(templateNote);
                }
                importDatas.systemNotes = systemNotes.sJoin(Environment.NewLine);

                var x_UserNotes = elReport.XPathSelectElements("ArrayOfTemplate/Template/UserNotes/Note");
                var userNotes = new List<string>();
                foreach (var x_Note in x_UserNotes)
                {
                    var templateNote = string.Format(templateFormat,
                        x_Note.Element("Title").GetValue(default(string)),
                        x_Note.Element("Created").GetValue(default(string)),
                        x_Note.Element("Text").GetValue(default(string))
                        );
                    userNotes.Add(templateNote);
                }
                importDatas.userNotes = userNotes.sJoin(Environment.NewLine);

                importDatas.reportType = ImportDatas.ReportType.QUAMERO;

                // The flag is copied only on success; when the reader returns null, nothing marks
                // the file for deletion.
                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }
            // Reached after any exception during parsing, such as invalid XML or a failed lookup.
            // Returning null sends Import on to the next reader.
            return null;
        }

        /// <summary>
        /// Entry point used by Import; it forwards the parameter unchanged to the licensed reader
        /// below.
        /// </summary>
        public static ImportDatas Import_Obrero(ImportReportParam param)
        {
            return Import_Obrero_Pulsar(param);
        }

        /// <summary>
        /// Unlicensed counterpart, used by Import when licenseCheck is false.
        /// </summary>
        public static ImportDatas Import_Obrero_Internal(ImportReportParam param)
        {
            return Import_Obrero_Pulsar_Internal(param);
        }

        /// <summary>
        /// Same license-gate pattern as the other wrappers, with its own flag.
        /// </summary>
        public static ImportDatas Import_Obrero_Pulsar(ImportReportParam param)
        {
            if (param == null) return null;

            if (!LicenseMgr.Instance().HasFlag(LicenseFlag.ANNOTATION_IMPORT_OBRERO_PULSAR)) return null;

            return Import_Obrero_Pulsar_Internal(param);
        }

        /// <summary>
        /// Builds Obrero Pulsar findings and the header rows that group them.
        /// </summary>
        public class ImportObreroReportHelper
        {
            /// <summary>
            /// Format strings for header rows: the bracketed ones label a container or stream, and
            /// the dashed one labels a group of checks inside it.
            /// </summary>
            public class StringFormat
            {
                public const string StreamHeader = "[ {0} ]";
                public const string StreamWithFilenameHeader = "[ {0} - {1} ]";
                public const string StreamVideo = "[ Video Stream ]";
                public const string StreamVideo_Codec = "[ Video Stream with {0} Codec ]";
                public const string StreamAudio = "[ Audio Stream ]";
                public const string StreamAudio_StreamType = "[ Audio Stream for Stream Type {0} ]";
                public const string StreamAudio_Codec = "[ Audio Stream with {0} Codec ]";
                public const string ChecksHeader = "--- {0} ---";
            }

            /// <summary>
            /// The file name is added only when one is given. ('Container Information', 'a.mov')
            /// gives '[ Container Information - a.mov ]', while ('Package Information', '') gives
            /// '[ Package Information ]'.
            /// </summary>
            public static string GetStreamHeader(string value, string fileName = null)
            {
                if (string.IsNullOrEmpty(fileName)) return string.Format(StringFormat.StreamHeader, value);
                else return string.Format(StringFormat.StreamWithFilenameHeader, value, fileName);
            }
            /// <summary>
            /// Uses the Codec attribute when it is non-empty, giving for example '[ Video Stream
            /// with X Codec ]'. A null element or a missing codec gives the plain '[ Video Stream
            /// ]'.
            /// </summary>
            public static string GetStreamVideoHeader(XElement x_ESVideo)
            {
                if (x_ESVideo == null) return StringFormat.StreamVideo;
                var codec = x_ESVideo.Attribute("Codec").GetValue(default(string));
                if (!string.IsNullOrEmpty(codec)) return string.Format(StringFormat.StreamVideo_Codec, codec);
                else return StringFormat.StreamVideo;
            }
            /// <summary>
            /// Prefers the StreamType attribute over Codec, so an audio element that has both is
            /// labelled by its stream type; with neither it falls back to the plain '[ Audio Stream
            /// ]'.
            /// </summary>
            public static string GetStreamAudioHeader(XElement x_ESAudio)
            {
                if (x_ESAudio == null) return StringFormat.StreamAudio;
                var streamTypeName = x_ESAudio.Attribute("StreamType").GetValue(default(string));
                if (!string.IsNullOrEmpty(streamTypeName)) return string.Format(StringFormat.StreamAudio_StreamType, streamTypeName);

                var codec = x_ESAudio.Attribute("Codec").GetValue(default(string));
                if (!string.IsNullOrEmpty(codec)) return string.Format(StringFormat.StreamAudio_Codec, codec);

                return StringFormat.StreamAudio;
            }
            public static string GetChecksHeader(string value)
            {
                return string.Format(StringFormat.ChecksHeader, value);
            }

            /// <summary>
            /// Level-specific shorthands over GetDataFromXElement. The _NoFrameNo forms skip every
            /// position attribute, so every row they return is generic.
            /// </summary>
            public static List<ImportData> GetInfoFromXElement(double? frameRate, IEnumerable<XElement> elements)
            {
                return GetDataFromXElement(frameRate, elements, Level.INFO);
            }

            public static List<ImportData> GetInfoFromXElement_NoFrameNo(double? frameRate, IEnumerable<XElement> elements)
            {
                return GetDataFromXElement(frameRate, elements, Level.INFO, true);
            }

            public static List<ImportData> GetWarningFromXElement(double? frameRate, IEnumerable<XElement> elements)
            {
                return GetDataFromXElement(frameRate, elements, Level.WARNING);
            }

            public static List<ImportData> GetWarningFromXElement_NoFrameNo(double? frameRate, IEnumerable<XElement> elements)
            {
                return GetDataFromXElement(frameRate, elements, Level.WARNING, true);
            }

            public static List<ImportData> GetErrorFromXElement(double? frameRate, IEnumerable<XElement> elements)
            {
                return GetDataFromXElement(frameRate, elements, Level.ERROR);
            }

            public static List<ImportData> GetErrorFromXElement_NoFrameNo(double? frameRate, IEnumerable<XElement> elements)
            {
                return GetDataFromXElement(frameRate, elements, Level.ERROR, true);
            }

            /// <summary>
            /// Turns each element into one finding with the given level and its Message attribute
            /// as description. Unless hasNoFrameNo is set, PicIndex gives the start frame and
            /// TimeCode or StartTimeCode gives the start timecode; StartTimeCode wins when both are
            /// present because it is read second. EndTimeCode gives the end timecode. Null or empty
            /// input returns an empty list.
            /// </summary>
            public static List<ImportData> GetDataFromXElement(double? frameRate, IEnumerable<XElement> elements, Level level, bool hasNoFrameNo = false)
            {
                var returnImportDatas = new List<ImportData>();

                if (elements.IsNullOrEmpty()) return returnImportDatas;

                foreach (var element in elements)
                {
                    var importData = new ImportData();
                    importData.level = (int)level;
                    importData.description = element.Attribute("Message").GetValue(default(string));

                    if (!hasNoFrameNo)
                    {
                        long? frameNo = element.Attribute("PicIndex").GetValue(default(long?));
                        // A null PicIndex stays null, because the lifted comparison with 0 is
                        // false for null; only values below zero are cleared.
                        if (frameNo < 0)
                        {
                            frameNo = null;
                        }
                        importData.startFrameNo = frameNo;

                        var timeCodeAttr = element.Attribute("TimeCode");
                        if (timeCodeAttr != null)
                        {
                            var timecode = TimecodeData.ParseFromString(timeCodeAttr.GetValue(default(string)));
                            importData.startTimecode = timecode;
                        }
                        var startTimeCodeAttr = element.Attribute("StartTimeCode");
                        if (startTimeCodeAttr != null)
                        {
                            var timecode = TimecodeData.ParseFromString(startTimeCodeAttr.GetValue(default(string)));
                            importData.startTimecode = timecode;
                        }
                        var endTimeCodeAttr = element.Attribute("EndTimeCode");
                        if (endTimeCodeAttr != null)
                        {
                            var timecode = TimecodeData.ParseFromString(endTimeCodeAttr.GetValue(default(string)));
                            importData.endTimecode = timecode;
                        }
                    }

                    // No end frame is read from these elements, so every row with a PicIndex
                    // becomes a single-frame range with end = start.
                    if (importData.startFrameNo.HasValue && !importData.endFrameNo.HasValue)
                    {
                        importData.endFrameNo = importData.startFrameNo;
                    }
                    else if (importData.endFrameNo.HasValue && !importData.startFrameNo.HasValue)
                    {
                        importData.startFrameNo = importData.endFrameNo;
                    }

                    returnImportDatas.Add(importData);
                }

                return returnImportDatas;
            }

            public static List<ImportData> GetImportDatasFromSectionXElement_HasNoFrameNo(XElement sectionElement,
                                                                                           double? frameRate,
                                                                                           IEnumerable<XElement> errorElements,
                                                                                           IEnumerable<XElement> warningElements,
                                                                                           string sectionName,
                                                                                           IEnumerable<XElement> infoElements = null)
            {
                return GetImportDatasFromSectionXElement(sectionElement, frameRate, errorElements, warningElements, sectionName, infoElements, true);
            }

            /// <summary>
            /// Collects errors, then warnings, then infos for one section, in that order. If at
            /// least one row is generic and sectionName is given, a '--- sectionName ---' row goes
            /// at the front. That row has no positions and level 0, so it is itself generic. A null
            /// sectionElement gives an empty list; the element is not otherwise read.
            /// </summary>
            public static List<ImportData> GetImportDatasFromSectionXElement(XElement sectionElement,
                                                                             double? frameRate,
                                                                             IEnumerable<XElement> errorElements,
                                                                             IEnumerable<XElement> warningElements,
                                                                             string sectionName,
                                                                             IEnumerable<XElement> infoElements = null,
                                                                             bool hasNoFrameNo = false
                                                                             )
            {
                var returnImportDatas = new List<ImportData>();

                if (sectionElement == null) return returnImportDatas;

                if (!errorElements.IsNullOrEmpty()) returnImportDatas.AddRange(GetDataFromXElement(frameRate, errorElements, Level.ERROR, hasNoFrameNo));
                if (!warningElements.IsNullOrEmpty()) returnImportDatas.AddRange(GetDataFromXElement(frameRate, warningElements, Level.WARNING, hasNoFrameNo));
                if (!infoElements.IsNullOrEmpty()) returnImportDatas.AddRange(GetDataFromXElement(frameRate, infoElements, Level.INFO, hasNoFrameNo));

                // The test only asks whether some row is generic, so a section whose rows all have
                // positions gets no dashed header.
                if (returnImportDatas.LastOrDefault(r => r.isGeneric()) != null)
                {
                    if (!sectionName.IsNullOrEmpty())
                    {
                        returnImportDatas.Insert(0, new ImportData() { description = GetChecksHeader(sectionName) });
                    }
                }

                return returnImportDatas;
            }
        }

        /// <summary>
        /// Reads the XML report whose root is checked below and lays its findings out as grouped
        /// rows. The order is general checks, then each container, then each video stream, then
        /// each audio stream, then metadata checks, each group led by header rows from the helper
        /// class above.
        /// </summary>
        public static ImportDatas Import_Obrero_Pulsar_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            if (!string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                var doc = XDocument.Load(path);
                doc.StripNamespace();

                var root = doc.XPathSelectElement("/PulsarReport");
                if (root == null) return null;

                var importDatas = new ImportDatas();

                importDatas.importedFilepath = path;

                // StreamInfo supplies the video path, user notes, template notes (stored as
                // systemNotes) and the first-frame timecode, each only when its attribute exists.
                var x_StreamInfo = root.XPathSelectElement("StreamInfo");

                if (x_StreamInfo != null)
                {
                    var filepath = x_StreamInfo.Attribute("Filepath");
                    if (filepath != null)
                    {
                        importDatas.videoFilepath = filepath.Value;
                    }

                    var userNotes = x_StreamInfo.Attribute("UserNotes");
                    if (userNotes != null)
                    {
                        importDatas.userNotes = userNotes.Value;
                    }

                    var templateNotes = x_StreamInfo.Attribute("TemplateNotes");
                    if (templateNotes != null)
                    {
                        importDatas.systemNotes = templateNotes.Value;
                    }

                    var firstFrameTimeCode = x_StreamInfo.Attribute("FirstFrameTimeCode");
                    if (firstFrameTimeCode != null)
                    {
                        importDatas.startTimecode = firstFrameTimeCode.Value;
                    }
                }

                // The frame rate comes from the first ESVideo's ContainerFrameRate. If that is
                // absent, the SequenceInfo FrameRate attributes under every ESVideo are tried in
                // order, and the loop stops as soon as frameRate is set.
                var x_ESVideo = root.XPathSelectElement("ESVideo");
                if (x_ESVideo != null)
                {
                    var containerFrameRate = x_ESVideo.Attribute("ContainerFrameRate");
                    if (containerFrameRate != null)
                    {
                        importDatas.frameRate = containerFrameRate.GetValue(0.0);
                    }
                }

                if (importDatas.frameRate == null)
                {
                    var x_ESVideos = root.XPathSelectElements("ESVideo/SummaryReport/SequenceInfo");
                    if (!x_ESVideos.IsNullOrEmpty())
                    {
                        foreach (var x_SequenceInfo in x_ESVideos)
                        {
                            var frameRate = x_SequenceInfo.Attribute("FrameRate");
                            if (frameRate != null)
                            {
                                importDatas.frameRate = frameRate.GetValue(0.0);
                                if (importDatas.frameRate != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // General checks never carry frame numbers, so all their rows are generic and,
                // when any exist, a 'General Checks' dashed header comes first.
                var x_GeneralCheck = root.Element("CommonErrorCheck");
                if (x_GeneralCheck != null)
                {
                    importDatas.datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_GeneralCheck,
                                                                                                      importDatas.frameRate,
                                                                                                      x_GeneralCheck.XPathSelectElements("CommonErrors/CommonError"),
                                                                                                      x_GeneralCheck.XPathSelectElements("CommonWarnings/CommonWarnings"),
                                                                                                      "General Checks"));
                }

                // Each ContainerInfo yields a group only if one of its three sections produced
                // rows. All three sections use the no-frame variant, so every row is generic and
                // each non-empty section starts with its dashed header.
                var x_ContainerInfos = root.XPathSelectElements("ContainerInfo");
                foreach (var x_ContainerInfo in x_ContainerInfos)
                {
                    if (x_ContainerInfo != null)
                    {
                        var datas = new List<ImportData>();
                        var x_ComplianceCheck = x_ContainerInfo.XPathSelectElement("ContainerComplianceCheck");
                        var x_UserDefCheck = x_ContainerInfo.XPathSelectElement("ContainerUserDefCheck");
                        var x_TimeCodeCheck = x_ContainerInfo.XPathSelectElement("TimeCodeSpecificCheck");

                        if (x_ComplianceCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_ComplianceCheck,
                                                                                                 importDatas.frameRate,
                                                                                                 x_ComplianceCheck.XPathSelectElements("ContainerComplianceErrors/ContainerComplianceError"),
                                                                                                 x_ComplianceCheck.XPathSelectElements("ContainerComplianceWarnings/ContainerComplianceWarning"),
                                                                                                 "Compliance Checks"));
                        }

                        if (x_UserDefCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_UserDefCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_UserDefCheck.XPathSelectElements("ContainerUserDefErrors/ContainerUserDefError"),
                                                                                               x_UserDefCheck.XPathSelectElements("ContainerUserDefWarnings/ContainerUserDefWarning"),
                                                                                               "Parameters Checks"));
                        }

                        if (x_TimeCodeCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_TimeCodeCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_TimeCodeCheck.XPathSelectElements("ContainerTimeCodeSpecificErrors/ContainerTimeCodeSpecificError"),
                                                                                               x_TimeCodeCheck.XPathSelectElements("ContainerTimeCodeSpecificWarnings/ContainerTimeCodeSpecificWarning"),
                                                                                               "Time Code Specific Checks"));
                        }

                        if (!datas.IsNullOrEmpty())
                        {
                            string formatType = x_ContainerInfo.Attribute("ContainerType").GetValue(default(string));
                            string header = "Container Information";
                            var fileName = "";

                            // IMF and DCP packages, compared case-insensitively, are labelled
                            // 'Package Information' with no file name; any other container type
                            // gets 'Container Information' followed by its FileName attribute.
                            if (string.Compare(formatType, "IMF Package", true) == 0 || string.Compare(formatType, "DCP Package", true) == 0)
                            {
                                header = "Package Information";
                            }
                            else
                            {
                                fileName = x_ContainerInfo.Attribute("FileName").GetValue(default(string));
                            }

                            var description = ImportObreroReportHelper.GetStreamHeader(header, fileName);

                            // The group header copies the level of the first row. Here that row is
                            // always a section's dashed header, because no-frame sections with
                            // rows start with one, so the group header's level is 0.
                            importDatas.datas.Add(new ImportData() { description = description, level = datas.FirstOrDefault().level });
                            importDatas.datas.AddRange(datas);
                        }
                    }
                }

                // Video sections keep frame positions, so a stream header is added only when at
                // least one row is generic; rows that all have positions are appended without one.
                var x_ESVideos2 = root.XPathSelectElements("ESVideo");
                foreach (var x_ESVideo2 in x_ESVideos2)
                {
                    if (x_ESVideo2 != null)
                    {
                        var datas = new List<ImportData>();

                        var x_ComplianceCheck = x_ESVideo2.XPathSelectElement("VideoComplianceCheck");
                        var x_UserDefCheck = x_ESVideo2.XPathSelectElement("VideoUserDefinedCheck");
                        var x_QualityCheck = x_ESVideo2.XPathSelectElement("VideoQualityCheck");

                        if (x_ComplianceCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement(x_ComplianceCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_ComplianceCheck.XPathSelectElements("VideoComplianceErrors/VideoComplianceError"),
                                                                                               x_ComplianceCheck.XPathSelectElements("VideoComplianceWarnings/VideoComplianceWarning"),
                                                                                               "Compliance Checks"));
                        }

                        if (x_UserDefCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement(x_UserDefCheck,
                                                                                             importDatas.frameRate,
                                                                                             x_UserDefCheck.XPathSelectElements("VideoUserDefinedErrors/VideoUserDefinedError"),
                                                                                             x_UserDefCheck.XPathSelectElements("VideoUserDefinedWarnings/VideoUserDefinedWarning"),
                                                                                             "User Defined Checks"));
                        }

                        if (x_QualityCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement(x_QualityCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_QualityCheck.XPathSelectElements("VideoQualityCheckErrors/VideoQualityCheckError"),
                                                                                               x_QualityCheck.XPathSelectElements("VideoQualityCheckWarnings/VideoQualityCheckWarning"),
                                                                                               "Quality Checks"));
                        }

                        if (!datas.IsNullOrEmpty())
                        {
                            // The header's level comes from the first generic row. That row is
                            // always the dashed header of the first section that had a generic
                            // row, so the level is 0.
                            var generic = datas.FirstOrDefault(de => de.isGeneric());
                            if (generic != null)
                            {
                                string description = ImportObreroReportHelper.GetStreamVideoHeader(x_ESVideo2);
                                importDatas.datas.Add(new ImportData() { description = description, level = generic.level });
                            }
                            importDatas.datas.AddRange(datas);
                        }
                    }
                }

                // Audio sections use the no-frame variant, as container sections do, so every
                // non-empty audio stream gets a header labelled by its stream type or codec.
                var x_ESAudios = root.XPathSelectElements("ESAudio");
                foreach (var x_ESAudio in x_ESAudios)
                {
                    if (x_ESAudio != null)
                    {
                        var datas = new List<ImportData>();
                        var x_ComplianceCheck = x_ESAudio.XPathSelectElement("AudioComplianceCheck");
                        var x_UserDefCheck = x_ESAudio.XPathSelectElement("AudioUserDefinedCheck");
                        var x_QualityCheck = x_ESAudio.XPathSelectElement("AudioQualityCheck");

                        if (x_ComplianceCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_ComplianceCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_ComplianceCheck.XPathSelectElements("AudioComplianceErrors/AudioComplianceError"),
                                                                                               x_ComplianceCheck.XPathSelectElements("AudioComplianceWarnings/AudioComplianceWarning"),
                                                                                               "Compliance Checks"));
                        }

                        if (x_UserDefCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_UserDefCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_UserDefCheck.XPathSelectElements("AudioUserDefinedErrors/AudioUserDefinedError"),
                                                                                               x_UserDefCheck.XPathSelectElements("AudioUserDefinedWarnings/AudioUserDefinedWarning"),
                                                                                               "User Defined Checks"));
                        }

                        if (x_QualityCheck != null)
                        {
                            datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_QualityCheck,
                                                                                               importDatas.frameRate,
                                                                                               x_QualityCheck.XPathSelectElements("AudioQualityCheckErrors/AudioQualityCheckError"),
                                                                                               x_QualityCheck.XPathSelectElements("AudioQualityCheckWarnings/AudioQualityCheckWarning"),
                                                                                               "Quality Checks"));
                        }

                        if (!datas.IsNullOrEmpty())
                        {
                            var generic = datas.FirstOrDefault(de => de.isGeneric());
                            if (generic != null)
                            {
                                string description = ImportObreroReportHelper.GetStreamAudioHeader(x_ESAudio);
                                importDatas.datas.Add(new ImportData() { description = description, level = generic.level });
                            }
                            importDatas.datas.AddRange(datas);
                        }
                    }
                }

                // In this reader, UserDataInfo is the only section that is passed info elements as
                // well as errors and warnings; its rows have no frame numbers.
                var x_UserDataInfo = root.Element("UserDataInfo");
                if (x_UserDataInfo != null)
                {
                    importDatas.datas.AddRange(ImportObreroReportHelper.GetImportDatasFromSectionXElement_HasNoFrameNo(x_UserDataInfo,
                                                                                         importDatas.frameRate,
                                                                                         x_UserDataInfo.XPathSelectElements("UserDataComplianceErrors/UserDataComplianceError"),
                                                                                         x_UserDataInfo.XPathSelectElements("UserDataComplianceWarnings/UserDataComplianceWarning"),
                                                                                         "Meta-data Checks",
                                                                                         x_UserDataInfo.XPathSelectElements("UserDataComplianceInfos/UserDataComplianceInfo")));
                }
                importDatas.reportType = ImportDatas.ReportType.OBRERO_PULSAR;

                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }

            // Reached only through the catch above; null tells Import to try the next reader.
            return null;
        }

        public static ImportDatas Import_Baton(ImportReportParam param)
        {
            if (param == null) return null;
            if (!LicenseMgr.Instance().HasFlag(LicenseFlag.ANNOTATION_IMPORT_BATON)) return null;

            return Import_Baton_Internal(param);
        }

        /// <summary>
        /// Builds the per-stream header row used by the reader below.
        /// </summary>
        public class ImportBatonReportHelper
        {
            public class StringFormat
            {
                public const string StreamHeader = "[ Stream - {0} ]";
            }

            /// <summary>
            /// Example: a streamnode named 'Video' gives '[ Stream - Video ]'. string.Format writes
            /// a null name as empty text, so a stream with no name still gets a header, '[ Stream -
            /// ]'.
            /// </summary>
            public static string GetStreamHeader(string streamName)
            {
                return string.Format(StringFormat.StreamHeader, streamName);
            }
        }

        /// <summary>
        /// Reads an XML report rooted at taskReport. The video path and summary come from
        /// toplevelinfo, and the frame rate and start timecode from stream info fields. Each error
        /// element in each streamnode then becomes one row, grouped under a stream header when the
        /// stream has generic rows.
        /// </summary>
        public static ImportDatas Import_Baton_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            if (!string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                var document = XDocument.Load(path);
                document.StripNamespace();

                var taskReport = document.XPathSelectElement("/taskReport");
                if (taskReport == null) return null;

                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;

                var x_topLevelinfo = taskReport.XPathSelectElement("toplevelinfo");
                if (x_topLevelinfo != null)
                {
                    var filepath = x_topLevelinfo.Attribute("Filepath");
                    if (filepath != null)
                    {
                        importDatas.videoFilepath = filepath.Value;
                    }

                    var summary = x_topLevelinfo.Attribute("Summary");
                    if (summary != null)
                    {
                        importDatas.systemNotes = summary.Value;
                    }
                }

                // The first field named 'Frame Rate' supplies both the frame rate and an initial
                // start timecode from its timecode attribute. A VideoTrackProperty FrameRate is
                // consulted only when this yields no rate.
                var x_frameRate = taskReport.XPathSelectElement("streamnode/info/field[@name='Frame Rate']");
                if (x_frameRate != null)
                {
                    importDatas.frameRate = x_frameRate.Attribute("value").GetValue(default(double?));
                    importDatas.startTimecode = x_frameRate.Attribute("timecode").GetValue(default(string));
                }

                if (importDatas.frameRate == null)
                {
                    var x_VideoTrackProperties = taskReport.XPathSelectElements("streamnode/info/field[@name='VideoTrackProperties']/VideoTrackProperty/FrameRate");
                    foreach (var x_VideoTrackProperty in x_VideoTrackProperties)
                    {
                        importDatas.frameRate = x_VideoTrackProperty.Attribute("value").GetValue(default(double?));
                        if (importDatas.frameRate != null)
                        {
                            break;
                        }
                    }
                }

                if (importDatas.frameRate != null)
                {
                    // Any frame rate found goes through VideoMaths.GetExactFrameRate before use,
                    // and the timecode conversion below receives that adjusted value.
                    importDatas.frameRate = VideoMaths.GetExactFrameRate(importDatas.frameRate.Value);
                }

                var x_XStartTimeCodeSMPTEs = taskReport.XPathSelectElements("streamnode/info/field/TimeCodeTrack");

                // The first TimeCodeTrack with a non-empty StartTimeCodeSMPTE value replaces the
                // start timecode taken from the frame rate field.
                foreach (var x_XStartTimeCodeSMPTE in x_XStartTimeCodeSMPTEs)
                {
                    var x_StartTimeCodeSMPTE = x_XStartTimeCodeSMPTE.Element("StartTimeCodeSMPTE");
                    if (x_StartTimeCodeSMPTE != null)
                    {
                        var value = x_StartTimeCodeSMPTE.Attribute("value");
                        if (value != null)
                        {
                            var startTimecodeValue = value.Value;
                            if (!string.IsNullOrEmpty(startTimecodeValue))
                            {
                                importDatas.startTimecode = startTimecodeValue;
                                break;
                            }
                        }
                    }
                }

                // With both a start timecode and a frame rate, the text is converted by
                // VideoMaths.ConvertTimeCodeWithMSToTimeCode. A null result keeps the original
                // text, so startTimecode is never cleared here.
                if (importDatas.startTimecode != null && importDatas.frameRate != null)
                {
                    var timecodeStr = importDatas.startTimecode;
                    var frameRate = importDatas.frameRate.Value;

                    var timecode = VideoMaths.ConvertTimeCodeWithMSToTimeCode(timecodeStr, frameRate);
                    if (timecode != null)
                    {
                        importDatas.startTimecode = timecode;
                    }
                }

                var x_streamnodes = taskReport.XPathSelectElements("streamnode");
                foreach (var x_streamnode in x_streamnodes)
                {
                    var datas = new List<ImportData>();
                    // The descendant axis gathers error elements at any depth under this
                    // streamnode, in document order.
                    var x_errors = x_streamnode.XPathSelectElements(@".//error");
                    foreach (var x_error in x_errors)
                    {
                        long? frameNo = x_error.Attribute("startframeindex").GetValue(default(long?));
                        long? endFrameNo = x_error.Attribute("endframeindex").GetValue(default(long?));

                        var startTimecode = TimecodeData.ParseFromString(x_error.Attribute("startsmptetimecode").GetValue(default(string)));
                        var endTimecode = TimecodeData.ParseFromString(x_error.Attribute("endsmptetimecode").GetValue(default(string)));

                        // The description falls back to the synopsis attribute. An error with
                        // neither is skipped entirely and produces no row.
                        var description = x_error.Attribute("description").GetValue(default(string));
                        if (description.IsNullOrEmpty())
                        {
                            description = x_error.Attribute("synopsis").GetValue(default(string));
                            if (description.IsNullOrEmpty())
                            {
                                continue;
                            }
                        }

                        var importData = new ImportData();
                        // Every row from this report is stored as level 1, which is Level.ERROR.
                        importData.level = 1;
                        importData.description = description;
                        // Start and end frames and timecodes are copied as given; unlike most
                        // readers here, this one does not mirror one-sided ranges.
                        importData.startFrameNo = frameNo;
                        importData.endFrameNo = endFrameNo;
                        importData.startTimecode = startTimecode;
                        importData.endTimecode = endTimecode;
                        datas.Add(importData);
                    }

                    // A header row goes before this stream's rows only if one of them has no
                    // position. Its level is copied from that first generic row, which in this
                    // reader is always 1.
                    var generic = datas.FirstOrDefault(de => de.isGeneric());
                    if (generic != null)
                    {
                        var description = ImportBatonReportHelper.GetStreamHeader(x_streamnode.Attribute("name").GetValue(default(string)));
                        if (!description.IsNullOrEmpty())
                        {
                            importDatas.datas.Add(new ImportData() { description = description, level = generic.level });
                        }
                    }
                    importDatas.datas.AddRange(datas);
                }

                importDatas.reportType = ImportDatas.ReportType.BATON;

                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// License gate with its own flag; null here lets Import continue with the next reader.
        /// </summary>
        public static ImportDatas Import_Aurora(ImportReportParam param)
        {
            if (param == null) return null;
            if (!LicenseMgr.Instance().HasFlag(LicenseFlag.ANNOTATION_IMPORT_AURORA)) return null;

            return Import_Aurora_Internal(param);
        }

        /// <summary>
        /// Reads the XML report whose root is checked below. It produces ERROR rows from every
        /// Range under a ComplianceCheck, positioned by timecodes, then one generic summary row per
        /// summary error. The start timecode is not read directly; it is derived from the first
        /// position that carries both an absolute timecode and a start-relative one.
        /// </summary>
        public static ImportDatas Import_Aurora_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            if (!string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                // The text is read first so that an empty file can be told apart from bad XML. The
                // thrown exceptions are caught at the end and turn into null.
                var text = File.ReadAllText(path);
                if (text.IsNullOrEmpty())
                {
                    throw new Exception("Empty xml.");
                }

                var document = XDocument.Parse(text);
                if (document == null)
                {
                    throw new Exception("Invalid xml.");
                }
                document.StripNamespace();

                var x_AuroraReport = document.XPathSelectElement("/AuroraReport");
                if (x_AuroraReport == null) return null;

                string startTimecode = null;
                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;

                var x_JobInfo = x_AuroraReport.XPathSelectElement("JobInfo");
                if (x_JobInfo != null)
                {
                    var filepath = x_JobInfo.Attribute("Filepath");
                    if (filepath != null)
                    {
                        importDatas.videoFilepath = filepath.Value;
                    }
                }

                // The frame rate comes from the first stream whose StreamType attribute is
                // 'Video'. Without one, positions get timecodes but no frame numbers.
                var x_VideoStreamInfo = x_AuroraReport.XPathSelectElement("Streams/StreamInfo[@StreamType='Video']");
                if (x_VideoStreamInfo != null)
                {
                    importDatas.frameRate = x_VideoStreamInfo.Attribute("FrameRate").GetValue(default(double?));
                }

                // Converts a StartsAt or EndsAt element into a timecode and, when a frame rate is
                // known, a frame number. It closes over importDatas and the local startTimecode,
                // so the first successful call fixes the start timecode for every later call.
                // Later frame numbers are then counted with that start. Any exception, such as a
                // missing TCRrelativeToStart attribute or a timecode that does not convert, makes
                // it return null, and the row takes no position from this element.
                Func<XElement, ImportAuroraErrorPosition> getErrorPosition = (XElement x_Position) =>
                {
                    if (x_Position == null) return null;

                    try
                    {
                        var position = new ImportAuroraErrorPosition();
                        var tcr = x_Position.Attribute("TCR").GetValue(default(string));
                        var timecode = TimecodeData.ParseFromString(tcr);
                        position.timecode = timecode;
                        // A TCR that does not parse leaves timecode null; the position object is
                        // still returned, but with no frame number.
                        if (position.timecode != null)
                        {
                            // Without a frame rate only the timecode is returned, and
                            // startTimecode stays null.
                            if (!importDatas.frameRate.HasValue) return position;

                            double frameRate = importDatas.frameRate.Value;
                            if (startTimecode == null)
                            {
                                // The start is frame(TCR) minus frame(TCRrelativeToStart),
                                // converted back to a timecode with TCR's drop-frame flag.
                                // Example: if the two convert to 900025 and 25 frames, the start
                                // becomes the timecode for frame 900000.
                                var relativeTimecode = x_Position.Attribute("TCRrelativeToStart").Value;
                                long frame = VideoHelper.GetFrameFromTimecode(timecode, frameRate, null).Value;
                                long relativeFrame = VideoHelper.GetFrameFromTimecode(relativeTimecode, frameRate, null).Value;
                                startTimecode = VideoHelper.GetTimecodeStringFromFrame(frame - relativeFrame, frameRate, timecode.dropFrame, null);
                            }
                            position.frameNo = VideoHelper.GetFrameFromTimecode(tcr, frameRate, startTimecode).Value;
                        }
                        return position;
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                };

                // The // axes pick up Range elements at any depth under any ComplianceCheck, in
                // document order.
                var x_Ranges = x_AuroraReport.XPathSelectElements("//ComplianceCheck//Range");
                foreach (var x_Range in x_Ranges)
                {
                    var importData = new ImportData();
                    importData.level = (int)Level.ERROR;

                    // Both a Message attribute and a Message child element may be present, and the
                    // trimmed element text goes first. Example: element ' Loud ' with attribute
                    // 'ch 1' gives 'Loud ch 1'. A blank element text leaves the attribute text
                    // alone.
                    var message = x_Range.Attribute("Message").GetValue(default(string));
                    var elementMessage = x_Range.Element("Message").GetValue(default(string));
                    if (!elementMessage.IsNullOrEmpty(true))
                    {
                        message = elementMessage.Trim() + " " + message;
                    }
                    importData.description = message;

                    var x_StartsAt = x_Range.Element("StartsAt");
                    if (x_StartsAt != null)
                    {
                        var position = getErrorPosition(x_StartsAt);
                        if (position != null)
                        {
                            importData.startFrameNo = position.frameNo;
                            importData.startTimecode = position.timecode;
                        }
                    }

                    var x_EndsAt = x_Range.Element("EndsAt");
                    if (x_EndsAt != null)
                    {
                        var position = getErrorPosition(x_EndsAt);
                        if (position != null)
                        {
                            importData.endFrameNo = position.frameNo;
                            importData.endTimecode = position.timecode;
                        }
                    }

                    if (importData.startFrameNo.HasValue && !importData.endFrameNo.HasValue)
                    {
                        importData.endFrameNo = importData.startFrameNo;
                    }
                    else if (importData.endFrameNo.HasValue && !importData.startFrameNo.HasValue)
                    {
                        importData.startFrameNo = importData.endFrameNo;
                    }

                    importDatas.datas.Add(importData);
                }

                // Set after the loop because getErrorPosition fills the local only when needed. It
                // stays null if no position had both a frame rate and a usable relative timecode.
                importDatas.startTimecode = startTimecode;

                // Summary rows have no positions and no level, so they are generic rows with level
                // 0. Example: Count 3, Name 'N' and PercentOfClip 1.5 give '3 error(s) for N (1.5%
                // of clip)'.
                var summaryFormat = "{0} error(s) for {1} ({2}% of clip)";
                var x_SummaryErrors = x_AuroraReport.XPathSelectElements("//SummaryReport/Errors/Error");
                foreach (var x_SummaryError in x_SummaryErrors)
                {
                    var importData = new ImportData();
                    importData.description = string.Format(summaryFormat,
                        x_SummaryError.Attribute("Count").GetValue(default(string)),
                        x_SummaryError.Attribute("Name").GetValue(default(string)),
                        x_SummaryError.Attribute("PercentOfClip").GetValue(default(string))
                        );
                    importDatas.datas.Add(importData);
                }

                importDatas.reportType = ImportDatas.ReportType.AURORA;

                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static ImportDatas Import_QScan(ImportReportParam param)
        {
            if (param == null) return null;
            if (!LicenseMgr.Instance().HasFlag(LicenseFlag.ANNOTATION_IMPORT_QSCAN)) return null;

            return Import_QScan_Internal(param);
        }
        /// <summary>
        /// Reads the XML report whose root is checked below. FileInfo gives the path, start
        /// timecode and frame rate, and every Event at any depth under Events becomes one row, with
        /// severity names mapped to Level.
        /// </summary>
        public static ImportDatas Import_QScan_Internal(ImportReportParam param)
        {

            if (param == null) return null;

            string path = param.path;
            if (!string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                var text = File.ReadAllText(path);
                if (text != null)
                {
                    // Trimming before Parse lets a file with whitespace in front of its XML
                    // declaration still load, since XDocument.Parse rejects any text before the
                    // declaration.
                    text = text.Trim();
                }
                if (string.IsNullOrEmpty(text))
                {
                    throw new Exception("Empty xml.");
                }

                var document = XDocument.Parse(text);
                if (document == null)
                {
                    throw new Exception("Invalid xml.");
                }
                document.StripNamespace();

                var x_PFile = document.XPathSelectElement("/PFile");
                if (x_PFile == null) return null;

                // The severity lookup is exact and case-sensitive: 'CRITICAL' gives 1, while
                // 'critical' or any other unlisted value gets INFO.
                var severities = new Dictionary<string, Level>
                {
                    { "LOGGING", Level.INFO },
                    { "WARNING", Level.WARNING },
                    { "CRITICAL", Level.ERROR }
                };

                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;

                var x_FileInfo = x_PFile.XPathSelectElement("FileInfo");

                if (x_FileInfo != null)
                {
                    importDatas.videoFilepath = x_FileInfo.Element("Path").GetValue(default(string));

                    var x_StartTC = x_FileInfo.Element("StartTC").GetValue(default(string));
                    if (!x_StartTC.IsNullOrEmpty(true))
                    {
                        importDatas.startTimecode = x_StartTC;
                    }

                    var x_FrameRate = x_FileInfo.XPathSelectElement("Programs/Program/Streams/Stream/FrameRate");
                    if (x_FrameRate != null)
                    {
                        var frameRate_arr = x_FrameRate.GetValue(default(string)).Split('/');
                        if (frameRate_arr.Length == 1)
                        {
                            importDatas.frameRate = Convert.ToDouble(frameRate_arr[0]);
                        }
                        else if (frameRate_arr.Length == 2)
                        {
                            importDatas.frameRate = Convert.ToDouble(frameRate_arr[0]) / Convert.ToDouble(frameRate_arr[1]);
                        }
                    }
                }

                var x_Events = x_PFile.XPathSelectElements("Events//Event");
                foreach (var x_Event in x_Events)
                {
                    var importData = new ImportData();

                    var severityString = x_Event.Attribute("severity").GetValue(default(string));
                    importData.level = severities.ContainsKey(severityString) ? (int)severities[severityString] : (int)DEFAULT_LEVEL;

                    importData.description = x_Event.Element("Message").GetValue(default(string));

                    // Events without FrameStart keep no positions and are generic. Otherwise the
                    // end is the last frame covered: FrameStart 100 with FrameDuration 5 gives
                    // frames 100 to 104, and FrameDuration 0 gives an end of 99.
                    var x_FrameStart = x_Event.Element("FrameStart");
                    if (x_FrameStart != null)
                    {
                        importData.startFrameNo = x_FrameStart.GetValue(0L);
                        var frameDuration = x_Event.Element("FrameDuration").GetValue(0L);
                        importData.endFrameNo = importData.startFrameNo + frameDuration - 1;
                    }

                    importDatas.datas.Add(importData);
                }

                importDatas.reportType = ImportDatas.ReportType.QSCAN;

                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Maps an alert's level token to a Level value. Integers 0 and 1 give INFO and WARNING,
        /// and any other integer gives ERROR. The strings 'info' and 'warning', in any case, give
        /// INFO and WARNING, and any other string gives ERROR. A C# null, or a token of another
        /// type such as float, boolean or JSON null, throws; in the reader below that exception
        /// fails the whole import.
        /// </summary>
        public static int ConvertTelestreamCloudLevel(JToken level)
        {
            if (level == null) throw new ArgumentNullException(nameof(level));

            if (level.Type == JTokenType.Integer)
            {
                int levelInt = (int)level;
                if (levelInt == 0)
                {
                    return (int)Level.INFO;
                }
                else if (levelInt == 1)
                {
                    return (int)Level.WARNING;
                }
                else
                {
                    return (int)Level.ERROR;
                }
            }
            else if (level.Type == JTokenType.String)
            {
                string levelString = (string)level;
                if (levelString.Equals("info", StringComparison.OrdinalIgnoreCase))
                {
                    return (int)Level.INFO;
                }
                else if (levelString.Equals("warning", StringComparison.OrdinalIgnoreCase))
                {
                    return (int)Level.WARNING;
                }
                else
                {
                    return (int)Level.ERROR;
                }
            }
            else
            {
                throw new Exception("Invalid level type.");
            }
        }

        public static ImportDatas Import_TelestreamCloud(ImportReportParam param)
        {
            if (param == null) return null;
            if (!LicenseMgr.Instance().HasFlag(LicenseFlag.ANNOTATION_IMPORT_TELECLOUD)) return null;

            return Import_TelestreamCloud_Internal(param);
        }

        /// <summary>
        /// Reads a JSON report that has a file_info object and an alerts array. The frame rate and
        /// start timecode come from file_info. Each alert becomes one row whose level, positions
        /// and description depend on whether it has positions and whether it refers to a video or
        /// an audio stream. Several inconsistencies raise exceptions, which make the whole read
        /// return null instead of skipping the alert.
        /// </summary>
        public static ImportDatas Import_TelestreamCloud_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            // Same gate as the XML readers, with .json as this reader's own extension.
            if (!string.Equals(Path.GetExtension(path), ".json", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                var text = File.ReadAllText(path);
                if (text == null) return null;

                // JObject.Parse throws when the top level is not an object, for example XML text.
                // An object with no properties is not a report and gives null.
                var jro = Newtonsoft.Json.Linq.JObject.Parse(text);
                if (jro.Count == 0) return null;

                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;
                importDatas.videoFilepath = jro.GetValueFromJObjectWithProperty<string>("filepath");

                JObject fileInfoObj = null;
                // file_info is required and serves as the format check. It may be an object or a
                // string holding JSON, and an empty object gives null.
                var fileInfo = jro.SelectToken("file_info");
                if (fileInfo == null) return null;

                if (fileInfo.Type == JTokenType.Object && !fileInfo.HasValues) return null;
                if (fileInfo.GetType() == typeof(Newtonsoft.Json.Linq.JObject))
                {
                    fileInfoObj = fileInfo.ToObject<Newtonsoft.Json.Linq.JObject>();
                }
                else if (fileInfo.Type == JTokenType.String)
                {
                    fileInfoObj = JObject.Parse(fileInfo.ToString());
                }

                if (fileInfoObj != null && fileInfoObj.HasValues)
                {
                    // The JSON paths select the first Video entry's 'Frame Rate' and the
                    // Container's 'Start Timecode'; property names that contain spaces need the
                    // bracket form.
                    var videoFrameRateToken = fileInfoObj.SelectToken(@"Video[0]['Frame Rate']");
                    if (videoFrameRateToken != null)
                    {
                        importDatas.frameRate = videoFrameRateToken.GetValueFromJTokenNoProperty<double?>();
                    }

                    var timecodeToken = fileInfoObj.SelectToken(@"Container['Start Timecode']");
                    if (timecodeToken != null)
                    {
                        importDatas.startTimecode = timecodeToken.GetValueFromJTokenNoProperty<string>();
                    }
                }

                var datas = new List<ImportData>();

                // A missing alerts property gives null, which is treated as no alerts, and the
                // result then holds only file-level data.
                IEnumerable<JToken> alerts = jro["alerts"];
                foreach (var alert in alerts ?? Enumerable.Empty<JToken>())
                {
                    if (alert == null) continue;

                    var importData = new ImportData();
                    importData.level = ConvertTelestreamCloudLevel(alert["level"]);

                    // A start_timecode that TimecodeData does not parse is kept as a time instead,
                    // and the startTime setter then keeps it only in hh:mm:ss.fff form or as a
                    // number of seconds. Example: text '12.5' that is not parsed as a timecode
                    // becomes startTime '00:00:12.500'; '-' cannot become a time either, so both
                    // fields stay null.
                    var start_timecode_str = alert.GetValueFromJTokenWithProperty<string>("start_timecode");
                    importData.startTimecode = TimecodeData.ParseFromString(start_timecode_str);
                    if (importData.startTimecode == null)
                    {
                        importData.startTime = start_timecode_str;
                    }

                    var end_timecode_str = alert.GetValueFromJTokenWithProperty<string>("end_timecode");
                    importData.endTimecode = TimecodeData.ParseFromString(end_timecode_str);
                    if (importData.endTimecode == null)
                    {
                        importData.endTime = end_timecode_str;
                    }

                    // start and end are read as nullable longs. They are frame numbers except for
                    // audio-stream alerts, where the branch below treats them as sample positions.
                    long? start = alert.GetValueFromJTokenWithProperty<long?>("start");
                    importData.startFrameNo = start;
                    long? end = alert.GetValueFromJTokenWithProperty<long?>("end");
                    importData.endFrameNo = end;

                    // A '-' timecode paired with a 0 frame marks an unset position, so the 0 is
                    // dropped instead of being read as frame 0.
                    if (start_timecode_str == "-" && start == 0)
                    {
                        importData.startFrameNo = null;
                    }
                    if (end_timecode_str == "-" && end == 0)
                    {
                        importData.endFrameNo = null;
                    }

                    string location = alert.GetValueFromJTokenWithProperty<string>("location");

                    // A positioned alert on a video stream needs a frame rate, and without one
                    // this exception aborts the whole import. An alert counts as positioned here
                    // when it carries a frame, timecode or time.
                    if (!importData.isGeneric() && location.StartsWith("Video stream", StringComparison.OrdinalIgnoreCase))
                    {
                        if (importDatas.frameRate == null)
                        {
                            throw new Exception("Frame rate not found.");
                        }
                    }

                    // For positioned audio-stream alerts, start and end are sample positions, not
                    // frames. The number from 'Audio stream N' is matched against the Track field
                    // of file_info's Audio entries to find that track's Sample Rate. A missing
                    // number, Audio array, track or sample rate throws and fails the import.
                    if (!importData.isGeneric() && location.StartsWith("Audio stream", StringComparison.OrdinalIgnoreCase))
                    {
                        importData.startFrameNo = null;
                        importData.endFrameNo = null;

                        int? streamNo = null;
                        Match match = Regex.Match(location, @"Audio stream (\d+)");
                        if (match.Success && int.TryParse(match.Groups[1].Value, out int result))
                        {
                            streamNo = result;
                        }

                        if (streamNo == null)
                        {
                            throw new Exception("Audio stream number not found.");
                        }

                        var audioToken = fileInfoObj?["Audio"];
                        if (audioToken == null || audioToken.Type != JTokenType.Array)
                        {
                            throw new Exception("Audio track not found.");
                        }

                        var audio = ((JArray)audioToken).Cast<JObject>().Where(x => x["Track"] != null && (int)x["Track"] == streamNo).FirstOrDefault();
                        int? sampleRate = null;
                        if (audio != null)
                        {
                            sampleRate = audio.GetValueFromJTokenWithProperty<int?>("Sample Rate");
                        }

                        if (sampleRate == null)
                        {
                            throw new Exception("Sample rate not found.");
                        }
                        // Without a frame rate the samples cannot become frames. The alert is then
                        // placed by timecode when both timecodes parsed, or by time when both
                        // times were kept; otherwise no reference is set and the row keeps no
                        // frame numbers.
                        if (!importDatas.frameRate.HasValue)
                        {
                            if ((importData.startTimecode != null && importData.endTimecode != null))
                            {
                                importData.annotationTimeReference = AnnotationTimeReference.TIMECODE;
                            }
                            else if ((importData.startTime != null && importData.endTime != null))
                            {
                                importData.annotationTimeReference = AnnotationTimeReference.TIME;
                            }
                        }
                        else
                        {
                            if (start != null)
                            {
                                // Samples to frames: start 96000 at 25 fps with a 48000 Hz sample
                                // rate gives 96000 * 25 / 48000 = 50. The cast truncates, so 97919
                                // samples also gives frame 50. A sample rate of 0 with a non-zero
                                // position makes the result infinite and throws.
                                var startFrame = (double)start.Value * importDatas.frameRate.Value / sampleRate.Value;
                                if (double.IsInfinity(startFrame))
                                {
                                    throw new Exception("Invalid start frame number");
                                }
                                importData.startFrameNo = (long)startFrame;
                            }
                            if (end != null)
                            {
                                var endFrame = (double)end.Value * importDatas.frameRate.Value / sampleRate.Value;
                                if (double.IsInfinity(endFrame))
                                {
                                    throw new Exception("Invalid end frame number");
                                }
                                importData.endFrameNo = (long)endFrame;
                            }
                            if (importData.isGeneric())
                            {
                                throw new Exception("Invalid frame numbers");
                            }
                        }


                    }

                    // Runs after the audio conversion, so an audio alert with only a converted
                    // start also gets that frame as its end.
                    if (importData.startFrameNo != null && importData.endFrameNo == null)
                    {
                        importData.endFrameNo = importData.startFrameNo;
                    }
                    else if (importData.endFrameNo != null && importData.startFrameNo == null)
                    {
                        importData.startFrameNo = importData.endFrameNo;
                    }

                    // For a generic alert, the description lists every property except the four
                    // position fields, one 'name: json value' per line. Example:
                    // {"level":"info","location":"Container"} gives 'level: "info"' and 'location:
                    // "Container"' on two lines.
                    if (importData.isGeneric())
                    {
                        var values = new List<string>();
                        foreach (var value in alert.Children())
                        {
                            var property = (JProperty)value;
                            if (property.Name != "end" && property.Name != "end_timecode" && property.Name != "start" && property.Name != "start_timecode")
                            {
                                var str = property.Name + ": " + JsonConvert.SerializeObject(property.Value);
                                values.Add(str);
                            }
                        }

                        var str2 = string.Join(Environment.NewLine, values);
                        importData.description = str2;
                    }
                    else if (alert.GetValueFromJTokenWithProperty<string>("test_name") != null)
                    {
                        var testName = "Test Name: " + alert.GetValueFromJTokenWithProperty<string>("test_name");
                        importData.description = alert.GetValueFromJTokenWithProperty<string>("description") + Environment.NewLine + testName;
                    }
                    else
                    {
                        importData.description = alert.GetValueFromJTokenWithProperty<string>("description");
                    }

                    datas.Add(importData);
                }

                importDatas.datas.AddRange(datas);

                importDatas.reportType = ImportDatas.ReportType.TELESTREAM_CLOUD;
                importDatas.deleteAfterClose = param.deleteAfterImport;
                return importDatas;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Builds an AssetPackage for opening the video together with the report's audio and
        /// subtitle files. The video goes in as a file when AXPlayerController.IsRealFilePath
        /// accepts its path, and otherwise as a network stream URL. Each distinct audio path
        /// becomes its own audio channel and each distinct subtitle path one subtitle. Subtitle
        /// processing options come from the passed settings. Any exception returns null, which
        /// leaves the caller's assetPackage null.
        /// </summary>
        private static AssetPackage PrepareAssetPackage(AppSettings appSet, StateSettings stateSet, string qcReportFilePath, string videoFilePath, List<string> audioFilePaths, List<string> subtitleFilePaths)
        {
            try
            {
                var newAssetPackage = new AssetPackage();

                if (videoFilePath != null) videoFilePath = videoFilePath.Trim();

                if (AXPlayerController.IsRealFilePath(videoFilePath))
                {
                    newAssetPackage.videos.Add(new() { path = videoFilePath });
                }
                else
                {
                    newAssetPackage.networkStream = new()
                    {
                        Url = videoFilePath,
                    };
                }

                newAssetPackage.audioChannels = new();
                newAssetPackage.subtitles = new();

                newAssetPackage.enableEmbeddedAudio = true;
                newAssetPackage.enableEmbeddedSubtitle = true;
                newAssetPackage.openFilePath = videoFilePath;
                newAssetPackage.enableEmbeddedSubtitle = stateSet.browseAssets.enableEmbeddedSubtitle;
                newAssetPackage.enableSubtitlePreProcessing = appSet.subtitle.enableSubtitlePreProcessing;
                newAssetPackage.enableSubtitlePreProcessingForVideoSourceFile = appSet.subtitle.enableSubtitlePreProcessingForVideoSourceFile;
                newAssetPackage.enableSubtitlesDeepScan = appSet.subtitle.deepScan;

                newAssetPackage.qcReportFiles = new()
                {
                    new()
                    {
                        path = qcReportFilePath,
                    }
                };

                // Audio paths are trimmed, blanks dropped, duplicates removed ignoring case, and
                // any path equal to the video path (ignoring case) removed, so the video is not
                // loaded again as an audio track. Example: [' a.wav', 'A.WAV', '', video] gives
                // ['a.wav'], since Distinct keeps the first occurrence.
                List<string> audioPaths = audioFilePaths == null ? new List<string>() : audioFilePaths.Select(a => a?.Trim()).Where(a => !a.IsNullOrEmpty()).ToList();
                audioPaths = audioPaths.Distinct(StringComparer.OrdinalIgnoreCase).Where(a2 => !string.Equals(videoFilePath, a2, StringComparison.OrdinalIgnoreCase)).ToList();
                if (audioPaths.Count > 0)
                {
                    foreach (var audioPath in audioPaths)
                    {
                        newAssetPackage.audioChannels.Add(new()
                        {
                            audios = new()
                            {
                                new()
                                {
                                    path = audioPath
                                }
                            }
                        });
                    }
                }

                // Subtitle paths get the same clean-up as the audio paths above.
                List<string> subtitlePaths = subtitleFilePaths == null ? new List<string>() : subtitleFilePaths.Select(s => s?.Trim()).Where(s => !s.IsNullOrEmpty()).ToList();
                subtitlePaths = subtitlePaths.Distinct(StringComparer.OrdinalIgnoreCase).Where(s2 => !string.Equals(videoFilePath, s2, StringComparison.OrdinalIgnoreCase)).ToList();
                if (subtitlePaths.Count > 0)
                {
                    foreach (var subPath in subtitlePaths)
                    {
                        newAssetPackage.subtitles.Add(new()
                        {
                            path = subPath
                        });
                    }
                }

                return newAssetPackage;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Entry point used by Import; it forwards a non-null parameter to the reader below.
        /// </summary>
        public static ImportDatas Import_IrisXml(ImportReportParam param)
        {
            if (param == null) return null;
            return Import_IrisXml_Internal(param);
        }
        /// <summary>
        /// Reads the XML report whose root element is checked below. The report carries a QC result
        /// block, video, audio, subtitle and timecode info, annotations that map directly onto
        /// ImportData fields, and optional data-detection categories.
        /// </summary>
        public static ImportDatas Import_IrisXml_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            if (!string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                var doc = XDocument.Parse(File.ReadAllText(path));
                doc.StripNamespace();
                // The path has no leading slash, but it is evaluated from the document node, so it
                // selects the root element by name.
                var root = doc.XPathSelectElement("IrisQcReport");
                if (root == null) return null;

                XNamespace jsonNS = @"http://james.newtonking.com/projects/json";

                // Declaring Json.NET's json namespace prefix on the root lets SerializeXNode
                // recognise the json:Array attributes added below.
                root.Add(new XAttribute(XNamespace.Xmlns + "json", @"http://james.newtonking.com/projects/json"));

                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;

                var x_qcResult = root.XPathSelectElement("QCResult");
                if (x_qcResult != null)
                {
                    foreach (var element in x_qcResult.Elements())
                    {
                        // These four elements are marked as arrays so that a single child is still
                        // written as a JSON array rather than collapsed into a plain object.
                        if (element.Name.LocalName == "videos" || element.Name.LocalName == "audios" || element.Name.LocalName == "captions" || element.Name.LocalName == "subtitles")
                        {
                            element.Add(new XAttribute(jsonNS + "Array", true));
                        }
                    }
                    // The third argument omits the QCResult root, so the JSON holds its children
                    // directly.
                    var qcResult = Newtonsoft.Json.JsonConvert.SerializeXNode(x_qcResult, Newtonsoft.Json.Formatting.Indented, true);
                    // SerializeXNode writes every XML value as a JSON string; the replace turns
                    // quoted all-digit status values back into numbers, so '"status": "3"' becomes
                    // '"status": 3'. The pattern expects the one-space layout that Indented
                    // formatting produces.
                    qcResult = Regex.Replace(qcResult, @"""status"": ""(\d+)""", @"""status"": $1");
                    importDatas.qcResult = qcResult;
                }

                var x_video_info = doc.XPathSelectElement("/IrisQcReport/VideoInfo");
                if (x_video_info != null)
                {
                    // Only the first VideoData under Videos is read. When Videos is missing,
                    // Element returns null and the chained call throws, which the outer catch
                    // turns into a failed import.
                    var x_videoData = x_video_info.Element("Videos").Element("VideoData");
                    if (x_videoData != null)
                    {
                        var x_filename = x_videoData.Element("filename");
                        if (x_filename != null)
                        {
                            importDatas.videoFilepath = x_filename.Value;
                        }

                        var x_frame_rate = x_videoData.Element("frame_rate");
                        // double.TryParse uses the current culture; text it cannot read leaves
                        // frameRate null instead of failing.
                        if (x_frame_rate != null && double.TryParse(x_frame_rate.Value, out double x_frame_rate_val))
                        {
                            importDatas.frameRate = x_frame_rate_val;
                        }
                    }
                }

                // Assets are gathered only when the caller asked for them and a video path was
                // found. Blank audio and subtitle filenames are skipped here, and
                // PrepareAssetPackage then removes duplicates and any path equal to the video
                // path.
                if (param.getAssetPackage && importDatas.videoFilepath != null)
                {
                    var videoFilePath = importDatas.videoFilepath.Trim();

                    var audioFilePaths = new List<string>();
                    var x_audio_info = doc.XPathSelectElement("/IrisQcReport/AudioInfo");
                    if (x_audio_info != null)
                    {
                        var x_audioDataList = x_audio_info.Element("Audios").Elements("AudioData");
                        foreach (var x_audioData in x_audioDataList)
                        {
                            var x_filename = x_audioData.Element("filename");
                            if (x_filename != null)
                            {
                                var filename = x_filename.Value;
                                if (!filename.IsNullOrEmpty(true))
                                {
                                    audioFilePaths.Add(filename);
                                }
                            }
                        }
                    }

                    var subtitleFilePaths = new List<string>();
                    var x_subtitle_info = doc.XPathSelectElement("/IrisQcReport/SubtitlesInfo");
                    if (x_subtitle_info != null)
                    {
                        var x_subtitleDataList = x_subtitle_info.Element("Subtitles").Elements("SubtitleData");
                        foreach (var x_subtitleData in x_subtitleDataList)
                        {
                            var x_filename = x_subtitleData.Element("filename");
                            if (x_filename != null)
                            {
                                var filename = x_filename.Value;
                                if (!filename.IsNullOrEmpty(true))
                                {
                                    subtitleFilePaths.Add(filename);
                                }
                            }
                        }
                    }

                    var newAssetPackage = PrepareAssetPackage(AppSettingsManager.Instance.data, StateSettingsManager.Instance.data, path, videoFilePath, audioFilePaths, subtitleFilePaths);

                    importDatas.assetPackage = newAssetPackage;
                }

                // The first timecode track that is not the control timecode track and has a start
                // element sets the start timecode, and later tracks are ignored. Every track
                // visited must have a type element, since its Value is read before the start
                // check.
                var x_timecodeInfo = doc.XPathSelectElement("/IrisQcReport/TimecodeInfo");
                if (x_timecodeInfo != null)
                {
                    var x_timecodeTracks = x_timecodeInfo.Element("TimecodeTracks");
                    for (int i = 0; i < x_timecodeTracks.Elements().Count(); i++)
                    {
                        var element = x_timecodeTracks.Elements().ElementAt(i);
                        if (element.Element("type").Value == "Control Timecode Track (CTC)")
                        {
                            continue;
                        }
                        var x_start = element.Element("start");
                        if (x_start != null)
                        {
                            importDatas.startTimecode = x_start.Value;
                            break;
                        }
                    }
                }

                var datas = new List<ImportData>();

                var x_annotations = root.XPathSelectElement("AssetPackageInfo/Annotations");
                var x_annotationsWithSegmentData = root.XPathSelectElement("AssetPackageInfo/AnnotationsWithSegmentData");

                // A DataDetectionTypesInJsonString element supplies the category JSON directly.
                // When it is absent, the labels found in annotations are collected under
                // '<uncategorized>' and serialised after the loop.
                string dataDetectionListJsonString = null;
                var DataDetectionTypesInJsonString = root.XPathSelectElement("AssetPackageInfo/DataDetectionTypesInJsonString");
                if (DataDetectionTypesInJsonString != null)
                {
                    dataDetectionListJsonString = DataDetectionTypesInJsonString.Value;
                    importDatas.dataDetectionListJsonString = dataDetectionListJsonString;
                }

                var dataDetection = new DataDetection();
                dataDetection.dataDetectionTypes = new DataDetectionTypes();
                var unCategorized = "<uncategorized>";

                var elementsList = new List<XElement>();

                if (x_annotations != null)
                {
                    elementsList.Add(x_annotations);
                }
                if (x_annotationsWithSegmentData != null)
                {
                    elementsList.Add(x_annotationsWithSegmentData);
                }
                // Elements over the list yields the Annotation children of Annotations first, then
                // those of AnnotationsWithSegmentData, so both kinds are read in one pass.
                var x_annotationList = elementsList.Elements("Annotation");
                foreach (var x_annotation in x_annotationList)
                {
                    if (x_annotation != null)
                    {
                        var importData = new ImportData();

                        var x_type = x_annotation.Element("Type");
                        if (x_type != null)
                        {
                            // Any Type other than STANDARD, ignoring case, is taken as
                            // DATA_DETECTION; with no Type element the enum keeps its default
                            // value.
                            if (x_type.Value.Equals(ANNOTATION_TYPE.STANDARD.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                importData.annotationType = ANNOTATION_TYPE.STANDARD;
                            }
                            else
                            {
                                importData.annotationType = ANNOTATION_TYPE.DATA_DETECTION;
                            }
                        }

                        var x_positionReferenceType = x_annotation.Element("PositionReferenceType");
                        if (x_positionReferenceType != null)
                        {
                            var positionReference = x_positionReferenceType.Value;
                            // TIME and TIMECODE are matched ignoring case, and any other text
                            // falls back to FRAME; with no element the reference stays null.
                            if (positionReference.Equals(AnnotationTimeReference.TIME.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                importData.annotationTimeReference = AnnotationTimeReference.TIME;
                            }
                            else if (positionReference.Equals(AnnotationTimeReference.TIMECODE.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                importData.annotationTimeReference = AnnotationTimeReference.TIMECODE;
                            }
                            else
                            {
                                importData.annotationTimeReference = AnnotationTimeReference.FRAME;
                            }
                        }

                        if (importData.annotationType == ANNOTATION_TYPE.DATA_DETECTION)
                        {
                            var dataDetectionList = new List<string>();
                            var segmentData = x_annotation.Element("SegmentData");
                            if (segmentData != null)
                            {
                                var dataDetectionListElement = segmentData.Element("DataDetectionList");
                                if (dataDetectionListElement != null)
                                {
                                    foreach (var item in dataDetectionListElement.Elements())
                                    {
                                        dataDetectionList.Add(item.Value);
                                        // Labels are registered under '<uncategorized>' only when
                                        // the report supplied no category JSON, so supplied
                                        // categories are never mixed with derived ones.
                                        if (dataDetectionListJsonString == null)
                                        {
                                            dataDetection.dataDetectionTypes.AddDataDetectionType(unCategorized, item.Value);
                                        }
                                    }
                                }
                            }
                            importData.dataDetectionList = dataDetectionList;
                        }

                        var x_priority = x_annotation.Element("Priority");
                        if (x_priority != null)
                        {
                            // Priority is stored directly as the level, so its value need not be
                            // one of the Level members.
                            importData.level = x_priority.GetValue(0);
                        }

                        var x_messages = x_annotation.Element("Messages");
                        if (x_messages != null)
                        {
                            var messageList = new List<string>();
                            // Non-blank Text elements of all Message children are joined with
                            // Environment.NewLine as separator; when there are none, description
                            // stays null.
                            var x_text = x_messages.XPathSelectElements("Message/Text");
                            if (!x_text.IsNullOrEmpty())
                            {
                                foreach (var element in x_text)
                                {
                                    var messageText = element.Value;
                                    if (!messageText.IsNullOrEmpty(true))
                                    {
                                        messageList.Add(messageText);
                                    }
                                }
                            }
                            if (!messageList.IsNullOrEmpty())
                            {
                                importData.description = messageList.sJoin(Environment.NewLine);
                            }
                        }

                        var startAt = x_annotation.Element("StartAt");
                        if (startAt != null)
                        {
                            var x_frameNo = startAt.Element("FrameNo");
                            // A frame number that does not parse as a long is left unset.
                            // Timecodes go through TimecodeData.ParseFromString, and times go
                            // through the normalising hh:mm:ss.fff setter.
                            if (x_frameNo != null && long.TryParse(x_frameNo.Value, out long frameNo))
                            {
                                importData.startFrameNo = frameNo;
                            }

                            var x_timecode = startAt.Element("Timecode");
                            if (x_timecode != null)
                            {
                                TimecodeData x_timecodeData = TimecodeData.ParseFromString(x_timecode.Value);
                                importData.startTimecode = x_timecodeData;
                            }

                            var x_time = startAt.Element("Time");
                            if (x_time != null)
                            {
                                importData.startTime = x_time.Value;
                            }
                        }

                        var endAt = x_annotation.Element("EndAt");
                        if (endAt != null)
                        {
                            var x_frameNo = endAt.Element("FrameNo");
                            if (x_frameNo != null && long.TryParse(x_frameNo.Value, out long frameNo))
                            {
                                importData.endFrameNo = frameNo;
                            }

                            var x_timecode = endAt.Element("Timecode");
                            if (x_timecode != null)
                            {
                                TimecodeData x_timecodeData = TimecodeData.ParseFromString(x_timecode.Value);
                                importData.endTimecode = x_timecodeData;
                            }

                            var x_time = endAt.Element("Time");
                            if (x_time != null)
                            {
                                importData.endTime = x_time.Value;
                            }
                        }
                        datas.Add(importData);
                    }
                }

                // Derived categories are serialised only when some label was collected; otherwise
                // dataDetectionListJsonString stays as read from the report, or null.
                if (dataDetection.dataDetectionTypes != null && dataDetection.dataDetectionTypes.Count > 0)
                {
                    var data = JsonConvert.SerializeObject(dataDetection);
                    if (dataDetectionListJsonString == null)
                    {
                        importDatas.dataDetectionListJsonString = data;
                    }
                }

                // The list is assigned rather than appended to; datas started empty, so no earlier
                // rows are lost.
                importDatas.datas = datas;

                importDatas.reportType = ImportDatas.ReportType.IRIS_XML;

                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Entry point used by Import; it forwards a non-null parameter to the reader below.
        /// </summary>
        public static ImportDatas Import_IrisJson(ImportReportParam param)
        {
            if (param == null) return null;
            return Import_IrisJson_Internal(param);
        }
        /// <summary>
        /// Reads a JSON report with QCResult, VideoInfo, TimecodeInfo and AssetPackageInfo sections
        /// and produces the same kinds of rows as the XML reader above. Values come straight from
        /// tokens, so no array marking or status rewrite is applied.
        /// </summary>
        public static ImportDatas Import_IrisJson_Internal(ImportReportParam param)
        {
            if (param == null) return null;

            string path = param.path;
            if (!string.Equals(Path.GetExtension(path), ".json", StringComparison.OrdinalIgnoreCase))
            {
                bool support = false;
                if (!IsExcluedParsableFileFormat(path))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Length < 104857600)
                        {
                            support = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!support) return null;
            }

            try
            {
                var text = File.ReadAllText(path);
                if (text == null) return null;
                var root = Newtonsoft.Json.Linq.JObject.Parse(text);
                // An empty top-level object is not a report. JObject.Parse throws for text that is
                // not a JSON object, such as XML, and the catch turns that into null.
                if (root.Count == 0) return null;

                var importDatas = new ImportDatas();
                importDatas.importedFilepath = path;

                var qcResult = root.SelectToken("QCResult");
                // QCResult is kept only when the token has content.
                if (qcResult != null && qcResult.HasValues)
                {
                    importDatas.qcResult = qcResult.GetValueFromJTokenNoProperty<string>();
                }

                // Only the first entry of VideoInfo.Videos supplies the video path and frame rate.
                var videoInfo = root.SelectToken(@"VideoInfo.Videos[0].filename");
                if (videoInfo != null)
                {
                    importDatas.videoFilepath = videoInfo.Value<string>();
                }

                var videoFrameRate = root.SelectToken(@"VideoInfo.Videos[0].frame_rate");
                if (videoFrameRate != null)
                {
                    importDatas.frameRate = videoFrameRate.GetValueFromJTokenNoProperty<double?>();
                }

                if (param.getAssetPackage && importDatas.videoFilepath != null)
                {
                    var videoFilePath = importDatas.videoFilepath.Trim();
                    var audioFilePaths = new List<string>();
                    var audioInfo = root.SelectToken(@"/IrisQcReport/AudioInfo");
                    if (audioInfo != null)
                    {
                        var audiolist = audioInfo.SelectToken(@"Audios").SelectTokens("AudioData");
                        foreach (var item in audiolist)
                        {
                            var filepath = item.SelectToken("filename");
                            if (filepath != null)
                            {
                                var audioPath = filepath.Value<string>();
                                if (!audioPath.IsNullOrEmpty(true))
                                {
                                    audioFilePaths.Add(audioPath);
                                }
                            }
                        }
                    }

                    var subtitleFilePaths = new List<string>();
                    var subtitleInfo = root.SelectToken(@"/IrisQcReport/SubtitlesInfo");
                    if (subtitleInfo != null)
                    {
                        var subtitlelist = subtitleInfo.SelectToken(@"Subtitles").SelectTokens("SubtitleData");
                        foreach (var item in subtitlelist)
                        {
                            var filepath = item.SelectToken("filename");
                            if (filepath != null)
                            {
                                var subtitlePath = filepath.Value<string>();
                                if (!subtitlePath.IsNullOrEmpty(true))
                                {
                                    subtitleFilePaths.Add(subtitlePath);
                                }
                            }
                        }
                    }

                    var newAssetPackage = PrepareAssetPackage(AppSettingsManager.Instance.data, StateSettingsManager.Instance.data, path, videoFilePath, audioFilePaths, subtitleFilePaths);

                    importDatas.assetPackage = newAssetPackage;
                }

                var timecodeInfo = root.SelectToken("TimecodeInfo.TimecodeTracks");
                if (timecodeInfo != null)
                {
                    // Walks the timecode tracks in order, skipping the control timecode track; the
                    // first one with a start token sets the start timecode. Every track visited
                    // must have a type token, since its value is read before the start check.
                    for (int j = 0; j < timecodeInfo.Count(); j++)
                    {
                        if (timecodeInfo[j].SelectToken("type").Value<string>() == "Control Timecode Track (CTC)")
                        {
                            continue;
                        }
                        var start = timecodeInfo[j].SelectToken("start");
                        if (start != null)
                        {
                            importDatas.startTimecode = start.GetValueFromJTokenNoProperty<string>();
                            break;
                        }
                    }
                }

                var dataDetectionTypesInJsonString = root.SelectToken(@"AssetPackageInfo.DataDetectionTypesInJsonString");
                string dataDetectionListJsonString = null;
                if (dataDetectionTypesInJsonString != null)
                {
                    // Only a non-empty string is stored on importDatas; an empty one leaves the
                    // property null.
                    dataDetectionListJsonString = dataDetectionTypesInJsonString != null ? dataDetectionTypesInJsonString.Value<string>() : null;
                    if (!string.IsNullOrEmpty(dataDetectionListJsonString))
                    {
                        importDatas.dataDetectionListJsonString = dataDetectionListJsonString;
                    }
                }

                var dataDetection = new DataDetection();
                dataDetection.dataDetectionTypes = new DataDetectionTypes();
                var unCategorized = "<uncategorized>";

                var datas = new List<ImportData>();
                var annotations = root.SelectToken(@"AssetPackageInfo.Annotations");
                var annotationWithSegmentData = root.SelectToken(@"AssetPackageInfo.AnnotationsWithSegmentData");

                var elementsList = new List<JToken>();

                if (annotations != null)
                {
                    // AddRange over a JToken enumerates its children, so each array element
                    // becomes one annotation, and plain annotations are read before those with
                    // segment data.
                    elementsList.AddRange(annotations);
                }
                if (annotationWithSegmentData != null)
                {
                    elementsList.AddRange(annotationWithSegmentData);
                }

                foreach (var element in elementsList ?? Enumerable.Empty<JToken>())
                {
                    if (element != null)
                    {
                        var importData = new ImportData();

                        var type = element.GetValueFromJTokenWithProperty<string>("Type");
                        if (type.Equals(ANNOTATION_TYPE.STANDARD.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            importData.annotationType = ANNOTATION_TYPE.STANDARD;
                        }
                        else
                        {
                            importData.annotationType = ANNOTATION_TYPE.DATA_DETECTION;
                        }

                        var positionReferenceType = element.GetValueFromJTokenWithProperty<string>("PositionReferenceType");
                        if (positionReferenceType.Equals(AnnotationTimeReference.TIME.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            importData.annotationTimeReference = AnnotationTimeReference.TIME;
                        }
                        else if (positionReferenceType.Equals(AnnotationTimeReference.TIMECODE.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            importData.annotationTimeReference = AnnotationTimeReference.TIMECODE;
                        }
                        else
                        {
                            importData.annotationTimeReference = AnnotationTimeReference.FRAME;
                        }

                        if (importData.annotationType == ANNOTATION_TYPE.DATA_DETECTION)
                        {
                            var dataDetectionList = new List<string>();
                            var segmentData = element.SelectToken("SegmentData.DataDetectionList");
                            if (segmentData != null)
                            {
                                foreach (var dataDetectionElement in segmentData)
                                {
                                    if (dataDetectionElement != null)
                                    {
                                        var dataDetectionValue = dataDetectionElement.GetValueFromJTokenNoProperty<string>();
                                        dataDetectionList.Add(dataDetectionValue);
                                        // This test reads importDatas rather than the local
                                        // string, so an empty DataDetectionTypesInJsonString still
                                        // lets labels be collected under '<uncategorized>' and
                                        // serialised after the loop.
                                        if (importDatas.dataDetectionListJsonString == null)
                                        {
                                            dataDetection.dataDetectionTypes.AddDataDetectionType(unCategorized, dataDetectionValue);
                                        }
                                    }
                                }
                            }
                            importData.dataDetectionList = dataDetectionList;
                        }

                        // Priority is read as an int and stored as the level, as in the XML form.
                        importData.level = element.GetValueFromJTokenWithProperty<int>("Priority");

                        var startAt = element.SelectToken("StartAt");
                        // StartAt and EndAt are read without a null check, and their positions are
                        // copied as given, with no mirroring of one-sided ranges.
                        var timecode = startAt.GetValueFromJTokenWithProperty<string>("Timecode");
                        importData.startTimecode = TimecodeData.ParseFromString(timecode);

                        var frameNo = startAt.GetValueFromJTokenWithProperty<long?>("FrameNo");
                        importData.startFrameNo = frameNo;

                        importData.startTime = startAt.GetValueFromJTokenWithProperty<string>("Time");

                        var endAt = element.SelectToken("EndAt");
                        string endtimecode = endAt.GetValueFromJTokenWithProperty<string>("Timecode");
                        importData.endTimecode = TimecodeData.ParseFromString(endtimecode);

                        var endframeNo = endAt.GetValueFromJTokenWithProperty<long?>("FrameNo");
                        importData.endFrameNo = endframeNo;

                        importData.endTime = endAt.GetValueFromJTokenWithProperty<string>("Time");

                        var messageList = new List<string>();
                        var messages = element.SelectToken("Messages");
                        foreach (var message in messages ?? Enumerable.Empty<JToken>())
                        {
                            if (message != null)
                            {
                                var messageText = message.GetValueFromJTokenWithProperty<string>("Text");
                                messageList.Add(messageText);
                            }
                        }
                        // All message texts are joined with Environment.NewLine; unlike the XML
                        // form, blank texts are not filtered out.
                        importData.description = String.Join(Environment.NewLine, messageList);

                        datas.Add(importData);
                    }
                }

                if (dataDetection.dataDetectionTypes != null && dataDetection.dataDetectionTypes.Count > 0)
                {
                    var data = JsonConvert.SerializeObject(dataDetection);
                    if (importDatas.dataDetectionListJsonString == null)
                    {
                        importDatas.dataDetectionListJsonString = data;
                    }
                }

                importDatas.datas.AddRange(datas);

                importDatas.reportType = ImportDatas.ReportType.IRIS_JSON;

                importDatas.deleteAfterClose = param.deleteAfterImport;

                return importDatas;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Result of the position closure in the range reader: timecode is the parsed TCR, and
        /// frameNo is counted using the derived start timecode. frameNo stays null when no frame
        /// rate is known or TCR did not parse.
        /// </summary>
        public class ImportAuroraErrorPosition
        {
            public long? frameNo;
            public TimecodeData timecode;
        }
    }
}
