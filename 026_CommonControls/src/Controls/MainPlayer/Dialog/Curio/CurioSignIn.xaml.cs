/*
 * Sign-in panel that sends the entered password to the Curio manager on a worker thread and closes
 * its hosting window on success. The SignIn routed command is enabled through CanSignIn.
 * IsSigningIn turns CanSignIn off while a request runs, so a second request cannot start over the
 * first.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;


namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for CurioSignIn.xaml
    /// </summary>
    public partial class CurioSignIn : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public bool IsSigningIn
        {
            get { return m_IsSigningIn; }
            set
            {
                if ((m_IsSigningIn == value) == true)
                {
                    return;
                }
                m_IsSigningIn = value;
                // CanSignIn depends on this flag, so its change is raised too, for anything that
                // reads it.
                OnPropertyChanged("CanSignIn");
                OnPropertyChanged("IsSigningIn");
            }
        }
        private bool CanSignIn
        {
            get
            {
                if(IsSigningIn == true)
                {
                    return false;
                }
                // Outside a running sign-in, the command is enabled only when the password box
                // passes this non-empty check.
                if (PB_Password.Password.IsNullOrEmpty(true) == false)
                {
                    return true;
                }
                return false;
            }
        }
        public CurioSignIn()
        {
            // This binding connects the SignIn command, when raised in this control, to the
            // execute and can-execute handlers below.
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.SignIn, SignIn_Executed, SignIn_CanExecute));
            InitializeComponent();
        }

        private bool m_IsSigningIn = false;

        private async void SignIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // Checked again, because Executed can be raised without a fresh CanExecute query.
            if (CanSignIn == false)
            {
                return;
            }
            IsSigningIn = true;
            try
            {
                var axPlayerController = AXPlayerController.Instance();
                var curioManager = axPlayerController.curioManager;
                // The password is read here on the UI thread, and only the CurioSignIn call runs
                // on the thread pool. The code after await resumes on the UI thread, so it can use
                // the window.
                string password = PB_Password.Password;
                bool bSucceed = await Task.Run(() => curioManager.CurioSignIn(password));
                Window window = Window.GetWindow(this);
                if (bSucceed == true)
                {
                    window.Close();
                }
                else
                {
                    // On failure the panel stays open, and IsSigningIn is reset in finally, so the
                    // user can try again.
                    MessageBox.Show(window.Owner, CommonControls.resources.Strings.CurioSignIn_FailPromptMessage, CommonControls.resources.Strings.CurioSignIn_FailPromptTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsSigningIn = false;
            }
        }

        private void SignIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSignIn;
        }

        [field: System.NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so a listener removed between the check and the call
            // cannot cause a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
