using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.UiLogic.Media;

public enum FfmpegTrackType
{
    Unknown,
    Video,
    Audio,
    Subtitle,
    Data,
    Attachment,
}

/// <summary>
/// One stream of a media file as ffmpeg lists it, e.g. "Stream #0:1(eng): Audio: aac (LC), 48000 Hz, stereo".
/// </summary>
public class FfmpegTrackInfo
{
    public int StreamIndex { get; set; } = -1;
    public FfmpegTrackType TrackType { get; set; }

    /// <summary>The type word ffmpeg printed ("Audio", "Data", "Unknown" ...).</summary>
    public string TypeName { get; set; } = string.Empty;

    public string Language { get; set; } = string.Empty;

    /// <summary>What follows the type, e.g. "aac (LC), 48000 Hz, stereo, fltp, 128 kb/s".</summary>
    public string TrackInfo { get; set; } = string.Empty;
}

/// <summary>
/// The duration and streams of a media file, read from what "ffmpeg -i" prints.
/// </summary>
public class FfmpegMediaInfo2
{
    private static readonly Regex DurationRegex = new(@"Duration:\s*(\d+):(\d{2}):(\d{2})\.(\d+)", RegexOptions.Compiled);
    private static readonly Regex StreamRegex = new(@"Stream #\d+:(\d+)(?:\[[^\]]*\])?(?:\(([^)]*)\))?(?:\[[^\]]*\])?:\s*(\w+):\s*(.*)$", RegexOptions.Compiled);

    /// <summary>ffmpeg to run: a full path, or a name found on the PATH.</summary>
    public static string FfmpegLocation { get; set; } = "ffmpeg";

    public TimeSpan? Duration { get; set; }

    public List<FfmpegTrackInfo> Tracks { get; } = new();

    public static FfmpegMediaInfo2 Parse(string fileName)
    {
        var startInfo = new ProcessStartInfo(FfmpegLocation)
        {
            UseShellExecute = false,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            CreateNoWindow = true,
        };
        startInfo.ArgumentList.Add("-hide_banner");
        startInfo.ArgumentList.Add("-i");
        startInfo.ArgumentList.Add(fileName);
        using var process = Process.Start(startInfo)!;
        var output = process.StandardError.ReadToEnd();
        process.WaitForExit();
        return ParseOutput(output);
    }

    /// <summary>Reads the "Duration:" and "Stream #" lines of ffmpeg's output.</summary>
    public static FfmpegMediaInfo2 ParseOutput(string output)
    {
        var info = new FfmpegMediaInfo2();
        foreach (var rawLine in output.Split('\n'))
        {
            var line = rawLine.Trim();
            var duration = DurationRegex.Match(line);
            if (duration.Success && info.Duration == null)
            {
                var fraction = double.Parse("0." + duration.Groups[4].Value, CultureInfo.InvariantCulture);
                info.Duration = new TimeSpan(int.Parse(duration.Groups[1].Value, CultureInfo.InvariantCulture), int.Parse(duration.Groups[2].Value, CultureInfo.InvariantCulture), int.Parse(duration.Groups[3].Value, CultureInfo.InvariantCulture))
                                + TimeSpan.FromSeconds(fraction);
                continue;
            }

            var stream = StreamRegex.Match(line);
            if (!stream.Success)
            {
                continue;
            }

            var typeName = stream.Groups[3].Value;
            info.Tracks.Add(new FfmpegTrackInfo
            {
                StreamIndex = int.Parse(stream.Groups[1].Value, CultureInfo.InvariantCulture),
                Language = stream.Groups[2].Success && stream.Groups[2].Value != "und" ? stream.Groups[2].Value : string.Empty,
                TypeName = typeName,
                TrackType = Enum.TryParse<FfmpegTrackType>(typeName, true, out var type) ? type : FfmpegTrackType.Unknown,
                TrackInfo = stream.Groups[4].Value.Trim(),
            });
        }

        return info;
    }
}
