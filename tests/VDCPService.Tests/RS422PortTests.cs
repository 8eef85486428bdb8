using System.Threading;
using VDCPService.SignalInterface;
using Xunit;

namespace VDCPService.Tests
{
    public class RS422PortTests
    {
        [Fact]
        public void VdcpFramesAreAnsweredWithAckOrNak()
        {
            // With no settings in the registry the port is COM1.
            using (SerialLine line = new SerialLine("COM1"))
            using (RS422Port port = new RS422Port())
            {
                port.AttachEvents();
                SerialLine.PumpDataReceived(port);

                // STX, count 2, command 10 01, checksum EF: sent in two pieces, answered once.
                line.Send(0x02, 0x02);
                Thread.Sleep(100);
                line.Send(0x10, 0x01, 0xEF);
                Assert.Equal(new byte[] { 0x04, 0x01, 0x11 }, line.Receive(3));

                // Wrong checksum.
                line.Send(0x02, 0x02, 0x10, 0x01, 0xEE);
                Assert.Equal(new byte[] { 0x05, 0x04 }, line.Receive(2));

                // A byte that starts no frame.
                line.Send(0x55);
                Assert.Equal(new byte[] { 0x05, 0x01 }, line.Receive(2));
            }
        }
    }
}
