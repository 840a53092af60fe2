namespace Fb2Library
{
	/// <summary>
	/// The kinds of rows in the collections table: a folder of collections, a collection of
	/// chosen books, a collection given by a filter.
	/// </summary>
	public enum CollectionType
	{
		ConstCollection = 0,
		UserCollection = 1,
		SmartCollection = 2
	}
}
