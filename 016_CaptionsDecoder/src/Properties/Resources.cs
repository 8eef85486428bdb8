namespace Captions_Decoder.Properties
{
    /// <summary>
    /// Texts of the SCC reader's warnings.
    /// </summary>
    internal static class Resources
    {
        /// <summary>{0} file, {1} line number, {2} line text.</summary>
        internal static string DisplayTimeTooShort => "{0}: the caption of line {1} ({2}) is displayed too briefly.";

        /// <summary>{0} frames shown, {1} minimum frames.</summary>
        internal static string ExplainTooShort => " It is shown for {0} frames; at least {1} frames are needed.";
    }
}
