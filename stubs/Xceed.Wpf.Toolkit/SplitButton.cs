// Stand-in for the Extended WPF Toolkit's SplitButton: a button raising Click beside an arrow
// that opens DropDownContent in a popup; a click inside the drop-down closes it (see
// Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Derives straight from ContentControl in this stub, whereas the toolkit's SplitButton
    /// inherits DropDownContent, IsOpen and Click from DropDownButton.
    /// </summary>
    public class SplitButton : ContentControl
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(SplitButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(SplitButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitButton));

        private ButtonBase actionButton, toggleButton;

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public SplitButton()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnInnerClick));
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnInnerClick));
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            actionButton = GetTemplateChild("PART_ActionButton") as ButtonBase;
            toggleButton = GetTemplateChild("PART_ToggleButton") as ButtonBase;
        }

        private void OnInnerClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == toggleButton)
                return;
            if (e.OriginalSource == actionButton)
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(ClickEvent, this));
                return;
            }
            // A click on something inside the drop-down content.
            IsOpen = false;
        }
    }
}
