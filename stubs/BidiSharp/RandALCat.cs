// Stand-in for BidiSharp's RandALCat: tells whether a character has bidirectional category R or
// AL (RFC 3454, table D.1), i.e. is written right to left.
namespace BidiSharp
{
    public static class RandALCat
    {
        /// <summary>
        /// Hebrew, Arabic, Syriac, Thaana, NKo, Samaritan and Mandaic letters and the Hebrew and
        /// Arabic presentation forms.
        /// </summary>
        public static bool isRandALCat(char c)
        {
            return (c >= 0x05BE && c <= 0x08FF && !char.IsDigit(c) && char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                || (c >= 0xFB1D && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFC);
        }
    }
}
