// Stand-in for AvalonDock's assembly attributes: the XAML namespace
// http://schemas.xceed.com/wpf/xaml/avalondock names the manager, layout and control namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Controls")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/avalondock", "xcad")]

// The code imports the Archimedia theme's namespace without using a type of it; a marker keeps
// the namespace present (the stand-in draws plain WPF panels, without themes).
namespace Xceed.Wpf.AvalonDock.Themes.Archimedia
{
    internal static class NamespaceMarker { }
}
