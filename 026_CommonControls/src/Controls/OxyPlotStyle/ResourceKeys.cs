using System.Windows;

namespace CommonControls.Controls.OxyPlotStyle
{
    /// <summary>
    /// Shared ComponentResourceKey identifiers for chart colour brushes; a resource dictionary must
    /// define brushes under these exact keys for lookups to succeed.
    /// </summary>
    public static class ResourceKeys
    {

        /// <summary>
        /// Brush used for the border of the plot area.
        /// </summary>
        public static readonly ComponentResourceKey PlotAreaBorderColor = new ComponentResourceKey(typeof(ResourceKeys), "PlotAreaBorderColor");

        /// <summary>
        /// Brush used for the background of the plot area.
        /// </summary>
        public static readonly ComponentResourceKey PlotAreaBackgroundColor = new ComponentResourceKey(typeof(ResourceKeys), "PlotAreaBackgroundColor");

        /// <summary>
        /// Brush used for the tick line of the axis.
        /// </summary>
        public static readonly ComponentResourceKey AxisTicklineColor = new ComponentResourceKey(typeof(ResourceKeys), "AxisTicklineColor");

        /// <summary>
        /// Brush used for the major gridline of the axis.
        /// </summary>
        public static readonly ComponentResourceKey MajorGridlineColor = new ComponentResourceKey(typeof(ResourceKeys), "MajorGridlineColor");

    }
}
