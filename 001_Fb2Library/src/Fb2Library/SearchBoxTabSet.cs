using System.ComponentModel.Composition;
using Fluent;

namespace Fb2Library
{
	/// <summary>
	/// The ribbon tab shown while the search box has the focus; the same instance is the search
	/// view's contextual tab set.
	/// </summary>
	[ExportContextualTabSet("/SearchView.xaml")]
	[Export(typeof(SearchBoxTabSet))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public sealed class SearchBoxTabSet : RibbonContextualTabGroup
	{
		public SearchBoxTabSet()
		{
			Items.Add(new RibbonTabItem());
		}
	}
}
