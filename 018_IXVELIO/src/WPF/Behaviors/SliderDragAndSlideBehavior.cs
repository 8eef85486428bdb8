/*
 * Lets a Slider drag its thumb when the user presses on the track and keeps moving without
 * releasing the button. On each MouseMove with the left button down, if the pointer is over the
 * thumb and the thumb is not already dragging, a synthetic MouseLeftButtonDown is raised on the
 * thumb so it starts a drag. Once the thumb is dragging, later moves return early.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    /// <summary>
    /// Slider支持滑动behavior。
    /// 搭配XAML:
    /// <Slider x:Name="siSpeed2" IsSnapToTickEnabled="True" Style="{StaticResource dscoreFixedSliderStyle}" HorizontalAlignment="Left" VerticalAlignment="Center" Width="200" Height="23" Margin="3,2,3,2" Minimum="0.25" Maximum="3" TickFrequency="0.25" IsMoveToPointEnabled="True"  Value="{Binding Speed}">
    ///     --注意要添加以下代码--
    ///     <i:Interaction.Behaviors>
    ///         <behaviors:SliderDragAndSlideBehavior/>
    ///     </i:Interaction.Behaviors>
    /// </Slider>
    /// </summary>
    public class SliderDragAndSlideBehavior : Behavior<Slider>
    {
        private Thumb _thumb;

        /// <summary>
        /// Found lazily on first use from the template's PART_Track and cached, so the template
        /// must be applied before the mouse moves with the button held.
        /// </summary>
        private Thumb Thumb
        {
            get
            {
                if (_thumb == null)
                {
                    var track = (Track)AssociatedObject.Template.FindName("PART_Track", AssociatedObject);
                    _thumb = track.Thumb;
                }

                return _thumb;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseMove += OnMouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseMove -= OnMouseMove;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The button check comes first, so the template is searched only while the left button
            // is pressed.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (Thumb.IsDragging)
            {
                return;
            }

            if (!Thumb.IsMouseOver)
            {
                return;
            }

            // The move's mouse device and timestamp are reused for the synthetic press.
            Thumb.RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left) { RoutedEvent = UIElement.MouseLeftButtonDownEvent });
        }
    }
}
