/*
 * Description data with three shapes under one ContentType: a single image description, a list of
 * video frames each with a time and thumbnail, or pages each holding indexed images.
 * DescriptionContent adds a next_page string beside those contents.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.TagnDescription
{
    public class Images
    {
        public Description description { get; set; }
        public string image_id { get; set; }
        /// <summary>
        /// A float, while DescriptionForAdd.image_index is an int, so values move between the two
        /// only through a cast.
        /// </summary>
        public float image_index { get; set; }
        public string thumbnail_path { get; set; }
    }

    /// <summary>
    /// Distinct from CurioAPI.Data.SpeechToText.Language: this one spells Code with a capital C and
    /// has no source.
    /// </summary>
    public class Language
    {
        public string Code { get; set; }
        public float confidence { get; set; }
    }

    public class Description
    {
        public string id { get; set; }
        public string item_id { get; set; }
        public float confidence { get; set; }
        public Language language { get; set; }
        public string text { get; set; }
    }

    public class Image
    {
        public Description description { get; set; }
    }

    public class VideoFrame
    {
        public Description description { get; set; }
        public string frame_id { get; set; }
        public string thumbnail_path { get; set; }
        public double time { get; set; }
    }

    public class Page
    {
        public List<Images> images { get; set; }
        public string page { get; set; }
    }

    public class ContentType
    {
        public Image img { get; set; }
        public List<VideoFrame> video_frames { get; set; }
        public List<Page> pages { get; set; }
    }

    public class DescriptionContent
    {
        public ContentType contents { get; set; }
        public string next_page { get; set; }
    }

}
