/*
 * Collects media-match log markers for a main player and exports them as CSV. The constructor
 * takes the main player controller and gets its compare-source and compare-result controllers from
 * it. It also binds five logging settings from AppSettingsManager. A change to any of those
 * settings, or a new asset package in the main or compare-source player, resets the marker
 * collection to null. That reset raises PropertyChanged, which the class handles itself by raising
 * MediaMatch_LogsChanged with clearLogs set. Timeline events from the result player are parsed as
 * JSON and routed by their type field, and export reads the markers under their lock to build one
 * CSV row per marker.
 */
#pragma warning disable 1591

namespace CommonControls.Code.MainPlayer.MediaMatch
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.ComponentModel;
    using System.IO;
    using Microsoft.Win32;
    using AxIrisVideoPlayerLib;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using IXVELIO;
    using IXVELIO.DataTypeHandle;
    using IXVELIO.Object;
    using IXVELIO.WPF.PropertyValueChangedMonitor;
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Code.MainPlayer.ApplicationSettings;
    using CommonControls.Code.MainPlayer.TimelineManager;
    using CommonControls.Code.MainPlayer.DataTypeHandle;
    using CommonControls.Controls.MainPlayer.Timeline.Data;
    using static CommonControls.Controls.MainPlayer.Timeline.Util;
    using System.Windows.Data;

    public class MediaMatchManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Main player controller passed to the constructor; its currentAssetPackage names the
        /// export file and, when it changes, resets the markers.
        /// </summary>
        AXPlayerController axPlayerController;
        /// <summary>
        /// Compare-source player taken from the main controller; only changes to its
        /// currentAssetPackage are acted on.
        /// </summary>
        AXPlayerController axPlayerController_CompareSource;
        /// <summary>
        /// Compare-result player whose AddTimelineEvent callbacks pass their JSON string to
        /// AddTimelineMarker.
        /// </summary>
        AXPlayerController axPlayerController_ForResult;
        ObservableCollection_WithLockObj<TimelineMarker> _mediaMatch_Logs_TimelineMarkers;
        public event EventHandler<MediaMatch_LogsChanged_EventArgs> MediaMatch_LogsChanged;
        /// <summary>
        /// Raises MediaMatch_LogsChanged with the caller's args; with no handler attached the call
        /// does nothing.
        /// </summary>
        public void OnMediaMatch_LogsChanged(MediaMatch_LogsChanged_EventArgs args)
        {
            if (MediaMatch_LogsChanged != null)
            {
                MediaMatch_LogsChanged(this, args); 
            }
        }
        /// <summary>
        /// Raises MediaMatch_LogsChanged with clearLogs true and added left null, telling listeners
        /// to drop every marker they show.
        /// </summary>
        public void OnMediaMatch_LogsCleared()
        {
            if (MediaMatch_LogsChanged != null)
            {
                MediaMatch_LogsChanged(this, new MediaMatch_LogsChanged_EventArgs()
                { 
                    clearLogs = true
                });
            }
        }
        
        /// <summary>
        /// The setter skips equal values, so assigning null when the collection is already null
        /// raises no PropertyChanged and therefore no cleared event.
        /// </summary>
        public ObservableCollection_WithLockObj<TimelineMarker> mediaMatch_Logs_TimelineMarkers { get { return _mediaMatch_Logs_TimelineMarkers; } set { if (object.Equals(_mediaMatch_Logs_TimelineMarkers, value)) return; _mediaMatch_Logs_TimelineMarkers = value; OnPropertyChanged("mediaMatch_Logs_TimelineMarkers"); } }

        PropertyValueChangedMonitor<LogsSettingsProperty> _mediaMatchLogsSettings_MonitorDependencyObject;
        /// <summary>
        /// Keys for the five watched settings; each is bound to the field of the same name under
        /// AppSettingsManager.data.mediaMatch.
        /// </summary>
        private enum LogsSettingsProperty
        {
            logEnable,
            logThresholdPercent,
            diffThresholdPercent,
            gridSizeCX,
            gridSizeCY,
        }
        private PropertyValueChangedMonitor<LogsSettingsProperty> mediaMatchLogsSettings_MonitorDependencyObject { get { return _mediaMatchLogsSettings_MonitorDependencyObject; } set { if (object.Equals(_mediaMatchLogsSettings_MonitorDependencyObject, value)) return; _mediaMatchLogsSettings_MonitorDependencyObject = value; OnPropertyChanged("mediaMatchLogsSettings_MonitorDependencyObject"); } }

        /// <summary>
        /// The -= before each += keeps a handler from being attached twice to the same source.
        /// </summary>
        public MediaMatchManager(AXPlayerController inAXPlayerController)
        {
            this.axPlayerController = inAXPlayerController;
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

            axPlayerController_ForResult = axPlayerController.Comparison_CompareResult_OCX?.Value;
            axPlayerController_ForResult._AXPlayer.AddTimelineEvent -= _AXPlayer_AddTimelineEvent;
            axPlayerController_ForResult._AXPlayer.AddTimelineEvent += _AXPlayer_AddTimelineEvent;

            axPlayerController_CompareSource = axPlayerController.Comparison_CompareSource_OCX?.Value;
            axPlayerController_CompareSource.PropertyChanged -= AxPlayerController_CompareSource_PropertyChanged;
            axPlayerController_CompareSource.PropertyChanged += AxPlayerController_CompareSource_PropertyChanged;

            var appSetMgr = AppSettingsManager.Instance;

            // Dispatcher.Invoke runs the block synchronously on the application's UI thread, so
            // the WPF bindings are made on that thread and the monitor is already set when the
            // subscription below runs.
            Application.Current.Dispatcher.Invoke(() =>
            {
                mediaMatchLogsSettings_MonitorDependencyObject = new PropertyValueChangedMonitor<LogsSettingsProperty>();
                // Each registration binds one monitored value to its settings path, e.g.
                // data.mediaMatch.logEnable for logEnable; the type argument (bool, int, double)
                // matches the setting it mirrors.
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.logEnable, typeof(bool), (dp, obj) => {
                    var binding = new Binding()
                    {
                        Source = appSetMgr,
                        Path = new PropertyPath($"{nameof(AppSettingsManager.data)}.{nameof(AppSettingsManager.data.mediaMatch)}.{nameof(MediaMatchSettings.logEnable)}"),
                    };
                    BindingOperations.SetBinding(obj, dp, binding);
                });
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.logThresholdPercent, typeof(int), (dp, obj) => {
                    var binding = new Binding()
                    {
                        Source = appSetMgr,
                        Path = new PropertyPath($"{nameof(AppSettingsManager.data)}.{nameof(AppSettingsManager.data.mediaMatch)}.{nameof(MediaMatchSettings.logThresholdPercent)}"),
                    };
                    BindingOperations.SetBinding(obj, dp, binding);
                });
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.diffThresholdPercent, typeof(double), (dp, obj) => {
                    var binding = new Binding()
                    {
                        Source = appSetMgr,
                        Path = new PropertyPath($"{nameof(AppSettingsManager.data)}.{nameof(AppSettingsManager.data.mediaMatch)}.{nameof(MediaMatchSettings.diffThresholdPercent)}"),
                    };
                    BindingOperations.SetBinding(obj, dp, binding);
                });
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.gridSizeCX, typeof(int), (dp, obj) => {
                    var binding = new Binding()
                    {
                        Source = appSetMgr,
                        Path = new PropertyPath($"{nameof(AppSettingsManager.data)}.{nameof(AppSettingsManager.data.mediaMatch)}.{nameof(MediaMatchSettings.gridSizeCX)}"),
                    };
                    BindingOperations.SetBinding(obj, dp, binding);
                });
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(LogsSettingsProperty.gridSizeCY, typeof(int), (dp, obj) => {
                    var binding = new Binding()
                    {
                        Source = appSetMgr,
                        Path = new PropertyPath($"{nameof(AppSettingsManager.data)}.{nameof(AppSettingsManager.data.mediaMatch)}.{nameof(MediaMatchSettings.gridSizeCY)}"),
                    };
                    BindingOperations.SetBinding(obj, dp, binding);
                });
            });
            // A change to any of the five bound settings sets the markers to null, which then
            // raises the cleared event through MediaMatchManager_PropertyChanged.
            this.mediaMatchLogsSettings_MonitorDependencyObject.PropertyValueChanged -= MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged;
            this.mediaMatchLogsSettings_MonitorDependencyObject.PropertyValueChanged += MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged;

            // Listening to its own PropertyChanged means that assigning a null or empty collection
            // through the property ends in OnMediaMatch_LogsCleared.
            this.PropertyChanged -= MediaMatchManager_PropertyChanged;
            this.PropertyChanged += MediaMatchManager_PropertyChanged;

        }

        private void MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged(object sender, PropertyValueChangedMonitor<LogsSettingsProperty>.PropertyValueChangedEventArgs e)
        {
            this.mediaMatch_Logs_TimelineMarkers = null;
        }

        private void MediaMatchManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if( e.PropertyName == nameof(mediaMatch_Logs_TimelineMarkers) )
            {
                // Only a null or empty collection raises the cleared event; assigning a filled
                // collection raises PropertyChanged alone.
                if(mediaMatch_Logs_TimelineMarkers.IsNullOrEmpty())
                {
                    OnMediaMatch_LogsCleared();
                }
            }
        }

        /// <summary>
        /// Changing the main player's currentAssetPackage resets the markers to null; other
        /// property names are ignored.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if( e.PropertyName == nameof(AXPlayerController.currentAssetPackage))
            {
                this.mediaMatch_Logs_TimelineMarkers = null;
            }
        }

        /// <summary>
        /// Same reset as for the main player, triggered by the compare-source player's asset
        /// package.
        /// </summary>
        private void AxPlayerController_CompareSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AXPlayerController.currentAssetPackage))
            {
                this.mediaMatch_Logs_TimelineMarkers = null;
            }
        }

        private void _AXPlayer_AddTimelineEvent(object sender, _DVideoPlayerEvents_AddTimelineEventEvent e)
        {
            AddTimelineMarker(e.sJson);
        }

        /// <summary>
        /// Parses the event JSON and dispatches on its type field; a missing type gives null and
        /// matches nothing. Malformed JSON, a root that is not an object, or an exception while
        /// handling the marker is caught and dropped, so it does not propagate back to the player's
        /// event.
        /// </summary>
        private void AddTimelineMarker(string jsonStr)
        {
            try
            {
                JObject json = JObject.Parse(jsonStr);

                var type = json.Value<string>("type");

                if( type == "mediamatch" )
                {
                    Add_MediaMatch_Logs_TimelineMarker(json);
                }
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        private void Add_MediaMatch_Logs_TimelineMarker(JObject json)
        {
        }

        /// <summary>
        /// Returns the open file's name without folder or extension plus "_MediaMatch_logs", e.g.
        /// availableOpenFilePath C:\media\clip.mov gives clip_MediaMatch_logs; a null package gives
        /// null.
        /// </summary>
        public string Get_MediaMatch_Logs_Export_FileName(AssetPackage currentAssetPackage)
        {
            if (currentAssetPackage is null)
            {
                return null;
            }
            else
            {
                return Path.GetFileNameWithoutExtension(currentAssetPackage.availableOpenFilePath) + "_MediaMatch_logs";
            }
        }

        /// <summary>
        /// Builds the CSV text: a header row, then one row per marker whose ExtData is
        /// MediaMatch_Logs_MarkerData, skipping markers with other or no ExtData. With no markers
        /// the result holds only the header.
        /// </summary>
        public ExportErrorsContentData Get_MediaMatch_Logs_Export_FileContent()
        {
            ExportErrorsContentData exportData = new ExportErrorsContentData();

            StringBuilder contentSB = new StringBuilder();
            contentSB.AppendLine(@"frame_start,frame_end,time_start,time_end,timecode_start,timecode_end,no_of_differences");

            // Copied to a local so that a concurrent reset of the property to null cannot swap the
            // collection out between the null check and the loop.
            var timelineMarkers = mediaMatch_Logs_TimelineMarkers;
            if (timelineMarkers is not null)
            {
                // Holding the collection's lockObj stops other code that locks the same object
                // from changing the collection while it is enumerated.
                lock (timelineMarkers.lockObj)
                {
                    if (!timelineMarkers.IsNullOrEmpty())
                    {
                        foreach (var timelineMarker in timelineMarkers)
                        {
                            var data = timelineMarker.ExtData as MediaMatch_Logs_MarkerData;
                            if (data is not null)
                            {
                                // Marker positions are frame numbers; each is written three ways:
                                // the raw frame, time text and timecode text from DisplayHelper.
                                var frame_start = Convert.ToInt64(timelineMarker.Start);

                                var time_start    = DisplayHelper.GetDisplayString(frame_start, AXPlayerController.PositionInfo.HighlightType.TIME);
                                var timecode_start= DisplayHelper.GetDisplayString(frame_start, AXPlayerController.PositionInfo.HighlightType.TCR);
                                //a marker that is not closed yet ends where it starts
                                long frame_end;
                                string time_end;
                                string timecode_end;
                                if ( !timelineMarker.End.HasValue )
                                {
                                    frame_end  = frame_start;
                                    time_end   = time_start;
                                    timecode_end = timecode_start;
                                }
                                else
                                {
                                    frame_end = Convert.ToInt64(timelineMarker.End);
                                    time_end  = DisplayHelper.GetDisplayString(frame_end, AXPlayerController.PositionInfo.HighlightType.TIME);
                                    timecode_end  = DisplayHelper.GetDisplayString(frame_end, AXPlayerController.PositionInfo.HighlightType.TCR);
                                }

                                var no_of_differences = 0L;

                                // Because data is non-null here, this sums differences over every
                                // log entry when logs has any, and otherwise the count stays 0;
                                // e.g. entries with 3 and 5 differences give 8.
                                if (!data?.logs.IsNullOrEmpty()??true)
                                {
                                    no_of_differences = data.logs.Sum(err => err.differences);
                                }

                                // Frame numbers and the count are written bare and the four text
                                // columns are wrapped in double quotes, giving rows shaped like
                                // 100,120,"…","…","…","…",8.
                                contentSB.AppendLine($"{frame_start.ToString()},{frame_end.ToString()}," +
                                    $"\"{time_start}\",\"{time_end}\",\"{timecode_start}\",\"{timecode_end}\"," +
                                    $"{no_of_differences.ToString()}");
                            }
                        }
                    }
                }
            }

            exportData.content = contentSB;
            return exportData;
        }

        /// <summary>
        /// Does nothing without an open asset package; the save dialog starts at the derived file
        /// name with CSV as the first filter.
        /// </summary>
        public void Export_MediaMatch_Logs()
        {
            var currentAssetPackage = this.axPlayerController.currentAssetPackage;
            if (currentAssetPackage is null)
            {
                return;
            }
            string exportNameWithoutExtension = Get_MediaMatch_Logs_Export_FileName(currentAssetPackage);

            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                FileName    = exportNameWithoutExtension,
                Filter      = "CSV (.csv)|*.csv|All files|*.*"
            };

            var result = saveFileDialog.ShowDialogWithoutException();
            // A null dialog result counts as cancelled, so only a positive result writes the file.
            if (result ?? false)
            {
                var destPath = saveFileDialog.FileName;
                
                try
                {
                    // Passing false for append overwrites an existing file, and Encoding.UTF8
                    // makes StreamWriter write a byte order mark first.
                    using (StreamWriter outputFile = new StreamWriter(destPath, false, System.Text.Encoding.UTF8))
                    {
                        var content = Get_MediaMatch_Logs_Export_FileContent();
                        outputFile.Write(content.content);
                    }
                }
                catch (Exception ex)
                {
                    // A failure opening or writing the file is shown in a message box owned by the
                    // main window instead of propagating.
                    MessageBox.Show(axPlayerController.mainWindowAsOwner, $"Failed to export MediaMatch logs. {Environment.NewLine}{ex.Message}");
                }
            }
        }
        /// <summary>
        /// Payload of MediaMatch_LogsChanged; OnMediaMatch_LogsCleared sets clearLogs and leaves
        /// added null.
        /// </summary>
        public class MediaMatch_LogsChanged_EventArgs : EventArgs
        {
            public bool clearLogs;
            public List<MediaMatch_Logs_MarkerData> added;
        }
        /// <summary>
        /// Marker data kept in TimelineMarker.ExtData and read by the export, where the differences
        /// of its logs entries are summed into no_of_differences; end is nullable, unlike start.
        /// </summary>
        public class MediaMatch_Logs_MarkerData : ObjectWithApplyDefaultValue
        {
            private double _start;
            private double? _end;
            private List<MediaMatch_LogData> _logs;

            public double start { get { return _start; } set { if (_start == value) return; _start = value; OnPropertyChanged("start"); } }
            public double? end { get { return _end; } set { if (_end == value) return; _end = value; OnPropertyChanged("end"); } }
            public List<MediaMatch_LogData> logs { get { return _logs; } set { if (object.Equals(_logs, value)) return; _logs = value; OnPropertyChanged("logs"); } }

            /// <summary>
            /// One log entry: a frame number and its count of differences; setters raise
            /// PropertyChanged only on a real change.
            /// </summary>
            public class MediaMatch_LogData : ObjectWithApplyDefaultValue
            {
                private long _frameNo;
                public long frameNo { get { return _frameNo; } set { if (_frameNo == value) return; _frameNo = value; OnPropertyChanged("frameNo"); } }

                private long _differences;
                public long differences { get { return _differences; } set { if (_differences == value) return; _differences = value; OnPropertyChanged("differences"); } }
            }
        }
        /// <summary>
        /// Result of building the export: content holds the CSV text, and fileExtension defaults to
        /// .csv.
        /// </summary>
        public class ExportErrorsContentData
        {
            public StringBuilder content;
            public string fileExtension = ".csv";
        }
    }
}
