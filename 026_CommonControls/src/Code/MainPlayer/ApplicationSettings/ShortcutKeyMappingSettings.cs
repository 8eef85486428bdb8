/*
 * Stores which shortcut-key profile is selected, as a profile name and a type, through a settings
 * class that ARPSettingsProvider persists. ShortcutKeyMappingSettingsData describes one profile:
 * its display and file names, a read-only flag and its nested key mappings. Its ID is built from
 * type and fileName and is re-announced whenever either of them changes.
 */
using IXVELIO.Configuration.SettingsProviders;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    [System.Configuration.SettingsProvider(typeof(ARPSettingsProvider))]
    public class ShortcutKeyMappingSettings : System.Configuration.ApplicationSettingsBase
    {
        #region shortcutKeysMapping - This property store settings value as a type ShortcutKeysMapping.

        [System.Configuration.UserScopedSetting()]
        public ShortcutKeysMapping shortcutKeysMapping
        {
            get
            {
                // The first read stores a new default instance, so later reads return the same
                // object and edits to it are kept for saving.
                ShortcutKeysMapping result = (ShortcutKeysMapping)this["shortcutKeysMapping"];
                if (result == null)
                {
                    result = new ShortcutKeysMapping();
                    this["shortcutKeysMapping"] = result;
                }
                return result;
            }
            set
            {
                // The comparison goes through the getter, which can create and store a default
                // instance before comparing.
                if (object.Equals(shortcutKeysMapping, value))
                    return;

                this["shortcutKeysMapping"] = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("shortcutKeysMapping"));
            }

        }
        #endregion

        public class ShortcutKeysMapping : ObjectWithApplyDefaultValue
        {
            private string _profileName;
            private ShortcutKeyMappingSettingsData.SType _settingType;

            [DefaultValue("default")]
            public string profileName
            {
                get => _profileName;
                set
                {
                    if (string.Equals(_profileName, value))
                        return;

                    _profileName = value;

                    OnPropertyChanged();
                }
            }

            [DefaultValue(ShortcutKeyMappingSettingsData.SType.APPLICATION)]
            public ShortcutKeyMappingSettingsData.SType settingType
            {
                get => _settingType;
                set
                {
                    if (_settingType == value)
                        return;

                    _settingType = value;

                    OnPropertyChanged();
                }
            }
        }
    }

    public class ShortcutKeyMappingSettingsData : ObjectWithApplyDefaultValue
    {
        private bool _readOnly;
        private SType _type;
        private string _displayName;
        private string _fileName;
        /// <summary>
        /// A three-level mapping from string to string to a list of strings; the constructor makes
        /// sure it starts non-null.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> _mappings;

        /// <summary>
        /// Combines type and fileName; for example, USER with "default" gives "USER_default".
        /// </summary>
        public string ID => $"{type}_{fileName}";

        [DefaultValue(true)]
        public bool readOnly
        {
            get => _readOnly;
            set
            {
                if (_readOnly == value)
                    return;

                _readOnly = value;

                OnPropertyChanged();
            }
        }

        [DefaultValue(SType.APPLICATION)]
        public SType type
        {
            get => _type;
            set
            {
                if (_type == value)
                    return;

                _type = value;

                // ID is derived from type, so a change to ID is raised alongside the type change.
                OnPropertyChanged(nameof(ID));
                OnPropertyChanged();
            }
        }

        [DefaultValue("Default")]
        public string displayName
        {
            get => _displayName;
            set
            {
                if (string.Equals(_displayName, value))
                    return;

                _displayName = value;
                OnPropertyChanged();
            }
        }

        [DefaultValue("default")]
        public string fileName
        {
            get => _fileName;
            set
            {
                if (string.Equals(_fileName, value))
                    return;

                _fileName = value;

                OnPropertyChanged(nameof(ID));
                OnPropertyChanged();
            }
        }

        public Dictionary<string, Dictionary<string, List<string>>> mappings
        {
            get => _mappings;
            set
            {
                // Dictionary uses reference equality, so adding or removing entries in place
                // raises no change here.
                if (Equals(_mappings, value))
                    return;

                _mappings = value;

                OnPropertyChanged();
            }
        }

        public ShortcutKeyMappingSettingsData()
        {
            mappings = new Dictionary<string, Dictionary<string, List<string>>>();
        }

        public enum SType { APPLICATION, USER }
    }
}
