using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dorvorio.SubtitleEdit.Core.Common;

/// <summary>
/// An nOCR database: characters described by lines that must hit ink (foreground) or miss it (background).
/// </summary>
public class NOcrDb
{
    public List<NOcrChar> OcrCharacters { get; } = new List<NOcrChar>();
}

public class NOcrChar
{
    public string Text { get; set; } = string.Empty;
    public int Width { get; set; }
    public int Height { get; set; }
    public List<NOcrLine> LinesForeground { get; } = new List<NOcrLine>();
    public List<NOcrLine> LinesBackground { get; } = new List<NOcrLine>();

    /// <summary>Height as a percentage of width, e.g. 200 for a glyph twice as high as wide.</summary>
    public double HeightToWidthPercent => Width == 0 ? 0 : Height * 100.0 / Width;
}

/// <summary>
/// A line between two points of a character of <see cref="NOcrChar.Width"/> x <see cref="NOcrChar.Height"/> pixels.
/// </summary>
public class NOcrLine
{
    public Point Start { get; set; }
    public Point End { get; set; }

    public NOcrLine()
    {
    }

    public NOcrLine(Point start, Point end)
    {
        Start = start;
        End = end;
    }

    /// <summary>
    /// The pixels the line passes through once the character is scaled to <paramref name="width"/> x <paramref name="height"/>.
    /// </summary>
    public IEnumerable<Point> ScaledWalkPoints(NOcrChar nOcrChar, int width, int height)
    {
        var xFactor = nOcrChar.Width > 0 ? (double)width / nOcrChar.Width : 1.0;
        var yFactor = nOcrChar.Height > 0 ? (double)height / nOcrChar.Height : 1.0;
        var x0 = (int)Math.Round(Start.X * xFactor);
        var y0 = (int)Math.Round(Start.Y * yFactor);
        var x1 = (int)Math.Round(End.X * xFactor);
        var y1 = (int)Math.Round(End.Y * yFactor);
        var steps = Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0));
        if (steps == 0)
        {
            yield return new Point(x0, y0);
            yield break;
        }

        for (var i = 0; i <= steps; i++)
        {
            yield return new Point(
                x0 + (int)Math.Round((x1 - x0) * (double)i / steps),
                y0 + (int)Math.Round((y1 - y0) * (double)i / steps));
        }
    }
}
