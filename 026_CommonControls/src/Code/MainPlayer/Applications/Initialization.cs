/*
 * Starts the player application and controls which of its features are enabled. Start installs
 * error logging and theme resources, applies the feature switches and starts the instance pipe,
 * then shows a splash screen and hands the heavy setup to a BackgroundWorker. That worker creates
 * the video-player OCX host, its controller and a chain of singleton managers. When the worker
 * finishes, its completion handler runs on the UI thread: it builds the main window around a
 * MainPlayer control, makes the instance manager's hidden window its owner so taskbar and minimize
 * behaviour follow it, and closes the splash. License property changes and the controller's
 * init-complete event come back into static handlers here, and feature availability is written to
 * FeaturesMgr from disable lists. A separate helper imports server and general settings files from
 * fixed folders, saves the settings and archives the consumed files.
 */
using AxIrisVideoPlayerLib;
using CommonClass.Applications;
using CommonControls.Code.DCP.Encryption;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Data.Curio;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.MXFDumpManager;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.ReportManager;
using CommonControls.Code.MainPlayer.TimelineManager;
using CommonControls.Code.MainPlayer.TranscodeVideoExport;
using CommonControls.Controls.MainPlayer;
using IXVELIO.Browser;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using IXVELIO.WPF.Controls;
using IXVELIO.WPF.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Themes.Archimedia;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager;
using IXVELIO.DataTypeHandle;
using static CommonClass.Applications.Products;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using Newtonsoft.Json.Linq;
using System.Runtime;
using CommonControls.Code.MainPlayer.AudioWaveformsManager;
using CommonControls.Code.MainPlayer.AudioPhaseMeterManager;
using CommonControls.Code.MainPlayer.AudioMeterManager;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.WebSocket;

namespace CommonControls.Code.MainPlayer.Applications
{
    /// <summary>
    /// All members are static; the class keeps no instance state apart from its nested types.
    /// </summary>
    public class Initialization
    {
        private enum LogicState
        {
            PASS = 0,
            EXIT = 1
        }

        /// <summary>
        /// Adds no members to Window.
        /// </summary>
        public class TaskbarWinHiddenWindow : Window
        {

        }

        /// <summary>
        /// Top-level key read from the imported general-settings JSON; no other value in that file
        /// is used.
        /// </summary>
        private const string m_sAutoLoginAD = "AutoLoginActiveDirectory";

