// Stand-in for the Extended WPF Toolkit's PropertyGridCommands
// (Xceed.Wpf.Toolkit.PropertyGrid.Commands); the code imports the namespace, and the toolkit's
// ClearFilter command is the one member it holds.
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Commands
{
    public static class PropertyGridCommands
    {
        public static readonly RoutedCommand ClearFilter = new RoutedCommand(nameof(ClearFilter), typeof(PropertyGridCommands));
    }
}
