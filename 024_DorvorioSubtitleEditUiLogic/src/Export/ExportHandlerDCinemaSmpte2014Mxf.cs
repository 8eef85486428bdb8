using Dorvorio.SubtitleEdit.Core.ContainerFormats.MaterialExchangeFormat;
using System;
using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.UiLogic.Export
{
    /// <summary>
    /// DCinema SMPTE 2014 timed text with its PNG images wrapped in an MXF container.
    /// </summary>
    public class ExportHandlerDCinemaSmpte2014Mxf : ExportHandlerDCinemaSmpte2014Png
    {
        /// <summary>File extension.</summary>
        public override string Extension => ".mxf";

        /// <summary>If the output name field should be used.</summary>
        public override bool UseFileName => true;

        /// <summary>Title of export.</summary>
        public override string Title => string.Format("Export to {0}", "DCinema SMPTE 2014 (MXF)");

        /// <summary>Optional reel duration, used as the MXF Container Duration.</summary>
        public TimeSpan? ReelDuration { get; set; }

        /// <summary>Optional reel length in frames, used as the MXF Container Duration. Takes precedence over ReelDuration.</summary>
        public long? ReelFrames { get; set; }

        private string _fileName = string.Empty;
        private readonly List<TimedTextMxfResource> _images = new List<TimedTextMxfResource>();

        /// <inheritdoc />
        protected override void PrepareOutput(string fileOrFolderName)
        {
            _fileName = fileOrFolderName;
            // Clearing here keeps images from an earlier export out of this container.
            _images.Clear();
        }

        /// <inheritdoc />
        protected override void SaveImage(string uuid, byte[] png)
        {
            // Guid.Parse throws on a malformed uuid, so image identifiers must be valid GUID
            // strings.
            _images.Add(new TimedTextMxfResource(Guid.Parse(uuid), "image/png", png));
        }

        /// <inheritdoc />
        protected override void SaveXml(string xml)
        {
            var mxf = new TimedTextMxfWriter();

            // ReelFrames wins whenever it is positive; a zero, negative or null value falls
            // through to ReelDuration, and if neither applies the writer keeps its own default
            // duration.
            if (ReelFrames is > 0)
            {
                mxf.ContainerDuration = ReelFrames.GetValueOrDefault();
            }
            else if (ReelDuration is { } d && d.TotalMilliseconds > 0)
            {
                mxf.ContainerDuration = GetReelFrames(d, FrameRate);
            }

            mxf.Resources.AddRange(_images);
            mxf.Write(_fileName, xml);

            // Images are dropped after writing so a reused handler does not carry them into the
            // next file.
            _images.Clear();
        }

        /// <summary>Computes the number of whole output frames in <paramref name="duration"/> at <paramref name="frameRate"/>, rounding half-up.</summary>
        public static long GetReelFrames(TimeSpan duration, double frameRate)
        {
            // A zero or negative frame rate would give a zero or negative frame count, so 24 fps
            // is assumed instead.
            if (frameRate <= 0)
            {
                frameRate = 24;
            }

            // Rounds half away from zero, so 1.5 frames becomes 2; e.g. 10.02 s at 24 fps is
            // 240.48, giving 240 frames.
            return (long)Math.Round(duration.TotalSeconds * frameRate, MidpointRounding.AwayFromZero);
        }
    }
}
