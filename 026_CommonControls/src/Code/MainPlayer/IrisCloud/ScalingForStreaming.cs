/*
 * Chooses a reduced streaming size for a video. GetScalingForStreamingForVideo picks a
 * StreamingResolution from the caller's override or from the configured video.defaultResolution.
 * It reads the target height from that member's StreamingResolutionHeight attribute and returns a
 * Scaled size only when the source is taller, keeping the aspect ratio. A null result means keep
 * the source size.
 */
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Serialization;
using System;
using System.Runtime.Serialization;

namespace CommonControls.Code.MainPlayer.IrisCloud
{
    public class ScalingForStreaming : ObjectWithApplyDefaultValue
    {
        private Video _video;

        public Video video { get => _video; set { if (Equals(_video, value)) return; _video = value; OnPropertyChanged(nameof(video)); } }

        #region json helper methods

        /// <summary>
        /// Plain Json.NET parse; unlike FileCacheSettings.Deserialize, parse errors are not caught
        /// here and reach the caller.
        /// </summary>
        public static ScalingForStreaming deserialize(string str)
        {
            return JsonConvert.DeserializeObject<ScalingForStreaming>(str);
        }

        /// <summary>
        /// Resolution choice: a null override and Default both fall back to
        /// video.defaultResolution, and any other override value wins. If that gives null or
        /// Original, the method returns null.
        /// </summary>
        public Scaled GetScalingForStreamingForVideo(StreamingResolution? overrideResolution, int width, int height, double frameRate, bool isInterlaced)
        {
            var overrideStreamingResolution = video?.defaultResolution;
            if (overrideResolution != null)
            {
                if (overrideResolution == StreamingResolution.Default)
                    overrideStreamingResolution = video?.defaultResolution;
                else
                    overrideStreamingResolution = overrideResolution;
            }

            // If no scaling for streaming resolution is needed to be set, then return null
            if (overrideStreamingResolution == null)
                return null;

            // If the original resolution is set, then return null
            if (overrideStreamingResolution == StreamingResolution.Original)
                return null;

            // Stays null when reading the attribute throws, since the exception is swallowed.
            Scaled scaled = null;
            try
            {
                // If user has selected 240p then need to determine scaled resolution
                // Set correct height and adjust width in accordance to that height
                var _StreamingResolutionHeightAttribute = ((StreamingResolution)overrideStreamingResolution).GetAttribute<StreamingResolutionHeightAttribute>();

                // A member without the height attribute, such as Default when
                // video.defaultResolution is itself Default, leaves scaled null.
                if (_StreamingResolutionHeightAttribute != null)
                {
                    var streamingHeight = _StreamingResolutionHeightAttribute.height;

                    // Change the scaling provided height is greater than video height
                    // otherwise leave it as it is
                    if (height > streamingHeight)
                    {
                        // Only downscaling happens: a source at or below the target height returns
                        // null. Width follows the source aspect ratio and is truncated by the int
                        // cast, so 1920x1080 at r720 gives 1280x720, and 2048x1080 at r480 gives
                        // 910x480.
                        scaled = new Scaled();

                        // If video has more height set height accordingly
                        scaled.height = streamingHeight;

                        // Adjust the width in accordance to aspect ratio
                        scaled.width = (int)(((double)width / height) * streamingHeight);
                    }
                }
            }
            catch (Exception) { }

            return scaled;
        }

        #endregion

        // Scaling for video
        public class StreamingResolutionHeightAttribute : Attribute
        {
            public int height { get; set; }

            public StreamingResolutionHeightAttribute(int height)
            {
                this.height = height;
            }
        }

        /// <summary>
        /// Original is -1 and Default 0; the others count up from r2160 = 1 in the order they are
        /// listed.
        /// </summary>
        public enum StreamingResolution
        {
            /// <summary>
            /// EnumMember sets the string written and read for each member by serializers that
            /// honor it, such as Json.NET's StringEnumConverter.
            /// </summary>
            [EnumMember(Value = "Default")]
            Default = 0,

            [EnumMember(Value = "Original")]
            Original = -1,

            [EnumMember(Value = "2160")]
            [StreamingResolutionHeight(2160)]
            r2160 = 1,

            [EnumMember(Value = "1440")]
            [StreamingResolutionHeight(1440)]
            r1440,

            [EnumMember(Value = "1080")]
            [StreamingResolutionHeight(1080)]
            r1080,

            [EnumMember(Value = "720")]
            [StreamingResolutionHeight(720)]
            r720,

            [EnumMember(Value = "480")]
            [StreamingResolutionHeight(480)]
            r480,

            [EnumMember(Value = "360")]
            [StreamingResolutionHeight(360)]
            r360,

            [EnumMember(Value = "240")]
            [StreamingResolutionHeight(240)]
            r240,

            [EnumMember(Value = "144")]
            [StreamingResolutionHeight(144)]
            r144,

            /// <summary>
            /// r1260 (9) and r1800 (10) come after r144 (8), so the enum numbers do not follow
            /// height; compare heights through the attribute.
            /// </summary>
            [EnumMember(Value = "1260")]
            [StreamingResolutionHeight(1260)]
            r1260,

            [EnumMember(Value = "1800")]
            [StreamingResolutionHeight(1800)]
            r1800,
        }

        // Scaling for streaming if required

        public class Video : ObjectWithApplyDefaultValue
        {
            private StreamingResolution? _defaultResolution;

            public StreamingResolution? defaultResolution { get => _defaultResolution; set { if (Equals(_defaultResolution, value)) return; _defaultResolution = value; OnPropertyChanged(nameof(defaultResolution)); } }
        }

        /// <summary>
        /// Unlike Scaling.Scaled, which holds string expressions, this size holds integers that are
        /// already computed.
        /// </summary>
        public class Scaled
        {
            public int width { get; set; }
            public int height { get; set; }
        }
    }
}
