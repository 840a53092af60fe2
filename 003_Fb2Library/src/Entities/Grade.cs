/*
 * Maps GRADE rows: the whole-number score one user gave one book.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "GRADE")]
	public partial class Grade
	{
		public virtual int BookId { get; set; }
		public virtual int UserId { get; set; }
		public virtual int Score { get; set; }
	}
}
