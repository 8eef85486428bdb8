using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Members Load (AXPlayerController.Load.cs) uses: the file-load task, the steps after a
    /// load, and the display, waveform and timeline pieces Load drives.
    /// </summary>
    public partial class AXPlayerController
    {
        // Cleared while a file loads: the player is not in a state to be quit on request.
        public bool readyToQuitExplicitly { get; set; }

        // Interval (ms) of the periodic clock while a file loads: its one-second tick.
        const int FileLoadingClockInterval = 1000;

        // The closed-caption decoder of the file played last; dropped when a local file loads.
        public CaptionsDecoderLibrary.CaptionsDecoderLibrary closedCaption;

        // Media data read for the file played last, from local files and from the network.
        MediaCache mediaCache_Local = new MediaCache();
        MediaCache mediaCache_Network = new MediaCache();

        // Times the stages of the file being opened.
        ActivityLogger activityLogger = new ActivityLogger();

        // Output profile and timebase of the opened file, reset at the start of each load.
        public int OutputProfileNo { get; set; }
        public int Timebase { get; set; }

        // Which of the video and audio sources of the asset package are being played.
        public MediaFileBundle mediaFileBundle { get; set; } = MediaFileBundle.Empty;

        public VideoDisplayControls videoDisplayControls
        {
            get { return _videoDisplayControls ??= new VideoDisplayControls(this); }
        }
        VideoDisplayControls _videoDisplayControls;
        public AudioWaveformViewer audioWaveformViewer { get; } = new AudioWaveformViewer();
        public MainTimelineControl mainTimelineControl { get; } = new MainTimelineControl();
        public TrackBarList trackBarList { get; } = new TrackBarList();
        TrackBar trackBarMainFile = new TrackBar();

        /// <summary>
        /// Loads the package into the player on a worker task. The cached copy of the files is
        /// used when the file cache holds one for the logged-in user. In GUI mode waitMessage is
        /// shown in the loading dialog when loading takes longer than waitMessageDelay ms.
        /// </summary>
        public Task<AXPlayerWrapper.LoadFileResult> SetFileNameAsync(AssetPackage assetPackage, bool guiMode, string waitMessage, int waitMessageDelay, string paramList)
        {
            AssetPackage assetPackageWithFilesFromCache = null;
            if (fileCacheManager != null && annotations?.loggedInUser != null)
            {
                assetPackageWithFilesFromCache = fileCacheManager.getAssetPackageWithFilesFromCache(assetPackage, annotations.loggedInUser.userName);
            }
            var task = Task.Run(() =>
            {
                var result = base.LoadFile(assetPackage, assetPackageWithFilesFromCache);
                if (result.ReturnCode == 0)
                {
                    CreateSubtitles(assetPackage);
                }
                return result;
            });
            if (guiMode && !waitMessage.IsNullOrEmpty())
            {
                Task.Delay(waitMessageDelay).ContinueWith(_ =>
                {
                    if (!task.IsCompleted && mainLoadingAsset != null)
                    {
                        Application.Current?.Dispatcher.Invoke(() => { mainLoadingAsset.displayText = waitMessage; });
                    }
                });
            }
            return task;
        }

        /// <summary>
        /// The Subtitles object is created on the first load that succeeds and then reused, as
        /// OpenFile (AXPlayerController.OpenFile.cs) does; its tracks are set by Load.
        /// </summary>
        void CreateSubtitles(AssetPackage assetPackage)
        {
            if (subtitles != null)
            {
                return;
            }
            var appSet = AppSettingsManager.Instance.data;
            subtitles = new Subtitles(this, IXVELIO.Util.FileUtil.CleanFilename(CommonControls.Code.MainPlayer.Applications.InstanceManager.Instance.pipeID),
                null,
                new List<Subtitles.Track>(),
                assetPackage.enableSubtitlePreProcessingForVideoSourceFile,
                CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.AppTempDirectory,
                assetPackage.enableSubtitlesDeepScan,
                appSet.subtitle.showHiddenSubtitle, appSet.subtitle.ignorePositioning, appSet.subtitle.useCTCtimecode, appSet.subtitle.useTCRtimecode,
                appSet.playback.controlTimeCodeStart,
                assetPackage.isImageSequence,
                assetPackage.enableSubtitlePreProcessing,
                FrameRate,
                isDropFrame,
                0);
            subtitles.PropertyChanged += Subtitles_PropertyChanged;
            subtitles.StartSubtitleLangsDetectionEvent += Subtitles_StartSubtitleLangsDetectionEvent;
            subtitles.SubtitleLangsDetectedEvent += Subtitles_SubtitleLangsDetectedEvent;
        }

        /// <summary>
        /// Tasks run at the end of every load, with or without main content: the loaded state is
        /// published and the timeline is no longer held cleared.
        /// </summary>
        void function_LoadDoneTasks()
        {
            inClearTrackBarState = false;
            OnPropertyChanged("isLoaded");
        }

        /// <summary>
        /// Tasks run after a package with main content is loaded: the package's settings, control
        /// timecode, timecode and caption tracks, Dolby Vision metadata, related files and the
        /// loudness of each audio track.
        /// </summary>
        void LoadFileDoneTasks()
        {
            var assetPackage = this.currentAssetPackage;
            ApplySettingsFromAssetPackage(assetPackage);
            SetControlTC_FromCurrentSetting();
            this.positionInfo?.Clear();
            if (!AddedTimecodeTrackFromAssetPackage())
            {
                SetDefaultMXFTimecodeTrack();
            }
            SetDefaultLiveCaptionTrack();
            LoadDolbyVisionMetadataFilesFromAssetPackage(assetPackage);
            AutoLoadRelatedFiles();
            SelectAudioTrackForM3U8AssetPackage(assetPackage);
            StartAudioTrackLoudnessMeasurement();
        }

        /// <summary>
        /// Where AddLogMessage writes: the log file and the main log viewer.
        /// </summary>
        public enum SPECIFY_AXPLAYERLOGDISPLAY
        {
            FILE_AND_MAIN
        }

        SPECIFY_AXPLAYERLOGDISPLAY logMessageDisplay = SPECIFY_AXPLAYERLOGDISPLAY.FILE_AND_MAIN;

        // Selects where the following log messages go.
        void AddLogMessage(SPECIFY_AXPLAYERLOGDISPLAY display)
        {
            logMessageDisplay = display;
        }

        // Logs an information message to the places selected last.
        void AddLogMessage(string message)
        {
            AddLog(message, IXVELIO.Util.Logger.LogState.Info, null, logToLogViewerOnly: logMessageDisplay != SPECIFY_AXPLAYERLOGDISPLAY.FILE_AND_MAIN);
        }

        /// <summary>
        /// Automation-test hook: raised when OpenFile starts loading a package.
        /// </summary>
        public static event Action AutotestLoadFileStarted;
        static void autotest_onLoadFile()
        {
            AutotestLoadFileStarted?.Invoke();
        }

        /// <summary>
        /// Tells the user no project (group) is open any more, as when the package open in the
        /// player is removed from its workspace.
        /// </summary>
        public bool isNoProjectMessageShown { get; private set; }
        public void ShowNoProjectMessage(bool show)
        {
            isNoProjectMessageShown = show;
            OnPropertyChanged(nameof(isNoProjectMessageShown));
            if (show && isGUIMode())
            {
                MessageBox.Show(mainWindowAsOwner, CommonControls.resources.Strings.NoProjectSpecified, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// The settings the captions decoder reads PAC subtitles with: the two code pages of the
        /// subtitle settings.
        /// </summary>
        public CaptionsDecoderSettings captionsDecoder { get; } = new CaptionsDecoderSettings();

        public class CaptionsDecoderSettings
        {
            public CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages CodePages
            {
                get
                {
                    var subtitle = AppSettingsManager.Instance.data.subtitle;
                    return new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages()
                    {
                        CodePage1 = (int)subtitle.pacSubtitleCodePage,
                        CodePage2 = (int)subtitle.pacSubtitleCodePage2
                    };
                }
            }
        }

        public class MediaCache
        {
            readonly Dictionary<string, object> items = new Dictionary<string, object>();
            public void Unload()
            {
                lock (items) { items.Clear(); }
            }
        }

        public class ActivityLogger
        {
            readonly Stopwatch stopwatch = new Stopwatch();
            public TimeSpan Elapsed => stopwatch.Elapsed;
            public void StartTimekeeping()
            {
                stopwatch.Restart();
            }
        }

        /// <summary>
        /// The picture sources and audio files of a package that the player opens.
        /// </summary>
        public class MediaFileBundle
        {
            public static readonly MediaFileBundle Empty = new MediaFileBundle();
            public List<string> VideoFiles { get; } = new List<string>();
            public List<string> AudioFiles { get; } = new List<string>();

            public static MediaFileBundle Parse(AssetPackage assetPackage)
            {
                var bundle = new MediaFileBundle();
                var playlist = assetPackage.originalMainPlaylist;
                if (playlist != null)
                {
                    bundle.VideoFiles.AddRange(playlist.VideoList);
                    bundle.AudioFiles.AddRange(playlist.AudioList);
                }
                return bundle;
            }
        }

        /// <summary>
        /// Shows either the video picture (the player host) or the audio waveform in the video
        /// display area.
        /// </summary>
        public class VideoDisplayControls
        {
            readonly AXPlayerController controller;
            public bool videoDisplaySourceShown { get; private set; } = true;
            public bool audioWaveformShown { get; private set; }
            public AppSettings.Playback attributes { get; private set; }

            public VideoDisplayControls(AXPlayerController controller)
            {
                this.controller = controller;
            }

            void Apply()
            {
                var host = controller.axHostElement;
                if (host == null || Application.Current == null) return;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    host.Visibility = videoDisplaySourceShown ? Visibility.Visible : Visibility.Hidden;
                    controller.audioWaveformViewer.WaveformVisibility = audioWaveformShown ? Visibility.Visible : Visibility.Collapsed;
                });
            }

            public void ShowVideoDisplaySource() { videoDisplaySourceShown = true; Apply(); }
            public void HideVideoDisplaySource() { videoDisplaySourceShown = false; Apply(); }
            public void ShowAudioWaveform() { audioWaveformShown = true; Apply(); }
            public void HideAudioWaveform() { audioWaveformShown = false; Apply(); }
            public void Initialize() { Apply(); }
            public void SetAttributes(AppSettings.Playback playback) { attributes = playback; }
        }

        /// <summary>
        /// The audio waveform rows (one per audio track, eight at most) and their duration.
        /// </summary>
        public class AudioWaveformViewer
        {
            public class Row
            {
                public Visibility Visibility { get; set; } = Visibility.Visible;
                public double durationSeconds { get; set; }
            }
            public List<Row> AudioTrackMap { get; } = Enumerable.Range(0, 8).Select(i => new Row()).ToList();
            public Visibility WaveformVisibility { get; set; } = Visibility.Visible;
            public void SetAll(double durationSeconds)
            {
                foreach (var row in AudioTrackMap)
                {
                    row.durationSeconds = durationSeconds;
                }
            }
        }

        public static class AudioWaveformViewerControl
        {
            public static bool isReady { get; private set; }
            public static void SetReadyState() { isReady = true; }
        }

        /// <summary>
        /// The main timeline: a click on a track tile calls TrackBarListOnTileClicked with the
        /// time from the track's origin and the tile's effective duration.
        /// </summary>
        public class MainTimelineControl
        {
            public Action<TimeSpan, TimeSpan> TrackBarListOnTileClicked { get; set; }
            public void TileClicked(TimeSpan timeOffsetFromTimelineTrackOrigin, TimeSpan effectiveDuration)
            {
                TrackBarListOnTileClicked?.Invoke(timeOffsetFromTimelineTrackOrigin, effectiveDuration);
            }
        }

        public class TrackBarList
        {
            readonly List<MainTimelineControl> listeners = new List<MainTimelineControl>();
            public void AddMainTimelineControlListener(MainTimelineControl control)
            {
                if (!listeners.Contains(control)) listeners.Add(control);
            }
            public void OnTileClicked(TimeSpan timeOffsetFromTimelineTrackOrigin, TimeSpan effectiveDuration)
            {
                foreach (var l in listeners) l.TileClicked(timeOffsetFromTimelineTrackOrigin, effectiveDuration);
            }
        }

        /// <summary>
        /// A track bar: x positions (pixels) to seconds from the bar's origin.
        /// </summary>
        public class TrackBar
        {
            public double originSeconds { get; set; }
            public double secondsPerPixel { get; set; } = 1.0;
            public double XtoSec(double x) => originSeconds + x * secondsPerPixel;
        }
    }
}
