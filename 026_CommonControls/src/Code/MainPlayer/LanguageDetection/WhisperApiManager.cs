using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonControls.Code.MainPlayer.Diagnostics;

namespace CommonControls.Code.MainPlayer.LanguageDetection
{
    /// <summary>
    /// The Whisper models of the audio language detection add-on (LanguageDetectionManager): the
    /// add-on keeps each downloaded model as a .pt file in its "models" folder, named after the
    /// model ("base.pt", "small.pt" ...).
    /// </summary>
    public static class WhisperApiManager
    {
        public const string ModelsFolder = "models";
        public const string PreferredDefaultModel = "base";

        public class WhisperModelList
        {
            public List<string> availableModels { get; set; }
            public string defaultModel { get; set; }
        }

        /// <summary>
        /// Lists the models installed under installPath; null when the add-on is not installed.
        /// The default is "base" when it is installed, otherwise the first model by name.
        /// </summary>
        public static WhisperModelList GetWhisperModelList(string installPath, Log log)
        {
            if (string.IsNullOrEmpty(installPath))
            {
                return null;
            }

            string modelsDir = Path.Combine(installPath, ModelsFolder);
            List<string> models = new List<string>();
            try
            {
                if (Directory.Exists(modelsDir))
                {
                    models = Directory.GetFiles(modelsDir, "*.pt")
                        .Select(f => Path.GetFileNameWithoutExtension(f))
                        .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                        .ToList();
                }
            }
            catch (Exception e)
            {
                log?.AddError($"Whisper models could not be listed from {modelsDir}: {e.Message}");
            }

            string defaultModel = models.FirstOrDefault(n => string.Equals(n, PreferredDefaultModel, StringComparison.OrdinalIgnoreCase))
                ?? models.FirstOrDefault();

            return new WhisperModelList { availableModels = models, defaultModel = defaultModel };
        }

        /// <summary>
        /// Returns the known model's own spelling of name (matched ignoring case). A name that is not
        /// known gives defaultName; with no known names and no name, defaultName as well.
        /// </summary>
        public static string NormalizeWhisperModelName(string name, IEnumerable<string> knownNames, string defaultName)
        {
            List<string> known = knownNames?.ToList() ?? new List<string>();
            if (!string.IsNullOrEmpty(name))
            {
                string match = known.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                {
                    return match;
                }
                if (known.Count == 0 && string.IsNullOrEmpty(defaultName))
                {
                    return name;
                }
            }
            return defaultName;
        }
    }
}
