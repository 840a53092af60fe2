using System.Collections.Generic;
using System.Linq;

namespace Fb2Library
{
	/// <summary>
	/// Reads MEF metadata views: an import that found nothing is an empty sequence, and a metadata
	/// value (an array, one entry per export attribute) is its first entry or the default.
	/// </summary>
	internal static class SafeValueExtensions
	{
		public static IEnumerable<T> AsSafeEnumerable<T>(this IEnumerable<T> source)
		{
			return source ?? Enumerable.Empty<T>();
		}

		public static T AsSafeValue<T>(this T[] values)
		{
			return values != null && values.Length > 0 ? values[0] : default(T);
		}
	}
}
