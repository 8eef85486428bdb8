using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications.InstanceSync;
using static CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncServiceBuilder;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern.Tasks;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.InstanceSyncManage
{
    /// <summary>
    /// Interaction logic for InstanceSyncManage.xaml
    /// </summary>
    public partial class InstanceSyncManage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        private CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncServiceBuilder.Config _config;

        public event PropertyChangedEventHandler PropertyChanged;

        public CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncServiceBuilder.Config config
        {
            get
            {
                return this._config;
            }
            set
            {
                if (object.Equals(this._config, value))
                {
                    return;
                }
                this._config = value;
                this.OnPropertyChanged("config");
            }
        }

        public InstanceSyncManage()
        {
            CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncServiceBuilder.Config config = AXPlayerController.Instance(null, false, null).instanceSyncManager.client.serviceClientConfig;
            if (config == null)
            {
                this.config = new CommonControls.Code.MainPlayer.Applications.InstanceSync.Service.SyncServiceBuilder.Config();
                CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.InstanceSync.SyncFrom syncFrom = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data.instanceSync.syncFrom;
                this.config.IpAddress = syncFrom.ipAddress;
                this.config.PortNo_TCP = syncFrom.portNo;
            }
            else
            {
                this.config = config.Clone();
            }
            System.Windows.Input.CommandBinding commandBinding = new System.Windows.Input.CommandBinding(InstanceSyncManage.Commands.ToggleClientConnect, new System.Windows.Input.ExecutedRoutedEventHandler(this.ToggleClientConnect_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(this.ToggleClientConnect_CanExecute));
            this.CommandBindings.Add(commandBinding);
            System.Windows.Input.CommandBinding commandBinding2 = new System.Windows.Input.CommandBinding(InstanceSyncManage.Commands.ToggleHostStart, new System.Windows.Input.ExecutedRoutedEventHandler(this.ToggleHostStart_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(this.ToggleHostStart_CanExecute));
            this.CommandBindings.Add(commandBinding2);
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this.InstanceSyncManage_Loaded);
        }

        private void InstanceSyncManage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (window == null)
            {
                return;
            }
            IXVELIO.Events.ExWeakEventManagerHelper.RemoveAndAddHandler<System.Windows.Window, System.ComponentModel.CancelEventArgs>(window, "Closing", new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.Win_Closing));
        }

        private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Window window = sender as System.Windows.Window;
            CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncClient.ConnectingProcess connectingProcess = AXPlayerController.Instance(null, false, null).instanceSyncManager.client.connectingProcess;
            if (connectingProcess != null)
            {
                connectingProcess.Cancel();
            }
            if (window != null)
            {
                System.Windows.WeakEventManager<System.Windows.Window, System.ComponentModel.CancelEventArgs>.RemoveHandler(window, "Closing", new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.Win_Closing));
            }
            CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings data = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            data.instanceSync.syncFrom.ipAddress = this.config.IpAddress;
            data.instanceSync.syncFrom.portNo = this.config.PortNo_TCP;
            data.Save();
        }

        private void ToggleClientConnect_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private async void ToggleClientConnect_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            InstanceSyncManager instanceSyncManager = AXPlayerController.Instance(null, false, null).instanceSyncManager;
            CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncClient.ConnectingTaskResult taskResult = await instanceSyncManager.client.ToggleConnectTask(this.config).ConfigureAwait(false);
            CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncClient.ConnectingTaskResult rs = taskResult;
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                System.Windows.DependencyObject dependencyObject = e.OriginalSource as System.Windows.DependencyObject;
                if (dependencyObject == null)
                {
                    return;
                }
                System.Windows.Window window = System.Windows.Window.GetWindow(dependencyObject);
                if (window == null)
                {
                    return;
                }
                if (!window.IsVisible)
                {
                    return;
                }
                if (rs.status != IXVELIO.ProgramPattern.Tasks.TaskResult.Status.FAIL)
                {
                    return;
                }
                string caption = "Failed to connect to the instance";
                if (rs.connectResult == CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncClient.ConnectResult.FAIL_HAS_CONNECTED_CLIENTS)
                {
                    string question = "To connect to the other instance, all instances connected to this instance must be disconnected. " + System.Environment.NewLine + System.Environment.NewLine + "Are you sure to continue?";
                    MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
                    if (AXPlayerController.Instance(null, false, null).isGUIMode())
                    {
                        messageBoxResult = System.Windows.MessageBox.Show(window, question, caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    }
                    if (messageBoxResult != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    if (instanceSyncManager.host.service != null)
                    {
                        instanceSyncManager.host.service.DisconnectAllClients();
                    }
                    this.ToggleClientConnect_Executed(sender, e);
                    return;
                }
                else
                {
                    string message = "Service on instance with the IP address and Port No. is not started " + System.Environment.NewLine + "or not reachable (e.g. blocked by firewall).";
                    if (rs.connectResult == CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncClient.ConnectResult.FAIL_SELF_CONNECT)
                    {
                        message = "Cannot connect to the self instance.";
                    }
                    if (AXPlayerController.Instance(null, false, null).isGUIMode())
                    {
                        System.Windows.MessageBox.Show(window, message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    return;
                }
            });
        }

        private void ToggleHostStart_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private async void ToggleHostStart_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            InstanceSyncManager instanceSyncManager = AXPlayerController.Instance(null, false, null).instanceSyncManager;
            CommonControls.Code.MainPlayer.Applications.InstanceSync.InstanceSyncHost.ToggleStartProcess toggleStartingProcess = instanceSyncManager.host.toggleStartingProcess;
            if (toggleStartingProcess.isRunning)
            {
                toggleStartingProcess.Cancel();
            }
            else
            {
                await toggleStartingProcess.RunActionTaskAsync().ConfigureAwait(false);
                System.Windows.Application.Current.Dispatcher.Invoke(delegate
                {
                    System.Windows.DependencyObject dependencyObject = e.OriginalSource as System.Windows.DependencyObject;
                    if (dependencyObject == null)
                    {
                        return;
                    }
                    System.Windows.Window window = System.Windows.Window.GetWindow(dependencyObject);
                    if (window == null)
                    {
                        return;
                    }
                    if (!window.IsVisible)
                    {
                        return;
                    }
                    if (instanceSyncManager.host.status != InstanceSyncHost.Status.ERROR)
                    {
                        return;
                    }
                    string caption = "Failed to start host service";
                    string text = "Service could not be started. Please check the Port No. is already in use by another process or blocked by firewall.";
                    if (AXPlayerController.Instance(null, false, null).isGUIMode())
                    {
                        System.Windows.MessageBox.Show(window, text, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                });
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public class Commands
        {
            public static readonly System.Windows.Input.RoutedUICommand ToggleClientConnect = new System.Windows.Input.RoutedUICommand("ToggleClientConnect", "ToggleClientConnect", typeof(InstanceSyncManage.Commands));
            public static readonly System.Windows.Input.RoutedUICommand ToggleHostStart = new System.Windows.Input.RoutedUICommand("ToggleHostStart", "ToggleHostStart", typeof(InstanceSyncManage.Commands));
        }

    }
}
