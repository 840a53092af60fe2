using System;

namespace Fb2Library.Data.Migrations
{
	/// <summary>
	/// Action taken on referencing rows when the referenced row is deleted or updated.
	/// </summary>
	public enum ReferentialAction
	{
		NoAction,
		Cascade,
		SetNull,
		SetDefault
	}

	public enum SortOrder
	{
		NotSpecified,
		Ascending,
		Descending
	}

	/// <summary>
	/// Column types a migration can declare; Custom stands for any type not listed here.
	/// </summary>
	public enum SqlType
	{
		Guid,
		TinyInt,
		SmallInt,
		Int,
		BigInt,
		Single,
		Double,
		Decimal,
		Currency,
		Boolean,
		Char,
		VarChar,
		VarCharMax,
		NChar,
		NVarChar,
		NVarCharMax,
		Text,
		NText,
		Xml,
		Date,
		Time,
		DateTime,
		TimeStamp,
		TimeSpan,
		Binary,
		VarBinary,
		Custom
	}
}
