/*
http://www.spruce.co.uk/file%20formats.htm
*/

using System;
using System.Collections.Generic;
using System.Drawing;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using Dorvorio.SubtitleEdit.Logic;
using IXVELIO.Util;

namespace SubtitleConverter.Converters.SpruceSTL
{
    /// <summary>
    /// Turns a Spruce STL text file into a Subtitle. Decode feeds each line to ProcessLine, which
    /// treats name=value lines as commands that update the running style and flags, and
    /// comma-separated lines starting with two time codes as captions that take a snapshot of that
    /// style. A command therefore affects only captions that come after it in the file.
    /// </summary>
    public class SpruceSTL
    {
        public Dictionary<String, String> controlCommands = new Dictionary<String, String>();

        /// <summary>
        /// Replaced with a new object on every Decode call, so a Subtitle returned earlier is not
        /// changed by a later decode.
        /// </summary>
        private Subtitle m_subtitle = new Subtitle();

        /// <summary>
        /// Each control code is exactly two characters long, and HandleEmbeddedControlChars relies
        /// on that when it skips past the code with n + 2.
        /// </summary>
        const string m_sBoldControlCode = "^B";
        const string m_sItalicControlCode = "^I";
        const string m_sUnderlineControlCode = "^U";

        /// <summary>
        /// All names are lower case because ProcessCommand lower-cases and trims the incoming name
        /// before matching, so "$FontName" and "$FONTNAME " both match FontName.
        /// </summary>
        class command
        {
            public const string FontName = "$fontname";
            public const string FontSize = "$fontsize";
            public const string Bold = "$bold";
            public const string Underlined = "$underlined";
            public const string Italic = "$italic";
            public const string HorzAlign = "$horzalign";
            public const string VertAlign = "$vertalign";
            public const string XOffset = "$xoffset";
            public const string YOffset ="$yoffset";
            public const string ColorIndex1 = "$colorindex1";
            public const string ColorIndex2 ="$colorindex2";
            public const string ColorIndex3 ="$colorindex3";
            public const string ColorIndex4 = "$colorindex4";
            public const string Contrast1 = "$contrast1";
            public const string Contrast2 = "$contrast2";
            public const string Contrast3 = "$contrast3";
            public const string Contrast4 = "$contrast4";
            public const string ForceDisplay = "$forcedisplay";
            public const string FadeIn = "$fadein";
            public const string FadeOut = "$fadeout";
            public const string TapeOffset = "$tapeoffset";
            public const string SetFilePathToken = "$setfilepathtoken";
            public const string SetWipeColor1 = "$setwipecolor1";
            public const string SetWipeColor2 = "$setwipecolor2";
            public const string SetWipeColor3 = "$setwipecolor3";
            public const string SetWipeColor4 = "$setwipecolor4";
            public const string WipeTextColor = "$wipetextcolor";
            public const string WipeOutline1Color = "$wipeoutline1color";
            public const string WipeOutline2Color = "$wipeoutline2color";
            public const string WipeBackgroundColor = "$wipebackgroundcolor";
            public const string WipeTextContrast = "$wipetextcontrast";
            public const string WipeOutline1Contrast = "$wipeoutline1contrast";
            public const string WipeOutline2Contrast = "$wipeoutline2contrast";
        }
        /// <summary>
        /// Paragraph most recently created by NewParagraph; it is cleared at the start of each
        /// Decode.
        /// </summary>
        Paragraph m_prevParagraph;
        /// <summary>
        /// Running style: command lines change it, and each new caption copies it, so a caption
        /// uses the settings in force when its line is read.
        /// </summary>
        PositionAndStyle m_CurrentStyle;
        /// <summary>
        /// These flags are not part of the style; they persist until a later command changes them
        /// and are applied as tags around the whole caption text.
        /// </summary>
        bool m_bBold;
        bool m_bItalic;
        bool m_bUnderline;


        /// <summary>
        /// Colour indexes from $colorindex3 and $colorindex4 select from these 16 entries: 0 is
        /// black, 2 white and 3 red, and 15 is also white.
        /// </summary>
        Color[] colourMap = { Color.Black,
                              Color.FromArgb(32, 32, 32),
                              Color.White,
                              Color.Red,
                              Color.Gray,
                              Color.Silver,
                              Color.Aqua,
                              Color.Fuchsia,
                              Color.Yellow,
                              Color.Navy,
                              Color.Green,
                              Color.Maroon,
                              Color.Teal,
                              Color.Purple,
                              Color.Olive,
                              Color.White };

