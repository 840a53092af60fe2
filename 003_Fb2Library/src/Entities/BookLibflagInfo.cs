/*
 * Maps the Books_Booklabels link table, attaching a label by BookLabelId to a book by BookId, with
 * an association on each key.
 */
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[Association(KeyName = "bookid", ThisKey = "BookId", OtherKey = "BookId")]
	[Association(KeyName = "BookLabelid", ThisKey = "BookLabelId", OtherKey = "BookLabelId")]
    [TableName(Name = "Books_Booklabels")]
	public partial class BookLibFlagInfo
	{
		public virtual string BookId { get; set; } 
		public virtual int BookLabelId { get; set; } 
	} 
} 
