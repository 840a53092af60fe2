/*
 * Describes an object with an active flag that can be set, plus an event announcing changes to
 * that flag.
 */
using System;

namespace Fb2Library.Commands
{
	public interface IActiveAware
	{
		bool IsActive { get; set; }
		event EventHandler IsActiveChanged;
	}
}
