namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Edit;

/// <summary>
/// Texts of the edit windows.
/// </summary>
public class LanguageEdit
{
    public LanguageMultipleReplace MultipleReplace { get; set; } = new LanguageMultipleReplace();
    public LanguageRegularExpressionContextMenu RegularExpressionContextMenu { get; set; } = new LanguageRegularExpressionContextMenu();
}
