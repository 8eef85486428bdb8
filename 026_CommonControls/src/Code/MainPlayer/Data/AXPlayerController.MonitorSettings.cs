/*
 * Copies application settings onto the player controller's fields and setters: waveform,
 * vectorscope, HDR, DCP XYZ/RGB conversion, audio delay, SDI genlock, safe-area markers, overlays
 * and the loudness monitor. Most apply methods read AppSettingsManager.Instance.data when no
 * AppSettings instance is passed, so a separately created instance (for example when exporting
 * settings) can be applied the same way. ApplyAppSettings_InRealTime applies its own group and
 * then passes the same instance on to ApplyAppSettings_HDR and ApplyAppSettings_Overlays. The HDR
 * and loudness settings are checked against the license. The audio source setters all turn an
 * AudioSource tab into an input-or-mix flag through GetUseAudioSourceFromInput.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        #region プロパティ設定

        /// <summary>
        /// アプリケーション設定でのWaveformsの設定の適用
        /// </summary>
        public void ApplyAppSettings_Waveforms()
        {
            // Always reads the current settings singleton; unlike the HDR and loudness methods,
            // there is no parameter for applying another AppSettings instance.
            var waveforms = AppSettingsManager.Instance.data.waveforms;

            this.waveformSize = waveforms.size;
            this.waveformMode = waveforms.mode;
            // The EOTF graph type and its combined flag are applied together through one setter
            // rather than by plain field assignment.
            this.SetWaveformEOTFMode(waveforms.eotfModeGraphType, waveforms.eotfModeGraphCombined);
            this.waveformShowGraticles = waveforms.showGraticules;
            this.waveformColorRange = waveforms.colorRange;
            this.waveformShowErrors = waveforms.showErrors;
            this.waveformErrorBlackThresholdPercent = waveforms.errorBlackThresholdPerecent;
            this.waveformErrorWhiteThresholdPercent = waveforms.errorWhiteThresholdPerecent;
            this.waveformLineRangeMode = waveforms.lineRangeMode;
            this.waveformLineRangeStart = waveforms.lineRangeStart;
            this.waveformLineRangeEnd = waveforms.lineRangeEnd;
        }

        /// <summary>
        /// アプリケーション設定でのVectorscopeの設定の適用
        /// </summary>
        public void ApplyAppSettings_Vectorscope()
        {
            // Like the waveform method, this only reads the current settings singleton.
            var vectorscope = AppSettingsManager.Instance.data.vectorscope;

            this.vectorscopeSize = vectorscope.size;
            this.vectorscopeColorMatrix = vectorscope.colorMatrix;
            this.vectorscopeColorRange = vectorscope.colorRange;
            // The cast to int drops any fractional part, so a stored 75.9 becomes 75.
            this.vectorscopeGraticulePercent = (int)vectorscope.graticulePercent;

            this.vectorscopeShowErrors = vectorscope.showErrors;
            this.vectorscopeErrorThresholdPercent = vectorscope.errorThresholdPerecent;


            this.vectorscopeLineRangeMode = vectorscope.lineRangeMode;
            this.vectorscopeLineRangeStart = vectorscope.lineRangeStart;
            this.vectorscopeLineRangeEnd = vectorscope.lineRangeEnd;
        }

        /// <summary>
        /// アプリケーション設定でのHDRの設定の適用 (多くは再スキャンが必要)
        /// </summary>
        public void ApplyAppSettings_HDR(AppSettings appSet = null)
        {
            // Passing null selects the current settings; ApplyAppSettings_InRealTime passes its
            // own instance here so that one call applies a single consistent AppSettings.
            if (appSet == null)
            {
                appSet = AppSettingsManager.Instance.data;
            }

            var hdr = appSet.hdr;

            // 再スキャンが必要なもの
            this.hdrCaptionsBrightnessLevelPQ = hdr.captionsBrightnessLevel_PQ;
            // The caption brightness levels for PQ and HLG are assigned before the license check,
            // so they are applied whether or not the HDR license is present.
            this.hdrCaptionsBrightnessLevelHLG = hdr.captionsBrightnessLevel_HLG;

            // ライセンス判定
            if (LicenseMgr.Instance().HasFlag(LicenseFlag.HDR) == false)
            {
                // ライセンスがない場合は表示しない様設定を OFF に書き換え→保存は行わない
                this.hdrMode = HDRMode.OFF;
            }
            else
            {
                // Only reached with the HDR license. Without it, hdrMode alone is forced to OFF,
                // and the primaries, PQ setting, gamma, split screen and vivid mode keep whatever
                // values they held before.
                this.hdrMode = hdr.applyMode;
                this.SetHDROptionsForPQColorPrimaries(hdr.defaultPQSettingColorPrimaryType, hdr.customPQSettingColorPrimaries);
                this.SetHDROptionsForPQSetting(hdr.customPQSetting);

                // The stored display gamma is converted to double for the controller field.
                this.hdrDisplayGamma = (double)hdr.displayGamma;
                this.hdrTestSplitScreen = hdr.testSplitScreen;
                this.hdrEnableVividMode = hdr.enableVividMode;
            }

            // The overlay line range and colours are applied outside the license branch, so they
            // are set in both cases.
            var hdrOverlay = hdr.hdrOverlay;

            this.hdrOverlayFilterLineRange = hdrOverlay.filterLineRangeGraph;
            this.hdrOverlayColor = hdrOverlay.color;
            this.hdrOverlayWarningColor = hdrOverlay.warningColor;
        }

        /// <summary>
        /// アプリケーション設定での DCP の設定の適用
        /// </summary>
        /// <param name="appSet"></param>
        public void ApplyAppSettings_InRealTime(AppSettings appSet)
        {
            // appSet has no default here; reading appSet.dcp on a null reference throws
            // NullReferenceException, so callers must pass an instance.
            var dcp = appSet.dcp;
            this.enableXYZtoRGB = dcp.useXYZcolorSpace;
            this.enableFrameSequenceXYZtoRGB = dcp.useXYZcolorSpaceForFrameSequence;
            // The gamma values are converted to double, in the same way as the HDR display gamma.
            this.xyzGamma = (double)dcp.XYZGamma;
            this.rgbGamma = (double)dcp.RGBGamma;
            // The black offsets and gains are copied channel by channel, from the red, green and
            // blue parts of the stored values into separate XYZ fields.
            this.xyzRedBlackOffset = dcp.RGB_blackOffset.red;
            this.xyzGreenBlackOffset = dcp.RGB_blackOffset.green;
            this.xyzBlueBlackOffset = dcp.RGB_blackOffset.blue;
            this.xyzRedGainPercent = dcp.RGB_gain.red;
            this.xyzGreenGainPercent = dcp.RGB_gain.green;
            this.xyzBlueGainPercent = dcp.RGB_gain.blue;

            var playback = appSet.playback;
            // The audio delay goes through a setter method rather than a field assignment.
            this.SetAudioStartOffset(playback.audioDelay);

            var sdiOutputGenlock = appSet.sdi_output.genlock;
            // The genlock source and its vertical and horizontal phase are taken from
            // sdi_output.genlock.
            this.SDIGenlockSource = sdiOutputGenlock.source;
            this.SDIGenlockVPhase = sdiOutputGenlock.verticalPhase;
            this.SDIGenlockHPhase = sdiOutputGenlock.horizontalPhase;

            var pcMonitor = appSet.pc_OverlaySettings;
            // The horizontal marker takes safeAreaMarkerPercentage, and the vertical marker takes
            // its own safeAreaMarkerPercentageVertical value.
            this.safeAreaMarkerPercentageHorizontal = pcMonitor.safeAreaMarkerPercentage;
            this.safeAreaMarkerPercentageVertical = pcMonitor.safeAreaMarkerPercentageVertical;

            // HDR is applied before the overlays, and both receive the same appSet, so the whole
            // update comes from one settings instance.
            this.ApplyAppSettings_HDR(appSet);
            this.ApplyAppSettings_Overlays(appSet);
        }
        #endregion
        #region オーディオ (一部 ラウドネスメーター以外)

        /// <summary>
        /// 入力オーディオを使用するか否か。
        /// </summary>
        /// <param name="audioSource">オーディオソースのタブ</param>
        /// <param name="appSet">アプリケーション設定 (特に指定しなければ現在のアプリケーション設定) </param>
        /// <returns></returns>
        public bool GetUseAudioSourceFromInput(AudioSource audioSource, AppSettings appSet = null)
        {
            // When appSet is null, the Default tab is resolved against the current application
            // settings.
            if (appSet == null)
            {
                appSet = AppSettingsManager.Instance.data;
            }

            // オーディオソースによって API 設定を切り換え。
            // 入力オーディオを使うならInput(入力オーディオ)、そうでないならOutput(Mixオーディオ)で各機能を設定。
            if (audioSource == AudioSource.Default)
            {
                // アプリケーション設定から設定
                return appSet.general.useAudioSourceFromInput;
            }
            else if (audioSource == AudioSource.Input)
            {
                // 入力オーディオは強制的に設定
                return true;
            }
            else
            {
                // 出力オーディオは強制的に設定
                return false;
            }
        }

        /// <summary>
        /// 特定のオーディオソースが使われた時の，最大のオーディオチャンネル数。
        /// </summary>
        /// <param name="audioSource">オーディオソースのタブ</param>
        /// <param name="appSet">アプリケーション設定 (特に指定しなければ現在のアプリケーション設定) </param>
        /// <returns></returns>
        public int GetMaximumAudioChannelCount(AudioSource audioSource, AppSettings appSet = null)
        {
            // Default follows general.useAudioSourceFromInput, Input always gives true, and any
            // other value gives false.
            bool input = this.GetUseAudioSourceFromInput(audioSource, appSet);

            // Mix output always reports 16 channels, while input reports AUDIO_INPUT_CHANNEL_MAX.
            // For example, AudioSource.Output resolves to false, so the result is 16.
            if (input == false)
            {
                // 出力オーディオは16ch
                return 16;
            }
            else
            {
                // 入力オーディオ
                return AUDIO_INPUT_CHANNEL_MAX;
            }
        }
        #endregion

        #region Loudness Settings
        /// <summary>
        /// デフォルトの Dolby Dialogue Intelligence の設定を取得する。
        /// 設定していれば使わない (それぞれ変えることは出来るので)
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting GetDefaultDolbyDialogueIntelligenceSetting(DolbyDialogueIntelligenceLoudnessMode mode)
        {
            // The initializer already sets a threshold of 20 and both true-peak flags to false.
            // The per-mode branches below assign the same values, so every mode, including any
            // mode not listed, gets 20/false/false.
            var setting = new AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting()
            {
                mode = mode,
                speechDetectionThreshold = 20,
                useTruePeakDCBlock = false,
                useTruePeakEmphasis = false
            };

            // The branches give each mode its own place for defaults. At present each branch
            // repeats the initializer values.
            if (mode == DolbyDialogueIntelligenceLoudnessMode.BS1770_1)
            {
                // BS1770-1のデフォルト
                setting.speechDetectionThreshold = 20;
                setting.useTruePeakDCBlock = false;
                setting.useTruePeakEmphasis = false;
            }
            else if (mode == DolbyDialogueIntelligenceLoudnessMode.BS1770_2)
            {
                // BS1770-2のデフォルト
                setting.speechDetectionThreshold = 20;
                setting.useTruePeakDCBlock = false;
                setting.useTruePeakEmphasis = false;
            }
            else if (mode == DolbyDialogueIntelligenceLoudnessMode.LEQA)
            {
                // LEQAのデフォルト　(SpeechDetectionはBS1770-1と同じ)
                setting.speechDetectionThreshold = 20;
                setting.useTruePeakDCBlock = false;
                setting.useTruePeakEmphasis = false;
            }

            // A new object is returned on each call, so the caller can change it without affecting
            // other callers.
            return setting;
        }

        /// <summary>
        /// 指定した Standard Loudness Measurement の type に合致する LoudnessProfile を取得する。
        /// </summary>
        /// <param name="loudnessMeasurementType"></param>
        /// <returns></returns>
        public LoudnessProfile GetStandardLoudnessProfile(string loudnessMeasurementType)
        {
            // The parameter is copied to a local, which is the value the lambda below captures.
            var ltype = loudnessMeasurementType;
            var profiles = this.loudnessProfiles;

            // Only types listed in TypesForStandard are searched. Any other type returns null,
            // even if loudnessProfiles holds a profile with that type.
            if (LoudnessMeasurementTypes.TypesForStandard.Contains(loudnessMeasurementType))
            {
                // The type is matched case-insensitively, and the first match wins. The result is
                // null when no profile matches.
                var profile = profiles.FirstOrDefault(p => p.type.Equals(ltype, StringComparison.OrdinalIgnoreCase));

                return profile;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// アプリケーション設定での，Loudness Monitor の設定の適用。
        /// 
        /// </summary>
        /// <param name="appSet">指定しない場合は現在の設定を使用。インスタンスを新たに生成した（エクスポート設定時）場合は、そのインスタンスを指定する必要がある。</param>
        public void ApplyAppSettings_LoudnessMonitor(AppSettings appSet = null)
        {
            if (appSet == null)
            {
                appSet = AppSettingsManager.Instance.data;
            }
            // Every later step reads from this loudness monitor section of the chosen AppSettings
            // instance.
            var loudnessMonitorSetting = appSet.loudnessMonitor;

            // 設定データの自己補正を行い、補正があれば保存する
            if (loudnessMonitorSetting.SelfDataCorrection())
            {
                // SelfDataCorrection reports whether it changed anything, and the instance is
                // saved only in that case. This happens before the license check, so corrections
                // are saved even without a license.
                appSet.Save();
            }
            
            // ライセンス判定
            if (LicenseMgr.Instance().HasFlag(LicenseFlag.AUDIO_LOUDNESS) == false)
            {
                // ライセンスがない場合は表示しない様フラグを OFF に書き換えるのみ (個々の設定は保存しておく)
                this.enableAudioTrackLoudnessMeasurement = false;
                // Without the loudness license, only the two display flags are cleared. The stored
                // settings remain as they are.
                this.enableAudioLoudnessMeasurementFromInputTracks = false;
                // This early return skips everything below, so the speaker-config params, decimal
                // places, audio source and input/output configs keep their previous values.
                return;
            }

            // ターゲットチャンネルレイアウトごとのラウドネス測定タイプを適用
            var atmosTypes_for_TargetChannelLayout = loudnessMonitorSetting.LoudnessMeasurementConfigTypeForTargetChannelLayouts;
            var descriptions = LoudnessMeasurementTypes.Descriptions;
            var customConfigs = loudnessMonitorSetting.CustomLoudnessMeasurementConfigs;
            // The profiles are fetched once before the loop and reused for every entry.
            var profiles = this.GetLoudnessProfiles();

            foreach (var t in atmosTypes_for_TargetChannelLayout)
            {
                // 基本的に型名は識別子と同一だが、翻訳済みのものを取得している
                var ltype = t.LoudnessMeasurementType;
                
                // The profile name starts as the raw type string. It is replaced by the
                // description for a known built-in type, or by a matching custom config's
                // Description; if neither exists, the raw string remains.
                var i = ltype; // i は profilenameを指す.
                LoudnessMeasurementConfig custom_loudnessMeasurementConfig = null;
                if (descriptions.ContainsKey(ltype))
                {
                    i = descriptions[ltype];
                }
                else
                {
                    // Custom configs are looked up only when the type has no built-in description.
                    // They are matched by exact uuid equality, and the first match is used.
                    custom_loudnessMeasurementConfig = customConfigs.FirstOrDefault(cc => cc.uuid == ltype);
                    if (custom_loudnessMeasurementConfig != null)
                    {
                        i = custom_loudnessMeasurementConfig.Description;
                    }
                }

                // A new params object is built for each target channel layout.
                var m = new LoudnessParamsForSpeakerConfig();
                m.speakerConfig = t.TargetChannelLayout;
                m.profileName = i;
                // The applied flag records whether the entry was resolved. Entries that stay
                // unresolved are never pushed to the player.
                var applied = false;

                if (custom_loudnessMeasurementConfig == null)
                {
                    // 存在するLoudnessProfileを指定するケース
                    var profile = profiles.FirstOrDefault(p => p.type.Equals(ltype, StringComparison.OrdinalIgnoreCase));
                    // The profile is matched case-insensitively by type and supplies the Standard
                    // decoder's values.
                    if (profile != null)
                    {
                        m.loudnessDecoderType = LoudnessDecoderType.Standard;
                        m.ApplyValuesFromLoudnessProfile(profile);
                        applied = true;
                    }

                    // The DDI identifiers are compared with case-sensitive Equals, unlike the
                    // case-insensitive profile lookup above.
                    if (!applied)
                    {
                        // Dolby Dialogue Intelligence
                        if (ltype.Equals("DDI_WITH_BS1770_1"))
                        {
                            m.loudnessDecoderType = LoudnessDecoderType.DolbyDialogueIntelligence;
                            m.dolbyLoudnessMode = DolbyDialogueIntelligenceLoudnessMode.BS1770_1;
                            applied = true;
                        }
                        else if (ltype.Equals("DDI_WITH_BS1770_2"))
                        {
                            m.loudnessDecoderType = LoudnessDecoderType.DolbyDialogueIntelligence;
                            m.dolbyLoudnessMode = DolbyDialogueIntelligenceLoudnessMode.BS1770_2;
                            applied = true;
                        }
                        else if (ltype.Equals("DDI_WITH_LEQA"))
                        {
                            m.loudnessDecoderType = LoudnessDecoderType.DolbyDialogueIntelligence;
                            m.dolbyLoudnessMode = DolbyDialogueIntelligenceLoudnessMode.LEQA;
                            applied = true;
                        }

                        if (applied)
                        {
                            // A built-in DDI type has no stored per-layout options, so the
                            // defaults are used: threshold 20, with both true-peak flags false.
                            var ddiSetting = this.GetDefaultDolbyDialogueIntelligenceSetting(m.dolbyLoudnessMode);
                            m.dolbyLoudnessSpeechDetectionThreshold = ddiSetting.speechDetectionThreshold;
                            m.dolbyLoudnessTruePeakDCBlock = ddiSetting.useTruePeakDCBlock;
                            m.dolbyLoudnessTruePeakEmphasis = ddiSetting.useTruePeakEmphasis;

                            // The DDI profile for the selected mode is then applied on top of the
                            // DDI fields set above.
                            var ddiProfile = this.getDolbyDialogueIntelligenceLoudnessProfile(m.dolbyLoudnessMode);
                            m.ApplyValuesFromLoudnessProfile(ddiProfile);
                        }
                    }
                }
                else
                {
                    // カスタムのLoudnessMeasurementConfigを指定するケース
                    var algorithm = custom_loudnessMeasurementConfig.Algorithm;
                    // A custom config without an Algorithm, or one whose needed parameter block is
                    // null, leaves applied false, and that layout is skipped.
                    if (algorithm != null)
                    {
                        m.loudnessDecoderType = algorithm.loudnessDecoderType;

                        // A Standard custom config takes its window, gating, target and filter
                        // values straight from customLoudnessProfileParams rather than from a
                        // profile.
                        if (m.loudnessDecoderType == LoudnessDecoderType.Standard)
                        {
                            // Custom
                            if (algorithm.customLoudnessProfileParams != null)
                            {
                                m.targetLoudness = algorithm.customLoudnessProfileParams.targetLoudness;
                                m.shortTermWindow = algorithm.customLoudnessProfileParams.shortTermWindow;
                                m.momentaryWindow = algorithm.customLoudnessProfileParams.momentaryWindow;
                                m.gating = algorithm.customLoudnessProfileParams.gating;
                                m.useBS1770_3FIRFilter = algorithm.customLoudnessProfileParams.useBS1770_3FIRFilter;
                                // The reference profile supplies only the units. If its type is
                                // not a standard type, or no profile matches, the lookup returns
                                // null and ?. leaves units null.
                                var referenceProfile = this.GetStandardLoudnessProfile(algorithm.customLoudnessProfileParams.referenceLoudnessMeasurementType);

                                m.units = referenceProfile?.units; // その時、その時の言語で出す.

                                applied = true;
                            }
                        }
                        else if (m.loudnessDecoderType == LoudnessDecoderType.DolbyDialogueIntelligence)
                        {
                            // Dolby Dialogue Intelligence
                            if (algorithm.dolbyDialogueIntelligenceSetting != null)
                            {
                                // A custom DDI config uses its stored mode, threshold and flags
                                // instead of the defaults, and then applies that mode's profile,
                                // as the built-in DDI path does.
                                m.dolbyLoudnessMode = algorithm.dolbyDialogueIntelligenceSetting.mode;
                                m.dolbyLoudnessSpeechDetectionThreshold = algorithm.dolbyDialogueIntelligenceSetting.speechDetectionThreshold;
                                m.dolbyLoudnessTruePeakDCBlock = algorithm.dolbyDialogueIntelligenceSetting.useTruePeakDCBlock;
                                m.dolbyLoudnessTruePeakEmphasis = algorithm.dolbyDialogueIntelligenceSetting.useTruePeakEmphasis;

                                var ddiProfile = this.getDolbyDialogueIntelligenceLoudnessProfile(m.dolbyLoudnessMode);
                                m.ApplyValuesFromLoudnessProfile(ddiProfile);

                                applied = true;
                            }
                        }
                    }
                }

                // Only resolved layouts are pushed. Unknown types, null algorithms and missing
                // parameter blocks are skipped without any error.
                if (applied)
                {
                    this.SetAudioLoudnessParamsForSpeakerConfig(m);
                }

            }


            #region 小数表示を何桁にするか:

            // The stored decimal place count sets how many decimals the audio waveform values
            // show.
            var precition = loudnessMonitorSetting.displayValueDecimalPlaceCount;
            this.audioWaveformDecimalPlaces = precition;

            #endregion

            #region オーディオソース

            // The appSet is passed on below, so the Default source is resolved against the same
            // instance being applied, not against the singleton.
            var processAudioSource = loudnessMonitorSetting.audioSource;

            // 使用するオーディオソースからオーディオ機能の設定
            this.SetAudioLoudnessAudioSource(processAudioSource, appSet);

            #endregion

            #region Loudness Monitor Output

            var enableOutputloudnessMeasurement = loudnessMonitorSetting.EnableOutputLoudnessMeasurement_FromCustomConfigs;
            if (enableOutputloudnessMeasurement)
            {
                // When this is enabled, the output speaker configs come from the stored list. When
                // disabled, null is passed, which replaces any earlier configs.
                this.SetAudioLoudnessOutputSpeakerConfigs(loudnessMonitorSetting.OutputLoudnessMeasurementConfigs);
            }
            else
            {
                this.SetAudioLoudnessOutputSpeakerConfigs(null);
            }
            #endregion

            #region Loudness Monitor Input

            var enableInputloudnessMeasurement = loudnessMonitorSetting.EnableInputLoudnessMeasurement_FromCustomConfigs;
            if (enableInputloudnessMeasurement)
            {
                // The input side follows the same rule: the stored list when enabled, and null
                // otherwise.
                this.SetAudioLoudnessInputSpeakerConfigs(loudnessMonitorSetting.InputLoudnessMeasurementConfigs);
            }
            else
            {
                this.SetAudioLoudnessInputSpeakerConfigs(null);
            }
            #endregion


            // アセットのcontentのaudioのtrackのAudio Loudnessの表示
            this.enableAudioTrackLoudnessMeasurement = loudnessMonitorSetting.enableAssetAudioTrackLoudnessMeasurement;

            // Inputの表示
            this.enableAudioLoudnessMeasurementFromInputTracks = loudnessMonitorSetting.EnableInputLoudnessMeasurement_FromInputTracks;

        }

        /// <summary>
        /// 指定のラウドネスマッピングから，ラウドネスmeasurementに使用する必要のあるチャンネルのインデックスを返す。
        /// </summary>
        /// <param name="loudnessChannelLayout"></param>
        /// <param name="mappings"></param>
        /// <returns></returns>
        private IEnumerable<int> GetLoudnessChannelMapping(AppSettings.LoudnessMonitor.LoudnessChannelLayouts loudnessChannelLayout, List<AppSettings.LoudnessMonitor.LoudnessChannelMapping> mappings)
        {
            // A null mapping list is treated as empty before it is handed to AudioLoudnessManager.
            var loudnessMapping = mappings ?? new List<AppSettings.LoudnessMonitor.LoudnessChannelMapping>();

            // Only enabled mappings are kept, and each zero-based channelNumber is shifted to
            // one-based, so channel 0 becomes index 1.
            return AudioLoudnessManager.AudioLoudnessManager.GetLoudnessChannelMappingsFromAppSet(loudnessChannelLayout, loudnessMapping)
                .Where(y => y.enabled)
                .Select(x => x.channelNumber + 1);
        }

        /// <summary>
        /// Audio Meter (オーディオソースバー下部の) の設定を，アプリケーション設定によらず適用する.
        /// </summary>
        /// <param name="audioSource"></param>
        public void SetAudioMeterAudioSource(AudioSource audioSource)
        {
            // The appSet is omitted, so Default always reads the current settings. A true value
            // means input audio, even though the variable is named output.
            var output = this.GetUseAudioSourceFromInput(audioSource);
            this.audioMeterSourceFromInput = output; // 出力なら Mix の設定を使わさせるように switch.
        }

        /// <summary>
        /// Audio Phase Meter (オーディオソースバー下部の) の設定を，アプリケーション設定によらず適用する.
        /// </summary>
        /// <param name="audioSource"></param>
        public void SetAudioPhaseMeterAudioSource(AudioSource audioSource)
        {
            // The phase meter is resolved the same way as the audio meter, and only its own source
            // flag is set.
            var output = this.GetUseAudioSourceFromInput(audioSource);
            this.audioPhaseMeterSourceFromInput = output; // 出力なら Mix の設定を使わさせるように switch.
        }

        /// <summary>
        /// Audio Waveforms (オーディオソースバー下部の) の設定を，アプリケーション設定によらず適用する.
        /// </summary>
        /// <param name="audioSource"></param>
        public void SetAudioWaveformsAudioSource(AudioSource audioSource)
        {
            // True makes the audio waveform show input audio, and false makes it show the mix.
            var source = this.GetUseAudioSourceFromInput(audioSource);
            this.audioWaveformShowInput = source; // 出力なら Mix の設定を使わさせるように switch.
        }

        /// <summary>
        /// Audio Loudness で使用するオーディオソースを設定する。
        /// (appSet を指定しない場合は現在のアプリケーション設定を使用。)
        /// </summary>
        /// <param name="audioSource"></param>
        /// <param name="appSet"></param>
        public void SetAudioLoudnessAudioSource(AudioSource audioSource, AppSettings appSet = null)
        {
            // Unlike the meter setters, this accepts an appSet, so that
            // ApplyAppSettings_LoudnessMonitor can resolve Default against the instance it is
            // applying.
            var output = this.GetUseAudioSourceFromInput(audioSource, appSet);
            this.AudioLoudnessSourceFromInput = output; // 出力なら Mix の設定を使わさせるように switch.
        }

        #endregion
    }
}
