/*
 * Replaces TickBar's default drawing with tick lines and numeric labels for a meter scale. For
 * each tick value it maps the value linearly across the width for Top and Bottom placement, or up
 * the height with Minimum at the bottom for Left and Right placement. The line sits in one half of
 * the control and the label in the other half, chosen by Placement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CommonControls.Controls.AudioMeter
{
    public class AudioMeterTickBar : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            var pen = new Pen(this.Fill, 1.0);
            var size1 = new Size(this.ActualWidth, this.ActualHeight);
            var size = size1;


            // Uses the same inclusive range as the meter, so the scale has one more unit than
            // Maximum minus Minimum. For example, Minimum 0 and Maximum 9 on a 100-wide bar put
            // tick 9 at x 90, not at the edge.
            var range =  this.Maximum - this.Minimum + 1.0;
            var halfX = size.Width / 2;
            var halfY = size.Height /2;

            var p1 = new Point(0,0);
            var p2 = new Point(0, 0);
            var p3 = new Point(0, 0);

            const int subMargin = 4;
            // Top placement draws lines in the lower half, 2 pixels below the middle, and labels
            // from the top; Bottom reverses this.
            if( this.Placement == TickBarPlacement.Top)
            {
                p1.Y = halfY + 2.0;
                p2.Y = size.Height;
                p3.Y = 0;
            }
            if (this.Placement == TickBarPlacement.Bottom)
            {
                p1.Y = 0;
                p2.Y = halfY - 2.0;
                p3.Y = halfY;
            }
            if (this.Placement == TickBarPlacement.Left)
            {
                // subMargin pulls the line start and the label 4 pixels further apart for vertical
                // placements.
                p1.X = halfX + 2.0 + subMargin;
                p2.X = size.Width;
                p3.X = 0;
            }
            if (this.Placement == TickBarPlacement.Right)
            {
                p1.X = 0;
                p2.X = halfX - 2.0 - subMargin;
                p3.X = halfX;
            }

            var dpiSource = System.Windows.Media.VisualTreeHelper.GetDpi(this);

            foreach (var tick in this.Ticks)
            {
                // Labels use invariant formatting, 9-point Verdana and the Fill brush, scaled by
                // the control's DPI.
                var ft = new FormattedText(string.Format("{0}", tick), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Verdana"), 9, this.Fill, dpiSource.DpiScaleX);
                if (this.Placement == TickBarPlacement.Top || this.Placement == TickBarPlacement.Bottom)
                {
                    var x = (tick - this.Minimum) / range * size.Width;
                    p1.X = x;
                    p2.X = x;
                    p3.X = x - ft.Width / 2;
                }
                if (this.Placement == TickBarPlacement.Left || this.Placement == TickBarPlacement.Right)
                {
                    // The vertical axis is flipped, so Minimum sits at the bottom edge and larger
                    // values rise.
                    var y = size.Height - (tick - this.Minimum) / range * size.Height;
                    p1.Y = y;
                    p2.Y = y;
                    p3.Y = y - ft.Height / 2;
                }
                if (this.Placement == TickBarPlacement.Left)
                {
                    // Centers the label in the left half, shifted inward by subMargin; the Right
                    // case centers it in the right half, shifted the other way.
                    p3.X = halfX / 2 - ft.Width/2 + subMargin;
                }
                if (this.Placement == TickBarPlacement.Right)
                {
                    p3.X = halfX + halfX / 2 - ft.Width /2 - subMargin;
                }
                dc.DrawLine(pen, p1, p2);
                dc.DrawText(ft, p3);
            }
        }
    }
}
