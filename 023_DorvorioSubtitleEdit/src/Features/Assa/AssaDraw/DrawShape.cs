using System.Globalization;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// What a point of an ASSA drawing is: the start of a contour (m), the end of a line (l), or one of the three
/// points of a cubic Bézier segment (b): two support points, then the end point.
/// </summary>
public enum DrawCoordinateType
{
    Move,
    Line,
    BezierCurveSupport1,
    BezierCurveSupport2,
    BezierCurve,
}

/// <summary>
/// A point of a drawing.
/// </summary>
public class DrawCoordinate
{
    public float X { get; set; }
    public float Y { get; set; }
    public DrawCoordinateType DrawType { get; set; }

    public DrawCoordinate(float x, float y, DrawCoordinateType drawType)
    {
        X = x;
        Y = y;
        DrawType = drawType;
    }
}

/// <summary>
/// The rectangle of a text box, possibly turned by <see cref="Angle"/> degrees (clockwise) about its centre.
/// </summary>
public readonly record struct DrawTextFrame(float CenterX, float CenterY, float Width, float Height, float Angle);

/// <summary>
/// One contour of an ASSA drawing, or a text box (four corner points holding a text).
/// </summary>
public class DrawShape
{
    private static readonly Regex Token = new(@"[mlbnspc]|-?\d+(?:\.\d+)?", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public List<DrawCoordinate> Points { get; } = new();
    public int Layer { get; set; }
    public Color ForeColor { get; set; } = Colors.White;
    public bool IsEraser { get; set; }

    public bool IsTextBox { get; set; }
    public string Text { get; set; } = string.Empty;
    public string FontName { get; set; } = "Arial";
    public float FontSize { get; set; } = 48f;
    public bool FontBold { get; set; }
    public bool ShrinkToFit { get; set; }
    public Color TextColor { get; set; } = Colors.White;
    public float OutlineWidth { get; set; }
    public Color OutlineColor { get; set; } = Colors.Black;

    /// <summary>
    /// Splits ASSA drawing commands ("m 0 0 l 100 0 100 100 b ...") into one shape per "m" contour. A command
    /// letter stays in force for the numbers after it, so "l" may be followed by several points.
    /// </summary>
    public static List<DrawShape> ParseAssa(string drawing, int layer, Color color, bool isEraser)
    {
        var shapes = new List<DrawShape>();
        DrawShape shape = null;
        var command = 'm';
        var numbers = new List<float>();
        foreach (Match match in Token.Matches(drawing ?? string.Empty))
        {
            var token = match.Value;
            if (char.IsLetter(token[0]))
            {
                command = char.ToLowerInvariant(token[0]);
                numbers.Clear();
                continue;
            }

            numbers.Add(float.Parse(token, CultureInfo.InvariantCulture));
            switch (command)
            {
                case 'm' when numbers.Count == 2:
                    shape = new DrawShape { Layer = layer, ForeColor = color, IsEraser = isEraser };
                    shapes.Add(shape);
                    shape.Points.Add(new DrawCoordinate(numbers[0], numbers[1], DrawCoordinateType.Move));
                    numbers.Clear();
                    command = 'l'; // further pairs after m draw lines
                    break;
                case 'l' or 'n' when numbers.Count == 2 && shape != null:
                    shape.Points.Add(new DrawCoordinate(numbers[0], numbers[1], DrawCoordinateType.Line));
                    numbers.Clear();
                    break;
                case 'b' when numbers.Count == 6 && shape != null:
                    shape.Points.Add(new DrawCoordinate(numbers[0], numbers[1], DrawCoordinateType.BezierCurveSupport1));
                    shape.Points.Add(new DrawCoordinate(numbers[2], numbers[3], DrawCoordinateType.BezierCurveSupport2));
                    shape.Points.Add(new DrawCoordinate(numbers[4], numbers[5], DrawCoordinateType.BezierCurve));
                    numbers.Clear();
                    break;
                case 's' or 'p' or 'c':
                    numbers.Clear(); // splines are not kept
                    break;
            }
        }

        return shapes;
    }

    /// <summary>
    /// The text box's frame from its corners: the first two give the top edge (and so the angle), the last the
    /// left edge's other end.
    /// </summary>
    public DrawTextFrame GetTextFrame()
    {
        if (Points.Count < 4)
        {
            var (left, top, right, bottom) = GetBounds();
            return new DrawTextFrame((left + right) / 2, (top + bottom) / 2, right - left, bottom - top, 0);
        }

        var p0 = Points[0];
        var p1 = Points[1];
        var p3 = Points[3];
        var width = MathF.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));
        var height = MathF.Sqrt((p3.X - p0.X) * (p3.X - p0.X) + (p3.Y - p0.Y) * (p3.Y - p0.Y));
        var angle = MathF.Atan2(p1.Y - p0.Y, p1.X - p0.X) * 180f / MathF.PI;
        var centerX = (p0.X + Points[2].X) / 2;
        var centerY = (p0.Y + Points[2].Y) / 2;
        return new DrawTextFrame(centerX, centerY, width, height, angle);
    }

    /// <summary>The text box as left, top, right, bottom before it is turned.</summary>
    public (float, float, float, float) GetTextBounds()
    {
        var frame = GetTextFrame();
        return (frame.CenterX - frame.Width / 2, frame.CenterY - frame.Height / 2, frame.CenterX + frame.Width / 2, frame.CenterY + frame.Height / 2);
    }

    /// <summary>The smallest upright rectangle holding every point.</summary>
    public (float Left, float Top, float Right, float Bottom) GetBounds()
    {
        if (Points.Count == 0)
        {
            return (0, 0, 0, 0);
        }

        return (Points.Min(p => p.X), Points.Min(p => p.Y), Points.Max(p => p.X), Points.Max(p => p.Y));
    }
}
