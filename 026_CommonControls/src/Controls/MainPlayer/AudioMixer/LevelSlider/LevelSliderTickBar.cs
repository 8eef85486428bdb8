/*
 * Draws the level slider's tick marks for a right-hand tick bar. Each tick gets a 6-pixel line at
 * the left edge and its value as text to the right, with Minimum at the bottom and Maximum at the
 * top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.AudioMixer.LevelSlider
{
    public class LevelSliderTickBar : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            Pen MyPen = new Pen(Fill, 1);
            Size MyDimension = new Size(this.ActualWidth, this.ActualHeight);

            double range = Maximum - Minimum;

            Point StartPoint = new Point(0, 0);
            Point EndPoint = new Point(0, 0);
            Point textStartPoint = new Point(0, 0);
            int line_length = 6;
            int ticksMargin = 6;

            // X positions are set only for Right placement; with other placements every point
            // stays at the origin.
            if (Placement == TickBarPlacement.Right)
            {
                StartPoint.X = 0;
                EndPoint.X = line_length;
                textStartPoint.X = EndPoint.X + ticksMargin;
            }

            foreach (var tick in this.Ticks)
            {
                // Labels use invariant culture, 9-point Tahoma and the same Fill brush as the
                // lines.
                FormattedText FmText = new FormattedText(
                    string.Format("{0}", tick),
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Tahoma"),
                    9,
                    Fill
                    );

                if (Placement == TickBarPlacement.Right)
                {
                    // Y is measured up from the bottom. With Minimum -80, Maximum 0 and height
                    // 200, tick -20 gives 200 - 60/80*200 = 50.
                    double dec = MyDimension.Height - (tick - Minimum) / range * MyDimension.Height;

                    StartPoint.Y = EndPoint.Y = dec;
                    // Shifting by half the text height centres the label on its tick line.
                    textStartPoint.Y = dec - FmText.Height / 2;
                }

                dc.DrawLine(MyPen, StartPoint, EndPoint);
                dc.DrawText(FmText, textStartPoint);
            }
        }
    }
}
