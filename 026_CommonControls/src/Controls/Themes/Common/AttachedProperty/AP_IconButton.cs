/*
 * Declares three attached properties for icon buttons: a bool on/off state, a Thickness for the
 * font icon's margin and a Stretch for its Viewbox. Each has the static Set/Get pair that XAML
 * needs to read and write it on any DependencyObject.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CommonControls.Code.MainPlayer;

using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;



namespace CommonControls.Controls.Themes.Common.AttachedProperty
{
    public   class  AP_IconButton
    {
        #region SwitchOn

        /// <summary>
        /// Defaults to false. The metadata sets no options, so changing the value does not by
        /// itself trigger a re-measure or re-render.
        /// </summary>
        public static readonly DependencyProperty SwitchOnProperty =
          DependencyProperty.RegisterAttached("SwitchOn", typeof(bool), typeof(AP_IconButton), new FrameworkPropertyMetadata(false));

        public static void SetSwitchOn(DependencyObject element, Boolean value)
        {
            element.SetValue(SwitchOnProperty, value);
        }

        public static Boolean GetSwitchOn(DependencyObject element)
        {
            // The unboxing cast holds because registration limits the value to bool.
            return (Boolean)element.GetValue(SwitchOnProperty);
        }

        #endregion

        #region Margin

        /// <summary>
        /// Defaults to zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty FontIconMarginProperty =
           DependencyProperty.RegisterAttached("FontIconMargin", typeof(Thickness), typeof(AP_IconButton), new FrameworkPropertyMetadata(new Thickness(0)));

        public static void SetFontIconMargin(DependencyObject element, Thickness value)
        {
            element.SetValue(FontIconMarginProperty, value);
        }

        public static Thickness GetFontIconMargin(DependencyObject element)
        {
            return (Thickness)element.GetValue(FontIconMarginProperty);
        }
        #endregion

        
        #region ViewboxStretch



        /// <summary>
        /// Defaults to Uniform, which scales the icon to fit while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty FontIconViewboxStretchProperty =
          DependencyProperty.RegisterAttached("FontIconViewboxStretch", typeof(Stretch), typeof(AP_IconButton), new FrameworkPropertyMetadata(Stretch.Uniform));

        public static void SetFontIconViewboxStretch(DependencyObject element, Stretch value)
        {
            element.SetValue(FontIconViewboxStretchProperty, value);
        }

        public static Stretch GetFontIconViewboxStretch(DependencyObject element)
        {
            return (Stretch)element.GetValue(FontIconViewboxStretchProperty);
        }

        #endregion

    }


}
