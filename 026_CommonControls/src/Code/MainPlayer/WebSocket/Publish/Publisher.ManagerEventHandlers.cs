/*
 * Relays change events from the player controller, playlist manager, settings monitors, loudness
 * manager, audio mixer, asset error manager, annotation sync, shortcut-key settings and feature
 * manager to the Publisher's own change methods, one per kind of data. Most handlers match a
 * property name, call one publish method and return, so each event publishes at most one message.
 * Many of them pass on the current state of the source object or the AppSettings singleton instead
 * of a value from the event args. Several republish whole collections, such as the current
 * playlist or the full list of mixing tracks, even when only one item changed. The audio mixer
 * handlers move onto a new MixingTracks list whenever the mixer reports that the list was
 * replaced.
 */
using IXVELIO;
using IXVELIO.Object;
using IXVELIO.WPF.PropertyValueChangedMonitor;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetsErrors;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        #region main event handler
        /// <summary>
        /// Only the load result with its statistics is passed on; the sender and any other fields
        /// of the args are ignored.
        /// </summary>
        private void AxPlayerController_AfterLoadFileEvent(object sender, AXPlayerController.AfterLoadFileEventArgs e)
        {
            AfterFileLoaded(e.LoadFileResultWithStats);
        }

        private void Plm_PlaylistItemIsPlayingChanged(object sender, PlaylistManager.PlaylistItemIsPlayingChangedEventArgs e)
        {
            // Without a playlist manager there is no current playlist to publish, so the event is
            // dropped.
            if (plm == null) return;

            // A change to one item's playing state republishes the whole current playlist through
            // the same method used when CurrentPlaylist itself is replaced, so clients receive a
            // full playlist and not a diff.
            Playlist_CurrentPlaylistChanged(plm.currentPlaylist);
        }

        private void Plm_PlaylistItemChanged(object sender, PlaylistManager.PlaylistItemChangedEventArgs e)
        {
            // The same guard as the playing-state handler; an item change also republishes the
            // whole current playlist.
            if (plm == null) return;

            Playlist_CurrentPlaylistChanged(plm.currentPlaylist);
        }

        private void Playlist_MonitorDependencyObject_PropertyValueChanged(object sender, PropertyValueChangedMonitor<PlaylistProperty>.PropertyValueChangedEventArgs e)
        {
            // Only CurrentPlaylist is handled and other playlist properties are ignored; NewValue
            // is cast to Playlist, so a null value is passed on as null and a value of another
            // type would throw.
            if (e.PropertyName == PlaylistProperty.CurrentPlaylist)
            {
                Playlist_CurrentPlaylistChanged((Playlist.Playlist)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }
        }

        #region OpenFileStateSettings

        private void OpenFileStateSettings_MonitorDependencyObject_PropertyValueChanged(object sender, PropertyValueChangedMonitor<OpenFileStateSettingsProperty>.PropertyValueChangedEventArgs e)
        {
            // Each branch casts NewValue to bool, so a null or non-bool value for one of these
            // settings would throw InvalidCastException; settings that are not listed here are
            // ignored.
            if (e.PropertyName == OpenFileStateSettingsProperty.EnableEmbeddedAudio)
            {
                EnableEmbeddedAudioChanged((bool)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }

            if (e.PropertyName == OpenFileStateSettingsProperty.EnableSubtitlePreProcessing)
            {
                EnableSubtitlePreProcessingChanged((bool)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }

            if (e.PropertyName == OpenFileStateSettingsProperty.EnableSubtitlePreProcessingForVideoSourceFile)
            {
                EnableSubtitlePreProcessingForVideoSourceFileChanged((bool)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }

            if (e.PropertyName == OpenFileStateSettingsProperty.EnableSubtitlesDeepScan)
            {
                EnableSubtitlesDeepScanChanged((bool)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }

            if (e.PropertyName == OpenFileStateSettingsProperty.EnableAutoLoadExternalSubtitleFiles)
            {
                EnableAutoLoadExternalSubtitleFilesChanged((bool)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }
        }
        #endregion

        #region Audio WaveForms 
        private void AudioWaveforms_ChangedVerticalScrollInfo(object sender, AXPlayerWrapper.AudioWaveformScrollInfoEventArgs e)
        {
            // The args are checked for null, but their audioWaveformScrollInfo is passed on
            // without a check.
            if (e == null)
            {
                return;
            }

            AudioWaveforms_VerticalScrollInfoChanged(e.audioWaveformScrollInfo);
        }

        private void AudioWaveforms_ChangedHorizontalScrollInfo(object sender, AXPlayerWrapper.AudioWaveformScrollInfoEventArgs e)
        {
            // Mirrors the vertical handler and publishes the horizontal scroll state of the
            // waveforms.
            if (e == null)
            {
                return;
            }

            AudioWaveforms_HorizontalScrollInfoChanged(e.audioWaveformScrollInfo);
        }
        #endregion
        #region Notification
        private void Notification_MonitorDependencyObject_PropertyValueChanged(object sender, PropertyValueChangedMonitor<NotificationProperty>.PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName == NotificationProperty.IsAvailable)
            {
                // NewValue is unboxed as a bool before publishing, so the property must hold a
                // bool.
                Notification_IsAvailableChanged((bool)e.DependencyPropertyChangedEventArgs.NewValue);
                return;
            }
        }
        #endregion
        #region Live Loudness Values
        private void LiveLoudness_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The names are compared as literal strings, so renaming the matching properties on
            // alm would stop these updates without any error; the ID is read from alm at the time
            // of the event, not from the args.
            if (e.PropertyName == "currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput")
            {
                LiveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged(alm.currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput);
                return;
            }

            if (e.PropertyName == "currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput")
            {
                // The output-side track ID is handled in the same way as the input-side ID above.
                LiveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged(alm.currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput);
                return;
            }
        }
        #endregion
        #region Asset Metadata
        private void AxPlayerController_LanguageDetectionInAssetMetadataChanged(object sender, AXPlayerWrapper.LanguageDetectionInAssetMetadataChangedEventArgs e)
        {
            // The whole args object is passed on, so the publish method decides which detected
            // languages to send.
            LanguageDetectionValueChanged(e);
        }

        private void AxPlayerController_ExternalSubtitlesLanguageDetectionInAssetMetadataChanged(object sender, AXPlayerWrapper.ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs e)
        {
            // External subtitle detections use their own args type and their own publish method,
            // separate from the asset's embedded language detection.
            ExternalSubtitlesLanguageDetectionValueChanged(e);
        }

        #endregion
        #region Qc Report
        private void QcReport_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "allDataIsReady")
            {
                // The flag is read through wampHostManager, annotationProjectManager and
                // qcReportManager, so a null anywhere in that chain throws here.
                ProjectQCReportAllDataIsReadyChanged(wampHostManager.annotationProjectManager.qcReportManager.AllDataIsReady);
                return;
            }
        }
        #endregion
        #region Audio Routing

        private void AudioRouting_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "pageSize")
            {
                // The page size and page number are read from the current AppSettings data and not
                // from the sender, so the published value is whatever the settings hold when the
                // event is handled.
                var appsettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioRouting_PageSizeChanged(appsettings.audioRouting.pageSize);
                return;
            }

            if (e.PropertyName == "pageNo")
            {
                var appsettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioRouting_PageNoChanged(appsettings.audioRouting.pageNo);
                return;
            }
        }
        #endregion
        #region Audio Loudness - LoudnessMeasurementWorkResult

        private void Alm_LoudnessMeasurementWorkResultUpdated(object sender, AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs e)
        {
            // Input-side measurement results are passed on with their args unchanged.
            LoudnessMeasurementWorkResultChanged(e);
        }

        #endregion

        #region OutputLoudnessMeasurementWorkResult
        private void Alm_OutputLoudnessMeasurementWorkResultUpdated(object sender, AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs e)
        {
            // Output-side results share the args type with the input and asset-track results but
            // go to their own publish method.
            OutputLoudnessMeasurementWorkResultChanged(e);
        }
        #endregion

        #region AssetAudioTrackLoudnessMeasurementWorkResult
        private void Alm_AssetAudioTrackLoudnessMeasurementWorkResultUpdated(object sender, AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs e)
        {
            // Results for the asset's own audio tracks are published separately from the input and
            // output measurements.
            AssetAudioTrackLoudnessMeasurementWorkResultChanged(e);
        }
        #endregion
        #region Audio Loudness - Loudness Monitor --> Input(Temp) 's 01. LoudnessMeasurementWorks

        private void AudioLoudness_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // One handler covers the three lists of measurement works on alm and two loudness
            // monitor settings; the first name that matches publishes and returns.
            if (e.PropertyName == "loudnessMeasurementWorks")
            {
                LoudnessMeasurementWorksChanged(alm.loudnessMeasurementWorks);
                return;
            }
            if (e.PropertyName == "outputLoudnessMeasurementWorks")
            {
                //output works changes
                OutputLoudnessMeasurementWorksChanged(alm.outputLoudnessMeasurementWorks);
                return;
            }
            if (e.PropertyName == "assetAudioTrackLoudnessMeasurementWorks")
            {
                AssetAudioTrackLoudnessMeasurementWorksChanged(alm.assetAudioTrackLoudnessMeasurementWorks);
                return;
            }
            if (e.PropertyName == "displayValueDecimalPlaceCount")
            {
                // The decimal place count is taken from the loudness monitor section of
                // AppSettings, not from alm.
                var appsettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                LoudnessDisplayValueDecimalPlaceCountChanged(appsettings.loudnessMonitor.displayValueDecimalPlaceCount);
                return;
            }

            if (e.PropertyName == "customLoudnessMeasurementConfigs")
            {
                // The custom measurement configs also come from AppSettings and are published as a
                // whole.
                var appsettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                CustomLoudnessMeasurementConfigsChanged(appsettings.loudnessMonitor.CustomLoudnessMeasurementConfigs);
                return;
            }

        }

        #endregion

        #region error manager data
        private void AssetsErrorsManager_VideoError_Waveforms_ErrorsChanged(object sender, AssetsErrorsManager.VideoError_Waveforms_ErrorsChanged_EventArgs e)
        {
            // Waveform errors and vectorscope errors have separate args types and separate publish
            // methods.
            AssetsErrors_VideoErrors_Waveforms_ErrorsChanged(e);
        }

        private void AssetsErrorsManager_VideoError_Vectorscope_ErrorsChanged(object sender, AssetsErrorsManager.VideoError_Vectorscope_ErrorsChanged_EventArgs e)
        {
            AssetsErrors_VideoErrors_Vectorscope_ErrorsChanged(e);
        }
        #endregion

        #region Annotations

        private void Annotations_ChangedCurrentWorkspaceEvent1(object sender, CommonControls.Code.MainPlayer.Data.Annotations.ChangedCurrentWorkspaceArgsArgs e)
        {
            // Does the same as Annotations_ChangedCurrentWorkspaceEvent below: both publish only
            // the workspace ID through CurrentWorkspaceChanged.
            CurrentWorkspaceChanged(e.workspaceID);
        }

        private void Annotations_SyncedIATreeEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.SyncedIAWorkspacesEventArgs e)
        {
            // Only the workspace changes carried by the sync event are passed on.
            IATreeChanged(e.workspaceChanges);
        }

        private void Annotations_SyncedIAProjectsEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.SyncedIAProjectsEventArgs e)
        {
            ProjectsListChanged(e.syncedProjects);
        }

        private void Annotations_SyncedIAWorkspaceSettingsEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.SyncedIAWorkspaceSettingsEventArgs e)
        {
            WorkspaceSettingsChanged(e.syncedSettings);
        }

        private void Annotations_DeletedWorkspaceEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.DeletedWorkspaceArgsArgs e)
        {
            // Only the ID of the deleted workspace is published.
            WorkspaceDeleted(e.workspaceID);
        }

        private void Annotations_ChangedCurrentWorkspaceEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.ChangedCurrentWorkspaceArgsArgs e)
        {
            CurrentWorkspaceChanged(e.workspaceID);
        }

        private void Annotations_CreatedWorkspaceEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.CreatedWorkspaceArgsArgs e)
        {
            // The two IDs are packed into one WorkspaceAndProjectIDs so that a single message
            // carries both the new workspace and its project.
            WorkspaceCreated(new WorkspaceAndProjectIDs()
            {
                workspaceID = e.workspaceID,
                projectID = e.projectID,
            });
        }

        private void Annotations_DeleteAnnotationsMessageEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.DeleteAnnotationMessagesArgs e)
        {
            AnnotationsMessagesDeleted(e.messageIds);
        }

        private void General_ReceivedAnnotationMessageEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs e)
        {
            // General, annotation and data-detection messages arrive with the same args type but
            // are routed to three different publish methods, so each handler must stay wired to
            // its matching event.
            GeneralMessagesReceived(e.messages);
        }

        private void Annotations_ReceivedAnnotationMessageEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs e)
        {
            AnnotationsMessagesReceived(e.messages);
        }

        private void Annotations_ReceivedDataDetectionMessageEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs e)
        {
            DataDetectionsMessagesReceived(e.messages);
        }


        private void Annotations_SyncedAnnotationEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.SyncedAnnotationEventArgs e)
        {
            // The synced annotation list is passed on whole, as is the data-detection list below.
            AnnotationsListChanged(e.syncedAnnotations);
        }

        private void Annotations_SyncedDataDetectionsListEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.SyncedDataDetectionsListEventArgs e)
        {
            DataDetectionsListChanged(e.syncedDataDetectionsList);
        }
        private void Annotations_ChangedProjectUsersEvent(object sender, CommonControls.Code.MainPlayer.Data.Annotations.ChangedProjectUsersArgs e)
        {
            // The changed user list of the project is passed on as it is.
            ProjectUsersChanged(e.projectUsers);
        }

        #endregion
        private void AxPlayerController_OpenAssetLoadingMessageChanged(object sender, AXPlayerController.OpenAssetLoadingMessageChangedEventArgs e)
        {
            // The args are not used; OpenAssetLoadingStatusChanged is called with no arguments.
            OpenAssetLoadingStatusChanged();
        }

        private void AxPlayerController_PackageReaderIMFPhotonValidationFinish(object sender, AXPlayerController.PackageReaderIMFPhotonValidationFinishEventArgs e)
        {
            // Only the photon validation process from the args is passed on.
            PackageReaderIMFPhotonValidationFinish(e.photonValidateProcess);
        }

        private void AxPlayerController_PackageReaderAssetFileInformationChanged(object sender, AXPlayerController.PackageReaderAssetFileInformationChangedEventArgs e)
        {
            // Only changes to ValidatingHashValue are published; changes to any other
            // file-information property are dropped.
            if (e.propertyName == "ValidatingHashValue")
            {
                PackageReaderAssetFileInformationChanged(e.fileInformation);
                return;
            }
        }

        #region ShortcutKeyMappings
        private void ShortcutKeyMappingSettingsManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var manager = ShortcutKeyMappingSettingsManager.Instance;
            if (e.PropertyName == "currData")
            {
                // A ShortcutKeyMappingsData is created from the manager's currData and published
                // only when currData itself is replaced; other property changes are ignored.
                ShortcutKeyMappingsDataChanged(ShortcutKeyMappingsData.Create(manager.currData));
                return;
            }
        }
        #endregion
        #region AppSettings
        private void AxPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            // When settings are applied, all three playback settings are republished together,
            // whichever of them changed.
            var appsettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            AppSettingsPlaybackControlTimecodeStartChanged(appsettings.playback.controlTimeCodeStart);
            AppSettingsPlaybackResumePlaybackAfterScrubbingChanged(appsettings.playback.resumePlaybackAfterScrubbing);
            AppSettingsPlaybackResumePlaybackAfterSelectingAnnotationChanged(appsettings.playback.resumePlaybackAfterSelectingAnnotation);
        }
        #endregion
        #region Audio Mixer

        private void AttachPropertyChangedToMixingTracks()
        {
            // A null list returns before any subscription is made.
            var list = amm.MixingTracks;
            if (list == null) return;

            // Each handler is removed before it is added, so repeated calls on the same list leave
            // exactly one subscription of each handler and do not publish duplicates.
            list.ItemPropertyChanged -= MixingTracks_ItemPropertyChanged;
            list.ItemPropertyChanged += MixingTracks_ItemPropertyChanged;
            list.CollectionChanged -= MixingTracks_CollectionChanged;
            list.CollectionChanged += MixingTracks_CollectionChanged;
        }

        private void Amm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A MixingTracks change means the list itself was replaced, so the handlers are
            // attached to the new list; this branch publishes nothing itself.
            if (e.PropertyName == "MixingTracks")
            {
                AttachPropertyChangedToMixingTracks();
                return;
            }
            if (e.PropertyName == "MixingTrackPropertyChanged")
            {
                // A reported change to a track property republishes the whole MixingTracks list.
                AudioMixerMixingTracksChanged(amm.MixingTracks);
                return;
            }
        }

        private void MixingTracks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or reset in the list republishes the full list, so clients
            // always get a complete snapshot.
            AudioMixerMixingTracksChanged(amm.MixingTracks);
        }

        private void MixingTracks_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A property change on any single track also republishes the full list.
            AudioMixerMixingTracksChanged(amm.MixingTracks);
        }

        #endregion

        private void FeaturesMgr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A featureFlags change republishes the screen overlay state using the player
            // controller and the screenOverlay command.
            if (e.PropertyName == "featureFlags")
            {
                ScreenOverlayStateChanged(axPlayerController, commands.screenOverlay);
                return;
            }
        }
        #endregion
    }
}
