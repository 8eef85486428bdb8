/*
 * Lets a Button take its content from its own Command through an attached flag. When the flag
 * turns true on a button that has no content, the button's Content is bound to the Text property
 * of its Command. The button itself is the binding source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_Button
    {
        #region #? UseCommandAsContent


        // CommandParameter / Button 내의 컨텐츠로 Command의 Content를 default로 사용함


        public static readonly DependencyProperty UseCommandAsContentProperty = DependencyProperty.RegisterAttached("UseCommandAsContent", typeof(bool), typeof(AP_Button), new FrameworkPropertyMetadata(false, OnUseCommandAsContentPropertyChanged));


        private static void OnUseCommandAsContentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Only Buttons are handled. On any other element the flag is stored but has no effect.
            if(!(dependencyObject is Button button))
            {
                return;
            }

            bool newValue = (bool)e.NewValue;

            // Any existing content stops the callback here, whether it was set directly or came
            // from an earlier binding. Content the button already shows is therefore never
            // replaced or cleared.
            if(button.Content != null)
            {
                return;
            }

            BindingOperations.ClearBinding(button, Button.ContentProperty);


            if(newValue)
            {
                // The path starts at the button, so the binding follows whatever Command is
                // assigned later rather than the one present now.
                button.SetBinding(Button.ContentProperty, new Binding(@"Command.Text") {
                    Source = button, Mode = BindingMode.Default
                });
            }




        }


        public static void SetUseCommandAsContent(DependencyObject element, bool value) => element.SetValue(UseCommandAsContentProperty, value);


        public static bool GetUseCommandAsContent(DependencyObject element) => (bool)element.GetValue(UseCommandAsContentProperty);


        #endregion #! UseCommandAsContent
    }

}
