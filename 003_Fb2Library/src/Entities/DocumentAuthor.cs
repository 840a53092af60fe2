/*
 * Maps DOCAUTHOR rows; Id is an alias of AuthorId that queries can use too.
 */
using System;
using System.Linq.Expressions;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// Whoever made the FB2 document; Document holds the name as the document gives it.
	/// </summary>
	[TableName(Name = "DOCAUTHOR")]
	public partial class DocumentAuthor
	{
		/// <summary>
		/// The database assigns AuthorId, and it is left out of updates.
		/// </summary>
		[MapValue(null)]
		[NonUpdatable]
		public virtual int AuthorId { get; set; }
		public virtual string Document { get; set; }
		public virtual string FirstName { get; set; }
		public virtual string MiddleName { get; set; }
		public virtual string LastName { get; set; }
		public virtual string NickName { get; set; }

		/// <summary>
		/// Id is no column of its own; MethodExpression makes LINQ queries that use Id translate to
		/// AuthorId through IdExpression.
		/// </summary>
		[MapIgnore]
		[MethodExpression("IdExpression")]
		public virtual int Id
		{
			get { return AuthorId; }
			set { AuthorId = value; }
		}

		private static Expression<Func<DocumentAuthor, int>> IdExpression()
		{
			return x => x.AuthorId;
		}
	}
}
