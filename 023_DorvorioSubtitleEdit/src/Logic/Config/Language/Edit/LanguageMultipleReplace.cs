namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Edit;

/// <summary>
/// Texts of the multiple replace windows.
/// </summary>
public class LanguageMultipleReplace
{
    public string AddRules { get; set; } = "Add rules";
    public string AddRulesToX { get; set; } = "Add rules to {0}";
    public string DiscardXRules { get; set; } = "Discard {0} rules";
    public string XRules { get; set; } = "{0} rules";
}
