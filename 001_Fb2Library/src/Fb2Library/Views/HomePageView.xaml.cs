using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Fb2Library.Views
{
	/// <summary>
	/// The page the main window shows once a library is opened.
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, MaxOccurs = 1)]
	public partial class HomePageView : Page
	{
		public const string SourcePath = "/FB2Library;component/Views/HomePageView.xaml";

		public HomePageView()
		{
			InitializeComponent();
		}
	}
}
