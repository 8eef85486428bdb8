/*
 * Speech-to-text data shapes in which SpeechToTextContent lists Transcripts groups, each carrying
 * a source, track, frame rate and starting time code plus its Transcript segments.
 * SpeechToTextForUpdate and SpeechToTextForDelete address one segment by item_id and s2t_id.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.SpeechToText
{
    public class Transcript
    {
        public string id { get; set; }

        public string item_id { get; set; }
        public double start_at { get; set; }
        public double end_at { get; set; }
        public string text { get; set; }
        public Language language { get; set; }
        /// <summary>
        /// Held as a raw string, not as NLPProperties, so any structure it carries is left for the
        /// caller to parse.
        /// </summary>
        public string nlp_properties { get; set; }
        public string start_control_time_code { get; set; }
        public string end_control_time_code { get; set; }
        public string start_relative_time_code { get; set; }
        public string end_relative_time_code { get; set; }
    }

    public class Language
    {
        public string code { get; set; }
        public double confidence { get; set; }
        public string source { get; set; }
    }

    public class NLPProperties
    {
        public List<Entities> entities { get; set; }
    }

    /// <summary>
    /// Has no members, so an entity instance carries no data of its own.
    /// </summary>
    public class Entities
    {
    }

    public class Transcripts
    {
        public string source { get; set; }
        public int track { get; set; }
        public double frame_rate { get; set; }
        public string start_frame_time_code { get; set; }

        public List<Transcript> transcript { get; set; }
    }

    public class SpeechToTextContent
    {
        public List<Transcripts> transcripts { get; set; }
    }
    public class SpeechToTextForUpdate
    {
        public string item_id { get; set; }
        public string s2t_id { get; set; }
        /// <summary>
        /// Only text can be changed through this payload; the timing, language and time code fields
        /// of Transcript have no counterpart here.
        /// </summary>
        public UpdateData dataToUpdate { get; set; }
        public class UpdateData
        {
            public string text { get; set; }
        }
    }
    public class SpeechToTextForDelete
    {
        public string item_id { get; set; }
        public string s2t_id { get; set; }
       
    }
}
