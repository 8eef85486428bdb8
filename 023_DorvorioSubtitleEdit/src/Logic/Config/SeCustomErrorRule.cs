namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// A user's rule that marks subtitle text matching a regular expression in a colour.
/// </summary>
public class SeCustomErrorRule
{
    /// <summary>Colour of a rule with none of its own, as #RRGGBBAA.</summary>
    public const string DefaultColor = "#FF6347FF";

    public bool Enabled { get; set; } = true;
    public string Name { get; set; } = string.Empty;
    public string Pattern { get; set; } = string.Empty;
    public bool MatchCase { get; set; }
    public string Color { get; set; } = DefaultColor;
}
