using static DoviXML.Validation;

namespace DoviXML
{
    internal class Shot
    {
        /// <summary>
        /// Shared by every Shot in the process, so indices keep rising across files and are never
        /// reset; the counter is not thread-safe if shots are built concurrently.
        /// </summary>
        private static int iCount = 0;
        public Shot()
        {
            // The first Shot gets index 0, the next 1, and so on, in construction order.
            shotIndex = iCount;
            iCount++;
        }

        public int shotIndex { get; set; } //identifier for the Shot
        public bool error { get; set; } //Whether record or duration cannot be read
        public bool overlap { get; set; } //Whether this shot overlaps with a preceeding shot in XML
        public bool gap { get; set; } //Whether this shot has a gap on from a preceeding shot in XML
        public bool negative { get; set; } //Whether there are negative values for inTime or duration
        public bool zeroDuration { get; set; }  //Whether there is a zero duration
        public string uniqueID { get; set; } //shot/Location attribute (optional)
        public int recordIn { get; set; } //shot/RecordIn as integer in frames
        public int recordDuration { get; set; } //shot/Duration as integer in frames
        /// <summary>
        /// Applies only to this shot's own deltas, not to later shots.
        /// </summary>
        public int offset { get; set; } //How much the deltas are offset by for this shot's deltas only (used to set start of element in radar chart)
        public int l2Count { get; set; } //Level 2 count in this shot
        public int l8Count { get; set; } //Level 8 count in this shot
    }

    internal class Display //extended by TargetDisplay and MasterDisplay
    {
        public bool isCustom { get; set; } //Whether this is the custom <Display> element in XML or not
        public string colorModel { get; set; } //p3d65, bt2020, dcip3
        public int index { get; set; } //target_display_index
        public double minimum { get; set; } //Minimum luminance of display
        public double maximum { get; set; } //Maximum luminance of display
        public SignalRange signalRange { get; set; } //ComputerVideo or Custom
        public ColorSpace colorSpace { get; set; } //RGB or Custom

        
        public enum SignalRange
        {
            computer,
            custom
        }
        public enum ColorSpace
        {
            rgb,
            custom,
        }
    }

    internal class TargetDisplay : Display
    {
        public int targetPrimaryIndex { get; set; } //target_primary_index
        public string EOTF { get; set; } //Electro-optical transfer function

        /// <summary>
        /// Every value is stored as given; nothing is checked, so a minimum above the maximum is
        /// kept.
        /// </summary>
        public TargetDisplay(int iTargetIndex, string sColorModel, double dblMinimum, double dblMaximum, int iTargetPrimaryIndex, string sEOTF, SignalRange signalRange, ColorSpace colorSpace)
        {
            index = iTargetIndex;
            colorModel = sColorModel;
            minimum = dblMinimum;
            maximum = dblMaximum;
            targetPrimaryIndex = iTargetPrimaryIndex;
            EOTF = sEOTF;
            this.signalRange = signalRange;
            this.colorSpace = colorSpace;
        }
    }

    internal class MasterDisplay : Display //extends display
    {
        public string colorModelShortened
        {
            get;
            set;
        }

        /// <summary>
        /// Same as TargetDisplay but without a primary index or EOTF; the short colour name is
        /// worked out once here and is not updated if colorModel is later changed.
        /// </summary>
        public MasterDisplay(int iTargetIndex, string sColorModel, double dblMinimum, double dblMaximum, SignalRange signalRange, ColorSpace colorSpace)
        {
            index = iTargetIndex;
            colorModel = sColorModel;
            minimum = dblMinimum;
            maximum = dblMaximum;
            this.signalRange = signalRange;
            this.colorSpace = colorSpace;
            // Only p3d65 and bt2020 get a short label; any other model, such as dcip3, is shown as
            // given. A null model falls to the default branch and stays null.
            switch (sColorModel)
            {
                case "p3d65":
                    colorModelShortened = "P3";
                    break;
                case "bt2020":
                    colorModelShortened = "BT.2020";
                    break;
                default:
                    colorModelShortened = sColorModel;
                    break;
            }
        }

    }

    internal class TargetDisplayInfo
    {
        /// <summary>
        /// Null while the application type is not yet known.
        /// </summary>
        public eApplicationType? applicationType { get; set; }
        public double peakBrightness { get; set; }
    }
}
