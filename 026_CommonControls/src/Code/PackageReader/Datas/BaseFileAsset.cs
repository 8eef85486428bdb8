/*
 * Gives every file-backed package asset a per-instance identifier and a FileInformation object
 * that records the file's path and its check results. Each setter stores a value only when it
 * differs, then raises a change notification. FileInformation listens to its own notifications and
 * passes each property name, with itself, to the player controller singleton. Setting a flag on an
 * asset's fileInformation is therefore enough for the controller to learn of the change, while
 * assigning a value equal to the current one reaches nobody.
 */
namespace CommonControls.Code.PackageReader.Datas
{
    public class BaseFileAsset : BaseAsset
    {
        /// <summary>
        /// The asset uuid is fixed at construction as "Asset_" plus a new GUID. It has no setter
        /// and raises no notification. The nested FileInformation that follows keeps its own,
        /// separate uuid, which can be replaced.
        /// </summary>
        public string uuid { get; } = "Asset_" + System.Guid.NewGuid().ToString(); public class FileInformation : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private string _uuid = "Asset_FileInformation_" + System.Guid.NewGuid().ToString();
            public string uuid
            {
                get
                {
                    return this._uuid;
                }
                set
                {
                    // The comparison is ordinal, so assigning an identical string, or null over
                    // null, returns early with no notification. The controller therefore only
                    // hears of actual changes; the setters below follow the same rule.
                    if (string.Equals(this._uuid, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._uuid = value;
                    OnPropertyChanged("uuid");
                }
            }
            private string _filePath;
            public string filePath
            {
                get
                {
                    return this._filePath;
                }
                set
                {
                    if (string.Equals(this._filePath, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._filePath = value;
                    this.OnPropertyChanged("filePath");
                }
            }
            /// <summary>
            /// This flag and the four below all start false. Field initializers raise no
            /// notification, so the controller hears nothing until a setter actually changes one of
            /// them.
            /// </summary>
            private bool _IsActualFileExist = false;
            public bool IsActualFileExist
            {
                get
                {
                    return this._IsActualFileExist;
                }
                set
                {
                    if (this._IsActualFileExist == value)
                    {
                        return;
                    }
                    this._IsActualFileExist = value;
                    this.OnPropertyChanged("IsActualFileExist");
                }
            }
            private bool _IsFileExistInAssetMap = false;
            public bool IsFileExistInAssetMap
            {
                get
                {
                    return this._IsFileExistInAssetMap;
                }
                set
                {
                    if (this._IsFileExistInAssetMap == value)
                    {
                        return;
                    }
                    this._IsFileExistInAssetMap = value;
                    this.OnPropertyChanged("IsFileExistInAssetMap");
                }
            }
            private bool _IsFileSizeMatched = false;
            public bool IsFileSizeMatched
            {
                get
                {
                    return this._IsFileSizeMatched;
                }
                set
                {
                    if (this._IsFileSizeMatched == value)
                    {
                        return;
                    }
                    this._IsFileSizeMatched = value;
                    this.OnPropertyChanged("IsFileSizeMatched");
                }
            }
            private bool _IsHashValueMatched = false;
            public bool IsHashValueMatched
            {
                get
                {
                    return this._IsHashValueMatched;
                }
                set
                {
                    if (this._IsHashValueMatched == value)
                    {
                        return;
                    }
                    this._IsHashValueMatched = value;
                    this.OnPropertyChanged("IsHashValueMatched");
                }
            }
            private bool _ValidatingHashValue = false;
            public bool ValidatingHashValue
            {
                get
                {
                    return this._ValidatingHashValue;
                }
                set
                {
                    if (this._ValidatingHashValue == value)
                    {
                        return;
                    }
                    this._ValidatingHashValue = value;
                    this.OnPropertyChanged("ValidatingHashValue");
                }
            }            public FileInformation()
            {
                // Removing the handler before adding it keeps at most one subscription of it on
                // this instance.
                this.PropertyChanged -= FileInformation_PropertyChanged;
                this.PropertyChanged += FileInformation_PropertyChanged;
            }

            /// <summary>
            /// Forwards every real property change on this object, by name, to the player
            /// controller. Any exception from fetching the controller or from its handler is
            /// discarded, so a setter here never throws because of the forward.
            /// </summary>
            private void FileInformation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                try
                {
                    CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().OnPackageReaderAssetFileInformationChanged(e.PropertyName, this);
                }
                catch (System.Exception) { }
            }
        }

        private FileInformation _fileInformation;
        public FileInformation fileInformation
        {
            get
            {
                return this._fileInformation;
            }
            set
            {
                // object.Equals makes assigning the same instance, or null over null, a no-op with
                // no notification.
                if (object.Equals(this._fileInformation, value))
                {
                    return;
                }
                this._fileInformation = value;
                this.OnPropertyChanged("fileInformation");
            }
        }

        /// <summary>
        /// Assigning through the setter leaves fileInformation non-null after construction.
        /// CPL.HasNonExistingFiles relies on this when it reads fileInformation on each media
        /// asset.
        /// </summary>
        public BaseFileAsset()
        {
            this.fileInformation = new FileInformation();
        }
    }
}
