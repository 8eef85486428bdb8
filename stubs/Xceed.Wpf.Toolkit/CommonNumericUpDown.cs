// Stand-in for the Extended WPF Toolkit's numeric up/down controls (CommonNumericUpDown<T>,
// ShortUpDown, IntegerUpDown, LongUpDown): a nullable number kept within Minimum..Maximum,
// stepped by Increment and shown with FormatString.
using System;
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public abstract class CommonNumericUpDown<T> : UpDownBase<T?> where T : struct, IComparable<T>, IFormattable
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            nameof(FormatString), typeof(string), typeof(CommonNumericUpDown<T>), new PropertyMetadata(string.Empty, (d, e) => ((CommonNumericUpDown<T>)d).SyncTextFromValue()));

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        protected CommonNumericUpDown(T minimum, T maximum, T increment)
        {
            Minimum = minimum;
            Maximum = maximum;
            Increment = increment;
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T? Maximum
        {
            get { return (T?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T? Increment
        {
            get { return (T?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        protected override T? CoerceValue(T? value)
        {
            if (value == null)
                return null;
            var v = value.Value;
            if (Minimum.HasValue && v.CompareTo(Minimum.Value) < 0)
                v = Minimum.Value;
            if (Maximum.HasValue && v.CompareTo(Maximum.Value) > 0)
                v = Maximum.Value;
            return v;
        }

        protected override string ConvertValueToText(T? value)
        {
            // Text is always formatted and parsed with the current culture in this stub, while the
            // toolkit's up/down controls use their CultureInfo property.
            return value.HasValue ? value.Value.ToString(string.IsNullOrEmpty(FormatString) ? null : FormatString, CultureInfo.CurrentCulture) : string.Empty;
        }

        protected override bool TryConvertTextToValue(string text, out T? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            decimal d;
            if (!decimal.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                return false;
            value = FromDecimal(d);
            return true;
        }

        private T FromDecimal(decimal d)
        {
            if (Minimum.HasValue && d < Convert.ToDecimal(Minimum.Value)) return Minimum.Value;
            if (Maximum.HasValue && d > Convert.ToDecimal(Maximum.Value)) return Maximum.Value;
            return (T)Convert.ChangeType(Math.Round(d), typeof(T), CultureInfo.InvariantCulture);
        }

        protected override void OnIncrement()
        {
            Step(1);
        }

        protected override void OnDecrement()
        {
            Step(-1);
        }

        private void Step(int direction)
        {
            decimal current = Value.HasValue ? Convert.ToDecimal(Value.Value) : 0m;
            decimal step = Increment.HasValue ? Convert.ToDecimal(Increment.Value) : 1m;
            Value = FromDecimal(current + direction * step);
        }
    }

    public class ShortUpDown : CommonNumericUpDown<short>
    {
        static ShortUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShortUpDown), new FrameworkPropertyMetadata(typeof(ShortUpDown)));
        }

        public ShortUpDown() : base(short.MinValue, short.MaxValue, 1) { }
    }

    public class IntegerUpDown : CommonNumericUpDown<int>
    {
        static IntegerUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown), new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
        }

        public IntegerUpDown() : base(int.MinValue, int.MaxValue, 1) { }
    }

    public class LongUpDown : CommonNumericUpDown<long>
    {
        static LongUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LongUpDown), new FrameworkPropertyMetadata(typeof(LongUpDown)));
        }

        public LongUpDown() : base(long.MinValue, long.MaxValue, 1) { }
    }
}
