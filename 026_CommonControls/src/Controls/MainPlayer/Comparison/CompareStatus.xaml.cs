/*
 * Reports whether the player and its comparison source are running at different frame rates, as a
 * WPF multi-binding converter. It reads its answer from the player controller singleton. It
 * returns true only when a compare source exists, both players have an asset package loaded, and
 * their FrameRate values differ.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Comparison
{
    public class Bool_HasUnmatchFrameRateErrorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two bound values gives false before any controller state is read.
            if (values.Length < 2) return false;

            AXPlayerController a = AXPlayerController.Instance(null);
            AXPlayerController pCompare = a.AXPlayerController_CompareSource;

            if (pCompare == null) return false;

            if (a.currentAssetPackage == null) return false;

            if (pCompare.currentAssetPackage == null) return false;

            if (a.FrameRate != pCompare.FrameRate)
                return true;

            return false;

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way; any binding that writes back throws.
            throw new NotSupportedException();
        }
    }
}
