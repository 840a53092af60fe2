/*
 * Plain table mapping; each virtual property maps the column of the same name.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// Another name under which the author AuthorId also writes.
	/// </summary>
	[TableName(Name = "AUTOR_SYNONIMS")]
	public partial class AuthorSynonym
	{
		/// <summary>
		/// NonUpdatable keeps Id out of the columns written, so the database supplies it.
		/// </summary>
		[MapValue(null)]
		[NonUpdatable]
		public virtual int Id { get; set; }
		public virtual int AuthorId { get; set; }
		public virtual string FirstName { get; set; }
		public virtual string MiddleName { get; set; }
		public virtual string LastName { get; set; }
		public virtual string NickName { get; set; }
		public virtual bool Visible { get; set; }
	}
}
