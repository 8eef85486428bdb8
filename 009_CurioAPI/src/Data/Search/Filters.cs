using System.Collections.Generic;

namespace CurioAPI.Data.Search
{
    /// <summary>
    /// Filter data for a search: the other half of Filters in Filter.cs, which adds multi_terms
    /// and change notification.
    /// </summary>
    public partial class Filters
    {
        public List<Excludes> excludes { get; set; }
        public List<FilterArray> filterArray { get; set; }
        public List<Subscopes> subscopes { get; set; }
    }

    public class Excludes
    {
        public string fileExt { get; set; }
    }

    public class FilterArray
    {
        public string field { get; set; }
        public List<UserValues> userValues { get; set; }
    }

    public class UserValues
    {
        /// <summary>
        /// The count is held as a string here, unlike Buckets.count, which is an int.
        /// </summary>
        public string count { get; set; }
        public string value { get; set; }
    }

    public class Subscopes
    {
        public bool canFilter { get; set; }
        public string image { get; set; }
        public string name { get; set; }
        public string names_3 { get; set; }
        public string parent { get; set; }
        public string talentID { get; set; }
    }
}
