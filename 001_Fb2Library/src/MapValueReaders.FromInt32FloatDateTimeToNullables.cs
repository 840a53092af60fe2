/*
 * Each nested reader maps one field of a record to a typed value; the field is addressed by a data
 * source, a record object and a field index. Every Map method follows the same two steps. First it
 * asks the data source whether the field is null and, if so, returns the default of its target
 * type. Otherwise it reads the field through one typed getter and passes the result to a
 * System.Convert overload. The readers declare no fields, so each result depends only on the
 * arguments and on what the data source returns.
 */
#pragma warning disable 1591

internal sealed partial class MapValueReaders {

    /// <summary>
    /// A null field gives 0, so a null and a stored zero come out as the same long. For a char
    /// value, Convert.ToInt64 yields its code point, so 'A' becomes 65.
    /// </summary>
    internal sealed class LongFromNullableCharReader : ValueReader<long> {
        
        public override long Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            // IsNull is asked before the typed getter, so the getter is only called for a field
            // that is not null. Both calls receive the same record and index, so the data source
            // is consulted twice for each non-null field.
            if (dataSource.IsNull(record, index))
                return default(long);
            else
                return System.Convert.ToInt64(dataSource.GetNullableChar(record, index));
        }
    }

    /// <summary>
    /// Convert.ToInt32 on a floating value rounds to the nearest integer, and an exact half goes to
    /// the even neighbour: 2.5 becomes 2, 3.5 becomes 4 and 2.7 becomes 3. Values outside the int
    /// range throw OverflowException. A null field gives 0.
    /// </summary>
    internal sealed class FloatToIntConverter : ValueReader<int> {
        
        public override int Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            // For a non-nullable target there is no null to return, so default(int), which is 0,
            // stands in for a null field.
            if (dataSource.IsNull(record, index))
                return default(int);
            else
                return System.Convert.ToInt32(dataSource.GetFloat(record, index));
        }
    }

    /// <summary>
    /// A null field yields null rather than 0, so callers can tell the two apart. Convert.ToByte
    /// accepts only 0 to 255, so a character code above 255 throws OverflowException; 'A' maps to
    /// 65.
    /// </summary>
    internal sealed class NullableByteFromNullableCharReader : ValueReader<System.Nullable<byte>> {
        
        public override System.Nullable<byte> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<byte>);
            else
                return System.Convert.ToByte(dataSource.GetNullableChar(record, index));
        }
    }

    /// <summary>
    /// Convert.ToBoolean on a floating value is true for anything but zero: 0.5 and -1 both give
    /// true, and only 0 or -0 give false. A null field gives null, which keeps it apart from false.
    /// </summary>
    internal sealed class FloatToNullableBoolConverter : ValueReader<System.Nullable<bool>> {
        
        public override System.Nullable<bool> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<bool>);
            else
                return System.Convert.ToBoolean(dataSource.GetFloat(record, index));
        }
    }

    /// <summary>
    /// The rounding matches FloatToIntConverter, half to even: -1.5 becomes -2 and 2.5 becomes 2.
    /// The wider long range pushes overflow much further out than with int. A null field gives 0.
    /// </summary>
    internal sealed class FloatToLongConverter : ValueReader<long> {
        
        public override long Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(long);
            else
                return System.Convert.ToInt64(dataSource.GetFloat(record, index));
        }
    }

    internal sealed class NullableBoolFromNullableCharReader : ValueReader<System.Nullable<bool>> {
        
        public override System.Nullable<bool> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<bool>);
            else
                return System.Convert.ToBoolean(dataSource.GetNullableChar(record, index));
        }
    }

    /// <summary>
    /// No conversion takes place: the getter's result is returned as it is. The IsNull check only
    /// decides whether the getter is called at all.
    /// </summary>
    internal sealed class NullableCharFromNullableCharReader : ValueReader<System.Nullable<char>> {
        
        public override System.Nullable<char> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<char>);
            else
                return dataSource.GetNullableChar(record, index);
        }
    }

    /// <summary>
    /// Rounding to the nearest even integer happens before the range check, so 255.4 gives 255 and
    /// -0.4 gives 0. However, 255.6 rounds to 256 and throws OverflowException, as does anything
    /// that rounds below 0.
    /// </summary>
    internal sealed class FloatToNullableByteConverter : ValueReader<System.Nullable<byte>> {
        
        public override System.Nullable<byte> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<byte>);
            else
                return System.Convert.ToByte(dataSource.GetFloat(record, index));
        }
    }

    internal sealed class FloatToNullableCharConverter : ValueReader<System.Nullable<char>> {
        
        public override System.Nullable<char> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<char>);
            else
                return System.Convert.ToChar(dataSource.GetFloat(record, index));
        }
    }

    internal sealed class NullableCharToNullableDateTimeConverter : ValueReader<System.Nullable<System.DateTime>> {
        
        public override System.Nullable<System.DateTime> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<System.DateTime>);
            else
                return System.Convert.ToDateTime(dataSource.GetNullableChar(record, index));
        }
    }

    internal sealed class DateTimeToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<double>);
            else
                return System.Convert.ToDouble(dataSource.GetDateTime(record, index));
        }
    }

    internal sealed class DateTimeToNullableShortConverter : ValueReader<System.Nullable<short>> {
        
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<short>);
            else
                return System.Convert.ToInt16(dataSource.GetDateTime(record, index));
        }
    }

    internal sealed class DateTimeToNullableIntConverter : ValueReader<System.Nullable<int>> {
        
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<int>);
            else
                return System.Convert.ToInt32(dataSource.GetDateTime(record, index));
        }
    }

    internal sealed class DateTimeToNullableFloatConverter : ValueReader<System.Nullable<float>> {
        
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<float>);
            else
                return System.Convert.ToSingle(dataSource.GetDateTime(record, index));
        }
    }

    internal sealed class DateTimeToNullableLongConverter : ValueReader<System.Nullable<long>> {
        
        public override System.Nullable<long> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<long>);
            else
                return System.Convert.ToInt64(dataSource.GetDateTime(record, index));
        }
    }

    internal sealed class DateTimeToFloatConverter : ValueReader<float> {
        
        public override float Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(float);
            else
                return System.Convert.ToSingle(dataSource.GetDateTime(record, index));
        }
    }

    /// <summary>
    /// Convert.ToString on a DateTime formats it with the current thread culture, so the same
    /// stored value can produce different text under different regional settings. A null field
    /// gives a null string, not an empty one.
    /// </summary>
    internal sealed class DateTimeToStringConverter : ValueReader<string> {
        
        public override string Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(string);
            else
                return System.Convert.ToString(dataSource.GetDateTime(record, index));
        }
    }

    internal sealed class NullableDateTimeFromNullableShortReader : ValueReader<System.Nullable<System.DateTime>> {
        
        public override System.Nullable<System.DateTime> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<System.DateTime>);
            else
                return System.Convert.ToDateTime(dataSource.GetNullableInt16(record, index));
        }
    }

    /// <summary>
    /// Every int fits exactly in a decimal, so this conversion neither loses digits nor overflows.
    /// Only a null field produces null.
    /// </summary>
    internal sealed class IntToNullableDecimalConverter : ValueReader<System.Nullable<decimal>> {
        
        public override System.Nullable<decimal> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<decimal>);
            else
                return System.Convert.ToDecimal(dataSource.GetInt32(record, index));
        }
    }

    /// <summary>
    /// A double represents every int exactly, so the stored value comes through unchanged, for
    /// example 2147483647 stays 2147483647.0.
    /// </summary>
    internal sealed class IntToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<double>);
            else
                return System.Convert.ToDouble(dataSource.GetInt32(record, index));
        }
    }

    internal sealed class NullableDecimalFromNullableShortReader : ValueReader<System.Nullable<decimal>> {
        
        public override System.Nullable<decimal> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<decimal>);
            else
                return System.Convert.ToDecimal(dataSource.GetNullableInt16(record, index));
        }
    }

    internal sealed class NullableDoubleFromNullableShortReader : ValueReader<System.Nullable<double>> {
        
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<double>);
            else
                return System.Convert.ToDouble(dataSource.GetNullableInt16(record, index));
        }
    }

    /// <summary>
    /// This is a narrowing conversion. Convert.ToInt16 throws OverflowException for any int outside
    /// -32768 to 32767: 40000 throws, while 30000 passes unchanged. A null field yields null, not
    /// an exception.
    /// </summary>
    internal sealed class IntToNullableShortConverter : ValueReader<System.Nullable<short>> {
        
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<short>);
            else
                return System.Convert.ToInt16(dataSource.GetInt32(record, index));
        }
    }

    internal sealed class NullableIntFromNullableShortReader : ValueReader<System.Nullable<int>> {
        
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<int>);
            else
                return System.Convert.ToInt32(dataSource.GetNullableInt16(record, index));
        }
    }

    /// <summary>
    /// Widening from int to long cannot overflow, so the only non-value result is null for a null
    /// field.
    /// </summary>
    internal sealed class IntToNullableLongConverter : ValueReader<System.Nullable<long>> {
        
        public override System.Nullable<long> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<long>);
            else
                return System.Convert.ToInt64(dataSource.GetInt32(record, index));
        }
    }

    /// <summary>
    /// Like the char pass-through reader, this returns the getter's value untouched. The IsNull
    /// guard keeps the getter from being called for a null field.
    /// </summary>
    internal sealed class NullableShortFromNullableShortReader : ValueReader<System.Nullable<short>> {
        
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<short>);
            else
                return dataSource.GetNullableInt16(record, index);
        }
    }

    /// <summary>
    /// Convert.ToInt32 on an int returns the same value. The only effect here is wrapping the value
    /// in Nullable&lt;int&gt;, so a null field can be reported as null instead of 0.
    /// </summary>
    internal sealed class IntToNullableIntConverter : ValueReader<System.Nullable<int>> {
        
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<int>);
            else
                return System.Convert.ToInt32(dataSource.GetInt32(record, index));
        }
    }

    /// <summary>
    /// A float keeps 24 bits of precision, so ints above 16,777,216 in magnitude may be rounded to
    /// a nearby representable value. For example, 16,777,217 becomes 16,777,216, while smaller
    /// values convert exactly.
    /// </summary>
    internal sealed class IntToNullableFloatConverter : ValueReader<System.Nullable<float>> {
        
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<float>);
            else
                return System.Convert.ToSingle(dataSource.GetInt32(record, index));
        }
    }

    internal sealed class NullableLongFromNullableShortReader : ValueReader<System.Nullable<long>> {
        
        public override System.Nullable<long> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<long>);
            else
                return System.Convert.ToInt64(dataSource.GetNullableInt16(record, index));
        }
    }

    /// <summary>
    /// Precision works as in IntToNullableFloatConverter, but a null field gives 0f instead of
    /// null. A null and a stored zero therefore read the same.
    /// </summary>
    internal sealed class FloatFromIntReader : ValueReader<float> {
        
        public override float Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            // The guard must come before GetInt32 so the int getter is never asked to read a null
            // field.
            if (dataSource.IsNull(record, index))
                return default(float);
            else
                return System.Convert.ToSingle(dataSource.GetInt32(record, index));
        }
    }

    internal sealed class NullableFloatFromNullableShortReader : ValueReader<System.Nullable<float>> {
        
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<float>);
            else
                return System.Convert.ToSingle(dataSource.GetNullableInt16(record, index));
        }
    }

    internal sealed class NullableCharToNullableDecimalConverter : ValueReader<System.Nullable<decimal>> {
        
        public override System.Nullable<decimal> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<decimal>);
            else
                return System.Convert.ToDecimal(dataSource.GetNullableChar(record, index));
        }
    }

    internal sealed class FloatToNullableDateTimeConverter : ValueReader<System.Nullable<System.DateTime>> {
        
        public override System.Nullable<System.DateTime> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<System.DateTime>);
            else
                return System.Convert.ToDateTime(dataSource.GetFloat(record, index));
        }
    }

    /// <summary>
    /// Convert.ToDecimal on a float keeps at most seven significant digits, so a float near
    /// 1.2345679 is stored as 1.234568. NaN, infinity and magnitudes beyond the decimal range throw
    /// OverflowException. A null field gives null.
    /// </summary>
    internal sealed class FloatToNullableDecimalConverter : ValueReader<System.Nullable<decimal>> {
        
        public override System.Nullable<decimal> Map(Fb2Library.Mapping.IMapDataSource dataSource, object record, int index) {
            if (dataSource.IsNull(record, index))
                return default(System.Nullable<decimal>);
            else
                return System.Convert.ToDecimal(dataSource.GetFloat(record, index));
        }
    }
}
