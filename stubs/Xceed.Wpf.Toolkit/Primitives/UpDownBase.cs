// Stand-in for the Extended WPF Toolkit's UpDownBase<T> (Xceed.Wpf.Toolkit.Primitives): a text
// box with up/down buttons whose Text and typed Value follow each other, raising the routed
// ValueChanged event when Value changes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Derives straight from Control in this stub and declares Text and Watermark itself, whereas
    /// the toolkit's UpDownBase&lt;T&gt; gets them from its InputBase class; the stub also has no
    /// Minimum, Maximum or AllowSpin properties, which the toolkit's class has.
    /// </summary>
    public abstract class UpDownBase<T> : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged((T)e.OldValue, (T)e.NewValue),
                (d, v) => ((UpDownBase<T>)d).CoerceValue((T)v)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnTextChanged((string)e.NewValue)));

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(object), typeof(UpDownBase<T>), new PropertyMetadata(null));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private bool syncing;
        private TextBox textBox;

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>Focus given to the control goes on to its text box.</summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this && textBox != null)
            {
                textBox.Focus();
                textBox.SelectAll();
                e.Handled = true;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
                textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            if (GetTemplateChild("PART_IncreaseButton") is ButtonBase up)
                up.Click += (s, e) => Spin(true);
            if (GetTemplateChild("PART_DecreaseButton") is ButtonBase down)
                down.Click += (s, e) => Spin(false);
            SyncTextFromValue();
        }

        /// <summary>Formats a value for the text box.</summary>
        protected abstract string ConvertValueToText(T value);

        /// <summary>Reads the text box; false when the text is no valid value.</summary>
        protected abstract bool TryConvertTextToValue(string text, out T value);

        protected virtual T CoerceValue(T value) => value;

        protected abstract void OnIncrement();

        protected abstract void OnDecrement();

        private void Spin(bool up)
        {
            if (!IsEnabled)
                return;
            if (up) OnIncrement(); else OnDecrement();
            SyncTextFromValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
                return;
            if (e.Key == Key.Up) { Spin(true); e.Handled = true; }
            else if (e.Key == Key.Down) { Spin(false); e.Handled = true; }
            else if (e.Key == Key.Enter) SyncTextFromValue();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!(bool)e.NewValue)
                SyncTextFromValue();
        }

        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            if (!syncing)
                SyncTextFromValue();
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ValueChangedEvent));
        }

        /// <summary>Formats (and so re-reads) the text from the current value, e.g. after clamping.</summary>
        protected void SyncTextFromValue()
        {
            syncing = true;
            try { Text = ConvertValueToText(Value); }
            finally { syncing = false; }
        }

        private void OnTextChanged(string text)
        {
            if (syncing)
                return;
            T value;
            if (!TryConvertTextToValue(text, out value))
                return;
            syncing = true;
            try { Value = value; }
            finally { syncing = false; }
        }
    }
}
