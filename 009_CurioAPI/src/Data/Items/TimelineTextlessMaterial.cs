/*
 * Holds textless-material ranges as start and end doubles inside two wrappers: TextlessMaterial
 * owns the histogram list and TimelineTextlessMaterial owns one TextlessMaterial, and either
 * reference is null until assigned.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class HistogramTextlessMaterial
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

    public class TextlessMaterial
    {
        public List<HistogramTextlessMaterial> histogram
        {
            get;
            set;
        }
    }

    public class TimelineTextlessMaterial
    {
        public TextlessMaterial textlessMaterial
        {
            get;
            set;
        }
    }
}
