/*
 * Attached PlacementEx property that gives a Popup a custom placement. Setting it to TopRight on a
 * Popup switches the Popup to PlacementMode.Custom and installs a callback that puts the popup's
 * bottom-right corner on the target's top-right corner, shifted by the popup's own offsets. None,
 * or any element that is not a Popup, is ignored.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_Popup
    {
        public static readonly DependencyProperty PlacementExProperty =
            DependencyProperty.RegisterAttached(
            "PlacementEx",
            typeof(PlacementEx),
            typeof(AP_Popup),
            new FrameworkPropertyMetadata(
                PlacementEx.None,
                OnPlacementExPropertyChanged));

        private static void OnPlacementExPropertyChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Popup popup = dependencyObject as Popup;
            if (popup == null)
            {
                return;
            }

            PlacementEx placementEx = (PlacementEx)e.NewValue;

            // None returns without touching Placement, so switching back to None keeps whatever
            // placement and callback were set before.
            if (placementEx == PlacementEx.None)
            {
                return;
            }

            popup.Placement = PlacementMode.Custom;

            if (placementEx == PlacementEx.TopRight)
            {
                // The lambda captures the popup, so its HorizontalOffset and VerticalOffset are
                // read each time WPF asks for a placement, not when this property was set.
                popup.CustomPopupPlacementCallback =
                    (popupSize, targetSize, offset) => GetPopupPlacement_TopRight(popupSize, targetSize, offset, popup);
            }
        }

        /// <summary>
        /// The offset argument is not used; the popup's own offsets are read instead. Example:
        /// target 200 wide, popup 80 by 50, offsets 0 gives the point (120, -50) relative to the
        /// target's top-left.
        /// </summary>
        private static CustomPopupPlacement[] GetPopupPlacement_TopRight(
            Size popupSize, Size targetSize, Point offset, Popup popup)
        {
            Point point = new Point();
            point.X += targetSize.Width - popupSize.Width;
            point.X += popup.HorizontalOffset;
            point.Y -= popupSize.Height;
            point.Y += popup.VerticalOffset;

            //primary
            CustomPopupPlacement cps =
                new CustomPopupPlacement(point, PopupPrimaryAxis.Horizontal);

            // Only one placement is returned, so WPF has no alternative position to try.
            return new CustomPopupPlacement[] { cps };
        }

        public static void SetPlacementEx(DependencyObject element, PlacementEx value)
        {
            element.SetValue(PlacementExProperty, value);
        }

        public static PlacementEx GetPlacementEx(DependencyObject element)
        {
            return (PlacementEx)element.GetValue(PlacementExProperty);
        }

        #region PlacementEx

        public enum PlacementEx
        {
            None,
            // <summary>
            // The popup is placed in horizontal axis at the right edge of the placement target.
            // The popup is placed in vertical axis side at the top edge.
            // </summary>
            TopRight

        }

        #endregion


    }
}
