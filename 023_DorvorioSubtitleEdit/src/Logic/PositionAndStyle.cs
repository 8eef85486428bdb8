/*
 * Holds one subtitle's formatting and placement: margins with unit strings, fore and background
 * colours, font family, size and unit, font style, a position and extent, text, justification,
 * vertical alignment, direction and language. Nullable members use null for "not given", and the
 * four coordinates start at -1. Both constructors run Reset first, so every instance starts from
 * the same defaults before any values are applied.
 */
using System;
using System.Drawing;

namespace Dorvorio.SubtitleEdit.Logic
{
    public partial class PositionAndStyle : ICloneable
    {

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field declared here is a value type, a
        /// nullable struct or an immutable string, so changing one of them on the clone leaves the
        /// original unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Reset sets all four to 0. Their units are kept separately in the matching unit-string
        /// fields.
        /// </summary>
        private int marginLeft , marginRight , marginBottom , marginTop ;
        public int margin_left
        {
            get { return marginLeft; }
            set { marginLeft = value; }
        }
        public int margin_right
        {
            get { return marginRight; }
            set { marginRight = value; }
        }
        public int margin_bottom
        {
            get { return marginBottom; }
            set { marginBottom = value; }
        }
        public int margin_top
        {
            get { return marginTop; }
            set { marginTop = value; }
        }

        /// <summary>
        /// Reset sets each unit to "px". Nothing here checks or converts the text, so any string a
        /// caller assigns is kept as it is.
        /// </summary>
        private string marginLeftUnit , marginRightUnit , marginTopUnit , marginBottomUnit ;
        public string MarginLeftUnitOfMeasurement
        {
            get { return marginLeftUnit; }
            set { marginLeftUnit = value; }
        }
        public string MarginRightUnitOfMeasurement
        {
            get { return marginRightUnit; }
            set { marginRightUnit = value; }
        }
        public string MarginTopUnitOfMeasurement
        {
            get { return marginTopUnit; }
            set { marginTopUnit = value; }
        }
        public string MarginBottomUnitOfMeasurement
        {
            get { return marginBottomUnit; }
            set { marginBottomUnit = value; }
        }

        /// <summary>
        /// Null means no colour was specified, which is different from any actual colour value.
        /// </summary>
        private Color? foreColor;
        public Color? ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }
        private Color? backgroundColour;
        public Color? background_colour
        {
            get { return backgroundColour; }
            set { backgroundColour = value; }
        }

        /// <summary>
        /// Null means no size was given. The size's unit lives in fontUnit, and both are null after
        /// Reset.
        /// </summary>
        private double? fontSize;
        public double? font_size
        {
            get { return fontSize; }
            set { fontSize = value; }
        }
        private string fontUnit;
        public string fontUnitOfMeasurement
        {
            get { return fontUnit; }
            set { fontUnit = value; }
        }

        private string fontFamily;
        public string font_family
        {
            get { return fontFamily; }
            set { fontFamily = value; }
        }

        private FontStyle? style;
        
        public FontStyle? Style
        {
            get { return style; }
            set { style = value; }
        }

        /// <summary>
        /// Reset puts all four at -1, so -1 marks a value never assigned after construction, unless
        /// a caller stores -1 itself.
        /// </summary>
        private int x, y, xExtent, yExtent;
        public int X
        {
            get { return x; }
            set { x = value; }
        }
        public int Y
        {
            get { return y; }
            set { y = value; }
        }
        public int XExtent
        {
            get { return xExtent; }
            set { xExtent= value; }
        }
        public int YExtent
        {
            get { return yExtent; }
            set { yExtent = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        /// <summary>
        /// Unlike Justify, this is not nullable, and Reset leaves it at 0.
        /// </summary>
        private int positioningMeasurementUnit;
        public int PositioningMeasurementUnit
        {
            get { return positioningMeasurementUnit; }
            set { positioningMeasurementUnit = value; }
        }
        private int? justify;
        public int? Justify
        {
            get { return justify; }
            set { justify = value; }
        }

        public PositionAndStyle()
        {
            Reset();
        }
        /// <summary>
        /// Restores every default, including the auto-properties declared further down. Language
        /// becomes the empty string rather than null.
        /// </summary>
        private void Reset()
        {
            this.font_family = null;
            this.font_size = null;
            this.fontUnitOfMeasurement = null;
            this.ForeColor = null;
            this.background_colour = null;
            this.Style = null;

            this.X = -1;
            this.Y = -1;
            this.XExtent = -1;
            this.YExtent = -1;
            this.PositioningMeasurementUnit = 0;
            this.Justify = null;
            this.VerticalAlign = null;
            this.TextDirection = null;

            this.margin_left = 0;
            this.margin_right = 0;
            this.margin_bottom = 0;
            this.margin_top = 0;

            this.MarginLeftUnitOfMeasurement = "px";
            this.MarginRightUnitOfMeasurement = "px";
            this.MarginTopUnitOfMeasurement = "px";
            this.MarginBottomUnitOfMeasurement = "px";

            this.Language = "";
        }
        /// <summary>
        /// Y comes before X in the parameter list. For example, new PositionAndStyle(c, s, 10, 20)
        /// gives Y = 10 and X = 20. Reset runs first, so the extents stay at -1 and the margins at
        /// 0 px.
        /// </summary>
        public PositionAndStyle(Color color, FontStyle style, int y, int x)
        {
            Reset();

            this.ForeColor = color;
            this.Style = style;
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Both start as null after Reset.
        /// </summary>
        public int? VerticalAlign { get; set; }

        public int? TextDirection { get; set; }

        public string Language { get; set; }
    }
}
