/*
 * Checks that the Strings properties return the same embedded text under any UI culture, and that
 * a key without designer text falls back to words built from the key name.
 */
using System.Globalization;
using System.Threading;
using CommonControls.resources;
using Xunit;

namespace CommonControls.Tests
{
    public class StringsTests
    {
        [Fact]
        public void TextsComeFromTheEmbeddedStringsInAnyCulture()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-TW");
            Assert.Equal("Integrated + dialnorm", Strings.AudioLoudnessMeter_MeterValueDescription_Integrated_Dialnorm);
            // Carriage returns are removed so that line endings do not matter.
            Assert.StartsWith("Database Server: {0}\n\nConnected:", Strings.DBConnection_IsConnected_Tooltip_StringFormat.Replace("\r", ""));
            // A key with no designer text reads as words made from the key.
            Assert.Equal("Title Curio Captions", Strings.ToolWindow_Title_CurioCaptions);
        }
    }
}
