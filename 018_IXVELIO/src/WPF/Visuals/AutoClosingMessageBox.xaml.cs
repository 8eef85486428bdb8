using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IXVELIO.WPF.Controls;
using IXVELIO.WPF.Windows.RWindow;

namespace IXVELIO.WPF.Visuals
{
    /// <summary>
    /// Interaction logic for AutoClosingMessageBox.xaml
    /// </summary>
    public partial class AutoClosingMessageBox : RWindow
    {
        /// <summary>
        /// Called repeatedly on the UI thread until it returns true.
        /// </summary>
        public delegate bool Operation();

        /// <summary>
        /// Static, so all boxes share both flags. The countdown Show resets them on each call.
        /// </summary>
        public static bool bCancelled = false;      // set this to if the user cancels
        private static bool bTimedOut = false;      // set this to if we timed out


        public AutoClosingMessageBox(bool bCancelButton = true)
        {
            SetResourceReference(StyleProperty, ControlHelper.GetDefaultStyleKey(this));

            InitializeComponent();

            if (bCancelButton == false)
            {
                CancelButton.Visibility = Visibility.Hidden;
            }
        }

        //  show the countdown box
        public static void Show(Window ownerWindow, string text, string caption, int timeout)
        {
            bCancelled = false;
            bTimedOut = false;

            AutoClosingMessageBox msgWindow = new AutoClosingMessageBox()
            {
                Title = caption,
                Owner = ownerWindow
            };

            //Counting down the delay 
            Task.Factory.StartNew(() => //In diff thread
            {
                int i = 0;
                // Each step waits one second. The loop stops early once bCancelled is set by the
                // button or by closing the window.
                while (i < timeout && !bCancelled)
                {
                    //but here we need to invoke because the thread is different, I want to update the UI
                    msgWindow.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // text is a format string and {0} gets the seconds left. A timeout of 5
                        // shows 5, 4, 3, 2, 1.
                        msgWindow.text.Text = string.Format(text, timeout - i);
                    }));
                    Thread.Sleep(1000);
                    i++;
                }

                //when completed, I have to be back in the GUI thread
                msgWindow.Dispatcher.Invoke(new System.Action(() =>
                {
                    // bTimedOut is set before Close so Window_Closing does not count the timeout
                    // as a cancel.
                    if (!bCancelled)
                        bTimedOut = true;
                    msgWindow.Close();
                }));
            });

            // Blocks until the background task or the user closes the window.
            msgWindow.ShowDialog();
        }

        //  Show the operation box.
        public static void Show(Window ownerWindow, string text, string caption, Operation method)
        {
            AutoClosingMessageBox msgWindow = new AutoClosingMessageBox(false)
            {
                Title = caption,
                Owner = ownerWindow,
            };
            msgWindow.text.Text = text;

            Task.Factory.StartNew(() => //In diff thread
            {
                bool bSuccess = false;
                while (!bSuccess)
                {
                    //but here we need to invoke because the thread is different, I want to update the UI
                    msgWindow.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // method runs on the UI thread through Invoke. The loop repeats until it
                        // returns true.
                        bSuccess = method();
                    }));
                }

                //when completed, I have to be back in the GUI thread
                msgWindow.Dispatcher.Invoke(new System.Action(() =>
                {
                    msgWindow.Close();
                }));
            });
            msgWindow.ShowDialog();
        }

        //  clicked when the user decides to cancel before expiration
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bCancelled = true;
        }

        //  window formally closing down; if this is a timeout, leave the flag alone, otherwise, is a cancel
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any close not caused by the timeout counts as a cancel, including the operation box
            // closing itself.
            if (!bTimedOut)
            {
                bCancelled = true;
            }
        }
    }
}
