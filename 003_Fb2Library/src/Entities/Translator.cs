/*
 * Maps a row of the TRANSLATE table to a translator's name and contacts. Id is a second name for
 * AuthorId, usable in LINQ queries through IdExpression.
 */
using System;
using System.Linq.Expressions;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "TRANSLATE")]
	public partial class Translator
	{
		[MapValue(null)]
		[NonUpdatable]
		public virtual int AuthorId { get; set; }
		public virtual string FirstName { get; set; }
		public virtual string MiddleName { get; set; }
		public virtual string LastName { get; set; }
		public virtual string NickName { get; set; }
		public virtual string EMail { get; set; }
		public virtual string Homepage { get; set; }

		/// <summary>
		/// Id is not mapped as a column of its own. A query that mentions Id is translated through
		/// IdExpression and runs against AuthorId.
		/// </summary>
		[MapIgnore]
		[MethodExpression("IdExpression")]
		public virtual int Id
		{
			get { return AuthorId; }
			set { AuthorId = value; }
		}

		private static Expression<Func<Translator, int>> IdExpression()
		{
			return x => x.AuthorId;
		}
	}
}
