using System.ComponentModel;
using System.Resources;

namespace IXVELIO.Attributes
{
    /// <summary>
    ///     Attribute Class to use a value of a localized StringTable as Description attribute.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;

        /// <summary>
        ///     Get the desription of the attribute from resource.
        /// </summary>
        /// <param name="resourceKey">Name of the key field for the string resource.</param>
        /// <param name="resourceType">Resource type from which the string will be retrieved.</param>
        public LocalizedDescriptionAttribute(string resourceKey, System.Type resourceType)
        {
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                var displayName = _resource.GetString(_resourceKey);

                // A missing or empty resource shows the key as "[[key]]" so untranslated entries
                // are visible instead of blank.
                return string.IsNullOrEmpty(displayName)
                    ? $"[[{_resourceKey}]]"
                    : displayName;
            }
        }
    }
}
