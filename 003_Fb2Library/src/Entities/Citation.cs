/*
 * Maps CITATE rows: a text one user keeps for one book.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "CITATE")]
	public partial class Citation
	{
		public virtual int BookId { get; set; }
		public virtual int UserId { get; set; }
		/// <summary>
		/// Nullable, so a row may carry no date.
		/// </summary>
		public virtual DateTime? Date { get; set; }
		public virtual string Text { get; set; }
	}
}
