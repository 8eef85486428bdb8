/*
 * Groups technical-cue time ranges by type name: each TechnicalCuesType holds its start and end
 * ranges, and TimelineTechnicalCues holds the list of types.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class TechnicalCuesRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class TechnicalCuesType
    {
        public string TechnicalCuesTypeName { get; set; }

        public List<TechnicalCuesRange> technicalCuesRange { get; set; }
    }

    public class TimelineTechnicalCues
    {
        public List<TechnicalCuesType> technicalCues { get; set; }
    }
}
