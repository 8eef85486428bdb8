/*
 * Converts a text shape to and from a single ASSA event line. Format lays the shape's text out in
 * its box with AssaTextLayout, then writes three things: an override block with position, font,
 * rotation, colour and outline tags; a marker block that records the box and an optional fitted
 * size; and the escaped, wrapped text. TryParse recognizes a line by that marker and takes the box
 * from it, re-centering the box on any \pos. It reads the other properties from the tag blocks
 * joined together, and falls back to defaults when a tag is absent. Numbers use invariant culture
 * in both directions, and colours map between Avalonia ARGB and ASSA BGR hex with inverted alpha.
 */
using Avalonia.Media;
using SkiaSharp;
using System;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

public static class AssaDrawTextLine
{
    public const string StyleName = "AssaDrawText";

    /// <summary>
    /// Groups 1 to 4 are left, top, right and bottom, each possibly negative. The optional group 5
    /// is the fit size.
    /// </summary>
    private static readonly Regex MarkerRegex = new(@"\{assadraw-text box=(-?[\d.]+),(-?[\d.]+),(-?[\d.]+),(-?[\d.]+)(?: fit=([\d.]+))?\}", RegexOptions.Compiled);
    private static readonly Regex TagBlockRegex = new(@"\{[^}]*\}", RegexOptions.Compiled);
    private static readonly Regex PosRegex = new(@"\\pos\(\s*(-?[\d.]+)\s*,\s*(-?[\d.]+)\s*\)", RegexOptions.Compiled);
    private static readonly Regex FontNameRegex = new(@"\\fn([^\\}]+)", RegexOptions.Compiled);
    /// <summary>
    /// The optional z lets this match both \fr and \frz.
    /// </summary>
    private static readonly Regex RotationRegex = new(@"\\frz?(-?[\d.]+)", RegexOptions.Compiled);
    private static readonly Regex FontSizeRegex = new(@"\\fs([\d.]+)", RegexOptions.Compiled);
    /// <summary>
    /// Only digits may follow \b, so \bord and \blur never match here.
    /// </summary>
    private static readonly Regex BoldRegex = new(@"\\b(\d+)", RegexOptions.Compiled);
    /// <summary>
    /// The optional 1 accepts both \c and \1c, but not \3c, because the 3 is not allowed after the
    /// backslash.
    /// </summary>
    private static readonly Regex PrimaryColorRegex = new(@"\\1?c&H([0-9a-fA-F]+)&?", RegexOptions.Compiled);
    private static readonly Regex PrimaryAlphaRegex = new(@"\\1a&H([0-9a-fA-F]+)&?", RegexOptions.Compiled);
    private static readonly Regex OutlineWidthRegex = new(@"\\bord([\d.]+)", RegexOptions.Compiled);
    private static readonly Regex OutlineColorRegex = new(@"\\3c&H([0-9a-fA-F]+)&?", RegexOptions.Compiled);
    private static readonly Regex OutlineAlphaRegex = new(@"\\3a&H([0-9a-fA-F]+)&?", RegexOptions.Compiled);

    /// <summary>
    /// The defaults stand whenever a tag is absent. Color stays null when the line has no primary
    /// colour tag.
    /// </summary>
    public sealed class Parsed
    {
        public (float, float, float, float) Box { get; set; }
        public float Angle { get; set; }
        public bool Bold { get; set; }
        public bool ShrinkToFit { get; set; }
        public Color? Color { get; set; }
        public float OutlineWidth { get; set; }
        public string Text { get; set; } = string.Empty;
        public string FontName { get; set; } = "Arial";
        public float FontSize { get; set; } = 48f;
        public Color OutlineColor { get; set; } = Colors.Black;
    }

    public static bool IsTextLine(string text)
    {
        // Null or empty text returns false without running the regex.
        return !string.IsNullOrEmpty(text) && MarkerRegex.IsMatch(text);
    }

