/*
 * Loudness-monitor option-page helpers. A notifying item type holds one measurement type and its
 * description. One converter builds the list of measurement types allowed for a channel layout:
 * first the built-in types, each described by LoudnessMeasurementTypes.GetDescription, then the
 * custom types, each described by the custom config whose uuid matches. A second converter maps
 * the bound channel layout to the -1 sentinel when no layout is set, and maps -1 back to null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Controls.MainPlayer.Options.Pages;

/// <summary>
/// Each setter compares with string.Equals (ordinal) and raises PropertyChanged only when the value
/// really changes.
/// </summary>
public class LoudnessMeasurementTypeItem : ObjectWithApplyDefaultValue
{
    string measurementType;
    public string MeasurementType
    {
        get => measurementType;
        set
        {
            if (string.Equals(measurementType, value)) return;
            measurementType = value; OnPropertyChanged(nameof(MeasurementType));
        }
    }

    string description;
    public string Description
    {
        get => description;
        set
        {
            if (string.Equals(description, value)) return;
            description = value; OnPropertyChanged(nameof(Description));
        }
    }
}

/// <summary>
/// 根据 声道 配置（2.0、5.1等）获取适用的响度 测量类型（Tru-Peak、Leq(m)等）
/// </summary>
public class LoudnessMeasurementTypes_Converter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.IsNullOrEmpty() || values.Count() < 2) return null;

        // The first value must be a channel layout; otherwise no list is produced.
        if (values[0] is not CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts loudnessChannelLayout) return null;

        // May be null if the second value is not that collection type; it is passed on as-is to
        // the allowed-type lookup.
        var customLoudnessMeasurementConfigs = values[1] as ExObservableCollection<CommonControls.Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementConfig>;

        CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.AllowedLoudnessMeasurementTypes allowedLoudnessMeasurementTypes = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.GetAllowedLoudnessMeasurementTypesForTargetChannelLayout(CommonControls.Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementTypes.GetAllTypes(), loudnessChannelLayout, customLoudnessMeasurementConfigs);

        List<LoudnessMeasurementTypeItem> rtn = new();

        // IXVELIO 内置的 类型
        List<string> internalLoudnessMeasurementTypes = allowedLoudnessMeasurementTypes?.AllowedTypes;
        // If the lookup returned null, the ?. above leaves this list null too.
        if (!internalLoudnessMeasurementTypes.IsNullOrEmpty())
        {
            foreach (var type in internalLoudnessMeasurementTypes)
            {
                LoudnessMeasurementTypeItem _v = new() { MeasurementType = type, Description = CommonControls.Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementTypes.GetDescription(type) };
                rtn.Add(_v);
            }
        }

        // 用户自定义 的类型
        List<string> customLoudnessMeasurementTypes = allowedLoudnessMeasurementTypes?.AllowedCustomTypes;
        if (!customLoudnessMeasurementTypes.IsNullOrEmpty())
        {
            foreach (var type in customLoudnessMeasurementTypes)
            {
                // Custom types are stored by uuid; an allowed uuid with no matching config is
                // dropped from the list.
                var matchConfig = customLoudnessMeasurementConfigs.FirstOrDefault(cc => cc.uuid == type);
                if (matchConfig is not null)
                {
                    LoudnessMeasurementTypeItem _v = new() { MeasurementType = type, Description = matchConfig.Description };
                    rtn.Add(_v);
                }
            }
        }

        // Built-in types always come before custom ones in the result.
        return rtn;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Binds the layout setting to a control that needs a value even when nothing is chosen. Anything
/// that is not a LoudnessChannelLayouts, null included, shows as -1.
/// </summary>
public class OutputLoudnessMeasurementSpeakerConfigBindingConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts _v)
        {
            return -1;
        }
        else
        {
            return _v;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed int -1 maps back to null; for example, a layout value passes through
        // unchanged, while -1 clears the setting.
        if (value as int? == -1)
        {
            return null;
        }
        else
        {
            return value;
        }
    }
}
