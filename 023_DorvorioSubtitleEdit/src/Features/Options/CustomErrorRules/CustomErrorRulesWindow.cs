/*
 * Builds, entirely in code, a dialog that edits a list of custom error rules, where each rule has
 * an enabled flag, a name, a regular expression, case sensitivity and a color. The constructor
 * sizes and styles the window and makes the passed view model its DataContext. It then stacks four
 * sections inside a vertical scroll area, above a Cancel/OK bar: a highlight toggle, a rules table
 * with a toolbar, an editor for the selected rule, and a test area. The table and the editor share
 * state only through the view model's SelectedRule, so picking a row retargets every editor field.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Options.CustomErrorRules
{
    public class CustomErrorRulesWindow : Window
    {
        /// <summary>
        /// Shared width of the label column in every labeled row of the editor and test sections,
        /// so their input fields start at the same x position.
        /// </summary>
        private const double LabelWidth = 140;

        public CustomErrorRulesWindow(CustomErrorRulesViewModel vm)
        {
            var l = Se.Language.Options.Settings;
            UiUtil.InitializeWindow(this, GetType().Name);
            Title = l.CustomErrorRules;
            CanResize = true;
            Width = 760;
            Height = 760;
            MinWidth = 560;
            MinHeight = 520;
            EditorChrome.ApplyWindow(this,
                EditorWindowStyles.TextFields |
                EditorWindowStyles.FieldStates |
                EditorWindowStyles.AutoComplete |
                EditorWindowStyles.TimeCodes |
                EditorWindowStyles.FadeDisabledPrimary |
                EditorWindowStyles.CompactListRows);

            // Gives the view model a reference to this window. Bindings below that have no
            // explicit Source resolve against the DataContext, which the child controls inherit.
            vm.Window = this;
            DataContext = vm;

            // Highlight settings
            var toHighlightPanel = new StackPanel { Spacing = 8 };
            toHighlightPanel.Children.Add(EditorChrome.MakeToggleRow(nameof(CustomErrorRulesViewModel.IsHighlightEnabled), l.CustomErrorRulesHighlight));
            toHighlightPanel.Children.Add(EditorChrome.MakeWrappingDimLabel(l.CustomErrorRulesHint));

            // Rules list + toolbar
            var addButton = EditorChrome.MakeTextToolButton("mdi-plus", Se.Language.General.Add, vm.AddCommand);
            // Remove, move up and move down are enabled only while HasSelectedRule is true, since
            // they act on the selected rule. Add gets no such binding.
            var removeButton = UiUtil.WithBindIsEnabled(EditorChrome.MakeTextToolButton("mdi-trash-can-outline", Se.Language.General.Remove, vm.RemoveCommand), nameof(CustomErrorRulesViewModel.HasSelectedRule));
            var upButton = UiUtil.WithBindIsEnabled(EditorChrome.MakeTextToolButton("mdi-arrow-up-thin", Se.Language.General.MoveUp, vm.MoveUpCommand), nameof(CustomErrorRulesViewModel.HasSelectedRule));
            var downButton = UiUtil.WithBindIsEnabled(EditorChrome.MakeTextToolButton("mdi-arrow-down-thin", Se.Language.General.MoveDown, vm.MoveDownCommand), nameof(CustomErrorRulesViewModel.HasSelectedRule));

            var buttonsPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                Children = { addButton, removeButton, upButton, downButton }
            };

            // The fixed height keeps the table at its own size. Inside the vertically unbounded
            // scroll content it would otherwise have no height limit.
            var rulesGrid = new Border
            {
                Child = MakeRulesGrid(vm),
                Height = 200,
            };

            // Edit selected rule
            var editRuleSettingsPanel = MakeSelectedRuleEditor(vm, out var focusControl);

            // Test section
            var testPanel = MakeTestSection(vm);

            var contentPanel = new StackPanel
            {
                Children =
                {
                    EditorChrome.MakeEditorSection(l.CustomErrorRules, toHighlightPanel, null, true),
                    EditorChrome.MakeEditorSection(Se.Language.General.Rules, rulesGrid, buttonsPanel, false),
                    EditorChrome.MakeEditorSection(l.CustomErrorRuleSelected, editRuleSettingsPanel, null, false),
                    EditorChrome.MakeEditorSection(l.CustomErrorRuleTest, testPanel, null, false),
                }
            };

            // Disabling horizontal scrolling makes the content take the window's width, so
            // wrapping labels wrap instead of widening the panel.
            var scrollViewer = new ScrollViewer
            {
                Content = contentPanel,
                HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto,
            };

            var okButton = UiUtil.MakeButtonOk(vm.OkCommand);
            okButton.Classes.Add("primary");
            var cancelButton = UiUtil.MakeButtonCancel(vm.CancelCommand);

            Content = EditorChrome.MakeRoot(scrollViewer, EditorChrome.MakeDockedButtonBar(null, cancelButton, okButton), true);
            UiUtil.FocusOnFirstActivation(this, focusControl);

            // Every key press on the window is handed to the view model.
            KeyDown += (_, e) => vm.OnKeyDown(e);
        }

        /// <summary>
        /// Builds the table with three columns: a fixed 80px checkbox column, then Name and Pattern
        /// sharing the remaining width 1:2. For example, with 680px available, 600px remain after
        /// the checkbox column, giving Name about 200px and Pattern about 400px.
        /// </summary>
        private static Border MakeRulesGrid(CustomErrorRulesViewModel vm)
        {
            var grid = TableViewExtras.MakeTableView(true, true);
            grid.ItemsSource = vm.Rules;
            grid.Columns.Add(new SeTableViewColumn
            {
                Header = Se.Language.General.Enabled,
                Width = new GridLength(80),
                CellTheme = UiUtil.TableViewNoPaddingCellTheme,
                HeaderTheme = UiUtil.TableViewColumnHeaderTheme,
                CellTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<CustomErrorRuleItem>((rule, _) =>
                {
                    // Each row's DataContext is its CustomErrorRuleItem. The two-way binding
                    // therefore writes a toggle straight into that rule's IsEnabled.
                    var cbx = new CheckBox
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        [!ToggleButton.IsCheckedProperty] = new Binding(nameof(CustomErrorRuleItem.IsEnabled)) { Mode = BindingMode.TwoWay },
                    };
                    // The checkbox has no visible text, so it gets an automation name for screen
                    // readers.
                    AutomationProperties.SetName(cbx, Se.Language.General.Enabled);
                    return cbx;
                }, false),
            });
            grid.Columns.Add(new SeTableViewColumn
            {
                Header = Se.Language.General.Name,
                Binding = new Binding(nameof(CustomErrorRuleItem.Name)),
                Width = new GridLength(1, GridUnitType.Star),
                CellTheme = UiUtil.TableViewCellTheme,
                HeaderTheme = UiUtil.TableViewColumnHeaderTheme,
            });
            grid.Columns.Add(new SeTableViewColumn
            {
                Header = Se.Language.General.RegularExpression,
                Binding = new Binding(nameof(CustomErrorRuleItem.Pattern)),
                Width = new GridLength(2, GridUnitType.Star),
                CellTheme = UiUtil.TableViewCellTheme,
                HeaderTheme = UiUtil.TableViewColumnHeaderTheme,
            });
            // The binding names vm as its Source rather than relying on the inherited DataContext.
            // Because it is two-way, clicking a row sets SelectedRule, and changes to SelectedRule
            // in the view model move the highlight.
            grid.Bind(Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty, new Binding(nameof(CustomErrorRulesViewModel.SelectedRule)) { Source = vm, Mode = BindingMode.TwoWay });
            AutomationProperties.SetName(grid, Se.Language.Options.Settings.CustomErrorRules);

            return EditorChrome.MakeListFrame(grid, true);
        }

        /// <summary>
        /// Every field binds through the dotted path SelectedRule.Property, so the editor always
        /// shows and edits whichever rule is selected. With no selection the path cannot resolve,
        /// and the panel is disabled.
        /// </summary>
        private static StackPanel MakeSelectedRuleEditor(CustomErrorRulesViewModel vm, out TextBox textBoxName)
        {
            var textBoxNameTemp = new TextBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                [!TextBox.TextProperty] = new Binding(nameof(CustomErrorRulesViewModel.SelectedRule) + "." + nameof(CustomErrorRuleItem.Name)) { Mode = BindingMode.TwoWay },
            };
            // The control returned by AsTextField is what goes into the layout and the out
            // parameter, so it is also the control focused on activation.
            textBoxName = EditorChrome.AsTextField(textBoxNameTemp, Se.Language.General.Name);

            var textBoxPattern = EditorChrome.AsTextField(new TextBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                [!TextBox.TextProperty] = new Binding(nameof(CustomErrorRulesViewModel.SelectedRule) + "." + nameof(CustomErrorRuleItem.Pattern)) { Mode = BindingMode.TwoWay },
            }, Se.Language.General.RegularExpression);

            // The warning appears only when the selected rule's IsPatternValid is false;
            // BoolConverters.Not inverts the flag. FallbackValue false keeps the warning hidden
            // when SelectedRule is null and the path yields nothing.
            var invalidRegExLabel = new TextBlock
            {
                Text = Se.Language.SourceView.InvalidRegularExpression,
                Foreground = EditorChrome.DimTextBrush,
                [!Visual.IsVisibleProperty] = new Binding(nameof(CustomErrorRulesViewModel.SelectedRule) + "." + nameof(CustomErrorRuleItem.IsPatternValid))
                {
                    Converter = BoolConverters.Not,
                    FallbackValue = false
                },
            };

            // The case-sensitivity toggle writes directly to the selected rule's MatchCase through
            // the same dotted path.
            var checkBoxMatchCase = EditorChrome.MakeToggleRow(nameof(CustomErrorRulesViewModel.SelectedRule) + "." + nameof(CustomErrorRuleItem.MatchCase), Se.Language.General.CaseSensitive);

            // The color picker receives the view model plus the SelectedRule.Color path, so a
            // chosen color lands on the selected rule.
            var colorComboBox = UiUtil.MakeColorPickerButton(vm, nameof(CustomErrorRulesViewModel.SelectedRule) + "." + nameof(CustomErrorRuleItem.Color), true);
            colorComboBox.HorizontalAlignment = HorizontalAlignment.Left;
            AutomationProperties.SetName(colorComboBox, Se.Language.General.Color);

            var panel = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    EditorChrome.MakeLabeledRow(Se.Language.General.Name, textBoxName, LabelWidth),
                    EditorChrome.MakeLabeledRow(Se.Language.General.RegularExpression, textBoxPattern, LabelWidth),
                    invalidRegExLabel,
                    checkBoxMatchCase,
                    EditorChrome.MakeLabeledRow(Se.Language.General.Color, colorComboBox, LabelWidth)
                }
            };
            // The whole editor greys out together whenever HasSelectedRule is false, so no field
            // can be edited without a rule to edit.
            panel.Bind(InputElement.IsEnabledProperty, new Binding(nameof(CustomErrorRulesViewModel.HasSelectedRule)));
            return panel;
        }

        /// <summary>
        /// Builds the test area. The sample text is bound two-way to TestText, and the result label
        /// only displays TestResult; this window does no matching itself.
        /// </summary>
        private static StackPanel MakeTestSection(CustomErrorRulesViewModel vm)
        {
            // AcceptsReturn allows multi-line sample text, and the 60px height keeps several lines
            // visible.
            var sampleTextBox = EditorChrome.AsTextField(new TextBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                AcceptsReturn = true,
                Height = 60,
                [!TextBox.TextProperty] = new Binding(nameof(CustomErrorRulesViewModel.TestText)) { Mode = BindingMode.TwoWay },
            }, Se.Language.General.SampleText);

            // This binding is one-way, so the label reflects TestResult whenever the view model
            // raises a change for it.
            var resultLabel = new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding(nameof(CustomErrorRulesViewModel.TestResult)),
            };

            return new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    EditorChrome.MakeLabeledRow(Se.Language.General.SampleText, sampleTextBox, LabelWidth),
                    resultLabel,
                }
            };
        }
    }
}
