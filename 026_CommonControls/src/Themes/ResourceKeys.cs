/*
 * Shared ComponentResourceKeys for validation brushes and a default progress bar style. Each key
 * pairs the ResourceKeys type with a string id, so resource dictionaries and code that build the
 * same pair refer to the same resource.
 */
using System.Windows;

namespace CommonControls.Themes
{
    public static class ResourceKeys
    {
        public static readonly ComponentResourceKey ValidationErrorBackgroundBrushKey = new ComponentResourceKey(typeof(ResourceKeys), "ValidationErrorBackgroundBrush");
        public static readonly ComponentResourceKey ValidationErrorForegroundBrushKey = new ComponentResourceKey(typeof(ResourceKeys), "ValidationErrorForegroundBrush");

        public static readonly ComponentResourceKey ValidationIsValidBackgroundBrushKey = new ComponentResourceKey(typeof(ResourceKeys), "ValidationIsValidBackgroundBrush");
        public static readonly ComponentResourceKey ValidationIsValidForegroundBrushKey = new ComponentResourceKey(typeof(ResourceKeys), "ValidationIsValidForegroundBrush");
        
        /// <summary>
        /// Unlike the brush ids above, this id keeps the Key suffix, so any dictionary entry for it
        /// must use that exact string.
        /// </summary>
        public static readonly ComponentResourceKey DefaultProgressBarStyleKey = new ComponentResourceKey(typeof(ResourceKeys), "DefaultProgressBarStyleKey");
    }
}
