using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CDPProcessor;
using Xunit;

namespace CaptionsDecoder.Tests
{
    /// <summary>
    /// CDPProcessor as the player drives it through COM: a track is initialised, packets are fed
    /// frame by frame and the AST text that became ready comes back.
    /// </summary>
    public class CDPProcessorTests
    {
        private const ulong Track = 7;

        private static CDPProcessor_Interface NewProcessor()
        {
            Exports.GetClass(out CDPProcessor_Interface processor);
            processor.Initialise(false, Track);
            return processor;
        }

        [Fact]
        public void Cea608PacketsGiveTheCaptionOfChannel1()
        {
            var processor = NewProcessor();
            var output = new StringBuilder();
            var pairs = Streams.HelloPairs();
            for (int frame = 0; frame < pairs.Count; frame++)
                output.Append(processor.ProcessCDP(Streams.Triple(pairs[frame]), 0x01, 0, frame, 29.97, Track));

            Assert.Contains("Text=HELLO", output.ToString());
        }

        /// <summary>
        /// Field 1: pop-on, row 15, then paint-on (RDC), an italic mid-row code and "HI". The
        /// italic tag goes into the paint-on text that is shown, whatever field 2's mode is.
        /// </summary>
        [Fact]
        public void Field1PaintOnItalicIsShownWithItsTag()
        {
            var processor = NewProcessor();
            var output = new StringBuilder();
            byte[][] pairs = { new byte[] { 0x14, 0x20 }, new byte[] { 0x14, 0x70 }, new byte[] { 0x14, 0x29 }, new byte[] { 0x11, 0x2E }, new[] { (byte)'H', (byte)'I' } };
            for (int frame = 0; frame < pairs.Length; frame++)
                output.Append(processor.ProcessCDP(Streams.Triple(pairs[frame]), 0x01, 0, frame, 29.97, Track));

            Assert.Contains("<i> HI", output.ToString());
        }

        /// <summary>
        /// Field 1 is in roll-up while CC3 on field 2 builds a pop-on caption: "AB" on row 15, then
        /// a second preamble on row 15 with indent 16 and "CD". The second preamble starts a new
        /// line of its own.
        /// </summary>
        [Fact]
        public void Field2PreambleIsNotSkippedForField1RollUp()
        {
            var processor = NewProcessor();
            var output = new StringBuilder();
            var triples = new List<byte[]> { Streams.Triple(new byte[] { 0x14, 0x25 }) };
            byte[][] field2 = { new byte[] { 0x14, 0x20 }, new byte[] { 0x14, 0x70 }, new[] { (byte)'A', (byte)'B' },
                new byte[] { 0x14, 0x78 }, new[] { (byte)'C', (byte)'D' }, new byte[] { 0x14, 0x2F } };
            foreach (var pair in field2)
            {
                var triple = Streams.Triple(pair);
                triple[0] = 0xFD;
                triples.Add(triple);
            }
            for (int frame = 0; frame < triples.Count; frame++)
                output.Append(processor.ProcessCDP(triples[frame], 0x0F, 0, frame, 29.97, Track));

            Assert.Contains("Position=16,14", output.ToString());
        }

        /// <summary>
        /// Two-row roll-up on CC3 (field 2): "AB" on row 15, roll-up and carriage return, "CD".
        /// "AB" is still shown on row 14 above the new line.
        /// </summary>
        [Fact]
        public void Field2RollUpShowsTheRolledUpRow()
        {
            var processor = NewProcessor();
            var output = new StringBuilder();
            byte[][] pairs = { new byte[] { 0x14, 0x25 }, new byte[] { 0x14, 0x70 }, new[] { (byte)'A', (byte)'B' },
                new byte[] { 0x14, 0x25 }, new byte[] { 0x14, 0x2D }, new byte[] { 0x14, 0x70 }, new[] { (byte)'C', (byte)'D' } };
            for (int frame = 0; frame < pairs.Length; frame++)
            {
                var triple = Streams.Triple(pairs[frame]);
                triple[0] = 0xFD;
                output.Append(processor.ProcessCDP(triple, 0x0F, 0, frame, 29.97, Track));
            }

            Assert.Contains("Text=AB\nPositionUnits=3\nPosition=0,13", output.ToString().Replace("\r", ""));
        }

