/*
 * A rotary RangeBase control that maps Value onto a clockwise arc from MinimumAngle to
 * MaximumAngle, with 0 degrees at the top. Left-button dragging turns the pointer position into an
 * angle in Knob_MouseMove and then into a value through AngleToValue, while key gestures route
 * through Commands to MoveToNextTick, which clamps to Minimum and Maximum. _Ticks supplies either
 * the Ticks collection or evenly spaced ticks from TickSteps, and the angle methods all work on
 * angles reduced into 0 to 360.
 */
namespace IXVELIO.WPF.Controls.Knob
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    [Localizability(LocalizationCategory.Ignore)]
    [DefaultProperty("Value")]
    [DefaultEvent("ValueChanged")]
    public class Knob : RangeBase
    {
        /// <summary>
        /// Start of the arc in degrees; any number is accepted and reduced by AbsoluteMinimumAngle.
        /// The default 210 with MaximumAngle 150 gives a 300 degree sweep through the top.
        /// </summary>
        public double MinimumAngle
        {
            get { return (double)GetValue(MinimumAngleProperty); }
            set { SetValue(MinimumAngleProperty, value); }
        }

        public double MaximumAngle
        {
            get { return (double)GetValue(MaximumAngleProperty); }
            set { SetValue(MaximumAngleProperty, value); }
        }

        /// <summary>
        /// Number of intervals for generated ticks; _Ticks yields TickSteps + 1 ticks, including
        /// both ends of the arc.
        /// </summary>
        public int TickSteps
        {
            get { return (int)GetValue(TickStepsProperty); }
            set { SetValue(TickStepsProperty, value); }
        }

        public TickCollection Ticks
        {
            get { return (TickCollection)GetValue(TicksProperty); }
            set { SetValue(TicksProperty, value); }
        }

        private double AbsoluteMinimumAngle
        {
            get
            {
                // C# % keeps the sign of the dividend, so -30 stays -30 and is shifted to 330,
                // while 570 becomes 210.
                var min = MinimumAngle % 360;

                if (min < 0)
                {
                    min += 360;
                }

                return min;
            }
        }

        private double AbsoluteMaximumAngle
        {
            get
            {
                var max = MaximumAngle % 360;

                if (max < 0)
                {
                    max += 360;
                }

                return max;
            }
        }

        /// <summary>
        /// Where the current drag began; cleared once the pointer has moved far enough to start
        /// turning the knob.
        /// </summary>
        private Point? dragStartPoint { get; set; }

        public IEnumerable<Tick> _Ticks
        {
            get
            {
                // The constructor gives each Knob its own empty collection, so ticks are generated
                // while it stays empty or Ticks is null.
                if (Ticks != null && Ticks.Count > 0)
                {
                    foreach (var tick in Ticks)
                    {
                        yield return tick;
                    }
                }
                else
                {
                    // With the defaults stepSize is 300 / 10 = 30, giving angles 210, 240, ...,
                    // 330, 0, 30, ..., 150 and values 0 through 10 in steps of 1; 210 + 150 = 360
                    // wraps to 0.
                    var stepSize = GetAngleRange() / TickSteps;

                    for (int i = 0; i <= TickSteps; i++)
                    {
                        var angle = AbsoluteMinimumAngle + stepSize * i;

                        if (angle >= 360)
                        {
                            angle %= 360;
                        }

                        yield return new Tick() { Angle = angle, Value = AngleToValue(angle) };
                    }
                }
            }
        }

        public static readonly DependencyProperty MinimumAngleProperty = DependencyProperty.Register("MinimumAngle", typeof(double), typeof(Knob), new FrameworkPropertyMetadata(210d));
        public static readonly DependencyProperty MaximumAngleProperty = DependencyProperty.Register("MaximumAngle", typeof(double), typeof(Knob), new FrameworkPropertyMetadata(150d));
        public static readonly DependencyProperty TickStepsProperty = DependencyProperty.Register("TickSteps", typeof(int), typeof(Knob), new FrameworkPropertyMetadata(10));
        public static readonly DependencyProperty TicksProperty = DependencyProperty.Register("Ticks", typeof(TickCollection), typeof(Knob), new FrameworkPropertyMetadata(null));

        public Knob()
        {
            // The property's default is null and each instance gets its own collection here, which
            // keeps instances from sharing one collection object.
            Ticks = new TickCollection();
        }

        static Knob()
        {
            // Range 0 to 10 with Value 0 by default; AffectsMeasure makes a change to any of the
            // three remeasure the control.
            MinimumProperty.OverrideMetadata(typeof(Knob), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MaximumProperty.OverrideMetadata(typeof(Knob), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            ValueProperty.OverrideMetadata(typeof(Knob), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

            // Passing true for handledEventsToo makes these class handlers run even when an
            // element inside the template has already marked the mouse event handled.
            EventManager.RegisterClassHandler(typeof(Knob), Mouse.MouseDownEvent, new MouseButtonEventHandler(_OnMouseLeftButtonDown), true);
            EventManager.RegisterClassHandler(typeof(Knob), Mouse.MouseUpEvent, new MouseButtonEventHandler(_OnMouseLeftButtonUp), true);

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Knob), new FrameworkPropertyMetadata(typeof(Knob)));

            // Registered per class, so every Knob handles these commands; the key gestures
            // declared in Commands reach them through keyboard input routed to the knob.
            CommandManager.RegisterClassCommandBinding(typeof(Knob), new CommandBinding(Commands.SetToTickValue, SetToTickValue_Executed));
            CommandManager.RegisterClassCommandBinding(typeof(Knob), new CommandBinding(Commands.IncreaseSmall, IncreaseSmall_Executed));
            CommandManager.RegisterClassCommandBinding(typeof(Knob), new CommandBinding(Commands.DecreaseSmall, DecreaseSmall_Executed));
            CommandManager.RegisterClassCommandBinding(typeof(Knob), new CommandBinding(Commands.IncreaseLarge, IncreaseLarge_Executed));
            CommandManager.RegisterClassCommandBinding(typeof(Knob), new CommandBinding(Commands.DecreaseLarge, DecreaseLarge_Executed));
        }

        private static void SetToTickValue_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var knob = sender as Knob;

            if (knob == null)
            {
                return;
            }

            // Any other parameter, or none, leaves Value unchanged.
            var tick = e.Parameter as Tick;

            if (tick == null)
            {
                return;
            }

            knob.Value = tick.Value;
        }

        private static void IncreaseSmall_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var knob = sender as Knob;

            if (knob == null)
            {
                return;
            }

            // SmallChange and LargeChange come from RangeBase; the Decrease handlers pass them
            // negated.
            knob.MoveToNextTick(knob.SmallChange);
        }

        private static void DecreaseSmall_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var knob = sender as Knob;

            if (knob == null)
            {
                return;
            }

            knob.MoveToNextTick(-knob.SmallChange);
        }

        private static void IncreaseLarge_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var knob = sender as Knob;

            if (knob == null)
            {
                return;
            }

            knob.MoveToNextTick(knob.LargeChange);
        }

        private static void DecreaseLarge_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var knob = sender as Knob;

            if (knob == null)
            {
                return;
            }

            knob.MoveToNextTick(-knob.LargeChange);
        }

        public void MoveToNextTick(double direction)
        {
            // Adds the offset to Value and clamps through SetValue(double): Value 9.5 with an
            // offset of 1 ends at Maximum 10.
            SetValue(Value + direction);
        }

        /// <summary>
        /// Overload beside DependencyObject.SetValue that takes only a double and clamps it into
        /// Minimum..Maximum before assigning Value.
        /// </summary>
        public void SetValue(double value)
        {
            if (value > Maximum)
            {
                value = Maximum;
            }
            else if (value < Minimum)
            {
                value = Minimum;
            }

            Value = value;
        }

        public double ValueToAngle(double value)
        {
            // With the defaults, value 6 gives factor 0.6, 180 degrees along the 300 degree arc,
            // and 210 + 180 = 390, which wraps to 30.
            var range = GetAngleRange();

            // the span of values between min and max
            var unit = Maximum - Minimum;

            // find the angle for the value
            var factor = (value - Minimum) / unit;
            var valueAngle = factor * range;

            // we are from the minimum angle
            var angle = valueAngle + AbsoluteMinimumAngle;

            // make sure in between 0-360
            if (angle > 360)
            {
                angle %= 360;
            }
            
            return angle;
        }

        public double AngleToValue(double angle)
        {
            // Inverse of ValueToAngle: measures how far clockwise the angle lies from the start of
            // the arc and scales that by the value span over the angle range.
            var min = AbsoluteMinimumAngle;
            var max = AbsoluteMaximumAngle;
            var range = GetAngleRange();
            var fromMinAngle = 0d;

            // An angle in the gap between the arc's ends returns whichever end is nearer the
            // current Value, so dragging through the gap holds the knob at the end it was near;
            // with the defaults, angle 180 and Value 8 give 10.
            if (!WithinAngleRange(min, max, angle))
            {
                if (Math.Abs(Value - Minimum) > Math.Abs(Value - Maximum))
                {
                    return Maximum;
                }
                else
                {
                    return Minimum;
                }
            }

            // Angles below the start have wrapped past 0: with start 210, angle 30 lies 360 - 210
            // + 30 = 180 degrees along, giving 180 * 10 / 300 = 6.
            if (angle >= min)
            {
                fromMinAngle = angle - min;
            }
            else
            {
                fromMinAngle = 360 - min + angle;
            }

            var unit = Maximum - Minimum;
            var factor = (unit / range);
            var value = factor * fromMinAngle + Minimum;

            return value;
        }

        public double GetAngleRange()
        {
            var min = AbsoluteMinimumAngle;
            var max = AbsoluteMaximumAngle;
            var range = 0d;

            // When the end angle is numerically smaller the arc crosses 0: 210 to 150 spans 360 -
            // 210 + 150 = 300 degrees. Equal angles give 0.
            if (max < min)
            {
                range = 360 - min + max;
            }
            else
            {
                range = max - min;
            }

            return range;
        }

        private static bool WithinAngleRange(double start, double end, double value)
        {
            // For a wrapping arc a value is inside unless it falls strictly between end and start;
            // both ends count as inside in either branch.
            if (end < start)
            {
                return !(value > end && value < start);
            }
            else
            {
                return value >= start && value <= end;
            }
        }

        public static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        private static void _OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts a drag; the up handler below runs for any button.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var knob = (Knob)sender;

            if (!knob.IsKeyboardFocusWithin)
            {
                knob.Focus();
            }

            // Capturing the mouse keeps move events coming after the pointer leaves the control;
            // removing the handler before adding it prevents a second subscription if a down
            // arrives without a matching up.
            knob.dragStartPoint = e.GetPosition(knob);
            knob.CaptureMouse();
            knob.MouseMove -= Knob_MouseMove;
            knob.MouseMove += Knob_MouseMove;
            e.Handled = true;
        }

        private static void _OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var knob = (Knob)sender;
            // Detaching the move handler ends the drag, so plain hovering never changes Value.
            knob.MouseMove -= Knob_MouseMove;
            knob.ReleaseMouseCapture();
            e.Handled = true;
        }

        private static void Knob_MouseMove(object sender, MouseEventArgs e)
        {
            var knob = (Knob)sender;
            var currentPoint = e.GetPosition(knob);

            var check = knob.dragStartPoint;

            // The pointer must move 10 or more units on at least one axis from where the drag
            // began before the knob turns; after that dragStartPoint is null and every move is
            // tracked.
            if (check != null && Math.Abs(currentPoint.X - check.Value.X) < 10d && Math.Abs(currentPoint.Y - check.Value.Y) < 10d)
            {
                return;
            }

            knob.dragStartPoint = null;

            // Coordinates are shifted to the control's centre with Y flipped so up is positive: x
            // = X - width/2, y = height/2 - Y.
            var cx = knob.ActualWidth / 2;
            var cy = knob.ActualHeight / 2;

            var px = currentPoint.X;
            var py = (-1 * currentPoint.Y);

            var x = px - cx;
            var y = (py + cy);

            var sx = x >= 0 ? true : false;
            var sy = y >= 0 ? true : false;

            // Atan2(|x|, |y|) is the angle from the vertical axis within the quadrant, 0 to 90;
            // the branches below turn it into a clockwise bearing from the top, so a point
            // straight right gives 90 and one straight below gives 180.
            var angle = RadianToDegree(Math.Atan2(Math.Abs(x), Math.Abs(y))) % 360;

            if (sx == true && sy == true)
            {
                // quadrant 1 (+, +) Phew!
                // do nothing!
            }
            else if (sx == true && sy == false)
            {
                // quadrant 2 (+, -)
                angle = 180 - angle;
            }
            else if (sx == false && sy == false)
            {
                // quadrant 3 (-, -)
                angle = 180 + angle;
            }
            else
            {
                // quadrant 4 (-, +)
                angle = 360 - angle;
            }

            var value = knob.AngleToValue(angle);
            knob.Value = value;
        }

        /// <summary>
        /// Routed commands with their default key gestures: Up or Right and Down or Left for small
        /// steps, PageUp and PageDown for large ones; SetToTickValue has none and expects a Tick
        /// parameter.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand SetToTickValue = new RoutedUICommand("SetToTickValue", "SetToTickValue", typeof(Knob.Commands));
            public static readonly RoutedUICommand IncreaseSmall = new RoutedUICommand("IncreaseSmall", "IncreaseSmall", typeof(Knob.Commands), new InputGestureCollection(new List<InputGesture>() { new KeyGesture(Key.Up), new KeyGesture(Key.Right) }));
            public static readonly RoutedUICommand DecreaseSmall = new RoutedUICommand("DecreaseSmall", "DecreaseSmall", typeof(Knob.Commands), new InputGestureCollection(new List<InputGesture>() { new KeyGesture(Key.Down), new KeyGesture(Key.Left) }));
            public static readonly RoutedUICommand IncreaseLarge = new RoutedUICommand("IncreaseLarge", "IncreaseLarge", typeof(Knob.Commands), new InputGestureCollection(new List<InputGesture>() { new KeyGesture(Key.PageUp) }));
            public static readonly RoutedUICommand DecreaseLarge = new RoutedUICommand("DecreaseLarge", "DecreaseLarge", typeof(Knob.Commands), new InputGestureCollection(new List<InputGesture>() { new KeyGesture(Key.PageDown) }));
        }
    }
}
