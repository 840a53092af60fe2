using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// A user of the library. HasPassword is false for a user who logs on without one.
	/// </summary>
	[TableName(Name = "USERS")]
	public partial class UserInfo
	{
		[MapValue(null)]
		[NonUpdatable]
		public virtual int UserId { get; set; }
		public virtual string UserName { get; set; }
		public virtual string UserPass { get; set; }
		public virtual bool HasPassword { get; set; }
		public virtual string Name { get; set; }
		public virtual bool IsOwner { get; set; }
		public virtual bool CanEdit { get; set; }
	}
}
