using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;

/// <summary>
/// The settable public properties of an entity type, in declaration order, with the column each
/// one reads: the name a [Column] gives, otherwise the property's own name.
/// </summary>
internal sealed class EntityMetadata
{
	public static readonly EntityMetadataCache Metadata = new EntityMetadataCache();

	private readonly IList<PropertyInfo> fields;

	private readonly IList<string> columnNames;

	private EntityMetadata(IList<PropertyInfo> fields)
	{
		this.fields = fields;
		this.columnNames = fields.Select(p =>
		{
			var column = (ColumnAttribute)Attribute.GetCustomAttribute(p, typeof(ColumnAttribute));
			return column != null && !string.IsNullOrEmpty(column.Name) ? column.Name : p.Name;
		}).ToList();
	}

	public IList<PropertyInfo> Fields
	{
		get { return this.fields; }
	}

	public IList<string> ColumnNames
	{
		get { return this.columnNames; }
	}

	internal sealed class EntityMetadataCache
	{
		private readonly ConcurrentDictionary<Type, EntityMetadata> items = new ConcurrentDictionary<Type, EntityMetadata>();

		/// <summary>
		/// Null for a type with no settable public property.
		/// </summary>
		public EntityMetadata TryGet(Type type)
		{
			return this.items.GetOrAdd(type, t =>
			{
				List<PropertyInfo> fields = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0).ToList();
				return fields.Count == 0 ? null : new EntityMetadata(fields);
			});
		}
	}
}
