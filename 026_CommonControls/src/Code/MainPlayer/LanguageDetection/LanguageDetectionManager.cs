using System.IO;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Diagnostics;

namespace CommonControls.Code.MainPlayer.LanguageDetection
{
    /// <summary>
    /// Tells whether the optional language detection add-ons are installed beside the program:
    /// the audio one (Whisper) and the text one (Lingua). Each is a folder holding its own
    /// Python (Python\python.exe) and the script it runs (main.py), as Data/Lingua.cs starts it.
    /// </summary>
    public class LanguageDetectionManager
    {
        public const string AudioLanguageDetectionFolder = "LanguageDetection";
        public const string TextLanguageDetectionFolder = "TextLanguageDetection";

        public class LanguageDetectionAPIInstalledState
        {
            public enum StateCode
            {
                NotInstalled,
                Installed
            }

            public StateCode State { get; set; }

            /// <summary>
            /// The add-on's root folder; set only when it is installed.
            /// </summary>
            public string InstallPath { get; set; }
        }

        public static LanguageDetectionAPIInstalledState GetLanguageDetectionAPIInstalledState(Log log)
        {
            return GetInstalledState(Path.Combine(Config.Paths.ApplicationDirectory, AudioLanguageDetectionFolder), log);
        }

        public static LanguageDetectionAPIInstalledState GetTextLanguageDetectionAPIInstalledState(Log log)
        {
            return GetInstalledState(Path.Combine(Config.Paths.ApplicationDirectory, TextLanguageDetectionFolder), log);
        }

        private static LanguageDetectionAPIInstalledState GetInstalledState(string rootDir, Log log)
        {
            if (File.Exists(Path.Combine(rootDir, "Python", "python.exe")) && File.Exists(Path.Combine(rootDir, "main.py")))
                return new LanguageDetectionAPIInstalledState { State = LanguageDetectionAPIInstalledState.StateCode.Installed, InstallPath = rootDir };

            return new LanguageDetectionAPIInstalledState { State = LanguageDetectionAPIInstalledState.StateCode.NotInstalled };
        }
    }
}
