using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// The content of a book kept in the database, one row per book and extension.
	/// </summary>
	[TableName(Name = "BOOK_STORAGE")]
	public partial class BookStorage
	{
		[MapValue(null)]
		[NonUpdatable]
		public virtual int Id { get; set; }
		public virtual int BookId { get; set; }
		public virtual string Ext { get; set; }
		public virtual byte[] Text { get; set; }
	}
}
