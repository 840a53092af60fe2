using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Fb2Library.Modularity
{
	/// <summary>
	/// Initializes the modules of the catalog: a WhenAvailable module whose type is not imported
	/// yet is first handed to a type loader; a module is initialized once every module it depends
	/// on is, so they start in dependency order. OnDemand modules are left alone.
	/// </summary>
	public abstract class ModuleManagerBase : IModuleManager
	{
		[ImportMany(AllowRecomposition = true)]
		private IEnumerable<Lazy<IModule, IModuleExport>> moduleExports;

		private bool isRunning;

		[Import]
		public IModuleCatalog ModuleCatalog { get; set; }

		public abstract IEnumerable<IModuleTypeLoader> ModuleTypeLoaders { get; set; }

		public void Run()
		{
			isRunning = true;
			LoadModulesWhenAvailable();
		}

		/// <summary>
		/// Called when the catalog has changed; once Run has started, modules that became
		/// available are initialized.
		/// </summary>
		protected void Initialize()
		{
			if (isRunning)
			{
				LoadModulesWhenAvailable();
			}
		}

		/// <summary>
		/// Returns whether the module's type still has to be loaded.
		/// </summary>
		protected virtual bool IsModuleMissing(ModuleInfo moduleInfo)
		{
			return false;
		}

		private void LoadModulesWhenAvailable()
		{
			// A type loader may recompose the imports, which adds to the catalog, so the modules
			// are copied first.
			List<ModuleInfo> modules = ModuleCatalog.Modules
				.Where(m => m.InitializationMode == InitializationMode.WhenAvailable && (m.State == ModuleState.NotLoaded || m.State == ModuleState.LoadingTypes))
				.ToList();
			foreach (ModuleInfo moduleInfo in modules)
			{
				if (!IsModuleMissing(moduleInfo))
				{
					moduleInfo.State = ModuleState.ReadyForInitialization;
				}
				else if (moduleInfo.State == ModuleState.NotLoaded)
				{
					moduleInfo.State = ModuleState.LoadingTypes;
					ModuleTypeLoaders.First(loader => loader.CanLoadModuleType(moduleInfo)).LoadModuleType(moduleInfo);
				}
			}
			LoadModulesThatAreReadyForLoad();
		}

		private void LoadModulesThatAreReadyForLoad()
		{
			bool keepLoading = true;
			while (keepLoading)
			{
				keepLoading = false;
				ModuleInfo moduleInfo = ModuleCatalog.Modules.FirstOrDefault(m => m.State == ModuleState.ReadyForInitialization && AreDependenciesLoaded(m));
				if (moduleInfo != null)
				{
					InitializeModule(moduleInfo);
					keepLoading = true;
				}
			}
		}

		private bool AreDependenciesLoaded(ModuleInfo moduleInfo)
		{
			return moduleInfo.DependsOn.All(name => ModuleCatalog.Modules.Any(m => m.ModuleName == name && m.State == ModuleState.Initialized));
		}

		private void InitializeModule(ModuleInfo moduleInfo)
		{
			moduleInfo.State = ModuleState.Initializing;
			IModule module = moduleExports.First(export => export.Metadata.ModuleType.AssemblyQualifiedName == moduleInfo.ModuleType).Value;
			module.Initialize();
			moduleInfo.State = ModuleState.Initialized;
		}
	}
}
