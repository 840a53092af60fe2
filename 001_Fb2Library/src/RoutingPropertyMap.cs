/*
 * Lets mapped rows fill entity objects: GetOrdinal turns a column name into a position, and each
 * typed setter boxes its value and writes it through the Fields entry at that position. The
 * position is the column's index in EntityMetadata.ColumnNames, so ColumnNames[i] and Fields[i]
 * must describe the same property.
 */
using System;
using System.Collections.Generic;
using Fb2Library.Mapping;

/// <summary>
/// Routes a column to the entity property that reads it (names compared without regard to case)
/// and writes values into that property.
/// </summary>
internal sealed class RoutingPropertyMap : IMapDataDestination
{
	private readonly EntityMetadata entityInfo;

	private readonly Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

	public RoutingPropertyMap(EntityMetadata entityInfo)
	{
		this.entityInfo = entityInfo;
		for (int i = 0; i < entityInfo.ColumnNames.Count; i++)
		{
			// When two column names differ only in case, the first keeps the ordinal: with Title
			// at 2 and TITLE at 5, GetOrdinal("title") returns 2, and position 5 is never
			// returned.
			if (!this.ordinals.ContainsKey(entityInfo.ColumnNames[i]))
				this.ordinals.Add(entityInfo.ColumnNames[i], i);
		}
	}

	/// <summary>
	/// -1 for a column no property reads.
	/// </summary>
	public int GetOrdinal(string name)
	{
		int index;
		return this.ordinals.TryGetValue(name, out index) ? index : -1;
	}

	private void SetValue(object o, int i, object value)
	{
		// Every typed setter below ends here, with its value boxed to object.
		this.entityInfo.Fields[i].SetValue(o, value, null);
	}

	public void SetBoolean(object o, int i, bool value) { SetValue(o, i, value); }
	public void SetByte(object o, int i, byte value) { SetValue(o, i, value); }
	public void SetChar(object o, int i, char value) { SetValue(o, i, value); }
	public void SetDateTime(object o, int i, DateTime value) { SetValue(o, i, value); }
	public void SetDecimal(object o, int i, decimal value) { SetValue(o, i, value); }
	public void SetDouble(object o, int i, double value) { SetValue(o, i, value); }
	public void SetFloat(object o, int i, float value) { SetValue(o, i, value); }
	public void SetGuid(object o, int i, Guid value) { SetValue(o, i, value); }
	public void SetInt16(object o, int i, short value) { SetValue(o, i, value); }
	public void SetInt32(object o, int i, int value) { SetValue(o, i, value); }
	public void SetInt64(object o, int i, long value) { SetValue(o, i, value); }
	public void SetString(object o, int i, string value) { SetValue(o, i, value); }

	/// <summary>
	/// A nullable without a value boxes to null, so the property receives null rather than a
	/// default such as 0.
	/// </summary>
	public void SetNullableBoolean(object o, int i, bool? value) { SetValue(o, i, value); }
	public void SetNullableByte(object o, int i, byte? value) { SetValue(o, i, value); }
	public void SetNullableChar(object o, int i, char? value) { SetValue(o, i, value); }
	public void SetNullableDateTime(object o, int i, DateTime? value) { SetValue(o, i, value); }
	public void SetNullableDecimal(object o, int i, decimal? value) { SetValue(o, i, value); }
	public void SetNullableDouble(object o, int i, double? value) { SetValue(o, i, value); }
	public void SetNullableFloat(object o, int i, float? value) { SetValue(o, i, value); }
	public void SetNullableGuid(object o, int i, Guid? value) { SetValue(o, i, value); }
	public void SetNullableInt16(object o, int i, short? value) { SetValue(o, i, value); }
	public void SetNullableInt32(object o, int i, int? value) { SetValue(o, i, value); }
	public void SetNullableInt64(object o, int i, long? value) { SetValue(o, i, value); }
}