        /// <summary>
        /// Resets the subtitle, the style and the flags on every call, so one instance can decode
        /// several files in turn. If the file cannot be opened, the result still has its header
        /// settings but no paragraphs.
        /// </summary>
        public Subtitle Decode(string sFilename)
        {
            m_subtitle = new Subtitle();
            m_subtitle.UseSafeArea = true;
            m_subtitle.FileName2 = sFilename;
            m_subtitle.FriendlyName2 = "Spruce STL";
            m_subtitle.UseTimeCode = true;
            m_subtitle.SetFormat(new UnknownSubtitle1());
            m_subtitle.TimeRepresentedInTCFormat = true;

            m_prevParagraph = null;
            // Default style for the whole file until commands change it: positions are measured as
            // percentages, and captions are shown pop-on.
            m_CurrentStyle = new PositionAndStyle();
            m_CurrentStyle.PositioningMeasurementUnit = (int)PositionAndStyle.POSITION_UNIT.POSITION_UNIT_PERCENTAGE;
            m_CurrentStyle.fontUnitOfMeasurement = "2";
            m_CurrentStyle.DisplayFormat = "Pop On";

            m_bBold = false;
            m_bItalic = false;
            m_bUnderline = false;


            TextFileReader tfReader = new TextFileReader(sFilename);
            if (tfReader.OpenFile())
            {
                String sLine;
                // Lines are processed strictly in file order, which matters because a command line
                // changes the style only for the captions that follow it.
                for (;;)
                {
                    sLine = tfReader.ReadNextLine();
                    if (sLine == null)
                        break;

                    ProcessLine(sLine);
                }
            }

            return m_subtitle;
        }

        /// <summary>
        /// Creates a paragraph with exactly one PositionAndStyle, which is why the caller can take
        /// the last entry as the caption's style.
        /// </summary>
        Paragraph NewParagraph()
        {
            Paragraph p = new Paragraph();
            m_prevParagraph = p;
            // Uses the object returned by Clone instead of m_CurrentStyle itself, because later
            // command lines keep changing m_CurrentStyle.
            PositionAndStyle posAndStyle = (PositionAndStyle)m_CurrentStyle.Clone();
            p.properties = new List<PositionAndStyle>();
            p.properties.Add(posAndStyle);

            return p;
        }

