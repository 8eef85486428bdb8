/*
 * Formats DateTime values with the culture held by the InstanceManager singleton. The culture is
 * read again on every call, so a culture change applies to the next string.
 */
using CommonControls.Code.MainPlayer.Applications;
using IXVELIO.ProgramPattern;
using System;

namespace CommonControls.Code.MainPlayer.DataTypeHandle
{
    public static class DateTimeExtensions
    {
        public static string ToStringForCurrentCultureInfo(this DateTime self)
        {
            InstanceManager instanceManager = Singleton<InstanceManager>.Instance;
            // With no format string this uses the culture's general "G" pattern: short date plus
            // long time.
            return self.ToString(instanceManager.currentCulture);
        }

        public static string ToShortDateStringForCurrentCultureInfo(this DateTime self)
        {
            InstanceManager instanceManager = Singleton<InstanceManager>.Instance;
            // "d" selects that culture's standard short date pattern.
            return self.ToString("d", instanceManager.currentCulture);
        }

        public static string ToShortTimeStringForCurrentCultureInfo(this DateTime self)
        {
            InstanceManager instanceManager = Singleton<InstanceManager>.Instance;
            // "t" selects that culture's standard short time pattern.
            return self.ToString("t", instanceManager.currentCulture);
        }
    }
}
