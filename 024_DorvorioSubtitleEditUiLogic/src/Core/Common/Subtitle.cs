using Dorvorio.SubtitleEdit.Core.SubtitleFormats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dorvorio.SubtitleEdit.Core.Common;

/// <summary>
/// One subtitle line: its times, text and the ASS/YTT fields that refer to styles.
/// </summary>
public class Paragraph
{
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
    public string Text { get; set; } = string.Empty;
    public string Style { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
    public string Effect { get; set; } = string.Empty;

    public Paragraph()
    {
    }

    public Paragraph(string text, TimeSpan startTime, TimeSpan endTime)
    {
        Text = text;
        StartTime = startTime;
        EndTime = endTime;
    }
}

/// <summary>
/// A subtitle: its lines and, for ASS/SSA, the script header.
/// </summary>
public class Subtitle
{
    public List<Paragraph> Paragraphs { get; } = new List<Paragraph>();

    public string Header { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// Reads a SubRip, WebVTT or ASS/SSA file, telling the format from its content; an unknown format gives no lines.
    /// </summary>
    public static Subtitle Parse(string fileName)
    {
        var subtitle = new Subtitle { FileName = fileName };
        var lines = File.ReadAllText(fileName, Encoding.UTF8).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        if (Array.Exists(lines, l => l.Trim().Equals("[Events]", StringComparison.OrdinalIgnoreCase)))
        {
            AdvancedSubStationAlpha.LoadSubtitle(subtitle, lines);
        }
        else
        {
            SubRip.LoadSubtitle(subtitle, lines);
        }

        return subtitle;
    }
}
