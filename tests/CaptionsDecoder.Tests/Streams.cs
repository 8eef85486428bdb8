using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CaptionsDecoder.Tests
{
    /// <summary>
    /// Small caption streams made on the fly: one CEA-608 field-1 pair per frame, carried as
    /// ATSC A/53 cc_data in MPEG-2 picture user data (TS and elementary stream) or in a CDP
    /// (GXF ancillary data).
    /// </summary>
    internal static class Streams
    {
        /// <summary>Pop-on "HELLO" shown at frame 7, erased at frame 39.</summary>
        public static List<byte[]> HelloPairs()
        {
            var pairs = new List<byte[]>
            {
                P(0x14, 0x20), P(0x14, 0x20), P(0x14, 0x70), P(0x14, 0x70),
                P('H', 'E'), P('L', 'L'), P('O', 0x80), P(0x14, 0x2F), P(0x14, 0x2F)
            };
            for (int i = 0; i < 30; i++) pairs.Add(P(0x80, 0x80));
            pairs.Add(P(0x14, 0x2C)); pairs.Add(P(0x14, 0x2C));
            for (int i = 0; i < 5; i++) pairs.Add(P(0x80, 0x80));
            return pairs;
        }

        private static byte[] P(int a, int b) => new[] { (byte)a, (byte)b };

        private static byte Parity(byte b)
        {
            if (b == 0x80) return b;
            int bits = 0;
            for (int i = 0; i < 7; i++) bits += (b >> i) & 1;
            return (byte)(bits % 2 == 0 ? b | 0x80 : b);
        }

        /// <summary>One cc_data triple: valid NTSC field 1 (0xFC) and the pair with odd parity.</summary>
        public static byte[] Triple(byte[] pair) => new byte[] { 0xFC, Parity(pair[0]), Parity(pair[1]) };

        private static byte[] UserData(byte[] pair) =>
            new byte[] { 0, 0, 1, 0xB2, (byte)'G', (byte)'A', (byte)'9', (byte)'4', 0x03, 0x41, 0xFF }
                .Concat(Triple(pair)).Concat(new byte[] { 0xFF }).ToArray();

        private static readonly byte[] PictureHeader = { 0, 0, 1, 0, 0x00, 0x08, 0xFF, 0xF8 };

        public static byte[] TransportStream(List<byte[]> pairs, bool withCaptions)
        {
            var ms = new MemoryStream();
            for (int i = 0; i < pairs.Count; i++)
            {
                long pts = 90000 + i * 3003;
                var es = PictureHeader.Concat(withCaptions ? UserData(pairs[i]) : new byte[0]);
                var pes = new byte[] { 0, 0, 1, 0xE0, 0, 0, 0x80, 0x80, 0x05,
                    (byte)(0x21 | ((pts >> 29) & 0x0E)), (byte)(pts >> 22), (byte)(0x01 | ((pts >> 14) & 0xFE)), (byte)(pts >> 7), (byte)(0x01 | ((pts << 1) & 0xFE)) }.Concat(es);
                var packet = new byte[] { 0x47, 0x41, 0x00, (byte)(0x10 | (i & 15)) }.Concat(pes).ToList();
                while (packet.Count < 188) packet.Add(0xFF);
                ms.Write(packet.ToArray(), 0, 188);
            }
            return ms.ToArray();
        }

        /// <summary>Every picture an I picture; one more closes the last group.</summary>
        public static byte[] ElementaryStream(List<byte[]> pairs)
        {
            var ms = new MemoryStream();
            foreach (var pair in pairs.Concat(new[] { P(0x80, 0x80) }))
            {
                var picture = PictureHeader.Concat(UserData(pair)).ToArray();
                ms.Write(picture, 0, picture.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// One group only: an I picture, then P pictures with temporal references 1, 2, ... (at
        /// most 20 pictures). No later picture closes the group.
        /// </summary>
        public static byte[] ElementaryStreamOneGroup(List<byte[]> pairs)
        {
            var ms = new MemoryStream();
            for (int i = 0; i < pairs.Count; i++)
            {
                byte[] header = { 0, 0, 1, 0, (byte)(i >> 2), (byte)(((i & 3) << 6) | ((i == 0 ? 1 : 2) << 3)), 0xFF, 0xF8 };
                var picture = header.Concat(UserData(pairs[i])).ToArray();
                ms.Write(picture, 0, picture.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// SCTE 20 picture user data (03 81, then cc_count 3) with two field-1 pairs per picture
        /// and a field-2 pair between them, as with 3:2 pulldown; caption bytes are sent least
        /// significant bit first. Every picture is an I picture.
        /// </summary>
        public static byte[] Scte20ElementaryStream(List<byte[]> pairs)
        {
            var ms = new MemoryStream();
            var all = pairs.Concat(new[] { P(0x80, 0x80), P(0x80, 0x80) }).ToList();
            for (int n = 0; n + 1 < all.Count; n += 2)
            {
                var bits = new StringBuilder("00011");
                foreach (var block in new[] { Tuple.Create("01", all[n]), Tuple.Create("10", P(0x80, 0x80)), Tuple.Create("01", all[n + 1]) })
                {
                    bits.Append("00" + block.Item1 + "01011");
                    foreach (byte b in new[] { Parity(block.Item2[0]), Parity(block.Item2[1]) })
                        for (int i = 0; i < 8; i++) bits.Append((b >> i) & 1);
                    bits.Append('1');
                }
                while (bits.Length % 8 != 0) bits.Append('0');
                var data = new List<byte> { 0, 0, 1, 0xB2, 0x03, 0x81 };
                for (int i = 0; i < bits.Length; i += 8)
                    data.Add(Convert.ToByte(bits.ToString(i, 8), 2));
                var picture = PictureHeader.Concat(data).Concat(new byte[] { 0xFF }).ToArray();
                ms.Write(picture, 0, picture.Length);
            }
            return ms.ToArray();
        }

        /// <summary>A SMPTE 334-2 CDP at 29.97 fps with cc_data and the service-active flag.</summary>
        public static byte[] Cdp(byte[] triples, int sequence)
        {
            var cdp = new List<byte> { 0x96, 0x69, 0, 0x4F, 0x43, (byte)(sequence >> 8), (byte)sequence, 0x72, (byte)(0xE0 | triples.Length / 3) };
            cdp.AddRange(triples);
            cdp.AddRange(new byte[] { 0x74, (byte)(sequence >> 8), (byte)sequence, 0 });
            cdp[2] = (byte)cdp.Count;
            cdp[cdp.Count - 1] = (byte)(256 - cdp.Take(cdp.Count - 1).Sum(b => b) % 256);
            return cdp.ToArray();
        }

        /// <summary>
        /// GXF media packets whose payload holds the CDP as 10-bit ancillary words (each byte
        /// followed by 0x02), after the DID/SDID words 0x61 0x01.
        /// </summary>
        public static byte[] Gxf(List<byte[]> pairs)
        {
            var ms = new MemoryStream();
            for (int i = 0; i < pairs.Count; i++)
            {
                var cdp = Cdp(Triple(pairs[i]), i);
                var packet = new List<byte>();
                packet.AddRange(new byte[16]);
                packet.AddRange(Encoding.ASCII.GetBytes("pyld"));
                packet.AddRange(new byte[] { 0, 0, 0, 0, 0x61, 1, 1, 1, 0, 0, 0x96, 0x02, 0x69, 0x02 });
                foreach (byte b in cdp.Skip(2)) { packet.Add(b); packet.Add(0x02); }
                packet.AddRange(new byte[8]);
                ms.Write(packet.ToArray(), 0, packet.Count);
            }
            return ms.ToArray();
        }

        /// <summary>An MP4 with one tx3g text track holding one sample, 1 s to 3 s.</summary>
        public static byte[] Mp4WithText(string text)
        {
            byte[] sample = new byte[] { 0, (byte)Encoding.UTF8.GetByteCount(text) }.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
            byte[] ftyp = Box("ftyp", Encoding.ASCII.GetBytes("isom"), U32(0), Encoding.ASCII.GetBytes("isom"));
            Func<long, byte[]> moov = offset => Box("moov", Box("trak", Box("mdia",
                Box("mdhd", U32(0), U32(0), U32(0), U32(1000), U32(3000), U32(0)),
                Box("minf", Box("stbl",
                    Box("stsd", U32(0), U32(1), Box("tx3g", new byte[8])),
                    Box("stts", U32(0), U32(2), U32(1), U32(1000), U32(1), U32(2000)),
                    Box("stsz", U32(0), U32(0), U32(2), U32(2), U32((uint)sample.Length)),
                    Box("stsc", U32(0), U32(1), U32(1), U32(2), U32(1)),
                    Box("stco", U32(0), U32(1), U32((uint)offset)))))));
            int moovLength = moov(0).Length;
            long mdatStart = ftyp.Length + moovLength;
            // The first sample is empty (no text for 0-1 s), the second carries the text.
            byte[] mdat = Box("mdat", new byte[] { 0, 0 }, sample);
            return ftyp.Concat(moov(mdatStart + 8)).Concat(mdat).ToArray();
        }

        private static byte[] U32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        private static byte[] Box(string type, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            return U32((uint)(body.Length + 8)).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }
    }
}
