/*
 * Builds the drawing editor's collapsible animation section as an Avalonia control tree in code.
 * Create assembles a header button that toggles IsAnimationExpanded, an In/Loop/Out picker, a grid
 * of enter/exit effect tiles, a grid of loop effect tiles, a duration field with a play/stop
 * button, and two hint texts. Commands are read straight off the passed view model. Every other
 * control state comes from string-path bindings resolved against the inherited DataContext, so
 * those names must match the view model's properties. Tiles report picks through commands with
 * their enum value as parameter, and GetName and GetLoopName supply their captions.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Optris.Icons.Avalonia;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// Stateless factory: each Create call builds a fresh, independent control tree, and the only
/// shared data is the cached Effects array.
/// </summary>
internal static class AssaDrawAnimationPanel
{
    /// <summary>
    /// Tells MakeSegment which editing state should light up a picker button; it is never handed to
    /// the view model.
    /// </summary>
    private enum Part
    {
        In,
        Loop,
        Out
    }

    /// <summary>
    /// Read once and reused by every Create call; tiles follow the order Enum.GetValues returns,
    /// filling three columns per row.
    /// </summary>
    private static readonly DrawAnimationEffect[] Effects = Enum.GetValues<DrawAnimationEffect>();

    public static Border Create(AssaDrawViewModel vm)
    {
        // Body below the header; bound to IsAnimationExpanded so collapsing hides everything
        // except the header row built by MakeHeader.
        var root = new StackPanel { Spacing = 8 };
        root.Bind(Visual.IsVisibleProperty, new Binding("IsAnimationExpanded"));

        // in / loop / out segmented picker
        var mode = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,*"), ColumnSpacing = 4 };
        // Each segment runs its own command, but which one looks selected is derived inside
        // MakeSegment from IsEditingLoop and IsEditingOutEffect, not from which button was last
        // clicked.
        var modeIn = MakeSegment(Se.Language.Assa.DrawAnimationIn, vm.EditInEffectCommand, Part.In);
        var modeLoop = MakeSegment(Se.Language.Assa.DrawAnimationLoop, vm.EditLoopEffectCommand, Part.Loop);
        var modeOut = MakeSegment(Se.Language.Assa.DrawAnimationOut, vm.EditOutEffectCommand, Part.Out);
        // modeIn keeps the default column 0.
        Grid.SetColumn(modeLoop, 1);
        Grid.SetColumn(modeOut, 2);
        mode.Children.Add(modeIn);
        mode.Children.Add(modeLoop);
        mode.Children.Add(modeOut);
        root.Children.Add(mode);

        // tile grid: enter/exit effects when editing an in or out effect
        var grid = new UniformGrid { Columns = 3 };
        // The inverted binding makes this grid and loopGrid mutually exclusive: while
        // IsEditingLoop is true only loopGrid shows, otherwise only these enter/exit tiles show.
        grid.Bind(Visual.IsVisibleProperty, new Binding("IsEditingLoop")
        {
            Converter = new FuncValueConverter<bool, bool>(loop => !loop)
        });

        foreach (var effect in Effects)
        {
            grid.Children.Add(MakeTile(vm, effect));
        }

        root.Children.Add(grid);

        // loop-effect tiles, only while editing the loop layer
        var loopGrid = new UniformGrid { Columns = 3 };
        loopGrid.Bind(Visual.IsVisibleProperty, new Binding("IsEditingLoop"));

        // Loop values are enumerated on each call rather than cached like Effects; each becomes
        // one tile that highlights when AnimationLoop equals it.
        foreach (var loopEffect in Enum.GetValues<DrawLoopEffect>())
        {
            loopGrid.Children.Add(MakeLoopTile(vm, loopEffect));
        }

        root.Children.Add(loopGrid);

        // timing + preview of the edited effect
        var duration = EditorChrome.MakeField("EditedEffectMs", 1, 60000, double.NaN, "ms", "0");
        // Each step of the field moves the edited duration by 50 ms.
        duration.Increment = 50;
        AutomationProperties.SetName(duration, Se.Language.General.Duration);

        var play = new Button
        {
            Command = vm.ToggleAnimationPlaybackCommand,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        // Disabled while HasAnyAnimation is false; the icon, accessible name and tooltip below all
        // switch on IsPlayingAnimation, so one button serves as both play and stop.
        play.Bind(InputElement.IsEnabledProperty, new Binding("HasAnyAnimation"));
        play.Content = new Icon
        {
            FontSize = 12,
            [!Icon.ValueProperty] = new Binding("IsPlayingAnimation")
            {
                Converter = new FuncValueConverter<bool, string>(playing => playing ? "fa-solid fa-stop" : "fa-solid fa-play")
            }
        };
        play.Bind(AutomationProperties.NameProperty, new Binding("IsPlayingAnimation")
        {
            Converter = new FuncValueConverter<bool, string>(playing => playing ? Se.Language.Assa.DrawAnimationStop : Se.Language.Assa.DrawAnimationPlay)
        });
        // The hint setting is read once when the panel is built, so changing it later neither adds
        // nor removes the tooltip on an existing panel.
        if (Se.Settings.Appearance.ShowHints)
        {
            play.Bind(ToolTip.TipProperty, new Binding("IsPlayingAnimation")
            {
                Converter = new FuncValueConverter<bool, string>(playing => playing ? Se.Language.Assa.DrawAnimationStop : Se.Language.Assa.DrawAnimationPlay)
            });
        }

        root.Children.Add(EditorChrome.MakePropertyRow(Se.Language.General.Duration, duration, play));

        // shown while the loop is blocked
        var loopBlocked = new TextBlock
        {
            Text = Se.Language.Assa.DrawAnimationLoopBlocked,
            FontSize = 11.5,
            TextWrapping = TextWrapping.Wrap,
            Foreground = new SolidColorBrush(Color.FromRgb(230, 160, 40))
        };
        // The amber warning shows only while IsLoopBlocked is true.
        loopBlocked.Bind(Visual.IsVisibleProperty, new Binding("IsLoopBlocked"));
        root.Children.Add(loopBlocked);

        // layer hint
        root.Children.Add(new TextBlock
        {
            Text = Se.Language.Assa.DrawAnimationLayerHint,
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap,
            Foreground = EditorChrome.FaintTextBrush
        });

        // The header sits outside root so it stays visible and clickable after root collapses.
        var inShell = new StackPanel { Spacing = 8 };
        inShell.Children.Add(MakeHeader(vm));
        inShell.Children.Add(root);

        // The whole section, header included, disappears while CanAnimate is false; the one-pixel
        // top border separates it from the controls above.
        return new Border
        {
            Child = inShell,
            BorderBrush = EditorChrome.LineBrush,
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(12, 10, 12, 12),
            [!Visual.IsVisibleProperty] = new Binding("CanAnimate")
        };
    }

    private static Button MakeHeader(AssaDrawViewModel vm)
    {
        // Chevron points down while expanded and right while collapsed.
        var chevron = new Icon
        {
            FontSize = 10,
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = EditorChrome.DimTextBrush,
            [!Icon.ValueProperty] = new Binding("IsAnimationExpanded")
            {
                Converter = new FuncValueConverter<bool, string>(expanded => expanded ? "fa-solid fa-chevron-down" : "fa-solid fa-chevron-right")
            }
        };

        // AnimationSummary is cut with an ellipsis when the third column is narrower than the
        // text.
        var summary = new TextBlock
        {
            FontSize = 11,
            Foreground = EditorChrome.AccentBrush,
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis,
            [!TextBlock.TextProperty] = new Binding("AnimationSummary")
        };

        // Columns: chevron, title, then the summary filling the remaining width, pushed to the
        // right edge.
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
            ColumnSpacing = 6
        };

        header.Children.Add(chevron);

        var title = EditorChrome.MakeSectionHeader(Se.Language.Assa.DrawAnimation);
        Grid.SetColumn(title, 1);
        header.Children.Add(title);

        summary.HorizontalAlignment = HorizontalAlignment.Right;
        Grid.SetColumn(summary, 2);
        header.Children.Add(summary);

        // Transparent background, no border and no padding make the button read as a plain header
        // row while the whole row still toggles expansion.
        return new Button
        {
            Content = header,
            Command = vm.ToggleAnimationExpandedCommand,
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Padding = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            [AutomationProperties.NameProperty] = Se.Language.Assa.DrawAnimation
        };
    }

    /// <summary>
    /// Builds one picker button whose background, border brush and font weight follow the shared
    /// editing flags; when both flags are bools exactly one of the three buttons matches.
    /// </summary>
    private static Button MakeSegment(string text, ICommand command, Part part)
    {
        var button = new Button
        {
            Content = text,
            Command = command,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Padding = new Thickness(6, 3),
            FontSize = 12,
            CornerRadius = new CornerRadius(6),
            BorderThickness = new Thickness(1),
        };

        // a loop selection deselects the in/out toggles and vice versa
        bool MatchesPart(IReadOnlyList<object> values) =>
            values is { Count: 2 } && values[0] is bool loop && values[1] is bool isOut &&
            (part == Part.Loop ? loop : (!loop && isOut == (part == Part.Out)));

        // Example: IsEditingLoop false and IsEditingOutEffect true gives In false (true == false),
        // Out true (true == true) and Loop false; with IsEditingLoop true only Loop matches
        // whatever the out flag is. If the list does not hold exactly two bools, MatchesPart
        // returns false and the button shows unselected.
        MultiBinding CreateSelectionBinding(Func<bool, object> pick) => new()
        {
            Bindings =
            {
                new Binding("IsEditingLoop"),
                new Binding("IsEditingOutEffect"),
            },
            Converter = new FuncMultiValueConverter<object, object>(values => pick(MatchesPart(values.ToList())))
        };

        // Three separate multi-bindings each re-run MatchesPart when either flag changes and map
        // the result to one style value.
        button[!TemplatedControl.BackgroundProperty] = CreateSelectionBinding(selected => selected ? EditorChrome.AccentSoftBrush : Brushes.Transparent);
        button[!TemplatedControl.BorderBrushProperty] = CreateSelectionBinding(selected => selected ? EditorChrome.AccentBrush : EditorChrome.SeparatorBrush);
        button[!TemplatedControl.FontWeightProperty] = CreateSelectionBinding(selected => selected ? FontWeight.SemiBold : FontWeight.Normal);
        // The name carries no selected state, since selection is shown only through styling.
        AutomationProperties.SetName(button, text);

        return button;
    }

    // pick tiles: thumbnail above a caption, the picked effect highlighted.
    private static Button MakeLoopTile(AssaDrawViewModel vm, DrawLoopEffect effect)
    {
        // The caption is resolved once here; unlike MakeTile, loop names do not depend on the
        // in/out direction.
        var name = GetLoopName(effect);
        
        var thumbnail = new AnimationThumbnail
        {
            LoopEffect = effect,
            Width = 64,
            Height = 36,
        };

        var label = new TextBlock
        {
            Text = name,
            FontSize = 10.5,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Foreground = EditorChrome.DimTextBrush
        };

        var content = new StackPanel { Spacing = 2 };
        content.Children.Add(thumbnail);
        content.Children.Add(label);

        // PickLoopEffectCommand receives this tile's DrawLoopEffect as its parameter.
        var button = new Button
        {
            Content = content,
            Command = vm.PickLoopEffectCommand,
            CommandParameter = effect,
            Margin = new Thickness(2),
            Padding = new Thickness(3),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            CornerRadius = new CornerRadius(6),
            BorderThickness = new Thickness(1.5),
        };

        // Only the tile equal to AnimationLoop gets a frame and tint; the others stay fully
        // transparent even though every tile has a 1.5 border.
        button.Bind(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty, new Binding("AnimationLoop")
        {
            Converter = new FuncValueConverter<DrawLoopEffect, IBrush>(e => e == effect ? EditorChrome.AccentBrush : Brushes.Transparent)
        });
        button.Bind(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new Binding("AnimationLoop")
        {
            Converter = new FuncValueConverter<DrawLoopEffect, IBrush>(e => e == effect ? EditorChrome.AccentSoftBrush : Brushes.Transparent)
        });
        AutomationProperties.SetName(button, name);

        return button;
    }

    /// <summary>
    /// Maps a loop effect to its localized caption; any value without its own arm falls back to the
    /// general None text.
    /// </summary>
    public static string GetLoopName(DrawLoopEffect effect)
    {
        var language = Se.Language.Assa;
        return effect switch
        {
            DrawLoopEffect.Spin => language.DrawAnimationSpin,
            DrawLoopEffect.Pulse => language.DrawAnimationPulse,
            DrawLoopEffect.Blink => language.DrawAnimationBlink,
            DrawLoopEffect.Bounce => language.DrawAnimationBounce,
            DrawLoopEffect.Shake => language.DrawAnimationShake,
            DrawLoopEffect.Swing => language.DrawAnimationSwing,
            DrawLoopEffect.Flip => language.DrawAnimationFlip,
            _ => Se.Language.General.None
        };
    }

    // pick tiles: thumbnail above a caption, the picked effect highlighted.
    private static Button MakeTile(AssaDrawViewModel vm, DrawAnimationEffect effect)
    {
        var thumbnail = new AnimationThumbnail
        {
            Effect = effect,
            Width = 64,
            Height = 36,
        };
        
        // IsOut follows IsEditingOutEffect, so the thumbnail is told which direction is being
        // edited without rebuilding the tile.
        thumbnail.Bind(AnimationThumbnail.IsOutProperty, new Binding("IsEditingOutEffect"));

        var label = new TextBlock
        {
            FontSize = 10.5,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Foreground = EditorChrome.DimTextBrush
        };
        
        // The caption is recomputed whenever IsEditingOutEffect changes; Left, for example, shows
        // the from-left text while the in effect is edited and the to-left text while the out
        // effect is edited.
        label[!TextBlock.TextProperty] = new Binding("IsEditingOutEffect")
        {
            Converter = new FuncValueConverter<bool, string>(isOut => GetName(effect, isOut))
        };

        var content = new StackPanel { Spacing = 2 };
        content.Children.Add(thumbnail);
        content.Children.Add(label);

        // PickEffectCommand receives this tile's DrawAnimationEffect; one tile set serves both in
        // and out editing.
        var button = new Button
        {
            Content = content,
            Command = vm.PickEffectCommand,
            CommandParameter = effect,
            Margin = new Thickness(2),
            Padding = new Thickness(3),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            CornerRadius = new CornerRadius(6),
            BorderThickness = new Thickness(1.5),
        };

        // The highlight follows EditedEffect, so it moves when that property changes with no need
        // to rebuild the tiles.
        button[!Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty] = new Binding("EditedEffect")
        {
            Converter = new FuncValueConverter<DrawAnimationEffect, IBrush>(e => e == effect ? EditorChrome.AccentBrush : Brushes.Transparent)
        };
        button[!Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty] = new Binding("EditedEffect")
        {
            Converter = new FuncValueConverter<DrawAnimationEffect, IBrush>(e => e == effect ? EditorChrome.AccentSoftBrush : Brushes.Transparent)
        };
        // The accessible name tracks the same direction-dependent caption as the label.
        button.Bind(AutomationProperties.NameProperty, new Binding("IsEditingOutEffect")
        {
            Converter = new FuncValueConverter<bool, string>(isOut => GetName(effect, isOut))
        });

        return button;
    }

    /// <summary>
    /// Fade, Pop, Zoom and Spin have one caption for both directions; the four directional effects
    /// switch between from and to wording on isOut, and unmatched values fall back to the general
    /// None text.
    /// </summary>
    public static string GetName(DrawAnimationEffect effect, bool isOut)
    {
        var language = Se.Language.Assa;
        return effect switch
        {
            DrawAnimationEffect.Fade => language.DrawAnimationFade,
            DrawAnimationEffect.Pop => language.DrawAnimationPop,
            DrawAnimationEffect.Zoom => language.DrawAnimationZoom,
            DrawAnimationEffect.Spin => language.DrawAnimationSpin,
            DrawAnimationEffect.Left => isOut ? language.DrawAnimationToLeft : language.DrawAnimationFromLeft,
            DrawAnimationEffect.Right => isOut ? language.DrawAnimationToRight : language.DrawAnimationFromRight,
            DrawAnimationEffect.Top => isOut ? language.DrawAnimationToTop : language.DrawAnimationFromTop,
            DrawAnimationEffect.Bottom => isOut ? language.DrawAnimationToBottom : language.DrawAnimationFromBottom,
            _ => Se.Language.General.None
        };
    }
}
