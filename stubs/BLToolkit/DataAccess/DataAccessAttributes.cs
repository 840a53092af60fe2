// BLToolkit: a working replacement over linq2db. The BLToolkit.DataAccess attributes in the shapes the entities
// use; BLToolkit.Mapping.MetadataReader turns them into linq2db mapping.
using System;

namespace BLToolkit.DataAccess
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class TableNameAttribute : Attribute
	{
		public string Name { get; set; }
	}

	/// <summary>On a member: part of the primary key. On a class: the named member is.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class PrimaryKeyAttribute : Attribute
	{
		public PrimaryKeyAttribute()
		{
		}

		public PrimaryKeyAttribute(string memberName)
		{
			MemberName = memberName;
		}

		public string MemberName { get; private set; }
	}

	/// <summary>The member is neither inserted nor updated: the database gives its value.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class NonUpdatableAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class IdentityAttribute : Attribute
	{
	}
}
