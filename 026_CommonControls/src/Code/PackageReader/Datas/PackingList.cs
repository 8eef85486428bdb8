/*
 * Holds a packing list: the path of its file and a list of entries, each carrying an id, a hash, a
 * size and a type. It derives from BaseAsset rather than BaseFileAsset, so it has no
 * FileInformation or asset uuid of its own.
 */
using System.Collections.Generic;

namespace CommonControls.Code.PackageReader.Datas
{
    public class PackingList : BaseAsset
    {
        private string _filePath;
        public string filePath
        {
            get
            {
                return this._filePath;
            }
            set
            {
                // The two-string overload of string.Equals already compares ordinally, which
                // matches the explicit ordinal checks in the other setters.
                if (string.Equals(this._filePath, value))
                {
                    return;
                }
                this._filePath = value;
                this.OnPropertyChanged("filePath");
            }
        }
        private List<PackingAsset> _assetList;
        public List<PackingAsset> AssetList
        {
            get
            {
                return this._assetList;
            }
            set
            {
                if (object.Equals(this._assetList, value))
                {
                    return;
                }
                this._assetList = value;
                this.OnPropertyChanged("AssetList");
            }
        }

        /// <summary>
        /// AssetList starts empty, not null, so entries can be added at once. Replacing it with
        /// another list notifies; setting the same list again does not.
        /// </summary>
        public PackingList()
        {
            this.AssetList = new List<PackingAsset>();
        }

        /// <summary>
        /// One entry of the list. Its setters follow the same compare-then-notify rule as the outer
        /// class.
        /// </summary>
        public class PackingAsset : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private string _id;
            public string Id
            {
                get
                {
                    return this._id;
                }
                set
                {
                    if (string.Equals(this._id, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
            private string _hash;
            public string Hash
            {
                get
                {
                    return this._hash;
                }
                set
                {
                    // Hash is compared ordinally, so a value that differs only in letter case
                    // counts as a change and notifies.
                    if (string.Equals(this._hash, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._hash = value;
                    this.OnPropertyChanged("Hash");
                }
            }
            /// <summary>
            /// Size starts at 0 and accepts any long, including negative values.
            /// </summary>
            private long _size = 0;
            public long Size
            {
                get
                {
                    return this._size;
                }
                set
                {
                    if (this._size == value)
                    {
                        return;
                    }
                    this._size = value;
                    this.OnPropertyChanged("Size");
                }
            }
            private string _type;
            public string Type
            {
                get
                {
                    return this._type;
                }
                set
                {
                    if (string.Equals(this._type, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._type = value;
                    this.OnPropertyChanged("Type");
                }
            }

            public PackingAsset()
            {

            }
        }

    }
}
