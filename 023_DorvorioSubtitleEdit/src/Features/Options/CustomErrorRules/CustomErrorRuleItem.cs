/*
 * Bindable view-model for one custom error rule that converts to and from the stored
 * SeCustomErrorRule setting. Editing the pattern or the case flag re-runs validation, so
 * IsPatternValid stays current.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Options.CustomErrorRules;

public partial class CustomErrorRuleItem : ObservableObject
{
    [ObservableProperty] private bool _isEnabled;
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _pattern;
    [ObservableProperty] private bool _matchCase;
    [ObservableProperty] private Color _color;
    [ObservableProperty] private bool _isPatternValid;

    public CustomErrorRuleItem()
    {
        _isEnabled = true;
        _name = string.Empty;
        _pattern = string.Empty;
        _color = SeCustomErrorRule.DefaultColor.FromHexToColor();
        _isPatternValid = true;
    }

    public static CustomErrorRuleItem FromSetting(SeCustomErrorRule rule)
    {
        var item = new CustomErrorRuleItem
        {
            IsEnabled = rule.Enabled,
        };
        // Null name or pattern from settings become empty strings, so these fields never hold
        // null.
        item.Name = rule.Name ?? string.Empty;
        item.Pattern = rule.Pattern ?? string.Empty;
        item.MatchCase = rule.MatchCase;
        item.Color = string.IsNullOrEmpty(rule.Color) ? SeCustomErrorRule.DefaultColor.FromHexToColor() : rule.Color.FromHexToColor();
        // Called explicitly because a setter given the value the field already has raises no
        // change hook, so an empty pattern with MatchCase off would never be validated.
        item.Validate();
        return item;
    }

    public SeCustomErrorRule ToSetting()
    {
        return new SeCustomErrorRule
        {
            Enabled = IsEnabled,
            Name = Name.Trim(),
            Pattern = Pattern,
            MatchCase = MatchCase,
            Color = Color.FromColorToHex(true),
        };
    }

    private void Validate()
    {
        // An empty pattern counts as valid; any other pattern is valid only if a regex builds with
        // the current case setting.
        IsPatternValid = string.IsNullOrEmpty(Pattern) || CustomErrorRuleMatcher.TryCreateRegex(Pattern, MatchCase) != null;
    }

    public override string ToString()
    {
        // A blank name falls back to the pattern for display.
        return string.IsNullOrWhiteSpace(Name) ? Pattern : Name;
    }

    partial void OnPatternChanged(string value)
    {
        Validate();
    }

    partial void OnMatchCaseChanged(bool value)
    {
        Validate();
    }
}
