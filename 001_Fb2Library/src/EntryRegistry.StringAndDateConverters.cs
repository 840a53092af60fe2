/*
 * Holds value converters that the mapping layer can use to copy one source field into a
 * destination field of another type. Each converter overrides Map with the same two steps. It
 * first asks the source whether the slot at sourceIndex is null; if so, it writes a fixed default
 * (DateTime.MinValue, false, '\0', zero or a null string) without reading the value. Otherwise it
 * reads the value with a typed getter, passes it through System.Convert and writes it at destIndex
 * with the matching typed setter. Conversion exceptions are not caught, so one bad value ends the
 * Map call.
 */
using System;
using Fb2Library.Mapping;

internal sealed partial class EntryRegistry
{
    #region convert

    /// <summary>
    /// Parses the source text with Convert.ToDateTime, which follows the current thread culture, so
    /// the same text can give different days under different cultures; text that is not a date
    /// throws FormatException.
    /// </summary>
    internal sealed class StringToDateTimeConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // Null becomes DateTime.MinValue, so in the destination a null source and a genuine
            // minimum date look the same.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDateTime(destObject, destIndex, DateTime.MinValue);
            else
                dest.SetDateTime(destObject, destIndex,
                                 Convert.ToDateTime(source.GetString(sourceObject, sourceIndex)));
        }
    }

    /// <summary>
    /// Convert.ToBoolean on a string accepts only "True" or "False", ignoring case and surrounding
    /// white space; "1" or "yes" throw FormatException, while a null slot maps to false.
    /// </summary>
    internal sealed class StringToBoolConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetBoolean(destObject, destIndex, false);
            else
                dest.SetBoolean(destObject, destIndex, Convert.ToBoolean(source.GetString(sourceObject, sourceIndex)));
        }
    }

    internal sealed class StringToCharConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest,
            object destObject, int destIndex)
        {
            // Convert.ToChar on a string needs exactly one character: "A" gives 'A', while "" or
            // "AB" throw FormatException; null slots become '\0'.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetChar(destObject, destIndex, '\0');
            else
                dest.SetChar(destObject, destIndex, Convert.ToChar(source.GetString(sourceObject, sourceIndex)));
        }
    }

    internal sealed class StringToByteConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // The text is parsed as a byte, so "255" fits but "256" or "-1" throw
            // OverflowException and "x" throws FormatException; null slots write 0.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetByte(destObject, destIndex, 0);
            else dest.SetByte(destObject, destIndex, Convert.ToByte(source.GetString(sourceObject, sourceIndex)));
        }
    }

    internal sealed class StringToDecimalConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // Decimal parsing uses the current culture's separators, so "1,5" reads as 1.5 under a
            // comma-decimal culture but as 15 under the invariant culture, where the comma is a
            // group separator.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDecimal(destObject, destIndex, 0);
            else
                dest.SetDecimal(destObject, destIndex,
                                Convert.ToDecimal(source.GetString(sourceObject, sourceIndex)));
        }
    }

    //** Nullable

    internal sealed class NullableDateTimeMapper : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // The IsNull test comes before GetNullableDateTime, so the getter is only called for
            // slots the source reports as holding a value.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDateTime(destObject, destIndex, DateTime.MinValue);
            else
                dest.SetDateTime(destObject, destIndex,
                                 Convert.ToDateTime(source.GetNullableDateTime(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableDateTimeToBoolConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A null slot maps to false before any date is read.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetBoolean(destObject, destIndex, false);
            else
                dest.SetBoolean(destObject, destIndex,
                                Convert.ToBoolean(source.GetNullableDateTime(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableDateTimeToCharConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest,
            object destObject, int destIndex)
        {
            // A null slot writes the '\0' character without reading the date.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetChar(destObject, destIndex, '\0');
            else
                dest.SetChar(destObject, destIndex, Convert.ToChar(source.GetNullableDateTime(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableDateTimeToByteConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A null slot writes byte 0 without reading the date.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetByte(destObject, destIndex, 0);
            else
                dest.SetByte(destObject, destIndex,
                             Convert.ToByte(source.GetNullableDateTime(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableDateTimeToDecimalConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A null slot writes decimal 0 without reading the date.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDecimal(destObject, destIndex, 0);
            else
                dest.SetDecimal(destObject, destIndex,
                                Convert.ToDecimal(source.GetNullableDateTime(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableDateTimeToDoubleConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A null slot writes 0.0 without reading the date.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDouble(destObject, destIndex, 0.0);
            else
                dest.SetDouble(destObject, destIndex,
                               Convert.ToDouble(source.GetNullableDateTime(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableInt32ToDateTimeMapper : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // Null becomes DateTime.MinValue, the same sentinel that the string and nullable-date
            // converters use.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDateTime(destObject, destIndex, DateTime.MinValue);
            else
                dest.SetDateTime(destObject, destIndex,
                                 Convert.ToDateTime(source.GetNullableInt32(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableCharToStringConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A null char slot writes a null string rather than "\0"; a present value becomes a
            // one-character string, so 'x' yields "x".
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetString(destObject, destIndex, null);
            else
                dest.SetString(destObject, destIndex, Convert.ToString(source.GetNullableChar(sourceObject, sourceIndex)));
        }
    }

    internal sealed class FloatMapper : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // The float is copied unchanged; only a null slot is replaced, by 0.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetFloat(destObject, destIndex, 0);
            else
                dest.SetFloat(destObject, destIndex, source.GetFloat(sourceObject, sourceIndex));
        }
    }

    internal sealed class Int64ToDecimalMapper : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // Every Int64 fits exactly in a decimal, so long.MaxValue 9223372036854775807 arrives
            // without rounding.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDecimal(destObject, destIndex, 0);
            else
                dest.SetDecimal(destObject, destIndex, Convert.ToDecimal(source.GetInt64(sourceObject, sourceIndex)));
        }
    }

    internal sealed class NullableInt32ToDecimalMapper : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A null slot and a stored 0 both end up as decimal 0 in the destination.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDecimal(destObject, destIndex, 0);
            else
                dest.SetDecimal(destObject, destIndex,
                                Convert.ToDecimal(source.GetNullableInt32(sourceObject, sourceIndex)));
        }
    }

    internal sealed class Int64ToDoubleMapper : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // A double holds integers exactly only up to 2^53, so 9007199254740993 arrives as
            // 9007199254740992.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetDouble(destObject, destIndex, 0.0);
            else
                dest.SetDouble(destObject, destIndex, Convert.ToDouble(source.GetInt64(sourceObject, sourceIndex)));
        }
    }

    internal sealed class FloatToStringConverter : LookupValue
    {
        public override void Map(IMapDataSource source, object sourceObject, int sourceIndex,
            IMapDataDestination dest, object destObject, int destIndex)
        {
            // Float text follows the current culture, so 1.5f becomes "1,5" under a comma-decimal
            // culture; a null slot writes a null string, not empty text.
            if (source.IsNull(sourceObject, sourceIndex))
                dest.SetString(destObject, destIndex, null);
            else
                dest.SetString(destObject, destIndex, Convert.ToString(source.GetFloat(sourceObject, sourceIndex)));
        }
    }

    #endregion convert
}
