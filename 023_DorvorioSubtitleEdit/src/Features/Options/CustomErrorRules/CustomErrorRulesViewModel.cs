/*
 * Loads the custom error rules and the highlight flag from the settings into an observable list,
 * lets the user add, remove and reorder rules, and writes everything back to the settings only
 * when OK is chosen. Every item enters the list through AddItem, which subscribes to its property
 * changes. Those changes, list changes and edits to the sample text all rerun UpdateTestResult, so
 * the test result always reflects the current rules. Cancel and Escape only close the window and
 * leave the settings as they were; OkPressed tells the caller which way it closed.
 */
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Features.Options.CustomErrorRules;

/// <summary>
/// The custom error rules of the settings: edited in a list, tested on a sample text, saved on OK.
/// </summary>
public partial class CustomErrorRulesViewModel : ObservableObject
{
    /// <summary>
    /// List order is kept as it is and saved in that order by Ok.
    /// </summary>
    public ObservableCollection<CustomErrorRuleItem> Rules { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedRule))]
    private CustomErrorRuleItem? _selectedRule;

    [ObservableProperty] private bool _isHighlightEnabled;
    [ObservableProperty] private string _testText = string.Empty;
    [ObservableProperty] private string _testResult = string.Empty;

    public bool HasSelectedRule => SelectedRule != null;

    public Window? Window { get; set; }

    public bool OkPressed { get; private set; }

    public CustomErrorRulesViewModel()
    {
        var general = Se.Settings.General;
        IsHighlightEnabled = general.CustomErrorRulesHighlight;
        foreach (var rule in general.CustomErrorRules)
        {
            AddItem(CustomErrorRuleItem.FromSetting(rule));
        }

        // Hooked only after the initial load, so loading the saved rules does not rerun the test
        // once per rule.
        Rules.CollectionChanged += (_, _) => UpdateTestResult();
    }

    /// <summary>
    /// An index below zero appends. Any other index inserts at that position, which must lie within
    /// 0..Count.
    /// </summary>
    private void AddItem(CustomErrorRuleItem item, int index = -1)
    {
        // every change to a rule can change what the sample text matches
        item.PropertyChanged += OnRuleChanged;
        if (index < 0)
        {
            Rules.Add(item);
        }
        else
        {
            Rules.Insert(index, item);
        }
    }

    private void OnRuleChanged(object? sender, PropertyChangedEventArgs e) => UpdateTestResult();

    partial void OnTestTextChanged(string value) => UpdateTestResult();

    /// <summary>The enabled, valid rules that match the sample text, each with its number of matches.</summary>
    private void UpdateTestResult()
    {
        // An empty sample text clears the result instead of reporting "no matches".
        if (string.IsNullOrEmpty(TestText))
        {
            TestResult = string.Empty;
            return;
        }

        var hits = new List<string>();
        foreach (var rule in Rules.Where(r => r.IsEnabled && !string.IsNullOrEmpty(r.Pattern)))
        {
            // A pattern that yields no regex is counted as zero matches, so a rule that is still
            // being typed never breaks the test.
            var regex = CustomErrorRuleMatcher.TryCreateRegex(rule.Pattern, rule.MatchCase);
            var count = regex?.Matches(TestText).Count ?? 0;
            if (count > 0)
            {
                hits.Add($"{rule}: {count.ToString(CultureInfo.CurrentCulture)}");
            }
        }

        // For example, one rule matching twice and another matching once give two lines. When no
        // rule matches, the localized "no matches" text is shown.
        TestResult = hits.Count == 0 ? Se.Language.Options.WordLists.NoMatches : string.Join(Environment.NewLine, hits);
    }

    [RelayCommand]
    private void Add()
    {
        var item = new CustomErrorRuleItem();
        AddItem(item);
        // Selecting the new item lets the editor bound to SelectedRule show it at once.
        SelectedRule = item;
    }

    [RelayCommand]
    private void Remove()
    {
        if (SelectedRule is not { } item)
        {
            return;
        }

        var index = Rules.IndexOf(item);
        // Unsubscribe first so the removed item can no longer trigger test updates.
        item.PropertyChanged -= OnRuleChanged;
        Rules.Remove(item);
        // The selection moves to the item that took the removed one's place. Removing the last of
        // 4 rules (index 3) leaves 3, and Clamp(3, 0, 2) selects the new last rule. Removing the
        // only rule clears the selection.
        SelectedRule = Rules.Count == 0 ? null : Rules[Math.Clamp(index, 0, Rules.Count - 1)];
    }

    [RelayCommand]
    private void MoveUp() => Move(-1);

    [RelayCommand]
    private void MoveDown() => Move(1);

    private void Move(int delta)
    {
        if (SelectedRule is not { } item)
        {
            return;
        }

        var index = Rules.IndexOf(item);
        var newIndex = index + delta;
        // Moving the first rule up or the last rule down does nothing.
        if (newIndex < 0 || newIndex >= Rules.Count)
        {
            return;
        }

        Rules.Move(index, newIndex);
        SelectedRule = item;
    }

    [RelayCommand]
    private void Ok()
    {
        var general = Se.Settings.General;
        general.CustomErrorRulesHighlight = IsHighlightEnabled;
        // Replaces the saved list with one setting per item, in the order shown.
        general.CustomErrorRules = Rules.Select(r => r.ToSetting()).ToList();
        OkPressed = true;
        Window?.Close();
    }

    [RelayCommand]
    private void Cancel()
    {
        Window?.Close();
    }

    /// <summary>
    /// Escape closes like Cancel, so nothing is saved.
    /// </summary>
    internal void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            Window?.Close();
        }
    }
}
