/*
 * Supplies value readers that turn one field of a mapped data source into a primitive or a
 * DateTime. Each Map first asks dataSource.IsNull for the item and index, and on null it returns
 * the type's default: false, zero, '\0' or DateTime.MinValue. Otherwise it reads the field through
 * GetString or GetNullableDateTime and converts it with System.Convert, so conversion failures
 * surface as Convert's exceptions.
 */
using System;
using Fb2Library.Mapping;

internal sealed partial class MapValueReaders
{
    internal sealed class BoolReader : ValueReader<bool>
    {
        public override bool Map(IMapDataSource dataSource, object item, int index)
        {
            // Convert.ToBoolean accepts only "True" or "False" in any letter case; "1" or "yes"
            // throws FormatException.
            return dataSource.IsNull(item, index) ? false : Convert.ToBoolean(dataSource.GetString(item, index));
        }
    }

    internal sealed class ByteFromDateReader : ValueReader<byte>
    {
        public override byte Map(IMapDataSource dataSource, object item, int index)
        {
            return dataSource.IsNull(item, index) ? (byte)0 : Convert.ToByte(dataSource.GetNullableDateTime(item, index));
        }
    }

    internal sealed class CharReader : ValueReader<char>
    {
        public override char Map(IMapDataSource dataSource, object item, int index)
        {
            // The string must be exactly one character long: "a" gives 'a', while "ab" throws
            // FormatException.
            return dataSource.IsNull(item, index) ? '\0' : Convert.ToChar(dataSource.GetString(item, index));
        }
    }

    internal sealed class DateTimeFromNullableReader : ValueReader<DateTime>
    {
        public override DateTime Map(IMapDataSource dataSource, object item, int index)
        {
            return dataSource.IsNull(item, index) ? DateTime.MinValue : Convert.ToDateTime(dataSource.GetNullableDateTime(item, index));
        }
    }

    internal sealed class CharFromDateReader : ValueReader<char>
    {
        public override char Map(IMapDataSource dataSource, object item, int index)
        {
            return dataSource.IsNull(item, index) ? '\0' : Convert.ToChar(dataSource.GetNullableDateTime(item, index));
        }
    }

    internal sealed class ByteReader2 : ValueReader<byte>
    {
        public override byte Map(IMapDataSource dataSource, object item, int index)
        {
            // Parsed with the current culture: "42" gives 42, while "256" and "-1" both throw
            // OverflowException.
            return dataSource.IsNull(item, index) ? (byte)0 : Convert.ToByte(dataSource.GetString(item, index));
        }
    }

    internal sealed class DecimalFromDateReader : ValueReader<decimal>
    {
        public override decimal Map(IMapDataSource dataSource, object item, int index)
        {
            return dataSource.IsNull(item, index) ? 0M : Convert.ToDecimal(dataSource.GetNullableDateTime(item, index));
        }
    }

    internal sealed class DateTimeReader : ValueReader<DateTime>
    {
        public override DateTime Map(IMapDataSource dataSource, object item, int index)
        {
            // Parsed with the current culture's date formats, so the same text can read
            // differently under different regional settings.
            return dataSource.IsNull(item, index) ? DateTime.MinValue : Convert.ToDateTime(dataSource.GetString(item, index));
        }
    }

    internal sealed class DoubleFromDateReader : ValueReader<double>
    {
        public override double Map(IMapDataSource dataSource, object item, int index)
        {
            return dataSource.IsNull(item, index) ? 0.0 : Convert.ToDouble(dataSource.GetNullableDateTime(item, index));
        }
    }

    internal sealed class DecimalReader : ValueReader<decimal>
    {
        public override decimal Map(IMapDataSource dataSource, object item, int index)
        {
            return dataSource.IsNull(item, index) ? 0M : Convert.ToDecimal(dataSource.GetString(item, index));
        }
    }
}
