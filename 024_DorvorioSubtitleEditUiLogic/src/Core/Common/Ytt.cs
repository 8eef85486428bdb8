using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Dorvorio.SubtitleEdit.Core.Common;

/// <summary>
/// A pen of a YouTube timed text (srv3) head: text look. Null values are attributes the file leaves out.
/// </summary>
public class YttPen
{
    /// <summary>The fs values 0-7: default, then the YouTube font families.</summary>
    public static readonly string[] FontStyleNames =
    {
        "Default",
        "Monospaced serif",
        "Proportional serif",
        "Monospaced sans-serif",
        "Proportional sans-serif",
        "Casual",
        "Cursive",
        "Small capitals",
    };

    private static readonly string[] FontNames =
    {
        "Roboto",
        "Courier New",
        "Times New Roman",
        "Lucida Console",
        "Roboto",
        "Comic Sans MS",
        "Monotype Corsiva",
        "Arial",
    };

    public int Id { get; set; }
    public bool? Bold { get; set; }
    public bool? Italic { get; set; }
    public bool? Underline { get; set; }
    public string ForeColor { get; set; }
    public int? ForeOpacity { get; set; }
    public string BackColor { get; set; }
    public int? BackOpacity { get; set; }
    public string EdgeColor { get; set; }
    public int? EdgeType { get; set; }
    public int? FontStyle { get; set; }
    public int? Size { get; set; }
    public int? Offset { get; set; }

    public YttPen Clone() => (YttPen)MemberwiseClone();

    /// <summary>
    /// The scale YouTube draws a pen size with: only a quarter of the change from 100 counts, so sz 200 is 1.25.
    /// </summary>
    public static double GetRealScale(int? size)
    {
        return (100 + ((size ?? 100) - 100) / 4.0) / 100.0;
    }

    /// <summary>The font of an fs value; unknown values give the default font.</summary>
    public static string GetFontName(int? fontStyle)
    {
        return fontStyle is >= 0 and <= 7 ? FontNames[fontStyle.Value] : FontNames[0];
    }
}

/// <summary>
/// A window position (wp) of a YouTube timed text head: an anchor point (0-8, 7 is bottom centre) placed at a
/// horizontal and vertical percentage.
/// </summary>
public class YttWindowPosition
{
    public int Id { get; set; }
    public int? AnchorPoint { get; set; }
    public int? Horizontal { get; set; }
    public int? Vertical { get; set; }

    public YttWindowPosition Clone() => (YttWindowPosition)MemberwiseClone();

    /// <summary>YouTube keeps positions inside a 2% margin: 0-100 maps to 2-98 percent of the video.</summary>
    public static double GetRealPercent(int percent)
    {
        return 2 + Math.Clamp(percent, 0, 100) * 0.96;
    }
}

/// <summary>
/// A window style (ws) of a YouTube timed text head: justification, print and scroll direction, window opacity.
/// </summary>
public class YttWindowStyle
{
    public int Id { get; set; }
    public int? Justify { get; set; }
    public int? PrintDirection { get; set; }
    public int? ScrollDirection { get; set; }
    public int? WindowOpacity { get; set; }

    public YttWindowStyle Clone() => (YttWindowStyle)MemberwiseClone();
}

/// <summary>
/// The head of a YouTube timed text (srv3) file: its pens, window positions and window styles.
/// </summary>
public class YttHead
{
    public List<YttPen> Pens { get; } = new();
    public List<YttWindowPosition> WindowPositions { get; } = new();
    public List<YttWindowStyle> WindowStyles { get; } = new();

    /// <summary>Reads the pen, wp and ws elements of a head (or of a whole timedtext document); bad XML gives an empty head.</summary>
    public static YttHead Parse(string header)
    {
        var head = new YttHead();
        if (string.IsNullOrWhiteSpace(header))
        {
            return head;
        }

        XElement root;
        try
        {
            root = XElement.Parse(header);
        }
        catch (System.Xml.XmlException)
        {
            return head;
        }

        foreach (var e in root.DescendantsAndSelf("pen"))
        {
            head.Pens.Add(new YttPen
            {
                Id = Int(e, "id") ?? 0,
                Bold = Bool(e, "b"),
                Italic = Bool(e, "i"),
                Underline = Bool(e, "u"),
                ForeColor = (string)e.Attribute("fc"),
                ForeOpacity = Int(e, "fo"),
                BackColor = (string)e.Attribute("bc"),
                BackOpacity = Int(e, "bo"),
                EdgeColor = (string)e.Attribute("ec"),
                EdgeType = Int(e, "et"),
                FontStyle = Int(e, "fs"),
                Size = Int(e, "sz"),
                Offset = Int(e, "of"),
            });
        }

        foreach (var e in root.DescendantsAndSelf("wp"))
        {
            head.WindowPositions.Add(new YttWindowPosition { Id = Int(e, "id") ?? 0, AnchorPoint = Int(e, "ap"), Horizontal = Int(e, "ah"), Vertical = Int(e, "av") });
        }

        foreach (var e in root.DescendantsAndSelf("ws"))
        {
            head.WindowStyles.Add(new YttWindowStyle { Id = Int(e, "id") ?? 0, Justify = Int(e, "ju"), PrintDirection = Int(e, "pd"), ScrollDirection = Int(e, "sd"), WindowOpacity = Int(e, "wfo") });
        }

        return head;
    }

    /// <summary>The head element, writing only the attributes that are set.</summary>
    public string ToHeader()
    {
        var head = new XElement("head");
        foreach (var p in Pens)
        {
            head.Add(Element("pen", ("id", p.Id), ("b", B(p.Bold)), ("i", B(p.Italic)), ("u", B(p.Underline)), ("fc", p.ForeColor), ("fo", p.ForeOpacity), ("bc", p.BackColor), ("bo", p.BackOpacity), ("ec", p.EdgeColor), ("et", p.EdgeType), ("fs", p.FontStyle), ("sz", p.Size), ("of", p.Offset)));
        }

        foreach (var w in WindowPositions)
        {
            head.Add(Element("wp", ("id", w.Id), ("ap", w.AnchorPoint), ("ah", w.Horizontal), ("av", w.Vertical)));
        }

        foreach (var w in WindowStyles)
        {
            head.Add(Element("ws", ("id", w.Id), ("ju", w.Justify), ("pd", w.PrintDirection), ("sd", w.ScrollDirection), ("wfo", w.WindowOpacity)));
        }

        return head.ToString();
    }

    private static XElement Element(string name, params (string Name, object Value)[] attributes)
    {
        return new XElement(name, attributes.Where(a => a.Value != null).Select(a => new XAttribute(a.Name, Convert.ToString(a.Value, CultureInfo.InvariantCulture))));
    }

    private static object B(bool? value) => value == null ? null : value.Value ? "1" : "0";

    private static int? Int(XElement e, string name) =>
        int.TryParse((string)e.Attribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;

    private static bool? Bool(XElement e, string name)
    {
        var value = (string)e.Attribute(name);
        return value == null ? null : value != "0" && !value.Equals("false", StringComparison.OrdinalIgnoreCase);
    }
}

public static class YttText
{
    /// <summary>#RRGGBB (or #RGB) as a colour; anything else gives <paramref name="fallback"/>.</summary>
    public static SKColor FromHtml(string html, SKColor fallback)
    {
        return SKColor.TryParse(html ?? string.Empty, out var color) ? color : fallback;
    }
}
