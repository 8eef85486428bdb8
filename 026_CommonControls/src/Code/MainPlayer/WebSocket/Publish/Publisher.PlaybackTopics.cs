/*
 * Turns change notifications from the player, controller, subtitle, audio and settings code into
 * pushes on per-topic observers, one public method per topic. Each method hands its value to the
 * matching field through `OnNext`, but only when that field is not null; otherwise the call does
 * nothing. Exceptions thrown while building or pushing a value are caught and dropped, so a
 * failing topic never reaches the caller. Most methods pass their argument through unchanged. A
 * few first reshape it: they convert position info, wrap tool panel states with a session id,
 * re-key live captions by int, or fill in missing left/right levels on audio mixing tracks before
 * publishing.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Commands;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        #region AssetPackage

        /// <summary>
        /// Publishes the asset package object exactly as received, with no copy or conversion.
        /// </summary>
        public void AssetPackageChanged(AssetPackage assetPackage)
        {
            try
            {
                if (assetPackageChanged != null) assetPackageChanged.OnNext(assetPackage);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region AXPlayerController

        /// <summary>
        /// The position is a plain long passed straight through; no range or sign check is made, so
        /// negative or out-of-track values reach subscribers as given.
        /// </summary>
        public void PositionForTrackChanged( long position )
        {
            try
            {
                if (positionForTrackChanged != null) positionForTrackChanged.OnNext( position );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Unlike `PlayDurationPositionInfoChanged`, this takes the controller's raw `PositionInfo`
        /// and converts it itself before publishing.
        /// </summary>
        public void PositionInfoChanged(AXPlayerController.PositionInfo posInfo)
        {
            try
            {
                // The conversion runs before the null check, so it happens even with no observer;
                // if `Create` throws, the catch drops it and nothing is published.
                var positionInfoChangedData = PositionInfoChangedData.Create( posInfo );
                if (positionInfoChanged != null) positionInfoChanged.OnNext(positionInfoChangedData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the player state enum value unchanged.
        /// </summary>
        public void PlayStateChanged(AXPlayerWrapper.PlayState playState )
        {
            try
            {
                if (playStateChanged != null) playStateChanged.OnNext(playState);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The frame count is forwarded as given; zero or negative values are not filtered.
        /// </summary>
        public void TotalNoOfFramesChanged( long totalNoOfFrames )
        {
            try
            {
                if (totalNoOfFramesChanged != null) totalNoOfFramesChanged.OnNext( totalNoOfFrames );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Frame rate is a double passed through as is, so fractional rates keep their precision.
        /// </summary>
        public void FrameRateChanged( double frameRate )
        {
            try
            {
                if (frameRateChanged != null) frameRateChanged.OnNext( frameRate );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The timecode string is forwarded unchanged, including null or empty strings.
        /// </summary>
        public void FirstFrameTimcodeChanged( string firstFrameTimecode )
        {
            try
            {
                if (firstFrameTimcodeChanged != null) firstFrameTimcodeChanged.OnNext( firstFrameTimecode );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Publishes a view built from both the metadata argument and the `axPlayerController`
        /// field, so the result depends on that field's state at the moment of the call.
        /// </summary>
        public void AssetMetadataChanged(AssetMetadata assetMetadata)
        {
            try
            {
                // Any exception raised inside `Create` is swallowed along with publishing errors,
                // and in that case subscribers receive nothing for this change.
                if (assetMetadataChanged != null) assetMetadataChanged.OnNext(AssetMetadataForIrisCloudHelper.Create( assetMetadata, axPlayerController ));
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Subscribers get only the validation data derived by `CreateValidationData`, not the
        /// metadata object itself.
        /// </summary>
        public void AssetMetadataValidationDatasChanged( AssetMetadata assetMetadata )
        {
            try
            {
                if (assetMetadataValidationDatasChanged != null) assetMetadataValidationDatasChanged.OnNext( AssetMetadataForIrisCloudHelper.AssetMetadataExtendedData.CreateValidationData( assetMetadata ) );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The unscale width int is forwarded without a bounds check.
        /// </summary>
        public void UnscaleWidthChanged(int unscaleWidth)
        {
            try
            {
                if (unscaleWidthChanged != null) unscaleWidthChanged.OnNext( unscaleWidth );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Companion of `UnscaleWidthChanged`; the two dimensions are published on separate topics,
        /// so subscribers may see one update before the other.
        /// </summary>
        public void UnscaleHeightChanged(int unscaleHeight)
        {
            try
            {
                if (unscaleHeightChanged != null) unscaleHeightChanged.OnNext( unscaleHeight );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Frame width is forwarded as given.
        /// </summary>
        public void FrameWidthChanged(int frameWidth)
        {
            try
            {
                if (frameWidthChanged != null) frameWidthChanged.OnNext( frameWidth );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Frame height goes out on its own topic, independent of the width.
        /// </summary>
        public void FrameHeightChanged(int frameHeight)
        {
            try
            {
                if (frameHeightChanged != null) frameHeightChanged.OnNext( frameHeight );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the interlaced flag.
        /// </summary>
        public void IsInterlacedChanged(bool isInterlaced)
        {
            try
            {
                if (isInterlacedChanged != null) isInterlacedChanged.OnNext( isInterlaced );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Video bit rate is a long and is passed through unchanged.
        /// </summary>
        public void VideoBitRateChanged(long videoBitRate)
        {
            try
            {
                if (videoBitRateChanged != null) videoBitRateChanged.OnNext(videoBitRate);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Audio bit rate is published separately from the video rate.
        /// </summary>
        public void AudioBitRateChanged(long audioBitRate)
        {
            try
            {
                if (audioBitRateChanged != null) audioBitRateChanged.OnNext(audioBitRate);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Play duration is a raw long here; the position-formatted form of the duration is
        /// published by `PlayDurationPositionInfoChanged`.
        /// </summary>
        public void PlayDurationChanged(long playDuration)
        {
            try
            {
                if (playDurationChanged != null) playDurationChanged.OnNext(playDuration);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Takes data that is already converted to `PositionInfoChangedData`, so no `Create` step
        /// happens here.
        /// </summary>
        public void PlayDurationPositionInfoChanged(PositionInfoChangedData posInfo)
        {
            try
            {
                if (playDurationPositionInfoChanged != null) playDurationPositionInfoChanged.OnNext(posInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the statistics value as received.
        /// </summary>
        public void StatisticsChanged(AXPlayerWrapper.Statistics statistics)
        {
            try
            {
                if (statisticsChanged != null) statisticsChanged.OnNext(statistics);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The CPU usage int is published without clamping to any range.
        /// </summary>
        public void CpuUsageChanged(int CPUUsage)
        {
            try
            {
                if (cpuUsageChanged != null) cpuUsageChanged.OnNext(CPUUsage);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The audio mode string is forwarded unchanged, null included.
        /// </summary>
        public void PcAudioModeChanged(string pcAudioMode)
        {
            try
            {
                if (pcAudioModeChanged != null) pcAudioModeChanged.OnNext(pcAudioMode);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the highlight type enum for the current position.
        /// </summary>
        public void PositionHighlightTypeChanged( AXPlayerController.PositionInfo.HighlightType highlightType )
        {
            try
            {
                if (positionHighlightTypeChanged != null) positionHighlightTypeChanged.OnNext( highlightType );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the jog mode enum.
        /// </summary>
        public void InterlaceJogModeChanged( AXPlayerWrapper.InterlaceJogMode interlaceJogMode )
        {
            try
            {
                if (interlaceJogModeChanged != null) interlaceJogModeChanged.OnNext( interlaceJogMode );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the playlist mode enum.
        /// </summary>
        public void PlaylistModeChanged( AXPlayerWrapper.PlaylistMode playlistMode )
        {
            try
            {
                if (playlistModeChanged != null) playlistModeChanged.OnNext( playlistMode );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Vectorscope matrix selection, forwarded unchanged.
        /// </summary>
        public void VectorscopeColorMatrixChanged(AXPlayerWrapper.VectorscopeColorMatrix inColorMatrix)
        {
            try
            {
                if (vectorscopeColorMatrixChanged != null) vectorscopeColorMatrixChanged.OnNext(inColorMatrix);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Vectorscope color range, forwarded unchanged.
        /// </summary>
        public void VectorscopeColorRangeChanged(AXPlayerWrapper.VectorscopeColorRange inColorRange)
        {
            try
            {
                if (vectorscopeColorRangeChanged != null) vectorscopeColorRangeChanged.OnNext(inColorRange);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Receives an int rather than the enum, and the topic carries `GraticulePercentType`.
        /// </summary>
        public void VectorscopeGraticulePercentChanged(int inGraticulePercent)
        {
            try
            {
                // The explicit cast to `GraticulePercentType` does not validate the value; an int
                // with no matching member is still published as that numeric enum value.
                if (vectorscopeGraticulePercentChanged != null) vectorscopeGraticulePercentChanged.OnNext((AppSettings.Vectorscope.GraticulePercentType)inGraticulePercent);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Spectrascope RGB matrix is forwarded as the `AXPlayerWrapper` enum.
        /// </summary>
        public void SpectrascopeRGBMatrixChanged(AXPlayerWrapper.SpectrascopeRGBMatrix inColorMatrix)
        {
            try
            {
                if (spectrascopeRGBMatrixChanged != null) spectrascopeRGBMatrixChanged.OnNext(inColorMatrix);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Spectrascope color range, forwarded unchanged.
        /// </summary>
        public void SpectrascopeColorRangeChanged(AXPlayerWrapper.SpectrascopeColorRange inColorRange)
        {
            try
            {
                if (spectrascopeColorRangeChanged != null) spectrascopeColorRangeChanged.OnNext(inColorRange);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Spectrascope mode, forwarded unchanged.
        /// </summary>
        public void SpectrascopeModeChanged(AXPlayerWrapper.SpectrascopeMode inMode)
        {
            try
            {
                if (spectrascopeModeChanged != null) spectrascopeModeChanged.OnNext(inMode);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Spectrascope graticule setting, forwarded unchanged.
        /// </summary>
        public void SpectrascopeGraticuleChanged(AXPlayerWrapper.SpectrascopeGraticule inGraticule)
        {
            try
            {
                if (spectrascopeGraticuleChanged != null) spectrascopeGraticuleChanged.OnNext(inGraticule);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Waveform color range, forwarded unchanged.
        /// </summary>
        public void WaveformColorRangeChanged(AXPlayerWrapper.WaveformColorRange inColorRange)
        {
            try
            {
                if (waveformColorRangeChanged != null) waveformColorRangeChanged.OnNext(inColorRange);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Waveform mode, forwarded unchanged.
        /// </summary>
        public void WaveformModeChanged(AXPlayerWrapper.WaveformMode inMode)
        {
            try
            {
                if (waveformModeChanged != null) waveformModeChanged.OnNext(inMode);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The EOTF graph type is published on a separate topic from its enabled flag, so the two
        /// can change independently.
        /// </summary>
        public void WaveformEOTFModeGraphTypeChanged(AXPlayerWrapper.WaveformEOTFModeGraphType inType)
        {
            try
            {
                if (waveformEOTFModeGraphTypeChanged != null) waveformEOTFModeGraphTypeChanged.OnNext(inType);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Publishes whether the EOTF graph type option is enabled.
        /// </summary>
        public void WaveformEOTFModeGraphTypeIsEnabledChanged(bool isEnabled)
        {
            try
            {
                if (waveformEOTFModeGraphTypeIsEnabledChanged != null) waveformEOTFModeGraphTypeIsEnabledChanged.OnNext(isEnabled);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the graticule visibility flag for the waveform.
        /// </summary>
        public void WaveformShowGraticlesChanged(bool isItShowGraticule)
        {
            try
            {
                if (waveformShowGraticlesChanged != null) waveformShowGraticlesChanged.OnNext(isItShowGraticule);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the combined-graph flag for the EOTF waveform view.
        /// </summary>
        public void WaveformEOTFModeGraphCombinedChanged(bool isCombined)
        {
            try
            {
                if (waveformEOTFModeGraphCombinedChanged != null) waveformEOTFModeGraphCombinedChanged.OnNext(isCombined);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The phase meter has its own audio source topic, separate from the audio meter source
        /// published by `AudioMeterAudioSourceChanged`.
        /// </summary>
        public void AudioPhaseMeterAudioSourceChanged(AXPlayerController.AudioSource source)
        {
            try
            {
                if (audioPhaseMeterAudioSourceChanged != null) audioPhaseMeterAudioSourceChanged.OnNext(source);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region Controller

        /// <summary>
        /// The slow mode int is passed through with no mapping.
        /// </summary>
        public void SlowModeChanged(int slowMode)
        {
            try
            {
                if (slowModeChanged != null) slowModeChanged.OnNext(slowMode);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The speed int is forwarded as given; its sign and scale are whatever the caller uses.
        /// </summary>
        public void SpeedChanged(int speed)
        {
            try
            {
                if (speedChanged != null) speedChanged.OnNext(speed);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region MarkInOut

        /// <summary>
        /// The mark-in point is converted from raw `PositionInfo` the same way as the play
        /// position.
        /// </summary>
        public void MarkInPositionInfoChanged(AXPlayerController.PositionInfo posInfo)
        {
            try
            {
                // The conversion happens before the observer check, so a failing `Create` stops
                // the publish silently.
                var positionInfoChangedData = PositionInfoChangedData.Create( posInfo );
                if (markInPositionInfoChanged != null) markInPositionInfoChanged.OnNext(positionInfoChangedData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The mark-out point is converted and published separately from mark-in; nothing checks
        /// that out comes after in.
        /// </summary>
        public void MarkOutPositionInfoChanged(AXPlayerController.PositionInfo posInfo)
        {
            try
            {
                var positionInfoChangedData = PositionInfoChangedData.Create( posInfo );
                if (markOutPositionInfoChanged != null) markOutPositionInfoChanged.OnNext(positionInfoChangedData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The file duration arrives already converted, so it is forwarded without calling
        /// `Create`.
        /// </summary>
        public void FileDurationPositionInfoChanged(PositionInfoChangedData posInfo)
        {
            try
            {
                if (fileDurationPositionInfoChanged != null) fileDurationPositionInfoChanged.OnNext(posInfo);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region AppSettings

        /// <summary>
        /// Payload that pairs the full set of tool panel states with the session id that was
        /// recorded when the change was made.
        /// </summary>
        public class AllToolPanelState 
        {
            /// <summary>
            /// Holds the enumerable reference as given; storing it does not enumerate it, so a lazy
            /// sequence is evaluated only when a subscriber iterates it.
            /// </summary>
            public IEnumerable<ToolPanelState> toolPanelStates;
            /// <summary>
            /// Null when `axPlayerControllerService` is null or when the service's field itself is
            /// null.
            /// </summary>
            public string fromSessionID;
        }

        /// <summary>
        /// Wraps the panel states together with the current session id from
        /// `axPlayerControllerService`, so subscribers can see which session id, if any, was set
        /// for this change.
        /// </summary>
        public void AllToolPanelStateChanged(IEnumerable<ToolPanelState> toolPanelStates)
        {
            try
            {
                // The session id is read at the moment of the call; a later change to the service
                // field does not alter this payload, because strings are immutable.
                AllToolPanelState allToolPanelState = new AllToolPanelState
                {
                    toolPanelStates = toolPanelStates,
                    fromSessionID = axPlayerControllerService == null ? null : axPlayerControllerService.isSettingToolPanelStateFromWampWithSessionID 
                };
                if (allToolPanelStateChanged != null) allToolPanelStateChanged.OnNext(allToolPanelState);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region ScreenOverlayState

        /// <summary>
        /// Uses the controller passed in as an argument, not the `axPlayerController` field, so
        /// callers decide which controller the overlay state is built from.
        /// </summary>
        public void ScreenOverlayStateChanged( AXPlayerController axPlayerController, ScreenOverlay commandsScreenOverlay )
        {
            try
            {
                // The overlay snapshot is built before the observer check, and errors from
                // `Create` are swallowed.
                var screenOverlayState = ScreenOverlayState.Create( axPlayerController, commandsScreenOverlay );
                if (screenOverlayStateChanged != null) screenOverlayStateChanged.OnNext(screenOverlayState);
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #region Subtitles

        /// <summary>
        /// Forwards the unresolved subtitle file set unchanged.
        /// </summary>
        public void UnresolvedSubtitlesChanged(AXPlayerController.UnresolvedSubtitleFiles Files)
        {
            try
            {
                if (unresolvedSubtitlesChanged != null) unresolvedSubtitlesChanged.OnNext(Files);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The subtitle sequence reference is forwarded without copying or enumerating it.
        /// </summary>
        public void SubtitlesChanged(IEnumerable<IrisCloudSubtitles> subtitles)
        {
            try
            {
                if (subtitlesChanged != null) subtitlesChanged.OnNext(subtitles);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Re-keys live captions from the caption-type enum to its int value before publishing; the
        /// caption data values themselves are not changed.
        /// </summary>
        public void LiveCaptionsChanged(Dictionary<CommonControls.Code.MainPlayer.Data.Subtitles.E_CCTYPES, CommonControls.Code.MainPlayer.Data.ReceivedSubtitleEventData> liveCaptions)
        {
            // Stays null for null input, so subscribers receive null rather than an empty
            // dictionary.
            Dictionary<int, CommonControls.Code.MainPlayer.Data.ReceivedSubtitleEventData> converted = null;

            if (liveCaptions != null)
            {
                converted = new Dictionary<int, CommonControls.Code.MainPlayer.Data.ReceivedSubtitleEventData>();

                foreach (var pair in liveCaptions)
                {
                    // An int key that is already present is not overwritten, so when two pairs map
                    // to the same number, the first one enumerated is kept.
                    if (!converted.ContainsKey((int)pair.Key))
                    {
                        converted[(int)pair.Key] = pair.Value;
                    }
                }
            }

            // Only the publish step is inside the try; an exception during the conversion loop
            // above reaches the caller.
            try
            {
                if (liveCaptionsChanged != null) liveCaptionsChanged.OnNext(converted);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The subtitle number int is forwarded as is.
        /// </summary>
        public void SubtitleNumberChanged(int subtitleNumber)
        {
            try
            {
                if (subtitleNumberChanged != null) subtitleNumberChanged.OnNext(subtitleNumber);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The live subtitle track type is published as a raw int, not an enum.
        /// </summary>
        public void LiveSubtitleTrackTypeChanged(int liveSubtitleTrackType)
        {
            try
            {
                if (liveSubtitleTrackTypeChanged != null) liveSubtitleTrackTypeChanged.OnNext(liveSubtitleTrackType);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The live subtitle format is likewise a raw int.
        /// </summary>
        public void LiveSubtitlesFormatChanged(int liveSubtitlesFormat)
        {
            try
            {
                if (liveSubtitlesFormatChanged != null) liveSubtitlesFormatChanged.OnNext(liveSubtitlesFormat);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Publishes the caller's collection instance; later edits to it are not re-published here.
        /// </summary>
        public void SubtitleTrackDetailsListChanged(ObservableCollection<SubtitleTrackDetails> subtitleTrackDetailsList)
        {
            try
            {
                if (subtitleTrackDetailsListChanged != null) subtitleTrackDetailsListChanged.OnNext(subtitleTrackDetailsList);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The parameter has the same name as the field, so the field must be reached through
        /// `this`.
        /// </summary>
        public void TeletextPageChanged(int teletextPageChanged)
        {
            try
            {
                // `this.teletextPageChanged` is the observer field; the bare name refers to the
                // int parameter.
                if (this.teletextPageChanged != null) this.teletextPageChanged.OnNext(teletextPageChanged);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the set of available teletext page numbers.
        /// </summary>
        public void TeletextPageNumbersChanged(CommonControls.Code.MainPlayer.Data.Subtitles.TeletextPageNumbers teletextPageNumbers)
        {
            try
            {
                if (teletextPageNumbersChanged != null) teletextPageNumbersChanged.OnNext(teletextPageNumbers);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards whether subtitles use CTC timecode.
        /// </summary>
        public void SubtitlesUseCTCTimecodeChanged(bool useCTCTimecode)
        {
            try
            {
                if (subtitlesUseCTCTimecodeChanged != null) subtitlesUseCTCTimecodeChanged.OnNext(useCTCTimecode);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the SCC frame rate override flag.
        /// </summary>
        public void OverrideSCCFrameRateChanged(bool overrideSCCFrameRate)
        {
            try
            {
                if (overrideSCCFrameRateChanged != null) overrideSCCFrameRateChanged.OnNext(overrideSCCFrameRate);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The pre-roll enable flag is published separately from the pre-roll amount.
        /// </summary>
        public void ApplyPreRollChanged(bool applyPreRoll)
        {
            try
            {
                if (applyPreRollChanged != null) applyPreRollChanged.OnNext(applyPreRoll);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The pre-roll value int is forwarded without a range check.
        /// </summary>
        public void PreRollValueChanged(int preRollValue)
        {
            try
            {
                if (preRollValueChanged != null) preRollValueChanged.OnNext(preRollValue);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The value is nullable, and null is published as null rather than being replaced by a
        /// default.
        /// </summary>
        public void MinFramesWhereSCCTextDisplayTimesTooShortChanged(int? minFramesWhereSCCTextDisplayTimesTooShort)
        {
            try
            {
                if (minFramesWhereSCCTextDisplayTimesTooShortChanged != null) minFramesWhereSCCTextDisplayTimesTooShortChanged.OnNext(minFramesWhereSCCTextDisplayTimesTooShort);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the flag that turns reporting of too-short SCC display times on or off.
        /// </summary>
        public void ReportSCCTextDisplayTimesTooShortChanged(bool reportSCCTextDisplayTimesTooShort)
        {
            try
            {
                if (reportSCCTextDisplayTimesTooShortChanged != null) reportSCCTextDisplayTimesTooShortChanged.OnNext(reportSCCTextDisplayTimesTooShort);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region AudioMeter

        /// <summary>
        /// The visible channel count is forwarded with no check against the max channel count.
        /// </summary>
        public void AudioMeterNumberVisibleChannelsChanged(int audioMeterNumberVisibleChannels)
        {
            try
            {
                if (audioMeterNumberVisibleChannelsChanged != null) audioMeterNumberVisibleChannelsChanged.OnNext(audioMeterNumberVisibleChannels);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The start channel number goes out on its own topic; nothing checks that start plus count
        /// stays within the maximum.
        /// </summary>
        public void AudioMeterVisibleChannelStartNumberChanged(int audioMeterVisibleChannelStartNumber)
        {
            try
            {
                if (audioMeterVisibleChannelStartNumberChanged != null) audioMeterVisibleChannelStartNumberChanged.OnNext(audioMeterVisibleChannelStartNumber);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the audio meter's source selection.
        /// </summary>
        public void AudioMeterAudioSourceChanged(AXPlayerController.AudioSource audioMeterAudioSource)
        {
            try
            {
                if (audioMeterAudioSourceChanged != null) audioMeterAudioSourceChanged.OnNext(audioMeterAudioSource);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the flag for taking the audio source from the input.
        /// </summary>
        public void UseAudioSourceFromInputChanged(bool useAudioSourceFromInput)
        {
            try
            {
                if (useAudioSourceFromInputChanged != null) useAudioSourceFromInputChanged.OnNext(useAudioSourceFromInput);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Max channel count, forwarded as given.
        /// </summary>
        public void AudioMeterMaxAudioChannelsChanged(int maxChannels)
        {
            try
            {
                if (audioMeterMaxAudioChannelsChanged != null) audioMeterMaxAudioChannelsChanged.OnNext(maxChannels);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The red threshold is independent of the yellow one; nothing checks their order.
        /// </summary>
        public void AudioMeterThresholdRedChanged(int threshold)
        {
            try
            {
                if (audioMeterThresholdRedChanged != null) audioMeterThresholdRedChanged.OnNext(threshold);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The yellow threshold is forwarded as given.
        /// </summary>
        public void AudioMeterThresholdYellowChanged(int threshold)
        {
            try
            {
                if (audioMeterThresholdYellowChanged != null) audioMeterThresholdYellowChanged.OnNext(threshold);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the auto-load setting for external subtitle files.
        /// </summary>
        public void AppSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged(bool value)
        {
            try
            {
                if (appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged != null) appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged.OnNext(value);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the audio track multi-selection setting.
        /// </summary>
        public void AppSettingsGeneralEnableAudioTracksMultiSelectionChanged(bool value)
        {
            try
            {
                if (appSettingsGeneralEnableAudioTracksMultiSelectionChanged != null) appSettingsGeneralEnableAudioTracksMultiSelectionChanged.OnNext(value);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the setting for closing the dialog after a timecode search.
        /// </summary>
        public void AppSettingsGeneralCloseDialogAfterSearchTimecodeChanged(bool value)
        {
            try
            {
                if (appSettingsGeneralCloseDialogAfterSearchTimecodeChanged != null) appSettingsGeneralCloseDialogAfterSearchTimecodeChanged.OnNext(value);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the dB calculation mode enum used by the meter.
        /// </summary>
        public void AudioMeterCalculationModeChanged(AXPlayerWrapper.AudioMeterDBValueMode mode)
        {
            try
            {
                if (audioMeterCalculationModeChanged != null) audioMeterCalculationModeChanged.OnNext(mode);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards whether peaks are shown.
        /// </summary>
        public void AudioMeterShowPeakChanged(bool audioMeterShowPeak)
        {
            try
            {
                if (audioMeterShowPeakChanged != null) audioMeterShowPeakChanged.OnNext(audioMeterShowPeak);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the manual peak flag, separately from the show-peak flag.
        /// </summary>
        public void AudioMeterManualPeakChanged(bool audioMeterManualPeak)
        {
            try
            {
                if (audioMeterManualPeakChanged != null) audioMeterManualPeakChanged.OnNext(audioMeterManualPeak);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Uses the WPF `Orientation` enum, so only `Horizontal` or `Vertical` are expected.
        /// </summary>
        public void AudioMeterOrientationChanged(Orientation audioMeterOrientation)
        {
            try
            {
                if (audioMeterOrientationChanged != null) audioMeterOrientationChanged.OnNext(audioMeterOrientation);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the routing channel collection instance itself.
        /// </summary>
        public void AudioRoutingAudioChannelsStateChanged( ObservableCollection<AXPlayerWrapper.Channel> audioChannels )
        {
            try
            {
                if (audioRoutingAudioChannelsStateChanged != null) audioRoutingAudioChannelsStateChanged.OnNext( audioChannels );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the phase meter profile collection instance.
        /// </summary>
        public void AudioPhaseMeterProfilesChanged(ObservableCollection<AudioPhaseMeter.PhaseProfile> audioPhaseMeterProfiles)
        {
            try
            {
                if (audioPhaseMeterProfilesChanged != null) audioPhaseMeterProfilesChanged.OnNext( audioPhaseMeterProfiles );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Mixed channel count, forwarded as given.
        /// </summary>
        public void AudioMixerMixedChannelsCountChanged(int audioMixedChannels)
        {
            try
            {
                if (audioMixerMixedChannelsCountChanged != null) audioMixerMixedChannelsCountChanged.OnNext( audioMixedChannels );
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Input channel count, forwarded as given.
        /// </summary>
        public void AudioRoutingAudioInputChannelsCountChanged(int audioInputChannels)
        {
            try
            {
                if (audioRoutingAudioInputChannelsCountChanged != null) audioRoutingAudioInputChannelsCountChanged.OnNext( audioInputChannels );
            }
            catch (Exception e)
            {
            }
        }
        
        /// <summary>
        /// Forwards the audio tracks info value unchanged.
        /// </summary>
        public void AudioTracksInfoChanged(AXPlayerWrapper.AudioTracksInfo info)
        {
            try
            {
                if (audioTracksInfoChanged != null) audioTracksInfoChanged.OnNext(info);
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #region AudioMixer

        /// <summary>
        /// Before publishing, makes sure every input channel of each stereo (`MIX_2_0`) mixing
        /// track has both an L and an R target. It mutates the objects inside the collection in
        /// place, so the caller's tracks change as well.
        /// </summary>
        public void AudioMixerMixingTracksChanged( ObservableCollection<AudioMixerManager.Data.MixingTrack> mixingTracks )
        {
            try
            {
                // A null collection skips the normalization but is still published as null below.
                if (mixingTracks != null)
                {
                    // 配置值
                    foreach (var mixingTrack in mixingTracks)
                    {
                        // 如果 Mix Track 被設定成 LR 打開，而 它底下有 InputChannel，檢查 Output 是否是 L R channel，如果否，就配置 0.5-0.5 的增益
                        if (mixingTrack.InputChannels.Count > 0 && mixingTrack.OutputLayout == AudioMixerManager.Data.MixingTrack.MixingOutputLayout.MIX_2_0)
                        {
                            // Only tracks with at least one input channel and the `MIX_2_0` layout
                            // get here; other layouts are left untouched. An input that already
                            // has both L and R keeps its levels, even if they do not sum to 1.
                            foreach (var inputChannel in mixingTrack.InputChannels)
                            {
                                // `FirstOrDefault` uses the first L target found; any extra L
                                // targets stay in the list unchanged.
                                var l = inputChannel.TargetChannels.FirstOrDefault( c => c.Label == AudioMixerManager.Data.TargetOutputChannel.ChannelLabel.L );
                                var r = inputChannel.TargetChannels.FirstOrDefault( c => c.Label == AudioMixerManager.Data.TargetOutputChannel.ChannelLabel.R );

                                // When L is missing, it is created here and its level is derived
                                // from R if R exists.
                                if (l == null)
                                {
                                    l = new AudioMixerManager.Data.TargetOutputChannel
                                    {
                                        Label = AudioMixerManager.Data.TargetOutputChannel.ChannelLabel.L
                                    };

                                    // Example: if R has level 0.3, L gets 1.0 - 0.3 = 0.7, so the
                                    // pair sums to 1.
                                    if (r != null)
                                    {
                                        // 如果 L 聲道增益是 0.6，而 R 聲道是 0.4，則 L 聲道配置 1 - 0.4 = 0.6
                                        l.Level = 1.0 - r.Level;
                                    }
                                    else
                                    {
                                        // 如果 L 聲道與 R 聲道都不存在，則配置 0.5
                                        l.Level = 0.5;
                                        // If neither side existed, R is created here too, which
                                        // leaves `r` non-null so the R-missing block below is
                                        // skipped.
                                        r = new AudioMixerManager.Data.TargetOutputChannel
                                        {
                                            Label = AudioMixerManager.Data.TargetOutputChannel.ChannelLabel.R,
                                            Level = 0.5
                                        };

                                        // R is added before L in this case, so the list order ends
                                        // with R then L.
                                        inputChannel.TargetChannels.Add( r );
                                    }

                                    // L is appended after any targets that already existed.
                                    inputChannel.TargetChannels.Add( l );
                                }

                                // `r` is still null here only when L was already present and R was
                                // not.
                                if (r == null)
                                {
                                    r = new AudioMixerManager.Data.TargetOutputChannel
                                    {
                                        Label = AudioMixerManager.Data.TargetOutputChannel.ChannelLabel.R
                                    };

                                    // Example: if L has level 0.3, R gets 1.0 - 0.3 = 0.7.
                                    if (l != null)
                                    {
                                        // 如果 R 聲道增益是 0.7，而 L 聲道是 0.3，則 R 聲道配置 1 - 0.3 = 0.7
                                        r.Level = 1.0 - l.Level;
                                    }
                                    else
                                    {
                                        // 如果 L 聲道與 R 聲道都不存在，則配置 0.5
                                        r.Level = 0.5;
                                        l = new AudioMixerManager.Data.TargetOutputChannel
                                        {
                                            Label = AudioMixerManager.Data.TargetOutputChannel.ChannelLabel.L,
                                            Level = 0.5
                                        };

                                        inputChannel.TargetChannels.Add( l );
                                    }

                                    // R is appended after the existing targets, including the L
                                    // that was already there.
                                    inputChannel.TargetChannels.Add( r );
                                }
                            }
                        }
                    }
                }

                // Publishes the same `mixingTracks` argument after the changes above. If an
                // exception occurs partway through, the catch drops it: changes already made stay
                // in place and nothing is published.
                if (audioMixerMixingTracksChanged != null) audioMixerMixingTracksChanged.OnNext(mixingTracks);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Forwards the stereo output route list reference unchanged.
        /// </summary>
        public void AudioMixerMIX_2_0_OutputChannelRoutesChanged( List< AudioMixerManager.MixingHandlers.OutputChannelRoute > MIX_2_0_OutputChannelRoutes )
        {
            try
            {
                if (audioMixerMIX_2_0_OutputChannelRoutesChanged != null) audioMixerMIX_2_0_OutputChannelRoutesChanged.OnNext( MIX_2_0_OutputChannelRoutes );
            }
            catch (Exception e)
            {
            }
        }
        #endregion
    }
}
