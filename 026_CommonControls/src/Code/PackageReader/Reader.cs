/*
 * Opens a package from an asset map file, or from a file that passes the composition-playlist
 * check, and parses it through T_Parser. A background worker then scans the configured locations
 * for further asset map files that account for assets still missing. When that ends, it starts a
 * second worker that hashes existing, size-matched file assets against the packing data. Both
 * workers share the parsed data object, whose searchingMissingAsset flag and per-asset
 * fileInformation flags report progress. AReader holds the search locations and the static
 * asset-map filename checks, and Reader adds the TData tree helpers for media assets.
 */
using CommonControls.Code.PackageReader.Datas;
using static CommonControls.Code.PackageReader.Datas.PackingList;
using IXVELIO.ComponentModel;
using IXVELIO.DataTypeHandle;
using IXVELIO.Security.Cryptography;
using IXVELIO.Util;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CommonControls.Code.PackageReader
{
    /// <summary>
    /// The new() constraint on T_Parser lets the field below create the parser directly; the other
    /// parameters fix the data, asset map and CPL types the parser returns.
    /// </summary>
    public class Reader<T_Data, T_AssetMap, T_CPL, T_Parser> : AReader
       where T_Data : Data<T_AssetMap, T_CPL>, new()
       where T_AssetMap : AssetMap, new()
       where T_CPL : class, new()
       where T_Parser : Parser<T_Data, T_AssetMap, T_CPL>, new()
    {
        private T_Parser Parser = new T_Parser();

        /// <summary>
        /// Search and hash validation run on separate workers, so validation can be started from
        /// the end of a search.
        /// </summary>
        private BackgroundWorkerEx bw_searchMissingAsset;
        private BackgroundWorkerEx bw_validatingHashValue;

        #region Properties

        /// <summary>
        /// When true, no hash validation is queued after a search and ValidateAssetsHashValue
        /// returns at once; the flag is read at call time, so setting it mid-search stops the
        /// follow-up validation.
        /// </summary>
        public bool disableAllValidation = false;

        private bool _isValidatingHashValue;
        /// <summary>
        /// True only while ValidateAssetsHashValue runs; its outer finally clears it even after
        /// cancellation, an exception or an early return.
        /// </summary>
        public bool isValidatingHashValue
        {
            get { return _isValidatingHashValue; }
            set
            {
                if (_isValidatingHashValue == value) return;
                _isValidatingHashValue = value;
                OnPropertyChanged(nameof(isValidatingHashValue));
            }
        }

        #endregion

        #region Constructor

        public Reader() : base()
        {
            // Each BackgroundWorkerEx receives a factory producing a new cancellable
            // BackgroundWorker wired to the matching DoWork handler, rather than a single worker
            // instance.
            bw_searchMissingAsset = new BackgroundWorkerEx(() =>
            {
                var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
                worker.DoWork += bw_searchMissingAsset_DoWork;
                return worker;
            });

            bw_validatingHashValue = new BackgroundWorkerEx(() =>
            {
                var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
                worker.DoWork += bw_validatingHashValue_DoWork;
                return worker;
            });
        }

        #endregion

        public override void Quit()
        {
            if (bw_searchMissingAsset != null) bw_searchMissingAsset.Quit();
            if (bw_validatingHashValue != null) bw_validatingHashValue.Quit();
        }

        /// <summary>
        /// Hook called by Load right after the missing-asset search is started, so the search and
        /// hash validation may still be running when it executes; the base does nothing.
        /// </summary>
        public virtual void LoadWhenFinish(T_Data d)
        {
        }

        /// <summary>
        /// Returns null for a missing file, an excluded format, a file that is neither an asset map
        /// nor a supported non-asset-map file, a folder with no asset map, a parser failure or any
        /// exception; otherwise it returns the parsed data with openFilePath set to the file the
        /// caller chose.
        /// </summary>
        public T_Data Load(string filepath)
        {
            if (!File.Exists(filepath)) return null;
            if (AParser.IsExcluedParsableFileFormat(filepath)) return null;

            try
            {
                string assetMapFilepath = filepath;
                var assetMap = GetAssetMapXDoc(assetMapFilepath);
                // Stays null when the opened file is itself an asset map, so the parser receives
                // null in that case.
                OpenFromNonAssetMapFile assetMap_result = null;
                // The file is not an asset map by name or root element, so it must pass
                // IsSupportedNonAssetMapFile; its folder is then scanned and the first file
                // accepted by GetAssetMapXDoc becomes the asset map. Example: opening CPL.xml next
                // to ASSETMAP.xml parses ASSETMAP.xml and keeps CPL.xml as openFilePath.
                if (assetMap == null)
                {
                    assetMap_result = IsSupportedNonAssetMapFile(filepath);
                    if (!assetMap_result.success) return null;

                    DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(filepath));
                    foreach (var file in d.GetFiles())
                    {
                        assetMapFilepath = file.FullName;
                        assetMap = GetAssetMapXDoc(file.FullName);
                        if (assetMap != null) break;
                    }
                }
                if (assetMap == null) return null;

                T_Data data = Parser.ParseXDoc(assetMap, assetMapFilepath, assetMap_result);
                if (data == null) return null;

                data.openFilePath = filepath;
                // Notifies listeners of assetMapList once parsing has filled it.
                data.OnPropertyChanged(nameof(data.assetMapList));

                // Returns immediately; the search runs on a worker and starts hash validation when
                // it ends.
                this.SearchMissingAssetMapsAsync(data);
                LoadWhenFinish(data);

                return data;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The flag is set on the calling thread before the worker starts, so it already reads true
        /// when this returns; SearchMissingAssetMaps clears it. The array order, data then
        /// cleanSearch, must match the unpacking in bw_searchMissingAsset_DoWork.
        /// </summary>
        public override void SearchMissingAssetMapsAsync(AData d, bool cleanSearch = false)
        {
            d.searchingMissingAsset = true;
            bw_searchMissingAsset.StartAndRun(new object[] { d, cleanSearch });
        }

        /// <summary>
        /// 搜索所有asset里收集到资产找不到的assetmap
        /// </summary>
        public void SearchMissingAssetMaps(T_Data d, BackgroundWorker bw = null, DoWorkEventArgs e = null, bool cleanSearch = false)
        {
            // Records whether any map was added, even one removed again later, so the finally
            // block raises a single notification instead of one per file.
            bool assetMapListHasUpdated = false;
            try
            {
                if (d is null) return;

                // A clean search keeps only the first entry of assetMapList, discarding maps found
                // by earlier searches before searching again.
                if (cleanSearch)
                    d.assetMapList.RemoveRange(1, d.assetMapList.Count - 1);
                if (!d.HasMissingAssetMapFiles()) return;
                // A deferred query over assetMapList, so each Contains check below also sees maps
                // added during this search.
                var existAssetMapFiles = d.assetMapList.Select(a => a.filePath);

                bool quit = false;

                Thread.Sleep(0);
                // Reads the locations reference once so that replacing the collection during the
                // search does not swap it mid-loop.
                var locations_local = locations;
                if (locations_local != null)
                {
                    foreach (var location in locations_local)
                    {
                        if (Directory.Exists(location))
                        {
                            IOHelper.LoopThroughDirectory(location, (currentDir) =>
                            {
                                // The wildcard also matches names like assetmap_old.xml;
                                // GetAssetMapXDoc then rejects any whose name without extension is
                                // not exactly assetmap, ignoring case.
                                foreach (var file in currentDir.GetFiles("assetmap*"))
                                {
                                    // On cancellation, quit makes the outer location loop return
                                    // as well.
                                    if (bw != null && bw.CancellationPending)
                                    {
                                        quit = true;
                                        e.Cancel = true;
                                        return false;
                                    }

                                    string filepath = file.FullName;
                                    if (!existAssetMapFiles.Contains(filepath))
                                    {
                                        if (AParser.IsExcluedParsableFileFormat(filepath)) continue;

                                        // A failure to read or parse one candidate skips only that
                                        // file, through the empty catch below.
                                        try
                                        {
                                            // A candidate map is kept only if it lowers the number
                                            // of assets still missing. Example: 5 missing before
                                            // and 3 after adding it, so it stays; still 5, so it
                                            // is removed again.
                                            int assetsCount = d.MissingAssetMapFilesAssetsCount();

                                            var assetMapXDoc = GetAssetMapXDoc(filepath);
                                            if (assetMapXDoc == null) continue;

                                            T_AssetMap am = Parser.ParseAssetMapXDoc(assetMapXDoc, filepath);
                                            d.assetMapList.Add(am);
                                            assetMapListHasUpdated = true;

                                            int assetsCount_new = d.MissingAssetMapFilesAssetsCount();
                                            if (assetsCount_new >= assetsCount) d.assetMapList.Remove(am);

                                            // Once nothing is missing, the whole search stops,
                                            // including any remaining locations.
                                            if (assetsCount_new == 0)
                                            {
                                                quit = true;
                                                return false;
                                            }
                                        }
                                        catch { }
                                    }
                                }
                                // Returning true lets the directory walk continue to the next
                                // folder.
                                return true;
                            });

                            if (quit) return;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including cancellation and the early returns.
                if (assetMapListHasUpdated) d.OnPropertyChanged(nameof(d.assetMapList));
                if (d != null) d.searchingMissingAsset = false;
                // Validation is queued here rather than in Load, so hashing follows each search
                // whatever its outcome.
                if (!disableAllValidation) bw_validatingHashValue.StartAndRun_WaitPreviousWorkFinish(new object[] { d });
            }
        }

        /// <summary>
        /// Hashes each existing, size-matched file asset and compares the result with the Hash of
        /// the packing asset with the same Id, in priority order: CPL, subtitle, audio, video, then
        /// the rest, with ties broken by Id.
        /// </summary>
        public void ValidateAssetsHashValue(T_Data d, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            try
            {
                if (disableAllValidation) return;

                isValidatingHashValue = true;
                var assets = d.GetAllFileAsset();
                if (assets is null || assets.Count() <= 0) return;

                Dictionary<BaseFileAsset, int> prioritizedAssets = new Dictionary<BaseFileAsset, int>();
                // Only assets whose file exists and whose size matches are hashed; the others keep
                // their current hash flags.
                foreach (BaseFileAsset asset in assets) if (asset.fileInformation.IsActualFileExist && asset.fileInformation.IsFileSizeMatched) prioritizedAssets.Add(asset, ValidateHashValuePriority(asset));

                // Lower priority values come first. Example: an Audio with Id "a" and a T_CPL with
                // Id "z" get 3 and 1, so the CPL is hashed first. The query is deferred and
                // evaluated again by each of the three loops below.
                var orderedAssets = prioritizedAssets.OrderBy(a => a.Value).ThenBy(a => a.Key.Id).Select(a => a.Key);
                foreach (BaseFileAsset asset in orderedAssets)
                {
                    // Every queued asset is marked validating and unmatched before any hashing, so
                    // it reads as pending until its own turn comes.
                    asset.fileInformation.ValidatingHashValue = true;
                    asset.fileInformation.IsHashValueMatched = false;
                }

                try
                {
                    // Results are cached by Id, so a later asset with the same Id reuses the first
                    // result instead of hashing its file again.
                    Dictionary<string, bool> assets_hasBeenCalculated = new Dictionary<string, bool>();
                    foreach (BaseFileAsset asset in orderedAssets)
                    {
                        if (bw != null && bw.CancellationPending)
                        {
                            e.Cancel = true; return;
                        }

                        string filepath = asset.fileInformation.filePath;
                        PackingAsset pa = d.GetPackingAssetById(asset.Id);
                        // An asset with no packing entry cannot be compared, so it stays unmatched
                        // and only its validating flag is cleared.
                        if (pa is null)
                        {
                            asset.fileInformation.ValidatingHashValue = false;
                            continue;
                        }

                        if (!assets_hasBeenCalculated.ContainsKey(asset.Id))
                        {
                            asset.fileInformation.IsHashValueMatched = HashHelper.GetBase64EncodedSHA1Hash(filepath, bw) == pa.Hash;
                            assets_hasBeenCalculated.Add(asset.Id, asset.fileInformation.IsHashValueMatched);
                        }
                        else
                        {
                            asset.fileInformation.IsHashValueMatched = assets_hasBeenCalculated[asset.Id];
                        }

                        asset.fileInformation.ValidatingHashValue = false;
                    }
                }
                finally
                {
                    // Clears any validating flag left set when the loop was cancelled or threw.
                    foreach (var asset in orderedAssets) asset.fileInformation.ValidatingHashValue = false;
                }
            }
            finally
            {
                isValidatingHashValue = false;
            }
        }

        /// <summary>
        /// Builds one tree node per non-null media asset. The node type follows the runtime type:
        /// Audio, Subtitle, otherwise VIDEO. The header is the annotation in parentheses, for
        /// example "(Reel 1)". The children are those parsed from the asset's XML, preceded by a
        /// Filename node holding the resolved file path.
        /// </summary>
        public List<TData> PrepareMediaAssetTData<T0, T_MediaAsset>(T0 d, List<T_MediaAsset> items)
            where T0 : Data<T_AssetMap, T_CPL>
            where T_MediaAsset : MediaAsset
        {
            List<TData> data = new List<TData>();

            foreach (T_MediaAsset i in items)
            {
                if (i is null) continue;
                TData.NodeType t = TData.NodeType.VIDEO;
                if (i is Audio) t = TData.NodeType.AUDIO;
                else if (i is Subtitle) t = TData.NodeType.SUBTITLE;
                TData td = new TData { Header = "(" + i.Annotation + ")", Type = t, data = i };

                TData id = TData.FromXmlElement(i.XmlElement);
                // UpdateMediaAssetTData finds these nodes by the Filename header and RAW_XML type,
                // so both must stay in step with it.
                id.Children.Insert(0, new TData { Header = "Filename", Type = TData.NodeType.RAW_XML, Value = d.GetAssetFilePath(i.Id), data = i });

                td.Children.AddRange(id.Children);
                data.Add(td);
            }

            return data;
        }

        /// <summary>
        /// Refreshes the Value of every Filename node anywhere in the tree from the current asset
        /// file path; a null or empty list, or nodes whose data is not a BaseAsset, are left alone.
        /// </summary>
        public void UpdateMediaAssetTData<T0>(T0 d, List<TData> td)
            where T0 : Data<T_AssetMap, T_CPL>
        {
            if (td.IsNullOrEmpty()) return;

            var n = td.Flatten(dd => dd.Children).Where(dd => dd.Type == TData.NodeType.RAW_XML && dd.Header == "Filename");

            foreach (var nn in n)
            {
                if (nn.data is BaseAsset a) nn.Value = d.GetAssetFilePath(a.Id);
            }
        }

        #region BackgroundWork - searching missing assets

        /// <summary>
        /// 在packing list的locations查找asset
        /// </summary>
        private void bw_searchMissingAsset_DoWork(object sender, DoWorkEventArgs e)
        {
            // Unpacks the array built by SearchMissingAssetMapsAsync; the worker and event args
            // are passed on so the search can honour cancellation.
            BackgroundWorker w = sender as BackgroundWorker;
            object[] args = e.Argument as object[];
            T_Data data = args[0] as T_Data;
            bool cleanSearch = (bool)args[1];
            SearchMissingAssetMaps(data, w, e, cleanSearch);
        }

        private void bw_validatingHashValue_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker w = sender as BackgroundWorker;
            object[] args = e.Argument as object[];
            T_Data data = args[0] as T_Data;
            // The flag is checked again because it may have been set after this run was queued.
            if (!disableAllValidation) ValidateAssetsHashValue(data, w, e);
        }

        #endregion

        /// <summary>
        /// 抽象CPL
        /// 如果有抽象出来，才会取得后面的工作
        /// </summary>
        public virtual OpenFromNonAssetMapFile IsSupportedNonAssetMapFile(string filepath)
        {
            // A file counts as supported only if its root element, with namespaces stripped, is
            // CompositionPlaylist. Otherwise success stays false and type stays OTHER. Malformed
            // XML throws from XDocument.Load, which Load turns into null.
            var drive = this.GetCPLXDoc(filepath) != null;
            OpenFromNonAssetMapFile result = new OpenFromNonAssetMapFile { filepath = filepath };
            if (drive) { result.success = true; result.type = OpenFromNonAssetMapFile.FileType.CPL; }

            return result;
        }

        private XDocument GetCPLXDoc(string filepath)
        {
            XDocument xDoc = XDocument.Load(filepath);
            // Namespaces are removed so the plain element name matches whatever namespace the
            // document declares.
            xDoc.StripNamespace();
            if (xDoc.XPathSelectElement("CompositionPlaylist") is null) return null;

            return xDoc;
        }

        private XDocument GetAssetMapXDoc(string filepath)
        {
            // The filename check comes first, so files not named assetmap are never opened as XML.
            if (!IsPossibleAssetMapFilename(filepath)) return null;
            XDocument xDoc = XDocument.Load(filepath);
            xDoc.StripNamespace();
            // Only the root element is tested, so a document with AssetMap nested deeper is
            // rejected.
            if (xDoc.Element("AssetMap") is null) return null;

            return xDoc;
        }

        /// <summary>
        /// Lower numbers are validated earlier; T_CPL is tested first, so an asset matching T_CPL
        /// and one of the later types gets 1.
        /// </summary>
        private int ValidateHashValuePriority(BaseFileAsset asset)
        {
            if (asset is T_CPL) return 1;
            if (asset is Subtitle) return 2;
            if (asset is Audio) return 3;
            if (asset is Video) return 4;

            return 5;
        }
    }

    /// <summary>
    /// 读取文件类
    /// </summary>
    public abstract class AReader : INotifyPropertyChanged
    {
        /// <summary>
        /// Root folders that the missing-asset search walks for extra asset map files.
        /// </summary>
        private ObservableCollection<string> _locations;

        public const string ASSET_MAP_FILENAME = "assetmap";

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties

        public ObservableCollection<string> locations
        {
            get { return _locations; }
            set
            {
                if (Object.Equals(_locations, value)) return;
                _locations = value;
                OnPropertyChanged(nameof(locations));
            }
        }

        #endregion

        #region Common static functions

        /// <summary>
        /// Compares the lowercased name without extension to assetmap: ASSETMAP.xml and assetmap
        /// both pass, while assetmap2.xml does not.
        /// </summary>
        public static bool IsPossibleAssetMapFilename(string filepath)
        {
            return Path.GetFileNameWithoutExtension(filepath).ToLower() == ASSET_MAP_FILENAME;
        }

        /// <summary>
        /// Prefers assetmap.xml in the folder, then an assetmap file with no extension; returns
        /// null if the folder or both files are absent.
        /// </summary>
        public static string GetPossibleAssetMapPathFromFolder(string path)
        {
            if (!Directory.Exists(path)) return null;

            var ass = Path.Combine(path, $"assetmap.xml");
            if (!File.Exists(ass)) ass = Path.Combine(path, ASSET_MAP_FILENAME);
            if (!File.Exists(ass)) return null;

            return ass;
        }

        #endregion

        public abstract void SearchMissingAssetMapsAsync(AData d, bool cleanSearch = false);

        public abstract void Quit();

        /// <summary>
        /// Result of IsSupportedNonAssetMapFile, handed to the parser together with the asset map
        /// found beside the opened file.
        /// </summary>
        public class OpenFromNonAssetMapFile
        {
            public bool success { get; set; }
            public string filepath { get; set; }
            public FileType type { get; set; }
            /// <summary>
            /// OTHER is the default value, so type reads OTHER unless a check sets it.
            /// </summary>
            public enum FileType { OTHER, CPL };
        }
    }
}
