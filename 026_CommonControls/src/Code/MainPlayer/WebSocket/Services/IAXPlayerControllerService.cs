/*
 * Declares the remote procedure contract that WampSharp exposes over a WAMP router. Each member
 * carries a WampProcedure attribute that binds it to a "com.iris." URI, so a web client can call
 * playback, scopes, audio metering and mixing, subtitles, file opening, sign-in, profiles,
 * projects, annotations and DCP key handling by name. Every method returns a Task, and WampSharp
 * sends the task's result back to the caller when it completes; a Task with no type argument
 * returns no value. Many calls take JSON strings rather than typed objects, so those payloads are
 * parsed by the implementing code and not bound by WampSharp.
 */
using CommonClass;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Annotations;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers;
using CommonControls.Code.MainPlayer.IrisCloud;
using CommonControls.Code.MainPlayer.OpenFileManager;
using CommonControls.Code.MainPlayer.WebSocket;
using CommonControls.Code.MainPlayer.WebSocket.Account;
using CommonControls.Code.MainPlayer.WebSocket.AssetsErrors;
using CommonControls.Code.MainPlayer.WebSocket.AudioRouting;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data;
using CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data;
using CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data;
using CommonControls.Code.MainPlayer.WebSocket.Project;
using CommonControls.Code.MainPlayer.WebSocket.Project.Notification;
using CommonControls.Code.MainPlayer.WebSocket.Project.QCReport;
using CommonControls.Code.MainPlayer.WebSocket.TimelineSettings;
using static CommonControls.Code.MainPlayer.WebSocket.TimelineSettings.TimelineManager;
using IrisDB;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using IXVELIO.Database;
using IXVELIO.Object;
using static IXVELIO.Util.Logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using WampSharp.V2.Rpc;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.IAProjectUser;
using static CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager.QCResultManager;
using CaptionsDecoderLibrary;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;
using CommonControls.Code.DCP.Encryption;
using static CommonControls.Code.DCP.Encryption.KDMs;
using System.IO;

namespace CommonControls.Code.MainPlayer.WebSocket.Services {
    /// <summary>
    /// WampSharp reads the WampProcedure attributes from this interface when an implementing
    /// instance is registered as a callee, so a method added here without an attribute cannot be
    /// called remotely. URIs are matched exactly as written, including capitals, so changing a
    /// string breaks every client that uses the old one. Parameter names also matter, because
    /// WampSharp can bind keyword arguments by name.
    /// </summary>
    public interface IAXPlayerControllerService {
        /// <summary>
        /// Returns a whole StateData object and takes no arguments. Most other getters here return
        /// a single setting or list.
        /// </summary>
        [WampProcedure("com.iris.get_state")]
        Task<StateData> GetState();

        /// <summary>
        /// Both parameters default to 1, so a bare call passes speed 1 and slow mode 1. The uint
        /// result is returned to the caller as it is; its meaning is defined by the implementation.
        /// </summary>
        [WampProcedure("com.iris.play")]
        Task<uint> Play(int inSpeed = 1, int inSlowMode = 1);

        /// <summary>
        /// Play, Pause and Stop are the only transport calls that return a uint. Rewind, Forward
        /// and the step and jump calls return a plain Task.
        /// </summary>
        [WampProcedure("com.iris.pause")]
        Task<uint> Pause();

        [WampProcedure("com.iris.stop")]
        Task<uint> Stop();

        /// <summary>
        /// inSpeed is nullable and defaults to null, so a caller may leave the speed out. A null
        /// that reaches the implementation is different from any explicit value, including 0.
        /// </summary>
        [WampProcedure("com.iris.rewind")]
        Task Rewind(int? inSpeed = null);
        [WampProcedure("com.iris.forward")]
        Task Forward(int? inSpeed = null);

        /// <summary>
        /// Takes the same optional nullable speed as Rewind and Forward. No parameter chooses
        /// between shuttling and stepping; that choice is made behind this call.
        /// </summary>
        [WampProcedure("com.iris.rewind_or_step_rewind")]
        Task RewindOrStepRewind(int? inSpeed = null);
        [WampProcedure("com.iris.forward_or_step_forward")]
        Task ForwardOrStepForward(int? inSpeed = null);

        /// <summary>
        /// Three seek calls differ only in how the target is given: a long position, a time string,
        /// or a timecode string. All return a plain Task, so a failure reaches the caller only as a
        /// call error.
        /// </summary>
        [WampProcedure("com.iris.pause_and_goto_position")]
        Task PauseAndGoToPosition(long pos);
        [WampProcedure("com.iris.pause_and_goto_time")]
        Task PauseAndGoToTime(string time);
        /// <summary>
        /// pos is a string here even though PauseAndGoToPosition takes a long under a similar name.
        /// The URI ends in capital "TC", and clients must send it in that case.
        /// </summary>
        [WampProcedure("com.iris.pause_and_goto_TC")]
        Task PauseAndGoToTC(string pos);
        /// <summary>
        /// The mode is a plain int here, while PositionSearch takes a SearchTC_Mode enum. The two
        /// calls therefore do not bind the mode to the same type.
        /// </summary>
        [WampProcedure("com.iris.search_by_time_or_timecode_string")]
        Task SearchByTimeOrTimecodeString(
            int searchTCMode,
            string time
        );

        /// <summary>
        /// An enum parameter is not limited to its declared members by the signature alone, because
        /// a C# enum can hold any value of its underlying type. Range checks, if any, happen in the
        /// implementation.
        /// </summary>
        [WampProcedure("com.iris.set_position_highlight_type")]
        Task SetPositionHighlightType(MainPlayer.Data.AXPlayerController.PositionInfo.HighlightType highlightType);

        [WampProcedure("com.iris.set_interlace_jog_mode")]
        Task SetInterlaceJogMode(MainPlayer.Data.AXPlayerWrapper.InterlaceJogMode interlaceJogMode);

        /// <summary>
        /// The enum type comes from AXPlayerWrapper, not from AppSettings. Changes to that nested
        /// enum's values change what clients must send.
        /// </summary>
        [WampProcedure("com.iris.set_playlist_mode")]
        Task SetPlaylistMode(MainPlayer.Data.AXPlayerWrapper.PlaylistMode playlistMode);



        /// <summary>
        /// Takes no argument and flips state held by the service. Two clients calling it close
        /// together therefore undo each other's change, while the setter calls elsewhere state the
        /// target value.
        /// </summary>
        [WampProcedure("com.iris.toggle_slow_mode")]
        Task ToggleSlowMode();

        /// <summary>
        /// JumpToStart and JumpToEnd take no position; the service decides where the start and end
        /// are.
        /// </summary>
        [WampProcedure("com.iris.jump_to_start")]
        Task JumpToStart();
        [WampProcedure("com.iris.jump_to_end")]
        Task JumpToEnd();

        /// <summary>
        /// There are four rewind steps, one automatic and three numbered custom ones. The step size
        /// is not a parameter, so the caller picks a step only by choosing the URI. The forward
        /// group below mirrors this set.
        /// </summary>
        [WampProcedure("com.iris.step_rewind_auto")]
        Task StepRewindAuto();
        [WampProcedure("com.iris.step_rewind_custom1")]
        Task StepRewind_Custom1();
        [WampProcedure("com.iris.step_rewind_custom2")]
        Task StepRewind_Custom2();
        [WampProcedure("com.iris.step_rewind_custom3")]
        Task StepRewind_Custom3();

        [WampProcedure("com.iris.step_forward_auto")]
        Task StepForwardAuto();
        [WampProcedure("com.iris.step_forward_custom1")]
        Task StepForward_Custom1();
        [WampProcedure("com.iris.step_forward_custom2")]
        Task StepForward_Custom2();
        [WampProcedure("com.iris.step_forward_custom3")]
        Task StepForward_Custom3();

        /// <summary>
        /// position defaults to null, so the call can be sent with no position at all. SetMarkOut
        /// follows the same rule.
        /// </summary>
        [WampProcedure("com.iris.set_mark_in")]
        Task SetMarkIn(
            long? position = null
        );
        [WampProcedure("com.iris.set_mark_out")]
        Task SetMarkOut(
            long? position = null
        );
        /// <summary>
        /// Clears both marks in one call, with no argument to clear only one of them.
        /// </summary>
        [WampProcedure("com.iris.reset_mark_in_out")]
        Task ResetMarkInOut();



        /// <summary>
        /// fromSessionID is an ordinary string argument sent by the caller, not a value taken from
        /// the WAMP call details. The implementation sees whatever id the client sends. panelID is
        /// the PanelID enum nested in the docking manager's AppDockPanel.
        /// </summary>
        [WampProcedure("com.iris.set_tool_panel_visible")]
        Task SetToolPanelVisible(
            ApplicationSettings.MainDockingManager.AppDockPanel.PanelID panelID,
            bool visible,
            String fromSessionID
        );

        /// <summary>
        /// The overlay to toggle is chosen by the OverlayFlag enum. SDIOverlayToggle below takes no
        /// argument.
        /// </summary>
        [WampProcedure("com.iris.screen_overlay_toggle")]
        Task ScreenOverlayToggle(
            AXPlayerWrapper.OverlayFlag overlayFlag
        );

        [WampProcedure("com.iris.sdi_overlay_toggle")]
        Task SDIOverlayToggle();

        /// <summary>
        /// These two grab calls return a plain Task, so no image data comes back from them. The
        /// method names start with a lower-case letter, but the URI is what clients use.
        /// </summary>
        [WampProcedure("com.iris.screen_grab_exact_size")]
        Task screenGrabExactSize();
        [WampProcedure("com.iris.screen_grab_full_size")]
        Task screenGrabFullSize();
        /// <summary>
        /// The only grab call that returns the image. The byte array is the call result, and a JSON
        /// serializer carries it as a base64 string. iMode is a plain int.
        /// </summary>
        [WampProcedure("com.iris.screen_grab")]
        Task<byte[]> screenGrab(int iMode);

        //Vectorscope

        [WampProcedure("com.iris.set_vectorscope_color_matrix")]
        Task SetVectorscopeColorMatrix(
            MainPlayer.Data.AXPlayerWrapper.VectorscopeColorMatrix inColorMatrix
        );
        /// <summary>
        /// Color range and color matrix use AXPlayerWrapper enums, while the graticule setter below
        /// uses a type from AppSettings.Vectorscope.
        /// </summary>
        [WampProcedure("com.iris.set_vectorscope_color_range")]
        Task SetVectorscopeColorRange(
            MainPlayer.Data.AXPlayerWrapper.VectorscopeColorRange inColorRange
        );
        /// <summary>
        /// GraticulePercentType is nested in AppSettings.Vectorscope. Its values are part of the
        /// stored settings shape as well as this call.
        /// </summary>
        [WampProcedure("com.iris.set_vectorscope_graticule_percent")]
        Task SetVectorscopeGraticulePercent(
            AppSettings.Vectorscope.GraticulePercentType inGraticulePercent
        );


