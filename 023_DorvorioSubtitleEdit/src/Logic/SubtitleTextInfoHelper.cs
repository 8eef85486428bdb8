using Dorvorio.SubtitleEdit.Core.Common;
using System;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Reading-speed figures of a subtitle text.
/// </summary>
public static class SubtitleTextInfoHelper
{
    /// <summary>The text without formatting tags.</summary>
    public static string StripHtml(string text)
    {
        return HtmlUtil.RemoveHtmlTags(text ?? string.Empty, true);
    }

    /// <summary>The number of characters a reader reads: line breaks do not count.</summary>
    public static double GetTotalLength(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }

        var count = 0;
        foreach (var c in text)
        {
            if (c != '\r' && c != '\n')
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>Characters per second of the text shown from <paramref name="start"/> to <paramref name="end"/>; 0 for no duration.</summary>
    public static double GetCharactersPerSecond(string text, TimeSpan start, TimeSpan end)
    {
        var seconds = (end - start).TotalSeconds;
        if (seconds < 0.001)
        {
            return 0;
        }

        return GetTotalLength(StripHtml(text)) / seconds;
    }
}
