/*
 * Checks `Email.SendEmail` against a minimal SMTP server on a loopback port, then checks the
 * captured message. `ReceiveOneMail` is started before the send so that the server is already
 * waiting to accept the connection.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IXVELIO.Util;
using Xunit;

namespace IXVELIO.Tests
{
    public class EmailTests
    {
        /// <summary>A one-message SMTP server on 127.0.0.1 that returns the DATA it received.</summary>
        private static async Task<string> ReceiveOneMail(TcpListener listener)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                var data = new StringBuilder();
                // Sends the greeting first, since an SMTP client waits for it before sending any
                // command.
                writer.WriteLine("220 test");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Commands are matched by prefix, ignoring case. Every command other than DATA
                    // and QUIT gets a plain 250.
                    string cmd = line.ToUpperInvariant();
                    if (cmd.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go");
                        // Message lines are collected until a line holding only "." ends the DATA
                        // section.
                        while ((line = reader.ReadLine()) != ".")
                            data.AppendLine(line);
                        writer.WriteLine("250 queued");
                    }
                    else if (cmd.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        // After QUIT, the server returns what it collected; the connection closes
                        // when the `using` blocks end.
                        break;
                    }
                    else
                        writer.WriteLine("250 ok");
                }
                return data.ToString();
            }
        }

        [Fact]
        public async Task SendEmailDeliversTheMessageThroughTheConfiguredServer()
        {
            // Port 0 lets the OS choose a free port, which the settings below read back.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task<string> received = ReceiveOneMail(listener);

            var smtp = new Email.SMTPSetting { host = "127.0.0.1", port = ((IPEndPoint)listener.LocalEndpoint).Port, sender_email = "admin@example.com" };
            Assert.True(smtp.HasValidData());
            Email.SendEmail(smtp, "user@example.com", "Password Reset", "new password <b>x1</b>");

            // Waits for the server to finish the conversation before the listener is stopped.
            string data = await received;
            listener.Stop();
            Assert.Contains("Subject: Password Reset", data);
            Assert.Contains("user@example.com", data);
            Assert.False(Email.IsValidEmail("not an address"));
        }
    }
}
