/*
 * Pairs each TimeCodeMode with its localized name so a list control can show the name while the
 * code reads the mode.
 */
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Options.Settings;

public class TimeCodeModeDisplay
{
    public string Name { get; set; } = string.Empty;
    public TimeCodeMode Mode { get; set; }

    /// <summary>
    /// Returning Name lets controls that display items by their ToString show the localized text.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Builds a fresh three-item list on each call, reading the names from the current language at
    /// that moment.
    /// </summary>
    public static List<TimeCodeModeDisplay> List()
    {
        return
        [
            new TimeCodeModeDisplay { Name = Se.Language.Options.Settings.TimeCodeModeTime, Mode = TimeCodeMode.Time },
            new TimeCodeModeDisplay { Name = Se.Language.Options.Settings.TimeCodeModeFrames, Mode = TimeCodeMode.Frames },
            new TimeCodeModeDisplay { Name = Se.Language.Options.Settings.TimeCodeModeFrameNumbers, Mode = TimeCodeMode.FrameNumbers },
        ];
    }
}
