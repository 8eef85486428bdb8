/*
 * Edits one workspace's settings and writes them to the database. MetadataTemplateID changes are
 * saved at once by SaveMetadataTemplate. Other settings are saved by Save when the control loses
 * focus or when its window is closing. Save compares a JSON snapshot of WorkspaceSettings with the
 * current state and writes only when they differ; the snapshot is taken when Workspace is set
 * through its setter and refreshed after each successful save. The control also listens to the
 * workspace manager, so a template change on the manager's current workspace with the same ID is
 * copied into the edited Workspace. IsEditable comes from a multi-binding over the workspace and
 * the logged-in user.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXVELIO.ProgramPattern;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommonControls.Code.MainPlayer.AnnotationProject;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer.Data;
using Exception = System.Exception;

namespace CommonControls.Controls.MainPlayer.AnnotationProject.ManageWorkspaceSettings
{
    /// <summary>
    /// Логика взаимодействия для ManageWorkspaceSettings.xaml
    /// </summary>
    public partial class ManageWorkspaceSettings : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// The registration has no change callback, so the OnPropertyChanged call that starts
        /// snapshotting and subscription runs only when this CLR setter is used.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(WorkspaceDetails), typeof(ManageWorkspaceSettings), new PropertyMetadata(null));
        [Bindable(true)]
        public WorkspaceDetails Workspace
        {
            get { return (WorkspaceDetails)GetValue(WorkspaceProperty); }
            set
            {
                // Assigning an equal workspace returns early, so the snapshot is not retaken and
                // unsaved edits are still compared against the earlier one.
                if (object.Equals(this.Workspace, value))
                    return;
                SetValue(WorkspaceProperty, value);
                this.OnPropertyChanged("Workspace");
            }
        }


        /// <summary>
        /// Normally driven by the multi-binding set up in the constructor rather than assigned
        /// directly.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(ManageWorkspaceSettings), new PropertyMetadata(false));
        [Bindable(true)]
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set
            {
                if (IsEditable == value)
                    return;
                SetValue(IsEditableProperty, value);
                this.OnPropertyChanged("IsEditable");
            }
        }


        /// <summary>
        /// Holds the JSON of WorkspaceSettings as taken on Workspace assignment or after a
        /// successful Save. RequiredToSave compares against it, and the setter compares ordinally.
        /// </summary>
        private String _prevJsonStr;
        private String prevJsonStr
        {
            get { return _prevJsonStr; }
            set
            {
                if (String.Equals(this._prevJsonStr, value, StringComparison.Ordinal))
                    return;
                this._prevJsonStr = value;
                this.OnPropertyChanged("prevJsonStr");
            }
        }


        public ManageWorkspaceSettings()
        {
            // Hooked before InitializeComponent and left attached for the control's lifetime; each
            // LostFocus reaching this control runs Save.
            LostFocus += ManageWorkspaceSettings_LostFocus;
            InitializeComponent();
            Loaded += ManageProjectsSettings_Loaded;
            Unloaded += ManageWorkspaceSettings_Unloaded;
            PropertyChanged += ManageWorkspaceSettings_PropertyChanged;

            // Removed on Unloaded and restored on Loaded, so the workspace manager does not
            // keep a closed control alive.
            IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance.workspaceManager.PropertyChanged += Wm_PropertyChanged;

            var axPlayerController = Code.MainPlayer.Data.AXPlayerController.Instance();
            // BOOL_IsWorkspaceEditableConverter recomputes IsEditable whenever Workspace or the
            // controller's logged-in user, its license or its rights change.
            var mb = new MultiBinding();
            {
                mb.Converter = new CommonControls.Controls.MainPlayer.AnnotationProject.BOOL_IsWorkspaceEditableConverter();
                mb.Bindings.Add(new Binding("Workspace") { Source = this });
                mb.Bindings.Add(new Binding("annotations.loggedInUser") { Source = axPlayerController });
                mb.Bindings.Add(new Binding("annotations.loggedInUser.license") { Source = axPlayerController });
                mb.Bindings.Add(new Binding("annotations.loggedInUser.rights") { Source = axPlayerController });
                mb.NotifyOnSourceUpdated = true;
                this.SetBinding(ManageWorkspaceSettings.IsEditableProperty, mb);
            }
        }

        private void Wm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var wm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance.workspaceManager;
            // Only a change of which workspace is current matters here; other manager properties
            // are ignored.
            if (e.PropertyName == "currentWorkspace")
            {
                var workspace = wm.currentWorkspace;
                if (workspace != null)
                {
                    if (this.Workspace != null)
                        if (workspace.WorkspaceID == this.Workspace.WorkspaceID) //обновляем шаблон в окне настроек, чтобы не наблюдать мигания в комбобоксе
                        {
                            this.Workspace.MetadataTemplateID = workspace.MetadataTemplateID;
                        }

                    // Removing before adding keeps a single subscription, however often the same
                    // workspace becomes current again.
                    workspace.PropertyChanged -= CurrentWorkspace_PropertyChanged;
                    workspace.PropertyChanged += CurrentWorkspace_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Uses the manager's current workspace, not the sender, to decide whether the template
        /// change belongs to the edited Workspace (same WorkspaceID).
        /// </summary>
        private void CurrentWorkspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var wm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance.workspaceManager;
            var workspace = wm.currentWorkspace;
            if (workspace == null)
                return;
            if (this.Workspace == null)
                return;
            if (e.PropertyName == "MetadataTemplateID")
            {
                if (workspace.WorkspaceID == this.Workspace.WorkspaceID)
                {
                    // Detaching Workspace_PropertyChanged around the assignment keeps a template
                    // that arrived from the manager from being saved again by
                    // SaveMetadataTemplate. The handler is attached afterwards even if it was not
                    // attached before.
                    this.Workspace.PropertyChanged -= Workspace_PropertyChanged;
                    this.Workspace.MetadataTemplateID = workspace.MetadataTemplateID;
                    this.Workspace.PropertyChanged += Workspace_PropertyChanged;
                }
            }
        }

        private void ManageWorkspaceSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Workspace")
            {
                if (this.Workspace != null)
                {
                    // The snapshot is taken before subscribing, so the current settings count as
                    // saved and the next Save writes only later edits.
                    this.prevJsonStr = JsonConvert.SerializeObject(this.Workspace.WorkspaceSettings);
                    this.Workspace.PropertyChanged -= Workspace_PropertyChanged;
                    this.Workspace.PropertyChanged += Workspace_PropertyChanged;
                }

            }
        }

        /// <summary>
        /// Template changes are written at once; all other setting changes wait for Save on focus
        /// loss or window closing.
        /// </summary>
        private void Workspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Workspace == null)
                return;

            if (e.PropertyName == "MetadataTemplateID")
            {
                SaveMetadataTemplate();
            }
        }


        private void ManageWorkspaceSettings_LostFocus(object sender, RoutedEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Restores the subscriptions that Unloaded removed, so the control can be unloaded and
        /// loaded again. It also hooks the window's Closing event so settings are saved before the
        /// window closes.
        /// </summary>
        private void ManageProjectsSettings_Loaded(object sender, RoutedEventArgs e)
        {
            var wm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance.workspaceManager;
            wm.PropertyChanged -= Wm_PropertyChanged;
            wm.PropertyChanged += Wm_PropertyChanged;
            if (wm.currentWorkspace != null)
            {
                wm.currentWorkspace.PropertyChanged -= CurrentWorkspace_PropertyChanged;
                wm.currentWorkspace.PropertyChanged += CurrentWorkspace_PropertyChanged;
            }

            Window win = System.Windows.Window.GetWindow(this);
            if (win != null)
            {
                win.Closing -= win_Closing;
                win.Closing += win_Closing;
            }
        }

        /// <summary>
        /// Drops the manager and current-workspace subscriptions; the window Closing handler stays
        /// attached.
        /// </summary>
        private void ManageWorkspaceSettings_Unloaded(object sender, RoutedEventArgs e)
        {
            var wm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance.workspaceManager;
            wm.PropertyChanged -= Wm_PropertyChanged;
            if (wm.currentWorkspace != null)
                wm.currentWorkspace.PropertyChanged -= CurrentWorkspace_PropertyChanged;
        }

        /// <summary>
        /// Only a Failed result cancels the close; none (nothing to save, or the user chose to
        /// discard) and Success both let the window close.
        /// </summary>
        private void win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var rs = this.Save(true);
            if (rs == LogicState.Failed)
                e.Cancel = true;
        }

        private void CloseWindow()
        {
            // Window.GetWindow gives null when the control is not hosted in a window, and then
            // nothing is closed.
            Window win = Window.GetWindow(this);
            if (win != null)
            {
                win.Close();
            }
        }








        /// <summary>
        /// Carries the freshly serialized JSON together with the decision, so Save stores exactly
        /// the string it compared.
        /// </summary>
        private class RequiredToSaveResult
        {
            public bool required { get; set; }
            public String newJsonStr { get; set; }
        }
        /// <summary>
        /// Example: if the user changes nothing after assignment, the new JSON equals prevJsonStr
        /// and required is false. After one setting changes, the strings differ and newJsonStr
        /// carries the new text. A null Workspace never requires a save.
        /// </summary>
        private RequiredToSaveResult RequiredToSave()
        {
            if (this.Workspace == null)
                return new RequiredToSaveResult() { required = false };

            String newJsonStr = JsonConvert.SerializeObject(this.Workspace.WorkspaceSettings);
            if (this.prevJsonStr == newJsonStr)
                return new RequiredToSaveResult() { required = false };

            return new RequiredToSaveResult() { required = true, newJsonStr = newJsonStr };
        }

        private LogicState SaveMetadataTemplate()
        {
            if (this.Workspace == null)
                return LogicState.none;

            var axPlayerController = Code.MainPlayer.Data.AXPlayerController.Instance();
            var apm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance;

            // rs stays Failed unless the action delegate runs to its end.
            var rs = LogicState.Failed;

            apm.DoActionWithTransaction(delegate (AnnotationProjectManager.DBActionEvent dbActionEvent)
            {
                // Writes only the template ID for this workspace; the other WorkspaceSettings are
                // not saved here and prevJsonStr is left as it was.
                apm.metadataTemplateManager.SaveTemplateIDToWorkspace(this.Workspace.MetadataTemplateID, this.Workspace.WorkspaceID);

                //обновляем шаблон в объекте рабочей области в контроллере (прочие части программы не будут как-то реагировать на изменения в свойствах объекта, создаваемых в саморазворачиваемых окнах, но только поменяется сам шаблон без каких либо сбоев).
                var controller_workspace = axPlayerController.annotations.currentWorkspace;
                if (controller_workspace != null)
                    if (controller_workspace.WorkspaceID == this.Workspace.WorkspaceID)
                    {
                        controller_workspace.MetadataTemplateID = this.Workspace.MetadataTemplateID;
                    }

                rs = LogicState.Success;
            },
            null,
            delegate (Exception db_ex)
            {
            },
            delegate (Exception db_ex)
            {
            },
            delegate (Exception ex)
            {
                // The error box appears only in GUI mode. rs is not changed here, and
                // Workspace_PropertyChanged does not look at the result.
                if (axPlayerController.isGUIMode())
                {
                    System.Windows.MessageBox.Show(resources.Strings.ManageWorkspaceSettings_SaveError_MessageBoxContent, resources.Strings.ManageWorkspaceSettings_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            },
            null, true);
            return rs;
        }

        private LogicState Save(bool forClosing = false)
        {
            // Returns none without touching the database when nothing changed or there is no
            // workspace.
            var res = this.RequiredToSave();
            if (!res.required)
                return LogicState.none;
            var axPlayerController = Code.MainPlayer.Data.AXPlayerController.Instance();
            var apm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance;

            var rs = LogicState.Failed;

            apm.DoActionWithTransaction(delegate (AnnotationProjectManager.DBActionEvent dbActionEvent)
            {
                apm.workspaceManager.SaveSettings(this.Workspace);
                // The snapshot moves forward only after SaveSettings returns, so a failing save
                // keeps the old JSON and the next Save tries again.
                this.prevJsonStr = res.newJsonStr;
                rs = LogicState.Success;
            },
            null,
            delegate (Exception db_ex)
            {
            },
            delegate (Exception db_ex)
            {
                // During closing, this callback turns the result into none, which lets win_Closing
                // close the window.
                if (forClosing)
                    rs = LogicState.none;
            },
            delegate (Exception ex)
            {
                // Outside closing, a failure only shows the error box and Save returns Failed, a
                // result the LostFocus handler ignores.
                if (!forClosing)
                {
                    if (axPlayerController.isGUIMode())
                    {
                        System.Windows.MessageBox.Show(resources.Strings.ManageWorkspaceSettings_SaveError_MessageBoxContent, resources.Strings.ManageWorkspaceSettings_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    // When closing, the user is asked OK or Cancel. Cancel sets none, so the
                    // window closes without the unsaved settings. OK leaves rs as it is, so a
                    // result that is still Failed keeps the window open.
                    if (Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                        if (Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                            if (System.Windows.MessageBox.Show(resources.Strings.ManageWorkspaceSettings_SaveDBErrorForClosing_MessageBoxContent, resources.Strings.ManageWorkspaceSettings_SaveDBErrorForClosing_MessageBoxTitle, MessageBoxButton.OKCancel, MessageBoxImage.Hand) == System.Windows.MessageBoxResult.Cancel)
                            {
                                rs = LogicState.none;
                            }
                }
            },
            null, true);
            return rs;
        }
    }
}
