using System.Windows;

// The theme dictionary (Themes/Generic.xaml, with ToolboxItem's default style) is in this
// assembly; there are no theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
