/*
 * Lets the user pick an SDI card number and channel, and switches the shared InstanceManager pipe
 * to them when OK is pressed. The constructor seeds both properties from the singleton before the
 * XAML loads, so the editors start at the current selection. On OK, StartPipe is tried with the
 * chosen pair. On failure, the properties roll back to the values the manager reports, an error
 * box is shown only in GUI mode, and the dialog stays open. On success, DialogResult is set to
 * true, which closes the dialog.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.IO;

namespace CommonControls.Controls.MainPlayer.Dialog.SwitchSDICardNoChannel
{
    /// <summary>
    /// Interaction logic for SwitchSDICardNoChannel.xaml
    /// </summary>
    public partial class SwitchSDICardNoChannel : INotifyPropertyChanged
    {
        private int _SDICardNo;
        public int SDICardNo
        {
            get { return _SDICardNo; }
            set
            {
                if (_SDICardNo == value)
                    return;

                _SDICardNo = value;
                this.OnPropertyChanged("SDICardNo");
            }
        }

        private int _SDIChannel;
        public int SDIChannel
        {
            get { return _SDIChannel; }
            set
            {
                if (_SDIChannel == value)
                    return;

                _SDIChannel = value;
                this.OnPropertyChanged("SDIChannel");
            }
        }

        public SwitchSDICardNoChannel()
        {
            InstanceManager IM = IXVELIO.ProgramPattern.Singleton<InstanceManager>.Instance;
            // Seeded before InitializeComponent, so the bindings first see the manager's current
            // card and channel.
            this.SDICardNo = IM.sdiCardNo;
            this.SDIChannel = IM.sdiChannel;
            this.InitializeComponent();
            CommandBindings.Add(new CommandBinding(
              IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK,
              OK_Executed
            ));
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            InstanceManager IM = IXVELIO.ProgramPattern.Singleton<InstanceManager>.Instance;
            if (IM.StartPipe(this.SDICardNo, this.SDIChannel, true) == false)
            {
                // This is a rollback: the editors return to the manager's values rather than
                // keeping the pair that failed.
                this.SDICardNo = IM.sdiCardNo;
                this.SDIChannel = IM.sdiChannel;
                // The message is built after the rollback, so it shows the manager's current card
                // and channel, not the pair just attempted.
                string msg = string.Format(
                    Strings.SwitchSDICardNoChannel_FailMessageContent,
                    this.SDICardNo,
                    this.SDIChannel
                    );
                // Outside GUI mode, a failure is silent apart from the rollback.
                if (Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(
                     msg,
                     Strings.SwitchSDICardNoChannel_FailMessageTitle,
                     MessageBoxButton.OK,
                     MessageBoxImage.Error);
                }
                // Returns without setting DialogResult or e.Handled, so the dialog stays open.
                return;
            }
            this.DialogResult = true;
            e.Handled = true;
        }

        #region INotifyPropertyChanged Implementation ---------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
