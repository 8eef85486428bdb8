/*
 * Window whose constructor wires three handlers: pressing A sizes c_test to 256 by 256, a
 * double-click toggles whether c_test is enabled, and closing the window shuts down the whole
 * application.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvtaLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Closed += MainWindow_Closed;
            this.MouseDoubleClick += MainWindow_MouseDoubleClick;
            this.KeyDown += MainWindow_KeyDown;
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.A)
            {
                // The size is fixed, so pressing A again has no further effect.
                c_test.Width = 256;
                c_test.Height = 256;
            }
        }

        private void MainWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each double-click flips the state, so two double-clicks restore it.
            c_test.IsEnabled = !c_test.IsEnabled;   
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Ends the application when this window closes, whatever other windows are still open.
            Application.Current.Shutdown();
        }
    }
}
