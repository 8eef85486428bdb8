using System;

namespace IXVELIO.Attributes
{
    /// <summary>
    /// Item will not be visible in for example in the application settings.
    /// </summary>
    public class NotAsVisibleItemSourceItemAttribute : System.Attribute
    {
        /// <summary>
        /// Marker only; it has no data, and its presence on a member is the whole signal.
        /// </summary>
        public NotAsVisibleItemSourceItemAttribute() { }

    }
}
