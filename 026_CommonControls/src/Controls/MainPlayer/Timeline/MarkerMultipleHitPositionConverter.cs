/*
 * Positions the multiple-hit popup of a TimelineMarkerControl next to the marker under the mouse.
 * It does this as a side effect, and the binding value it returns is always null. By default the
 * popup sits above the render image. When that would pass the top of the screen, it drops below
 * the marker instead. If it would then pass the screen bottom, it moves beside the marker's head
 * area.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class MarkerMultipleHitPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values[0] is not TimelineMarkerControl itemsControl)
            {
                return null;
            }

            TimelineMarker itemHover = itemsControl.DataItemOnMouseOver;
            if (itemHover == null)
            {
                return null;
            }

            Popup popup = itemsControl.PU_multipleHit;
            Size childSize = popup.Child.RenderSize;
            var areaPixel = itemHover.UI.pixelArea;
            double xValue;
            if (!itemHover.UI.End.HasValue)
            {
                // A marker with no End is a single point, so the popup is centred on it. For
                // example, X1 = 100 and X2 = 120 give a centre of 110 px; after
                // PixelValueToPointValue converts that, half the popup width is subtracted.
                xValue = itemsControl.PixelValueToPointValue(areaPixel.X1 + (areaPixel.X2 - areaPixel.X1) / 2) - childSize.Width / 2;
            }
            else
            {
                xValue = itemsControl.PixelValueToPointValue(areaPixel.X1);
            }

            double yValue;
            Point point = itemsControl.imageRender.PointOnScreen();

            // There is too little room above the render image on screen, so the popup goes under
            // the marker, 4 units below its Y2.
            if (point.Y - childSize.Height < 0)
            {
                yValue = itemsControl.PixelValueToPointValue(areaPixel.Y2) + 4;
                // The screen used is the one that holds the mouse cursor. Its pixel bounds go
                // through PixelCoordToPoint before they are compared with the popup position.
                System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                Point screen00 = itemsControl.PixelCoordToPoint(new Point() { X = s.Bounds.X, Y = s.Bounds.Y });
                Point whSize = itemsControl.PixelCoordToPoint(new Point() { X = s.Bounds.Width, Y = s.Bounds.Height });
                if (point.Y + yValue + childSize.Height > (screen00.Y + whSize.Y))
                {
                    var headPixelArea = itemHover.UI.headPixelArea;
                    if (headPixelArea != null)
                    {
                        xValue = itemsControl.PixelValueToPointValue(headPixelArea.X2);
                        // Placing the popup right of the head would pass the screen's right edge,
                        // so it goes to the head's left with a 10-unit gap.
                        if (point.X + xValue + childSize.Width > (screen00.X + whSize.X))
                        {
                            xValue = itemsControl.PixelValueToPointValue(headPixelArea.X1) - childSize.Width - 10;
                        }
                    }
                }

            }
            else
            {
                yValue = -1 * childSize.Height;
            }

            // A negative horizontal offset is clamped to 0, but the vertical offset is used as
            // computed.
            popup.HorizontalOffset = Math.Max(xValue, 0);
            popup.VerticalOffset = yValue;

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
