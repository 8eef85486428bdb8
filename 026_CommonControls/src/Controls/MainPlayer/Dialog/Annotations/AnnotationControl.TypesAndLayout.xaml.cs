/*
 * Declares the annotation control's nested helper types and builds its visual tree and context
 * menu in code. ThumbnailProcess runs an external helper executable. It writes a serialized asset
 * package to a temp file, passes that file's path as /outputfilename, and ReadDataFromTempFile
 * later parses JSON from the same path and deletes it, so it belongs after HasExited reports true.
 * SaveImage takes a file name and format from a save dialog or from the last successful save, and
 * remembers each successful target for later saves. SetCaptureMode finds the context menu that
 * InitializeComponent registers, by resource key and item names, and keeps its check marks in line
 * with captureMode.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using static CommonControls.Code.MainPlayer.Data.WorkspaceTree;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.resources;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class AnnotationControl : UserControl
    {
        /// <summary>
        /// DISPLAY_SIZE and ACTUAL_SIZE are chosen through the two context menu items, and
        /// SetCaptureMode mirrors the current value into their check marks.
        /// </summary>
        public enum CaptureMode
        {
            DISPLAY_SIZE = 0,
            ACTUAL_SIZE = 1
        }

        /// <summary>
        /// Routed commands that InitializeComponent binds to Cut_Click, Copy_Click and
        /// PasteShortCut_Click, so the shortcuts and the context menu items reach the same
        /// handlers.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand CutShape = new RoutedUICommand("Cut", "CutShape", typeof(AnnotationControl));
            public static readonly RoutedUICommand CopyShape = new RoutedUICommand("Copy", "CopyShape", typeof(AnnotationControl));
            public static readonly RoutedUICommand PasteShape = new RoutedUICommand("Paste", "PasteShape", typeof(AnnotationControl));
        }

        public class ProjectThumbnails
        {
            public int projectID { get; set; }
            public String projectName { get; set; }
            public byte[] Thumbnail { get; set; }
            public bool ProcessThumbnails { get; set; }
            public AssetPackage assets { get; set; }
            public bool FileNotExists { get; set; }
        }

        /// <summary>
        /// Holds one run of the thumbnail helper: its process, the temp file used both to send
        /// input and to read back output, and the parsed result fields.
        /// </summary>
        public class ThumbnailProcess
        {
            public string ThumbnailFileName { get; set; }
            public string FileProperties { get; set; }
            public CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments Attachment { get; set; }
            public System.Diagnostics.Process process { get; set; }
            public DateTime creationTime { get; set; }
            public string DataExchangeFilename { get; set; }
            public int projectID { get; set; }
            public string projectName { get; set; }
            public string tempDirectory { get; set; }
            public object thumbnailHolder { get; set; }

            /// <summary>
            /// Can be called before any process was created or after it ended, because null and an
            /// exited process are both skipped.
            /// </summary>
            public void KillProcess()
            {
                if (process != null && process.HasExited == false)
                    process.Kill();
            }

            /// <summary>
            /// Measured with DateTime.Now from creationTime, which each Create call resets; a run
            /// started 12.5 seconds ago returns 12.5.
            /// </summary>
            public double RunningTime()
            {
                TimeSpan elapsed = DateTime.Now - creationTime;
                return elapsed.TotalSeconds;
            }
            public AssetPackage assetPackage { get; set; }

            /// <summary>
            /// Wraps the attachment's DownloadedPath in a one-video asset package, writes it to a
            /// new temp file and launches the helper on that file.
            /// </summary>
            public void CreateThumbnailprocess(int iResolution, CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments attachment, int iPercentOffset)
            {
                creationTime = DateTime.Now;
                // Clears the previous result so a file name from an earlier run is not read as
                // this run's output.
                this.ThumbnailFileName = null;

                Attachment = attachment;
                // GetTempFileName creates an empty file and returns its path; that single path is
                // both the helper's input and its /outputfilename.
                DataExchangeFilename = System.IO.Path.GetTempFileName();

                var playerController = AXPlayerController.Instance();

                assetPackage = new AssetPackage()
                {
                    openFilePath = attachment.DownloadedPath,
                    videos = new ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset>()
                    {
                        new CommonClass.Data.AssetPackage.VideoAsset()
                        { path = attachment.DownloadedPath }
                    }
                };

                string sWorkspace = assetPackage?.Serialize();

                using (System.IO.StreamWriter file = new System.IO.StreamWriter(DataExchangeFilename))
                {
                    file.WriteLine(sWorkspace);
                }

                process = new System.Diagnostics.Process();
                StringBuilder sb = new StringBuilder();
                // Doubling each quote keeps the product string inside the quoted /ProductInfo
                // argument, for example A "B" becomes /ProductInfo="A ""B""".
                sb.Append(AXPlayerController.Instance().GenerateProductString().Replace("\"", "\"\""));

                // The output path is quoted so a path with spaces stays one argument; resolution
                // and offset are plain integers and go unquoted.
                process.StartInfo.Arguments = "/outputfilename=\"" + DataExchangeFilename
                        + "\" /resolution=" + iResolution.ToString()
                        + " /offset=" + iPercentOffset.ToString()
                        + " /ParentProcessID=" + Process.GetCurrentProcess().Id.ToString()
                        + " /ProductInfo=\"" + sb.ToString() + "\"";

                process.StartInfo.FileName = Config.Paths.ApplicationDirectory + "\\AXUtilities.exe";
                process.StartInfo.CreateNoWindow = true;
                // Output redirection with the Process class requires UseShellExecute to be false.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                process.Start();
                // PriorityClass can only be set once the process has started; BelowNormal lets the
                // helper yield CPU to normal-priority work.
                process.PriorityClass = System.Diagnostics.ProcessPriorityClass.BelowNormal;

                // Starts asynchronous reading of the redirected output so the helper does not
                // stall on a full output pipe.
                process.BeginOutputReadLine();
            }

            /// <summary>
            /// Starts the helper for a project's thumbnail: the project's asset package goes out
            /// through the temp file, as in CreateThumbnailprocess.
            /// </summary>
            public void IACreateThumbnailprocess(int iProjectID, string sProjectName, AssetPackage assets, int iResolution, int iPercentOffset)
            {
                projectID = iProjectID;
                projectName = sProjectName;
                creationTime = DateTime.Now;
                this.ThumbnailFileName = null;
                assetPackage = assets;
                DataExchangeFilename = System.IO.Path.GetTempFileName();

                using (System.IO.StreamWriter file = new System.IO.StreamWriter(DataExchangeFilename))
                {
                    // When assets is null, the null-conditional call hands WriteLine a null
                    // string, which writes just a line break, and the helper still starts.
                    file.WriteLine(assetPackage?.Serialize());
                }

                process = new System.Diagnostics.Process();
                // Same argument layout as CreateThumbnailprocess, with the quote doubling of the
                // product string done inline.
                process.StartInfo.Arguments = "/outputfilename=\"" + DataExchangeFilename
                        + "\" /resolution=" + iResolution.ToString()
                        + " /offset=" + iPercentOffset.ToString()
                        + " /ParentProcessID=" + Process.GetCurrentProcess().Id.ToString()
                        + " /ProductInfo=\"" + AXPlayerController.Instance().GenerateProductString().Replace("\"", "\"\"") + "\"";
                process.StartInfo.FileName = Config.Paths.ApplicationDirectory + "\\AXUtilities.exe";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.PriorityClass = System.Diagnostics.ProcessPriorityClass.BelowNormal;
                process.BeginOutputReadLine();
            }

            /// <summary>
            /// Returns true when no process was ever created, so "never started" and "finished"
            /// look the same to callers.
            /// </summary>
            public bool HasExited()
            {
                return (process == null || process.HasExited) ? true : false;
            }

            /// <summary>
            /// Expects a JSON object with "Filename" and "FileProperties"; if either key is
            /// missing, GetValue yields null and ToString throws, while a missing
            /// "thumbnailLocation" only leaves tempDirectory null.
            /// </summary>
            public void ReadDataFromTempFile()
            {
                using (var file = new StreamReader(DataExchangeFilename))
                {
                    string sJsonText = file.ReadToEnd();
                    JObject jsonObj = JObject.Parse(sJsonText);

                    this.ThumbnailFileName = jsonObj.GetValue("Filename").ToString();
                    this.FileProperties = jsonObj.GetValue("FileProperties").ToString();
                    this.tempDirectory = jsonObj["thumbnailLocation"]?.ToString();
                }

                // Runs after the using block has closed the reader, since the file cannot be
                // deleted while it is still open; if parsing threw, the temp file stays on disk.
                System.IO.File.Delete(DataExchangeFilename);
            }

            /// <summary>
            /// Treats each non-empty output line as a JSON object holding Filename and
            /// FileProperties; a line that fails to parse is swallowed and leaves ThumbnailFileName
            /// null.
            /// </summary>
            private void Process_OutputDataReceived1(object sender, DataReceivedEventArgs e)
            {
                if (e.Data != null)
                {
                    string sError = e.Data.Trim();
                    this.ThumbnailFileName = null;
                    try
                    {
                        if (sError != "")
                        {
                            JObject jsonObj = JObject.Parse(sError);

                            this.ThumbnailFileName = jsonObj.GetValue("Filename").ToString();
                            this.FileProperties = jsonObj.GetValue("FileProperties").ToString();
                        }
                    }
                    catch (Exception)
                    {
                        ;
                    }
                }
            }
        }

        private enum ThumbnailGenerationStatus { NOT_STARTED, MISSING, IN_PROGRESS, COMPLETED };

        // m_iSleepCountRepetition (50 steps of 100 ms) is declared in AnnotationControl.ThumbnailAndProjectWorkers.xaml.cs.
        private static int m_iMaxShapeID = 0;

        // Using a DependencyProperty as the backing store for PlayerState.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PlayerStateProperty =
            DependencyProperty.Register("PlayerState", typeof(AXPlayerWrapper.PlayState), typeof(AnnotationControl), new FrameworkPropertyMetadata(AXPlayerWrapper.PlayState.Stop, new PropertyChangedCallback(OnPlayerStatePropertyChanged)));

        // Using a DependencyProperty as the backing store for Position.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(int), typeof(AnnotationControl), new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnPositionPropertyChanged)));

        /// <summary>
        /// Static, so this one GeometryGroup is shared by every AnnotationControl instance.
        /// </summary>
        private static GeometryGroup m_lineGroup = new GeometryGroup();

        #region Public Properties
        // Save the image to the disk
        public void SaveImage(bool bSaveAs = false)
        {
            // The dialog appears when nothing was saved yet or bSaveAs is set; cancelling it
            // leaves sFilename null, and nothing is saved or shown.
            string sFilename = null;
            SaveScreenGrabFormat format = SaveScreenGrabFormat.PNG;
            if (axPlayerController.annotations.SavedBitmapFile == null || bSaveAs)
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "jpg files|*.jpg|png files|*.png|bmp files|*.bmp";
                sfd.FilterIndex = 0;
                sfd.RestoreDirectory = true;

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // FilterIndex is 1-based and follows the filter string's order (1 jpg, 2 png,
                    // 3 bmp); any other value keeps the PNG default.
                    switch (sfd.FilterIndex)
                    {
                        case 1:
                            format = SaveScreenGrabFormat.JPG;
                            break;

                        case 2:
                            format = SaveScreenGrabFormat.PNG;
                            break;

                        case 3:
                            format = SaveScreenGrabFormat.BMP;
                            break;
                    }
                    sFilename = sfd.FileName;
                }
            }
            else
            {
                // Reuses the last successful target with no dialog, so a plain save overwrites
                // that file in its earlier format.
                sFilename = axPlayerController.annotations.SavedBitmapFile.FileName;
                format = axPlayerController.annotations.SavedBitmapFile.Format;
            }

            if (sFilename != null)
            {
                if (SaveScreenGrab(sFilename, format))
                {
                    // The target is remembered only after a successful save, so a failed Save As
                    // keeps the previous file for later plain saves.
                    axPlayerController.annotations.SavedBitmapFile = new SavedBitmapFileDetails { FileName = sFilename, Format = format };

                    // Both result messages are shown only in GUI mode, so a non-GUI save reports
                    // success or failure to no one.
                    if( AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(axPlayerController.mainWindowAsOwner, "" + Strings.ImgSavedSuccess + " "
                        + sFilename, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(axPlayerController.mainWindowAsOwner, "" + Strings.ImgSavedFail + " "
                        + sFilename, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion

        #region Common annotation functions

        /// <summary>
        /// Appends the 1-based frame number: with annotationFrame 0 and message "Saved", LogMessage
        /// becomes "Saved 1". Without a current project nothing is logged.
        /// </summary>
        private void SetLogMessage(string sMessage)
        {
            if (axPlayerController.annotations.currentProject != null)
            {
                axPlayerController.annotations.LogMessage = sMessage + " " + (axPlayerController.annotations.annotationFrame + 1).ToString();
            }
        }

        private void DisplaySize_Click(object sender, RoutedEventArgs e)
        {
            captureMode = CaptureMode.DISPLAY_SIZE;
            SetCaptureMode();
        }

        private void ActualSize_Click(object sender, RoutedEventArgs e)
        {
            captureMode = CaptureMode.ACTUAL_SIZE;
            SetCaptureMode();
        }

        /// <summary>
        /// Requires the "ImageCaptureMode" item to be present; when the menu or that item is not
        /// found, even m_annotationTool is left without the update.
        /// </summary>
        public void SetCaptureMode()
        {
            ContextMenu cm = FindResource("anContextMenu") as ContextMenu;
            if (cm != null && LogicalTreeHelper.FindLogicalNode(cm, "ImageCaptureMode") is MenuItem)
            {
                MenuItem itemDisplaySize = LogicalTreeHelper.FindLogicalNode(cm, "DisplaySize") as MenuItem;
                MenuItem itemActualSize = LogicalTreeHelper.FindLogicalNode(cm, "ActualSize") as MenuItem;
                if (itemDisplaySize != null && itemActualSize != null)
                {
                    if (captureMode == CaptureMode.DISPLAY_SIZE)
                    {
                        itemDisplaySize.IsChecked = true;
                        itemActualSize.IsChecked = false;
                    }
                    else
                    {
                        itemDisplaySize.IsChecked = false;
                        itemActualSize.IsChecked = true;
                    }
                }
                if( m_annotationTool != null)
                {
                    m_annotationTool.SetCaptureMode();
                }
            }
        }
        #endregion

        #region Layout

        /// <summary>
        /// Builds the UI in code, and the _contentLoaded flag makes repeat calls do nothing. The
        /// menu item names and the "anContextMenu" key are what SetCaptureMode searches for, so
        /// renaming them breaks that lookup. The canvas is added after the image so it draws on
        /// top, and its Transparent background, unlike a null one, makes the whole area
        /// hit-testable for mouse events.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            MouseEnter += UserControl_MouseEnter;
            MouseLeave += UserControl_MouseLeave;
            KeyDown += UserControl_KeyDown;
            Loaded += UserControl_Loaded;
            MouseMove += UserControl_MouseMove;
            MouseUp += UserControl_MouseUp;

            CommandBindings.Add(new CommandBinding(Commands.CutShape, Cut_Click));
            CommandBindings.Add(new CommandBinding(Commands.CopyShape, Copy_Click));
            CommandBindings.Add(new CommandBinding(Commands.PasteShape, PasteShortCut_Click));

            ContextMenu anContextMenu = new ContextMenu();

            MenuItem itemImageCaptureMode = new MenuItem { Name = "ImageCaptureMode", Header = "Image Capture Mode" };
            MenuItem itemDisplaySize = new MenuItem { Name = "DisplaySize", Header = "Display Size" };
            itemDisplaySize.Click += DisplaySize_Click;
            MenuItem itemActualSize = new MenuItem { Name = "ActualSize", Header = "Actual Size" };
            itemActualSize.Click += ActualSize_Click;
            itemImageCaptureMode.Items.Add(itemDisplaySize);
            itemImageCaptureMode.Items.Add(itemActualSize);
            anContextMenu.Items.Add(itemImageCaptureMode);

            MenuItem itemSaveAsImage = new MenuItem { Header = "Save As Image" };
            itemSaveAsImage.Click += SaveAsImage_Click;
            anContextMenu.Items.Add(itemSaveAsImage);

            MenuItem itemCopyImage = new MenuItem { Header = "Copy Image" };
            itemCopyImage.Click += CopyImage_Click;
            anContextMenu.Items.Add(itemCopyImage);

            MenuItem itemDelete = new MenuItem { Name = "Delete", Header = "Delete" };
            itemDelete.Click += Delete_Click;
            anContextMenu.Items.Add(itemDelete);

            MenuItem itemCut = new MenuItem { Name = "Cut", Header = "Cut" };
            itemCut.Click += Cut_Click;
            anContextMenu.Items.Add(itemCut);

            MenuItem itemCopy = new MenuItem { Name = "Copy", Header = "Copy" };
            itemCopy.Click += Copy_Click;
            anContextMenu.Items.Add(itemCopy);

            MenuItem itemPaste = new MenuItem { Name = "Paste", Header = "Paste" };
            itemPaste.Click += Paste_Click;
            anContextMenu.Items.Add(itemPaste);

            Resources.Add("anContextMenu", anContextMenu);

            GridAnnotationControl = new Grid();
            imgBackground = new Image();
            canvasAnnotation = new Canvas { Background = Brushes.Transparent };
            canvasAnnotation.MouseDown += canvasAnnotation_MouseDown;
            canvasAnnotation.MouseUp += canvasAnnotation_MouseUp;

            GridAnnotationControl.Children.Add(imgBackground);
            GridAnnotationControl.Children.Add(canvasAnnotation);

            Content = GridAnnotationControl;
        }
        #endregion
    }
}
