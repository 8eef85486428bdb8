/*
 * Multi-value converters for a WPF loudness meter turn application settings, the player controller
 * and the AudioLoudnessManager singleton into profile names, slider bounds, profile objects,
 * formatted readings and highlight flags. Several of them read shared singletons rather than the
 * bound values, so their bindings mainly set when WPF runs them again. Every ConvertBack throws
 * NotSupportedException, so these converters work only one way.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    /// <summary>
    /// Gives the label for the current loudness profile. The bound values are not read, and the
    /// result comes only from the app settings and the controller's profile list.
    /// </summary>
    public class String_TagLoudnessMeasurementConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var settingsAppSettingsData = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var loudnessMonitor = settingsAppSettingsData.loudnessMonitor;

            // The custom flag takes priority, so any stored loudnessProfileID is ignored while a
            // custom profile is in use.
            if (loudnessMonitor.useCustomLoudnessProfile)
            {
                return resources.Strings.AudioLoudnessMeter_LoudnessProfile_Custom;
            }

            // Matches on id. An id that is no longer in the controller's list gives null, and the
            // binding then shows no text.
            var loudnessProfile = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().loudnessProfiles
                .FirstOrDefault(l => l.id == loudnessMonitor.loudnessProfileID);
            if (loudnessProfile is null)
            {
                return null;
            }

            return loudnessProfile.name;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gives the upper bound for the momentary window, so it can never go past the short-term
    /// window. For example, a Range maximum of 10 and a shortTermWindow of 3 give 3.
    /// </summary>
    public class Int_CustomLoudnessProfile_MomentaryWindowMaximum_Converter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var settingsAppSettingsData = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var loudnessMonitor = settingsAppSettingsData.loudnessMonitor;

            var customProfileParams = loudnessMonitor.customLoudnessProfileParams;

            // Reads the RangeAttribute on the momentaryWindow property by reflection. The (int)
            // cast below needs that attribute to be declared with int bounds.
            var rangeAttribute = customProfileParams.GetType().GetProperty("momentaryWindow").GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.RangeAttribute), true).FirstOrDefault() as System.ComponentModel.DataAnnotations.RangeAttribute;
            if (rangeAttribute is null)
            {
                return null;
            }

            return Math.Min((int)rangeAttribute.Maximum, customProfileParams.shortTermWindow);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The mirror of the converter above: it gives the lower bound for the short-term window, so it
    /// can never go below the momentary window. For example, a Range minimum of 1 and a
    /// momentaryWindow of 3 give 3.
    /// </summary>
    public class Int_CustomLoudnessProfile_ShortTermWindowMinimum_Converter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var settingsAppSettingsData = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var loudnessMonitor = settingsAppSettingsData.loudnessMonitor;

            var customProfileParams = loudnessMonitor.customLoudnessProfileParams;

            var rangeAttribute = customProfileParams.GetType().GetProperty("shortTermWindow").GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.RangeAttribute), true).FirstOrDefault() as System.ComponentModel.DataAnnotations.RangeAttribute;
            if (rangeAttribute is null)
            {
                return null;
            }

            return Math.Max((int)rangeAttribute.Minimum, customProfileParams.momentaryWindow);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Resolves the profile chosen in the loudness monitor settings passed as values[0]. That
    /// object is read through dynamic, so the member names are only checked at run time.
    /// </summary>
    public class LoudnessProfile_FromAppSettings_Converter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            dynamic loudnessMonitor = values[0];
            if (loudnessMonitor == null)
            {
                return null;
            }

            // This list includes the custom entry, which is marked by id -1 in the branches below.
            var loudnessProfile = Singleton<AudioLoudnessManager>.Instance.loudnessProfilesWithCustom
                .FirstOrDefault(l => l.id == loudnessMonitor.loudnessProfileID);

            if (!(loudnessProfile is null))
            {
                if (loudnessProfile.id != -1)
                {
                    // Changes the shared profile object in place, so later reads of this list see
                    // the empty Parameters too.
                    if (loudnessProfile.parameters is null)
                    {
                        loudnessProfile.parameters = new CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile.Parameters();
                    }
                }
                else
                {
                    // The custom entry takes its parameters straight from the settings. Each
                    // conversion puts the current customLoudnessProfileParams on it.
                    loudnessProfile.parameters = loudnessMonitor.customLoudnessProfileParams;
                }
            }

            // Gives null when no profile in the list has the stored id.
            return loudnessProfile;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class LoudnessProfile_ForCustomLoudnessMeasurement_Converter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values.IsNullOrEmpty()
                || (values.Count() < 1))
            {
                return null;
            }

            // A value that is not a string, or an empty one, falls back to the first standard
            // measurement type.
            var referenceMeasurementType = values[0] as string;
            if (referenceMeasurementType.IsNullOrEmpty())
            {
                referenceMeasurementType = LoudnessMeasurementTypes.TypesForStandard.First();
            }

            // The type is matched without regard to case, and the first profile of that type wins.
            var loudnessProfile = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().loudnessProfiles.FirstOrDefault(lp => string.Equals(lp.type, referenceMeasurementType, StringComparison.OrdinalIgnoreCase));
            if (loudnessProfile is null)
            {
                return null;
            }

            // Returns a copy, so the caller can edit it without changing the controller's profile
            // list.
            return loudnessProfile.CloneByJsonSerialization();
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats a single loudness reading for display.
    /// </summary>
    public class String_LoudnessValue_Converter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return resources.Strings.NotAvailable_DoubleDash;
            }

            // Anything that is not a double, such as an unset binding value, becomes null and
            // shows as a double dash.
            var loudnessValue = values[0] as double?;

            var loudnessManager = Singleton<AudioLoudnessManager>.Instance;

            return GetDisplayValue(loudnessValue, loudnessManager.displayValueFormat);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string GetDisplayValue(double? value, string displayValueFormat)
        {
            if (value is null)
            {
                return resources.Strings.NotAvailable_DoubleDash;
            }

            // The text is built with the manager's current displayValueFormat, which is read here
            // from the singleton.
            return string.Format(Singleton<AudioLoudnessManager>.Instance.displayValueFormat, value);
        }
    }

    /// <summary>
    /// Marks a channel whose peak is at least the largest peak in the list. Ties are equal to the
    /// maximum, so several channels can be marked at once.
    /// </summary>
    public class Bool_IsPeakChannel_Converter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return false;
            }

            // values[0] is this channel's peak and values[1] is the full list of peaks; a missing
            // or wrongly typed value gives false.
            var channelPeak = values[0] as Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformLoudnessLevelsJsonResult.Track.PeakValue;
            if (channelPeak is null)
            {
                return false;
            }

            var channelPeaks = values[1] as List<Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformLoudnessLevelsJsonResult.Track.PeakValue>;
            if (channelPeaks.IsNullOrEmpty())
            {
                return false;
            }

            var maxValue = channelPeaks.Max(c => c.value);
            if (channelPeak.value >= maxValue)
            {
                return true;
            }

            return false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows a loudness reading with dialnorm as its floor.
    /// </summary>
    public class String_LoudnessValue_Dialnorm_Converter : IMultiValueConverter
    {
        private double? GetValue(object[] values)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            var value = values[0] as double?;

            return value;
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var value = GetValue(values);

            string displayValueFormat = null;
            // The format string comes from the second bound value. If it is missing or not a
            // string, the reading is cleared and a double dash is shown.
            if (values.Count() >= 2)
            {
                displayValueFormat = values[1] as string;
            }
            if (displayValueFormat is null)
            {
                value = null;
            }

            var dialnorm = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().dialnorm;
            // If there is no dialnorm, the reading is hidden too.
            if (!dialnorm.HasValue)
            {
                value = null;
            }
            else
            {
                // Raises lower readings to dialnorm: with a dialnorm of -24, a value of -30 shows
                // as -24, while -20 stays -20. A null value fails this comparison and stays null.
                if (value <= dialnorm)
                {
                    value = dialnorm;
                }
            }

            // The text itself uses the manager's format, so the second bound value only decides
            // whether a number appears at all.
            return String_LoudnessValue_Converter.GetDisplayValue(value, displayValueFormat);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True only when both the integrated loudness and dialnorm have values and the loudness is
    /// strictly above dialnorm. With a dialnorm of -24, -23 gives true and -24 gives false.
    /// </summary>
    public class Bool_IsIntegrateLoudnessExceedDialnorm : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return false;
            }

            // A value that is not a double, or a missing one, gives false instead of throwing.
            var value = values[0] as double?;
            if (value is null)
            {
                return false;
            }

            var dialnorm = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().dialnorm;
            if (dialnorm is null)
            {
                return false;
            }

            return value > dialnorm;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
