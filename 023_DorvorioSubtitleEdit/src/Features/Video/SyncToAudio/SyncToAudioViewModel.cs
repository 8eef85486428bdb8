/*
 * Dialog view model that estimates how far the current subtitle lines are shifted, and optionally
 * stretched, relative to a reference signal. The reference is either speech derived from the
 * video's waveform peaks or the timings of another subtitle file. Initialize supplies the lines
 * and waveform, and OnLoaded starts analysis automatically only in audio mode. Analyze runs
 * AudioSubtitleSync.Find on a background task with progress and cancellation, and ShowResult turns
 * the result into display text. Ok saves the settings and sets OkPressed; the caller can then pass
 * Result to the static Apply to retime a subtitle collection.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Features.Main;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Dorvorio.SubtitleEdit.Logic.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorvorio.SubtitleEdit.Features.Video.SyncToAudio;

public partial class SyncToAudioViewModel : ObservableObject
{
    private readonly IFileHelper _fileHelper;
    /// <summary>
    /// Activated and released through OnIsAnalyzingChanged, and disposed in OnClosing, so the
    /// system stays awake only while an analysis runs.
    /// </summary>
    private readonly SleepInhibitorScope _sleepInhibitor = new(Se.Language.Video.SyncToAudioTitle);
    private WavePeakData2 _wavePeaks;
    private double[] _speechSignal;
    /// <summary>
    /// A separate flag is needed because a null signal (no waveform) is a valid cached outcome and
    /// must not be recomputed on every run.
    /// </summary>
    private bool _speechSignalComputed;
    private double _videoFrameRate;
    private string _lastOpenedFilePath;
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Start and end times in seconds of the lines being synced; Initialize keeps only lines with
    /// positive duration.
    /// </summary>
    private List<(double Start, double End)> _lines = [];

    public Window Window { get; set; }

    public bool OkPressed { get; private set; }

    public AudioSubtitleSync.Result Result { get; private set; }

    [ObservableProperty]
    private bool _useAudioReference = true;

    [ObservableProperty]
    private bool _useSubtitleReference;

    [ObservableProperty]
    private bool _isAudioReferenceAvailable;

    [ObservableProperty]
    private string _referenceSubtitleFileName = string.Empty;

    [ObservableProperty]
    private string _referenceSubtitleDisplayName = string.Empty;

    [ObservableProperty]
    private int _maxOffsetSeconds;

    [ObservableProperty]
    private bool _tryFrameRates;

    [ObservableProperty]
    private bool _isAnalyzing;

    [ObservableProperty]
    private double _progressValue;

    [ObservableProperty]
    private string _progressText = string.Empty;

    [ObservableProperty]
    private bool _hasResult;

    [ObservableProperty]
    private string _resultOffsetText = string.Empty;

    [ObservableProperty]
    private string _resultFrameRateText = string.Empty;

    [ObservableProperty]
    private string _resultConfidenceText = string.Empty;

    [ObservableProperty]
    private bool _isLowConfidence;

    [ObservableProperty]
    private string _errorText = string.Empty;

    public SyncToAudioViewModel(IFileHelper fileHelper)
    {
        _fileHelper = fileHelper;

        ReferenceSubtitleDisplayName = Se.Language.Video.SyncToAudioNoReferenceSubtitle;
        // A stored value of 0 becomes 1, and anything above 36000 seconds (ten hours) is capped.
        MaxOffsetSeconds = Math.Clamp(Se.Settings.Synchronization.SyncToAudioMaxOffsetSeconds, 1, 36000);
        TryFrameRates = Se.Settings.Synchronization.SyncToAudioTryFrameRates;
    }

    public void Initialize(IEnumerable<SubtitleLineViewModel> lines, WavePeakData2 wavePeaks, double videoFrameRate, string lastOpenedFilePath)
    {
        _lines = lines.Where(l => l.EndTime > l.StartTime)
            .Select(l => (l.StartTime.TotalSeconds, l.EndTime.TotalSeconds))
            .ToList();
        _wavePeaks = wavePeaks;
        _videoFrameRate = videoFrameRate;
        _lastOpenedFilePath = lastOpenedFilePath;

        // Without waveform peaks, the dialog falls back to subtitle-reference mode and shows a
        // hint, so OnLoaded will not start an analysis.
        IsAudioReferenceAvailable = wavePeaks != null;
        if (!IsAudioReferenceAvailable)
        {
            UseAudioReference = false;
            UseSubtitleReference = true;
            ErrorText = Se.Language.Video.SyncToAudioNoWaveform;
        }
    }

    public void OnLoaded()
    {
        // Subtitle mode waits for a reference file to be picked, so only audio mode analyzes on
        // open; the returned task is not awaited here.
        if (UseAudioReference && IsAudioReferenceAvailable)
        {
            Analyze();
        }
    }

    public void OnClosing()
    {
        // Stops a running analysis so its result is discarded once the dialog closes.
        _cancellationTokenSource?.Cancel();
        _sleepInhibitor.Dispose();
    }

    [RelayCommand]
    private async Task BrowseReferenceSubtitle()
    {
        if (Window == null)
        {
            return;
        }

        var fileName = await _fileHelper.PickOpenSubtitleFile(
            Window,
            Se.Language.General.OpenSubtitleFileTitle,
            false,
            _lastOpenedFilePath,
            false);
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }

        ReferenceSubtitleFileName = fileName;
        ReferenceSubtitleDisplayName = Path.GetFileName(fileName);
        // Setting UseSubtitleReference clears any earlier result through its change handler before
        // the new analysis starts.
        UseSubtitleReference = true;
        UseAudioReference = false;
        await Analyze();
    }

    [RelayCommand]
    private async Task Analyze()
    {
        // Only one analysis runs at a time, so repeated clicks or a browse during analysis are
        // ignored.
        if (IsAnalyzing)
        {
            return;
        }

        ErrorText = string.Empty;
        HasResult = false;
        Result = null;

        if (_lines.Count == 0)
        {
            ErrorText = Se.Language.Video.SyncToAudioNoLines;
            return;
        }

        // Options, mode and file name are read on the UI thread before Task.Run, so the background
        // work uses this snapshot even if the user changes the controls meanwhile.
        var options = new AudioSubtitleSync.Options(MaxOffsetSeconds, TryFrameRates, _videoFrameRate);
        var useAudio = UseAudioReference;
        var referenceFileName = ReferenceSubtitleFileName;
        if (!useAudio && string.IsNullOrEmpty(referenceFileName))
        {
            ErrorText = Se.Language.Video.SyncToAudioPickReferenceSubtitle;
            return;
        }

        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _cancellationTokenSource.Token;

        IsAnalyzing = true;
        ProgressValue = 0;
        ProgressText = Se.Language.Video.SyncToAudioAnalyzing;
        // Progress is created on the UI thread, so reports are posted back there; a reported
        // fraction such as 0.25 becomes 25.
        var progress = new Progress<double>(p => ProgressValue = p * 100);
        try
        {
            // A local copy of the field reference keeps the closure on the list that existed when
            // the run started.
            var lines = _lines;
            var result = await Task.Run(() =>
            {
                var signal = useAudio ? GetSpeechSignal() : GetSubtitleSignal(referenceFileName);
                return signal == null ? null : AudioSubtitleSync.Find(signal, lines, options, progress, cancellationToken);
            }, cancellationToken);

            // A cancelled run shows neither a result nor an error.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Null means either no reference signal could be built or Find found no match; the
            // message depends on the chosen mode.
            if (result == null)
            {
                ErrorText = useAudio
                    ? Se.Language.Video.SyncToAudioNoSpeechFound
                    : Se.Language.Video.SyncToAudioReferenceSubtitleEmpty;
                return;
            }

            ShowResult(result);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception exception)
        {
            Se.LogError(exception, "Sync subtitle to audio failed");
            ErrorText = exception.Message;
        }
        finally
        {
            // A cancelled run leaves IsAnalyzing alone only when a newer token source has replaced
            // its own, so a newer run keeps ownership of the flag.
            if (!cancellationToken.IsCancellationRequested || _cancellationTokenSource?.Token == cancellationToken)
            {
                IsAnalyzing = false;
            }
        }
    }

    private double[] GetSpeechSignal()
    {
        if (!_speechSignalComputed)
        {
            // Computed at most once per dialog, on the background thread, and reused on later
            // audio-mode runs.
            _speechSignal = _wavePeaks == null ? null : AudioSubtitleSync.SpeechFromPeaks(_wavePeaks);
            _speechSignalComputed = true;
        }

        return _speechSignal;
    }

    private static double[] GetSubtitleSignal(string fileName)
    {
        // The reference file gets the same positive-duration filter as the current lines; an empty
        // result returns null, which Analyze reports as an empty reference subtitle.
        var lines = Subtitle.Parse(fileName).Paragraphs
            .Where(p => p.EndTime.TotalSeconds > p.StartTime.TotalSeconds)
            .Select(p => (p.StartTime.TotalSeconds, p.EndTime.TotalSeconds))
            .ToList();
        return lines.Count == 0 ? null : AudioSubtitleSync.SignalFromLines(lines, 1, 0);
    }

    private void ShowResult(AudioSubtitleSync.Result result)
    {
        Result = result;
        ResultOffsetText = string.Format(CultureInfo.CurrentCulture, Se.Language.Video.SyncToAudioResultOffsetX, FormatOffset(result.OffsetSeconds));
        ResultFrameRateText = result.IsFrameRateChanged
            ? string.Format(CultureInfo.CurrentCulture, Se.Language.Video.SyncToAudioResultFrameRateXToY, FormatFrameRate(result.FromFrameRate), FormatFrameRate(result.ToFrameRate))
            : Se.Language.Video.SyncToAudioResultFrameRateUnchanged;
        // Confidence is shown as a rounded percentage, e.g. 0.874 becomes 87.
        ResultConfidenceText = string.Format(CultureInfo.CurrentCulture, Se.Language.Video.SyncToAudioResultConfidenceX, Math.Round(result.Confidence * 100).ToString(CultureInfo.CurrentCulture));
        IsLowConfidence = result.Confidence < AudioSubtitleSync.LowConfidence;
        HasResult = true;
    }

    internal static string FormatOffset(double seconds)
    {
        // Zero is shown with "+". For example, -1.5 becomes "-1.50" followed by the lowercased
        // localized word for seconds, with the culture's decimal separator.
        var sign = seconds < 0 ? "-" : "+";
        return sign + Math.Abs(seconds).ToString("0.00", CultureInfo.CurrentCulture) + " " + Se.Language.General.Seconds.ToLowerInvariant();
    }

    private static string FormatFrameRate(double frameRate)
    {
        // Invariant culture with at most three decimals: 23.976 stays "23.976" and 25.0 becomes
        // "25".
        return frameRate.ToString("0.###", CultureInfo.InvariantCulture);
    }

    internal static string Describe(AudioSubtitleSync.Result result)
    {
        // Compact one-line summary, e.g. "+2.00 seconds, 25 → 23.976", or only the offset when the
        // frame rate is unchanged.
        var s = FormatOffset(result.OffsetSeconds);
        if (result.IsFrameRateChanged)
        {
            s += ", " + FormatFrameRate(result.FromFrameRate) + " → " + FormatFrameRate(result.ToFrameRate);
        }

        return s;
    }

    internal static void Apply(ObservableCollection<SubtitleLineViewModel> subtitles, AudioSubtitleSync.Result result)
    {
        // Each start is scaled by Ratio and then shifted by the offset, and each duration is
        // scaled separately. For example, with Ratio 1.042 and offset 2.5 s, a line at 10000–12000
        // ms gets start 10420 + 2500 = 12920 and duration 2084, so it ends at 15004. Unlike
        // Initialize, this touches every line, including zero-length ones.
        var offsetMs = result.OffsetSeconds * 1000;
        foreach (var line in subtitles)
        {
            var start = line.StartTime.TotalMilliseconds;
            var end = line.EndTime.TotalMilliseconds;
            var newStart = TimeSpanExtensions.FromMillisecondsWholeMilliseconds(start * result.Ratio + offsetMs);
            var newDuration = TimeSpanExtensions.FromMillisecondsWholeMilliseconds((end - start) * result.Ratio);
            line.SetTimes(newStart, newStart + newDuration);
        }
    }

    [RelayCommand]
    private void Ok()
    {
        // OK needs a finished result, and settings are saved only here, so cancelling keeps the
        // previous offset and frame-rate choices.
        if (Result == null || IsAnalyzing)
        {
            return;
        }

        Se.Settings.Synchronization.SyncToAudioMaxOffsetSeconds = MaxOffsetSeconds;
        Se.Settings.Synchronization.SyncToAudioTryFrameRates = TryFrameRates;
        Se.SaveSettings();

        OkPressed = true;
        Window?.Close();
    }

    [RelayCommand]
    private void Cancel()
    {
        Window?.Close();
    }

    internal void OnKeyDown(KeyEventArgs e)
    {
        // Escape closes without setting OkPressed, the same as Cancel.
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            Window?.Close();
        }
    }

    partial void OnUseAudioReferenceChanged(bool value)
    {
        // Choosing a different reference invalidates the old result; the handler that fires for
        // the deselected option does nothing.
        if (value)
        {
            HasResult = false;
            Result = null;
        }
    }

    partial void OnUseSubtitleReferenceChanged(bool value)
    {
        if (value)
        {
            HasResult = false;
            Result = null;
        }
    }

    partial void OnIsAnalyzingChanged(bool value)
    {
        // Keeps the system awake for exactly as long as IsAnalyzing is true.
        _sleepInhibitor.SetActive(value);
    }
}
