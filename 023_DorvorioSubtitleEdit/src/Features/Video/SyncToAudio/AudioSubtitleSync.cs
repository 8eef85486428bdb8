using Dorvorio.SubtitleEdit.Logic.Media;
using Dorvorio.SubtitleEdit.UiLogic.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dorvorio.SubtitleEdit.Features.Video.SyncToAudio;

/// <summary>
/// Matches subtitle timings to the dialog actually heard in the audio: a speech-presence signal, derived
/// from the waveform peak data, is cross-correlated - via FFT - against a signal predicted from the
/// subtitle timeline, for the unchanged timebase and, optionally, for every ratio between two
/// <see cref="StandardFrameRates"/>.
/// </summary>
public static class AudioSubtitleSync
{
    /// <summary>Correlation bins per second.</summary>
    public const int Rate = 100;

    /// <summary>The prominence below which the estimate should be flagged as low confidence.</summary>
    public const double LowConfidence = 0.25;

    /// <summary>Prominence it takes to trust an estimate at all.</summary>
    private const double ProminenceNone = 4;

    /// <summary>Prominence at which we consider the estimate as clear cut.</summary>
    private const double ProminenceFull = 16;

    /// <summary>A candidate's prominence must beat this factor times the identity's to displace it.</summary>
    private const double FrameRateMargin = 1.25;

    /// <summary>Upper bound, in bins, of the moving-average window subtracted from the correlation.</summary>
    private const int BaselineFrames = 2000;

    public sealed record Options(double MaxOffsetSeconds = 120, bool TryFrameRates = true, double VideoFrameRate = 0);

    /// <param name="OffsetSeconds">Shift cue times by this much. Negative: subtitles appear too late.</param>
    /// <param name="Ratio">Timebase ratio applied to cue times around t=0 (before the offset); 1 = unchanged.</param>
    /// <param name="FromFrameRate">The subtitles' effective frame rate, FromFrameRate / ToFrameRate = Ratio.</param>
    /// <param name="ToFrameRate">The proposed frame rate.</param>
    /// <param name="Confidence">The correlation prominence as 0..1; under <see cref="LowConfidence"/> the estimate should not
    /// be trusted.</param>
    public sealed record Result(double OffsetSeconds, double Ratio, double FromFrameRate, double ToFrameRate, double Confidence)
    {
        /// <summary>
        /// Ratios are computed from divisions, so equality to 1 uses a tolerance.
        /// </summary>
        public bool IsFrameRateChanged => Math.Abs(Ratio - 1) > 1e-9;
    }

    internal sealed record Candidate(double Ratio, double FromFrameRate, double ToFrameRate, int Lag, double Prominence, double Agreement);

    /// <summary>Frame rates subtitle files are commonly authored at, and that stretches of them derive from.</summary>
    public static readonly double[] StandardFrameRates = [23.976, 24, 25, 29.97, 30];

    /// <param name="peaks">The waveform peaks; their absolute values serve as loudness.</param>
    /// <returns>
    /// The speech-presence signal: +1 inside speech segments, -1 elsewhere, one value per 10 ms;
    /// null when the loudness is too flat to tell speech apart.
    /// </returns>
    public static double[]? SpeechFromPeaks(WavePeakData2 peaks)
    {
        var span = peaks.AsSpan();
        var loudness = new int[span.Length];
        for (var i = 0; i < span.Length; i++)
        {
            loudness[i] = span[i].Abs;
        }

        // The peaks' sample rate is used as the loudness rate, since there is one loudness value
        // per peak.
        return SpeechFromLoudness(loudness, peaks.SampleRate);
    }

    /// <summary>
    /// The speech detector itself (see <see cref="SpeechFromPeaks"/>, which adapts it to <see cref="WavePeakData2"/>):
    /// hysteresis between a speech floor and a ceiling derived from the loudness distribution (p10/p97), plus filling
    /// of silence gaps under 200 ms and removal of speech blips under 80 ms.
    /// </summary>
    public static double[]? SpeechFromLoudness(IReadOnlyList<int> loudness, int loudnessRate)
    {
        // Speech switches on at 55% and off at 40% of the way from the floor to the ceiling.
        return SpeechFromLoudness(loudness, loudnessRate, 0.55, 0.4);
    }