        /// <summary>
        /// Applies one command to m_CurrentStyle or to the format flags.
        /// </summary>
        private void ProcessCommand(string sCommand, string sCommandValue)
        {
            // The value is only trimmed, so a font name keeps its case; keyword values are
            // compared through the lower-case copy.
            string sValue = sCommandValue.Trim();
            string sLower = sValue.ToLower();

            // Names that match no case leave all state unchanged.
            switch (sCommand.Trim().ToLower())
            {
                case command.FontName:
                    {
                        m_CurrentStyle.font_family = sValue;
                        break;
                    }
                case command.FontSize:
                    {
                        int sz;
                        // A value that is not an integer, such as "12pt", leaves the previous size
                        // in place.
                        if (int.TryParse(sValue, out sz))
                        {
                            m_CurrentStyle.font_size = sz;
                        }
                        break;
                    }
                case command.Bold:
                    {
                        // Any value other than "true" in any case, including "yes" or "1", clears
                        // the flag; the same applies to underline and italic.
                        if (sLower == "true")
                        {
                            m_bBold = true;
                        }
                        else
                        {
                            m_bBold = false;
                        }
                        break;
                    }
                case command.Underlined:
                    {
                        if (sLower == "true")
                        {
                            m_bUnderline = true;
                        }
                        else
                        {
                            m_bUnderline = false;
                        }
                        break;
                    }
                case command.Italic:
                    {
                        if (sLower == "true")
                        {
                            m_bItalic = true;
                        }
                        else
                        {
                            m_bItalic = false;
                        }
                        break;
                    }
                case command.HorzAlign:
                    {
                        // Maps left to 1, right to 2 and center to 0; any other word leaves the
                        // alignment unchanged.
                        if (sLower == "left")
                        {
                            m_CurrentStyle.Justify = 1;
                        }
                        else if (sLower == "right")
                        {
                            m_CurrentStyle.Justify = 2;
                        }
                        else if (sLower == "center")
                        {
                            m_CurrentStyle.Justify = 0;
                        }
                        break;
                    }
                case command.VertAlign:
                    {
                        // Maps top to 1, bottom to 2 and center to 0; any other word keeps the
                        // previous value.
                        if (sLower == "top")
                        {
                            m_CurrentStyle.VerticalAlign = 1;
                        }
                        else if (sLower == "bottom")
                        {
                            m_CurrentStyle.VerticalAlign = 2;
                        }
                        else if (sLower == "center")
                        {
                            m_CurrentStyle.VerticalAlign = 0;
                        }
                        break;
                    }
                case command.XOffset:
                    {
                        int x;
                        // The offsets are stored as given; since Decode sets percentage units,
                        // "$xoffset = 10" gives X = 10.
                        if (int.TryParse(sValue, out x))
                        {
                            m_CurrentStyle.X = x;
                        }
                        break;
                    }
                case command.YOffset:
                    {
                        int y;
                        if (int.TryParse(sValue, out y))
                        {
                            m_CurrentStyle.Y = y;
                        }
                        break;
                    }
                case command.ColorIndex1:
                    {
                        break;
                    }
                case command.ColorIndex2:
                    {
                        break;
                    }
                case command.ColorIndex3:
                    {
                        int nCol;
                        // The index selects an entry from colourMap, for example 3 gives red; 16
                        // or more, or a non-number, keeps the current colour.
                        if (int.TryParse(sValue, out nCol))
                        {
                            if (nCol < colourMap.Length)
                                m_CurrentStyle.ForeColor = colourMap[nCol];
                        }
                        break;
                    }
                case command.ColorIndex4:
                    {
                        int nCol;
                        if (int.TryParse(sValue, out nCol))
                        {
                            if (nCol < colourMap.Length)
                                m_CurrentStyle.background_colour = colourMap[nCol];
                        }
                        break;
                    }
                case command.Contrast1:
                    {
                        break;
                    }
                case command.Contrast2:
                    {
                        break;
                    }
                case command.Contrast3:
                    {
                        break;
                    }
                case command.Contrast4:
                    {
                        break;
                    }
                case command.ForceDisplay:
                    {
                        break;
                    }
                case command.FadeIn:
                    {
                        break;
                    }
                case command.FadeOut:
                    {
                        break;
                    }
                case command.TapeOffset:
                    {
                        break;
                    }
                case command.SetFilePathToken:
                    {
                        break;
                    }
                case command.SetWipeColor1:
                    {
                        break;
                    }
                case command.SetWipeColor2:
                    {
                        break;
                    }
                case command.SetWipeColor3:
                    {
                        break;
                    }
                case command.SetWipeColor4:
                    {
                        break;
                    }
                case command.WipeTextColor:
                    {
                        break;
                    }
                case command.WipeOutline1Color:
                    {
                        break;
                    }
                case command.WipeOutline2Color:
                    {
                        break;
                    }
                case command.WipeTextContrast:
                    {
                        break;
                    }
                case command.WipeOutline1Contrast:
                    {
                        break;
                    }
                case command.WipeOutline2Contrast:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Turns the first occurrence of each control code into an opening tag, appends the closing
        /// tag at the very end, and then removes every later occurrence of that code. For example,
        /// "a^Bbc^Bd" becomes "a&lt;b&gt;bc^Bd&lt;/b&gt;" and then "a&lt;b&gt;bcd&lt;/b&gt;", so a
        /// second ^B does not end the bold.
        /// </summary>
        private string HandleEmbeddedControlChars(string sText)
        {
            string sRes = sText;

            // Handle embedded Bold control char

            int n = sRes.IndexOf(m_sBoldControlCode);
            if (n > -1)
            {
                sRes = sRes.Substring(0, n) + "<b>" + sRes.Substring(n + 2) + "</b>";
                sRes = sRes.Replace(m_sBoldControlCode, "");
            }

            // Handle embedded Italic control char

            n = sRes.IndexOf(m_sItalicControlCode);
            if (n > -1)
            {
                sRes = sRes.Substring(0, n) + "<i>" + sRes.Substring(n + 2) + "</i>";
                sRes = sRes.Replace(m_sItalicControlCode, "");
            }

            // Handle embedded Underline control char

            n = sRes.IndexOf(m_sUnderlineControlCode);
            if (n > -1)
            {
                sRes = sRes.Substring(0, n) + "<u>" + sRes.Substring(n + 2) + "</u>";
                sRes = sRes.Replace(m_sUnderlineControlCode, "");
            }
            return sRes;
        }

        private bool ProcessTimeAndText(string[] sComponents)
        {
            // A caption needs the start time, the end time and the text.
            if (sComponents.Length < 3)
                return false;
            // Lines whose first two fields are not time codes are not treated as captions, even
            // when they contain commas.
            if (VideoMaths.IsTimeCode(sComponents[0]) && VideoMaths.IsTimeCode(sComponents[1]))
            {
                String sCaption = sComponents[2];
                // "|" marks a line break inside the caption text.
                sCaption = sCaption.Replace("|", "\r\n");

                // When called from ProcessLine, the array already has exactly three elements,
                // because ProcessLine has joined any extra fields into the text.
                if (sComponents.Length > 3)
                {
                    for (int n = 3; n < sComponents.Length; n++)
                        sCaption += "," + sComponents[n];
                }

                Paragraph p = NewParagraph();
                if ((p != null)&&(p.properties != null))
                {
                    p.StartTC = sComponents[0];
                    p.EndTC = sComponents[1];

                    int nNumCaptions = p.properties.Count;
                    // NewParagraph always adds one style entry, so this takes that entry; it is
                    // the caption's copy of the running style.
                    if (nNumCaptions > 0)
                    {
                        PositionAndStyle posAndStyle = p.properties[nNumCaptions - 1];
                        // Tags nest in a fixed order, with bold innermost and underline outermost:
                        // with all three flags set, "Hi" becomes "<u><i><b>Hi</b></i></u>".
                        if (m_bBold)
                            sCaption = "<b>" + sCaption + "</b>";
                        if (m_bItalic)
                            sCaption = "<i>" + sCaption + "</i>";
                        if (m_bUnderline)
                            sCaption = "<u>" + sCaption + "</u>";

                        // Runs after the whole-caption tags, so tags from embedded codes sit
                        // inside them and their closing tags come just before the outer ones.
                        sCaption = HandleEmbeddedControlChars(sCaption);

                        posAndStyle.Text = sCaption;

                        // A paragraph is added only when both time codes are valid; otherwise the
                        // new paragraph is dropped.
                        m_subtitle.Paragraphs.Add(p);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A line can be handled both as a command and as a caption: the two checks are
        /// independent, and both run on the trimmed line.
        /// </summary>
        private void ProcessLine(string sLine)
        {
            if(sLine == null)
            {
                return;
            }
            string[] sComponents;	
            string sLineTrimmed = sLine.Trim();
            if(string.IsNullOrEmpty(sLineTrimmed))
            {
                return;
            }
            // Only lines with exactly one "=" are commands; "$fontname = Arial" gives the name
            // "$fontname " and the value " Arial", which ProcessCommand trims. A value that itself
            // contains "=" makes the line be ignored as a command.
            sComponents = sLineTrimmed.Split('=');
            if (sComponents.Length == 2)
            {
                ProcessCommand(sComponents[0], sComponents[1]);
            }
            // More than two commas are needed because the text follows the second comma.
            // "00:00:01:00,00:00:02:00,Hello, world" splits into four parts.
            sComponents = sLineTrimmed.Split(',');
            if (sComponents.Length > 2)
            {
                if (sComponents.Length > 3)
                {
                    // Joins the split text back together, so the example becomes the three parts
                    // start, end and "Hello, world", and every "|" in the text is later replaced.
                    for (int n = 3; n < sComponents.Length; n++)
                        sComponents[2] += "," + sComponents[n];
                    System.Array.Resize<string>(ref sComponents, 3);
                }
                ProcessTimeAndText(sComponents);
            }
        }
    }
}
