using SkiaSharp;

namespace Dorvorio.SubtitleEdit.Logic.Media;

public static class FontHelper
{
    /// <summary>
    /// The installed font family SkiaSharp draws for a font name as ASSA/libass names it: the name itself when
    /// installed, else the family Skia's font manager matches for it.
    /// </summary>
    public static string GetSkiaFontNameFromLibAssaFontName(string fontName)
    {
        if (string.IsNullOrEmpty(fontName))
        {
            return SKTypeface.Default.FamilyName;
        }

        if (SKFontManager.Default.FontFamilies.Contains(fontName, StringComparer.OrdinalIgnoreCase))
        {
            return fontName;
        }

        using var typeface = SKFontManager.Default.MatchFamily(fontName);
        return typeface?.FamilyName ?? SKTypeface.Default.FamilyName;
    }
}
