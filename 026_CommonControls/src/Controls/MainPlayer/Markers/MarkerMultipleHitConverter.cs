/*
 * Finds the markers that overlap a hovered marker and drives the popup on the Markers control.
 * Convert reads the multi-binding inputs, getMarkers scans the item containers for collisions and
 * collects the matching in-range markers, and the group, sorted by value, goes to
 * ShowMultipleHitPopup. Convert always returns null, so the binding is used only for this side
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Markers
{
    public class MarkerMultipleHitConverter : IMultiValueConverter
    {
        /// <summary>
        /// Lazily yields entries from a private copy of DataWithinRange. An entry is yielded when
        /// its value or its rounded pixel equals that of an item whose container collides with the
        /// target. Removing each yielded entry means a marker is returned at most once, even when
        /// several containers match it.
        /// </summary>
        private IEnumerable<Markers.Marker> getMarkers(ItemsControl itemsControl, FrameworkElement targetElement, Markers markers)
        {
            var data = markers.DataWithinRange.ToList();
            bool firstFound = false;
            // Container order is relied on: once a colliding container has been found, the next
            // non-colliding one ends the scan.
            foreach (Markers.Marker item in itemsControl.Items)
            {
                var element = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (IXVELIO.WPF.UI.UIHelper.CollisionsHelper.HasColistionsInCanvasIgnoreTop(element, targetElement))
                {
                    firstFound = true;
                    for (int i = 0; i < data.Count; i++)
                    {
                        var _item = data[i];
                        if (
                            _item.value == item.value
                            || _item.uiData.roundCanvasLeftInPixel == item.uiData.roundCanvasLeftInPixel
                            )
                        {
                            yield return _item;
                            data.RemoveAt(i);
                            // Steps back so the entry shifted into the removed slot is still
                            // checked.
                            i--;
                        }
                    }
                }
                else if (firstFound)
                {
                    break;
                }
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Inputs by position are the enable flag, the owning Markers control, the hovered
            // element, and the items control holding the containers.
            bool? isEnableMultipleHit = values[0] as bool?;
            var markers = values[1] as Markers;
            var targetElement = values[2] as FrameworkElement;
            var itemsControl = values[3] as ItemsControl;

            // While the left button is down, or when the flag is not true, the popup is scheduled
            // to close after its delay instead of being updated.
            if (Mouse.LeftButton == MouseButtonState.Pressed || isEnableMultipleHit != true)
            {
                markers.HideMultipleHitPopupWithDelay();
                return null;
            }

            IEnumerable<Markers.Marker> multipleHitMarkers = getMarkers(
                    itemsControl,
                    targetElement,
                    markers
                    );
            // getMarkers is deferred, so Count runs the hit test once, and the sorted query stored
            // in the popup data runs it again each time it is enumerated.
            if (multipleHitMarkers.Count() == 0)
            {
                multipleHitMarkers = null;
            }

            if (multipleHitMarkers != null)
            {
                multipleHitMarkers = multipleHitMarkers.OrderBy(d => d.value);
            }
            Markers.MultipleHitMarkersPopupData mdata = null;
            if (multipleHitMarkers != null)
            {
                mdata = new Markers.MultipleHitMarkersPopupData();
                mdata.currentMarker = targetElement.DataContext as Markers.Marker;
                mdata.markers = multipleHitMarkers;
            }
            // Null data makes the popup close at once.
            markers.ShowMultipleHitPopup(targetElement, mdata);

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
