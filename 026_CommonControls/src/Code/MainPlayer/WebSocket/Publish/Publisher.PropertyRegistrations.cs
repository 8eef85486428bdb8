/*
 * Declares the change-tracked properties of the nested MonitorDependencyObject and three private
 * enums whose members are tagged with publishing attributes. Each registration binds a camelCase
 * name, a value type and the owner type to a static callback named in its
 * FrameworkPropertyMetadata. WPF calls that callback with the old and new values whenever the
 * effective value of the property changes on an instance. No default value is given anywhere, so
 * every property starts at the default of its type: null, false, 0 or the zero enum value. The
 * enums are visible only inside Publisher, including its other partial parts and nested types.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.Object;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        public partial class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {

            /// <summary>
            /// Registration runs once in the static initializer, in field order. Registering a
            /// second property with the same name on this owner type throws ArgumentException and
            /// makes type initialization fail, so any new registration needs a name not already
            /// used here. Until a value is set, the zero value of HighlightType is the effective
            /// value, and assigning the value already held does not reach
            /// OnPositionHighlightTypeChanged.
            /// </summary>
            public static readonly DependencyProperty positionHighlightTypeProperty = DependencyProperty.Register("positionHighlightType", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerController.PositionInfo.HighlightType), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnPositionHighlightTypeChanged)));

            /// <summary>
            /// Registered under the name liveCaptionsData, not the field name; lookups by name,
            /// such as XAML binding paths, use the registered string. A Dictionary is compared with
            /// Equals, which for it means by reference. Adding, removing or replacing entries in
            /// the stored dictionary raises nothing; only assigning a different dictionary
            /// instance, or null, reaches OnLiveCaptionsChanged.
            /// </summary>
            public static readonly DependencyProperty liveCaptionsChangedProperty = DependencyProperty.Register("liveCaptionsData", typeof(Dictionary<CommonControls.Code.MainPlayer.Data.Subtitles.E_CCTYPES, ReceivedSubtitleEventData>), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnLiveCaptionsChanged)));

            /// <summary>
            /// Int32 properties reject other numeric boxes: SetValue with a long or short throws
            /// ArgumentException because the value is checked against typeof(Int32). The first
            /// value that differs from the starting 0 raises OnSubtitleNumberChanged, so assigning
            /// 0 to a fresh instance produces no callback.
            /// </summary>
            public static readonly DependencyProperty subtitleNumberProperty = DependencyProperty.Register("subtitleNumber", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnSubtitleNumberChanged)));

            public static readonly DependencyProperty liveSubtitleTrackTypeProperty = DependencyProperty.Register("liveSubtitleTrackType", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnLiveSubtitleTrackTypeChanged)));

            /// <summary>
            /// Follows the same int rules as subtitleNumber and liveSubtitleTrackType. Each of
            /// these integer settings has its own callback, so changing one never runs another's
            /// handler through this registration.
            /// </summary>
            public static readonly DependencyProperty liveSubtitlesFormatProperty = DependencyProperty.Register("liveSubtitlesFormat", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnLiveSubtitlesFormatChanged)));

            /// <summary>
            /// Boolean flags start as false. A false-to-true change calls
            /// onWaveformShowGraticuleChanged, and setting true twice in a row calls it once, since
            /// WPF skips the callback when the new value equals the old.
            /// </summary>
            public static readonly DependencyProperty showGraticuleProperty = DependencyProperty.Register("showGraticule", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(onWaveformShowGraticuleChanged)));

            public static readonly DependencyProperty waveEotfModeGraphCombinedProperty = DependencyProperty.Register("waveEotfModeGraphCombined", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(onEotfModeGraphCombinedChanged)));

            public static readonly DependencyProperty waveformEotfModeGraphTypeIsEnabledProperty = DependencyProperty.Register("waveformEotfModeGraphTypeIsEnabled", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(onWaveformEotfModeGraphTypeIsEnabledChanged)));

            /// <summary>
            /// The zero value of WaveformEOTFModeGraphType is the effective value until one is set.
            /// This property and waveformEotfModeGraphTypeIsEnabled are separate entries, so
            /// toggling the enabled flag leaves the stored graph type unchanged as far as these
            /// registrations go.
            /// </summary>
            public static readonly DependencyProperty waveformEotfModeGraphTypeProperty = DependencyProperty.Register("waveformEotfModeGraphType", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.WaveformEOTFModeGraphType), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(onwaveformEotfModeGraphTypeChanged)));

            /// <summary>
            /// audioPhaseMeterAudioSource, audioMeterAudioSource and
            /// audioLoudnessMonitorAudioSource share the AudioSource type but are independent
            /// properties with distinct callbacks. Each meter's source is therefore set and
            /// reported on its own.
            /// </summary>
            public static readonly DependencyProperty audioPhaseMeterAudioSourceProperty = DependencyProperty.Register("audioPhaseMeterAudioSource", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerController.AudioSource), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(onaudioPhaseMeterAudioSourceChanged)));

            public static readonly DependencyProperty audioMeterNumberVisibleChannelsProperty = DependencyProperty.Register("audioMeterNumberVisibleChannels", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterNumberVisibleChannelsChanged)));

            /// <summary>
            /// A worked case on a new instance, where the start number and the visible count are
            /// both 0: setting the count to 8 calls OnAudioMeterNumberVisibleChannelsChanged with
            /// OldValue 0 and NewValue 8, while this start number's callback stays silent. Nothing
            /// here relates the two values.
            /// </summary>
            public static readonly DependencyProperty audioMeterVisibleChannelStartNumberProperty = DependencyProperty.Register("audioMeterVisibleChannelStartNumber", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterVisibleChannelStartNumberChanged)));

            public static readonly DependencyProperty audioMeterAudioSourceProperty = DependencyProperty.Register("audioMeterAudioSource", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerController.AudioSource), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterAudioSourceChanged)));

            /// <summary>
            /// Registered as useAudioSourceFromInput while its callback is
            /// OnAudioSourceFromInputChanged. The callback name need not match the key; the
            /// registered string is what identifies the property.
            /// </summary>
            public static readonly DependencyProperty useAudioSourceFromInputProperty = DependencyProperty.Register("useAudioSourceFromInput", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioSourceFromInputChanged)));

            public static readonly DependencyProperty audioMeterMaxAudioChannelsProperty = DependencyProperty.Register("audioMeterMaxAudioChannels", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterMaxAudioChannelsChanged)));

            /// <summary>
            /// The red and yellow thresholds are stored as two unrelated ints. No validation or
            /// coercion callback is registered, so nothing orders the two or limits their range;
            /// any int, negative included, is stored and passed to the callback.
            /// </summary>
            public static readonly DependencyProperty audioMeterThresholdRedProperty = DependencyProperty.Register("audioMeterThresholdRed", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterThresholdRedChanged)));

            public static readonly DependencyProperty audioMeterThresholdYellowProperty = DependencyProperty.Register("audioMeterThresholdYellow", typeof(Int32), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterThresholdYellowChanged)));

            public static readonly DependencyProperty audioMeterCalculationModeProperty = DependencyProperty.Register("audioMeterCalculationMode", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioMeterDBValueMode), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterCalculationModeChanged)));

            public static readonly DependencyProperty audioMeterShowPeakProperty = DependencyProperty.Register("audioMeterShowPeak", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterShowPeakChanged)));

            /// <summary>
            /// The appSettings-prefixed registrations here hold individual booleans, and each
            /// raises only its own callback, and only on a real change of its flag.
            /// </summary>
            public static readonly DependencyProperty appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesProperty = DependencyProperty.Register("appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAppSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged)));

            public static readonly DependencyProperty appSettingsGeneralEnableAudioTracksMultiSelectionProperty = DependencyProperty.Register("appSettingsGeneralEnableAudioTracksMultiSelection", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAppSettingsGeneralEnableAudioTracksMultiSelectionChanged)));

            public static readonly DependencyProperty appSettingsGeneralCloseDialogAfterSearchTimecodeProperty = DependencyProperty.Register("appSettingsGeneralCloseDialogAfterSearchTimecode", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAppSettingsGeneralCloseDialogAfterSearchTimecodeChanged)));

            public static readonly DependencyProperty audioMeterManualPeakProperty = DependencyProperty.Register("audioMeterManualPeak", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterManualPeakChanged)));

            /// <summary>
            /// Orientation from System.Windows.Controls has Horizontal as its zero value, so a new
            /// instance reports Horizontal until a value is set. Setting Horizontal first therefore
            /// raises no callback.
            /// </summary>
            public static readonly DependencyProperty audioMeterOrientationProperty = DependencyProperty.Register("audioMeterOrientation", typeof(System.Windows.Controls.Orientation), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterOrientationChanged)));

            /// <summary>
            /// For ObservableCollection values, the dependency property system only sees which
            /// instance is assigned. Add, Remove or item edits on the stored collection do not call
            /// OnAudioMeterPhaseMeterProfilesChanged. Replacing the collection with a new instance
            /// does, and OldValue then holds the previous one.
            /// </summary>
            public static readonly DependencyProperty audioPhaseMeterProfilesProperty = DependencyProperty.Register("audioPhaseMeterProfiles", typeof(ObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.AudioPhaseMeter.PhaseProfile>), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMeterPhaseMeterProfilesChanged)));

            /// <summary>
            /// The same instance rule holds for the audio and timecode track lists. Their callbacks
            /// see a new list only when a different collection object is assigned.
            /// </summary>
            public static readonly DependencyProperty audioTracksInfoProperty = DependencyProperty.Register("audioTracksInfo", typeof(ObservableCollection<CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioTracksInfo.TrackInfo>), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioTracksInfoChanged)));

            public static readonly DependencyProperty timecodeTracksInfoProperty = DependencyProperty.Register("timecodeTracksInfo", typeof(ObservableCollection<CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.TimecodeTracksInfo.TrackInfo>), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnTimecodeTracksInfoChanged)));

            /// <summary>
            /// Typed as object, so any value is accepted, null included. Because old and new are
            /// compared with Equals, assigning the same reference again is not a change. For
            /// OnAssetMetadataValidationDatasChanged to run, the assigned value must differ from
            /// the current one.
            /// </summary>
            public static readonly DependencyProperty assetMetadataValidationDatasChangedProperty = DependencyProperty.Register("assetMetadataValidationDatasChanged", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAssetMetadataValidationDatasChanged)));

            public static readonly DependencyProperty audioMixerListenMixingOnlyProperty = DependencyProperty.Register("audioMixerListenMixingOnly", typeof(Boolean), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAudioMixerListenMixingOnlyChanged)));

            public static readonly DependencyProperty loudnessMonitorSettingsProperty = DependencyProperty.Register("loudnessMonitorSettings", 
                typeof(LoudnessMonitor), 
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLoudnessMonitorSettingsChanged)));

            /// <summary>
            /// liveLoudnessData is registered apart from loudnessMonitorSettings and
            /// loudnessProfile, so live readings and the monitor's configuration arrive through
            /// different callbacks.
            /// </summary>
            public static readonly DependencyProperty liveLoudnessDataProperty = DependencyProperty.Register("liveLoudnessData",
                typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessData),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLiveLoudnessDataChanged)));

            /// <summary>
            /// audioWaveformMeasurementPercent is an int with no coercion or validation callback.
            /// Values outside 0 to 100 are stored and forwarded unchanged.
            /// </summary>
            public static readonly DependencyProperty audioWaveformMeasurementPercentProperty = DependencyProperty.Register("audioWaveformMeasurementPercent",
                typeof(int), 
                typeof(Publisher.MonitorDependencyObject), 
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAudioWaveformMeasurementPercentChanged)));

            public static readonly DependencyProperty audioPhaseMeterShowDBScaleProperty = DependencyProperty.Register("audioPhaseMeterShowDBScale",
                typeof(bool),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAudioPhaseMeterShowDBScaleChanged)));

            public static readonly DependencyProperty loudnessProfileProperty = DependencyProperty.Register("loudnessProfile",
                typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLoudnessProfileChanged)));

            /// <summary>
            /// The series configuration uses ExObservableCollection. As with the other collections,
            /// the callback follows replacement of the instance held in the property.
            /// </summary>
            public static readonly DependencyProperty loudnessSeriesConfigProperty = DependencyProperty.Register("loudnessSeriesConfig", 
                typeof(ExObservableCollection<LoudnessMonitor.SeriesConfig>), 
                typeof(Publisher.MonitorDependencyObject), 
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLoudnessSeriesConfigChanged)));

            public static readonly DependencyProperty audioLoudnessMonitorAudioSourceProperty = DependencyProperty.Register("audioLoudnessMonitorAudioSource", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerController.AudioSource), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(onaudioLoudnessMonitorAudioSourceChanged)));

            /// <summary>
            /// The mixing track list likewise reaches OnAudioMixerMixingTracksChanged only when a
            /// different ObservableCollection instance, or null, is assigned.
            /// </summary>
            public static readonly DependencyProperty audioMixerMixingTracksProperty = DependencyProperty.Register("audioMixerMixingTracks", 
                typeof(ObservableCollection<MixingTrack>), 
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAudioMixerMixingTracksChanged)));

            public static readonly DependencyProperty hdrApplyModeProperty = DependencyProperty.Register("hdrApplyMode",
                typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.HDRMode),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHDRApplyModeChanged)));

            public static readonly DependencyProperty dolbyVisionSelectedTargetDisplayProperty = DependencyProperty.Register("dolbyVisionSelectedTargetDisplay",
                typeof(DolbyVisionEachData.TargetDisplay),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnDolbyVisionSelectedTargetDisplayChanged)));

            public static readonly DependencyProperty assetMetadataAudioExtraMetadataProperty = DependencyProperty.Register("assetMetadataAudioExtraMetadata", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAssetMetadataAudioExtraMetadataChanged)));

            /// <summary>
            /// With object type and no default, the effective value starts as null. The first
            /// non-null assignment calls OnPlayerDefaultBkgColorChanged with OldValue null.
            /// </summary>
            public static readonly DependencyProperty playerDefaultBkgColorChangedProperty = DependencyProperty.Register("playerDefaultBkgColorChanged", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnPlayerDefaultBkgColorChanged)));

            /// <summary>
            /// Same object-typed pattern: OnTimelineDataChanged runs only when the newly assigned
            /// value is not equal to the one already stored.
            /// </summary>
            public static readonly DependencyProperty timelineDataChangedProperty = DependencyProperty.Register("timelineDataChanged", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnTimelineDataChanged)));

            /// <summary>
            /// Typed long, so an int box such as 5 is rejected and only a long such as 5L is
            /// accepted. The starting value is 0L, so an adjusted offset of zero set on a new
            /// instance raises no callback.
            /// </summary>
            public static readonly DependencyProperty dolbyVisionMetadataAdjustedFrameOffsetChangedProperty = DependencyProperty.Register("dolbyVisionMetadataAdjustedFrameOffsetChanged", typeof(long), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnDolbyVisionMetadataAdjustedFrameOffsetChanged)));

            public static readonly DependencyProperty assetMetadataTemplatesChangedProperty = DependencyProperty.Register("assetMetadataTemplatesChanged", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAssetMetadataTemplatesChanged)));

            public static readonly DependencyProperty assetMetadataSelectedTemplateChangedProperty = DependencyProperty.Register("assetMetadataSelectedTemplateChanged", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAssetMetadataSelectedTemplateChanged)));

            /// <summary>
            /// Registered as annotationIDAtCurrentPos; the field name adds ChangedProperty, but
            /// bindings by name use the registered string.
            /// </summary>
            public static readonly DependencyProperty annotationIDAtCurrentPosChangedProperty = DependencyProperty.Register("annotationIDAtCurrentPos", typeof(long), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnAnnotationIDAtCurrentPosChanged)));

            public static readonly DependencyProperty standardAnnotationsAtSamePositionChangedProperty = DependencyProperty.Register("standardAnnotationsAtSamePosition", typeof(bool), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnstandardAnnotationsAtSamePositionChanged)));

            public static readonly DependencyProperty currentProjectChangedProperty = DependencyProperty.Register("currentProject", typeof(CommonControls.Code.MainPlayer.Data.PersonalProjectDetails), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnCurrentProjectChanged)));

            /// <summary>
            /// Like annotationIDAtCurrentPos, this is a long that starts at 0. Selecting ID 42
            /// twice in a row raises OnSelectedAnnotationIDChanged once, because the second
            /// assignment equals the stored value.
            /// </summary>
            public static readonly DependencyProperty selectedAnnotationIDChangedProperty = DependencyProperty.Register("selectedAnnotationID", typeof(long), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnSelectedAnnotationIDChanged)));

            public static readonly DependencyProperty showPriorityNumbersChangedProperty = DependencyProperty.Register("showPriorityNumbers", typeof(bool), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnShowPriorityNumbersChanged)));

            public static readonly DependencyProperty showAnnotationMarkersChangedProperty = DependencyProperty.Register("showAnnotationMarkers", typeof(bool), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnShowAnnotationMarkersChanged)));

            /// <summary>
            /// Holds a single long, so each new project ID replaces the previous one. A repeat of
            /// the ID already stored raises no callback.
            /// </summary>
            public static readonly DependencyProperty projectIDOfMissingThumbnailProperty = DependencyProperty.Register("projectIDOfMissingThumbnail", typeof(long), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnProjectIDOfMissingThumbnailPropertyChanged)));

            public static readonly DependencyProperty selectedDataDetectionIDChangedProperty = DependencyProperty.Register("selectedDataDetectionID", typeof(long), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnSelectedDataDetectionIDChanged)));

            /// <summary>
            /// The registered name here ends in ChangedProperty, the same text as the field name,
            /// unlike most registrations above. The string, not the field, must stay unique for
            /// this owner type.
            /// </summary>
            public static readonly DependencyProperty projectGenerateQCReportEntriesChangedProperty = DependencyProperty.Register("projectGenerateQCReportEntriesChangedProperty", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnProjectGenerateQCReportEntriesChanged)));

            public static readonly DependencyProperty workspaceSettingsColorCodesDescriptionsChangedProperty = DependencyProperty.Register("workspaceSettingsColorCodesDescriptionsChangedProperty", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnWorkspaceSettingsColorCodesDescriptionsChanged)));

            public static readonly DependencyProperty dolbyVisionStreamSelectedOutputModeChangedProperty = DependencyProperty.Register("dolbyVisionStreamSelectedOutputModeChangedProperty", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnDolbyVisionStreamSelectedOutputModeChanged)));

            /// <summary>
            /// Certificate and KDM changes are separate object-typed properties; setting either one
            /// raises only its own callback.
            /// </summary>
            public static readonly DependencyProperty dcpManagerCertificateChangedProperty = DependencyProperty.Register("dcpManagerCertificateChangedProperty", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnDcpManagerCertificateChanged)));

            public static readonly DependencyProperty dcpManagerKdmsChangedProperty = DependencyProperty.Register("dcpManagerKdmsChangedProperty", typeof(object), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnDcpManagerKdmsChanged)));

            /// <summary>
            /// Registered as logMessage and typed LogClass. Each entry must compare unequal to the
            /// previous one to reach OnLogMessageReceived, so setting the same LogClass instance
            /// twice delivers it once.
            /// </summary>
            public static readonly DependencyProperty logMessageReceivedProperty = DependencyProperty.Register("logMessage", typeof(CommonControls.Code.MainPlayer.Data.LogClass), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnLogMessageReceived)));

            public static readonly DependencyProperty subtitlesUseCTCTimecodeChangedProperty = DependencyProperty.Register("subtitlesUseCTCTimecode", typeof(bool), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnSubtitlesUseCTCTimecodeChanged)));

            public static readonly DependencyProperty overrideSCCFrameRateChangedProperty = DependencyProperty.Register("overrideSCCFrameRate", typeof(bool), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnOverrideSCCFrameRateChanged)));

            /// <summary>
            /// applyPreRoll and preRollValue are independent. Turning the flag on does not change
            /// preRollValue, which stays at 0 until it is set.
            /// </summary>
            public static readonly DependencyProperty applyPreRollChangedProperty = DependencyProperty.Register("applyPreRoll", 
                typeof(bool), 
                typeof(Publisher.MonitorDependencyObject), 
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnApplyPreRollChanged)));

            /// <summary>
            /// The int accepts any value, zero and negatives included, since no validation callback
            /// is registered. Its callback is OnPreRollValueChangedChanged as written.
            /// </summary>
            public static readonly DependencyProperty preRollValueChangedProperty = DependencyProperty.Register("preRollValue", 
                typeof(int),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnPreRollValueChangedChanged)));

            public static readonly DependencyProperty reportSCCTextDisplayTimesTooShortChangedProperty = DependencyProperty.Register("reportSCCTextDisplayTimesTooShort",
                typeof(bool),
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnReportSCCTextDisplayTimesTooShortChanged)));

            /// <summary>
            /// The minimum frame count is stored apart from the reportSCCTextDisplayTimesTooShort
            /// flag and starts at 0. It changes only when assigned, whatever the flag holds.
            /// </summary>
            public static readonly DependencyProperty minFramesWhereSCCTextDisplayTimesTooShortChangedProperty = DependencyProperty.Register("minFramesWhereSCCTextDisplayTimesTooShort", 
                typeof(int), 
                typeof(Publisher.MonitorDependencyObject),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMinFramesWhereSCCTextDisplayTimesTooShortChanged)));

            /// <summary>
            /// Int64 like the ID properties: the first frame number starts at 0L. A new value is
            /// compared with the previous one before OnFirstFrameNumberForDisplayPropertyChanged is
            /// called, and only a long box is accepted.
            /// </summary>
            public static readonly DependencyProperty firstFrameNumberForDisplayProperty = DependencyProperty.Register("firstFrameNumberForDisplay", typeof(Int64), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnFirstFrameNumberForDisplayPropertyChanged)));

            /// <summary>
            /// This is the last registration in the static initializer. Like every property on this
            /// DependencyObject, it must be read and set on the thread that created the instance;
            /// otherwise GetValue and SetValue throw InvalidOperationException.
            /// </summary>
            public static readonly DependencyProperty qcResultFormProperty = DependencyProperty.Register("qcResultForm", typeof(CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager.QCResultManager.QCResult_Form), typeof(Publisher.MonitorDependencyObject), new FrameworkPropertyMetadata(
                        new PropertyChangedCallback(OnQcResultFormChanged)));
        }

        /// <summary>
        /// All five members name MediaFile as the source type and use PublisherType.None with
        /// MustAppend = false. Each string is a camelCase key, and member names do not always match
        /// it: EnableSubtitlesDeepScan carries enableSubtitleDeepScan.
        /// </summary>
        private enum OpenFileStateSettingsProperty
        {
            [PropAttr(typeof(MediaFile), "enableEmbeddedAudio", PublisherType.None, MustAppend = false)]
            EnableEmbeddedAudio,
            [PropAttr(typeof(MediaFile), "enableSubtitlePreProcessing", PublisherType.None, MustAppend = false)]
            EnableSubtitlePreProcessing,
            [PropAttr(typeof(MediaFile), "enableSubtitlePreProcessingForVideoSourceFile", PublisherType.None, MustAppend = false)]
            EnableSubtitlePreProcessingForVideoSourceFile,
            [PropAttr(typeof(MediaFile), "enableSubtitleDeepScan", PublisherType.None, MustAppend = false)]
            EnableSubtitlesDeepScan,
            /// <summary>
            /// This key matches the tail of the
            /// appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles property above, but the two
            /// are declared independently and neither refers to the other here.
            /// </summary>
            [PropAttr(typeof(MediaFile), "enableAutoLoadExternalSubtitleFiles", PublisherType.None, MustAppend = false)]
            EnableAutoLoadExternalSubtitleFiles
        }

        private enum PlaylistProperty
        {
            /// <summary>
            /// Unlike the MediaFile entries, the source is given as
            /// applicationSettings.playlistSettings rather than a typeof. MustAppend is left out,
            /// so the attribute's own default for it applies.
            /// </summary>
            [PropAttr(applicationSettings.playlistSettings, "currentPlaylist", PublisherType.PlaylistAll)]
            CurrentPlaylist
        }

        private enum NotificationProperty
        {
            /// <summary>
            /// This enum has one member, tagged with PublisherType.Notifications and the
            /// isAvailable key from applicationSettings.notifications. MustAppend again takes the
            /// attribute's default.
            /// </summary>
            [PropAttr(applicationSettings.notifications, "isAvailable", PublisherType.Notifications)]
            IsAvailable
        }
    }
}
