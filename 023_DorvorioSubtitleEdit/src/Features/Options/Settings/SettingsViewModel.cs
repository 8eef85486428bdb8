using CommunityToolkit.Mvvm.ComponentModel;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Options.Settings;

/// <summary>
/// State of the settings window: the theme choice, kept in the appearance settings.
/// </summary>
public partial class SettingsViewModel : ObservableObject
{
    /// <summary>The themes offered, in the order the theme picker draws them.</summary>
    public List<string> Themes { get; } = ["System", "Light", "Dark", "Classic", "Pastel", "Nord"];

    [ObservableProperty] private string _selectedTheme;

    public SettingsViewModel()
    {
        _selectedTheme = Themes.Contains(Se.Settings.Appearance.Theme) ? Se.Settings.Appearance.Theme : Themes[0];
    }

    partial void OnSelectedThemeChanged(string value)
    {
        Se.Settings.Appearance.Theme = value;
    }
}
