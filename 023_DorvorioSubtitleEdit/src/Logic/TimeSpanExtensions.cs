/*
 * Builds a TimeSpan from milliseconds rounded half away from zero, so 12.5 becomes 13 ms and -12.5
 * becomes -13 ms.
 */
namespace Dorvorio.SubtitleEdit.Logic;

public static class TimeSpanExtensions
{
    /// <summary>The time rounded to whole milliseconds.</summary>
    public static TimeSpan FromMillisecondsWholeMilliseconds(double milliseconds)
    {
        return TimeSpan.FromMilliseconds(Math.Round(milliseconds, MidpointRounding.AwayFromZero));
    }
}
