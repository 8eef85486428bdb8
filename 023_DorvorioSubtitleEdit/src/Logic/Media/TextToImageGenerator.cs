/*
 * Renders subtitle-style text to a new Skia bitmap. The canvas size comes from the widest line,
 * the font's line spacing, the padding and an extra margin for glow, outline and shadow. Each line
 * is centred within that width and painted in layers: glow, shadow, outline, then the fill and an
 * optional underline. Each later layer covers the ones before it.
 */
using SkiaSharp;

namespace Dorvorio.SubtitleEdit.Logic.Media;

public static class TextToImageGenerator
{
    /// <summary>
    /// The text (lines split on line breaks) drawn on <paramref name="backgroundColor"/> with <paramref name="padding"/>
    /// around it: a blurred glow of <paramref name="glowSoftness"/>, an outline of <paramref name="outlineWidth"/>,
    /// a drop shadow moved <paramref name="shadowOffset"/> down and right, then the text, underlined if asked.
    /// </summary>
    public static SKBitmap GenerateImageWithPadding(
        string text,
        string fontName,
        float fontSize,
        bool bold,
        SKColor textColor,
        SKColor glowColor,
        SKColor outlineColor,
        SKColor backgroundColor,
        float glowSoftness,
        float outlineWidth,
        float shadowOffset,
        int padding,
        bool italic,
        bool underline)
    {
        var style = new SKFontStyle(bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
        // If no typeface comes back for the name, the default family with the same weight and
        // slant is used.
        using var typeface = SKTypeface.FromFamilyName(fontName, style) ?? SKTypeface.FromFamilyName(null, style);
        using var font = new SKFont(typeface, fontSize);
        // Null text is drawn as one empty line. Normalising CRLF first keeps a stray '\r' out of
        // the line text.
        var lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        var lineHeight = font.Spacing;
        // Split always yields at least one line, so Max has input. The floor of 1 keeps empty text
        // from giving a zero width.
        var textWidth = Math.Max(1f, lines.Max(l => font.MeasureText(l)));
        // This margin on every side keeps effects that reach past the glyphs inside the bitmap.
        // For example, outline 2, glow 3 and shadow 2 give ceil(2 + 6 + 2) = 10 pixels.
        var extra = (int)Math.Ceiling(outlineWidth + glowSoftness * 2 + Math.Abs(shadowOffset));
        var width = (int)Math.Ceiling(textWidth) + 2 * (padding + extra);
        var height = (int)Math.Ceiling(lineHeight * lines.Length) + 2 * (padding + extra);

        // The bitmap is returned undisposed, so the caller owns it and must dispose it.
        var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(backgroundColor);
        for (var i = 0; i < lines.Length; i++)
        {
            var x = padding + extra + (textWidth - font.MeasureText(lines[i])) / 2;
            // Skia's ascent is negative, so subtracting it puts the baseline one ascent below the
            // top of the line's slot.
            var y = padding + extra + i * lineHeight - font.Metrics.Ascent;
            if (glowSoftness > 0 && glowColor.Alpha > 0)
            {
                // The blur's sigma and the extra stroke both scale with glowSoftness, so a softer
                // glow also spreads wider.
                using var glow = new SKPaint { Color = glowColor, IsAntialias = true, Style = SKPaintStyle.StrokeAndFill, StrokeWidth = glowSoftness, MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, glowSoftness) };
                canvas.DrawText(lines[i], x, y, font, glow);
            }

            // The shadow reuses the outline colour and is drawn before the outline, so the outline
            // and fill cover its overlapping part.
            if (shadowOffset != 0 && outlineColor.Alpha > 0)
            {
                using var shadow = new SKPaint { Color = outlineColor, IsAntialias = true };
                canvas.DrawText(lines[i], x + shadowOffset, y + shadowOffset, font, shadow);
            }

            if (outlineWidth > 0 && outlineColor.Alpha > 0)
            {
                // A stroke is centred on the glyph edge, so doubling the width leaves outlineWidth
                // outside the glyph. The fill drawn next hides the inner half.
                using var outline = new SKPaint { Color = outlineColor, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = outlineWidth * 2, StrokeJoin = SKStrokeJoin.Round };
                canvas.DrawText(lines[i], x, y, font, outline);
            }

            using var fill = new SKPaint { Color = textColor, IsAntialias = true };
            canvas.DrawText(lines[i], x, y, font, fill);
            if (underline)
            {
                // Falls back to offsets derived from the font size when the font has no underline
                // metrics. At size 30 the line sits 3 px below the baseline and is 2 px thick. It
                // is drawn with the fill paint, in the text colour.
                var underlineY = y + (font.Metrics.UnderlinePosition ?? fontSize / 10);
                var thickness = font.Metrics.UnderlineThickness ?? fontSize / 15;
                canvas.DrawRect(x, underlineY, font.MeasureText(lines[i]), thickness, fill);
            }
        }

        return bitmap;
    }
}
