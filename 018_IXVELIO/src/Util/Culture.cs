using System.Globalization;
using System.Threading;

namespace IXVELIO.Util
{
    public class Culture
    {
        /// <summary>
        /// Makes the culture the one this thread and every new thread format and parse with, so
        /// numbers and dates read the same on every machine. Null means the invariant culture.
        /// </summary>
        public static void SetDefaultCulture(CultureInfo culture = null)
        {
            culture = culture ?? CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
