using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// One row per user and book the user has opened; Read and Favorite are the marks the book
	/// list shows.
	/// </summary>
	[TableName(Name = "HISTORY")]
	public partial class History
	{
		public virtual int BookId { get; set; }
		public virtual int UserId { get; set; }
		public virtual bool Read { get; set; }
		public virtual bool Favorite { get; set; }
		public virtual DateTime? DateRead { get; set; }
		public virtual DateTime? Date { get; set; }
	}
}
