/*
 * Each nested reader turns one field of an IMapDataSource, addressed by a data object and an
 * index, into one target type. Map first asks IsNull and, only when that returns false, reads
 * through a typed getter and passes the result to System.Convert. A null field gives null for
 * string and nullable targets, and a zero-like default for the others: 0, false, '\0' or
 * DateTime.MinValue. The classes hold no fields, so one instance can serve any number of calls.
 */
using System;
using Fb2Library.Mapping;

internal sealed partial class MapValueReaders {
  /// <summary>
  /// A null field gives a null string, not an empty one.
  /// </summary>
  internal sealed class NullableFloatToStringConverter : ValueReader<string> {
    public override string Map( IMapDataSource source, object data, int index ) {
               // Convert.ToString formats numbers with the current culture, so a value of 1.5 can
               // come out as "1,5" under a culture that uses a comma as the decimal separator.
               return source.IsNull(data, index) ? null : Convert.ToString(source.GetNullableFloat(data, index));
    }
  }
  /// <summary>
  /// A null field gives 0, so a caller cannot tell it apart from a stored zero. If the getter
  /// yields a char, Convert.ToByte takes its code, and any code above 255 throws OverflowException.
  /// </summary>
  internal sealed class NullableCharToByteConverter : ValueReader<byte> {
    public override byte Map( IMapDataSource source, object data, int index) {
      return source.IsNull(data,index)? (byte)0 : System.Convert.ToByte(source.GetNullableChar(data, index));
    }
  }
  /// <summary>
  /// A null field maps to false, the same result as a stored 0.
  /// </summary>
  internal sealed class FloatToBoolConverter : ValueReader<bool> {
    public override bool Map( IMapDataSource source, object data, int index ) {
               // Convert.ToBoolean turns 0 into false and any other number into true, so 0.5 gives
               // true.
               return source.IsNull(data, index) ? false : Convert.ToBoolean(source.GetFloat(data, index));
    }
  }
  /// <summary>
  /// Convert.ToChar has no conversion from float or double, so a non-null floating value throws
  /// InvalidCastException.
  /// </summary>
  internal sealed class FloatToCharConverter : ValueReader<char> {
    public override Char Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? default(char) : System.Convert.ToChar(source.GetFloat(data, index));
    }
  }
  /// <summary>
  /// Convert.ToDateTime has no conversion from char, so if the getter yields a char this throws
  /// InvalidCastException.
  /// </summary>
  internal sealed class NullableCharToDateTimeConverter : ValueReader<DateTime> {
    public override DateTime Map( IMapDataSource source, object data, int index) {
      return source.IsNull(data,index) ? default(DateTime) : Convert.ToDateTime(source.GetNullableChar(data, index));
    }
  }
  /// <summary>
  /// A null field becomes '\0'.
  /// </summary>
  internal sealed class NullableCharToCharConverter : ValueReader<char> {
    public override char Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data, index) ? default(char) : Convert.ToChar(source.GetNullableChar(data, index));
    }
  }
  /// <summary>
  /// For a floating value, Convert.ToByte rounds half to even, so 2.5 gives 2 and 3.5 gives 4.
  /// Values outside 0 to 255 after rounding, such as 255.6, throw OverflowException.
  /// </summary>
  internal sealed class FloatToByteConverter : ValueReader<byte> {
    public override byte Map(IMapDataSource a_source, object a_data, int a_ordinal) {
      return a_source.IsNull(a_data,a_ordinal)? (byte)(0) : System.Convert.ToByte(a_source.GetFloat(a_data, a_ordinal));
    }
  }
  /// <summary>
  /// Same null handling as the other non-nullable readers, written as an if/else. Convert.ToDecimal
  /// has no conversion from char, so a char from the getter throws InvalidCastException.
  /// </summary>
  internal sealed class NullableCharToDecimalConverter : ValueReader<decimal> {
    public override decimal Map( IMapDataSource source, object data, int index ) {
      if (!source.IsNull( data, index ))
	return Convert.ToDecimal( source.GetNullableChar( data, index ) );
      else
	return default( decimal );
    }
  }
  /// <summary>
  /// Convert.ToDateTime has no conversion from float or double, so a non-null field throws
  /// InvalidCastException.
  /// </summary>
  internal sealed class FloatToDateTimeConverter : ValueReader<DateTime> {
    public override DateTime Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data, index) ? default(DateTime) : Convert.ToDateTime(source.GetFloat(data, index));
    }
  }
  internal sealed class NullableCharToDoubleConverter : ValueReader<double> {
    public override double Map(IMapDataSource a_source, object a_data, int a_ordinal) {
      return a_source.IsNull(a_data,a_ordinal)? (double)(0) : System.Convert.ToDouble(a_source.GetNullableChar(a_data, a_ordinal));
    }
  }
  /// <summary>
  /// The 0 in the null branch is the decimal zero. Convert.ToDecimal from a floating value keeps at
  /// most about seven significant digits when the source is a float.
  /// </summary>
  internal sealed class FloatToDecimalConverter : ValueReader<Decimal> {
    public override Decimal Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? 0 : System.Convert.ToDecimal(source.GetFloat(data, index));
    }
  }
  /// <summary>
  /// A null field gives 0. Convert.ToInt32 has no conversion from DateTime, so if the getter yields
  /// a DateTime, a non-null field throws InvalidCastException. The same holds for the Int64, bool,
  /// char, byte and decimal readers of DateTime below.
  /// </summary>
  internal sealed class DateTimeToInt32Reader : ValueReader<Int32> {
    public override Int32 Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? 0 : System.Convert.ToInt32(source.GetDateTime(data, index));
    }
  }
  internal sealed class DateTimeToInt64Reader : ValueReader<long> {
    public override long Map(IMapDataSource a_source, object a_data, int a_ordinal) {
      return a_source.IsNull(a_data,a_ordinal)? 0L : System.Convert.ToInt64(a_source.GetDateTime(a_data, a_ordinal));
    }
  }
  /// <summary>
  /// The nullable readers keep a null field as null, unlike the readers above that collapse it to a
  /// default.
  /// </summary>
  internal sealed class DateTimeToNullableBoolConverter : ValueReader<Nullable<bool>> {
    public override Nullable<bool> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (bool?)null : System.Convert.ToBoolean(source.GetDateTime(data, index));
    }
  }
  internal sealed class DateTimeToNullableCharConverter : ValueReader<Nullable<char>> {
    public override Nullable<char> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (char?)null : System.Convert.ToChar(source.GetDateTime(data, index));
    }
  }
  internal sealed class DateTimeToNullableByteConverter : ValueReader<Nullable<byte>> {
    public override Nullable<byte> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (byte?)null : System.Convert.ToByte(source.GetDateTime(data, index));
    }
  }
  /// <summary>
  /// Convert.ToDateTime given a DateTime returns it unchanged, so this reader only adds the null
  /// mapping.
  /// </summary>
  internal sealed class DateTimeToNullableDateTimeConverter : ValueReader<Nullable<DateTime>> {
    public override Nullable<DateTime> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (DateTime?)null : System.Convert.ToDateTime(source.GetDateTime(data, index));
    }
  }
  internal sealed class DateTimeToNullableDecimalConverter : ValueReader<Nullable<decimal>> {
    public override Nullable<decimal> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (decimal?)null : System.Convert.ToDecimal(source.GetDateTime(data, index));
    }
  }
  /// <summary>
  /// A null field gives 0.0, the same as a stored zero.
  /// </summary>
  internal sealed class NullableInt16ToDoubleReader : ValueReader<double> {
    public override double Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data, index)? 0 : System.Convert.ToDouble(source.GetNullableInt16(data, index));
    }
  }
  /// <summary>
  /// Convert.ToInt16 throws OverflowException outside -32768 to 32767, so 40000 fails rather than
  /// wrapping.
  /// </summary>
  internal sealed class Int32ToInt16Reader : ValueReader<Int16> {
    public override Int16 Map(IMapDataSource a_source, object a_data, int a_ordinal) {
      return a_source.IsNull(a_data,a_ordinal)? (short)0 : System.Convert.ToInt16(a_source.GetInt32(a_data, a_ordinal));
    }
  }
  /// <summary>
  /// Both the getter and the target are Int32, so the Convert call only adds the null-to-0 mapping.
  /// </summary>
  internal sealed class Int32Reader : ValueReader<Int32> {
    public override Int32 Map(IMapDataSource a_source, object a_data, int a_ordinal) {
      return a_source.IsNull(a_data,a_ordinal)? 0 : System.Convert.ToInt32(a_source.GetInt32(a_data, a_ordinal));
    }
  }
  internal sealed class NullableInt16ToInt16Reader : ValueReader<Int16> {
    public override Int16 Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (short)0 : System.Convert.ToInt16(source.GetNullableInt16(data, index));
    }
  }
  internal sealed class Int32ToInt64Reader : ValueReader<long> {
    public override long Map(IMapDataSource a_source, object a_data, int a_ordinal) {
      return a_source.IsNull(a_data,a_ordinal)? 0L : System.Convert.ToInt64(a_source.GetInt32(a_data, a_ordinal));
    }
  }
  internal sealed class NullableInt16ToInt32Reader : ValueReader<Int32> {
    public override Int32 Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? 0 : System.Convert.ToInt32(source.GetNullableInt16(data, index));
    }
  }
  /// <summary>
  /// An integer outside 0 to 255, for example 256 or -1, throws OverflowException rather than
  /// becoming null.
  /// </summary>
  internal sealed class Int32ToNullableByteReader : ValueReader<Nullable<byte>> {
    public override Nullable<byte> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (byte?)null : System.Convert.ToByte(source.GetInt32(data, index));
    }
  }
  /// <summary>
  /// 0 gives false and any other value gives true, while a null field stays null.
  /// </summary>
  internal sealed class NullableInt16ToNullableBoolReader : ValueReader<Nullable<bool>> {
    public override Nullable<bool> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (bool?)null : System.Convert.ToBoolean(source.GetNullableInt16(data, index));
    }
  }
  internal sealed class Int32ToNullableBoolReader : ValueReader<Nullable<bool>> {
    public override Nullable<bool> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (bool?)null : System.Convert.ToBoolean(source.GetInt32(data, index));
    }
  }
  internal sealed class NullableInt16ToInt64Reader : ValueReader<long> {
    public override long Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? 0 : System.Convert.ToInt64(source.GetNullableInt16(data, index));
    }
  }
  /// <summary>
  /// Convert.ToChar maps an integer to the character with that code, so 65 gives 'A'. Negative
  /// values or values above 65535 throw OverflowException.
  /// </summary>
  internal sealed class Int32ToNullableCharReader : ValueReader<Nullable<char>> {
    public override Nullable<char> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (char?)null : System.Convert.ToChar(source.GetInt32(data, index));
    }
  }
  internal sealed class NullableInt16ToNullableByteReader : ValueReader<Nullable<byte>> {
    public override Nullable<byte> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (byte?)null : System.Convert.ToByte(source.GetNullableInt16(data, index));
    }
  }
  internal sealed class NullableInt16ToNullableCharReader : ValueReader<Nullable<char>> {
    public override Nullable<char> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (char?)null : System.Convert.ToChar(source.GetNullableInt16(data, index));
    }
  }
  /// <summary>
  /// Convert.ToDateTime has no conversion from an integer, so a non-null field throws
  /// InvalidCastException and only a null field yields a result.
  /// </summary>
  internal sealed class Int32ToNullableDateTimeReader : ValueReader<Nullable<DateTime>> {
    public override Nullable<DateTime> Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (DateTime?)null : System.Convert.ToDateTime(source.GetInt32(data, index));
    }
  }
  /// <summary>
  /// A null field gives 0.0. Widening a float to double can show extra digits, so 0.1f becomes
  /// about 0.100000001.
  /// </summary>
  internal sealed class FloatToDoubleConverter : ValueReader<double> {
    public override double Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data, index)? 0 : System.Convert.ToDouble(source.GetFloat(data, index));
    }
  }
  internal sealed class NullableCharToInt16Reader : ValueReader<Int16> {
    public override Int16 Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? (short)0 : System.Convert.ToInt16(source.GetNullableChar(data, index));
    }
  }
  /// <summary>
  /// Rounds half to even before range checking, so 1.5 gives 2 and 32767.6 throws
  /// OverflowException.
  /// </summary>
  internal sealed class FloatToInt16Reader : ValueReader<Int16> {
    public override Int16 Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data, index)? (short)0 : System.Convert.ToInt16(source.GetFloat(data, index));
    }
  }
  /// <summary>
  /// If the getter yields a char, the result is its numeric code, so 'A' gives 65. A null field
  /// gives 0, the same result as '\0'.
  /// </summary>
  internal sealed class NullableCharToInt32Reader : ValueReader<Int32> {
    public override Int32 Map( IMapDataSource source, object data, int index ) {
      return source.IsNull(data,index)? 0 : System.Convert.ToInt32(source.GetNullableChar(data, index));
    }
  }
}