        //Spectrascope
        [WampProcedure("com.iris.set_spectrascope_color_range")]
        Task SetSpectrascopeColorRange(
            MainPlayer.Data.AXPlayerWrapper.SpectrascopeColorRange inColorRange
        );
        /// <summary>
        /// Each spectrascope setting has its own call with its own AXPlayerWrapper enum, so a
        /// client that changes several settings makes one call for each.
        /// </summary>
        [WampProcedure("com.iris.set_spectrascope_mode")]
        Task SetSpectrascopeMode(
            MainPlayer.Data.AXPlayerWrapper.SpectrascopeMode inMode
        );
        [WampProcedure("com.iris.set_spectrascope_rgb_matrix")]
        Task SetSpectrascopeRGBMatrix(
            MainPlayer.Data.AXPlayerWrapper.SpectrascopeRGBMatrix inRGBMatrix
        );
        /// <summary>
        /// The parameter is named inGraticulePercent, but its type is the SpectrascopeGraticule
        /// enum, which is what binds the sent value.
        /// </summary>
        [WampProcedure("com.iris.set_spectrascope_graticule")]
        Task SetSpectrascopeGraticule(
            MainPlayer.Data.AXPlayerWrapper.SpectrascopeGraticule inGraticulePercent
        );

        //Waveform & Parade
        [WampProcedure("com.iris.set_waveform_color_range")]
        Task SetWaveformColorRange(
            MainPlayer.Data.AXPlayerWrapper.WaveformColorRange inColorRange
        );
        /// <summary>
        /// Mode and color range are separate calls. Graticule display is switched by the
        /// argument-less toggle below, not set to a value.
        /// </summary>
        [WampProcedure("com.iris.set_waveform_mode")]
        Task SetWaveformMode(
            MainPlayer.Data.AXPlayerWrapper.WaveformMode inMode
        );
        /// <summary>
        /// Flips graticule visibility in the service. Sending it twice leaves the setting where it
        /// started.
        /// </summary>
        [WampProcedure("com.iris.toggle_waveform_show_graticule")]
        Task ToggleWaveformShowGraticules();

        /// <summary>
        /// A toggle with no argument, like the graticule toggle above. The graph type is set
        /// separately by the next call.
        /// </summary>
        [WampProcedure("com.iris.toggle_waveform_EOTF_mode_graph_combined")]
        Task ToggleWaveformEOTFModeGraphCombined();

        /// <summary>
        /// Sets which EOTF graph type is shown, using an AXPlayerWrapper enum.
        /// </summary>
        [WampProcedure("com.iris.set_waveform_EOTF_mode_graph_type")]
        Task SetWaveformEOTFModeGraphType(
            MainPlayer.Data.AXPlayerWrapper.WaveformEOTFModeGraphType inType
        );

        //Audio phase meter
        [WampProcedure("com.iris.set_audio_phase_meter_audio_source")]
        Task setAudioPhaseMeterAudioSource(
            MainPlayer.Data.AXPlayerController.AudioSource audioSource
        );

        /// <summary>
        /// Returns a bool. The timecode comes as four separate shorts, for example 01:02:03:04 is
        /// sent as HH=1, MM=2, SS=3, FF=4. mode chooses how these fields are read. frame is an
        /// optional nullable long that is null when left out.
        /// </summary>
        [WampProcedure("com.iris.position_search")]
        Task<bool> 
            PositionSearch(
            short HH,
            short MM,
            short SS,
            short FF,
            MainPlayer.Data.AXPlayerWrapper.SearchTC_Mode mode,
            long? frame = null
        );

        /// <summary>
        /// Returns the image as a byte array for the subtitle named by sFilename. The file name is
        /// resolved by the service process, not by the client.
        /// </summary>
        [WampProcedure("com.iris.get_subtitle_text_as_img")]
        Task<byte[]> GetSubtitleTextAsImage(string sFilename);

        /// <summary>
        /// The subtitle format is sent as a plain int, not an enum, so the signature places no
        /// limit on its value.
        /// </summary>
        [WampProcedure("com.iris.select_live_subtitles_format")]
        Task SelectLiveSubtitleFormat(int format);

        /// <summary>
        /// Like SelectLiveSubtitleFormat, this takes a plain int for the format of the terminal
        /// captions view.
        /// </summary>
        [WampProcedure("com.iris.select_live_terminal_captions_format")]
        Task SelectLiveTerminalCaptionsFormat(int format);

        /// <summary>
        /// Page numbers are plain ints. The set of pages in use is read and written through the
        /// teletext page number calls below.
        /// </summary>
        [WampProcedure("com.iris.select_teletext_page")]
        Task SelectTeletextPage(int page);

        /// <summary>
        /// iIndex selects one preprocessed subtitle entry. The offset setter that follows uses the
        /// same index.
        /// </summary>
        [WampProcedure("com.iris.select_preprocessed_subtitles")]
        Task SelectPreprocessedSubtitles(int iIndex);

        /// <summary>
        /// OffsetSettings comes from the Dorvorio SubtitleEdit library. Its serialized shape is
        /// therefore part of this contract, and changes in that type reach the wire.
        /// </summary>
        [WampProcedure("com.iris.set_preprocessed_subtitles_offset")]
        Task SetPreprocessedSubtitleOffset(int iIndex, Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings offsetSettings);

        /// <summary>
        /// Links one output channel to one data channel by number. Both are plain ints, so whether
        /// numbering starts at 0 or 1 is set by the implementation.
        /// </summary>
        [WampProcedure("com.iris.set_audio_routing_data_channel")]
        Task SetAudioRoutingDataChannel(int outputChannelNo, int dataChannelNo);

        /// <summary>
        /// Unlike argument-less toggles such as ToggleSlowMode, this call takes an explicit isMute
        /// bool along with the output channel number.
        /// </summary>
        [WampProcedure("com.iris.toggle_audio_routing_channel_mute")]
        Task ToggleAudioRoutingChannelIsMute(int outputChannelNo, bool isMute);

        /// <summary>
        /// Carries isSolo for the channel and isForMultipleSolo, which the caller sends so that
        /// solo mode for one channel and for several channels can be told apart.
        /// </summary>
        [WampProcedure("com.iris.toggle_audio_routing_channel_solo")]
        Task ToggleAudioRoutingChannelIsSolo(int outputChannelNo,bool isSolo, bool isForMultipleSolo);

        /// <summary>
        /// Resets routing with no arguments; there is no per-channel reset in this group.
        /// </summary>
        [WampProcedure("com.iris.reset_audio_routing")]
        Task ResetAudioRouting();

        /// <summary>
        /// Returns a ResultCheck2997 nested in AXPlayerControllerService for the given path. The
        /// path is resolved on the machine running the service.
        /// </summary>
        [WampProcedure("com.iris.isSCC2997")]
        Task<AXPlayerControllerService.ResultCheck2997> IsSCC2997(string filePath);

        /// <summary>
        /// Selects a live track by index, separate from the per-viewer subtitle index below.
        /// </summary>
        [WampProcedure("com.iris.select_live_track")]
        Task SelectLiveTrack(int iIndex);

        /// <summary>
        /// This setter and the getter below are keyed by iViewerNumber, so each subtitle viewer has
        /// its own index.
        /// </summary>
        [WampProcedure("com.iris.select_subtitle_index_for_subtitle_viewer")]
        Task SelectSubtitleIndexForSubtitleViewer(int iIndex, int iViewerNumber);

        /// <summary>
        /// Returns the stored index as an int for the given viewer number.
        /// </summary>
        [WampProcedure("com.iris.get_subtitle_index_for_subtitle_viewer")]
        Task<int> GetSubtitleIndexForSubtitleViewer(int iViewerNumber);

        /// <summary>
        /// Returns an IEnumerable, which reaches the client as an array in the result.
        /// </summary>
        [WampProcedure("com.iris.get_subtitles")]
        Task<IEnumerable<CommonControls.Code.MainPlayer.Data.IrisCloudSubtitles>> GetSubtitles();

        [WampProcedure("com.iris.get_live_captions")]
        Task<ReceivedSubtitleEventData> GetLiveCaptions();

        /// <summary>
        /// The teletext page list has a getter and a setter. The setter replaces it with whatever
        /// IEnumerable of ints the caller sends.
        /// </summary>
        [WampProcedure("com.iris.get_teletext_page_numbers")]
        Task<IEnumerable<int>> GetTeletextPageNumbers();

        [WampProcedure("com.iris.set_teletext_page_numbers")]
        Task SetTeletextPageNumbers(
            IEnumerable<int> pageNumbers
        );

        /// <summary>
        /// Returns the subtitle track details as a sequence, separate from GetSubtitles above.
        /// </summary>
        [WampProcedure("com.iris.get_subtitleTrackDetailsList")]
        Task<IEnumerable<SubtitleTrackDetails>> GetSubtitleTrackDetailsList();

        /// <summary>
        /// The four override parameters are nullable but have no default values. Unlike the
        /// optional parameters elsewhere, they are not declared optional, and null is the only way
        /// to send no value for them. The result type is nested in Subtitles.
        /// </summary>
        [WampProcedure("com.iris.open_external_subtitles")]
        Task<MainPlayer.Data.Subtitles.OpenExternalSubtitlesResults> OpenExternalSubtitles(
            string filePath,
            double? OverrideFrameRate,
            bool? OverrideDropFrame,
            int? OverridePACCode,
            int? OverridePACCode2
        );




        /// <summary>
        /// Takes a project id and returns IAProjectAssetPackages, a type nested in
        /// AXPlayerControllerService.
        /// </summary>
        [WampProcedure("com.iris.get_project_asset_packages")]
        Task<AXPlayerControllerService.IAProjectAssetPackages> GetIAProjectAssetPackages(
            int iProjectID
        );

        /// <summary>
        /// The package arrives as a JSON string, not a typed object, so WampSharp does not bind its
        /// structure and the implementation must parse it. imageSequenceAssetsInJson and
        /// projectParams default to null, and disableAutoPlay defaults to false.
        /// </summary>
        [WampProcedure("com.iris.open_asset_package")]
        Task<AXPlayerControllerService.WampOpenFileResult> OpenAssetPackage(
            string assetPackageInJson,
            string imageSequenceAssetsInJson = null,
            bool disableAutoPlay = false,
            AXPlayerControllerService.OpenFileProjectParams projectParams = null
        );

