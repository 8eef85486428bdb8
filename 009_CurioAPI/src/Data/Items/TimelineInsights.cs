/*
 * Describes insight groups on a timeline: each InsightItem has an id, color, name, its words and a
 * Combined set of time ranges split by where the match came from, namely speech to text, OCR, tags
 * or descriptions. TimelineInsights wraps the list of items.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class InsightItem
    {

        public string insight_group_id { get; set; }

        public string color { get; set; }

        public string name { get; set; }

        public Combined combined_timeline { get; set; }

        public List<Words> words { get; set; }
    }


    public class Combined
    {
        public List<SpeechToText> speech_to_text { get; set; }
        public List<Ocr> ocr { get; set; }
        public List<Tag> tag { get; set; }
        public List<Description> description { get; set; }
    }

    public class Words
    {
        public string word { get; set; }
    }



    public class SpeechToText
    {
        public double start { get; set; }
        public double end { get; set; }
    }

    /// <summary>
    /// This Ocr is only a start and end range; the detailed OCR shape with text and bounding box is
    /// Ocrs.
    /// </summary>
    public class Ocr
    {
        public double start { get; set; }
        public double end { get; set; }
    }


    public class Tag
    {
        public double start { get; set; }
        public double end { get; set; }
    }

    public class Description
    {
        public double start { get; set; }
        public double end { get; set; }
    }

    public class TimelineInsights
    {
        public List<InsightItem> insights {get;set;}
    }
}
