/*
 * Groups time ranges by logo name: each Logo pairs LogoName with its start and end ranges, and
 * TimelineLogos holds the list.
 */
using System.Collections.Generic;


namespace CurioAPI.Data.Items
{
    public class LogoRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class Logo
    {
        public string LogoName { get; set; }

        public List<LogoRange> logoRange { get; set; }
    
    }

    public class TimelineLogos
    {
        public List<Logo> logos { get; set; }
    }
}
