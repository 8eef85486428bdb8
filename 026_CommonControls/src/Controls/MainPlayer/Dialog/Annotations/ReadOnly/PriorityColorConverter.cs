using CommonControls.Code.MainPlayer.Data;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations.ReadOnly;

/// <summary>
/// Converts a priority integer into its corresponding priority color.
/// </summary>
public class PriorityColorConverter : IMultiValueConverter
{
    /// <summary>
    /// Converts a priority integer into its corresponding priority color.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only a missing first value yields null; any other non-integer value makes
        // Convert.ToInt32 throw rather than fall back.
        if (values[0] is null) {
            return null;
        }
        // Only the first binding value is used, so any further bindings in the multi-binding just
        // trigger re-evaluation.
        return InstantMessaging.GetPriorityColorBrush(System.Convert.ToInt32(values[0]));
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Priority description converter; no description is provided.
/// </summary>
public class PriorityDescriptionConverter : IValueConverter
{
    /// <summary>
    /// Always returns <c>null</c>.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Determines whether the priority color of a tab is dark.
/// </summary>
public class PriorityColorIsDarkConverter : IMultiValueConverter
{
    /// <summary>
    /// Expects a tab item and the read-only instant messaging control. Returns <c>true</c> if the tab's priority color is dark or cannot be determined.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Fail-safe
        if (values.Count() != 2) {
            // Every failure path returns true, so a tab whose colour cannot be resolved is styled
            // as if on a dark background.
            return true;
        }

        // Get inputs
        TabItem tab = values[0] as TabItem;
        if (tab is null) {
            return true;
        }

        InstantMessagingReadOnly IM = values[1] as InstantMessagingReadOnly;
        if (IM is null) {
            return true;
        }

        // A result of -1 means the control could not map this tab to a priority.
        int iPriority = IM.GetPriorityFromTab(tab);
        if (iPriority == -1) {
            return true;
        }

        Color? color = InstantMessagingReadOnly.GetPriorityColor(iPriority);

        if (color == null) {
            return true;
        }
        Color c = color.Value;
        // This is a plain RGB average with no perceptual weighting and ignores alpha. For example,
        // pure blue (0,0,255) averages 85 and counts as dark, while (200,200,0) averages 133 and
        // does not.
        int luminance = (c.R + c.G + c.B) / 3;
        // Exactly 128 counts as dark.
        return luminance <= 128;
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
