// BLToolkit: a working replacement over linq2db. One linq2db metadata reader for the BLToolkit attributes, and the
// mapping schema every DbManager uses: this reader together with linq2db's reader of System.Data.Linq's [Table]/[Column].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BLToolkit.DataAccess;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace BLToolkit.Mapping
{
	internal sealed class MetadataReader : IMetadataReader
	{
		internal static readonly MappingSchema Schema = CreateSchema();

		private static MappingSchema CreateSchema()
		{
			var schema = new MappingSchema("BLToolkit");
			// The reader added last is asked first: a column this reader gives stands over System.Data.Linq's.
			schema.AddMetadataReader(new SystemDataLinqAttributeReader());
			schema.AddMetadataReader(new MetadataReader());
			return schema;
		}

		public MappingAttribute[] GetAttributes(Type type)
		{
			var tableName = TableName(type);
			if (tableName == null)
				return new MappingAttribute[0];
			return new MappingAttribute[] { new TableAttribute(tableName.Name ?? type.Name) { IsColumnAttributeRequired = false } };
		}

		/// <summary>
		/// ColumnName renames; MapIgnore drops; PrimaryKey and Nullable apply from the member or, naming it, from the class;
		/// NonUpdatable and Identity make the database give the value. A member a [Table] class inherits from a
		/// [TableName] class stays a column. MapValue and class-level Association have no linq2db rule to become.
		/// </summary>
		public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
		{
			if (!(memberInfo is PropertyInfo || memberInfo is FieldInfo))
				return new MappingAttribute[0];
			if (memberInfo.IsDefined(typeof(MapIgnoreAttribute), true))
				return new MappingAttribute[] { new NotColumnAttribute() };

			var result = new List<MappingAttribute>();
			var columnName = (ColumnNameAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(ColumnNameAttribute));
			if (columnName != null)
				result.Add(new ColumnAttribute(columnName.Name));
			else if (memberInfo.DeclaringType != type && TableName(type) == null && TableName(memberInfo.DeclaringType) != null
				&& !memberInfo.IsDefined(typeof(System.Data.Linq.Mapping.ColumnAttribute), true) && !IsHidden(type, memberInfo))
				result.Add(new ColumnAttribute(memberInfo.Name));
			if (memberInfo.IsDefined(typeof(DataAccess.PrimaryKeyAttribute), true)
				|| type.GetCustomAttributes(typeof(DataAccess.PrimaryKeyAttribute), true).Cast<DataAccess.PrimaryKeyAttribute>().Any(a => a.MemberName == memberInfo.Name))
			{
				// linq2db takes a System.Data.Linq [Column]'s IsPrimaryKey over a [PrimaryKey], so such a column comes as a key here.
				var column = (System.Data.Linq.Mapping.ColumnAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(System.Data.Linq.Mapping.ColumnAttribute));
				if (column != null)
					result.Add(new ColumnAttribute(column.Name ?? memberInfo.Name) { IsPrimaryKey = true, CanBeNull = column.CanBeNull, IsIdentity = column.IsDbGenerated });
				result.Add(new LinqToDB.Mapping.PrimaryKeyAttribute());
			}
			if (memberInfo.IsDefined(typeof(NonUpdatableAttribute), true) || memberInfo.IsDefined(typeof(DataAccess.IdentityAttribute), true))
				result.Add(new LinqToDB.Mapping.IdentityAttribute());
			var nullable = Attribute.GetCustomAttributes(memberInfo, typeof(NullableAttribute)).Cast<NullableAttribute>()
				.Concat(type.GetCustomAttributes(typeof(NullableAttribute), true).Cast<NullableAttribute>().Where(a => a.MemberName == memberInfo.Name))
				.FirstOrDefault();
			if (nullable != null)
				result.Add(new LinqToDB.Mapping.NullableAttribute(nullable.IsNullable));
			return result.ToArray();
		}

		/// <summary>Whether a class between the type and the member's declaring class declares a member of the same name.</summary>
		private static bool IsHidden(Type type, MemberInfo memberInfo)
		{
			for (Type t = type; t != null && t != memberInfo.DeclaringType; t = t.BaseType)
			{
				if (t.GetMember(memberInfo.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Length > 0)
					return true;
			}
			return false;
		}

		/// <summary>A class's own [TableName], or an inherited one when the class has no System.Data.Linq [Table].</summary>
		private static TableNameAttribute TableName(Type type)
		{
			bool inherit = !type.IsDefined(typeof(System.Data.Linq.Mapping.TableAttribute), false);
			return type.GetCustomAttributes(typeof(TableNameAttribute), inherit).Cast<TableNameAttribute>().FirstOrDefault();
		}

		public MemberInfo[] GetDynamicColumns(Type type)
		{
			return new MemberInfo[0];
		}

		public string GetObjectID()
		{
			return "BLToolkit.Mapping.MetadataReader";
		}
	}
}
