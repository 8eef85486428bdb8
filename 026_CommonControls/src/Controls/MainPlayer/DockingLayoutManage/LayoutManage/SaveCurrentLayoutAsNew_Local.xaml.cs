/*
 * Asks for a name and saves the current docking layout under it as a new local layout through
 * MainDockingManager. The filename property is bound to the input; OK is enabled while it holds
 * text, sends the trimmed name and closes the hosting window on success.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;

namespace CommonControls.Controls.MainPlayer.DockingLayoutManage.LayoutManage
{
    /// <summary>
    /// Dialog opened by LayoutManage in its own window: OK does the change and closes the window; a
    /// failure is shown in a message box and the dialog stays open. Cancel only closes.
    /// </summary>
    public partial class SaveCurrentLayoutAsNew_Local : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts null, as no name is suggested.
        /// </summary>
        private string _filename;
        public string filename
        {
            get { return _filename; }
            set { if (_filename == value) return; _filename = value; OnPropertyChanged(nameof(filename)); }
        }

        public SaveCurrentLayoutAsNew_Local()
        {
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            InitializeComponent();
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is enabled only while IsNullOrEmpty(true) reports the filename as not empty; WPF
            // queries this again as input changes.
            e.CanExecute = !filename.IsNullOrEmpty(true);
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Leading and trailing spaces are trimmed before saving; the window closes only
                // when the save returns without throwing.
                MainDockingManager.Instance().SaveCurrentLayoutAsNew_Local(filename.Trim());
                Window.GetWindow(this)?.Close();
            }
            catch (Exception ex)
            {
                // Any exception from the save is shown with its own message, owned by the dialog's
                // window, and the typed name is kept.
                MessageBox.Show(Window.GetWindow(this), ex.Message, Strings.DockingLayoutManage_SaveCurrentLayoutAsNew_Local_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel saves nothing.
            Window.GetWindow(this)?.Close();
        }
    }
}
