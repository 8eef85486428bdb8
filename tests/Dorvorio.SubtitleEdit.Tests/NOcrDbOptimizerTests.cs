using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.UiLogic.Ocr;
using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace Dorvorio.SubtitleEdit.Tests;

public class NOcrDbOptimizerTests
{
    /// <summary>
    /// An "o" of 20 x 24 described by 30 copies of a line across its hole (no ink), which tells it from glyphs with
    /// ink there, and an "l" with only three lines.
    /// </summary>
    private static NOcrDb MakeDb()
    {
        var o = new NOcrChar { Text = "o", Width = 20, Height = 24 };
        for (var i = 0; i < 30; i++)
        {
            o.LinesBackground.Add(new NOcrLine(new Point(7, 12), new Point(13, 12)));
        }

        var l = new NOcrChar { Text = "l", Width = 4, Height = 30 };
        l.LinesForeground.Add(new NOcrLine(new Point(2, 0), new Point(2, 29)));
        l.LinesBackground.Add(new NOcrLine(new Point(0, 0), new Point(0, 29)));
        l.LinesBackground.Add(new NOcrLine(new Point(3, 0), new Point(3, 29)));

        var db = new NOcrDb();
        db.OcrCharacters.Add(o);
        db.OcrCharacters.Add(l);
        return db;
    }

    private static readonly NOcrDbOptimizerSettings Settings = new()
    {
        FontNames = new List<string> { "DejaVu Sans" },
        FontSizes = new List<float> { 40 },
        MinLines = 8,
        MaxWrongPixels = 2,
    };

    [Fact]
    public void OptimizePrunesLargeCharactersToMinLines()
    {
        var db = MakeDb();

        var result = NOcrDbOptimizer.Optimize(db, Settings);

        var o = db.OcrCharacters[0];
        Assert.Equal(2, result.Entries);
        Assert.Equal(33, result.LinesBefore);
        Assert.True(result.ValidationGlyphs > 0);
        // identical lines separate "o" as well as all of them do, so only MinLines stay
        Assert.Equal(Settings.MinLines, o.LinesForeground.Count + o.LinesBackground.Count);
        Assert.Equal(result.LinesAfter, o.LinesForeground.Count + o.LinesBackground.Count + 3);
        Assert.Equal(3, db.OcrCharacters[1].LinesForeground.Count + db.OcrCharacters[1].LinesBackground.Count);
    }

    [Fact]
    public void AbortLeavesDatabaseUnchanged()
    {
        var db = MakeDb();

        var result = NOcrDbOptimizer.Optimize(db, Settings, () => true);

        Assert.Null(result);
        Assert.Equal(30, db.OcrCharacters[0].LinesForeground.Count + db.OcrCharacters[0].LinesBackground.Count);
    }
}
