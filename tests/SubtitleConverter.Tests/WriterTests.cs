using System.Collections.Generic;
using System.IO;
using Dorvorio.SubtitleEdit.Logic;
using SubtitleConverter.Converters;
using Xunit;

namespace SubtitleConverter.Tests
{
    public class WriterTests
    {
        private static Subtitle TwoLines()
        {
            Subtitle s = new Subtitle { FriendlyName2 = "SubRip", FileName2 = "in.srt", Language = "de" };
            s.Paragraphs.Add(Line(1000, 2500, "<u>Eins</u>"));
            s.Paragraphs.Add(Line(3000, 4000, "Zwei\r\nDrei"));
            return s;
        }

        private static Paragraph Line(double start, double end, string text)
        {
            Paragraph p = new Paragraph(new TimeCode(start), new TimeCode(end), text);
            p.properties = new List<PositionAndStyle> { new PositionAndStyle { Text = text } };
            return p;
        }

        [Fact]
        public void AstWrittenTrackReadsBack()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("out.ast");

                new ASTFileWriter(file).ConvertToAST(TwoLines(), 0, false);
                List<Subtitle> tracks = new ASTFileReader(file).ReadAST();

                Subtitle track = Assert.Single(tracks);
                Assert.Equal("de", track.Language);
                Assert.Equal(2, track.Paragraphs.Count);
                Assert.Equal(2500, track.Paragraphs[0].EndTime.TotalMilliseconds);
                Assert.Equal("<ul>Eins</ul>", track.Paragraphs[0].Text);
                Assert.Equal("Zwei\r\nDrei", track.Paragraphs[1].Text);
                Assert.Contains("Type=SubRip (Language : de) [in.srt]", File.ReadAllText(file));
            }
        }

        [Fact]
        public void AstOpenEventEndsWhereTheNextOpenEventBegins()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("out.ast");
                ASTSubtitle s = new ASTSubtitle();
                s.properties.Add(new ASTSubtitleProperty { BeginTime = "00:00:01.000", EndTime = "-1", Text = "One" });
                s.properties.Add(new ASTSubtitleProperty { BeginTime = "00:00:03.000", EndTime = "-1", Text = "Two" });
                s.properties.Add(new ASTSubtitleProperty { BeginTime = "00:00:05.000", EndTime = "00:00:06.000", Text = "Three" });

                new ASTFileWriter(file).ConvertToAST(s, 0, false);

                string text = File.ReadAllText(file);
                Assert.Contains("[00:00:01.000-00:00:03.000]", text);
                Assert.Contains("[00:00:03.000-00:00:06.000]", text);
                Assert.Contains("[00:00:05.000-00:00:06.000]", text);
            }
        }

        [Fact]
        public void MfsWrittenFileReadsBackWithoutTags()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("out.mfs");

                new MFSFileWriter(file).ConvertToMFS(TwoLines(), 0, false);
                Subtitle s = new MFSFileReader(file).ReadMFS();

                Assert.Equal(2, s.Paragraphs.Count);
                Assert.Equal("Eins", s.Paragraphs[0].Text);
                Assert.Equal(3000, s.Paragraphs[1].StartTime.TotalMilliseconds);
                Assert.Equal("Zwei\r\nDrei", s.Paragraphs[1].Text);
                Assert.StartsWith("[00:00:01.000-00:00:02.500]", File.ReadAllText(file).TrimStart('\uFEFF'));
            }
        }

        [Fact]
        public void SrtStacksParagraphsWithTheSameTimes()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("out.srt");
                Subtitle s = TwoLines();
                s.Paragraphs.Add(Line(3000, 4000, "Vier"));

                Assert.True(new SRTFileWriter(file).WriteToSRT(s));

                Assert.Equal("1\r\n00:00:01,000 --> 00:00:02,500\r\n<u>Eins</u>\r\n\r\n2\r\n00:00:03,000 --> 00:00:04,000\r\nZwei\r\nDrei\r\nVier\r\n",
                             File.ReadAllText(file).TrimStart('\uFEFF').Replace("\n", "\r\n").Replace("\r\r\n", "\r\n"));
            }
        }
    }
}
