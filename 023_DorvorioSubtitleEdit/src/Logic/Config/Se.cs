using Dorvorio.SubtitleEdit.Logic.Config.Language;
using System.Text.Json;

namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// The application's settings and user interface texts, and where they are kept.
/// </summary>
public class Se
{
    public static Settings2 Settings { get; set; } = new();

    public static SeLanguage Language { get; set; } = new();

    /// <summary>Folder of the settings file and the error log.</summary>
    public static string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dorvorio SubtitleEdit");

    public static string SettingsFileName => Path.Combine(DataFolder, "Settings.json");

    public static string ErrorLogFileName => Path.Combine(DataFolder, "error_log.txt");

    /// <summary>Reads the settings file; a missing file leaves the defaults.</summary>
    public static void LoadSettings()
    {
        if (File.Exists(SettingsFileName))
        {
            Settings = JsonSerializer.Deserialize(File.ReadAllText(SettingsFileName), SeJsonContext.Default.Settings2) ?? new Settings2();
        }
    }

    public static void SaveSettings()
    {
        Directory.CreateDirectory(DataFolder);
        File.WriteAllText(SettingsFileName, JsonSerializer.Serialize(Settings, SeJsonContext.Default.Settings2));
    }

    /// <summary>Appends the error, with its time and the context it happened in, to the error log.</summary>
    public static void LogError(Exception exception, string message)
    {
        try
        {
            Directory.CreateDirectory(DataFolder);
            File.AppendAllText(ErrorLogFileName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}{exception}{Environment.NewLine}{Environment.NewLine}");
        }
        catch (IOException)
        {
            // the log is best effort; an unwritable log must not hide the original error
        }
    }
}
