/*
 * Exposes the player's tool-panel, audio-routing, loudness, playlist and streaming operations as
 * async service methods, and every one of them runs its body through TaskRun and awaits it. Most
 * setters pass a value to a manager reached through wampHostManager, such as the waveforms,
 * vectorscope, spectrascope, audio meter, audio waveforms, timeline or audio routing manager.
 * Others write straight into the AppSettings or StateSettings singleton data, call
 * axPlayerController, or act on the PlaylistManager and AudioLoudnessManager singletons. The file
 * keeps no state of its own, so repeated calls to the same setter simply overwrite each other and
 * the last write wins. The nested classes at the end only carry data between the open-file, Dolby
 * Vision and loading-status code and the caller.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.IrisCloud.ScalingForStreaming;
using static CommonControls.Code.MainPlayer.OpenFileManager.OpenFileManager;
using static CommonControls.Code.MainPlayer.WebSocket.AudioRouting.AudioRoutingManager;
using static CommonControls.Code.MainPlayer.WebSocket.TimelineSettings.TimelineManager;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        /// <summary>
        /// Sets how the waveform monitor picks its video lines. The start and end setters below
        /// give the range that this mode applies to.
        /// </summary>
        public async Task Waveforms_SetLineRangeMode(LineRangeMode value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetLineRangeMode(value); });
        }

        public async Task Waveforms_SetLineRangeStart(int value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetLineRangeStart(value); });
        }

        public async Task Waveforms_SetLineRangeEnd(int value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetLineRangeEnd(value); });
        }

        public async Task Vectorscope_SetShowErrors(bool value)
        {
            await TaskRun(() => { wampHostManager.vectorscopeManager.SetShowErrors(value); });
        }

        public async Task Vectorscope_SetErrorThresholdPerecent(int value)
        {
            await TaskRun(() => { wampHostManager.vectorscopeManager.SetErrorThresholdPerecent(value); });
        }

        /// <summary>
        /// Passes a flag that, by its name, makes the vectorscope follow the line range shared by
        /// the video tools. The manager method it calls is spelled with a doubled "s", and that
        /// exact name must be kept.
        /// </summary>
        public async Task Vectorscope_SetLineRangeSyncFromVideoToolsCommonSettings(bool value)
        {
            await TaskRun(() => { wampHostManager.vectorscopeManager.SetLineRangeSyncFromVideoToolsCommonSettingss(value); });
        }

        public async Task Vectorscope_SetLineRangeMode(LineRangeMode value)
        {
            await TaskRun(() => { wampHostManager.vectorscopeManager.SetLineRangeMode(value); });
        }

        public async Task Vectorscope_SetLineRangeStart(int value)
        {
            await TaskRun(() => { wampHostManager.vectorscopeManager.SetLineRangeStart(value); });
        }

        public async Task Vectorscope_SetLineRangeEnd(int value)
        {
            await TaskRun(() => { wampHostManager.vectorscopeManager.SetLineRangeEnd(value); });
        }

        /// <summary>
        /// Works the same way as the vectorscope sync setter, but sends the flag to the
        /// spectrascope manager under the same doubled-"s" method name.
        /// </summary>
        public async Task Spectrascope_SetLineRangeSyncFromVideoToolsCommonSettings(bool value)
        {
            await TaskRun(() => { wampHostManager.spectrascopeManager.SetLineRangeSyncFromVideoToolsCommonSettingss(value); });
        }

        public async Task Spectrascope_SetLineRangeMode(LineRangeMode value)
        {
            await TaskRun(() => { wampHostManager.spectrascopeManager.SetLineRangeMode(value); });
        }

        public async Task Spectrascope_SetLineRangeStart(int value)
        {
            await TaskRun(() => { wampHostManager.spectrascopeManager.SetLineRangeStart(value); });
        }

        public async Task Spectrascope_SetLineRangeEnd(int value)
        {
            await TaskRun(() => { wampHostManager.spectrascopeManager.SetLineRangeEnd(value); });
        }

        /// <summary>
        /// The audio meter's maximum, minimum and step are set separately, one call each. Nothing
        /// here checks them against each other, so a maximum below the minimum goes through as it
        /// is.
        /// </summary>
        public async Task AudioMeter_SetRangeMax(int value)
        {
            await TaskRun(() => { wampHostManager.audioMeterManager.SetRangeMax(value); });
        }

        public async Task AudioMeter_SetRangeMin(int value)
        {
            await TaskRun(() => { wampHostManager.audioMeterManager.SetRangeMin(value); });
        }

        public async Task AudioMeter_SetRangeStep(int value)
        {
            await TaskRun(() => { wampHostManager.audioMeterManager.SetRangeStep(value); });
        }

        public async Task AudioWaveforms_SetRangeMax(int value)
        {
            await TaskRun(() => { wampHostManager.audioWaveformsManager.SetRangeMax(value); });
        }

        public async Task AudioWaveforms_SetRangeMin(int value)
        {
            await TaskRun(() => { wampHostManager.audioWaveformsManager.SetRangeMin(value); });
        }

        /// <summary>
        /// Sends a zoom action to the audio waveforms manager and leaves it to that manager to turn
        /// the action into a new zoom level.
        /// </summary>
        public async Task AudioWaveforms_Zoom(AudioWaveformZoom_Action action)
        {
            await TaskRun(() => { wampHostManager.audioWaveformsManager.Zoom(action); });
        }

        /// <summary>
        /// x is the horizontal position of the double click, passed to the manager as an int; the
        /// manager decides what the click does.
        /// </summary>
        public async Task AudioWaveforms_DoubleClicked(int x)
        {
            await TaskRun(() =>
            {
                wampHostManager.audioWaveformsManager.DoubleClicked(x);
            });
        }

        /// <summary>
        /// Writes the scroll position straight into a member of the audio waveforms manager instead
        /// of calling a method. Any reaction to the new position therefore depends on how that
        /// member is read later.
        /// </summary>
        public async Task SetAudioWaveformHorzScrollPosition(int value)
        {
            await TaskRun(() =>
            {
                wampHostManager.audioWaveformsManager.audioWaveformHorzScrollPos = value;
            });
        }

        public async Task SetAudioWaveformVertScrollPosition(int value)
        {
            await TaskRun(() =>
            {
                wampHostManager.audioWaveformsManager.audioWaveformVertScrollPos = value;
            });
        }

        /// <summary>
        /// Stores the chosen audio source in the persisted AppSettings. If the settings data has
        /// not been loaded and is still null, the value is silently dropped and nothing is thrown.
        /// The other audio-waveform setters below follow the same pattern.
        /// </summary>
        public async Task AudioWaveforms_SetAudioSource(AXPlayerController.AudioSource value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.audioSource = value;
                }
            });
        }

        public async Task AudioWaveforms_SetShowInLogScale(bool value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.showInLogScale = value;
                }
            });
        }

        public async Task AudioWaveforms_SetShowLoudnessOverlay(bool value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.showLoudnessOverlay = value;
                }
            });
        }

        public async Task AudioWaveforms_SetShowLoudnessPanel(bool value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.showLoudnessPanel = value;
                }
            });
        }

        /// <summary>
        /// waveformColor1 and waveformColor2 are set by separate calls, so the two colours can be
        /// changed one at a time.
        /// </summary>
        public async Task AudioWaveforms_SetWaveformColor1(Color value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.waveformColor1 = value;
                }
            });
        }
        public async Task AudioWaveforms_SetWaveformColor2(Color value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.waveformColor2 = value;
                }
            });
        }

        /// <summary>
        /// The settings member it writes is spelled autoStartLoudenssMeasurement, and that exact
        /// spelling must be kept.
        /// </summary>
        public async Task AudioWaveforms_SetAutoStartLoudnessMeasurement(bool value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioWaveforms.autoStartLoudenssMeasurement = value;
                }
            });
        }

        /// <summary>
        /// Goes to axPlayerController and not to the waveforms manager, because the audio waveform
        /// data is loaded by the controller.
        /// </summary>
        public async Task AudioWaveforms_CancelLoadData()
        {
            await TaskRun(() => { axPlayerController.CancelLoadAudioWaveformData(); });
        }

        /// <summary>
        /// Turns logging of waveform errors onto the timeline on or off. The vectorscope version
        /// below is a separate switch, so either one can be on without the other.
        /// </summary>
        public async Task Timeline_SetAssetsErrorsLogToTimeline_Waveforms(bool value)
        {
            await TaskRun(() => { wampHostManager.timelineManager.SetAssetsErrorsLogToTimeline_Waveforms(value); });
        }

        public async Task Timeline_SetAssetsErrorsLogToTimeline_Vectorscope(bool value)
        {
            await TaskRun(() => { wampHostManager.timelineManager.SetAssetsErrorsLogToTimeline_Vectorscope(value); });
        }

        /// <summary>
        /// Returns whatever result the timeline manager builds when it exports the logged waveform
        /// errors. The first argument passed to TaskRun here is null.
        /// </summary>
        public async Task<ExportErrorsResult> Timeline_ExportErrors_Waveforms()
        {
            return await TaskRun<ExportErrorsResult>(null, () => { return wampHostManager.timelineManager.ExportErrors_Waveforms(); });
        }

        public async Task<ExportErrorsResult> Timeline_ExportErrors_Vectorscope()
        {
            return await TaskRun<ExportErrorsResult>(null, () => { return wampHostManager.timelineManager.ExportErrors_Vectorscope(); });
        }

        /// <summary>
        /// Page size and page number of the audio routing view are stored separately in
        /// AppSettings, and neither setter clamps the page number to the page count. Both are
        /// skipped when the settings data is null.
        /// </summary>
        public async Task AudioRouting_SetPageSize(int value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioRouting.pageSize = value;
                }
            });
        }
        public async Task AudioRouting_SetPageNo(int value)
        {
            await TaskRun(() =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if (settings != null)
                {
                    settings.audioRouting.pageNo = value;
                }
            });
        }

        /// <summary>
        /// Asks the controller to render the current video again, for example after a display
        /// setting has changed.
        /// </summary>
        public async Task VideoReRender()
        {
            await TaskRun(() => { axPlayerController.VideoReRender(); });
        }

        public async Task<GetProfiles_Result> AudioRouting_GetProfiles()
        {
            return await TaskRun<GetProfiles_Result>(null, () => { return wampHostManager.audioRoutingManager.GetProfiles(); });
        }

        /// <summary>
        /// id is the identifier of a routing profile, as listed by AudioRouting_GetProfiles.
        /// </summary>
        public async Task<LoadProfile_Result> AudioRouting_LoadProfile(int id)
        {
            return await TaskRun<LoadProfile_Result>(null, () => { return wampHostManager.audioRoutingManager.LoadProfile(id); });
        }

        /// <summary>
        /// Unlike GetProfiles and LoadProfile, SaveCurrentRoutingAsProfile is called at once when
        /// this method runs, and its return value is handed to TaskRun rather than a delegate. A
        /// null id is passed on unchanged to the manager.
        /// </summary>
        public async Task<SaveCurrentRoutingAsProfile_Result> AudioRouting_SaveCurrentRoutingAsProfile(int? id, string description)
        {
            return await TaskRun<SaveCurrentRoutingAsProfile_Result>(null, wampHostManager.audioRoutingManager.SaveCurrentRoutingAsProfile(id, description));
        }

        /// <summary>
        /// Like the save call above, DeleteProfile is called directly and its return value is
        /// passed to TaskRun.
        /// </summary>
        public async Task<DeleteProfile_Result> AudioRouting_DeleteProfile(int id)
        {
            return await TaskRun<DeleteProfile_Result>(null, wampHostManager.audioRoutingManager.DeleteProfile(id));
        }

        /// <summary>
        /// Looks through the input measurement works for the first one whose IDFromOCX equals value
        /// and makes it the source of live loudness data. If several works share that id the first
        /// one wins. If none matches, the current work is left as it was.
        /// </summary>
        public async Task LiveLoudness_SetCurrentLoudnessMeasurementWork_ForInput(ulong value)
        {
            await TaskRun(() =>
            {
                var mgr = IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.AudioLoudnessManager.AudioLoudnessManager>.Instance;

                var curWork = mgr.loudnessMeasurementWorks.FirstOrDefault(w => w.IDFromOCX == value);
                if (curWork != null)
                {
                    mgr.currentLoudnessMeasurementWorkForLiveData = curWork;
                }
            });
        }

        /// <summary>
        /// Searches the output measurement works instead, but sets the same
        /// currentLoudnessMeasurementWorkForLiveData member as the input version. So whichever of
        /// the two methods runs last decides which work feeds the live display.
        /// </summary>
        public async Task LiveLoudness_SetCurrentLoudnessMeasurementWork_ForOutput(ulong value)
        {
            await TaskRun(() =>
            {
                var mgr = IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.AudioLoudnessManager.AudioLoudnessManager>.Instance;

                var curWork = mgr.outputLoudnessMeasurementWorks.FirstOrDefault(w => w.IDFromOCX == value);
                if (curWork != null)
                {
                    mgr.currentLoudnessMeasurementWorkForLiveData = curWork;
                }
            });
        }

        /// <summary>
        /// Items are identified by UUID string, and playback of the item is left entirely to the
        /// PlaylistManager singleton.
        /// </summary>
        public async Task Playlist_PlayItem(string itemUuid)
        {
            await TaskRun(() =>
            {
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance.Play(itemUuid);
            });
        }

        public async Task Playlist_RemoveItems(List<string> itemsUuid)
        {
            await TaskRun(() =>
            {
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance.RemovePlaylistItems(itemsUuid);
            });
        }

        /// <summary>
        /// Builds an asset package from the package JSON and, if given, the image-sequence JSON,
        /// then appends it to the playlist. imageSequenceAssetsInJson defaults to null, so callers
        /// without an image sequence can leave it out.
        /// </summary>
        public async Task Playlist_AddItem(string assetPackageInJson, string imageSequenceAssetsInJson = null)
        {
            await TaskRun(() =>
            {
                var mgr = IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance;

                var assetPackage = GenerateAssetPackageFromImageSequence(assetPackageInJson, imageSequenceAssetsInJson);
                mgr.AddPlaylistItem(assetPackage);
            });
        }

        /// <summary>
        /// Moving up and down go through the same MoveItems call, and the bool picks the direction:
        /// false moves up and true moves down.
        /// </summary>
        public async Task Playlist_MoveItemsUp(List<string> itemsUuid)
        {
            await TaskRun(() =>
            {
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance.MoveItems(itemsUuid, false);
            });
        }

        public async Task Playlist_MoveItemsDown(List<string> itemsUuid)
        {
            await TaskRun(() =>
            {
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance.MoveItems(itemsUuid, true);
            });
        }

        /// <summary>
        /// Stepping backwards and forwards through the playlist is left to the manager, including
        /// what happens at either end of the list.
        /// </summary>
        public async Task Playlist_PlayPrevious()
        {
            await TaskRun(() =>
            {
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance.PlayPrevious();
            });
        }

        public async Task Playlist_PlayNext()
        {
            await TaskRun(() =>
            {
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Playlist.PlaylistManager>.Instance.PlayNext();
            });
        }

        /// <summary>
        /// Returns null when no annotation project manager or no QC result manager exists, thanks
        /// to the null-conditional chain. It does not throw in that case.
        /// </summary>
        public async Task<AnnotationProject.QCResultManager.QCResultManager.QCResult_Form> QCResult_GetForm()
        {
            return await TaskRun<AnnotationProject.QCResultManager.QCResultManager.QCResult_Form>(null, () =>
            {
                return wampHostManager.annotationProjectManager?.qcResultManager?.currentForm;
            });
        }

        /// <summary>
        /// Sets the streaming resolution by assigning a property on the controller, with no
        /// separate apply call.
        /// </summary>
        public async Task WebrtcStreaming_SetResolution(StreamingResolution resolution)
        {
            await TaskRun(() =>
            {
                axPlayerController.IAStreamingResolution = resolution;
            });
        }

        /// <summary>
        /// Writes into the StateSettings data, which holds dialog paths, not into AppSettings, so
        /// the last network stream URL is kept there for the open dialog.
        /// </summary>
        public async Task SaveLastOpenNetworkStreamUrl(string value)
        {
            await TaskRun(() =>
            {
                SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data.dialogPaths.networkStreamUrl = value;
            });
        }

        /// <summary>
        /// Passes the display size to the controller; axPlayerController.SetDisplaySize decides how
        /// it is applied.
        /// </summary>
        public async Task SetDisplaySize(DisplaySize value)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetDisplaySize(value);
            });
        }

        #region Internal classes

        #region LoadFile class
        public partial class WampOpenFileResult
        {
            /// <summary>
            /// Success and ErrMsgs are set independently, so a result can carry messages even when
            /// Success is true.
            /// </summary>
            public bool Success { get; set; }
            public List<string> ErrMsgs { get; set; }

            public OpenFileManager.OpenFileManager.OpenFileResult OpenFileResult { get; set; }
            public OpenedAssetPackageData OpenedAssetPackage { get; set; }
            /// <summary>
            /// Defaults to null and is only filled in when a workspace and project were created for
            /// the opened asset package.
            /// </summary>
            public AnnotationProject.ProjectsManager.CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result.CreatedResultData CreatedProject { get; set; } = null;

            public WampOpenFileResult()
            {
                // ErrMsgs starts as an empty list, so callers can add messages without checking
                // for null first.
                ErrMsgs = new List<string>();
            }

            public partial class OpenedAssetPackageData
            {
                public AssetPackage AssetPackage { get; set; } 
                public Information AssetPackageInformation { get; set; }
                public DolbyVisionDataAfterParsedResult DolbyVisionDataAfterParsedResult { get; set; } = null;

                /// <summary>
                /// Builds the package data in one step: the file and directory information from the
                /// package, plus the parsed Dolby Vision data. The Dolby Vision part is null
                /// whenever the metadata has no Dolby Vision section.
                /// </summary>
                public static OpenedAssetPackageData Create(AssetPackage assetPackage, AssetMetadata assetMetadata, double frameRate)
                {
                    return new OpenedAssetPackageData
                    {
                        AssetPackage = assetPackage,
                        AssetPackageInformation = Information.Create(assetPackage),
                        DolbyVisionDataAfterParsedResult = DolbyVisionDataAfterParsedResult.Create(assetMetadata, frameRate)
                    };
                }

                public partial class Information
                {
                    /// <summary>
                    /// Both lists are created empty in the constructor, so a package without files
                    /// or directories serialises as empty lists rather than null.
                    /// </summary>
                    public List<AssetInfo> Files { get; set; }
                    public List<AssetInfo> Dirs { get; set; }

                    public Information()
                    {
                        Files = new List<AssetInfo>();
                        Dirs = new List<AssetInfo>();
                    }

                    /// <summary>
                    /// Returns null both when the file does not exist and when reading its length
                    /// throws, so a caller cannot tell a missing file from one it could not read.
                    /// </summary>
                    private static long? GetFileLength(string path)
                    {
                        try
                        {
                            if (!File.Exists(path)) return null;
                            return new FileInfo(path).Length;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }

                    /// <summary>
                    /// Adds up the lengths of every file under dir, including all subdirectories.
                    /// An empty directory gives 0, while a missing directory gives null. Any access
                    /// error, or an OverflowException from the checked long sum, is caught and also
                    /// gives null.
                    /// </summary>
                    private static long? GetDirSize(string dir)
                    {
                        try
                        {
                            if (!Directory.Exists(dir)) return null;
                            return Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                                            .Sum(file => new FileInfo(file).Length);
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }
            }
        }

        public class IAProjectAssetPackages
        {
            public string originalAssetPackageInJson { get; set; }
            public string currentAssetPackageInJson { get; set; }
            public string errorMsg { get; set; }
            public bool success { get; set; }
        }

        #endregion

        /// <summary>
        /// Bundles the Dolby Vision metadata with its validation text and the frame rate it was
        /// parsed at.
        /// </summary>
        public class DolbyVisionDataAfterParsedResult
        {
            public DolbyVisionData DolbyVisionData { get; set; }

            public string ValidateByMetafierResult { get; set; }

            public double CurrentFrameRate { get; set; }

            /// <summary>
            /// Checks in order for the metadata, its dolby section and the dolbyVision data, and
            /// returns null at the first one that is missing. For example, metadata whose dolby
            /// section exists but has no dolbyVision gives null, not a half-filled result.
            /// </summary>
            public static DolbyVisionDataAfterParsedResult Create(AssetMetadata assetMetadata, double frameRate)
            {
                if (assetMetadata == null) return null;
                if (assetMetadata.dolby == null) return null;

                var dolbyVisionData = assetMetadata.dolby.dolbyVision;
                if (dolbyVisionData == null) return null;

                var result = new DolbyVisionDataAfterParsedResult
                {
                    DolbyVisionData = dolbyVisionData,
                    ValidateByMetafierResult = dolbyVisionData.GetValidateByMetafierResultContentString(),
                    CurrentFrameRate = frameRate
                };

                return result;
            }
        }

        /// <summary>
        /// Pairs a message with the controller's loading-dialog state, so the caller receives both
        /// in a single object.
        /// </summary>
        public class OpenAssetLoadingStatus
        {
            public string msg { get; set; }
            public AXPlayerController.LoadingDialogState loadingState { get; set; }
        }

        #endregion
    }
}
