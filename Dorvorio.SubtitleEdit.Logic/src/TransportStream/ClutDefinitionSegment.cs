using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dorvorio.SubtitleEdit.Logic.TransportStream
{
    /// <summary>
    /// A colour look-up table (EN 300 743, 7.2.4): entries given as Y, Cr, Cb and transparency,
    /// each marked for use by 2-bit, 4-bit and/or 8-bit pixel codes. Entries the segment does
    /// not give take the standard's default tables.
    /// </summary>
    public class ClutDefinitionSegment
    {
        private readonly Dictionary<int, Color> m_2BitEntries = new Dictionary<int, Color>();
        private readonly Dictionary<int, Color> m_4BitEntries = new Dictionary<int, Color>();
        private readonly Dictionary<int, Color> m_8BitEntries = new Dictionary<int, Color>();

        public ClutDefinitionSegment(byte[] buffer, int index, int length)
        {
            // CLUT id and version (2 bytes) come before the entries.
            int i = index + 2;
            while (i + 2 <= index + length)
            {
                int entryId = buffer[i];
                int flags = buffer[i + 1];
                int y, cr, cb, t;
                if ((flags & 0x01) != 0)
                {
                    // Full range: one byte each.
                    y = buffer[i + 2];
                    cr = buffer[i + 3];
                    cb = buffer[i + 4];
                    t = buffer[i + 5];
                    i += 6;
                }
                else
                {
                    // Reduced range: Y 6 bits, Cr 4, Cb 4, T 2, scaled up to 8 bits.
                    int value = (buffer[i + 2] << 8) | buffer[i + 3];
                    y = (value >> 10) << 2;
                    cr = ((value >> 6) & 0x0F) << 4;
                    cb = ((value >> 2) & 0x0F) << 4;
                    t = (value & 0x03) * 85;
                    i += 4;
                }

                Color color = YCrCbToColor(y, cr, cb, t);
                if ((flags & 0x80) != 0)
                    m_2BitEntries[entryId] = color;
                if ((flags & 0x40) != 0)
                    m_4BitEntries[entryId] = color;
                if ((flags & 0x20) != 0)
                    m_8BitEntries[entryId] = color;
            }
        }

        /// <summary>Y of 0 means fully transparent; T is transparency, 0 opaque.</summary>
        private static Color YCrCbToColor(int y, int cr, int cb, int t)
        {
            if (y == 0)
                return Color.Transparent;
            double r = y + 1.402 * (cr - 128);
            double g = y - 0.34414 * (cb - 128) - 0.71414 * (cr - 128);
            double b = y + 1.772 * (cb - 128);
            return Color.FromArgb(255 - t, Clamp(r), Clamp(g), Clamp(b));
        }

        private static int Clamp(double value)
        {
            return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
        }

        /// <summary>The colour of a pixel code of the given depth (2, 4 or 8 bits).</summary>
        public Color GetColor(int bitDepth, int code)
        {
            Dictionary<int, Color> entries = bitDepth == 2 ? m_2BitEntries : bitDepth == 4 ? m_4BitEntries : m_8BitEntries;
            Color color;
            if (entries.TryGetValue(code, out color))
                return color;
            return DefaultColor(bitDepth, code);
        }

        /// <summary>
        /// The standard's default tables: 2-bit is transparent, white, black, grey; 4-bit and
        /// 8-bit codes are transparent at 0 and otherwise full or half intensity red, green and
        /// blue from the low three bits (half intensity when bit 3 is set).
        /// </summary>
        public static Color DefaultColor(int bitDepth, int code)
        {
            if (code == 0)
                return Color.Transparent;
            if (bitDepth == 2)
                return code == 1 ? Color.White : code == 2 ? Color.Black : Color.Gray;
            int level = (code & 0x08) != 0 ? 127 : 255;
            return Color.FromArgb(255, (code & 1) != 0 ? level : 0, (code & 2) != 0 ? level : 0, (code & 4) != 0 ? level : 0);
        }
    }
}
