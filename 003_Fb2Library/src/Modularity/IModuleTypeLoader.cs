namespace Fb2Library.Modularity
{
	/// <summary>
	/// Makes the type of a module that is not yet imported available.
	/// </summary>
	public interface IModuleTypeLoader
	{
		bool CanLoadModuleType(ModuleInfo moduleInfo);

		void LoadModuleType(ModuleInfo moduleInfo);
	}
}
