/*
 * Builds, in code, a resizable editor window for a view model's pen, window-position and
 * window-style collections. It has a tabbed list on the left, a preview image and an editor strip
 * on the right, and an OK/Cancel bar below. Almost every control binds by property path to the
 * view model set as DataContext, and the editors reach into the currently selected item through
 * paths such as SelectedPen.Size. The selected tab index is shared state: the tab control writes
 * it, and together with that tab's selection it decides which of the three stacked editors is
 * shown. Colour swatches open a modal picker and write the chosen colour back by reflection, while
 * window placement is restored on load and saved on closing.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Dorvorio.SubtitleEdit.Features.Shared.ColorPicker;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using System.Collections;
using System.Reflection;
using static Dorvorio.SubtitleEdit.Logic.GridExtensions;
using static Dorvorio.SubtitleEdit.Logic.UiUtil;

namespace Dorvorio.SubtitleEdit.Features.Ytt;


/// <summary>
/// A window with tabs for pen styles, window positions and window styles.
/// </summary>
public class YttStylesWindow : Window
{
    /// <summary>
    /// Binding path prefixes for the editors, to which a field name is appended. For example, Pen +
    /// "Size" yields "SelectedPen.Size", which binds to Size on whichever pen is currently
    /// selected. MakeColorPickerButton also uses the Pen prefix to tell which item a colour path
    /// belongs to.
    /// </summary>
    private const string Pen = nameof(YttStylesViewModel.SelectedPen) + ".";
    private const string Position = nameof(YttStylesViewModel.SelectedPosition) + ".";
    private const string WindowStyle = nameof(YttStylesViewModel.SelectedWindowStyle) + ".";

    /// <summary>
    /// Layout: an outer two-row grid puts the main area (star height) over the button bar (auto
    /// height). The main area is a fixed 400-pixel list column beside a star column, and that
    /// column stacks the preview (star height) over the editor strip (auto height).
    /// </summary>
    public YttStylesWindow(YttStylesViewModel vm)
    {
        UiUtil.InitializeWindow(this, GetType().Name);
        // The title binding names vm as its Source explicitly because DataContext is not assigned
        // until later in this constructor.
        this.Bind(TitleProperty, new Binding(nameof(YttStylesViewModel.Title)) { Source = vm });

        CanResize = true;
        Width = 1200;
        Height = 800;
        MinWidth = 950;
        MinHeight = 600;

        Background = EditorChrome.WindowBrush;

        EditorChrome.AddEditorStyles(Styles);
        AddStyles(Styles);
        vm.Window = this;

        // Assigned before the child controls are attached, so every binding below that has no
        // explicit Source resolves against this inherited DataContext; replacing it would retarget
        // the whole editor.
        DataContext = vm;

        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        var topGrid = new Grid();
        topGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        topGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        topGrid.Add(MakePreview(vm), 0, 0);
        topGrid.Add(MakeEditorPanel(vm), 1, 0);


        var mainGrid = new Grid();
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(400)));
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        mainGrid.Add(MakeListPanel(vm), 0, 0);
        mainGrid.Add(topGrid, 0, 1);

        grid.Add(mainGrid, 0, 0);
        grid.Add(MakeButtonBar(vm), 1, 0);

        Content = grid;

        // Key presses are passed to the view model's handler rather than handled in the window.
        KeyDown += vm.KeyDown;
        Closing += (_, _) => SaveWindowPosition(this);
        Loaded += (_, _) => RestoreWindowPosition(this);
    }

    private static void AddStyles(Styles styles)
    {
        // Flat, borderless look for toggle buttons tagged with the "tool" class, such as the bold,
        // italic and underline toggles built by Toggle.
        styles.Add(new Style(x => x.OfType<ToggleButton>().Class("tool"))
        {
            Setters =
            {
                new Setter(BackgroundProperty, Brushes.Transparent),
                new Setter(BorderThicknessProperty, new Thickness(0)),
                new Setter(CornerRadiusProperty, new CornerRadius(6)),
                new Setter(ForegroundProperty, EditorChrome.IconBrush),
                new Setter(PaddingProperty, new Thickness(0)),
            }
        });

        // The checked state is styled on the template's PART_ContentPresenter rather than on the
        // button itself, so the accent background and white text are painted on the presenter
        // where the theme draws its own checked colour.
        styles.Add(new Style(x => x.OfType<ToggleButton>().Class("tool").Class(":checked").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, EditorChrome.AccentBrush),
                new Setter(ContentPresenter.ForegroundProperty, Brushes.White),
            }
        });
    }

    /// <summary>
    /// Each tab wraps a table over a different view model collection, paired with the view model
    /// property that receives that table's selection. The tab index is bound two-way to
    /// SelectedTabIndex, which TabVisible also reads to choose the editor that is shown.
    /// </summary>
    private static Border MakeListPanel(YttStylesViewModel vm)
    {
        var tabs = new TabControl { Margin = new Thickness(8, 0, 8, 8) };
        tabs.Items.Add(new TabItem { Header = Se.Language.File.Ytt.Pens, Content = MakeList(vm, vm.Pens, nameof(YttStylesViewModel.SelectedPen), Se.Language.File.Ytt.Pens) });
        tabs.Items.Add(new TabItem { Header = Se.Language.File.Ytt.WindowPositions, Content = MakeList(vm, vm.Positions, nameof(YttStylesViewModel.SelectedPosition), Se.Language.File.Ytt.WindowPositions) });
        tabs.Items.Add(new TabItem { Header = Se.Language.File.Ytt.WindowStyles, Content = MakeList(vm, vm.WindowStyles, nameof(YttStylesViewModel.SelectedWindowStyle), Se.Language.File.Ytt.WindowStyles) });
        tabs.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding(nameof(YttStylesViewModel.SelectedTabIndex)) { Mode = BindingMode.TwoWay });

        var commands = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2 };
        commands.Margin = new Thickness(0, 6, 0, 0);
        // The New, Duplicate and Delete buttons pass no tab or item to their commands, so which
        // collection they act on is decided inside the view model.
        commands.Children.Add(EditorChrome.CreateToolButton("fa-solid fa-plus", Se.Language.General.New, vm.NewCommand, 24));
        commands.Children.Add(EditorChrome.CreateToolButton("fa-regular fa-clone", Se.Language.General.Duplicate, vm.DuplicateCommand, 24));
        commands.Children.Add(EditorChrome.CreateToolButton("fa-solid fa-trash", Se.Language.General.Delete, vm.DeleteCommand, 24));

        var header = new StackPanel { Margin = new Thickness(14, 10, 10, 8) };
        header.Children.Add(EditorChrome.MakeSectionHeader(Se.Language.General.Styles));
        header.Children.Add(commands);

        var panel = new Grid();
        panel.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        panel.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        panel.Add(header, 0, 0);
        panel.Add(tabs, 1, 0);

        return new Border { Child = panel, Background = EditorChrome.PanelBrush, BorderBrush = EditorChrome.LineBrush, BorderThickness = new Thickness(0, 0, 1, 0) };
    }

    /// <summary>
    /// Builds one selection table whose DataContext is the view model, while each row's cells bind
    /// relative to the row item. The three column paths come from YttPenDisplay names but are
    /// resolved by name at runtime on each item. Position and window-style rows therefore show
    /// values only if their items expose properties with the same names (IdText, Description,
    /// UsageCount).
    /// </summary>
    private static Control MakeList(YttStylesViewModel vm, IEnumerable items, string selectedProperty, string name)
    {
        var list = TableViewExtras.MakeTableView();
        AutomationProperties.SetName(list, name);
        list.DataContext = vm;
        list.ItemsSource = items;
        list.Columns.Add(Column(Se.Language.General.Id, nameof(YttPenDisplay.IdText), new GridLength(50)));
        list.Columns.Add(Column(Se.Language.General.Description, nameof(YttPenDisplay.Description), GridLength.Star));
        list.Columns.Add(Column(Se.Language.General.Usages, nameof(YttPenDisplay.UsageCount), new GridLength(70)));
        // Two-way: clicking a row sets the named Selected* property, and setting that property
        // from code moves the table's selection. The same value feeds both the editor paths and
        // the editor's visibility.
        list.Bind(SelectingItemsControl.SelectedItemProperty, new Binding(selectedProperty) { Source = vm, Mode = BindingMode.TwoWay });
        TableViewExtras.AttachListNavigation(list);

        return list;
    }

    /// <summary>
    /// The cell binding has no Source, so it resolves against the row's own item rather than the
    /// view model.
    /// </summary>
    private static SeTableViewColumn Column(string header, string property, GridLength width)
    {
        return new SeTableViewColumn
        {
            Header = header,
            CellTheme = UiUtil.TableViewCellTheme,
            HeaderTheme = UiUtil.TableViewColumnHeaderTheme,
            Binding = new Binding(property),
            Width = width
        };
    }

    /// <summary>
    /// Binds ImagePreview through the window's DataContext; Uniform stretch keeps the preview's
    /// aspect ratio while fitting the available area.
    /// </summary>
    private static Control MakePreview(YttStylesViewModel vm)
    {
        var image = new Image
        {
            [!Image.SourceProperty] = new Binding(nameof(YttStylesViewModel.ImagePreview)),
            Stretch = Stretch.Uniform,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
        };
        AutomationProperties.SetName(image, Se.Language.General.Preview);

        return new Border { Child = image, Margin = new Thickness(16, 12) };
    }

    /// <summary>
    /// All three editors share one Panel cell and overlap. Each is hidden unless its TabVisible
    /// condition holds, and because the conditions test different tab indexes, at most one editor
    /// is visible at a time.
    /// </summary>
    private static Control MakeEditorPanel(YttStylesViewModel vm)
    {
        var editors = new Panel();
        editors.Children.Add(MakePenEditor(vm));
        editors.Children.Add(MakePositionEditor(vm));
        editors.Children.Add(MakeWindowStyleEditor(vm));

        return new Border { Child = editors, Background = EditorChrome.PanelBrush, BorderBrush = EditorChrome.LineBrush, BorderThickness = new Thickness(0, 1, 0, 0) };
    }

    /// <summary>
    /// True only when the tab at tabIndex is selected and that tab's selected item is not null. For
    /// example, with SelectedTabIndex 1 and SelectedPosition null, the position editor stays
    /// hidden, so no editor shows fields bound to an empty selection.
    /// </summary>
    private static MultiBinding TabVisible(int tabIndex, string selectedProperty)
    {
        return new MultiBinding
        {
            Converter = BoolConverters.And,
            Bindings =
            [
                new Binding(nameof(YttStylesViewModel.SelectedTabIndex)) { Converter = new FuncValueConverter<int, bool>(i => i == tabIndex) },
                new Binding(selectedProperty) { Converter = ObjectConverters.IsNotNull },
            ]
        };
    }

    private static Control MakePenEditor(YttStylesViewModel vm)
    {
        // Editor paths are relative to the DataContext, for example "SelectedPen.Size", so when
        // the selected pen changes these fields rebind to the new pen's values.
        NumericUpDown size = EditorChrome.MakeField(Pen + nameof(YttPenDisplay.Size), 0, 1000, 90, "sz", "0");
        AutomationProperties.SetName(size, Se.Language.File.Ytt.Size);

        var fontStyle = MakeIndexCombo(YttStylesViewModel.FontStyleNames, Pen + nameof(YttPenDisplay.FontStyleIndex), Se.Language.File.Ytt.FontStyle);

        // The label's text comes from the selected pen's RealSizeText; TextBlock text bindings are
        // one-way by default, so the label never writes back.
        var realSize = EditorChrome.MakeDimLabel(string.Empty, new Thickness(0));
        realSize.Bind(TextBlock.TextProperty, new Binding(Pen + nameof(YttPenDisplay.RealSizeText)));

        var fontStyles = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        // These paths use string literals rather than nameof, so renaming Bold, Italic or
        // Underline on the pen type breaks the binding without a compile error.
        fontStyles.Children.Add(Toggle("B", Pen + "Bold", Se.Language.General.Bold, weight: FontWeight.Bold));
        fontStyles.Children.Add(Toggle("I", Pen + "Italic", Se.Language.General.Italic, style: FontStyle.Italic));
        fontStyles.Children.Add(Toggle("U", Pen + "Underline", Se.Language.General.Underline, decorations: TextDecorations.Underline));

        var offset = MakeIndexCombo(YttStylesViewModel.OffsetNames, Pen + nameof(YttPenDisplay.OffsetIndex), Se.Language.File.Ytt.Offset);

        var font = new StackPanel { Spacing = 8 };
        font.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.FontStyle, [fontStyle]));
        font.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.Size, [size]));
        font.Children.Add(realSize);
        font.Children.Add(fontStyles);
        font.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.Offset, [offset]));

        var color = new StackPanel { Spacing = 6 };
        // The text and background colour rows carry an opacity field. The edge colour row below
        // passes none, so it has no opacity box.
        color.Children.Add(MakeColorRow(vm, Se.Language.File.Ytt.TextColor, Pen + nameof(YttPenDisplay.UseForeColor), Pen + nameof(YttPenDisplay.ForeColor), Pen + nameof(YttPenDisplay.ForeOpacity)));
        color.Children.Add(MakeColorRow(vm, Se.Language.File.Ytt.BackgroundColor, Pen + nameof(YttPenDisplay.UseBackColor), Pen + nameof(YttPenDisplay.BackColor), Pen + nameof(YttPenDisplay.BackOpacity)));

        var edge = MakeIndexCombo(YttStylesViewModel.EdgeTypeNames, Pen + nameof(YttPenDisplay.EdgeTypeIndex), Se.Language.File.Ytt.Edge);
        var outline = new StackPanel { Spacing = 6 };
        outline.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.Edge, [edge]));
        var edgeColor = MakeColorRow(vm, Se.Language.General.Color, Pen + nameof(YttPenDisplay.UseEdgeColor), Pen + nameof(YttPenDisplay.EdgeColor));
        // The edge colour row is disabled while EdgeTypeIndex is 0, the first entry of
        // EdgeTypeNames; any later entry, such as index 2, enables it.
        edgeColor.Bind(IsEnabledProperty, new Binding(Pen + nameof(YttPenDisplay.EdgeTypeIndex)) { Converter = new FuncValueConverter<int, bool>(i => i > 0) });
        outline.Children.Add(edgeColor);

        // These three sections fill the three columns that Columns creates; the editor is shown
        // only on tab 0 with a pen selected.
        return Columns([
            EditorChrome.MakeEditorSection(Se.Language.General.Font, font),
            EditorChrome.MakeEditorSection(Se.Language.General.Color, color),
            EditorChrome.MakeEditorSection(Se.Language.File.Ytt.Edge, outline),
        ], TabVisible(0, nameof(YttStylesViewModel.SelectedPen)));
    }

    /// <summary>
    /// Single-section editor. Because Columns always makes three equal columns, this section takes
    /// the first third of the strip.
    /// </summary>
    private static Control MakePositionEditor(YttStylesViewModel vm)
    {
        var anchorPoint = MakeIndexCombo(YttStylesViewModel.AnchorPointNames, Position + nameof(YttPositionDisplay.AnchorPointIndex), Se.Language.File.Ytt.AnchorPoint);

        var horizontal = EditorChrome.MakeField(Position + nameof(YttPositionDisplay.Horizontal), 0, 100, 90, "ah", "0");
        AutomationProperties.SetName(horizontal, Se.Language.File.Ytt.Horizontal);
        var vertical = EditorChrome.MakeField(Position + nameof(YttPositionDisplay.Vertical), 0, 100, 90, "av", "0");
        AutomationProperties.SetName(vertical, Se.Language.File.Ytt.Vertical);
        var realPosition = EditorChrome.MakeDimLabel(string.Empty, new Thickness(0));
        // RealPositionText is shown as plain one-way text under the horizontal and vertical
        // fields.
        realPosition.Bind(TextBlock.TextProperty, new Binding(Position + nameof(YttPositionDisplay.RealPositionText)));

        var actual = new StackPanel { Spacing = 8 };
        actual.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.AnchorPoint, [anchorPoint]));
        actual.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.Horizontal, [horizontal]));
        actual.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.Vertical, [vertical]));
        actual.Children.Add(realPosition);

        return Columns([
            EditorChrome.MakeEditorSection(Se.Language.File.Ytt.WindowPosition, actual),
        ], TabVisible(1, nameof(YttStylesViewModel.SelectedPosition)));
    }

    private static Control MakeWindowStyleEditor(YttStylesViewModel vm)
    {
        // Both combos store an item's position in their names array, so the array order must match
        // the index meanings the window-style type expects.
        var justify = MakeIndexCombo(YttStylesViewModel.JustifyNames, WindowStyle + nameof(YttWindowStyleDisplay.JustifyIndex), Se.Language.File.Ytt.Justify);
        var direction = MakeIndexCombo(YttStylesViewModel.PrintDirectionNames, WindowStyle + nameof(YttWindowStyleDisplay.PrintDirectionIndex), Se.Language.File.Ytt.TextDirection);
        var reverse = new CheckBox { Content = Se.Language.File.Ytt.ColumnsRightToLeft };
        reverse.Bind(ToggleButton.IsCheckedProperty, new Binding(WindowStyle + nameof(YttWindowStyleDisplay.ReverseColumns)) { Mode = BindingMode.TwoWay });
        // Reverse columns is enabled only when PrintDirectionIndex is 3 or more, that is, from the
        // fourth entry of PrintDirectionNames onward. At index 2 the checkbox is disabled but
        // keeps its stored value.
        reverse.Bind(IsEnabledProperty, new Binding(WindowStyle + nameof(YttWindowStyleDisplay.PrintDirectionIndex)) { Converter = new FuncValueConverter<int, bool>(i => i >= 3) });
        var opacity = new ToggleSwitch { OnContent = null, OffContent = null, MinWidth = 0, VerticalAlignment = VerticalAlignment.Center };
        opacity.Bind(ToggleButton.IsCheckedProperty, new Binding(WindowStyle + nameof(YttWindowStyleDisplay.UseWindowOpacity)) { Mode = BindingMode.TwoWay });
        AutomationProperties.SetName(opacity, Se.Language.File.Ytt.WindowOpacity);
        var windowOpacity = EditorChrome.MakeField(WindowStyle + nameof(YttWindowStyleDisplay.WindowOpacity), 0, 255, 90, null, "0");
        // UseWindowOpacity is bound straight to IsEnabled without a converter, so the numeric
        // field follows the switch: with the switch off, the field is disabled.
        windowOpacity.Bind(IsEnabledProperty, new Binding(WindowStyle + nameof(YttWindowStyleDisplay.UseWindowOpacity)));
        AutomationProperties.SetName(windowOpacity, Se.Language.File.Ytt.WindowOpacity);

        var windowStyle = new StackPanel { Spacing = 8 };
        windowStyle.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.Justify, [justify]));
        windowStyle.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.TextDirection, [direction]));
        windowStyle.Children.Add(reverse);
        windowStyle.Children.Add(EditorChrome.MakePropertyRow(Se.Language.File.Ytt.WindowOpacity, [opacity, windowOpacity]));

        return Columns([
            EditorChrome.MakeEditorSection(Se.Language.File.Ytt.WindowStyle, windowStyle),
        ], TabVisible(2, nameof(YttStylesViewModel.SelectedWindowStyle)));
    }

    /// <summary>
    /// Lays the sections side by side and draws a left divider on every section after the first.
    /// Three star columns are created whatever the section count, so a single section takes a third
    /// of the width and lines up with the first column of the pen editor.
    /// </summary>
    private static Grid Columns(Control[] sections, MultiBinding isVisible)
    {
        var grid = new Grid();
        grid[!IsVisibleProperty] = isVisible;
        for (int i = 0; i < 3; i++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        }

        for (int i = 0; i < sections.Length; i++)
        {
            var border = new Border
            {
                Child = sections[i],
                BorderBrush = EditorChrome.LineBrush,
                BorderThickness = new Thickness(i > 0 ? 1 : 0, 0, 0, 0)
            };

            grid.Add(border, 0, i);
        }

        return grid;
    }

    /// <summary>
    /// Binds the selected index two-way to an integer property; the stored value is the item's
    /// position in items, so selecting items[2] writes 2.
    /// </summary>
    private static ComboBox MakeIndexCombo(string[] items, string property, string name)
    {
        var combo = new ComboBox { ItemsSource = items, MinWidth = 160, HorizontalAlignment = HorizontalAlignment.Stretch };
        combo[!SelectingItemsControl.SelectedIndexProperty] = new Binding(property) { Mode = BindingMode.TwoWay };
        AutomationProperties.SetName(combo, name);

        return combo;
    }

    /// <summary>
    /// Square tool toggle whose IsChecked is bound two-way to a bool property; the letter's weight,
    /// slant or underline previews the style the toggle switches.
    /// </summary>
    private static ToggleButton Toggle(string text, string property, string name, FontWeight weight = FontWeight.Normal, FontStyle style = FontStyle.Normal, TextDecorationCollection? decorations = null)
    {
        var toggle = new ToggleButton
        {
            Content = new TextBlock
            {
                Text = text,
                FontWeight = weight,
                FontStyle = style,
                TextDecorations = decorations,
                FontSize = EditorChrome.FieldFontSize
            },
            Width = 28,
            Height = EditorChrome.ScaledSize(28),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        toggle[!ToggleButton.IsCheckedProperty] = new Binding(property) { Mode = BindingMode.TwoWay };
        toggle.Classes.Add("tool");
        AutomationProperties.SetName(toggle, name);
        // The hints setting is read once while the window is built, so changing it later does not
        // add or remove this tooltip on an open window.
        if (Se.Settings.Appearance.ShowHints)
        {
            ToolTip.SetTip(toggle, name);
        }

        return toggle;
    }

    /// <summary>
    /// Row layout: switch (auto), label (star, takes the spare width), colour button (auto) and an
    /// optional opacity field (auto). The switch's bool enables or disables both the colour button
    /// and the opacity field, and their bound values stay untouched while they are disabled.
    /// </summary>
    private static Grid MakeColorRow(YttStylesViewModel vm, string text, string useProperty, string colorProperty, string? opacityProperty = null)
    {
        var useColor = new ToggleSwitch { OnContent = null, OffContent = null, MinWidth = 0, VerticalAlignment = VerticalAlignment.Center };
        useColor.Bind(ToggleButton.IsCheckedProperty, new Binding(useProperty) { Mode = BindingMode.TwoWay });
        AutomationProperties.SetName(useColor, text);

        var color = MakeColorPickerButton(vm, colorProperty);
        AutomationProperties.SetName(color, text);
        color.Bind(IsEnabledProperty, new Binding(useProperty));

        var grid = new Grid { ColumnSpacing = 8 };
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.Add(useColor, 0, 0);
        grid.Add(new TextBlock { Text = text, FontSize = EditorChrome.FieldFontSize, VerticalAlignment = VerticalAlignment.Center }, 0, 1);
        grid.Add(color, 0, 2);

        if (opacityProperty != null)
        {
            var opacity = EditorChrome.MakeField(opacityProperty, 0, 255, 90, "α", "0");
            AutomationProperties.SetName(opacity, text + " " + Se.Language.File.Ytt.Opacity);
            opacity.Bind(IsEnabledProperty, new Binding(useProperty));
            if (Se.Settings.Appearance.ShowHints)
            {
                ToolTip.SetTip(opacity, Se.Language.File.Ytt.Opacity + " (0-255)");
            }

            grid.Add(opacity, 0, 3);
        }

        return grid;
    }

    /// <summary>
    /// Swatch button that shows the colour at colorPath through ColorToBrushConverter and, on
    /// click, edits that colour in a modal picker.
    /// </summary>
    private static Button MakeColorPickerButton(YttStylesViewModel vm, string colorPath)
    {
        var colorToBrushConverter = new ColorToBrushConverter();
        var swatch = new Border
        {
            Width = 34,
            Height = 22,
            CornerRadius = new CornerRadius(5),
            BorderThickness = new Thickness(1),
            BorderBrush = EditorChrome.MenuBorderBrush,
            VerticalAlignment = VerticalAlignment.Center,
            [!Border.BackgroundProperty] = new Binding(colorPath) { Converter = colorToBrushConverter }
        };

        var button = new Button
        {
            Content = swatch,
            Padding = new Thickness(3),
            VerticalAlignment = VerticalAlignment.Center,
        };
        button.Classes.Add("tool");

        // Strips the prefix up to and including the first dot, so "SelectedPen.ForeColor" gives
        // "ForeColor". A path with no dot makes IndexOf return -1, so the whole path is kept.
        var propertyName = colorPath.Substring(colorPath.IndexOf('.') + 1);
        button.Click += async (_, _) =>
        {
            // ShowModalAsync needs an owner window, so if the button is not inside a window the
            // click does nothing.
            if (TopLevel.GetTopLevel(button) is not Window window)
            {
                return;
            }

            // Only pen paths resolve to a target; any other prefix leaves target null and the
            // click returns. SelectedPen is read at click time, so the picker edits the pen
            // selected at that moment.
            var target = colorPath.StartsWith(Pen) ? vm.SelectedPen : null;
            if (target == null)
            {
                return;
            }

            // The property is looked up by name on the runtime type. If it is not found, the
            // picker starts from white and nothing is written back; if it exists but holds no
            // Color, the picker also starts from white.
            PropertyInfo? propInfo = target.GetType().GetProperty(propertyName);
            Color current = propInfo?.GetValue(target) is Color c ? c : Colors.White;

            var pickerVm = new ColorPickerViewModel();
            pickerVm.Initialize(current);
            var picker = new ColorPickerWindow(pickerVm);
            await window.ShowModalAsync(picker);

            if (pickerVm.OkPressed)
            {
                Color picked = pickerVm.SelectedColor;
                // Color.FromRgb sets alpha to 255, so any alpha chosen in the picker is dropped;
                // opacity is edited only through the separate 0-255 fields on rows that have one.
                propInfo?.SetValue(target, Color.FromRgb(picked.R, picked.G, picked.B));
            }
        };
        return button;
    }

    private static Border MakeButtonBar(YttStylesViewModel vm)
    {
        // Cancel is added before OK in a right-docked horizontal stack, so OK ends up at the far
        // right; OK is marked with the primary class.
        var ok = MakeButtonOk(vm.OkCommand);
        ok.Classes.Add("primary");
        var cancel = MakeButtonCancel(vm.CancelCommand);

        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        buttons.Children.Add(EditorChrome.WithoutMargin(cancel));
        buttons.Children.Add(EditorChrome.WithoutMargin(ok));

        var panel = new DockPanel();
        DockPanel.SetDock(buttons, Dock.Right);
        panel.Children.Add(buttons);
        return EditorChrome.WrapButtonBar(panel);
    }
}
