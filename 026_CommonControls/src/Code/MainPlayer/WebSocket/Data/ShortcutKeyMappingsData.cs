/*
 * Turns a shortcut-key profile, stored as group name to command name to key strings, into the flat
 * command list sent to the web client, and maps a client key string back through the settings
 * manager. Create copies the profile header. It then keeps only groups found in the shared command
 * dictionary and commands whose name matches there, and puts each kept key string into display
 * form. The view panel's NameDropper command is kept only when the Timeline feature is on.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class ShortcutKeyMappingsData
    {
        public string profileDisplayName;
        public string profileID;
        public string profileFilename;
        public ShortcutKeyMappingSettingsData.SType profileType;
        public List<Mapping> mappings = new List<Mapping>();

        public class Mapping
        {
            public string command;
            /// <summary>
            /// Create sets this to null, not an empty list, when the profile's key list for a
            /// command is null.
            /// </summary>
            public List<string> maps = new List<string>();
        }

        /// <summary>
        /// Returns null for a null profile or for one whose mappings are null or empty. Example: a
        /// group "G" present in cmdsDict, with command "C" mapped to two keys, yields command "G.C"
        /// with two converted key strings; an unknown group or command name is dropped without
        /// error.
        /// </summary>
        public static ShortcutKeyMappingsData Create(ShortcutKeyMappingSettingsData data)
        {
            if (data == null)
            {
                return null;
            }

            Dictionary<string, Dictionary<string, List<string>>> map1 = data.mappings;
            if (map1.IsNullOrEmpty())
            {
                return null;
            }

            MainPlayer.Data.Commands cmds = MainPlayer.Data.Commands.Instance;
            Dictionary<string, IEnumerable<System.Windows.Input.RoutedUICommand>> cmdsDict = MainPlayer.Data.Commands.Instance.cmdsDict;
            bool isFeatureTimelineEnabled = Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.Timeline);

            ShortcutKeyMappingsData smd = new ShortcutKeyMappingsData()
            {
                profileDisplayName = data.displayName,
                profileID = data.ID,
                profileType = data.type,
                profileFilename = data.fileName
            };

            #region Utilities
            // Gets the display form of a stored key string from the settings manager, then applies
            // TrimStart with "NumPad" to that result.
            string ConvertKeyCodeForWebClient(string keymap)
            {
                keymap = ShortcutKeyMappingSettingsManager.Instance.GetDisplayKeyMapString(keymap);
                keymap = keymap.TrimStart("NumPad");
                
                return keymap;
            }
            #endregion

            foreach (KeyValuePair<string, Dictionary<string, List<string>>> groupEntry in map1)
            {
                object groupProperty;
                string groupName = groupEntry.Key;
                if (cmdsDict.ContainsKey(groupName))
                {
                    // The group's object is read by reflection from the Commands property named
                    // exactly as the group key, and the property scan below searches it.
                    PropertyInfo groupPI = cmds.GetType().GetProperty(groupName);
                    groupProperty = groupPI.GetValue(cmds, null);

                    IEnumerable<System.Windows.Input.RoutedUICommand> cmdFields = cmdsDict[groupName];
                    foreach (KeyValuePair<string, List<string>> cmdEntry in groupEntry.Value)
                    {
                        string cmdName = cmdEntry.Key;
                        // Commands are matched by RoutedUICommand.Name, and a name absent from
                        // this group is skipped.
                        System.Windows.Input.RoutedUICommand cmdFI = cmdFields.FirstOrDefault(c => c.Name == cmdName);

                        if (cmdFI != null)
                        {
                            System.Windows.Input.RoutedUICommand cmdFI2 = groupProperty.GetType().GetProperties()
                                .FirstOrDefault(gp =>
                                {
                                    if (gp.PropertyType != typeof(System.Windows.Input.RoutedUICommand))
                                    {
                                        return false;
                                    }

                                    System.Windows.Input.RoutedUICommand cmd = gp.GetValue(groupProperty, null) as System.Windows.Input.RoutedUICommand;
                                    if (cmd == null)
                                    {
                                        return false;
                                    }

                                    return cmd.Name == cmdName;
                                })?.GetValue(groupProperty, null) as System.Windows.Input.RoutedUICommand;
                            // This compares by reference against the view panel's NameDropper
                            // command, so every other command passes whatever the Timeline flag
                            // is.
                            if (cmdFI != MainPlayer.Data.Commands.Instance.viewPanel.NameDropper || isFeatureTimelineEnabled)
                            {
                                Mapping m = new Mapping()
                                {
                                    command = groupName + "." + cmdName,
                                    maps = cmdEntry.Value == null ? default(List<string>) : cmdEntry.Value.Select(vv => ConvertKeyCodeForWebClient(vv)).ToList()
                                };
                                smd.mappings.Add(m);
                            }
                        }
                    }
                }
            }

            return smd;
        }

        /// <summary>
        /// Passes a key string from the web client through the settings manager's
        /// GetKeyMapFromDisplayString and returns what it gives back.
        /// </summary>
        public static string ConvertKeyCodeFromWebClient(string keymap)
        {
            keymap = ShortcutKeyMappingSettingsManager.Instance.GetKeyMapFromDisplayString(keymap);
            
            return keymap;
        }
    }
}
