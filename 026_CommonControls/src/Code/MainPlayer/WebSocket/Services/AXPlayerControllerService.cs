/*
 * Answers remote player requests by reading the media player controller and application settings
 * and packing what it finds into data objects for the caller. Request handlers go through the
 * TaskRun family: each moves the work onto a thread-pool thread, calls OnRpcCallReceived, can run
 * the work synchronously on the WPF UI dispatcher, and turns a caught exception into either
 * nothing or a fallback value the caller chose. GetState uses that path to build one large
 * StateData snapshot, and that snapshot includes the result of GetOpenAssetLoadingStatus. The host
 * manager, controller, commands and file manager set in the constructor are the state these
 * methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonControls.Code.MainPlayer.WebSocket.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        /// <summary>
        /// Source of the annotation project manager, the web-client settings and the context passed
        /// to the timeline and marker converters inside GetState, so it must be set before any
        /// state request is served.
        /// </summary>
        private WampHostManager wampHostManager { get; set; }

        // AXPlayerControllerService helps CurioService to 
        // get playerState from AXPlayerController data.
        private Code.MainPlayer.Data.AXPlayerController axPlayerController { get; set; }

        /// <summary>
        /// In GetState this feeds ScreenOverlayState.Create together with the controller, so the
        /// overlay state in the snapshot reflects the same command set the player uses.
        /// </summary>
        private Code.MainPlayer.Data.Commands commands { get; set; }

        /// <summary>
        /// Built in the constructor from the same controller instance this service reads, so files
        /// it opens are the ones whose state GetState later reports.
        /// </summary>
        private Code.MainPlayer.OpenFileManager.OpenFileManager openFileManager { get; set; }

        public string isSettingToolPanelStateFromWampWithSessionID = null;

        /// <summary>
        /// Public so outside code can lock on this exact instance; it is created once when the
        /// service is constructed.
        /// </summary>
        public object lockObj = new object();

        /// <summary>
        /// Starts as null; nothing in this class reads or fills it during construction.
        /// </summary>
        public PositionSearchResult positionSearchResult = null;

        /// <summary>
        /// Stores the three injected collaborators and then builds the OpenFileManager, so every
        /// later request sees fully assigned fields.
        /// </summary>
        public AXPlayerControllerService(WampHostManager inWampHostManager,
            Code.MainPlayer.Data.AXPlayerController inAXPlayerController,
            Code.MainPlayer.Data.Commands inCommands)
        {
            wampHostManager = inWampHostManager;
            // Must be assigned before the OpenFileManager is created below, because that
            // constructor receives this field; swapping the order would hand it a null controller.
            axPlayerController = inAXPlayerController;
            commands = inCommands;
            // right now switch it to true, so for example playlist can wait for loading file
            openFileManager = new OpenFileManager.OpenFileManager(axPlayerController, true);
        }

        /// <summary>
        /// Returns a status object only while a load is in progress, meaning loadStart is true and
        /// a main loading asset exists; in every other case it returns null, so callers and the
        /// GetState snapshot must accept null as "not loading".
        /// </summary>
        public OpenAssetLoadingStatus GetOpenAssetLoadingStatus()
        {
            OpenAssetLoadingStatus data = null;
            // The field is copied into a local once, so the null check and the later displayText
            // read refer to the same asset object even if the controller swaps it in between.
            var loadingAsset = axPlayerController.mainLoadingAsset;
            if (axPlayerController.loadStart && loadingAsset != null)
            {
                data = null;
                // Dispatcher.Invoke blocks until the lambda has run on the UI thread, so data is
                // already filled when the return below executes; the object is built there because
                // the loading dialog state lives on UI-owned objects.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    data = new OpenAssetLoadingStatus { msg = loadingAsset.displayText,
                        loadingState = axPlayerController.loadingDialogState };
                });
                // Reaching this line means the lambda ran without throwing, so data is the new
                // status object rather than null.
                return data;
            }

            //else of above
            return null;
        }

        // process CurioService request with no result (or just return true)
        // I dont like task.run, I know the reason why it is here so I prefer to use it
        // also I hope I can remove the error suppress here so debugging can be easier
        // NOTE: if you need to access any data in axPlayerController, you must also put the 
        // function inside the lambda to do this in main UI thread otherwise you could hit exceptions
        // or randomly crash the programs (if you access to any members in object that created
        // from main UI thread)
        private async Task TaskRun(Action action, bool actionInMainUIThread = false)
        {
            // The await completes only after the action has finished, on whichever thread it ran.
            // Exceptions thrown by the action, including those rethrown out of Dispatcher.Invoke,
            // are caught inside, so the awaiting handler sees a normal completion.
            // OnRpcCallReceived sits before the try, so an exception from it still reaches the
            // caller.
            await Task.Run(() =>
            {
                // NOTE: should be here, every RPC callback send through Task.Run
                // so it will help RDU Connect does not disconnect every 10 seconds 
                // if user is using API
                OnRpcCallReceived();
                try
                {
                    // With the flag set, the pool thread blocks in Dispatcher.Invoke until the UI
                    // thread has run the action; otherwise the action runs directly on the pool
                    // thread.
                    if (actionInMainUIThread)
                        System.Windows.Application.Current.Dispatcher.Invoke(action);
                    else
                        action.Invoke();
                }
                catch (Exception e)
                {
                }
            });
        }

        private async Task TaskRunInMainUIThread(Action action)
        {
            // Same as TaskRun with actionInMainUIThread set to true, for void handlers that touch
            // UI-owned controller members.
            await TaskRun(action, true);
        }

        // process CurioService request with return result
        private async Task<T> TaskRun<T>(T fallbackValueWhenHasException,
            Func<T> action, bool actionInMainUIThread = false)
        {
            // Result-returning version of TaskRun: the value produced by the function comes back
            // through the task, and any exception from the function is replaced by
            // fallbackValueWhenHasException. For example, GetState passes null, so a failure
            // anywhere in building the snapshot gives its caller null instead of an exception.
            return await Task.Run(() =>
            {
                // NOTE: should be here, every RPC callback send through Task.Run
                // so it will help RDU Connect does not disconnect every 10 seconds 
                // if user is using API
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread)
                    {
                        // The captured local needs a value before the lambda can assign it; Invoke
                        // returns only after the lambda has written the real result or has thrown,
                        // so the fallback seen here is never returned on a successful path.
                        T rs = fallbackValueWhenHasException;
                        System.Windows.Application.Current.Dispatcher.Invoke(() => rs = action.Invoke());
                        return rs;
                    }
                    //else of above
                    return action.Invoke();
                }
                catch (Exception e)
                {
                    // Reached for any exception from the function or from Dispatcher.Invoke; the
                    // exception object itself is not passed on.
                    return fallbackValueWhenHasException;
                }
            });
        }

        // sometimes, the action has to be a task and needs to return a T
        private async Task<T> TaskRun<T>(T fallbackValueWhenHasException,
            Task<T> action, bool actionInMainUIThread = false)
        {
            // Takes a Task<T> the caller has already created, so its work started before this
            // method ran and before OnRpcCallReceived. The flag only controls where the await
            // happens, not where the work began. A faulted or cancelled task lands in the catch
            // and yields the fallback value.
            return await Task.Run(async () =>
            {
                // NOTE: should be here, every RPC callback send through Task.Run
                // so it will help RDU Connect does not disconnect every 10 seconds 
                // if user is using API
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread)
                    {
                        T rs = fallbackValueWhenHasException;
                        // The async lambda returns its Task at the first await; Dispatcher.Invoke
                        // hands that Task back and the outer await waits for it. Because of that,
                        // rs is written before the return below, and the await inside resumes on
                        // the UI thread.
                        await System.Windows.Application.Current.Dispatcher.Invoke(async () => rs = await action);
                        return rs;
                    }
                    //else of above
                    return await action;
                }
                catch (Exception e)
                {
                    // Covers exceptions from the awaited task as well as from dispatching, so
                    // callers of this overload always get either the task result or the fallback.
                    return fallbackValueWhenHasException;
                }
            });
        }

        /// <summary>
        /// Wrapper that forces the function to run on the UI thread, for handlers whose whole body
        /// reads UI-owned controller data.
        /// </summary>
        private async Task<T> TaskRunInMainUIThread<T>(T fallbackValueWhenHasException, Func<T> action)
        {
            return await TaskRun<T>(fallbackValueWhenHasException, action, true);
        }

        // sometimes, the action has to be a task and needs to return a T
        private async Task<T> TaskRunWithAsyncTask<T>(T fallbackValueWhenHasException,
            Func<Task<T>> action, bool actionInMainUIThread = false)
        {
            // Unlike the Task<T> overload, this takes a factory, so the task is created inside
            // Task.Run after OnRpcCallReceived and, when the flag is set, on the UI thread itself.
            // Any async work therefore starts in the requested context. Exceptions thrown while
            // creating or awaiting the task both lead to the fallback value.
            return await Task.Run(async () =>
            {
                // NOTE: should be here, every RPC callback send through Task.Run
                // so it will help RDU Connect does not disconnect every 10 seconds 
                // if user is using API
                OnRpcCallReceived();
                try
                {
                    if (actionInMainUIThread)
                    {
                        T rs = fallbackValueWhenHasException;
                        // Invoking the factory inside the dispatched lambda means its synchronous
                        // part runs on the UI thread; the returned Task is then awaited, so rs
                        // holds the final value before it is returned.
                        await System.Windows.Application.Current.Dispatcher.Invoke(async () => rs
                        = await action.Invoke());
                        return rs;
                    }

                    // else of above
                    return await action.Invoke();
                }
                catch (Exception e)
                {
                    // Same fallback rule as the other overloads, so a failed async factory never
                    // surfaces an exception to the remote caller.
                    return fallbackValueWhenHasException;
                }
            });
        }

        /// <summary>
        /// Wrapper that creates and awaits the async factory on the UI thread, with the same
        /// fallback behaviour as TaskRunWithAsyncTask.
        /// </summary>
        private async Task<T> TaskRunWithAsyncTaskInMainUIThread<T>(T fallbackValueWhenHasException,
            Func<Task<T>> action)
        {
            return await TaskRunWithAsyncTask<T>(fallbackValueWhenHasException, action, true);
        }

        #region player state
        /// <summary>
        /// Builds the full player snapshot on a thread-pool thread through TaskRun with null as the
        /// fallback. Most values are read directly off the controller and settings on that pool
        /// thread, while positionForTrack and the loading status are explicitly marshalled to the
        /// UI dispatcher. If any step throws, the whole result is null rather than a partial
        /// snapshot, so callers must handle a null state.
        /// </summary>
        public async Task<StateData> GetState()
        {
            // Passing null as the fallback is what turns any exception below into a null result
            // for the caller.
            var rs = await TaskRun<StateData>(null, () =>
            {
                // Both settings singletons are read once into locals, so the many fields and the
                // *SettingsData.Create calls that take appSettings and stateSettings all see the
                // same settings objects during this build.
                var appSettings = ApplicationSettings.SettingsManagerBase
                <ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
                ApplicationSettings.StateSettings stateSettings = ApplicationSettings.SettingsManagerBase
                <ApplicationSettings.StateSettingsManager, ApplicationSettings.StateSettings>.Instance.data;

                // Fetched once and shared by loudnessProfile, LoudnessSettingsData,
                // AudioLoudnessData and LiveLoudnessStateData, so those fields describe the same
                // loudness manager. In the initializer that follows, assignments run in the order
                // they are written, and the first one that throws aborts the whole object.
                // Null-conditional reads make the subtitle and language-detection fields null when
                // their sources are missing, language model names fall back to an empty list, and
                // missing waveform scroll info becomes a zero-range object. The font list is
                // sorted with the default string comparer, and the red and yellow meter thresholds
                // are sent with fixed literal bounds.
                var audioLoudnessManager
                    = IXVELIO.ProgramPattern.Singleton<AudioLoudnessManager.AudioLoudnessManager>.Instance;

                // The view mode at the end maps List to LIST_VIEW and every other value to
                // ICON_VIEW. The Dolby-dialogue profile list has one entry for each value of that
                // enum, and the HDR colour-primaries list has one entry for each dictionary pair,
                // in enumeration order.
                var data = new StateData
                {
                    // NOTE: always return currentAssetPackage first, instead of all other values
                    // because it defines whether all other values like "fileName" will exist or not
                    // I met errors before because some values does not exist yet because it's
                    // not loaded yet. The server detects currentAssetPackage to dispatch
                    // the message about load the file or not (C# code get current asset list
                    // through RPCGetCurrentAssetList function)
                    currentAssetPackage = axPlayerController.currentAssetPackage,
                    assetMetadata = AssetMetadataForIrisCloudHelper.Create(
                        axPlayerController.assetMetadata, axPlayerController),
                    assetMetadataValidationDatas = AssetMetadataForIrisCloudHelper.AssetMetadataExtendedData.CreateValidationData(
                        axPlayerController.assetMetadata),
                    currentPositionInfo = PositionInfoChangedData.Create(axPlayerController.positionInfo),
                    playState = axPlayerController.playState,
                    totalNoOfFrames = axPlayerController.totalFrames,
                    frameRate = axPlayerController.FrameRate,
                    firstFrameTimecode = axPlayerController.GetCurrentTimecodeString(0),
                    unscaleWidth = axPlayerController.UnScaledWidth,
                    unscaleHeight = axPlayerController.UnScaledHeight,
                    frameWidth = axPlayerController.FrameWidth,
                    frameHeight = axPlayerController.FrameHeight,
                    isInterlaced = axPlayerController.isInterlaced,
                    videoBitRate = axPlayerController.videoBitRate,
                    audioBitRate = axPlayerController.audioBitRate,
                    playDuration = axPlayerController.playDuration,
                    statistics = axPlayerController.statistics,
                    cpuUsage = axPlayerController.CPUUsage,
                    pcAudioMode = axPlayerController.pcAudioMode,
                    positionHighlightType = axPlayerController.positionInfo.highlightType,
                    interlaceJogMode = axPlayerController.interlaceJogMode,
                    playlistMode = axPlayerController.playlistMode,
                    slowMode = axPlayerController.slowMode,
                    speed = axPlayerController.speed,
                    markInPositionInfo = PositionInfoChangedData.Create(axPlayerController.markInPositionInfo),
                    markOutPositionInfo = PositionInfoChangedData.Create(axPlayerController.markOutPositionInfo),
                    playDurationPositionInfo = PositionInfoChangedData.CreateForDuration(
                        axPlayerController, axPlayerController.playDuration),
                    fileDurationPositionInfo = PositionInfoChangedData.CreateForDuration(
                        axPlayerController, axPlayerController.totalFrames),
                    //Subtitles
                    subtitlesUseCTCTimecode = appSettings.subtitle.useCTCtimecode,
                    overrideSCCFrameRate = appSettings.subtitle.overrideSCCFrameRate,
                    subtitleTrackDetailsList = axPlayerController.subtitles?.subtitleTrackDetailsList,
                    teletextPageNumbers = axPlayerController.subtitles?.GetTeletextPageNumbers(),
                    liveSubtitlesFormat = axPlayerController.LiveSubtitlesFormat,
                    liveTerminalCaptionsType = axPlayerController.liveSubtitlesHandler.currentIALiveTerminalCaptionsType,
                    teletextPage = axPlayerController.TeletextPageNumber,
                    applyPreRoll = appSettings.subtitle.applyPreRoll,
                    preRollValue = appSettings.subtitle.preRollValue,
                    reportSCCTextDisplayTimesTooShort = appSettings.subtitle.reportSCCTextDisplayTimesTooShort,
                    minFramesWhereSCCTextDisplayTimesTooShort = appSettings.subtitle.minFramesWhereSCCTextDisplayTimesTooShort,
                    screenOverlay = ScreenOverlayState.Create(axPlayerController, commands.screenOverlay),
                    //AudioMeter
                    audioMeterNumberVisibleChannels = appSettings.audioMeter.noOfVisibleChannels,
                    audioMeterVisibleChannelStartNumber = appSettings.audioMeter.visibleChannelStartNo,
                    audioMeterMaxAudioChannels = axPlayerController.GetMaximumAudioChannelCount(
                        appSettings.audioMeter.audioSource, appSettings),
                    audioMeterThresholdRed = appSettings.audioMeter.threshold.red,
                    audioMeterThresholdRedMin = -58,
                    audioMeterThresholdRedMax = 0,
                    audioMeterThresholdYellow = appSettings.audioMeter.threshold.yellow,
                    audioMeterThresholdYellowMin = -59,
                    audioMeterThresholdYellowMax = -1,
                    audioMeterAudioSource = appSettings.audioMeter.audioSource,
                    audioMeterCalculationMode = appSettings.audioMeter.dbValueMode,
                    audioMeterShowPeak = stateSettings.audioMeter.ShowPeak,
                    audioMeterManualPeak = stateSettings.audioMeter.EnableManualPeakHold,
                    audioMeterOrientation = appSettings.audioMeter.orientation,
                    //AudioPhaseMeter
                    audioPhaseMeterProfiles = appSettings.audioPhaseMeter.profiles,
                    //Vectorscope
                    vectorscopeColorMatrix = axPlayerController.vectorscopeColorMatrix,
                    vectorscopeColorRange = axPlayerController.vectorscopeColorRange,
                    vectorscopeGraticulePercent = (ApplicationSettings.AppSettings.Vectorscope.GraticulePercentType)
                    axPlayerController.vectorscopeGraticulePercent,
                    //Spectrascope
                    spectrascopeColorRange = axPlayerController.spectrascopeColorRange,
                    spectrascopeMode = axPlayerController.spectrascopeMode,
                    spectrascopeRGBMatrix = axPlayerController.spectrascopeRgbMatrixIndex,
                    spectrascopeGraticule = axPlayerController.spectrascopeGraticule,
                    //Waveform
                    waveformEOTFModeGraphType = appSettings.waveforms.eotfModeGraphType,
                    waveformColorRange = axPlayerController.waveformColorRange,
                    waveformMode = appSettings.waveforms.mode,
                    isWaveformShowGraticules = appSettings.waveforms.showGraticules,
                    isWaveformEotfModeCombined = appSettings.waveforms.eotfModeGraphCombined,
                    isWaveformEotfModeCombinedEnabled = Controls.MainPlayer.WaveformMonitor.WaveformMonitor
                        .CheckEOTFModeCombinedEnabled(appSettings.waveforms.eotfModeGraphType),
                    audioPhaseMeterAudioSource = appSettings.audioPhaseMeter.audioSource,
                    audioMixerListenMixingOnly = ApplicationSettings.StateSettingsManager.Instance.data.audioMixer.ListenMixingsOnly,
                    audioMixerMixingTracks = IXVELIO.ProgramPattern.Singleton<AudioMixerManager.AudioMixerManager>.Instance.MixingTracks,
                    audioMixerMIX_2_0_OutputChannelRoutes = Controls.MainPlayer.AudioMixer.Editor.Editor.MIX_2_0_OutputChannelRoutes,
                    audioMixerMIX_1_OutputChannelRoutes = Controls.MainPlayer.AudioMixer.Editor.Editor.MIX_1_OutputChannelRoutes,
                    audioMixerMixingProfilePreset = IXVELIO.ProgramPattern.Singleton<AudioMixerManager.AudioMixerManager>.Instance.profilesManager.ProfilesPreset,
                    audioMixerMixedChannelsCount = axPlayerController.audioMixedChannelsCount,
                    useAudioSourceFromInput = appSettings.general.useAudioSourceFromInput,
                    audioRoutingAudioInputChannelsCount = axPlayerController.audioInputChannelsCount,
                    audioRoutingAudioChannels = axPlayerController.audioChannels,
                    audioTracksInfo = axPlayerController.currentAudioTracksInfo,
                    timecodeTracksInfo = axPlayerController.currentTimecodeTracksInfo,
                    fieldNo = axPlayerController.fieldNo,
                    appSettings = AppSettingsData.Create(appSettings),
                    loudnessMonitorSettings = appSettings.loudnessMonitor,
                    loudnessProfile = audioLoudnessManager.currentLoudnessProfile,
                    loudnessSeriesConfig = appSettings.loudnessMonitor.seriesConfigs,
                    liveLoudnessData = axPlayerController.loudness.live.lastLiveData,
                    dialNorm = axPlayerController.dialnorm,
                    loudnessDecoderType = axPlayerController.loudnessDecoderType,
                    audioLoudnessSourceFromInput = axPlayerController.AudioLoudnessSourceFromInput,
                    loudnessChannelMapping = axPlayerController.currentLoudnessChannelMapping,
                    audioLoudnessMonitorAudioSource = appSettings.loudnessMonitor.audioSource,
                    audioPhaseMeterShowDBScale = appSettings.audioPhaseMeter.showInLogScale,
                    loudnessProfiles = axPlayerController.loudnessProfiles,
                    loudnessProfilesForDolbyDialogueIntelligence
                        = Enum.GetValues(typeof(Code.MainPlayer.Data.AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode))
                        .OfType<Code.MainPlayer.Data.AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode>()
                        .Select(m => new StateData.LoudnessProfileForDolbyDialogueIntelligence
                        {
                            mode = m,
                            loudnessProfile = axPlayerController.getDolbyDialogueIntelligenceLoudnessProfile(m),
                        })
                        .ToList(),
                    hdr = new StateData.HDR
                    {
                        applyMode = appSettings.hdr.applyMode,
                        HDR_PQ_Setting_ColorPrimaries_List = Code.MainPlayer.Data.AXPlayerWrapper.HDR_PQ_Setting_ColorPrimariesDict
                            .Select(kvp => new StateData.HDR.HDR_PQ_Setting_ColorPrimaries_Entry
                            {
                                type = kvp.Key,
                                colorPrimaries = kvp.Value,
                            })
                            .ToList(),
                    },
                    assetMetadataAudioExtraMetadata = AssetMetadata_Audio_ExtraMetadata.Create(axPlayerController.assetMetadata),
                    playerDefaultBkgColor = appSettings.general.defaultBkgColor,
                    // NOTE: settingsForWebClient should be a full AppSettings or so
                    settingsForWebClient = wampHostManager.irisAppSettingsManager.settingsForWebClient,
                    timelineData = Data.Timeline.Timeline.ConvertFromTimelineData(axPlayerController.timelineManager.Data,
                        wampHostManager),
                    startTimecode = axPlayerController.startTimecode,
                    isDropFrame = axPlayerController.isDropFrame,
                    shortcutKeysMappings = ShortcutKeyMappingsData.Create(ApplicationSettings.ShortcutKeyMappingSettingsManager.Instance.currData),
                    commandsData = CommandsData.Create(),
                    featureFlags = IXVELIO.ProgramPattern.Singleton<CommonClass.Applications.FeaturesMgr>.Instance.featureFlags,
                    // just want to show one place (PlayerState) that contains all informations relates to state
                    assetMetadataValidation = AssetMetadataValidationForIrisCloudHelper.GetAssetMetadataValidation(),
                    openAssetLoadingStatus = GetOpenAssetLoadingStatus(),
                    projectSettings = new StateData.Project
                    {
                        generateQCReportEntries = Project.QCReport.QCReportManager.PrepareGenerateQCReportEntries(
                            wampHostManager.annotationProjectManager.qcReportManager.currentQCReportConfig.ReportEntries),
                        qcReportAllDataIsReady = wampHostManager.annotationProjectManager.qcReportManager.AllDataIsReady
                    },
                    // for annotation properties
                    annotationIDAtCurrentPos = axPlayerController.annotations.annotationID,
                    standardAnnotationsAtSamePosition = axPlayerController.annotations.standardAnnotationsAtSamePosition,
                    selectedAnnotationID = axPlayerController.annotations.CurrentAnnotationTabID,
                    selectedDataDetectionID = axPlayerController.annotations.dataDetectionID,
                    showPriorityNumbers = appSettings.annotations.showPriorityNumbers,
                    showAnnotationMarkers = appSettings.annotations.showAnnotationMarkers,
                    currentProject = axPlayerController.annotations.currentProjectForIA,
                    notificationIsAvailable = wampHostManager.annotationProjectManager.apiManager.notification.isAvailable,
                    // video toolbar settings
                    videoToolbarSettings = VideoToolbarSettingsData.Create(appSettings, stateSettings),
                    waveformsSettings = WaveformsSettingsData.Create(appSettings, stateSettings),
                    vectorscopeSettings = VectorscopeSettingsData.Create(appSettings, stateSettings),
                    spectrascopeSettings = SpectrascopeSettingsData.Create(appSettings, stateSettings),
                    audioMeterSettings = AudioMeterSettingsData.Create(appSettings, stateSettings),
                    audioRoutingSettings = AudioRoutingSettingsData.Create(appSettings, stateSettings),
                    audioWaveformsSettings = AudioWaveformsSettingsData.Create(appSettings, stateSettings),
                    timelineSettings = TimelineSettingsData.Create(appSettings, stateSettings),
                    loudnessSettings = LoudnessSettingsData.Create(appSettings, stateSettings, audioLoudnessManager,
                        axPlayerController),
                    firstFrameNumberForDisplay = appSettings.playback.firstFrameNumberForDisplay,
                    qcResultSettings = wampHostManager.annotationProjectManager.qcResultManager.Settings,
                    // constants
                    audioInputChannelMax = 1024,
                    audioOutputChannelMax = 16,
                    fontNames = System.Windows.Media.Fonts.SystemFontFamilies.Select(x => x.Source).OrderBy(s => s).ToList(),
                    // audio loudness
                    audioLoudness = AudioLoudnessData.Create(axPlayerController, audioLoudnessManager),
                    liveLoudnessState = LiveLoudnessStateData.Create(axPlayerController, audioLoudnessManager),
                    languageDetectionAPIInstalledState
                        = axPlayerController.languageDetectionAPIInstalledState?.State,
                    languageDetectionState
                        = axPlayerController.languageDetectionState,
                    languageDetectionModelNames
                        = axPlayerController.languageDetectionModelNames?.ToList() ?? new List<string>(),
                    languageDetectionDefaultModelName
                        = axPlayerController.languageDetectionDefaultModelName,
                    enableLanguageDetect = axPlayerController.EnableLanguageDetect,
                    enableAudioTrackLoudnessMeasurement = axPlayerController.enableAudioTrackLoudnessMeasurement,
                    textLanguageDetectionAPIInstalledState
                        = axPlayerController.textLanguageDetectionAPIInstalledState?.State,
                    externalSubtitlesLanguageDetectionStates
                        = axPlayerController.externalSubtitlesLanguageDetectionStates,
                    enableTextLanguageDetect = axPlayerController.enableTextLanguageDetect,
                    isExternalSubtitlesLanguageDetectionAllCompleted
                        = axPlayerController.isExternalSubtitlesLanguageDetectionAllCompleted,
                    audioWaveformVertScrollInfo = axPlayerController.GetAudioWaveformScrollInfo(Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformScrollInfo_Bar.Vert) ?? new Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformScrollInfo
                    {
                        pageSize = 0,
                        minRange = 0,
                        maxRange = 0,
                    },
                    audioWaveformHorzScrollInfo = axPlayerController.GetAudioWaveformScrollInfo(Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformScrollInfo_Bar.Horz) ?? new Code.MainPlayer.Data.AXPlayerWrapper.AudioWaveformScrollInfo
                    {
                        pageSize = 0,
                        minRange = 0,
                        maxRange = 0,
                    },
                    audioWaveformVertScrollPos = axPlayerController.AudioWaveformVertScrollPos,
                    audioWaveformHorzScrollPos = axPlayerController.AudioWaveformHorzScrollPos,
                    playlist = IXVELIO.ProgramPattern.Singleton<Playlist.PlaylistManager>.Instance.currentPlaylist,
                    // new Audio Waveform MT system
                    audioWaveformLoadingData = axPlayerController.audioWaveformLoadingData,
                    IAStreamingResolution = axPlayerController.IAStreamingResolution,
                    IAStreamingResolutionDefault = IXVELIO.ProgramPattern.Singleton<Code.MainPlayer.Applications.InstanceManager>.Instance?.args?.irisCloudConfig?.ScalingForStreaming?.video?.defaultResolution,
                    // markers
                    markers = Data.Markers.MarkersHelper.ConvertFromMarkers(axPlayerController.markers, wampHostManager),
                    IMFMarkerLabelDescription = Code.IMF.Datas.MarkerResource.MarkerData.LabelDict,
                    IsImageOrTextOverlayDisabledByPermission = axPlayerController.IsImageOrTextOverlayDisabledByPermission,
                    newAssetPackageFromNetworkStream = Code.MainPlayer.Data.AssetPackage.GetNewAssetPackageFromNetworkStream(),
                    lastOpenNetworkStreamUrl = stateSettings.dialogPaths.networkStreamUrl,
                    openFileDialogSettings = new StateData.OpenFileDialogSettings
                    {
                        enableEmbeddedAudio = stateSettings.browseAssets.enableEmbeddedAudio,
                        enableSubtitlePreProcessing = appSettings.subtitle.enableSubtitlePreProcessing,
                        enableSubtitlePreProcessingForVideoSourceFile = appSettings.subtitle.enableSubtitlePreProcessingForVideoSourceFile,
                        enableSubtitlesDeepScan = appSettings.subtitle.deepScan,
                        enableAutoLoadExternalSubtitleFiles = appSettings.subtitle.enableAutoLoadExternalSubtitleFiles,
                    },
                    displaySize = axPlayerController.displaySize,
                    // constants from AppSettings
                    systemReadStreamConfigs = ApplicationSettings.AppSettings.StreamsPlayback.SystemReadStreamConfigs,
                    useCustomReadStreamConfigOnly = appSettings.streamsPlayback.useCustomReadStreamConfigOnly,
                    //annotation project
                    assetPackageViewMode = (Controls.MainPlayer.Dialog.Annotations.WorkspaceViewer.WorkspaceMode)
                        ((appSettings.annotations.assetPackageViewMode == ApplicationSettings.AppSettings.Annotations.AssetPackageViewMode.List)
                        ? Controls.MainPlayer.Dialog.Annotations.WorkspaceViewer.WorkspaceMode.LIST_VIEW
                        : Controls.MainPlayer.Dialog.Annotations.WorkspaceViewer.WorkspaceMode.ICON_VIEW),
                };
                // This nested object is always created, so callers get a non-null container even
                // when no target display is selected and its ID is left at the default.
                data.dolbyVision = new StateData.DolbyVision();
                // Unlike the surrounding reads, positionForTrack is fetched through the UI
                // dispatcher; the synchronous Invoke assigns it before the checks below run.
                System.Windows.Application.Current.Dispatcher.Invoke(() => data.positionForTrack = axPlayerController.positionForTrack);

                // Guards the dereference: with no selected target display the ID keeps its default
                // value instead of throwing and nulling the whole snapshot.
                if (axPlayerController.dolbyVisionMgr.SelectedTargetDisplay != null)
                {
                    data.dolbyVision.SelectedTargetDisplayID = axPlayerController.dolbyVisionMgr.SelectedTargetDisplay.ID;
                }

                // Matches the null-conditional subtitle reads in the initializer; when no
                // subtitles object exists, the live track type and subtitle number keep their
                // defaults.
                if (axPlayerController.subtitles != null)
                {
                    data.liveSubtitleTrackType = axPlayerController.subtitles.CurrentLiveSubtitleTrackType;
                    data.subtitleNumber = axPlayerController.subtitles.subtitleNumber;
                }

                // Tool panel states are collected only after the docking manager reports ready, so
                // early snapshots leave toolPanels unassigned rather than querying a half-built
                // layout.
                if (axPlayerController.dockingManagerIsReady)
                {
                    var mainDockingManager = ApplicationSettings.MainDockingManager.Instance();
                    data.toolPanels
                        = ToolPanelState.GetAllToolPanelStateFromMainDockingManager(mainDockingManager);
                }

                // The workspace block is added only when a current workspace exists; otherwise
                // currentWorkspace is left unassigned.
                var am = wampHostManager.annotationProjectManager;
                if (am.workspaceManager.currentWorkspace != null)
                {
                    var dataWorkspace = new StateData.Workspace();
                    // The null-conditional keeps a workspace that has no WorkspaceSettings from
                    // throwing; colorCodesDescriptions is simply null in that case.
                    dataWorkspace.WorkspaceSettings = new StateData.Workspace.cWorkspaceSettings
                    {
                        colorCodesDescriptions = am.workspaceManager.currentWorkspace.WorkspaceSettings
                        ?.colorCodesDescriptions,
                    };
                    // Details come from the controller's annotation data rather than from the
                    // workspace manager, so both sources feed the same block.
                    dataWorkspace.WorkspaceDetails = axPlayerController.annotations.currentWorkspaceForIA;
                    data.currentWorkspace = dataWorkspace;
                }
                // Stream data and the stream flag are set last, after every guarded optional
                // section above has been filled or skipped.
                data.dolbyVisionStream = DolbyVisionStreamData.Create(axPlayerController.dolbyVisionStreamMgr);
                data.isDolbyVisionStream = axPlayerController.isDolbyVisionStream;

                // Returned through TaskRun, which hands back this object when nothing threw and
                // the null fallback otherwise.
                return data;
            });
            // rs is either the finished snapshot or null.
            return rs;
        }
        #endregion
    }
}
