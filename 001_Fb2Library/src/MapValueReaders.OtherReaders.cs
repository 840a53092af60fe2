/*
 * Reads one field of a mapped source object as a value of one fixed target type, with one nested
 * reader for each pairing of source field type and target type. Most readers' Map asks the
 * source's IsNull first and only then calls the single typed getter that matches the field type,
 * so the getter runs only for a present value. The readers that go from a nullable type to the
 * same nullable type skip that test and return the nullable getter's result unchanged. Each
 * conversion is done by System.Convert, so its rounding, range and culture rules decide the
 * result, and any exception from Convert or a getter reaches Map's caller unchanged. No reader
 * holds a field, so one instance can serve repeated calls.
 */
using System;
using Fb2Library.Mapping;

/// <summary>
/// The readers the table in MapValueReaders.Registrations.cs names that no other piece defines: a null field gives the
/// target's default (null for string and nullable targets), anything else goes through Convert.
/// </summary>
internal sealed partial class MapValueReaders
{
	/// <summary>
	/// Same type on both sides, so there is no Convert call: the bool is returned as read, and a
	/// null field becomes false, the same as a stored false.
	/// </summary>
	internal sealed class BoolToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : source.GetBoolean(obj, index);
		}
	}

	/// <summary>
	/// Convert.ToByte(bool) gives 1 for true and 0 for false. A null field also gives 0, so
	/// afterwards a null field can't be told apart from a false one.
	/// </summary>
	internal sealed class BoolToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetBoolean(obj, index));
		}
	}

	internal sealed class BoolToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetBoolean(obj, index));
		}
	}

	internal sealed class BoolToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetBoolean(obj, index));
		}
	}

	/// <summary>
	/// true becomes 1m and false becomes 0m. As with the other value-type targets, a null field
	/// also yields 0m.
	/// </summary>
	internal sealed class BoolToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetBoolean(obj, index));
		}
	}

	/// <summary>
	/// Gives 1.0 for true and 0.0 for false or a null field.
	/// </summary>
	internal sealed class BoolToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetBoolean(obj, index));
		}
	}

	/// <summary>
	/// Gives (short)1 or (short)0. The same 0 stands in for a null field.
	/// </summary>
	internal sealed class BoolToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetBoolean(obj, index));
		}
	}

	/// <summary>
	/// Every byte from 0 to 255 has an exact float, so this widening loses nothing and does not
	/// throw. A byte of 200 maps to 200f.
	/// </summary>
	internal sealed class ByteToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetByte(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToString(byte) turns 7 into "7". A null field yields null rather than text, so a
	/// string target can still tell a missing value from a present one.
	/// </summary>
	internal sealed class ByteToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetByte(obj, index));
		}
	}

	/// <summary>
	/// The (double?) cast gives both branches of the conditional the common type double?, which
	/// lets the other branch return null. A byte of 9 maps to 9.0 and a null field maps to null.
	/// </summary>
	internal sealed class ByteToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetByte(obj, index));
		}
	}

	/// <summary>
	/// Byte to float? is exact across the whole byte range: 42 maps to 42f, and a null field maps
	/// to null.
	/// </summary>
	internal sealed class ByteToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetByte(obj, index));
		}
	}

	/// <summary>
	/// A byte always fits in a short, so Convert.ToInt16 here cannot overflow. The cast to short?
	/// only gives the two branches a shared type.
	/// </summary>
	internal sealed class ByteToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetByte(obj, index));
		}
	}

	/// <summary>
	/// Widens 0..255 into int? with no loss. The null test runs first, so GetByte is reached only
	/// for a present value.
	/// </summary>
	internal sealed class ByteToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetByte(obj, index));
		}
	}

	/// <summary>
	/// The same widening as the int? reader, this time into long?.
	/// </summary>
	internal sealed class ByteToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetByte(obj, index));
		}
	}

	internal sealed class CharToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetChar(obj, index));
		}
	}

	internal sealed class CharToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetChar(obj, index));
		}
	}

	/// <summary>
	/// Pass-through for char. A null field becomes '\0', the default char, which a stored '\0' also
	/// reads as.
	/// </summary>
	internal sealed class CharToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : source.GetChar(obj, index);
		}
	}

	internal sealed class CharToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetChar(obj, index));
		}
	}

	internal sealed class CharToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetChar(obj, index));
		}
	}

	internal sealed class CharToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetChar(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToInt16(char) yields the code point, so 'A' gives 65. Code points above 32767 don't
	/// fit a short and throw OverflowException.
	/// </summary>
	internal sealed class CharToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetChar(obj, index));
		}
	}

	internal sealed class DateTimeToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetDateTime(obj, index));
		}
	}

	internal sealed class DateTimeToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetDateTime(obj, index));
		}
	}

	internal sealed class DateTimeToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetDateTime(obj, index));
		}
	}

	/// <summary>
	/// Returns the DateTime as read. A null field gives default(DateTime), which equals
	/// DateTime.MinValue, so a missing date and a stored MinValue look the same to the destination.
	/// </summary>
	internal sealed class DateTimeToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : source.GetDateTime(obj, index);
		}
	}

	internal sealed class DateTimeToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetDateTime(obj, index));
		}
	}

	internal sealed class DateTimeToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetDateTime(obj, index));
		}
	}

	internal sealed class DateTimeToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetDateTime(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToSingle(decimal) rounds to float precision, about seven significant digits. For
	/// example, 1.23456789m comes out near 1.234568f.
	/// </summary>
	internal sealed class DecimalToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetDecimal(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToString(decimal) formats with the current culture, so 1.5m can read "1.5" or "1,5"
	/// depending on the thread's culture. A stored scale is kept, so 1.50m gives "1.50".
	/// </summary>
	internal sealed class DecimalToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetDecimal(obj, index));
		}
	}

	/// <summary>
	/// Only a cast to decimal?, with no Convert call. Unlike the decimal?-to-decimal? reader
	/// further down, this one reads through GetDecimal after its own IsNull test.
	/// </summary>
	internal sealed class DecimalToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)source.GetDecimal(obj, index);
		}
	}

	/// <summary>
	/// Convert.ToInt64(decimal) rounds half to even rather than truncating: 2.5m gives 2, 3.5m
	/// gives 4 and 2.7m gives 3. Values beyond the long range throw OverflowException.
	/// </summary>
	internal sealed class DecimalToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetDecimal(obj, index));
		}
	}

	/// <summary>
	/// Pass-through for double. A null field becomes 0.0, which is indistinguishable from a stored
	/// zero.
	/// </summary>
	internal sealed class DoubleToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : source.GetDouble(obj, index);
		}
	}

	/// <summary>
	/// Narrows double to float. Convert.ToSingle(double) acts like a cast here, so a value outside
	/// float's range becomes infinity rather than throwing, and 0.1 comes back as the nearest
	/// float.
	/// </summary>
	internal sealed class DoubleToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToInt16(double) rounds to the nearest integer and sends halves to the even
	/// neighbour: 1.5 gives 2, 2.5 gives 2 and -0.5 gives 0. Results outside -32768..32767 throw
	/// OverflowException.
	/// </summary>
	internal sealed class DoubleToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToString(double) uses the current culture, so 0.25 may come out as "0.25" or "0,25".
	/// A reader that parses the text back must use the same culture.
	/// </summary>
	internal sealed class DoubleToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Rounds like the other integer targets and then checks the range. 254.6 becomes 255, while
	/// 255.5 rounds up to 256 and makes Convert.ToByte throw OverflowException.
	/// </summary>
	internal sealed class DoubleToNullableByteConverter : ValueReader<byte?>
	{
		public override byte? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (byte?)Convert.ToByte(source.GetDouble(obj, index));
		}
	}

	internal sealed class DoubleToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToDecimal(double) keeps at most 15 significant digits, so 0.1 becomes exactly 0.1m
	/// rather than the binary value's long expansion. Magnitudes too large for decimal throw
	/// OverflowException.
	/// </summary>
	internal sealed class DoubleToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Pass-through into double?. GetDouble is called only once IsNull has reported a present
	/// value.
	/// </summary>
	internal sealed class DoubleToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)source.GetDouble(obj, index);
		}
	}

	/// <summary>
	/// Narrowing to float? drops precision to float's, so 3.14159265358979 becomes 3.141593f.
	/// </summary>
	internal sealed class DoubleToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Rounds half to even before narrowing: 7.5 gives 8 and 6.5 gives 6. A result outside the
	/// short range throws OverflowException.
	/// </summary>
	internal sealed class DoubleToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToInt32(double) rounds rather than truncating as a C# cast would, so 9.99 gives 10
	/// and not 9. Values outside the int range throw OverflowException.
	/// </summary>
	internal sealed class DoubleToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Uses the same rounding as the int? reader, with the long range as the limit: 2.5 gives 2.
	/// </summary>
	internal sealed class DoubleToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetDouble(obj, index));
		}
	}

	/// <summary>
	/// Zero maps to false and any other short, negative ones included, maps to true. A null field
	/// also maps to false.
	/// </summary>
	internal sealed class ShortToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetInt16(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToByte(short) checks the range: 300 and -1 both throw OverflowException, while 255
	/// passes unchanged.
	/// </summary>
	internal sealed class ShortToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetInt16(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToChar(short) takes the value as a code point, so 65 gives 'A'. A negative short
	/// throws OverflowException.
	/// </summary>
	internal sealed class ShortToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetInt16(obj, index));
		}
	}

	internal sealed class ShortToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetInt16(obj, index));
		}
	}

	/// <summary>
	/// Widening to decimal is exact for every short, and a null field gives 0m.
	/// </summary>
	internal sealed class ShortToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetInt16(obj, index));
		}
	}

	/// <summary>
	/// Exact widening to double: -32768 maps to -32768.0.
	/// </summary>
	internal sealed class ShortToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetInt16(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToString(short) formats with the current culture's number format and adds no group
	/// separators, so 512 gives "512". A null field gives null.
	/// </summary>
	internal sealed class ShortToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetInt16(obj, index));
		}
	}

	/// <summary>
	/// Zero maps to false and every other int maps to true, negative ones too, so -3 gives true.
	/// </summary>
	internal sealed class IntToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetInt32(obj, index));
		}
	}

	/// <summary>
	/// Only 0..255 is accepted. 256 throws OverflowException rather than wrapping to 0 as an
	/// unchecked cast would.
	/// </summary>
	internal sealed class IntToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetInt32(obj, index));
		}
	}

	/// <summary>
	/// The int is taken as a UTF-16 code unit, so 97 gives 'a'. Negative values and values above
	/// 65535 throw OverflowException.
	/// </summary>
	internal sealed class IntToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetInt32(obj, index));
		}
	}

	internal sealed class IntToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetInt32(obj, index));
		}
	}

	/// <summary>
	/// Exact for every int: 123 gives 123m.
	/// </summary>
	internal sealed class IntToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetInt32(obj, index));
		}
	}

	/// <summary>
	/// Exact for every int, since double holds all 32-bit integers without rounding.
	/// </summary>
	internal sealed class IntToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetInt32(obj, index));
		}
	}

	/// <summary>
	/// float has a 24-bit significand, so longs above 16,777,216 may round. For example, 16,777,217
	/// maps to 16,777,216f.
	/// </summary>
	internal sealed class LongToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Narrowing with a range check: 40000 throws OverflowException, while -32768 passes.
	/// </summary>
	internal sealed class LongToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToInt32(long) throws OverflowException for values outside the int range, such as
	/// 3,000,000,000, instead of wrapping them.
	/// </summary>
	internal sealed class LongToIntConverter : ValueReader<int>
	{
		public override int Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(int) : Convert.ToInt32(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Pass-through for long. A null field becomes 0L.
	/// </summary>
	internal sealed class LongToLongConverter : ValueReader<long>
	{
		public override long Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(long) : source.GetInt64(obj, index);
		}
	}

	/// <summary>
	/// Convert.ToString(long) formats with the current culture's number format and adds no group
	/// separators, so 1234567 becomes "1234567".
	/// </summary>
	internal sealed class LongToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Non-zero gives true and 0 gives false. A null field gives null, so the three-state target
	/// keeps false and missing apart.
	/// </summary>
	internal sealed class LongToNullableBoolConverter : ValueReader<bool?>
	{
		public override bool? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (bool?)Convert.ToBoolean(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Range-checked: 0..255 fit, and 256 or -1 throw OverflowException.
	/// </summary>
	internal sealed class LongToNullableByteConverter : ValueReader<byte?>
	{
		public override byte? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (byte?)Convert.ToByte(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// The value must be a code point in 0..65535. Outside that range Convert throws
	/// OverflowException.
	/// </summary>
	internal sealed class LongToNullableCharConverter : ValueReader<char?>
	{
		public override char? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (char?)Convert.ToChar(source.GetInt64(obj, index));
		}
	}

	internal sealed class LongToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Exact, because every long fits in a decimal.
	/// </summary>
	internal sealed class LongToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// double holds integers exactly only up to 2^53, so larger longs may round. For example,
	/// 9,007,199,254,740,993 becomes 9,007,199,254,740,992.
	/// </summary>
	internal sealed class LongToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// float? from long rounds above 2^24 in the same way as the float reader.
	/// </summary>
	internal sealed class LongToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Range-checked narrowing into short?: 32768 throws OverflowException.
	/// </summary>
	internal sealed class LongToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Range-checked narrowing into int?: 2,147,483,648 throws OverflowException, and 2,147,483,647
	/// passes.
	/// </summary>
	internal sealed class LongToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetInt64(obj, index));
		}
	}

	/// <summary>
	/// Pass-through. The cast only gives the two branches the shared type long?.
	/// </summary>
	internal sealed class LongToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)source.GetInt64(obj, index);
		}
	}

	internal sealed class StringToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Parses to float under the current culture. The result has float precision, so long decimal
	/// text keeps about seven significant digits.
	/// </summary>
	internal sealed class StringToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToDateTime(string) parses with the current culture's date formats, so text that puts
	/// day and month in an ambiguous order can give different dates under different cultures.
	/// Unparsable text throws FormatException.
	/// </summary>
	internal sealed class StringToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToDecimal(string) parses under the current culture and keeps the text's scale. In a
	/// culture whose decimal separator is a dot, "12.50" gives 12.50m.
	/// </summary>
	internal sealed class StringToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Parses to double? under the current culture. Text that isn't a number throws FormatException
	/// rather than giving null.
	/// </summary>
	internal sealed class StringToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Parses to float? under the current culture, rounding to float precision.
	/// </summary>
	internal sealed class StringToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Accepts whole-number text only: "12" gives 12, while "12.0" throws FormatException and
	/// "40000" throws OverflowException.
	/// </summary>
	internal sealed class StringToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Accepts whole-number text, with a sign and surrounding spaces allowed, so " 42 " gives 42
	/// and "-7" gives -7.
	/// </summary>
	internal sealed class StringToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// Parses like the int? reader, but up to the long range.
	/// </summary>
	internal sealed class StringToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetString(obj, index));
		}
	}

	/// <summary>
	/// The nullable getter's result is unwrapped with .Value only after IsNull has reported a
	/// value, so a null field gives false without reaching .Value.
	/// </summary>
	internal sealed class NullableBoolToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : source.GetNullableBoolean(obj, index).Value;
		}
	}

	/// <summary>
	/// GetNullableBoolean returns bool?, for which Convert has no overload, so the value is boxed
	/// and goes through Convert.ToByte(object). true still becomes 1 and false becomes 0.
	/// </summary>
	internal sealed class NullableBoolToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// As with the byte target, the bool? is boxed and converted through Convert's object overload,
	/// so true gives 1m.
	/// </summary>
	internal sealed class NullableBoolToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// Through the boxed value, true gives 1.0 and false gives 0.0.
	/// </summary>
	internal sealed class NullableBoolToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// true gives 1f. A null field gives 0f, the same as false.
	/// </summary>
	internal sealed class NullableBoolToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// true gives (short)1 and false gives 0.
	/// </summary>
	internal sealed class NullableBoolToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// true gives 1 and false gives 0. The null test comes first, so the boxed value passed to
	/// Convert is never null.
	/// </summary>
	internal sealed class NullableBoolToIntConverter : ValueReader<int>
	{
		public override int Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(int) : Convert.ToInt32(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// true gives 1L and false gives 0L.
	/// </summary>
	internal sealed class NullableBoolToLongConverter : ValueReader<long>
	{
		public override long Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(long) : Convert.ToInt64(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// Convert.ToString on the boxed value gives "True" or "False". A null field yields null rather
	/// than text.
	/// </summary>
	internal sealed class NullableBoolToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// There is no IsNull call: the bool? from GetNullableBoolean is returned as is, null included.
	/// This reader's null handling is therefore whatever that getter returns.
	/// </summary>
	internal sealed class NullableBoolToNullableBoolConverter : ValueReader<bool?>
	{
		public override bool? Map(IMapDataSource source, object obj, int index)
		{
			return source.GetNullableBoolean(obj, index);
		}
	}

	/// <summary>
	/// true gives 1, false gives 0 and null stays null, so all three states survive as distinct
	/// values.
	/// </summary>
	internal sealed class NullableBoolToNullableByteConverter : ValueReader<byte?>
	{
		public override byte? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (byte?)Convert.ToByte(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToNullableCharConverter : ValueReader<char?>
	{
		public override char? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (char?)Convert.ToChar(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// true gives 1m, false gives 0m and a null field gives null.
	/// </summary>
	internal sealed class NullableBoolToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// true gives 1.0, false gives 0.0 and a null field stays null.
	/// </summary>
	internal sealed class NullableBoolToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// Keeps three states in an int?: 1, 0 or null.
	/// </summary>
	internal sealed class NullableBoolToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetNullableBoolean(obj, index));
		}
	}

	internal sealed class NullableBoolToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetNullableBoolean(obj, index));
		}
	}

	/// <summary>
	/// The boxed byte goes through Convert's object overload, so 255 becomes 255f. A null field
	/// gives 0f.
	/// </summary>
	internal sealed class NullableByteToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetNullableByte(obj, index));
		}
	}

	/// <summary>
	/// A present value of 200 becomes "200". A null field gives null, not the text Convert would
	/// make for a null object.
	/// </summary>
	internal sealed class NullableByteToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetNullableByte(obj, index));
		}
	}

	/// <summary>
	/// Exact widening: 17 maps to 17.0, and a null field maps to null.
	/// </summary>
	internal sealed class NullableByteToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetNullableByte(obj, index));
		}
	}

	internal sealed class NullableByteToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetNullableByte(obj, index));
		}
	}

	internal sealed class NullableByteToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetNullableByte(obj, index));
		}
	}

	/// <summary>
	/// Widening into int? cannot overflow for any byte.
	/// </summary>
	internal sealed class NullableByteToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetNullableByte(obj, index));
		}
	}

	internal sealed class NullableByteToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetNullableByte(obj, index));
		}
	}

	internal sealed class NullableCharToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetNullableChar(obj, index));
		}
	}

	internal sealed class NullableDateTimeToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetNullableDateTime(obj, index));
		}
	}

	/// <summary>
	/// No IsNull call: the DateTime? from the getter is returned unchanged, so a null stays null
	/// and is never replaced by default(DateTime).
	/// </summary>
	internal sealed class NullableDateTimeToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.GetNullableDateTime(obj, index);
		}
	}

	internal sealed class NullableDateTimeToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetNullableDateTime(obj, index));
		}
	}

	internal sealed class NullableDateTimeToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetNullableDateTime(obj, index));
		}
	}

	internal sealed class NullableDateTimeToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetNullableDateTime(obj, index));
		}
	}

	/// <summary>
	/// Unwraps with .Value only after IsNull has reported a value. A null field gives 0m.
	/// </summary>
	internal sealed class NullableDecimalToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : source.GetNullableDecimal(obj, index).Value;
		}
	}

	internal sealed class NullableDecimalToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// Narrows decimal to float, keeping about seven significant digits.
	/// </summary>
	internal sealed class NullableDecimalToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// Formats under the current culture and keeps the stored scale, so 2.50m can give "2.50" or
	/// "2,50".
	/// </summary>
	internal sealed class NullableDecimalToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// Zero in any scale, 0m or 0.00m, gives false, and any other value gives true. A null field
	/// gives null.
	/// </summary>
	internal sealed class NullableDecimalToNullableBoolConverter : ValueReader<bool?>
	{
		public override bool? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (bool?)Convert.ToBoolean(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// The boxed decimal is rounded half to even and then range-checked: 2.5m gives 2, and 255.5m
	/// rounds to 256 and throws OverflowException.
	/// </summary>
	internal sealed class NullableDecimalToNullableByteConverter : ValueReader<byte?>
	{
		public override byte? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (byte?)Convert.ToByte(source.GetNullableDecimal(obj, index));
		}
	}

	internal sealed class NullableDecimalToNullableCharConverter : ValueReader<char?>
	{
		public override char? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (char?)Convert.ToChar(source.GetNullableDecimal(obj, index));
		}
	}

	internal sealed class NullableDecimalToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// No IsNull call: the getter's decimal? is returned as is, null included.
	/// </summary>
	internal sealed class NullableDecimalToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.GetNullableDecimal(obj, index);
		}
	}

	/// <summary>
	/// Rounds to double precision, and a null field stays null.
	/// </summary>
	internal sealed class NullableDecimalToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetNullableDecimal(obj, index));
		}
	}

	internal sealed class NullableDecimalToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// Rounds half to even before the short range check: 4.5m gives 4.
	/// </summary>
	internal sealed class NullableDecimalToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// Rounds half to even: 7.5m gives 8, and values outside the int range throw OverflowException.
	/// </summary>
	internal sealed class NullableDecimalToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetNullableDecimal(obj, index));
		}
	}

	internal sealed class NullableDecimalToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetNullableDecimal(obj, index));
		}
	}

	/// <summary>
	/// Any non-zero double, even 0.001, gives true. Only zero gives false.
	/// </summary>
	internal sealed class NullableDoubleToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetNullableDouble(obj, index));
		}
	}

	/// <summary>
	/// Rounds half to even and then range-checks: 12.5 gives 12, 13.5 gives 14, and 256.0 throws
	/// OverflowException.
	/// </summary>
	internal sealed class NullableDoubleToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetNullableDouble(obj, index));
		}
	}

	internal sealed class NullableDoubleToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetNullableDouble(obj, index));
		}
	}

	internal sealed class NullableDoubleToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetNullableDouble(obj, index));
		}
	}

	/// <summary>
	/// The same 15-significant-digit limit as the double-to-decimal? reader applies here.
	/// </summary>
	internal sealed class NullableDoubleToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetNullableDouble(obj, index));
		}
	}

	/// <summary>
	/// Unwraps with .Value once IsNull has said the field holds a value. A null field gives 0.0.
	/// </summary>
	internal sealed class NullableDoubleToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : source.GetNullableDouble(obj, index).Value;
		}
	}

	/// <summary>
	/// Formats under the current culture, so the decimal separator can be a dot or a comma.
	/// </summary>
	internal sealed class NullableDoubleToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetNullableDouble(obj, index));
		}
	}

	/// <summary>
	/// Unwraps only after the IsNull test. A null field gives 0f.
	/// </summary>
	internal sealed class NullableFloatToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : source.GetNullableFloat(obj, index).Value;
		}
	}

	/// <summary>
	/// Convert.ToDecimal(float) keeps at most seven significant digits, so 1.1f becomes 1.1m rather
	/// than its longer binary expansion.
	/// </summary>
	internal sealed class NullableFloatToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetNullableFloat(obj, index));
		}
	}

	/// <summary>
	/// Float to double? keeps the float's exact value, which shows its binary error: 0.1f becomes
	/// about 0.100000001490116.
	/// </summary>
	internal sealed class NullableFloatToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetNullableFloat(obj, index));
		}
	}

	/// <summary>
	/// No IsNull call: the float? is passed through unchanged, null included.
	/// </summary>
	internal sealed class NullableFloatToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.GetNullableFloat(obj, index);
		}
	}

	internal sealed class NullableFloatToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetNullableFloat(obj, index));
		}
	}

	/// <summary>
	/// Rounds half to even: 0.5f gives 0 and 1.5f gives 2. Results outside the int range throw
	/// OverflowException.
	/// </summary>
	internal sealed class NullableFloatToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetNullableFloat(obj, index));
		}
	}

	internal sealed class NullableFloatToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetNullableFloat(obj, index));
		}
	}

	/// <summary>
	/// Non-zero gives true and zero gives false. A null field also gives false.
	/// </summary>
	internal sealed class NullableShortToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetNullableInt16(obj, index));
		}
	}

	/// <summary>
	/// Range-checked: -1 and 256 throw OverflowException.
	/// </summary>
	internal sealed class NullableShortToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetNullableInt16(obj, index));
		}
	}

	/// <summary>
	/// The short is taken as a code point, so 48 gives '0'. A negative value throws
	/// OverflowException.
	/// </summary>
	internal sealed class NullableShortToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetNullableInt16(obj, index));
		}
	}

	internal sealed class NullableShortToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetNullableInt16(obj, index));
		}
	}

	/// <summary>
	/// Exact widening to decimal.
	/// </summary>
	internal sealed class NullableShortToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetNullableInt16(obj, index));
		}
	}

	/// <summary>
	/// Exact widening, since every int has an exact double.
	/// </summary>
	internal sealed class NullableIntToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// float rounds ints above 2^24: 16,777,217 maps to 16,777,216f.
	/// </summary>
	internal sealed class NullableIntToFloatConverter : ValueReader<float>
	{
		public override float Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(float) : Convert.ToSingle(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// Range-checked narrowing: 32768 throws OverflowException.
	/// </summary>
	internal sealed class NullableIntToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// Unwraps with .Value only after IsNull has reported a value, so a null field gives 0 without
	/// reaching .Value.
	/// </summary>
	internal sealed class NullableIntToIntConverter : ValueReader<int>
	{
		public override int Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(int) : source.GetNullableInt32(obj, index).Value;
		}
	}

	internal sealed class NullableIntToLongConverter : ValueReader<long>
	{
		public override long Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(long) : Convert.ToInt64(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// Formats under the current culture's number format, so -5 uses that culture's negative sign.
	/// </summary>
	internal sealed class NullableIntToStringConverter : ValueReader<string>
	{
		public override string Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : Convert.ToString(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// Zero gives false, any other value gives true and a null field gives null.
	/// </summary>
	internal sealed class NullableIntToNullableBoolConverter : ValueReader<bool?>
	{
		public override bool? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (bool?)Convert.ToBoolean(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// Range-checked into byte?: 0..255 pass, and anything else throws OverflowException.
	/// </summary>
	internal sealed class NullableIntToNullableByteConverter : ValueReader<byte?>
	{
		public override byte? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (byte?)Convert.ToByte(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// The int becomes a code point, so 65 gives 'A'. Values outside 0..65535 throw
	/// OverflowException.
	/// </summary>
	internal sealed class NullableIntToNullableCharConverter : ValueReader<char?>
	{
		public override char? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (char?)Convert.ToChar(source.GetNullableInt32(obj, index));
		}
	}

	internal sealed class NullableIntToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableInt32(obj, index));
		}
	}

	internal sealed class NullableIntToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetNullableInt32(obj, index));
		}
	}

	internal sealed class NullableIntToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetNullableInt32(obj, index));
		}
	}

	internal sealed class NullableIntToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetNullableInt32(obj, index));
		}
	}

	internal sealed class NullableIntToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// No IsNull call: the int? from GetNullableInt32 is returned as is, null included.
	/// </summary>
	internal sealed class NullableIntToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			return source.GetNullableInt32(obj, index);
		}
	}

	internal sealed class NullableIntToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (long?)Convert.ToInt64(source.GetNullableInt32(obj, index));
		}
	}

	/// <summary>
	/// Non-zero gives true and zero gives false. A null field gives false as well.
	/// </summary>
	internal sealed class NullableLongToBoolConverter : ValueReader<bool>
	{
		public override bool Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(bool) : Convert.ToBoolean(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToByteConverter : ValueReader<byte>
	{
		public override byte Map(IMapDataSource source, object obj, int index)
		{
			// Range-checked: 300 throws OverflowException.
			return source.IsNull(obj, index) ? default(byte) : Convert.ToByte(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToCharConverter : ValueReader<char>
	{
		public override char Map(IMapDataSource source, object obj, int index)
		{
			// Code points 0..65535 only, so 97 gives 'a'.
			return source.IsNull(obj, index) ? default(char) : Convert.ToChar(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToDateTimeConverter : ValueReader<DateTime>
	{
		public override DateTime Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(DateTime) : Convert.ToDateTime(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToDecimalConverter : ValueReader<decimal>
	{
		public override decimal Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(decimal) : Convert.ToDecimal(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToDoubleConverter : ValueReader<double>
	{
		public override double Map(IMapDataSource source, object obj, int index)
		{
			// Longs beyond 2^53 may round when widened to double.
			return source.IsNull(obj, index) ? default(double) : Convert.ToDouble(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToShortConverter : ValueReader<short>
	{
		public override short Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(short) : Convert.ToInt16(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToIntConverter : ValueReader<int>
	{
		public override int Map(IMapDataSource source, object obj, int index)
		{
			// Range-checked narrowing: 3,000,000,000 throws OverflowException.
			return source.IsNull(obj, index) ? default(int) : Convert.ToInt32(source.GetNullableInt64(obj, index));
		}
	}

	/// <summary>
	/// Unwraps with .Value after the IsNull test. A null field gives 0L.
	/// </summary>
	internal sealed class NullableLongToLongConverter : ValueReader<long>
	{
		public override long Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(long) : source.GetNullableInt64(obj, index).Value;
		}
	}

	internal sealed class NullableLongToNullableBoolConverter : ValueReader<bool?>
	{
		public override bool? Map(IMapDataSource source, object obj, int index)
		{
			// Zero gives false, any other value gives true and a null field stays null.
			return source.IsNull(obj, index) ? null : (bool?)Convert.ToBoolean(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableByteConverter : ValueReader<byte?>
	{
		public override byte? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (byte?)Convert.ToByte(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableCharConverter : ValueReader<char?>
	{
		public override char? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (char?)Convert.ToChar(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableDateTimeConverter : ValueReader<DateTime?>
	{
		public override DateTime? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableDecimalConverter : ValueReader<decimal?>
	{
		public override decimal? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (decimal?)Convert.ToDecimal(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableDoubleConverter : ValueReader<double?>
	{
		public override double? Map(IMapDataSource source, object obj, int index)
		{
			// Widening to double? may round values beyond 2^53, and a null field stays null.
			return source.IsNull(obj, index) ? null : (double?)Convert.ToDouble(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableFloatConverter : ValueReader<float?>
	{
		public override float? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (float?)Convert.ToSingle(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableShortConverter : ValueReader<short?>
	{
		public override short? Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? null : (short?)Convert.ToInt16(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableIntConverter : ValueReader<int?>
	{
		public override int? Map(IMapDataSource source, object obj, int index)
		{
			// Narrowing into int? throws OverflowException outside the int range and keeps null as
			// null.
			return source.IsNull(obj, index) ? null : (int?)Convert.ToInt32(source.GetNullableInt64(obj, index));
		}
	}

	internal sealed class NullableLongToNullableLongConverter : ValueReader<long?>
	{
		public override long? Map(IMapDataSource source, object obj, int index)
		{
			// No IsNull call: the long? is passed through unchanged, null included.
			return source.GetNullableInt64(obj, index);
		}
	}

	/// <summary>
	/// Pass-through for Guid. A null field becomes default(Guid) rather than null, because the
	/// target type can't hold null.
	/// </summary>
	internal sealed class GuidToGuidConverter : ValueReader<Guid>
	{
		public override Guid Map(IMapDataSource source, object obj, int index)
		{
			return source.IsNull(obj, index) ? default(Guid) : source.GetGuid(obj, index);
		}
	}

	/// <summary>
	/// No IsNull call: the Guid? from GetNullableGuid is returned as is.
	/// </summary>
	internal sealed class NullableGuidToNullableGuidConverter : ValueReader<Guid?>
	{
		public override Guid? Map(IMapDataSource source, object obj, int index)
		{
			return source.GetNullableGuid(obj, index);
		}
	}
}
