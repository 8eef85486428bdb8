namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// Texts of the synchronization windows.
/// </summary>
public class LanguageSync
{
    public string AdjustAll { get; set; } = "Adjust all";
    public string AdjustSelectedLines { get; set; } = "Adjust selected lines";
    public string AdjustSelectedLinesAndForward { get; set; } = "Adjust selected lines and forward";
}
