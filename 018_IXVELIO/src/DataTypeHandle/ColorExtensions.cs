/*
 * Converts WPF colors to and from packed uint values in RGB, BGR and ARGB byte layouts. It also
 * compares colors by channel, blends two colors linearly, and turns a color into a System.Drawing
 * color or an HTML hex string.
 */
using System;
using System.Drawing;
using System.Windows.Media;

using SM = System.Windows.Media;
using DC = System.Drawing.Color;


namespace IXVELIO.DataTypeHandle
{
    public static class ColorExtensions
    {
        public static uint ToRGBUint(this SM::Color color)
        {
            // The channels are packed into the low 24 bits, for example R=0x12, G=0x34, B=0x56
            // gives 0x123456. Alpha is dropped.
            return (uint)(color.R << 16 | color.G << 8 | color.B);
        }

        public static uint ToBGRUint(this SM::Color color)
        {
            // Red goes to the lowest byte, so pure red (R=255) packs as 0x0000FF; BGRToColor
            // reverses this.
            return (uint)(color.B << 16 | color.G << 8 | color.R);
        }

        public static uint ToARGBUint(this SM::Color color)
        {
            // When A is 128 or more the shifted int is negative, but the uint cast keeps the same
            // bit pattern, for example 0xFF000000 for opaque black.
            return (uint)(color.A << 24 | color.R << 16 | color.G << 8 | color.B);
        }

        public static SM::Color RGBToColor(this uint rgb)
        {
            // Each byte cast keeps only the lowest 8 bits of the shifted value, so any bits above
            // bit 23 are ignored and FromRgb gives full alpha.
            byte r = (byte)(rgb >> 16);
            byte g = (byte)(rgb >> 8);
            byte b = (byte)(rgb >> 0);

            return SM::Color.FromRgb(r, g, b);
        }

        public static SM::Color BGRToColor(this uint rgb)
        {
            byte r = (byte)(rgb >> 16);
            byte g = (byte)(rgb >> 8);
            byte b = (byte)(rgb >> 0);

            // The high byte becomes blue and the low byte red, so 0x0000FF yields red, matching
            // ToBGRUint.
            return SM::Color.FromRgb(b, g, r);
        }


        public static SM::Color ARGBToColor(this uint rgba)
        {
            byte a = (byte)(rgba >> 24);
            byte r = (byte)(rgba >> 16);
            byte g = (byte)(rgba >> 8);
            byte b = (byte)(rgba >> 0);

            return SM::Color.FromArgb(a, r, g, b);
        }


        /// <summary>
        /// Two colors are equal exactly when all four channels match; the byte order inside the
        /// packed int does not affect the comparison.
        /// </summary>
        public static bool EqualsARGB(this SM::Color self, SM::Color color) => self.ToArgb() == color.ToArgb();

        public static int ToArgb(this SM::Color self)
        {
            var bytes = new[] { self.A, self.R, self.G, self.B };
            // BitConverter uses the machine's byte order, so on little-endian systems A ends up in
            // the lowest byte of the int.
            return BitConverter.ToInt32(bytes, 0);
        }

        public static float Lerp(this float start, float end, float amount)
        {
            float difference = end - start;
            float adjusted = difference * amount;
            return start + adjusted;
        }

        /// <summary>
        /// Interpolates only R, G and B and keeps the start color's alpha. For example, black to
        /// white at amount 0.5 gives 127.5 per channel, which the byte cast truncates to 127.
        /// </summary>
        public static SM::Color Lerp(this SM::Color colour, SM::Color to, float amount)
        {
            // start colours as lerp-able floats
            float sr = colour.R, sg = colour.G, sb = colour.B;

            // end colours as lerp-able floats
            float er = to.R, eg = to.G, eb = to.B;

            // lerp the colours to get the difference
            byte r = (byte)Lerp(sr, er, amount),
                 g = (byte)Lerp(sg, eg, amount),
                 b = (byte)Lerp(sb, eb, amount);

            // return the new colour
            return SM::Color.FromArgb(colour.A, r, g, b);
        }

        public static DC ToDrawingColor(this SM::Color color)
        {
            return DC.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static string ToHex(this SM::Color color)
        {
            // Colors built by FromArgb are not named, so ColorTranslator gives a "#RRGGBB" string
            // and the alpha channel is lost.
            return System.Drawing.ColorTranslator.ToHtml(color.ToDrawingColor());
        }
    }
}
