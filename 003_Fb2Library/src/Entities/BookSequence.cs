using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// A book's link to a series, as the web server's series catalogues read it (the table
	/// BooksBySeries maps as BOOK_SEQUENCE).
	/// </summary>
	[TableName(Name = "BOOK_SEQUENCE")]
	public partial class BookSequence
	{
		public virtual int BookId { get; set; }
		public virtual int SequenceId { get; set; }
		[ColumnName("SEQNUMBER")]
		public virtual string SequenceNumber { get; set; }
	}
}
