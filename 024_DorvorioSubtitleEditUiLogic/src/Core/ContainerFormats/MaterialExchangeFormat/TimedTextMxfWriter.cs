using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dorvorio.SubtitleEdit.Core.ContainerFormats.MaterialExchangeFormat;

/// <summary>
/// Writes a SMPTE ST 429-5 timed text track file: a header partition with the timed text descriptor, a body
/// partition holding the XML as one frame-wrapped essence element, one generic stream partition per ancillary
/// resource, a footer partition and a random index pack. Every item is KLV coded (SMPTE ST 377-1).
/// </summary>
public class TimedTextMxfWriter
{
    private static readonly byte[] HeaderPartitionKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x02, 0x04, 0x00 };
    private static readonly byte[] BodyPartitionKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x03, 0x04, 0x00 };
    private static readonly byte[] GenericStreamPartitionKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x03, 0x11, 0x00 };
    private static readonly byte[] FooterPartitionKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x04, 0x04, 0x00 };
    private static readonly byte[] PrimerPackKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x05, 0x01, 0x00 };
    private static readonly byte[] RandomIndexPackKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x11, 0x01, 0x00 };
    private static readonly byte[] TimedTextDescriptorKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x53, 0x01, 0x01, 0x0D, 0x01, 0x01, 0x01, 0x01, 0x01, 0x64, 0x00 };
    private static readonly byte[] TimedTextResourceSubDescriptorKey = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x53, 0x01, 0x01, 0x0D, 0x01, 0x01, 0x01, 0x01, 0x01, 0x65, 0x00 };
    private static readonly byte[] TimedTextEssenceKey = { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x02, 0x01, 0x01, 0x0D, 0x01, 0x03, 0x01, 0x17, 0x01, 0x0B, 0x01 };
    private static readonly byte[] GenericStreamDataKey = { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x0D, 0x01, 0x05, 0x09, 0x01, 0x00, 0x00, 0x00 };
    private static readonly byte[] OperationalPattern1A = { 0x06, 0x0E, 0x2B, 0x34, 0x04, 0x01, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x01, 0x09, 0x00 };
    private static readonly byte[] TimedTextContainer = { 0x06, 0x0E, 0x2B, 0x34, 0x04, 0x01, 0x01, 0x0A, 0x0D, 0x01, 0x03, 0x01, 0x02, 0x13, 0x01, 0x01 };

    // dynamic local tags of the descriptor sets, mapped to their ULs by the primer pack
    private static readonly (ushort Tag, byte[] Ul)[] DynamicTags =
    {
        (0xFF01, new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x01, 0x01, 0x15, 0x12, 0x00, 0x00, 0x00, 0x00 }), // ResourceID
        (0xFF02, new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x04, 0x09, 0x02, 0x01, 0x00, 0x00, 0x00, 0x00 }), // UCSEncoding
        (0xFF03, new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x04, 0x09, 0x02, 0x01, 0x01, 0x00, 0x00, 0x00 }), // NamespaceURI
        (0xFF04, new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x06, 0x01, 0x01, 0x03, 0x08, 0x00, 0x00, 0x00 }), // AncillaryResourceID
        (0xFF05, new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x04, 0x09, 0x02, 0x01, 0x02, 0x00, 0x00, 0x00 }), // MIMEMediaType
        (0xFF06, new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x0C, 0x01, 0x03, 0x04, 0x06, 0x00, 0x00, 0x00, 0x00 }), // EssenceStreamID
    };

    /// <summary>Number of edit units the track lasts.</summary>
    public long ContainerDuration { get; set; } = 1;

    /// <summary>Edit rate of the track, as numerator and denominator.</summary>
    public (int Numerator, int Denominator) EditRate { get; set; } = (24, 1);

    /// <summary>Images and fonts the XML refers to.</summary>
    public List<TimedTextMxfResource> Resources { get; } = new List<TimedTextMxfResource>();

    public void Write(string fileName, string xml)
    {
        using var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        Write(stream, xml);
    }

    public void Write(Stream output, string xml)
    {
        var ms = new MemoryStream();
        var partitions = new List<(uint BodySid, long Offset, long ValueOffset)>();

        // header partition with the header metadata
        var metadata = MakeHeaderMetadata();
        partitions.Add((0, ms.Position, WritePartition(ms, HeaderPartitionKey, 0, 0, metadata.Length, 0, true)));
        ms.Write(metadata);

        // the XML document, frame wrapped, in body stream 1
        partitions.Add((1, ms.Position, WritePartition(ms, BodyPartitionKey, ms.Position, partitions[^1].Offset, 0, 1, false)));
        WriteKlv(ms, TimedTextEssenceKey, Encoding.UTF8.GetBytes(xml));

        // each resource in a generic stream partition of its own, stream ids from 2 on
        for (var i = 0; i < Resources.Count; i++)
        {
            var sid = (uint)(i + 2);
            partitions.Add((sid, ms.Position, WritePartition(ms, GenericStreamPartitionKey, ms.Position, partitions[^1].Offset, 0, sid, false)));
            WriteKlv(ms, GenericStreamDataKey, Resources[i].Data);
        }

        var footerOffset = ms.Position;
        partitions.Add((0, ms.Position, WritePartition(ms, FooterPartitionKey, ms.Position, partitions[^1].Offset, 0, 0, false)));

        // every partition pack names the footer
        foreach (var partition in partitions)
        {
            ms.Position = partition.ValueOffset + 24; // after versions, KAG size, this and previous partition
            WriteUInt64(ms, (ulong)footerOffset);
        }

        ms.Position = ms.Length;
        var rip = new MemoryStream();
        foreach (var partition in partitions)
        {
            WriteUInt32(rip, partition.BodySid);
            WriteUInt64(rip, (ulong)partition.Offset);
        }

        // the pack ends with its own total length: key, 4-byte BER length, entries and this field
        WriteUInt32(rip, (uint)(16 + 4 + rip.Length + 4));
        WriteKlv(ms, RandomIndexPackKey, rip.ToArray());

        ms.Position = 0;
        ms.CopyTo(output);
    }

    /// <returns>The position of the pack's value.</returns>
    private long WritePartition(Stream stream, byte[] key, long thisPartition, long previousPartition, long headerByteCount, uint bodySid, bool isHeader)
    {
        var value = new MemoryStream();
        WriteUInt16(value, 1); // major version
        WriteUInt16(value, 3); // minor version
        WriteUInt32(value, 1); // KAG size
        WriteUInt64(value, (ulong)thisPartition);
        WriteUInt64(value, (ulong)previousPartition);
        WriteUInt64(value, 0); // footer partition, filled in when known
        WriteUInt64(value, (ulong)headerByteCount);
        WriteUInt64(value, 0); // index byte count
        WriteUInt32(value, 0); // index SID
        WriteUInt64(value, 0); // body offset
        WriteUInt32(value, bodySid);
        value.Write(OperationalPattern1A);
        WriteUInt32(value, 1); // essence containers batch
        WriteUInt32(value, 16);
        value.Write(TimedTextContainer);
        stream.Write(key);
        WriteBerLength(stream, value.Length);
        var valueOffset = stream.Position;
        stream.Write(value.ToArray());
        return valueOffset;
    }

    private byte[] MakeHeaderMetadata()
    {
        var ms = new MemoryStream();

        var primer = new MemoryStream();
        WriteUInt32(primer, (uint)DynamicTags.Length);
        WriteUInt32(primer, 18);
        foreach (var (tag, ul) in DynamicTags)
        {
            WriteUInt16(primer, tag);
            primer.Write(ul);
        }

        WriteKlv(ms, PrimerPackKey, primer.ToArray());

        var subDescriptorIds = new List<Guid>();
        foreach (var resource in Resources)
        {
            subDescriptorIds.Add(Guid.NewGuid());
        }

        var descriptor = new MemoryStream();
        WriteLocal(descriptor, 0x3C0A, Guid.NewGuid().ToByteArray()); // instance UID
        var sampleRate = new MemoryStream();
        WriteUInt32(sampleRate, (uint)EditRate.Numerator);
        WriteUInt32(sampleRate, (uint)EditRate.Denominator);
        WriteLocal(descriptor, 0x3001, sampleRate.ToArray());
        var duration = new MemoryStream();
        WriteUInt64(duration, (ulong)ContainerDuration);
        WriteLocal(descriptor, 0x3002, duration.ToArray());
        WriteLocal(descriptor, 0x3004, TimedTextContainer); // essence container
        WriteLocal(descriptor, 0xFF01, Guid.NewGuid().ToByteArray());
        WriteLocal(descriptor, 0xFF02, Encoding.BigEndianUnicode.GetBytes("UTF-8"));
        WriteLocal(descriptor, 0xFF03, Encoding.BigEndianUnicode.GetBytes("http://www.smpte-ra.org/schemas/428-7/2014/DCST"));
        var batch = new MemoryStream();
        WriteUInt32(batch, (uint)subDescriptorIds.Count);
        WriteUInt32(batch, 16);
        foreach (var id in subDescriptorIds)
        {
            batch.Write(id.ToByteArray());
        }

        WriteLocal(descriptor, 0x3F01, batch.ToArray()); // sub descriptors
        WriteKlv(ms, TimedTextDescriptorKey, descriptor.ToArray());

        for (var i = 0; i < Resources.Count; i++)
        {
            var sub = new MemoryStream();
            WriteLocal(sub, 0x3C0A, subDescriptorIds[i].ToByteArray());
            WriteLocal(sub, 0xFF04, Resources[i].Id.ToByteArray());
            WriteLocal(sub, 0xFF05, Encoding.BigEndianUnicode.GetBytes(Resources[i].MimeType));
            var sid = new MemoryStream();
            WriteUInt32(sid, (uint)(i + 2));
            WriteLocal(sub, 0xFF06, sid.ToArray());
            WriteKlv(ms, TimedTextResourceSubDescriptorKey, sub.ToArray());
        }

        return ms.ToArray();
    }

    private static void WriteLocal(Stream stream, ushort tag, byte[] value)
    {
        WriteUInt16(stream, tag);
        WriteUInt16(stream, (ushort)value.Length);
        stream.Write(value);
    }

    private static void WriteKlv(Stream stream, byte[] key, byte[] value)
    {
        stream.Write(key);
        WriteBerLength(stream, value.Length);
        stream.Write(value);
    }

    /// <summary>Long-form BER length: 0x83 and three bytes, or 0x87 and seven for larger values.</summary>
    private static void WriteBerLength(Stream stream, long length)
    {
        if (length < 0x1000000)
        {
            stream.WriteByte(0x83);
            stream.WriteByte((byte)(length >> 16));
            stream.WriteByte((byte)(length >> 8));
            stream.WriteByte((byte)length);
            return;
        }

        stream.WriteByte(0x87);
        for (var shift = 48; shift >= 0; shift -= 8)
        {
            stream.WriteByte((byte)(length >> shift));
        }
    }

    private static void WriteUInt16(Stream stream, ushort value)
    {
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    private static void WriteUInt32(Stream stream, uint value)
    {
        for (var shift = 24; shift >= 0; shift -= 8)
        {
            stream.WriteByte((byte)(value >> shift));
        }
    }

    private static void WriteUInt64(Stream stream, ulong value)
    {
        for (var shift = 56; shift >= 0; shift -= 8)
        {
            stream.WriteByte((byte)(value >> shift));
        }
    }
}
