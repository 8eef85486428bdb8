/*
 * Summary data for one item, where SummaryContent wraps a Summary. The Summary groups the title,
 * technical audio and video details, and people with their face images. It also holds
 * name-plus-appearances lists for tags, logos, locations, key phrases and entities, and per-name
 * insight counts for OCR and speech-to-text.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Summary
{
    public class Video
    {
        public string resolution { get; set; }
        public string aspect_ratio { get; set; }
        public string duration_time { get; set; }
        public double frame_rate { get; set; }
        public string chroma_subsampling { get; set; }
        public int bit_rate { get; set; }
        public string container { get; set; }
    }

    /// <summary>
    /// Shares its simple name with CurioAPI.Data.Search.Audio but has different members, so code
    /// that imports both namespaces must qualify the name.
    /// </summary>
    public class Audio
    {
        public int channels { get; set; }
        public string codec { get; set; }
        public string duration_time { get; set; }
        public int bit_rate { get; set; }
        public string format { get; set; }
        public double true_peak_dbfs { get; set; }
    }

    public class Person
    {
        public string person_id { get; set; }
        public string name { get; set; }
        public bool is_known { get; set; }
        public string face_img_path { get; set; }
        public string face_img_small_path { get; set; }
        public int face_img_width { get; set; }
        public int face_img_small_width { get; set; }
        public int face_img_height { get; set; }
        public int face_img_small_height { get; set; }
        public string created_id { get; set; }
        public string updated_id { get; set; }
    }

    /// <summary>
    /// Reused for tags, logos, locations, key_phrases and entities, so a change to this class
    /// alters all five lists at once.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// A double here, while SummaryPeople.appearances is a string.
        /// </summary>
        public double appearances { get; set; }
        public string name { get; set; }
    }

    public class Insights
    {
        public string name { get; set; }
        public int ocrs { get; set; }
        public int speech_to_texts { get; set; }
    }

    public class Technical
    {
        public Audio audio { get; set; }
        public Video video { get; set; }
        /// <summary>
        /// Size is a string, not a number, so any arithmetic on it needs parsing first.
        /// </summary>
        public string size { get; set; }
        public string file_type { get; set; }
    }

    public class Sentiment
    {
        public string name { get; set; }
        public float confidence { get; set; }
    }

    public class SummaryPeople
    {
        /// <summary>
        /// A string, unlike the double in Common, so people and the other summary lists cannot
        /// share sorting or totalling code without a conversion.
        /// </summary>
        public string appearances { get; set; }
        public Person person { get; set; }
    }

    public class Summary
    {
        public string title { get; set; }

        public Technical technical { get; set; }

        public List<SummaryPeople> people { get; set; }
        public List<Common> tags { get; set; }
        public List<Common> logos { get; set; }
        public List<Common> locations { get; set; }
        public List<Common> key_phrases { get; set; }
        public List<Common> entities { get; set; }
        public List<Insights> insights { get; set; }
    }

    public class SummaryContent
    {
        public Summary summary { get; set; }
    }
}
