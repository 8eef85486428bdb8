/*
 * Turns property-change notifications from the player controller into calls on this Publisher's
 * per-topic publish methods. AxPlayerController_PropertyChanged compares e.PropertyName against a
 * fixed chain of string literals. For the first match, it reads the current value from
 * axPlayerController, or from settings or the mixer editor, and passes it on. Values are read when
 * the handler runs rather than taken from the event arguments, so each publish carries whatever
 * state the source holds at that moment. Some names fan out to two publish calls, several names
 * share one call, and a name that matches no branch is ignored.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Controls.MainPlayer.AudioMixer.Editor;
using System.ComponentModel;
using System.Reactive.Subjects;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        /// <summary>
        /// The signature fits PropertyChangedEventHandler. The == comparisons are ordinal and
        /// case-sensitive, so "FrameRate" and "frameRate" would be different topics and a misspelt
        /// name silently does nothing. e is dereferenced without a check, so a null argument throws
        /// before any branch runs. Only the first matching branch executes because the chain is
        /// else-if, so listing a name twice would leave the later branch unreachable.
        /// </summary>
        void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both this tick and the "statistics" name publish the statistics, so subscribers get
            // refreshed figures at least on each timer hit even when no separate statistics change
            // is raised.
            if (e.PropertyName == "oneSecondTimerHit")
            {
                StatisticsChanged(axPlayerController.statistics);
            }
            else if (e.PropertyName == "currentAssetPackage")
            {
                // The package is published first, then the file duration info is rebuilt from the
                // current totalFrames. This is the same call the "totalFrames" branch makes, so
                // duration stays in step with a newly loaded package even if no totalFrames event
                // follows.
                AssetPackageChanged(axPlayerController.currentAssetPackage);
                FileDurationPositionInfoChanged(PositionInfoChangedData.CreateForDuration(axPlayerController, axPlayerController.totalFrames));
            }
            else if (e.PropertyName == "playState")
            {
                PlayStateChanged(axPlayerController.playState);
            }
            else if (e.PropertyName == "totalFrames")
            {
                // The raw frame count goes out first, followed by the position info derived from
                // it by CreateForDuration.
                TotalNoOfFramesChanged(axPlayerController.totalFrames);
                FileDurationPositionInfoChanged(PositionInfoChangedData.CreateForDuration(axPlayerController, axPlayerController.totalFrames));
            }
            else if (e.PropertyName == "positionForTrack")
            {
                PositionForTrackChanged(axPlayerController.positionForTrack);
            }
            else if (e.PropertyName == "FrameRate")
            {
                FrameRateChanged(axPlayerController.FrameRate);
            }
            else if (e.PropertyName == "assetMetadata")
            {
                AssetMetadataChanged(axPlayerController.assetMetadata);
            }
            else if (e.PropertyName == "UnScaledWidth")
            {
                UnscaleWidthChanged(axPlayerController.UnScaledWidth);
            }
            else if (e.PropertyName == "UnScaledHeight")
            {
                UnscaleHeightChanged(axPlayerController.UnScaledHeight);
            }
            else if (e.PropertyName == "FrameWidth")
            {
                FrameWidthChanged(axPlayerController.FrameWidth);
            }
            else if (e.PropertyName == "FrameHeight")
            {
                FrameHeightChanged(axPlayerController.FrameHeight);
            }
            else if (e.PropertyName == "isInterlaced")
            {
                IsInterlacedChanged(axPlayerController.isInterlaced);
            }
            else if (e.PropertyName == "videoBitRate")
            {
                VideoBitRateChanged(axPlayerController.videoBitRate);
            }
            else if (e.PropertyName == "audioBitRate")
            {
                AudioBitRateChanged(axPlayerController.audioBitRate);
            }
            else if (e.PropertyName == "playDuration")
            {
                // The play duration feeds PlayDurationPositionInfoChanged, a channel separate from
                // the file duration info that the package and totalFrames branches publish.
                PlayDurationChanged(axPlayerController.playDuration);
                PlayDurationPositionInfoChanged(PositionInfoChangedData.CreateForDuration(axPlayerController, axPlayerController.playDuration));
            }
            else if (e.PropertyName == "CPUUsage")
            {
                CpuUsageChanged(axPlayerController.CPUUsage);
            }
            else if (e.PropertyName == "pcAudioMode")
            {
                PcAudioModeChanged(axPlayerController.pcAudioMode);
            }
            else if (e.PropertyName == "statistics")
            {
                StatisticsChanged(axPlayerController.statistics);
            }
            else if (e.PropertyName == "interlaceJogMode")
            {
                InterlaceJogModeChanged(axPlayerController.interlaceJogMode);
            }
            else if (e.PropertyName == "playlistMode")
            {
                PlaylistModeChanged(axPlayerController.playlistMode);
            }
            else if (e.PropertyName == "slowMode")
            {
                SlowModeChanged(axPlayerController.slowMode);
            }
            else if (e.PropertyName == "speed")
            {
                SpeedChanged(axPlayerController.speed);
            }
            else if (e.PropertyName == "isToolWindowVisibleChanged")
            {
                // Tool panel state is read only once dockingManagerIsReady is true. An event
                // arriving earlier is dropped, and this handler does not retry it later.
                if (axPlayerController.dockingManagerIsReady)
                {
                    var dockingManager = MainDockingManager.Instance(null);
                    // The state of every tool panel is gathered from the docking manager in one
                    // call and published together, not just the panel whose visibility changed.
                    AllToolPanelStateChanged(ToolPanelState.GetAllToolPanelStateFromMainDockingManager(dockingManager));
                }
            }
            else if (e.PropertyName == "loadFileFinished" || e.PropertyName == "subtitleChanged")
            {
                // "loadFileFinished" and "subtitleChanged" share this branch. Only a finished load
                // publishes the first-frame timecode, taken for position 0, and the list of
                // unresolved subtitle files. Both names then fall through to the subtitle publish
                // below.
                if (e.PropertyName == "loadFileFinished")
                {
                    FirstFrameTimcodeChanged(axPlayerController.GetCurrentTimecodeString(0L, false));
                    UnresolvedSubtitlesChanged(axPlayerController.unresolvedSubtitleFiles);
                }
                // When subtitles is null nothing is sent for subtitles, so subscribers keep
                // whatever list they last received.
                if (axPlayerController.subtitles != null)
                {
                    SubtitlesChanged(axPlayerController.subtitles.getConvertedSubtitlesForIrisCloud());
                }
            }
            else if (e.PropertyName == "subtitleTrackDetailsChanged")
            {
                if (axPlayerController.subtitles != null)
                {
                    // A change to track details also republishes the teletext page numbers, which
                    // come from the same subtitles object. Both are skipped together when
                    // subtitles is null.
                    SubtitleTrackDetailsListChanged(axPlayerController.subtitles.subtitleTrackDetailsList);
                    TeletextPageNumbersChanged(axPlayerController.subtitles.GetTeletextPageNumbers());
                }
            }
            else if (e.PropertyName == "TeletextPageNumber")
            {
                TeletextPageChanged(axPlayerController.TeletextPageNumber);
            }
            else if (e.PropertyName == "teletextPageNumbersChanged")
            {
                if (axPlayerController.subtitles != null)
                {
                    // The same null guard applies here as in the track-details branch. Without it,
                    // GetTeletextPageNumbers would be called on a null subtitles object.
                    TeletextPageNumbersChanged(axPlayerController.subtitles.GetTeletextPageNumbers());
                }
            }
            else if (e.PropertyName == "LiveSubtitlesFormat")
            {
                LiveSubtitlesFormatChanged(axPlayerController.LiveSubtitlesFormat);
            }
            else if (e.PropertyName == "direct3dOverlay" || e.PropertyName == "SDIOverlayEnabled")
            {
                // Either overlay name produces one combined overlay state, built from the
                // controller together with commands.screenOverlay rather than from a single
                // property.
                ScreenOverlayStateChanged(axPlayerController, commands.screenOverlay);
            }
            else if (e.PropertyName == "vectorscopeColorMatrix")
            {
                VectorscopeColorMatrixChanged(axPlayerController.vectorscopeColorMatrix);
            }
            else if (e.PropertyName == "vectorscopeColorRange")
            {
                VectorscopeColorRangeChanged(axPlayerController.vectorscopeColorRange);
            }
            else if (e.PropertyName == "vectorscopeGraticulePercent")
            {
                VectorscopeGraticulePercentChanged(axPlayerController.vectorscopeGraticulePercent);
            }
            else if (e.PropertyName == "spectrascopeColorRange")
            {
                SpectrascopeColorRangeChanged(axPlayerController.spectrascopeColorRange);
            }
            else if (e.PropertyName == "spectrascopeGraticule")
            {
                SpectrascopeGraticuleChanged(axPlayerController.spectrascopeGraticule);
            }
            else if (e.PropertyName == "spectrascopeRgbMatrixIndex")
            {
                SpectrascopeRGBMatrixChanged(axPlayerController.spectrascopeRgbMatrixIndex);
            }
            else if (e.PropertyName == "spectrascopeMode")
            {
                SpectrascopeModeChanged(axPlayerController.spectrascopeMode);
            }
            else if (e.PropertyName == "waveformMode")
            {
                WaveformModeChanged(axPlayerController.waveformMode);
            }
            else if (e.PropertyName == "waveformColorRange")
            {
                WaveformColorRangeChanged(axPlayerController.waveformColorRange);
            }
            else if (e.PropertyName == "audioPhaseMeterProfilesChanged")
            {
                // Phase meter profiles come from the application settings, not the controller. If
                // the settings data is not loaded, the event is ignored.
                var appSettings = AppSettingsManager.Instance.data;
                if (appSettings != null)
                {
                    AudioPhaseMeterProfilesChanged(appSettings.audioPhaseMeter.profiles);
                }
            }
            else if (e.PropertyName == "audioMixedChannelsCount")
            {
                AudioMixerMixedChannelsCountChanged(axPlayerController.audioMixedChannelsCount);
            }
            else if (e.PropertyName == "audioChannelsStateChanged")
            {
                // This name and "audioChannels" below both publish the full audioChannels
                // collection, whichever of the two is raised.
                AudioRoutingAudioChannelsStateChanged(axPlayerController.audioChannels);
            }
            else if (e.PropertyName == "audioChannels")
            {
                AudioRoutingAudioChannelsStateChanged(axPlayerController.audioChannels);
            }
            else if (e.PropertyName == "audioInputChannelsCount")
            {
                AudioRoutingAudioInputChannelsCountChanged(axPlayerController.audioInputChannelsCount);
            }
            else if (e.PropertyName == "currentAudioTracksInfo" || e.PropertyName == "currentAudioTracksInfoHasChanged")
            {
                // Both the property name and its "HasChanged" companion publish the same track
                // info, so either notification refreshes subscribers.
                AudioTracksInfoChanged(axPlayerController.currentAudioTracksInfo);
            }
            else if (e.PropertyName == "currentTimecodeTracksInfo" || e.PropertyName == "currentTimecodeTracksInfoHasChanged")
            {
                TimecodeTracksInfoChanged(axPlayerController.currentTimecodeTracksInfo);
            }
            else if (e.PropertyName == "fieldNo")
            {
                FieldNoChanged(axPlayerController.fieldNo);
            }
            else if (e.PropertyName == "liveLoudnessData")
            {
                // The value is reached through loudness.live.lastLiveData with no null checks.
                // Every link in that chain must exist when this name is raised.
                LiveLoudnessDataChanged(axPlayerController.loudness.live.lastLiveData);
            }
            else if (e.PropertyName == "dialnorm")
            {
                DialNormChanged(axPlayerController.dialnorm);
            }
            else if (e.PropertyName == "loudnessReset")
            {
                // No controller value is read here; the reset is published with a constant true.
                AudioLoudnessResetLoudness(true);
            }
            else if (e.PropertyName == "MIX_2_0_OutputChannelRoutes")
            {
                // Both mixer route tables are read from Editor rather than from the controller, so
                // the current routes are taken from wherever Editor holds them.
                AudioMixerMIX_2_0_OutputChannelRoutesChanged(Editor.MIX_2_0_OutputChannelRoutes);
            }
            else if (e.PropertyName == "MIX_1_OutputChannelRoutes")
            {
                AudioMixerMIX_1_OutputChannelRoutesChanged(Editor.MIX_1_OutputChannelRoutes);
            }
            else if (e.PropertyName == "loudnessDecoderType")
            {
                // A decoder type change republishes the asset metadata as well, after the decoder
                // type itself.
                LoudnessDecoderTypeChanged(axPlayerController.loudnessDecoderType);
                AssetMetadataChanged(axPlayerController.assetMetadata);
            }
            else if (e.PropertyName == "AudioLoudnessSourceFromInput")
            {
                AudioLoudnessSourceFromInputChanged(axPlayerController.AudioLoudnessSourceFromInput);
            }
            else if (e.PropertyName == "currentLoudnessChannelMapping")
            {
                CurrentLoudnessChannelMappingChanged(axPlayerController.currentLoudnessChannelMapping);
            }
            else if (e.PropertyName == "audioWaveformMeasurementPercent")
            {
                AudioWaveformMeasurementPercentChanged(axPlayerController.audioWaveformMeasurementPercent);
            }
            else if (e.PropertyName == "audioWaveformOutputMeasurementPercent")
            {
                AudioWaveformOutputMeasurementPercentChanged(axPlayerController.audioWaveformOutputMeasurementPercent);
            }
            else if (e.PropertyName == "assetAudioTrackLoudnessMeasurementPercent")
            {
                AssetAudioTrackLoudnessMeasurementPercentChanged(axPlayerController.assetAudioTrackLoudnessMeasurementPercent);
            }
            else if (e.PropertyName == "loudnessEntireWaveformsCalculating")
            {
                AudioWaveformMeasurementCalculatingChanged(axPlayerController.loudnessEntireWaveformsCalculating);
            }
            else if (e.PropertyName == "outputLoudnessEntireWaveformsCalculating")
            {
                AudioWaveformOutputMeasurementCalculatingChanged(axPlayerController.outputLoudnessEntireWaveformsCalculating);
            }
            else if (e.PropertyName == "assetAudioTrackLoudnessCalculating")
            {
                AssetAudioTrackLoudnessCalculatingChanged(axPlayerController.assetAudioTrackLoudnessCalculating);
            }
            else if (e.PropertyName == "startTimecode")
            {
                StartTimecodeChanged(axPlayerController.startTimecode);
            }
            else if (e.PropertyName == "isDropFrame")
            {
                IsDropFrameChanged(axPlayerController.isDropFrame);
            }
            else if (e.PropertyName == "loadingDialogState")
            {
                // "loadingDialogState" and "loadStart" both call the parameterless
                // OpenAssetLoadingStatusChanged, which gathers the loading status on its own
                // instead of receiving a value.
                OpenAssetLoadingStatusChanged();
            }
            else if (e.PropertyName == "loadStart")
            {
                OpenAssetLoadingStatusChanged();
            }
            else if (e.PropertyName == "isDolbyVisionStream")
            {
                IsDolbyVisionStreamChanged(axPlayerController.isDolbyVisionStream);
            }
            else if (e.PropertyName == "languageDetectionAPIInstalledState")
            {
                // The null-conditional ?.State passes null when no installed-state object exists,
                // so subscribers can receive a null state rather than the handler throwing.
                LanguageDetectionAPIInstalledStateChanged(axPlayerController.languageDetectionAPIInstalledState?.State);
            }
            else if (e.PropertyName == "languageDetectionState")
            {
                LanguageDetectionStateChanged(axPlayerController.languageDetectionState);
            }
            else if (e.PropertyName == "EnableLanguageDetect")
            {
                EnableLanguageDetectChanged(axPlayerController.EnableLanguageDetect);
            }
            else if (e.PropertyName == "textLanguageDetectionAPIInstalledState")
            {
                // The text-detection install state follows the same rule as the audio one above,
                // and a missing state object is published as null.
                TextLanguageDetectionAPIInstalledStateChanged(axPlayerController.textLanguageDetectionAPIInstalledState?.State);
            }
            else if (e.PropertyName == "externalSubtitlesLanguageDetectionStates" || e.PropertyName == "externalSubtitlesLanguageDetectionStateChanged")
            {
                // Both the collection name and its per-item "StateChanged" name publish the whole
                // externalSubtitlesLanguageDetectionStates collection.
                ExternalSubtitlesLanguageDetectionStatesChanged(axPlayerController.externalSubtitlesLanguageDetectionStates);
            }
            else if (e.PropertyName == "enableTextLanguageDetect")
            {
                EnableTextLanguageDetectChanged(axPlayerController.enableTextLanguageDetect);
            }
            else if (e.PropertyName == "isExternalSubtitlesLanguageDetectionAllCompleted")
            {
                IsExternalSubtitlesLanguageDetectionAllCompletedChanged(axPlayerController.isExternalSubtitlesLanguageDetectionAllCompleted);
            }
            else if (e.PropertyName == "enableAudioTrackLoudnessMeasurement")
            {
                EnableAudioTrackLoudnessMeasurementChanged(axPlayerController.enableAudioTrackLoudnessMeasurement);
            }
            else if (e.PropertyName == "audioWaveformLoadingData")
            {
                AudioWaveformLoadingDataChanged(axPlayerController.audioWaveformLoadingData);
            }
            else if (e.PropertyName == "IAStreamingResolution")
            {
                IAStreamingResolutionChanged(axPlayerController.IAStreamingResolution);
            }
            else if (e.PropertyName == "markers")
            {
                // Markers are converted through MarkersHelper, which also receives
                // wampHostManager, before publishing. Subscribers get the converted form, not the
                // controller's own marker objects.
                MarkersChanged(Data.Markers.MarkersHelper.ConvertFromMarkers(axPlayerController.markers, wampHostManager));
            }
            else if (e.PropertyName == "displaySize")
            {
                // This is the last branch. Any property name not matched by this point falls out
                // of the chain with no effect.
                DisplaySizeChanged(axPlayerController.displaySize);
            }
        }
    }
}
