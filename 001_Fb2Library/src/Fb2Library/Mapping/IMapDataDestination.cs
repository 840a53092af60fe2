/*
 * Typed setters the mapper calls to store one value into field i of object o. Each value type has
 * a plain setter and a nullable one.
 */
using System;

namespace Fb2Library.Mapping
{
	/// <summary>
	/// A destination the mapper writes by field index into the given object.
	/// </summary>
	public interface IMapDataDestination
	{
		/// <summary>
		/// The plain setters take a value that is always present.
		/// </summary>
		void SetBoolean(object o, int i, bool value);
		void SetByte(object o, int i, byte value);
		void SetChar(object o, int i, char value);
		void SetDateTime(object o, int i, DateTime value);
		void SetDecimal(object o, int i, decimal value);
		void SetDouble(object o, int i, double value);
		void SetFloat(object o, int i, float value);
		void SetGuid(object o, int i, Guid value);
		void SetInt16(object o, int i, short value);
		void SetInt32(object o, int i, int value);
		void SetInt64(object o, int i, long value);
		void SetString(object o, int i, string value);

		/// <summary>
		/// The nullable setters take null as well, so a missing source value can be written into
		/// the field as null.
		/// </summary>
		void SetNullableBoolean(object o, int i, bool? value);
		void SetNullableByte(object o, int i, byte? value);
		void SetNullableChar(object o, int i, char? value);
		void SetNullableDateTime(object o, int i, DateTime? value);
		void SetNullableDecimal(object o, int i, decimal? value);
		void SetNullableDouble(object o, int i, double? value);
		void SetNullableFloat(object o, int i, float? value);
		void SetNullableGuid(object o, int i, Guid? value);
		void SetNullableInt16(object o, int i, short? value);
		void SetNullableInt32(object o, int i, int? value);
		void SetNullableInt64(object o, int i, long? value);
	}
}
