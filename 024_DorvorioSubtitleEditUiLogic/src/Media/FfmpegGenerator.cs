using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.UiLogic.Media;

/// <summary>
/// Builds the ffmpeg processes the editor runs.
/// </summary>
public static class FfmpegGenerator
{
    /// <summary>
    /// Whether this ffmpeg's "noise" bitstream filter has the "drop" option, which can drop the packets a
    /// negative audio shift moves before the start.
    /// </summary>
    public static bool NoiseBitstreamFilterCanDrop()
    {
        try
        {
            var startInfo = new ProcessStartInfo(FfmpegMediaInfo2.FfmpegLocation)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            foreach (var argument in new[] { "-hide_banner", "-h", "bsf=noise" })
            {
                startInfo.ArgumentList.Add(argument);
            }

            using var process = Process.Start(startInfo)!;
            var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return output.Contains("drop", StringComparison.Ordinal);
        }
        catch (System.ComponentModel.Win32Exception)
        {
            return false; // no ffmpeg
        }
    }

    /// <summary>
    /// A (not yet started) ffmpeg process copying every stream of <paramref name="inputFileName"/> to
    /// <paramref name="outputFileName"/>, the chosen audio track shifted by <paramref name="offsetSeconds"/>.
    /// </summary>
    /// <param name="streamIndexes">All streams to keep, in order; empty keeps all with the shifted track last.</param>
    /// <param name="audioStreamIndex">Stream index of the audio track to shift.</param>
    /// <param name="audioNumber">1-based number of that track among the audio tracks.</param>
    /// <param name="dropCorrespondingNoise">Drop the packets a negative shift moves before zero.</param>
    /// <param name="outputHandler">Receives ffmpeg's output lines (progress and errors).</param>
    public static Process ShiftAudioTrack(string inputFileName, string outputFileName, IReadOnlyList<int> streamIndexes, int audioStreamIndex, int audioNumber, double offsetSeconds, bool dropCorrespondingNoise, DataReceivedEventHandler outputHandler)
    {
        var arguments = new List<string> { "-hide_banner", "-y", "-i", inputFileName, "-itsoffset", offsetSeconds.ToString("0.###", CultureInfo.InvariantCulture), "-i", inputFileName };
        int shiftedOutputIndex;
        if (streamIndexes.Count > 0)
        {
            shiftedOutputIndex = -1;
            for (var i = 0; i < streamIndexes.Count; i++)
            {
                var index = streamIndexes[i];
                arguments.Add("-map");
                if (index == audioStreamIndex)
                {
                    shiftedOutputIndex = i;
                    arguments.Add("1:" + index.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    arguments.Add("0:" + index.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
        else
        {
            var audio = (audioNumber - 1).ToString(CultureInfo.InvariantCulture);
            arguments.AddRange(new[] { "-map", "0", "-map", "-0:a:" + audio, "-map", "1:a:" + audio });
            shiftedOutputIndex = -1;
        }

        arguments.AddRange(new[] { "-c", "copy" });
        if (dropCorrespondingNoise && offsetSeconds < 0)
        {
            var streamSpecifier = shiftedOutputIndex >= 0 ? shiftedOutputIndex.ToString(CultureInfo.InvariantCulture) : "a";
            arguments.Add("-bsf:" + streamSpecifier);
            arguments.Add("noise=drop=lt(pts\\,0)");
        }

        arguments.Add(outputFileName);

        var startInfo = new ProcessStartInfo(FfmpegMediaInfo2.FfmpegLocation)
        {
            UseShellExecute = false,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            CreateNoWindow = true,
        };
        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
        process.ErrorDataReceived += outputHandler;
        process.OutputDataReceived += outputHandler;
        return process;
    }
}
