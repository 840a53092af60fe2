/*
 * Maps BOOK_AUTOR rows, each linking one book to one of its authors.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "BOOK_AUTOR")]
	public partial class BookAuthor
	{
		public virtual int BookId { get; set; }
		public virtual int AuthorId { get; set; }
	}
}
