// Stand-in for the Blacklight control library's assembly attributes (Blacklight is served by no registry):
// its theme resources (Themes/Generic.xaml) are found in this assembly.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
