/*
 * Backs a window for browsing, filtering, editing and trying out the regex rules of one OCR
 * replace list. Initialize loads the rules from the list file into a master list. The shown Rules
 * collection is rebuilt from that list whenever the search text, the show filter or a rule's
 * enabled state changes. Edits to the find and replace boxes recompute which actions are allowed
 * and refresh a live test. The test either highlights matches of the edited pattern or runs every
 * enabled rule over the test text. Each rule change is first written through the replace list
 * object and mirrored in memory only if that call succeeds.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Features.Shared;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Dorvorio.SubtitleEdit.UiLogic.Ocr.FixEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Dorvorio.SubtitleEdit.Features.Options.WordLists;

public partial class RegexRulesViewModel : ObservableObject
{
    /// <summary>
    /// Labels for the show filter, in the index order ApplyFilter expects: 0 all, 1 enabled, 2
    /// disabled, 3 user rules.
    /// </summary>
    public IReadOnlyList<string> ShowOptions { get; }

    /// <summary>
    /// Filtered view of _allRules, replaced by a new collection on each ApplyFilter call rather
    /// than edited in place.
    /// </summary>
    [ObservableProperty] private ObservableCollection<RegexRuleItem> _rules;
    [ObservableProperty] private RegexRuleItem? _selectedRule;
    [ObservableProperty] private string _searchText;
    [ObservableProperty] private int _selectedShowIndex;
    [ObservableProperty] private string _enabledCountText;
    [ObservableProperty] private string _title;

    // editor state
    [ObservableProperty] private string _editFind;
    [ObservableProperty] private string _editReplace;
    [ObservableProperty] private bool _isPatternValid;
    [ObservableProperty] private string _patternStatus;
    [ObservableProperty] private string _editorHint;
    [ObservableProperty] private bool _canAdd;
    [ObservableProperty] private bool _canUpdate;
    [ObservableProperty] private bool _canDelete;
    [ObservableProperty] private bool _canToggle;

    // test area
    [ObservableProperty] private string _testText;
    [ObservableProperty] private bool _applyAllEnabled;
    [ObservableProperty] private string _matchInfo;
    [ObservableProperty] private IReadOnlyList<RegexTestSegment> _inputSegments;
    [ObservableProperty] private IReadOnlyList<RegexTestSegment> _outputSegments;

    public Window? Window { get; set; }

    /// <summary>
    /// Master list of every loaded rule, whatever the filter; counts, duplicate checks and
    /// apply-all testing read this list, not Rules.
    /// </summary>
    private readonly List<RegexRuleItem> _allRules = new();
    /// <summary>
    /// Null until Initialize runs; every method that persists a change returns early while it is
    /// null.
    /// </summary>
    private OcrFixReplaceList2? _replaceList;

    /// <summary>
    /// Caps each test match or replace run at one second, so a catastrophic pattern typed into the
    /// editor cannot freeze the window.
    /// </summary>
    private static readonly TimeSpan TestTimeout = TimeSpan.FromSeconds(1);

    public RegexRulesViewModel()
    {
        var lng = Se.Language.Options.WordLists;
        _rules = new ObservableCollection<RegexRuleItem>();
        _searchText = string.Empty;
        _enabledCountText = string.Empty;
        _title = string.Empty;
        _editFind = string.Empty;
        _editReplace = string.Empty;
        _patternStatus = string.Empty;
        _editorHint = string.Empty;
        _testText = string.Empty;
        _matchInfo = string.Empty;
        _inputSegments = Array.Empty<RegexTestSegment>();
        _outputSegments = Array.Empty<RegexTestSegment>();
        ShowOptions = new[] { lng.ShowAllRules, lng.ShowEnabledRules, lng.ShowDisabledRules, lng.ShowMyRules };
    }

    /// <summary>
    /// Must be called before the window is used: it loads the rules, then refreshes the filter, the
    /// counter, the editor flags and the test output, in that order.
    /// </summary>
    public void Initialize(string replaceListFileName, string languageName)
    {
        Title = string.Format(Se.Language.Options.WordLists.RegexRulesTitle, languageName);
        _replaceList = new OcrFixReplaceList2(replaceListFileName);
        _allRules.Clear();
        foreach (var rule in _replaceList.GetRegexRules())
        {
            _allRules.Add(MakeItem(rule.Find, rule.ReplaceWith, rule.IsUserRule, rule.IsEnabled));
        }

        ApplyFilter();
        UpdateEnabledCount();
        UpdateEditorState();
        UpdateTest();
    }

    /// <summary>
    /// Every item gets the same callback, so a checkbox toggle on any rule is routed through
    /// OnRuleEnabledChanging before it takes effect.
    /// </summary>
    private RegexRuleItem MakeItem(string find, string replaceWith, bool isUserRule, bool isEnabled)
    {
        return new RegexRuleItem(find, replaceWith, isUserRule, isEnabled)
        {
            EnabledChanging = OnRuleEnabledChanging,
        };
    }

    /// <summary>
    /// Persists a single rule's new enabled state and passes the result back to the item; false is
    /// returned when nothing is loaded or the save fails, with no refresh.
    /// </summary>
    private bool OnRuleEnabledChanging(RegexRuleItem item, bool enabled)
    {
        if (_replaceList == null || !_replaceList.SetRegexRuleEnabled(item.Find, item.ReplaceWith, enabled))
        {
            return false;
        }

        UpdateEnabledCount();
        // Only the enabled and disabled filters depend on this state, so only they need a rebuild,
        // letting a just-disabled rule drop out of the enabled view.
        if (SelectedShowIndex is 1 or 2)
        {
            ApplyFilter();
        }

        UpdateTest();
        return true;
    }

    /// <summary>
    /// Picking a rule copies it into the editor; clearing the selection leaves the editor text as
    /// it is and only recomputes the flags.
    /// </summary>
    partial void OnSelectedRuleChanged(RegexRuleItem? value)
    {
        if (value != null)
        {
            EditFind = value.Find;
            EditReplace = value.ReplaceWith;
        }

        UpdateEditorState();
    }

    partial void OnSearchTextChanged(string value)
    {
        ApplyFilter();
    }

    partial void OnSelectedShowIndexChanged(int value)
    {
        ApplyFilter();
    }

    partial void OnEditFindChanged(string value)
    {
        UpdateEditorState();
        UpdateTest();
    }

    partial void OnEditReplaceChanged(string value)
    {
        UpdateEditorState();
        UpdateTest();
    }

    partial void OnTestTextChanged(string value)
    {
        UpdateTest();
    }

    partial void OnApplyAllEnabledChanged(bool value)
    {
        UpdateTest();
    }

    private void ApplyFilter()
    {
        // The selection is captured before Rules is replaced, so it can be restored if the
        // selected rule survives the new filter.
        var search = SearchText.Trim();
        var selected = SelectedRule;
        IEnumerable<RegexRuleItem> filtered = _allRules.Where(r => SelectedShowIndex switch
        {
            1 => r.IsEnabled,
            2 => !r.IsEnabled,
            3 => r.IsUserRule,
            _ => true,
        });
        // The search is a case-insensitive substring test on either the pattern or the
        // replacement; a blank or whitespace-only search keeps the whole filtered set.
        if (search.Length > 0)
        {
            filtered = filtered.Where(r =>
                r.Find.Contains(search, StringComparison.OrdinalIgnoreCase) ||
                r.ReplaceWith.Contains(search, StringComparison.OrdinalIgnoreCase));
        }

        Rules = new ObservableCollection<RegexRuleItem>(filtered);
        if (selected != null && Rules.Contains(selected))
        {
            SelectedRule = selected;
        }
    }

    private void UpdateEnabledCount()
    {
        EnabledCountText = string.Format(System.Globalization.CultureInfo.CurrentCulture, Se.Language.Options.WordLists.XOfYEnabled, _allRules.Count(r => r.IsEnabled), _allRules.Count);
    }

    private void UpdateEditorState()
    {
        var lng = Se.Language.Options.WordLists;
        // An empty pattern yields no error but is still not valid, and it shows no status text.
        var error = GetPatternError(EditFind);
        IsPatternValid = EditFind.Length > 0 && error == null;
        PatternStatus = EditFind.Length == 0
            ? string.Empty
            : error == null
                ? lng.ValidPattern
                : string.Format(lng.InvalidPatternX, error);

        // Duplicate detection is an exact, case-sensitive comparison of pattern text against every
        // loaded rule.
        var existing = _allRules.Any(r => r.Find == EditFind);
        var selected = SelectedRule;
        var isDirty = selected != null && (selected.Find != EditFind || selected.ReplaceWith != EditReplace);
        CanAdd = IsPatternValid && !existing;
        // A user rule may be updated only if something changed, and a changed pattern must not
        // collide with another rule; for example, renaming a+ to b+ while b+ exists leaves this
        // false.
        CanUpdate = IsPatternValid && selected is { IsUserRule: true } && isDirty && (selected.Find == EditFind || !existing);
        CanDelete = selected is { IsUserRule: true };
        CanToggle = selected != null;

        // Editing a built-in rule never enables Update, so the hint explains why: either the new
        // pattern collides or built-in rules can only be disabled.
        if (selected is { IsUserRule: false } && isDirty)
        {
            EditorHint = existing ? lng.RuleAlreadyExists : lng.BuiltInRulesCanOnlyBeDisabled;
        }
        else if (selected == null && existing && EditFind.Length > 0)
        {
            EditorHint = lng.RuleAlreadyExists;
        }
        else
        {
            EditorHint = string.Empty;
        }
    }

    /// <summary>
    /// Builds the regex with the same Multiline option the tests use, returning the parser's
    /// message for a bad pattern and null otherwise.
    /// </summary>
    private static string? GetPatternError(string pattern)
    {
        if (pattern.Length == 0)
        {
            return null;
        }

        try
        {
            _ = new Regex(pattern, RegexOptions.Multiline);
            return null;
        }
        catch (ArgumentException ex)
        {
            return ex.Message;
        }
    }

    private void UpdateTest()
    {
        var lng = Se.Language.Options.WordLists;
        // CRLF is folded to LF so that, under Multiline, $ matches at each line end and no stray
        // carriage returns appear in the segments.
        var input = TestText.Replace("\r\n", "\n");

        if (input.Length == 0)
        {
            InputSegments = Array.Empty<RegexTestSegment>();
            OutputSegments = Array.Empty<RegexTestSegment>();
            MatchInfo = string.Empty;
            return;
        }

        // Apply-all mode chains every enabled rule in master-list order, each on the previous
        // result; changedRules counts only rules that altered the text, so two rules where only
        // the first matches report 1.
        if (ApplyAllEnabled)
        {
            var changedRules = 0;
            var text = input;
            foreach (var rule in _allRules.Where(r => r.IsEnabled))
            {
                try
                {
                    var result = Regex.Replace(text, rule.Find, rule.ReplaceWith, RegexOptions.Multiline, TestTimeout);
                    if (result != text)
                    {
                        changedRules++;
                        text = result;
                    }
                }
                catch (Exception ex) when (ex is ArgumentException or RegexMatchTimeoutException)
                {
                    // skip broken rules
                }
            }

            InputSegments = [new RegexTestSegment(input, false)];
            // The whole output is one segment, highlighted only if the combined result differs
            // from the input.
            OutputSegments = [new RegexTestSegment(text, text != input)];
            MatchInfo = string.Format(System.Globalization.CultureInfo.CurrentCulture, lng.XRulesChangedText, changedRules);
            return;
        }

        if (!IsPatternValid)
        {
            InputSegments = [new RegexTestSegment(input, false)];
            OutputSegments = Array.Empty<RegexTestSegment>();
            MatchInfo = string.Empty;
            return;
        }

        try
        {
            // Walks the matches left to right, cutting the input into plain gaps and highlighted
            // matches; each match's output segment is its replacement, with substitutions such as
            // group references expanded by Match.Result.
            var regex = new Regex(EditFind, RegexOptions.Multiline, TestTimeout);
            var matches = regex.Matches(input);
            var inputSegs = new List<RegexTestSegment>();
            var outputSegs = new List<RegexTestSegment>();
            var pos = 0;
            // Example: input a1b22 with pattern \d+ and replacement # gives input segments a, 1,
            // b, 22 and output segments a, #, b, #; pos ends at 5, so no tail is added.
            foreach (Match match in matches)
            {
                if (match.Index > pos)
                {
                    var gap = input[pos..match.Index];
                    inputSegs.Add(new RegexTestSegment(gap, false));
                    outputSegs.Add(new RegexTestSegment(gap, false));
                }

                inputSegs.Add(new RegexTestSegment(match.Value, true));
                outputSegs.Add(new RegexTestSegment(match.Result(EditReplace), true));
                // A zero-length match adds an empty highlighted segment and leaves pos unchanged.
                pos = match.Index + match.Length;
            }

            if (pos < input.Length)
            {
                var rest = input[pos..];
                inputSegs.Add(new RegexTestSegment(rest, false));
                outputSegs.Add(new RegexTestSegment(rest, false));
            }

            InputSegments = inputSegs;
            OutputSegments = outputSegs;
            MatchInfo = matches.Count switch
            {
                0 => lng.NoMatches,
                1 => lng.OneMatch,
                _ => string.Format(System.Globalization.CultureInfo.CurrentCulture, lng.XMatches, matches.Count),
            };
        }
        catch (Exception ex) when (ex is ArgumentException or RegexMatchTimeoutException)
        {
            InputSegments = [new RegexTestSegment(input, false)];
            OutputSegments = Array.Empty<RegexTestSegment>();
            MatchInfo = ex.Message;
        }
    }

    /// <summary>
    /// Rules already in the target state are skipped, and an empty change set counts as success.
    /// </summary>
    private async Task<bool> SetEnabled(IReadOnlyCollection<RegexRuleItem> items, bool enabled)
    {
        var toChange = items.Where(r => r.IsEnabled != enabled).ToList();
        if (_replaceList == null || toChange.Count == 0)
        {
            return true;
        }

        var pairs = toChange.Select(r => new KeyValuePair<string, string>(r.Find, r.ReplaceWith)).ToList();
        // All changes are saved in one batch call; if it fails, no in-memory item is changed, so
        // the list keeps matching the file.
        if (!_replaceList.SetRegexRulesEnabled(pairs, enabled))
        {
            await ShowError(_replaceList.ErrorMessage);
            return false;
        }

        foreach (var item in toChange)
        {
            item.SetEnabledWithoutSaving(enabled);
        }

        UpdateEnabledCount();
        ApplyFilter();
        UpdateTest();
        return true;
    }

    [RelayCommand]
    private async Task EnableShown()
    {
        // A snapshot is passed because SetEnabled replaces Rules during its refresh.
        await SetEnabled(Rules.ToList(), true);
    }

    [RelayCommand]
    private async Task DisableShown()
    {
        await SetEnabled(Rules.ToList(), false);
    }

    [RelayCommand]
    private async Task ToggleSelected()
    {
        if (SelectedRule is { } item)
        {
            await SetEnabled([item], !item.IsEnabled);
        }
    }

    [RelayCommand]
    private void NewRule()
    {
        // Clearing the selection first stops OnSelectedRuleChanged from reloading an old rule; the
        // two edit setters then refresh the flags and the test.
        SelectedRule = null;
        EditFind = string.Empty;
        EditReplace = string.Empty;
    }

    [RelayCommand]
    private async Task AddRule()
    {
        // Flags are recomputed here so the check below uses the current editor text.
        UpdateEditorState();
        if (_replaceList == null || !CanAdd)
        {
            return;
        }

        if (!_replaceList.AddRegexRule(EditFind, EditReplace))
        {
            await ShowError(Se.Language.Options.WordLists.UnableToAddItem);
            return;
        }

        var item = MakeItem(EditFind, EditReplace, isUserRule: true, isEnabled: true);
        _allRules.Add(item);
        // A new rule is always enabled, so a disabled-only view or an active search could hide it;
        // both are reset before the rebuild so it can be selected.
        if (SelectedShowIndex == 2)
        {
            SelectedShowIndex = 0;
        }

        SearchText = string.Empty;
        ApplyFilter();
        // Selecting the new item copies it back into the editor, which now marks it as existing
        // and disables Add.
        SelectedRule = item;
        UpdateEnabledCount();
    }

    [RelayCommand]
    private async Task UpdateRule()
    {
        UpdateEditorState();
        if (_replaceList == null || SelectedRule is not { } item || !CanUpdate)
        {
            return;
        }

        // The rule is looked up by its old pattern, which is why item.Find is only overwritten
        // after the save succeeds; the filter is not rerun, so the item stays shown.
        if (!_replaceList.UpdateUserRegexRule(item.Find, EditFind, EditReplace))
        {
            await ShowError(Se.Language.Options.WordLists.UnableToAddItem);
            return;
        }

        item.Find = EditFind;
        item.ReplaceWith = EditReplace;
        UpdateEditorState();
        UpdateTest();
    }

    [RelayCommand]
    private async Task DeleteRule()
    {
        if (_replaceList == null || SelectedRule is not { IsUserRule: true } item)
        {
            return;
        }

        if (!_replaceList.RemoveUserRegexRule(item.Find))
        {
            await ShowError(Se.Language.Options.WordLists.UnableToRemoveItem);
            return;
        }

        // The position is taken before removal so the row now in that slot is selected next;
        // deleting index 4 of 5 leaves 4 rows and clamps to index 3, and an item not in Rules
        // gives -1, which clamps to 0.
        var index = Rules.IndexOf(item);
        _allRules.Remove(item);
        ApplyFilter();
        SelectedRule = Rules.Count == 0 ? null : Rules[Math.Clamp(index, 0, Rules.Count - 1)];
        UpdateEnabledCount();
        UpdateTest();
    }

    [RelayCommand]
    private async Task CopyPattern()
    {
        if (Window != null && SelectedRule != null)
        {
            await ClipboardHelper.SetTextAsync(Window, SelectedRule.Find);
        }
    }

    [RelayCommand]
    private void Ok()
    {
        Window?.Close();
    }

    /// <summary>
    /// Without a window the error is dropped; an empty message falls back to the generic
    /// unable-to-add text.
    /// </summary>
    private async Task ShowError(string message)
    {
        if (Window == null)
        {
            return;
        }

        await MessageBox.Show(Window, Se.Language.General.Error, string.IsNullOrEmpty(message) ? Se.Language.Options.WordLists.UnableToAddItem : message, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    internal void OnKeyDown(Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Escape)
        {
            e.Handled = true;
            Window?.Close();
        }
        else if (UiUtil.IsHelp(e))
        {
            e.Handled = true;
            UiUtil.ShowHelp("features/word-lists", string.Empty);
        }
    }

    /// <summary>
    /// Space without modifiers toggles the selected rule, and Delete acts only on user rules so
    /// built-in rows keep the key for other use.
    /// </summary>
    internal void RuleListKeyDown(Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Space && e.KeyModifiers == Avalonia.Input.KeyModifiers.None)
        {
            e.Handled = true;
            ToggleSelected();
        }
        else if (e.Key == Avalonia.Input.Key.Delete && SelectedRule is { IsUserRule: true })
        {
            e.Handled = true;
            DeleteRule();
        }
    }

    /// <summary>
    /// Joins the segments' text, so the output segments give the full replaced string.
    /// </summary>
    internal static string Describe(IEnumerable<RegexTestSegment> segments)
    {
        var sb = new StringBuilder();
        foreach (var segment in segments)
        {
            sb.Append(segment.Text);
        }

        return sb.ToString();
    }
}
