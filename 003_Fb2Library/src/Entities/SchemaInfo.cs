using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace Fb2Library.Entities
{
	/// <summary>
	/// The schema version a database has reached, one row per Prefix.
	/// </summary>
	[TableName(Name = "SCHEMAINFO")]
	public partial class SchemaInfo
	{
		[PrimaryKey]
		public virtual string Prefix { get; set; }
		public virtual int Version { get; set; }
	}
}
