/*
 * Stream-playback option-page converters. The first merges the default and custom ReadStreamConfig
 * collections into one list of ActiveReadStreamConfig entries, marking each custom entry with
 * IsFromCustom. The second uses that list as its second input and returns the list's own entry
 * that matches the saved active config by origin and name. If there is no match, it falls back to
 * the non-custom entry named "Default". Its ConvertBack writes the chosen entry only to the first
 * source.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Controls.MainPlayer.Options.Pages;

/// <summary>
/// 从 当前已有的读取流配置数据源（ReadStreamConfig[]）生成 TB CB 的数据源。
/// </summary>
public class StreamsPlayback_ItemsSourceForActiveReadStreamConfigs_Converter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.IsNullOrEmpty() || values.Count() < 2) return null;

        var defaultConfigs = values[0] as ExObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ReadStreamConfig>;
        var customConfigs = values[1] as ExObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ReadStreamConfig>;

        ExObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ActiveReadStreamConfig> rtn = new();
        // Either collection may be absent; a null one is skipped rather than ending the
        // conversion.
        if (defaultConfigs is not null)
        {
            foreach (var config in defaultConfigs)
            {
                var _c = new CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ActiveReadStreamConfig();
                _c.ConfigName = config.Name;
                rtn.Add(_c);
            }
        }

        if (customConfigs is not null)
        {
            foreach (var config in customConfigs)
            {
                var _c = new CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ActiveReadStreamConfig();
                // The flag keeps a custom config apart from a default config with the same name,
                // since the matcher compares both fields.
                _c.IsFromCustom = true;
                _c.ConfigName = config.Name;
                rtn.Add(_c);
            }
        }
        return rtn;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// 从 当前已有的读取流配置数据源（ReadStreamConfig[]）生成 TB CB 的数据源。
/// </summary>
public class StreamsPlayback_ActiveReadStreamConfig_Converter : IMultiValueConverter
{
    /// <summary>
    /// Configure Value 和 当前已有的读取流配置数据源 进行匹配查找，如果查询到匹配的值则返回；
    /// 如果未查找到匹配的值则查找 默认的配置项 并返回（UI 上的 TextBox CheckBox 绑定这个返回值）。
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.IsNullOrEmpty() || values.Count() < 2) return null;

        var activeReadStreamConfig = values[0] as CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ActiveReadStreamConfig;
        var AvailableActiveReadStreamConfigs = values[1] as ExObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ActiveReadStreamConfig>;
        // Without the list nothing can be chosen, even if an active config is present.
        if (AvailableActiveReadStreamConfigs is null) return null;

        if (activeReadStreamConfig is not null)
        {
            // For example, a saved {IsFromCustom=false, ConfigName="A"} matches the default "A"
            // and never a custom "A". The list instance is returned, not the bound one.
            var matchData = AvailableActiveReadStreamConfigs.FirstOrDefault(c => c.IsFromCustom == activeReadStreamConfig.IsFromCustom && c.ConfigName == activeReadStreamConfig.ConfigName);
            if (matchData is not null)
            {
                return matchData;
            }
        }

        // Returns null if the list has no default entry named "Default".
        return AvailableActiveReadStreamConfigs.FirstOrDefault(c2 => !c2.IsFromCustom && c2.ConfigName == "Default");
    }

    /// <summary>
    /// 将 UI 绑定的 activeReadStreamConfig 从 TB CB 反写回。
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        var rtn_ActiveReadStreamConfig = value as CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback.ActiveReadStreamConfig;


        // Binding.DoNothing leaves the list source untouched, and a null selection is not written
        // back, so the saved config is kept.
        return new object[] { rtn_ActiveReadStreamConfig is null ? Binding.DoNothing : rtn_ActiveReadStreamConfig, Binding.DoNothing };
    }
}
