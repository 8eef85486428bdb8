/*
 * Groups time ranges by slate name: each Slate pairs SlateName with its start and end ranges, and
 * TimelineSlates holds the list.
 */
using System.Collections.Generic;


namespace CurioAPI.Data.Items
{
    public class SlateRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class Slate
    {
        public string SlateName { get; set; }

        public List<SlateRange> slateRange { get; set; }

    }

    public class TimelineSlates
    {
        public List<Slate> slates { get; set; }
    }
}