        /// <summary>
        /// Imports server settings from a .dbs file and the auto-login flag from a settings JSON,
        /// then saves the app settings and moves consumed one-shot files into the imported folder
        /// under timestamped names. Every exception is logged and swallowed, so one failing step
        /// skips all the steps after it. For example, a JSON parse error after a successful .dbs
        /// import leaves the settings unsaved and the .dbs file where it was.
        /// </summary>
        private static void ImportDBSFileFromFolder()
        {
            try
            {
                string importDBSFilePath = Config.Paths.IrisAutoImportServerSettings.IMPORT_FROM_FOLDER;
                string importDBSFilePathPersistent = Config.Paths.IrisAutoImportServerSettings.IMPORT_PERSISTENT_SERVER_SETTINGS_FROM_FOLDER;

                string appSettingsFilePath = Config.Paths.IrisAutoImportServerSettings.IMPORT_GENERAL_SETTINGS_FROM_FOLDER;
                string appSettingsFilePathPersistent = Config.Paths.IrisAutoImportServerSettings.IMPORT_PERSISTENT_GENERAL_SETTINGS_FROM_FOLDER;

                bool isAutoImportDBS = false;
                bool isAutoImportAppSettings = false;

                bool isAutoImportPersistentDBS = false;
                bool isAutoImportPersistentAppSettings = false;

                // For the JSON the persistent file wins when it exists; otherwise the one-shot
                // path is used, and its existence is checked further down.
                string tAppSettingsFilePath = appSettingsFilePath;
                if(File.Exists(appSettingsFilePathPersistent))
                {
                    tAppSettingsFilePath = appSettingsFilePathPersistent;
                }


                var appSettings = AppSettingsManager.Instance.data;
                //Import DBS File
                if (File.Exists(importDBSFilePath))
                {
                    // For the .dbs it is the reverse: the one-shot file wins, and when both exist
                    // the persistent one is not read during this call.
                    ServerSettings.ImportServerSettingsDBSFile(importDBSFilePath, appSettings.annotations);
                    isAutoImportDBS = true;
                }
                else if (File.Exists(importDBSFilePathPersistent))
                {
                    ServerSettings.ImportServerSettingsDBSFile(importDBSFilePathPersistent, appSettings.annotations);
                    isAutoImportPersistentDBS = true;
                }

                //Import App Settings
                if (File.Exists(tAppSettingsFilePath))
                {
                    var json = JObject.Parse(File.ReadAllText(tAppSettingsFilePath));
                    // Indexing a JObject by a missing key yields null, so a file without this key
                    // changes nothing but still counts as imported and is archived.
                    var tAutoLoginAD = json[m_sAutoLoginAD];
                    if (tAutoLoginAD != null)
                    {
                        // A value that cannot convert to bool throws here and lands in the outer
                        // catch, so Save and archiving are skipped.
                        var isAutoLoginAD = tAutoLoginAD.ToObject<bool>();
                        appSettings.annotations.AutoLoginActiveDirectory = isAutoLoginAD;
                    }
                    // The flag is chosen by comparing path strings; if both configured paths were
                    // the same string, the one-shot branch would win.
                    if (tAppSettingsFilePath == appSettingsFilePath)
                    {
                        isAutoImportAppSettings = true;
                    }else if(tAppSettingsFilePath == appSettingsFilePathPersistent)
                    {
                        isAutoImportPersistentAppSettings = true;
                    }
                }

                // Nothing is saved or moved unless at least one source was actually read.
                if (isAutoImportDBS || isAutoImportAppSettings || isAutoImportPersistentDBS || isAutoImportPersistentAppSettings)
                {
                    appSettings.Save();

                    string importedDirPath = Config.Paths.IrisAutoImportServerSettings.IMPORTED_FOLDER;

                    if (!Directory.Exists(importedDirPath))
                    {
                        Directory.CreateDirectory(importedDirPath);
                    }

                    if (isAutoImportDBS)
                    {
                        // The archive name is always the fixed stem "IrisAutoImportServerSettings"
                        // plus a local timestamp to the second plus ".dbs", whatever the source
                        // file is called. Two imports within one second would produce the same
                        // name, and File.Move throws when the target already exists.
                        string tFileName = Path.GetFileNameWithoutExtension("IrisAutoImportServerSettings.dbs") + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".dbs";
                        tFileName = Path.Combine(importedDirPath, tFileName);

                        File.Move(importDBSFilePath, tFileName);
                    }

                    if (isAutoImportAppSettings)
                    {
                        // Same scheme with the stem "settings". Only the one-shot JSON is moved; a
                        // persistent JSON stays in place and is read again on the next call.
                        string tFileName = Path.GetFileNameWithoutExtension("settings.json") + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".json";
                        tFileName = Path.Combine(importedDirPath, tFileName);

                        File.Move(appSettingsFilePath, tFileName);
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace.
                Log.Instance.AddErrorAndWriteToFile(ex.Message);
            }
        }

        /// <summary>
        /// Must be called on the UI thread while Application.Current exists, because it touches
        /// application resources and opens windows. It returns as soon as the worker starts; the
        /// main window appears later from the completion handler. When splashImageUri is null the
        /// splash.png embedded in this assembly is used; startOptions only affects how the OCX is
        /// initialised.
        /// </summary>
        public static void Start(Uri splashImageUri = null, StartOptions startOptions = null)
        {
            // Silences WPF data-binding trace output for the whole process.
            System.Diagnostics.PresentationTraceSources.DataBindingSource.Switch.Level =
                System.Diagnostics.SourceLevels.Off;

            // Logging is marshalled onto the dispatcher thread. Handled is left unset here.
            Application.Current.DispatcherUnhandledException += (s, ee) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var errorMessage = ee.Exception.ToString();
                    Log.Instance.AddErrorUnhandledAndWriteToFile(errorMessage);
                });
            };

            // The controls' default styles and resources. Merged here rather than found through a ThemeInfo
            // attribute: under Mono any read of this assembly's attributes (its string resources') would fail on it.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(Config.componentPrefix + "Themes/Generic.xaml", UriKind.Relative) });

