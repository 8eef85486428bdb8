using System;

namespace Dorvorio.SubtitleEdit.Core.SubtitleFormats;

public abstract class SubtitleFormat
{
    /// <summary>
    /// The whole number of frames a time code second counts, e.g. 30 for 29.97 and 24 for 23.976.
    /// </summary>
    public static double GetTimeCodeFrameRate(double frameRate)
    {
        return Math.Round(frameRate, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Milliseconds as time code frames, rounded to the nearest frame.
    /// </summary>
    public static int MillisecondsToFrames(double milliseconds, double frameRate)
    {
        return (int)Math.Round(milliseconds * GetTimeCodeFrameRate(frameRate) / 1000.0, MidpointRounding.AwayFromZero);
    }
}
