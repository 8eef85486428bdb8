using System.Runtime.InteropServices;

namespace IrisVideoPlayerLib
{
    public partial interface _DVideoPlayer
    {
        /// <summary>
        /// The control's properties, each bound by its DispId like the methods. 100 to 136 and the
        /// blocks from 514 hold the settings; 200 to 262 the figures the control reports, all
        /// read-only but LicensedOptions. Strings cross as BSTRs.
        /// </summary>
        [DispId(100)]
        int Speed { get; set; }

        [DispId(101)]
        int Volume { get; set; }

        [DispId(102)]
        int ReverseField { get; set; }

        [DispId(103)]
        long CurrentPosition { get; set; }

        [DispId(104)]
        int EnableDirect3d { get; set; }

        [DispId(105)]
        int EnableBluefish { get; set; }

        [DispId(106)]
        int SwapInterlace { get; set; }

        [DispId(107)]
        uint Direct3dDisplayMode { get; set; }

        [DispId(108)]
        int LoopMode { get; set; }

        [DispId(109)]
        long PlayStartFrame { get; set; }

        [DispId(110)]
        long PlayEndFrame { get; set; }

        [DispId(111)]
        int PlayBuffers { get; set; }

        [DispId(112)]
        int Direct3dOverlay { get; set; }

        [DispId(113)]
        int SlowMode { get; set; }

        [DispId(114)]
        int BluefishCardID { get; set; }

        [DispId(115)]
        int BluefishCardChannel { get; set; }

        [DispId(116)]
        int BluefishForceDualCards { get; set; }

        [DispId(117)]
        int BluefishDualLink { get; set; }

        [DispId(118)]
        int BluefishAllowVANC { get; set; }

        [DispId(119)]
        int BluefishCGIRange { get; set; }

        [DispId(120)]
        int BluefishAutoColorAndDepth { get; set; }

        [DispId(121)]
        int BluefishManualColorAndDepth { get; set; }

        [DispId(122)]
        int BluefishForcePSF { get; set; }

        [DispId(123)]
        int Bluefish3GLevelB { get; set; }

        [DispId(124)]
        int EnableXYZtoRGB { get; set; }

        [DispId(125)]
        double XyzGamma { get; set; }

        [DispId(126)]
        double RgbGamma { get; set; }

        [DispId(127)]
        int AppMajorVersion { get; set; }

        [DispId(128)]
        int AppMinorVersion { get; set; }

        [DispId(129)]
        int FullScreenUseAdapterDefaults { get; set; }

        [DispId(130)]
        int FullScreenForceProgressive { get; set; }

        [DispId(131)]
        int FullScreenLowFrequencyLimit { get; set; }

        [DispId(132)]
        int FullScreenForceSDWidth { get; set; }

        [DispId(133)]
        int FullScreenForceSDHeight { get; set; }

        [DispId(134)]
        int J2kDecoderStripPasses { get; set; }

        [DispId(135)]
        int DecoderThreads { get; set; }

        [DispId(136)]
        int EnableShuttleAudio { get; set; }

        /// <summary>
        /// Read-only figures of the loaded media and the running control.
        /// </summary>
        [DispId(200)]
        int FrameWidth { get; }

        [DispId(201)]
        int FrameHeight { get; }

        [DispId(202)]
        double DisplayAspect { get; }

        [DispId(203)]
        long TotalFrames { get; }

        [DispId(204)]
        int Interlaced { get; }

        [DispId(205)]
        double FrameRate { get; }

        [DispId(206)]
        int AudioInputChannels { get; }

        [DispId(207)]
        int AudioSampling { get; }

        [DispId(208)]
        int AudioDepth { get; }

        [DispId(209)]
        int PlayState { get; }

        [DispId(210)]
        int VideoBuffersQueued { get; }

        [DispId(211)]
        int AudioBuffersQueued { get; }

        [DispId(212)]
        uint VideoFramesDropped { get; }

        [DispId(213)]
        uint AudioFramesDropped { get; }

        [DispId(214)]
        uint SDIFramesDropped { get; }

        [DispId(215)]
        string FilePropertyList { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(216)]
        int TimecodePhysicalTrackCount { get; }

        [DispId(217)]
        string HostID { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(218)]
        string PlayingVideoFile { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(219)]
        string PlayingAudioFile { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(220)]
        string PlayingCaptionFile { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(221)]
        int CPUUsage { get; }

        [DispId(222)]
        int GraphicsAdapters { get; }

