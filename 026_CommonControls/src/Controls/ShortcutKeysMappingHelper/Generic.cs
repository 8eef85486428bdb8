/*
 * Code-behind for a resource dictionary whose TextBoxes sit inside a ShortcutKeysMappingHelper.
 * Key down and key up are forwarded to that ancestor's KeyCapture and KeyRelease, passing the
 * row's ShortcutData taken from the TextBox's DataContext. Mouse up keeps the caret at the start.
 */
using System.Windows;
using System.Windows.Controls;
using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.ShortcutKeysMappingHelper
{
    public partial class Generic : ResourceDictionary
    {
        public void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox text_box = sender as TextBox;
            var shortcutKeysMappingHelper = text_box.FindVisualParent<ShortcutKeysMappingHelper>();
            shortcutKeysMappingHelper.KeyCapture(text_box.DataContext as ShortcutKeysMappingHelper.CommandData.ShortcutData);
            // Marking the preview event handled stops the TextBox from typing or editing with the
            // pressed key, so only the captured mapping is shown.
            e.Handled = true;

            //強制將光標挪至最開始的文字位置，防止無明顯視覺反饋
            text_box.CaretIndex = 0;
        }

        public void TextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox text_box = sender as TextBox;
            var shortcutKeysMappingHelper = text_box.FindVisualParent<ShortcutKeysMappingHelper>();
            shortcutKeysMappingHelper.KeyRelease(text_box.DataContext as ShortcutKeysMappingHelper.CommandData.ShortcutData);
        }


        private void TextBox_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //強制將光標挪至最開始的文字位置，防止無明顯視覺反饋 
            (sender as TextBox).CaretIndex = 0;
        }
    }
}
