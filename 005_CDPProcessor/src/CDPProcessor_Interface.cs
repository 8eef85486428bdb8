using System.Runtime.InteropServices;

namespace CDPProcessor
{
    /// <summary>
    /// The COM face of CDPProcessor_Class, handed out by Exports.GetClass: one processor for
    /// several caption, Teletext and DVB tracks, each known by its track identifier.
    /// </summary>
    [ComVisible(true)]
    [Guid("04E970EF-37E4-43FA-80E3-EE8DCF19B9D6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface CDPProcessor_Interface
    {
        void Initialise(bool bAspectRatio169, ulong iTrackIdentifier);
        void Close(ulong iTrackIdentifier);
        void ProcessPreProcessedDVBPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, ulong iTrackIdentifier);
        string ProcessDVBPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, bool bIsPreProcessed, ulong iTrackIdentifier);
        void ProcessPreProcessedTeletextPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, int iPageNumber, ulong iTrackIdentifier);
        string ProcessTeletextPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, int iPageNumber, ulong iTrackIdentifier);
        string ProcessCDP(byte[] cdp, int i608Channel, int i708Service, int iFrameNumber, double dblFrameRate, ulong iTrackIdentifier);
        void ProcessPreProcessedCaptions(byte[] cdp, int i608Channel, int i708Service, int iFrameNumber, double dblFrameRate, ulong iTrackIdentifier);
        byte[] GetNextCDP();
        void DecodeMPGStream();
        void ResetCDPProcessor(bool bWideScreen, int iTrackType, string sTrackTypeName, ulong iTrackIdentifier, string sTempFolder);
        void WriteASTFiles(string sFolder);
        void SetSubtitleMode(bool bPreprocessed, string sCacheFolder);
    }

    /// <summary>
    /// The COM event source of CDPProcessor_Class. The processor raises no events.
    /// </summary>
    [ComVisible(true)]
    [Guid("8526CDB8-8A8E-4A27-877F-C3126A2E3DA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface CDPProcessor_Events
    {
    }
}
