using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace Fb2Library.Modularity
{
	/// <summary>
	/// Loads a module from the assembly file its Ref names (file://...) by adding the file to the
	/// program's aggregate catalog; MEF then imports the module again.
	/// </summary>
	[Export]
	public class ModuleTypeLoader : IModuleTypeLoader
	{
		[Import]
		private AggregateCatalog aggregateCatalog;

		public bool CanLoadModuleType(ModuleInfo moduleInfo)
		{
			return moduleInfo.Ref != null && moduleInfo.Ref.StartsWith(Uri.UriSchemeFile + Uri.SchemeDelimiter, StringComparison.Ordinal);
		}

		public void LoadModuleType(ModuleInfo moduleInfo)
		{
			aggregateCatalog.Catalogs.Add(new AssemblyCatalog(new Uri(moduleInfo.Ref).LocalPath));
		}
	}
}
