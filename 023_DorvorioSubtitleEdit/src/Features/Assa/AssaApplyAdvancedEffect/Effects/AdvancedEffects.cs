namespace Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect.Effects;

/// <summary>
/// An advanced effect as the effect picker lists and previews it; the catalog sorts effects by their type.
/// </summary>
public interface IAdvancedEffectDisplay
{
}

/// <summary>The "audio text pulse" effect.</summary>
public class AdvancedEffectAudioTextPulse : IAdvancedEffectDisplay
{
}

/// <summary>The "blur in words" effect.</summary>
public class AdvancedEffectBlurInWords : IAdvancedEffectDisplay
{
    /// <summary>Text is shown in capitals.</summary>
    public bool UpperCase { get; set; } = false;
    /// <summary>Words rise while they come into focus.</summary>
    public bool Rise { get; set; } = true;
}

/// <summary>The "bold captions" effect.</summary>
public class AdvancedEffectBoldCaptions : IAdvancedEffectDisplay
{
    /// <summary>Text is shown in capitals.</summary>
    public bool UpperCase { get; set; } = false;
    /// <summary>Colour of the active word.</summary>
    public Color HighlightColor { get; set; } = Color.FromRgb(255, 214, 10);
}

/// <summary>The "bounce in" effect.</summary>
public class AdvancedEffectBounceIn : IAdvancedEffectDisplay
{
}

/// <summary>The "cinematic title" effect.</summary>
public class AdvancedEffectCinematicTitle : IAdvancedEffectDisplay
{
}

/// <summary>The "confetti" effect.</summary>
public class AdvancedEffectConfetti : IAdvancedEffectDisplay
{
}

/// <summary>The "end credits scroll" effect.</summary>
public class AdvancedEffectEndCreditsScroll : IAdvancedEffectDisplay
{
}

/// <summary>The "fade in" effect.</summary>
public class AdvancedEffectFadeIn : IAdvancedEffectDisplay
{
}

/// <summary>The "fade in out" effect.</summary>
public class AdvancedEffectFadeInOut : IAdvancedEffectDisplay
{
}

/// <summary>The "fade out" effect.</summary>
public class AdvancedEffectFadeOut : IAdvancedEffectDisplay
{
}

/// <summary>The "fancy karaoke" effect.</summary>
public class AdvancedEffectFancyKaraoke : IAdvancedEffectDisplay
{
    /// <summary>Colour of the word being sung.</summary>
    public Color ActiveWordColor { get; set; } = Colors.White;
    /// <summary>Colour of the other words.</summary>
    public Color InactiveWordColor { get; set; } = Color.FromArgb(238, 238, 238, 238);
    /// <summary>Whether the active word glows.</summary>
    public bool ApplyGlow { get; set; } = true;
    /// <summary>Colour of the glow.</summary>
    public Color GlowColor { get; set; } = Color.FromRgb(255, 221, 0);
}

/// <summary>The "fireflies" effect.</summary>
public class AdvancedEffectFireflies : IAdvancedEffectDisplay
{
}

/// <summary>The "glitch" effect.</summary>
public class AdvancedEffectGlitch : IAdvancedEffectDisplay
{
}

/// <summary>The "hearts" effect.</summary>
public class AdvancedEffectHearts : IAdvancedEffectDisplay
{
}

/// <summary>The "highlight box" effect.</summary>
public class AdvancedEffectHighlightBox : IAdvancedEffectDisplay
{
    /// <summary>Text is shown in capitals.</summary>
    public bool UpperCase { get; set; } = false;
    /// <summary>Colour of the box behind the active word.</summary>
    public Color BoxColor { get; set; } = Color.FromRgb(124, 58, 237);
    /// <summary>Colour of the active word.</summary>
    public Color ActiveTextColor { get; set; } = Colors.White;
}

/// <summary>The "karaoke" effect.</summary>
public class AdvancedEffectKaraoke : IAdvancedEffectDisplay
{
    /// <summary>Words are coloured from right to left.</summary>
    public bool RightToLeft { get; set; } = false;
}

/// <summary>The "lower third" effect.</summary>
public class AdvancedEffectLowerThird : IAdvancedEffectDisplay
{
    /// <summary>Colour of the bar beside the title.</summary>
    public Color AccentColor { get; set; } = Color.FromRgb(0, 180, 255);
}

