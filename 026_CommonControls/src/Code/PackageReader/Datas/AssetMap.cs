/*
 * Holds one parsed asset map: the file it came from, its Id, its XML node, the assets it lists
 * with their chunk files, and the packing lists attached to it. Every settable property ignores an
 * equal value and otherwise raises PropertyChanged with its own name. GetAssetFilePath turns an
 * asset id into a disk path from the map file's folder and the asset's first chunk, and Data calls
 * it on each of its maps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace CommonControls.Code.PackageReader.Datas
{
    public class AssetMap : INotifyPropertyChanged
    {
        private string _filePath;
        public string filePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                if (string.Equals(_filePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _filePath = value;
                OnPropertyChanged("filePath");
            }
        }

        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (string.Equals(_id, value, StringComparison.Ordinal))
                {
                    return;
                }
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private XmlNode _xmlElement;
        public XmlNode XmlElement
        {
            get
            {
                return _xmlElement;
            }
            set
            {
                if (Equals(_xmlElement, value))
                {
                    return;
                }
                _xmlElement = value;
                OnPropertyChanged("XmlElement");
            }
        }

        private List<Asset> _assetList;
        public List<Asset> AssetList
        {
            get
            {
                return _assetList;
            }
            set
            {
                // Equals on two lists compares references, so only assigning a different list
                // instance raises the event; adding to or removing from the current list raises
                // nothing.
                if (Equals(_assetList, value))
                {
                    return;
                }
                _assetList = value;
                OnPropertyChanged("AssetList");
            }
        }

        private List<PackingList> _packingLists;

        public List<PackingList> packingLists
        {
            get
            {
                return _packingLists;
            }
            set
            {
                if (Equals(_packingLists, value))
                {
                    return;
                }
                _packingLists = value;
                OnPropertyChanged("packingLists");
            }
        }

        /// <summary>
        /// Both lists start empty, so GetAssetFilePath and the packing-list lookup in Data do not
        /// meet a null list unless a caller later assigns null.
        /// </summary>
        public AssetMap()
        {
            AssetList = new List<AssetMap.Asset>();
            packingLists = new List<PackingList>();
        }

        /// <summary>
        /// Returns null when no asset has this id (ordinal ==). Otherwise it joins the directory of
        /// filePath, a backslash and the first chunk's Path: for filePath C:\pkg\ASSETMAP.xml and
        /// chunk video.mxf the result is C:\pkg\video.mxf. First() throws InvalidOperationException
        /// when the matching asset has no chunks, and only the first chunk is used, whatever its
        /// VolumeIndex.
        /// </summary>
        public string GetAssetFilePath(string id)
        {
            Asset _asset = AssetList.FirstOrDefault(a => a.Id == id);
            if (_asset == null)
            {
                return null;
            }
            return System.IO.Path.GetDirectoryName(filePath) + "\\" + _asset.ChunkList.First().Path;
        }

        /// <summary>
        /// Keeps subscribers out of formatter serialization, so serializing a map does not carry
        /// its listeners along.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler newHandler;
                PropertyChangedEventHandler previous;
                // Lock-free subscribe: build a combined delegate from the value just read and swap
                // it in only if the field still holds that value. If another thread changed it
                // meanwhile, CompareExchange returns the newer delegate and the loop retries from
                // it, so no concurrent subscription is lost.
                do
                {
                    previous = handler;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, previous);
                }
                while (!ReferenceEquals(handler, previous));
            }
            remove
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler newHandler;
                PropertyChangedEventHandler previous;
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the delegate unchanged.
                do
                {
                    previous = handler;
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, previous);
                }
                while (!ReferenceEquals(handler, previous));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// One asset entry of the map; its property notifications go through the OnPropertyChanged
        /// it inherits from its base class, not through the outer map's event.
        /// </summary>
        public class Asset : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private string _id;
            public string Id
            {
                get
                {
                    return _id;
                }
                set
                {
                    if (string.Equals(_id, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }

            private bool _packingList;

            [System.ComponentModel.DefaultValue(false)]
            public bool PackingList
            {
                get
                {
                    return _packingList;
                }
                set
                {
                    if (_packingList == value)
                    {
                        return;
                    }
                    _packingList = value;
                    OnPropertyChanged("PackingList");
                }
            }

            private List<Chunk> _chunkList;
            public List<Chunk> ChunkList
            {
                get
                {
                    return _chunkList;
                }
                set
                {
                    if (Equals(_chunkList, value))
                    {
                        return;
                    }
                    _chunkList = value;
                    OnPropertyChanged("ChunkList");
                }
            }

            public Asset()
            {
                ChunkList = new List<Chunk>();
            }

            /// <summary>
            /// One file piece of an asset: GetAssetFilePath treats its Path as relative to the map
            /// file's folder, and Offset and Length are nullable so an absent value stays null
            /// instead of becoming 0.
            /// </summary>
            public class Chunk
            {
                public string Path { get; set; }
                public int VolumeIndex { get; set; }

                public Nullable<long> Offset { get; set; }
                public Nullable<long> Length { get; set; }

                public Chunk()
                {
                }

            }
        }
    }


}
