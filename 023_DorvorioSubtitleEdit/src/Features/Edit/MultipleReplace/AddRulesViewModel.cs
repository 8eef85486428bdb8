/*
 * Backs a dialog that collects a batch of find and replace rules for one category. The user enters
 * a find text, a replacement and match options. Each Add, and an Ok while find text is still
 * pending, turns the current inputs into an active rule and appends it to Rules. Every change to
 * Rules refreshes the RulesInfo count text. Entries can be removed, or pulled back into the inputs
 * for editing. The view supplies Window and FocusFindWhat and routes its key events to the three
 * key handlers; OkPressed and Rules hold the outcome once the window closes.
 */
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Features.Shared;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Dorvorio.SubtitleEdit.Features.Edit.MultipleReplace
{
    public partial class AddRulesViewModel : ObservableObject
    {
        public ObservableCollection<MultipleReplaceRule> Rules { get; }

        [ObservableProperty]
        public partial string FindWhat { get; set; }

        [ObservableProperty]
        public partial string ReplaceWith { get; set; }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsWholeWordEnabled))]
        public partial bool IsRegularExpression { get; set; }

        [ObservableProperty]
        public partial bool IsCaseSensitive { get; set; }

        [ObservableProperty]
        public partial bool IsCaseInsensitive { get; set; }

        [ObservableProperty]
        public partial bool IsWholeWord { get; set; }

        /// <summary>
        /// Whole-word matching applies only to plain-text rules. The NotifyPropertyChangedFor
        /// attribute on IsRegularExpression re-raises this property whenever that flag changes.
        /// MakeRule also clears WholeWord for regular expression rules.
        /// </summary>
        public bool IsWholeWordEnabled => !IsRegularExpression;

        [ObservableProperty]
        public partial MultipleReplaceRule? SelectedRule { get; set; }

        [ObservableProperty]
        public partial string RulesInfo { get; set; }

        public Avalonia.Controls.Window? Window { get; set; }

        public bool OkPressed { get; private set; }

        public string Title { get; private set; }

        public Action? FocusFindWhat { get; set; }

        public AddRulesViewModel()
        {
            FindWhat = string.Empty;
            ReplaceWith = string.Empty;
            IsCaseInsensitive = true;
            Rules = new ObservableCollection<MultipleReplaceRule>();
            // Subscribing here means every add or remove updates the count text, including those
            // made by RemoveSelected, EditSelected and Ok.
            Rules.CollectionChanged += (_, _) => UpdateRulesInfo();
            RulesInfo = string.Empty;
            Title = Se.Language.Edit.MultipleReplace.AddRules;

            UpdateRulesInfo();
        }

        public void Initialize(string categoryName, MultipleReplaceType type, bool wholeWord)
        {
            Title = string.Format(Se.Language.Edit.MultipleReplace.AddRulesToX, categoryName);
            SetType(type);
            IsWholeWord = wholeWord;
        }

        /// <summary>
        /// Regular expression takes precedence over the case flags. Otherwise only IsCaseSensitive
        /// decides, so when both case flags are false the type is still CaseInsensitive.
        /// </summary>
        public MultipleReplaceType Type
        {
            get
            {
                if (IsRegularExpression) return MultipleReplaceType.RegularExpression;
                return IsCaseSensitive ? MultipleReplaceType.CaseSensitive : MultipleReplaceType.CaseInsensitive;
            }
        }

        /// <summary>
        /// Exactly one flag ends up true, so the three options behave like a radio group. For
        /// example, RegularExpression leaves both case flags false.
        /// </summary>
        private void SetType(MultipleReplaceType type)
        {
            IsRegularExpression = type == MultipleReplaceType.RegularExpression;
            IsCaseSensitive = type == MultipleReplaceType.CaseSensitive;
            IsCaseInsensitive = type == MultipleReplaceType.CaseInsensitive;
        }

        private void UpdateRulesInfo()
        {
            RulesInfo = string.Format(Se.Language.Edit.MultipleReplace.XRules, Rules.Count);
        }

        [RelayCommand]
        private void Add()
        {
            // An empty find text adds nothing, but focus still returns to the find box so the user
            // can keep typing.
            if (!string.IsNullOrEmpty(FindWhat))
            {
                Rules.Add(MakeRule());
                FindWhat = string.Empty;
                ReplaceWith = string.Empty;
            }

            FocusFindWhat?.Invoke();
        }

        private MultipleReplaceRule MakeRule()
        {
            return new MultipleReplaceRule
            {
                Active = true,
                Find = FindWhat,
                ReplaceWith = ReplaceWith ?? string.Empty,
                Description = string.Empty,
                Type = Type,
                WholeWord = IsWholeWord && !IsRegularExpression
            };
        }

        [RelayCommand]
        private void RemoveSelected()
        {
            var rule = SelectedRule;
            if (rule == null)
            {
                return;
            }

            // The index is taken before removal so the selection moves to the item that slid into
            // the removed slot. Removing index 4 of five items leaves four, and Min(4, 3) selects
            // the new last item, index 3.
            var index = Rules.IndexOf(rule);
            Rules.Remove(rule);
            if (Rules.Count > 0)
            {
                SelectedRule = Rules[Math.Min(index, Rules.Count - 1)];
            }
        }

        [RelayCommand]
        private void EditSelected()
        {
            var rule = SelectedRule;
            if (rule == null)
            {
                return;
            }

            // The rule leaves the list at once. It returns only when the inputs are added again,
            // and then it lands at the end of the list rather than at its old position.
            Rules.Remove(rule);
            FindWhat = rule.Find;
            ReplaceWith = rule.ReplaceWith;
            SetType(rule.Type);
            IsWholeWord = rule.WholeWord;
            FocusFindWhat?.Invoke();
        }

        [RelayCommand]
        private void Ok()
        {
            // Text still sitting in the inputs is kept as a rule, so the user need not press Add
            // before Ok.
            if (!string.IsNullOrEmpty(FindWhat))
            {
                Rules.Add(MakeRule());
                FindWhat = string.Empty;
                ReplaceWith = string.Empty;
            }

            OkPressed = true;
            Window?.Close();
        }

        [RelayCommand]
        private async Task Cancel()
        {
            // A confirmation is shown only when rules have been collected and there is a window to
            // own the message box; otherwise the dialog closes directly. OkPressed stays false on
            // every cancel path.
            if (Rules.Count > 0 && Window != null)
            {
                var result = await MessageBox.Show(
                    Window,
                    Se.Language.General.DiscardChangesTitle,
                    string.Format(Se.Language.Edit.MultipleReplace.DiscardXRules, Rules.Count),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            Window?.Close();
        }

        internal void OnKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // Cancel is async. Its task is discarded so the key handler returns immediately
                // while the prompt is still open.
                _ = Cancel();
                return;
            }

            if (UiUtil.IsHelp(e))
            {
                e.Handled = true;
                UiUtil.ShowHelp("features/edit", "multiple-replace");
                return;
            }

            // The pattern matches only when the whole modifier set is exactly Control or exactly
            // Meta, so Ctrl+Shift+Enter does not confirm.
            if (e.Key == Key.Enter && e.KeyModifiers is KeyModifiers.Control or KeyModifiers.Meta)
            {
                e.Handled = true;
                Ok();
            }
        }

        internal void OnEntryKeyDown(object? sender, KeyEventArgs e)
        {
            // Only unmodified Enter adds a rule here. Modified Enter is left unhandled by this
            // method, so Ctrl+Enter is not consumed as Add.
            if (e.Key == Key.Enter && e.KeyModifiers == KeyModifiers.None)
            {
                e.Handled = true;
                Add();
            }
        }

        internal void OnListKeyDown(object? sender, KeyEventArgs e)
        {
            // In the list, Delete removes the selected rule and plain Enter moves it back into the
            // inputs for editing.
            if (e.Key == Key.Delete && e.KeyModifiers == KeyModifiers.None)
            {
                e.Handled = true;
                RemoveSelected();
                return;
            }

            if (e.Key == Key.Enter && e.KeyModifiers == KeyModifiers.None)
            {
                e.Handled = true;
                EditSelected();
            }
        }
    }
}
