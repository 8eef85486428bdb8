/*
 * Activates the player license online from an email address and an activation key. The OK command,
 * gated by OK_CanExecute, starts DoActivation. DoActivation runs the license call on a worker
 * thread, then either shows a success message and closes the window, or turns the result's return
 * code into a message held in errMsg. The isActivating flag is shared state: it disables OK, and
 * through the window Closing handler attached on Loaded it stops the window from closing while
 * activation is running. Navigate starts the process or URI given as the command parameter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Windows;
using System.ComponentModel;

namespace CommonControls.Controls.MainPlayer.OnlineActivation
{
    /// <summary>
    /// Interaction logic for OnlineActivation.xaml
    /// </summary>
    public partial class OnlineActivation : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// True while DoActivation is waiting on the worker; OK_CanExecute and Win_Closing both
        /// read it.
        /// </summary>
        private bool _isActivating = false;
        public bool isActivating
        {
            get { return _isActivating; }
            set
            {
                if (_isActivating == value)
                    return;
                _isActivating = value;
                OnPropertyChanged("isActivating");
            }
        }

        private string _email = null;
        public string email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;
                _email = value;
                OnPropertyChanged("email");
            }
        }

        private string _activationKey = null;
        public string activationKey
        {
            get { return _activationKey; }
            set
            {
                if (string.Equals(_activationKey, value, StringComparison.Ordinal))
                    return;
                _activationKey = value;
                OnPropertyChanged("activationKey");
            }
        }

        public class Commands
        {
            public Commands()
            { }
        }

        /// <summary>
        /// Makes the control look up a default style keyed by its own type instead of the base
        /// UserControl style.
        /// </summary>
        static OnlineActivation()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OnlineActivation), new FrameworkPropertyMetadata(typeof(OnlineActivation)));
        }
        /// <summary>
        /// Holds the text of the last failed attempt; DoActivation clears it at the start of each
        /// attempt.
        /// </summary>
        private string _errMsg = null;
        public string errMsg
        {
            get { return _errMsg; }
            set
            {
                if (string.Equals(_errMsg, value, StringComparison.Ordinal))
                    return;
                _errMsg = value;
                OnPropertyChanged("errMsg");
            }
        }



        /// <summary>
        /// Builds a mail link to the configured support address with a fixed subject line.
        /// </summary>
        public string supportEmailLink
        {
            get
            {
                return string.Format("mailto:{0}?subject={1}", Code.MainPlayer.ApplicationSettings.Config.SupportEmailAddress, "Player activation issue");
            }
        }

        public OnlineActivation()
        {
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Navigate, Navigate_Executed));
            // The window hook waits for Loaded because Window.GetWindow finds the host only once
            // the control sits in a window's tree.
            this.Loaded += OnlineActivation_Loaded;
            InitializeComponent();
        }

        private void OnlineActivation_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            if (win != null)
            {
                // Removing the handler before adding it keeps a repeated Loaded event from
                // attaching Win_Closing twice.
                win.Closing -= Win_Closing;
                win.Closing += Win_Closing;
            }
        }

        private void Win_Closing(object sender, CancelEventArgs e)
        {
            // Cancels any close request, including the title-bar close, while activation is in
            // progress.
            if (isActivating)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// async void because a command handler starts it; every exception is caught inside, so
        /// none escapes to the caller.
        /// </summary>
        private async void DoActivation()
        {
            // Set before the await so that OK turns disabled and the window cannot close during
            // the call.
            isActivating = true;
            errMsg = null;
            try
            {

                Code.MainPlayer.Applications.LicenseMgr.OnlineActivation.Result rs = null;
                // The blocking license call runs off the UI thread; rs is assigned inside the
                // lambda and read after the await resumes.
                await Task.Run(() =>
                {
                    rs = Code.MainPlayer.Applications.LicenseMgr.instance.DoOnlineActivation(email, activationKey);
                });
                if (rs.success)
                {
                    // The flag is cleared before win.Close(), otherwise Win_Closing would cancel
                    // that close.
                    isActivating = false;
                    MessageBox.Show(resources.Strings.OnlineActivation_ActivateSuccess_MessageBoxContent, resources.Strings.OnlineActivation_Activate_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    var win = Window.GetWindow(this);
                    win.Close();
                }
                else
                {
                    // The general message is the default, and known return codes replace it below;
                    // any other code uses the messages carried in rs.errors.
                    var err_msg = resources.Strings.OnlineActivation_ActivateFail_GeneralError_MessageBoxContent;
                    if (rs.returnCode == Code.MainPlayer.Applications.LicenseMgr.OnlineActivation.Result.ReturnCode.NETWORK_ERROR)
                    {
                        err_msg = resources.Strings.OnlineActivation_ActivateFail_NetworkError_MessageBoxContent;
                    }
                    else if (rs.returnCode == Code.MainPlayer.Applications.LicenseMgr.OnlineActivation.Result.ReturnCode.PARSING_RESULT_ERROR)
                    {
                        err_msg = resources.Strings.OnlineActivation_ActivateFail_ParsingResultError_MessageBoxContent;
                    }
                    else if (rs.returnCode == Code.MainPlayer.Applications.LicenseMgr.OnlineActivation.Result.ReturnCode.INVALID_EMAIL_OR_ACTIVATION_KEY)
                    {
                        err_msg = resources.Strings.OnlineActivation_ActivateFail_InvalidEmailOrActivationKey_MessageBoxContent;
                    }
                    else if (rs.returnCode == Code.MainPlayer.Applications.LicenseMgr.OnlineActivation.Result.ReturnCode.LICENSE_ACTIVATION_TIMES_EXCEED)
                    {
                        // The activation limit from the result is inserted into the message; for
                        // example, a maxActivationCount of 3 puts 3 into the text.
                        err_msg = string.Format(resources.Strings.OnlineActivation_ActivateFail_LicenseActivationTimesExceed_MessageBoxContent, rs.maxActivationCount);
                    }
                    else
                    {
                        // The msg of each error is combined with Environment.NewLine between
                        // entries, so two errors appear on two lines.
                        err_msg = rs.errors.Select(err => err.msg).sJoin(Environment.NewLine);
                    }
                    errMsg = err_msg;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown on the worker and rethrown by the await, is
                // shown as a plain message box.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs on every path, so OK becomes available again and the window can close after
                // success, failure or an exception.
                isActivating = false;
            }
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isActivating && !email.IsNullOrEmpty(true) && !activationKey.IsNullOrEmpty(true);
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DoActivation();
        }


        
        private void Navigate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter is handed to the shell as a file or URI; any failure, including a
                // missing or non-string parameter, is swallowed.
                Process.Start(new ProcessStartInfo(e.Parameter as string));
            } catch (Exception) { }

        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
