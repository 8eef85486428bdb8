/*
 * Reads an extended M3U playlist file from disk into a Datas.M3U object and reports the outcome
 * through a ParseResult status. LoadM3Ufile checks, reads and trims the file, requires the #EXTM3U
 * header, then walks the remaining lines once. It hands tag lines to TryParseMedia,
 * TryParseStreamINF and TryParseMediaSegment, keeping a pending tag line in local state until the
 * URI line that follows it arrives. Media and stream-info entries call LoadM3Ufile again for the
 * playlist they point to, so loading is recursive. A per-thread set of full paths being loaded
 * stops a chain of playlists that leads back to itself.
 */
using CommonControls.Code.Playback.Playlist.M3U.Datas;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.Playback.Playlist.M3U {

    public class M3UReader {

        /// <summary>
        /// Entries are compared without the leading dot and ignoring case, so "list.M3U8" passes
        /// HasValidExtension.
        /// </summary>
        public static List<string> FILE_EXTENSION = new List<string>() { "m3u", "m3u8" };

        /// <summary>
        /// Each thread gets its own set, which starts null there; nested loads on the same thread
        /// share it, so it holds the chain of playlists currently open.
        /// </summary>
        [ThreadStatic]
        private static HashSet<string> _loadingPaths;

        public static bool HasValidExtension(string filepath) {
            // A path with no extension gives an empty string here, which never matches the list.
            var normalized = System.IO.Path.GetExtension(filepath).TrimStart(".");

            return FILE_EXTENSION.Contains(normalized, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks run in order: file exists, file readable, non-empty text, #EXTM3U first line, not
        /// already being loaded. Only after all of them pass does parsing start.
        /// </summary>
        public static ParseResult LoadM3Ufile(string filepath) {
            var result = new ParseResult();

            if (!System.IO.File.Exists(filepath)) {
                result.status = ParseResult.ParseStatus.FILE_NOT_FOUND;
                return result;
            }

            string text = null;
            try {
                text = System.IO.File.ReadAllText(filepath);
            }
            catch (Exception) {
                result.status = ParseResult.ParseStatus.FILE_READING_ERROR;
                return result;
            }

            // A null, empty or whitespace-only file is reported as NOT_M3U_FORMAT, not as a read
            // error.
            text = text?.Trim();
            if (text.IsNullOrEmpty()) {
                result.status = ParseResult.ParseStatus.NOT_M3U_FORMAT;
                return result;
            }
            // Lines are trimmed after splitting, so a line of only spaces survives as an empty
            // string and takes part in the parsing below.
            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim());

            if (lines.IsNullOrEmpty()) {
                result.status = ParseResult.ParseStatus.NOT_M3U_FORMAT;
                return result;
            }

            // The first line must be exactly #EXTM3U, ignoring case; "#EXTM3U x" is rejected.
            if (!lines.First().Trim().Equals(Headers.EXTM3U, StringComparison.OrdinalIgnoreCase)) {
                result.status = ParseResult.ParseStatus.NOT_M3U_FORMAT;
                return result;
            }

            // The full path makes the same file match however it was reached, e.g. "a\..\b.m3u8"
            // and "b.m3u8".
            var fullPath = System.IO.Path.GetFullPath(filepath);
            if (_loadingPaths == null) {
                _loadingPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
            // Add fails only when this file is already open further up the current nested load,
            // which is reported as an error instead of recursing forever.
            if (!_loadingPaths.Add(fullPath)) {
                result.status = ParseResult.ParseStatus.PARSING_ERROR;
                result.errMsgs.Add("Playlist references itself: " + filepath);
                return result;
            }

            try {
                var m3u = new Datas.M3U();

                // uri_line_temp holds a stream-info tag until its URI line arrives; lines_temp
                // collects an EXTINF and an optional byte-range line until the segment's URI.
                string uri_line_temp = null;
                MediaSegmentLines lines_temp = null;
                foreach (var line in lines.Skip(1)) {
                    // Lines starting with "##" or "# " are comments; other lines starting with "#"
                    // that match no tag below fall through and are ignored.
                    if (line.StartsWith("##", StringComparison.OrdinalIgnoreCase)) { continue; }
                    if (line.StartsWith("# ", StringComparison.OrdinalIgnoreCase)) { continue; }

                    var versionHeaderValue = line.GetValueIfStartWithHeader(Headers.EXT_X_VERSION, StringComparison.OrdinalIgnoreCase);
                    if (!versionHeaderValue.IsNullOrEmpty()) {
                        // A version that is not an integer leaves the default, but the line is
                        // still consumed.
                        var version = versionHeaderValue.TryParseInt();
                        if (version != null) {
                            m3u.version = version.Value;
                        }
                        continue;
                    }

                    // The media check runs before the pending stream-info check, so a media line
                    // between a stream-info tag and its URI is parsed and the tag stays pending.
                    var parsedMedia = TryParseMedia(line, filepath);
                    if (parsedMedia != null) {
                        m3u.medias.Add(parsedMedia);
                        continue;
                    }
                    else if (!line.GetValueIfStartWithHeader(Headers.EXT_X_STREAM_INF, StringComparison.OrdinalIgnoreCase).IsNullOrEmpty()) {
                        uri_line_temp = line;
                        continue;
                    }
                    else if (uri_line_temp != null) {
                        var parsedStreamINF = TryParseStreamINF(uri_line_temp, line, filepath);
                        if (parsedStreamINF != null) {
                            m3u.streamINFs.Add(parsedStreamINF);
                        }
                        uri_line_temp = null;
                        continue;
                    }
                    else if (!line.GetValueIfStartWithHeader(Headers.EXTINF, StringComparison.OrdinalIgnoreCase).IsNullOrEmpty()) {
                        lines_temp = new MediaSegmentLines();
                        lines_temp.ext_inf = line;
                        continue;
                    }
                    else if (lines_temp != null) {
                        if (!line.GetValueIfStartWithHeader(Headers.EXT_X_BYTERANGE, StringComparison.OrdinalIgnoreCase).IsNullOrEmpty()) {
                            lines_temp.ext_x_byterange = line;
                            continue;
                        } else {
                            lines_temp.uri = line;

                            var parsedMediaSegment = TryParseMediaSegment(lines_temp);
                            if(parsedMediaSegment != null) { m3u.mediaSegments.Add(parsedMediaSegment); }

                            lines_temp = null;
                            continue;
                        }
                    }
                    else if (line.Equals(Headers.EXT_X_DISCONTINUITY, StringComparison.OrdinalIgnoreCase) && !m3u.mediaSegments.IsNullOrEmpty()) {
                        m3u.mediaSegments.Last().isDiscontinuity = true;
                        continue;
                    }

                    continue;
                }

                // The path is stored as passed in, not the full path used for the loop check.
                m3u.filepath = filepath;
                result.status = ParseResult.ParseStatus.SUCCESS;
                result.m3u = m3u;
            }
            catch (Exception ex) {
                result.status = ParseResult.ParseStatus.PARSING_ERROR;
                result.errMsgs.Add(ex.Message);
            }
            finally {
                // Removing the path on every exit lets sibling entries load the same file again
                // and leaves the set empty once the outermost call returns.
                _loadingPaths.Remove(fullPath);
            }

            return result;
        }

        private static Datas.M3U.Media TryParseMedia(string line, string filepath) {
            // The result is empty unless the line carries the #EXT-X-MEDIA tag, which is how the
            // caller's loop tells media lines apart.
            var valueDict = line.GetValuesIfStartWithHeader(Headers.EXT_X_MEDIA, StringComparison.OrdinalIgnoreCase, ",", "=");

            if (valueDict.IsNullOrEmpty()) { return null; }

            var media = new Datas.M3U.Media();

            foreach (var value in valueDict) {
                var key = value.Key;
                // Keys are matched ignoring case and unknown keys are ignored; values have
                // surrounding double quotes removed first.
                var keyValue = value.Value.TrimDoubleQuotes();

                if (key.Equals("Type", StringComparison.OrdinalIgnoreCase)) {
                    var type = keyValue.ParseFromCustomStringValueAttribute<Datas.M3U.Media.Type, Datas.M3U.FieldStringValueAttribute>((attr, text) => attr.Value.Equals(text, StringComparison.OrdinalIgnoreCase));
                    media.type = type;
                }
                else if (key.Equals("Group-ID", StringComparison.OrdinalIgnoreCase)) {
                    media.groupID = keyValue;
                }
                else if (key.Equals("Language", StringComparison.OrdinalIgnoreCase)) {
                    media.language = keyValue;
                }
                else if (key.Equals("Name", StringComparison.OrdinalIgnoreCase)) {
                    media.name = keyValue;
                }
                else if (key.Equals("Default", StringComparison.OrdinalIgnoreCase)) {
                    // Only "YES" gives true; "NO" or any other text gives false.
                    media.isDefault = keyValue.Equals("YES", StringComparison.OrdinalIgnoreCase);
                }
                else if (key.Equals("AutoSelect", StringComparison.OrdinalIgnoreCase)) {
                    media.isAutoSelect = keyValue.Equals("YES", StringComparison.OrdinalIgnoreCase);
                }
                else if (key.Equals("URI", StringComparison.OrdinalIgnoreCase)) {
                    media.URI = keyValue;
                }
                else if (key.Equals("Assoc-Language", StringComparison.OrdinalIgnoreCase)) {
                    media.assocLanguage = keyValue;
                }
                else if (key.Equals("Forced", StringComparison.OrdinalIgnoreCase)) {
                    media.isForced = keyValue.Equals("YES", StringComparison.OrdinalIgnoreCase);
                }
                else if (key.Equals("Instream-ID", StringComparison.OrdinalIgnoreCase)) {
                    media.instreamID = keyValue;
                }
                else if (key.Equals("Characteristics", StringComparison.OrdinalIgnoreCase)) {
                    media.characteristics = keyValue;
                }
            }

            if (!media.URI.IsNullOrEmpty()) {
                // The URI is resolved against the current playlist's folder with forward slashes
                // turned into backslashes. A failed nested load leaves renditionPlaylist null but
                // the media entry is still returned.
                var rendition_filepath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filepath), media.URI.Replace("/", "\\"));
                var rendition_result = LoadM3Ufile(rendition_filepath);

                if (rendition_result.status == ParseResult.ParseStatus.SUCCESS) {
                    media.renditionPlaylist = rendition_result.m3u;
                }
            }

            return media;
        }

        /// <summary>
        /// Tags ending in ":" are prefixes followed by a value; EXTM3U and EXT_X_DISCONTINUITY are
        /// matched as whole lines.
        /// </summary>
        public class Headers {
            public const string COMMENT_1 = "##";
            public const string COMMENT_2 = "# ";
            public const string EXTM3U = "#EXTM3U";
            public const string EXT_X_VERSION = "#EXT-X-VERSION:";
            public const string EXT_X_MEDIA = "#EXT-X-MEDIA:";
            public const string EXT_X_STREAM_INF = "#EXT-X-STREAM-INF:";
            public const string EXTINF = "#EXTINF:";
            public const string EXT_X_BYTERANGE = "#EXT-X-BYTERANGE:";
            public const string EXT_X_DISCONTINUITY = "#EXT-X-DISCONTINUITY";
        }

        public class ParseResult {

            /// <summary>
            /// Only SUCCESS comes with m3u set. The unnumbered members follow FILE_NOT_FOUND as 2,
            /// 3 and 4.
            /// </summary>
            public enum ParseStatus {
                SUCCESS = 0,
                FILE_NOT_FOUND = 1,
                FILE_READING_ERROR,
                NOT_M3U_FORMAT,
                PARSING_ERROR,
            }

            public ParseStatus status { get; set; }
            public List<string> errMsgs { get; set; }
            public Datas.M3U m3u { get; set; }

            public ParseResult() {
                // Creating the list here means errMsgs is never null on a new result; it gains
                // entries only on PARSING_ERROR.
                errMsgs = new List<string>();
            }
        }
        #region TryParse

        /// <summary>
        /// Takes the stream-info tag line and the line after it as its URI. Example:
        /// BANDWIDTH=1280000 with URI "low/index.m3u8" sets bandwidth to 1280000 and loads
        /// "low\index.m3u8" next to the current file.
        /// </summary>
        private static Datas.M3U.StreamINF TryParseStreamINF(string line, string uri_line, string filepath) {
            var valueDict = line.GetValuesIfStartWithHeader(Headers.EXT_X_STREAM_INF, StringComparison.OrdinalIgnoreCase, ",", "=");

            if (valueDict.IsNullOrEmpty()) { return null; }

            var stream_inf = new Datas.M3U.StreamINF();

            foreach (var value in valueDict) {
                var key = value.Key;
                var keyValue = value.Value.TrimDoubleQuotes();

                if (key.Equals("BANDWIDTH", StringComparison.OrdinalIgnoreCase)) {
                    // A value that does not parse as a number keeps the field's default; the same
                    // rule holds for AVERAGE-BANDWIDTH and FRAME-RATE.
                    var bandwidth = keyValue.TryParseDouble();
                    if (bandwidth != null) {
                        stream_inf.bandwidth = bandwidth.Value;
                    }
                }
                else if (key.Equals("AVERAGE-BANDWIDTH", StringComparison.OrdinalIgnoreCase)) {
                    var avgBandwidth = keyValue.TryParseDouble();
                    if (avgBandwidth != null) {
                        stream_inf.averageBandwidth = avgBandwidth.Value;
                    }
                }
                else if (key.Equals("CODECS", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.codecs = keyValue;
                }
                else if (key.Equals("VIDEO-RANGE", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.videoRange = keyValue;
                }
                else if (key.Equals("RESOLUTION", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.resolution = keyValue;
                }
                else if (key.Equals("FRAME-RATE", StringComparison.OrdinalIgnoreCase)) {
                    var framerate = keyValue.TryParseDouble();
                    if (framerate != null) {
                        stream_inf.framerate = framerate.Value;
                    }
                }
                else if (key.Equals("AUDIO", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.audio = keyValue;
                }
                else if (key.Equals("VIDEO", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.video = keyValue;
                }
                else if (key.Equals("SUBTITLES", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.subtitles = keyValue;
                }
                else if (key.Equals("CLOSED-CAPTIONS", StringComparison.OrdinalIgnoreCase)) {
                    stream_inf.closedCaptions = keyValue;
                }
            }

            // Unlike TryParseMedia, the URI line is always resolved and loaded here; a failed load
            // only leaves renditionPlaylist null.
            var rendition_filepath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filepath), uri_line.Replace("/", "\\"));
            var rendition_result = LoadM3Ufile(rendition_filepath);

            if (rendition_result.status == ParseResult.ParseStatus.SUCCESS) {
                stream_inf.renditionPlaylist = rendition_result.m3u;
            }

            return stream_inf;
        }

        private static Datas.M3U.MediaSegment TryParseMediaSegment(MediaSegmentLines lines) {
            var extINF = lines.ext_inf.GetValueIfStartWithHeader(Headers.EXTINF, StringComparison.OrdinalIgnoreCase);

            if (extINF.IsNullOrEmpty()) { return null; }

            // Example: "#EXTINF:9.5,Intro" gives "9.5" and "Intro". "#EXTINF:9.5" gives one part,
            // returns null, and the caller drops the segment.
            var values = extINF.SplitRow(",");
            if (values.Count() < 2) { return null; }

            var segment = new Datas.M3U.MediaSegment();
            // An unparsable duration keeps the default while the title and URI are still set.
            var duration = values.ElementAt(0).TryParseDouble();

            if (duration != null) {
                segment.duration = duration.Value;
            }

            segment.title = values.ElementAt(1);

            if (!lines.ext_x_byterange.IsNullOrEmpty()) {
                var byteRange = lines.ext_x_byterange.GetValueIfStartWithHeader(Headers.EXT_X_BYTERANGE, StringComparison.OrdinalIgnoreCase);
                // The byte range is stored as the raw text after the tag and is not split into
                // length and offset.
                segment.byteRange = byteRange;
            }

            segment.resourceURI = lines.uri;

            return segment;
        }

        #endregion

        /// <summary>
        /// Holds the raw lines of one segment while LoadM3Ufile waits for its URI; ext_x_byterange
        /// stays null when no byte-range line came first.
        /// </summary>
        public class MediaSegmentLines {
            public string ext_inf { get; set; }
            public string ext_x_byterange { get; set; }
            public string uri { get; set; }
        }
    }
}
