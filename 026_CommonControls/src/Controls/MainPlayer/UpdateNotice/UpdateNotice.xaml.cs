/*
 * Displays details of a newer application version and opens targets chosen from them.
 * STRING_ReleaseNoteConverter turns the version's release-note strings into one text block for
 * binding. UpdateNotice keeps the version information in a single notifying property that its
 * markup binds to. A routed Navigate command, bound in the constructor, hands its parameter to the
 * operating system to open and reports failures only in GUI mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using IXVELIO.DataTypeHandle;

using static CommonControls.Code.MainPlayer.Applications.InstanceManager;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.UpdateNotice
{
    public class STRING_ReleaseNoteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a sequence of strings, null included, yields null instead of
            // throwing.
            if (!(value is IEnumerable<string> localValue))
            {
                return null;
            }

            return localValue.sJoin(Environment.NewLine + Environment.NewLine, "", "- ", "");
        }

        /// <summary>
        /// Conversion is one-way; a binding that tries to write back gets NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }

	/// <summary>
	/// 更新訊息視窗與相關資訊內容的顯示物件，包含新版的版本號碼、修正項目、安裝按鈕、略過按鈕等功能。
	/// </summary>
    public partial class UpdateNotice : UserControl, INotifyPropertyChanged
    {
        #region Command
        public class Commands
        {
            /// <summary>
            /// Handled by Navigate_Executed through the binding added in the constructor; the
            /// command parameter is the target to open.
            /// </summary>
            public static readonly RoutedUICommand Navigate = new RoutedUICommand("Navigate", nameof(Navigate), typeof(Commands));
        }
        #endregion
        #region Member Variables ----
        private UpdateVersionInformation _uvi;

		#endregion
		#region Properties ----
		public UpdateVersionInformation uvi
		{
			get { return _uvi; }
			set
            {
                // Skipping equal values keeps bindings from refreshing when the same information
                // is assigned again.
                if (object.Equals(_uvi, value))
                {
                    return;
                }

                _uvi = value;

                this.OnPropertyChanged(nameof(uvi));
            }
		}
		#endregion

		static UpdateNotice()
		{
			// Points the default style key at this type, so a theme style keyed by UpdateNotice
			// applies instead of the base control's style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdateNotice), new FrameworkPropertyMetadata(typeof(UpdateNotice)));
		}

		#region Constructor & Destructor
		/// <summary>
		/// 更新訊息視窗與相關資訊內容的顯示物件建構式。
		/// </summary>
		/// <param name="inUvi">新版本的相關資訊</param>
		public UpdateNotice(UpdateVersionInformation inUvi)
		{

            // Set before InitializeComponent, so bindings created while the markup loads already
            // find the version data.
            uvi = inUvi;

			// Registers the handler on this control, so Navigate raised by any element inside it
			// bubbles up to Navigate_Executed.
			this.CommandBindings.Add(new CommandBinding(Commands.Navigate, this.Navigate_Executed));
			InitializeComponent();
		}

		#endregion

        #region Private member functions

        private void Navigate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A parameter that is not a string becomes null, and the start then fails inside
                // the try; any failure is shown in a message box only in GUI mode and is otherwise
                // ignored.
                Process.Start(new ProcessStartInfo(e.Parameter as string));
            }
            catch (Exception ex)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        #endregion

        #region Implements INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local once means a subscriber removed between the check and
            // the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
