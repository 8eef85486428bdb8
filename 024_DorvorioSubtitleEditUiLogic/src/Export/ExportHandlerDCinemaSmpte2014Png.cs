/*
 * Writes a subtitle reel as SMPTE 428-7 2014 timed-text XML plus one PNG per line into a folder.
 * Export calls PrepareOutput first, which sets the _folder that SaveImage and SaveXml both write
 * into, so those two hooks only work after it. For each line a fresh GUID both names the PNG file
 * and becomes the urn:uuid text of that line's Image element, which is what ties the XML to its
 * images. The XML is built in memory, its declared encoding is patched, and it is written once
 * after all images. Subclasses can override the three virtual hooks to send the output somewhere
 * else.
 */
using Dorvorio.SubtitleEdit.Core.Common;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Dorvorio.SubtitleEdit.UiLogic.Export
{
    /// <summary>
    /// DCinema SMPTE 2014 (ST 428-7) timed text with one PNG image per subtitle, written to a folder.
    /// </summary>
    public class ExportHandlerDCinemaSmpte2014Png
    {
        /// <summary>
        /// Every element the writer emits is put in this namespace.
        /// </summary>
        private const string Namespace = "http://www.smpte-ra.org/schemas/428-7/2014/DCST";

        /// <summary>
        /// Set by PrepareOutput; until then it is empty, so the save hooks would combine their file
        /// names with an empty folder.
        /// </summary>
        private string _folder = string.Empty;

        /// <summary>File extension.</summary>
        public virtual string Extension => ".xml";

        /// <summary>If the output name field should be used.</summary>
        public virtual bool UseFileName => false;

        /// <summary>Title of export.</summary>
        public virtual string Title => string.Format("Export to {0}", "DCinema SMPTE 2014 (PNG)");

        /// <summary>Edit rate of the reel.</summary>
        public double FrameRate { get; set; } = 24;

        public string ContentTitle { get; set; } = string.Empty;

        public int ReelNumber { get; set; } = 1;

        /// <summary>
        /// Draws each line, hands its PNG to <see cref="SaveImage"/> and the reel's XML to <see cref="SaveXml"/>.
        /// </summary>
        public void Export(string fileOrFolderName, IReadOnlyList<ImageParameter> lines)
        {
            PrepareOutput(fileOrFolderName);
            // One whole-number rate drives EditRate, TimeCodeRate and the frame counts, e.g.
            // 23.976 becomes 24 and 29.97 becomes 30.
            var timeCodeRate = (int)Math.Round(FrameRate, MidpointRounding.AwayFromZero);
            var sb = new StringBuilder();
            // Writing to a StringBuilder makes the writer declare utf-16 whatever Encoding says,
            // which is why the declaration is rewritten before saving.
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("SubtitleReel", Namespace);
                writer.WriteElementString("Id", Namespace, "urn:uuid:" + Guid.NewGuid());
                writer.WriteElementString("ContentTitleText", Namespace, ContentTitle);
                // UTC time with the milliseconds and the offset written as fixed zeros, e.g.
                // 2000-01-02T03:04:05.000-00:00.
                writer.WriteElementString("IssueDate", Namespace, DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000-00:00", CultureInfo.InvariantCulture));
                writer.WriteElementString("ReelNumber", Namespace, ReelNumber.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("EditRate", Namespace, timeCodeRate.ToString(CultureInfo.InvariantCulture) + " 1");
                writer.WriteElementString("TimeCodeRate", Namespace, timeCodeRate.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("StartTime", Namespace, "00:00:00:00");
                writer.WriteStartElement("SubtitleList", Namespace);
                for (var i = 0; i < lines.Count; i++)
                {
                    var ip = lines[i];
                    // A new id per line, so every PNG gets its own file name and the Image element
                    // below refers to exactly that file.
                    var uuid = Guid.NewGuid().ToString();
                    SaveImage(uuid, MakePng(ip));

                    writer.WriteStartElement("Subtitle", Namespace);
                    // Spot numbers are 1-based in list order.
                    writer.WriteAttributeString("SpotNumber", (i + 1).ToString(CultureInfo.InvariantCulture));
                    // At rate 24, a start of 1.5 s becomes 36 frames and so 00:00:01:12.
                    writer.WriteAttributeString("TimeIn", ToTimeCode(ip.StartTime, timeCodeRate));
                    writer.WriteAttributeString("TimeOut", ToTimeCode(ip.EndTime, timeCodeRate));
                    writer.WriteAttributeString("FadeUpTime", "00:00:00:00");
                    writer.WriteAttributeString("FadeDownTime", "00:00:00:00");
                    writer.WriteStartElement("Image", Namespace);
                    var (halign, valign) = GetAlign(ip.Alignment);
                    writer.WriteAttributeString("Halign", halign);
                    // Centred images get position 0; otherwise the margin is a percentage of the
                    // screen, e.g. 10 px on 1920 gives 0.5208, rounded to 0.5.
                    writer.WriteAttributeString("Hposition", (halign == "center" ? 0 : ToPercent(ip.LeftRightMargin, ip.ScreenWidth)).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Valign", valign);
                    writer.WriteAttributeString("Vposition", (valign == "center" ? 0 : ToPercent(ip.BottomTopMargin, ip.ScreenHeight)).ToString(CultureInfo.InvariantCulture));
                    writer.WriteString("urn:uuid:" + uuid);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            // Makes the declaration match the UTF-8 bytes that SaveXml writes.
            SaveXml(sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"UTF-8\""));
        }

        /// <summary>
        /// The argument is always used as a folder; CreateDirectory leaves an existing folder as it
        /// is.
        /// </summary>
        protected virtual void PrepareOutput(string fileOrFolderName)
        {
            _folder = fileOrFolderName;
            Directory.CreateDirectory(_folder);
        }

        protected virtual void SaveImage(string uuid, byte[] png)
        {
            File.WriteAllBytes(Path.Combine(_folder, uuid + ".png"), png);
        }

        protected virtual void SaveXml(string xml)
        {
            // The XML is always named subtitles plus Extension and is written as UTF-8 without a
            // byte order mark.
            File.WriteAllText(Path.Combine(_folder, "subtitles" + Extension), xml, new UTF8Encoding(false));
        }

        /// <summary>HH:MM:SS:FF at the whole time code rate.</summary>
        public static string ToTimeCode(TimeSpan time, int timeCodeRate)
        {
            // Frames are rounded half away from zero. At rate 25, 3725.5 s gives 93137.5, which
            // rounds to 93138 frames; 3725 whole seconds then give 01:02:05, and 93138 % 25 = 13
            // frames, so the result is 01:02:05:13.
            var frames = (long)Math.Round(time.TotalSeconds * timeCodeRate, MidpointRounding.AwayFromZero);
            var seconds = frames / timeCodeRate;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}", seconds / 3600, seconds / 60 % 60, seconds % 60, frames % timeCodeRate);
        }

        /// <summary>
        /// BottomCenter, the ImageParameter default, maps to ("center", "bottom"); any value not
        /// listed falls to centre horizontally and bottom vertically.
        /// </summary>
        private static (string Halign, string Valign) GetAlign(ExportAlignment alignment)
        {
            var halign = alignment switch
            {
                ExportAlignment.TopLeft or ExportAlignment.MiddleLeft or ExportAlignment.BottomLeft => "left",
                ExportAlignment.TopRight or ExportAlignment.MiddleRight or ExportAlignment.BottomRight => "right",
                _ => "center",
            };
            var valign = alignment switch
            {
                ExportAlignment.TopLeft or ExportAlignment.TopCenter or ExportAlignment.TopRight => "top",
                ExportAlignment.MiddleLeft or ExportAlignment.MiddleCenter or ExportAlignment.MiddleRight => "center",
                _ => "bottom",
            };
            return (halign, valign);
        }

        /// <summary>
        /// A size of zero or less returns 0 instead of dividing by it; the result is kept to one
        /// decimal.
        /// </summary>
        private static double ToPercent(int margin, int size) => size > 0 ? Math.Round(margin * 100.0 / size, 1) : 0;

        /// <summary>
        /// The line's text drawn in its font, colours and outline on a transparent image as large as the text.
        /// </summary>
        private static byte[] MakePng(ImageParameter ip)
        {
            // Markup is stripped and a null text counts as empty, so only plain lines are drawn.
            var text = HtmlUtil.RemoveHtmlTags(ip.Text ?? string.Empty, true);
            var lines = text.SplitToLines();
            // Bold and italic choose the weight and slant; when no typeface comes back, the
            // default one is used.
            var typeface = SKTypeface.FromFamilyName(ip.FontName,
                ip.IsBold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
                SKFontStyleWidth.Normal,
                ip.IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright) ?? SKTypeface.Default;
            using var font = new SKFont(typeface, ip.FontSize);
            // A negative outline width is clamped to 0, which also turns off the stroke pass
            // below.
            var outline = (float)Math.Max(0, ip.OutlineWidth);
            var lineHeight = font.Spacing;
            // Starting at 1 keeps the bitmap width above zero even when every line measures 0.
            var width = 1f;
            foreach (var line in lines)
            {
                width = Math.Max(width, font.MeasureText(line));
            }

            // The margin leaves room for the outline plus 2 px, e.g. an outline of 2 gives 4 px on
            // each side.
            var margin = (int)Math.Ceiling(outline) + 2;
            var bitmapWidth = (int)Math.Ceiling(width) + 2 * margin;
            // Height is line spacing times line count plus both margins, e.g. spacing 55 and two
            // lines give 110 + 8 = 118 px.
            var bitmapHeight = (int)Math.Ceiling(lineHeight * lines.Count) + 2 * margin;
            using var bitmap = new SKBitmap(bitmapWidth, bitmapHeight);
            using (var canvas = new SKCanvas(bitmap))
            {
                // A background colour fills the whole bitmap for any box type other than None.
                canvas.Clear(ip.BoxType == ExportBoxType.None ? SKColors.Transparent : ip.BackgroundColor);
                using var fill = new SKPaint { Color = ip.FontColor, IsAntialias = true };
                // A stroke is centred on the glyph edge, so doubling the width leaves OutlineWidth
                // pixels visible outside the letters.
                using var stroke = new SKPaint { Color = ip.OutlineColor, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = outline * 2 };
                for (var i = 0; i < lines.Count; i++)
                {
                    var lineWidth = font.MeasureText(lines[i]);
                    // Each line is centred within the widest line.
                    var x = margin + (width - lineWidth) / 2f;
                    // Skia reports Ascent as a negative number, so subtracting it moves the
                    // baseline down until the top of the line sits at the margin.
                    var y = margin + i * lineHeight - font.Metrics.Ascent;
                    // The stroke is drawn first so that the fill painted over it covers the inner
                    // half of the outline.
                    if (outline > 0)
                    {
                        canvas.DrawText(lines[i], x, y, font, stroke);
                    }

                    canvas.DrawText(lines[i], x, y, font, fill);
                }
            }

            using var image = SKImage.FromBitmap(bitmap);
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }
    }
}
