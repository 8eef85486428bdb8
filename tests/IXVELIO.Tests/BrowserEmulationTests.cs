/*
 * Checks that `InternetExplorerBrowserEmulation` writes and removes the browser-emulation value
 * for the running program. The value is stored under the current user's registry key.
 */
using IXVELIO.Browser;
using Microsoft.Win32;
using Xunit;

namespace IXVELIO.Tests
{
    public class BrowserEmulationTests
    {
        [Fact]
        public void EmulationIsWrittenForThisProgramAndDefaultRemovesIt()
        {
            const string key = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            // The registry value is named after the file name of the running executable, without
            // its path.
            string program = System.IO.Path.GetFileName(System.Environment.GetCommandLineArgs()[0]);

            Assert.True(InternetExplorerBrowserEmulation.SetBrowserEmulationVersion(BrowserEmulationVersion.Version11));
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
            {
                // Version 11 is written as the number 11000.
                Assert.Equal(11000, k.GetValue(program));
            }

            // Setting `Default` deletes the value instead of writing a number.
            Assert.True(InternetExplorerBrowserEmulation.SetBrowserEmulationVersion(BrowserEmulationVersion.Default));
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
            {
                Assert.Null(k.GetValue(program));
            }
        }
    }
}