        /// <summary>
        /// Returns OpenFileManager's own OpenFileResult, not the WampOpenFileResult used by
        /// OpenFile and OpenAssetPackage. extParams defaults to null.
        /// </summary>
        [WampProcedure("com.iris.open_file_to_get_asset_package")]
        Task<OpenFileManager.OpenFileManager.OpenFileResult> OpenFileToGetAssetPackage(
            string filePath,
            OpenFileManager.Handlers.BaseHandler.ExtendedParams extParams = null
        );

        /// <summary>
        /// Positional callers must keep this order: path, extParams, openDirectly, disableAutoPlay,
        /// projectParams. The two bools default to false and the two objects to null.
        /// </summary>
        [WampProcedure("com.iris.open_file")]
        Task<AXPlayerControllerService.WampOpenFileResult> OpenFile(
            string filePath,
            OpenFileManager.Handlers.BaseHandler.ExtendedParams extParams = null,
            bool openDirectly = false,
            bool disableAutoPlay = false,
            AXPlayerControllerService.OpenFileProjectParams projectParams = null
        );

        /// <summary>
        /// Takes a folder instead of a file, with no extParams. It returns a result type of its
        /// own, WampOpenImageSequenceFolderResult.
        /// </summary>
        [WampProcedure("com.iris.open_image_sequence_folder")]
        Task<AXPlayerControllerService.WampOpenImageSequenceFolderResult> OpenImageSequenceFolder(
            string folderPath,
            bool openDirectly = false,
            bool disableAutoPlay = false,
            AXPlayerControllerService.OpenFileProjectParams projectParams = null
        );

        /// <summary>
        /// Takes only a path and returns the same WampOpenFileResult as OpenFile.
        /// </summary>
        [WampProcedure("com.iris.open_qc_report_file")]
        Task<AXPlayerControllerService.WampOpenFileResult> OpenQCReportFile(string filePath);

        /// <summary>
        /// loadingState is a LoadingDialogState sent by the caller, not a value read from a dialog
        /// on the service side.
        /// </summary>
        [WampProcedure("com.iris.cancel_opening_file")]
        Task CancelOpeningFile(LoadingDialogState loadingState);

        /// <summary>
        /// Sends the open-file settings as one typed OpenFileSettings object from WebSocket.Data.
        /// </summary>
        [WampProcedure("com.iris.set_open_file_settings")]
        Task SetOpenFileSettings(
            WebSocket.Data.OpenFileSettings settings
        );

        /// <summary>
        /// Takes only a file path and returns no result, so the caller is not told when caching
        /// finishes.
        /// </summary>
        [WampProcedure("com.iris.cache_rclone_file")]
        Task CacheRCloneFile(string filePath);

        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.close_file")]
        Task CloseFile();

        /// <summary>
        /// The number of visible channels and the first visible channel are set by separate calls,
        /// so a client that changes both sends two calls.
        /// </summary>
        [WampProcedure("com.iris.set_audio_meter_number_visible_channels")]
        Task SetNumberOfVisibleChannels(int noOfVisibleChannels);

        [WampProcedure("com.iris.set_audio_meter_visible_channel_start_number")]
        Task SetVisibleChannelStartNumber(int visibleChannelStartNo);

        /// <summary>
        /// The red and yellow thresholds are separate int calls. The signatures do not link the two
        /// values or order them.
        /// </summary>
        [WampProcedure("com.iris.set_audio_meter_threshold_red")]
        Task SetAudioMeterThresholdRed(int threshold);

        [WampProcedure("com.iris.set_audio_meter_threshold_yellow")]
        Task SetAudioMeterThresholdYellow(int threshold);

        /// <summary>
        /// Uses the AudioSource enum nested in AXPlayerController, the same type that the phase
        /// meter, loudness and audio waveform source setters take.
        /// </summary>
        [WampProcedure("com.iris.set_audio_meter_audio_source")]
        Task SetAudioMeterAudioSource(CommonControls.Code.MainPlayer.Data.AXPlayerController.AudioSource source);

        /// <summary>
        /// AudioMeterDBValueMode is an AXPlayerWrapper enum that selects how the meter's dB values
        /// are calculated.
        /// </summary>
        [WampProcedure("com.iris.set_audio_meter_calculation_mode")]
        Task SetAudioMeterCalculationMode(
            CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioMeterDBValueMode mode
        );

        /// <summary>
        /// Show peak and manual peak are separate bool setters. ResetAllPeaks below clears the
        /// peaks without any argument.
        /// </summary>
        [WampProcedure("com.iris.set_audio_meter_show_peak")]
        Task SetAudioMeterShowPeak(bool showPeak);

        [WampProcedure("com.iris.set_audio_meter_manual_peak")]
        Task SetAudioMeterManualPeak(bool manualPeak);

        /// <summary>
        /// Takes the WPF Orientation enum, whose members are Horizontal and Vertical.
        /// </summary>
        [WampProcedure("com.iris.set_audio_meter_orientation")]
        Task SetAudioMeterOrientation(System.Windows.Controls.Orientation orientation);

        /// <summary>
        /// Sends the whole profile collection in one call. The deserializer builds a new
        /// ObservableCollection for each call.
        /// </summary>
        [WampProcedure("com.iris.set_audio_phase_meter_profiles")]
        Task SetAudioPhaseMeterProfiles(
            ObservableCollection<AppSettings.AudioPhaseMeter.PhaseProfile> audioPhaseMeterProfiles
        );

        [WampProcedure("com.iris.set_audio_meter_reset_all_peaks")]
        Task ResetAllPeaks();

        /// <summary>
        /// trackNo selects the track to toggle. The argument-less call below switches
        /// multiple-track selection on or off.
        /// </summary>
        [WampProcedure("com.iris.toggle_audio_track")]
        Task ToggleAudioTrack(int trackNo);

        [WampProcedure("com.iris.toggle_multiple_audio_track_selection")]
        Task ToggleMultipleAudioTrackSelection();

        /// <summary>
        /// The timecode track is chosen by a plain int track number.
        /// </summary>
        [WampProcedure("com.iris.set_timecode_track_no")]
        Task SetTimecodeTrackNo(int trackNo);

        #region Audio Mixer

        /// <summary>
        /// Every mixer call in this region names a mixing track by mixingTrackIdx, except this one,
        /// AddAudioMixerMixing and RemoveAudioMixerMixing. Calls that act on one input of a track
        /// also take inputChannelIdx.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_toggle_listen_to_mixing_only")]
        Task ToggleListenToMixingOnly(bool value);

        /// <summary>
        /// Takes no arguments. The new mixing track's index is not returned, so a client learns it
        /// from state read later.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_add_audio_mixer_mixing")]
        Task AddAudioMixerMixing();

        /// <summary>
        /// Flips the active state of one mixing track. A repeated call undoes the previous one.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_toggle_audio_mixer_mixing_active")]
        Task ToggleAudioMixerMixingActive(int mixingTrackIdx);

        [WampProcedure("com.iris.audio_mixer_toggle_all_input_channels_mute")]
        Task ToggleAudioMixerAllInputChannelsMute(int mixingTrackIdx);

        /// <summary>
        /// Resets every input channel of one mixing track. ResetAudioMixerInputChannelLevel resets
        /// the level of a single input.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_reset_all_input_channels")]
        Task ResetAudioMixerAllInputChannels(int mixingTrackIdx);

        [WampProcedure("com.iris.audio_mixer_reset_master_level")]
        Task ResetAudioMixerMasterLevel(int mixingTrackIdx);

        [WampProcedure("com.iris.audio_mixer_reset_input_channel_level")]
        Task ResetAudioMixerInputChannelLevel(int mixingTrackIdx, int inputChannelIdx);

        [WampProcedure("com.iris.audio_mixer_reset_panning")]
        Task ResetAudioMixerPanning(int mixingTrackIdx, int inputChannelIdx);

        /// <summary>
        /// ctrlKeyPressed passes the client's modifier key state, so the keyboard behaviour seen at
        /// the client decides how solo applies.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_toggle_solo_input_channel")]
        Task ToggleAudioMixerSoloInputChannel(int mixingTrackIdx, int inputChannelIdx, bool ctrlKeyPressed);

        /// <summary>
        /// Although it is named Toggle, it carries the target mute state in value for the given
        /// input.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_toggle_input_channel_is_mute")]
        Task ToggleAudioMixerInputChannelIsMute(int mixingTrackIdx, int inputChannelIdx, bool value);

        /// <summary>
        /// Sets the number of input channels on one track as a plain int; the signature places no
        /// limit on it.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_no_of_input_channels")]
        Task SetAudioMixerNoOfInputChannels(int mixingTrackIdx, int value);

        /// <summary>
        /// Takes a list of track indices, so several mixing tracks can be removed in one call
        /// instead of one call for each index.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_remove_audio_mixer_mixing")]
        Task RemoveAudioMixerMixing(List<int> mixingTracksIdxs);

        /// <summary>
        /// TargetOutputChannel names the output channel whose invert flag is flipped for the given
        /// input.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_toggle_target_channel_invert_level")]
        Task ToggleAudioMixerTargetChannelInvertLevel(int mixingTrackIdx, int inputChannelIdx, TargetOutputChannel targetChannel);

        /// <summary>
        /// The layout enum is nested in MixingTrack.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_mixing_output_layout")]
        Task SetAudioMixerMixingOutputLayout(int mixingTrackIdx, MixingTrack.MixingOutputLayout MixingOutputLayout);

        [WampProcedure("com.iris.audio_mixer_toggle_normalize")]
        Task ToggleAudioMixerNormalize(int mixingTrackIdx);

        /// <summary>
        /// Levels are doubles; the units and range are defined by the mixer, not by this signature.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_input_channel_level")]
        Task SetAudioMixerInputChannelLevel(int mixingTrackIdx, int inputChannelIdx, double value);

        [WampProcedure("com.iris.audio_mixer_set_master_level")]
        Task SetAudioMixerMasterLevel(int mixingTrackIdx, double value);

        /// <summary>
        /// channelNumber is an int that assigns a source channel number to the given input.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_channel_number")]
        Task SetAudioMixerChannelNumber(int mixingTrackIdx, int inputChannelIdx, int channelNumber);

