// Stand-in for the Extended WPF Toolkit's DateTimePicker: a nullable date and time typed into a
// text box (no drop-down calendar), shown in the chosen Format (or FormatString when Format is
// Custom); the up/down buttons step by one day.
using System;
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        Custom,
        FullDateTime,
        LongDate,
        LongTime,
        MonthDay,
        RFC1123,
        ShortDate,
        ShortTime,
        SortableDateTime,
        UniversalSortableDateTime,
        YearMonth
    }

    public class DateTimePicker : UpDownBase<DateTime?>
    {
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            nameof(Format), typeof(DateTimeFormat), typeof(DateTimePicker), new PropertyMetadata(DateTimeFormat.FullDateTime, OnFormatChanged));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            nameof(FormatString), typeof(string), typeof(DateTimePicker), new PropertyMetadata(null, OnFormatChanged));

        static DateTimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker), new FrameworkPropertyMetadata(typeof(DateTimePicker)));
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d).SyncTextFromValue();
        }

        public DateTimeFormat Format
        {
            get { return (DateTimeFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        private string EffectiveFormat
        {
            get
            {
                switch (Format)
                {
                    case DateTimeFormat.Custom: return string.IsNullOrEmpty(FormatString) ? "G" : FormatString;
                    case DateTimeFormat.LongDate: return "D";
                    case DateTimeFormat.LongTime: return "T";
                    case DateTimeFormat.MonthDay: return "M";
                    case DateTimeFormat.RFC1123: return "R";
                    case DateTimeFormat.ShortDate: return "d";
                    case DateTimeFormat.ShortTime: return "t";
                    case DateTimeFormat.SortableDateTime: return "s";
                    case DateTimeFormat.UniversalSortableDateTime: return "u";
                    case DateTimeFormat.YearMonth: return "Y";
                    default: return "F";
                }
            }
        }

        protected override string ConvertValueToText(DateTime? value)
        {
            return value.HasValue ? value.Value.ToString(EffectiveFormat, CultureInfo.CurrentCulture) : string.Empty;
        }

        protected override bool TryConvertTextToValue(string text, out DateTime? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            DateTime d;
            if (DateTime.TryParseExact(text.Trim(), EffectiveFormat, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d))
            {
                value = d;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each step always moves a whole day in this stub, whereas the toolkit's picker steps
        /// whichever date or time part holds the caret.
        /// </summary>
        protected override void OnIncrement()
        {
            Value = (Value ?? DateTime.Now).AddDays(1);
        }

        protected override void OnDecrement()
        {
            Value = (Value ?? DateTime.Now).AddDays(-1);
        }
    }
}
