/*
 * Gathers several asset maps and a list of CPL objects behind the AData contract, and resolves
 * asset ids to files on disk across all maps. Lookups scan the maps in order and prefer a path
 * whose file exists. Assigning a new assetMapList raises PropertyChanged, which the object handles
 * itself by running UpdateFileInformation over the file assets a subclass returns from
 * GetAllFileAsset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonControls.Code.PackageReader.Datas
{
    public class Data<T_AssetMap,T_CPL> : AData where T_AssetMap:AssetMap
    {

        private string _openFilePath;
        public string openFilePath
        {
            get
            {
                return _openFilePath;
            }
            set
            {
                if (string.Equals(_openFilePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _openFilePath = value;
                OnPropertyChanged("openFilePath");
            }
        }

        private List<T_AssetMap> _assetMapList;
        public List<T_AssetMap> assetMapList
        {
            get
            {
                return _assetMapList;
            }
            set
            {
                if (Equals(_assetMapList, value))
                {
                    return;
                }
                _assetMapList = value;
                OnPropertyChanged("assetMapList");
            }
        }

        private List<T_CPL> _cplList;
        public List<T_CPL> cplList
        {
            get
            {
                return _cplList;
            }
            set
            {
                if (Equals(_cplList, value))
                {
                    return;
                }
                _cplList = value;
                OnPropertyChanged("cplList");
            }
        }

        /// <summary>
        /// The lists are assigned before the handler is attached, so these first assignments do not
        /// run UpdateFileInformation, which would call the virtual GetAllFileAsset before a
        /// subclass constructor has run.
        /// </summary>
        public Data()
        {
            assetMapList = new List<T_AssetMap>();
            cplList = new List<T_CPL>();
            PropertyChanged += Data_PropertyChanged;
        }

        /// <summary>
        /// Only replacing the whole list reaches this; mutating the current list does not refresh
        /// file information.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "assetMapList")
            {
                UpdateFileInformation();
            }
        }

        /// <summary>
        /// Returns the first map whose resolved path exists on disk. If none exists, firstAssetMap
        /// ends up as the last map listing the id, since every hit overwrites it: with maps A and B
        /// both listing the id and neither file present, B is returned. Null when no map lists the
        /// id.
        /// </summary>
        public AssetMap GetAssetMap(string id)
        {
            AssetMap firstAssetMap = null;
            foreach (var assetMap in assetMapList)
            {
                var path = assetMap.GetAssetFilePath(id);
                if (path != null)
                {
                    firstAssetMap = assetMap;
                    if (File.Exists(path))
                    {
                        return assetMap;
                    }
                }
            }

            return firstAssetMap;
        }

        /// <summary>
        /// Same selection as GetAssetMap but returns the path: an existing file wins, else the last
        /// listed path, else null.
        /// </summary>
        public override string GetAssetFilePath(string id)
        {
            string firstPath = null;
            for (int i = 0; i < assetMapList.Count; ++i)
            {
                var path = assetMapList[i].GetAssetFilePath(id);
                if (path != null)
                {
                    firstPath = path;
                    if (File.Exists(path))
                    {
                        return path;
                    }
                }
            }
            return firstPath;
        }

        public override string GetFilePath()
        {
            T_AssetMap firstAssetMap = assetMapList.FirstOrDefault();
            if (firstAssetMap == null)
            {
                return null;
            }
            return firstAssetMap.filePath;
        }

        public override string GetOpenFilePath()
        {
            return openFilePath;
        }

        /// <summary>
        /// The base returns null, which makes UpdateFileInformation do nothing; subclasses supply
        /// the assets to check.
        /// </summary>
        public virtual IEnumerable<BaseFileAsset> GetAllFileAsset()
        {
            return null;
        }

        /// <summary>
        /// Searches only the map chosen by GetAssetMap, flattening all its packing lists and taking
        /// the first entry with a matching Id; null when no map lists the id or none of its packing
        /// lists holds it.
        /// </summary>
        public PackingList.PackingAsset GetPackingAssetById(string ID)
        {
            AssetMap assetMap = GetAssetMap(ID);
            if (assetMap == null)
            {
                return null;
            }

            return assetMap.packingLists.SelectMany(pl => pl.AssetList).FirstOrDefault(pa => pa.Id == ID);
        }

        private void UpdateFileInformation()
        {
            IEnumerable<BaseFileAsset> allFileAssets = GetAllFileAsset();

            if (allFileAssets == null || allFileAssets.Count() <= 0)
            {
                return;
            }

            foreach (BaseFileAsset baseFileAsset in allFileAssets)
            {
                if (baseFileAsset.fileInformation == null)
                {
                    baseFileAsset.fileInformation = new BaseFileAsset.FileInformation();
                }

                baseFileAsset.fileInformation.IsHashValueMatched = false;
                baseFileAsset.fileInformation.ValidatingHashValue = false;
                // filePath is null when no map lists the id, and File.Exists returns false for a
                // null path.
                baseFileAsset.fileInformation.filePath = GetAssetFilePath(baseFileAsset.Id);

                baseFileAsset.fileInformation.IsActualFileExist =
                    File.Exists(baseFileAsset.fileInformation.filePath);
                baseFileAsset.fileInformation.IsFileExistInAssetMap =
                    !IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(baseFileAsset.fileInformation.filePath, false);

                // IsFileSizeMatched is written only when a packing entry is found and the file
                // exists; otherwise it keeps the value it held before this refresh. Example:
                // packing Size 1024 with a 1024-byte file gives true, a 1000-byte file gives
                // false.
                PackingList.PackingAsset _packingAsset = GetPackingAssetById(baseFileAsset.Id);
                if (_packingAsset != null)
                {
                    if (baseFileAsset.fileInformation.IsActualFileExist)
                    {
                        baseFileAsset.fileInformation.IsFileSizeMatched =
                            _packingAsset.Size == new FileInfo(baseFileAsset.fileInformation.filePath).Length;
                    }
                }

            }
        }

        /// <summary>
        /// Expects every item to be a BaseFileAsset: the as-cast yields null otherwise and reading
        /// Id throws NullReferenceException. Returns the first CPL with an equal Id, or null.
        /// </summary>
        public override object GetCPLById(string cplID)
        {
            return cplList.FirstOrDefault(cpl => (cpl as BaseFileAsset).Id == cplID);
        }
    }

    public abstract class AData : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        public enum UnitType
        {
            FRAME,
            EDIT_RATE,
            NONE,
        }

        public abstract string GetOpenFilePath();

        public abstract string GetAssetFilePath(string id);

        public abstract string GetFilePath();

        public abstract object GetCPLById(string cplID);

        private string _targetCPL_filePath;
        public string targetCPL_filePath
        {
            get
            {
                return _targetCPL_filePath;
            }
            // isOpenedFromCPL is derived from this field, so its change is announced too, before
            // the field's own notification.
            set
            {
                if (string.Equals(_targetCPL_filePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _targetCPL_filePath = value;
                OnPropertyChanged("isOpenedFromCPL");
                OnPropertyChanged("targetCPL_filePath");
            }
        }


        public bool isOpenedFromCPL { get { return targetCPL_filePath != null; } }

        private bool _searchingMissingAsset;
        public bool searchingMissingAsset
        {
            get
            {
                return _searchingMissingAsset;
            }
            set
            {
                if (_searchingMissingAsset == value)
                {
                    return;
                }
                _searchingMissingAsset = value;
                OnPropertyChanged("searchingMissingAsset");
            }
        }

        /// <summary>
        /// Passes true to the count; the base count is always 0, so this is false unless a subclass
        /// overrides MissingAssetMapFilesAssetsCount.
        /// </summary>
        public bool HasMissingAssetMapFiles()
        {
            return MissingAssetMapFilesAssetsCount(true) > 0;
        }

        public virtual int MissingAssetMapFilesAssetsCount(bool forHasMissingAssetMapFiles = false)
        {
            return 0;
        }

        protected AData()
        {

        }
    }

}