        [DispId(223)]
        ulong LicensedOptions { get; set; }

        [DispId(224)]
        int StoredWidth { get; }

        [DispId(225)]
        int StoredHeight { get; }

        [DispId(226)]
        int UnScaledWidth { get; }

        [DispId(227)]
        int UnScaledHeight { get; }

        [DispId(228)]
        int CurrentField { get; }

        [DispId(229)]
        long LicensePlayFrames { get; }

        [DispId(230)]
        int GenlockStatus { get; }

        [DispId(231)]
        long VideoBitRate { get; }

        [DispId(232)]
        long AudioBitRate { get; }

        [DispId(233)]
        int LoadAudioWaveformPercent { get; }

        [DispId(234)]
        int AudioOutputChannels { get; }

        [DispId(235)]
        int DropFrame { get; }

        [DispId(236)]
        int SDIActive { get; }

        [DispId(237)]
        int FilesLoaded { get; }

        [DispId(238)]
        int DropFrameCTC { get; }

        [DispId(239)]
        int LicenseDaysLeft { get; }

        [DispId(240)]
        int SubtitlePhysicalTrackCount { get; }

        [DispId(241)]
        long StartOffsetFrames { get; }

        [DispId(242)]
        int VideoPhysicalTrackCount { get; }

        [DispId(243)]
        int AudioPhysicalTrackCount { get; }

        [DispId(244)]
        int VideoLogicalTrackCount { get; }

        [DispId(245)]
        int AudioLogicalTrackCount { get; }

        [DispId(246)]
        int TimecodeLogicalTrackCount { get; }

        [DispId(247)]
        int SubtitleLogicalTrackCount { get; }

        [DispId(248)]
        string LicenseIssueDate { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(249)]
        string LicenseExpiryDate { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(250)]
        int LicenseIsPermanent { get; }

        [DispId(251)]
        int LoudnessProfilesCount { get; }

        [DispId(252)]
        int AudioWaveformInputMeasurementPercent { get; }

        [DispId(253)]
        int SdiCardType { get; }

        [DispId(254)]
        int AudioDownmixTrackCount { get; }

        [DispId(255)]
        int AudioDownmixChannels { get; }

        [DispId(256)]
        int IsDolbyVision { get; }

        [DispId(257)]
        string PcAudioMode { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(258)]
        int IsDolbyVisionStream { get; }

        [DispId(259)]
        string AudioDeviceList { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(260)]
        int AudioWaveformOutputMeasurementPercent { get; }

        [DispId(261)]
        int AudioTrackLoudnessMeasurementPercent { get; }

        [DispId(262)]
        string SDIActiveGraphicsAdapter { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(514)]
        ulong SpectrascopeWindowHandle { get; set; }

        [DispId(515)]
        int EnableSpectrascope { get; set; }

        [DispId(516)]
        uint SpectrascopeModeFlags { get; set; }

        [DispId(517)]
        int SpectrascopeSize { get; set; }

        [DispId(518)]
        uint SpectrascopeGraticuleFlags { get; set; }

        [DispId(519)]
        int SpectrascopeRgbMatrixIndex { get; set; }

        [DispId(520)]
        double SpectrascopeXyzGamma { get; set; }

        [DispId(521)]
        int SafeMarkerPercentage { get; set; }

        [DispId(522)]
        int HDRMode { get; set; }

        [DispId(523)]
        int HDRSourceNits { get; set; }

        [DispId(524)]
        double HDRDisplayGamma { get; set; }

        [DispId(525)]
        int HDRSplitScreen { get; set; }

        [DispId(526)]
        string AppType { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(527)]
        string ContactEmail { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(528)]
        int UseMxfEssenceDuration { get; set; }

        [DispId(529)]
        int StartOffsetFromEssenceTimecode { get; set; }

        [DispId(530)]
        int MomentaryLoudnessWindow { get; set; }

        [DispId(531)]
        int ShortTermLoudnessWindow { get; set; }

        [DispId(532)]
        double TargetLoudness { get; set; }

        [DispId(533)]
        double RelativeGating { get; set; }

        [DispId(534)]
        int BS1770_3FIRFilter { get; set; }

        [DispId(535)]
        double TargetLoudnessMax { get; set; }

        [DispId(536)]
        double TargetLoudnessMin { get; set; }

        [DispId(537)]
        double TruePeakThreshold { get; set; }

        [DispId(538)]
        int StartAudioWaveMeasurement { get; set; }

        [DispId(539)]
        int LiveSubtitlesFormat { get; set; }

