using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.TimelineForFileDifferenceManager
{
    /// <summary>
    /// The timeline of a file-difference comparison (TimelineForDiffDisplay binds Data and
    /// Data.SeriesChanged). CompareFileDifferenceManager gives it a new Data for each result, and
    /// its one handler, FileDifferenceTimelineSeriesHandler, puts the "Difference" category with
    /// one marker series per source on it. Categories and series are replaced by ID as
    /// TimelineManager does for the player's own timeline.
    /// </summary>
    public class TimelineForFileDifferenceManager : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        private TimelineData data;
        public TimelineData Data
        {
            get => data;
            set
            {
                if (Equals(data, value)) return;
                data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        private readonly FileDifferenceTimelineSeriesHandler fileDifferenceSeriesHandler;

        public TimelineForFileDifferenceManager(AXPlayerController inAXPlayerController)
        {
            fileDifferenceSeriesHandler = new FileDifferenceTimelineSeriesHandler(this, inAXPlayerController);
        }

        public class TimelineSeriesWithCategory
        {
            public Category Category { get; set; }
            public List<TimelineMarkerSeries> Series { get; set; }
        }

        public void SetTimelineSeriesWithCategory(TimelineSeriesWithCategory entry, bool skipIfExist = false)
        {
            if (Data is null) return;
            if (skipIfExist && Data.Categories.Contains(entry.Category)) return;

            // The series of the entry's categories take the place of the old ones with the same
            // category ID, or go to the end when there were none.
            foreach (var category in entry.Category.Flatten(c => c.Children.OfType<Category>().ToList()))
            {
                var newSeries = category.Children.OfType<TimelineMarkerSeries>().ToList();
                var index = Data.Series.FindIndex(s => s.CategoryParent != null && s.CategoryParent.ID == category.ID);
                Data.Series.RemoveAll(s => s.CategoryParent != null && s.CategoryParent.ID == category.ID);
                if (index == -1)
                    newSeries.ForEach(s => Data.Series.Add(s));
                else
                    for (int i = newSeries.Count - 1; i >= 0; i--)
                        Data.Series.Insert(index, newSeries[i]);
            }

            var categoryIndex = Data.Categories.FindIndex(c => c.ID == entry.Category.ID);
            if (categoryIndex == -1)
                Data.Categories.Add(entry.Category);
            else
                Data.Categories[categoryIndex] = entry.Category;

            if (!entry.Series.IsNullOrEmpty())
                entry.Series.ForEach(s => Data.Series.Add(s));

            FireSeriesChanged();
        }

        /// <summary>
        /// Takes every category and series of the given types off the timeline, as
        /// TimelineManager.ClearTimelinesByType does.
        /// </summary>
        public void ClearTimelinesByType(System.Type categoryType, System.Type seriesTypes)
        {
            if (Data is null) return;

            if (!Data.Categories.IsNullOrEmpty() && categoryType != null)
                Data.Categories.RemoveAll(c => categoryType.IsAssignableFrom(c.GetType()));

            if (!Data.Series.IsNullOrEmpty() && seriesTypes != null)
                Data.Series.RemoveAll(s => seriesTypes.IsAssignableFrom(s.GetType()));

            FireSeriesChanged();
        }

        private void FireSeriesChanged()
        {
            if (Data is null) return;

            Data.SeriesChanged = new object();
        }

        public void FireDataChanged()
        {
            if (Data is null) return;

            Data.DataChanged = new object();
        }
    }
}
