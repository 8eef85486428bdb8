using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IXVELIO.WPF.UI
{
    public enum MouseClickModel
    {
        SingleClick,
        DoubleClick
    }

    public static class MouseHelper
    {
        /// <summary>
        /// DoubleClick makes a button click (and run its command) only on a double click: the
        /// first press of a double click is swallowed, the second acts as a normal press.
        /// </summary>
        public static readonly DependencyProperty ClickModelProperty = DependencyProperty.RegisterAttached(
            "ClickModel", typeof(MouseClickModel), typeof(MouseHelper), new PropertyMetadata(MouseClickModel.SingleClick, OnClickModelChanged));

        public static MouseClickModel GetClickModel(DependencyObject obj) => (MouseClickModel)obj.GetValue(ClickModelProperty);

        public static void SetClickModel(DependencyObject obj, MouseClickModel value) => obj.SetValue(ClickModelProperty, value);

        private static void OnClickModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ButtonBase button))
            {
                return;
            }
            button.PreviewMouseLeftButtonDown -= Button_PreviewMouseLeftButtonDown;
            if ((MouseClickModel)e.NewValue == MouseClickModel.DoubleClick)
            {
                button.PreviewMouseLeftButtonDown += Button_PreviewMouseLeftButtonDown;
            }
        }

        private static void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
            {
                e.Handled = true;
            }
        }
    }
}
