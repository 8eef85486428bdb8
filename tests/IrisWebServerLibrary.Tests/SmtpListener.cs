/*
 * Fakes an SMTP server for mail-sending tests. The constructor binds a loopback listener on a port
 * the system picks and starts a background thread that accepts connections, serving each one on
 * its own background thread. Serve answers commands line by line, storing AUTH credentials into
 * AuthUser and AuthPassword and each message body into Messages. NextMessage takes those bodies in
 * arrival order, and disposing stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IrisWebServerLibrary.Tests
{
    /// <summary>
    /// A small SMTP server on 127.0.0.1 for the tests: it offers AUTH LOGIN/PLAIN, keeps the
    /// user and password it was given and each message's DATA.
    /// </summary>
    public class SmtpListener : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();
        public string AuthUser;
        public string AuthPassword;
        /// <summary>
        /// Only meaningful once the listener has started, since port 0 is replaced by the assigned
        /// port when it binds.
        /// </summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public SmtpListener()
        {
            listener.Start();
            new Thread(() =>
            {
                // AcceptTcpClient throws once Dispose stops the listener, and the catch then ends
                // this thread quietly.
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Decodes one base64 line to UTF-8 text, which is how AUTH sends the user and password.
        /// </summary>
        static string B64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var r = new StreamReader(stream, Encoding.ASCII))
            using (var w = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                w.WriteLine("220 localhost ESMTP test");
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    // Only the first word, upper-cased, chooses the reply, so "ehlo" and "EHLO"
                    // are treated alike; commands not handled below, such as MAIL and RCPT, just
                    // get 250.
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    // Advertising both AUTH methods lets a client pick either branch below.
                    if (verb == "EHLO") { w.WriteLine("250-localhost"); w.WriteLine("250 AUTH LOGIN PLAIN"); }
                    else if (verb == "HELO") w.WriteLine("250 localhost");
                    else if (line.StartsWith("AUTH LOGIN", StringComparison.OrdinalIgnoreCase))
                    {
                        w.WriteLine("334 VXNlcm5hbWU6");
                        AuthUser = B64(r.ReadLine());
                        w.WriteLine("334 UGFzc3dvcmQ6");
                        AuthPassword = B64(r.ReadLine());
                        w.WriteLine("235 ok");
                    }
                    else if (line.StartsWith("AUTH PLAIN", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] parts = line.Split(' ');
                        string data = parts.Length > 2 ? parts[2] : null;
                        // When AUTH PLAIN arrives without its payload, an empty 334 prompt asks
                        // for it on the next line.
                        if (data == null) { w.WriteLine("334 "); data = r.ReadLine(); }
                        // The decoded PLAIN payload holds three NUL-separated fields, an
                        // authorization identity, the user and the password, so indexes 1 and 2
                        // are taken.
                        string[] fields = B64(data).Split('\0');
                        AuthUser = fields[1];
                        AuthPassword = fields[2];
                        w.WriteLine("235 ok");
                    }
                    else if (verb == "DATA")
                    {
                        w.WriteLine("354 go on");
                        var sb = new StringBuilder();
                        while ((line = r.ReadLine()) != null && line != ".")
                        {
                            // Reverses dot-stuffing: a line sent as "..x" is stored as ".x", while
                            // a lone "." ends the message.
                            sb.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                        }
                        Messages.Add(sb.ToString());
                        w.WriteLine("250 queued");
                    }
                    else if (verb == "QUIT") { w.WriteLine("221 bye"); return; }
                    else w.WriteLine("250 ok");
                }
            }
        }

        public string NextMessage()
        {
            // Blocks up to 30 seconds for the next message and throws if none arrives, so a test
            // fails instead of hanging.
            if (!Messages.TryTake(out string m, TimeSpan.FromSeconds(30)))
            {
                throw new Exception("no mail arrived");
            }
            return m;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
