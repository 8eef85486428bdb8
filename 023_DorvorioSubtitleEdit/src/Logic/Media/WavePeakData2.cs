using System;
using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.Media;

/// <summary>
/// The highest and lowest sample of one slice of audio.
/// </summary>
public readonly struct WavePeak2
{
    public short Max { get; }
    public short Min { get; }

    public WavePeak2(short max, short min)
    {
        Max = max;
        Min = min;
    }

    /// <summary>The larger magnitude of the two.</summary>
    public int Abs => Math.Max(Math.Abs((int)Max), Math.Abs((int)Min));
}

/// <summary>
/// Waveform peaks of an audio track, <see cref="SampleRate"/> peaks per second.
/// </summary>
public class WavePeakData2
{
    private readonly WavePeak2[] _peaks;

    public int SampleRate { get; }

    public WavePeakData2(int sampleRate, IEnumerable<WavePeak2> peaks)
    {
        SampleRate = sampleRate;
        _peaks = new List<WavePeak2>(peaks).ToArray();
    }

    public ReadOnlySpan<WavePeak2> AsSpan() => _peaks;
}
