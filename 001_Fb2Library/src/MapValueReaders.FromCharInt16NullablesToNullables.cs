internal sealed partial class MapValueReaders {
    /// <summary>
    /// Reads a nullable float entry into a non-nullable short; a null entry comes back as 0, so
    /// callers cannot tell a null from a stored zero.
    /// </summary>
    internal sealed class NullableFloatToShortConverter : ValueReader<short> {
        public override short Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0;
            // The conversion rounds to the nearest whole number, with ties going to the even
            // neighbour, so 2.5 gives 2 and 3.5 gives 4; values outside -32768..32767, or NaN,
            // raise OverflowException.
            return System.Convert.ToInt16(dataSource.GetNullableFloat(obj, index));
        }
    }
    /// <summary>
    /// A null entry maps to 0; any non-null byte value 0..255 fits in an int, so this conversion
    /// cannot overflow.
    /// </summary>
    internal sealed class IntFromNullableByte : ValueReader<int> {
        public override int Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0;
            return System.Convert.ToInt32(dataSource.GetNullableByte(obj, index));
        }
    }
    /// <summary>
    /// Same as the int version but widened to long: null becomes 0L, and 0..255 always fits.
    /// </summary>
    internal sealed class LongFromNullableByte : ValueReader<long> {
        public override long Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0L;
            return System.Convert.ToInt64(dataSource.GetNullableByte(obj, index));
        }
    }
    /// <summary>
    /// Null gives 0; otherwise the float is rounded half-to-even, so -1.5 gives -2 and 0.5 gives 0,
    /// and values beyond the int range raise OverflowException.
    /// </summary>
    internal sealed class IntFromNullableFloat : ValueReader<int> {
        public override int Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0;
            return System.Convert.ToInt32(dataSource.GetNullableFloat(obj, index));
        }
    }
    /// <summary>
    /// Null stays null; any non-zero float, including 0.1 and NaN, becomes true, and only zero
    /// (positive or negative) becomes false.
    /// </summary>
    internal sealed class NullableBoolFromNullableFloat : ValueReader<bool?> {
        public override bool? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(bool?);
            return new bool?(System.Convert.ToBoolean(dataSource.GetNullableFloat(obj, index)));
        }
    }
    /// <summary>
    /// Pass-through for nullable bytes; the IsNull check runs first, so the byte getter is only
    /// called for entries that are not null.
    /// </summary>
    internal sealed class NullableByteFromNullableByte : ValueReader<byte?> {
        public override byte? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(byte?);
            return dataSource.GetNullableByte(obj, index);
        }
    }
    /// <summary>
    /// Null gives 0L; otherwise rounding is half-to-even as in the other float readers, and
    /// magnitudes beyond the long range, such as 1e19, raise OverflowException.
    /// </summary>
    internal sealed class LongFromNullableFloat : ValueReader<long> {
        public override long Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0L;
            return System.Convert.ToInt64(dataSource.GetNullableFloat(obj, index));
        }
    }
    /// <summary>
    /// Null stays null; a byte of 0 gives false and every value from 1 to 255 gives true.
    /// </summary>
    internal sealed class NullableBoolFromNullableByte : ValueReader<bool?> {
        public override bool? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(bool?);
            return new bool?(System.Convert.ToBoolean(dataSource.GetNullableByte(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; the float is rounded half-to-even and must land in 0..255, so 255.4 gives
    /// 255 while 255.6 rounds to 256 and raises OverflowException, as does -0.6.
    /// </summary>
    internal sealed class NullableByteFromNullableFloat : ValueReader<byte?> {
        public override byte? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(byte?);
            return new byte?(System.Convert.ToByte(dataSource.GetNullableFloat(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; the byte is used as a character code, so 65 gives 'A', and every byte value
    /// is a valid char.
    /// </summary>
    internal sealed class NullableByteToNullableCharConverter : ValueReader<char?> {
        public override char? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(char?);
            return new char?(System.Convert.ToChar(dataSource.GetNullableByte(obj, index)));
        }
    }
    internal sealed class NullableByteToNullableDateTimeConverter : ValueReader<System.DateTime?> {
        public override System.DateTime? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(System.DateTime?);
            return new System.DateTime?(System.Convert.ToDateTime(dataSource.GetNullableByte(obj, index)));
        }
    }
    internal sealed class NullableCharFromNullableFloat : ValueReader<char?> {
        public override char? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(char?);
            return new char?(System.Convert.ToChar(dataSource.GetNullableFloat(obj, index)));
        }
    }
    internal sealed class CharToNullableDoubleConverter : ValueReader<double?> {
        public override double? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(double?);
            return new double?(System.Convert.ToDouble(dataSource.GetChar(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; the char's code point becomes the number, so 'A' gives 65, and characters
    /// above U+7FFF (32767) raise OverflowException.
    /// </summary>
    internal sealed class CharToNullableShortConverter : ValueReader<short?> {
        public override short? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(short?);
            return new short?(System.Convert.ToInt16(dataSource.GetChar(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; every char code from 0 to 65535 fits in an int, so 'a' simply gives 97.
    /// </summary>
    internal sealed class CharToNullableIntConverter : ValueReader<int?> {
        public override int? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(int?);
            return new int?(System.Convert.ToInt32(dataSource.GetChar(obj, index)));
        }
    }
    internal sealed class CharToNullableFloatConverter : ValueReader<float?> {
        public override float? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(float?);
            return new float?(System.Convert.ToSingle(dataSource.GetChar(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; the code point is widened to long and cannot overflow, so '0' gives 48
    /// rather than 0.
    /// </summary>
    internal sealed class CharToNullableLongConverter : ValueReader<long?> {
        public override long? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(long?);
            return new long?(System.Convert.ToInt64(dataSource.GetChar(obj, index)));
        }
    }
    internal sealed class CharToFloatConverter : ValueReader<float> {
        public override float Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0f;
            return System.Convert.ToSingle(dataSource.GetChar(obj, index));
        }
    }
    /// <summary>
    /// A null entry returns a null string rather than an empty one; otherwise the result is a
    /// one-character string holding that char.
    /// </summary>
    internal sealed class CharToStringConverter : ValueReader<string> {
        public override string Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return null;
            return System.Convert.ToString(dataSource.GetChar(obj, index));
        }
    }
    /// <summary>
    /// Null stays null; Convert.ToDecimal keeps at most 15 significant digits of the double, and
    /// NaN, infinity or magnitudes beyond the decimal range raise OverflowException.
    /// </summary>
    internal sealed class NullableDecimalFromNullableDouble : ValueReader<decimal?> {
        public override decimal? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(decimal?);
            return new decimal?(System.Convert.ToDecimal(dataSource.GetNullableDouble(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; every 16-bit integer is represented exactly as a decimal, so -32768 stays
    /// -32768.
    /// </summary>
    internal sealed class NullableDecimalFromInt16 : ValueReader<decimal?> {
        public override decimal? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(decimal?);
            return new decimal?(System.Convert.ToDecimal(dataSource.GetInt16(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; every Int16 value is exactly representable as a double, so no precision is
    /// lost.
    /// </summary>
    internal sealed class NullableDoubleFromInt16 : ValueReader<double?> {
        public override double? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(double?);
            return new double?(System.Convert.ToDouble(dataSource.GetInt16(obj, index)));
        }
    }
    /// <summary>
    /// Pass-through for nullable doubles; the null check comes first, so the getter is only reached
    /// for non-null entries.
    /// </summary>
    internal sealed class NullableDoubleFromNullableDouble : ValueReader<double?> {
        public override double? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(double?);
            return dataSource.GetNullableDouble(obj, index);
        }
    }
    /// <summary>
    /// Null stays null; a short converted to short is the same value, so this only wraps the Int16
    /// in a nullable.
    /// </summary>
    internal sealed class NullableShortFromInt16 : ValueReader<short?> {
        public override short? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(short?);
            return new short?(System.Convert.ToInt16(dataSource.GetInt16(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; the double is rounded half-to-even, so 1.5 gives 2 and 2.5 gives 2, and
    /// results outside -32768..32767 raise OverflowException.
    /// </summary>
    internal sealed class NullableDoubleToNullableShortConverter : ValueReader<short?> {
        public override short? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(short?);
            return new short?(System.Convert.ToInt16(dataSource.GetNullableDouble(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; same half-to-even rounding, with magnitudes past the long range or NaN
    /// raising OverflowException.
    /// </summary>
    internal sealed class NullableDoubleToNullableLongConverter : ValueReader<long?> {
        public override long? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(long?);
            return new long?(System.Convert.ToInt64(dataSource.GetNullableDouble(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; widening a 16-bit value to long is exact and cannot fail.
    /// </summary>
    internal sealed class NullableLongFromInt16 : ValueReader<long?> {
        public override long? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(long?);
            return new long?(System.Convert.ToInt64(dataSource.GetInt16(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; any Int16 fits in an int, so the value is copied across unchanged.
    /// </summary>
    internal sealed class NullableIntFromInt16 : ValueReader<int?> {
        public override int? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(int?);
            return new int?(System.Convert.ToInt32(dataSource.GetInt16(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; half-to-even rounding applies, so 2147483647.5 rounds up to 2147483648 and
    /// raises OverflowException even though its integer part fits.
    /// </summary>
    internal sealed class NullableDoubleToNullableIntConverter : ValueReader<int?> {
        public override int? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(int?);
            return new int?(System.Convert.ToInt32(dataSource.GetNullableDouble(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; a float's 24-bit mantissa holds every 16-bit integer, so the conversion is
    /// exact.
    /// </summary>
    internal sealed class NullableFloatFromInt16 : ValueReader<float?> {
        public override float? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(float?);
            return new float?(System.Convert.ToSingle(dataSource.GetInt16(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; narrowing to float keeps about seven significant digits, so 0.1 becomes the
    /// nearest float, and doubles beyond the float range become infinity rather than raising an
    /// exception.
    /// </summary>
    internal sealed class NullableDoubleToNullableFloatConverter : ValueReader<float?> {
        public override float? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(float?);
            return new float?(System.Convert.ToSingle(dataSource.GetNullableDouble(obj, index)));
        }
    }
    /// <summary>
    /// Non-nullable target, so null becomes 0f; a non-null double is narrowed to float with the
    /// same precision loss and infinity-on-overflow as the nullable version.
    /// </summary>
    internal sealed class FloatFromNullableDouble : ValueReader<float> {
        public override float Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0f;
            return System.Convert.ToSingle(dataSource.GetNullableDouble(obj, index));
        }
    }
    /// <summary>
    /// Null becomes 0f; otherwise the Int16 is converted exactly, since every 16-bit value fits in
    /// a float.
    /// </summary>
    internal sealed class FloatFromInt16 : ValueReader<float> {
        public override float Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return 0f;
            return System.Convert.ToSingle(dataSource.GetInt16(obj, index));
        }
    }
    internal sealed class NullableDateTimeFromNullableFloat : ValueReader<System.DateTime?> {
        public override System.DateTime? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(System.DateTime?);
            return new System.DateTime?(System.Convert.ToDateTime(dataSource.GetNullableFloat(obj, index)));
        }
    }
    /// <summary>
    /// Null stays null; any byte value converts to decimal exactly, so 200 stays 200 with no scale.
    /// </summary>
    internal sealed class NullableByteToNullableDecimalConverter : ValueReader<decimal?> {
        public override decimal? Map(Fb2Library.Mapping.IMapDataSource dataSource, object obj, int index) {
            if (dataSource.IsNull(obj, index)) return default(decimal?);
            return new decimal?(System.Convert.ToDecimal(dataSource.GetNullableByte(obj, index)));
        }
    }
}
