/*
 * Maps the Books_Authors link table, one row per book–author pair, with associations from its
 * string BookId and int AuthorId to the matching keys.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[Association(KeyName = "Bookid", ThisKey = "BookId", OtherKey = "BookId")]
	[Association(KeyName = "Authorid", ThisKey = "AuthorId", OtherKey = "AuthorId")]
	[TableName(Name = "Books_Authors")]
	public partial class BookAuthorInfo
	{
		public virtual string BookId { get; set; } 
		public virtual int AuthorId { get; set; } 
	} 
} 
