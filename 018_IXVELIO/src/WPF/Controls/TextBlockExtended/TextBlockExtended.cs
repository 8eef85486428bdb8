using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IXVELIO.WPF.Controls.TextBlockExtended
{
    /// <summary>
    /// A text block that can be edited in place: StartEdit (or IsInEdit = true) swaps it for a
    /// text box; Enter or leaving the box commits, Escape cancels. A commit is offered to
    /// ValueUpdateValidateCallback first; when the callback refuses it, Text stays as it was.
    /// </summary>
    public class TextBlockExtended : ContentControl
    {
        /// <summary>
        /// Text binds two-way with an explicit source update, so an accepted edit reaches the
        /// source only when the owner calls UpdateSource (UpdateTarget puts the old text back).
        /// Returns whether the edited value is taken. binding is the binding of Text, if any, so
        /// the callback can push or restore it later.
        /// </summary>
        public delegate bool ValueUpdateValidateCallbackHandler(TextBlockExtended sender, FrameworkElement editControl, BindingExpression binding, string value);

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TextBlockExtended),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBlockExtended)d).textBlock.Text = e.NewValue as string, null, false, UpdateSourceTrigger.Explicit));

        public static readonly DependencyProperty IsInEditProperty = DependencyProperty.Register(
            "IsInEdit", typeof(bool), typeof(TextBlockExtended),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextBlockExtended)d).OnIsInEditChanged((bool)e.NewValue)));

        public static readonly DependencyProperty ValueUpdateValidateCallbackProperty = DependencyProperty.Register(
            "ValueUpdateValidateCallback", typeof(ValueUpdateValidateCallbackHandler), typeof(TextBlockExtended), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEdit
        {
            get { return (bool)GetValue(IsInEditProperty); }
            set { SetValue(IsInEditProperty, value); }
        }

        public ValueUpdateValidateCallbackHandler ValueUpdateValidateCallback
        {
            get { return (ValueUpdateValidateCallbackHandler)GetValue(ValueUpdateValidateCallbackProperty); }
            set { SetValue(ValueUpdateValidateCallbackProperty, value); }
        }

        private readonly TextBlock textBlock = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly TextBox textBox = new TextBox();
        private bool finishing;

        public TextBlockExtended()
        {
            this.Focusable = false;
            this.Content = textBlock;
            textBox.KeyDown += TextBox_KeyDown;
            textBox.LostKeyboardFocus += (sender, e) => FinishEdit(true);
        }

        public void StartEdit()
        {
            IsInEdit = true;
        }

        private void OnIsInEditChanged(bool isInEdit)
        {
            if (isInEdit)
            {
                textBox.Text = Text ?? string.Empty;
                this.Content = textBox;
                // The box can take focus only once it is in the tree.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    textBox.Focus();
                    textBox.SelectAll();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            else
            {
                this.Content = textBlock;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FinishEdit(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                FinishEdit(false);
                e.Handled = true;
            }
        }

        private void FinishEdit(bool commit)
        {
            if (!IsInEdit || finishing)
            {
                return;
            }
            finishing = true;
            try
            {
                if (commit)
                {
                    string value = textBox.Text;
                    var callback = ValueUpdateValidateCallback;
                    bool accepted = callback == null || callback(this, textBox, GetBindingExpression(TextProperty), value);
                    if (accepted)
                    {
                        // SetCurrentValue keeps the binding on Text.
                        SetCurrentValue(TextProperty, value);
                    }
                }
                IsInEdit = false;
            }
            finally
            {
                finishing = false;
            }
        }
    }
}
