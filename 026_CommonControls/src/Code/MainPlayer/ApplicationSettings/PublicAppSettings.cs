/*
 * Keeps user-scoped application settings in a "public.config" file under the configured public
 * settings directory, using a settings provider that also takes its application name from the
 * executing assembly. PublicAppSettings holds one such setting, saveSettingsConfig, which is
 * created on first read so callers never get null. getAllPropertiesValue walks each user-scoped
 * setting value and that value's public instance properties, and yields the ones of the requested
 * type. AttachChangedHandler uses it to subscribe one handler to every ObjectWithNotifyChanges
 * found, so changes inside setting objects can be observed.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using IXVELIO.Configuration.SettingsProviders;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class PublicARPSettingsProvider: LocalFileWithSpecificLocationSettingsProvider
    {
        /// <summary>
        /// The getter ignores anything assigned and always rebuilds the path from the public
        /// directory; the setter only writes base.FilePath.
        /// </summary>
        public override string FilePath { get => Path.Combine(Config.Paths.PublicApplicationSettingsBaseDirectory, "public.config"); set => base.FilePath = value; }

        /// <summary>
        /// Assignments are discarded, so the name always matches the executing assembly.
        /// </summary>
        public override string ApplicationName { get => Assembly.GetExecutingAssembly().GetName().Name; set { } }
    }

    [SettingsProvider(typeof(PublicARPSettingsProvider))]
    public class PublicAppSettings: ApplicationSettingsBase
    {
        [UserScopedSetting]
        public SaveSettingsConfig saveSettingsConfig
        {
            get
            {
                var value = (SaveSettingsConfig)this["saveSettingsConfig"];
                if (value == null)
                {
                    value = new SaveSettingsConfig();
                    // Storing the new instance back means later reads and saves use this same
                    // object rather than a fresh default each time.
                    this["saveSettingsConfig"] = value;
                }
                return value;
            }
            // The comparison goes through the getter, which may first create the default instance;
            // the change event fires only when the value actually differs.
            set { if (object.Equals(this.saveSettingsConfig, value)) return; this["saveSettingsConfig"] = value; this.OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("saveSettingsConfig")); }
        }
        
        /// <summary>
        /// For each setting value, the matching inner property values are yielded before the
        /// setting value itself; null values and values of other types are skipped.
        /// </summary>
        private IEnumerable<T> getAllPropertiesValue<T>()
        {
            foreach (var propertyValue in this.GetPropertiesValueByAttribute<UserScopedSettingAttribute>(BindingFlags.Instance | BindingFlags.Public, false))
            {
                foreach (var item in propertyValue.GetProperties(BindingFlags.Instance | BindingFlags.Public, true))
                {
                    var value = item.propertyInfo.GetValue(item.obj);

                    if (value is T) yield return (T)value;
                }
                if (propertyValue is T) yield return (T)propertyValue;
            }
        }
        
        private IEnumerable<ObjectWithNotifyChanges> getAllPropertiesValueForObjectWithNotifyChanges()
        {
            return getAllPropertiesValue<ObjectWithNotifyChanges>();
        }
        
        public void AttachChangedHandler(System.ComponentModel.PropertyChangedEventHandler changedHandler)
        {
            // Each call adds the handler again, so calling twice makes it run twice per change.
            getAllPropertiesValueForObjectWithNotifyChanges().ForEach(p => p.PropertyChanged += changedHandler);
        }

        public class SaveSettingsConfig: ObjectWithApplyDefaultValue
        {
            private bool _saveInPublic;
            /// <summary>
            /// lưu thiết lập ở Public hay User?
            /// </summary>
            public bool saveInPublic { get { return _saveInPublic; } set { if (_saveInPublic == value) return; _saveInPublic = value; OnPropertyChanged("saveInPublic"); } }
        }
    }
}
