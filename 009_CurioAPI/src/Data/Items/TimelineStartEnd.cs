/*
 * Holds start and end markers with both times as doubles and both frame numbers as ints; StartEnd
 * wraps the list and TimelineStartEnd wraps StartEnd.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class HistogramStartEnd
    {
        public double start { get; set; }

        public int start_frame { get; set; }

        public double end { get; set; }

        public int end_frame { get; set; }
    }

    public class StartEnd
    {
        public List<HistogramStartEnd> histogram { get; set; }
    }

    public class TimelineStartEnd
    {
        public StartEnd start_end { get; set; }
    }
}
