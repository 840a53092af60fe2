/*
 * Maps BOOK_GENRE rows linking a book to a genre by its string code.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "BOOK_GENRE")]
	public partial class BookGenre
	{
		public virtual int BookId { get; set; }
		public virtual string GenreId { get; set; }
	}
}
