using System.IO;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    /// <summary>
    /// SCC checks for the web client, done with the captions decoder's own timecode scan.
    /// </summary>
    public static class SubtitleHelper
    {
        /// <summary>
        /// True when a caption line carries a 30-frame timecode (frame field 25 to 29). A file the
        /// decoder reports as not SCC throws, so the caller marks it as not valid SCC.
        /// </summary>
        public static bool IsSCC2997(string filePath)
        {
            bool invalidFormat = false;
            bool dropFrameTimecodes = false;
            bool is2997 = Captions_Decoder.ScenaristClosedCaption.CheckFor2997TimeCode(filePath, ref invalidFormat, ref dropFrameTimecodes);
            if (invalidFormat)
                throw new InvalidDataException("Not an SCC file: " + filePath);
            return is2997;
        }
    }
}
