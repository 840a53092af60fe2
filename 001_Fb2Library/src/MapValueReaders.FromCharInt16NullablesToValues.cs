/*
 * Nested reader classes each turn one column of an IMapDataSource, picked by the Exec argument and
 * a column index, into a single target type. Every Map override follows the same two steps: it
 * asks Source.IsNull first and, for a null column, returns a fixed fallback without calling the
 * typed getter; otherwise it reads the column through one typed getter (Int64, byte, float, char,
 * Int16 or double) and passes the result to a System.Convert method. Readers whose target is a
 * nullable type or string return null as the fallback, and the rest return the target's zero value
 * (0, false, '\x0' or the tick-zero DateTime). No reader keeps state between calls, so one
 * instance can serve any number of rows.
 */
using System;
using Fb2Library.Mapping;

internal sealed partial class MapValueReaders
{
    /// <summary>
    /// Maps an Int64 column to float; Convert.ToSingle keeps only about seven significant digits,
    /// so 123456789 comes back as 123456792.
    /// </summary>
    internal sealed class FloatFromInt64Reader : ValueReader<float>
    {
        public override float Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                // A null column reads as 0, so after mapping a stored 0 and a null cannot be told
                // apart; the same holds for every reader below whose target is not nullable.
                return 0;
            }
            return Convert.ToSingle(Source.GetNullableInt64(Exec, index));
        }
    }

    internal sealed class NullableLongToStringConverter : ValueReader<string>
    {
        public override string Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                // A string target can hold null, so a null column stays null here instead of
                // becoming an empty or zero string.
                return null;
            }
            // The getter is reached only for a non-null column, so a value of 42 becomes "42".
            return Convert.ToString(Source.GetNullableInt64(Exec, index));
        }
    }

    internal sealed class BoolFromByteReader : ValueReader<bool>
    {
        public override bool Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return false;
            }
            // Any nonzero byte gives true, so 1 and 255 both map to true and only 0 maps to false.
            return Convert.ToBoolean(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class BoolFromFloatReader : ValueReader<bool>
    {
        public override bool Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return false;
            }
            // Convert.ToBoolean compares against zero: 0.5f gives true, 0.0f and -0.0f give false,
            // and NaN, which never equals zero, gives true.
            return Convert.ToBoolean(Source.GetNullableFloat(Exec, index));
        }
    }

    internal sealed class ByteReader : ValueReader<byte>
    {
        public override byte Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // The byte passes through unchanged; only the null case differs from a plain read,
            // becoming 0.
            return Convert.ToByte(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class CharFromFloatReader : ValueReader<char>
    {
        public override char Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return '\x0';
            }
            return Convert.ToChar(Source.GetNullableFloat(Exec, index));
        }
    }

    internal sealed class DateTimeFromByteReader : ValueReader<DateTime>
    {
        public override DateTime Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                // Tick zero is the same value as DateTime.MinValue.
                return new DateTime(0);
            }
            return Convert.ToDateTime(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class ByteFromFloatReader : ValueReader<byte>
    {
        public override byte Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Convert.ToByte rounds to the nearest whole number with ties to even, so 2.5f gives 2
            // and 3.5f gives 4; anything that rounds outside 0 to 255, such as 255.5f rounding to
            // 256, throws OverflowException.
            return Convert.ToByte(Source.GetNullableFloat(Exec, index));
        }
    }

    internal sealed class CharFromByteReader : ValueReader<char>
    {
        public override char Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return '\x0';
            }
            // The byte is taken as a character code, so 65 becomes 'A'.
            return Convert.ToChar(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class DateTimeFromFloatReader : ValueReader<DateTime>
    {
        public override DateTime Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return new DateTime(0);
            }
            return Convert.ToDateTime(Source.GetNullableFloat(Exec, index));
        }
    }

    internal sealed class DecimalFromByteReader : ValueReader<decimal>
    {
        public override decimal Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return new decimal(0);
            }
            // Every byte fits exactly in decimal, so 200 becomes 200m.
            return Convert.ToDecimal(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class DecimalFromFloatReader : ValueReader<decimal>
    {
        public override decimal Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return new decimal(0);
            }
            // Convert.ToDecimal keeps seven significant digits of the float, so 0.1f becomes 0.1m;
            // NaN, infinities and magnitudes beyond decimal's range throw OverflowException.
            return Convert.ToDecimal(Source.GetNullableFloat(Exec, index));
        }
    }

    internal sealed class DoubleFromByteReader : ValueReader<double>
    {
        public override double Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Byte to double is exact for all 256 values.
            return Convert.ToDouble(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class CharToIntConverter : ValueReader<int>
    {
        public override int Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // The result is the character's code point, so 'A' gives 65; it is never negative and
            // at most 65535.
            return Convert.ToInt32(Source.GetChar(Exec, index));
        }
    }

    internal sealed class CharToLongConverter : ValueReader<long>
    {
        public override long Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Same code-point conversion as CharToIntConverter, widened to long.
            return Convert.ToInt64(Source.GetChar(Exec, index));
        }
    }

    internal sealed class CharToNullableBoolConverter : ValueReader<bool?>
    {
        public override bool? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                // A nullable target lets a null column stay null, so here a null and a stored
                // value remain distinguishable.
                return null;
            }
            return Convert.ToBoolean(Source.GetChar(Exec, index));
        }
    }

    internal sealed class CharToNullableCharConverter : ValueReader<char?>
    {
        public override char? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // The character passes through unchanged; only its wrapping as char? differs from the
            // source.
            return Convert.ToChar(Source.GetChar(Exec, index));
        }
    }

    internal sealed class CharToNullableByteConverter : ValueReader<byte?>
    {
        public override byte? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // Only code points up to 255 fit: 'é' (233) gives 233, while '€' (8364) throws
            // OverflowException.
            return Convert.ToByte(Source.GetChar(Exec, index));
        }
    }

    internal sealed class CharToNullableDateTimeConverter : ValueReader<DateTime?>
    {
        public override DateTime? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            return Convert.ToDateTime(Source.GetChar(Exec, index));
        }
    }

    internal sealed class CharToNullableDecimalConverter : ValueReader<decimal?>
    {
        public override decimal? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            return Convert.ToDecimal(Source.GetChar(Exec, index));
        }
    }

    internal sealed class NullableDoubleToShortConverter : ValueReader<short>
    {
        public override short Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Convert.ToInt16 rounds with ties to even, so 1.5 gives 2 and 2.5 gives 2; results
            // outside -32768 to 32767 throw OverflowException.
            return Convert.ToInt16(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class ShortFromInt16Reader : ValueReader<short>
    {
        public override short Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // The source and target types already match, so no Convert call is needed.
            return Source.GetInt16(Exec, index);
        }
    }

    internal sealed class IntFromInt16Reader : ValueReader<int>
    {
        public override int Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Widening from Int16 is exact, so -5 stays -5.
            return Convert.ToInt32(Source.GetInt16(Exec, index));
        }
    }

    internal sealed class IntFromDoubleReader : ValueReader<int>
    {
        public override int Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // The double is rounded rather than truncated: 2.7 gives 3 and -2.5 gives -2 (ties go
            // to the even neighbour); values outside Int32's range throw OverflowException.
            return Convert.ToInt32(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class LongFromDoubleReader : ValueReader<long>
    {
        public override long Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Same rounding as IntFromDoubleReader, with Int64's wider range before
            // OverflowException.
            return Convert.ToInt64(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class LongFromInt16Reader : ValueReader<long>
    {
        public override long Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Widening from Int16 is exact for every input.
            return Convert.ToInt64(Source.GetInt16(Exec, index));
        }
    }

    internal sealed class NullableByteFromDoubleReader : ValueReader<byte?>
    {
        public override byte? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // Rounds to the nearest byte with ties to even: 255.4 gives 255, but 255.5 rounds to
            // 256 and throws OverflowException.
            return Convert.ToByte(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class NullableByteFromInt16Reader : ValueReader<byte?>
    {
        public override byte? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // Only 0 to 255 fit in a byte, so -1 and 300 both throw OverflowException rather than
            // wrapping.
            return Convert.ToByte(Source.GetInt16(Exec, index));
        }
    }

    internal sealed class NullableBoolFromInt16Reader : ValueReader<bool?>
    {
        public override bool? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // Any nonzero short, negative ones included, gives true; only 0 gives false.
            return Convert.ToBoolean(Source.GetInt16(Exec, index));
        }
    }

    internal sealed class NullableBoolFromDoubleReader : ValueReader<bool?>
    {
        public override bool? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // Compared against zero like BoolFromFloatReader, so NaN gives true and 0.0 gives
            // false.
            return Convert.ToBoolean(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class NullableCharFromDoubleReader : ValueReader<char?>
    {
        public override char? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            return Convert.ToChar(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class NullableCharFromInt16Reader : ValueReader<char?>
    {
        public override char? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            // A non-negative short is taken as a character code, so 65 gives 'A'; a negative value
            // throws OverflowException.
            return Convert.ToChar(Source.GetInt16(Exec, index));
        }
    }

    internal sealed class NullableDateTimeFromInt16Reader : ValueReader<DateTime?>
    {
        public override DateTime? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            return Convert.ToDateTime(Source.GetInt16(Exec, index));
        }
    }

    internal sealed class NullableDateTimeFromDoubleReader : ValueReader<DateTime?>
    {
        public override DateTime? Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return null;
            }
            return Convert.ToDateTime(Source.GetNullableDouble(Exec, index));
        }
    }

    internal sealed class NullableByteToShortConverter : ValueReader<short>
    {
        public override short Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // Every byte fits in a short, so this widening never overflows.
            return Convert.ToInt16(Source.GetNullableByte(Exec, index));
        }
    }

    internal sealed class DoubleFromFloatReader : ValueReader<double>
    {
        public override double Map(IMapDataSource Source, object Exec, int index)
        {
            if (Source.IsNull(Exec, index))
            {
                return 0;
            }
            // The float's binary value carries over exactly, so 0.1f becomes 0.100000001490116...,
            // unlike DecimalFromFloatReader, which rounds the same input to 0.1m.
            return Convert.ToDouble(Source.GetNullableFloat(Exec, index));
        }
    }
}
