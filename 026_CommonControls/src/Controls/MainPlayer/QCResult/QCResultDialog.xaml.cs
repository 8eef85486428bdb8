/*
 * Hosts a WebView2 browser that shows a local web page for viewing and saving QC results, and
 * connects that page to the player's data. Once the template is applied, the control creates the
 * browser environment and then waits for initialization to complete. At that point requests under
 * the fixed base URL are intercepted and served from the current form's extracted temp folder, and
 * a COM-visible QcResultInterface is exposed to page scripts. The page reads state as JSON through
 * that interface and sends back a result to save. Closing the host window sets WindowIsClosed and
 * disposes the browser, so late save callbacks show no message.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Diagnostics;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.QCResult
{
    /// <summary>
    /// QCResultDialog.xaml 的互動邏輯
    /// </summary>
    public partial class QCResultDialog : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set to false when environment creation or core initialization fails, so the XAML can
        /// show a fallback.
        /// </summary>
        public bool IsWebView2Available { get { return _IsWebView2Available; } set { if (_IsWebView2Available == value) { return; } _IsWebView2Available = value; OnPropertyChanged(nameof(IsWebView2Available)); } }
        bool _IsWebView2Available = true;

        /// <summary>
        /// Checked by SaveQcResult so that a save finishing after the window has closed shows no
        /// message box.
        /// </summary>
        public bool WindowIsClosed { get { return _WindowIsClosed; } set { if (_WindowIsClosed == value) { return; } _WindowIsClosed = value; OnPropertyChanged(nameof(WindowIsClosed)); } }
        bool _WindowIsClosed = false;

        private Microsoft.Web.WebView2.Wpf.WebView2 webView;
        private const string IrisAppUrl = "https://qcresult.iris.example";

        public QCResultDialog()
        {
            InitializeComponent();

            // Removing the handler before adding it keeps a single subscription if the constructor
            // path runs again.
            Loaded -= QCResultDialog_Loaded;
            Loaded += QCResultDialog_Loaded;
        }

        public override void OnApplyTemplate()
        {
            // The browser comes from the control template, so initialization can start only here,
            // not in the constructor.
            webView = GetTemplateChild("webView") as Microsoft.Web.WebView2.Wpf.WebView2;
            object obj = Application.Current.Resources[SystemColors.ControlColorKey];
            webView.DefaultBackgroundColor = ((System.Windows.Media.Color)obj).ToDrawingColor();
            // Not awaited (async void); failures are handled inside InitializeAsync.
            InitializeAsync();
            base.OnApplyTemplate();
        }

        private void QCResultDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns null if the control is loaded outside any Window. The
            // remove-then-add keeps Closed from getting a second handler when Loaded fires more
            // than once.
            Window win = Window.GetWindow(this);
            win.Closed -= Win_Closed;
            win.Closed += Win_Closed;
        }

        private async void InitializeAsync()
        {
            // Subscribed before EnsureCoreWebView2Async so the completion event cannot be missed.
            webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
            try
            {
                // Gives the browser profile its own user-data folder under the application's temp
                // folder.
                string path = Path.Combine(AppSettingsManager.Instance.data.general.getTempFolderPath(), "Iris/WebView2");
                var env = await CoreWebView2Environment.CreateAsync(userDataFolder: path);
                await webView.EnsureCoreWebView2Async(env);
                // NavigationCompleted makes the browser visible, so the page appears only after
                // its first navigation finishes.
                webView.NavigationCompleted += WebView_NavigationCompleted;
                webView.Source = new Uri(IrisAppUrl);
            }
            catch (Exception error)
            {
                Log.Instance.AddAccessToFile(error.Message);
                Log.Instance.AddAccessToFile(error.StackTrace);
                IsWebView2Available = false;
            }
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            WindowIsClosed = true;
            webView.Dispose();
        }

        private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            webView.Visibility = Visibility.Visible;
        }

        private async void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // A null CoreWebView2 after the completion event means initialization failed.
            if (webView.CoreWebView2 == null)
            {
                IsWebView2Available = false;
                return;
            }
            // The trailing wildcard routes every request under the base URL to
            // CoreWebView2_WebResourceRequested, so pages are served from disk instead of the
            // network.
            webView.CoreWebView2.AddWebResourceRequestedFilter(IrisAppUrl + "*", CoreWebView2WebResourceContext.All);
            webView.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;

            var o = new QcResultInterface(AXPlayerController.Instance(), Singleton<AnnotationProjectManager>.Instance, this);
            webView.CoreWebView2.AddHostObjectToScript("iris_qc_result", o);
            // Runs on every new document, so each page load gets window.iris_interface.qc_result
            // pointing at the host object registered above.
            string script = "window.iris_interface = { qc_result: window.chrome.webview.hostObjects.iris_qc_result };";
            await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script);
        }

        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            // Requests outside the base URL are left unanswered here, so the browser handles them
            // normally.
            string requestedUrl = e.Request?.Uri;
            if (requestedUrl.StartsWith(IrisAppUrl) == false) { return; }

            // The request's headers are copied into the response header list.
            List<string> responseHeaders = e.Request.Headers.Select(header => $"{header.Key}: {header.Value}").ToList();
            string tempDir = AnnotationProjectManager.Instance.qcResultManager.currentForm?.extractTempDir;

            if (!tempDir.IsNullOrEmpty())
            {
                string file = "";
                // The bare root maps to index.html; any other path has the base URL plus "/"
                // stripped, so base + "/js/app.js" becomes tempDir combined with "js/app.js".
                if (requestedUrl == IrisAppUrl + "/")
                {
                    file = Path.Combine(tempDir, "index.html");
                }
                else
                {
                    file = Path.Combine(tempDir, requestedUrl.Replace(IrisAppUrl + "/", ""));
                }
                Stream content = null;
                // A body stream and Content-Type are attached only when the resolved file lies
                // inside tempDir and exists; in every other case the response still has status 200
                // but no body.
                if (IsPathInsideFolder(file, tempDir) && File.Exists(file))
                {
                    // Wrapped in ManagedStream so the file handle is disposed once the browser
                    // reads to the end or a read throws.
                    content = new ManagedStream(File.OpenRead(file));
                    responseHeaders.Add("Content-Type: " + System.Web.MimeMapping.GetMimeMapping(file));
                }
                e.Response = webView.CoreWebView2.Environment.CreateWebResourceResponse(content, 200, "OK", String.Join("\r\n", responseHeaders));
            }
            else
            {
                // Without an extracted form folder, every request under the base URL receives a
                // 404.
                e.Response = webView.CoreWebView2.Environment.CreateWebResourceResponse(null, 404, "Not Found", String.Join("\r\n", responseHeaders));
            }
        }

        /// <summary>
        /// Both paths are normalized with Path.GetFullPath, so "..\x" segments are resolved before
        /// the comparison.
        /// </summary>
        internal static bool IsPathInsideFolder(string path, string folder)
        {
            try
            {
                string root = Path.GetFullPath(folder);
                // The trailing separator stops folder "C:\t\a" from matching "C:\t\ab\f". Matching
                // ignores case.
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any exception from path normalization, such as invalid characters, counts as
                // outside the folder.
                return false;
            }
        }

        public void Cancel()
        {
            // When the control is not hosted in a Window, this does nothing.
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// WebView2 host objects must be COM-visible. AutoDual exposes the public methods to the
        /// page script through window.chrome.webview.hostObjects.
        /// </summary>
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class QcResultInterface
        {
            AXPlayerController axPlayerController;
            AnnotationProjectManager apm;
            QCResultDialog qcResultDialog;

            public QcResultInterface(AXPlayerController axPlayerController, AnnotationProjectManager apm, QCResultDialog qcResultDialog)
            {
                this.axPlayerController = axPlayerController;
                this.apm = apm;
                this.qcResultDialog = qcResultDialog;
            }

            /// <summary>
            /// The QC result JSON is filled only when loading succeeds; otherwise it serializes as
            /// null. Settings start as a default instance and are replaced only on success. Asset
            /// metadata is copied as it is. Json.NET serializes the State fields by their names.
            /// </summary>
            public static async Task<string> GetStateJSON(AXPlayerController axPlayerController, AnnotationProjectManager apm)
            {
                State state = new State();

                // load qc result
                var qcResult = await apm.projectManager.LoadProjectQCResultAsync();
                if (qcResult.Success)
                {
                    state.qcResultJSON = qcResult.QCResultJSON;
                }

                // load settings
                state.settings = new QCResultManager.QCResult_Settings();
                var getSettingsResult = await apm.qcResultManager.GetQCResultSettingsAsync();
                if (getSettingsResult.Success)
                {
                    state.settings = getSettingsResult.Settings;
                }

                // assetMetadata
                state.assetMetadata = axPlayerController.assetMetadata;

                return state.Serialize();
            }

            public async Task<string> GetStateJSON()
            {
                return await GetStateJSON(axPlayerController, apm);
            }

            public async Task<ProjectsManager.Project_SaveQCResult_Result> SaveQcResult(string qcResultJson)
            {
                var result = await apm.projectManager.SaveProjectQCResultAsync(qcResultJson);
                var rs = result;
                // The result is returned to the script immediately. Message boxes and window
                // access are queued on the UI dispatcher and run later.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The window is looked up before CloseWindow runs and is passed as the message
                    // box's owner.
                    Window window = Window.GetWindow(qcResultDialog);
                    if (!qcResultDialog.WindowIsClosed)
                    {
                        if (rs.Success)
                        {
                            qcResultDialog.CloseWindow();
                            MessageBox.Show(window, "Save QC result successfully", CommonControls.resources.Strings.QCResult_Save_WindowTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show(window, "Fail to save qc result." + Environment.NewLine + rs.ErrMsg, CommonControls.resources.Strings.QCResult_Save_WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }));
                return result;
            }

            public void Cancel()
            {
                qcResultDialog.Cancel();
            }

            /// <summary>
            /// A flat container whose public fields make up the JSON state returned to the page.
            /// </summary>
            public class State
            {
                public string qcResultJSON;
                public QCResultManager.QCResult_Settings settings;
                public Code.MainPlayer.Data.AssetMetadata assetMetadata;

                public string Serialize()
                {
                    return JsonConvert.SerializeObject(this);
                }
            }

        }
    }

    /// <summary>
    /// Forwards reads and seeks to the wrapped stream and takes ownership of it: the wrapped stream
    /// is disposed when a read returns 0 bytes or throws.
    /// </summary>
    class ManagedStream : Stream
    {
        private Stream s_;
        public ManagedStream(Stream s) { s_ = s; }
        public override bool CanRead => s_.CanRead;
        public override bool CanSeek => s_.CanSeek;
        public override bool CanWrite => s_.CanWrite;
        public override long Length => s_.Length;
        public override long Position { get => s_.Position; set => s_.Position = value; }
        public override void Flush() { throw new NotImplementedException(); }
        public override long Seek(long offset, SeekOrigin origin) { return s_.Seek(offset, origin); }
        public override void SetLength(long value) { throw new NotImplementedException(); }
        public override int Read(byte[] buffer, int offset, int count)
        {
            int r = 0;
            try
            {
                r = s_.Read(buffer, offset, count);
                // A zero-byte read marks the end of the stream, so the file is released as soon as
                // it has been read completely.
                if (r == 0) s_.Dispose();
            }
            catch (Exception e)
            {
                s_.Dispose();
                throw e;
            }
            return r;
        }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotImplementedException(); }
    }
}
