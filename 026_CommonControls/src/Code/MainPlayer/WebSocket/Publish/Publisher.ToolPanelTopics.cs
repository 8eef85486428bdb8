/*
 * Gives the player's tool panels (spectrascope, audio meter, audio routing, waveforms, timeline,
 * loudness, language detection, notification, playlist, open-file state and preview) one public
 * method per setting or state change. Each method pushes its argument into a matching per-topic
 * stream field of Publisher by calling OnNext, so data flows one way: a caller reports a change
 * and whatever has subscribed to that field receives the same value or reference. Every method
 * wraps its single OnNext call in a catch-all, so no exception from the stream or its observers
 * ever reaches the caller. The methods are independent of each other and need no call order. The
 * monitor properties at the top hold one change-monitor object per tool area, but none of the
 * methods here reads or assigns them.
 */
namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Subjects;
    using IXVELIO.WPF.PropertyValueChangedMonitor;
    using System.Windows;
    using CommonControls.Code.MainPlayer.Data;
    using IXVELIO.Object;
    using System.Windows.Media;
    using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
    using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
    using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
    using CommonControls.Code.MainPlayer.AudioLoudnessManager;
    using CommonControls.Code.MainPlayer.WebSocket.Data;
    using StateCode = CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode;
    using static CommonControls.Code.MainPlayer.IrisCloud.ScalingForStreaming;
    using CommonControls.Code.MainPlayer.WebSocket.Data.Markers;
    using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline;
    using CommonControls.Code.MainPlayer.Playlist;

    public partial class Publisher
    {
        #region Variables
        /// <summary>
        /// General monitor holder; the typed holders that follow each pair by name with one of the
        /// tool-area regions below.
        /// </summary>
        private MonitorDependencyObject monitorDependencyObject { get; set; }
        private VideoToolbar_MonitorDependencyObject videoToolbar_MonitorDependencyObject { get; set; }
        private Waveforms_MonitorDependencyObject waveforms_MonitorDependencyObject { get; set; }
        private Vectorscope_MonitorDependencyObject vectorscope_MonitorDependencyObject { get; set; }

        private Spectrascope_MonitorDependencyObject spectrascope_MonitorDependencyObject { get; set; }

        private AudioMeter_MonitorDependencyObject audioMeter_MonitorDependencyObject { get; set; }
        private AudioRouting_MonitorDependencyObject audioRouting_MonitorDependencyObject { get; set; }

        private AudioWaveforms_MonitorDependencyObject audioWaveforms_MonitorDependencyObject { get; set; }

        private Timeline_MonitorDependencyObject timeline_MonitorDependencyObject { get; set; }

        private AudioLoudness_MonitorDependencyObject audioLoudness_MonitorDependencyObject { get; set; }

        private LiveLoudness_MonitorDependencyObject liveLoudness_MonitorDependencyObject { get; set; }

        private QCReport_MonitorDependencyObject qcReport_MonitorDependencyObject { get; set; }

        /// <summary>
        /// The notification, playlist and open-file-state areas use a generic
        /// PropertyValueChangedMonitor keyed by a property type, not a dedicated
        /// ..._MonitorDependencyObject class like the areas above.
        /// </summary>
        private PropertyValueChangedMonitor<NotificationProperty> notification_MonitorDependencyObject { get; set; }

        private PropertyValueChangedMonitor<PlaylistProperty> playlist_MonitorDependencyObject { get; set; }

        private PropertyValueChangedMonitor<OpenFileStateSettingsProperty> openFileStateSettings_MonitorDependencyObject { get; set; }
        #endregion

        #region Functions
        #region Spectrascope
        /// <summary>
        /// Publishes the spectrascope's new line-range end. The empty catch swallows any exception,
        /// including one thrown by a subscriber while OnNext runs or a NullReferenceException if
        /// the stream field has not been assigned. The caller therefore gets no signal that
        /// delivery failed, and the same holds for every method in this file.
        /// </summary>
        public void Spectrascope_LineRangeEndChanged(int value)
        {
            try
            {
                this.spectrascope_LineRangeEndChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Audio Meter
        /// <summary>
        /// Audio meter max, min and step go out on three separate streams. If a caller changes max
        /// and min together, that is two OnNext calls, and a subscriber briefly sees the new max
        /// with the old min.
        /// </summary>
        public void AudioMeter_RangeMaxChanged(int value)
        {
            try
            {
                this.audioMeter_RangeMaxChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioMeter_RangeMinChanged(int value)
        {
            try
            {
                this.audioMeter_RangeMinChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The step is forwarded without checks, so zero or a negative step reaches subscribers
        /// unchanged.
        /// </summary>
        public void AudioMeter_RangeStepChanged(int value)
        {
            try
            {
                this.audioMeter_RangeStepChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Audio Routing
        /// <summary>
        /// Page size and page number travel separately. When both change, subscribers receive them
        /// in whatever order the caller invokes these two methods, and may see the new size paired
        /// with the old page number in between.
        /// </summary>
        public void AudioRouting_PageSizeChanged(int value)
        {
            try
            {
                this.audioRouting_PageSizeChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioRouting_PageNoChanged(int value)
        {
            try
            {
                this.audioRouting_PageNoChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Audio Waveforms
        public void AudioWaveforms_RangeMaxChanged(int value)
        {
            try
            {
                this.audioWaveforms_RangeMaxChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioWaveforms_RangeMinChanged(int value)
        {
            try
            {
                this.audioWaveforms_RangeMinChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The AudioSource value is passed through as given; nothing here validates or filters it.
        /// </summary>
        public void AudioWaveforms_AudioSourceChanged(AudioSource value)
        {
            try
            {
                this.audioWaveforms_AudioSourceChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each boolean toggle is published even when it equals the value sent last time. The
        /// method keeps no previous value, so calling it twice with true yields two notifications.
        /// </summary>
        public void AudioWaveforms_ShowInLogScaleChanged(bool value)
        {
            try
            {
                this.audioWaveforms_ShowInLogScaleChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioWaveforms_ShowLoudnessOverlayChanged(bool value)
        {
            try
            {
                this.audioWaveforms_ShowLoudnessOverlayChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioWaveforms_ShowLoudnessPanelChanged(bool value)
        {
            try
            {
                this.audioWaveforms_ShowLoudnessPanelChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// System.Windows.Media.Color is a value type, so the stream receives a copy. Later changes
        /// to the caller's variable do not affect what was published.
        /// </summary>
        public void AudioWaveforms_WaveformColor1Changed(Color value)
        {
            try
            {
                this.audioWaveforms_WaveformColor1Changed.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Second waveform colour, on its own stream; changing both colours produces two separate
        /// notifications.
        /// </summary>
        public void AudioWaveforms_WaveformColor2Changed(Color value)
        {
            try
            {
                this.audioWaveforms_WaveformColor2Changed.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioWaveforms_AutoStartLoudnessMeasurementChanged(bool value)
        {
            try
            {
                this.audioWaveforms_AutoStartLoudnessMeasurementChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The same AudioWaveformScrollInfo type carries both axes. Which axis changed is conveyed
        /// only by which of the two methods is called, not by the value itself.
        /// </summary>
        public void AudioWaveforms_VerticalScrollInfoChanged(AudioWaveformScrollInfo value)
        {
            try
            {
                this.audioWaveforms_VerticalScrollInfoChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void AudioWaveforms_HorizontalScrollInfoChanged(AudioWaveformScrollInfo value)
        {
            try
            {
                this.audioWaveforms_HorizontalScrollInfoChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Timeline
        /// <summary>
        /// Timeline flag for logging waveform asset errors to the timeline; its vectorscope
        /// counterpart below uses a separate stream.
        /// </summary>
        public void Timeline_AssetsErrorsLogToTimeline_WaveformsChanged(bool value)
        {
            try
            {
                this.timeline_AssetsErrorsLogToTimeline_WaveformsChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void Timeline_AssetsErrorsLogToTimeline_VectorscopeChanged(bool value)
        {
            try
            {
                this.timeline_AssetsErrorsLogToTimeline_VectorscopeChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The frame number is a long forwarded without range checks, so a negative or very large
        /// value reaches subscribers as is.
        /// </summary>
        public void FirstFrameNumberForDisplayChanged(long value)
        {
            try
            {
                this.firstFrameNumberForDisplayChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Forwards the QC result form object by reference; no copy is made here.
        /// </summary>
        public void QCResultFormChanged(QCResultManager.QCResult_Form value)
        {
            try
            {
                this.qcResultFormChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Audio Loudness
        /// <summary>
        /// The collection reference itself is handed on, not a snapshot. Subscribers get the same
        /// ExObservableCollection the caller holds, so later edits to that collection are visible
        /// through the published reference.
        /// </summary>
        public void LoudnessMeasurementWorksChanged(ExObservableCollection<LoudnessMeasurementWork> value)
        {
            try
            {
                this.loudnessMeasurementWorksChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The works list and the per-work result updates travel on separate streams. This method
        /// does not check whether the list was published first, so a result can arrive for a work a
        /// subscriber has not yet seen in a list.
        /// </summary>
        public void LoudnessMeasurementWorkResultChanged(AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs value)
        {
            try
            {
                this.loudnessMeasurementWorkResultChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Output-side counterpart of the works list above, on its own stream; input and output
        /// lists never share a notification.
        /// </summary>
        public void OutputLoudnessMeasurementWorksChanged(ExObservableCollection<LoudnessMeasurementWork> value)
        {
            try
            {
                this.outputLoudnessMeasurementWorksChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void OutputLoudnessMeasurementWorkResultChanged(AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs value)
        {
            try
            {
                this.outputLoudnessMeasurementWorkResultChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Per-asset-audio-track works list, published by reference like the input and output
        /// lists.
        /// </summary>
        public void AssetAudioTrackLoudnessMeasurementWorksChanged(ExObservableCollection<LoudnessMeasurementWork> value)
        {
            try
            {
                this.assetAudioTrackLoudnessMeasurementWorksChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Result update for the asset-audio-track works; paired with the list above in the same
        /// way as the input-side methods.
        /// </summary>
        public void AssetAudioTrackLoudnessMeasurementWorkResultChanged(AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs value)
        {
            try
            {
                this.assetAudioTrackLoudnessMeasurementWorkResultChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The decimal place count is not range-checked, so a value such as -1 is published
        /// unchanged.
        /// </summary>
        public void LoudnessDisplayValueDecimalPlaceCountChanged(int value)
        {
            try
            {
                this.loudnessDisplayValueDecimalPlaceCountChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Custom measurement configs are published by reference, like the works collections.
        /// </summary>
        public void CustomLoudnessMeasurementConfigsChanged(ExObservableCollection<LoudnessMeasurementConfig> value)
        {
            try
            {
                this.customLoudnessMeasurementConfigsChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Language Detection
        /// <summary>
        /// The state code is nullable, and null is forwarded as a distinct value. Subscribers must
        /// handle null separately from any StateCode member.
        /// </summary>
        public void LanguageDetectionAPIInstalledStateChanged(StateCode? value)
        {
            try
            {
                this.languageDetectionAPIInstalledStateChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Forwards the language detection state object as given.
        /// </summary>
        public void LanguageDetectionStateChanged(LanguageDetectionState value)
        {
            try
            {
                this.languageDetectionStateChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Event args for a detected-language change are forwarded as received; no fields are read
        /// here.
        /// </summary>
        public void LanguageDetectionValueChanged(LanguageDetectionInAssetMetadataChangedEventArgs value)
        {
            try
            {
                this.languageDetectionValueChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void EnableLanguageDetectChanged(bool value)
        {
            try
            {
                this.enableLanguageDetectChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Text language detection has its own nullable installed-state stream, separate from the
        /// one above; null is forwarded here too.
        /// </summary>
        public void TextLanguageDetectionAPIInstalledStateChanged(StateCode? value)
        {
            try
            {
                this.textLanguageDetectionAPIInstalledStateChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The List is published by reference, not copied. Entries the caller adds or removes
        /// afterwards show up in what subscribers already hold.
        /// </summary>
        public void ExternalSubtitlesLanguageDetectionStatesChanged(List<ExternalSubtitlesLanguageDetectionState> value)
        {
            try
            {
                this.externalSubtitlesLanguageDetectionStatesChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void ExternalSubtitlesLanguageDetectionValueChanged(ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs value)
        {
            try
            {
                this.externalSubtitlesLanguageDetectionValueChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void EnableTextLanguageDetectChanged(bool value)
        {
            try
            {
                this.enableTextLanguageDetectChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Published on every call, including repeated false values; the method does not compute
        /// completion itself.
        /// </summary>
        public void IsExternalSubtitlesLanguageDetectionAllCompletedChanged(bool value)
        {
            try
            {
                this.isExternalSubtitlesLanguageDetectionAllCompletedChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Enables audio-track loudness measurement; a plain boolean forward like the other
        /// toggles.
        /// </summary>
        public void EnableAudioTrackLoudnessMeasurementChanged(bool value)
        {
            try
            {
                this.enableAudioTrackLoudnessMeasurementChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The track ID is a nullable ulong, and null is forwarded unchanged. Input and output each
        /// have their own stream, so selecting both yields two notifications.
        /// </summary>
        public void LiveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged(ulong? value)
        {
            try
            {
                this.liveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Output-side twin of the method above; the same null rule applies.
        /// </summary>
        public void LiveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged(ulong? value)
        {
            try
            {
                this.liveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Notification

        /// <summary>
        /// Publishes the notification availability flag.
        /// </summary>
        public void Notification_IsAvailableChanged(bool value)
        {
            try
            {
                this.notification_IsAvailableChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Playlist
        /// <summary>
        /// The playlist object is forwarded by reference. A null argument is passed on as null,
        /// since nothing here checks for it.
        /// </summary>
        public void Playlist_CurrentPlaylistChanged(Playlist value)
        {
            try
            {
                this.playlist_CurrentPlaylistChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Open File State
        /// <summary>
        /// Open-file-state topic for whether waveform data is loading. Repeated true or false
        /// values are all published.
        /// </summary>
        public void AudioWaveformLoadingDataChanged(bool value)
        {
            try
            {
                this.audioWaveformLoadingDataChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Nullable streaming resolution; null is published as its own value, so subscribers
        /// receive it rather than having it skipped.
        /// </summary>
        public void IAStreamingResolutionChanged(StreamingResolution? value)
        {
            try
            {
                this.iaStreamingResolutionChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The marker type is qualified from the Data.Markers namespace. The list is handed on by
        /// reference without copying.
        /// </summary>
        public void MarkersChanged(List<Data.Markers.Marker> value)
        {
            try
            {
                this.markersChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Named for an event rather than a change: each call forwards the LoadFileResultWithStats
        /// object it is given, and calling it again with the same object publishes it again.
        /// </summary>
        public void AfterFileLoaded(LoadFileResultWithStats value)
        {
            try
            {
                this.afterFileLoaded.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Embedded-audio toggle; the subtitle-related toggles that follow are each on their own
        /// stream.
        /// </summary>
        public void EnableEmbeddedAudioChanged(bool value)
        {
            try
            {
                this.enableEmbeddedAudioChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void EnableSubtitlePreProcessingChanged(bool value)
        {
            try
            {
                this.enableSubtitlePreProcessingChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Kept apart from the general subtitle pre-processing flag, so the two can be published
        /// independently.
        /// </summary>
        public void EnableSubtitlePreProcessingForVideoSourceFileChanged(bool value)
        {
            try
            {
                this.enableSubtitlePreProcessingForVideoSourceFileChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        public void EnableSubtitlesDeepScanChanged(bool value)
        {
            try
            {
                this.enableSubtitlesDeepScanChanged.OnNext(value);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same catch-all as the rest: a failure during publishing is discarded and the caller
        /// continues normally.
        /// </summary>
        public void EnableAutoLoadExternalSubtitleFilesChanged(bool value)
        {
            try
            {
                this.enableAutoLoadExternalSubtitleFilesChanged.OnNext(value);
            }
            catch(Exception ex)
            {

            }
        }
        #endregion

        #region Preview Functions
        /// <summary>
        /// Only method in the preview region; it forwards the DisplaySize value unchanged.
        /// </summary>
        public void DisplaySizeChanged(DisplaySize value)
        {
            try
            {
                this.displaySizeChanged.OnNext(value);
            }
            catch(Exception ex)
            {
            }
        }
        #endregion
        #endregion
    }
}
