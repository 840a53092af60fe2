// BLToolkit: a working replacement over linq2db. The BLToolkit.Mapping attributes in the shapes the entities use;
// MetadataReader turns them into linq2db mapping.
using System;

namespace BLToolkit.Mapping
{
	/// <summary>On a member: its column may hold NULL. On a class: the named member's nullability.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class NullableAttribute : Attribute
	{
		public NullableAttribute() : this(null, true)
		{
		}

		public NullableAttribute(string memberName, bool isNullable)
		{
			MemberName = memberName;
			IsNullable = isNullable;
		}

		public string MemberName { get; private set; }

		public bool IsNullable { get; private set; }
	}

	/// <summary>The value the member takes for a database NULL; linq2db has no such rule (see MetadataReader).</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class MapValueAttribute : Attribute
	{
		public MapValueAttribute(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class MapIgnoreAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class ColumnNameAttribute : Attribute
	{
		public ColumnNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>A key relation named on the class (KeyName), with no navigation member.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class AssociationAttribute : Attribute
	{
		public string KeyName { get; set; }

		public string ThisKey { get; set; }

		public string OtherKey { get; set; }
	}
}
