/*
 * Holds the captions of the word list and regular expression rule windows. Names ending in X, or
 * in X and Y, carry composite format placeholders. The custom error rules view model uses
 * NoMatches when no rule matches the sample text.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Options;

/// <summary>
/// Texts of the word list and regular expression rule windows, English by default; a language file replaces them.
/// </summary>
public class LanguageWordLists
{
    /// <summary>
    /// {0} is filled with one value after the dash.
    /// </summary>
    public string RegexRulesTitle { get; set; } = "Regular expression rules - {0}";
    public string RegexRulesDescription { get; set; } = "Regular expressions the OCR fix engine applies to recognized text, in list order.";
    public string RegexRules { get; set; } = "Regular expression rules";
    public string ShowAllRules { get; set; } = "All rules";
    public string ShowEnabledRules { get; set; } = "Enabled rules";
    public string ShowDisabledRules { get; set; } = "Disabled rules";
    public string ShowMyRules { get; set; } = "My rules";
    /// <summary>
    /// Format(XOfYEnabled, 3, 10) gives "3 of 10 enabled".
    /// </summary>
    public string XOfYEnabled { get; set; } = "{0} of {1} enabled";
    public string ValidPattern { get; set; } = "Valid pattern";
    /// <summary>
    /// {0} follows the colon, for example the text of a regex error.
    /// </summary>
    public string InvalidPatternX { get; set; } = "Invalid pattern: {0}";
    public string RuleAlreadyExists { get; set; } = "A rule with this pattern already exists";
    public string BuiltInRulesCanOnlyBeDisabled { get; set; } = "Built-in rules can only be enabled or disabled";
    /// <summary>
    /// The "(s)" covers both singular and plural: Format(XRulesChangedText, 2) gives "2 rule(s)
    /// changed the text".
    /// </summary>
    public string XRulesChangedText { get; set; } = "{0} rule(s) changed the text";
    /// <summary>
    /// Shown as the whole test result by the custom error rules view model when no enabled rule
    /// matches.
    /// </summary>
    public string NoMatches { get; set; } = "No matches";
    /// <summary>
    /// OneMatch and XMatches split singular from plural, so a caller can choose OneMatch for a
    /// count of 1 and Format(XMatches, n) for other counts.
    /// </summary>
    public string OneMatch { get; set; } = "1 match";
    public string XMatches { get; set; } = "{0} matches";
    public string UnableToAddItem { get; set; } = "Unable to add item";
    public string UnableToRemoveItem { get; set; } = "Unable to remove item";
    public string EnableRule { get; set; } = "Enable rule";
    public string DisableRule { get; set; } = "Disable rule";
    public string CopyPattern { get; set; } = "Copy pattern";
    public string DeleteRule { get; set; } = "Delete rule";
    public string EnableShown { get; set; } = "Enable shown";
    public string DisableShown { get; set; } = "Disable shown";
    public string MyRule { get; set; } = "My rule";
    public string Pattern { get; set; } = "Pattern";
    public string StartOfLine { get; set; } = "Start of line";
    public string EndOfLine { get; set; } = "End of line";
    public string WordCharacter { get; set; } = "Word character";
    public string Optional { get; set; } = "Optional";
    public string Either { get; set; } = "Either";
    public string CaptureGroup { get; set; } = "Capture group";
    public string StraightQuote { get; set; } = "Straight quote";
    /// <summary>
    /// Unlike most defaults here, the text does not repeat the property name; it describes the
    /// reference as the text of capture group 1.
    /// </summary>
    public string CaptureGroupReference { get; set; } = "Text of capture group 1";
    public string WholeMatch { get; set; } = "Whole match";
    public string NewRule { get; set; } = "New rule";
    public string AddAsNewRule { get; set; } = "Add as new rule";
    public string UpdateRule { get; set; } = "Update rule";
    public string Rule { get; set; } = "Rule";
    public string TestTextPlaceholder { get; set; } = "Type a text to test the rule on";
    public string TestText { get; set; } = "Test text";
    public string ApplyAllEnabledRules { get; set; } = "Apply all enabled rules";
    public string Matches { get; set; } = "Matches";
    public string Result { get; set; } = "Result";
    public string Insert { get; set; } = "Insert";
}