        /// <summary>
        /// The levels come as a PanChannelLevels object nested in MixingHandler_MIX_2_0.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_target_channel_level")]
        Task SetAudioMixerTargetChannelLevel(int mixingTrackIdx, int inputChannelIdx, MixingHandler_MIX_2_0.PanChannelLevels channelLevels);

        /// <summary>
        /// Sends the full list of routing channel numbers for the track in one
        /// ObservableCollection.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_output_routing_channel")]
        Task SetAudioMixerOutputRoutingChannel(int mixingTrackIdx, ObservableCollection<int> routingChannelNumber);

        /// <summary>
        /// The preset is named by a string id, not an index.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_set_mixing_profile_preset")]
        Task SetAudioMixerMixingProfilePreset(int mixingTrackIdx, string mixingProfilePresetID);

        /// <summary>
        /// nameStr is the new display name for the track at mixingTrackIdx.
        /// </summary>
        [WampProcedure("com.iris.audio_mixer_rename_mixing")]
        Task RenameAudioMixerMixing(int mixingTrackIdx, string nameStr);
        #endregion



        /// <summary>
        /// Takes no arguments and returns no result.
        /// </summary>
        [WampProcedure("com.iris.shutdown")]
        Task Shutdown();

        /// <summary>
        /// The first five parameters are required: version string, username, password, server
        /// credentials and customer id. The last five are optional: groupID and productID default
        /// to null, usernameIsAuthenticated defaults to false, and the two JSON strings default to
        /// null. irisServerCredentials is a DBCredentials object serialized field by field.
        /// </summary>
        [WampProcedure("com.iris.sign_in")]
        Task<Data.SignInResult> SignIn(
            string versionForLogging,
            string username,
            string password,
            IXVELIO.Database.DBCredentials irisServerCredentials,
            string customerID,
            int? groupID = null,
            string productID = null,
            bool usernameIsAuthenticated = false,
            string authenticateAPIResultInJson = null,
            string fileCacheSettingsInJson = null
        );


        #region Environment Profiles
        //Preset Profiles
        [WampProcedure("com.iris.environment_profiles.get_all_preset_profiles")]
        Task<IEnumerable<IrisDB.cPostGresDatabase.EnvironmentProfilePreset_Data>> EnvironmentProfiles_GetAllPresetProfiles();

        /// <summary>
        /// Loads a preset profile by int id and returns a result type nested in
        /// AXPlayerControllerService.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.load_preset_profile")]
        Task<AXPlayerControllerService.EnvironmentProfiles_LoadPresetProfile_Result> EnvironmentProfiles_LoadPresetProfile(int id);

        //Environment Profiles
        [WampProcedure("com.iris.environment_profiles.get_profiles")]
        Task<ProfileHandler_Online.LoadTaskResult> EnvironmentProfiles_GetProfiles();

        /// <summary>
        /// Loads a stored environment profile by id. Preset profiles are loaded by the separate
        /// preset call above.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.load_profile")]
        Task<AXPlayerControllerService.EnvironmentProfiles_LoadProfile_Result> EnvironmentProfiles_LoadProfile(int id);

        /// <summary>
        /// The result type is marked nullable, so callers must handle a null result as well as a
        /// filled one. The remove, save and import calls below follow the same rule.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.rename_profile")]
        Task<ProfilesManager.RenameProfileResult?> EnvironmentProfiles_RenameProfile(
            int id,
            string name
        );

        /// <summary>
        /// Takes only the profile id and returns a nullable RemoveProfileResult.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.remove_profile")]
        Task<ProfilesManager.RemoveProfileResult?> EnvironmentProfiles_RemoveProfile(
            int id
        );


        /// <summary>
        /// irisAnywhereSettingForWebClient is typed as object, so it is passed through with no
        /// typed schema. forGroup is required; id, name and groupIDs default to null and overwrite
        /// defaults to false.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.save_profile")]
        Task<ProfilesManager.SaveProfileResult?> EnvironmentProfiles_SaveProfile(
            object irisAnywhereSettingForWebClient,
            bool forGroup,
            int? id = null,
            string name = null,
            List<int> groupIDs = null,
            bool overwrite = false
        );


        /// <summary>
        /// Has the same trailing parameters and defaults as EnvironmentProfiles_SaveProfile. The
        /// profile comes as file content in a string instead of a settings object.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.import_profile")]
        Task<ProfilesManager.SaveProfileResult?> EnvironmentProfiles_ImportProfile(
            string importFileContent,
            bool forGroup,
            int? id = null,
            string name = null,
            List<int> groupIDs = null,
            bool overwrite = false
        );


        /// <summary>
        /// Takes no arguments and exports the current environment. The next call exports a stored
        /// profile by id.
        /// </summary>
        [WampProcedure("com.iris.environment_profiles.export_current_environment_as_profile")]
        Task<AXPlayerControllerService.EnvironmentProfiles_ExportCurrentEnvironmentAsProfileResult> EnvironmentProfiles_ExportCurrentEnvironmentAsProfile();

        [WampProcedure("com.iris.environment_profiles.export_profile")]
        Task<AXPlayerControllerService.EnvironmentProfiles_ExportProfileResult> EnvironmentProfiles_ExportProfile(
            int id
        );
        #endregion

        #region Loudness Monitor
        /// <summary>
        /// The loudness getters below each return one part of the loudness state: live data,
        /// monitor settings, profile, series config, dial norm and decoder type.
        /// </summary>
        [WampProcedure("com.iris.get_live_loudness_data")]
        Task<AXPlayerWrapper.LoudnessData> GetLiveLoudnessData();

        [WampProcedure("com.iris.get_loudness_monitor_settings")]
        Task<AppSettings.LoudnessMonitor> GetLoudnessMonitorSettings();

        [WampProcedure("com.iris.get_loudness_profile")]
        Task<AXPlayerWrapper.LoudnessProfile> GetLoudnessProfile();

        /// <summary>
        /// Returns an ExObservableCollection of SeriesConfig from AppSettings.LoudnessMonitor.
        /// </summary>
        [WampProcedure("com.iris.get_loudness_series_config")]
        Task<ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig>> GetLoudnessSeriesConfig();

        /// <summary>
        /// Uses the same AudioSource enum as the audio meter and phase meter source setters.
        /// </summary>
        [WampProcedure("com.iris.set_audio_loudness_monitor_audio_source")]
        Task setAudioLoudnessMonitorAudioSource(
            MainPlayer.Data.AXPlayerController.AudioSource audioSource
        );

        /// <summary>
        /// The six window-size calls share the same (width, height) int pair, one for each tool:
        /// level meter, audio waveforms, phase meter, vectorscope, waveform and spectrascope.
        /// </summary>
        [WampProcedure("com.iris.set_socket_audio_level_meter_window_size")]
        Task SetSocketAudioLevelMeterWindowSize(int width, int height);

        [WampProcedure("com.iris.set_socket_audio_waveforms_window_size")]
        Task SetSocketAudioWaveformsWindowSize(int width, int height);

        [WampProcedure("com.iris.set_socket_audio_phase_meter_window_size")]
        Task SetSocketAudioPhaseMeterWindowSize(int width, int height);

        [WampProcedure("com.iris.set_socket_vectorscope_window_size")]
        Task SetSocketVectorscopeWindowSize(int width, int height);

        [WampProcedure("com.iris.set_socket_waveform_window_size")]
        Task SetSocketWaveformWindowSize(int width, int height);

        [WampProcedure("com.iris.set_socket_spectrascope_window_size")]
        Task SetSocketSpectrascopeWindowSize(int width, int height);

        /// <summary>
        /// Returns a nullable int, so callers must treat null as an answer of its own, different
        /// from 0.
        /// </summary>
        [WampProcedure("com.iris.get_dial_norm")]
        Task<int?> GetDialNorm();

        /// <summary>
        /// Returns an AXPlayerWrapper LoudnessDecoderType enum value.
        /// </summary>
        [WampProcedure("com.iris.get_loudness_decoder_type")]
        Task<AXPlayerWrapper.LoudnessDecoderType> GetLoudnessDecoderType();
        
        /// <summary>
        /// The graph is chosen by a name string, not an enum, so an unknown name is not rejected by
        /// the signature.
        /// </summary>
        [WampProcedure("com.iris.toggle_loudness_graph")]
        Task ToggleLoudnessGraph(string name);

        [WampProcedure("com.iris.get_audio_loudness_source_from_input")]
        Task<bool> GetAudioLoudnessSourceFromInput();

        /// <summary>
        /// Returns a list of LoudnessChannelMappingDataOnly entries for the current mapping.
        /// </summary>
        [WampProcedure("com.iris.get_current_loudness_channel_mapping")]
        Task<List<AXPlayerWrapper.LoudnessChannelMappingDataOnly>> GetCurrentLoudnessChannelMapping();

        /// <summary>
        /// Reset and analyse take no arguments and return nothing, so any results must be read
        /// through the loudness getters.
        /// </summary>
        [WampProcedure("com.iris.audio_loudness_reset")]
        Task ResetAudioLoudness();

        [WampProcedure("com.iris.audio_phase_meter.set_show_db_scale")]
        Task AudioPhaseMeterSetShowDBScale(
            bool value
        );
        
        [WampProcedure("com.iris.audio_loudness_analyse")]
        Task AnalyseAudioLoudness();
        #endregion

        /// <summary>
        /// Returns the options as one JSON string. SetOptionsFromSettingsInJson below takes JSON
        /// back.
        /// </summary>
        [WampProcedure("com.iris.get_settings_in_json_for_options")]
        Task<string> GetSettingsInJsonForOptions();

        /// <summary>
        /// Takes three JSON strings in a fixed order: data, package reader settings, then shortcut
        /// key mappings. Positional callers must keep that order.
        /// </summary>
        [WampProcedure("com.iris.set_options_from_settings_in_json")]
        Task<OptionsForIrisAnywhereHelper.SetOptionsFromSettingsInJsonResult> SetOptionsFromSettingsInJson(
            string dataInJson,
            string packageReaderSettingsInJson,
            string shortcutKeysMappingsInJson
        );

        /// <summary>
        /// Fully qualified because the short name Settings also appears elsewhere in this file, for
        /// example WorkspaceDetails.Settings in SetWorkspaceSettings.
        /// </summary>
        [WampProcedure("com.iris.get_package_reader_settings")]
        Task<CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data.Settings> GetPackageReaderSettings();

        /// <summary>
        /// Takes the AXPlayerWrapper HDRMode enum.
        /// </summary>
        [WampProcedure("com.iris.set_hdr_apply_mode")]
        Task SetHDRApplyMode(
            AXPlayerWrapper.HDRMode mode
        );

