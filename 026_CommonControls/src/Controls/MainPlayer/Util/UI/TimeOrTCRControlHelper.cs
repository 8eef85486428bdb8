/*
 * Keyboard helper for the ShortUpDown fields of a time or timecode input, called from their
 * key-down handling. It swallows period keys. For digit keys it predicts the text that would
 * result and rejects input that does not parse or falls outside the control's Minimum and Maximum.
 * When the predicted text reaches the digit count of Maximum, it attaches a one-shot KeyUp handler
 * that by default moves focus to the next sibling ShortUpDown. It returns true when the key was
 * swallowed or had no numeric value, and false otherwise.
 */
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;
using System;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace CommonControls.Controls.MainPlayer.Util.UI
{
    public class TimeOrTCRControlHelper
    {
        public static bool AutoSwitchingFocusForShortUpDown(object sender, KeyEventArgs e, KeyEventHandler keyUpCallback = null)
        {
            // The default callback finds the next sibling ShortUpDown of the original sender.
            // Focus is moved through Dispatcher.BeginInvoke, so it changes after the current key
            // processing finishes.
            if (keyUpCallback == null)
            {
                // virtually move focus when user entered enough input digits
                keyUpCallback = (KeyEventHandler)((k_sender, k_e) =>
                {
                    FrameworkElement element = sender as FrameworkElement;

                    ShortUpDown sud = element.FindNextSiblingChild<ShortUpDown>();
                    if (sud != null) Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        sud.Focus();
                    }));
                });
            }

            Key k = e.Key;
            if (k == Key.OemPeriod || k == Key.Decimal)
            {
                e.Handled = true;
                return true;
            }
            if ((k >= Key.D0 && k <= Key.D9) || (k >= Key.NumPad0 && k <= Key.NumPad9))
            {
                KeyEventHandler keyUpHandler;

                int? digitInt = k.GetNumericValue();
                if (!digitInt.HasValue) return true;
                ShortUpDown sud = sender as ShortUpDown;
                if (sud != null)
                {
                    String str = sud.Text;
                    var tb = sud.FindVisualChild<WatermarkTextBox>();
                    if (tb.SelectionLength == 0)
                    {
                        // Predicts the text after the keystroke by inserting at the caret or
                        // replacing the selection. For example, text "1" with the caret at 1 and
                        // key 2 gives "12".
                        str = str.Insert(tb.SelectionStart, digitInt.ToString());
                    }
                    else
                    {
                        str = str.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, digitInt.ToString());
                    }
                    int maxDigitCount;
                    {
                        decimal num;
                        try
                        {
                            num = Convert.ToDecimal(str);
                            // With Minimum 0 and Maximum 59, "12" passes but "60" is swallowed.
                            // Text that cannot be converted, including values too large for
                            // decimal, is swallowed by the catch.
                            if (num > (decimal?)sud.Maximum || num < (decimal?)sud.Minimum)
                            {
                                e.Handled = true;
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                            e.Handled = true;
                            return true;
                        }

                        int inputDigitCount = str.Length;
                        // A Maximum of 59 has 2 digits, so a predicted "12" reaches the limit and
                        // arms the focus hand-off.
                        maxDigitCount = ((int)sud.Maximum.Value).GetDigitCount();
                        if (inputDigitCount >= maxDigitCount)
                        {
                            keyUpHandler = null;
                            // The handler unsubscribes itself after its first run. The variable is
                            // declared before the lambda so the lambda can refer to it.
                            keyUpHandler = new KeyEventHandler((k_object, k_event) =>
                            {
                                keyUpCallback(k_object, k_event);
                                sud.KeyUp -= keyUpHandler;
                            });
                            sud.KeyUp -= keyUpHandler;
                            sud.KeyUp += keyUpHandler;
                        }
                    }
                }

            }
            return false;
        }
    }
}
