using System;
using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Core.Common;

/// <summary>
/// A letter found by <see cref="DorvorioBitmapImageSplitter2"/>, or a space (no bitmap) between letters.
/// </summary>
public class ImageSplitterItem2
{
    public int X { get; }
    public int Y { get; }
    public DorvorioBitmap2 DorvorioBitmap { get; }
    public string SpecialCharacter { get; }

    public ImageSplitterItem2(int x, int y, DorvorioBitmap2 bitmap)
    {
        X = x;
        Y = y;
        DorvorioBitmap = bitmap;
    }

    public ImageSplitterItem2(string specialCharacter)
    {
        SpecialCharacter = specialCharacter;
    }
}

public static class DorvorioBitmapImageSplitter2
{
    /// <summary>
    /// Splits an image of text (ink is any pixel that is not fully transparent) into lines at empty rows and each line
    /// into letters at empty columns. A gap of <paramref name="xOrMorePixelsMakesSpace"/> columns or more between two
    /// letters gives a space item, a new line gives a "\n" item. A line band lower than <paramref name="minLineHeight"/>
    /// is joined to the next one, so the dots of "i" or ":" stay with their line.
    /// </summary>
    public static List<ImageSplitterItem2> SplitBitmapToLettersNew(DorvorioBitmap2 bitmap, int xOrMorePixelsMakesSpace, bool rightToLeft, bool topToBottom, int minLineHeight)
    {
        var data = bitmap.GetPixelData();
        bool IsInk(int x, int y) => data[(x + y * bitmap.Width) * 4 + 3] > 0;

        // line bands at empty rows
        var bands = new List<(int Top, int Bottom)>();
        var top = -1;
        for (var y = 0; y <= bitmap.Height; y++)
        {
            var hasInk = false;
            for (var x = 0; y < bitmap.Height && x < bitmap.Width && !hasInk; x++)
            {
                hasInk = IsInk(x, y);
            }

            if (hasInk && top < 0)
            {
                top = y;
            }
            else if (!hasInk && top >= 0)
            {
                bands.Add((top, y - 1));
                top = -1;
            }
        }

        var lines = new List<(int Top, int Bottom)>();
        for (var i = 0; i < bands.Count; i++)
        {
            var band = bands[i];
            while (band.Bottom - band.Top + 1 < minLineHeight && i + 1 < bands.Count)
            {
                i++;
                band = (band.Top, bands[i].Bottom);
            }

            lines.Add(band);
        }

        var result = new List<ImageSplitterItem2>();
        foreach (var line in lines)
        {
            if (result.Count > 0)
            {
                result.Add(new ImageSplitterItem2("\n"));
            }

            var letters = new List<ImageSplitterItem2>();
            var start = -1;
            var lastEnd = -1;
            for (var x = 0; x <= bitmap.Width; x++)
            {
                var hasInk = false;
                for (var y = line.Top; x < bitmap.Width && y <= line.Bottom && !hasInk; y++)
                {
                    hasInk = IsInk(x, y);
                }

                if (hasInk && start < 0)
                {
                    if (lastEnd >= 0 && x - lastEnd - 1 >= xOrMorePixelsMakesSpace)
                    {
                        letters.Add(new ImageSplitterItem2(" "));
                    }

                    start = x;
                }
                else if (!hasInk && start >= 0)
                {
                    letters.Add(MakeLetter(bitmap, start, x - 1, line.Top, line.Bottom, IsInk));
                    lastEnd = x - 1;
                    start = -1;
                }
            }

            if (rightToLeft)
            {
                letters.Reverse();
            }

            result.AddRange(letters);
        }

        return result;
    }

    /// <summary>The letter's columns cropped to the rows that hold its ink.</summary>
    private static ImageSplitterItem2 MakeLetter(DorvorioBitmap2 bitmap, int left, int right, int top, int bottom, Func<int, int, bool> isInk)
    {
        var inkTop = bottom;
        var inkBottom = top;
        for (var y = top; y <= bottom; y++)
        {
            for (var x = left; x <= right; x++)
            {
                if (isInk(x, y))
                {
                    inkTop = Math.Min(inkTop, y);
                    inkBottom = Math.Max(inkBottom, y);
                }
            }
        }

        return new ImageSplitterItem2(left, inkTop, bitmap.CopyRectangle(left, inkTop, right - left + 1, inkBottom - inkTop + 1));
    }
}
