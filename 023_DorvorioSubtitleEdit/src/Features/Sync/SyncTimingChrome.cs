/*
 * Builds a vertical group of three radio buttons for choosing which subtitle lines a sync
 * adjustment applies to. Each button's checked state is bound to a property path that the caller
 * names, and the two selection-based options can also be enabled through an optional path.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Sync;

internal static class SyncTimingChrome
{
    /// <summary>
    /// The three string arguments are binding paths on the data context, not display text; the
    /// labels come from the current language.
    /// </summary>
    internal static StackPanel MakeApplyToRadioButtons(string adjustAll, string adjustSelectedLines, string adjustSelectedLinesAndForward, string? isSelectionAvailable = null)
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Spacing = 0,
        };

        // Passing false keeps "adjust all" enabled even when nothing is selected.
        panel.Children.Add(MakeRadioButton(Se.Language.Sync.AdjustAll, adjustAll, false, isSelectionAvailable));
        panel.Children.Add(MakeRadioButton(Se.Language.Sync.AdjustSelectedLines, adjustSelectedLines, true, isSelectionAvailable));
        panel.Children.Add(MakeRadioButton(Se.Language.Sync.AdjustSelectedLinesAndForward, adjustSelectedLinesAndForward, true, isSelectionAvailable));

        return panel;
    }

    private static RadioButton MakeRadioButton(string text, string property, bool needsSelection, string? isSelectionAvailable)
    {
        var radioButton = new RadioButton
        {
            Content = text,
            FontSize = EditorChrome.FieldFontSize,
        };

        radioButton.Bind(ToggleButton.IsCheckedProperty, new Binding(property));
        // A null path skips the enable binding, leaving the button enabled.
        if (needsSelection && isSelectionAvailable != null)
        {
            radioButton.Bind(InputElement.IsEnabledProperty, new Binding(isSelectionAvailable));
        }

        return radioButton;
    }
}
