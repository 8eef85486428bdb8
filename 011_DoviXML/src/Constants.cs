namespace DoviXML
{
    /// <summary>
    /// Numeric settings shared by the colour checks.
    /// </summary>
    internal class Constants
    {
        /// <summary>
        /// Chromaticities and brightness values are compared to this many decimal places.
        /// </summary>
        public const int CHROMATICITY_AFTER_DECIMAL_POINT = 5;
    }
}
