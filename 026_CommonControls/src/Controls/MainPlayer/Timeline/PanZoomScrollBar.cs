/*
 * A WPF scroll bar whose thumb edges can be dragged to change ViewportSize, so the thumb works as
 * both a pan handle and a zoom handle; the file also declares component resource keys for timeline
 * marker popups, menus and styles. Once the control is loaded, it caches the template's Track and
 * Thumb and hooks preview mouse events on the thumb. A press near either thumb edge stores a
 * snapshot in ResizingData and captures the mouse. Later moves with the button held resize
 * ViewportSize from that snapshot. Releasing the button clears ResizingData, and so does moving
 * without it pressed; the property's own change notification then releases capture and resets the
 * cursor.
 */
using System;
using System.Linq;
using IXVELIO.WPF.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    /// <summary>
    /// Raises PropertyChanged and also listens to it, so setting ResizingData to null is the single
    /// point where any drag ends.
    /// </summary>
    public class PanZoomScrollBar : ScrollBar, INotifyPropertyChanged
    {
        #region INotifyPropertyChange
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //INotifyPropertyChanged Members

        #region ResizingData
        /// <summary>
        /// Non-null only while an edge drag is active. The setter compares with object.Equals, so
        /// assigning null twice sends just one notification.
        /// </summary>
        public ResizingDataObject ResizingData {
            get { return _resizingData; }
            set
            {
                if (object.Equals(_resizingData, value)) return;
                _resizingData = value;
                OnPropertyChanged("ResizingData");
            }
        }
        private ResizingDataObject _resizingData;

        /// <summary>
        /// Snapshot taken when an edge is grabbed. The resize math reads startMousePos,
        /// originalViewportSize and resizeTail from it.
        /// </summary>
        public class ResizingDataObject
        {
            public Point startMousePos;
            public double originalViewportSize;
            public double originalValue;
            /// <summary>
            /// True when the right edge was grabbed and false for the left edge.
            /// </summary>
            public bool resizeTail;
            public Point originalThumbPoint;
        }
        #endregion

        /// <summary>
        /// Each handler is removed before it is added, so it stays attached once.
        /// </summary>
        public PanZoomScrollBar()
        {

            SetResourceReference(StyleProperty, ControlHelper.GetDefaultStyleKey(this));
            this.PropertyChanged -= PanZoomScrollBar_PropertyChanged;
            this.PropertyChanged += PanZoomScrollBar_PropertyChanged;

            MouseLeave -= PanZoomScrollBar_MouseLeave;
            MouseLeave += PanZoomScrollBar_MouseLeave;

            Loaded -= PanZoomScrollBar_Loaded;
            Loaded += PanZoomScrollBar_Loaded;
        }

        private void PanZoomScrollBar_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Releases the capture taken on press and clears the global override cursor. This runs for
        /// every path that nulls ResizingData, including button-up and a move with the button
        /// already released.
        /// </summary>
        private void PanZoomScrollBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ResizingData" && this.ResizingData == null)
            {
                if (this.thumb != null)
                    this.thumb.ReleaseMouseCapture();
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private System.Windows.Controls.Primitives.Track track;
        private Thumb thumb;
        /// <summary>
        /// Track is only populated once the template is applied, which is why this waits for
        /// Loaded. Preview events let an edge press be marked handled before Thumb starts its own
        /// drag.
        /// </summary>
        private void PanZoomScrollBar_Loaded(object sender, RoutedEventArgs e)
        {
            track = Track;
            thumb = Track.Thumb;
            thumb.PreviewMouseLeftButtonDown -= Thumb_PreviewMouseLeftButtonDown;
            thumb.PreviewMouseLeftButtonDown += Thumb_PreviewMouseLeftButtonDown;
            thumb.PreviewMouseMove -= Thumb_PreviewMouseMove;
            thumb.PreviewMouseMove += Thumb_PreviewMouseMove;

            thumb.PreviewMouseLeftButtonUp -= Thumb_PreviewMouseLeftButtonUp;
            thumb.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;

            thumb.MouseLeave -= Thumb_MouseLeave;
            thumb.MouseLeave += Thumb_MouseLeave;
        }

        private void Thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResizingData = null;
        }

        /// <summary>
        /// Positions are relative to the thumb. Hovering inside an edge band shows the SizeWE
        /// cursor even with no drag. Outside the band, the cursor is reset only when no drag is
        /// active, so it persists while dragging.
        /// </summary>
        private void Thumb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            Point mousePos = e.GetPosition(thumb);
            ResizingDataObject rd = GetResizingData(mousePos);
            if (rd != null)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
            }
            else if(this.ResizingData == null)
                System.Windows.Input.Mouse.OverrideCursor = null;

            // With no edge drag in progress, the event is left alone for Thumb's normal panning.
            if (this.ResizingData == null)
                return;
            
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeThumb(e, mousePos);
            }
            else
            {
                ResizingData = null;
            }
        }

        /// <summary>
        /// Horizontal pixel distance is added directly to the stored ViewportSize. Tail example:
        /// grabbed at X=98 with ViewportSize 50, a move to X=108 gives dx 10 and a size of 60. Head
        /// example: grabbed at X=1, a move to X=-4 gives dx 5 and a size of 55. The result is
        /// clamped at 0.
        /// </summary>
        private void ResizeThumb(MouseEventArgs mouseEvent, Point mousePos)
        {
            if (this.ResizingData == null) return;
            
            Point initialMousePos = this.ResizingData.startMousePos;

            if (this.ResizingData.resizeTail)
            {
                
                double mousedx = mousePos.X - initialMousePos.X;
                // A zero offset returns before setting Handled.
                if (mousedx == 0) return;
                // Dragging the tail right grows ViewportSize from the value stored at grab time,
                // so the thumb keeps following ViewportSize.
                this.ViewportSize = Math.Max(0, ResizingData.originalViewportSize + mousedx);
            }
            else
            {
                
                double mousedx = initialMousePos.X - mousePos.X;
                if (mousedx == 0) return;
                
                this.ViewportSize = Math.Max(0, ResizingData.originalViewportSize + mousedx);
            }
            // Marked handled so Thumb does not also process this move.
            mouseEvent.Handled = true;
        }

        /// <summary>
        /// A press outside both edge bands clears ResizingData and stays unhandled, so the thumb
        /// drags normally and pans Value.
        /// </summary>
        private void Thumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            Point mousePos = e.GetPosition(thumb);
            ResizingDataObject resizing = GetResizingData(mousePos);
            if (resizing == null)
            {
                ResizingData = null;
            }
            else
            {
                ResizingData = resizing;
                thumb.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Edge bands are 2 units wide. On a 100-wide thumb, X in [0,2] grabs the head and X in
        /// [98,100] grabs the tail; anything else returns null. On thumbs narrower than 4, the head
        /// test is checked first and wins.
        /// </summary>
        private ResizingDataObject GetResizingData(Point pos)
        {
            int resizeMaskWidth = 2;
            if (0 <= pos.X && pos.X <= resizeMaskWidth)
            {
                return new ResizingDataObject { resizeTail = false, startMousePos = pos, 
                    originalViewportSize = this.ViewportSize,
                    originalValue = this.Value,
                    originalThumbPoint = thumb.TranslatePoint(new Point(0, 0), track)
                };
            }
            else if (thumb.ActualWidth - resizeMaskWidth <= pos.X && pos.X <= thumb.ActualWidth)
            {
                return new ResizingDataObject { resizeTail = true, startMousePos = pos, 
                    originalViewportSize = this.ViewportSize,
                    originalValue = this.Value,
                    originalThumbPoint = thumb.TranslatePoint(new Point(0, 0), track)
                };
            }
            else return null;
        }
    }

    /// <summary>
    /// Each key pairs typeof(ResourceKeys) with a string id, so XAML resources defined under the
    /// same ComponentResourceKey can be found from this assembly.
    /// </summary>
    public static class ResourceKeys
    {
        public static readonly ComponentResourceKey MarkerMultipleHitPopupStyle = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupStyle");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupContentWrapperTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupContentWrapperTemplate");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupContentTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupContentTemplate");
        public static readonly ComponentResourceKey MarkerMultipleHitPopupContentItemTemplate = new ComponentResourceKey(typeof(ResourceKeys), "MarkerMultipleHitPopupContentItemTemplate");
        public static readonly ComponentResourceKey MarkerContextMenuDefault = new ComponentResourceKey(typeof(ResourceKeys), "MarkerContextMenuDefault");
        public static readonly ComponentResourceKey GeneralContextMenuDefault = new ComponentResourceKey(typeof(ResourceKeys), "GeneralContextMenuDefault");
        public static readonly ComponentResourceKey TimelineImageHolderWidth = new ComponentResourceKey(typeof(ResourceKeys), "TimelineImageHolderWidth");
        public static readonly ComponentResourceKey StyleMarkerExtData = new ComponentResourceKey(typeof(ResourceKeys), "StyleMarkerExtData");
    }
}
