/*
 * Holds the parsed contents of an M3U/HLS playlist: its source path, version, variant streams,
 * media renditions and media segments. The reader fills these lists line by line and returns the
 * object inside its parse result. Media and StreamINF can each carry a nested M3U for the playlist
 * they point to, so a master playlist becomes a tree of loaded playlists.
 * FieldStringValueAttribute pairs each Media.Type member with its spelling in the playlist text,
 * which the reader uses to turn an attribute value into the enum.
 */
using CommonControls.Code.Playback.Playlist.M3U.Datas;
using System;
using System.Collections.Generic;

namespace CommonControls.Code.Playback.Playlist.M3U.Datas {
    public class M3U {
        public string filepath { get; set; }
        public int version { get; set; }
        public List<StreamINF> streamINFs { get; set; }
        public List<Media> medias { get; set; }
        public List<MediaSegment> mediaSegments { get; set; }

        /// <summary>
        /// All three lists are created here, so the reader can Add to them directly and callers
        /// never see null lists on a freshly built object.
        /// </summary>
        public M3U() {
            medias = new List<Media>();
            streamINFs = new List<StreamINF>();
            mediaSegments = new List<MediaSegment>();
        }

        public class Media {

            public enum Type {
                /// <summary>
                /// The attribute text, not the member name, is what gets matched, which is how
                /// "CLOSED-CAPTIONS" maps to CLOSED_CAPTIONS even though a hyphen cannot appear in
                /// an identifier.
                /// </summary>
                [FieldStringValue("AUDIO")]
                AUDIO = 0,
                [FieldStringValue("VIDEO")]
                VIDEO,
                [FieldStringValue("SUBTITLES")]
                SUBTITLES,
                [FieldStringValue("CLOSED-CAPTIONS")]
                CLOSED_CAPTIONS,
            }

            /// <summary>
            /// Stays null when the EXT-X-MEDIA line has no TYPE attribute.
            /// </summary>
            public Type? type { get; set; }
            public string URI { get; set; }
            public string groupID { get; set; }
            public string language { get; set; }
            public string assocLanguage { get; set; }
            public string name { get; set; }
            public bool isDefault { get; set; }
            public bool isAutoSelect { get; set; }
            public bool isForced { get; set; }
            public string instreamID { get; set; }
            public string characteristics { get; set; }
            /// <summary>
            /// Set only when URI is present and the referenced playlist loads successfully;
            /// otherwise null.
            /// </summary>
            public M3U renditionPlaylist { get; set; }
        }

        public class StreamINF {
            /// <summary>
            /// Numeric fields keep their default of 0 when the attribute is absent or its text does
            /// not parse.
            /// </summary>
            public double bandwidth { get; set; }
            public double averageBandwidth { get; set; }
            public string codecs { get; set; }
            public string videoRange { get; set; }
            public string resolution { get; set; }
            public double framerate { get; set; }
            public string audio { get; set; }
            public string video { get; set; }
            public string subtitles { get; set; }
            public string closedCaptions { get; set; }

            /// <summary>
            /// The playlist named by the line after the EXT-X-STREAM-INF tag; null if that file
            /// failed to load.
            /// </summary>
            public M3U renditionPlaylist { get; set; }
        }

        public class MediaSegment {
            public double duration { get; set; }
            public string title { get; set; }
            /// <summary>
            /// Kept as the raw text after the EXT-X-BYTERANGE tag, without splitting it into length
            /// and offset.
            /// </summary>
            public string byteRange { get; set; }
            public string resourceURI { get; set; }
            /// <summary>
            /// Set by a later EXT-X-DISCONTINUITY tag, which marks the segment that precedes it.
            /// </summary>
            public bool isDiscontinuity { get; set; }
        }

        public class FieldStringValueAttribute : Attribute {
            private string _value;

            public string Value{
                get { return _value; }
            }

            public FieldStringValueAttribute(string value) {
                _value = value;
            }
        }
    }
}
