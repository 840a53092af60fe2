/*
 * Supplies commands lazily, each paired with ICommandMetadataView metadata that can be read before
 * the command itself is created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Fb2Library.Commands
{
	public interface ICommandProvider
	{
		IEnumerable<Lazy<ICommand, ICommandMetadataView>> Commands { get; }
	}
}
