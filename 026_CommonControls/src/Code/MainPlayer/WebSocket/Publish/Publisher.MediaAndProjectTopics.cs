/*
 * Pushes player, audio, video, annotation, project and workspace state changes to reactive
 * observer endpoints. Each public method takes a new value, or reads it from a service when it has
 * no argument, and sometimes converts it into a form meant for sending. It then casts the matching
 * field to IObserver of that payload type and calls OnNext. Every cast and OnNext call sits in a
 * try block whose catch discards the exception, so callers never learn whether delivery worked.
 * The methods share no state with one another. The only side effect besides publishing is clearing
 * ValidationManager.Instance.currentTemplate when the selected template is not an online one.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using static CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using static CommonControls.Code.MainPlayer.WebSocket.Data.AssetMetadata_Audio_ExtraMetadata;
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline;
using CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using CommonControls.Code.PackageReader.Datas;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using static CommonControls.Code.IMF.Datas.Data;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using IXVELIO.DataTypeHandle;
using IXVELIO.Video;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        #region Audio

        #region Mixer

        /// <summary>
        /// Publishes the MIX_1 output routing list. The list reference itself is handed to OnNext,
        /// not a copy, so later changes the caller makes to the same list object stay visible to
        /// whoever kept it.
        /// </summary>
        public void AudioMixerMIX_1_OutputChannelRoutesChanged(List<OutputChannelRoute> MIX_1_OutputChannelRoutes)
        {
            // The catch covers both the cast and OnNext. If the field is still null, casting null
            // to an interface succeeds and OnNext throws NullReferenceException, which is
            // swallowed. Calls made before the observer fields are assigned are therefore dropped
            // without any error, and the same holds for every method in this class.
            try
            {
                ((IObserver<List<OutputChannelRoute>>)this.audioMixerMIX_1_OutputChannelRoutesChanged).OnNext(MIX_1_OutputChannelRoutes);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// There is no comparison with the previous value, so calling twice with the same flag
        /// produces two OnNext notifications. None of the methods in this class filter out
        /// unchanged values.
        /// </summary>
        public void AudioMixerListenMixingOnlyChanged(bool listenMicingOnly)
        {
            try
            {
                ((IObserver<bool>)this.audioMixerListenMixingOnlyChanged).OnNext(listenMicingOnly);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Waveform

        /// <summary>
        /// Unlike AnnotationsListChanged, a null info object is not filtered out here and reaches
        /// OnNext as null.
        /// </summary>
        public void TimecodeTracksInfoChanged(TimecodeTracksInfo info)
        {
            try
            {
                ((IObserver<TimecodeTracksInfo>)this.timecodeTracksInfoChanged).OnNext(info);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The field number is pushed on every call with no range check.
        /// </summary>
        public void FieldNoChanged(int fieldNo)
        {
            try
            {
                ((IObserver<int>)this.fieldNoChanged).OnNext(fieldNo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// There is no throttling, so the publish rate equals the rate at which the caller reports
        /// live loudness.
        /// </summary>
        public void LiveLoudnessDataChanged(AXPlayerWrapper.LoudnessData liveLoudnessData)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LoudnessData>)this.liveLoudnessDataChanged).OnNext(liveLoudnessData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The percentage is forwarded as given and is not clamped. A value of 150 or -1 reaches
        /// subscribers unchanged.
        /// </summary>
        public void AudioWaveformMeasurementPercentChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.audioWaveformMeasurementPercentChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as the input measurement percentage, but it goes through a separate
        /// observer field for the output measurement.
        /// </summary>
        public void AudioWaveformOutputMeasurementPercentChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.audioWaveformOutputMeasurementPercentChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Progress for the per-track loudness measurement. The value is not clamped to 0–100 here.
        /// </summary>
        public void AssetAudioTrackLoudnessMeasurementPercentChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.assetAudioTrackLoudnessMeasurementPercentChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The calculating flag and its percentage use two different observer fields. Subscribers
        /// get them as two independent messages, in whatever order the caller invokes the two
        /// methods.
        /// </summary>
        public void AudioWaveformMeasurementCalculatingChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.audioWaveformMeasurementCalculatingChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Output-side counterpart of the calculating flag, published separately from its
        /// percentage.
        /// </summary>
        public void AudioWaveformOutputMeasurementCalculatingChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.audioWaveformOutputMeasurementCalculatingChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Per-track loudness calculating flag. It is paired by the caller, not by this code, with
        /// AssetAudioTrackLoudnessMeasurementPercentChanged.
        /// </summary>
        public void AssetAudioTrackLoudnessCalculatingChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.assetAudioTrackLoudnessCalculatingChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the phase meter dB-scale flag unchanged.
        /// </summary>
        public void AudioPhaseMeterShowDBScaleChanged(bool showDBScale)
        {
            try
            {
                ((IObserver<bool>)this.audioPhaseMeterShowDBScaleChanged).OnNext(showDBScale);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Loudness

        /// <summary>
        /// The nullable dial norm is forwarded as is, so a null argument is published as null
        /// rather than skipped.
        /// </summary>
        public void DialNormChanged(int? dialNorm)
        {
            try
            {
                ((IObserver<int?>)this.dialNormChanged).OnNext(dialNorm);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The decoder type enum is sent unchanged. No mapping or validation happens here.
        /// </summary>
        public void LoudnessDecoderTypeChanged(AXPlayerWrapper.LoudnessDecoderType decoderType)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LoudnessDecoderType>)this.loudnessDecoderTypeChanged).OnNext(decoderType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The whole loudness monitor settings object is published by reference. Subscribers
        /// receive the caller's instance, not a snapshot.
        /// </summary>
        public void LoudnessMonitorSettingsChanged(AppSettings.LoudnessMonitor loudnessMonitorSettings)
        {
            try
            {
                ((IObserver<AppSettings.LoudnessMonitor>)this.loudnessMonitorSettingsChanged).OnNext(loudnessMonitorSettings);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the selected loudness profile enum.
        /// </summary>
        public void LoudnessProfileChanged(AXPlayerWrapper.LoudnessProfile loudnessProfile)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LoudnessProfile>)this.loudnessProfileChanged).OnNext(loudnessProfile);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The observable collection instance is passed through, so its later item changes are not
        /// re-published by this method.
        /// </summary>
        public void LoudnessSeriesConfigChanged(ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig> loudnessSeriesConfig)
        {
            try
            {
                ((IObserver<ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig>>)this.loudnessSeriesConfigChanged).OnNext(loudnessSeriesConfig);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Flag telling whether loudness is measured from the input. Forwarded unchanged.
        /// </summary>
        public void AudioLoudnessSourceFromInputChanged(bool audioLoudnessSourceFromInput)
        {
            try
            {
                ((IObserver<bool>)this.audioLoudnessSourceFromInputChanged).OnNext(audioLoudnessSourceFromInput);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The channel mapping list reference is forwarded without copying or filtering.
        /// </summary>
        public void CurrentLoudnessChannelMappingChanged(List<LoudnessChannelMappingDataOnly> currentLoudnessChannelMapping)
        {
            try
            {
                ((IObserver<List<LoudnessChannelMappingDataOnly>>)this.currentLoudnessChannelMappingChanged).OnNext(currentLoudnessChannelMapping);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Publishes the chosen loudness monitor audio source enum.
        /// </summary>
        public void AudioLoudnessMonitorAudioSourceChanged(AXPlayerController.AudioSource source)
        {
            try
            {
                ((IObserver<AXPlayerController.AudioSource>)this.audioLoudnessMonitorAudioSourceChanged).OnNext(source);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The parameter is passed to OnNext unchanged. The notification itself is the signal,
        /// whatever the bool holds.
        /// </summary>
        public void AudioLoudnessResetLoudness(bool dummyParam)
        {
            try
            {
                ((IObserver<bool>)this.audioLoudnessResetLoudness).OnNext(dummyParam);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #endregion

        #region Video
        #region DV
        #region Stream
        /// <summary>
        /// Forwards the HDR apply mode enum.
        /// </summary>
        public void HDRApplyModeChanged(AXPlayerWrapper.HDRMode mode)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.HDRMode>)this.hdrApplyModeChanged).OnNext(mode);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Metadata
        /// <summary>
        /// Publishes only the numeric ID of the selected target display, not the display object.
        /// </summary>
        public void DolbyVisionSelectedTargetDisplayIdChanged(DolbyVisionEachData.TargetDisplay targetDisplay)
        {
            // A null target display gives a null id, and that null is still published. For
            // example, clearing the selection sends null.
            int? id = null;
            // This property read runs outside the try block, but it only happens after the null
            // check, so a null argument cannot throw here.
            if (targetDisplay != null) id = targetDisplay.ID;
            try
            {
                ((IObserver<int?>)this.dolbyVisionSelectedTargetDisplayIdChanged).OnNext(id);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #endregion
        #endregion

        #region Asset Metadata

        /// <summary>
        /// Forwards the per-track extra audio metadata list by reference.
        /// </summary>
        public void AssetMetadataAudioExtraMetadataChanged(List<ExtraMetadataForEachAudioTrack> data)
        {
            try
            {
                ((IObserver<List<ExtraMetadataForEachAudioTrack>>)this.assetMetadataAudioExtraMetadataChanged).OnNext(data);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Player Default Background Color
        /// <summary>
        /// System.Windows.Media.Color is a struct, so the value is copied into the OnNext call.
        /// </summary>
        public void PlayerDefaultBkgColorChanged(Color data)
        {
            try
            {
                ((IObserver<Color>)this.playerDefaultBkgColorChanged).OnNext(data);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Unlike most methods, this one converts its argument before publishing. Subscribers
        /// receive a Timeline, not the TimelineData that was passed in.
        /// </summary>
        public void TimelineDataChanged(TimelineData data)
        {
            try
            {
                // The conversion uses the wampHostManager held by axPlayerController. If
                // ConvertFromTimelineData throws, the catch below swallows it and nothing is
                // published for that change.
                Timeline timeline = Timeline.ConvertFromTimelineData(data, axPlayerController.wampHostManager);
                ((IObserver<Timeline>)this.timelineDataChanged).OnNext(timeline);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards waveform error change arguments unchanged.
        /// </summary>
        public void AssetsErrors_VideoErrors_Waveforms_ErrorsChanged(VideoError_Waveforms_ErrorsChanged_EventArgs data)
        {
            try
            {
                ((IObserver<VideoError_Waveforms_ErrorsChanged_EventArgs>)this.assetsErrors_VideoErrors_Waveforms_ErrorsChanged).OnNext(data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards vectorscope error change arguments unchanged.
        /// </summary>
        public void AssetsErrors_VideoErrors_Vectorscope_ErrorsChanged(VideoError_Vectorscope_ErrorsChanged_EventArgs data)
        {
            try
            {
                ((IObserver<VideoError_Vectorscope_ErrorsChanged_EventArgs>)this.assetsErrors_VideoErrors_Vectorscope_ErrorsChanged).OnNext(data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes no argument and always publishes true. The event carries no data beyond its
        /// occurrence.
        /// </summary>
        public void SignedOutFromAnotherPlace()
        {
            try
            {
                ((IObserver<bool>)this.signedOutFromAnotherPlace).OnNext(true);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Also publishes a constant true, on a separate field, so subscribers can tell an
        /// inactivity sign-out apart from one caused elsewhere.
        /// </summary>
        public void SignedOutDueToInactivity()
        {
            try
            {
                ((IObserver<bool>)this.signedOutDueToInactivity).OnNext(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The adjusted frame offset is published as a long with no range check.
        /// </summary>
        public void DolbyVisionMetadataAdjustedFrameOffsetChanged(long frame)
        {
            try
            {
                ((IObserver<long>)this.dolbyVisionMetadataAdjustedFrameOffsetChanged).OnNext(frame);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The start timecode object is forwarded by reference. Null is not filtered.
        /// </summary>
        public void StartTimecodeChanged(TimecodeData timecode)
        {
            try
            {
                ((IObserver<TimecodeData>)this.startTimecodeChanged).OnNext(timecode);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drop-frame flag, published separately from the start timecode, so the two may arrive as
        /// distinct messages.
        /// </summary>
        public void IsDropFrameChanged(bool isDropFrame)
        {
            try
            {
                ((IObserver<bool>)this.isDropFrameChanged).OnNext(isDropFrame);
            }
            catch (Exception)
            {
            }
        }

        #region App Settings
        /// <summary>
        /// Forwards the playback control timecode start setting unchanged.
        /// </summary>
        public void AppSettingsPlaybackControlTimecodeStartChanged(AppSettings.Playback.ControlTimeCode value)
        {
            try
            {
                ((IObserver<AppSettings.Playback.ControlTimeCode>)this.appSettingsPlaybackControlTimecodeStartChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the resume-after-scrubbing setting.
        /// </summary>
        public void AppSettingsPlaybackResumePlaybackAfterScrubbingChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.appSettingsPlaybackResumePlaybackAfterScrubbingChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the resume-after-selecting-annotation setting.
        /// </summary>
        public void AppSettingsPlaybackResumePlaybackAfterSelectingAnnotationChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.appSettingsPlaybackResumePlaybackAfterSelectingAnnotationChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Shortcut key mapping data is forwarded by reference.
        /// </summary>
        public void ShortcutKeyMappingsDataChanged(ShortcutKeyMappingsData value)
        {
            try
            {
                ((IObserver<ShortcutKeyMappingsData>)this.shortcutKeyMappingsDataChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// File information of the package reader asset is published as received.
        /// </summary>
        public void PackageReaderAssetFileInformationChanged(BaseFileAsset.FileInformation value)
        {
            try
            {
                ((IObserver<BaseFileAsset.FileInformation>)this.packageReaderAssetFileInformationChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Publishes a modified copy of the validation result rather than the argument, so the
        /// argument's entries keep their original file paths.
        /// </summary>
        public void PackageReaderIMFPhotonValidationFinish(PhotonValidateProcess photonValidateProcess)
        {
            try
            {
                // Path stripping below acts on the object returned here, not on
                // photonValidateProcess, which keeps the caller's object unchanged by this method.
                PhotonValidateProcess photonValidateProcess2 = photonValidateProcess.CloneByJsonSerialization(true, null);
                // The uuid is assigned explicitly, so the published copy carries the same
                // identifier as the source whatever the serialization round trip preserves.
                photonValidateProcess2.uuid = photonValidateProcess.uuid;
                // Both lastResult and its result must be non-null. Otherwise the copy is published
                // with no path changes.
                if (photonValidateProcess2.lastResult != null && photonValidateProcess2.lastResult.result != null)
                {
                    var validateEntrys = photonValidateProcess2.lastResult.result.entries;
                    // An empty or null entry list skips the loop, and the copy is still published.
                    if (!validateEntrys.IsNullOrEmpty())
                    {
                        foreach (var validateEntry in validateEntrys)
                        {
                            // Each entry's filePath is rewritten in place on the copy by
                            // StripPathsForIAWebClient. This uses the wampHostManager field
                            // directly, not the one held by axPlayerController.
                            validateEntry.filePath = wampHostManager.StripPathsForIAWebClient(validateEntry.filePath);
                        }
                    }
                }
                ((IObserver<PhotonValidateProcess>)this.packageReaderIMFPhotonValidationFinish).OnNext(photonValidateProcess2);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Has no parameter. The status published is whatever the service reports at the moment of
        /// the call.
        /// </summary>
        public void OpenAssetLoadingStatusChanged()
        {
            try
            {
                // If reading the status throws, the catch skips publishing entirely.
                AXPlayerControllerService.OpenAssetLoadingStatus value = axPlayerControllerService.GetOpenAssetLoadingStatus();
                ((IObserver<AXPlayerControllerService.OpenAssetLoadingStatus>)this.openAssetLoadingStatusChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Templates are serialized to a JSON string first. The observer field is typed for string,
        /// not for the template objects.
        /// </summary>
        public void AssetMetadataTemplatesChanged(IEnumerable<Template> templates)
        {
            try
            {
                // A serialization failure is swallowed, and no message is sent for that change.
                string jsonString = AssetMetadataValidationForIrisCloudHelper.Templates_Serialize(templates);
                ((IObserver<string>)this.assetMetadataTemplatesChanged).OnNext(jsonString);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only online templates carry an ID to publish. Every other case publishes null.
        /// </summary>
        public void AssetMetadataSelectedTemplateIdChanged(Template template)
        {
            try
            {
                // Stays null unless the template is an OnlineTemplate.
                int? id = null;
                // The as cast yields null both for a null argument and for a template of another
                // type, so both take the else branch.
                OnlineTemplate onlineTemplate = template as OnlineTemplate;
                if (onlineTemplate != null)
                {
                    id = onlineTemplate.onlineData.id;
                }
                else
                {
                    // For null or non-online templates, the validation manager's current template
                    // is also cleared before null is published. This is the only shared state this
                    // class changes.
                    ValidationManager.Instance.currentTemplate = null;
                }
                ((IObserver<int?>)this.assetMetadataSelectedTemplateIdChanged).OnNext(id);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The only method that refuses a null payload.
        /// </summary>
        public void AnnotationsListChanged(AnnotationChanges annotationsList)
        {
            // A null change set returns before the try block, so subscribers never receive null
            // for annotation list changes.
            if(annotationsList == null) return;
            try
            {
                ((IObserver<AnnotationChanges>)this.annotationsListChanged).OnNext(annotationsList);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the data detection list by reference.
        /// </summary>
        public void DataDetectionsListChanged(List<DataDetectionTypeAndGroup> dataDetectionsList)
        {
            try
            {
                ((IObserver<List<DataDetectionTypeAndGroup>>)this.dataDetectionsListChanged).OnNext(dataDetectionsList);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the projects result object unchanged.
        /// </summary>
        public void ProjectsListChanged(IAProjectsResults IAProjectsList)
        {
            try
            {
                ((IObserver<IAProjectsResults>)this.projectsListChanged).OnNext(IAProjectsList);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the workspace settings object unchanged.
        /// </summary>
        public void WorkspaceSettingsChanged(Settings settings)
        {
            try
            {
                ((IObserver<Settings>)this.workspaceSettingsChanged).OnNext(settings);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the field named IA_TreeChanged, whose casing differs from the other observer
        /// fields.
        /// </summary>
        public void IATreeChanged(IATreeChanges IA_TreeChanges)
        {
            try
            {
                ((IObserver<IATreeChanges>)this.IA_TreeChanged).OnNext(IA_TreeChanges);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The observable collection of project users is passed by reference.
        /// </summary>
        public void ProjectUsersChanged(ObservableCollection<IAProjectUser> projectUsers)
        {
            try
            {
                ((IObserver<ObservableCollection<IAProjectUser>>)this.projectUsersChanged).OnNext(projectUsers);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// General, annotation and data detection messages use three separate observer fields, even
        /// though all three take an IAMessagesList.
        /// </summary>
        public void GeneralMessagesReceived(IAMessagesList messages)
        {
            try
            {
                ((IObserver<IAMessagesList>)this.generalMessagesReceived).OnNext(messages);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Annotation messages go to their own observer, separate from the general messages.
        /// </summary>
        public void AnnotationsMessagesReceived(IAMessagesList messages)
        {
            try
            {
                ((IObserver<IAMessagesList>)this.annotationsMessagesReceived).OnNext(messages);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Data detection messages go to their own observer.
        /// </summary>
        public void DataDetectionsMessagesReceived(IAMessagesList messages)
        {
            try
            {
                ((IObserver<IAMessagesList>)this.dataDetectionsMessagesReceived).OnNext(messages);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Publishes only the IDs of deleted annotation messages, not the message objects.
        /// </summary>
        public void AnnotationsMessagesDeleted(List<int> messageIDs)
        {
            try
            {
                ((IObserver<List<int>>)this.annotationsMessagesDeleted).OnNext(messageIDs);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The annotation ID at the current position is published as a long with no sentinel
        /// handling here.
        /// </summary>
        public void AnnotationIDAtCurrentPosChanged(long annotationID)
        {
            try
            {
                ((IObserver<long>)this.annotationIDAtCurrentPosChanged).OnNext(annotationID);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Flag for whether standard annotations share the same position. Forwarded unchanged.
        /// </summary>
        public void StandardAnnotationsAtSamePositionChanged(bool bExists)
        {
            try
            {
                ((IObserver<bool>)this.standardAnnotationsAtSamePositionChanged).OnNext(bExists);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Workspace and project IDs of a newly created workspace are published together in one
        /// object.
        /// </summary>
        public void WorkspaceCreated(WorkspaceAndProjectIDs newIDs)
        {
            try
            {
                ((IObserver<WorkspaceAndProjectIDs>)this.workspaceCreated).OnNext(newIDs);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The deleted workspace is identified only by its int ID.
        /// </summary>
        public void WorkspaceDeleted(int iWorkspaceID)
        {
            try
            {
                ((IObserver<int>)this.workspaceDeleted).OnNext(iWorkspaceID);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The nullable ID is forwarded as is, so a null new workspace ID is published rather than
        /// skipped.
        /// </summary>
        public void CurrentWorkspaceChanged(int? iNewWorkspaceID)
        {
            try
            {
                ((IObserver<int?>)this.currentWorkspaceChanged).OnNext(iNewWorkspaceID);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Project details are forwarded by reference. Null is not filtered.
        /// </summary>
        public void CurrentProjectChanged(IAProjectDetails project)
        {
            try
            {
                ((IObserver<IAProjectDetails>)this.currentProjectChanged).OnNext(project);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the selected annotation ID.
        /// </summary>
        public void SelectedAnnotationIDChanged(long iAnnotationID)
        {
            try
            {
                ((IObserver<long>)this.selectedAnnotationIDChanged).OnNext(iAnnotationID);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Publishes the ID of the project whose thumbnail is missing, once per call.
        /// </summary>
        public void ProjectIDOfMissingThumbnailChanged(long iProjectID)
        {
            try
            {
                ((IObserver<long>)this.projectIDOfMissingThumbnailChanged).OnNext(iProjectID);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the selected data detection ID.
        /// </summary>
        public void SelectedDataDetectionIDChanged(long ID)
        {
            try
            {
                ((IObserver<long>)this.selectedDataDetectionIDChanged).OnNext(ID);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts the config report entries into a different entry type before publishing. The
        /// observer field is typed for the converted list.
        /// </summary>
        public void ProjectGenerateQCReportEntriesChanged(List<AnnotationProject.QCReport.QCReportManager.QCReportConfig.ReportEntry> entries)
        {
            try
            {
                // If PrepareGenerateQCReportEntries throws, nothing is published for this change.
                var page = Project.QCReport.QCReportManager.PrepareGenerateQCReportEntries(entries);
                ((IObserver<List<Project.QCReport.Data.ReportEntry>>)this.projectGenerateQCReportEntriesChanged).OnNext(page);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Readiness flag for QC report data. Forwarded unchanged.
        /// </summary>
        public void ProjectQCReportAllDataIsReadyChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.projectQCReportAllDataIsReadyChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Color code description list is forwarded by reference.
        /// </summary>
        public void WorkspaceSettingsColorCodesDescriptionsChanged(List<Settings.ColorCode> value)
        {
            try
            {
                ((IObserver<List<Settings.ColorCode>>)this.workspaceSettingsColorCodesDescriptionsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the show-priority-numbers flag.
        /// </summary>
        public void ShowPriorityNumbersChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.showPriorityNumbersChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the show-annotation-markers flag.
        /// </summary>
        public void ShowAnnotationMarkersChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.showAnnotationMarkersChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Dolby Vision stream flag. Its observer is separate from the HDR apply mode observer.
        /// </summary>
        public void IsDolbyVisionStreamChanged(bool isDolbyVisionStream)
        {
            try
            {
                ((IObserver<bool>)this.isDolbyVisionStreamChanged).OnNext(isDolbyVisionStream);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the selected Dolby Vision stream output mode enum.
        /// </summary>
        public void DolbyVisionStreamSelectedOutputModeChanged(AXPlayerWrapper.DolbyVisionStreamOutputMode mode)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.DolbyVisionStreamOutputMode>)this.dolbyVisionStreamSelectedOutputModeChanged).OnNext(mode);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Has no parameter. The certificate is fetched from the DCP manager at call time and then
        /// published.
        /// </summary>
        public void DcpManagerCertificateChanged()
        {
            try
            {
                // Goes through wampHostManager.dcpManager, so a failure in GetCertificate is
                // swallowed and no certificate message goes out.
                DCPManagerData.Certificate value = wampHostManager.dcpManager.GetCertificate();
                ((IObserver<DCPManagerData.Certificate>)this.dcpManagerCertificateChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Like the certificate method, the KDM list is read from the DCP manager when this runs,
        /// not passed in.
        /// </summary>
        public void DcpManagerKdmsChanged()
        {
            try
            {
                // A throw from GetKDMs ends the method inside the catch without publishing.
                DCPManagerData.KDMs value = wampHostManager.dcpManager.GetKDMs();
                ((IObserver<DCPManagerData.KDMs>)this.dcpManagerKdmsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each log message object is forwarded as received.
        /// </summary>
        public void LogMessageReceived(LogClass logMessage)
        {
            try
            {
                ((IObserver<LogClass>)this.logMessageReceived).OnNext(logMessage);
            }
            catch (Exception)
            {
            }
        }

        #region Video Toolbar

        /// <summary>
        /// Video toolbar visibility flag, forwarded unchanged.
        /// </summary>
        public void VideoToolbar_IsVisibleChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.videoToolbar_IsVisibleChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards the toolbar flag for showing line range markers.
        /// </summary>
        public void VideoToolbar_ShowLineRangeMarkersChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.videoToolbar_ShowLineRangeMarkersChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Toolbar line range mode enum, published on its own field.
        /// </summary>
        public void VideoToolbar_LineRangeModeChanged(AXPlayerWrapper.LineRangeMode value)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LineRangeMode>)this.videoToolbar_LineRangeModeChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Start and end are published on separate fields. No check that start is at most end is
        /// made here, so for example start 900 with end 100 passes through.
        /// </summary>
        public void VideoToolbar_LineRangeStartChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.videoToolbar_LineRangeStartChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// End line of the toolbar range. It is independent of the start publish.
        /// </summary>
        public void VideoToolbar_LineRangeEndChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.videoToolbar_LineRangeEndChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Waveforms

        /// <summary>
        /// Waveform show-errors flag, forwarded unchanged.
        /// </summary>
        public void Waveforms_ShowErrorsChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.waveforms_ShowErrorsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Black threshold percentage as a double. It is not clamped here, so a value such as 120.5
        /// reaches subscribers as given.
        /// </summary>
        public void Waveforms_ErrorBlackThresholdPerecentChanged(double value)
        {
            try
            {
                ((IObserver<double>)this.waveforms_ErrorBlackThresholdPerecentChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// White threshold percentage. It is not clamped and not compared with the black threshold.
        /// </summary>
        public void Waveforms_ErrorWhiteThresholdPerecentChanged(double value)
        {
            try
            {
                ((IObserver<double>)this.waveforms_ErrorWhiteThresholdPerecentChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Flag for whether the waveform line range follows the common video tool settings.
        /// Forwarded unchanged.
        /// </summary>
        public void Waveforms_LineRangeSyncFromVideoToolsCommonSettingsChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.waveforms_LineRangeSyncFromVideoToolsCommonSettingsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Waveform line range mode. It is separate from the toolbar and vectorscope mode fields.
        /// </summary>
        public void Waveforms_LineRangeModeChanged(AXPlayerWrapper.LineRangeMode value)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LineRangeMode>)this.waveforms_LineRangeModeChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Waveform start line. It is not checked against the end line.
        /// </summary>
        public void Waveforms_LineRangeStartChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.waveforms_LineRangeStartChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Waveform end line, published independently of the start.
        /// </summary>
        public void Waveforms_LineRangeEndChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.waveforms_LineRangeEndChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Vectorscope

        /// <summary>
        /// Vectorscope show-errors flag, forwarded unchanged.
        /// </summary>
        public void Vectorscope_ShowErrorsChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.vectorscope_ShowErrorsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Single vectorscope error threshold percentage as a double. It is not range-checked here.
        /// </summary>
        public void Vectorscope_ErrorThresholdPerecentChanged(double value)
        {
            try
            {
                ((IObserver<double>)this.vectorscope_ErrorThresholdPerecentChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Vectorscope sync-from-common-settings flag, forwarded unchanged.
        /// </summary>
        public void Vectorscope_LineRangeSyncFromVideoToolsCommonSettingsChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.vectorscope_LineRangeSyncFromVideoToolsCommonSettingsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Vectorscope line range mode. It is separate from the waveform and toolbar mode fields.
        /// </summary>
        public void Vectorscope_LineRangeModeChanged(AXPlayerWrapper.LineRangeMode value)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LineRangeMode>)this.vectorscope_LineRangeModeChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Vectorscope start line. It is not compared with the end line.
        /// </summary>
        public void Vectorscope_LineRangeStartChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.vectorscope_LineRangeStartChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Vectorscope end line, published on its own field.
        /// </summary>
        public void Vectorscope_LineRangeEndChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.vectorscope_LineRangeEndChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Spectrascope

        /// <summary>
        /// Spectrascope sync-from-common-settings flag, forwarded unchanged.
        /// </summary>
        public void Spectrascope_LineRangeSyncFromVideoToolsCommonSettingsChanged(bool value)
        {
            try
            {
                ((IObserver<bool>)this.spectrascope_LineRangeSyncFromVideoToolsCommonSettingsChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Spectrascope line range mode, forwarded on its own field.
        /// </summary>
        public void Spectrascope_LineRangeModeChanged(AXPlayerWrapper.LineRangeMode value)
        {
            try
            {
                ((IObserver<AXPlayerWrapper.LineRangeMode>)this.spectrascope_LineRangeModeChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Spectrascope start line. This class has no matching end-line publisher for the
        /// spectrascope.
        /// </summary>
        public void Spectrascope_LineRangeStartChanged(int value)
        {
            try
            {
                ((IObserver<int>)this.spectrascope_LineRangeStartChanged).OnNext(value);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
