/*
 * Turns dialogue rows into a table and packs it into an .xlsx byte array through XlsxWriter. Each
 * column chosen in the options gets a header, a width and one cell per row. MakeCells walks the
 * rows in order and hands each row its successor, which the Gap column needs. Times come out
 * either as timecode strings or as numeric seconds. Text can be stripped of HTML, with its lines
 * joined by a newline or by LineSeparator. HasData lets callers drop optional columns that would
 * be blank.
 */
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Core.SubtitleFormats;
using Dorvorio.SubtitleEdit.Logic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorvorio.SubtitleEdit.Features.Files.ExportDialogueList;

public static class DialogueListExporter
{
    /// <summary>
    /// Joins subtitle lines inside one cell when line breaks in cells are turned off.
    /// </summary>
    public const string LineSeparator = " | ";

    /// <summary>
    /// Columns not named here fall back to the enum member's name.
    /// </summary>
    public static string GetHeader(DialogueListColumn column)
    {
        return column switch
        {
            DialogueListColumn.Number => "#",
            DialogueListColumn.Start => "Start",
            DialogueListColumn.End => "End",
            DialogueListColumn.Duration => "Duration",
            DialogueListColumn.Gap => "Gap",
            DialogueListColumn.Text => "Text",
            DialogueListColumn.OriginalText => "Original text",
            DialogueListColumn.Actor => "Actor",
            DialogueListColumn.Style => "Style",
            DialogueListColumn.Layer => "Layer",
            DialogueListColumn.Forced => "Forced",
            DialogueListColumn.Cps => "CPS",
            DialogueListColumn.Wpm => "WPM",
            DialogueListColumn.Characters => "Characters",
            _ => column.ToString()
        };
    }

    /// <summary>
    /// Columns not listed here always count as having data. Layer counts as empty only when every
    /// row has layer 0, and Forced only when no row is forced.
    /// </summary>
    public static bool HasData(DialogueListColumn column, IReadOnlyList<DialogueListRow> rows)
    {
        return column switch
        {
            DialogueListColumn.OriginalText => rows.Any(r => !string.IsNullOrWhiteSpace(r.OriginalText)),
            DialogueListColumn.Actor => rows.Any(r => !string.IsNullOrWhiteSpace(r.Actor)),
            DialogueListColumn.Style => rows.Any(r => !string.IsNullOrWhiteSpace(r.Style)),
            DialogueListColumn.Layer => rows.Any(r => r.Layer != 0),
            DialogueListColumn.Forced => rows.Any(r => r.Forced),
            _ => true
        };
    }

    /// <summary>
    /// Cells follow the order of options.Columns. The last row has no successor, so its Gap cell is
    /// null.
    /// </summary>
    public static List<IReadOnlyList<object>> MakeCells(IReadOnlyList<DialogueListRow> rows, DialogueListOptions options, double frameRate)
    {
        var result = new List<IReadOnlyList<object>>(rows.Count);
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            var next = i + 1 < rows.Count ? rows[i + 1] : null;
            result.Add(options.Columns.Select(c => GetCell(row, next, c, options, frameRate)).ToList());
        }

