using Dorvorio.SubtitleEdit.Features.Video.SyncToAudio;
using Dorvorio.SubtitleEdit.Logic.Media;
using System.Collections.Generic;
using Xunit;

namespace Dorvorio.SubtitleEdit.Tests;

public class AudioSubtitleSyncTests
{
    /// <summary>Forty cues of uneven lengths and gaps over about three minutes.</summary>
    private static List<(double Start, double End)> MakeLines()
    {
        var lines = new List<(double Start, double End)>();
        var t = 3.0;
        for (var i = 0; i < 40; i++)
        {
            var duration = 1.2 + (i * 7 % 5) * 0.6;
            lines.Add((t, t + duration));
            t += duration + 0.8 + (i * 3 % 4) * 0.9;
        }

        return lines;
    }

    /// <summary>Peaks at 50 per second: loud where the cues, moved by <paramref name="shift"/>, are spoken.</summary>
    private static WavePeakData2 MakePeaks(List<(double Start, double End)> lines, double shift, int length = 200)
    {
        var peaks = new List<WavePeak2>();
        for (var i = 0; i < 50 * length; i++)
        {
            var seconds = i / 50.0;
            var speaking = lines.Exists(l => seconds >= l.Start + shift && seconds < l.End + shift);
            var level = (short)(speaking ? 8000 + i * 37 % 3000 : 40 + i * 13 % 60);
            peaks.Add(new WavePeak2(level, (short)-level));
        }

        return new WavePeakData2(50, peaks);
    }

    [Fact]
    public void FindsOffsetOfShiftedAudio()
    {
        var lines = MakeLines();
        var speech = AudioSubtitleSync.SpeechFromPeaks(MakePeaks(lines, 2.5));

        var result = AudioSubtitleSync.Find(speech, lines, new AudioSubtitleSync.Options(MaxOffsetSeconds: 20));

        Assert.Equal(2.5, result.OffsetSeconds, 2);
        Assert.False(result.IsFrameRateChanged);
        Assert.True(result.Confidence >= AudioSubtitleSync.LowConfidence);
    }

    [Fact]
    public void FindsOffsetOfShortClipWithWideSearch()
    {
        var lines = MakeLines().FindAll(l => l.End < 35);
        var speech = AudioSubtitleSync.SpeechFromPeaks(MakePeaks(lines, 5, 40));

        var result = AudioSubtitleSync.Find(speech, lines, new AudioSubtitleSync.Options(MaxOffsetSeconds: 120, TryFrameRates: false));

        Assert.Equal(5, result.OffsetSeconds, 1);
    }

    [Fact]
    public void FlatAudioHasNoSpeech()
    {
        var peaks = new List<WavePeak2>();
        for (var i = 0; i < 1000; i++)
        {
            peaks.Add(new WavePeak2(100, -100));
        }

        Assert.Null(AudioSubtitleSync.SpeechFromPeaks(new WavePeakData2(50, peaks)));
    }
}
