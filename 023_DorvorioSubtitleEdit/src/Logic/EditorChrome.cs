using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Optris.Icons.Avalonia;
using System.Collections.Generic;
using System.Windows.Input;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// The look shared by the editor's windows: theme brushes, sizes and the building blocks (headers, sections,
/// fields, switches, button bars) the windows are put together from.
/// </summary>
public static class EditorChrome
{
    public static readonly Color DefaultDarkBase = Color.FromRgb(0x1E, 0x1E, 0x1E);
    public static readonly Color FallbackAccent = Color.FromRgb(0x1F, 0x6F, 0xD1);

    public static readonly IBrush WindowBrush = Themed(DefaultDarkBase, Color.Parse("#f7f7f7"));
    public static readonly IBrush PanelBrush = Themed(Color.Parse("#252526"), Color.Parse("#ffffff"));
    public static readonly IBrush LineBrush = Themed(Color.Parse("#3a3a3a"), Color.Parse("#d8d8d8"));
    public static readonly IBrush SeparatorBrush = Themed(Color.Parse("#5a5a5a"), Color.Parse("#a8a8a8"));
    public static readonly IBrush MenuBorderBrush = Themed(Color.Parse("#454545"), Color.Parse("#cccccc"));
    public static readonly IBrush StrongTextBrush = Themed(Color.Parse("#f0f0f0"), Color.Parse("#1a1a1a"));
    public static readonly IBrush DimTextBrush = Themed(Color.Parse("#a0a0a0"), Color.Parse("#666666"));
    public static readonly IBrush FaintTextBrush = Themed(Color.Parse("#707070"), Color.Parse("#999999"));
    public static readonly IBrush IconBrush = Themed(Color.Parse("#c8c8c8"), Color.Parse("#444444"));
    public static readonly IBrush AccentBrush = Themed(Color.Parse("#4c9aff"), FallbackAccent);
    public static readonly IBrush AccentHoverBrush = Themed(Color.Parse("#6aaeff"), Color.Parse("#3a85e0"));
    public static readonly IBrush AccentSoftBrush = Themed(Color.Parse("#2a3f5c"), Color.Parse("#dbe8fa"));
    public static readonly IBrush FieldBrush = Themed(Color.Parse("#2b2b2b"), Color.Parse("#ffffff"));
    public static readonly IBrush FieldBorderBrush = Themed(Color.Parse("#4a4a4a"), Color.Parse("#c4c4c4"));
    public static readonly IBrush HoverBrush = Themed(Color.Parse("#333740"), Color.Parse("#e8eef8"));
    public static readonly IBrush PressedBrush = Themed(Color.Parse("#3d4350"), Color.Parse("#d4e0f2"));

    /// <summary>Font size of text fields and their labels.</summary>
    public static double FieldFontSize => ScaledFont(13);

    /// <summary>Height of a one-line field.</summary>
    public static double FieldHeight => ScaledSize(30);

    public static double ScaledFont(double size) => UiUtil.ScaledFontSize(size);

    /// <summary>A size that grows with the font scale, so fields keep fitting their text.</summary>
    public static double ScaledSize(double size) => size * UiUtil.FontScale;

    /// <summary>
    /// The dark colour under a dark theme variant, else the light one.
    /// </summary>
    public static IBrush Themed(Color dark, Color light)
    {
        var isDark = Application.Current?.ActualThemeVariant == ThemeVariant.Dark;
        return new ImmutableSolidColorBrush(isDark ? dark : light);
    }

    /// <summary>Adds the style groups to the window's styles.</summary>
    public static void ApplyWindow(Window window, EditorWindowStyles styles)
    {
        AddWindowStyles(window.Styles, styles);
    }

