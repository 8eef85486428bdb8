/*
 * Runs the WAMP server that web clients use to drive the player. The constructor creates one
 * manager per feature area, each given this host so it can reach the shared AXPlayerController. It
 * then applies the startup options from the cloud config, and only after that opens a WebSocket
 * host on the configured host and port. The host registers AXPlayerControllerService as callee in
 * realm1 and builds a Publisher for outgoing events. Session events keep a count of open clients.
 * When MakeIrisQuitWhenNoConnection is set, two timers shut the service down if no client connects
 * within five minutes of start or if every session stays closed for three minutes. The path
 * helpers convert between client paths (forward slashes, relative to the assets base directory)
 * and local paths, and reject any that resolve outside that base.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.WebSocket.AssetsErrors;
using CommonControls.Code.MainPlayer.WebSocket.AudioMeter;
using CommonControls.Code.MainPlayer.WebSocket.AudioRouting;
using CommonControls.Code.MainPlayer.WebSocket.AudioWaveforms;
using CommonControls.Code.MainPlayer.WebSocket.DCPManager;
using CommonControls.Code.MainPlayer.WebSocket.PackageReader;
using CommonControls.Code.MainPlayer.WebSocket.Project.Notification;
using CommonControls.Code.MainPlayer.WebSocket.Project.QCReport;
using CommonControls.Code.MainPlayer.WebSocket.Publish;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using CommonControls.Code.MainPlayer.WebSocket.Spectrascope;
using CommonControls.Code.MainPlayer.WebSocket.TimelineSettings;
using CommonControls.Code.MainPlayer.WebSocket.Vectorscope;
using CommonControls.Code.MainPlayer.WebSocket.VideoToolbar;
using CommonControls.Code.MainPlayer.WebSocket.Waveforms;
using CommonControls.Code.MainPlayer.WebSocket.Account;
using CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using WampSharp.Binding;
using WampSharp.V2;
using WampSharp.V2.Realm;
using CommonControls.Code.MainPlayer.IrisCloud;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback;

namespace CommonControls.Code.MainPlayer.WebSocket
{
    public class WampHostManager : ObjectWithApplyDefaultValue
    {
        #region class WampContractResolver
        /// <summary>
        /// Leaves every property as the default resolver builds it, except that any property typed
        /// XmlNode is marked ignored, so JSON traffic over the WAMP binding omits those members.
        /// </summary>
        class WampContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(
                System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);

                if (property.PropertyType == typeof(System.Xml.XmlNode))
                    property.Ignored = true;

                return property;
            }
        }
        #endregion

        #region Fields
        public AXPlayerController axPlayerController;

        private FeaturesMgr featureMgr;
        private MainPlayer.Data.Commands commands;

        private IWampHost wampHost;
        public IrisCloudConfig irisCloudConfig;
        private WampConn connConfig;
        private AXPlayerControllerService service;
        public Publisher publisher;
        public IrisAppSettingsManager irisAppSettingsManager;
        public PackageReaderManager packageReaderManager;
        private Timer timerForNotBeingConnectedWhenStarted;
        private Timer timerForShutdownWhenDisconnected;
        /// <summary>
        /// Number of realm1 sessions currently open; changed only through Interlocked so that
        /// concurrent create and close events do not lose counts.
        /// </summary>
        private int openSessionCount;

        /// <summary>
        /// Null means no base directory is configured; the path helpers then only swap slash
        /// directions and do no containment check.
        /// </summary>
        private string assetsDirectoryBasePath = null;

        public EnvironmentManager.EnvironmentManager environmentManager;
        public AnnotationProjectManager annotationProjectManager;

        public QCReportManager qcReportManager;
        public NotificationManager notificationManager;
        public AccountManager accountManager;
        public DCPManager.DCPManager dcpManager;
        public AssetsErrorsManager assetsErrorsManager;
        public VideoToolbarManager videoToolbarManager;
        public WaveformsManager waveformsManager;
        public VectorscopeManager vectorscopeManager;
        public SpectrascopeManager spectrascopeManager;
        public AudioMeter.AudioMeterManager audioMeterManager;
        public AudioWaveforms.AudioWaveformsManager audioWaveformsManager;
        public TimelineSettings.TimelineManager timelineManager;
        public AudioRouting.AudioRoutingManager audioRoutingManager;
        #endregion

        public WampHostManager(
            AXPlayerController inAXPlayerController,
            FeaturesMgr inFeatureMgr,
            MainPlayer.Data.Commands inCommands,
            IrisCloudConfig inIrisCloudConfig,
            EnvironmentManager.EnvironmentManager inEnvironmentManager,
            AnnotationProjectManager inAnnotationProjectManager,
            AudioRoutingManager.AudioRoutingManager inAudioRoutingManager)
        {
            axPlayerController = inAXPlayerController;
            featureMgr = inFeatureMgr;
            commands = inCommands;
            irisCloudConfig = inIrisCloudConfig;
            if (irisCloudConfig != null)
            {
                assetsDirectoryBasePath = irisCloudConfig.AssetsDirectoryBasePath;
                if (assetsDirectoryBasePath.IsNullOrEmpty(true))
                    assetsDirectoryBasePath = null;
                else
                    try
                    {
                        // Combining with an empty string returns the path unchanged, but invalid
                        // path characters raise an exception, which is rethrown with the offending
                        // value in the message.
                        assetsDirectoryBasePath = System.IO.Path.Combine(assetsDirectoryBasePath, "");
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("IA startup option - assetsDirectoryBasePath \"" + assetsDirectoryBasePath + "\" is not valid. " + ex.Message);
                    }
            }
            connConfig = inIrisCloudConfig.WampConn;
            environmentManager = inEnvironmentManager;
            annotationProjectManager = inAnnotationProjectManager;
            irisAppSettingsManager = new IrisAppSettingsManager(this);
            packageReaderManager = new PackageReaderManager();

            qcReportManager = new QCReportManager(this);
            notificationManager = new NotificationManager(this);
            accountManager = new AccountManager(this);
            dcpManager = new DCPManager.DCPManager(this);
            assetsErrorsManager = new AssetsErrorsManager(this);
            videoToolbarManager = new VideoToolbarManager(this);
            waveformsManager = new WaveformsManager(this);
            vectorscopeManager = new VectorscopeManager(this);
            spectrascopeManager = new SpectrascopeManager(this);
            audioMeterManager = new AudioMeter.AudioMeterManager(this);
            audioWaveformsManager = new AudioWaveforms.AudioWaveformsManager(this);

            // Every feature manager is built before StartHost, so none is null when the service is
            // registered and the first client call arrives.
            timelineManager = new TimelineSettings.TimelineManager(this);

            audioRoutingManager = new AudioRouting.AudioRoutingManager(this, inAudioRoutingManager);

            // 180000 ms is three minutes, counted from the moment the last session closes;
            // removing the handler before adding it keeps a single subscription.
            timerForShutdownWhenDisconnected = new Timer(180000);
            timerForShutdownWhenDisconnected.Elapsed -= timerForShutdownWhenDisconnected_Elapsed;
            timerForShutdownWhenDisconnected.Elapsed += timerForShutdownWhenDisconnected_Elapsed;
            // 300000 ms is five minutes for a first client to connect after the host opens;
            // started only in StartHost and only when MakeIrisQuitWhenNoConnection is set.
            timerForNotBeingConnectedWhenStarted = new Timer(300000);
            timerForNotBeingConnectedWhenStarted.Elapsed -= timerForNotBeingConnectedWhenStarted_Elapsed;
            timerForNotBeingConnectedWhenStarted.Elapsed += timerForNotBeingConnectedWhenStarted_Elapsed;

            ApplyInitSetting();


            StartHost();
        }
        /// <summary>
        /// Stops its own timer first, because a System.Timers.Timer keeps repeating by default, so
        /// each countdown triggers at most one shutdown request.
        /// </summary>
        private void timerForShutdownWhenDisconnected_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer timer = sender as Timer;
            if (timer != null)
                timer.Stop();
            Singleton<Log>.Instance.AddAccessToFile("WAMP cause Shutdown from timerForShutdownWhenDisconnected");
            ShutDown();
        }
        private void timerForNotBeingConnectedWhenStarted_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer timer = sender as Timer;
            if (timer != null)
                timer.Stop();
            Singleton<Log>.Instance.AddAccessToFile("WAMP cause Shutdown from timerForNotBeingConnectedWhenStarted");
            ShutDown();
        }

        /// <summary>
        /// Fire-and-forget: callers do not wait for the service shutdown. It does nothing when the
        /// service was never created, for example when StartHost failed before building it.
        /// </summary>
        private async void ShutDown()
        {
            if (service != null)
                await service.Shutdown();
        }

        /// <summary>
        /// Resets the performance section on every start, then copies each startup option that has
        /// a value over the stored setting. Options left null keep the existing value. Any
        /// exception is swallowed, and the finally block still saves and applies whatever was set
        /// before it, including after the early return for a missing InitSetting.
        /// </summary>
        public void ApplyInitSetting()
        {
            // Reset performance.json
            AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            appSettings.performance = new AppSettings.Performance();  // Reset performance.json

            try
            {
                IrisCloudConfig.InitialSetting initSetting = irisCloudConfig.InitSetting;
                if (initSetting == null)
                    return;

                // Playback
                if (initSetting.EnablePcDisplay != null)
                    appSettings.playback.enablePCdisplay = initSetting.EnablePcDisplay.Value;

                // Startup Dialogs
                if (initSetting.DontShowLoginDialogOnStartup != null)
                    appSettings.general.DontShowLoginDialogOnStartup = initSetting.DontShowLoginDialogOnStartup.Value;

                // Frame Sequence
                if (initSetting.FrameSequence_FrameRateMode != null)
                    appSettings.playback.frameSequence.frameRateMode = initSetting.FrameSequence_FrameRateMode.Value;

                // HDR
                if (initSetting.HDRMode != null)
                    appSettings.hdr.applyMode = initSetting.HDRMode.Value;
                if (initSetting.HDRSplitScreen != null)
                    appSettings.hdr.testSplitScreen = initSetting.HDRSplitScreen.Value;

                // Digital Audio (Dolby ...)
                // Dolby Atmos -Enable
                if (initSetting.DolbyAtmos_Enable != null)
                    appSettings.dolby.atmos.enabled = initSetting.DolbyAtmos_Enable.Value;

                // Dolby E -Enable
                if (initSetting.DolbyE_Enable != null)
                    appSettings.dolby.dolbyE.enableDecoding = initSetting.DolbyE_Enable.Value;

                // Dolby Vision -Extract Asset Metadata
                if (initSetting.DolbyVision_ExtractAssetMetadata != null)
                    appSettings.dolby.dolbyVision.extractAssetMetadata = initSetting.DolbyVision_ExtractAssetMetadata.Value;

                // Dolby Vision -Validate Asset Metadata
                if (initSetting.DolbyVision_ValidateAssetMetadata != null)
                    appSettings.dolby.dolbyVision.validateByMetafier = initSetting.DolbyVision_ValidateAssetMetadata.Value;

                // Digital Audio - Enable PassThrough
                if (initSetting.DigitalAudio_EnablePassThrough != null)
                    appSettings.dvi_hdmi_fullscreen.digitalAudio.enablePassThrough = initSetting.DigitalAudio_EnablePassThrough.Value;

                // SDI-SDI
                if (initSetting.SDI_Enable != null)
                {
                    // One startup switch drives both the SDI output flag and its HDR flag.
                    appSettings.sdi_output.isEnabled = initSetting.SDI_Enable.Value;
                    appSettings.sdi_output.SDI_HDR_Enabled = initSetting.SDI_Enable.Value;
                }

                // Play On Load
                if (initSetting.PlayOnLoad.HasValue)
                {
                    appSettings.playback.autoPlayOnLoad = initSetting.PlayOnLoad.Value;
                }

                // Subscribes only while the docking manager is not ready; the event path hides
                // panels later and also shows the audio waveforms window, which the immediate path
                // below does not do.
                if (!axPlayerController.dockingManagerIsReady)
                {
                    // Set up an event handler to wait for the docking manager to be ready.
                    axPlayerController.DockingManagerReady -= AxPlayerController_DockingManagerReady;
                    axPlayerController.DockingManagerReady += AxPlayerController_DockingManagerReady;
                }

                if (axPlayerController.dockingManagerIsReady)
                {
                    // If the docking manager is already ready, hide the tool windows that are not needed.
                    HideNotNeededToolWindows();
                }

                // Mute
                if (initSetting.Mute ?? false)
                {
                    // Mute
                    StateSettings m_oStateData = StateSettingsManager.Instance.data;
                    // The muted level is written to the state settings and saved, so it is in
                    // place before the player itself is muted.
                    m_oStateData.volume = -96;
                    m_oStateData.Save();
                    axPlayerController.VolumeMute();
                }

                // Performance >> these setting are not stored on the settings for ever.
                // They will be reset when Iris restarts

                if (initSetting.PlayBuffersTimeSeconds != null)
                    // play buffer size setting
                    appSettings.performance.playBuffersTimeSeconds = (double)initSetting.PlayBuffersTimeSeconds.Value;

                // Performance values live only in the section reset at the top of this method, so
                // each start uses only what this launch supplies.
                if (initSetting.StartPlaybackAfterBuffersFilledPercent != null)
                    // buffer size filled threshold
                    appSettings.performance.startPlaybackAfterBuffersFilledPercent = initSetting.StartPlaybackAfterBuffersFilledPercent.Value;

                if (initSetting.DecoderThreads != null)
                    // decoder threads count
                    appSettings.performance.decoderThreads = initSetting.DecoderThreads.Value;

                if (initSetting.J2KDecoder != null)
                    // j2k decoder
                    appSettings.performance.j2kDecoder = initSetting.J2KDecoder;

                // Temp folder
                string tempFolder = initSetting.TempFolder?.Trim();
                // Compares case-insensitively and only on a change stores the new folder and
                // recomputes the temp directory path, so an unchanged folder leaves it alone.
                if (!appSettings.general.tempFolder.EqualsEx(tempFolder, StringComparison.OrdinalIgnoreCase, true, true))
                {
                    appSettings.general.tempFolder = tempFolder;
                    Config.Paths.UpdateTempDirectoryLocationFromAppSettings();
                }

                // Network streams
                NetworkStreamsSettings networkStreamsSettings = initSetting.NetworkStreamsSettings;
                if (networkStreamsSettings != null)
                {
                    // Copies the supplied configs into a new collection; a null list in the
                    // options clears the custom configs.
                    appSettings.streamsPlayback.customReadStreamConfigs =
                        networkStreamsSettings.CustomReadStreamConfigs == null
                        ? null
                        : new ExObservableCollection<ReadStreamConfig>(networkStreamsSettings.CustomReadStreamConfigs);

                    appSettings.streamsPlayback.useCustomReadStreamConfigOnly = networkStreamsSettings.UseCustomReadStreamConfigOnly;

                    // When only custom configs are allowed but the active config is missing or not
                    // custom, the first custom config becomes active; with no custom configs its
                    // name is null.
                    if (appSettings.streamsPlayback.useCustomReadStreamConfigOnly &&
                        (appSettings.streamsPlayback.activeReadStreamConfig == null || !appSettings.streamsPlayback.activeReadStreamConfig.IsFromCustom))
                    {
                        // the active read stream config has to be on custom
                        appSettings.streamsPlayback.activeReadStreamConfig = new AppSettings.StreamsPlayback.ActiveReadStreamConfig()
                        {
                            IsFromCustom = true,
                            ConfigName = appSettings.streamsPlayback.customReadStreamConfigs?.FirstOrDefault()?.Name,
                        };
                    }
                }
                else
                {
                    // Without network stream options, any custom configs are dropped and
                    // custom-only mode is switched off.
                    appSettings.streamsPlayback.customReadStreamConfigs = null;
                    appSettings.streamsPlayback.useCustomReadStreamConfigOnly = false;
                }

                appSettings.Save();
                axPlayerController.ApplyAppSettings(appSettings);
            }
            catch (Exception)
            { }
            finally
            {
                appSettings.Save();
                axPlayerController.ApplyAppSettings(appSettings);
            }
        }
        /// <summary>
        /// Removes itself first so a later ready event cannot hide or show panels again.
        /// </summary>
        private void AxPlayerController_DockingManagerReady(object sender, EventArgs e)
        {
            // Unsubscribe the event after it's been triggered to avoid multiple calls.
            axPlayerController.DockingManagerReady -= AxPlayerController_DockingManagerReady;

            HideNotNeededToolWindows();
            ShowAudioWaveformsToolWindow();
        }
        /// <summary>
        /// Shows the audio waveforms panel only when the startup option is explicitly true; a null
        /// option counts as false.
        /// </summary>
        private void ShowAudioWaveformsToolWindow()
        {
            IrisCloudConfig.InitialSetting initSetting = irisCloudConfig.InitSetting;
            if (initSetting == null)
                return;

            if (!(initSetting.ShowAudioWaveformsToolWindow ?? false))
                return;

            MainDockingManager.Instance().ShowPanel(MainDockingManager.AppDockPanel.PanelID.AudioWaveforms);
        }
        /// <summary>
        /// Hides exactly two panels, Timeline and DocumentViewer; other panels keep their state.
        /// </summary>
        private void HideNotNeededToolWindows()
        {
            MainDockingManager dockingManager = MainDockingManager.Instance();
            dockingManager.HidePanel(MainDockingManager.AppDockPanel.PanelID.Timeline);
            dockingManager.HidePanel(MainDockingManager.AppDockPanel.PanelID.DocumentViewer);
        }

        private void StartHost()
        {
            string endPoint = "ws://" + connConfig.Host + ":" + connConfig.PortNo.ToString();

            try
            {
                // The JSON binding uses the resolver above, so XmlNode properties are skipped in
                // every message.
                var wampBindings = new WampSharp.Binding.JTokenJsonBinding(new Newtonsoft.Json.JsonSerializer()
                {
                    ContractResolver = new WampContractResolver()
                });

                // a collection of wamp bindings, in this case only the JSON binding selected
                var wampBindingsList = new System.Collections.Generic.List<WampSharp.V2.Binding.IWampBinding>(new[]
                {
                    wampBindings
                });

                X509Certificate2 cert = null;

                wampHost = new DefaultWampHost(endPoint, wampBindingsList, cert);

                service = new AXPlayerControllerService(this, axPlayerController, commands);

                // Session handlers are attached before the host opens so that no early session
                // escapes the count.
                IWampHostedRealm realm1 = wampHost.RealmContainer.GetRealmByName("realm1");
                realm1.SessionCreated -= Realm_SessionCreated;
                realm1.SessionCreated += Realm_SessionCreated;
                realm1.SessionClosed -= Realm_SessionClosed;
                realm1.SessionClosed += Realm_SessionClosed;
                // Blocks until the callee registration finishes, so the service is reachable
                // before Open accepts clients.
                realm1.Services.RegisterCallee(service).Wait();

                publisher = new Publisher(realm1, axPlayerController, commands, featureMgr, service, this);

                // start the host
                wampHost.Open();

                if (irisCloudConfig.MakeIrisQuitWhenNoConnection)
                    timerForNotBeingConnectedWhenStarted.Start();
            }
            catch (Exception ex)
            {
                // Any startup failure is logged, the partly built host is disposed, and shutdown
                // is requested; that request does nothing if the failure came before the service
                // existed.
                Singleton<Log>.Instance.AddErrorAndWriteToFile("Wamp host could not start to cause Shutdown : " + ex.ToString());
                CloseHost();
                ShutDown();
            }
        }

        /// <summary>
        /// Any new session cancels both countdowns, whichever one is running.
        /// </summary>
        private void Realm_SessionCreated(object sender, WampSessionCreatedEventArgs e)
        {
            System.Threading.Interlocked.Increment(ref openSessionCount);
            timerForNotBeingConnectedWhenStarted.Stop();
            timerForShutdownWhenDisconnected.Stop();
        }
        /// <summary>
        /// Example: with two clients the count goes 2, then 1 when one leaves, and no timer starts;
        /// the second leaving brings it to 0 and starts the three-minute countdown.
        /// </summary>
        private void Realm_SessionClosed(object sender, WampSessionCloseEventArgs e)
        {
            // The countdown starts only when the last open session closes; a new session stops it.
            if (System.Threading.Interlocked.Decrement(ref openSessionCount) <= 0 &&
                irisCloudConfig.MakeIrisQuitWhenNoConnection)
                timerForShutdownWhenDisconnected.Start();
        }

        /// <summary>
        /// Disposes the host and clears the reference, so a second call does nothing.
        /// </summary>
        public void CloseHost()
        {
            if (wampHost != null)
                wampHost.Dispose();
            wampHost = null;
        }

        /// <summary>
        /// Turns a local path into client form. Null or empty input comes back unchanged. The base
        /// directory is trimmed from the front, and backslashes become forward slashes.
        /// </summary>
        public string StripPathsForIAWebClient(string path)
        {
            string newPath = path;
            if (newPath.IsNullOrEmpty(false))
                return newPath;

            if (assetsDirectoryBasePath != null)
                newPath = newPath.TrimStart(assetsDirectoryBasePath);

            newPath = newPath.Replace("\\", "/");
            return newPath;
        }

        public string GetActualPathFromClientFilePathForIA(string path)
        {
            string newPath = path;
            if (newPath.IsNullOrEmpty(false))
                return newPath;

            // Client paths use forward slashes; they are switched to backslashes before the
            // base-directory test and the combine.
            newPath = newPath.Replace("/", "\\");

            if (assetsDirectoryBasePath != null)
            {
                // The leading separator is trimmed because Path.Combine would treat a rooted
                // second part as absolute and drop the base; for example, with base D:\Assets,
                // /Reel1/a.mxf becomes D:\Assets\Reel1\a.mxf.
                if (!newPath.StartsWith(assetsDirectoryBasePath))
                    newPath = System.IO.Path.Combine(assetsDirectoryBasePath, newPath.TrimStart("\\"));

                // Also checks paths that already start with the base, since segments such as ..\
                // can still resolve outside it; D:\Assets\..\Other\f resolves to D:\Other\f and
                // throws.
                if (!IsInsideAssetsDirectory(newPath))
                    throw new UnauthorizedAccessException("Path \"" + path + "\" is outside the assets directory.");
            }

            return newPath;
        }

        /// <summary>
        /// Both paths are made full to resolve relative segments, trailing backslashes are dropped,
        /// and the case-insensitive test requires either an exact match or the base followed by a
        /// separator, so D:\AssetsOld does not count as inside D:\Assets.
        /// </summary>
        private bool IsInsideAssetsDirectory(string candidatePath)
        {
            string baseFull = System.IO.Path.GetFullPath(assetsDirectoryBasePath).TrimEnd('\\');
            string candidateFull = System.IO.Path.GetFullPath(candidatePath).TrimEnd('\\');
            return string.Equals(candidateFull, baseFull, StringComparison.OrdinalIgnoreCase)
                || candidateFull.StartsWith(baseFull + "\\", StringComparison.OrdinalIgnoreCase);
        }
    }
}
