using System;

namespace Fb2Library
{
	/// <summary>
	/// Navigation target of a quick search: the search view shows the results for SearchText.
	/// </summary>
	public class SearchResultsPage : NavigationTarget
	{
		public SearchResultsPage(Uri uri, string searchText)
			: base(uri, searchText)
		{
		}

		public string SearchText
		{
			get { return (string)Parameter; }
		}
	}
}
