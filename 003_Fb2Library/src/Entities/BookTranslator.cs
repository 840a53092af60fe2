/*
 * Maps BOOK_TRANSLATE rows linking a book to an author who translated it.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "BOOK_TRANSLATE")]
	public partial class BookTranslator
	{
		public virtual int BookId { get; set; }
		public virtual int AuthorId { get; set; }
	}
}
