/*
 * Converts images between GDI+ bitmaps, WPF bitmap sources and encoded bytes, with PNG as the
 * common bridge: ConvertToBitmapImage and CanvasToBitmap both encode to PNG bytes and decode them
 * on the other side. The decoding methods copy their data out of the stream before it is disposed,
 * so their results hold no file or byte array open. Methods share no state, and every Bitmap
 * returned is new and left for the caller to dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVELIO.Util
{
    /// <summary>
    /// Conversions between GDI+ bitmaps, WPF image sources and encoded bytes (BMP, PNG, ICO),
    /// used for thumbnails and screen grabs.
    /// </summary>
    public class ImageHelper
    {
        public enum PictureFormatType
        {
            UNKNOWN,
            BMP,
            PNG,
            JPG,
            GIF,
            ICO,
            TIFF,
        }

        /// <summary>The format named by the first bytes of the data.</summary>
        public static PictureFormatType PictureFormatFromByteArray(byte[] data)
        {
            // Data shorter than four bytes is UNKNOWN even when a two-byte signature would match;
            // otherwise the formats are tried in this order and the first hit wins.
            if (data == null || data.Length < 4)
                return PictureFormatType.UNKNOWN;
            if (data[0] == 0x42 && data[1] == 0x4D)
                return PictureFormatType.BMP;
            if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
                return PictureFormatType.PNG;
            if (data[0] == 0xFF && data[1] == 0xD8)
                return PictureFormatType.JPG;
            if (data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46)
                return PictureFormatType.GIF;
            if (data[0] == 0x00 && data[1] == 0x00 && data[2] == 0x01 && data[3] == 0x00)
                return PictureFormatType.ICO;
            if ((data[0] == 0x49 && data[1] == 0x49) || (data[0] == 0x4D && data[1] == 0x4D))
                return PictureFormatType.TIFF;
            return PictureFormatType.UNKNOWN;
        }

        /// <summary>A frozen BitmapImage decoded from encoded bytes; null for null or empty data.</summary>
        public static BitmapImage GetBitmapFromByteArray(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            var image = new BitmapImage();
            using (var ms = new MemoryStream(data))
            {
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the MemoryStream can be disposed
                // right after; without it, decoding would be deferred to a closed stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
            }
            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            image.Freeze();
            return image;
        }

        public static BitmapImage GetImageFromFilePath(string sFilePath)
        {
            // The whole file is read into memory first, so the file is closed before decoding
            // starts.
            return GetBitmapFromByteArray(File.ReadAllBytes(sFilePath));
        }

        /// <summary>A bitmap that owns its pixels (the bytes are not kept open).</summary>
        public static Bitmap ConvertByteArrayToBitmap(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            using (var image = System.Drawing.Image.FromStream(ms))
            {
                // GDI+ needs the stream alive for as long as an image made by FromStream lives;
                // copying into a new Bitmap lets both the stream and the decoded image be
                // disposed.
                return new Bitmap(image);
            }
        }

        /// <summary>Reads an image file without keeping the file locked.</summary>
        public static Bitmap ReadBMPFileIntoBitmap(string sFilename)
        {
            return ConvertByteArrayToBitmap(File.ReadAllBytes(sFilename));
        }

        public static byte[] ConvertBMPToPNG(System.Drawing.Image image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public static byte[] ConvertBMPToPNG(byte[] bmpData)
        {
            using (var bitmap = ConvertByteArrayToBitmap(bmpData))
            {
                return ConvertBMPToPNG(bitmap);
            }
        }

        public static byte[] ConvertBmpToPngByteArray(string sBmpFilename)
        {
            using (var bitmap = ReadBMPFileIntoBitmap(sBmpFilename))
            {
                return ConvertBMPToPNG(bitmap);
            }
        }

        public static byte[] ConvertIconToPNG(Icon icon)
        {
            if (icon == null)
                return null;
            // ToBitmap gives a separate bitmap, disposed here once it is encoded; the icon stays
            // the caller's.
            using (var bitmap = icon.ToBitmap())
            {
                return ConvertBMPToPNG(bitmap);
            }
        }

        public static byte[] ConvertIconToPNG(byte[] iconData)
        {
            using (var ms = new MemoryStream(iconData))
            using (var icon = new Icon(ms))
            {
                return ConvertIconToPNG(icon);
            }
        }

        /// <summary>The icon the shell shows for the file; null when there is none.</summary>
        public static Icon GetFileIcon(string sFilePath)
        {
            return Icon.ExtractAssociatedIcon(sFilePath);
        }

        /// <summary>The image drawn into a new bitmap of the given size (high-quality scaling).</summary>
        public static Bitmap ResizeImage(System.Drawing.Image image, System.Drawing.Size size)
        {
            // The image is stretched to exactly the given size, so its aspect ratio is not kept;
            // e.g. 200x100 drawn into 50x50 scales the width by 0.25 and the height by 0.5.
            var result = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return result;
        }

        public static Bitmap CropBitmap(Bitmap bitmap, int x, int y, int width, int height)
        {
            // Width and height are clipped at the right and bottom edges: on a 100x80 bitmap, x=60
            // with width=50 gives a crop 40 pixels wide.
            var rect = new Rectangle(x, y, Math.Min(width, bitmap.Width - x), Math.Min(height, bitmap.Height - y));
            return bitmap.Clone(rect, bitmap.PixelFormat);
        }

        public static BitmapImage ConvertToBitmapImage(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            // Round-trips through PNG bytes, so the result is independent of the bitmap, which the
            // caller may then dispose.
            return GetBitmapFromByteArray(ConvertBMPToPNG(bitmap));
        }

        /// <summary>The image source encoded with the encoder given (PNG, BMP ...).</summary>
        public static byte[] ConvertImageSourceToBytes(BitmapEncoder encoder, ImageSource imageSource)
        {
            var bitmapSource = imageSource as BitmapSource;
            if (bitmapSource == null)
                return null;
            // The frame goes into the caller's encoder, so the encoder passed in decides the
            // output format.
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Renders the canvas at its own size (laid out first when it is not in a window).</summary>
        public static RenderTargetBitmap CanvasToRenderBitmap(Canvas canvas)
        {
            // An unset Width is NaN, and NaN > 0 is false, so the laid-out ActualWidth is used
            // instead; the same holds for Height.
            double width = canvas.Width > 0 ? canvas.Width : canvas.ActualWidth;
            double height = canvas.Height > 0 ? canvas.Height : canvas.ActualHeight;
            canvas.Measure(new System.Windows.Size(width, height));
            canvas.Arrange(new Rect(0, 0, width, height));
            // Measure, Arrange and UpdateLayout give the canvas a layout even when it has never
            // been shown, before it is rendered.
            canvas.UpdateLayout();

            // At 96 dpi one device-independent unit is one pixel, and Ceiling rounds fractional
            // sizes up, e.g. a width of 100.4 becomes 101 pixels.
            var rtb = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(canvas);
            return rtb;
        }

        public static Bitmap CanvasToBitmap(Canvas canvas)
        {
            // Goes from rendered visual to PNG bytes to a GDI+ Bitmap, so the result keeps no tie
            // to WPF.
            return ConvertByteArrayToBitmap(ConvertImageSourceToBytes(new PngBitmapEncoder(), CanvasToRenderBitmap(canvas)));
        }
    }
}
