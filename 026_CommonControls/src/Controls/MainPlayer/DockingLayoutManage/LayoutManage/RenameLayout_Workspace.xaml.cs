/*
 * Lets the user give an existing docking layout a new description. The text box edits the bindable
 * description, and OK passes the trimmed text, the layout captured at construction and saveType to
 * the docking layout manager's Rename. The command bindings are registered on this control, so OK
 * and Cancel commands raised from inside it reach the handlers below.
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
    public partial class RenameLayout_Workspace : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the description setter so the bound text box and the command state follow
        /// changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _description;
        public string description
        {
            get { return _description; }
            // The equality check skips the notification when the same text is assigned again.
            set { if (_description == value) return; _description = value; OnPropertyChanged(nameof(description)); }
        }

        /// <summary>
        /// The layout to rename, fixed for the life of the dialog; it may be null, in which case
        /// the box starts with a null description.
        /// </summary>
        private readonly MainDockingManager.OnlineDockingLayoutData targetLayout;

        /// <summary>Set by LayoutManage: USER for the user's own layouts, GROUP for group layouts.</summary>
        public DockingLayoutManager.SaveType saveType { get; set; } = DockingLayoutManager.SaveType.USER;

        public RenameLayout_Workspace(MainDockingManager.OnlineDockingLayoutData targetLayout)
        {
            this.targetLayout = targetLayout;
            // Prefills the box with the current description so the user edits it rather than
            // retyping it.
            description = targetLayout?.description;
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            InitializeComponent();
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is enabled only while IsNullOrEmpty(true) reports the description as not empty;
            // WPF queries this again as input changes.
            e.CanExecute = !description.IsNullOrEmpty(true);
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The window closes only when Rename returns without throwing, so after a failure
                // the typed text stays in the box for another try.
                AnnotationProjectManager.Instance.dockingLayoutManager.Rename(targetLayout, description.Trim(), saveType);
                Window.GetWindow(this)?.Close();
            }
            catch (Exception ex)
            {
                // The message box is owned by the dialog's window so it appears over it.
                MessageBox.Show(Window.GetWindow(this), ex.Message, Strings.DockingLayoutManage_RenameLayout_Workspace_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel discards the edited text; nothing is sent to the manager.
            Window.GetWindow(this)?.Close();
        }
    }
}
