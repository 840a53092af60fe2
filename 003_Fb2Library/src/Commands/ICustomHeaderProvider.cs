/*
 * Exposes a header object that a command can supply, with an event raised when the header changes.
 */
using System;

namespace Fb2Library.Commands
{
	public interface ICustomHeaderProvider
	{
		object Header { get; }
		event EventHandler HeaderChanged;
	}
}
