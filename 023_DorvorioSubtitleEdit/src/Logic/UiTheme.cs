namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Colours of the built-in themes.
/// </summary>
public static class UiTheme
{
    /// <summary>Nord "polar night" background.</summary>
    public static readonly Color NordBackgroundColor = Color.FromRgb(0x2E, 0x34, 0x40);

    /// <summary>Nord "snow storm" text colour.</summary>
    public static readonly Color NordForegroundColor = Color.FromRgb(0xD8, 0xDE, 0xE9);
}
