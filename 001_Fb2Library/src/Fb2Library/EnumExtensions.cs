using System;
using System.Linq;

namespace Fb2Library
{
	/// <summary>
	/// Attributes set on enum members.
	/// </summary>
	internal static class EnumExtensions
	{
		/// <summary>
		/// The member's attribute of type T, or null when it has none.
		/// </summary>
		public static T GetAttribute<T>(this Enum value) where T : Attribute
		{
			return value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
		}
	}
}
