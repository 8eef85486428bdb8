/*
 * Turns a path into an opened asset or report by offering it to an ordered chain of handlers, and
 * tidies the AssetPackage they produce. The constructor builds the chain and the search-location
 * source shared by the IMF and DCP handlers. OpenFile walks the chain, filtering handlers by
 * caller flags, and the first handler that does not answer SKIP wins, after its package passes
 * through GetTidiedAssetPackage. GetFinalAssetPackage adds the embedded-track and subtitle flag
 * rules. GetRefreshAssetPackage re-reads an opened IMF package and reapplies those limits, and
 * PackageReaderQuit stops the readers the IMF and DCP handlers kept from earlier opens.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.OpenFileManager.Handlers;
using static IrisDB.cPostGresDatabase;
using static IXVELIO.Util.Logger;
using Logger = IXVELIO.Util.Logger;
using cPostGresDatabase = IrisDB.cPostGresDatabase;
using CommonControls.resources;
using System.IO;
using CommonControls.Code.MainPlayer.WebSocket;
using CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.ImageSequence;
using Xceed.Wpf.Toolkit;
using QCReportHandlers = CommonControls.Code.MainPlayer.OpenFileManager.Handlers.QCReportHandlers;

namespace CommonControls.Code.MainPlayer.OpenFileManager
{
    public class OpenFileManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// The player controller is passed to the metadata and report handlers. When the manager is
        /// built with forIrisAnywhere, it is also used to reach the WAMP host's package-reader
        /// settings.
        /// </summary>
        private AXPlayerController axPlayerController;
        /// <summary>
        /// Handlers are kept in priority order. OpenFile stops at the first one that does not
        /// return SKIP, so a new handler must go before any broader handler that would otherwise
        /// claim its files; GeneralHandler, the generic-format handler, sits last.
        /// </summary>
        private List<BaseHandler> handlers;
        /// <summary>
        /// The DCP and IMF handlers are also kept in their own fields, so GetRefreshAssetPackage
        /// and PackageReaderQuit can reach their readers and state directly.
        /// </summary>
        private DCPHandler dcpHandler;
        private IMFHandler imfHandler;

        public OpenFileManager(AXPlayerController inAXPlayerController, bool forIrisAnywhere = false)
        {
            axPlayerController = inAXPlayerController;

            // The default source is a delegate, so the app settings are read again on every call
            // and later edits to the location list are seen without rebuilding the handlers.
            Func<ObservableCollection<string>> getSearchLocations = () => SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.packagesReader.locations;
            // With forIrisAnywhere, the locations come from the WAMP host's package-reader
            // settings, each prefixed with the cloud assets base path. Null settings or a null
            // location list yield null rather than an empty collection.
            if (forIrisAnywhere)
            {
                getSearchLocations = () =>
                {
                    var h = axPlayerController.wampHostManager;
                    var s = h.packageReaderManager.settings;
                    if (s == null) return null;
                    var l = s.AssetSearchLocations;
                    if (l == null) return null;
                    var results = new ObservableCollection<string>();

                    var basePath = h.irisCloudConfig.AssetsDirectoryBasePath;
                    if (basePath != null)
                    {
                        // Normalises the base so it ends in exactly one '/'; for example "
                        // /data/assets\ " becomes "/data/assets/".
                        basePath = basePath.Trim().TrimEnd('/', '\\') + '/';
                    }
                    // Distinct drops only exact duplicates, so entries that differ just in slashes
                    // both pass. For example, "show1" and "/show1/" each combine with
                    // "/data/assets/" to "/data/assets/show1".
                    l.Distinct().ForEach(i =>
                      {
                          if (i.IsNullOrEmpty(true)) return;
                          // Leading and trailing slashes are trimmed from each entry so
                          // Path.Combine does not treat it as rooted and drop the base path.
                          // Without a base path the entry is used as it is.
                          var full = basePath == null ? i : Path.Combine(basePath, i.Trim('/', '\\'));
                          results.Add(full);
                      });
                    return results;
                };
            }
            // Both package handlers get the same delegate, so the IMF and DCP parsers search the
            // same locations.
            imfHandler = new IMFHandler(getSearchLocations);
            dcpHandler = new DCPHandler(getSearchLocations);

            // The network-stream handler comes first, so paths that are not real files are claimed
            // before any file parser runs; asset handlers precede the metadata and report
            // handlers.
            handlers = new List<BaseHandler> {
                new NetworkStreamHandler(),
                new M3U8Handler(),
                new AS02Handler(),
                new AppleReferenceHandler(),

                //這兩個要一起物件操作
                dcpHandler,
                imfHandler,
                
                new DolbyVisionMetaXmlHandler(axPlayerController),
                new EncompassMetaXmlHandler(axPlayerController),

                new ISRReportHandler(axPlayerController),

                new QCReportHandlers.QuameroReportHandler(axPlayerController),
                new QCReportHandlers.ObreroReportHandler(axPlayerController),
                new QCReportHandlers.BatonReportHandler(axPlayerController),
                new QCReportHandlers.AuroraReportHandler(axPlayerController),
                new QCReportHandlers.QScanReportHandler(axPlayerController),
                new QCReportHandlers.TelestreamCloudReportHandler(axPlayerController),
                new QCReportHandlers.IrisJsonReportHandler(axPlayerController),
                new QCReportHandlers.IrisXmlReportHandler(axPlayerController),
                new GeneralHandler(),       // 通用的檔案格式 Handler
             };
        }
        /// <summary>
        /// Cleans the package in place and returns the same instance, or null when the package must
        /// be rejected; a null input returns null. For example, a package marked as an image
        /// sequence whose parser found no sequences comes back as null, while a non-sequence
        /// package only loses its imageSequences value.
        /// </summary>
        public static AssetPackage GetTidiedAssetPackage(AssetPackage assetPackage)
        {
            if (assetPackage == null) return null;
            //檔掉聲道沒有任何音訊檔案的
            assetPackage.audioChannels
                            .Where(a => a.audios.Count <= 0)
                            .ToList()
                            .ForEach(a =>
                            {
                                // Removal runs over the ToList snapshot, so the channel collection
                                // is not changed while the Where query is still enumerating it.
                                assetPackage.audioChannels.Remove(a);
                            });
            //當沒有 Image Sequence 可用時歸零為 null 處理
            if (!assetPackage.isImageSequence)
            {
                assetPackage.imageSequences = null;
            }
            else
            {
                //反之若最後 Parser 沒有抓到任何檔案的話，表示輸入路徑可能是錯誤的，這樣會直接歸掉 AssetPackage
                //避免後續出錯，誤認 AssetPackage 是此類型檔案但其實是錯的
                if(assetPackage.imageSequences.IsNullOrEmpty()) return null;
            }
            return assetPackage;
        }
        /// <summary>
        /// Tidies the package first, then applies flag rules. For packages opened from a package,
        /// or for image sequences, embedded audio is switched off, embedded subtitles stay on only
        /// when canHaveEmbeddedSubtitle is true, and forceTurnOnSubtitlePreProcessing forces
        /// preprocessing on.
        /// </summary>
        public static AssetPackage GetFinalAssetPackage(AssetPackage assetPackage)
        {
            if (assetPackage == null) return null;
            assetPackage = GetTidiedAssetPackage(assetPackage);
            // Tidying can reject the package, so the result is checked again before any flag is
            // touched.
            if (assetPackage == null) return null;
            if (assetPackage.isOpenedFromPackage || assetPackage.isImageSequence)
            {
                assetPackage.enableEmbeddedAudio = false;
                if (!assetPackage.canHaveEmbeddedSubtitle)
                {
                    assetPackage.enableEmbeddedSubtitle = false;
                }

                // This forcing step runs before the preprocessing check below, so a forced package
                // keeps its deep-scan and video-source preprocessing settings instead of having
                // them cleared.
                if (assetPackage.forceTurnOnSubtitlePreProcessing)
                {
                    assetPackage.enableSubtitlePreProcessing = true;
                }
            }

            //IMF + 沒有 Image Sequence 可用時表示輸入路徑可能是錯誤的，這樣會直接歸掉 AssetPackage
            //避免後續出錯，誤認 AssetPackage 是此類型檔案但其實是錯的
            if (assetPackage.isImageSequence && assetPackage.imageSequences.IsNullOrEmpty())
            {
                return null;
            }
            //當關閉字幕前處理時，把相關設定都關掉
            if (!assetPackage.enableSubtitlePreProcessing)
            {
                assetPackage.enableSubtitlesDeepScan = false;
                assetPackage.enableSubtitlePreProcessingForVideoSourceFile = false;
            }
            return assetPackage;
        }

        #region ================== Nested Types ==================
        /// <summary>
        /// This is the outcome of OpenFile. Handled is true when a handler accepted the path, and
        /// HandlerResult then holds its answer. OpenFile sets ErrorCode only for a missing file. If
        /// both stay at their defaults, no handler accepted the path or every handler that was
        /// tried threw.
        /// </summary>
        public class OpenFileResult : INotifyPropertyChanged
        {
            private bool _Handled;
            private OpenFileResult.eErrorCode? _ErrorCode;
            private HandlerResult _HandlerResult;

            #region ================== Properties ==================
            public bool Handled
            {
                get { return _Handled; }
                set
                {
                    // The notification fires only on an actual change, so assigning the same value
                    // again raises nothing.
                    if (_Handled != value)
                    {
                        _Handled = value;
                        this.OnPropertyChanged("Handled");
                    }
                }
            }
            public OpenFileResult.eErrorCode? ErrorCode
            {
                get { return _ErrorCode; }
                set
                {
                    if (_ErrorCode != value)
                    {
                        _ErrorCode = value;
                        this.OnPropertyChanged("ErrorCode");
                    }
                }
            }
            public HandlerResult HandlerResult
            {
                get { return _HandlerResult; }
                set
                {
                    // The static object.Equals compares safely when either side is null. Equality
                    // follows HandlerResult's own Equals if it overrides it, and reference
                    // identity otherwise.
                    if (!Equals(_HandlerResult, value))
                    {
                        _HandlerResult = value;
                        this.OnPropertyChanged("HandlerResult");
                    }
                }
            }
            #endregion //================== Properties ==================


            #region ================== Events / Handlers ==================
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion //================== Events / Handlers ==================


            public enum eErrorCode
            {
                FileNotExists
            }
        }
        /// <summary>
        /// This is the outcome of OpenImageSequenceFolder. Success turns true only after the folder
        /// was parsed without an exception.
        /// </summary>
        public class OpenImageSequenceFolderResult
        {
            public bool Success { get; set; }
            public OpenImageSequenceFolderResult.eErrorCode? ErrorCode { get; set; }
            public AssetPackage AssetPackage { get; set; }
            public ObservableCollection<ImageSequenceAssetWithAnalyze> ImageSequenceAssets { get; set; }

            public enum eErrorCode
            {
                FolderNotExists
            }
        }
        #endregion //================== Nested Types ==================


        /// <summary>
        /// 整理出適合的 AssetPackage
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="extParams"></param>
        /// <param name="openDirectly"></param>
        /// <returns></returns>
        public OpenFileResult OpenFile(string filePath, BaseHandler.ExtendedParams extParams = null, bool openDirectly = false, Predicate<BaseHandler> pickHandlerPredicate = null)
        {
            OpenFileResult result = new OpenFileResult();

            // A path that counts as a real file path but does not exist fails early with
            // FileNotExists. The failure is logged both to the player log and through the api log.
            // Paths that are not real file paths skip this check and go straight to the handlers.
            if (AXPlayerController.IsRealFilePath(filePath) && !File.Exists(filePath))
            {
                var err = string.Format(Strings.FileCannotOpen, filePath);
                AXPlayerController.Instance().AddLog(err, Logger.LogState.Error);
                AXPlayerController.Instance().api.Log.Log(cPostGresDatabase.LogLevel.ERROR, err);
                result.ErrorCode = OpenFileResult.eErrorCode.FileNotExists;
                return result;
            }

            // Each handler is tried in its own try block. An exception from one is swallowed and
            // the loop moves on, so a throwing handler acts like a SKIP. If none accepts the path,
            // the result returns with Handled false.
            foreach (var handler in handlers)
            {
                try
                {
                    // A caller predicate that returns false leaves out this handler for this call
                    // only.
                    if (pickHandlerPredicate != null) { 
                        if (!pickHandlerPredicate(handler)) continue;
                    }
                    // When forDolbyVisionMetaXml is set, every handler except
                    // DolbyVisionMetaXmlHandler is passed over.
                    if (extParams?.forDolbyVisionMetaXml == true && !(handler is DolbyVisionMetaXmlHandler))
                    {
                        continue;
                    }
                    // For project use, the two Iris report handlers are first asked through
                    // TryOpenForProject. If that returns SKIP, the same handler still falls
                    // through to the filters and the ordinary TryOpen below.
                    if (extParams?.forProjectUse == true)
                    {
                        if (handler is QCReportHandlers.IrisXmlReportHandler irisXmlReportHandler)
                        {
                            var hr = irisXmlReportHandler.TryOpenForProject(filePath, extParams);
                            if (hr.Status != HandlerResult.ReturnState.SKIP)
                            {
                                // GetTidiedAssetPackage returns null for a null package, so this
                                // branch needs no separate null check.
                                hr.AssetPackage = GetTidiedAssetPackage(hr.AssetPackage);
                                hr.HandlerType = handler.Type;
                                result.HandlerResult = hr;
                                result.Handled = true;
                                return result;
                            }
                        }
                        else if (handler is QCReportHandlers.IrisJsonReportHandler irisJsonReportHandler)
                        {
                            var hr = irisJsonReportHandler.TryOpenForProject(filePath, extParams);
                            if (hr.Status != HandlerResult.ReturnState.SKIP)
                            {
                                hr.AssetPackage = GetTidiedAssetPackage(hr.AssetPackage);
                                hr.HandlerType = handler.Type;
                                result.HandlerResult = hr;
                                result.Handled = true;
                                return result;
                            }
                        }
                    }
                    // When getAssetPackageOnly is set, handlers whose ForOpeningAssets is false
                    // are skipped.
                    if (extParams?.getAssetPackageOnly == true)
                    {
                        if(!handler.ForOpeningAssets)
                        {
                            continue;
                        }
                    }

                    HandlerResult handlerResult = handler.TryOpen(filePath, extParams, openDirectly);
                    if (handlerResult.Status == HandlerResult.ReturnState.SKIP)
                    {
                        continue;
                    }

                    // Tidying can turn the package into null, for example when an image sequence
                    // found no sequences, yet the result is still returned as handled.
                    if (handlerResult.AssetPackage != null)
                    {
                        handlerResult.AssetPackage = GetTidiedAssetPackage(handlerResult.AssetPackage);
                    }

                    // The manager stamps HandlerType itself, overwriting any value the handler
                    // set, so callers can see which handler answered.
                    handlerResult.HandlerType = handler.Type;

                    result.HandlerResult = handlerResult;
                    result.Handled = true;
                    return result;
                }
                catch (Exception)
                {

                }
            }
            return result;
        }
        /// <summary>
        /// Tries only the handlers whose ForOpeningAssets is false. Asset handlers such as
        /// NetworkStreamHandler and AppleReferenceHandler, which return true, are therefore never
        /// offered the path.
        /// </summary>
        public OpenFileResult OpenQCReportFile(string filePath)
        {
            return OpenFile(filePath, pickHandlerPredicate: h =>
            {
                if (!h.ForOpeningAssets) return true;
                return false;
            });
        }
        /// <summary>
        /// The AssetPackage is built before the folder's existence is checked, so a FolderNotExists
        /// result still carries it. An exception while building or parsing leaves Success false and
        /// ErrorCode null.
        /// </summary>
        public OpenImageSequenceFolderResult OpenImageSequenceFolder(string folderPath)
        {
            OpenImageSequenceFolderResult result = new OpenImageSequenceFolderResult();

            try
            {
                result.AssetPackage = BaseHandler.GetNewAssetPackage(folderPath);
                if (!Directory.Exists(folderPath))
                {
                    result.ErrorCode = OpenImageSequenceFolderResult.eErrorCode.FolderNotExists;
                    return result;
                }
                // The parsed sequences are returned in ImageSequenceAssets; the AssetPackage is
                // not filled from them here.
                result.ImageSequenceAssets = Parser.ParseImageSequenceFolder(folderPath);
                result.Success = true;
            }
            catch (Exception)
            {

            }

            return result;
        }
        /// <summary>
        /// Updates the given package in place and returns nothing. It makes no change when the
        /// package is null or its openFilePath is not an existing file.
        /// </summary>
        public void GetRefreshAssetPackage(AssetPackage assetPackage)
        {
            if (assetPackage == null) return;
            string filePath = assetPackage.openFilePath;
            if (!File.Exists(filePath)) return;

            // An IMF package with a stored CPL id is reopened through the same imfHandler,
            // selecting that CPL with all validation disabled. Only a HANDLED result has its files
            // copied in by AssetPackage.UpdateAssetFiles; any other status, or an empty id, keeps
            // the old files.
            if (assetPackage.type == AssetPackage.Type.IMF)
            {
                var d = assetPackage.type_extData as AssetPackage.ExtData_IMF;
                if (d != null)
                {
                    var cplID = d.cplID;
                    if (!cplID.IsNullOrEmpty())
                    {
                        var result = imfHandler.TryOpen(filePath, new BaseHandler.ExtendedParams()
                        {
                            HandlerType = BaseHandler.HandlerType.IMF,
                            ParamsInJson = JsonConvert.SerializeObject(new IMFHandler.TryOpenParams()
                            {
                                CplID = cplID,
                                DisableAllValidation = true
                            })
                        });
                        if (result.Status == HandlerResult.ReturnState.HANDLED) {
                            AssetPackage.UpdateAssetFiles(assetPackage, result.AssetPackage);
                        }
                    }
                }
            }
            
            // These limits run after the refresh, so a refreshed IMF package still ends with
            // embedded audio, embedded subtitles, deep scan and video-source subtitle
            // preprocessing all switched off.
            if (assetPackage.type == AssetPackage.Type.DCP_CUSTOM || assetPackage.type == AssetPackage.Type.IMF || assetPackage.type == AssetPackage.Type.IMF_CUSTOM)
            {
                //這幾種格式目前都先關著
                assetPackage.enableSubtitlePreProcessingForVideoSourceFile = false;
                assetPackage.enableSubtitlesDeepScan = false;
                assetPackage.enableEmbeddedSubtitle = false;
                assetPackage.enableEmbeddedAudio = false;
            }
            // A package carrying composition data also loses embedded audio and subtitles,
            // whatever its type.
            if(assetPackage.IsContainsCompositionData){
                assetPackage.enableEmbeddedAudio = false;
                assetPackage.enableEmbeddedSubtitle = false;
            }
        }

        /// <summary>
        /// Stops the package readers the DCP and IMF handlers kept from a previous open, and
        /// cancels the IMF handler's pending Photon validation. Each step is null-checked, so
        /// calling this before anything was opened does nothing.
        /// </summary>
        public void PackageReaderQuit()
        {
            if (dcpHandler != null && dcpHandler.prevReader != null)
            {
                dcpHandler.prevReader.Quit();
            }
            if (imfHandler != null)
            {
                if (imfHandler.prevReader != null)
                {
                    imfHandler.prevReader.Quit();
                }
                if (imfHandler.prevData != null && imfHandler.prevData.photonValidateProcess != null)
                {
                    imfHandler.prevData.photonValidateProcess.Cancel();
                }
            }
        }
    }
}
