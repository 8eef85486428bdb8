/*
 * Reads Advanced SubStation Alpha and SubStation Alpha scripts: the style definitions of a header,
 * and the dialogue events into a Subtitle. Both readers walk the lines in order and track the
 * current [section]. They take each data line's fields by position from that section's latest
 * Format line, so field order may differ between files. Colours, numbers and times that fail to
 * parse fall back to defaults rather than throwing.
 */
using Dorvorio.SubtitleEdit.Core.Common;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Core.SubtitleFormats;

public static class AdvancedSubStationAlpha
{
    /// <summary>
    /// Reads the styles of the [V4+ Styles] or [V4 Styles] section, field by field as its Format line names them.
    /// </summary>
    public static List<SsaStyle> GetSsaStylesFromHeader(string header)
    {
        var styles = new List<SsaStyle>();
        if (string.IsNullOrEmpty(header))
        {
            return styles;
        }

        var inStyles = false;
        var isSsa = false;
        // format is reset at every section heading, so Style lines count only after a Format line
        // of the same section.
        string[] format = null;
        foreach (var rawLine in header.Split('\n'))
        {
            var line = rawLine.Trim();
            if (line.StartsWith('['))
            {
                inStyles = line.Equals("[V4+ Styles]", StringComparison.OrdinalIgnoreCase) || line.Equals("[V4 Styles]", StringComparison.OrdinalIgnoreCase);
                // Only [V4 Styles] marks the older SSA numbering of alignments.
                isSsa = line.Equals("[V4 Styles]", StringComparison.OrdinalIgnoreCase);
                format = null;
                continue;
            }

            if (!inStyles)
            {
                continue;
            }

            if (line.StartsWith("Format:", StringComparison.OrdinalIgnoreCase))
            {
                // Names are trimmed and lowercased, so "PrimaryColour" and " primarycolour" match
                // the same case below.
                format = line.Substring(7).Split(',');
                for (var i = 0; i < format.Length; i++)
                {
                    format[i] = format[i].Trim().ToLowerInvariant();
                }
            }
            else if (line.StartsWith("Style:", StringComparison.OrdinalIgnoreCase) && format != null)
            {
                // Style values are split on every comma, unlike dialogue text.
                styles.Add(ParseStyle(line.Substring(6).Split(','), format, isSsa));
            }
        }

        return styles;
    }

    /// <summary>
    /// Reads the script header (everything before [Events]) and the Dialogue lines of the [Events] section,
    /// field by field as its Format line names them.
    /// </summary>
    public static void LoadSubtitle(Subtitle subtitle, IReadOnlyList<string> lines)
    {
        var header = new System.Text.StringBuilder();
        var inEvents = false;
        string[] format = null;
        foreach (var rawLine in lines)
        {
            var line = rawLine.Trim();
            if (line.StartsWith('['))
            {
                // Any other section heading ends [Events], so the lines of a later section go into
                // the header too. The [Events] heading itself is not kept in the header.
                inEvents = line.Equals("[Events]", StringComparison.OrdinalIgnoreCase);
            }

            if (!inEvents)
            {
                header.AppendLine(rawLine);
                continue;
            }

            if (line.StartsWith("Format:", StringComparison.OrdinalIgnoreCase))
            {
                format = line.Substring(7).Split(',');
                for (var i = 0; i < format.Length; i++)
                {
                    format[i] = format[i].Trim().ToLowerInvariant();
                }
            }
            else if (line.StartsWith("Dialogue:", StringComparison.OrdinalIgnoreCase) && format != null)
            {
                // the text is the last field and may itself hold commas
                var values = line.Substring(9).Split(',', format.Length);
                var paragraph = new Paragraph();
                // Values are matched to Format names by position, and any extra values or names
                // are ignored. Fields such as layer, name or margins are not read.
                for (var i = 0; i < format.Length && i < values.Length; i++)
                {
                    // Only the last field keeps its spaces, so leading spaces in the text survive.
                    var value = i == format.Length - 1 ? values[i] : values[i].Trim();
                    switch (format[i])
                    {
                        case "start": paragraph.StartTime = ParseTime(value); break;
                        case "end": paragraph.EndTime = ParseTime(value); break;
                        case "style": paragraph.Style = value; break;
                        case "effect": paragraph.Effect = value; break;
                        // Both \N and \n become the platform line break.
                        case "text": paragraph.Text = value.Replace("\\N", Environment.NewLine).Replace("\\n", Environment.NewLine); break;
                    }
                }

                // The paragraph is added even when start or end was missing.
                subtitle.Paragraphs.Add(paragraph);
            }
        }

        subtitle.Header = header.ToString();
    }

