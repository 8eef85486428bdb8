/*
 * WPF binding converters for the QC report dialog. Two of them ignore the bound value and return
 * whether the player controller reports a language detection API, or its text variant, as
 * installed. The third builds a frame-rate label from a numeric rate and an optional drop-frame
 * flag.
 */
using CommonControls.Code.MainPlayer.LanguageDetection;
using IXVELIO;
using IXVELIO.Video;
using System;
using System.Linq;

namespace CommonControls.Controls.MainPlayer.Dialog.QcReport
{
    public class Bool_LanguageDetectionAPIIsInstalledConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result is read from the player controller each time the binding evaluates, so it
            // changes only when the binding is evaluated again. A null state object gives false.
            if(CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().languageDetectionAPIInstalledState?.State == LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode.Installed)
                return true;
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class Bool_TextLanguageDetectionAPIIsInstalledConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same check, made against the text language detection install state.
            if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().textLanguageDetectionAPIInstalledState?.State == LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode.Installed)
                return true;
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class String_CurrentFrameRateConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // Prevent binding from retrieving the default for DependencyProperty 
            if(IXVELIO.DataTypeHandle.EnumerableExtensions.IsNullOrEmpty(values))
                return null;

            // The first value must be a boxed double; anything else, including a boxed int, gives
            // null.
            double? currentFrameRate = values[0] as double?;
            if (currentFrameRate == null)
                return null;
            // Drop-frame defaults to false when the second value is missing or is not a bool. For
            // example, [29.97, true] gives the display string for 29.97 followed by " DF", while
            // [25.0] gives just the display string.
            bool? isDropFrameRate = new bool?(false);
            if (values.Length > 1)
            {
                isDropFrameRate = values[1] as bool?;
                if (isDropFrameRate == null)
                    isDropFrameRate = new bool?(false);
            }
            
            string dropFrameTailString = "";
            if (isDropFrameRate == true)
            {
                dropFrameTailString = " DF";
            }
            
            return VideoHelper.GetFrameRateDisplayString((double)currentFrameRate) + dropFrameTailString;
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
