/*
 * Holds version strings that other code matches by exact equality, and a helper that flattens
 * multi-line element text.
 */
namespace DoviXML
{
    internal class Common
    {
        public static string Version510 = "5.1.0";
        public static string Version500 = "5.0.0";
        public static string Version402 = "4.0.2";
        public static string Version205 = "2.0.5";
        public static string CleanUpString(string sText)
        {
            string sMetadata = null;
            if (sText != null)
            {
                // Only CRLF splits lines, so text with lone LFs stays one piece. Each piece is
                // trimmed and joined with one space, so " 24/1 \r\n" gives "24/1".
                string[] sMetadataSplit = sText.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (sMetadataSplit != null)
                {
                    for (int metaIndex = 0; metaIndex < sMetadataSplit.Length; metaIndex++)
                    {
                        if (sMetadata != null)
                        {
                            sMetadata += " ";
                        }
                        sMetadata += sMetadataSplit[metaIndex].Trim();
                    }
                }
            }

            // Null input, or input made only of CRLFs, yields an empty string rather than null.
            if (sMetadata == null)
            {
                return "";
            }
            else
            {
                return sMetadata;
            }
        }
    }
}
