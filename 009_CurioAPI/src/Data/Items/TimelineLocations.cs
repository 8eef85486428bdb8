/*
 * Groups time ranges by location name: each Location pairs LocationName with its start and end
 * ranges, and TimelineLocations holds the list.
 */
using System.Collections.Generic;


namespace CurioAPI.Data.Items
{
    public class LocationRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class Location
    {
        public string LocationName { get; set; }

        public List<LocationRange> locationRange { get; set; }
    
    }

    public class TimelineLocations
    {
        public List<Location> locations { get; set; }
    }
}
