using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "BOOK_DOCAUTOR")]
	public partial class BookDocAuthor
	{
		public virtual int BookId { get; set; }
		public virtual int AuthorId { get; set; }
		/// <summary>
		/// The author's place among the book's document authors.
		/// </summary>
		public virtual int SortKey { get; set; }
	}
}
