/*
 * Keeps a file-difference category on the timeline up to date, with two marker series, one for
 * each compared source. The constructor hooks the player controller and its compare-source
 * controller for currentAssetPackage changes. On the UI thread it also builds a property monitor
 * bound to the compare manager's two marker collections, and each of these triggers calls
 * SetSeries. SetSeries gets the category from PrepareMediaMatchSeries, which builds it once with
 * its two series, caches it and afterwards only reassigns the series' Markers. The category is
 * then handed to the timeline manager, followed by a data-changed notification.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Code.MainPlayer.TimelineManager;
using WPF = System.Windows;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.Object;
using IXVELIO.WPF.PropertyValueChangedMonitor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Code.MainPlayer.TimelineForFileDifferenceManager
{
    /// <summary>
    /// Base for handlers that publish series to a TimelineForFileDifferenceManager; it only stores
    /// the manager and controller it is given, and each subclass decides in SetSeries what to build
    /// and from which events to call it.
    /// </summary>
    public abstract class AbstractTimelineSeriesHandler : ObjectWithApplyDefaultValue
    {

        #region Properties
        /// <summary>
        /// Both fields are public and set once in the constructor; subclasses read them in their
        /// event handlers and in SetSeries, and neither is checked for null here.
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.AXPlayerController axPlayerController;
        public TimelineForFileDifferenceManager timelineManager;

        #endregion

        #region Constructor

        public AbstractTimelineSeriesHandler(TimelineForFileDifferenceManager inTimelineManager, Data.AXPlayerController inAXPlayerController)
        {
            timelineManager = inTimelineManager;
            axPlayerController = inAXPlayerController;
        }

        #endregion

        #region Functions
        /// <summary>
        /// Called from the subclass's change handlers, so it can run many times; the implementation
        /// below reuses its cached category on every call after the first.
        /// </summary>
        public abstract void SetSeries();
        #endregion
    }

    public class FileDifferenceTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {

        #region Class Properties

        /// <summary>
        /// These empty subclasses give this handler's category and series their own runtime types,
        /// which are the types ClearTimelines passes to ClearTimelinesByType.
        /// </summary>
        public class FileDifferenceCategory : Category
        {
        }

        public class FileDifferenceTimelineMarkerSeries : TimelineMarkerSeries
        {
        }

        #endregion

        #region Class

        /// <summary>
        /// IDs are built from a shared prefix, so Difference is the constant
        /// "FileDifference_Difference".
        /// </summary>
        public class CategoryIDs
        {
            private const string Prefix = "FileDifference_";
            public const string Difference = Prefix + "Difference";
        }
        #endregion

        #region Events & Monitor props

        public class MonitorDependencyObject : WPF.DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            // Declare the DependencyProperty
            public static readonly WPF.DependencyProperty timelineMarkersProperty =
                WPF.DependencyProperty.Register(
                    "timelineMarkers",
                    typeof(object),
                    typeof(MonitorDependencyObject),
                    new WPF.FrameworkPropertyMetadata(new WPF.PropertyChangedCallback(OnTimelineMarkersChanged)));

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            private static void OnTimelineMarkersChanged(WPF.DependencyObject d, WPF.DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject monitor = d as MonitorDependencyObject;
                if (monitor is null)
                {
                    return;
                }
                monitor.OnPropertyChanged("timelineMarkers");
            }

            public object timelineMarkers
            {
                get
                {
                    return GetValue(timelineMarkersProperty);
                }
                set
                {
                    if (Object.Equals(timelineMarkers, value))
                    {
                        return;
                    }
                    SetValue(timelineMarkersProperty, value);
                    OnPropertyChanged("timelineMarkers");
                }
            }
        }


        /// <summary>
        /// Keys under which the two marker bindings are registered with the property monitor; the
        /// change handler checks for them, and both lead to the same SetSeries call.
        /// </summary>
        enum FileDifferenceMarkersChangedProperty
        {
            source1MarkersChanged,
            source2MarkersChanged
        }
        #endregion

        #region Properties
        public class MediaMatch_Logs_TimelineData
        {
        }

        /// <summary>
        /// IDs given to the two series in PrepareMediaMatchSeries; they share the FileDifference_
        /// prefix with the category ID.
        /// </summary>
        public const string TimelineSeriesID_Source1 = "FileDifference_Source1";
        public const string TimelineSeriesID_Source2 = "FileDifference_Source2";

        /// <summary>
        /// Cached category, set on the first PrepareMediaMatchSeries call; while it is non-null,
        /// later calls skip construction and reuse this object and its children.
        /// </summary>
        private FileDifferenceCategory fileDifferenceCategory { get { return _fileDifferenceCategory; } set { if (Object.Equals(_fileDifferenceCategory, value)) return; _fileDifferenceCategory = value; OnPropertyChanged("fileDifferenceCategory"); } } FileDifferenceCategory _fileDifferenceCategory;

        /// <summary>
        /// Direct references to the cached category's two children, so their Markers can be
        /// reassigned without searching Children.
        /// </summary>
        private FileDifferenceTimelineMarkerSeries source1Series { get { return _source1Series; } set { if (Object.Equals(_source1Series, value)) return; _source1Series = value; OnPropertyChanged("source1Series"); } } FileDifferenceTimelineMarkerSeries _source1Series;
        private FileDifferenceTimelineMarkerSeries source2Series { get { return _source2Series; } set { if (Object.Equals(_source2Series, value)) return; _source2Series = value; OnPropertyChanged("source2Series"); } } FileDifferenceTimelineMarkerSeries _source2Series;

        private MonitorDependencyObject monitorDependencyObject { get { return _monitorDependencyObject; } set { if (Object.Equals(_monitorDependencyObject, value)) return; _monitorDependencyObject = value; OnPropertyChanged("monitorDependencyObject"); } } MonitorDependencyObject _monitorDependencyObject;

        /// <summary>
        /// Monitor created on the UI thread in the constructor; its two registered properties are
        /// bound to the compare manager's marker collections, and its PropertyValueChanged event
        /// drives SetSeries.
        /// </summary>
        PropertyValueChangedMonitor<FileDifferenceMarkersChangedProperty> mediaMatchLogsSettings_MonitorDependencyObject { get { return _mediaMatchLogsSettings_MonitorDependencyObject; } set { if (Object.Equals(_mediaMatchLogsSettings_MonitorDependencyObject, value)) return; _mediaMatchLogsSettings_MonitorDependencyObject = value; OnPropertyChanged("mediaMatchLogsSettings_MonitorDependencyObject"); } } PropertyValueChangedMonitor<FileDifferenceMarkersChangedProperty> _mediaMatchLogsSettings_MonitorDependencyObject;
        #endregion

        #region Events & Monitor props

        /// <summary>
        /// Both registered keys lead to a full SetSeries; any other key the monitor might report is
        /// ignored.
        /// </summary>
        private void MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged(object sender, PropertyValueChangedMonitor<FileDifferenceMarkersChangedProperty>.PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName == FileDifferenceMarkersChangedProperty.source1MarkersChanged || e.PropertyName == FileDifferenceMarkersChangedProperty.source2MarkersChanged)
            {
                SetSeries();
            }
        }

        private void monitorDependencyObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "timelineMarkers")
            {
                SetSeries();
            }
        }

        /// <summary>
        /// Subscribed to both the main controller and its compare-source controller, so a
        /// currentAssetPackage change on either one refreshes the series; other property names are
        /// ignored.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentAssetPackage")
            {
                SetSeries();
            }
        }
        #endregion

        #region Constructor

        public FileDifferenceTimelineSeriesHandler(TimelineForFileDifferenceManager inTimelineManager, Data.AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
            // Removing the handler before adding it keeps this instance from being subscribed
            // twice to the same event.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

            axPlayerController.AXPlayerController_CompareSource.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.AXPlayerController_CompareSource.PropertyChanged += AxPlayerController_PropertyChanged;

            // Dispatcher.Invoke runs the block synchronously on the application's UI thread, where
            // the monitor and its WPF bindings are created; it returns only after the block
            // finishes, so the monitor already exists when its event is hooked below.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                Binding binding = null;
                mediaMatchLogsSettings_MonitorDependencyObject = new PropertyValueChangedMonitor<FileDifferenceMarkersChangedProperty>();

                // The callback gets the dependency property made for this key and the monitor
                // itself, and binds them to the collection reached through
                // compareFileDifferenceManager; a change at either step of the path can then reach
                // the monitor, as long as those objects raise change notifications.
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(FileDifferenceMarkersChangedProperty.source1MarkersChanged,
                    typeof(MainPlayer.TimelineManager.ObservableCollection_WithLockObj<TimelineMarker>),
                    new Action<WPF.DependencyProperty, PropertyValueChangedMonitor<FileDifferenceMarkersChangedProperty>>((dp, obj) =>
                    {
                        binding = new Binding()
                        {
                            Source = axPlayerController,
                            Path = new WPF.PropertyPath("compareFileDifferenceManager.fileDifference_Source1_TimelineMarkers"),
                        };
                        BindingOperations.SetBinding(obj, dp, binding);
                    })
                );
                // Same binding for the second source; only the key and the last path segment
                // differ.
                mediaMatchLogsSettings_MonitorDependencyObject.RegisterProperty(FileDifferenceMarkersChangedProperty.source2MarkersChanged,
                    typeof(MainPlayer.TimelineManager.ObservableCollection_WithLockObj<TimelineMarker>),
                    new Action<WPF.DependencyProperty, PropertyValueChangedMonitor<FileDifferenceMarkersChangedProperty>>((dp, obj) =>
                    {
                        binding = new Binding()
                        {
                            Source = axPlayerController,
                            Path = new WPF.PropertyPath("compareFileDifferenceManager.fileDifference_Source2_TimelineMarkers"),
                        };
                        BindingOperations.SetBinding(obj, dp, binding);
                    })
                );


            }));

            // Hooked after the Invoke block returns, because the monitor is only assigned inside
            // that block.
            mediaMatchLogsSettings_MonitorDependencyObject.PropertyValueChanged -= MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged;
            mediaMatchLogsSettings_MonitorDependencyObject.PropertyValueChanged += MediaMatchLogsSettings_MonitorDependencyObject_PropertyValueChanged;

        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns a new category with no Children set; PrepareMediaMatchSeries calls it only when
        /// nothing is cached yet.
        /// </summary>
        private FileDifferenceCategory GetFileDifferenceCategory()
        {
            return new FileDifferenceCategory()
            {
                ID = CategoryIDs.Difference,
                Name = "Difference"
            };
        }


        /// <summary>
        /// Confirms that the manager is a TimelineForFileDifferenceManager with non-null Data and
        /// gets the cached or new category. It wraps that category in a TimelineSeriesWithCategory,
        /// passes it to SetTimelineSeriesWithCategory, then calls FireDataChanged. A failed check
        /// returns quietly and leaves the timeline as it was. Nothing here looks at
        /// currentAssetPackage, so a package change just re-sends the category with the current
        /// markers.
        /// </summary>
        public override void SetSeries()
        {
            // The type pattern also fails when timelineManager is null.
            if (!(timelineManager is TimelineForFileDifferenceManager tlm))
            {
                return;
            }

            // With no Data on the manager, the call is dropped; the next change event calls
            // SetSeries again.
            if (tlm.Data is null)
            {
                return;
            }

            FileDifferenceCategory newFileDifferenceCategory = PrepareMediaMatchSeries();

            if (newFileDifferenceCategory is null)
            {
                return;
            }

            TimelineForFileDifferenceManager.TimelineSeriesWithCategory newTimelineSeriesWithCategory = new TimelineForFileDifferenceManager.TimelineSeriesWithCategory()
            {
                Category = newFileDifferenceCategory,
            };

            // After the first call, the same category instance is passed every time, carrying
            // updated Markers rather than a new tree.
            tlm.SetTimelineSeriesWithCategory(newTimelineSeriesWithCategory, false);

            tlm.FireDataChanged();
        }

        /// <summary>
        /// On the first call it builds the category and two series, FileDifference_Source1 and
        /// FileDifference_Source2, whose CategoryParent points back to it, then sets them as
        /// Children and caches all three. Every call copies the compare manager's current marker
        /// collections onto the cached series and returns the cached category.
        /// </summary>
        private FileDifferenceCategory PrepareMediaMatchSeries()
        {

            if (fileDifferenceCategory is null)
            {
                FileDifferenceCategory newFileDifferenceCategory = GetFileDifferenceCategory();

                List<TimelineNode> newTimelineNodeList = new List<TimelineNode>();

                FileDifferenceTimelineMarkerSeries newSource1Series = null;

                {

                    newSource1Series = new FileDifferenceTimelineMarkerSeries()
                    {
                        ID = TimelineSeriesID_Source1,
                        SeriesName = "Source 1",
                        CategoryParent = newFileDifferenceCategory,
                        IsRealTimeUpdateSeries = true,
                        ExtData = new MediaMatch_Logs_TimelineData(),
                    };
                    newTimelineNodeList.Add(newSource1Series);
                }

                FileDifferenceTimelineMarkerSeries newSource2Series = null;

                {

                    newSource2Series = new FileDifferenceTimelineMarkerSeries()
                    {
                        ID = TimelineSeriesID_Source2,
                        SeriesName = "Source 2",
                        CategoryParent = newFileDifferenceCategory,
                        IsRealTimeUpdateSeries = true,
                        ExtData = new MediaMatch_Logs_TimelineData(),
                    };
                    newTimelineNodeList.Add(newSource2Series);
                }

                if (newTimelineNodeList.Count() <= 0)
                {
                    return null;
                }
                // Children is assigned only after both series exist, and the cache fields are set
                // last, so a later call finds either no category or a complete one.
                newFileDifferenceCategory.Children = newTimelineNodeList;
                fileDifferenceCategory = newFileDifferenceCategory;

                source1Series = newSource1Series;
                source2Series = newSource2Series;

            }

            // When compareFileDifferenceManager is null, the series keep whatever Markers they
            // held before instead of being emptied.
            if (!(axPlayerController.compareFileDifferenceManager is null))
            {
                if (!(source1Series is null))
                {
                    source1Series.Markers = axPlayerController.compareFileDifferenceManager?.fileDifference_Source1_TimelineMarkers;
                }
                if (!(source2Series is null))
                {
                    source2Series.Markers = axPlayerController.compareFileDifferenceManager?.fileDifference_Source2_TimelineMarkers;
                }
            }

            return fileDifferenceCategory;
        }

        private void ClearTimelines()
        {
            if (!(axPlayerController.currentAssetPackage is null))
            {
                return;
            }

            if (timelineManager is null)
            {
                return;
            }
            timelineManager.ClearTimelinesByType(typeof(FileDifferenceCategory), typeof(FileDifferenceTimelineMarkerSeries));
        }

        #endregion


    }
}
