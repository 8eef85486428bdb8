/*
 * Turns the native player's state into bindable collections and properties, and sends UI actions
 * back to the native player held in _AXPlayer. RefreshAudioTracksInfo rebuilds the track list from
 * the physical track count. It then calls HandleAudioTracksSelection, so that the single or
 * multiple selection setting in AppSettingsManager is applied to the new list.
 * RefreshAudioChannelsInfo and RefreshAudioChannels build the per-channel layout labels and the
 * meter/routing Channel objects. The waveform zoom and scroll, language detection, export and
 * media match members mostly pass their calls through to _AXPlayer, raising PropertyChanged or
 * scroll events when values change. Nested classes hold event arguments, frame-keyed event
 * records, playback statistics, audio devices and per-channel routing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.LanguageDetection;
using CommonControls.Code.MainPlayer.Diagnostics;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Data
{
    public unsafe partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds a new TrackInfo for each index from 0 to audioPhysicalTrackCount-1 and fills its
        /// description from GetAudioTrackInfo. A track starts active unless forFileLoaded is false
        /// and an old entry with the same trackNo is inactive. Example: old tracks 0 and 1 with 1
        /// inactive, new count 3, forFileLoaded false gives 0 active, 1 inactive, 2 active (no old
        /// entry). With forFileLoaded true, all three start active.
        /// </summary>
        public void RefreshAudioTracksInfo(bool forFileLoaded = false, AssetPackage assetPackage = null)
        {
            // Taken before the assignment at the end of the method replaces the collection, so the
            // old active flags can still be read.
            ObservableCollection<AudioTracksInfo.TrackInfo> currentTracks = this.currentAudioTracksInfo.tracks;

            ObservableCollection<AudioTracksInfo.TrackInfo> newTracks = new ObservableCollection<AudioTracksInfo.TrackInfo>();
            for (int i = 0; i < this.audioPhysicalTrackCount; i++)
            {
                AudioTracksInfo.TrackInfo audioTrack = new AudioTracksInfo.TrackInfo();
                audioTrack.trackNo = i;
                audioTrack.description = this.GetAudioTrackInfo(i, assetPackage);

                bool isActive = true;
                if (!forFileLoaded)
                {
                    // Matched by trackNo rather than list position; a null old collection or no
                    // match leaves the track active.
                    var currentTrack = currentTracks?.FirstOrDefault(t => t.trackNo == i);
                    if (currentTrack != null)
                    {
                        isActive = currentTrack.isActive;
                    }
                }

                audioTrack.isActive = isActive;
                newTracks.Add(audioTrack);
            }
            // The whole collection is replaced rather than edited in place, so the lookups above
            // never read a half-built list.
            this.currentAudioTracksInfo.tracks = newTracks;
            // Must come after the assignment because it reads currentAudioTracksInfo.tracks; in
            // single-selection mode it disables every active track after the first.
            this.HandleAudioTracksSelection();

            // Channel active state is refreshed only after the track selection is settled, then
            // the count properties are re-announced for bindings.
            this.RefreshAudioChannelsActiveState();
            this.OnPropertyChanged(nameof(this.audioTrackCount));
            this.OnPropertyChanged(nameof(this.audioInputChannelsCount));
            this.OnPropertyChanged(nameof(this.audioOutputChannelsCount));
            this.OnPropertyChanged(nameof(this.audioMixedChannelsCount));
        }

        /// <summary>
        /// Gives each input channel a layout label taken from the asset metadata. All audios'
        /// channel_layout strings are split on commas and concatenated in order. Example: layouts
        /// "L, R" and "--" with audioInputChannelsCount 4 give "L", "R", null, null: " R" is
        /// trimmed, "--" becomes null, and index 3 has no entry.
        /// </summary>
        private void RefreshAudioChannelsInfo()
        {
            // Without metadata the channel info is cleared; the change notification at the end
            // still fires in both branches.
            if (this.assetMetadata == null)
            {
                this.currentAudioChannelsInfo.Clear();
            }
            else
            {
                List<string> channelLayouts = this.assetMetadata.audios
                    .SelectMany(a => a.channel_layout.Split(','))
                    .ToList();

                ObservableCollection<AudioChannelsInfo.ChannelInfo> newChannels = new ObservableCollection<AudioChannelsInfo.ChannelInfo>();
                // The loop is bounded by audioInputChannelsCount, not by the layout list, so
                // missing entries become null and surplus entries are ignored.
                for (int i = 0; i < this.audioInputChannelsCount; i++)
                {
                    AudioChannelsInfo.ChannelInfo audioChannel = new AudioChannelsInfo.ChannelInfo();
                    audioChannel.channelNo = i;
                    string channelLayout = channelLayouts.Count > i ? channelLayouts.ElementAt(i).Trim() : "";
                    // "--" is matched case-insensitively and, like an empty entry, ends up as
                    // null, so "no layout" always appears as null.
                    if (string.Equals(channelLayout, "--", StringComparison.OrdinalIgnoreCase))
                    {
                        channelLayout = "";
                    }
                    if (channelLayout.Length <= 0)
                    {
                        channelLayout = null;
                    }
                    audioChannel.channelLayout = channelLayout;
                    newChannels.Add(audioChannel);
                }
                this.currentAudioChannelsInfo.channels = newChannels;
            }
            this.OnPropertyChanged(nameof(this.currentAudioChannelsInfo));
        }

        /// <summary>
        /// Grows audioChannels until it holds audioMeterCurrentChannelsCount entries; it never
        /// removes entries. Existing entries keep their settings, and only missing indices are
        /// appended. Each appended channel i routes from data channel i when i is below
        /// AUDIO_OUTPUT_CHANNEL_MAX, otherwise it gets no data channel. A null list leaves
        /// everything untouched, including the meter values.
        /// </summary>
        private void RefreshAudioChannels()
        {
            if (this.audioChannels == null)
            {
                return;
            }

            for (int i = 0; i < this.audioMeterCurrentChannelsCount; i++)
            {
                // Entries are appended in ascending order, so the channel added at step i lands at
                // index i and its ChannelNo matches its position.
                if (i >= this.audioChannels.Count)
                {
                    Channel audioChannel = new Channel(this);
                    audioChannel.ChannelNo = i;
                    if (i < AUDIO_OUTPUT_CHANNEL_MAX)
                    {
                        audioChannel.DataChannelNo = new List<int>() { i };
                    }
                    else
                    {
                        audioChannel.DataChannelNo = null;
                    }
                    this.audioChannels.Add(audioChannel);
                }
            }

            // Every channel's meter value is reset, including entries beyond the current meter
            // count.
            for (int i = 0; i < this.audioChannels.Count; i++)
            {
                this.audioChannels[i].DbValue = null;
            }
        }

        /// <summary>
        /// Flips one track between enabled and disabled and mirrors the result in its isActive
        /// flag; a null track is ignored. In multi-selection mode only that track changes. In
        /// single-selection mode, enabling a track also calls DisableAudioTrack for every other
        /// track in currentAudioTracksInfo. Disabling a track never enables another one.
        /// </summary>
        public void ToggleAudioTrack(AudioTracksInfo.TrackInfo audioTrack)
        {
            if (audioTrack == null)
            {
                return;
            }

            var currentAppSettings = AppSettingsManager.Instance;
            if (currentAppSettings.data.general.enableAudioTracksMultiSelection)
            {
                if (audioTrack.isActive)
                {
                    this.DisableAudioTrack(audioTrack.trackNo);
                    audioTrack.isActive = false;
                }
                else
                {
                    this.EnableAudioTrack(audioTrack.trackNo);
                    audioTrack.isActive = true;
                }
            }
            else
            {
                if (audioTrack.isActive)
                {
                    this.DisableAudioTrack(audioTrack.trackNo);
                    audioTrack.isActive = false;
                }
                else
                {
                    this.EnableAudioTrack(audioTrack.trackNo);
                    audioTrack.isActive = true;

                    var tracks = this.currentAudioTracksInfo?.tracks;
                    if (!tracks.IsNullOrEmpty())
                    {
                        foreach (var track in tracks)
                        {
                            // The object casts force a reference comparison, so only this exact
                            // TrackInfo instance is skipped, whatever equality the type defines.
                            if ((object)track == (object)audioTrack)
                            {
                                continue;
                            }
                            this.DisableAudioTrack(track.trackNo);
                        }
                    }
                }
            }

            // Raised in every non-null path so that bindings re-read the track state after the
            // toggle.
            this.OnPropertyChanged(nameof(this.currentAudioTracksInfoHasChanged));
        }

        /// <summary>
        /// In single-selection mode keeps the first active track in list order and calls
        /// DisableAudioTrack for each later active track. Example: active flags [false, true, true,
        /// true] disable tracks 2 and 3 and keep track 1. In multi-selection mode nothing changes
        /// and no notification is raised.
        /// </summary>
        public void HandleAudioTracksSelection()
        {
            var currentAppSettings = AppSettingsManager.Instance;

            bool multiSelection = currentAppSettings.data.general.enableAudioTracksMultiSelection;
            bool hasChanged = false;

            if (!multiSelection)
            {
                var tracks = this.currentAudioTracksInfo?.tracks;
                if (!tracks.IsNullOrEmpty())
                {
                    // Becomes true at the first active track; every active track seen after that
                    // is disabled.
                    bool toggler = false;
                    foreach (var track in tracks)
                    {
                        if (track.isActive)
                        {
                            if (!toggler)
                            {
                                toggler = true;
                            }
                            else
                            {
                                this.DisableAudioTrack(track.trackNo);
                                hasChanged = true;
                            }
                        }
                    }
                }
            }

            // Listeners are notified only when at least one track was disabled.
            if (hasChanged)
            {
                this.OnPropertyChanged(nameof(this.currentAudioTracksInfo));
            }
        }

        /// <summary>
        /// Returns the native result code unchanged.
        /// </summary>
        public int ExtractMXFEssence(string sInputFile, int iType, string sDecryptionKey, string sOutputFile)
        {
            return _AXPlayer.ExtractMxfEssence(sInputFile, iType, sDecryptionKey, sOutputFile);
        }

        /// <summary>
        /// Each of these methods returns the value of its assignment expression, so the Enable
        /// methods return DefaultAssetsErrorsLogInterval and the Disable methods return 0. The
        /// Disable methods write an interval of 0.
        /// </summary>
        public int EnableWaveformLogError()
        {
            return _AXPlayer.WaveformLogErrorInterval = DefaultAssetsErrorsLogInterval;
        }
        public int DisableWaveformLogError()
        {
            return _AXPlayer.WaveformLogErrorInterval = 0;
        }
        public int EnableVectorscopeLogError()
        {
            return _AXPlayer.VectorscopeLogErrorInterval = DefaultAssetsErrorsLogInterval;
        }
        public int DisableVectorscopeLogError()
        {
            return _AXPlayer.VectorscopeLogErrorInterval = 0;
        }

        /// <summary>
        /// Sends the zoom action to the native player as its integer value. It then re-reads the
        /// scroll range of the affected bar and raises that bar's scroll event, so scrollbars
        /// follow the new zoom. The two horizontal zoom actions refresh the horizontal bar; every
        /// other action refreshes the vertical bar. The native result is returned in every case.
        /// </summary>
        public int SetAudioWaveformZoom(AudioWaveformZoom_Action action)
        {
            var iAction = (int)action;
            var hasChanged = _AXPlayer.SetAudioWaveformZoom(iAction);
            if (action == AudioWaveformZoom_Action.HorzZoomOut || action == AudioWaveformZoom_Action.HorzZoomIn)
            {
                var scrollInfo = this.GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar.Horz);
                if (scrollInfo != null)
                {
                    this.FireEvent_AudioWaveformScrollInfo(scrollInfo, AudioWaveformScrollInfo_Bar.Horz);
                    return hasChanged;
                }
            }
            else
            {
                var scrollInfo = this.GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar.Vert);
                if (scrollInfo != null)
                {
                    this.FireEvent_AudioWaveformScrollInfo(scrollInfo, AudioWaveformScrollInfo_Bar.Vert);
                }
            }
            return hasChanged;
        }
        /// <summary>
        /// The three values start at 0 and are filled by reference by the native call. A new object
        /// is returned every time, so callers receive a non-null value.
        /// </summary>
        public AudioWaveformScrollInfo GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar bar)
        {
            var iBar = (int)bar;
            int minRange = 0;
            int maxRange = 0;
            int pageSize = 0;
            _AXPlayer.GetAudioWaveformScrollInfo(iBar, ref minRange, ref maxRange, ref pageSize);
            return new AudioWaveformScrollInfo()
            {
                minRange = minRange,
                maxRange = maxRange,
                pageSize = pageSize
            };
        }
        /// <summary>
        /// Horz raises the horizontal event, and any other bar value raises the vertical event.
        /// </summary>
        public void FireEvent_AudioWaveformScrollInfo(AudioWaveformScrollInfo scrollInfo, AudioWaveformScrollInfo_Bar bar)
        {
            var args = new AudioWaveformScrollInfoEventArgs()
            {
                audioWaveformScrollInfo = scrollInfo
            };
            if (bar == AudioWaveformScrollInfo_Bar.Horz)
            {
                this.OnAudioWaveformsHorizontalScrollChanged(args);
            }
            else
            {
                this.OnAudioWaveformsVerticalScrollChanged(args);
            }
        }
        /// <summary>
        /// Passes the click position and action, as an integer, to the native player and returns
        /// its result.
        /// </summary>
        public int OnAudioWaveformClicked(AudioWaveformClicked_Action action, int x, int y)
        {
            var iAction = (int)action;
            return _AXPlayer.OnAudioWaveformClicked(iAction, x, y);
        }
        /// <summary>
        /// The setter compares against the value read back from the native player, so writing the
        /// current position neither calls the setter nor raises a notification.
        /// </summary>
        public int AudioWaveformHorzScrollPos
        {
            get => _AXPlayer.AudioWaveformHorzScrollPos; set
            {
                if (this.AudioWaveformHorzScrollPos == value)
                {
                    return;
                }
                _AXPlayer.AudioWaveformHorzScrollPos = value;
                this.OnPropertyChanged(nameof(this.AudioWaveformHorzScrollPos));
            }
        }
        public int AudioWaveformVertScrollPos
        {
            get => _AXPlayer.AudioWaveformVertScrollPos; set
            {
                if (this.AudioWaveformVertScrollPos == value)
                {
                    return;
                }
                _AXPlayer.AudioWaveformVertScrollPos = value;
                this.OnPropertyChanged(nameof(this.AudioWaveformVertScrollPos));
            }
        }

        /// <summary>
        /// The native flag is an int: 0 reads as false and any other value as true; writes store 1
        /// or 0.
        /// </summary>
        public bool EnableLanguageDetect
        {
            get => _AXPlayer.EnableLanguageDetect == 0 ? false : true;
            set
            {
                if (this.EnableLanguageDetect == value)
                {
                    return;
                }
                _AXPlayer.EnableLanguageDetect = value ? 1 : 0;
                this.OnPropertyChanged(nameof(this.EnableLanguageDetect));
            }
        }

        private ObservableCollection<string> _languageDetectionModelNames;
        public ObservableCollection<string> languageDetectionModelNames
        {
            get => this._languageDetectionModelNames;
            set
            {
                // For a collection this is a reference comparison, so assigning a new collection
                // with the same names still notifies.
                if (object.Equals(this._languageDetectionModelNames, value))
                {
                    return;
                }
                this._languageDetectionModelNames = value;
                this.OnPropertyChanged(nameof(this.languageDetectionModelNames));
            }
        }

        private string _languageDetectionDefaultModelName;
        public string languageDetectionDefaultModelName
        {
            get => this._languageDetectionDefaultModelName;
            set
            {
                // Compared ordinally and case-sensitively, so a change of letter case counts as a
                // change.
                if (string.Equals(this._languageDetectionDefaultModelName, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._languageDetectionDefaultModelName = value;
                this.OnPropertyChanged(nameof(this.languageDetectionDefaultModelName));
            }
        }

        /// <summary>
        /// Asks WhisperApiManager for the models under the installed path; the path is null when no
        /// installed state exists. A null result gives an empty list. The names are assigned first
        /// because NormalizeWhisperModelName reads them, with the previous default passed as its
        /// third argument.
        /// </summary>
        public void RefreshLanguageDetectionModelNames()
        {
            var data = WhisperApiManager.GetWhisperModelList(
                    this.languageDetectionAPIInstalledState?.InstallPath,
                    Log.Instance);

            List<string> modelNames = data?.availableModels ?? new List<string>();
            this.languageDetectionModelNames = new ObservableCollection<string>(modelNames);
            this.languageDetectionDefaultModelName = WhisperApiManager.NormalizeWhisperModelName(
                        data?.defaultModel,
                        this.languageDetectionModelNames,
                        this.languageDetectionDefaultModelName);
        }

        /// <summary>
        /// Normalizes the requested model name against the known names and default before the
        /// native call; all other parameters are passed through unchanged, and the native result
        /// code is returned.
        /// </summary>
        public int SetLanguageDetectParams(int startOffsetPercent, string modelName, double confidenceThreshold = 0.5, int maxNoOfInstances = 1, int maxDurationSec = 3600, int cpuThreadPercent = 20)
        {
            var normalizedModelName = WhisperApiManager.NormalizeWhisperModelName(
                modelName,
                this.languageDetectionModelNames,
                this.languageDetectionDefaultModelName);

            return _AXPlayer.SetLanguageDetectParams(startOffsetPercent, normalizedModelName, confidenceThreshold, maxNoOfInstances, maxDurationSec, cpuThreadPercent);
        }

        /// <summary>
        /// Kept only in this wrapper; nothing shown here forwards it to the native player.
        /// </summary>
        private bool _enableTextLanguageDetect;
        public bool enableTextLanguageDetect
        {
            get => this._enableTextLanguageDetect;
            set
            {
                if (this._enableTextLanguageDetect == value)
                {
                    return;
                }
                this._enableTextLanguageDetect = value;
                this.OnPropertyChanged(nameof(this.enableTextLanguageDetect));
            }
        }

        /// <summary>
        /// Cancels any running export before starting a new one. A null width or height is sent as
        /// -1. The result string is passed by reference and then discarded, and the last argument
        /// is 0x10000 (65536).
        /// </summary>
        public int transcodeVideo_ExportAs(int? width, int? height, string exportIniDir, string profileName, string outputFilename)
        {
            this.transcodeVideo_CancelExport();

            const int line_size = 0x10000;
            string result = null;
            return this._AXPlayer.ExportAs(width ?? -1, height ?? -1, exportIniDir, profileName, outputFilename, ref result, line_size);
        }
        /// <summary>
        /// Returns true only when the native cancel returns 0.
        /// </summary>
        public bool transcodeVideo_CancelExport()
        {
            return this._AXPlayer.CancelExport() == 0;
        }
        public int transcodeVideo_GetExportStatus()
        {
            return _AXPlayer.GetExportStatus();
        }
        /// <summary>
        /// Passes 0 as the first native argument together with the two output paths and returns the
        /// native result code.
        /// </summary>
        public int StartMediaMatchAnalysis(string source1_OutputFilePath, string source2_OutputFilePath, bool realTime = false)
        {
            return this._AXPlayer.StartMediaMatchAnalysis(0, source1_OutputFilePath, source2_OutputFilePath);
        }
        public int CancelMediaMatchAnalysis()
        {
            return this._AXPlayer.CancelMediaMatchAnalysis();
        }
        /// <summary>
        /// Uses the same int-to-bool mapping as EnableLanguageDetect: a native 0 is false, and
        /// writes store 1 or 0.
        /// </summary>
        public bool MediaMatch_SyncEnable
        {
            get => this._AXPlayer.MediaMatchSyncEnable == 0 ? false : true;
            set
            {
                if (this.MediaMatch_SyncEnable == value)
                {
                    return;
                }
                this._AXPlayer.MediaMatchSyncEnable = value ? 1 : 0;
                this.OnPropertyChanged(nameof(this.MediaMatch_SyncEnable));
            }
        }

        public static readonly double VOLUME_STEP = 240.0;

        /// <summary>
        /// CIE 1931 xy chromaticity coordinates of the red, green and blue primaries for the
        /// DCI-P3, BT.709 and BT.2020 gamuts. All three share the D65 white point 0.3127, 0.3290.
        /// </summary>
        public static readonly Dictionary<HDR_PQ_Setting_ColorPrimaryType, HDR_PQ_Setting_ColorPrimaries> HDR_PQ_Setting_ColorPrimariesDict = new Dictionary<HDR_PQ_Setting_ColorPrimaryType, HDR_PQ_Setting_ColorPrimaries>()
        {
            {
                HDR_PQ_Setting_ColorPrimaryType.P3_D65,
                new HDR_PQ_Setting_ColorPrimaries()
                {
                    Red_X = 0.68,
                    Red_Y = 0.32,
                    Green_X = 0.265,
                    Green_Y = 0.69,
                    Blue_X = 0.15,
                    Blue_Y = 0.06,
                    WhitePoint_X = 0.3127,
                    WhitePoint_Y = 0.3290
                }
            },
            {
                HDR_PQ_Setting_ColorPrimaryType.BT709_D65,
                new HDR_PQ_Setting_ColorPrimaries()
                {
                    Red_X = 0.64,
                    Red_Y = 0.33,
                    Green_X = 0.30,
                    Green_Y = 0.60,
                    Blue_X = 0.15,
                    Blue_Y = 0.06,
                    WhitePoint_X = 0.3127,
                    WhitePoint_Y = 0.3290
                }
            },
            {
                HDR_PQ_Setting_ColorPrimaryType.BT2020_D65,
                new HDR_PQ_Setting_ColorPrimaries()
                {
                    Red_X = 0.708,
                    Red_Y = 0.292,
                    Green_X = 0.170,
                    Green_Y = 0.797,
                    Blue_X = 0.131,
                    Blue_Y = 0.046,
                    WhitePoint_X = 0.3127,
                    WhitePoint_Y = 0.3290
                }
            },
        };

        /// <summary>
        /// Reads both scroll bars from the native player and raises both scroll events, each
        /// independently of the other, so that waveform views resynchronize after a mode change.
        /// </summary>
        private void ChangeModeSpecificPropertyValue_overridePattern_nonReplaceablePropertyDetection_detailVersion()
        {
            var audioWaveformHorzScrollInfo = this.GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar.Horz);
            var audioWaveformVertScrollInfo = this.GetAudioWaveformScrollInfo(AudioWaveformScrollInfo_Bar.Vert);
            if (audioWaveformHorzScrollInfo != null)
            {
                this.FireEvent_AudioWaveformScrollInfo(audioWaveformHorzScrollInfo, AudioWaveformScrollInfo_Bar.Horz);
            }
            if (audioWaveformVertScrollInfo != null)
            {
                this.FireEvent_AudioWaveformScrollInfo(audioWaveformVertScrollInfo, AudioWaveformScrollInfo_Bar.Vert);
            }
        }

        /// <summary>
        /// Drops the current asset package reference when switching to file mode.
        /// </summary>
        private void ChangeModeSpecificPropertyValue_file()
        {
            this.currentAssetPackage = null;
        }

        public class LanguageDetectionInAssetMetadataChangedEventArgs : EventArgs
        {
            /// <summary>
            /// 0-based
            /// </summary>
            public int AudioTrackIdx { get; set; }
            public string DetectedLanguage { get; set; }
        }
        public class ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs : EventArgs
        {
            public class LanguageDetectionResult
            {
                /// <summary>
                /// 0-based
                /// </summary>
                public int TrackIdx { get; set; }
                public string DetectedLanguage { get; set; }
            }
            public List<LanguageDetectionResult> LanguageDetectionResults { get; set; }
        }

        public class AudioWaveformScrollInfoEventArgs : EventArgs
        {
            public AudioWaveformScrollInfo audioWaveformScrollInfo { get; set; }
        }
        /// <summary>
        /// One record per frame number; the nullable fields are left null when the event does not
        /// carry that value, and the Description attributes on EventMode give display text.
        /// </summary>
        public class NameDropperData
        {
            public long FrameNo { get; set; }
            public string Timecode { get; set; }
            public enum EventMode
            {
                [Description("Time Temp Crawl")]
                TIME_TEMP_CRAWL = 3,
                [Description("System Logo")]
                SYSTEM_LOGO = 3593,
                [Description("Show Promo")]
                SHOW_PROMO = 3591,
            }
            public EventMode Mode { get; set; }
            public int? TimeTemp { get; set; }
            public int? Crawl { get; set; }
            public int? Animation { get; set; }
            public int? LogoID { get; set; }
            public int? PromoTrigger { get; set; }
            public int? PromoLogoType { get; set; }
            public string ShowID { get; set; }
            public int? EffectType { get; set; }
            public int? EffectSize { get; set; }
            public int? EffectDuration { get; set; }
            public int? Left { get; set; }
            public int? Right { get; set; }
            public int? Top { get; set; }
            public int? Bottom { get; set; }
            public int? PrimeSnipe { get; set; }
        }

        /// <summary>
        /// Keeps datas and a set of their frame numbers in step, so that Add rejects any record
        /// whose FrameNo already exists and the first record wins. Example: adding frames 10, 20,
        /// 10 keeps two records. Add and Clear change both collections in place, so the
        /// collection's own change events fire but PropertyChanged does not.
        /// </summary>
        public class NameDroppers : INotifyPropertyChanged
        {
            /// <summary>
            /// Private index that makes the duplicate check a set lookup instead of a scan of
            /// datas.
            /// </summary>
            private HashSet<long> frameNos
            {
                get => this._frameNos;
                set
                {
                    if (Equals(this._frameNos, value))
                    {
                        return;
                    }
                    this._frameNos = value;
                    this.OnPropertyChanged(nameof(this.frameNos));
                }
            }
            public ObservableCollection<NameDropperData> datas
            {
                get => this._datas;
                set
                {
                    if (Equals(this._datas, value))
                    {
                        return;
                    }
                    this._datas = value;
                    this.OnPropertyChanged(nameof(this.datas));
                }
            }
            public NameDroppers()
            {
                this.frameNos = new HashSet<long>();
                this.datas = new ObservableCollection<NameDropperData>();
            }
            public bool IsFrameNoExist(long frameNo)
            {
                return this.frameNos.Contains(frameNo);
            }
            public void Add(NameDropperData data)
            {
                var frameNo = data.FrameNo;
                if (this.IsFrameNoExist(frameNo))
                {
                    return;
                }
                this.datas.Add(data);
                this.frameNos.Add(frameNo);
            }
            public void Clear()
            {
                this.datas.Clear();
                this.frameNos.Clear();
            }
            /// <summary>
            /// field: targets the event's generated backing field, so subscribers are excluded when
            /// the object is serialized.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                // The local copy means a handler that unsubscribes between the null check and the
                // call cannot cause a null invocation.
                var propertyChanged = this.PropertyChanged;
                propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            private HashSet<long> _frameNos;
            private ObservableCollection<NameDropperData> _datas;
        }

        /// <summary>
        /// Playback counters and frame metadata; each setter raises PropertyChanged only when the
        /// value actually changes, and afd and contentMeta are compared with Equals.
        /// </summary>
        public class Statistics : ObjectWithApplyDefaultValue
        {
            public uint videoFramesDropped
            {
                get => this._videoFramesDropped;
                set
                {
                    if (this._videoFramesDropped == value)
                    {
                        return;
                    }
                    this._videoFramesDropped = value;
                    this.OnPropertyChanged(nameof(this.videoFramesDropped));
                }
            }
            public uint audioFramesDropped
            {
                get => this._audioFramesDropped;
                set
                {
                    if (this._audioFramesDropped == value)
                    {
                        return;
                    }
                    this._audioFramesDropped = value;
                    this.OnPropertyChanged(nameof(this.audioFramesDropped));
                }
            }
            public uint SDIFramesDropped
            {
                get => this._SDIFramesDropped;
                set
                {
                    if (this._SDIFramesDropped == value)
                    {
                        return;
                    }
                    this._SDIFramesDropped = value;
                    this.OnPropertyChanged(nameof(this.SDIFramesDropped));
                }
            }
            public int videoBuffersQueued
            {
                get => this._videoBuffersQueued;
                set
                {
                    if (this._videoBuffersQueued == value)
                    {
                        return;
                    }
                    this._videoBuffersQueued = value;
                    this.OnPropertyChanged(nameof(this.videoBuffersQueued));
                }
            }
            public int audioBuffersQueued
            {
                get => this._audioBuffersQueued;
                set
                {
                    if (this._audioBuffersQueued == value)
                    {
                        return;
                    }
                    this._audioBuffersQueued = value;
                    this.OnPropertyChanged(nameof(this.audioBuffersQueued));
                }
            }
            public AFD afd
            {
                get => this._afd;
                set
                {
                    if (Equals(this._afd, value))
                    {
                        return;
                    }
                    this._afd = value;
                    this.OnPropertyChanged(nameof(this.afd));
                }
            }
            public ContentMeta contentMeta
            {
                get => this._contentMeta;
                set
                {
                    if (Equals(this._contentMeta, value))
                    {
                        return;
                    }
                    this._contentMeta = value;
                    this.OnPropertyChanged(nameof(this.contentMeta));
                }
            }
            private uint _videoFramesDropped;
            private uint _audioFramesDropped;
            private uint _SDIFramesDropped;
            private int _videoBuffersQueued;
            private int _audioBuffersQueued;
            private AFD _afd;
            private ContentMeta _contentMeta;
        }
        /// <summary>
        /// Identifier and display name of one audio device, both compared ordinally so that only a
        /// real change notifies.
        /// </summary>
        public class AudioDevice : ObjectWithApplyDefaultValue
        {
            public string id
            {
                get => this._id;
                set
                {
                    if (string.Equals(this._id, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._id = value;
                    this.OnPropertyChanged(nameof(this.id));
                }
            }
            public string name
            {
                get => this._name;
                set
                {
                    if (string.Equals(this._name, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._name = value;
                    this.OnPropertyChanged(nameof(this.name));
                }
            }
            private string _id;
            private string _name;
        }
        public class AudioDevices : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Only assigning a different list notifies; adding to or removing from the current
            /// list raises nothing.
            /// </summary>
            public List<AudioDevice> devices
            {
                get => this._devices;
                set
                {
                    if (Equals(this._devices, value))
                    {
                        return;
                    }
                    this._devices = value;
                    this.OnPropertyChanged(nameof(this.devices));
                }
            }
            private List<AudioDevice> _devices;
        }

        public partial class Channel : ObjectWithNotifyChanges
        {
            [DefaultValue(default(bool))]
            private bool _IsMute;
            private bool _IsSolo;
            private bool _IsActive;
            private int? _DbValue;
            /// <summary>
            /// 表示するDBの中央値。
            /// </summary>
            private int _DbMid;
            /// <summary>
            /// Source data channels routed to this channel; null or empty means the channel
            /// receives no data.
            /// </summary>
            private List<int> _DataChannelNo;

            /// <summary>
            /// Pushes this channel's routing to the owning wrapper. A muted channel, or one that is
            /// not in solo, is muted. Otherwise a channel with no data sources is set to no data,
            /// and each source is routed to it in turn. Example: ChannelNo 2 with sources [2] calls
            /// SetAudioRouting(2, 2).
            /// </summary>
            public void SetValueToOCX()
            {
                if (this.IsMuteOrNotInSolo)
                {
                    axPlayer.SetAudioRoutingMute(this.ChannelNo);
                }
                else
                {
                    var dataChannelNo = this._DataChannelNo;
                    if (dataChannelNo.IsNullOrEmpty())
                    {
                        axPlayer.SetAudioRoutingNoData(this.ChannelNo);
                    }
                    else
                    {
                        foreach (var channelNo in dataChannelNo)
                        {
                            axPlayer.SetAudioRouting(this.ChannelNo, channelNo);
                        }
                    }
                }
            }
            /// <summary>
            /// Owning wrapper that receives the routing calls made by SetValueToOCX.
            /// </summary>
            private AXPlayerWrapper axPlayer;
        }
    }
}
