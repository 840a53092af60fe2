/*
 * Builds a fixed lookup table that maps an ordered pair of types, wrapped in a TypePairKey, to one
 * converter object for that pair. The static constructor fills the table once, before
 * MapValueReaders is first used. Eleven plain types (bool, byte, char, DateTime, decimal, double,
 * float, short, int, long, string) and the nullable forms of the ten value types each appear as a
 * first type against all twenty-one as a second type. That gives 441 keys, plus two Guid identity
 * pairs, for 443 entries. Readers of the table get each entry back typed as object.
 */
using System;
using System.Collections.Generic;

internal sealed partial class MapValueReaders
{
	/// <summary>
	/// The runtime runs a static constructor once, before any static member of MapValueReaders is
	/// touched or an instance is created, so the table is complete before anything can read it. If
	/// any Add below throws, the type initializer fails and every later access to MapValueReaders
	/// throws TypeInitializationException. One bad registration therefore disables the whole class,
	/// not just its own pair.
	/// </summary>
	static MapValueReaders()
	{
		// The capacity of 445 is above the 443 entries added below, so the dictionary never has to
		// grow and rehash while this constructor fills it. Two more pairs would still fit; beyond
		// that, the dictionary resizes on its own. Values are stored as object, so the converter
		// classes need no shared base type to sit in one table, and each lookup result has to be
		// cast by whoever uses it.
		entries = new Dictionary<TypePairKey, object>(445);
		// Entries are grouped by the key's first type. Within every group, the second type runs
		// bool, byte, char, DateTime, decimal, double, float, short, int, long, string, then the
		// nullable forms of the ten value types in the same order. Dictionary lookup ignores
		// insertion order, so this layout only keeps every block at 21 Adds and makes a gap or
		// repeat easy to spot. The bool block holds entries 1 to 21. Each block also contains its
		// identity pair, here (bool, bool), so 21 of the 443 entries map a type to itself, and the
		// two Guid entries add two more.
		entries.Add(new TypePairKey(typeof(bool), typeof(bool)), new MapValueReaders.BoolToBoolConverter());
		// Dictionary.Add throws ArgumentException when a key equal to one already present is
		// added. Pasting a line twice, or copying a block without changing its first type,
		// therefore stops the static constructor rather than silently replacing the earlier
		// converter.
		entries.Add(new TypePairKey(typeof(bool), typeof(byte)), new MapValueReaders.BoolToByteConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(char)), new MapValueReaders.BoolToCharConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(DateTime)), new MapValueReaders.BoolToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(decimal)), new MapValueReaders.BoolToDecimalConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(double)), new MapValueReaders.BoolToDoubleConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(float)), new MapValueReaders.BoolToFloatConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(short)), new MapValueReaders.BoolToShortConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(int)), new MapValueReaders.BoolToIntConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(long)), new MapValueReaders.BoolToLongConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(string)), new MapValueReaders.BoolToStringConverter());
		// From here on the second type is nullable. typeof(bool?) is Nullable<bool>, a different
		// Type object from typeof(bool), so (bool, bool?) is its own key and does not collide with
		// (bool, bool). A lookup must pass the nullable Type itself. Calling GetType() on a boxed
		// non-null bool? yields typeof(bool), never typeof(bool?).
		entries.Add(new TypePairKey(typeof(bool), typeof(bool?)), new MapValueReaders.BoolToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(byte?)), new MapValueReaders.BoolToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(char?)), new MapValueReaders.BoolToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(DateTime?)), new MapValueReaders.BoolToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(decimal?)), new MapValueReaders.BoolToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(double?)), new MapValueReaders.BoolToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(float?)), new MapValueReaders.BoolToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(short?)), new MapValueReaders.BoolToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(int?)), new MapValueReaders.BoolToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(bool), typeof(long?)), new MapValueReaders.BoolToNullableLongConverter());
		// The byte block holds entries 22 to 42. byte is System.Byte, the unsigned 8-bit type, so
		// a key built with typeof(Byte) is the same key. sbyte, ushort, uint and ulong do not
		// appear as first or second types anywhere in this table. Each Add creates a new converter
		// object that the static table keeps, so every lookup of one pair returns the same object.
		entries.Add(new TypePairKey(typeof(byte), typeof(bool)), new MapValueReaders.BooleanFromByteReader());
		entries.Add(new TypePairKey(typeof(byte), typeof(byte)), new MapValueReaders.ByteFromByteReader());
		entries.Add(new TypePairKey(typeof(byte), typeof(char)), new MapValueReaders.ByteToCharConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(DateTime)), new MapValueReaders.ByteToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(decimal)), new MapValueReaders.ByteToDecimalConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(double)), new MapValueReaders.ByteToDoubleConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(float)), new MapValueReaders.ByteToFloatConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(short)), new MapValueReaders.ByteToShortConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(int)), new MapValueReaders.ByteToIntConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(long)), new MapValueReaders.ByteToLongConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(string)), new MapValueReaders.ByteToStringConverter());
		// The nullable half of the byte block holds entries 33 to 42. (byte, byte?) here and
		// (byte, byte) above are separate keys with separate converter classes, so changing one
		// does not affect the other.
		entries.Add(new TypePairKey(typeof(byte), typeof(bool?)), new MapValueReaders.ByteToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(byte?)), new MapValueReaders.ByteToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(char?)), new MapValueReaders.ByteToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(DateTime?)), new MapValueReaders.ByteToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(decimal?)), new MapValueReaders.ByteToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(double?)), new MapValueReaders.ByteToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(float?)), new MapValueReaders.ByteToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(short?)), new MapValueReaders.ByteToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(int?)), new MapValueReaders.ByteToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(byte), typeof(long?)), new MapValueReaders.ByteToNullableLongConverter());
		// The char block holds entries 43 to 63. char is System.Char, so typeof(Char) resolves to
		// these same keys. (char, string) and (string, char) are distinct ordered pairs, and both
		// are registered, each with its own class. The pair's order inside TypePairKey is
		// therefore significant wherever the key is built.
		entries.Add(new TypePairKey(typeof(char), typeof(bool)), new MapValueReaders.CharToBoolConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(byte)), new MapValueReaders.CharToByteConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(char)), new MapValueReaders.CharToCharConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(DateTime)), new MapValueReaders.CharToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(decimal)), new MapValueReaders.CharToDecimalConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(double)), new MapValueReaders.CharToDoubleConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(float)), new MapValueReaders.CharToFloatConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(short)), new MapValueReaders.CharToShortConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(int)), new MapValueReaders.CharToIntConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(long)), new MapValueReaders.CharToLongConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(string)), new MapValueReaders.CharToStringConverter());
		// The nullable half of the char block holds entries 54 to 63. Its converter classes follow
		// the naming pattern used for bool and byte. The key alone decides which object a lookup
		// returns.
		entries.Add(new TypePairKey(typeof(char), typeof(bool?)), new MapValueReaders.CharToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(byte?)), new MapValueReaders.CharToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(char?)), new MapValueReaders.CharToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(DateTime?)), new MapValueReaders.CharToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(decimal?)), new MapValueReaders.CharToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(double?)), new MapValueReaders.CharToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(float?)), new MapValueReaders.CharToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(short?)), new MapValueReaders.CharToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(int?)), new MapValueReaders.CharToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(char), typeof(long?)), new MapValueReaders.CharToNullableLongConverter());
		// The DateTime block holds entries 64 to 84. DateTime is a struct, so it has a separate
		// Nullable<DateTime> key just like the numeric types. DateTimeOffset and TimeSpan have no
		// keys at all here. The int and long entries in this block use classes named differently
		// from their neighbours; lookup does not depend on class names.
		entries.Add(new TypePairKey(typeof(DateTime), typeof(bool)), new MapValueReaders.DateTimeToBoolConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(byte)), new MapValueReaders.DateTimeToByteConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(char)), new MapValueReaders.DateTimeToCharConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(DateTime)), new MapValueReaders.DateTimeToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(decimal)), new MapValueReaders.DateTimeToDecimalConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(double)), new MapValueReaders.DateTimeToDoubleConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(float)), new MapValueReaders.DateTimeToFloatConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(short)), new MapValueReaders.DateTimeToShortConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(int)), new MapValueReaders.DateTimeToInt32Reader());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(long)), new MapValueReaders.DateTimeToInt64Reader());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(string)), new MapValueReaders.DateTimeToStringConverter());
		// The nullable half of the DateTime block holds entries 75 to 84. It includes (DateTime,
		// DateTime?), one of the ten pairs in the table that go from a value type to its own
		// nullable form.
		entries.Add(new TypePairKey(typeof(DateTime), typeof(bool?)), new MapValueReaders.DateTimeToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(byte?)), new MapValueReaders.DateTimeToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(char?)), new MapValueReaders.DateTimeToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(DateTime?)), new MapValueReaders.DateTimeToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(decimal?)), new MapValueReaders.DateTimeToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(double?)), new MapValueReaders.DateTimeToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(float?)), new MapValueReaders.DateTimeToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(short?)), new MapValueReaders.DateTimeToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(int?)), new MapValueReaders.DateTimeToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(DateTime), typeof(long?)), new MapValueReaders.DateTimeToNullableLongConverter());
		// The decimal block holds entries 85 to 105. decimal is System.Decimal, so typeof(Decimal)
		// builds the same key. Several entries in this block use class names without a Reader or
		// Converter suffix, which has no effect on how they are stored or found.
		entries.Add(new TypePairKey(typeof(decimal), typeof(bool)), new MapValueReaders.BooleanFromDecimal());
		entries.Add(new TypePairKey(typeof(decimal), typeof(byte)), new MapValueReaders.ByteFromDecimal());
		entries.Add(new TypePairKey(typeof(decimal), typeof(char)), new MapValueReaders.CharFromDecimal());
		entries.Add(new TypePairKey(typeof(decimal), typeof(DateTime)), new MapValueReaders.DateTimeFromDecimal());
		entries.Add(new TypePairKey(typeof(decimal), typeof(decimal)), new MapValueReaders.DecimalFromDecimal());
		entries.Add(new TypePairKey(typeof(decimal), typeof(double)), new MapValueReaders.DecimalToDoubleConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(float)), new MapValueReaders.DecimalToFloatConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(short)), new MapValueReaders.DecimalToShortConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(int)), new MapValueReaders.DecimalToIntConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(long)), new MapValueReaders.DecimalToLongConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(string)), new MapValueReaders.DecimalToStringConverter());
		// The nullable half of the decimal block holds entries 96 to 105, ending with (decimal,
		// long?). Together with (decimal, decimal) above, decimal has both an identity entry and
		// an entry into its own nullable form.
		entries.Add(new TypePairKey(typeof(decimal), typeof(bool?)), new MapValueReaders.DecimalToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(byte?)), new MapValueReaders.DecimalToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(char?)), new MapValueReaders.DecimalToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(DateTime?)), new MapValueReaders.DecimalToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(decimal?)), new MapValueReaders.DecimalToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(double?)), new MapValueReaders.DecimalToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(float?)), new MapValueReaders.DecimalToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(short?)), new MapValueReaders.DecimalToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(int?)), new MapValueReaders.DecimalToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(decimal), typeof(long?)), new MapValueReaders.DecimalToNullableLongConverter());
		// The double block holds entries 106 to 126. double is System.Double. float, registered
		// separately below, is System.Single, so typeof(double) and typeof(float) never share a
		// key even though both are floating point.
		entries.Add(new TypePairKey(typeof(double), typeof(bool)), new MapValueReaders.BooleanFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double), typeof(byte)), new MapValueReaders.ByteFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double), typeof(char)), new MapValueReaders.CharFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double), typeof(DateTime)), new MapValueReaders.DateTimeFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double), typeof(decimal)), new MapValueReaders.DecimalFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double), typeof(double)), new MapValueReaders.DoubleToDoubleConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(float)), new MapValueReaders.DoubleToFloatConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(short)), new MapValueReaders.DoubleToShortConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(int)), new MapValueReaders.DoubleToIntConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(long)), new MapValueReaders.DoubleToLongConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(string)), new MapValueReaders.DoubleToStringConverter());
		// The nullable half of the double block holds entries 117 to 126. (double, double?) is
		// registered here, while the reverse pair (double?, double) belongs to the double? block
		// further down.
		entries.Add(new TypePairKey(typeof(double), typeof(bool?)), new MapValueReaders.DoubleToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(byte?)), new MapValueReaders.DoubleToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(char?)), new MapValueReaders.DoubleToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(DateTime?)), new MapValueReaders.DoubleToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(decimal?)), new MapValueReaders.DoubleToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(double?)), new MapValueReaders.DoubleToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(float?)), new MapValueReaders.DoubleToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(short?)), new MapValueReaders.DoubleToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(int?)), new MapValueReaders.DoubleToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(double), typeof(long?)), new MapValueReaders.DoubleToNullableLongConverter());
		// The float block holds entries 127 to 147. float is System.Single, so a key built from
		// typeof(Single) lands here. The short entry in this block uses a class named in the Int16
		// style; the other numeric targets use Converter-suffixed names.
		entries.Add(new TypePairKey(typeof(float), typeof(bool)), new MapValueReaders.FloatToBoolConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(byte)), new MapValueReaders.FloatToByteConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(char)), new MapValueReaders.FloatToCharConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(DateTime)), new MapValueReaders.FloatToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(decimal)), new MapValueReaders.FloatToDecimalConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(double)), new MapValueReaders.FloatToDoubleConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(float)), new MapValueReaders.FloatToFloatConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(short)), new MapValueReaders.FloatToInt16Reader());
		entries.Add(new TypePairKey(typeof(float), typeof(int)), new MapValueReaders.FloatToIntConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(long)), new MapValueReaders.FloatToLongConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(string)), new MapValueReaders.FloatToStringConverter());
		// The nullable half of the float block holds entries 138 to 147, covering every nullable
		// second type from bool? to long?.
		entries.Add(new TypePairKey(typeof(float), typeof(bool?)), new MapValueReaders.FloatToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(byte?)), new MapValueReaders.FloatToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(char?)), new MapValueReaders.FloatToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(DateTime?)), new MapValueReaders.FloatToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(decimal?)), new MapValueReaders.FloatToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(double?)), new MapValueReaders.FloatToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(float?)), new MapValueReaders.FloatToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(short?)), new MapValueReaders.FloatToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(int?)), new MapValueReaders.FloatToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(float), typeof(long?)), new MapValueReaders.FloatToNullableLongConverter());
		// The short block holds entries 148 to 168. short is System.Int16, so typeof(Int16) and
		// typeof(short) are the same Type and produce the same key. From the float entry onward,
		// this block switches to classes named after the target with a From-Int16 style.
		entries.Add(new TypePairKey(typeof(short), typeof(bool)), new MapValueReaders.ShortToBoolConverter());
		entries.Add(new TypePairKey(typeof(short), typeof(byte)), new MapValueReaders.ShortToByteConverter());
		entries.Add(new TypePairKey(typeof(short), typeof(char)), new MapValueReaders.ShortToCharConverter());
		entries.Add(new TypePairKey(typeof(short), typeof(DateTime)), new MapValueReaders.ShortToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(short), typeof(decimal)), new MapValueReaders.ShortToDecimalConverter());
		entries.Add(new TypePairKey(typeof(short), typeof(double)), new MapValueReaders.ShortToDoubleConverter());
		entries.Add(new TypePairKey(typeof(short), typeof(float)), new MapValueReaders.FloatFromInt16());
		entries.Add(new TypePairKey(typeof(short), typeof(short)), new MapValueReaders.ShortFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(int)), new MapValueReaders.IntFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(long)), new MapValueReaders.LongFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(string)), new MapValueReaders.ShortToStringConverter());
		// The nullable half of the short block holds entries 159 to 168. Its last seven classes
		// are named as Nullable-target-FromInt16, while the first three end in Reader. Both kinds
		// are stored the same way.
		entries.Add(new TypePairKey(typeof(short), typeof(bool?)), new MapValueReaders.NullableBoolFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(byte?)), new MapValueReaders.NullableByteFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(char?)), new MapValueReaders.NullableCharFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(DateTime?)), new MapValueReaders.NullableDateTimeFromInt16Reader());
		entries.Add(new TypePairKey(typeof(short), typeof(decimal?)), new MapValueReaders.NullableDecimalFromInt16());
		entries.Add(new TypePairKey(typeof(short), typeof(double?)), new MapValueReaders.NullableDoubleFromInt16());
		entries.Add(new TypePairKey(typeof(short), typeof(float?)), new MapValueReaders.NullableFloatFromInt16());
		entries.Add(new TypePairKey(typeof(short), typeof(short?)), new MapValueReaders.NullableShortFromInt16());
		entries.Add(new TypePairKey(typeof(short), typeof(int?)), new MapValueReaders.NullableIntFromInt16());
		entries.Add(new TypePairKey(typeof(short), typeof(long?)), new MapValueReaders.NullableLongFromInt16());
		// The int block holds entries 169 to 189. int is System.Int32, so typeof(Int32) maps to
		// these keys. (int, int) is the identity pair of this block and uses its own class, as
		// every identity pair does.
		entries.Add(new TypePairKey(typeof(int), typeof(bool)), new MapValueReaders.IntToBoolConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(byte)), new MapValueReaders.IntToByteConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(char)), new MapValueReaders.IntToCharConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(DateTime)), new MapValueReaders.IntToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(decimal)), new MapValueReaders.IntToDecimalConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(double)), new MapValueReaders.IntToDoubleConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(float)), new MapValueReaders.FloatFromIntReader());
		entries.Add(new TypePairKey(typeof(int), typeof(short)), new MapValueReaders.Int32ToInt16Reader());
		entries.Add(new TypePairKey(typeof(int), typeof(int)), new MapValueReaders.Int32Reader());
		entries.Add(new TypePairKey(typeof(int), typeof(long)), new MapValueReaders.Int32ToInt64Reader());
		entries.Add(new TypePairKey(typeof(int), typeof(string)), new MapValueReaders.IntToStringConverter());
		// The nullable half of the int block holds entries 180 to 189. The first four use
		// Int32-style names and the rest use Converter names. Each still sits under its own (int,
		// T?) key.
		entries.Add(new TypePairKey(typeof(int), typeof(bool?)), new MapValueReaders.Int32ToNullableBoolReader());
		entries.Add(new TypePairKey(typeof(int), typeof(byte?)), new MapValueReaders.Int32ToNullableByteReader());
		entries.Add(new TypePairKey(typeof(int), typeof(char?)), new MapValueReaders.Int32ToNullableCharReader());
		entries.Add(new TypePairKey(typeof(int), typeof(DateTime?)), new MapValueReaders.Int32ToNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(int), typeof(decimal?)), new MapValueReaders.IntToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(double?)), new MapValueReaders.IntToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(float?)), new MapValueReaders.IntToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(short?)), new MapValueReaders.IntToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(int?)), new MapValueReaders.IntToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(int), typeof(long?)), new MapValueReaders.IntToNullableLongConverter());
		// The long block holds entries 190 to 210. long is System.Int64, so typeof(Int64) builds
		// the same key. The block ends the value-type first types, after ten blocks of 21, at a
		// running total of 210.
		entries.Add(new TypePairKey(typeof(long), typeof(bool)), new MapValueReaders.BooleanFromInt64());
		entries.Add(new TypePairKey(typeof(long), typeof(byte)), new MapValueReaders.ByteFromInt64());
		entries.Add(new TypePairKey(typeof(long), typeof(char)), new MapValueReaders.CharFromInt64());
		entries.Add(new TypePairKey(typeof(long), typeof(DateTime)), new MapValueReaders.DateTimeFromInt64());
		entries.Add(new TypePairKey(typeof(long), typeof(decimal)), new MapValueReaders.DecimalFromInt64());
		entries.Add(new TypePairKey(typeof(long), typeof(double)), new MapValueReaders.DoubleFromInt64());
		entries.Add(new TypePairKey(typeof(long), typeof(float)), new MapValueReaders.LongToFloatConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(short)), new MapValueReaders.LongToShortConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(int)), new MapValueReaders.LongToIntConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(long)), new MapValueReaders.LongToLongConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(string)), new MapValueReaders.LongToStringConverter());
		// The nullable half of the long block holds entries 201 to 210. (long, long?) completes
		// the ten value-to-nullable pairs, one for each of the ten value types.
		entries.Add(new TypePairKey(typeof(long), typeof(bool?)), new MapValueReaders.LongToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(byte?)), new MapValueReaders.LongToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(char?)), new MapValueReaders.LongToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(DateTime?)), new MapValueReaders.LongToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(decimal?)), new MapValueReaders.LongToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(double?)), new MapValueReaders.LongToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(float?)), new MapValueReaders.LongToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(short?)), new MapValueReaders.LongToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(int?)), new MapValueReaders.LongToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(long), typeof(long?)), new MapValueReaders.LongToNullableLongConverter());
		// The string block holds entries 211 to 231. string is a reference type, and a nullable
		// annotation such as string? does not produce a different Type at runtime. That is why
		// typeof(string) appears once as a first type and once as a second type, with no nullable
		// twin. For example, a lookup of (string, int) finds the entry registered just below.
		entries.Add(new TypePairKey(typeof(string), typeof(bool)), new MapValueReaders.BoolReader());
		entries.Add(new TypePairKey(typeof(string), typeof(byte)), new MapValueReaders.ByteReader2());
		entries.Add(new TypePairKey(typeof(string), typeof(char)), new MapValueReaders.CharReader());
		entries.Add(new TypePairKey(typeof(string), typeof(DateTime)), new MapValueReaders.DateTimeReader());
		entries.Add(new TypePairKey(typeof(string), typeof(decimal)), new MapValueReaders.DecimalReader());
		entries.Add(new TypePairKey(typeof(string), typeof(double)), new MapValueReaders.StringToDoubleConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(float)), new MapValueReaders.StringToFloatConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(short)), new MapValueReaders.Int16FromStringReader());
		entries.Add(new TypePairKey(typeof(string), typeof(int)), new MapValueReaders.Int32FromStringReader());
		entries.Add(new TypePairKey(typeof(string), typeof(long)), new MapValueReaders.Int64FromStringReader());
		entries.Add(new TypePairKey(typeof(string), typeof(string)), new MapValueReaders.StringReader());
		// The nullable half of the string block holds entries 222 to 231. The first three use
		// Nullable-FromString names and the rest use StringToNullable names. Keys and storage are
		// the same for both kinds.
		entries.Add(new TypePairKey(typeof(string), typeof(bool?)), new MapValueReaders.NullableBooleanFromStringReader());
		entries.Add(new TypePairKey(typeof(string), typeof(byte?)), new MapValueReaders.NullableByteFromStringReader());
		entries.Add(new TypePairKey(typeof(string), typeof(char?)), new MapValueReaders.NullableCharFromStringReader());
		entries.Add(new TypePairKey(typeof(string), typeof(DateTime?)), new MapValueReaders.StringToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(decimal?)), new MapValueReaders.StringToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(double?)), new MapValueReaders.StringToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(float?)), new MapValueReaders.StringToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(short?)), new MapValueReaders.StringToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(int?)), new MapValueReaders.StringToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(string), typeof(long?)), new MapValueReaders.StringToNullableLongConverter());
		// The bool? block holds entries 232 to 252 and begins the ten blocks whose first type is
		// nullable. typeof(bool?) is Nullable<bool>, distinct from typeof(bool), so none of these
		// keys collide with the bool block above. (bool?, bool) is one of ten pairs from a
		// nullable type to its underlying type.
		entries.Add(new TypePairKey(typeof(bool?), typeof(bool)), new MapValueReaders.NullableBoolToBoolConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(byte)), new MapValueReaders.NullableBoolToByteConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(char)), new MapValueReaders.NullableBoolToCharConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(DateTime)), new MapValueReaders.NullableBoolToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(decimal)), new MapValueReaders.NullableBoolToDecimalConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(double)), new MapValueReaders.NullableBoolToDoubleConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(float)), new MapValueReaders.NullableBoolToFloatConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(short)), new MapValueReaders.NullableBoolToShortConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(int)), new MapValueReaders.NullableBoolToIntConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(long)), new MapValueReaders.NullableBoolToLongConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(string)), new MapValueReaders.NullableBoolToStringConverter());
		// The nullable half of the bool? block holds entries 243 to 252, starting with the
		// identity pair (bool?, bool?). Each nullable type has its own identity entry, separate
		// from that of its underlying type.
		entries.Add(new TypePairKey(typeof(bool?), typeof(bool?)), new MapValueReaders.NullableBoolToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(byte?)), new MapValueReaders.NullableBoolToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(char?)), new MapValueReaders.NullableBoolToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(DateTime?)), new MapValueReaders.NullableBoolToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(decimal?)), new MapValueReaders.NullableBoolToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(double?)), new MapValueReaders.NullableBoolToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(float?)), new MapValueReaders.NullableBoolToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(short?)), new MapValueReaders.NullableBoolToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(int?)), new MapValueReaders.NullableBoolToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(bool?), typeof(long?)), new MapValueReaders.NullableBoolToNullableLongConverter());
		// The byte? block holds entries 253 to 273. Its (byte?, bool) and (byte?, byte) entries
		// use classes distinct from the ones registered under byte as first type, so each first
		// type keeps its own set of objects.
		entries.Add(new TypePairKey(typeof(byte?), typeof(bool)), new MapValueReaders.BoolFromByteReader());
		entries.Add(new TypePairKey(typeof(byte?), typeof(byte)), new MapValueReaders.ByteReader());
		entries.Add(new TypePairKey(typeof(byte?), typeof(char)), new MapValueReaders.CharFromByteReader());
		entries.Add(new TypePairKey(typeof(byte?), typeof(DateTime)), new MapValueReaders.DateTimeFromByteReader());
		entries.Add(new TypePairKey(typeof(byte?), typeof(decimal)), new MapValueReaders.DecimalFromByteReader());
		entries.Add(new TypePairKey(typeof(byte?), typeof(double)), new MapValueReaders.DoubleFromByteReader());
		entries.Add(new TypePairKey(typeof(byte?), typeof(float)), new MapValueReaders.NullableByteToFloatConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(short)), new MapValueReaders.NullableByteToShortConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(int)), new MapValueReaders.IntFromNullableByte());
		entries.Add(new TypePairKey(typeof(byte?), typeof(long)), new MapValueReaders.LongFromNullableByte());
		entries.Add(new TypePairKey(typeof(byte?), typeof(string)), new MapValueReaders.NullableByteToStringConverter());
		// The nullable half of the byte? block holds entries 264 to 273, with (byte?, byte?) as
		// its identity pair.
		entries.Add(new TypePairKey(typeof(byte?), typeof(bool?)), new MapValueReaders.NullableBoolFromNullableByte());
		entries.Add(new TypePairKey(typeof(byte?), typeof(byte?)), new MapValueReaders.NullableByteFromNullableByte());
		entries.Add(new TypePairKey(typeof(byte?), typeof(char?)), new MapValueReaders.NullableByteToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(DateTime?)), new MapValueReaders.NullableByteToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(decimal?)), new MapValueReaders.NullableByteToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(double?)), new MapValueReaders.NullableByteToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(float?)), new MapValueReaders.NullableByteToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(short?)), new MapValueReaders.NullableByteToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(int?)), new MapValueReaders.NullableByteToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(byte?), typeof(long?)), new MapValueReaders.NullableByteToNullableLongConverter());
		// The char? block holds entries 274 to 294. The short, int and long targets here use
		// Int16, Int32 and Int64 style names, while the other targets use Converter names.
		entries.Add(new TypePairKey(typeof(char?), typeof(bool)), new MapValueReaders.NullableCharToBoolConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(byte)), new MapValueReaders.NullableCharToByteConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(char)), new MapValueReaders.NullableCharToCharConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(DateTime)), new MapValueReaders.NullableCharToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(decimal)), new MapValueReaders.NullableCharToDecimalConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(double)), new MapValueReaders.NullableCharToDoubleConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(float)), new MapValueReaders.NullableCharToFloatConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(short)), new MapValueReaders.NullableCharToInt16Reader());
		entries.Add(new TypePairKey(typeof(char?), typeof(int)), new MapValueReaders.NullableCharToInt32Reader());
		entries.Add(new TypePairKey(typeof(char?), typeof(long)), new MapValueReaders.LongFromNullableCharReader());
		entries.Add(new TypePairKey(typeof(char?), typeof(string)), new MapValueReaders.NullableCharToStringConverter());
		// The nullable half of the char? block holds entries 285 to 294. The first three classes
		// end in FromNullableCharReader and the rest in Converter. Both are stored under their
		// (char?, T?) keys the same way.
		entries.Add(new TypePairKey(typeof(char?), typeof(bool?)), new MapValueReaders.NullableBoolFromNullableCharReader());
		entries.Add(new TypePairKey(typeof(char?), typeof(byte?)), new MapValueReaders.NullableByteFromNullableCharReader());
		entries.Add(new TypePairKey(typeof(char?), typeof(char?)), new MapValueReaders.NullableCharFromNullableCharReader());
		entries.Add(new TypePairKey(typeof(char?), typeof(DateTime?)), new MapValueReaders.NullableCharToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(decimal?)), new MapValueReaders.NullableCharToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(double?)), new MapValueReaders.NullableCharToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(float?)), new MapValueReaders.NullableCharToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(short?)), new MapValueReaders.NullableCharToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(int?)), new MapValueReaders.NullableCharToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(char?), typeof(long?)), new MapValueReaders.NullableCharToNullableLongConverter());
		// The DateTime? block holds entries 295 to 315. (DateTime?, DateTime) is the
		// nullable-to-underlying pair for DateTime. Several classes here are named From-Date,
		// without the word Time; the key still decides which one is found.
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(bool)), new MapValueReaders.BooleanFromNullableDateTime());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(byte)), new MapValueReaders.ByteFromDateReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(char)), new MapValueReaders.CharFromDateReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(DateTime)), new MapValueReaders.DateTimeFromNullableReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(decimal)), new MapValueReaders.DecimalFromDateReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(double)), new MapValueReaders.DoubleFromDateReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(float)), new MapValueReaders.NullableDateTimeToFloatConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(short)), new MapValueReaders.Int16FromNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(int)), new MapValueReaders.Int32FromNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(long)), new MapValueReaders.Int64FromNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(string)), new MapValueReaders.NullableDateTimeToStringConverter());
		// The nullable half of the DateTime? block holds entries 306 to 315, with (DateTime?,
		// DateTime?) as its identity pair.
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(bool?)), new MapValueReaders.NullableBooleanFromNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(byte?)), new MapValueReaders.NullableByteFromNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(char?)), new MapValueReaders.NullableCharFromNullableDateTimeReader());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(DateTime?)), new MapValueReaders.NullableDateTimeToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(decimal?)), new MapValueReaders.NullableDateTimeToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(double?)), new MapValueReaders.NullableDateTimeToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(float?)), new MapValueReaders.NullableDateTimeToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(short?)), new MapValueReaders.NullableDateTimeToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(int?)), new MapValueReaders.NullableDateTimeToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(DateTime?), typeof(long?)), new MapValueReaders.NullableDateTimeToNullableLongConverter());
		// The decimal? block holds entries 316 to 336. The bool, byte, char, DateTime and integer
		// targets use From-NullableDecimal names. The decimal, double, float and string targets
		// use NullableDecimalTo names.
		entries.Add(new TypePairKey(typeof(decimal?), typeof(bool)), new MapValueReaders.BooleanFromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(byte)), new MapValueReaders.ByteFromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(char)), new MapValueReaders.CharFromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(DateTime)), new MapValueReaders.DateTimeFromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(decimal)), new MapValueReaders.NullableDecimalToDecimalConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(double)), new MapValueReaders.NullableDecimalToDoubleConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(float)), new MapValueReaders.NullableDecimalToFloatConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(short)), new MapValueReaders.Int16FromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(int)), new MapValueReaders.Int32FromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(long)), new MapValueReaders.Int64FromNullableDecimalReader());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(string)), new MapValueReaders.NullableDecimalToStringConverter());
		// The nullable half of the decimal? block holds entries 327 to 336. Every entry follows
		// the NullableDecimalToNullable naming, with (decimal?, decimal?) as its identity pair.
		entries.Add(new TypePairKey(typeof(decimal?), typeof(bool?)), new MapValueReaders.NullableDecimalToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(byte?)), new MapValueReaders.NullableDecimalToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(char?)), new MapValueReaders.NullableDecimalToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(DateTime?)), new MapValueReaders.NullableDecimalToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(decimal?)), new MapValueReaders.NullableDecimalToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(double?)), new MapValueReaders.NullableDecimalToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(float?)), new MapValueReaders.NullableDecimalToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(short?)), new MapValueReaders.NullableDecimalToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(int?)), new MapValueReaders.NullableDecimalToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(decimal?), typeof(long?)), new MapValueReaders.NullableDecimalToNullableLongConverter());
		// The double? block holds entries 337 to 357. Its int and long entries use classes whose
		// names mention double but not nullable; they are still registered only under the double?
		// first type.
		entries.Add(new TypePairKey(typeof(double?), typeof(bool)), new MapValueReaders.NullableDoubleToBoolConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(byte)), new MapValueReaders.NullableDoubleToByteConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(char)), new MapValueReaders.NullableDoubleToCharConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(DateTime)), new MapValueReaders.NullableDoubleToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(decimal)), new MapValueReaders.NullableDoubleToDecimalConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(double)), new MapValueReaders.NullableDoubleToDoubleConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(float)), new MapValueReaders.FloatFromNullableDouble());
		entries.Add(new TypePairKey(typeof(double?), typeof(short)), new MapValueReaders.NullableDoubleToShortConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(int)), new MapValueReaders.IntFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double?), typeof(long)), new MapValueReaders.LongFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double?), typeof(string)), new MapValueReaders.NullableDoubleToStringConverter());
		// The nullable half of the double? block holds entries 348 to 357, with (double?, double?)
		// as its identity pair.
		entries.Add(new TypePairKey(typeof(double?), typeof(bool?)), new MapValueReaders.NullableBoolFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double?), typeof(byte?)), new MapValueReaders.NullableByteFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double?), typeof(char?)), new MapValueReaders.NullableCharFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double?), typeof(DateTime?)), new MapValueReaders.NullableDateTimeFromDoubleReader());
		entries.Add(new TypePairKey(typeof(double?), typeof(decimal?)), new MapValueReaders.NullableDecimalFromNullableDouble());
		entries.Add(new TypePairKey(typeof(double?), typeof(double?)), new MapValueReaders.NullableDoubleFromNullableDouble());
		entries.Add(new TypePairKey(typeof(double?), typeof(float?)), new MapValueReaders.NullableDoubleToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(short?)), new MapValueReaders.NullableDoubleToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(int?)), new MapValueReaders.NullableDoubleToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(double?), typeof(long?)), new MapValueReaders.NullableDoubleToNullableLongConverter());
		// The double? block ended the running total at 357. The float? block holds entries 358 to
		// 378, where the first six entries use From-Float names.
		entries.Add(new TypePairKey(typeof(float?), typeof(bool)), new MapValueReaders.BoolFromFloatReader());
		entries.Add(new TypePairKey(typeof(float?), typeof(byte)), new MapValueReaders.ByteFromFloatReader());
		entries.Add(new TypePairKey(typeof(float?), typeof(char)), new MapValueReaders.CharFromFloatReader());
		entries.Add(new TypePairKey(typeof(float?), typeof(DateTime)), new MapValueReaders.DateTimeFromFloatReader());
		entries.Add(new TypePairKey(typeof(float?), typeof(decimal)), new MapValueReaders.DecimalFromFloatReader());
		entries.Add(new TypePairKey(typeof(float?), typeof(double)), new MapValueReaders.DoubleFromFloatReader());
		entries.Add(new TypePairKey(typeof(float?), typeof(float)), new MapValueReaders.NullableFloatToFloatConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(short)), new MapValueReaders.NullableFloatToShortConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(int)), new MapValueReaders.IntFromNullableFloat());
		entries.Add(new TypePairKey(typeof(float?), typeof(long)), new MapValueReaders.LongFromNullableFloat());
		entries.Add(new TypePairKey(typeof(float?), typeof(string)), new MapValueReaders.NullableFloatToStringConverter());
		// The nullable half of the float? block holds entries 369 to 378, with (float?, float?) as
		// its identity pair.
		entries.Add(new TypePairKey(typeof(float?), typeof(bool?)), new MapValueReaders.NullableBoolFromNullableFloat());
		entries.Add(new TypePairKey(typeof(float?), typeof(byte?)), new MapValueReaders.NullableByteFromNullableFloat());
		entries.Add(new TypePairKey(typeof(float?), typeof(char?)), new MapValueReaders.NullableCharFromNullableFloat());
		entries.Add(new TypePairKey(typeof(float?), typeof(DateTime?)), new MapValueReaders.NullableDateTimeFromNullableFloat());
		entries.Add(new TypePairKey(typeof(float?), typeof(decimal?)), new MapValueReaders.NullableFloatToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(double?)), new MapValueReaders.NullableFloatToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(float?)), new MapValueReaders.NullableFloatToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(short?)), new MapValueReaders.NullableFloatToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(int?)), new MapValueReaders.NullableFloatToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(float?), typeof(long?)), new MapValueReaders.NullableFloatToNullableLongConverter());
		// The short? block holds entries 379 to 399. The double, short, int and long targets use
		// NullableInt16 names, while the other targets use NullableShort names. Since short and
		// Int16 are the same type, both naming styles refer to the same first type.
		entries.Add(new TypePairKey(typeof(short?), typeof(bool)), new MapValueReaders.NullableShortToBoolConverter());
		entries.Add(new TypePairKey(typeof(short?), typeof(byte)), new MapValueReaders.NullableShortToByteConverter());
		entries.Add(new TypePairKey(typeof(short?), typeof(char)), new MapValueReaders.NullableShortToCharConverter());
		entries.Add(new TypePairKey(typeof(short?), typeof(DateTime)), new MapValueReaders.NullableShortToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(short?), typeof(decimal)), new MapValueReaders.NullableShortToDecimalConverter());
		entries.Add(new TypePairKey(typeof(short?), typeof(double)), new MapValueReaders.NullableInt16ToDoubleReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(float)), new MapValueReaders.NullableShortToFloatConverter());
		entries.Add(new TypePairKey(typeof(short?), typeof(short)), new MapValueReaders.NullableInt16ToInt16Reader());
		entries.Add(new TypePairKey(typeof(short?), typeof(int)), new MapValueReaders.NullableInt16ToInt32Reader());
		entries.Add(new TypePairKey(typeof(short?), typeof(long)), new MapValueReaders.NullableInt16ToInt64Reader());
		entries.Add(new TypePairKey(typeof(short?), typeof(string)), new MapValueReaders.NullableShortToStringConverter());
		// The nullable half of the short? block holds entries 390 to 399, with (short?, short?) as
		// its identity pair.
		entries.Add(new TypePairKey(typeof(short?), typeof(bool?)), new MapValueReaders.NullableInt16ToNullableBoolReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(byte?)), new MapValueReaders.NullableInt16ToNullableByteReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(char?)), new MapValueReaders.NullableInt16ToNullableCharReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(DateTime?)), new MapValueReaders.NullableDateTimeFromNullableShortReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(decimal?)), new MapValueReaders.NullableDecimalFromNullableShortReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(double?)), new MapValueReaders.NullableDoubleFromNullableShortReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(float?)), new MapValueReaders.NullableFloatFromNullableShortReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(short?)), new MapValueReaders.NullableShortFromNullableShortReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(int?)), new MapValueReaders.NullableIntFromNullableShortReader());
		entries.Add(new TypePairKey(typeof(short?), typeof(long?)), new MapValueReaders.NullableLongFromNullableShortReader());
		// The int? block holds entries 400 to 420. The first five entries use From-NullableInt32
		// names and the rest use NullableInt names, all under the int? first type.
		entries.Add(new TypePairKey(typeof(int?), typeof(bool)), new MapValueReaders.BooleanFromNullableInt32());
		entries.Add(new TypePairKey(typeof(int?), typeof(byte)), new MapValueReaders.ByteFromNullableInt32());
		entries.Add(new TypePairKey(typeof(int?), typeof(char)), new MapValueReaders.CharFromNullableInt32());
		entries.Add(new TypePairKey(typeof(int?), typeof(DateTime)), new MapValueReaders.DateTimeFromNullableInt32());
		entries.Add(new TypePairKey(typeof(int?), typeof(decimal)), new MapValueReaders.DecimalFromNullableInt32());
		entries.Add(new TypePairKey(typeof(int?), typeof(double)), new MapValueReaders.NullableIntToDoubleConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(float)), new MapValueReaders.NullableIntToFloatConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(short)), new MapValueReaders.NullableIntToShortConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(int)), new MapValueReaders.NullableIntToIntConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(long)), new MapValueReaders.NullableIntToLongConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(string)), new MapValueReaders.NullableIntToStringConverter());
		// The nullable half of the int? block holds entries 411 to 420, with (int?, int?) as its
		// identity pair.
		entries.Add(new TypePairKey(typeof(int?), typeof(bool?)), new MapValueReaders.NullableIntToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(byte?)), new MapValueReaders.NullableIntToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(char?)), new MapValueReaders.NullableIntToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(DateTime?)), new MapValueReaders.NullableIntToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(decimal?)), new MapValueReaders.NullableIntToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(double?)), new MapValueReaders.NullableIntToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(float?)), new MapValueReaders.NullableIntToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(short?)), new MapValueReaders.NullableIntToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(int?)), new MapValueReaders.NullableIntToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(int?), typeof(long?)), new MapValueReaders.NullableIntToNullableLongConverter());
		// The long? block holds entries 421 to 441 and is the last of the 21 full blocks, so 21
		// times 21 gives 441 entries once it is done. Its float entry uses a class named FromInt64
		// rather than the NullableLong pattern of its neighbours.
		entries.Add(new TypePairKey(typeof(long?), typeof(bool)), new MapValueReaders.NullableLongToBoolConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(byte)), new MapValueReaders.NullableLongToByteConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(char)), new MapValueReaders.NullableLongToCharConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(DateTime)), new MapValueReaders.NullableLongToDateTimeConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(decimal)), new MapValueReaders.NullableLongToDecimalConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(double)), new MapValueReaders.NullableLongToDoubleConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(float)), new MapValueReaders.FloatFromInt64Reader());
		entries.Add(new TypePairKey(typeof(long?), typeof(short)), new MapValueReaders.NullableLongToShortConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(int)), new MapValueReaders.NullableLongToIntConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(long)), new MapValueReaders.NullableLongToLongConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(string)), new MapValueReaders.NullableLongToStringConverter());
		// The nullable half of the long? block holds entries 432 to 441, finishing with the
		// identity pair (long?, long?).
		entries.Add(new TypePairKey(typeof(long?), typeof(bool?)), new MapValueReaders.NullableLongToNullableBoolConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(byte?)), new MapValueReaders.NullableLongToNullableByteConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(char?)), new MapValueReaders.NullableLongToNullableCharConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(DateTime?)), new MapValueReaders.NullableLongToNullableDateTimeConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(decimal?)), new MapValueReaders.NullableLongToNullableDecimalConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(double?)), new MapValueReaders.NullableLongToNullableDoubleConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(float?)), new MapValueReaders.NullableLongToNullableFloatConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(short?)), new MapValueReaders.NullableLongToNullableShortConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(int?)), new MapValueReaders.NullableLongToNullableIntConverter());
		entries.Add(new TypePairKey(typeof(long?), typeof(long?)), new MapValueReaders.NullableLongToNullableLongConverter());
		// Guid gets only its identity pair, entry 442. (Guid, string), (string, Guid) and (Guid,
		// Guid?) have no keys, so a lookup of any of them finds no entry in this table.
		entries.Add(new TypePairKey(typeof(Guid), typeof(Guid)), new MapValueReaders.GuidToGuidConverter());
		// This final identity pair for Nullable<Guid> is entry 443, two below the 445 capacity set
		// at the start. It is a separate key from (Guid, Guid) because typeof(Guid?) differs from
		// typeof(Guid).
		entries.Add(new TypePairKey(typeof(Guid?), typeof(Guid?)), new MapValueReaders.NullableGuidToNullableGuidConverter());
	}
}
