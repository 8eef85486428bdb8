using CommonControls.Code.MainPlayer.ApplicationSettings;
using System.IO.Compression;


namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Result of a text language detection for a track
    /// </summary>
    public class TextLangDetectionResult
    {
        public bool success { get; set; }
        /// <summary>
        /// Identifies which track this result belongs to.
        /// </summary>
        public int trackNumber { get; set; }
        public string errorMessaqe { get; set; }
        /// <summary>
        /// Holds the raw response text unparsed, so callers can inspect the full result.
        /// </summary>
        public string rawJsonResult { get; set; }
    }
}
