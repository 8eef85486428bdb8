/*
 * Builds the "file saved" prompt in code from an initialized PromptFileSavedViewModel. The title
 * and the file link's caption are read once here, while the text and the visibility of both links
 * stay bound to the view model. OK and Escape both just close the window.
 */
using Avalonia.Data;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Shared.PromptFileSaved;

public class PromptFileSavedWindow : Window
{
    public PromptFileSavedWindow(PromptFileSavedViewModel vm)
    {
        UiUtil.InitializeWindow(this, GetType().Name);
        // Read once, so the view model must be initialized before this window is built.
        Title = vm.Title;
        SizeToContent = SizeToContent.WidthAndHeight;
        CanResize = false;
        MinWidth = 400;
        vm.Window = this;
        DataContext = vm;

        // Wraps at 600 pixels, so a long path grows the window downward instead of sideways.
        var text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 600, [!TextBlock.TextProperty] = new Binding(nameof(PromptFileSavedViewModel.Text)) };
        var openFolder = UiUtil.MakeLink(Se.Language.General.OpenContainingFolder, vm.OpenContainingFolderCommand);
        openFolder.Bind(IsVisibleProperty, new Binding(nameof(PromptFileSavedViewModel.ShowOpenContainingFolder)));
        // The link shows only the file name. Clicking it runs OpenFileCommand on the full
        // FileName.
        var openFile = UiUtil.MakeLink(Path.GetFileName(vm.FileName), vm.OpenFileCommand);
        openFile.Bind(IsVisibleProperty, new Binding(nameof(PromptFileSavedViewModel.ShowOpenFile)));

        // The file link comes before the folder link; each is hidden when its Show flag is false.
        var body = new StackPanel { Spacing = 8, Margin = new Thickness(16), Children = { text, openFile, openFolder } };
        var ok = UiUtil.MakeButtonOk(vm.OkCommand);
        ok.Classes.Add("primary");
        Content = EditorChrome.MakeRoot(body, EditorChrome.MakeDockedButtonBar(null, ok), true);
        // Escape closes directly, which has the same effect as OK because OK only closes.
        KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
        };
    }
}
