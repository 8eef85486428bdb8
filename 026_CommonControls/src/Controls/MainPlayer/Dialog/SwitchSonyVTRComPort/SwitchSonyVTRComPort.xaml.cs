/*
 * Lets the user choose a COM port for the VDCPManager singleton and restarts the manager on that
 * port when OK is pressed. The constructor seeds COMPort from the manager and the list of choices
 * from PortsHelper.GetCOMPortIDs before the XAML loads. OK is disabled while the manager reports
 * OKAY on the port already selected. Start is then called with the chosen port. Only
 * SAME_COM_PORT_VDCP_EXIST is treated as failure: it reverts the selection, shows an error in GUI
 * mode and keeps the dialog open. Every other status closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.IO;

namespace CommonControls.Controls.MainPlayer.Dialog.SwitchSonyVTRComPort
{
    /// <summary>
    /// Interaction logic for SwitchSonyVTRComPort.xaml
    /// </summary>
    public partial class SwitchSonyVTRComPort : INotifyPropertyChanged
    {
        private int _COMPort;
        public int COMPort
        {
            get { return _COMPort; }
            set
            {
                if (_COMPort == value)
                    return;

                _COMPort = value;
                this.OnPropertyChanged("COMPort");
            }
        }

        private List<int> _AvailableCOMPort;
        public List<int> AvailableCOMPort
        {
            get { return _AvailableCOMPort; }
            set
            {
                // List<int> does not override Equals, so this compares references; assigning a new
                // list with the same contents still notifies.
                if (object.Equals(_AvailableCOMPort, value))
                    return;

                _AvailableCOMPort = value;
                this.OnPropertyChanged("AvailableCOMPort");
            }
        }

        public SwitchSonyVTRComPort()
        {
            VDCPManager Instance = IXVELIO.ProgramPattern.Singleton<VDCPManager>.Instance;
            this.COMPort = Instance.COMPort;
            // The port list is read once here, so ports that appear later are not offered until
            // the dialog is reopened.
            this.AvailableCOMPort = PortsHelper.GetCOMPortIDs();
            this.InitializeComponent();
            CommandBindings.Add(new CommandBinding(
              IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK,
              OK_Executed,
              OK_CanExecute
            ));
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            VDCPManager Instance = IXVELIO.ProgramPattern.Singleton<VDCPManager>.Instance;
            if (
                Instance.Start(this.COMPort, true) ==
                VDCPManager.VDCPStatus.SAME_COM_PORT_VDCP_EXIST
             )
            {
                // The message is formatted before the revert below, so it names the port that was
                // refused.
                string msg = string.Format(
                    Strings.SwitchSonyVTRComPort_FailMessageContent,
                    this.COMPort
                    );
                {
                    // Reverts the selection to the port the manager holds after the failed Start.
                    this.COMPort = Instance.COMPort;

                    // Outside GUI mode, the only visible effect of the failure is the reverted
                    // port.
                    if (Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(
                        msg,
                        Strings.SwitchSonyVTRComPort_FailMessageTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    }
                }
                // Leaves DialogResult unset, so the dialog stays open for another choice.
                return;
            }
            this.DialogResult = true;
            e.Handled = true;
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            VDCPManager Instance = IXVELIO.ProgramPattern.Singleton<VDCPManager>.Instance;
            // For example, if the manager is OKAY on port 3 and 3 is selected, OK is disabled.
            // Selecting 4 enables it. If the status is anything other than OKAY, OK stays enabled
            // even on port 3, so the same port can be retried.
            if (Instance.vdcpStatus == VDCPManager.VDCPStatus.OKAY && this.COMPort == Instance.COMPort)
            { e.CanExecute = false; return; }

            e.CanExecute = true;
            return;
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
