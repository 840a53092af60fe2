/*
 * Fixed English messages for the module dependency resolver; where {0} appears, a format argument
 * fills it.
 */
namespace Fb2Library.Integration.Resources
{
	/// <summary>
	/// Messages of the module dependency resolver.
	/// </summary>
	internal static class ModularityResources
	{
		public const string StringCannotBeNullOrEmpty = "The provided String argument {0} must not be null or empty.";
		/// <summary>
		/// These two hold argument names rather than message text.
		/// </summary>
		public const string ModuleName = "moduleName";
		public const string DependsOnModuleName = "dependsOnModuleName";
		/// <summary>
		/// {0} takes the name of the unknown module.
		/// </summary>
		public const string UnexistentModule = "Cannot add dependency for unknown module {0}";
		public const string CyclicDependencyFoundException = "At least one cyclic dependency has been found in the module catalog. Cycles in the module dependencies must be avoided.";
		public const string ModuleNotFound = "A module declared a dependency on another module which is not declared to be loaded. Missing module(s): {0}";
	}
}
