/*
 * Patches timecodes and text into an existing EBU STL file in place. Its 1024-byte GSI block is
 * followed by 128-byte TTI blocks, and each line writes fixed fields inside block LineNumber.
 * UpdateSubtitles(Subtitle) sorts paragraphs and numbers them from 0. UpdateSubtitles(List) then
 * validates and converts them through VerifyAndConvertSTLLines and overwrites only those fields,
 * leaving the rest of each block and the GSI block as they are on disk. The header array edited by
 * SetNumTTIBlocks is an in-memory copy that UpdateSubtitles does not write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Dorvorio.SubtitleEdit.Logic;
using IXVELIO;
using IXVELIO.Util;

namespace SubtitleConverter
{
    public class EBUSTL
    {
        /// <summary>
        /// Within each TTI block the start timecode sits at byte 5, the end timecode at 9 and text
        /// at 16. Since 16 + 112 = 128, the text field runs to the block's end.
        /// </summary>
        const int m_iGSIBlockSize = 1024;
        const int m_iTTIBlockSize = 128;
        const int m_iTCInOffset = 5;
        const int m_iTCOutOffset = 9;
        const int m_iTextOffset = 16;
        public static int MAX_TEXTLEN = 112;

        private string m_sFilename;
        private Byte[] m_header = new byte[m_iGSIBlockSize];
        /// <summary>
        /// Replacing the array through the setter still requires at least 243 bytes, or
        /// SetNumTTIBlocks goes out of range.
        /// </summary>
        public byte[] header
        {
            get
            {
                return m_header;
            }
            set
            {
                m_header = value;
            }
        }

        bool m_bRead = true;

        private EBUSTL()
        {

        }

        public EBUSTL(string sFilename)
        {
            m_sFilename = sFilename;
        }

        /// <summary>
        /// Writes five ASCII digits at header bytes 238–242, so 42 becomes "00042". Values over
        /// 99999 produce more digits, and only the first five are copied.
        /// </summary>
        public void SetNumTTIBlocks(int iNumBlocks)
        {
            string text = iNumBlocks.ToString("D5");
            for (int index = 0; index < 5; index++)
            {
                this.header[238 + index] = (byte)text[index];
            }
        }

        /// <summary>
        /// Stops at the first invalid line and returns null for the whole list. iErrorID is 2 when
        /// start sorts after end and 1 when the text exceeds MAX_TEXTLEN; 1 wins when both apply
        /// because it is set later.
        /// </summary>
        private List<ConvertedSTLLine> VerifyAndConvertSTLLines(List<STLLine> subtitlesList, ref int iErrorID)
        {
            bool bValid = true;
            iErrorID = 0;
            List<ConvertedSTLLine> convertedSTLLineList = new List<ConvertedSTLLine>();
            for (int index = 0; index < subtitlesList.Count & bValid; ++index)
            {
                STLLine subtitles = subtitlesList[index];
                byte[] startTimeCode = null;
                byte[] endTimeCode = null;
                // A null or malformed timecode leaves the bytes null, and UpdateSubtitles then
                // leaves that field untouched in the file.
                if (subtitles.StartTimeCode != null)
                    startTimeCode = this.ConvertTCStringToBytes(subtitles.StartTimeCode);
                if (subtitles.EndTimeCode != null)
                    endTimeCode = this.ConvertTCStringToBytes(subtitles.EndTimeCode);
                // This compares the timecode strings as text. That gives the right order only when
                // both use the same zero-padded layout. A missing start or end is not compared.
                if (subtitles.StartTimeCode != null && subtitles.EndTimeCode != null && String.Compare(subtitles.StartTimeCode, subtitles.EndTimeCode) > 0)
                {
                    bValid = false;
                    iErrorID = 2;
                }
                if (subtitles.Text.Length > EBUSTL.MAX_TEXTLEN)
                {
                    bValid = false;
                    iErrorID = 1;
                }
                if (bValid)
                {
                    ConvertedSTLLine convertedStlLine = new ConvertedSTLLine();
                    convertedStlLine.LineNumber = subtitles.LineNumber;
                    byte[] textBytes = new byte[EBUSTL.MAX_TEXTLEN];
                    
                    // Encoding.Default is the machine's default encoding, so the resulting bytes
                    // depend on system settings.
                    Encoding ASCIIEncode = Encoding.Default;
                    string sSubtitleText = subtitles.Text;

                    /* 
                     * List of accents and encodings taken from https://tech.ebu.ch/docs/tech/tech3264.pdf
                     */
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C1", "ÀÈÌÒÙàèìòù", "AEIOUaeiou");
                    // Each accented letter becomes a prefix byte followed by its base letter. For
                    // example, "é" becomes the 0xC2 prefix and then "e". The two strings in each
                    // call must line up position by position. The passes insert a stand-in for
                    // each prefix (U+E0C2 for 0xC2) and the stand-ins become the prefixes only
                    // after the last pass: in the code page a prefix byte is itself an accented
                    // letter ("Â" for 0xC2) that a later pass would replace again.
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C2", "ÁĆÉÍĹŃÓŔŚÚÝŹáćéģíĺńóŕśúýź", "ACEILNORSUYZacegilnorsuyz");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C3", "ÂĈÊĜĤÎĴÔŜÛŴŶâĉêĝĥîĵôŝûŵŷ", "ACEGHIJOSUWYaceghijosuwy");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C4", "ÃĨÑÕŨãĩñõũ", "AINOUainou");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C5", "ĀĒĪŌŪāēīōū", "AEIOUaeiou");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C6", "ĂĞŬăğŭ", "AGUagu");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C7", "ĊĖĠİŻċėġıż", "CEGIZcegiz");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0C8", "ÄËÏÖÜŸäëïöüÿ", "AEIOUYaeiouy");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0CA", "ÅŮåů", "AUau");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0CB", "ÇĢĶĻŅŖŞŢçķļņŗşţ", "CGKLNRSTcklnrst");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0CD", "ŐŰőű", "OUou");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0CE", "ĄĘĮŲąęįų", "AEIUaeiu");
                    sSubtitleText = ReplaceSpecialCharactersWithTwoByteEncoding(sSubtitleText, "\uE0CF", "ČĎĚĽŇŘŠŤŽčďěľňřšťž", "CDELNRSTZcdelnrstz");
                    for (int prefix = 0xC1; prefix <= 0xCF; ++prefix)
                        sSubtitleText = sSubtitleText.Replace(((char)(0xE000 + prefix)).ToString(), ASCIIEncode.GetString(new byte[] { (byte)prefix }));

                    byte[] sSubtitleByteData = ASCIIEncode.GetBytes(sSubtitleText);

                    for (int i = 0; i < sSubtitleByteData.Length; ++i)
                    {
                        // Runs on the encoded bytes, so any character that encodes to 0xDF is
                        // rewritten, whatever letter produced it.
                        if (sSubtitleByteData[i] == 0xDF)
                        {
                            sSubtitleByteData[i] = 0xFB;
                        }
                    }

                    // Copies sSubtitleText.Length bytes, then 705 shrinks each CR LF pair to one
                    // byte and 706 overwrites the start of textBytes with the result.
                    Buffer.BlockCopy(sSubtitleByteData, 0, textBytes, 0, sSubtitleText.Length);
                    byte[] replacedBytes = ByteArrayFuncs.Replace(textBytes.Take(sSubtitleText.Length).ToArray(), new byte[] { 0x0D, 0x0A }, new byte[] { 0x8A });
                    Buffer.BlockCopy(replacedBytes, 0, textBytes, 0, replacedBytes.Length);
                    // Pads from the end of the replaced data, overwriting leftovers from the first
                    // copy. Example: "Hi\r\nYo" is 6 characters, becomes 5 bytes, and bytes 5 to
                    // 111 are set to 143.
                    for (int i = replacedBytes.Length; i < EBUSTL.MAX_TEXTLEN; ++i)
                        textBytes[i] = 143;
                    convertedStlLine.Text = textBytes;
                    convertedStlLine.StartTimeCode = startTimeCode;
                    convertedStlLine.EndTimeCode = endTimeCode;
                    convertedSTLLineList.Add(convertedStlLine);
                }
            }
            if (bValid)
                return convertedSTLLineList;
            return null;
        }

        private string ReplaceSpecialCharactersWithTwoByteEncoding(string text, string specialCharacter, string originalCharacters, string newCharacters)
        {
            if( originalCharacters.Length != newCharacters.Length )
            {
                throw new System.ArgumentException("originalCharacters and newCharacters must have equal length");
            }

            for (int i = 0; i < newCharacters.Length; ++i)
            {
                text = text.Replace(originalCharacters[i].ToString(), specialCharacter + newCharacters[i].ToString());
            }

            return text;
        }

        /// <summary>
        /// Paragraphs with a null StartTC sort last, then those with a null EndTC; the rest sort by
        /// StartTC and EndTC strings. Line numbers follow this order, so the i-th sorted paragraph
        /// overwrites TTI block i. Example: starts "00:00:05:00", "00:00:01:00" and null go to
        /// blocks 1, 0 and 2.
        /// </summary>
        public bool UpdateSubtitles(Subtitle subtitles)
        {
            List<STLLine> subtitlesList = new List<STLLine>();
            int lineNumber = 0;
            foreach (Paragraph paragraph in subtitles.Paragraphs.OrderBy(o => o.StartTC == null).ThenBy(o => o.EndTC == null).ThenBy(o => o.StartTC).ThenBy(o => o.EndTC).ToList())
            {
                STLLine stlLine = new STLLine();
                stlLine.LineNumber = lineNumber;
                stlLine.StartTimeCode = paragraph.StartTC;
                stlLine.EndTimeCode = paragraph.EndTC;
                stlLine.Text = paragraph.Text;
                subtitlesList.Add(stlLine);
                ++lineNumber;
            }
            return this.UpdateSubtitles(subtitlesList);
        }

        /// <summary>
        /// Fills m_header from the start of the file.
        /// </summary>
        private void ReadHeader()
        {
            using (Stream input = (Stream)File.OpenRead(this.m_sFilename))
            {
                input.Read(this.m_header, 0, this.m_header.Length);
                input.Close();
            }
        }

        /// <summary>
        /// The file must already exist. File.OpenWrite does not truncate, so bytes not written here
        /// keep their values, and a seek past the end extends the file. Any exception yields false.
        /// </summary>
        public bool UpdateSubtitles(List<STLLine> subtitlesList)
        {
            bool bRetValue = true;
            try
            {
                int iErrorID = 0;
                List<ConvertedSTLLine> convertedStlLineList = this.VerifyAndConvertSTLLines(subtitlesList, ref iErrorID);
                if (convertedStlLineList == null)
                {
                    bRetValue = false;
                }
                else
                {
                    if (!File.Exists(this.m_sFilename))
                        bRetValue = false;
                    else
                    {
                        using (Stream output = (Stream)File.OpenWrite(this.m_sFilename))
                        {
                            for (int index = 0; index < convertedStlLineList.Count; ++index)
                            {
                                ConvertedSTLLine convertedStlLine = convertedStlLineList[index];
                                // Example: LineNumber 3 gives 1024 + 3 × 128 = 1408, so the start
                                // timecode goes at 1413, the end timecode at 1417 and the text at
                                // 1424.
                                long offset = (long)(m_iGSIBlockSize + convertedStlLine.LineNumber * m_iTTIBlockSize);
                                if (convertedStlLine.StartTimeCode != null)
                                {
                                    output.Seek(offset + m_iTCInOffset, SeekOrigin.Begin);
                                    // Writes four bytes, one per field of the timecode string.
                                    output.Write(convertedStlLine.StartTimeCode, 0, 4);
                                }
                                if (convertedStlLine.EndTimeCode != null)
                                {
                                    output.Seek(offset + m_iTCOutOffset, SeekOrigin.Begin);
                                    output.Write(convertedStlLine.EndTimeCode, 0, 4);
                                }
                                output.Seek(offset + m_iTextOffset, SeekOrigin.Begin);
                                output.Write(convertedStlLine.Text, 0, EBUSTL.MAX_TEXTLEN);
                            }
                            output.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                bRetValue = false;
            }
            return bRetValue;
        }

        /// <summary>
        /// Needs exactly four fields separated by ';' or ':', each parsing as 0–255. "10:00:01;12"
        /// gives {10, 0, 1, 12}; anything else gives null.
        /// </summary>
        private byte[] ConvertTCStringToBytes(string sTC)
        {
            byte[] timeCodeBytes = new byte[4];
            string[] tokens = sTC.Split(new char[2] { ';', ':' });
            if (tokens.Length != 4)
                return null;
            bool bValid = true;
            for (int index = 0; index < tokens.Length & bValid; ++index)
            {
                byte result;
                if (byte.TryParse(tokens[index], out result))
                    timeCodeBytes[index] = result;
                else
                    bValid = false;
            }
            if (bValid)
                return timeCodeBytes;
            return null;
        }
    }

    /// <summary>
    /// Text is always MAX_TEXTLEN bytes as built; each timecode is four bytes or null.
    /// </summary>
    class ConvertedSTLLine
    {
        public int LineNumber { get; set; }

        public byte[] StartTimeCode { get; set; }

        public byte[] EndTimeCode { get; set; }

        public byte[] Text { get; set; }
    }

    /// <summary>
    /// LineNumber selects the TTI block to overwrite; timecodes are kept as strings until
    /// ConvertTCStringToBytes runs.
    /// </summary>
    public class STLLine
    {
        public int LineNumber { get; set; }

        public string StartTimeCode { get; set; }

        public string EndTimeCode { get; set; }

        public string Text { get; set; }
    }
}
