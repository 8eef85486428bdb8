using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace VDCPService.Tests
{
    /// <summary>
    /// A serial line made of a socat pseudo-terminal pair: the port under test opens "COMn" (a
    /// link in the current directory, which is where Mono opens a bare port name) and the test
    /// talks through Peer, the other end.
    /// </summary>
    public sealed class SerialLine : IDisposable
    {
        static readonly string lineDir = Path.Combine(Path.GetTempPath(), "vdcp-lines-" + Process.GetCurrentProcess().Id);

        readonly Process socat;
        public readonly SerialPort Peer;

        public SerialLine(string portName)
        {
            Directory.CreateDirectory(lineDir);
            Environment.CurrentDirectory = lineDir;
            string link = Path.Combine(lineDir, portName), peerLink = link + ".peer";
            File.Delete(link);
            File.Delete(peerLink);
            socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={link} pty,raw,echo=0,link={peerLink}") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(link) && File.Exists(peerLink)); i++)
                Thread.Sleep(50);

            Peer = new SerialPort(peerLink) { ReadTimeout = 10000 };
            Peer.Open();
        }

        public void Send(params byte[] frame)
        {
            Peer.Write(frame, 0, frame.Length);
        }

        public byte[] Receive(int count)
        {
            byte[] reply = new byte[count];
            for (int got = 0; got < count;)
                got += Peer.Read(reply, got, count - got);
            return reply;
        }

        /// <summary>
        /// Mono's SerialPort never raises DataReceived: this calls the port class's own handler
        /// (ioPort_DataReceived) whenever bytes wait on its SerialPort, as the event would.
        /// </summary>
        public static void PumpDataReceived(object port)
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            SerialPort serialPort = (SerialPort)port.GetType().GetField("ioPort", flags).GetValue(port);
            MethodInfo handler = port.GetType().GetMethod("ioPort_DataReceived", flags);
            new Thread(() =>
            {
                try
                {
                    while (serialPort.IsOpen)
                    {
                        if (serialPort.BytesToRead > 0)
                            handler.Invoke(port, new object[] { serialPort, null });
                        Thread.Sleep(1);
                    }
                }
                catch (Exception)
                {
                    // The port was closed under the pump.
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Peer.Close();
            if (!socat.HasExited)
                socat.Kill();
        }
    }
}
