/*
 * Builds the look of a dialog that offers numbered choice cards. Apply sets the dialog window
 * style and registers the styles for buttons with the "card" class; MakeCard adds that class, so
 * Apply must run on the hosting window or cards keep the default button look. MakeHeader, MakeCard
 * with its MakePreview boxes, and MakeRoot are meant to be composed into one layout, with a header
 * above a scrolling list of cards and a cancel button bar below.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using System.Windows.Input;
using Dorvorio.SubtitleEdit.Logic;

namespace Dorvorio.SubtitleEdit.Features.Main.AssistedSplit;

internal static class AssistedCardChrome
{
    internal static void Apply(Window window)
    {
        window.ApplyWindow(EditorWindowStyles.Dialog);
        var styles = window.Styles;
        styles.Add(new Style(x => x.OfType<Button>().Class("card"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, EditorChrome.FieldBrush),
                new Setter(TemplatedControl.BorderBrushProperty, EditorChrome.FieldBorderBrush),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10)),
            }
        });
        // The three states share one accent look, so a card focused by keyboard looks the same as
        // one under the pointer or being pressed.
        foreach (var state in new[] { ":pointerover", ":focus-visible", ":pressed" })
        {
            // These setters target the template's content presenter, not the button, because the
            // presenter draws the card surface; a setter on the button would not change the hover
            // and press colors.
            styles.Add(new Style(x => x.OfType<Button>().Class("card").Class(state).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, EditorChrome.AccentSoftBrush),
                    new Setter(ContentPresenter.BorderBrushProperty, EditorChrome.AccentBrush),
                    new Setter(ContentPresenter.ForegroundProperty, EditorChrome.StrongTextBrush),
                }
            });
        }
    }

    /// <summary>
    /// The heading sits above the current text, which is framed like an input field; the outer
    /// border draws only a bottom line to separate the header from the cards below.
    /// </summary>
    internal static Border MakeHeader(string heading, string currentText)
    {
        var headingText = EditorChrome.MakeDimLabel(heading, new Thickness());
        headingText.FontSize = EditorChrome.FieldFontSize;
        headingText.FontWeight = FontWeight.SemiBold;
        headingText.TextWrapping = TextWrapping.Wrap;
        var text = new TextBlock { Text = currentText, FontSize = EditorChrome.FieldFontSize, TextWrapping = TextWrapping.Wrap };
        var border = new Border
        {
            Child = text,
            Background = EditorChrome.FieldBrush,
            BorderBrush = EditorChrome.FieldBorderBrush,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(10, 8)
        };
        return new Border
        {
            Child = new StackPanel { Spacing = 10, Children = { headingText, border } },
            Padding = new Thickness(14, 12, 14, 12),
            BorderBrush = EditorChrome.LineBrush,
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
    }

    /// <summary>
    /// Any previews are stacked under the title in the order given; with none, the card shows only
    /// the badge and title. Clicking runs the command with the given parameter.
    /// </summary>
    internal static Button MakeCard(int number, string title, ICommand? command, object? parameter, params Control[] previews)
    {
        // A corner radius of 15 against a 30 by 30 size makes the badge a circle at unscaled size.
        var badge = new Border
        {
            Width = EditorChrome.ScaledSize(30),
            Height = EditorChrome.ScaledSize(30),
            CornerRadius = new CornerRadius(EditorChrome.ScaledSize(15)),
            Background = EditorChrome.AccentSoftBrush,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
            Child = new TextBlock
            {
                Text = number.ToString(),
                FontSize = EditorChrome.ScaledFont(15),
                FontWeight = FontWeight.Bold,
                Foreground = EditorChrome.AccentBrush,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            }
        };
        var texts = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Spacing = 6,
            Children =
            {
                new TextBlock
                {
                    Text = title,
                    FontSize = EditorChrome.FieldFontSize,
                    FontWeight = FontWeight.SemiBold,
                    TextWrapping = TextWrapping.Wrap
                }
            }
        };
        foreach (var preview in previews)
        {
            texts.Children.Add(preview);
        }
        // The Auto column fits the badge, and the star column gives the text the rest of the width
        // so long titles wrap.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
        };
        grid.Add(badge, 0, 0);
        grid.Add(texts, 0, 1);
        // Stretching the content lets the grid span the full button width instead of shrinking to
        // its text.
        var button = new Button { Content = grid, Command = command, CommandParameter = parameter, HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch };
        button.Classes.Add("card");
        // The content is a grid, so this gives screen readers a label: number 2 with title "At
        // comma" reads as "2 At comma".
        AutomationProperties.SetName(button, number + " " + title);
        return button;
    }

    /// <summary>
    /// The info line is smaller, dimmer and 3 units below the main text, marking it as secondary
    /// detail.
    /// </summary>
    internal static Border MakePreview(string text, string info)
    {
        var textBlock = new TextBlock { Text = text, FontSize = EditorChrome.FieldFontSize, TextWrapping = TextWrapping.Wrap };
        var infoBlock = new TextBlock { Text = info, FontSize = EditorChrome.ScaledFont(11), Foreground = EditorChrome.DimTextBrush, Margin = new Thickness(0, 3, 0, 0) };
        var border = new Border
        {
            Background = EditorChrome.PanelBrush,
            BorderThickness = new Thickness(1),
            BorderBrush = EditorChrome.LineBrush,
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(8, 5),
            Child = new StackPanel { Children = { textBlock, infoBlock } }
        };
        return border;
    }

    /// <summary>
    /// The star row gives the card list all height the header leaves, so the scroll viewer scrolls
    /// instead of growing the window. The button bar gets no first button, only cancel.
    /// </summary>
    internal static Grid MakeRoot(Border header, ScrollViewer cards, Button buttonCancel)
    {
        var layout = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*"),
        };
        layout.Add(header, 0, 0);
        layout.Add(cards, 1, 0);
        return EditorChrome.MakeRoot(layout, EditorChrome.MakeDockedButtonBar(null, buttonCancel), true);
    }
}
