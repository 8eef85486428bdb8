// Stand-in for OxyPlot.Wpf's PlotView: a WPF control that updates and draws its OxyPlot.Core
// PlotModel (through WpfRenderContext) and hands mouse input to its PlotController. The tracker
// is shown as the control's tooltip; zoom rectangles are not drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue, (PlotModel)e.NewValue)));

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            nameof(Controller), typeof(IPlotController), typeof(PlotView), new PropertyMetadata(null));

        private readonly PlotController defaultController = new PlotController();
        private bool updateDataPending = true;

        public PlotView()
        {
            Focusable = true;
            ClipToBounds = true;
            Background = Brushes.Transparent;
        }

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public IPlotController Controller
        {
            get { return (IPlotController)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IController ActualController => (IController)Controller ?? defaultController;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        private void OnModelChanged(PlotModel oldModel, PlotModel newModel)
        {
            if (oldModel != null)
                ((IPlotModel)oldModel).AttachPlotView(null);
            if (newModel != null)
                ((IPlotModel)newModel).AttachPlotView(this);
            InvalidatePlot(true);
        }

        /// <summary>
        /// OxyPlot.Wpf updates the model right away under its SyncRoot here, before scheduling the
        /// redraw. This stub only records updateData and leaves Update to the next OnRender, so a
        /// later false never clears an earlier pending true.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            if (updateData)
                updateDataPending = true;
            if (Dispatcher.CheckAccess())
                InvalidateVisual();
            else
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var model = Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Update(updateDataPending);
                updateDataPending = false;
                var rc = new WpfRenderContext(drawingContext);
                if (model.Background.IsVisible())
                    rc.DrawRectangle(ClientArea, model.Background, OxyColors.Undefined, 0, EdgeRenderingMode.Automatic);
                ((IPlotModel)model).Render(rc, ClientArea);
                rc.CleanUp();
            }
        }

        public void HideTracker()
        {
            ToolTip = null;
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
            ToolTip = trackerHitResult?.Text;
        }

        public void HideZoomRectangle() { }

        public void ShowZoomRectangle(OxyRect rectangle) { }

        public void SetCursorType(CursorType cursorType)
        {
            switch (cursorType)
            {
                case CursorType.Pan: Cursor = Cursors.Hand; break;
                case CursorType.ZoomRectangle: Cursor = Cursors.SizeNWSE; break;
                case CursorType.ZoomHorizontal: Cursor = Cursors.SizeWE; break;
                case CursorType.ZoomVertical: Cursor = Cursors.SizeNS; break;
                default: Cursor = Cursors.Arrow; break;
            }
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        private static OxyModifierKeys GetModifiers()
        {
            var result = OxyModifierKeys.None;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) result |= OxyModifierKeys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) result |= OxyModifierKeys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) result |= OxyModifierKeys.Alt;
            return result;
        }

        private ScreenPoint GetPosition(MouseEventArgs e)
        {
            var p = e.GetPosition(this);
            return new ScreenPoint(p.X, p.Y);
        }

        /// <summary>
        /// Only button press, move and release reach the controller in this stub. The OxyPlot.Wpf
        /// control also forwards mouse wheel, key, mouse enter and leave, and touch input, so wheel
        /// zoom and keyboard bindings do nothing here.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled)
                return;
            Focus();
            CaptureMouse();
            OxyMouseButton button;
            switch (e.ChangedButton)
            {
                case MouseButton.Left: button = OxyMouseButton.Left; break;
                case MouseButton.Right: button = OxyMouseButton.Right; break;
                case MouseButton.Middle: button = OxyMouseButton.Middle; break;
                case MouseButton.XButton1: button = OxyMouseButton.XButton1; break;
                default: button = OxyMouseButton.XButton2; break;
            }
            e.Handled = ActualController.HandleMouseDown(this, new OxyMouseDownEventArgs
            {
                ChangedButton = button,
                ClickCount = e.ClickCount,
                Position = GetPosition(e),
                ModifierKeys = GetModifiers()
            });
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Handled)
                return;
            e.Handled = ActualController.HandleMouseMove(this, new OxyMouseEventArgs { Position = GetPosition(e), ModifierKeys = GetModifiers() });
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Handled)
                return;
            ReleaseMouseCapture();
            e.Handled = ActualController.HandleMouseUp(this, new OxyMouseEventArgs { Position = GetPosition(e), ModifierKeys = GetModifiers() });
        }
    }
}
