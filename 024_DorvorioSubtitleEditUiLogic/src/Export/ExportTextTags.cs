using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.UiLogic.Export;

/// <summary>
/// Reads the ASS header and override tags that decide where an exported line is placed.
/// </summary>
public static class ExportTextTags
{
    private static readonly Regex AlignmentTag = new Regex(@"\{[^}]*\\an([1-9])[^}]*\}", RegexOptions.Compiled);

    /// <summary>
    /// PlayResX and PlayResY of the [Script Info] section; 0 for a value that is missing.
    /// </summary>
    public static (int Width, int Height) GetScriptResolution(string header)
    {
        var width = 0;
        var height = 0;
        foreach (var rawLine in header.Split('\n'))
        {
            var line = rawLine.Trim();
            if (line.StartsWith("PlayResX:", StringComparison.OrdinalIgnoreCase))
            {
                int.TryParse(line.Substring(9).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out width);
            }
            else if (line.StartsWith("PlayResY:", StringComparison.OrdinalIgnoreCase))
            {
                int.TryParse(line.Substring(9).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out height);
            }
        }

        return (width, height);
    }

    /// <summary>
    /// The numpad digit as an alignment ('7' top left ... '3' bottom right).
    /// </summary>
    public static ExportAlignment FromDigit(char digit, ExportAlignment defaultAlignment)
    {
        return digit switch
        {
            '1' => ExportAlignment.BottomLeft,
            '2' => ExportAlignment.BottomCenter,
            '3' => ExportAlignment.BottomRight,
            '4' => ExportAlignment.MiddleLeft,
            '5' => ExportAlignment.MiddleCenter,
            '6' => ExportAlignment.MiddleRight,
            '7' => ExportAlignment.TopLeft,
            '8' => ExportAlignment.TopCenter,
            '9' => ExportAlignment.TopRight,
            _ => defaultAlignment,
        };
    }

    /// <summary>
    /// An {\anN} tag in the text wins over <paramref name="defaultAlignment"/>.
    /// </summary>
    public static ExportAlignment GetAlignment(string text, ExportAlignment defaultAlignment)
    {
        var match = string.IsNullOrEmpty(text) ? Match.Empty : AlignmentTag.Match(text);
        return match.Success ? FromDigit(match.Groups[1].Value[0], defaultAlignment) : defaultAlignment;
    }
}
