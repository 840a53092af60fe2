using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// The details of the genre the genres page navigates here with (a NavigationEntity).
	/// </summary>
	[Export(typeof(Page)), PageMetadata(SourcePath, MaxOccurs = 1, IsClosable = true)]
	public partial class Details : Page, INavigableView
	{
		public const string SourcePath = "/Details.xaml";

		private NavigationTarget target;

		public Details()
		{
			InitializeComponent();
		}

		public NavigationTarget Target
		{
			get { return target; }
			set
			{
				target = value;
				NavigationEntity entity = value as NavigationEntity;
				DataContext = entity != null ? entity.Genre : null;
			}
		}

		public void Refresh()
		{
		}

		public void Activate()
		{
		}

		public void Deactivate()
		{
		}
	}
}
