/*
 * Gets an element's screen position through VisualHelper, and closes the Window hosting an
 * element, doing nothing when Window.GetWindow finds none.
 */
using IXVELIO.WPF.Visuals;
using System.Windows;

namespace IXVELIO.DataTypeHandle
{

	public static class FrameworkElementExtensions
	{

		public static Point PointOnScreen(this FrameworkElement self) => VisualHelper.PointOnScreen(self);

		public static void CloseWindow(this FrameworkElement self)
		{
			var win = Window.GetWindow(self);
			win?.Close();
		}
	}
}
