/*
 * Holds silence ranges: each HistogramSilence has start and end as doubles, a start frame, and
 * control and relative timecodes as strings; Silence wraps the list and TimelineSilence wraps
 * Silence.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class HistogramSilence
    {
        public double start { get; set; }

        public double end { get; set; }

        public int start_frame { get; set; }

        public string start_control_time_code { get; set; }

        public string end_control_time_code { get; set; }

        public string start_relative_time_code { get; set; }

        public string end_relative_time_code { get; set; }
    }
    public class Silence
    {
        public List<HistogramSilence> histogram
        {
            get;
            set;
        }
    }
    public class TimelineSilence
    {
        public Silence silence { get; set; }
    }
}
