/*
 * Builds a row of clickable theme cards, each showing a tiny editor window painted in that theme's
 * colors, and keeps the highlighted card in step with the view-model's selected theme. Make pairs
 * each view-model theme name with an internal theme name by position and asks MakeCard for a card,
 * which draws its thumbnail through MakeWindow and GetPalette. Clicking a card writes its display
 * name to vm.SelectedTheme. RefreshSelection restyles every card by comparing that value with the
 * card's Tag, and runs once at build time and again whenever SelectedTheme changes while the panel
 * is on screen.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Options.Settings;

/// <summary>
/// Visual theme picker: a row of mini editor windows, one per theme. The mini window takes
/// its window / header colors from the theme itself; the "Tool" button shows the editor
/// button color and the tiny line shows the theme's accent. The selected card is marked
/// with a colored border and a bolded name.
/// </summary>
internal static class ThemePicker
{
    /// <summary>
    /// Internal theme names matched to vm.Themes by index; GetPalette and MakeCard switch on these
    /// strings, not on the displayed names.
    /// </summary>
    private static readonly string[] ThemeNames = ["System", "Light", "Dark", "Classic", "Pastel", "Nord"];

    private sealed record Palette(Color Window, Color Header, Color Text, Color Button, Color Accent);

    /// <summary>Builds the picker for the given settings view-model; it stays in sync with its selection.</summary>
    internal static Control Make(SettingsViewModel vm)
    {
        var panel = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
        };
        // Stops at the shorter list, so any view-model theme past the sixth gets no card.
        for (var i = 0; i < vm.Themes.Count && i < ThemeNames.Length; i++)
        {
            panel.Children.Add(MakeCard(vm, vm.Themes[i], ThemeNames[i]));
        }

        void RefreshSelection()
        {
            foreach (var child in panel.Children)
            {
                // Matches only the exact shape MakeCard builds: a button whose content is a
                // StackPanel holding exactly a Border then a TextBlock; anything else in the panel
                // is left untouched.
                if (child is not Button { Content: StackPanel { Children: [Border frame, TextBlock text] } } card)
                {
                    continue;
                }

                // Tag holds the display name, the same string the card's command writes to
                // SelectedTheme.
                var selected = Equals(card.Tag, vm.SelectedTheme);
                frame.BorderBrush = selected ? EditorChrome.AccentBrush : EditorChrome.LineBrush;
                frame.BorderThickness = new Thickness(selected ? 2 : 1);
                // Keep the outer footprint identical regardless of the active border width.
                frame.Margin = new Thickness(selected ? 0 : 1);
                text.FontWeight = selected ? FontWeight.SemiBold : FontWeight.Normal;
                text.Foreground = selected ? EditorChrome.StrongTextBrush : EditorChrome.DimTextBrush;
            }
        }

        // The handler is added only while the panel is in the visual tree and removed on detach,
        // so the view-model keeps no reference to it while the picker is off screen; re-attaching
        // subscribes again.
        panel.AttachedToVisualTree += (_, _) => vm.PropertyChanged += OnVmPropertyChanged;
        panel.DetachedFromVisualTree += (_, _) => vm.PropertyChanged -= OnVmPropertyChanged;

        void OnVmPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SettingsViewModel.SelectedTheme))
            {
                RefreshSelection();
            }
        }

        // Paints the current selection immediately, since the first property change may come well
        // after the panel is shown.
        RefreshSelection();
        return panel;
    }

    private static Button MakeCard(SettingsViewModel vm, string displayName, string themeName)
    {
        var width = EditorChrome.ScaledSize(96);
        var height = EditorChrome.ScaledSize(70);

        Control image;
        if (themeName == "System")
        {
            // Split thumbnail: light windows on the left, dark windows on the right, reflecting both.
            var split = new Grid();
            split.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
            split.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
            // Both halves are full-width windows; in a half-width clipped column, left alignment
            // shows only the left part of the light window and right alignment shows only the
            // right part of the dark one.
            var left = MakeWindow(GetPalette("Light"), width);
            var right = MakeWindow(GetPalette("Dark"), width);
            left.HorizontalAlignment = HorizontalAlignment.Left;
            right.HorizontalAlignment = HorizontalAlignment.Right;
            split.Children.Add(new Border { [Grid.ColumnProperty] = 0, ClipToBounds = true, Child = left });
            split.Children.Add(new Border { [Grid.ColumnProperty] = 1, ClipToBounds = true, Child = right });
            image = split;
        }
        else
        {
            image = MakeWindow(GetPalette(themeName), width);
        }

        // The frame is 4 units larger than the thumbnail to make room for its padding and
        // selection border; its colors and thickness are set later by RefreshSelection.
        var frame = new Border
        {
            Width = width + 4,
            Height = height + 4,
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(1),
            Child = new Border
            {
                CornerRadius = new CornerRadius(6),
                ClipToBounds = true,
                Child = image,
            },
        };

        var caption = new TextBlock
        {
            Text = displayName,
            FontSize = EditorChrome.FieldFontSize,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 5, 0, 0),
        };

        // The command only sets SelectedTheme; the highlight changes when the view-model reports
        // that property through PropertyChanged.
        var card = new Button
        {
            Tag = displayName,
            Content = new StackPanel { Children = { frame, caption } },
            Command = new RelayCommand(() => vm.SelectedTheme = displayName),
            Padding = new Thickness(5),
            Margin = new Thickness(0, 0, 6, 6),
        };
        card.Classes.Add("tool");
        AutomationProperties.SetName(card, displayName);
        ToolTip.SetTip(card, displayName);
        return card;
    }

    /// <summary>
    /// Builds the miniature as a vertical stack of header with three dots, a spacer, a text line,
    /// the accent bar, a shorter text line and the tool button; only the width is fixed, so the
    /// height comes from these children.
    /// </summary>
    private static Control MakeWindow(Palette palette, double width)
    {
        var header = new Border
        {
            Height = 12,
            Background = CreateBrush(palette.Header),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 3,
                Margin = new Thickness(6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Children =
                {
                    new Ellipse { Width = 4, Height = 4, Fill = CreateBrush(palette.Text, 0.35) },
                    new Ellipse { Width = 4, Height = 4, Fill = CreateBrush(palette.Text, 0.35) },
                    new Ellipse { Width = 4, Height = 4, Fill = CreateBrush(palette.Text, 0.35) },
                },
            },
        };

        // Draws a placeholder text line as a rounded bar in the palette's text color, faded by the
        // given opacity.
        Border Line(double lineWidth, double opacity)
        {
            return new Border
            {
                Width = lineWidth,
                Height = 4,
                CornerRadius = new CornerRadius(2),
                Background = CreateBrush(palette.Text, opacity),
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 0, 0, 5),
            };
        }

        var accentLine = new Border
        {
            Height = 9,
            Margin = new Thickness(4, 0, 4, 5),
            CornerRadius = new CornerRadius(2),
            Background = CreateBrush(palette.Accent),
        };

        var tool = new Border
        {
            Width = 26,
            Height = 10,
            CornerRadius = new CornerRadius(3),
            Background = CreateBrush(palette.Button),
            BorderBrush = CreateBrush(palette.Text, 0.2),
            BorderThickness = new Thickness(1),
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 6, 0),
        };

        // Line widths scale with the thumbnail, e.g. width 96 gives bars of 57.6 and 43.2.
        return new Border
        {
            Width = width,
            Background = CreateBrush(palette.Window),
            Child = new StackPanel
            {
                Children =
                {
                    header,
                    new Border { Height = 6 },
                    Line(width * 0.6, 0.55),
                    accentLine,
                    Line(width * 0.45, 0.35),
                    tool,
                },
            },
        };
    }

    /// <summary>The colors used to draw the preview of a theme.</summary>
    private static Palette GetPalette(string themeName)
    {
        // Used as the text color of the Light palette.
        var imageColor = Color.FromRgb(0x1F, 0x1F, 0x1F);
        switch (themeName)
        {
            case "Dark":
                // Dark follows the user's configured dark-mode colors, so the preview matches
                // their custom dark theme; header and button are derived from that background.
                var appearance = Se.Settings.Appearance;
                var bg = TryParse(appearance.DarkModeBackgroundColor, EditorChrome.DefaultDarkBase);
                var fg = TryParse(appearance.DarkModeForegroundColor, Color.FromRgb(0xDC, 0xDC, 0xDC));
                return new Palette(
                    Window: bg,
                    Header: Lighten(bg, 0.08),
                    Text: fg,
                    Button: Lighten(bg, 0.16),
                    Accent: EditorChrome.FallbackAccent);

            case "Classic":
                return new Palette(
                    Window: Color.FromRgb(0xEC, 0xE9, 0xD8), Header: Color.FromRgb(0xC0, 0xC0, 0xC0),
                    Text: Colors.Black, Button: Color.FromRgb(0xD4, 0xD0, 0xC8), Accent: Color.FromRgb(0x0A, 0x24, 0x6A));

            case "Pastel":
                return new Palette(
                    Window: Color.FromRgb(0xF0, 0xEB, 0xFF), Header: Color.FromRgb(0xE8, 0xDE, 0xFC),
                    Text: Color.FromRgb(0x3A, 0x30, 0x55), Button: Color.FromRgb(0xE3, 0xD8, 0xFA), Accent: Color.FromRgb(0x8E, 0x6F, 0xD8));

            case "Nord":
                return new Palette(
                    Window: UiTheme.NordBackgroundColor, Header: Color.FromRgb(0x3B, 0x42, 0x52),
                    Text: UiTheme.NordForegroundColor, Button: Color.FromRgb(0x43, 0x4C, 0x5E), Accent: Color.FromRgb(0x88, 0xC0, 0xD0));

            // Also catches any name not listed above. "System" never reaches here, because
            // MakeCard draws it from the Light and Dark palettes.
            default: // Light
                return new Palette(
                    Window: Colors.White, Header: Color.FromRgb(0xF3, 0xF3, 0xF3),
                    Text: imageColor, Button: Color.FromRgb(0xF0, 0xF0, 0xF0), Accent: EditorChrome.FallbackAccent);
        }
    }

    private static Color TryParse(string? hex, Color fallback)
    {
        // Empty, null or whitespace settings fall back without attempting a parse.
        if (string.IsNullOrWhiteSpace(hex))
        {
            return fallback;
        }

        try
        {
            // Any exception from the hex conversion also yields the fallback, so a malformed
            // setting never breaks the picker.
            return hex.FromHexToColor();
        }
        catch
        {
            return fallback;
        }
    }

    private static Color Lighten(Color color, double amount)
    {
        // Moves each channel toward 255 by the given fraction, truncating; e.g. channel 32 with
        // amount 0.08 gives 32 + 223 * 0.08 = 49.84, stored as 49.
        byte Mix(byte channel) => (byte)(channel + ((255 - channel) * amount));
        return Color.FromRgb(Mix(color.R), Mix(color.G), Mix(color.B));
    }

    /// <summary>
    /// Opacity defaults to 1, fully opaque.
    /// </summary>
    internal static IBrush CreateBrush(Color color, double opacity = 1) => new SolidColorBrush(color, opacity);
}
