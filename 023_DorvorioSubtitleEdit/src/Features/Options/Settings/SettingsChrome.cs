/*
 * Builds the compact look of the settings window and the helpers that lay out its rows. Apply
 * installs one Styles set per window and swaps it out on repeat calls. AddStyles defines rules for
 * list items, compact buttons and navigation buttons, and NavPresenter colours the inner content
 * presenter of a nav button for its hover, press and selected states. Compact walks a control and
 * its logical descendants and tags fields and plain buttons, so the "compact" button rule can then
 * match them. The remaining helpers build labels, framed groups, switch rows and button bars, and
 * EditorChrome supplies the sizes and brushes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Styling;
using Dorvorio.SubtitleEdit.Logic;
using System;
using System.Runtime.CompilerServices;

namespace Dorvorio.SubtitleEdit.Features.Options.Settings;

/// <summary>Settings dialog aesthetic: compact fields, subtle nav hover.</summary>
internal static class SettingsChrome
{
    internal const string NavClass = "settings-nav";
    internal const string SelectedClass = "selected";

    internal static double LabelWidth => EditorChrome.ScaledSize(250);

    internal static double FieldWidth => EditorChrome.ScaledSize(110);

    /// <summary>
    /// Windows are held as weak keys, so a closed window and its styles can still be collected. The
    /// value is the Styles object that Apply last added, which lets the next call remove it.
    /// </summary>
    private static readonly ConditionalWeakTable<Window, Styles> AppliedStyles = new();

    internal static void Apply(Window window)
    {
        window.Background = EditorChrome.WindowBrush;
        // When Apply runs again on the same window, it removes the earlier set first. Calling
        // Apply twice therefore leaves one set of these styles, not two stacked copies.
        if (AppliedStyles.TryGetValue(window, out var applied))
        {
            window.Styles.Remove(applied);
            AppliedStyles.Remove(window);
        }

        var styles = new Styles();
        EditorChrome.AddWindowStyles(styles, EditorWindowStyles.TextFields);
        AddStyles(styles);
        window.Styles.Add(styles);
        AppliedStyles.Add(window, styles);
    }

    private static void AddStyles(Styles styles)
    {
        styles.Add(
            new Style(selector => selector.OfType<ListBoxItem>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.FontSizeProperty, EditorChrome.FieldFontSize),
                    new Setter(Layoutable.MinHeightProperty, EditorChrome.FieldHeight),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(10, 5))
                }
            });

        // This rule matches only buttons that carry the "compact" class, which CompactOne adds to
        // plain buttons.
        styles.Add(
            new Style(selector => selector.OfType<Button>().Class("compact"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.FontSizeProperty, EditorChrome.FieldFontSize),
                    new Setter(Layoutable.MinHeightProperty, EditorChrome.FieldHeight),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 4)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center)
                }
            });

        // nav tabs: quiet by default
        styles.Add(new Style(selector => selector.OfType<Button>().Class(NavClass))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(7)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 6)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center)
            }
        });

        // The nav button's own Background is transparent, so hover and press colour the template's
        // content presenter instead.
        styles.Add(NavPresenter(
            selector => selector.OfType<Button>().Class(NavClass).Class(":pointerover"),
            EditorChrome.HoverBrush,
            EditorChrome.StrongTextBrush));
        styles.Add(NavPresenter(
            selector => selector.OfType<Button>().Class(NavClass).Class(":pressed"),
            EditorChrome.PressedBrush,
            EditorChrome.StrongTextBrush));
        styles.Add(NavPresenter(
            selector => selector.OfType<Button>().Class(NavClass).Class(SelectedClass),
            EditorChrome.AccentSoftBrush,
            EditorChrome.StrongTextBrush));
        // A tab that is both selected and hovered keeps the accent brush. This selector has more
        // classes than the plain hover rule, so it wins over it.
        styles.Add(NavPresenter(
            selector => selector.OfType<Button>().Class(NavClass).Class(SelectedClass).Class(":pointerover"),
            EditorChrome.AccentSoftBrush,
            EditorChrome.StrongTextBrush));

        // This second rule uses the same selector as the selected rule above. It targets the
        // button itself rather than the presenter and only adds the semibold weight.
        styles.Add(new Style(selector => selector.OfType<Button>().Class(NavClass).Class(SelectedClass))
        {
            Setters =
            {
                new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold)
            }
        });
    }

    /// <summary>
    /// The button argument builds the button part of the selector. The returned style continues
    /// through Template() to the ContentPresenter named PART_ContentPresenter, so the setters reach
    /// inside the button's template.
    /// </summary>
    private static Style NavPresenter(Func<Selector?, Selector?> button, IBrush background, IBrush foreground)
    {
        return new Style(selector => button(selector).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, background),
                new Setter(ContentPresenter.ForegroundProperty, foreground)
            }
        };
    }

    /// <summary>
    /// This ties the label to the toggle for accessibility and dims it in step with the toggle's
    /// enabled state. EditorChrome then lays the two out as a row.
    /// </summary>
    internal static Grid MakeSwitchRow(ToggleSwitch toggle, string text)
    {
        var label = EditorChrome.MakeSwitchLabel(text);
        AccessibleLabels.LinkToLabel(toggle, label);
        DimLabelWhenDisabled(toggle, label);
        return EditorChrome.MakeSwitchRow(toggle, label);
    }

    /// <summary>
    /// The label's opacity is 1.0 while the control is enabled and 0.5 while it is disabled. It is
    /// set once right away, so a control that starts disabled shows a dimmed label at once.
    /// </summary>
    internal static void DimLabelWhenDisabled(Control control, TextBlock label)
    {
        void UpdateOpacity()
        {
            label.Opacity = control.IsEnabled ? 1.0 : 0.5;
        }

        control.PropertyChanged += (_, e) =>
        {
            if (e.Property == InputElement.IsEnabledProperty)
            {
                UpdateOpacity();
            }
        };
        UpdateOpacity();
    }

    /// <summary>
    /// The control's fixed Width becomes the MaxWidth of a star column, and the control then
    /// stretches inside it. For example, a control with Width 200 grows to 200 at most but can
    /// shrink when space runs short. A Stretch vertical alignment becomes Center on the wrapping
    /// grid.
    /// </summary>
    internal static Grid ShrinkToFit(Control control)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star) { MaxWidth = control.Width });
        grid.VerticalAlignment = control.VerticalAlignment == VerticalAlignment.Stretch
            ? VerticalAlignment.Center : control.VerticalAlignment;
        control.Width = double.NaN;
        control.HorizontalAlignment = HorizontalAlignment.Stretch;
        grid.Children.Add(control);
        return grid;
    }

    /// <summary>
    /// This returns the same TextBlock, so the call can be chained where the label is created.
    /// </summary>
    internal static TextBlock WithEllipsis(this TextBlock textBlock)
    {
        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
        textBlock.HorizontalAlignment = HorizontalAlignment.Left;
        return textBlock;
    }

    internal static TextBlock MakeLabel(string text)
    {
        return new TextBlock
        {
            Text = text,
            FontSize = EditorChrome.FieldFontSize,
            Foreground = EditorChrome.DimTextBrush,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap
        };
    }

    /// <summary>
    /// The root is tagged first, then each logical descendant that is a Control. Only controls
    /// already in the logical tree at the time of the call are reached.
    /// </summary>
    internal static void Compact(Control control)
    {
        CompactOne(control);
        foreach (var child in control.GetLogicalDescendants())
        {
            if (child is Control c)
            {
                CompactOne(c);
            }
        }
    }

    private static void CompactOne(Control control)
    {
        switch (control)
        {
            // The TemplatedParent null check skips controls built by another control's template.
            // Only fields placed directly in the layout get the class and the fixed width.
            case NumericUpDown { TemplatedParent: null } upDown:
                upDown.Classes.Add("field");
                upDown.Width = FieldWidth;
                upDown.HorizontalAlignment = HorizontalAlignment.Left;
                upDown.VerticalAlignment = VerticalAlignment.Center;
                break;
            case TextBox { TemplatedParent: null } textBox:
                textBox.Classes.Add("text");
                textBox.VerticalAlignment = VerticalAlignment.Center;
                break;
            case ComboBox comboBox:
                comboBox.VerticalAlignment = VerticalAlignment.Center;
                break;
            // The exact type check leaves out subclasses of Button, such as ToggleButton. Buttons
            // with the "tool" or "primary" class keep their own styling.
            case Button button when button.GetType() == typeof(Button) &&
                                    !button.Classes.Contains("tool") && !button.Classes.Contains("primary"):
                button.Classes.Add("compact");
                // Stretch and Center become Left, while a Right alignment is kept.
                if (button.HorizontalAlignment is HorizontalAlignment.Stretch or HorizontalAlignment.Center)
                {
                    button.HorizontalAlignment = HorizontalAlignment.Left;
                }

                break;
        }
    }

    /// <summary>
    /// With Left alignment, the frame sizes to its content instead of filling the available width.
    /// </summary>
    internal static Border MakeGroupFrame(Control content)
    {
        return new Border
        {
            Child = content,
            BorderBrush = EditorChrome.LineBrush,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12, 10),
            HorizontalAlignment = HorizontalAlignment.Left
        };
    }

    /// <summary>
    /// Only the left control's alignment is changed here. The buttons go on to EditorChrome as they
    /// were passed.
    /// </summary>
    internal static Border MakeButtonBar(Control? left, params Control[] buttons)
    {
        if (left != null)
        {
            left.HorizontalAlignment = HorizontalAlignment.Left;
        }

        return EditorChrome.MakeButtonBar(left, buttons);
    }
}
