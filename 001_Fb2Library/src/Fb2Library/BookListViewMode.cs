namespace Fb2Library
{
	/// <summary>
	/// How the book list shows its books (one mode for each viewing mode command).
	/// </summary>
	public enum BookListViewMode
	{
		GridView,
		TreeView,
		TileView,
		CompactView,
		ShelfView
	}

	/// <summary>
	/// The column the book list is sorted by (one for each sorting mode command).
	/// </summary>
	public enum BookListViewSortingMode
	{
		None,
		BookTitle,
		Authors,
		Genres,
		Sequence
	}

	/// <summary>
	/// Where the book list shows the selected book's info pane.
	/// </summary>
	public enum InfoAreaLayout
	{
		Right,
		Bottom,
		Hidden
	}
}
