/*
 * Holds an ordered list of video scaling rules and an audio meter size. GetScalingForVideo returns
 * the Scaled expressions of the first rule whose Original thresholds the video meets.
 * Scaled.EvaluateScaledValue then turns such an expression into an int for a given source size.
 */
using Newtonsoft.Json;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Data;

namespace CommonControls.Code.MainPlayer.IrisCloud
{
    public class Scaling : ObjectWithApplyDefaultValue
    {
        private List<Video> _video;
        private Scaled _audioMeter;

        public List<Video> video { get => _video; set { if (Equals(_video, value)) return; _video = value; OnPropertyChanged(nameof(video)); } }
        public Scaled audioMeter { get => _audioMeter; set { if (Equals(_audioMeter, value)) return; _audioMeter = value; OnPropertyChanged(nameof(audioMeter)); } }

        #region json helper methods

        public static Scaling deserialize(string str)
        {
            return JsonConvert.DeserializeObject<Scaling>(str);
        }

        /// <summary>
        /// The first match wins, so rules must run from the largest thresholds down: with
        /// [3840x2160, 1920x1080], a 1920x1080 source skips the first rule and takes the second. A
        /// null isInterlaced on a rule matches both scan types. No match, a null list or an
        /// exception returns null.
        /// </summary>
        public Scaled GetScalingForVideo(int width, int height, double frameRate, bool isInterlaced)
        {
            try
            {
                if (video != null)
                {
                    foreach (var v in video)
                    {
                        var isInterlacedCondition = false;

                        if (v.original.isInterlaced == null)
                        {
                            isInterlacedCondition = true; // If the all types should land on the results (ignore interlacing)
                        }
                        else if (v.original.isInterlaced == isInterlaced)
                        {
                            isInterlacedCondition = true;
                        }

                        if (width >= v.original.width && height >= v.original.height && frameRate >= v.original.frameRate && isInterlacedCondition)
                        {
                            return v.scaled;
                        }
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        #endregion

        // Scaling for video
        public class Original
        {
            public int width { get; set; }
            public int height { get; set; }
            public double frameRate { get; set; }
            public bool? isInterlaced { get; set; }
        }

        public class Scaled
        {
            public string width { get; set; }
            public string height { get; set; }

            /// <summary>
            /// Replaces the [[[VideoHeight]]] and [[[VideoWidth]]] tokens with the numbers and
            /// evaluates the text as a DataTable expression, so "[[[VideoWidth]]]/2" with width
            /// 1920 becomes 1920/2 = 960. Convert.ToInt32 rounds a fractional result rather than
            /// truncating it. A null string or an invalid expression returns null.
            /// </summary>
            public static int? EvaluateScaledValue(string str, int width, int height)
            {
                try
                {
                    str = str.Replace("[[[VideoHeight]]]", height.ToString());
                    str = str.Replace("[[[VideoWidth]]]", width.ToString());
                    var dt = new DataTable();
                    return Convert.ToInt32(dt.Compute(str, string.Empty));
                }
                catch (Exception) { }
                return null;
            }
        }

        public class Video
        {
            public Original original { get; set; }
            public Scaled scaled { get; set; }
        }
    }
}
