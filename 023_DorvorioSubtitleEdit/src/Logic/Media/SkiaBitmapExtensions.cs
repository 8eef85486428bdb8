/*
 * Turns a Skia bitmap into an Avalonia bitmap. It encodes the pixels to PNG in memory and has
 * Avalonia decode that stream.
 */
using SkiaSharp;

namespace Dorvorio.SubtitleEdit.Logic.Media;

public static class SkiaBitmapExtensions
{
    /// <summary>The bitmap as an Avalonia bitmap (through PNG).</summary>
    public static Avalonia.Media.Imaging.Bitmap ToAvaloniaBitmap(this SKBitmap bitmap)
    {
        using var image = SKImage.FromBitmap(bitmap);
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        using var stream = new MemoryStream(data.ToArray());
        return new Avalonia.Media.Imaging.Bitmap(stream);
    }
}
