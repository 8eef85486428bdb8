// Stand-in for the native Iris video player, the ActiveX control (OCX) behind IrisVideoPlayerLib
// and AxIrisVideoPlayerLib.AxVideoPlayer, which does all playback, metering and licence reporting
// and is not rebuilt here. This plain object takes its place where there is no COM (Mono): it keeps
// the settings it is given, "loads" YUV4MPEG2 (.y4m) video files to answer frame count, size, rate
// and timecodes, moves a position and raises TimecodeUpdate, CueComplete and StatusChanged as it is
// driven. It renders, decodes and measures nothing else (those calls return 1 or report zero), and
// it holds no licence: LicensedOptions always reads 0 and every licence figure is empty.
namespace IrisVideoPlayer
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using IrisVideoPlayerLib;

    public class VideoPlayerStandIn : VideoPlayer
    {
        // The control's StatusChanged codes and PlayState values this stand-in reports.
        private const int StatusError = -1;
        private const int StatusIdle = 0;
        private const int StatusLoadStarted = 1;
        private const int StatusVideoLoaded = 2;
        private const int StatusLoadComplete = 6;
        private const int StatusPlayStateChanged = 8;
        private const int PlayStateStopped = 1;
        private const int PlayStatePaused = 2;
        private const int PlayStatePlaying = 3;

        private int frameWidth;
        private int frameHeight;
        private double displayAspect;
        private long totalFrames;
        private int interlaced;
        private double frameRate;
        private int playState;
        private string playingVideoFile = "";
        private int filesLoaded;
        private long position;
        private long controlTimecodeStart;
        private ulong lastAudioTrackID;

        public event _DVideoPlayerEvents_TimecodeUpdateEventEventHandler TimecodeUpdateEvent;
        public event _DVideoPlayerEvents_CueCompleteEventEventHandler CueCompleteEvent;
        public event _DVideoPlayerEvents_StatusChangedEventEventHandler StatusChangedEvent;
        public event _DVideoPlayerEvents_NameDropperChangedEventEventHandler NameDropperChangedEvent;
        public event _DVideoPlayerEvents_SubtitleReceivedEventEventHandler SubtitleReceivedEvent;
        public event _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler PreProcessedSubtitleProgressEvent;
        public event _DVideoPlayerEvents_AddLogEventEventHandler AddLogEvent;
        public event _DVideoPlayerEvents_AddTimelineEventEventHandler AddTimelineEvent;
        public event _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler LineRangeMarkerChangedEvent;
        public event _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler LoudnessStatusChangedEvent;
        public event _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler LanguageDetectChangedEvent;
        public event _DVideoPlayerEvents_MediaMatchEventEventHandler MediaMatchEvent;
        public event _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler LoudnessStatusChangedEventEx;
        public event _DVideoPlayerEvents_FileDurationChangedEventEventHandler FileDurationChangedEvent;

        /// <summary>
        /// The position moves only within the loaded frames; each move is reported by a
        /// TimecodeUpdate, as the control reports each frame it shows.
        /// </summary>
        public long CurrentPosition
        {
            get { return this.position; }
            set
            {
                // With nothing loaded, totalFrames - 1 is -1, so the clamp gives 0. A
                // TimecodeUpdate is raised even when the value does not change.
                this.position = Math.Max(0, Math.Min(value, this.totalFrames - 1));
                this.RaiseTimecodeUpdate();
            }
        }

        public long NearestPosition
        {
            get { return this.position; }
            // Goes straight to the requested frame, clamped as CurrentPosition is, and reads back
            // the same frame.
            set { this.CurrentPosition = value; }
        }

        /// <summary>
        /// Options are granted only against a licence, and this stand-in holds none: whatever is
        /// asked for, none is granted.
        /// </summary>
        public ulong LicensedOptions
        {
            get { return 0; }
            set { }
        }

        public int Speed { get; set; }
        public int Volume { get; set; }
        public int ReverseField { get; set; }
        public int EnableDirect3d { get; set; }
        public int EnableBluefish { get; set; }
        public int SwapInterlace { get; set; }
        public uint Direct3dDisplayMode { get; set; }
        public int LoopMode { get; set; }
        public long PlayStartFrame { get; set; }
        public long PlayEndFrame { get; set; }
        public int PlayBuffers { get; set; }
        public int Direct3dOverlay { get; set; }
        public int SlowMode { get; set; }
        public int BluefishCardID { get; set; }
        public int BluefishCardChannel { get; set; }
        public int BluefishForceDualCards { get; set; }
        public int BluefishDualLink { get; set; }
        public int BluefishAllowVANC { get; set; }
        public int BluefishCGIRange { get; set; }
        public int BluefishAutoColorAndDepth { get; set; }
        public int BluefishManualColorAndDepth { get; set; }
        public int BluefishForcePSF { get; set; }
        public int Bluefish3GLevelB { get; set; }
        public int EnableXYZtoRGB { get; set; }
        public double XyzGamma { get; set; }
        public double RgbGamma { get; set; }
        public int AppMajorVersion { get; set; }
        public int AppMinorVersion { get; set; }
        public int FullScreenUseAdapterDefaults { get; set; }
        public int FullScreenForceProgressive { get; set; }
        public int FullScreenLowFrequencyLimit { get; set; }
        public int FullScreenForceSDWidth { get; set; }
        public int FullScreenForceSDHeight { get; set; }
        public int J2kDecoderStripPasses { get; set; }
        public int DecoderThreads { get; set; }
        public int EnableShuttleAudio { get; set; }
        public int FrameWidth { get { return this.frameWidth; } }
        public int FrameHeight { get { return this.frameHeight; } }
        public double DisplayAspect { get { return this.displayAspect; } }
        public long TotalFrames { get { return this.totalFrames; } }
        public int Interlaced { get { return this.interlaced; } }
        public double FrameRate { get { return this.frameRate; } }
        public int AudioInputChannels { get; }
        public int AudioSampling { get; }
        public int AudioDepth { get; }
        public int PlayState { get { return this.playState; } }
        public int VideoBuffersQueued { get; }
        public int AudioBuffersQueued { get; }
        public uint VideoFramesDropped { get; }
        public uint AudioFramesDropped { get; }
        public uint SDIFramesDropped { get; }
        public string FilePropertyList { get; } = "";
        public int TimecodePhysicalTrackCount { get; }
        public string HostID { get; } = "";
        public string PlayingVideoFile { get { return this.playingVideoFile; } }
        public string PlayingAudioFile { get; } = "";
        public string PlayingCaptionFile { get; } = "";
        public int CPUUsage { get; }
        public int GraphicsAdapters { get; }
        public int StoredWidth { get { return this.frameWidth; } }
        public int StoredHeight { get { return this.frameHeight; } }
        public int UnScaledWidth { get { return this.frameWidth; } }
        public int UnScaledHeight { get { return this.frameHeight; } }
        public int CurrentField { get; }
        public long LicensePlayFrames { get; }
        public int GenlockStatus { get; }
        public long VideoBitRate { get; }
        public long AudioBitRate { get; }
        public int LoadAudioWaveformPercent { get; }
        public int AudioOutputChannels { get; }
        public int DropFrame { get; }
        public int SDIActive { get; }
        public int FilesLoaded { get { return this.filesLoaded; } }
        public int DropFrameCTC { get; }
        public int LicenseDaysLeft { get; }
        public int SubtitlePhysicalTrackCount { get; }
        public long StartOffsetFrames { get; }
        public int VideoPhysicalTrackCount { get { return this.filesLoaded; } }
        public int AudioPhysicalTrackCount { get; }
        public int VideoLogicalTrackCount { get { return this.filesLoaded; } }
        public int AudioLogicalTrackCount { get; }
        public int TimecodeLogicalTrackCount { get; }
        public int SubtitleLogicalTrackCount { get; }
        public string LicenseIssueDate { get; } = "";
        public string LicenseExpiryDate { get; } = "";
        public int LicenseIsPermanent { get; }
        public int LoudnessProfilesCount { get; }
        public int AudioWaveformInputMeasurementPercent { get; }
        public int SdiCardType { get; }
        public int AudioDownmixTrackCount { get; }
        public int AudioDownmixChannels { get; }
        public int IsDolbyVision { get; }
        public string PcAudioMode { get; } = "";
        public int IsDolbyVisionStream { get; }
        public string AudioDeviceList { get; } = "";
        public int AudioWaveformOutputMeasurementPercent { get; }
        public int AudioTrackLoudnessMeasurementPercent { get; }
        public string SDIActiveGraphicsAdapter { get; } = "";
        public ulong SpectrascopeWindowHandle { get; set; }
        public int EnableSpectrascope { get; set; }
        public uint SpectrascopeModeFlags { get; set; }
        public int SpectrascopeSize { get; set; }
        public uint SpectrascopeGraticuleFlags { get; set; }
        public int SpectrascopeRgbMatrixIndex { get; set; }
        public double SpectrascopeXyzGamma { get; set; }
        public int SafeMarkerPercentage { get; set; }
        public int HDRMode { get; set; }
        public int HDRSourceNits { get; set; }
        public double HDRDisplayGamma { get; set; }
        public int HDRSplitScreen { get; set; }
        public string AppType { get; set; } = "";
        public string ContactEmail { get; set; } = "";
        public int UseMxfEssenceDuration { get; set; }
        public int StartOffsetFromEssenceTimecode { get; set; }
        public int MomentaryLoudnessWindow { get; set; }
        public int ShortTermLoudnessWindow { get; set; }
        public double TargetLoudness { get; set; }
        public double RelativeGating { get; set; }
        public int BS1770_3FIRFilter { get; set; }
        public double TargetLoudnessMax { get; set; }
        public double TargetLoudnessMin { get; set; }
        public double TruePeakThreshold { get; set; }
        public int StartAudioWaveMeasurement { get; set; }
        public int LiveSubtitlesFormat { get; set; }
        public int DisableLoudnessCalculation { get; set; }
        public string ApplicationPath { get; set; } = "";
        public int EnableSDIOverlay { get; set; }
        public int ShowBadFrames { get; set; }
        public int ForceStripedTCR { get; set; }
        public uint WaveformEOTFMode { get; set; }
        public int SdiTsi { get; set; }
        public int AtmosEnableDecoding { get; set; }
        public int AtmosUseOriginalChannelConfig { get; set; }
        public int AtmosForcedChannelConfig { get; set; }
        public int AtmosFallbackChannelConfig { get; set; }
        public int AtmosCompressionMode { get; set; }
        public int HDRVivid { get; set; }
        public int LoudnessMonitorFromInput { get; set; }
        public int AudioMeterFromInput { get; set; }
        public int AudioPhaseMeterFromInput { get; set; }
        public int CaptionBrightnessPQ { get; set; }
        public int CaptionBrightnessHLG { get; set; }
        public int AutoTimecodeDefaultDropFrame { get; set; }
        public uint HDROverlayColor { get; set; }
        public uint HDROverlayWarningColor { get; set; }
        public int FilterLineRangeGraph { get; set; }
        public int DolbyEEnableDecoding { get; set; }
        public int MuteDolbyEDecoding { get; set; }
        public int JPEG2000Threads { get; set; }
        public int TeletextPageNumber { get; set; }
        public int EnableExtendedTimecodeFrameCount { get; set; }
        public int UseSpeechGating { get; set; }
        public double SpeechGating { get; set; }
        public int DolbyLoudnessMode { get; set; }
        public int LoudnessDecoderType { get; set; }
        public int DolbyLoudnessSpeechDetectionThreshold { get; set; }
        public int DolbyLoudnessTruePeakDCBlock { get; set; }
        public int DolbyLoudnessTruePeakEmphasis { get; set; }
        public int LoudnessSpeakerConfig { get; set; }
        public int EnableCompressedAudio { get; set; }
        public uint CompressedAudioFlags { get; set; }
        public int EnableAlphaChannel { get; set; }
        public int VectorscopeGraticulePercent { get; set; }
        public int DefaultColorRange { get; set; }
        public int DDPDrcMode { get; set; }
        public double MaxFALL { get; set; }
        public double MaxCLL { get; set; }
        public ulong AudioMeterWindowHandle { get; set; }
        public int EnableAudioMeter { get; set; }
        public uint AudioMeterModeFlags { get; set; }
        public int AudioMeterSize { get; set; }
        public int AxUtils { get; set; }
        public byte DolbyEProgramFlags { get; set; }
        public uint AudioWaveformColor1 { get; set; }
        public uint AudioWaveformColor2 { get; set; }
        public int AudioWaveformShowLoudnessOverlay { get; set; }
        public int AudioWaveformDecimalPlaces { get; set; }
        public string LoudnessMeasurementUnit { get; set; } = "";
        public string LoudnessRangeUnit { get; set; } = "";
        public int DolbyVisionStreamEnableDecoding { get; set; }
        public int AudioWaveformHorzScrollPos { get; set; }
        public int AudioWaveformVertScrollPos { get; set; }
        public int EnableLanguageDetect { get; set; }
        public int EnableAudioTrackLoudnessMeasurement { get; set; }
        public int StartAudioTrackMeasurements { get; set; }
        public double PlayBuffersTimeSeconds { get; set; }
        public double MediaMatchLogThresholdPercent { get; set; }
        public double MediaMatchDiffThresholdPercent { get; set; }
        public int MediaMatchLogEnable { get; set; }
        public int MediaMatchSyncEnable { get; set; }
        public int ShowMixerOutputOnAudioInput { get; set; }
        public int AudioWaveformAutoAnalyseLoudness { get; set; }
        public int AudioLoudnessMeasureTrackEnable { get; set; }
        public int StereoscopicDisplayMode { get; set; }
        public int StreamMinBufferTime { get; set; }
        public int StreamUpdateTime { get; set; }
        public int StreamStartTimeout { get; set; }
        public string ActiveAudioDeviceID { get; set; } = "";
        public int AtmosMasterAlignFFOA { get; set; }
        public int AtmosMasterChannelConfig { get; set; }
        public long AtmosMasterLatencySamples { get; set; }
        public int AudioMeterMode { get; set; }
        public int AudioMeterRangeMax { get; set; }
        public int AudioMeterRangeMin { get; set; }
        public int AudioMeterRangeStep { get; set; }
        public int AudioMeterRedLevel { get; set; }
        public int AudioMeterYellowLevel { get; set; }
        public uint AudioPhaseModeFlags { get; set; }
        public int AudioPhaseSize { get; set; }
        public ulong AudioPhaseWindowHandle { get; set; }
        public long AudioStartOffset { get; set; }
        public int AudioWaveformRangeMax { get; set; }
        public int AudioWaveformRangeMin { get; set; }
        public int AudioWaveformShowInput { get; set; }
        public int AudioWaveformShowLogScale { get; set; }
        public ulong AudioWaveformWindowHandle { get; set; }
        public int CTCStartAsTCR { get; set; }
        public int Deinterlacer { get; set; }
        public int EnableAudioPhase { get; set; }
        public int EnableAudioWaveform { get; set; }
        public int EnableFrameSequenceXYZtoRGB { get; set; }
        public int EnableSDIHDR { get; set; }
        public int EnableVectorscope { get; set; }
        public int EnableWaveform { get; set; }
        public long FirstFrameNumber { get; set; }
        public int ForceInterlace { get; set; }
        public double FrameSequenceRateDefault { get; set; }
        public int FrameSequenceRateDropFrame { get; set; }
        public int FrameSequenceRateMode { get; set; }
        public int FrameSequenceThreads { get; set; }
        public int FullScreenAdapter { get; set; }
        public int HDRSplitScreenPercent { get; set; }
        public int HevcThreads { get; set; }
        public int J2kAutoStripPassesMax { get; set; }
        public int J2kAutoStripPassesMin { get; set; }
        public int J2kAutoThresholdMax { get; set; }
        public int J2kAutoThresholdMin { get; set; }
        public int JogMode { get; set; }
        public int JogSensitivity { get; set; }
        public string LicenseFolder { get; set; } = "";
        public int LineRangeEndMarker { get; set; }
        public int LineRangeMarkerMode { get; set; }
        public int LineRangeStartMarker { get; set; }
        public int LockVideoToDesktop { get; set; }
        public int PlayAfterBufferFull { get; set; }
        public int PreCacheBufferSize { get; set; }
        public int ProResThreads { get; set; }
        public int SDIDigitalSDVanc { get; set; }
        public double SDIGenlockHPhase { get; set; }
        public int SDIGenlockSource { get; set; }
        public int SDIGenlockVPhase { get; set; }
        public int SafeMarkerPercentageH { get; set; }
        public int SafeMarkerPercentageV { get; set; }
        public int ScaledHeight { get; set; }
        public int ScaledMaintainAspect { get; set; }
        public int ScaledWidth { get; set; }
        public uint ScalingMethod { get; set; }
        public int ShowD10VANC { get; set; }
        public double SpectrascopeErrorThresholdPercent { get; set; }
        public int SpectrascopeLineRangeEnd { get; set; }
        public int SpectrascopeLineRangeMode { get; set; }
        public int SpectrascopeLineRangeStart { get; set; }
        public int SpectrascopeShowErrors { get; set; }
        public int SubtitlesBackgroundTransparency { get; set; }
        public int SubtitlesDefaultFontSize { get; set; }
        public int SubtitlesIgnorePosition { get; set; }
        public int SubtitlesShowBackground { get; set; }
        public long SubtitlesStartOffset { get; set; }
        public int SubtitlesTrack { get; set; }
        public int SubtitlesUseCTC { get; set; }
        public string TempFolder { get; set; } = "";
        public int TimecodeTrack { get; set; }
        public double VectorscopeErrorThresholdPercent { get; set; }
        public int VectorscopeLineRangeEnd { get; set; }
        public int VectorscopeLineRangeMode { get; set; }
        public int VectorscopeLineRangeStart { get; set; }
        public int VectorscopeLogErrorInterval { get; set; }
        public uint VectorscopeModeFlags { get; set; }
        public int VectorscopeShowErrors { get; set; }
        public int VectorscopeSize { get; set; }
        public ulong VectorscopeWindowHandle { get; set; }
        public double WaveformErrorBlackThresholdPercent { get; set; }
        public double WaveformErrorWhiteThresholdPercent { get; set; }
        public int WaveformLineRangeEnd { get; set; }
        public int WaveformLineRangeMode { get; set; }
        public int WaveformLineRangeStart { get; set; }
        public int WaveformLogErrorInterval { get; set; }
        public uint WaveformModeFlags { get; set; }
        public int WaveformShowErrors { get; set; }
        public int WaveformSize { get; set; }
        public ulong WaveformWindowHandle { get; set; }
        public uint WindowBackgroundColor { get; set; }
        public int XyzBlueBlackOffset { get; set; }
        public int XyzBlueGainPercent { get; set; }
        public int XyzGreenBlackOffset { get; set; }
        public int XyzGreenGainPercent { get; set; }
        public int XyzRedBlackOffset { get; set; }
        public int XyzRedGainPercent { get; set; }

        public void AboutBox()
        {
        }

        /// <summary>
        /// Only the state changes and PlayStateChanged is raised. No clock advances the position or
        /// raises TimecodeUpdate, unlike the control, which reports the frames it plays. Speed,
        /// LoopMode, PlayStartFrame and PlayEndFrame are kept but never read.
        /// </summary>
        public uint Play()
        {
            return this.ChangePlayState(PlayStatePlaying);
        }

        public uint Pause()
        {
            return this.ChangePlayState(PlayStatePaused);
        }

        public uint Stop()
        {
            return this.ChangePlayState(PlayStateStopped);
        }

        /// <summary>
        /// AudioFileName, SubtitleFileName and ParamList are ignored, so PlayingAudioFile and
        /// PlayingCaptionFile stay empty and the audio and subtitle track counts stay 0 after a
        /// load.
        /// </summary>
        public uint SetFileName(string VideoFileName, string AudioFileName, string SubtitleFileName, string ParamList)
        {
            return this.Load(VideoFileName);
        }

        public double GetAudioLevelDB(int Channel)
        {
            return 0;
        }

        /// <summary>
        /// nMode and bExtendedFrameCount are ignored and no drop frame is applied. At 25 fps,
        /// 01:00:00:00 gives 3600 × 25 = 90000, which CurrentPosition clamps to the last frame.
        /// CueComplete is raised with that frame before this returns.
        /// </summary>
        public long SearchTC(short nHH, short nMM, short nSS, short nFF, short nMode, int bExtendedFrameCount)
        {
            if (this.filesLoaded == 0)
            {
                return -1;
            }
            this.CurrentPosition = this.FramesOf(nHH, nMM, nSS, nFF);
            if (this.CueCompleteEvent != null)
            {
                this.CueCompleteEvent(this.position);
            }
            return this.position;
        }

        public uint SearchTCAbort()
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 even with nothing loaded, and the clamp in CurrentPosition then keeps the
        /// position at 0.
        /// </summary>
        public int JogFrames(int Frames)
        {
            this.CurrentPosition = this.position + Frames;
            return 0;
        }

        /// <summary>
        /// DropFrameMode and bExtendedFrameCount are ignored. The start is turned into frames with
        /// the timebase of whatever is loaded at the time of the call, and it is neither recomputed
        /// by a later load nor cleared by Unload.
        /// </summary>
        public uint SetControlTC(short nHH, short nMM, short nSS, short nFF, int DropFrameMode, int bExtendedFrameCount)
        {
            this.controlTimecodeStart = this.FramesOf(nHH, nMM, nSS, nFF);
            return 0;
        }

        public uint GetThumbnail(int FileIndex, long FrameIndex, int Width, int Height, ref object pBuffer, int Buflen)
        {
            return 1;
        }

        public uint GetAudioData(int FileIndex, long FrameIndex, int Channel, ref tagSAFEARRAY pBuffer, int Buflen)
        {
            return 1;
        }

        public uint SetAudioRouting(int OutputChannel, int InputChannel)
        {
            return 0;
        }

        /// <summary>
        /// Track, BufSize and bExtendedFrameCount are ignored, so every track gives the same
        /// timecode counted from 00:00:00:00. FrameIndex is formatted even when it lies past the
        /// last frame.
        /// </summary>
        public uint GetTimeCodeString(int Track, long FrameIndex, ref string pBuffer, int BufSize, int bExtendedFrameCount)
        {
            if (this.filesLoaded == 0)
            {
                return 1;
            }
            pBuffer = this.Timecode(FrameIndex);
            return 0;
        }

        public uint SetDCPDecryptionKey(string VideoKey, string AudioKey, string SubtitleKey)
        {
            return 0;
        }

        public uint GetActivePicturePosition(ref int x, ref int y, ref int Width, ref int Height)
        {
            x = 0;
            y = 0;
            Width = this.frameWidth;
            Height = this.frameHeight;
            return 0;
        }

        public int SetWaveformWindowSize(int x, int y, int Width, int Height)
        {
            return 0;
        }

        public int SetVectorScopeWindowSize(int x, int y, int Width, int Height)
        {
            return 0;
        }

        public int GetTimeCodeTrackInfo(int Track, int Type, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int SelectSubtitleTrack(string TrackName)
        {
            return 0;
        }

        public int AddSubtitleTrack(string ASTFileName)
        {
            return 0;
        }

        public int DeleteSubtitleTrack(string TrackName)
        {
            return 0;
        }

        public int SetAudioPhaseWindowSize(int x, int y, int Width, int Height)
        {
            return 0;
        }

        public int SetAudioPhasePair(int Index, int Left, int Right)
        {
            return 0;
        }

        public int SetAudioPhaseColor(int Index, byte Red, byte Green, byte Blue)
        {
            return 0;
        }

        public int SetAudioWaveformWindowSize(int x, int y, int Width, int Height)
        {
            return 0;
        }

        public uint GetScreenBitmap(ref string pPath, int BufSize, int Mode)
        {
            return 1;
        }

        public uint LoadAudioWaveformData(int Wait, int LoadMode)
        {
            return 1;
        }

        public uint CancelLoadAudioWaveformData()
        {
            return 0;
        }

        public int GetSubtitleTrackInfo(int Track, ref int Type, ref string pNameBuf, int NameBufSize)
        {
            pNameBuf = "";
            return 0;
        }

        public int ClearSegments()
        {
            return 0;
        }

        public int AddVideoSegment(int FileIndex, double StartTime, double EndTime, int SegmentIndex, int SequenceIndex)
        {
            return 0;
        }

        public int AddAudioSegment(int FileIndex, double StartTime, double EndTime, int SegmentIndex, int SequenceIndex)
        {
            return 0;
        }

        public int AddSubtitleSegment(int FileIndex, double StartTime, double EndTime, int SegmentIndex, int SequenceIndex)
        {
            return 0;
        }

        public int SetSpectrascopeWindowSize(int x, int y, int Width, int Height)
        {
            return 0;
        }

        public int UnloadFiles()
        {
            // Unload keeps controlTimecodeStart and the audio track IDs, so both carry over to the
            // next load.
            this.Unload();
            this.RaiseStatusChanged(StatusIdle);
            return 0;
        }

        public uint SetFileNameAsync(string VideoFileName, string AudioFileName, string SubtitleFileName, string ParamList)
        {
            // Loads at once: the events raised are those the control raises once its load is done.
            return this.Load(VideoFileName);
        }

        public uint CancelSetFileNameAsync(int Wait)
        {
            return 0;
        }

        public int InitialiseHardware(int bSuspend)
        {
            return 0;
        }

        public int GetVideoTrackInfo(int Track, int Type, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int GetAudioTrackInfo(int Track, int Type, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int SelectVideoTrack(int Track)
        {
            return 0;
        }

        public int SelectAudioTrack(int Track, int Enable)
        {
            return 0;
        }

        public int ExtractMxfEssence(string pFilename, int Type, string pEncryptedKey, string pOutputFile)
        {
            return 1;
        }

        public int AddTimecodeTrack(string pTrackName, string pStartTimecode, int RoundedTimebase, int bDropFrame)
        {
            return 0;
        }

        public int SetAudioChannelInfo(int ChannelIndex, string pName, string pDescription, string pLanguage)
        {
            return 0;
        }

        public int GetCurrentAFD(ref int Count, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        /// <summary>
        /// Non-zero means no sample is waiting, as the callers read it; this decodes no audio.
        /// </summary>
        public int GetLoudnessLevels(int Type, ref double pGlobal, ref double pMomentary, ref double pMaxMomentary, ref double pShortTerm, ref double pMaxShortTerm, ref double pRange, ref double pTruePeak, ref double pSamplePeak, ref double pIntegratedSpeechGating)
        {
            return 1;
        }

        public int GetLoudnessPeaks(int OutputChannelIndex, ref double pTruePeaks, ref double pSamplePeaks)
        {
            return 0;
        }

        public int GetLoudnessProfileInfo(int iProfileNumber, ref string pProfileName, int lProfileNameBufSize, ref int pShortTermWindow, ref int pMomentaryWindow, ref double pTargetLoudness, ref double pGating, ref string pLoudnessUnits, int lLoudnessUnitsBufSize, ref string pLoudnessRangeUnits, int lLoudnessRangeUnitsBufSize, ref int pbs17703FIR, ref double pTargetMax, ref double pTargetMin, ref double pTruePeakThreshold)
        {
            pProfileName = "";
            pLoudnessUnits = "";
            pLoudnessRangeUnits = "";
            return 0;
        }

        public int ApplyLoudnessProfile(int newVal)
        {
            return 0;
        }

        public int GetRatingAndCGMS(ref string pRatingBuffer, int RatingBufSize, ref string pCGMSBuffer, int CGMSBufSize)
        {
            pRatingBuffer = "";
            pCGMSBuffer = "";
            return 0;
        }

        public ulong AddAudioTrack(string pTrackName, int Channels)
        {
            // IDs count up from 1 for the life of the object. DeleteAudioTrack frees none, and
            // GetAudioTrackIDFromIndex still answers 0 for every index.
            return ++this.lastAudioTrackID;
        }

        public int SetAudioMix(ulong UniqueID, int Channel, int InputChannel, double Gain)
        {
            return 0;
        }

        public int SetAudioGain(int OutputChannel, double Gain)
        {
            return 0;
        }

        public int DeleteAudioTrack(ulong UniqueID)
        {
            return 0;
        }

        public int ModifyAudioTrack(ulong UniqueID, string pTrackName, int Channels)
        {
            return 0;
        }

        public int SetAudioNormalize(ulong UniqueID, int Channel, int Normalize)
        {
            return 0;
        }

        public int SetOverlayBitmap(string pFilename, int LeftPercent, int TopPercent, int WidthPercent, int HeightPercent, int OpacityPercent)
        {
            return 0;
        }

        public int SetOverlayText(string pText, int LeftPercent, int TopPercent, int WidthPercent, int HeightPercent, int Alignment, uint TextColorRGBA, string FontFaceName, int FontHeight, int Weight, int Italic, int Underline, uint BackGndColorRGBA)
        {
            return 0;
        }

        public int GetAudioTrackIndexFromID(ulong UniqueID, int bLogical)
        {
            return 0;
        }

        public int PreProcessSubtitles(string pOutputFilename, string pOutputFolder, string pCacheFolder)
        {
            return 1;
        }

        public int SetLoudnessMonitorChannelMapInput(string pChannelMap)
        {
            return 0;
        }

        public int SetLoudnessMonitorChannelMapOutput(string pChannelMap)
        {
            return 0;
        }

        public int GetLoudnessMonitorChannelMap(ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int ResetLoudnessMonitor()
        {
            return 0;
        }

        public int SetHDREncodingParams(string pBuffer)
        {
            return 0;
        }

        public int SetHDROptionColorPrimaries(double RedX, double RedY, double GreenX, double GreenY, double BlueX, double BlueY, double WhitePointX, double WhitePointY)
        {
            return 0;
        }

        public int SetHDROptionMaxMins(double MaxFALL, double MaxCLL, double MaxLuminance, double MinLuminance)
        {
            return 0;
        }

        public int GetAudioWaveformLoudnessChannelMap(ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int SetAudioMixMasterGain(ulong UniqueID, double Gain)
        {
            return 0;
        }

        public int AddDolbyVisionParams(long FrameIndex, long Duration, double ImageChar0, double ImageChar1, double ImageChar2, double TDBMin, double TDBAve, double TDBMax, double Trim0, double Trim1, double Trim2, double Trim3, double Trim4, double Trim5, double Trim6, double Trim7, double Trim8)
        {
            return 0;
        }

        public int ResetDolbyVisionParams()
        {
            return 0;
        }

        public int SetDolbyVisionVideoColorEncoding(double BrightnessMin, double BrightnessMax, double RedX, double RedY, double GreenX, double GreenY, double BlueX, double BlueY, double WhiteX, double WhiteY, double MaxFALL, double MaxCLL, string Encoding, string SignalRange)
        {
            return 0;
        }

        public int SetDolbyVisionMasteringDisplay(double BrightnessMin, double BrightnessMax, double RedX, double RedY, double GreenX, double GreenY, double BlueX, double BlueY, double WhiteX, double WhiteY, string Encoding, string SignalRange, string Name, double DiagonalInches, string AppType, int ID)
        {
            return 0;
        }

        public int SetDolbyVisionTargetDisplay(double BrightnessMin, double BrightnessMax, double RedX, double RedY, double GreenX, double GreenY, double BlueX, double BlueY, double WhiteX, double WhiteY, string Encoding, string SignalRange, string Name, double DiagonalInches, string AppType, int ID)
        {
            return 0;
        }

        public int AddDolbyVisionParamsString(long FrameIndex, long Duration, double ImageChar0, double ImageChar1, double ImageChar2, string TrimStrings, ref string pRetTrimString, int RetTrimStringSize)
        {
            pRetTrimString = "";
            return 0;
        }

        public int EnableSocketData(int ListenPort)
        {
            return 0;
        }

        public int DisableSocketData()
        {
            return 0;
        }

        public int ResetAudioMeterPeaks(ulong Channels)
        {
            return 0;
        }

        public int SetAudioMeterDisplayCount(int Start, int Channels)
        {
            return 0;
        }

        public int SetAudioMeterWindowSize(int x, int y, int Width, int Height)
        {
            return 0;
        }

        public int GetDDPEvolutionStatus(int TrackIndex, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int GetDDPMetadata(int TrackIndex, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int GetAtmosMetadata(int TrackIndex, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int GetDolbyEMetadata(int TrackIndex, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int SetSocketAudioMeterWindowSize(int Width, int Height)
        {
            return 0;
        }

        public int SetSocketAudioWaveformWindowSize(int Width, int Height)
        {
            return 0;
        }

        public int SetSocketAudioPhaseWindowSize(int Width, int Height)
        {
            return 0;
        }

        public int SetSocketVectorScopeWindowSize(int Width, int Height)
        {
            return 0;
        }

        public int SetSocketWaveformWindowSize(int Width, int Height)
        {
            return 0;
        }

        public int SetSocketSpectrascopeWindowSize(int Width, int Height)
        {
            return 0;
        }

        public int SetDolbyVisionStreamParams(int OutputMode, int bHDMI, int bFullRange, int DMVersion)
        {
            return 0;
        }

        public int GetAtmosMasterMetadata(int TrackIndex, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int InitialiseControl(int NoUI, int MediaMatchMode)
        {
            return 0;
        }

        public int GetAudioWaveformLoudnessLevels(ulong UniqueID, ref string pBuffer, int BufSize, int bOutput)
        {
            pBuffer = "";
            return 0;
        }

        public int SetAudioTrackSpeakerLayout(ulong UniqueID, string pLayout)
        {
            return 0;
        }

        public int SetAudioLoudnessMonitorTrack(ulong UniqueIDorIndex, int bOutput)
        {
            return 0;
        }

        public int SetAudioLoudnessParamsForSpeakerConfig(int SpeakerConfig, string pProfileName)
        {
            return 0;
        }

        public int GetAudioTrackLoudnessParams(ulong UniqueID, ref string pJson, int BufSize, int bOutput, int bLogical)
        {
            pJson = "";
            return 0;
        }

        public int ExportAs(int Width, int Height, string pPath, string pProfileName, string pOutputFilename, ref string pBuffer, int BufSize)
        {
            return 1;
        }

        public int GetExportStatus()
        {
            return 0;
        }

        public int CancelExport()
        {
            return 0;
        }

        public int SetAudioWaveformZoom(int Action)
        {
            return 0;
        }

        public int GetAudioWaveformScrollInfo(int Bar, ref int MinRange, ref int MaxRange, ref int PageSize)
        {
            return 0;
        }

        public int OnAudioWaveformClicked(int Action, int x, int y)
        {
            return 0;
        }

        public int SetLanguageDetectParams(int StartOffsetPercent, string pModelName, double ConfidenceThreshold, int MaxInstances, int MaxDurationSec, int CpuThreadPercent)
        {
            return 0;
        }

        public int SetAudioLoudnessOutputSpeakerConfig(int Index, int SpeakerConfig, int StartChannel)
        {
            return 0;
        }

        public ulong GetAudioTrackIDFromIndex(int TrackIndex, int bLogical)
        {
            return 0;
        }

        public int GetAudioTrackLoudnessLevels(ulong UniqueID, ref string pBuffer, int BufSize)
        {
            pBuffer = "";
            return 0;
        }

        public int SetMediaMatchGridSize(int cx, int cy)
        {
            return 0;
        }

        public int StartMediaMatchAnalysis(int bRealTime, string pOutFileName1, string pOutFileName2)
        {
            return 1;
        }

        public int CancelMediaMatchAnalysis()
        {
            return 0;
        }

        public int GetSelectedAudioTrackIndexFromID(ulong UniqueID)
        {
            return 0;
        }

        public int SetAudioLoudnessInputSpeakerConfig(int Index, int SpeakerConfig, int StartChannel)
        {
            return 0;
        }

        public uint LoadStreamAsync(string pURL, string pAppName, string pParams)
        {
            return 1;
        }

        public int CancelLoadStreamAsync()
        {
            return 0;
        }

        /// <summary>
        /// Loads the video files, several joined by "?", as one programme: the first gives size,
        /// rate and scan, the frames of all add up. Reports LOADSTARTED, then VIDEOLOADED and
        /// LOADCOMPLETE, or ERROR (returning 1) when a file is missing or not YUV4MPEG2.
        /// </summary>
        private uint Load(string videoFileName)
        {
            this.Unload();
            this.RaiseStatusChanged(StatusLoadStarted);
            long frames = 0;
            // A null or empty name gives no files and ends in ERROR after LOADSTARTED. A bad file
            // later in the list also drops the files already read, because Unload clears
            // filesLoaded.
            string[] files = (videoFileName ?? "").Split(new[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string file in files)
            {
                // Only the first file sets width, height, rate, scan and aspect. Later files only
                // add frames, even when their format differs.
                long fileFrames = this.ReadY4M(file, this.filesLoaded == 0);
                if (fileFrames < 0)
                {
                    this.Unload();
                    this.RaiseStatusChanged(StatusError);
                    return 1;
                }
                frames += fileFrames;
                this.filesLoaded++;
            }
            if (this.filesLoaded == 0)
            {
                this.RaiseStatusChanged(StatusError);
                return 1;
            }
            this.totalFrames = frames;
            this.playingVideoFile = files[0];
            this.playState = PlayStateStopped;
            this.RaiseStatusChanged(StatusVideoLoaded);
            this.RaiseStatusChanged(StatusLoadComplete);
            // Setting the position last raises the first TimecodeUpdate after LOADCOMPLETE.
            this.CurrentPosition = 0;
            return 0;
        }

        private void Unload()
        {
            this.frameWidth = 0;
            this.frameHeight = 0;
            this.displayAspect = 0;
            this.totalFrames = 0;
            this.interlaced = 0;
            this.frameRate = 0;
            this.playState = 0;
            this.playingVideoFile = "";
            this.filesLoaded = 0;
            this.position = 0;
        }

        /// <summary>
        /// Counts the frames of a YUV4MPEG2 file, -1 when it is missing or not one. The stream
        /// header ("YUV4MPEG2 W720 H576 F25:1 Ip A1:1 C420jpeg") gives the picture; each frame is a
        /// "FRAME" line followed by the planes of the header's colour space.
        /// </summary>
        private long ReadY4M(string file, bool takeFormat)
        {
            if (!File.Exists(file))
            {
                return -1;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                string header = ReadLine(stream);
                if (header == null || !header.StartsWith("YUV4MPEG2 ", StringComparison.Ordinal))
                {
                    return -1;
                }
                int width = 0, height = 0;
                double rate = 0, aspect = 0;
                int scan = 0;
                string colour = "420jpeg";
                foreach (string token in header.Split(' '))
                {
                    if (token.Length < 2)
                    {
                        continue;
                    }
                    string value = token.Substring(1);
                    switch (token[0])
                    {
                        case 'W': width = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case 'H': height = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case 'F': rate = Ratio(value); break;
                        case 'A': aspect = Ratio(value); break;
                        case 'I': scan = (value == "t" || value == "b") ? 1 : 0; break;
                        case 'C': colour = value; break;
                    }
                }
                // Bytes per frame by colour space, with chroma rounded up for odd sizes. For
                // 720×576, 4:2:0 gives 414720 + 2·360·288 = 622080 and 4:2:2 gives 414720 +
                // 2·360·576 = 829440. Any colour space not matched is sized as 4:2:0.
                int chromaWidth = (width + 1) / 2, chromaHeight = (height + 1) / 2;
                long frameSize;
                if (colour.StartsWith("mono", StringComparison.Ordinal)) frameSize = (long)width * height;
                else if (colour.StartsWith("444alpha", StringComparison.Ordinal)) frameSize = 4L * width * height;
                else if (colour.StartsWith("444", StringComparison.Ordinal)) frameSize = 3L * width * height;
                else if (colour.StartsWith("422", StringComparison.Ordinal)) frameSize = (long)width * height + 2L * chromaWidth * height;
                else frameSize = (long)width * height + 2L * chromaWidth * chromaHeight;

                long frames = 0;
                string frameLine;
                // Parameters after FRAME are ignored. Counting stops at the first line that is not
                // a frame header, or at a frame cut short by the end of the file, so a truncated
                // last frame is not counted.
                while ((frameLine = ReadLine(stream)) != null && frameLine.StartsWith("FRAME", StringComparison.Ordinal))
                {
                    if (stream.Length - stream.Position < frameSize)
                    {
                        break;
                    }
                    stream.Seek(frameSize, SeekOrigin.Current);
                    frames++;
                }
                if (takeFormat)
                {
                    this.frameWidth = width;
                    this.frameHeight = height;
                    this.frameRate = rate;
                    this.interlaced = scan;
                    // Display aspect is the picture ratio times the pixel aspect, with A0:0 or no
                    // A token read as square. For example, W720 H576 A16:15 gives 1.25 × 1.0667 ≈
                    // 1.333.
                    this.displayAspect = height == 0 ? 0 : (double)width / height * (aspect == 0 ? 1 : aspect);
                }
                return frames;
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
            {
                line.Append((char)b);
            }
            // A last line without a newline is still returned, and null comes only at end of file
            // with nothing read. A carriage return before the newline stays in the line.
            return (b == -1 && line.Length == 0) ? null : line.ToString();
        }

        private static double Ratio(string value)
        {
            string[] parts = value.Split(':');
            // A value with no colon is read whole, and a zero denominator, as in A0:0, gives 0.
            double denominator = parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
            return denominator == 0 ? 0 : double.Parse(parts[0], CultureInfo.InvariantCulture) / denominator;
        }

        /// <summary>
        /// Timecodes count whole frames at the rate rounded to the next frame (29.97 counts 30),
        /// without drop frame.
        /// </summary>
        private int Timebase
        {
            // With nothing loaded the rate is 0 and the timebase falls back to 1, so frames then
            // count as whole seconds.
            get { return Math.Max(1, (int)Math.Round(this.frameRate)); }
        }

        private long FramesOf(short hh, short mm, short ss, short ff)
        {
            return ((hh * 60L + mm) * 60L + ss) * this.Timebase + ff;
        }

        private string Timecode(long frame)
        {
            // At 25 fps, frame 90061 is second 3602 with 11 frames left over, giving 01:00:02:11.
            // Hours are not wrapped at 24.
            long seconds = frame / this.Timebase;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}",
                seconds / 3600, seconds / 60 % 60, seconds % 60, frame % this.Timebase);
        }

        private uint ChangePlayState(int state)
        {
            if (this.filesLoaded == 0)
            {
                return 1;
            }
            this.playState = state;
            // Raised even when the state does not change, so calling Play twice gives two
            // PlayStateChanged.
            this.RaiseStatusChanged(StatusPlayStateChanged);
            return 0;
        }

        private void RaiseStatusChanged(int status)
        {
            if (this.StatusChangedEvent != null)
            {
                this.StatusChangedEvent(status);
            }
        }

        /// <summary>
        /// Reports the position as the timecode reader (from 00:00:00:00) and the control
        /// timecode (from the one SetControlTC gave); nothing is dropped or queued.
        /// </summary>
        private void RaiseTimecodeUpdate()
        {
            if (this.TimecodeUpdateEvent != null)
            {
                this.TimecodeUpdateEvent(this.position, this.Timecode(this.position), this.Timecode(this.position + this.controlTimecodeStart), 0, 0, 0, 0, 0, 0, 0, this.position);
            }
        }
    }
}
