using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.TransportStream
{
    /// <summary>The regions a page shows and where (EN 300 743, 7.2.2).</summary>
    public class PageCompositionSegment
    {
        public List<PageCompositionSegmentRegion> Regions { get; set; } = new List<PageCompositionSegmentRegion>();

        public PageCompositionSegment(byte[] buffer, int index, int length)
        {
            // Page time-out and state (2 bytes) come before the regions.
            for (int i = index + 2; i + 6 <= index + length; i += 6)
            {
                Regions.Add(new PageCompositionSegmentRegion
                {
                    RegionId = buffer[i],
                    RegionHorizontalAddress = (buffer[i + 2] << 8) | buffer[i + 3],
                    RegionVerticalAddress = (buffer[i + 4] << 8) | buffer[i + 5],
                });
            }
        }
    }

    public class PageCompositionSegmentRegion
    {
        public int RegionId { get; set; }
        public int RegionHorizontalAddress { get; set; }
        public int RegionVerticalAddress { get; set; }
    }

    /// <summary>A region's size and the objects placed in it (EN 300 743, 7.2.3).</summary>
    public class RegionCompositionSegment
    {
        public int RegionId { get; set; }
        public List<RegionCompositionSegmentObject> Objects { get; set; } = new List<RegionCompositionSegmentObject>();

        public RegionCompositionSegment(byte[] buffer, int index, int length)
        {
            RegionId = buffer[index];
            // Version, size, depth, CLUT id and default pixel codes (9 bytes) come before the objects.
            int i = index + 10;
            while (i + 6 <= index + length)
            {
                int objectType = buffer[i + 2] >> 6;
                Objects.Add(new RegionCompositionSegmentObject
                {
                    ObjectHorizontalPosition = ((buffer[i + 2] & 0x0F) << 8) | buffer[i + 3],
                    ObjectVerticalPosition = ((buffer[i + 4] & 0x0F) << 8) | buffer[i + 5],
                });
                // Character objects (types 1 and 2) add their foreground and background codes.
                i += (objectType == 1 || objectType == 2) ? 8 : 6;
            }
        }
    }

    public class RegionCompositionSegmentObject
    {
        public int ObjectHorizontalPosition { get; set; }
        public int ObjectVerticalPosition { get; set; }
    }

    /// <summary>
    /// The display the page is authored for (EN 300 743, 7.2.1). The stream gives width and
    /// height minus one; these hold the real sizes. The window minimums are null when the
    /// segment has no display window.
    /// </summary>
    public class DisplayDefinitionSegment
    {
        public int DisplayWith { get; set; }
        public int DisplayHeight { get; set; }
        public int? DisplayWindowHorizontalPositionMinimum { get; set; }
        public int? DisplayWindowVerticalPositionMinimum { get; set; }

        public DisplayDefinitionSegment(byte[] buffer, int index, int length)
        {
            bool bDisplayWindow = (buffer[index] & 0x08) != 0;
            DisplayWith = ((buffer[index + 1] << 8) | buffer[index + 2]) + 1;
            DisplayHeight = ((buffer[index + 3] << 8) | buffer[index + 4]) + 1;
            if (bDisplayWindow && length >= 13)
            {
                DisplayWindowHorizontalPositionMinimum = (buffer[index + 5] << 8) | buffer[index + 6];
                DisplayWindowVerticalPositionMinimum = (buffer[index + 9] << 8) | buffer[index + 10];
            }
        }
    }
}
