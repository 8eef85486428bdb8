/*
 * Runs as a command-line helper that drives a hidden video-player control to write thumbnail JSON,
 * a timecode-to-frame list, preprocessed subtitles or asset metadata, and then shuts down.
 * OnStartup turns "/key=value" switches into settings and calls Initialise on the axUtilities
 * singleton before any job, because every job uses the player that Initialise creates. It then
 * runs the timecode job or the thumbnail job, followed by the subtitle and metadata jobs when
 * their switches are present. An exception anywhere in that sequence is printed to standard error
 * and becomes exit code 1. An optional parent process ID starts a background poll that ends the
 * process once that parent disappears.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonControls.Code.MainPlayer.Data;
using System.Linq;
using Color = System.Drawing.Color;
using System.IO;
using System.Text;

namespace AXUtilities
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Tells GenerateThumbnailIntoFile how to read its offset: FROM_PERCENT scales it by the
        /// total frame count, so 25 on a 1000-frame file becomes frame 250, while FROM_FRAME uses
        /// the number as a frame index unchanged.
        /// </summary>
        public enum ThumbnailMode
        {
            FROM_PERCENT, // specifies thumbnailoffset as a percentage of total length
            FROM_FRAME // specifies thumbnailoffset as frame numbering
        }

        /// <summary>
        /// Does all the work during startup and then calls Shutdown, so the window-less application
        /// ends once the jobs finish. The exit code passed to Shutdown is whatever
        /// Environment.ExitCode holds at that point: 1 after a caught exception, otherwise its
        /// starting value.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);

            // GetCommandLineArgs puts the executable path at index 0, which is why the loop below
            // starts at 1.
            string[] args = Environment.GetCommandLineArgs();
            Dictionary<string, string> arguments = new Dictionary<string, string>();

            // Passed by ref to ExtractArgumentValueFromKey, which updates it only for a
            // well-formed switch. After a malformed argument it keeps the previous key, so that
            // key's entry is overwritten with a null value. If the first argument is malformed, it
            // is still null and the dictionary indexer throws, which ends in the catch below.
            string sKey = null;
            string sVideoFilename = null;
            string sListOfTimecodesFilename = null;
            string sPreprocessSubsFilename = null;
            string sOutDir = null;
            string sCacheDir = null;
            string sParentProcessID = null;

            // Percent mode is the default; only a "frameoffset" switch changes it.
            ThumbnailMode nMode = ThumbnailMode.FROM_PERCENT;

            // This is normally true because the array includes the executable path, so an empty
            // command line still reaches Shutdown with no jobs run.
            if (args.Count() >= 1)
            {
                try
                {
                    // starting at 1 to skip the path of the executable itself
                    for (int i = 1; i < args.Count(); i++)
                    {
                        string sValue = ExtractArgumentValueFromKey(args[i], ref sKey);
                        // A repeated key overwrites its earlier value. Keys are stored with their
                        // original case but compared in lower case below, so "/Offset=" and
                        // "/offset=" are both kept, and the one enumerated later wins.
                        arguments[sKey] = sValue;
                    }

                    string sFilename = null;
                    // With the defaults, thumbnails are 160 pixels wide and, in percent mode,
                    // taken halfway through the video.
                    int iResolution = 160;
                    int iOffset = 50;
                    string sProductInfoStr = null;
                    string sProductInfoFilename = null;
                    CommonControls.Code.MainPlayer.Data.AXPlayerController.ProductInfoClass prodInfo = null;

                    // parse the (order non specific) arguments
                    foreach (KeyValuePair<String, String> pair in arguments)
                    {
                        // A recognised key whose stored value is null (see the note on sKey) makes
                        // Trim throw, and that is handled by the outer catch.
                        if (pair.Key.ToLower() == "timecodesfile")
                        {
                            sListOfTimecodesFilename = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "videofilename")
                        {
                            sVideoFilename = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "resolution")
                        {
                            // Values go through Int16, so anything outside -32768..32767 or
                            // non-numeric throws. The catch below then skips all the remaining
                            // work, reports the error and sets exit code 1.
                            iResolution = Convert.ToInt16(pair.Value.Trim());
                        }
                        else if (pair.Key.ToLower() == "offset")
                        {
                            // This does not reset the mode. If "frameoffset" was also given, the
                            // mode stays FROM_FRAME and takes whichever of the two values is
                            // processed last.
                            iOffset = Convert.ToInt16(pair.Value.Trim());
                        }
                        else if (pair.Key.ToLower() == "frameoffset")
                        {
                            iOffset = Convert.ToInt16(pair.Value.Trim());
                            nMode = ThumbnailMode.FROM_FRAME;
                        }
                        else if (pair.Key.ToLower() == "outputfilename")
                        {
                            // The output filename has several roles. It receives the frame list or
                            // the thumbnail JSON. When no video filename is given, it is also the
                            // asset manifest read below, which the thumbnail results then
                            // overwrite. Its directory is passed to Initialise as the temp parent
                            // directory.
                            sFilename = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "preprocesssubsfromfile")
                        {
                            sPreprocessSubsFilename = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "outdir")
                        {
                            sOutDir = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "cachedir")
                        {
                            sCacheDir = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "parentprocessid")
                        {
                            sParentProcessID = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "productinfo")
                        {
                            sProductInfoStr = pair.Value.Trim();
                        }
                        else if (pair.Key.ToLower() == "metadatafile")
                        {
                            sProductInfoFilename = pair.Value.Trim();
                        }
                    }

                    // Without an inline "productinfo" JSON, prodInfo stays null, and Initialise
                    // then skips the company and product settings and builds a plain player
                    // wrapper.
                    if (sProductInfoStr != null)
                        prodInfo = JsonConvert.DeserializeObject<CommonControls.Code.MainPlayer.Data.AXPlayerController.ProductInfoClass>(sProductInfoStr);

                    // do the required operation on the video file
                    // spawn the background worker that checks for the existence of the parent app
                    axUtilities axu = axUtilities.Instance;
                    // Must run before any other call on the singleton. Path.GetDirectoryName
                    // returns null for a null filename, so without an output filename the
                    // temp-directory override is set to null.
                    axu.Initialise(prodInfo, Path.GetDirectoryName(sFilename));
                    // The ID stays a string here and is converted to an integer only inside the
                    // worker.
                    if (sParentProcessID != null)
                        axu.CreateMonitorParentAppThread(sParentProcessID);
                    // When the video, timecode and output switches are all present, only the
                    // timecode job runs and the thumbnail branch is skipped entirely.
                    if (sVideoFilename != null && sListOfTimecodesFilename != null && sFilename != null)
                    {
                        axu.GenerateFrameNumbersFromTimecodes(sVideoFilename, sListOfTimecodesFilename, sFilename);
                    }
                    else
                    {
                        AssetPackage asset = null;

                        if (sFilename != null)
                        {
                            List<int> frameNumbers = null;

                            if (sVideoFilename != null)
                            {
                                // A directly named video builds a one-video asset and leaves
                                // frameNumbers null, so exactly one thumbnail is produced.
                                asset = new AssetPackage { openFilePath = sVideoFilename,
                                    videos = new System.Collections.ObjectModel.ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset> { new CommonClass.Data.AssetPackage.VideoAsset { path = sVideoFilename } }};
                            }
                            else
                            {
                                // deserialise the assets from an asset manifest file
                                using (StreamReader r = new StreamReader(sFilename))
                                {
                                    // The manifest is either one asset object or an array. In the
                                    // array form, element 0 is the asset and element 1 may carry
                                    // "AnnotationFrameNumbers". For example, [{...},
                                    // {"AnnotationFrameNumbers":[10,250,900]}] gives three
                                    // thumbnails. An empty array throws when indexed and ends in
                                    // the outer catch.
                                    JToken token = JToken.Parse(r.ReadToEnd());
                                    if (token.Type == JTokenType.Array)
                                    {
                                        JArray jArray = (JArray)token;
                                        asset = jArray[0]?.ToObject<AssetPackage>();
                                        // If the second element has no "AnnotationFrameNumbers"
                                        // property, the lookup yields null and processing falls
                                        // back to a single thumbnail.
                                        if (jArray.Count > 1)
                                            frameNumbers = jArray[1]["AnnotationFrameNumbers"]?.ToObject<List<int>>();
                                    }
                                    else
                                        asset = token.ToObject<AssetPackage>();
                                }
                            }

                            if (asset != null)
                            {
                                // A non-zero ReturnCode means the file did not load. Generation
                                // and cleanup are then skipped, no result file is written, and the
                                // exit code is unchanged.
                                if (axu.PrepareForThumbnailGeneration(asset).ReturnCode == 0)
                                {
                                    // A frame list from the manifest always uses FROM_FRAME, so
                                    // any offset or frameoffset switch is ignored for it.
                                    if (frameNumbers == null)
                                        GenerateSingleThumbnailToFile(axu, asset, iResolution, iOffset, nMode, sFilename);
                                    else
                                        GenerateMultipleThumbnailsToFile(axu, asset, iResolution, ThumbnailMode.FROM_FRAME, sFilename, frameNumbers);

                                    // Stops the player once the thumbnails are taken. The helpers'
                                    // boolean results are not checked, so a failed thumbnail only
                                    // shows up as a missing or unchanged output file.
                                    axu.CleauUpAfterThumbnailGeneration();
                                }
                            }
                        }
                    }

                    // if ok create the preprocessed subtitle files for the given video file/contents package
                    if (sPreprocessSubsFilename != null && sOutDir != null && sCacheDir != null)
                        axu.GeneratePreProcessedSubtitles(sPreprocessSubsFilename, sOutDir, sCacheDir);

                    // create the prepared/processed assetmetadata if asset and metadatafile are present
                    if (sProductInfoFilename != null)
                    {
                        // The metadata job is independent of the branches above and runs after
                        // them. The same file is read as an AssetPackage and then overwritten with
                        // the generated metadata.
                        CommonControls.Code.MainPlayer.Data.AssetPackage asset = null;

                        // deserialise the assets from an asset manifest file
                        using (StreamReader r = new StreamReader(sProductInfoFilename))
                        {
                            asset = CommonControls.Code.MainPlayer.Data.AssetPackage.Deserialize(r.ReadToEnd());
                        }

                        if (asset != null)
                        {
                            // do a clean empty load
                            asset.enableSubtitlePreProcessing = false;
                            asset.enableSubtitlePreProcessingForVideoSourceFile = false;
                            string sJSon = JsonConvert.SerializeObject(axu.GenerateMetadata(asset));

                            // This changes only the console's encoding. The StreamWriter below
                            // uses its own default of UTF-8.
                            Console.OutputEncoding = System.Text.Encoding.Unicode;
                            // Passing append as false replaces the manifest's contents rather than
                            // adding to them.
                            using (StreamWriter w = new StreamWriter(sProductInfoFilename, false))
                            {
                                w.WriteLine(sJSon);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Prints the full exception text, including the stack trace. Any jobs after
                    // the failing one are not run.
                    Console.Error.WriteLine(ex.ToString());
                    Environment.ExitCode = 1;
                }
            }

            // shutdown
            Current.Shutdown(Environment.ExitCode);
        }

        /// <summary>
        /// Collects one Thumbnail per requested frame and writes them all as a single
        /// ThumbnailResults JSON file. It returns true only when at least one entry was collected
        /// and the file was written; any exception returns false. An entry whose frame lies beyond
        /// the end of the video has no Filename, because GenerateThumbnailIntoFile skips the
        /// capture in that case.
        /// </summary>
        private bool GenerateMultipleThumbnailsToFile(axUtilities axu, AssetPackage asset, int iResolution, ThumbnailMode thumbnailMode, string sOutputFilename, List<int> frameNumbers)
        {
            try
            {
                if (frameNumbers != null)
                {
                    List<Thumbnail> thumbnails = new List<Thumbnail>();

                    foreach (int iFrameNumber in frameNumbers)
                    {
                        Thumbnail tN = axu.GenerateThumbnailIntoFile(asset, iResolution, iFrameNumber, thumbnailMode);

                        if (tN != null)
                        {
                            thumbnails.Add(tN);
                        }
                    }

                    // Records the temp directory chosen in Initialise alongside the list of
                    // per-frame details.
                    ThumbnailResults tR = new ThumbnailResults
                    {
                        thumbnailLocation = axu.tempDirectory,
                        thumbnailDetails = thumbnails
                    };

                    // An empty frame list writes nothing, so a manifest used as input is left as
                    // it was.
                    if (thumbnails != null && thumbnails.Count > 0)
                    {
                        // serialise the thumbnail details into the file specified
                        string sJSon = JsonConvert.SerializeObject(tR);

                        Console.OutputEncoding = System.Text.Encoding.Unicode;
                        using (StreamWriter w = new StreamWriter(sOutputFilename, false))
                        {
                            w.WriteLine(sJSon);
                        }
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Captures one frame and wraps it in the same ThumbnailResults shape used for multiple
        /// frames, so both cases produce identical JSON structure. It returns false without writing
        /// when no thumbnail comes back or an exception is thrown.
        /// </summary>
        private bool GenerateSingleThumbnailToFile(axUtilities axu, AssetPackage asset, int iResolution, int iThumbnailOffset, ThumbnailMode thumbnailMode, string sOutputFilename)
        {
            try
            {
                // generate a thumbnail at the specified resolution
                Thumbnail tN = axu.GenerateThumbnailIntoFile(asset, iResolution, iThumbnailOffset, thumbnailMode);

                if (tN != null)
                {
                    // serialise the thumbnail details into the file specified
                    string sJSon = JsonConvert.SerializeObject(new ThumbnailResults
                    {
                        thumbnailLocation = axu.tempDirectory,
                        thumbnailDetails = new List<Thumbnail>()
                        {
                            tN
                        }
                    });

                    Console.OutputEncoding = System.Text.Encoding.Unicode;
                    using (StreamWriter w = new StreamWriter(sOutputFilename, false))
                    {
                        w.WriteLine(sJSon);
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits a "/key=value" switch at its first '=': "/offset=25" gives key "offset" and value
        /// "25", and "/a=b=c" gives key "a" and value "b=c". An argument without the leading slash
        /// or without '=' returns null and leaves sKey untouched. An empty argument throws on the
        /// first-character check.
        /// </summary>
        private string ExtractArgumentValueFromKey(string sArgument, ref string sKey)
        {
            // all our arguments must start with a swtich character '/'
            if (sArgument[0] != '/')
                return null;

            // find the position of the equals sign - all arguments should be in the form "<switchCharacter>key=value"
            int iPos = sArgument.IndexOf('=');

            if (iPos == -1)
                return null;

            // Starts at 1 to drop the slash. In "/offset=25", '=' is at index 7, so six characters
            // are taken: "offset".
            sKey = sArgument.Substring(1, iPos - 1);
            return sArgument.Substring(iPos + 1);
        }
    }

    /// <summary>
    /// Singleton that owns one hidden window, one hosted player control and one player wrapper, all
    /// built once by Initialise. Every job method goes through the wrapper, so Initialise must come
    /// first, and each job reloads the wrapper with its own asset.
    /// </summary>
    public class axUtilities : IXVELIO.ProgramPattern.Singleton<axUtilities>
    {
        private System.ComponentModel.BackgroundWorker backgroundWorkerMonitorParentApp;
        /// <summary>
        /// Upper limit, in milliseconds, on how long a network stream is given to report its frame
        /// count before a thumbnail is taken.
        /// </summary>
        private const int ThumbnailCaptureTimeout = 10000;
        /// <summary>
        /// Frame count at which the network-stream wait ends early, even if the timeout has not
        /// been reached.
        /// </summary>
        private const int NumberOfTotalFramesToWaitFor = 20000;

        private CommonControls.Controls.MainPlayer.OCXHost axHost = null;
        private CommonControls.Code.MainPlayer.Data.AXPlayerWrapper tempPlayer;
        private AxIrisVideoPlayerLib.AxVideoPlayer OCX;

        private System.Windows.Forms.Integration.WindowsFormsHost ActiveXHolder;
        private System.Windows.Window activeXHiddenWindow;

        public string tempDirectory { get; set; }

        /// <summary>
        /// Set to true by the monitor worker when the parent process can no longer be found.
        /// Readers treat null the same as false.
        /// </summary>
        private bool? m_bParentAppGone = false;

        public axUtilities()
        {

        }

        /// <summary>
        /// Guarded by the hidden-window check, so only the first call does anything. It applies
        /// product settings and the temp-directory override, then creates the window and host on
        /// the UI dispatcher. Next it initialises the control, licensing and wrapper. Finally it
        /// places the host in the window and shows it, so the control is set up before it becomes
        /// visible.
        /// </summary>
        public void Initialise(CommonControls.Code.MainPlayer.Data.AXPlayerController.ProductInfoClass prodInfo, string sOutputDirectory)
        {
            if (activeXHiddenWindow == null)
            {
                if (prodInfo != null)
                {
                    CommonClass.Config.COMPANY_FOLDER_NAME = prodInfo.CompanyFolderName;
                    CommonClass.Config.PRODUCT_FOLDER_NAME = prodInfo.ProductFolderName;
                    CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo = prodInfo.ProductInfo;
                }

                // The override is set before AppTempDirectory is read, so tempDirectory reflects
                // the directory passed in.
                CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.OverriddenAppTempParentDirectory = sOutputDirectory;
                tempDirectory = CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.AppTempDirectory;

                // create the activex control
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // a temp hidden window helps with dx disposing on refreshes.
                    activeXHiddenWindow = new System.Windows.Window();
                    activeXHiddenWindow.Focusable = false;
                    activeXHiddenWindow.ShowInTaskbar = false;
                    activeXHiddenWindow.ShowActivated = false;
                    // move the window off-screen, where too small to see
                    activeXHiddenWindow.Left = -100000;
                    activeXHiddenWindow.Top = -100000;

                    // Create the interop host control.
                    axHost = new CommonControls.Controls.MainPlayer.OCXHost();
                }));

                OCX = axHost.GetPlayer();
                OCX.InitialiseControl(1, 0);
                OCX.AxUtils = 1;
                IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.Applications.InstanceManager>.Instance.DisablePipe = true;

                // this has to happen before we try using commercial features such a "playTCStartAtZero" or "V210"
                // so let's force the IrisConnect control initialisation.
                CommonControls.Code.MainPlayer.Applications.LicenseMgr licMgr = CommonControls.Code.MainPlayer.Applications.LicenseMgr.Instance(OCX);

                OCX.ApplicationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Removing the handler before adding it keeps a single subscription.
                OCX.PreProcessedSubtitleProgressEvent -= OCX_PreProcessedSubtitleProgressEvent;
                OCX.PreProcessedSubtitleProgressEvent += OCX_PreProcessedSubtitleProgressEvent;

                // Product info selects the controller-managed instance; without it, a standalone
                // main-type wrapper is created.
                if (prodInfo != null)
                    tempPlayer = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(OCX, true, null);
                else
                    tempPlayer = new CommonControls.Code.MainPlayer.Data.AXPlayerWrapper(OCX, true, false, CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AXPlayerInstanceType.Main);

                licMgr.SetLicensedOptionsForAXUtilties();

                // The host is attached and the window shown only after the player and licensing
                // are configured.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Assign the player to the host control.
                    ActiveXHolder = new System.Windows.Forms.Integration.WindowsFormsHost();
                    ActiveXHolder.Child = (System.Windows.Forms.Control)axHost;
                    activeXHiddenWindow.Content = ActiveXHolder;
                    activeXHiddenWindow.Show();
                }));
            }
        }

        /// <summary>
        /// Writes each progress message to standard output, interleaved with the "Decoding=" lines
        /// that GeneratePreProcessedSubtitles prints.
        /// </summary>
        private void OCX_PreProcessedSubtitleProgressEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent e)
        {
            Console.WriteLine(e.sProgress);
        }

        /// <summary>
        /// Releases the hosted control and cancels the parent-monitor worker when the singleton is
        /// finalised.
        /// </summary>
        ~axUtilities()
        {
            if (OCX != null)
                OCX.Dispose();

            CloseMonitorParentAppThread();
        }

        private bool MonitorParentAppThreadRunning()
        {
            if (backgroundWorkerMonitorParentApp == null)
                return false;

            return backgroundWorkerMonitorParentApp.IsBusy;
        }

        /// <summary>
        /// CancelAsync only sets a flag. The worker notices it at its next 500 ms check, leaves the
        /// loop and then reaches the process exit at the end of DoWork.
        /// </summary>
        private void CloseMonitorParentAppThread()
        {
            if (backgroundWorkerMonitorParentApp != null)
            {
                backgroundWorkerMonitorParentApp.CancelAsync();
                backgroundWorkerMonitorParentApp = null;
            }
        }

        /// <summary>
        /// Cancels any existing monitor before starting a new one, so at most one worker is created
        /// by this method at a time. The process ID travels to DoWork as its argument.
        /// </summary>
        public void CreateMonitorParentAppThread(string sParentAppProcessID)
        {
            CloseMonitorParentAppThread();

            if (backgroundWorkerMonitorParentApp == null)
            {
                backgroundWorkerMonitorParentApp = new System.ComponentModel.BackgroundWorker();
                backgroundWorkerMonitorParentApp.WorkerSupportsCancellation = true;
                backgroundWorkerMonitorParentApp.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorkerMonitorParentApp_DoWork);
                backgroundWorkerMonitorParentApp.RunWorkerCompleted += BackgroundWorkerMonitorParentApp_RunWorkerCompleted;
                backgroundWorkerMonitorParentApp.RunWorkerAsync(sParentAppProcessID);
            }
        }

        /// <summary>
        /// Shuts the WPF application down only when the worker recorded that the parent process has
        /// gone.
        /// </summary>
        private void BackgroundWorkerMonitorParentApp_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (m_bParentAppGone ?? false)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Polls every 500 ms until the parent process is missing or cancellation is requested. A
        /// non-numeric ID makes Convert throw before the loop starts, ending the worker without
        /// reaching the exit call.
        /// </summary>
        private void backgroundWorkerMonitorParentApp_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (e.Argument != null)
            {
                // we are given the process ID of the parent application which should be the utility that called this program (keyloader, eventsMatch etc).
                int iParentAppProcessID = Convert.ToInt32(e.Argument);

                // Cleared before the loop so that only this run's result decides when the loop
                // ends.
                m_bParentAppGone = false;

                System.ComponentModel.BackgroundWorker w = sender as System.ComponentModel.BackgroundWorker;

                while (!w.CancellationPending && (m_bParentAppGone ?? false) == false)
                {
                    try
                    {
                        // every half second
                        System.Threading.Thread.Sleep(500);

                        try
                        {
                            // attempt to get the parent process - if it throws an ArgumentException then the process does not exist
                            System.Diagnostics.Process.GetProcessById(iParentAppProcessID);
                        }
                        catch (ArgumentException)
                        {
                            // flag that the parent app has gone, which ends the loop
                            m_bParentAppGone = true;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

            // Runs whenever the loop ends, whether the parent has gone or cancellation was
            // requested, and also when no ID was supplied. It ends the whole process with code 0,
            // whatever job is still running and whatever exit code was set.
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Applied before each LoadFile so that every job loads with muted audio and with loudness,
        /// language and marker processing turned off.
        /// </summary>
        private void InitPlayer()
        {
            tempPlayer.playBuffersTimeSeconds = 0.5;
            tempPlayer.enableBluefish = false;

            // mute all audio
            tempPlayer.VolumeMute();

            tempPlayer.disableLoudnessCalculation = true;

            tempPlayer.EnableLanguageDetect = false;

            tempPlayer.enableAudioTrackLoudnessMeasurement = false;

            tempPlayer.showLineRangeMarkers = false;
        }

        /// <summary>
        /// Loads the video with embedded subtitles and audio disabled, then converts each timecode
        /// into a frame number using the loaded file.
        /// </summary>
        public void GenerateFrameNumbersFromTimecodes(string sVideoFilename, string sListOfTimecodesFilename, string sOutputFilename)
        {
            CommonControls.Code.MainPlayer.Data.AssetPackage asset = new CommonControls.Code.MainPlayer.Data.AssetPackage
            {
                openFilePath = sVideoFilename,
                videos = new System.Collections.ObjectModel.ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset> { new CommonClass.Data.AssetPackage.VideoAsset { path = sVideoFilename } },
                enableEmbeddedSubtitle = false,
                enableEmbeddedAudio = false
            };

            InitPlayer();
            tempPlayer.LoadFile(asset);
            tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Enable);
            ParseTimeCodeToFrameFile(sListOfTimecodesFilename, sOutputFilename);
        }

        public CommonControls.Code.MainPlayer.Data.AssetMetadata GenerateMetadata(CommonControls.Code.MainPlayer.Data.AssetPackage asset)
        {
            InitPlayer();
            tempPlayer.LoadFile(asset);
            tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Enable);
            return tempPlayer.assetMetadata;
        }

        /// <summary>
        /// Reads lines such as "shot1, 01:00:10;12": the text before the comma is kept as a label
        /// and the timecode is split into four parts. Each line becomes "shot1,&lt;frame&gt;".
        /// Lines without exactly one comma, or without exactly four timecode parts, are skipped.
        /// Any exception stops processing silently, and the lines already written are flushed when
        /// the writer is disposed.
        /// </summary>
        private void ParseTimeCodeToFrameFile(string sListOfTimecodesFilename, string sFramesFilename)
        {
            // read the timecode input file line by line, converting timecodes to frame numbers
            try
            {
                using (System.IO.StreamReader r = new System.IO.StreamReader(sListOfTimecodesFilename))
                {
                    // The output file is created, overwriting any existing file, before the first
                    // input line is read.
                    using (System.IO.StreamWriter w = new System.IO.StreamWriter(sFramesFilename))
                    {
                        string sLine = null;

                        while ((sLine = r.ReadLine()) != null)
                        {
                            if (sLine != null)
                            {
                                string[] bits = sLine.Split(',');

                                if (bits != null && bits.Count() == 2)
                                {
                                    // Splitting on both ';' and ':' accepts drop-frame and
                                    // non-drop-frame separators alike.
                                    string[] tcBits = bits[1].Trim().Split(';', ':');

                                    // timecode must be contained in a string in format HH:MM:SS:FF
                                    if (tcBits.Count() == 4)
                                    {
                                        // Each field goes through Int16. A non-numeric field
                                        // throws, which stops the whole file at this line.
                                        long iFrameNumber = tempPlayer.SearchTC(Convert.ToInt16(tcBits[0]), Convert.ToInt16(tcBits[1]), Convert.ToInt16(tcBits[2]), Convert.ToInt16(tcBits[3]), CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.SearchTC_Mode.TCR_BLOCKING, false);

                                        w.WriteLine(bits[0].Trim() + "," + iFrameNumber.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Loads the file with embedded subtitles enabled, prints a "Decoding=" marker before and
        /// after the load, and then hands the file to the player's subtitle preprocessing. Further
        /// progress lines come from the progress event handler.
        /// </summary>
        public void GeneratePreProcessedSubtitles(string sFilename, string sOutDir, string sCacheDir)
        {
            CommonControls.Code.MainPlayer.Data.AssetPackage asset = new CommonControls.Code.MainPlayer.Data.AssetPackage
            {
                openFilePath = sFilename,
                videos = new System.Collections.ObjectModel.ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset> { new CommonClass.Data.AssetPackage.VideoAsset { path = sFilename } },
                enableEmbeddedSubtitle = true,
                enableEmbeddedAudio = false
            };

            InitPlayer();
            Console.WriteLine("Decoding=-100%");
            tempPlayer.LoadFile(asset);
            tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Enable);
            Console.WriteLine("Decoding=0%");
            tempPlayer.PreProcessSubtitles(sFilename, sOutDir, sCacheDir);
        }

        /// <summary>
        /// Prepares the player in the same way as PrepareForThumbnailGeneration. The differences
        /// are that it plays and pauses without checking the load result and swallows every
        /// exception.
        /// </summary>
        public void LoadPlayer(CommonControls.Code.MainPlayer.Data.AssetPackage asset, int iThumbnailWidth)
        {
            try
            {
                tempPlayer.enableDirect3d = true;
                InitPlayer();

                asset.audioChannels.Clear();
                asset.subtitles.Clear();
                asset.enableEmbeddedAudio = false;
                asset.enableEmbeddedSubtitle = false;

                tempPlayer.LoadFile(asset);
                tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Enable);
                tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Annotation);

                tempPlayer.Play();
                tempPlayer.Pause();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Enables Direct3D before InitPlayer, strips audio and subtitles from the asset, and loads
        /// it. Only on a zero ReturnCode does it disable the overlays and play then pause. The load
        /// result is returned for the caller to check.
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoadFileResult PrepareForThumbnailGeneration(CommonControls.Code.MainPlayer.Data.AssetPackage asset)
        {
            tempPlayer.enableDirect3d = true;
            InitPlayer();

            // These lines modify the caller's asset object. A null collection here throws out to
            // the caller, because this method has no catch.
            asset.audioChannels.Clear();
            asset.subtitles.Clear();
            asset.enableEmbeddedAudio = false;
            asset.enableEmbeddedSubtitle = false;

            var loadResult = tempPlayer.LoadFile(asset);

            if (loadResult.ReturnCode == 0)
            {
                tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Enable);
                tempPlayer.OverlaySetDisable(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.OverlayFlag.Annotation);

                tempPlayer.Play();
                tempPlayer.Pause();
            }

            return loadResult;
        }

        public void CleauUpAfterThumbnailGeneration()
        {
            tempPlayer.Stop();
        }

        /// <summary>
        /// Height comes from the display aspect ratio and is rounded: with a width of 160 and a
        /// ratio of 1.7778, 160/1.7778 + 0.5 gives 90. The capture is stretched to exactly that
        /// size, saved as a JPEG at quality 90, and described in the returned Thumbnail. An
        /// exception leaves the object partly filled, but it is still returned.
        /// </summary>
        public Thumbnail GenerateThumbnailIntoFile(CommonControls.Code.MainPlayer.Data.AssetPackage asset, int iThumbnailWidth, int iOffset, App.ThumbnailMode mode)
        {
            Thumbnail tN = new Thumbnail();

            // produce a thumbnail

            try
            {
                tN.Width = iThumbnailWidth;
                tN.Height = (int)((iThumbnailWidth / tempPlayer.DisplayAspectRatio) + 0.5);

                // this is because network streams take a few seconds to load enough frames before we can discover information about the stream (such as total frames etc)
                if (asset.isNetworkStream)
                {
                    // A network stream waits until it reports 20000 frames or 10 seconds pass,
                    // then seeks to the middle. iOffset is not changed in this branch, so the
                    // end-of-video check and FrameNumber below use the offset as it was passed in.
                    System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                    while (tempPlayer.totalFrames < NumberOfTotalFramesToWaitFor && sw.ElapsedMilliseconds < ThumbnailCaptureTimeout)
                    {
                        System.Threading.Thread.Sleep(50);
                    }

                    tempPlayer.nearestPosition = tempPlayer.totalFrames / 2;
                }
                else
                {
                    // convert percentage into frame offset
                    if (mode == App.ThumbnailMode.FROM_PERCENT)
                        iOffset = (int)(((double)tempPlayer.totalFrames * iOffset) / 100.0);

                    tempPlayer.nearestPosition = iOffset;
                }

                // flushes the tempplayer OCX window - ensuring it has re-rendered etc - ready for capuring to a bitmap
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { }), System.Windows.Threading.DispatcherPriority.Background);

                // A further fixed pause after the dispatcher flush gives the seek time to show up
                // in the grabbed frame.
                System.Threading.Thread.Sleep(1000);

                // iOffset could take us beyond the end of the video for certain files, so don't try and take an image
                if (iOffset < tempPlayer.totalFrames)
                {
                    // capture bitmap
                    string sJpgFilename = tempPlayer.GetScreenBitmap(CommonControls.Code.MainPlayer.Data.AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);

                    System.Drawing.Bitmap resImg = null;

                    // resize bitmap
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(sJpgFilename))
                    {
                        // The frame is drawn onto a bitmap of exactly the computed width and
                        // height, so the source is scaled to fit that size.
                        resImg = new System.Drawing.Bitmap(tN.Width, tN.Height);

                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resImg))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.DrawImage(img, 0, 0, tN.Width, tN.Height);
                        }
                    }

                    if (resImg != null)
                    {
                        // The image's using block has already closed, so the source file is no
                        // longer open and can be overwritten or deleted.
                        string sFileToSaveAs = System.IO.Path.ChangeExtension(sJpgFilename, ".jpg");

                        // save with according quality, using encoding parameters
                        System.Drawing.Imaging.ImageCodecInfo codecPlayer = null;
                        // Looks up the JPEG encoder so that a quality setting can be passed. If
                        // none is found, the default JPEG save is used instead.
                        foreach (System.Drawing.Imaging.ImageCodecInfo codecUnit in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders())
                        {
                            if (codecUnit.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
                            {
                                codecPlayer = codecUnit;
                                break;
                            }
                        }

                        if (codecPlayer != null)
                        {
                            using (System.Drawing.Imaging.EncoderParameters p = new System.Drawing.Imaging.EncoderParameters(1))
                            {
                                p.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);
                                resImg.Save(sFileToSaveAs, codecPlayer, p);
                            }
                        }
                        else
                            resImg.Save(sFileToSaveAs, System.Drawing.Imaging.ImageFormat.Jpeg);

                        resImg.Dispose();

                        try
                        {
                            // The original grab is deleted only when its path differs from the
                            // saved JPEG. A failure to delete is ignored.
                            if (!string.Equals(sJpgFilename, sFileToSaveAs, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(sJpgFilename))
                                System.IO.File.Delete(sJpgFilename);
                        }
                        catch
                        {
                        }

                        tN.Filename = sFileToSaveAs;
                    }
                }

                // File properties and the frame number are recorded even when no image was
                // captured; Filename is then left null.
                string sFileProperties = tempPlayer.filePropertyList;
                tN.FileProperties = sFileProperties;

                tN.FrameNumber = iOffset;
            }
            catch (Exception ex)
            {
            }

            return tN;
        }
    }

    /// <summary>
    /// Per-frame record serialised by Json.NET under these property names, giving the image path,
    /// the player's file properties, the frame used and the output size.
    /// </summary>
    public class Thumbnail
    {
        public String Filename { get; set; }
        public String FileProperties { get; set; }

        public Int32 FrameNumber { get; set; }

        public Int32 Width { get; set; }
        public Int32 Height { get; set; }

        public string tempDirectory { get; set; }
    }

    /// <summary>
    /// Root object of the thumbnail JSON file: the temp directory plus one entry per captured
    /// frame.
    /// </summary>
    class ThumbnailResults
    {
        public string thumbnailLocation { get; set; }
        public List<Thumbnail> thumbnailDetails { get; set; }
    }
}
