/*
 * A user control that shows the annotation project's currently opened document as HTML in a hosted
 * Windows Forms web browser. It turns timecode and time strings in that document into links that
 * call back into the player. A weak PropertyChanged subscription on the document viewer manager
 * re-renders the page whenever OpenedFile changes, and OnApplyTemplate finds the browser, installs
 * ScriptInterface as the page's window.external object and renders once. Files arrive through the
 * browse command or a drag-and-drop, and open failures are reported in a custom message box only
 * in GUI mode. ScriptInterface.GoToPosition checks that the player reports itself loaded before it
 * searches to the clicked position.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.DocumentViewer;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.CustomMessageBox;
using Microsoft.Win32;
using IXVELIO.WPF;
using System.Windows.Forms.Integration;
using IXVELIO.Browser.ExWebBrowser;
using System.Runtime.InteropServices;
using IXVELIO.DataTypeHandle;
using System.Windows.Threading;
using IXVELIO.ProgramPattern;
using System.Text.RegularExpressions;
using IXVELIO.Text.Formats;
using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.MainPlayer.DocumentViewer
{
    public partial class DocumentViewer : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties
        /// <summary>
        /// Set once in the constructor. ScriptInterface reads it to decide whether to seek and to
        /// perform the search.
        /// </summary>
        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Object.Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// Shared with the annotation project. Its OpenedFile is the single source of what this
        /// viewer displays.
        /// </summary>
        private DocumentViewerManager _documentViewerManager;
        public DocumentViewerManager documentViewerManager
        {
            get { return _documentViewerManager; }
            set
            {
                if (Object.Equals(_documentViewerManager, value)) return;
                _documentViewerManager = value;
                OnPropertyChanged("documentViewerManager");
            }
        }
        #endregion

        /// <summary>
        /// Template part names. OnApplyTemplate uses a literal equal to the host constant and
        /// reaches the browser as the host's Child, not by its part name.
        /// </summary>
        public class ControlsName
        {
            public const string WindowsFormsHost_DocumentViewer = "WFH_DocumentViewer";
            public const string WebBrowser_DocumentViewer = "WB_DocumentViewer";
        }

        #region Internal ChildControls for Template
        private WindowsFormsHost _C_WindowsFormHost;
        /// <summary>
        /// Assigned in OnApplyTemplate. The browser is taken from this host's Child.
        /// </summary>
        public WindowsFormsHost C_WindowsFormHost
        {
            get { return _C_WindowsFormHost; }
            set
            {
                if (Object.Equals(_C_WindowsFormHost, value)) return;
                _C_WindowsFormHost = value;
                OnPropertyChanged("C_WindowsFormHost");
            }
        }

        private ExWebBrowser _C_WebBrowser;
        public ExWebBrowser C_WebBrowser
        {
            get { return _C_WebBrowser; }
            set
            {
                if (Object.Equals(_C_WebBrowser, value)) return;
                _C_WebBrowser = value;
                OnPropertyChanged("C_WebBrowser");
            }
        }
        #endregion

        /// <summary>
        /// Created in the constructor, before the template exists, so OnApplyTemplate can install
        /// it as ObjectForScripting.
        /// </summary>
        private ScriptInterface scriptInterface;

        #region Define Commands
        public class Commands
        {
            public static readonly RoutedUICommand BrowseFile = new RoutedUICommand("Browse File", "BrowseFile", typeof(Commands));
            public static readonly RoutedUICommand CloseFile = new RoutedUICommand("Close File", "CloseFile", typeof(Commands));
        }
        #endregion

        #region Constructor
        public DocumentViewer()
        {
            axPlayerController = AXPlayerController.Instance(null);
            documentViewerManager = AnnotationProjectManager.Instance.documentViewerManager;
            // On a new instance the removal is a no-op, but it guarantees at most one
            // registration. WeakEventManager holds the subscription weakly, so the long-lived
            // manager does not keep this control alive.
            WeakEventManager<DocumentViewerManager, PropertyChangedEventArgs>.RemoveHandler(documentViewerManager, "PropertyChanged", documentViewerManager_PropertyChanged);
            WeakEventManager<DocumentViewerManager, PropertyChangedEventArgs>.AddHandler(documentViewerManager, "PropertyChanged", documentViewerManager_PropertyChanged);
            scriptInterface = new ScriptInterface(this);

            CommandBindings.Add(new CommandBinding(CommonControls.Controls.MainPlayer.DocumentViewer.DocumentViewer.Commands.BrowseFile, BrowseFile_Executed, BrowseFile_CanExecute));
            CommandBindings.Add(new CommandBinding(CommonControls.Controls.MainPlayer.DocumentViewer.DocumentViewer.Commands.CloseFile, CloseFile_Executed, CloseFile_CanExecute));

            InitializeComponent();
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Needs the WFH_DocumentViewer part with an ExWebBrowser child. Script errors are
        /// suppressed so broken page scripts raise no dialogs. The closing HandledOpenedFile call
        /// shows a file that was opened before the template was applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            C_WindowsFormHost = this.GetTemplateChild("WFH_DocumentViewer") as WindowsFormsHost;
            C_WebBrowser = C_WindowsFormHost.Child as ExWebBrowser;

            C_WebBrowser.ScriptErrorsSuppressed = true;
            C_WebBrowser.ObjectForScripting = scriptInterface;

            HandledOpenedFile();
        }

        /// <summary>
        /// Only OpenedFile triggers a re-render. If it fires before OnApplyTemplate, C_WebBrowser
        /// is still null and the attempt ends in SetContentForWebBrowser's catch; OnApplyTemplate
        /// renders again later.
        /// </summary>
        private void documentViewerManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {

                case "OpenedFile":
                    HandledOpenedFile();
                    break;

                default:    
                    break;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A null OpenedFile produces the empty themed page. JSON is recognized only by file
        /// extension, ignoring case: for example, "notes.JSON" yields the format "json" and gets
        /// pretty-printed.
        /// </summary>
        private void HandledOpenedFile()
        {
            var openedFile = documentViewerManager?.OpenedFile;
            if (openedFile == null)
            {
                SetContentForWebBrowser();
                return;
            }

            var textContent = openedFile.TextContent;

            string textContentDataFormat = null;
            if (!openedFile.FilePath.IsNullOrEmpty(false) && string.Equals(System.IO.Path.GetExtension(openedFile.FilePath).Trim(), ".json", StringComparison.OrdinalIgnoreCase)) 
            {
                textContentDataFormat = "json";
            }

            SetContentForWebBrowser(textContent, textContentDataFormat);
        }

        /// <summary>
        /// Colors come from the current WPF resources and are converted to hex for CSS, so the page
        /// follows the application's theme when it is rendered. Any exception along the way, such
        /// as a missing resource, a JSON parse error or a missing browser, leaves the page as it
        /// was.
        /// </summary>
        private void SetContentForWebBrowser(string textContent = null, string textContentDataFormat = null)
        {
            try
            {
                var content = textContent;
                var barColor = ((Color)FindResource(SystemColors.ControlColorKey)).ToHex();
                var backgroundColor = ((Color)FindResource(IXVELIO.WPF.XAMLResources.SystemColors.ControlNormalBackgroundColorKey)).ToHex();
                var foregroundColor = ((Color)FindResource(SystemColors.ControlTextColorKey)).ToHex();
                var highlightColor = ((Color)FindResource(SystemColors.HighlightColorKey)).ToHex();
                var highlightTextColor = ((Color)FindResource(IXVELIO.WPF.XAMLResources.SystemColors.HighlightLighterColorKey)).ToHex();
                var scrollbarColor = ((Color)FindResource(IXVELIO.WPF.XAMLResources.SystemColors.ScrollBarThumbBackgroundColorKey)).ToHex();
                var scrollbarHoverColor = ((Color)FindResource(IXVELIO.WPF.XAMLResources.SystemColors.ScrollBarThumbHighlightBackgroundColorKey)).ToHex();

                if (!content.IsNullOrEmpty(false))
                {
                    if (textContentDataFormat == "json") 
                    {
                        content = Newtonsoft.Json.Linq.JToken.Parse(content).ToString(Newtonsoft.Json.Formatting.Indented);
                    }

                    // Encoding makes the file's own text display literally instead of being parsed
                    // as HTML. The links are inserted afterwards, so their markup is kept.
                    content = System.Net.WebUtility.HtmlEncode(content);

                    // Matches HH:MM:SS followed by ':' or ';' and two frame digits. For example,
                    // "01:02:03;04" becomes a link that calls GoToPosition('01:02:03;04', 0, 01,
                    // 2, 3, 4). The hour keeps its string form, while the other fields pass
                    // through Int16 and lose their leading zero.
                    var regExPattern = @"(?<hour>[0-9]{2}):(?<minute>[0-9]{2}):(?<second>[0-9]{2})(?::|;)(?<frame>[0-9]{2})";
                    var reg = new Regex(regExPattern);
                    int modeTimecode = 0;
                    content = reg.Replace(content, m => {
                        var hour = m.Groups["hour"].Value;
                        var minute = Convert.ToInt16(m.Groups["minute"].Value);
                        var second = Convert.ToInt16(m.Groups["second"].Value);
                        var frame = Convert.ToInt16(m.Groups["frame"].Value);
                        var wholeStr = m.Groups[0].Value;

                        return $"<a class=\"link\" onclick=\"window.external.{nameof(ScriptInterface.GoToPosition)}('{wholeStr}', {modeTimecode}, {hour}, {minute}, {second}, {frame})\">{wholeStr}</a>";
                    });

                    // Runs on the output of the first pass. It matches HH:MM:SS, then one
                    // character other than a newline, then three digits. For example,
                    // "00:01:02,345" becomes GoToPosition('00:01:02,345', 2, 0, 1, 2, 345) with
                    // mode value 2.
                    var regExPattern_Time = @"(?<hour>[0-9]{2}):(?<minute>[0-9]{2}):(?<second>[0-9]{2})(?:.|,)(?<millseconds>[0-9]{3})";
                    var reg2 = new Regex(regExPattern_Time);
                    int modeTime = 2;
                    content = reg2.Replace(content, m => {
                        var hour = Convert.ToInt16(m.Groups["hour"].Value);
                        var minute = Convert.ToInt16(m.Groups["minute"].Value);
                        var second = Convert.ToInt16(m.Groups["second"].Value);
                        var millseconds = Convert.ToInt16(m.Groups["millseconds"].Value);
                        var wholeStr = m.Groups[0].Value;

                        return $"<a class=\"link\" onclick=\"window.external.{nameof(ScriptInterface.GoToPosition)}('{wholeStr}', {modeTime}, {hour}, {minute}, {second}, {millseconds})\">{wholeStr}</a>";
                    });
                }

                // Doubled braces are literal CSS braces in the interpolated string. The pre-wrap
                // div keeps the document's line breaks and wraps long lines, and the
                // X-UA-Compatible meta asks the hosted browser for its newest rendering mode.
                string html = $@"
<!DOCTYPE html>
<html>
    <head charset='utf-8'>
        <meta http-equiv='X-UA-Compatible' content='IE=edge'>
        <meta name='viewport' content='width = device - width,initial - scale = 1.0'>
        <style>
            html, body {{
                margin : 0;
                padding : 0;
                background : {backgroundColor};
                color : {foregroundColor};
                font-family : Arial;
                font-size : 90%;

                scrollbar-face-color: {scrollbarColor};
                scrollbar-highlight-color: {scrollbarColor};
                scrollbar-3dlight-color: {scrollbarColor};
                scrollbar-darkshadow-color: {scrollbarColor};
                scrollbar-shadow-color: {scrollbarColor};
                scrollbar-arrow-color: {foregroundColor};
                scrollbar-track-color: {backgroundColor};
            }}
            .text-document-content {{
                white-space: pre-wrap;
                word-break: break-all;
                padding: 6px;
            }}
            a.link {{
                font-family     : Consolas, Tahoma, Geneva, Verdana, sans-serif;
                color           : {highlightColor};
                text-decoration : underline;
                cursor          : pointer;
            }}
            a.link:hover {{
                color           : {highlightTextColor};
            }}
        </style>
    </head
    <body>
        <div class='text-document-content'>{content}</div>
    </body>
</html>";
                // Assigning DocumentText replaces the whole page, so each render starts from
                // scratch.
                C_WebBrowser.DocumentText = html;
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Loading is left to the manager. When it fails, nothing is shown outside GUI mode. In GUI
        /// mode, the manager's error text appears in a 400-wide custom message box owned by the
        /// hosting window, with its height sized to the content.
        /// </summary>
        private void OpenFile(string filePath)
        {
            var result = documentViewerManager.OpenFile(filePath);
            if (!result.Success)
            {
                if (!axPlayerController.isGUIMode()) return;
                
                var window = Window.GetWindow(this);
                var messageBox = new CustomMessageBox.CustomMessageBox() 
                {
                    Title = resources.Strings.DocumentViewer_FailedToOpenFile_MessageBoxTitle,
                    Content =
                        new TextBlock() 
                        {
                            Text = result.ErrMsg,
                            Margin = new Thickness(0,0,0,20),
                            TextWrapping = TextWrapping.Wrap,
                        },
                    Width = 400,
                    SizeToContent = SizeToContent.Height,
                    icon = MessageBoxImage.Error,
                    button = MessageBoxButton.OK,
                    Owner = window,

                    CanMaximize = false,
                    CanMinimize = false,
                };
                messageBox.ShowDialog();
            }
        }
        #endregion

        #region UI Commands

        private void BrowseFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            // A null or false dialog result counts as cancel.
            var result = fileDialog.ShowDialogWithoutException();
            if (result ?? false)
            {
                var filePath = fileDialog.FileName;
                OpenFile(filePath);
            }
        }
        private void BrowseFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CloseFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Clearing OpenedFile is the state that HandledOpenedFile renders as an empty page.
            documentViewerManager.OpenedFile = null;
        }
        private void CloseFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while a file is open.
            e.CanExecute = documentViewerManager.OpenedFile != null;
        }
        #endregion

        #region Events
        /// <summary>
        /// Only a file drop carrying at least one path is accepted and raises the FileIsDragOver
        /// flag. The drop and drag-leave handlers clear that flag again. Other data gets
        /// DragDropEffects.None.
        /// </summary>
        private void B_Content_PreviewDragOver(object sender, DragEventArgs e)
        {
            bool dragIsValid = false;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                dragIsValid = ((string[])e.Data.GetData(DataFormats.FileDrop)).Length > 0;
                if (dragIsValid)
                {
                    FileIsDragOver = true;
                }
                e.Handled = true;
            }

            if (dragIsValid)
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }
        /// <summary>
        /// Only the first path is used; dropping three files opens just the first. BeginInvoke
        /// defers OpenFile so the drop event finishes before any modal error box appears.
        /// </summary>
        private void B_Content_Drop(object sender, DragEventArgs e)
        {
            FileIsDragOver = false;
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            var filePath = files.First();

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                OpenFile(filePath);
            }));

            e.Handled = true;
        }
        private void B_Content_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// Clears the flag when the leave starts at the content element itself, or at an element
        /// for which FindParent finds that content element. This covers leaves reported by its
        /// children.
        /// </summary>
        private void B_Content_PreivewDragLeave(object sender, DragEventArgs e)
        {
            var originalSource = e.OriginalSource as FrameworkElement;
            if (originalSource == sender)
            {
                FileIsDragOver = false;
            }
            else
            {
                var parent = originalSource.FindParent<FrameworkElement>(c => c == sender);
                if (parent != null)
                {
                    FileIsDragOver = false;
                }
            }
        }
        /// <summary>
        /// Raised on PreviewDragOver and cleared on Drop or DragLeave.
        /// </summary>
        private bool _FileIsDragOver = false;
        public bool FileIsDragOver
        {
            get { return _FileIsDragOver; }
            set
            {
                if (_FileIsDragOver == value) return;
                _FileIsDragOver = value;
                OnPropertyChanged("FileIsDragOver");
            }
        }
        #endregion
    }

    /// <summary>
    /// Must be visible to COM so the web browser can expose its public methods to page script as
    /// window.external.
    /// </summary>
    [ComVisible(true)]
    public class ScriptInterface
    {
        #region Fields
        private DocumentViewer documentViewer;
        #endregion

        #region Constructor
        public ScriptInterface(DocumentViewer documentViewer)
        {
            this.documentViewer = documentViewer;
        }
        #endregion

        #region General Methods
        /// <summary>
        /// Called from the generated links. The numeric mode from the script arrives as
        /// SearchTC_Mode, and frame stays null because the links never pass it. An unloaded player
        /// gets a warning box owned by the viewer's window. Otherwise the time parts go to
        /// SearchWithErrorPrompt, which reports its own errors.
        /// </summary>
        public void GoToPosition(string position, AXPlayerWrapper.SearchTC_Mode mode, System.Int16 HH, System.Int16 MM, System.Int16 SS, System.Int16 FF, System.Int64? frame = null) 
        {
            var axPlayerController = documentViewer?.axPlayerController;
            if (axPlayerController == null) return;
            if(!axPlayerController.isLoaded)
            {
                System.Windows.MessageBox.Show(Window.GetWindow(documentViewer), resources.Strings.DocumentViewer_FailedGoToPosition_OpenVideoFileFirst, resources.Strings.DocumentViewer_FailedGoToPosition_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            documentViewer?.axPlayerController?.SearchWithErrorPrompt(HH, MM, SS, FF, mode, frame);
        }
        #endregion
    }
}
