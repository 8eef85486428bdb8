using System.Windows;

namespace IrisWebServerConfigManager.Themes
{
    /// <summary>
    /// Defines all the ResourceKeys used in the application. 
    /// </summary>
    public class ResourceKeys
    {
        /// <summary>
        /// Key for the page header text block style; XAML looks it up by this type and name pair.
        /// </summary>
        public static readonly ComponentResourceKey Style_TextBlock_PageHeader = new ComponentResourceKey(typeof(ResourceKeys), "Style_TextBlock_PageHeader");
    }
}
