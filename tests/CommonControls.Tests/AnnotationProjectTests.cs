/*
 * Covers two import paths: turning a stored QC report config archive into a report config, and
 * reading a third-party QC report file. Each test instance makes its own folder under the system
 * temp path, and Dispose removes it. The constructor sets the application's temp parent folder to
 * the system temp path, so the code under test needs no app settings. ConfigZip builds the archive
 * bytes in memory, and the first test feeds them in through a QCReport_Data row.
 */
using System;
using System.IO;
using System.Linq;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using Ionic.Zip;
using Xunit;

namespace CommonControls.Tests
{
    public class AnnotationProjectTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix makes the folder unique, and xUnit creates a new instance for each test,
        /// so every test starts with its own empty folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "CommonControls.Tests." + Guid.NewGuid().ToString("N"));

        public AnnotationProjectTests()
        {
            Directory.CreateDirectory(dir);
            // As 008's AXUtilities does: the temp folder is given, not read from the app settings.
            CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.OverriddenAppTempParentDirectory = Path.GetTempPath();
        }

        public void Dispose()
        {
            // Passing true deletes whatever the tests wrote along with the folder itself.
            Directory.Delete(dir, true);
        }

        // A report config archive as the server stores it: config.json naming one XSLT entry,
        // with or without the XSLT file it names.
        static byte[] ConfigZip(bool withXslt)
        {
            // Both the zip and the stream are disposed when the method returns, so ToArray copies
            // the bytes out before that happens.
            using (var zip = new ZipFile())
            using (var ms = new MemoryStream())
            {
                // config.json has one entry, and it names csv.xslt as its XSLT file. The archive
                // counts as valid only when that file is also present, and the second case of the
                // test relies on this.
                zip.AddEntry("config.json", "{\"ReportEntries\":[{\"ID\":\"csv\",\"ReportName\":\"Findings (csv)\",\"Extension\":\".csv\",\"XSLT_FilePath\":\"csv.xslt\",\"ReportDefaultFileName\":\"report\"}]}");
                if (withXslt)
                    zip.AddEntry("csv.xslt", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/><xsl:template match=\"/\">x</xsl:template></xsl:stylesheet>");
                // The archive is written into the memory stream before the stream's bytes are
                // taken.
                zip.Save(ms);
                return ms.ToArray();
            }
        }

        [Fact]
        public void QcReportConfigZipIsValidatedBeforeItsEntriesAreUsed()
        {
            // With the complete archive, the archive's own entries are used, so IsBuiltIn is false
            // and its report name is listed.
            var config = QCReportManager.QCReport_Data_To_QCReportConfig(new IrisDB.cPostGresDatabase.QCReport_Data { config_id = 1, data = ConfigZip(true) });
            Assert.False(config.IsBuiltIn);
            Assert.Contains(config.ReportEntries, e => e.ReportName == "Findings (csv)");

            // An entry naming a missing XSLT file makes the archive invalid: the built-in config is used.
            config = QCReportManager.QCReport_Data_To_QCReportConfig(new IrisDB.cPostGresDatabase.QCReport_Data { config_id = 1, data = ConfigZip(false) });
            // With the same row minus csv.xslt, the built-in config comes back, and none of the
            // invalid archive's entries reach it.
            Assert.True(config.IsBuiltIn);
            Assert.DoesNotContain(config.ReportEntries, e => e.ReportName == "Findings (csv)");
        }

        [Fact]
        public void BatonReportIsImportedAndAFileOfUnknownFormatRefused()
        {
            string report = Path.Combine(dir, "baton.xml");
            // The report file has a top-level file path and summary, one video stream with a frame
            // rate field, and one error spanning frames 10 to 20.
            File.WriteAllText(report,
                "<taskReport>" +
                "<toplevelinfo Filepath=\"D:\\media\\feature.mxf\" Summary=\"1 error\"/>" +
                "<streamnode name=\"Video\"><info><field name=\"Frame Rate\" value=\"25\"/></info>" +
                "<error startframeindex=\"10\" endframeindex=\"20\" description=\"Black frames\"/>" +
                "</streamnode></taskReport>");

            // The second argument is false in both calls of this test.
            var imported = Import3rdPartyReportHelper.Import(new Import3rdPartyReportHelper.ImportReportParam { path = report }, false);
            Assert.Equal(Import3rdPartyReportHelper.ImportDatas.ReportType.BATON, imported.reportType);
            Assert.Equal("D:\\media\\feature.mxf", imported.videoFilepath);
            var finding = Assert.Single(imported.datas);
            Assert.Equal("Black frames", finding.description);
            // The finding's level is an int, so it is compared with the ERROR member cast to int.
            Assert.Equal((int)Import3rdPartyReportHelper.Level.ERROR, finding.level);
            Assert.Equal(10, finding.startFrameNo);
            Assert.Equal(20, finding.endFrameNo);

            string unknown = Path.Combine(dir, "notes.txt");
            File.WriteAllText(unknown, "not a QC report");
            // A file that is not a known report format gives null rather than an exception.
            Assert.Null(Import3rdPartyReportHelper.Import(new Import3rdPartyReportHelper.ImportReportParam { path = unknown }, false));
        }
    }
}
