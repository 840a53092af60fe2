using System;
using System.Collections.Generic;
using System.Globalization;
using Fb2Library.Integration.Resources;
using Fb2Library.Modularity;

/// <summary>
/// Utility class that allows building a dependency tree and obtaining the related dependency solution.
/// </summary>
/// <remarks>
/// Used internally for building a dependency tree on the known modules.
/// </remarks>
internal sealed class ModuleDependencyResolver
{
	#region Declarations
	/// <summary>
	/// Keys are modules and their dependencies; each key's values are the modules that depend on
	/// it, not the modules it depends on.
	/// </summary>
	private readonly MultiValueDictionary<string, string> dependencyMatrix = new MultiValueDictionary<string, string>();
	/// <summary>
	/// Holds only names passed to AddModule; a name seen only as a dependency stays out, which is
	/// how GetLoadOrder finds missing modules.
	/// </summary>
	private readonly List<string> knownModules = new List<string>();
	#endregion

	#region Constructors
	/// <summary>
	/// Initializes a new instance of the <see cref="ModuleDependencyResolver"/> class.
	/// </summary>
	public ModuleDependencyResolver() { }
	#endregion

	#region Public methods
	/// <summary>
	/// Adds a new module to the empty module dependency tree.
	/// </summary>
	/// <param name="moduleName">Module name.</param>
	public void AddModule(string moduleName)
	{
		if (string.IsNullOrEmpty(moduleName))
		{
			throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ModularityResources.StringCannotBeNullOrEmpty, ModularityResources.ModuleName));
		}

		AddToDependencyTree(moduleName);
		AddToKnownModules(moduleName);
	}

	/// <summary>
	/// Adds a new module dependency.
	/// </summary>
	/// <param name="moduleName">Module name.</param>
	/// <param name="dependsOnModuleName">Module dependency.</param>
	public void AddDependency(string moduleName, string dependsOnModuleName)
	{
		if (string.IsNullOrEmpty(moduleName))
		{
			throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ModularityResources.StringCannotBeNullOrEmpty, ModularityResources.ModuleName));
		}

		if (string.IsNullOrEmpty(dependsOnModuleName))
		{
			throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ModularityResources.StringCannotBeNullOrEmpty, ModularityResources.DependsOnModuleName));
		}

		// Only a known module may declare a dependency; the dependency itself may be unknown until
		// GetLoadOrder.
		if (!knownModules.Contains(moduleName))
		{
			throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ModularityResources.UnexistentModule, moduleName));
		}

		AddToDependencyTree(dependsOnModuleName);
		dependencyMatrix.AddValue(dependsOnModuleName, moduleName);
	}

	/// <summary>
	/// Resolves the dependency tree.
	/// </summary>
	/// <returns>The array of module ordered according to their dependencies.</returns>
	public string[] GetLoadOrder()
	{
		// Each round takes the keys whose dependents are all sorted, then the list is reversed.
		// For example, if B depends on A, the matrix is A->[B], B->[]. Round one yields B, round
		// two yields A, and the reversed result is A, B.
		List<string> sortedList = new List<string>();

		while (sortedList.Count < dependencyMatrix.Count)
		{
			List<string> unsortedItemsThisRound = LoadLeaf(sortedList);

			// If there were no unsorted items added this round and we still have unsorted items
			//  we have a cyclic dependency
			if (unsortedItemsThisRound.Count == 0)
			{
				if (sortedList.Count < dependencyMatrix.Count)
				{
					throw new CyclicDependencyFoundException(ModularityResources.CyclicDependencyFoundException);
				}
			}

			// Add the new leaves to the sorted list
			// Using AddRange instead of Add in order to save time
			sortedList.AddRange(unsortedItemsThisRound);
		}

		// The loop retrives the modules from the leaf to the root
		// This means that we must reverse the sorting
		sortedList.Reverse();

		// Every key ends up sorted, so any excess over knownModules is a dependency that was never
		// added as a module.
		if (sortedList.Count > knownModules.Count)
		{
			// Compose missing module list
			string missingModules = ComposeMissingModuleList(sortedList);
			string message = string.Format(CultureInfo.CurrentCulture, ModularityResources.ModuleNotFound, missingModules);
			throw new ModularityException(missingModules, message);
		}

		return sortedList.ToArray();
	}

	/// <summary>
	/// Count of modules on the dependency tree
	/// </summary>
	public int ModuleCount
	{
		get
		{
			// Includes dependency names that were never added with AddModule.
			return dependencyMatrix.Count;
		}
	}
	#endregion

	#region Private methods
	private string ComposeMissingModuleList(List<string> sortedList)
	{
		string currentModule;
		string missingModules = string.Empty;
		foreach (string module in sortedList)
		{
			currentModule = module;

			if (knownModules.Contains(currentModule))
			{
				continue;
			}

			missingModules += ", " + currentModule;
		}

		// Drops the leading ", "; this is reached only when at least one name is missing, e.g. ",
		// X, Y" becomes "X, Y".
		return missingModules.Substring(2);
	}

	private List<string> LoadLeaf(List<string> sortedList)
	{
		string moduleName;
		int resolvedDependencies;
		List<string> unsortedItemsThisRound = new List<string>();

		// Iterate through to see what items we can add
		foreach (string currentItem in dependencyMatrix.Keys)
		{
			moduleName = currentItem;

			if (sortedList.Contains(moduleName))
			{
				continue;
			}

			// Reset our counter
			resolvedDependencies = 0;

			// Iterate the dependencies for the item
			foreach (string item in dependencyMatrix[moduleName])
			{
				// If the dependency has not been added to the sorted list yet
				if (!sortedList.Contains(item))
				{
					// Counts dependents not yet sorted; zero means the module can be taken this
					// round.
					++resolvedDependencies;
				}
			}

			// If we did not have any dependencies that were not already added to the sorted list
			if (resolvedDependencies == 0)
			{
				unsortedItemsThisRound.Add(moduleName);
			}
		}
		return unsortedItemsThisRound;
	}

	private void AddToKnownModules(string moduleName)
	{
		if (!knownModules.Contains(moduleName))
		{
			knownModules.Add(moduleName);
		}
	}

	private void AddToDependencyTree(string moduleName)
	{
		if (!dependencyMatrix.ContainsKey(moduleName))
		{
			dependencyMatrix.AddKey(moduleName);
		}
	}
	#endregion
}
