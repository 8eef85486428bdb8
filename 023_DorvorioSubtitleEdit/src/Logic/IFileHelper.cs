/*
 * Opens the platform file dialogs through the window's Avalonia storage provider. Opening offers a
 * single filter built from the text subtitle patterns, plus image and video patterns on request.
 * Saving suggests a name and a folder taken from the given path. Both start in an existing folder
 * when they can, and both return a local path or null.
 */
using Avalonia.Platform.Storage;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// The file dialogs the windows open.
/// </summary>
public interface IFileHelper
{
    /// <returns>The chosen file, or null when the dialog was cancelled.</returns>
    Task<string> PickOpenSubtitleFile(Window window, string title, bool includeVideoFiles, string lastOpenedFilePath, bool includeImageBasedFormats);

    /// <returns>The file to write, or null when the dialog was cancelled.</returns>
    Task<string> PickSaveFile(Window window, string extension, string suggestedFileName, string title);
}

public class FileHelper : IFileHelper
{
    /// <summary>
    /// The text formats are always offered; the image and video lists are added only on request.
    /// </summary>
    private static readonly string[] TextSubtitlePatterns = { "*.srt", "*.ass", "*.ssa", "*.vtt", "*.txt" };
    private static readonly string[] ImageSubtitlePatterns = { "*.sup", "*.sub", "*.idx" };
    private static readonly string[] VideoPatterns = { "*.mkv", "*.mp4", "*.ts", "*.mov", "*.avi" };

    public async Task<string> PickOpenSubtitleFile(Window window, string title, bool includeVideoFiles, string lastOpenedFilePath, bool includeImageBasedFormats)
    {
        // A new list, so adding patterns never changes the shared static arrays.
        var patterns = new List<string>(TextSubtitlePatterns);
        if (includeImageBasedFormats)
        {
            patterns.AddRange(ImageSubtitlePatterns);
        }

        if (includeVideoFiles)
        {
            patterns.AddRange(VideoPatterns);
        }

        var storage = window.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            FileTypeFilter = new[] { new FilePickerFileType("Subtitle files") { Patterns = patterns } },
        };
        // Only the folder of the last file is used, and only when that folder still exists;
        // otherwise the platform chooses the start location.
        var folder = string.IsNullOrEmpty(lastOpenedFilePath) ? null : Path.GetDirectoryName(lastOpenedFilePath);
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        {
            options.SuggestedStartLocation = await storage.TryGetFolderFromPathAsync(folder);
        }

        var files = await storage.OpenFilePickerAsync(options);
        // A cancelled dialog returns an empty list, which gives null. Only the first file counts
        // because AllowMultiple is false.
        return files.Count == 0 ? null : files[0].TryGetLocalPath();
    }

    public async Task<string> PickSaveFile(Window window, string extension, string suggestedFileName, string title)
    {
        var storage = window.StorageProvider;
        var options = new FilePickerSaveOptions
        {
            Title = title,
            DefaultExtension = extension,
            SuggestedFileName = Path.GetFileName(suggestedFileName),
            ShowOverwritePrompt = true,
        };
        // A bare file name has no folder, so the platform chooses where the dialog starts.
        var folder = Path.GetDirectoryName(suggestedFileName);
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        {
            options.SuggestedStartLocation = await storage.TryGetFolderFromPathAsync(folder);
        }

        var file = await storage.SaveFilePickerAsync(options);
        // Null when the dialog was cancelled; TryGetLocalPath can also give null for a file
        // without a local path.
        return file?.TryGetLocalPath();
    }
}
