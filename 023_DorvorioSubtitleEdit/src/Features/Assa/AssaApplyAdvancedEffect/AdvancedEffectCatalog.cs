/*
 * Sorts advanced subtitle effects for the effect picker. GetCategory puts an effect instance into
 * one of the concrete categories, and GetPreviewKind chooses the preview animation shown for it.
 * MakeCategories builds the list of categories the picker shows, headed by All. The class holds no
 * state. Both classifiers are chains of runtime type tests over the concrete effect classes. A new
 * effect class must be added to each chain by hand, or it falls to that method's default: TextFx
 * for the category and None for the preview. Nothing ties the two chains to each other, so keeping
 * them consistent is a manual job.
 */
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect.Effects;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect;

public static class AdvancedEffectCatalog
{
    /// <summary>
    /// The groups are tried top to bottom, and the first group that holds the effect's runtime type
    /// decides. Because `is` also matches derived types, an effect that subclasses a listed class
    /// lands in that class's group. This method never returns All; that value appears here only as
    /// the first entry built by MakeCategories.
    /// </summary>
    public static AdvancedEffectCategory GetCategory(IAdvancedEffectDisplay effect)
    {
        if (effect is AdvancedEffectKaraoke or
            AdvancedEffectFancyKaraoke or
            AdvancedEffectWordByWord or
            AdvancedEffectTypewriter or
            AdvancedEffectTypewriterWithHighlight or
            AdvancedEffectWordFlip3D or
            AdvancedEffectScrambleReveal or
            AdvancedEffectWordSpacing or
            AdvancedEffectHighlightBox or
            AdvancedEffectSingleWordPop or
            AdvancedEffectBoldCaptions or
            AdvancedEffectSmoothFill or
            AdvancedEffectBlurInWords)
        {
            return AdvancedEffectCategory.Words;
        }

        if (effect is AdvancedEffectFadeIn or
            AdvancedEffectFadeOut or
            AdvancedEffectFadeInOut or
            AdvancedEffectSlideInLeft or
            AdvancedEffectSlideInRight or
            AdvancedEffectBounceIn or
            AdvancedEffectSlowZoomIn or
            AdvancedEffectSlowZoomOut or
            AdvancedEffectTvClose or
            AdvancedEffectRollingCaptions)
        {
            return AdvancedEffectCategory.InOut;
        }

        if (effect is AdvancedEffectSnow or
            AdvancedEffectRain or
            AdvancedEffectStarfield or
            AdvancedEffectFireflies or
            AdvancedEffectConfetti or
            AdvancedEffectHearts or
            AdvancedEffectMatrix or
            AdvancedEffectOldMovie)
        {
            return AdvancedEffectCategory.Scenes;
        }

        // Four classes make up Titles. For example, AdvancedEffectLowerThird fails the three
        // earlier groups and returns Titles here.
        if (effect is AdvancedEffectCinematicTitle or AdvancedEffectLowerThird or AdvancedEffectStarWarsScroll or AdvancedEffectEndCreditsScroll)
        {
            return AdvancedEffectCategory.Titles;
        }

        // This is the fallback for every type not tested above. It includes RainbowPulse, Wave,
        // WaveBlue, Glitch, NeonBurst and AudioTextPulse, which have preview kinds below but no
        // explicit category. A null effect also ends here, since `is` is false for null.
        return AdvancedEffectCategory.TextFx;
    }

