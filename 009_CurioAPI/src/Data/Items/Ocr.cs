/*
 * Describes paged OCR results for an item: OcrsContent holds the contents plus a next_page value,
 * and OcrContents groups recognized text by source, from standalone images, video frames and
 * document pages, each ending in lists of Ocrs entries with text, language, confidence and a float
 * bounding box. AddOcrs and OCRForUpdate are smaller shapes carrying new or changed text keyed by
 * indices or ids.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
   
    public class OcrsContent
    {
        public OcrContents contents { get; set; }

        public string next_page { get; set; }
    }

    public class OcrContents
    {
        public List<Images> img { get; set; }

        public List<VideoFrame> video_frames { get; set; }

        public List<Pages> pages { get; set; }
    }

    public class Images
    {
        public List<Ocrs> ocrs { get; set; }
    }

    public class Ocrs
    {
        public string id { get; set; }

        public string item_id { get; set; }

        public BoundingBox bounding_box { get; set; }

        public float confidence { get; set; }

        public string language { get; set; }

        public string text { get; set; }

        public string text_type { get; set; }
    }

    /// <summary>
    /// Float edges, so coordinates may be fractional; Data.Logo.BoundingBox is a separate int-based
    /// type with the same member names.
    /// </summary>
    public class BoundingBox
    {
        public float top { get; set; }

        public float left { get; set; }

        public float width { get; set; }

        public float height { get; set; }
    }

    public class VideoFrame
    {
        public string frame_id { get; set; }

        public List<Ocrs> ocrs { get; set; }
        public string thumbnail_path { get; set; }

        public double time { get; set; }
    }

    public class Pages
    {
        public List<PagesImage> images { get; set; }

        public string page { get; set; }

        public string ocrs { get; set; }

        public string thumbnail_path { get; set; }

        public string page_id { get; set; }
    }

    public class PagesImage
    {
        public string image_id { get; set; }

        public string image_index { get; set; }

        public List<Ocrs> ocrs { get; set; }

        public string page { get; set; }

        /// <summary>
        /// C# names are case-sensitive, so this string property is a separate member from the ocrs
        /// list above.
        /// </summary>
        public string Ocrs { get; set; }

        public string thumbnail_path { get; set; }

        public string page_id { get; set; }
    }

    public class AddOcrs
    {
        public enum item_type { image, video, document }
        public float segment_index { get; set; }
        public int image_index { get; set; }
        public string text { get; set; }
    }

    public class OCRForUpdate
    {
        public string item_id { get; set; }
        public string ocr_ID { get; set; }
        public string text { get; set; }
    }
}
