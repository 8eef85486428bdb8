namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Options;

/// <summary>
/// Texts of the options windows.
/// </summary>
public class LanguageOptions
{
    public LanguageWordLists WordLists { get; set; } = new LanguageWordLists();
    public LanguageSettings Settings { get; set; } = new LanguageSettings();
}
