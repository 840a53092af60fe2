using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// A group of genres, named in Russian and in English; its Id is the code GenreInfo.GroupId
	/// names.
	/// </summary>
	[TableName(Name = "GRGENRE")]
	public partial class GenreGroup
	{
		[PrimaryKey]
		public virtual string Id { get; set; }
		public virtual string RuName { get; set; }
		public virtual string EnName { get; set; }
	}
}
