using SkiaSharp;
using System;

namespace Dorvorio.SubtitleEdit.Core.Common;

/// <summary>
/// A bitmap as RGBA bytes (four per pixel, alpha at offset 3) for OCR work.
/// </summary>
public class DorvorioBitmap2
{
    private byte[] _bytes;

    public int Width { get; private set; }
    public int Height { get; private set; }

    public DorvorioBitmap2(int width, int height)
    {
        Width = width;
        Height = height;
        _bytes = new byte[width * height * 4];
    }

    public DorvorioBitmap2(SKBitmap bitmap)
    {
        Width = bitmap.Width;
        Height = bitmap.Height;
        _bytes = new byte[Width * Height * 4];
        for (var y = 0; y < Height; y++)
        {
            for (var x = 0; x < Width; x++)
            {
                SetPixel(x, y, bitmap.GetPixel(x, y));
            }
        }
    }

    public byte[] GetPixelData() => _bytes;

    public SKColor GetPixel(int x, int y)
    {
        var i = (x + y * Width) * 4;
        return new SKColor(_bytes[i], _bytes[i + 1], _bytes[i + 2], _bytes[i + 3]);
    }

    public void SetPixel(int x, int y, SKColor color)
    {
        var i = (x + y * Width) * 4;
        _bytes[i] = color.Red;
        _bytes[i + 1] = color.Green;
        _bytes[i + 2] = color.Blue;
        _bytes[i + 3] = color.Alpha;
    }

    /// <summary>
    /// Pixels whose brightness (mean of red, green and blue, times alpha) reaches <paramref name="luminanceThreshold"/>
    /// become opaque white, the rest transparent.
    /// </summary>
    public void MakeTwoColor(int luminanceThreshold)
    {
        for (var i = 0; i < _bytes.Length; i += 4)
        {
            var brightness = (_bytes[i] + _bytes[i + 1] + _bytes[i + 2]) / 3 * _bytes[i + 3] / 255;
            var value = brightness >= luminanceThreshold ? (byte)255 : (byte)0;
            _bytes[i] = value;
            _bytes[i + 1] = value;
            _bytes[i + 2] = value;
            _bytes[i + 3] = value;
        }
    }

    /// <summary>
    /// Removes the rows at the top that are all <paramref name="transparentColor"/>, keeping <paramref name="minimumTopRows"/> of them.
    /// </summary>
    /// <returns>The number of rows removed.</returns>
    public int CropTop(int minimumTopRows, SKColor transparentColor)
    {
        var emptyRows = 0;
        while (emptyRows < Height && IsRowColor(emptyRows, transparentColor))
        {
            emptyRows++;
        }

        var crop = Math.Max(0, emptyRows - minimumTopRows);
        if (crop == 0 || crop >= Height)
        {
            return 0;
        }

        var bytes = new byte[Width * (Height - crop) * 4];
        Buffer.BlockCopy(_bytes, crop * Width * 4, bytes, 0, bytes.Length);
        _bytes = bytes;
        Height -= crop;
        return crop;
    }

    private bool IsRowColor(int y, SKColor color)
    {
        for (var x = 0; x < Width; x++)
        {
            if (GetPixel(x, y) != color)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>A copy of the given rectangle.</summary>
    public DorvorioBitmap2 CopyRectangle(int left, int top, int width, int height)
    {
        var result = new DorvorioBitmap2(width, height);
        for (var y = 0; y < height; y++)
        {
            Buffer.BlockCopy(_bytes, ((top + y) * Width + left) * 4, result._bytes, y * width * 4, width * 4);
        }

        return result;
    }
}