    internal static double[]? SpeechFromLoudness(IReadOnlyList<int> loudness, int loudnessRate, double onFraction, double offFraction)
    {
        if (loudness.Count == 0 || loudnessRate <= 0)
        {
            return null;
        }

        // Despite the name, this counts 10 ms bins. For example, 1000 loudness values at 50 per
        // second give ceil(1000 * 100 / 50) = 2000 bins.
        var seconds = (int)Math.Ceiling(loudness.Count * (double)Rate / loudnessRate);
        var bins = new double[seconds];
        for (var s = 0; s < seconds; s++)
        {
            // When loudnessRate is below Rate, neighbouring bins read the same loudness value.
            // When it is above, each bin takes the maximum over its slice, so short peaks survive.
            var begin = (int)((long)s * loudnessRate / Rate);
            var end = Math.Min(loudness.Count, (int)Math.Ceiling((s + 1) * (double)loudnessRate / Rate));
            var max = 0;
            for (var i = begin; i < end; i++)
            {
                if (loudness[i] > max)
                {
                    max = loudness[i];
                }
            }

            // The log compresses the dynamic range so that thresholds are relative, and silence
            // (max 0) maps to exactly 0.
            bins[s] = Math.Log(1 + max);
        }

        // Smooth over +/-20 ms: a soft unvoiced onset (sh-, f-, s-) can look like silence in a single 10 ms bin,
        // so short dips mustn't split the mask.
        var smoothed = new double[seconds];
        for (var i = 0; i < seconds; i++)
        {
            double sum = 0;
            var n = 0;
            // Bins at the edges average over fewer neighbours, so n ranges from 3 to 5.
            for (var j = Math.Max(0, i - 2); j <= Math.Min(seconds - 1, i + 2); j++)
            {
                sum += bins[j];
                n++;
            }

            smoothed[i] = sum / n;
        }

        var sorted = (double[])smoothed.Clone();
        Array.Sort(sorted);
        // These are percentile picks on the sorted copy. With 1001 bins, the floor is sorted[100]
        // and the ceiling is sorted[970]. The top 3% are ignored, so rare loud bursts don't set
        // the scale.
        var floor = sorted[(int)(0.10 * (sorted.Length - 1))];
        var ceiling = sorted[(int)(0.97 * (sorted.Length - 1))];
        // The 0.5 is in log units, roughly a factor of e^0.5 in peak amplitude between the floor
        // and the ceiling.
        if (ceiling - floor < 0.5) // too flat to separate dialog from background noise
        {
            return null;
        }

        var high = floor + onFraction * (ceiling - floor);
        var low = floor + offFraction * (ceiling - floor);
        var mask = new bool[seconds];
        var on = false;
        for (var i = 0; i < seconds; i++)
        {
            // This is hysteresis. Speech starts only above high and ends only below low, so
            // loudness hovering near one threshold doesn't flicker the mask.
            on = on ? smoothed[i] >= low : smoothed[i] >= high;
            mask[i] = on;
        }

        // Gaps are filled before blips are removed. Reversed, two short blips split by a short gap
        // would be erased instead of merged.
        FillRuns(mask, false, 20); // silence gaps under 200 ms
        FillRuns(mask, true, 8); // speech blips under 80 ms

        var signal = new double[seconds];
        for (var i = 0; i < seconds; i++)
        {
            signal[i] = mask[i] ? 1 : -1;
        }

        return signal;
    }

    private static void FillRuns(bool[] signal, bool value, int maxLength)
    {
        var start = -1;
        for (var i = 0; i <= signal.Length; i++)
        {
            var matching = i < signal.Length && signal[i] == value;
            if (matching && start < 0)
            {
                start = i;
            }
            else if (!matching && start >= 0)
            {
                // Runs touching either end of the signal are never flipped, because their true
                // length beyond the edge is unknown.
                if (i - start < maxLength && start > 0 && i < signal.Length)
                {
                    for (var j = start; j < i; j++)
                    {
                        signal[j] = !value;
                    }
                }

                start = -1;
            }
        }
    }

