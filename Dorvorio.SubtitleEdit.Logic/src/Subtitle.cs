using System.Collections.Generic;
using System.Drawing;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;

namespace Dorvorio.SubtitleEdit.Logic
{
    /// <summary>
    /// One subtitle track: its paragraphs and the track-wide settings Iris writes to an AST
    /// track header. The defaults are those an AST track gets when its source sets nothing:
    /// Arial Unicode MS, size 100 in normal units, white on opaque black, a 32 by 15 grid and the
    /// safe area on.
    /// </summary>
    public partial class Subtitle
    {
        /// <summary>What the track holds, written as the AST "Graphics=" value.</summary>
        public enum SUBTITLE_TYPE
        {
            Unknown,
            Text,
            Graphics,
            Type4x7Subtitle,
            FontX,
        }

        public List<Paragraph> Paragraphs { get; set; }

        /// <summary>The format the subtitle was read as (see SetFormat).</summary>
        public SubtitleFormat OriginalFormat { get; private set; }

        public string FileName2 { get; set; }
        public string FriendlyName2 { get; set; }
        public string Language { get; set; }

        public double? FrameRate { get; set; }
        public bool UseTimeCode { get; set; }
        public bool TimeRepresentedInTCFormat { get; set; }

        public int SubtitleType { get; set; }
        public int MaxCols { get; set; }
        public int MaxRows { get; set; }
        public bool UseGrid { get; set; }
        public bool UseSafeArea { get; set; }

        public string FontFamily { get; set; }
        public string FontFile { get; set; }
        public int FontSize { get; set; }
        public int FontSizeUnitMeasurement { get; set; }
        public double FontSizeRatioOfScreenHeight { get; set; }
        public Color FontColor { get; set; }
        public Color BackColor { get; set; }
        public bool Bold { get; set; }
        public bool Italics { get; set; }
        public bool Underlined { get; set; }

        /// <summary>The colour that image subtitles use for transparency.</summary>
        public Color colorKey { get; set; }

        public bool EncryptedDCP { get; set; }
        public string EncryptedKey { get; set; }

        /// <summary>The track's short language code (from its m3u8 or container entry).</summary>
        public string shortLang { get; set; }
        public bool forced { get; set; }
        public bool isDefault { get; set; }
        /// <summary>The track's index among the asset's subtitle tracks.</summary>
        public int trackIndex { get; set; }
        /// <summary>The track's user defined metadata, as JSON.</summary>
        public string userDefinedMetaData { get; set; }

        /// <summary>Problems met while reading; reading goes on after each.</summary>
        public List<string> Errors { get; set; }

        public Subtitle()
        {
            Paragraphs = new List<Paragraph>();
            Errors = new List<string>();
            FileName2 = "";
            FriendlyName2 = "";
            FontFamily = "Arial Unicode MS";
            FontSize = 100;
            FontSizeUnitMeasurement = Toolbox.SizeUnitMeasurement.Normal;
            FontColor = Color.White;
            BackColor = Color.Black;
            colorKey = Color.Black;
            MaxCols = 32;
            MaxRows = 15;
            UseSafeArea = true;
            SubtitleType = (int)SUBTITLE_TYPE.Text;
        }

        /// <summary>Records the format the subtitle was read as.</summary>
        public void SetFormat(SubtitleFormat format)
        {
            OriginalFormat = format;
        }
    }
}
