// Stand-in for AvalonDock's window classes (Xceed.Wpf.AvalonDock.Controls):
// LayoutFloatingWindowControl and LayoutAnchorableFloatingWindowControl show a floating window of
// the layout as a plain window (closing it hides its anchorables); LayoutDocumentFloatingWindowControl,
// OverlayWindow and NavigatorWindow are the other window types the code tells apart (the stand-in
// floats no documents and shows no overlay or navigator).
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    public abstract class LayoutFloatingWindowControl : Window
    {
        private bool closingByManager, closing;

        /// <summary>Kept for the code that sets it; the stand-in hosts the content directly in the window.</summary>
        public static bool UseWindowContentHost { get; set; }

        protected LayoutFloatingWindowControl(ILayoutElement model)
        {
            Model = model;
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.ToolWindow;
        }

        public ILayoutElement Model { get; private set; }

        /// <summary>Owns the window by the main window of <paramref name="target"/>'s window, or by the application's main window when null.</summary>
        public void SetParentToMainWindowOfTarget(Visual target)
        {
            Window main = target == null ? Application.Current?.MainWindow : GetWindow(target);
            if (main != null && main != this)
                Owner = main;
        }

        internal void CloseByManager()
        {
            closingByManager = true;
            Content = null;
            if (!closing)
                Close();
        }

        /// <summary>Closing the window by hand hides its anchorables (the window stays when one of them cannot hide).</summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel || closingByManager)
                return;
            var anchorables = Model.Descendents().OfType<LayoutAnchorable>().ToList();
            if (anchorables.Any(a => !a.CanHide))
            {
                e.Cancel = true;
                return;
            }
            // Each Hide makes the manager rebuild its windows; this one is already closing.
            closing = true;
            foreach (var anchorable in anchorables)
                anchorable.Hide();
        }
    }

    public class LayoutAnchorableFloatingWindowControl : LayoutFloatingWindowControl
    {
        internal LayoutAnchorableFloatingWindowControl(LayoutAnchorableFloatingWindow model, FrameworkElement view) : base(model)
        {
            var pane = model.Descendents().OfType<LayoutAnchorablePane>().FirstOrDefault(p => p.ChildrenCount > 0);
            var first = pane?.Children.FirstOrDefault();
            Title = first?.Title ?? "";
            double width = first?.FloatingWidth > 0 ? first.FloatingWidth : pane?.FloatingWidth ?? 0;
            double height = first?.FloatingHeight > 0 ? first.FloatingHeight : pane?.FloatingHeight ?? 0;
            Width = width > 0 ? width : 300;
            Height = height > 0 ? height : 300;
            double left = first?.FloatingLeft ?? 0, top = first?.FloatingTop ?? 0;
            if (left != 0 || top != 0)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = left;
                Top = top;
            }
            Content = view;
            LocationChanged += (s, e) => StorePlacement();
            SizeChanged += (s, e) => StorePlacement();
        }

        private void StorePlacement()
        {
            foreach (var content in Model.Descendents().OfType<LayoutContent>())
            {
                content.FloatingLeft = Left;
                content.FloatingTop = Top;
                content.FloatingWidth = ActualWidth;
                content.FloatingHeight = ActualHeight;
            }
        }
    }

    public class LayoutDocumentFloatingWindowControl : LayoutFloatingWindowControl
    {
        protected LayoutDocumentFloatingWindowControl(ILayoutElement model) : base(model) { }
    }

    public class OverlayWindow : Window
    {
        protected OverlayWindow() { }
    }

    public class NavigatorWindow : Window
    {
        protected NavigatorWindow() { }
    }
}
