using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace Dorvorio.SubtitleEdit.Features.Options.WordLists;

/// <summary>
/// One regular expression rule of the OCR replace list as the rules window lists it.
/// </summary>
public partial class RegexRuleItem : ObservableObject
{
    [ObservableProperty] private string _find;
    [ObservableProperty] private string _replaceWith;

    private bool _isEnabled;

    public bool IsUserRule { get; }

    /// <summary>
    /// Asked before the enabled state changes through <see cref="IsEnabled"/>; returning false keeps the old state.
    /// </summary>
    public Func<RegexRuleItem, bool, bool>? EnabledChanging { get; set; }

    public RegexRuleItem(string find, string replaceWith, bool isUserRule, bool isEnabled)
    {
        _find = find;
        _replaceWith = replaceWith;
        IsUserRule = isUserRule;
        _isEnabled = isEnabled;
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            if (_isEnabled == value)
            {
                return;
            }

            // The new state is in place while the hook stores it, so counts and filters it updates see it; a
            // refused change is taken back.
            _isEnabled = value;
            if (EnabledChanging != null && !EnabledChanging(this, value))
            {
                _isEnabled = !value;
            }

            OnPropertyChanged();
        }
    }

    /// <summary>Sets the state when it is already stored.</summary>
    public void SetEnabledWithoutSaving(bool enabled)
    {
        SetProperty(ref _isEnabled, enabled, nameof(IsEnabled));
    }

    public override string ToString() => $"{Find} → {ReplaceWith}";
}

/// <summary>
/// A piece of the test text, marked when a match (or its replacement) produced it.
/// </summary>
public sealed record RegexTestSegment(string Text, bool IsMatch);
