namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// How a drawing enters or leaves: fading, popping, zooming, spinning or sliding in from a side.
/// </summary>
public enum DrawAnimationEffect
{
    None,
    Fade,
    Pop,
    Zoom,
    Spin,
    Left,
    Right,
    Top,
    Bottom,
}

/// <summary>
/// What a drawing does between entering and leaving, repeated over the line.
/// </summary>
public enum DrawLoopEffect
{
    None,
    Pulse,
    Blink,
    Bounce,
    Shake,
    Swing,
    Spin,
    Flip,
}

/// <summary>
/// The point an animation turns or scales about.
/// </summary>
public enum DrawAnimationOrigin
{
    None,
    Anchor,
    Top,
    FarOut,
    FarBounce,
}

/// <summary>
/// Where an animated drawing stands at one moment: shifted, scaled, rotated (degrees) and faded (0-1).
/// </summary>
public readonly record struct DrawAnimationState(float OffsetX, float OffsetY, float Scale, float Rotation, float Alpha);
