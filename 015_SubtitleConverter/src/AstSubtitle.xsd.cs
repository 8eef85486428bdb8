/*
 * Holds subtitle data in memory: ASTSubtitleProperty describes one caption cue with its timing,
 * text, font, colour, position and display flags, and ASTSubtitle carries document-wide settings
 * plus an ordered list of those cues in properties. Both are plain mutable holders with no
 * validation, and nullable members stay null until something assigns them. A new cue can be built
 * from an earlier one either with CopySubtitleProperty, which carries every member across, or with
 * the copy constructor, which carries most members but starts with no end time. Two nested enums
 * name the 608 caption modes and the caption channel or service a cue belongs to.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

namespace SubtitleConverter {
    /// <remarks/>
    public class ASTSubtitleProperty {
        /// <summary>
        /// Nullable identifier that both constructors leave null, so a cue only gets an ID from
        /// CopySubtitleProperty or an explicit assignment.
        /// </summary>
        public int? ID { get; set; }

        public const string RollUpString = "Roll Up";
        public const string PopOnString = "Pop On";
        public const string PaintOnString = "Paint On";
        /// <summary>
        /// NONE through Text take the values 0 to 4, and each alias below reuses one of those
        /// values, so a CaptioningMode608 field holds the same number whichever name set it.
        /// </summary>
        public enum CaptioningMode608
        {
            NONE,
            ROLL,
            POP_ON,
            PAINT_ON,
            /// <summary>608 text mode: its lines are not written out as captions.</summary>
            Text,
            // The decoders in 016 name the same modes so: each alias is the mode above.
            Unknown = NONE,
            /// <summary>
            /// Because an alias shares its value with another member, Enum.ToString or Enum.GetName
            /// may return either name for that value, and a switch cannot have case labels for both
            /// ROLL and ROLL_UP, since their constants are equal.
            /// </summary>
            ROLL_UP = ROLL,
            VerticalScrollUp = ROLL,
            POPON = POP_ON,
            pop = POP_ON,
            PaintOn = PAINT_ON,
        }
        /// <summary>
        /// No constructor assigns this, so a fresh cue has NONE, the enum's zero value.
        /// </summary>
        public CaptioningMode608 DisplayFormat { get; set; }
        public bool Discard { get; set; }

        /// <summary>
        /// Begin and end times are kept as strings exactly as given; nothing in this class parses,
        /// checks or orders them.
        /// </summary>
        public string BeginTime { get; set; }

        public string EndTime { get; set; }

        /// <remarks/>
        public string font_family {
            get;
            set;
        }

        public string font_file {
            get;
            set;
        }

        /// <summary>
        /// Nullable System.Drawing.FontStyle flags, null in a fresh cue; the Bold, Italics and
        /// Underlined booleans below are separate members, and nothing here keeps them in step with
        /// it.
        /// </summary>
        public System.Nullable<System.Drawing.FontStyle> Style {
            get;
            set;
        }

        public System.Nullable<int> font_size {
            get;
            set;
        }

        public System.Nullable<int> font_height {
            get;
            set;
        }

        /// <remarks/>
        public System.Nullable<int> font_width {
            get;
            set;
        }

        /// <remarks/>
        public System.Nullable<int> fontUnitOfMeasurement {
            get;
            set;
        }

        /// <remarks/>
        public System.Nullable<System.Drawing.Color> ForeColor {
            get;
            set;
        }

        /// <remarks/>
        public System.Nullable<System.Drawing.Color> background_colour {
            get;
            set;
        }

        /// <summary>
        /// Stays null in a fresh cue, unlike background_colour, which the parameterless constructor
        /// sets to black.
        /// </summary>
        public System.Nullable<System.Drawing.Color> region_background_colour {
            get;
            set;
        }

        public string Text {
            get;
            set;
        }

        public string Error {
            get;
            set;
        }

        /// <remarks/>
        public int X {
            // X, Y, XExtent and YExtent all start at -1 rather than 0 in a cue made by the
            // parameterless constructor.
            get;
            set;
        }

        /// <remarks/>
        public int Y {
            get;
            set;
        }

        /// <remarks/>
        public int XExtent {
            get;
            set;
        }

        /// <remarks/>
        public int YExtent {
            get;
            set;
        }

        /// <remarks/>
        public int PositioningMeasurementUnit {
            get;
            set;
        }

        /// <remarks/>
        /// Image of horizontal justification for a line of subtitles
        /// 0 = left justified
        /// 1 = right justified
        /// 2 = centered
        public System.Nullable<int> Justify {
            get;
            set;
        }

        /// <remarks/>
        public System.Nullable<int> VerticalAlign {
            get;
            set;
        }

        // DFXP with EBU style extension
        // Writing Direction
        // 0 = left to right
        // 1 = right to left
        public System.Nullable<int> TextDirection {
            get;
            set;
        }

        /// <remarks/>
        public string Language {
            get;
            set;
        }

        /// <remarks/>
        /// 0 = Horizontal
        /// 1 = counter clockwise rotation by 90 degs
        /// 2 = 180 degs rotation
        /// 3 = clockwise rotation by 90 degs
        public int Orientation {
            get;
            set;
        }


        /// <remarks/>
        public bool Rollup {
            // A separate boolean from DisplayFormat; setting one does not change the other.
            get;
            set;
        }

        /// <remarks/>
        public bool Italics {
            get;
            set;
        }

        /// <remarks/>
        public bool Bold {
            get;
            set;
        }

        /// <remarks/>
        public bool Underlined {
            get;
            set;
        }

        /// <remarks/>
        public bool InComplete {
            get;
            set;
        }

        public bool LastRollUpInWindow {
            get;
            set;
        }

        /// <remarks/>
        public SubtitleType Format {
            // No constructor assigns this, so a fresh cue reports CC1, the zero value of
            // SubtitleType.
            get;
            set;
        }

        /// <remarks/>
        public bool RolledUp {
            get;
            set;
        }

        /// <summary>
        /// Returns a new cue with every member of previousProperty assigned, including ID,
        /// InComplete, RolledUp, region_background_colour and EndTime, which the copy constructor
        /// resets or leaves at default. The object initializer runs the parameterless constructor
        /// first, so its defaults are all overwritten. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static ASTSubtitleProperty CopySubtitleProperty(ASTSubtitleProperty previousProperty)
        {
            return new ASTSubtitleProperty{
                DisplayFormat = previousProperty.DisplayFormat,
                Discard = previousProperty.Discard,
                BeginTime = previousProperty.BeginTime,
                EndTime = previousProperty.EndTime,
                font_family = previousProperty.font_family,
                font_file = previousProperty.font_file,
                Style = previousProperty.Style,
                font_size = previousProperty.font_size,
                font_height = previousProperty.font_height,
                font_width = previousProperty.font_width,
                fontUnitOfMeasurement = previousProperty.fontUnitOfMeasurement,
                ForeColor = previousProperty.ForeColor,
                background_colour = previousProperty.background_colour,
                region_background_colour = previousProperty.region_background_colour,
                Text = previousProperty.Text,
                Error = previousProperty.Error,
                X = previousProperty.X,
                Y = previousProperty.Y,
                XExtent = previousProperty.XExtent,
                YExtent = previousProperty.YExtent,
                PositioningMeasurementUnit = previousProperty.PositioningMeasurementUnit,
                Justify = previousProperty.Justify,
                VerticalAlign = previousProperty.VerticalAlign,
                TextDirection = previousProperty.TextDirection,
                Language = previousProperty.Language,
                Orientation = previousProperty.Orientation,
                Rollup = previousProperty.Rollup,
                Italics = previousProperty.Italics,
                Bold = previousProperty.Bold,
                Underlined = previousProperty.Underlined,
                InComplete = previousProperty.InComplete,
                LastRollUpInWindow = previousProperty.LastRollUpInWindow,
                Format = previousProperty.Format,
                RolledUp = previousProperty.RolledUp,
                ID = previousProperty.ID,
            };
        }
        /// <summary>
        /// Starts a cue that inherits most settings of previousProperty but has EndTime null. It
        /// does not chain to the parameterless constructor, so members it skips, such as ID,
        /// InComplete, RolledUp and region_background_colour, keep the CLR default of null or false
        /// instead of being copied. previousProperty must not be null.
        /// </summary>
        public ASTSubtitleProperty(ASTSubtitleProperty previousProperty) {
            BeginTime = previousProperty.BeginTime;
            EndTime = null;
            Text = previousProperty.Text;
            Error = previousProperty.Error;
            font_family = previousProperty.font_family;
            font_file = previousProperty.font_file;
            font_size = previousProperty.font_size;
            font_height = previousProperty.font_height;
            font_width = previousProperty.font_width;
            fontUnitOfMeasurement = previousProperty.fontUnitOfMeasurement;
            ForeColor = previousProperty.ForeColor;
            background_colour = previousProperty.background_colour;
            Style = previousProperty.Style;
            X = previousProperty.X;
            Y = previousProperty.Y;
            XExtent = previousProperty.XExtent;
            YExtent = previousProperty.YExtent;
            PositioningMeasurementUnit = previousProperty.PositioningMeasurementUnit;
            Justify = previousProperty.Justify;
            VerticalAlign = previousProperty.VerticalAlign;
            TextDirection = previousProperty.TextDirection;
            Language = previousProperty.Language;
            Orientation = previousProperty.Orientation;
            Rollup = previousProperty.Rollup;
            Italics = previousProperty.Italics;
            Underlined = previousProperty.Underlined;
            Discard = previousProperty.Discard;
            DisplayFormat = previousProperty.DisplayFormat;
            LastRollUpInWindow = previousProperty.LastRollUpInWindow;
            Format = previousProperty.Format;
        }

        /// <summary>
        /// Gives a colour only to background_colour (black) and sets Language to an empty string,
        /// unlike ASTSubtitle.Language, which starts as "Unknown". Members not assigned here, such
        /// as the booleans, DisplayFormat and Format, keep their zero values.
        /// </summary>
        public ASTSubtitleProperty() {
            BeginTime = null;
            EndTime = null;
            Text = null;
            font_family = null;
            font_file = null;
            font_size = null;
            font_height = null;
            font_width = null;
            fontUnitOfMeasurement = null;
            ForeColor = null;
            background_colour = Color.Black;
            region_background_colour = null;
            Style = null;

            // All four position values start at -1, so a fresh cue never reports the origin 0
            // unless something assigns it.
            X = -1;
            Y = -1;
            XExtent = -1;
            YExtent = -1;
            PositioningMeasurementUnit = 0;
            Justify = null;
            VerticalAlign = null;
            TextDirection = null;
            Language = "";
            Orientation = 0;
        }

        /// <remarks/>
        public enum SubtitleType {
            /// <remarks/>
            CC1,

            /// <remarks/>
            CC2,

            /// <remarks/>
            CC3,

            /// <remarks/>
            CC4,

            /// <remarks/>
            Service1,

            /// <remarks/>
            Service2,

            /// <remarks/>
            Service3,

            /// <remarks/>
            Service4,

            /// <remarks/>
            Service5,

            /// <remarks/>
            Service6,

            /// <remarks/>
            XDS,

            /// <remarks/>
            Teletext,

            /// <remarks/>
            UP1_608,

            /// <remarks/>
            UP2_608,

            /// <remarks/>
            PO_608,

            /// <remarks/>
            PP_608,
        }
    }

    /// <remarks/>
    public class ASTSubtitle {

        /// <remarks/>
        public string fileName {
            get;
            set;
        }
        
        /// <remarks/>
        public string Type {
            get;
            set;
        }
        
        /// <remarks/>
        public string FontFamily {
            get;
            set;
        }
        
        /// <remarks/>
        public string FontFile {
            get;
            set;
        }

        /// <remarks/>
        public int FontSize {
            get;
            set;
        }

        /// <remarks/>
        /// 0 = Point
        /// 1 = Pixel - in this case, the FontSize will actually be the font height or width in pixels as per the Format attribute
        public int FontSizeUnitMeasurement {
            get;
            set;
        }

        /// <remarks/>
        public Color FontColor {
            // The document-level colours are plain Color values and so always hold a colour, while
            // the matching cue members ForeColor and background_colour are nullable.
            get;
            set;
        }
        
        /// <remarks/>
        public Color BackColor {
            get;
            set;
        }

        /// <remarks/>
        public bool BackTransparent {
            get;
            set;
        }
        
        /// <remarks/>
        public bool Bold {
            get;
            set;
        }
        
        /// <remarks/>
        public bool Italics {
            get;
            set;
        }
        
        /// <remarks/>
        public bool Underlined {
            get;
            set;
        }

        /// <remarks/>
        public string Language {
            get;
            set;
        }

        /// <remarks/>
        public int MaxCols {
            get;
            set;
        }

        /// <remarks/>
        public int MaxRows {
            get;
            set;
        }

        public bool UseGrid {
            get;
            set;
        }
        
        public bool UseSafeArea {
            get;
            set;
        }

        /// <remarks/>
        public int SubtitleType {
            // A plain int with no type link to the nested ASTSubtitleProperty.SubtitleType enum;
            // the constructor sets it to 1.
            get;
            set;
        }

        /// <remarks/>
        public System.Collections.Generic.List<ASTSubtitleProperty> properties {
            // Cues in list order; the constructor supplies an empty list, so callers can Add to it
            // without a null check unless they replace it with null.
            get;
            set;
        }

        /// <summary>
        /// Document defaults: Arial Unicode MS, white text on an opaque black background
        /// (BackTransparent false), size 100 in unit 0, at most 32 columns and 15 rows, safe area
        /// on and grid off. FontFile is the only string left null, while fileName and Type start as
        /// empty strings.
        /// </summary>
        public ASTSubtitle() {
            FontFile = null;
            fileName = "";
            Type = "";
            FontFamily = "Arial Unicode MS";
            FontColor = Color.White;
            BackColor = Color.Black;
            BackTransparent = false;
            Bold = false;
            Italics = false;
            Underlined = false;
            Language = "Unknown";
            FontSize = 100;
            FontSizeUnitMeasurement = 0;
            MaxCols = 32;
            MaxRows = 15;
            UseGrid = false;
            UseSafeArea = true;
            SubtitleType = 1;
            properties = new System.Collections.Generic.List<ASTSubtitleProperty>();
        }
    }
}
