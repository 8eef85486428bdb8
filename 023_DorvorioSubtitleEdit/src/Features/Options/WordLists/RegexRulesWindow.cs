/*
 * Builds a two-pane dialog for browsing and editing a list of regex find-and-replace rules, wired
 * almost entirely through bindings to a RegexRulesViewModel. The left pane holds a search box, a
 * filter combo, the rule list with a context menu, and buttons that enable or disable every shown
 * rule. The right pane holds pattern and replacement boxes with insert chips, a pattern validity
 * line, add, update and delete buttons, and a test area that previews matches and results. The
 * view model is the shared state: the window registers itself on it and forwards key presses to
 * it. It also listens to its PropertyChanged event to scroll the selection into view, recolour the
 * status line and re-render the preview segments.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;
using Optris.Icons.Avalonia;
using System.Collections.Generic;
using config = Dorvorio.SubtitleEdit.Logic.Config.Se;

namespace Dorvorio.SubtitleEdit.Features.Options.WordLists;

public class RegexRulesWindow : Window
{
    /// <summary>
    /// A comma-separated family list, so the first of these monospace fonts installed on the
    /// machine is used; all pattern, replacement and preview text uses it so regex characters line
    /// up.
    /// </summary>
    private static readonly FontFamily MonoFont = new FontFamily("Cascadia Mono,Consolas,Menlo,Monaco,monospace");
    /// <summary>
    /// Shared by every window instance; RefreshStatus paints the status icon and text with the
    /// valid or invalid brush according to IsPatternValid.
    /// </summary>
    private static readonly IBrush ValidBrush = EditorChrome.Themed(Color.Parse("#4ec98a"), Color.Parse("#1f8a52"));
    private static readonly IBrush InvalidBrush = EditorChrome.Themed(Color.Parse("#f07a82"), Color.Parse("#c8323d"));
    /// <summary>
    /// Text colour for the badge shown on rows whose item is a user rule.
    /// </summary>
    private static readonly IBrush UserBadgeBrush = EditorChrome.Themed(Color.Parse("#7fa8f0"), Color.Parse("#2f5fb8"));
    /// <summary>
    /// Bound to each list row's opacity in MakeRuleTemplate, so disabled rules are drawn at half
    /// strength while staying clickable.
    /// </summary>
    private static readonly IValueConverter EnabledToOpacity = new FuncValueConverter<bool, double>(enabled => enabled ? 1.0 : 0.5);

    /// <summary>
    /// Kept only so OnKeyDown can forward key events to the view model.
    /// </summary>
    private readonly RegexRulesViewModel _vm;

    public RegexRulesWindow(RegexRulesViewModel vm)
    {
        UiUtil.InitializeWindow(this, GetType().Name);
        Title = vm.Title;
        CanResize = true;
        Width = 1100;
        Height = 780;
        MinWidth = 820;
        MinHeight = 540;
        EditorChrome.ApplyWindow(this,
            EditorWindowStyles.TextFields |
            EditorWindowStyles.FieldStates |
            EditorWindowStyles.AutoComplete |
            EditorWindowStyles.TimeCodes |
            EditorWindowStyles.FadeDisabledPrimary |
            EditorWindowStyles.CompactListRows);

        _vm = vm;
        // Gives the view model a reference to this window. DataContext is then set so every
        // name-based binding below resolves against the view model.
        vm.Window = this;
        DataContext = vm;

        var language = config.Language.Options.WordLists;

        var header = new Border { Child = EditorChrome.MakeDialogHeader(vm.Title, language.RegexRulesDescription), BorderBrush = EditorChrome.LineBrush, BorderThickness = new Thickness(0, 0, 0, 1) };

        // The list box comes back through the out parameter because the constructor still needs it
        // to scroll to the selection and to take first focus.
        var rulesPane = MakeRulesPane(vm, out var listBox);
        var editorPane = MakeEditorPane(vm);

        var workArea = new Grid();
        // The two panes share width 11:9, each no narrower than 380. At the default 1100 width,
        // that gives roughly 605 and 495 before margins and borders.
        workArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(11, GridUnitType.Star), MinWidth = 380 });
        workArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star), MinWidth = 380 });
        workArea.Add(rulesPane, 0, 0);
        // Only a left border is drawn, giving a single dividing line between the rules pane and
        // the editor pane.
        workArea.Add(new Border { Child = editorPane, BorderBrush = EditorChrome.LineBrush, BorderThickness = new Thickness(1, 0, 0, 0) }, 0, 1);

        var layout = new Grid();
        // The header row sizes to its content, and the work area takes all remaining height.
        layout.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        layout.RowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
        layout.Add(header, 0);
        layout.Add(workArea, 1);

        var okButton = UiUtil.MakeButtonOk(vm.OkCommand);
        okButton.Classes.Add("primary");
        // Status text on the leading side of the button bar, bound by name to EnabledCountText.
        var countText = EditorChrome.MakeStatusText(nameof(RegexRulesViewModel.EnabledCountText));

        Content = EditorChrome.MakeRoot(layout,
            EditorChrome.MakeDockedButtonBar(
                leading: countText,
                trailing: new Control[] { okButton }), hasTitleBar: true);

        // When SelectedRule changes from the view model side, for example after a rule is added,
        // the list scrolls so the selected item is visible. A null selection is skipped by the
        // property pattern.
        vm.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(RegexRulesViewModel.SelectedRule) && vm.SelectedRule is { } selected)
            {
                listBox.ScrollIntoView(selected);
            }
        };

        // Keyboard focus lands on the rule list the first time the window is activated.
        UiUtil.FocusOnFirstActivation(this, listBox);
        Loaded += (_, _) => UiUtil.RestoreWindowPosition(this);
        Closing += (_, _) => UiUtil.SaveWindowPosition(this);
    }

    /// <summary>
    /// Builds the left pane in four rows: section header with count badge, search and filter
    /// toolbar, the star-sized list, and the bulk action row. The list is handed back through the
    /// out parameter.
    /// </summary>
    private static Grid MakeRulesPane(RegexRulesViewModel vm, out ListBox listBox)
    {
        var language = config.Language.Options.WordLists;

        var searchBox = EditorChrome.MakeSearchBox(vm, nameof(RegexRulesViewModel.SearchText), config.Language.General.Search);
        searchBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        // The filter combo shows ShowOptions and binds its selected index two-way to
        // SelectedShowIndex, so the view model decides which rules the list receives.
        var filterComboBox = new ComboBox
        {
            ItemsSource = vm.ShowOptions,
            [!SelectingItemsControl.SelectedIndexProperty] = new Binding(nameof(RegexRulesViewModel.SelectedShowIndex)) { Mode = BindingMode.TwoWay },
            MinWidth = 130,
            VerticalAlignment = VerticalAlignment.Center,
        };
        AutomationProperties.SetName(filterComboBox, config.Language.General.Filter);

        var toolbar = new Grid { ColumnSpacing = 8 };
        toolbar.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
        toolbar.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        toolbar.Add(searchBox, 0, 0);
        toolbar.Add(filterComboBox, 0, 1);

        // Items flow one way from Rules, while selection binds two-way, so both a click in the
        // list and a change in the view model move the highlighted rule.
        listBox = new ListBox
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding(nameof(RegexRulesViewModel.Rules)) { Mode = BindingMode.OneWay },
            [!SelectingItemsControl.SelectedItemProperty] = new Binding(nameof(RegexRulesViewModel.SelectedRule)) { Mode = BindingMode.TwoWay },
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            ItemTemplate = MakeRuleTemplate(),
        };
        AutomationProperties.SetName(listBox, language.RegexRules);
        // Every key pressed in the list goes to RuleListKeyDown, which decides what the key does.
        listBox.KeyDown += (_, e) => vm.RuleListKeyDown(e);

        var contextMenu = new MenuFlyout();
        // One item toggles the selected rule either way. On a MenuItem, InputGesture only shows
        // the shortcut text in the menu; it does not register a key binding.
        contextMenu.Items.Add(new MenuItem { Header = $"{language.EnableRule} / {language.DisableRule}", Command = vm.ToggleSelectedCommand, InputGesture = new KeyGesture(Key.Space) });
        contextMenu.Items.Add(new MenuItem { Header = language.CopyPattern, Command = vm.CopyPatternCommand });
        contextMenu.Items.Add(new Separator());
        var deleteMenu = new MenuItem { Header = language.DeleteRule, Command = vm.DeleteRuleCommand, InputGesture = new KeyGesture(Key.Delete) };
        // The delete item's enabled state follows CanDelete, matching the delete button in the
        // editor pane.
        deleteMenu.Bind(InputElement.IsEnabledProperty, new Binding(nameof(RegexRulesViewModel.CanDelete)));
        contextMenu.Items.Add(deleteMenu);
        listBox.ContextFlyout = contextMenu;
        UiUtil.AttachMacContextFlyoutHandler(listBox);

        // These act on the rules currently shown, as the EnableShown and DisableShown labels
        // suggest, so a filter or search narrows what they touch.
        var enableShown = EditorChrome.MakeTextToolButton("mdi-check-circle", language.EnableShown, vm.EnableShownCommand);
        var disableShown = EditorChrome.MakeTextToolButton("mdi-card-remove-outline", language.DisableShown, vm.DisableShownCommand);
        var bulkRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        bulkRow.Children.Add(enableShown);
        bulkRow.Children.Add(disableShown);

        // The badge binds to Rules.Count, so it counts the rules the list is showing rather than
        // every rule.
        var countBadge = EditorChrome.MakeCountBadge(new Binding($"{nameof(RegexRulesViewModel.Rules)}.Count") { Mode = BindingMode.OneWay });

        var pane = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(1, GridUnitType.Star)),
                new RowDefinition(GridLength.Auto),
            },
            RowSpacing = 10,
            Margin = new Thickness(14, 12, 14, 14),
        };
        pane.Add(EditorChrome.MakeSectionHeaderRow(language.RegexRules, countBadge), 0);
        pane.Add(toolbar, 1);
        pane.Add(EditorChrome.MakeCompactListFrame(listBox, fillHeight: true), 2);
        pane.Add(bulkRow, 3);
        return pane;
    }

    /// <summary>
    /// Each row shows a checkbox, the find pattern, an arrow, the replacement and an optional
    /// user-rule badge. The badge visibility and the tooltip are read from the item once when the
    /// row is built, not bound. Recycling is therefore turned off, because a reused row would keep
    /// the badge and tooltip of the item it was first built for.
    /// </summary>
    private static FuncDataTemplate<RegexRuleItem> MakeRuleTemplate()
    {
        return new FuncDataTemplate<RegexRuleItem>((item, _) =>
        {
            var enabledCheckBox = new CheckBox
            {
                MinWidth = 0,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                [!ToggleButton.IsCheckedProperty] = new Binding(nameof(RegexRuleItem.IsEnabled)) { Mode = BindingMode.TwoWay },
                [!AutomationProperties.NameProperty] = new Binding(nameof(RegexRuleItem.Find)),
            };
            var findText = MakeMonoText(nameof(RegexRuleItem.Find));
            var arrow = new Icon { Value = "mdi-arrow-right-thick", FontSize = 11, Foreground = EditorChrome.DimTextBrush, VerticalAlignment = VerticalAlignment.Center };
            var replaceText = MakeMonoText(nameof(RegexRuleItem.ReplaceWith));
            replaceText.Foreground = EditorChrome.DimTextBrush;
            // Visible only when the item is non-null and marked as a user rule. A null item gives
            // false and hides it.
            Control userBadge = new Border
            {
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(6, 1),
                Background = EditorChrome.AccentSoftBrush,
                VerticalAlignment = VerticalAlignment.Center,
                IsVisible = item?.IsUserRule == true,
                Child = new TextBlock
                {
                    Text = config.Language.Options.WordLists.MyRule,
                    FontSize = UiUtil.ScaledFontSize(10.5),
                    FontWeight = FontWeight.SemiBold,
                    Foreground = UserBadgeBrush,
                },
            };

            var row = new Grid { ColumnSpacing = 8 };
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            // Star widths of 3 and 2 give the pattern 60% and the replacement 40% of the space
            // left after the checkbox, arrow and badge. Both trim with an ellipsis when too long.
            row.ColumnDefinitions.Add(new ColumnDefinition(3, GridUnitType.Star));
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            row.ColumnDefinitions.Add(new ColumnDefinition(2, GridUnitType.Star));
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            // Opacity follows IsEnabled through the converter: 1.0 when enabled, 0.5 when
            // disabled.
            row[!Visual.OpacityProperty] = new Binding(nameof(RegexRuleItem.IsEnabled)) { Converter = EnabledToOpacity };
            row.Add(enabledCheckBox, 0, 0);
            row.Add(findText, 0, 1);
            row.Add(arrow, 0, 2);
            row.Add(replaceText, 0, 3);
            row.Add(userBadge, 0, 4);
            // The tooltip shows the item's string form and is null when there is no item.
            ToolTip.SetTip(row, item?.ToString());
            return row;
        }, supportsRecycling: false);
    }

    /// <summary>
    /// Creates a one-line monospace text bound by name to the given property, trimmed with an
    /// ellipsis rather than wrapped so each rule row keeps one line.
    /// </summary>
    private static TextBlock MakeMonoText(string property)
    {
        var text = new TextBlock { FontFamily = MonoFont, FontSize = UiUtil.ScaledFontSize(12), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        text[!TextBlock.TextProperty] = new Binding(property);
        return text;
    }

    /// <summary>
    /// Builds the right pane as a scrolling stack of a rule section and a test section. It
    /// subscribes to the view model so the status line and both previews redraw when their source
    /// properties change.
    /// </summary>
    private Grid MakeEditorPane(RegexRulesViewModel vm)
    {
        var language = config.Language.Options.WordLists;
        var regexHelpers = config.Language.Edit.RegularExpressionContextMenu;

        // The pattern box is taller than the replacement box (56 versus 34 minimum) since patterns
        // tend to be longer.
        var patternBox = MakeMonoTextBox(nameof(RegexRulesViewModel.EditFind), language.Pattern, minHeight: 56);
        RegexContextFlyout.Attach(patternBox, vm, () => true);
        var replaceBox = MakeMonoTextBox(nameof(RegexRulesViewModel.EditReplace), config.Language.General.ReplaceWith, minHeight: 34);

        // Each chip inserts Before + selection + After. Selecting "abc" and clicking "( )" turns
        // it into "(abc)", while single-token chips such as "^" just insert at the caret. The
        // "\x22" chip inserts the regex hex escape for a double quote.
        var patternHelpers = MakeHelperChips(patternBox,
        [
            new InsertHelper("^", "^", string.Empty, language.StartOfLine),
            new InsertHelper("$", "$", string.Empty, language.EndOfLine),
            new InsertHelper(@"\b", @"\b", string.Empty, regexHelpers.WordBoundary),
            new InsertHelper(@"\s", @"\s", string.Empty, regexHelpers.AnyWhitespace),
            new InsertHelper(@"\S", @"\S", string.Empty, regexHelpers.NonSpaceCharacter),
            new InsertHelper(@"\w", @"\w", string.Empty, language.WordCharacter),
            new InsertHelper(@"\d", @"\d", string.Empty, regexHelpers.AnyDigit),
            new InsertHelper(".", ".", string.Empty, regexHelpers.AnyCharacter),
            new InsertHelper("*", "*", string.Empty, regexHelpers.ZeroOrMore),
            new InsertHelper("+", "+", string.Empty, regexHelpers.OneOrMore),
            new InsertHelper("?", "?", string.Empty, language.Optional),
            new InsertHelper("|", "|", string.Empty, language.Either),
            new InsertHelper("( )", "(", ")", language.CaptureGroup),
            new InsertHelper("[ ]", "[", "]", regexHelpers.InCharacterGroup),
            new InsertHelper("[^ ]", "[^", "]", regexHelpers.NotInCharacterGroup),
            new InsertHelper(@"\x22", @"\x22", string.Empty, language.StraightQuote),
        ]);
        // The description for $2 is made by replacing every "1" in the $1 description. It only
        // reads correctly if the localized text contains exactly one digit 1.
        var replaceHelpers = MakeHelperChips(replaceBox,
        [
            new InsertHelper("$1", "$1", string.Empty, language.CaptureGroupReference),
            new InsertHelper("$2", "$2", string.Empty, language.CaptureGroupReference.Replace("1", "2")),
            new InsertHelper("$&", "$&", string.Empty, language.WholeMatch),
        ]);

        var statusIcon = new Icon { FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
        var statusText = new TextBlock { FontSize = UiUtil.ScaledFontSize(11.5), VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
        statusText[!TextBlock.TextProperty] = new Binding(nameof(RegexRulesViewModel.PatternStatus));
        var statusRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        statusRow.Children.Add(statusIcon);
        statusRow.Children.Add(statusText);
        // Colours the icon and text together by validity and swaps the icon between a check mark
        // and an alert. The whole row is hidden while PatternStatus is null or empty.
        void RefreshStatus()
        {
            var brush = vm.IsPatternValid ? ValidBrush : InvalidBrush;
            statusIcon.Value = vm.IsPatternValid ? "mdi-check-circle" : "mdi-alert";
            statusIcon.Foreground = brush;
            statusText.Foreground = brush;
            statusRow.IsVisible = !string.IsNullOrEmpty(vm.PatternStatus);
        }

        // The hint starts with no text; both its text and its visibility come from EditorHint, so
        // it is hidden whenever the hint is empty.
        var hintText = EditorChrome.MakeHint(null!);
        hintText.Bind(TextBlock.TextProperty, new Binding(nameof(RegexRulesViewModel.EditorHint)));
        hintText.Bind(Visual.IsVisibleProperty, new Binding(nameof(RegexRulesViewModel.EditorHint)) { Converter = StringConverters.IsNotNullOrEmpty });

        var newRuleButton = EditorChrome.MakeTextToolButton("mdi-invoice-text-plus", language.NewRule, vm.NewRuleCommand);
        // EnabledBy ties each button's IsEnabled to the named view model flag (CanAdd, CanUpdate,
        // CanDelete), separately from the commands themselves.
        var addButton = EditorChrome.EnabledBy(EditorChrome.MakeActionButton("mdi-plus", language.AddAsNewRule, vm.AddRuleCommand, null), vm, nameof(RegexRulesViewModel.CanAdd));
        addButton.Classes.Add("primary");
        var updateButton = EditorChrome.EnabledBy(EditorChrome.MakeActionButton("mdi-content-save", language.UpdateRule, vm.UpdateRuleCommand, null), vm, nameof(RegexRulesViewModel.CanUpdate));
        var deleteButton = EditorChrome.EnabledBy(EditorChrome.MakeActionButton("mdi-trash-can-outline", language.DeleteRule, vm.DeleteRuleCommand, null), vm, nameof(RegexRulesViewModel.CanDelete));
        var ruleButtons = new WrapPanel { Orientation = Orientation.Horizontal, ItemSpacing = 6, LineSpacing = 6 };
        ruleButtons.Children.Add(newRuleButton);
        ruleButtons.Children.Add(addButton);
        ruleButtons.Children.Add(updateButton);
        ruleButtons.Children.Add(deleteButton);

        var ruleContent = new StackPanel { Spacing = 8 };
        ruleContent.Children.Add(EditorChrome.MakeDimLabel(language.Pattern, new Thickness(0)));
        ruleContent.Children.Add(patternBox);
        ruleContent.Children.Add(statusRow);
        ruleContent.Children.Add(patternHelpers);
        ruleContent.Children.Add(EditorChrome.MakeDimLabel(config.Language.General.ReplaceWith, new Thickness(0, 4, 0, 0)));
        ruleContent.Children.Add(replaceBox);
        ruleContent.Children.Add(replaceHelpers);
        ruleContent.Children.Add(hintText);
        ruleContent.Children.Add(ruleButtons);
        var ruleSection = EditorChrome.MakeEditorSection(language.Rule, ruleContent, null, true);

        // Multi-line test input, wrapping and capped at 120 pixels high, bound two-way to
        // TestText.
        var testBox = new TextBox
        {
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
            FontFamily = MonoFont,
            MinHeight = 64,
            MaxHeight = 120,
            PlaceholderText = language.TestTextPlaceholder,
            [!TextBox.TextProperty] = new Binding(nameof(RegexRulesViewModel.TestText)) { Mode = BindingMode.TwoWay },
        };
        var testAreaBox = EditorChrome.AsTextArea(testBox);
        AutomationProperties.SetName(testAreaBox, language.TestText);
        // The switch binds to ApplyAllEnabled, which selects between testing the current pattern
        // and running all enabled rules.
        var applyAllSwitchRow = EditorChrome.MakeSwitchRow(nameof(RegexRulesViewModel.ApplyAllEnabled), language.ApplyAllEnabledRules);

        // Two selectable preview blocks, filled by RenderSegments: one from InputSegments (the
        // matches view) and one from OutputSegments (the result view).
        var matchesView = MakePreviewBlock();
        var resultView = MakePreviewBlock();

        // The match info badge sits in the test section's header and is hidden while MatchInfo is
        // empty.
        var matchInfo = EditorChrome.MakeCountBadge(new Binding(nameof(RegexRulesViewModel.MatchInfo)));
        matchInfo.Bind(Visual.IsVisibleProperty, new Binding(nameof(RegexRulesViewModel.MatchInfo)) { Converter = StringConverters.IsNotNullOrEmpty });
        var matchesLabel = EditorChrome.MakeDimLabel(language.Matches, new Thickness(0, 2, 0, 0));
        var matchesFrame = MakePreviewFrame(matchesView);
        // With all enabled rules applied, the single-pattern match preview and its label are
        // hidden and only the result preview remains. One binding object drives both visibility
        // properties.
        var notApplyAll = new Binding(nameof(RegexRulesViewModel.ApplyAllEnabled)) { Converter = BoolConverters.Not };
        matchesLabel.Bind(Visual.IsVisibleProperty, notApplyAll);
        matchesFrame.Bind(Visual.IsVisibleProperty, notApplyAll);

        var testContent = new StackPanel { Spacing = 8 };
        testContent.Children.Add(testAreaBox);
        testContent.Children.Add(applyAllSwitchRow);
        testContent.Children.Add(matchesLabel);
        testContent.Children.Add(matchesFrame);
        testContent.Children.Add(EditorChrome.MakeDimLabel(language.Result, new Thickness(0, 2, 0, 0)));
        testContent.Children.Add(MakePreviewFrame(resultView));
        var testSection = EditorChrome.MakeEditorSection(language.TestText, testContent, matchInfo, false);

        // The handler is a local function, so it closes over the status controls and preview
        // blocks created in this call.
        vm.PropertyChanged += OnViewModelPropertyChanged;

        void OnViewModelPropertyChanged(object? _, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only four properties need manual work here, because the previews are built from
            // inline runs and the status colours are picked in code; everything else updates
            // through bindings.
            switch (e.PropertyName)
            {
                case nameof(RegexRulesViewModel.IsPatternValid):
                case nameof(RegexRulesViewModel.PatternStatus):
                    RefreshStatus();
                    break;
                case nameof(RegexRulesViewModel.InputSegments):
                    RenderSegments(matchesView, vm.InputSegments);
                    break;
                case nameof(RegexRulesViewModel.OutputSegments):
                    RenderSegments(resultView, vm.OutputSegments);
                    break;
            }
        }

        // PropertyChanged only reports later changes, so the status line and both previews are
        // drawn once here from the view model's current values.
        RefreshStatus();
        RenderSegments(matchesView, vm.InputSegments);
        RenderSegments(resultView, vm.OutputSegments);

        // Horizontal scrolling is disabled so the wrapping text boxes, chip panels and previews
        // reflow to the pane width instead of growing sideways.
        var scroll = new ScrollViewer
        {
            Content = new StackPanel { Children = { ruleSection, testSection } },
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
        };
        return new Grid { Children = { scroll } };
    }

    /// <summary>
    /// Creates a monospace text box that wraps visually but does not accept Return, so the value
    /// stays one line. UpdateSourceTrigger is PropertyChanged, so each keystroke reaches the view
    /// model instead of waiting for focus loss.
    /// </summary>
    private static TextBox MakeMonoTextBox(string property, string accessibleName, double minHeight)
    {
        var box = new TextBox
        {
            AcceptsReturn = false,
            TextWrapping = TextWrapping.Wrap,
            FontFamily = MonoFont,
            MinHeight = minHeight,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Top,
            [!TextBox.TextProperty] = new Binding(property) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
        };
        return EditorChrome.AsTextField(box, accessibleName);
    }

    private static WrapPanel MakeHelperChips(TextBox target, IEnumerable<InsertHelper> helpers)
    {
        // Chips wrap onto extra lines with 4-pixel gaps when the pane is narrow.
        var panel = new WrapPanel { Orientation = Orientation.Horizontal, ItemSpacing = 4, LineSpacing = 4 };
        foreach (var helper in helpers)
        {
            var chip = new Button
            {
                Content = new TextBlock { Text = helper.Display, FontFamily = MonoFont, FontSize = UiUtil.ScaledFontSize(11.5) },
                Padding = new Thickness(7, 2),
                MinWidth = 30,
                Height = 24,
                Background = EditorChrome.FieldBrush,
                BorderBrush = EditorChrome.FieldBorderBrush,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(5),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Focusable = false,
            };
            // The tooltip only appears when hints are enabled in appearance settings, but the
            // accessible name is set in every case.
            if (config.Settings.Appearance.ShowHints)
            {
                ToolTip.SetTip(chip, $"{config.Language.Options.WordLists.Insert}: {helper.Description}");
            }
            AutomationProperties.SetName(chip, helper.Description);
            // The foreach variable is fresh on each pass, so each chip's handler keeps its own
            // helper.
            chip.Click += (_, _) => Insert(target, helper);
            panel.Children.Add(chip);
        }
        return panel;
    }

    /// <summary>
    /// Wraps the current selection in the helper's Before and After text, then places the caret
    /// after the inserted text.
    /// </summary>
    private static void Insert(TextBox textBox, InsertHelper helper)
    {
        var text = textBox.Text ?? string.Empty;
        // The selection ends can be reversed after selecting backwards, so min and max order them,
        // and the clamp keeps both within the text. For "abc" with start 3 and end 1, start is 1,
        // stop is 3 and selected is "bc".
        var start = System.Math.Clamp(System.Math.Min(textBox.SelectionStart, textBox.SelectionEnd), 0, text.Length);
        var stop = System.Math.Clamp(System.Math.Max(textBox.SelectionStart, textBox.SelectionEnd), 0, text.Length);
        var selected = text.Substring(start, stop - start);
        var insertion = helper.Before + selected + helper.After;
        textBox.Text = text[..start] + insertion + text[stop..];
        // With no selection the caret lands between Before and After. Inserting "( )" at 1 in
        // "abc" gives "a()bc" with the caret at 2, inside the brackets. With "bc" selected the
        // result is "a(bc)" and the caret goes to 1 + 4 = 5, after the closing bracket.
        var caret = selected.Length == 0 ? start + helper.Before.Length : start + insertion.Length;
        // Focus comes back to the text box before the selection is set, and all three selection
        // values are set to the same index so no range stays selected.
        textBox.Focus();
        textBox.SelectionStart = caret;
        textBox.SelectionEnd = caret;
        textBox.CaretIndex = caret;
    }

    /// <summary>
    /// The block is selectable so the user can copy preview text. It wraps, with a 20-pixel minimum
    /// height so it keeps some height when empty.
    /// </summary>
    private static SelectableTextBlock MakePreviewBlock()
    {
        return new SelectableTextBlock { FontFamily = MonoFont, FontSize = UiUtil.ScaledFontSize(12.5), TextWrapping = TextWrapping.Wrap, MinHeight = 20 };
    }

    /// <summary>
    /// Gives each preview the same field look as the text boxes, with a 34-pixel minimum height so
    /// empty previews keep a visible frame.
    /// </summary>
    private static Border MakePreviewFrame(Control content)
    {
        return new Border
        {
            Child = content,
            Background = EditorChrome.FieldBrush,
            BorderBrush = EditorChrome.FieldBorderBrush,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(8, 6),
            MinHeight = 34,
        };
    }

    /// <summary>
    /// Rebuilds the block's inlines from scratch, one run per segment, with matched segments
    /// highlighted by background and semibold weight. An empty segment list leaves the block empty.
    /// </summary>
    internal static void RenderSegments(SelectableTextBlock target, IReadOnlyList<RegexTestSegment> segments)
    {
        // Inlines may be null before the first render, so a collection is created on demand before
        // it is cleared.
        target.Inlines ??= new Avalonia.Controls.Documents.InlineCollection();
        target.Inlines.Clear();
        foreach (var segment in segments)
        {
            var run = new Avalonia.Controls.Documents.Run(segment.Text);
            if (segment.IsMatch)
            {
                run.Background = EditorChrome.AccentSoftBrush;
                run.FontWeight = FontWeight.SemiBold;
            }
            target.Inlines.Add(run);
        }
        // The highlighting cannot be read by assistive tools, so the block's accessible name is
        // set to the view model's text description of the same segments.
        AutomationProperties.SetName(target, RegexRulesViewModel.Describe(segments));
    }

    /// <summary>One helper chip for the regex editor: a visible label plus the text it inserts around the selection.</summary>
    private sealed record InsertHelper(string Display, string Before, string After, string Description);

    /// <summary>
    /// The base handling runs first, then the view model receives the key so it can act on keys
    /// that reach the window.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        _vm.OnKeyDown(e);
    }
}
