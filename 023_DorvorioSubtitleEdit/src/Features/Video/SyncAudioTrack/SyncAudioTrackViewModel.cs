/*
 * Lets the user preview a time offset for one audio track of a video and then write a copy of the
 * video with that track shifted by ffmpeg. Initialize stores the file and start position. OnLoaded
 * probes the media on a background thread and hands the result to SetMediaInfo on the UI thread,
 * while the preview player opens in parallel. Nudge and ResetOffset change OffsetMs, which is
 * pushed to the player as an audio delay. SaveVideo runs ffmpeg with progress reporting, and
 * Cancel, Escape or closing the window can stop it. Partial output is deleted on failure or
 * cancel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Controls.VideoPlayer;
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Features.Shared;
using Dorvorio.SubtitleEdit.Features.Shared.PromptFileSaved;
using Dorvorio.SubtitleEdit.Features.Video.TextToSpeech;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Dorvorio.SubtitleEdit.Logic.Media;
using Dorvorio.SubtitleEdit.UiLogic.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dorvorio.SubtitleEdit.Features.Video.SyncAudioTrack;

public partial class SyncAudioTrackViewModel : ObservableObject
{
    /// <summary>
    /// SaveVideo returns early while this is null, but OnLoaded and OnClosing dereference it with
    /// the null-forgiving operator, so it must be set before those run.
    /// </summary>
    public Window? Window { get; set; }

    [ObservableProperty]
    private ObservableCollection<SyncAudioTrackItem> _audioTracks = new();

    [ObservableProperty]
    private SyncAudioTrackItem? _selectedAudioTrack;

    [ObservableProperty]
    private bool _isAudioTrackPickerVisible;

    /// <summary>
    /// Offset in milliseconds. It is divided by 1000.0 both for the player delay and for ffmpeg, so
    /// 250 becomes 0.25 seconds.
    /// </summary>
    [ObservableProperty]
    private int _offsetMs;

    [ObservableProperty]
    private bool _isPreviewNotSupported;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private double _progressValue;

    [ObservableProperty]
    private string _progressText = string.Empty;

    [ObservableProperty]
    private string _errorText = string.Empty;

    public VideoPlayerControl VideoPlayer { get; internal set; }

    /// <summary>
    /// Stays unset until a save finishes successfully.
    /// </summary>
    public string SavedFileName { get; private set; }

    private string _videoFileName = string.Empty;
    private double _startPositionSeconds;
    private readonly IFileHelper _fileHelper;
    private readonly IWindowService _windowService;

    private double _durationSeconds;
    /// <summary>
    /// Stream indexes of every non-data track, in probe order. The list is left empty when any of
    /// those tracks lacks an index.
    /// </summary>
    private List<int> _streamIndexes = new();
    /// <summary>
    /// A new source is created for each save. Cancel and OnClosing signal it to abort the running
    /// ffmpeg process.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    /// <summary>
    /// Active only while IsSaving is true, and disposed when the window closes.
    /// </summary>
    private readonly SleepInhibitorScope _sleepInhibitor = new(Se.Language.Video.SyncAudioTrackTitle);

    public SyncAudioTrackViewModel(IFileHelper fileHelper, IWindowService windowService)
    {
        _fileHelper = fileHelper;
        _windowService = windowService;

        VideoPlayer = new VideoPlayerControl(new EmptyVideoPlayer());
    }

    public void Initialize(string videoFileName, double startPositionSeconds)
    {
        _videoFileName = videoFileName;
        _startPositionSeconds = startPositionSeconds;
    }

    /// <summary>
    /// Sets the probed media info (main thread) - collects the stream indexes of all non-data tracks,
    /// fills the audio picker and selects the first audio track.
    /// </summary>
    internal void SetMediaInfo(FfmpegMediaInfo2 mediaInfo)
    {
        // A track is dropped only when it is a Data track whose type name is "Data" or "Unknown".
        // Other data-typed tracks stay in the list.
        var tracks = mediaInfo.Tracks
            .Where(t => !IsDataStream(t))
            .ToList();

        // Stream indexes are only used when every track has one
        _streamIndexes = tracks
            .Select(t => t.StreamIndex)
            .Where(i => i >= 0)
            .ToList();

        // For example, if three tracks are kept and one has index -1, two indexes remain against
        // three tracks, so the whole list is cleared.
        if (_streamIndexes.Count != tracks.Count)
        {
            _streamIndexes.Clear();
        }

        // Falls back to 0 when the probe reports no duration. The progress tracker in SaveVideo
        // receives this value.
        _durationSeconds = mediaInfo.Duration?.TotalSeconds ?? 0;

        AudioTracks.Clear();
        var audioNumber = 0;
        // AudioNumber counts only audio tracks, starting at 1. When a track has no stream index,
        // StreamIndex falls back to this audio number.
        foreach (var track in mediaInfo.Tracks.Where(t => t.TrackType == FfmpegTrackType.Audio))
        {
            audioNumber++;
            var language = string.IsNullOrEmpty(track.Language) ? string.Empty : track.Language + " - ";
            AudioTracks.Add(new SyncAudioTrackItem
            {
                StreamIndex = track.StreamIndex >= 0 ? track.StreamIndex : audioNumber,
                AudioNumber = audioNumber,
                Display = $"#{audioNumber}: {language}{track.TrackInfo}",
            });
        }

        // With a single audio track there is nothing to choose, so the picker stays hidden.
        IsAudioTrackPickerVisible = AudioTracks.Count > 1;
#pragma warning disable CA1863
        ErrorText = AudioTracks.Count == 0 ? Se.Language.Video.SyncAudioTrackNoAudio : string.Empty;
#pragma warning restore CA1863
        // Assigning this runs OnSelectedAudioTrackChanged. With no audio tracks it becomes null
        // and the handler does nothing.
        SelectedAudioTrack = AudioTracks.FirstOrDefault();
    }

    private static bool IsDataStream(FfmpegTrackInfo track)
    {
        return track.TrackType == FfmpegTrackType.Data && (track.TypeName == "Data" || track.TypeName == "Unknown");
    }

    [RelayCommand]
    private void Nudge(string milliseconds)
    {
        // The command parameter is a signed string such as "-100" or "+40". Anything that does not
        // parse leaves the offset unchanged.
        if (int.TryParse(milliseconds, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var ms))
        {
            OffsetMs += ms;
        }
    }

    [RelayCommand]
    private void ResetOffset()
    {
        OffsetMs = 0;
    }

    [RelayCommand]
    private async Task SaveVideo()
    {
        // The IsSaving check keeps a second click from starting another ffmpeg run.
        if (Window == null || SelectedAudioTrack == null || IsSaving)
        {
            return;
        }

        var extension = Path.GetExtension(_videoFileName);
        // For example, "movie.mkv" in the same folder becomes "movie_synced.mkv".
        var suggestedFileName = Path.Combine(Path.GetDirectoryName(_videoFileName) ?? string.Empty, Path.GetFileNameWithoutExtension(_videoFileName) + "_synced" + extension);
        var outputFileName = await _fileHelper.PickSaveFile(Window!, extension, suggestedFileName, Se.Language.Video.SyncAudioTrackSaveVideoDotDotDot);
        if (string.IsNullOrEmpty(outputFileName))
        {
            return;
        }

        // Full paths are compared case-insensitively, so the output cannot overwrite the input
        // that ffmpeg reads. The error message gets an empty detail.
        if (string.Equals(Path.GetFullPath(outputFileName), Path.GetFullPath(_videoFileName), StringComparison.OrdinalIgnoreCase))
        {
            await MessageBox.Show(Window!, Se.Language.General.Error, string.Format(Se.Language.General.CouldNotSaveFileXErrorY, outputFileName, string.Empty), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        VideoPlayer.VideoPlayer.Pause();

        _cancellationTokenSource = new CancellationTokenSource();
        var output = new StringBuilder();
        var progressTracker = new FfmpegProgressTracker(_durationSeconds);

        IsSaving = true;
        ProgressValue = 0;
#pragma warning disable CA1863
        ProgressText = Se.Language.Video.SyncAudioTrackSaving;
#pragma warning restore CA1863

        Process? process = null;
        int exitCode;
        try
        {
            // Because of the short-circuit, the noise-drop check runs only for a negative offset.
            // It runs on a pool thread to keep the UI responsive.
            var dropCorrespondingNoise = OffsetMs < 0 && await Task.Run(FfmpegGenerator.NoiseBitstreamFilterCanDrop);
            process = FfmpegGenerator.ShiftAudioTrack(
                _videoFileName,
                outputFileName,
                _streamIndexes,
                SelectedAudioTrack.StreamIndex,
                SelectedAudioTrack.AudioNumber,
                OffsetMs / 1000.0,
                dropCorrespondingNoise,
                (_, e) =>
                {
                    // The output builder is locked because this handler and the failure path both
                    // touch it. Progress changes are posted to the UI thread.
                    if (string.IsNullOrEmpty(e.Data))
                    {
                        return;
                    }

                    lock (output)
                    {
                        output.AppendLine(e.Data);
                    }

                    if (progressTracker.TryGetNewPercent(e.Data, out var percent))
                    {
                        Dispatcher.UIThread.Post(() => ProgressValue = percent);
                    }
                });

            // Cancelling the token throws OperationCanceledException, which the catch below
            // handles.
            await process.StartAndWaitAsync(_cancellationTokenSource.Token);
            exitCode = process.ExitCode;
        }
        catch (OperationCanceledException)
        {
            if (process != null)
            {
                // Gives ffmpeg up to two seconds to exit, off the UI thread, before its partial
                // output is deleted.
                await Task.Run(() => WaitForExitNoError(process, 2000));
            }

            TryDelete(outputFileName);
            return;
        }
        finally
        {
            // This also runs on the cancel return. Setting IsSaving to false releases the sleep
            // inhibitor.
            process?.Dispose();
            IsSaving = false;
            ProgressText = string.Empty;
        }

        // Success needs exit code 0 and an output file that exists and is not empty.
        if (exitCode != 0 || !File.Exists(outputFileName) || new FileInfo(outputFileName).Length == 0)
        {
            string errors;
            lock (output)
            {
                errors = output.ToString();
            }

            SeLogger.Error($"Sync audio track: ffmpeg failed (exit code {exitCode}){Environment.NewLine}{errors}");

            TryDelete(outputFileName);
            // Only the last six non-blank ffmpeg lines go into the dialog. The full output is in
            // the log.
            await MessageBox.Show(Window!, Se.Language.General.Error, string.Format(Se.Language.General.CouldNotSaveFileXErrorY, outputFileName, LastLines(errors, 6)), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        SavedFileName = outputFileName;
        await _windowService.ShowDialogAsync<PromptFileSavedWindow, PromptFileSavedViewModel>(Window!, vm =>
            vm.Initialize(Se.Language.General.FileSaved, string.Format(Se.Language.General.FileSavedToX, outputFileName), outputFileName, true, true));
    }

    private static string LastLines(string text, int count)
    {
        var lines = text.SplitToLines().Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
        // With ten non-blank lines and a count of six, the first four are skipped. With fewer
        // lines than the count, all are kept.
        return string.Join(Environment.NewLine, lines.Skip(Math.Max(0, lines.Count - count)));
    }

    private static void WaitForExitNoError(Process process, int milliseconds)
    {
        try
        {
            // Any exception from waiting is swallowed, because this only runs during cleanup after
            // a cancel.
            process.WaitForExit(milliseconds);
        }
        catch
        {
            // ignore
        }
    }

    /// <summary>
    /// Deleting is best effort. A locked or missing file leaves no error.
    /// </summary>
    private static void TryDelete(string fileName)
    {
        try
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
        catch
        {
            // ignore
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // During a save, Escape or Cancel stops ffmpeg and keeps the window open. Otherwise it
        // closes the window.
        if (IsSaving)
        {
            _cancellationTokenSource?.Cancel();
        }
        else
        {
            Window?.Close();
        }
    }

    internal void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            Cancel();
        }
    }

    internal void OnLoaded()
    {
        UiUtil.RestoreWindowPosition(Window!);

        // The user is told when this player cannot apply an audio delay, so the offset cannot be
        // previewed.
        IsPreviewNotSupported = !VideoPlayer.VideoPlayer.SupportsAudioDelay;

        // Probing blocks, so it runs on a pool thread. SetMediaInfo is posted back because it
        // changes bound collections.
        Task.Run(() =>
        {
            var mediaInfo = FfmpegMediaInfo2.Parse(_videoFileName);
            Dispatcher.UIThread.Post(() => SetMediaInfo(mediaInfo));
        });

        // The probe and the player opening finish in no fixed order. Reapplying the selection
        // after the wait covers the case where SetMediaInfo ran before the player was ready.
        Dispatcher.UIThread.Post(async () =>
        {
            try
            {
#pragma warning disable CS0612
                await VideoPlayer.Open(_videoFileName, _startPositionSeconds);
#pragma warning restore CS0612

                await VideoPlayer.WaitForPlayersReadyAsync(2500);

                // The window may have closed during the wait, which disposes the player.
                if (VideoPlayer.IsDisposed)
                {
                    return;
                }

                // The player is ready now - apply the selected audio track and preview offset
                OnSelectedAudioTrackChanged(SelectedAudioTrack);
            }
            catch (Exception exception)
            {
                Se.LogError(exception, "Sync audio track: unable to open " + _videoFileName);
            }
        });
    }

    internal void OnClosing()
    {
        // A running save is cancelled first, so ffmpeg stops before the player and window state
        // are torn down.
        _cancellationTokenSource?.Cancel();
        _sleepInhibitor.Dispose();

        VideoPlayer.VideoPlayer.CloseFile();
        UiUtil.SaveWindowPosition(Window!);

        VideoPlayer.CloseAndDisposePlayer();
    }

    partial void OnSelectedAudioTrackChanged(SyncAudioTrackItem? value)
    {
        if (value == null)
        {
            return;
        }

        // Audio track and delay are changed without reopening the video, so OffsetMs is kept
        var player = VideoPlayer.VideoPlayer;
        // The player's tracks are matched by ffmpeg stream index. If none matches, the one-based
        // audio number is used as the track id.
        var mpvTrack = player.GetAudioTracks().FirstOrDefault(t => t.FfIndex == value.StreamIndex);
        player.SetAudioTrack(mpvTrack?.Id ?? value.AudioNumber);
        player.SetAudioDelay(OffsetMs / 1000.0);
    }

    partial void OnOffsetMsChanged(int value)
    {
        // Every nudge or reset updates the preview right away, converted from milliseconds to
        // seconds.
        VideoPlayer.VideoPlayer.SetAudioDelay(value / 1000.0);
    }

    partial void OnIsSavingChanged(bool value)
    {
        // Keeps the system awake for exactly as long as a save is running.
        _sleepInhibitor.SetActive(value);
    }
}
