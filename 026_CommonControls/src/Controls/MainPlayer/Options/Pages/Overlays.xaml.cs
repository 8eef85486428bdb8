/*
 * Options page for custom image overlays whose command handlers edit the CustomImageOverlay passed
 * as the command parameter. Each handler casts that parameter and does nothing when it is not a
 * CustomImageOverlay. The CanExecute handlers gate commands by source type: Browse is enabled only
 * for FilePath sources, the two file-content commands only for FileContent sources, and Reset
 * whenever a file path is set. Path mode stores only the chosen path, while content mode checks
 * the extension and a 2 MB limit before reading the whole file into the overlay. Error message
 * boxes appear only when the controller reports GUI mode, and failures are silent otherwise.
 */
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Options.Pages;

/// <summary>
/// Interaction logic for Overlays.xaml
/// </summary>
public partial class Overlays:
    System.Windows.Controls.UserControl,
    System.Windows.Markup.IComponentConnector,
    System.ComponentModel.INotifyPropertyChanged
{
    // 2MB
    const int MAX_IMAGE_FILE_SIZE = 2 * 1024 * 1024;

    /// <summary>
    /// Two general commands and the two page-specific commands declared in Commands are bound here,
    /// each with its own CanExecute handler.
    /// </summary>
    public Overlays()
    {
        // Commands
        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                IXVELIO.WPF.Commands.GeneralRoutedUICommands.Browse, Browse_Executed, Browse_CanExecute)
        );
        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                IXVELIO.WPF.Commands.GeneralRoutedUICommands.Reset, Reset_Executed, Reset_CanExecute)
        );
        // For ImageContent
        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                Commands.BrowseImageFileForFileContent, BrowseImageFileForFileContent_Executed, BrowseImageFileForFileContent_CanExecute)
        );
        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                Commands.RemoveImageFileForFileContent, RemoveImageFileForFileContent_Executed, RemoveImageFileForFileContent_CanExecute)
        );

        this.InitializeComponent();
    }

    /// <summary>
    /// Static readonly fields give every instance of this page the same command objects, which XAML
    /// can reference by these field names.
    /// </summary>
    public class Commands
    {
        public static readonly System.Windows.Input.RoutedUICommand BrowseImageFileForFileContent
            = new System.Windows.Input.RoutedUICommand("Browse Image File For File Content", "BrowseImageFileForFileContent", typeof(Commands));

        public static readonly System.Windows.Input.RoutedUICommand RemoveImageFileForFileContent
            = new System.Windows.Input.RoutedUICommand("Remove Image File For File Content", "RemoveImageFileForFileContent", typeof(Commands));
    }
        
#region Commands - Browse
    private void Browse_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;

        e.CanExecute = 
            source != null
            && source.FileSourceType == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay.ImageFileSourceType.FilePath;
    }

    private void Browse_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;
        if (source == null)
            return;

        // Only one file may be picked, so FileName holds exactly one path.
        Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = false
        };

        openFile.SetFilters(CommonControls.Code.MainPlayer.ApplicationSettings.Config.FileDialogFilters.CUSTOM_IMAGE_OVERLAY_FORMATS_FOR_DIALOG);

        // A null or false result counts as cancel and leaves the overlay untouched.
        if (openFile.ShowDialogWithoutException().GetValueOrDefault())
        {
            string filePath = openFile.FileName;
            // Only the path is stored; the file is not opened or size-checked in this mode.
            source.FilePath = filePath;
        }
    }
#endregion


#region Commands - For ImageContent
    private void BrowseImageFileForFileContent_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;
        
        e.CanExecute =
            source != null
            && source.FileSourceType == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay.ImageFileSourceType.FileContent;
    }

    private void BrowseImageFileForFileContent_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;
        if (source == null)
            return;

        // The controller supplies the owner window and the GUI-mode flag used by the error boxes
        // below.
        CommonControls.Code.MainPlayer.Data.AXPlayerController controller = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance();

        Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = false
        };

        openFile.SetFilters(CommonControls.Code.MainPlayer.ApplicationSettings.Config.FileDialogFilters.CUSTOM_IMAGE_OVERLAY_FORMATS_FOR_DIALOG);

        if (openFile.ShowDialogWithoutException().GetValueOrDefault())
        {
            string filePath = openFile.FileName;

            System.Windows.Window owner = controller.mainWindowAsOwner;
            // The same caption is used by all three error boxes.
            string messageCaption = "Select Custom Image Overlay File Error";

            try
            {
                // GetExtension keeps the leading dot, so a file named logo.png gives ".png", and a
                // name with no extension gives an empty string that fails the check unless the
                // list contains it.
                string extension = System.IO.Path.GetExtension(filePath);
                if (!CommonControls.Code.MainPlayer.ApplicationSettings.Config.FileDialogFilters.CUSTOM_IMAGE_OVERLAY_FORMATS.Contains(extension))
                {
                    if (controller.isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            owner,
                            "The selected file has an unsupported file extension: " + extension + System.Environment.NewLine + "Please select another file.",
                            messageCaption,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Error
                        );
                    }
                    // Returning here keeps whatever content the overlay already had.
                    return;
                }

                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                // The limit is 2 × 1024 × 1024 = 2,097,152 bytes, and because the comparison is
                // strict, a file of exactly that size is accepted.
                if (fileInfo.Length > MAX_IMAGE_FILE_SIZE)
                {
                    if (controller.isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            owner,
                            string.Format("The selected file exceeds the maximum allowed size of {0} MB.", MAX_IMAGE_FILE_SIZE / 1024 / 1024) + System.Environment.NewLine + "Please select another file.",
                            messageCaption,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Error
                        );
                    }
                    return;
                }

                // Content is assigned only after both checks pass, and the whole file is read into
                // memory at once.
                source.FileContent = System.IO.File.ReadAllBytes(filePath);
            }
            catch (System.Exception ex)
            {
                // This catches failures from FileInfo, Length and ReadAllBytes, for example a file
                // removed after it was picked, and leaves the existing content unchanged.
                if (controller.isGUIMode())
                {
                    System.Windows.MessageBox.Show(
                        owner,
                        "Failed to read file content: " + ex.Message + System.Environment.NewLine + "Please select another file.",
                        messageCaption,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error
                    );
                }
            }
        }
    }
    /// <summary>
    /// Enabled for any FileContent source, whether or not content is currently loaded.
    /// </summary>
    private void RemoveImageFileForFileContent_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;

        e.CanExecute =
            source != null
            && source.FileSourceType == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay.ImageFileSourceType.FileContent;
    }

    private void RemoveImageFileForFileContent_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;
        if (source == null)
            return;

        // Clearing the content does not change the source type, so the overlay stays in content
        // mode with no image.
        source.FileContent = null;
    }
#endregion


#region Commands - Reset
    private void Reset_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;
        
        e.CanExecute =
            source != null
            && !source.FilePath.IsNullOrEmpty(true);
    }

    private void Reset_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay source
            = e.Parameter as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.CustomImageOverlay;
        if (source == null)
            return;

        // Only the path is cleared, and the source type stays as it was.
        source.FilePath = null;
    }
#endregion

    [field: System.NonSerialized]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised by callers with the property name; the local copy guards against an unsubscribe
    /// between the null check and the call.
    /// </summary>
    public virtual void OnPropertyChanged(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    
}
