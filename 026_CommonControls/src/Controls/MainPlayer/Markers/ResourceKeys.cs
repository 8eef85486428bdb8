/*
 * Declares the keys for the marker visuals' resources. Each ComponentResourceKey pairs this type
 * with a name, so a resource defined under it can be found by key from code that references this
 * type; for example, MarkerCanvasLeftConverter reads MarkerDefaultWidth to compute its offset.
 */
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Markers
{
    public static class ResourceKeys
    {
        public static readonly ComponentResourceKey MarkerTrackMargin = new ComponentResourceKey(typeof(ResourceKeys), "MarkerTrackMargin");
        public static readonly ComponentResourceKey MarkerDefault = new ComponentResourceKey(typeof(ResourceKeys), "MarkerDefault");
        /// <summary>
        /// Expected to resolve to a double, which MarkerCanvasLeftConverter halves and negates; any
        /// other type makes that converter return 0.
        /// </summary>
        public static readonly ComponentResourceKey MarkerDefaultWidth = new ComponentResourceKey(typeof(ResourceKeys), "MarkerDefaultWidth");
        public static readonly ComponentResourceKey MarkerDefaultHeight = new ComponentResourceKey(typeof(ResourceKeys), "MarkerDefaultHeight");
        public static readonly ComponentResourceKey MarkerToolTip = new ComponentResourceKey(typeof(ResourceKeys), "MarkerToolTip");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupStyle = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupStyle");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupContentWrapperTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupContentWrapperTemplate");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupContentTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupContentTemplate");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupContentItemTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupContentItemTemplate");
    }
}