        return result;
    }

    public static byte[] CreateXlsx(IReadOnlyList<DialogueListRow> rows, DialogueListOptions options, double frameRate)
    {
        // Headers, widths and cells are all built from options.Columns in the same order, so index
        // i refers to the same column in all three lists.
        var headers = options.Columns.Select(GetHeader).ToList();
        var widths = options.Columns.Select(GetWidth).ToList();
        return XlsxWriter.Create("Dialogue list", headers, MakeCells(rows, options, frameRate), widths, options.IncludeHeader, options.LineBreaksInCell);
    }

    /// <summary>
    /// Returns a boxed int, a double, a string or null, so numeric columns can stay numbers in the
    /// sheet. Cps is rounded to one decimal.
    /// </summary>
    private static object GetCell(DialogueListRow row, DialogueListRow next, DialogueListColumn column, DialogueListOptions options, double frameRate)
    {
        return column switch
        {
            DialogueListColumn.Number => row.Number,
            DialogueListColumn.Start => FormatTime(row.Start, options.TimeCodeFormat, frameRate),
            DialogueListColumn.End => FormatTime(row.End, options.TimeCodeFormat, frameRate),
            DialogueListColumn.Duration => FormatTime(row.End - row.Start, options.TimeCodeFormat, frameRate),
            DialogueListColumn.Gap => next == null ? null : FormatTime(next.Start - row.End, options.TimeCodeFormat, frameRate),
            DialogueListColumn.Text => FormatText(row.Text, options),
            DialogueListColumn.OriginalText => FormatText(row.OriginalText, options),
            DialogueListColumn.Actor => row.Actor,
            DialogueListColumn.Style => row.Style,
            DialogueListColumn.Layer => row.Layer,
            DialogueListColumn.Forced => row.Forced ? "Yes" : string.Empty,
            DialogueListColumn.Cps => Math.Round(SubtitleTextInfoHelper.GetCharactersPerSecond(row.Text, row.Start, row.End), 1),
            DialogueListColumn.Wpm => GetWordsPerMinute(row),
            DialogueListColumn.Characters => (int)SubtitleTextInfoHelper.GetTotalLength(SubtitleTextInfoHelper.StripHtml(row.Text)),
            _ => null
        };
    }

    private static double GetWordsPerMinute(DialogueListRow row)
    {
        var seconds = (row.End - row.Start).TotalSeconds;
        // A duration of 1 ms or less, or empty text, yields 0 instead of dividing by a near-zero
        // time. For example, 2 s with 5 words gives 60 / 2 * 5 = 150.
        if (seconds <= 0.001 || string.IsNullOrEmpty(row.Text))
        {
            return 0;
        }

        return Math.Round(60.0 / seconds * HtmlUtil.RemoveHtmlTags(row.Text, true).CountWords());
    }

    public static object FormatTime(TimeSpan time, DialogueListTimeCodeFormat format, double frameRate)
    {
        // The sign is taken from the original value and the digits from its absolute value. For
        // example, -1.5 s becomes "-00:00:01,500".
        var sign = time < TimeSpan.Zero ? "-" : string.Empty;
        var duration = time.Duration();
        switch (format)
        {
            case DialogueListTimeCodeFormat.Milliseconds:
                return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}:{3:00},{4:000}", sign, (int)duration.TotalHours, duration.Minutes, duration.Seconds, duration.Milliseconds);
            case DialogueListTimeCodeFormat.Seconds:
                // Returns a double rather than a string, and the sign comes straight from
                // TotalSeconds.
                return Math.Round(time.TotalSeconds, 3);
            default:
                // A frame rate of zero or less falls back to 25 fps.
                var fps = frameRate > 0 ? frameRate : 25;
                var frames = (int)Math.Round(SubtitleFormat.GetTimeCodeFrameRate(fps), MidpointRounding.AwayFromZero);
                var seconds = (long)Math.Floor(duration.TotalSeconds);
                var f = SubtitleFormat.MillisecondsToFrames(duration.Milliseconds, fps);
                // When the converted frame count reaches the rounded frame rate, for example 25 at
                // 25 fps, the frames roll over into the next whole second.
                if (f >= frames)
                {
                    f = 0;
                    ++seconds;
                }

                // Hours are not wrapped at 24, so long durations keep counting up.
                return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}:{3:00}:{4:00}", sign,
                    seconds / 60 / 60, seconds / 60 % 60, seconds % 60, f);
        }
    }

    private static string FormatText(string text, DialogueListOptions options)
    {
        // A null text becomes an empty cell rather than failing.
        var value = text ?? string.Empty;
        if (options.RemoveFormatting)
        {
            value = HtmlUtil.RemoveHtmlTags(value, true);
        }

        var separator = options.LineBreaksInCell ? "\n" : LineSeparator;
        return string.Join(separator, value.SplitToLines());
    }

    private static double GetWidth(DialogueListColumn column)
    {
        // Time columns share one width. Any column not listed here, such as Text or OriginalText,
        // gets the widest value, 50.
        return column switch
        {
            DialogueListColumn.Number or DialogueListColumn.Layer or DialogueListColumn.Forced => 7,
            DialogueListColumn.Start or DialogueListColumn.End or DialogueListColumn.Duration or DialogueListColumn.Gap => 13,
            DialogueListColumn.Cps or DialogueListColumn.Wpm => 8,
            DialogueListColumn.Characters => 11,
            DialogueListColumn.Actor or DialogueListColumn.Style => 18,
            _ => 50
        };
    }
}
