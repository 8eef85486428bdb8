/*
 * Loads an asset package into the player and prepares what goes with it: subtitle tracks, a
 * striped timecode track, the default audio track of an M3U8 package, DCP keys, and per-package
 * audio and subtitle delays. Load runs its checks on the calling thread, then hands the heavy work
 * to a modal loading dialog's work callback. That callback copies and resolves the package, starts
 * the player's file load with a single 180-second retry, builds subtitle tracks from segment
 * offsets, and sets up the display and waveform. loadStart and loadingDialogState are shared
 * between these paths: loadStart stops a second Load from overlapping, and loadingDialogState
 * tells CancelOpeningFile which stage to cancel. The language-detection handler writes results
 * back into the external subtitle metadata and raises change events.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static CommonControls.Code.DCP.Encryption.KDMs;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LayoutSettings;
using static CommonControls.resources.Strings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.MXFSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.PlaybackSettings;
using static CommonClass.Data.AssetPackage.Asset.CompositionData;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection.Data;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog.LoadingAsset;
using CommonControls.Code.MainPlayer.AnnotationProject;
using MessageBox = System.Windows.MessageBox;
using File = System.IO.File;
using Task = System.Threading.Tasks.Task;
using Path = System.IO.Path;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        #region Subtitles handling

        // ===============================================================
        // Subtitles handling

        private List<Subtitles.Track> PrepareSubtitleTrackListFromAssets(
            IEnumerable<CommonClass.Data.AssetPackage.Asset> assets,
            Subtitles.Track.TrackType trackType,
            List<double> segmentOffsets,
            AssetPackage assetPackage
        )
        {
            // Whole-file tracks are added here in asset order as they are met; fragmented tracks
            // are appended only after the loop, so they always come after every whole-file track.
            var result = new List<Subtitles.Track>();
            // Maps a composition's SequenceIndex to the one track that collects all of that
            // sequence's fragments, so fragments sharing a sequence become segments of a single
            // track rather than separate tracks.
            var usedSequenceIndexDict = new Dictionary<int, Subtitles.Track>();

            // Determine fileSequenceType based on trackType
            // TrackType.VIDEO corresponds to MXF embedded synthetic subtitles (Video assets)
            // TrackType.EXTERNAL_SUBTITLE corresponds to actual external subtitle assets
            AssetPackage.FileSequenceType fileSequenceType = AssetPackage.FileSequenceType.Subtitle;
            // The sequence type only changes how getFileSequenceIdentifier looks the asset up; the
            // tracks themselves are built the same way for both track types.
            if (trackType == Subtitles.Track.TrackType.VIDEO)
            {
                fileSequenceType = AssetPackage.FileSequenceType.Video;
            }

            // Each asset yields either its own one-segment track (no composition data) or one
            // segment appended to the track of its sequence.
            foreach (var asset in assets)
            {
                var compositionData = asset.compositionData;
                // An asset without composition data is treated as a whole file: its single segment
                // gets no offsetAndRange, unlike fragment segments below.
                if (compositionData == null)
                {
                    // Not a fragmented composition
                    var track = new Subtitles.Track()
                    {
                        trackType = trackType,
                        lang = asset.lang,
                        m3u8Data = asset.m3u8Data?.Clone(),
                        segments = new List<Subtitles.Segment>()
                            {
                                new Subtitles.Segment()
                                {
                                    // The segment points straight at the asset's file path and
                                    // carries its encrypted key, so a DCP key set earlier by
                                    // GetEncryptedKey reaches the subtitle reader.
                                    subtitleSrc = asset.path,
                                    encryptedKey = asset.encryptedKey,
                                    forceDeepScan = asset.forceSubtitleDeepScan, // Apply per-asset override
                                    subtitleProperties = CommonClass.Data.AssetPackage.Asset.SubtitleProperties.Clone(asset.subtitleProperties)
                                }
                            },
                        fileSequenceIdentifier = assetPackage.getFileSequenceIdentifier(asset, fileSequenceType)
                    };
                    // continue keeps whole-file assets out of the sequence dictionary, so they
                    // never share a track with fragments.
                    result.Add(track);
                    continue;
                }

                // Fragmented composition is present
                var sequenceIndex = compositionData.SequenceIndex;
                // Track-level fields (lang, m3u8Data, fileSequenceIdentifier) come from the first
                // asset seen for a sequence index; later assets of that sequence only add
                // segments.
                if (!usedSequenceIndexDict.ContainsKey(sequenceIndex))
                {
                    // Not found, create new track and add to the result
                    usedSequenceIndexDict.Add(sequenceIndex, new Subtitles.Track()
                    {
                        trackType = trackType,
                        lang = asset.lang,
                        m3u8Data = asset.m3u8Data?.Clone(),
                        segments = new List<Subtitles.Segment>(),
                        fileSequenceIdentifier = assetPackage.getFileSequenceIdentifier(asset, fileSequenceType)
                    });
                }
                // Segments are appended in asset order, so the order of fragments within a track
                // follows the order of the assets passed in, not their start times.
                var currentTrack = usedSequenceIndexDict[sequenceIndex];
                // Guards against a track whose segment list was cleared or never set, so Add below
                // cannot fail on a null list.
                if (currentTrack.segments == null)
                {
                    currentTrack.segments = new List<Subtitles.Segment>();
                }

                // A null time value leaves offsetAndRange null, so the segment then carries no
                // placement in the composition.
                var valueInTimeSeconds = compositionData.GetValueInTimeSeconds();
                Subtitles.Segment.OffsetAndRange offsetAndRange = null;
                if (valueInTimeSeconds != null)
                {
                    // SegmentIndex indexes the list from GetSegmentOffsetsFromAssetPackage, which
                    // has one entry per distinct video segment index counted from 0. Example:
                    // startTime 10, duration 5 in segment 1 whose offset is 60 gives videoOffset
                    // 60, startTime 10, endTime 15.
                    var videoOffset = segmentOffsets[compositionData.SegmentIndex];
                    offsetAndRange = new Subtitles.Segment.OffsetAndRange
                    {
                        videoOffset = videoOffset,
                        startTime = valueInTimeSeconds.startTime,
                        endTime = valueInTimeSeconds.startTime + valueInTimeSeconds.duration
                    };
                }
                // Each fragment segment keeps the same per-asset deep-scan override and properties
                // as a whole-file segment, plus its offset and range.
                var currentSegment = new Subtitles.Segment()
                {
                    subtitleSrc = asset.path,
                    encryptedKey = asset.encryptedKey,
                    offsetAndRange = offsetAndRange,
                    forceDeepScan = asset.forceSubtitleDeepScan, // Apply per-asset override
                    subtitleProperties = CommonClass.Data.AssetPackage.Asset.SubtitleProperties.Clone(asset.subtitleProperties)
                };
                // Every fragment adds exactly one segment; two assets with the same sequence index
                // always end up in the same track.
                currentTrack.segments.Add(currentSegment);
            }
            // Fragmented tracks are appended in the dictionary's enumeration order, after all
            // whole-file tracks.
            foreach (var usedSequenceIndexTrackPair in usedSequenceIndexDict)
            {
                result.Add(usedSequenceIndexTrackPair.Value);
            }
            // An empty assets sequence gives an empty list, not null.
            return result;
        }

        /// <summary>
        /// Prepares subtitle track list from asset package, including both embedded synthetic subtitles from video assets
        /// and actual external subtitle assets. Embedded subtitles is subtitles inside video assets.
        /// </summary>
        /// <param name="ap">Asset package containing video and subtitle assets</param>
        /// <returns>List of subtitle tracks ready for processing</returns>
        private List<Subtitles.Track> PrepareSubtitleTrackListFromAssetPackage(AssetPackage ap)
        {
            // Holds embedded tracks first (when enabled), then external subtitle tracks, so
            // external tracks always come after embedded ones.
            var result = new List<Subtitles.Track>();
            // Offsets are computed once and shared by both calls, so embedded and external
            // fragments are placed against the same segment start times.
            var segmentOffsets = GetSegmentOffsetsFromAssetPackage(ap);

            // These tracks are embedded synthetic subtitles present inside video assets of an MXF composition
            if (ap.enableSubtitlePreProcessingForVideoSourceFile)
            {
                // Add subtitle track from video assets, this is an array of tracks embedded in an MXF video for a composition
                result.AddRange(PrepareSubtitleTrackListFromAssets(
                    ap.videos.Select(v => (CommonClass.Data.AssetPackage.Asset)v), Subtitles.Track.TrackType.VIDEO, segmentOffsets, ap
                    )
                );
            }

            // These tracks are actual (converted from embedded if present) subtitle assets of an MXF composition
            // Add subtitle track from subtitle assets
            result.AddRange(PrepareSubtitleTrackListFromAssets(
                    ap.subtitles, Subtitles.Track.TrackType.EXTERNAL_SUBTITLE, segmentOffsets, ap
                )
            );

            // The caller treats an empty list as no subtitles and turns it into null.
            return result;
        }

        /// <summary>
        /// Builds the start offset, in seconds, of each composition segment by adding up the
        /// longest video duration of every earlier segment.
        /// </summary>
        private List<double> GetSegmentOffsetsFromAssetPackage(AssetPackage ap)
        {
            // Only video assets with composition data count; whole-file videos add nothing, so a
            // package without fragments gives an empty offsets list.
            var videos = ap.videos.Where(a => a.compositionData != null);
            var segmentDurations = new Dictionary<int, double>();

            foreach (var video in videos)
            {
                var compositionData = video.compositionData;
                // The first video of a segment seeds its duration with 0 so the maximum check
                // below always has a value to compare against.
                if (!segmentDurations.ContainsKey(compositionData.SegmentIndex))
                {
                    segmentDurations.Add(compositionData.SegmentIndex, 0);
                }

                var range = compositionData.GetValueInTimeSeconds();
                // A segment's duration is the longest of its videos, not the sum, because videos
                // of one segment run side by side rather than one after another.
                if (segmentDurations[compositionData.SegmentIndex] < range.duration)
                {
                    segmentDurations[compositionData.SegmentIndex] = range.duration;
                }
            }

            var result = new List<double>();
            // The list gets one entry per distinct segment index and assumes indexes run
            // 0..Count-1. Example: durations {0: 30, 1: 45, 2: 20} give offsets [0, 30, 75]; the
            // last segment's duration is never used.
            for (var i = 0; i < segmentDurations.Count; i++)
            {
                var duration = (double)0;
                if (i == 0)
                {
                    // The first segment starts at offset 0
                    result.Add(duration);
                    continue;
                }

                // A missing earlier index adds 0, so that segment starts where the one before it
                // started.
                if (segmentDurations.ContainsKey(i - 1))
                {
                    duration += segmentDurations[i - 1];
                }

                // Each offset is the previous offset plus the previous segment's duration, a
                // running total built in index order.
                result.Add(result[i - 1] + duration);
            }

            return result;
        }
        #endregion

        #region Timecode handling

        /// <summary>
        /// Adds a striped timecode track for DCP or IMF packages and selects it; it returns true
        /// only when AddTimecodeTrack gives an index other than -1.
        /// </summary>
        private bool AddedTimecodeTrackFromAssetPackage()
        {
            var ap = currentAssetPackage;
            if (ap is null)
            {
                return false;
            }

            // Other package types, and a missing current package, add no track and leave the
            // timecode selection unchanged.
            if (ap.type != AssetPackage.Type.DCP && ap.type != AssetPackage.Type.IMF)
            {
                return false;
            }

            // Defaults apply to DCP and to any IMF package whose CPL timecode cannot be found:
            // format "DCP" or "IMF", start 00:00:00:00, no drop frame.
            const string descriptionFormat = "{0} Timecode (Striped) [{1}]";
            var format = "DCP";
            var timecode = "00:00:00:00";
            var fps = 0;
            try
            {
                // Rounding away from zero turns 23.976 into 24, 29.97 into 30 and 24.5 into 25; if
                // reading FrameRate throws, fps stays 0.
                fps = (int)Math.Round(FrameRate, MidpointRounding.AwayFromZero);
            }
            catch (System.Exception)
            {
            }
            var dropFrame = false;
            // For IMF the start address and drop-frame flag come from the CPL whose Id matches the
            // package's cplID; a missing ext data, CPL or timecode keeps the defaults.
            if (ap.type == AssetPackage.Type.IMF)
            {
                format = "IMF";
                if (ap.type_extData is AssetPackage.ExtData_IMF extDataIMF)
                {
                    var cplID = extDataIMF.cplID;
                    if (ap.extData is CommonControls.Code.IMF.Datas.Data imfData)
                    {
                        var targetCPL = imfData.cplList.FirstOrDefault(cp => cp.Id == cplID);
                        if (targetCPL != null)
                        {
                            var compositionTimecode = targetCPL.compositionTimecode;
                            if (compositionTimecode != null)
                            {
                                timecode = compositionTimecode.TimecodeStartAddress;
                                dropFrame = compositionTimecode.TimecodeDropFrame;
                            }
                        }
                    }
                }
            }
            // With the defaults this yields "DCP Timecode (Striped) [00:00:00:00]".
            var description = string.Format(descriptionFormat, format, timecode);
            var trackIndex = AddTimecodeTrack(description, timecode, fps, dropFrame);
            // RefreshTimecodeTracksInfo runs before timeCodeTrack is set, so the refreshed track
            // info already lists the new track when it becomes the selection.
            if (trackIndex != -1)
            {
                RefreshTimecodeTracksInfo();
                timeCodeTrack = trackIndex;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Chooses the timecode track named by the MXF default-track setting, matching "MXF
        /// SourcePackage" or "MXF MaterialPackage" as a case-insensitive substring of the track
        /// description.
        /// </summary>
        private void SetDefaultMXFTimecodeTrack()
        {
            // Settings are read first, but the early returns below mean they matter only when
            // timecode tracks exist.
            var settings = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data.mxf;
            if (currentTimecodeTracksInfo is null)
            {
                return;
            }
            if (currentTimecodeTracksInfo.tracks.IsNullOrEmpty())
            {
                return;
            }
            var timecodeDescription = string.Empty;
            // Check if Video Source File Timecode is set, or Material Package Timecode is set
            if (settings.defaultMXFTimecodeTrack == MXFTimecodeTrack.SourcePackage)
            {
                timecodeDescription = "MXF SourcePackage";
            }
            else if (settings.defaultMXFTimecodeTrack == MXFTimecodeTrack.MaterialPackage)
            {
                timecodeDescription = "MXF MaterialPackage";
            }
            else
            {
                // Any other setting value keeps the current timecode track as it is.
                return;
            }

            // The first track whose description contains the text wins, so with several matching
            // tracks the lowest in the list is chosen.
            var targetTrack = currentTimecodeTracksInfo.tracks.FirstOrDefault(t => t.description.IndexOf(timecodeDescription, StringComparison.OrdinalIgnoreCase) >= 0);
            // With no match the current selection is kept rather than cleared.
            if (targetTrack is null)
            {
                return;
            }
            this.timeCodeTrack = targetTrack.trackNo;
            return;
        }

        /// <summary>
        /// For M3U8 packages selects the first audio marked as default in its m3u8Data, counting
        /// positions across all channels' audio lists as one flat list.
        /// </summary>
        private void SelectAudioTrackForM3U8AssetPackage(AssetPackage assetPackage)
        {
            if (assetPackage.type == AssetPackage.Type.M3U8)
            {
                if (!assetPackage.audioChannels.IsNullOrEmpty())
                {
                    var foundTargetAudioTrack = false;
                    // Starts at -1 and is incremented before each check, so it holds the
                    // zero-based flat position of the audio being examined. Example: channel 0 has
                    // two audios and the first audio of channel 1 is default, so the count visits
                    // 0, 1, 2 and selects 2.
                    var audioTrackIdx = -1;
                    assetPackage.audioChannels.ForEachWithBreak(ac =>
                    {
                        ac.audios.ForEachWithBreak(audio =>
                        {
                            audioTrackIdx++;
                            if (audio.m3u8Data is null)
                            {
                                // An audio without m3u8Data still takes up a position in the
                                // count, so later indexes stay aligned with the flat track order.
                                return true;
                            }
                            if (audio.m3u8Data.isDefault)
                            {
                                foundTargetAudioTrack = true;
                            }
                            // Returns !foundTargetAudioTrack, so both loops are asked to stop once
                            // the default is found and audioTrackIdx keeps that audio's position.
                            return !foundTargetAudioTrack;
                        });
                        return (!foundTargetAudioTrack);
                    });
                    // When no audio is marked default, nothing is selected and the player's
                    // current audio track stays.
                    if (foundTargetAudioTrack)
                    {
                        SelectAudioTrackOnly(audioTrackIdx);
                    }
                }
            }
        }


        /// <summary>
        /// Get the encrypted key for an asset
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        private GetEncryptedKeyResult GetEncryptedKey(CommonClass.Data.AssetPackage.Asset asset)
        {
            // Looks up the key for the asset's CPL and key ID in the loaded KDMs; only a FOUND
            // result writes it onto the asset, every other result leaves asset.encryptedKey as it
            // was.
            var kdms = DCP.Encryption.DCPManager.Instance().data.kdms;
            // Assets without DCP data return NOT_FOUND, which Load's out-of-period check treats as
            // acceptable.
            if (asset.dcpData is null)
            {
                return GetEncryptedKeyResult.NOT_FOUND;
            }
            var encryptedKey = default(string);
            var getEncryptedKeyResult = kdms.GetEncryptedKey(ref encryptedKey, asset.dcpData.cplID, asset.dcpData.keyID);
            if (getEncryptedKeyResult == GetEncryptedKeyResult.FOUND)
            {
                asset.encryptedKey = encryptedKey;
            }
            return getEncryptedKeyResult;
        }

        #endregion

        /// <summary>
        /// Backing field for loadStart; Load sets it after its checks and its finally block clears
        /// it.
        /// </summary>
        private bool _loadStart;
        /// <summary>
        /// True if loading is currently in progress. Used to prevent duplicate calls to <see cref="Load"/> (like multiple asset package launch from command line).
        /// </summary>
        public bool loadStart { get => _loadStart;
            set
            {
                // Skipping equal values avoids repeated notifications; isLoadedButNotLoadingFile
                // is also raised so bindings on it re-read when a load starts or ends.
                if (_loadStart == value) return;
                _loadStart = value;
                OnPropertyChanged(nameof(isLoadedButNotLoadingFile));
                OnPropertyChanged(nameof(loadStart));
            }
        }

        /// <summary>
        /// Stage of the current load; CancelOpeningFile switches on it to choose what to cancel,
        /// and Load sets it as it moves from stage to stage.
        /// </summary>
        private LoadingDialogState _currentLoadingDialogState;
        public LoadingDialogState loadingDialogState
        {
            get => _currentLoadingDialogState;
            set
            {
                if (_currentLoadingDialogState == value) return;
                _currentLoadingDialogState = value;
                OnPropertyChanged(nameof(loadingDialogState));
            }
        }

        /// <summary>
        /// Apply either language track to either MXF or DCP
        /// </summary>
        /// <param name="assetPackage"></param>
        public void ApplySettingsFromAssetPackage(AssetPackage assetPackage)
        {
            // Instances flagged notForMainInstance never write these app-wide delay settings.
            if (notForMainInstance) return;
            if (assetPackage is null)
            {
                return;
            }

            // apply and save audio settings immediately in case of crash
            var settings = AppSettingsManager.Instance.data;
            // Priority is the package's own delay, then a new default delay when logged in to an
            // annotation project, then the saved setting; only the first two are saved.
            AssetPackage.AudioDelay audioDelay = null;
            if (assetPackage.audioDelay != null)
            {
                // The JSON-serialized copy is stored in settings, so the package's own delay
                // object is not shared with settings.
                audioDelay = assetPackage.audioDelay.CloneByJsonSerialization();
                settings.playback.audioDelay = audioDelay;
                settings.Save();
            }
            else if (AnnotationProjectManager.Instance.IsLogin)
            {
                audioDelay = new AssetPackage.AudioDelay();
                settings.playback.audioDelay = audioDelay;
                settings.Save();
            }
            else if (settings.playback.audioDelay != null)
            {
                // Uses a copy of the saved delay, so applying it as an offset does not put a
                // shared object back into settings.
                audioDelay = settings.playback.audioDelay.CloneByJsonSerialization();
            }
            // Reset audio start offset regardless of whether audio delay is set or not
            SetAudioStartOffset(audioDelay);

            // apply and save subtitle delay settings immediately first in case of crash
            if (assetPackage.subtitleDelay != null)
            {
                // The subtitle delay has no fallback to saved settings: when neither branch
                // applies, the settings stay as they were and nothing is saved.
                assetPackage.subtitleDelay.ConvertAndSetToAppSettings(settings);
                settings.Save();
            }
            else if (AnnotationProjectManager.Instance.IsLogin)
            {
                new AssetPackage.SubtitleDelay().ConvertAndSetToAppSettings(settings);
                settings.Save();
            }
        }

        /// <summary>
        /// Gracefully cancel opening file by setting cancelLoad to true. Used by <see cref="mainWindow_PreviewKeyDown(object, KeyEventArgs)"/> to handle ESC key to cancel opening files
        /// </summary>
        public void CancelOpeningFile(LoadingAsset loadingDialog = null)
        {
            // Dispatcher.Invoke runs the cancel on the UI thread and waits for it, so the same
            // call works from the key handler, the dialog's cancel method or
            // CancelOpeningFileBlocking.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Without an explicit dialog the current main loading dialog is used; it is null
                // outside a load.
                if (loadingDialog is null)
                {
                    loadingDialog = mainLoadingAsset;
                }
                // Stages not listed here, such as INITIALIZING_SUBTITLES or
                // PROCESSING_VIDEO_DISPLAY, cancel nothing.
                switch (this.loadingDialogState)
                {
                    case LoadingDialogState.PREPARING_SUBTITLES:
                        {
                            if (subtitles != null)
                            {
                                // In the subtitle stage only the subtitle work is cancelled;
                                // cancelLoad is not set, so the load then carries on past
                                // subtitles.
                                subtitles.Cancel();
                            }
                            break;
                        }
                    case LoadingDialogState.LOADING_AUDIO_WAVEFORM:
                        {
                            // Stops the waveform loading only; the file stays loaded.
                            CancelLoadAudioWaveformData();
                            break;
                        }
                    case LoadingDialogState.LOADING_FILE:
                        {
                            // A file load is cancelled only once, and only while the player has not
                            // reported it yet (Unloaded is Loading's alias). Repeated ESC presses
                            // do not restart the cancel calls.
                            if (this.loadFileStatus == LoadFileStatus.Unloaded && cancelLoad == false)
                            {
                                // The dialog text is updated first so the user sees the cancel has
                                // been taken while the two cancel calls run.
                                loadingDialog.displayText = LoadFile_CancellingLoadingFiles;
                                // cancelLoad is what the polling loop in Load watches, and it also
                                // becomes LoadFileResult.Cancelled, which keeps the finally block
                                // from showing an error box.
                                cancelLoad = true;
                                CancelSetFileNameAsync(false);
                                CancelLoadStreamAsync();
                            }

                            break;
                        }
                    case LoadingDialogState.LOADING_DOLBY_VISION_METADATA:
                        {
                            // Stops the Dolby Vision metadata load through its manager.
                            dolbyVisionMgr.CancelLoadDolbyVisionMetadata();

                            break;
                        }

                }
            });
        }

        /// <summary>
        /// Cancels a running load and pumps UI messages until loadStart clears or 30 seconds pass;
        /// it returns at once when no load is in progress.
        /// </summary>
        public void CancelOpeningFileBlocking()
        {
            if (!this.loadStart)
            {
                return;
            }
            this.CancelOpeningFile();
            var mainLoadLoopStartTime = DateTime.Now;
            // The loop has no sleep; DoEvents keeps the UI thread handling dispatcher calls so a
            // running load's UI work can finish while this waits.
            while (this.loadStart && DateTime.Now.Subtract(mainLoadLoopStartTime).TotalSeconds < 30)
            {
                Application.Current.DoEvents();
            }
        }

        /// <summary>
        /// Load main media file for playback.
        /// </summary>
        /// <param name="assetPackage"></param>
        /// <param name="paramList"></param>
        /// <param name="bCheckAssets"></param>
        /// <returns>A LoadFileResult indicating success or failure</returns>
        public LoadFileResult Load(AssetPackage assetPackage, string paramList = "", bool bCheckAssets = true, Action methodBeforePlay = null, bool disableAutoPlay = false)
        {
            // Filled as the load goes on; the outer finally reads Success, Cancelled and ErrMsgs
            // to decide on cleanup and on the error box.
            var loadFileResult = new LoadFileResult();
            // Timings collected here are handed to OnAfterLoadFileEvent in the finally block, even
            // for failed or cancelled loads.
            var loadFileProcessingStatistics = new LoadFileProcessingTimeStatistics()
            {
                AssetPackage = assetPackage,
                StartTime = DateTime.Now
            };

            var ocxStatusChangedHandler = new PropertyChangedEventHandler((sender, eventArgs) =>
            {
                var ocx = sender as AXPlayerController;
                var m_playlist_in = ocx.playStartFrame;
                var m_playlist_out = ocx.playEndFrame;
                var m_preroll_mode = AppSettingsManager.Instance.data.subtitle.applyPreRoll;
                var currentPlayingState = ocx.playState;
            });

            // Marks failures already reported to the user (license or missing files), so the
            // finally block neither unloads files nor shows a second error box.
            var errorExceptionByUsers = false;

            try
            {
                // cancelLoad from any earlier load is cleared before the checks, and again inside
                // the work.
                cancelLoad = false;

                var isLogin = AnnotationProjectManager.Instance.IsLogin;

                // When asset checks are requested and a project is open, Load returns at once with
                // that message, before the license or file checks.
                if (bCheckAssets )
                {
                    if (AnnotationProjectManager.Instance.ProjectOpened)
                    {
                        loadFileResult.ErrMsgs.Add("Project is not opened");
                        return loadFileResult;
                    }
                }


                var licMgr = Applications.LicenseMgr.Instance();
                // Without a valid license only the forceDemo command-line option lets the load go
                // on.
                if (!licMgr.HasValidLicense)
                {
                    if (!InstanceManager.Instance.args.forceDemo)
                    {
                        ShowLicenseExpiredNotice();
                        loadFileResult.ErrMsgs.Add("There is no valid license");
                        errorExceptionByUsers = true;
                        return loadFileResult;
                    }
                }

                // Subscribers to OnBeforeLoadFileEvent can veto the load; a null args value is
                // taken as no objection.
                var args = OnBeforeLoadFileEvent();
                if (args is not null)
                {
                    if (args.Cancel)
                    {
                        loadFileResult.ErrMsgs.Add("Load file is cancelled");
                        return loadFileResult;
                    }
                }

                // The package is refreshed by the open-file manager before any of its flags or
                // files are checked.
                openFileManager.GetRefreshAssetPackage(assetPackage);

                // Image sequences need the FRAMESEQUENCES flag; without it the GUI shows a notice
                // and the load ends as a user-reported failure.
                if (!licMgr.HasFlag(CommonClass.Applications.LicenseFlag.FRAMESEQUENCES) && assetPackage.isImageSequence)
                {
                    if (this.isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            LicenseRequired_FrameSequences_MessageBoxContent,
                            LicenseRequired_MessageBoxTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk
                        );
                    }
                    errorExceptionByUsers = true;
                    loadFileResult.ErrMsgs.Add(LicenseRequired_FrameSequences_MessageBoxContent);
                    return loadFileResult;
                }

                // A null check result fails the ?.Success != true test too, so only an explicit
                // success goes on.
                var checkFileDoesNotExistsResult = assetPackage.CheckFileDoesNotExists();
                // check whether if files is physically exists
                if (checkFileDoesNotExistsResult?.Success != true)
                {
                    var errMsg = checkFileDoesNotExistsResult.GetDisplayErrorMsg();

                    if (this.isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            (errMsg),
                            "Failed to open file",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk
                        );
                    }

                    errorExceptionByUsers = true;
                    loadFileResult.ErrMsgs.Add(errMsg);

                    return loadFileResult;
                }

                // A still-running earlier load is cancelled and waited on for up to 30 seconds; if
                // it has still not finished, this call returns with an error instead of
                // overlapping it.
                CancelOpeningFileBlocking();

                if (this.loadStart)
                {
                    loadFileResult.ErrMsgs.Add("Load file is started");
                    return loadFileResult;
                }

                // Set only after all early checks; every later exit goes through the outer
                // finally, which clears it again.
                this.loadStart = true;
                var isLoadSuccess = false;

                if (this.subtitles != null)
                {
                    // prevent changing of subtitles while loading
                    this.subtitles.RemoveContextMenus();
                }

                // loading file process is handed over to loading dialog's doWork thread

                this.loadingDialogState = LoadingDialogState.PREPARING_SUBTITLES;
                // Perform the loading within loading asset dialog
                LoadingAsset.DoWorkWithModal(
                    this.mainWindow,
                    this.axHostElement,
                    work: (loadingDialog) =>
                    {
                        // mainLoadingAsset points at the dialog while the work runs, so
                        // CancelOpeningFile and the display-text actions can reach it; workFinish
                        // and the outer finally set it back to null.
                        this.mainLoadingAsset = null;
                        try
                        {
                            this.mainLoadingAsset = loadingDialog;
                            this.cancelLoad = false;
                            // The dialog's cancel option is turned on for network streams unless
                            // it is already on.
                            if (!this.mainLoadingAsset.isCancelEnabled)
                            {
                                this.mainLoadingAsset.isCancelEnabled = assetPackage.isNetworkStream;
                            }

                            loadFileProcessingStatistics.AppFileSourceResolutionTime = new TimeSpan();
                            loadFileProcessingStatistics.RealAppFileSourceResolutionTime = new TimeSpan();

                            // An empty package ends the work with a message; the outer finally
                            // then treats it as a failure and shows it.
                            if (assetPackage.IsEmpty())
                            {
                                loadFileResult.ErrMsgs.Add("No content to open");
                                return;
                            }

                            // When the license has timed out, GUI mode asks the user: OK goes on
                            // despite the message and Cancel aborts; non-GUI mode always goes on.
                            if (licMgr.TimeOut)
                            {
                                var s = "License is expired. Unable to open file.";
                                var abort = false;
                                if (this.isGUIMode())
                                {
                                    // The work runs off the UI thread when invokeRequired, so the
                                    // message box is marshalled through the dispatcher and abort
                                    // is read after it returns.
                                    Action actionToRun = () =>
                                    {
                                        this.mainLoadingAsset.displayText = s;
                                        var ret = MessageBox.Show(
                                            s + Environment.NewLine + Environment.NewLine + "Press Cancel to abort opening file.",
                                            CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName,
                                            MessageBoxButton.OKCancel,
                                            MessageBoxImage.Warning
                                        );
                                        if (ret == MessageBoxResult.Cancel)
                                        {
                                            abort = true;
                                        }
                                    };
                                    if (this.invokeRequired)
                                    {
                                        Application.Current.Dispatcher.Invoke(actionToRun);
                                    }
                                    else
                                    {
                                        actionToRun();
                                    }
                                }
                                if (abort)
                                {
                                    loadFileResult.ErrMsgs.Add("The opening file operation is cancelled.");
                                    this.loadingDialogState = LoadingDialogState.CLOSED;
                                    return;
                                }
                            }


                            // The package is added to recent files before the load is known to
                            // succeed.
                            this.RecentFiles_Add(assetPackage);

                            this.readyToQuitExplicitly = false;
                            // Dev mode is read from the "envMode" app setting, trimmed and
                            // lowercased; it only changes which display branch a subtitle-only
                            // package takes below.
                            var inDevMode = (System.Configuration.ConfigurationManager.AppSettings["envMode"] ?? "").Trim().ToLower() == "dev";

                            oneSecondTimer.Interval = TimeSpan.FromMilliseconds(FileLoadingClockInterval);

                            // Closed captions and both media caches are reset only for local
                            // packages; a network stream keeps them.
                            if (!assetPackage.isNetworkStream)
                            {
                                this.closedCaption = null;
                                mediaCache_Local.Unload();
                                mediaCache_Network.Unload();
                            }

                            var settings = AppSettingsManager.Instance.data;
                            var currentWorkingTrackType = settings.playback.currentWorkingTrackType;
                            // A package without a main playlist Id counts as having no content,
                            // such as one holding only subtitles or a preview.
                            var noContent = (assetPackage.originalMainPlaylist?.Id) is null;
                            var preview = assetPackage.preview;
                            var previewPath = preview?.path;
                            var previewEnabled = !previewPath.IsNullOrEmpty();
                            // Loading is invalid with no content, or in Preview working mode
                            // without a preview path. Example: Preview mode with an empty preview
                            // path makes it invalid, so no copy is made and the original package
                            // is used.
                            var assetPackageLoadingIsValid = !noContent && !(currentWorkingTrackType == AppSettings.PlaybackSettings.WorkingTrackType.Preview && !previewEnabled);
                            if (assetPackageLoadingIsValid)
                            {
                                Action<AssetPackage> assetPackageCopyResolution = ap => ap.SelectMediaSourceResolution();
                                // Resolution runs on a deep copy on the UI thread; the copy then
                                // replaces both the local assetPackage and currentAssetPackage, so
                                // every step below, and the finally block, see the copy rather
                                // than the caller's object.
                                var assetPackageCopy = assetPackage.DeepCopy();
                                loadFileProcessingStatistics.AppFileSourceStartResolve = DateTime.Now;
                                if (this.invokeRequired)
                                {
                                    Application.Current.Dispatcher.Invoke(() => assetPackageCopyResolution(assetPackageCopy));
                                }
                                else
                                {
                                    assetPackageCopyResolution(assetPackageCopy);
                                }
                                loadFileProcessingStatistics.AppFileSourceDoneResolve = DateTime.Now;
                                loadFileProcessingStatistics.AppFileSourceResolutionTime += loadFileProcessingStatistics.AppFileSourceDoneResolve - loadFileProcessingStatistics.AppFileSourceStartResolve;

                                try
                                {
                                    loadFileProcessingStatistics.HlsAppFileSourceStartResolve = DateTime.Now;
                                    // The HLS timing brackets only this assignment, so it measures
                                    // the swap to the copy, not the resolution itself.
                                    this.currentAssetPackage = assetPackage = assetPackageCopy;
                                }
                                finally
                                {
                                    loadFileProcessingStatistics.HlsAppFileSourceDoneResolve = DateTime.Now;
                                    loadFileProcessingStatistics.HlsAppFileSourceResolutionTime = loadFileProcessingStatistics.HlsAppFileSourceDoneResolve - loadFileProcessingStatistics.HlsAppFileSourceStartResolve;
                                }
                            }

                            // The copy carries no DCP keys: each asset's key is looked up in the
                            // reloaded KDMs, as OpenFile does, so the player is handed them. A key
                            // outside its valid period refuses the load.
                            if (!assetPackage.isImageSequence && licMgr.HasFlag(CommonClass.Applications.LicenseFlag.CPL_KDM_CHK))
                            {
                                var dcpMgr = DCP.Encryption.DCPManager.Instance();
                                dcpMgr.data.kdms.Load();
                                // Any stops at the first out-of-period key, so later assets are
                                // not looked up; keys of assets checked before it are already set.
                                if (assetPackage.allAssets.Any(asset => GetEncryptedKey(asset) == GetEncryptedKeyResult.FOUND_BUT_NOT_VALID_PERIOD))
                                {
                                    loadFileResult.ErrMsgs.Add(PlayEncryptedDCPOutsideTimeWindow_MessageBoxContent);
                                    return;
                                }
                            }


                            // The default IMSC1 rendering flag is turned off when the package has
                            // subtitles and IMSC1 fallback is disabled; the Save below keeps it.
                            if (assetPackage.IsNotEmpty() && !assetPackage.enableIMSC1Fallback && assetPackage.subtitles.Count > 0)
                            {
                                settings.playback.setAsDefaultIMSC1Rendering = false;
                            }

                            settings.Save();

                            // Three display setups follow: preview-only content, subtitle-only
                            // content, and the normal case with or without a main playlist.
                            if (currentWorkingTrackType == AppSettings.PlaybackSettings.WorkingTrackType.Preview
                                && noContent
                                && previewEnabled
                                )
                            {
                                var ap = preview;

                                // The preview package's own flags decide whether the video display
                                // and the waveform are hidden.
                                if (!ap.mainVideoShowed)
                                {
                                    this.videoDisplayControls.HideVideoDisplaySource();
                                }
                                if (!ap.mainAudioShowed)
                                {
                                    this.videoDisplayControls.HideAudioWaveform();
                                }

                                // A preview-only load has no media bundle, while the normal branch
                                // builds one from the package.
                                this.mediaFileBundle = MediaFileBundle.Empty;
                                Action action = () =>
                                {
                                    this.mainLoadingAsset.displayText = LoadFile_LoadingFiles;
                                };
                                if (this.invokeRequired)
                                {
                                    Application.Current.Dispatcher.Invoke(action);
                                }
                                else
                                {
                                    action();
                                }
                            }
                            else if (noContent && assetPackage.subtitles.Count() > 0 && !inDevMode)
                            {
                                // a mxf assetpackage with only output profile tag
                                // in non-dev mode
                                Action action = () =>
                                {
                                    this.mainLoadingAsset.displayText = LoadFile_LoadingFiles_SubtitleLoading;
                                };
                                if (this.invokeRequired)
                                {
                                    Application.Current.Dispatcher.Invoke(action);
                                }
                                else
                                {
                                    action();
                                }
                            }
                            else
                            {
                                // No content but not the subtitle-only case: either dev mode, or a
                                // package with no subtitles either; only the text changes and the
                                // bundle stays as it was.
                                if (noContent)
                                {
                                    Action action = () =>
                                    {
                                        this.mainLoadingAsset.displayText = LoadFile_LoadingFiles;
                                    };
                                    if (this.invokeRequired)
                                    {
                                        Application.Current.Dispatcher.Invoke(action);
                                    }
                                    else
                                    {
                                        action();
                                    }
                                }
                                else
                                {
                                    // A main playlist with videos shows the video display; an
                                    // audio-only playlist shows the waveform in its place.
                                    if (!assetPackage.originalMainPlaylist.VideoList.IsNullOrEmpty())
                                    {
                                        this.videoDisplayControls.ShowVideoDisplaySource();
                                        this.videoDisplayControls.HideAudioWaveform();
                                    }
                                    else
                                    {
                                        this.videoDisplayControls.HideVideoDisplaySource();
                                        this.videoDisplayControls.ShowAudioWaveform();
                                    }

                                    this.mediaFileBundle = MediaFileBundle.Parse(assetPackage);
                                }
                            }
                            this.mainFileDuration = new TimeSpan();
                            this.mainFileTotalFrame = 0;

                            this.OutputProfileNo = 0;
                            this.Timebase = default;

                            this.mainFileDuration = new TimeSpan();
                            // As in OpenFile: ESC during the player's load cancels it (CancelOpeningFile).
                            this.loadingDialogState = LoadingDialogState.LOADING_FILE;
                            // The 180-second timeout retry happens at most once: after the first
                            // timeout firstLoadTime is false, so the second attempt waits until
                            // the task completes or is cancelled.
                            var firstLoadTime = true;
                            var startTimeoutWatch = new Stopwatch();
                            bool timeout;
                            // Each pass restarts the stopwatch and load timestamps; the loop
                            // repeats only when the first attempt timed out.
                            do
                            {
                                startTimeoutWatch.Restart();
                                timeout = false;

                                this.assetPackage_StartLoadTime = DateTime.Now;
                                this.assetPackage_DoneLoadTime = null;
                                assetPackage.backupFileLastDirectory = null;
                                // backupFileLastDirectory is set to the playlist's folder only
                                // when that path exists as a local file, and stays null for URLs.
                                var assetPackageOriginalMainPlaylistPath = assetPackage.originalMainPlaylist?.Path;
                                if (assetPackageOriginalMainPlaylistPath is not null && File.Exists(assetPackageOriginalMainPlaylistPath))
                                {
                                    assetPackage.backupFileLastDirectory = Path.GetDirectoryName(assetPackageOriginalMainPlaylistPath);
                                }
                                loadFileProcessingStatistics.HlsSetFileNameStartTime = DateTime.Now;
                                // The HLS set-file timing measures only starting the task, not its
                                // completion, which the polling loop below waits for.
                                var setFileNameTask = this.SetFileNameAsync(assetPackage, isGUIMode(), "Loading file, please be patient", 1000, paramList);
                                loadFileProcessingStatistics.HlsSetFileNameDoneTime = DateTime.Now;
                                loadFileProcessingStatistics.HlsSetFileNameTime = loadFileProcessingStatistics.HlsSetFileNameDoneTime - loadFileProcessingStatistics.HlsSetFileNameStartTime;

                                SetAudioStartOffset(assetPackage.audioDelay);

                                // Polls every 100 ms; a cancel breaks out at once, without waiting
                                // for the task, and the check after the loop ends the work.
                                while (!setFileNameTask.IsCompleted)
                                {
                                    Thread.Sleep(100);

                                    if (cancelLoad)
                                    {
                                        loadFileResult.ErrMsgs.Add("Load file is cancelled in playlist initialization");
                                        break;
                                    }

                                    if (firstLoadTime)
                                    {
                                        // Example: 181 seconds into the first attempt, the dialog
                                        // shows the retry text, both pending loads are cancelled,
                                        // files are unloaded and the do-while starts a second
                                        // attempt.
                                        if (startTimeoutWatch.IsRunning && startTimeoutWatch.Elapsed.TotalSeconds > 180)
                                        {
                                            firstLoadTime = false;
                                            timeout = true;
                                            Action action = () =>
                                            {
                                                this.mainLoadingAsset.displayText = Loading_RetryingLoadingFiles;
                                            };
                                            if (this.invokeRequired)
                                            {
                                                Application.Current.Dispatcher.Invoke(action);
                                            }
                                            else
                                            {
                                                action();
                                            }
                                            this.CancelSetFileNameAsync(false);
                                            this.CancelLoadStreamAsync();

                                            this.UnloadFiles();
                                            break;
                                        }
                                    }
                                }

                                if (timeout)
                                {
                                    // Each timeout is exported as an exception report with the
                                    // package attached, then the load is retried.
                                    IXVELIO.Util.ExceptionExporter.Instance().ExportException("timeout", new Exception("Load time took more than 180 seconds, abort and retry"), new Dictionary<string, object> { { "assetPackage", assetPackage } }, new StackTrace());
                                }
                            } while (timeout);


                            // Also reached when the cancel came through CancelOpeningFile, which
                            // set cancelLoad during the polling.
                            if (cancelLoad)
                            {
                                loadFileResult.ErrMsgs.Add("Load file is cancelled");
                                this.loadingDialogState = LoadingDialogState.CLOSED;

                                return;
                            }

                            // Timekeeping starts once the player has taken the file, and is
                            // started again after the waveform setup.
                            activityLogger.StartTimekeeping();

                            Action timelineAction = () =>
                            {
                                if (isGUIMode())
                                {
                                    // track bar list on tile clicked repositions cursor on timeline tracks bars
                                    this.mainTimelineControl.TrackBarListOnTileClicked = (timeOffsetFromTimelineTrackOrigin, effectiveDuration) =>
                                    {
                                        if (effectiveDuration < TimeSpan.FromSeconds(4.005))
                                        {
                                            // Clips shorter than 4.005 seconds are measured from
                                            // trackBarMainFile.XtoSec(0), longer ones from the
                                            // track origin. Example: at 24 fps, a click at 2.5 s
                                            // with XtoSec(0) 0.5 seeks to frame 48.
                                            this.Search(0, 0, 0, 0, SearchTC_Mode.FRAME, (long)((timeOffsetFromTimelineTrackOrigin.TotalSeconds - trackBarMainFile.XtoSec(0)) * FrameRate));
                                        }
                                        else
                                        {
                                            this.Search(0, 0, 0, 0, SearchTC_Mode.FRAME, (long)(timeOffsetFromTimelineTrackOrigin.TotalSeconds * FrameRate));
                                        }
                                    };
                                    // The listener is attached on each load, in GUI mode only.
                                    this.trackBarList.AddMainTimelineControlListener(this.mainTimelineControl);
                                }
                            };
                            if (this.invokeRequired)
                            {
                                Application.Current.Dispatcher.Invoke(timelineAction);
                            }
                            else
                            {
                                timelineAction();
                            }

                            // (re)load subtitles
                            loadFileProcessingStatistics.HlsPrepareSubtitleTrackListStartTime = DateTime.Now;
                            List<Subtitles.Track> subtitleTrackList = null;
                            // Subtitle tracks are built only when the player reports the file
                            // loaded, subtitles exist and the package is not empty; an empty list
                            // becomes null.
                            if (isLoaded && subtitles != null && assetPackage.IsNotEmpty())
                            {
                                var list = PrepareSubtitleTrackListFromAssetPackage(assetPackage);
                                subtitleTrackList = !list.IsNullOrEmpty() ? list : null;
                            }
                            loadFileProcessingStatistics.HlsPrepareSubtitleTrackListDoneTime = DateTime.Now;
                            loadFileProcessingStatistics.HlsPrepareSubtitleTrackListTime = loadFileProcessingStatistics.HlsPrepareSubtitleTrackListDoneTime - loadFileProcessingStatistics.HlsPrepareSubtitleTrackListStartTime;

                            // Returns true only when the load was cancelled, telling the caller to
                            // end the work; it returns false otherwise, including when there are
                            // no tracks and the existing tracks are cleared.
                            var prepareSubtitles = new Func<bool>(() =>
                            {
                                subtitles.Initialized = false;
                                if (subtitleTrackList.IsNullOrEmpty())
                                {
                                    subtitles.ClearSubtitleTracks();
                                    subtitles.Reconcile();
                                    // DoEvents lets the UI process the cleared tracks before
                                    // loading carries on.
                                    Application.Current.DoEvents();
                                    return false;
                                }

                                if (cancelLoad)
                                {
                                    loadFileResult.ErrMsgs.Add("Load file is cancelled in prepare subtitles");
                                    this.loadingDialogState = LoadingDialogState.CLOSED;

                                    return true;
                                }

                                this.loadingDialogState = LoadingDialogState.PREPARING_SUBTITLES;

                                Action action = () =>
                                {
                                    this.mainLoadingAsset.displayText = LoadFile_LoadingFiles_SubtitleLoading;
                                };
                                if (this.invokeRequired)
                                {
                                    Application.Current.Dispatcher.Invoke(action);
                                }
                                else
                                {
                                    action();
                                }

                                this.loadingDialogState = LoadingDialogState.INITIALIZING_SUBTITLES;
                                action = () =>
                                {
                                    this.mainLoadingAsset.displayText = LoadFile_LoadingFiles_SubtitleLoading;
                                };
                                if (this.invokeRequired)
                                {
                                    Application.Current.Dispatcher.Invoke(action);
                                }
                                else
                                {
                                    action();
                                }

                                // Falls back to 29.97 when FrameRate is not known yet. SeekTo
                                // turns seconds into a frame: 10 s at 24 fps seeks to frame 240;
                                // subtitleDropFrames is 0 and adds nothing.
                                var subtitleClockFps = FrameRate > 0.0 ? FrameRate : 29.97;
                                var subtitleDropFrames = 0;

                                // Old tracks are cleared first so tracks from the previous file
                                // cannot mix with the new list.
                                subtitles.ClearSubtitleTracks();

                                loadFileProcessingStatistics.HlsInitializeSubtitleTracksStartTime = DateTime.Now;
                                subtitles.InitializeSubtitleTracks(new Subtitles.SubtitleClock()
                                {
                                    SeekTo = (seconds) => Search(0, 0, 0, 0, SearchTC_Mode.FRAME, (long)(seconds * subtitleClockFps + subtitleDropFrames)),
                                    FPS = subtitleClockFps,
                                }, subtitleTrackList);
                                loadFileProcessingStatistics.HlsInitializeSubtitleTracksDoneTime = DateTime.Now;
                                loadFileProcessingStatistics.HlsInitializeSubtitleTracksTime = loadFileProcessingStatistics.HlsInitializeSubtitleTracksDoneTime - loadFileProcessingStatistics.HlsInitializeSubtitleTracksStartTime;

                                return false;
                            });

                            loadFileProcessingStatistics.HlsPrepareSubtitlesStartTime = DateTime.Now;
                            // A cancel here returns before the display setup, waveform and done
                            // tasks run; the work's finally still closes the dialog state.
                            if (prepareSubtitles())
                            {
                                loadFileProcessingStatistics.HlsPrepareSubtitlesDoneTime = DateTime.Now;
                                loadFileProcessingStatistics.HlsPrepareSubtitlesTime = loadFileProcessingStatistics.HlsPrepareSubtitlesDoneTime - loadFileProcessingStatistics.HlsPrepareSubtitlesStartTime;
                                return;
                            }
                            loadFileProcessingStatistics.HlsPrepareSubtitlesDoneTime = DateTime.Now;
                            loadFileProcessingStatistics.HlsPrepareSubtitlesTime = loadFileProcessingStatistics.HlsPrepareSubtitlesDoneTime - loadFileProcessingStatistics.HlsPrepareSubtitlesStartTime;

                            // Reads subtitles.tracks after initialization, so every segment of
                            // every initialized track is passed to the subtitle settings once.
                            foreach (var t in subtitles.tracks)
                            {
                                foreach (var s in t.segments)
                                {
                                    settings.subtitle.UseExtSubTimecodeTrackIfAbsentIfNotEnabled(s);
                                }
                            }


                            if (isGUIMode())
                            {
                                // Display setup runs on the UI thread and only in GUI mode.
                                this.loadingDialogState = LoadingDialogState.PROCESSING_VIDEO_DISPLAY;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    this.videoDisplayControls.Initialize();
                                });
                            }

                            if (isGUIMode())
                            {
                                this.loadingDialogState = LoadingDialogState.PROCESSING_VIDEO_DISPLAY;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    this.videoDisplayControls.SetAttributes(settings.playback);
                                });
                            }

                            Debug.WriteLine("Loaded");

                            // Waveform audio tracks 1 to 7 are collapsed; track 0 is left as it
                            // is.
                            for (var i = 1; i < 8; i++)
                            {
                                this.audioWaveformViewer.AudioTrackMap[i].Visibility = Visibility.Collapsed;
                            }
                            AudioWaveformViewerControl.SetReadyState();
                            this.loadingDialogState = LoadingDialogState.LOADING_AUDIO_WAVEFORM;
                            // The waveform is shown only for a non-empty package and is sized from
                            // mainFileDuration.
                            this.audioWaveformViewer.WaveformVisibility = (!assetPackage.IsEmpty()
                                ? Visibility.Visible
                                : Visibility.Hidden);
                            this.audioWaveformViewer.SetAll(this.mainFileDuration.TotalSeconds);
                            activityLogger.StartTimekeeping();

                            // function_LoadDoneTasks always runs here, while LoadFileDoneTasks
                            // below runs only for a package with main content.
                            this.function_LoadDoneTasks();

                            if (Application.Current != null)
                            {
                                Application.Current.DoEvents();
                            }

                            // currentAssetPackage is the resolved copy when the package was valid
                            // to load, otherwise whatever was current before.
                            if (this.currentAssetPackage.haveMainContent)
                            {
                                this.LoadFileDoneTasks();
                            }
                            // Reaching this point is the only way the load is reported as a
                            // success.
                            isLoadSuccess = true;
                        }
                        catch (Exception e)
                        {
                            Log.Instance.AddAccessToFile(e.Message);
                            Log.Instance.AddAccessToFile(e.StackTrace);
                            // Logs the error, then rethrows to the dialog runner, which rethrows it
                            // here; the outer catch records the message and the finally reports it.
                            throw;
                        }

                        finally
                        {
                            // Runs on success, cancel and exception alike: records the total time,
                            // closes the dialog state and copies cancelLoad into the result.
                            loadFileProcessingStatistics.EndTime = DateTime.Now;
                            loadFileProcessingStatistics.TotalTime = loadFileProcessingStatistics.EndTime - loadFileProcessingStatistics.StartTime;

                            loadingDialogState = LoadingDialogState.CLOSED;
                            loadFileResult.Cancelled = cancelLoad;
                        }
                        this.loadingDialogState = LoadingDialogState.CLOSED;
                    },
                workFinish: loadingAsset =>
                {
                    // Clears the dialog reference once the dialog's work has finished.
                    this.mainLoadingAsset = null;
                },
                sMessage: assetPackage.isNetworkStream
                    ? "Loading network stream from URL ... Press ESCAPE to cancel."
                    : null,
                cancelMethod: loadingAsset => CancelOpeningFile(loadingAsset)
                );


                // Requery makes commands re-check whether they can run now that the load has
                // ended.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    CommandManager.InvalidateRequerySuggested();
                });

                base.OnPropertyChanged(nameof(loadFileFinished));

                // isLoadSuccess stays false for every early return inside the work, so those
                // become failures unless they were cancels.
                loadFileResult.Success = isLoadSuccess;

                return loadFileResult;
            }
            catch (Exception e)
            {
                // An exception from the work or the dialog lands here: loadStart is cleared and
                // the message is added for the error box in the finally block.
                this.loadStart = false;
                loadFileResult.ErrMsgs.Add(e.Message);
                Log.Instance.AddAccessToFile(e.Message);
                Log.Instance.AddAccessToFile(e.StackTrace);
                return loadFileResult;
            }
            finally
            {
                // The after-load event fires for every path, including early returns before the
                // work started.
                this.PropertyChanged -= ocxStatusChangedHandler;
                // Fire the event
                OnAfterLoadFileEvent(loadFileResult, loadFileProcessingStatistics);

                inClearTrackBarState = false;

                // Closes a dialog still open after an exception; any error from Close is ignored.
                if (mainLoadingAsset is not null)
                {
                    try
                    {
                        mainLoadingAsset.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                this.mainLoadingAsset = null;
                // loadStart is cleared on every exit, so a later Load is no longer refused as
                // already started.
                this.loadStart = false;

                // Cleanup and the error box are only for real failures: not cancelled and not
                // already reported to the user.
                if (!loadFileResult.Success && !loadFileResult.Cancelled && !errorExceptionByUsers)
                {
                    // try to cleanup if load file failed
                    try
                    {
                        this.UnloadFiles();
                    }
                    catch (Exception)
                    {
                    }

                    if (isGUIMode())
                    {
                        // assetPackage may be the resolved copy here; a null package counts as
                        // local.
                        var isNetworkStream = assetPackage?.isNetworkStream ?? false;
                        var errMsg = string.Join(Environment.NewLine, loadFileResult.ErrMsgs);
                        // Without collected messages a generic one is used; for streams the URL
                        // hint is added only when no error code was set.
                        if (errMsg.IsNullOrEmpty())
                        {
                            if (isNetworkStream)
                            {
                                errMsg = "Failed to load network stream.";
                                if (loadFileResult.ErrCode is null)
                                {
                                    errMsg += Environment.NewLine + "Please check network stream URL is valid and accessible.";
                                }
                            }
                            else
                            {
                                errMsg = "Failed to load asset package.";
                            }
                        }

                        if (!errMsg.IsNullOrEmpty())
                        {
                            // The box is owned by the main window, and its title follows the
                            // stream or package case.
                            MessageBox.Show(Application.Current.MainWindow, errMsg, isNetworkStream ? "Failed to load network stream" : "Failed to load asset package", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a raw detection JSON string into one display line per language; empty input or a
        /// failed parse gives null.
        /// </summary>
        public string GetLinguaLangDetectionResultDisplayString(string rawJsonResult)
        {
            if (rawJsonResult.IsNullOrEmpty())
            {
                return null;
            }
            var result = LinguaLangDetectionResult.Parse(rawJsonResult);
            if (result is null)
            {
                return null;
            }
            return GetLinguaLangDetectionResultDisplayString(result);
        }

        /// <summary>
        /// Lists the dominant language first, then the others, one per line; null when no language
        /// is present. Example: probability_percentage 0.5 shows as "(50%)".
        /// </summary>
        private string GetLinguaLangDetectionResultDisplayString(LinguaLangDetectionResult result)
        {
            if (result is null)
            {
                return null;
            }
            var data = result.data;
            if (data is null)
            {
                return null;
            }
            var allLanguages = new List<LinguaLangDetectionResult.LangDetectedEntry>();
            if (data.dominantLanguage is not null)
            {
                allLanguages.Add(data.dominantLanguage);
            }
            if (!data.otherLanguages.IsNullOrEmpty())
            {
                allLanguages.AddRange(data.otherLanguages);
            }
            if (allLanguages.IsNullOrEmpty())
            {
                return null;
            }

            return allLanguages
                .Select(l => $"{l.language.FirstLetterToUpperCase()} ({(l.probability_percentage * 100)}%)")
                .sJoin(Environment.NewLine);
        }

        /// <summary>
        /// Writes detected languages back into the external subtitle metadata and raises change
        /// events only when at least one result succeeded.
        /// </summary>
        private void Subtitles_SubtitleLangsDetectedEvent(object sender, Subtitles.SubtitleLangsDetectedEventArgs e)
        {
            var langDetectionResults = e.results;
            if (langDetectionResults.IsNullOrEmpty())
            {
                return;
            }
            if (this.assetMetadata is null)
            {
                return;
            }
            var externalSubtitles = this.assetMetadata.externalSubtitles;
            if (externalSubtitles.IsNullOrEmpty())
            {
                return;
            }
            var external_subtitlesCount = externalSubtitles.Count;

            // Reuses the existing state list or starts a new one; it is stored back after the
            // loop, so the first detection creates the list.
            var states = this.externalSubtitlesLanguageDetectionStates ?? new List<ExternalSubtitlesLanguageDetectionState>();
            var hasChange = false;
            var changedEventArgs = new ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs()
            {
                LanguageDetectionResults = new()
            };

            foreach (var langDetected in langDetectionResults)
            {
                var trackNo = langDetected.trackNumber;
                // Results for track numbers at or beyond the external subtitle count are skipped
                // and get no state.
                if (trackNo >= external_subtitlesCount)
                {
                    // invalid track number (should not happen)
                    continue;
                }

                // At most one state per track number; a repeated result for a track updates the
                // same state.
                var state = states.FirstOrDefault(s => s.TrackNo == trackNo);
                if (state is null)
                {
                    state = new ExternalSubtitlesLanguageDetectionState
                    {
                        TrackNo = trackNo,
                    };
                    states.Add(state);
                }

                // A failed detection is still marked COMPLETED but leaves detectedLanguage
                // unchanged and does not count as a change.
                state.State = LanguageDetectionState.COMPLETED;

                if (langDetected.success)
                {
                    var detectedLanguageStr = GetLinguaLangDetectionResultDisplayString(langDetected.rawJsonResult);
                    // The stored value is the display string, which may be null when the raw JSON
                    // did not parse.
                    externalSubtitles[trackNo].detectedLanguage = detectedLanguageStr;
                    changedEventArgs.LanguageDetectionResults.Add(new ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs.LanguageDetectionResult
                    {
                        TrackIdx = trackNo,
                        DetectedLanguage = detectedLanguageStr,
                    });
                    hasChange = true;
                }
            }

            this.externalSubtitlesLanguageDetectionStates = states;

            // Validation runs only for the main instance; both events are raised for any instance
            // with a change.
            if (hasChange)
            {
                if (!notForMainInstance)
                {
                    ValidationManager.Instance.ValidateExternalSubtitles();
                }
                onExternalSubtitlesLanguageDetectionStateChanged();
                onExternalSubtitlesLanguageDetectionInAssetMetadataChanged(changedEventArgs);
            }
        }
    }
}
