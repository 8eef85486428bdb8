/*
 * Draws a looping animation preview. While the control is in the visual tree, a timer invalidates
 * it every 40 ms. Each Render builds a DrawAnimation from the Effect, LoopEffect and IsOut
 * properties, asks it for the state at the current point of a repeating 1600 ms cycle, and draws
 * an accent square centred in the control under that state. Changing any of the three properties
 * also forces an immediate redraw.
 */
using Avalonia.Threading;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// A small looping preview of one entrance/exit effect (or loop effect): a square drawn as
/// <see cref="DrawAnimation.GetState"/> places it over a 1.6 second line.
/// </summary>
public class AnimationThumbnail : Control
{
    private const int LineMs = 1600;

    public static readonly StyledProperty<DrawAnimationEffect> EffectProperty =
        AvaloniaProperty.Register<AnimationThumbnail, DrawAnimationEffect>(nameof(Effect));

    public static readonly StyledProperty<DrawLoopEffect> LoopEffectProperty =
        AvaloniaProperty.Register<AnimationThumbnail, DrawLoopEffect>(nameof(LoopEffect));

    /// <summary>Whether the effect is shown as an exit rather than an entrance.</summary>
    public static readonly StyledProperty<bool> IsOutProperty =
        AvaloniaProperty.Register<AnimationThumbnail, bool>(nameof(IsOut));

    private readonly DispatcherTimer _timer;
    /// <summary>
    /// This is fixed at construction. Elapsed time since then, taken modulo LineMs, makes the
    /// preview wrap; for example, 3500 ms elapsed becomes 300 ms into the line.
    /// </summary>
    private readonly DateTime _start = DateTime.UtcNow;

    static AnimationThumbnail()
    {
        // AffectsRender makes a property change redraw the thumbnail at once rather than waiting
        // for the next tick.
        AffectsRender<AnimationThumbnail>(EffectProperty, LoopEffectProperty, IsOutProperty);
    }

    public AnimationThumbnail()
    {
        // 40 ms gives about 25 redraws a second. The tick only invalidates, and the actual drawing
        // happens in Render.
        _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(40), DispatcherPriority.Render, (_, _) => InvalidateVisual());
        // Starting and stopping with attachment means a thumbnail removed from the tree stops
        // requesting redraws.
        AttachedToVisualTree += (_, _) => _timer.Start();
        DetachedFromVisualTree += (_, _) => _timer.Stop();
    }

    public DrawAnimationEffect Effect
    {
        get => GetValue(EffectProperty);
        set => SetValue(EffectProperty, value);
    }

    public DrawLoopEffect LoopEffect
    {
        get => GetValue(LoopEffectProperty);
        set => SetValue(LoopEffectProperty, value);
    }

    public bool IsOut
    {
        get => GetValue(IsOutProperty);
        set => SetValue(IsOutProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        var width = (float)Bounds.Width;
        var height = (float)Bounds.Height;
        // Before layout the bounds can be zero, and there is nothing to draw.
        if (width <= 0 || height <= 0)
        {
            return;
        }

        var animation = new DrawAnimation { Loop = LoopEffect };
        // Only one of In or Out is set, so the preview shows the effect as either an entrance or
        // an exit, together with any loop effect.
        if (IsOut)
        {
            animation.Out = Effect;
        }
        else
        {
            animation.In = Effect;
        }

        // The side is half the smaller dimension. For an 80×60 control, side is 30 and bounds is
        // (25, 15, 55, 45), a square centred in the control.
        var side = Math.Min(width, height) * 0.5f;
        var bounds = ((width - side) / 2, (height - side) / 2, (width + side) / 2, (height + side) / 2);
        var time = (DateTime.UtcNow - _start).TotalMilliseconds % LineMs;
        var state = animation.GetState(time, LineMs, bounds, width, height);

        // The clip keeps an offset or enlarged square from painting outside the control.
        using (context.PushClip(new Rect(0, 0, width, height)))
        {
            var center = new Point(width / 2 + state.OffsetX, height / 2 + state.OffsetY);
            // The matrices move the control centre to the origin, scale, rotate (degrees converted
            // to radians), then move back to the centre plus the state's offset. Scaling and
            // rotation therefore pivot on the square's centre.
            var transform = Matrix.CreateTranslation(-width / 2, -height / 2) *
                            Matrix.CreateScale(state.Scale, state.Scale) *
                            Matrix.CreateRotation(state.Rotation * Math.PI / 180) *
                            Matrix.CreateTranslation(center.X, center.Y);
            using (context.PushTransform(transform))
            using (context.PushOpacity(state.Alpha))
            {
                var square = new Rect(bounds.Item1, bounds.Item2, side, side);
                context.DrawRectangle(Logic.EditorChrome.AccentBrush, null, square, 3, 3);
            }
        }
    }
}
