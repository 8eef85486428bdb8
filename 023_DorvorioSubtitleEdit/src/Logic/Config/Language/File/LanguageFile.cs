namespace Dorvorio.SubtitleEdit.Logic.Config.Language.File;

/// <summary>
/// Texts of the file windows.
/// </summary>
public class LanguageFile
{
    public LanguageYtt Ytt { get; set; } = new();
}
