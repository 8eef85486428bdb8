/*
 * Shows a project invitation letter in an embedded browser and lets the user copy it or hand it to
 * the default mail client. Setting invitationInfo raises PropertyChanged, which the control
 * handles itself. It asks ExternalInterface for the letter HTML and the mail-to target, then loads
 * the HTML into the browser. The copy and mail commands both select and copy the browser's
 * document, and the mail command then starts the mail-to target through the shell. Cancel raises
 * ExitEvent for the hosting window.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using CommonControls.Code.MainPlayer.AnnotationProject;
    using CommonControls.Code.MainPlayer.Data;

    using IXVELIO.WPF.Commands;

    /// <summary>
    /// Interaction logic for SendProjectInvite.xaml
    /// </summary>
    public partial class SendProjectInvite : UserControl, INotifyPropertyChanged
    {
        private ExternalInterface.InvitationInformation invitationInfoValue;

        public ExternalInterface.InvitationInformation invitationInfo
        {
            get
            {
                return this.invitationInfoValue;
            }

            set
            {
                // object.Equals handles nulls and defers to the type's Equals, so assigning an
                // equal value skips rebuilding the letter.
                if (object.Equals(this.invitationInfoValue, value))
                {
                    return;
                }

                this.invitationInfoValue = value;
                this.OnPropertyChanged("invitationInfo");
            }
        }



        private string invitationLetterHTMLValue;

        /// <summary>
        /// Derived from invitationInfo; within this class only SendProjectInvite_PropertyChanged
        /// sets it.
        /// </summary>
        public string InvitationLetterHTML
        {
            get
            {
                return this.invitationLetterHTMLValue;
            }

            set
            {
                if (string.Equals(this.invitationLetterHTMLValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.invitationLetterHTMLValue = value;
                this.OnPropertyChanged("InvitationLetterHTML");
            }
        }

        private string invitationMailToValue;

        /// <summary>
        /// The target that the mail command passes to Process.Start, also derived from
        /// invitationInfo.
        /// </summary>
        public string InvitationMailTo
        {
            get
            {
                return this.invitationMailToValue;
            }

            set
            {
                if (string.Equals(this.invitationMailToValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.invitationMailToValue = value;
                this.OnPropertyChanged("InvitationMailTo");
            }
        }

        public SendProjectInvite()
        {
            // The handler is attached before InitializeComponent, but it uses webBrowser, which
            // exists only once InitializeComponent has run, so invitationInfo must be set after
            // construction.
            this.PropertyChanged += new PropertyChangedEventHandler(this.SendProjectInvite_PropertyChanged);
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel,
                                                        this.Cancel_Executed));
            // Both custom commands come from the nested Commands class, and invocations of them
            // from the XAML are routed to these handlers.
            this.CommandBindings.Add(new CommandBinding(Commands.OpenMailClient,
                                                       this.OpenMailClient_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.CopyToClipboard,
                                                       this.CopyToClipboard_Executed));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Respond to updates in properties
        /// </summary>
        /// <param name="sender">object sending notification</param>
        /// <param name="e">Arguments of the notification</param>
        private void SendProjectInvite_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only invitationInfo triggers a rebuild. The two derived properties also raise
            // PropertyChanged and come back through this handler, where they are ignored.
            if (e.PropertyName == "invitationInfo")
            {
                this.InvitationLetterHTML = ExternalInterface.GetInvitationLetterHTML(this.invitationInfo);
                this.InvitationMailTo = ExternalInterface.GetInvitationMailTo(this.invitationInfo);

                // The browser renders the generated string directly, so the copy operations act on
                // this document.
                webBrowser.NavigateToString(this.InvitationLetterHTML);
            }
        }

        /// <summary>
        /// Notify the exit from the control
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;

        /// <summary>
        /// Exit the control and send notification
        /// </summary>
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
                ExitEvent(this, args);
        }

        /// <summary>
        /// Allow close of dialog
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments of the event</param>
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Close the window
            OnExit(new EventArgs());
        }

        /// <summary>
        /// Select the content and copy to clipboard
        /// </summary>
        private void CopyInvitationLetterToClipboard()
        {
            // The document is reached through dynamic binding. If no document is loaded the call
            // throws, and the caller's catch shows the message.
            dynamic doc = webBrowser.Document;
            // SelectAll must come before Copy, because Copy takes whatever is currently selected.
            doc.ExecCommand("SelectAll", true, null);
            doc.ExecCommand("Copy", false, null);
        }

        private void CopyToClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Copy the html as a string and text as a text
                this.CopyInvitationLetterToClipboard();

                MessageBox.Show(resources.Strings.SendProjectInvite_CopyToClipboard_MessageContent,
                                resources.Strings.SendProjectInvite_CopyToClipboard_MessageTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the browser document, is shown as the exception
                // message rather than rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Open the default mail client
        /// </summary>
        /// <param name="sender">Object that sent the request</param>
        /// <param name="e">Additionnal arguments</param>
        private void OpenMailClient_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Copy the html as a string and text as a text
                this.CopyInvitationLetterToClipboard();

                // The copy and this message both come before the mail client is started, so the
                // letter is already on the clipboard when it opens.
                MessageBox.Show(resources.Strings.SendProjectInvite_OpenEmailClient_MessageContent,
                                resources.Strings.SendProjectInvite_OpenEmailClient_MessageTitle,
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);

                // The mail-to target is wrapped in double quotes and started through the shell,
                // which opens its default handler.
                System.Diagnostics.Process.Start("\"" + this.InvitationMailTo + "\"");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The owner type SendProjectInvite ties these routed commands to this control, and the
        /// constructor binds them to their handlers.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand OpenMailClient = new RoutedUICommand("OpenMailClient",
                                                                                        "OpenMailClient",
                                                                                        typeof(SendProjectInvite));

            public static readonly RoutedUICommand CopyToClipboard = new RoutedUICommand("CopyToClipboard",
                                                                                        "CopyToClipboard",
                                                                                        typeof(SendProjectInvite));
        }
    }
}
