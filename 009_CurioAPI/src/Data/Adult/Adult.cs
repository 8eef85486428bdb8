/*
 * Holds a deserialized adult-content result: the category names found, and for each category a
 * timeline of entries, each with an integer start_at and double avg and max values.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Adult
{
    public class TimeLine
    {
        public int start_at { get; set; }
        public double avg { get; set; }
        public double max { get; set; }
    }

    public class CategoryTimeline
    {
        public string category { get; set; }
        public List<TimeLine> timeline { get; set; }
    }
    public class AdultContent
    {
        public List<string> categories { get; set; }
        public List<CategoryTimeline> category_timelines { get; set; }

    }
}
