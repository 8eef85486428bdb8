using System.Collections.Generic;
using System.Drawing;

namespace Dorvorio.SubtitleEdit.Logic.TransportStream
{
    /// <summary>
    /// An object's pixels (EN 300 743, 7.2.5), coded as run-length pixel code strings for the
    /// top field and then the bottom field. BufferIndex is where the segment's data starts, for
    /// DecodeImage; Image holds the result, the top field on even rows and the bottom on odd rows.
    /// </summary>
    public class ObjectDataSegment
    {
        public int ObjectCodingMethod { get; set; }
        public int BufferIndex { get; set; }
        public Bitmap Image { get; set; }

        public ObjectDataSegment(byte[] buffer, int index, int length)
        {
            BufferIndex = index;
            ObjectCodingMethod = (buffer[index + 2] >> 2) & 0x03;
        }

        /// <summary>
        /// Decodes the pixel data of the segment starting at index with the colours of clut (the
        /// default tables when it is null). Objects coded as characters give no image.
        /// </summary>
        public void DecodeImage(byte[] buffer, int index, ClutDefinitionSegment clut)
        {
            if (ObjectCodingMethod != 0)
                return;

            int topLength = (buffer[index + 3] << 8) | buffer[index + 4];
            int bottomLength = (buffer[index + 5] << 8) | buffer[index + 6];
            int topStart = index + 7;
            List<List<Color>> top = DecodeField(buffer, topStart, topLength, clut);
            // A bottom field of length 0 repeats the top field.
            List<List<Color>> bottom = bottomLength == 0 ? top : DecodeField(buffer, topStart + topLength, bottomLength, clut);

            int width = 1;
            foreach (List<Color> line in top)
                width = System.Math.Max(width, line.Count);
            foreach (List<Color> line in bottom)
                width = System.Math.Max(width, line.Count);
            int height = System.Math.Max(1, System.Math.Max(top.Count, bottom.Count) * 2);

            Bitmap image = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(image))
                g.Clear(Color.Transparent);
            Draw(image, top, 0);
            Draw(image, bottom, 1);
            Image = image;
        }

        private static void Draw(Bitmap image, List<List<Color>> lines, int firstRow)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                int y = firstRow + i * 2;
                if (y >= image.Height)
                    break;
                for (int x = 0; x < lines[i].Count; x++)
                    image.SetPixel(x, y, lines[i][x]);
            }
        }

        private static List<List<Color>> DecodeField(byte[] buffer, int start, int length, ClutDefinitionSegment clut)
        {
            List<List<Color>> lines = new List<List<Color>>();
            List<Color> line = new List<Color>();

            int end = start + length;
            int i = start;
            while (i < end && i < buffer.Length)
            {
                int dataType = buffer[i++];
                switch (dataType)
                {
                    case 0x10:
                        i = DecodeString(buffer, i, 2, line, clut);
                        break;
                    case 0x11:
                        i = DecodeString(buffer, i, 4, line, clut);
                        break;
                    case 0x12:
                        i = DecodeString(buffer, i, 8, line, clut);
                        break;
                    // Map tables (2 to 4, 2 to 8, 4 to 8 bits) are skipped: each code takes the
                    // colour of its own depth's table.
                    case 0x20:
                        i += 2;
                        break;
                    case 0x21:
                        i += 4;
                        break;
                    case 0x22:
                        i += 16;
                        break;
                    case 0xF0:
                        lines.Add(line);
                        line = new List<Color>();
                        break;
                    default:
                        // An unknown data type ends the field: its length cannot be known.
                        i = end;
                        break;
                }
            }
            if (line.Count > 0)
                lines.Add(line);
            return lines;
        }

        /// <summary>Reads one pixel code string of the given depth from index; returns the byte after it.</summary>
        private static int DecodeString(byte[] buffer, int index, int depth, List<Color> line, ClutDefinitionSegment clut)
        {
            BitReader bits = new BitReader(buffer, index);
            for (;;)
            {
                int run, code;
                if (!NextRun(bits, depth, out run, out code))
                    break;
                Color color = clut != null ? clut.GetColor(depth, code) : ClutDefinitionSegment.DefaultColor(depth, code);
                for (int k = 0; k < run; k++)
                    line.Add(color);
            }
            return bits.NextByteIndex;
        }

        /// <summary>One run of the string: false at its end-of-string code.</summary>
        private static bool NextRun(BitReader bits, int depth, out int run, out int code)
        {
            run = 1;
            code = bits.Read(depth);
            if (code != 0)
                return true;

            if (depth == 2)
            {
                if (bits.Read(1) == 1)
                {
                    run = 3 + bits.Read(3);
                    code = bits.Read(2);
                    return true;
                }
                if (bits.Read(1) == 1)
                    return true;                       // one pixel of code 0
                switch (bits.Read(2))
                {
                    case 0: return false;              // end of string
                    case 1: run = 2; return true;      // two pixels of code 0
                    case 2: run = 12 + bits.Read(4); code = bits.Read(2); return true;
                    default: run = 29 + bits.Read(8); code = bits.Read(2); return true;
                }
            }

            if (depth == 4)
            {
                if (bits.Read(1) == 0)
                {
                    int value = bits.Read(3);
                    if (value == 0)
                        return false;                  // end of string
                    run = value + 2;                   // 3 to 9 pixels of code 0
                    return true;
                }
                if (bits.Read(1) == 0)
                {
                    run = 4 + bits.Read(2);
                    code = bits.Read(4);
                    return true;
                }
                switch (bits.Read(2))
                {
                    case 0: return true;               // one pixel of code 0
                    case 1: run = 2; return true;      // two pixels of code 0
                    case 2: run = 9 + bits.Read(4); code = bits.Read(4); return true;
                    default: run = 25 + bits.Read(8); code = bits.Read(4); return true;
                }
            }

            // 8-bit
            if (bits.Read(1) == 0)
            {
                run = bits.Read(7);
                return run != 0;                       // 0 ends the string, else pixels of code 0
            }
            run = bits.Read(7);
            code = bits.Read(8);
            return true;
        }

        private class BitReader
        {
            private readonly byte[] m_buffer;
            private int m_iBit;

            public BitReader(byte[] buffer, int index)
            {
                m_buffer = buffer;
                m_iBit = index * 8;
            }

            public int Read(int count)
            {
                int value = 0;
                for (int k = 0; k < count; k++, m_iBit++)
                {
                    int b = m_iBit / 8 < m_buffer.Length ? m_buffer[m_iBit / 8] : 0;
                    value = (value << 1) | ((b >> (7 - m_iBit % 8)) & 1);
                }
                return value;
            }

            /// <summary>Strings end on a byte boundary: the index of the byte after the last bit read.</summary>
            public int NextByteIndex
            {
                get { return (m_iBit + 7) / 8; }
            }
        }
    }
}
