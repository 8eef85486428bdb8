/*
 * Hosts the audio routing page and wires seven routed commands to handlers on it. First, Previous,
 * Next and Last move appSet.audioRouting.pageNo across a fixed range of 32 * 32 entries, and Save,
 * Load and Reset pass the work to the AudioRoutingManager singleton. The navigation handlers fetch
 * the shared settings object from SettingsManagerBase on every call, so each handler reads and
 * writes the current page. The static DeleteLocal and DeleteOnline helpers confirm and report
 * through message boxes only when the controller is in GUI mode. In any other mode they delete
 * without asking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using Ionic.Zip;
using Microsoft.Win32;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.WPF.Commands;
using System.Windows.Threading;

namespace CommonControls.Controls.MainPlayer.AudioRouting
{
    /// <summary>
    /// AudioRouting.xaml 的互動邏輯
    /// </summary>
    public partial class AudioRouting : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The bindings are added before InitializeComponent, so they exist when the XAML content
        /// is built. Each binding pairs an Executed handler with a CanExecute check.
        /// </summary>
        public AudioRouting()
        {
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Previous, Previous_Executed, Previous_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Next, Next_Executed, Next_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.First, First_Executed, First_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Last, Last_Executed, Last_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Load, Load_Executed, Load_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Reset, Reset_Executed, Reset_CanExecute));
            InitializeComponent();
        }

        /// <summary>
        /// WPF queries this to enable or disable Previous. It is false on page 0.
        /// </summary>
        void Previous_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            e.CanExecute = CanDoPrevious(appSet);
        }
        void Previous_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            // The check is repeated so a direct invocation on page 0 cannot push pageNo below
            // zero. In that case the event is left unhandled.
            if (!CanDoPrevious(appSet)) return;
            appSet.audioRouting.pageNo--;
            e.Handled = true;
        }
        /// <summary>
        /// First shares this rule as well.
        /// </summary>
        bool CanDoPrevious(AppSettings appSet)
        {
            return appSet.audioRouting.pageNo > 0;
        }
        void Next_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            e.CanExecute = CanDoNext(appSet);
        }
        void Next_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            if (!CanDoNext(appSet)) return;
            appSet.audioRouting.pageNo++;
            e.Handled = true;
        }
        /// <summary>
        /// Next is allowed while the next page would still start inside the 1024 entries. With
        /// pageSize 100, page 9 gives (9 + 1) * 100 = 1000 &lt; 1024, so page 10 is reachable,
        /// while page 10 gives 1100 and stops. A pageSize of zero or less keeps this true on every
        /// page.
        /// </summary>
        bool CanDoNext(AppSettings appSet)
        {
            var ar = appSet.audioRouting;
            if ((ar.pageNo + 1) * ar.pageSize < 32 * 32)
                return true;
            return false;
        }
        void First_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            e.CanExecute = CanDoFirst(appSet);
        }
        void First_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            if (!CanDoFirst(appSet)) return;
            appSet.audioRouting.pageNo = 0;
            e.Handled = true;
        }
        /// <summary>
        /// First and Previous use one rule: both are enabled only when the current page is above
        /// zero.
        /// </summary>
        bool CanDoFirst(AppSettings appSet)
        {
            return CanDoPrevious(appSet);
        }
        void Last_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            e.CanExecute = CanDoLast(appSet);
        }
        void Last_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            if (!CanDoLast(appSet)) return;
            // The division rounds up, so with pageSize 100 this gives (1024 + 99) / 100 = 11,
            // minus 1 = page 10, the same last page that Next can reach. A pageSize of zero
            // throws here.
            var lastPage = (32 * 32 + appSet.audioRouting.pageSize - 1) / appSet.audioRouting.pageSize - 1;
            // A result below zero is clamped to the first page.
            if (lastPage < 0)
                lastPage = 0;
            appSet.audioRouting.pageNo = lastPage;
            e.Handled = true;
        }
        /// <summary>
        /// Last uses the same rule as Next, so it is disabled once the current page is the one Next
        /// cannot move past.
        /// </summary>
        bool CanDoLast(AppSettings appSet)
        {
            return CanDoNext(appSet);
        }

        /// <summary>
        /// Save, Load and Reset are always enabled and do not depend on the page.
        /// </summary>
        void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Window.GetWindow finds the window hosting this control, and that window is passed to the
        /// manager's save-as dialog.
        /// </summary>
        void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var arMgr = IXVELIO.ProgramPattern.Singleton<AudioRoutingManager>.Instance;
            var win = Window.GetWindow(this);
            arMgr.OpenSaveAsDialog(win);
        }
        void Load_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        void Load_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var arMgr = IXVELIO.ProgramPattern.Singleton<AudioRoutingManager>.Instance;
            var win = Window.GetWindow(this);
            arMgr.OpenLoadDialog(win);
        }

        void Reset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The confirmation appears only in GUI mode, with Yes as the default button, and choosing
        /// No leaves the routing untouched. Outside GUI mode the reset runs at once. Unlike Save
        /// and Load, the owner window here comes from the controller rather than from this control.
        /// </summary>
        void Reset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var ownerWin = AXPlayerController.Instance().mainWindowAsOwner;
            if (AXPlayerController.Instance().isGUIMode() && MessageBox.Show(ownerWin, Strings.AudioRouting_ResetRouting_Confirm_MessageBoxContent, Strings.AudioRouting_ResetRouting_Confirm_MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No)
                return;
            var arMgr = IXVELIO.ProgramPattern.Singleton<AudioRoutingManager>.Instance;
            arMgr.ResetRouting(false);
        }

        /// <summary>
        /// Deletes a local profile after a confirmation whose default button is No. The prompt
        /// shows the profile's file name without its extension. A null profile does nothing.
        /// </summary>
        public static void DeleteLocal(AudioRoutingProfile_Local profile)
        {
            if (profile == null) return;
            var alpsMgr = IXVELIO.ProgramPattern.Singleton<AudioRoutingManager>.Instance.localMgr;
            var win = AXPlayerController.Instance().mainWindowAsOwner;
            if (AXPlayerController.Instance().isGUIMode() && MessageBox.Show(win, string.Format(Strings.AudioRouting_Delete_Local_Confirm_MessageBoxContent_StringFormat, Path.GetFileNameWithoutExtension(profile.path)), Strings.AudioRouting_Delete_Local_Confirm_MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                return;
            {
                // Any state other than SUCCESS counts as failure, and the manager's error messages
                // are shown one per line after a prefix. Outside GUI mode the result is not shown
                // at all.
                var rs = alpsMgr.Delete(profile);
                if (rs.state != ProfilesManager_Local.DeleteResult.State.SUCCESS)
                {
                    var msgs = new List<string>();
                    msgs.AddRange(rs.errMsgs);
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(win, Strings.AudioRouting_Delete_Local_Error_Prefix + msgs.sJoin(Environment.NewLine), Strings.AudioRouting_Delete_Local_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(win, Strings.AudioRouting_Delete_Local_Success, Strings.AudioRouting_Delete_Local_Success, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions. It returns
        /// early for a null profile or one whose id has no value.
        /// </summary>
        public static async void DeleteOnline(AudioRoutingProfile_Online profile, Window owner)
        {
            if (profile == null) return;
            if (!profile.id.HasValue) return;
            var alpsMgr = IXVELIO.ProgramPattern.Singleton<AudioRoutingManager>.Instance.onlineMgr;
            if (AXPlayerController.Instance().isGUIMode() && MessageBox.Show(owner, string.Format(Strings.AudioRouting_Delete_Online_Confirm_MessageBoxContent_StringFormat, profile.description), Strings.AudioRouting_Delete_Online_Confirm_MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                return;
            // ConfigureAwait(false) lets the code after the await run off the UI thread, which is
            // why the message boxes below go back through Application.Current.Dispatcher.Invoke.
            var rs = await alpsMgr.DeleteAsync(profile).ConfigureAwait(false);
            var _rs_status = rs.status;
            Application.Current.Dispatcher.Invoke(()=> 
            {
                // Only FAILED and SUCCESS produce a message, and any other status shows nothing.
                // On failure the text comes from rs.ex.Message.
                if (_rs_status == TaskResult.Status.FAILED)
                {
                    var msgs = new List<string>();
                    msgs.Add(rs.ex.Message);
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(owner, Strings.AudioRouting_Delete_Online_Error_Prefix + msgs.sJoin(Environment.NewLine), Strings.AudioRouting_Delete_Online_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (_rs_status == TaskResult.Status.SUCCESS)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(owner, Strings.AudioRouting_Delete_Online_Success, Strings.AudioRouting_Delete_Online_Success, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            });
        }

        /// <summary>
        /// The attribute targets the event's backing field, so subscribers are left out if the
        /// object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. The null-conditional call does nothing when
        /// there are no subscribers.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public class Commands
        {
        }
    }
}
