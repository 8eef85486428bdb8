/*
 * Draws animated, bitmap-free previews of subtitle effects into an Avalonia DrawingContext. Render
 * maps an effect to a preview kind and folds the clock into a 3.6 second loop with phase p from 0
 * to 1. It then paints a background and lays the sample text out as per-glyph geometry through
 * GetLayout and BuildLayout. Finally it hands off to a per-kind routine. Most routines call
 * DrawText with a callback that returns a GlyphStyle (fill, opacity, scale, offsets, glow or a
 * replacement character) for each glyph. Particle and flicker effects get their randomness from
 * Hash(index, salt), so a given time always produces the same frame. The glyph cache, the layout
 * cache and the heart shape are static and shared by every call.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect.Effects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect;

/// <summary>
/// Renders freely scalable approximations of each advanced effect , procedurally, so the
/// previews need no bitmaps and look identical at any size.
/// </summary>
public static class EffectPreviewRenderer
{
    /// <summary>
    /// Length of one preview loop in seconds. Render folds any time into [0, 3.6) and most effects
    /// work on the fraction p of it, so a poster fraction of 0.5 becomes 1.8 seconds.
    /// </summary>
    public const double CycleSeconds = 3.6;
    private const string ScrambleChars = "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789#$%&@";
    /// <summary>
    /// Character pool for the falling columns behind the Matrix preview. It is indexed the same
    /// way, by modulo on its length.
    /// </summary>
    private const string MatrixChars = "01アイウエオカキクケコサシスセソタチツテト";

    /// <summary>
    /// Every preview glyph is built with this bold default-family typeface. The glyph cache key
    /// holds only text and size, so all cached geometry belongs to this one typeface.
    /// </summary>
    private static readonly Typeface BoldTypeface = new(FontFamily.Default, weight: FontWeight.Bold);
    /// <summary>
    /// Dark, nearly opaque stroke brush that DrawText uses for the outline behind each glyph.
    /// </summary>
    private static readonly IBrush OutlineBrush = new SolidColorBrush(Color.FromArgb(230, 16, 16, 20));
    /// <summary>
    /// Per text element and font size, holds the outline geometry (null for whitespace), the
    /// advance width and the line height. GetGlyph empties the whole dictionary once it holds more
    /// than 4000 entries.
    /// </summary>
    private static readonly Dictionary<(string Text, double Size), (Geometry? Geometry, double Width, double Height)> GlyphCache = [];
    /// <summary>
    /// Finished layouts, keyed by text, rounded font size, rounded wrap width and line limit.
    /// GetLayout empties it once it holds more than 200 entries.
    /// </summary>
    private static readonly Dictionary<(string Text, double Size, double MaxWidth, int MaxLines), PreviewTextLayout> LayoutCache = [];
    /// <summary>
    /// Unit-square heart outline, built on first use by GetHeartGeometry and reused for every heart
    /// afterwards.
    /// </summary>
    private static Geometry? _heartGeometry;

    /// <summary>
    /// Seconds into the cycle at which to capture a still poster for the pack gallery.
    /// Tuned so the characteristic effect is already visible in the first frame.
    /// </summary>
    public static double GetPosterTime(EffectPreviewKind kind)
    {
        // Each arm gives a fraction of the loop, and the result is scaled by CycleSeconds. For
        // example, Glitch gives 0.08 × 3.6 = 0.288 s, and kinds not listed fall back to 0.60 × 3.6
        // = 2.16 s.
        return kind switch
        {
            EffectPreviewKind.ScreenFadeIn => 0.30,
            EffectPreviewKind.ScreenFadeOut => 0.75,
            EffectPreviewKind.TvClose => 0.35,
            EffectPreviewKind.Typewriter or EffectPreviewKind.TypewriterHighlight => 0.42,
            EffectPreviewKind.Karaoke or EffectPreviewKind.WordPop or EffectPreviewKind.ScrambleReveal => 0.45,
            EffectPreviewKind.HighlightBox or EffectPreviewKind.BoldCaptions => 0.35,
            EffectPreviewKind.SingleWordPop => 0.30,
            EffectPreviewKind.SmoothFill => 0.42,
            EffectPreviewKind.BlurInWords => 0.32,
            EffectPreviewKind.RollingCaptions => 0.70,
            EffectPreviewKind.WordByWord => 0.40,
            EffectPreviewKind.SlideInLeft or EffectPreviewKind.SlideInRight => 0.13,
            EffectPreviewKind.BounceIn => 0.13,
            EffectPreviewKind.WordFlip3D => 0.17,
            EffectPreviewKind.CinematicTitle => 0.30,
            EffectPreviewKind.StarWarsScroll or EffectPreviewKind.CreditsScroll => 0.45,
            EffectPreviewKind.Confetti => 0.16,
            EffectPreviewKind.Glitch => 0.08,
            _ => 0.60,
        } * CycleSeconds;
    }

    /// <summary>
    /// Draws one frame. The time argument is in seconds, and only effects that read it directly
    /// (waves, glitch, rain, stars) keep moving across loop boundaries; the rest restart every
    /// CycleSeconds.
    /// </summary>
    public static void Render(DrawingContext ctx, Rect bounds, IAdvancedEffectDisplay effect, double time, string text)
    {
        // Below 4 px in either dimension nothing at all is drawn, not even the background.
        if (bounds.Width < 4 || bounds.Height < 4)
        {
            return;
        }

        var kind = AdvancedEffectCatalog.GetPreviewKind(effect);
        // Example: time 5.4 gives loop 1.8 and p 0.5. Effects driven by p start over at every
        // loop.
        var loop = time % CycleSeconds;
        var p = loop / CycleSeconds;

        // The background is painted first so text lands on top. Overlays such as fades, bars,
        // scratches and particles are drawn after the text in their own branches.
        DrawBackground(ctx, bounds, kind, time);

        var small = bounds.Height < 120;
        // Small previews (under 120 px tall) use larger proportions. For a 200×100 preview,
        // min(100×0.19, 200×0.1) = 19; for 400×300, min(33, 24) = 24. The result is then clamped
        // to 8..64.
        var fontSize = Math.Clamp(Math.Min(bounds.Height * (small ? 0.19 : 0.11), bounds.Width * (small ? 0.1 : 0.06)), 8.0, 64.0);
        // A third line is allowed only when the preview is taller than 150 px; longer text is cut
        // with an ellipsis by BuildLayout.
        var maxLines = bounds.Height > 150 ? 3 : 2;
        if (kind is EffectPreviewKind.LowerThird or EffectPreviewKind.CreditsScroll)
        {
            // These two kinds draw in narrower or scrolling areas, so their text is set 20%
            // smaller.
            fontSize *= 0.8;
        }
        // Only these five effect types carry the UpperCase switch that the preview honours; other
        // effects keep the text as given.
        if (effect is AdvancedEffectHighlightBox { UpperCase: true }
            or AdvancedEffectSingleWordPop { UpperCase: true }
            or AdvancedEffectBoldCaptions { UpperCase: true }
            or AdvancedEffectSmoothFill { UpperCase: true }
            or AdvancedEffectBlurInWords { UpperCase: true })
        {
            // The parameter itself is reassigned, so the SingleWordPop and RollingCaptions paths,
            // which split text again themselves, also see the upper-case form.
            text = text.ToUpper(CultureInfo.CurrentCulture);
        }

        // Lines wrap at 86% of the preview width; layouts are cached, so repeated frames with the
        // same inputs reuse one layout.
        var layout = GetLayout(text, fontSize, bounds.Width * 0.86, maxLines);
        // Empty or whitespace-only text produces no glyphs, and then only the background is drawn.
        if (layout.Glyphs.Count == 0)
        {
            return;
        }

        // Glyph coordinates are relative to this origin. The text block is centred horizontally,
        // with its bottom 10% of the height above the preview bottom, like a normal subtitle
        // position.
        var origin = new Point(bounds.X + (bounds.Width - layout.Width) / 2, bounds.Bottom - layout.Height - bounds.Height * 0.1);

        switch (kind)
        {
            case EffectPreviewKind.ScreenFadeIn:
                DrawText(ctx, layout, origin, _ => GlyphStyle.Default(Brushes.White));
                // The black cover falls from fully opaque to clear over the first 60% of the loop.
                // At p = 0.3: 0.5 eases to 0.875, leaving opacity 0.125.
                FillRect(ctx, bounds, Colors.Black, 1 - EaseOutCubic(Clamp01(p / 0.6)));
                break;

            case EffectPreviewKind.ScreenFadeOut:
                DrawText(ctx, layout, origin, _ => GlyphStyle.Default(Brushes.White));
                // The cover starts at p = 0.35 and is fully black from p = 0.9. At p = 0.625: 0.5
                // cubed gives 0.125 opacity.
                FillRect(ctx, bounds, Colors.Black, EaseInCubic(Clamp01((p - 0.35) / 0.55)));
                break;

            case EffectPreviewKind.TvClose:
                DrawTvClose(ctx, bounds, layout, origin, p);
                break;

            case EffectPreviewKind.FadeInOut:
            {
                // Linear ramp in over the first 20% and out over the last 20%; p = 0.1 gives 0.5,
                // and p from 0.2 to 0.8 gives 1.
                var opacity = Math.Min(Clamp01(p / 0.2), Clamp01((1 - p) / 0.2));
                DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = Brushes.White, Opacity = opacity, ScaleX = 1, ScaleY = 1 });
                break;
            }

            case EffectPreviewKind.SlideInLeft:
            case EffectPreviewKind.SlideInRight:
            {
                // -1 moves the text to the left of its resting place, +1 to the right; the text
                // both enters and leaves on that side.
                var side = kind == EffectPreviewKind.SlideInLeft ? -1 : 1;
                var progress = EaseOutCubic(Clamp01(p / 0.25));
                var exit = EaseInCubic(Clamp01((p - 0.8) / 0.18));
                // At p = 0 the offset is half the preview width plus half the text width, which
                // puts the block just past the edge. From p = 0.25 to 0.8 the offset is zero. From
                // 0.8 to 0.98 the exit term grows back to a full offset.
                var dx = (1 - progress + exit) * side * (bounds.Width * 0.5 + layout.Width / 2);
                DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = Brushes.White, Opacity = 1, ScaleX = 1, ScaleY = 1, Dx = dx });
                break;
            }

            case EffectPreviewKind.BounceIn:
                DrawText(ctx, layout, origin, g =>
                {
                    // Each glyph starts 0.03 of the loop after the previous one and takes 0.2 to
                    // land. Spaces carry Index -1 but are never styled, because DrawText skips
                    // them.
                    var t = Clamp01((p - g.Index * 0.03) / 0.2);
                    // With t = 0 the scale is 0 and the glyph is hidden. EaseOutBack overshoots
                    // past 1 before settling at exactly 1 when t = 1.
                    var scale = EaseOutBack(t, 2.6);
                    return new GlyphStyle { Fill = Brushes.White, Opacity = t > 0 ? 1 : 0, ScaleX = scale, ScaleY = scale };
                });
                break;

            case EffectPreviewKind.WordFlip3D:
                DrawText(ctx, layout, origin, g =>
                {
                    // Words start 0.12 apart and flip over 0.16 of the loop. Width grows from 85%
                    // to full while height overshoots, which suggests a turn about the horizontal
                    // axis.
                    var t = Clamp01((p - g.Word * 0.12) / 0.16);
                    return new GlyphStyle { Fill = Brushes.White, Opacity = t > 0 ? 1 : 0, ScaleX = 0.85 + 0.15 * t, ScaleY = EaseOutBack(t, 2.2) };
                });
                break;

            case EffectPreviewKind.ZoomIn:
            case EffectPreviewKind.ZoomOut:
            {
                var t = EaseInOutSine(p);
                // ZoomIn grows from 1 to 1.12 across the whole loop and ZoomOut shrinks the
                // opposite way; both jump back when the loop restarts.
                var scale = kind == EffectPreviewKind.ZoomIn ? 1 + 0.12 * t : 1.12 - 0.12 * t;
                var center = new Point(origin.X + layout.Width / 2, origin.Y + layout.Height / 2);
                // The scale is pushed about the centre of the text block and stays in force until
                // the using scope ends at the close of this case.
                using var pushed = ctx.PushTransform(ScaleAbout(center, scale, scale));
                DrawText(ctx, layout, origin, _ => GlyphStyle.Default(Brushes.White));
                break;
            }

            case EffectPreviewKind.Typewriter:
            case EffectPreviewKind.TypewriterHighlight:
            {
                // The number of shown glyphs grows linearly to all of them at p = 0.7. With 10
                // glyphs at p = 0.35, indexes 0 to 4 are drawn.
                var visible = Clamp01(p / 0.7) * layout.VisibleCount;
                var highlight = kind == EffectPreviewKind.TypewriterHighlight;
                var yellow = new SolidColorBrush(Color.FromRgb(255, 224, 90));
                DrawText(ctx, layout, origin, g =>
                {
                    if (g.Index >= visible)
                    {
                        return new GlyphStyle { Fill = Brushes.White, Opacity = 0, ScaleX = 1, ScaleY = 1 };
                    }
                    // Only the glyph whose index falls in [visible - 1, visible) counts as the
                    // newest one. The cursor highlight ends at p = 0.72, just after typing
                    // completes at 0.7.
                    if (highlight && g.Index >= visible - 1 && p < 0.72)
                    {
                        return new GlyphStyle
                        {
                            Fill = yellow, Opacity = 1, ScaleX = 1.15, ScaleY = 1.15,
                            Glow = Color.FromRgb(255, 196, 0)
                        };
                    }
                    return GlyphStyle.Default(Brushes.White);
                });
                break;
            }

            case EffectPreviewKind.WordByWord:
            {
                // Word reveal position runs from 0 to WordCount by p = 0.7.
                var progress = Clamp01(p / 0.7) * layout.WordCount;
                DrawText(ctx, layout, origin, g =>
                {
                    // Each word fades and rises over 0.4 of a word step. With progress 2.2, word 2
                    // gets t = 0.5: half opacity and an offset of 0.125 × 0.35 font sizes below
                    // its place.
                    var t = Clamp01((progress - g.Word) * 2.5);
                    return new GlyphStyle { Fill = Brushes.White, Opacity = t, ScaleX = 1, ScaleY = 1, Dy = (1 - EaseOutCubic(t)) * layout.FontSize * 0.35 };
                });
                break;
            }

            case EffectPreviewKind.Karaoke:
            {
                // Only a Karaoke effect with RightToLeft set reverses the fill order.
                var rtl = effect is AdvancedEffectKaraoke { RightToLeft: true };
                // The sung colour sweeps across every glyph by p = 0.8.
                var progress = Clamp01(p / 0.8) * layout.VisibleCount;
                var sung = new SolidColorBrush(Color.FromRgb(255, 214, 10));
                var unsung = new SolidColorBrush(Color.FromRgb(242, 242, 242));
                DrawText(ctx, layout, origin, g =>
                {
                    // In right-to-left mode, the last glyph is coloured first.
                    var position = rtl ? layout.VisibleCount - 1 - g.Index : g.Index;
                    return GlyphStyle.Default(position < progress ? sung : unsung);
                });
                break;
            }

            case EffectPreviewKind.WordPop:
                DrawWordPop(ctx, layout, origin, p, effect as AdvancedEffectFancyKaraoke);
                break;

            case EffectPreviewKind.HighlightBox:
                DrawHighlightBox(ctx, layout, origin, p, effect as AdvancedEffectHighlightBox);
                break;

            case EffectPreviewKind.SingleWordPop:
                // This path ignores the shared layout and builds its own one-word layout from the
                // raw text and font size.
                DrawSingleWordPop(ctx, bounds, text, fontSize, p, effect as AdvancedEffectSingleWordPop);
                break;

            case EffectPreviewKind.BoldCaptions:
                DrawBoldCaptions(ctx, layout, origin, p, effect as AdvancedEffectBoldCaptions);
                break;

            case EffectPreviewKind.SmoothFill:
                DrawSmoothFill(ctx, layout, origin, p, effect as AdvancedEffectSmoothFill);
                break;

            case EffectPreviewKind.BlurInWords:
                DrawBlurInWords(ctx, layout, origin, p, effect as AdvancedEffectBlurInWords);
                break;

            case EffectPreviewKind.RollingCaptions:
                // Builds two one-line layouts of its own from the raw text instead of using the
                // wrapped layout.
                DrawRollingCaptions(ctx, bounds, text, fontSize, p);
                break;

            case EffectPreviewKind.ScrambleReveal:
            {
                var reveal = Clamp01(p / 0.7) * layout.VisibleCount;
                // The scrambled characters change 14 times a second, following absolute time
                // rather than the loop phase.
                var frame = (int)(time * 14);
                var green = new SolidColorBrush(Color.FromRgb(124, 255, 178));
                DrawText(ctx, layout, origin, g =>
                {
                    if (g.Index < reveal)
                    {
                        return GlyphStyle.Default(Brushes.White);
                    }
                    // Mixing frame and index gives neighbouring glyphs and successive frames
                    // different characters. DrawText swaps in this character's geometry in place
                    // of the real one.
                    var ch = ScrambleChars[(frame * 31 + g.Index * 17) % ScrambleChars.Length];
                    return new GlyphStyle { Fill = green, Opacity = 0.85, ScaleX = 1, ScaleY = 1, Replacement = ch.ToString() };
                });
                break;
            }

            case EffectPreviewKind.WordSpacing:
            {
                // Extra gap per word grows to 0.3 font sizes by p = 0.45 and then holds.
                var extra = layout.FontSize * 0.3 * EaseInOutSine(Clamp01(p / 0.45));
                // Words spread about each line's centre. With 3 words on a line, word 0 moves by
                // -extra, word 1 stays and word 2 moves by +extra.
                DrawText(ctx, layout, origin, g => new GlyphStyle { Fill = Brushes.White, Opacity = 1, ScaleX = 1, ScaleY = 1, Dx = (g.WordInLine - (g.WordsInLine - 1) / 2.0) * extra });
                break;
            }

            case EffectPreviewKind.RainbowPulse:
                DrawText(ctx, layout, origin, g =>
                {
                    // Hue drifts with time, and each glyph is offset 0.07 around the colour wheel
                    // from the one before.
                    var hue = (time * 0.35 + g.Index * 0.07) % 1;
                    // Each glyph breathes ±7% in size, out of phase with its neighbours.
                    var scale = 1 + 0.07 * Math.Sin(time * 5 + g.Index * 0.6);
                    return new GlyphStyle { Fill = new SolidColorBrush(FromHsv(hue, 0.75, 1)), Opacity = 1, ScaleX = scale, ScaleY = scale };
                });
                break;

            case EffectPreviewKind.Wave:
            case EffectPreviewKind.WaveBlue:
            {
                var blue = kind == EffectPreviewKind.WaveBlue;
                DrawText(ctx, layout, origin, g =>
                {
                    // Subtracting index × 0.55 shifts the phase per glyph, so the crest travels
                    // along the text.
                    var wave = Math.Sin(time * 5 - g.Index * 0.55);
                    // WaveBlue shifts colour between two blues with the wave height; plain Wave
                    // stays white.
                    IBrush fill = blue
                        ? new SolidColorBrush(Lerp(Color.FromRgb(58, 123, 255), Color.FromRgb(92, 242, 255), (wave + 1) / 2))
                        : Brushes.White;
                    // Negative Dy lifts the glyph. The crest sits 0.22 font sizes above the
                    // baseline and the trough the same distance below.
                    return new GlyphStyle { Fill = fill, Opacity = 1, ScaleX = 1, ScaleY = 1, Dy = -wave * layout.FontSize * 0.22 };
                });
                break;
            }

            case EffectPreviewKind.Glitch:
                DrawGlitch(ctx, bounds, layout, origin, time);
                break;

            case EffectPreviewKind.NeonBurst:
            {
                // During the first quarter of the loop the scale overshoots and lands at 1; after
                // that it holds at 1.
                var scale = p < 0.25 ? EaseOutBack(p / 0.25, 3) : 1.0;
                // Maps the burst onto 0.6..1 (plus the overshoot), so the text never starts from
                // nothing.
                var settled = 0.6 + 0.4 * scale;
                // The glow colour swings between pink and cyan at a fixed rate, independent of the
                // loop.
                var hue = 0.5 + 0.5 * Math.Sin(time * 6);
                var glow = Lerp(Color.FromRgb(255, 43, 214), Color.FromRgb(43, 228, 255), hue);
                var center = new Point(origin.X + layout.Width / 2, origin.Y + layout.Height / 2);
                using var pushed = ctx.PushTransform(ScaleAbout(center, settled, settled));
                DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = new SolidColorBrush(Color.FromRgb(255, 240, 255)), Opacity = 1, ScaleX = 1, ScaleY = 1, Glow = glow });
                break;
            }

            case EffectPreviewKind.AudioPulse:
            {
                const double bpm = 84;
                // A sine at 84/60 = 1.4 Hz with its negative half cut off; raising it to the
                // fourth power turns it into short peaks.
                var beat = Math.Pow(Math.Max(0, Math.Sin(time * Math.PI * 2 * (bpm / 60))), 4);
                var scale = 1 + 0.12 * beat;
                var center = new Point(origin.X + layout.Width / 2, origin.Y + layout.Height / 2);
                using var pushed = ctx.PushTransform(ScaleAbout(center, scale, scale));
                // Glow appears only above beat 0.1, with its alpha following the beat.
                DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = Brushes.White, Opacity = 1, ScaleX = 1, ScaleY = 1, Glow = beat > 0.1 ? Color.FromArgb((byte)(255 * beat), 48, 224, 255) : null });
                break;
            }

            case EffectPreviewKind.Matrix:
            {
                // The rain is drawn before the text so the text sits in front; column glyphs are
                // 70% of the text size.
                DrawMatrixRain(ctx, bounds, time, layout.FontSize * 0.7);
                // The text reveals glyph by glyph by p = 0.6.
                var visible = Clamp01(p / 0.6) * layout.VisibleCount;
                var green = new SolidColorBrush(Color.FromRgb(200, 255, 208));
                DrawText(ctx, layout, origin, g =>
                    new GlyphStyle { Fill = green, Opacity = g.Index < visible ? 1 : 0, ScaleX = 1, ScaleY = 1, Glow = Color.FromRgb(0, 255, 70) });
                break;
            }

            case EffectPreviewKind.OldMovie:
            {
                // Frames tick 12 times a second. Each frame picks a fixed opacity between 0.85 and
                // 1, giving a stepped flicker.
                var frame = (int)(time * 12);
                var flicker = 0.85 + 0.15 * Hash(frame, 3);
                var cream = new SolidColorBrush(Color.FromRgb(244, 230, 200));
                DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = cream, Opacity = flicker, ScaleX = 1, ScaleY = 1 });
                // Drawn after the text so scratches, dust and vignette also cover the words.
                DrawOldMovieOverlay(ctx, bounds, frame);
                break;
            }

            case EffectPreviewKind.CinematicTitle:
                DrawCinematicTitle(ctx, bounds, layout, p);
                break;

            case EffectPreviewKind.LowerThird:
                DrawLowerThird(ctx, bounds, layout, p, effect as AdvancedEffectLowerThird);
                break;

            case EffectPreviewKind.StarWarsScroll:
                DrawStarWars(ctx, bounds, layout, p);
                break;

            case EffectPreviewKind.CreditsScroll:
            {
                // The block's top travels from the preview bottom at p = 0 to one layout height
                // above the preview top at p = 1.
                var travel = bounds.Height + layout.Height;
                var top = bounds.Bottom - p * travel;
                DrawText(ctx, layout, new Point(origin.X, top), _ => GlyphStyle.Default(Brushes.White));
                break;
            }

            default:
                DrawText(ctx, layout, origin, _ => GlyphStyle.Default(Brushes.White));
                // Covers Snow, Fireflies, Confetti, Hearts and any other unlisted kind. The
                // foreground pass draws nothing for kinds it does not handle.
                DrawSceneForeground(ctx, bounds, kind, time, effect);
                break;
        }
    }

    /// <summary>
    /// Paints a two-colour slanted gradient chosen by kind, then adds one of: moving stars, static
    /// stars, rain, or a sunset glow with a horizon.
    /// </summary>
    private static void DrawBackground(DrawingContext ctx, Rect bounds, EffectPreviewKind kind, double time)
    {
        var (top, bottom) = kind switch
        {
            EffectPreviewKind.Matrix => (Color.FromRgb(1, 11, 4), Color.FromRgb(0, 20, 6)),
            EffectPreviewKind.OldMovie => (Color.FromRgb(107, 78, 49), Color.FromRgb(46, 32, 18)),
            EffectPreviewKind.Starfield or EffectPreviewKind.StarWarsScroll => (Color.FromRgb(2, 3, 10), Color.FromRgb(8, 10, 28)),
            EffectPreviewKind.Snow => (Color.FromRgb(29, 43, 69), Color.FromRgb(62, 82, 112)),
            EffectPreviewKind.Rain => (Color.FromRgb(20, 28, 38), Color.FromRgb(39, 51, 64)),
            EffectPreviewKind.Fireflies => (Color.FromRgb(8, 20, 18), Color.FromRgb(20, 42, 30)),
            EffectPreviewKind.Hearts => (Color.FromRgb(58, 16, 42), Color.FromRgb(106, 31, 69)),
            EffectPreviewKind.Confetti => (Color.FromRgb(28, 20, 58), Color.FromRgb(56, 34, 94)),
            _ => (Color.FromRgb(36, 44, 72), Color.FromRgb(13, 16, 28)),
        };

        // Relative points make the gradient run from the top-left to 30% across the bottom,
        // whatever the size.
        ctx.FillRectangle(new LinearGradientBrush
        {
            StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
            EndPoint = new RelativePoint(0.3, 1, RelativeUnit.Relative),
            GradientStops = { new GradientStop(top, 0), new GradientStop(bottom, 1) },
        }, bounds);

        switch (kind)
        {
            case EffectPreviewKind.Starfield:
                DrawStarfield(ctx, bounds, time);
                break;

            case EffectPreviewKind.StarWarsScroll:
                DrawStaticStars(ctx, bounds, 60);
                break;

            case EffectPreviewKind.Rain:
                DrawRain(ctx, bounds, time);
                break;

            default:
                // This test depends on the declaration order of EffectPreviewKind. Snow and every
                // kind whose value lies between ScreenFadeOut and Wave inclusive skip the glow and
                // horizon, so reordering the enum changes which previews show them.
                if (kind is not (EffectPreviewKind.Snow or >= EffectPreviewKind.ScreenFadeOut and <= EffectPreviewKind.Wave))
                {
                    // sunset glow and a dark horizon silhouette
                    ctx.FillRectangle(new RadialGradientBrush
                    {
                        Center = new RelativePoint(0.75, 0.3, RelativeUnit.Relative),
                        GradientOrigin = new RelativePoint(0.75, 0.3, RelativeUnit.Relative),
                        RadiusX = new RelativeScalar(0.6, RelativeUnit.Relative),
                        RadiusY = new RelativeScalar(0.6, RelativeUnit.Relative),
                        GradientStops = { new GradientStop(Color.FromArgb(85, 255, 154, 107), 0), new GradientStop(Color.FromArgb(0, 255, 154, 107), 1) }
                    }, bounds);

                    // Closed figure: from bottom-left up to 72% height, a curve across to 66%
                    // height at the right edge, then down and closed along the bottom.
                    var horizon = new StreamGeometry();
                    using (var context = horizon.Open())
                    {
                        context.BeginFigure(new Point(bounds.Left, bounds.Bottom), true);
                        context.LineTo(new Point(bounds.Left, bounds.Top + bounds.Height * 0.72), true);
                        context.CubicBezierTo(
                            new Point(bounds.Left + bounds.Width * 0.30, bounds.Top + bounds.Height * 0.60),
                            new Point(bounds.Left + bounds.Width * 0.60, bounds.Top + bounds.Height * 0.82),
                            new Point(bounds.Right, bounds.Top + bounds.Height * 0.66), true);
                        context.LineTo(new Point(bounds.Right, bounds.Bottom), true);
                        context.EndFigure(true);
                    }
                    // Fill only with a translucent near-black, no outline.
                    ctx.DrawGeometry(new SolidColorBrush(Color.FromArgb(112, 5, 7, 16)), null, horizon);
                }
                break;
        }
    }

    /// <summary>
    /// Draws the particle layer over the text for kinds that have one.
    /// </summary>
    private static void DrawSceneForeground(DrawingContext ctx, Rect bounds, EffectPreviewKind kind, double time, IAdvancedEffectDisplay effect)
    {
        // Scales particle counts by area, where 9216 equals a 96×96 area. For example, 192×96
        // gives 2, and the factor is kept between 1 and 12.
        var densityFactor = Math.Clamp(bounds.Width * bounds.Height / 9216.0, 1, 12);
        switch (kind)
        {
            case EffectPreviewKind.Snow:
            {
                // FlakeCount 200, or a non-snow effect, gives a multiplier of 1; the ratio is
                // clamped to 0.3..4. For example, factor 4 with 400 flakes gives 30 × 2 × 2 = 120.
                var count = (int)(30 * Math.Sqrt(densityFactor) * Math.Clamp((effect as AdvancedEffectSnow)?.FlakeCount / 200.0 ?? 1, 0.3, 4));
                for (var i = 0; i < count; i++)
                {
                    // Size also sets fall speed, radius and opacity, so larger flakes look nearer.
                    var size = 0.4 + 0.6 * Hash(i, 2);
                    // Wrapping over -0.05..1.05 lets flakes enter above and leave below the frame
                    // instead of popping in at the edge.
                    var y = Wrap(Hash(i, 1) + time * 0.08 * size, -0.05, 1.05);
                    // Horizontal sway of ±2% of the width; x is not wrapped.
                    var x = Hash(i, 0) + Math.Sin(time * 1.2 + i) * 0.02;
                    var radius = Math.Max(0.8, bounds.Height * 0.012 * size);
                    ctx.DrawEllipse(new SolidColorBrush(Colors.White, 0.35 + 0.55 * size), null,
                        new Point(bounds.X + x * bounds.Width, bounds.Y + y * bounds.Height), radius, radius);
                }
                break;
            }

            case EffectPreviewKind.Fireflies:
            {
                // Fireflies are far fewer than snowflakes, but scale by the same square root of
                // area.
                var count = (int)(12 * Math.Sqrt(densityFactor));
                for (var i = 0; i < count; i++)
                {
                    var x = Hash(i, 0) + Math.Sin(time * 0.6 + i * 1.7) * 0.05;
                    var y = Hash(i, 1) + Math.Cos(time * 0.5 + i * 2.3) * 0.05;
                    // Squared |sin| makes each light pulse, with brightness from 0.35 to 1.
                    var alpha = 0.35 + 0.65 * Math.Pow(Math.Abs(Math.Sin(time * 1.5 + i)), 2);
                    // Wrapped positions stay inside the frame and are limited to the upper 80% of
                    // the height.
                    var center = new Point(bounds.X + Wrap(x, 0, 1) * bounds.Width, bounds.Y + Wrap(y, 0, 1) * bounds.Height * 0.8);
                    var r = bounds.Height * 0.05;
                    // The radial brush centres on the ellipse bounds by default, giving a bright
                    // core that fades to transparent.
                    var glow = new RadialGradientBrush
                    {
                        GradientStops =
                        {
                            new GradientStop(Color.FromArgb((byte)(230 * alpha), 255, 224, 106), 0),
                            new GradientStop(Color.FromArgb((byte)(90 * alpha), 255, 176, 32), 0.25),
                            new GradientStop(Color.FromArgb(0, 255, 160, 16), 1),
                        }
                    };
                    ctx.DrawEllipse(glow, null, center, r, r);
                }
                break;
            }

            case EffectPreviewKind.Confetti:
                DrawConfetti(ctx, bounds, time, densityFactor);
                break;

            case EffectPreviewKind.Hearts:
                DrawHearts(ctx, bounds, time, densityFactor);
                break;
        }
    }

    private static void DrawStarfield(DrawingContext ctx, Rect bounds, double time)
    {
        // Streaks radiate from the centre and reach the corners: maxRadius is half the diagonal.
        var center = bounds.Center;
        var maxRadius = Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height) / 2;
        // One streak per 150 square pixels, kept between 40 and 400.
        var count = (int)Math.Clamp(bounds.Width * bounds.Height / 150.0, 40, 400);
        for (var i = 0; i < count; i++)
        {
            var angle = Hash(i, 0) * Math.PI * 2;
            var rawT = Hash(i, 1) + time * 0.25;
            var t = Wrap(rawT, 0, 1);
            // Squaring t makes a star move slowly near the centre and speed up outward. Each star
            // restarts at the centre when t wraps.
            var distance = t * t * maxRadius; // accelerate outward
            // The tail is 6% of maxRadius scaled by t, so streaks lengthen as they fly out; Max
            // stops the tail from starting before the centre.
            var start = Math.Max(0, distance - maxRadius * 0.06 * t);
            var direction = new Vector(Math.Cos(angle), Math.Sin(angle));
            // Opacity and stroke width grow with distance, so stars fade in from the centre.
            var pen = new Pen(new SolidColorBrush(Colors.White, Math.Min(1, t * 1.6)),
                Math.Max(0.6, t * 2.2), lineCap: PenLineCap.Round);
            ctx.DrawLine(pen, center + direction * start, center + direction * distance);
        }
    }

    /// <summary>
    /// Fixed star positions from Hash with no time input, so they stay put behind the scroll.
    /// </summary>
    private static void DrawStaticStars(DrawingContext ctx, Rect bounds, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var r = 0.5 + Hash(i, 2) * 0.9;
            ctx.DrawEllipse(new SolidColorBrush(Colors.White, 0.3 + 0.6 * Hash(i, 3)), null,
                new Point(bounds.X + Hash(i, 0) * bounds.Width, bounds.Y + Hash(i, 1) * bounds.Height), r, r);
        }
    }

    /// <summary>
    /// Each drop's depth sets its speed, length, opacity and width together.
    /// </summary>
    private static void DrawRain(DrawingContext ctx, Rect bounds, double time)
    {
        // One drop per 300 square pixels, kept between 30 and 300.
        var count = (int)Math.Clamp(bounds.Width * bounds.Height / 300.0, 30, 300);
        for (var i = 0; i < count; i++)
        {
            var depth = 0.3 + 0.7 * Hash(i, 2);
            // Wrapping over -0.1..1.1 lets streaks enter and exit off-frame.
            var y = Wrap(Hash(i, 1) + time * 1.1 * depth, -0.1, 1.1);
            var x = Hash(i, 0);
            var length = bounds.Height * 0.08 * depth;
            var start = new Point(bounds.X + x * bounds.Width, bounds.Y + y * bounds.Height);
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(174, 200, 232), 0.25 + 0.45 * depth),
                Math.Max(0.6, depth * 1.4));
            // The streak slants left by 15% of its length as it goes down.
            ctx.DrawLine(pen, start, start + new Vector(-length * 0.15, length));
        }
    }

    private static void DrawMatrixRain(DrawingContext ctx, Rect bounds, double time, double size)
    {
        // Characters are at least 5 px tall; columns are 0.9 character sizes wide.
        size = Math.Max(5, size);
        var columns = (int)(bounds.Width / (size * 0.9));
        const int trail = 7;
        for (var col = 0; col < columns; col++)
        {
            var speed = 0.25 + 0.35 * Hash(col, 1);
            // The head cycles over 1.4 heights, so part of each cycle the column is below the
            // frame, leaving a gap before it starts again.
            var head = Wrap(Hash(col, 0) + time * speed, 0, 1.4) * bounds.Height;
            for (var i = 0; i < trail; i++)
            {
                // The trail stacks upward from the head, about one character height apart.
                var y = head - i * size * 1.05;
                // Characters fully outside the vertical range are skipped before any glyph lookup.
                if (y < bounds.Top - size || y > bounds.Bottom)
                {
                    continue;
                }
                // Hash is below 1, so the scaled index stays inside the pool. Passing time × 6 as
                // salt changes each character six times a second.
                var ch = MatrixChars[(int)(Hash(col * 31 + i, (int)(time * 6)) * MatrixChars.Length) % MatrixChars.Length];
                var glyph = GetGlyph(ch.ToString(), size);
                if (glyph.Geometry == null)
                {
                    continue;
                }
                var color = i == 0 ? Color.FromRgb(216, 255, 224) : Color.FromRgb(0, 224, 65);
                // Each character is placed at its column and trail position with its own
                // transform, popped at the end of the iteration.
                using var pushed = ctx.PushTransform(Matrix.CreateTranslation(bounds.X + col * size * 0.9 + size * 0.2, y));
                // Opacity falls along the trail: 0.85 at the head and 0.85 × 1/7 at the last of
                // seven characters.
                using var fade = ctx.PushOpacity(0.85 * (1 - (double)i / trail));
                ctx.DrawGeometry(new SolidColorBrush(color), null, glyph.Geometry);
            }
        }
    }

    /// <summary>
    /// Pieces are thrown from the bottom corners and follow a ballistic arc. They use their own
    /// loop clock, so every CycleSeconds brings a fresh burst.
    /// </summary>
    private static void DrawConfetti(DrawingContext ctx, Rect bounds, double time, double density)
    {
        var t = time % CycleSeconds;
        var count = (int)(36 * Math.Sqrt(density));
        var palette = new[] { Color.FromRgb(255, 77, 109), Color.FromRgb(255, 196, 61), Color.FromRgb(61, 214, 255), Color.FromRgb(124, 255, 107), Color.FromRgb(179, 107, 255) };
        var gravity = bounds.Height * 0.9;
        for (var i = 0; i < count; i++)
        {
            // Even pieces start at the bottom-left corner and odd pieces at the bottom-right
            // corner.
            var fromLeft = i % 2 == 0;
            // Left throws aim at -70° ± 25° and right throws at -110° ± 25°. With y pointing down,
            // the negative sine sends them upward and inward.
            var angleDeg = (fromLeft ? -70 : -110) + (Hash(i, 0) - 0.5) * 50;
            var power = bounds.Height * (0.9 + Hash(i, 1) * 0.8);
            var angle = angleDeg * Math.PI / 180;
            var x = (fromLeft ? bounds.Left : bounds.Right) + Math.Cos(angle) * power * t;
            // Vertical position is the start plus launch speed times t plus half of gravity (0.9
            // heights per second squared) times t squared.
            var y = bounds.Bottom + Math.Sin(angle) * power * t + 0.5 * gravity * t * t;
            // Once a piece has fallen more than 10 px below the frame it is no longer drawn.
            if (y > bounds.Bottom + 10)
            {
                continue;
            }
            var size = Math.Max(2, bounds.Height * 0.035);
            var spin = t * (4 + Hash(i, 2) * 6) + i;
            // Read left to right: centre the strip, squash its height with |cos| to fake a flip,
            // rotate, then move it to its point on the arc.
            var matrix = Matrix.CreateTranslation(-size / 2, -size / 4)
                         * Matrix.CreateScale(1, Math.Abs(Math.Cos(spin * 1.3)) + 0.15)
                         * Matrix.CreateRotation(spin)
                         * Matrix.CreateTranslation(x, y);
            using var pushed = ctx.PushTransform(matrix);
            // Colours cycle through the five-entry palette by index.
            ctx.FillRectangle(new SolidColorBrush(palette[i % palette.Length]), new Rect(0, 0, size, size / 2));
        }
    }

    private static void DrawHearts(DrawingContext ctx, Rect bounds, double time, double density)
    {
        // One shared geometry is reused for every heart, placed by a transform.
        var heart = GetHeartGeometry();
        var count = (int)(14 * Math.Sqrt(density));
        for (var i = 0; i < count; i++)
        {
            var depth = 0.5 + 0.5 * Hash(i, 2);
            // y grows with time, so hearts drift down the frame, and nearer (larger) ones drift
            // faster.
            var y = Wrap(Hash(i, 1) + time * 0.09 * depth, -0.1, 1.1);
            var x = Hash(i, 0) + Math.Sin(time + i) * 0.03;
            var size = bounds.Height * 0.08 * depth;
            // Rotates through three pinks by index modulo 3.
            var color = i % 3 == 0 ? Color.FromRgb(255, 143, 184) : i % 3 == 1 ? Color.FromRgb(255, 61, 110) : Color.FromRgb(224, 30, 85);
            // Centre the unit heart on its origin, wobble it by up to ±0.4 rad, scale it to size,
            // then place it.
            var matrix = Matrix.CreateTranslation(-0.5, -0.5)
                         * Matrix.CreateRotation(Math.Sin(time * 1.5 + i) * 0.4)
                         * Matrix.CreateScale(size, size)
                         * Matrix.CreateTranslation(bounds.X + x * bounds.Width, bounds.Y + y * bounds.Height);
            using var pushed = ctx.PushTransform(matrix);
            ctx.DrawGeometry(new SolidColorBrush(color, 0.85), null, heart);
        }
    }

    /// <summary>
    /// Builds the heart once in a roughly unit box (x from -0.05 to 1.05) as four curves meeting at
    /// the top notch (0.5, 0.25) and the bottom point (0.5, 0.95). Later calls return the stored
    /// instance.
    /// </summary>
    private static Geometry GetHeartGeometry()
    {
        if (_heartGeometry != null)
        {
            return _heartGeometry;
        }
        var geometry = new StreamGeometry();
        using (var context = geometry.Open())
        {
            context.BeginFigure(new Point(0.5, 0.95), true);
            context.CubicBezierTo(new Point(0.10, 0.65), new Point(-0.05, 0.35), new Point(0.20, 0.15), true);
            context.CubicBezierTo(new Point(0.35, 0.03), new Point(0.48, 0.12), new Point(0.5, 0.25), true);
            context.CubicBezierTo(new Point(0.52, 0.12), new Point(0.65, 0.03), new Point(0.80, 0.15), true);
            context.CubicBezierTo(new Point(1.05, 0.35), new Point(0.90, 0.65), new Point(0.5, 0.95), true);
            context.EndFigure(true);
        }
        _heartGeometry = geometry;
        return geometry;
    }

    private static void DrawOldMovieOverlay(DrawingContext ctx, Rect bounds, int frame)
    {
        // a couple of jittering vertical scratches
        var scratchPen = new Pen(new SolidColorBrush(Color.FromRgb(240, 230, 210), 0.45));
        for (var i = 0; i < 2; i++)
        {
            // Each of the two scratches shows on a given frame only when its hash is below 0.55,
            // so scratches come and go at 12 frames a second.
            if (Hash(frame, 10 + i) >= 0.55)
            {
                continue;
            }
            var x = bounds.X + Hash(frame, 20 + i) * bounds.Width;
            // The scratch leans 2 px over the full height.
            ctx.DrawLine(scratchPen, new Point(x, bounds.Top), new Point(x + 2, bounds.Bottom));
        }

        // sparse dust
        for (var i = 0; i < 6; i++)
        {
            // Six specks per frame; seeding by frame × 7 + i gives each frame a new set. Size is
            // at least 0.7 px.
            var size = Math.Max(0.7, Hash(frame * 7 + i, 4) * bounds.Height * 0.012);
            ctx.DrawEllipse(new SolidColorBrush(Colors.Black, 0.6), null,
                new Point(bounds.X + Hash(frame * 7 + i, 5) * bounds.Width, bounds.Y + Hash(frame * 7 + i, 6) * bounds.Height), size, size);
        }

        // vignette
        ctx.FillRectangle(new RadialGradientBrush
        {
            RadiusX = new RelativeScalar(0.75, RelativeUnit.Relative),
            RadiusY = new RelativeScalar(0.75, RelativeUnit.Relative),
            GradientStops =
            {
                new GradientStop(Color.FromArgb(0, 0, 0, 0), 0.55),
                new GradientStop(Color.FromArgb(208, 16, 8, 2), 1),
            }
        }, bounds);
    }

    /// <summary>
    /// Text is drawn first; then a white flash and two closing black bars cover it. From p = 0.62
    /// the frame is solid black.
    /// </summary>
    private static void DrawTvClose(DrawingContext ctx, Rect bounds, PreviewTextLayout layout, Point origin, double p)
    {
        DrawText(ctx, layout, origin, _ => GlyphStyle.Default(Brushes.White));
        if (p > 0.62)
        {
            FillRect(ctx, bounds, Colors.Black, 1);
            return;
        }
        // Eases in over the first 60% of the loop. At p = 0.6 the bars are each half the height
        // and meet, and the flash is at 90%.
        var progress = EaseInCubic(Clamp01(p / 0.6));
        FillRect(ctx, bounds, Colors.White, progress * 0.9);
        var bar = progress * bounds.Height / 2;
        ctx.FillRectangle(Brushes.Black, new Rect(bounds.X, bounds.Y, bounds.Width, bar));
        ctx.FillRectangle(Brushes.Black, new Rect(bounds.X, bounds.Bottom - bar, bounds.Width, bar));
    }

    /// <summary>
    /// Steps through words with the active one in the effect's active colour, popped and glowing,
    /// and the rest dimmed. A missing effect falls back to built-in colours.
    /// </summary>
    private static void DrawWordPop(DrawingContext ctx, PreviewTextLayout layout, Point origin, double p, AdvancedEffectFancyKaraoke? effect)
    {
        var activeColor = effect?.ActiveWordColor ?? Colors.White;
        var inactive = effect?.InactiveWordColor ?? Color.FromArgb(238, 238, 238, 238);
        // Glow is dropped only when an effect is present and has ApplyGlow off; a missing effect
        // still glows with the default yellow.
        var glow = effect is { ApplyGlow: false } ? null : (Color?)(effect?.GlowColor ?? Color.FromRgb(255, 221, 0));
        const double secondsPerWord = 0.9;
        // Here 0.9 is a fraction of the loop: words step evenly across the first 90%. For example,
        // 4 words at p = 0.45 gives word 2; the Min holds the last word after that.
        var activeWord = Math.Min(layout.WordCount - 1, (int)(Clamp01(p / secondsPerWord) * layout.WordCount));
        var wordProgress = Clamp01(p / secondsPerWord * layout.WordCount - activeWord);
        // The first quarter of a word's step overshoots to about 1.18, and the second quarter
        // settles by 0.06. The word then stays at 1.12 until the next word.
        var pop = 1 + 0.18 * EaseOutBack(Clamp01(wordProgress * 4), 2.5) - 0.06 * Clamp01(wordProgress * 4 - 1);
        var activeBrush = new SolidColorBrush(activeColor);
        var inactiveBrush = new SolidColorBrush(Color.FromRgb(inactive.R, inactive.G, inactive.B));
        // The inactive colour's alpha is folded into opacity at 70% and never drops below 0.35.
        // Alpha 238 gives about 0.65.
        var inactiveOpacity = Math.Max(0.35, inactive.A / 255.0 * 0.7);
        DrawText(ctx, layout, origin, g =>
        {
            if (g.Word != activeWord)
            {
                return new GlyphStyle { Fill = inactiveBrush, Opacity = inactiveOpacity, ScaleX = 1, ScaleY = 1 };
            }
            return new GlyphStyle { Fill = activeBrush, Opacity = 1, ScaleX = pop, ScaleY = pop, Glow = glow };
        });
    }

    /// <summary>
    /// Same stepping as DrawWordPop, but it also returns seconds into the word. Each word lasts 3.6
    /// × 0.9 / WordCount seconds, for example 1.08 s with 3 words.
    /// </summary>
    private static (int Active, double SecondsIntoWord) GetActiveWord(PreviewTextLayout layout, double p)
    {
        const double secondsPerWord = 0.9;
        var cursor = Clamp01(p / secondsPerWord) * layout.WordCount;
        var active = Math.Min(layout.WordCount - 1, (int)cursor);
        return (active, (cursor - active) * CycleSeconds * secondsPerWord / layout.WordCount);
    }

    /// <summary>
    /// Horizontal extent of one word from its non-space glyphs. Top and height come from the last
    /// such glyph, which matches the word's line because words never span lines.
    /// </summary>
    private static (double Left, double Right, double Top, double Height) GetWordBounds(PreviewTextLayout layout, int word)
    {
        var left = double.MaxValue;
        var right = double.MinValue;
        var top = 0.0;
        var height = 0.0;
        foreach (var glyph in layout.Glyphs)
        {
            if (glyph.Word != word || glyph.IsSpace)
            {
                continue;
            }
            left = Math.Min(left, glyph.X);
            right = Math.Max(right, glyph.X + glyph.Width);
            top = glyph.Y;
            height = glyph.Height;
        }
        // If no glyph belongs to the word, left stays above right and all zeros are returned.
        return left > right ? (0, 0, 0, 0) : (left, right, top, height);
    }

    /// <summary>
    /// How far a glyph must be dragged to follow the active word while it scales up
    /// from its own centre. The active word grows out to both sides, words behind it
    /// crowd towards the start of the line and words ahead of it towards the end.
    /// </summary>
    private static double ScaledWordShift(PreviewGlyph glyph, int active, int activeLine, double wordLeft, double wordRight, double scale)
    {
        // Glyphs on other lines are not moved, since the scaled word only crowds its own line.
        if (glyph.Line != activeLine)
        {
            return 0;
        }
        // Half the extra width of the scaled word. For example, width 100 at scale 1.1 gives 5 px
        // pushed out on each side.
        var grow = (scale - 1) * (wordRight - wordLeft) / 2;
        if (glyph.Word < active)
        {
            return -grow;
        }
        // Glyphs of the active word move outward from the word's centre in proportion to their
        // distance; combined with each glyph's own scaling, this looks like the whole word scaled
        // about its centre.
        return glyph.Word > active ? grow : (glyph.X + glyph.Width / 2 - (wordLeft + wordRight) / 2) * (scale - 1);
    }

    /// <summary>
    /// Line of the word's first non-space glyph, or 0 when the word has none.
    /// </summary>
    private static int GetWordLine(PreviewTextLayout layout, int word)
    {
        foreach (var glyph in layout.Glyphs)
        {
            if (glyph.Word == word && !glyph.IsSpace)
            {
                return glyph.Line;
            }
        }
        return 0;
    }

    /// <summary>
    /// Overshoot-and-settle: scales from <paramref name="from"/> back to 100% over the first 0.12 seconds.
    /// </summary>
    private static double WordPopScale(double secondsIntoWord, double from = 1.12)
    {
        // Example with from 1.12 at 0.06 s: EaseOutCubic(0.5) = 0.875, giving 1.12 - 0.105 =
        // 1.015. From 0.12 s onward the scale is exactly 1.
        return secondsIntoWord < 0.12 ? from + (1 - from) * EaseOutCubic(secondsIntoWord / 0.12) : 1;
    }

    private static void DrawHighlightBox(DrawingContext ctx, PreviewTextLayout layout, Point origin, double p, AdvancedEffectHighlightBox? effect)
    {
        // Without a HighlightBox effect a default purple box and white active text are used.
        var boxColor = effect?.BoxColor ?? Color.FromRgb(124, 58, 237);
        var activeBrush = new SolidColorBrush(effect?.ActiveTextColor ?? Colors.White);
        var (active, secondsIntoWord) = GetActiveWord(layout, p);
        var (left, right, wordTop, wordHeight) = GetWordBounds(layout, active);
        var scale = WordPopScale(secondsIntoWord, 1.1);
        // Absolute centre of the active word, used as the pivot so the box grows from the same
        // point as the word.
        var centerInText = new Point(origin.X + (left + right) / 2, origin.Y + wordTop + wordHeight / 2);
        var padding = layout.FontSize * 0.16;

        // the box is laid under the active word and scales with it.
        var line = GetWordLine(layout, active);
        using (ctx.PushTransform(ScaleAbout(centerInText, scale, scale)))
        {
            // The box spans the word plus 0.16 font sizes on each side, and runs from 8% down the
            // line to its bottom.
            var rect = new Rect(origin.X + left - padding, origin.Y + wordTop + wordHeight * 0.08, right - left + padding * 2, wordHeight * 0.92);
            // Corner radius is 6% of the font size.
            ctx.DrawRectangle(new SolidColorBrush(boxColor), null, rect, layout.FontSize * 0.06, layout.FontSize * 0.06);
        }

        // The box is drawn before the text so it sits underneath; every glyph on the active line
        // is shifted so neighbours make room for the larger word.
        DrawText(ctx, layout, origin, g =>
        {
            if (g.Word != active)
            {
                return new GlyphStyle { Fill = Brushes.White, Opacity = 1, ScaleX = 1, ScaleY = 1, Dx = ScaledWordShift(g, active, line, left, right, scale) };
            }
            return new GlyphStyle { Fill = activeBrush, Opacity = 1, ScaleX = scale, ScaleY = scale, Dx = ScaledWordShift(g, active, line, left, right, scale) };
        });
    }

    /// <summary>
    /// Shows one word at a time, large and centred, each with its own one-line layout sized by the
    /// effect's TextSizePercent.
    /// </summary>
    private static void DrawSingleWordPop(DrawingContext ctx, Rect bounds, string text, double fontSize, double p, AdvancedEffectSingleWordPop? effect)
    {
        // Splitting on spaces only: other whitespace stays inside a word.
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        const double secondsPerWord = 0.9;
        var cursor = Clamp01(p / secondsPerWord) * words.Length;
        var active = Math.Min(words.Length - 1, (int)cursor);
        var secondsIntoWord = (cursor - active) * CycleSeconds * secondsPerWord / words.Length;
        // Without an effect the word is drawn at 150%; any setting is clamped to 50..220%.
        var sizePercent = Math.Clamp(effect?.TextSizePercent ?? 150, 50, 220) / 100.0;
        var layout = GetLayout(words[active], fontSize * sizePercent, bounds.Width * 0.9, 1);
        var origin = new Point(bounds.X + (bounds.Width - layout.Width) / 2, bounds.Bottom - layout.Height - bounds.Height * 0.1);
        var center = new Point(origin.X + layout.Width / 2, origin.Y + layout.Height / 2);

        // For the first 0.09 s the word grows from 0.55 to 1.12. WordPopScale then settles it from
        // 1.12 to 1 over the next 0.12 s.
        var scale = secondsIntoWord < 0.09 ? 0.55 + 0.57 * EaseOutCubic(secondsIntoWord / 0.09) : WordPopScale(secondsIntoWord - 0.09);
        var fill = new SolidColorBrush(effect?.TextColor ?? Colors.White);

        using (ctx.PushTransform(ScaleAbout(center, scale, scale)))
        {
            DrawText(ctx, layout, origin, _ => GlyphStyle.Default(fill));
        }
    }

    /// <summary>
    /// The active word is drawn 15% larger in the highlight colour, and every glyph gets a 1.6×
    /// outline.
    /// </summary>
    private static void DrawBoldCaptions(DrawingContext ctx, PreviewTextLayout layout, Point origin, double p, AdvancedEffectBoldCaptions? effect)
    {
        // the active word is drawn larger and highlighted, all words with a thicker outline.
        var highlight = new SolidColorBrush(effect?.HighlightColor ?? Color.FromRgb(255, 214, 10));
        var (active, secondsIntoWord) = GetActiveWord(layout, p);
        var (left, right, _, _) = GetWordBounds(layout, active);
        var line = GetWordLine(layout, active);
        // The base 1.15 multiplies the pop, so the word starts at about 1.25 and settles at 1.15.
        var scale = 1.15 * WordPopScale(secondsIntoWord, 1.09);
        DrawText(ctx, layout, origin, g =>
        {
            if (g.Word != active)
            {
                return new GlyphStyle { Fill = Brushes.White, Opacity = 1, ScaleX = 1, ScaleY = 1, Dx = ScaledWordShift(g, active, line, left, right, scale) };
            }
            return new GlyphStyle { Fill = highlight, Opacity = 1, ScaleX = scale, ScaleY = scale, Dx = ScaledWordShift(g, active, line, left, right, scale) };
        }, outlineScale: 1.6);
    }

    /// <summary>
    /// Fills words left to right across 90% of the loop: words before the active one use the fill
    /// colour and later ones the base colour.
    /// </summary>
    private static void DrawSmoothFill(DrawingContext ctx, PreviewTextLayout layout, Point origin, double p, AdvancedEffectSmoothFill? effect)
    {
        var fill = new SolidColorBrush(effect?.FillColor ?? Color.FromRgb(255, 214, 10));
        var baseBrush = new SolidColorBrush(effect?.BaseColor ?? Colors.White);
        var cursor = Clamp01(p / 0.9) * layout.WordCount;
        var active = Math.Min(layout.WordCount - 1, (int)cursor);
        var wordFraction = cursor - active;
        // First pass draws the whole text, with the active word still in the base colour.
        DrawText(ctx, layout, origin, g => GlyphStyle.Default(g.Word < active ? fill : baseBrush));
        // the fill sweeps across the current word from left to right.
        var (left, right, wordTop, wordHeight) = GetWordBounds(layout, active);
        // The clip reaches 0.2 font sizes beyond the word's left, top and bottom so outlines are
        // covered too. Its width grows with wordFraction, so the fill sweeps across the word.
        using (ctx.PushClip(new Rect(origin.X + left - layout.FontSize * 0.2, origin.Y + wordTop - layout.FontSize * 0.2, (right - left) * wordFraction + layout.FontSize * 0.2, wordHeight + layout.FontSize * 0.4)))
        {
            // Second pass shows only the active word in the fill colour, limited to the clipped
            // strip.
            DrawText(ctx, layout, origin, g => new GlyphStyle { Fill = fill, Opacity = g.Word == active ? 1 : 0, ScaleX = 1, ScaleY = 1 });
        }
    }

    private static void DrawBlurInWords(DrawingContext ctx, PreviewTextLayout layout, Point origin, double p, AdvancedEffectBlurInWords? effect)
    {
        // Rise defaults to on when no BlurInWords effect is given.
        var rise = effect?.Rise ?? true;
        var seconds = p * CycleSeconds;
        // Word starts are spread over 2.88 s, which is 80% of the loop. For example, 4 words start
        // 0.72 s apart.
        var perWord = 2.88 / layout.WordCount;
        DrawText(ctx, layout, origin, g =>
        {
            var start = g.Word * perWord;
            var age = seconds - start;
            // Words whose start time has not come yet are hidden.
            if (age <= 0)
            {
                return new GlyphStyle { Fill = Brushes.White, Opacity = 0, ScaleX = 1, ScaleY = 1 };
            }
            var opacity = Clamp01(age / 0.25);
            // With rise on, height grows from 0.4 to 1.12 over the 0.25 s fade-in and then settles
            // to 1.
            var scaleY = rise
                ? (age < 0.25 ? 0.4 + 0.72 * EaseOutCubic(opacity) : WordPopScale(age - 0.25))
                : 1;
            // a fading white glow stands in for the blur while the word appears.
            Color? glow = opacity < 1 ? Color.FromArgb((byte)(200 * (1 - opacity)), 255, 255, 255) : null;
            // Dy keeps squashed glyphs lower, so the word appears to rise into place.
            return new GlyphStyle { Fill = Brushes.White, Opacity = opacity, ScaleX = 1, ScaleY = scaleY, Dy = (1 - scaleY) * g.Height * 0.25, Glow = glow };
        });
    }

    /// <summary>
    /// Shows the text as two lines. The second line rises in partway through the loop, pushing the
    /// first one up and dimming it.
    /// </summary>
    private static void DrawRollingCaptions(DrawingContext ctx, Rect bounds, string text, double fontSize, double p)
    {
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The first line gets the larger half. For example, 5 words split 3 and 2. A single word
        // ends up on both lines, because the second line then repeats the whole text.
        var top = Math.Max(1, (words.Length + 1) / 2);
        var first = GetLayout(string.Join(' ', words.Take(top)), fontSize, bounds.Width * 0.9, 1);
        var second = GetLayout(words.Length > top ? string.Join(' ', words.Skip(top)) : string.Join(' ', words), fontSize, bounds.Width * 0.9, 1);

        // lines rise in from just below the normal subtitle position and fade out at the end.
        var normalBottom = bounds.Bottom - bounds.Height * 0.1;
        var travel = first.LineHeight * 0.8;
        var secondsIn = 0.08;
        var secondInCue = 0.45;
        // Each line eases in over 0.08 of the loop; the second one starts at p = 0.45.
        var firstIn = EaseOutCubic(Clamp01(p / secondsIn));
        var secondIn = EaseOutCubic(Clamp01((p - secondInCue) / secondsIn));
        // Both lines fade out over the last 6% of the loop.
        var fadeOut = Clamp01((1 - p) / 0.06);

        // the first line moves up a line height as the second one joins.
        var firstY = normalBottom - first.Height + (1 - firstIn) * travel - secondIn * second.LineHeight;
        // The first line falls to 55% opacity once the second line is fully in.
        var firstOpacity = Math.Min(firstIn, 1 - 0.45 * secondIn) * fadeOut;
        DrawText(ctx, first, new Point(bounds.X + (bounds.Width - first.Width) / 2, firstY), _ => new GlyphStyle { Fill = Brushes.White, Opacity = firstOpacity, ScaleX = 1, ScaleY = 1 });

        // Before its cue the second line is not drawn at all.
        if (p >= secondInCue)
        {
            var secondY = normalBottom - second.Height + (1 - secondIn) * travel;
            DrawText(ctx, second, new Point(bounds.X + (bounds.Width - second.Width) / 2, secondY), _ => new GlyphStyle { Fill = Brushes.White, Opacity = secondIn * fadeOut, ScaleX = 1, ScaleY = 1 });
        }
    }

    private static void DrawGlitch(DrawingContext ctx, Rect bounds, PreviewTextLayout layout, Point origin, double time)
    {
        // The glitch state changes 12 times a second; about 40% of frames are glitching.
        var frame = (int)(time * 12);
        var glitching = Hash(frame, 1) < 0.4;
        // Red and cyan copies split by 0.06..0.16 font sizes while glitching, and by a steady 0.02
        // otherwise.
        var offset = glitching ? layout.FontSize * (0.06 + 0.1 * Hash(frame, 2)) : layout.FontSize * 0.02;
        var red = new SolidColorBrush(Color.FromRgb(255, 32, 80));
        var cyan = new SolidColorBrush(Color.FromRgb(32, 240, 255));
        // The coloured copies have no outline, so they show as colour fringes around the white
        // text.
        DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = red, Opacity = 0.75, ScaleX = 1, ScaleY = 1, Dx = -offset }, outline: false);
        DrawText(ctx, layout, origin, _ => new GlyphStyle { Fill = cyan, Opacity = 0.75, ScaleX = 1, ScaleY = 1, Dx = offset }, outline: false);
        DrawText(ctx, layout, origin, g => new GlyphStyle
        {
            Fill = Brushes.White, Opacity = 1, ScaleX = 1, ScaleY = 1,
            Dx = glitching && Hash(frame * 13 + g.Line, 3) < 0.5 ? (Hash(frame, g.Line + 5) - 0.5) * layout.FontSize * 0.5 : 0
        });
        // A white band 4% of the height appears on some glitching frames at a random height.
        if (glitching && Hash(frame, 4) < 0.4)
        {
            var y = bounds.Y + Hash(frame, 6) * bounds.Height;
            FillRect(ctx, new Rect(bounds.X, y, bounds.Width, bounds.Height * 0.04), Colors.White, 0.5);
        }
        // About 6% of all frames get a faint whole-frame flash.
        if (Hash(frame, 7) < 0.06)
        {
            FillRect(ctx, bounds, Colors.White, 0.35);
        }
    }

    /// <summary>
    /// Centres the title vertically (ignoring the subtitle origin), closes wide letter spacing to
    /// normal by p = 0.65, and covers the top and bottom 12% with black bars.
    /// </summary>
    private static void DrawCinematicTitle(DrawingContext ctx, Rect bounds, PreviewTextLayout layout, double p)
    {
        var barHeight = bounds.Height * 0.12;
        var origin = new Point(bounds.X + (bounds.Width - layout.Width) / 2, bounds.Y + (bounds.Height - layout.Height) / 2);
        var e = EaseOutCubic(Clamp01(p / 0.65));
        // Fades in over the first 35% and out over the last 12% of the loop.
        var opacity = Math.Min(Clamp01(p / 0.35), Clamp01((1 - p) / 0.12));
        var tracking = layout.FontSize * 0.45 * (1 - e);
        var gold = new SolidColorBrush(Color.FromRgb(246, 235, 208));
        DrawText(ctx, layout, origin, g =>
        {
            // Spacing spreads about the middle glyph index across the whole text, so glyphs on
            // either side move apart symmetrically.
            var offset = (g.Index - (layout.VisibleCount - 1) / 2.0) * tracking;
            return new GlyphStyle
            {
                Fill = gold, Opacity = opacity, ScaleX = 1, ScaleY = 1, Dx = offset,
                Glow = e < 0.95 ? Color.FromArgb((byte)(160 * (1 - e)), 255, 244, 220) : null
            };
        }, outline: false);
        // The bars are drawn after the text, so any text reaching those strips is hidden.
        ctx.FillRectangle(Brushes.Black, new Rect(bounds.X, bounds.Y, bounds.Width, barHeight));
        ctx.FillRectangle(Brushes.Black, new Rect(bounds.X, bounds.Bottom - barHeight, bounds.Width, barHeight));
    }

    /// <summary>
    /// Builds a lower-third graphic at the left: the accent bar slides in, the dark panel widens
    /// behind it, then the text slides in, and everything fades at the end.
    /// </summary>
    private static void DrawLowerThird(DrawingContext ctx, Rect bounds, PreviewTextLayout layout, double p, AdvancedEffectLowerThird? effect)
    {
        var accent = effect?.AccentColor ?? Color.FromRgb(0, 180, 255);
        var left = bounds.X + bounds.Width * 0.06;
        var barBottom = bounds.Bottom - bounds.Height * 0.14;
        var textTop = barBottom - layout.Height;
        // Timing: the bar slides in by p = 0.18, the panel opens from 0.1 to 0.35, the text
        // appears from 0.2 to 0.4, and everything fades over the last 10%.
        var slide = EaseOutCubic(Clamp01(p / 0.18));
        var reveal = EaseOutCubic(Clamp01((p - 0.1) / 0.25));
        var textIn = Clamp01((p - 0.2) / 0.2);
        var fadeOut = Clamp01((1 - p) / 0.1);
        var padding = layout.FontSize * 0.4;
        // Accent bar is 22% of the font size wide, at least 2 px.
        var barWidth = Math.Max(2, layout.FontSize * 0.22);
        using (ctx.PushOpacity(fadeOut))
        {
            var stretch = (layout.Width + padding * 2) * reveal;
            ctx.FillRectangle(new SolidColorBrush(Color.FromArgb(184, 12, 16, 24)), new Rect(left + barWidth, textTop - padding, stretch, layout.Height + padding * 2));
            // The accent bar starts up to 20% of the width to the left of its place and eases in.
            ctx.FillRectangle(new SolidColorBrush(accent), new Rect(left - (1 - slide) * bounds.Width * 0.2, textTop - padding, barWidth, layout.Height + padding * 2));
            // Clipping to the panel's current width makes the text appear only as the panel opens.
            using var clip = ctx.PushClip(new Rect(left + barWidth, bounds.Y, stretch, bounds.Height));
            // Text moves from one font size left of its place while fading in, without an outline.
            DrawText(ctx, layout, new Point(left + barWidth + padding, textTop), _ => new GlyphStyle { Fill = Brushes.White, Opacity = textIn, ScaleX = 1, ScaleY = 1, Dx = (1 - textIn) * -layout.FontSize }, outline: false);
        }
    }

    /// <summary>
    /// Scrolls the text upward and shrinks glyphs toward the top to suggest a tilted plane receding
    /// into the distance.
    /// </summary>
    private static void DrawStarWars(DrawingContext ctx, Rect bounds, PreviewTextLayout layout, double p)
    {
        var centerX = bounds.X + bounds.Width / 2;
        var travel = bounds.Height + layout.Height;
        // The extra 1.1 lets the text travel a bit past the top before the loop restarts.
        var top = bounds.Bottom - p * travel * 1.1;
        var yellow = new SolidColorBrush(Color.FromRgb(255, 232, 31));
        var textOrigin = new Point(centerX - layout.Width / 2, top);
        DrawText(ctx, layout, textOrigin, g =>
        {
            // Depth is 1 at the bottom of the frame and 0 at the top, measured at each glyph's
            // middle.
            var depth = Clamp01((top + g.Y + g.Height / 2 - bounds.Y) / bounds.Height);
            // Glyphs range from 0.25 scale at the top to 1.1 at the bottom.
            var scale = 0.25 + 0.85 * depth;
            // Dx pulls glyphs toward the centre line in proportion to the shrink, so lines narrow
            // like perspective instead of overlapping.
            var offset = (textOrigin.X + g.X + g.Width / 2 - centerX) * (scale - 1);
            // Opacity reaches full at depth 0.4, so glyphs fade out only near the top.
            return new GlyphStyle { Fill = yellow, Opacity = Clamp01(depth * 2.5), ScaleX = scale, ScaleY = scale, Dx = offset };
        }, outline: false);
    }

    // ===================================================================== text layout

    private static void DrawText(DrawingContext ctx, PreviewTextLayout layout, Point origin, Func<PreviewGlyph, GlyphStyle> styleFor, bool outline = true, double outlineScale = 1)
    {
        // Outline width is 12% of the font size times outlineScale, at least 1 px. The outline pen
        // is built per glyph from this width.
        var outlineWidth = Math.Max(1, layout.FontSize * 0.12 * outlineScale);
        foreach (var glyph in layout.Glyphs)
        {
            // Spaces exist only for measuring and word bounds; they are never drawn or passed to
            // the style callback.
            if (glyph.IsSpace)
            {
                continue;
            }
            var style = styleFor(glyph);
            // Near-invisible or collapsed glyphs are skipped. A default GlyphStyle has opacity and
            // scale 0, so every style must set those fields.
            if (style.Opacity <= 0.01 || Math.Abs(style.ScaleX) < 0.01 || Math.Abs(style.ScaleY) < 0.01)
            {
                continue;
            }
            Geometry? geometry = glyph.Geometry;
            var advance = glyph.Width;
            // A replacement character is drawn at the layout's font size and centred in the
            // original glyph's cell by the (Width - advance) / 2 term below.
            if (style.Replacement != null)
            {
                var replacement = GetGlyph(style.Replacement, layout.FontSize);
                geometry = replacement.Geometry;
                advance = replacement.Width;
            }
            // Whitespace replacements and glyphs without geometry draw nothing.
            if (geometry == null)
            {
                continue;
            }
            var cx = glyph.Width / 2;
            var cy = glyph.Height / 2;
            // Moves the glyph's centre to the origin, scales it, then moves it to its layout
            // position plus Dx and Dy. Scaling is therefore about each glyph's own centre; a scale
            // of 2 grows it equally in all directions.
            var matrix = Matrix.CreateTranslation(-cx + (glyph.Width - advance) / 2, -cy)
                         * Matrix.CreateScale(style.ScaleX, style.ScaleY)
                         * Matrix.CreateTranslation(origin.X + glyph.X + cx + style.Dx, origin.Y + glyph.Y + cy + style.Dy);
            using var transformed = ctx.PushTransform(matrix);
            // Opacity above 1 is clamped. Both pushes are undone at the end of each iteration.
            using var fade = ctx.PushOpacity(Math.Min(1, style.Opacity));
            if (style.Glow is { } glow)
            {
                // Three strokes of width 0.28, 0.20 and 0.12 font sizes, each at 16% of the glow
                // alpha, stack so the glow is densest close to the letter.
                for (var pass = 0; pass < 3; pass++)
                {
                    var pen = new Pen(new SolidColorBrush(glow, glow.A / 255.0 * 0.16), layout.FontSize * (0.28 - pass * 0.08), miterLimit: 10, lineJoin: PenLineJoin.Round);
                    ctx.DrawGeometry(null, pen, geometry);
                }
            }
            if (outline)
            {
                // The outline is stroked before the fill, so the fill covers its inner half.
                ctx.DrawGeometry(null, new Pen(OutlineBrush, outlineWidth, miterLimit: 10, lineJoin: PenLineJoin.Round), geometry);
            }
            ctx.DrawGeometry(style.Fill, null, geometry);
        }
    }

    private static PreviewTextLayout GetLayout(string text, double fontSize, double maxWidth, int maxLines)
    {
        // Font size is rounded to half points and width to whole pixels, so nearby sizes during a
        // resize share a cache entry. For example, 19.3 becomes 19.5.
        fontSize = Math.Round(fontSize * 2) / 2;
        maxWidth = Math.Round(maxWidth);
        var key = (text, fontSize, maxWidth, maxLines);
        if (LayoutCache.TryGetValue(key, out var cached))
        {
            return cached;
        }
        // Past 200 entries the whole cache is dropped instead of evicting single entries.
        if (LayoutCache.Count > 200)
        {
            LayoutCache.Clear();
        }
        var result = BuildLayout(text, fontSize, maxWidth, maxLines);
        LayoutCache[key] = result;
        return result;
    }

    /// <summary>
    /// Wraps words greedily, cuts to maxLines with an ellipsis, centres each line within the widest
    /// one, and emits one PreviewGlyph per text element plus a glyph for each space between words.
    /// </summary>
    private static PreviewTextLayout BuildLayout(string text, double fontSize, double maxWidth, int maxLines)
    {
        var result = new PreviewTextLayout { FontSize = fontSize };
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var spaceWidth = GetGlyph(" ", fontSize).Width;
        // Line height comes from measuring a sample with an ascender and a descender.
        var lineHeight = GetGlyph("Hg", fontSize).Height;
        result.LineHeight = lineHeight;

        // greedy word wrapping
        var lines = new List<List<(string Word, double Width)>>();
        var line = new List<(string Word, double Width)>();
        double lineWidth = 0;
        foreach (var word in words)
        {
            var width = MeasureWord(word, fontSize);
            var candidate = line.Count == 0 ? width : lineWidth + spaceWidth + width;
            // A word wider than maxWidth is never broken; it goes onto a line of its own and can
            // overflow the width.
            if (line.Count > 0 && candidate > maxWidth)
            {
                lines.Add(line);
                line = [];
                candidate = width;
            }
            line.Add((word, width));
            lineWidth = candidate;
        }
        if (line.Count > 0)
        {
            lines.Add(line);
        }

        // drop lines beyond the limit and mark the cut with an ellipsis
        if (lines.Count > maxLines)
        {
            // The ellipsis is appended to the last kept word and remeasured, so that line can end
            // up wider than maxWidth.
            lines.RemoveRange(maxLines, lines.Count - maxLines);
            var last = lines[^1];
            last[^1] = (last[^1].Word + "…", MeasureWord(last[^1].Word + "…", fontSize));
        }

        var lineWidths = new List<double>();
        var textWidth = 0.0;
        foreach (var l in lines)
        {
            var width = 0.0;
            for (var i = 0; i < l.Count; i++)
            {
                width += l[i].Width + (i > 0 ? spaceWidth : 0);
            }
            lineWidths.Add(width);
            textWidth = Math.Max(textWidth, width);
        }

        var index = 0;
        var wordIndex = 0;
        for (var li = 0; li < lines.Count; li++)
        {
            var l = lines[li];
            // Centres each line inside the block width; x then advances glyph by glyph.
            var x = (textWidth - lineWidths[li]) / 2;
            var y = li * lineHeight;
            for (var wi = 0; wi < l.Count; wi++)
            {
                if (wi > 0)
                {
                    // Space glyphs carry Index -1 and the number of the word after them, and their
                    // WordInLine and WordsInLine are left at 0.
                    result.Glyphs.Add(new PreviewGlyph { Text = " ", X = x, Y = y, Width = spaceWidth, Height = lineHeight, Index = -1, Word = wordIndex, IsSpace = true, Line = li });
                    x += spaceWidth;
                }
                // Text elements keep combining marks and surrogate pairs together as one glyph.
                var enumerator = StringInfo.GetTextElementEnumerator(l[wi].Word);
                while (enumerator.MoveNext())
                {
                    var element = enumerator.GetTextElement();
                    var glyph = GetGlyph(element, fontSize);
                    result.Glyphs.Add(new PreviewGlyph
                    {
                        Text = element, Geometry = glyph.Geometry, X = x, Y = y, Width = glyph.Width, Height = lineHeight,
                        Index = index++, Word = wordIndex, Line = li, WordInLine = wi, WordsInLine = l.Count
                    });
                    x += glyph.Width;
                }
                wordIndex++;
            }
        }

        // Both counts are at least 1, so callers that divide by them never divide by zero, even
        // for an empty layout.
        result.WordCount = Math.Max(1, wordIndex);
        result.VisibleCount = Math.Max(1, index);
        result.Width = textWidth;
        result.Height = lines.Count * lineHeight;
        return result;
    }

    /// <summary>
    /// Word width is the sum of separately measured text elements, which matches how BuildLayout
    /// places them one by one.
    /// </summary>
    private static double MeasureWord(string word, double fontSize)
    {
        var width = 0.0;
        var enumerator = StringInfo.GetTextElementEnumerator(word);
        while (enumerator.MoveNext())
        {
            width += GetGlyph(enumerator.GetTextElement(), fontSize).Width;
        }
        return width;
    }

    private static (Geometry? Geometry, double Width, double Height) GetGlyph(string text, double fontSize)
    {
        var key = (text, fontSize);
        if (GlyphCache.TryGetValue(key, out var cached))
        {
            return cached;
        }
        // Past 4000 entries the whole cache is dropped.
        if (GlyphCache.Count > 4000)
        {
            GlyphCache.Clear();
        }
        // The string is shaped as one left-to-right run with the bold typeface; the brush is
        // needed by the constructor but only the geometry is used.
        var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, BoldTypeface, fontSize, Brushes.White);
        // Whitespace gets no geometry but keeps its measured width, including trailing whitespace,
        // so spaces still advance the pen.
        var result = (string.IsNullOrWhiteSpace(text) ? null : formatted.BuildGeometry(new Point(0, 0)), formatted.WidthIncludingTrailingWhitespace, formatted.Height);
        GlyphCache[key] = result;
        return result;
    }

    // ===================================================================== helpers

    private static void FillRect(DrawingContext ctx, Rect rect, Color color, double opacity)
    {
        // Opacity at or below 0.005 draws nothing; values above 1 are clamped.
        if (opacity <= 0.005)
        {
            return;
        }
        ctx.FillRectangle(new SolidColorBrush(color, Math.Min(1, opacity)), rect);
    }

    private static Matrix ScaleAbout(Point center, double sx, double sy)
    {
        // Moves the centre to the origin, scales, then moves it back, so the centre point stays
        // fixed.
        return Matrix.CreateTranslation(-center.X, -center.Y) * Matrix.CreateScale(sx, sy) * Matrix.CreateTranslation(center.X, center.Y);
    }

    /// <summary>
    /// Deterministic integer mixing of index and salt. Different salts give independent values for
    /// the same index.
    /// </summary>
    private static double Hash(int i, int salt)
    {
        unchecked
        {
            // Unchecked so the multiplications wrap around instead of throwing on overflow.
            var x = (uint)(i * 374761393 + salt * 668265263);
            var y = (x ^ (x >> 13)) * 1274126177u;
            // Keeps the low 24 bits and divides by 2^24, giving a value in [0, 1).
            return ((y ^ (y >> 16)) & 0xFFFFFFu) / (double)0x1000000;
        }
    }

    private static double Wrap(double value, double min, double max)
    {
        // Wraps value into [min, max), handling negatives. For example, Wrap(1.2, -0.05, 1.05) has
        // range 1.1, and 1.25 % 1.1 = 0.15, giving 0.1.
        var range = max - min;
        var wrapped = (value - min) % range;
        return (wrapped < 0 ? wrapped + range : wrapped) + min;
    }

    /// <summary>
    /// Clamps to 0..1; callers use it to turn a phase window into a 0..1 progress value.
    /// </summary>
    private static double Clamp01(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

    /// <summary>
    /// 0 at 0 and 1 at 1, fast at first; 0.5 maps to 0.875.
    /// </summary>
    private static double EaseOutCubic(double x) => 1 - Math.Pow(1 - x, 3);

    /// <summary>
    /// Slow start: 0.5 maps to 0.125.
    /// </summary>
    private static double EaseInCubic(double x) => x * x * x;

    /// <summary>
    /// Smooth start and end, passing through 0.5 at x = 0.5.
    /// </summary>
    private static double EaseInOutSine(double x) => -(Math.Cos(Math.PI * x) - 1) / 2;

    /// <summary>
    /// Returns 0 at x = 0 and 1 at x = 1, overshooting above 1 in between. A larger overshoot gives
    /// a bigger bounce.
    /// </summary>
    private static double EaseOutBack(double x, double overshoot = 1.70158)
    {
        var c = overshoot + 1;
        return 1 + c * Math.Pow(x - 1, 3) + overshoot * Math.Pow(x - 1, 2);
    }

    private static Color Lerp(Color a, Color b, double t)
    {
        // Channel-wise blend that includes alpha. Callers pass t in 0..1; t is not clamped here.
        return Color.FromArgb((byte)(a.A + (b.A - a.A) * t), (byte)(a.R + (b.R - a.R) * t), (byte)(a.G + (b.G - a.G) * t), (byte)(a.B + (b.B - a.B) * t));
    }

    private static Color FromHsv(double h, double s, double v)
    {
        // Hue in [0, 1) is split into six sectors; f is the position within the sector.
        var i = (int)(h * 6) % 6;
        var f = h * 6 - Math.Floor(h * 6);
        var p = v * (1 - s);
        var q = v * (1 - f * s);
        var t = v * (1 - (1 - f) * s);
        // Standard sector table. For example, h = 0.5 is sector 3 with f = 0, giving (p, v, v): a
        // cyan at the given saturation.
        var (r, g, b) = i switch
        {
            0 => (v, t, p),
            1 => (q, v, p),
            2 => (p, v, t),
            3 => (p, q, v),
            4 => (t, p, v),
            _ => (v, p, q),
        };
        return Color.FromRgb((byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
    }

    /// <summary>
    /// One glyph or space of a layout. X and Y are relative to the layout's top-left, and Index
    /// counts only non-space glyphs across all lines.
    /// </summary>
    private sealed class PreviewGlyph
    {
        public required string Text { get; init; }
        public Geometry? Geometry { get; init; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; init; }
        public double Height { get; init; }
        public int Index { get; init; }
        public int Word { get; init; }
        public int Line { get; set; }
        public int WordInLine { get; set; }
        public int WordsInLine { get; set; }
        public bool IsSpace { get; init; }
    }

    /// <summary>
    /// Glyphs in reading order, plus block size and counts used by the effect timings. Width is the
    /// widest line and Height is lines × LineHeight.
    /// </summary>
    private sealed class PreviewTextLayout
    {
        public List<PreviewGlyph> Glyphs { get; } = [];
        public int WordCount { get; set; }
        public int VisibleCount { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double LineHeight { get; set; }
        public double FontSize { get; init; }
    }

    /// <summary>
    /// Per-glyph drawing instructions returned by the style callbacks. Dx and Dy are pixel offsets
    /// applied after scaling, and Glow adds a soft stroke behind the outline.
    /// </summary>
    private readonly struct GlyphStyle
    {
        public IBrush Fill { get; init; }
        public double Opacity { get; init; }
        public double ScaleX { get; init; }
        public double ScaleY { get; init; }
        public double Dx { get; init; }
        public double Dy { get; init; }
        public Color? Glow { get; init; }
        public string? Replacement { get; init; }

        public static GlyphStyle Default(IBrush fill)
        {
            // Fully opaque and unscaled, with no offset, glow or replacement.
            return new GlyphStyle { Fill = fill, Opacity = 1, ScaleX = 1, ScaleY = 1 };
        }
    }
}
