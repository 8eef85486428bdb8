/*
 * Holds the in, out and loop animation settings for a drawing and turns them into two outputs.
 * GetState gives a per-frame offset, scale, rotation and alpha for previewing. GetPositionTag and
 * GetEffectTags write the matching override tags (\pos/\move, \fad, \t, \frz). Both outputs start
 * from GetDurations, which fixes the in and out windows, and from GetLoopWindow, which fills the
 * time between them with whole loop cycles. Rotating effects need one shared origin, so a loop
 * whose origin clashes with the in/out origin is dropped through EffectiveLoop. FormatMarker
 * writes the settings into a text marker, TryParseMarker reads them back, and RemoveFromLine
 * strips the marker together with the position tags.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw
{
    public sealed class DrawAnimation : IEquatable<DrawAnimation>
    {
        public const int DefaultDurationMs = 400;
        /// <summary>
        /// Pop grows to 110% over the first 70% of the in window and then settles back to 100%.
        /// </summary>
        private const float PopOvershoot = 1.1f;
        private const float PopRiseShare = 0.7f;
        /// <summary>
        /// Exponents applied to the 0..1 progress u. An exponent of 0.5 starts fast and an exponent
        /// of 2 starts slow. The same values are passed as the accel argument of \t, so the preview
        /// and the tags follow one curve.
        /// </summary>
        private const double EaseOut = 0.5;
        private const double EaseIn = 2;

        public const int DefaultLoopMs = 1000;
        private const float PulseScale = 1.1f;
        private const float ShakeDegrees = 8f;
        private const float SwingDegrees = 14f;
        /// <summary>
        /// Flip turns during the first 35% of each cycle and holds its angle for the rest of it.
        /// </summary>
        private const double FlipTurnShare = 0.35;

        /// <summary>
        /// Rotating by a tiny angle around a point this far away moves the drawing almost in a
        /// straight line. This lets double slides and bounce be written as \frz around a far
        /// origin.
        /// </summary>
        private const double FarOriginDistance = 1000000;

        /// <summary>
        /// Groups 1-2 hold the anchor, 3-4 the in effect name and ms, 5-6 the out effect, and the
        /// optional 7-8 the loop, e.g. {assadraw-anim c=10,20 in=Fade,400 out=None,400}.
        /// </summary>
        private static readonly Regex MarkerRegex = new Regex(@"\{assadraw-anim c=(-?[\d.]+),(-?[\d.]+) in=(\w+),(\d+) out=(\w+),(\d+)(?: loop=(\w+),(\d+))?\}", RegexOptions.Compiled);
        /// <summary>
        /// Matches a line that starts with an \an7 block followed immediately by a marker;
        /// IsAnchoredDrawingLine and RemoveFromLine use this to tell drawing lines apart.
        /// </summary>
        private static readonly Regex DrawingAnimationRegex = new Regex(@"^\{\\an7[^}]*\}\{assadraw-anim [^}]*\}", RegexOptions.Compiled);
        /// <summary>
        /// Matches the marker together with the override block that directly follows it, if there
        /// is one.
        /// </summary>
        private static readonly Regex TextAnimationRegex = new Regex(@"\{assadraw-anim [^}]*\}(\{[^}]*\})?", RegexOptions.Compiled);
        private static readonly Regex MoveRegex = new Regex(@"\\move\([^)]*\)", RegexOptions.Compiled);
        private static readonly Regex PosRegex = new Regex(@"\\pos\([^)]*\)", RegexOptions.Compiled);

        public DrawAnimationEffect In { get; set; } = DrawAnimationEffect.None;

        public int InMs { get; set; } = DefaultDurationMs;

        public DrawAnimationEffect Out { get; set; } = DrawAnimationEffect.None;

        public int OutMs { get; set; } = DefaultDurationMs;

        public DrawLoopEffect Loop { get; set; } = DrawLoopEffect.None;

        public int LoopMs { get; set; } = DefaultLoopMs;

        public bool IsNone => In == DrawAnimationEffect.None && Out == DrawAnimationEffect.None && Loop == DrawLoopEffect.None;

        public DrawAnimation Clone()
        {
            return new DrawAnimation { In = In, InMs = InMs, Out = Out, OutMs = OutMs, Loop = Loop, LoopMs = LoopMs };
        }

        /// <summary>
        /// Two slides need a far-away origin, and a spin in or out needs the anchor. Double slide
        /// is tested first, so it wins when both apply.
        /// </summary>
        private DrawAnimationOrigin InOutOrigin =>
            IsDoubleSlide
                ? DrawAnimationOrigin.FarOut
                : (In == DrawAnimationEffect.Spin || Out == DrawAnimationEffect.Spin)
                    ? DrawAnimationOrigin.Anchor
                    : DrawAnimationOrigin.None;

        /// <summary>
        /// Pulse and Blink need no origin, so they can never be blocked.
        /// </summary>
        private DrawAnimationOrigin LoopOrigin =>
            Loop switch
            {
                DrawLoopEffect.Spin or DrawLoopEffect.Shake or DrawLoopEffect.Flip => DrawAnimationOrigin.Anchor,
                DrawLoopEffect.Swing => DrawAnimationOrigin.Top,
                DrawLoopEffect.Bounce => DrawAnimationOrigin.FarBounce,
                _ => DrawAnimationOrigin.None,
            };

        /// <summary>
        /// A loop is blocked only when both sides need an origin and the origins differ. For
        /// example, In=Spin (Anchor) with Loop=Swing (Top) is blocked, but In=Spin with Loop=Spin
        /// is not.
        /// </summary>
        public bool IsLoopBlocked =>
            LoopOrigin != DrawAnimationOrigin.None && InOutOrigin != DrawAnimationOrigin.None && LoopOrigin != InOutOrigin;

        public DrawLoopEffect EffectiveLoop => IsLoopBlocked ? DrawLoopEffect.None : Loop;

        /// <summary>
        /// The in/out origin takes precedence; the loop origin is used only when in/out needs none
        /// and the loop is not blocked.
        /// </summary>
        public DrawAnimationOrigin OriginKind =>
            InOutOrigin != DrawAnimationOrigin.None ? InOutOrigin : (IsLoopBlocked ? DrawAnimationOrigin.None : LoopOrigin);

        /// <summary>
        /// The loop runs from the end of the in window to lineMs minus the out duration, which is
        /// what the second value of GetDurations holds. Example: lineMs 3000, in 400, out 400,
        /// LoopMs 1000 gives 400..2600, and 2200/1000 = 2.2 rounds to 2 cycles. A span under 2 ms
        /// gives 0 cycles. LoopMs below 10 counts as 10, and cycles are clamped to 1..2000.
        /// </summary>
        public (int Start, int End, int Cycles) GetLoopWindow(int lineMs)
        {
            (int inEnd, int outStart) = GetDurations(lineMs);
            var start = inEnd;
            var end = lineMs - outStart;

            if (EffectiveLoop == DrawLoopEffect.None || end - start < 2)
            {
                return (start, end, 0);
            }

            var cycles = Math.Clamp((int)Math.Round((end - start) / (double)Math.Max(10, LoopMs)), 1, 2000);
            return (start, end, cycles);
        }

        /// <summary>
        /// Bounce height is 10% of the drawing's height, but never less than 8.
        /// </summary>
        private static float GetBounceHeight((float Left, float Top, float Right, float Bottom) bounds)
        {
            return Math.Max(8f, (bounds.Bottom - bounds.Top) * 0.1f);
        }

        public static bool IsSlide(DrawAnimationEffect effect)
        {
            return effect is DrawAnimationEffect.Left or DrawAnimationEffect.Right or DrawAnimationEffect.Top or DrawAnimationEffect.Bottom;
        }

        public bool IsDoubleSlide => IsSlide(In) && IsSlide(Out);

        /// <summary>
        /// An effect of None takes 0 ms; any other effect takes at least 1 ms. When a positive
        /// lineMs is shorter than both windows together, both are scaled down in proportion and
        /// truncated. Example: lineMs 500 with 400+400 gives a scale of 0.625, so 250 and 250. A
        /// lineMs of 0 or less skips the scaling.
        /// </summary>
        public (int InEnd, int OutStart) GetDurations(int lineMs)
        {
            var inMs = In == DrawAnimationEffect.None ? 0 : Math.Max(1, InMs);
            var outMs = Out == DrawAnimationEffect.None ? 0 : Math.Max(1, OutMs);

            if (lineMs > 0 && inMs + outMs > lineMs)
            {
                var scale = lineMs / (double)(inMs + outMs);
                inMs = (int)(inMs * scale);
                outMs = (int)(outMs * scale);
            }

            return (inMs, outMs);
        }

        /// <summary>
        /// Only one phase applies at a time, checked in order: in window, out window, then loop.
        /// Outside all three, identity values come back. Scale is floored at 0, alpha is clamped to
        /// 0..1, and the rotation is returned with its sign flipped.
        /// </summary>
        public DrawAnimationState GetState(double timeMs, int lineMs, (float Left, float Top, float Right, float Bottom) bounds, float frameWidth, float frameHeight)
        {
            (int inEnd, int outDuration) = GetDurations(lineMs);
            int outStart = lineMs - outDuration;
            var offsetX = 0f;
            var offsetY = 0f;
            var scale = 1f;
            var frz = 0f;
            var alpha = 1f;

            if (inEnd > 0 && timeMs < inEnd)
            {
                var u = Math.Clamp(timeMs / inEnd, 0, 1);
                var eased = (float)Math.Pow(u, EaseOut);

                switch (In)
                {
                    case DrawAnimationEffect.Fade:
                        alpha = (float)u;
                        break;
                    case DrawAnimationEffect.Zoom:
                        scale = eased;
                        break;
                    case DrawAnimationEffect.Pop:
                        // Example: u=0.35 gives 1.1*sqrt(0.5) ≈ 0.78, and u=0.85 gives 1.1 -
                        // 0.1*0.5 = 1.05.
                        scale = u < PopRiseShare
                            ? PopOvershoot * (float)Math.Pow(u / PopRiseShare, EaseOut)
                            : PopOvershoot - (PopOvershoot - 1) * (float)((u - PopRiseShare) / (1 - PopRiseShare));
                        break;
                    case DrawAnimationEffect.Spin:
                        scale = eased;
                        // The spin starts a full 360 degrees off and unwinds to 0 as the scale
                        // reaches 1.
                        frz = 360 * (1 - eased);
                        break;
                    default:
                        // A slide starts at the off-frame offset and moves linearly to the resting
                        // position. Non-slide effects get a (0,0) offset here.
                        var start = GetSlideOffset(In, bounds, frameWidth, frameHeight);
                        offsetX = start.X * (float)(1 - u);
                        offsetY = start.Y * (float)(1 - u);
                        break;
                }
            }
            else if (outDuration > 0 && timeMs > outStart)
            {
                var u = Math.Clamp((timeMs - outStart) / outDuration, 0, 1);
                var eased = (float)Math.Pow(u, EaseIn);

                switch (Out)
                {
                    case DrawAnimationEffect.Fade:
                        alpha = (float)(1 - u);
                        break;
                    case DrawAnimationEffect.Zoom:
                        scale = 1 - eased;
                        break;
                    case DrawAnimationEffect.Pop:
                        // Out pop swells linearly to 110% in the first 30% of the window, then
                        // shrinks to 0 along the u² curve.
                        var popAnchor = 0.3f;
                        scale = u < popAnchor
                            ? 1 + (PopOvershoot - 1) * (float)(u / popAnchor)
                            : PopOvershoot * (1 - (float)Math.Pow((u - popAnchor) / (1 - popAnchor), EaseIn));
                        break;
                    case DrawAnimationEffect.Spin:
                        scale = 1 - eased;
                        frz = -360 * eased;
                        break;
                    default:
                        var end = GetSlideOffset(Out, bounds, frameWidth, frameHeight);
                        // A double slide uses the squared curve, the same accel GetEffectTags
                        // gives its rotation. A single slide moves linearly, as \move does.
                        var multiplier = IsDoubleSlide ? eased : (float)u;
                        offsetX = end.X * multiplier;
                        offsetY = end.Y * multiplier;
                        break;
                }
            }
            else
            {
                var (loopStart, loopEnd, cycles) = GetLoopWindow(lineMs);

                if (cycles > 0 && timeMs >= loopStart && timeMs <= loopEnd)
                {
                    // Capping cycleIndex at cycles-1 keeps the exact end time at phase 1 of the
                    // last cycle. Example: loop 400..2600 with 2 cycles has a period of 1100. At
                    // t=2600 the phase is 2, the index is capped to 1, and the phase becomes 1.
                    var period = (loopEnd - loopStart) / (double)cycles;
                    var phase = (timeMs - loopStart) / period;
                    var cycleIndex = Math.Min(Math.Floor(phase), cycles - 1);
                    phase -= cycleIndex;

                    switch (EffectiveLoop)
                    {
                        case DrawLoopEffect.Spin:
                            frz = (float)(-360 * phase);
                            break;
                        case DrawLoopEffect.Flip:
                            // Each finished cycle adds 180 degrees, plus the eased turn of the
                            // current cycle.
                            var flip = phase < FlipTurnShare ? Math.Pow(phase / FlipTurnShare, EaseOut) : 1;
                            frz = (float)(-180 * (cycleIndex + flip));
                            break;
                        case DrawLoopEffect.Pulse:
                            // A triangle wave: the scale peaks at 1.1 at mid-cycle and is 1 at
                            // both ends.
                            scale = 1f + (PulseScale - 1f) * (float)(phase < 0.5 ? phase * 2 : (1 - phase) * 2);
                            break;
                        case DrawLoopEffect.Blink:
                            // Visible for the first half of each cycle and collapsed to scale 0
                            // for the second.
                            scale = phase < 0.5 ? 1 : 0;
                            break;
                        case DrawLoopEffect.Bounce:
                            // Rises with the fast-start curve, falls with the slow-start curve,
                            // and peaks at mid-cycle; negative Y is upward.
                            var hop = phase < 0.5 ? Math.Pow(phase * 2, EaseOut) : 1 - Math.Pow(phase * 2 - 1, EaseIn);
                            offsetY = -GetBounceHeight(bounds) * (float)hop;
                            break;
                        case DrawLoopEffect.Shake:
                            // A triangle wave through 0, +8 at 0.25, -8 at 0.75, and back to 0 at
                            // 1.
                            frz = ShakeDegrees * (float)(phase < 0.25 ? phase * 4 : phase < 0.75 ? 1 - (phase - 0.25) * 4 : (phase - 0.75) * 4 - 1);
                            break;
                        case DrawLoopEffect.Swing:
                        {
                            // Each quarter cycle gets its own curve: out to +14 degrees, back to
                            // 0, out to -14, back to 0. Example: phase 0.125 gives sqrt(0.5) ≈
                            // 0.707, which is about 9.9 degrees.
                            var quarter = phase * 4 - Math.Floor(phase * 4);
                            var sweep = (phase * 4) switch
                            {
                                < 1 => Math.Pow(quarter, EaseOut),
                                < 2 => 1 - Math.Pow(quarter, EaseIn),
                                < 3 => -Math.Pow(quarter, EaseOut),
                                _ => -(1 - Math.Pow(quarter, EaseIn)),
                            };

                            frz = SwingDegrees * (float)sweep;
                            // The offsets swing the centre on a circle of half the height. This
                            // makes the drawing pivot about its top edge rather than its centre.
                            var swingRadius = (bounds.Bottom - bounds.Top) / 2;
                            var angle = -frz * Math.PI / 180;
                            offsetX = (float)(-swingRadius * Math.Sin(angle));
                            offsetY = (float)(swingRadius * (Math.Cos(angle) - 1));
                            break;
                        }
                    }
                }
            }

            return new DrawAnimationState(offsetX, offsetY, Math.Max(0, scale), -frz, Math.Clamp(alpha, 0f, 1f));
        }

        /// <summary>
        /// Returns the offset that places the bounds just outside the frame with a 4-unit margin.
        /// For example, Left moves the right edge to -4, and Right moves the left edge to
        /// frameWidth+4. Any effect that is not a slide gives (0,0).
        /// </summary>
        public static (float X, float Y) GetSlideOffset(DrawAnimationEffect effect, (float Left, float Top, float Right, float Bottom) bounds, float frameWidth, float frameHeight)
        {
            const float margin = 4f;

            return effect switch
            {
                DrawAnimationEffect.Left => (-(bounds.Right + margin), 0),
                DrawAnimationEffect.Right => (frameWidth - bounds.Left + margin, 0),
                DrawAnimationEffect.Top => (0, -(bounds.Bottom + margin)),
                DrawAnimationEffect.Bottom => (0, frameHeight - bounds.Top + margin),
                _ => (0, 0),
            };
        }

        /// <summary>
        /// map converts preview coordinates to output coordinates; without it, points pass through
        /// unchanged. An in slide is checked before an out slide, so a double slide gets only the
        /// in \move here. Its exit comes from the rotation in GetEffectTags.
        /// </summary>
        public string GetPositionTag(float x, float y, int lineMs, (float Left, float Top, float Right, float Bottom) bounds, float frameWidth, float frameHeight, Func<double, double, (double X, double Y)> map = null)
        {
            map ??= (px, py) => (px, py);

            (int inEnd, int outDuration) = GetDurations(lineMs);
            (double toX, double toY) = map(x, y);

            if (IsSlide(In))
            {
                (float offsetX, float offsetY) = GetSlideOffset(In, bounds, frameWidth, frameHeight);
                (double fromX, double fromY) = map(x + offsetX, y + offsetY);
                return $"\\move({N(fromX)},{N(fromY)},{N(toX)},{N(toY)},0,{inEnd})";
            }

            if (IsSlide(Out))
            {
                (float offsetX, float offsetY) = GetSlideOffset(Out, bounds, frameWidth, frameHeight);
                (double outX, double outY) = map(x + offsetX, y + offsetY);
                return $"\\move({N(toX)},{N(toY)},{N(outX)},{N(outY)},{lineMs - outDuration},{lineMs})";
            }

            return $"\\pos({N(toX)},{N(toY)})";
        }

        /// <summary>
        /// Places the origin FarOriginDistance away, perpendicular to the slide offset. Rotating by
        /// frz around it then moves the anchor about the offset's length along the slide. Example:
        /// Out=Right with offset (500,0) gives origin (anchorX, anchorY-1e6) and frz = asin(0.0005)
        /// ≈ 0.0286 degrees. The offset is non-zero only when Out is a slide.
        /// </summary>
        public (double X, double Y, double Frz) GetOutSlideRotation(float anchorX, float anchorY, (float Left, float Top, float Right, float Bottom) bounds, float frameWidth, float frameHeight)
        {
            (float offsetX, float offsetY) = GetSlideOffset(Out, bounds, frameWidth, frameHeight);
            double length = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);

            double originX = anchorX + FarOriginDistance * offsetY / length;
            double originY = anchorY - FarOriginDistance * offsetX / length;
            double frz = Math.Asin(length / FarOriginDistance) * 180 / Math.PI;

            return (originX, originY, frz);
        }

        /// <summary>
        /// Returns null when no effect needs a rotation origin.
        /// </summary>
        public (double X, double Y)? GetOrigin(float anchorX, float anchorY, (float Left, float Top, float Right, float Bottom) bounds, float frameWidth, float frameHeight)
        {
            switch (OriginKind)
            {
                case DrawAnimationOrigin.Anchor:
                    return (anchorX, anchorY);
                case DrawAnimationOrigin.Top:
                    return (anchorX, bounds.Top);
                case DrawAnimationOrigin.FarOut:
                    (double outOriginX, double outOriginY, _) = GetOutSlideRotation(anchorX, anchorY, bounds, frameWidth, frameHeight);
                    return (outOriginX, outOriginY);
                case DrawAnimationOrigin.FarBounce:
                    // An origin far to the left makes the small hopFrz rotation in AppendLoopTags
                    // lift the drawing almost straight up.
                    return (anchorX - FarOriginDistance, anchorY);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Rotates the point by frz degrees around the origin. Example: frz 90 with origin (0,0)
        /// maps (1,0) to (0,1).
        /// </summary>
        public static (double X, double Y) MapAroundOrigin(double x, double y, double originX, double originY, double frz)
        {
            var angle = -frz * Math.PI / 180;
            var dx = x - originX;
            var dy = y - originY;
            return (originX + dx * Math.Cos(angle) + dy * Math.Sin(angle), originY - dx * Math.Sin(angle) + dy * Math.Cos(angle));
        }

        /// <summary>
        /// Tags are appended in this order: fade, in effect, loop, then out effect. Out spin starts
        /// from the rotation the loop returns, so it continues from where the loop ended.
        /// </summary>
        public string GetEffectTags(int lineMs, float baseFrz, (float Left, float Top, float Right, float Bottom) bounds, float frameWidth, float frameHeight)
        {
            (int inEnd, int outDuration) = GetDurations(lineMs);
            int outStart = lineMs - outDuration;
            var tags = new StringBuilder();

            var fadeIn = In == DrawAnimationEffect.Fade ? inEnd : 0;
            var fadeOut = Out == DrawAnimationEffect.Fade ? outDuration : 0;
            if (fadeIn > 0 || fadeOut > 0)
            {
                tags.Append(CultureInfo.InvariantCulture, $"\\fad({fadeIn},{fadeOut})");
            }

            switch (In)
            {
                case DrawAnimationEffect.Zoom:
                    tags.Append(CultureInfo.InvariantCulture, $"\\fscx0\\fscy0\\t(0,{inEnd},{N(EaseOut)},\\fscx100\\fscy100)");
                    break;
                case DrawAnimationEffect.Pop:
                    // Example: inEnd 400 gives rise 280, so the scale overshoots until 280 ms and
                    // settles by 400.
                    var rise = (int)Math.Round(inEnd * PopRiseShare);
                    tags.Append(
                        CultureInfo.InvariantCulture,
                        $"\\fscx0\\fscy0\\t(0,{rise},{N(EaseOut)},\\fscx{N(PopOvershoot * 100)}\\fscy{N(PopOvershoot * 100)})\\t({rise},{inEnd},\\fscx100\\fscy100)");
                    break;
                case DrawAnimationEffect.Spin:
                    // Starts one full turn above baseFrz and unwinds to it while growing from 0.
                    tags.Append(CultureInfo.InvariantCulture, $"\\frz{N(baseFrz + 360)}\\fscx0\\fscy0\\t(0,{inEnd},{N(EaseOut)},\\frz{N(baseFrz)}\\fscx100\\fscy100)");
                    break;
            }

            var frz = AppendLoopTags(tags, lineMs, baseFrz, bounds);

            switch (Out)
            {
                case DrawAnimationEffect.Zoom:
                    tags.Append(CultureInfo.InvariantCulture, $"\\t({outStart},{lineMs},{N(EaseIn)},\\fscx0\\fscy0)");
                    break;
                case DrawAnimationEffect.Pop:
                    // Example: outStart 2600 and outDuration 400 give popAnchor 2720.
                    var popAnchor = outStart + (int)Math.Round(outDuration * 0.3f);
                    tags.Append(
                        CultureInfo.InvariantCulture,
                        $"\\t({outStart},{popAnchor},\\fscx{N(PopOvershoot * 100)}\\fscy{N(PopOvershoot * 100)})\\t({popAnchor},{lineMs},{N(EaseIn)},\\fscx0\\fscy0)");
                    break;
                case DrawAnimationEffect.Spin:
                    tags.Append(CultureInfo.InvariantCulture, $"\\t({outStart},{lineMs},{N(EaseIn)},\\frz{N(frz - 360)}\\fscx0\\fscy0)");
                    break;
                default:
                    if (IsDoubleSlide)
                    {
                        // Rotates to baseFrz plus the far-origin angle. Around the FarOut origin
                        // this carries the drawing about the out slide's distance. Precise keeps
                        // the tiny angle from rounding away.
                        var (_, _, endFrz) = GetOutSlideRotation(0, 0, bounds, frameWidth, frameHeight);
                        var fromFrz = Precise(baseFrz + endFrz);
                        tags.Append(CultureInfo.InvariantCulture, $"\\t({outStart},{lineMs},{N(EaseIn)},\\frz{fromFrz})");
                    }

                    break;
            }

            return tags.ToString();
        }

        /// <summary>
        /// Writes one set of \t tags per cycle, with times from T. Example: start 400 and period
        /// 1100 give T(0.5)=950. Only Spin and Flip change the returned rotation; with zero cycles
        /// baseFrz comes back unchanged.
        /// </summary>
        private float AppendLoopTags(StringBuilder sb, int lineMs, float baseFrz, (float Left, float Top, float Right, float Bottom) bounds)
        {
            (int start, int end, int cycles) = GetLoopWindow(lineMs);
            if (cycles == 0)
            {
                return baseFrz;
            }

            var period = (end - start) / (double)cycles;
            int T(double cycle) => (int)Math.Round(start + cycle * period);

            var popScale = N(PopOvershoot * 100);
            // The angle that lifts the drawing by the bounce height around the FarBounce origin.
            var hopFrz = Precise(baseFrz + Math.Asin(GetBounceHeight(bounds) / FarOriginDistance) * 180 / Math.PI);

            var frz = baseFrz;
            for (var i = 0; i < cycles; i++)
            {
                switch (EffectiveLoop)
                {
                    case DrawLoopEffect.Spin:
                        frz = baseFrz - 360 * (i + 1);
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i)},{T(i + 1)},\\frz{N(frz)})");
                        break;
                    case DrawLoopEffect.Flip:
                        frz = baseFrz - 180 * (i + 1);
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i)},{T(i + FlipTurnShare)},{N(EaseOut)},\\frz{N(frz)})");
                        break;
                    case DrawLoopEffect.Pulse:
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i)},{T(i + 0.5)},\\fscx{popScale}\\fscy{popScale})\\t({T(i + 0.5)},{T(i + 1)},\\fscx100\\fscy100)");
                        break;
                    case DrawLoopEffect.Blink:
                        // Zero-length \t tags switch instantly: hidden at mid-cycle, shown again
                        // at the cycle's end.
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i + 0.5)},{T(i + 0.5)},\\fscx0\\fscy0)\\t({T(i + 1)},{T(i + 1)},\\fscx100\\fscy100)");
                        break;
                    case DrawLoopEffect.Bounce:
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i)},{T(i + 0.5)},{N(EaseOut)},\\frz{hopFrz})\\t({T(i + 0.5)},{T(i + 1)},{N(EaseIn)},\\frz{N(baseFrz)})");
                        break;
                    case DrawLoopEffect.Shake:
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i)},{T(i + 0.25)},\\frz{N(baseFrz + ShakeDegrees)})\\t({T(i + 0.25)},{T(i + 0.75)},\\frz{N(baseFrz - ShakeDegrees)})\\t({T(i + 0.75)},{T(i + 1)},\\frz{N(baseFrz)})");
                        break;
                    case DrawLoopEffect.Swing:
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i)},{T(i + 0.25)},{N(EaseOut)},\\frz{N(baseFrz + SwingDegrees)})\\t({T(i + 0.25)},{T(i + 0.5)},{N(EaseIn)},\\frz{N(baseFrz)})");
                        sb.Append(CultureInfo.InvariantCulture, $"\\t({T(i + 0.5)},{T(i + 0.75)},{N(EaseOut)},\\frz{N(baseFrz - SwingDegrees)})\\t({T(i + 0.75)},{T(i + 1)},{N(EaseIn)},\\frz{N(baseFrz)})");
                        break;
                }
            }

            return frz;
        }

        /// <summary>
        /// Prints up to seven decimals, because far-origin angles such as 0.0286 would print as 0
        /// through N.
        /// </summary>
        private static string Precise(double degrees)
        {
            return degrees.ToString("0.#######", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Enum names are written as text, and the loop part is left out when Loop is None;
        /// TryParseMarker reads this form.
        /// </summary>
        public string FormatMarker(float anchorX, float anchorY)
        {
            var marker = $"{{assadraw-anim c={N(anchorX)},{N(anchorY)} in={In},{InMs.ToString(CultureInfo.InvariantCulture)} out={Out},{OutMs.ToString(CultureInfo.InvariantCulture)}";
            var loop = Loop == DrawLoopEffect.None ? string.Empty : $" loop={Loop},{LoopMs.ToString(CultureInfo.InvariantCulture)}";
            return marker + loop + "}";
        }

        /// <summary>
        /// On failure, the outputs are a default animation and a (0,0) anchor. Unknown effect names
        /// fall back to None. A number that int.Parse or float.Parse cannot take, such as a digit
        /// run too large for int, makes the call throw.
        /// </summary>
        public static bool TryParseMarker(string text, out DrawAnimation animation, out float anchorX, out float anchorY)
        {
            animation = new DrawAnimation();
            anchorX = anchorY = 0;

            var match = MarkerRegex.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return false;
            }

            anchorX = F(match.Groups[1].Value);
            anchorY = F(match.Groups[2].Value);
            animation.In = Enum.TryParse(match.Groups[3].Value, out DrawAnimationEffect inEffect) ? inEffect : DrawAnimationEffect.None;
            animation.InMs = int.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
            animation.Out = Enum.TryParse(match.Groups[5].Value, out DrawAnimationEffect outEffect) ? outEffect : DrawAnimationEffect.None;
            animation.OutMs = int.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture);

            if (match.Groups[7].Success)
            {
                animation.Loop = Enum.TryParse(match.Groups[7].Value, out DrawLoopEffect loopEffect) ? loopEffect : DrawLoopEffect.None;
                animation.LoopMs = int.Parse(match.Groups[8].Value, CultureInfo.InvariantCulture);
            }

            return true;
        }

        /// <summary>
        /// A drawing line loses only its leading \an7 block and marker. Any other line loses its
        /// first marker with the block after it, its first \move and its first \pos.
        /// </summary>
        public static string RemoveFromLine(string text)
        {
            if (DrawingAnimationRegex.IsMatch(text))
            {
                return DrawingAnimationRegex.Replace(text, string.Empty, 1);
            }

            text = TextAnimationRegex.Replace(text, string.Empty, 1);
            text = MoveRegex.Replace(text, string.Empty, 1);
            return PosRegex.Replace(text, string.Empty, 1);
        }

        public static bool IsAnchoredDrawingLine(string text)
        {
            return DrawingAnimationRegex.IsMatch(text ?? string.Empty);
        }

        /// <summary>
        /// Compares only the six settings; the anchor from the marker is not part of this object.
        /// </summary>
        public bool Equals(DrawAnimation other)
        {
            return other != null && In == other.In && InMs == other.InMs && Out == other.Out && OutMs == other.OutMs
                && Loop == other.Loop && LoopMs == other.LoopMs;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DrawAnimation);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(In, InMs, Out, OutMs, Loop, LoopMs);
        }

        /// <summary>
        /// Values within 0.005 of zero print as "0", which avoids "-0". Others print with up to two
        /// decimals, e.g. 110.0 as "110" and 0.5 as "0.5".
        /// </summary>
        private static string N(double value)
        {
            return Math.Abs(value) < 0.005 ? "0" : value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses with the invariant culture, so '.' is always the decimal separator.
        /// </summary>
        private static float F(string value)
        {
            return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
