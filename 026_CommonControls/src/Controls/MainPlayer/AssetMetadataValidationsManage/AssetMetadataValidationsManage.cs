/*
 * Edits working copies of the validation templates owned by the ValidationManager singleton. The
 * constructor clones each manager template, selects the clone of the manager's current template,
 * and listens to the manager's list so SyncTemplate can add clones of new templates and drop ones
 * the manager no longer has. TrackingHelper keeps a serialized snapshot of the selected template;
 * switching templates, closing the window and the Save command compare against it to decide
 * whether to prompt or allow saving. A successful save writes a cleaned clone back through
 * UpdateTemplate and takes a new snapshot. The doSync flag and detaching the PropertyChanged
 * handler keep the control's own changes from triggering sync or prompts.
 */
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Controls.MainPlayer.Util.UI;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Specialized;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    public partial class AssetMetadataValidationsManage : UserControl, INotifyPropertyChanged
    {
        #region Commands
        /// <summary>
        /// Routed commands whose owner type is this control; the constructor binds each one to its
        /// handler in this class.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand AddTemplate = new RoutedUICommand("Add Template", "AddTemplate", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand AddOnlineTemplate = new RoutedUICommand("Add Online Template", "AddOnlineTemplate", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand RemoveTemplate = new RoutedUICommand("Remove Template", "RemoveTemplate", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand ExportTemplate = new RoutedUICommand("Export Template", "ExportTemplate", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand ImportTemplate = new RoutedUICommand("Import Template", "ImportTemplate", typeof(AssetMetadataValidationsManage));

            public static readonly RoutedUICommand AddTrack = new RoutedUICommand("Add Track", "AddTrack", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand RemoveTrack = new RoutedUICommand("Remove Track", "RemoveTrack", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand AddRule = new RoutedUICommand("Add Rule", "AddRule", typeof(AssetMetadataValidationsManage));
            public static readonly RoutedUICommand RemoveRule = new RoutedUICommand("Remove Rule", "RemoveRule", typeof(AssetMetadataValidationsManage));
        }
        #endregion

        /// <summary>
        /// Names of parts looked up in the applied control template by OnApplyTemplate.
        /// </summary>
        private class ControlsName
        {
            public const string TB_description = "TB_description";
        }


        #region INotifyPropertyChanged Member
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private ObservableCollection<Template> _templateList = null;
        /// <summary>
        /// Holds clones of the manager's templates, so edits stay local until Save. The setter also
        /// raises sortedTemplateList because that list is computed from this one.
        /// </summary>
        public ObservableCollection<Template> templateList
        {
            get { return _templateList; }
            set
            {
                if (Object.Equals(_templateList, value))
                    return;
                _templateList = value;
                OnPropertyChanged("sortedTemplateList");
                OnPropertyChanged("templateList");
            }
        }

        /// <summary>
        /// Recomputed on every read. The OrderBy key is true for non-online templates, and false
        /// sorts before true, so all online templates come first. Within each group, entries are
        /// ordered by description using AlphanumComparer.
        /// </summary>
        public IEnumerable<Template> sortedTemplateList
        {
            get
            {
                return templateList.OrderBy((t) => t is OnlineTemplate == false).ThenBy((t) => t.description, new IXVELIO.Collections.Comparers.AlphanumComparer());
            }
        }

        private Template _currentTemplate = null;
        /// <summary>
        /// Setting this raises "currentTemplate", which the control's own PropertyChanged handler
        /// uses to prompt about unsaved edits, load the template and take a new snapshot.
        /// </summary>
        public Template currentTemplate
        {
            get
            {
                return _currentTemplate;
            }
            set
            {
                if (Object.Equals(_currentTemplate, value))
                    return;
                _currentTemplate = value;
                OnPropertyChanged("currentTemplate");
            }
        }

        private TextBox _TB_description = null;
        /// <summary>
        /// Its Text is read as the unsaved description wherever changes are checked or saved. It
        /// stays null until OnApplyTemplate finds the part.
        /// </summary>
        private TextBox TB_description
        {
            get { return _TB_description; }
            set
            {
                if (Object.Equals(_TB_description, value))
                    return;
                _TB_description = value;
                OnPropertyChanged("TB_description");
            }
        }

        /// <summary>
        /// Tracks the selected template between selection, save and close so unsaved edits can be
        /// detected.
        /// </summary>
        private TrackingHelper trackingHelper = new TrackingHelper();

        /// <summary>
        /// Makes WPF look up a default style keyed by this type; OnApplyTemplate searches that
        /// style for the TB_description part.
        /// </summary>
        static AssetMetadataValidationsManage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AssetMetadataValidationsManage), new FrameworkPropertyMetadata(typeof(AssetMetadataValidationsManage)));
        }

        /// <summary>
        /// previousTemplate is a reference to the live working copy, while
        /// previousCurrentTemplateJSON is its serialized form taken at snapshot time. Any later
        /// edit to the live object makes a fresh serialization differ from the stored one.
        /// </summary>
        public class TrackingHelper
        {
            public Template previousTemplate { get; set; } = null;
            private string previousCurrentTemplateJSON = null;
            /// <summary>
            /// Callers pass the text box's trimmed text. The method first re-serializes the tracked
            /// template and compares that with the snapshot, then compares the description
            /// separately, because the serialized form leaves it out.
            /// </summary>
            public bool TemplateHasChanged(string description)
            {
                // No snapshot means nothing is tracked. This happens for a null selection or after
                // ClearPreviousTemplate, so no prompt or save is offered.
                if (previousCurrentTemplateJSON == null)
                {
                    return false;
                }
                if (GetTemplateJsonString() != previousCurrentTemplateJSON)
                {
                    return true;
                }

                /* Because JSON string did not save Description, so need to compare description separately.*/
                if (description != previousTemplate.description.Trim())
                {
                    return true;
                }

                return false;
            }
            /// <summary>
            /// Serializes a cleaned clone, so Clean never alters the live template being edited.
            /// The online branch uses OnlineTemplate's own Clone. previousTemplate must be non-null
            /// here; SavePreviousTemplate only calls this when it is.
            /// </summary>
            private string GetTemplateJsonString()
            {
                var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
                if (previousTemplate is OnlineTemplate ot)
                {
                    OnlineTemplate otclone = ot.Clone();
                    otclone.Clean();
                    return otclone.Serialize();
                }
                else
                {
                    Template t = previousTemplate.Clone();
                    t.Clean();
                    return t.Serialize();
                }
            }
            /// <summary>
            /// Takes a new snapshot of the given template, or clears the JSON when it is null, so
            /// TemplateHasChanged then returns false.
            /// </summary>
            public void SavePreviousTemplate(Template template)
            {
                var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;

                previousTemplate = template;
                previousCurrentTemplateJSON = template == null ? null : GetTemplateJsonString();
            }
            /// <summary>
            /// Forgets the tracked template, so no unsaved-change prompt appears for it.
            /// </summary>
            public void ClearPreviousTemplate()
            {
                previousTemplate = null;
                previousCurrentTemplateJSON = null;
            }
        }

        /// <summary>
        /// Cleared while the add handlers create templates through the manager. This stops any
        /// manager list change raised during creation from making SyncTemplate add its own clone
        /// next to the one the handler adds.
        /// </summary>
        bool doSync = true;

        public AssetMetadataValidationsManage()
        {
            #region Build template list.
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
            // Manager list changes are forwarded to SyncTemplate for the control's whole lifetime.
            vm.templateList.CollectionChanged += vm_TemplateList_CollectionChanged1;

            /* Clone from singleton instance */
            var templates = new ObservableCollection<Template>();

            Template tempCurrentTemplate = null;
            // The current template is matched by reference, so its clone becomes the initial
            // selection.
            foreach (var t in vm.templateList)
            {
                var clonedTemplate = t.Clone();
                templates.Add(clonedTemplate);
                if (t == vm.currentTemplate)
                {
                    tempCurrentTemplate = clonedTemplate;
                }
            }

            // Assigned through the property so sortedTemplateList and templateList notifications
            // are raised.
            templateList = templates; /* Not binding will not get event*/
            // Subscribed after the assignment because the handler must be attached to the new
            // collection instance.
            templateList.CollectionChanged += TemplateList_CollectionChanged;

            if (tempCurrentTemplate == null)
            {
                // Falls back to the first template in manager order (not sorted order); this stays
                // null when the list is empty.
                tempCurrentTemplate = templateList.FirstOrDefault();
            }
            // Fills empty sections before the snapshot is taken, so these defaults do not count as
            // edits.
            PrepareTemplate(tempCurrentTemplate);
            // The selection handler is attached only after this line, so the initial selection is
            // neither prompted for nor loaded through the manager.
            currentTemplate = tempCurrentTemplate;

            // The first snapshot is the baseline that Save_CanExecute and the close prompt compare
            // against.
            trackingHelper.SavePreviousTemplate(currentTemplate);

            this.PropertyChanged += new PropertyChangedEventHandler(AssetMetadataValidationsManage_PropertyChanged);
            #endregion Build template list.

            #region UI Command
            // Command bindings are attached to this control, so commands raised from inside it
            // route to these handlers.
            this.CommandBindings.Add(new CommandBinding(Commands.AddTemplate, AddTemplate_Executed));

            this.CommandBindings.Add(new CommandBinding(Commands.AddOnlineTemplate, AddOnlineTemplate_Executed, AddOnlineTemplate_CanExecute));

            this.CommandBindings.Add(new CommandBinding(Commands.RemoveTemplate, RemoveTemplate_Executed, RemoveTemplate_CanExecute));

            this.CommandBindings.Add(new CommandBinding(Commands.ExportTemplate, ExportTemplate_Executed, ExportTemplate_CanExecute));
            
            this.CommandBindings.Add(new CommandBinding(Commands.ImportTemplate, ImportTemplate_Executed));

            this.CommandBindings.Add(new CommandBinding(Commands.AddTrack, AddTrack_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.RemoveTrack, RemoveTrack_Executed));

            this.CommandBindings.Add(new CommandBinding(Commands.AddRule, AddRule_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.RemoveRule, RemoveRule_Executed));

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            #endregion UI Command

            InitializeComponent();

            // The hosting window is only available after load, so the Closing hook is attached
            // then.
            Loaded += AssetMetadataValidationsManage_Loaded;
        }

        private void vm_TemplateList_CollectionChanged1(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncTemplate();
        }

        /*Through here know is add or delete item*/
        private void TemplateList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("sortedTemplateList");
        }

        /// <summary>
        /// Reconciles the local clone list with the manager's list. Online templates are matched by
        /// onlineData.id, and the others by path, ignoring case. Local templates the manager lacks
        /// are removed; manager templates missing locally are added as clones. Nothing runs while
        /// doSync is false.
        /// </summary>
        private void SyncTemplate()
        {
            if (doSync == false)
                return;
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;

            // Deferred LINQ queries, so each Any call below sees the collections as they are at
            // that moment.
            var vm_templateList_Online = vm.templateList.OfType<OnlineTemplate>();
            var templateList_Online = templateList.OfType<OnlineTemplate>();

            // Removals are collected here and applied after SyncTo returns, together with the
            // check on the selected template.
            var removeItems = new List<Template>();



            templateList.SyncTo(
                vm.templateList,
                checkSelfIsNotInTargetCallback:
                (selfElement, self, filterdTarget, target) =>
                {
                    // Decides whether a local template is absent from the manager. Online
                    // templates are checked by id against the whole manager list; the others are
                    // checked by case-insensitive path against filterdTarget.
                    Template t = selfElement;
                    OnlineTemplate ot = t as OnlineTemplate;
                    if (ot != null)
                    {
                        if (vm_templateList_Online.Any((OnlineTemplate tt) => tt.onlineData.id == ot.onlineData.id) == false)
                        {
                            return true;
                        }
                    }
                    else if (filterdTarget.Any((tt) => String.Compare(tt.path, t.path, true) == 0) == false)
                    {
                        return true;
                    }


                    return false;
                },
                actionSelfIsNotInTarget:
                (selfElement, self, filterdTarget, target) =>
                {
                    removeItems.Add(selfElement);
                },
                checkTargetIsNotInSelfCallback:
                 (targetElement, self, target) =>
                 {
                     // The reverse check, for a manager template missing locally: online templates
                     // by id against the local online templates, the others by case-insensitive
                     // path.
                     Template t = targetElement;
                     OnlineTemplate ot = t as OnlineTemplate;
                     if (ot != null)
                     {
                         if (templateList_Online.Any((OnlineTemplate tt) => tt.onlineData.id == ot.onlineData.id) == false)
                         {
                             return true;
                         }
                     }
                     else if (self.Any((tt) => String.Compare(tt.path, t.path, true) == 0) == false)
                     {
                         return true;
                     }
                     return false;
                 },
                 actionTargetIsNotInSelf:
                 (targetElement, self, target) =>
                 {
                     // New manager templates enter the local list as clones, so later edits do not
                     // touch the manager's objects before Save.
                     if (targetElement is OnlineTemplate ot)
                     {
                         templateList.Add(ot.Clone() as Template);
                     }
                     else
                     {
                         templateList.Add(targetElement.Clone());
                     }
                 }
                );

            if (removeItems.Count > 0)
            {
                // If the edited template is being removed, its snapshot is cleared so no save
                // prompt is shown for it. currentTemplate itself is not changed here.
                if (removeItems.Contains(currentTemplate))
                {
                    trackingHelper.ClearPreviousTemplate();
                }
                templateList.RemoveRange(removeItems);
            }
        }

        private void AssetMetadataValidationsManage_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            // Detaching before attaching keeps repeated Loaded events from adding a second Closing
            // handler.
            win.Closing -= win_Closing;
            win.Closing += win_Closing;
        }
        /// <summary>
        /// In GUI mode, unsaved changes to the tracked template bring up a Yes/No/Cancel prompt.
        /// Yes saves the template and keeps the window open if the save fails. Cancel keeps the
        /// window open. No closes the window and discards the working copy. Outside GUI mode the
        /// window closes with no prompt.
        /// </summary>
        private void win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string description = TB_description.Text.Trim();
            if (trackingHelper.TemplateHasChanged(description))
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBoxResult result = MessageBox.Show(
                       CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateChangedWindowClosePrompt_MessageBoxContent,
                       CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateChangedWindowClosePrompt_MessageBoxTitle,
                       MessageBoxButton.YesNoCancel,
                       MessageBoxImage.Question);
                    // The tracked template is saved, not currentTemplate, because the snapshot
                    // belongs to it.
                    var changedT = trackingHelper.previousTemplate;
                    if (result == MessageBoxResult.Yes)
                    {
                        if (Save(changedT, description) == false)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            // May leave TB_description null if the template has no part with that name;
            // Save_CanExecute checks for that case.
            TB_description = this.GetTemplateChild(ControlsName.TB_description) as TextBox;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Runs after currentTemplate has already changed, while trackingHelper still points at the
        /// template being left. The unsaved-change check and prompt therefore apply to the old
        /// template, and the new one is loaded and snapshotted afterwards.
        /// </summary>
        private void AssetMetadataValidationsManage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentTemplate")
            {
                // A reassignment to the tracked template returns here. This is why the deferred
                // reverts below do not prompt a second time.
                if (trackingHelper.previousTemplate == currentTemplate)
                {
                    return;
                }
                var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
                // The text box still shows the old template's description, because its binding is
                // refreshed only further down.
                string description = TB_description.Text.Trim();

                if (trackingHelper.TemplateHasChanged(description))
                {
                    if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBoxResult result = MessageBox.Show(
                           CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateChangedPrompt_MessageBoxContent,
                           CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateChangedPrompt_MessageBoxTitle,
                           MessageBoxButton.YesNoCancel,
                           MessageBoxImage.Question);
                        Template template = trackingHelper.previousTemplate;
                        if (result == MessageBoxResult.Yes)
                        {
                            if (Save(template, description) == false)
                            {
                                // BeginInvoke queues the revert to run after this handler returns.
                                // The guard above makes the reselection of the old template a
                                // no-op.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    currentTemplate = template;
                                }));
                                return;
                            }
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            // Discards the edits by swapping the working copy for a fresh clone of
                            // the manager's stored version. The handler is detached so any
                            // currentTemplate change ReplaceTemplate makes does not re-enter it.
                            var restoredTemplate = vm.GetTemplateFromTemplate(template)
                                .Clone();

                            PropertyChanged -= AssetMetadataValidationsManage_PropertyChanged;
                            templateList.ReplaceTemplate(restoredTemplate);
                            PropertyChanged += AssetMetadataValidationsManage_PropertyChanged;
                        }
                        else if (result == MessageBoxResult.Cancel)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                currentTemplate = template;
                            }));
                            return;
                        }
                    }
                }

                // Pulls the newly selected template's description into the text box.
                TB_description.GetBindingExpression(TextBox.TextProperty).UpdateTarget();

                if (currentTemplate == null)
                {
                    return;
                }
                // Local templates the manager has not loaded yet are loaded from its stored
                // counterpart, cloned, prepared and swapped into the list in place of the unloaded
                // clone. Online templates skip this step.
                if ((currentTemplate is OnlineTemplate) == false && currentTemplate.isLoaded == false)
                {
                    var loadedTemplate = vm.LoadTemplate(vm.GetTemplateFromTemplate(currentTemplate))
                        .Clone();

                    PrepareTemplate(loadedTemplate);



                    // Detached so that selecting the loaded replacement does not re-run this
                    // handler on itself.
                    PropertyChanged -= AssetMetadataValidationsManage_PropertyChanged;
                    templateList.ReplaceTemplate(loadedTemplate);

                    currentTemplate = loadedTemplate;
                    PropertyChanged += AssetMetadataValidationsManage_PropertyChanged;
                }
                // The snapshot now describes the newly selected template, or the loaded
                // replacement.
                trackingHelper.SavePreviousTemplate(currentTemplate);
            }
        }
        /// <summary>
        /// Fills each null framework validator and gives each track list one empty entry when it
        /// has none, so every editor section has an object to bind to. The constructor, the load
        /// path of the selection handler and both add handlers call it before the template is
        /// snapshotted.
        /// </summary>
        private void PrepareTemplate(Template template)
        {
            if(template == null)
            {
                return;
            }
            if(template.general == null)
            {
                template.general = new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.General>();
            }
            if (template.as_11_core_framework == null)
            {
                template.as_11_core_framework = new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.AS_11.CoreFramework>();
            }
            if (template.as_11_segmentation_framework == null)
            {
                template.as_11_segmentation_framework = new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.AS_11.SegmentationFramework>();
            }
            if (template.as_11_UKDPP_framework == null)
            {
                template.as_11_UKDPP_framework = new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.AS_11.UKDPPFramework>();
            }

            if (template.videos.Count <= 0)
            {
                template.videos.Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Video>());
            }
            if (template.audios.Count <= 0)
            {
                template.audios.Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio>());
            }
            if (template.subtitles.Count <= 0)
            {
                template.subtitles.Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle>());
            }
            if (template.externalSubtitles.Count <= 0)
            {
                template.externalSubtitles.Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle>());
            }
            if (template.timecodes.Count <= 0)
            {
                template.timecodes.Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode>());
            }
        }

        /// <summary>
        /// With no arguments, saves the selected template using the text box description. The
        /// prompts instead pass the template being left and the description read before switching.
        /// The description is rejected when IsNullOrEmpty(true) holds. A local template is also
        /// rejected when another template with a different path has the same trimmed description,
        /// ignoring case. Returns true only when the manager accepted the update.
        /// </summary>
        private bool Save(Template targetTemplate = null, string inDescription = null)
        {
            string description = null;
            if (targetTemplate == null)
            {
                description = TB_description.Text.Trim();
                targetTemplate = currentTemplate;
            }
            else
            {
                description = inDescription;
            }

            bool isOnline = targetTemplate is OnlineTemplate;
            string title = isOnline ? CommonControls.resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle :
                CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_MessageBoxTitle;

            if (description.IsNullOrEmpty(true))
            {
                string prompt = isOnline ? CommonControls.resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_PleaseEnterDescription :
                    CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_PleaseEnterDescription;
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(prompt, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }

            bool sameDescription = false;
            if (isOnline == false)
            {
                // Example: saving "News" is rejected if a template at another path is described as
                // " news ". Online templates skip this check.
                sameDescription = templateList.Where((t) => t.path != targetTemplate.path).Any((t) => String.Compare(t.description.Trim(), description.Trim(), true) == 0);
            }
            if (sameDescription)
            {
                string prompt = isOnline ? CommonControls.resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_SameDescriptionExist :
                    CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_SameDescriptionExist;
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(prompt, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }

            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;


            // The manager receives a cleaned clone carrying the new description. The live copy
            // gets the description only after UpdateTemplate succeeds, so a failed save leaves it
            // unchanged.
            var clonedTargetTemplate = targetTemplate.Clone();
            clonedTargetTemplate.description = description;
            clonedTargetTemplate.Clean();
            try
            {
                vm.UpdateTemplate(clonedTargetTemplate);
                targetTemplate.description = description;
            }
            catch (Exception err)
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(err.Message, CommonControls.resources.Strings.AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }


            trackingHelper.SavePreviousTemplate(targetTemplate);//Update on save success, avoid changing to another tempalte if lose focus TB_description
            // A changed description can move the template in the sorted list.
            OnPropertyChanged("sortedTemplateList");

            return true;
        }


        #region UI Command Executing
        /// <summary>
        /// Creates a template through the manager and adds a prepared clone locally with sync
        /// suspended. Assigning currentTemplate afterwards, with the handler attached, prompts
        /// about the template being left and snapshots the new one.
        /// </summary>
        internal void AddTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            doSync = false;
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
            var t = vm.CreateTemplate()
                .Clone();

            PrepareTemplate(t);
            PropertyChanged -= AssetMetadataValidationsManage_PropertyChanged;
            templateList.Add(t);
            PropertyChanged += AssetMetadataValidationsManage_PropertyChanged;
            currentTemplate = t;

            e.Handled = true;
            doSync = true;
        }
        /// <summary>
        /// Same as AddTemplate but for an online template. A creation failure shows a generic
        /// message, and doSync is restored on both paths.
        /// </summary>
        internal void AddOnlineTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            doSync = false;
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
            try
            {
                var t = vm.CreateOnlineTemplate()
                    .Clone();
                PrepareTemplate(t);
                PropertyChanged -= AssetMetadataValidationsManage_PropertyChanged;
                templateList.Add(t);
                PropertyChanged += AssetMetadataValidationsManage_PropertyChanged;
                currentTemplate = t;
            }
            catch (Exception )
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(
                        CommonControls.resources.Strings.AssetMetadataValidationsManage_CreateOnlineTemplateFail_MessageBoxContent,
                        CommonControls.resources.Strings.AssetMetadataValidationsManage_CreateOnlineTemplateFail_MessageBoxTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand
                        );
                }
            }
            doSync = true;
            e.Handled = true;
        }

        /// <summary>
        /// Enabled only while AnnotationProjectManager reports IsLogin.
        /// </summary>
        internal void AddOnlineTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var cxManager = IXVELIO.ProgramPattern.Singleton<CommonControls.Code.MainPlayer.AnnotationProject.AnnotationProjectManager>.Instance;
            e.CanExecute = (cxManager.IsLogin);
        }

        /// <summary>
        /// After GUI confirmation, the template is removed from the manager first; the local clone
        /// is removed only if that succeeds. Clearing the snapshot keeps the next selection from
        /// prompting about the removed template.
        /// </summary>
        internal void RemoveTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (currentTemplate == null)
            {
                return;
            }
            if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
            {
                if (MessageBox.Show(
                 string.Format(CommonControls.resources.Strings.AssetMetadataValidationsManage_ConfirmRemoveTemplate_MessageBoxContent, currentTemplate.description),
                 CommonControls.resources.Strings.AssetMetadataValidationsManage_ConfirmRemoveTemplate_MessageBoxTitle,
                 MessageBoxButton.OKCancel,
                 MessageBoxImage.Question) != MessageBoxResult.OK)
                {
                    return;
                }
            }
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
            try
            {
                vm.RemoveTemplate(currentTemplate);
            }
            catch(Exception ex)
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(
                        ex.Message,
                     CommonControls.resources.Strings.AssetMetadataValidationsManage_RemoveTemplateFail_MessageBoxTitle,
                     MessageBoxButton.OK,
                     MessageBoxImage.Hand
                     );
                }
                return;
            }
            PropertyChanged -= AssetMetadataValidationsManage_PropertyChanged;
            templateList.Remove(currentTemplate);
            trackingHelper.ClearPreviousTemplate();
            PropertyChanged += AssetMetadataValidationsManage_PropertyChanged;
            // Reselects the clone whose path equals the manager's current template (case-sensitive
            // here), or otherwise the first sorted entry, which is an online template when one
            // exists.
            if (vm.currentTemplate == null)
            {
                currentTemplate = sortedTemplateList.FirstOrDefault();
            }
            else
            {
                currentTemplate = templateList.FirstOrDefault((t) => t.path == vm.currentTemplate.path);
            }
            e.Handled = true;
        }
        internal void RemoveTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (currentTemplate != null);
        }
        /// <summary>
        /// Exports the manager's stored counterpart, so unsaved edits in the working copy are not
        /// included.
        /// </summary>
        internal void ExportTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (currentTemplate == null)
            {
                return;
            }
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;
            vm.ExportTemplate(vm.GetTemplateFromTemplate(currentTemplate));
        }
        internal void ExportTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (currentTemplate != null);
        }
        internal void ImportTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;

            // The import dialog is owned by the enclosing floating window or window. Templates the
            // manager adds to its list reach this control through SyncTemplate.
            var parentWindow = WindowHelper.GetLayoutFloatingWindowOrWindow(this);
            vm.OpenImportTemplateDialog(parentWindow);
        }
        /// <summary>
        /// The command parameter is the track list itself. It is matched by its exact collection
        /// type, and a new empty validator of that kind is added. Any other parameter adds nothing
        /// but is still marked handled.
        /// </summary>
        internal void AddTrack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            object source = (e.Parameter);
            if (source is ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Video>>)
            {
                (source as ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Video>>).Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Video>());
            }
            else if (source is ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio>>)
            {
                (source as ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio>>).Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio>());
            }
            else if (source is ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle>>)
            {
                (source as ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle>>).Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle>());
            }
            else if (source is ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle>>)
            {
                (source as ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle>>).Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle>());
            }
            else if (source is ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode>>)
            {
                (source as ObservableCollection<IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode>>).Add(new IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode>());
            }

            e.Handled = true;
        }
        /// <summary>
        /// After GUI confirmation, the track is identified by the DataContext of the control that
        /// raised the command and is removed from the matching list of currentTemplate. A list can
        /// become empty here; PrepareTemplate refills it only the next time it runs on that
        /// template.
        /// </summary>
        internal void RemoveTrack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if(CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    if (MessageBox.Show(
                    CommonControls.resources.Strings.AssetMetadataValidationsManage_ConfirmRemoveTrack_MessageBoxContent,
                    CommonControls.resources.Strings.AssetMetadataValidationsManage_ConfirmRemoveTrack_MessageBoxTitle,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
            }
            
            object source = (e.OriginalSource as Control).DataContext;

            if (source is IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Video>)
            {
                currentTemplate.videos.Remove(source as IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Video>);
            }
            else if (source is IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio>)
            {
                currentTemplate.audios.Remove(source as IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio>);
            }
            else if (source is IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle>)
            {
                currentTemplate.subtitles.Remove(source as IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle>);
            }
            else if (source is IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle>)
            {
                currentTemplate.externalSubtitles.Remove(source as IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.ExternalSubtitle>);
            }
            else if (source is IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode>)
            {
                currentTemplate.timecodes.Remove(source as IXVELIO.Validations.ClassValidator<CommonControls.Code.MainPlayer.Data.AssetMetadata.Timecode>);
            }

            e.Handled = true;
        }
        /// <summary>
        /// The originating control's DataContext supplies the display object. Its owner validator
        /// receives a new instance of the first type in ruleTypes, which must have a public
        /// parameterless constructor. When no rule type exists, it returns without marking the
        /// command handled.
        /// </summary>
        internal void AddRule_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClassValidator_DisplayObject displayObject = (e.OriginalSource as Control).DataContext as ClassValidator_DisplayObject;
            IXVELIO.Validations.Validator validator = (displayObject.ownerObject as IXVELIO.Validations.Validator);
            Type ruleType = displayObject.ruleTypes.FirstOrDefault();
            if (ruleType == null)
            {
                return;
            }
            validator.rules.Add((IXVELIO.Validations.ValidationRules.Rule)Activator.CreateInstance(ruleType));
            e.Handled = true;
        }
        /// <summary>
        /// The rule comes from the originating control's DataContext, and its owning validator
        /// comes from the command parameter.
        /// </summary>
        internal void RemoveRule_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IXVELIO.Validations.ValidationRules.Rule rule = (e.OriginalSource as Control).DataContext as IXVELIO.Validations.ValidationRules.Rule;
            ClassValidator_DisplayObject displayObject = e.Parameter as ClassValidator_DisplayObject;
            IXVELIO.Validations.Validator validator = (displayObject.ownerObject as IXVELIO.Validations.Validator);
            validator.rules.Remove(rule);
            e.Handled = true;
        }
        /// <summary>
        /// Saves the selected template with the text box description; a confirmation is shown only
        /// in GUI mode and only on success.
        /// </summary>
        internal void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Save())
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateSaved_MessageBoxContent, CommonControls.resources.Strings.AssetMetadataValidationsManage_TemplateSaved_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// Enabled only when the tracked template or the text box description differs from the last
        /// snapshot. Stays disabled until the description part has been found.
        /// </summary>
        internal void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (currentTemplate == null || TB_description == null)
            {
                e.CanExecute = false;
                return;
            }
            var vm = IXVELIO.ProgramPattern.Singleton<ValidationManager>.Instance;

            string description = TB_description.Text.Trim();
            e.CanExecute = trackingHelper.TemplateHasChanged(description);
        }
        /// <summary>
        /// Closing the window goes through win_Closing, so unsaved changes still bring up the
        /// prompt.
        /// </summary>
        internal void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            if(win != null)
            {
                win.Close();
            }
            e.Handled = true;
        }
        #endregion
    }
}
