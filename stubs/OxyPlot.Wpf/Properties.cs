// Stand-in for OxyPlot.Wpf's XAML namespace mapping: http://oxyplot.org/wpf names OxyPlot.Wpf.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
[assembly: XmlnsPrefix("http://oxyplot.org/wpf", "oxy")]
