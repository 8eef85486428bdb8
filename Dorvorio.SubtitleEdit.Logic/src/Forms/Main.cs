using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;

namespace Dorvorio.SubtitleEdit.Forms
{
    /// <summary>
    /// The subtitle loader without its window: OpenSubtitleNonUIHelper reads a file in the first
    /// format that takes it and puts its times on the video's frame grid; DetectTX3G reads the
    /// timed text tracks of an MP4. Close and Dispose are kept for callers that free it like a
    /// form.
    /// </summary>
    public class Main : IDisposable
    {
        private readonly int m_iPACCodePage1;
        private readonly int m_iPACCodePage2;

        /// <summary>The formats tried, in order; WebVTT before SubRip, whose time lines it also matches.</summary>
        private static readonly SubtitleFormat[] Formats = { new Ebu(), new WebVTT(), new SubRip() };

        /// <summary>The first box types an MP4/MOV file starts with.</summary>
        private static readonly HashSet<string> Mp4FirstBoxes = new HashSet<string> { "ftyp", "moov", "mdat", "free", "wide", "skip" };

        /// <summary>One subtitle per text track when the file opened was an MP4; null otherwise.</summary>
        public List<Subtitle> MP4Subtitles { get; private set; }

        /// <param name="iPACCodePage1">Code page of the first PAC text table.</param>
        /// <param name="iPACCodePage2">Code page of the second PAC text table.</param>
        public Main(int iPACCodePage1, int iPACCodePage2)
        {
            m_iPACCodePage1 = iPACCodePage1;
            m_iPACCodePage2 = iPACCodePage2;
        }

        /// <summary>
        /// Returns null when the file is missing or no format takes it; an MP4 gives null too and
        /// its text tracks in MP4Subtitles. Every paragraph gets one style entry holding its text
        /// and frame numbers at dblFrameRate, and is moved lStartOffsetFrame frames earlier (a
        /// file timed from the video's first timecode then starts at zero).
        /// </summary>
        public Subtitle OpenSubtitleNonUIHelper(string sFileName, Encoding encoding, double dblFrameRate, bool bIsDropFrame, long lStartOffsetFrame)
        {
            MP4Subtitles = null;
            if (!File.Exists(sFileName))
                return null;

            if (IsMp4(sFileName))
            {
                MP4Subtitles = DetectTX3G(sFileName, dblFrameRate, bIsDropFrame, lStartOffsetFrame, false);
                return null;
            }

            List<string> lines = new List<string>(File.ReadAllLines(sFileName, encoding ?? Encoding.UTF8));
            foreach (SubtitleFormat format in Formats)
            {
                if (format.IsMine(lines, sFileName))
                {
                    Subtitle subtitle = new Subtitle();
                    format.LoadSubtitle(subtitle, lines, sFileName);
                    subtitle.SetFormat(format);
                    subtitle.FileName2 = sFileName;
                    subtitle.FriendlyName2 = format.Name;
                    PlaceOnFrames(subtitle, dblFrameRate, lStartOffsetFrame);
                    return subtitle;
                }
            }
            return null;
        }

        /// <summary>
        /// The 3GPP timed text (tx3g) tracks of an MP4/MOV video, one subtitle each, placed on
        /// frames as OpenSubtitleNonUIHelper does; empty when it has none. There is no window, so
        /// bShowErrors changes nothing: a file that cannot be read throws.
        /// </summary>
        public List<Subtitle> DetectTX3G(string sVideoFileName, double dblFrameRate, bool bIsDropFrame, long lStartOffsetFrame, bool bShowErrors)
        {
            List<Subtitle> subtitles = Mp4TextTracks.Read(sVideoFileName);
            foreach (Subtitle subtitle in subtitles)
            {
                subtitle.FileName2 = sVideoFileName;
                subtitle.IsEmbedded = true;
                PlaceOnFrames(subtitle, dblFrameRate, lStartOffsetFrame);
            }
            return subtitles;
        }

        private static bool IsMp4(string sFileName)
        {
            byte[] header = new byte[8];
            using (FileStream stream = File.OpenRead(sFileName))
            {
                if (stream.Read(header, 0, 8) < 8)
                    return false;
            }
            return Mp4FirstBoxes.Contains(Encoding.ASCII.GetString(header, 4, 4));
        }

        private static void PlaceOnFrames(Subtitle subtitle, double dblFrameRate, long lStartOffsetFrame)
        {
            if (dblFrameRate > 0)
                subtitle.FrameRate = dblFrameRate;
            foreach (Paragraph paragraph in subtitle.Paragraphs)
            {
                paragraph.properties = new List<PositionAndStyle> { new PositionAndStyle { Text = paragraph.Text } };
                if (dblFrameRate > 0)
                {
                    paragraph.StartFrame = (long)Math.Round(paragraph.StartTime.TotalMilliseconds * dblFrameRate / 1000.0) - lStartOffsetFrame;
                    paragraph.EndFrame = (long)Math.Round(paragraph.EndTime.TotalMilliseconds * dblFrameRate / 1000.0) - lStartOffsetFrame;
                    paragraph.StartTime = new TimeCode(paragraph.StartFrame * 1000.0 / dblFrameRate);
                    paragraph.EndTime = new TimeCode(paragraph.EndFrame * 1000.0 / dblFrameRate);
                }
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
