/*
 * Hosts a text box for a pasted annotation link. OK parses the text into annotation project
 * parameters and hands them to the player controller to run as a hyperlink. Cancel only raises
 * ExitEvent, so the hosting window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVELIO.WPF.Commands;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for OpenLink.xaml
    /// </summary>
    public partial class OpenLink : UserControl, INotifyPropertyChanged
    {
        public OpenLink()
        {
            InitializeComponent();

            this.CommandBindings.Add(
            new CommandBinding(
                GeneralRoutedUICommands.OK,
                OK_Executed,
                OK_CanExecute));
            this.CommandBindings.Add(
            new CommandBinding(
                GeneralRoutedUICommands.Cancel,
                Cancel_Executed));

        }

        public event EventHandler<EventArgs> ExitEvent;

        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommandLineArgs theArgs = new CommandLineArgs();

            // Only annotationParams is filled from the text; every other setting keeps the value a
            // new CommandLineArgs starts with.
            theArgs.annotationParams = CommandLineArgs.AnnotationProjectParams.Parse(this.tbLink.Text);

            // ExitEvent is raised before the link runs, so the hosting dialog closes before the
            // controller acts on the project.
            this.OnExit(EventArgs.Empty);

            AXPlayerController.Instance().ExecuteFromHyperlink(theArgs);
        }
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            // Always enabled; the link text is not checked here before parsing.
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.OnExit(EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        
    }
}
