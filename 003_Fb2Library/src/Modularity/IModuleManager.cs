namespace Fb2Library.Modularity
{
	public interface IModuleManager
	{
		/// <summary>
		/// Initializes the catalog's modules that start with the program.
		/// </summary>
		void Run();
	}
}
