/*
 * Holds a list of black-frame ranges, each a start and end given as doubles.
 */
using System.Collections.Generic;


namespace CurioAPI.Data.Items
{
    public class BlackFramesRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

 
    public class TimelineBlackFrames
    {
        public List<BlackFramesRange> black_frames { get; set; }
    }
}
