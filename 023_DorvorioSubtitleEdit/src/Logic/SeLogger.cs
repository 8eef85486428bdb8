using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Writes to the error log in the data folder.
/// </summary>
public static class SeLogger
{
    public static void Error(string message)
    {
        try
        {
            Directory.CreateDirectory(Se.DataFolder);
            File.AppendAllText(Se.ErrorLogFileName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}{Environment.NewLine}");
        }
        catch (IOException)
        {
            // the log is best effort
        }
    }
}
