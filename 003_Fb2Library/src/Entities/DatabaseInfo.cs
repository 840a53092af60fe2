/*
 * Maps rows of the Database table through BLToolkit; every column is a plain auto-property with no
 * key, mapping or update attributes, so the mapper matches each by name alone.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[TableName(Name = "Database")]
	public partial class DatabaseInfo
	{
		/// <summary>
		/// DatabaseId is text. DefaultCollectionMigration reads only the first row's value.
		/// </summary>
		public virtual string DatabaseId { get; set; } 
		/// <summary>
		/// Unlike Books, no primary key is declared for this table.
		/// </summary>
		public virtual string DatabaseName { get; set; } 
		public virtual string Version { get; set; } 
		public virtual string NamingPattern { get; set; }
		public virtual string MountPoint { get; set; }
		public virtual int WorkMode { get; set; }
		public virtual string Description { get; set; } 
		public virtual int Limit { get; set; } 
		public virtual long ObjectCount { get; set; } 
		public virtual long Options { get; set; } 
		public virtual int Deleted { get; set; } 
		public virtual long Cover { get; set; } 
	} 
} 
