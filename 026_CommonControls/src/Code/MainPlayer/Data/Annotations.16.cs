using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommonControls.Code.MainPlayer.Projects;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using eUserRights = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Members the other Annotations halves use and none defines (missing in the first commit),
    /// written from their callers.
    /// </summary>
    public partial class Annotations
    {
        /// <summary>
        /// Every user right as in Rights.ToBitmask: bit (1 &lt;&lt; right) set for each right.
        /// </summary>
        public static readonly int AllPrivileges = Enum.GetValues(typeof(eUserRights)).Cast<int>().Aggregate(0, (rights, right) => rights | (1 << right));

        // The licence generator's access key: hidden, not in the code base, so it stays unset and
        // LicenseGenerator refuses every licence asked for with it.
        public static string sLICGENKEY;

        // The attachment the upload (download) loop is working on; null when it is idle.
        public ChatMessage.Attachments CurrentAttachmentUploading { get; set; }
        public ChatMessage.Attachments CurrentAttachmentDownloading { get; set; }
        public ObservableCollection<ChatMessage> ClipboardAttachments { get; set; }
        public ObservableCollection<AnnotationDrawingShape> annotationDrawingShapes { get; set; } = new ObservableCollection<AnnotationDrawingShape>();
        public ObservableCollection<int> SelectedShapeIDs { get; set; } = new ObservableCollection<int>();
        public bool AutoLoggedInEnabled { get; set; }
        public ActiveDirectorySettings activeDirectorySettings { get; set; }
        // True once GetActiveDirectorySettings found Active Directory enabled in the database.
        public bool ActiveDirectoryDetected => activeDirectorySettings != null && activeDirectorySettings.ActiveDirectoryEnabled;
        // The file the annotated frame was last saved to, so a plain Save reuses it; null when
        // none (and after leaving annotation mode).
        public SavedBitmapFileDetails SavedBitmapFile { get; set; }
        public ProjectController projectController { get; set; }
        public AccountManager accountManager { get; set; }
        // Set when a start (command line, hyperlink, auto-login) asks for a project (a QuameRo
        // import) to be opened once the login has finished.
        public bool OpenProjectOnStart { get; set; }
        public bool ImportQuameRoerOnStart { get; set; }

        private string m_sCurrentUploadFolder;
        private string m_sDayTimeUploadSubfolder;
        private AnnotationsDBHelper m_dbHelper;
        private CommonControls.Controls.MainPlayer.MainPlayer m_mainPlayer;
        private Annotation.ANNOTATION_TYPE annotationType;
        // Whether shapes on the clipboard were cut or copied; NONE when nothing is on it.
        public eClipBoardMode clipboardMode { get; set; }
        // The workspaces that hold projects, as read for the logged-in user; dropped at logout.
        public System.Collections.Generic.List<int> workspacesListContainingProjects { get; set; }
        private bool bCheckedWorkspaceIDsUpdated;
        // The tree nodes (project IDs) to select once the workspace view changes; null when none.
        public string sSelectNodesOnWorkspaceChange { get; set; }
        // Width of an annotation's stored thumbnail, as the annotation panel stores them.
        private const int m_iThumbnailWidth = 640;

        // The workers behind the blocking import, export and XML-export calls, their database
        // helpers and the results they hand back ("1" for a workspace import or export that worked).
        private BackgroundWorker backgroundWorkerImportWorkspace;
        private BackgroundWorker backgroundWorkerExportWorkspace;
        private BackgroundWorker backgroundWorkerGenerateXMLFromAnnotations;
        private AnnotationsDBHelper threadDBHelperImportWorkspace;
        private AnnotationsDBHelper threadDBHelperExportWorkspace;
        private AnnotationsDBHelper threadDBHelperGenerateXMLFromAnnotations;
        private string sImportWorkspaceResult;
        private string sExportWorkspaceResult;
        private SaveAnnotationsXMLResults GenerateXMLFromAnnotationsResult;

        public event EventHandler<SyncedAnnotationEventArgs> SyncedAnnotationEvent;
        public void OnSyncedAnnotation(SyncedAnnotationEventArgs args)
        {
            if (SyncedAnnotationEvent != null)
                SyncedAnnotationEvent(this, args);
        }
        public event EventHandler<GenerateAnnotationThumbnailsEventArgs> GenerateAnnotationThumbnailsEvent;
        public void OnGenerateAnnotationThumbnails(GenerateAnnotationThumbnailsEventArgs args)
        {
            if (GenerateAnnotationThumbnailsEvent != null)
                GenerateAnnotationThumbnailsEvent(this, args);
        }
        public event EventHandler<ChangedCurrentWorkspaceArgsArgs> ChangedCurrentWorkspaceEvent;
        public void OnChangedCurrentWorkspace(ChangedCurrentWorkspaceArgsArgs args)
        {
            if (ChangedCurrentWorkspaceEvent != null)
                ChangedCurrentWorkspaceEvent(this, args);
        }
        public event EventHandler<CreatedWorkspaceArgsArgs> CreatedWorkspaceEvent;
        public void OnCreatedWorkspace(CreatedWorkspaceArgsArgs args)
        {
            if (CreatedWorkspaceEvent != null)
                CreatedWorkspaceEvent(this, args);
        }
        public event EventHandler<DeletedWorkspaceArgsArgs> DeletedWorkspaceEvent;
        public void OnDeletedWorkspace(DeletedWorkspaceArgsArgs args)
        {
            if (DeletedWorkspaceEvent != null)
                DeletedWorkspaceEvent(this, args);
        }
        public event EventHandler<EventArgs> ImportedWorkspaceEvent;
        public void OnImportedWorkspace(EventArgs args)
        {
            if (ImportedWorkspaceEvent != null)
                ImportedWorkspaceEvent(this, args);
        }
        public event EventHandler<EventArgs> ExportedWorkspaceEvent;
        public void OnExportedWorkspace(EventArgs args)
        {
            if (ExportedWorkspaceEvent != null)
                ExportedWorkspaceEvent(this, args);
        }
    }
}