    /// <summary>
    /// Maps each known effect class to one preview kind through a flat chain of type tests. There
    /// is no group test, unlike GetCategory, so every class must be listed on its own. Order
    /// matters only between classes that derive from one another, where the first match wins.
    /// </summary>
    public static EffectPreviewKind GetPreviewKind(IAdvancedEffectDisplay effect)
    {
        // Effect names and preview kind names don't always line up. FadeIn maps to ScreenFadeIn
        // and SlowZoomIn to ZoomIn, while FadeInOut keeps the plain FadeInOut kind.
        if (effect is AdvancedEffectFadeIn)
        {
            return EffectPreviewKind.ScreenFadeIn;
        }

        if (effect is AdvancedEffectFadeOut)
        {
            return EffectPreviewKind.ScreenFadeOut;
        }

        if (effect is AdvancedEffectFadeInOut)
        {
            return EffectPreviewKind.FadeInOut;
        }

        if (effect is AdvancedEffectSlideInLeft)
        {
            return EffectPreviewKind.SlideInLeft;
        }

        if (effect is AdvancedEffectSlideInRight)
        {
            return EffectPreviewKind.SlideInRight;
        }

        if (effect is AdvancedEffectBounceIn)
        {
            return EffectPreviewKind.BounceIn;
        }

        if (effect is AdvancedEffectSlowZoomIn)
        {
            return EffectPreviewKind.ZoomIn;
        }

        if (effect is AdvancedEffectSlowZoomOut)
        {
            return EffectPreviewKind.ZoomOut;
        }

        if (effect is AdvancedEffectTvClose)
        {
            return EffectPreviewKind.TvClose;
        }

        if (effect is AdvancedEffectTypewriter)
        {
            return EffectPreviewKind.Typewriter;
        }

        if (effect is AdvancedEffectTypewriterWithHighlight)
        {
            return EffectPreviewKind.TypewriterHighlight;
        }

        if (effect is AdvancedEffectWordByWord)
        {
            return EffectPreviewKind.WordByWord;
        }

        if (effect is AdvancedEffectKaraoke)
        {
            return EffectPreviewKind.Karaoke;
        }

        // FancyKaraoke previews as WordPop rather than as a karaoke kind, and SingleWordPop gets
        // its own kind further down.
        if (effect is AdvancedEffectFancyKaraoke)
        {
            return EffectPreviewKind.WordPop;
        }

        if (effect is AdvancedEffectHighlightBox)
        {
            return EffectPreviewKind.HighlightBox;
        }

        if (effect is AdvancedEffectSingleWordPop)
        {
            return EffectPreviewKind.SingleWordPop;
        }

        if (effect is AdvancedEffectBoldCaptions)
        {
            return EffectPreviewKind.BoldCaptions;
        }

        if (effect is AdvancedEffectSmoothFill)
        {
            return EffectPreviewKind.SmoothFill;
        }

        if (effect is AdvancedEffectBlurInWords)
        {
            return EffectPreviewKind.BlurInWords;
        }

        if (effect is AdvancedEffectRollingCaptions)
        {
            return EffectPreviewKind.RollingCaptions;
        }

        if (effect is AdvancedEffectScrambleReveal)
        {
            return EffectPreviewKind.ScrambleReveal;
        }

        if (effect is AdvancedEffectWordFlip3D)
        {
            return EffectPreviewKind.WordFlip3D;
        }

        if (effect is AdvancedEffectWordSpacing)
        {
            return EffectPreviewKind.WordSpacing;
        }

        if (effect is AdvancedEffectRainbowPulse)
        {
            return EffectPreviewKind.RainbowPulse;
        }

        if (effect is AdvancedEffectWave)
        {
            return EffectPreviewKind.Wave;
        }

        if (effect is AdvancedEffectWaveBlue)
        {
            return EffectPreviewKind.WaveBlue;
        }

        if (effect is AdvancedEffectGlitch)
        {
            return EffectPreviewKind.Glitch;
        }

        if (effect is AdvancedEffectNeonBurst)
        {
            return EffectPreviewKind.NeonBurst;
        }

        if (effect is AdvancedEffectAudioTextPulse)
        {
            return EffectPreviewKind.AudioPulse;
        }

        if (effect is AdvancedEffectSnow)
        {
            return EffectPreviewKind.Snow;
        }

        if (effect is AdvancedEffectRain)
        {
            return EffectPreviewKind.Rain;
        }

        if (effect is AdvancedEffectStarfield)
        {
            return EffectPreviewKind.Starfield;
        }

        if (effect is AdvancedEffectFireflies)
        {
            return EffectPreviewKind.Fireflies;
        }

        if (effect is AdvancedEffectConfetti)
        {
            return EffectPreviewKind.Confetti;
        }

        if (effect is AdvancedEffectHearts)
        {
            return EffectPreviewKind.Hearts;
        }

        if (effect is AdvancedEffectMatrix)
        {
            return EffectPreviewKind.Matrix;
        }

        if (effect is AdvancedEffectOldMovie)
        {
            return EffectPreviewKind.OldMovie;
        }

        if (effect is AdvancedEffectCinematicTitle)
        {
            return EffectPreviewKind.CinematicTitle;
        }

        if (effect is AdvancedEffectLowerThird)
        {
            return EffectPreviewKind.LowerThird;
        }

        if (effect is AdvancedEffectStarWarsScroll)
        {
            return EffectPreviewKind.StarWarsScroll;
        }

        if (effect is AdvancedEffectEndCreditsScroll)
        {
            return EffectPreviewKind.CreditsScroll;
        }

        // Every class named in GetCategory also has a kind here. None is therefore reached only by
        // a null effect or by a class absent from both methods, which GetCategory would file under
        // TextFx.
        return EffectPreviewKind.None;
    }

    /// <summary>
    /// Builds a new array on every call, with All first and the rest in picker order. Labels are
    /// read from Se.Language when called, so they follow the current language. Counts start
    /// at zero.
    /// </summary>
    public static AdvancedEffectCategoryItem[] MakeCategories()
    {
        // This covers the five non-All labels. The All entry takes its label from
        // Se.Language.General instead.
        var ae = Se.Language.Assa;
        // Color.FromRgb gives fully opaque colors. Each item turns its color into its own
        // SolidColorBrush, so every call also yields fresh brushes.
        return
        [
            new AdvancedEffectCategoryItem(AdvancedEffectCategory.All, Se.Language.General.All, "mdi-view-grid", Color.FromRgb(96, 107, 125)),
            new AdvancedEffectCategoryItem(AdvancedEffectCategory.Words, ae.AdvancedEffectCategoryWords, "mdi-music-note", Color.FromRgb(224, 79, 139)),
            new AdvancedEffectCategoryItem(AdvancedEffectCategory.InOut, ae.AdvancedEffectCategoryInOut, "mdi-animation-play", Color.FromRgb(47, 143, 224)),
            new AdvancedEffectCategoryItem(AdvancedEffectCategory.TextFx, ae.AdvancedEffectCategoryTextFx, "mdi-creation", Color.FromRgb(155, 89, 214)),
            new AdvancedEffectCategoryItem(AdvancedEffectCategory.Scenes, ae.AdvancedEffectCategoryScenes, "mdi-image", Color.FromRgb(31, 168, 122)),
            new AdvancedEffectCategoryItem(AdvancedEffectCategory.Titles, ae.AdvancedEffectCategoryTitles, "mdi-movie-open-outline", Color.FromRgb(230, 138, 30)),
        ];
    }
}