        /// <summary>
        /// The target display is chosen by an int ID.
        /// </summary>
        [WampProcedure("com.iris.set_dolby_vision_target_display")]
        Task SetDolbyVisionSelectedTargetDisplay(int ID);



        [WampProcedure("com.iris.set_dolby_vision_stream_output_mode")]
        Task SetDolbyVisionStreamSelectedOutputMode(
            AXPlayerWrapper.DolbyVisionStreamOutputMode outputMode
        );

        /// <summary>
        /// value is an optional nullable long that is null when left out. The similar offset setter
        /// further down takes a required long.
        /// </summary>
        [WampProcedure("com.iris.set_dolby_vision_data_adjusted_frame_offset")]
        Task SetDolbyVisionDataAdjustedFrameOffset(
            long? value = null
        );

        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.set_dolby_vision_data_convert_for_not_match_frame_rate")]
        Task SetDolbyVisionDataConvertForNotMatchFrameRate();

        /// <summary>
        /// Sends the whole recent-files list in one call.
        /// </summary>
        [WampProcedure("com.iris.save_recent_files")]
        Task SaveRecentFiles(
            List<string> files
        );

        
        /// <summary>
        /// Unlike the data offset setter above, offset is a required long with no default, so this
        /// call cannot be sent without a value.
        /// </summary>
        [WampProcedure("com.iris.set_dolby_vision_adjusted_frame_offset")]
        Task SetDolbyVisionAdjustedFrameOffset(
            long offset
        );


        /// <summary>
        /// The add call and both delete calls return a FavouriteFoldersStatus. The plural delete
        /// takes a list, so several folders can be removed in one call.
        /// </summary>
        [WampProcedure("com.iris.web_client.add_folder_to_favourites")]
        Task<FavouriteFoldersStatus> WebClientAddFolderToFavourites(
            string folder
        );

        [WampProcedure("com.iris.web_client.delete_folder_from_favourites")]
        Task<FavouriteFoldersStatus> WebClientDeleteFolderFromFavourites(
            string folder
        );

        [WampProcedure("com.iris.web_client.delete_folders_from_favourites")]
        Task<FavouriteFoldersStatus> WebClientDeleteFoldersFromFavourites(
            List<string> folders
        );


        /// <summary>
        /// Stores web client view state as an opaque JSON string. WampSharp does not bind its
        /// contents, so its shape is agreed only between the client and the code that reads it
        /// back. The viewer save_state calls below follow the same pattern.
        /// </summary>
        [WampProcedure("com.iris.web_client.project_viewer.save_state")]
        Task WebClientProjectViewerSaveState(
            string json
        );

        /// <summary>
        /// Takes a bool instead of JSON, unlike the other save_state calls.
        /// </summary>
        [WampProcedure("com.iris.web_client.grid_view_save_state")]
        Task WebClientGridViewSaveState(
            bool bGridView
        );

        [WampProcedure("com.iris.web_client.live_captions_terminal_viewer.save_state")]
        Task WebClientLiveCaptionsTerminalViewerSaveState(
            string json
        );

        [WampProcedure("com.iris.web_client.timeline.save_state")]
        Task WebClientTimelineSaveState(
            string json
        );

        [WampProcedure("com.iris.web_client.asset_metadata.save_state")]
        Task WebClientAssetMetadataSaveState(
            string json
        );

        [WampProcedure("com.iris.web_client.audio_waveforms.save_state")]
        Task WebClientAudioWaveformsSaveState(
            string json
        );

        [WampProcedure("com.iris.web_client.document_viewer.save_state")]
        Task WebClientDocumentViewerSaveState(
            string json
        );

        /// <summary>
        /// Saves the selected item id as a plain string. The next call saves the search parameters
        /// separately as JSON.
        /// </summary>
        [WampProcedure("com.iris.web_client.curio.save_state.item_id")]
        Task WebClientCurioSaveStateItemId(
            string itemId
        );

        [WampProcedure("com.iris.web_client.curio.save_state.search_params")]
        Task WebClientCurioSaveStateSearchParams(
            string searchParamsInJson
        );

        [WampProcedure("com.iris.web_client.subtitle_viewer.save_state")]
        Task WebClientSubtitleViewerSaveState(
            string json
        );

        [WampProcedure("com.iris.web_client.annotations_viewer.save_state")]
        Task WebClientAnnotationsViewerSaveState(
            string json
        );

        [WampProcedure("com.iris.web_client.general_messages_viewer.save_state")]
        Task WebClientGeneralMessagesViewerSaveState(
            string json
        );


        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.package_reader_quit")]
        Task PackageReaderQuit();

        /// <summary>
        /// id is nullable but has no default, so a caller must send it, possibly as null.
        /// </summary>
        [WampProcedure("com.iris.asset_metadata.set_selected_template_by_id")]
        Task AssetMetadataSetSelectedTemplateById(int? id);

        /// <summary>
        /// The template comes as a JSON string. Each template call returns its own result type
        /// nested in AssetMetadataValidationForIrisCloudHelper.
        /// </summary>
        [WampProcedure("com.iris.asset_metadata.save_template")]
        Task<AssetMetadataValidationForIrisCloudHelper.TemplateSaveResult> AssetMetadataSaveTemplate(
            string templateInJson
        );

        [WampProcedure("com.iris.asset_metadata.add_new_template")]
        Task<AssetMetadataValidationForIrisCloudHelper.AddNewTemplateResult> AssetMetadataAddNewTemplate();

        [WampProcedure("com.iris.asset_metadata.remove_template")]
        Task<AssetMetadataValidationForIrisCloudHelper.RemoveTemplateResult> AssetMetadataRemoveTemplate(
            int id
        );

        /// <summary>
        /// Takes a description and the file content as strings. The service does not read a file
        /// path for this call.
        /// </summary>
        [WampProcedure("com.iris.asset_metadata.import_template")]
        Task<AssetMetadataValidationForIrisCloudHelper.ImportTemplateResult> AssetMetadataImportTemplate(
            string description,
            string fileContent
        );

        [WampProcedure("com.iris.asset_metadata.export_template")]
        Task<AssetMetadataValidationForIrisCloudHelper.ExportTemplateResult> AssetMetadataExportTemplate(
            int id
        );

        /// <summary>
        /// Only a description is sent; the metadata to save is the service's current metadata.
        /// </summary>
        [WampProcedure("com.iris.asset_metadata.save_current_metadata_as_new_template")]
        Task<AssetMetadataValidationForIrisCloudHelper.SaveCurrentMetadataAsNewTemplateResult> AssetMetadataSaveCurrentMetadataAsNewTemplate(
            string description
        );




        #region IrisOne
        /// <summary>
        /// Returns the project users as an ObservableCollection of IAProjectUser.
        /// </summary>
        [WampProcedure("com.iris.get_project_users")]
        Task<ObservableCollection<CommonControls.Controls.MainPlayer.Dialog.Chat.IAProjectUser>> GetProjectUsers();

        /// <summary>
        /// Creates a project from a JSON asset package. The next call creates one from a file path.
        /// imageSequenceAssetsInJson defaults to null.
        /// </summary>
        [WampProcedure("com.iris.create_project_with_asset_package")]
        Task<CreateProjectResult> CreateProjectWithAssetPackageInWorkspace(int iWorkspaceID, string sProjectName, string assetPackageInJson, string imageSequenceAssetsInJson = null);

        [WampProcedure("com.iris.create_project")]
        Task<CreateProjectResult> CreateProjectInWorkspace(int iWorkspaceID, string sProjectName, string filePath);

        /// <summary>
        /// The name comes first and the target folder id second, the reverse of the order
        /// PasteFolder uses for its ids.
        /// </summary>
        [WampProcedure("com.iris.create_folder")]
        Task<CreateFolderResult> CreateFolder(string sFolderName, int targetFolderID);

        [WampProcedure("com.iris.paste_folder")]
        Task<PasteFolderResult> PasteFolder(int iSourceFolderID, int iTargetFolderID);

        /// <summary>
        /// The reparent calls take a list of source ids and one target folder, and both return
        /// ReparentResult.
        /// </summary>
        [WampProcedure("com.iris.reparent_folders")]
        Task<ReparentResult> ReparentFolders(List<int> sourceFolderIDs, int targetFolderID);

        [WampProcedure("com.iris.reparent_workspaces")]
        Task<ReparentResult> ReparentWorkspaces(List<int> sourceWorkspaceIDs, int targetFolderID);

        /// <summary>
        /// Copies workspaces rather than moving them, with the same argument shape as
        /// ReparentWorkspaces.
        /// </summary>
        [WampProcedure("com.iris.copy_workspaces_to_folder")]
        Task<CopyWorkspaceResult> CopyWorkspacesToFolder(List<int> sourceWorkspaceIDs, int targetFolderID);

        /// <summary>
        /// The workspace page and project page are set by separate calls.
        /// </summary>
        [WampProcedure("com.iris.set_workspace_page_number")]
        Task SetWorkspacePageNumber(int pageNumber);

        [WampProcedure("com.iris.set_project_page_number")]
        Task SetProjectPageNumber(int pageNumber);

        /// <summary>
        /// iNumItemsPerPage is needed because the page that holds a given project changes with the
        /// page size.
        /// </summary>
        [WampProcedure("com.iris.get_project_page_number_from_project_id")]
        Task<GetPageNumberResult> GetProjectPageNumberFromProjectID(int projectID, int iNumItemsPerPage);

        [WampProcedure("com.iris.set_assetpackage_view_mode")]
        Task SetAssetPackageViewModeMode(AppSettings.Annotations.AssetPackageViewMode assetPackageViewMode);

        /// <summary>
        /// The folder, workspace and project ids are set by three separate calls with no combined
        /// setter.
        /// </summary>
        [WampProcedure("com.iris.set_folder_ID")]
        Task SetFolderID(int folderID);

        [WampProcedure("com.iris.set_workspace_ID")]
        Task SetWorkspaceID(int workspaceID);

        [WampProcedure("com.iris.set_project_ID")]
        Task SetProjectID(int projectID);

        /// <summary>
        /// Takes the workspace id and a WorkspaceDetails.Settings object.
        /// </summary>
        [WampProcedure("com.iris.set_workspace_settings")]
        Task<SetWorkspaceSettingsResult> SetWorkspaceSettings(int iWorkspaceID, MainPlayer.Data.WorkspaceDetails.Settings workspaceSettings);

        [WampProcedure("com.iris.get_workspace_details")]
        Task<WorkspaceDetailsResult> GetWorkspaceDetails(int iWorkspaceID);


