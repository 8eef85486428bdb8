/*
 * Checks the dialogue-list export: `CreateXlsx` builds a workbook whose first sheet the test
 * unzips and reads cell by cell. `FormatTime` is tested on its own for frame rounding and negative
 * times.
 */
using Dorvorio.SubtitleEdit.Features.Files.ExportDialogueList;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Dorvorio.SubtitleEdit.Tests;

public class DialogueListExporterTests
{
    [Fact]
    public void CreateXlsxRowsReadBack()
    {
        var rows = new[]
        {
            new DialogueListRow(1, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3), "<i>Hello</i>\nworld", "", "Ann", "", 0, false),
            new DialogueListRow(2, TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(5.5), "Bye", "", "Bob", "", 0, true),
        };
        var options = new DialogueListOptions
        {
            Columns = { DialogueListColumn.Number, DialogueListColumn.Start, DialogueListColumn.Gap, DialogueListColumn.Text, DialogueListColumn.Actor, DialogueListColumn.Forced },
        };

        // The same 25 is passed as the last argument here as in the `FormatTime` calls below.
        var xlsx = DialogueListExporter.CreateXlsx(rows, options, 25);

        using var zip = new ZipArchive(new MemoryStream(xlsx));
        XNamespace ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        var sheet = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml")!.Open());
        var read = sheet.Descendants(ns + "row")
            .Select(r => r.Elements(ns + "c").ToDictionary(c => (string)c.Attribute("r"), c => c.Value))
            .ToList();
        Assert.Equal(3, read.Count);
        Assert.Equal("#", read[0]["A1"]);
        Assert.Equal("Forced", read[0]["F1"]);
        Assert.Equal("1", read[1]["A2"]);
        Assert.Equal("00:00:01,000", read[1]["B2"]);
        // The gap is the next cue's start minus this cue's end: 4 s − 3 s = 1 s.
        Assert.Equal("00:00:01,000", read[1]["C2"]);
        // The italic tags are removed, and the line break is kept.
        Assert.Equal("Hello\nworld", read[1]["D2"]);
        Assert.Equal("Ann", read[1]["E2"]);
        Assert.False(read[2].ContainsKey("C3")); // the last line has no gap
        Assert.Equal("Yes", read[2]["F3"]);
    }

    [Fact]
    public void FrameTimeCodeCarriesRoundedUpFrameIntoSeconds()
    {
        // At 25 fps, 1990 ms is 1 s plus 0.99 × 25 = 24.75 frames. Rounding up gives 25 frames,
        // which carries into a whole second.
        Assert.Equal("00:00:02:00", DialogueListExporter.FormatTime(TimeSpan.FromMilliseconds(1990), DialogueListTimeCodeFormat.Frames, 25));
        Assert.Equal("-00:00:00,200", DialogueListExporter.FormatTime(TimeSpan.FromMilliseconds(-200), DialogueListTimeCodeFormat.Milliseconds, 25));
    }
}
