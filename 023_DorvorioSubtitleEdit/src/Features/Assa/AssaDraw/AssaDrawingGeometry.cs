/*
 * Builds an Avalonia StreamGeometry from an ASSA drawing string. DrawShape.ParseAssa splits the
 * string into contours, and each contour is traced as one closed, filled figure. The figures share
 * a NonZero fill rule so that holes wound the opposite way stay empty.
 */
using Avalonia;
using Avalonia.Media;
using SkiaSharp;
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

public static class AssaDrawingGeometry
{
    /// <summary>Geometry of the whole (possibly multi-contour) drawing.</summary>
    public static Geometry FromDrawing(string drawing)
    {
        var shapes = DrawShape.ParseAssa(drawing, 0, Colors.White, false);

        var geometry = new StreamGeometry();
        using (var ctx = geometry.Open())
        {
            // ASSA outlines: outer contour first, holes wound the other way → NonZero.
            ctx.SetFillRule(FillRule.NonZero);
            // Contours with two or fewer points are skipped.
            foreach (var shape in shapes.Where(s => s.Points.Count > 2))
            {
                ctx.BeginFigure(new Point(shape.Points[0].X, shape.Points[0].Y), true);
                var i = 1;
                while (i < shape.Points.Count)
                {
                    var p = shape.Points[i];
                    // Cubic segment: support point before, end point, support point after.
                    if (p.DrawType == DrawCoordinateType.BezierCurveSupport1 && i + 2 < shape.Points.Count)
                    {
                        // This cubic is used only when two more points follow the support point.
                        // Otherwise the point falls through and is drawn as a straight line.
                        ctx.CubicBezierTo(
                            new Point(p.X, p.Y),
                            new Point(shape.Points[i + 1].X, shape.Points[i + 1].Y),
                            new Point(shape.Points[i + 2].X, shape.Points[i + 2].Y),
                            true);
                        i += 3;
                        continue;
                    }

                    ctx.LineTo(new Point(p.X, p.Y), true);
                    i++;
                }

                // Passing true closes the figure back to its first point.
                ctx.EndFigure(true);
            }
        }

        return geometry;
    }
}
