/// <summary>
/// What a filter node needs from the editor that owns it: the columns that can be filtered on.
/// </summary>
internal interface FilterContext
{
	Fb2Library.FilterColumnCollection FilterColumns { get; }

	Fb2Library.FilterColumn FindColumnByPropertyName(string propertyName);
}
