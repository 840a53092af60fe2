namespace Fb2Library.ObjectMetadata
{
	/// <summary>
	/// A stored attribute of an object, kept under the column that holds it.
	/// </summary>
	public sealed class AttributeInfo
	{
		public string ColumnName { get; set; }
	}
}