    /// <returns>
    /// The predicted speech presence of a timeline: +1 inside a cue, -1 elsewhere (as a square wave, since
    /// the amplitude of real speech within a cue is not predictable from the file).
    /// The signal is stretched or compressed around zero by <paramref name="ratio"/>, e.g. to test another frame rate.
    /// </returns>
    public static double[] SignalFromLines(IReadOnlyList<(double Start, double End)> lines, double ratio = 1, int minLength = 0)
    {
        var endSeconds = lines.Count == 0 ? 0 : lines.Max(l => l.End) * ratio;
        // The +1 keeps the bin holding the last cue's end inside the array. minLength only ever
        // lengthens the result.
        var length = Math.Max(minLength, (int)Math.Ceiling(endSeconds * Rate) + 1);
        var result = new double[length];
        Array.Fill(result, -1);
        foreach (var line in lines)
        {
            // Rounding can produce indices outside the array, so both ends are clamped. A cue with
            // End <= Start marks nothing.
            var begin = Math.Max(0, (int)Math.Round(line.Start * ratio * Rate));
            var end = Math.Min(length, (int)Math.Round(line.End * ratio * Rate));
            for (var i = begin; i < end; i++)
            {
                result[i] = 1;
            }
        }

        return result;
    }

    public static Result? Find(double[] reference, IReadOnlyList<(double Start, double End)> lines, Options options, IProgress<double>? progress = null, CancellationToken cancellationToken = default)
    {
        var candidates = Evaluate(reference, lines, options, progress, cancellationToken);
        if (candidates.Count == 0)
        {
            return null;
        }

        // Evaluate always puts the unchanged timebase first, and this relies on that order.
        var identity = candidates[0];
        var best = candidates.OrderByDescending(c => c.Prominence).First();
        // With the 1.25 margin, an identity at prominence 8 keeps its place unless another ratio
        // reaches at least 10.
        if (best != identity && best.Prominence < identity.Prominence * FrameRateMargin)
        {
            best = identity; // a better-scoring ratio must clearly prove itself before we change the frame rate
        }

        // Prominence is mapped linearly, 4 to 0 and 16 to 1. For example, a prominence of 10 gives
        // (10 - 4) / 12 = 0.5.
        var confidence = Math.Clamp((best.Prominence - ProminenceNone) / (ProminenceFull - ProminenceNone), 0d, 1d);
        // Lag counts bins, so 250 becomes an offset of 2.5 s.
        return new Result(best.Lag / (double)Rate, best.Ratio, best.FromFrameRate, best.ToFrameRate, confidence);
    }

