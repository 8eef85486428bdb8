using System;
using Newtonsoft.Json;

namespace IXVELIO.Serialization.JsonNet
{
    public static class JsonSerializerHelper
    {
        /// <summary>
        /// Settings whose errors are marked handled, so a member that cannot be read or written
        /// is skipped (left at its default) instead of failing the whole document. The callback,
        /// when given, adjusts the settings further.
        /// </summary>
        public static JsonSerializerSettings GetJsonSerializerSettingsWithErrorIgnored(Action<JsonSerializerSettings> settingsCallback = null)
        {
            var settings = new JsonSerializerSettings();
            settings.Error = (sender, errorArgs) =>
            {
                errorArgs.ErrorContext.Handled = true;
            };
            settingsCallback?.Invoke(settings);
            return settings;
        }
    }
}
