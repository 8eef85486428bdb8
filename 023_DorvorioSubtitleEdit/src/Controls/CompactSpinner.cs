/*
 * Restyles a ButtonSpinner with the editor's field brushes and makes its increase and decrease
 * buttons a small vertical pair that stays transparent until the pointer is over the box or
 * keyboard focus is inside it. Attach sets the brushes at once, and the template handler does the
 * rest, because the named parts only exist once the template is applied.
 */
using Dorvorio.SubtitleEdit.Logic;

namespace Dorvorio.SubtitleEdit.Controls;

/// <summary>
/// Gives the stock spinner the editor's field chrome: the up/down buttons are stacked
/// vertically, kept small, and only shown while the pointer or keyboard focus is on the box.
/// </summary>
internal static class CompactSpinner
{
    private const double ButtonWidth = 22;

    internal static void Attach(ButtonSpinner spinner)
    {
        spinner.Background = EditorChrome.FieldBrush;
        spinner.BorderBrush = EditorChrome.FieldBorderBrush;
        spinner.MinHeight = 28;

        // Removing the handler first keeps repeated Attach calls on one spinner from subscribing
        // twice.
        spinner.TemplateApplied -= OnTemplateApplied;
        spinner.TemplateApplied += OnTemplateApplied;
    }

    private static void OnTemplateApplied(object? sender, TemplateAppliedEventArgs e)
    {
        var panel = e.NameScope.Find<StackPanel>("PART_SpinnerPanel");
        if (panel is not null)
        {
            panel.Orientation = Orientation.Vertical;
            panel.VerticalAlignment = VerticalAlignment.Center;
            if (sender is ButtonSpinner spinner)
            {
                void RefreshHighlight()
                {
                    var over = spinner.IsPointerOver || spinner.IsKeyboardFocusWithin;
                    // Opacity only hides the buttons, so they still take their layout space and
                    // the box does not change size on hover.
                    panel.Opacity = over ? 1 : 0;

                    // the border is highlighted while the pointer or keyboard focus is on the box
                    spinner.BorderBrush = over ? EditorChrome.SeparatorBrush : EditorChrome.FieldBorderBrush;
                }

                RefreshHighlight();
                // Reapplies the highlight whenever pointer-over or focus-within changes, so both
                // the buttons and the border follow them.
                spinner.PropertyChanged += (_, change) =>
                {
                    if (change.Property == InputElement.IsPointerOverProperty || change.Property == InputElement.IsKeyboardFocusWithinProperty)
                    {
                        RefreshHighlight();
                    }
                };
            }
        }

        // The buttons are resized even if the panel part is not found, and any missing button part
        // is skipped.
        foreach (var partName in new[] { "PART_IncreaseButton", "PART_DecreaseButton" })
        {
            var repeatButton = e.NameScope.Find<RepeatButton>(partName);
            if (repeatButton is not null)
            {
                repeatButton.Width = ButtonWidth;
                repeatButton.MinWidth = 0;
                // Two 13-high buttons stacked give 26, which fits inside the spinner's minimum
                // height of 28.
                repeatButton.Height = 13;
                repeatButton.MinHeight = 0;
                repeatButton.Padding = new Thickness(0);

                repeatButton.BorderThickness = new Thickness(0);
                repeatButton.Background = Brushes.Transparent;
                repeatButton.Foreground = EditorChrome.IconBrush;
                // The transform shrinks only the drawing to 80 percent and leaves the 22 by 13
                // layout size unchanged.
                repeatButton.RenderTransform = new ScaleTransform(0.8, 0.8);
            }
        }
    }
}
