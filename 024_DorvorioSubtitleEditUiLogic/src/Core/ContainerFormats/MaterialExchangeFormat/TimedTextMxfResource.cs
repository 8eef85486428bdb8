using System;

namespace Dorvorio.SubtitleEdit.Core.ContainerFormats.MaterialExchangeFormat;

/// <summary>
/// An ancillary resource of a timed text track file (an image or a font), named by the uuid the XML refers to.
/// </summary>
public sealed class TimedTextMxfResource
{
    public Guid Id { get; }
    public string MimeType { get; }
    public byte[] Data { get; }

    public TimedTextMxfResource(Guid id, string mimeType, byte[] data)
    {
        Id = id;
        MimeType = mimeType;
        Data = data;
    }
}
