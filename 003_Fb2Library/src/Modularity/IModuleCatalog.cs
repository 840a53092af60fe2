/*
 * The modules known to the program; ModuleManagerBase reads Modules to initialize them.
 */
using System.Collections.Generic;

namespace Fb2Library.Modularity
{
	public interface IModuleCatalog
	{
		IEnumerable<ModuleInfo> Modules { get; }

		void AddModule(ModuleInfo moduleInfo);
	}
}
