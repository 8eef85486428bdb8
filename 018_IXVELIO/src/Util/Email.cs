using System;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace IXVELIO.Util
{
    public class Email
    {
        /// <summary>
        /// The outgoing mail server a message is sent through, as stored in JSON settings. The
        /// password is the plain one by the time SendEmail gets it (stored encrypted, decrypted
        /// by the caller).
        /// </summary>
        public class SMTPSetting
        {
            public string host { get; set; }
            public int port { get; set; } = 25;
            public bool use_ssl { get; set; }
            public string username { get; set; }
            public string password { get; set; }
            public string sender_email { get; set; }
            public string sender_name { get; set; }

            /// <summary>A server, a port and a valid sender are needed to send anything.</summary>
            public bool HasValidData()
            {
                return !string.IsNullOrWhiteSpace(host) && port > 0 && IsValidEmail(sender_email ?? username);
            }
        }

        private static readonly Regex emailRegex = new Regex(@"^[^@\s""<>()\[\],;:]+@[^@\s""<>()\[\],;:]+\.[^@\s""<>()\[\],;:.]+$", RegexOptions.Compiled);

        /// <summary>name@domain.tld, nothing else around it.</summary>
        public static bool IsValidEmail(string sEmail)
        {
            if (string.IsNullOrWhiteSpace(sEmail))
                return false;
            return emailRegex.IsMatch(sEmail.Trim());
        }

        /// <summary>"Name &lt;address&gt;", or the address alone when there is no name.</summary>
        public static string GetEmailFormat(string sEmail, string sName)
        {
            if (string.IsNullOrWhiteSpace(sName))
                return sEmail;
            return sName.Trim() + " <" + sEmail + ">";
        }

        /// <summary>
        /// The user part of a login: "user@domain" and "DOMAIN\user" both give "user".
        /// </summary>
        public static string ExtractUsername(string sLogin)
        {
            if (string.IsNullOrEmpty(sLogin))
                return sLogin;
            int iAt = sLogin.IndexOf('@');
            if (iAt >= 0)
                return sLogin.Substring(0, iAt);
            int iSlash = sLogin.LastIndexOf('\\');
            if (iSlash >= 0)
                return sLogin.Substring(iSlash + 1);
            return sLogin;
        }

        /// <summary>Sends one HTML message; failures throw (SmtpException ...).</summary>
        public static void SendEmail(SMTPSetting smtp, string sToAddress, string sSubject, string sBody)
        {
            string sFrom = string.IsNullOrEmpty(smtp.sender_email) ? smtp.username : smtp.sender_email;
            using (var message = new MailMessage())
            {
                message.From = string.IsNullOrEmpty(smtp.sender_name) ? new MailAddress(sFrom) : new MailAddress(sFrom, smtp.sender_name);
                message.To.Add(sToAddress);
                message.Subject = sSubject;
                message.Body = sBody;
                message.IsBodyHtml = true;

                using (var client = new SmtpClient(smtp.host, smtp.port))
                {
                    client.EnableSsl = smtp.use_ssl;
                    if (!string.IsNullOrEmpty(smtp.username))
                        client.Credentials = new NetworkCredential(smtp.username, smtp.password);
                    client.Send(message);
                }
            }
        }
    }
}
