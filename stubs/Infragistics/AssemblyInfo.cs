// Stand-in for Infragistics' data presenter (not served here): the XAML namespace the pages name.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsPrefix("http://infragistics.com/DataPresenter", "igDP")]
