/*
 * Builds, once, when the type is first used, a fixed table that maps each ordered pair of a source
 * type and a target type to one converter object. The static constructor creates the dictionary
 * and wraps its Add in a local delegate that turns two Type arguments into a TypePairKey. It then
 * registers a full 21 by 21 grid: the ten value types bool, byte, char, DateTime, decimal, double,
 * float, short, int and long, their ten nullable forms, and string, each as a source and as a
 * target. Two Guid identity pairs follow the grid, for 443 entries in all.
 */
using System;
using System.Collections.Generic;

internal sealed partial class EntryRegistry
{
	/// <summary>
	/// The runtime runs this constructor at most once, before the first access to a static member
	/// of EntryRegistry. Other threads wait until it finishes rather than seeing a partly filled
	/// table. If any call below throws, the runtime wraps the exception in
	/// TypeInitializationException and rethrows that on every later attempt to use the type. A
	/// single bad registration therefore disables the whole registry, not just its own pair.
	/// </summary>
	static EntryRegistry()
	{
		// The grid below adds 21 sources times 21 targets, which is 441 pairs, plus the two Guid
		// pairs, for 443 in all. A starting capacity of 445 covers that count, so the dictionary
		// never grows and rehashes while it is being filled. If new pairs push the total past 445,
		// the code still works but pays for a resize. The field must be assigned before the
		// delegate on the next line is first called, because the delegate reads entries when it
		// runs, not when it is created.
		entries = new Dictionary<TypePairKey, LookupValue>(445);
		// The lambda reads the static field on each call, so every registration lands in the
		// dictionary created above. Dictionary.Add, unlike the indexer, throws ArgumentException
		// when a key equal to an existing one is added. Registering the same source and target
		// twice therefore stops the constructor instead of quietly replacing the first converter.
		// For example, add(typeof(int), typeof(long?), c) stores c under new
		// TypePairKey(typeof(int), typeof(Nullable<long>)). Each object passed in must be
		// implicitly convertible to LookupValue for the call to compile.
		Action<Type, Type, LookupValue> add = (source, target, converter) => entries.Add(new TypePairKey(source, target), converter);

		#region Bool To

		// Every source block lists its 21 targets in the same order. First come the ten value
		// types and string. Then come the ten nullable value types in the order bool, byte, char,
		// DateTime, decimal, double, float, short, int, long. Because the order is fixed, a
		// missing or doubled pair stands out when blocks are compared call for call. This first
		// call pairs bool with itself, and every block likewise registers the pair of its source
		// with itself.
		add(typeof(bool), typeof(bool), new BoolToBoolConverter());
		add(typeof(bool), typeof(byte), new BoolToByteConverter());
		add(typeof(bool), typeof(char), new BoolToCharConverter());
		add(typeof(bool), typeof(DateTime), new BoolToDateTimeConverter());
		add(typeof(bool), typeof(decimal), new BoolToDecimalConverter());
		add(typeof(bool), typeof(double), new BoolToDoubleConverter());
		add(typeof(bool), typeof(float), new BoolToFloatConverter());
		add(typeof(bool), typeof(short), new BoolToShortConverter());
		add(typeof(bool), typeof(int), new BoolToIntConverter());
		add(typeof(bool), typeof(long), new BoolToLongConverter());
		// String is the eleventh of the 21 targets in every block and sits between the plain and
		// nullable targets. There is no nullable string target, because Nullable<T> accepts only
		// value types and so string has no separate nullable Type to key on.
		add(typeof(bool), typeof(string), new BoolToStringConverter());
		// typeof(bool?) yields the Type for Nullable<bool>, which is a different Type object from
		// typeof(bool). The key (bool, bool?) is therefore separate from (bool, bool) above, and
		// the two coexist with their own converter objects.
		add(typeof(bool), typeof(bool?), new BoolToNullableBoolConverter());
		add(typeof(bool), typeof(byte?), new BoolToNullableByteConverter());
		add(typeof(bool), typeof(char?), new BoolToNullableCharConverter());
		add(typeof(bool), typeof(DateTime?), new BoolToNullableDateTimeConverter());
		add(typeof(bool), typeof(decimal?), new BoolToNullableDecimalConverter());
		add(typeof(bool), typeof(double?), new BoolToNullableDoubleConverter());
		add(typeof(bool), typeof(float?), new BoolToNullableFloatConverter());
		add(typeof(bool), typeof(short?), new BoolToNullableShortConverter());
		add(typeof(bool), typeof(int?), new BoolToNullableIntConverter());
		// This is the last of the 21 bool-source calls. The next block repeats the same 21 targets
		// with byte as the source, and the pattern continues for all 21 rows.
		add(typeof(bool), typeof(long?), new BoolToNullableLongConverter());

		#endregion

		#region Byte To

		// Byte is the second source row. Its targets match the bool block slot for slot: the
		// fourth call of every block targets DateTime, and the twelfth targets bool?. Keep that
		// alignment when adding a target type, and append the new target to every block in the
		// same slot.
		add(typeof(byte), typeof(bool), new ByteToBoolConverter());
		add(typeof(byte), typeof(byte), new ByteToByteConverter());
		add(typeof(byte), typeof(char), new ByteToCharConverter());
		add(typeof(byte), typeof(DateTime), new ByteToDateTimeConverter());
		add(typeof(byte), typeof(decimal), new ByteToDecimalConverter());
		add(typeof(byte), typeof(double), new ByteToDoubleConverter());
		add(typeof(byte), typeof(float), new ByteToFloatConverter());
		add(typeof(byte), typeof(short), new ByteToShortConverter());
		add(typeof(byte), typeof(int), new ByteToIntConverter());
		add(typeof(byte), typeof(long), new ByteToLongConverter());
		add(typeof(byte), typeof(string), new ByteToStringConverter());
		add(typeof(byte), typeof(bool?), new ByteToNullableBoolConverter());
		add(typeof(byte), typeof(byte?), new ByteToNullableByteConverter());
		add(typeof(byte), typeof(char?), new ByteToNullableCharConverter());
		add(typeof(byte), typeof(DateTime?), new ByteToNullableDateTimeConverter());
		add(typeof(byte), typeof(decimal?), new ByteToNullableDecimalConverter());
		add(typeof(byte), typeof(double?), new ByteToNullableDoubleConverter());
		add(typeof(byte), typeof(float?), new ByteToNullableFloatConverter());
		add(typeof(byte), typeof(short?), new ByteToNullableShortConverter());
		add(typeof(byte), typeof(int?), new ByteToNullableIntConverter());
		add(typeof(byte), typeof(long?), new ByteToNullableLongConverter());

		#endregion

		#region Char To

		// Char is the third source row. Both char and char? appear as sources and as targets, so
		// the grid holds char to char? in this block and char? to char in the Nullable<Char>
		// block. These are two separate keys, because the pair is passed to TypePairKey source
		// first.
		add(typeof(char), typeof(bool), new CharToBoolConverter());
		add(typeof(char), typeof(byte), new CharToByteConverter());
		add(typeof(char), typeof(char), new CharToCharConverter());
		add(typeof(char), typeof(DateTime), new CharToDateTimeConverter());
		add(typeof(char), typeof(decimal), new CharToDecimalConverter());
		add(typeof(char), typeof(double), new CharToDoubleConverter());
		add(typeof(char), typeof(float), new CharToFloatConverter());
		add(typeof(char), typeof(short), new CharToShortConverter());
		add(typeof(char), typeof(int), new CharToIntConverter());
		add(typeof(char), typeof(long), new CharToLongConverter());
		add(typeof(char), typeof(string), new CharToStringConverter());
		add(typeof(char), typeof(bool?), new CharToNullableBoolConverter());
		add(typeof(char), typeof(byte?), new CharToNullableByteConverter());
		add(typeof(char), typeof(char?), new CharToNullableCharConverter());
		add(typeof(char), typeof(DateTime?), new CharToNullableDateTimeConverter());
		add(typeof(char), typeof(decimal?), new CharToNullableDecimalConverter());
		add(typeof(char), typeof(double?), new CharToNullableDoubleConverter());
		add(typeof(char), typeof(float?), new CharToNullableFloatConverter());
		add(typeof(char), typeof(short?), new CharToNullableShortConverter());
		add(typeof(char), typeof(int?), new CharToNullableIntConverter());
		add(typeof(char), typeof(long?), new CharToNullableLongConverter());

		#endregion

		#region DateTime To

		// DateTime is the fourth source row. Like every row, it covers all 21 targets, including
		// bool and each numeric type. The table itself therefore leaves out no combination among
		// these 21 types. What a given pair produces is decided by the object registered for it,
		// not by this registration.
		add(typeof(DateTime), typeof(bool), new DateTimeToBoolConverter());
		add(typeof(DateTime), typeof(byte), new DateTimeToByteConverter());
		add(typeof(DateTime), typeof(char), new DateTimeToCharConverter());
		add(typeof(DateTime), typeof(DateTime), new DateTimeToDateTimeConverter());
		add(typeof(DateTime), typeof(decimal), new DateTimeToDecimalConverter());
		add(typeof(DateTime), typeof(double), new DateTimeToDoubleConverter());
		add(typeof(DateTime), typeof(float), new DateTimeToFloatConverter());
		add(typeof(DateTime), typeof(short), new DateTimeToShortConverter());
		add(typeof(DateTime), typeof(int), new DateTimeToIntConverter());
		add(typeof(DateTime), typeof(long), new DateTimeToLongConverter());
		add(typeof(DateTime), typeof(string), new DateTimeToStringConverter());
		add(typeof(DateTime), typeof(bool?), new DateTimeToNullableBoolConverter());
		add(typeof(DateTime), typeof(byte?), new DateTimeToNullableByteConverter());
		add(typeof(DateTime), typeof(char?), new DateTimeToNullableCharConverter());
		add(typeof(DateTime), typeof(DateTime?), new DateTimeToNullableDateTimeConverter());
		add(typeof(DateTime), typeof(decimal?), new DateTimeToNullableDecimalConverter());
		add(typeof(DateTime), typeof(double?), new DateTimeToNullableDoubleConverter());
		add(typeof(DateTime), typeof(float?), new DateTimeToNullableFloatConverter());
		add(typeof(DateTime), typeof(short?), new DateTimeToNullableShortConverter());
		add(typeof(DateTime), typeof(int?), new DateTimeToNullableIntConverter());
		add(typeof(DateTime), typeof(long?), new DateTimeToNullableLongConverter());

		#endregion

		#region Decimal To

		// Decimal is the fifth source row. Each call constructs a new object, so once the
		// constructor finishes there are 443 of them, one per key. They are all created up front,
		// even if only a few pairs are ever looked up.
		add(typeof(decimal), typeof(bool), new DecimalToBoolConverter());
		add(typeof(decimal), typeof(byte), new DecimalToByteConverter());
		add(typeof(decimal), typeof(char), new DecimalToCharConverter());
		add(typeof(decimal), typeof(DateTime), new DecimalToDateTimeConverter());
		add(typeof(decimal), typeof(decimal), new DecimalToDecimalConverter());
		add(typeof(decimal), typeof(double), new DecimalToDoubleConverter());
		add(typeof(decimal), typeof(float), new DecimalToFloatConverter());
		add(typeof(decimal), typeof(short), new DecimalToShortConverter());
		add(typeof(decimal), typeof(int), new DecimalToIntConverter());
		add(typeof(decimal), typeof(long), new DecimalToLongConverter());
		add(typeof(decimal), typeof(string), new DecimalToStringConverter());
		add(typeof(decimal), typeof(bool?), new DecimalToNullableBoolConverter());
		add(typeof(decimal), typeof(byte?), new DecimalToNullableByteConverter());
		add(typeof(decimal), typeof(char?), new DecimalToNullableCharConverter());
		add(typeof(decimal), typeof(DateTime?), new DecimalToNullableDateTimeConverter());
		add(typeof(decimal), typeof(decimal?), new DecimalToNullableDecimalConverter());
		add(typeof(decimal), typeof(double?), new DecimalToNullableDoubleConverter());
		add(typeof(decimal), typeof(float?), new DecimalToNullableFloatConverter());
		add(typeof(decimal), typeof(short?), new DecimalToNullableShortConverter());
		add(typeof(decimal), typeof(int?), new DecimalToNullableIntConverter());
		add(typeof(decimal), typeof(long?), new DecimalToNullableLongConverter());

		#endregion

		#region Double To

		// Double is the sixth source row, and its identity pair sits in the sixth slot. In
		// general, the row for a source holds its identity pair at the position that type has in
		// the shared target order, so the identity entries run down the diagonal of the square
		// grid.
		add(typeof(double), typeof(bool), new DoubleToBoolConverter());
		add(typeof(double), typeof(byte), new DoubleToByteConverter());
		add(typeof(double), typeof(char), new DoubleToCharConverter());
		add(typeof(double), typeof(DateTime), new DoubleToDateTimeConverter());
		add(typeof(double), typeof(decimal), new DoubleToDecimalConverter());
		add(typeof(double), typeof(double), new DoubleToDoubleConverter());
		add(typeof(double), typeof(float), new DoubleToFloatConverter());
		add(typeof(double), typeof(short), new DoubleToShortConverter());
		add(typeof(double), typeof(int), new DoubleToIntConverter());
		add(typeof(double), typeof(long), new DoubleToLongConverter());
		add(typeof(double), typeof(string), new DoubleToStringConverter());
		add(typeof(double), typeof(bool?), new DoubleToNullableBoolConverter());
		add(typeof(double), typeof(byte?), new DoubleToNullableByteConverter());
		add(typeof(double), typeof(char?), new DoubleToNullableCharConverter());
		add(typeof(double), typeof(DateTime?), new DoubleToNullableDateTimeConverter());
		add(typeof(double), typeof(decimal?), new DoubleToNullableDecimalConverter());
		add(typeof(double), typeof(double?), new DoubleToNullableDoubleConverter());
		add(typeof(double), typeof(float?), new DoubleToNullableFloatConverter());
		add(typeof(double), typeof(short?), new DoubleToNullableShortConverter());
		add(typeof(double), typeof(int?), new DoubleToNullableIntConverter());
		add(typeof(double), typeof(long?), new DoubleToNullableLongConverter());

		#endregion

		#region Single To

		// The region label uses the runtime name Single while the calls use the C# keyword float.
		// Both name System.Single, so these keys are identical to ones built with typeof(Single).
		add(typeof(float), typeof(bool), new FloatToBoolConverter());
		add(typeof(float), typeof(byte), new FloatToByteConverter());
		add(typeof(float), typeof(char), new FloatToCharConverter());
		add(typeof(float), typeof(DateTime), new FloatToDateTimeConverter());
		add(typeof(float), typeof(decimal), new FloatToDecimalConverter());
		add(typeof(float), typeof(double), new FloatToDoubleConverter());
		// The float-to-float slot holds a FloatMapper, not a class named like its neighbours. The
		// dictionary ignores class names and needs only a value usable as a LookupValue, so the
		// different name has no effect on the key or on how the entry is stored.
		add(typeof(float), typeof(float), new FloatMapper());
		add(typeof(float), typeof(short), new FloatToShortConverter());
		add(typeof(float), typeof(int), new FloatToIntConverter());
		add(typeof(float), typeof(long), new FloatToLongConverter());
		add(typeof(float), typeof(string), new FloatToStringConverter());
		add(typeof(float), typeof(bool?), new FloatToNullableBoolConverter());
		add(typeof(float), typeof(byte?), new FloatToNullableByteConverter());
		add(typeof(float), typeof(char?), new FloatToNullableCharConverter());
		add(typeof(float), typeof(DateTime?), new FloatToNullableDateTimeConverter());
		add(typeof(float), typeof(decimal?), new FloatToNullableDecimalConverter());
		add(typeof(float), typeof(double?), new FloatToNullableDoubleConverter());
		add(typeof(float), typeof(float?), new FloatToNullableFloatConverter());
		add(typeof(float), typeof(short?), new FloatToNullableShortConverter());
		add(typeof(float), typeof(int?), new FloatToNullableIntConverter());
		add(typeof(float), typeof(long?), new FloatToNullableLongConverter());

		#endregion

		#region Int16 To

		// The Int16 label and the short keyword name the same type, System.Int16. This is the
		// eighth of the eleven rows whose source is not nullable, with its identity pair in slot
		// eight.
		add(typeof(short), typeof(bool), new ShortToBoolConverter());
		add(typeof(short), typeof(byte), new ShortToByteConverter());
		add(typeof(short), typeof(char), new ShortToCharConverter());
		add(typeof(short), typeof(DateTime), new ShortToDateTimeConverter());
		add(typeof(short), typeof(decimal), new ShortToDecimalConverter());
		add(typeof(short), typeof(double), new ShortToDoubleConverter());
		add(typeof(short), typeof(float), new ShortToFloatConverter());
		add(typeof(short), typeof(short), new ShortToShortConverter());
		add(typeof(short), typeof(int), new ShortToIntConverter());
		add(typeof(short), typeof(long), new ShortToLongConverter());
		add(typeof(short), typeof(string), new ShortToStringConverter());
		add(typeof(short), typeof(bool?), new ShortToNullableBoolConverter());
		add(typeof(short), typeof(byte?), new ShortToNullableByteConverter());
		add(typeof(short), typeof(char?), new ShortToNullableCharConverter());
		add(typeof(short), typeof(DateTime?), new ShortToNullableDateTimeConverter());
		add(typeof(short), typeof(decimal?), new ShortToNullableDecimalConverter());
		add(typeof(short), typeof(double?), new ShortToNullableDoubleConverter());
		add(typeof(short), typeof(float?), new ShortToNullableFloatConverter());
		add(typeof(short), typeof(short?), new ShortToNullableShortConverter());
		add(typeof(short), typeof(int?), new ShortToNullableIntConverter());
		add(typeof(short), typeof(long?), new ShortToNullableLongConverter());

		#endregion

		#region Int32 To

		// Int32 is the ninth source row. For a request from int to int?, the key is
		// TypePairKey(typeof(int), typeof(Nullable<int>)), which this block registers with
		// IntToNullableIntConverter. The reverse direction, int? to int, is a separate key in the
		// Nullable<Int32> block.
		add(typeof(int), typeof(bool), new IntToBoolConverter());
		add(typeof(int), typeof(byte), new IntToByteConverter());
		add(typeof(int), typeof(char), new IntToCharConverter());
		add(typeof(int), typeof(DateTime), new IntToDateTimeConverter());
		add(typeof(int), typeof(decimal), new IntToDecimalConverter());
		add(typeof(int), typeof(double), new IntToDoubleConverter());
		add(typeof(int), typeof(float), new IntToFloatConverter());
		add(typeof(int), typeof(short), new IntToShortConverter());
		add(typeof(int), typeof(int), new IntToIntConverter());
		add(typeof(int), typeof(long), new IntToLongConverter());
		add(typeof(int), typeof(string), new IntToStringConverter());
		add(typeof(int), typeof(bool?), new IntToNullableBoolConverter());
		add(typeof(int), typeof(byte?), new IntToNullableByteConverter());
		add(typeof(int), typeof(char?), new IntToNullableCharConverter());
		add(typeof(int), typeof(DateTime?), new IntToNullableDateTimeConverter());
		add(typeof(int), typeof(decimal?), new IntToNullableDecimalConverter());
		add(typeof(int), typeof(double?), new IntToNullableDoubleConverter());
		add(typeof(int), typeof(float?), new IntToNullableFloatConverter());
		add(typeof(int), typeof(short?), new IntToNullableShortConverter());
		add(typeof(int), typeof(int?), new IntToNullableIntConverter());
		add(typeof(int), typeof(long?), new IntToNullableLongConverter());

		#endregion

		#region Int64 To

		// Int64, written long in the calls, is the tenth source row. With this block all ten plain
		// value types appear as sources, and only string remains before the nullable rows begin.
		add(typeof(long), typeof(bool), new LongToBoolConverter());
		add(typeof(long), typeof(byte), new LongToByteConverter());
		add(typeof(long), typeof(char), new LongToCharConverter());
		add(typeof(long), typeof(DateTime), new LongToDateTimeConverter());
		// Two slots in this block, long to decimal and long to double, hold Int64...Mapper classes
		// rather than Long...Converter classes. They are stored under their keys exactly like the
		// others. Each key must still be added only once, because a second add for the same pair
		// throws whichever class it uses.
		add(typeof(long), typeof(decimal), new Int64ToDecimalMapper());
		add(typeof(long), typeof(double), new Int64ToDoubleMapper());
		add(typeof(long), typeof(float), new LongToFloatConverter());
		add(typeof(long), typeof(short), new LongToShortConverter());
		add(typeof(long), typeof(int), new LongToIntConverter());
		add(typeof(long), typeof(long), new LongToLongConverter());
		add(typeof(long), typeof(string), new LongToStringConverter());
		add(typeof(long), typeof(bool?), new LongToNullableBoolConverter());
		add(typeof(long), typeof(byte?), new LongToNullableByteConverter());
		add(typeof(long), typeof(char?), new LongToNullableCharConverter());
		add(typeof(long), typeof(DateTime?), new LongToNullableDateTimeConverter());
		add(typeof(long), typeof(decimal?), new LongToNullableDecimalConverter());
		add(typeof(long), typeof(double?), new LongToNullableDoubleConverter());
		add(typeof(long), typeof(float?), new LongToNullableFloatConverter());
		add(typeof(long), typeof(short?), new LongToNullableShortConverter());
		add(typeof(long), typeof(int?), new LongToNullableIntConverter());
		add(typeof(long), typeof(long?), new LongToNullableLongConverter());

		#endregion

		#region String To

		// String is the eleventh and last source row whose type is not nullable. It is the only
		// reference type among the sources, so its values can themselves be null even though no
		// Nullable<T> row exists for it.
		add(typeof(string), typeof(bool), new StringToBoolConverter());
		add(typeof(string), typeof(byte), new StringToByteConverter());
		add(typeof(string), typeof(char), new StringToCharConverter());
		add(typeof(string), typeof(DateTime), new StringToDateTimeConverter());
		add(typeof(string), typeof(decimal), new StringToDecimalConverter());
		add(typeof(string), typeof(double), new StringToDoubleConverter());
		add(typeof(string), typeof(float), new StringToFloatConverter());
		add(typeof(string), typeof(short), new StringToShortConverter());
		add(typeof(string), typeof(int), new StringToIntConverter());
		add(typeof(string), typeof(long), new StringToLongConverter());
		// String to string fills slot eleven of this row, continuing the diagonal on which each
		// source meets itself at its own position in the target order.
		add(typeof(string), typeof(string), new StringToStringConverter());
		add(typeof(string), typeof(bool?), new StringToNullableBoolConverter());
		add(typeof(string), typeof(byte?), new StringToNullableByteConverter());
		add(typeof(string), typeof(char?), new StringToNullableCharConverter());
		add(typeof(string), typeof(DateTime?), new StringToNullableDateTimeConverter());
		add(typeof(string), typeof(decimal?), new StringToNullableDecimalConverter());
		add(typeof(string), typeof(double?), new StringToNullableDoubleConverter());
		add(typeof(string), typeof(float?), new StringToNullableFloatConverter());
		add(typeof(string), typeof(short?), new StringToNullableShortConverter());
		add(typeof(string), typeof(int?), new StringToNullableIntConverter());
		add(typeof(string), typeof(long?), new StringToNullableLongConverter());

		#endregion

		#region Nullable<Bool> To

		// Nullable<Bool> is the first of the ten nullable source rows. From here on each source
		// Type is Nullable<T>, whose keys are separate from those of the plain rows. For example,
		// (bool?, int) and (bool, int) each get their own registration.
		add(typeof(bool?), typeof(bool), new NullableBoolToBoolConverter());
		add(typeof(bool?), typeof(byte), new NullableBoolToByteConverter());
		add(typeof(bool?), typeof(char), new NullableBoolToCharConverter());
		add(typeof(bool?), typeof(DateTime), new NullableBoolToDateTimeConverter());
		add(typeof(bool?), typeof(decimal), new NullableBoolToDecimalConverter());
		add(typeof(bool?), typeof(double), new NullableBoolToDoubleConverter());
		add(typeof(bool?), typeof(float), new NullableBoolToFloatConverter());
		add(typeof(bool?), typeof(short), new NullableBoolToShortConverter());
		add(typeof(bool?), typeof(int), new NullableBoolToIntConverter());
		add(typeof(bool?), typeof(long), new NullableBoolToLongConverter());
		add(typeof(bool?), typeof(string), new NullableBoolToStringConverter());
		// The identity pair of bool? sits in slot twelve. For the nullable rows, nullable source
		// number k of ten meets itself at target slot 11 + k, so bool? is at slot 12 and long? at
		// slot 21.
		add(typeof(bool?), typeof(bool?), new NullableBoolToNullableBoolConverter());
		add(typeof(bool?), typeof(byte?), new NullableBoolToNullableByteConverter());
		add(typeof(bool?), typeof(char?), new NullableBoolToNullableCharConverter());
		add(typeof(bool?), typeof(DateTime?), new NullableBoolToNullableDateTimeConverter());
		add(typeof(bool?), typeof(decimal?), new NullableBoolToNullableDecimalConverter());
		add(typeof(bool?), typeof(double?), new NullableBoolToNullableDoubleConverter());
		add(typeof(bool?), typeof(float?), new NullableBoolToNullableFloatConverter());
		add(typeof(bool?), typeof(short?), new NullableBoolToNullableShortConverter());
		add(typeof(bool?), typeof(int?), new NullableBoolToNullableIntConverter());
		add(typeof(bool?), typeof(long?), new NullableBoolToNullableLongConverter());

		#endregion

		#region Nullable<Byte> To

		// Nullable<Byte> is the second nullable row. Its 21 targets follow the same order as every
		// other block, so its byte? identity pair falls in slot thirteen.
		add(typeof(byte?), typeof(bool), new NullableByteToBoolConverter());
		add(typeof(byte?), typeof(byte), new NullableByteToByteConverter());
		add(typeof(byte?), typeof(char), new NullableByteToCharConverter());
		add(typeof(byte?), typeof(DateTime), new NullableByteToDateTimeConverter());
		add(typeof(byte?), typeof(decimal), new NullableByteToDecimalConverter());
		add(typeof(byte?), typeof(double), new NullableByteToDoubleConverter());
		add(typeof(byte?), typeof(float), new NullableByteToFloatConverter());
		add(typeof(byte?), typeof(short), new NullableByteToShortConverter());
		add(typeof(byte?), typeof(int), new NullableByteToIntConverter());
		add(typeof(byte?), typeof(long), new NullableByteToLongConverter());
		add(typeof(byte?), typeof(string), new NullableByteToStringConverter());
		add(typeof(byte?), typeof(bool?), new NullableByteToNullableBoolConverter());
		add(typeof(byte?), typeof(byte?), new NullableByteToNullableByteConverter());
		add(typeof(byte?), typeof(char?), new NullableByteToNullableCharConverter());
		add(typeof(byte?), typeof(DateTime?), new NullableByteToNullableDateTimeConverter());
		add(typeof(byte?), typeof(decimal?), new NullableByteToNullableDecimalConverter());
		add(typeof(byte?), typeof(double?), new NullableByteToNullableDoubleConverter());
		add(typeof(byte?), typeof(float?), new NullableByteToNullableFloatConverter());
		add(typeof(byte?), typeof(short?), new NullableByteToNullableShortConverter());
		add(typeof(byte?), typeof(int?), new NullableByteToNullableIntConverter());
		add(typeof(byte?), typeof(long?), new NullableByteToNullableLongConverter());

		#endregion

		#region Nullable<Char> To

		// Nullable<Char> is the third nullable row. It holds char? to char, the mirror of the char
		// to char? pair registered in the char row, as its own key.
		add(typeof(char?), typeof(bool), new NullableCharToBoolConverter());
		add(typeof(char?), typeof(byte), new NullableCharToByteConverter());
		add(typeof(char?), typeof(char), new NullableCharToCharConverter());
		add(typeof(char?), typeof(DateTime), new NullableCharToDateTimeConverter());
		add(typeof(char?), typeof(decimal), new NullableCharToDecimalConverter());
		add(typeof(char?), typeof(double), new NullableCharToDoubleConverter());
		add(typeof(char?), typeof(float), new NullableCharToFloatConverter());
		add(typeof(char?), typeof(short), new NullableCharToShortConverter());
		add(typeof(char?), typeof(int), new NullableCharToIntConverter());
		add(typeof(char?), typeof(long), new NullableCharToLongConverter());
		add(typeof(char?), typeof(string), new NullableCharToStringConverter());
		add(typeof(char?), typeof(bool?), new NullableCharToNullableBoolConverter());
		add(typeof(char?), typeof(byte?), new NullableCharToNullableByteConverter());
		add(typeof(char?), typeof(char?), new NullableCharToNullableCharConverter());
		add(typeof(char?), typeof(DateTime?), new NullableCharToNullableDateTimeConverter());
		add(typeof(char?), typeof(decimal?), new NullableCharToNullableDecimalConverter());
		add(typeof(char?), typeof(double?), new NullableCharToNullableDoubleConverter());
		add(typeof(char?), typeof(float?), new NullableCharToNullableFloatConverter());
		add(typeof(char?), typeof(short?), new NullableCharToNullableShortConverter());
		add(typeof(char?), typeof(int?), new NullableCharToNullableIntConverter());
		add(typeof(char?), typeof(long?), new NullableCharToNullableLongConverter());

		#endregion

		#region Nullable<DateTime> To

		// Nullable<DateTime> is the fourth nullable row, with its DateTime? identity pair in slot
		// fifteen.
		add(typeof(DateTime?), typeof(bool), new NullableDateTimeToBoolConverter());
		add(typeof(DateTime?), typeof(byte), new NullableDateTimeToByteConverter());
		add(typeof(DateTime?), typeof(char), new NullableDateTimeToCharConverter());
		// DateTime? to DateTime uses NullableDateTimeMapper, another slot whose class name departs
		// from the converter naming. To the registry it is simply the value stored under the key
		// (DateTime?, DateTime).
		add(typeof(DateTime?), typeof(DateTime), new NullableDateTimeMapper());
		add(typeof(DateTime?), typeof(decimal), new NullableDateTimeToDecimalConverter());
		add(typeof(DateTime?), typeof(double), new NullableDateTimeToDoubleConverter());
		add(typeof(DateTime?), typeof(float), new NullableDateTimeToFloatConverter());
		add(typeof(DateTime?), typeof(short), new NullableDateTimeToShortConverter());
		add(typeof(DateTime?), typeof(int), new NullableDateTimeToIntConverter());
		add(typeof(DateTime?), typeof(long), new NullableDateTimeToLongConverter());
		add(typeof(DateTime?), typeof(string), new NullableDateTimeToStringConverter());
		add(typeof(DateTime?), typeof(bool?), new NullableDateTimeToNullableBoolConverter());
		add(typeof(DateTime?), typeof(byte?), new NullableDateTimeToNullableByteConverter());
		add(typeof(DateTime?), typeof(char?), new NullableDateTimeToNullableCharConverter());
		add(typeof(DateTime?), typeof(DateTime?), new NullableDateTimeToNullableDateTimeConverter());
		add(typeof(DateTime?), typeof(decimal?), new NullableDateTimeToNullableDecimalConverter());
		add(typeof(DateTime?), typeof(double?), new NullableDateTimeToNullableDoubleConverter());
		add(typeof(DateTime?), typeof(float?), new NullableDateTimeToNullableFloatConverter());
		add(typeof(DateTime?), typeof(short?), new NullableDateTimeToNullableShortConverter());
		add(typeof(DateTime?), typeof(int?), new NullableDateTimeToNullableIntConverter());
		add(typeof(DateTime?), typeof(long?), new NullableDateTimeToNullableLongConverter());

		#endregion

		#region Nullable<Decimal> To

		// Nullable<Decimal> is the fifth nullable row. Like the four before it, it pairs a
		// nullable source with both plain and nullable targets, 21 calls in all.
		add(typeof(decimal?), typeof(bool), new NullableDecimalToBoolConverter());
		add(typeof(decimal?), typeof(byte), new NullableDecimalToByteConverter());
		add(typeof(decimal?), typeof(char), new NullableDecimalToCharConverter());
		add(typeof(decimal?), typeof(DateTime), new NullableDecimalToDateTimeConverter());
		add(typeof(decimal?), typeof(decimal), new NullableDecimalToDecimalConverter());
		add(typeof(decimal?), typeof(double), new NullableDecimalToDoubleConverter());
		add(typeof(decimal?), typeof(float), new NullableDecimalToFloatConverter());
		add(typeof(decimal?), typeof(short), new NullableDecimalToShortConverter());
		add(typeof(decimal?), typeof(int), new NullableDecimalToIntConverter());
		add(typeof(decimal?), typeof(long), new NullableDecimalToLongConverter());
		add(typeof(decimal?), typeof(string), new NullableDecimalToStringConverter());
		add(typeof(decimal?), typeof(bool?), new NullableDecimalToNullableBoolConverter());
		add(typeof(decimal?), typeof(byte?), new NullableDecimalToNullableByteConverter());
		add(typeof(decimal?), typeof(char?), new NullableDecimalToNullableCharConverter());
		add(typeof(decimal?), typeof(DateTime?), new NullableDecimalToNullableDateTimeConverter());
		add(typeof(decimal?), typeof(decimal?), new NullableDecimalToNullableDecimalConverter());
		add(typeof(decimal?), typeof(double?), new NullableDecimalToNullableDoubleConverter());
		add(typeof(decimal?), typeof(float?), new NullableDecimalToNullableFloatConverter());
		add(typeof(decimal?), typeof(short?), new NullableDecimalToNullableShortConverter());
		add(typeof(decimal?), typeof(int?), new NullableDecimalToNullableIntConverter());
		add(typeof(decimal?), typeof(long?), new NullableDecimalToNullableLongConverter());

		#endregion

		#region Nullable<Double> To

		// Nullable<Double> is the sixth nullable row, with its double? identity pair in slot
		// seventeen.
		add(typeof(double?), typeof(bool), new NullableDoubleToBoolConverter());
		add(typeof(double?), typeof(byte), new NullableDoubleToByteConverter());
		add(typeof(double?), typeof(char), new NullableDoubleToCharConverter());
		add(typeof(double?), typeof(DateTime), new NullableDoubleToDateTimeConverter());
		add(typeof(double?), typeof(decimal), new NullableDoubleToDecimalConverter());
		add(typeof(double?), typeof(double), new NullableDoubleToDoubleConverter());
		add(typeof(double?), typeof(float), new NullableDoubleToFloatConverter());
		add(typeof(double?), typeof(short), new NullableDoubleToShortConverter());
		add(typeof(double?), typeof(int), new NullableDoubleToIntConverter());
		add(typeof(double?), typeof(long), new NullableDoubleToLongConverter());
		add(typeof(double?), typeof(string), new NullableDoubleToStringConverter());
		add(typeof(double?), typeof(bool?), new NullableDoubleToNullableBoolConverter());
		add(typeof(double?), typeof(byte?), new NullableDoubleToNullableByteConverter());
		add(typeof(double?), typeof(char?), new NullableDoubleToNullableCharConverter());
		add(typeof(double?), typeof(DateTime?), new NullableDoubleToNullableDateTimeConverter());
		add(typeof(double?), typeof(decimal?), new NullableDoubleToNullableDecimalConverter());
		add(typeof(double?), typeof(double?), new NullableDoubleToNullableDoubleConverter());
		add(typeof(double?), typeof(float?), new NullableDoubleToNullableFloatConverter());
		add(typeof(double?), typeof(short?), new NullableDoubleToNullableShortConverter());
		add(typeof(double?), typeof(int?), new NullableDoubleToNullableIntConverter());
		add(typeof(double?), typeof(long?), new NullableDoubleToNullableLongConverter());

		#endregion

		#region Nullable<Single> To

		// Nullable<Single> is the seventh nullable row. As in the float block, the label uses the
		// runtime name Single while float? in the calls names the same Nullable<System.Single>.
		add(typeof(float?), typeof(bool), new NullableFloatToBoolConverter());
		add(typeof(float?), typeof(byte), new NullableFloatToByteConverter());
		add(typeof(float?), typeof(char), new NullableFloatToCharConverter());
		add(typeof(float?), typeof(DateTime), new NullableFloatToDateTimeConverter());
		add(typeof(float?), typeof(decimal), new NullableFloatToDecimalConverter());
		add(typeof(float?), typeof(double), new NullableFloatToDoubleConverter());
		add(typeof(float?), typeof(float), new NullableFloatToFloatConverter());
		add(typeof(float?), typeof(short), new NullableFloatToShortConverter());
		add(typeof(float?), typeof(int), new NullableFloatToIntConverter());
		add(typeof(float?), typeof(long), new NullableFloatToLongConverter());
		add(typeof(float?), typeof(string), new NullableFloatToStringConverter());
		add(typeof(float?), typeof(bool?), new NullableFloatToNullableBoolConverter());
		add(typeof(float?), typeof(byte?), new NullableFloatToNullableByteConverter());
		add(typeof(float?), typeof(char?), new NullableFloatToNullableCharConverter());
		add(typeof(float?), typeof(DateTime?), new NullableFloatToNullableDateTimeConverter());
		add(typeof(float?), typeof(decimal?), new NullableFloatToNullableDecimalConverter());
		add(typeof(float?), typeof(double?), new NullableFloatToNullableDoubleConverter());
		add(typeof(float?), typeof(float?), new NullableFloatToNullableFloatConverter());
		add(typeof(float?), typeof(short?), new NullableFloatToNullableShortConverter());
		add(typeof(float?), typeof(int?), new NullableFloatToNullableIntConverter());
		add(typeof(float?), typeof(long?), new NullableFloatToNullableLongConverter());

		#endregion

		#region Nullable<Int16> To

		// Nullable<Int16> is the eighth nullable row, with its short? identity pair in slot
		// nineteen.
		add(typeof(short?), typeof(bool), new NullableShortToBoolConverter());
		add(typeof(short?), typeof(byte), new NullableShortToByteConverter());
		add(typeof(short?), typeof(char), new NullableShortToCharConverter());
		add(typeof(short?), typeof(DateTime), new NullableShortToDateTimeConverter());
		add(typeof(short?), typeof(decimal), new NullableShortToDecimalConverter());
		add(typeof(short?), typeof(double), new NullableShortToDoubleConverter());
		add(typeof(short?), typeof(float), new NullableShortToFloatConverter());
		add(typeof(short?), typeof(short), new NullableShortToShortConverter());
		add(typeof(short?), typeof(int), new NullableShortToIntConverter());
		add(typeof(short?), typeof(long), new NullableShortToLongConverter());
		add(typeof(short?), typeof(string), new NullableShortToStringConverter());
		add(typeof(short?), typeof(bool?), new NullableShortToNullableBoolConverter());
		add(typeof(short?), typeof(byte?), new NullableShortToNullableByteConverter());
		add(typeof(short?), typeof(char?), new NullableShortToNullableCharConverter());
		add(typeof(short?), typeof(DateTime?), new NullableShortToNullableDateTimeConverter());
		add(typeof(short?), typeof(decimal?), new NullableShortToNullableDecimalConverter());
		add(typeof(short?), typeof(double?), new NullableShortToNullableDoubleConverter());
		add(typeof(short?), typeof(float?), new NullableShortToNullableFloatConverter());
		add(typeof(short?), typeof(short?), new NullableShortToNullableShortConverter());
		add(typeof(short?), typeof(int?), new NullableShortToNullableIntConverter());
		add(typeof(short?), typeof(long?), new NullableShortToNullableLongConverter());

		#endregion

		#region Nullable<Int32> To

		// Nullable<Int32> is the ninth nullable row. It holds the reverse of the int to int? key
		// registered in the int row, along with every other target.
		add(typeof(int?), typeof(bool), new NullableIntToBoolConverter());
		add(typeof(int?), typeof(byte), new NullableIntToByteConverter());
		add(typeof(int?), typeof(char), new NullableIntToCharConverter());
		// The DateTime and decimal slots of this row hold NullableInt32...Mapper classes instead
		// of NullableInt...Converter classes. They are keyed and stored the same way as the rest
		// of the row.
		add(typeof(int?), typeof(DateTime), new NullableInt32ToDateTimeMapper());
		add(typeof(int?), typeof(decimal), new NullableInt32ToDecimalMapper());
		add(typeof(int?), typeof(double), new NullableIntToDoubleConverter());
		add(typeof(int?), typeof(float), new NullableIntToFloatConverter());
		add(typeof(int?), typeof(short), new NullableIntToShortConverter());
		add(typeof(int?), typeof(int), new NullableIntToIntConverter());
		add(typeof(int?), typeof(long), new NullableIntToLongConverter());
		add(typeof(int?), typeof(string), new NullableIntToStringConverter());
		add(typeof(int?), typeof(bool?), new NullableIntToNullableBoolConverter());
		add(typeof(int?), typeof(byte?), new NullableIntToNullableByteConverter());
		add(typeof(int?), typeof(char?), new NullableIntToNullableCharConverter());
		add(typeof(int?), typeof(DateTime?), new NullableIntToNullableDateTimeConverter());
		add(typeof(int?), typeof(decimal?), new NullableIntToNullableDecimalConverter());
		add(typeof(int?), typeof(double?), new NullableIntToNullableDoubleConverter());
		add(typeof(int?), typeof(float?), new NullableIntToNullableFloatConverter());
		add(typeof(int?), typeof(short?), new NullableIntToNullableShortConverter());
		add(typeof(int?), typeof(int?), new NullableIntToNullableIntConverter());
		add(typeof(int?), typeof(long?), new NullableIntToNullableLongConverter());

		#endregion

		#region Nullable<Int64> To

		// Nullable<Int64> is the tenth and last nullable row and the 21st row of the grid. Its
		// long? identity pair lands in slot 21, the bottom-right corner.
		add(typeof(long?), typeof(bool), new NullableLongToBoolConverter());
		add(typeof(long?), typeof(byte), new NullableLongToByteConverter());
		add(typeof(long?), typeof(char), new NullableLongToCharConverter());
		add(typeof(long?), typeof(DateTime), new NullableLongToDateTimeConverter());
		add(typeof(long?), typeof(decimal), new NullableLongToDecimalConverter());
		add(typeof(long?), typeof(double), new NullableLongToDoubleConverter());
		add(typeof(long?), typeof(float), new NullableLongToFloatConverter());
		add(typeof(long?), typeof(short), new NullableLongToShortConverter());
		add(typeof(long?), typeof(int), new NullableLongToIntConverter());
		add(typeof(long?), typeof(long), new NullableLongToLongConverter());
		add(typeof(long?), typeof(string), new NullableLongToStringConverter());
		add(typeof(long?), typeof(bool?), new NullableLongToNullableBoolConverter());
		add(typeof(long?), typeof(byte?), new NullableLongToNullableByteConverter());
		add(typeof(long?), typeof(char?), new NullableLongToNullableCharConverter());
		add(typeof(long?), typeof(DateTime?), new NullableLongToNullableDateTimeConverter());
		add(typeof(long?), typeof(decimal?), new NullableLongToNullableDecimalConverter());
		add(typeof(long?), typeof(double?), new NullableLongToNullableDoubleConverter());
		add(typeof(long?), typeof(float?), new NullableLongToNullableFloatConverter());
		add(typeof(long?), typeof(short?), new NullableLongToNullableShortConverter());
		add(typeof(long?), typeof(int?), new NullableLongToNullableIntConverter());
		// This call completes the grid, bringing the dictionary to 441 entries, 21 sources times
		// 21 targets.
		add(typeof(long?), typeof(long?), new NullableLongToNullableLongConverter());

		#endregion

		// Guid appears only here, as its own identity pair outside the grid. The table has no key
		// pairing Guid with any other type, nor Guid with Guid? in either direction.
		add(typeof(Guid), typeof(Guid), new GuidToGuidConverter());
		// This last registration, Guid? to Guid?, brings the total to 443, two below the starting
		// capacity, so the dictionary never resized while it was being filled.
		add(typeof(Guid?), typeof(Guid?), new NullableGuidToNullableGuidConverter());
	}
}
