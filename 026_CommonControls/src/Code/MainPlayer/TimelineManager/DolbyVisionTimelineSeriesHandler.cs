/*
 * Keeps a Dolby Vision row on the player timeline in step with the markers held by the player
 * controller's dolbyVisionMgr. The constructor runs on the application dispatcher and binds a
 * MonitorDependencyObject to that TimelineMarkers path. When the bound collection reference
 * changes, the object's dependency-property callback raises PropertyChanged, and the handler
 * responds by calling SetSeries. SetSeries reads the markers straight from the controller, builds
 * or reuses one cached category holding one marker series, hands it to the TimelineManager and
 * fires its data-changed notification. A null collection leads to ClearTimelines instead, which
 * removes Dolby Vision rows only while no asset package is loaded.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using IXVELIO.DataTypeHandle;
using System.Windows;
using System.Windows.Data;
using static CommonClass.Data.AssetPackage;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    public class DolbyVisionTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {
        /// <summary>
        /// Built on the first SetSeries call that has markers and reused afterwards, so later
        /// updates only swap the series' Markers.
        /// </summary>
        private DolbyVisionCategory _dolbyVisionCategory;
        private DolbyVisionTimelineMarkerSeries _dolbyVisionSeries;
        /// <summary>
        /// Holds the binding target created in the constructor; its PropertyChanged is what drives
        /// SetSeries.
        /// </summary>
        private MonitorDependencyObject _monitorDependencyObject;

        /// <summary>
        /// The setters here and below return early on equal values and otherwise raise the base
        /// class's OnPropertyChanged with the property name.
        /// </summary>
        private DolbyVisionCategory dolbyVisionCategory
        {
            get => _dolbyVisionCategory;
            set
            {
                if (Equals(_dolbyVisionCategory, value)) return;
                _dolbyVisionCategory = value;
                OnPropertyChanged(nameof(dolbyVisionCategory));
            }
        }
        private DolbyVisionTimelineMarkerSeries dolbyVisionSeries
        {
            get => _dolbyVisionSeries;
            set
            {
                if (Equals(_dolbyVisionSeries, value)) return;
                _dolbyVisionSeries = value;
                OnPropertyChanged(nameof(dolbyVisionSeries));
            }
        }
        private MonitorDependencyObject monitorDependencyObject
        {
            get => _monitorDependencyObject;
            set
            {
                if (Equals(_monitorDependencyObject, value)) return;
                _monitorDependencyObject = value;
                OnPropertyChanged(nameof(monitorDependencyObject));
            }
        }

        public DolbyVisionTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
            // The object and its binding are created on the application's dispatcher thread,
            // because a DependencyObject belongs to the thread that creates it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                Binding binding = new Binding();
                binding.Source = axPlayerController;
                // Only a new collection reference reaches the target; items added to the same
                // ObservableCollection leave the bound value unchanged and trigger nothing here.
                binding.Path = new PropertyPath(nameof(AXPlayerController.dolbyVisionMgr) + ".TimelineMarkers");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineMarkersProperty, binding);
            });
            // Subscribes after the binding is attached, so a value delivered while attaching
            // inside Invoke finds no listener, and only later changes call SetSeries.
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

        private DolbyVisionCategory GetDolbyVisionCategory()
        {
            return new DolbyVisionCategory
            {
                ID = CategoryIDs.DolbyVision,
                Name = "Dolby Vision",
            };
        }

        public override void SetSeries()
        {
            // Without a manager or its Data there is nowhere to place the row, so nothing happens.
            if (timelineManager == null) return;
            if (timelineManager.Data == null) return;

            //get timeline markers
            var timelineMarkers = axPlayerController.dolbyVisionMgr.TimelineMarkers;

            // A null collection means no Dolby Vision markers; ClearTimelines decides whether the
            // existing rows go.
            if (timelineMarkers == null)
            {
                ClearTimelines();
                return;
            }

            //series
            var dolbyvisionCategory = PrepareDolbyVisionSeries(timelineMarkers);
            if (dolbyvisionCategory == null) return;

            //set data into TimelineManager
            TimelineManager.TimelineSeriesWithCategory ts = new TimelineManager.TimelineSeriesWithCategory();
            ts.Category = dolbyvisionCategory;

            // The same cached category instance is passed on every call; only its series' Markers
            // differs between calls.
            timelineManager.SetTimelineSeriesWithCategorySkipIfExist(ts);
            timelineManager.FireDataChanged();
        }

        private DolbyVisionCategory PrepareDolbyVisionSeries(ObservableCollection<TimelineMarker> timelineMarkers)
        {
            if (timelineMarkers == null) return null;
            //series
            List<TimelineNode> series = new List<TimelineNode>();

            // The first call builds the category with a single series and caches both; later calls
            // skip this block and reuse them.
            if (this.dolbyVisionCategory == null)
            {
                DolbyVisionCategory dolbyvisionCategory = GetDolbyVisionCategory();

                //dolbyvision markers
                DolbyVisionTimelineMarkerSeries dolbyVisionSeries = new DolbyVisionTimelineMarkerSeries
                {
                    SeriesName = "Dolby Vision",
                    CategoryParent = dolbyvisionCategory,
                };
                series.Add(dolbyVisionSeries);


                if (series.Count() <= 0) return null;
                dolbyvisionCategory.Children = series;
                this.dolbyVisionCategory = dolbyvisionCategory;
                this.dolbyVisionSeries = dolbyVisionSeries;
            }
            // The new collection replaces the previous one on each call, including the first.
            dolbyVisionSeries.Markers = timelineMarkers;
            return dolbyVisionCategory;
        }

        private void ClearTimelines()
        {
            // Existing Dolby Vision rows stay whenever an asset package is loaded; they are
            // removed only when currentAssetPackage is null.
            if (axPlayerController.currentAssetPackage != null) return;
            if (timelineManager == null) return;
            timelineManager.ClearTimelinesByType(typeof(DolbyVisionCategory), typeof(DolbyVisionTimelineMarkerSeries));
        }

        public class DolbyVisionCategory : CommonControls.Controls.MainPlayer.Timeline.Data.Category
        {

        }

        public class DolbyVisionTimelineMarkerSeries : TimelineMarkerSeries
        {
        }
        public class CategoryIDs
        {
            /// <summary>
            /// Each ID is the prefix plus the member name, so DolbyVision becomes
            /// "DolbyVision_DolbyVision".
            /// </summary>
            const string Prefix = "DolbyVision_";
            public const string DolbyVision = Prefix + nameof(DolbyVision);
        }

        /// <summary>
        /// Bridges a WPF binding to PropertyChanged: the binding writes the dependency property,
        /// and the metadata callback turns that write into a PropertyChanged event for the handler.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            //timelineMarkers
            public static readonly DependencyProperty timelineMarkersProperty = DependencyProperty.Register(
                nameof(timelineMarkers),
                typeof(ObservableCollection<TimelineMarker>),
                typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnTimelineMarkersChanged)
            );
            /// <summary>
            /// Binding updates bypass the CLR setter and come through here; WPF calls this only
            /// when the stored value actually changes.
            /// </summary>
            private static void OnTimelineMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)  // This function is from DependencyProperty binding with FrameworkPropertyMetadata
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject)) return;
                monitorDependencyObject.OnPropertyChanged(nameof(monitorDependencyObject.timelineMarkers));
            }
            public ObservableCollection<TimelineMarker> timelineMarkers
            {
                get => (ObservableCollection<TimelineMarker>)GetValue(timelineMarkersProperty);
                set
                {
                    // Direct assignments go through this setter; an equal value returns before
                    // SetValue.
                    if (Equals(timelineMarkers, value)) return;
                    SetValue(timelineMarkersProperty, value);
                    OnPropertyChanged(nameof(timelineMarkers));
                }
            }
        }
    }
}
