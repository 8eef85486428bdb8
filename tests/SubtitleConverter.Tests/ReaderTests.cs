using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Dorvorio.SubtitleEdit.Logic;
using SubtitleConverter.Converters;
using SubtitleConverter.Converters.son;
using Xunit;

namespace SubtitleConverter.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void DCinemaSubtitleReelReadsTimesTextAndLanguage()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                    "<SubtitleReel xmlns=\"http://www.smpte-ra.org/schemas/428-7/2010/DCST\">\n" +
                    "<Id>urn:uuid:00000000-0000-0000-0000-000000000001</Id><Language>en</Language>\n" +
                    "<EditRate>24 1</EditRate><TimeCodeRate>24</TimeCodeRate>\n" +
                    "<SubtitleList><Font ID=\"f1\" Size=\"42\" Color=\"FFFFFF00\">\n" +
                    "<Subtitle SpotNumber=\"1\" TimeIn=\"00:00:01:00\" TimeOut=\"00:00:02:12\" FadeUpTime=\"00:00:00:00\" FadeDownTime=\"00:00:00:00\">\n" +
                    "<Text Valign=\"bottom\" Vposition=\"10\" Halign=\"center\">Hello cinema</Text></Subtitle>\n" +
                    "</Font></SubtitleList></SubtitleReel>\n");

                Subtitle s = new Converters.SMPTE.SMPTE4287().Decode(file);

                Paragraph p = Assert.Single(s.Paragraphs);
                Assert.Equal(1000, p.StartTime.TotalMilliseconds);
                Assert.Equal(2500, p.EndTime.TotalMilliseconds);
                // A colour other than the default white is kept as an fg tag around the text.
                Assert.Equal("<fg(255,255,0)>Hello cinema</fg>", Assert.Single(p.properties).Text);
                Assert.Equal("en", s.Language);
                Assert.Equal("SMPTE428-7 Digital Cinema", s.FriendlyName2);
            }
        }

        [Fact]
        public void DCinemaFontWithoutIdAndRightToLeftTextAreRead()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                    "<SubtitleReel xmlns=\"http://www.smpte-ra.org/schemas/428-7/2010/DCST\">\n" +
                    "<Id>urn:uuid:00000000-0000-0000-0000-000000000002</Id><Language>he</Language>\n" +
                    "<EditRate>24 1</EditRate><TimeCodeRate>24</TimeCodeRate>\n" +
                    "<SubtitleList><Font Size=\"42\">\n" +
                    "<Subtitle SpotNumber=\"1\" TimeIn=\"00:00:01:00\" TimeOut=\"00:00:02:12\" FadeUpTime=\"00:00:00:00\" FadeDownTime=\"00:00:00:00\">\n" +
                    "<Text Valign=\"bottom\" Vposition=\"10\" Direction=\"rtl\">a &amp; b</Text></Subtitle>\n" +
                    "</Font></SubtitleList></SubtitleReel>\n");

                Subtitle s = new Converters.SMPTE.SMPTE4287().Decode(file);

                Paragraph p = Assert.Single(s.Paragraphs);
                Assert.Equal("<fg(255,255,255)>b & a</fg>", Assert.Single(p.properties).Text);
            }
        }

        [Fact]
        public void SccPopOnCaptionRunsFromDisplayToErase()
        {
            using (var dir = new TempFolder())
            {
                // RCL, PAC row 15, "HELLO", EOC at 1 s; EDM at 3 s. Lines come in pairs (60 fields).
                string file = dir.File("a.scc",
                    "Scenarist_SCC V1.0\r\n\r\n" +
                    "00:00:01:00\t9420 9420 94ae 94ae 9470 9470 c845 4c4c 4f80 942f 942f\r\n\r\n" +
                    "00:00:03:00\t942c 942c\r\n\r\n");

                Subtitle s = new Converters.ScenaristClosedCaption.ScenaristClosedCaption().Decode(file, 29.97, 29.97);

                Paragraph p = Assert.Single(s.Paragraphs);
                Assert.Equal("HELLO", p.properties[0].Text.Trim());
                Assert.StartsWith("00:00:01", p.StartTC);
                Assert.StartsWith("00:00:03", p.EndTC);
                Assert.Equal("Scenarist Closed Captions", s.FriendlyName2);
            }
        }

        [Fact]
        public void SccSpecialCharactersAreSentTwiceAndIndentsKeepTheirColumn()
        {
            using (var dir = new TempFolder())
            {
                // PAC row 15 indent 4, two music notes (each sent twice), "HELLO", EOC; EDM at 3 s.
                string file = dir.File("a.scc",
                    "Scenarist_SCC V1.0\r\n\r\n" +
                    "00:00:01:00\t9420 9420 94ae 94ae 94f2 94f2 9137 9137 9137 9137 c845 4c4c 4f80 942f 942f\r\n\r\n" +
                    "00:00:03:00\t942c 942c\r\n\r\n");

                Subtitle s = new Converters.ScenaristClosedCaption.ScenaristClosedCaption().Decode(file, 29.97, 29.97);

                Paragraph p = Assert.Single(s.Paragraphs);
                Assert.Equal("\u266a\u266aHELLO", p.properties[0].Text.Trim());
                Assert.Equal(4, p.properties[0].X);
            }
        }

        [Fact]
        public void VideotronCapReadsShiftJisEntriesAndContinuationLines()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.cap");
                // In/out, then the CAP positions, then the text; continuation lines carry positions
                // and text only.
                File.WriteAllText(file, "VERSION\r\nTITLE\r\n00003185/00003354      1800180016202340 情報\r\n" +
                                        "                       25002540270029506290634066106910 続き\r\n",
                                  Encoding.GetEncoding("shift-jis"));

                Subtitle s = new Converters.VideotronCap.VideotronCap().Decode(file);

                Paragraph p = Assert.Single(s.Paragraphs);
                Assert.Equal("00:00:31:85", p.StartTC);
                Assert.Equal("00:00:33:54", p.EndTC);
                Assert.Equal("情報\r\n続き", p.properties[0].Text);
            }
        }

        [Fact]
        public void SpruceStlAppliesCommandsToTheLinesAfterThem()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.stl",
                    "$HorzAlign = Left\r\n" +
                    "00:00:01:00,00:00:02:00,First|line two\r\n" +
                    "$HorzAlign = Right\r\n" +
                    "00:00:03:00,00:00:04:00,Second, with comma\r\n");

                Subtitle s = new Converters.SpruceSTL.SpruceSTL().Decode(file);

                Assert.Equal(2, s.Paragraphs.Count);
                Assert.Equal("First\r\nline two", s.Paragraphs[0].properties[0].Text);
                Assert.Equal(1, s.Paragraphs[0].properties[0].Justify);
                Assert.Equal("Second, with comma", s.Paragraphs[1].properties[0].Text);
                Assert.Equal(2, s.Paragraphs[1].properties[0].Justify);
                Assert.Equal("00:00:03:00", s.Paragraphs[1].StartTC);
            }
        }

        [Fact]
        public void SonTitlesBecomePngImagesRelativeToBaseTime()
        {
            using (var dir = new TempFolder())
            {
                using (var bmp = new Bitmap(8, 4))
                    bmp.Save(dir.File("t1.tif"), ImageFormat.Tiff);
                string file = dir.File("a.son",
                    "BASE_TIME 01:00:00:00\r\n" +
                    "0001 01:00:01:00 01:00:02:00 t1.tif\r\n");

                Subtitle s = new son().Decode(file, dir.File("tmp/x"), 25, false, new SONFrameRateData { SONFrameRate = 25, dropFrame = false });

                Paragraph p = Assert.Single(s.Paragraphs);
                Assert.Equal("00:00:01:00", p.StartTC);
                Assert.Equal("00:00:02:00", p.EndTC);
                Assert.True(File.Exists(p.properties[0].Text));
                Assert.EndsWith("t1.png", p.properties[0].Text);
                Assert.Equal((int)Subtitle.SUBTITLE_TYPE.Graphics, s.SubtitleType);
            }
        }

        [Fact]
        public void SonBackgroundColourInParenthesesIsRead()
        {
            using (var dir = new TempFolder())
            {
                using (var bmp = new Bitmap(8, 4))
                    bmp.Save(dir.File("t1.tif"), ImageFormat.Tiff);
                string file = dir.File("a.son",
                    "BASE_TIME 01:00:00:00\r\n" +
                    "BG (16 32 48)\r\n" +
                    "0001 01:00:01:00 01:00:02:00 t1.tif\r\n");

                Subtitle s = new son().Decode(file, dir.File("tmp/x"), 25, false, new SONFrameRateData { SONFrameRate = 25, dropFrame = false });

                Assert.Single(s.Paragraphs);
                Assert.Equal(Color.FromArgb(16, 32, 48), s.colorKey);
            }
        }

        [Fact]
        public void HlsPlaylistJoinsWebVttSegmentsOnOneTimeline()
        {
            using (var dir = new TempFolder())
            {
                dir.File("s1.webvtt", "WEBVTT\nX-TIMESTAMP-MAP=MPEGTS:900000,LOCAL:00:00:00.000\n\n00:00:01.000 --> 00:00:02.000\nOne\n");
                dir.File("s2.webvtt", "WEBVTT\nX-TIMESTAMP-MAP=MPEGTS:1440000,LOCAL:00:00:00.000\n\n00:00:01.000 --> 00:00:02.000\nTwo\n");
                string playlist = dir.File("a.m3u8", "#EXTM3U\n#EXT-X-TARGETDURATION:6\n#EXTINF:6.0,\ns1.webvtt\n#EXTINF:6.0,\ns2.webvtt\n#EXT-X-ENDLIST\n");

                Subtitle s = new m3u8().Decode(playlist, dir.File("out/merged.webvtt"), "en", 25, false, 0);

                Assert.Equal(2, s.Paragraphs.Count);
                Assert.Equal("One", s.Paragraphs[0].properties[0].Text);
                Assert.Equal(1000, s.Paragraphs[0].StartTime.TotalMilliseconds);
                Assert.Equal("Two", s.Paragraphs[1].properties[0].Text);
                // The second segment's map is 540000 ticks (6 s at 90 kHz) after the first.
                Assert.Equal(7000, s.Paragraphs[1].StartTime.TotalMilliseconds);
                Assert.Equal("WebVTT", s.FriendlyName2);
            }
        }

        [Fact]
        public void HlsMapWithLocalFirstAndMillisecondsUnder100KeepTheirTimes()
        {
            using (var dir = new TempFolder())
            {
                dir.File("s1.webvtt", "WEBVTT\nX-TIMESTAMP-MAP=LOCAL:00:00:00.000,MPEGTS:900000\n\n00:00:01.000 --> 00:00:02.000\nOne\n");
                dir.File("s2.webvtt", "WEBVTT\nX-TIMESTAMP-MAP=LOCAL:00:00:00.000,MPEGTS:1440000\n\n00:00:01.080 --> 00:00:02.000\nTwo\n");
                string playlist = dir.File("a.m3u8", "#EXTM3U\n#EXT-X-TARGETDURATION:6\n#EXTINF:6.0,\ns1.webvtt\n#EXTINF:6.0,\ns2.webvtt\n#EXT-X-ENDLIST\n");

                Subtitle s = new m3u8().Decode(playlist, dir.File("out/merged.webvtt"), "en", 25, false, 0);

                Assert.Equal(2, s.Paragraphs.Count);
                Assert.Equal("Two", s.Paragraphs[1].properties[0].Text);
                Assert.Equal(7080, s.Paragraphs[1].StartTime.TotalMilliseconds);
            }
        }

        [Fact]
        public void AstTracksCarryTheirHeaderAndEntryAttributes()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.ast",
                    "[Track_0]\nFilename=a.srt\nType=SubRip\nFontSize=80\nLanguage=fr\n\n" +
                    "[00:00:01.500-00:00:02.000]\nFontColor=255,0,0\nPosition=10,20,80,30\nText=Bonjour\\Nmonde\n\n" +
                    "[Track_1]\nType=Other\n\n[00:00:05.000-00:00:06.000]\nText=Deux\n");

                List<Subtitle> tracks = new ASTFileReader(file).ReadAST();

                Assert.Equal(2, tracks.Count);
                Assert.Equal(80, tracks[0].FontSize);
                Assert.Equal("fr", tracks[0].Language);
                Paragraph p = Assert.Single(tracks[0].Paragraphs);
                Assert.Equal(1500, p.StartTime.TotalMilliseconds);
                Assert.Equal("Bonjour\r\nmonde", p.properties[0].Text);
                Assert.Equal(Color.FromArgb(255, 0, 0), p.properties[0].ForeColor);
                Assert.Equal(20, p.properties[0].Y);
                Assert.Equal("Deux", Assert.Single(tracks[1].Paragraphs).Text);
            }
        }

        [Fact]
        public void AstBackgroundsAreReadForEachTrackAndParagraph()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.ast",
                    "[Track_0]\nType=A\nBackColor=0,0,0\nBackTransparent=1\n\n" +
                    "[00:00:01.000-00:00:02.000]\nBackColor=0,0,0\nBackTransparent=1\nText=One\n\n" +
                    "[00:00:03.000-00:00:04.000]\nBackColor=255,0,0\nBackTransparent=0\nText=Two\n\n" +
                    "[Track_1]\nType=B\nBackColor=0,0,255\nBackTransparent=0\n\n[00:00:05.000-00:00:06.000]\nText=Three\n");

                List<Subtitle> tracks = new ASTFileReader(file).ReadAST();

                Assert.Equal(2, tracks.Count);
                Assert.Equal(Color.Transparent, tracks[0].BackColor);
                Assert.Equal(Color.Transparent, tracks[0].Paragraphs[0].properties[0].background_colour);
                Assert.Equal(Color.FromArgb(255, 0, 0), tracks[0].Paragraphs[1].properties[0].background_colour);
                Assert.Equal(Color.FromArgb(0, 0, 255), tracks[1].BackColor);
            }
        }

        [Fact]
        public void MfsSectionsBecomeParagraphs()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.mfs", "[00:00:01.000-00:00:02.500]\nText=Hi\\Nthere\n\n[00:01:00,000-00:01:01,000]\nText=Later\n");

                Subtitle s = new MFSFileReader(file).ReadMFS();

                Assert.Equal(2, s.Paragraphs.Count);
                Assert.Equal(2500, s.Paragraphs[0].EndTime.TotalMilliseconds);
                Assert.Equal("Hi\r\nthere", s.Paragraphs[0].Text);
                Assert.Equal(60000, s.Paragraphs[1].StartTime.TotalMilliseconds);
            }
        }

        [Fact]
        public void FileOfNoKnownFormatIsReportedUnknown()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.txt", "just some notes\r\nnot a subtitle\r\n");

                using (var main = new Dorvorio.SubtitleEdit.Forms.Main(0, 0))
                    Assert.Null(main.OpenSubtitleNonUIHelper(file, null, 25, false, 0));
            }
        }
    }
}
