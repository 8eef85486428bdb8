// Stand-in for OxyPlot.Wpf's render context: carries out OxyPlot.Core's drawing calls (lines,
// polygons, text, clipping) on a WPF DrawingContext.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    public class WpfRenderContext : RenderContextBase
    {
        private readonly DrawingContext dc;
        private int clipCount;

        public WpfRenderContext(DrawingContext drawingContext)
        {
            dc = drawingContext;
        }

        public override int ClipCount => clipCount;

        private static Brush ToBrush(OxyColor c)
        {
            if (!c.IsVisible())
                return null;
            var b = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            b.Freeze();
            return b;
        }

        private static Pen ToPen(OxyColor c, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            if (!c.IsVisible() || thickness <= 0)
                return null;
            var pen = new Pen(ToBrush(c), thickness);
            if (dashArray != null && dashArray.Length > 0)
                pen.DashStyle = new DashStyle(dashArray.Select(d => d / thickness), 0);
            switch (lineJoin)
            {
                case LineJoin.Round: pen.LineJoin = PenLineJoin.Round; break;
                case LineJoin.Bevel: pen.LineJoin = PenLineJoin.Bevel; break;
                default: pen.LineJoin = PenLineJoin.Miter; break;
            }
            pen.Freeze();
            return pen;
        }

        private static StreamGeometry ToGeometry(IList<ScreenPoint> points, bool closed)
        {
            var g = new StreamGeometry();
            using (var ctx = g.Open())
            {
                ctx.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                ctx.PolyLineTo(points.Skip(1).Select(p => new Point(p.X, p.Y)).ToList(), true, false);
            }
            g.Freeze();
            return g;
        }

        /// <summary>
        /// edgeRenderingMode is ignored here and in the other draw calls, so shapes are always
        /// drawn antialiased. OxyPlot.Wpf's context uses it to choose aliased or antialiased
        /// drawing.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            var pen = ToPen(stroke, thickness, dashArray, lineJoin);
            if (pen == null || points == null || points.Count < 2)
                return;
            dc.DrawGeometry(null, pen, ToGeometry(points, false));
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points == null || points.Count < 2)
                return;
            var brush = ToBrush(fill);
            var pen = ToPen(stroke, thickness, dashArray, lineJoin);
            if (brush == null && pen == null)
                return;
            dc.DrawGeometry(brush, pen, ToGeometry(points, true));
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
                return;
            var ft = CreateText(text, fontFamily, fontSize, fontWeight, ToBrush(fill));
            if (maxSize.HasValue)
            {
                ft.MaxTextWidth = Math.Max(1, maxSize.Value.Width);
                ft.MaxTextHeight = Math.Max(1, maxSize.Value.Height);
                ft.Trimming = TextTrimming.CharacterEllipsis;
            }
            double dx = halign == HorizontalAlignment.Center ? -ft.Width / 2 : halign == HorizontalAlignment.Right ? -ft.Width : 0;
            double dy = valign == VerticalAlignment.Middle ? -ft.Height / 2 : valign == VerticalAlignment.Bottom ? -ft.Height : 0;
            dc.PushTransform(new TranslateTransform(p.X, p.Y));
            if (Math.Abs(rotate) > double.Epsilon)
                dc.PushTransform(new RotateTransform(rotate));
            dc.DrawText(ft, new Point(dx, dy));
            if (Math.Abs(rotate) > double.Epsilon)
                dc.Pop();
            dc.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
                return OxySize.Empty;
            var ft = CreateText(text, fontFamily, fontSize, fontWeight, Brushes.Black);
            return new OxySize(ft.Width, ft.Height);
        }

        private static FormattedText CreateText(string text, string fontFamily, double fontSize, double fontWeight, Brush brush)
        {
            var typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal,
                FontWeight.FromOpenTypeWeight((int)Math.Max(1, Math.Min(999, fontWeight))), FontStretches.Normal);
#pragma warning disable CS0618
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize > 0 ? fontSize : 12, brush);
#pragma warning restore CS0618
        }

        public override void PushClip(OxyRect clippingRectangle)
        {
            dc.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
            clipCount++;
        }

        public override void PopClip()
        {
            if (clipCount == 0)
                throw new InvalidOperationException("No clip to pop");
            dc.Pop();
            clipCount--;
        }
    }
}
