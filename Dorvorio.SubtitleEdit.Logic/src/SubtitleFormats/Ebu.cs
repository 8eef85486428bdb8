using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dorvorio.SubtitleEdit.Logic.SubtitleFormats
{
    /// <summary>
    /// EBU STL (Tech 3264): a 1024-byte GSI header, then 128-byte TTI blocks. Each TTI block holds
    /// its timecode in and out as four bytes (hours, minutes, seconds, frames) at offsets 5 and 9
    /// and 112 bytes of text at offset 16, where 0x8A breaks the line and 0x8F fills the unused
    /// rest. The frame rate comes from the header's disk format code ("STL25.01", "STL30.01").
    /// </summary>
    public class Ebu : SubtitleFormat
    {
        private const int GSIBlockSize = 1024;
        private const int TTIBlockSize = 128;

        public override string Name
        {
            get { return "EBU STL"; }
        }

        /// <summary>Reading needs the bytes, so the lines are not used: the file is read again.</summary>
        public override bool IsMine(List<string> lines, string fileName)
        {
            byte[] buffer = ReadFile(fileName);
            return buffer != null && buffer.Length >= GSIBlockSize + TTIBlockSize && DiskFormatFrameRate(buffer) > 0;
        }

        public override void LoadSubtitle(Subtitle subtitle, List<string> lines, string fileName)
        {
            byte[] buffer = ReadFile(fileName);
            if (buffer == null)
                return;
            double dblFrameRate = DiskFormatFrameRate(buffer);
            if (dblFrameRate <= 0)
                return;

            Encoding encoding = Encoding.GetEncoding("iso-8859-1");
            for (int offset = GSIBlockSize; offset + TTIBlockSize <= buffer.Length; offset += TTIBlockSize)
            {
                StringBuilder text = new StringBuilder();
                for (int i = offset + 16; i < offset + TTIBlockSize; i++)
                {
                    byte b = buffer[i];
                    if (b == 0x8F)
                        break;
                    if (b == 0x8A)
                        text.Append(Environment.NewLine);
                    else if (b >= 0x20 && b < 0x7F)
                        text.Append(encoding.GetString(buffer, i, 1));
                }

                Paragraph paragraph = new Paragraph();
                paragraph.StartTC = TimeCodeString(buffer, offset + 5);
                paragraph.EndTC = TimeCodeString(buffer, offset + 9);
                paragraph.StartTime = ToTime(buffer, offset + 5, dblFrameRate);
                paragraph.EndTime = ToTime(buffer, offset + 9, dblFrameRate);
                paragraph.Text = text.ToString().Trim();
                subtitle.Paragraphs.Add(paragraph);
            }
            subtitle.FrameRate = dblFrameRate;
        }

        private static byte[] ReadFile(string fileName)
        {
            try
            {
                return File.ReadAllBytes(fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>25 for "STL25.01", 30 for "STL30.01" at bytes 3 to 10; 0 for anything else.</summary>
        private static double DiskFormatFrameRate(byte[] buffer)
        {
            string sDiskFormat = Encoding.ASCII.GetString(buffer, 3, 8);
            if (sDiskFormat == "STL25.01")
                return 25;
            if (sDiskFormat == "STL30.01")
                return 30;
            return 0;
        }

        private static string TimeCodeString(byte[] buffer, int index)
        {
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", buffer[index], buffer[index + 1], buffer[index + 2], buffer[index + 3]);
        }

        private static TimeCode ToTime(byte[] buffer, int index, double dblFrameRate)
        {
            return new TimeCode(buffer[index], buffer[index + 1], buffer[index + 2], (int)Math.Round(buffer[index + 3] * 1000.0 / dblFrameRate));
        }
    }
}
