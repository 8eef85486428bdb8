/*
 * Edits the list of predefined added-annotation messages in a workspace's settings, with commands
 * to add an entry, remove one and switch all entries on or off. When a Workspace is assigned, the
 * settings are serialized to JSON as a baseline. Save re-serializes and writes only if the text
 * differs, and it runs on lost focus, after a removal and when the host window closes. IsEditable
 * is driven by a MultiBinding on the workspace and the logged-in user and gates every command.
 * While loaded, the control listens to the workspace manager so it can copy MetadataTemplateID
 * from the current workspace when it has the same ID.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.AnnotationProject.ManageWorkspaceMarkers {
    /// <summary>
    /// Interaction logic for ManageWorkspaceMarkers.xaml
    /// </summary>
    public partial class ManageWorkspaceMarkers : UserControl, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region WorkspaceDetails (DependencyProperty)
        /// <summary>
        /// A binding or a SetValue call writes to the property system directly and skips the CLR
        /// setter below, so its notifications fire only when code assigns Workspace.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace",
                                        typeof(WorkspaceDetails),
                                        typeof(ManageWorkspaceMarkers),
                                        new PropertyMetadata(null));

        [System.ComponentModel.Bindable(true)]
        public WorkspaceDetails Workspace {
            get {
                return (WorkspaceDetails)GetValue(WorkspaceProperty);
            }
            set {
                // Assigning the same workspace again returns here, so the JSON baseline is not
                // retaken and unsaved edits still count as changes.
                if(object.Equals(this.Workspace, value)) return;
                SetValue(WorkspaceProperty, value);

                OnPropertyChanged("enableAllState");
                // Raising "Workspace" reaches ManageWorkspaceSettings_PropertyChanged, which takes
                // the new JSON baseline and hooks the workspace's own events.
                OnPropertyChanged("Workspace");
            }
        }
        #endregion //WorkspaceDetails (DependencyProperty)

        #region enableAllState (Property)

        //No need for the related DependencyProperty as the computing really relies on Workspace and doesn't change itself.
        public bool? enableAllState {
            // Tri-state for a select-all check box: true when every message is enabled, null when
            // only some are, and false when none are or when the workspace, its settings or the
            // list is missing or empty. With three messages and two enabled, enabledNumber is 2,
            // which is neither 3 nor 0, so the result is null.
            get {
                if(this.Workspace == null) return false;
                if(this.Workspace.WorkspaceSettings == null) return false;
                var preDefinedAddedAnnotationMessages = this.Workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages;
                if(preDefinedAddedAnnotationMessages == null) return false;
                if(preDefinedAddedAnnotationMessages.Count <= 0) return false;

                int enabledNumber = preDefinedAddedAnnotationMessages.Count(c => c.isEnabled);
                if(enabledNumber == preDefinedAddedAnnotationMessages.Count) return true;
                else if(enabledNumber > 0) return null;
                else return false;
            }
        }

        #endregion //enableAllState (Property)

        #region IsEditable (DependencyProperty)
        /// <summary>
        /// Set by the MultiBinding built in the constructor, and read by all three CanExecute
        /// handlers.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable",
                                        typeof(bool),
                                        typeof(ManageWorkspaceMarkers),
                                        new PropertyMetadata(false));

        [System.ComponentModel.Bindable(true)]
        public bool IsEditable {
            get {
                return (bool)GetValue(IsEditableProperty);
            }
            set {
                if(this.IsEditable == value) return;

                SetValue(IsEditableProperty, value);

                OnPropertyChanged("IsEditable");
            }
        }
        #endregion //IsEditable (DependencyProperty)

        #region EnableToggleAll (Command && RoutedUICommand)
        public class Commands {
            /// <summary>
            /// A routed command, so a control inside this one can invoke it and it reaches the
            /// CommandBinding added in the constructor.
            /// </summary>
            public static readonly RoutedUICommand EnableToggleAll = new RoutedUICommand("Enable Toggle All",
                                                                                         "EnableToggleAll",
                                                                                         typeof(ManageWorkspaceMarkers));
        }
        #endregion //EnableToggleAll (Command && RoutedUICommand)

        #region prevJsonStr (Property)
        /// <summary>
        /// JSON of WorkspaceSettings at the last baseline or successful save; RequiredToSave
        /// compares the current JSON against it to decide whether a write is needed.
        /// </summary>
        private string _prevJsonStr = null;
        private string prevJsonStr {
            get {
                return _prevJsonStr;
            }
            set {
                // Ordinal comparison treats two snapshots as equal only when their text is
                // identical character for character.
                if(string.Equals(this._prevJsonStr, value, StringComparison.Ordinal)) return;
                this._prevJsonStr = value;

                OnPropertyChanged("prevJsonStr");
            }
        }
        #endregion //prevJsonStr (Property)

        public ManageWorkspaceMarkers() {
            //the command should be added before InitializeComponent is called!!!
            this.CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Add,
                                                        Add_Executed,
                                                        Add_CanExecute));
            this.CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Remove,
                                                        Remove_Executed,
                                                        Remove_CanExecute));

            this.CommandBindings.Add(new CommandBinding(Commands.EnableToggleAll,
                                                        EnableToggleAll_Executed,
                                                        EnableToggleAll_CanExecute));

            // LostFocus bubbles, so a child field losing focus also triggers Save, which writes
            // only when the JSON has changed.
            this.LostFocus += ManageWorkspaceSettings_LostFocus;

            // The command bindings above are in place before the XAML loads, so command sources
            // created by InitializeComponent can find their handlers.
            this.InitializeComponent();

            this.Loaded += ManageProjectsSettings_Loaded;
            this.Unloaded += ManageWorkspaceMarkers_Unloaded;

            this.PropertyChanged += ManageWorkspaceSettings_PropertyChanged;
            // Removed on Unloaded and restored on Loaded, so the workspace manager does not keep a
            // closed control alive.
            AnnotationProjectManager apm = Singleton<AnnotationProjectManager>.Instance;
            // Loaded repeats this subscription after removing it first, so the handler is attached
            // only once when the control is loaded for the first time.
            apm.workspaceManager.PropertyChanged += Wm_PropertyChanged;
            AXPlayerController pc = AXPlayerController.Instance();

            // The converter receives the workspace, the logged-in user, its license and its
            // rights, and IsEditable is re-evaluated whenever any of these binding paths changes.
            MultiBinding mb = new MultiBinding();
            mb.Converter = new BOOL_IsWorkspaceEditableConverter();
            mb.Bindings.Add(new Binding("Workspace") { Source = this });
            mb.Bindings.Add(new Binding("annotations.loggedInUser") { Source = pc });
            mb.Bindings.Add(new Binding("annotations.loggedInUser.license") { Source = pc });
            mb.Bindings.Add(new Binding("annotations.loggedInUser.rights") { Source = pc });
            mb.NotifyOnSourceUpdated = true;
            this.SetBinding(ManageWorkspaceMarkers.IsEditableProperty, mb);

        }

        #region ICommand handlers
        /// <summary>
        /// Creates the message list on first use and appends an entry with default values; it does
        /// not save, so the new entry is written on the next lost focus or on close. It expects
        /// Workspace and WorkspaceSettings to be set.
        /// </summary>
        private void Add_Executed(object sender, ExecutedRoutedEventArgs e) {
            var preDefinedAddedAnnotationMessages = this.Workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages;
            if(preDefinedAddedAnnotationMessages == null) {
                preDefinedAddedAnnotationMessages = new ObservableCollection<WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages>();
                this.Workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages = preDefinedAddedAnnotationMessages;
            }

            preDefinedAddedAnnotationMessages.Add(new WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages());

            this.OnPropertyChanged("enableAllState");
        }

        private void EnableToggleAll_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = this.IsEditable;
        }

        /// <summary>
        /// Ignores a command parameter that is not a PreDefinedAddedAnnotationMessages. It saves at
        /// once because the removal happens in a dialog flow rather than through a field losing
        /// focus.
        /// </summary>
        private void Remove_Executed(object sender, ExecutedRoutedEventArgs e) {
            var preDefinedAddedAnnotationMessages = this.Workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages;
            if(preDefinedAddedAnnotationMessages == null) return;

            var p = e.Parameter as WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages;
            if(p == null) return;

            // The confirmation appears only in GUI mode and defaults to No; outside GUI mode the
            // entry is removed without a prompt.
            if(AXPlayerController.Instance().isGUIMode() && MessageBox.Show(Strings.ManageWorksapceMarkers_RemoveConfirmPromptContent,
                                                                            Strings.ManageWorksapceMarkers_RemoveConfirmPromptTitle,
                                                                            MessageBoxButton.YesNo,
                                                                            MessageBoxImage.Question,
                                                                            MessageBoxResult.No) != MessageBoxResult.Yes) return;

            preDefinedAddedAnnotationMessages.Remove(p);

            Save();

            this.OnPropertyChanged("enableAllState");
        }

        private void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = this.IsEditable;
        }

        /// <summary>
        /// Works as a flip of the select-all state: when all or some entries are enabled (true or
        /// null), every entry is disabled; only when none are enabled are all entries enabled. For
        /// example, with 2 of 3 enabled the state is null, ?? turns it into true, and all three
        /// become disabled.
        /// </summary>
        private void EnableToggleAll_Executed(object sender, ExecutedRoutedEventArgs e) {
            if(this.Workspace == null) return;
            var preDefinedAddedAnnotationMessages = this.Workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages;
            if(preDefinedAddedAnnotationMessages == null) return;

            if(this.enableAllState ?? true) {
                preDefinedAddedAnnotationMessages.ForEach(p => {
                    p.isEnabled = false;
                });
            } else {
                preDefinedAddedAnnotationMessages.ForEach(p => {
                    p.isEnabled = true;
                });
            }

            // Refreshes the select-all check box, since enableAllState is computed and has no
            // notification of its own.
            this.OnPropertyChanged("enableAllState");
        }
        #endregion //ICommand handlers

        #region CanExecute handlers
        private void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = this.IsEditable;
        }


        #endregion //CanExecute handlers

        /// <summary>
        /// When the manager switches current workspace, the handler is attached to the new one;
        /// removing it first keeps a workspace that comes back from getting a second subscription.
        /// </summary>
        private void Wm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            AnnotationProjectManager am = Singleton<AnnotationProjectManager>.Instance;
            var wm = am.workspaceManager;
            if(e.PropertyName == nameof(wm.currentWorkspace)) {
                if(wm.currentWorkspace != null) {
                    wm.currentWorkspace.PropertyChanged -= CurrentWorkspace_PropertyChanged;
                    wm.currentWorkspace.PropertyChanged += CurrentWorkspace_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Copies MetadataTemplateID into this control's Workspace only when the current workspace
        /// has the same WorkspaceID. Workspace_PropertyChanged is detached during the assignment so
        /// it does not react to this copied value.
        /// </summary>
        private void CurrentWorkspace_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            AnnotationProjectManager am = Singleton<AnnotationProjectManager>.Instance;
            var cp = am.workspaceManager.currentWorkspace;
            if(cp == null) return;
            if(e.PropertyName == nameof(WorkspaceDetails.MetadataTemplateID)) {
                if(this.Workspace != null && cp.WorkspaceID == this.Workspace.WorkspaceID) {
                    this.Workspace.PropertyChanged -= Workspace_PropertyChanged;
                    this.Workspace.MetadataTemplateID = cp.MetadataTemplateID;
                    this.Workspace.PropertyChanged += Workspace_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Each time a new Workspace is announced, its settings JSON becomes the baseline, so Save
        /// stays idle until the user actually changes something.
        /// </summary>
        private void ManageWorkspaceSettings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == nameof(this.Workspace)) {
                if(this.Workspace != null) {
                    prevJsonStr = JsonConvert.SerializeObject(this.Workspace.WorkspaceSettings);

                    this.Workspace.PropertyChanged -= Workspace_PropertyChanged;
                    this.Workspace.PropertyChanged += Workspace_PropertyChanged;
                }

                this.OnPropertyChanged("enableAllState");
            }
        }

        private void Workspace_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        private void ManageWorkspaceSettings_LostFocus(object sender, RoutedEventArgs e) {
            this.Save();
        }

        /// <summary>
        /// Unloaded removed the manager subscriptions, so they are attached again here. Hooking the
        /// window's Closing event lets pending edits be saved, and the close cancelled if that save
        /// fails.
        /// </summary>
        private void ManageProjectsSettings_Loaded(object sender, RoutedEventArgs e) {
            var wm = Singleton<AnnotationProjectManager>.Instance.workspaceManager;
            wm.PropertyChanged -= Wm_PropertyChanged;
            wm.PropertyChanged += Wm_PropertyChanged;
            if(wm.currentWorkspace != null) {
                wm.currentWorkspace.PropertyChanged -= CurrentWorkspace_PropertyChanged;
                wm.currentWorkspace.PropertyChanged += CurrentWorkspace_PropertyChanged;
            }

            Window win = Window.GetWindow(this);
            if(win != null) {
                win.Closing -= win_Closing;
                win.Closing += win_Closing;
            }
        }

        /// <summary>
        /// Drops the manager and current-workspace subscriptions so the singleton manager no longer
        /// holds this control through its handlers.
        /// </summary>
        private void ManageWorkspaceMarkers_Unloaded(object sender, RoutedEventArgs e) {
            var wm = Singleton<AnnotationProjectManager>.Instance.workspaceManager;
            wm.PropertyChanged -= Wm_PropertyChanged;
            if(wm.currentWorkspace != null) wm.currentWorkspace.PropertyChanged -= CurrentWorkspace_PropertyChanged;
        }

        /// <summary>
        /// A close is cancelled only when Save returns error_logicrule. None (nothing to save, or
        /// the user accepted losing changes) and Done let the window close.
        /// </summary>
        private void win_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            var result = this.Save(true);
            if(result == LogicState.error_logicrule) {
                e.Cancel = true;
            }
        }

        private void CloseWindow() {
            Window win = Window.GetWindow(this);
            if(win != null) win.Close();
        }

        private class RequiredToSaveResult {
            public bool required;
            public string newJsonStr;
        }

        /// <summary>
        /// With no workspace nothing needs saving. Otherwise the current JSON is returned with the
        /// result, so Save can store exactly the text it checked.
        /// </summary>
        private RequiredToSaveResult RequiredToSave() {
            if(this.Workspace == null) return new RequiredToSaveResult() { required = false };
            string jsonStr = JsonConvert.SerializeObject(this.Workspace.WorkspaceSettings);
            if(this.prevJsonStr == jsonStr) return new RequiredToSaveResult() { required = false };

            return new RequiredToSaveResult() { required = true, newJsonStr = jsonStr };
        }


        /// <summary>
        /// rs starts as error_logicrule and becomes Done only inside the transaction action, after
        /// SaveSettings returns. prevJsonStr is updated in that same action, so after a failed
        /// write the JSON still differs and the next Save tries again.
        /// </summary>
        private LogicState Save(bool forClosing = false) {
            RequiredToSaveResult drs = this.RequiredToSave();
            if(!drs.required) return LogicState.None;

            AXPlayerController pc = AXPlayerController.Instance();
            AnnotationProjectManager apm = Singleton<AnnotationProjectManager>.Instance;
            LogicState rs = LogicState.error_logicrule;
            apm.DoActionWithTransaction(dbActionEvent => {
                apm.workspaceManager.SaveSettings(this.Workspace);

                this.prevJsonStr = drs.newJsonStr;
                rs = LogicState.Done;
            },
                null, db_ex => {
                }, db_ex => {
                    // When closing, this database-exception callback sets rs to None so the window
                    // may close.
                    if(forClosing) rs = LogicState.None; //Can close window
                }, ex => {
                    // Outside of closing, the failure is shown in a message box in GUI mode and rs
                    // stays error_logicrule.
                    if(!forClosing) {
                        if(pc.isGUIMode()) {
                            MessageBox.Show(Strings.ManageWorkspaceSettings_SaveError_MessageBoxContent,
                                            Strings.ManageWorkspaceSettings_SaveError_MessageBoxTitle,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                        }
                    } else {
                        // When closing, choosing Cancel in the error box sets None and lets the
                        // window close; choosing OK, or running outside GUI mode, leaves
                        // error_logicrule, and win_Closing then keeps the window open.
                        if(pc.isGUIMode() &&
                           MessageBox.Show(Strings.ManageWorkspaceSettings_SaveDBErrorForClosing_MessageBoxContent,
                                            Strings.ManageWorkspaceSettings_SaveDBErrorForClosing_MessageBoxTitle,
                                            MessageBoxButton.OKCancel,
                                            MessageBoxImage.Error) == MessageBoxResult.Cancel) rs = LogicState.None; //Can close window
                    }
                }
            );

            return rs;
        }

        /// <summary>
        /// A per-entry check box pushes isEnabled through its binding without raising anything on
        /// this control, so enableAllState is refreshed here.
        /// </summary>
        private void CheckBox_SourceUpdated(object sender, DataTransferEventArgs e) {
            this.OnPropertyChanged("enableAllState");
        }
    }
}
