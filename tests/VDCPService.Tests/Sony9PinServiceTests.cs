using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using WCFService;
using Xunit;
using VdcpService = VDCPService.VDCPService;

namespace VDCPService.Tests
{
    /// <summary>
    /// VDCPService started on COM7 the way its console mode starts it, with a pseudo-terminal for
    /// the line and PlayerHost for the player.
    /// </summary>
    public sealed class ServiceOnCom7 : IDisposable
    {
        public const int ComPort = 7;
        public readonly SerialLine Line = new SerialLine("COM" + ComPort);
        public readonly PlayerHost Player = new PlayerHost(ComPort);
        public readonly VdcpService Service = new VdcpService();

        public ServiceOnCom7()
        {
            Player.TimeCode = new byte[] { 0x10, 0x20, 0x30, 0x01 };
            Service.StartService(ComPort);
            SerialLine.PumpDataReceived(typeof(VdcpService).GetField("ioPort", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Service));
            // The player client connects within its 5 s retry, then polls status and timecode.
            Sony9PinServiceTests.Until(() => Service.nTimeCode.SequenceEqual(Player.TimeCode) && Service.nVTRStatus == VTRStatus.vtrSTOP, 60000);

            // Mono's net.tcp takes one message in per 50 ms on each session (its
            // TcpDuplexSessionChannel.TryReceive sleeps 50 ms first), fewer than the 50 a second
            // the service's polls send, so the queue grows and commands wait behind it. The polls
            // stop here, once the player's timecode and state are in, and the queue drains.
            Service.StopService();
            int polls;
            do
            {
                polls = Player.Polls;
                Thread.Sleep(500);
            } while (Player.Polls != polls);
        }

        public void Dispose()
        {
            Player.Dispose();
            Line.Dispose();
        }
    }

    public class Sony9PinServiceTests : IClassFixture<ServiceOnCom7>
    {
        static readonly byte[] ACK = { 0x10, 0x01, 0x11 };
        readonly ServiceOnCom7 vdcp;

        public Sony9PinServiceTests(ServiceOnCom7 fixture)
        {
            vdcp = fixture;
        }

        internal static void Until(Func<bool> condition, int timeoutMs = 10000)
        {
            for (int waited = 0; !condition(); waited += 10)
            {
                Assert.True(waited < timeoutMs, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Sends a command frame, checks its ACK and waits for the player to show it.
        /// </summary>
        void Command(Func<bool> shown, params byte[] frame)
        {
            vdcp.Line.Send(frame);
            Assert.Equal(ACK, vdcp.Line.Receive(3));
            Until(shown);
        }

        [Fact]
        public void PlayIsAckedAndMovesThePlayer()
        {
            vdcp.Player.State = VTRStatus.Stop;
            Command(() => vdcp.Player.State == VTRStatus.Playing, 0x20, 0x01, 0x21);
        }

        [Fact]
        public void StatusQueriesAnswerWithThePlayersTimecodeAndState()
        {
            // Status sense with timecode: still/play header 74 04, then the player's timecode.
            vdcp.Line.Send(0x61, 0x0C, 0x01, 0x6E);
            Assert.Equal(new byte[] { 0x74, 0x04, 0x10, 0x20, 0x30, 0x01, 0xD9 }, vdcp.Line.Receive(7));

            // Status bytes 0 to 2 for the player's Stop: byte 1 0xA0, byte 2 0x80.
            vdcp.Line.Send(0x61, 0x20, 0x03, 0x84);
            Assert.Equal(new byte[] { 0x73, 0x20, 0x00, 0xA0, 0x80, 0xB3 }, vdcp.Line.Receive(6));
        }

        [Fact]
        public void CueSendsTheTimecodeToThePlayer()
        {
            Command(() => vdcp.Player.CuedTimeCode != null && vdcp.Player.CuedTimeCode.SequenceEqual(new byte[] { 0x01, 0x02, 0x03, 0x04 }),
                0x24, 0x31, 0x01, 0x02, 0x03, 0x04, 0x5F);
        }

        [Fact]
        public void EjectAndStandbyOffStopThePlayer()
        {
            foreach (byte command in new byte[] { 0x0F, 0x04 })
            {
                vdcp.Player.State = VTRStatus.Playing;
                Command(() => vdcp.Player.State == VTRStatus.Stop, 0x20, command, (byte)(0x20 + command));
            }
        }

        [Fact]
        public void BadChecksumGetsANak()
        {
            vdcp.Line.Send(0x20, 0x01, 0x22);
            Assert.Equal(new byte[] { 0x11, 0x12, 0x04, 0x27 }, vdcp.Line.Receive(4));
        }

        class LogCallback : ISrvContractRemoteCtrlCallback
        {
            public readonly List<string> Messages = new List<string>();
            public void OnLogMessageCallback(string msgLog)
            {
                lock (Messages) Messages.Add(msgLog);
            }
        }

        [Fact]
        public void LogContractReturnsTheLastFrames()
        {
            LogCallback callback = new LogCallback();
            string uri = string.Format(RemoteCtrlSettings.URI.Replace("localhost", "127.0.0.1"), RemoteCtrlSettings.URIPort + ServiceOnCom7.ComPort);
            DuplexChannelFactory<ISrvContractRemoteCtrl> factory = new DuplexChannelFactory<ISrvContractRemoteCtrl>(new InstanceContext(callback), new NetTcpBinding(), new EndpointAddress(uri));
            try
            {
                vdcp.Line.Send(0x20, 0x00, 0x20);
                Assert.Equal(ACK, vdcp.Line.Receive(3));
                factory.CreateChannel().GetLogMessage();
                // The stop frame in, then its ACK out (each callback takes Mono 50 ms to take in).
                Until(() =>
                {
                    lock (callback.Messages)
                    {
                        int stopIn = callback.Messages.FindLastIndex(m => m.Contains("IN  < 20 00 20"));
                        return stopIn >= 0 && callback.Messages.Skip(stopIn).Any(m => m.Contains("OUT > 10 01 11"));
                    }
                }, 10000);
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
