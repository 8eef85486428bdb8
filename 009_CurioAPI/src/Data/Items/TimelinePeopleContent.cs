/*
 * Describes one person on a timeline: face id, two face image paths, name, face count, creation
 * time, a histogram of start and end ranges and a histogram per emotion. TimelinePeopleContent
 * wraps a single Person rather than a list.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    /// <summary>
    /// Shared range type: Person and each Emotions entry both hold lists of it.
    /// </summary>
    public class Histogram
    {
        public double start
        {
            get;
            set;
        }

        public double end
        {
            get;
            set;
        }
    }

    public class Emotions
    {
        public string emotion
        {
            get;
            set;
        }
        public List<Histogram> histogram
        {
            get;
            set;
        }
    }

    public class Person
    {
        public string face_id { get; set; }

        public string face_img_path { get; set; }

        public string face_img_sm_path { get; set; }

        public string name { get; set; }

        public int num_faces { get; set; }

        public string created_at { get; set; }

        public List<Histogram> histogram { get; set; }

        public List<Emotions> emotions { get; set; }    
    }
    public class TimelinePeopleContent
    {
        public Person person { get; set; }
    }
}
