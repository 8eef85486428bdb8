namespace Dorvorio.SubtitleEdit.Logic.TransportStream
{
    /// <summary>
    /// One DVB subtitling segment (ETSI EN 300 743) read from a PES payload: a 6-byte header
    /// (sync byte 0x0F, segment type, page id, segment length) and, by its type, the parsed
    /// page composition (0x10), region composition (0x11), CLUT definition (0x12), object data
    /// (0x13) or display definition (0x14). Other types (0x80 end of display set) carry nothing.
    /// A segment whose sync byte is not 0x0F is not parsed further.
    /// </summary>
    public class SubtitleSegment
    {
        public int SyncByte { get; set; }
        public int SegmentType { get; set; }
        public int SegmentLength { get; set; }

        public PageCompositionSegment PageComposition { get; set; }
        public RegionCompositionSegment RegionComposition { get; set; }
        public ClutDefinitionSegment ClutDefinition { get; set; }
        public ObjectDataSegment ObjectData { get; set; }
        public DisplayDefinitionSegment DisplayDefinition { get; set; }

        public SubtitleSegment(byte[] buffer, int index)
        {
            SyncByte = buffer[index];
            SegmentType = buffer[index + 1];
            SegmentLength = (buffer[index + 4] << 8) | buffer[index + 5];
            if (SyncByte != 0x0F || index + 6 + SegmentLength > buffer.Length)
                return;

            int payload = index + 6;
            switch (SegmentType)
            {
                case 0x10:
                    PageComposition = new PageCompositionSegment(buffer, payload, SegmentLength);
                    break;
                case 0x11:
                    RegionComposition = new RegionCompositionSegment(buffer, payload, SegmentLength);
                    break;
                case 0x12:
                    ClutDefinition = new ClutDefinitionSegment(buffer, payload, SegmentLength);
                    break;
                case 0x13:
                    ObjectData = new ObjectDataSegment(buffer, payload, SegmentLength);
                    break;
                case 0x14:
                    DisplayDefinition = new DisplayDefinitionSegment(buffer, payload, SegmentLength);
                    break;
            }
        }
    }
}
