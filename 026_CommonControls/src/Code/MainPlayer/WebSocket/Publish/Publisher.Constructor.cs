/*
 * Builds the publishing side of the WAMP web-socket interface: the constructor stores its
 * collaborators, creates one realm subject per topic, and connects every source of change to the
 * handlers of this class. Changes reach those handlers by two routes. The first is plain .NET
 * events on the player controller, its annotations and asset-error members, and the feature,
 * mixer, loudness and playlist managers. The second is WPF bindings that mirror nested setting and
 * manager properties into several monitor DependencyObjects, whose PropertyChanged or
 * PropertyValueChanged events are subscribed at the end. The order is fixed: subjects, then event
 * hooks, then the UI-thread block that builds the monitors, and only then the monitor
 * subscriptions, which would hit null monitor fields if moved above that block.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using WampSharp.V2.Realm;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.WebSocket.AssetMetadataForIrisCloudHelper;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using IXVELIO.Video;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Bindings.Converters;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer.WebSocket.Project.QCReport;
using CommonControls.Code.MainPlayer.WebSocket.Project;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using AssetsErrors = CommonControls.Code.MainPlayer.AssetsErrors;
using IXVELIO.WPF.PropertyValueChangedMonitor;
using System.Windows.Media;
using CommonControls.Controls;
using PackageReaderData = CommonControls.Code.PackageReader.Datas.BaseFileAsset;
using WpfApplication = System.Windows.Application;
using CommonControls.Code.MainPlayer.LanguageDetection;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.DCP.Encryption;
using IXVELIO.Object;
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline;
using static CommonControls.Code.MainPlayer.WebSocket.Services.AXPlayerControllerService;
using static CommonControls.Code.MainPlayer.Playlist.PlaylistManager;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    /// <summary>
    /// Responsible for publishing the data changes.
    /// </summary>
    public partial class Publisher
    {
        /// <summary>
        /// Wires the player, settings and manager objects to the realm's publish topics. After this
        /// constructor returns, every observed change is pushed to web clients on a topic named
        /// "com.iris.*". The realm's subjects are created first, so that no handler can fire before
        /// its subject field is set.
        /// </summary>
        public Publisher(IWampHostedRealm realm, AXPlayerController inAXPlayerController,
                                 MainPlayer.Data.Commands inCommands, CommonClass.Applications.FeaturesMgr inFeaturesMgr,
                                 AXPlayerControllerService inAXPlayerControllerService,
                                 WampHostManager inWampHostManager)
        {
            // The injected collaborators are stored before any event is hooked up. The handlers
            // attached below read these fields when they fire.
            this.axPlayerController = inAXPlayerController;
            this.commands = inCommands;
            this.featuresMgr = inFeaturesMgr;
            // axPlayerControllerService is kept for the handlers. Its nested
            // OpenAssetLoadingStatus type is also the payload of the open-asset loading topic
            // created below, so the service type and the topic format are tied together.
            this.axPlayerControllerService = inAXPlayerControllerService;

            // The mixer, loudness and playlist managers are process-wide singletons rather than
            // injected values. Their events are attached further down, so a second Publisher on
            // the same singletons adds its own handlers to theirs.
            amm = AudioMixerManager.AudioMixerManager.Instance;
            // alm is used in two ways later on: as a binding Source for the loudness profile, the
            // three work collections and the two live track ids, and as the event source for the
            // three work-result events. It therefore has to be assigned before the dispatcher
            // block reads it.
            alm = AudioLoudnessManager.AudioLoudnessManager.Instance;
            // plm is the only singleton that is checked for null before use: its two playlist
            // events are attached only when Instance returned an object. amm and alm are
            // dereferenced later without such a check.
            plm = PlaylistManager.Instance;

            // wampHostManager must be set before the dispatcher block, which reads its
            // annotationProjectManager for the QC report, QC result, workspace and notification
            // bindings. A null manager there throws inside Invoke, and Dispatcher.Invoke passes
            // that exception back out of this constructor.
            wampHostManager = inWampHostManager;

            // Each GetSubject call binds a field to one topic URI. Clients subscribe by these
            // exact strings, so renaming a topic breaks existing clients even when the C# field
            // name stays the same. The generic type decides what is serialised onto that topic.
            this.assetPackageChanged = realm.Services.GetSubject<AssetPackage>("com.iris.asset_package_changed");
            // Position is offered twice: as a bare long on position_for_track_changed and as a
            // PositionInfoChangedData object on position_info_changed. Each is its own subject, so
            // a client picks the topic by the detail it needs.
            this.positionForTrackChanged = realm.Services.GetSubject<long>("com.iris.position_for_track_changed");
            this.positionInfoChanged = realm.Services.GetSubject<PositionInfoChangedData>("com.iris.position_info_changed");
            this.playStateChanged = realm.Services.GetSubject<PlayState>("com.iris.play_state_changed");
            // Frame count, bit rates and play duration are long topics, unlike the int size topics
            // below, so their values are not limited to the 32-bit range when serialised.
            this.totalNoOfFramesChanged = realm.Services.GetSubject<long>("com.iris.total_no_of_frames_changed");
            // frameRateChanged is the only double among these player topics, so a fractional rate
            // reaches clients as a floating-point number and is not rounded on the way.
            this.frameRateChanged = realm.Services.GetSubject<double>("com.iris.frame_rate_changed");
            // The field name is spelled "Timcode", but the topic says "timecode". The topic string
            // is the one clients see.
            this.firstFrameTimcodeChanged = realm.Services.GetSubject<string>("com.iris.first_frame_timecode_changed");
            // The payload is the whole AssetMetadataData object, so every publish on this topic
            // serialises the full metadata structure rather than only the part that changed.
            this.assetMetadataChanged = realm.Services.GetSubject<AssetMetadataData>("com.iris.asset_metadata_changed");
            // The monitor property named for this topic,
            // assetMetadataValidationDatasChangedProperty, is bound in the dispatcher block to
            // three inputs: the controller's asset metadata and the validation manager's
            // currentTemplate and audioValidated.
            this.assetMetadataValidationDatasChanged = realm.Services.GetSubject<IEnumerable<AssetMetadataExtendedData.ValidationData>>("com.iris.asset_metadata_validation_datas_changed");
            // Unscaled size and frame size are four separate int subjects. Width and height
            // therefore arrive as independent messages and never as one pair, so a client can
            // briefly hold a new width with an old height.
            this.unscaleWidthChanged = realm.Services.GetSubject<int>("com.iris.unscale_width_changed");
            this.unscaleHeightChanged = realm.Services.GetSubject<int>("com.iris.unscale_height_changed");
            this.frameWidthChanged = realm.Services.GetSubject<int>("com.iris.frame_width_changed");
            this.frameHeightChanged = realm.Services.GetSubject<int>("com.iris.frame_height_changed");
            // The interlace state is a bool here, while the related jog mode below is a separate
            // InterlaceJogMode enum topic. A client that needs both must subscribe to both.
            this.isInterlacedChanged = realm.Services.GetSubject<bool>("com.iris.is_interlaced_changed");
            this.videoBitRateChanged = realm.Services.GetSubject<long>("com.iris.video_bit_rate_changed");
            this.audioBitRateChanged = realm.Services.GetSubject<long>("com.iris.audio_bit_rate_changed");
            this.playDurationChanged = realm.Services.GetSubject<long>("com.iris.play_duration_changed");
            this.statisticsChanged = realm.Services.GetSubject<Statistics>("com.iris.statistics_changed");
            this.cpuUsageChanged = realm.Services.GetSubject<int>("com.iris.cpu_usage_changed");
            // The PC audio mode is published as a string, not as an enum, so clients compare text
            // values and renaming a mode value changes what they receive.
            this.pcAudioModeChanged = realm.Services.GetSubject<string>("com.iris.pc_audio_mode_changed");
            // The payload type is the HighlightType nested enum, not the whole PositionInfo. The
            // value arrives through the monitor binding on positionInfo.highlightType set up
            // below.
            this.positionHighlightTypeChanged = realm.Services.GetSubject<AXPlayerController.PositionInfo.HighlightType>("com.iris.position_highlight_type_changed");
            // Jog mode and playlist mode are enum payloads, and slow mode and speed are plain
            // ints. Each has its own subject, so they are never combined into one message.
            this.interlaceJogModeChanged = realm.Services.GetSubject<InterlaceJogMode>("com.iris.interlace_jog_mode_changed");
            this.playlistModeChanged = realm.Services.GetSubject<PlaylistMode>("com.iris.playlist_mode_changed");
            this.slowModeChanged = realm.Services.GetSubject<int>("com.iris.slow_mode_changed");
            this.speedChanged = realm.Services.GetSubject<int>("com.iris.speed_changed");
            // Mark-in, mark-out, play duration and file duration all reuse
            // PositionInfoChangedData. Clients tell the four apart only by topic name.
            this.markInPositionInfoChanged = realm.Services.GetSubject<PositionInfoChangedData>("com.iris.mark_in_position_info_changed");
            this.markOutPositionInfoChanged = realm.Services.GetSubject<PositionInfoChangedData>("com.iris.mark_out_position_info_changed");
            this.playDurationPositionInfoChanged = realm.Services.GetSubject<PositionInfoChangedData>("com.iris.play_duration_position_info_changed");
            this.fileDurationPositionInfoChanged = realm.Services.GetSubject<PositionInfoChangedData>("com.iris.file_duration_position_info_changed");
            this.allToolPanelStateChanged = realm.Services.GetSubject<AllToolPanelState>("com.iris.all_tool_panel_state_changed");
            // ScreenOverlayState is written with its WebSocket.Data namespace, so the payload type
            // is fixed to that one whatever the using directives above bring into scope.
            this.screenOverlayStateChanged = realm.Services.GetSubject<WebSocket.Data.ScreenOverlayState>("com.iris.screen_overlay_state_changed");
            // The scope topics put the tool name as an extra dotted segment (vectorscope.,
            // spectrascope., waveform.) after the common prefix. Each setting of a tool still has
            // its own subject and field.
            this.vectorscopeColorMatrixChanged = realm.Services.GetSubject<VectorscopeColorMatrix>("com.iris.vectorscope.color_matrix_changed");
            this.vectorscopeColorRangeChanged = realm.Services.GetSubject<VectorscopeColorRange>("com.iris.vectorscope.color_range_changed");
            // The graticule payload type is nested inside AppSettings.Vectorscope, so the wire
            // format follows the settings model directly. Changing that enum changes what clients
            // receive on this topic.
            this.vectorscopeGraticulePercentChanged = realm.Services.GetSubject<AppSettings.Vectorscope.GraticulePercentType>("com.iris.vectorscope.graticule_percent_changed");
            this.spectrascopeGraticuleChanged = realm.Services.GetSubject<SpectrascopeGraticule>("com.iris.spectrascope.graticule_changed");
            this.spectrascopeModeChanged = realm.Services.GetSubject<SpectrascopeMode>("com.iris.spectrascope.mode_changed");
            this.spectrascopeColorRangeChanged = realm.Services.GetSubject<SpectrascopeColorRange>("com.iris.spectrascope.color_range_changed");
            this.spectrascopeRGBMatrixChanged = realm.Services.GetSubject<SpectrascopeRGBMatrix>("com.iris.spectrascope.rgbmatrix_changed");
            this.waveformColorRangeChanged = realm.Services.GetSubject<WaveformColorRange>("com.iris.waveform.color_range_changed");
            // The graph type value is mirrored from appSet.data.waveforms.eotfModeGraphType by a
            // binding in the dispatcher block. The combined flag below is bound from the same
            // waveforms group.
            this.waveformEOTFModeGraphTypeChanged = realm.Services.GetSubject<WaveformEOTFModeGraphType>("com.iris.waveform.eotf_mode_graph_type_changed");
            this.waveformModeChanged = realm.Services.GetSubject<WaveformMode>("com.iris.waveform.mode_changed");
            // These three waveform topics have no "_changed" suffix, unlike most topics here.
            // Clients depend on the exact string, so the names are kept as they are.
            this.waveformShowGraticlesChanged = realm.Services.GetSubject<bool>("com.iris.waveform.is_it_show_graticule");
            this.waveformEOTFModeGraphCombinedChanged = realm.Services.GetSubject<bool>("com.iris.waveform.is_combined");
            this.waveformEOTFModeGraphTypeIsEnabledChanged = realm.Services.GetSubject<bool>("com.iris.waveform.is_combined_enabled");
            // The phase meter audio-source topic also has no "_changed" suffix, like the waveform
            // topics just above it, and clients must match it exactly as written.
            this.audioPhaseMeterAudioSourceChanged = realm.Services.GetSubject<AudioSource>("com.iris.audio_phase_meter.audio_source");
            // The payload is the live ObservableCollection itself, serialised when published. A
            // publish sends whatever the collection holds at that moment.
            this.audioRoutingAudioChannelsStateChanged = realm.Services.GetSubject<ObservableCollection<AXPlayerWrapper.Channel>>("com.iris.audio_routing.audio_channels_state_changed");
            // The input channel count is its own int subject, separate from the channel state
            // collection above, so a count change can be published without sending the whole
            // collection.
            this.audioRoutingAudioInputChannelsCountChanged = realm.Services.GetSubject<int>("com.iris.audio_routing.audio_input_channels_count_changed");
            // Unresolved subtitle files and the subtitle list are separate topics. The list is
            // typed as an IEnumerable, so any sequence type can be passed to it when publishing.
            this.unresolvedSubtitlesChanged = realm.Services.GetSubject<UnresolvedSubtitleFiles>("com.iris.unresolved_subtitles_changed");
            this.subtitlesChanged = realm.Services.GetSubject<IEnumerable<IrisCloudSubtitles>>("com.iris.subtitles_changed");
            // Live captions are keyed by int. The dictionary comes from the liveSubtitlesHandler
            // binding set up inside the dispatcher block.
            this.liveCaptionsChanged = realm.Services.GetSubject<Dictionary<int, ReceivedSubtitleEventData>>("com.iris.live_captions_changed");
            // These subtitle topics use camelCase segments rather than snake_case. Clients must
            // match them exactly.
            this.subtitleNumberChanged = realm.Services.GetSubject<int>("com.iris.subtitleNumber_changed");
            this.liveSubtitleTrackTypeChanged = realm.Services.GetSubject<int>("com.iris.liveSubtitleTrackType_changed");
            this.liveSubtitlesFormatChanged = realm.Services.GetSubject<int>("com.iris.liveSubtitlesFormat_changed");
            // The track details go out as the live ObservableCollection, so, as with the channel
            // state topic, the message holds whatever the collection contains when it is
            // serialised.
            this.subtitleTrackDetailsListChanged = realm.Services.GetSubject<ObservableCollection<SubtitleTrackDetails>>("com.iris.subtitleTrackDetailsList_changed");
            this.teletextPageChanged = realm.Services.GetSubject<int>("com.iris.teletext_page_changed");
            // The page numbers payload is written with its full MainPlayer.Data.Subtitles path,
            // which fixes the type regardless of the using directives. The current page is a
            // separate int topic.
            this.teletextPageNumbersChanged = realm.Services.GetSubject<MainPlayer.Data.Subtitles.TeletextPageNumbers>("com.iris.teletext_page_numbers_changed");
            // The CTC timecode, SCC frame-rate override, pre-roll flag and pre-roll value topics
            // match by name the subtitle settings useCTCtimecode, overrideSCCFrameRate,
            // applyPreRoll and preRollValue. Those settings are bound onto the main monitor in the
            // dispatcher block.
            this.subtitlesUseCTCTimecodeChanged = realm.Services.GetSubject<bool>("com.iris.subtitles_use_CTCTimecode_changed");
            this.overrideSCCFrameRateChanged = realm.Services.GetSubject<bool>("com.iris.override_SCC_frame_rate_changed");
            this.applyPreRollChanged = realm.Services.GetSubject<bool>("com.iris.apply_preroll_changed");
            this.preRollValueChanged = realm.Services.GetSubject<int>("com.iris.preroll_value_changed");
            this.reportSCCTextDisplayTimesTooShortChanged = realm.Services.GetSubject<bool>("com.iris.report_scc_text_display_times_too_short_changed");
            // The payload is nullable int. Clients must handle null here, which is unlike most int
            // topics in this class.
            this.minFramesWhereSCCTextDisplayTimesTooShortChanged = realm.Services.GetSubject<int?>("com.iris.min_frames_where_scc_text_display_times_too_short_changed");
            // Visible channel count and start channel are int topics mirrored from
            // appSet.data.audioMeter. Changing the start channel and changing the count are
            // therefore two separate messages.
            this.audioMeterNumberVisibleChannelsChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.number_visible_channels_changed");
            this.audioMeterVisibleChannelStartNumberChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.visible_channel_start_number_changed");
            this.audioMeterAudioSourceChanged = realm.Services.GetSubject<AudioSource>("com.iris.audio_meter.audio_source_changed");
            // The matching useAudioSourceFromInput setting is bound from appSet.data.general, not
            // from the audioMeter group, even though this topic sits among the audio meter topics.
            this.useAudioSourceFromInputChanged = realm.Services.GetSubject<bool>("com.iris.use_audio_source_from_input_changed");
            this.audioMeterMaxAudioChannelsChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.max_audio_channels_changed");
            // The red and yellow thresholds are bound through the nested audioMeter.threshold
            // object. If audioMeter reports a replaced threshold object, both bindings re-read
            // their values from the new object.
            this.audioMeterThresholdRedChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.threshold_red_changed");
            this.audioMeterThresholdYellowChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.threshold_yellow_changed");
            this.audioMeterCalculationModeChanged = realm.Services.GetSubject<AudioMeterDBValueMode>("com.iris.audio_meter.calculation_mode_changed");
            this.audioMeterShowPeakChanged = realm.Services.GetSubject<bool>("com.iris.audio_meter.show_peak_changed");
            this.audioMeterManualPeakChanged = realm.Services.GetSubject<bool>("com.iris.audio_meter.manual_peak_changed");
            // Orientation here is the WPF enum from System.Windows.Controls, imported by the using
            // directive above, so the payload is that enum's value.
            this.audioMeterOrientationChanged = realm.Services.GetSubject<Orientation>("com.iris.audio_meter.orientation_changed");
            this.audioPhaseMeterProfilesChanged = realm.Services.GetSubject<ObservableCollection<AppSettings.AudioPhaseMeter.PhaseProfile>>("com.iris.audio_phase_meter.profiles_changed");
            // The listen-only flag is mirrored from the state settings member
            // audioMixer.ListenMixingsOnly, not from appSet. Its topic, like the mixing tracks
            // topic after it, has no "_changed" suffix.
            this.audioMixerListenMixingOnlyChanged = realm.Services.GetSubject<bool>("com.iris.audio_mixer.listen_mixing_only");
            this.audioMixerMixingTracksChanged = realm.Services.GetSubject<ObservableCollection<AudioMixerManager.Data.MixingTrack>>("com.iris.audio_mixer.mixing_tracks");
            // The two mixer route topics share a payload type. They differ only by topic, MIX_2_0
            // versus MIX_1.
            this.audioMixerMIX_2_0_OutputChannelRoutesChanged = realm.Services.GetSubject<List<AudioMixerManager.MixingHandlers.OutputChannelRoute>>("com.iris.audio_mixer.mix_2_0_output_channel_routes_changed");
            this.audioMixerMIX_1_OutputChannelRoutesChanged = realm.Services.GetSubject<List<AudioMixerManager.MixingHandlers.OutputChannelRoute>>("com.iris.audio_mixer.mix_1_output_channel_routes_changed");
            // The mixed channel count is a plain int. Audio and timecode track info are mirrored
            // by bindings on the tracks member of currentAudioTracksInfo and
            // currentTimecodeTracksInfo, not on the info objects alone.
            this.audioMixerMixedChannelsCountChanged = realm.Services.GetSubject<int>("com.iris.audio_mixer.mixed_channels_count_changed");
            this.audioTracksInfoChanged = realm.Services.GetSubject<AudioTracksInfo>("com.iris.audio_tracks_info_changed");
            this.timecodeTracksInfoChanged = realm.Services.GetSubject<TimecodeTracksInfo>("com.iris.timecode_tracks_info_changed");
            this.fieldNoChanged = realm.Services.GetSubject<int>("com.iris.field_no_changed");
            // The app_settings topics mirror the settings tree in their names, group first and
            // then the option. For example, subtitle.enable_auto_load_external_subtitle_files
            // matches appSet.data.subtitle.enableAutoLoadExternalSubtitleFiles.
            this.appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged = realm.Services.GetSubject<bool>("com.iris.app_settings.subtitle.enable_auto_load_external_subtitle_files_changed");
            this.appSettingsGeneralEnableAudioTracksMultiSelectionChanged = realm.Services.GetSubject<bool>("com.iris.app_settings.general.enable_audio_tracks_multi_selection_changed");
            this.appSettingsGeneralCloseDialogAfterSearchTimecodeChanged = realm.Services.GetSubject<bool>("com.iris.app_settings.general.close_dialog_after_search_timecode_changed");
            // The payload is the whole LoudnessMonitor settings object, bound from
            // appSet.data.loudnessMonitor. Its seriesConfigs and audioSource members also have
            // their own narrower topics below.
            this.loudnessMonitorSettingsChanged = realm.Services.GetSubject<AppSettings.LoudnessMonitor>("com.iris.loudness_monitor_settings_changed");
            // The profile is bound from the loudness manager's currentLoudnessProfile, not from
            // the settings tree, so it follows whatever the manager currently holds.
            this.loudnessProfileChanged = realm.Services.GetSubject<LoudnessProfile>("com.iris.loudness_profile_changed");
            // The payload is the settings collection object, so the JSON carries every series
            // config, not only the one that changed.
            this.loudnessSeriesConfigChanged = realm.Services.GetSubject<IXVELIO.Object.ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig>>("com.iris.loudness_series_config_changed");
            this.liveLoudnessDataChanged = realm.Services.GetSubject<LoudnessData>("com.iris.live_loudness_data_changed");
            // dialNormChanged is int?, so clients of this topic must accept null as well as
            // numbers.
            this.dialNormChanged = realm.Services.GetSubject<int?>("com.iris.dial_norm_changed");
            this.loudnessDecoderTypeChanged = realm.Services.GetSubject<LoudnessDecoderType>("com.iris.loudness_decoder_type_changed");
            this.audioLoudnessSourceFromInputChanged = realm.Services.GetSubject<bool>("com.iris.audio_loudness_source_from_input_changed");
            // The channel mapping is a plain List, not an observable collection, so its content is
            // whatever the list holds at the moment it is published.
            this.currentLoudnessChannelMappingChanged = realm.Services.GetSubject<List<LoudnessChannelMappingDataOnly>>("com.iris.current_loudness_channel_mapping_changed");
            // The topic strings here say "loundness". That spelling is part of the published name
            // and must not be corrected on its own.
            this.audioLoudnessMonitorAudioSourceChanged = realm.Services.GetSubject<AudioSource>("com.iris.audio_loundness_monitor.audio_source");
            // This bool topic works as a trigger for a loudness reset, not as a state value.
            this.audioLoudnessResetLoudness = realm.Services.GetSubject<bool>("com.iris.trigger_reset_audio_loundness");
            // The matching monitor property is bound below from audioPhaseMeter.showInLogScale, a
            // setting whose name differs from the db_scale topic name.
            this.audioPhaseMeterShowDBScaleChanged = realm.Services.GetSubject<bool>("com.iris.audio_phase_meter_db_scale_changed");
            // The HDR apply mode is an enum mirrored from appSet.data.hdr.applyMode on the main
            // monitor.
            this.hdrApplyModeChanged = realm.Services.GetSubject<HDRMode>("com.iris.hdr.apply_mode_changed");
            // The id is nullable, so null is a valid published value on this topic.
            this.dolbyVisionSelectedTargetDisplayIdChanged = realm.Services.GetSubject<int?>("com.iris.dolby_vision.selected_target_display_id_changed");
            // The payload is a List with one entry per audio track. The matching monitor input is
            // the controller's assetMetadataAudioExtraMetadataChanged member, passed through a
            // single-input MultiBinding below.
            this.assetMetadataAudioExtraMetadataChanged = realm.Services.GetSubject<List<AssetMetadata_Audio_ExtraMetadata.ExtraMetadataForEachAudioTrack>>("com.iris.asset_metadata_audio_extra_metadata_changed");
            // Color is the System.Windows.Media struct. The two waveform colour topics further
            // down use the same type, so all three serialise in the same form.
            this.playerDefaultBkgColorChanged = realm.Services.GetSubject<Color>("com.iris.player_default_bkg_color_changed");
            // Data.Timeline.Timeline names the type by its path, so the Timeline type is meant
            // here and not the Timeline namespace imported by the using directive above.
            this.timelineDataChanged = realm.Services.GetSubject<Data.Timeline.Timeline>("com.iris.timeline_data_changed");
            // The payload types of the two asset-error topics are the EventArgs classes of the
            // assets errors manager events hooked below. Changing those classes changes these
            // messages.
            this.assetsErrors_VideoErrors_Waveforms_ErrorsChanged = realm.Services.GetSubject<MainPlayer.AssetsErrors.AssetsErrorsManager.VideoError_Waveforms_ErrorsChanged_EventArgs>("com.iris.assets_errors.video_errors.waveforms.errors_changed");
            this.assetsErrors_VideoErrors_Vectorscope_ErrorsChanged = realm.Services.GetSubject<MainPlayer.AssetsErrors.AssetsErrorsManager.VideoError_Vectorscope_ErrorsChanged_EventArgs>("com.iris.assets_errors.video_errors.vectorscope.errors_changed");
            // These two sign-out topics are bool signals. Clients react to the message arriving
            // rather than to a stored state.
            this.signedOutFromAnotherPlace = realm.Services.GetSubject<bool>("com.iris.signed_out_from_another_place");
            this.signedOutDueToInactivity = realm.Services.GetSubject<bool>("com.iris.signed_out_due_to_inactivity");
            // The frame offset is a long, mirrored from the AdjustedFrameOffset member at the end
            // of a four-level path under assetMetadata. A null anywhere on that path leaves the
            // monitor property at its default.
            this.dolbyVisionMetadataAdjustedFrameOffsetChanged = realm.Services.GetSubject<long>("com.iris.dolby_vision_metadata_adjusted_frame_offset_changed");
            // Start timecode is a TimecodeData object, while the drop-frame flag next to it is a
            // separate bool topic. A change of both arrives as two messages.
            this.startTimecodeChanged = realm.Services.GetSubject<TimecodeData>("com.iris.start_timecode_changed");
            this.isDropFrameChanged = realm.Services.GetSubject<bool>("com.iris.is_drop_frame_changed");
            // ControlTimeCode is nested in AppSettings.Playback, so the settings type itself is
            // the payload of this topic.
            this.appSettingsPlaybackControlTimecodeStartChanged = realm.Services.GetSubject<AppSettings.Playback.ControlTimeCode>("com.iris.app_settings.playback.control_timecode_start_changed");
            this.appSettingsPlaybackResumePlaybackAfterScrubbingChanged = realm.Services.GetSubject<bool>("com.iris.app_settings.playback.resume_playback_after_scrubbing_changed");
            this.appSettingsPlaybackResumePlaybackAfterSelectingAnnotationChanged = realm.Services.GetSubject<bool>("com.iris.app_settings.playback.resume_playback_after_selecting_annotation_changed");
            // The mappings are published as one ShortcutKeyMappingsData object. In this
            // constructor, their only source is the shortcut key mapping manager's PropertyChanged
            // event hooked below.
            this.shortcutKeyMappingsDataChanged = realm.Services.GetSubject<Data.ShortcutKeyMappingsData>("com.iris.shortcut_keys_mappings_data_changed");
            // PackageReaderData is the using alias for BaseFileAsset, so this payload is
            // BaseFileAsset's nested FileInformation type.
            this.packageReaderAssetFileInformationChanged = realm.Services.GetSubject<PackageReaderData.FileInformation>("com.iris.package_reader_asset_file_information_changed");
            this.packageReaderIMFPhotonValidationFinish = realm.Services.GetSubject<Code.IMF.Datas.Data.PhotonValidateProcess>("com.iris.package_reader_imf_photon_validation_finish");
            // The payload type is nested in AXPlayerControllerService. The controller event hooked
            // later for loading is OpenAssetLoadingMessageChanged.
            this.openAssetLoadingStatusChanged = realm.Services.GetSubject<AXPlayerControllerService.OpenAssetLoadingStatus>("com.iris.open_asset_loading_status_changed");
            // Templates go out as a string. The Newtonsoft.Json import suggests the list is
            // serialised to JSON before it is published.
            this.assetMetadataTemplatesChanged = realm.Services.GetSubject<string>("com.iris.asset_metadata.templates_changed");
            // The selected template id is int?, so null can be published. The matching monitor
            // input is the whole currentTemplate object, not an id.
            this.assetMetadataSelectedTemplateIdChanged = realm.Services.GetSubject<int?>("com.iris.asset_metadata.selected_template_id_changed");
            // From here down to the QC report topics, the payloads are project, workspace and
            // annotation types from the Project and Annotations namespaces imported above.
            this.projectsListChanged = realm.Services.GetSubject<IAProjectsResults>("com.iris.projects_list_changed");
            this.workspaceSettingsChanged = realm.Services.GetSubject<WorkspaceDetails.Settings>("com.iris.workspace_settings_changed");
            // The field name breaks the naming pattern with "IA_TreeChanged". The topic itself is
            // "com.iris.tree_changed".
            this.IA_TreeChanged = realm.Services.GetSubject<IATreeChanges>("com.iris.tree_changed");
            this.annotationsListChanged = realm.Services.GetSubject<AnnotationChanges>("com.iris.annotations_list_changed");
            this.dataDetectionsListChanged = realm.Services.GetSubject<List<DataDetectionTypeAndGroup>>("com.iris.data_detections_list_changed");
            this.projectUsersChanged = realm.Services.GetSubject<ObservableCollection<IAProjectUser>>("com.iris.project_users_changed");
            // General, annotation and data-detection messages all use IAMessagesList. Only the
            // topic name tells them apart, as with the four position info topics above.
            this.generalMessagesReceived = realm.Services.GetSubject<IAMessagesList>("com.iris.general_messages_received");
            this.annotationsMessagesReceived = realm.Services.GetSubject<IAMessagesList>("com.iris.annotations_messages_received");
            this.dataDetectionsMessagesReceived = realm.Services.GetSubject<IAMessagesList>("com.iris.data_detections_messages_received");
            // Deletions are sent as a List<int>, while the selection topics below carry single
            // long values. The two kinds of id use different integer widths on the wire.
            this.annotationsMessagesDeleted = realm.Services.GetSubject<List<int>>("com.iris.annotations_messages_deleted");
            // The topic says annotation_at_current_pos, but the monitor input is
            // annotations.annotationID, bound in the dispatcher block.
            this.annotationIDAtCurrentPosChanged = realm.Services.GetSubject<long>("com.iris.annotation_at_current_pos_changed");
            this.standardAnnotationsAtSamePositionChanged = realm.Services.GetSubject<bool>("com.iris.standard_annotations_at_current_pos_changed");
            this.currentProjectChanged = realm.Services.GetSubject<IAProjectDetails>("com.iris.project_changed");
            // The topic names say "project", but the fields say "workspace". Clients use the topic
            // strings, so both names are kept.
            this.workspaceCreated = realm.Services.GetSubject<WorkspaceAndProjectIDs>("com.iris.project_created");
            this.workspaceDeleted = realm.Services.GetSubject<int>("com.iris.project_deleted");
            // current_workspace_changed carries int?, so a null workspace value is publishable,
            // unlike the int payload of project_deleted just above.
            this.currentWorkspaceChanged = realm.Services.GetSubject<int?>("com.iris.current_workspace_changed");
            // These id topics use mixed case inside the topic string (ID, dataDetection), which
            // clients must match exactly.
            this.selectedAnnotationIDChanged = realm.Services.GetSubject<long>("com.iris.selected_annotation_ID_changed");
            this.projectIDOfMissingThumbnailChanged = realm.Services.GetSubject<long>("com.iris.selected_project_ID_of_missing_thumbnail_changed");
            this.selectedDataDetectionIDChanged = realm.Services.GetSubject<long>("com.iris.selected_dataDetection_ID_changed");
            // QC report entries are mirrored from
            // qcReportManager.currentQCReportConfig.ReportEntries through a single-input
            // MultiBinding. The all-data-ready flag is watched on its own QC report monitor
            // object.
            this.projectGenerateQCReportEntriesChanged = realm.Services.GetSubject<List<Project.QCReport.Data.ReportEntry>>("com.iris.project.generate_qc_report_entries_changed");
            this.projectQCReportAllDataIsReadyChanged = realm.Services.GetSubject<bool>("com.iris.project.qc_report.all_data_is_ready_changed");
            // The colour code descriptions are bound through
            // workspaceManager.currentWorkspace.WorkspaceSettings. While there is no current
            // workspace, the path cannot resolve and the monitor property falls back to its
            // default value.
            this.workspaceSettingsColorCodesDescriptionsChanged = realm.Services.GetSubject<List<WorkspaceDetails.Settings.ColorCode>>("com.iris.workspace.color_codes_descriptions_changed");
            this.showPriorityNumbersChanged = realm.Services.GetSubject<bool>("com.iris.show_priority_numbers_changed");
            this.showAnnotationMarkersChanged = realm.Services.GetSubject<bool>("com.iris.show_annotation_markers_changed");
            this.isDolbyVisionStreamChanged = realm.Services.GetSubject<bool>("com.iris.is_dolby_vision_stream_changed");
            this.dolbyVisionStreamSelectedOutputModeChanged = realm.Services.GetSubject<DolbyVisionStreamOutputMode>("com.iris.dolby_vision_stream.selected_output_mode_changed");
            // These payload types come from the WebSocket DCPManager.Data namespace. The bound
            // values come from a different singleton, Code.DCP.Encryption.DCPManager, fetched just
            // before the dispatcher block.
            this.dcpManagerCertificateChanged = realm.Services.GetSubject<DCPManager.Data.DCPManagerData.Certificate>("com.iris.dcp_manager.certificate_changed");
            this.dcpManagerKdmsChanged = realm.Services.GetSubject<DCPManager.Data.DCPManagerData.KDMs>("com.iris.dcp_manager.kdms_changed");
            // The matching monitor property mirrors only logHandler.lastLog, one value at a time,
            // so it sees each entry only as a new value of that single property.
            this.logMessageReceived = realm.Services.GetSubject<LogClass>("com.iris.log_message_received");
            // The video toolbar topics match the VideoToolbar monitor object: visibility is bound
            // from StateSettingsManager, and the line-range values from
            // general.videoTools_CommonSettings.
            this.videoToolbar_IsVisibleChanged = realm.Services.GetSubject<bool>("com.iris.video_toolbar.is_visible_changed");
            this.videoToolbar_ShowLineRangeMarkersChanged = realm.Services.GetSubject<bool>("com.iris.video_toolbar.show_line_range_markers_changed");
            this.videoToolbar_LineRangeModeChanged = realm.Services.GetSubject<LineRangeMode>("com.iris.video_toolbar.line_range_mode_changed");
            this.videoToolbar_LineRangeStartChanged = realm.Services.GetSubject<int>("com.iris.video_toolbar.line_range_start_changed");
            this.videoToolbar_LineRangeEndChanged = realm.Services.GetSubject<int>("com.iris.video_toolbar.line_range_end_changed");
            // The waveforms, vectorscope and spectrascope each have their own line-range topics,
            // bound to their own settings group. Each tool also has a sync flag named after the
            // common video tools settings.
            this.waveforms_ShowErrorsChanged = realm.Services.GetSubject<bool>("com.iris.waveforms.show_errors_changed");
            // "Perecent" is the spelling in both the topic and the settings property names.
            // Changing it in only one place would break the binding path or the clients.
            this.waveforms_ErrorBlackThresholdPerecentChanged = realm.Services.GetSubject<double>("com.iris.waveforms.error_black_threshold_perecent_changed");
            this.waveforms_ErrorWhiteThresholdPerecentChanged = realm.Services.GetSubject<double>("com.iris.waveforms.error_white_threshold_perecent_changed");
            this.waveforms_LineRangeSyncFromVideoToolsCommonSettingsChanged = realm.Services.GetSubject<bool>("com.iris.waveforms.line_range_sync_from_video_tools_common_settings_changed");
            this.waveforms_LineRangeModeChanged = realm.Services.GetSubject<LineRangeMode>("com.iris.waveforms.line_range_mode_changed");
            this.waveforms_LineRangeStartChanged = realm.Services.GetSubject<int>("com.iris.waveforms.line_range_start_changed");
            this.waveforms_LineRangeEndChanged = realm.Services.GetSubject<int>("com.iris.waveforms.line_range_end_changed");
            this.vectorscope_ShowErrorsChanged = realm.Services.GetSubject<bool>("com.iris.vectorscope.show_errors_changed");
            this.vectorscope_ErrorThresholdPerecentChanged = realm.Services.GetSubject<double>("com.iris.vectorscope.error_threshold_perecent_changed");
            this.vectorscope_LineRangeSyncFromVideoToolsCommonSettingsChanged = realm.Services.GetSubject<bool>("com.iris.vectorscope.line_range_sync_from_video_tools_common_settings_changed");
            this.vectorscope_LineRangeModeChanged = realm.Services.GetSubject<LineRangeMode>("com.iris.vectorscope.line_range_mode_changed");
            this.vectorscope_LineRangeStartChanged = realm.Services.GetSubject<int>("com.iris.vectorscope.line_range_start_changed");
            this.vectorscope_LineRangeEndChanged = realm.Services.GetSubject<int>("com.iris.vectorscope.line_range_end_changed");
            this.spectrascope_LineRangeSyncFromVideoToolsCommonSettingsChanged = realm.Services.GetSubject<bool>("com.iris.spectrascope.line_range_sync_from_video_tools_common_settings_changed");
            this.spectrascope_LineRangeModeChanged = realm.Services.GetSubject<LineRangeMode>("com.iris.spectrascope.line_range_mode_changed");
            this.spectrascope_LineRangeStartChanged = realm.Services.GetSubject<int>("com.iris.spectrascope.line_range_start_changed");
            this.spectrascope_LineRangeEndChanged = realm.Services.GetSubject<int>("com.iris.spectrascope.line_range_end_changed");
            // Audio meter range max, min and step are ints bound from appSet.data.audioMeter onto
            // a dedicated audio meter monitor, not onto the main monitor.
            this.audioMeter_RangeMaxChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.range_max_changed");
            this.audioMeter_RangeMinChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.range_min_changed");
            this.audioMeter_RangeStepChanged = realm.Services.GetSubject<int>("com.iris.audio_meter.range_step_changed");
            // Routing page size and page number are separate subjects, so a client changing pages
            // may receive one value before the other.
            this.audioRouting_PageSizeChanged = realm.Services.GetSubject<int>("com.iris.audio_routing.page_size_changed");
            this.audioRouting_PageNoChanged = realm.Services.GetSubject<int>("com.iris.audio_routing.page_no_changed");
            this.audioWaveforms_RangeMaxChanged = realm.Services.GetSubject<int>("com.iris.audio_waveforms.range_max_changed");
            this.audioWaveforms_RangeMinChanged = realm.Services.GetSubject<int>("com.iris.audio_waveforms.range_min_changed");
            this.audioWaveforms_AudioSourceChanged = realm.Services.GetSubject<AudioSource>("com.iris.audio_waveforms.audio_source_changed");
            this.audioWaveforms_ShowInLogScaleChanged = realm.Services.GetSubject<bool>("com.iris.audio_waveforms.show_in_log_scale_changed");
            this.audioWaveforms_ShowLoudnessOverlayChanged = realm.Services.GetSubject<bool>("com.iris.audio_waveforms.show_loudness_overlay_changed");
            this.audioWaveforms_ShowLoudnessPanelChanged = realm.Services.GetSubject<bool>("com.iris.audio_waveforms.show_loudness_panel_changed");
            this.audioWaveforms_WaveformColor1Changed = realm.Services.GetSubject<Color>("com.iris.audio_waveforms.waveform_color1_changed");
            this.audioWaveforms_WaveformColor2Changed = realm.Services.GetSubject<Color>("com.iris.audio_waveforms.waveform_color2_changed");
            this.audioWaveforms_AutoStartLoudnessMeasurementChanged = realm.Services.GetSubject<bool>("com.iris.audio_waveforms.auto_start_loudness_measurement_changed");
            // The two scroll info topics use AudioWaveformScrollInfo, the type passed by the
            // controller's vertical and horizontal scroll events that are hooked below.
            this.audioWaveforms_VerticalScrollInfoChanged = realm.Services.GetSubject<AudioWaveformScrollInfo>("com.iris.audio_waveforms.vertical_scroll_info_changed");
            this.audioWaveforms_HorizontalScrollInfoChanged = realm.Services.GetSubject<AudioWaveformScrollInfo>("com.iris.audio_waveforms.horizontal_scroll_info_changed");
            // The two timeline error-logging flags are bound from appSet.data.timeline onto the
            // timeline monitor object.
            this.timeline_AssetsErrorsLogToTimeline_WaveformsChanged = realm.Services.GetSubject<bool>("com.iris.timeline.assets_errors_log_to_timeline_waveforms_changed");
            this.timeline_AssetsErrorsLogToTimeline_VectorscopeChanged = realm.Services.GetSubject<bool>("com.iris.timeline.assets_errors_log_to_timeline_vectorscope_changed");
            // The first display frame number is a long bound from
            // appSet.data.playback.firstFrameNumberForDisplay on the main monitor.
            this.firstFrameNumberForDisplayChanged = realm.Services.GetSubject<long>("com.iris.first_frame_number_for_display_changed");
            // The form type is nested in QCResultManager. Its value is bound from the annotation
            // project manager's qcResultManager.currentForm onto the main monitor.
            this.qcResultFormChanged = realm.Services.GetSubject<AnnotationProject.QCResultManager.QCResultManager.QCResult_Form>("com.iris.qc_result.form.changed");
            // Under the loudness prefix, "loudness_measurement" maps to the waveform measurement
            // fields and "output_" to the output ones. Keep the pairings if you rename anything.
            this.audioWaveformMeasurementPercentChanged = realm.Services.GetSubject<int>("com.iris.loudness.loudness_measurement_percent_changed");
            this.audioWaveformOutputMeasurementPercentChanged = realm.Services.GetSubject<int>("com.iris.loudness.output_loudness_measurement_percent_changed");
            this.assetAudioTrackLoudnessMeasurementPercentChanged = realm.Services.GetSubject<int>("com.iris.loudness.asset_audio_track_loudness_measurement_percent_changed");
            this.audioWaveformMeasurementCalculatingChanged = realm.Services.GetSubject<bool>("com.iris.loudness.loudness_measurement_calculating_changed");
            this.audioWaveformOutputMeasurementCalculatingChanged = realm.Services.GetSubject<bool>("com.iris.loudness.output_loudness_measurement_calculating_changed");
            this.assetAudioTrackLoudnessCalculatingChanged = realm.Services.GetSubject<bool>("com.iris.loudness.asset_audio_track_loudness_calculating_changed");
            // Input, output and asset audio track loudness each have a percent topic, a
            // calculating flag, a works collection and a work-result topic. The result topics take
            // the EventArgs type of the three alm result events attached at the end.
            this.loudnessMeasurementWorksChanged = realm.Services.GetSubject<IXVELIO.Object.ExObservableCollection<LoudnessMeasurementWork>>("com.iris.loudness.loudness_measurement_works_changed");
            this.loudnessMeasurementWorkResultChanged = realm.Services.GetSubject<AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs>("com.iris.loudness.loudness_measurement_work_result_changed");
            this.outputLoudnessMeasurementWorksChanged = realm.Services.GetSubject<IXVELIO.Object.ExObservableCollection<LoudnessMeasurementWork>>("com.iris.loudness.output_loudness_measurement_works_changed");
            this.outputLoudnessMeasurementWorkResultChanged = realm.Services.GetSubject<AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs>("com.iris.loudness.output_loudness_measurement_work_result_changed");
            this.assetAudioTrackLoudnessMeasurementWorksChanged = realm.Services.GetSubject<IXVELIO.Object.ExObservableCollection<LoudnessMeasurementWork>>("com.iris.loudness.asset_audio_track_loudness_measurement_works_changed");
            this.assetAudioTrackLoudnessMeasurementWorkResultChanged = realm.Services.GetSubject<AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs>("com.iris.loudness.asset_audio_track_loudness_measurement_work_result_changed");
            // The decimal place count and the custom configs are bound from
            // appSet.data.loudnessMonitor onto the audio loudness monitor object.
            this.loudnessDisplayValueDecimalPlaceCountChanged = realm.Services.GetSubject<int>("com.iris.loudness.display_value_decimal_place_count_changed");
            this.customLoudnessMeasurementConfigsChanged = realm.Services.GetSubject<IXVELIO.Object.ExObservableCollection<LoudnessMeasurementConfig>>("com.iris.loudness.custom_loudness_measurement_configs_changed");
            // The installed state is a nullable enum, so null is a valid message for both the
            // audio and the text detection API topics.
            this.languageDetectionAPIInstalledStateChanged = realm.Services.GetSubject<LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode?>("com.iris.language_detection_api_installed_state_changed");
            this.languageDetectionStateChanged = realm.Services.GetSubject<LanguageDetectionState>("com.iris.language_detection_state_changed");
            // The payload types of the two detection value topics are the EventArgs types of the
            // controller's two language detection events hooked below.
            this.languageDetectionValueChanged = realm.Services.GetSubject<LanguageDetectionInAssetMetadataChangedEventArgs>("com.iris.language_detection_value_changed");
            this.enableLanguageDetectChanged = realm.Services.GetSubject<bool>("com.iris.enable_language_detect");
            this.enableAudioTrackLoudnessMeasurementChanged = realm.Services.GetSubject<bool>("com.iris.enable_audio_track_loudness_measurement");
            this.textLanguageDetectionAPIInstalledStateChanged = realm.Services.GetSubject<LanguageDetectionManager.LanguageDetectionAPIInstalledState.StateCode?>("com.iris.text_language_detection_api_installed_state_changed");
            // The states list uses a type nested in AXPlayerController, so changes to that nested
            // type change this message format.
            this.externalSubtitlesLanguageDetectionStatesChanged = realm.Services.GetSubject<List<AXPlayerController.ExternalSubtitlesLanguageDetectionState>>("com.iris.external_subtitles_language_detection_states_changed");
            this.externalSubtitlesLanguageDetectionValueChanged = realm.Services.GetSubject<AXPlayerWrapper.ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs>("com.iris.external_subtitles_language_detection_value_changed");
            this.enableTextLanguageDetectChanged = realm.Services.GetSubject<bool>("com.iris.enable_text_language_detect");
            this.isExternalSubtitlesLanguageDetectionAllCompletedChanged = realm.Services.GetSubject<bool>("com.iris.is_external_subtitles_language_detection_all_completed_changed");
            // The track ids are nullable ulong, and null means no live track is selected for that
            // direction.
            this.liveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged = realm.Services.GetSubject<ulong?>("com.iris.live_loudness.current_loudness_measurement_work_track_id_for_input_changed");
            this.liveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged = realm.Services.GetSubject<ulong?>("com.iris.live_loudness.current_loudness_measurement_work_track_id_for_output_changed");
            // Availability is bound through apm.apiManager.notification.isAvailable on the
            // notification PropertyValueChangedMonitor at the end of the dispatcher block.
            this.notification_IsAvailableChanged = realm.Services.GetSubject<bool>("com.iris.notification_is_available_changed");
            // The payload is the whole Playlist object, mirrored from
            // PlaylistManager.Instance.currentPlaylist by the playlist monitor.
            this.playlist_CurrentPlaylistChanged = realm.Services.GetSubject<Playlist.Playlist>("com.iris.playlist.current_playlist_changed");
            this.audioWaveformLoadingDataChanged = realm.Services.GetSubject<bool>("com.iris.audio_waveform.loading_data_changed");
            // This topic sits under a webrtc prefix, unlike the other topics here.
            this.iaStreamingResolutionChanged = realm.Services.GetSubject<IrisCloud.ScalingForStreaming.StreamingResolution?>("com.iris.webrtc.streaming.resolution_changed");
            // Markers, display size and the loaded-file result have no binding in this
            // constructor. The after_file_loaded topic shares its name with the controller's
            // AfterLoadFileEvent hooked below.
            this.markersChanged = realm.Services.GetSubject<List<Data.Markers.Marker>>("com.iris.markers_changed");
            this.afterFileLoaded = realm.Services.GetSubject<LoadFileResultWithStats>("com.iris.after_file_loaded");
            // The open_file_dialog_settings topics follow the open-file monitor keys: embedded
            // audio comes from state settings browseAssets, and the four subtitle flags from
            // appSet.data.subtitle.
            this.enableEmbeddedAudioChanged = realm.Services.GetSubject<bool>("com.iris.open_file_dialog_settings.enable_embedded_audio_changed");
            this.enableSubtitlePreProcessingChanged = realm.Services.GetSubject<bool>("com.iris.open_file_dialog_settings.enable_subtitle_pre_processing_changed");
            this.enableSubtitlePreProcessingForVideoSourceFileChanged = realm.Services.GetSubject<bool>("com.iris.open_file_dialog_settings.enable_subtitle_pre_processing_for_video_source_file_changed");
            this.enableSubtitlesDeepScanChanged = realm.Services.GetSubject<bool>("com.iris.open_file_dialog_settings.enable_subtitles_deep_scan_changed");
            this.enableAutoLoadExternalSubtitleFilesChanged = realm.Services.GetSubject<bool>("com.iris.open_file_dialog_settings.enable_auto_load_external_subtitle_files_changed");
            this.displaySizeChanged = realm.Services.GetSubject<DisplaySize>("com.iris.display_size_changed");

            // Every event below is unsubscribed and then resubscribed. If the same handler is
            // already attached to a shared singleton, this stops it from being attached twice and
            // publishing every change twice.
            var sMgr = ShortcutKeyMappingSettingsManager.Instance;
            // Removing a handler that is not attached does nothing in C#, so on a first Publisher
            // the -= is harmless and the handler ends up attached exactly once.
            sMgr.PropertyChanged -= ShortcutKeyMappingSettingsManager_PropertyChanged;
            sMgr.PropertyChanged += ShortcutKeyMappingSettingsManager_PropertyChanged;

            // If axPlayerController is null, this line throws NullReferenceException after every
            // subject has already been created, and the constructor fails.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

            // The payload types of the language detection value topics and the external subtitles
            // value topic are the argument types of these two events.
            axPlayerController.LanguageDetectionInAssetMetadataChanged -= AxPlayerController_LanguageDetectionInAssetMetadataChanged;
            axPlayerController.LanguageDetectionInAssetMetadataChanged += AxPlayerController_LanguageDetectionInAssetMetadataChanged;

            axPlayerController.ExternalSubtitlesLanguageDetectionInAssetMetadataChanged -= AxPlayerController_ExternalSubtitlesLanguageDetectionInAssetMetadataChanged;
            axPlayerController.ExternalSubtitlesLanguageDetectionInAssetMetadataChanged += AxPlayerController_ExternalSubtitlesLanguageDetectionInAssetMetadataChanged;

            // The bindings below follow individual setting properties. AppSettingsApplied is a
            // separate controller event, attached to its own handler.
            axPlayerController.AppSettingsApplied -= AxPlayerController_AppSettingsApplied;
            axPlayerController.AppSettingsApplied += AxPlayerController_AppSettingsApplied;

            axPlayerController.PackageReaderAssetFileInformationChanged -= AxPlayerController_PackageReaderAssetFileInformationChanged;
            axPlayerController.PackageReaderAssetFileInformationChanged += AxPlayerController_PackageReaderAssetFileInformationChanged;

            axPlayerController.PackageReaderIMFPhotonValidationFinish -= AxPlayerController_PackageReaderIMFPhotonValidationFinish;
            axPlayerController.PackageReaderIMFPhotonValidationFinish += AxPlayerController_PackageReaderIMFPhotonValidationFinish;

            // The event is named for a loading message, while the subject above carries a loading
            // status object. The handler receives the event and the subject sets the published
            // type.
            axPlayerController.OpenAssetLoadingMessageChanged -= AxPlayerController_OpenAssetLoadingMessageChanged;
            axPlayerController.OpenAssetLoadingMessageChanged += AxPlayerController_OpenAssetLoadingMessageChanged;

            // The annotation events come from the controller's annotations member. If that member
            // is later replaced by another object, these handlers stay attached to the old one.
            axPlayerController.annotations.SyncedAnnotationEvent -= Annotations_SyncedAnnotationEvent;
            axPlayerController.annotations.SyncedAnnotationEvent += Annotations_SyncedAnnotationEvent;

            // Each annotation line reads axPlayerController.annotations again. If that member is
            // null, the first of these lines throws and no later event is attached.
            axPlayerController.annotations.SyncedDataDetectionsListEvent -= Annotations_SyncedDataDetectionsListEvent;
            axPlayerController.annotations.SyncedDataDetectionsListEvent += Annotations_SyncedDataDetectionsListEvent;

            axPlayerController.annotations.SyncedIAProjectsEvent -= Annotations_SyncedIAProjectsEvent;
            axPlayerController.annotations.SyncedIAProjectsEvent += Annotations_SyncedIAProjectsEvent;

            axPlayerController.annotations.SyncedIAWorkspaceSettingsEvent -= Annotations_SyncedIAWorkspaceSettingsEvent;
            axPlayerController.annotations.SyncedIAWorkspaceSettingsEvent += Annotations_SyncedIAWorkspaceSettingsEvent;

            axPlayerController.annotations.SyncedIATreeEvent -= Annotations_SyncedIATreeEvent;
            axPlayerController.annotations.SyncedIATreeEvent += Annotations_SyncedIATreeEvent;

            axPlayerController.annotations.ChangedProjectUsersEvent -= Annotations_ChangedProjectUsersEvent;
            axPlayerController.annotations.ChangedProjectUsersEvent += Annotations_ChangedProjectUsersEvent;

            // This event's handler is prefixed General_ rather than Annotations_ like the handlers
            // around it, so search for that name when tracing general messages.
            axPlayerController.annotations.ReceivedGeneralMessageEvent -= General_ReceivedAnnotationMessageEvent;
            axPlayerController.annotations.ReceivedGeneralMessageEvent += General_ReceivedAnnotationMessageEvent;

            axPlayerController.annotations.ReceivedAnnotationMessageEvent -= Annotations_ReceivedAnnotationMessageEvent;
            axPlayerController.annotations.ReceivedAnnotationMessageEvent += Annotations_ReceivedAnnotationMessageEvent;

            axPlayerController.annotations.ReceivedDataDetectionMessageEvent -= Annotations_ReceivedDataDetectionMessageEvent;
            axPlayerController.annotations.ReceivedDataDetectionMessageEvent += Annotations_ReceivedDataDetectionMessageEvent;

            axPlayerController.annotations.DeleteAnnotationsMessageEvent -= Annotations_DeleteAnnotationsMessageEvent;
            axPlayerController.annotations.DeleteAnnotationsMessageEvent += Annotations_DeleteAnnotationsMessageEvent;

            axPlayerController.annotations.CreatedWorkspaceEvent -= Annotations_CreatedWorkspaceEvent;
            axPlayerController.annotations.CreatedWorkspaceEvent += Annotations_CreatedWorkspaceEvent;

            axPlayerController.annotations.DeletedWorkspaceEvent -= Annotations_DeletedWorkspaceEvent;
            axPlayerController.annotations.DeletedWorkspaceEvent += Annotations_DeletedWorkspaceEvent;

            // The handler name ends in "1". That is the actual method name and must be used as
            // written.
            axPlayerController.annotations.ChangedCurrentWorkspaceEvent -= Annotations_ChangedCurrentWorkspaceEvent1;
            axPlayerController.annotations.ChangedCurrentWorkspaceEvent += Annotations_ChangedCurrentWorkspaceEvent1;

            // The EventArgs types of these two events are exactly the payload types of the two
            // asset error subjects created above.
            axPlayerController.assetsErrorsManager.VideoError_Waveforms_ErrorsChanged -= AssetsErrorsManager_VideoError_Waveforms_ErrorsChanged;
            axPlayerController.assetsErrorsManager.VideoError_Waveforms_ErrorsChanged += AssetsErrorsManager_VideoError_Waveforms_ErrorsChanged;

            axPlayerController.assetsErrorsManager.VideoError_Vectorscope_ErrorsChanged -= AssetsErrorsManager_VideoError_Vectorscope_ErrorsChanged;
            axPlayerController.assetsErrorsManager.VideoError_Vectorscope_ErrorsChanged += AssetsErrorsManager_VideoError_Vectorscope_ErrorsChanged;

            // These controller scroll events use handlers named AudioWaveforms_Changed..., not
            // AxPlayerController_..., so search by that name when tracing them.
            axPlayerController.AudioWaveformsVerticalScrollChanged -= AudioWaveforms_ChangedVerticalScrollInfo;
            axPlayerController.AudioWaveformsVerticalScrollChanged += AudioWaveforms_ChangedVerticalScrollInfo;

            axPlayerController.AudioWaveformsHorizontalScrollChanged -= AudioWaveforms_ChangedHorizontalScrollInfo;
            axPlayerController.AudioWaveformsHorizontalScrollChanged += AudioWaveforms_ChangedHorizontalScrollInfo;

            // AfterLoadFileEvent is the last controller event attached before the UI-thread work
            // starts.
            axPlayerController.AfterLoadFileEvent -= AxPlayerController_AfterLoadFileEvent;
            axPlayerController.AfterLoadFileEvent += AxPlayerController_AfterLoadFileEvent;

            // The DCP manager singleton is fetched outside the dispatcher lambda so that the
            // certificate and KDM bindings below can capture it.
            var dcpMgr = Code.DCP.Encryption.DCPManager.Instance();
            // WPF bindings and DependencyObjects must be created on the UI thread. Invoke is
            // synchronous, so every monitor field is set before the PropertyChanged hooks after
            // this block run. If this were BeginInvoke, those hooks would see null.
            WpfApplication.Current.Dispatcher.Invoke(() =>
			{
                // appSet is captured by the RegisterProperty callbacks near the end of this block,
                // so those callbacks use this same instance whenever they run.
                var appSet = AppSettingsManager.Instance;
                // The monitor object is a DependencyObject target. Each Binding mirrors a source
                // property into one of its dependency properties, and its PropertyChanged then
                // drives the publishes.
                monitorDependencyObject = new MonitorDependencyObject();

                // A Binding cannot be modified once it is in use, so a new Binding object is
                // created for every SetBinding rather than changing Source or Path on the previous
                // one.
                Binding binding = new Binding();
                binding.Source = axPlayerController;
                // The path is partly a literal string (".highlightType"). A rename of that member
                // does not fail to compile; the binding just goes quiet at runtime.
                binding.Path = new PropertyPath(nameof(axPlayerController.positionInfo) + ".highlightType");
                // The monitor handlers are attached only after Invoke returns, so any value a
                // binding sets on a monitor while this block runs is not passed to those handlers.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.positionHighlightTypeProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                // These binding paths use literal segments after nameof, so a rename of those
                // members is not caught by the compiler.
                binding.Path = new PropertyPath(nameof(axPlayerController.liveSubtitlesHandler) + ".dictReceivedSubtitleEventData");
                // The dictionary is mirrored by reference. Adding entries to the same dictionary
                // leaves the bound value unchanged; only a different dictionary assigned to
                // dictReceivedSubtitleEventData, with a change notification, updates the target.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.liveCaptionsChangedProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                // subtitleNumber and CurrentLiveSubtitleTrackType are read through the subtitles
                // member. If the controller reports a new subtitles object, both bindings re-read
                // from it.
                binding.Path = new PropertyPath(nameof(axPlayerController.subtitles) + ".subtitleNumber");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.subtitleNumberProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(nameof(axPlayerController.subtitles) + ".CurrentLiveSubtitleTrackType");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.liveSubtitleTrackTypeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                // Paths built with nameof on instance chains only check the names at compile time.
                // The binding resolves them again by reflection at runtime.
                binding.Path = new PropertyPath(nameof(appSet.data) + "." + 
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.noOfVisibleChannels));
                // nameof on a member chain yields only the last name. For example,
                // nameof(appSet.data.audioMeter) is "audioMeter", so the segments are joined with
                // dots to form "data.audioMeter.noOfVisibleChannels".
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterNumberVisibleChannelsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.visibleChannelStartNo));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterVisibleChannelStartNumberProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.audioSource));
                // audioMeter, audioPhaseMeter, loudnessMonitor and audioWaveforms each have their
                // own audioSource setting bound to their own monitor property, so the four sources
                // change independently.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterAudioSourceProperty, binding);


                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.general) + "." +
                                                nameof(appSet.data.general.useAudioSourceFromInput));
                // This flag comes from the general group, apart from the per-tool audio sources.
                // Its setting name and topic name both say use audio source from input.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.useAudioSourceFromInputProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.showGraticules));
                // The setting is showGraticules, the target property is showGraticuleProperty, and
                // the subject field is waveformShowGraticlesChanged. Each name must be used
                // exactly as written where it appears.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.showGraticuleProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.threshold) + "." +
                                                nameof(appSet.data.audioMeter.threshold.red));
                // This path goes four levels deep, so a replaced audioMeter or threshold object is
                // followed as long as each one raises PropertyChanged for the member that changed.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterThresholdRedProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.threshold) + "." +
                                                nameof(appSet.data.audioMeter.threshold.yellow));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterThresholdYellowProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.eotfModeGraphCombined));
                // The combined flag and the graph type are separate bindings on the same waveforms
                // group, matching the is_combined and eotf_mode_graph_type_changed topics.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.waveEotfModeGraphCombinedProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.eotfModeGraphType));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.waveformEotfModeGraphTypeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioPhaseMeter) + "." +
                                                nameof(appSet.data.audioPhaseMeter.audioSource));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioPhaseMeterAudioSourceProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.subtitle) + "." +
                                                nameof(appSet.data.subtitle.enableAutoLoadExternalSubtitleFiles));
                // This setting is bound twice: here on the main monitor, and again on the
                // open-file monitor at the end of the block. One change can therefore reach both
                // monitors.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.general) + "." +
                                                nameof(appSet.data.general.enableAudioTracksMultiSelection));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.appSettingsGeneralEnableAudioTracksMultiSelectionProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.general) + "." +
                                                nameof(appSet.data.general.closeDialogAfterSearchTimecode));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.appSettingsGeneralCloseDialogAfterSearchTimecodeProperty, binding);

                binding = new Binding();
                // This binding repeats AppSettingsManager.Instance instead of using appSet. Both
                // refer to the same singleton at this point.
                binding.Source = AppSettingsManager.Instance;
                binding.Path = new PropertyPath(nameof(AppSettingsManager.Instance.data) + "." +
                                                nameof(AppSettingsManager.Instance.data.audioMeter) + "." +
                                                nameof(AppSettingsManager.Instance.data.audioMeter.dbValueMode));
                // dbValueMode feeds the calculation mode property, whose subject uses
                // AudioMeterDBValueMode as its payload type.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterCalculationModeProperty, binding);

                binding = new Binding();
                // StateSettingsManager holds UI state that is separate from the app settings. Peak
                // display and manual peak hold are bound from there, not from appSet.
                binding.Source = StateSettingsManager.Instance;
                binding.Path = new PropertyPath(nameof(StateSettingsManager.Instance.data) + "." +
                                                nameof(StateSettingsManager.Instance.data.audioMeter) + "." +
                                                nameof(StateSettingsManager.Instance.data.audioMeter.ShowPeak));
                // These paths use the PascalCase members of the state settings audioMeter data.
                // nameof keeps the strings equal to those member names at compile time.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterShowPeakProperty, binding);

                binding = new Binding();
                binding.Source = StateSettingsManager.Instance;
                binding.Path = new PropertyPath(nameof(StateSettingsManager.Instance.data) + "." +
                                                nameof(StateSettingsManager.Instance.data.audioMeter) + "." +
                                                nameof(StateSettingsManager.Instance.data.audioMeter.EnableManualPeakHold));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterManualPeakProperty, binding);

                binding = new Binding();
                binding.Source = AppSettingsManager.Instance;
                binding.Path = new PropertyPath(nameof(AppSettingsManager.Instance.data) + "." +
                                                nameof(AppSettingsManager.Instance.data.audioMeter) + "." +
                                                nameof(AppSettingsManager.Instance.data.audioMeter.orientation));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterOrientationProperty, binding);

                binding = new Binding();
                binding.Source = StateSettingsManager.Instance;
                binding.Path = new PropertyPath(
                                    nameof(StateSettingsManager.Instance.data) + "." +
                                    nameof(StateSettingsManager.Instance.data.audioMixer) + "." +
                                    nameof(StateSettingsManager.Instance.data.audioMixer.ListenMixingsOnly));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMixerListenMixingOnlyProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                    nameof(axPlayerController.currentAudioTracksInfo) + "." +
                                    nameof(axPlayerController.currentAudioTracksInfo.tracks));
                // The path ends at the tracks member, not the AudioTracksInfo object, so this
                // target changes when tracks or currentAudioTracksInfo is replaced with a change
                // notification.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioTracksInfoProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                    nameof(axPlayerController.currentTimecodeTracksInfo) + "." +
                                    nameof(axPlayerController.currentTimecodeTracksInfo.tracks));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timecodeTracksInfoProperty, binding);

                binding = new Binding();
                binding.Source = AppSettingsManager.Instance;
                binding.Path = new PropertyPath(
                                        nameof(AppSettingsManager.Instance.data) + "." +
                                        nameof(AppSettingsManager.Instance.data.loudnessMonitor));
                // This binding targets the whole loudnessMonitor object, so only a replaced
                // object, with notification, changes it. Edits to its members are seen only by
                // narrower bindings such as seriesConfigs and audioSource.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.loudnessMonitorSettingsProperty, binding);

                binding = new Binding();
                binding.Source = alm;
                binding.Path = new PropertyPath(
                                        nameof(alm.currentLoudnessProfile));
                // alm is the manager reference stored at the start of the constructor.
                // currentLoudnessProfile is resolved on it by reflection at runtime, like every
                // other path.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.loudnessProfileProperty, binding);

                binding = new Binding();
                binding.Source = AppSettingsManager.Instance;
                binding.Path = new PropertyPath(
                                        nameof(AppSettingsManager.Instance.data) + "." +
                                        nameof(AppSettingsManager.Instance.data.loudnessMonitor) + "." +
                                        nameof(AppSettingsManager.Instance.data.loudnessMonitor.seriesConfigs));
                // seriesConfigs is bound by reference, so adding or removing items inside the
                // collection does not by itself set a new value on this target.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.loudnessSeriesConfigProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.loudnessMonitor) + "." +
                                                nameof(appSet.data.loudnessMonitor.audioSource));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioLoudnessMonitorAudioSourceProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioPhaseMeter) + "." +
                                                nameof(appSet.data.audioPhaseMeter.showInLogScale));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioPhaseMeterShowDBScaleProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.annotations) + "." +
                                                nameof(appSet.data.annotations.showPriorityNumbers));
                // Priority numbers and annotation markers are two bool flags from the annotations
                // settings group, each mirrored into its own monitor property.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.showPriorityNumbersChangedProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.annotations) + "." +
                                                nameof(appSet.data.annotations.showAnnotationMarkers));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.showAnnotationMarkersChangedProperty, binding);


                // A MultiBinding joined to a converter that returns a new object gives a fresh
                // value every time any input changes. That forces a property change, and so a
                // publish, even when the combined contents look equal.
                MultiBinding multiBinding = new MultiBinding();
                // The first input is the asset metadata object itself. A replacement of it, with a
                // change notification, re-runs the converter and so changes the target.
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = axPlayerController,
                    Path = new PropertyPath(nameof(axPlayerController.assetMetadata)),
                });
                // The two ValidationManager inputs read the singleton through Instance each time.
                // A change of currentTemplate or audioValidated also re-runs the converter.
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = ValidationManager.Instance,
                    Path = new PropertyPath(nameof(ValidationManager.Instance.currentTemplate)),
                });
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = ValidationManager.Instance,
                    Path = new PropertyPath(nameof(ValidationManager.Instance.audioValidated)),
                });
                // Without this converter, replacing an input with an equal value could produce no
                // change notification on the target.
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                // A MultiBinding cannot be applied without a converter, so Converter is always
                // assigned before each MultiBinding is passed to SetBinding.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.assetMetadataValidationDatasChangedProperty, multiBinding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(
                                        nameof(appSet.data) + "." +
                                        nameof(appSet.data.hdr) + "." +
                                        nameof(appSet.data.hdr.applyMode));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.hdrApplyModeProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.dolbyVisionMgr) + "." +
                                        nameof(axPlayerController.dolbyVisionMgr.SelectedTargetDisplay));
                // SelectedTargetDisplay is bound as is into the monitor property. The subject
                // created for it carries an int? id, so the value is not sent as the raw bound
                // object.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.dolbyVisionSelectedTargetDisplayProperty, binding);

                // A single-input MultiBinding is used so the target is refreshed with a new object
                // every time the flag changes.
                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = axPlayerController,
                    Path = new PropertyPath(nameof(axPlayerController.assetMetadataAudioExtraMetadataChanged)),
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.assetMetadataAudioExtraMetadataProperty, multiBinding);

                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = appSet,
                    Path = new PropertyPath(
                            nameof(appSet.data) + "." +
                            nameof(appSet.data.general) + "." +
                            nameof(appSet.data.general.defaultBkgColor))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.playerDefaultBkgColorChangedProperty, multiBinding);

                // Binding to Data and also to Data.DataChanged republishes the timeline both when
                // Data is replaced and when its content changes in place.
                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = axPlayerController,
                    Path = new PropertyPath(nameof(axPlayerController.timelineManager) + "." +
                                            nameof(axPlayerController.timelineManager.Data))
                });
                // The second input goes one level deeper than the first, to DataChanged, so both
                // inputs depend on timelineManager and Data being non-null to resolve.
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = axPlayerController,
                    Path = new PropertyPath(nameof(axPlayerController.timelineManager) + "." +
                                            nameof(axPlayerController.timelineManager.Data) + "." +
                                            nameof(axPlayerController.timelineManager.Data.DataChanged))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineDataChangedProperty, multiBinding);


                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.assetMetadata) + "." +
                                        nameof(axPlayerController.assetMetadata.dolby) + "." +
                                        nameof(axPlayerController.assetMetadata.dolby.dolbyVision) + "." +
                                        nameof(axPlayerController.assetMetadata.dolby.dolbyVision.AdjustedFrameOffset));
                // Four objects lie on this path. A null at any level leaves the target at its
                // default until the whole chain resolves again.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.dolbyVisionMetadataAdjustedFrameOffsetChangedProperty, binding);

                // vMgr is a local name for ValidationManager.Instance. The earlier asset-metadata
                // MultiBinding reads the same singleton through Instance.
                ValidationManager vMgr = ValidationManager.Instance;

                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = vMgr,
                    Path = new PropertyPath(nameof(vMgr.sortedOnlineTemplateList)),
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.assetMetadataTemplatesChangedProperty, multiBinding);

                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = vMgr,
                    Path = new PropertyPath(nameof(vMgr.currentTemplate)),
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                // The selected template is watched as the whole currentTemplate reference, while
                // its subject carries an int? id.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.assetMetadataSelectedTemplateChangedProperty, multiBinding);

                // The annotation project manager comes from the host manager. Its sub-managers are
                // binding sources for the QC, workspace and notification monitors.
                var apm = wampHostManager.annotationProjectManager;

                // If annotationProjectManager is null, reading apm.qcReportManager throws
                // NullReferenceException inside Invoke, and Dispatcher.Invoke rethrows it to this
                // constructor.
                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = apm.qcReportManager,
                    Path = new PropertyPath(nameof(apm.qcReportManager.currentQCReportConfig) + "." +
                                            nameof(apm.qcReportManager.currentQCReportConfig.ReportEntries))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.projectGenerateQCReportEntriesChangedProperty, multiBinding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.annotations) + "." +
                                        nameof(axPlayerController.annotations.annotationID));
                // annotationID and the five bindings after it all go through
                // axPlayerController.annotations, so they follow whatever object that member
                // refers to when each binding resolves.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.annotationIDAtCurrentPosChangedProperty, binding);


                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.annotations) + "." +
                                        nameof(axPlayerController.annotations.standardAnnotationsAtSamePosition));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.standardAnnotationsAtSamePositionChangedProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.annotations) + "." +
                                        nameof(axPlayerController.annotations.currentProject));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.currentProjectChangedProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.annotations) + "." +
                                        nameof(axPlayerController.annotations.CurrentAnnotationTabID));
                // CurrentAnnotationTabID is the source for selectedAnnotationIDChangedProperty.
                // Its subject carries the value as a long.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.selectedAnnotationIDChangedProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.annotations) + "." +
                                        nameof(axPlayerController.annotations.projectIDOfMissingThumbnail));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.projectIDOfMissingThumbnailProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.annotations) + "." +
                                        nameof(axPlayerController.annotations.dataDetectionID));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.selectedDataDetectionIDChangedProperty, binding);

                binding = new Binding();
                binding.Source = axPlayerController;
                binding.Path = new PropertyPath(
                                        nameof(axPlayerController.logHandler) + "." +
                                        nameof(axPlayerController.logHandler.lastLog));
                // lastLog is one property, so the monitor mirrors one entry at a time. A later
                // entry that is the same object reference does not change the target.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.logMessageReceivedProperty, binding);

                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = apm.workspaceManager,
                    Path = new PropertyPath(nameof(apm.workspaceManager.currentWorkspace) + "." +
                                            nameof(apm.workspaceManager.currentWorkspace.WorkspaceSettings) + "." +
                                            nameof(apm.workspaceManager.currentWorkspace.WorkspaceSettings.colorCodesDescriptions))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.workspaceSettingsColorCodesDescriptionsChangedProperty, multiBinding);

                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = axPlayerController,
                    Path = new PropertyPath(nameof(axPlayerController.dolbyVisionStreamMgr) + "." +
                                                nameof(axPlayerController.dolbyVisionStreamMgr.SelectedOutputMode))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.dolbyVisionStreamSelectedOutputModeChangedProperty, multiBinding);

                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = dcpMgr,
                    Path = new PropertyPath(nameof(dcpMgr.data) + "." +
                                                nameof(dcpMgr.data.certMgr) + "." +
                                                nameof(dcpMgr.data.certMgr.certificate))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.dcpManagerCertificateChangedProperty, multiBinding);

                // KDM list, decrypting state and a change flag are combined, so any of the three
                // republishes the KDM payload.
                multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = dcpMgr,
                    Path = new PropertyPath(
                                nameof(dcpMgr.data) + "." +
                                nameof(dcpMgr.data.kdms) + "." +
                                nameof(dcpMgr.data.kdms.kdms))
                });
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = dcpMgr,
                    Path = new PropertyPath(
                                nameof(dcpMgr.data) + "." +
                                nameof(dcpMgr.data.kdms) + "." +
                                nameof(dcpMgr.data.kdms.kdmDecrypting))
                });
                multiBinding.Bindings.Add(new Binding()
                {
                    Source = dcpMgr,
                    Path = new PropertyPath(
                                nameof(dcpMgr.data) + "." +
                                nameof(dcpMgr.data.kdms) + "." +
                                nameof(dcpMgr.data.kdms.kdmChanged))
                });
                multiBinding.Converter = new Object_ReturnNewObject_MultiValueConverter();
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.dcpManagerKdmsChangedProperty, multiBinding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(
                                    nameof(appSet.data) + "." +
                                    nameof(appSet.data.playback) + "." +
                                    nameof(appSet.data.playback.firstFrameNumberForDisplay));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.firstFrameNumberForDisplayProperty, binding);

                // Each tool gets its own monitor object, so its PropertyChanged handler only has
                // to route that tool's properties to its topics.
                videoToolbar_MonitorDependencyObject = new VideoToolbar_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = StateSettingsManager.Instance;
                binding.Path = new PropertyPath(
                                    nameof(StateSettingsManager.Instance.data) + "." +
                                    nameof(StateSettingsManager.Instance.data.videoToolbar) + "." +
                                    nameof(StateSettingsManager.Instance.data.videoToolbar.isVisible));
                BindingOperations.SetBinding(videoToolbar_MonitorDependencyObject, VideoToolbar_MonitorDependencyObject.isVisibleProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(
                                    nameof(appSet.data) + "." +
                                    nameof(appSet.data.general) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings.showLineRangeMarkers));
                // The toolbar line-range values read general.videoTools_CommonSettings. The
                // waveforms, vectorscope and spectrascope groups bind their own lineRange values
                // next to a sync flag named after these common settings.
                BindingOperations.SetBinding(videoToolbar_MonitorDependencyObject, VideoToolbar_MonitorDependencyObject.showLineRangeMarkersProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(
                                    nameof(appSet.data) + "." +
                                    nameof(appSet.data.general) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings.lineRangeMode));
                BindingOperations.SetBinding(videoToolbar_MonitorDependencyObject, VideoToolbar_MonitorDependencyObject.lineRangeModeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(
                                    nameof(appSet.data) + "." +
                                    nameof(appSet.data.general) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings.lineRangeStart));
                BindingOperations.SetBinding(videoToolbar_MonitorDependencyObject, VideoToolbar_MonitorDependencyObject.lineRangeStartProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(
                                    nameof(appSet.data) + "." +
                                    nameof(appSet.data.general) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings) + "." +
                                    nameof(appSet.data.general.videoTools_CommonSettings.lineRangeEnd));
                BindingOperations.SetBinding(videoToolbar_MonitorDependencyObject, VideoToolbar_MonitorDependencyObject.lineRangeEndProperty, binding);

                // Each per-tool monitor is created just before its own bindings, so no SetBinding
                // targets a monitor field that is still null.
                waveforms_MonitorDependencyObject = new Waveforms_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.showErrors));
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.showErrorsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.errorBlackThresholdPerecent));
                // The black and white thresholds are doubles, and so are their subjects, so
                // fractional percentages pass through unchanged.
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.errorBlackThresholdPerecentProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.errorWhiteThresholdPerecent));
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.errorWhiteThresholdPerecentProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.lineRangeSyncFromVideoToolsCommonSettings));
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeSyncFromVideoToolsCommonSettingsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.lineRangeMode));
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeModeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.lineRangeStart));
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeStartProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.waveforms) + "." +
                                                nameof(appSet.data.waveforms.lineRangeEnd));
                BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeEndProperty, binding);

                vectorscope_MonitorDependencyObject = new Vectorscope_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.vectorscope) + "." +
                                                nameof(appSet.data.vectorscope.showErrors));
                BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.showErrorsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.vectorscope) + "." +
                                                nameof(appSet.data.vectorscope.errorThresholdPerecent));
                BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.errorThresholdPerecentProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.vectorscope) + "." +
                                                nameof(appSet.data.vectorscope.lineRangeSyncFromVideoToolsCommonSettings));
                BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeSyncFromVideoToolsCommonSettingsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.vectorscope) + "." +
                                                nameof(appSet.data.vectorscope.lineRangeMode));
                BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeModeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.vectorscope) + "." +
                                                nameof(appSet.data.vectorscope.lineRangeStart));
                BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeStartProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.vectorscope) + "." +
                                                nameof(appSet.data.vectorscope.lineRangeEnd));
                BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeEndProperty, binding);

                // Only the sync flag and the line-range settings are bound for the spectrascope.
                // No error display or threshold value is bound for it here.
                spectrascope_MonitorDependencyObject = new Spectrascope_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.spectrascope) + "." +
                                                nameof(appSet.data.spectrascope.lineRangeSyncFromVideoToolsCommonSettings));
                BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeSyncFromVideoToolsCommonSettingsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.spectrascope) + "." +
                                                nameof(appSet.data.spectrascope.lineRangeMode));
                BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeModeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.spectrascope) + "." +
                                                nameof(appSet.data.spectrascope.lineRangeStart));
                BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeStartProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.spectrascope) + "." +
                                                nameof(appSet.data.spectrascope.lineRangeEnd));
                BindingOperations.SetBinding(spectrascope_MonitorDependencyObject, Spectrascope_MonitorDependencyObject.lineRangeEndProperty, binding);

                audioMeter_MonitorDependencyObject = new AudioMeter_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.rangeMax));
                BindingOperations.SetBinding(audioMeter_MonitorDependencyObject, AudioMeter_MonitorDependencyObject.rangeMaxProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.rangeMin));
                BindingOperations.SetBinding(audioMeter_MonitorDependencyObject, AudioMeter_MonitorDependencyObject.rangeMinProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioMeter) + "." +
                                                nameof(appSet.data.audioMeter.rangeStep));
                BindingOperations.SetBinding(audioMeter_MonitorDependencyObject, AudioMeter_MonitorDependencyObject.rangeStepProperty, binding);

                audioRouting_MonitorDependencyObject = new AudioRouting_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioRouting) + "." +
                                                nameof(appSet.data.audioRouting.pageSize));
                BindingOperations.SetBinding(audioRouting_MonitorDependencyObject, AudioRouting_MonitorDependencyObject.pageSizeProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioRouting) + "." +
                                                nameof(appSet.data.audioRouting.pageNo));
                BindingOperations.SetBinding(audioRouting_MonitorDependencyObject, AudioRouting_MonitorDependencyObject.pageNoProperty, binding);

                audioWaveforms_MonitorDependencyObject = new AudioWaveforms_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.levelRangeMax));
                // The source property is levelRangeMax/levelRangeMin, but it is published as
                // rangeMax/rangeMin.
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.rangeMaxProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.levelRangeMin));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.rangeMinProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.audioSource));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.audioSourceProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.showInLogScale));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.showInLogScaleProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.showLoudnessOverlay));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.showLoudnessOverlayProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.showLoudnessPanel));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.showLoudnessPanelProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.waveformColor1));
                // The two waveform colours are separate bindings, matching the separate color1 and
                // color2 Color topics.
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.waveformColor1Property, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.waveformColor2));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.waveformColor2Property, binding);

                binding = new Binding();
                binding.Source = appSet;
                // The source property name is spelled "Loudenss". The nameof call must follow that
                // spelling to compile.
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.audioWaveforms) + "." +
                                                nameof(appSet.data.audioWaveforms.autoStartLoudenssMeasurement));
                BindingOperations.SetBinding(audioWaveforms_MonitorDependencyObject, AudioWaveforms_MonitorDependencyObject.autoStartLoudnessMeasurementProperty, binding);

                timeline_MonitorDependencyObject = new Timeline_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.timeline) + "." +
                                                nameof(appSet.data.timeline.assetsErrorsLogToTimeline_Waveforms));
                BindingOperations.SetBinding(timeline_MonitorDependencyObject, Timeline_MonitorDependencyObject.assetsErrorsLogToTimeline_WaveformsProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.timeline) + "." +
                                                nameof(appSet.data.timeline.assetsErrorsLogToTimeline_Vectorscope));
                BindingOperations.SetBinding(timeline_MonitorDependencyObject, Timeline_MonitorDependencyObject.assetsErrorsLogToTimeline_VectorscopeProperty, binding);

                // These subtitle bindings go to the main monitorDependencyObject, not to a
                // per-tool monitor, so monitorDependencyObject_PropertyChanged routes them.
                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.subtitle) + "." +
                                                nameof(appSet.data.subtitle.useCTCtimecode));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.subtitlesUseCTCTimecodeChangedProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.subtitle) + "." +
                                                nameof(appSet.data.subtitle.overrideSCCFrameRate));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.overrideSCCFrameRateChangedProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.subtitle) + "." +
                                                nameof(appSet.data.subtitle.applyPreRoll));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.applyPreRollChangedProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.subtitle) + "." +
                                                nameof(appSet.data.subtitle.preRollValue));
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.preRollValueChangedProperty, binding);

                binding = new Binding();
                binding.Source = apm.qcResultManager;
                binding.Path = new PropertyPath(nameof(apm.qcResultManager.currentForm));
                // currentForm is bound onto the main monitor, while the QC report readiness flag
                // just below gets its own QC report monitor object.
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.qcResultFormProperty, binding);

                // The three work collections are bound by reference. Per-work results are not
                // bound at all; they come through the alm result events attached after Invoke.
                audioLoudness_MonitorDependencyObject = new AudioLoudness_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = alm;
                binding.Path = new PropertyPath(nameof(alm.loudnessMeasurementWorks));
                BindingOperations.SetBinding(audioLoudness_MonitorDependencyObject, AudioLoudness_MonitorDependencyObject.loudnessMeasurementWorksProperty, binding);

                binding = new Binding();
                binding.Source = alm;
                binding.Path = new PropertyPath(nameof(alm.outputLoudnessMeasurementWorks));
                BindingOperations.SetBinding(audioLoudness_MonitorDependencyObject, AudioLoudness_MonitorDependencyObject.outputLoudnessMeasurementWorksProperty, binding);

                binding = new Binding();
                binding.Source = alm;
                binding.Path = new PropertyPath(nameof(alm.assetAudioTrackLoudnessMeasurementWorks));
                BindingOperations.SetBinding(audioLoudness_MonitorDependencyObject, AudioLoudness_MonitorDependencyObject.assetAudioTrackLoudnessMeasurementWorksProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.loudnessMonitor) + "." +
                                                nameof(appSet.data.loudnessMonitor.displayValueDecimalPlaceCount));
                BindingOperations.SetBinding(audioLoudness_MonitorDependencyObject, AudioLoudness_MonitorDependencyObject.displayValueDecimalPlaceCountProperty, binding);

                binding = new Binding();
                binding.Source = appSet;
                binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                nameof(appSet.data.loudnessMonitor) + "." +
                                                nameof(appSet.data.loudnessMonitor.CustomLoudnessMeasurementConfigs));
                BindingOperations.SetBinding(audioLoudness_MonitorDependencyObject, AudioLoudness_MonitorDependencyObject.customLoudnessMeasurementConfigsProperty, binding);

                liveLoudness_MonitorDependencyObject = new LiveLoudness_MonitorDependencyObject();

                binding = new Binding();
                binding.Source = alm;
                // The input and output track ids are separate bindings on alm, so each direction
                // changes on its own.
                binding.Path = new PropertyPath(nameof(alm.currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput));
                BindingOperations.SetBinding(liveLoudness_MonitorDependencyObject, LiveLoudness_MonitorDependencyObject.currentLoudnessMeasurementWorkTrackIDForLiveData_ForInputProperty, binding);

                binding = new Binding();
                binding.Source = alm;
                binding.Path = new PropertyPath(nameof(alm.currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput));
                BindingOperations.SetBinding(liveLoudness_MonitorDependencyObject, LiveLoudness_MonitorDependencyObject.currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputProperty, binding);

                qcReport_MonitorDependencyObject = new QCReport_MonitorDependencyObject();

                binding = new Binding();
                // This binding reads wampHostManager.annotationProjectManager again instead of
                // using the apm local taken earlier in the block.
                binding.Source = wampHostManager.annotationProjectManager.qcReportManager;
                binding.Path = new PropertyPath(nameof(wampHostManager.annotationProjectManager.qcReportManager.AllDataIsReady));
                BindingOperations.SetBinding(qcReport_MonitorDependencyObject, QCReport_MonitorDependencyObject.allDataIsReadyProperty, binding);


                // PropertyValueChangedMonitor registers each property with a callback that binds
                // it. The Binding is created inside that callback at registration time.
                notification_MonitorDependencyObject = new PropertyValueChangedMonitor<NotificationProperty>();
                // The callback receives the dependency property and the target object, and
                // attaches the binding to that pair, so the monitor decides which property object
                // the binding goes onto.
                notification_MonitorDependencyObject.RegisterProperty(NotificationProperty.IsAvailable, typeof(bool),
                    (dp, obj) =>
                    {
                        // This reassigns the captured outer binding variable. That is harmless
                        // only while each callback builds and attaches its own binding straight
                        // away.
                        binding = new Binding();
                        // apm is the local captured from the outer lambda, so this binding uses
                        // the manager read when the block started, not a fresh read.
                        binding.Source = apm;
                        binding.Path = new PropertyPath(
                                        nameof(apm.apiManager) + "." +
                                        nameof(apm.apiManager.notification) + "." +
                                        nameof(apm.apiManager.notification.isAvailable));
                        BindingOperations.SetBinding(obj, dp, binding);
                    });

                playlist_MonitorDependencyObject = new PropertyValueChangedMonitor<PlaylistProperty>();
                // The registered value type, Playlist.Playlist, matches the payload type of the
                // current playlist subject.
                playlist_MonitorDependencyObject.RegisterProperty(PlaylistProperty.CurrentPlaylist, typeof(Playlist.Playlist),
                    (dp, obj) =>
                    {
                        binding = new Binding();
                        binding.Source = PlaylistManager.Instance;
                        binding.Path = new PropertyPath(nameof(PlaylistManager.Instance.currentPlaylist));
                        BindingOperations.SetBinding(obj, dp, binding);
                    });

                // stateSet is taken once outside the callbacks. Only the embedded audio key reads
                // it; the four subtitle keys read appSet.
                var stateSet = StateSettingsManager.Instance;
                // One monitor instance, keyed by OpenFileStateSettingsProperty, holds all five
                // open-file values, so one PropertyValueChanged handler receives all of them.
                openFileStateSettings_MonitorDependencyObject = new PropertyValueChangedMonitor<OpenFileStateSettingsProperty>();
                openFileStateSettings_MonitorDependencyObject.RegisterProperty(OpenFileStateSettingsProperty.EnableEmbeddedAudio, typeof(bool),
                    (dp, obj) =>
                    {
                        binding = new Binding();
                        binding.Source = stateSet;
                        binding.Path = new PropertyPath(nameof(stateSet.data) + "." +
                                                        nameof(stateSet.data.browseAssets) + "." +
                                                        nameof(stateSet.data.browseAssets.enableEmbeddedAudio));
                        BindingOperations.SetBinding(obj, dp, binding);
                    });

                openFileStateSettings_MonitorDependencyObject.RegisterProperty(OpenFileStateSettingsProperty.EnableSubtitlePreProcessing, typeof(bool),
                    (dp, obj) =>
                    {
                        binding = new Binding();
                        binding.Source = appSet;
                        binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                        nameof(appSet.data.subtitle) + "." +
                                                        nameof(appSet.data.subtitle.enableSubtitlePreProcessing));
                        BindingOperations.SetBinding(obj, dp, binding);
                    });

                openFileStateSettings_MonitorDependencyObject.RegisterProperty(OpenFileStateSettingsProperty.EnableSubtitlePreProcessingForVideoSourceFile, typeof(bool),
                    (dp, obj) =>
                    {
                        binding = new Binding();
                        binding.Source = appSet;
                        binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                        nameof(appSet.data.subtitle) + "." +
                                                        nameof(appSet.data.subtitle.enableSubtitlePreProcessingForVideoSourceFile));
                        BindingOperations.SetBinding(obj, dp, binding);
                    });

                openFileStateSettings_MonitorDependencyObject.RegisterProperty(OpenFileStateSettingsProperty.EnableSubtitlesDeepScan, typeof(bool),
                    (dp, obj) =>
                    {
                        binding = new Binding();
                        binding.Source = appSet;
                        binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                        nameof(appSet.data.subtitle) + "." +
                                                        nameof(appSet.data.subtitle.deepScan));
                        // The source for the EnableSubtitlesDeepScan key is the setting deepScan.
                        // The names differ, so trace this value by its key rather than by the
                        // setting name.
                        BindingOperations.SetBinding(obj, dp, binding);
                    });

                openFileStateSettings_MonitorDependencyObject.RegisterProperty(OpenFileStateSettingsProperty.EnableAutoLoadExternalSubtitleFiles, typeof(bool),
                    (dp, obj) =>
                    {
                        binding = new Binding();
                        binding.Source = appSet;
                        binding.Path = new PropertyPath(nameof(appSet.data) + "." +
                                                        nameof(appSet.data.subtitle) + "." +
                                                        nameof(appSet.data.subtitle.enableAutoLoadExternalSubtitleFiles));
                        BindingOperations.SetBinding(obj, dp, binding);
                    });
            });

            // These subscriptions depend on the synchronous Invoke above having created every
            // monitor object.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            // The main monitor carries every property bound onto monitorDependencyObject in the
            // block above, so this one handler receives all of those changes.
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;

            videoToolbar_MonitorDependencyObject.PropertyChanged -= VideoToolbar_MonitorDependencyObject_PropertyChanged;
            videoToolbar_MonitorDependencyObject.PropertyChanged += VideoToolbar_MonitorDependencyObject_PropertyChanged;

            waveforms_MonitorDependencyObject.PropertyChanged -= Waveforms_MonitorDependencyObject_PropertyChanged;
            waveforms_MonitorDependencyObject.PropertyChanged += Waveforms_MonitorDependencyObject_PropertyChanged;

            vectorscope_MonitorDependencyObject.PropertyChanged -= Vectorscope_MonitorDependencyObject_PropertyChanged;
            vectorscope_MonitorDependencyObject.PropertyChanged += Vectorscope_MonitorDependencyObject_PropertyChanged;

            spectrascope_MonitorDependencyObject.PropertyChanged -= Spectrascope_MonitorDependencyObject_PropertyChanged;
            spectrascope_MonitorDependencyObject.PropertyChanged += Spectrascope_MonitorDependencyObject_PropertyChanged;

            audioMeter_MonitorDependencyObject.PropertyChanged -= AudioMeter_MonitorDependencyObject_PropertyChanged;
            audioMeter_MonitorDependencyObject.PropertyChanged += AudioMeter_MonitorDependencyObject_PropertyChanged;

            audioRouting_MonitorDependencyObject.PropertyChanged -= AudioRouting_MonitorDependencyObject_PropertyChanged;
            audioRouting_MonitorDependencyObject.PropertyChanged += AudioRouting_MonitorDependencyObject_PropertyChanged;

            audioWaveforms_MonitorDependencyObject.PropertyChanged -= AudioWaveforms_MonitorDependencyObject_PropertyChanged;
            audioWaveforms_MonitorDependencyObject.PropertyChanged += AudioWaveforms_MonitorDependencyObject_PropertyChanged;

            timeline_MonitorDependencyObject.PropertyChanged -= Timeline_MonitorDependencyObject_PropertyChanged;
            timeline_MonitorDependencyObject.PropertyChanged += Timeline_MonitorDependencyObject_PropertyChanged;

            audioLoudness_MonitorDependencyObject.PropertyChanged -= AudioLoudness_MonitorDependencyObject_PropertyChanged;
            audioLoudness_MonitorDependencyObject.PropertyChanged += AudioLoudness_MonitorDependencyObject_PropertyChanged;

            liveLoudness_MonitorDependencyObject.PropertyChanged -= LiveLoudness_MonitorDependencyObject_PropertyChanged;
            liveLoudness_MonitorDependencyObject.PropertyChanged += LiveLoudness_MonitorDependencyObject_PropertyChanged;

            qcReport_MonitorDependencyObject.PropertyChanged -= QcReport_MonitorDependencyObject_PropertyChanged;
            qcReport_MonitorDependencyObject.PropertyChanged += QcReport_MonitorDependencyObject_PropertyChanged;

            // The three PropertyValueChangedMonitor objects expose PropertyValueChanged instead of
            // PropertyChanged, so their handlers use that event's signature.
            notification_MonitorDependencyObject.PropertyValueChanged -= Notification_MonitorDependencyObject_PropertyValueChanged;
            notification_MonitorDependencyObject.PropertyValueChanged += Notification_MonitorDependencyObject_PropertyValueChanged;

            playlist_MonitorDependencyObject.PropertyValueChanged -= Playlist_MonitorDependencyObject_PropertyValueChanged;
            playlist_MonitorDependencyObject.PropertyValueChanged += Playlist_MonitorDependencyObject_PropertyValueChanged;

            openFileStateSettings_MonitorDependencyObject.PropertyValueChanged -= OpenFileStateSettings_MonitorDependencyObject_PropertyValueChanged;
            openFileStateSettings_MonitorDependencyObject.PropertyValueChanged += OpenFileStateSettings_MonitorDependencyObject_PropertyValueChanged;

            // Features and mixer changes arrive as plain PropertyChanged events, not through
            // bindings.
            featuresMgr.PropertyChanged -= FeaturesMgr_PropertyChanged;
            // If featuresMgr was passed as null, this is the first place it is dereferenced, and
            // the constructor throws here after all monitors already exist.
            featuresMgr.PropertyChanged += FeaturesMgr_PropertyChanged;

            // amm came from AudioMixerManager.Instance at the start and is used here without a
            // null check, unlike plm below.
            amm.PropertyChanged -= Amm_PropertyChanged;
            amm.PropertyChanged += Amm_PropertyChanged;

            // Each of the three result events matches one work-result subject (input, output,
            // asset audio track). All three subjects share the same EventArgs payload type.
            alm.LoudnessMeasurementWorkResultUpdated -= Alm_LoudnessMeasurementWorkResultUpdated;
            alm.LoudnessMeasurementWorkResultUpdated += Alm_LoudnessMeasurementWorkResultUpdated;

            alm.OutputLoudnessMeasurementWorkResultUpdated -= Alm_OutputLoudnessMeasurementWorkResultUpdated;
            alm.OutputLoudnessMeasurementWorkResultUpdated += Alm_OutputLoudnessMeasurementWorkResultUpdated;

            alm.AssetAudioTrackLoudnessMeasurementWorkResultUpdated -= Alm_AssetAudioTrackLoudnessMeasurementWorkResultUpdated;
            alm.AssetAudioTrackLoudnessMeasurementWorkResultUpdated += Alm_AssetAudioTrackLoudnessMeasurementWorkResultUpdated;

            // Unlike the other subscriptions, these two events are not removed first. A second
            // Publisher would attach a second set of handlers.
            if (plm != null)
            {
                // When plm is null, neither playlist item event is attached and construction
                // simply continues.
                plm.PlaylistItemIsPlayingChanged += Plm_PlaylistItemIsPlayingChanged;
                plm.PlaylistItemChanged += Plm_PlaylistItemChanged;
            }

            // Monitor mixing track's properties
            AttachPropertyChangedToMixingTracks();
        }
    }
}
