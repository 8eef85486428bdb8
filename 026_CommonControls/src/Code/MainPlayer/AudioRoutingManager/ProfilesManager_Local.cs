/*
 * Keeps audio routing profiles as JSON files on disk: one default profile file and a folder of
 * named profiles. The profiles collection is filled from disk on first access, and Save and Delete
 * then keep it in step with the files, so bound views see additions, replacements and removals.
 * Save writes the file before it touches the collection, and the default file is written but never
 * listed. New or updated profiles take their settings from the owning routing manager's current
 * state, and Load hands a clone of a listed profile back to that manager.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace CommonControls.Code.MainPlayer.AudioRoutingManager
{
    public class ProfilesManager_Local : INotifyPropertyChanged
    {
        public const string FILE_EXTENSION = ".json";
        /// <summary>
        /// File dialog filter offering only the .json extension, under a localized description.
        /// </summary>
        public static readonly List<IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter> FILE_DIALOG_FILTER = new List<IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter>
        {
            new IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter()
            {
                description = CommonControls.resources.Strings.Playlist_FileDialogExtensionDescription,
                exts = new List<string>
                {
                    FILE_EXTENSION,
                },
            },
        };

        public class Paths
        {
            /// <summary>
            /// All paths hang off the application settings base directory and are computed once,
            /// when the nested type is first used.
            /// </summary>
            public static string BASE_DIR = System.IO.Path.Combine(Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationSettingsBaseDirectory, "AudioRoutingSettings");
            public static string DEFAULT_FILE = System.IO.Path.Combine(Paths.BASE_DIR, "Default.json");
            public static string LOCAL_PROFILES_DIR = System.IO.Path.Combine(Paths.BASE_DIR, "Profiles");
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        AudioRoutingManager audioRoutingManager;

        /// <summary>
        /// Null means the list has not yet been read from disk. The getter below fills it on
        /// demand.
        /// </summary>
        public ObservableCollection<AudioRoutingProfile_Local> _profiles;
        public ObservableCollection<AudioRoutingProfile_Local> profiles
        {
            get
            {
                if (_profiles == null)
                {
                    // The constructor does not load profiles. The first read of this property
                    // scans the folder.
                    _profiles = LoadAllProfiles();
                }
                return _profiles;
            }
            set
            {
                // Assigning the instance already held raises no change notification.
                if (object.Equals(_profiles, value))
                    return;

                _profiles = value;
                this.OnPropertyChanged(nameof(profiles));
            }
        }


        public ProfilesManager_Local(AudioRoutingManager in_AudioRoutingManager)
        {
            this.audioRoutingManager = in_AudioRoutingManager;
            // Only the base folder is created here. The profiles subfolder is created when
            // profiles are loaded.
            IXVELIO.IO.DirectoryHelper.CreateDirectoryIfNotExist(Paths.BASE_DIR, false);
        }

        public AudioRoutingProfile_Local LoadDefaultProfile()
        {
            try
            {
                // Any failure, such as a missing or unreadable file, ends in null below, so
                // callers must treat null as "no default profile".
                return AudioRoutingProfile_Local.DeserializeFromFile(Paths.DEFAULT_FILE);
            }
            catch (Exception ex) { }
            return null;
        }

        public SaveResult SaveDefaultProfile(AudioRoutingProfile.Setting settings)
        {
            var profile = new AudioRoutingProfile_Local();
            profile.path = Paths.DEFAULT_FILE;
            profile.settings = settings;

            return this.Save(profile);
        }

        public ObservableCollection<AudioRoutingProfile_Local> LoadAllProfiles()
        {
            var profileDir = Paths.LOCAL_PROFILES_DIR;
            IXVELIO.IO.DirectoryHelper.CreateDirectoryIfNotExist(profileDir, false);

            ObservableCollection<AudioRoutingProfile_Local> profiles = new ObservableCollection<AudioRoutingProfile_Local>();
            var dir = new System.IO.DirectoryInfo(profileDir);

            // Searches nested subfolders too, so a .json file anywhere under the profiles folder
            // is listed.
            var files = dir.EnumerateFiles($"*{FILE_EXTENSION}", System.IO.SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    var aroutSetting = AudioRoutingProfile_Local.DeserializeFromFile(file.FullName);
                    profiles.Add(aroutSetting);
                }
                catch (Exception ex) { }
            }
            return profiles;
        }

        public SaveResult Save(AudioRoutingProfile_Local profile)
        {
            SaveResult sr = new SaveResult();
            var savePath = profile.path;
            try
            {
                // Creates the parent folder so that saving into a folder that does not exist yet
                // still works.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(savePath));
                System.IO.File.WriteAllText(profile.path, profile.Serialize());
                // Reading profiles here may trigger the first disk scan, and that scan already
                // includes the file just written. Its entry is then found by path below and
                // replaced with this instance.
                bool addedOnFirst = this.profiles.Count() == 0;
                // The comparison ignores case, so the default file stays out of the list however
                // its path is cased.
                if (string.Compare(profile.path, Paths.DEFAULT_FILE, true) != 0)
                {
                    // Matches by path ignoring case. For example, saving Live.json while live.json
                    // is listed replaces that entry instead of adding a second one.
                    int existingIndex = this.profiles.ToList().FindIndex(p => string.Equals(p.path, profile.path, StringComparison.OrdinalIgnoreCase));
                    if (existingIndex < 0)
                    {
                        this.profiles.Add(profile);
                    }
                    else if (!ReferenceEquals(this.profiles[existingIndex], profile))
                    {
                        // The same instance is left in place, so no needless replace notification
                        // is raised.
                        this.profiles[existingIndex] = profile;
                    }
                }
                if (addedOnFirst)
                {
                    this.OnPropertyChanged(nameof(profiles));
                }
                sr.state = SaveResult.State.SUCCESS;
            }
            catch (Exception ex)
            {
                // state keeps its default FAIL, the first enum member, so the caller sees a
                // failure along with the message.
                sr.errMsgs.Add(ex.Message);
                sr.ex = ex;
            }
            return sr;
        }

        public string PrepareFilePath(string filename)
        {
            // For example, "Stage" becomes Profiles\Stage.json and "Stage.json" is kept as is. The
            // suffix check is case-sensitive, so "Stage.JSON" gains a second extension.
            return System.IO.Path.Combine(Paths.LOCAL_PROFILES_DIR, (filename + (filename.EndsWith(FILE_EXTENSION) ? "" : FILE_EXTENSION)));
        }

        public SaveResult SaveNew_FromCurrentSetting(string filename, bool confirmedOverwrite = false)
        {
            // A null name stays null after trimming and is caught by the empty check that follows.
            filename = filename?.Trim();
            if (filename.IsNullOrEmpty(false))
            {
                return new SaveResult { state = SaveResult.State.EMPTY_FILE_NAME };
            }
            var fullPath = PrepareFilePath(filename);
            // Without confirmation, an existing file yields OVERWRITE_CONFIRM and nothing is
            // written. The caller asks the user, then calls again with confirmedOverwrite set to
            // true.
            if (!confirmedOverwrite && System.IO.File.Exists(fullPath))
            {
                return new SaveResult { state = SaveResult.State.OVERWRITE_CONFIRM };
            }
            var profile = new AudioRoutingProfile_Local();
            profile.path = fullPath;
            profile.settings = this.audioRoutingManager.GetCurrentAudioRoutingSetting();
            return Save(profile);
        }

        public SaveResult Save_FromCurrentSetting(AudioRoutingProfile_Local profile)
        {
            SaveResult sr = new SaveResult();
            // A null profile returns a FAIL result with no messages.
            if (profile == null)
            {
                return sr;
            }
            // Overwrites the settings of the passed instance before saving, so a listed profile
            // shows the new settings even if the write then fails.
            profile.settings = this.audioRoutingManager.GetCurrentAudioRoutingSetting();

            return Save(profile);
        }
        public LoadResult Load(AudioRoutingProfile_Local profile)
        {
            LoadResult lr = new LoadResult();

            // Passes a clone rather than the listed instance. SUCCESS is reported whenever
            // ApplyProfile returns, and exceptions from it are not caught here.
            this.audioRoutingManager.ApplyProfile(profile.Clone(), true);

            lr.state = LoadResult.State.SUCCESS;

            return lr;
        }

        public DeleteResult Delete(AudioRoutingProfile_Local profile)
        {
            DeleteResult dr = new DeleteResult();
            try
            {
                // The list entry is removed only if the file delete does not throw. File.Delete
                // does not throw for a missing file, so such an entry is still removed.
                System.IO.File.Delete(profile.path);
                this.profiles.Remove(profile);
                dr.state = DeleteResult.State.SUCCESS;
            }
            catch (Exception ex)
            {
                dr.ex = ex;
                dr.errMsgs.Add(ex.Message);
            }
            return dr;
        }

        /// <summary>
        /// A new result reports FAIL until state is set, and errMsgs is never null after
        /// construction.
        /// </summary>
        public class SaveResult
        {
            public enum State
            {
                FAIL,
                OVERWRITE_CONFIRM,
                FILE_NOT_EXIST,
                EMPTY_FILE_NAME,
                SUCCESS,
            }
            public State state { get; set; }
            public List<string> errMsgs { get; set; }
            public Exception ex { get; set; }

            public SaveResult()
            {
                this.errMsgs = new List<string>();
            }
        }
    
        /// <summary>
        /// Like SaveResult, a new LoadResult starts at FAIL with an empty message list.
        /// </summary>
        public class LoadResult
        {
            public enum State
            {
                FAIL,
                SUCCESS,
            }
            public State state { get; set; }
            public List<string> errMsgs { get; set; }
            public Exception ex { get; set; }

            public LoadResult()
            {
                this.errMsgs = new List<string>();
            }
        }
    
        /// <summary>
        /// Like SaveResult, a new DeleteResult starts at FAIL and holds the exception and its
        /// message when deletion throws.
        /// </summary>
        public class DeleteResult
        {
            public enum State
            {
                FAIL,
                SUCCESS,
            }
            public State state { get; set; }
            public List<string> errMsgs { get; set; }
            public Exception ex { get; set; }

            public DeleteResult()
            {
                this.errMsgs = new List<string>();
            }
        }
    }
}
