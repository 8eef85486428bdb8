/*
 * Runs a frame-by-frame comparison of two media sources, each loaded in its own player controller,
 * and then shows and exports the differences. StartCompareFileDifference loads both sources,
 * records their mark range and asks the main player to write a frame list for each source into
 * temp files. The player's MediaMatchEvent then reports progress, and on COMPLETED the lists are
 * parsed into diffs, timeline markers and position mappings. Single-file sources are then reloaded
 * as segmented packages padded with blank video, so both play in step on one timeline. Navigation,
 * position conversion and the exports all read those markers and mappings, and a new source
 * package in either player clears them through Reset. Exports serialize the result to JSON and
 * convert it to XML, which XSLT turns into HTML for the PDF, or they write one CSV per source.
 */
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.TimelineManager;
using CommonControls.Controls.MainPlayer.Dialog.MediaMatch;
using CommonControls.Controls.MainPlayer.Timeline;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using IXVELIO.Video;
using TimecodeData = IXVELIO.Video.TimecodeData;
using IXVELIO.WPF.PropertyValueChangedMonitor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.Xsl;
using Xceed.Wpf.AvalonDock.Layout;

using static CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff.FileDiffHelper.DiffResult;

namespace CommonControls.Code.MainPlayer.CompareFileDifference
{
    public class CompareFileDifferenceManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Main player, which plays source 1. It also supplies the other two controllers through
        /// its Comparison_* values, and its MediaMatch analysis is what produces the frame lists
        /// for both sources.
        /// </summary>
        private AXPlayerController axPlayerController;
        /// <summary>
        /// Player for source 2. Its PropertyChanged events feed assetPackage_source2 and
        /// assetMetadata_source2, and its frame count and rate are read when the diff is parsed.
        /// </summary>
        private AXPlayerController axPlayerController_CompareSource;
        /// <summary>
        /// Player of the result view. Marker navigation and GoToPosition seek this controller, and
        /// Reset and StartCompareFileDifference switch its MediaMatch_SyncEnable on.
        /// </summary>
        private AXPlayerController axPlayerController_ForResult;

        #region mainDockingManager
        /// <summary>
        /// Cached docking manager, fetched from the singleton the first time the property below is
        /// read.
        /// </summary>
        private MainDockingManager _mainDockingManager;
        private MainDockingManager mainDockingManager
        {
            get
            {
                if (_mainDockingManager == null)
                {
                    _mainDockingManager = MainDockingManager.Instance();
                }
                return _mainDockingManager;
            }
        }
        #endregion

        /// <summary>
        /// Marker attribute with no members. JsonSerializeContractResolver skips any property that
        /// carries it, so a field can stay on the in-memory result while being left out of the XML
        /// and PDF report.
        /// </summary>
        public class JsonIgnoreInExportReportAttribute : Attribute
        {

        }

        #region compareFileDifferenceWork
        /// <summary>
        /// Backing field of the current run. It is null until a comparison starts, and Reset sets
        /// it back to null when either player loads a new original package.
        /// </summary>
        private CompareFileDifferenceWork _compareFileDifferenceWork;

        /// <summary>
        /// State of one comparison run, created fresh by each StartCompareFileDifference. It holds
        /// the temp file paths, the mark range of each source, the raw player status and progress,
        /// the manager's own stage and, after a successful parse, the result.
        /// </summary>
        public class CompareFileDifferenceWork: ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Stages of a run as seen by the manager. The code in this class sets
            /// AnalyzingAssetPackagesFrames_ByOCX at start,
            /// AnalyzingFrameDifferences_ByDiffPatchParser while parsing, and then one of the three
            /// end states Completed, Cancelled or Fail.
            /// </summary>
            public enum WorkStatus
            {
                Started,

                LoadingAssetPackages,

                AnalyzingAssetPackagesFrames_ByOCX,

                AnalyzingFrameDifferences_ByDiffPatchParser,

                LoadingCompositeAssetPackages,



                Completed,

                Cancelled,

                Fail
            }

            /// <summary>
            /// Raw status taken from the player's MediaMatchEvent. Each event writes it before
            /// workStatus is decided, so it can read CANCELLED while workStatus stays in the
            /// parsing stage.
            /// </summary>
            private AXPlayerWrapper.MediaMatchStatusChanged _status;
            public AXPlayerWrapper.MediaMatchStatusChanged status
            {
                get { return _status; }
                set
                {
                    if (_status == value) return;
                    _status = value;
                    OnPropertyChanged("status");
                }
            }

            /// <summary>
            /// Analysis progress, updated only by ANALYSING events from the event's percentage.
            /// </summary>
            private long _progressInPercent = 0;
            public long progressInPercent
            {
                get { return _progressInPercent; }
                set
                {
                    if (_progressInPercent == value) return;
                    _progressInPercent = value;
                    OnPropertyChanged("progressInPercent");
                }
            }

            /// <summary>
            /// Unique temp .txt path under Compare_TempDir that the player writes the source 1
            /// frame list to. The parse deletes it in its finally block, whatever the outcome.
            /// </summary>
            private string _source1_outputFile;
            public string source1_outputFile
            {
                get { return _source1_outputFile; }
                set
                {
                    if (String.Equals(_source1_outputFile, value, StringComparison.Ordinal)) return;
                    _source1_outputFile = value;
                    OnPropertyChanged("source1_outputFile");
                }
            }

            /// <summary>
            /// Counterpart of source1_outputFile for the compare-source player, deleted in the same
            /// finally block.
            /// </summary>
            private string _source2_outputFile;
            public string source2_outputFile
            {
                get { return _source2_outputFile; }
                set
                {
                    if (String.Equals(_source2_outputFile, value, StringComparison.Ordinal)) return;
                    _source2_outputFile = value;
                    OnPropertyChanged("source2_outputFile");
                }
            }

            /// <summary>
            /// First frame of the analysed range of source 1, or null when playback starts at frame
            /// 0. It sets the frame count passed to the parser, and it is added back when positions
            /// or report frame numbers are turned into positions in the full file.
            /// </summary>
            private long? _source1_markIn;
            public long? source1_markIn
            {
                get { return _source1_markIn; }
                set
                {
                    if (Nullable.Equals(_source1_markIn, value)) return;
                    _source1_markIn = value;
                    OnPropertyChanged("source1_markIn");
                }
            }

            /// <summary>
            /// Last frame of the analysed range of source 1, or null when the range runs to the
            /// last frame of the file. When only the mark in is set, the parse uses totalFrames - 1
            /// in its place.
            /// </summary>
            private long? _source1_markOut;
            public long? source1_markOut
            {
                get { return _source1_markOut; }
                set
                {
                    if (Nullable.Equals(_source1_markOut, value)) return;
                    _source1_markOut = value;
                    OnPropertyChanged("source1_markOut");
                }
            }

            /// <summary>
            /// Source 2 counterpart of source1_markIn, taken from the compare-source player's
            /// playStartFrame.
            /// </summary>
            private long? _source2_markIn;
            public long? source2_markIn
            {
                get { return _source2_markIn; }
                set
                {
                    if (Nullable.Equals(_source2_markIn, value)) return;
                    _source2_markIn = value;
                    OnPropertyChanged("source2_markIn");
                }
            }

            /// <summary>
            /// Source 2 counterpart of source1_markOut, taken from the compare-source player's
            /// playEndFrame.
            /// </summary>
            private long? _source2_markOut;
            public long? source2_markOut
            {
                get { return _source2_markOut; }
                set
                {
                    if (Nullable.Equals(_source2_markOut, value)) return;
                    _source2_markOut = value;
                    OnPropertyChanged("source2_markOut");
                }
            }

