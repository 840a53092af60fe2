/// <summary>
/// What a filter node needs from the editor that owns it: the columns that can be filtered on, and
/// the factory for new nodes.
/// </summary>
internal interface FilterContext : DevExpress.Data.Filtering.Helpers.INodesFactory
{
	Fb2Library.FilterColumnCollection FilterColumns { get; }

	Fb2Library.FilterColumn FindColumnByPropertyName(string propertyName);
}
