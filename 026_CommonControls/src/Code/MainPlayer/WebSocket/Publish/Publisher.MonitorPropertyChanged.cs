/*
 * Turns property-change notifications into calls on the matching Changed methods of Publisher, so
 * each change is forwarded with its current value. Each of the three handlers compares
 * e.PropertyName with fixed strings. On a match it reads the current value from shared state, then
 * returns. That state is the axPlayerController or wampHostManager fields, AppSettingsManager or
 * StateSettingsManager data, or a Singleton instance, never the event itself. The sender argument
 * is never read, so a source object matters only through which handler it is attached to. Names
 * that match nothing are ignored, and a few branches also publish a second, derived value.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Controls.MainPlayer.WaveformMonitor;
using IXVELIO.ProgramPattern;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
	public partial class Publisher
	{
		/// <summary>
		/// Handles the monitor object's notifications. Matching uses string ==, which is exact and
		/// case-sensitive, so a name raised elsewhere must match these literals character for
		/// character or the change is dropped with no error. Every matched branch returns at once,
		/// so the early separate if statements and the later else-if chain behave the same: at most
		/// one branch's publish calls run per event.
		/// </summary>
		void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{			

			if (e.PropertyName == "positionHighlightType")
			{
				// Player-state branches like this one read a live member of axPlayerController
				// when the event is handled, so the published value is whatever that member holds
				// at that moment.
				PositionHighlightTypeChanged(axPlayerController.positionInfo.highlightType);
				return;

			}
			if (e.PropertyName == "liveCaptionsData")
			{

				LiveCaptionsChanged(axPlayerController.liveSubtitlesHandler.dictReceivedSubtitleEventData);
				return;

			}
			if (e.PropertyName == "subtitleNumber")
			{

				SubtitleNumberChanged(axPlayerController.subtitles.subtitleNumber);
				return;

			}
			if (e.PropertyName == "liveSubtitleTrackType")
			{

				LiveSubtitleTrackTypeChanged(axPlayerController.subtitles.CurrentLiveSubtitleTrackType);
				return;

			}
			if (e.PropertyName == "showGraticule")
			{

				// The event name here is "showGraticule", but the settings field it reads is
				// showGraticules, so a rename has to keep both in step.
				AppSettingsManager asm = AppSettingsManager.Instance;
				WaveformShowGraticlesChanged(asm.data.waveforms.showGraticules);
				return;

			}

			//eotfGraphModeCombined
			if (e.PropertyName == "waveEotfModeGraphCombined")
			{

				AppSettingsManager asm = AppSettingsManager.Instance;
				WaveformEOTFModeGraphCombinedChanged(asm.data.waveforms.eotfModeGraphCombined);
				return;

			}

			if (e.PropertyName == "waveformEotfModeGraphType")
			{

				AppSettingsManager asm = AppSettingsManager.Instance;
				WaveformEOTFModeGraphType type = asm.data.waveforms.eotfModeGraphType;
				WaveformEOTFModeGraphTypeChanged(asm.data.waveforms.eotfModeGraphType);
				// After the graph type is published, a second call sends the enabled flag that
				// WaveformMonitor.CheckEOTFModeCombinedEnabled derives from that same type. The
				// local 'type' and the argument on the line above read the same setting.
				WaveformEOTFModeGraphTypeIsEnabledChanged(WaveformMonitor.CheckEOTFModeCombinedEnabled(type));
				return;
            }

			//AudioPhaseMeterAudioSource
			if (e.PropertyName == "audioPhaseMeterAudioSource")
            {
				AppSettingsManager asm = AppSettingsManager.Instance;
				AudioPhaseMeterAudioSourceChanged(asm.data.audioPhaseMeter.audioSource);
				return;

			}
			if (e.PropertyName == "audioMeterNumberVisibleChannels")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				// If the settings data is null, this branch skips its return and, being inside the
				// else-if chain, reaches the end of the method, so nothing is published. Every
				// guarded branch below works the same way.
				if (appSettings != null)
				{
					AudioMeterNumberVisibleChannelsChanged(appSettings.audioMeter.noOfVisibleChannels);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterVisibleChannelStartNumber")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{
					AudioMeterVisibleChannelStartNumberChanged(appSettings.audioMeter.visibleChannelStartNo);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterAudioSource")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{
					AudioMeterAudioSourceChanged(appSettings.audioMeter.audioSource);

					// A new audio source can change how many channels the meter may show. The
					// maximum is therefore recomputed from the new source plus the whole settings
					// object and published right after the source, so listeners see the source
					// first and the new channel limit second.
					int maxAudioChannels = axPlayerController.GetMaximumAudioChannelCount(appSettings.audioMeter.audioSource, appSettings);
					AudioMeterMaxAudioChannelsChanged(maxAudioChannels);
					return;
				}
			}
			else if (e.PropertyName == "audioMixerListenMixingOnly")
			{
				// The listen-only flag, like the peak options further down, comes from
				// StateSettingsManager rather than AppSettingsManager, a different store from the
				// meter thresholds, orientation and source.
				StateSettings appState = StateSettingsManager.Instance.data;
				if (appState != null)
				{
					AudioMixerListenMixingOnlyChanged(appState.audioMixer.ListenMixingsOnly);
					return;
				}
			}
			else if (e.PropertyName == "audioMixerMixingTracks")
			{
				// The track list comes from the mixer manager singleton; if that instance is null,
				// the event publishes nothing.
				AudioMixerManager.AudioMixerManager audioMixerManager = Singleton<AudioMixerManager.AudioMixerManager>.Instance;
				if(audioMixerManager != null)
                {
					AudioMixerMixingTracksChanged(audioMixerManager.MixingTracks);
					return;

				}
				
			}
			else if (e.PropertyName == "useAudioSourceFromInput")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{

					// The input-source flag reaches GetMaximumAudioChannelCount through
					// appSettings. That is why the channel maximum is published again here even
					// though the meter's audio source setting did not change.
					UseAudioSourceFromInputChanged(appSettings.general.useAudioSourceFromInput);

					// Hack: recalculate audio channels
					int maxAudioChannels = axPlayerController.GetMaximumAudioChannelCount(appSettings.audioMeter.audioSource, appSettings);
					AudioMeterMaxAudioChannelsChanged(maxAudioChannels);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterThresholdRed")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{

					AudioMeterThresholdRedChanged(appSettings.audioMeter.threshold.red);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterThresholdYellow")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{

					AudioMeterThresholdYellowChanged(appSettings.audioMeter.threshold.yellow);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterCalculationMode")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{

					AudioMeterCalculationModeChanged(appSettings.audioMeter.dbValueMode);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterShowPeak")
			{
				StateSettings appSettings = StateSettingsManager.Instance.data;
				if (appSettings != null)
				{

					AudioMeterShowPeakChanged(appSettings.audioMeter.ShowPeak);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterManualPeak")
			{
				StateSettings appSettings = StateSettingsManager.Instance.data;
				if (appSettings != null)
				{

					AudioMeterManualPeakChanged(appSettings.audioMeter.EnableManualPeakHold);
					return;
				}
			}
			else if (e.PropertyName == "audioMeterOrientation")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				if (appSettings != null)
				{

					AudioMeterOrientationChanged(appSettings.audioMeter.orientation);
					return;
				}
			}
			else if (e.PropertyName == "appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				// The subtitle and general option branches from here on dereference appSettings
				// directly and forward one field per event.
				AppSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged(appSettings.subtitle.enableAutoLoadExternalSubtitleFiles);
				return;
			}
			else if (e.PropertyName == "appSettingsGeneralEnableAudioTracksMultiSelection")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				AppSettingsGeneralEnableAudioTracksMultiSelectionChanged(appSettings.general.enableAudioTracksMultiSelection);
				return;
			}
			else if (e.PropertyName == "appSettingsGeneralCloseDialogAfterSearchTimecode")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				AppSettingsGeneralCloseDialogAfterSearchTimecodeChanged(appSettings.general.closeDialogAfterSearchTimecode);
				return;
			}
			else if (e.PropertyName == "audioTracksInfo")
			{
				AudioTracksInfoChanged(axPlayerController.currentAudioTracksInfo);
				return;
			}
			else if (e.PropertyName == "timecodeTracksInfo")
			{
				TimecodeTracksInfoChanged(axPlayerController.currentTimecodeTracksInfo);
				return;
			}
			else if (e.PropertyName == "assetMetadataValidationDatasChanged")
			{
				AssetMetadataValidationDatasChanged(axPlayerController.assetMetadata);
				return;
			}
			else if (e.PropertyName == "loudnessMonitorSettings")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				LoudnessMonitorSettingsChanged(appSettings.loudnessMonitor);
				return;
			}
			else if (e.PropertyName == "loudnessProfile")
			{
				// The loudness profile is read from the AudioLoudnessManager singleton. The
				// monitor settings and series configs in the neighbouring branches come from
				// appSettings.loudnessMonitor instead.
				AudioLoudnessManager.AudioLoudnessManager audioLoudnessManager = Singleton<AudioLoudnessManager.AudioLoudnessManager>.Instance;
				if (audioLoudnessManager != null)
				{
					LoudnessProfileChanged(audioLoudnessManager.currentLoudnessProfile);
					return;
				}
			}
			else if (e.PropertyName == "loudnessSeriesConfig")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				LoudnessSeriesConfigChanged(appSettings.loudnessMonitor.seriesConfigs);
				return;
			}
			else if (e.PropertyName == "audioLoudnessMonitorAudioSource")
			{
				AppSettingsManager asm = AppSettingsManager.Instance;
				AudioLoudnessMonitorAudioSourceChanged(asm.data.loudnessMonitor.audioSource);
				return;

			}
			else if (e.PropertyName == "audioPhaseMeterShowDBScale")
			{
				AppSettingsManager asm = AppSettingsManager.Instance;
				AudioPhaseMeterShowDBScaleChanged(asm.data.audioPhaseMeter.showInLogScale);
				return;
			}
			else if (e.PropertyName == "hdrApplyMode")
			{
				AppSettingsManager asm = AppSettingsManager.Instance;
				HDRApplyModeChanged(asm.data.hdr.applyMode);
				return;
			}
			else if (e.PropertyName == "dolbyVisionSelectedTargetDisplay")
			{
				DolbyVisionSelectedTargetDisplayIdChanged(axPlayerController.dolbyVisionMgr.SelectedTargetDisplay);
				return;
			}
			else if (e.PropertyName == "assetMetadataAudioExtraMetadata")
			{
				// Rather than forwarding assetMetadata as it is, this branch builds a per-track
				// result with CreateExtraMetadataForEachTracks and publishes that.
				AssetMetadataAudioExtraMetadataChanged(AssetMetadata_Audio_ExtraMetadata.CreateExtraMetadataForEachTracks(axPlayerController.assetMetadata));
				return;
			}
			else if (e.PropertyName == "playerDefaultBkgColorChanged")
			{
				AppSettingsManager asm = AppSettingsManager.Instance;
				PlayerDefaultBkgColorChanged(asm.data.general.defaultBkgColor);
				return;

			}
			else if (e.PropertyName == "timelineDataChanged")
			{
				TimelineDataChanged(axPlayerController.timelineManager.Data);
				return;
			}
			else if (e.PropertyName == "dolbyVisionMetadataAdjustedFrameOffsetChanged")
			{
				// All three links, assetMetadata, dolby and dolbyVision, must be non-null. For an
				// asset without Dolby Vision metadata the offset is not published at all.
				if (axPlayerController.assetMetadata != null && axPlayerController.assetMetadata.dolby != null && axPlayerController.assetMetadata.dolby.dolbyVision != null)
				{
					DolbyVisionMetadataAdjustedFrameOffsetChanged(axPlayerController.assetMetadata.dolby.dolbyVision.AdjustedFrameOffset);
					return;
				}
			}

			else if (e.PropertyName == "assetMetadataTemplatesChanged")
			{
				// Both template branches read the ValidationManager singleton: this one sends the
				// sorted online template list, the next one sends the current template.
				AssetMetadataTemplatesChanged(Singleton<ValidationManager>.Instance.sortedOnlineTemplateList);
				return;
			}
			else if (e.PropertyName == "assetMetadataSelectedTemplateChanged")
			{
				AssetMetadataSelectedTemplateIdChanged(Singleton<ValidationManager>.Instance.currentTemplate);
				return;
			}
			else if (e.PropertyName == "projectGenerateQCReportEntriesChanged")
			{
				// This QC report branch and the qcResultForm branch below reach their data through
				// wampHostManager.annotationProjectManager, not through the player controller.
				ProjectGenerateQCReportEntriesChanged(wampHostManager.annotationProjectManager.qcReportManager.currentQCReportConfig.ReportEntries);
				return;
			}
			else if (e.PropertyName == "annotationIDAtCurrentPos")
			{
				// The annotation branches down to selectedDataDetectionID each forward one member
				// of axPlayerController.annotations; the event names differ from the member names
				// (currentProject maps to currentProjectForIA, selectedAnnotationID to
				// CurrentAnnotationTabID).
				AnnotationIDAtCurrentPosChanged(axPlayerController.annotations.annotationID);
				return;
			}
			else if (e.PropertyName == "standardAnnotationsAtSamePosition")
			{
				StandardAnnotationsAtSamePositionChanged(axPlayerController.annotations.standardAnnotationsAtSamePosition);
				return;

			}
			else if (e.PropertyName == "currentProject")
			{
				CurrentProjectChanged(axPlayerController.annotations.currentProjectForIA);
				return;

			}
			else if (e.PropertyName == "selectedAnnotationID")
			{
				SelectedAnnotationIDChanged(axPlayerController.annotations.CurrentAnnotationTabID);
				return;

			}
			else if (e.PropertyName == "projectIDOfMissingThumbnail")
			{
				ProjectIDOfMissingThumbnailChanged(axPlayerController.annotations.projectIDOfMissingThumbnail);
				return;
			}
			else if (e.PropertyName == "selectedDataDetectionID")
			{
				SelectedDataDetectionIDChanged(axPlayerController.annotations.dataDetectionID);
				return;

			}
			else if (e.PropertyName == "workspaceSettingsColorCodesDescriptionsChanged")
			{
				// The null-conditional chain means a missing project manager, workspace manager,
				// workspace or settings still produces a publish call, with null as the argument.
				// The guarded branches above publish nothing in that case.
				WorkspaceSettingsColorCodesDescriptionsChanged(wampHostManager.annotationProjectManager?.workspaceManager?.currentWorkspace?.WorkspaceSettings?.colorCodesDescriptions);
				return;
			}
			else if (e.PropertyName == "dolbyVisionStreamSelectedOutputModeChanged")
			{
				DolbyVisionStreamSelectedOutputModeChanged(axPlayerController.dolbyVisionStreamMgr.SelectedOutputMode);
				return;
			}
			else if (e.PropertyName == "dcpManagerCertificateChanged")
			{
				// The certificate and KDM branches pass no value; the called methods learn only
				// that a change happened.
				DcpManagerCertificateChanged();
				return;
			}
			else if (e.PropertyName == "dcpManagerKdmsChanged")
			{
				DcpManagerKdmsChanged();
				return;
			}
			else if (e.PropertyName == "logMessage")
			{
				LogMessageReceived(axPlayerController.logHandler.lastLog);
				return;
			}
			else if (e.PropertyName == "firstFrameNumberForDisplay")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				// The playback, subtitle and annotation options from here to the end are each read
				// from appSettings and forwarded one per event, with no derived value added.
				FirstFrameNumberForDisplayChanged(appSettings.playback.firstFrameNumberForDisplay);
				return;
			}
			else if (e.PropertyName == "subtitlesUseCTCTimecode")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				SubtitlesUseCTCTimecodeChanged(appSettings.subtitle.useCTCtimecode);
				return;
			}
			else if (e.PropertyName == "overrideSCCFrameRate")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				OverrideSCCFrameRateChanged(appSettings.subtitle.overrideSCCFrameRate);
				return;
			}
			else if (e.PropertyName == "applyPreRoll")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				ApplyPreRollChanged(appSettings.subtitle.applyPreRoll);
				return;
			}
			else if (e.PropertyName == "preRollValue")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				PreRollValueChanged(appSettings.subtitle.preRollValue);
				return;
			}
			else if (e.PropertyName == "minFramesWhereSCCTextDisplayTimesTooShort")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				MinFramesWhereSCCTextDisplayTimesTooShortChanged(appSettings.subtitle.minFramesWhereSCCTextDisplayTimesTooShort);
				return;
			}
			else if (e.PropertyName == "reportSCCTextDisplayTimesTooShort")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				ReportSCCTextDisplayTimesTooShortChanged(appSettings.subtitle.reportSCCTextDisplayTimesTooShort);
				return;
			}
			else if (e.PropertyName == "qcResultForm")
			{
				QCResultFormChanged(wampHostManager.annotationProjectManager.qcResultManager.currentForm);
				return;
			}
			else if (e.PropertyName == "showPriorityNumbers")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				ShowPriorityNumbersChanged(appSettings.annotations.showPriorityNumbers);
				return;
			}
			else if (e.PropertyName == "showAnnotationMarkers")
			{
				AppSettings appSettings = AppSettingsManager.Instance.data;
				ShowAnnotationMarkersChanged(appSettings.annotations.showAnnotationMarkers);
				return;
			}

		}

		/// <summary>
		/// Handles the video toolbar's notifications. It matches the names lineRangeMode,
		/// lineRangeStart and lineRangeEnd, which the waveform handler also matches. Here they read
		/// general.videoTools_CommonSettings, so the handler the source was attached to decides
		/// which setting is read and which method is called.
		/// </summary>
		void VideoToolbar_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{


			if (e.PropertyName == "isVisible")
			{
				// Toolbar visibility lives in StateSettings, while the line-range options below
				// come from AppSettings.
				StateSettings state = StateSettingsManager.Instance.data;
				VideoToolbar_IsVisibleChanged(state.videoToolbar.isVisible);
				return;
			}

			if (e.PropertyName == "showLineRangeMarkers")
			{
				AppSettings generalSettings = AppSettingsManager.Instance.data;
				VideoToolbar_ShowLineRangeMarkersChanged(generalSettings.general.videoTools_CommonSettings.showLineRangeMarkers);
				return;
			}

			if (e.PropertyName == "lineRangeMode")
			{
				AppSettings generalSettings = AppSettingsManager.Instance.data;
				VideoToolbar_LineRangeModeChanged(generalSettings.general.videoTools_CommonSettings.lineRangeMode);
				return;
			}

			if (e.PropertyName == "lineRangeStart")
			{
				AppSettings generalSettings = AppSettingsManager.Instance.data;
				VideoToolbar_LineRangeStartChanged(generalSettings.general.videoTools_CommonSettings.lineRangeStart);
				return;
			}

			if (e.PropertyName == "lineRangeEnd")
			{
				AppSettings generalSettings = AppSettingsManager.Instance.data;
				VideoToolbar_LineRangeEndChanged(generalSettings.general.videoTools_CommonSettings.lineRangeEnd);
				return;
			}
		}

		/// <summary>
		/// Handles waveform settings notifications; every branch reads
		/// AppSettingsManager.Instance.data.waveforms. The threshold event names use the same
		/// spelling as the settings fields, "Perecent", and must match the raiser exactly.
		/// </summary>
		void Waveforms_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{

			if (e.PropertyName == "showErrors")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_ShowErrorsChanged(waveformSettings.waveforms.showErrors);
				return;
			}

			if (e.PropertyName == "errorBlackThresholdPerecent")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_ErrorBlackThresholdPerecentChanged(waveformSettings.waveforms.errorBlackThresholdPerecent);
				return;
			}

			if (e.PropertyName == "errorWhiteThresholdPerecent")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_ErrorWhiteThresholdPerecentChanged(waveformSettings.waveforms.errorWhiteThresholdPerecent);
				return;
			}

			// Only the sync flag itself is forwarded here. The line-range branches below still
			// publish the waveform settings' own lineRange fields, not the common video tool
			// values.
			if (e.PropertyName == "lineRangeSyncFromVideoToolsCommonSettings")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_LineRangeSyncFromVideoToolsCommonSettingsChanged(waveformSettings.waveforms.lineRangeSyncFromVideoToolsCommonSettings);
				return;
			}

			// These are the same names as in the toolbar handler, but here they read
			// waveforms.lineRangeMode, lineRangeStart and lineRangeEnd and call the Waveforms_
			// methods.
			if (e.PropertyName == "lineRangeMode")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_LineRangeModeChanged(waveformSettings.waveforms.lineRangeMode);
				return;
			}

			if (e.PropertyName == "lineRangeStart")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_LineRangeStartChanged(waveformSettings.waveforms.lineRangeStart);
				return;
			}

			if (e.PropertyName == "lineRangeEnd")
			{
				AppSettings waveformSettings = AppSettingsManager.Instance.data;
				Waveforms_LineRangeEndChanged(waveformSettings.waveforms.lineRangeEnd);
				return;
			}

			

		}

	}// class Publisher

}// namespace
