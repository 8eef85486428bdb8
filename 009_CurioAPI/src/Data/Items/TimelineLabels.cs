/*
 * Holds label ranges as start and end doubles; TimelineLabels wraps the list and neither class
 * adds logic.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class LabelRange
    {
        public double start
        {
            get;
            set;
        }

        public double end
        {
            get;
            set;
        }
    }

    
    public class TimelineLabels
    {
        public List<LabelRange> label_ranges
        {
            get;
            set;
        }
    }
}
