using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dorvorio.SubtitleEdit.Logic
{
    /// <summary>
    /// Reads the 3GPP timed text (tx3g) tracks of an MP4/MOV file (ISO/IEC 14496-12 boxes,
    /// 3GPP TS 26.245 samples): for each track whose sample description is 'tx3g', the sample
    /// times come from mdhd's timescale and stts, the sample places from stsz, stsc and
    /// stco/co64. A sample is a 16-bit text length and UTF-8 text; an empty one clears the
    /// screen and gives no paragraph.
    /// </summary>
    internal static class Mp4TextTracks
    {
        private static readonly HashSet<string> Containers = new HashSet<string> { "moov", "trak", "mdia", "minf", "stbl" };

        private class Track
        {
            public long TimeScale;
            public string Format;
            public List<long> Durations = new List<long>();
            public List<long> Sizes = new List<long>();
            public List<long[]> SampleToChunk = new List<long[]>();
            public List<long> ChunkOffsets = new List<long>();
        }

        /// <summary>One subtitle per tx3g track, in file order; empty when the file has none or is not MP4.</summary>
        public static List<Subtitle> Read(string sFileName)
        {
            List<Subtitle> subtitles = new List<Subtitle>();
            using (FileStream stream = File.OpenRead(sFileName))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                List<Track> tracks = new List<Track>();
                ReadBoxes(reader, 0, stream.Length, tracks, null);
                foreach (Track track in tracks)
                {
                    if (track.Format == "tx3g" && track.TimeScale > 0)
                        subtitles.Add(ReadSamples(reader, track));
                }
            }
            return subtitles;
        }

        private static void ReadBoxes(BinaryReader reader, long start, long end, List<Track> tracks, Track track)
        {
            long position = start;
            while (position + 8 <= end)
            {
                reader.BaseStream.Position = position;
                long size = ReadUInt32(reader);
                string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long header = 8;
                if (size == 1)
                {
                    size = ReadUInt64(reader);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - position;
                }
                if (size < header)
                    return;

                long body = position + header;
                long bodyEnd = Math.Min(position + size, end);
                if (type == "trak")
                {
                    Track newTrack = new Track();
                    tracks.Add(newTrack);
                    ReadBoxes(reader, body, bodyEnd, tracks, newTrack);
                }
                else if (Containers.Contains(type))
                {
                    ReadBoxes(reader, body, bodyEnd, tracks, track);
                }
                else if (track != null)
                {
                    ReadTableBox(reader, type, body, track);
                }
                position += size;
            }
        }

        private static void ReadTableBox(BinaryReader reader, string type, long body, Track track)
        {
            reader.BaseStream.Position = body;
            int version = reader.ReadByte();
            reader.ReadBytes(3);
            switch (type)
            {
                case "mdhd":
                    reader.ReadBytes(version == 1 ? 16 : 8);
                    track.TimeScale = ReadUInt32(reader);
                    break;
                case "stsd":
                    if (ReadUInt32(reader) > 0)
                    {
                        ReadUInt32(reader);
                        track.Format = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    }
                    break;
                case "stts":
                    for (long n = ReadUInt32(reader); n > 0; n--)
                    {
                        long count = ReadUInt32(reader);
                        long delta = ReadUInt32(reader);
                        for (long k = 0; k < count; k++)
                            track.Durations.Add(delta);
                    }
                    break;
                case "stsz":
                    {
                        long sampleSize = ReadUInt32(reader);
                        long count = ReadUInt32(reader);
                        for (long k = 0; k < count; k++)
                            track.Sizes.Add(sampleSize != 0 ? sampleSize : ReadUInt32(reader));
                    }
                    break;
                case "stsc":
                    for (long n = ReadUInt32(reader); n > 0; n--)
                        track.SampleToChunk.Add(new[] { ReadUInt32(reader), ReadUInt32(reader), ReadUInt32(reader) });
                    break;
                case "stco":
                    for (long n = ReadUInt32(reader); n > 0; n--)
                        track.ChunkOffsets.Add(ReadUInt32(reader));
                    break;
                case "co64":
                    for (long n = ReadUInt32(reader); n > 0; n--)
                        track.ChunkOffsets.Add(ReadUInt64(reader));
                    break;
            }
        }

        private static Subtitle ReadSamples(BinaryReader reader, Track track)
        {
            Subtitle subtitle = new Subtitle();
            int sample = 0;
            long time = 0;
            for (int chunk = 0; chunk < track.ChunkOffsets.Count; chunk++)
            {
                long offset = track.ChunkOffsets[chunk];
                long samplesInChunk = SamplesPerChunk(track, chunk + 1);
                for (long k = 0; k < samplesInChunk && sample < track.Sizes.Count; k++, sample++)
                {
                    long duration = sample < track.Durations.Count ? track.Durations[sample] : 0;
                    long size = track.Sizes[sample];
                    if (size >= 2)
                    {
                        reader.BaseStream.Position = offset;
                        int length = (reader.ReadByte() << 8) | reader.ReadByte();
                        if (length > 0 && length <= size - 2)
                        {
                            string text = Encoding.UTF8.GetString(reader.ReadBytes(length)).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                            Paragraph paragraph = new Paragraph(new TimeCode(time * 1000.0 / track.TimeScale),
                                                                new TimeCode((time + duration) * 1000.0 / track.TimeScale), text);
                            subtitle.Paragraphs.Add(paragraph);
                        }
                    }
                    offset += size;
                    time += duration;
                }
            }
            return subtitle;
        }

        /// <summary>stsc gives runs of chunks (numbered from 1) that share a samples-per-chunk count.</summary>
        private static long SamplesPerChunk(Track track, long chunkNumber)
        {
            long samples = 0;
            foreach (long[] entry in track.SampleToChunk)
            {
                if (entry[0] > chunkNumber)
                    break;
                samples = entry[1];
            }
            return samples;
        }

        private static long ReadUInt32(BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(4);
            return b.Length < 4 ? 0 : ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
        }

        private static long ReadUInt64(BinaryReader reader)
        {
            return (ReadUInt32(reader) << 32) | ReadUInt32(reader);
        }
    }
}