/// <summary>The "matrix" effect.</summary>
public class AdvancedEffectMatrix : IAdvancedEffectDisplay
{
}

/// <summary>The "neon burst" effect.</summary>
public class AdvancedEffectNeonBurst : IAdvancedEffectDisplay
{
}

/// <summary>The "old movie" effect.</summary>
public class AdvancedEffectOldMovie : IAdvancedEffectDisplay
{
}

/// <summary>The "rain" effect.</summary>
public class AdvancedEffectRain : IAdvancedEffectDisplay
{
}

/// <summary>The "rainbow pulse" effect.</summary>
public class AdvancedEffectRainbowPulse : IAdvancedEffectDisplay
{
}

/// <summary>The "rolling captions" effect.</summary>
public class AdvancedEffectRollingCaptions : IAdvancedEffectDisplay
{
}

/// <summary>The "scramble reveal" effect.</summary>
public class AdvancedEffectScrambleReveal : IAdvancedEffectDisplay
{
}

/// <summary>The "single word pop" effect.</summary>
public class AdvancedEffectSingleWordPop : IAdvancedEffectDisplay
{
    /// <summary>Text is shown in capitals.</summary>
    public bool UpperCase { get; set; } = false;
    /// <summary>Colour of the word.</summary>
    public Color TextColor { get; set; } = Colors.White;
    /// <summary>Size of the word as a percentage of the style size.</summary>
    public int TextSizePercent { get; set; } = 150;
}

/// <summary>The "slide in left" effect.</summary>
public class AdvancedEffectSlideInLeft : IAdvancedEffectDisplay
{
}

/// <summary>The "slide in right" effect.</summary>
public class AdvancedEffectSlideInRight : IAdvancedEffectDisplay
{
}

/// <summary>The "slow zoom in" effect.</summary>
public class AdvancedEffectSlowZoomIn : IAdvancedEffectDisplay
{
}

/// <summary>The "slow zoom out" effect.</summary>
public class AdvancedEffectSlowZoomOut : IAdvancedEffectDisplay
{
}

/// <summary>The "smooth fill" effect.</summary>
public class AdvancedEffectSmoothFill : IAdvancedEffectDisplay
{
    /// <summary>Text is shown in capitals.</summary>
    public bool UpperCase { get; set; } = false;
    /// <summary>Colour the words fill with.</summary>
    public Color FillColor { get; set; } = Color.FromRgb(255, 214, 10);
    /// <summary>Colour of the words before they fill.</summary>
    public Color BaseColor { get; set; } = Colors.White;
}

/// <summary>The "snow" effect.</summary>
public class AdvancedEffectSnow : IAdvancedEffectDisplay
{
    /// <summary>Number of flakes on screen.</summary>
    public int FlakeCount { get; set; } = 200;
}

/// <summary>The "star wars scroll" effect.</summary>
public class AdvancedEffectStarWarsScroll : IAdvancedEffectDisplay
{
}

/// <summary>The "starfield" effect.</summary>
public class AdvancedEffectStarfield : IAdvancedEffectDisplay
{
}

/// <summary>The "tv close" effect.</summary>
public class AdvancedEffectTvClose : IAdvancedEffectDisplay
{
}

/// <summary>The "typewriter" effect.</summary>
public class AdvancedEffectTypewriter : IAdvancedEffectDisplay
{
}

/// <summary>The "typewriter with highlight" effect.</summary>
public class AdvancedEffectTypewriterWithHighlight : IAdvancedEffectDisplay
{
}

/// <summary>The "wave" effect.</summary>
public class AdvancedEffectWave : IAdvancedEffectDisplay
{
}

/// <summary>The "wave blue" effect.</summary>
public class AdvancedEffectWaveBlue : IAdvancedEffectDisplay
{
}

/// <summary>The "word by word" effect.</summary>
public class AdvancedEffectWordByWord : IAdvancedEffectDisplay
{
}

/// <summary>The "word flip 3d" effect.</summary>
public class AdvancedEffectWordFlip3D : IAdvancedEffectDisplay
{
}

/// <summary>The "word spacing" effect.</summary>
public class AdvancedEffectWordSpacing : IAdvancedEffectDisplay
{
}
