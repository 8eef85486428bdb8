using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonClass;
using CommonControls.Code;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.ReportManager;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Controls.MainPlayer.Timeline;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Controls.MainPlayer.Timeline.UnsavedTimelinePrompt;
using IXVELIO;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    public class QCReportTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {
        public class QCReportCategory : Category
        {


        }

        public class QCReportTimelineMarkerSeries : TimelineMarkerSeries
        {

        }
        public class CategoryIDs
        {
            /// <summary>
            /// The prefix keeps this ID apart from the other handlers' IDs, e.g.
            /// "QCReport_QCReport".
            /// </summary>
            private const string Prefix = "QCReport_";
            public const string QCReport = Prefix + nameof(QCReport);
        }

        /// <summary>
        /// Turns a binding update on a dependency property into a PropertyChanged event the handler
        /// can subscribe to.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public static readonly DependencyProperty timelineMarkersChangedProperty =
                DependencyProperty.Register("timelineMarkersChanged", typeof(Object), typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(OnTimelineMarkersChanged));
            public Object timelineMarkersChanged
            {
                get => GetValue(timelineMarkersChangedProperty);
                set
                {
                    if (Object.Equals(timelineMarkersChanged, value)) return;
                    SetValue(timelineMarkersChangedProperty, value);
                    OnPropertyChanged(nameof(timelineMarkersChanged));
                }
            }
            private static void OnTimelineMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitor)) return;
                monitor.OnPropertyChanged(nameof(timelineMarkersChanged));
            }
        }

        private MonitorDependencyObject _monitorDependencyObject;
        private MonitorDependencyObject monitorDependencyObject { get => _monitorDependencyObject; set { if (Object.Equals(_monitorDependencyObject, value)) return; _monitorDependencyObject = value; OnPropertyChanged(); } }

        public QCReportTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) :
            base(inTimelineManager, inAXPlayerController)
        {
            // A DependencyObject belongs to the thread that creates it, so the monitor and its
            // binding are built on the UI dispatcher even when the handler is constructed
            // elsewhere.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                // A MultiBinding is used so the converter runs on every update of
                // qcReportManager.ReportsChanged. The converter's result, not ReportsChanged
                // itself, is what the property stores and compares, and a differing result is what
                // fires OnTimelineMarkersChanged.
                MultiBinding mb = new MultiBinding();
                mb.Bindings.Add(new Binding()
                {
                    Source = axPlayerController,
                    Path = new PropertyPath("qcReportManager.ReportsChanged")
                });
                mb.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineMarkersChangedProperty, mb);
            });
            // Removing before adding keeps a single subscription, so one change leads to one
            // SetSeries call.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;


        }
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MonitorDependencyObject.timelineMarkersChanged))
            {
                SetSeries();
            }
        }
        private QCReportCategory GetCategory()
        {
            return new QCReportCategory()
            {
                ID = QCReportTimelineSeriesHandler.CategoryIDs.QCReport,
                Name = "QC Report"

            };
        }
        public override void SetSeries()
        {
            if (timelineManager == null)
                return;
            if (timelineManager.Data == null)
                return;
            // Clearing comes before the empty check so that QC tracks are removed when the report
            // list becomes null or empty. ClearTimelines does nothing while an asset package is
            // loaded.
            ClearTimelines();
            if (axPlayerController.qcReportManager.Reports.IsNullOrEmpty())
            {

                return;
            }


            // This returns null when every report has null markers. The QC tracks have already
            // been cleared by then, so none are shown.
            QCReportCategory category = PrepareSeries(axPlayerController.qcReportManager.Reports);


            if (category == null)
                return;


            var timelineSeriesWithCategory = new TimelineManager.TimelineSeriesWithCategory
            {
                Category = category,


            };
            // The category is only handed over when it has at least one series.
            timelineManager.SetTimelineSeriesWithCategory(timelineSeriesWithCategory, false);
            timelineManager.FireDataChanged();
        }
        QCReportCategory PrepareSeries(List<QCReportManager.ReportData> datas)
        {
            if (datas == null)
                return null;

            QCReportCategory category = GetCategory();

            var timelineNodes = new List<TimelineNode>();

            foreach (QCReportManager.ReportData dataItem in datas)
            {
                ObservableCollection<TimelineMarker> timelineMarkers = dataItem.TimelineMarkers;
                if (timelineMarkers == null)
                    continue;
                // The series name is the file name plus the report type, e.g. "clip.mxf -
                // [Loudness]".
                string fileName = Path.GetFileName(dataItem.FilePath);
                string description = null;
                DescriptionAttribute descriptionAttribute = dataItem.Type.GetAttribute<DescriptionAttribute>();
                if (descriptionAttribute != null)
                {
                    description = descriptionAttribute.Description;
                }
                // This is the fallback when the enum value has no Description. The value is
                // lower-cased first because ToTitleCase leaves all-caps words unchanged, e.g.
                // LOUDNESS becomes "loudness" and then "Loudness".
                if (description == null)
                    description = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(dataItem.Type.ToString().ToLower());
                fileName += $" - [{description}]";

                var timelineMarkerSeries = new QCReportTimelineMarkerSeries()
                {

                    SeriesName = fileName,
                    CategoryParent = category,
                    Markers = timelineMarkers,
                    ExtData = dataItem,

                };
                // Called while the series is built and before it is added to the tree.
                timelineMarkerSeries.SetPreviousState();
                timelineNodes.Add(timelineMarkerSeries);
            }
            if (timelineNodes.Count() <= 0)
                return null;

            category.Children = timelineNodes;
            return category;
        }
        /// <summary>
        /// While currentAssetPackage is set, tracks of this type are left in place.
        /// </summary>
        void ClearTimelines()
        {
            if (axPlayerController.currentAssetPackage != null)
                return;
            if (timelineManager == null)
                return;

            // Only nodes of the QC category and QC series types are removed, so the other
            // handlers' tracks stay.
            timelineManager.ClearTimelinesByType(typeof(QCReportCategory), typeof(QCReportTimelineMarkerSeries));

        }

    }
    public class ISRReportTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {
        public class ISRReportCategory : Category
        {


        }

        public class ISRReportTimelineMarkerSeries : TimelineMarkerSeries
        {

        }
        public class CategoryIDs
        {
            private const string Prefix = "ISRReport_";
            public const string ISRReport = Prefix + nameof(ISRReport);
        }

        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public static readonly DependencyProperty timelineMarkersProperty =
                DependencyProperty.Register("timelineMarkers", typeof(ObservableCollection<TimelineMarker>), typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(OnTimelineMarkersChanged));
            public ObservableCollection<TimelineMarker> timelineMarkers
            {
                get => (ObservableCollection<TimelineMarker>)GetValue(timelineMarkersProperty);
                set
                {
                    if (Object.Equals(timelineMarkers, value)) return;
                    SetValue(timelineMarkersProperty, value);
                    OnPropertyChanged(nameof(timelineMarkers));
                }
            }
            private static void OnTimelineMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitor)) return;
                monitor.OnPropertyChanged(nameof(timelineMarkers));
            }
        }


        private MonitorDependencyObject _monitorDependencyObject;
        private MonitorDependencyObject monitorDependencyObject { get => _monitorDependencyObject; set { if (Object.Equals(_monitorDependencyObject, value)) return; _monitorDependencyObject = value; OnPropertyChanged(); } }

        public ISRReportTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) :
            base(inTimelineManager, inAXPlayerController)
        {
            // The monitor is created on the UI dispatcher because of the DependencyObject's thread
            // affinity.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                Binding binding = new Binding();
                binding.Source = axPlayerController;
                // The binding path goes through isrReportMgr and Data, so replacing either object,
                // or the marker collection, re-evaluates the binding.
                binding.Path = new PropertyPath("isrReportMgr.Data.TimelineMarkers");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineMarkersProperty, binding);
            });
            // Removing before adding keeps a single subscription.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;


        }
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MonitorDependencyObject.timelineMarkers))
            {
                SetSeries();
            }
        }
        private ISRReportCategory GetCategory()
        {
            return new ISRReportCategory()
            {
                ID = ISRReportTimelineSeriesHandler.CategoryIDs.ISRReport,
                Name = "ISR Report"

            };
        }
        public override void SetSeries()
        {
            if (timelineManager == null)
                return;
            if (timelineManager.Data == null)
                return;

            ISRReportManager.ISRReportData data = axPlayerController.isrReportMgr.Data;
            // Tracks are cleared only when there is no data or no marker collection. An empty
            // collection still yields a series.
            if (data?.TimelineMarkers == null)
            {
                ClearTimelines();
                return;
            }

            ISRReportCategory category = PrepareSeries(data);


            if (category == null)
                return;


            var timelineSeriesWithCategory = new TimelineManager.TimelineSeriesWithCategory
            {
                Category = category,


            };
            timelineManager.SetTimelineSeriesWithCategory(timelineSeriesWithCategory, false);
            timelineManager.FireDataChanged();
        }
        ISRReportCategory PrepareSeries(ISRReportManager.ISRReportData data)
        {
            if (data == null)
                return null;

            var timelineMarkers = data.TimelineMarkers;
            if (timelineMarkers == null)
                return null;

            ISRReportCategory category = GetCategory();

            var timelineNodes = new List<TimelineNode>();

            var timelineMarkerSeries = new ISRReportTimelineMarkerSeries()
            {

                SeriesName = "ISR Report",
                CategoryParent = category,
                Markers = timelineMarkers,
                ExtData = data

            };
            // Called while the series is built and before it is added to the tree.
            timelineMarkerSeries.SetPreviousState();
            timelineNodes.Add(timelineMarkerSeries);

            if (timelineNodes.Count() <= 0)
                return null;

            category.Children = timelineNodes;
            return category;
        }
        void ClearTimelines()
        {
            if (axPlayerController.currentAssetPackage != null)
                return;
            if (timelineManager == null)
                return;

            // Only ISR category and series types are removed.
            timelineManager.ClearTimelinesByType(typeof(ISRReportCategory), typeof(ISRReportTimelineMarkerSeries));

        }

    }

    public class EncompassTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {
        public class EncompassCategory : Category
        {


        }

        public class EncompassTimelineMarkerSeries : TimelineMarkerSeries
        {


      
        }
        public class CategoryIDs
        {
            private const string Prefix = "Encompass_";
            public const string Encompass = Prefix + nameof(Encompass);
        }

        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public static readonly DependencyProperty timelineMarkersProperty =
               DependencyProperty.Register("timelineMarkers", typeof(ObservableCollection<TimelineMarker>), typeof(MonitorDependencyObject),
                   new FrameworkPropertyMetadata(OnTimelineMarkersChanged));
            public ObservableCollection<TimelineMarker> timelineMarkers
            {
                get => (ObservableCollection<TimelineMarker>)GetValue(timelineMarkersProperty);
                set
                {
                    if (Object.Equals(timelineMarkers, value)) return;
                    SetValue(timelineMarkersProperty, value);
                    OnPropertyChanged(nameof(timelineMarkers));
                }
            }
            private static void OnTimelineMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitor)) return;
                monitor.OnPropertyChanged(nameof(timelineMarkers));
            }
        }


        private MonitorDependencyObject _monitorDependencyObject;
        private MonitorDependencyObject monitorDependencyObject { get => _monitorDependencyObject; set { if (Object.Equals(_monitorDependencyObject, value)) return; _monitorDependencyObject = value; OnPropertyChanged(); } }

        public EncompassTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) :
            base(inTimelineManager, inAXPlayerController)
        {
            // The monitor is created on the UI dispatcher because of the DependencyObject's thread
            // affinity.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                Binding binding = new Binding();
                binding.Source = axPlayerController;
                // Replacing encompassMgr, its Data or the marker collection re-evaluates the
                // binding and rebuilds the series.
                binding.Path = new PropertyPath("encompassMgr.Data.TimelineMarkers");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineMarkersProperty, binding);
            });
            // Removing before adding keeps a single subscription.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;


        }
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MonitorDependencyObject.timelineMarkers))
            {
                SetSeries();
            }
        }
        private EncompassCategory GetEncompassCategory()
        {
            return new EncompassCategory()
            {
                ID = EncompassTimelineSeriesHandler.CategoryIDs.Encompass,
                Name = "Encompass"

            };
        }
        public override void SetSeries()
        {
            if (timelineManager == null)
                return;
            if (timelineManager.Data == null)
                return;

            EncompassManager.EncompassMetadata data = axPlayerController.encompassMgr.Data;
            // Tracks are cleared only when there is no data or no marker collection. An empty
            // collection still yields an editable series.
            if (data?.TimelineMarkers == null)
            {
                ClearTimelines();
                return;
            }

            EncompassCategory category = PrepareEncompassSeries(data);


            if (category == null)
                return;


            var timelineSeriesWithCategory = new TimelineManager.TimelineSeriesWithCategory
            {
                Category = category,


            };
            timelineManager.SetTimelineSeriesWithCategory(timelineSeriesWithCategory, false);
            timelineManager.FireDataChanged();
        }
        EncompassCategory PrepareEncompassSeries(EncompassManager.EncompassMetadata data)
        {
            if (data == null)
                return null;

            var timelineMarkers = data.TimelineMarkers;
            if (timelineMarkers == null)
                return null;

            EncompassCategory category = GetEncompassCategory();

            var timelineNodes = new List<TimelineNode>();

            var timelineMarkerSeries = new EncompassTimelineMarkerSeries()
            {

                SeriesName = "Encompass",
                CategoryParent = category,
                Markers = timelineMarkers,
                IsMarkersEditable = true,
                ExtData = data

            };
            // Called while the series is built and before it is added to the tree.
            timelineMarkerSeries.SetPreviousState();
            timelineNodes.Add(timelineMarkerSeries);

            if (timelineNodes.Count() <= 0)
                return null;

            category.Children = timelineNodes;
            return category;
        }
        void ClearTimelines()
        {
            if (axPlayerController.currentAssetPackage != null)
                return;
            if (timelineManager == null)
                return;

            timelineManager.ClearTimelinesByType(typeof(EncompassCategory), typeof(EncompassTimelineMarkerSeries));

        }
  

        /// <summary>
        /// This is checked before closing. Cancel is returned when at least one changed Encompass
        /// series whose ExtData is metadata has had its prompt shown. PartiallyHandled is returned
        /// when nothing changed or there is no timeline data.
        /// </summary>
        public IXVELIO.ProgramPattern.HandledState HandleUnsavedTimeline()
        {
            if (timelineManager == null)
                return IXVELIO.ProgramPattern.HandledState.PartiallyHandled;
            if (timelineManager.Data == null)
                return IXVELIO.ProgramPattern.HandledState.PartiallyHandled;
            // Only series with MarkerHasChanged set are prompted, one dialog per series, in series
            // order.
            var seriesOfChange = timelineManager.Data.Series.OfType<EncompassTimelineMarkerSeries>().Where(s => s.MarkerHasChanged);

            if (!seriesOfChange.IsNullOrEmpty())
            {

                EncompassManager encompassMgr = axPlayerController.encompassMgr;
                bool isCancel = false;
                foreach (EncompassTimelineMarkerSeries item in seriesOfChange)
                {
                    if (item.ExtData is EncompassManager.EncompassMetadata metadata)
                    {
                        // The owner window keeps the dialog modal over the main window.
                        UnsavedTimelinePrompt prompt = new UnsavedTimelinePrompt()
                        {
                            Owner = axPlayerController.mainWindowAsOwner,
                            Series = item,

                        };


                        var result = prompt.ShowDialog();
                        if (!result.GetValueOrDefault())
                        {
                            isCancel = true;
                        }

                        isCancel = true;


                    }

                }


                if (isCancel)
                    return IXVELIO.ProgramPattern.HandledState.Cancel;
            }

            return IXVELIO.ProgramPattern.HandledState.PartiallyHandled;
        }

        /// <summary>
        /// On success, markers are relinked to the data the save produced, and changes are
        /// committed. On failure or a null result nothing is touched, so the series keeps its
        /// changed state.
        /// </summary>
        void HandleSaveResult(EncompassTimelineMarkerSeries series, EncompassManager.SaveResult saveResult)
        {
            if (saveResult != null && saveResult.Success)
            {
                // The map is keyed by marker instance. Markers missing from it keep their old
                // ExtData.
                var markerLinkToData = saveResult.Data.TimelineMarker_UpdateExtData;
                if (!markerLinkToData.IsNullOrEmpty())
                {

                    foreach (TimelineMarker item in series.Markers)
                    {
                        if (markerLinkToData.ContainsKey(item))
                        {
                            item.ExtData = markerLinkToData[item];
                        }
                    }
                }

                // Committing after relinking makes the saved markers, with their new ExtData, the
                // unchanged state.
                series.CommitChanges();
            }
        }
        /// <summary>
        /// Returns true only when the manager reports success. A failed save leaves the markers
        /// uncommitted.
        /// </summary>
        public bool TimelineSave(EncompassTimelineMarkerSeries series, bool isSaveAs = false)
        {
            if (series == null)
                return false;

            EncompassManager encompassMgr = axPlayerController.encompassMgr;
            // When ExtData is not EncompassMetadata, null is passed to the manager.
            EncompassManager.EncompassMetadata data = series.ExtData as EncompassManager.EncompassMetadata;


            EncompassManager.SaveResult result = isSaveAs ? encompassMgr.SaveAsMetadataXML(data) : encompassMgr.SaveMetadataXML(data);
            HandleSaveResult(series, result);
            if (result != null && result.Success)
                return true;

            return false;
        }
        public bool TimelineSaveAs(EncompassTimelineMarkerSeries series)
        {
            return TimelineSave(series, true);
        }

        /// <summary>
        /// The return value means the series type was handled here, not that the save succeeded.
        /// Types other than Encompass return false so a caller can route them elsewhere.
        /// </summary>
        public bool HandleTimelineSave(CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarkerSeries series)
        {
            if (series == null)
                return false;

            if (!(series is EncompassTimelineMarkerSeries))
                return false;
            var encompassSeries = series as EncompassTimelineMarkerSeries;

            TimelineSave(encompassSeries);
            return true;
        }
        /// <summary>
        /// The same contract as HandleTimelineSave: true means the series was claimed, whatever the
        /// save-as outcome.
        /// </summary>
        public bool HandleTimelineSaveAs(CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarkerSeries series)
        {
            if (series == null)
                return false;

            if (!(series is EncompassTimelineMarkerSeries))
                return false;
            var encompassSeries = series as EncompassTimelineMarkerSeries;

            TimelineSaveAs(encompassSeries);
            return true;
        }



    }
}
