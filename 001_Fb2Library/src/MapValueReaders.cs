/*
 * Holds a static table of value readers keyed by a pair of source and target types, plus many
 * small readers that each take one field from a data source and return it as a fixed target type.
 * A caller gets a reader with GetReader<T> and then calls its Map with the data source, the data
 * object and a field index i. Each Map first asks the data source whether field i is null. If it
 * is, Map returns the target type's default. Otherwise it reads the field with one typed getter
 * and passes the value through a System.Convert method. The static entries dictionary is the only
 * shared state, and it must hold a dictionary before GetReader is called, because ContainsKey is
 * called on it directly.
 */
using System;
using System.Collections.Generic;
using Fb2Library.Mapping;

internal sealed partial class MapValueReaders {
    /// <summary>
    /// Readers are stored as object because readers for different T have no common generic value
    /// type to share one dictionary. GetReader casts each entry back to the ValueReader&lt;T&gt;
    /// the caller asks for.
    /// </summary>
    private static Dictionary<TypePairKey, object> entries;

    /// <summary>
    /// Returns null in two cases: no entry exists for the pair, or the stored object is not a
    /// ValueReader&lt;T&gt;. The as cast gives null instead of throwing, so callers must check the
    /// result. For example, asking for ValueReader&lt;Int32&gt; when the stored reader is a
    /// ValueReader&lt;Int64&gt; gives null.
    /// </summary>
    internal static ValueReader<T> GetReader<T>(Type sourceType, Type targetType) {
        // A new key is built on every call, so a lookup succeeds only if TypePairKey equality
        // treats two keys with the same two types as equal.
        TypePairKey key = new TypePairKey(sourceType, targetType);
        if (entries.ContainsKey(key)) {
            return entries[key] as ValueReader<T>;
        }
        return null;
    }

