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
		VarBinary = Binary,
		Custom,
		SByte,
		UInt16,
		UInt32,
		UInt64,
		DateTimeOffset,
		RowVersion,
		FixedLengthBinaryMax,

		// The names TSqlMigrationGenerator writes its types under.
		Short = SmallInt,
		Long = BigInt,
		String = NVarChar,
		StringMax = NVarCharMax,
		FixedLengthString = NChar,
		AnsiString = VarChar,
		AnsiStringMax = VarCharMax,
		FixedLengthAnsiString = Char,
		StringFixedMax = Text,
		NStringFixedMax = NText,
		DateTime2 = DateTime,
		Plain = Custom,

		// The names CustomMigrationSqlGenerator (SQLite) writes its types under; a length-less string,
		// a long text and a binary column fall to its string and binary kinds.
		Byte = TinyInt,
		Int16 = SmallInt,
		Int32 = Int,
		Int64 = BigInt,
		Timestamp = TimeStamp,
		StringFixedLength = NVarCharMax,
		AnsiStringFixedLength = NText
	}
}
