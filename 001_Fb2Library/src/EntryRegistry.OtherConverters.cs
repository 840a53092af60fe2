/*
 * Each nested class copies one field from an IMapDataSource to an IMapDataDestination, reading
 * with the getter for the type before "To" and writing with the setter for the type after it.
 * Except in the nullable-to-same-nullable readers, Map asks IsNull first and calls the getter only
 * for a field that holds a value. Type changes go through the System.Convert overload for the
 * source type, so Convert's rules hold: a fraction rounded to a whole-number target sends halves
 * to the even neighbour, and a value outside an integral target's range throws OverflowException
 * rather than wrapping. Nullable sources reach Convert boxed, as their plain underlying value.
 */
using System;
using Fb2Library.Mapping;

/// <summary>
/// The readers the table in EntryRegistry.Registrations.cs names that no other piece defines: a null field gives the
/// target's default (null for string and nullable targets), anything else goes through Convert.
/// </summary>
internal sealed partial class EntryRegistry
{
	internal sealed class BoolToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Identity copy of the flag. A null field becomes false, so once written, a stored
			// false and a missing value can no longer be told apart.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : source.GetBoolean(sourceObject, sourceIndex));
		}
	}

	internal sealed class BoolToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Convert.ToByte(bool) gives 1 for true and 0 for false; the null branch also writes
			// 0, so the destination cannot separate null from false.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true lands as 1m and false as 0m; a null field writes 0m too, so only true stands
			// apart from the other two cases.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Writes 1.0 for true, and 0.0 both for false and for a null field.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Same mapping as the double reader but through Convert.ToSingle: true becomes 1f,
			// while false and null both become 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Only 0 and 1 can come out, so the 16-bit target can never overflow; true gives 1,
			// false and null give 0.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true gives 1, false gives 0, and null gives 0 as well, so the destination only ever
			// receives 0 or 1.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// As the int reader, widened to 64 bits: true gives 1L, and false or a null field
			// gives 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Convert.ToString(bool) yields "True" or "False" with a capital first letter. A null
			// field is written as null rather than as an empty string or "False".
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Keeps all three states apart: null stays null, and true or false pass unchanged,
			// unlike BoolToBoolConverter, which folds null into false.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)source.GetBoolean(sourceObject, sourceIndex));
		}
	}

	internal sealed class BoolToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The cast to byte? gives both arms of the conditional one type. The result is null, 0
			// or 1, so null and false stay distinct here.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Three possible results: null for a null field, 0m for false and 1m for true.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The cast to double? is what lets the null arm and the value arm share a type; a
			// present true gives 1.0 and false gives 0.0.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Writes null, 0f or 1f; null is kept, unlike BoolToFloatConverter, which turns it
			// into 0f.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Gives null, 0 or 1 as a nullable 16-bit value.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// null for a null field; otherwise 1 for true and 0 for false.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class BoolToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Same three outcomes as the int? reader, written as 64-bit values: null, 0L or 1L.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Any non-zero byte counts as true: 7 and 255 give true, 0 gives false, and a null
			// field also gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Straight copy of the byte. The null branch writes 0, which afterwards looks the same
			// as a stored 0.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : source.GetByte(sourceObject, sourceIndex));
		}
	}

	internal sealed class ByteToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The byte is taken as a character code, so 65 becomes 'A'; every value 0..255 is a
			// valid char, so nothing can overflow.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening, so nothing is lost: 200 becomes 200m exactly, and a null field becomes 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Every byte has an exact double, so 255 arrives as 255.0; a null field writes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact as well, since float represents every whole number up to 255 without rounding;
			// null writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The whole byte range 0..255 fits in a short, so Convert.ToInt16 cannot overflow on
			// this path.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening to int, so 200 stays 200; a null field becomes 0, the same as a stored 0.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening to long with no range check needed; 0L is written both for a stored 0 and
			// for a null field.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Plain decimal digits with no padding: 7 gives "7" and 200 gives "200". A null field
			// is written as null, not as "0".
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// null stays null; 0 gives false and any other byte, 3 for example, gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The byte? cast lifts the value so the conditional has one type; a stored 0 now stays
			// 0 and is no longer confused with null.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)source.GetByte(sourceObject, sourceIndex));
		}
	}

	internal sealed class ByteToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Character-code reading: 97 gives 'a' and 0 gives the NUL character, while a null
			// field stays null.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// null stays null; otherwise the exact decimal value of the byte, 255 giving 255m.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// null stays null; otherwise the byte widened exactly, 12 giving 12.0.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// null stays null; otherwise an exact float, since every byte value has one.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Always fits: a byte of 255 becomes the short 255, and a null field stays null.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the byte is widened to int with no possible
			// overflow.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ByteToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the byte is widened to long, 128 giving 128L.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Uses the UTF-16 code as the number, so 'A' gives 65. A code above 255, such as 'Ж'
			// at 1046, throws OverflowException; a null field writes 0.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Copies the char unchanged. A null field becomes default(char), the NUL character
			// with code 0.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : source.GetChar(sourceObject, sourceIndex));
		}
	}

	internal sealed class CharToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Convert.ToInt16(char) takes the character code, 'A' giving 65; a code above 32767
			// does not fit a short and throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The code unit widened to int: 'A' gives 65, and every char in 0..65535 fits, so this
			// never overflows.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// As the int reader, widened further to long; 'z' gives 122 and a null field gives 0.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Produces a one-character string, 'x' giving "x". A null field gives null, not an
			// empty string.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise 'A' gives 65, and a code above 255 throws
			// OverflowException.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The char? cast exists only so both conditional arms share a type; the character
			// itself passes unchanged.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)source.GetChar(sourceObject, sourceIndex));
		}
	}

	internal sealed class CharToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; a code above 32767 does not fit a short and throws
			// OverflowException.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the character code, '0' giving 48.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class CharToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the character code as a long, 'a' giving 97.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Copies the value unchanged. A null field becomes default(DateTime), the same value
			// as DateTime.MinValue, so a stored minimum and a missing value look alike afterwards.
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : source.GetDateTime(sourceObject, sourceIndex));
		}
	}

	internal sealed class DateTimeToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Convert.ToString(DateTime) formats with the current culture, so the same moment can
			// produce different text under different regional settings. A null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; any stored value, DateTime.MinValue included, passes
			// through as a present value.
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)source.GetDateTime(sourceObject, sourceIndex));
		}
	}

	internal sealed class DateTimeToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DateTimeToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero counts as true, so 0.5m gives true while 0m or 0.00m gives false; a null
			// field also gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds to the nearest whole number with halves going to the even neighbour: 2.5m
			// gives 2, 3.5m gives 4. A result outside 0..255, such as 256m or -1m, throws
			// OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Copies the value with its scale intact, so 1.50m stays 1.50m; a null field becomes
			// 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : source.GetDecimal(sourceObject, sourceIndex));
		}
	}

	internal sealed class DecimalToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Can lose precision: decimal carries 28 to 29 significant digits and double about 15
			// to 17, so long fractions come out rounded.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Narrower still than double: float keeps about 7 significant digits, so a value such
			// as 123456.789m arrives rounded.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds halves to even, 1.5m giving 2 and -2.5m giving -2; a result outside
			// -32768..32767 throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Halves go to the even neighbour, so 0.5m gives 0 and 1.5m gives 2; a result outside
			// the int range throws OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded as in the int reader but into 64 bits; 2.5m gives 2L and a null field gives
			// 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Keeps the stored scale and uses the current culture's separator, so 1.50m gives
			// "1.50", or "1,50" under a culture with a decimal comma. A null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; any non-zero value, even 0.001m, gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a byte, 254.5m giving
			// 254, with OverflowException past 255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The decimal? cast only aligns the conditional's arms; both value and scale pass
			// unchanged.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)source.GetDecimal(sourceObject, sourceIndex));
		}
	}

	internal sealed class DecimalToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest double, which can drop digits beyond
			// about 15 significant ones.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest float, with about 7 significant
			// digits kept.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even, 2.5m giving 2, and a result
			// outside the short range throws OverflowException.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into an int, -0.5m giving 0.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DecimalToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a long, 3.5m giving 4.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero counts as true. NaN also gives true, because NaN never compares equal to 0;
			// a null field gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds half to even before the range check: 254.5 gives 254, while 255.5 rounds to
			// 256 and throws OverflowException, as NaN does.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Convert.ToDecimal(double) keeps at most 15 significant digits; NaN, the infinities
			// and values past decimal's range throw OverflowException.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Plain copy: NaN and the infinities pass unchanged, and a null field becomes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : source.GetDouble(sourceObject, sourceIndex));
		}
	}

	internal sealed class DoubleToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Narrowing with no range check, so 1e300 becomes float infinity instead of throwing,
			// and precision drops to about 7 digits.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds half to even, 2.5 giving 2; anything outside -32768..32767 after rounding,
			// and NaN, throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds half to even: 2.5 gives 2, 3.5 gives 4, -1.5 gives -2. NaN and values outside
			// the int range throw OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// As the int reader with a 64-bit range; 1e19 lies past it and throws
			// OverflowException.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture: 1.5 gives "1.5", or "1,5" where the decimal
			// separator is a comma. A null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise true for anything non-zero, NaN included.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into 0..255, with
			// OverflowException for anything else.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise at most 15 significant digits, and NaN or
			// infinity throws OverflowException.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The double? cast only gives both arms one type; NaN passes through as a present
			// value, not as null.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)source.GetDouble(sourceObject, sourceIndex));
		}
	}

	internal sealed class DoubleToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise narrowed with no range check, so very large
			// values become infinity.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a short, throwing
			// OverflowException out of range.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise 3.5 gives 4 and 4.5 also gives 4, halves going to
			// the even neighbour.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class DoubleToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a long, with NaN
			// throwing OverflowException.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero is true, so 0.25f gives true, and NaN gives true as well; a null field
			// gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The float is widened to double and rounded half to even, 1.5f giving 2; a result
			// outside 0..255 throws OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Convert.ToDecimal(float) keeps at most 7 significant digits, so 1.23456789f gives
			// 1.234568m; NaN and the infinities throw OverflowException.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening is exact for the stored float, but that value may differ from its decimal
			// spelling: 0.1f arrives as 0.100000001490116...
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds half to even, 6.5f giving 6; a value outside the short range, or NaN, throws
			// OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds half to even into an int: 2.5f gives 2 and -2.5f gives -2.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounds half to even into a long; NaN and the infinities throw OverflowException.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise any non-zero value, NaN included, gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into 0..255, with -1f or
			// 256f throwing OverflowException.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise up to 7 significant digits of the float reach the
			// decimal.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the widening is exact.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The float? cast only unifies the two arms; the value, NaN included, passes
			// unchanged.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)source.GetFloat(sourceObject, sourceIndex));
		}
	}

	internal sealed class FloatToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a short, 0.5f giving 0.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into an int, 1.5f giving 2.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class FloatToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a long, with NaN
			// throwing OverflowException.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero is true, negatives included: -1 gives true, 0 gives false, and a null field
			// gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Only 0..255 fit a byte: 200 gives 200, while -1 or 300 throws OverflowException
			// rather than wrapping.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Read as a character code, 65 giving 'A'; a negative value throws OverflowException.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening, so -7 gives -7m; a null field gives 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening to double; a null field becomes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact, because every 16-bit value fits in a float's 24-bit significand.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Plain copy; a null field becomes 0, the same as a stored 0.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : source.GetInt16(sourceObject, sourceIndex));
		}
	}

	internal sealed class ShortToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening, so no range check can fail; -32768 stays -32768.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening to long, exact for every short.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture, 12 giving "12"; a null field stays null instead
			// of becoming "0".
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise any non-zero value, -3 included, gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; values outside 0..255, negatives included, throw
			// OverflowException.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise 97 gives 'a', and negatives throw
			// OverflowException.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value, -5 giving -5m.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact double value.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact float value, every short being
			// representable.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The short? cast only unifies the arms; a stored 0 stays 0, distinct from null.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)source.GetInt16(sourceObject, sourceIndex));
		}
	}

	internal sealed class ShortToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the short is widened to int.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class ShortToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the short is widened to long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero is true: 1 and -1 both give true, 0 gives false, and a null field gives
			// false as well.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing: 255 fits, while 256 or -1 throws OverflowException rather than
			// wrapping to 0 or 255.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Read as a character code in 0..65535, 8364 giving '€'; a negative value or 70000
			// throws OverflowException.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact, since every int has an exact decimal; a null field gives 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact, since every int fits in a double's 53-bit significand.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Can round: float holds 24 bits of significand, so 16777217 comes out as 16777216f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing: 32767 fits, while 40000 throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Plain copy; a null field becomes 0, so a missing value and a stored 0 both read back
			// as 0.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : source.GetInt32(sourceObject, sourceIndex));
		}
	}

	internal sealed class IntToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widening to long, exact for every int.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture, 42 giving "42"; a null field stays null instead
			// of becoming "0".
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise any non-zero int gives true and 0 gives false.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise only 0..255 fit, and 300 throws
			// OverflowException.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a code in 0..65535, 65 giving 'A', with
			// OverflowException outside that range.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact double value.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; large values may round, 16777217 becoming 16777216f.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to -32768..32767, 40000
			// throwing OverflowException.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class IntToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The int? cast only unifies the conditional's arms; the value passes unchanged.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)source.GetInt32(sourceObject, sourceIndex));
		}
	}

	internal sealed class IntToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the int is widened to long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero is true, 5000000000 included; 0 and a null field give false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to 0..255; 1000 throws OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Read as a character code; a value outside 0..65535 throws OverflowException.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Can round heavily: float keeps 24 bits of significand, so 16777217 becomes
			// 16777216f, and larger longs lose more.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to -32768..32767; -40000 throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing: 3000000000 lies past the int range and throws OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Plain copy; a null field becomes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : source.GetInt64(sourceObject, sourceIndex));
		}
	}

	internal sealed class LongToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture, 9000000000 giving "9000000000"; a null field
			// stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise any non-zero long gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to 0..255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a code in 0..65535, with OverflowException beyond
			// it.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value, since decimal holds
			// every long.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; longs above 9007199254740992 may round to the nearest
			// representable double.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded to a float's 24-bit significand.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to an int, 3000000000
			// throwing OverflowException.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class LongToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The long? cast only lets both arms share a type; the value is not changed.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)source.GetInt64(sourceObject, sourceIndex));
		}
	}

	internal sealed class StringToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Parsed as a float under the current culture; text that is not a number throws
			// FormatException, and a null field gives 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Parsed as a whole number: "12" gives 12, "1.2" throws FormatException and "40000"
			// throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Surrounding spaces and a leading sign are accepted, so " -42 " gives -42; "4.2"
			// throws FormatException and "3000000000" throws OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Parsed as a 64-bit whole number; an empty string throws FormatException, and a null
			// field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The text is copied as read, with no trimming or change of case; a null field is
			// written as null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : source.GetString(sourceObject, sourceIndex));
		}
	}

	internal sealed class StringToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Accepts "true" or "false" in any letter case, with surrounding spaces allowed; "1",
			// "yes" or an empty string throws FormatException.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; "200" gives 200, while "256" or "-1" throws
			// OverflowException.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The string must hold exactly one character: "a" gives 'a', while "ab" or an empty
			// string throws FormatException.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Parsed under the current culture's date conventions, so the same text can read as a
			// different day, or fail with FormatException, under other regional settings.
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Parsed as a decimal under the current culture and keeps the written scale, so "1.50"
			// gives 1.50m where the separator is a dot.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise parsed under the current culture, with
			// FormatException for text that is not a number.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise parsed as a float under the current culture.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a whole number in -32768..32767, "40000" throwing
			// OverflowException.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise an int, "007" giving 7 while "7.0" throws
			// FormatException.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class StringToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a 64-bit whole number, "-12" giving -12.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetString(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// IsNull has already ruled out null, so .Value expects a value; should the two
			// disagree, .Value throws InvalidOperationException.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : source.GetNullableBoolean(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableBoolToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The bool? is boxed into Convert.ToByte(object); a present value boxes as a plain
			// bool, so true still gives 1 and false 0.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Boxed as a plain bool, so true gives 1m and false 0m; a null field gives 0m too.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true gives 1.0; false and a null field both give 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true gives 1f; false and a null field both give 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true gives 1 as a short; false and a null field give 0.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true gives 1, while false and a null field give the same 0.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// true gives 1L; false and a null field give 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present value formats as "True" or "False"; a null field stays null rather than
			// becoming an empty string.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull call here: the getter's result, null included, goes straight to the
			// setter, so null is carried only if GetNullableBoolean returns null for that field.
			dest.SetNullableBoolean(destObject, destIndex, source.GetNullableBoolean(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableBoolToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; true gives 1 and false 0.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Three results: null, 0m for false or 1m for true.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Three results: null, 0.0 for false or 1.0 for true.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Three results: null, 0f for false or 1f for true.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise 1 or 0 as 16-bit values.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise 1 for true and 0 for false.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableBoolToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise 1L for true and 0L for false.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableBoolean(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present byte is boxed and tested for non-zero, 4 giving true and 0 false; a null
			// field also gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value once IsNull has ruled out null; a null field writes 0.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : source.GetNullableByte(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableByteToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The boxed byte is read as a character code, 66 giving 'B'; a null field writes the
			// NUL character.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening, 255 giving 255m; a null field writes 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening; a null field writes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening; a null field writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Every byte fits a short; a null field writes 0.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Every byte fits an int; a null field writes 0.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Every byte fits a long; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present byte formats as plain digits, 9 giving "9"; a null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; 0 gives false and any other byte gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull check: GetNullableByte's result goes to the setter as is, so the null case
			// rests on that getter returning null.
			dest.SetNullableByte(destObject, destIndex, source.GetNullableByte(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableByteToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a character code, 48 giving '0'.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact double value.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact float value.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; every byte fits a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; every byte fits an int.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableByteToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; every byte fits a long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableByte(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The boxed char's code must fit a byte: 'A' gives 65, and codes above 255 throw
			// OverflowException; a null field writes 0.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value after the IsNull test; a null field writes the NUL character.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : source.GetNullableChar(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableCharToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The character code as a short; codes above 32767 throw OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The character code as an int, 'A' giving 65; every char fits.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The character code as a long; a null field writes 0, the same number the NUL
			// character gives.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise codes above 255 throw OverflowException and 'A'
			// gives 65.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: whatever GetNullableChar returns, null or a character, is written
			// unchanged.
			dest.SetNullableChar(destObject, destIndex, source.GetNullableChar(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableCharToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise codes above 32767 throw OverflowException.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the code as an int, 'a' giving 97.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableCharToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the code as a long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableChar(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present value is boxed and formatted under the current culture, as in
			// DateTimeToStringConverter; a null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: the nullable value from GetNullableDateTime is written unchanged,
			// null included.
			dest.SetNullableDateTime(destObject, destIndex, source.GetNullableDateTime(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableDateTimeToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDateTimeToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableDateTime(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present value is boxed and tested for non-zero, 0.01m giving true; a null field
			// gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Boxed, then rounded half to even into 0..255; 255.5m rounds to 256 and throws
			// OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value after the IsNull test; a null field writes 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : source.GetNullableDecimal(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableDecimalToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The nearest double to the decimal, about 15 to 17 significant digits; a null field
			// writes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// The nearest float, about 7 significant digits; a null field writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into a short, -1.5m giving -2; a null field writes 0.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into an int; a result out of range throws OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into a long; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted with its scale under the current culture, 2.00m giving "2.00"; a null
			// field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise non-zero gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even and checked against 0..255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: the getter's decimal? passes straight to the setter, scale and null
			// alike.
			dest.SetNullableDecimal(destObject, destIndex, source.GetNullableDecimal(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableDecimalToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest double.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest float.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into an int, 2.5m giving 2.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDecimalToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableDecimal(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present value is tested for non-zero, NaN counting as true; a null field gives
			// false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even, 0.5 giving 0; a result outside 0..255, or NaN, throws
			// OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// At most 15 significant digits are kept, and NaN or infinity throws
			// OverflowException; a null field writes 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value after the IsNull test; NaN passes as a value.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : source.GetNullableDouble(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableDoubleToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Narrowed with no range check, so a huge value becomes infinity; a null field writes
			// 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into a short; NaN throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into an int, 2.5 giving 2 and 3.5 giving 4.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into a long; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture, 0.5 giving "0.5" or "0,5"; a null field stays
			// null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise non-zero, NaN included, gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise checked rounding into 0..255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise up to 15 significant digits, with NaN throwing
			// OverflowException.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: the getter's double? reaches the setter unchanged, NaN and null
			// alike.
			dest.SetNullableDouble(destObject, destIndex, source.GetNullableDouble(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableDoubleToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise narrowed with no range check.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into an int.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableDoubleToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableDouble(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present value is tested for non-zero, NaN counting as true; a null field gives
			// false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even, 2.5f giving 2; a result outside 0..255 throws
			// OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Up to 7 significant digits reach the decimal; NaN or infinity throws
			// OverflowException.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening of the stored float, so 0.1f arrives as slightly more than 0.1.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value after the IsNull test; a null field writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : source.GetNullableFloat(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableFloatToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into a short, 4.5f giving 4.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into an int; NaN throws OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded half to even into a long; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture; a null field stays null instead of becoming an
			// empty string.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise non-zero gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise checked rounding into 0..255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise up to 7 significant digits.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the widening is exact.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: GetNullableFloat's result, null or a value, is written unchanged.
			dest.SetNullableFloat(destObject, destIndex, source.GetNullableFloat(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableFloatToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into an int.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableFloatToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise rounded half to even into a long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableFloat(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A present value is tested for non-zero, -2 giving true; a null field gives false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to 0..255; -1 or 300 throws OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Read as a character code, 65 giving 'A'; a negative value throws OverflowException.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening, -9 giving -9m; a null field writes 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening; a null field writes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening; a null field writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value once IsNull has ruled out null; a null field writes 0.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : source.GetNullableInt16(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableShortToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widened to int; a null field writes 0.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widened to long; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture, 12 giving "12"; a null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise non-zero gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise only 0..255 fit.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise negatives throw OverflowException.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact double value.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact float value.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: the getter's short? goes straight to the setter, null included.
			dest.SetNullableInt16(destObject, destIndex, source.GetNullableInt16(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableShortToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise widened to int.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableShortToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise widened to long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableInt16(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero gives true; 0 and a null field give false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing; 256 or -1 throws OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A character code in 0..65535, 65 giving 'A'; a value outside that range throws
			// OverflowException.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact widening; a null field writes 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// May round beyond 16777216, so 16777217 gives 16777216f; a null field writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to a short; 40000 throws OverflowException.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value after IsNull; a null field writes 0.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : source.GetNullableInt32(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableIntToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Widened to long; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : Convert.ToInt64(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture, 42 giving "42"; a null field stays null.
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise non-zero gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to 0..255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a character code in 0..65535.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact double value.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest float, 16777217 giving 16777216f.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableIntToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: the int? from the getter is written as is, null included.
			dest.SetNullableInt32(destObject, destIndex, source.GetNullableInt32(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableIntToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise widened to long.
			dest.SetNullableInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (long?)Convert.ToInt64(source.GetNullableInt32(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Non-zero gives true; 0 and a null field give false.
			dest.SetBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(bool) : Convert.ToBoolean(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to 0..255; 1000 throws OverflowException.
			dest.SetByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(byte) : Convert.ToByte(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A character code in 0..65535; a value outside that range throws OverflowException.
			dest.SetChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(char) : Convert.ToChar(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(DateTime) : Convert.ToDateTime(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Exact, since decimal holds every long; a null field writes 0m.
			dest.SetDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(decimal) : Convert.ToDecimal(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Values above 9007199254740992 may round to the nearest double; a null field writes
			// 0.0.
			dest.SetDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(double) : Convert.ToDouble(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Rounded to a float's 24-bit significand; a null field writes 0f.
			dest.SetFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(float) : Convert.ToSingle(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to -32768..32767.
			dest.SetInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(short) : Convert.ToInt16(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Checked narrowing to an int; 3000000000 throws OverflowException.
			dest.SetInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(int) : Convert.ToInt32(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Unwraps with .Value after the IsNull test; a null field writes 0L.
			dest.SetInt64(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(long) : source.GetNullableInt64(sourceObject, sourceIndex).Value);
		}
	}

	internal sealed class NullableLongToStringConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Formatted under the current culture; a null field stays null instead of becoming
			// "0".
			dest.SetString(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : Convert.ToString(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableBoolConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise non-zero gives true.
			dest.SetNullableBoolean(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (bool?)Convert.ToBoolean(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableByteConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to 0..255.
			dest.SetNullableByte(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (byte?)Convert.ToByte(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableCharConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a character code in 0..65535.
			dest.SetNullableChar(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (char?)Convert.ToChar(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableDateTimeConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			dest.SetNullableDateTime(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (DateTime?)Convert.ToDateTime(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableDecimalConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the exact decimal value.
			dest.SetNullableDecimal(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (decimal?)Convert.ToDecimal(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableDoubleConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest double.
			dest.SetNullableDouble(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (double?)Convert.ToDouble(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableFloatConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise the nearest float.
			dest.SetNullableFloat(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (float?)Convert.ToSingle(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableShortConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to a short.
			dest.SetNullableInt16(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (short?)Convert.ToInt16(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableIntConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// A null field stays null; otherwise a checked narrowing to an int.
			dest.SetNullableInt32(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? null : (int?)Convert.ToInt32(source.GetNullableInt64(sourceObject, sourceIndex)));
		}
	}

	internal sealed class NullableLongToNullableLongConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: the getter's long? passes to the setter unchanged, null included.
			dest.SetNullableInt64(destObject, destIndex, source.GetNullableInt64(sourceObject, sourceIndex));
		}
	}

	internal sealed class GuidToGuidConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// Copies the Guid; a null field becomes default(Guid), so afterwards a missing value
			// and a stored default Guid look the same.
			dest.SetGuid(destObject, destIndex, source.IsNull(sourceObject, sourceIndex) ? default(Guid) : source.GetGuid(sourceObject, sourceIndex));
		}
	}

	internal sealed class NullableGuidToNullableGuidConverter : LookupValue
	{
		public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex)
		{
			// No IsNull test: GetNullableGuid's result, null included, is written unchanged.
			dest.SetNullableGuid(destObject, destIndex, source.GetNullableGuid(sourceObject, sourceIndex));
		}
	}
}
