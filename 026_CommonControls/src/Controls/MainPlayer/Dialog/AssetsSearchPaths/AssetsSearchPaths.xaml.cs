/*
 * Edits application settings in a working copy and commits them only when OK is pressed.
 * Construction first saves the settings held by the AppSettingsManager singleton, then calls
 * Reload on a new AppSettings object, so the dialog binds to a separate object that starts from
 * the values just saved. OK saves that copy and then asks the manager to refresh. Cancel closes
 * with a false result and saves nothing, so the copy is dropped. The property setters raise
 * PropertyChanged only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.IO;
using IXVELIO.WPF.Windows.RWindow;

namespace CommonControls.Controls.MainPlayer.Dialog.AssetsSearchPaths
{
    public partial class AssetsSearchPaths : INotifyPropertyChanged
    {
        #region CURRENT_appSetMgr -----------------------------------------------
        /// <summary>
        /// Each read goes to the singleton, so the dialog keeps no reference of its own to the
        /// manager.
        /// </summary>
        public AppSettingsManager CURRENT_appSetMgr
        {
            get
            {
                return SettingsManagerBase<AppSettingsManager, AppSettings>.Instance;
            }
        }
        #endregion

        #region appSettings -----------------------------------------------------

        private AppSettings _appSettings;
        public AppSettings appSettings
        {
            get { return _appSettings; }
            set
            {
                // object.Equals treats two nulls as equal, so assigning null twice raises no
                // notification.
                if (object.Equals(_appSettings, value))
                    return;

                _appSettings = value;
                this.OnPropertyChanged("appSettings");
            }
        }

        #endregion

        #region StartLocation ---------------------------------------------------

        private String _StartLocation;
        public String StartLocation
        {
            get
            {
                return _StartLocation;
            }
            set
            {
                // The comparison is ordinal, so a change only in letter case still counts as a
                // change and notifies.
                if (String.Equals(_StartLocation, value, StringComparison.Ordinal))
                    return;

                _StartLocation = value;
                this.OnPropertyChanged("StartLocation");
            }
        }

        #endregion

        #region AssetsSearchPaths(Constructor)
        public AssetsSearchPaths()
        {
            // Prepare runs before InitializeComponent, so appSettings is already set when the XAML
            // loads.
            Prepare();
            InitializeComponent();

            // OK gets a CanExecute handler that always allows it. Cancel has none, and a binding
            // without one is treated as executable.
            CommandBindings.Add(new CommandBinding(
              IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK,
              OK_Executed,
              OK_CanExecute
            ));

            CommandBindings.Add(new CommandBinding(
              IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel,
              Cancel_Executed
            ));

        }

        private void Prepare()
        {
            // The live settings are saved first, so the copy reloaded below starts from their
            // current values.
            CURRENT_appSetMgr.data.Save();

            AppSettings appSet = new AppSettings();
            appSet.Reload();
            this.appSettings = appSet;
        }

        private void ApplySettings()
        {
            // The copy is saved before Refresh, so the manager sees the new values when it
            // refreshes.
            appSettings.Save();
            CURRENT_appSetMgr.Refresh();
        }
        #endregion

        #region Event Handlers

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ApplySettings();
            // Setting DialogResult closes a window that was opened with ShowDialog.
            DialogResult = true;
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing is saved here, so edits made in the working copy are discarded.
            DialogResult = false;
        }

        #endregion

        #region resource key

        #region RK_container
        /// <summary>
        /// window ResourcekKey of <see cref="Window"/> container.
        /// </summary>
        public static ResourceKey RK_container
        {
            get
            {
                // Built lazily and cached, like the keys on the About dialog.
                if (_RK_container == null)
                    _RK_container = new ComponentResourceKey(typeof(AssetsSearchPaths), "RK_container");

                return _RK_container;
            }
        }
        private static ResourceKey _RK_container;


        public static ResourceKey RK_container_GENERIC
        {
            get
            {
                if (_RK_container_GENERIC == null)
                    _RK_container_GENERIC = new ComponentResourceKey(typeof(AssetsSearchPaths), "RK_container_GENERIC");

                return _RK_container_GENERIC;
            }
        }
        private static ResourceKey _RK_container_GENERIC;

        #endregion

        #endregion

        #region INotifyPropertyChanged Implementation ---------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
