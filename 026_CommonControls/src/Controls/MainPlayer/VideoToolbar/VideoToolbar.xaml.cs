/*
 * Toolbar user control whose constructor only loads its XAML through InitializeComponent, so its
 * behaviour is declared in that markup. It implements INotifyPropertyChanged so bindings can
 * listen for changes.
 */
#pragma warning disable CS1591

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;


namespace CommonControls.Controls.MainPlayer.VideoToolbar
{
	/// <summary>
	/// Interaction logic for VideoToolbar.xaml
	/// </summary>
	public partial class VideoToolbar: System.Windows.Controls.UserControl, INotifyPropertyChanged
	{
        public VideoToolbar()
		{
			InitializeComponent();
		}

		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Called when a property has changed.
		/// </summary>
		/// <param name="propertyName"></param>
		public virtual void OnPropertyChanged(string propertyName)
		{
			// With no handler attached the call does nothing.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
#pragma warning restore CS1591
