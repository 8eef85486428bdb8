/*
 * Checks two export paths. `ExportAssaStyles` reads an ASSA script header and applies a named
 * style to an `ImageParameter`, scaling sizes from the script resolution to the screen.
 * `ExportHandlerDCinemaSmpte2014Mxf` writes an MXF file, which the test inspects as raw bytes.
 */
using Dorvorio.SubtitleEdit.UiLogic.Export;
using SkiaSharp;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Dorvorio.SubtitleEdit.Tests;

public class ExportTests
{
    /// <summary>
    /// PlayRes gives the script's own resolution; style sizes and margins are in those units.
    /// </summary>
    private const string Header = @"[Script Info]
ScriptType: v4.00+
PlayResX: 1920
PlayResY: 1080

[V4+ Styles]
Format: Name, Fontname, Fontsize, PrimaryColour, SecondaryColour, OutlineColour, BackColour, Bold, Italic, Underline, StrikeOut, ScaleX, ScaleY, Spacing, Angle, BorderStyle, Outline, Shadow, Alignment, MarginL, MarginR, MarginV, Encoding
Style: Default,Arial,54,&H0000FFFF,&H000000FF,&H00000000,&H80000000,-1,0,0,0,100,100,0,0,1,3,1,2,20,30,40,1
Style: Box,Verdana,36,&H00FFFFFF,&H000000FF,&H00FF0000,&H00000000,0,1,0,0,100,100,0,0,3,2.5,0,7,10,10,10,1
";

    [Fact]
    public void FromHeaderAndApplyScaleStyleToImage()
    {
        var styles = ExportAssaStyles.FromHeader(Header);
        var ip = new ImageParameter { ScreenWidth = 960, ScreenHeight = 540 };

        // The screen is half the script's 1920x1080, so the scale is 0.5. "default" matches the
        // "Default" style although its case differs.
        styles.Apply(ip, "default", "Hello");

        Assert.Equal((1920, 1080), styles.ScriptResolution);
        Assert.Equal("Arial", ip.FontName);
        // The style's font size of 54 is halved to 27.
        Assert.Equal(27f, ip.FontSize);
        Assert.True(ip.IsBold);
        // ASSA colours are &HAABBGGRR, so &H0000FFFF has full green and red and no blue, which is
        // yellow.
        Assert.Equal(new SKColor(255, 255, 0), ip.FontColor);
        // Outline 3 at half scale.
        Assert.Equal(1.5, ip.OutlineWidth);
        // Alignment 2 is bottom centre in ASSA's numpad layout.
        Assert.Equal(ExportAlignment.BottomCenter, ip.Alignment);
        Assert.Equal(13, ip.LeftRightMargin); // (20 + 30) / 2 * 0.5, rounded away from zero
        // MarginV 40 at half scale.
        Assert.Equal(20, ip.BottomTopMargin);
    }

    [Fact]
    public void ApplyOpaqueBoxStyleAndLineOverrides()
    {
        var styles = ExportAssaStyles.FromHeader(Header);
        var ip = new ImageParameter { ScreenWidth = 1920, ScreenHeight = 1080 };

        // The leading asterisk on the style name is accepted. The `{\an3}` tag in the text and the
        // `marginRight` argument override the style's alignment 7 and its margins.
        styles.Apply(ip, "*Box", "{\\an3}Hi", marginRight: "50");

        // BorderStyle 3 selects an opaque box.
        Assert.Equal(ExportBoxType.StringRectangle, ip.BoxType);
        // For a box, the style's outline colour &H00FF0000 becomes the background: blue only.
        Assert.Equal(new SKColor(0, 0, 255), ip.BackgroundColor);
        // At scale 1, outline 2.5 becomes the box padding of 3, and the drawn outline is 0.
        Assert.Equal(3, ip.BoxPaddingLeft);
        Assert.Equal(0, ip.OutlineWidth);
        Assert.Equal(ExportAlignment.BottomRight, ip.Alignment);
        Assert.Equal(50, ip.LeftRightMargin);
        // A header without a styles section gives null.
        Assert.Null(ExportAssaStyles.FromHeader("[Script Info]\nPlayResX: 1920"));
    }

    [Fact]
    public void MxfExportOfTwoLines()
    {
        var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mxf");
        // The reel runs 10.02 s, longer than the last line's end at 4 s.
        var handler = new ExportHandlerDCinemaSmpte2014Mxf { ReelDuration = TimeSpan.FromSeconds(10.02) };

        handler.Export(fileName, new[]
        {
            new ImageParameter { Text = "First line", StartTime = TimeSpan.FromSeconds(1), EndTime = TimeSpan.FromSeconds(2.5) },
            new ImageParameter { Text = "Second line", StartTime = TimeSpan.FromSeconds(3), EndTime = TimeSpan.FromSeconds(4) },
        });

        var bytes = File.ReadAllBytes(fileName);
        byte[] headerPartition = { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01, 0x0D, 0x01, 0x02, 0x01, 0x01, 0x02, 0x04, 0x00 };
        Assert.Equal(headerPartition, bytes[..16]);
        var text = Encoding.Latin1.GetString(bytes);
        // 2.5 s at 24 fps is 2 s and 12 frames.
        Assert.Contains("TimeIn=\"00:00:01:00\" TimeOut=\"00:00:02:12\"", text);
        Assert.Contains("TimeIn=\"00:00:03:00\" TimeOut=\"00:00:04:00\"", text);
        // Latin-1 maps each byte to one character, so searching the text finds one PNG signature
        // per exported line.
        Assert.Equal(2, CountOf(text, "\u0089PNG"));
        // the random index pack ends the file with its own length
        var ripLength = (bytes[^4] << 24) | (bytes[^3] << 16) | (bytes[^2] << 8) | bytes[^1];
        Assert.Equal(0x11, bytes[bytes.Length - ripLength + 13]);
        // the descriptor's container duration (local tag 30.02, 8 bytes): 10.02 s at 24 fps
        Assert.Contains("\u0030\u0002\u0000\u0008\0\0\0\0\0\0\0\u00F0", text);
    }

    private static int CountOf(string text, string value)
    {
        var count = 0;
        // Searching again from `i + 1` counts overlapping matches too; no match gives 0.
        for (var i = text.IndexOf(value, StringComparison.Ordinal); i >= 0; i = text.IndexOf(value, i + 1, StringComparison.Ordinal))
        {
            count++;
        }

        return count;
    }
}
