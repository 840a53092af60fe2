using System;
using System.Globalization;
using System.Reflection;

namespace Fb2Library.Localization
{
	/// <summary>
	/// A metadata text that is either literal or, with ResourceType set, the name of a public
	/// static string property of that resource class.
	/// </summary>
	public class LocalizableString
	{
		private readonly string propertyName;

		public LocalizableString(string propertyName)
		{
			this.propertyName = propertyName;
		}

		public string Value { get; set; }

		public Type ResourceType { get; set; }

		public string GetLocalizableValue()
		{
			if (ResourceType == null)
				return Value;

			PropertyInfo property = ResourceType.GetProperty(Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (property == null || property.PropertyType != typeof(string))
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Cannot retrieve property '{0}' because localization failed. Type '{1}' has no static string property '{2}'.", propertyName, ResourceType.FullName, Value));

			return (string)property.GetValue(null, null);
		}
	}
}
