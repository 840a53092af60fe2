using System.Windows;

#if WINDOWS
// WPF finds the default styles of the controls that set DefaultStyleKey in themes/generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
