/*
 * Keeps shortcut-key profiles as JSON maps of group name to command name to gesture strings, and
 * applies them as input gestures on the RoutedUICommands in Data.Commands.Instance.cmdsDict. The
 * singleton is built once on a BackgroundWorker; its constructor loads every profile file it finds
 * and then the profile remembered in data.shortcutKeysMapping. Each file is merged over a cached
 * snapshot of the commands' gestures, so missing commands keep those keys. Save compares the live
 * gestures with the selected application preset: when they match, only the selection is stored;
 * otherwise they are written as the "user" profile. Key-name and display-text conversion helpers
 * and a settings provider with a fixed user.config path are also defined here.
 */
using IXVELIO.IO;
using IXVELIO.WPF.Input;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class ShortcutKeyMappingSettingsManager : SettingsManagerBase<ShortcutKeyMappingSettingsManager, ShortcutKeyMappingSettings>
    {
        #region 靜態件
        private static ShortcutKeyMappingSettingsManager _instance = null;
        public static System.ComponentModel.BackgroundWorker initBW { get; set; } = null;
        /// <summary>
        /// Blocks the caller until the worker finishes, calling DoEvents every 10 ms so the UI
        /// thread keeps dispatching. Once initBW is set, later calls never start another worker;
        /// they only wait while it is busy and then return whatever _instance holds.
        /// </summary>
        public static ShortcutKeyMappingSettingsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (initBW == null)
                    {
                        initBW = new System.ComponentModel.BackgroundWorker();
                        initBW.DoWork += (sender, e) =>
                        {
                            var p = new ShortcutKeyMappingSettingsManager();
                            p.Prepare();
                            
                            // _instance is assigned only after Prepare returns, so a waiting
                            // caller never sees a half-prepared manager.
                            _instance = p;
                        };
                        initBW.RunWorkerAsync();
                    }

                    while (initBW.IsBusy)
                    {
                        Thread.Sleep(10);
                        Application.Current.DoEvents();
                    }
                }
                return _instance;
            }

        }
        #endregion
        #region 變數
        private ShortcutKeyMappingSettingsData _currData;
        #endregion
        #region 屬性
        /// <summary>
        /// Setting a new value first drops any entry in allProfiles with the same ID and then adds
        /// the new one, so the list shows the live copy in place of the one read from disk.
        /// </summary>
        public ShortcutKeyMappingSettingsData currData
        {
            get
            {
                return _currData;
            }
            set
            {
                if (object.Equals(_currData, value))
                {
                    return;
                }

                var newProfile = value;

                if (newProfile != null)
                {
                    var profile = allProfiles.Where(p => p.ID == newProfile.ID).FirstOrDefault();

                    if (profile != null)
                    {
                        allProfiles.Remove(profile);
                    }
                }

                allProfiles.Add(newProfile);

                _currData = value;
                OnPropertyChanged(nameof(currData));
            }
        }

        ObservableCollection<ShortcutKeyMappingSettingsData> _allProfiles = null;
        /// <summary>
        /// Built on first access by scanning the base folder of every SType for *.json files; each
        /// file goes through Load(name, type), so entries already carry merged defaults, and files
        /// that fail to load are left out.
        /// </summary>
        public ObservableCollection<ShortcutKeyMappingSettingsData> allProfiles
        {
            get
            {
                if (this._allProfiles == null)
                {
                    this._allProfiles = new ObservableCollection<ShortcutKeyMappingSettingsData>();
                    foreach (ShortcutKeyMappingSettingsData.SType searchType in Enum.GetValues(typeof(ShortcutKeyMappingSettingsData.SType)).Cast<ShortcutKeyMappingSettingsData.SType>())
                    {
                        string dirBase = Config.Paths.ShortcutKeyMappingSetting.GetBasePath(searchType);

                        if (Directory.Exists(dirBase))
                        {
                            DirectoryInfo dirBaseInfo = new DirectoryInfo(dirBase);
                            foreach (var fileInfo in dirBaseInfo.GetFiles("*.json"))
                            {
                                ShortcutKeyMappingSettingsData d = this.Load(Path.GetFileNameWithoutExtension(fileInfo.Name), searchType);

                                if (d != null)
                                {
                                    this._allProfiles.Add(d);
                                }
                            }
                        }
                    }
                }
                return _allProfiles;
            }
        }
        Dictionary<string, Dictionary<string, List<string>>> _InitShortcutKeyMappingSettings = null;

        /// <summary>
        /// Cached on first use from Serialize, i.e. from the gestures the commands have at that
        /// moment. Along the constructor path this first read happens inside Load(fileName, type),
        /// before DeserializeCommands alters any gesture.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<string>>> InitShortcutKeyMappingSettings
        {
            get
            {
                if (_InitShortcutKeyMappingSettings == null)
                {
                    _InitShortcutKeyMappingSettings = Serialize();
                }
                return _InitShortcutKeyMappingSettings;
            }
        }

        #endregion

        KeyGestureConverter kg_conv = new KeyGestureConverter();
        MouseGestureConverter mg_conv = new MouseGestureConverter();
        KeysGestureConverter ksg_conv = new KeysGestureConverter();
        /// <summary>
        /// allProfiles is touched before Load so the disk copies are already listed; when Load then
        /// sets currData, the setter replaces the disk entry with the same ID instead of adding a
        /// second one.
        /// </summary>
        public ShortcutKeyMappingSettingsManager()
        {
            var p = allProfiles;

            Load();
        }

        /// <summary>
        /// If the remembered profile cannot be read, Save writes the commands' current gestures as
        /// a profile instead of leaving the selection empty.
        /// </summary>
        public void Load()
        {
            var _data = data.shortcutKeysMapping;
            string fileName = _data.profileName;
            var type = _data.settingType;

            ShortcutKeyMappingSettingsData d = Load(fileName, type);

            if (d != null)
            {
                DeserializeCommands(d);
                currData = d;
            }
            else
            {
                Save();
            }
        }

        public ShortcutKeyMappingSettingsData Load(string fileName, ShortcutKeyMappingSettingsData.SType type)
        {
            string path = Config.Paths.ShortcutKeyMappingSetting.GetSavePath(type, fileName);
            bool success = true;

            string json = "";
            if (path == null)
            {
                success = false;
            }
            else if (!File.Exists(path))
            {
                success = false;
            }
            else
            {
                json = File.ReadAllText(path);
                if (json.Length <= 0)
                {
                    success = false;
                }
            }


            if (success)
            {
                try
                {
                    ShortcutKeyMappingSettingsData d = JsonConvert.DeserializeObject<ShortcutKeyMappingSettingsData>(json);

                    // The merge works on a JSON clone, so the cached defaults are never modified
                    // by a profile.
                    var initMapping = InitShortcutKeyMappingSettings.CloneByJsonSerialization();

                    foreach (var group in initMapping.Keys.ToList())
                    {
                        // Only groups and commands that exist in the defaults survive; file
                        // entries with unknown names are ignored. Example: defaults
                        // {"Player":{"Play":["Space"],"Stop":["S"]}} and file
                        // {"Player":{"Play":["P"],"Foo":["F"]}} give {"Play":["P"],"Stop":["S"]}.
                        var subDict = new Dictionary<string, List<string>>(initMapping[group]);

                        if (d.mappings.ContainsKey(group))
                        {
                            foreach (var cmd in d.mappings[group])
                            {
                                string cmdName = cmd.Key;
                                List<string> sc = cmd.Value;

                                // A null list keeps the default keys, while an empty list replaces
                                // them and leaves the command with no shortcut.
                                if (sc != null)
                                {
                                    if (subDict.ContainsKey(cmdName))
                                    {
                                        subDict[cmdName] = sc;
                                    }
                                }
                            }

                            initMapping[group] = subDict;
                        }
                    }

                    // For APPLICATION-type presets other than "default", any key a command claims in
                    // the file is removed from every other command's default keys. For example, if
                    // the file gives Play ["Space"] and the defaults give Pause ["Space","P"],
                    // Pause ends up with ["P"].
                    if (d.type == ShortcutKeyMappingSettingsData.SType.APPLICATION && d.fileName != "default")
                    {
                        // Each entry holds a reference to a list inside initMapping after the
                        // merge, so file-set lists take part in the check alongside untouched
                        // defaults.
                        List<ShortcutKeyMapping_Group_CmdName_CollisionCheckEntry> fixScDefaultList = new List<ShortcutKeyMapping_Group_CmdName_CollisionCheckEntry>();
                        foreach (var group in initMapping)
                        {
                            string groupName = group.Key;
                            var subCmdMapping = group.Value;

                            foreach (var subCmdPair in subCmdMapping)
                            {
                                string cmdName = subCmdPair.Key;
                                List<string> sc = subCmdPair.Value;

                                fixScDefaultList.Add(new ShortcutKeyMapping_Group_CmdName_CollisionCheckEntry()
                                {
                                    groupName = groupName,
                                    cmdName = cmdName,
                                    shortcutKeys = sc
                                });

                            }
                        }


                        foreach (var group in d.mappings)
                        {
                            string d_groupName = group.Key;
                            var subCmdMapping = group.Value;

                            if (initMapping.ContainsKey(d_groupName))
                            {
                                foreach (var subCmdPair in subCmdMapping)
                                {
                                    string d_cmdName = subCmdPair.Key;
                                    List<string> d_sc = subCmdPair.Value;

                                    // Only non-empty lists for commands that exist in the defaults
                                    // can take keys away from other commands.
                                    if (!d_sc.IsNullOrEmpty() && fixScDefaultList.Any(l => l.groupName == d_groupName && l.cmdName == d_cmdName))
                                    {
                                        foreach (var l in fixScDefaultList.Where(l => !(l.groupName == d_groupName && l.cmdName == d_cmdName)))
                                        {
                                            int count = l.shortcutKeys.Intersect(d_sc).Count();
                                            if (count > 0)
                                            {
                                                initMapping[l.groupName][l.cmdName] = l.shortcutKeys.Except(d_sc).ToList();
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // The returned object carries the full merged map, so every known command
                    // appears in it even if the file named only a few.
                    d.mappings = initMapping;

                    return d;
                }
                catch (Exception)
                {
                    success = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Stores which profile is selected; Load() reads these two values back on the next start.
        /// </summary>
        private void SaveSetting(string profileName, ShortcutKeyMappingSettingsData.SType type)
        {
            this.data.shortcutKeysMapping.profileName = profileName;
            this.data.shortcutKeysMapping.settingType = type;
            this.data.Save();
        }

        private Dictionary<string, Dictionary<string, List<string>>> Serialize()
        {
            Dictionary<string, Dictionary<string, List<string>>> dict = new Dictionary<string, Dictionary<string, List<string>>>();

            foreach (var g in Data.Commands.Instance.cmdsDict)
            {
                dict.Add(g.Key, SerializeCommands(g.Value));
            }

            return dict;

        }

        /// <summary>
        /// Gestures other than KeysGesture, KeyGesture and MouseGesture are skipped, and a command
        /// with no gestures gets an empty list. m.Add throws if two commands in one group share a
        /// Name.
        /// </summary>
        private Dictionary<string, List<string>> SerializeCommands(IEnumerable<RoutedUICommand> cmds)
        {
            Dictionary<string, List<string>> m = new Dictionary<string, List<string>>();

            foreach (var cmd in cmds)
            {
                string key = cmd.Name;
                var value = new List<string>();

                foreach (var o in cmd.InputGestures)
                {
                    if (o is KeysGesture)
                    {
                        value.Add(ksg_conv.ConvertToString(o));
                    }
                    else if (o is KeyGesture)
                    {
                        value.Add(kg_conv.ConvertToString(o));
                    }
                    else if (o is MouseGesture)
                    {
                        value.Add(mg_conv.ConvertToString(o));
                    }
                }

                m.Add(key, value);
            }

            return m;
        }

        private void DeserializeCommands(ShortcutKeyMappingSettingsData d)
        {
            foreach (var map in d.mappings)
            {
                var group = map.Key;

                DeserializeCommandsEach(group, map.Value);


            }
        }

        /// <summary>
        /// Groups not in cmdsDict are skipped; a command name not found in its group yields null,
        /// which UpdateCommandInputGestureFromString ignores.
        /// </summary>
        private void DeserializeCommandsEach(string name, Dictionary<string, List<string>> map)
        {
            var cdict = Data.Commands.Instance.cmdsDict;


            if (cdict.ContainsKey(name) == false)
            {
                return;
            }
            var cmds = cdict[name];

            foreach (var item in map)
            {
                var cmd = cmds.FirstOrDefault(c => c.Name == item.Key);
                UpdateCommandInputGestureFromString(cmd, item.Value);
            }

        }


        /// <summary>
        /// Changes d in place to the editable USER profile named "user", so every save that differs
        /// from a preset goes to the path built from these same fields.
        /// </summary>
        public void SetAsUserDefined(ShortcutKeyMappingSettingsData d)
        {
            d.fileName = "user";
            d.displayName = "User Defined";
            d.readOnly = false;
            d.type = ShortcutKeyMappingSettingsData.SType.USER;
        }


        /// <summary>
        /// Keys are collected first and removed afterwards because removing from a Dictionary while
        /// enumerating it throws.
        /// </summary>
        private void ShortcutKeyMappingSettingsDataClearEmptyCollection(ShortcutKeyMappingSettingsData d)
        {
            if (d == null)
            {
                return;
            }
            if (d.mappings.IsNullOrEmpty())
            {
                return;
            }
            foreach (var group in d.mappings)
            {
                var subCmdDict = group.Value;
                if (!subCmdDict.IsNullOrEmpty())
                {

                    List<string> lst = new List<string>();

                    foreach (var cmd in subCmdDict)
                    {
                        if (cmd.Value.IsNullOrEmpty())
                        {
                            lst.Add(cmd.Key);
                        }
                    }

                    foreach (string cmd in lst)
                    {
                        subCmdDict.Remove(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// d always starts from the commands' live gestures. When currData is null, d is written
        /// without being marked as user-defined.
        /// </summary>
        public void Save()
        {
            ShortcutKeyMappingSettingsData d = new ShortcutKeyMappingSettingsData();
            d.mappings = Serialize();

            if (currData != null)
            {
                if (currData.type == ShortcutKeyMappingSettingsData.SType.APPLICATION)
                {
                    var loaded = Load(currData.fileName, currData.type);
                    if (loaded != null)
                    {
                        //先把空的collection去除(指某些mapping的g->c->list is null or empty list)
                        ShortcutKeyMappingSettingsDataClearEmptyCollection(loaded);

                        // The clone is stripped instead of d, so the file written below still
                        // lists commands with empty key lists.
                        var cloned = d.CloneByJsonSerialization();

                        //先把空的collection去除(指某些mapping的g->c->list is null or empty list)
                        ShortcutKeyMappingSettingsDataClearEmptyCollection(cloned);

                        // Groups are put in key order so dictionary ordering cannot make equal
                        // mappings compare as different; command order within a group is not
                        // sorted.
                        var loadedJson = Newtonsoft.Json.JsonConvert.SerializeObject(loaded.mappings.OrderBy(a => a.Key));
                        var clonedJson = Newtonsoft.Json.JsonConvert.SerializeObject(cloned.mappings.OrderBy(a => a.Key));

                        if (loadedJson == clonedJson)
                        {
                            // An unchanged APPLICATION preset only has its selection recorded; its
                            // file is not rewritten.
                            SaveSetting(currData.fileName, currData.type);
                            return;
                        }
                    }
                }

                // Reached when currData is not an APPLICATION preset, the preset cannot be
                // reloaded, or the gestures differ from it.
                SetAsUserDefined(d);
            }

            var path = Config.Paths.ShortcutKeyMappingSetting
                .GetSavePath(d);

            // The folder is created before writing so a first save on a clean install does not
            // fail.
            DirectoryHelper.CreateDirectoryIfNotExist(Path.GetDirectoryName(path), false);

            SaveSetting(d.fileName, d.type);

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(d, Formatting.Indented);

            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.Write(json);
                sw.Close();
            }
            // Setting currData also puts d into allProfiles in place of any entry with the same
            // ID.
            currData = d;
        }

        /// <summary>
        /// Each string is tried as KeyGesture, then KeysGesture, then MouseGesture; a string none
        /// of them accepts is dropped silently. The command's old gestures are all replaced, so an
        /// empty list removes every shortcut. shortcutKeysList must not be null.
        /// </summary>
        public void UpdateCommandInputGestureFromString(RoutedUICommand cmd, List<string> shortcutKeysList)
        {
            if (cmd == null)
            {
                return;
            }

            List<InputGesture> l = new List<InputGesture>();

            foreach (var str in shortcutKeysList)
            {
                if (!str.IsNullOrEmpty(false))
                {
                    try
                    {
                        l.Add((KeyGesture)kg_conv.ConvertFromString(str));
                    }
                    catch
                    {
                        try
                        {
                            l.Add((KeysGesture)ksg_conv.ConvertFromString(str));
                        }
                        catch
                        {
                            try
                            {
                                l.Add((MouseGesture)mg_conv.ConvertFromString(str));
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }

            cmd.InputGestures.Clear();
            cmd.InputGestures.AddRange(l);
        }

        /// <summary>
        /// The JSON clone lets callers edit the result without touching currData or the entry in
        /// allProfiles.
        /// </summary>
        public ShortcutKeyMappingSettingsData GetCurrentData()
        {
            return this.currData.CloneByJsonSerialization();
        }

        /// <summary>
        /// The data is applied to the commands and then saved, so the saved result follows Save's
        /// rules: a matching preset stays selected, anything else becomes the user profile.
        /// </summary>
        public void RestoreCurrentData(ShortcutKeyMappingSettingsData data)
        {
            if (data != null)
            {
                // An APPLICATION preset is reread from disk, so any edits in the passed copy are
                // discarded. If that read fails, the passed copy is applied as it is.
                if (data.type == ShortcutKeyMappingSettingsData.SType.APPLICATION)
                {
                    //重讀default
                    data = Load(data.fileName, data.type) ?? data;
                }
            }

            currData = data;
            DeserializeCommands(currData);
            Save();
        }

        /// <summary>
        /// Maps WPF key names to the text shown to users; replacement is by plain substring, e.g.
        /// "Ctrl+Oem3" becomes "Ctrl+`" and "Ctrl+Alt+Next" becomes "Ctrl+Alt+PageDown".
        /// </summary>
        private static Dictionary<string, string> KeyMapToDisplayDict = new Dictionary<string, string>()
        {
            {"Oem3","`" },
            {"OemPlus","=" },
            {"OemMinus","-" },
            {"Capital","CapsLock" },
            {"OemOpenBrackets","[" },
            {"Oem6","]" },
            {"Oem5","\\" },
            {"Oem1",";" },
            {"OemQuotes","\'" },
            {"OemComma","," },
            {"OemPeriod","." },
            {"OemQuestion","/" },

            {"Next","PageDown" },//for Ctrl+Alt+Next(Ctrl+Alt+PageDown)的顯示確認
            {"Scroll","ScrollLock" },
            {"Return","Enter" },
            {"Esc","Escape" },

        };
        /// <summary>
        /// Static initializers run in textual order, so the source dictionary is filled before this
        /// inversion runs; all display values are distinct, so ToDictionary does not hit a
        /// duplicate key.
        /// </summary>
        private static Dictionary<string, string> KeyMapFromDisplayDict = KeyMapToDisplayDict.ToDictionary(i => i.Value, i => i.Key);

        /// <summary>
        /// Each pair is applied in turn to the whole string; empty input is returned as it is.
        /// </summary>
        public string GetDisplayKeyMapString(string keymap)
        {
            if (keymap.IsNullOrEmpty(true))
            {
                return keymap;
            }
            KeyMapToDisplayDict.ForEach(km => keymap = keymap.Replace(km.Key, km.Value));
            return keymap;
        }

        /// <summary>
        /// Reverses the display mapping, e.g. "Ctrl+PageDown" becomes "Ctrl+Next" and "Enter"
        /// becomes "Return".
        /// </summary>
        public string GetKeyMapFromDisplayString(string keymap)
        {
            if (keymap.IsNullOrEmpty(true))
            {
                return keymap;
            }
            KeyMapFromDisplayDict.ForEach(km => keymap = keymap.Replace(km.Key, km.Value));
            return keymap;
        }


        /// <summary>
        /// Flat record used by the collision pass in Load; shortcutKeys points at a list inside the
        /// merged map rather than a copy.
        /// </summary>
        public class ShortcutKeyMapping_Group_CmdName_CollisionCheckEntry
        {
            public string groupName;
            public string cmdName;
            public List<string> shortcutKeys;
        }

    }


    /// <summary>
    /// Supplies a fixed location for application settings: user.config under
    /// Config.Paths.ApplicationSettingsBaseDirectory.
    /// </summary>
    public class ARPSettingsProvider : IXVELIO.Configuration.SettingsProviders.LocalFileWithSpecificLocationSettingsProvider
    {
        public override string FilePath
        {
            // The getter always rebuilds the path, so a value passed to the setter goes to the
            // base property but is never read back through this one.
            get { return Config.Paths.ApplicationSettingsBaseDirectory + "\\" + "user" + ".config"; }
            set
            {
                base.FilePath = value;
            }
        }

        public override string ApplicationName
        {
            get
            {
                // The name comes from the executing assembly, so it follows whichever assembly
                // contains this class.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
            set
            {
                // no implementation, because you shouldn't be able to change
                // the path after loading...
            }
        }
    }
}
