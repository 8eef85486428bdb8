/*
 * Nests sports data three levels deep: TimelineSports lists each Sport by name, each Sport lists
 * named SportEvent entries, and each event lists its start and end ranges.
 */
using System.Collections.Generic;


namespace CurioAPI.Data.Items
{
    public class SportEvent
    {
        public string Name { get; set; }

        public List<SportRange> Ranges { get; set; }
    }

    public class SportRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class Sport
    {
        public string Name { get; set; }

        public List<SportEvent> Events { get; set; }
    }

    public class TimelineSports
    {
        public List<Sport> sports { get; set; }
    }
}
