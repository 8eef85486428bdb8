using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.UiLogic.Media;

/// <summary>
/// Turns the "time=hh:mm:ss.xx" of ffmpeg's progress lines into a percentage of the duration.
/// </summary>
public class FfmpegProgressTracker
{
    private static readonly Regex TimeRegex = new(@"time=\s*(\d+):(\d{2}):(\d{2}(?:\.\d+)?)", RegexOptions.Compiled);

    private readonly double _durationSeconds;
    private double _lastPercent = -1;

    public FfmpegProgressTracker(double durationSeconds)
    {
        _durationSeconds = durationSeconds;
    }

    /// <returns>True when the line moves the progress on; the percentage is capped at 100.</returns>
    public bool TryGetNewPercent(string line, out double percent)
    {
        percent = 0;
        var match = line == null ? Match.Empty : TimeRegex.Match(line);
        if (!match.Success || _durationSeconds <= 0)
        {
            return false;
        }

        var seconds = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) * 3600 +
                      int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) * 60 +
                      double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        percent = Math.Min(100, Math.Round(seconds * 100 / _durationSeconds, 1));
        if (percent <= _lastPercent)
        {
            return false;
        }

        _lastPercent = percent;
        return true;
    }
}
