using System.Collections.Generic;
using IXVELIO.Util;

namespace Dorvorio.SubtitleEdit.Logic
{
    /// <summary>
    /// What the Iris player keeps on a subtitle track: where it came from (embedded track,
    /// segment, file sequence) and the start offset the user or asset package gives it.
    /// </summary>
    public partial class Subtitle
    {
        /// <summary>
        /// A track's start offset: milliseconds (startOffset, sign in negativeOffset) or a
        /// timecode (startOffsetTimecode, sign in its isNegative), as startOffsetType says. Its
        /// serialized shape is part of the player's WAMP contract.
        /// </summary>
        public class OffsetSettings
        {
            public enum StartOffsetType
            {
                TIME,
                TIMECODE,
                // The player names the same two kinds so.
                Time = TIME,
                OffsetMilliseconds = TIME,
                Timecode = TIMECODE,
            }

            public class StartOffsetTimeCode
            {
                public bool isNegative { get; set; }
                public int hour { get; set; }
                public int min { get; set; }
                public int sec { get; set; }
                public int frame { get; set; }
            }

            public StartOffsetType startOffsetType { get; set; }

            /// <summary>The offset's size in milliseconds.</summary>
            public long startOffset { get; set; }

            public bool negativeOffset { get; set; }

            public StartOffsetTimeCode startOffsetTimecode { get; set; } = new StartOffsetTimeCode();
        }

        /// <summary>Null until an offset is set on the track.</summary>
        public OffsetSettings offsetSettings { get; set; }

        /// <summary>The asset package file sequence the track belongs to, if any.</summary>
        public string fileSequenceIdentifier { get; set; }

        /// <summary>Problems worth reporting that did not stop reading.</summary>
        public List<string> Warnings { get; set; } = new List<string>();

        /// <summary>Notes about the reading worth showing in the log, below warnings.</summary>
        public List<string> Info { get; set; } = new List<string>();

        /// <summary>True for a track found inside the media file rather than in a sidecar file.</summary>
        public bool IsEmbedded { get; set; }

        /// <summary>The track's name in its container; null for a sidecar file.</summary>
        public string EmbeddedTrackName { get; set; }

        public int TrackNumber { get; set; }

        /// <summary>The number of the media file, in a list of segments, the track came from.</summary>
        public int SegmentNumber { get; set; }

        /// <summary>Set once StartTC/EndTC of every paragraph were worked out from the times.</summary>
        public bool ConvertedToTimeCode { get; set; }

        /// <summary>True when the source gave the times as frames (see Paragraph.timeUsage).</summary>
        public bool FrameBasedTiming
        {
            get { return Paragraphs.Exists(p => p.timeUsage == Paragraph.TimeUsage.FPS); }
        }

        /// <summary>True when the track was read from an EBU STL file.</summary>
        public bool isEBUSTL
        {
            get { return OriginalFormat is SubtitleFormats.Ebu; }
        }

        /// <summary>True when the track was read from a Spruce STL file (the name its reader gives).</summary>
        public bool isSpruce
        {
            get { return FriendlyName2 == "Spruce STL"; }
        }

        /// <summary>The file the track was read from: the same value as FileName2.</summary>
        public string FileName
        {
            get { return FileName2; }
            set { FileName2 = value; }
        }

        /// <summary>Set once invalid times were found and reported, so they are reported once.</summary>
        public bool containsInvalidTimes { get; set; }

        /// <summary>
        /// Removes each paragraph that repeats an earlier one: the same start time and the same
        /// text (rows of one caption share a start time but not their text, so all stay).
        /// </summary>
        public void RemoveRepeatsWithSameStartTime()
        {
            for (int i = Paragraphs.Count - 1; i > 0; i--)
            {
                Paragraph paragraph = Paragraphs[i];
                if (Paragraphs.FindIndex(0, i, p => p.StartTime.TotalMilliseconds == paragraph.StartTime.TotalMilliseconds && p.Text == paragraph.Text) >= 0)
                    Paragraphs.RemoveAt(i);
            }
        }

        /// <summary>
        /// The track's start offset in milliseconds, negative when it moves the track earlier; 0
        /// when no offset is set. A timecode offset is counted in frames of dblFrameRate.
        /// </summary>
        public double GetOffsetMSFromSettings(double dblFrameRate, bool bIsDropFrame)
        {
            if (offsetSettings == null)
                return 0;

            if (offsetSettings.startOffsetType == OffsetSettings.StartOffsetType.TIME)
                return offsetSettings.negativeOffset ? -offsetSettings.startOffset : offsetSettings.startOffset;

            OffsetSettings.StartOffsetTimeCode tc = offsetSettings.startOffsetTimecode;
            if (tc == null || dblFrameRate <= 0)
                return 0;
            long lFrames = VideoMaths.ConvertTimeToFrame(tc.hour, tc.min, tc.sec, tc.frame, bIsDropFrame, dblFrameRate);
            double dblMS = VideoMaths.ConvertFrameToMS(lFrames, dblFrameRate);
            return tc.isNegative ? -dblMS : dblMS;
        }

        /// <summary>
        /// MP4 timed text (tx3g) carries no position of its own: every text entry without one gets
        /// the box 10,10,80,80 in percent, centred (Justify 0, as SpruceSTL reads "center") at its
        /// bottom (VerticalAlign 2), which is where the AST writer puts unpositioned text.
        /// </summary>
        public void SetTX3GDefaultPositioning()
        {
            foreach (Paragraph paragraph in Paragraphs)
            {
                if (paragraph.properties == null)
                    continue;
                foreach (PositionAndStyle property in paragraph.properties)
                {
                    if (property.X == -1 && property.Y == -1)
                    {
                        property.PositioningMeasurementUnit = (int)PositionAndStyle.POSITION_UNIT.Percent;
                        property.X = 10;
                        property.Y = 10;
                        property.XExtent = 80;
                        property.YExtent = 80;
                        property.Justify = 0;
                        property.VerticalAlign = 2;
                    }
                }
            }
        }
    }
}
