/*
 * Holds insight groups, each a named, colored list of words with a word count and created and
 * updated times; InsightsContent only wraps the list of groups.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Insights
{
    public class InsightsGroup
    {
        public string insight_group_id { get; set; }

        public string name { get; set; }

        public string color { get; set; }

        /// <summary>
        /// Stored as given; nothing here keeps it equal to words.Count.
        /// </summary>
        public int num_words { get; set; }

        public string created_at { get; set; }

        public string updated_at { get; set; }

        public List<string> words { get; set; }
    }

    public class InsightsContent
    {
        public List<InsightsGroup> insight_groups { get; set; }
    }
}
