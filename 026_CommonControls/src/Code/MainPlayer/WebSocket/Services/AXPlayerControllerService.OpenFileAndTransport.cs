/*
 * Exposes the player's file opening, audio routing, open-file settings and transport controls as
 * async service calls. Most public methods wrap their work in TaskRun or TaskRunInMainUIThread and
 * then call into the shared axPlayerController, openFileManager or annotation project manager.
 * Opening follows one path: a file, folder or JSON description is turned into an AssetPackage, and
 * the private OpenAssetPackage overload validates it. That overload then closes or creates an
 * annotation project, or loads the package directly, on the WPF dispatcher thread. Audio routing
 * changes edit the controller's audioChannels list and then raise audioChannelsStateChanged so
 * that bound views refresh.
 */
using CommonControls.Code;
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.IMF.Datas.Descriptors.Audio;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.ImageSequence;
using CommonControls.Code.MainPlayer.OpenFileManager;
using CommonControls.Code.MainPlayer.OpenFileManager.Handlers;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoadFileResult;
using static CommonControls.Code.MainPlayer.OpenFileManager.OpenFileManager;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        /// <summary>
        /// Looks up the project by ID and returns two JSON forms of its assets. OriginalAssets is
        /// passed on unchanged, and the current assets object is serialized anew. An exception
        /// while reading or serializing these values leaves success unset and puts the exception
        /// message in errorMsg.
        /// </summary>
        public async Task<IAProjectAssetPackages> GetIAProjectAssetPackages(int iProjectID)
        {
            // The cast null only tells TaskRun which result type the lambda produces.
            return await TaskRun((IAProjectAssetPackages)null, () =>
            {
                var projectDetails = axPlayerController.annotations.GetProjectByID(iProjectID, false, false);
                var rs = new IAProjectAssetPackages();
                try
                {
                    rs.originalAssetPackageInJson = projectDetails.OriginalAssets;
                    // Serializing the live assets object means later edits to the project show up
                    // here, while originalAssetPackageInJson stays as it was stored.
                    rs.currentAssetPackageInJson = JsonConvert.SerializeObject(projectDetails.assets);
                    rs.success = true;
                }
                catch (Exception ex)
                {
                    rs.errorMsg = ex.Message;
                }
                return rs;
            }, false);

        }

        /// <summary>
        /// Builds an AssetPackage from JSON and, when a non-empty image sequence list is given,
        /// switches the package into image sequence mode before handing it to the private overload
        /// below. Any exception that reaches this method's catch, including one raised after
        /// parsing, is reported with the single parse message.
        /// </summary>
        public async Task<WampOpenFileResult> OpenAssetPackage(string assetPackageInJson, string imageSequenceAssetsInJson = null, bool disableAutoPlay = false, OpenFileProjectParams projectParams = null)
        {
            return await TaskRun((WampOpenFileResult)null, () =>
            {
                var rs = new WampOpenFileResult();
                try
                {

                    AssetPackage assetPackage = CommonControls.Code.MainPlayer.Data.AssetPackage.Deserialize(assetPackageInJson);                  
                    if (!StringExtensions.IsNullOrEmpty(imageSequenceAssetsInJson))
                    {
                        var imageSequenceAssets = JsonConvert.DeserializeObject<ObservableCollection<ImageSequenceAssetWithAnalyze>>(imageSequenceAssetsInJson);
                        // Parser turns the analyzed asset entries into the form that
                        // assetPackage.imageSequences holds. Setting isImageSequence makes the
                        // validation below check these entries instead of the videos.
                        var _imageSequenceAssets = Parser.GetImageSequenceAssets(imageSequenceAssets);
                        assetPackage.isImageSequence = true;
                        assetPackage.imageSequences = _imageSequenceAssets;
                    }
                    return OpenAssetPackage(assetPackage, disableAutoPlay, projectParams);
                }
                catch (Exception)
                {
                    rs.ErrMsgs.Add("Fail to parse asset Package from this json string");
                }
                return rs;
            }, false);

        }


        /// <summary>
        /// Validates the package, then loads it on the dispatcher thread, either by creating and
        /// opening a new annotation project or by loading it straight into the player. Validation
        /// stops at the first problem and returns with one message. Success is set only after a
        /// load or project creation that was not rejected.
        /// </summary>
        WampOpenFileResult OpenAssetPackage(AssetPackage assetPackage, bool disableAutoPlay = false, OpenFileProjectParams projectParams = null)
        {
            WampOpenFileResult rs = new WampOpenFileResult();
            // GetFinalAssetPackage may replace the package or return null, so the null check has
            // to follow it rather than come before it.
            assetPackage = OpenFileManager.OpenFileManager.GetFinalAssetPackage(assetPackage);
            if (assetPackage == null)
            {
                rs.ErrMsgs.Add("Please provide asset package");
                return rs;
            }
            try
            {
                //Validation
                if (assetPackage.isNetworkStream)
                {
                    // A network stream needs only a non-empty URL. No local file checks are made
                    // for it.
                    if (StringExtensions.IsNullOrEmpty(assetPackage.networkStream?.Url))
                    {
                        rs.ErrMsgs.Add("Network stream URL is empty");
                        return rs;
                    }
                }
                else
                {
                    if (assetPackage.isImageSequence)
                    {
                        //Image Sequence has not assets (all disable)
                        if (EnumerableExtensions.IsNullOrEmpty(assetPackage.imageSequences))
                        {
                            rs.ErrMsgs.Add("Image sequences has not assets");
                            return rs;
                        }
                        foreach (var item in assetPackage.imageSequences)
                        {
                            // The start frame of each sequence is built from its folder and first
                            // file name. For a folder "D:\seq" and a start file "f_0001.dpx", the
                            // path checked is "D:\seq\f_0001.dpx" and the error names "f_0001".
                            string startFilePath = Path.Combine(item.dirPath, item.startFilename);
                            if (!File.Exists(startFilePath))
                            {
                                rs.ErrMsgs.Add("Image sequence file \"" + Path.GetFileNameWithoutExtension(startFilePath) + "\" does not exist");
                                return rs;
                            }
                        }
                    }
                    else
                    {
                        if (EnumerableExtensions.IsNullOrEmpty(assetPackage.videos))
                        {
                            rs.ErrMsgs.Add("No video file found in asset package");
                            return rs;
                        }
                        foreach (var item in assetPackage.videos)
                        {
                            // Disabled videos are skipped, so a missing file among them does not
                            // stop the open.
                            if (item.enabled)
                            {
                                string videoPath = item.path;
                                if (!File.Exists(videoPath))
                                {
                                    rs.ErrMsgs.Add("Video file \"" + Path.GetFileNameWithoutExtension(videoPath) + "\" does not exist");
                                    return rs;
                                }
                            }
                        }
                    }
                }
                // The player and project calls below run on the UI thread. The lambda's return
                // value is not used by this method. The rs object is shared, so the messages and
                // Success flag set inside still reach the caller through the final return.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var annotationProjectManager = wampHostManager.annotationProjectManager;

                    // With no project parameters, any open annotation project is closed first.
                    // With parameters, it is closed only when closeProjectFirst asks for it.
                    if (projectParams == null || (projectParams != null && projectParams.closeProjectFirst))
                    {
                        axPlayerController.annotations.CloseIAProject();
                    }
                    // Project creation is refused while a project is still open. This happens when
                    // closeProjectFirst was false and a project was already loaded.
                    if (projectParams?.createProject == true)
                    {
                        //Create project
                        if (annotationProjectManager.ProjectOpened)
                        {
                            rs.ErrMsgs.Add("Failed to create project when project is opened.");
                            return rs;
                        }
                        // This callback is given to project creation. The QC report and segment
                        // files are attached only once the new project has loaded.
                        Action projectLoaded = () =>
                        {
                            #region Not affect to LoadResult
                            // The extra files are read on a BackgroundWorker, so they do not hold
                            // up the dispatcher call. Their outcome never changes rs.
                            var bg = new BackgroundWorker();
                            bg.DoWork += (object sender, DoWorkEventArgs e) =>
                            {
                                if (!EnumerableExtensions.IsNullOrEmpty(projectParams.qcReportFiles))
                                {
                                    //已在檔案中的
                                    foreach (var item in projectParams.qcReportFiles)
                                    {
                                        openFileManager.OpenQCReportFile(item);
                                    }
                                }

                                if (!EnumerableExtensions.IsNullOrEmpty(projectParams.segmentDataFiles))
                                {
                                    //額外的
                                    foreach (var item in projectParams.segmentDataFiles)
                                    {
                                        // Each segment XML file is inserted on its own. An
                                        // exception from one file is swallowed so that the
                                        // remaining files are still tried.
                                        try
                                        {
                                            axPlayerController.annotations.InsertAnnotationsByXMLFile(item);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                }
                            };
                            bg.RunWorkerAsync();
                            #endregion
                        };
                        // The asset package, autoplay flag and creation options go to the project
                        // manager, which also opens the project and later runs projectLoaded.
                        var result = annotationProjectManager.projectManager.CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA(assetPackage, disableAutoPlay, projectParams.createProjectParams, projectLoaded);
                        if (result.Success != true)
                        {
                            rs.ErrMsgs.Add("Failed to create project : " + result.ErrMsg);
                            return rs;
                        }
                        rs.CreatedProject = result.CreatedResult;
                    }
                    else
                    {
                        // Plain loading is refused while a project is open, so files are never
                        // loaded on top of an open annotation project.
                        if (annotationProjectManager.ProjectOpened)
                        {
                            rs.ErrMsgs.Add("Failed to open files when project is opened.");
                            return rs;
                        }
                        var loadResult = axPlayerController.Load(assetPackage, "", true, null, disableAutoPlay);

                        // A load that the user cancelled is not treated as a failure. It falls
                        // through to Success without OpenedAssetPackage data.
                        if (loadResult?.Success != true && !axPlayerController.cancelLoad)
                        {
                            rs.ErrMsgs.Add("Failed to load the " + (assetPackage.isNetworkStream ? "network stream" : "asset package"));
                            // A stream profile read error gets a hint about server configuration.
                            // Any other failure of a network stream gets a hint to check the URL.
                            if (loadResult.ErrCode == ErrorCode.StreamsPlayback_ReadStreamConfigError)
                            {
                                rs.ErrMsgs.Add("Please contact administrator to check read stream profile is set properly.");
                            }
                            else if (assetPackage.isNetworkStream)
                            {
                                rs.ErrMsgs.Add("Please check network stream URL is valid and accessible.");
                            }

                            return rs;
                        }
                    }
                    if (!axPlayerController.cancelLoad)
                    {
                        // The opened-package summary is built from the controller's metadata and
                        // frame rate after the load, so it reflects what the player actually
                        // opened.
                        rs.OpenedAssetPackage = WampOpenFileResult.OpenedAssetPackageData.Create(assetPackage, axPlayerController.assetMetadata, axPlayerController.FrameRate);
                    }
                    rs.Success = true;
                    return rs;
                });
            }
            catch (Exception ex)
            {
                // This catch covers exceptions thrown during validation and those passed back out
                // of Dispatcher.Invoke.
                rs.ErrMsgs.Add("Failed to load the " + (assetPackage.isNetworkStream ? "network stream" : "asset package"));
                rs.ErrMsgs.Add(ex.Message);
            }
            return rs;
        }


        /// <summary>
        /// Opens a path through openFileManager. For IMF results it also gathers the audio channel
        /// labels that the CPLs declare for each audio asset.
        /// </summary>
        OpenFileManager.OpenFileManager.OpenFileResult OpenFileManagerOpenFile(string filePath, BaseHandler.ExtendedParams extParams = null, bool openDirectly = false)
        {
            var rs = openFileManager.OpenFile(filePath, extParams, openDirectly);
            // Only IMF handler results carry CPL data in ExtData, so other handler types are
            // returned unchanged.
            if (rs.HandlerResult?.HandlerType == BaseHandler.HandlerType.IMF)
            {
                var data = rs.HandlerResult.ExtData as CommonControls.Code.IMF.Datas.Data;
                if (data != null)
                {
                    var assetMetadataFromCPLlist = new List<IMFExtData.AssetMetadataFromCPL>();
                    // The loops walk every CPL, every segment and every audio entry in it, and add
                    // one entry per audio whose source encoding has channel label sub-descriptors.
                    // For example, one CPL with two segments, each holding one labeled audio,
                    // yields two entries.
                    foreach (var cpl in data.cplList)
                    {
                        foreach (var segment in cpl.SegmentList)
                        {
                            foreach (var audio in segment.audios)
                            {
                                var audioChannelLabels = cpl.GetAudioChannelLabelSubDescriptors(audio.SourceEncoding);
                                if (!EnumerableExtensions.IsNullOrEmpty(audioChannelLabels))
                                {
                                    assetMetadataFromCPLlist.Add(new()
                                    {
                                        assetUUID = audio.uuid,
                                        audioChannelLabels = audioChannelLabels.Select(a => a.MCATagSymbol_WithoutGroupName)
                                    });
                                }
                            }
                        }
                    }
                    // ExtData2 is set only when at least one labeled audio was found. Otherwise it
                    // is left as the handler returned it.
                    if (!EnumerableExtensions.IsNullOrEmpty(assetMetadataFromCPLlist))
                    {
                        var ext = new IMFExtData();
                        ext.assetMetadataFromCPLlist = assetMetadataFromCPLlist;
                        rs.HandlerResult.ExtData2 = ext;
                    }
                }
            }

            return rs;
        }
        /// <summary>
        /// Runs the same open step as OpenFile but never loads the result into the player, so
        /// callers can inspect the asset package first.
        /// </summary>
        public async Task<OpenFileResult> OpenFileToGetAssetPackage(string filePath, BaseHandler.ExtendedParams extParams = null)
        {
            return await TaskRun((OpenFileResult)null, () =>
            {
                return OpenFileManagerOpenFile(filePath, extParams);
            }, false);
        }

        /// <summary>
        /// Opens a file path and, when a handler produced an asset package, loads that package.
        /// When it loads, the result of OpenAssetPackage is returned in place of rs, so
        /// OpenFileResult is attached only when no load was attempted.
        /// </summary>
        public async Task<WampOpenFileResult> OpenFile(string filePath, BaseHandler.ExtendedParams extParams = null, bool openDirectly = false, bool disableAutoPlay = false, OpenFileProjectParams projectParams = null)
        {
            return await TaskRun((WampOpenFileResult)null, () =>
            {
                var rs = new WampOpenFileResult();
                var OpenFileResult = OpenFileManagerOpenFile(filePath, extParams, openDirectly);
                rs.OpenFileResult = OpenFileResult;
                // A file that was not handled, or that was handled without an asset package,
                // returns without touching the player.
                if (OpenFileResult.Handled && OpenFileResult.HandlerResult.AssetPackage != null)
                {
                    return OpenAssetPackage(OpenFileResult.HandlerResult.AssetPackage, disableAutoPlay, projectParams);
                }
                return rs;
            }, false);
        }

        /// <summary>
        /// Success reflects only whether a handler accepted the QC report. The handler result is
        /// returned either way.
        /// </summary>
        public async Task<WampOpenFileResult> OpenQCReportFile(string filePath)
        {
            return await TaskRun((WampOpenFileResult)null, () =>
            {
                var rs = new WampOpenFileResult();
                var openFileResult = openFileManager.OpenQCReportFile(filePath);

                if (openFileResult.Handled)
                {
                    rs.Success = true;
                }
                rs.OpenFileResult = openFileResult;
                return rs;
            }, false);
        }


        public async Task<WampOpenImageSequenceFolderResult> OpenImageSequenceFolder(string folderPath, bool openDirectly = false, bool disableAutoPlay = false, OpenFileProjectParams projectParams = null)
        {
            return await TaskRun((WampOpenImageSequenceFolderResult)null, () =>
            {
                // The folder result is turned into the WAMP result type by serializing it to JSON
                // and reading it back, which copies the properties whose JSON names match.
                var rs = JsonConvert.DeserializeObject<WampOpenImageSequenceFolderResult>(JsonConvert.SerializeObject(openFileManager.OpenImageSequenceFolder(folderPath)));
                // Without openDirectly, the caller gets only the scanned asset package and
                // sequence list. With it, the package is opened here in image sequence mode.
                if (openDirectly && rs.Success)
                {
                    var assetPackage = rs.AssetPackage;
                    var _imageSequenceAssets = Parser.GetImageSequenceAssets(rs.ImageSequenceAssets);
                    assetPackage.isImageSequence = true;
                    assetPackage.imageSequences = _imageSequenceAssets;
                    var result = OpenAssetPackage(assetPackage, disableAutoPlay, projectParams);
                    // A failed direct open turns the whole result into a failure, even though the
                    // folder itself was read. The open error is attached for the caller.
                    if (!result.Success)
                    {
                        rs.Success = false;
                        rs.ErrorCode = WampOpenImageSequenceFolderResult.eErrorCode.FailToOpenDirectly;
                        rs.OpenDirectlyError = result;
                    }
                    else
                    {
                        rs.CreatedProject = result.CreatedProject;
                    }
                }
                return rs;
            }, false);

        }
        /// <summary>
        /// Cancelling is delegated to the controller with a null argument.
        /// </summary>
        public async Task CancelOpeningFile(LoadingDialogState loadingState)
        {
            await TaskRun(() =>
            {
                axPlayerController.CancelOpeningFile(null);
            }, false);
            return;
        }
        /// <summary>
        /// Maps one output channel to one data channel. Passing -1 clears the mapping. A channel
        /// number that matches no entry changes nothing and raises no notification.
        /// </summary>
        public async Task SetAudioRoutingDataChannel(int outputChannelNo, int dataChannelNo)
        {
            await TaskRunInMainUIThread(() =>
            {
                var audioChannel = axPlayerController.audioChannels.FirstOrDefault(ac => ac.ChannelNo == outputChannelNo);
                if (audioChannel != null)
                {

                    if (dataChannelNo != -1)
                    {
                        // A new single-item list replaces any earlier data channels, so repeated
                        // calls never stack several inputs on one output.
                        audioChannel.DataChannelNo = new List<int>() { dataChannelNo };
                    }
                    else
                    {
                        audioChannel.DataChannelNo = new List<int>();
                    }
                    // audioChannelsStateChanged is raised by name so that listeners re-read the
                    // channel states after the direct property edits.
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioChannelsStateChanged));
                }
            });
        }

        public async Task ToggleAudioRoutingChannelIsMute(int outputChannelNo, bool isMute)
        {
            await TaskRunInMainUIThread(() =>
            {
                var audioChannel = axPlayerController.audioChannels.FirstOrDefault(ac => ac.ChannelNo == outputChannelNo);
                if (audioChannel != null)
                {
                    audioChannel.IsMute = isMute;
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioChannelsStateChanged));
                }
            });
        }

        /// <summary>
        /// Sets or clears solo on one output channel. Unless isForMultipleSolo is set, turning solo
        /// on clears it on every other channel. For channels 1 to 4 with channel 2 soloed alone,
        /// channels 1, 3 and 4 end unsoloed. With isForMultipleSolo, their states are kept.
        /// </summary>
        public async Task ToggleAudioRoutingChannelIsSolo(int outputChannelNo, bool isSolo, bool isForMultipleSolo)
        {
            await TaskRunInMainUIThread(() =>
            {
                var audioChannels = axPlayerController.audioChannels;
                var audioChannel = audioChannels?.FirstOrDefault(ac => ac.ChannelNo == outputChannelNo);
                if (audioChannel != null)
                {
                    // Turning solo off touches only this channel, so other soloed channels stay
                    // soloed.
                    if (!isSolo)
                    {
                        audioChannel.IsSolo = false;
                    }
                    else
                    {
                        if (!isForMultipleSolo && audioChannels != null)
                        {
                            audioChannels.ForEach(a =>
                            {
                                if (a != audioChannel)
                                {
                                    a.IsSolo = false;
                                }
                            });
                        }
                        audioChannel.IsSolo = true;
                    }


                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioChannelsStateChanged));
                }
            });
        }

        /// <summary>
        /// Applies only the settings that are non-null. Embedded audio goes to the state settings
        /// and the subtitle options go to the app settings. Each settings object is saved only when
        /// one of its own fields changed, so a call with all fields null saves nothing.
        /// </summary>
        public async Task SetOpenFileSettings(OpenFileSettings settings)
        {
            await TaskRun(() =>
            {
                if (settings == null)
                {
                    return;
                }
                // Both managers are shared singletons, so the changed values are seen by the rest
                // of the application as well as persisted.
                var settingsManager = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance;
                var settingsManager2 = SettingsManagerBase<StateSettingsManager, StateSettings>.Instance;
                var s = settingsManager.data;
                var s2 = settingsManager2.data; ;
                bool isSubtitleSettingChanged = false;
                bool isBrowseAssetsSettingChanged = false;

                if (settings.enableEmbeddedAudio != null)
                {
                    s2.browseAssets.enableEmbeddedAudio = settings.enableEmbeddedAudio.Value;
                    isBrowseAssetsSettingChanged = true;
                }
                if (settings.enableSubtitlePreProcessing != null)
                {
                    s.subtitle.enableSubtitlePreProcessing = settings.enableSubtitlePreProcessing.Value;
                    isSubtitleSettingChanged = true;
                }
                if (settings.enableSubtitlePreProcessingForVideoSourceFile != null)
                {
                    s.subtitle.enableSubtitlePreProcessingForVideoSourceFile = settings.enableSubtitlePreProcessingForVideoSourceFile.Value;
                    isSubtitleSettingChanged = true;
                }
                if (settings.enableSubtitlesDeepScan != null)
                {
                    s.subtitle.deepScan = settings.enableSubtitlesDeepScan.Value;
                    isSubtitleSettingChanged = true;
                }
                if (settings.enableAutoLoadExternalSubtitleFiles != null)
                {
                    s.subtitle.enableAutoLoadExternalSubtitleFiles = settings.enableAutoLoadExternalSubtitleFiles.Value;
                    isSubtitleSettingChanged = true;
                }


                if (isSubtitleSettingChanged)
                {
                    s.Save();
                }
                if (isBrowseAssetsSettingChanged)
                {
                    s2.Save();
                }
            }, false);

            return;
        }

        /// <summary>
        /// Resets routing in the shared AudioRoutingManager and then notifies listeners, the same
        /// as the single-channel edits above.
        /// </summary>
        void ResetAudioRouting_Internal()
        {
            AudioRoutingManager.AudioRoutingManager.Instance.ResetRouting();
            axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioChannelsStateChanged));
        }
        public async Task ResetAudioRouting()
        {
            await TaskRun(() =>
            {

                ResetAudioRouting_Internal();
            }, false);
        }


        /// <summary>
        /// Reads up to the first 100 MB of the file in 64 KiB chunks and discards the bytes. The
        /// effect is only the read access itself.
        /// </summary>
        public async Task CacheRCloneFile(string filePath)
        {
            await TaskRun(() =>
            {
                byte[] buffer = new byte[65536];
                long bytesRead = 0;
                long maxSizeToRead = 100 * 1024 * 1024; // 100 MB

                using (FileStream fileStream = new(filePath, FileMode.Open, FileAccess.Read))
                {
                    int bytesReadNow;
                    // The loop ends at the 100 MB cap or when Read returns 0 at end of file. For a
                    // 250 MB file that is 1600 full reads of 65536 bytes. Math.Min shrinks the
                    // last request so the total can never pass the cap.
                    while (bytesRead < maxSizeToRead &&
                           (bytesReadNow = fileStream.Read(buffer, 0, (int)Math.Min(buffer.Length, maxSizeToRead - bytesRead))) > 0)
                    {
                        bytesRead += bytesReadNow;
                    }
                }

            }, false);
        }

        /// <summary>
        /// Closing a file means closing the annotation project on the UI thread, the same call
        /// OpenAssetPackage makes before a new open.
        /// </summary>
        public async Task CloseFile()
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.annotations.CloseIAProject();
            });
            return;
        }
        #region AXPlayerController
        /// <summary>
        /// Transport calls run on the UI thread. The uint given first also fixes the uint result
        /// type of the wrapped lambda.
        /// </summary>
        public async Task<uint> Play(int inSpeed = 1, int inSlowMode = 1)
        {
            return await TaskRunInMainUIThread(1U, () =>
            {
                // The third argument true is passed on to the controller's Play together with the
                // requested speed and slow mode.
                return axPlayerController.Play(inSpeed, inSlowMode, true);
            });
        }

        public async Task<uint> Pause()
        {
            return await TaskRunInMainUIThread(1U, () =>
            {
                return axPlayerController.Pause();
            });
        }

        public async Task<uint> Stop()
        {
            return await TaskRunInMainUIThread(1U, () =>
            {
                return axPlayerController.Stop();
            });
        }
        public async Task Rewind(int? inSpeed = null)
        {
            await TaskRunInMainUIThread(() =>
            {
                // The controller is called with null, so the inSpeed argument does not reach it.
                axPlayerController.Rewind(null);
            });
        }
        public async Task Forward(int? inSpeed = null)
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.Forward(null);
            });
        }
        public async Task RewindOrStepRewind(int? inSpeed = null)
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.RewindOrStepRewind(null);
            });
        }
        public async Task ForwardOrStepForward(int? inSpeed = null)
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.ForwardOrStepForward(null);
            });
        }

        /// <summary>
        /// Busy-waits on the dispatcher thread until the given number of seconds has passed on
        /// DateTime.Now, which blocks all UI work for that time. The default of 30 keeps the UI
        /// thread spinning for thirty seconds. Any exception is swallowed.
        /// </summary>
        void SimulateHanging(double seconds = 30)
        {
            try
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DateTime dateTimeBefore = DateTime.Now;
                    DateTime dateTimeAfter;
                    TimeSpan difference;
                    do
                    {
                        dateTimeAfter = DateTime.Now;
                        difference = dateTimeAfter.Subtract(dateTimeBefore);
                    } while (difference.TotalSeconds < seconds);
                });
            }
            catch (Exception)
            {
            }
        }

        public async Task PauseAndGoToPosition(long pos)
        {
            await TaskRunInMainUIThread(() =>
            {
                // The seek is skipped when the player already sits at the requested position, so
                // the same position is not requested twice.
                if (axPlayerController.currentPosition != pos)
                {
                    axPlayerController.PauseAndGoToPosition(pos);
                }
            });
        }
        public async Task PauseAndGoToTC(string pos)
        {
            await TaskRunInMainUIThread(() =>
            {
                // The timecode string is handed to the subtitles component, which performs the
                // seek.
                axPlayerController.subtitles.GoToSubtitleTC(pos);
            });
        }
        public async Task PauseAndGoToTime(string time)
        {
            await TaskRunInMainUIThread(() =>
            {
                // The false argument is passed along to GoToSubtitleTime unchanged.
                axPlayerController.subtitles.GoToSubtitleTime(time, false);
            });
        }
        public async Task SearchByTimeOrTimecodeString(int iSearchTCMode, string sTime)
        {
            await TaskRunInMainUIThread(() =>
            {
                // The integer mode is cast straight to SearchTC_Mode. A value with no named member
                // is still passed through.
                axPlayerController.SearchByTimeOrTimecodeString((SearchTC_Mode)iSearchTCMode, sTime);
            });
        }
        public async Task SetPositionHighlightType(AXPlayerController.PositionInfo.HighlightType highlightType)
        {
            await TaskRunInMainUIThread(() =>
            {
                // Only the highlight type of the shared position info is changed. The position
                // itself stays the same.
                axPlayerController.positionInfo.highlightType = highlightType;
            });
        }

        public async Task SetInterlaceJogMode(AXPlayerWrapper.InterlaceJogMode interlaceJogMode)
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.interlaceJogMode = interlaceJogMode;

            });
        }

        public async Task SetPlaylistMode(AXPlayerWrapper.PlaylistMode playlistMode)
        {
            await TaskRunInMainUIThread(() =>
            {

                // The playlist mode is set directly on the controller from the UI thread.
                axPlayerController.playlistMode = playlistMode;
            });
        }

        public async Task ToggleSlowMode()
        {
            await TaskRunInMainUIThread(() =>
            {
                // The controller keeps the slow mode state, and this call toggles it.
                axPlayerController.ToggleSlowMode();

            });
        }


        public async Task JumpToStart()
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.JumpToStart();
            });
        }

        public async Task JumpToEnd()
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.JumpToEnd();
            });
        }

        public async Task StepRewindAuto()
        {
            await TaskRunInMainUIThread(() =>
            {

                // The step methods below carry no arguments. The controller decides the auto or
                // custom step sizes.
                axPlayerController.StepRewindAuto();
            });
        }

        public async Task StepRewind_Custom1()
        {
            await TaskRunInMainUIThread(() =>
            {

                axPlayerController.StepRewind_Custom1();
            });
        }
        public async Task StepRewind_Custom2()
        {
            await TaskRunInMainUIThread(() =>
            {

                axPlayerController.StepRewind_Custom2();
            });
        }
        public async Task StepRewind_Custom3()
        {
            await TaskRunInMainUIThread(() =>
            {

                axPlayerController.StepRewind_Custom3();
            });
        }

        public async Task StepForwardAuto()
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.StepForwardAuto();
            });
        }

        public async Task StepForward_Custom1()
        {
            await TaskRunInMainUIThread(() =>
            {

                axPlayerController.StepForward_Custom1();
            });
        }
        public async Task StepForward_Custom2()
        {
            await TaskRunInMainUIThread(() =>
            {

                axPlayerController.StepForward_Custom2();
            });
        }
        public async Task StepForward_Custom3()
        {
            await TaskRunInMainUIThread(() =>
            {

                axPlayerController.StepForward_Custom3();
            });
        }

        public async Task SetMarkIn(long? position = null)
        {
            await TaskRunInMainUIThread(() =>
            {
                // A null position is passed through to SetMarkIn unchanged.
                axPlayerController.SetMarkIn(position);
            });
        }

        #endregion
    }
}
