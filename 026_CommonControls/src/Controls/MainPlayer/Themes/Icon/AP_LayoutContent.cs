using System.Windows;

namespace CommonControls.Controls.MainPlayer.Themes.Icon
{
    /// <summary>
    /// The title icon style of a docked panel (LayoutContent), set by MainDockingManager from the
    /// Icon_TitleIcon_* resources for the panel's title template to show.
    /// </summary>
    public static class AP_LayoutContent
    {
        public static readonly DependencyProperty IconStyleProperty = DependencyProperty.RegisterAttached(
            "IconStyle", typeof(Style), typeof(AP_LayoutContent), new PropertyMetadata(null));

        public static Style GetIconStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(IconStyleProperty);
        }

        public static void SetIconStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(IconStyleProperty, value);
        }
    }
}