    /// <summary>h:mm:ss.cc</summary>
    private static TimeSpan ParseTime(string text)
    {
        // Needs exactly two fraction digits: "0:01:02.50" gives 1 minute 2.5 seconds. Any other
        // form gives zero.
        return TimeSpan.TryParseExact(text.Trim(), @"h\:mm\:ss\.ff", CultureInfo.InvariantCulture, out var time) ? time : TimeSpan.Zero;
    }

    private static SsaStyle ParseStyle(string[] values, string[] format, bool isSsa)
    {
        var style = new SsaStyle();
        // Each value is parsed with the field's current value as fallback, so bad or absent fields
        // keep SsaStyle's defaults.
        for (var i = 0; i < format.Length && i < values.Length; i++)
        {
            var value = values[i].Trim();
            switch (format[i])
            {
                case "name": style.Name = value; break;
                case "fontname": style.FontName = value; break;
                case "fontsize": style.FontSize = ParseDecimal(value, style.FontSize); break;
                case "primarycolour": style.Primary = GetSsaColor(value, style.Primary); break;
                case "secondarycolour": style.Secondary = GetSsaColor(value, style.Secondary); break;
                case "outlinecolour":
                // SSA's TertiaryColour and ASS's OutlineColour both set the outline colour.
                case "tertiarycolour": style.Outline = GetSsaColor(value, style.Outline); break;
                case "backcolour": style.Background = GetSsaColor(value, style.Background); break;
                // Any value other than "0" counts as true, for example "-1".
                case "bold": style.Bold = value != "0"; break;
                case "italic": style.Italic = value != "0"; break;
                case "underline": style.Underline = value != "0"; break;
                case "strikeout": style.Strikeout = value != "0"; break;
                case "scalex": style.ScaleX = ParseDecimal(value, style.ScaleX); break;
                case "scaley": style.ScaleY = ParseDecimal(value, style.ScaleY); break;
                case "spacing": style.Spacing = ParseDecimal(value, style.Spacing); break;
                case "angle": style.Angle = ParseDecimal(value, style.Angle); break;
                case "borderstyle": style.BorderStyle = value; break;
                case "outline": style.OutlineWidth = ParseDecimal(value, style.OutlineWidth); break;
                case "shadow": style.ShadowWidth = ParseDecimal(value, style.ShadowWidth); break;
                case "alignment": style.Alignment = isSsa ? FromSsaAlignment(value) : value; break;
                case "marginl": style.MarginLeft = ParseInt(value, style.MarginLeft); break;
                case "marginr": style.MarginRight = ParseInt(value, style.MarginRight); break;
                case "marginv": style.MarginVertical = ParseInt(value, style.MarginVertical); break;
            }
        }

        return style;
    }

    /// <summary>
    /// SSA numbers alignments 1-3 bottom, 9-11 middle and 5-7 top; ASS uses the numpad.
    /// </summary>
    private static string FromSsaAlignment(string value)
    {
        // Bottom alignments 1 to 3 are the same in both schemes and pass through. SSA 10 (middle
        // centre) becomes numpad 5.
        return value switch
        {
            "9" => "4",
            "10" => "5",
            "11" => "6",
            "5" => "7",
            "6" => "8",
            "7" => "9",
            _ => value,
        };
    }

    /// <summary>
    /// Reads &amp;HAABBGGRR (alpha 00 is opaque) or a decimal BGR number as SSA writes it.
    /// </summary>
    public static SKColor GetSsaColor(string text, SKColor defaultColor)
    {
        // A trailing & is dropped, so "&H00FFFFFF&" reads like "&H00FFFFFF".
        var s = text.Trim().TrimEnd('&');
        long number;
        if (s.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
        {
            if (!long.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number))
            {
                return defaultColor;
            }
        }
        else if (!long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
        {
            return defaultColor;
        }

        // Bytes come from the low end as red, green, blue, then inverted alpha. &H80FF8000 gives
        // red 0x00, green 0x80, blue 0xFF and alpha 255 - 0x80 = 127. A decimal 255 gives opaque
        // red.
        var r = (byte)(number & 0xFF);
        var g = (byte)((number >> 8) & 0xFF);
        var b = (byte)((number >> 16) & 0xFF);
        var a = (byte)(255 - ((number >> 24) & 0xFF));
        return new SKColor(r, g, b, a);
    }

    /// <summary>
    /// Invariant culture, so "1.5" parses the same in every locale.
    /// </summary>
    private static decimal ParseDecimal(string value, decimal defaultValue) =>
        decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : defaultValue;

    private static int ParseInt(string value, int defaultValue) =>
        int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
}