    /// <returns>All candidates, the unchanged timebase first; empty when the reference is empty or no line
    /// has a positive duration.</returns>
    internal static List<Candidate> Evaluate(double[] reference, IReadOnlyList<(double Start, double End)> lines, Options options, IProgress<double>? progress = null, CancellationToken cancellationToken = default)
    {
        var candidates = new List<Candidate>();
        if (reference.Length == 0 || lines.Count == 0 || lines.All(l => l.End <= l.Start))
        {
            return candidates;
        }

        // Entry 0 is the identity, with frame rates 0 and 0 unless the video frame rate replaces
        // them below.
        var ratios = new List<(double Ratio, double FromFrameRate, double ToFrameRate)> { (1, 0, 0) };
        if (options.TryFrameRates)
        {
            foreach (var fromRate in StandardFrameRates)
            {
                foreach (var toRate in StandardFrameRates)
                {
                    var ratio = fromRate / toRate;
                    // Different pairs can give ratios within 1e-4 of each other, for example 24 /
                    // 23.976 and 30 / 29.97. Only the first such pair is kept.
                    if (Math.Abs(ratio - 1) < 1e-6 || ratios.Any(c => Math.Abs(c.Ratio - ratio) < 1e-4))
                    {
                        continue;
                    }

                    ratios.Add((ratio, fromRate, toRate));
                }
            }

            if (options.VideoFrameRate > 0)
            {
                // For each ratio, take the frame-rate pairing whose target rate is closest to the video's.
                for (var i = 0; i < ratios.Count; i++)
                {
                    var ratio = ratios[i].Ratio;
                    var closest = ratios[i];
                    foreach (var fromRate in StandardFrameRates)
                    {
                        foreach (var toRate in StandardFrameRates)
                        {
                            // The strict < keeps the first matching pair on ties. For ratio 1, any
                            // equal pair matches, so the identity takes the standard rate nearest
                            // the video's as both its from and its to rate.
                            if (Math.Abs(fromRate / toRate - ratio) < 1e-4 && Math.Abs(toRate - options.VideoFrameRate) < Math.Abs(closest.ToFrameRate - options.VideoFrameRate))
                            {
                                closest = (ratio, fromRate, toRate);
                            }
                        }
                    }

                    ratios[i] = closest;
                }
            }
        }

        var maxLag = (int)Math.Max(1, Math.Round(options.MaxOffsetSeconds * Rate));
        // The largest ratio gives the longest predicted signal, so one buffer size fits every
        // candidate.
        var neededLength = (int)Math.Ceiling(lines.Max(l => l.End) * ratios.Max(c => c.Ratio) * Rate) + 1;
        // Padding to at least the sum of both lengths keeps the circular correlation from wrapping
        // real overlap onto other lags. The searched lags and their baseline span must fit as well,
        // so positive and negative lags never read the same bins.
        var length = NextPowerOfTwo(Math.Max(reference.Length + neededLength, Math.Max(reference.Length, neededLength) + maxLag + BaselineFrames));
        var fft = new RealFFT(length);

        var referenceTransform = new double[length];
        Array.Copy(reference, referenceTransform, reference.Length); // rest already 0
        fft.ComputeForward(referenceTransform);

        var signalTransform = new double[length];
        var product = new double[length];
        for (var k = 0; k < ratios.Count; k++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            progress?.Report((double)k / ratios.Count);

            var (ratio, fromRate, toRate) = ratios[k];
            var signal = SignalFromLines(lines, ratio);
            // The buffer is reused across ratios, and a shorter signal would otherwise leave the
            // previous transform in its tail.
            Array.Clear(signalTransform);
            Array.Copy(signal, signalTransform, signal.Length); // rest already 0
            fft.ComputeForward(signalTransform);

            // The transforms work in place, so the reference transform is copied rather than
            // consumed.
            Array.Copy(referenceTransform, product, length);
            MultiplyByConjugate(product, signalTransform);
            fft.ComputeReverse(product);

            // Positive lag k means audio at n + k matches the subtitle signal at n, so cue times
            // should move later by k / Rate seconds.
            var (lag, prominence) = Prominence(product, maxLag);
            candidates.Add(new Candidate(ratio, fromRate, toRate, lag, prominence, Agreement(reference, signal, lag)));
        }

        progress?.Report(1);
        return candidates;
    }

    /// <summary>
    /// Subtracts a moving average (over at most <see cref="BaselineFrames"/> bins) from the correlation, finds
    /// the highest value within +/- <paramref name="maxLag"/>, and returns its lag together with its height above
    /// the mean of the lags further away, as a multiple of their standard deviation.
    /// </summary>
    private static (int Lag, double Prominence) Prominence(double[] correlation, int maxLag)
    {
        var length = correlation.Length;
        var windowLength = 2 * maxLag + 1;
        // As an example, a 120 s maximum gives maxLag 12000 and a window of 24001. That gives
        // min(2000, 6000) / 2 = 1000, so the baseline averages 2001 bins. The Max(1, ...) keeps a
        // radius for tiny windows.
        var baselineRadius = Math.Max(1, Math.Min(BaselineFrames, windowLength / 4) / 2);
        // The prefix sums extend baselineRadius past both ends of the window, so every subtracted
        // value has a full averaging span.
        var frameCount = windowLength + (2 * baselineRadius);

        var prefix = new double[frameCount + 1];
        for (var j = 0; j < frameCount; j++)
        {
            var lag = j - baselineRadius - maxLag;
            var index = lag >= 0 ? lag : length + lag; // negative lags wrap around the circular correlation
            // Prefix sums make each moving average O(1): the sum over [i, i + 2r] is prefix[i + 2r
            // + 1] - prefix[i].
            prefix[j + 1] = prefix[j] + (index >= 0 && index < length ? correlation[index] : 0);
        }

        var subtracted = new double[windowLength];
        for (var i = 0; i < windowLength; i++)
        {
            var lag = i - maxLag;
            var index = lag >= 0 ? lag : length + lag;
            var value = index >= 0 && index < length ? correlation[index] : 0;
            subtracted[i] = value - ((prefix[i + (2 * baselineRadius) + 1] - prefix[i]) / ((2 * baselineRadius) + 1));
        }

        var peak = 0;
        // The first maximum wins on ties, which favours the most negative lag.
        for (var i = 1; i < windowLength; i++)
        {
            if (subtracted[i] > subtracted[peak])
            {
                peak = i;
            }
        }

        // As an example, with maxLag 12000 the radius is min(300, 3000) = 300 bins. Small windows
        // scale it down to a quarter of maxLag.
        var exclusionRadius = Math.Min(300, maxLag / 4); // ~3 s around the peak is left out of the statistics
        long count = 0;
        double sum = 0, sumSquared = 0;
        for (var i = 0; i < windowLength; i++)
        {
            if (Math.Abs(i - peak) <= exclusionRadius)
            {
                continue;
            }

            count++;
            sum += subtracted[i];
            sumSquared += subtracted[i] * subtracted[i];
        }

        var maxLagIndex = peak - maxLag;
        // With fewer than two values outside the excluded zone there is no spread to measure, so
        // prominence is reported as 0.
        if (count < 2)
        {
            return (maxLagIndex, 0);
        }

        var mean = sum / count;
        // Max(0, ...) absorbs a slightly negative variance caused by rounding.
        var deviation = Math.Sqrt(Math.Max(0, (sumSquared / count) - (mean * mean)));
        // A flat surrounding gives zero deviation, and it is reported as prominence 0 rather than
        // infinity.
        return (maxLagIndex, deviation < 1e-9 ? 0 : (subtracted[peak] - mean) / deviation);
    }