        /// <summary>
        /// A DTVCC packet for service 1: DefineWindow 0 (visible, one row of 32 columns), "HI",
        /// ETX; a later packet deletes the window.
        /// </summary>
        [Fact]
        public void Cea708PacketGivesTheTextOfService1()
        {
            var processor = NewProcessor();
            byte[] block = { 0x98, 0x20, 0x00, 0x00, 0x00, 0x1F, 0x09, (byte)'H', (byte)'I', 0x03 };
            var show = new List<byte> { 0xFF, 0x06, (byte)(0x20 | block.Length), 0xFE, block[0], block[1] };
            for (int i = 2; i < block.Length; i += 2)
                show.AddRange(new byte[] { 0xFE, block[i], block[i + 1] });
            byte[] delete = { 0xFF, 0x42, 0x22, 0xFE, 0x8C, 0xFF };

            var output = new StringBuilder();
            output.Append(processor.ProcessCDP(show.ToArray(), 0, 0x01, 10, 29.97, Track));
            for (int frame = 11; frame < 40; frame++)
                output.Append(processor.ProcessCDP(new byte[] { 0xFA, 0, 0 }, 0, 0x01, frame, 29.97, Track));
            output.Append(processor.ProcessCDP(delete, 0, 0x01, 40, 29.97, Track));
            output.Append(processor.ProcessCDP(new byte[] { 0xFA, 0, 0 }, 0, 0x01, 41, 29.97, Track));

            Assert.Contains("Text=HI", output.ToString());
        }

        private static readonly byte[] Hamming = { 0x15, 0x02, 0x49, 0x5E, 0x64, 0x73, 0x38, 0x2F, 0xD0, 0xC7, 0x8C, 0x9B, 0xA1, 0xB6, 0xFD, 0xEA };

        private static byte Reverse(byte b)
        {
            int r = 0;
            for (int i = 0; i < 8; i++) r = (r << 1) | ((b >> i) & 1);
            return (byte)r;
        }

        /// <summary>One EN 300 472 data unit of magazine 8 (sent as 0).</summary>
        private static byte[] TeletextLine(int packet, byte[] data)
        {
            var line = new List<byte> { Hamming[(packet & 1) << 3], Hamming[packet >> 1] };
            line.AddRange(data);
            while (line.Count < 42) line.Add(0x20);
            return new byte[] { 0x03, 0x2C, 0xF5, 0xE4 }.Concat(line.Select(Reverse)).ToArray();
        }

        private static byte[] Header() => TeletextLine(0, new[] { Hamming[8], Hamming[8], Hamming[0], Hamming[0], Hamming[0], Hamming[0], Hamming[0], Hamming[0] });

        private static byte[] Row(string text) => Encoding.ASCII.GetBytes(text).Select(b =>
        {
            int bits = 0;
            for (int i = 0; i < 7; i++) bits += (b >> i) & 1;
            return (byte)(bits % 2 == 0 ? b | 0x80 : b);
        }).ToArray();

        [Fact]
        public void TeletextPageBecomesAnEntryWhenTheNextHeaderComes()
        {
            var processor = NewProcessor();
            byte[] page = Header().Concat(TeletextLine(22, Row("HELLO TELETEXT"))).ToArray();

            Assert.Null(processor.ProcessTeletextPacket(page, 25, 25.0, 888, Track));
            string ast = processor.ProcessTeletextPacket(Header(), 75, 25.0, 888, Track);

            Assert.Contains("Text=HELLO TELETEXT", ast);
            Assert.Contains("{00:00:01.000-00:00:03.000}", ast);

            string folder = Path.Combine(Path.GetTempPath(), "CDPProcessorTests", Guid.NewGuid().ToString("N"));
            processor.ResetCDPProcessor(false, 0x80, "OP-47 (eng)", Track, null);
            processor.ProcessPreProcessedTeletextPacket(page, 100, 25.0, 888, Track);
            processor.ProcessPreProcessedTeletextPacket(Header(), 150, 25.0, 888, Track);
            processor.WriteASTFiles(folder);
            string file = Path.Combine(folder, "PreProcessed", "Track1", "Teletext888.ast");
            Assert.Contains("Text=HELLO TELETEXT", File.ReadAllText(file));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DvbEntriesOfATrackResetWithoutANameAreWrittenToItsFile()
        {
            var processor = NewProcessor();
            string folder = Path.Combine(Path.GetTempPath(), "CDPProcessorTests", Guid.NewGuid().ToString("N"));
            processor.ResetCDPProcessor(false, -1, null, Track, Path.Combine(folder, "cache"));
            // A packet without segments still opens one empty entry, which the next one closes.
            processor.ProcessPreProcessedDVBPacket(new byte[] { 0x20, 0x00 }, 25, 25.0, Track);
            processor.ProcessPreProcessedDVBPacket(new byte[] { 0x20, 0x00 }, 75, 25.0, Track);
            processor.WriteASTFiles(folder);

            string file = Path.Combine(folder, "PreProcessed", "Track1", "DVBTrack.ast");
            string ast = File.ReadAllText(file);
            Assert.Contains("Type=Unknown track type", ast);
            Assert.Contains("ID=250000", ast);
            Directory.Delete(folder, true);
        }
    }
}