    /// <summary>
    /// Extracts a Boolean value
    /// </summary>
    internal sealed class BooleanFromByteReader : ValueReader<Boolean> {
        public override Boolean Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // The null check runs before the getter, so GetByte is never called on a null field. A
            // null field yields false, which the caller cannot tell apart from a stored 0.
            if (dataSource.IsNull(dataObject, i)) return default(Boolean);
            // Convert.ToBoolean(byte) returns true for any nonzero byte: 0 gives false, and 1 or
            // 200 both give true.
            return Convert.ToBoolean(dataSource.GetByte(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int32 value
    /// </summary>
    internal sealed class BoolToIntConverter : ValueReader<Int32> {
        public override Int32 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field yields 0, the same result as a stored false.
            if (dataSource.IsNull(dataObject, i)) return default(Int32);
            // true converts to 1 and false converts to 0.
            return Convert.ToInt32(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Byte value
    /// </summary>
    internal sealed class ByteFromByteReader : ValueReader<Byte> {
        public override Byte Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Byte);
            // The byte passes through unchanged, so the only rule added here is null to 0.
            return dataSource.GetByte(dataObject, i);
        }
    }

    /// <summary>
    /// Extracts a Int64 value
    /// </summary>
    internal sealed class BoolToLongConverter : ValueReader<Int64> {
        public override Int64 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Int64);
            // true converts to 1L and false converts to 0L.
            return Convert.ToInt64(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Char value
    /// </summary>
    internal sealed class ByteToCharConverter : ValueReader<Char> {
        public override Char Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Char);
            // Each byte maps to the char with the same code, so 65 gives 'A'. Results can only
            // fall in U+0000 to U+00FF.
            return Convert.ToChar(dataSource.GetByte(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Boolean) value
    /// </summary>
    internal sealed class BoolToNullableBoolConverter : ValueReader<Nullable<Boolean>> {
        public override Nullable<Boolean> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // Unlike the non-nullable readers, a null field comes back as a Nullable with no
            // value, so null stays distinct from a stored false.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Boolean>);
            return Convert.ToBoolean(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Decimal value
    /// </summary>
    internal sealed class ByteToDecimalConverter : ValueReader<Decimal> {
        public override Decimal Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Decimal);
            // Every byte converts exactly, for example 255 gives 255m.
            return Convert.ToDecimal(dataSource.GetByte(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Char) value
    /// </summary>
    internal sealed class BoolToNullableCharConverter : ValueReader<Nullable<Char>> {
        public override Nullable<Char> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Char>);
            return Convert.ToChar(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a DateTime value
    /// </summary>
    internal sealed class ByteToDateTimeConverter : ValueReader<DateTime> {
        public override DateTime Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(DateTime);
            return Convert.ToDateTime(dataSource.GetByte(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Byte) value
    /// </summary>
    internal sealed class BoolToNullableByteConverter : ValueReader<Nullable<Byte>> {
        public override Nullable<Byte> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives an empty Nullable<Byte>, not 0.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Byte>);
            // true converts to 1 and false converts to 0, wrapped in a Nullable that has a value.
            return Convert.ToByte(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(DateTime) value
    /// </summary>
    internal sealed class BoolToNullableDateTimeConverter : ValueReader<Nullable<DateTime>> {
        public override Nullable<DateTime> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<DateTime>);
            return Convert.ToDateTime(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Double value
    /// </summary>
    internal sealed class ByteToDoubleConverter : ValueReader<Double> {
        public override Double Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Double);
            // Every byte converts to a Double exactly.
            return Convert.ToDouble(dataSource.GetByte(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int16 value
    /// </summary>
    internal sealed class ByteToShortConverter : ValueReader<Int16> {
        public override Int16 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Int16);
            // Every byte from 0 to 255 fits in Int16, so this conversion cannot overflow.
            return Convert.ToInt16(dataSource.GetByte(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Decimal) value
    /// </summary>
    internal sealed class BoolToNullableDecimalConverter : ValueReader<Nullable<Decimal>> {
        public override Nullable<Decimal> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field stays null here, while the Decimal reader above turns it into 0m.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Decimal>);
            // true converts to 1m and false converts to 0m.
            return Convert.ToDecimal(dataSource.GetBoolean(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Boolean value
    /// </summary>
    internal sealed class BooleanFromDoubleReader : ValueReader<Boolean> {
        public override Boolean Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Boolean);
            // Convert.ToBoolean(double) returns true for any value that is not zero. Both 0.0 and
            // -0.0 give false, and 0.5 gives true.
            return Convert.ToBoolean(dataSource.GetDouble(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int32 value
    /// </summary>
    internal sealed class DecimalToIntConverter : ValueReader<Int32> {
        public override Int32 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Int32);
            // Convert.ToInt32(decimal) rounds to the nearest integer, with ties going to the even
            // number: 2.5m gives 2 and 3.5m gives 4. A value outside the Int32 range throws
            // OverflowException.
            return Convert.ToInt32(dataSource.GetDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int16 value
    /// </summary>
    internal sealed class Int16FromNullableDateTimeReader : ValueReader<Int16> {
        public override Int16 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Int16);
            return Convert.ToInt16(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a String value
    /// </summary>
    internal sealed class NullableDateTimeToStringConverter : ValueReader<String> {
        public override String Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // default(String) is null, so a null field gives a null string rather than an empty
            // one.
            if (dataSource.IsNull(dataObject, i)) return default(String);
            // The date is formatted with the current culture's format, so the text can differ
            // between machines.
            return Convert.ToString(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Boolean value
    /// </summary>
    internal sealed class BooleanFromNullableDecimalReader : ValueReader<Boolean> {
        public override Boolean Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives false, the same result as a stored zero.
            if (dataSource.IsNull(dataObject, i)) return default(Boolean);
            return Convert.ToBoolean(dataSource.GetNullableDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int32 value
    /// </summary>
    internal sealed class Int32FromNullableDateTimeReader : ValueReader<Int32> {
        public override Int32 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Int32);
            return Convert.ToInt32(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int64 value
    /// </summary>
    internal sealed class DecimalToLongConverter : ValueReader<Int64> {
        public override Int64 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives 0L.
            if (dataSource.IsNull(dataObject, i)) return default(Int64);
            // Uses the same ties-to-even rounding as the Int32 decimal reader, for example 2.5m
            // gives 2L. Values outside the Int64 range throw OverflowException.
            return Convert.ToInt64(dataSource.GetDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Byte value
    /// </summary>
    internal sealed class ByteFromDoubleReader : ValueReader<Byte> {
        public override Byte Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Byte);
            // Convert.ToByte(double) rounds to the nearest integer with ties to even: 2.5 gives 2
            // and 254.6 gives 255. A value that rounds outside 0 to 255, such as 256.0 or -1.0,
            // throws OverflowException.
            return Convert.ToByte(dataSource.GetDouble(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Boolean) value
    /// </summary>
    internal sealed class DecimalToNullableBoolConverter : ValueReader<Nullable<Boolean>> {
        public override Nullable<Boolean> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives an empty Nullable<Boolean>, distinct from false.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Boolean>);
            // Any nonzero decimal gives true, and 0m or 0.00m gives false.
            return Convert.ToBoolean(dataSource.GetDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Int64 value
    /// </summary>
    internal sealed class Int64FromNullableDateTimeReader : ValueReader<Int64> {
        public override Int64 Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Int64);
            return Convert.ToInt64(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Byte value
    /// </summary>
    internal sealed class ByteFromNullableDecimalReader : ValueReader<Byte> {
        public override Byte Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives 0, the same result as a stored zero.
            if (dataSource.IsNull(dataObject, i)) return default(Byte);
            return Convert.ToByte(dataSource.GetNullableDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Char value
    /// </summary>
    internal sealed class CharFromDoubleReader : ValueReader<Char> {
        public override Char Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Char);
            return Convert.ToChar(dataSource.GetDouble(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Char) value
    /// </summary>
    internal sealed class DecimalToNullableCharConverter : ValueReader<Nullable<Char>> {
        public override Nullable<Char> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Char>);
            return Convert.ToChar(dataSource.GetDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a DateTime value
    /// </summary>
    internal sealed class DateTimeFromNullableDecimalReader : ValueReader<DateTime> {
        public override DateTime Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives default(DateTime), which is midnight of 1 January of year 1.
            if (dataSource.IsNull(dataObject, i)) return default(DateTime);
            return Convert.ToDateTime(dataSource.GetNullableDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Byte) value
    /// </summary>
    internal sealed class NullableByteFromNullableDateTimeReader : ValueReader<Nullable<Byte>> {
        public override Nullable<Byte> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Byte>);
            return Convert.ToByte(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Decimal value
    /// </summary>
    internal sealed class DecimalFromDoubleReader : ValueReader<Decimal> {
        public override Decimal Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives 0m.
            if (dataSource.IsNull(dataObject, i)) return default(Decimal);
            // Convert.ToDecimal(double) keeps at most 15 significant digits. NaN, infinity and
            // values beyond the Decimal range throw OverflowException.
            return Convert.ToDecimal(dataSource.GetDouble(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a DateTime value
    /// </summary>
    internal sealed class DateTimeFromDoubleReader : ValueReader<DateTime> {
        public override DateTime Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field returns default(DateTime) before the double getter is called.
            if (dataSource.IsNull(dataObject, i)) return default(DateTime);
            return Convert.ToDateTime(dataSource.GetDouble(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Boolean) value
    /// </summary>
    internal sealed class NullableBooleanFromNullableDateTimeReader : ValueReader<Nullable<Boolean>> {
        public override Nullable<Boolean> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives an empty Nullable<Boolean>, not false.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Boolean>);
            return Convert.ToBoolean(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Char value
    /// </summary>
    internal sealed class CharFromNullableDecimalReader : ValueReader<Char> {
        public override Char Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives '\0', the default char.
            if (dataSource.IsNull(dataObject, i)) return default(Char);
            return Convert.ToChar(dataSource.GetNullableDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Byte) value
    /// </summary>
    internal sealed class DecimalToNullableByteConverter : ValueReader<Nullable<Byte>> {
        public override Nullable<Byte> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives an empty Nullable<Byte> instead of 0.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Byte>);
            // Rounding uses ties to even, so 254.5m gives 254. 255.5m rounds to 256 and throws
            // OverflowException.
            return Convert.ToByte(dataSource.GetDecimal(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(Char) value
    /// </summary>
    internal sealed class NullableCharFromNullableDateTimeReader : ValueReader<Nullable<Char>> {
        public override Nullable<Char> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives an empty Nullable<Char>.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<Char>);
            return Convert.ToChar(dataSource.GetNullableDateTime(dataObject, i));
        }
    }

    /// <summary>
    /// Extracts a Nullable(DateTime) value
    /// </summary>
    internal sealed class DecimalToNullableDateTimeConverter : ValueReader<Nullable<DateTime>> {
        public override Nullable<DateTime> Map(IMapDataSource dataSource, Object dataObject, Int32 i) {
            // A null field gives an empty Nullable<DateTime>. Only a non-null field reaches the
            // decimal getter.
            if (dataSource.IsNull(dataObject, i)) return default(Nullable<DateTime>);
            return Convert.ToDateTime(dataSource.GetDecimal(dataObject, i));
        }
    }
}
