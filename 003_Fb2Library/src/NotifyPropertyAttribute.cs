using System;

namespace Fb2Library
{
	/// <summary>
	/// Marks a method that raises PropertyChanged for the property whose name it is given; read by
	/// code analysis only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class NotifyPropertyAttribute : Attribute
	{
	}
}