            // Runs before the worker creates any manager, so the feature set is already persisted
            // when those managers start.
            SetFeaturesByDefinedSymbols();


            // Applied here, ahead of the worker, because the OCX host created later depends on it
            // being set first.
            InternetExplorerBrowserEmulation.SetBrowserEmulationVersion(BrowserEmulationVersion.Version11);
            // Server certificates are accepted only when standard validation succeeds, except the
            // registration web server's, whose certificate is wrong.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                (a, b, c, d) =>
                {
                    // Trust the certificate only if it has no policy errors or comes from the registration web server.
                    return d == SslPolicyErrors.None
                        || (a is HttpWebRequest r && string.Equals(r.RequestUri.Host, new Uri(Config.Paths.WEBAPI_URL_BASE).Host, StringComparison.OrdinalIgnoreCase));
                }
            );

            ////SS-36001
            System.Globalization.CultureInfo initCultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            // The culture in effect at launch is captured just before this call and passed to the
            // instance manager below.
            IXVELIO.Util.Culture.SetDefaultCulture(null);
            // Assigned inside the worker and read by the completion and exit handlers through the
            // lambdas that capture it.
            OCXHost axHost = null;
            InstanceManager im=  InstanceManager.Instance;
            im.currentCulture = initCultureInfo;
            // If the pipe does not start and the pipe is not disabled, the application shuts down
            // before any splash screen or worker is created.
            bool pipeServiceStart = im.InitStartPipe();
            if (!im.DisablePipe && !pipeServiceStart)
            {
                Application.Current.Shutdown();
                return;
            }


            // The pack URI is built from this assembly's name, so the image must be a resource of
            // this assembly at resources/images/splash.png.
            if (splashImageUri == null)
                splashImageUri = new Uri(
                "pack://application:,,,/" + typeof(Initialization).Assembly.GetName().Name + ";component/resources/images/splash.png");

            // The splash is shown at half of bkgBitmapSize. For example, a 1200 by 800 size gives
            // a 600 by 400 window.
            var splash = new Splash(splashImageUri, Config.appVersion);
            Size splashSize = splash.bkgBitmapSize;
            splash.SetValue(WindowExtensions.ApplyWindowChromeProperty, ApplyWindowChromeMode.Manual);
            splash.SizeToContent = SizeToContent.Manual;
            splash.Background = Brushes.Transparent;
            splash.Width = splashSize.Width / 2;
            splash.Height = splashSize.Height / 2;
            splash.Show();


