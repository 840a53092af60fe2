using System;
using System.ComponentModel;

namespace Fb2Library.Modularity
{
	/// <summary>
	/// Metadata of an exported module, as ModuleExportAttribute gives it.
	/// </summary>
	public interface IModuleExport
	{
		string ModuleName { get; }

		Type ModuleType { get; }

		[DefaultValue(InitializationMode.WhenAvailable)]
		InitializationMode InitializationMode { get; }

		[DefaultValue(null)]
		string[] DependsOnModuleNames { get; }

		[DefaultValue(null)]
		string FriendlyName { get; }

		[DefaultValue(null)]
		string Description { get; }

		[DefaultValue(null)]
		string ModuleIcon { get; }
	}
}
