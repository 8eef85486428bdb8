/*
 * Keeps a single media-match category with one "Differences" marker series on the timeline, in
 * step with the player controller. The constructor listens for the controller's current asset
 * package changing. On the UI dispatcher it also binds a small monitor object to the controller's
 * media match log markers. Either change calls SetSeries. SetSeries clears these timelines when no
 * package is loaded; otherwise it builds the category once, caches it, and hands the same instance
 * to the timeline manager each time before firing a data-changed event.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using Newtonsoft.Json;
using IXVELIO.WPF.Bindings.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Threading;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    public class MediaMatchTimelineSeriesHandler : AbstractPackagesTimelineSeriesHandler
    {
        #region Serializable Class

        /// <summary>
        /// These empty subclasses give the category and series their own runtime types, which
        /// ClearTimelinesByType uses to remove only this handler's entries.
        /// </summary>
        public class MediaMatchCategory : Category
        {

        }

        public class MediaMatchTimelineMarkerSeries : TimelineMarkerSeries
        { 
        }

        public class CategoryIDs
        {
            /// <summary>
            /// Every ID here starts with the prefix, so Logs resolves to "MediaMatch_Logs".
            /// </summary>
            const string Prefix = "MediaMatch_";
            public const string Logs = Prefix + "Logs";
        }

        #endregion

        private MediaMatchCategory mediaMatchCategoryField;
        private MediaMatchCategory mediaMatchCategory
        {
            get => mediaMatchCategoryField;
            set
            {
                // The equality check keeps PropertyChanged from firing when the same value is
                // assigned again.
                if (Equals(mediaMatchCategoryField, value)) return;
                mediaMatchCategoryField = value;
                OnPropertyChanged(nameof(mediaMatchCategory));
            }
        }

        private MediaMatchTimelineMarkerSeries logsSeriesField;
        private MediaMatchTimelineMarkerSeries logsSeries
        {
            get => logsSeriesField;
            set
            {
                if (Equals(logsSeriesField, value)) return;
                logsSeriesField = value;
                OnPropertyChanged(nameof(logsSeries));
            }
        }

        #region Constructor

        MonitorDependencyObject monitorDependencyObjectField;
        MonitorDependencyObject monitorDependencyObject
        {
            get => monitorDependencyObjectField;
            set
            {
                if (Equals(monitorDependencyObjectField, value)) return;
                monitorDependencyObjectField = value;
                OnPropertyChanged(nameof(monitorDependencyObject));
            }
        }

        public MediaMatchTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
            // Removing the handler before adding it keeps this instance from being subscribed
            // twice.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            var dispatcher = Application.Current.Dispatcher;

            // Invoke runs the lambda synchronously on the UI thread, which owns the dependency
            // object and its binding. The monitor field is therefore already set when the
            // subscription after this call runs.
            dispatcher.Invoke(
                () =>
                {
                    monitorDependencyObject = new MonitorDependencyObject();

                    var multiBinding = new MultiBinding()
                    {
                        Converter = new Object_ReturnNewObject_MultiValueConverter(),
                    };
                    // The path goes through mediaMatchManager on the controller, so the binding
                    // engine can re-evaluate when that manager or its marker property reports a
                    // change.
                    var binding = new Binding()
                    {
                        Source = axPlayerController,
                        Path = new PropertyPath("mediaMatchManager.mediaMatch_Logs_TimelineMarkers"),
                    };
                    multiBinding.Bindings.Add(binding);

                    BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineMarkersProperty, multiBinding);
                }
                );

            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
        }

        /// <summary>
        /// Only the timelineMarkers notification leads to a rebuild; other property names are
        /// ignored.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MonitorDependencyObject.timelineMarkers))
            {
                SetSeries();
            }
        }

        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AXPlayerController.currentAssetPackage))
            {
                SetSeries();
            }
        }

        #endregion

        #region Category ID

        /// <summary>
        /// Returns a new instance on each call, but PrepareMediaMatchSeries calls it only while no
        /// category is cached.
        /// </summary>
        private MediaMatchCategory GetMediaMatchCategory()
        {
            return new MediaMatchCategory()
            {
                ID = CategoryIDs.Logs,
                Name = "Compar",
            };
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Does nothing when there is no manager or the manager has no Data. With no current
        /// package it clears instead of building.
        /// </summary>
        public override void SetSeries()
        {
            if (timelineManager is null) return;
            if (timelineManager.Data is null) return;

            if (axPlayerController.currentAssetPackage is null)
            {
                ClearTimelines();
                return;
            }

            var preparedCategory = PrepareMediaMatchSeries();
            if (preparedCategory is null) return;

            var entry = new TimelineManager.TimelineSeriesWithCategory()
            {
                Category = preparedCategory
            };
            timelineManager.SetTimelineSeriesWithCategory(entry);
            timelineManager.FireDataChanged(); // Fires DataChanged event to force Timeline to update.

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The category and its series are built on the first call and cached in fields, so later
        /// calls return that same object. ClearTimelines does not reset the cache, so after a clear
        /// the cached category is submitted again.
        /// </summary>
        private MediaMatchCategory PrepareMediaMatchSeries()
        {
            if (mediaMatchCategory is null)
            {
                var category = GetMediaMatchCategory();
                var childTimelineNodes = new List<TimelineNode>();

                // This local hides the logsSeries property, which is why the property is assigned
                // through this. further down.
                MediaMatchTimelineMarkerSeries logsSeries = null;
                {
                    logsSeries = new MediaMatchTimelineMarkerSeries()
                    {
                        SeriesName = "Differences",
                        CategoryParent = category,
                        IsRealTimeUpdateSeries = true
                        ,ExtData = new MediaMatch_Logs_TimelineData()
                    };
                    childTimelineNodes.Add(logsSeries);
                }




                if (childTimelineNodes.Count() <= 0) return null;

                category.Children = childTimelineNodes;
                mediaMatchCategory = category;
                // The assignment runs through the property setter, which raises PropertyChanged
                // for logsSeries.
                this.logsSeries = logsSeries;
            }

            return mediaMatchCategory;
        }

        private void ClearTimelines()
        {
            // The check repeats SetSeries's condition, so a direct call while a package is loaded
            // leaves the timelines untouched.
            if (axPlayerController.currentAssetPackage != null) return;
            if (timelineManager is null) return;

            timelineManager.ClearTimelinesByType(typeof(MediaMatchCategory), typeof(MediaMatchTimelineMarkerSeries));
        }

        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            /// <summary>
            /// The property is typed as object, so any bound marker value is accepted. The binding
            /// engine writes through SetValue and never calls the CLR setter, so this registered
            /// callback is what turns binding updates into PropertyChanged.
            /// </summary>
            public static readonly DependencyProperty timelineMarkersProperty =
                DependencyProperty.Register(nameof(timelineMarkers), typeof(object), typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(new PropertyChangedCallback(OnTimelineMarkersChanged)));

            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Any other DependencyObject passed in is ignored, because only a
            /// MonitorDependencyObject has a PropertyChanged to raise.
            /// </summary>
            private static void OnTimelineMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var monitor = d as MonitorDependencyObject;
                if (monitor is null) return;

                monitor.OnPropertyChanged(nameof(monitor.timelineMarkers));
            }

            public object timelineMarkers
            {
                get => GetValue(timelineMarkersProperty);
                set
                {
                    // Assigning the current value skips both SetValue and the notification.
                    if (Equals(timelineMarkers, value)) return;
                    SetValue(timelineMarkersProperty, value);
                    OnPropertyChanged(nameof(timelineMarkers));
                }
            }
        }

        /// <summary>
        /// Holds no members; an instance is attached as ExtData to the logs series when that series
        /// is created.
        /// </summary>
        public class MediaMatch_Logs_TimelineData
        {

        }
    }
    #endregion
}
