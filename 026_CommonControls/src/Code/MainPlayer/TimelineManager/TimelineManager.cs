/*
 * Holds the timeline model for the media currently loaded in the player and keeps it in step with
 * the player controller. When the Timeline feature is enabled, the constructor subscribes to the
 * controller's property-change, before-load and before-close events and creates nine series
 * handlers, each given this manager and the controller. A new asset package replaces Data with a
 * fresh TimelineData and asks the Dolby Vision handler for its series; frame-count changes only
 * adjust the range. Callers feed categories and series in through SetTimelineSeriesWithCategory
 * and DataAddCategory, and change hooks on those objects re-raise Data.AnySeriesShowImageHeader.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonClass.Applications;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Bindings.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    /// <summary>
    /// Owns the TimelineData and routes save, unsaved-change and series-building work to the
    /// format-specific handlers.
    /// </summary>
    public class TimelineManager : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Null while no asset package is loaded; rebuilt from scratch each time the package
        /// changes.
        /// </summary>
        private TimelineData data;
        public TimelineData Data
        {
            get => data;
            set
            {
                // Equality check means assigning the same instance raises no PropertyChanged.
                if (Equals(data, value)) return;
                data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// Controller passed to the constructor; it supplies the events and the totalFrames and
        /// currentAssetPackage values read below.
        /// </summary>
        private AXPlayerController axPlayerController;
        private CurioTimelineSeriesHandler curioSeriesHandlerField;
        /// <summary>
        /// The Curio handler is exposed publicly; the other handlers below are private and reached
        /// only through this class's methods.
        /// </summary>
        public CurioTimelineSeriesHandler curioSeriesHandler
        {
            get => curioSeriesHandlerField;
            set
            {
                if (Equals(curioSeriesHandlerField, value)) return;
                curioSeriesHandlerField = value;
                OnPropertyChanged(nameof(curioSeriesHandler));
            }
        }

        private DCPTimelineSeriesHandler dcpSeriesHandlerField;
        private DCPTimelineSeriesHandler dcpSeriesHandler
        {
            get => dcpSeriesHandlerField;
            set
            {
                if (Equals(dcpSeriesHandlerField, value)) return;
                dcpSeriesHandlerField = value;
                OnPropertyChanged(nameof(dcpSeriesHandler));
            }
        }

        private IMFTimelineSeriesHandler imfSeriesHandlerField;
        private IMFTimelineSeriesHandler imfSeriesHandler
        {
            get => imfSeriesHandlerField;
            set
            {
                if (Equals(imfSeriesHandlerField, value)) return;
                imfSeriesHandlerField = value;
                OnPropertyChanged(nameof(imfSeriesHandler));
            }
        }

        private DolbyVisionTimelineSeriesHandler dolbyVisionSeriesHandlerField;
        private DolbyVisionTimelineSeriesHandler dolbyVisionSeriesHandler
        {
            get => dolbyVisionSeriesHandlerField;
            set
            {
                if (Equals(dolbyVisionSeriesHandlerField, value)) return;
                dolbyVisionSeriesHandlerField = value;
                OnPropertyChanged(nameof(dolbyVisionSeriesHandler));
            }
        }

        private EncompassTimelineSeriesHandler encompassSeriesHandlerField;
        private EncompassTimelineSeriesHandler encompassSeriesHandler
        {
            get => encompassSeriesHandlerField;
            set
            {
                if (Equals(encompassSeriesHandlerField, value)) return;
                encompassSeriesHandlerField = value;
                OnPropertyChanged(nameof(encompassSeriesHandler));
            }
        }

        private ISRReportTimelineSeriesHandler isrReportSeriesHandlerField;
        private ISRReportTimelineSeriesHandler isrReportSeriesHandler
        {
            get => isrReportSeriesHandlerField;
            set
            {
                if (Equals(isrReportSeriesHandlerField, value)) return;
                isrReportSeriesHandlerField = value;
                OnPropertyChanged(nameof(isrReportSeriesHandler));
            }
        }

		private AnnotationProjectTimelineSeriesHandler annotationProjectTimelineSeriesHandlerField;
        private AnnotationProjectTimelineSeriesHandler annotationProjectTimelineSeriesHandler
        {
            get => annotationProjectTimelineSeriesHandlerField;
            set
            {
                if (Equals(annotationProjectTimelineSeriesHandlerField, value)) return;
                annotationProjectTimelineSeriesHandlerField = value;
                OnPropertyChanged(nameof(annotationProjectTimelineSeriesHandler));
            }
        }

		private QCReportTimelineSeriesHandler qcReportTimelineSeriesHandlerField;
        private QCReportTimelineSeriesHandler qcReportTimelineSeriesHandler
        {
            get => qcReportTimelineSeriesHandlerField;
            set
            {
                if (Equals(qcReportTimelineSeriesHandlerField, value)) return;
                qcReportTimelineSeriesHandlerField = value;
                OnPropertyChanged(nameof(qcReportTimelineSeriesHandler));
            }
        }

		private VideoErrorsTimelineSeriesHandler videoErrorsTimelineSeriesHandlerField;
        private VideoErrorsTimelineSeriesHandler videoErrorsTimelineSeriesHandler
        {
            get => videoErrorsTimelineSeriesHandlerField;
            set
            {
                if (Equals(videoErrorsTimelineSeriesHandlerField, value)) return;
                videoErrorsTimelineSeriesHandlerField = value;
                OnPropertyChanged(nameof(videoErrorsTimelineSeriesHandler));
            }
        }

        public TimelineManager(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;

			// With the feature off, no events are subscribed and every handler field stays null.
			if (FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Timeline))
			{
				// Each -= before += leaves at most one subscription of this instance's handler on
				// the controller.
				axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
				axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

				axPlayerController.BeforeLoadFileEvent -= AxPlayerController_BeforeLoadFileEvent;
				axPlayerController.BeforeLoadFileEvent += AxPlayerController_BeforeLoadFileEvent;

				axPlayerController.BeforeCloseFileEvent -= AxPlayerController_BeforeCloseFileEvent;
				axPlayerController.BeforeCloseFileEvent += AxPlayerController_BeforeCloseFileEvent;

				// Every handler receives this manager and the same controller instance.
				curioSeriesHandler = new CurioTimelineSeriesHandler(this, axPlayerController);
				dcpSeriesHandler = new DCPTimelineSeriesHandler(this, axPlayerController);
				imfSeriesHandler = new IMFTimelineSeriesHandler(this, axPlayerController);
				dolbyVisionSeriesHandler = new DolbyVisionTimelineSeriesHandler(this, axPlayerController);
				encompassSeriesHandler = new EncompassTimelineSeriesHandler(this, axPlayerController);
				isrReportSeriesHandler = new ISRReportTimelineSeriesHandler(this, axPlayerController);
				annotationProjectTimelineSeriesHandler = new AnnotationProjectTimelineSeriesHandler(this, axPlayerController);
                qcReportTimelineSeriesHandler = new QCReportTimelineSeriesHandler(this, axPlayerController);
                videoErrorsTimelineSeriesHandler = new VideoErrorsTimelineSeriesHandler(this, axPlayerController);
            }
        }


        /// <summary>
        /// Close and load share one check so an unsaved Encompass timeline is handled before either
        /// replaces the current file.
        /// </summary>
        private void AxPlayerController_BeforeCloseFileEvent(object sender, AXPlayerController.BeforeCloseFileEventArgs e)
        {
            HandleUnsavedTimeline(e);
        }

        private void AxPlayerController_BeforeLoadFileEvent(object sender, AXPlayerController.BeforeLoadFileEventArgs e)
        {
            HandleUnsavedTimeline(e);
        }

        /// <summary>
        /// Only a Cancelled result touches e.Cancel, and it only ever sets it to true, so a
        /// cancellation set by another subscriber is never undone here.
        /// </summary>
        private void HandleUnsavedTimeline(CancellableEventArgs e)
        {
            if (encompassSeriesHandler.HandleUnsavedTimeline() == HandledState.Cancelled) e.Cancel = true;
        }

        #region Public API

        /// <summary>
        /// A null series is ignored; otherwise saving is delegated to the Encompass handler.
        /// </summary>
        public void TimelineSave(TimelineMarkerSeries series)
        {
            if (series is null) return;

            encompassSeriesHandler.HandleTimelineSave(series);
        }

        /// <summary>
        /// Same null guard as TimelineSave, delegating to the Encompass save-as path.
        /// </summary>
        public void TimelineSaveAs(TimelineMarkerSeries series)
        {
            if (series is null) return;

            encompassSeriesHandler.HandleTimelineSaveAs(series);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Reacts to exactly two controller properties; every other property name is ignored.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AXPlayerController.currentAssetPackage))
            {
                if(axPlayerController.currentAssetPackage  == null)
                {
                    // Unloading drops the whole model, including all categories and series.
                    Data = null;
                    
                }
                else
                {
                    // Max is the last zero-based frame index, e.g. totalFrames 1000 gives Max 999.
                    Data = new TimelineData()
                    {
                        Max = axPlayerController.totalFrames - 1,
                    };

                    // Runs after Data has been replaced, so the handler is called with the new
                    // TimelineData already in place.
                    dolbyVisionSeriesHandler.SetSeries();
                }
            }
            else if (e.PropertyName == nameof(AXPlayerController.totalFrames))
            {
                // Frame count can change after the package is set; only the range is updated and
                // existing series are kept.
                if (Data != null) Data.Max = axPlayerController.totalFrames - 1;
            }
        }

        #endregion

        #region Public Interface

        private void DataSeriesAttachHandler(IEnumerable<TimelineMarkerSeries> seriesList)
        {
            seriesList.ForEach(s => DataSeriesAttachHandler(s));
        }

        /// <summary>
        /// Unsubscribe-then-subscribe lets the same series be attached repeatedly while holding one
        /// subscription.
        /// </summary>
        private void DataSeriesAttachHandler(TimelineMarkerSeries series)
        {
            series.PropertyChanged -= Series_PropertyChanged;
            series.PropertyChanged += Series_PropertyChanged;
        }

        /// <summary>
        /// Visibility changes of any attached series make bindings re-read
        /// Data.AnySeriesShowImageHeader.
        /// </summary>
        private void Series_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TimelineMarkerSeries.Show))
            {
                if (Data != null) Data.OnPropertyChanged(nameof(Data.AnySeriesShowImageHeader));
            }
        }

        /// <summary>
        /// Hooks every category in the flattened tree, so expanding or collapsing a nested child
        /// also triggers the notification.
        /// </summary>
        private void DataCategoryAttachHandler(Category category)
        {
            category.FlattenCategoryChildren.ForEach(cat =>
            {
                cat.PropertyChanged -= Category_PropertyChanged;
                cat.PropertyChanged += Category_PropertyChanged;
            });
        }

        /// <summary>
        /// When data is omitted the current Data is used, so Data must be non-null then; the
        /// category is appended without any ID check.
        /// </summary>
        public void DataAddCategory(Category category, TimelineData data = null)
        {
            if (data is null) data = Data;

            DataCategoryAttachHandler(category);
            data.Categories.Add(category);
        }

        /// <summary>
        /// Expand/collapse changes raise the same AnySeriesShowImageHeader notification as series
        /// visibility.
        /// </summary>
        private void Category_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Category.IsExpanded))
            {
                if (Data != null) Data.OnPropertyChanged(nameof(Data.AnySeriesShowImageHeader));
            }
        }

        /// <summary>
        /// Pairs a category tree with extra series that are appended after the tree's own series.
        /// </summary>
        public class TimelineSeriesWithCategory
        {
            public Category Category { get; set; }
            public List<TimelineMarkerSeries> Series { get; set; }
        }

        /// <summary>
        /// Skips when the same category object is already in Data.Categories; Contains uses
        /// equality, not ID.
        /// </summary>
        public void SetTimelineSeriesWithCategorySkipIfExist(TimelineSeriesWithCategory entry)
        {
            SetTimelineSeriesWithCategory(entry, true);
        }

        /// <summary>
        /// Replaces the series of each category in entry's tree, keeping them where the old ones
        /// sat. Example: Series [A, X1, X2, B] where X1 and X2 belong to category X, whose new
        /// children are Y1, Y2, Y3; removal gives removeIndex 1 and leaves [A, B], and inserting
        /// Y3, Y2, Y1 at index 1 yields [A, Y1, Y2, Y3, B].
        /// </summary>
        public void SetTimelineSeriesWithCategory(TimelineSeriesWithCategory entry, bool skipIfExist = false)
        {
            // With skipIfExist set, Data must be non-null here.
            if (skipIfExist && Data.Categories.Contains(entry.Category)) return;

            var data = Data;

            // Get all possible new categories.
            var newCategories = entry.Category.Flatten(c => c.Children.OfType<Category>().ToList()); // IEnumerable<Category>

            // Remove all Existing Series with all categories which is equal to Categories.ID.
            foreach (var category in newCategories)
            {
                // Matching is by category ID, so a fresh category object replaces series owned by
                // an older object with the same ID.
                var categoryID = category.ID;


                // Stays -1 when no existing series belongs to this category, selecting the append
                // branch below.
                var removeIndex = -1;
                for (int i = 0; i < data.Series.Count; i++)
                {
                    var series = data.Series[i];
                    if (series.CategoryParent is null) continue;
                    if (series.CategoryParent.ID != categoryID) continue;

                    // Records only the first match; later matches are still removed even if not
                    // adjacent to it.
                    if (removeIndex == -1) removeIndex = i;

                    data.Series.Remove(series);
                    i--; // Also decrement to keep the index correct for next loop.
                }

                // Only direct children that are series are taken; deeper series come from their
                // own categories in this same loop.
                var advancedNewSeries = category.Children.OfType<TimelineMarkerSeries>().ToList();

                // Add all Series.
                if (removeIndex != -1) // Already inside Data.Series; insert instead.
                {
                    for (int i = advancedNewSeries.Count - 1; i >= 0; i--) // Descending order for ordered insertion.
                    {
                        var series = advancedNewSeries[i];
                        DataSeriesAttachHandler(series);
                        data.Series.Insert(removeIndex, series);
                    }
                }
                else
                {
                    // No earlier series for this category, so the new ones go to the end of the
                    // list.
                    DataSeriesAttachHandler(advancedNewSeries);
                    data.Series.AddRange(advancedNewSeries);
                }
            }

            //Add Category
            var newCategoryExists = false;
            // Replacing in place by ID keeps the category's position in the list; a new ID falls
            // through to DataAddCategory, which appends.
            for (int i =0; i< data.Categories.Count;i++)
            {
                if (data.Categories[i].ID == entry.Category.ID)
                {
                    DataCategoryAttachHandler(entry.Category);
                    data.Categories[i] = entry.Category; //Replace
                    newCategoryExists = true;
                    break;
                }
            }
            if (!newCategoryExists)
            {
                DataAddCategory(entry.Category, data);
            }

            // Extra series are appended after everything else, once per call.
            if (!entry.Series.IsNullOrEmpty())
            {
                data.Series.AddRange(entry.Series);
            }

            // Signals observers once, after both the series and categories have been updated.
            FireSeriesChanged();
            
        }

        /// <summary>
        /// Assigning a new object gives SeriesChanged a value unlike any before, so each call acts
        /// as a change pulse; nothing happens without Data.
        /// </summary>
        private void FireSeriesChanged()
        {
            if (Data is null) return;

            Data.SeriesChanged = new object();
        }

        /// <summary>
        /// Same pulse technique for DataChanged; public so handlers can signal edits made directly
        /// on Data.
        /// </summary>
        public void FireDataChanged()
        {
            if (Data is null) return;

            Data.DataChanged = new object();
        }

        /// <summary>
        /// Removes categories and series whose runtime type is the given type or assignable to it,
        /// so passing a base type or interface clears all matching subclasses; a null type skips
        /// that list. Both change pulses fire even when nothing was removed.
        /// </summary>
        public void ClearTimelinesByType(Type categoryType, Type seriesTypes)
        {
            if (Data is null) return;

            if (!Data.Categories.IsNullOrEmpty()
                && categoryType != null)
                Data.Categories.RemoveAll(c => categoryType.IsAssignableFrom(c.GetType()));

            if (!Data.Series.IsNullOrEmpty()
                && seriesTypes != null)
                Data.Series.RemoveAll(c => seriesTypes.IsAssignableFrom(c.GetType()));

            FireDataChanged();
            FireSeriesChanged();
        }

        #endregion
    }
}