            /// <summary>
            /// True for the three end states. The CANCELLED event handler checks it so that a late
            /// cancel cannot overwrite Fail, Completed or an earlier Cancelled.
            /// </summary>
            public bool isFinished()
            {
                switch (workStatus)
                {
                    case WorkStatus.Fail:
                    case WorkStatus.Cancelled:
                    case WorkStatus.Completed:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Manager-side stage of the run. The MediaMatchEvent handler reads it to decide
            /// whether a CANCELLED event may end the run.
            /// </summary>
            private WorkStatus _workStatus;
            public WorkStatus workStatus
            {
                get { return _workStatus; }
                set
                {
                    if (_workStatus == value) return;
                    _workStatus = value;
                    OnPropertyChanged("workStatus");
                }
            }

            /// <summary>
            /// Filled only after the diff parse succeeds. CanExportResult reads it, but this setter
            /// notifies only the run object, so the parse raises CanExportResult on the manager
            /// itself.
            /// </summary>
            private Result _result;
            public Result result
            {
                get { return _result; }
                set
                {
                    if (Object.Equals(_result, value)) return;
                    _result = value;
                    OnPropertyChanged("result");
                }
            }

            /// <summary>
            /// Snapshot of a finished comparison: the length of the shared timeline plus one
            /// SourceResult per side. ExportDiffInXml and the CSV export read from it.
            /// </summary>
            public class Result: ObjectWithApplyDefaultValue
            {
                #region TimelineTotalNoOfFrames
                /// <summary>
                /// Length of the shared timeline: the larger of the two sources' frame counts after
                /// adding each source's timeline offset from the diff result.
                /// </summary>
                private long _TimelineTotalNoOfFrames;
                public long TimelineTotalNoOfFrames
                {
                    get { return _TimelineTotalNoOfFrames; }
                    set
                    {
                        if (_TimelineTotalNoOfFrames == value) return;
                        _TimelineTotalNoOfFrames = value;
                        OnPropertyChanged("TimelineTotalNoOfFrames");
                    }
                }
                #endregion

                #region Source1
                private SourceResult _Source1;
                public SourceResult Source1
                {
                    get { return _Source1; }
                    set
                    {
                        if (Object.Equals(_Source1, value)) return;
                        _Source1 = value;
                        OnPropertyChanged("Source1");
                    }
                }

                #endregion

                #region Source2
                private SourceResult _Source2;
                public SourceResult Source2
                {
                    get { return _Source2; }
                    set
                    {
                        if (Object.Equals(_Source2, value)) return;
                        _Source2 = value;
                        OnPropertyChanged("Source2");
                    }
                }
                #endregion

                public Result()
                {

                }

                /// <summary>
                /// Per-source part of the result. The parse copies the start timecode by JSON
                /// cloning, so later timecode changes on the player leave the result unchanged.
                /// </summary>
                public class SourceResult
                {
                    public double FrameRate { get; set; }

                    public bool IsDropFrame { get; set; }

                    public TimecodeData StartTimecode { get; set; }

                    public AssetMetadata AssetMetadata { get; set; }

                    public List<Diff> Diffs { get; set; }

                    /// <summary>
                    /// Marked with JsonIgnoreInExportReport, so the mapping stays in memory for the
                    /// run but is left out of the serialized report.
                    /// </summary>
                    [JsonIgnoreInExportReport]
                    public FileDiffHelper.DiffResult.PositionMapping PositionMapping { get; set; }
                }
            }

        }

        /// <summary>
        /// Attached as ExtData to each timeline marker, so the playback builders can get from a
        /// marker back to the diff it was made from.
        /// </summary>
        public class CompareFileDifference_MarkerData : ObjectWithApplyDefaultValue
        {
            private FileDiffHelper.DiffResult.Diff _diff;
            public FileDiffHelper.DiffResult.Diff diff
            {
                get { return _diff; }
                set
                {
                    if (Object.Equals(_diff, value)) return;
                    _diff = value;
                    OnPropertyChanged("diff");
                }
            }
        }

        #region compareFileDifferenceWork
        /// <summary>
        /// Raises CanExportResult as well, because that flag depends on the run object.
        /// CompareFileDifferenceManager_PropertyChanged raises it a second time for the same
        /// change.
        /// </summary>
        public CompareFileDifferenceWork compareFileDifferenceWork
        {
            get { return _compareFileDifferenceWork; }
            set
            {
                if (Object.Equals(_compareFileDifferenceWork, value)) return;
                _compareFileDifferenceWork = value;
                OnPropertyChanged("CanExportResult");
                OnPropertyChanged("compareFileDifferenceWork");
            }
        }
        #endregion

        #region compareFileDifference_Prompt
        /// <summary>
        /// Modal progress dialog shown in GUI mode while the player analyses. The COMPLETED handler
        /// closes and clears it, and Win_Closed clears it when the user closes it.
        /// </summary>
        private CompareFileDifference_Prompt _compareFileDifference_Prompt;
        private CompareFileDifference_Prompt compareFileDifference_Prompt
        {
            get { return _compareFileDifference_Prompt; }
            set
            {
                if (Object.Equals(_compareFileDifference_Prompt, value)) return;
                _compareFileDifference_Prompt = value;
                OnPropertyChanged("compareFileDifference_Prompt");
            }
        }
        #endregion

        #endregion

        #region media files

        #region blankVideoPath
        /// <summary>
        /// Path of blank.mp4 in the application directory, built on first use. Blank segments of
        /// this file fill the timeline where one source has no frames for a span the other source
        /// has.
        /// </summary>
        private static string _blankVideoPath;
        public static string blankVideoPath
        {
            get
            {
                if (_blankVideoPath == null)
                {
                    _blankVideoPath = Path.Combine(Config.Paths.ApplicationDirectory, "blank.mp4");
                }
                return _blankVideoPath;
            }
        }
        #endregion

        #region blankMxfVideoPath
        /// <summary>
        /// MXF counterpart of the blank filler. It is chosen whenever the source asset's extension
        /// is .mxf, so the blank segments use the same container as the segments around them.
        /// </summary>
        private static string _blankMxfVideoPath;
        public static string blankMxfVideoPath
        {
            get
            {
                if (_blankMxfVideoPath == null)
                {
                    _blankMxfVideoPath = Path.Combine(Config.Paths.ApplicationDirectory, "blank.mxf");
                }
                return _blankMxfVideoPath;
            }
        }
        #endregion

        /// <summary>
        /// True only when the trimmed path equals either blank filler path, ignoring case. A null
        /// or empty path gives false before any trimming happens.
        /// </summary>
        public static bool IsBlankVideoFile(string filePath)
        {
            if (filePath.IsNullOrEmpty()) return false;
            string fp = filePath.Trim();
            if (fp.Equals(blankVideoPath, StringComparison.OrdinalIgnoreCase) ||
                fp.Equals(blankMxfVideoPath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        #region Compare_TempFileHandle

        #region Compare_TempDir
        /// <summary>
        /// Folder named Compare under the application temp directory, which holds the frame lists.
        /// It is created on first access; an exception during creation is caught and ignored, and
        /// the path is cached and returned either way.
        /// </summary>
        private static string _Compare_TempDir;
        public static string Compare_TempDir
        {
            get
            {
                if (_Compare_TempDir == null)
                {
                    _Compare_TempDir = Path.Combine(Config.Paths.AppTempDirectory, "Compare");
                    try
                    {
                        DirectoryHelper.CreateDirectoryIfNotExist(_Compare_TempDir);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                return _Compare_TempDir;
            }
        }
        #endregion

        #endregion

        #endregion

        #region positionMapping_source1
        /// <summary>
        /// Mapping for source 1 between 1-based timeline positions and 1-based source positions, as
        /// produced by the diff parser. It is null before a successful parse and after Reset. The
        /// position converters and the playback builders read it.
        /// </summary>
        private FileDiffHelper.DiffResult.PositionMapping _positionMapping_source1;
        public FileDiffHelper.DiffResult.PositionMapping positionMapping_source1
        {
            get { return _positionMapping_source1; }
            set
            {
                if (Object.Equals(_positionMapping_source1, value)) return;
                _positionMapping_source1 = value;
                OnPropertyChanged("positionMapping_source1");
            }
        }
        #endregion

        #region positionMapping_source2
        /// <summary>
        /// Source 2 mapping, with the same rules as positionMapping_source1.
        /// </summary>
        private FileDiffHelper.DiffResult.PositionMapping _positionMapping_source2;
        public FileDiffHelper.DiffResult.PositionMapping positionMapping_source2
        {
            get { return _positionMapping_source2; }
            set
            {
                if (Object.Equals(_positionMapping_source2, value)) return;
                _positionMapping_source2 = value;
                OnPropertyChanged("positionMapping_source2");
            }
        }
        #endregion

        #region fileDifference_Source1_TimelineMarkers
        /// <summary>
        /// Markers made from source 1 diffs. All first, last, previous and next navigation runs on
        /// this list alone, so the setter raises every CanGoTo flag.
        /// </summary>
        private ObservableCollection_WithLockObj<TimelineMarker> _fileDifference_Source1_TimelineMarkers;
        public ObservableCollection_WithLockObj<TimelineMarker> fileDifference_Source1_TimelineMarkers
        {
            get { return _fileDifference_Source1_TimelineMarkers; }
            set
            {
                if (Object.Equals(_fileDifference_Source1_TimelineMarkers, value)) return;
                _fileDifference_Source1_TimelineMarkers = value;
                OnPropertyChanged("CanGoToFirstMarker");
                OnPropertyChanged("CanGoToLastMarker");
                OnPropertyChanged("CanGoToPreviousMarker");
                OnPropertyChanged("CanGoToNextMarker");
                OnPropertyChanged("fileDifference_Source1_TimelineMarkers");
            }
        }
        #endregion

        #region fileDifference_Source2_TimelineMarkers
        /// <summary>
        /// Markers made from source 2 diffs. Only the playback builders read them, so no navigation
        /// flag is raised.
        /// </summary>
        private ObservableCollection_WithLockObj<TimelineMarker> _fileDifference_Source2_TimelineMarkers;
        public ObservableCollection_WithLockObj<TimelineMarker> fileDifference_Source2_TimelineMarkers
        {
            get { return _fileDifference_Source2_TimelineMarkers; }
            set
            {
                if (Object.Equals(_fileDifference_Source2_TimelineMarkers, value)) return;
                _fileDifference_Source2_TimelineMarkers = value;
                OnPropertyChanged("fileDifference_Source2_TimelineMarkers");
            }
        }
        #endregion

        #region assetPackage_source1
        /// <summary>
        /// Last original package (not one built for comparison) loaded in the main player. The
        /// setter raises CanDoCompar because that flag reads this value.
        /// </summary>
        private AssetPackage _assetPackage_source1;
        public AssetPackage assetPackage_source1
        {
            get { return _assetPackage_source1; }
            set
            {
                if (Object.Equals(_assetPackage_source1, value)) return;
                _assetPackage_source1 = value;
                OnPropertyChanged("CanDoCompar");
                OnPropertyChanged("assetPackage_source1");
            }
        }
        #endregion

        #region assetPackage_source2
        /// <summary>
        /// Last original package loaded in the compare-source player. StartCompareFileDifference
        /// reloads it when that player holds nothing or a comparison package.
        /// </summary>
        private AssetPackage _assetPackage_source2;
        public AssetPackage assetPackage_source2
        {
            get { return _assetPackage_source2; }
            set
            {
                if (Object.Equals(_assetPackage_source2, value)) return;
                _assetPackage_source2 = value;
                OnPropertyChanged("assetPackage_source2");
            }
        }
        #endregion

        #region assetMetadata_source1
        /// <summary>
        /// Metadata of source 1, copied only while the main player holds an original package, so
        /// reloading a comparison package keeps the metadata of the original.
        /// </summary>
        private AssetMetadata _assetMetadata_source1;
        public AssetMetadata assetMetadata_source1
        {
            get { return _assetMetadata_source1; }
            set
            {
                if (Object.Equals(_assetMetadata_source1, value)) return;
                _assetMetadata_source1 = value;
                OnPropertyChanged("assetMetadata_source1");
            }
        }
        #endregion

        #region assetMetadata_source2
        /// <summary>
        /// Metadata of source 2, copied under the same rule. The setter raises CanDoCompar because
        /// that flag also reads this value.
        /// </summary>
        private AssetMetadata _assetMetadata_source2;
        public AssetMetadata assetMetadata_source2
        {
            get { return _assetMetadata_source2; }
            set
            {
                if (Object.Equals(_assetMetadata_source2, value)) return;
                _assetMetadata_source2 = value;
                OnPropertyChanged("CanDoCompar");
                OnPropertyChanged("assetMetadata_source2");
            }
        }
        #endregion



        /// <summary>
        /// Subscribes to the main player's MediaMatch events and to property changes of the main
        /// and compare-source controllers. Each handler is removed before it is added, so running
        /// this registration twice on the same objects does not make it fire twice.
        /// </summary>
        public CompareFileDifferenceManager(AXPlayerController inAXPlayerController)
        {
            this.axPlayerController = inAXPlayerController;
            this.axPlayerController._AXPlayer.MediaMatchEvent -= _AXPlayer_MediaMatchEvent;
            this.axPlayerController._AXPlayer.MediaMatchEvent += _AXPlayer_MediaMatchEvent;

            this.axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            this.axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

            // The result and compare-source controllers are not passed in; they come from the main
            // controller's Comparison_* values.
            axPlayerController_ForResult = axPlayerController.Comparison_CompareResult_OCX?.Value;
            axPlayerController_CompareSource = axPlayerController.Comparison_CompareSource_OCX?.Value;
            axPlayerController_CompareSource.PropertyChanged -= AxPlayerController_CompareSource_PropertyChanged;
            axPlayerController_CompareSource.PropertyChanged += AxPlayerController_CompareSource_PropertyChanged;

            var appSetMgr = AppSettingsManager.Instance;
            // The settings monitor and its WPF bindings are created on the UI dispatcher thread,
            // which owns dependency objects and bindings. Invoke is synchronous, so the monitor
            // exists before the PropertyValueChanged subscription that follows the block.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Each registered property is bound to one mediaMatch setting on the settings
                // manager's data. A change in the settings then reaches the monitor through the
                // binding and raises PropertyValueChanged.
                mediaMatchLogsSettings_MonitorDependencyObject = new PropertyValueChangedMonitor<LogsSettingsProperty>();

                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.logEnable, typeof(bool), (dp, obj) =>
                {
                    var binding = new System.Windows.Data.Binding() { Source = appSetMgr, Path = new System.Windows.PropertyPath("data.mediaMatch.logEnable") };
                    System.Windows.Data.BindingOperations.SetBinding(obj, dp, binding);
                });

                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.logThresholdPercent, typeof(int), (dp, obj) =>
                {
                    var binding = new System.Windows.Data.Binding() { Source = appSetMgr, Path = new System.Windows.PropertyPath("data.mediaMatch.logThresholdPercent") };
                    System.Windows.Data.BindingOperations.SetBinding(obj, dp, binding);
                });

                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.diffThresholdPercent, typeof(double), (dp, obj) =>
                {
                    var binding = new System.Windows.Data.Binding() { Source = appSetMgr, Path = new System.Windows.PropertyPath("data.mediaMatch.diffThresholdPercent") };
                    System.Windows.Data.BindingOperations.SetBinding(obj, dp, binding);
                });

                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.gridSizeCX, typeof(int), (dp, obj) =>
                {
                    var binding = new System.Windows.Data.Binding() { Source = appSetMgr, Path = new System.Windows.PropertyPath("data.mediaMatch.gridSizeCX") };
                    System.Windows.Data.BindingOperations.SetBinding(obj, dp, binding);
                });

                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.gridSizeCY, typeof(int), (dp, obj) =>
                {
                    var binding = new System.Windows.Data.Binding() { Source = appSetMgr, Path = new System.Windows.PropertyPath("data.mediaMatch.gridSizeCY") };
                    System.Windows.Data.BindingOperations.SetBinding(obj, dp, binding);
                });

            });
            // Subscribes the handler for changes of the monitored log and diff settings.
            mediaMatchLogsSettings_MonitorDependencyObject.PropertyValueChanged -= MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged;
            mediaMatchLogsSettings_MonitorDependencyObject.PropertyValueChanged += MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged;

