// Stand-in assembly attribute: Themes/Generic.xaml holds the views of the stand-in dialog models.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
