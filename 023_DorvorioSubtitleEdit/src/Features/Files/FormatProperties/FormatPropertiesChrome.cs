using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;
using System;
using System.Globalization;
using System.Windows.Input;

namespace Dorvorio.SubtitleEdit.Features.Files.FormatProperties;

/// <summary>
/// Shared building blocks for the per-format Properties windows. Rows are a shared-width label
/// column over a content area; the side-by-side layout backs the style-list dialogs.
/// </summary>
internal static class FormatPropertiesChrome
{
    private const string LabelGroup = "FormLabel";

    /// <summary>
    /// The outer shell every Properties window uses: scrollable sections on top, a button bar at the
    /// bottom.
    /// </summary>
    internal static Grid MakeRoot(Border buttonBar, params Control[] sections)
    {
        var content = new StackPanel();
        foreach (var section in sections)
        {
            content.Children.Add(section);
        }

        return MakeContentRoot(content, buttonBar);
    }

    /// <summary>
    /// Same shell, for windows whose content is not a list of sections.
    /// </summary>
    internal static Grid MakeContentRoot(Control content, Border buttonBar)
    {
        // Cells sharing a SharedSizeGroup must sit inside a common shared size scope,
        // otherwise every row measures its label column on its own.
        Grid.SetIsSharedSizeScope(content, true);

        // The star row takes all height not used by the Auto-sized button bar, so the bar stays
        // pinned to the bottom while the sections scroll.
        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(1, GridUnitType.Star)),
                new RowDefinition(GridLength.Auto),
            },
        };

        // Horizontal scrolling is turned off, so the content is measured to the window's width and
        // the stretching columns of each row can fill it. Vertical scrolling appears only when the
        // sections are taller than the star row.
        root.Add(
            new ScrollViewer
            {
                Content = content,
                Background = EditorChrome.PanelBrush,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            },
            row: 0);

        // The button bar sits outside the ScrollViewer, so it stays visible however long the
        // content is.
        root.Add(buttonBar, row: 1);
        return root;
    }

    /// <summary>
    /// A horizontal strip of action controls.
    /// </summary>
    internal static StackPanel MakeActions(params Control[] actions)
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            VerticalAlignment = VerticalAlignment.Center,
        };

        foreach (var action in actions)
        {
            panel.Children.Add(action);
        }

        return panel;
    }

    /// <summary>
    /// An action button with an icon and its name; access-key underscores are removed from the text.
    /// </summary>
    internal static Button MakeAction(string icon, string text, ICommand command)
    {
        // The label goes through the tool button, not a menu, so an underscore meant as an
        // access-key marker would show as text. This removes every underscore, including any that
        // were meant literally.
        return EditorChrome.MakeTextToolButton(icon, text.Replace("_", string.Empty), command);
    }

    /// <summary>
    /// The rows of a section, stacked with an 8 px gap.
    /// </summary>
    internal static StackPanel MakeRows(params Control[] rows)
    {
        var panel = new StackPanel { Spacing = 8 };

        foreach (var row in rows)
        {
            panel.Children.Add(row);
        }

        return panel;
    }

    /// <summary>
    /// A labelled row. The label is limited in width and trimmed rather than widening the shared
    /// label column.
    /// </summary>
    internal static Grid Row(string label, params Control[] content)
    {
        var labelText = EditorChrome.MakeDimLabel(label, new Thickness(0));
        // One long label would widen the label column for every row in the scope, so anything over
        // 260 px is cut off with an ellipsis.
        labelText.MaxWidth = 260; // trim rather than widen: the column is shared across the whole window
        labelText.TextTrimming = TextTrimming.CharacterEllipsis;

        return Row(labelText, content);
    }

    /// <summary>
    /// The general-case label row: the label cell is any control, placed in the shared label column.
    /// Several content controls are laid out horizontally.
    /// </summary>
    internal static Grid Row(Control label, params Control[] content)
    {
        var row = new Grid
        {
            ColumnSpacing = 12,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto)
                {
                    // Every row's label column joins this group, so all labels inside one shared
                    // size scope line up at the width of the widest label, but never narrower than
                    // 110.
                    SharedSizeGroup = LabelGroup,
                    MinWidth = 110,
                },
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
            },
        };

        row.Add(label, row: 0, column: 0);

        // A single control goes straight into the star column so it can stretch. Several controls
        // are wrapped in a horizontal panel, so they take their natural widths and stay packed to
        // the left.
        if (content.Length == 1)
        {
            row.Add(content[0], row: 0, column: 1);
        }
        else
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            foreach (var control in content)
            {
                panel.Children.Add(control);
            }

            row.Add(panel, row: 0, column: 1);
        }

        return row;
    }

    /// <summary>A label inside a row of fields, with a left gap.</summary>
    internal static TextBlock InlineLabel(string text)
    {
        // The left gap of 10 separates the label from the field before it when several controls
        // share a row's horizontal panel.
        return EditorChrome.MakeDimLabel(text, new Thickness(10, 0, 0, 0));
    }

    /// <summary>A unit written after a field.</summary>
    internal static TextBlock Unit(string text)
    {
        return EditorChrome.MakeDimLabel(text, new Thickness(0));
    }

    /// <summary>
    /// A short explanation, left-aligned and limited in width.
    /// </summary>
    internal static TextBlock Hint(string text, double maxWidth = 420)
    {
        var hint = EditorChrome.MakeHint(text, 11.5);
        // The width is capped so a long hint wraps or trims instead of widening the row. The
        // default of 420 is wider than the label cap, because hints sit in the content area.
        hint.MaxWidth = maxWidth;
        hint.HorizontalAlignment = HorizontalAlignment.Left;
        hint.VerticalAlignment = VerticalAlignment.Center;
        return hint;
    }

    /// <summary>A left-aligned dropdown with a minimum width and an accessible name.</summary>
    internal static ComboBox Combo(ComboBox comboBox, string name, double width = 260)
    {
        // This is a minimum, not a fixed width, so a long item can still make the dropdown wider.
        // Left alignment keeps it from stretching across the row's star column.
        comboBox.MinWidth = width;
        comboBox.HorizontalAlignment = HorizontalAlignment.Left;
        AutomationProperties.SetName(comboBox, name);
        return comboBox;
    }

    /// <summary>A field with a minimum width.</summary>
    internal static NumericUpDown Number(NumericUpDown field, string name, double width = 90)
        => field.AsField(name, width);

    /// <summary>
    /// A colour button: a swatch bound to the colour property, followed by a label.
    /// </summary>
    internal static Button ColorButton(string text, string name, ICommand command, string colorProperty)
    {
        var swatchInner = new Border
        {
            Width = 22,
            Height = 14,
            CornerRadius = new CornerRadius(3),
            BorderThickness = new Thickness(1),
            BorderBrush = EditorChrome.FieldBorderBrush,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // The indexer form sets a one-way binding that uses the DataContext the button inherits.
        // It updates the swatch whenever the named colour property changes. A null or non-colour
        // value shows white.
        swatchInner[!Border.BackgroundProperty] =
            new Binding(colorProperty) { Mode = BindingMode.OneWay, Converter = ColorToBrushConverter.Instance };

        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, VerticalAlignment = VerticalAlignment.Center };
        content.Children.Add(swatchInner);
        content.Children.Add(new TextBlock
        {
            Text = text,
            FontSize = EditorChrome.FieldFontSize,
            VerticalAlignment = VerticalAlignment.Center,
        });

        var button = new Button
        {
            Content = content,
            Command = command,
            MinHeight = EditorChrome.FieldHeight,
            Padding = new Thickness(8, 0, 10, 0),
            CornerRadius = new CornerRadius(6),
            Background = EditorChrome.FieldBrush,
            BorderBrush = EditorChrome.FieldBorderBrush,
            BorderThickness = new Thickness(1),
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        AutomationProperties.SetName(button, name);
        return button;
    }

    /// <summary>
    /// Two columns side by side, each its own shared size scope.
    /// </summary>
    internal static Grid SideBySide(Control left, Control right)
    {
        // Each column is its own scope, so the labels on the left line up only with each other and
        // never take their width from the labels on the right, or the other way round.
        Grid.SetIsSharedSizeScope(left, true);
        Grid.SetIsSharedSizeScope(right, true);
        return EditorChrome.MakeSideBySide(left, right);
    }

    /// <summary>Converts a colour to a solid brush; anything else becomes white.</summary>
    private sealed class ColorToBrushConverter : IValueConverter
    {
        public readonly static ColorToBrushConverter Instance = new();

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Anything other than a Color, including null or an unset binding, falls through to a
            // white brush, so the swatch is always filled.
            if (value is Avalonia.Media.Color color)
            {
                return new Avalonia.Media.SolidColorBrush(color);
            }

            return new Avalonia.Media.SolidColorBrush(Avalonia.Media.Colors.White);
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // This is only the reverse of Convert. The one-way binding above never calls it.
            return value is Avalonia.Media.SolidColorBrush brush ? brush.Color : Avalonia.Media.Colors.White;
        }
    }
}
