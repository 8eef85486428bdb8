/*
 * Static ComponentResourceKeys for the TreeViewHeaderWidthSlider theme resources: the slider
 * itself, its tick bar, thumb, plus and minus buttons, and track.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.TreeViewHeaderWidthSlider
{
    /// <summary>
    /// Each key pairs this type with an id string, and two ComponentResourceKeys with the same type
    /// and id are equal. The XAML dictionary must therefore define its resources under exactly
    /// these ids, and consumers reach them through these fields, typically with x:Static.
    /// </summary>
    public static class ResourceKeys
    {
        #region Slider

        /// <summary>
        /// Key of the slider resource itself. Like every field here, it is created once when the
        /// class is first used and, being readonly, is never reassigned.
        /// </summary>
        public static readonly ComponentResourceKey TreeViewHeaderWidthSlider = new ComponentResourceKey(typeof(ResourceKeys), "TreeViewHeaderWidthSlider");

        // 無阻力水平模版
        public static readonly ComponentResourceKey HorizontalTemplate = new ComponentResourceKey(typeof(ResourceKeys), "HorizontalTemplate");

        // 背景畫刷
        public static readonly ComponentResourceKey TrackBackground = new ComponentResourceKey(typeof(ResourceKeys), "TrackBackground");

        #endregion

        #region TICK

        // 刻度高度
        public static readonly ComponentResourceKey TickBar_Height = new ComponentResourceKey(typeof(ResourceKeys), "TickBar_Height");

        #endregion

        #region Thumb

        // 滑塊
        public static readonly ComponentResourceKey Thumb = new ComponentResourceKey(typeof(ResourceKeys), "Thumb");

        // 滑塊字體圖標
        public static readonly ComponentResourceKey ThumbIcon = new ComponentResourceKey(typeof(ResourceKeys), "ThumbIcon");
        #endregion

        #region Button

        //DragWidth+按鍵
        public static readonly ComponentResourceKey IncreaseButton = new ComponentResourceKey(typeof(ResourceKeys), "IncreaseButton");

        //DragWidth-按鍵
        public static readonly ComponentResourceKey DecreaseButton = new ComponentResourceKey(typeof(ResourceKeys), "DecreaseButton");

        #endregion

        #region Track

        // 進度條圓角
        public static readonly ComponentResourceKey Track_Radius = new ComponentResourceKey(typeof(ResourceKeys), "Track_Radius");

        // 已完成區域圓角
        public static readonly ComponentResourceKey Track_ProgressRadius = new ComponentResourceKey(typeof(ResourceKeys), "Track_ProgressRadius");

        // 滑塊的外邊距
        public static readonly ComponentResourceKey Track_ThumbMargin = new ComponentResourceKey(typeof(ResourceKeys), "Track_ThumbMargin");

        // 已完成區域的內邊距
        public static readonly ComponentResourceKey Track_ProgressPadding = new ComponentResourceKey(typeof(ResourceKeys), "Track_ProgressPadding");
        #endregion
    }


}
