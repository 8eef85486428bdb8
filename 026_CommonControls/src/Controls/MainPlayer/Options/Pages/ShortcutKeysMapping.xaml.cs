/*
 * Options page for shortcut key mappings that flags its Options data context as changed whenever
 * SKMH reports a mapping update. It also passes a mapping picked in a ComboBox on to
 * Options.UpdateShortcutKeysDatas.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using System;
using System.ComponentModel;
using System.Windows.Controls;


namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class ShortcutKeysMapping : UserControl, INotifyPropertyChanged
    {
        public ShortcutKeysMapping()
        {
            InitializeComponent();
            SKMH.ShortcutKeysMappingUpdated += SKMH_ShortcutKeysMappingUpdated;
        }

        /// <summary>
        /// Requires DataContext to be an Options instance; otherwise the as-cast gives null and
        /// setting isChanged throws.
        /// </summary>
        private void SKMH_ShortcutKeysMappingUpdated(object sender, EventArgs e)
        {
            (DataContext as Options).isChanged = true; //To save data in configuration file
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShortcutKeyMappingSettingsData shortcutKeyMapping = (sender as ComboBox).SelectedItem as ShortcutKeyMappingSettingsData;
            // SelectedItem is null when the selection is cleared, and the as-cast gives null for
            // items of another type; in both cases the method returns without updating.
            if (shortcutKeyMapping == null)
            {
                return;
            }

            (DataContext as Options).UpdateShortcutKeysDatas(shortcutKeyMapping);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
