/*
 * Exposes a nullable checked state, so a third unset value exists beside true and false, with a
 * change event.
 */
using System;

namespace Fb2Library.Commands
{
	public interface ICheckable
	{
		bool? IsChecked { get; }
		event EventHandler IsCheckedChanged;
	}
}
