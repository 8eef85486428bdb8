/*
 * Copies a settings object into the player controller's playback, DCP, performance, SDI,
 * full-screen, subtitle, meter, scope, language-detection and Dolby fields, then runs the per-area
 * apply methods in a fixed order. It also builds the marker list: video, audio and subtitle
 * composition data, IMF CPL marker resources and Dolby Vision markers are merged and sorted by
 * position, and the previous/next navigation steps through that list. Both marker builders lay out
 * positions the same way. Within a segment, each sequence index adds up its durations from a
 * shared base. A new segment's base is the furthest end reached in the segment before it.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommonClass.Applications;
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.LanguageDetection;
using CommonControls.Code.MainPlayer.Data.AssetMarkers;
using CommonControls.Code.MainPlayer.Data.IMFMarkers;
using static CommonControls.Controls.MainPlayer.Markers.Markers;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.ProgramPattern;
using static CommonClass.Applications.FeaturesMgr;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static IXVELIO.DataTypeHandle.EnumExtensions;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        /// <summary>
        /// Fields are assigned first, and the ApplyAppSettings_* helpers run afterwards. When
        /// isInit is true, the SDI pipe start and OnAppSettingsApplied are both skipped. The method
        /// also writes back into appSet itself, changing the scope line ranges and the language
        /// model name, so the caller's object is changed too.
        /// </summary>
        public void ApplyAppSettings(AppSettings appSet, bool isInit = false)
        {
            defaultColourRange = appSet.general.defaultColourRange;

            // Playback
            var playback = appSet.playback;

            enableDirect3d = playback.enablePCdisplay;

            swapInterlace = playback.swapInterlace;

            reverseField = playback.swapFieldOrder;

            forceInterlace = playback.forceInterlace;

            showBadFrames = playback.showBadFrames;

            showD10VANC = playback.showD10VANC;

            enableAlphaChannel = playback.alphaChannel.enabled;

            enableShuttleAudio = playback.enableAudioWhenShuttle;

            // The audio delay goes through a setter method rather than a direct field assignment
            // like the values around it.
            SetAudioStartOffset(playback.audioDelay);

            interlaceJogMode = playback.interlaceJogMode;

            scalingMethod = playback.scalingMethod;

            // A disabled deinterlace setting always yields DeinterlaceMode.OFF, whatever mode is
            // stored.
            deinterlaceMode = playback.deinterlace.enabled ? playback.deinterlace.mode : DeinterlaceMode.OFF;

            forceStripedTCR = playback.forceStripedTCR;
            useDropFrameForAutoTimecodeTrack = playback.useDropFrameForAutoTimecodeTrack;
            enableExtendedTimecodeFrameCount = playback.enableExtendedTimecodeFrameCount;
            firstFrameNumberForDisplay = playback.firstFrameNumberForDisplay;

            // Called only after the playback fields above, including scalingMethod, have been
            // assigned.
            scaling.RefreshScallingOptionFromCustomSetting();

            // If audioDeviceSettings is null, the null-conditional makes activeAudioDeviceID null
            // instead of throwing.
            activeAudioDeviceID = playback.audioDeviceSettings?.activeAudioDeviceID;

            var ctc_Start = playback.controlTimeCodeStart;

            // Takes no arguments; ctc_Start is read here only for useCTCStartAsTCR.
            SetControlTC_FromCurrentSetting();

            useCTCStartAsTCR = ctc_Start.useCTCStartAsTCR;
            // DCP
            var dcp = appSet.dcp;

            enableXYZtoRGB = dcp.useXYZcolorSpace;
            enableFrameSequenceXYZtoRGB = dcp.useXYZcolorSpaceForFrameSequence;

            // Both gamma settings are cast to double before being stored.
            xyzGamma = (double)dcp.XYZGamma;
            rgbGamma = (double)dcp.RGBGamma;

            stereoscopicDisplayMode = dcp.stereoscopicDisplayMode;

            xyzRedBlackOffset = dcp.RGB_blackOffset.red;
            xyzGreenBlackOffset = dcp.RGB_blackOffset.green;
            xyzBlueBlackOffset = dcp.RGB_blackOffset.blue;
            xyzRedGainPercent = dcp.RGB_gain.red;
            xyzGreenGainPercent = dcp.RGB_gain.green;
            xyzBlueGainPercent = dcp.RGB_gain.blue;
            // Performance
            var performance = appSet.performance;

            playBuffersTimeSeconds = performance.playBuffersTimeSeconds;
            playAfterBufferFull = performance.startPlaybackAfterBuffersFilledPercent;
            decoderThreads = performance.decoderThreads;

            jogSensitivity = performance.vdcpSettings.jogSensitivityValue;

            var preCache = performance.preCache;
            // The kilobyte setting is scaled by AUDIO_INPUT_CHANNEL_MAX, so a setting of 64 is
            // stored as 64 × AUDIO_INPUT_CHANNEL_MAX.
            preCacheBufferSize = preCache.bufferSizeInKiloBytes * AUDIO_INPUT_CHANNEL_MAX;

            var j2kDecoder = performance.j2kDecoder;

            j2kAutoStripPassesMax = j2kDecoder.autoQuality.maxStripPasses;
            j2kAutoStripPassesMin = j2kDecoder.autoQuality.minStripPasses;
            // Both bitrate thresholds are divided by 8 before storing, so a threshold of 800
            // becomes 100.
            j2kAutoThresholdMax = j2kDecoder.autoQuality.maxBitrateThreshold / 8;
            j2kAutoThresholdMin = j2kDecoder.autoQuality.minBitrateThreshold / 8;
            // -1 is stored when auto quality is on. Otherwise the fixed customQuality pass count
            // is used.
            j2kDecoderStripPasses = j2kDecoder.autoQuality.enabled ? -1 : performance.j2kDecoder.customQuality;

            var codecSettings = performance.codecSettings;

            proResThreads = codecSettings.proResThreads;
            hevcThreads = codecSettings.hevcThreads;
            frameSequenceThreads = codecSettings.frameSequencesThreads;
            j2kThreads = codecSettings.j2kThreads;

            // SDI Output
            var sdi_output = appSet.sdi_output;

            enableBluefish = sdi_output.isEnabled;
            bluefishForceDualCards = sdi_output.forceDualCards;
            bluefishCGIRange = sdi_output.useCGI_RGBrange;
            bluefishAllowVANC = sdi_output.enableSDI_VANC;
            SDIDigitalSDVanc = sdi_output.enableSDI_VANC_DIGITAL;
            bluefishForcePSF = sdi_output.forcePSF;
            bluefishDualLink = sdi_output.enableDualLink;
            bluefish3GLevelB = sdi_output.use3G_Level_B;
            SdiTsi = sdi_output.enableTSISampleInterlace;
            bluefishManualColorAndDepth = sdi_output.manualColorSpaceAndDepth;
            bluefishAutoColorAndDepth = sdi_output.autoColorSpaceAndDepth;
            SDI_HDR_Enabled = sdi_output.SDI_HDR_Enabled;

            // SDI Output - Genlock
            var sdi_output_genlock = appSet.sdi_output.genlock;

            SDIGenlockSource = sdi_output_genlock.source;
            SDIGenlockVPhase = sdi_output_genlock.verticalPhase;
            SDIGenlockHPhase = sdi_output_genlock.horizontalPhase;

            // DVI/HDMI fullscreen
            var dvi_hdmi_fullscreen = appSet.dvi_hdmi_fullscreen;

            var dvi_hdmi_graphicsAdapterSettings = dvi_hdmi_fullscreen.graphicsAdapterSettings;

            // The flag is inverted: overrideDefaults = true gives fullScreenUseAdapterDefaults =
            // false.
            fullScreenUseAdapterDefaults = !dvi_hdmi_graphicsAdapterSettings.overrideDefaults;
            fullScreenForceSDWidth = dvi_hdmi_graphicsAdapterSettings.forceSD_Width;
            fullScreenForceSDHeight = dvi_hdmi_graphicsAdapterSettings.forceSD_Height;
            fullScreenLowFrequencyLimit = dvi_hdmi_graphicsAdapterSettings.lowFrequencyThreshold;
            fullScreenForceProgressive = dvi_hdmi_graphicsAdapterSettings.forceProgressive;
            lockVideoToDesktop = dvi_hdmi_fullscreen.lockVideoToDesktopRefreshRate;

            var dvi_hdmi_digitalAudio = dvi_hdmi_fullscreen.digitalAudio;
            enableCompressedAudio = dvi_hdmi_digitalAudio.enablePassThrough;
            compressedAudioFlags = dvi_hdmi_digitalAudio.passThroughAudioCodecs;

            // FrameSequence
            var playback_frameSequence = appSet.playback.frameSequence;

            frameSequenceRateMode = playback_frameSequence.frameRateMode;

            // The default frame rate is an enum value whose FrameRateDataAttribute supplies both
            // the drop-frame flag and the frequency.
            var playback_frameSequence_frameRateData = playback_frameSequence.defaultFrameRate.GetAttribute<AppSettings.Playback.FrameSequence.FrameRateDataAttribute>();

            frameSequenceRateDropFrame = playback_frameSequence_frameRateData.IsDropFrame;
            frameSequenceRateDefault = playback_frameSequence_frameRateData.Frequency;

            // General

            var general = appSet.general;

            windowBackgroundColor = general.defaultBkgColor;

            // An "OCX" subfolder of the app temp directory is created if needed on every apply and
            // then becomes tempFolder.
            var ocxTempFolder = Path.Combine(Config.Paths.AppTempDirectory, "OCX");
            DirectoryHelper.CreateDirectoryIfNotExist(ocxTempFolder, false);
            tempFolder = ocxTempFolder;

            // If the common video-tools settings are null, no scope's line range is synced.
            // Otherwise each scope whose sync flag is set gets its mode, start and end overwritten
            // in appSet.
            if (general.videoTools_CommonSettings != null)
            {
                if (appSet.waveforms.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSet.waveforms.lineRangeMode = general.videoTools_CommonSettings.lineRangeMode;
                    appSet.waveforms.lineRangeStart = general.videoTools_CommonSettings.lineRangeStart;
                    appSet.waveforms.lineRangeEnd = general.videoTools_CommonSettings.lineRangeEnd;
                }

                if (appSet.vectorscope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSet.vectorscope.lineRangeMode = general.videoTools_CommonSettings.lineRangeMode;
                    appSet.vectorscope.lineRangeStart = general.videoTools_CommonSettings.lineRangeStart;
                    appSet.vectorscope.lineRangeEnd = general.videoTools_CommonSettings.lineRangeEnd;
                }

                if (appSet.spectrascope.lineRangeSyncFromVideoToolsCommonSettings)
                {
                    appSet.spectrascope.lineRangeMode = general.videoTools_CommonSettings.lineRangeMode;
                    appSet.spectrascope.lineRangeStart = general.videoTools_CommonSettings.lineRangeStart;
                    appSet.spectrascope.lineRangeEnd = general.videoTools_CommonSettings.lineRangeEnd;
                }
            }

            ShowMixerOutputOnAudioInput = appSet.general.showMixerOutputOnAudioInputSetting;

            // Subtitle

            var subtitle = appSet.subtitle;

            subtitlesShowBackground = subtitle.useSolidTextBackground;
            subtitlesBackgroundTransparency = subtitle.useSolidTextBackgroundTransparency;
            // The subtitle default font size is the Percent value from the attribute on the
            // fontSizeMultiplier enum value.
            var subtitle_fontSizeMultiplier_Att = subtitle.fontSizeMultiplier.GetAttribute<AppSettings.Subtitle.FontSizeDataAttribute>();
            subtitlesDefaultFontSize = subtitle_fontSizeMultiplier_Att.Percent;
            subtitlesUseCTC = subtitle.useCTCtimecode;
            subtitlesIgnorePosition = subtitle.ignorePositioning;

            // Audio Meter

            var audioMeter = appSet.audioMeter;

            audioMeterMode = audioMeter.dbValueMode;
            audioMeterYellowLevel = audioMeter.threshold.yellow;
            audioMeterRedLevel = audioMeter.threshold.red;
            audioMeterOrientation = audioMeter.orientation;

            // Takes the first visible channel number and the number of visible channels.
            SetAudioMeterDisplayCount(appSet.audioMeter.visibleChannelStartNo, appSet.audioMeter.noOfVisibleChannels);
            SetAudioMeterAudioSource(audioMeter.audioSource);

            // Waveforms

            var waveforms = appSet.waveforms;

            waveformSize = waveforms.size;
            waveformMode = waveforms.mode;
            SetWaveformEOTFMode(waveforms.eotfModeGraphType, waveforms.eotfModeGraphCombined);
            waveformShowGraticles = waveforms.showGraticules;
            waveformColorRange = waveforms.colorRange;

            // Vectorscope

            var vectorscope = appSet.vectorscope;

            vectorscopeSize = vectorscope.size;
            vectorscopeColorMatrix = vectorscope.colorMatrix;
            vectorscopeColorRange = vectorscope.colorRange;
            vectorscopeGraticulePercent = (int)vectorscope.graticulePercent;

            // PC Overlay Settings

            var pc_overlaySettings = appSet.pc_OverlaySettings;

            safeAreaMarkerPercentageHorizontal = pc_overlaySettings.safeAreaMarkerPercentage;
            safeAreaMarkerPercentageVertical = pc_overlaySettings.safeAreaMarkerPercentageVertical;

            // Timeline Settings

            var timelineSettings = appSet.timeline;

            // Waveform and vectorscope error logging are switched through enable/disable calls,
            // not a stored field.
            if (timelineSettings.assetsErrorsLogToTimeline_Waveforms)
                EnableWaveformLogError();
            else
                DisableWaveformLogError();

            if (timelineSettings.assetsErrorsLogToTimeline_Vectorscope)
                EnableVectorscopeLogError();
            else
                DisableVectorscopeLogError();

            // Streams Playback

            var streamPlayback = appSet.streamsPlayback;

            streamMinBufferTime = streamPlayback.streamMinBufferTimeInSeconds;
            streamUpdateTime = streamPlayback.streamUpdateTimeInSeconds;
            streamStartTimeout = streamPlayback.streamStartTimeoutInSeconds;

            // Language Detect

            bool canUseLanguageDetect = FeaturesMgr.Instance.IsEnable(Feature.LanguageDetection);

            var languageDetection = appSet.languageDetection;

            // Language detection needs both the LanguageDetection feature and the setting to be
            // on; either one being off disables it.
            EnableLanguageDetect = canUseLanguageDetect && languageDetection.enabled;

            // The model name is normalized against the known names and default. It is written back
            // into the settings only when it differs ignoring case, so a difference in case alone
            // leaves the stored name unchanged.
            string normalizedModelName = WhisperApiManager.NormalizeWhisperModelName(languageDetection.modelName, languageDetectionModelNames, languageDetectionDefaultModelName);
            if (!string.Equals(languageDetection.modelName, normalizedModelName, StringComparison.OrdinalIgnoreCase))
            {
                languageDetection.modelName = normalizedModelName;
            }

            // The confidence percentage is turned into a fraction by floating division, so 75
            // becomes 0.75. The normalized name is passed whether or not it was written back.
            SetLanguageDetectParams(languageDetection.startOffsetPercent, normalizedModelName, languageDetection.confidenceThresholdInPercent / 100.0, languageDetection.maxNoOfInstances, languageDetection.maxDurationInSeconds, languageDetection.cpuThreadPercent);

            // Text Language Detect

            var textLanguageDetection = appSet.textLanguageDetection;

            // Text language detection is gated by the same LanguageDetection feature check as
            // audio language detection.
            enableTextLanguageDetect = canUseLanguageDetect && textLanguageDetection.enabled;

            var license = LicenseMgr.Instance();

            // Dolby

            var dolby = appSet.dolby;

            // Dolby - Atmos

            var dolby_atmos = dolby.atmos;

            // These two Atmos fields are fixed values and ignore the settings object. The
            // remaining Atmos fields come from the settings.
            dolbyAtmosEnabled = true; // per IRIS-5767
            dolbyAtmosUseOriginalChannelConfig = false; // per IRIS-5840
            dolbyAtmosFallbackChannelConfig = dolby_atmos.fallbackChannelConfig;
            dolbyAtmosForceChannelConfig = dolby_atmos.forceChannelConfig;
            dolbyAtmosDynamicRangeCompression = dolby_atmos.dynamicRangeCompression;

            // Dolby - Atmos Master

            var dolby_atmosMaster = dolby.atmosMaster;

            // Without the Atmos Master license flag, nothing in this block is assigned, so the
            // master fields keep whatever values they already had.
            if (license.HasFlag(LicenseFlag.DolbyAtmos_Master))
            {
                dolbyAtmosMasterChannelConfig = dolby_atmosMaster.channelConfig;
                setDolbyAtmosMasterOverrideLatencySamples(dolby_atmosMaster.enableOverrideLatencySamples, dolby_atmosMaster.overrideLatencySamples);
                dolbyAtmosMasterAlignFFOA = dolby_atmosMaster.alignFFOA;
            }

            // Dolby - E

            var dolby_dolbyE = dolby.dolbyE;

            // Without the DolbyE license, decoding and PC-audio muting are forced off, while
            // dolbyE_ProgramFlags keeps its previous value.
            if (license.HasFlag(LicenseFlag.DolbyE))
            {
                dolbyE_EnableDecoding = dolby_dolbyE.enableDecoding;
                dolbyE_MutePCaudioWhenPassThrough = dolby_dolbyE.mutePCaudioWhenPassThrough;
                dolbyE_ProgramFlags = dolby_dolbyE.programFlags;
            }
            else
            {
                dolbyE_EnableDecoding = false;
                dolbyE_MutePCaudioWhenPassThrough = false;
            }

            // Dolby - DigitalPlus

            var dolby_dolbyDigitalPlus = dolby.dolbyDigitalPlus;

            dolbyDigitalPlusDynamicRangeCompression = dolby_dolbyDigitalPlus.dynamicRangeCompression;

            // The per-area apply methods take no arguments and run only after every field above is
            // set, in this fixed order.
            ApplyAppSettings_LoudnessMonitor();

            ApplyAppSettings_VideoTools();

            ApplyAppSettings_Waveforms();

            ApplyAppSettings_Vectorscope();
            ApplyAppSettings_Spectrascope();

            ApplyAppSettings_AudioMeter();
            ApplyAppSettings_AudioPhaseMeter();
            ApplyAppSettings_AudioWaveforms();

            ApplyAppSettings_HDR();

            ApplyAppSettings_Overlays();

            ApplyAppSettings_MediaMatch();

            // The SDI pipe starts on the default card and channel only for the main instance,
            // outside initialization, and when SDI was not set from the command line.
            if (!notForMainInstance && !isInit)
            {
                var instanceMgr = InstanceManager.Instance;

                if (!instanceMgr.sdiFromCommandLine)
                    instanceMgr.StartPipe(sdi_output.defaultCardNo, sdi_output.defaultChannel, true);
            }

            // OnAppSettingsApplied is raised last, so handlers see every field and every per-area
            // apply already done.
            if (!isInit)
                OnAppSettingsApplied();
        }

        /// <summary>
        /// Has an empty body; ApplyAppSettings calls it as the last of the per-area steps.
        /// </summary>
        public void ApplyAppSettings_MediaMatch()
        {

        }

        #region Fields: Profile Application Functions

        /// <summary>
        /// Three checks run in order, and the first failure returns false. They are the global
        /// settings' sdi_output.isEnabled (not the last applied appSet), a HasFlag call with the
        /// combined KonaDecode | BlueFish value, and IsSDICardExist.
        /// </summary>
        public bool IsSDIAvailable()
        {
            if (AppSettingsManager.Instance.data.sdi_output.isEnabled == false)
                return false;

            if (LicenseMgr.Instance().HasFlag(LicenseFlag.KonaDecode | LicenseFlag.BlueFish) == false)
                return false;

            if (!IsSDICardExist)
                return false;

            return true;
        }
        #endregion

        #region Fields: Marker handling

        /// <summary>
        /// Expects markers to be sorted ascending by value, as RefreshMarkers leaves them. Forward
        /// finds the first marker strictly after currentPosition, and backward the last one
        /// strictly before it, so a marker at the current position is skipped. Example: markers 0,
        /// 100, 250 with the position at 100 gives 250 going forward and 0 going back. If nothing
        /// qualifies, or nothing is loaded, nothing happens.
        /// </summary>
        private void GoToMarker_OnPrevNextPosition(bool isPrev = false)
        {
            if (isLoaded == false)
                return;

            if (markers.IsNullOrEmpty())
                return;

            int iPos = -1;

            if (isPrev == false)
            {
                for (int i = 0; i < markers.Count; ++i)
                {                
                    if (markers[i].value > currentPosition)
                    {
                        iPos = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = markers.Count - 1; i >= 0; --i)
                {
                    if (markers[i].value < currentPosition)
                    {
                        iPos = i;
                        break;
                    }
                }
            }
            if (iPos >= 0)
            {
                try
                {
                    // Convert.ToInt64 rounds a fractional value to the nearest whole number. Any
                    // exception from the conversion or the seek is swallowed, so the call just
                    // does nothing.
                    long position = Convert.ToInt64(markers[iPos].value);

                    PauseAndGoToPosition(position);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Steps backward to the nearest marker before the current position.
        /// </summary>
        public void GoToMarker_OnPrevPosition()
        {
            GoToMarker_OnPrevNextPosition(true);
        }

        /// <summary>
        /// Steps forward to the nearest marker after the current position.
        /// </summary>
        public void GoToMarker_OnNextPosition()
        {
            GoToMarker_OnPrevNextPosition();
        }

        /// <summary>
        /// Adds one marker per asset at that asset's start position, with the asset wrapped in
        /// extData by type. Example: in segment 0, sequence 0 has durations 100 and 50, giving
        /// markers at 0 and 100, and sequence 1 has 30, giving a marker at 0. Segment 1 then starts
        /// at max(150, 30) = 150. Assets are read in the given order, so a segment index that comes
        /// back later starts from the latest maximum.
        /// </summary>
        private void GettingMarkersFromCompositionData<T>(ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker> markers, IEnumerable<T> assets,Asset.Type assetType) where T : Asset
        {
            if (assets.IsNullOrEmpty())
                return;

            // Positions begin at 0 rather than at any start timecode.
            var currentStartTC = 0.0; // dont calculate with start time code (IRIS-6941 - CPL)

            var sequencePosition = new Dictionary<int, double>();
            int currentSegmentIndex = -1;

            int numAssets = assets.Count();

            for(int i = 0; i < numAssets; ++i)
            {
                var asset = assets.ElementAt(i);
                var cd = asset.compositionData;

                // On a segment change, the base becomes the furthest end of the previous segment's
                // sequences, and per-sequence tracking restarts.
                if (cd.SegmentIndex != currentSegmentIndex)
                {
                    if (sequencePosition.Count > 0)
                    {
                        currentStartTC = sequencePosition.Max(o => o.Value);
                    }

                    sequencePosition = new Dictionary<int, double>();
                    currentSegmentIndex = cd.SegmentIndex;
                }

                // The duration is in frames at the player's FrameRate when a conversion is
                // returned. Otherwise the raw composition duration is used.
                var valueInFrames = cd.GetValueInFrames(this.FrameRate);

                var duration = cd.duration;

                if (valueInFrames != null) {
                    duration = (long)valueInFrames.duration;
                }

                var marker = new CommonControls.Controls.MainPlayer.Markers.Markers.Marker();
                
                // Any asset type other than video, audio or subtitle leaves extData null.
                if (assetType == Asset.Type.VIDEO)
                {
                    var videoMarkerEx = new VideoAssetMarker()
                    {
                        asset = asset as VideoAsset
                    };
                    marker.extData = videoMarkerEx;
                }
                else if (assetType == Asset.Type.AUDIO)
                {
                    var audioMarkerEx = new AudioAssetMarker()
                    {
                        asset = asset
                    };

                    marker.extData = audioMarkerEx;
                }
                else if(assetType == Asset.Type.SUBTITLE)
                {
                    var subtitleMarkerEx = new SubtitleAssetMarker()
                    {
                        asset = asset
                    };

                    marker.extData = subtitleMarkerEx;
                }

                // The first asset of each sequence in the segment starts at the segment base.
                if (!sequencePosition.ContainsKey(cd.SequenceIndex))
                    sequencePosition[cd.SequenceIndex] = currentStartTC;

                var value = sequencePosition[cd.SequenceIndex];
                marker.value = value;

                markers.Add(marker);
                // The sequence position advances only after the marker is placed, so the marker
                // sits at the asset's start, not its end.
                sequencePosition[cd.SequenceIndex] += duration;
            } 
        }

        /// <summary>
        /// Returns null when the package is missing, not IMF, lacks IMF extension data or IMF data,
        /// or has no matching CPL. Otherwise each CPL marker resource is wrapped with seconds-based
        /// composition data, and resources are laid out with the same segment and sequence rules as
        /// the asset markers. Each inner marker is placed at its resource's start plus its Offset.
        /// </summary>
        private IEnumerable<CommonControls.Controls.MainPlayer.Markers.Markers.Marker> GettingMarkersFromIMF(AssetPackage assetPackage)
        {
            if (assetPackage == null)
                return null;

            if (assetPackage.type != AssetPackage.Type.IMF)
                return null;

            var ext_data = assetPackage.type_extData as AssetPackage.ExtData_IMF;

            if (ext_data == null)
                return null;

            var imf_data = assetPackage.extData as CommonControls.Code.IMF.Datas.Data;

            if (imf_data == null)
                return null;

            // The first CPL whose Id equals the package's cplID is used.
            var cpl = imf_data.cplList.FirstOrDefault(c => c.Id == ext_data.cplID);

            if (cpl == null)
                return null;

            var markerResources = cpl.SegmentList.SelectMany(seg => seg.markerResources);

            var list = new List<MarkerResourceWithCompositionData>();

            foreach (var markerResource in markerResources)
            {
                // The IN_TIME_SECONDS value type lets GetValueInFrames convert the entry point and
                // duration at the player frame rate.
                var cd = new Asset.CompositionData()
                {
                    valueType = Asset.CompositionData.ValueType.IN_TIME_SECONDS,
                    entryPoint = markerResource.EntryPoint,
                    duration = markerResource.Duration,
                    editRate = markerResource.EditRate,
                    SegmentIndex = markerResource.SegmentIndex,
                    SequenceIndex = markerResource.SequenceIndex
                };

                var withCD = new MarkerResourceWithCompositionData()
                {
                    markerResource = markerResource,
                    compositionData = cd
                };

                list.Add(withCD);
            }

            var markers = new List<CommonControls.Controls.MainPlayer.Markers.Markers.Marker>();
            var currentStartTC = 0.0; // dont calculate with start time code (IRIS-6941 - CPL)

            var sequencePosition = new Dictionary<int, double>();
            int currentSegmentIndex = -1;

            int numAssets = list.Count();

            for (int i = 0; i < numAssets; ++i)
            {
                var markerResourceCD = list.ElementAt(i);
                var cd = markerResourceCD.compositionData;

                if (cd.SegmentIndex != currentSegmentIndex)
                {
                    if (sequencePosition.Count > 0)
                    {
                        currentStartTC = sequencePosition.Max(o => o.Value);
                    }

                    sequencePosition = new Dictionary<int, double>();
                    currentSegmentIndex = cd.SegmentIndex;
                }

                var valueInFrames = cd.GetValueInFrames(this.FrameRate);

                var duration = cd.duration;

                if (valueInFrames != null)
                {
                    duration = (long)valueInFrames.duration;
                }

                if (!sequencePosition.ContainsKey(cd.SequenceIndex))
                    sequencePosition[cd.SequenceIndex] = currentStartTC;

                var value = sequencePosition[cd.SequenceIndex];

                foreach (var markerData in markerResourceCD.markerResource.Markers)
                {
                    var marker = new CommonControls.Controls.MainPlayer.Markers.Markers.Marker()
                    {
                        extData = new IMFMarker()
                        {                      
                            marker = markerData
                        }
                    };

                    // Markers without an Offset are dropped. The Offset is added unconverted to
                    // the resource's start position.
                    if (markerData.Offset.HasValue)
                    {
                        marker.value = value;
                        marker.value += markerData.Offset.Value;
                        markers.Add(marker);
                    }
                }

                // The resource's duration still advances its sequence even when none of its
                // markers were kept.
                sequencePosition[cd.SequenceIndex] += duration;
            }

            return markers;
        }

        /// <summary>
        /// Rebuilds the marker list from the current package and replaces this.markers with a new
        /// collection rather than editing the old one. The final OrderBy is stable, so markers with
        /// equal values keep their insertion order: video, audio, subtitle, IMF, then Dolby Vision.
        /// </summary>
        public void RefreshMarkers()
        {
            var newMarkers = new ObservableCollection<CommonControls.Controls.MainPlayer.Markers.Markers.Marker>();

            var ap = this.currentAssetPackage;

            // With no package loaded, the list becomes an empty collection.
            if (ap == null)
            {
                this.markers = newMarkers;
                return;
            }    

            var videos = ap.videos.Where(a => a.compositionData != null);
            GettingMarkersFromCompositionData(newMarkers, videos, Asset.Type.VIDEO);

            // Only the first audio channel's audios contribute audio markers.
            var assetAudioChannel = ap.audioChannels.FirstOrDefault();
            if(assetAudioChannel != null)
            {
                var audios = assetAudioChannel.audios.Where(a => a.compositionData != null);
                GettingMarkersFromCompositionData(newMarkers, audios, Asset.Type.AUDIO);
            }

            var subtitles = ap.subtitles.Where(a => a.compositionData != null);
            GettingMarkersFromCompositionData(newMarkers, subtitles, Asset.Type.SUBTITLE);

            // Null comes back for non-IMF packages, and the IsNullOrEmpty check skips it.
            var imfMarkers = GettingMarkersFromIMF(ap);
            if (!imfMarkers.IsNullOrEmpty())
                newMarkers.AddRange(imfMarkers);

            if (dolbyVisionMgr != null)
            {
                if (!dolbyVisionMgr.Markers.IsNullOrEmpty())
                    newMarkers.AddRange(dolbyVisionMgr.Markers);

            }

            // The ascending sort is what the previous/next marker search depends on.
            this.markers = newMarkers.OrderBy(n => n.value).ToObservableCollection();
        }
        #endregion
    }
}
