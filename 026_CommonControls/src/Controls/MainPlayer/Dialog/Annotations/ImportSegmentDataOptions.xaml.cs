/*
 * Modal options dialog for a segment data import. When the OK command runs, the state of the
 * rbReplaceSegmentDataType radio button is copied into IsReplacingSegmentDataType and DialogResult
 * is set to true, so the caller reads the property after ShowDialog returns true.
 */
using IXVELIO.WPF.Windows.RWindow;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ImportSegmentDataOptions.xaml
    /// </summary>
    public partial class ImportSegmentDataOptions : RWindow, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// True when the user chose to replace the segment data type; PropertyChanged is raised
        /// only when the value actually changes.
        /// </summary>
        public bool IsReplacingSegmentDataType
        {
            get { return _IsReplacingSegmentDataType; }
            set
            {
                if (_IsReplacingSegmentDataType == value)
                    return;
                _IsReplacingSegmentDataType = value;
                OnPropertyChanged("IsReplacingSegmentDataType");
            }
        }
        private bool _IsReplacingSegmentDataType = false;
        #endregion

        public ImportSegmentDataOptions()
        {
            InitializeComponent();
            // Routes the shared OK routed command to this window's handlers, so any control bound
            // to that command triggers OK_Executed.
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IsReplacingSegmentDataType = (bool)rbReplaceSegmentDataType.IsChecked;
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
