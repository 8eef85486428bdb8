/*
 * Hosts a WAMP router on a WebSocket URL taken from the start config, and shuts the application
 * down through the registered Service when clients stay away. It attaches a Service callee, a
 * Publisher and session handlers to one realm. The constructor creates two timers, applies the
 * player's initial display and sound settings, and only then opens the host, so settings are in
 * place before any client session can begin. Realm session events keep a shared open-session count
 * that stops or restarts the timers, and either timer firing calls Service.Shutdown. If starting
 * the host throws, the host is disposed and shutdown is requested at once.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Xml;
using WampSharp.Binding;
using WampSharp.V2;
using WampSharp.V2.Realm;

namespace CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp
{
    public class MediaMatchWampHostManager : ObjectWithApplyDefaultValue
    {
        public AXPlayerController axPlayerController;
        private FeaturesMgr featureMgr { get; set; }
        private IWampHost wampHost { get; set; }
        public MediaMatchForWebStartConfig mediaMatchForWebStartConfig;
        MediaMatchForWebStartConfig.WampConnConfig connConfig { get; set; }

        Services.Service service { get; set; }
        public Publisher publisher;

        Timer timerForNotBeingConnectedWhenStarted { get; set; }
        Timer timerForShutdownWhenDisconnected { get; set; }
        /// <summary>
        /// Count of open client sessions, changed only through Interlocked so that concurrent
        /// session events do not lose updates.
        /// </summary>
        private int openSessionCount;

        public MediaMatchWampHostManager(AXPlayerController inAXPlayerController, FeaturesMgr inFeatureMgr, MediaMatchForWebStartConfig inMediaMatchForWebStartConfig)
        {
            axPlayerController = inAXPlayerController;

            featureMgr = inFeatureMgr;

            mediaMatchForWebStartConfig = inMediaMatchForWebStartConfig;
            connConfig = mediaMatchForWebStartConfig.WampConn;

            // 3 * 60000 ms is 3 minutes, counted from the moment the last client session closes.
            timerForShutdownWhenDisconnected = new Timer(3 * 60000);
            // Removing the handler before adding it leaves exactly one subscription; on a freshly
            // created timer the removal has no effect.
            timerForShutdownWhenDisconnected.Elapsed -= timerForShutdownWhenDisconnected_Elapsed;
            timerForShutdownWhenDisconnected.Elapsed += timerForShutdownWhenDisconnected_Elapsed;

            // 5 * 60000 ms is 5 minutes to wait for the first client after the host opens.
            timerForNotBeingConnectedWhenStarted = new Timer(5 * 60000);
            timerForNotBeingConnectedWhenStarted.Elapsed -= timerForNotBeingConnectedWhenStarted_Elapsed;
            timerForNotBeingConnectedWhenStarted.Elapsed += timerForNotBeingConnectedWhenStarted_Elapsed;

            ApplyInitSetting();
            StartHost();
        }

        private void timerForShutdownWhenDisconnected_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so it is stopped to make shutdown fire only
            // once per arming.
            Timer timer = sender as Timer;
            if (timer != null)
            {
                timer.Stop();
            }

            Singleton<Log>.Instance.AddAccessToFile($"WAMP cause Shutdown from timerForShutdownWhenDisconnected");
            ShutDown();
        }

        private void timerForNotBeingConnectedWhenStarted_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer timer = sender as Timer;
            if (timer != null)
            {
                timer.Stop();
            }

            Singleton<Log>.Instance.AddAccessToFile($"WAMP cause Shutdown from timerForNotBeingConnectedWhenStarted");
            ShutDown();
        }

        /// <summary>
        /// Declared async void, so callers neither wait for the shutdown nor see its exceptions.
        /// When no Service exists, for example because StartHost failed before creating it, this
        /// does nothing.
        /// </summary>
        private async void ShutDown()
        {
            if (service != null)
            {
                await service.Shutdown();
            }
        }

        /// <summary>
        /// Replaces the performance settings with a fresh default instance and forces AUTO display
        /// size and FRAME position mode on the main player and on any comparison players present.
        /// It persists FRAME in state settings, then applies the optional InitSetting. The finally
        /// block saves and applies the app settings even on an early return or an exception, so on
        /// a normal run they are saved and applied twice.
        /// </summary>
        public void ApplyInitSetting()
        {
            AppSettings appSettingData = AppSettingsManager.Instance.data;
            appSettingData.performance = new AppSettings.Performance();
            try
            {
                axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.AUTO);

                // Either comparison player, or its Value, may be absent, so each is touched only
                // when present.
                axPlayerController.Comparison_CompareSource_OCX?.Value?.SetDisplaySize(AXPlayerWrapper.DisplaySize.AUTO);
                axPlayerController.Comparison_CompareResult_OCX?.Value?.SetDisplaySize(AXPlayerWrapper.DisplaySize.AUTO);

                axPlayerController.positionDisplayMode = AXPlayerWrapper.PositionDisplayMode.FRAME;

                if (axPlayerController.Comparison_CompareSource_OCX?.Value != null)
                {
                    axPlayerController.Comparison_CompareSource_OCX.Value.positionDisplayMode = AXPlayerWrapper.PositionDisplayMode.FRAME;
                }

                if (axPlayerController.Comparison_CompareResult_OCX?.Value != null)
                {
                    axPlayerController.Comparison_CompareResult_OCX.Value.positionDisplayMode = AXPlayerWrapper.PositionDisplayMode.FRAME;
                }

                StateSettings stateSettingData = StateSettingsManager.Instance.data;
                stateSettingData.positionDisplayMode = AXPlayerWrapper.PositionDisplayMode.FRAME;
                stateSettingData.Save();

                MediaMatchForWebStartConfig.InitialSetting initSetting = mediaMatchForWebStartConfig.InitSetting;
                if (initSetting == null)
                {
                    // Returning here still runs the finally block, so the reset performance
                    // settings are saved and applied.
                    return;
                }

                // Until the docking manager is ready the panels cannot be hidden, so the handler
                // waits for the event and hides them then.
                if (!axPlayerController.dockingManagerIsReady)
                {
                    axPlayerController.DockingManagerReady -= AxPlayerController_DockingManagerReady;
                    axPlayerController.DockingManagerReady += AxPlayerController_DockingManagerReady;
                }

                if(axPlayerController.dockingManagerIsReady)
                {
                    HideNotNeededToolWindows();
                }

                //Mute sound
                if (initSetting.Mute == true)
                {
                    stateSettingData.volume = -96;
                    stateSettingData.Save();

                    axPlayerController.VolumeMute();
                }

                appSettingData.Save();
                axPlayerController.ApplyAppSettings(appSettingData);
            }
            catch (Exception)
            {
            }
            finally
            {
                appSettingData.Save();
                axPlayerController.ApplyAppSettings(appSettingData);
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so the panels are hidden only once even if the event is
        /// raised again.
        /// </summary>
        private void AxPlayerController_DockingManagerReady(object sender, EventArgs e)
        {
            axPlayerController.DockingManagerReady -= AxPlayerController_DockingManagerReady;
            HideNotNeededToolWindows();
        }

        void HideNotNeededToolWindows()
        {
            MainDockingManager.Instance().HidePanel(MainDockingManager.AppDockPanel.PanelID.Timeline);
            MainDockingManager.Instance().HidePanel(MainDockingManager.AppDockPanel.PanelID.DocumentViewer);
        }

        private void StartHost()
        {
            string wampHostUrl = $"ws://{connConfig.Host}:{connConfig.PortNo}";

            try
            {
                // The custom resolver drops XmlNode-typed properties from every JSON message this
                // binding serializes.
                var serializer = JsonSerializer.Create(new JsonSerializerSettings
                {
                    ContractResolver = new WampContractResolver(),
                });
                var jTokenJsonBinding = new JTokenJsonBinding(serializer);

                List<WampSharp.V2.Binding.IWampBinding> bindings = new List<WampSharp.V2.Binding.IWampBinding>() { jTokenJsonBinding };

                wampHost = new DefaultWampHost(wampHostUrl, bindings);

                service = new Services.Service(this, axPlayerController);

                // The callee, the publisher and the session handlers all attach to this single
                // realm, so clients must join realm1_mediamatch.
                WampSharp.V2.Realm.IWampHostedRealm realm = wampHost.RealmContainer.GetRealmByName("realm1_mediamatch");

                realm.SessionCreated -= Realm_SessionCreated;
                realm.SessionCreated += Realm_SessionCreated;

                realm.SessionClosed -= Realm_SessionClosed;
                realm.SessionClosed += Realm_SessionClosed;

                // Wait() blocks until registration finishes, so the procedures exist before Open
                // accepts connections. A registration failure surfaces here and reaches the catch.
                realm.Services.RegisterCallee(service).Wait();

                publisher = new Publisher(realm, axPlayerController, featureMgr, this);

                wampHost.Open();

                // The no-connection timer is armed only when the config asks the application to
                // quit without clients, and only after the host is open.
                if (mediaMatchForWebStartConfig.MakeIrisQuitWhenNoConnection == true)
                {
                    timerForNotBeingConnectedWhenStarted.Start();
                }
            }
            catch (Exception e)
            {
                Singleton<Log>.Instance.AddErrorAndWriteToFile($"Wamp host could not start to cause Shutdown : {e.ToString()}");
                // Disposes whatever host was created before the failure, then asks the service to
                // shut the application down.
                CloseHost();

                ShutDown();
            }
        }

        private void Realm_SessionCreated(object sender, WampSessionCreatedEventArgs e)
        {
            System.Threading.Interlocked.Increment(ref openSessionCount);
            // Any new session cancels both pending shutdowns. A later Start then counts the full
            // interval again.
            timerForNotBeingConnectedWhenStarted.Stop();
            timerForShutdownWhenDisconnected.Stop();
        }

        private void Realm_SessionClosed(object sender, WampSessionCloseEventArgs e)
        {
            // Example: with two clients connected the count is 2. The first close leaves 1 and
            // does nothing. The second leaves 0 and starts the 3-minute timer, which a
            // reconnection within that time stops again.
            int remainingSessions = System.Threading.Interlocked.Decrement(ref openSessionCount);
            if (remainingSessions <= 0 && mediaMatchForWebStartConfig.MakeIrisQuitWhenNoConnection == true)
            {
                timerForShutdownWhenDisconnected.Start();
            }
        }

        /// <summary>
        /// Safe to call repeatedly, because the reference is cleared after disposal. It is also
        /// called from the service's shutdown path.
        /// </summary>
        public void CloseHost()
        {
            if (wampHost != null)
            {
                wampHost.Dispose();
            }

            wampHost = null;
        }

        /// <summary>
        /// Keeps XmlNode members out of WAMP payloads by marking such properties ignored during
        /// contract creation.
        /// </summary>
        class WampContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                if (property.PropertyType == typeof(XmlNode))
                {
                    property.Ignored = true;
                }

                return property;
            }
        }
    }
}
