using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;

namespace Dorvorio.SubtitleEdit.Features.Video.SpeechToText;

/// <summary>
/// Chrome composers shared by the speech-to-text surfaces — themed
/// labeled fields, the styled API-key row, and the inline-action list header.
/// </summary>
internal static class SpeechToTextChrome
{
    /// <summary>
    /// Themed caption + content, stacked — the label<->field pairing, routed through the
    /// shared editor chrome (tokened dim caption) so the field's own chrome is unchanged.
    /// </summary>
    internal static StackPanel Stacked(TextBlock label, Control content)
    {
        label.Foreground = EditorChrome.DimTextBrush;
        label.FontSize = EditorChrome.ScaledFont(12);
        label.TextWrapping = TextWrapping.Wrap;
        // The margin is cleared so the panel's Spacing alone sets the gap between caption and
        // field.
        label.Margin = new Thickness(0);
        var s = new StackPanel { Spacing = 4 };
        s.Children.Add(label);
        s.Children.Add(content);
        return s;
    }

    /// <summary>A field with zero or more controls (e.g. a Browse button) to its right.</summary>
    internal static Grid WithTrailing(Control main, params Control[] trailing)
    {
        var g = new Grid { ColumnSpacing = 4 };
        // The star column takes whatever width the auto columns leave, so the field shrinks while
        // trailing controls keep their natural size; with no trailing controls the field fills the
        // grid alone.
        g.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
        g.Add(main, 0, 0);
        for (var i = 0; i < trailing.Length; i++)
        {
            // Each trailing control gets its own auto column, added before placing it so column i
            // + 1 exists; two buttons give columns 0, 1 and 2.
            g.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            g.Add(trailing[i], 0, i + 1);
        }
        return g;
    }

    /// <summary>
    /// Restyles a "Label [key-textbox] [button]" row as a tokened key field with
    /// tool-styled buttons, giving the text box the given fixed width.
    /// </summary>
    internal static StackPanel CompactApiKey(StackPanel apiKeyPanel, double width)
    {
        // Only direct TextBox and Button children are restyled; other controls, such as the
        // caption, and nested controls are left as they are.
        foreach (var child in apiKeyPanel.Children)
        {
            if (child is TextBox tb)
            {
                tb.AsTextField();
                tb.Width = width;
                tb.Margin = new Thickness(0);
            }
            else if (child is Button btn)
            {
                btn.AsToolButton();
            }
        }
        apiKeyPanel.Margin = new Thickness(0);
        apiKeyPanel.Spacing = 4;
        return apiKeyPanel;
    }

    /// <summary>
    /// The speech-to-text segment-list title row: a tokened section header with the
    /// given inline actions, when there are any.
    /// </summary>
    internal static DockPanel ListHeader(string title, params Control[] actions)
    {
        // With no actions, null is passed instead of an empty action list.
        var header = EditorChrome.MakeSectionHeaderRow(
            title,
            actions.Length > 0 ? EditorChrome.MakeListActions(actions) : null);
        header.Margin = new Thickness(0, 0, 0, 8);
        return header;
    }
}
