// Stand-in for the WebSocket transport under WampSharp's default host (Fleck): a minimal
// RFC 6455 server over TcpListener (optionally TLS with the given certificate) that accepts the
// upgrade with one of the offered WAMP subprotocols and reads and writes text frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace WampSharp.V2.Transport
{
    internal sealed class WebSocketListener
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly ICollection<string> subprotocols;
        private readonly Action<WebSocketConnection> onConnection;
        private volatile bool stopped;

        public WebSocketListener(IPAddress address, int port, X509Certificate2 certificate, ICollection<string> subprotocols, Action<WebSocketConnection> onConnection)
        {
            listener = new TcpListener(address, port);
            this.certificate = certificate;
            this.subprotocols = subprotocols;
            this.onConnection = onConnection;
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "WAMP WebSocket listener" }.Start();
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { if (stopped) return; continue; }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "WAMP WebSocket connection" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                Stream stream = client.GetStream();
                if (certificate != null)
                {
                    var ssl = new SslStream(stream, false);
                    ssl.AuthenticateAsServer(certificate);
                    stream = ssl;
                }
                string subprotocol;
                if (!Handshake(stream, out subprotocol))
                {
                    client.Close();
                    return;
                }
                var connection = new WebSocketConnection(client, stream, subprotocol);
                onConnection(connection);
                connection.ReadLoop();
            }
            catch (Exception)
            {
                client.Close();
            }
        }

        private bool Handshake(Stream stream, out string subprotocol)
        {
            subprotocol = null;
            var request = ReadHeader(stream);
            if (request == null)
                return false;
            var lines = request.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string key;
            // Only the GET line and Sec-WebSocket-Key are checked. Upgrade, Connection and
            // Sec-WebSocket-Version are not validated as RFC 6455 and Fleck require.
            if (!lines[0].StartsWith("GET ", StringComparison.Ordinal) || !headers.TryGetValue("Sec-WebSocket-Key", out key))
            {
                WriteAscii(stream, "HTTP/1.1 400 Bad Request\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                return false;
            }
            string offered;
            if (headers.TryGetValue("Sec-WebSocket-Protocol", out offered))
            {
                subprotocol = offered.Split(',').Select(p => p.Trim()).FirstOrDefault(p => subprotocols.Contains(p));
                if (subprotocol == null)
                {
                    WriteAscii(stream, "HTTP/1.1 400 Bad Request\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                    return false;
                }
            }
            string accept;
            using (var sha1 = SHA1.Create())
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var response = new StringBuilder();
            response.Append("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n");
            response.Append("Sec-WebSocket-Accept: ").Append(accept).Append("\r\n");
            if (subprotocol != null)
                response.Append("Sec-WebSocket-Protocol: ").Append(subprotocol).Append("\r\n");
            response.Append("\r\n");
            WriteAscii(stream, response.ToString());
            return true;
        }

        private static string ReadHeader(Stream stream)
        {
            var bytes = new List<byte>();
            while (bytes.Count < 16384)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return null;
                bytes.Add((byte)b);
                int n = bytes.Count;
                if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
                    return Encoding.ASCII.GetString(bytes.ToArray());
            }
            return null;
        }

        private static void WriteAscii(Stream stream, string text)
        {
            var data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }
    }

    internal sealed class WebSocketConnection
    {
        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly object sendLock = new object();
        private int closed, closeSent;

        public WebSocketConnection(TcpClient client, Stream stream, string subprotocol)
        {
            this.client = client;
            this.stream = stream;
            Subprotocol = subprotocol;
        }

        public string Subprotocol { get; private set; }

        public event Action<string> MessageReceived;

        public event Action Closed;

        internal void ReadLoop()
        {
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    var header = ReadExactly(2);
                    bool fin = (header[0] & 0x80) != 0;
                    int opcode = header[0] & 0x0F;
                    // Unmasked client frames are accepted and read as-is. RFC 6455 requires a
                    // server to fail the connection when a client sends an unmasked frame.
                    bool masked = (header[1] & 0x80) != 0;
                    long length = header[1] & 0x7F;
                    if (length == 126)
                    {
                        var ext = ReadExactly(2);
                        length = (ext[0] << 8) | ext[1];
                    }
                    else if (length == 127)
                    {
                        var ext = ReadExactly(8);
                        length = 0;
                        for (int i = 0; i < 8; i++)
                            length = (length << 8) | ext[i];
                    }
                    var mask = masked ? ReadExactly(4) : null;
                    var payload = ReadExactly(checked((int)length));
                    if (mask != null)
                        for (int i = 0; i < payload.Length; i++)
                            payload[i] ^= mask[i % 4];

                    switch (opcode)
                    {
                        case 0x0: // continuation
                        case 0x1: // text
                        // Binary frames are decoded as UTF-8 and raised through MessageReceived
                        // like text. Fleck reports binary messages through a separate binary
                        // callback.
                        case 0x2: // binary
                            message.Write(payload, 0, payload.Length);
                            if (fin)
                            {
                                var text = Encoding.UTF8.GetString(message.ToArray());
                                message.SetLength(0);
                                MessageReceived?.Invoke(text);
                            }
                            break;
                        case 0x8: // close: answered here, so Close() sends no second close frame
                            SendFrame(0x8, payload);
                            Interlocked.Exchange(ref closeSent, 1);
                            return;
                        case 0x9: // ping
                            SendFrame(0xA, payload);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Close();
            }
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        public void Send(string text)
        {
            SendFrame(0x1, Encoding.UTF8.GetBytes(text));
        }

        private void SendFrame(int opcode, byte[] payload)
        {
            var header = new List<byte> { (byte)(0x80 | opcode) };
            if (payload.Length < 126)
                header.Add((byte)payload.Length);
            else if (payload.Length <= ushort.MaxValue)
            {
                header.Add(126);
                header.Add((byte)(payload.Length >> 8));
                header.Add((byte)payload.Length);
            }
            else
            {
                header.Add(127);
                for (int i = 7; i >= 0; i--)
                    header.Add((byte)((long)payload.Length >> (8 * i)));
            }
            lock (sendLock)
            {
                stream.Write(header.ToArray(), 0, header.Count);
                stream.Write(payload, 0, payload.Length);
                stream.Flush();
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            if (Interlocked.Exchange(ref closeSent, 1) == 0)
            {
                try
                {
                    lock (sendLock)
                    {
                        var frame = new byte[] { 0x88, 0x00 };
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception) { }
            }
            try { client.Close(); } catch (Exception) { }
            Closed?.Invoke();
        }
    }
}