        [DispId(540)]
        int DisableLoudnessCalculation { get; set; }

        [DispId(541)]
        string ApplicationPath { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(542)]
        int EnableSDIOverlay { get; set; }

        [DispId(543)]
        int ShowBadFrames { get; set; }

        [DispId(544)]
        int ForceStripedTCR { get; set; }

        [DispId(545)]
        uint WaveformEOTFMode { get; set; }

        [DispId(546)]
        int SdiTsi { get; set; }

        [DispId(547)]
        int AtmosEnableDecoding { get; set; }

        [DispId(548)]
        int AtmosUseOriginalChannelConfig { get; set; }

        [DispId(549)]
        int AtmosForcedChannelConfig { get; set; }

        [DispId(550)]
        int AtmosFallbackChannelConfig { get; set; }

        [DispId(551)]
        int AtmosCompressionMode { get; set; }

        [DispId(552)]
        int HDRVivid { get; set; }

        [DispId(553)]
        int LoudnessMonitorFromInput { get; set; }

        [DispId(554)]
        int AudioMeterFromInput { get; set; }

        [DispId(555)]
        int AudioPhaseMeterFromInput { get; set; }

        [DispId(556)]
        int CaptionBrightnessPQ { get; set; }

        [DispId(557)]
        int CaptionBrightnessHLG { get; set; }

        [DispId(558)]
        int AutoTimecodeDefaultDropFrame { get; set; }

        [DispId(559)]
        uint HDROverlayColor { get; set; }

        [DispId(560)]
        uint HDROverlayWarningColor { get; set; }

        [DispId(561)]
        int FilterLineRangeGraph { get; set; }

        [DispId(562)]
        int DolbyEEnableDecoding { get; set; }

        [DispId(563)]
        int MuteDolbyEDecoding { get; set; }

        [DispId(564)]
        int JPEG2000Threads { get; set; }

        [DispId(565)]
        int TeletextPageNumber { get; set; }

        [DispId(566)]
        int EnableExtendedTimecodeFrameCount { get; set; }

        [DispId(567)]
        int UseSpeechGating { get; set; }

        [DispId(568)]
        double SpeechGating { get; set; }

        [DispId(569)]
        int DolbyLoudnessMode { get; set; }

        [DispId(570)]
        int LoudnessDecoderType { get; set; }

        [DispId(571)]
        int DolbyLoudnessSpeechDetectionThreshold { get; set; }

        [DispId(572)]
        int DolbyLoudnessTruePeakDCBlock { get; set; }

        [DispId(573)]
        int DolbyLoudnessTruePeakEmphasis { get; set; }

        [DispId(574)]
        int LoudnessSpeakerConfig { get; set; }

        [DispId(575)]
        int EnableCompressedAudio { get; set; }

        [DispId(576)]
        uint CompressedAudioFlags { get; set; }

        [DispId(577)]
        int EnableAlphaChannel { get; set; }

        [DispId(578)]
        int VectorscopeGraticulePercent { get; set; }

        [DispId(579)]
        int DefaultColorRange { get; set; }

        [DispId(580)]
        int DDPDrcMode { get; set; }

        [DispId(581)]
        double MaxFALL { get; set; }

        [DispId(582)]
        double MaxCLL { get; set; }

        [DispId(583)]
        ulong AudioMeterWindowHandle { get; set; }

        [DispId(584)]
        int EnableAudioMeter { get; set; }

        [DispId(585)]
        uint AudioMeterModeFlags { get; set; }

        [DispId(586)]
        int AudioMeterSize { get; set; }

        [DispId(587)]
        int AxUtils { get; set; }

        [DispId(588)]
        byte DolbyEProgramFlags { get; set; }

        [DispId(626)]
        uint AudioWaveformColor1 { get; set; }

        [DispId(627)]
        uint AudioWaveformColor2 { get; set; }

        [DispId(628)]
        int AudioWaveformShowLoudnessOverlay { get; set; }

        [DispId(629)]
        int AudioWaveformDecimalPlaces { get; set; }

        [DispId(630)]
        string LoudnessMeasurementUnit { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(631)]
        string LoudnessRangeUnit { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(632)]
        int DolbyVisionStreamEnableDecoding { get; set; }

        [DispId(633)]
        int AudioWaveformHorzScrollPos { get; set; }

        [DispId(634)]
        int AudioWaveformVertScrollPos { get; set; }

        [DispId(635)]
        int EnableLanguageDetect { get; set; }

