using System.Collections.ObjectModel;

namespace Fb2Library.Modularity
{
	/// <summary>
	/// Describes one module in the catalog. ModuleType is the assembly-qualified type name; Ref
	/// points at the assembly of a module that does not ship with the program.
	/// </summary>
	public class ModuleInfo
	{
		private readonly Collection<string> dependsOn = new Collection<string>();

		public string ModuleName { get; set; }

		public string ModuleType { get; set; }

		public string FriendlyName { get; set; }

		public string Description { get; set; }

		public string ModuleIcon { get; set; }

		public string Ref { get; set; }

		public InitializationMode InitializationMode { get; set; }

		public ModuleState State { get; set; }

		/// <summary>
		/// Names of the modules that must be initialized before this one.
		/// </summary>
		public Collection<string> DependsOn
		{
			get { return dependsOn; }
		}
	}
}
