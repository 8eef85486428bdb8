/*
 * Gives start, stop and refresh commands for a Windows service reached through the ServiceManager
 * singleton. Each CanExecute handler reads ServiceStatus when WPF re-queries commands, so Start is
 * offered only while the service is Stopped and Stop only while it is Running. In any pending or
 * other state both are disabled. The Execute handlers call the manager and turn its ERROR or
 * NOT_REGISTERED results into error message boxes.
 */
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.WPF.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IrisWebServerConfigManager.Controls.Service
{
    /// <summary>
    /// Service.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Service : UserControl, INotifyPropertyChanged
    {
        public Service()
        {
            // Registering on the control lets Start, Stop and Refresh raised by any element inside
            // it reach these handlers.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Start, Start_Executed, Start_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Stop, Stop_Executed, Stop_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Refresh, Refresh_Executed, Refresh_CanExecute));

            InitializeComponent();
        }
        #region event
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        private void Start_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var service = Singleton<IrisWebServerLibrary.Service.ServiceManager>.Instance;
            // Status is read from the singleton on every query rather than cached here, so the
            // enabled state follows whatever ServiceStatus reports at that moment.
            e.CanExecute = service.ServiceStatus == System.ServiceProcess.ServiceControllerStatus.Stopped;
        }

        private void Start_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var service = Singleton<IrisWebServerLibrary.Service.ServiceManager>.Instance;
            // Only ERROR and NOT_REGISTERED are reported; any other result ends without a
            // message.
            var result = service.Start();
            if (result.result == IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.ERROR)
            {
                MessageBox.Show("Service could not be started", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (result.result == IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.NOT_REGISTERED)
            {
                System.Windows.MessageBox.Show("Service not registered", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #region routed command handlers
        private void Stop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var service = Singleton<IrisWebServerLibrary.Service.ServiceManager>.Instance;
            // Stop is enabled only in the Running state; StopPending, Paused and similar states
            // disable it as well as Start.
            e.CanExecute = service.ServiceStatus == System.ServiceProcess.ServiceControllerStatus.Running;
        }

        private void Stop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var service = Singleton<IrisWebServerLibrary.Service.ServiceManager>.Instance;
            // As with Start, only ERROR and NOT_REGISTERED produce a message.
            var result = service.Stop();
            if (result.result == IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.ERROR)
            {
                MessageBox.Show("Service could not be stopped", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (result.result == IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.NOT_REGISTERED)
            {
                System.Windows.MessageBox.Show("Service not registered", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refresh stays enabled in every state, so it can still be used when Start and Stop
            // are both disabled.
            e.CanExecute = true;
        }

        private void Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var service = Singleton<IrisWebServerLibrary.Service.ServiceManager>.Instance;
            // Delegates entirely to the manager; this control keeps no service status of its own.
            service.Refresh();
        }
        #endregion
    }
}
