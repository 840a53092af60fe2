/*
 * Converts between a string and a PathConfigurationElement whose Path holds that string, for
 * places where the component model needs a type converter. Null input throws the base converter's
 * conversion exception, and a value of the wrong type throws ArgumentException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Fb2Library.Config;

sealed class PathConfigurationElementConverter : TypeConverter
{
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		return sourceType == typeof(string);
	}

	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		if (destinationType == typeof(string)) {
			return true;
		}
		else {
			return base.CanConvertTo(context, destinationType);
		}
	}

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		if (value == null) {
			throw GetConvertFromException(value);
		}
		string path = value as string;
		if (path == null) {
			throw new ArgumentException();
		}
		return new PathConfigurationElement { Path = path };
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		// Returns the Path unchanged, without checking destinationType or the culture.
		if (value == null) {
			throw GetConvertFromException(value);
		}
		PathConfigurationElement pce = value as PathConfigurationElement;
		if (pce == null) {
			throw new ArgumentException();
		}
		return pce.Path;
	}
}
