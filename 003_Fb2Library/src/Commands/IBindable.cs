/*
 * Exposes a read-only value for binding, with an event raised when that value changes.
 */
using System;

namespace Fb2Library.Commands
{
	public interface IBindable
	{
		object BindableValue { get; }
		event EventHandler BindableValueChanged;
	}
}
