/*
 * Describes color-bar segments: the outer class carries a frame rate and a start timecode, both as
 * strings, plus a ColorBars wrapper whose list holds each bar's source, start and end, start
 * frame, and control and relative timecodes.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class TimelineColorBars
    {
        public class ColorBars
        {
            public List<ColorBar> color_bars { get; set; }
        }
        public class ColorBar
        {
            public string source { get; set; }
            public double start { get; set; }
            public double end { get; set; }
            public int start_frame { get; set; }
            public string start_control_time_code { get; set; }
            public string end_control_time_code { get; set; }  
            public string start_relative_time_code { get; set; }
            public string end_relative_time_code { get; set; }

        }

        public string frame_rate { get; set; }
        public string start_frame_time_code { get; set; }
        public ColorBars color_bars { get; set; }

    }
}
