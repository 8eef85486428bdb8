namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// Texts of the source view.
/// </summary>
public class LanguageSourceView
{
    public string InvalidRegularExpression { get; set; } = "Invalid regular expression";
}
