/*
 * Backs the "file saved" prompt. Initialize must run before the window is built, because the
 * window reads Title and FileName only once. The two link commands start the file's folder or the
 * file itself with the shell, and only when that folder or file exists; Ok just closes the window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics;

namespace Dorvorio.SubtitleEdit.Features.Shared.PromptFileSaved;

/// <summary>
/// Tells that a file was saved, offering to show it in its folder or open it.
/// </summary>
public partial class PromptFileSavedViewModel : ObservableObject
{
    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private string _text = string.Empty;
    [ObservableProperty] private bool _showOpenContainingFolder;
    [ObservableProperty] private bool _showOpenFile;

    public string FileName { get; private set; } = string.Empty;

    public Window? Window { get; set; }

    public void Initialize(string title, string text, string fileName, bool showOpenContainingFolder, bool showOpenFile)
    {
        Title = title;
        Text = text;
        FileName = fileName;
        ShowOpenContainingFolder = showOpenContainingFolder;
        ShowOpenFile = showOpenFile;
    }

    [RelayCommand]
    private void OpenContainingFolder()
    {
        // GetDirectoryName gives null or empty for a root path or a bare name, and then nothing is
        // opened.
        var folder = Path.GetDirectoryName(FileName);
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        {
            // UseShellExecute lets the operating system open the folder with its default handler
            // instead of running it as a program.
            Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
        }
    }

    [RelayCommand]
    private void OpenFile()
    {
        // A file that was moved or deleted since saving is skipped silently.
        if (File.Exists(FileName))
        {
            Process.Start(new ProcessStartInfo(FileName) { UseShellExecute = true });
        }
    }

    [RelayCommand]
    private void Ok()
    {
        Window?.Close();
    }
}