    /// <summary>
    /// Fraction of <paramref name="subtitle"/>'s measurable positions that agree with <paramref name="reference"/>
    /// slid by <paramref name="lag"/>, corrected for agreement expected by chance (0 = incidental, 1 = flawless).
    /// Whether the alignment holds across the whole file distinguishes a genuinely shifted subtitle track from
    /// one that happens to correlate somewhere (e.g. in a distinctive passage).
    /// </summary>
    internal static double Agreement(double[] reference, double[] subtitle, int lag)
    {
        long agreed = 0, measured = 0, a = 0, b = 0;
        var begin = Math.Max(0, -lag);
        // Only positions where both signals exist are compared. The range can be empty when the
        // lag exceeds the overlap.
        var end = Math.Min(subtitle.Length, reference.Length - lag);
        for (var i = begin; i < end; i++)
        {
            var r = reference[i + lag] > 0;
            var s = subtitle[i] > 0;
            measured++;
            if (r == s)
            {
                agreed++;
            }

            if (r)
            {
                a++;
            }

            if (s)
            {
                b++;
            }
        }

        if (measured == 0)
        {
            return 0;
        }

        var pa = (double)a / measured;
        var pb = (double)b / measured;
        // This is the chance agreement for two independent binary signals with these on-rates, as
        // in Cohen's kappa. For example, pa = 0.5 and pb = 0.4 give 0.5.
        var expected = (pa * pb) + ((1 - pa) * (1 - pb));
        var observed = (double)agreed / measured;
        // When both signals are almost entirely one value, chance already explains all agreement,
        // and the division would blow up.
        return expected >= 0.999999999 ? 0 : Math.Max(0, (observed - expected) / (1 - expected));
    }

    /// <summary>
    /// Element-wise <c>a *= conj(b)</c>, for real-to-complex FFT output packed as
    /// <c>[re(0), re(N/2), re(1), im(1), re(2), im(2), ...]</c>. The inverse transform of this at position k
    /// is the circular cross-correlation <c>sum(a[n+k] * b[n])</c> (a linear correlation as long as the input
    /// is zero-padded).
    /// </summary>
    private static void MultiplyByConjugate(double[] a, double[] b)
    {
        // In this packing, the DC and Nyquist terms are purely real, so conjugation leaves them as
        // plain products.
        a[0] *= b[0];
        a[1] *= b[1];
        for (var i = 2; i < a.Length; i += 2)
        {
            var re = (a[i] * b[i]) + (a[i + 1] * b[i + 1]);
            var im = (a[i + 1] * b[i]) - (a[i] * b[i + 1]); // conj(b) flips the imaginary part's sign
            a[i] = re;
            a[i + 1] = im;
        }
    }

    private static int NextPowerOfTwo(int value)
    {
        // The result is never below 2, which keeps the packed DC/Nyquist pair present even for
        // tiny inputs.
        var result = 2;
        while (result < value)
        {
            result <<= 1;
        }

        return result;
    }
}
