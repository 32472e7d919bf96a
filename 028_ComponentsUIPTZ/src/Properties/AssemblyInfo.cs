using System.Windows;

// Themes/Generic.xaml holds the views of this assembly's dialog models.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
