/*
 * A modal name-entry dialog for either a new folder or a new project. The constructor uses the
 * bool to pick a localized prompt and default name, and binds the OK and Cancel routed commands.
 * It exposes name, title and displayMessage to the XAML as properties that raise change
 * notifications. OK is enabled only while name is non-empty, and the OK and Cancel handlers set
 * DialogResult to true or false, which closes the window when it was opened with ShowDialog.
 */
using IXVELIO.WPF.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ProjectAndFolderNameEntry.xaml
    /// </summary>
    public partial class ProjectAndFolderNameEntry : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
    {
        private string m_name;
        private string m_title;
        private string m_displayMessage;
        public ProjectAndFolderNameEntry(bool bFolder)
        {
            InitializeComponent();
            // OK_CanExecute is registered as the CanExecute handler, so WPF re-queries it and
            // greys out OK whenever name is null or empty.
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            if (bFolder)
            {
                title = CommonControls.resources.Strings.EnterFolderName;
                name = CommonControls.resources.Strings.NewFolder;
            }
            else
            {
                title = CommonControls.resources.Strings.EnterProjectName;
                name = CommonControls.resources.Strings.NewProject;
            }
            // displayMessage is derived from title only here, so later changes to title do not
            // update it; a title of "Enter folder name" gives "Enter folder name:".
            displayMessage = title + ":";
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public string name
        {
            get { return m_name; }
            set
            {
                // An ordinal comparison returns early when the value is unchanged, so bindings get
                // no redundant notification; the same pattern guards title and displayMessage.
                if (string.Equals(m_name, value, StringComparison.Ordinal))
                    return;
                m_name = value;
                OnPropertyChanged("name");
            }
        }
        public string title
        {
            get { return m_title; }
            set
            {
                if (string.Equals(m_title, value, StringComparison.Ordinal))
                    return;
                m_title = value;
                OnPropertyChanged("title");
            }
        }
        public string displayMessage
        {
            get { return m_displayMessage; }
            set
            {
                if (string.Equals(m_displayMessage, value, StringComparison.Ordinal))
                    return;
                m_displayMessage = value;
                OnPropertyChanged("displayMessage");
            }
        }
  
        void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }
        void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !string.IsNullOrEmpty(name);
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
