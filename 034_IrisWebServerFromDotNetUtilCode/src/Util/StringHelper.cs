using System;
using System.Text;

namespace IrisWebServerFromDotNetUtil.Code.Util
{
    class StringHelper
    {
        /// <summary>
        /// Returns the UTF-8 text decoded from Base64, or the input unchanged when it is not valid
        /// Base64 (including null).
        /// </summary>
        public static String GetBase64DecodeStringIfAvailable(String str)
        {
            try
            {
                // Plain strings that happen to be valid Base64, such as "abcd", are still decoded,
                // into bytes that may not be readable UTF-8 text.
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(str));

            }
            catch (Exception)
            {

            }
            return str;
        }
    }
}
