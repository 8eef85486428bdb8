// Stand-in for WriteableBitmapEx's BitmapFactory: New makes an empty (transparent) premultiplied
// 32-bit bitmap of the given size at 96 dpi, the format the library's own New uses.
namespace System.Windows.Media.Imaging
{
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            if (pixelWidth < 1) pixelWidth = 1;
            if (pixelHeight < 1) pixelHeight = 1;
            return new WriteableBitmap(pixelWidth, pixelHeight, 96.0, 96.0, PixelFormats.Pbgra32, null);
        }
    }
}
