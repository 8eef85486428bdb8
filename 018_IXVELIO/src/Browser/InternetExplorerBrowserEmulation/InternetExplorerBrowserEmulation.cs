using System;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace IXVELIO.Browser
{
    /// <summary>
    /// The Internet Explorer version the WebBrowser control of this program emulates; the values
    /// are the FEATURE_BROWSER_EMULATION registry values.
    /// </summary>
    public enum BrowserEmulationVersion
    {
        Default = 0,
        Version7 = 7000,
        Version8 = 8000,
        Version8Standards = 8888,
        Version9 = 9000,
        Version9Standards = 9999,
        Version10 = 10000,
        Version10Standards = 10001,
        Version11 = 11000,
        Version11Edge = 11001
    }

    /// <summary>
    /// Reads and writes this program's entry under the current user's
    /// FEATURE_BROWSER_EMULATION key. It must be set before the first WebBrowser is created.
    /// </summary>
    public static class InternetExplorerBrowserEmulation
    {
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        private static string ProgramName => Path.GetFileName(Environment.GetCommandLineArgs()[0]);

        /// <summary>
        /// Default removes the entry. False when the registry cannot be written.
        /// </summary>
        public static bool SetBrowserEmulationVersion(BrowserEmulationVersion browserEmulationVersion)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
                {
                    if (key == null)
                    {
                        return false;
                    }
                    if (browserEmulationVersion != BrowserEmulationVersion.Default)
                    {
                        key.SetValue(ProgramName, (int)browserEmulationVersion, RegistryValueKind.DWord);
                    }
                    else
                    {
                        key.DeleteValue(ProgramName, false);
                    }
                    return true;
                }
            }
            catch (SecurityException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
