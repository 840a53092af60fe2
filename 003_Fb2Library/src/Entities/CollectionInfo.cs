/*
 * Maps a Collections row that ties a collection id, update URL and version to a database by
 * DatabaseId. LastBookId is nullable and may be absent.
 */
using System;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;

namespace Fb2Library.Entities
{
	[TableName(Name = "Collections")]
	public partial class CollectionInfo
	{
		public virtual string DatabaseId { get; set; } 
		public virtual string CollectionId { get; set; } 
		public virtual string UpdateUrl { get; set; } 
		public virtual string Version { get; set; } 
		public virtual int? LastBookId { get; set; }
	} 
} 
