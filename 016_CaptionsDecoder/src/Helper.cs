namespace Captions_Decoder
{
    /// <summary>
    /// Bit helpers the caption parsers share. Bits are numbered from the least significant bit
    /// of a byte (7 is the top bit); in a byte array they are counted from the top bit of the
    /// first byte.
    /// </summary>
    public static class Helper
    {
        public static bool IsBitSet(this byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        /// <summary>
        /// The bits from startBit to endBit (both included) as one number, the first bit highest.
        /// </summary>
        public static int GetBitsFromByteArray(byte[] buffer, int startBit, int endBit)
        {
            int value = 0;
            for (int i = startBit; i <= endBit; i++)
            {
                value = (value << 1) | ((buffer[i / 8] >> (7 - i % 8)) & 1);
            }
            return value;
        }

        public static byte ReverseBits(byte b)
        {
            int result = 0;
            for (int i = 0; i < 8; i++)
            {
                result = (result << 1) | ((b >> i) & 1);
            }
            return (byte)result;
        }

        /// <summary>
        /// The 33-bit PTS of five bytes ('xxxx' marker bits dropped) in 90 kHz ticks.
        /// </summary>
        public static ulong DecodePresentationTimeStamp(byte[] buffer, int index)
        {
            ulong pts = (ulong)(buffer[index] & 0x0E) << 29;
            pts += (ulong)buffer[index + 1] << 22;
            pts += (ulong)(buffer[index + 2] & 0xFE) << 14;
            pts += (ulong)buffer[index + 3] << 7;
            pts += (ulong)(buffer[index + 4] >> 1);
            return pts;
        }
    }

    public partial class CaptionsDecoders
    {
        /// <summary>cc_type of a CEA-708 block: 2 carries caption data, 3 starts a packet with its header.</summary>
        public enum CCBlockType
        {
            CCTypeApp = 2,
            DTVCCBlockDataPacket = 3
        }

        /// <summary>Justify codes of ASTSubtitleProperty: 0 centre, 1 left, 2 right.</summary>
        public enum CCJustify
        {
            CENTERED = 0,
            LEFT_JUSTIFY = 1,
            RIGHT_JUSTIFY = 2
        }

        /// <summary>VerticalAlign codes of ASTSubtitleProperty: 0 none (centre), 1 top, 2 bottom.</summary>
        public enum VERTICALALIGN
        {
            NONE = 0,
            TOP = 1,
            BOTTOM = 2
        }
    }
}
