using System.Drawing;

namespace Dorvorio.SubtitleEdit.Logic
{
    /// <summary>
    /// The members Iris's readers and AST writer add to a styled piece of subtitle text
    /// (the rest is in 023_DorvorioSubtitleEdit/src/Logic/PositionAndStyle.cs).
    /// </summary>
    public partial class PositionAndStyle
    {
        /// <summary>Units of PositioningMeasurementUnit, as written to AST "PositionUnits=".</summary>
        public enum POSITION_UNIT
        {
            Percent = 0,
            POSITION_UNIT_PERCENTAGE = Percent,
            Pixel = 1,
            Point = 2,
            /// <summary>Rows and columns of a caption grid (608 captions use it).</summary>
            Cell = 3,
            Character = 4,
        }

        /// <summary>"Pop On", "Roll Up" or "Paint On" for captions.</summary>
        public string DisplayFormat { get; set; }
        public bool RolledUp { get; set; }

        /// <summary>A Subtitle.SUBTITLE_TYPE value; Text unless the entry is an image.</summary>
        public int SubtitleType { get; set; } = (int)Subtitle.SUBTITLE_TYPE.Text;
        /// <summary>Image scale in percent.</summary>
        public int BitmapScaleX { get; set; } = 100;
        public int BitmapScaleY { get; set; } = 100;

        /// <summary>0 horizontal, 1 rotated 90 degrees counter-clockwise, 2 by 180, 3 by 90 clockwise.</summary>
        public int Orientation { get; set; }
        public double Z { get; set; }
        public bool DisplayInGrid { get; set; }

        /// <summary>The position the source gave, kept when X and Y are adjusted; -1 when not given.</summary>
        public int OriginalX { get; set; } = -1;
        public int OriginalY { get; set; } = -1;

        /// <summary>Set on an entry whose text was merged into the one before, so it is left out.</summary>
        public bool Exclude { get; set; }

        public string font_file { get; set; }
        public int? font_height { get; set; }
        public int? font_width { get; set; }

        public Color? region_background_colour { get; set; }
        /// <summary>True when the background colour belongs to the text style rather than the region.</summary>
        public bool style_background_colour { get; set; }

        public Color? TextOutlineColor { get; set; }
        public int TextOutlineWidth { get; set; }
        public int TextOutlineUnitsOfMeasurement { get; set; }
        public int TextShadow { get; set; }
    }

    /// <summary>Writing directions of PositionAndStyle.TextDirection beyond 0 (left to right) and 1 (right to left).</summary>
    public enum eTextDirection
    {
        vertical_lr_tb = 2,
    }
}