        [DispId(636)]
        int EnableAudioTrackLoudnessMeasurement { get; set; }

        [DispId(637)]
        int StartAudioTrackMeasurements { get; set; }

        [DispId(638)]
        double PlayBuffersTimeSeconds { get; set; }

        [DispId(639)]
        double MediaMatchLogThresholdPercent { get; set; }

        [DispId(640)]
        double MediaMatchDiffThresholdPercent { get; set; }

        [DispId(641)]
        int MediaMatchLogEnable { get; set; }

        [DispId(642)]
        int MediaMatchSyncEnable { get; set; }

        [DispId(643)]
        int ShowMixerOutputOnAudioInput { get; set; }

        [DispId(644)]
        int AudioWaveformAutoAnalyseLoudness { get; set; }

        [DispId(645)]
        int AudioLoudnessMeasureTrackEnable { get; set; }

        [DispId(646)]
        int StereoscopicDisplayMode { get; set; }

        [DispId(647)]
        int StreamMinBufferTime { get; set; }

        [DispId(648)]
        int StreamUpdateTime { get; set; }

        [DispId(649)]
        int StreamStartTimeout { get; set; }

        /// <summary>
        /// Settings whose ids are not known from the wrapper continue in sequence after 649.
        /// </summary>
        [DispId(650)]
        string ActiveAudioDeviceID { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(651)]
        int AtmosMasterAlignFFOA { get; set; }

        [DispId(652)]
        int AtmosMasterChannelConfig { get; set; }

        [DispId(653)]
        long AtmosMasterLatencySamples { get; set; }

        [DispId(654)]
        int AudioMeterMode { get; set; }

        [DispId(655)]
        int AudioMeterRangeMax { get; set; }

        [DispId(656)]
        int AudioMeterRangeMin { get; set; }

        [DispId(657)]
        int AudioMeterRangeStep { get; set; }

        [DispId(658)]
        int AudioMeterRedLevel { get; set; }

        [DispId(659)]
        int AudioMeterYellowLevel { get; set; }

        [DispId(660)]
        uint AudioPhaseModeFlags { get; set; }

        [DispId(661)]
        int AudioPhaseSize { get; set; }

        [DispId(662)]
        ulong AudioPhaseWindowHandle { get; set; }

        [DispId(663)]
        long AudioStartOffset { get; set; }

        [DispId(664)]
        int AudioWaveformRangeMax { get; set; }

        [DispId(665)]
        int AudioWaveformRangeMin { get; set; }

        [DispId(666)]
        int AudioWaveformShowInput { get; set; }

        [DispId(667)]
        int AudioWaveformShowLogScale { get; set; }

        [DispId(668)]
        ulong AudioWaveformWindowHandle { get; set; }

        [DispId(669)]
        int CTCStartAsTCR { get; set; }

        [DispId(670)]
        int Deinterlacer { get; set; }

        [DispId(671)]
        int EnableAudioPhase { get; set; }

        [DispId(672)]
        int EnableAudioWaveform { get; set; }

        [DispId(673)]
        int EnableFrameSequenceXYZtoRGB { get; set; }

        [DispId(674)]
        int EnableSDIHDR { get; set; }

        [DispId(675)]
        int EnableVectorscope { get; set; }

        [DispId(676)]
        int EnableWaveform { get; set; }

        [DispId(677)]
        long FirstFrameNumber { get; set; }

        [DispId(678)]
        int ForceInterlace { get; set; }

        [DispId(679)]
        double FrameSequenceRateDefault { get; set; }

        [DispId(680)]
        int FrameSequenceRateDropFrame { get; set; }

        [DispId(681)]
        int FrameSequenceRateMode { get; set; }

        [DispId(682)]
        int FrameSequenceThreads { get; set; }

        [DispId(683)]
        int FullScreenAdapter { get; set; }

        [DispId(684)]
        int HDRSplitScreenPercent { get; set; }

        [DispId(685)]
        int HevcThreads { get; set; }

        [DispId(686)]
        int J2kAutoStripPassesMax { get; set; }

        [DispId(687)]
        int J2kAutoStripPassesMin { get; set; }

        [DispId(688)]
        int J2kAutoThresholdMax { get; set; }

        [DispId(689)]
        int J2kAutoThresholdMin { get; set; }

        [DispId(690)]
        int JogMode { get; set; }

        [DispId(691)]
        int JogSensitivity { get; set; }

