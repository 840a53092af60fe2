using System;

namespace Fb2Library.Mapping
{
	/// <summary>
	/// A source of values the mapper reads by field index; the object argument is the record the
	/// values are read from (the reader itself for DataReaderMapSource, which ignores it).
	/// </summary>
	public interface IMapDataSource
	{
		Type GetFieldType(int i);
		int GetOrdinal(string name);
		bool IsNull(object o, int i);

		bool GetBoolean(object o, int i);
		byte GetByte(object o, int i);
		char GetChar(object o, int i);
		DateTime GetDateTime(object o, int i);
		decimal GetDecimal(object o, int i);
		double GetDouble(object o, int i);
		float GetFloat(object o, int i);
		Guid GetGuid(object o, int i);
		short GetInt16(object o, int i);
		int GetInt32(object o, int i);
		long GetInt64(object o, int i);
		string GetString(object o, int i);

		bool? GetNullableBoolean(object o, int i);
		byte? GetNullableByte(object o, int i);
		char? GetNullableChar(object o, int i);
		DateTime? GetNullableDateTime(object o, int i);
		decimal? GetNullableDecimal(object o, int i);
		double? GetNullableDouble(object o, int i);
		float? GetNullableFloat(object o, int i);
		Guid? GetNullableGuid(object o, int i);
		short? GetNullableInt16(object o, int i);
		int? GetNullableInt32(object o, int i);
		long? GetNullableInt64(object o, int i);
	}
}
