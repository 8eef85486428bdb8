/*
 * Holds the deserialized captions of an item. CaptionsContent wraps a CaptionsList, whose captions
 * list holds one CaptionsData per entry with its source, file path and added time. Each entry's
 * transcript is a list of text spans timed by start_at and end_at as doubles.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Captions
{
    public class Transcript
    {
        public double end_at { get; set; }
        public double start_at { get; set; }
        public string text { get; set; }
    }

    public class CaptionLanguage
    {
    }

    public class CaptionsData
    {
        public string added_at { get; set; }
        public string filepath { get; set; }
        public string id { get; set; }
        public CaptionLanguage language { get; set; }
        public string source { get; set; }
        public List<Transcript> transcript { get; set; }
    }

    public class CaptionsList
    {
        public List<CaptionsData> captions { get; set; }
    }

    public class CaptionsContent
    {
        public string _id { get; set; }
        public CaptionsList captions { get; set; }
        public string container_id { get; set; }
        public string location_id { get; set; }
    }
}
