/*
 * Tries to read the input as Base64 and return it as UTF-8 text, and returns the unchanged input
 * when decoding throws.
 */
using System;
using System.Text;

namespace IrisWebServerFromDotNetUtil.Code.Util
{
    class StringHelper
    {
        public static string GetBase64DecodeStringIfAvailable(string str)
        {
            try
			{
				var stringByte = Convert.FromBase64String(str);
				return Encoding.UTF8.GetString(stringByte);
			}
            catch (Exception) { }
            return str;
        }
    }
}
