/*
 * Holds a list of CreditsRange start and end pairs under the property black_frames.
 */
using System.Collections.Generic;


namespace CurioAPI.Data.Items
{
    public class CreditsRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

 
    public class TimelineCredits
    {
        public List<CreditsRange> black_frames { get; set; }
    }
}
