using System.Collections.Generic;

namespace CurioAPI.Data.Credits
{
    /// <summary>
    /// Start and end of one span, in whatever unit the service reports.
    /// </summary>
    public class Histogram
    {
        public double start { get; set; }
        public double end { get; set; }
    }

    public class CreditsContent
    {
        public List<Histogram> histogram { get; set; }
    }
}
