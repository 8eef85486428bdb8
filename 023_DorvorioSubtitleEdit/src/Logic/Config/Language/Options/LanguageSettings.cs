/*
 * Holds the settings window captions as settable properties. Every English default is the property
 * name split into words, and none of them has a placeholder.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Options;

/// <summary>
/// Texts of the settings window.
/// </summary>
public class LanguageSettings
{
    public string CustomErrorRuleSelected { get; set; } = "Custom error rule selected";
    public string CustomErrorRuleTest { get; set; } = "Custom error rule test";
    public string CustomErrorRules { get; set; } = "Custom error rules";
    public string CustomErrorRulesHighlight { get; set; } = "Custom error rules highlight";
    public string CustomErrorRulesHint { get; set; } = "Custom error rules hint";
    /// <summary>
    /// Three captions, one for each time code display mode.
    /// </summary>
    public string TimeCodeModeFrameNumbers { get; set; } = "Time code mode frame numbers";
    public string TimeCodeModeFrames { get; set; } = "Time code mode frames";
    public string TimeCodeModeTime { get; set; } = "Time code mode time";
}
