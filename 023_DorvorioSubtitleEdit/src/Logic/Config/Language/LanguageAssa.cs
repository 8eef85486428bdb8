/*
 * Holds the captions of the ASSA drawing and effect windows as settable properties. Each English
 * default is the property name split into words, so any caption that is never set still reads as
 * plain words. None of these captions has a format placeholder.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// Texts of the ASSA drawing and effect windows.
/// </summary>
public class LanguageAssa
{
    /// <summary>
    /// The captions for the five effect categories.
    /// </summary>
    public string AdvancedEffectCategoryInOut { get; set; } = "Advanced effect category in out";
    public string AdvancedEffectCategoryScenes { get; set; } = "Advanced effect category scenes";
    public string AdvancedEffectCategoryTextFx { get; set; } = "Advanced effect category text fx";
    public string AdvancedEffectCategoryTitles { get; set; } = "Advanced effect category titles";
    public string AdvancedEffectCategoryWords { get; set; } = "Advanced effect category words";
    /// <summary>
    /// The animation captions follow. Direction pairs come as From and To (top, bottom, left,
    /// right), with In and Out, and Play and Stop, as separate entries.
    /// </summary>
    public string DrawAnimation { get; set; } = "Draw animation";
    public string DrawAnimationBlink { get; set; } = "Draw animation blink";
    public string DrawAnimationBounce { get; set; } = "Draw animation bounce";
    public string DrawAnimationFade { get; set; } = "Draw animation fade";
    public string DrawAnimationFlip { get; set; } = "Draw animation flip";
    public string DrawAnimationFromBottom { get; set; } = "Draw animation from bottom";
    public string DrawAnimationFromLeft { get; set; } = "Draw animation from left";
    public string DrawAnimationFromRight { get; set; } = "Draw animation from right";
    public string DrawAnimationFromTop { get; set; } = "Draw animation from top";
    public string DrawAnimationIn { get; set; } = "Draw animation in";
    public string DrawAnimationLayerHint { get; set; } = "Draw animation layer hint";
    public string DrawAnimationLoop { get; set; } = "Draw animation loop";
    /// <summary>
    /// A separate caption from DrawAnimationLoop, so the two can be translated independently.
    /// </summary>
    public string DrawAnimationLoopBlocked { get; set; } = "Draw animation loop blocked";
    public string DrawAnimationOut { get; set; } = "Draw animation out";
    public string DrawAnimationPlay { get; set; } = "Draw animation play";
    public string DrawAnimationPop { get; set; } = "Draw animation pop";
    public string DrawAnimationPulse { get; set; } = "Draw animation pulse";
    public string DrawAnimationShake { get; set; } = "Draw animation shake";
    public string DrawAnimationSpin { get; set; } = "Draw animation spin";
    public string DrawAnimationStop { get; set; } = "Draw animation stop";
    public string DrawAnimationSwing { get; set; } = "Draw animation swing";
    public string DrawAnimationToBottom { get; set; } = "Draw animation to bottom";
    public string DrawAnimationToLeft { get; set; } = "Draw animation to left";
    public string DrawAnimationToRight { get; set; } = "Draw animation to right";
    public string DrawAnimationToTop { get; set; } = "Draw animation to top";
    public string DrawAnimationZoom { get; set; } = "Draw animation zoom";
}
