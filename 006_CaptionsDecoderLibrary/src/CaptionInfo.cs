namespace CaptionsDecoderLibrary
{
    /// <summary>
    /// Wrapper object that provides information about the filename paths of the captions and other informative metadata about the captions.
    /// </summary>
    public class CaptionInfo
    {
        /// <summary>
        /// Caption format of the captions represented by this object instance.
        /// </summary>
        public string Format { get; set; }

        // The id of the video from which the captions were originally obtained.
        /// <summary>
        /// Unique ID of the media file with which these captions are associated.
        /// </summary>
        public string ID { get; set; }

    }
}
