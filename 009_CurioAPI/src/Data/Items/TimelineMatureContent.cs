/*
 * Groups mature-content time ranges by type name: each MatureContentType holds its start and end
 * ranges, and TimelineMatureContent holds the list of types.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class MatureContentRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class MatureContentType
    {
        public string MatureContentTypeName { get; set; }

        public List<MatureContentRange> matureContentRange { get; set; }
    }

    public class TimelineMatureContent
    {
        public List<MatureContentType> matureContent { get; set; }
    }
}
