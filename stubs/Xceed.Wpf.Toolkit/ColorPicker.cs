// Stand-in for the Extended WPF Toolkit's ColorPicker: a drop-down list of colour swatches
// (the toolkit's standard colours); picking one sets SelectedColor and raises the routed
// SelectedColorChanged event.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).OnSelectedColorChanged((Color?)e.OldValue, (Color?)e.NewValue)));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedColorChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        private static readonly Color[] StandardColors =
        {
            Colors.Transparent, Colors.White, Colors.Gray, Colors.Black, Colors.Red, Colors.Green, Colors.Blue,
            Colors.Yellow, Colors.Orange, Colors.Purple
        };

        private bool selecting;

        public ColorPicker()
        {
            foreach (var c in StandardColors)
                Items.Add(new Rectangle { Width = 16, Height = 12, Fill = new SolidColorBrush(c), Stroke = Brushes.Gray, Tag = c, ToolTip = c.ToString() });
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (selecting)
                return;
            var rect = SelectedItem as Rectangle;
            SelectedColor = rect == null ? null : (Color)rect.Tag;
        }

        private void OnSelectedColorChanged(Color? oldColor, Color? newColor)
        {
            selecting = true;
            try { SelectedItem = Items.OfType<Rectangle>().FirstOrDefault(r => newColor.HasValue && (Color)r.Tag == newColor.Value); }
            finally { selecting = false; }
            RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>(oldColor, newColor, SelectedColorChangedEvent));
        }
    }
}
