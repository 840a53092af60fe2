/*
 * Maps the books_Genres link table, one row per book–genre pair, with associations on its string
 * BookId and int GenreId.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[Association(KeyName = "bookid", ThisKey = "BookId", OtherKey = "BookId")]
	[Association(KeyName = "genreid", ThisKey = "GenreId", OtherKey = "GenreId")]
    [TableName(Name = "books_Genres")]
	public partial class BookGenreInfo
	{
		public virtual string BookId { get; set; } 
		public virtual int GenreId { get; set; } 
	} 
} 
