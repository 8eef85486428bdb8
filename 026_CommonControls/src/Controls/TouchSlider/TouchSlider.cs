/*
 * Slider that republishes its thumb's drag start, delta and completion as plain EventHandler
 * events. It also lets a drag begin when the pointer slides onto the thumb with the left button
 * already down. OnApplyTemplate wires handlers to the thumb of PART_Track, and each handler only
 * raises the matching event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CommonControls.Controls.TouchSlider
{
    public class TouchSlider : Slider
    {
        public event EventHandler DragStarted;

        /// <summary>
        /// Every caller passes no argument, so subscribers receive null EventArgs.
        /// </summary>
        protected void OnDragStarted(EventArgs args = null)
        {
            if (DragStarted != null)
            {
                DragStarted(this, args);
            }
        }

        public event EventHandler DragCompleted;

        protected void OnDragCompleted(EventArgs args = null)
        {
            if (DragCompleted != null)
            {
                DragCompleted(this, args);
            }
        }

        public event EventHandler DragDelta;

        protected void OnDragDelta(EventArgs args = null)
        {
            if (DragDelta != null)
            {
                DragDelta(this, args);
            }

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Track named PART_Track, or that Track has no thumb, none of
            // the events below are raised.
            System.Windows.Controls.Primitives.Track slider = GetTemplateChild("PART_Track") as System.Windows.Controls.Primitives.Track;

            if (slider != null)
            {
                Thumb thumb = slider.Thumb;

                if (thumb != null)
                {
                    // Removing each handler before adding it keeps one subscription per thumb when
                    // the template is applied again.
                    thumb.DragStarted -= slider_DragStarted; ;
                    thumb.DragStarted += slider_DragStarted;

                    thumb.DragCompleted -= slider_DragCompleted; ;
                    thumb.DragCompleted += slider_DragCompleted;

                    thumb.DragDelta -= slider_DragDelta;
                    thumb.DragDelta += slider_DragDelta;

                    thumb.MouseEnter -= thumb_MouseEnter;
                    thumb.MouseEnter += thumb_MouseEnter;
                }
            }
        }

        void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            this.OnDragStarted();
        }

        void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.OnDragCompleted();
        }

        void slider_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.OnDragDelta();
        }

        void thumb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // When the pointer enters the thumb with the left button held, for example after
            // pressing on the track, this fakes a left button down on the thumb. The thumb then
            // starts its own drag and takes mouse capture.
            if ((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed))
            {
                System.Windows.Input.MouseButtonEventArgs eventargs = new System.Windows.Input.MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                eventargs.RoutedEvent = MouseLeftButtonDownEvent;
                (sender as Thumb).RaiseEvent(eventargs);
            }
        }
    }
}
