using System.Windows;

// Default styles and ComponentResourceKey resources of this assembly are looked up in
// themes/generic.xaml (src/Themes/Generic.xaml, linked there in the project file).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
