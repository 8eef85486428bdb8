using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Dorvorio.SubtitleEdit.Logic;
using Xunit;

namespace SubtitleConverter.Tests
{
    public class EbuStlTests
    {
        /// <summary>A 25 fps EBU STL file: GSI header and two TTI blocks of old text.</summary>
        private static byte[] StlFile()
        {
            byte[] file = new byte[1024 + 2 * 128];
            Encoding.ASCII.GetBytes("850STL25.01").CopyTo(file, 0);
            for (int block = 0; block < 2; block++)
            {
                int offset = 1024 + block * 128;
                for (int i = offset + 16; i < offset + 128; i++)
                    file[i] = 0x8F;
                Encoding.ASCII.GetBytes("old").CopyTo(file, offset + 16);
            }
            return file;
        }

        private static Paragraph Line(string start, string end, string text)
        {
            return new Paragraph { StartTC = start, EndTC = end, Text = text };
        }

        [Fact]
        public void TextAndTimecodesAreRewrittenInPlaceInTimecodeOrder()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.stl");
                File.WriteAllBytes(file, StlFile());
                Subtitle s = new Subtitle();
                s.Paragraphs.Add(Line("10:00:05:00", "10:00:06:12", "Second"));
                s.Paragraphs.Add(Line("10:00:01:00", "10:00:02:00", "First\r\nline"));

                Assert.True(new EBUSTL(file).UpdateSubtitles(s));

                byte[] bytes = File.ReadAllBytes(file);
                Assert.Equal(StlFile().Take(1024), bytes.Take(1024));
                Assert.Equal(new byte[] { 10, 0, 1, 0, 10, 0, 2, 0 }, bytes.Skip(1024 + 5).Take(8));
                Assert.Equal(Encoding.ASCII.GetBytes("First").Concat(new byte[] { 0x8A }).Concat(Encoding.ASCII.GetBytes("line")).Concat(new byte[] { 0x8F }),
                             bytes.Skip(1024 + 16).Take(11));
                Assert.Equal(new byte[] { 10, 0, 5, 0, 10, 0, 6, 12 }, bytes.Skip(1152 + 5).Take(8));
                Assert.Equal(Encoding.ASCII.GetBytes("Second"), bytes.Skip(1152 + 16).Take(6));
            }
        }

        [Fact]
        public void AccentedLettersGetOnePrefixEachOnAWesternCodePage()
        {
            // The writer encodes with Encoding.Default, which on a Western Windows machine is 1252.
            FieldInfo defaultEncoding = typeof(Encoding).GetField("defaultEncoding", BindingFlags.NonPublic | BindingFlags.Static);
            Encoding was = Encoding.Default;
            defaultEncoding.SetValue(null, Encoding.GetEncoding(1252));
            try
            {
                using (var dir = new TempFolder())
                {
                    string file = dir.File("a.stl");
                    File.WriteAllBytes(file, StlFile());
                    Subtitle s = new Subtitle();
                    s.Paragraphs.Add(Line("10:00:01:00", "10:00:02:00", "Café à"));

                    Assert.True(new EBUSTL(file).UpdateSubtitles(s));
                    Assert.Equal(new byte[] { (byte)'C', (byte)'a', (byte)'f', 0xC2, (byte)'e', (byte)' ', 0xC1, (byte)'a', 0x8F },
                                 File.ReadAllBytes(file).Skip(1024 + 16).Take(9));
                }
            }
            finally
            {
                defaultEncoding.SetValue(null, was);
            }
        }

        [Fact]
        public void LineWithoutEndTimecodeKeepsTheBlocksEnd()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.stl");
                File.WriteAllBytes(file, StlFile());
                Subtitle s = new Subtitle();
                s.Paragraphs.Add(Line("10:00:01:00", null, "New"));

                Assert.True(new EBUSTL(file).UpdateSubtitles(s));
                Assert.Equal(new byte[] { 10, 0, 1, 0, 0, 0, 0, 0 }, File.ReadAllBytes(file).Skip(1024 + 5).Take(8));
            }
        }

        [Fact]
        public void InvalidLineLeavesTheFileUntouched()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("a.stl");
                File.WriteAllBytes(file, StlFile());
                Subtitle s = new Subtitle();
                s.Paragraphs.Add(Line("10:00:01:00", "10:00:02:00", new string('x', 113)));

                Assert.False(new EBUSTL(file).UpdateSubtitles(s));
                Assert.Equal(StlFile(), File.ReadAllBytes(file));
            }
        }
    }
}
