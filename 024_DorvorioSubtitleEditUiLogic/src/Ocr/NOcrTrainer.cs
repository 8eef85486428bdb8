using SkiaSharp;
using System;

namespace Dorvorio.SubtitleEdit.UiLogic.Ocr;

/// <summary>
/// Renders text the way subtitle images show it, to train and check nOCR databases against.
/// </summary>
public static class NOcrTrainer
{
    /// <summary>
    /// White text on black in the given font; null when the text draws nothing.
    /// </summary>
    public static SKBitmap RenderCharacterImage(string text, string fontName, float fontSize, bool bold, bool italic)
    {
        var typeface = SKTypeface.FromFamilyName(fontName,
            bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
            SKFontStyleWidth.Normal,
            italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
        if (typeface == null)
        {
            return null;
        }

        using var font = new SKFont(typeface, fontSize);
        var width = (int)Math.Ceiling(font.MeasureText(text)) + (int)fontSize;
        var height = (int)Math.Ceiling(font.Spacing) + 10;
        if (width <= 0 || height <= 0)
        {
            return null;
        }

        var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Black);
            using var paint = new SKPaint { Color = SKColors.White, IsAntialias = true };
            canvas.DrawText(text, fontSize / 2, 5 - font.Metrics.Ascent, font, paint);
        }

        return bitmap;
    }
}