            // Because the worker is created on the UI thread, RunWorkerCompleted is raised back on
            // that thread, which is why the window code below can run there directly.
            BackgroundWorker worker = new BackgroundWorker();
            bool IsQuit = false;
            //~SS36001
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    //////Put to here of cos InternetExplorerBrowserEmulation.SetBrowserEmulationVersion() MUST be executed first.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The host is created on the dispatcher thread. Invoke blocks the worker
                        // until the host exists, so the next line finds axHost set.
                        axHost = new OCXHost();
                    });

                    AxVideoPlayer axPlayer = axHost.GetPlayer();
                    MediaMatchMode mediaMatchMode = MediaMatchMode.None;

                    ////SS-35620-Support OCX Without GUI
                    if (startOptions != null)
                    {
                        // First argument: 1 only when OCXNoUI is true; it is 0 when OCXNoUI is
                        // false or null, or when startOptions is null. The match mode is always
                        // None here.
                        if (startOptions.OCXNoUI == true)
                        {
                            axPlayer.InitialiseControl(1, (int)mediaMatchMode);
                        }else{
                            axPlayer.InitialiseControl(0, (int)mediaMatchMode);
                        }
                    }else{
                        axPlayer.InitialiseControl(0, (int)mediaMatchMode);
                    }
                    ////~SS-35620-Support OCX Without GUI

                    axPlayer.ApplicationPath = Config.Paths.ApplicationDirectory;

                    LicenseMgr licenseManager = LicenseMgr.Instance(axPlayer);
                    // Removing the handler before adding it keeps a repeated Start from
                    // subscribing it twice.
                    licenseManager.PropertyChanged -= LicMgr_PropertyChanged;
                    licenseManager.PropertyChanged += LicMgr_PropertyChanged;
                    RefreshFeatures();

                    // Static AvalonDock switch; it is set before the main player and its dock
                    // layout are built in the completion handler.
                    LayoutFloatingWindowControl.UseWindowContentHost = false;

                    AXPlayerController axPlayerController = AXPlayerController.Instance(axPlayer);
                    // See Initialization_InitCompleteEvent for when this event leads to
                    // command-line handling.
                    axPlayerController.InitCompleteEvent += Initialization_InitCompleteEvent;
                    // Each comparison controller is prepared only on the first read of its Value.
                    axPlayerController.Comparison_CompareSource_OCX = new Lazy<AXPlayerController>(axPlayerController.Prepare_Comparison_CompareSource_OCX);
                    axPlayerController.Comparison_CompareResult_OCX = new Lazy<AXPlayerController>(axPlayerController.Prepare_Comparison_CompareResult_OCX);

                    im.SetAXPlayerControllerSDI();

                    if (IsQuit) return;

                    var vdcpManager = VDCPManager.Instance;
                    // Commands are bound to the controller before the managers that follow are
                    // created.
                    Data.Commands.PrepareInstance(axPlayerController);
                    StateSettingsManager.Instance.Load();
                    // Takes the host ID from the license manager, which must therefore be created
                    // first.
                    DCPManager.Instance(licenseManager.hostID);
                    // Discarded reads force these singletons to be created now, on the worker
                    // while the splash is showing, rather than on first use.
                    _ = ShortcutKeyMappingSettingsManager.Instance;
                    _ = PlaylistManager.Instance;
                    AnnotationProjectManager annotationProjectManager = AnnotationProjectManager.Instance;
                    axPlayerController.curioManager = new CurioManager(axPlayerController, annotationProjectManager);
                    axPlayerController.timelineManager = new TimelineManager.TimelineManager(axPlayerController);
                    axPlayerController.compareFileDifferenceManager = new CompareFileDifference.CompareFileDifferenceManager(axPlayerController);
                    axPlayerController.timelineForFileDifferenceManager = new TimelineForFileDifferenceManager.TimelineForFileDifferenceManager(axPlayerController);
                    axPlayerController.mxfDumpManager = new MXFDumpManager.MXFDumpManager(axPlayerController);
                    // The controller shares the project manager's report manager instead of
                    // getting a new one.
                    axPlayerController.qcReportManager = annotationProjectManager.qcReportManager;
                    axPlayerController.transcodeVideoExportManager = new TranscodeVideoExportManager(axPlayerController);
                    var validationManager = ValidationManager.Instance;
                    AudioRoutingManager.AudioRoutingManager audioRoutingManager = AudioRoutingManager.AudioRoutingManager.Instance;
                    _ = IXVELIO.ProgramPattern.Singleton<AudioLoudnessManager.AudioLoudnessManager>.Instance;
                    var initSync = axPlayerController.instanceSyncManager;
                    _ = IXVELIO.ProgramPattern.Singleton<AudioMixerManager.AudioMixerManager>.Instance;
                    _ = IXVELIO.ProgramPattern.Singleton<AudioWaveformsManager.AudioWaveformsManager>.Instance;
                    _ = IXVELIO.ProgramPattern.Singleton<AudioPhaseMeterManager.AudioPhaseMeterManager>.Instance;
                    _ = IXVELIO.ProgramPattern.Singleton<AudioMeterManager.AudioMeterManager>.Instance;




                    // Not awaited, so startup carries on while the cleanup runs.
                    Config.Paths.HousekeepUnusedAppTempDirectoryAsync();

                    // The WAMP host is created only when the command-line arguments are present
                    // and include a cloud config.
                    if (im.args?.irisCloudConfig != null)
                    {
                        axPlayerController.wampHostManager = new WampHostManager(axPlayerController, FeaturesMgr.Instance, Data.Commands.Instance, im.args.irisCloudConfig, EnvironmentManager.EnvironmentManager.Instance, annotationProjectManager, audioRoutingManager);
                    }
                }
                catch (Exception ex)
                {
                    //Check if Motus Server start up
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A message box is shown only in GUI mode. The rethrow inside Invoke comes
                        // back out to the worker, ends DoWork, and reaches the completion handler
                        // as e.Error.
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            MessageBox.Show(ex.Message);
                        }
                        throw ex;
                    });
                }

            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // The worker's failure is thrown again on the UI thread, where it reaches the
                // dispatcher's unhandled-exception logging installed above. None of the window
                // setup below runs.
                if (e.Error != null) throw e.Error;

                try
                {
                    

                    // Registered before the IsQuit check, so the OCX host is disposed on exit
                    // either way.
                    Application.Current.Exit += (exitSender, exitEvents) =>
                    {
                        if (axHost != null)
                        {
                            axHost.Dispose();
                        }
                    };

                    if (IsQuit) return;


                    Config.Paths.AppTempDirectory_AttachHandler();
                    // The hidden window is shown before the main window so that it can become that
                    // window's owner below.
                    im.hiddenParentWindow.Title = Config.ProductName;
                    im.hiddenParentWindow.Show();
                    FollowMinimizeFromOwnerWindowHelper.Attached();
                    if (im.args?.mediaMatchForWebStartConfig != null)
                    {
                        FollowMinimizeFromOwnerWindowHelper.Attached();
                    }
                    // The player control is built around the same OCX host that the worker
                    // created.
                    var mainPlayer = new CommonControls.Controls.MainPlayer.MainPlayer(axHost);
                    
                    Window win = new Window();
                    
                    win.AllowsTransparency = false;
                    win.Padding = new Thickness(0);
                    win.Title = Config.ProductName;
                    win.Width = 960;
                    win.Height = 800;
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    win.Closed += (win_sender, win_e) =>
                    {
                        Application.Current.Shutdown();
                    };
                    win.Content = mainPlayer;
                    win.SetValue(WindowSettings.SaveProperty, true);
                    win.ShowInTaskbar = true;
                    // Keeps a single taskbar button. Minimizing the main window moves the button
                    // to the hidden window and minimizes that window; any other state gives the
                    // button back to the main window. Only Normal restores the hidden window,
                    // while Maximized leaves the hidden window's state unchanged.
                    win.StateChanged += (win_sender, win_e) =>
                    {
                        if (win.WindowState == WindowState.Minimized)
                        {
                            im.hiddenParentWindow.ShowInTaskbar = true;
                            win.ShowInTaskbar = false;
                            im.hiddenParentWindow.WindowState = WindowState.Minimized;
                        }
                        else
                        {
                            win.ShowInTaskbar = true;
                            im.hiddenParentWindow.ShowInTaskbar = false;
                            if (win.WindowState == WindowState.Normal)
                            {
                                im.hiddenParentWindow.WindowState = WindowState.Normal;
                            }
                        }
                    };
                    // Closing the hidden window is always cancelled and turned into closing the
                    // main window, whose Closed handler shuts the application down. Exceptions
                    // from that Close are ignored.
                    im.hiddenParentWindow.Closing += (hid_win_sender, hid_win_e) =>
                    {
                        hid_win_e.Cancel = true;
                        try
                        {
                            win.Close();
                        }
                        catch (Exception)
                        {
                        }
                    };




                    splash.Close();
                    splash = null;
                    // The owner is set before the first Show, so the main window minimizes and
                    // restores together with the hidden window.
                    win.Owner = im.hiddenParentWindow;
                    win.MinWidth = 640;
                    Application.Current.MainWindow = win;
                    win.Show();



                    // With QuitAfterStarted the application shuts down right after the window
                    // appears.
                    if (im.args?.QuitAfterStarted ?? false) Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    // The full exception text is logged, the splash is closed if it is still open,
                    // and a QUIT entry and the error database log are written before the exception
                    // is thrown again.
                    Log.Instance.AddErrorAndWriteToFile(ex.ToString());
                    if (splash != null)
                    {
                        splash.Close();
                        splash = null;
                    }
                    IXVELIO.Diagnostics.Log.Instance().Add("QUIT", "DEFAULT");
                    Log.Instance.Save(Log.Tag.ERROR_DATABASE);
                    throw ex;
                }
            };


            worker.RunWorkerAsync();

        }

        /// <summary>
        /// Runs the deferred command-line handling with a null argument. Because the flag is
        /// cleared before HandleCommandLineArgs runs, a second raise, even one during that
        /// handling, returns at the check.
        /// </summary>
        private static void Initialization_InitCompleteEvent(object sender, EventArgs e)
        {
            // Only when MainPlayer_Loaded left the command line to wait for the login, and only once.
            var axPlayerController = AXPlayerController.Instance();
            if (!axPlayerController.WaitUntilInitComplete) return;
            axPlayerController.WaitUntilInitComplete = false;
            axPlayerController.HandleCommandLineArgs(null);
        }

        /// <summary>
        /// Reacts only to changes of addOnLicense or licensedOptions and ignores every other
        /// property. The instance is fetched only for the nameof expressions, which need no value
        /// at run time.
        /// </summary>
        private static void LicMgr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LicenseMgr licmgr = LicenseMgr.Instance(null);
            if(e.PropertyName == nameof(licmgr.addOnLicense))
            {
                RefreshFeatures();
            }else if(e.PropertyName == nameof(licmgr.licensedOptions))
            {
                RefreshFeatures();
            }
        }

        private static void RefreshFeatures()
        {
            // we keep the available features by default as before. There will be no block or disable of features by license info.
        }

        /// <summary>
        /// Disables a fixed set of four features plus any listed in the product info, adding no
        /// feature twice, and then saves the product feature set.
        /// </summary>
        private static void SetFeaturesByDefinedSymbols()
        {
            FeaturesMgr fm = FeaturesMgr.Instance;
#pragma warning disable CS0162 // Unreachable code detected
            var disableFeatures = new List<FeaturesMgr.Feature>()
            {
                FeaturesMgr.Feature.SHARING_YOUTUBE,
                FeaturesMgr.Feature.VIDEO_SOURCE_CAPTURING_IPSTREAM,
                FeaturesMgr.Feature.VIDEO_OUTPUT_WEBPLAYER,
                //SS36704
                FeaturesMgr.Feature.DOLBYVISION
                //~SS36704
            };
            // The null-conditional call skips the merge when the product lists no features to
            // disable.
            Config.ProductInfo.DisableFeatures?.ForEach(f =>
            {
                if (!disableFeatures.Contains(f)) disableFeatures.Add(f);
            });
            fm.SetProductFeaturesByDisableFeatures(disableFeatures);
            fm.SaveProductFeatures();
#pragma warning restore CS0162 // Unreachable code detected
        }

        /// <summary>
        /// Builds a disable list from the product's license flags. OFFLINE_POSTING is always
        /// disabled. When there are flags, each license-dependent feature whose flag is missing is
        /// disabled. For example, the flags {AUDIO, PYTHON} leave AUDIO and SCRIPT_PYTHON enabled
        /// and disable every other feature listed below. The NOT_VERIFY_ flags follow the same
        /// rule: a missing flag disables the matching validation feature.
        /// </summary>
        public static void SetFeaturesForIrisQCAnywherePlay(ProductInfo productInfo)
        {
            FeaturesMgr fm = FeaturesMgr.Instance;
            var disableFeatures = new List<FeaturesMgr.Feature>()
            {
                FeaturesMgr.Feature.OFFLINE_POSTING
            };
            var licFlags = productInfo?.LicenseFlags;
            // With no license flags (productInfo null or an empty flag list), none of these checks
            // run, so only OFFLINE_POSTING and the product's own list are disabled.
            if (!licFlags.IsNullOrEmpty())
            {
                if (!licFlags.Contains(LicenseFlag.IN_OUT_POINTS)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_IN_OUT_POINT);
                if (!licFlags.Contains(LicenseFlag.CHAPTER_POINT)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_CHAPTER_MGR);
                if (!licFlags.Contains(LicenseFlag.LINE_UP_MARKERS)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_LINE_UP_MARKERS);
                if (!licFlags.Contains(LicenseFlag.AFD)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_AFD);
                if (!licFlags.Contains(LicenseFlag.UK_HIGH_DEF_AFD)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_UK_HD_FORMAT_AFD);
                if (!licFlags.Contains(LicenseFlag.THIRD_PARTY_LICENSE_ENCODER)) disableFeatures.Add(FeaturesMgr.Feature.TRANSCODE_VIDEO_EXPORT);
                if (!licFlags.Contains(LicenseFlag.THIRD_PARTY_LICENSE_TRANSCRIBE)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_TRANSCRIBING);
                if (!licFlags.Contains(LicenseFlag.THIRD_PARTY_LICENSE_TRANSLATE)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_TRANSLATING_TO);
                // A missing CAPTIONS flag disables both the caption feature and caption linking.
                if (!licFlags.Contains(LicenseFlag.CAPTIONS)) // CAPTION IN 
                {
                    disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_CAPTION);
                    disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_CAPTION_LINK);
                }
                if (!licFlags.Contains(LicenseFlag.TELETEXT)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_TELETEXT);
                if (!licFlags.Contains(LicenseFlag.AUDIO_DESCRIPTION)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_AUDIO_DESCRIPTION);
                if (!licFlags.Contains(LicenseFlag.HAMMER)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_HAMMER);
                if (!licFlags.Contains(LicenseFlag.CAPTION_DIFFERENCE)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_CAPTION_DIFFERENCE);
                if (!licFlags.Contains(LicenseFlag.AUDIO)) disableFeatures.Add(FeaturesMgr.Feature.AUDIO);
                if (!licFlags.Contains(LicenseFlag.PYTHON)) disableFeatures.Add(FeaturesMgr.Feature.SCRIPT_PYTHON);
                if (!licFlags.Contains(LicenseFlag.AGENT_PREMIER_COMMENTS)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_AGENT_PREMIER_COMMENTS);
                if (!licFlags.Contains(LicenseFlag.SULLY)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_SULLY);
                if (!licFlags.Contains(LicenseFlag.LEXIA)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_LEXIA);
                // A missing MXF_DUMP flag disables both MXF dump and the compliance auditor.
                if (!licFlags.Contains(LicenseFlag.MXF_DUMP))
                {
                    disableFeatures.Add(FeaturesMgr.Feature.MXF_DUMP);
                    disableFeatures.Add(FeaturesMgr.Feature.PRH_EIA_708_TO_CEA_608_COMPLIANCE_AUDITOR);
                }
                if (!licFlags.Contains(LicenseFlag.SPLIT_CAPTION_CHUNK)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_SPLIT_CAPTION_CHUNK);
                if (!licFlags.Contains(LicenseFlag.CURIO_QQ)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_CURIO_QQ);
                if (!licFlags.Contains(LicenseFlag.PHOTOSENSITIVITY)) disableFeatures.Add(FeaturesMgr.Feature.ANNOTATION_PHOTOSENSITIVITY);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_ID3)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_ID3);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_REGION)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_REGION);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_RATING)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_RATING);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_CLASSIFICATION)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_CLASSIFICATION);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_TERRITORY)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_TERRITORY);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_CC_EIA)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_CC_EIA);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_TELETEXT)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_TELETEXT);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_SDP)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_SDP);
                if (!licFlags.Contains(LicenseFlag.NOT_VERIFY_FILENAME)) disableFeatures.Add(FeaturesMgr.Feature.ASSET_METADATA_VALIDATION_FILENAME);
                if (!licFlags.Contains(LicenseFlag.DOLBYVISION)) disableFeatures.Add(FeaturesMgr.Feature.DOLBYVISION);
            }
            // The product's own disable list is merged in after the flag checks, skipping
            // duplicates.
            productInfo?.DisableFeatures?.ForEach(f =>
            {
                if (!disableFeatures.Contains(f)) disableFeatures.Add(f);
            });
            fm.SetProductFeaturesByDisableFeatures(disableFeatures);
            fm.SaveProductFeatures();
        }

#pragma warning restore CS0162 // Unreachable code detected

        /// <summary>
        /// Options for Start. When OCXNoUI is left null, the OCX is initialised with its GUI, the
        /// same as when it is false.
        /// </summary>
        public class StartOptions : ObjectWithApplyDefaultValue
        {
            private bool? _OCXNoUI;
            public bool? OCXNoUI
            {
                get { return _OCXNoUI; }
                set
                {
                    // For bool? values, null == null is true, so no event is raised. A change from
                    // null to false does raise one.
                    if (_OCXNoUI == value) return;
                    _OCXNoUI = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
