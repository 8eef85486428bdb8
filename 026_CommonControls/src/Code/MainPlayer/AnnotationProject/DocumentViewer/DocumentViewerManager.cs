/*
 * Keeps the document viewer's opened text file in step with application settings in both
 * directions. The constructor binds a WPF dependency object to the settings' documentViewer
 * section on the UI dispatcher. Whenever that bound value changes, LoadFromAppSettings reopens the
 * stored file path. Every change to OpenedFile is written back into settings and saved. OpenFile
 * checks that the file exists and is at most 1 MiB, reads its whole text and sets OpenedFile. It
 * reports failure through an OpenFileResult instead of throwing.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.AnnotationProject.DocumentViewer
{
    public class DocumentViewerManager : IXVELIO.Object.ObjectWithNotifyChanges
    {
        private AnnotationProjectManager apm;
        public Data.OpenedFileData OpenedFile {
            get => _OpenedFile;
            set {
                if (object.Equals(_OpenedFile, value))
                    return;
                _OpenedFile = value;
                OnPropertyChanged(nameof(OpenedFile));
            }
        }
        private Data.OpenedFileData _OpenedFile;
        private ApplicationSettings.AppSettings.DocumentViewer previousAppSettings {
            get => _previousAppSettings;
            set {
                if (object.Equals(_previousAppSettings, value))
                    return;
                _previousAppSettings = value;
                OnPropertyChanged(nameof(previousAppSettings));
            }
        }
        private ApplicationSettings.AppSettings.DocumentViewer _previousAppSettings;
        /// <summary>
        /// 1024 * 1024 = 1,048,576 bytes. Only files strictly larger are rejected, so a file of
        /// exactly this size is accepted.
        /// </summary>
        public const int FileSizeLimit = 1024 * 1024;
        /// <summary>
        /// Binding target whose PropertyChanged tells this manager that the settings'
        /// documentViewer object was replaced.
        /// </summary>
        private MonitorDependencyObject monitorDependencyObject {
            get => _monitorDependencyObject;
            set {
                if (object.Equals(_monitorDependencyObject, value))
                    return;
                _monitorDependencyObject = value;
                OnPropertyChanged(nameof(monitorDependencyObject));
            }
        }
        private MonitorDependencyObject _monitorDependencyObject;
        public DocumentViewerManager(AnnotationProjectManager in_apm)
            : base()
        {
            apm = in_apm;
            // Self-subscription so that every OpenedFile assignment, including one made inside
            // OpenFile, ends in SaveToAppSettings.
            PropertyChanged -= this.DocumentViewerManager_PropertyChanged;
            PropertyChanged += this.DocumentViewerManager_PropertyChanged;
            // A DependencyObject is tied to the thread that creates it, so it is created and bound
            // on the UI thread. Invoke is synchronous, so the object exists before the
            // subscription lines below run.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                {
                    var withBlock = new System.Windows.Data.Binding();
                    withBlock.Source = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance;
                    // The path is resolved against the settings manager instance, so replacing its
                    // data or data.documentViewer re-pushes the value into the dependency
                    // property.
                    withBlock.Path = new System.Windows.PropertyPath("data.documentViewer");
                    System.Windows.Data.BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.documentViewerSettingsProperty, withBlock);
                }
            });
            monitorDependencyObject.PropertyChanged -= this.monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += this.monitorDependencyObject_PropertyChanged;
            // Runs after both subscriptions, so an OpenedFile set during the initial load is
            // already saved back to settings.
            LoadFromAppSettings();
        }

        private void monitorDependencyObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName ?? "")
            {
                case nameof(MonitorDependencyObject.documentViewerSettings):
                    {
                        LoadFromAppSettings();
                        break;
                    }
            }
        }

        private void DocumentViewerManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName ?? "")
            {
                case nameof(OpenedFile):
                    {
                        SaveToAppSettings();
                        break;
                    }
            }
        }

        /// <summary>
        /// A stored entry with a usable path is reopened, and on success OpenFile replaces
        /// OpenedFile with freshly read content. If the path is blank or the open fails, the stored
        /// object is kept as-is, including its saved TextContent. A null entry sets OpenedFile to
        /// null.
        /// </summary>
        private void LoadFromAppSettings()
        {
            var currentAppSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data.documentViewer;
            var openedFileSetting = currentAppSettings.openedFile;
            if (openedFileSetting is object)
            {
                if (openedFileSetting.FilePath.IsNullOrEmpty(true) || OpenFile(openedFileSetting.FilePath).Success == false)
                {
                    OpenedFile = openedFileSetting;
                }
            }
            else
            {
                OpenedFile = openedFileSetting;
            }
        }

        /// <summary>
        /// Called for every OpenedFile change, so setting it to null also clears the stored entry
        /// and saves.
        /// </summary>
        private void SaveToAppSettings()
        {
            var config = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
            config.documentViewer.openedFile = OpenedFile;
            config.Save();
        }

        /// <summary>
        /// Checks existence first, then size, then reads the text. Success is true only after
        /// OpenedFile has been replaced. On any failure OpenedFile is left unchanged and ErrMsg
        /// holds a message.
        /// </summary>
        public OpenFileResult OpenFile(string filePath)
        {
            var returnData = new OpenFileResult();
            var errMsg = "";
            try
            {
                if (System.IO.File.Exists(filePath) == false)
                {
                    errMsg = "The file does not exist.";
                    // The throw only jumps to the shared catch; the text travels in errMsg, not in
                    // the exception.
                    throw new System.Exception(errMsg);
                }
                var fileInfo = new System.IO.FileInfo(filePath);
                // For example, a 2,000,000-byte file exceeds 1,048,576 and is rejected with the
                // readable limit in the message.
                if (fileInfo.Length > FileSizeLimit)
                {
                    var readableFileSize = IXVELIO.Text.Formats.FileSize.ReadableFileSize(FileSizeLimit, decimal_point: true);
                    errMsg = "Please choose a file with size smaller than " + readableFileSize + ".";
                    throw new System.Exception(errMsg);
                }

                // we didn't implement checking if the file can be opened or not
                var textContent = System.IO.File.ReadAllText(filePath);
                var newOpenedFile = new DocumentViewer.Data.OpenedFileData() {
                    FilePath = filePath,
                    TextContent = textContent
                };
                // This assignment triggers the save to application settings through the
                // self-subscription.
                OpenedFile = newOpenedFile;
                returnData.Success = true;
            }
            catch (System.Exception)
            {
                if (errMsg.IsNullOrEmpty(true))
                    errMsg = "Failed to open file";
                returnData.ErrMsg = errMsg;
            }
            return returnData;
        }

        /// <summary>
        /// Adapts a bindable dependency property into INotifyPropertyChanged, so a plain event
        /// handler can react to binding updates.
        /// </summary>
        public class MonitorDependencyObject : System.Windows.DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public static readonly System.Windows.DependencyProperty documentViewerSettingsProperty = System.Windows.DependencyProperty.Register(nameof(documentViewerSettings), typeof(ApplicationSettings.AppSettings.DocumentViewer), typeof(MonitorDependencyObject), new System.Windows.FrameworkPropertyMetadata(OnDocumentViewerSettingsChanged));
            /// <summary>
            /// WPF calls this when the binding pushes a new value, and it is forwarded as a
            /// PropertyChanged for documentViewerSettings.
            /// </summary>
            private static void OnDocumentViewerSettingsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                var sender = d as MonitorDependencyObject;
                if (sender is null)
                    return;
                sender.OnPropertyChanged(nameof(documentViewerSettings));
            }

            public ApplicationSettings.AppSettings.DocumentViewer documentViewerSettings {
                get => (ApplicationSettings.AppSettings.DocumentViewer)GetValue(documentViewerSettingsProperty);
                set {
                    if (object.Equals(documentViewerSettings, value))
                        return;
                    SetValue(documentViewerSettingsProperty, value);
                    OnPropertyChanged(nameof(documentViewerSettings));
                }
            }
        }

        /// <summary>
        /// On success ErrMsg stays at its default null; on failure Success stays false.
        /// </summary>
        public class OpenFileResult : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            public bool Success {
                get => _Success;
                set {
                    if (_Success == value)
                        return;
                    _Success = value;
                    OnPropertyChanged(nameof(Success));
                }
            }
            private bool _Success;
            public string ErrMsg {
                get => _ErrMsg;
                set {
                    if (string.Equals(_ErrMsg, value, System.StringComparison.Ordinal))
                        return;
                    _ErrMsg = value;
                    OnPropertyChanged(nameof(ErrMsg));
                }
            }
            private string _ErrMsg;
        }
    }
}
namespace CommonControls.Code.MainPlayer.AnnotationProject.DocumentViewer.Data
{
    /// <summary>
    /// Path plus the full text read from it. This object is what is stored in, and restored from,
    /// application settings.
    /// </summary>
    public class OpenedFileData : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        public string FilePath {
            get => _FilePath;
            set {
                if (string.Equals(_FilePath, value, System.StringComparison.Ordinal))
                    return;
                _FilePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        private string _FilePath;
        public string TextContent {
            get => _TextContent;
            set {
                if (string.Equals(_TextContent, value, System.StringComparison.Ordinal))
                    return;
                _TextContent = value;
                OnPropertyChanged(nameof(TextContent));
            }
        }
        private string _TextContent;
    }
}
