/*
 * Holds the drawing's DrawAnimation and exposes it to the animation panel. Which part is being
 * edited comes from two flags: IsEditingLoop is checked first, then IsEditingOutEffect, and with
 * both false the entrance is edited. The animation is mutated in place and its derived properties
 * are computed, so every change goes through OnAnimationChanged, which raises their notifications
 * and stops playback once nothing is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// The drawing window's animation state: the entrance, loop and exit effects of the drawing, which of the three
/// is being edited, and the preview playback.
/// </summary>
public partial class AssaDrawViewModel : ObservableObject
{
    [ObservableProperty] private bool _isAnimationExpanded;
    [ObservableProperty] private bool _isEditingLoop;
    [ObservableProperty] private bool _isEditingOutEffect;
    [ObservableProperty] private bool _isPlayingAnimation;
    [ObservableProperty] private bool _canAnimate = true;

    /// <summary>
    /// The setter is private. Edits mutate this instance, and only SetAnimation replaces it.
    /// </summary>
    public DrawAnimation Animation { get; private set; } = new();

    public bool HasAnyAnimation => !Animation.IsNone;

    public bool IsLoopBlocked => Animation.IsLoopBlocked;

    public DrawLoopEffect AnimationLoop => Animation.Loop;

    /// <summary>The effect of the part being edited (entrance or exit).</summary>
    public DrawAnimationEffect EditedEffect => IsEditingOutEffect ? Animation.Out : Animation.In;

    /// <summary>Duration of the part being edited: the loop period, or the entrance or exit time.</summary>
    public int EditedEffectMs
    {
        // The loop flag wins. If both flags are true, the loop period is read and written, not the
        // exit time.
        get => IsEditingLoop ? Animation.LoopMs : IsEditingOutEffect ? Animation.OutMs : Animation.InMs;
        set
        {
            if (IsEditingLoop)
            {
                Animation.LoopMs = value;
            }
            else if (IsEditingOutEffect)
            {
                Animation.OutMs = value;
            }
            else
            {
                Animation.InMs = value;
            }

            // Without this call, bindings to EditedEffectMs and the summary would keep showing the
            // old value.
            OnAnimationChanged();
        }
    }

    /// <summary>The set effects in one line, e.g. "Fade / Pulse / To left".</summary>
    public string AnimationSummary
    {
        get
        {
            var parts = new List<string>();
            if (Animation.In != DrawAnimationEffect.None)
            {
                parts.Add(AssaDrawAnimationPanel.GetName(Animation.In, false));
            }

            if (Animation.Loop != DrawLoopEffect.None)
            {
                parts.Add(AssaDrawAnimationPanel.GetLoopName(Animation.Loop));
            }

            if (Animation.Out != DrawAnimationEffect.None)
            {
                parts.Add(AssaDrawAnimationPanel.GetName(Animation.Out, true));
            }

            // With no effects set, this shows the localized None text instead of an empty string.
            return parts.Count == 0 ? Se.Language.General.None : string.Join(" / ", parts);
        }
    }

    public void SetAnimation(DrawAnimation animation)
    {
        // Cloning means edits here never change the caller's object. Passing null starts from an
        // empty animation.
        Animation = animation?.Clone() ?? new DrawAnimation();
        OnAnimationChanged();
    }

    partial void OnIsEditingLoopChanged(bool value) => OnEditedPartChanged();

    partial void OnIsEditingOutEffectChanged(bool value) => OnEditedPartChanged();

    /// <summary>
    /// Switching parts changes what both computed properties read, so both are raised.
    /// </summary>
    private void OnEditedPartChanged()
    {
        OnPropertyChanged(nameof(EditedEffect));
        OnPropertyChanged(nameof(EditedEffectMs));
    }

    private void OnAnimationChanged()
    {
        OnPropertyChanged(nameof(HasAnyAnimation));
        OnPropertyChanged(nameof(IsLoopBlocked));
        OnPropertyChanged(nameof(AnimationLoop));
        OnPropertyChanged(nameof(AnimationSummary));
        OnEditedPartChanged();
        // Playback is stopped once every effect is removed, which keeps it consistent with
        // ToggleAnimationPlayback.
        if (!HasAnyAnimation)
        {
            IsPlayingAnimation = false;
        }
    }

    [RelayCommand]
    private void EditInEffect()
    {
        // Clearing both flags is what selects the entrance.
        IsEditingLoop = false;
        IsEditingOutEffect = false;
    }

    [RelayCommand]
    private void EditLoopEffect()
    {
        // IsEditingOutEffect is left as it was, so EditedEffect keeps following the entrance or
        // exit chosen before.
        IsEditingLoop = true;
    }

    [RelayCommand]
    private void EditOutEffect()
    {
        IsEditingLoop = false;
        IsEditingOutEffect = true;
    }

    /// <summary>Sets the entrance or exit effect, whichever is being edited.</summary>
    [RelayCommand]
    private void PickEffect(DrawAnimationEffect effect)
    {
        // IsEditingLoop is not checked here. While the loop is being edited, a picked effect still
        // goes to Out or In according to IsEditingOutEffect.
        if (IsEditingOutEffect)
        {
            Animation.Out = effect;
        }
        else
        {
            Animation.In = effect;
        }

        OnAnimationChanged();
    }

    [RelayCommand]
    private void PickLoopEffect(DrawLoopEffect effect)
    {
        Animation.Loop = effect;
        OnAnimationChanged();
    }

    [RelayCommand]
    private void ToggleAnimationPlayback()
    {
        // Playback can only turn on when some effect is set. For example, with HasAnyAnimation
        // false it stays false whatever its previous value.
        IsPlayingAnimation = HasAnyAnimation && !IsPlayingAnimation;
    }

    [RelayCommand]
    private void ToggleAnimationExpanded()
    {
        IsAnimationExpanded = !IsAnimationExpanded;
    }
}
