/*
 * Holds the web client's per-user interface state: a favourite folder list capped at 500 entries,
 * recent files, the layout of each tool window stored as a JSON string, and a Curio selection.
 * Setters raise PropertyChanged only on a real change. Strings are compared ordinally, while lists
 * and CurioInfo are compared by reference. The favourite methods change the list in place and
 * report their outcome through FavouriteFoldersStatus with a localized message instead of
 * throwing. Because of this, those methods raise no PropertyChanged unless AddToFavourites has to
 * create the list. The event uses compare-exchange loops so that concurrent subscribe and
 * unsubscribe calls do not lose handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data
{
    public class SettingsForIrisAnywhereWebClient : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// This cap is checked before the duplicate check, so at 500 entries even an existing path
        /// is reported as over the limit.
        /// </summary>
        public const int MAX_FAVOURITE_FOLDERS_ITEMS = 500;

        /// <summary>
        /// A public field rather than a notifying property, so changing it raises no
        /// PropertyChanged.
        /// </summary>
        public bool FMGridView = false;

        private List<string> _favouriteFolders;
        /// <summary>
        /// Favourite methods add to and remove from this list directly, and those changes raise no
        /// notification.
        /// </summary>
        public List<string> favouriteFolders
        {
            get
            {
                return _favouriteFolders;
            }
            set
            {
                if (object.Equals(_favouriteFolders, value)) return;

                _favouriteFolders = value;
                OnPropertyChanged("favouriteFolders");
            }
        }

        private List<string> _RecentFiles;
        /// <summary>
        /// Compared by reference like favouriteFolders; changing the list's contents does not
        /// notify.
        /// </summary>
        public List<string> RecentFiles
        {
            get
            {
                return _RecentFiles;
            }
            set
            {
                if (object.Equals(_RecentFiles, value)) return;

                _RecentFiles = value;
                OnPropertyChanged("RecentFiles");
            }
        }

        private string _LiveCaptionsTerminalViewerToolWindowInJson;
        public string LiveCaptionsTerminalViewerToolWindowInJson
        {
            get
            {
                return _LiveCaptionsTerminalViewerToolWindowInJson;
            }
            set
            {
                // Ordinal, case-sensitive comparison. Two nulls count as equal, so setting null
                // over null raises nothing, but null versus an empty string does.
                if (string.Equals(_LiveCaptionsTerminalViewerToolWindowInJson, value, StringComparison.Ordinal)) return;

                _LiveCaptionsTerminalViewerToolWindowInJson = value;
                OnPropertyChanged("LiveCaptionsTerminalViewerToolWindowInJson");
            }
        }

        private string _ProjectViewerToolWindowInJson;
        public string ProjectViewerToolWindowInJson
        {
            get
            {
                return _ProjectViewerToolWindowInJson;
            }
            set
            {
                if (string.Equals(_ProjectViewerToolWindowInJson, value, StringComparison.Ordinal)) return;

                _ProjectViewerToolWindowInJson = value;
                OnPropertyChanged("ProjectViewerToolWindowInJson");
            }
        }

        private string _TimelineToolWindowInJson;
        public string TimelineToolWindowInJson
        {
            get
            {
                return _TimelineToolWindowInJson;
            }
            set
            {
                if (string.Equals(_TimelineToolWindowInJson, value, StringComparison.Ordinal)) return;

                _TimelineToolWindowInJson = value;
                OnPropertyChanged("TimelineToolWindowInJson");
            }
        }

        private string _DocumentViewerInJson;
        public string DocumentViewerInJson
        {
            get
            {
                return _DocumentViewerInJson;
            }
            set
            {
                if (string.Equals(_DocumentViewerInJson, value, StringComparison.Ordinal)) return;

                _DocumentViewerInJson = value;
                OnPropertyChanged("DocumentViewerInJson");
            }
        }

        private string _AssetMetadataToolWindowInJson;
        public string AssetMetadataToolWindowInJson
        {
            get
            {
                return _AssetMetadataToolWindowInJson;
            }
            set
            {
                if (string.Equals(_AssetMetadataToolWindowInJson, value, StringComparison.Ordinal)) return;

                _AssetMetadataToolWindowInJson = value;
                OnPropertyChanged("AssetMetadataToolWindowInJson");
            }
        }

        private string _AudioWaveformsToolWindowInJson;
        public string AudioWaveformsToolWindowInJson
        {
            get
            {
                return _AudioWaveformsToolWindowInJson;
            }
            set
            {
                if (string.Equals(_AudioWaveformsToolWindowInJson, value, StringComparison.Ordinal)) return;

                _AudioWaveformsToolWindowInJson = value;
                OnPropertyChanged("AudioWaveformsToolWindowInJson");
            }
        }

        private string _SubtitleViewerInJson;
        public string SubtitleViewerInJson
        {
            get
            {
                return _SubtitleViewerInJson;
            }
            set
            {
                if (string.Equals(_SubtitleViewerInJson, value, StringComparison.Ordinal)) return;

                _SubtitleViewerInJson = value;
                OnPropertyChanged("SubtitleViewerInJson");
            }
        }

        private string _AnnotationsViewerToolWindowInJson;
        public string AnnotationsViewerToolWindowInJson
        {
            get
            {
                return _AnnotationsViewerToolWindowInJson;
            }
            set
            {
                if (string.Equals(_AnnotationsViewerToolWindowInJson, value, StringComparison.Ordinal)) return;

                _AnnotationsViewerToolWindowInJson = value;
                OnPropertyChanged("AnnotationsViewerToolWindowInJson");
            }
        }

        private string _GeneralMessagesViewerToolWindowInJson;
        public string GeneralMessagesViewerToolWindowInJson
        {
            get
            {
                return _GeneralMessagesViewerToolWindowInJson;
            }
            set
            {
                if (string.Equals(_GeneralMessagesViewerToolWindowInJson, value, StringComparison.Ordinal)) return;

                _GeneralMessagesViewerToolWindowInJson = value;
                OnPropertyChanged("GeneralMessagesViewerToolWindowInJson");
            }
        }


        /// <summary>
        /// Has no Equals override, so the Curio setter treats every new instance as a change.
        /// </summary>
        public class CurioInfo
        {
            public string ItemId { get; set; }
            public string SearchParamsInJson { get; set; }
        }

        private CurioInfo _Curio;
        public CurioInfo Curio
        {
            get
            {
                return _Curio;
            }
            set
            {
                if (object.Equals(_Curio, value)) return;

                _Curio = value;
                OnPropertyChanged("Curio");
            }
        }


        /// <summary>
        /// Example: with ["C:\A"] stored, adding "C:\A" fails as already existing. Adding "c:\a"
        /// succeeds because the match is exact and case-sensitive.
        /// </summary>
        public FavouriteFoldersStatus AddToFavourites(string sPath)
        {
            var status = new FavouriteFoldersStatus();
            // Goes through the setter, so creating the list raises PropertyChanged once.
            if (favouriteFolders == null) favouriteFolders = new List<string>();
            if (favouriteFolders.Count >= MAX_FAVOURITE_FOLDERS_ITEMS)
            {
                status.success = false;
                status.errorMessage = resources.Strings.FailedToAddToFavouritesMaxReached;
                return status;
            }

            // String == is an ordinal, case-sensitive match.
            string temp = favouriteFolders.FirstOrDefault(s => { return s == sPath; });
            if (temp == null)
            {
                favouriteFolders.Add(sPath); 
                status.success = true;
            }
            else
            {
                status.success = false;
                status.errorMessage = resources.Strings.FailedToAddToFavouritesAlreadyExists;
            }

            return status;
        }
        /// <summary>
        /// An empty or missing list fails with the same "does not exist" message as a path that is
        /// not found.
        /// </summary>
        public FavouriteFoldersStatus DeleteFromFavourites(string sFolder)
        {
            var status = new FavouriteFoldersStatus();
            if (favouriteFolders == null || favouriteFolders.Count == 0)
            {
                status.success = false;
                status.errorMessage = resources.Strings.FailedToDeleteFromFavouritesDoesNotExist;
                return status;
            }

            string temp = favouriteFolders.FirstOrDefault(s => { return s == sFolder; });
            if (temp == null)
            {
                status.success = false;
                status.errorMessage = resources.Strings.FailedToDeleteFromFavouritesDoesNotExist;
            }
            else
            {
                // RemoveAll drops every matching entry, not just the first one, in case the list
                // holds duplicates.
                favouriteFolders.RemoveAll(s => { return s == sFolder; });
                status.success = true;
            }
            return status;
        }
        /// <summary>
        /// Succeeds if at least one folder was removed. For example, favourites [a,b,c] with
        /// folders [b,x] removes b and reports success without mentioning x.
        /// </summary>
        public FavouriteFoldersStatus DeleteFromFavourites(List<string> folders)
        {
            var fs = new FavouriteFoldersStatus();
            if (favouriteFolders == null || favouriteFolders.Count == 0)
            {
                fs.success = false;
                fs.errorMessage = resources.Strings.FailedToDeleteFromFavouritesDoesNotExist;
                return fs;
            }

            // folders must not be null here, because Contains is called on it for each stored
            // entry.
            var removed = favouriteFolders.RemoveAll(x => { return folders.Contains(x); });
            if (removed == 0)
            {
                fs.success = false;
                fs.errorMessage = resources.Strings.FailedToDeleteFromFavouritesDoesNotExist;
            }
            else
            {
                fs.success = true;
            }
            return fs;
        }




        #region Events
        /// <summary>
        /// Keeps subscriber delegates out of binary serialization of this object.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Custom accessors replace the compiler-generated ones but use the same lock-free pattern.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Reads the current delegate, combines it with the new one, and retries if another
            // thread swapped the field in between.
            add
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                System.ComponentModel.PropertyChangedEventHandler value2;
                do
                {
                    PropertyChanged = this._PropertyChanged;
                    value2 = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(PropertyChanged, value);
                }
                while ((object)System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this._PropertyChanged, value2, PropertyChanged) != (object)PropertyChanged);
            }
            // Delegate.Remove takes out the last matching occurrence; the same retry loop guards
            // against concurrent changes.
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                System.ComponentModel.PropertyChangedEventHandler value2;
                do
                {
                    PropertyChanged = this._PropertyChanged;
                    value2 = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(PropertyChanged, value);
                }
                while ((object)System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this._PropertyChanged, value2, PropertyChanged) != (object)PropertyChanged);
            }
        }
        /// <summary>
        /// Copies the field to a local first, so an unsubscribe on another thread between the null
        /// check and the call cannot cause a null invoke.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = _PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    /// <summary>
    /// Result of a favourite operation. errorMessage is only set when success is false.
    /// </summary>
    public class FavouriteFoldersStatus
    {
        public bool success { get; set; }
        public string errorMessage { get; set; }
    }
}
