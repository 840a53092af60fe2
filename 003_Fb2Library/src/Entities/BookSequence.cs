using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	[TableName(Name = "BOOK_SEQUENCE")]
	public partial class BookSequence
	{
		public virtual int BookId { get; set; }
		public virtual int SequenceId { get; set; }
		[ColumnName("SEQNUMBER")]
		public virtual string SequenceNumber { get; set; }
	}
}
