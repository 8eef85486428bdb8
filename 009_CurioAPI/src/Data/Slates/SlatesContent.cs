/*
 * Slate data shape holding a list of histogram entries, each a start and end value stored as
 * doubles.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Slates
{
    public class SlatesContent
    {
        public List<Histogram> histogram { get; set; }
    }

    public class Histogram
    {
        public double start { get; set; }
        public double end { get; set; }
    }
}
