using System;
using System.Collections.Generic;
using System.Linq;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Modularity;
using System.ComponentModel.Composition;

/// <summary>
/// Provides a default implementation for loading <see cref="ModuleInfo"/> classes, using MEF.
/// </summary>
[Export(typeof(IModuleManager))]
internal sealed class ModuleManager : ModuleManagerBase, IPartImportsSatisfiedNotification
{
	/// <summary>
	/// Default loader; ModuleTypeLoaders wraps it in a one-item list the first time it is read
	/// without having been set.
	/// </summary>
	[Import(AllowRecomposition = false)]
	private ModuleTypeLoader moduleTypeLoader;

	private IEnumerable<IModuleTypeLoader> moduleTypeLoaders;

	private IEnumerable<Lazy<IModule, IModuleExport>> importedModules;

	/// <summary>
	/// Gets or sets
	/// the imported modules.
	/// </summary>
	/// <value>The imported modules.</value>
	[ImportMany(AllowRecomposition = true)]
	protected IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules
	{
		get
		{
			return importedModules;
		}

		set
		{
			importedModules = value;
		}
	}


	public void OnImportsSatisfied()
	{
		// Catalog entries keyed by name; ToDictionary throws if the catalog already holds two
		// modules with the same name.
		IDictionary<string, ModuleInfo> _objectModel = ModuleCatalog.Modules.ToDictionary(m => m.ModuleName);
		foreach (var module in ImportedModules)
		{
			var moduleType = module.Metadata.ModuleType;

			ModuleInfo info = null;
			// A module already in the catalog keeps its catalog metadata; only its type name is
			// taken from the import.
			if (!_objectModel.TryGetValue(module.Metadata.ModuleName, out info))
			{
				var moduleInfo = new ModuleInfo()
				{
					ModuleName = module.Metadata.ModuleName,
					FriendlyName = module.Metadata.FriendlyName,
					Description = module.Metadata.Description,
					ModuleIcon = module.Metadata.ModuleIcon,
					ModuleType = moduleType.AssemblyQualifiedName,
					InitializationMode = module.Metadata.InitializationMode,
					State = module.Metadata.InitializationMode == InitializationMode.OnDemand ? ModuleState.NotLoaded : ModuleState.ReadyForInitialization
				};

				// Exports may omit dependencies, so a null list just means none.
				if (module.Metadata.DependsOnModuleNames != null)
				{
					foreach (string dependentModule in module.Metadata.DependsOnModuleNames)
					{
						moduleInfo.DependsOn.Add(dependentModule);
					}
				}

				ModuleCatalog.AddModule(moduleInfo);
			}
			else
			{
				info.ModuleType = moduleType.AssemblyQualifiedName;
			}
		}

		// Runs only after every imported module is in the catalog. With recomposition allowed, MEF
		// can call this method again, and names already in the catalog then only get their type
		// refreshed.
		this.Initialize();
	}

	/// <summary>
	/// Returns whether no module has been imported for the given module information.
	/// </summary>
	/// <param name="moduleInfo">The module information to look for.</param>
	/// <returns><c>true</c> if no imported module has the module's name; otherwise <c>false</c>.</returns>
	protected override bool IsModuleMissing(ModuleInfo moduleInfo)
	{
		// Before imports are satisfied the collection is null, and every module counts as missing.
		return ImportedModules == null || !ImportedModules.Any(module => module.Metadata.ModuleName == moduleInfo.ModuleName);

	}

	/// <summary>
	/// Gets or sets the loaders to be used by the <see cref="IModuleManager"/>
	/// </summary>
	public override IEnumerable<IModuleTypeLoader> ModuleTypeLoaders
	{
		get
		{
			// Assigning a sequence replaces this default and it is never recreated.
			return moduleTypeLoaders ?? (moduleTypeLoaders = new List<IModuleTypeLoader>() { moduleTypeLoader });
		}
		set
		{
			moduleTypeLoaders = value;
		}
	}
}
