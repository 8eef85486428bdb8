/*
 * Shows a Video Errors category on the timeline, with Waveforms and Vectorscope marker series
 * taken from the player controller's assetsErrorsManager. The constructor hooks the controller for
 * currentAssetPackage changes. On the UI thread it also multi-binds a small dependency object to
 * both marker collections, and a new bound value triggers SetSeries. When no asset package is
 * loaded, SetSeries clears this handler's category and series. Otherwise it builds the category
 * once, refreshes its series' Markers, hands the category to the timeline manager and raises a
 * data-changed notification.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    public class VideoErrorsTimelineSeriesHandler : AbstractPackagesTimelineSeriesHandler
    {
        #region Class Properties

        /// <summary>
        /// VideoErrorsCategory and VideoErrorsTimelineMarkerSeries add nothing to their bases;
        /// their distinct types are what ClearTimelines passes to ClearTimelinesByType.
        /// </summary>
        public class VideoErrorsCategory : Category
        {
        }

        public class VideoErrorsTimelineMarkerSeries : TimelineMarkerSeries
        {

        }

        /// <summary>
        /// Empty classes assigned as ExtData, one for each series, so each series carries an object
        /// of its own type.
        /// </summary>
        public class VideoErrors_Waveforms_TimelineData
        {
        }

        public class VideoErrors_Vectorscope_TimelineData
        {
        }

        #endregion

        #region Class

        /// <summary>
        /// Prefix concatenation makes VideoErrors the constant "VideoErrors_VideoErrors".
        /// </summary>
        public class CategoryIDs
        {
            private const string Prefix = "VideoErrors_";
            public const string VideoErrors = Prefix + "VideoErrors";
        }
        #endregion

        #region Events & Monitor props



        /// <summary>
        /// Turns changes to the bound timelineMarkers value into PropertyChanged events that the
        /// handler subscribes to.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            // Declare the DependencyProperty
            public static readonly DependencyProperty timelineMarkersProperty =
                DependencyProperty.Register(
                    "timelineMarkers",
                    typeof(object),
                    typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(new PropertyChangedCallback(OnTimelineMarkersChanged)));

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// WPF calls this when the effective value changes, including updates pushed by a
            /// binding, which go through SetValue without using the CLR setter below; this callback
            /// is what makes bound changes raise the event.
            /// </summary>
            private static void OnTimelineMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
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
                    // Setting an equal value through the setter returns early and raises nothing.
                    if (Object.Equals(timelineMarkers, value))
                    {
                        return;
                    }
                    SetValue(timelineMarkersProperty, value);
                    OnPropertyChanged("timelineMarkers");
                }
            }
        }

        #endregion

        #region Properties

        
        /// <summary>
        /// Cached category, built once by PrepareErrorsSeries and then reused, including after
        /// ClearTimelines has removed it from the timeline.
        /// </summary>
        private VideoErrorsCategory videoErrorsCategory { get { return _videoErrorsCategory; } set { if (Object.Equals(_videoErrorsCategory, value)) return; _videoErrorsCategory = value; OnPropertyChanged("videoErrorsCategory"); } } VideoErrorsCategory _videoErrorsCategory;

        /// <summary>
        /// References to the cached category's two children, used to reassign their Markers on each
        /// refresh.
        /// </summary>
        private VideoErrorsTimelineMarkerSeries waveformSeries { get { return _waveformSeries; } set { if (Object.Equals(_waveformSeries, value)) return; _waveformSeries = value; OnPropertyChanged("waveformSeries"); } } VideoErrorsTimelineMarkerSeries _waveformSeries;
        private VideoErrorsTimelineMarkerSeries vectorscopeSeries { get { return _vectorscopeSeries; } set { if (Object.Equals(_vectorscopeSeries, value)) return; _vectorscopeSeries = value; OnPropertyChanged("vectorscopeSeries"); } } VideoErrorsTimelineMarkerSeries _vectorscopeSeries;

        /// <summary>
        /// Holds the multi-bound monitor; the field keeps the object and its binding referenced for
        /// as long as the handler is.
        /// </summary>
        private MonitorDependencyObject monitorDependencyObject { get { return _monitorDependencyObject; } set { if (Object.Equals(_monitorDependencyObject, value)) return; _monitorDependencyObject = value; OnPropertyChanged("monitorDependencyObject"); } } MonitorDependencyObject _monitorDependencyObject;
        #endregion

        #region Events & Monitor props

        /// <summary>
        /// Runs SetSeries when the multi-binding delivers a new timelineMarkers value, which needs
        /// either marker path to change and the converter's result to differ from the previous
        /// value.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "timelineMarkers")
            {
                SetSeries();
            }
        }

        /// <summary>
        /// Only currentAssetPackage changes matter; a null package makes SetSeries clear the
        /// timelines instead of refreshing them.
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

        public VideoErrorsTimelineSeriesHandler(TimelineManager inTimelineManager, Data.AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {

            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

            // Created inside Dispatcher.Invoke so the dependency object and its binding belong to
            // the UI thread; the call blocks until it is done, so monitorDependencyObject is set
            // before the event hookup that follows.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                
                monitorDependencyObject = new MonitorDependencyObject();

                // The multi-binding watches both marker paths at once, and the converter's result
                // becomes timelineMarkers; only a change in that result reaches the handler, which
                // then reads both collections directly.
                MultiBinding multiBinding = new MultiBinding();
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                multiBinding.Bindings.Add(new Binding() { Source = axPlayerController, Path = new PropertyPath("assetsErrorsManager.videoError_Waveforms_TimelineMarkers") });
                multiBinding.Bindings.Add(new Binding() { Source = axPlayerController, Path = new PropertyPath("assetsErrorsManager.videoError_Vectorscope_TimelineMarkers") });

                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineMarkersProperty, multiBinding);
            }));
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
        }

        #endregion

        #region Functions

        private VideoErrorsCategory GetErrorsCategory()
        {
            return new VideoErrorsCategory()
            {
                ID = CategoryIDs.VideoErrors,
                Name = "Video Errors"
            };
        }

        /// <summary>
        /// Checks run in order: manager type, then Data, then the asset package. With no package
        /// loaded, the category is removed rather than refreshed; otherwise the cached category
        /// with fresh Markers is sent to the manager and FireDataChanged is raised.
        /// </summary>
        public override void SetSeries()
        {
            if (!(timelineManager is TimelineManager tlm))
            {
                return;
            }

            if (tlm.Data is null)
            {
                return;
            }

            if (axPlayerController.currentAssetPackage is null)
            {
                ClearTimelines();
                return;
            }

            VideoErrorsCategory newErrorsCategory = PrepareErrorsSeries();

            if (newErrorsCategory is null)
            {
                return;
            }

            TimelineManager.TimelineSeriesWithCategory newTimelineSeriesWithCategory = new TimelineManager.TimelineSeriesWithCategory()
            {
                Category = newErrorsCategory,
            };

            tlm.SetTimelineSeriesWithCategory(newTimelineSeriesWithCategory, false);

            tlm.FireDataChanged();
        }

        /// <summary>
        /// Builds the category and its two series only when none is cached, setting them as
        /// Children with CategoryParent pointing back. Markers are reassigned from
        /// assetsErrorsManager on every call.
        /// </summary>
        private VideoErrorsCategory PrepareErrorsSeries()
        {

            if (videoErrorsCategory is null)
            {
                VideoErrorsCategory newErrorsCategory = GetErrorsCategory();

                List<TimelineNode> newTimelineNodeList = new List<TimelineNode>();

                VideoErrorsTimelineMarkerSeries newWaveformSeries = null;
                
               {
                    newWaveformSeries = new VideoErrorsTimelineMarkerSeries()
                    {
                        SeriesName = "Waveforms",
                        CategoryParent = newErrorsCategory,
                        IsRealTimeUpdateSeries = true,
                        
                        ExtData = new VideoErrors_Waveforms_TimelineData(),
                    };
                    newTimelineNodeList.Add(newWaveformSeries);
                }

                VideoErrorsTimelineMarkerSeries newVectorscopeSeries = null;
                
                {
                    newVectorscopeSeries = new VideoErrorsTimelineMarkerSeries()
                    {
                        SeriesName = "Vectorscope",
                        CategoryParent = newErrorsCategory,
                        IsRealTimeUpdateSeries = true,

                        ExtData = new VideoErrors_Vectorscope_TimelineData(),
                    };
                    newTimelineNodeList.Add(newVectorscopeSeries);
                }

                if (newTimelineNodeList.Count() <= 0)
                {
                    return null;
                }
                newErrorsCategory.Children = newTimelineNodeList;
                videoErrorsCategory = newErrorsCategory;

                waveformSeries = newWaveformSeries;
                vectorscopeSeries = newVectorscopeSeries;
            }

            if (!(waveformSeries is null))
            {
                waveformSeries.Markers = axPlayerController.assetsErrorsManager.videoError_Waveforms_TimelineMarkers;
            }
            if (!(vectorscopeSeries is null))
            {
                vectorscopeSeries.Markers = axPlayerController.assetsErrorsManager.videoError_Vectorscope_TimelineMarkers;
            }

            return videoErrorsCategory;
        }
        
        /// <summary>
        /// Removes this handler's category and series types from the timeline, but only while no
        /// asset package is loaded; the cached category is kept, so a later SetSeries can send it
        /// again.
        /// </summary>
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
            timelineManager.ClearTimelinesByType(typeof(VideoErrorsCategory), typeof(VideoErrorsTimelineMarkerSeries));
        }

        #endregion
    }
}