    /// <summary>
    /// Serialize a text shape as an ASSA event line: an \an5 \pos override block carrying
    /// the style, the box marker, then the text word-wrapped with \n and paragraphs split with \N.
    /// </summary>
    public static string Format(DrawShape shape)
    {
        var textBounds = shape.GetTextBounds();
        var boxLeft = textBounds.Item1;
        var boxTop = textBounds.Item2;
        var boxRight = textBounds.Item3;
        var boxBottom = textBounds.Item4;

        // Wrap and shrink within the unrotated frame, then apply the clockwise-positive
        // rotation for display/tags only.
        var angle = shape.GetTextFrame().Angle;
        // The \fs tag below uses the size this layout returns. The marker's fit value keeps the
        // shape's own FontSize, so shrinking does not compound when the line is read back.
        var wrapped = AssaTextLayout.Layout(shape.Text, shape.FontName, shape.FontSize, shape.FontBold, boxRight - boxLeft, boxBottom - boxTop, shape.ShrinkToFit);

        var sb = new StringBuilder();
        // \an5 anchors at the centre, so \pos is the box midpoint. For example, box 100,50,300,150
        // gives \pos(200,100).
        sb.Append(FormattableString.Invariant($"{{\\an5\\pos({Num((boxLeft + boxRight) / 2)},{Num((boxTop + boxBottom) / 2)})\\q2\\fn{shape.FontName}\\fs{Num(wrapped.FontSize)}"));
        // Angles smaller than 0.01 in magnitude are left out. The sign is flipped here, and
        // TryParse flips it back.
        if (Math.Abs(angle) >= 0.01f)
        {
            sb.Append(FormattableString.Invariant($"\\frz{Num(-angle)}"));
        }

        if (shape.FontBold)
        {
            sb.Append("\\b1");
        }

        sb.Append("\\c").Append(ToAssaColor(shape.TextColor));
        // The alpha tag is written only for translucent colours. ToAssaAlpha stores 255 minus A,
        // so A=255 would be &H00&.
        if (shape.TextColor.A < 255)
        {
            sb.Append("\\1a").Append(ToAssaAlpha(shape.TextColor));
        }

        // Shapes that are not text boxes always get \bord0 and no outline colour.
        AppendOutline(sb, shape.IsTextBox ? shape.OutlineWidth : 0, shape.OutlineColor);
        sb.Append("\\shad0}");

        // Remember the typed box (and fitted size) for round-trips.
        sb.Append(FormattableString.Invariant($"{{assadraw-text box={Num(boxLeft)},{Num(boxTop)},{Num(boxRight)},{Num(boxBottom)}"));
        if (shape.ShrinkToFit)
        {
            sb.Append(FormattableString.Invariant($" fit={Num(shape.FontSize)}"));
        }

        sb.Append('}');

        // Wrapped lines are handed out to paragraphs in order. Each paragraph takes at least one
        // line if any remain, then keeps taking lines until its word count is used up. For
        // example, "a b c" wrapped as "a b" and "c" takes 2 words, leaving 1, then takes "c",
        // leaving 0, and stops.
        var lines = shape.Text.Replace("\r\n", "\n").Split('\n');
        var produced = 0;
        for (var p = 0; p < lines.Length; p++)
        {
            if (p > 0)
            {
                // \N separates typed paragraphs and \n separates wrap breaks. TryParse turns \N
                // back into a newline and \n into a space, so wrap breaks do not come back as
                // typed text.
                sb.Append(@"\N");
            }

            var paragraphWords = lines[p].Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
            var first = true;
            while (produced < wrapped.Lines.Count && (first || paragraphWords > 0))
            {
                var part = wrapped.Lines[produced++];
                if (!first)
                {
                    sb.Append(@"\n");
                }

                sb.Append(Escape(part));
                paragraphWords -= part.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
                first = false;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// The width in the tag is clamped to at least 0. Colour and alpha tags are added only when the
    /// width is positive.
    /// </summary>
    public static void AppendOutline(StringBuilder sb, float width, Color color)
    {
        sb.Append(FormattableString.Invariant($"\\bord{Num(Math.Max(0, width))}"));
        if (width > 0)
        {
            sb.Append("\\3c").Append(ToAssaColor(color));
            if (color.A < 255)
            {
                sb.Append("\\3a").Append(ToAssaAlpha(color));
            }
        }
    }

    /// <summary>
    /// When no marker is found, this returns false and result is a default Parsed. Null text is
    /// treated as empty.
    /// </summary>
    public static bool TryParse(string text, out Parsed result)
    {
        result = new Parsed();
        var match = MarkerRegex.Match(text ?? string.Empty);
        if (!match.Success)
        {
            return false;
        }

        var box = (F(match.Groups[1].Value), F(match.Groups[2].Value), F(match.Groups[3].Value), F(match.Groups[4].Value));

        // Later regexes search only the joined override blocks, so tag-like text in the dialogue
        // is ignored.
        var tags = string.Concat(TagBlockRegex.Matches(text).Select(m => m.Value));

        // \pos gives the box anchor; the marker box is axis-aligned, so re-center on it.
        var posMatch = PosRegex.Match(tags);
        if (posMatch.Success)
        {
            // For example, marker 100,50,300,150 with \pos(250,100) gives a shift of 50,0, so the
            // box becomes 150,50,350,150.
            var shiftX = F(posMatch.Groups[1].Value) - (box.Item1 + box.Item3) / 2;
            var shiftY = F(posMatch.Groups[2].Value) - (box.Item2 + box.Item4) / 2;
            box = (box.Item1 + shiftX, box.Item2 + shiftY, box.Item3 + shiftX, box.Item4 + shiftY);
        }

        result.Box = box;

        var fontNameMatch = FontNameRegex.Match(tags);
        if (fontNameMatch.Success)
        {
            result.FontName = fontNameMatch.Groups[1].Value.Trim();
        }

        // The fit value wins over \fs because \fs holds the shrunken size and fit holds the size
        // the user chose.
        if (match.Groups[5].Success)
        {
            result.ShrinkToFit = true;
            result.FontSize = F(match.Groups[5].Value);
        }
        else
        {
            var fontSizeMatch = FontSizeRegex.Match(tags);
            if (fontSizeMatch.Success)
            {
                result.FontSize = F(fontSizeMatch.Groups[1].Value);
            }
        }

        var rotationMatch = RotationRegex.Match(tags);
        if (rotationMatch.Success)
        {
            // The sign is negated to undo the flip made in Format.
            result.Angle = -F(rotationMatch.Groups[1].Value);
        }

        var boldMatch = BoldRegex.Match(tags);
        // Only \b0 means not bold. Any other number, such as \b700, counts as bold.
        result.Bold = boldMatch.Success && boldMatch.Groups[1].Value != "0";

        var colorMatch = PrimaryColorRegex.Match(tags);
        if (colorMatch.Success)
        {
            var alphaMatch = PrimaryAlphaRegex.Match(tags);
            result.Color = FromAssaColor(colorMatch.Groups[1].Value, alphaMatch.Success ? alphaMatch.Groups[1].Value : null);
        }

        ParseOutline(tags, out var ow, out var oc);
        result.OutlineWidth = ow;
        result.OutlineColor = oc;

        // The text is what lies outside the tag blocks. \N becomes a newline, \n and \h become
        // spaces, and ⧵ turns back into the backslash that Escape replaced. Braces that Escape
        // changed to parentheses stay as parentheses.
        var rawText = TagBlockRegex.Replace(text, string.Empty);
        result.Text = rawText.Replace(@"\N", "\n").Replace(@"\n", " ").Replace(@"\h", " ").Replace('⧵', '\\');

        return true;
    }

    /// <summary>
    /// Without tags, width is 0 and colour is opaque black.
    /// </summary>
    public static void ParseOutline(string text, out float width, out Color color)
    {
        width = 0;
        color = Colors.Black;

        // \bord read only inside the tag blocks, so a user drawing text containing
        // a literal "\bord" escape sequence can't corrupt the outline parse.
        var tags = string.Concat(TagBlockRegex.Matches(text).Select(m => m.Value));

        var widthMatch = OutlineWidthRegex.Match(tags);
        if (widthMatch.Success)
        {
            width = F(widthMatch.Groups[1].Value);
        }

        var colorMatch = OutlineColorRegex.Match(tags);
        if (colorMatch.Success)
        {
            var alphaMatch = OutlineAlphaRegex.Match(tags);
            color = FromAssaColor(colorMatch.Groups[1].Value, alphaMatch.Success ? alphaMatch.Groups[1].Value : null);
        }
    }

    public static string ToAssaColor(Color color)
    {
        // ASSA orders channels as blue, green, red. For example, R=12, G=34, B=56 in hex produce
        // &H563412&.
        return FormattableString.Invariant($"&H{color.B:X2}{color.G:X2}{color.R:X2}&");
    }

    public static string ToAssaAlpha(Color color)
    {
        return FormattableString.Invariant($"&H{255 - color.A:X2}&");
    }

    private static Color FromAssaColor(string hex, string alphaHex)
    {
        // Unparsable hex becomes 0, which is black. A missing or unparsable alpha means fully
        // opaque, and a valid alpha is inverted from ASSA transparency.
        uint bgr = uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v) ? v : 0;
        var a = alphaHex != null && byte.TryParse(alphaHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var av) ? (byte)(255 - av) : (byte)255;
        return Color.FromArgb(a, (byte)(bgr & 0xff), (byte)((bgr >> 8) & 0xff), (byte)((bgr >> 16) & 0xff));
    }

    /// <summary>
    /// Each backslash becomes ⧵, which TryParse maps back. Braces become parentheses.
    /// </summary>
    private static string Escape(string text)
    {
        // Override-block braces and backslash escapes would reinterpret the text.
        return text.Replace('{', '(').Replace('}', ')').Replace(@"\", "⧵");
    }

    /// <summary>
    /// Up to two decimals with trailing zeros dropped: 3.456 gives "3.46" and 2.0 gives "2".
    /// </summary>
    private static string Num(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// Unparsable input yields 0 rather than throwing.
    /// </summary>
    private static float F(string value) => float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;

}