        /// <summary>
        /// Project rights and workspace rights are separate calls, but both return
        /// ProjectRightsResults.
        /// </summary>
        [WampProcedure("com.iris.project_rights")]
        Task<ProjectRightsResults> GetProjectRights();

        [WampProcedure("com.iris.workspace_rights")]
        Task<ProjectRightsResults> GetWorkspaceRights();

        /// <summary>
        /// The name comes first, then the parent folder id.
        /// </summary>
        [WampProcedure("com.iris.create_workspace")]
        Task<CreateWorkspaceResult> CreateWorkspace(string sWorkspaceName, int parentFolderID);

        /// <summary>
        /// Each delete takes only an id and returns its own result type.
        /// </summary>
        [WampProcedure("com.iris.delete_project")]
        Task<DeleteProjectResult> DeleteProject(int iProjectID);

        [WampProcedure("com.iris.delete_folder")]
        Task<DeleteFolderResult> DeleteFolder(int iFolderID);

        [WampProcedure("com.iris.delete_workspace")]
        Task<DeleteWorkspaceResult> DeleteWorkspace(int iWorkspaceID);

        /// <summary>
        /// The id comes first, then the new name, in each rename call.
        /// </summary>
        [WampProcedure("com.iris.rename_project")]
        Task<RenameProjectResult> RenameProject(int iProjectID, string sProjectName);

        [WampProcedure("com.iris.rename_workspace")]
        Task<RenameWorkspaceResult> RenameWorkspace(int iWorkspaceID, string sWorkspaceName);

        [WampProcedure("com.iris.rename_folder")]
        Task<RenameFolderResult> RenameFolder(int iFolderID, string sFolderName);

        /// <summary>
        /// projectIDsFilter limits the refresh to the listed projects within the page chosen by the
        /// page number and page size.
        /// </summary>
        [WampProcedure("com.iris.refresh_thumbnails")]
        Task RefreshThumbnails(int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, List<int> projectIDsFilter);

        /// <summary>
        /// sSearchGroupName is optional and null when left out.
        /// </summary>
        [WampProcedure("com.iris.get_groups")]
        Task<IAProjectsResults> GetGroups(int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, string sSearchGroupName = null);

        [WampProcedure("com.iris.get_folder_groups")]
        Task<IAFolderGroupResults> GetFolderGroups(int iFolderID, bool bIsSharedFolder);

        /// <summary>
        /// A single id parameter covers both folders and workspaces, and iIsFolder is sent with it.
        /// </summary>
        [WampProcedure("com.iris.update_folder_workspace_groups")]
        Task<MainPlayer.Data.WorkspaceDetails.UpdateFolderWorkspaceGroupsResults> UpdateFolderWorkspaceGroups(bool iIsFolder, int iFolderOrWorkspaceID, List<int> groupIDs);

        /// <summary>
        /// The start and end dates are plain strings, so their format is not fixed by this
        /// signature.
        /// </summary>
        [WampProcedure("com.iris.update_workspace_group_dates")]
        Task<MainPlayer.Data.WorkspaceDetails.UpdateWorkspaceGroupDatesResults> UpdateWorkspaceGroupDates(int iWorkspaceID, int iGroupID, string sStartDate, string sEndDate);

        /// <summary>
        /// The JSON package comes first and the project id second. SaveProjectAssetsForCurrentUser
        /// below takes the project id first.
        /// </summary>
        [WampProcedure("com.iris.set_assets_as_master")]
        Task<SaveProjectAssetsResults> SetAsMasterProject(string assetPackageInJson, int iProjectID);

        [WampProcedure("com.iris.save_project_assets_for_current_user")]
        Task<SaveProjectAssetsResults> SaveProjectAssetsForCurrentUser(int iProjectID, string assetPackageInJson, string imageSequenceAssetsInJson = null);

        /// <summary>
        /// Paged query: page number and page size, with an optional name search that defaults to
        /// null.
        /// </summary>
        [WampProcedure("com.iris.get_projects")]
        Task<IAProjectsResults> GetProjects(int iPageNumber, int iNumItemsPerPage, string sSearchProjectName = null);

        /// <summary>
        /// Adds the workspace id and the bSortCreationdate flag before the optional search name.
        /// </summary>
        [WampProcedure("com.iris.get_projects_by_workspace_id")]
        Task<IAProjectsResults> GetProjectsByWorkspaceID(int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, string sSearchProjectName = null);

        /// <summary>
        /// Takes several search names as a string array plus a nullable iSearchOperator, and both
        /// default to null.
        /// </summary>
        [WampProcedure("com.iris.get_workspaces")]
        Task<MainPlayer.Data.WorkspaceDetails.IAWorkspacesResults> GetWorkspaces(int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, string[] sSearchWorkspaceNames = null, int? iSearchOperator = null);

        [WampProcedure("com.iris.get_current_workspace_project_settings")]
        Task<WorkspaceAndProjectSettingsForIA> GetCurrentWorkspaceProjectSettings();

        /// <summary>
        /// Returns the detections list as a string for the given project.
        /// </summary>
        [WampProcedure("com.iris.get_project_data_detections_list")]
        Task<string> GetProjectDataDetectionsList(int iProjectID);

        [WampProcedure("com.iris.get_project")]
        Task<MainPlayer.Data.IAProjectResult> GetProject(int iProjectID);

        /// <summary>
        /// Returns a bool for the exact name sent.
        /// </summary>
        [WampProcedure("com.iris.project_name_exists")]
        Task<bool> ProjectNameExists(string sSearchProjectName);

        /// <summary>
        /// Both bools default to false, so a bare call opens the project without adding the user to
        /// its members and without forcing a thumbnail refresh.
        /// </summary>
        [WampProcedure("com.iris.open_project")]
        Task<MainPlayer.Data.Annotations.OpenProjectResult> OpenIAProject(int iProjectNumber, bool bAddLoggedInUserToProjectMembers = false, bool forceRefreshAnnotationThumbnails = false);
            
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.close_project")]
        Task CloseProject();

        [WampProcedure("com.iris.load_annotations")]
        Task<AnnotationsListWithDataDetectionTypes> LoadAnnotations();

        [WampProcedure("com.iris.load_messageboard")]
        Task<IAGeneralMessagesListByID> LoadMessageBoard();

        /// <summary>
        /// Two loaders return the same LoadAnnotationsXMLResults: one reads from a file path, the
        /// other from an XML string.
        /// </summary>
        [WampProcedure("com.iris.load_data_detection_annotations_from_XML")]
        Task<LoadAnnotationsXMLResults> LoadDataDetectionAnnotationsFromXML(string filePath);

        [WampProcedure("com.iris.load_data_detection_annotations_from_XML_string")]
        Task<LoadAnnotationsXMLResults> LoadDataDetectionAnnotationsFromXMLString(string sXML);

        /// <summary>
        /// Saves the annotations listed by id to XML and returns IASaveAnnotationsXMLResults.
        /// </summary>
        [WampProcedure("com.iris.save_data_detection_annotations_to_XML")]
        Task<IASaveAnnotationsXMLResults> SaveDataDetectionAnnotationsToXML(List<int> annotationIDs);

        [WampProcedure("com.iris.get_if_current_project_contains_segment_data")]
        Task<bool> GetIfCurrentProjectContainsSegmentData();

        [WampProcedure("com.iris.load_data_detections")]
        Task<DataDetectionAnnotationsAndList> LoadDataDetections();

        /// <summary>
        /// The annotation type is set and read through a pair of calls. The getter returns a
        /// nullable enum, so null is a possible answer.
        /// </summary>
        [WampProcedure("com.iris.set_annotations_type")]
        Task SetAnnotationsType(Annotation.ANNOTATION_TYPE type);

        [WampProcedure("com.iris.get_annotations_type")]
        Task<Annotation.ANNOTATION_TYPE?> GetAnnotationsType();

        /// <summary>
        /// Returns a long for the annotation delete. The data detection delete below returns
        /// nothing.
        /// </summary>
        [WampProcedure("com.iris.delete_annotations")]
        Task<long> DeleteAnnotations(List<int> annotationIDs);

        [WampProcedure("com.iris.delete_data_detections")]
        Task DeleteDataDetections(List<int> annotationIDs);

        /// <summary>
        /// The new annotation's type is the only argument.
        /// </summary>
        [WampProcedure("com.iris.add_annotation")]
        Task AddIAAnnotation(Annotation.ANNOTATION_TYPE type);

        [WampProcedure("com.iris.update_annotation_thumbnail")]
        Task UpdateIAAnnotationThumbnail(int annotationID);
    
        /// <summary>
        /// Refreshes one thumbnail by id. The next call refreshes all of them without arguments.
        /// </summary>
        [WampProcedure("com.iris.force_refresh_annotation_thumbnail")]
        Task ForceRefreshIAAnnotationThumbnail(int iAnnotationID);

        [WampProcedure("com.iris.force_refresh_all_annotation_thumbnails")]
        Task ForceRefreshIAAllAnnotationThumbnails();

        [WampProcedure("com.iris.add_data_detection_annotation")]
        Task AddDataDetectionAnnotation();

        /// <summary>
        /// dataDetections is a plain string for the given annotation.
        /// </summary>
        [WampProcedure("com.iris.update_annotation_data_detection")]
        Task UpdateAnnotationDataDetection(int iAnnotationID, string dataDetections);

        /// <summary>
        /// Messages are addressed by iMessageID, and each call returns its own result type.
        /// </summary>
        [WampProcedure("com.iris.delete_annotation_message")]
        Task<DeleteMessageResult> DeleteAnnotationMessages(int iMessageID);

        [WampProcedure("com.iris.update_annotation_message")]
        Task<UpdateMessageResult> UpdateAnnotationMessages(int iMessageID, string sMessage);

        /// <summary>
        /// The three request calls return a plain Task, so whatever they fetch is not in the call
        /// result.
        /// </summary>
        [WampProcedure("com.iris.request_general_messages")]
        Task RequestGeneralMessages(int iProjectID);

        [WampProcedure("com.iris.request_annotation_messages")]
        Task RequestAnnotationMessages(int iAnnotationID);

        [WampProcedure("com.iris.request_data_detection_messages")]
        Task RequestDataDetectionMessages(int iAnnotationID);

        /// <summary>
        /// Although named Toggle, it carries the target state in bShow.
        /// </summary>
        [WampProcedure("com.iris.toggle_show_priority_numbers")]
        Task ToggleShowPriorityNumbers(bool bShow);

        [WampProcedure("com.iris.read_annotation_messages")]
        Task ReadAnnotationMessages();

