/*
 * Hosts the Options control in a window, opened at the optional InitPage, and closes the window
 * when the control raises Quit.
 */
using System;

using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.MainPlayer.Dialog.Options;

using System.Windows.Controls;


using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Options { 
	public partial class Options
	{
		public Options(CommonControls.Controls.MainPlayer.Options.Options.Page? InitPage = null)
		{
            var options = new CommonControls.Controls.MainPlayer.Options.Options(InitPage);
            // Removing before adding keeps exactly one subscription to Quit.
            options.Quit -= options_Quit;
            options.Quit += options_Quit;

			Loaded += Options_Loaded;
			Loaded -= Options_Loaded;

			// The control becomes the window's content before InitializeComponent runs.
			AddChild(options);
			
			InitializeComponent();
		}
		void Options_Loaded(object sender, RoutedEventArgs e)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				Width = ActualWidth + 1;
			}));
		}
        /// <summary>
        /// Closes the hosting window whenever the embedded control quits.
        /// </summary>
        void options_Quit(object sender, EventArgs e)
        {
            Close();
        }
	}
}
