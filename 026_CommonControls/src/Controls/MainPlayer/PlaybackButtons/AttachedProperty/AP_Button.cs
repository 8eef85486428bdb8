/*
 * Declares a ButtonType attached property so markup can tag a playback button as Rewind or
 * Forward. The value is nullable and defaults to null, meaning the element is untagged.
 */
using IXVELIO.DataTypeHandle;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.PlaybackButtons.AttachedProperty
{
    internal class AP_Button
    {
        public enum ButtonType { Rewind=0, Forward=1 }

        public static readonly DependencyProperty ButtonTypeProperty = DependencyProperty.RegisterAttached(
            "ButtonType",
            typeof(ButtonType?),
            typeof(AP_Button),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static void SetButtonType(DependencyObject element, ButtonType? value)
        {
            element.SetValue(ButtonTypeProperty, value);
        }

        /// <summary>
        /// Reads back the ButtonType value stored by SetButtonType; elements never tagged return
        /// null.
        /// </summary>
        public static ButtonType? GetComboBoxMode(DependencyObject element)
        {
            return (ButtonType?)element.GetValue(ButtonTypeProperty);
        }
    }
}