        /// <summary>
        /// Adding an annotation message and adding a general message both return a bool.
        /// </summary>
        [WampProcedure("com.iris.add_annotation_message")]
        Task<bool> AddAnnotationMessage(int iAnnotationID, string sMessage);

        [WampProcedure("com.iris.add_general_message")]
        Task<bool> AddGeneralMessage(int iProjectID, string sMessage);

        /// <summary>
        /// Priority is a plain int, so its range is not fixed by the signature.
        /// </summary>
        [WampProcedure("com.iris.set_annotation_priority")]
        Task<bool> SetAnnotationPiority(int iAnnotationID, int iPriority);

        /// <summary>
        /// The edited times come as an EditedAnnotation object from IrisDB.cPostGresDatabase.
        /// </summary>
        [WampProcedure("com.iris.update_annotation_times")]
        Task<bool> UpdateAnnotationTimes(IrisDB.cPostGresDatabase.EditedAnnotation editedAnnotation);
        #endregion

        #region iris annotations project
        /// <summary>
        /// The QC result comes in as a string. Load and the state getter take no arguments.
        /// </summary>
        [WampProcedure("com.iris.project.save_qc_result")]
        Task<AnnotationProject.ProjectsManager.Project_SaveQCResult_Result> Project_SaveQCResult(
            string qcResult
        );
        [WampProcedure("com.iris.project.load_qc_result")]
        Task<AnnotationProject.ProjectsManager.Project_LoadQCResult_Result> Project_LoadQCResult();
        [WampProcedure("com.iris.project.qc_result_get_state_json")]
        Task<string> Project_QCResult_GetStateJSON();
        /// <summary>
        /// Report generation and the notification call below each take a Param type and return a
        /// Result type from their own manager class.
        /// </summary>
        [WampProcedure("com.iris.project.generate_qc_report")]
        Task<QCReportManager.GenerateQCReport_Result> Project_GenerateQCReport(QCReportManager.GenerateQCReport_Param param);
        [WampProcedure("com.iris.project.send_notification_for_qc_report")]
        Task<NotificationManager.SendNotificationForQCReport_Result> Project_SendNotificationForQCReport(NotificationManager.SendNotificationForQCReport_Param param);
        #endregion

        #region iris account

        /// <summary>
        /// Account details are read and saved through a typed AccountDetailsData and a Param/Result
        /// pair.
        /// </summary>
        [WampProcedure("com.iris.account.get_account_details")]
        Task<AccountManager.AccountDetailsData> Account_GetAccountDetails();

        [WampProcedure("com.iris.account.save_account_details")]
        Task<AccountManager.Account_SaveAccountDetails_Result> Account_SaveAccountDetails(
            AccountManager.Account_SaveAccountDetails_Param param
        );


        #endregion

        #region IDcpManager
        /// <summary>
        /// Returns all DCP manager data in one DCPManagerData object.
        /// </summary>
        [WampProcedure("com.iris.dcp_manager.get_data")]
        Task<DCPManager.Data.DCPManagerData> DCPManager_GetData();

        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.dcp_manager.use_universal_certificate")]
        Task DCPManager_UseUniversalCertificate();

        [WampProcedure("com.iris.dcp_manager.export_public_certificate")]
        Task<CertificateManager.ExportPublicCertificate_Result> DCPManager_ExportPublicCertificate();

        /// <summary>
        /// Certificate import takes an ImportCertificateData object and returns a typed result.
        /// Export takes no arguments.
        /// </summary>
        [WampProcedure("com.iris.dcp_manager.import_certificate")]
        Task<CertificateManager.ImportCertificate_Result> DCPManager_ImportCertificate(CertificateManager.ImportCertificateData param);


        /// <summary>
        /// Removes a KDM by a uuid string.
        /// </summary>
        [WampProcedure("com.iris.dcp_manager.remove_kdm")]
        Task<KDMs.RemoveKDM_Result> DCPManager_RemoveKDM(string kdm_uuid);

        /// <summary>
        /// The KDM comes as a string, and overwrite defaults to false.
        /// </summary>
        [WampProcedure("com.iris.dcp_manager.import_kdm")]
        Task<KDMs.ImportKDM_Result> DCPManager_ImportKDM(
            string kdmFile,
            bool overwrite = false);
        #endregion






        #region Logging box
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.clear_logs")]
        Task ClearLogs();

        /// <summary>
        /// The log state is the LogState enum nested in IXVELIO.Util.Logger.
        /// </summary>
        [WampProcedure("com.iris.add_to_logging_viewer")]
        Task AddToLoggingViewer(string sLogText, IXVELIO.Util.Logger.LogState logState);

        /// <summary>
        /// Paged log query: iFilter is a plain int and the search text is optional.
        /// </summary>
        [WampProcedure("com.iris.get_logs")]
        Task<MainPlayer.Data.LogHandler.IALogResults> GetLogs(
            int iPageNumber,
            int iNumItemsPerPage,
            int iFilter,
            string sSearchLogMessage = null);

        #endregion


        #region settings

        /// <summary>
        /// Returns the cPACCodePages value from CaptionsDecoderLibrary.
        /// </summary>
        [WampProcedure("com.iris.get_pac_code_setting")]
        Task<CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages> GetPACCodePageSetting();
        #endregion


        #region show dialog message
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.disable_show_license_expire_or_is_about_to_expire_notice")]
        Task DisableShowLicenseExpireOrIsAboutToExpireNotice();
        #endregion


        #region assets errors
        /// <summary>
        /// The waveform and vectorscope error queries each take a Param type and return a Result
        /// type nested in AssetsErrorsManager.
        /// </summary>
        [WampProcedure("com.iris.assets_errors.video_errors.waveforms.get_errors")]
        Task<AssetsErrorsManager.VideoErrors_Waveforms_GetErrors_Result> AssetsErrors_VideoErrors_Waveforms_GetErrors(
            AssetsErrorsManager.VideoErrors_Waveforms_GetErrors_Param param
        );

        [WampProcedure("com.iris.assets_errors.video_errors.vectorscope.get_errors")]
        Task<AssetsErrorsManager.VideoErrors_Vectorscope_GetErrors_Result> AssetsErrors_VideoErrors_Vectorscope_GetErrors(
            AssetsErrorsManager.VideoErrors_Vectorscope_GetErrors_Param param
        );
        #endregion


        #region video toolbar


        /// <summary>
        /// The toolbar's line range has separate calls for visibility, showing markers, mode, start
        /// and end. Start and end are plain ints that the signatures do not order.
        /// </summary>
        [WampProcedure("com.iris.video_toolbar.set_is_visible")]
        Task VideoToolbar_SetIsVisible(
            bool value
        );

        [WampProcedure("com.iris.video_toolbar.set_show_line_range_markers")]
        Task VideoToolbar_SetShowLineRangeMarkers(
            bool value
        );

        [WampProcedure("com.iris.video_toolbar.set_line_range_mode")]
        Task VideoToolbar_SetLineRangeMode(
            AXPlayerWrapper.LineRangeMode value
        );

        [WampProcedure("com.iris.video_toolbar.set_line_range_start")]
        Task VideoToolbar_SetLineRangeStart(
            int value
        );
        [WampProcedure("com.iris.video_toolbar.set_line_range_end")]
        Task VideoToolbar_SetLineRangeEnd(
            int value
        );




        /// <summary>
        /// The four active-line calls take no value; each sets or clears the start or end of the
        /// active video lines.
        /// </summary>
        [WampProcedure("com.iris.video_toolbar.set_start_active_line_of_video")]
        Task VideoToolbar_SetStartActiveLineOfVideo();

        [WampProcedure("com.iris.video_toolbar.set_end_active_line_of_video")]
        Task VideoToolbar_SetEndActiveLineOfVideo();

        [WampProcedure("com.iris.video_toolbar.clear_start_active_line_of_video")]
        Task VideoToolbar_ClearStartActiveLineOfVideo();

        [WampProcedure("com.iris.video_toolbar.clear_end_active_line_of_video")]
        Task VideoToolbar_ClearEndActiveLineOfVideo();
        #endregion



        #region Waveforms
        /// <summary>
        /// The thresholds below are sent as ints, and the URI is used exactly as written.
        /// </summary>
        [WampProcedure("com.iris.waveforms.set_show_errors")]
        Task Waveforms_SetShowErrors(
            bool value
        );

        [WampProcedure("com.iris.waveforms.set_error_black_threshold_perecent")]
        Task Waveforms_SetErrorBlackThresholdPerecent(
            int value
        );

        [WampProcedure("com.iris.waveforms.set_error_white_threshold_perecent")]
        Task Waveforms_SetErrorWhiteThresholdPerecent(
            int value
        );

        /// <summary>
        /// This sync flag sits beside the waveform's own line range mode, start and end setters.
        /// Vectorscope and spectrascope have the same set of calls.
        /// </summary>
        [WampProcedure("com.iris.waveforms.set_line_range_sync_from_video_tools_common_settings")]
        Task Waveforms_SetLineRangeSyncFromVideoToolsCommonSettings(
            bool value
        );

        [WampProcedure("com.iris.waveforms.set_line_range_mode")]
        Task Waveforms_SetLineRangeMode(
            AXPlayerWrapper.LineRangeMode value
        );

        [WampProcedure("com.iris.waveforms.set_line_range_start")]
        Task Waveforms_SetLineRangeStart(
            int value
        );

        [WampProcedure("com.iris.waveforms.set_line_range_end")]
        Task Waveforms_SetLineRangeEnd(
            int value
        );
        #endregion




        #region Vectorscope
        /// <summary>
        /// Show errors and the error threshold are separate calls; the threshold is a plain int.
        /// </summary>
        [WampProcedure("com.iris.vectorscope.set_show_errors")]
        Task Vectorscope_SetShowErrors(
            bool value
        );

        [WampProcedure("com.iris.vectorscope.set_error_threshold_perecent")]
        Task Vectorscope_SetErrorThresholdPerecent(
            int value
        );

        /// <summary>
        /// Has the same line range sync, mode, start and end pattern as the waveform calls.
        /// </summary>
        [WampProcedure("com.iris.vectorscope.set_line_range_sync_from_video_tools_common_settings")]
        Task Vectorscope_SetLineRangeSyncFromVideoToolsCommonSettings(
            bool value
        );
        [WampProcedure("com.iris.vectorscope.set_line_range_mode")]
        Task Vectorscope_SetLineRangeMode(
            AXPlayerWrapper.LineRangeMode value
        );

