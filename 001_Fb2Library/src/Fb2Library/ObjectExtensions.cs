using System;

namespace Fb2Library
{
	internal static class ObjectExtensions
	{
		/// <summary>
		/// Runs the action on the value when there is one.
		/// </summary>
		public static void IsNotNull<T>(this T value, Action<T> action) where T : class
		{
			if (value != null)
			{
				action(value);
			}
		}
	}
}
