/*
 * Maps rows of the Books_authors table as book–author pairs, with the same BookId and AuthorId
 * shape as BookAuthorInfo and an association on each key.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[Association(KeyName = "bookid", ThisKey = "BookId", OtherKey = "BookId")]
	[Association(KeyName = "authorid", ThisKey = "AuthorId", OtherKey = "AuthorId")]
	[TableName(Name = "Books_authors")]
	public partial class BookTranslatorInfo
	{
		public virtual string BookId { get; set; } 
		public virtual int AuthorId { get; set; } 
	} 
} 
