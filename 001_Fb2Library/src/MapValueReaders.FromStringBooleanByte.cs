internal sealed partial class MapValueReaders {
    internal sealed class StringReader : ValueReader<string> {
        public override string Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            // Each reader here calls IsNull before its typed getter, so the getter is reached only
            // for cells that hold a value. Readers with a non-nullable result fall back to that
            // type's zero, and readers with a nullable result fall back to null.
            if (!source.IsNull(obj, index)) {
                return source.GetString(obj, index);
            }
            return null;
        }
    }

    /// <summary>
    /// Parses the cell text with Convert.ToInt16 using the current culture, so "123" gives 123.
    /// Text outside -32768..32767 throws OverflowException and non-numeric text throws
    /// FormatException. A null cell gives 0, which cannot be told apart from a stored zero.
    /// </summary>
    internal sealed class Int16FromStringReader : ValueReader<short> {
        public override short Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt16(source.GetString(obj, index));
            }
            return 0;
        }
    }

    /// <summary>
    /// Parses the text the same way as the Int16 reader but over the int range, so "-42" gives -42.
    /// Text too large for int throws OverflowException, and a null cell maps to 0.
    /// </summary>
    internal sealed class Int32FromStringReader : ValueReader<int> {
        public override int Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt32(source.GetString(obj, index));
            }
            return 0;
        }
    }

    /// <summary>
    /// Convert.ToBoolean(string) accepts only "True" or "False", ignoring case and surrounding
    /// whitespace. "1" or "yes" throw FormatException rather than mapping to true. A null cell
    /// stays null instead of becoming false.
    /// </summary>
    internal sealed class NullableBooleanFromStringReader : ValueReader<System.Nullable<bool>> {
        public override System.Nullable<bool> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<bool>(System.Convert.ToBoolean(source.GetString(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Parses the text as a 64-bit integer with the current culture, so "9000000000" fits where the
    /// Int32 reader would overflow. A null cell gives 0L.
    /// </summary>
    internal sealed class Int64FromStringReader : ValueReader<long> {
        public override long Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt64(source.GetString(obj, index));
            }
            return 0L;
        }
    }

    /// <summary>
    /// Convert.ToByte(string) accepts only 0..255, so "255" gives 255 while "256" or "-1" throw
    /// OverflowException.
    /// </summary>
    internal sealed class NullableByteFromStringReader : ValueReader<System.Nullable<byte>> {
        public override System.Nullable<byte> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<byte>(System.Convert.ToByte(source.GetString(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Convert.ToChar(string) requires text of exactly one character, so "A" gives 'A' and "AB"
    /// throws FormatException.
    /// </summary>
    internal sealed class NullableCharFromStringReader : ValueReader<System.Nullable<char>> {
        public override System.Nullable<char> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<char>(System.Convert.ToChar(source.GetString(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Reads the cell as a boolean and widens it, so true becomes 1.0 and false becomes 0.0. A null
    /// cell stays null.
    /// </summary>
    internal sealed class BoolToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<double>(System.Convert.ToDouble(source.GetBoolean(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Widens a byte to int without loss, so 200 gives 200 and no stored byte can overflow. A null
    /// cell gives 0, the same result as a stored zero byte.
    /// </summary>
    internal sealed class ByteToIntConverter : ValueReader<int> {
        public override int Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt32(source.GetByte(obj, index));
            }
            return 0;
        }
    }

    /// <summary>
    /// Maps true to 1 and false to 0 as a short, keeping null for a null cell.
    /// </summary>
    internal sealed class BoolToNullableShortConverter : ValueReader<System.Nullable<short>> {
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<short>(System.Convert.ToInt16(source.GetBoolean(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Widens the byte to long without loss. A null cell gives 0L.
    /// </summary>
    internal sealed class ByteToLongConverter : ValueReader<long> {
        public override long Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt64(source.GetByte(obj, index));
            }
            return 0L;
        }
    }

    /// <summary>
    /// Maps true to 1 and false to 0 as an int, keeping null for a null cell.
    /// </summary>
    internal sealed class BoolToNullableIntConverter : ValueReader<System.Nullable<int>> {
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<int>(System.Convert.ToInt32(source.GetBoolean(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Convert.ToBoolean(byte) treats any nonzero byte as true, so 0 gives false and both 1 and 7
    /// give true.
    /// </summary>
    internal sealed class ByteToNullableBoolConverter : ValueReader<System.Nullable<bool>> {
        public override System.Nullable<bool> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<bool>(System.Convert.ToBoolean(source.GetByte(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Maps true to 1f and false to 0f, keeping null for a null cell.
    /// </summary>
    internal sealed class BoolToNullableFloatConverter : ValueReader<System.Nullable<float>> {
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<float>(System.Convert.ToSingle(source.GetBoolean(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Treats the byte as a UTF-16 code unit in the 0..255 range, so 65 gives 'A'.
    /// </summary>
    internal sealed class ByteToNullableCharConverter : ValueReader<System.Nullable<char>> {
        public override System.Nullable<char> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<char>(System.Convert.ToChar(source.GetByte(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Copies the byte value unchanged into a nullable byte. Only a null cell produces null.
    /// </summary>
    internal sealed class ByteToNullableByteConverter : ValueReader<System.Nullable<byte>> {
        public override System.Nullable<byte> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<byte>(System.Convert.ToByte(source.GetByte(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Maps true to 1L and false to 0L, keeping null for a null cell.
    /// </summary>
    internal sealed class BoolToNullableLongConverter : ValueReader<System.Nullable<long>> {
        public override System.Nullable<long> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<long>(System.Convert.ToInt64(source.GetBoolean(obj, index)));
            }
            return null;
        }
    }

    internal sealed class ByteToNullableDateTimeConverter : ValueReader<System.Nullable<System.DateTime>> {
        public override System.Nullable<System.DateTime> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<System.DateTime>(System.Convert.ToDateTime(source.GetByte(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Because the result is non-nullable, a null cell gives 0f, the same value that false
    /// produces. Only true yields 1f.
    /// </summary>
    internal sealed class BoolToFloatConverter : ValueReader<float> {
        public override float Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToSingle(source.GetBoolean(obj, index));
            }
            return 0f;
        }
    }

    /// <summary>
    /// Converts the byte to decimal exactly, so 255 gives 255m.
    /// </summary>
    internal sealed class ByteToNullableDecimalConverter : ValueReader<System.Nullable<decimal>> {
        public override System.Nullable<decimal> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<decimal>(System.Convert.ToDecimal(source.GetByte(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Convert.ToString(bool) yields "True" or "False" with capitalised first letters. A null cell
    /// gives a null reference.
    /// </summary>
    internal sealed class BoolToStringConverter : ValueReader<string> {
        public override string Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToString(source.GetBoolean(obj, index));
            }
            return null;
        }
    }

    /// <summary>
    /// Convert.ToInt32(double) rounds to the nearest integer with ties to even, so 2.5 gives 2, 3.5
    /// gives 4 and -1.5 gives -2. Values beyond the int range, and NaN, throw OverflowException. A
    /// null cell gives 0.
    /// </summary>
    internal sealed class DoubleToIntConverter : ValueReader<int> {
        public override int Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt32(source.GetDouble(obj, index));
            }
            return 0;
        }
    }

    /// <summary>
    /// Narrows decimal to double. Decimal keeps up to 28-29 significant digits and double about
    /// 15-17, so long values can lose trailing digits.
    /// </summary>
    internal sealed class DecimalToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<double>(System.Convert.ToDouble(source.GetDecimal(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// The nullable decimal is boxed before conversion. A value boxes as a plain decimal, while a
    /// null boxes to a null reference, for which Convert.ToInt16(object) returns 0. Rounding goes
    /// to the nearest value with ties to even, so 2.5m gives 2 and 3.5m gives 4. Values outside the
    /// short range throw OverflowException.
    /// </summary>
    internal sealed class Int16FromNullableDecimalReader : ValueReader<short> {
        public override short Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt16((object)source.GetNullableDecimal(obj, index));
            }
            return 0;
        }
    }

    internal sealed class NullableDateTimeToNullableDecimalConverter : ValueReader<System.Nullable<decimal>> {
        public override System.Nullable<decimal> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<decimal>(System.Convert.ToDecimal((object)source.GetNullableDateTime(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Follows the same boxing path as the Int16 reader. A null from the getter also ends at 0.
    /// Decimal rounding ties to even, so 4.5m gives 4.
    /// </summary>
    internal sealed class Int32FromNullableDecimalReader : ValueReader<int> {
        public override int Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt32((object)source.GetNullableDecimal(obj, index));
            }
            return 0;
        }
    }

    /// <summary>
    /// Rounds the double to the nearest long with ties to even, so 2.5 gives 2. NaN or values
    /// beyond about 9.2e18 throw OverflowException.
    /// </summary>
    internal sealed class DoubleToLongConverter : ValueReader<long> {
        public override long Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt64(source.GetDouble(obj, index));
            }
            return 0L;
        }
    }

    /// <summary>
    /// Rounds the decimal with ties to even, so 1.5m gives 2 and 0.5m gives 0. Values outside
    /// -32768..32767 throw OverflowException.
    /// </summary>
    internal sealed class DecimalToNullableShortConverter : ValueReader<System.Nullable<short>> {
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<short>(System.Convert.ToInt16(source.GetDecimal(obj, index)));
            }
            return null;
        }
    }

    internal sealed class NullableDateTimeToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<double>(System.Convert.ToDouble((object)source.GetNullableDateTime(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Boxes the nullable decimal as the Int16 and Int32 readers do, so a null value converts to
    /// 0L. Otherwise it rounds ties to even into the long range.
    /// </summary>
    internal sealed class Int64FromNullableDecimalReader : ValueReader<long> {
        public override long Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return System.Convert.ToInt64((object)source.GetNullableDecimal(obj, index));
            }
            return 0L;
        }
    }

    /// <summary>
    /// Rounds the decimal to int with ties to even, so 2.5m gives 2. Values outside the int range
    /// throw OverflowException.
    /// </summary>
    internal sealed class DecimalToNullableIntConverter : ValueReader<System.Nullable<int>> {
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<int>(System.Convert.ToInt32(source.GetDecimal(obj, index)));
            }
            return null;
        }
    }

    internal sealed class NullableDateTimeToNullableShortConverter : ValueReader<System.Nullable<short>> {
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<short>(System.Convert.ToInt16((object)source.GetNullableDateTime(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Convert.ToBoolean(double) returns true for any value that is not equal to zero, including
    /// NaN. Both 0.0 and -0.0 give false.
    /// </summary>
    internal sealed class DoubleToNullableBoolConverter : ValueReader<System.Nullable<bool>> {
        public override System.Nullable<bool> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<bool>(System.Convert.ToBoolean(source.GetDouble(obj, index)));
            }
            return null;
        }
    }

    internal sealed class DoubleToNullableCharConverter : ValueReader<System.Nullable<char>> {
        public override System.Nullable<char> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<char>(System.Convert.ToChar(source.GetDouble(obj, index)));
            }
            return null;
        }
    }

    /// <summary>
    /// Narrows decimal to float, which keeps about 7 significant digits, so 1.23456789m comes out
    /// near 1.234568f.
    /// </summary>
    internal sealed class DecimalToNullableFloatConverter : ValueReader<System.Nullable<float>> {
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource source, object obj, int index) {
            if (!source.IsNull(obj, index)) {
                return new System.Nullable<float>(System.Convert.ToSingle(source.GetDecimal(obj, index)));
            }
            return null;
        }
    }
}
