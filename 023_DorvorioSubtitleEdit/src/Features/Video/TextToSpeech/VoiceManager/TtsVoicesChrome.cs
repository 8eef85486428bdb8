/*
 * Builds small Avalonia UI pieces: a title block with an optional dimmed intro line, and a
 * bordered card that lists text points with bullet markers. Each call returns new controls styled
 * from EditorChrome's shared fonts and brushes, ready for the caller to place in its own layout.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;

namespace Dorvorio.SubtitleEdit.Features.Video.TextToSpeech.VoiceManager;

internal static class TtsVoicesChrome
{
    internal static StackPanel MakeTitle(string title, string intro)
    {
        var header = new StackPanel { Spacing = 4 };
        header.Children.Add(new TextBlock { Text = title, FontSize = EditorChrome.ScaledFont(17), FontWeight = FontWeight.SemiBold, TextWrapping = TextWrapping.Wrap });
        // When the intro is null or empty, the header holds only the title.
        if (!string.IsNullOrEmpty(intro))
        {
            header.Children.Add(new TextBlock { Text = intro, FontSize = EditorChrome.FieldFontSize, Foreground = EditorChrome.DimTextBrush, TextWrapping = TextWrapping.Wrap });
        }

        return header;
    }

    internal static Border MakeBulletCard(IEnumerable<string> points)
    {
        var bullets = new StackPanel { Spacing = 8 };
        // Each point becomes one grid row; an empty sequence still yields the bordered card, just
        // with nothing inside.
        foreach (var point in points)
        {
            var row = new Grid { ColumnSpacing = 8 };
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            // The Auto column fits the bullet glyph, while the star column takes the remaining
            // width, so long points wrap instead of widening the card.
            row.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
            // Top alignment keeps the bullet beside the first line when a point wraps over several
            // lines.
            row.Add(new TextBlock { Text = "•", Foreground = EditorChrome.AccentBrush, FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Top }, 0, 0);
            row.Add(new TextBlock { Text = point, TextWrapping = TextWrapping.Wrap, FontSize = 12.5 }, 0, 1);
            bullets.Children.Add(row);
        }

        return new Border
        {
            Child = bullets,
            Padding = new Thickness(14, 12),
            CornerRadius = new CornerRadius(8),
            BorderThickness = new Thickness(1),
            BorderBrush = EditorChrome.FieldBorderBrush,
            Background = EditorChrome.FieldBrush,
        };
    }
}
