/*
 * Pairs a frame rate value with a drop-frame timecode flag.
 */
namespace SubtitleConverter.Converters.son
{
    public class SONFrameRateData
    {
        public double SONFrameRate { get; set; }
        public bool dropFrame { get; set; }
    }
}