            // The manager listens to its own PropertyChanged event to relay CanExportResult
            // whenever the run object is replaced.
            this.PropertyChanged -= CompareFileDifferenceManager_PropertyChanged;
            this.PropertyChanged += CompareFileDifferenceManager_PropertyChanged;
        }






        #region AxPlayer Event
        /// <summary>
        /// Receives the player's analysis events. The raw status is stored on the run first, and
        /// then ANALYSING updates progress, CANCELLED may end the run and COMPLETED hands over to
        /// the diff parse.
        /// </summary>
        private void _AXPlayer_MediaMatchEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_MediaMatchEventEvent e)
        {
            var status = (AXPlayerWrapper.MediaMatchStatusChanged)e.status;
            this.compareFileDifferenceWork.status = status;
            switch (status)
            {
                case AXPlayerWrapper.MediaMatchStatusChanged.ANALYSING:
                    compareFileDifferenceWork.progressInPercent = e.percentage;
                    break;

                case AXPlayerWrapper.MediaMatchStatusChanged.CANCELLED:
                    // A cancel counts only while the run is unfinished and not yet parsing. The
                    // COMPLETED branch moves to the parsing stage before it cancels the player, so
                    // a CANCELLED event that answers that cancel cannot turn a completed analysis
                    // into Cancelled.
                    if (compareFileDifferenceWork.isFinished() == false && compareFileDifferenceWork.workStatus != CompareFileDifferenceWork.WorkStatus.AnalyzingFrameDifferences_ByDiffPatchParser)
                    {
                        compareFileDifferenceWork.workStatus = CompareFileDifferenceWork.WorkStatus.Cancelled;
                    }
                    break;

                case AXPlayerWrapper.MediaMatchStatusChanged.COMPLETED:

                    // The stage is set before the cancel call below, which is what lets the
                    // CANCELLED branch above ignore any event caused by that call.
                    compareFileDifferenceWork.workStatus = CompareFileDifferenceWork.WorkStatus.AnalyzingFrameDifferences_ByDiffPatchParser;
                    // The player's analysis is told to stop once it has reported completion,
                    // before the written lists are parsed.
                    this.CancelCompareFileDifference();
                    try
                    {
                        // The prompt is closed and cleared inside a try, so a failure while
                        // closing the dialog does not stop the parse below.
                        compareFileDifference_Prompt?.Close();
                        compareFileDifference_Prompt = null;
                    }
                    catch (Exception ex){ }

                    // The parse runs synchronously inside this event handler, on the thread that
                    // raised the event.
                    StartAnalyzingFrameDifferences_ByDiffPatchParser();
                    break;
            }
        }
        #endregion

        #region LogsSettings
        /// <summary>
        /// The five media-match settings that the monitor tracks, each bound to a property of the
        /// same name under data.mediaMatch.
        /// </summary>
        private enum LogsSettingsProperty
        {
            logEnable,
            logThresholdPercent,
            diffThresholdPercent,
            gridSizeCX,
            gridSizeCY
        }

        #region mediaMatchLogsSettings_MonitorDependencyObject
        private PropertyValueChangedMonitor<LogsSettingsProperty> _mediaMatchLogsSettings_MonitorDependencyObject;
        /// <summary>
        /// Monitor object created in the constructor. It holds the bindings to the five settings
        /// for as long as the manager lives.
        /// </summary>
        private PropertyValueChangedMonitor<LogsSettingsProperty> mediaMatchLogsSettings_MonitorDependencyObject
        {
            get { return _mediaMatchLogsSettings_MonitorDependencyObject; }
            set
            {
                if (Object.Equals(_mediaMatchLogsSettings_MonitorDependencyObject, value)) return;
                _mediaMatchLogsSettings_MonitorDependencyObject = value;
                OnPropertyChanged("mediaMatchLogsSettings_MonitorDependencyObject");
            }
        }
        #endregion

        private void MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged(object sender, PropertyValueChangedMonitor<LogsSettingsProperty>.PropertyValueChangedEventArgs e)
        {
        }
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Relays CanExportResult when the run object is replaced, because that flag is computed
        /// from it.
        /// </summary>
        private void CompareFileDifferenceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "compareFileDifferenceWork")
            {
                OnPropertyChanged("CanExportResult");
            }
        }

        /// <summary>
        /// Watches the main player. A new package that is null or an original package becomes
        /// source 1 and clears all comparison state. Comparison packages that this class loads
        /// itself (forFileCompare true) are ignored, so reloading for playback does not wipe the
        /// result it was built from.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentAssetPackage")
            {
                var ap = axPlayerController.currentAssetPackage;
                if (ap == null || ap.forFileCompare == false)
                {
                    Reset(ap);
                    this.assetPackage_source1 = ap;
                }
                return;
            }
            else if (e.PropertyName == "assetMetadata")
            {
                // Metadata is taken only while an original package is loaded, so the metadata of a
                // comparison package never replaces that of the source.
                var ap = axPlayerController.currentAssetPackage;
                if (ap != null && ap.forFileCompare == false)
                {
                    this.assetMetadata_source1 = axPlayerController.assetMetadata;
                }
                return;
            }
            else if (e.PropertyName == "positionForTrack")
            {
                this.OnPropertyChanged("CanGoToPreviousMarker");
                this.OnPropertyChanged("CanGoToNextMarker");
            }
        }

        /// <summary>
        /// Clears the markers, mappings and run, and with the run the result. A package loaded by
        /// ReloadOriginalAssetPackages carries triggerForEditMarkInOutAfterAnalyzedFileDiff. Reset
        /// uses that flag once: it clears it and leaves sync as it is. Any other load, or a null
        /// package, turns the result player's sync on.
        /// </summary>
        private void Reset(AssetPackage triggerAssetPackage = null)
        {
            this.fileDifference_Source1_TimelineMarkers = null;
            this.fileDifference_Source2_TimelineMarkers = null;
            this.positionMapping_source1 = null;
            this.positionMapping_source2 = null;
            this.compareFileDifferenceWork = null;


            bool setSyncEnable = true;
            if (triggerAssetPackage != null)
            {
                // Worked case: ReloadOriginalAssetPackages sets the flag and loads the package, so
                // Reset finds true, skips the sync change and clears the flag. Loading the same
                // package again later finds false and turns sync on.
                if (triggerAssetPackage.triggerForEditMarkInOutAfterAnalyzedFileDiff) setSyncEnable = false;
                triggerAssetPackage.triggerForEditMarkInOutAfterAnalyzedFileDiff = false;
            }
            if (setSyncEnable)
            {
                axPlayerController_ForResult.MediaMatch_SyncEnable = true;
            }
        }

        /// <summary>
        /// Same rules as the main player handler, applied to the compare-source player and source
        /// 2. Navigation flags follow only the main player's position, so there is no position
        /// branch here.
        /// </summary>
        private void AxPlayerController_CompareSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentAssetPackage")
            {
                var ap = axPlayerController_CompareSource.currentAssetPackage;
                if (ap == null || ap.forFileCompare == false)
                {
                    Reset(ap);
                    this.assetPackage_source2 = ap;
                }
                return;
            }
            else if (e.PropertyName == "assetMetadata")
            {
                var ap = axPlayerController_CompareSource.currentAssetPackage;
                if (ap != null && ap.forFileCompare == false)
                {
                    this.assetMetadata_source2 = axPlayerController_CompareSource.assetMetadata;
                }
                return;
            }
        }
        #endregion
        /// <summary>
        /// Parses the two frame lists written by the player, builds the markers and the position
        /// maps, rebuilds playback, and stores the result. Both temp lists are deleted whatever the
        /// outcome. On an exception, the error is logged and workStatus becomes Fail.
        /// </summary>
        public void StartAnalyzingFrameDifferences_ByDiffPatchParser()
        {
            // With no run there is no temp file path or mark range to use, so the method returns
            // without doing anything.
            if (compareFileDifferenceWork == null) return;
            compareFileDifferenceWork.workStatus = CompareFileDifferenceWork.WorkStatus.AnalyzingFrameDifferences_ByDiffPatchParser;
            string source1_outputFile = compareFileDifferenceWork.source1_outputFile;
            // Frame counts start as the full file lengths and are narrowed to the analysed range
            // below.
            long source1_totalNoOfFrames = axPlayerController.totalFrames;
            string source2_outputFile = compareFileDifferenceWork.source2_outputFile;
            long source2_totalNoOfFrames = axPlayerController.Comparison_CompareSource_OCX.Value.totalFrames;
            // When either mark is set, the count becomes the size of the analysed range; a missing
            // mark defaults to the first or last frame. For example, with 1000 frames, mark in 100
            // and no mark out, the mark out is 999 and the count is 999 - 100 + 1 = 900.
            if (compareFileDifferenceWork.source1_markIn != null || compareFileDifferenceWork.source1_markOut != null)
            {
                long source1_markIn = 0;
                long source1_markOut = source1_totalNoOfFrames - 1;
                if (compareFileDifferenceWork.source1_markIn != null)
                {
                    source1_markIn = (long)compareFileDifferenceWork.source1_markIn;
                }
                if (compareFileDifferenceWork.source1_markOut != null)
                {
                    source1_markOut = (long)compareFileDifferenceWork.source1_markOut;
                }
                source1_totalNoOfFrames = source1_markOut - source1_markIn + 1;
            }
            // Same narrowing for source 2, based on that player's frame count.
            if (compareFileDifferenceWork.source2_markIn != null || compareFileDifferenceWork.source2_markOut != null)
            {
                long source2_markIn = 0;
                long source2_markOut = source2_totalNoOfFrames - 1;
                if (compareFileDifferenceWork.source2_markIn != null)
                {
                    source2_markIn = (long)compareFileDifferenceWork.source2_markIn;
                }
                if (compareFileDifferenceWork.source2_markOut != null)
                {
                    source2_markOut = (long)compareFileDifferenceWork.source2_markOut;
                }
                source2_totalNoOfFrames = source2_markOut - source2_markIn + 1;
            }
            try
            {
                // The parser receives each list with the frame count of its analysed range, so
                // both sides are measured from the start of their own range.
                FileDiffHelper.DiffResult diffResult = FileDiffHelper.GetFileDifferences(source1_outputFile, source1_totalNoOfFrames, source2_outputFile, source2_totalNoOfFrames);
                // A null result means the lists could not be parsed, so the work fails. The
                // finally block still deletes the temp files.
                if (diffResult == null)
                {
                    compareFileDifferenceWork.workStatus = CompareFileDifferenceWork.WorkStatus.Fail;
                    return;
                }

                // Frame rates are read before the packages are replaced below; they set the edit
                // rate of every segment the builder creates.
                var source1_frameRate = axPlayerController.FrameRate;
                var source2_frameRate = axPlayerController_CompareSource.FrameRate;

                // Diff timeline indexes are 1-based and the timeline is 0-based, so each marker is
                // moved back by one. A diff covering timeline 11..15 becomes a marker from 10 to
                // 14.
                var _fileDifference_Source1_TimelineMarkers = new ObservableCollection_WithLockObj<TimelineMarker>();
                foreach (var d in diffResult.source1)
                {
                    var marker = new TimelineMarker()
                    {
                        Start = d.timelinePosIndexStart - 1,
                        End = d.timelinePosIndexEnd - 1,
                        ExtData = new CompareFileDifference_MarkerData()
                        {
                            diff = d
                        }
                    };
                    _fileDifference_Source1_TimelineMarkers.Add(marker);
                }

                var _fileDifference_Source2_TimelineMarkers = new ObservableCollection_WithLockObj<TimelineMarker>();
                foreach (var d in diffResult.source2)
                {
                    var marker = new TimelineMarker()
                    {
                        Start = d.timelinePosIndexStart - 1,
                        End = d.timelinePosIndexEnd - 1,
                        ExtData = new CompareFileDifference_MarkerData()
                        {
                            diff = d
                        }
                    };
                    _fileDifference_Source2_TimelineMarkers.Add(marker);
                }

                // Each source's extent on the shared timeline is its frame count plus the offset
                // the parser reports for that source.
                long source1_totalNoOfFrames_2 = diffResult.totalNoOfFrames_source1 + diffResult.timelinePosIndexOffset_source1;
                long source2_totalNoOfFrames_2 = diffResult.totalNoOfFrames_source2 + diffResult.timelinePosIndexOffset_source2;

                // The timeline is as long as the longer source, plus one. For example, 900 + 0
                // against 905 + 3 gives 908 frames and Max 909.
                var timelineTotalNoOfFrames = Math.Max(source1_totalNoOfFrames_2, source2_totalNoOfFrames_2);
                axPlayerController.timelineForFileDifferenceManager.Data = new TimelineData()
                {
                    Min = 0,
                    Max = timelineTotalNoOfFrames + 1,
                };

                // Mappings and markers must be stored before the playback packages are built,
                // because GetAssetPackageForPlaybackWithFileDifferenceOld reads them from these
                // properties.
                this.positionMapping_source1 = diffResult.positionMapping_source1;
                this.positionMapping_source2 = diffResult.positionMapping_source2;
                this.fileDifference_Source1_TimelineMarkers = _fileDifference_Source1_TimelineMarkers;
                this.fileDifference_Source2_TimelineMarkers = _fileDifference_Source2_TimelineMarkers;

                // Despite its name, the flag is true for a single video file that is not an image
                // sequence. Both sources must be like that before either one is reloaded with
                // blank padding.
                bool is_source1_Composite = axPlayerController.currentAssetPackage.videos.Count == 1 && axPlayerController.currentAssetPackage.isImageSequence == false;
                bool is_source2_Composite = axPlayerController_CompareSource.currentAssetPackage.videos.Count == 1 && axPlayerController_CompareSource.currentAssetPackage.isImageSequence == false;
                if (is_source1_Composite && is_source2_Composite)
                {
                    // The rebuilt package has forFileCompare set, so the player's
                    // currentAssetPackage change is ignored by the handlers and does not reset the
                    // markers and mappings just stored.
                    var ap_forPlayback_source1 = GetAssetPackageForPlaybackWithFileDifferenceOld(axPlayerController.currentAssetPackage, FileDiffHelper.DiffResult.Diff.SourceType.Source1, source1_totalNoOfFrames, source1_frameRate, compareFileDifferenceWork.source1_markIn);
                    this.axPlayerController.Load(ap_forPlayback_source1, "", true);

                    var ap_forPlayback_source2 = GetAssetPackageForPlaybackWithFileDifferenceOld(axPlayerController_CompareSource.currentAssetPackage, FileDiffHelper.DiffResult.Diff.SourceType.Source2, source2_totalNoOfFrames, source2_frameRate, compareFileDifferenceWork.source2_markIn);
                    this.axPlayerController_CompareSource.Load(ap_forPlayback_source2, "", true);
                }
                else
                {
                    // Segmented or image-sequence sources are not reloaded. In GUI mode a message
                    // explains this, and the diffs are still stored below for the timeline tool
                    // window and the reports.
                    if (axPlayerController.isGUIMode())
                    {
                        string message = "Playback for reflecting the changes is not supported for multiple segmented video files or image sequence." +
                            Environment.NewLine +
                            Environment.NewLine +
                            "Differences will be displayed in file difference timeline tool window and exported report.";
                        System.Windows.MessageBox.Show(axPlayerController.mainWindow,
                            message,
                            caption: "Playback not supported for multiple segmented video files / image sequence",
                            button: System.Windows.MessageBoxButton.OK,
                            icon: System.Windows.MessageBoxImage.Exclamation);
                    }
                }
                // The result player is started and then paused at frame 0, so the comparison view
                // begins at the start of the shared timeline.
                axPlayerController_ForResult.Play();
                axPlayerController_ForResult.PauseAndGoToPosition(0);

                // The result combines the player's current format data with the diffs and mappings
                // from the parser, one SourceResult per side.
                var result = new CompareFileDifferenceWork.Result();
                result.TimelineTotalNoOfFrames = timelineTotalNoOfFrames;
                result.Source1 = new CompareFileDifferenceWork.Result.SourceResult()
                {
                    FrameRate = axPlayerController.FrameRate,
                    IsDropFrame = axPlayerController.isDropFrame,
                    StartTimecode = axPlayerController.startTimecode.CloneByJsonSerialization(),
                    AssetMetadata = assetMetadata_source1,
                    Diffs = diffResult.source1,
                    PositionMapping = diffResult.positionMapping_source1,
                };
                result.Source2 = new CompareFileDifferenceWork.Result.SourceResult()
                {
                    FrameRate = axPlayerController_CompareSource.FrameRate,
                    IsDropFrame = axPlayerController_CompareSource.isDropFrame,
                    StartTimecode = axPlayerController_CompareSource.startTimecode.CloneByJsonSerialization(),
                    AssetMetadata = assetMetadata_source2,
                    Diffs = diffResult.source2,
                    PositionMapping = diffResult.positionMapping_source2,
                };
                // The result is stored before the status becomes Completed, so anything that
                // reacts to Completed already finds the result.
                compareFileDifferenceWork.result = result;

                compareFileDifferenceWork.workStatus = CompareFileDifferenceWork.WorkStatus.Completed;
                // Raised here because setting the result on the run object does not notify this
                // manager's CanExportResult.
                OnPropertyChanged("CanExportResult");
            }
            catch (Exception ex)
            {
                // Any exception is written to the log with its message and stack trace. The run is
                // then marked Fail if a run object is still set, which also keeps this handler
                // from throwing on null.
                var log = Log.Instance;
                log.AddAccessToFile("Failed in StartAnalyzingFrameDifferences_ByDiffPatchParser.");
                log.AddAccessToFile(ex.Message);
                log.AddAccessToFile(ex.StackTrace);
                if (compareFileDifferenceWork != null)
                {
                    compareFileDifferenceWork.workStatus = CompareFileDifferenceWork.WorkStatus.Fail;
                }
            }
            finally
            {
                #region delete source1_outputFile
                // Both temp lists are deleted in finally, so they are removed after success, a
                // null parse result or an exception. Delete errors are swallowed so the second
                // file is still tried.
                try
                {
                    if (!source1_outputFile.IsNullOrEmpty() && File.Exists(source1_outputFile))
                    {
                        File.Delete(source1_outputFile);
                    }
                }
                catch (Exception ex)
                {
                    //do nth
                }
                #endregion

                #region delete source2_outputFile
                try
                {
                    if (!source2_outputFile.IsNullOrEmpty() && File.Exists(source2_outputFile))
                    {
                        File.Delete(source2_outputFile);
                    }
                }
                catch (Exception ex)
                {
                    //do nth
                }
                #endregion
            }
        }


        

        #region source1_markIn, source1_markOut, source2_markIn, source2_markOut
        //source1_markIn
        //10, position 10 => index 9, not including index 9, skip to index 10
        //11-1=10 => skip to 10
        //index/actual-file_postion 9 => 10 offset => 9

        //source1_markIn
        //10, position 11 => index 10, not including index 10, index 11  
        //12-1=11 => skip to 11
        //index/actual-file_postion 10 => 11 offset => 11
        #endregion

        private long GetActualFilePosition(long position, FileDiffHelper.DiffResult.PositionMapping positionMapping, long? markIn)
        {
            // Turns a 0-based timeline position into a 0-based frame of the full file. It looks up
            // timelineToSource with the position plus one, subtracts one, and adds the mark in. It
            // returns -1 when there is no mapping, the key is absent or the mapped value is -1.
            // For example, position 9 with 10 mapped to 8 and mark in 100 gives 8 - 1 + 100 = 107.
            if (positionMapping == null) return -1;

            //both timeline and actual files are started from 0
            //but positionmapping mapped with start at 1, thus need to add 1
            var plusOneResult = position + 1;

            var dictionary = positionMapping.timelineToSource;
            if (dictionary == null) return -1;
            if (dictionary.ContainsKey(plusOneResult))
            {
                var result = dictionary[plusOneResult];
                if (result == -1) return result;

                result -= 1;

                if (markIn != null)
                {
                    result += (long)markIn;
                }
                return result;
            }
            return -1;
        }
        /// <summary>
        /// Picks the mapping and mark in for the requested source. The mark in is null when no run
        /// exists; any other source type returns the position unchanged.
        /// </summary>
        public long GetActualFilePosition(long position, FileDiffHelper.DiffResult.Diff.SourceType sourceType)
        {
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
            {
                return GetActualFilePosition(position, positionMapping_source1, compareFileDifferenceWork?.source1_markIn);
            }
            else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                return GetActualFilePosition(position, positionMapping_source2, compareFileDifferenceWork?.source2_markIn);
            }
            return position;
        }
        private long GetTimelinePositionFromActualFilePosition(long position, FileDiffHelper.DiffResult.PositionMapping positionMapping)
        {
            // Reverse conversion through sourceToTimeline, with the same plus-one and minus-one
            // shift and no mark in applied. With no mapping, or no key for the position, it
            // returns the input position itself; a mapped -1 is returned as -1. For example,
            // position 4 with 5 mapped to 8 gives 7.
            if (positionMapping == null) return position;

            //both timeline and actual files are started from 0
            //but positionmapping mapped with start at 1, thus need to add 1
            var plusOneResult = position + 1;

            var dictionary = positionMapping.sourceToTimeline;
            if (dictionary == null) return position;
            if (dictionary.ContainsKey(plusOneResult))
            {
                var result = dictionary[plusOneResult];
                if (result == -1) return result;

                result -= 1;
                return result;
            }
            return position;
        }
        /// <summary>
        /// Picks the source's mapping. Any other source type, like a missing mapping, returns the
        /// position unchanged.
        /// </summary>
        public long GetTimelinePositionFromActualFilePosition(long position, FileDiffHelper.DiffResult.Diff.SourceType sourceType)
        {
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
            {
                return GetTimelinePositionFromActualFilePosition(position, positionMapping_source1);
            }
            else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                return GetTimelinePositionFromActualFilePosition(position, positionMapping_source2);
            }
            return position;
        }



        /// <summary>
        /// Seeks the result player, not the two source players.
        /// </summary>
        public void GoToPosition(long position)
        {
            axPlayerController_ForResult.PauseAndGoToPosition(position);
        }





        /// <summary>
        /// Builds the playback package used for single plain video files. It clones the package,
        /// clears its marks and flags it as a comparison package. The one video becomes a chain of
        /// frame-based segments: real footage up to each gap, then blank video for the length of
        /// the gap, then the rest of the file. Embedded and other audio is rebuilt to follow the
        /// same chain.
        /// </summary>
        public AssetPackage GetAssetPackageForPlaybackWithFileDifferenceOld(AssetPackage assetPackage, FileDiffHelper.DiffResult.Diff.SourceType sourceType, long totalNoOfFrames, double frameRate, long? markIn)
        {
            // The clone is the one that gets edited, so the original package stays untouched and
            // can be reloaded later.
            var newAssetPackage = assetPackage.Clone();
            newAssetPackage.markIn = null;
            newAssetPackage.markOut = null;
            newAssetPackage.forFileCompare = true;

            ObservableCollection_WithLockObj<TimelineMarker> timelineMarkers = null;
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
            {
                timelineMarkers = fileDifference_Source1_TimelineMarkers;
                // Without a mapping the diff has not been parsed yet, so the clone is returned
                // with only its marks cleared and the flag set.
                if (positionMapping_source1 == null || positionMapping_source1.timelineToSource == null)
                {
                    return newAssetPackage;
                }
            }
            else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                timelineMarkers = fileDifference_Source2_TimelineMarkers;
                if (positionMapping_source2 == null || positionMapping_source2.timelineToSource == null)
                {
                    return newAssetPackage;
                }
            }

            // With no video to segment, the clone is returned as it is.
            if (newAssetPackage.videos.IsNullOrEmpty())
            {
                return newAssetPackage;
            }

            // Diff frame numbers count from the start of the analysed range, so the mark in is
            // added to each real segment's entry point to reach the right frame of the full file.
            long newMarkIn = 0;
            if (markIn!=null)
            {
                newMarkIn = (long)markIn;
            }

            var asset = newAssetPackage.videos[0];
            // Only a single video with no composition data is segmented. Any other layout comes
            // back from this method with cleared marks only.
            if (newAssetPackage.videos.Count == 1 && asset.compositionData == null)
            {
                #region handle normal video (no composite/sequence)
                var newVideos = new ObservableCollection<VideoAsset>();

                string blankPath;
                if (String.Equals(Path.GetExtension(newAssetPackage.videos[0].path).Trim(), ".mxf", StringComparison.OrdinalIgnoreCase))
                {
                    blankPath = blankMxfVideoPath;
                }
                else
                {
                    blankPath = blankVideoPath;
                }

                //left part
                int segmentIndex = 0;
                // The chain always opens with a zero-length segment of the source at index 0,
                // ahead of the first real piece.
                var v_0 = asset.CloneByJsonSerialization();
                v_0.compositionData = new Asset.CompositionData()
                {
                    SequenceIndex = 0,
                    SegmentIndex = segmentIndex++,
                    valueType = Asset.CompositionData.ValueType.FRAME,
                    entryPoint = 0,
                    duration = 0,
                    editRate = frameRate
                };
                newVideos.Add(v_0);

                // 0-based position of the next source frame that has not yet been placed in the
                // chain.
                long timelinePositionIndex = 0;
                for (int i = 0; i < timelineMarkers.Count; i++)
                {
                    var marker = timelineMarkers[i];
                    var mExtData = marker.ExtData as CompareFileDifference_MarkerData;
                    if (mExtData == null) continue;

                    var diff = mExtData.diff;
                    if (diff == null) continue;

                    // Diffs of type Added are skipped for both source types. Only the other diffs
                    // can open a gap in the chain.
                    if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1 && diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Added) continue;
                    if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2 && diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Added) continue;



                    long? frameNoBefore = null;
                    long? frameNoAfter = null;
                    // By default the blank lasts for the diff's whole timeline span; a span from
                    // 20 to 24 gives 5 frames.
                    long durationForBlankVideo = diff.timelinePosIndexEnd - diff.timelinePosIndexStart + 1;

                    // A diff with no frames on this side marks a gap between frameNoBefore and
                    // frameNoAfter, so the whole span is padded with blank.
                    if (diff.frameNoStart == null)
                    {
                        frameNoBefore = diff.frameNoBefore;
                        frameNoAfter = diff.frameNoAfter;
                    }
                    else//replaced
                    {
                        // A replaced range shorter than its timeline span is padded after its last
                        // frame. For example, timeline 10..19 against frames 30..33 gives (19 -
                        // 10) - (33 - 30) = 6 blank frames after frame 33.
                        if (diff.frameNoEnd - diff.frameNoStart < diff.timelinePosIndexEnd - diff.timelinePosIndexStart)
                        {
                            frameNoBefore = diff.frameNoEnd;
                            frameNoAfter = diff.frameNoAfter;
                            durationForBlankVideo = (diff.timelinePosIndexEnd - diff.timelinePosIndexStart) - (((long)diff.frameNoEnd) - ((long)diff.frameNoStart));
                        }
                    }

                    if (frameNoBefore != null && frameNoAfter != null)
                    {
                        var v_ready = asset.CloneByJsonSerialization();

                        // The real piece runs from the current position up to the frame before the
                        // gap, capped at the range length. For example, position 0 and
                        // frameNoBefore 40 give 40 frames starting at the mark in.
                        long duration_for_v_ready = (long)frameNoBefore - 1 - timelinePositionIndex + 1;
                        duration_for_v_ready = Math.Min(duration_for_v_ready, totalNoOfFrames);//if file frames mismatch
                        // A piece with zero or negative length is not added, which happens when
                        // one gap starts right where the previous one resumed.
                        if (duration_for_v_ready > 0)
                        {
                            v_ready.compositionData = new Asset.CompositionData()
                            {
                                SequenceIndex = 0,
                                SegmentIndex = segmentIndex++,
                                valueType = Asset.CompositionData.ValueType.FRAME,
                                entryPoint = newMarkIn + timelinePositionIndex,
                                duration = duration_for_v_ready,
                                editRate = frameRate
                            };
                            newVideos.Add(v_ready);
                        }

                        // Each blank plays from its own frame 0 for the gap length, at the same
                        // edit rate as the source.
                        var v_blank = new VideoAsset()
                        {
                            path = blankPath,
                            compositionData = new Asset.CompositionData()
                            {
                                SequenceIndex = 0,
                                SegmentIndex = segmentIndex++,
                                valueType = Asset.CompositionData.ValueType.FRAME,
                                entryPoint = 0,
                                duration = durationForBlankVideo,
                                editRate = frameRate
                            }
                        };
                        newVideos.Add(v_blank);
                        // frameNoAfter is 1-based, so playback resumes at frameNoAfter - 1 in
                        // 0-based terms; for example, frameNoAfter 41 resumes at position 40.
                        timelinePositionIndex = (long)frameNoAfter - 1;
                    }
                }

                if (newVideos.Count > 0)
                {
                    var v_last = newVideos.Last();
                    // The rest of the range after the last gap is added as a final piece. For
                    // example, 900 frames with the position at 45 gives 855 frames starting at
                    // mark in + 45.
                    if (timelinePositionIndex < totalNoOfFrames - 1)
                    {
                        var v_ready = asset.CloneByJsonSerialization();
                        v_ready.compositionData = new Asset.CompositionData()
                        {
                            SequenceIndex = 0,
                            SegmentIndex = segmentIndex++,
                            valueType = Asset.CompositionData.ValueType.FRAME,
                            entryPoint = newMarkIn + timelinePositionIndex,
                            duration = totalNoOfFrames - timelinePositionIndex,
                            editRate = frameRate
                        };
                        newVideos.Add(v_ready);
                    }
                    newAssetPackage.videos = newVideos;
                }
                else
                {
                    var v_true = asset.CloneByJsonSerialization();
                    v_true.compositionData = new Asset.CompositionData()
                    {
                        SegmentIndex = 0,
                        SequenceIndex = 0,
                        valueType = Asset.CompositionData.ValueType.FRAME,
                        entryPoint = newMarkIn,
                        duration = totalNoOfFrames,
                        editRate = frameRate
                    };
                    newVideos.Add(v_true);
                    newAssetPackage.videos = newVideos;
                }


                #region audio (embedded)
                // All audio is rebuilt into one new channel, which replaces every existing channel
                // of the clone at the end.
                var newAudioChannels = new ObservableCollection<AssetPackage.AudioChannel>()
                {
                    new AssetPackage.AudioChannel()
                    {
                        audios = new ObservableCollection<Asset>(),
                    }
                };

                var newEmbeddedChannelAudios = newAudioChannels[0].audios;

                int sequenceIndex = 0;
                // With embedded audio enabled, each video segment, including the blanks, is cloned
                // as an audio track at sequence 0. Other audio then starts at sequence 1.
                if (assetPackage.enableEmbeddedAudio)
                {
                    var extTracks = new ObservableCollection<Asset>();
                    foreach (var v in newAssetPackage.videos)
                    {
                        var extAsset = v.CloneByJsonSerialization();
                        extTracks.Add(extAsset);
                    }
                    newEmbeddedChannelAudios.AddRange(extTracks);
                    sequenceIndex++;
                }

                #region copy OtherChannelAudios
                // Each audio without composition data in the other channels is cloned once per
                // video segment, taking that segment's timing. Clones that fall on a blank segment
                // are pointed at the blank file that matches the audio's extension. Each audio
                // gets its own sequence index.
                var otherChannels = newAssetPackage.audioChannels;
                if (!otherChannels.IsNullOrEmpty())
                {
                    foreach (var otherChannel in otherChannels)
                    {
                        bool hasAudiosInNewEmbeddedChannelAudios = false;
                        var extTrackAudios = new ObservableCollection<Asset>();
                        foreach (var extAudio in otherChannel.audios)
                        {
                            // As soon as a channel holds an audio that already has composition
                            // data, the rest of that channel is skipped and none of its collected
                            // clones are added.
                            if (extAudio.compositionData != null)
                            {
                                hasAudiosInNewEmbeddedChannelAudios = true;
                                break;
                            }

                            foreach (var e in newAssetPackage.videos)
                            {
                                var extAsset = extAudio.CloneByJsonSerialization();
                                if (e.path == blankPath)
                                {
                                    string blankPath_embed;
                                    if (String.Equals(Path.GetExtension(extAudio.path).Trim(), ".mxf", StringComparison.OrdinalIgnoreCase))
                                    {
                                        blankPath_embed = blankMxfVideoPath;
                                    }
                                    else
                                    {
                                        blankPath_embed = blankVideoPath;
                                    }
                                    extAsset.path = blankPath_embed;
                                }
                                extAsset.compositionData = e.compositionData.CloneByJsonSerialization();
                                extAsset.compositionData.SequenceIndex = sequenceIndex;
                                extTrackAudios.Add(extAsset);
                            }
                            sequenceIndex++;
                        }
                        if (!hasAudiosInNewEmbeddedChannelAudios && extTrackAudios.Count > 0)
                        {
                            newEmbeddedChannelAudios.AddRange(extTrackAudios);
                        }
                    }
                }
                #endregion

                newAssetPackage.audioChannels = newAudioChannels;
                #endregion
                #endregion
            }
            return newAssetPackage;
        }


        //for composite multiple |file-segemnts| and |items in audio channels| and others after marker/diff
        private List<(int sequenceNumber, List<T> compositionDataSegments)> prepareAssetsGroups<T>(long totalNoOfFrames, double frameRate, IEnumerable<T> assets) where T : Asset
        {
            // Brings every asset to frame units in place. An asset without composition data
            // becomes one segment covering the whole range at sequence 0. An existing one is
            // converted to frames at the given rate and gets that rate as its edit rate. The
            // assets are changed on the objects themselves, so the cloned package's assets are
            // edited directly.
            foreach (var asset in assets)
            {
                if (asset.compositionData == null)
                {
                    asset.compositionData = new Asset.CompositionData()
                    {
                        SequenceIndex = 0,
                        SegmentIndex = 0,
                        valueType = Asset.CompositionData.ValueType.FRAME,
                        entryPoint = 0,
                        duration = totalNoOfFrames,
                        editRate = frameRate
                    };
                }
                else //force to frame value
                {
                    var valueInFrame = asset.compositionData.GetValueInFrames(frameRate);

                    asset.compositionData.valueType = Asset.CompositionData.ValueType.FRAME;
                    asset.compositionData.entryPoint = (long)valueInFrame.start;
                    asset.compositionData.duration = (long)valueInFrame.duration;

                    //fix for edit mark in or mark out happen to source file with asset have different frame rate
                    asset.compositionData.editRate = frameRate;
                }
            }

            // Groups the assets by sequence index and orders each group by segment index. The
            // group lists are new, but they hold the same asset objects, so later edits to the
            // lists' items change the package's assets.
            var assetsGroups = assets.GroupBy(v => v.compositionData.SequenceIndex)
                                    .Select(g => new { SequenceIndex = g.Key, compositionDataSegments = g.OrderBy(item => item.compositionData.SegmentIndex).Select(item => item).ToList() })
                                    .ToList();
            return assetsGroups.Select(v => (v.SequenceIndex, v.compositionDataSegments)).ToList();
        }

        #region addDummyxxxx
        /// <summary>
        /// Adds a blank of the given length to each group at 0-based timeline position
        /// frameNoBefore. Positions are counted over the group's current segments, including blanks
        /// already added. Only one blank is added to each group per call.
        /// </summary>
        private void addBlankSegments<T>(long frameNoBefore, long durationForBlankVideo, long totalNoOfFrames, List<(int, List<T>)> groups, double frameRate) where T : Asset, new()
        {
            double newFrameRate = frameRate;
            foreach (var group in groups)
            {
                if (group.Item2.IsNullOrEmpty()) continue;

                long getTimelinePosIndexStart = -1;
                long getTimelinePosIndexStart_temp = 0;
                long getTimelinePosIndexEnd_temp = 0;

                string blankPath;
                // The blank container follows the extension of the group's first asset, .mxf or
                // otherwise.
                if (String.Equals(Path.GetExtension(group.Item2[0].path).Trim(), ".mxf", StringComparison.OrdinalIgnoreCase))
                {
                    blankPath = blankMxfVideoPath;
                }
                else
                {
                    blankPath = blankVideoPath;
                }

                // A position at or past the range length cannot fall inside any segment, so the
                // blank is added after the group's last segment.
                if (frameNoBefore >= totalNoOfFrames)
                {
                    group.Item2.Add(new T()
                    {
                        path = blankPath,
                        compositionData = new Asset.CompositionData()
                        {
                            SequenceIndex = group.Item2.Last().compositionData.SequenceIndex,
                            SegmentIndex = group.Item2.Last().compositionData.SegmentIndex + 1,
                            valueType = Asset.CompositionData.ValueType.FRAME,
                            entryPoint = 0,
                            duration = durationForBlankVideo,
                            editRate = newFrameRate
                        }
                    });
                }
                else
                {
                    for (int i = 0; i < group.Item2.Count; i++)
                    {
                        var item = group.Item2[i];
                        // Running extent of each segment: with durations 10 and 20, the first
                        // covers 0..9 and the second 10..29.
                        getTimelinePosIndexStart_temp = getTimelinePosIndexStart + 1;
                        getTimelinePosIndexEnd_temp = getTimelinePosIndexStart_temp + item.compositionData.duration - 1;
                        getTimelinePosIndexStart = getTimelinePosIndexEnd_temp;
                        if (frameNoBefore >= getTimelinePosIndexStart_temp && frameNoBefore <= getTimelinePosIndexEnd_temp)
                        {
                            // When the position is the segment's first frame, the blank goes in
                            // front of the segment, takes its segment index, and every segment
                            // after it moves up by one.
                            if (frameNoBefore == getTimelinePosIndexStart_temp)
                            {
                                group.Item2.Insert(i, new T()
                                {
                                    path = blankPath,
                                    compositionData = new Asset.CompositionData()
                                    {
                                        SequenceIndex = item.compositionData.SequenceIndex,
                                        SegmentIndex = item.compositionData.SegmentIndex,
                                        valueType = Asset.CompositionData.ValueType.FRAME,
                                        entryPoint = 0,
                                        duration = durationForBlankVideo,
                                        editRate = newFrameRate
                                    }
                                });
                                group.Item2.GetRange(i + 1, group.Item2.Count - (i + 1)).ForEach(a => a.compositionData.SegmentIndex++);
                            }
                            else if (frameNoBefore == getTimelinePosIndexEnd_temp)
                            {
                                group.Item2.Insert(i + 1, new T()
                                {
                                    path = blankPath,
                                    compositionData = new Asset.CompositionData()
                                    {
                                        SequenceIndex = item.compositionData.SequenceIndex,
                                        SegmentIndex = item.compositionData.SegmentIndex + 1,
                                        valueType = Asset.CompositionData.ValueType.FRAME,
                                        entryPoint = 0,
                                        duration = durationForBlankVideo,
                                        editRate = newFrameRate
                                    }
                                });
                                group.Item2.GetRange(i + 2, group.Item2.Count - (i + 2)).ForEach(a => a.compositionData.SegmentIndex++);
                            }
                            else
                            {
                                // Otherwise the segment is split around the blank. For example, a
                                // segment with entry 100 and duration 20 covering 10..29, cut at
                                // 15, keeps 100 for 5 frames, then comes the blank, then a clone
                                // from 105 for 15 frames.
                                long d1 = frameNoBefore - getTimelinePosIndexStart_temp;
                                long d2 = item.compositionData.duration - d1;

                                long ep = item.compositionData.entryPoint + d1;

                                item.compositionData.duration = d1;

                                group.Item2.Insert(i + 1, new T()
                                {
                                    path = blankPath,
                                    compositionData = new Asset.CompositionData()
                                    {
                                        SequenceIndex = item.compositionData.SequenceIndex,
                                        SegmentIndex = item.compositionData.SegmentIndex + 1,
                                        valueType = Asset.CompositionData.ValueType.FRAME,
                                        entryPoint = 0,
                                        duration = durationForBlankVideo,
                                        editRate = newFrameRate
                                    }
                                });

                                var cloned_item = item.CloneByJsonSerialization();
                                cloned_item.compositionData.entryPoint = ep;
                                cloned_item.compositionData.duration = d2;

                                cloned_item.compositionData.SegmentIndex = (item.compositionData.SegmentIndex + 2);
                                group.Item2.Insert(i + 2, cloned_item);

                                group.Item2.GetRange(i + 3, group.Item2.Count - (i + 3)).ForEach(a => a.compositionData.SegmentIndex++);
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Trims each group to the analysed range, where the mark out is the range length minus
        /// one. Segments before the mark in are dropped or shortened, and segments after the mark
        /// out are dropped. A mark in of zero or less leaves every group as it is.
        /// </summary>
        private void dealWithMarkIn<T>(long markIn, long totalNoOfFrames, List<(int, List<T>)> groups) where T : Asset, new()
        {
            if (markIn <= 0) return;
            long markOut = totalNoOfFrames - 1;

            foreach (var group in groups)
            {
                if (group.Item2.IsNullOrEmpty()) continue;
                
                long getTimelinePosIndexStart = -1;
                long getTimelinePosIndexStart_temp = 0;
                long getTimelinePosIndexEnd_temp = 0;
                for (int i = 0; i < group.Item2.Count; i++)
                {
                    var item = group.Item2[i];
                    getTimelinePosIndexStart_temp = getTimelinePosIndexStart + 1;
                    getTimelinePosIndexEnd_temp = item.compositionData.duration;
                    getTimelinePosIndexStart = getTimelinePosIndexStart_temp;

                    int removeCount=0;
                    if (markIn >= getTimelinePosIndexStart_temp && markIn <= getTimelinePosIndexEnd_temp)
                    {
                        if (markIn == getTimelinePosIndexStart_temp)
                        {
                            removeCount = i;
                            group.Item2.RemoveRange(0, removeCount);
                            i -= removeCount;
                        }
                        else
                        {
                            removeCount = i-1;
                            if (removeCount > 0)
                            {
                                group.Item2.RemoveRange(0, removeCount);
                                i -= removeCount;
                            }
                            long newDuration = getTimelinePosIndexEnd_temp - markIn + 1;
                            long newEntryPoint = group.Item2[0].compositionData.entryPoint + (markIn - getTimelinePosIndexStart_temp);
                            group.Item2[0].compositionData.entryPoint = newEntryPoint;
                            group.Item2[0].compositionData.duration = newDuration;
                        }
                    }

                    if (markOut >= getTimelinePosIndexStart_temp && markOut <= getTimelinePosIndexEnd_temp)
                    {
                        if (markOut == getTimelinePosIndexEnd_temp)
                        {
                            removeCount = group.Item2.Count - (i+1);
                            group.Item2.RemoveRange(i+1, removeCount);
                        }
                        else
                        {
                            long newDuration = markOut - getTimelinePosIndexStart_temp + 1;
                            group.Item2[i].compositionData.duration = newDuration;
                            removeCount = group.Item2.Count - (i + 1);
                            group.Item2.RemoveRange(i + 1, removeCount);
                        }
                    }



                    //reset
                    int segmentIndex = 0;
                    // After each step the group's segment indexes are renumbered from 0 in list
                    // order.
                    group.Item2.ForEach(a => a.compositionData.SegmentIndex = segmentIndex++);
                }
            }
        }
        /// <summary>
        /// Puts a zero-length copy of each group's first segment at the head of the group, with
        /// entry 0, and moves every other segment's index up by one. This is the same opening
        /// segment the older builder adds.
        /// </summary>
        private void addDummyFirstAsset<T>(List<(int, List<T>)> groups) where T : Asset, new()
        {
            foreach (var group in groups)
            {
                if (group.Item2.IsNullOrEmpty()) continue;
                var cloned_item = group.Item2[0].CloneByJsonSerialization();
                cloned_item.compositionData.duration = 0;
                cloned_item.compositionData.entryPoint = 0;
                group.Item2.Insert(0, cloned_item);
                group.Item2.GetRange(1, group.Item2.Count-1).ForEach(a => a.compositionData.SegmentIndex++);
            };
        }
        /// <summary>
        /// Builds the playback package for any layout: several video segments, several audio
        /// channels and subtitles. Each kind is brought to frames, trimmed to the mark range,
        /// padded with blanks at the same positions for each diff, given a zero-length first
        /// segment, and flattened back into the package. An IMF package is retyped as IMF_CUSTOM.
        /// </summary>
        public AssetPackage GetAssetPackageForPlaybackWithFileDifference(AssetPackage assetPackage, FileDiffHelper.DiffResult.Diff.SourceType sourceType, long totalNoOfFrames, double frameRate, long? markIn)
        {
            var newAssetPackage = assetPackage.Clone();
            newAssetPackage.markIn = null;
            newAssetPackage.markOut = null;
            newAssetPackage.forFileCompare = true;

            ObservableCollection_WithLockObj<TimelineMarker> timelineMarkers = null;
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
            {
                timelineMarkers = fileDifference_Source1_TimelineMarkers;
                if (positionMapping_source1 == null || positionMapping_source1.timelineToSource == null)
                {
                    return newAssetPackage;
                }
            }
            else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                timelineMarkers = fileDifference_Source2_TimelineMarkers;
                if (positionMapping_source2 == null || positionMapping_source2.timelineToSource == null)
                {
                    return newAssetPackage;
                }
            }

            if (newAssetPackage.videos.IsNullOrEmpty())
            {
                return newAssetPackage;
            }

            long newMarkIn = 0;
            if (markIn != null)
            {
                newMarkIn = (long)markIn;
            }

            if (newAssetPackage.videos.Count > 0)
            {

                //FOR MULTIPLE |file-segemnts| and |items in audio channels| and others
                var groupVideo = prepareAssetsGroups(totalNoOfFrames, frameRate, newAssetPackage.videos);
                // Audio from all channels is put into one list before grouping, so groups are
                // formed by sequence index across channels.
                var groupAudio = prepareAssetsGroups(totalNoOfFrames, frameRate, newAssetPackage.audioChannels.SelectMany(ac=>ac.audios).ToList());
                var groupSubtitle = prepareAssetsGroups(totalNoOfFrames, frameRate, newAssetPackage.subtitles);

                //MULTIPLE
                //for mark in and mark out
                dealWithMarkIn(newMarkIn, totalNoOfFrames, groupVideo);
                dealWithMarkIn(newMarkIn, totalNoOfFrames, groupAudio);
                dealWithMarkIn(newMarkIn, totalNoOfFrames, groupSubtitle);
                // The diffs are chosen and sized by the same rules as in the older builder,
                // including the shorter-replacement case.
                for (int i = 0; i < timelineMarkers.Count; i++)
                {
                    var marker = timelineMarkers[i];
                    var mExtData = marker.ExtData as CompareFileDifference_MarkerData;
                    if (mExtData == null) continue;

                    var diff = mExtData.diff;
                    if (diff == null) continue;

                    if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1 && diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Added) continue;
                    if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2 && diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Added) continue;
                    

                    long? frameNoBefore = null;
                    long? frameNoAfter = null;
                    long durationForBlankVideo = diff.timelinePosIndexEnd - diff.timelinePosIndexStart + 1;

                    if (diff.frameNoStart == null)
                    {
                        frameNoBefore = diff.frameNoBefore;
                        frameNoAfter = diff.frameNoAfter;
                    }
                    else//replaced
                    {
                        if (diff.frameNoEnd - diff.frameNoStart < diff.timelinePosIndexEnd - diff.timelinePosIndexStart)
                        {
                            frameNoBefore = diff.frameNoEnd;
                            frameNoAfter = diff.frameNoAfter;
                            durationForBlankVideo = (diff.timelinePosIndexEnd - diff.timelinePosIndexStart) - (((long)diff.frameNoEnd) - ((long)diff.frameNoStart));
                        }
                    }

                    if (frameNoBefore != null && frameNoAfter != null)
                    {
                        // The same blank is added at the same position to video, audio and
                        // subtitles, so all three stay aligned on the timeline.
                        addBlankSegments((long)frameNoBefore, durationForBlankVideo, totalNoOfFrames, groupVideo, frameRate);
                        addBlankSegments((long)frameNoBefore, durationForBlankVideo, totalNoOfFrames, groupAudio, frameRate);
                        addBlankSegments((long)frameNoBefore, durationForBlankVideo, totalNoOfFrames, groupSubtitle, frameRate);
                    }
                }
                addDummyFirstAsset(groupVideo);
                addDummyFirstAsset(groupAudio);
                addDummyFirstAsset(groupSubtitle);

                // The groups are flattened in group order; only items that are video assets are
                // kept.
                newAssetPackage.videos = new ObservableCollection<VideoAsset>(groupVideo.SelectMany(g => g.Item2).OfType<VideoAsset>());


                #region audio (embedded)
                var newAudioChannels = new ObservableCollection<AssetPackage.AudioChannel>()
                {
                    new AssetPackage.AudioChannel()
                    {
                        audios = new ObservableCollection<Asset>(),
                    }
                };

                var newEmbeddedChannelAudios = newAudioChannels[0].audios;
                // Embedded audio is cloned from the final video segments, so it includes the
                // blanks and the zero-length first segment.
                if (newAssetPackage.enableEmbeddedAudio)
                {
                    newEmbeddedChannelAudios.AddRange(newAssetPackage.videos.Select(v => v.CloneByJsonSerialization()).OfType<Asset>());
                }
                // The other audio's sequence indexes are shifted by the largest sequence index
                // among the embedded audios, or by 0 when there is none.
                int maxSequenceIndex = newEmbeddedChannelAudios.IsNullOrEmpty() ? 0 : newEmbeddedChannelAudios.Max(a => a.compositionData.SequenceIndex);

                #region copy OtherChannelAudios
                foreach (var g in groupAudio)
                {
                    if (g.Item2.IsNullOrEmpty()) continue;
                    // The Select changes each audio's sequence index on the object itself as it is
                    // added, so the group items change along with the channel.
                    newEmbeddedChannelAudios.AddRange(g.Item2.Select(a => { a.compositionData.SequenceIndex += maxSequenceIndex; return a; }).OfType<Asset>());
                }
                #endregion

                newAssetPackage.subtitles = new ObservableCollection<AssetPackage.SubtitleAsset>(groupSubtitle.SelectMany(g => g.Item2).OfType<AssetPackage.SubtitleAsset>());

                newAssetPackage.audioChannels = newAudioChannels;

                #endregion
            }
            if (newAssetPackage.type == AssetPackage.Type.IMF)
            {
                newAssetPackage.type = AssetPackage.Type.IMF_CUSTOM;
            }
            return newAssetPackage;
        }





        #region CompareFileDifferenceManager
        /// <summary>
        /// True once source 1 has a package and source 2 has metadata. Both of those setters raise
        /// this flag.
        /// </summary>
        public bool CanDoCompar
        {
            get
            {
                if (assetPackage_source1 == null || assetMetadata_source2 == null) return false;
                return true;
            }
        }

        /// <summary>
        /// Export is allowed only while a run exists and its parse has stored a result.
        /// </summary>
        public bool CanExportResult
        {
            get
            {
                if (compareFileDifferenceWork == null || compareFileDifferenceWork.result == null) return false;
                return true;
            }
        }

        /// <summary>
        /// Starts a comparison and, in GUI mode, blocks in the progress dialog until the dialog is
        /// closed.
        /// </summary>
        public void StartCompareFileDifference()
        {
            if (!CanDoCompar) return;

            this.axPlayerController_ForResult.MediaMatch_SyncEnable = true;

            // A player holding nothing or a comparison package gets its original back first, so
            // the analysis reads the original file. That load resets the old state, which is why
            // it must happen before the new run is created below.
            if (axPlayerController.currentAssetPackage == null || axPlayerController.currentAssetPackage.forFileCompare)
            {
                axPlayerController.Load(assetPackage_source1, "", true);
            }
            if (axPlayerController_CompareSource.currentAssetPackage == null || axPlayerController_CompareSource.currentAssetPackage.forFileCompare)
            {
                axPlayerController_CompareSource.Load(assetPackage_source2, "", true);
            }

            // A unique temp list path per source keeps runs from overwriting each other's files.
            string source1_outputFile = IXVELIO.IO.FileHelper.GetUniqueFilePath(Compare_TempDir, "source1_", ".txt");
            string source2_outputFile = IXVELIO.IO.FileHelper.GetUniqueFilePath(Compare_TempDir, "source2_", ".txt");

            // Assigning the new run also raises CanExportResult, which is false because there is
            // no result yet.
            compareFileDifferenceWork = new CompareFileDifferenceWork()
            {
                status = AXPlayerWrapper.MediaMatchStatusChanged.STARTED,
                workStatus = CompareFileDifferenceWork.WorkStatus.AnalyzingAssetPackagesFrames_ByOCX,
                source1_outputFile = source1_outputFile,
                source2_outputFile = source2_outputFile,

                source1_markIn = null,
                source1_markOut = null,
                source2_markIn = null,
                source2_markOut = null,
            };
            // A mark is recorded only when the player's range differs from the whole file. With
            // 1000 frames, start 0 and end 999, both marks stay null.
            if (axPlayerController.playStartFrame > 0)
            {
                compareFileDifferenceWork.source1_markIn = axPlayerController.playStartFrame;
            }
            if (axPlayerController.playEndFrame < axPlayerController.totalFrames - 1)
            {
                compareFileDifferenceWork.source1_markOut = axPlayerController.playEndFrame;
            }
            if (axPlayerController_CompareSource.playStartFrame > 0)
            {
                compareFileDifferenceWork.source2_markIn = axPlayerController_CompareSource.playStartFrame;
            }
            if (axPlayerController_CompareSource.playEndFrame < axPlayerController_CompareSource.totalFrames - 1)
            {
                compareFileDifferenceWork.source2_markOut = axPlayerController_CompareSource.playEndFrame;
            }
            // Analysis starts only after the run exists, because the event handler writes status
            // and progress into it.
            axPlayerController.StartMediaMatchAnalysis(source1_outputFile, source2_outputFile, false);

            // In GUI mode a modal progress prompt owned by the main window is shown. ShowDialog
            // returns when the COMPLETED handler closes it or the user closes it.
            if (axPlayerController.isGUIMode())
            {
                var win = axPlayerController.mainWindowAsOwner;
                var c = new CompareFileDifference_Prompt()
                {
                    Owner = win,
                    compareFileDifferenceManager = this
                };
                compareFileDifference_Prompt = c;
                c.Closed -= Win_Closed;
                c.Closed += Win_Closed;
                c.ShowDialog();
            }
        }

        /// <summary>
        /// The prompt is cleared only if the window that closed is the current prompt, so an older
        /// prompt closing late cannot clear a newer one.
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            if (compareFileDifference_Prompt == sender)
            {
                compareFileDifference_Prompt = null;
            }
        }

        /// <summary>
        /// Asks the player to stop. A resulting CANCELLED event marks the run Cancelled unless it
        /// has already finished or reached the parsing stage.
        /// </summary>
        public void CancelCompareFileDifference()
        {
            axPlayerController.CancelMediaMatchAnalysis();
        }

        /// <summary>
        /// Loads the original packages again with the trigger flag set, so the Reset caused by each
        /// load clears the comparison but leaves the result player's sync setting alone. Each
        /// player is started and paused at frame 0, and the main player is parked once more after
        /// source 2 loads.
        /// </summary>
        public void ReloadOriginalAssetPackages()
        {
            if (this.assetPackage_source1 != null)
            {
                this.assetPackage_source1.triggerForEditMarkInOutAfterAnalyzedFileDiff = true;
                axPlayerController.Load(assetPackage_source1, "", true);
                axPlayerController.Play();
                axPlayerController.PauseAndGoToPosition(0);
            }

            if (this.assetPackage_source2 != null)
            {
                this.assetPackage_source2.triggerForEditMarkInOutAfterAnalyzedFileDiff = true;
                axPlayerController_CompareSource.Load(assetPackage_source2, "", true);
                axPlayerController_CompareSource.Play();
                axPlayerController_CompareSource.PauseAndGoToPosition(0);

                axPlayerController.Play();
                axPlayerController.PauseAndGoToPosition(0);
            }
        }

        #region markers

        /// <summary>
        /// Navigation covers source 1 markers only. Marker starts are converted with
        /// Util.GetPlayPosition before seeking the result player.
        /// </summary>
        public bool CanGoToFirstMarker { get { return !fileDifference_Source1_TimelineMarkers.IsNullOrEmpty(); } }

        public void GoToFirstMarker()
        {
            if (fileDifference_Source1_TimelineMarkers.IsNullOrEmpty()) return;

            var markerPosition = Util.GetPlayPosition(fileDifference_Source1_TimelineMarkers.First().Start);
            axPlayerController_ForResult.PauseAndGoToPosition(markerPosition);
        }


        public bool CanGoToLastMarker { get { return !fileDifference_Source1_TimelineMarkers.IsNullOrEmpty(); } }

        public void GoToLastMarker()
        {
            if (fileDifference_Source1_TimelineMarkers.IsNullOrEmpty()) return;

            var markerPosition = Util.GetPlayPosition(fileDifference_Source1_TimelineMarkers.Last().Start);
            axPlayerController_ForResult.PauseAndGoToPosition(markerPosition);
        }


        public bool CanGoToPreviousMarker { get { return GetNewPositionForPrevioustMarker() != null; } }

        /// <summary>
        /// Returns the start of the last marker that ends before the main player's position; the
        /// scan stops at the first marker that has not ended. With markers 10..14 and 30..35,
        /// position 32 gives 10 and position 40 gives 30.
        /// </summary>
        private long? GetNewPositionForPrevioustMarker()
        {
            long? positionMarkerPosition = null;
            if (fileDifference_Source1_TimelineMarkers.IsNullOrEmpty()) return positionMarkerPosition;

            var pos = this.axPlayerController.positionForTrack;
            for (int i = 0; i < fileDifference_Source1_TimelineMarkers.Count; i++)
            {
                var mm = fileDifference_Source1_TimelineMarkers[i];
                if (pos > mm.End)
                {
                    positionMarkerPosition = Util.GetPlayPosition(mm.Start);
                }
                else
                {
                    break;
                }
            }
            return positionMarkerPosition;
        }

        /// <summary>
        /// Seeks only when a previous marker exists, which CanGoToPreviousMarker reports.
        /// </summary>
        public void GoToPreviousMarker()
        {
            if (fileDifference_Source1_TimelineMarkers.IsNullOrEmpty()) return;

            var markerPosition = GetNewPositionForPrevioustMarker();
            if (markerPosition != null)
            {
                axPlayerController_ForResult.PauseAndGoToPosition((long)markerPosition);
            }
        }



        public bool CanGoToNextMarker { get { return GetNewPositionForNextMarker() != null; } }

        /// <summary>
        /// Returns the start of the first marker that begins after the main player's position. With
        /// markers 10..14 and 30..35, position 12 gives 30 and position 31 gives null.
        /// </summary>
        private long? GetNewPositionForNextMarker()
        {
            long? positionMarkerPosition = null;
            if (fileDifference_Source1_TimelineMarkers.IsNullOrEmpty()) return positionMarkerPosition;

            var pos = this.axPlayerController.positionForTrack;
            for (int i = 0; i < fileDifference_Source1_TimelineMarkers.Count; i++)
            {
                var mm = fileDifference_Source1_TimelineMarkers[i];
                if (pos < mm.Start)
                {
                    positionMarkerPosition = Util.GetPlayPosition(mm.Start);
                    break;
                }
            }
            return positionMarkerPosition;
        }

        public void GoToNextMarker()
        {
            if (fileDifference_Source1_TimelineMarkers.IsNullOrEmpty()) return;

            var markerPosition = GetNewPositionForNextMarker();
            if (markerPosition != null)
            {
                axPlayerController_ForResult.PauseAndGoToPosition((long)markerPosition);
            }
        }
        #endregion

        #region report
        private static string _BaseTempDir;
        /// <summary>
        /// Report working root, ComparReport under the application temp directory. Unlike
        /// Compare_TempDir, it is checked and created again on every access.
        /// </summary>
        private static string BaseTempDir
        {
            get
            {
                if (_BaseTempDir == null)
                {
                    _BaseTempDir = Path.Combine(Config.Paths.AppTempDirectory, "ComparReport");
                }
                DirectoryHelper.CreateDirectoryIfNotExist(_BaseTempDir);
                return _BaseTempDir;
            }
        }

        private static string _ReportXSLTTempDir;
        /// <summary>
        /// Folder the report templates are extracted to. Whether it exists decides whether
        /// PrepareReportGenerateConfig extracts them.
        /// </summary>
        private static string ReportXSLTTempDir
        {
            get
            {
                if (_ReportXSLTTempDir == null)
                {
                    _ReportXSLTTempDir = Path.Combine(BaseTempDir, "XSLT");
                }
                return _ReportXSLTTempDir;
            }
        }
        private static string _ReportPDFWorkingTempDir;
        /// <summary>
        /// Parent folder of the per-export working folders, each of which is deleted after its PDF
        /// is made.
        /// </summary>
        private static string ReportPDFWorkingTempDir
        {
            get
            {
                if (_ReportPDFWorkingTempDir == null)
                {
                    _ReportPDFWorkingTempDir = Path.Combine(BaseTempDir, "PDFWorking");
                }
                return _ReportPDFWorkingTempDir;
            }
        }

        /// <summary>
        /// Settings for producing the report. The DefaultValue attribute holds the converter's
        /// argument template, with $(...) placeholders for the HTML file, footer and output paths.
        /// XSLT_Transform is the compiled stylesheet that turns the XML report into HTML.
        /// </summary>
        public class ReportGenerateConfig : ObjectWithApplyDefaultValue
        {
            private string _WkhtmltopdfArgs;
            [System.ComponentModel.DefaultValue("--dpi 1000 --image-dpi 1000 --image-quality 100 --zoom 1.25 -T 10 -B 12 -L 10 -R 10 \"$(HtmlFilePath)\" --footer-spacing 2 --footer-html \"$(DefaultFooterHtmlFilePath)\" --print-media-type \"$(OutputFilePath)\"")]
            public string WkhtmltopdfArgs
            {
                get { return _WkhtmltopdfArgs; }
                set
                {
                    if (String.Equals(_WkhtmltopdfArgs, value, StringComparison.Ordinal)) return;
                    _WkhtmltopdfArgs = value;
                    OnPropertyChanged("WkhtmltopdfArgs");
                }
            }

            private XslCompiledTransform _XSLT_Transform;
            public XslCompiledTransform XSLT_Transform
            {
                get
                {
                    return _XSLT_Transform;
                }
                set
                {
                    if (Object.Equals(_XSLT_Transform, value)) return;
                    _XSLT_Transform = value;
                    OnPropertyChanged("XSLT_Transform");
                }
            }
        }
        /// <summary>
        /// Built on first use. A failed build returns null, which is not cached, so the next access
        /// tries again.
        /// </summary>
        private ReportGenerateConfig _reportGenerateConfig;
        private ReportGenerateConfig reportGenerateConfig
        {
            get
            {
                if (_reportGenerateConfig == null)
                {
                    _reportGenerateConfig = PrepareReportGenerateConfig();
                }
                return _reportGenerateConfig;
            }
        }
        /// <summary>
        /// Extracts the embedded report zip into the XSLT folder only when that folder does not
        /// exist yet; an existing folder is used as it is. It then compiles Xml_to_Pdf.xslt from
        /// that folder. Any exception gives null.
        /// </summary>
        private ReportGenerateConfig PrepareReportGenerateConfig()
        {
            try
            {
                string xsltDir = ReportXSLTTempDir;
                if (!Directory.Exists(xsltDir))
                {
                    //default configurations
                    Assembly execAssembly = Assembly.GetExecutingAssembly();
                    var resourcePath = execAssembly.GetName().Name + ".resources.Compar.ComparReport.zip";
                    using (var stream = execAssembly.GetManifestResourceStream(resourcePath))
                    {
                        using (ZipFile zip = ZipFile.Read(stream))
                        {
                            zip.ExtractAll(xsltDir, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }

                var ctrl = new ReportGenerateConfig();

                var _xslCompiledTransform = new XslCompiledTransform();
                _xslCompiledTransform.Load(Path.Combine(xsltDir, "Xml_to_Pdf.xslt"));

                ctrl.XSLT_Transform = _xslCompiledTransform;
                return ctrl;
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// Root content of the exported report: both packages, the four marks of the run, and the
        /// result in report form. It is serialized to JSON and then converted to XML.
        /// </summary>
        public class FileDifferenceReportData : ObjectWithApplyDefaultValue
        {
            #region AssetPackage_Source1
            private AssetPackage _AssetPackage_Source1;
            public AssetPackage AssetPackage_Source1
            {
                get { return _AssetPackage_Source1; }
                set
                {
                    if (Object.Equals(_AssetPackage_Source1, value)) return;
                    _AssetPackage_Source1 = value;
                    OnPropertyChanged("AssetPackage_Source1");
                }
            }
            #endregion

            #region AssetPackage_Source2
            private AssetPackage _AssetPackage_Source2;
            public AssetPackage AssetPackage_Source2
            {
                get { return _AssetPackage_Source2; }
                set
                {
                    if (Object.Equals(_AssetPackage_Source2, value)) return;
                    _AssetPackage_Source2 = value;
                    OnPropertyChanged("AssetPackage_Source2");
                }
            }
            #endregion

            #region Source1
            private long? _Source1_MarkIn;
            public long? Source1_MarkIn
            {
                get { return _Source1_MarkIn; }
                set
                {
                    if (Nullable.Equals(_Source1_MarkIn, value)) return;
                    _Source1_MarkIn = value;
                    OnPropertyChanged("Source1_MarkIn");
                }
            }

            private long? _Source1_MarkOut;
            public long? Source1_MarkOut
            {
                get { return _Source1_MarkOut; }
                set
                {
                    if (Nullable.Equals(_Source1_MarkOut, value)) return;
                    _Source1_MarkOut = value;
                    OnPropertyChanged("Source1_MarkOut");
                }
            }
            #endregion

            #region Source2
            private long? _Source2_MarkIn;
            public long? Source2_MarkIn
            {
                get { return _Source2_MarkIn; }
                set
                {
                    if (Nullable.Equals(_Source2_MarkIn, value)) return;
                    _Source2_MarkIn = value;
                    OnPropertyChanged("Source2_MarkIn");
                }
            }

            private long? _Source2_MarkOut;
            public long? Source2_MarkOut
            {
                get { return _Source2_MarkOut; }
                set
                {
                    if (Nullable.Equals(_Source2_MarkOut, value)) return;
                    _Source2_MarkOut = value;
                    OnPropertyChanged("Source2_MarkOut");
                }
            }
            #endregion


            #region Result
            private ResultData _Result;
            public ResultData Result
            {
                get { return _Result; }
                set
                {
                    if (Object.Equals(_Result, value)) return;
                    _Result = value;
                    OnPropertyChanged("Result");
                }
            }

            #endregion

            /// <summary>
            /// Report form of the result. Diffs become DiffData with position details, and metadata
            /// becomes ProjectData instead of AssetMetadata.
            /// </summary>
            public class ResultData : ObjectWithApplyDefaultValue
            {
                #region TimelineTotalNoOfFrames
                private long _TimelineTotalNoOfFrames;
                public long TimelineTotalNoOfFrames
                {
                    get { return _TimelineTotalNoOfFrames; }
                    set
                    {
                        if (_TimelineTotalNoOfFrames == value) return;
                        _TimelineTotalNoOfFrames = value;
                        OnPropertyChanged("TimelineTotalNoOfFrames");
                    }
                }
                #endregion

                #region Source1
                private SourceResult _Source1;
                public SourceResult Source1
                {
                    get { return _Source1; }
                    set
                    {
                        if (Object.Equals(_Source1, value)) return;
                        _Source1 = value;
                        OnPropertyChanged("Source1");
                    }
                }
                #endregion

                #region Source2
                private SourceResult _Source2;
                public SourceResult Source2
                {
                    get { return _Source2; }
                    set
                    {
                        if (Object.Equals(_Source2, value)) return;
                        _Source2 = value;
                        OnPropertyChanged("Source2");
                    }
                }
                #endregion

                /// <summary>
                /// A diff plus its start, end and duration worked out as frame numbers, times and
                /// timecodes.
                /// </summary>
                public class DiffData : FileDiffHelper.DiffResult.Diff
                {
                    #region details
                    private MarkerWithPositionDatas _details;
                    public MarkerWithPositionDatas details
                    {
                        get { return _details; }
                        set
                        {
                            if (Object.Equals(_details, value)) return;
                            _details = value;
                            OnPropertyChanged("details");
                        }
                    }
                    #endregion
                }


                public class SourceResult
                {
                    public double FrameRate { get; set; }

                    public bool IsDropFrame { get; set; }

                    public TimecodeData StartTimecode { get; set; }

                    public AnnotationProject.QCReport.Data.ProjectData AssetMetadata { get; set; }

                    public List<DiffData> Diffs { get; set; }
                }
            }
        }


        /// <summary>
        /// One position or length given three ways: frame number, time and timecode.
        /// </summary>
        public class PositionData : ObjectWithApplyDefaultValue
        {
            #region FrameNo
            private long _FrameNo;
            public long FrameNo
            {
                get { return _FrameNo; }
                set
                {
                    if (_FrameNo == value) return;
                    _FrameNo = value;
                    OnPropertyChanged("FrameNo");
                }
            }
            #endregion

            #region FrameTime
            private TimeData _Time;
            public TimeData Time
            {
                get { return _Time; }
                set
                {
                    if (Object.Equals(_Time, value)) return;
                    _Time = value;
                    OnPropertyChanged("Time");
                }
            }
            #endregion

            #region FrameTimecode
            private TimecodeData _Timecode;
            public TimecodeData Timecode
            {
                get { return _Timecode; }
                set
                {
                    if (Equals(_Timecode, value)) return;
                    _Timecode = value;
                    OnPropertyChanged("Timecode");
                }
            }
            #endregion
        }


        /// <summary>
        /// Start, end and duration of one diff, each as a PositionData, plus a text description.
        /// </summary>
        public class MarkerWithPositionDatas : ObjectWithApplyDefaultValue
        {
            #region Start
            private PositionData _Start;
            public PositionData Start
            {
                get { return _Start; }
                set
                {
                    if (Object.Equals(_Start, value)) return;
                    _Start = value;
                    OnPropertyChanged("Start");
                }
            }
            #endregion

            #region End
            private PositionData _End;
            public PositionData End
            {
                get { return _End; }
                set
                {
                    if (Object.Equals(_End, value)) return;
                    _End = value;
                    OnPropertyChanged("End");
                }
            }
            #endregion

            #region DurationInFrames
            private PositionData _Duration;
            public PositionData Duration
            {
                get { return _Duration; }
                set
                {
                    if (Object.Equals(_Duration, value)) return;
                    _Duration = value;
                    OnPropertyChanged("Duration");
                }
            }
            #endregion

            #region Description
            private string _Description;
            public string Description
            {
                get { return _Description; }
                set
                {
                    if (String.Equals(_Description, value, StringComparison.Ordinal)) return;
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
            #endregion
        }

        /// <summary>
        /// Wrapper with a single property. Converting JSON to XML without a root name needs exactly
        /// one top-level property, so ComparReport becomes the root element.
        /// </summary>
        public class FileDifferenceReport: ObjectWithApplyDefaultValue
        {
            #region ComparReport
            private FileDifferenceReportData _ComparReport;
            public FileDifferenceReportData ComparReport
            {
                get { return _ComparReport; }
                set
                {
                    if (Object.Equals(_ComparReport, value)) return;
                    _ComparReport = value;
                    OnPropertyChanged("ComparReport");
                }
            }
            #endregion
        }

        private static JsonSerializerSettings _ExportReportJsonSerializerSettings;
        /// <summary>
        /// Shared settings for the report JSON: the contract resolver that drops marked properties,
        /// and enums written as their names instead of numbers.
        /// </summary>
        private static JsonSerializerSettings ExportReportJsonSerializerSettings
        {
            get
            {
                if (_ExportReportJsonSerializerSettings == null)
                {
                    _ExportReportJsonSerializerSettings = new JsonSerializerSettings()
                    {
                        ContractResolver = new JsonSerializeContractResolver(),
                        Converters =
                        {
                            new StringEnumConverter(),
                        },
                    };
                }
                return _ExportReportJsonSerializerSettings;
            }
        }

        /// <summary>
        /// Makes properties marked JsonIgnoreInExportReport never serialize; every other property
        /// keeps the default handling.
        /// </summary>
        private class JsonSerializeContractResolver : DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttributes(typeof(JsonIgnoreInExportReportAttribute), true).Length > 0)
                {
                    property.ShouldSerialize = instance => { return false; };
                }
                return property;
            }

        }

        /// <summary>
        /// Builds the PDF from the XML report: XSLT to HTML, a private copy of the template folder,
        /// the HTML written into that copy, and the PDF generated from it. The working folder is
        /// deleted in finally. Any failure is logged and returns null. The inner catch replaces the
        /// original error, so the log records only the generic message.
        /// </summary>
        public byte[] ExportDiffInPdf()
        {
            try
            {
                var xml = ExportDiffInXml();
                if (xml == null) return null;

                if (this.reportGenerateConfig == null) return null;
                var htmlContent = XMLHelper.TransformByXSLT(xml.ToString(), this.reportGenerateConfig.XSLT_Transform);

                // A unique working folder per export means concurrent exports do not share files.
                string subProcessTempDir = DirectoryHelper.GetUniqueDirectoryPath(ReportPDFWorkingTempDir);
                try
                {
                    DirectoryHelper.CreateDirectoryIfNotExist(subProcessTempDir);
                    // The whole template folder is copied into the working folder, next to where
                    // the HTML file is written.
                    DirectoryHelper.DirectoryCopy(ReportXSLTTempDir, subProcessTempDir, true);

                    string htmlOutputPath = IXVELIO.IO.FileHelper.GetUniqueFilePath(subProcessTempDir) + ".html";
                    File.WriteAllText(htmlOutputPath, htmlContent);

                    return AnnotationProject.QCReport.QCReportManager.GeneratePDF_FromHtmlFile(htmlOutputPath,  this.reportGenerateConfig.WkhtmltopdfArgs, subProcessTempDir, subProcessTempDir);
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to generate PDF");
                }
                finally
                {
                    if (Directory.Exists(subProcessTempDir))
                    {
                        Directory.Delete(subProcessTempDir, true);
                    }
                }
            }
            catch (Exception ex)
            {
                var log = Log.Instance;
                log.AddAccessToFile("Failed in ExportDiffInPdf");
                log.AddAccessToFile(ex.Message);
                log.AddAccessToFile(ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Builds the report XML from the stored result. Frame numbers are shifted to positions in
        /// the full file and timeline indexes to 0-based. Any exception is logged and gives null.
        /// </summary>
        public XDocument ExportDiffInXml()
        {
            try
            {
                var folderData = new FileDifferenceReportData()
                {
                    AssetPackage_Source1 = assetPackage_source1,
                    AssetPackage_Source2 = assetPackage_source2,
                    Source1_MarkIn = compareFileDifferenceWork?.source1_markIn,
                    Source1_MarkOut = compareFileDifferenceWork?.source1_markOut,
                    Source2_MarkIn = compareFileDifferenceWork?.source2_markIn,
                    Source2_MarkOut = compareFileDifferenceWork?.source2_markOut,
                };

                #region data
                // The result is cloned by JSON, so the shifts below leave the stored result
                // unchanged; the clone also drops the mapping, which carries the ignore attribute.
                CompareFileDifferenceWork.Result workResult = compareFileDifferenceWork?.result?.CloneByJsonSerialization();
                FileDifferenceReportData.ResultData reportData_result = null;

                // Each source's shift is its mark in, or 0 when the range starts at frame 0.
                long timelinePosIndexOffset_source1 = 0;
                if (folderData.Source1_MarkIn != null)
                {
                    timelinePosIndexOffset_source1 = (long)folderData.Source1_MarkIn;
                }
                long timelinePosIndexOffset_source2 = 0;
                if (folderData.Source2_MarkIn != null)
                {
                    timelinePosIndexOffset_source2 = (long)folderData.Source2_MarkIn;
                }

                if (workResult != null)
                {
                    reportData_result = new FileDifferenceReportData.ResultData();
                    reportData_result.TimelineTotalNoOfFrames = workResult.TimelineTotalNoOfFrames;


                    // Metadata is converted into the report's project form. The template is
                    // cleared on the source 1 copy only.
                    var assetMetadata1_all = QCReportDataHelper.GetProjectData(assetMetadata_source1);
                    assetMetadata1_all.AssetMetadataTemplate = null;

                    var assetMetadata2_all = QCReportDataHelper.GetProjectData(assetMetadata_source2); 

                    reportData_result.Source1 = new FileDifferenceReportData.ResultData.SourceResult()
                    {
                        AssetMetadata = assetMetadata1_all,
                        FrameRate = workResult.Source1.FrameRate,
                        IsDropFrame = workResult.Source1.IsDropFrame,
                        StartTimecode = workResult.Source1.StartTimecode,
                        Diffs = workResult.Source1.Diffs.Select(d =>
                        {
                            var newDiff = d.CloneToTargetTypeByJsonSerialization<FileDiffHelper.DiffResult.Diff, FileDifferenceReportData.ResultData.DiffData>();
                            newDiff.details = GetMarkerWithPositionDatas(d, timelinePosIndexOffset_source1, workResult.Source1.FrameRate, workResult.Source1.IsDropFrame, workResult.Source1.StartTimecode );
                            return newDiff;
                        }).ToList()
                    };
                    reportData_result.Source2 = new FileDifferenceReportData.ResultData.SourceResult()
                    {
                        AssetMetadata = assetMetadata2_all,
                        FrameRate = workResult.Source2.FrameRate,
                        IsDropFrame = workResult.Source2.IsDropFrame,
                        StartTimecode = workResult.Source2.StartTimecode,
                        Diffs = workResult.Source2.Diffs.Select(d =>
                        {
                            var newDiff = d.CloneToTargetTypeByJsonSerialization<FileDiffHelper.DiffResult.Diff, FileDifferenceReportData.ResultData.DiffData>();
                            newDiff.details = GetMarkerWithPositionDatas(d, timelinePosIndexOffset_source2, workResult.Source2.FrameRate, workResult.Source2.IsDropFrame, workResult.Source2.StartTimecode );
                            return newDiff;
                        }).ToList()
                    };

                    //shift frame numbers by mark in and timeline indexes to start at 0
                    var s1diffs = reportData_result.Source1?.Diffs ?? new List<FileDifferenceReportData.ResultData.DiffData>();
                    var s2diffs = reportData_result.Source2?.Diffs ?? new List<FileDifferenceReportData.ResultData.DiffData>();
                    // 1-based frame numbers relative to the range become 0-based frames of the
                    // full file: add the mark in, subtract one. With mark in 100, frameNoStart 5
                    // becomes 104; with no mark in, it becomes 4. Timeline indexes simply drop by
                    // one.
                    if (!s1diffs.IsNullOrEmpty())
                    {
                        foreach(var d in s1diffs)
                        {
                            if (d.frameNoStart != null)
                                d.frameNoStart = (long)d.frameNoStart + (timelinePosIndexOffset_source1 - 1);
                            
                            if (d.frameNoEnd != null)
                                d.frameNoEnd = (long)d.frameNoEnd + (timelinePosIndexOffset_source1 - 1);
                            
                            d.frameNoBefore += (timelinePosIndexOffset_source1 - 1);
                            d.frameNoAfter += (timelinePosIndexOffset_source1 - 1);
                            d.timelinePosIndexStart -= 1;
                            d.timelinePosIndexEnd -= 1;
                        }
                    }
                    // Same shift for source 2, using its own mark in.
                    if (!s2diffs.IsNullOrEmpty())
                    {
                        foreach (var d in s2diffs)
                        {
                            if (d.frameNoStart != null)
                                d.frameNoStart = (long)d.frameNoStart + (timelinePosIndexOffset_source2 - 1);
                            
                            if (d.frameNoEnd != null)
                                d.frameNoEnd = (long)d.frameNoEnd + (timelinePosIndexOffset_source2 - 1);
                            
                            d.frameNoBefore += (timelinePosIndexOffset_source2 - 1);
                            d.frameNoAfter += (timelinePosIndexOffset_source2 - 1);
                            d.timelinePosIndexStart -= 1;
                            d.timelinePosIndexEnd -= 1;
                        }
                    }
                }
                folderData.Result = reportData_result;
                #endregion


                // The report is written as indented JSON and turned into XML with array attributes
                // on, so a list with one element still reads as a list in the XML.
                return JsonConvert.DeserializeXNode(JsonConvert.SerializeObject(new FileDifferenceReport
                {
                    ComparReport = folderData
                }, Formatting.Indented, ExportReportJsonSerializerSettings), null, true);
            }
            catch (Exception ex)
            {
                var log = Log.Instance;
                log.AddAccessToFile("Failed in ExportDiffInXml.");
                log.AddAccessToFile(ex.Message);
                log.AddAccessToFile(ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Returns the CSV text for one source, or null when there is no result or the source type
        /// is neither value.
        /// </summary>
        public string ExportDiffMarkersInCSV(FileDiffHelper.DiffResult.Diff.SourceType sourceType)
        {
            string result = null;
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
            {
                var csvContent = ExportDiffMarkersInCSV(sourceType, compareFileDifferenceWork?.result?.Source1);
                if (csvContent != null)
                {
                    result = csvContent.ToString();
                }
            }
            else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                var csvContent = ExportDiffMarkersInCSV(sourceType, compareFileDifferenceWork?.result?.Source2);
                if (csvContent != null)
                {
                    result = csvContent.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Works out the diff's 0-based frames in the full file. A replaced range runs from
        /// frameNoStart - 1 to frameNoEnd - 1, plus the mark in, or is one frame long when
        /// frameNoEnd is null. A gap is the single frame frameNoBefore plus the mark in. For
        /// example, replaced 5..9 with mark in 100 gives 104..108, 5 frames.
        /// </summary>
        public MarkerWithPositionDatas GetMarkerWithPositionDatas(Diff diff, long markIn, double frameRate, bool isDropFrame, TimecodeData startTimecode)
        {
            if (diff == null) return null;

            //note: dont -1 else error for playback first frame
            bool isDiff_replace = (diff.frameNoStart != null);
            long frameNoStart = isDiff_replace ? ((long)diff.frameNoStart - 1) : (diff.frameNoBefore + 1 - 1);
            frameNoStart += markIn;

            TimeData frameTimeStart = VideoHelper.GetTimeDataFromFrame(frameNoStart, frameRate);
            string frameTimeStart_displayStr = frameTimeStart.getDisplayString;

            // Timecodes are computed from the source's start timecode, frame rate and drop-frame
            // flag, so they match what the player shows for that source.
            TimecodeData frameTimecodeStart = Util.DisplayHelper.GetTCR(frameNoStart, frameRate, isDropFrame, startTimecode);
            string frameTimecodeStart_displayStr = frameTimecodeStart.getDisplayString;
                        

            long frameNoEnd = frameNoStart;

            TimeData frameTimeEnd;
            TimecodeData frameTimecodeEnd;
            string description = "";
            var diffType = diff.diffType.ToString();

            bool isFinalFrame = false;
            if (isDiff_replace)
            {
                if (diff.frameNoEnd == null)
                {
                    isFinalFrame = true;
                }
                else
                {
                    frameNoEnd = (long)diff.frameNoEnd - 1;
                    frameNoEnd += markIn;
                }
            }
            else
            {
                frameNoEnd = frameNoStart;
            }

            // Only Added and Removed diffs get a description, the count of their timeline span;
            // for example, 20..24 reads "5 frames added". Other types get an empty text.
            if (diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Added)
            {
                description = (diff.timelinePosIndexEnd - diff.timelinePosIndexStart + 1).ToString() + " frames added";
            }
            else if (diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Removed)
            {
                description = (diff.timelinePosIndexEnd - diff.timelinePosIndexStart + 1).ToString() + " frames removed";
            }

            // With no end frame, the end copies the start's frame, time and timecode, so the
            // duration is 1 frame and zero time.
            if (isFinalFrame)
            {
                frameNoEnd = frameNoStart;

                frameTimeEnd = frameTimeStart.CloneByJsonSerialization();
                frameTimecodeEnd = frameTimecodeStart.CloneByJsonSerialization();
            }
            else
            {
                frameTimeEnd = VideoHelper.GetTimeDataFromFrame(frameNoEnd, frameRate);
                string frameTimeEnd_displayStr = frameTimeEnd.getDisplayString;

                frameTimecodeEnd = Util.DisplayHelper.GetTCR(frameNoEnd, frameRate, isDropFrame, startTimecode);
                string frameTimecodeEnd_displayStr = frameTimecodeEnd.getDisplayString;
            }


            // Duration is counted inclusively in frames, while its time is end minus start, so a
            // one-frame diff shows 1 frame and zero seconds.
            return new MarkerWithPositionDatas()
            {
                Start = new PositionData() { FrameNo = frameNoStart, Time = frameTimeStart, Timecode = frameTimecodeStart },
                End = new PositionData() { FrameNo = frameNoEnd, Time = frameTimeEnd, Timecode = frameTimecodeEnd },
                Duration = new PositionData() { FrameNo = frameNoEnd - frameNoStart + 1, Time = TimeData.ParseFromDouble(frameTimeEnd.totalInSeconds - frameTimeStart.totalInSeconds), Timecode = TimecodeData.ParseFromString(VideoMaths.GetDurationFromTimecode(frameTimecodeStart.getDisplayString, frameTimecodeEnd.getDisplayString, frameRate))},
                Description = description,
            };
        }

        /// <summary>
        /// Writes a header line and then one row per diff. Times, timecodes, type and description
        /// are quoted, and frame numbers are written bare. The mark in comes from the current run
        /// for the requested source.
        /// </summary>
        private StringBuilder ExportDiffMarkersInCSV(FileDiffHelper.DiffResult.Diff.SourceType sourceType, CompareFileDifferenceWork.Result.SourceResult sourceResult)
        {
            if (sourceResult == null) return null;
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("frame_start,frame_end,time_start,time_end,timecode_start,timecode_end,marker_type,desciption");

            double frameRate = sourceResult.FrameRate;
            bool isDropFrame = sourceResult.IsDropFrame;
            var diffs = sourceResult.Diffs;
            if (!diffs.IsNullOrEmpty())
            {
                long markIn = 0;
                if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1 && compareFileDifferenceWork?.source1_markIn != null)
                {
                    markIn = (long)compareFileDifferenceWork?.source1_markIn;
                }
                else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2 && compareFileDifferenceWork?.source2_markIn != null)
                {
                    markIn = (long)compareFileDifferenceWork?.source2_markIn;
                }

                foreach (var diff in diffs)
                {
                    var m = GetMarkerWithPositionDatas(diff, markIn, frameRate, isDropFrame, sourceResult.StartTimecode);
                    stringBuilder.AppendLine(m.Start.FrameNo.ToString() + "," + m.End.FrameNo.ToString() + ",\"" + m.Start.Time.getDisplayString + "\"," + "\"" + m.End.Time.getDisplayString + "\"" + ",\"" + m.Start.Timecode.getDisplayString + "\"," + "\"" + m.End.Timecode.getDisplayString + "\"" + ",\"" + diff.diffType.ToString() + "\",\"" + m.Description + "\"");
                }
            }
            return stringBuilder;
        }

        /// <summary>
        /// Suggested file name built from both packages' file names without extension, falling back
        /// to "Source 1" and "Source 2". Files named a.mxf and b.mov give "a - compare - b".
        /// </summary>
        private string Get_Export_FileName()
        {
            var fileName1 = this.assetPackage_source1?.availableOpenFilePath;
            if (fileName1 != null)
            {
                fileName1 = Path.GetFileNameWithoutExtension(fileName1);
            }

            var fileName2 = this.assetPackage_source2?.availableOpenFilePath;
            if (fileName2 != null)
            {
                fileName2 = Path.GetFileNameWithoutExtension(fileName2);
            }

            if (fileName1.IsNullOrEmpty()) fileName1 = "Source 1";
            if (fileName2.IsNullOrEmpty()) fileName2 = "Source 2";

            return fileName1 + " - compare - " + fileName2;
        }

        /// <summary>
        /// Asks for a target path and saves the XML report there. Any exception is logged and shown
        /// in a message box owned by the main window.
        /// </summary>
        public void ExportDiffInXmlPrompt()
        {
            if (!CanExportResult) return;

            string fileName = Get_Export_FileName() +".xml";

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = fileName,
                Filter = "XML (.xml)|*.xml|All files|*.*",
            };

            if (saveFileDialog.ShowDialogWithoutException() == true)
            {
                var outputXmlFilePath = saveFileDialog.FileName;
                try
                {
                    var xml = ExportDiffInXml();
                    xml.Save(outputXmlFilePath);
                }
                catch (Exception ex)
                {
                    var log = Log.Instance;
                    log.AddAccessToFile("Failed to export file difference report.");
                    log.AddAccessToFile(ex.Message);
                    log.AddAccessToFile(ex.StackTrace);
                    System.Windows.MessageBox.Show(axPlayerController.mainWindowAsOwner, "Failed to export file difference report. " + Environment.NewLine + ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks for a target path and writes the PDF bytes. A null or empty result is raised as a
        /// failure, so it is logged and shown like any other error.
        /// </summary>
        public void ExportDiffInPdfPrompt()
        {
            if (!CanExportResult) return;

            string fileName = Get_Export_FileName() +".pdf";

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = fileName,
                Filter = "PDF (.pdf)|*.pdf|All files|*.*",
            };

            if (saveFileDialog.ShowDialogWithoutException() == true)
            {
                var outputFilePath = saveFileDialog.FileName;

                try
                {
                    byte[] bytes = ExportDiffInPdf();
                    if (bytes.IsNullOrEmpty())
                    {
                        throw new Exception("Failed to export report in PDF.");
                    }
                    File.WriteAllBytes(outputFilePath, bytes);
                }
                catch (Exception ex)
                {
                    var log = Log.Instance;
                    log.AddAccessToFile("Failed to export file difference report.");
                    log.AddAccessToFile(ex.Message);
                    log.AddAccessToFile(ex.StackTrace);
                    System.Windows.MessageBox.Show(axPlayerController.mainWindowAsOwner, "Failed to export file difference report. " + Environment.NewLine + ex.Message);
                }
            }
        }

        /// <summary>
        /// The package's file name without extension, or null when the package has no path, in
        /// which case the suggested name is just the extension.
        /// </summary>
        private string Get_Export_FileName_For_Csv(AssetPackage assetPackage)
        {
            var fileName = assetPackage?.availableOpenFilePath;
            if (fileName != null)
            {
                fileName = Path.GetFileNameWithoutExtension(fileName);
            }

            return fileName;
        }

        /// <summary>
        /// Asks for a target path and writes one source's markers as CSV. Any source type other
        /// than Source1 picks the source 2 package for the name. The file is written as UTF-8, and
        /// the encoding used here writes a byte order mark first.
        /// </summary>
        public void ExportDiffMarkersInCsvPrompt(FileDiffHelper.DiffResult.Diff.SourceType sourceType)
        {
            if (!CanExportResult) return;

            AssetPackage ap = sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1 ? this.assetPackage_source1 : this.assetPackage_source2;

            string fileName = Get_Export_FileName_For_Csv(ap) + ".csv";

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                FileName = fileName,
                Filter = "CSV (.csv)|*.csv|All files|*.*",
            };

            if (saveFileDialog.ShowDialogWithoutException() == true)
            {
                var outputCsvFilePath = saveFileDialog.FileName;
                try
                {
                    var csvContent = ExportDiffMarkersInCSV(sourceType);
                    using (var writer = new StreamWriter(outputCsvFilePath, false, Encoding.UTF8))
                    {
                        writer.Write(csvContent);
                    }
                }
                catch (Exception ex)
                {
                    var log = Log.Instance;
                    log.AddAccessToFile("Failed to export file difference markers.");
                    log.AddAccessToFile(ex.Message);
                    log.AddAccessToFile(ex.StackTrace);
                    System.Windows.MessageBox.Show(axPlayerController.mainWindowAsOwner, "Failed to export file difference markers. " + Environment.NewLine + ex.Message);
                }
            }
        }
        #endregion

        #region GUI routines
        /// <summary>
        /// Sets the dock width of the panes holding the main, compare-source and result players to
        /// one star each. Equal star weights then give them equal widths wherever they share a
        /// parent.
        /// </summary>
        public void MakeAllPlayerWindowSameWidth()
        {
            if (mainDockingManager == null) return;


            // The main player's pane is found by its content id, while the other two are looked up
            // through their panel ids.
            var laOCX = mainDockingManager.GetLayoutAnchorableByContentId("LA_OCX");
            var la_Comparison_CompareSource = mainDockingManager.GetPanel(MainDockingManager.AppDockPanel.PanelID.Comparison_CompareSource)?.actualLayoutAnchorable;
            var la_Comparison_CompareResult = mainDockingManager.GetPanel(MainDockingManager.AppDockPanel.PanelID.Comparison_CompareResult)?.actualLayoutAnchorable;

            if (laOCX.Parent is LayoutAnchorablePane paneOCX)
            {
                paneOCX.DockWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            }

            if (la_Comparison_CompareSource.Parent is LayoutAnchorablePane pane_Comparison_CompareSource)
            {
                pane_Comparison_CompareSource.DockWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            }

            if (la_Comparison_CompareResult.Parent is LayoutAnchorablePane pane_Comparison_CompareResult)
            {
                pane_Comparison_CompareResult.DockWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            }
        }
        #endregion
        #endregion
    }
}
