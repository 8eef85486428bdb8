using System;
using System.Text;
using System.Text.RegularExpressions;

namespace IXVELIO.Util
{
    public class Base64Helper
    {
        private static readonly Regex base64Regex = new Regex(@"^[A-Za-z0-9+/]*={0,2}$", RegexOptions.Compiled);

        /// <summary>
        /// Arguments may come Base64-encoded or plain: a string that is well-formed Base64 of
        /// UTF-8 text is decoded, anything else is returned as given.
        /// </summary>
        public static string GetBase64DecodeStringIfAvailable(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            string trimmed = s.Trim();
            if (trimmed.Length % 4 != 0 || !base64Regex.IsMatch(trimmed))
                return s;
            try
            {
                byte[] bytes = Convert.FromBase64String(trimmed);
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (Exception)
            {
                return s;
            }
        }
    }
}