    /// <summary>
    /// Text fields get the field look, disabled primary buttons fade, list rows get compact padding.
    /// </summary>
    public static void AddWindowStyles(Styles target, EditorWindowStyles styles)
    {
        if (styles.HasFlag(EditorWindowStyles.TextFields))
        {
            target.Add(new Style(x => x.OfType<TextBox>().Class("field"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5)),
                    new Setter(TemplatedControl.BorderBrushProperty, FieldBorderBrush),
                    new Setter(TemplatedControl.FontSizeProperty, FieldFontSize),
                },
            });
        }

        if (styles.HasFlag(EditorWindowStyles.FieldStates))
        {
            target.Add(new Style(x => x.OfType<TextBox>().Class("field").Class(":focus"))
            {
                Setters = { new Setter(TemplatedControl.BorderBrushProperty, AccentBrush) },
            });
        }

        if (styles.HasFlag(EditorWindowStyles.FadeDisabledPrimary))
        {
            target.Add(new Style(x => x.OfType<Button>().Class("primary").Class(":disabled"))
            {
                Setters = { new Setter(Visual.OpacityProperty, 0.5) },
            });
        }

        if (styles.HasFlag(EditorWindowStyles.CompactListRows))
        {
            target.Add(new Style(x => x.OfType<ListBoxItem>())
            {
                Setters = { new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 3)) },
            });
        }
    }

    /// <summary>The styles every editor window shares: the field look and primary buttons.</summary>
    public static void AddEditorStyles(Styles target)
    {
        AddWindowStyles(target, EditorWindowStyles.TextFields | EditorWindowStyles.FieldStates | EditorWindowStyles.FadeDisabledPrimary);
    }

    /// <summary>The window's title in large type with a dim description below it.</summary>
    public static Control MakeDialogHeader(string title, string description)
    {
        var panel = new StackPanel { Spacing = 4, Margin = new Thickness(14, 12, 14, 12) };
        panel.Children.Add(new TextBlock { Text = title, FontSize = ScaledFont(18), FontWeight = FontWeight.SemiBold, Foreground = StrongTextBrush });
        if (!string.IsNullOrEmpty(description))
        {
            panel.Children.Add(new TextBlock { Text = description, Foreground = DimTextBrush, TextWrapping = TextWrapping.Wrap });
        }

        return panel;
    }

    /// <summary>A dim text bound to <paramref name="bindingPath"/> of the data context.</summary>
    public static TextBlock MakeStatusText(string bindingPath)
    {
        var text = new TextBlock { Foreground = DimTextBrush, VerticalAlignment = VerticalAlignment.Center };
        text[!TextBlock.TextProperty] = new Binding(bindingPath);
        return text;
    }

    /// <summary>A dim, wrapping text bound to <paramref name="bindingPath"/>.</summary>
    public static TextBlock MakeBoundInfo(string bindingPath)
    {
        var text = MakeStatusText(bindingPath);
        text.TextWrapping = TextWrapping.Wrap;
        text.FontSize = ScaledFont(12);
        return text;
    }

    /// <summary>The window's content above its button bar.</summary>
    public static Grid MakeRoot(Control content, Control buttonBar, bool hasTitleBar)
    {
        var root = new Grid { Background = WindowBrush, RowDefinitions = new RowDefinitions("*,Auto") };
        root.Add(content, 0, 0);
        root.Add(WrapButtonBar(buttonBar), 1, 0);
        return root;
    }

    /// <summary>A bar with <paramref name="leading"/> at the left and the <paramref name="trailing"/> buttons at the right.</summary>
    public static Control MakeDockedButtonBar(Control leading, params Control[] trailing)
    {
        var bar = new DockPanel { LastChildFill = false };
        if (leading != null)
        {
            DockPanel.SetDock(leading, Dock.Left);
            bar.Children.Add(leading);
        }

        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        foreach (var control in trailing)
        {
            buttons.Children.Add(WithoutMargin(control));
        }

        DockPanel.SetDock(buttons, Dock.Right);
        bar.Children.Add(buttons);
        return bar;
    }

    /// <summary>A framed button bar: <paramref name="left"/> at the left, the buttons at the right.</summary>
    public static Border MakeButtonBar(Control left, params Control[] buttons)
    {
        return WrapButtonBar(MakeDockedButtonBar(left, buttons));
    }

    /// <summary>The frame of a button bar: a line above and padding around.</summary>
    public static Border WrapButtonBar(Control content)
    {
        return new Border { Child = content, BorderBrush = LineBrush, BorderThickness = new Thickness(0, 1, 0, 0), Padding = new Thickness(14, 10), Background = PanelBrush };
    }

    /// <summary>Clears the control's margin, for controls laid out by their panel's spacing.</summary>
    public static T WithoutMargin<T>(T control) where T : Control
    {
        control.Margin = new Thickness(0);
        return control;
    }

    /// <summary>A text box bound two-way, as the user types, to <paramref name="propertyName"/>.</summary>
    public static TextBox MakeSearchBox(object viewModel, string propertyName, string placeholder)
    {
        var box = new TextBox
        {
            PlaceholderText = placeholder,
            DataContext = viewModel,
            [!TextBox.TextProperty] = new Binding(propertyName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
        };
        AutomationProperties.SetName(box, placeholder);
        return box.AsTextField(placeholder);
    }

    /// <summary>A square icon button with a tooltip.</summary>
    public static Button CreateToolButton(string icon, string toolTip, ICommand command, double size = 28)
    {
        var button = new Button
        {
            Content = new Icon { Value = icon, FontSize = size * 0.5, Foreground = IconBrush },
            Command = command,
            Width = ScaledSize(size),
            Height = ScaledSize(size),
            Padding = new Thickness(0),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        ToolTip.SetTip(button, toolTip);
        AutomationProperties.SetName(button, toolTip);
        return button.AsToolButton();
    }

    /// <summary>Gives a button the flat tool look: transparent until hovered.</summary>
    public static Button AsToolButton(this Button button)
    {
        button.Background = Brushes.Transparent;
        button.BorderThickness = new Thickness(0);
        button.Classes.Add("tool");
        return button;
    }

    /// <summary>Puts an icon before the button's text.</summary>
    public static Button WithIconLeft(this Button button, string icon)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        content.Children.Add(new Icon { Value = icon, FontSize = 14, VerticalAlignment = VerticalAlignment.Center });
        content.Children.Add(new TextBlock { Text = button.Content as string ?? string.Empty, VerticalAlignment = VerticalAlignment.Center });
        if (button.Content is string text)
        {
            AutomationProperties.SetName(button, text);
        }

        button.Content = content;
        return button;
    }

    /// <summary>A flat button with an icon and a text.</summary>
    public static Button MakeTextToolButton(string icon, string text, ICommand command)
    {
        return new Button { Content = text, Command = command }.WithIconLeft(icon).AsToolButton();
    }

    /// <summary>A framed button with an icon and a text, passing <paramref name="commandParameter"/> to its command.</summary>
    public static Button MakeActionButton(string icon, string text, ICommand command, object commandParameter)
    {
        var button = new Button { Content = text, Command = command, CommandParameter = commandParameter }.WithIconLeft(icon);
        button.Background = FieldBrush;
        button.BorderBrush = FieldBorderBrush;
        button.BorderThickness = new Thickness(1);
        button.CornerRadius = new CornerRadius(5);
        return button;
    }

    /// <summary>Makes a button fill the width of an action column.</summary>
    public static Button StyleActionColumnButton(Button button)
    {
        button.HorizontalAlignment = HorizontalAlignment.Stretch;
        button.HorizontalContentAlignment = HorizontalAlignment.Left;
        button.MinHeight = FieldHeight;
        button.CornerRadius = new CornerRadius(5);
        return button;
    }

    /// <summary>Tool buttons in a row, for the right of a list header.</summary>
    public static StackPanel MakeListActions(params Control[] actions)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
        foreach (var action in actions)
        {
            panel.Children.Add(action);
        }

        return panel;
    }

    /// <summary>A small rounded badge showing the bound value.</summary>
    public static Control MakeCountBadge(BindingBase binding)
    {
        var text = new TextBlock { FontSize = ScaledFont(11), Foreground = AccentBrush };
        text.Bind(TextBlock.TextProperty, binding);
        return new Border { Child = text, Background = AccentSoftBrush, CornerRadius = new CornerRadius(8), Padding = new Thickness(7, 1), VerticalAlignment = VerticalAlignment.Center };
    }

    /// <summary>A section title.</summary>
    public static TextBlock MakeSectionHeader(string title)
    {
        return new TextBlock { Text = title, FontWeight = FontWeight.SemiBold, Foreground = StrongTextBrush, VerticalAlignment = VerticalAlignment.Center };
    }

    /// <summary>A section title with <paramref name="trailing"/> at the right.</summary>
    public static DockPanel MakeSectionHeaderRow(string title, Control trailing)
    {
        var row = new DockPanel();
        if (trailing != null)
        {
            DockPanel.SetDock(trailing, Dock.Right);
            row.Children.Add(trailing);
        }

        row.Children.Add(MakeSectionHeader(title));
        return row;
    }

    /// <summary>A bordered frame around a list.</summary>
    public static Border MakeListFrame(Control list, bool fillHeight)
    {
        return new Border
        {
            Child = list,
            Background = FieldBrush,
            BorderBrush = FieldBorderBrush,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            ClipToBounds = true,
            VerticalAlignment = fillHeight ? VerticalAlignment.Stretch : VerticalAlignment.Top,
        };
    }

    /// <summary>A bordered frame around a list with compact rows.</summary>
    public static Border MakeCompactListFrame(Control list, bool fillHeight)
    {
        list.Classes.Add("compact");
        return MakeListFrame(list, fillHeight);
    }

    /// <summary>A dim, wrapping hint text.</summary>
    public static TextBlock MakeHint(string text, double fontSize = 11.5)
    {
        return new TextBlock { Text = text, Foreground = DimTextBrush, TextWrapping = TextWrapping.Wrap, FontSize = ScaledFont(fontSize) };
    }

    /// <summary>Binds the control's IsEnabled to <paramref name="propertyName"/> of <paramref name="source"/>.</summary>
    public static T EnabledBy<T>(T control, object source, string propertyName) where T : Control
    {
        control.Bind(InputElement.IsEnabledProperty, new Binding(propertyName) { Source = source });
        return control;
    }

    /// <summary>A dim label.</summary>
    public static TextBlock MakeDimLabel(string text, Thickness margin)
    {
        return new TextBlock { Text = text, Foreground = DimTextBrush, Margin = margin, VerticalAlignment = VerticalAlignment.Center };
    }

    /// <summary>A dim label that wraps.</summary>
    public static TextBlock MakeWrappingDimLabel(string text)
    {
        var label = MakeDimLabel(text, new Thickness(0));
        label.TextWrapping = TextWrapping.Wrap;
        return label;
    }

    /// <summary>A label of <paramref name="labelWidth"/> before <paramref name="control"/>.</summary>
    public static Grid MakeLabeledRow(string label, Control control, double labelWidth)
    {
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions($"{labelWidth.ToString(System.Globalization.CultureInfo.InvariantCulture)},*") };
        var text = new TextBlock { Text = label, FontSize = FieldFontSize, VerticalAlignment = VerticalAlignment.Center };
        row.Add(text, 0, 0);
        row.Add(control, 0, 1);
        AutomationProperties.SetName(control, label);
        return row;
    }

    /// <summary>A dim label followed by the controls in a row.</summary>
    public static Control MakePropertyRow(string label, params Control[] controls)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        var text = MakeDimLabel(label, new Thickness(0));
        text.MinWidth = ScaledSize(110);
        row.Children.Add(text);
        foreach (var control in controls)
        {
            row.Children.Add(control);
        }

        return row;
    }

    /// <summary>A number field bound two-way to <paramref name="bindingPath"/>.</summary>
    /// <param name="width">Width of the field; NaN lets it size itself.</param>
    /// <param name="suffix">Short unit or name shown inside the field, or null.</param>
    /// <param name="format">Number format, e.g. "0".</param>
    public static NumericUpDown MakeField(string bindingPath, double minimum, double maximum, double width, string suffix, string format)
    {
        var field = new NumericUpDown
        {
            Minimum = (decimal)minimum,
            Maximum = (decimal)maximum,
            Width = width,
            FormatString = format,
            Increment = 1,
            MinHeight = FieldHeight,
            FontSize = FieldFontSize,
            [!NumericUpDown.ValueProperty] = new Binding(bindingPath) { Mode = BindingMode.TwoWay },
        };
        if (!string.IsNullOrEmpty(suffix))
        {
            field.InnerRightContent = new TextBlock { Text = suffix, Foreground = DimTextBrush, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
        }

        return field;
    }

    /// <summary>A titled section; <paramref name="first"/> leaves out the line above it.</summary>
    public static Border MakeEditorSection(string title, Control content, Control headerTrailing = null, bool first = false)
    {
        var panel = new StackPanel { Spacing = 10 };
        panel.Children.Add(MakeSectionHeaderRow(title, headerTrailing));
        panel.Children.Add(content);
        return new Border
        {
            Child = panel,
            Padding = new Thickness(14, 12),
            BorderBrush = LineBrush,
            BorderThickness = first ? new Thickness(0) : new Thickness(0, 1, 0, 0),
        };
    }

    /// <summary>A titled section whose content fills the height left under its header.</summary>
    public static Border MakeDockedFillSection(string title, Control content, Control headerRight, bool first)
    {
        var panel = new DockPanel();
        var header = MakeSectionHeaderRow(title, headerRight);
        header.Margin = new Thickness(0, 0, 0, 10);
        DockPanel.SetDock(header, Dock.Top);
        panel.Children.Add(header);
        panel.Children.Add(content);
        return new Border
        {
            Child = panel,
            Padding = new Thickness(14, 12),
            BorderBrush = LineBrush,
            BorderThickness = first ? new Thickness(0) : new Thickness(1, 0, 0, 0),
        };
    }

    /// <summary>The content on a panel background.</summary>
    public static Border MakePanel(Control content)
    {
        return new Border { Child = content, Background = PanelBrush };
    }

    /// <summary>Two columns of equal width.</summary>
    public static Grid MakeSideBySide(Control left, Control right)
    {
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*"), ColumnSpacing = 16 };
        grid.Add(left, 0, 0);
        grid.Add(right, 0, 1);
        return grid;
    }

    /// <summary>A progress bar with its bound text, shown while <paramref name="visibleBindingPath"/> is true.</summary>
    public static Border MakeProgressStrip(ProgressBar progressBar, string textBindingPath, string visibleBindingPath)
    {
        var text = MakeStatusText(textBindingPath);
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), ColumnSpacing = 10 };
        grid.Add(progressBar, 0, 0);
        grid.Add(text, 0, 1);
        var strip = new Border { Child = grid, Padding = new Thickness(14, 6) };
        strip.Bind(Visual.IsVisibleProperty, new Binding(visibleBindingPath));
        return strip;
    }

    /// <summary>A black frame for a video display.</summary>
    public static Border MakeVideoFrame(Control videoPlayer)
    {
        return new Border { Child = videoPlayer, Background = Brushes.Black, CornerRadius = new CornerRadius(6), ClipToBounds = true, MinHeight = ScaledSize(96) };
    }

    /// <summary>A multi-line text box in a field frame.</summary>
    public static Control AsTextArea(TextBox textBox)
    {
        textBox.Classes.Add("field");
        return new Border { Child = textBox, CornerRadius = new CornerRadius(5) };
    }

    /// <summary>Gives a text box the field look and, when given, an accessible name.</summary>
    public static T AsTextField<T>(this T textBox, string accessibleName = null) where T : TextBox
    {
        textBox.Classes.Add("field");
        textBox.MinHeight = FieldHeight;
        if (accessibleName != null)
        {
            AutomationProperties.SetName(textBox, accessibleName);
        }

        return textBox;
    }

    /// <summary>Gives a number field the field look, a minimum width and an accessible name.</summary>
    public static NumericUpDown AsField(this NumericUpDown field, string accessibleName, double minWidth)
    {
        field.MinWidth = minWidth;
        field.MinHeight = FieldHeight;
        field.FontSize = FieldFontSize;
        AutomationProperties.SetName(field, accessibleName);
        return field;
    }

    /// <summary>A switch bound two-way to <paramref name="bindingPath"/>, named <paramref name="text"/>.</summary>
    public static ToggleSwitch MakeSwitch(string bindingPath, string text)
    {
        var toggle = new ToggleSwitch
        {
            OnContent = null,
            OffContent = null,
            MinWidth = 0,
            VerticalAlignment = VerticalAlignment.Center,
            [!ToggleButton.IsCheckedProperty] = new Binding(bindingPath) { Mode = BindingMode.TwoWay },
        };
        AutomationProperties.SetName(toggle, text);
        return toggle;
    }

    /// <summary>The text beside a switch.</summary>
    public static TextBlock MakeSwitchLabel(string text)
    {
        return new TextBlock { Text = text, FontSize = FieldFontSize, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
    }

    /// <summary>A switch with its label; clicking the label flips the switch.</summary>
    public static Grid MakeSwitchRow(ToggleSwitch toggle, TextBlock label)
    {
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 8 };
        row.Add(toggle, 0, 0);
        row.Add(label, 0, 1);
        label.PointerPressed += (_, e) =>
        {
            if (toggle.IsEffectivelyEnabled)
            {
                toggle.IsChecked = toggle.IsChecked != true;
                e.Handled = true;
            }
        };
        return row;
    }

    public static Grid MakeSwitchRow(ToggleSwitch toggle, string text)
    {
        return MakeSwitchRow(toggle, MakeSwitchLabel(text));
    }

    /// <summary>A switch bound two-way to <paramref name="bindingPath"/>, with its label.</summary>
    public static Grid MakeSwitchRow(string bindingPath, string label)
    {
        return MakeSwitchRow(MakeSwitch(bindingPath, label), label);
    }

    /// <summary>A check box bound two-way to <paramref name="bindingPath"/>.</summary>
    public static CheckBox MakeToggleRow(string bindingPath, string text)
    {
        return new CheckBox
        {
            Content = text,
            FontSize = FieldFontSize,
            [!ToggleButton.IsCheckedProperty] = new Binding(bindingPath) { Mode = BindingMode.TwoWay },
        };
    }
}
