/*
 * Adapts an IDataReader to the IMapDataSource interface so mapping code can read fields of the
 * reader's current row by ordinal. Each getter forwards to the matching typed reader call, and the
 * object argument is ignored because the row is whatever the wrapped reader is positioned on. The
 * nullable getters check IsDBNull first and return null for a database null instead of calling the
 * typed getter. Callers advance the reader themselves, since this adapter never calls Read.
 */
using System;
using System.Data;
using Fb2Library.Mapping;

public sealed class DataReaderMapSource : IMapDataSource
{
	/// <summary>
	/// The reader is held, not owned: it is never disposed or advanced here, so its lifetime and
	/// position stay with the caller.
	/// </summary>
	private IDataReader dataReader;

	public DataReaderMapSource(IDataReader dataReader)
	{
		// Rejecting null here lets every later getter call the reader without its own check.
		if (dataReader == null)
			throw new ArgumentNullException("dataReader");
		this.dataReader = dataReader;
	}

	public Type GetFieldType(int i)
	{
		return this.dataReader.GetFieldType(i);
	}

	/// <summary>
	/// Lets callers resolve a column name once to the ordinal that all the getters expect.
	/// </summary>
	public int GetOrdinal(string name)
	{
		return this.dataReader.GetOrdinal(name);
	}

	/// <summary>
	/// The object argument is unused, so the check always refers to column i of the reader's
	/// current row.
	/// </summary>
	public bool IsNull(object o, int i)
	{
		return this.dataReader.IsDBNull(i);
	}

	/// <summary>
	/// Non-nullable getters make no DBNull check; when a column may be null, call IsNull or use the
	/// nullable getter instead.
	/// </summary>
	public bool GetBoolean(object o, int i)
	{
		return this.dataReader.GetBoolean(i);
	}

	public byte GetByte(object o, int i)
	{
		return this.dataReader.GetByte(i);
	}

	public char GetChar(object o, int i)
	{
		return this.dataReader.GetChar(i);
	}

	public DateTime GetDateTime(object o, int i)
	{
		return this.dataReader.GetDateTime(i);
	}

	public decimal GetDecimal(object o, int i)
	{
		return this.dataReader.GetDecimal(i);
	}

	public double GetDouble(object o, int i)
	{
		return this.dataReader.GetDouble(i);
	}

	public float GetFloat(object o, int i)
	{
		return this.dataReader.GetFloat(i);
	}

	public Guid GetGuid(object o, int i)
	{
		return this.dataReader.GetGuid(i);
	}

	public short GetInt16(object o, int i)
	{
		return this.dataReader.GetInt16(i);
	}

	public int GetInt32(object o, int i)
	{
		return this.dataReader.GetInt32(i);
	}

	public long GetInt64(object o, int i)
	{
		return this.dataReader.GetInt64(i);
	}

	public string GetString(object o, int i)
	{
		return this.dataReader.GetString(i);
	}

	/// <summary>
	/// Same pattern in every nullable getter below: when IsDBNull(i) is true the result is null,
	/// otherwise the typed value is wrapped in the nullable, so a null column never reaches
	/// GetBoolean.
	/// </summary>
	public bool? GetNullableBoolean(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetBoolean(i);
		}
	}

	public byte? GetNullableByte(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetByte(i);
		}
	}

	public char? GetNullableChar(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetChar(i);
		}
	}

	public DateTime? GetNullableDateTime(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetDateTime(i);
		}
	}

	public decimal? GetNullableDecimal(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetDecimal(i);
		}
	}

	public double? GetNullableDouble(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetDouble(i);
		}
	}

	public float? GetNullableFloat(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetFloat(i);
		}
	}

	public Guid? GetNullableGuid(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetGuid(i);
		}
	}

	public short? GetNullableInt16(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetInt16(i);
		}
	}

	public int? GetNullableInt32(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetInt32(i);
		}
	}

	public long? GetNullableInt64(object o, int i)
	{
		if (this.dataReader.IsDBNull(i)) {
			return null;
		}
		else {
			return this.dataReader.GetInt64(i);
		}
	}
}
