using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Captions_Decoder;
using IXVELIO.Util;
using SubtitleConverter;
using SubtitleConverter.Converters;

namespace TeletextDecoder
{
    /// <summary>
    /// Decodes Teletext (WST) carried as ETSI EN 300 472 data units: data_unit_id 0x02 or 0x03,
    /// data_unit_length 0x2C, a line byte, the framing code and 42 bytes of packet address and
    /// data, each byte sent least significant bit first. A page header (packet 0) closes the
    /// page its magazine was showing and starts the next one; rows 1 to 24 fill it. A closed page
    /// with text becomes one AST entry, per page number (magazine * 100 + tens * 10 + units).
    /// </summary>
    public class TeletextAncillaryDecoder
    {
        private const byte FRAMING_CODE = 0xE4;
        private const int DATA_UNIT_LENGTH = 0x2C;

        private readonly Dictionary<int, ASTSubtitle> pageSubtitles = new Dictionary<int, ASTSubtitle>();
        private readonly List<ASTSubtitleProperty> realTimeProperties = new List<ASTSubtitleProperty>();

        // Per magazine: the page being received, its rows and the time its header came.
        private readonly int[] magazinePage = new int[8];
        private readonly string[][] magazineRows = new string[8][];
        private readonly string[] magazineStartTime = new string[8];

        private int iRealTimePage = -1;
        private int iID = 0;
        private string sLastTime;

        public TeletextAncillaryDecoder()
        {
            Reset();
        }

        public void Reset()
        {
            pageSubtitles.Clear();
            realTimeProperties.Clear();
            for (int i = 0; i < 8; i++)
            {
                magazinePage[i] = -1;
                magazineRows[i] = new string[25];
                magazineStartTime[i] = null;
            }
            iID = 0;
            sLastTime = null;
        }

        public void DecodeTeletextPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, int iPageNumber)
        {
            iRealTimePage = iPageNumber;
            string sTime = VideoMaths.GetTimeFromFrame(iFrameNumber, dblFrameRate, true, '.');
            sLastTime = sTime;

            for (int i = 0; i + 2 + DATA_UNIT_LENGTH <= pkt.Length;)
            {
                int iDataUnitID = pkt[i];
                int iLength = pkt[i + 1];
                if ((iDataUnitID == 0x02 || iDataUnitID == 0x03) && iLength == DATA_UNIT_LENGTH && pkt[i + 3] == FRAMING_CODE)
                {
                    byte[] line = new byte[42];
                    for (int j = 0; j < 42; j++)
                        line[j] = Helper.ReverseBits(pkt[i + 4 + j]);
                    DecodeLine(line, sTime);
                }
                i += 2 + iLength;
            }
        }

        private void DecodeLine(byte[] line, string sTime)
        {
            int iAddress = Hamming84(line[0]) | (Hamming84(line[1]) << 4);
            int iMagazine = iAddress & 0x07;
            int iPacket = iAddress >> 3;

            if (iPacket == 0)
            {
                ClosePage(iMagazine, sTime);
                int iUnits = Hamming84(line[2]);
                int iTens = Hamming84(line[3]);
                // Units or tens above 9 (e.g. the time-filling header 0xFF) name no page.
                if (iUnits > 9 || iTens > 9)
                    return;
                magazinePage[iMagazine] = (iMagazine == 0 ? 8 : iMagazine) * 100 + iTens * 10 + iUnits;
                magazineStartTime[iMagazine] = sTime;
            }
            else if (iPacket <= 24 && magazinePage[iMagazine] != -1)
            {
                StringBuilder sb = new StringBuilder();
                for (int j = 2; j < 42; j++)
                {
                    // Odd parity is dropped; spacing attributes (colours, boxes) show as spaces.
                    char c = (char)(line[j] & 0x7F);
                    sb.Append(c < 0x20 ? ' ' : c);
                }
                magazineRows[iMagazine][iPacket] = sb.ToString().Trim();
            }
        }

        /// <summary>
        /// The rows of the magazine's page, top to bottom, become an entry from its header's time
        /// to sTime.
        /// </summary>
        private void ClosePage(int iMagazine, string sTime)
        {
            int iPage = magazinePage[iMagazine];
            if (iPage != -1)
            {
                string sText = string.Join("\r\n", magazineRows[iMagazine].Where(r => !string.IsNullOrEmpty(r)));
                if (sText.Length > 0)
                {
                    ASTSubtitleProperty property = new ASTSubtitleProperty();
                    property.ID = iID++;
                    property.Format = ASTSubtitleProperty.SubtitleType.Teletext;
                    property.Text = sText;
                    property.BeginTime = magazineStartTime[iMagazine];
                    property.EndTime = sTime;

                    if (!pageSubtitles.ContainsKey(iPage))
                        pageSubtitles[iPage] = new ASTSubtitle() { MaxCols = 40, MaxRows = 24 };
                    pageSubtitles[iPage].properties.Add(property);
                    if (iPage == iRealTimePage)
                        realTimeProperties.Add(property);
                }
            }
            magazinePage[iMagazine] = -1;
            magazineRows[iMagazine] = new string[25];
        }

        /// <summary>
        /// The entries of the requested page closed since the last call, as AST text.
        /// </summary>
        public string GetRealTimeASTData()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ASTSubtitleProperty property in realTimeProperties)
                sb.Append(ASTFileWriter.WriteCaptionAsString(property, true));
            realTimeProperties.Clear();
            return sb.ToString();
        }

        public bool HasASTProperties()
        {
            return pageSubtitles.Count > 0 || magazineRows.Any(rows => rows.Any(r => !string.IsNullOrEmpty(r)));
        }

        /// <summary>
        /// Pages still showing end at the last packet's time; each page goes to
        /// Teletext[page].ast in sFolder, beside TrackTypeName.txt.
        /// </summary>
        public void WriteASTProperties(string sFolder, string sTrackTypeName)
        {
            for (int i = 0; i < 8; i++)
                ClosePage(i, sLastTime);

            if (!Directory.Exists(sFolder))
                Directory.CreateDirectory(sFolder);

            if (sTrackTypeName != null)
                File.WriteAllText(Path.Combine(sFolder, "TrackTypeName.txt"), sTrackTypeName);

            foreach (var page in pageSubtitles)
            {
                new ASTFileWriter(Path.Combine(sFolder, "Teletext" + page.Key + ".ast")).ConvertToAST(page.Value, 0, true);
            }
        }

        private static int Hamming84(byte b)
        {
            // Data bits sit at bits 1, 3, 5 and 7; the others are protection bits.
            return ((b >> 1) & 1) | (((b >> 3) & 1) << 1) | (((b >> 5) & 1) << 2) | (((b >> 7) & 1) << 3);
        }
    }
}
