/*
 * Registers an attached property, SliderType, that any UIElement can carry to tag itself with a
 * Track.SliderType value. It reads back as Main when unset, and the static Set/Get pair is the
 * accessor form that XAML uses for attached properties.
 */
using System.Windows;

namespace CommonControls.Controls.Track
{
    class AP_Track
    {
        public static readonly DependencyProperty SliderTypeProperty =
            DependencyProperty.RegisterAttached(
              "SliderType",
              typeof(Track.SliderType),
              typeof(AP_Track),
              new FrameworkPropertyMetadata(Track.SliderType.Main, FrameworkPropertyMetadataOptions.None));

        public static void SetSliderType(UIElement element, Track.SliderType value)
        {
            element.SetValue(SliderTypeProperty, value);
        }

        public static Track.SliderType GetSliderType(UIElement element)
        {
            return (Track.SliderType)element.GetValue(SliderTypeProperty);
        }

    }
}