        [WampProcedure("com.iris.vectorscope.set_line_range_start")]
        Task Vectorscope_SetLineRangeStart(
            int value
        );

        [WampProcedure("com.iris.vectorscope.set_line_range_end")]
        Task Vectorscope_SetLineRangeEnd(
            int value
        );
        #endregion




        #region Spectrascope
        /// <summary>
        /// The spectrascope has the line range calls but no show-errors or threshold calls.
        /// </summary>
        [WampProcedure("com.iris.spectrascope.set_line_range_sync_from_video_tools_common_settings")]
        Task Spectrascope_SetLineRangeSyncFromVideoToolsCommonSettings(
            bool value
        );

        [WampProcedure("com.iris.spectrascope.set_line_range_mode")]
        Task Spectrascope_SetLineRangeMode(
            AXPlayerWrapper.LineRangeMode value
        );

        [WampProcedure("com.iris.spectrascope.set_line_range_start")]
        Task Spectrascope_SetLineRangeStart(
            int value
        );

        [WampProcedure("com.iris.spectrascope.set_line_range_end")]
        Task Spectrascope_SetLineRangeEnd(
            int value
        );
        #endregion




        #region Audio Meter
        /// <summary>
        /// Max, min and step are separate int calls, and nothing in these signatures links the
        /// three values.
        /// </summary>
        [WampProcedure("com.iris.audio_meter.set_range_max")]
        Task AudioMeter_SetRangeMax(
            int value
        );

        [WampProcedure("com.iris.audio_meter.set_range_min")]
        Task AudioMeter_SetRangeMin(
            int value
        );

        [WampProcedure("com.iris.audio_meter.set_range_step")]
        Task AudioMeter_SetRangeStep(
            int value
        );
        #endregion


        #region Audio Waveforms
        /// <summary>
        /// The audio waveform range max and min are separate int calls, like the audio meter range.
        /// </summary>
        [WampProcedure("com.iris.audio_waveforms.set_range_max")]
        Task AudioWaveforms_SetRangeMax(
            int value
        );

        [WampProcedure("com.iris.audio_waveforms.set_range_min")]
        Task AudioWaveforms_SetRangeMin(
            int value
        );

        /// <summary>
        /// The zoom step is chosen by the AudioWaveformZoom_Action enum.
        /// </summary>
        [WampProcedure("com.iris.audio_waveforms.zoom")]
        Task AudioWaveforms_Zoom(
            AXPlayerWrapper.AudioWaveformZoom_Action action
        );

        /// <summary>
        /// x is an int coordinate sent by the client.
        /// </summary>
        [WampProcedure("com.iris.audio_waveforms.double_clicked")]
        Task AudioWaveforms_DoubleClicked(
            int x
        );

        /// <summary>
        /// Horizontal and vertical scroll positions are separate int setters.
        /// </summary>
        [WampProcedure("com.iris.audio_waveforms.set_horz_scroll_pos")]
        Task SetAudioWaveformHorzScrollPosition(
            int value
        );

        [WampProcedure("com.iris.audio_waveforms.set_vert_scroll_pos")]
        Task SetAudioWaveformVertScrollPosition(
            int value
        );

        [WampProcedure("com.iris.audio_waveforms.set_audio_source")]
        Task AudioWaveforms_SetAudioSource(
            MainPlayer.Data.AXPlayerController.AudioSource value
        );

        [WampProcedure("com.iris.audio_waveforms.set_show_in_log_scale")]
        Task AudioWaveforms_SetShowInLogScale(
            bool value
        );

        [WampProcedure("com.iris.audio_waveforms.set_show_loudness_overlay")]
        Task AudioWaveforms_SetShowLoudnessOverlay(
            bool value
        );

        [WampProcedure("com.iris.audio_waveforms.set_show_loudness_panel")]
        Task AudioWaveforms_SetShowLoudnessPanel(
            bool value
        );

        /// <summary>
        /// Each color is a WPF System.Windows.Media.Color struct, so the client must send a value
        /// the serializer can map to that struct.
        /// </summary>
        [WampProcedure("com.iris.audio_waveforms.set_waveform_color1")]
        Task AudioWaveforms_SetWaveformColor1(
            System.Windows.Media.Color value
        );
        [WampProcedure("com.iris.audio_waveforms.set_waveform_color2")]
        Task AudioWaveforms_SetWaveformColor2(
            System.Windows.Media.Color value
        );

        [WampProcedure("com.iris.audio_waveforms.set_auto_start_loudness_measurement")]
        Task AudioWaveforms_SetAutoStartLoudnessMeasurement(
            bool value
        );

        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [WampProcedure("com.iris.audio_waveforms.cancel_load_data")]
        Task AudioWaveforms_CancelLoadData();
        #endregion




        #region Timeline
        /// <summary>
        /// Waveform and vectorscope errors have separate bool switches for logging to the timeline.
        /// </summary>
        [WampProcedure("com.iris.timeline.set_assets_errors_log_to_timeline_waveforms")]
        Task Timeline_SetAssetsErrorsLogToTimeline_Waveforms(
            bool value
        );

        [WampProcedure("com.iris.timeline.set_assets_errors_log_to_timeline_vectorscope")]
        Task Timeline_SetAssetsErrorsLogToTimeline_Vectorscope(
            bool value
        );

        /// <summary>
        /// The waveform and vectorscope exports both return TimelineManager.ExportErrorsResult.
        /// </summary>
        [WampProcedure("com.iris.timeline.export_errors_waveforms")]
        Task<TimelineSettings.TimelineManager.ExportErrorsResult> Timeline_ExportErrors_Waveforms();

        [WampProcedure("com.iris.timeline.export_errors_vectorscope")]
        Task<TimelineSettings.TimelineManager.ExportErrorsResult> Timeline_ExportErrors_Vectorscope();
        #endregion




        #region Audio Routing

        /// <summary>
        /// Page size and page number are separate int setters.
        /// </summary>
        [WampProcedure("com.iris.audio_routing.set_page_size")]
        Task AudioRouting_SetPageSize(
            int value
        );

        [WampProcedure("com.iris.audio_routing.set_page_no")]
        Task AudioRouting_SetPageNo(
            int value
        );

        /// <summary>
        /// Placed in the audio routing region, but its URI has no audio_routing part and it takes
        /// no arguments.
        /// </summary>
        [WampProcedure("com.iris.video_rerender")]
        Task VideoReRender();

        /// <summary>
        /// Each routing profile call returns its own Result type nested in AudioRoutingManager.
        /// </summary>
        [WampProcedure("com.iris.audio_routing.get_profiles")]
        Task<AudioRouting.AudioRoutingManager.GetProfiles_Result> AudioRouting_GetProfiles();

        [WampProcedure("com.iris.audio_routing.load_profile")]
        Task<AudioRouting.AudioRoutingManager.LoadProfile_Result> AudioRouting_LoadProfile(
            int id
        );

        /// <summary>
        /// id is nullable but has no default, so a caller must send it, possibly as null.
        /// </summary>
        [WampProcedure("com.iris.audio_routing.save_current_routing_as_profile")]
        Task<AudioRouting.AudioRoutingManager.SaveCurrentRoutingAsProfile_Result> AudioRouting_SaveCurrentRoutingAsProfile(
            int? id,
            string description
        );

        [WampProcedure("com.iris.audio_routing.delete_profile")]
        Task<AudioRouting.AudioRoutingManager.DeleteProfile_Result> AudioRouting_DeleteProfile(
            int id
        );

        #endregion



        #region LiveLoudness
        /// <summary>
        /// The input and output values are separate calls, and each takes a ulong.
        /// </summary>
        [WampProcedure("com.iris.live_loudness.set_current_loudness_measurework_for_input")]
        Task LiveLoudness_SetCurrentLoudnessMeasurementWork_ForInput(
            ulong value
        );

        [WampProcedure("com.iris.live_loudness.set_current_loudness_measurework_for_output")]
        Task LiveLoudness_SetCurrentLoudnessMeasurementWork_ForOutput(
            ulong value
        );
        #endregion




        #region Playlist
        /// <summary>
        /// Playlist items are named by uuid strings. The remove and move calls take lists of them.
        /// </summary>
        [WampProcedure("com.iris.playlist.play_item")]
        Task Playlist_PlayItem(
            string itemUuid
        );

        [WampProcedure("com.iris.playlist.remove_items")]
        Task Playlist_RemoveItems(
            List<string> itemsUuid
        );

        /// <summary>
        /// Adds an item from a JSON asset package, as OpenAssetPackage does.
        /// imageSequenceAssetsInJson defaults to null.
        /// </summary>
        [WampProcedure("com.iris.playlist.add_item")]
        Task Playlist_AddItem(
            string assetPackageInJson,
            string imageSequenceAssetsInJson = null
        );

        /// <summary>
        /// Moving up and moving down are separate calls over the same uuid lists.
        /// </summary>
        [WampProcedure("com.iris.playlist.move_items_up")]
        Task Playlist_MoveItemsUp(
            List<string> itemsUuid
        );

        [WampProcedure("com.iris.playlist.move_items_down")]
        Task Playlist_MoveItemsDown(
            List<string> itemsUuid
        );

        /// <summary>
        /// Previous and next take no arguments.
        /// </summary>
        [WampProcedure("com.iris.playlist.play_previous")]
        Task Playlist_PlayPrevious();

        [WampProcedure("com.iris.playlist.play_next")]
        Task Playlist_PlayNext();
        #endregion





        #region QC Result Form

        /// <summary>
        /// Returns a QCResult_Form and takes no arguments.
        /// </summary>
        [WampProcedure("com.iris.qc_result.get_form")]
        Task<QCResult_Form> QCResult_GetForm();

        #endregion





        #region WebRTC Streaming

        /// <summary>
        /// The resolution is the StreamingResolution enum nested in ScalingForStreaming.
        /// </summary>
        [WampProcedure("com.iris.webrtc.streaming.set_resolution")]
        Task WebrtcStreaming_SetResolution(
            IrisCloud.ScalingForStreaming.StreamingResolution resolution
        );

        #endregion





        #region Network Stream
        /// <summary>
        /// Saves one URL string.
        /// </summary>
        [WampProcedure("com.iris.save_last_open_network_stream_url")]
        Task SaveLastOpenNetworkStreamUrl(
            string value
        );
        #endregion




        #region Mini Player

        /// <summary>
        /// Takes the AXPlayerWrapper DisplaySize enum.
        /// </summary>
        [WampProcedure("com.iris.set_display_size")]
        Task SetDisplaySize(
            AXPlayerWrapper.DisplaySize value
        );

        #endregion
    }
}
