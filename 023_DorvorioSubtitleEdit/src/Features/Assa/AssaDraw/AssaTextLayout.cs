using SkiaSharp;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// Word-wraps a text box's text to its width and, when asked, shrinks the font until the lines fit its height.
/// </summary>
public static class AssaTextLayout
{
    /// <summary>Line height as a multiple of the font size.</summary>
    private const float LineSpacing = 1.2f;

    private const float MinimumFontSize = 4f;

    public sealed record Result(float FontSize, List<string> Lines);

    public static Result Layout(string text, string fontName, float fontSize, bool bold, float width, float height, bool shrinkToFit)
    {
        var typeface = SKTypeface.FromFamilyName(fontName, bold ? SKFontStyle.Bold : SKFontStyle.Normal) ?? SKTypeface.Default;
        var size = Math.Max(MinimumFontSize, fontSize);
        while (true)
        {
            using var font = new SKFont(typeface, size);
            var lines = Wrap(text ?? string.Empty, font, width);
            if (!shrinkToFit || size <= MinimumFontSize || lines.Count * size * LineSpacing <= height)
            {
                return new Result(size, lines);
            }

            size = Math.Max(MinimumFontSize, size - 1);
        }
    }

    /// <summary>Each paragraph gives at least one line; a word wider than the box gets a line of its own.</summary>
    private static List<string> Wrap(string text, SKFont font, float width)
    {
        var lines = new List<string>();
        foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
        {
            var line = string.Empty;
            foreach (var word in paragraph.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && font.MeasureText(candidate) > width)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                {
                    line = candidate;
                }
            }

            lines.Add(line);
        }

        return lines;
    }
}
