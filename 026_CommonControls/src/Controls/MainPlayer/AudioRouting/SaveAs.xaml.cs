/*
 * A control that saves the current audio routing setting as a profile, either as a local file or
 * online, and deletes profiles from either place. It takes its local and online profile managers
 * from the AudioRoutingManager singleton. The Save, Cancel and Delete routed commands are bound to
 * handlers whose CanExecute checks read sourceType and the matching LocalOptions or OnlineOptions,
 * which hold the form state. Local saves run synchronously. The online save is awaited and its
 * result is passed back to the UI thread for message boxes. Closing the host window cancels
 * pending online saves and deletes, and disabling the online manager switches the control back to
 * local.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.AudioRouting
{
    /// <summary>
    /// Interaction logic for SaveAs.xaml
    /// </summary>
    public partial class SaveAs:UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Field initializers run before the constructor body, so both managers are already set
        /// when the constructor subscribes to onlineMgr.
        /// </summary>
        ProfilesManager_Local localMgr = Singleton<AudioRoutingManager>.Instance.localMgr;
        ProfilesManager_Online onlineMgr = Singleton<AudioRoutingManager>.Instance.onlineMgr;

        /// <summary>
        /// The setter raises PropertyChanged only on a real change. Every command check and handler
        /// branches on this value.
        /// </summary>
        public AudioRoutingManager.SourceType sourceType { get { return _s; } set { if (_s == value) return; _s = value; OnPropertyChanged("sourceType"); } }
        AudioRoutingManager.SourceType _s;

        /// <summary>
        /// LocalOptions and OnlineOptions are created once in the constructor. They keep separate
        /// form state per source, so switching sourceType does not lose what was entered for the
        /// other source.
        /// </summary>
        public LocalOptions local { get { return _l; } set { if (object.Equals(_l, value)) return; _l = value; OnPropertyChanged("local"); } }
        LocalOptions _l;

        public OnlineOptions online { get { return _o; } set { if (object.Equals(_o, value)) return; _o = value; OnPropertyChanged("online"); } }
        OnlineOptions _o;

        
        /// <summary>
        /// mode decides which field of a subclass a save uses: NEW uses the typed name or
        /// description, and OVERWRITE uses selectedProfile.
        /// </summary>
        public class Options : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            public SaveMode mode { get { return _m; } set { if (_m == value) return; _m = value; OnPropertyChanged("mode"); } }
            SaveMode _m;

            public Options() { }
        }

        public class LocalOptions : Options
        {
            /// <summary>
            /// Used only in NEW mode. It is set to null after a successful new local save.
            /// </summary>
            public string newFilename { get { return _nF; } set { if (string.Equals(_nF, value)) return; _nF = value; OnPropertyChanged("newFilename"); } }
            string _nF;

            public AudioRoutingProfile_Local selectedProfile { get { return _sF; } set { if (object.Equals(_sF, value)) return; _sF = value; OnPropertyChanged("selectedProfile"); } }
            AudioRoutingProfile_Local _sF;

            public LocalOptions() : base() { }
        }

        public class OnlineOptions:Options
        {
            /// <summary>
            /// In NEW mode this becomes the description of the newly built online profile. It is
            /// cleared after a successful online save.
            /// </summary>
            public string description { get { return _d; } set { if (string.Equals(_d, value)) return; _d = value; OnPropertyChanged("description"); } }
            string _d;

            public AudioRoutingProfile_Online selectedProfile { get { return _sF; } set { if (object.Equals(_sF, value)) return; _sF = value; OnPropertyChanged("selectedProfile"); } }
            AudioRoutingProfile_Online _sF;

            public OnlineOptions():base() { }
        }

        public SaveAs()
        {
            // The options must exist before InitializeComponent and before any command requery,
            // because Save_CanExecute reads local.mode and online.mode without null checks.
            local = new LocalOptions();
            online = new OnlineOptions();

            // The bindings sit on this control, so these commands raised inside it are handled
            // here.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed, Cancel_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Delete, Delete_Executed, Delete_CanExecute));

            // The subscription is weak, so the singleton manager does not keep this control alive
            // after its window is gone.
            System.Windows.WeakEventManager<ProfilesManager_Online, PropertyChangedEventArgs>.AddHandler(onlineMgr, "PropertyChanged", ProfilesManager_Online_PropertyChanged);

            // The host window can only be found once the control is loaded. Window.GetWindow
            // returns null before the control is attached.
            Loaded += SaveAs_Loaded;

            InitializeComponent();
        }

        void SaveAs_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            if (win == null) return;

            // Closing is watched so that pending online work is cancelled however the window is
            // closed, not only through the Cancel command.
            System.Windows.WeakEventManager<Window, CancelEventArgs>.AddHandler(win, "Closing", Win_Closing);
        }

        void Win_Closing(object sender, CancelEventArgs e)
        {
            // Both cancels are always called, whether or not an operation is running.
            onlineMgr.DeleteAsyncCancel();
            onlineMgr.SaveAsyncCancel();
        }

        void ProfilesManager_Online_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the online manager becomes disabled, the control falls back to LOCAL, so online
            // Save and Delete cannot stay selected.
            if (e.PropertyName == "isEnabled" && !onlineMgr.isEnabled)
            {
                sourceType = AudioRoutingManager.SourceType.LOCAL;
            }
        }

        void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false and turns true only for a complete input. NEW needs a name or
            // description that passes the IsNullOrEmpty(true) check, and OVERWRITE needs a
            // selected profile. Online saves also require onlineMgr.canDoAction.
            e.CanExecute = false;
            
            if (sourceType == AudioRoutingManager.SourceType.LOCAL)
            {
                if (local.mode == SaveMode.NEW && !local.newFilename.IsNullOrEmpty(true)) e.CanExecute = true;
                else if (local.mode == SaveMode.OVERWRITE && local.selectedProfile != null) e.CanExecute = true;
            }
            else if (sourceType == AudioRoutingManager.SourceType.ONLINE && onlineMgr.canDoAction)
            {
                if (online.mode == SaveMode.NEW && !online.description.IsNullOrEmpty(true)) e.CanExecute = true;
                else if (online.mode == SaveMode.OVERWRITE && online.selectedProfile != null) e.CanExecute = true;
            }        
        }

        void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A sourceType other than LOCAL or ONLINE does nothing.
            if (sourceType == AudioRoutingManager.SourceType.LOCAL)
                SaveLocal();
            else if (sourceType == AudioRoutingManager.SourceType.ONLINE)
                SaveOnline();
        }

        void Cancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel stays disabled while either online process is running. Save and Delete are
            // gated through canDoAction instead.
            if (onlineMgr.deleteProcess.isRunning || onlineMgr.saveProcess.isRunning)
            {//Do not let user close the windows while user is being deleting or saving something
                e.CanExecute = false;
            }
            else e.CanExecute = true;
        }

        void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var win = System.Windows.Window.GetWindow(this);
            if (win != null) win.Close();
        }

        void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Local delete needs only a selected profile. Any source other than LOCAL also
            // requires ONLINE, canDoAction and a selected online profile.
            e.CanExecute = false;

            if (sourceType == AudioRoutingManager.SourceType.LOCAL)
            {
                if (local.selectedProfile != null) e.CanExecute = true;
            }
            else
            {
                if (sourceType == AudioRoutingManager.SourceType.ONLINE && onlineMgr.canDoAction 
                    && online.selectedProfile != null)
                {
                    e.CanExecute = true;
                }
            }
        }

        void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (sourceType == AudioRoutingManager.SourceType.LOCAL)
                DeleteLocal();
            else if (sourceType == AudioRoutingManager.SourceType.ONLINE)
                DeleteOnline();
        }

        void SaveLocal()
        {
            ProfilesManager_Local.SaveResult rs = null;
            var mode = local.mode;
            if (mode == SaveMode.NEW)
            {
                var filename = local.newFilename;
                // The first attempt passes false, so an existing file comes back as
                // OVERWRITE_CONFIRM instead of being replaced.
                rs = localMgr.SaveNew_FromCurrentSetting(filename, false);
            }
            else if (mode == SaveMode.OVERWRITE)
            {
                if (local.selectedProfile == null) return;
                else rs = localMgr.Save_FromCurrentSetting(local.selectedProfile);
            }

            if (mode == SaveMode.NEW)
            {
                var filename = local.newFilename;

                // In GUI mode, answering No returns without saving. Outside GUI mode the &&
                // short-circuits, no prompt is shown, and the save is repeated with overwrite
                // true. For example, a name that already exists, with no GUI, is overwritten
                // silently.
                if (rs.state == ProfilesManager_Local.SaveResult.State.OVERWRITE_CONFIRM)
                {
                    if(AXPlayerController.Instance().isGUIMode() && 
                        System.Windows.MessageBox.Show(CommonControls.resources.Strings.AudioRouting_SaveAs_Local_OverwritePrompt_MessageBoxContent, CommonControls.resources.Strings.AudioRouting_SaveAs_Local_OverwritePrompt_MessageBoxTitle, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.No)
                        return;

                    // The retry result replaces rs and goes through the same switch below.
                    rs = localMgr.SaveNew_FromCurrentSetting(filename, true);// overwrite = true
                }
            }

            // Every state other than SUCCESS reaches the error branch, including unlisted ones
            // through default. Only the three listed states add text, so any other state shows
            // just the prefix.
            switch (rs.state)
            {
                case ProfilesManager_Local.SaveResult.State.EMPTY_FILE_NAME:
                case ProfilesManager_Local.SaveResult.State.FILE_NOT_EXIST:
                case ProfilesManager_Local.SaveResult.State.FAIL:
                default:
                    var errMsgs = new List<string>();
                    {
                        if (rs.state == ProfilesManager_Local.SaveResult.State.EMPTY_FILE_NAME)
                        {
                            errMsgs.Add(CommonControls.resources.Strings.AudioRouting_SaveAs_Local_Error_FilenameIsEmpty);
                        }
                        else if (rs.state == ProfilesManager_Local.SaveResult.State.FILE_NOT_EXIST)
                        {
                            errMsgs.Add(CommonControls.resources.Strings.AudioRouting_SaveAs_Local_Error_SaveToFilenameWhichDoesNotExist);
                        }
                        else if (rs.state == ProfilesManager_Local.SaveResult.State.FAIL)
                        {
                            errMsgs.AddRange(rs.errMsgs);
                        }

                        // For FAIL, the manager's own messages are joined one per line after the
                        // prefix.
                        if (AXPlayerController.Instance().isGUIMode())
                            System.Windows.MessageBox.Show(CommonControls.resources.Strings.AudioRouting_SaveAs_Local_SaveError_Prefix + errMsgs.sJoin(Environment.NewLine, "", "", ""), CommonControls.resources.Strings.AudioRouting_SaveAs_Local_SaveError, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case ProfilesManager_Local.SaveResult.State.SUCCESS:
                    {
                        // Clearing the name also makes Save_CanExecute false for NEW until a new
                        // name is typed.
                        if (mode == SaveMode.NEW) local.newFilename = null;

                        if (AXPlayerController.Instance().isGUIMode())
                            System.Windows.MessageBox.Show(CommonControls.resources.Strings.AudioRouting_SaveAs_Local_SaveSuccess, CommonControls.resources.Strings.AudioRouting_SaveAs_Local_SaveSuccess, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    break;
            }
        }

        /// <summary>
        /// OVERWRITE sends the selected profile. NEW builds a fresh profile carrying only the
        /// description.
        /// </summary>
        async void SaveOnline()
        {
            var profile = online.selectedProfile;
            if (online.mode == SaveMode.NEW) profile = new AudioRoutingProfile_Online() { description = online.description };

            // The window is read before the await. ConfigureAwait(false) can resume on a thread
            // pool thread, where this control cannot be touched.
            var win = Window.GetWindow(this);
            var rs = await onlineMgr.SaveAsync(profile).ConfigureAwait(false);
           
            var _rs = rs;

            // Invoke returns to the UI thread for the message boxes and for the change to
            // online.description, which raises PropertyChanged for bound UI.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Statuses other than FAIL and SUCCESS show nothing.
                switch (_rs.status)
                {
                    case IXVELIO.ProgramPattern.Tasks.TaskResult.Status.FAIL:
                        {
                            var errMsgs = new List<string>();

                            // A non-null result adds a message only for SAME_DESCRIPTION_EXIST.
                            // Without a result, the exception's message is shown instead.
                            if (_rs.result != null)
                            {
                                switch (_rs.result.state)
                                {
                                    case IrisDB.cPostGresDatabase.AudioRoutingProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST:
                                        errMsgs.Add(CommonControls.resources.Strings.AudioRouting_Save_Online_Error_SameDescriptionExist);
                                        break;
                                }
                            }
                            else
                            {
                                errMsgs.Add(_rs.ex.Message);
                            }

                            if (AXPlayerController.Instance().isGUIMode())
                                MessageBox.Show(win, CommonControls.resources.Strings.AudioRouting_Save_Online_Error_Prefix + errMsgs.sJoin(Environment.NewLine, "", "", ""), CommonControls.resources.Strings.AudioRouting_Save_Online_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    case IXVELIO.ProgramPattern.Tasks.TaskResult.Status.SUCCESS:
                        {
                            if (online.mode == SaveMode.NEW) online.description = null;

                            if (AXPlayerController.Instance().isGUIMode())
                                MessageBox.Show(win, CommonControls.resources.Strings.AudioRouting_Save_Online_Success, CommonControls.resources.Strings.AudioRouting_Save_Online_Success, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        break;
                }

            }));
        }

        void DeleteLocal()
        {
            // Delete_CanExecute guarantees a selected profile before this runs.
            AudioRouting.DeleteLocal(local.selectedProfile);
        }

        void DeleteOnline()
        {
            // The host window, or null if the control is not hosted, is passed along with the
            // selected online profile.
            var win = Window.GetWindow(this);
            AudioRouting.DeleteOnline(online.selectedProfile, win);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String propertyName)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
