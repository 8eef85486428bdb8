/*
 * Persists two user-scoped strings for a docking manager, a layout state XML and a JSON of dynamic
 * panels, through DockingManagerSettingsProvider as the attribute names it. Each setter returns
 * early when the new value equals the stored one by ordinal comparison, so no change event fires
 * for unchanged text.
 */
using System.Configuration;
using System.ComponentModel;
using Xceed.Wpf.AvalonDock;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    [SettingsProvider(typeof(DockingManagerSettingsProvider))]
    public class DockingManagerApplicationSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Uses the manager's Name as the settings key, so differently named managers keep separate
        /// values.
        /// </summary>
        public DockingManagerApplicationSettings(DockingManager inDockingMgr) : base(inDockingMgr.Name)
        { }


        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string stateXML
        {
            get
            {
                return ((string)(this["stateXML"]));
            }
            set
            {
                if (string.Equals(stateXML, value, System.StringComparison.Ordinal)) { return; }
                this["stateXML"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("stateXML"));
            }
        }

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string dyanmic_AppDockPanels_JSON
        {
            get
            {
                return ((string)(this["dyanmic_AppDockPanels_JSON"]));
            }
            set
            {
                if (string.Equals(dyanmic_AppDockPanels_JSON, value, System.StringComparison.Ordinal)) { return; }
                this["dyanmic_AppDockPanels_JSON"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("dyanmic_AppDockPanels_JSON"));
            }
        }

    }
}
