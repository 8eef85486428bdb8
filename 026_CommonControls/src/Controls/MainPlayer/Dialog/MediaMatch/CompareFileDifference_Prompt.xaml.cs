/*
 * Presents a prompt window for a file difference comparison whose only action is Cancel. The
 * Cancel command closes the window and then asks the assigned manager to stop the comparison. The
 * caller sets compareFileDifferenceManager, and change notification lets XAML bind to it. With no
 * manager set, Cancel only closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.CompareFileDifference;

namespace CommonControls.Controls.MainPlayer.Dialog.MediaMatch
{
    /// <summary>
    /// CompareFileDifference_Prompt.xaml 的交互逻辑
    /// </summary>
    public partial class CompareFileDifference_Prompt : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
    {
        public CompareFileDifferenceManager compareFileDifferenceManager
        {
            get => _compareFileDifferenceManager;
            set
            {
                if (object.Equals(_compareFileDifferenceManager, value)) return;
                _compareFileDifferenceManager = value;
                OnPropertyChanged(nameof(compareFileDifferenceManager));
            }
        }
        private CompareFileDifferenceManager _compareFileDifferenceManager;

        public event PropertyChangedEventHandler PropertyChanged;

        public CompareFileDifference_Prompt()
        {
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));

            InitializeComponent();
        }
        
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
            // The window closes first, and the cancel request follows only when a manager is set.
            compareFileDifferenceManager?.CancelCompareFileDifference();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
