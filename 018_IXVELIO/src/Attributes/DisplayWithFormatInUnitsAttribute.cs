/*
 * Attribute holding a composite format string and two unit flags: the file-size flag defaults to
 * on and the bit-rate flag to off.
 */
namespace IXVELIO.Attributes
{
    public class DisplayWithFormatInUnitsAttribute : System.Attribute
    {
        public string displayFormat { get; set; }
        public bool forFileSizeUnit { get; set; }
        public bool forBitRate { get; set; }
        public DisplayWithFormatInUnitsAttribute(string inDisplayFormat = null, bool inForFileSizeUnit = true, bool inForBitRate = false)
        {
            if (inDisplayFormat == null)
            {
                // Only null brings in this default, and an empty string is kept as given. Slot 1
                // sits right before bps, so 1.5 with "M" gives "1.50 Mbps".
                inDisplayFormat = "{0:0.00} {1}bps";
            }

            displayFormat = inDisplayFormat;

            forFileSizeUnit = inForFileSizeUnit;
            forBitRate = inForBitRate;
        }
    }
}
