using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// The reading queue of a user. A book read from the queue is marked rather than removed.
	/// </summary>
	[TableName(Name = "TOREAD")]
	public partial class ToRead
	{
		public virtual int BookId { get; set; }
		public virtual int UserId { get; set; }
		public virtual bool Read { get; set; }
		public virtual DateTime? Date { get; set; }
	}
}
