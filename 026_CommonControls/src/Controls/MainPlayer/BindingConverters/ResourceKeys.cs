/*
 * Declares five ComponentResourceKey values, each pairing this type with a string id equal to the
 * field name. XAML and code can then look up shared resources through these static fields instead
 * of repeating the strings.
 */
using CommonClass.Applications;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    public static class ResourceKeys
    {
        /// <summary>
        /// The id string must stay identical to the one used where the resource is declared, or
        /// lookups by this key find nothing.
        /// </summary>
        public static readonly ComponentResourceKey VisibleIfHasFeatureConverter = new ComponentResourceKey(typeof(ResourceKeys), "VisibleIfHasFeatureConverter");
        public static readonly ComponentResourceKey VisibleIfHasNotFeatureConverter = new ComponentResourceKey(typeof(ResourceKeys), "VisibleIfHasNotFeatureConverter");
        public static readonly ComponentResourceKey VisibleIfHasANDFeaturesConverter = new ComponentResourceKey(typeof(ResourceKeys), "VisibleIfHasANDFeaturesConverter");
        public static readonly ComponentResourceKey VisibleIfHasORFeaturesConverter = new ComponentResourceKey(typeof(ResourceKeys), "VisibleIfHasORFeaturesConverter");

        public static readonly ComponentResourceKey DisplayFrameNoConverter = new ComponentResourceKey(typeof(ResourceKeys), "DisplayFrameNoConverter");
    }
}
