using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic
{
    /// <summary>
    /// One subtitle event. Its time is held three ways, as readers find it: StartTime/EndTime in
    /// milliseconds, StartTC/EndTC as "hh:mm:ss:ff" timecode strings, and StartFrame/EndFrame as
    /// frame counts. The Offset* members hold the same event moved by a track offset; null means
    /// no offset was applied. Each entry of properties is one positioned, styled piece of text.
    /// </summary>
    public class Paragraph
    {
        /// <summary>How the paragraph's time was given by its source.</summary>
        public enum TimeUsage
        {
            Milliseconds,
            FPS,
        }

        public TimeUsage timeUsage { get; set; }

        public TimeCode StartTime { get; set; }
        public TimeCode EndTime { get; set; }

        public string StartTC { get; set; }
        public string EndTC { get; set; }

        public TimeCode OffsetStartTime { get; set; }
        public TimeCode OffsetEndTime { get; set; }

        public string OffsetStartTC { get; set; }
        public string OffsetEndTC { get; set; }

        /// <summary>Frame counts worked out from the times at the loader's frame rate.</summary>
        public long StartFrame { get; set; }
        public long EndFrame { get; set; }

        /// <summary>Frame numbers given directly by a source; -1 when not given.</summary>
        public long StartFrameNumber { get; set; }
        public long EndFrameNumber { get; set; }

        public string Text { get; set; }

        public List<PositionAndStyle> properties { get; set; }

        /// <summary>Set on a caption that was erased before it was shown.</summary>
        public bool Clear { get; set; }

        public string Error { get; set; }

        /// <summary>Offset timecodes in the player's extended display form.</summary>
        public string OffsetStartExtendedTC { get; set; }
        public string OffsetEndExtendedTC { get; set; }

        /// <summary>A forced subtitle: shown even when subtitles are off.</summary>
        public bool ForcedSubtitle { get; set; }

        /// <summary>Set on a caption shown for fewer frames than the reader's minimum.</summary>
        public bool displayTimeTooShort { get; set; }

        /// <summary>Set on a paragraph merged into another, so it is left out when listed.</summary>
        public bool Exclude { get; set; }

        public Paragraph()
        {
            StartTime = new TimeCode(0);
            EndTime = new TimeCode(0);
            StartFrameNumber = -1;
            EndFrameNumber = -1;
            Text = string.Empty;
        }

        public Paragraph(TimeCode startTime, TimeCode endTime, string text) : this()
        {
            StartTime = startTime;
            EndTime = endTime;
            Text = text;
        }

        /// <summary>
        /// A deep copy: times and every style entry are copied, so changing the copy never
        /// changes the original.
        /// </summary>
        public Paragraph(Paragraph paragraph)
        {
            timeUsage = paragraph.timeUsage;
            StartTime = Copy(paragraph.StartTime);
            EndTime = Copy(paragraph.EndTime);
            StartTC = paragraph.StartTC;
            EndTC = paragraph.EndTC;
            OffsetStartTime = Copy(paragraph.OffsetStartTime);
            OffsetEndTime = Copy(paragraph.OffsetEndTime);
            OffsetStartTC = paragraph.OffsetStartTC;
            OffsetEndTC = paragraph.OffsetEndTC;
            StartFrame = paragraph.StartFrame;
            EndFrame = paragraph.EndFrame;
            StartFrameNumber = paragraph.StartFrameNumber;
            EndFrameNumber = paragraph.EndFrameNumber;
            Text = paragraph.Text;
            Clear = paragraph.Clear;
            Error = paragraph.Error;
            OffsetStartExtendedTC = paragraph.OffsetStartExtendedTC;
            OffsetEndExtendedTC = paragraph.OffsetEndExtendedTC;
            ForcedSubtitle = paragraph.ForcedSubtitle;
            displayTimeTooShort = paragraph.displayTimeTooShort;
            Exclude = paragraph.Exclude;
            if (paragraph.properties != null)
            {
                properties = new List<PositionAndStyle>();
                foreach (PositionAndStyle property in paragraph.properties)
                    properties.Add((PositionAndStyle)property.Clone());
            }
        }

        /// <summary>The time in seconds.</summary>
        public double ConvertTimeToSeconds(TimeCode timeCode)
        {
            return timeCode.TotalMilliseconds / 1000.0;
        }

        /// <summary>
        /// An "hh:mm:ss:ff" (or "hh:mm:ss;ff") timecode in seconds, its frames counted at
        /// dblFrameRate.
        /// </summary>
        public double ConvertTCToDouble(string sTimeCode, double dblFrameRate)
        {
            string[] parts = sTimeCode.Split(':', ';', '.', ',');
            return int.Parse(parts[0]) * 3600 + int.Parse(parts[1]) * 60 + int.Parse(parts[2]) + int.Parse(parts[3]) / dblFrameRate;
        }

        private static TimeCode Copy(TimeCode timeCode)
        {
            return timeCode == null ? null : new TimeCode(timeCode.TotalMilliseconds);
        }
    }
}
