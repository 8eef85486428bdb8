/*
 * Keeps one current playlist in step with the player controller and stores it as JSON in a fixed
 * default playlist file. The constructor loads that file, or creates and writes an empty one. It
 * then subscribes to the controller's property, scaling and application-exit events. When the
 * controller's current asset package changes, the manager either marks the matching item as
 * playing or turns the package into a new item, which is appended to the current playlist or
 * starts a new one depending on an app setting. Public methods add, remove, move, play and step
 * through items, load or save-as through file dialogs, and import M3U playlists. The state these
 * share is the current playlist, the isPlaying flags on its items (the flagged item counts as the
 * playing one) and a remembered next item used after the playing item is removed.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.Config;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.resources;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static CommonClass.Data.AssetPackage;
using Newtonsoft.Json.Serialization;
using CommonControls.Code.Playback.Playlist.M3U;
using CommonControls.Code.Playback.Playlist.M3U.Datas;
using IXVELIO.Object;
using System.Security.Cryptography.X509Certificates;

namespace CommonControls.Code.MainPlayer.Playlist
{
    public class PlaylistManager : IXVELIO.ProgramPattern.Singleton<PlaylistManager>, INotifyPropertyChanged
    {
        #region "Constants"

        /// <summary>
        /// Every playlist that becomes current has its path set to DEFAULT_PLAYLIST_FILE, so all
        /// later saves of the current playlist go to this one file, whatever file it was first
        /// loaded from.
        /// </summary>
        public class Paths
        {
            public static string BASE_DIR = ApplicationSettings.Config.Paths.ApplicationSettingsBaseDirectory + @"\Playlist";
            public static string DEFAULT_PLAYLIST_FILE = BASE_DIR + @"\Default.apls";
        }

        /// <summary>
        /// Shared by the open and save-as dialogs. FILE_EXTENSION is a const, so it has its value
        /// here even though it is declared below this static initializer.
        /// </summary>
        public static readonly List<FileDialogExtensions.FD_Filter> FILE_DIALOG_FILTER_PLAYLIST = new List<FileDialogExtensions.FD_Filter>()
        {
            new FileDialogExtensions.FD_Filter()
            {
                description = Strings.Playlist_FileDialogExtensionDescription,
                exts = new List<string>(){FILE_EXTENSION}
            }
        };

        public const string FILE_EXTENSION = ".apls";

        #endregion"

        #region "Event args"

        /// <summary>
        /// Raised when an item that carries a project becomes the playing item, so listeners can
        /// react to that project.
        /// </summary>
        public class PlaylistItemFromProjectChangedEventArgs : EventArgs
        {
            public PersonalProjectDetails project;
        }

        public class PlaylistItemIsPlayingChangedEventArgs : EventArgs
        {
            public Playlist.PlaylistItem playlistItem;
        }

        public class PlaylistItemChangedEventArgs : EventArgs
        {
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor subscribes PlaylistManager_PropertyChanged to this event, so every
        /// change of currentPlaylist also recomputes the controller's loop mode.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //public property data

        public event EventHandler<PlaylistItemFromProjectChangedEventArgs> PlaylistItemFromProjectChanged;

        /// <summary>
        /// Raises the event only when there are subscribers; the arguments are built by the caller.
        /// </summary>
        private void OnPlaylistItemFromProjectChanged(PlaylistItemFromProjectChangedEventArgs args)
        {
            if (PlaylistItemFromProjectChanged != null)
            {
                PlaylistItemFromProjectChanged(this, args);
            }
        }

        public event EventHandler<PlaylistItemIsPlayingChangedEventArgs> PlaylistItemIsPlayingChanged;

        /// <summary>
        /// The argument object is only allocated when someone is subscribed.
        /// </summary>
        private void OnPlaylistItemIsPlayingChanged(Playlist.PlaylistItem item)
        {
            if (PlaylistItemIsPlayingChanged != null)
            {
                PlaylistItemIsPlayingChangedEventArgs args = new PlaylistItemIsPlayingChangedEventArgs()
                {
                    playlistItem = item
                };
                PlaylistItemIsPlayingChanged(this, args);
            }
        }

        public event EventHandler<PlaylistItemChangedEventArgs> PlaylistItemChanged;

        /// <summary>
        /// Raised after the item list or an item's mark in/out changes, so views can refresh. It
        /// carries no data.
        /// </summary>
        private void OnPlaylistItemChanged()
        {
            if (PlaylistItemChanged != null)
            {
                PlaylistItemChangedEventArgs args = new PlaylistItemChangedEventArgs();
                PlaylistItemChanged(this, args);
            }
        }

        private Playlist _currentPlaylist;
        /// <summary>
        /// Assigning an equal value returns early and raises nothing. Appending to the current
        /// playlist reassigns the same object, so callers that need the loop-mode side effect call
        /// HandlePlaylistMode themselves.
        /// </summary>
        public Playlist currentPlaylist
        {
            get { return _currentPlaylist; }
            set
            {
                if (Equals(_currentPlaylist, value)) { return; }
                _currentPlaylist = value;

                OnPropertyChanged("currentPlaylist");
            }
        }

        /// <summary>
        /// Shared by file save/load, PlaylistToJsonString and AssetPackageToPlaylistItem. With
        /// TypeNameHandling.Auto, a $type name is written only where the runtime type differs from
        /// the declared type. On reading, the binder limits which of those names may be turned into
        /// types, and the resolver leaves out members marked JsonIgnoreWhenSaveAsFileAttribute.
        /// </summary>
        private JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new PlaylistSerializationBinder(),
            ContractResolver = new JsonSerializeContractResolver()
        };

        /// <summary>
        /// Set by RemovePlaylistItems when the playing item is removed, and consumed and cleared by
        /// PlayNextPrevious. Next/previous can then continue from where the removed item was, even
        /// though no item is flagged as playing.
        /// </summary>
        private Playlist.PlaylistItem nextItemWhenlastIsPlayingIsRemoved = null;
        /// <summary>
        /// The directory is created first because GetDefaultPlaylist may write a new default file
        /// into it. Assigning currentPlaylist raises PropertyChanged, which runs HandlePlaylistMode
        /// against the controller before this constructor subscribes to the controller's own
        /// events.
        /// </summary>
        public PlaylistManager()
        {
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.BASE_DIR);

            PropertyChanged += PlaylistManager_PropertyChanged;


            //load default playlist

            StateSettings state = ApplicationSettings.StateSettingsManager.Instance.data;
            Playlist defaultPlaylist = null;
            if (defaultPlaylist == null) { defaultPlaylist = GetDefaultPlaylist(); }
            currentPlaylist = defaultPlaylist;

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            axPlayerController.PropertyChanged += AXPlayerController_PropertyChanged;

            axPlayerController.ScalingChanged += axPlayerController_ScalingChanged;

            // The Exit subscription is queued with BeginInvoke, so it only happens once the
            // dispatcher processes it. From then on, the current playlist is written to disk when
            // the application exits.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.Exit += Current_Exit;
                }));
        }

        #region "scaling"

        /// <summary>
        /// Copies the controller's scaled width, height and aspect flag into the playing item, or
        /// clears the item's scaling data when the controller reports no scaling. Nothing is saved
        /// here; the change reaches disk with the next SavePlaylist, at the latest on exit.
        /// </summary>
        private void axPlayerController_ScalingChanged(object sender, EventArgs e)
        {
            var playlistItem = GetCurrentPlaylistItem();
            if (playlistItem == null) { return; }

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (axPlayerController.IsNoScaling)
            {
                playlistItem.scalingData = null;
                return;
            }

            var scalingData = playlistItem.scalingData;
            if (scalingData == null)
            {
                scalingData = new AssetPackage.ScalingData()
                {

                };
                playlistItem.scalingData = scalingData;
            }

            scalingData.width = axPlayerController.ScaledWidth;
            scalingData.height = axPlayerController.ScaledHeight;
            scalingData.keepAspectRatio = axPlayerController.ScaledMaintainAspect;                      
        }

        #endregion

        #region "Event handles"

        private void Current_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            SavePlaylist();
        }

        /// <summary>
        /// Only currentPlaylist is handled: a new playlist can have a different item count, which
        /// affects the loop mode.
        /// </summary>
        private void PlaylistManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "currentPlaylist":
                    HandlePlaylistMode();
                    break;
            }
        }

        /// <summary>
        /// A changed asset package is synced into the playlist first. Then the manager listens to
        /// that package's own property changes. The -= before += keeps a handler from being
        /// attached twice when the same package is reported again.
        /// </summary>
        private void AXPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            switch (e.PropertyName)
            {
                case "currentAssetPackage":
                        UpdateDefaultPlaylistWhenCurrentAssetPackageChanged();
                        if (axPlayerController.currentAssetPackage != null)
                        {
                            axPlayerController.currentAssetPackage.PropertyChanged -= currentAssetPackage_PropertyChanged;
                            axPlayerController.currentAssetPackage.PropertyChanged += currentAssetPackage_PropertyChanged;
                        }
                    
                    break;
                case "playlistMode":
                    HandlePlaylistMode();
                    break;
            }
        }

        /// <summary>
        /// Writes the playing package's mark in, mark out or volume back into the playing playlist
        /// item and saves at once. Mark changes also raise PlaylistItemChanged; volume changes only
        /// save. Nothing happens when no item is flagged as playing.
        /// </summary>
        private void currentAssetPackage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (axPlayerController.currentAssetPackage != null)
            {
                switch (e.PropertyName)
                {
                    case "markIn":
                        Playlist.PlaylistItem item = GetCurrentPlaylistItem();
                        if (item != null)
                        {
                            item.markIn = axPlayerController.currentAssetPackage.markIn;

                            SavePlaylist();

                            OnPlaylistItemChanged();
                        }
                    break;
                    case "markOut":
                        Playlist.PlaylistItem itemOut = GetCurrentPlaylistItem();
                        if (itemOut != null)
                        {
                            itemOut.markOut = axPlayerController.currentAssetPackage.markOut;

                            SavePlaylist();

                            OnPlaylistItemChanged();
                        }
                        break;
                    case "volume":
                        Playlist.PlaylistItem item2 = GetCurrentPlaylistItem();
                        if (item2 != null)
                        {
                            item2.volume = axPlayerController.currentAssetPackage.volume;

                            SavePlaylist();
                        }
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// REPEAT_ONE always loops. REPEAT_ALL loops only when the playlist holds exactly one item,
        /// because PlayNextPrevious cannot wrap in that case: with one item, next gives index 1,
        /// which is &gt;= 1 and wraps to 0, equal to the current index 0, so it returns. The
        /// player's own loop has to repeat it instead. This must be called again whenever the item
        /// count changes.
        /// </summary>
        private void HandlePlaylistMode()
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AXPlayerWrapper.LoopMode loopMode = AXPlayerWrapper.LoopMode.NORMAL;
            if (axPlayerController.playlistMode == AXPlayerWrapper.PlaylistMode.REPEAT_ONE ||
                (axPlayerController.playlistMode == AXPlayerWrapper.PlaylistMode.REPEAT_ALL &&
                currentPlaylist != null &&
                currentPlaylist.datas.Count == 1)
                )
            {
                loopMode = AXPlayerWrapper.LoopMode.LOOP;
            }

            axPlayerController.loopMode = loopMode;
        }

        /// <summary>
        /// In the constructor currentPlaylist is still null, so the file path is taken. If the
        /// default file is missing or cannot be parsed, an empty playlist is written to that path,
        /// replacing whatever was there.
        /// </summary>
        private Playlist GetDefaultPlaylist()
        {
            //if currentPlaylist is default playlist -> use it
            if (currentPlaylist != null && currentPlaylist.IsDefaultPlaylist())
            {
                return currentPlaylist;
            }

            //try to load default playlist file
            Playlist playlist = LoadPlaylistByFilePath(Paths.DEFAULT_PLAYLIST_FILE);
            if (playlist == null)
            {
                playlist = new Playlist()
                {
                    path = Paths.DEFAULT_PLAYLIST_FILE
                };
                //if can't load -> create new one                
                SavePlaylist(playlist);
            }

            return playlist;
        }

        /// <summary>
        /// The loaded playlist is re-pointed at the default file and saved there before it becomes
        /// current. The chosen file therefore serves only as a source and is not written by later
        /// edits. On failure, a message box is shown in GUI mode only; otherwise the call returns
        /// silently.
        /// </summary>
        private void LoadPlaylistByFilePathToCurrent(string filepath)
        {
            Playlist playlist = LoadPlaylistByFilePath(filepath);
            if (playlist == null)
            {
                //notify error...
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(Strings.Playlist_LoadPlaylistNotValid_MessageBoxContent,
                        Strings.Playlist_LoadPlaylistNotValid_MessageBoxTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }

                return;
            }

            playlist.path = Paths.DEFAULT_PLAYLIST_FILE;

            SavePlaylist(playlist);

            currentPlaylist = playlist;
        }

        /// <summary>
        /// Returns null when the file is missing or when reading or deserializing throws, which
        /// includes types rejected by the binder. JSON text "null" deserializes to null, so setting
        /// path throws and is caught, also giving null. The path stored in the file is replaced
        /// with the path the file was actually read from.
        /// </summary>
        private Playlist LoadPlaylistByFilePath(string filepath)
        {
            if (!File.Exists(filepath))
            {
                return null;
            }

            //restore saved playlist
            try
            {
                Playlist loadplaylist = JsonConvert.DeserializeObject<Playlist>(File.ReadAllText(filepath), jsonSerializerSettings);


                loadplaylist.path = filepath;

                return loadplaylist;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Consulted only for $type names found in the JSON. A name whose type is not allowed makes
        /// deserialization throw, and LoadPlaylistByFilePath turns that into a null result.
        /// </summary>
        private class PlaylistSerializationBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                if (!IsPlaylistType(type))
                {
                    throw new JsonSerializationException("Type is not allowed in a playlist: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Allowed types are primitives, string, types from the three assemblies in
            /// IsPlaylistAssembly, arrays of allowed types, and closed generic types whose
            /// definition comes from those assemblies or System.Collections.Generic /
            /// System.Collections.ObjectModel and whose every type argument is allowed. For
            /// example, List&lt;PlaylistItem&gt; passes, while List&lt;object&gt; fails because
            /// object is neither primitive, string nor from those assemblies. A null type is
            /// rejected.
            /// </summary>
            private static bool IsPlaylistType(Type type)
            {
                if (type == null) { return false; }
                // Arrays are judged by their element type, recursively, so jagged arrays are
                // checked down to the innermost element.
                if (type.IsArray) { return IsPlaylistType(type.GetElementType()); }
                // Open generic definitions skip this branch and are judged by the final check on
                // their own assembly.
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    bool definitionAllowed = IsPlaylistAssembly(definition.Assembly) ||
                        definition.Namespace == "System.Collections.Generic" ||
                        definition.Namespace == "System.Collections.ObjectModel";
                    return definitionAllowed && type.GetGenericArguments().All(IsPlaylistType);
                }
                return type.IsPrimitive || type == typeof(string) || IsPlaylistAssembly(type.Assembly);
            }

            private static bool IsPlaylistAssembly(Assembly assembly)
            {
                // Allows types from the assemblies that define Playlist, AssetPackage and
                // PersonalProjectDetails; the assemblies are compared as objects, not by name.
                return assembly == typeof(Playlist).Assembly ||
                    assembly == typeof(AssetPackage).Assembly ||
                    assembly == typeof(PersonalProjectDetails).Assembly;
            }
        }

        /// <summary>
        /// Attributes are looked up with inheritance, and any match makes the property never
        /// serialize. Because AssetPackageToPlaylistItem uses the same settings, such members are
        /// also not copied into new playlist items. ShouldSerialize only affects writing; a value
        /// already present in the JSON is still read.
        /// </summary>
        private class JsonSerializeContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);

                object[] attributes = member.GetCustomAttributes(typeof(JsonIgnoreWhenSaveAsFileAttribute), true);

                if (attributes.Length > 0)
                {
                    property.ShouldSerialize = instance =>
                    {
                        return false;
                    };
                }

                return property;
            }
        }


        /// <summary>
        /// Copies the package by serializing it and deserializing the JSON as a PlaylistItem, so
        /// the item gets its own copy of the members that match by name and are not excluded by the
        /// resolver. The description is the first image sequence's folder name (empty if there is
        /// none), the stream URL, or the first video's file name without extension. The last case
        /// needs at least one video, since First() throws on an empty list. A missing volume is
        /// filled from the controller, and the original package is kept in externalData.
        /// </summary>
        private Playlist.PlaylistItem AssetPackageToPlaylistItem(AssetPackage assetPackage)
        {
            var json = JsonConvert.SerializeObject(assetPackage,Formatting.None, jsonSerializerSettings);            

            Playlist.PlaylistItem playItem = JsonConvert.DeserializeObject<Playlist.PlaylistItem>(json,jsonSerializerSettings);

            //Generate description
            string description = "";


            if (assetPackage.isImageSequence)
            {
                //get the first image sequence                
                AssetPackage.ImageSequenceAsset lastImageSequence = assetPackage.imageSequences?.FirstOrDefault();
                if (lastImageSequence != null)
                {
                    description = DirectoryHelper.GetFolderName(lastImageSequence.dirPath);
                }

            }
            else if(assetPackage.isNetworkStream)
            {
                description = assetPackage.networkStream.Url;
            }
            else
            {
                //get description from the first video
                description = Path.GetFileNameWithoutExtension( assetPackage.videos.First().path);
            }

            playItem.description = description;

            if(playItem.volume == null)
            {
                playItem.volume = AXPlayerController.Instance().volume;
            }
            
            playItem.externalData.originAssetPackage = assetPackage;

            return playItem;
        }

        /// <summary>
        /// A package that Play loaded already points at its own playlist item (Play sets
        /// item.playlistItem to the item), so it is found here and only flagged, announced and, if
        /// it lacks a volume, given one and saved. Any other package becomes a new item. That item
        /// either goes at the end of the current playlist or starts a fresh playlist at the default
        /// path, which replaces the old one on disk.
        /// </summary>
        private void UpdateDefaultPlaylistWhenCurrentAssetPackageChanged()
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AssetPackage assetPackage = axPlayerController.currentAssetPackage;
            if (assetPackage == null) { return; }

            //if playing item is in playlist -> set playing and return
            if (currentPlaylist != null &&
                assetPackage.playlistItem != null)
            {
                // Matching uses == against the package's playlistItem, so it only succeeds for an
                // item taken from the current playlist, not for an equal-looking copy.
                Playlist.PlaylistItem foundItem = currentPlaylist.datas.FirstOrDefault(d => d == assetPackage.playlistItem);
                if (foundItem != null)
                {
                    foundItem.isPlaying = true;
                    OnPlaylistItemIsPlayingChanged(foundItem);

                    if(foundItem.volume == null)
                    {
                        foundItem.volume = axPlayerController.volume;

                        SavePlaylist();
                    }

                    PersonalProjectDetails detail = foundItem.externalData.project;
                    if (detail != null)
                    {
                        OnPlaylistItemFromProjectChanged(new PlaylistItemFromProjectChangedEventArgs()
                        { project = detail });
                    }

                    return;
                }
            }

            Playlist.PlaylistItem playItem = AssetPackageToPlaylistItem(assetPackage);

            // in all case, playing one should always be the last one, force to play
            playItem.isPlaying = true;

            AppSettings.Playlist.PlaylistActionWhenOpenFile playlistActionWhenOpenFile =
                AppSettingsManager.Instance.data.playlist.playlistActionWhenOpenFile;
            Playlist playlist = null;

            bool toAppendItemToCurrent = false;
            // Default starts a new playlist and AppendFile appends. PromptToAppendFile asks Yes/No
            // only in GUI mode; outside GUI mode, or on No, a new playlist is started. Unknown
            // values also start a new one.
            switch (playlistActionWhenOpenFile)
            {
                case AppSettings.Playlist.PlaylistActionWhenOpenFile.Default:
                    toAppendItemToCurrent = false;
                    break;
                case AppSettings.Playlist.PlaylistActionWhenOpenFile.AppendFile:
                    toAppendItemToCurrent = true;
                    break;
                case AppSettings.Playlist.PlaylistActionWhenOpenFile.PromptToAppendFile:

                    if (AXPlayerController.Instance().isGUIMode())
                    {

                        MessageBoxResult reval = MessageBox.Show(axPlayerController.mainWindowAsOwner,
                            Strings.PlaylistActionWhenOpenFile_PromptToAppendFile_MessageBoxContent,
                            Strings.PlaylistActionWhenOpenFile_PromptToAppendFile_MessageBoxTitle,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);

                        if (AXPlayerController.Instance().isGUIMode() &&
                            reval == MessageBoxResult.Yes)
                        {
                            toAppendItemToCurrent = true;
                        }
                    }

                    break;
                default:
                    break;
            }

            // When appending, every existing flag is cleared so the new last item is the only one
            // marked as playing.
            if (toAppendItemToCurrent)
            {
                playlist = currentPlaylist;
                playlist.datas.ForEach(d =>
                {
                    d.isPlaying = false;
                });//set all playing to false
            }
            else
            {
                playlist = new Playlist()
                {
                    path = Paths.DEFAULT_PLAYLIST_FILE
                };
            }

            playlist.datas.Add(playItem);

            // The playlist is written before it becomes current, so the file already holds the new
            // item when listeners of currentPlaylist react.
            SavePlaylist(playlist);

            currentPlaylist = playlist;

            // Appending keeps the same reference, so the assignment raises nothing and the loop
            // mode is applied here.
            if (toAppendItemToCurrent) { HandlePlaylistMode(); }
        }

        /// <summary>
        /// The playing item's index is the starting point. If none is flagged, the item remembered
        /// at removal is used, minus one: "next" then lands on that item. Example: [A,B,C] with B
        /// playing; removing B remembers C, leaving [A,C]; C is at 1, so currentIndex is 0 and next
        /// plays index 1, C. If the remembered item is gone too, FindIndex gives -1, the start is
        /// -2, and the call returns without clearing the memory.
        /// </summary>
        private void PlayNextPrevious(bool isPrevious = false)
        {
            int currentIndex = currentPlaylist.datas.FindIndex(c => c.isPlaying);
            if (currentIndex < 0)
            {
                if (nextItemWhenlastIsPlayingIsRemoved == null) { return; }
                currentIndex = currentPlaylist.datas.FindIndex(c => c == nextItemWhenlastIsPlayingIsRemoved) - 1;
                if (currentIndex < -1) { return; }
                nextItemWhenlastIsPlayingIsRemoved = null;
            }                

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            ObservableCollection<Playlist.PlaylistItem> items = currentPlaylist.datas;

            int newIndex;

            // Moving past either end stops unless the mode is REPEAT_ALL, which wraps to the first
            // or the last item. From a start of -1, previous gives -2 and so wraps to the last
            // item under REPEAT_ALL.
            if (!isPrevious)
            {
                newIndex = currentIndex + 1;
                if (newIndex >= items.Count)
                {
                    if (axPlayerController.playlistMode != AXPlayerWrapper.PlaylistMode.REPEAT_ALL)
                    {
                        return;
                    }
                    newIndex = 0;
                }
            }
            else
            {
                newIndex = currentIndex - 1;
                if (newIndex < 0)
                {
                    if (axPlayerController.playlistMode != AXPlayerWrapper.PlaylistMode.REPEAT_ALL)
                    {
                        return;
                    }
                    newIndex = items.Count - 1;
                }
            }

            // Only true for a one-item playlist that wrapped; that case is left to the LOOP mode
            // set by HandlePlaylistMode.
            if (currentIndex == newIndex) { return; }

            Play(currentPlaylist.datas[newIndex]);
        }

        /// <summary>
        /// The first item flagged as playing, or null when none is flagged.
        /// </summary>
        private Playlist.PlaylistItem GetCurrentPlaylistItem()
        {
            return currentPlaylist.datas.FirstOrDefault(d => d.isPlaying);
        }

        /// <summary>
        /// The clone is written to the new path, but currentPlaylist keeps its default path, so
        /// later edits keep going to the default file and not to the saved-as copy.
        /// </summary>
        private void SaveAs(string newPath)
        {
            Playlist newPlaylist = currentPlaylist.Clone();//create clone
            newPlaylist.path = newPath;

            SavePlaylist(newPlaylist);
        }

        /// <summary>
        /// Serializes with the shared settings, so members marked JsonIgnoreWhenSaveAsFileAttribute
        /// are left out and $type names appear only where a runtime type differs from the declared
        /// one.
        /// </summary>
        public string PlaylistToJsonString(Playlist playlist)
        {
            return JsonConvert.SerializeObject(playlist, Formatting.None, jsonSerializerSettings);
        }

        /// <summary>
        /// Writes the whole playlist synchronously, replacing the file at playlist.path. Without an
        /// argument it writes the current playlist.
        /// </summary>
        public void SavePlaylist(Playlist playlist = null)
        {
            if (playlist == null) { playlist = currentPlaylist; }

            File.WriteAllText(playlist.path, PlaylistToJsonString(playlist));
        }

        /// <summary>
        /// The item is added on the dispatcher thread with a blocking Invoke, so the save that
        /// follows already includes it. Loop mode is recomputed because the count changed; for
        /// example, going from one to two items under REPEAT_ALL turns LOOP off.
        /// </summary>
        private void AddPlaylistItem(Playlist.PlaylistItem playlistItem)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            currentPlaylist.datas.Add(playlistItem);
        }));



            SavePlaylist();

            HandlePlaylistMode();

            OnPlaylistItemChanged();
        }

        public void AddPlaylistItem(AssetPackage assetPackage)
        {
            Playlist.PlaylistItem playItem = AssetPackageToPlaylistItem(assetPackage);

            AddPlaylistItem(playItem);
        }

        public void AddPlaylistItemFromProject(PersonalProjectDetails project)
        {
            AddPlaylistItemFromProjects(new[] { project });
        }

        /// <summary>
        /// Each project becomes one item carrying that project. Every item goes through
        /// AddPlaylistItem on its own, so N projects mean N saves and N PlaylistItemChanged events.
        /// Count() runs over the sequence once before foreach runs over it again.
        /// </summary>
        public void AddPlaylistItemFromProjects(IEnumerable<PersonalProjectDetails> projects)
        {
            if (projects == null) { return; }
            if (projects.Count() <= 0) { return; }

            //convert projects packages to play items
            foreach (PersonalProjectDetails d in projects)
            {
                var playItem = AssetPackageToPlaylistItem(d.assets);
                playItem.externalData.project = d;//attach project to play item

                AddPlaylistItem(playItem);
            }
        }

        /// <summary>
        /// Returns true whenever the package's linked playlist item is an item of the current
        /// playlist; whether that item carries a project is not checked.
        /// </summary>
        public bool IsPlaylistItemFromProject(AssetPackage assetPackage)
        {
            if (currentPlaylist == null) { return false; }
            if (currentPlaylist.datas == null) { return false; }
            if (currentPlaylist.datas.Count <= 0) { return false; }

            if (assetPackage.playlistItem == null) { return false; }

            //find the item project
            return currentPlaylist.datas.Any(d => d == assetPackage.playlistItem);
        }

        /// <summary>
        /// Uuids with no matching item are ignored; nothing happens when none match.
        /// </summary>
        public void RemovePlaylistItems(List<string> playlistItemsUuid)
        {
            if (currentPlaylist == null) { return; }
            if (currentPlaylist.datas.IsNullOrEmpty()) { return; }
            if (playlistItemsUuid.IsNullOrEmpty()) { return; }

            List<Playlist.PlaylistItem> items = currentPlaylist.datas.Where(d => playlistItemsUuid.Contains(d.uuid)).ToList();
            if (items.IsNullOrEmpty()) { return; }

            RemovePlaylistItems(items);
        }

        /// <summary>
        /// Before anything is removed, if a removed item is playing, this searches forward from it,
        /// wrapping around, for the first item that is not being removed. Example: [A,B,C,D]
        /// removing B and C with B playing: index 2 is C (removed), index 3 is D (kept), so D is
        /// remembered for PlayNextPrevious. With a one-item list the search wraps straight back to
        /// the start, and nothing is remembered.
        /// </summary>
        public void RemovePlaylistItems(List<Playlist.PlaylistItem> items)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //redirectPlayingItemIfTheLastIsRemoved
                Playlist.PlaylistItem playingItem = items.FirstOrDefault(item => item.isPlaying);
                if (playingItem != null)//if playing is null, there is nothing to do for this section
                {
                    int currentIndex = currentPlaylist.datas.FindIndex(item => item == playingItem);

                    int tempIndex = currentIndex;
                    Playlist.PlaylistItem nextPlaylistItem = null;
                    while (currentIndex >= 0)
                    {
                        tempIndex++;
                        if (tempIndex >= currentPlaylist.datas.Count) { tempIndex = 0; }
                        if (tempIndex == currentIndex) break;

                        nextPlaylistItem = currentPlaylist.datas[tempIndex];

                        
                        // When every other item is being removed too, the search ends on its
                        // return to the start, and the last item examined is remembered even
                        // though it is removed. PlayNextPrevious then cannot find it and does
                        // nothing.
                        if (!items.Contains(nextPlaylistItem)) { break; }
                    }

                    if (nextPlaylistItem != null)
                    {
                        nextItemWhenlastIsPlayingIsRemoved = nextPlaylistItem;
                    }
                }

                // remove
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    currentPlaylist.datas.Remove(items[i]);
                }

            }));

            SavePlaylist();

            HandlePlaylistMode();

            OnPlaylistItemChanged();
        }

        /// <summary>
        /// Items are collected in playlist order, not in the order of the uuid list.
        /// </summary>
        public void MoveItems(List<string> playlistItemsUuid, bool isMoveDown = false)
        {           

            List<Playlist.PlaylistItem> items = currentPlaylist.datas.Where(d => playlistItemsUuid.Contains(d.uuid)).ToList();
            if (items.IsNullOrEmpty()) { return; }

            MoveItems(items, isMoveDown);
        }

        /// <summary>
        /// The reordering runs on the dispatcher thread and blocks until done, so the save sees the
        /// new order. The count is unchanged, so loop mode is not recomputed.
        /// </summary>
        public void MoveItems(List<Playlist.PlaylistItem> items, bool isMoveDown = false)
        {
            if (currentPlaylist == null) { return; }
            if (currentPlaylist.datas.IsNullOrEmpty()) { return; }
            if (items.IsNullOrEmpty()) { return; }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                items.MoveItemsInTargetObservableCollection<Playlist.PlaylistItem>(currentPlaylist.datas, isMoveDown, null);
            }));



            SavePlaylist();

            OnPlaylistItemChanged();
        }

        public bool CurrentPlaylistIsEmpty()
        {
            return currentPlaylist.datas.Count <= 0;
        }

        /// <summary>
        /// Plays the flagged item, or the first item when none is flagged; an empty playlist does
        /// nothing.
        /// </summary>
        public void PlayCurrent()
        {
            Playlist.PlaylistItem item = GetCurrentPlaylistItem();
            if (item == null)
            {
                item = currentPlaylist.datas.FirstOrDefault();
            }
            if (item == null)
            {
                return;
            }

            Play(item);
        }

        /// <summary>
        /// Only this item ends up flagged. It is linked to itself through playlistItem, so when the
        /// controller reports it as the current package,
        /// UpdateDefaultPlaylistWhenCurrentAssetPackageChanged finds it instead of adding a
        /// duplicate. The flags are not saved here, and loading runs on the dispatcher thread.
        /// </summary>
        public void Play(Playlist.PlaylistItem playlistItem)
        {
            currentPlaylist.datas.ForEach(d =>
            {
                d.isPlaying = false;
            });//reset all isPlaying to false;

            playlistItem.isPlaying = true;

            playlistItem.playlistItem = playlistItem;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                AXPlayerController.Instance().Load(playlistItem);
            }));
        }

        /// <summary>
        /// Unknown uuids, or a missing or empty playlist, do nothing.
        /// </summary>
        public void Play(string playlistItemUuid)
        {
            if (currentPlaylist == null) { return; }
            if (currentPlaylist.datas.IsNullOrEmpty()) { return; }

            Playlist.PlaylistItem playlistItem = currentPlaylist.datas.FirstOrDefault(d => d.uuid == playlistItemUuid);
            if (playlistItem == null) { return; }

            Play(playlistItem);
        }

        public void PlayNext()
        {
            PlayNextPrevious();
        }

        public void PlayPrevious()
        {
            PlayNextPrevious(true);
        }

        /// <summary>
        /// Saves the now empty playlist and notifies views; loop mode is left as it was.
        /// </summary>
        public void ClearItems()
        {
            if (currentPlaylist == null) { return; }
            if (currentPlaylist.datas.IsNullOrEmpty()) { return; }

            currentPlaylist.datas.Clear();

            SavePlaylist();

            OnPlaylistItemChanged();
        }

        #region "open/load playlist"

        /// <summary>
        /// The file is loaded only when the dialog returns true, which means the user confirmed a
        /// file.
        /// </summary>
        public void OpenLoadPlaylistDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.SetFilters(FILE_DIALOG_FILTER_PLAYLIST);

            if (openFileDialog.ShowDialogWithoutException() == true)
            {
                string path = openFileDialog.FileName;

                LoadPlaylistByFilePathToCurrent(path);
            }
        }

        /// <summary>
        /// The suggested name is the current playlist's file name, which is normally that of the
        /// default file.
        /// </summary>
        public void OpenSaveAsDialog()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.SetFilters(FILE_DIALOG_FILTER_PLAYLIST);
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(currentPlaylist.path);

            if (saveFileDialog.ShowDialogWithoutException() == true)
            {
                string path = saveFileDialog.FileName;

                SaveAs(path);
            }
        }


        #endregion

        #region "M3U"

        /// <summary>
        /// On a successful parse, the converted items form a new playlist at the default path. On
        /// the dispatcher thread the Playlist panel is shown, the file is added to recent files,
        /// the first item is loaded and flagged, and the items are added. The file is written
        /// outside that Invoke, and only then does the playlist become current. If nothing
        /// converts, or parsing fails, a message is shown in GUI mode only and the current playlist
        /// stays.
        /// </summary>
        public void OpenM3UPlaylist(string filepath)
        {
            AXPlayerController pc = AXPlayerController.Instance();

            //load & parse file            
            M3UReader.ParseResult rs = M3UReader.LoadM3Ufile(filepath);
            if (rs.status == M3UReader.ParseResult.ParseStatus.SUCCESS)
            {
                //convert
                List<Playlist.PlaylistItem> items = ConvertM3UToPlayistItems(rs.m3u);
                if (items.IsNullOrEmpty())
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(
                            Strings.OpenM3U_NoSupportedItems_MessageBoxContent,
                            Strings.OpenM3U_NoSupportedItems_MessageBoxTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                    return;
                }


                Playlist playlist = new Playlist()
                {
                    path = PlaylistManager.Paths.DEFAULT_PLAYLIST_FILE
                };

                //start play and show the playlist
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    //show
                    MainDockingManager.Instance().ShowPanel(MainDockingManager.AppDockPanel.PanelID.Playlist);

                    pc.RecentFiles_Add(rs.m3u.filepath);//add recent item

                    //play
                    Playlist.PlaylistItem firstItem = items.First();

                    AXPlayerController axPlayerController = AXPlayerController.Instance();

                    axPlayerController.Load(firstItem);

                    firstItem.isPlaying = true;

                    //add items to playlist
                    playlist.datas.AddRange(items);

                }));

                SavePlaylist(playlist);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    currentPlaylist = playlist;
                }));
            }
            else
            {
                string messageContent = "";
                if (!rs.errMsgs.IsNullOrEmpty())
                {
                    // Each parser message goes on its own line after a leading newline; with no
                    // messages, the status name is shown instead.
                    messageContent = Environment.NewLine+rs.errMsgs.sJoin(Environment.NewLine);
                }
                else
                {
                    messageContent = rs.status.ToString();
                }
                string messageInfo = String.Format(Strings.OpenM3U_ParseError_MessageBoxContent_StringFormat, messageContent);

                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(
                        messageInfo,
                        Strings.OpenM3U_ParseError_MessageBoxTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }

                return;
            }
            
        }

        #region "convert"

        private Playlist.PlaylistItem ConvertM3UToPlaylistItem(M3U m3u, string extended_description = null)
        {
            if (m3u == null) { return null; };

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            string path = m3u.filepath;

            Playlist.PlaylistItem playlistItem = new Playlist.PlaylistItem();

            playlistItem.type = AssetPackage.Type.M3U8;

            axPlayerController.ApplyStateSettingsToAssetPackage(playlistItem);

            playlistItem.enableEmbeddedAudio = true;
            playlistItem.enableEmbeddedSubtitle = true;
            playlistItem.enableSubtitlePreProcessing = true;
            playlistItem.enableSubtitlesDeepScan = false;
            playlistItem.enableSubtitlePreProcessingForVideoSourceFile = false;

            playlistItem.videos.Add(new CommonClass.Data.AssetPackage.VideoAsset() { path = path });

            string dirName = Path.GetFileName(Path.GetDirectoryName(path));

            string description = Path.Combine(dirName, Path.GetFileName(path));
            if (!extended_description.IsNullOrEmpty(false))
            {
                description = String.Format("{0} {1}", description, extended_description);
            }

            playlistItem.description = description;

            return playlistItem;
        }

        /// <summary>
        /// Maps one rendition to a SubtitleAsset that points at its own rendition playlist file and
        /// keeps its language, name and selection flags. The same mapping also serves audio
        /// renditions, which are wrapped in an AudioChannel.
        /// </summary>
        private AssetPackage.SubtitleAsset ConverM3U8MediaToAsset(M3U.Media media)
        {
            return new AssetPackage.SubtitleAsset()
            {
                path = media.renditionPlaylist.filepath,
                lang = media.language,
                m3u8Data = new Asset.M3U8Data()
                {
                    name = media.name,
                    isAutoSelect = media.isAutoSelect,
                    isDefault = media.isDefault,
                    isForced = media.isForced
                }
            };
        }


        /// <summary>
        /// A master playlist (one with stream-info entries) gives one item per variant that has a
        /// rendition playlist. A playlist with media segments only gives a single item for itself.
        /// Anything else gives an empty list, which OpenM3UPlaylist reports as having no supported
        /// items.
        /// </summary>
        public List<Playlist.PlaylistItem> ConvertM3UToPlayistItems(M3U m3u)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            List<Playlist.PlaylistItem> playItems = new List<Playlist.PlaylistItem>();

            string extendedParentDirPath = Path.GetDirectoryName(m3u.filepath);

            if (!m3u.streamINFs.IsNullOrEmpty())
            {
                //variant stream
                foreach (var streamINF in m3u.streamINFs)
                {
                    if (streamINF.renditionPlaylist != null)
                    {
                        var audioGroupID = streamINF.audio;
                        

                        //convert external .m3u8 file to playlist item
                        M3U byM3u = streamINF.renditionPlaylist;
                        Playlist.PlaylistItem playItem = null;
                        Dictionary<string, string> extended_description_embeded = new Dictionary<string, string>();
                       
                        // Bandwidth and frame rate are always included; the other fields only when
                        // not blank. Example: bandwidth 1280000, resolution "1280x720", frame rate
                        // 30 and nothing else gives "@bandwidth=1280000, resolution=1280x720,
                        // framerate=30".
                        extended_description_embeded.Add("bandwidth", streamINF.bandwidth.ToString());

                        if (!streamINF.resolution.IsNullOrEmpty(true)) { extended_description_embeded.Add("resolution", streamINF.resolution.Trim()); }

                        extended_description_embeded.Add("framerate", streamINF.framerate.ToString());

                        if (!streamINF.codecs.IsNullOrEmpty(true)) { extended_description_embeded.Add("codes", streamINF.codecs.Trim()); }

                        if (!streamINF.videoRange.IsNullOrEmpty(true)) { extended_description_embeded.Add("video range", streamINF.videoRange.Trim()); }

                        if (!audioGroupID.IsNullOrEmpty(true)) { extended_description_embeded.Add("audio", audioGroupID.Trim()); }

                        string extended_description = extended_description_embeded.Select(dt => dt.Key + "=" + dt.Value).sJoin(", ").Trim();
                        if (!extended_description.IsNullOrEmpty(false)) { extended_description = "@" + extended_description; }

                        playItem = ConvertM3UToPlaylistItem(byM3u, extended_description);

                        //audio
                        IEnumerable<M3U.Media> audioGroup = m3u.medias.Where(m => m.type == M3U.Media.Type.AUDIO && m.groupID == audioGroupID);
                        // A non-empty group replaces the embedded audio: existing channels are
                        // cleared and embedded audio is turned off, even if none of the group's
                        // entries has a rendition playlist to add.
                        if (!audioGroup.IsNullOrEmpty())
                        {
                            playItem.audioChannels.Clear();
                            playItem.enableEmbeddedAudio = false;
                        }
                        foreach (var media in audioGroup)
                        {
                            //convert
                            if (media.renditionPlaylist != null)
                            {
                                // Each audio rendition becomes its own channel holding a single
                                // asset.
                                AssetPackage.AudioChannel ac = new AssetPackage.AudioChannel()
                                {
                                    audios = new ObservableCollection<Asset>()
                                {
                                    this.ConverM3U8MediaToAsset(media)
                                }
                                };
                                playItem.audioChannels.Add(ac);
                            }
                        }

                        //subtitle
                        var subtitleGroupID = streamINF.subtitles;
                        // Subtitle renditions are matched the same way, by the variant's subtitles
                        // group id.
                        IEnumerable<M3U.Media> subtitleGroup = m3u.medias.Where(m => m.type == M3U.Media.Type.SUBTITLES && m.groupID == subtitleGroupID);
                        if (!subtitleGroup.IsNullOrEmpty()) { playItem.enableEmbeddedSubtitle = true; }

                        foreach (var media in subtitleGroup)
                        {
                            //convert
                            if (media.renditionPlaylist != null)
                            {
                                AssetPackage.SubtitleAsset subtitle = this.ConverM3U8MediaToAsset(media);
                                playItem.subtitles.Add(subtitle);
                            }
                        }

                        // Always true here, since the rendition playlist was checked above and
                        // ConvertM3UToPlaylistItem only returns null for a null input.
                        if (playItem != null) { playItems.Add(playItem); }
                    }
                }
            }
            else if (!m3u.mediaSegments.IsNullOrEmpty())
            {
                //playing m3u8 as new stream
                Playlist.PlaylistItem playItem = ConvertM3UToPlaylistItem(m3u);

                if (playItem != null) { playItems.Add(playItem); }
            }

            return playItems;
        }

        #endregion

        #endregion


    }
}
