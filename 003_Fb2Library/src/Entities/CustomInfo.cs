using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// One custom-info entry of a book's document, as the import writes it.
	/// </summary>
	[TableName(Name = "CUSTOMDATA")]
	public partial class CustomInfo
	{
		public virtual int BookId { get; set; }
		public virtual string Name { get; set; }
		public virtual string Type { get; set; }
		public virtual string Value { get; set; }
	}
}
