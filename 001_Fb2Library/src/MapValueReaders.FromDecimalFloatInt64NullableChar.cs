internal sealed partial class MapValueReaders {
    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;double&gt;"/>.
    /// </summary>
    internal sealed class NullableCharToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;double&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;double&gt;"/> value.
        /// </returns>
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            // IsNull and the getter below are reached through two names, but both refer to the
            // same source object.
            if (source.IsNull(data, index)) {
                // The empty check comes before the typed getter, so a typed read is only attempted
                // on a field that holds a value. The result is then null, not 0, so callers can
                // tell empty from zero.
                return default (System.Nullable<double>);
            }
            // Widening a float to double is exact, but it exposes the float's binary error. For
            // example, 0.1f reads back as about 0.100000001490116, not 0.1.
            return new System.Nullable<double>(System.Convert.ToDouble(mapDataSource.GetNullableChar(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;short&gt;"/>.
    /// </summary>
    internal sealed class NullableCharToNullableShortConverter : ValueReader<System.Nullable<short>> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;short&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;short&gt;"/> value.
        /// </returns>
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<short>);
            }
            return new System.Nullable<short>(System.Convert.ToInt16(mapDataSource.GetNullableChar(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;double&gt;"/>.
    /// </summary>
    internal sealed class FloatToNullableDoubleConverter : ValueReader<System.Nullable<double>> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;double&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;double&gt;"/> value.
        /// </returns>
        public override System.Nullable<double> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives null, not 0.0, so the nullable result keeps absent and zero
                // apart.
                return default (System.Nullable<double>);
            }
            return new System.Nullable<double>(System.Convert.ToDouble(mapDataSource.GetFloat(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;long&gt;"/>.
    /// </summary>
    internal sealed class NullableCharToNullableLongConverter : ValueReader<System.Nullable<long>> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;long&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;long&gt;"/> value.
        /// </returns>
        public override System.Nullable<long> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<long>);
            }
            return new System.Nullable<long>(System.Convert.ToInt64(mapDataSource.GetNullableChar(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;int&gt;"/>.
    /// </summary>
    internal sealed class FloatToNullableIntConverter : ValueReader<System.Nullable<int>> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;int&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;int&gt;"/> value.
        /// </returns>
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives null. Only a present value goes through the rounding below.
                return default (System.Nullable<int>);
            }
            // Convert.ToInt32 rounds to the nearest whole number, and an exact half goes to the
            // even neighbour: 2.5f gives 2 and 3.5f gives 4. A value outside the int range, or
            // NaN, raises OverflowException instead of wrapping.
            return new System.Nullable<int>(System.Convert.ToInt32(mapDataSource.GetFloat(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;short&gt;"/>.
    /// </summary>
    internal sealed class FloatToNullableShortConverter : ValueReader<System.Nullable<short>> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;short&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;short&gt;"/> value.
        /// </returns>
        public override System.Nullable<short> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<short>);
            }
            // Rounds as Convert.ToInt32 does: 1.5f gives 2 and 2.5f gives 2. A value outside
            // -32768..32767, or NaN, raises OverflowException. Large float columns may not fit.
            return new System.Nullable<short>(System.Convert.ToInt16(mapDataSource.GetFloat(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;int&gt;"/>.
    /// </summary>
    internal sealed class NullableCharToNullableIntConverter : ValueReader<System.Nullable<int>> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;int&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;int&gt;"/> value.
        /// </returns>
        public override System.Nullable<int> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<int>);
            }
            // The result is the char's code in 0..65535, which always fits an int. It is never the
            // digit the char shows: '7' gives 55, not 7.
            return new System.Nullable<int>(System.Convert.ToInt32(mapDataSource.GetNullableChar(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;long&gt;"/>.
    /// </summary>
    internal sealed class FloatToNullableLongConverter : ValueReader<System.Nullable<long>> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;long&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;long&gt;"/> value.
        /// </returns>
        public override System.Nullable<long> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<long>);
            }
            // Rounds half to even as well: -0.5f gives 0 and -1.5f gives -2. Floats above about
            // 9.22e18, or NaN, raise OverflowException.
            return new System.Nullable<long>(System.Convert.ToInt64(mapDataSource.GetFloat(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;float&gt;"/>.
    /// </summary>
    internal sealed class NullableCharToNullableFloatConverter : ValueReader<System.Nullable<float>> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the <see cref="T:System.Nullable&lt;float&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;float&gt;"/> value.
        /// </returns>
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<float>);
            }
            return new System.Nullable<float>(System.Convert.ToSingle(mapDataSource.GetNullableChar(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;float&gt;"/>.
    /// </summary>
    internal sealed class FloatToNullableFloatConverter : ValueReader<System.Nullable<float>> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the <see cref="T:System.Nullable&lt;float&gt;"/>.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Nullable&lt;float&gt;"/> value.
        /// </returns>
        public override System.Nullable<float> Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (System.Nullable<float>);
            }
            // The value is already a float. Convert.ToSingle only returns it, and this reader
            // wraps it so that an empty field can be told apart as null.
            return new System.Nullable<float>(System.Convert.ToSingle(mapDataSource.GetFloat(data, index)));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the float.
    /// </summary>
    internal sealed class NullableCharToFloatConverter : ValueReader<float> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the float.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The float value.
        /// </returns>
        public override float Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // A non-nullable result cannot show emptiness, so an empty field reads the same as
                // a stored 0.
                return 0.0f;
            }
            return System.Convert.ToSingle(mapDataSource.GetNullableChar(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the bool.
    /// </summary>
    internal sealed class BooleanFromDecimal : ValueReader<bool> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the bool.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The bool value.
        /// </returns>
        public override bool Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives false, the same result as a stored zero.
                return default (bool);
            }
            // Any nonzero decimal is true, fractions included: 0.01m gives true and only 0m gives
            // false. An empty field also gives false, so the caller cannot tell empty from zero.
            return System.Convert.ToBoolean(mapDataSource.GetDecimal(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the byte.
    /// </summary>
    internal sealed class ByteFromDecimal : ValueReader<byte> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the byte.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The byte value.
        /// </returns>
        public override byte Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives 0, the same result as a stored zero.
                return 0;
            }
            // Convert.ToByte rounds half to even: 2.5m gives 2 and 3.5m gives 4. A value below 0
            // or above 255 raises OverflowException.
            return System.Convert.ToByte(mapDataSource.GetDecimal(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the char.
    /// </summary>
    internal sealed class CharFromDecimal : ValueReader<char> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the char.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The char value.
        /// </returns>
        public override char Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // '\0' marks an empty field, and it also results from a stored zero.
                return '\0';
            }
            return System.Convert.ToChar(mapDataSource.GetDecimal(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the decimal.
    /// </summary>
    internal sealed class DecimalFromDecimal : ValueReader<decimal> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the decimal.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The decimal value.
        /// </returns>
        public override decimal Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field and a stored 0m are indistinguishable to the caller.
                return new decimal(0);
            }
            // The decimal is returned as read, with no rounding or scale change, so 1.50m keeps
            // its scale.
            return mapDataSource.GetDecimal(data, index);
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the DateTime.
    /// </summary>
    internal sealed class DateTimeFromDecimal : ValueReader<System.DateTime> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the DateTime.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The DateTime value.
        /// </returns>
        public override System.DateTime Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives DateTime.MinValue, which callers must check for themselves,
                // because no null is available in this result type.
                return System.DateTime.MinValue;
            }
            return System.Convert.ToDateTime(mapDataSource.GetDecimal(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the double.
    /// </summary>
    internal sealed class DecimalToDoubleConverter : ValueReader<double> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the double.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The double value.
        /// </returns>
        public override double Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives 0.0, the same result as a stored zero.
                return 0.0d;
            }
            // A decimal keeps up to 28 significant digits and a double about 15 to 17, so long
            // fractions lose their last digits. For example, 0.1234567890123456789m comes back
            // close to 0.123456789012346.
            return System.Convert.ToDouble(mapDataSource.GetDecimal(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Decimal"/> to the short.
    /// </summary>
    internal sealed class DecimalToShortConverter : ValueReader<short> {
        /// <summary>
        /// Converts a <see cref="T:System.Decimal"/> to the short.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The short value.
        /// </returns>
        public override short Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives 0, the same result as a stored zero.
                return 0;
            }
            // Rounds half to even, like the other decimal readers: 10.5m gives 10 and 11.5m gives
            // 12. A value outside -32768..32767 raises OverflowException.
            return System.Convert.ToInt16(mapDataSource.GetDecimal(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int32"/> to the string.
    /// </summary>
    internal sealed class IntToStringConverter : ValueReader<string> {
        /// <summary>
        /// Converts a <see cref="T:System.Int32"/> to the string.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The string value.
        /// </returns>
        public override string Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field maps to null, not "", so callers can tell an absent value from a
                // blank one.
                return null;
            }
            // Formats with the current culture. Negative numbers use that culture's sign, which
            // can differ from "-" in some cultures.
            return System.Convert.ToString(mapDataSource.GetInt32(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Nullable&lt;short&gt;"/> to the float.
    /// </summary>
    internal sealed class NullableShortToFloatConverter : ValueReader<float> {
        /// <summary>
        /// Converts a <see cref="T:System.Nullable&lt;short&gt;"/> to the float.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The float value.
        /// </returns>
        public override float Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return 0.0f;
            }
            // If the getter returns null despite the IsNull check, Convert yields 0, the same as
            // the empty-field default. Every short fits a float exactly.
            return System.Convert.ToSingle(mapDataSource.GetNullableInt16(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int64"/> to the bool.
    /// </summary>
    internal sealed class BooleanFromInt64 : ValueReader<bool> {
        /// <summary>
        /// Converts a <see cref="T:System.Int64"/> to the bool.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The bool value.
        /// </returns>
        public override bool Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return false;
            }
            // Any nonzero long is true, negatives included: -1 gives true.
            return System.Convert.ToBoolean(mapDataSource.GetInt64(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int16"/> to the string.
    /// </summary>
    internal sealed class NullableShortToStringConverter : ValueReader<string> {
        /// <summary>
        /// Converts a <see cref="T:System.Int16"/> to the string.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The string value.
        /// </returns>
        public override string Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // Null, not "", marks an empty field here. See the conversion below for the case
                // where the getter itself returns null.
                return null;
            }
            // The cast to object matters: Convert.ToString(object) turns a null into an empty
            // string, not null. A nullable result that is null past the IsNull check therefore
            // reads as "", while an empty field reads as null.
            return System.Convert.ToString((object) mapDataSource.GetNullableInt16(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int32"/> to the bool.
    /// </summary>
    internal sealed class BooleanFromNullableInt32 : ValueReader<bool> {
        /// <summary>
        /// Converts a <see cref="T:System.Int32"/> to the bool.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The bool value.
        /// </returns>
        public override bool Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return false;
            }
            // The nullable result is boxed, so Convert.ToBoolean(object) is used. A null box gives
            // false and any nonzero value gives true, so the result matches the empty-field
            // default either way.
            return System.Convert.ToBoolean((object) mapDataSource.GetNullableInt32(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int64"/> to the byte.
    /// </summary>
    internal sealed class ByteFromInt64 : ValueReader<byte> {
        /// <summary>
        /// Converts a <see cref="T:System.Int64"/> to the byte.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The byte value.
        /// </returns>
        public override byte Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return 0;
            }
            // Only 0..255 converts. Any other long raises OverflowException instead of being
            // truncated to its low byte.
            return System.Convert.ToByte(mapDataSource.GetInt64(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int32"/> to the char.
    /// </summary>
    internal sealed class CharFromNullableInt32 : ValueReader<char> {
        /// <summary>
        /// Converts a <see cref="T:System.Int32"/> to the char.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The char value.
        /// </returns>
        public override char Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return '\0';
            }
            // A boxed null gives '\0', the same as the empty-field default. Otherwise only
            // 0..65535 converts, and 65 gives 'A'. Other values raise OverflowException.
            return System.Convert.ToChar((object) mapDataSource.GetNullableInt32(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int64"/> to the DateTime.
    /// </summary>
    internal sealed class DateTimeFromInt64 : ValueReader<System.DateTime> {
        /// <summary>
        /// Converts a <see cref="T:System.Int64"/> to the DateTime.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The DateTime value.
        /// </returns>
        public override System.DateTime Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives DateTime.MinValue, as the other DateTime readers do.
                return System.DateTime.MinValue;
            }
            return System.Convert.ToDateTime(mapDataSource.GetInt64(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int32"/> to the byte.
    /// </summary>
    internal sealed class ByteFromNullableInt32 : ValueReader<byte> {
        /// <summary>
        /// Converts a <see cref="T:System.Int32"/> to the byte.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The byte value.
        /// </returns>
        public override byte Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (byte);
            }
            // A boxed null gives 0, matching the empty-field default. Otherwise only 0..255
            // converts, and other values raise OverflowException.
            return System.Convert.ToByte((object) mapDataSource.GetNullableInt32(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int64"/> to the char.
    /// </summary>
    internal sealed class CharFromInt64 : ValueReader<char> {
        /// <summary>
        /// Converts a <see cref="T:System.Int64"/> to the char.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The char value.
        /// </returns>
        public override char Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return default (char);
            }
            // Only 0..65535 converts, giving the char with that code: 65 gives 'A'. Negative or
            // larger longs raise OverflowException.
            return System.Convert.ToChar(mapDataSource.GetInt64(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int32"/> to the DateTime.
    /// </summary>
    internal sealed class DateTimeFromNullableInt32 : ValueReader<System.DateTime> {
        /// <summary>
        /// Converts a <see cref="T:System.Int32"/> to the DateTime.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The DateTime value.
        /// </returns>
        public override System.DateTime Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives DateTime.MinValue, as the other DateTime readers do.
                return System.DateTime.MinValue;
            }
            return System.Convert.ToDateTime((object) mapDataSource.GetNullableInt32(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int64"/> to the decimal.
    /// </summary>
    internal sealed class DecimalFromInt64 : ValueReader<decimal> {
        /// <summary>
        /// Converts a <see cref="T:System.Int64"/> to the decimal.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The decimal value.
        /// </returns>
        public override decimal Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return new decimal(0);
            }
            // Every long fits a decimal exactly, so this conversion neither rounds nor overflows.
            return System.Convert.ToDecimal(mapDataSource.GetInt64(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int32"/> to the decimal.
    /// </summary>
    internal sealed class DecimalFromNullableInt32 : ValueReader<decimal> {
        /// <summary>
        /// Converts a <see cref="T:System.Int32"/> to the decimal.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The decimal value.
        /// </returns>
        public override decimal Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return new decimal(0);
            }
            // A boxed null gives 0m, the same as the empty-field default. Every int converts
            // exactly.
            return System.Convert.ToDecimal((object) mapDataSource.GetNullableInt32(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Int64"/> to the double.
    /// </summary>
    internal sealed class DoubleFromInt64 : ValueReader<double> {
        /// <summary>
        /// Converts a <see cref="T:System.Int64"/> to the double.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The double value.
        /// </returns>
        public override double Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives 0.0, the same result as a stored zero.
                return 0.0d;
            }
            // A double holds every integer only up to 2^53 (9007199254740992). Above that, longs
            // are rounded to a nearby representable value, so two different ids can map to the
            // same double.
            return System.Convert.ToDouble(mapDataSource.GetInt64(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Char"/> to the string.
    /// </summary>
    internal sealed class NullableCharToStringConverter : ValueReader<string> {
        /// <summary>
        /// Converts a <see cref="T:System.Char"/> to the string.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The string value.
        /// </returns>
        public override string Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives null. A present value always gives a non-null string.
                return null;
            }
            // The object overload turns a null into "", not null. So only the IsNull branch above
            // yields null. A present char gives a one-character string, so 'x' gives "x".
            return System.Convert.ToString((object) mapDataSource.GetNullableChar(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the float.
    /// </summary>
    internal sealed class FloatToFloatConverter : ValueReader<float> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the float.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The float value.
        /// </returns>
        public override float Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                return 0.0f;
            }
            // No conversion is needed because the field is already a float. NaN and infinities
            // pass through unchanged.
            return mapDataSource.GetFloat(data, index);
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.DateTime"/> to the bool.
    /// </summary>
    internal sealed class BooleanFromNullableDateTime : ValueReader<bool> {
        /// <summary>
        /// Converts a <see cref="T:System.DateTime"/> to the bool.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The bool value.
        /// </returns>
        public override bool Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives false.
                return false;
            }
            return System.Convert.ToBoolean((object) mapDataSource.GetNullableDateTime(data, index));
        }
    }

    /// <summary>
    /// Represents an class which converts <see cref="T:System.Single"/> to the string.
    /// </summary>
    internal sealed class FloatToStringConverter : ValueReader<string> {
        /// <summary>
        /// Converts a <see cref="T:System.Single"/> to the string.
        /// </summary>
        /// <param name="mapDataSource">
        /// The source on which conversion should be executed.
        /// </param>
        /// <param name="data">
        /// The object which contains data for conversion.
        /// </param>
        /// <param name="index">
        /// Indicates position of data in the dataSource.
        /// </param>
        /// <returns>
        /// The string value.
        /// </returns>
        public override string Map(Fb2Library.Mapping.IMapDataSource mapDataSource, object data, int index) {
            Fb2Library.Mapping.IMapDataSource source = mapDataSource;
            if (source.IsNull(data, index)) {
                // An empty field gives null, while 0f formats as "0", so the two stay distinct.
                return null;
            }
            // Formats with the current culture, so 1.5f becomes "1.5" or "1,5" depending on the
            // thread's culture. Text written here may not parse back under another culture.
            return System.Convert.ToString(mapDataSource.GetFloat(data, index));
        }
    }
}
