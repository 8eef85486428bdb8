/*
 * Converts between colours and hex strings. The parser accepts #RGB, #RRGGBB or #RRGGBBAA with an
 * optional leading # and surrounding spaces, and turns every other input into transparent. The
 * writer formats R, G, B and optionally A as two uppercase hex digits each.
 */
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Logic;

public static class ColorExtensions
{
    /// <summary>
    /// Reads #RGB, #RRGGBB or #RRGGBBAA (alpha last); anything else gives transparent.
    /// </summary>
    public static Color FromHexToColor(this string hex)
    {
        var s = (hex ?? string.Empty).Trim().TrimStart('#');
        if (s.Length == 3)
        {
            // Doubles each digit: "#abc" becomes "aabbcc".
            s = string.Concat(s.Select(c => new string(c, 2)));
        }

        // A null input, an input of any other length such as 5 digits, or a non-hex digit all end
        // here.
        if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
        {
            return Colors.Transparent;
        }

        if (s.Length == 6)
        {
            return Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        // Alpha is the lowest byte: "11223344" gives R 0x11, G 0x22, B 0x33 and A 0x44.
        return Color.FromArgb((byte)value, (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8));
    }

    /// <summary>The colour as #RRGGBB, or #RRGGBBAA with <paramref name="includeAlpha"/>.</summary>
    public static string FromColorToHex(this Color color, bool includeAlpha = false)
    {
        var hex = $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        // Alpha goes last, matching what FromHexToColor reads back.
        return includeAlpha ? hex + color.A.ToString("X2", CultureInfo.InvariantCulture) : hex;
    }
}
