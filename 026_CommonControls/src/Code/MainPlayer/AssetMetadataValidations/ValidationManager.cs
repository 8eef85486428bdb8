/*
 * Manages metadata validation templates and runs them against the player's asset metadata. Local
 * templates are `.atpl` JSON files under the settings directory, and online templates are fetched
 * through the annotation project manager while logged in and re-polled every ten seconds; both
 * kinds share one observable list. The constructor wires up event handlers, loads or creates the
 * default template and scans the template folder into description-only entries. Assigning
 * `currentTemplate` raises `PropertyChanged`, and the manager's own handler then runs `Validate`
 * and stores the template id on the current workspace. Partial validations signal the UI by
 * assigning a fresh token object to one of the `*Validated` properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using IXVELIO;
using IXVELIO.ProgramPattern;
using IXVELIO.Object;
using IXVELIO.IO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Validations;
using IXVELIO.Validations.ValidationRules;
using IXVELIO.Polling;
using IXVELIO.Collections;
using IXVELIO.Collections.Comparers;
using IXVELIO.WPF.Windows.RWindow;
using IXVELIO.WPF.Controls;
using CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.CompareFileDifference;
using CommonClass.Applications;

namespace CommonControls.Code.MainPlayer.AssetMetadataValidations
{
    // Inside the namespace so that Annotations names the player's class, not the CommonControls.Annotations namespace.
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;

    /// <summary>
    /// Singleton holding the shared template list and the selected template. Its own
    /// `PropertyChanged` handler is subscribed in the constructor, so property notifications raised
    /// here also drive validation and workspace updates.
    /// </summary>
    public class ValidationManager : Singleton<ValidationManager>, INotifyPropertyChanged
    {
        /// <summary>
        /// File-dialog filter for `ExportTemplate`, accepting only the `.atpl` extension.
        /// </summary>
        public static readonly List<IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter> TEMPLATE_FILE_FD_FILTER = new List<IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter>()
        {
            new IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter(){ description = resources.Strings.AssetMetadataValidationsManage_TemplateFileFilterDescription, exts = new List<string>() {".atpl"} },
        };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises `PropertyChanged` for bindings and also for this class's own
        /// `ValidationManager_PropertyChanged`, so raising `currentTemplate` through here triggers
        /// `Validate`.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The unsorted backing list used for every add, remove and lookup. The sorted views below
        /// are computed from it on demand.
        /// </summary>
        public ObservableCollection<Template> templateList
        {
            get
            {
                return this._templateList;
            }
            set
            {
                // Assigning the same collection again is ignored, so no notifications fire.
                if (object.Equals(this._templateList, value) == true) return;
                this._templateList = value;

                // The sorted views are raised here, and again by
                // `ValidationManager_PropertyChanged` when "templateList" is raised, so one
                // assignment notifies each sorted view twice.
                this.OnPropertyChanged("sortedTemplateList");
                this.OnPropertyChanged("sortedOnlineTemplateList");
                this.OnPropertyChanged("templateList");
            }
        }

        /// <summary>
        /// Online templates come first, because `false` orders before `true`, then templates sort
        /// by description using `AlphanumComparer`. The query is deferred, so each enumeration
        /// re-sorts the current list.
        /// </summary>
        public IEnumerable<Template> sortedTemplateList
        {
            get
            {
                return this.templateList
                    .OrderBy(t => t is OnlineTemplate ? false : true)
                    .ThenBy(t => t.description, new IXVELIO.Collections.Comparers.AlphanumComparer());
            }
        }

        /// <summary>
        /// `OfType` already drops null entries, so the null key is the same for every item and the
        /// order comes only from the description comparison.
        /// </summary>
        public IEnumerable<Template> sortedOnlineTemplateList
        {
            get
            {
                return this.templateList
                    .OfType<OnlineTemplate>()
                    .OrderBy(t => t is null ? true : false)
                    .ThenBy(t => t.description, new IXVELIO.Collections.Comparers.AlphanumComparer());
            }
        }

        /// <summary>
        /// The setter only notifies when the value differs by `object.Equals`. A notification
        /// starts validation and saves the template id to the workspace.
        /// </summary>
        public Template currentTemplate
        {
            get
            {
                return this._currentTemplate;
            }
            set
            {
                if (object.Equals(this._currentTemplate, value) == true) return;
                this._currentTemplate = value;

                this.OnPropertyChanged("currentTemplate");
            }
        }

        /// <summary>
        /// Cached management window. Its `Closed` handler resets this field, so the next access
        /// builds a fresh window instead of reusing a closed one.
        /// </summary>
        private RWindow _RWin_AssetMetadataValidationsManage = null;
        private RWindow RWin_AssetMetadataValidationsManage
        {
            get
            {
                if (this._RWin_AssetMetadataValidationsManage == null)
                {
                    // The dialog is owned by the player's main window, centred on screen,
                    // resizable, and opened at 800×600 with a 480×240 minimum.
                    RWindow w = RWindow.WindowWrapperForDialog(new AssetMetadataValidationsManage(), AXPlayerController.Instance().mainWindowAsOwner);
                    w.Title = resources.Strings.AssetMetadataValidationsManage_Title;
                    w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    w.CanMaximize = true;
                    w.SizeToContent = SizeToContent.Manual;
                    w.Width = 800;
                    w.Height = 600;
                    w.MinWidth = 480;
                    w.MinHeight = 240;

                    // A closed WPF window cannot be shown again, so dropping the reference forces
                    // the getter to recreate it.
                    w.Closed += (sender, e) =>
                    {
                        this._RWin_AssetMetadataValidationsManage = null;
                    };

                    this._RWin_AssetMetadataValidationsManage = w;
                }

                return this._RWin_AssetMetadataValidationsManage;
            }
        }

        /// <summary>
        /// Static paths derived once from the application settings base directory. Templates and
        /// sub-templates live in separate subfolders of `MetadataValidation`.
        /// </summary>
        public class Paths
        {
            public static string BASE_DIR = ApplicationSettings.Config.Paths.ApplicationSettingsBaseDirectory + @"\MetadataValidation";
            public static string TEMPLATE_DIR = BASE_DIR + @"\Templates";
            public static string SUB_TEMPLATE_DIR = BASE_DIR + @"\SubTemplates";
            /// <summary>
            /// The default template sits inside `TEMPLATE_DIR`, so the constructor's folder scan
            /// also picks it up.
            /// </summary>
            public static string DEFAULT_TEMPLATE_FILE = TEMPLATE_DIR + @"\Default.atpl";
            /// <summary>
            /// `{0}` is a timestamp at one-second resolution. `{1}` is empty or a `"_N"` suffix
            /// built from `TEMPLATE_FILE_STRING_FORMAT_SUFFIX` when the plain name is already
            /// taken.
            /// </summary>
            public static string TEMPLATE_FILE_STRING_FORMAT = TEMPLATE_DIR + @"\Template_{0:yyyyMMdd_HHmmss}{1}.atpl";
        }

        public const string TEMPLATE_FILE_EXTENSION = ".atpl";
        public const string DEFAULT_TEMPLATE_DESCRIPTION = "Default";
        public const string TEMPLATE_FILE_STRING_FORMAT_SUFFIX = "_{0}";
        /// <summary>
        /// With the suffix format, successive new descriptions are "New Template", "New Template
        /// 1", "New Template 2" and so on.
        /// </summary>
        public const string TEMPLATE_DESCRIPTION_STRING_FORMAT = "New Template{0}";
        public const string TEMPLATE_DESCRIPTION_STRING_FORMAT_SUFFIX = " {0}";

        private ObservableCollection<Template> _templateList;
        private Template _currentTemplate = null;

        /// <summary>
        /// Change token for audio validation. Its value carries no meaning; only the notification
        /// matters.
        /// </summary>
        public object audioValidated
        {
            get
            {
                return this._audioValidated;
            }
            set
            {
                if (object.Equals(this._audioValidated, value) == true) return;
                this._audioValidated = value;

                this.OnPropertyChanged("audioValidated");
            }
        }
        private object _audioValidated = null;
        /// <summary>
        /// A new object never equals the previous token, so the setter's equality check always
        /// passes and "audioValidated" is raised on every call.
        /// </summary>
        public void onAudioValidated()
        {
            this.audioValidated = new object();
        }

        public object loudnessValidated
        {
            get
            {
                return this._loudnessValidated;
            }
            set
            {
                if (object.Equals(this._loudnessValidated, value) == true) return;
                this._loudnessValidated = value;

                this.OnPropertyChanged("loudnessValidated");
            }
        }
        private object _loudnessValidated = null;
        /// <summary>
        /// Same token pattern as `onAudioValidated`: each call raises "loudnessValidated".
        /// </summary>
        public void onLoudnessValidated()
        {
            this.loudnessValidated = new object();
        }

        public object videoActiveLineNumbersValidated
        {
            get
            {
                return this._videoActiveLineNumbersValidated;
            }
            set
            {
                if (object.Equals(this._videoActiveLineNumbersValidated, value) == true) return;
                this._videoActiveLineNumbersValidated = value;

                this.OnPropertyChanged("videoActiveLineNumbersValidated");
            }
        }
        private object _videoActiveLineNumbersValidated = null;
        /// <summary>
        /// Same token pattern: each call raises "videoActiveLineNumbersValidated".
        /// </summary>
        public void onVideoActiveLineNumbersValidated()
        {
            this.videoActiveLineNumbersValidated = new object();
        }

        public object externalSubtitlesValidated
        {
            get
            {
                return this._externalSubtitlesValidated;
            }
            set
            {
                if (object.Equals(this._externalSubtitlesValidated, value) == true) return;
                this._externalSubtitlesValidated = value;

                this.OnPropertyChanged("externalSubtitlesValidated");
            }
        }
        private object _externalSubtitlesValidated = null;
        /// <summary>
        /// Same token pattern: each call raises "externalSubtitlesValidated".
        /// </summary>
        public void onExternalSubtitlesValidated()
        {
            this.externalSubtitlesValidated = new object();
        }

        /// <summary>
        /// Reloads the current template from its file. `LoadTemplate` reassigns `currentTemplate`
        /// when the paths match, which can start validation again.
        /// </summary>
        private void LoadCurrentTemplate()
        {
            this.LoadTemplate();
        }

        /// <summary>
        /// Writes a local template to its `path`, defaulting to the current template. The
        /// description is trimmed before serialising, so the file and the in-memory object agree. A
        /// template, or a current template, must be present.
        /// </summary>
        private void SaveTemplate(Template template = null)
        {
            if (template == null) template = this.currentTemplate;

            template.description = template.description.Trim();
            File.WriteAllText(template.path, template.Serialize());
        }

        /// <summary>
        /// The file is written before the list is updated, so a write exception leaves the list
        /// unchanged. The `Add` then raises the sorted-list notifications through
        /// `List_CollectionChanged`.
        /// </summary>
        private void SaveNewTemplate(Template template)
        {
            this.SaveTemplate(template);

            this.templateList.Add(template);
        }

        /// <summary>
        /// Delegates to the project's metadata template manager and turns a `false` result into an
        /// exception for the caller.
        /// </summary>
        private void SaveOnlineTemplate(OnlineTemplate template)
        {
            bool result = Singleton<AnnotationProjectManager>.Instance.metadataTemplateManager.SaveOnlineTemplate(template);
            if (result == false)
            {
                throw new Exception("Fail to save online template");
            }
        }

        /// <summary>
        /// Clears `onlineData`, dropping any id carried over from a deserialised or converted
        /// template, before it is stored and listed. A null template is ignored.
        /// </summary>
        private void SaveNewOnlineTemplate(OnlineTemplate template)
        {
            if (template == null) return;

            template.onlineData = null;
            this.SaveOnlineTemplate(template);

            this.templateList.Add(template);
        }

        /// <summary>
        /// Returns a fully loaded template marked `isLoaded`, or null when the file is missing or
        /// cannot be read or deserialised; any exception is swallowed.
        /// </summary>
        private Template LoadTemplateByFilePath(string filepath)
        {
            if (File.Exists(filepath) == false) return null;

            try
            {
                string content = File.ReadAllText(filepath);
                Template loadedTemplate = Template.Deserialize(content);
                loadedTemplate.path = filepath;
                loadedTemplate.isLoaded = true;

                return loadedTemplate;
            } catch { }

            return null;
        }

        /// <summary>
        /// Builds a timestamped path in `TEMPLATE_DIR`. If that file exists, the same timestamp is
        /// retried with `_1`, `_2` and so on until a free name is found, so two templates created
        /// within one second still get distinct files.
        /// </summary>
        public string GetNewTemplateFilePath()
        {
            DateTime now = DateTime.Now;

            string path = string.Format(Paths.TEMPLATE_FILE_STRING_FORMAT, now, string.Empty);
            int incrNum = 1;
            while (File.Exists(path) == true)
            {
                path = string.Format(Paths.TEMPLATE_FILE_STRING_FORMAT, now, string.Format(TEMPLATE_FILE_STRING_FORMAT_SUFFIX, incrNum ++));
            }

            return path;
        }

        /// <summary>
        /// Chooses the first "New Template" variant that no listed template uses, comparing
        /// case-insensitively, so "new template" blocks "New Template" as well. Online templates
        /// count too.
        /// </summary>
        private string GetNewTemplateDescription()
        {
            string description = string.Format(TEMPLATE_DESCRIPTION_STRING_FORMAT, string.Empty);
            int incrNum = 1;
            while (this.templateList.Any(t => string.Compare(t.description, description, true) == 0))
            {
                description = string.Format(TEMPLATE_DESCRIPTION_STRING_FORMAT, string.Format(TEMPLATE_DESCRIPTION_STRING_FORMAT_SUFFIX, incrNum ++));
            }

            return description;
        }

        /// <summary>
        /// For a local current template the cast yields null, and that null is still passed to the
        /// workspace manager. Any exception from the save is swallowed, so selecting a template
        /// never fails because of the workspace.
        /// </summary>
        private void SaveTemplateIDToCurrentWorkspace()
        {
            OnlineTemplate template = this.currentTemplate as OnlineTemplate;
            MetadataTemplateManager mtm = Singleton<AnnotationProjectManager>.Instance.metadataTemplateManager;

            try
            {
                mtm.SaveTemplateIDToCurrentWorkspace(template);
            } catch { }
        }

        /// <summary>
        /// Selects the online template whose id matches the workspace's `MetadataTemplateID`. If
        /// none is listed, online templates are reloaded once and the lookup repeated. A workspace
        /// with no id leaves the selection unchanged.
        /// </summary>
        private async Task LoadTemplateFromWorkspace()
        {
            WorkspaceDetails currentWorkspace = Singleton<AnnotationProjectManager>.Instance.workspaceManager.currentWorkspace;
            if (currentWorkspace == null) return;
            if (currentWorkspace.MetadataTemplateID == null) return;

            int? templateID = currentWorkspace.MetadataTemplateID;
            OnlineTemplate template = templateList
                .OfType<OnlineTemplate>()
                .FirstOrDefault(t => t.onlineData?.id == templateID);

            if (template == null)
            {
                await this.LoadOnlineTemplates();

                template = templateList
                    .OfType<OnlineTemplate>()
                    .FirstOrDefault(t => t.onlineData?.id == templateID);
            }

            // Assigned even when no match was found, so a missing online template clears the
            // current selection.
            this.currentTemplate = template;
        }

        /// <summary>
        /// Order matters here: directories first so file reads and writes succeed, the own handler
        /// before any `currentTemplate` assignment, and the template list last.
        /// </summary>
        public ValidationManager() : base()
        {
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.TEMPLATE_DIR);
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.SUB_TEMPLATE_DIR);

            // Subscribed before the default template is assigned below, so that assignment already
            // runs `Validate` and the workspace save.
            this.PropertyChanged += ValidationManager_PropertyChanged;

            AXPlayerController ax = AXPlayerController.Instance();

            {
                // The compare-source controller is optional; when it is null, compare-source
                // metadata changes are not observed.
                AXPlayerController axpc_cs = ax.Comparison_CompareSource_OCX?.Value;
                // Each handler is removed before it is added, so repeated wiring never leaves a
                // duplicate subscription and a single event never validates twice.
                ax.PropertyChanged -= AXPlayerController_PropertyChanged;
                ax.PropertyChanged += AXPlayerController_PropertyChanged;
                if (axpc_cs != null)
                {
                    axpc_cs.PropertyChanged -= AxPlayerController_CompareSource_PropertyChanged;
                    axpc_cs.PropertyChanged += AxPlayerController_CompareSource_PropertyChanged;
                }
                ax.AppSettingsApplied -= this.AxPlayerController_AppSettingsApplied;
                ax.AppSettingsApplied += this.AxPlayerController_AppSettingsApplied;
            }

            Singleton<AnnotationProjectManager>.Instance.PropertyChanged += Apm_PropertyChanged;
            ax.annotations.PropertyChanged += annotations_PropertyChanged;

            {
                // A missing or unreadable `Default.atpl` is recreated with the "Default"
                // description and written to disk, so a usable current template exists from the
                // start.
                Template defaultTemplate = this.LoadTemplateByFilePath(Paths.DEFAULT_TEMPLATE_FILE);
                if (defaultTemplate == null)
                {
                    defaultTemplate = new Template();
                    defaultTemplate.description = DEFAULT_TEMPLATE_DESCRIPTION;
                    defaultTemplate.path = Paths.DEFAULT_TEMPLATE_FILE;
                    defaultTemplate.isLoaded = true;
                    this.SaveTemplate(defaultTemplate);
                }

                this.currentTemplate = defaultTemplate;
            }

            ObservableCollection<Template> ocTemplates = new ObservableCollection<Template>();
            // Each `.atpl` file becomes an entry with only `path` and `description` set, read
            // straight from the JSON. A file that fails to parse or lacks a description is skipped
            // rather than stopping the scan.
            foreach (string file in Directory.GetFiles(Paths.TEMPLATE_DIR, "*" + TEMPLATE_FILE_EXTENSION))
            {
                Template t = new Template()
                {
                    path = file,
                };
                try
                {
                    JObject json = JObject.Parse(File.ReadAllText(file));
                    t.description = json["description"].Value<string>();
                } catch { continue; }
                ocTemplates.Add(t);
            }
            Template tmpCurrentTemplate = this.currentTemplate;
            {
                // The fully loaded default is handed to `ReplaceTemplate` on the scanned list,
                // because the scan also produced a description-only entry for the same
                // `Default.atpl` path.
                ocTemplates.ReplaceTemplate(tmpCurrentTemplate);
            }
            // Attached before the collection becomes `templateList`, so every later add or remove
            // refreshes the sorted views.
            ocTemplates.CollectionChanged += this.List_CollectionChanged;
            this.templateList = ocTemplates;
        }

        /// <summary>
        /// Reacts to this manager's own notifications: a template change revalidates and records
        /// the template id on the workspace, and a list replacement refreshes both sorted views.
        /// </summary>
        private void ValidationManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "currentTemplate":
                    this.Validate();
                    this.SaveTemplateIDToCurrentWorkspace();
                    break;
                case "templateList":
                    this.OnPropertyChanged("sortedTemplateList");
                    this.OnPropertyChanged("sortedOnlineTemplateList");
                    break;
            }
        }

        /// <summary>
        /// A change of the main player's asset metadata is routed through
        /// `ValidateWhenMainAssetMetadataChanged`, which behaves differently in media-match mode.
        /// </summary>
        private void AXPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "assetMetadata":
                    this.ValidateWhenMainAssetMetadataChanged();
                    break;
            }
        }
        /// <summary>
        /// A change in the compare source's metadata goes straight to `Validate`, which in
        /// media-match mode checks the second source.
        /// </summary>
        private void AxPlayerController_CompareSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "assetMetadata":
                    this.Validate();
                    break;
            }
        }

        /// <summary>
        /// Applying application settings reruns only the loudness step, which resets validity and
        /// raises the loudness token.
        /// </summary>
        private void AxPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            this.ValidateLoudness();
        }

        private void List_CollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("sortedTemplateList");
            this.OnPropertyChanged("sortedOnlineTemplateList");
        }

        /// <summary>
        /// `async void` because it is an event handler. A login-state change loads online templates
        /// and starts polling, or stops polling and removes them.
        /// </summary>
        private async void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

            switch (e.PropertyName)
            {
                case "IsLogin":
                    await this.LoadOrUnLoadOnlineTemplates();
                    break;
            }
        }

        /// <summary>
        /// When the annotations' workspace changes, the handler hooks that workspace's own changes
        /// and then selects the online template it names. A null workspace is ignored.
        /// </summary>
        private async void annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Annotations annotations = AXPlayerController.Instance().annotations;

            switch (e.PropertyName)
            {
                case "currentWorkspace":
                    if (annotations.currentWorkspace != null)
                    {
                        // Removed first so switching back to a workspace already seen does not add
                        // a second subscription.
                        annotations.currentWorkspace.PropertyChanged -= this.CurrentWorkspace_PropertyChanged;
                        annotations.currentWorkspace.PropertyChanged += this.CurrentWorkspace_PropertyChanged;

                        await this.LoadTemplateFromWorkspace();
                    }
                    break;
            }
        }

        /// <summary>
        /// When the workspace's template id changes, the matching online template becomes current,
        /// or null when none is listed.
        /// </summary>
        private void CurrentWorkspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WorkspaceDetails currentWorkspace = AXPlayerController.Instance().annotations.currentWorkspace;

            switch (e.PropertyName)
            {
                case "MetadataTemplateID":
                    this.currentTemplate = this.sortedOnlineTemplateList.FirstOrDefault(t => {
                        OnlineTemplate o = t as OnlineTemplate;
                        if (o == null) return false;
                        if (o.onlineData == null) return false;
                        return o.onlineData.id == currentWorkspace.MetadataTemplateID;
                        });
                    break;
            }
        }

        /// <summary>
        /// Saves an edited template (online or local), puts it in the list, and reselects it when
        /// it is the same template as the current one. Identity is taken before saving: an online
        /// id, or a local path.
        /// </summary>
        public void UpdateTemplate(Template template)
        {
            OnlineTemplate oct = this.currentTemplate as OnlineTemplate;
            OnlineTemplate uct = template as OnlineTemplate;

            bool is_oct = oct != null;
            bool is_uct = uct != null;
            string path_oct = null;
            int? id_oct = null;
            // An online current template without `onlineData` has no id, so it can never be
            // matched below and stays current unchanged.
            if (is_oct == true)
            {
                if (oct.onlineData != null)
                    id_oct = oct.onlineData.id;
            } else
            {
                path_oct = this.currentTemplate != null ? this.currentTemplate.path : null;
            }

            if (is_uct == true)
            {
                this.SaveOnlineTemplate(uct);
            } else
            {
                this.SaveTemplate(template);
            }
            this.templateList.ReplaceTemplate(template);

            // Example: the current template is local at path P, and the edited template is saved
            // with path P. The second condition holds, so the edited instance becomes current and
            // validation reruns with its new rules.
            if ((id_oct != null && uct != null && uct.onlineData != null && id_oct == uct.onlineData.id) ||
                (path_oct != null && path_oct == template.path))
            {
                this.currentTemplate = template;
            }

            // Raised explicitly because `ReplaceTemplate` alone may not raise `CollectionChanged`
            // for the sorted views.
            this.OnPropertyChanged("sortedTemplateList");
            this.OnPropertyChanged("sortedOnlineTemplateList");
        }
        /// <summary>
        /// Reloads a local template from its `path`, defaulting to the current one, and returns the
        /// loaded instance. If the file is missing or fails to parse, the result is null, and that
        /// null is what is passed to `ReplaceTemplate` and, for the current template, assigned as
        /// current.
        /// </summary>
        public Template LoadTemplate(Template template = null)
        {
            if (template == null) template = this.currentTemplate;

            Template loadedTemplate = this.LoadTemplateByFilePath(template.path);

            // The current path is captured before the list is modified, so the comparison below
            // uses the state before the reload.
            bool currentTemplateExists = this.currentTemplate != null;
            string currentTemplatePath = currentTemplateExists == false ? null : this.currentTemplate.path;

            this.templateList.ReplaceTemplate(loadedTemplate);
            if (currentTemplateExists == true && currentTemplatePath == template.path)
            {
                this.currentTemplate = loadedTemplate;
            }

            return loadedTemplate;
        }
        /// <summary>
        /// Creates and saves an empty local template with a fresh file name and unique description.
        /// It is added to the list but not selected.
        /// </summary>
        public Template CreateTemplate()
        {
            Template newTemplate = new Template();
            newTemplate.path = this.GetNewTemplateFilePath();
            newTemplate.description = this.GetNewTemplateDescription();
            newTemplate.isLoaded = true;

            this.SaveNewTemplate(newTemplate);

            return newTemplate;
        }
        /// <summary>
        /// Returns null while logged out and throws when the server-side creation fails. The new
        /// template is only listed, not selected.
        /// </summary>
        public OnlineTemplate CreateOnlineTemplate()
        {
            AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

            if (apManager.IsLogin == false) return null;

            OnlineTemplate newTemplate = apManager.metadataTemplateManager.CreateOnlineTemplate();
            if (newTemplate == null)
            {
                throw new Exception("Fail to create online template");
            }

            this.templateList.Add(newTemplate);
            return newTemplate;
        }
        /// <summary>
        /// Deletes a template and removes the list's own instance of it. A template not found in
        /// the list, or an online template while logged out, leaves everything untouched.
        /// </summary>
        public void RemoveTemplate(Template template)
        {
            if (template == null) return;

            Template fetchedTemplate = this.GetTemplateFromTemplate(template);
            if (fetchedTemplate == null) return;

            if (fetchedTemplate is OnlineTemplate)
            {
                AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

                if (apManager.IsLogin == false) return;

                apManager.metadataTemplateManager.RemoveOnlineTemplate(fetchedTemplate as OnlineTemplate);
            } else
            {
                File.Delete(fetchedTemplate.path);
            }

            // Checked before removal. If the deleted template was current, the first entry in
            // unsorted list order becomes current and validation runs with it, or the current
            // template becomes null if the list is now empty.
            bool deletePropertyTemplateIsCurrentTemplate = (fetchedTemplate == this.currentTemplate);

            this.templateList.Remove(fetchedTemplate);
            if (deletePropertyTemplateIsCurrentTemplate == true)
            {
                this.currentTemplate = this.templateList.FirstOrDefault();
            }
        }
        /// <summary>
        /// Finds the list's instance matching the given template: online templates match by
        /// `onlineData` id, which must be present on the argument, and local ones by file path.
        /// Returns null when nothing matches.
        /// </summary>
        public Template GetTemplateFromTemplate(Template template)
        {
            OnlineTemplate onlineTemplate = template as OnlineTemplate;

            if (onlineTemplate != null)
            {
                OnlineTemplate propertyTemplate = this.templateList.OfType<OnlineTemplate>().FirstOrDefault(t => t.onlineData?.id == onlineTemplate.onlineData.id);
                return propertyTemplate;
            }

            Template propertyTemplate1 = this.templateList.FirstOrDefault(t => t.path == template.path);
            return propertyTemplate1;
        }
        /// <summary>
        /// Imports a template file. Online imports are delegated; local imports must have a
        /// description unique among all listed templates (trimmed, case-insensitive) and are saved
        /// under a newly generated path, so the source file is never referenced afterwards.
        /// </summary>
        public void ImportTemplate(string path, string description, bool isOnline)
        {
            if (File.Exists(path) == false)
            {
                throw new Exception(resources.Strings.AssetMetadataValidationsManage_ImportTemplateFail_FileDoesNotExist);
            }

            string content = File.ReadAllText(path);
            if (isOnline == true)
            {
                this.ImportOnlineTemplateFromFileContent(content, description);
            } else
            {
                if (this.templateList.Any(t => (string.Compare(t.description.Trim(), description.Trim(), true) == 0)))
                {
                    throw new Exception(resources.Strings.AssetMetadataValidationsManage_TemplateSavedError_SameDescriptionExist);
                }

                Template importedTemplate = Template.Deserialize(content);
                if (importedTemplate == null)
                {
                    throw new Exception(resources.Strings.AssetMetadataValidationsManage_ImportTemplateFail_FileIsNotAPropertyTemplateFile);
                }

                importedTemplate.description = description;
                importedTemplate.isLoaded = true;
                importedTemplate.path = this.GetNewTemplateFilePath();

                this.SaveNewTemplate(importedTemplate);
            }
        }
        /// <summary>
        /// Online imports skip the duplicate-description check that local imports perform.
        /// </summary>
        public void ImportOnlineTemplateFromFileContent(string fileContent, string description)
        {
            OnlineTemplate importedTemplate = OnlineTemplate.Deserialize(fileContent);
            if (importedTemplate == null)
            {
                throw new Exception(resources.Strings.AssetMetadataValidationsManage_ImportTemplateFail_FileIsNotAPropertyTemplateFile);
            }

            importedTemplate.description = description;
            this.SaveNewOnlineTemplate(importedTemplate);
        }
        /// <summary>
        /// Prompts for a destination and writes the serialised template there. Cancelling the
        /// dialog does nothing, and failures only show a message box in GUI mode; otherwise they
        /// are silently dropped.
        /// </summary>
        public void ExportTemplate(Template template)
        {
            if (template == null) return;

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = template.description;

            dialog.SetFilters(TEMPLATE_FILE_FD_FILTER);
            if (dialog.ShowDialogWithoutException(null) == true)
            {
                string file = dialog.FileName;

                try
                {
                    // A description-only local entry from the folder scan has no rules yet, so it
                    // is loaded first; otherwise the export would write an empty template.
                    if (!(template is OnlineTemplate) && template.isLoaded == false) template = this.LoadTemplate(template);
                    string content = template.Serialize();
                    File.WriteAllText(dialog.FileName, content);
                }
                catch (Exception ex)
                {
                    if (AXPlayerController.Instance().isGUIMode() == true)
                    {
                        MessageBox.Show(ex.Message, resources.Strings.AssetMetadataValidationsManage_ExportTemplateFail_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the validator for one property of a metadata section, returning the first
        /// validator on `path` that has at least one rule. Single sections match by owner type;
        /// list sections match by position.
        /// </summary>
        public Validator GetValidator(object ownerObject, string path, bool forCompareSource = false)
        {
            AXPlayerController ax = AXPlayerController.Instance();
            AssetMetadata am = null;

            // In media-match mode, metadata comes from the compare manager: `source2` when
            // `forCompareSource` is set, `source1` otherwise. Outside that mode, the player's main
            // metadata is used.
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.MEDIA_MATCH) == true)
            {
                if (forCompareSource == true)
                {
                    am = ax.compareFileDifferenceManager?.assetMetadata_source2;
                } else
                {
                    am = ax.compareFileDifferenceManager?.assetMetadata_source1;
                }
            } else
            {
                am = ax.assetMetadata;
            }

            Template template = this.currentTemplate;
            if (template == null) return null;
            if (ownerObject is AssetMetadata.General)
            {
                ClassValidator<AssetMetadata.General> tmpValidator = template.general;
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.Loudness)
            {
                ClassValidator<AssetMetadata.Loudness> tmpValidator = template.loudness;
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.AS_11.CoreFramework)
            {
                ClassValidator<AssetMetadata.AS_11.CoreFramework> tmpValidator = template.as_11_core_framework;
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.AS_11.SegmentationFramework)
            {
                ClassValidator<AssetMetadata.AS_11.SegmentationFramework> tmpValidator = template.as_11_segmentation_framework;
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.AS_11.UKDPPFramework)
            {
                ClassValidator<AssetMetadata.AS_11.UKDPPFramework> tmpValidator = template.as_11_UKDPP_framework;
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.Video)
            {
                var videos = template.videos;
                // List sections pair by index. Example: the second video is found at index 1 by
                // reference, so `template.videos[1]` is used. If the template has only one video
                // validator, `ElementAtOrDefault` yields null and no validator is returned.
                AssetMetadata.Video video = ownerObject as AssetMetadata.Video;
                if (am == null) return null;
                int index = am.videos.FindIndex(v => v == video);
                if (index < 0) return null;
                ClassValidator<AssetMetadata.Video> tmpValidator = videos.ElementAtOrDefault(index);
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.Audio)
            {
                var audios = template.audios;
                AssetMetadata.Audio audio = ownerObject as AssetMetadata.Audio;
                if (am == null) return null;
                int index = am.audios.FindIndex(v => v == audio);
                if (index < 0) return null;
                ClassValidator<AssetMetadata.Audio> tmpValidator = audios.ElementAtOrDefault(index);
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.Subtitle)
            {
                var subtitles = template.subtitles;
                AssetMetadata.Subtitle subtitle = ownerObject as AssetMetadata.Subtitle;
                if (am == null) return null;
                int index = am.subtitles.FindIndex(v => v == subtitle);
                if (index < 0) return null;
                ClassValidator<AssetMetadata.Subtitle> tmpValidator = subtitles.ElementAtOrDefault(index);
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.ExternalSubtitle)
            {
                var externalSubtitles = template.externalSubtitles;
                AssetMetadata.ExternalSubtitle extSubtitle = ownerObject as AssetMetadata.ExternalSubtitle;
                if (am == null) return null;
                int index = am.externalSubtitles.FindIndex(v => v == extSubtitle);
                if (index < 0) return null;
                ClassValidator<AssetMetadata.ExternalSubtitle> tmpValidator = externalSubtitles.ElementAtOrDefault(index);
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }
            else if (ownerObject is AssetMetadata.Timecode)
            {
                var timecodes = template.timecodes;
                AssetMetadata.Timecode timecode = ownerObject as AssetMetadata.Timecode;
                if (am == null) return null;
                int index = am.timecodes.FindIndex(v => v == timecode);
                if (index < 0) return null;
                ClassValidator<AssetMetadata.Timecode> tmpValidator = timecodes.ElementAtOrDefault(index);
                if (tmpValidator == null) return null;
                return tmpValidator.validators.FirstOrDefault(v => v.propertyPath == path && v.rules.Count > 0);
            }

            return null;
        }

        /// <summary>
        /// Runs every section of `template` against `assetMetadata`. List sections pair by index,
        /// and template entries without a matching metadata entry are skipped. Metadata entries
        /// beyond the template's count are not validated.
        /// </summary>
        private void _Validate(AssetMetadata assetMetadata, Template template)
        {
            if (template == null) return;
            if (assetMetadata == null) return;

            template.general.Validate(assetMetadata.general);
            // AS-11 sections are validated only when the metadata carries AS-11 data.
            if (assetMetadata.as_11 != null)
            {
                template.as_11_core_framework.Validate(assetMetadata.as_11.Core_Framework);
                template.as_11_segmentation_framework.Validate(assetMetadata.as_11.Segmentation_Framework);
                template.as_11_UKDPP_framework.Validate(assetMetadata.as_11.UKDPP_Framework);
            }
            template.videos.ForEachWithIndex((d, idx) =>
            {
                AssetMetadata.Video video = assetMetadata.videos.ElementAtOrDefault(idx);
                if (video == null) return true;

                d.Validate(video);

                return true;
            });
            template.audios.ForEachWithIndex((d, idx) =>
            {
                AssetMetadata.Audio audio = assetMetadata.audios.ElementAtOrDefault(idx);
                if (audio == null) return true;

                d.Validate(audio);

                return true;
            });
            template.subtitles.ForEachWithIndex((d, idx) =>
            {
                AssetMetadata.Subtitle subtitle = assetMetadata.subtitles.ElementAtOrDefault(idx);
                if (subtitle == null) return true;

                d.Validate(subtitle);

                return true;
            });

            // External subtitles go through `ValidateExternalSubtitles`, which reads the main
            // player's metadata rather than the `assetMetadata` argument, and also raises the
            // external-subtitle token.
            this.ValidateExternalSubtitles();

            template.timecodes.ForEachWithIndex((d, idx) =>
            {
                AssetMetadata.Timecode timecode = assetMetadata.timecodes.ElementAtOrDefault(idx);
                if (timecode == null) return true;

                d.Validate(timecode);

                return true;
            });
        }

        /// <summary>
        /// In media-match mode, losing the main metadata clears the template. For a package not
        /// meant for file compare, a template is instead built from the new metadata and made
        /// current without being saved, which starts validation through the setter. Otherwise this
        /// is a plain `Validate`.
        /// </summary>
        public void ValidateWhenMainAssetMetadataChanged()
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.MEDIA_MATCH) == true)
            {
                AXPlayerController ax = AXPlayerController.Instance();
                if (ax.assetMetadata == null)
                {
                    this.currentTemplate = null;
                } else if (ax.currentAssetPackage != null && ax.currentAssetPackage.forFileCompare == false)
                {
                    this.SaveCurrentMetadataAsTemplate(
                        "Template For File Comparison",
                        isOnline: false,
                        forMediaMatch: true
                        );
                }
            } else
            {
                this.Validate();
            }
        }
        /// <summary>
        /// Full validation of the current template. Media-match mode checks compare source 2
        /// directly. The normal mode first makes sure a local template has been loaded from disk.
        /// </summary>
        public void Validate()
        {
            Template currentTemplate;

            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.MEDIA_MATCH) == true)
            {
                CompareFileDifferenceManager cfdm = AXPlayerController.Instance().compareFileDifferenceManager;
                if (cfdm == null) return;

                // This branch neither resets validity nor loads the template; a null compare
                // manager or null template ends the call.
                this._Validate(cfdm.assetMetadata_source2, currentTemplate = this.currentTemplate);
            } else
            {
                currentTemplate = this.currentTemplate;
                if (currentTemplate == null) return;
                if (!(currentTemplate is OnlineTemplate))
                {
                    // A description-only template is loaded instead of validated. The reload
                    // reassigns `currentTemplate` when the paths match, and the resulting
                    // notification runs `Validate` again with the loaded instance.
                    if (currentTemplate.isLoaded == false)
                    {
                        this.LoadCurrentTemplate();
                        return;
                    }
                }
                // Previous results are reset before any section is validated.
                currentTemplate.ResetIsValid();

                this._Validate(AXPlayerController.Instance().assetMetadata, currentTemplate);
            }
        }

        /// <summary>
        /// Validates external subtitles by index against the main metadata. When the template has
        /// no external-subtitle validators, it returns before raising the token.
        /// </summary>
        public void ValidateExternalSubtitles()
        {
            AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            if (assetMetadata == null) return;

            Template currentTemplate;

            currentTemplate = this.currentTemplate;
            if (currentTemplate == null) return;
            if (currentTemplate.externalSubtitles.IsNullOrEmpty()) return;

            currentTemplate?.externalSubtitles?.ForEachWithIndex((d, idx) =>
            {
                AssetMetadata.ExternalSubtitle extSubtitle = assetMetadata.externalSubtitles.ElementAtOrDefault(idx);
                if (extSubtitle == null) return true;

                d.Validate(extSubtitle);

                return true;
            });
            this.onExternalSubtitlesValidated();
        }

        /// <summary>
        /// Validates only the audio sections. It uses the same load-and-return step as `Validate`
        /// for unloaded templates, resets validity, and then raises the audio token. Missing
        /// metadata stops it before the token is raised.
        /// </summary>
        public void ValidateAudio()
        {
            Template currentTemplate;

            currentTemplate = this.currentTemplate;
            if (currentTemplate == null) return;

            if (!(currentTemplate is OnlineTemplate))
            {
                if (currentTemplate.isLoaded == false)
                {
                    this.LoadCurrentTemplate();
                    return;
                }
            }
            currentTemplate.ResetIsValid();

            AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            if (assetMetadata == null) return;
            currentTemplate.audios.ForEachWithIndex((d, idx) =>
            {
                AssetMetadata.Audio audio = assetMetadata.audios.ElementAtOrDefault(idx);
                if (audio == null) return true;

                d.Validate(audio);

                return true;
            });
            this.onAudioValidated();
        }

        /// <summary>
        /// Performs the load check and validity reset, then raises the loudness token. No loudness
        /// validator is run in this method.
        /// </summary>
        public void ValidateLoudness()
        {
            Template currentTemplate;

            currentTemplate = this.currentTemplate;
            if (currentTemplate == null) return;

            if (!(currentTemplate is OnlineTemplate))
            {
                if (currentTemplate.isLoaded == false)
                {
                    this.LoadCurrentTemplate();
                    return;
                }
            }
            currentTemplate.ResetIsValid();

            AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            if (assetMetadata == null) return;
            this.onLoudnessValidated();
        }

        /// <summary>
        /// Validates videos pairwise up to the shorter of the template and metadata lists. Metadata
        /// with no videos returns before the token is raised.
        /// </summary>
        public void ValidateVideoActiveLineNumbers()
        {
            Template currentTemplate;

            currentTemplate = this.currentTemplate;
            if (currentTemplate == null) return;

            if (!(currentTemplate is OnlineTemplate))
            {
                if (currentTemplate.isLoaded == false)
                {
                    this.LoadCurrentTemplate();
                    return;
                }
            }
            currentTemplate.ResetIsValid();

            AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            if (assetMetadata == null) return;

            if (assetMetadata.videos.IsNullOrEmpty())
            {
                return;
            }

            if (currentTemplate.videos != null)
            {
                for (int i = 0; i < currentTemplate.videos.Count; i ++)
                {
                    if (assetMetadata.videos.Count > i)
                    {
                        currentTemplate.videos[i].Validate(assetMetadata.videos[i]);
                    }
                }
            }

            this.onVideoActiveLineNumbersValidated();
        }

        /// <summary>
        /// Shows the import dialog modally over `owner`.
        /// </summary>
        public void OpenImportTemplateDialog(Window owner)
        {
            RWindow w = RWindow.WindowWrapperForDialog(new ImportTemplate(), owner);
            w.Title = resources.Strings.AssetMetadataValidationsManage_ImportTemplate;
            w.MinWidth = 520;
            w.MinHeight = 200;
            w.ShowDialog();
        }
        /// <summary>
        /// Does nothing when no metadata is loaded, since there would be nothing to capture. The
        /// `isOnline` flag is passed to the dialog and also chooses its title.
        /// </summary>
        public void OpenSaveCurrentMetadataAsTemplateDialog(Window owner, bool isOnline = false)
        {
            AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            if (assetMetadata == null) return;

            RWindow w = RWindow.WindowWrapperForDialog(new SaveCurrentMetadataAsTemplate() { IsOnline = isOnline }, owner);
            w.Title = isOnline ? resources.Strings.SaveCurrentMetadataAsOnlineTemplate_WindowTitle : resources.Strings.SaveCurrentMetadataAsTemplate_WindowTitle;
            w.MinWidth = 520;
            w.MinHeight = 120;
            w.ShowDialog();
        }
        /// <summary>
        /// Shows the dialog modally and returns the result it recorded once it has closed.
        /// </summary>
        public SaveAsOnlineTemplate.SaveResult OpenSaveAsOnlineTemplateDialog(Window owner, Template template)
        {
            SaveAsOnlineTemplate saot = new SaveAsOnlineTemplate(template);
            RWindow w = RWindow.WindowWrapperForDialog(saot, owner);
            w.Title = resources.Strings.SaveAsOnlineTemplate_WindowTitle;
            w.MinWidth = 520;
            w.MinHeight = 180;
            w.ShowDialog();

            return saot.saveResult;
        }

        /// <summary>
        /// Builds one class validator from an object's current values and passes it to `action`.
        /// Each property gets a single rule of the first type named by a `ValidationRuleAttribute`,
        /// seeded through `ApplyDefaultRuleSetting` with the property's present value.
        /// </summary>
        private void CreateDefaultValidatorByValue<T>(T asset, Action<ClassValidator<T>> action)
        {
            ClassValidator<T> returnValue = new ClassValidator<T>();

            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(asset))
            {
                // Names are compared trimmed and lower-cased, so a property called "FileName" is
                // skipped.
                if (pd.Name.ToLower().Trim() == "filename") continue;

                int exclude = pd.Attributes.OfType<ExcludeInValidationTemplateAttribute>().Count();
                if (exclude > 0) continue;

                List<Type> ruleTypes = pd.Attributes.OfType<ValidationRuleAttribute>().Select(a => a.ruleType).ToList();

                Validator validator = new Validator();
                validator.propertyPath = pd.Name;
                Type ruleType = ruleTypes.FirstOrDefault();
                // Properties without a rule attribute are skipped, so the validator created just
                // above is discarded for them.
                if (ruleType == null) continue;
                // The rule type needs a parameterless constructor and must derive from `Rule`,
                // otherwise `CreateInstance` or the cast throws.
                Rule ruleInstance = (Rule)Activator.CreateInstance(ruleType);
                ruleInstance.ApplyDefaultRuleSetting(pd.GetValue(asset));

                validator.rules.Add(ruleInstance);

                returnValue.validators.Add(validator);
            }

            action.Invoke(returnValue);
        }
        /// <summary>
        /// Invokes `action` once per element, in list order, so template index i lines up with
        /// metadata index i as `GetValidator` and `_Validate` expect.
        /// </summary>
        private void CreateDefaultValidatorByValue<T>(List<T> assets, Action<ClassValidator<T>> action)
        {
            foreach (T t in assets)
            {
                this.CreateDefaultValidatorByValue(t, action);
            }
        }

        public bool SaveCurrentMetadataAsOnlineTemplate(string description)
        {
            return this.SaveCurrentMetadataAsTemplate(description, true);
        }
        /// <summary>
        /// Captures the current metadata as a new template and makes it current. Returns false only
        /// when no metadata is loaded. With `forMediaMatch` set, the template is neither saved nor
        /// listed but still becomes current.
        /// </summary>
        public bool SaveCurrentMetadataAsTemplate(string description, bool isOnline = false, bool forMediaMatch = false)
        {
            AssetMetadata assetMetadata = AXPlayerController.Instance().assetMetadata;
            if (assetMetadata == null) return false;

            Template template;
            if (isOnline == false)
            {
                template = new Template();
                // Only local templates get a file path. Online templates get their identity when
                // saved through the project manager.
                template.path = this.GetNewTemplateFilePath();
            } else
            {
                template = new OnlineTemplate();
            }
            template.description = description.Trim();
            template.isLoaded = true;

            this.CreateDefaultValidatorByValue(assetMetadata.general, (classValidator) => { template.general = classValidator; });
            // Without AS-11 data, the AS-11 sections are left as the new template created them.
            if (assetMetadata.as_11 != null)
            {
                this.CreateDefaultValidatorByValue(assetMetadata.as_11.Core_Framework, (classValidator) => { template.as_11_core_framework = classValidator; });
                this.CreateDefaultValidatorByValue(assetMetadata.as_11.Segmentation_Framework, (classValidator) => { template.as_11_segmentation_framework = classValidator; });
                this.CreateDefaultValidatorByValue(assetMetadata.as_11.UKDPP_Framework, (classValidator) => { template.as_11_UKDPP_framework = classValidator; });
            }
            this.CreateDefaultValidatorByValue(assetMetadata.videos, (classValidator) => { template.videos.Add(classValidator); });
            this.CreateDefaultValidatorByValue(assetMetadata.audios, (classValidator) => { template.audios.Add(classValidator); });
            this.CreateDefaultValidatorByValue(assetMetadata.subtitles, (classValidator) => { template.subtitles.Add(classValidator); });
            this.CreateDefaultValidatorByValue(assetMetadata.externalSubtitles, (classValidator) => { template.externalSubtitles.Add(classValidator); });
            this.CreateDefaultValidatorByValue(assetMetadata.timecodes, (classValidator) => { template.timecodes.Add(classValidator); });

            if (forMediaMatch == false)
            {
                if (isOnline == false)
                {
                    this.SaveNewTemplate(template);
                } else
                {
                    this.SaveNewOnlineTemplate(template as OnlineTemplate);
                }
            }

            // Assigning here triggers `Validate` and the workspace id save through the manager's
            // own handler.
            this.currentTemplate = template;

            return true;
        }
        /// <summary>
        /// An online template passed in is reused as is, and its `onlineData` is then cleared by
        /// `SaveNewOnlineTemplate`. A local one is loaded first if needed, because conversion needs
        /// its rules. The result is stored as a new online template.
        /// </summary>
        public OnlineTemplate SaveAsOnlineTemplate(string description, Template template)
        {
            OnlineTemplate onlineTemplate = template as OnlineTemplate;
            if (onlineTemplate == null)
            {
                if (template.isLoaded == false) template = this.LoadTemplate(template);
                onlineTemplate = OnlineTemplate.ConvertFromTemplate(template);
            }
            onlineTemplate.description = description;

            this.SaveNewOnlineTemplate(onlineTemplate);

            return onlineTemplate;
        }

        /// <summary>
        /// Keeps a single management window: it is activated when already visible, and shown
        /// non-modally otherwise.
        /// </summary>
        public void OpenManageValidationTemplates()
        {
            RWindow w = this.RWin_AssetMetadataValidationsManage;
            if (w.IsVisible == true)
            {
                w.Activate();
            } else
            {
                w.Show();
            }
        }

        /// <summary>
        /// On login, online templates are loaded once and a single poller is created (the first
        /// time only) and started with a ten-second interval. On logout, the poller is stopped and
        /// discarded, and online templates are removed.
        /// </summary>
        private async Task LoadOrUnLoadOnlineTemplates()
        {
            AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

            if (apManager.IsLogin == true)
            {
                await this.LoadOnlineTemplates();

                if (this.loadOnlineTemplatePoller == null)
                {
                    this.loadOnlineTemplatePoller = new Poller(
                        async (poller) =>
                        {
                            await this.DetectOnlineTemplatesChanges(poller);
                        },
                        TimeSpan.FromSeconds(10)
                    );
                }
                this.loadOnlineTemplatePoller.Start();
            } else
            {
                if (this.loadOnlineTemplatePoller != null)
                {
                    this.loadOnlineTemplatePoller.Stop();
                    this.loadOnlineTemplatePoller = null;
                }
                this.UnLoadOnlineTemplates();
            }
        }

        private Poller loadOnlineTemplatePoller = null;

        /// <summary>
        /// Replaces every listed online template with a fresh fetch. It passes no timestamp,
        /// whereas the poller passes the newest `lastUpdatedAt`. If the current template was
        /// online, `UnLoadOnlineTemplates` clears it first.
        /// </summary>
        private async Task LoadOnlineTemplates()
        {
            AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

            if (apManager.IsLogin == false) return;

            MetadataTemplateManager.GetTemplatesResult gtResult = await apManager.metadataTemplateManager.GetTemplates(null);

            var onlineTemplates = this.templateList.OfType<OnlineTemplate>();
            this.UnLoadOnlineTemplates();

            foreach (OnlineTemplate ot in gtResult.templates)
            {
                this.templateList.Add(ot);
            }
        }

        /// <summary>
        /// Incremental sync: asks for templates updated since the newest known `lastUpdatedAt`,
        /// merges them, then removes any listed online template the server reports as deleted.
        /// `onlineTemplates` is a deferred query, so it always reflects the list's current
        /// contents.
        /// </summary>
        private async Task DetectOnlineTemplatesChanges(Poller poller)
        {
            AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

            if (apManager.IsLogin == false) return;

            DateTime? lastDT = null;
            var onlineTemplates = this.templateList.OfType<OnlineTemplate>();
            if (onlineTemplates.IsNullOrEmpty() == false)
            {
                // `Max` over nullable dates ignores nulls and yields null when every date is
                // missing, which then asks for templates without a timestamp.
                lastDT = onlineTemplates.Max(o => o.onlineData?.lastUpdatedAt);
            }
            MetadataTemplateManager mtm = apManager.metadataTemplateManager;
            MetadataTemplateManager.GetTemplatesResult result = await mtm.GetTemplates(lastDT);
            // When the API is unavailable, the poller stops itself and does not restart until the
            // login state changes again.
            if (result.isApiAvailable == false)
            {
                poller.Stop();
                return;
            }
            foreach (OnlineTemplate t in result.templates)
            {
                // Known ids are replaced on the UI dispatcher, and the current selection follows
                // when the replaced template was current. The current id is captured before
                // dispatching. New ids are added directly, and because the query is deferred,
                // later iterations see them.
                if (onlineTemplates.Any(ot => ot.onlineData?.id == t.onlineData.id))
                {
                    int? currentOnlineID = null;
                    if (this.currentTemplate != null)
                    {
                        if (this.currentTemplate is OnlineTemplate ct)
                        {
                            currentOnlineID = ct.onlineData?.id;
                        }
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        this.templateList.ReplaceTemplate(t);
                        if (currentOnlineID != null && (t.onlineData?.id == currentOnlineID))
                        {
                            this.currentTemplate = t;
                        }
                    }));
                } else
                {
                    this.templateList.Add(t);
                }
            }

            // The id list is taken after the merge loop, so templates added just above are checked
            // for deletion too.
            List<int> ids = onlineTemplates
                .Where(oo => oo?.onlineData != null)
                .Select(oo => oo.onlineData.id)
                .ToList();
            List<int> drs = await mtm.GetDeletedTemplateIds(ids);
            if (drs.IsNullOrEmpty() == false)
            {
                // `ToList` copies the matches first, because removing from `templateList` while
                // enumerating the deferred query over it would throw.
                foreach (OnlineTemplate ot in onlineTemplates.Where(ot => (ot?.onlineData != null) && drs.Contains(ot.onlineData.id)).ToList())
                {
                    this.templateList.Remove(ot);
                    if (this.currentTemplate == ot)
                    {
                        this.currentTemplate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every online template from the list and clears the current template if it was
        /// one of them.
        /// </summary>
        private void UnLoadOnlineTemplates()
        {
            AnnotationProjectManager apManager = Singleton<AnnotationProjectManager>.Instance;

            var onlineTemplates = this.templateList.OfType<OnlineTemplate>();

            if (onlineTemplates.IsNullOrEmpty() == false)
            {
                // Computed before removal, because the deferred query is empty once the online
                // templates are gone.
                bool currentTemplateDeleted = onlineTemplates.Any(t => this.currentTemplate == t);
                this.templateList.RemoveRange(onlineTemplates);
                if (currentTemplateDeleted == true)
                {
                    this.currentTemplate = null;
                }
            }
        }
    }
}
