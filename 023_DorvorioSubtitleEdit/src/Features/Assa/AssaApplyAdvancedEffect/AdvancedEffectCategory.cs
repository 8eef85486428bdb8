namespace Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect;

/// <summary>
/// The groups the advanced effect picker sorts effects into; All shows every effect.
/// </summary>
public enum AdvancedEffectCategory
{
    All,
    Words,
    InOut,
    TextFx,
    Scenes,
    Titles,
}
