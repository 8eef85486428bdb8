using System.Windows;

namespace IXVELIO.WPF.Bindings
{
	/// <summary>
	/// Because this is a Freezable, it can inherit a DataContext while sitting in resources.
	/// Elements outside the visual tree can then bind through Data.
	/// </summary>
	public class BindingProxy : Freezable
	{
		protected override Freezable CreateInstanceCore()
		{
			return new BindingProxy();
		}

		public object Data
		{
			get { return GetValue(DataProperty); }
			set { SetValue(DataProperty, value); }
		}

		// Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty DataProperty =
			DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

	}
}
