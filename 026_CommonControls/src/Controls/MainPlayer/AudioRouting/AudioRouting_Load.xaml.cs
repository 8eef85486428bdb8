using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace CommonControls.Controls.MainPlayer.AudioRouting
{
    /// <summary>
    /// Interaction logic for Load.xaml
    /// </summary>
    public partial class Load : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        private CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingManager.SourceType _sourceType;

        private Load.LocalOptions _local;

        private Load.OnlineOptions _online;

        public event PropertyChangedEventHandler PropertyChanged;

        public CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingManager.SourceType sourceType
        {
            get
            {
                return this._sourceType;
            }
            set
            {
                if (this._sourceType == value)
                {
                    return;
                }
                this._sourceType = value;
                this.OnPropertyChanged("sourceType");
            }
        }

        public Load.LocalOptions local
        {
            get
            {
                return this._local;
            }
            set
            {
                if (object.Equals(this._local, value))
                {
                    return;
                }
                this._local = value;
                this.OnPropertyChanged("local");
            }
        }

        public Load.OnlineOptions online
        {
            get
            {
                return this._online;
            }
            set
            {
                if (object.Equals(this._online, value))
                {
                    return;
                }
                this._online = value;
                this.OnPropertyChanged("online");
            }
        }

        private CommonControls.Code.MainPlayer.AudioRoutingManager.ProfilesManager_Local localMgr = Singleton<CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingManager>.Instance.localMgr;

        private CommonControls.Code.MainPlayer.AudioRoutingManager.ProfilesManager_Online onlineMgr = Singleton<CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingManager>.Instance.onlineMgr;

        public Load()
        {
            this.local = new Load.LocalOptions
            {
                selectedProfile = this.localMgr.profiles.FirstOrDefault<CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Local>()
            };
            this.online = new Load.OnlineOptions();
            System.Windows.Input.CommandBinding commandBinding = new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Load, new System.Windows.Input.ExecutedRoutedEventHandler(this.Load_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(this.Load_CanExecute));
            this.CommandBindings.Add(commandBinding);
            System.Windows.Input.CommandBinding commandBinding2 = new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, new System.Windows.Input.ExecutedRoutedEventHandler(this.Cancel_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(this.Cancel_CanExecute));
            this.CommandBindings.Add(commandBinding2);
            System.Windows.Input.CommandBinding commandBinding3 = new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Delete, new System.Windows.Input.ExecutedRoutedEventHandler(this.Delete_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(this.Delete_CanExecute));
            this.CommandBindings.Add(commandBinding3);
            System.Windows.WeakEventManager<CommonControls.Code.MainPlayer.AudioRoutingManager.ProfilesManager_Online, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(this.onlineMgr, "PropertyChanged", new System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>(this.ProfilesManager_Online_PropertyChanged));
            this.Loaded += new System.Windows.RoutedEventHandler(this.Load_Loaded);
            this.InitializeComponent();
        }

        private void Load_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (window == null)
            {
                return;
            }
            System.Windows.WeakEventManager<System.Windows.Window, System.ComponentModel.CancelEventArgs>.AddHandler(window, "Closing", new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.Win_Closing));
        }

        private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.onlineMgr.DeleteAsyncCancel();
        }

        private void ProfilesManager_Online_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "isEnabled" && !this.onlineMgr.isEnabled)
            {
                this.sourceType = AudioRoutingManager.SourceType.LOCAL;
            }
        }

        private void Load_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            AudioRoutingManager.SourceType sourceType = this.sourceType;
            if (sourceType != AudioRoutingManager.SourceType.LOCAL)
            {
                if (sourceType != AudioRoutingManager.SourceType.ONLINE)
                {
                    return;
                }
                if (!this.onlineMgr.canDoAction)
                {
                    return;
                }
                if (this.online.selectedProfile == null)
                {
                    return;
                }
                e.CanExecute = true;
                return;
            }
            else
            {
                if (this.local.selectedProfile == null)
                {
                    return;
                }
                e.CanExecute = true;
                return;
            }
        }

        private void Load_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            AudioRoutingManager.SourceType sourceType = this.sourceType;
            if (sourceType == AudioRoutingManager.SourceType.LOCAL)
            {
                this.LoadLocal();
                return;
            }
            if (sourceType != AudioRoutingManager.SourceType.ONLINE)
            {
                return;
            }
            this.LoadOnline();
        }

        private void Cancel_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (this.onlineMgr.deleteProcess.isRunning)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (window != null)
            {
                window.Close();
            }
        }

        private void Delete_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            AudioRoutingManager.SourceType sourceType = this.sourceType;
            if (sourceType != AudioRoutingManager.SourceType.LOCAL)
            {
                if (sourceType != AudioRoutingManager.SourceType.ONLINE)
                {
                    return;
                }
                if (!this.onlineMgr.canDoAction)
                {
                    return;
                }
                if (this.online.selectedProfile == null)
                {
                    return;
                }
                e.CanExecute = true;
                return;
            }
            else
            {
                if (this.local.selectedProfile == null)
                {
                    return;
                }
                e.CanExecute = true;
                return;
            }
        }

        private void Delete_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            AudioRoutingManager.SourceType sourceType = this.sourceType;
            if (sourceType == AudioRoutingManager.SourceType.LOCAL)
            {
                this.DeleteLocal();
                return;
            }
            if (sourceType != AudioRoutingManager.SourceType.ONLINE)
            {
                return;
            }
            this.DeleteOnline();
        }

        private void LoadLocal()
        {
            if (this.local.selectedProfile == null)
            {
                return;
            }
            this.localMgr.Load(this.local.selectedProfile);
            if (AXPlayerController.Instance(null, false, null).isGUIMode())
            {
                System.Windows.MessageBox.Show(Strings.AudioRouting_Load_Local_LoadSuccess, Strings.AudioRouting_Load_Local_LoadSuccess, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void LoadOnline()
        {
            if (this.online.selectedProfile == null)
            {
                return;
            }
            this.onlineMgr.Load(this.online.selectedProfile);
            if (AXPlayerController.Instance(null, false, null).isGUIMode())
            {
                System.Windows.MessageBox.Show(Strings.AudioRouting_Load_Online_LoadSuccess, Strings.AudioRouting_Load_Online_LoadSuccess, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void DeleteLocal()
        {
            CommonControls.Controls.MainPlayer.AudioRouting.AudioRouting.DeleteLocal(this.local.selectedProfile);
        }

        private void DeleteOnline()
        {
            CommonControls.Controls.MainPlayer.AudioRouting.AudioRouting.DeleteOnline(this.online.selectedProfile, System.Windows.Window.GetWindow(this));
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public class Options : ObjectWithApplyDefaultValue
        {
        }

        public class LocalOptions : Load.Options
        {
            private CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Local _selectedProfile;

            public CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Local selectedProfile
            {
                get
                {
                    return this._selectedProfile;
                }
                set
                {
                    if (object.Equals(this._selectedProfile, value))
                    {
                        return;
                    }
                    this._selectedProfile = value;
                    this.OnPropertyChanged("selectedProfile");
                }
            }
        }

        public class OnlineOptions : Load.Options
        {
            private CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Online _selectedProfile;

            public CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile_Online selectedProfile
            {
                get
                {
                    return this._selectedProfile;
                }
                set
                {
                    if (object.Equals(this._selectedProfile, value))
                    {
                        return;
                    }
                    this._selectedProfile = value;
                    this.OnPropertyChanged("selectedProfile");
                }
            }
        }
    }
}
