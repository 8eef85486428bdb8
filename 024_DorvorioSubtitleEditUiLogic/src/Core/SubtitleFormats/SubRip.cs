/*
 * Fills a Subtitle from SubRip or WebVTT lines. Each line matching the time pattern starts a new
 * paragraph, the following non-empty lines join its text with line breaks, and an empty line
 * closes it. Lines outside a cue, such as cue numbers or a WEBVTT heading, are ignored.
 */
using Dorvorio.SubtitleEdit.Core.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Core.SubtitleFormats;

/// <summary>
/// SubRip (.srt) and WebVTT (.vtt) cues: a time line "start --> end" followed by text lines up to an empty line.
/// </summary>
public static class SubRip
{
    /// <summary>
    /// Groups 1 to 4 hold the start's hours, minutes, seconds and fraction, and groups 5 to 8 the
    /// end's. Hours are optional, and anything after the end time, such as cue settings, is not
    /// checked.
    /// </summary>
    private static readonly Regex TimeLine = new Regex(@"^\s*(?:(\d+):)?(\d{1,2}):(\d{1,2})[,.](\d{1,3})\s*-->\s*(?:(\d+):)?(\d{1,2}):(\d{1,2})[,.](\d{1,3})", RegexOptions.Compiled);

    public static void LoadSubtitle(Subtitle subtitle, IReadOnlyList<string> lines)
    {
        Paragraph paragraph = null;
        foreach (var line in lines)
        {
            var match = TimeLine.Match(line);
            if (match.Success)
            {
                paragraph = new Paragraph(string.Empty, ToTime(match, 1), ToTime(match, 5));
                subtitle.Paragraphs.Add(paragraph);
            }
            else if (string.IsNullOrWhiteSpace(line))
            {
                paragraph = null;
            }
            else if (paragraph != null)
            {
                paragraph.Text = paragraph.Text.Length == 0 ? line : paragraph.Text + Environment.NewLine + line;
            }
        }
    }

    private static TimeSpan ToTime(Match match, int group)
    {
        // A missing hours group counts as zero.
        int Get(int i) => match.Groups[i].Success ? int.Parse(match.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
        var fraction = match.Groups[group + 3].Value;
        // The fraction is read as digits after the point: "5" pads to 500 ms and "12" to 120 ms.
        var milliseconds = int.Parse(fraction.PadRight(3, '0'), CultureInfo.InvariantCulture);
        return new TimeSpan(0, Get(group), Get(group + 1), Get(group + 2), milliseconds);
    }
}
