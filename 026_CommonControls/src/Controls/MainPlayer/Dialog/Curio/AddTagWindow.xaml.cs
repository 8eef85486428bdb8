/*
 * Asks for tag text in a dialog: OK is enabled only while the text box holds at least one
 * character, OK closes with DialogResult true and Cancel with false, and the caller reads Tags
 * afterwards.
 */
using IXVELIO.WPF.Windows.RWindow;
using System.Windows.Input;
using IXVELIO.WPF.Commands;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
	public partial class AddTagWindow : RWindow,INotifyPropertyChanged
	{
        /// <summary>
        /// Returns the raw text box content, neither split nor trimmed.
        /// </summary>
        public string Tags
        {
            get
            {
                return tbTags.Text;
            }
        }

        public AddTagWindow()
        {
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, new ExecutedRoutedEventHandler(OK_Executed), new CanExecuteRoutedEventHandler(OK_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, new ExecutedRoutedEventHandler(Cancel_Executed)));
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Whitespace-only text still enables OK, since IsNullOrEmpty does not treat spaces as
            // empty.
            e.CanExecute = !string.IsNullOrEmpty(tbTags.Text);
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // WPF allows setting DialogResult only on a window opened with ShowDialog and throws
            // InvalidOperationException otherwise.
            DialogResult = true;
            Close();
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #region INotifyChanges

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) 
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
