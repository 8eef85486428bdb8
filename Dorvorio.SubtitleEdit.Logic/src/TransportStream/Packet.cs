using System;

namespace Dorvorio.SubtitleEdit.Logic.TransportStream
{
    /// <summary>
    /// One MPEG transport stream packet (188 bytes, ISO/IEC 13818-1): its 4-byte header, the
    /// adaptation field it may carry and the payload after it.
    /// </summary>
    public class Packet
    {
        public int SyncByte { get; set; }
        public bool TransportErrorIndicator { get; set; }
        public bool PayloadUnitStartIndicator { get; set; }
        public int PacketId { get; set; }
        public int ScramblingControl { get; set; }
        public int AdaptationFieldControl { get; set; }
        public int ContinuityCounter { get; set; }
        public int AdaptationFieldLength { get; set; }
        public byte[] Payload { get; set; }

        /// <summary>
        /// A payload that opens a PES packet of a video stream (stream id 0xE0 to 0xEF).
        /// </summary>
        public bool IsVideoStream => Payload != null && Payload.Length > 3 && Payload[0] == 0 && Payload[1] == 0 && Payload[2] == 1 && Payload[3] >= 0xE0 && Payload[3] <= 0xEF;

        public Packet(byte[] packetBuffer)
        {
            SyncByte = packetBuffer[0];
            TransportErrorIndicator = (packetBuffer[1] & 0x80) != 0;
            PayloadUnitStartIndicator = (packetBuffer[1] & 0x40) != 0;
            PacketId = ((packetBuffer[1] & 0x1F) << 8) | packetBuffer[2];
            ScramblingControl = packetBuffer[3] >> 6;
            AdaptationFieldControl = (packetBuffer[3] & 0x30) >> 4;
            ContinuityCounter = packetBuffer[3] & 0x0F;
            AdaptationFieldLength = AdaptationFieldControl > 1 ? packetBuffer[4] + 1 : 0;
            if (AdaptationFieldControl == 1 || AdaptationFieldControl == 3)
            {
                int payloadStart = 4 + AdaptationFieldLength;
                if (packetBuffer.Length > payloadStart)
                {
                    Payload = new byte[packetBuffer.Length - payloadStart];
                    Buffer.BlockCopy(packetBuffer, payloadStart, Payload, 0, Payload.Length);
                }
            }
        }
    }
}
