/*
 * Static helpers that build Avalonia controls for the Binary OCR windows, reusing the editor's
 * shared theme styling. Each helper takes a control or text, applies styling from EditorChrome,
 * and returns the control for the caller to place in its layout. The helpers share no state and
 * can be called in any order.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;

namespace Dorvorio.SubtitleEdit.Features.Ocr.BinaryOcr;

/// <summary>
/// Shared theme-aware chrome for the Binary OCR windows.
/// </summary>
internal static class BinaryOcrChrome
{
    /// <summary>Frames an image in a theme-aware recessed panel.</summary>
    internal static Border MakeImageFrame(Control image, IBrush background, double padding = 6)
    {
        // ClipToBounds keeps an image larger than the frame from drawing past the rounded corners.
        return new Border
        {
            Child = image,
            Background = background,
            BorderBrush = EditorChrome.FieldBorderBrush,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(padding),
            ClipToBounds = true,
        };
    }

    /// <summary>A toggle and its label as one clickable row.</summary>
    internal static StackPanel MakeSwitchRow(ToggleSwitch toggle, string text)
    {
        var label = EditorChrome.MakeSwitchLabel(text);
        label.PointerPressed += (_, e) =>
        {
            // A disabled toggle ignores clicks on its label, matching the dimmed look set below.
            if (!toggle.IsEnabled)
            {
                return;
            }

            // Only the left button flips the toggle; other buttons leave the event unhandled.
            if (e.GetCurrentPoint(label).Properties.IsLeftButtonPressed)
            {
                // A null (indeterminate) state counts as unchecked, so the first click checks the
                // toggle.
                toggle.IsChecked = !(toggle.IsChecked ?? false);
                e.Handled = true;
            }
        };
        // The label's opacity follows the toggle: 1.0 when enabled, 0.45 when disabled.
        label.Bind(
            Visual.OpacityProperty,
            new Binding("IsEnabled")
            {
                Source = toggle,
                Converter = new FuncValueConverter<bool, double>(enabled => enabled ? 1.0 : 0.45),
            });
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children = { toggle, label },
        };
    }

    /// <summary>A left-aligned action button with a leading icon.</summary>
    internal static Button MakeActionButton(string text, string icon, ICommand command)
    {
        var button = EditorChrome.StyleActionColumnButton(new Button
        {
            Content = text,
            Command = command,
        }.WithIconLeft(icon));
        // Set after styling, so the button stays left-aligned whatever the shared style sets.
        button.HorizontalAlignment = HorizontalAlignment.Left;
        return button;
    }

    /// <summary>A themed, stretching text-entry field.</summary>
    internal static T AsField<T>(T textBox)
        where T : TextBox
    {
        textBox.AsTextField();
        // A NaN width means automatic sizing, so with Stretch the box fills its column instead of
        // keeping a fixed width.
        textBox.Width = double.NaN;
        textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        return textBox;
    }

    /// <summary>A muted, vertically centered label bound to a view-model property.</summary>
    internal static TextBlock MakeInfo(string property)
    {
        var info = EditorChrome.MakeBoundInfo(property);
        info.VerticalAlignment = VerticalAlignment.Center;
        return info;
    }
}
