using System;
using System.IO;
using System.Collections.Generic;
using System.Text;


using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;


//   FORMAT NOTES
//
//  Frame Based (can be frame converted to time code HH:MM:SS:FF) 
//  Simple Frame counts
// 
// Number of characters per line - 27 first line 24 second line
// Number of lines per Caption event - 2 lines
//  

// NORMAL
//IN/OUT :<--------CAP1--------><--------CAP2-------><---Line 1,2-----------------> 
//00003185/00003354      1800180016202340 ＜情報＞　消防救急デジタル無線
//00003270/00003439      16001750154017501439211859153424 午後0時24分　蔵王町宮6番地先で
//                       25002540270029506290634066106910 車両同士の事故

//SPLIT LINE 1
//---------------In/Out--<--CAP1--><--CAP2---><--Line 1,2------------->
//00003185/00003439      180016502340215825342860317034733767 ＜消防救急デジタル無線＞　
//                       39964209442948504270     午後0時24分　
//                       45404810370353505690     蔵王町宮6番地
//                       60106500695071007530     先で
//                       71407540713274057450     車両同
//                       80068328868081608200     士の



namespace SubtitleConverter.Converters.VideotronCap
{
    /// <summary>
    /// Reads the Shift-JIS caption file. The first two lines are a header, and each later line is
    /// either a timed entry or a continuation of the previous caption's text.
    /// </summary>
    public class VideotronCap
    {
        private List<SubtitleProperties> properties = new List<SubtitleProperties>();

        private Subtitle m_subtitle = new Subtitle();
        Paragraph prevParagraph;



        /// <summary>
        /// Returns null if the header lines are missing. Any exception during reading is swallowed,
        /// and the paragraphs parsed up to that point are returned.
        /// </summary>
        public Subtitle Decode(string sFilename)
        {

            m_subtitle = new Subtitle();
            // A Unicode font is set so that the Japanese text can be rendered.
            m_subtitle.FontFamily = "Arial Unicode MS"; //let's set a Unicode to be sure.
          
            m_subtitle.FileName2 = sFilename;
            m_subtitle.FriendlyName2 = "Videotron Lambda CAP";
            m_subtitle.UseTimeCode = false;
            m_subtitle.SetFormat(new UnknownSubtitle1());

            try
            {
                // Shift-JIS is required because the caption text is Japanese.
                using (TextReader tr = new StreamReader(sFilename, Encoding.GetEncoding("shift-jis")))
                {

                    // skip the first line
                    string sLine = tr.ReadLine();  //First Line is the version (this is fixed and we just need to Skip it)
                    

                    if (sLine == null)
                        return null;

                    // skip the second line
                    sLine = tr.ReadLine(); //Title of File (this is fixed, we just need to Skip it as well)
                    if (sLine == null)
                        return null;

                    // read the rest   CAP File content (starts at line 3)
                    while ((sLine = tr.ReadLine()) != null)
                    {
                        if (sLine != null)
                            ProcessLine(sLine);
                    }

                }
            }
            catch (Exception)
            {
            }


            return m_subtitle;
        }

        /// <summary>
        /// Expects exactly eight digits and splits them into pairs, for example "00003185" becomes
        /// "00:00:31:85". Any other length yields null, which makes the caller drop the line.
        /// </summary>
        private string ConvertCAPTimecodes(string sCAPTimecode)
        {
            if (sCAPTimecode.Length != 8)
                return null;

            return sCAPTimecode.Substring(0, 2) + ":" + sCAPTimecode.Substring(2, 2) + ":"
                + sCAPTimecode.Substring(4, 2) + ":" + sCAPTimecode.Substring(6, 2);
        }

        private Paragraph ProcessLine(string sLine)
        {

            var p = CreateParagraph();
            
            // Splits into at most three parts, so the caption text in the last part keeps its
            // inner spaces. Empty entries are removed, which means leading indentation does not
            // create a part.
            var m_components = sLine.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);

            if (m_components != null && m_components.Length == 3)
            {
                // Get Start and iEnd Time

                string[] m_StartAndEndTimeComponents = m_components[0].Split('/');
               
                // When the first field does not split into exactly two parts on '/', the whole
                // line, with its leading blanks removed, is appended as a new line to the last
                // text of the previous paragraph.
                if (m_StartAndEndTimeComponents == null || m_StartAndEndTimeComponents.Length != 2)
                {
                    //bad time code format.
                    if (prevParagraph != null && prevParagraph.properties != null)
                    {

                        // Append to previous text if possible (multiline)
                        var pLast = prevParagraph.properties[prevParagraph.properties.Count - 1];
                        pLast.Text += "\r\n" + sLine.TrimStart();
                    }
                    return null;
                }


                var sStartTimeCode = ConvertCAPTimecodes(m_StartAndEndTimeComponents[0]);
                var sEndTimeCode   = ConvertCAPTimecodes(m_StartAndEndTimeComponents[1]);

                if (sStartTimeCode != null && sEndTimeCode != null)
                {
                    p.StartTC = sStartTimeCode;
                    p.EndTC = sEndTimeCode;
                    // A new paragraph has exactly one style entry, created by CreateParagraph, so
                    // index 0 is always present here.
                    p.properties[0].Text = m_components[2];

                    m_subtitle.Paragraphs.Add(p);
                }
                else
                {
                    //bad time code format.
                    return null;
                }
            }
            else if (m_components != null && (m_components.Length == 1 || m_components.Length == 2))
            {
                // A line with one or two fields continues the most recently added paragraph, and its
                // last field is the text. If no paragraph has been added yet, the line is dropped.
                if (m_subtitle.Paragraphs.Count > 0)
                {
                    // Append to previous text if possible (multiline)
                    PositionAndStyle pLast = m_subtitle.Paragraphs[m_subtitle.Paragraphs.Count - 1].properties[0];
                    pLast.Text += "\r\n" + m_components[m_components.Length - 1];
                    // prevParagraph stays on the paragraph that was added, so a later
                    // continuation line with more fields is appended to it too.
                    return null;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            // prevParagraph is used as the target for later continuation lines.
            prevParagraph = p;
            return p;
        }

        /// <summary>
        /// Every paragraph starts with one default style entry, because the lines in this format
        /// carry no style.
        /// </summary>
        Paragraph CreateParagraph()
        {
            Paragraph p = new Paragraph();
            PositionAndStyle posAndStyle = new PositionAndStyle();
            p.properties = new List<PositionAndStyle>();
            p.properties.Add(posAndStyle);

            return p;
        }

    }
}
