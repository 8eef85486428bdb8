/*
 * Lists audio types by name, each with a list of start and end ranges as doubles;
 * TimelineAudioContent wraps the list of types.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class AudioRange
    {
        public double start { get; set; }

        public double end { get; set; }
    }

    public class AudioType
    {
        public string AudioTypeName { get; set; }

        public List<AudioRange> audioRange { get; set; }
    }

    public class TimelineAudioContent
    {
        public List<AudioType> audio { get; set; }
    }
}
