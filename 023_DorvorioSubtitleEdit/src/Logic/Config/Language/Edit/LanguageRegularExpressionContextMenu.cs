/*
 * Holds the captions for the pieces of regular expression syntax. Each caption is a settable
 * property with an English default, so code that sets only some of them leaves the rest at that
 * default.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Edit;

/// <summary>
/// Names of the regular expression pieces the pattern helpers insert.
/// </summary>
public class LanguageRegularExpressionContextMenu
{
    public string WordBoundary { get; set; } = "Word boundary";
    public string AnyWhitespace { get; set; } = "Any whitespace";
    public string NonSpaceCharacter { get; set; } = "Non-space character";
    public string AnyDigit { get; set; } = "Any digit";
    public string AnyCharacter { get; set; } = "Any character";
    public string ZeroOrMore { get; set; } = "Zero or more";
    public string OneOrMore { get; set; } = "One or more";
    public string InCharacterGroup { get; set; } = "In character group";
    public string NotInCharacterGroup { get; set; } = "Not in character group";
}