        [DispId(692)]
        string LicenseFolder { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(693)]
        int LineRangeEndMarker { get; set; }

        [DispId(694)]
        int LineRangeMarkerMode { get; set; }

        [DispId(695)]
        int LineRangeStartMarker { get; set; }

        [DispId(696)]
        int LockVideoToDesktop { get; set; }

        [DispId(697)]
        long NearestPosition { get; set; }

        [DispId(698)]
        int PlayAfterBufferFull { get; set; }

        [DispId(699)]
        int PreCacheBufferSize { get; set; }

        [DispId(700)]
        int ProResThreads { get; set; }

        [DispId(701)]
        int SDIDigitalSDVanc { get; set; }

        [DispId(702)]
        double SDIGenlockHPhase { get; set; }

        [DispId(703)]
        int SDIGenlockSource { get; set; }

        [DispId(704)]
        int SDIGenlockVPhase { get; set; }

        [DispId(705)]
        int SafeMarkerPercentageH { get; set; }

        [DispId(706)]
        int SafeMarkerPercentageV { get; set; }

        [DispId(707)]
        int ScaledHeight { get; set; }

        [DispId(708)]
        int ScaledMaintainAspect { get; set; }

        [DispId(709)]
        int ScaledWidth { get; set; }

        [DispId(710)]
        uint ScalingMethod { get; set; }

        [DispId(711)]
        int ShowD10VANC { get; set; }

        [DispId(712)]
        double SpectrascopeErrorThresholdPercent { get; set; }

        [DispId(713)]
        int SpectrascopeLineRangeEnd { get; set; }

        [DispId(714)]
        int SpectrascopeLineRangeMode { get; set; }

        [DispId(715)]
        int SpectrascopeLineRangeStart { get; set; }

        [DispId(716)]
        int SpectrascopeShowErrors { get; set; }

        [DispId(717)]
        int SubtitlesBackgroundTransparency { get; set; }

        [DispId(718)]
        int SubtitlesDefaultFontSize { get; set; }

        [DispId(719)]
        int SubtitlesIgnorePosition { get; set; }

        [DispId(720)]
        int SubtitlesShowBackground { get; set; }

        [DispId(721)]
        long SubtitlesStartOffset { get; set; }

        [DispId(722)]
        int SubtitlesTrack { get; set; }

        [DispId(723)]
        int SubtitlesUseCTC { get; set; }

        [DispId(724)]
        string TempFolder { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(725)]
        int TimecodeTrack { get; set; }

        [DispId(726)]
        double VectorscopeErrorThresholdPercent { get; set; }

        [DispId(727)]
        int VectorscopeLineRangeEnd { get; set; }

        [DispId(728)]
        int VectorscopeLineRangeMode { get; set; }

        [DispId(729)]
        int VectorscopeLineRangeStart { get; set; }

        [DispId(730)]
        int VectorscopeLogErrorInterval { get; set; }

        [DispId(731)]
        uint VectorscopeModeFlags { get; set; }

        [DispId(732)]
        int VectorscopeShowErrors { get; set; }

        [DispId(733)]
        int VectorscopeSize { get; set; }

        [DispId(734)]
        ulong VectorscopeWindowHandle { get; set; }

        [DispId(735)]
        double WaveformErrorBlackThresholdPercent { get; set; }

        [DispId(736)]
        double WaveformErrorWhiteThresholdPercent { get; set; }

        [DispId(737)]
        int WaveformLineRangeEnd { get; set; }

        [DispId(738)]
        int WaveformLineRangeMode { get; set; }

        [DispId(739)]
        int WaveformLineRangeStart { get; set; }

        [DispId(740)]
        int WaveformLogErrorInterval { get; set; }

        [DispId(741)]
        uint WaveformModeFlags { get; set; }

        [DispId(742)]
        int WaveformShowErrors { get; set; }

        [DispId(743)]
        int WaveformSize { get; set; }

        [DispId(744)]
        ulong WaveformWindowHandle { get; set; }

        [DispId(745)]
        uint WindowBackgroundColor { get; set; }

        [DispId(746)]
        int XyzBlueBlackOffset { get; set; }

        [DispId(747)]
        int XyzBlueGainPercent { get; set; }

        [DispId(748)]
        int XyzGreenBlackOffset { get; set; }

        [DispId(749)]
        int XyzGreenGainPercent { get; set; }

        [DispId(750)]
        int XyzRedBlackOffset { get; set; }

        [DispId(751)]
        int XyzRedGainPercent { get; set; }
    }
}
