/*
 * Nests logo results by video frame: LogoContent holds Contents, which lists VideoFrames, each
 * with a long time, frame id, thumbnail string and its logos.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Logo
{
    public class VideoFrames
    {
        public long time { get; set; }
        public string frame_id { get; set; }
        public string thumbnail { get; set; }
        public List<Logo> logos { get; set; }
    }

    public class Contents
    {
        public List<VideoFrames> video_frames { get; set; }
    }

    public class LogoContent
    {
        public Contents contents { get; set; }
    }
}
